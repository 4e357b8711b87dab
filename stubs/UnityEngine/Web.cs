// Stand-in for Unity's WWW, WWWForm, AssetBundle, Caching, PlayerPrefs, Application, Screen, SystemInfo, Debug and Handheld (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        byte[] data = new byte[0];
        Texture2D tex;
        AssetBundle bundle;

        /// <summary>
        /// Both public constructors finish the whole request before returning and block the caller,
        /// so isDone and progress always report a finished download; Unity's WWW downloads in the
        /// background and reports its progress as it goes.
        /// </summary>
        public WWW(string url) { this.url = url; Fetch(null); }
        public WWW(string url, WWWForm form) { this.url = url; Fetch(form ?? new WWWForm()); }
        WWW(string url, byte[] data) { this.url = url; this.data = data; }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public Texture2D texture
        {
            get
            {
                if (tex == null) tex = (Texture2D)Placeholders.Asset(typeof(Texture2D), Path.GetFileNameWithoutExtension(url), data);
                return tex;
            }
        }
        public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.FromBytes(data, url)); } }
        public void Dispose() { }

        void Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                using (var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                    using (HttpResponseMessage response = client.Send(request))
                    using (var ms = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(ms);
                        data = ms.ToArray();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>
        /// The cache is an in-memory dictionary keyed by url and version, lost when the process
        /// ends, whereas Unity keeps cached downloads on disk across runs; a download that reports
        /// an error is not cached.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            if (cache.TryGetValue(url + "#" + version, out byte[] bytes)) return new WWW(url, bytes);
            var www = new WWW(url);
            if (www.error == null) cache[url + "#" + version] = www.data;
            return www;
        }
        internal static bool IsCached(string url, int version) { return cache.ContainsKey(url + "#" + version); }
        internal static void ClearCache() { cache.Clear(); }
    }

    public static class Caching
    {
        public static bool IsVersionCached(string url, int version) { return WWW.IsCached(url, version); }
    }

    public sealed class AssetBundle : Object
    {
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle() { }

        /// <summary>
        /// A bundle here is a zip archive whose file entries become assets found by file name
        /// without extension, not Unity's bundle format; data that cannot be read as a zip logs an
        /// error and gives null.
        /// </summary>
        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            try
            {
                var bundle = new AssetBundle { name = name };
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (var ms = new MemoryStream())
                        {
                            using (Stream s = e.Open()) s.CopyTo(ms);
                            bundle.entries[e.FullName] = ms.ToArray();
                        }
                    }
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle " + name + " is not a valid bundle: " + e.Message);
                return null;
            }
        }

        public static AssetBundle CreateFromFile(string path)
        {
            return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileName(path)) : null;
        }

        string Entry(string name) { return entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == name); }
        public bool Contains(string name) { return Entry(name) != null; }
        public Object Load(string name, Type type)
        {
            string entry = Entry(name);
            return entry == null ? null : LoadEntry(entry, type);
        }
        public Object[] LoadAll(Type type)
        {
            return entries.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => LoadEntry(k, type)).Where(o => o != null).ToArray();
        }
        /// <summary>
        /// The argument is ignored: entries and loaded objects are dropped, and objects already
        /// returned are not destroyed, whereas Unity destroys them when the argument is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            entries = new Dictionary<string, byte[]>();
            loaded.Clear();
        }

        Object LoadEntry(string entry, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(entry), ext = Path.GetExtension(entry).ToLowerInvariant();
            byte[] bytes = entries[entry];
            if (type == typeof(Object))
                type = ext == ".wav" ? typeof(AudioClip) : ext == ".png" || ext == ".jpg" ? typeof(Texture2D) : typeof(TextAsset);
            string key = entry + "|" + type.FullName;
            if (loaded.TryGetValue(key, out Object o)) return o;
            if (type == typeof(TextAsset)) o = new TextAsset(bytes);
            else if (type == typeof(AudioClip)) o = new AudioClip { length = WavLength(bytes) };
            else if (type == typeof(GameObject)) o = Placeholders.Make(name, null, 0, true);
            else if (typeof(Component).IsAssignableFrom(type)) o = Placeholders.Make(name, null, 0, true).GetComponent(type);
            else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type)) o = Placeholders.Asset(type, name, bytes);
            if (o == null) return null;
            o.name = name;
            return loaded[key] = o;
        }

        static float WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return 0f;
            int byteRate = 0;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4);
                if (id == "fmt " && p + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, p + 16);
                if (id == "data") return byteRate > 0 ? (float)((double)Math.Min(size, b.Length - p - 8) / byteRate) : 0f;
                p += 8 + size + (size & 1);
            }
            return 0f;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        internal static void Drop() { prefs = null; }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                if (p.Value.ValueKind == JsonValueKind.String) prefs[p.Name] = p.Value.GetString();
                                else if (p.Value.ValueKind != JsonValueKind.Number) continue;
                                else if (p.Value.TryGetInt32(out int i) && !p.Value.GetRawText().Any(c => c == '.' || c == 'e' || c == 'E')) prefs[p.Name] = i;
                                else prefs[p.Name] = (float)p.Value.GetDouble();
                            }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return prefs;
            }
        }

        public static void Save()
        {
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var p in Prefs)
                    {
                        w.WritePropertyName(p.Key);
                        if (p.Value is string s) w.WriteStringValue(s);
                        else if (p.Value is int i) w.WriteNumberValue(i);
                        else
                        {
                            float f = (float)p.Value;
                            string num = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                            w.WriteRawValue(num.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? num + ".0" : num);
                        }
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, ms.ToArray());
            }
        }

        /// <summary>
        /// Every Set rewrites the whole file through Save, whereas Unity's PlayerPrefs writes to
        /// disk only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
        /// <summary>
        /// Platform and system language are fixed values here, whatever the host; Unity reports the
        /// real ones.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string LastOpenedURL { get; internal set; }
        /// <summary>
        /// The URL is only recorded and logged; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("OpenURL " + url); }
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size; Unity's Screen reports the real display or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in"; } }
        public static string deviceName { get { return "Stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device-0001"; } }
        public static string operatingSystem { get { return "Stand-in OS"; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        static void Write(string level, object message) { Console.Error.WriteLine("[" + level + "] " + message); }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing here; Unity's Vibrate vibrates the device on handheld platforms.
        /// </summary>
        public static void Vibrate() { }
    }
}
