// Stand-in for the game's asset CDN (not available here): asset bundles as zips made from gamedata, blank art, note charts and silent music.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A transparent 1x1 PNG: every image under /cdn/ and every texture entry.</summary>
        public static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        /// <summary>Bundle prefabs the in-song scene looks up by name (MSGameScript, PRGameJudgeAni, PRGameJumpEnterAni, PRGamePrismLiveEnterAni).</summary>
        static readonly string[] GamePrefabs =
        {
            "GameSuccessG", "GameFailG", "jumptexteff",
            "eff_cool", "eff_ethnic", "eff_femini", "eff_lovely", "eff_pop", "eff_sexy", "eff_star",
            "cool", "ethnic", "femi", "lovely", "pop", "sexy", "star",
            "_perfect_bg", "_perfect", "_great", "_good", "_miss",
            "UnitSetSkillEnterBG", "PrismShowBG", "PrismLiveBG", "PrismLiveEnterBG"
        };

        class Bundle
        {
            public string Name, Group;
            public bool T = true, TutorialOnly;
            public Dictionary<string, Func<byte[]>> Entries = new Dictionary<string, Func<byte[]>>();
        }

        List<Bundle> _bundles;
        readonly Dictionary<string, byte[]> _zips = new Dictionary<string, byte[]>();

        /// <summary>The bundles and their entries, from the names the data and the in-song code use.</summary>
        void AddBundles()
        {
            _bundles = new List<Bundle>();
            Bundle cards = AddBundle("cards", "card"), pets = AddBundle("pets", "pet"), game = AddBundle("game", "game");
            foreach (JProperty card in ((JObject)Info["cardinfo"]).Properties())
                foreach (JProperty img in ((JObject)card.Value["img"]).Properties()) Image(cards, (string)img.Value);
            foreach (JProperty character in ((JObject)Info["cardstat"]["character"]).Properties())
            {
                Image(cards, (string)character.Value["img"]);
                Image(game, "cs_" + character.Name);   // cut-scene portrait by charactertype (MSGameScript)
            }
            foreach (JProperty pet in ((JObject)Info["petinfo"]).Properties())
                foreach (JProperty img in ((JObject)pet.Value["img"]).Properties()) Image(pets, (string)img.Value);
            foreach (string name in GamePrefabs) game.Entries[name + ".prefab"] = () => new byte[0];
            Image(game, "gauge_light");
            foreach (JProperty set in ((JObject)Info["unitEffect"]["unitlist"]).Properties())
            {
                game.Entries[set.Name + ".prefab"] = () => new byte[0];
                Image(game, "cs_" + set.Name);
            }

            // A chart with no musicinfo track is the tutorial's own (PRCatalog.CreateTutorialTrack). It goes in the
            // bundle whose url holds "tutorial", which the client unloads when the tutorial ends.
            foreach (JProperty chart in ((JObject)_data["charts"]).Properties())
            {
                JToken track = Info["musicinfo"][chart.Name];
                JToken asset = track != null ? track["asset"] : chart.Value["asset"];
                string difficulty = (string)(track != null ? track["difficulty"] : chart.Value["difficulty"]);
                Bundle bundle = track != null ? AddBundle("track_" + chart.Name.ToLowerInvariant(), "track") : AddBundle("tutorial", "tutorial");
                bundle.TutorialOnly = track == null;
                bundle.T = (bool?)chart.Value["t"] ?? true;
                double length = (double)chart.Value["length"];
                JArray notes = (JArray)chart.Value["notes"];
                bundle.Entries[Stem((string)asset["note"]) + ".bytes"] = () => Chart(notes, length, difficulty);
                bundle.Entries[Stem((string)asset["mp3"]) + ".wav"] = () => Wav(length);
                Image(bundle, (string)asset["cover"]);
                if (asset["background_img"] != null && (string)asset["background_img"] != "null") Image(bundle, (string)asset["background_img"]);
            }
        }

        Bundle AddBundle(string name, string group)
        {
            Bundle bundle = new Bundle { Name = name, Group = group };
            _bundles.Add(bundle);
            return bundle;
        }

        static void Image(Bundle bundle, string name) { bundle.Entries[Stem(name) + ".png"] = () => Png; }

        /// <summary>The name dAssetBundle.FindAsset looks for: cut at the first '.', then the last path segment.</summary>
        static string Stem(string name)
        {
            name = name.Split('.')[0];
            return name.Substring(name.LastIndexOf('/') + 1);
        }

        /// <summary>init.resourceVer: the app version, the bundles to load (the tutorial's only during it) and the gameinfo versions.</summary>
        JObject ResourceVer(JObject user)
        {
            JObject groups = new JObject();
            foreach (Bundle bundle in _bundles)
            {
                if (bundle.TutorialOnly && (int)user["tutorial"] == -1) continue;
                if (groups[bundle.Group] == null) groups[bundle.Group] = new JArray();
                ((JArray)groups[bundle.Group]).Add(new JObject { ["url"] = bundle.Name, ["ver"] = _data["bundleVersion"], ["t"] = bundle.T });
            }
            return new JObject
            {
                ["version"] = new JObject { ["os"] = new JObject { ["android"] = AppVersion ?? (string)_data["appVersion"] } },
                ["app_url"] = new JObject { ["os"] = new JObject { ["android"] = Url + "web/app" } },
                ["resource"] = new JObject { ["android"] = groups },
                ["asset_cdn"] = Url + "assets/",
                ["resource_version"] = new JObject { ["android"] = _data["resourceVersion"].DeepClone() }
            };
        }

        /// <summary>The zip of a bundle by name, or null.</summary>
        byte[] Zip(string name)
        {
            lock (_zips)
            {
                byte[] zip;
                if (_zips.TryGetValue(name, out zip)) return zip;
                Bundle bundle = _bundles.FirstOrDefault(b => b.Name == name);
                if (bundle == null) return null;
                using (MemoryStream stream = new MemoryStream())
                {
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                        foreach (KeyValuePair<string, Func<byte[]>> entry in bundle.Entries)
                            using (Stream output = archive.CreateEntry(entry.Key, CompressionLevel.Optimal).Open())
                                output.Write(entry.Value());
                    return _zips[name] = stream.ToArray();
                }
            }
        }

        /// <summary>
        /// A chart in the binary form MSStoreData.LoadNote reads. A note [lane, start, end] is a tap when end &lt;= start,
        /// else a hold; [lane, start, end, lane2, end2, …] is a hold that moves to lane2 at end, and so on.
        /// </summary>
        static byte[] Chart(JArray notes, double length, string difficulty)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("BOOMSHAKE"));
            writer.Write((byte)0);                           // the char LoadNote skips
            writer.Write(1); writer.Write(1); writer.Write(1);  // noteType, version, release
            writer.Write((float)length);
            writer.Write(notes.Count);
            writer.Write(Array.IndexOf(new[] { "EASY", "NORMAL", "HARD", "EXTREME" }, difficulty));
            foreach (JArray note in notes.OrderBy(n => (float)n[1]))
            {
                List<float[]> segments = new List<float[]> { new[] { (float)note[0], (float)note[1], (float)note[2] } };
                for (int i = 3; i + 1 < note.Count; i += 2)
                    segments.Add(new[] { (float)note[i], segments[segments.Count - 1][2], (float)note[i + 1] });
                bool tap = segments.Count == 1 && segments[0][2] <= segments[0][1];
                writer.Write(tap ? 1 : 2);                       // order: 1 tap group, else a long note
                writer.Write(segments[0][1]);
                writer.Write(tap ? segments[0][1] : segments[segments.Count - 1][2]);
                writer.Write(segments.Count);
                foreach (float[] segment in segments)
                {
                    writer.Write((int)segment[0]);
                    writer.Write(segment[1]);
                    writer.Write(tap ? segment[1] : segment[2]);
                    writer.Write(0f);
                }
            }
            return stream.ToArray();
        }

        /// <summary>Silent PCM WAV (8 kHz, mono, 8-bit) of the given length.</summary>
        static byte[] Wav(double seconds)
        {
            const int rate = 8000;
            int samples = (int)Math.Ceiling(seconds * rate);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF")); writer.Write(36 + samples); writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt ")); writer.Write(16);
            writer.Write((short)1); writer.Write((short)1);    // PCM, mono
            writer.Write(rate); writer.Write(rate);             // sample rate, byte rate
            writer.Write((short)1); writer.Write((short)8);    // block align, bits per sample
            writer.Write(Encoding.ASCII.GetBytes("data")); writer.Write(samples);
            writer.Write(Enumerable.Repeat((byte)0x80, samples).ToArray());   // 8-bit PCM is unsigned: 0x80 is silence
            return stream.ToArray();
        }
    }
}
