// Stand-in for the game server's card and pet API (not available here): deco, evolve, stones, sale, pet deco and equip, collection.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] Sizes = { "SMALL", "MEDIUM", "LARGE" };

        partial void AddCardEndpoints()
        {
            _endpoints["carddeco"] = CardDeco;
            _endpoints["cardevolve"] = CardEvolve;
            _endpoints["cardtostone"] = CardToStone;
            _endpoints["cardsell"] = CardSell;
            _endpoints["petsell"] = PetSell;
            _endpoints["petdeco"] = PetDeco;
            _endpoints["petequip"] = PetEquip;
            _endpoints["getcollection"] = GetCollection;
        }

        JToken CardInfo(JToken card) { return Info["cardinfo"][(string)card["cardid"]]; }
        int CardGrade(JToken card) { return (int)CardInfo(card)["grade"]; }
        string CardBrand(JToken card) { return (string)Info["cardstat"]["character"][(string)CardInfo(card)["charactertype"]]["brand"]; }
        int PetGrade(JToken pet) { return (int)Info["petinfo"][(string)pet["petid"]]["grade"]; }
        int PetMaxLevel(JToken pet) { return (int)Info["petstat"]["maxLevel"][PetGrade(pet).ToString()]; }
        static bool InUnit(JObject user, string uid) { return Slots.Any(slot => user["units"][slot]["cards"].Any(id => (string)id == uid)); }
        static int Stones(JObject user, string brand, string size) { return (int?)user["stones"][brand]?[size] ?? 0; }

        /// <summary>The reply's newCards or newPets block, with the three keys PRDeck.SetValue reads.</summary>
        static JObject Changes(Call call, string key)
        {
            if (call.Reply[key] == null)
                call.Reply[key] = new JObject { ["removed"] = new JArray(), ["added"] = new JObject(), ["updated"] = new JObject() };
            return (JObject)call.Reply[key];
        }

        void Updated(Call call, string uid)
        {
            bool isCard = uid.StartsWith("c");
            JToken item = call.User[isCard ? "cards" : "pets"][uid];
            Changes(call, isCard ? "newCards" : "newPets")["updated"][uid] = isCard ? CardBlock(item) : PetBlock(item);
        }

        /// <summary>The user's card or pet named by the request's field; null (and a refusal) when it is missing.</summary>
        static JToken Target(Call call, string field, string kind)
        {
            string uid = (string)call.Req[field];
            JToken item = uid == null ? null : call.User[kind][uid];
            if (item == null) call.Fail(2, "対象が見つかりません。");
            return item;
        }

        /// <summary>The user's cards or pets named by the request's list; null (and a refusal) when one is missing.</summary>
        List<string> Owned(Call call, string field, string kind)
        {
            List<string> uids = (call.Req[field] as JArray ?? new JArray()).Select(id => (string)id).ToList();
            if (uids.Count == 0 || uids.Any(uid => call.User[kind][uid] == null) || uids.Distinct().Count() != uids.Count)
            {
                call.Fail(2, "対象が見つかりません。");
                return null;
            }
            return uids;
        }

        /// <summary>{sourcestonelist:{BRAND:{SIZE:n}}, targetcarduid}: spends the stones and stones × statTable[level].coin coins,
        /// adds each stone's exp (stonestat: the brand's place on the card + default, + star for STAR) and levels the card up.</summary>
        void CardDeco(Call call)
        {
            JObject user = call.User;
            string uid = (string)call.Req["targetcarduid"];
            JToken card = Target(call, "targetcarduid", "cards");
            if (card == null) return;
            JObject table = (JObject)Info["stonestat"]["exptable"];
            JArray attr = (JArray)_data["cardattr"][(string)card["cardid"]];
            string[] places = { "first", "second", "third" };
            int count = 0, exp = 0;
            JObject stones = call.Req["sourcestonelist"] as JObject ?? new JObject();
            foreach (JProperty brand in stones.Properties())
                foreach (string size in Sizes)
                {
                    int n = (int?)brand.Value[size] ?? 0;
                    if (n == 0) continue;
                    if (n < 0 || !Brands.Contains(brand.Name) || Stones(user, brand.Name, size) < n)
                    {
                        call.Fail(2, "プリズムストーンが足りません。");
                        return;
                    }
                    int place = attr.ToList().FindIndex(stat => (string)stat[0] == brand.Name);
                    int each = brand.Name == "STAR" ? (int)table["star"][size] : 0;
                    each += place >= 0 ? (int)table[places[place]][size] + (int)table["default"][size] : brand.Name == "STAR" ? 0 : (int)table["default"][size];
                    count += n;
                    exp += n * each;
                }
            JObject stat = (JObject)Info["cardstat"];
            int level = (int)card["level"], max = (int)stat["maxLevel"][CardGrade(card).ToString()];
            int cost = count * (int)stat["statTable"][level.ToString()]["coin"];
            if (count == 0 || level >= max)
            {
                call.Fail(2, "デコできません。");
                return;
            }
            if ((int)user["coin"] < cost)
            {
                call.Fail(2, "コインが足りません。");
                return;
            }
            foreach (JProperty brand in stones.Properties())
                foreach (string size in Sizes)
                    user["stones"][brand.Name][size] = Stones(user, brand.Name, size) - ((int?)brand.Value[size] ?? 0);
            user["coin"] = (int)user["coin"] - cost;
            int total = (int)card["exp"] + exp;
            while (level < max && total >= (int)stat["statTable"][level.ToString()]["exp"]) level++;
            if (level == max) total = Math.Min(total, (int)stat["statTable"][(max - 1).ToString()]["exp"]);
            card["level"] = level;
            card["exp"] = total;
            call.Result["perfect_deco"] = level == max;
            Updated(call, uid);
        }

        /// <summary>{targetcarduid}: evolveCondition[grade] (max level, an equipped pet at max level, coin, stones of the card's brand)
        /// spent; the card is replaced by the next grade's card of its character, which takes over its pet and unit places.</summary>
        void CardEvolve(Call call)
        {
            JObject user = call.User;
            string uid = (string)call.Req["targetcarduid"];
            JToken card = Target(call, "targetcarduid", "cards");
            if (card == null) return;
            int grade = CardGrade(card);
            JToken condition = Info["cardstat"]["evolveCondition"][grade.ToString()];
            JProperty next = ((JObject)Info["cardinfo"]).Properties().FirstOrDefault(info =>
                (int)info.Value["charactertype"] == (int)CardInfo(card)["charactertype"] && (int)info.Value["grade"] == grade + 1);
            string petUid = (string)card["pet"], brand = CardBrand(card);
            JToken pet = petUid == null ? null : user["pets"][petUid];
            string refusal =
                condition == null || condition.Type == JTokenType.Null || next == null ? "このカードは進化できません。" :
                (int)card["level"] < (int)Info["cardstat"]["maxLevel"][grade.ToString()] ? "カードのレベルが最大ではありません。" :
                pet == null || (int)pet["level"] < PetMaxLevel(pet) ? "最大レベルのペアともを装着してください。" :
                (int)user["coin"] < (int)condition["coin"] ? "コインが足りません。" :
                Sizes.Any(size => Stones(user, brand, size) < (int)condition["stone"][size]) ? "プリズムストーンが足りません。" : null;
            if (refusal != null)
            {
                call.Fail(2, refusal);
                return;
            }
            user["coin"] = (int)user["coin"] - (int)condition["coin"];
            foreach (string size in Sizes) user["stones"][brand][size] = Stones(user, brand, size) - (int)condition["stone"][size];
            string newUid = AddCard(user, next.Name);
            user["cards"][newUid]["pet"] = petUid;
            pet["card"] = newUid;
            foreach (string slot in Slots)
            {
                JArray members = (JArray)user["units"][slot]["cards"];
                for (int i = 0; i < members.Count; i++)
                    if ((string)members[i] == uid) members[i] = newUid;
            }
            ((JObject)user["cards"]).Remove(uid);
            ((JArray)Changes(call, "newCards")["removed"]).Add(uid);
            Changes(call, "newCards")["added"][newUid] = CardBlock(user["cards"][newUid]);
            Updated(call, petUid);
            call.Result["isRareEvolve"] = grade + 1 >= 4;
        }

        /// <summary>{targetcarduidlist}: the cards (none in a unit) become stones of their brands, by grade (gamedata cardstone).</summary>
        void CardToStone(Call call)
        {
            JObject user = call.User;
            List<string> uids = Owned(call, "targetcarduidlist", "cards");
            if (uids == null) return;
            if (uids.Any(uid => InUnit(user, uid)))
            {
                call.Fail(2, "ユニットのメンバーは交換できません。");
                return;
            }
            JObject gained = new JObject();
            foreach (string uid in uids)
            {
                JToken card = user["cards"][uid];
                string brand = CardBrand(card);
                foreach (JProperty size in ((JObject)_data["cardstone"][CardGrade(card).ToString()]).Properties())
                {
                    if (gained[brand] == null) gained[brand] = new JObject();
                    gained[brand][size.Name] = ((int?)gained[brand][size.Name] ?? 0) + (int)size.Value;
                    user["stones"][brand][size.Name] = Stones(user, brand, size.Name) + (int)size.Value;
                }
                RemoveCard(call, uid);
            }
            call.Result["newStone"] = gained;
        }

        /// <summary>A card leaves the user; its pet goes off it.</summary>
        void RemoveCard(Call call, string uid)
        {
            string petUid = (string)call.User["cards"][uid]["pet"];
            ((JObject)call.User["cards"]).Remove(uid);
            ((JArray)Changes(call, "newCards")["removed"]).Add(uid);
            if (petUid == null || call.User["pets"][petUid] == null) return;
            call.User["pets"][petUid]["card"] = null;
            Updated(call, petUid);
        }

        /// <summary>A pet's price as PRDeck.GetSellingPrice(PRPet): default + rarity + costTable[level].sell.</summary>
        int PetPrice(JToken pet)
        {
            JObject stat = (JObject)Info["petstat"];
            return (int)stat["defaultSellCost"] + (int)stat["raritySellCost"][PetGrade(pet).ToString()] + (int)stat["costTable"][(string)pet["level"]]["sell"];
        }

        /// <summary>{targetcarduidlist}: statTable[level].sell + raritySellCost[grade] per card (none in a unit);
        /// an equipped pet goes with its card for 70 % of its price, as PRDeck.GetSellingPrice(PRCard) counts.</summary>
        void CardSell(Call call)
        {
            JObject user = call.User;
            List<string> uids = Owned(call, "targetcarduidlist", "cards");
            if (uids == null) return;
            if (uids.Any(uid => InUnit(user, uid)))
            {
                call.Fail(2, "ユニットのメンバーは売れません。");
                return;
            }
            JObject stat = (JObject)Info["cardstat"];
            int coin = 0;
            foreach (string uid in uids)
            {
                JToken card = user["cards"][uid];
                coin += (int)stat["statTable"][(string)card["level"]]["sell"] + (int)stat["raritySellCost"][CardGrade(card).ToString()];
                string petUid = (string)card["pet"];
                RemoveCard(call, uid);
                if (petUid == null || user["pets"][petUid] == null) continue;
                coin += (int)(PetPrice(user["pets"][petUid]) * 0.7f);
                ((JObject)user["pets"]).Remove(petUid);
                ((JObject)Changes(call, "newPets")["updated"]).Remove(petUid);
                ((JArray)Changes(call, "newPets")["removed"]).Add(petUid);
            }
            user["coin"] = (int)user["coin"] + coin;
            call.Result["coin"] = coin;
        }

        /// <summary>{targetpetuidlist}: each pet's price (none equipped).</summary>
        void PetSell(Call call)
        {
            JObject user = call.User;
            List<string> uids = Owned(call, "targetpetuidlist", "pets");
            if (uids == null) return;
            if (uids.Any(uid => user["pets"][uid]["card"].Type != JTokenType.Null))
            {
                call.Fail(2, "装着中のペアともは売れません。");
                return;
            }
            int coin = uids.Sum(uid => PetPrice(user["pets"][uid]));
            foreach (string uid in uids)
            {
                ((JObject)user["pets"]).Remove(uid);
                ((JArray)Changes(call, "newPets")["removed"]).Add(uid);
            }
            user["coin"] = (int)user["coin"] + coin;
            call.Result["coin"] = coin;
        }

        /// <summary>{targetpetuid}: costTable[level].exp coins for one level, up to the pet's maxLevel; before and after stats.</summary>
        void PetDeco(Call call)
        {
            JObject user = call.User;
            string uid = (string)call.Req["targetpetuid"];
            JToken pet = Target(call, "targetpetuid", "pets");
            if (pet == null) return;
            int level = (int)pet["level"], cost = (int)Info["petstat"]["costTable"][level.ToString()]["exp"];
            if (level >= PetMaxLevel(pet))
            {
                call.Fail(2, "レベルが最大です。");
                return;
            }
            if ((int)user["coin"] < cost)
            {
                call.Fail(2, "コインが足りません。");
                return;
            }
            call.Result["before"] = PetBlock(pet)["attribute"];
            user["coin"] = (int)user["coin"] - cost;
            pet["level"] = level + 1;
            call.Result["after"] = PetBlock(pet)["attribute"];
            Updated(call, uid);
        }

        /// <summary>{targetcarduid, targetpetuid}: a pet of the card's character whose grade cardstat.equipmentPet allows for the
        /// card's grade goes on the card, off its old card; a pet the card had comes off.</summary>
        void PetEquip(Call call)
        {
            JObject user = call.User;
            string cardUid = (string)call.Req["targetcarduid"], petUid = (string)call.Req["targetpetuid"];
            JToken card = cardUid == null ? null : user["cards"][cardUid], pet = petUid == null ? null : user["pets"][petUid];
            if (card == null || pet == null)
            {
                call.Fail(2, "対象が見つかりません。");
                return;
            }
            bool fits = (int)Info["petinfo"][(string)pet["petid"]]["pettype"] == (int)CardInfo(card)["charactertype"]
                && Info["cardstat"]["equipmentPet"][CardGrade(card).ToString()].Any(grade => (int)grade == PetGrade(pet));
            if (!fits)
            {
                call.Fail(2, "このカードには装着できません。");
                return;
            }
            string oldCard = (string)pet["card"], oldPet = (string)card["pet"];
            if (oldCard != null && user["cards"][oldCard] != null)
            {
                user["cards"][oldCard]["pet"] = null;
                Updated(call, oldCard);
            }
            if (oldPet != null && user["pets"][oldPet] != null)
            {
                user["pets"][oldPet]["card"] = null;
                Updated(call, oldPet);
            }
            card["pet"] = petUid;
            pet["card"] = cardUid;
            Updated(call, cardUid);
            Updated(call, petUid);
        }

        /// <summary>{}: every card id the user has owned, by charactertype.</summary>
        void GetCollection(Call call)
        {
            JObject collection = new JObject();
            foreach (JToken id in call.User["collection"])
            {
                string type = (string)Info["cardinfo"][(string)id]["charactertype"];
                if (collection[type] == null) collection[type] = new JArray();
                ((JArray)collection[type]).Add(id);
            }
            call.Result["collection"] = collection;
        }
    }
}
