// Stand-in for the game server's song select API (not available here): the song ranking, the helpers for a song, today's daily songs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        const long Kst = 9 * 3600;   // the server's day and week are Korean time (MS.KST)
        const int OtherHelpers = 5;

        partial void AddSongEndpoints()
        {
            _endpoints["songranking"] = SongRanking;
            _endpoints["ingamefriend"] = InGameFriend;
            Action<Call> gameInfo = _endpoints["getgameinfo"];
            _endpoints["getgameinfo"] = call => { gameInfo(call); DailyToday(call.Result); };
        }

        /// <summary>A DAILY track that gamedata gives no weekday is served as today's song.</summary>
        static void DailyToday(JObject info)
        {
            int today = (int)DateTimeOffset.FromUnixTimeSeconds(Now + Kst).DayOfWeek;
            foreach (JProperty track in ((JObject)info["musicinfo"]).Properties())
                if ((string)track.Value["songtype"] == "DAILY" && track.Value["daily_type"].Type == JTokenType.Null)
                    track.Value["daily_type"] = today;
        }

        JToken Song(Call call)
        {
            JToken track = Info["musicinfo"][(string)call.Req["songid"] ?? ""];
            if (track == null) call.Fail(2, "楽曲が見つかりません。");
            return track;
        }

        /// <summary>{songid}: the users' best scores on the song by rank, the user's own rank and the week's end.</summary>
        void SongRanking(Call call)
        {
            JToken track = Song(call);
            if (track == null) return;
            string songid = (string)track["songid"];
            List<JObject> ranked = _users.Values.Where(user => user["scores"]?[songid] != null)
                .OrderByDescending(user => (int)user["scores"][songid]["score"]).ThenByDescending(user => (int)user["scores"][songid]["jump"])
                .ThenBy(user => (string)user["userid"], StringComparer.Ordinal).ToList();
            JObject list = new JObject(), myrank = new JObject();
            for (int i = 0; i < ranked.Count; i++)
            {
                JObject user = ranked[i];
                JToken best = user["scores"][songid];
                list[(i + 1).ToString()] = new JObject
                {
                    ["userid"] = user["userid"], ["score"] = best["score"], ["jump"] = best["jump"], ["profile"] = Profile(user)
                };
                if (user == call.User)
                    myrank[(i + 1).ToString()] = new JObject { ["percentage"] = (i + 1) * 100 / ranked.Count, ["score"] = best["score"], ["jump"] = best["jump"] };
            }
            call.Result["list"] = list;
            call.Result["myrank"] = myrank;
            call.Result["weeklimit"] = WeekEnd(Now);
        }

        /// <summary>The next Monday 0:00 of the server's week, in epoch seconds.</summary>
        static long WeekEnd(long now)
        {
            DateTime local = DateTimeOffset.FromUnixTimeSeconds(now + Kst).UtcDateTime;
            DateTime monday = local.Date.AddDays(((int)DayOfWeek.Monday - (int)local.DayOfWeek + 7) % 7);
            if (monday <= local) monday = monday.AddDays(7);
            return new DateTimeOffset(monday, TimeSpan.Zero).ToUnixTimeSeconds() - Kst;
        }

        /// <summary>{songid}: the helpers for the song: the user's friends, then other players who last played most recently.</summary>
        void InGameFriend(Call call)
        {
            JToken track = Song(call);
            if (track == null) return;
            string songid = (string)track["songid"];
            JArray friends = (JArray)call.User["friends"];
            IEnumerable<JObject> others = _users.Values
                .Where(user => user != call.User && (int)user["tutorial"] == -1 && !friends.Any(id => (string)id == (string)user["userid"]))
                .OrderByDescending(user => (long)user["lastPlayTS"]).Take(OtherHelpers);
            JObject list = new JObject();
            foreach (JObject user in friends.Select(id => FindUser((string)id)).Where(user => user != null).Concat(others))
            {
                JObject profile = Profile(user);
                if (profile["card"] == null) continue;
                JObject helper = new JObject { ["isFriend"] = friends.Any(id => (string)id == (string)user["userid"]), ["profile"] = profile };
                JToken best = user["scores"]?[songid];
                if (best != null)
                {
                    helper["score"] = best["score"];
                    helper["jump"] = best["jump"];
                }
                list[(string)user["userid"]] = helper;
            }
            call.Result["friendlist"] = list;
        }
    }
}
