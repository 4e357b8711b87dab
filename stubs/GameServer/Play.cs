// Stand-in for the game server's play API (not available here): starting a song and scoring its result.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] Judges = { "PERFECT", "GREAT", "GOOD" };
        static readonly float[] JudgeRates = { 1f, 0.85f, 0.7f };   // MSGameScript's judgeVal
        static readonly string[] Grades = { "S", "A", "B", "C" };

        partial void AddPlayEndpoints()
        {
            _endpoints["startgame"] = StartGame;
            _endpoints["endgame"] = EndGame;
        }

        /// <summary>{songid, unitid, friendid, friendstat}: refuses a locked song or short stamina, else spends it and opens a game.</summary>
        void StartGame(Call call)
        {
            JObject user = call.User;
            JToken track = Info["musicinfo"][(string)call.Req["songid"] ?? ""];
            long now = Now, maxDate;
            if (track == null || Locked(user, track, now))
            {
                call.Fail(3, "この曲はまだプレイできません。");
                return;
            }
            int stamina = Stamina(user, now, out maxDate), need = (int)track["stamina"];
            if (stamina < need)
            {
                call.Fail(4, "スタミナが足りません。");
                return;
            }
            user["stamina"] = stamina - need;
            string gameuid = NextId(user, "game");
            user["game"] = new JObject
            {
                ["gameuid"] = gameuid, ["songid"] = track["songid"], ["unitid"] = call.Req["unitid"],
                ["friendid"] = call.Req["friendid"], ["friendstat"] = call.Req["friendstat"]
            };
            call.Result["gameuid"] = gameuid;
            call.Result["sync"] = 0;
        }

        /// <summary>The unlock rules of MSTrack.IsLock: rank and the song to clear first, bought, the day, the event window.</summary>
        bool Locked(JObject user, JToken track, long now)
        {
            string before = (string)track["unlock"]["songid"];
            if (before != null && !user["cleared"].Any(id => (string)id == before)) return true;
            switch ((string)track["songtype"])
            {
                case "PAID": return !user["paid"].Any(id => (string)id == (string)track["songid"]);
                case "DAILY": return (int?)track["daily_type"] != (int)DateTimeOffset.FromUnixTimeSeconds(now + 9 * 3600).DayOfWeek;
                case "EVENT": return !(((long?)track["startTS"] ?? 0) < now && now < ((long?)track["endTS"] ?? 0));
                default: return (int)user["level"] < (int)track["unlock"]["rank"];
            }
        }

        /// <summary>{gameuid, result{clear, jump, combo, skill, note_cnt}}: scores the user's open game and pays its rewards.</summary>
        void EndGame(Call call)
        {
            JObject user = call.User, game = user["game"] as JObject;
            if (game == null || (string)game["gameuid"] != (string)call.Req["gameuid"])
            {
                call.Fail(5, "ゲーム情報が見つかりません。");
                return;
            }
            user.Remove("game");
            long now = Now;
            JObject result = (JObject)call.Req["result"];
            string songid = (string)game["songid"];
            JToken track = Info["musicinfo"][songid];
            bool clear = (bool)result["clear"];
            int jump = (int)result["jump"], combo = (int)result["combo"];

            // The score as MSGameScript counts it, from the judge counts and the unit's and the helper's stats.
            float[] stats = UnitStats(user, (string)game["unitid"], game["friendstat"]?["card"]?["att_score"]);
            float notMatch = (float)Math.Floor(CardScore(stats.Sum() * 0.01f));
            int score = 0;
            Dictionary<string, int> notes = new Dictionary<string, int>(), perfects = new Dictionary<string, int>();
            foreach (JProperty boost in ((JObject)result["note_cnt"]).Properties())
            {
                float rate = float.Parse(boost.Name.Substring(6).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                for (int b = 0; b < Brands.Length; b++)
                    for (int j = 0; j < Judges.Length; j++)
                    {
                        int cnt = (int?)boost.Value[Brands[b]]?[Judges[j]] ?? 0;
                        float each = stats[b] == 0 ? notMatch : (float)Math.Floor((float)Math.Floor(CardScore(stats[b])) * JudgeRates[j]);
                        score += cnt * (int)(rate * each);
                        notes[Brands[b]] = (notes.TryGetValue(Brands[b], out int n) ? n : 0) + cnt;
                        if (j == 0) perfects[Brands[b]] = (perfects.TryGetValue(Brands[b], out n) ? n : 0) + cnt;
                    }
            }
            if (!clear) score = 0;
            int target = (int)track["target_score"];
            string grade = !clear ? "F" : score >= target ? "S" : score >= target * 8 / 10 ? "A" : score >= target * 6 / 10 ? "B" : "C";

            // Best score and ranking on the song among every user's best.
            JObject scores = user["scores"] as JObject ?? (JObject)(user["scores"] = new JObject());
            int prevBest = (int?)scores[songid]?["score"] ?? -1;
            int prevRanking = prevBest < 0 ? -1 : Ranking(songid, prevBest);
            bool isBest = score > prevBest;
            if (isBest) scores[songid] = new JObject { ["score"] = score, ["jump"] = jump };
            int ranking = Ranking(songid, Math.Max(score, prevBest));

            // Rewards, doubled by a running booster of their kind.
            string booster = user["booster"].Type == JTokenType.Object && (long)user["booster"]["endTS"] > now ? (string)user["booster"]["boostertype"] : "";
            int boostCoin = booster.StartsWith("Coin") || booster.StartsWith("Allinone") ? 2 : 1;
            int boostExp = booster.StartsWith("UserExp") || booster.StartsWith("Allinone") ? 2 : 1;
            int boostStone = booster.StartsWith("Stone") || booster.StartsWith("Allinone") ? 2 : 1;
            int coin = (score / 100 + (clear ? 100 : 0)) * boostCoin;
            int exp = (int)track["stamina"] * (clear ? 10 : 3) * boostExp;
            JObject reward = new JObject { ["COIN"] = coin, ["USEREXP"] = exp };
            JObject stones = new JObject();
            foreach (string brand in track["brand"].Select(b => (string)b))
            {
                int got = (perfects.TryGetValue(brand, out int p) ? p : 0) / 5 * boostStone;
                if (!clear || got == 0) continue;
                stones[brand] = new JObject { ["SMALL"] = got };
                user["stones"][brand]["SMALL"] = (int)user["stones"][brand]["SMALL"] + got;
            }
            if (stones.Count > 0) reward["STONE"] = stones;
            user["coin"] = (int)user["coin"] + coin;
            call.Result["totalScore"] = score;
            call.Result["grade"] = grade;
            call.Result["score"] = new JObject { ["isBestScore"] = isBest, ["currentScore"] = score, ["prevBestScore"] = prevBest };
            call.Result["ranking"] = new JObject { ["isBestRanking"] = prevRanking < 0 || ranking < prevRanking, ["currentRanking"] = ranking, ["prevRanking"] = prevRanking };
            call.Result["ingameReward"] = reward;

            // Rank-up by userstat.exptable: the exp that ends each level.
            int levelBefore = (int)user["level"], expBefore = (int)user["exp"];
            user["exp"] = expBefore + exp;
            JObject table = (JObject)Info["userstat"]["exptable"];
            while (table[(string)user["level"]] != null && (int)user["exp"] >= (int)table[(string)user["level"]]) user["level"] = (int)user["level"] + 1;
            if ((int)user["level"] != levelBefore)
            {
                JObject before = (JObject)_data["rankstat"][levelBefore.ToString()], after = Rank(user);
                call.Result["rankUp"] = new JObject
                {
                    ["stat"] = new JObject { ["before"] = before.DeepClone(), ["after"] = after.DeepClone() },
                    ["rank"] = new JObject { ["before"] = levelBefore, ["after"] = user["level"] },
                    ["exp"] = new JObject { ["before"] = expBefore, ["after"] = user["exp"] }
                };
            }

            // The unit's cards grow closer, up to their grade's max.
            JObject updated = new JObject();
            foreach (string uid in user["units"][(string)game["unitid"]]["cards"].Select(c => (string)c).Where(c => c != null))
            {
                JToken card = user["cards"][uid];
                int max = (int)Info["cardstat"]["maxIntimacy"][(string)Info["cardinfo"][(string)card["cardid"]]["grade"]];
                card["intimacy"] = Math.Min(max, (int)card["intimacy"] + (clear ? 2 : 1));
                updated[uid] = CardBlock(card);
            }
            call.Reply["newCards"] = new JObject { ["removed"] = new JArray(), ["added"] = new JObject(), ["updated"] = updated };

            if (clear)
            {
                Missions(call, user, songid, track, score, grade, combo, jump, coin, stones, notes, perfects, (int)result["skill"]["cnt"], game, now);
                if (!user["cleared"].Any(id => (string)id == songid)) ((JArray)user["cleared"]).Add(songid);
            }
            user["playCnt"] = (int)user["playCnt"] + 1;
            user["lastPlayTS"] = now;

            string friendid = (string)game["friendid"];
            if (friendid != null && FindUser(friendid) != null && !user["friends"].Any(id => (string)id == friendid))
                call.Result["friend_recommend"] = new JObject { [friendid] = new JObject { ["profile"] = game["friendstat"].DeepClone(), ["isFriend"] = false } };
        }

        /// <summary>The missions of the song's first unfinished stage that this play meets; their rewards go to the gift box.</summary>
        void Missions(Call call, JObject user, string songid, JToken track, int score, string grade, int combo, int jump, int coin,
            JObject stones, Dictionary<string, int> notes, Dictionary<string, int> perfects, int skills, JObject game, long now)
        {
            JObject progress = user["missions"][songid] as JObject ?? (JObject)(user["missions"][songid] = new JObject());
            JProperty stage = ((JObject)track["mission"]).Properties()
                .FirstOrDefault(s => ((JObject)s.Value).Properties().Any(m => !((bool?)progress[m.Name]?["reward"] ?? false)));
            if (stage == null) return;
            JArray success = new JArray();
            foreach (JProperty mission in ((JObject)stage.Value).Properties())
            {
                JObject done = progress[mission.Name] as JObject ?? (JObject)(progress[mission.Name] = new JObject { ["reward"] = false, ["stack"] = 0 });
                if ((bool)done["reward"]) continue;
                string main = (string)mission.Value["mission_main"], sub = (string)mission.Value["mission_sub"];
                int.TryParse(main, out int goal);
                JToken kind = Info["mission"][(string)mission.Value["mission_num"]];
                int got;
                switch ((string)kind["type"])
                {
                    case "SCORE": got = score; break;
                    case "COMBO": got = combo; break;
                    case "JUMP": got = jump; break;
                    case "SKILLACTIVE": got = skills; break;
                    case "GRADE": got = Array.IndexOf(Grades, grade) <= Array.IndexOf(Grades, main) ? goal : -1; break;
                    case "USECHARACTER":
                        got = user["units"][(string)game["unitid"]]["cards"].Any(c => (string)c != null
                            && (int)Info["cardinfo"][(string)user["cards"][(string)c]["cardid"]]["charactertype"] == goal) ? goal : -1;
                        break;
                    case "GETCOIN": got = (int)done["stack"] + coin; break;
                    case "GETSTONE": got = (int)done["stack"] + ((JObject)stones[sub ?? ""])?.Properties().Sum(p => (int)p.Value) ?? 0; break;
                    default:   // GETNOTE: the brand's notes, or its PERFECTs when the mission says so
                        got = (int)done["stack"] + ((((string)kind["desc"]).Contains("PERFECT") ? perfects : notes).TryGetValue(sub ?? "", out int n) ? n : 0);
                        break;
                }
                if (CumulativeMissions.Contains((string)kind["type"])) done["stack"] = got;
                if (got < goal) continue;
                done["reward"] = true;
                success.Add(mission.Name);
                AddGift(user, "ミッション報酬", mission.Value["reward"], now);
            }
            if (success.Count == 0) return;
            call.Result["missionSuccess"] = success;
            call.Reply["newStage"] = new JObject { ["updated"] = new JObject { [songid] = UserStage(user)[songid]["stage"] } };
        }

        /// <summary>Summed stats by brand: the unit's cards at their level with their own pets, and the helper's card.</summary>
        float[] UnitStats(JObject user, string unitid, JToken helper)
        {
            float[] stats = new float[Brands.Length];
            foreach (string uid in user["units"][unitid ?? "1ST"]["cards"].Select(c => (string)c).Where(c => c != null))
            {
                JToken card = user["cards"][uid];
                JArray attr = (JArray)_data["cardattr"][(string)card["cardid"]];
                int max = (int)Info["cardstat"]["maxLevel"][(string)Info["cardinfo"][(string)card["cardid"]]["grade"]];
                foreach (JArray stat in attr)
                    stats[Array.IndexOf(Brands, (string)stat[0])] += max <= 1 ? (int)stat[2]
                        : (int)stat[1] + (int)Math.Floor((float)((int)stat[2] - (int)stat[1]) * ((int)card["level"] - 1) / (max - 1));
                if ((string)card["pet"] != null)
                    foreach (JProperty stat in ((JObject)PetBlock(user["pets"][(string)card["pet"]])["attribute"]).Properties().SelectMany(s => ((JObject)s.Value).Properties()))
                        stats[Array.IndexOf(Brands, stat.Name)] += (int)stat.Value;
            }
            if (helper is JObject)
                foreach (JProperty stat in ((JObject)helper).Properties().SelectMany(s => ((JObject)s.Value).Properties()))
                    stats[Array.IndexOf(Brands, stat.Name)] += (int)stat.Value;
            return stats;
        }

        /// <summary>MSGameScript.convertScoreOfCardStat.</summary>
        static float CardScore(float stat)
        {
            return stat < 0 ? stat : (float)((stat * 0.3f) * ((-250 / (float)Math.Sqrt(stat * 0.3f + 250f)) + 66) / 510f);
        }

        /// <summary>1 + the users whose best on the song is higher.</summary>
        int Ranking(string songid, int score)
        {
            return 1 + _users.Values.Count(u => ((int?)u["scores"]?[songid]?["score"] ?? -1) > score);
        }
    }
}
