// Stand-in for the game server's recruit and unit API (not available here): card and pet draws, unit slots, the main unit and unit names.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        Random _draws;   // the draws' random, seeded from gamedata's "seed"

        partial void AddRecruitEndpoints()
        {
            _endpoints["cardgacha"] = CardGacha;
            _endpoints["petgacha"] = PetGacha;
            _endpoints["setunit"] = SetUnit;
            _endpoints["setmainunit"] = SetMainUnit;
            _endpoints["setunitname"] = SetUnitName;
        }

        /// <summary>A catalog id drawn with the seeded random.</summary>
        string Draw(string table)
        {
            if (_draws == null) _draws = new Random((int)_data["seed"]);
            JProperty[] ids = ((JObject)Info[table]).Properties().ToArray();
            return ids[_draws.Next(ids.Length)].Name;
        }

        /// <summary>{gachacnt, gachatype 1 gem | 2 friend point} (missing: 1 and 1): spends gacha_price.card or card_10,
        /// draws that many cards from cardinfo and adds them as new usercards; newCards.added lists them.</summary>
        void CardGacha(Call call)
        {
            JObject user = call.User;
            int count = (int?)call.Req["gachacnt"] ?? 1;
            if (user == null || (count != 1 && count != 10)) { call.Fail(2, "引けない回数です。"); return; }
            string currency = ((int?)call.Req["gachatype"] ?? 1) == 2 ? "friendPoint" : "gem";
            int price = (int)Info["gacha_price"][count == 10 ? "card_10" : "card"][currency == "gem" ? "gem" : "friend_point"];
            if ((int)user[currency] < price) { call.Fail(2, currency == "gem" ? "ジェムが足りません。" : "フレンドポイントが足りません。"); return; }
            if (((JObject)user["cards"]).Count + count > (int)user["cardDeck"]) { call.Fail(2, "保有メンバー数が足りません。"); return; }
            user[currency] = (int)user[currency] - price;
            JObject added = new JObject();
            for (int i = 0; i < count; i++)
            {
                string uid = AddCard(user, Draw("cardinfo"));
                added[uid] = CardBlock(user["cards"][uid]);
                added[uid]["gift"] = false;
            }
            call.Reply["newCards"] = new JObject { ["removed"] = new JArray(), ["added"] = added, ["updated"] = new JObject() };
        }

        /// <summary>{gachacnt}: spends gacha_price.pet or pet_10 coins, draws that many pets from petinfo; newPets.added lists them.</summary>
        void PetGacha(Call call)
        {
            JObject user = call.User;
            int count = (int?)call.Req["gachacnt"] ?? 1;
            if (user == null || (count != 1 && count != 10)) { call.Fail(2, "引けない回数です。"); return; }
            int price = (int)Info["gacha_price"][count == 10 ? "pet_10" : "pet"]["coin"];
            if ((int)user["coin"] < price) { call.Fail(2, "コインが足りません。"); return; }
            if (((JObject)user["pets"]).Count + count > (int)user["petDeck"]) { call.Fail(2, "保有ペアとも数が足りません。"); return; }
            user["coin"] = (int)user["coin"] - price;
            JObject added = new JObject();
            for (int i = 0; i < count; i++)
            {
                string uid = AddPet(user, Draw("petinfo"));
                added[uid] = PetBlock(user["pets"][uid]);
                added[uid]["gift"] = false;
            }
            call.Reply["newPets"] = new JObject { ["removed"] = new JArray(), ["added"] = added, ["updated"] = new JObject() };
        }

        /// <summary>{unitlist: {1ST|2ND|3RD: {1ST, 2ND, 3RD: usercarduid | null}}}: each card the user's and once in its unit.</summary>
        void SetUnit(Call call)
        {
            JObject user = call.User, units = call.Req["unitlist"] as JObject;
            if (user == null || units == null) { call.Fail(2, "ユニットがありません。"); return; }
            foreach (JProperty unit in units.Properties())
            {
                string[] uids = Slots.Select(slot => (string)unit.Value[slot]).ToArray();
                if (!Slots.Contains(unit.Name) || uids.Any(uid => uid != null && user["cards"][uid] == null)
                    || uids.Where(uid => uid != null).Distinct().Count() != uids.Count(uid => uid != null))
                {
                    call.Fail(2, "ユニットのメンバーが正しくありません。");
                    return;
                }
            }
            foreach (JProperty unit in units.Properties())
                user["units"][unit.Name]["cards"] = new JArray(Slots.Select(slot => (string)unit.Value[slot]));
        }

        /// <summary>{unitid}: the unit becomes the main one (its first slot must hold a card).</summary>
        void SetMainUnit(Call call)
        {
            string id = (string)call.Req["unitid"];
            if (call.User == null || !Slots.Contains(id) || call.User["units"][id]["cards"][0].Type == JTokenType.Null)
            {
                call.Fail(2, "メインにできないユニットです。");
                return;
            }
            call.User["mainUnit"] = id;
        }

        /// <summary>{unitid, unitname}: stores the name; an empty one is refused.</summary>
        void SetUnitName(Call call)
        {
            string id = (string)call.Req["unitid"], name = ((string)call.Req["unitname"] ?? "").Trim();
            if (call.User == null || !Slots.Contains(id) || name.Length == 0)
            {
                call.Fail(2, "ユニット名を入力してください。");
                return;
            }
            call.User["units"][id]["name"] = name;
        }
    }
}
