// Stand-in for the game server's user store (not available here): each user's state in memory and the reply blocks made from it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] Brands = { "COOL", "ETHNIC", "FEMININ", "LOVELY", "POP", "SEXY", "STAR" };
        static readonly string[] Slots = { "1ST", "2ND", "3RD" };
        static readonly string[] CumulativeMissions = { "GETCOIN", "GETSTONE", "GETNOTE" };

        readonly Dictionary<string, JObject> _users = new Dictionary<string, JObject>();
        int _nextUser = 200001;

        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
        static string Date(long ts) { return DateTimeOffset.FromUnixTimeSeconds(ts).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss"); }

        JObject Info { get { return (JObject)_data["gameinfo"]; } }

        /// <summary>gamedata's users: each one is the new-user template with its own fields over it.</summary>
        void LoadUsers()
        {
            foreach (KeyValuePair<string, JToken> entry in (JObject)_data["users"])
            {
                JObject user = (JObject)_data["newuser"].DeepClone();
                foreach (KeyValuePair<string, JToken> field in (JObject)entry.Value) user[field.Key] = field.Value.DeepClone();
                user["userid"] = entry.Key;
                Prepare(user);
                _users[entry.Key] = user;
            }
        }

        JObject NewUser()
        {
            string id;
            do id = "u" + _nextUser++; while (_users.ContainsKey(id));
            JObject user = (JObject)_data["newuser"].DeepClone();
            user["userid"] = id;
            user["tag"] = id.Substring(1);
            Prepare(user);
            _users[id] = user;
            return user;
        }

        /// <summary>Fills what the data leaves to the server: full stamina, dates, the collection.</summary>
        void Prepare(JObject user)
        {
            long now = Now;
            if (user["stamina"].Type == JTokenType.Null) user["stamina"] = Rank(user)["stamina"];
            if (user["staminaTS"].Type == JTokenType.Null) user["staminaTS"] = now;
            JArray collection = (JArray)user["collection"];
            foreach (JProperty card in ((JObject)user["cards"]).Properties())
                if (!collection.Any(id => (string)id == (string)card.Value["cardid"])) collection.Add(card.Value["cardid"]);
            foreach (JProperty gift in ((JObject)user["gifts"]).Properties())
            {
                if (gift.Value["regdate"] == null) gift.Value["regdate"] = Date(now);
                if (gift.Value["expiredTS"] == null) gift.Value["expiredTS"] = now + 30 * 86400;
            }
            foreach (JProperty message in ((JObject)user["messages"]).Properties())
                if ((string)message.Value["regdate"] == "") message.Value["regdate"] = Date(now);
        }

        JObject FindUser(string userid)
        {
            JObject user;
            return userid != null && _users.TryGetValue(userid, out user) ? user : null;
        }

        JObject Rank(JObject user) { return (JObject)_data["rankstat"][(string)user["level"]]; }

        string NextId(JObject user, string prefix)
        {
            int seq = (int)user["seq"] + 1;
            user["seq"] = seq;
            return prefix + seq;
        }

        /// <summary>A new level-1 card of the user, kept in the collection too; its uid.</summary>
        string AddCard(JObject user, string cardid)
        {
            string uid = NextId(user, "c");
            user["cards"][uid] = new JObject { ["cardid"] = cardid, ["level"] = 1, ["exp"] = 0, ["intimacy"] = 0, ["pet"] = null };
            if (!user["collection"].Any(id => (string)id == cardid)) ((JArray)user["collection"]).Add(cardid);
            return uid;
        }

        /// <summary>A new level-1 pet of the user; its uid.</summary>
        string AddPet(JObject user, string petid)
        {
            string uid = NextId(user, "p");
            user["pets"][uid] = new JObject { ["petid"] = petid, ["level"] = 1, ["card"] = null };
            return uid;
        }

        void AddGift(JObject user, string desc, JToken reward, long now)
        {
            user["gifts"][NextId(user, "g")] = new JObject
            {
                ["desc"] = desc, ["reward"] = reward.DeepClone(), ["regdate"] = Date(now), ["expiredTS"] = now + 30 * 86400
            };
        }

        /// <summary>Stamina regained since it was last stored; maxDate is when it is full, -1 when it is.</summary>
        int Stamina(JObject user, long now, out long maxDate)
        {
            int max = (int)Rank(user)["stamina"], sec = (int)_data["staminaSec"];
            int current = (int)user["stamina"];
            long since = (long)user["staminaTS"];
            if (current < max && now - since >= sec)
            {
                long regained = Math.Min(max - current, (now - since) / sec);
                current += (int)regained;
                since += regained * sec;
            }
            if (current >= max) since = now;
            user["stamina"] = current;
            user["staminaTS"] = since;
            maxDate = current >= max ? -1 : since + (long)(max - current) * sec;
            return current;
        }

        /// <summary>The blocks every reply of a logged-in user carries.</summary>
        void AddUserBlocks(Call call)
        {
            JObject user = call.User;
            call.Reply["init"] = Init(user);
            JObject cards = new JObject(), pets = new JObject();
            foreach (JProperty card in ((JObject)user["cards"]).Properties()) cards[card.Name] = CardBlock(card.Value);
            foreach (JProperty pet in ((JObject)user["pets"]).Properties()) pets[pet.Name] = PetBlock(pet.Value);
            call.Reply["usercard"] = cards;
            call.Reply["userpet"] = pets;
            foreach (string key in new[] { "newCards", "newPets" })
                if (call.Reply[key] == null)
                    call.Reply[key] = new JObject { ["removed"] = new JArray(), ["added"] = new JObject(), ["updated"] = new JObject() };
            call.Reply["userstage"] = UserStage(user);
        }

        JObject Init(JObject user)
        {
            long now = Now, maxDate;
            JObject rank = Rank(user);
            JObject attend = Attend(user, now);
            int stamina = Stamina(user, now, out maxDate);
            if (user["booster"].Type == JTokenType.Object && (long)user["booster"]["endTS"] <= now) user["booster"] = null;

            JObject goods = new JObject
            {
                ["coin"] = user["coin"], ["gem"] = user["gem"], ["friendPoint"] = user["friendPoint"],
                ["items"] = user["items"].DeepClone(), ["stones"] = new JObject()
            };
            foreach (string brand in Brands)
            {
                JToken owned = user["stones"][brand];
                goods["stones"][brand] = new JObject
                {
                    ["SMALL"] = (int?)owned?["SMALL"] ?? 0, ["MEDIUM"] = (int?)owned?["MEDIUM"] ?? 0, ["LARGE"] = (int?)owned?["LARGE"] ?? 0
                };
            }
            if (user["booster"].Type == JTokenType.Object) goods["booster"] = user["booster"].DeepClone();

            JObject units = new JObject();
            foreach (string slot in Slots)
            {
                JArray members = (JArray)user["units"][slot]["cards"];
                JObject list = new JObject();
                for (int i = 0; i < 3; i++)
                {
                    string uid = (string)members[i];
                    list[Slots[i]] = uid != null && user["cards"][uid] != null ? uid : null;
                }
                units[slot] = new JObject { ["name"] = user["units"][slot]["name"], ["card_uid_list"] = list };
            }

            JObject init = new JObject
            {
                ["stat"] = new JObject { ["level"] = user["level"], ["exp"] = user["exp"], ["tutorial"] = user["tutorial"], ["life"] = rank["life"] },
                ["goods"] = goods,
                ["stamina"] = new JObject { ["current"] = stamina, ["max"] = rank["stamina"], ["maxDate"] = maxDate },
                ["deck"] = new JObject
                {
                    ["cardDeck"] = new JObject { ["max"] = user["cardDeck"] },
                    ["petDeck"] = new JObject { ["max"] = user["petDeck"] },
                    ["friendDeck"] = new JObject { ["max"] = rank["friend"] }
                },
                ["profile"] = new JObject
                {
                    ["nick"] = user["nick"], ["comment"] = user["comment"], ["playCnt"] = user["playCnt"], ["collections"] = Collections(user)
                },
                ["account"] = new JObject { ["email"] = user["email"], ["sso"] = user["sso"] },
                ["serverTS"] = now,
                ["nickTag"] = user["tag"],
                ["cnt"] = new JObject
                {
                    ["feedback"] = 0, ["gift"] = ((JObject)user["gifts"]).Count, ["message"] = ((JObject)user["messages"]).Count,
                    ["friend"] = new JObject { ["cnt"] = ((JArray)user["friends"]).Count, ["reg"] = ((JArray)user["requests"]).Count }
                },
                ["resourceVer"] = ResourceVer(user),
                ["purchased_music"] = new JArray(user["paid"].Where(id => Info["songshop"][(string)id] != null)),
                ["stage"] = new JObject { ["cleared"] = user["cleared"].DeepClone(), ["paid"] = user["paid"].DeepClone() },
                ["unit"] = units,
                ["main_unit"] = user["mainUnit"]
            };
            if (attend != null) init["attend"] = attend;
            return init;
        }

        /// <summary>The count of collected cards of each grade, "1".."7".</summary>
        JObject Collections(JObject user)
        {
            JObject collections = new JObject();
            for (int grade = 1; grade <= 7; grade++)
                collections[grade.ToString()] = user["collection"].Count(id => (int?)Info["cardinfo"][(string)id]?["grade"] == grade);
            return collections;
        }

        /// <summary>The first reply of a server day (UTC) after the tutorial stamps the card and sends its reward as a gift.</summary>
        JObject Attend(JObject user, long now)
        {
            string today = Date(now).Substring(0, 10);
            if ((int)user["tutorial"] != -1 || (string)user["attendDay"] == today) return null;
            JObject table = (JObject)_data["attend"];
            JArray rewards = (JArray)table["rewards"];
            int cnt = (int)user["attendCnt"] % rewards.Count + 1;
            user["attendDay"] = today;
            user["attendCnt"] = cnt;
            JToken reward = rewards[cnt - 1];
            AddGift(user, (string)table["desc_1"] + " " + cnt + "日目", reward, now);
            return new JObject
            {
                ["img"] = table["img"], ["cnt"] = cnt, ["desc_1"] = table["desc_1"],
                ["desc_2"] = cnt + "日目のログインボーナス", ["desc_3"] = RewardText(reward) + "をギフトBOXに送りました。"
            };
        }

        string RewardText(JToken reward)
        {
            string type = (string)reward["type"], sub = (string)reward["sub_1"];
            string name =
                type == "COIN" ? "コイン" : type == "GEM" ? "ジェム" : type == "STAMINA" ? "スタミナ" : type == "FRIEND_POINT" ? "フレンドポイント" :
                type == "STONE" ? sub + " " + reward["sub_2"] + " プリズムストーン" :
                type == "PET" ? (string)Info["petinfo"][sub]["name"] : type == "CARD" ? (string)Info["cardinfo"][sub]["character"] : sub;
            return name + " ×" + reward["amount"];
        }

        /// <summary>A card as PRDeck.SetValue reads it: level-1 stats in attribute, max-level stats in last_attribute.</summary>
        JObject CardBlock(JToken card)
        {
            JArray stats = (JArray)_data["cardattr"][(string)card["cardid"]];
            JObject attribute = new JObject(), last = new JObject();
            for (int i = 0; i < 3; i++)
            {
                attribute[Slots[i]] = new JObject { [(string)stats[i][0]] = stats[i][1] };
                last[Slots[i]] = stats[i][2];
            }
            return new JObject
            {
                ["cardid"] = card["cardid"],
                ["card_stat"] = new JObject { ["exp"] = card["exp"], ["level"] = card["level"], ["intimacy"] = card["intimacy"] },
                ["attribute"] = attribute,
                ["last_attribute"] = last,
                ["equipped_petuid"] = (string)card["pet"] ?? ""   // "" (not null) lets PRCard drop a pet it had
            };
        }

        /// <summary>A pet as PRPet.SetValue reads it, its stats grown linearly up to its max level.</summary>
        JObject PetBlock(JToken pet)
        {
            string petid = (string)pet["petid"];
            JArray stats = (JArray)_data["petattr"][petid];
            int level = (int)pet["level"];
            int max = (int)Info["petstat"]["maxLevel"][(string)Info["petinfo"][petid]["grade"]];
            JObject attribute = new JObject();
            for (int i = 0; i < 3; i++)
            {
                int low = (int)stats[i][1], high = (int)stats[i][2];
                attribute[Slots[i]] = new JObject { [(string)stats[i][0]] = max > 1 ? low + (high - low) * (level - 1) / (max - 1) : high };
            }
            return new JObject
            {
                ["petid"] = petid,
                ["pet_stat"] = new JObject { ["level"] = level },
                ["attribute"] = attribute,
                ["equipped_carduid"] = (string)pet["card"] ?? ""
            };
        }

        /// <summary>Each track's clear/paid flags and mission progress; finished_set = the leading stages whose missions are all rewarded.</summary>
        JObject UserStage(JObject user)
        {
            JObject result = new JObject();
            foreach (JProperty track in ((JObject)Info["musicinfo"]).Properties())
            {
                JToken progress = user["missions"][track.Name];
                JObject stages = new JObject();
                JArray finished = new JArray();
                bool leading = true;
                foreach (JProperty stage in ((JObject)track.Value["mission"]).Properties())
                {
                    JObject missions = new JObject();
                    bool all = true;
                    foreach (JProperty mission in ((JObject)stage.Value).Properties())
                    {
                        JToken done = progress?[mission.Name];
                        string type = (string)Info["mission"][(string)mission.Value["mission_num"]]["type"];
                        missions[mission.Name] = new JObject
                        {
                            ["reward"] = (bool?)done?["reward"] ?? false,
                            ["isStack"] = CumulativeMissions.Contains(type),
                            ["stack"] = (int?)done?["stack"] ?? 0
                        };
                        all &= (bool)missions[mission.Name]["reward"];
                    }
                    stages[stage.Name] = missions;
                    leading &= all;
                    if (leading) finished.Add(stage.Name);
                }
                result[track.Name] = new JObject
                {
                    ["isClear"] = user["cleared"].Any(id => (string)id == track.Name),
                    ["isPaid"] = user["paid"].Any(id => (string)id == track.Name),
                    ["finished_set"] = finished,
                    ["stage"] = stages
                };
            }
            return result;
        }
    }
}
