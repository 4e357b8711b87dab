// Stand-in for the game server's notices, gift box, coupons and member ranking (not available here).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        partial void AddNoticeEndpoints()
        {
            _endpoints["getmessage"] = GetMessage;
            _endpoints["readmessage"] = ReadMessage;
            _endpoints["getgifts"] = GetGifts;
            _endpoints["receivegifts"] = ReceiveGifts;
            _endpoints["usecoupon"] = UseCoupon;
            _endpoints["intimacyranking"] = IntimacyRanking;
        }

        /// <summary>The user's messages; a WEBVIEW one carries its page on this server as detail.</summary>
        void GetMessage(Call call)
        {
            JObject list = new JObject();
            foreach (JProperty message in ((JObject)call.User["messages"]).Properties())
            {
                JObject entry = (JObject)message.Value.DeepClone();
                if ((string)entry["target"] == "WEBVIEW") entry["detail"] = Url + "web/message_" + message.Name;
                list[message.Name] = entry;
            }
            call.Result["message_list"] = list;
        }

        /// <summary>{messageuid}: drops the message; an unknown uid is refused.</summary>
        void ReadMessage(Call call)
        {
            string uid = (string)call.Req["messageuid"];
            if (uid == null || !((JObject)call.User["messages"]).Remove(uid))
            {
                call.Fail(2, "このお知らせはありません。");
                return;
            }
            call.Result["removed_message"] = new JArray(uid);
        }

        void GetGifts(Call call)
        {
            call.Result["gift_list"] = call.User["gifts"].DeepClone();
        }

        /// <summary>{giftuidlist}: credits each gift's reward and drops it; any unknown uid refuses the whole claim.</summary>
        void ReceiveGifts(Call call)
        {
            JObject gifts = (JObject)call.User["gifts"];
            List<string> uids = (call.Req["giftuidlist"] as JArray)?.Select(uid => (string)uid).ToList();
            if (uids == null || uids.Count == 0 || uids.Any(uid => uid == null || gifts[uid] == null))
            {
                call.Fail(2, "受け取れないギフトがあります。");
                return;
            }
            foreach (string uid in uids.Distinct())
            {
                Credit(call.User, gifts[uid]["reward"], call);
                gifts.Remove(uid);
            }
            call.Result["removed_gift_list"] = new JArray(uids.Distinct());
        }

        /// <summary>Gives the user a reward {type, sub_1, sub_2, amount}; new cards and pets go into the reply's newCards/newPets.</summary>
        void Credit(JObject user, JToken reward, Call call)
        {
            string type = (string)reward["type"], sub1 = (string)reward["sub_1"], sub2 = (string)reward["sub_2"];
            int amount = (int?)reward["amount"] ?? 1;
            switch (type)
            {
                case "GEM": user["gem"] = (int)user["gem"] + amount; break;
                case "COIN": user["coin"] = (int)user["coin"] + amount; break;
                case "FRIEND_POINT": user["friendPoint"] = (int)user["friendPoint"] + amount; break;
                case "STAMINA":
                    long maxDate;
                    user["stamina"] = Stamina(user, Now, out maxDate) + amount;
                    break;
                case "ITEM": user["items"][sub1] = ((int?)user["items"][sub1] ?? 0) + amount; break;
                case "STONE":
                    if (user["stones"][sub1] == null) user["stones"][sub1] = new JObject();
                    user["stones"][sub1][sub2] = ((int?)user["stones"][sub1][sub2] ?? 0) + amount;
                    break;
                case "CARD":
                case "PET":
                    string key = type == "CARD" ? "newCards" : "newPets";
                    if (call.Reply[key] == null)
                        call.Reply[key] = new JObject { ["removed"] = new JArray(), ["added"] = new JObject(), ["updated"] = new JObject() };
                    for (int i = 0; i < amount; i++)
                    {
                        string uid = type == "CARD" ? AddCard(user, sub1) : AddPet(user, sub1);
                        JObject block = type == "CARD" ? CardBlock(user["cards"][uid]) : PetBlock(user["pets"][uid]);
                        block["gift"] = false;
                        call.Reply[key]["added"][uid] = block;
                    }
                    break;
            }
        }

        /// <summary>{coupon}: a code of gamedata's coupons puts its reward into the gift box, once per user.</summary>
        void UseCoupon(Call call)
        {
            string code = ((string)call.Req["coupon"] ?? "").Trim().ToUpperInvariant();
            JObject coupon = _data["coupons"]?[code] as JObject;
            if (coupon == null)
            {
                call.Fail(2, "このコードは無効です。");
                return;
            }
            if (call.User["coupons"] == null) call.User["coupons"] = new JArray();
            JArray used = (JArray)call.User["coupons"];
            if (used.Any(c => (string)c == code))
            {
                call.Fail(3, "このコードは入力済みです。");
                return;
            }
            used.Add(code);
            AddGift(call.User, (string)coupon["desc"], coupon["reward"], Now);
        }

        /// <summary>The intimacy of the user's cards summed per character number.</summary>
        void IntimacyRanking(Call call)
        {
            JObject list = new JObject();
            foreach (JProperty card in ((JObject)call.User["cards"]).Properties())
            {
                string character = (string)Info["cardinfo"][(string)card.Value["cardid"]]["charactertype"];
                list[character] = ((int?)list[character] ?? 0) + (int)card.Value["intimacy"];
            }
            call.Result["list"] = list;
        }
    }
}
