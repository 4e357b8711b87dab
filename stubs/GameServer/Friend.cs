// Stand-in for the game server's friend API (not available here): one friend graph between the users; each action changes both sides.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // friends: both ways; requests: invites others sent to the user; invites: the user's own, still unanswered.
        partial void AddFriendEndpoints()
        {
            _endpoints["friendlist"] = FriendList;
            _endpoints["accept"] = Accept;
            _endpoints["reject"] = call => Withdraw(call, "requests", "invites");
            _endpoints["cancel"] = call => Withdraw(call, "invites", "requests");
            _endpoints["remove"] = call => Withdraw(call, "friends", "friends");
            _endpoints["findfriend"] = FindFriend;
            _endpoints["invite"] = Invite;
        }

        /// <summary>A user as others see it: rank, last login, collection counts and the main unit's leader card with its pet.</summary>
        JObject Profile(JObject user)
        {
            long last = Math.Max((long)user["lastPlayTS"], (long)user["lastLoginTS"]);
            JObject profile = new JObject
            {
                ["nick"] = user["nick"], ["comment"] = user["comment"], ["playCnt"] = user["playCnt"], ["rank"] = user["level"],
                ["lastPlayTS"] = last, ["lastPlayDate"] = Date(last), ["collections"] = Collections(user)
            };
            string uid = (string)user["units"][(string)user["mainUnit"]]["cards"][0];
            JToken card = uid != null ? user["cards"][uid] : null;
            if (card == null) return profile;
            JObject block = CardBlock(card);
            string pet = (string)card["pet"];
            profile["card"] = new JObject
            {
                ["card_id"] = card["cardid"], ["level"] = card["level"], ["att_score"] = block["attribute"],
                ["last_attribute"] = block["last_attribute"], ["pet_id"] = pet != null ? user["pets"][pet]?["petid"] : null
            };
            return profile;
        }

        JObject FriendSection(JObject user, string list, bool isFriend)
        {
            JObject section = new JObject();
            foreach (JObject other in user[list].Select(id => FindUser((string)id)).Where(other => other != null))
                section[(string)other["userid"]] = new JObject { ["isFriend"] = isFriend, ["profile"] = Profile(other) };
            return section;
        }

        static bool Listed(JObject user, string list, string userid) { return user[list].Any(id => (string)id == userid); }

        static void Unlist(JObject user, string list, string userid)
        {
            foreach (JToken id in user[list].Where(id => (string)id == userid).ToList()) id.Remove();
        }

        void FriendList(Call call)
        {
            call.Result["request"] = FriendSection(call.User, "requests", false);
            call.Result["list"] = FriendSection(call.User, "friends", true);
            call.Result["invite"] = FriendSection(call.User, "invites", false);
        }

        /// <summary>{friendid}: the request becomes a friendship on both sides, while both lists have room.</summary>
        void Accept(Call call)
        {
            JObject user = call.User, other = FindUser((string)call.Req["friendid"]);
            if (other == null || !Listed(user, "requests", (string)other["userid"]))
            {
                call.Fail(2, "友達申請が見つかりません。");
                return;
            }
            if (((JArray)user["friends"]).Count >= (int)Rank(user)["friend"] || ((JArray)other["friends"]).Count >= (int)Rank(other)["friend"])
            {
                call.Fail(3, "友達の数が上限に達しています。");
                return;
            }
            Withdraw(call, "requests", "invites");
            ((JArray)user["friends"]).Add(other["userid"]);
            ((JArray)other["friends"]).Add(user["userid"]);
        }

        /// <summary>{friendid}: drops the friend from the user's list and the user from the friend's matching list.</summary>
        void Withdraw(Call call, string mine, string theirs)
        {
            string friendid = (string)call.Req["friendid"];
            JObject other = FindUser(friendid);
            if (other == null || !Listed(call.User, mine, friendid))
            {
                call.Fail(2, "該当するユーザーが見つかりません。");
                return;
            }
            Unlist(call.User, mine, friendid);
            Unlist(other, theirs, (string)call.User["userid"]);
        }

        /// <summary>{friendtag}: the user with that tag (typed alone or as nick#tag), else no friend entry.</summary>
        void FindFriend(Call call)
        {
            string tag = ((string)call.Req["friendtag"] ?? "").Trim();
            tag = tag.Substring(tag.LastIndexOf('#') + 1);
            JObject found = _users.Values.FirstOrDefault(user => (string)user["tag"] == tag);
            if (found != null)
                call.Result["friend"] = new JObject { [(string)found["userid"]] = new JObject { ["isFriend"] = Listed(found, "friends", (string)call.User["userid"]), ["profile"] = Profile(found) } };
        }

        /// <summary>{friendid}: the user's invite, a request on the other side; none to oneself, a friend, or one already pending either way.</summary>
        void Invite(Call call)
        {
            JObject user = call.User, other = FindUser((string)call.Req["friendid"]);
            string userid = (string)user["userid"];
            if (other == null || other == user)
                call.Fail(2, "該当するユーザーが見つかりません。");
            else if (Listed(other, "friends", userid))
                call.Fail(4, "すでに友達です。");
            else if (Listed(other, "requests", userid) || Listed(other, "invites", userid))
                call.Fail(5, "すでに友達申請中です。");
            else
            {
                ((JArray)user["invites"]).Add(other["userid"]);
                ((JArray)other["requests"]).Add(userid);
            }
        }
    }
}
