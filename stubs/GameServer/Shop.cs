// Stand-in for the game server's shop and billing API (not available here): gem purchases of songs, items, coins and capacity, and Google Play receipts credited once.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        partial void AddShopEndpoints()
        {
            _endpoints["buysong"] = BuySong;
            _endpoints["buybooster"] = BuyBooster;
            _endpoints["buycoin"] = BuyCoin;
            _endpoints["buycarddeck"] = call => BuyDeck(call, "cardDeck", "card");
            _endpoints["buypetdeck"] = call => BuyDeck(call, "petDeck", "pet");
            _endpoints["buygem"] = BuyGem;
            _endpoints["buygemnew"] = BuyGemNew;
        }

        /// <summary>Takes the price from the user's gems; false (status 2) when they are short.</summary>
        static bool Spend(Call call, int gem)
        {
            if ((int)call.User["gem"] < gem)
            {
                call.Fail(2, "ジェムが足りません。");
                return false;
            }
            call.User["gem"] = (int)call.User["gem"] - gem;
            return true;
        }

        /// <summary>The row of a shop table named by the request field, else status 3.</summary>
        JToken ShopRow(Call call, string table, string field)
        {
            JToken row = Info[table][(string)call.Req[field] ?? ""];
            if (row == null) call.Fail(3, "この商品はありません。");
            return row;
        }

        /// <summary>{songshopid}: the song becomes paid (purchased_music, stage.paid); refused when owned or short of gems.</summary>
        void BuySong(Call call)
        {
            JToken song = ShopRow(call, "songshop", "songshopid");
            if (song == null) return;
            string id = (string)song["songshopid"];
            if (call.User["paid"].Any(paid => (string)paid == id))
            {
                call.Fail(4, "購入済みの曲です。");
                return;
            }
            if (Spend(call, (int)song["gem"])) ((JArray)call.User["paid"]).Add(id);
        }

        /// <summary>{boostertype}: one more of the item, for itemshop[key].gem gems.</summary>
        void BuyBooster(Call call)
        {
            JToken item = ShopRow(call, "itemshop", "boostertype");
            if (item == null || !Spend(call, (int)item["gem"])) return;
            string key = (string)call.Req["boostertype"];
            call.User["items"][key] = ((int?)call.User["items"][key] ?? 0) + 1;
        }

        /// <summary>{coinshopid}: coinshop[id].amount coins for its gems.</summary>
        void BuyCoin(Call call)
        {
            JToken coin = ShopRow(call, "coinshop", "coinshopid");
            if (coin == null || !Spend(call, (int)coin["gem"])) return;
            call.User["coin"] = (int)call.User["coin"] + (int)coin["amount"];
        }

        /// <summary>{}: the card or pet capacity up by addDeck.cnt (to maxAddedDeck at most) for addDeck.gem gems.</summary>
        void BuyDeck(Call call, string deck, string kind)
        {
            int max = (int)Info["maxAddedDeck"][kind], now = (int)call.User[deck];
            if (now >= max)
            {
                call.Fail(5, "これ以上拡張できません。");
                return;
            }
            if (Spend(call, (int)Info["addDeck"]["gem"])) call.User[deck] = Math.Min(max, now + (int)Info["addDeck"]["cnt"]);
        }

        /// <summary>One Google Play receipt: its gemshop row when the SKU is sold for the device and the token is new, the token then kept; else null.</summary>
        JToken Credit(JObject user, string sku, JToken transaction, string os)
        {
            JToken row = Info["gemshop"][sku ?? ""];
            string token = (string)transaction["transactionId"];
            if (row == null || (string)row["deviceos"] != os || string.IsNullOrEmpty(token) || (string)transaction["transactionReceipt"] == null
                || (string)transaction["receipt_json"]?["productId"] != sku
                || _users.Values.Any(u => u["transactions"]?.Any(t => (string)t == token) == true))
                return null;
            if (user["transactions"] == null) user["transactions"] = new JArray();
            ((JArray)user["transactions"]).Add(token);
            user["gem"] = (int)user["gem"] + (int)row["gem"];
            return row;
        }

        /// <summary>{gemshopid, transactionReceipt, transactionId, currency, price, receipt_json}: gemshop[SKU].gem credited once per transaction.</summary>
        void BuyGem(Call call)
        {
            string sku = (string)call.Req["gemshopid"];
            if (Credit(call.User, sku, call.Req, (string)call.Req["deviceos"]) == null)
                call.Fail(6, "購入を確認できませんでした。");
            else
                call.Result["gemshopid"] = sku;
        }

        /// <summary>{transactionlist:[…]}: each new transaction credited; productidlist names those, the ones to consume.</summary>
        void BuyGemNew(Call call)
        {
            JArray credited = new JArray();
            foreach (JToken transaction in (JArray)call.Req["transactionlist"] ?? new JArray())
            {
                string sku = (string)transaction["productid"];
                if (Credit(call.User, sku, transaction, (string)call.Req["deviceos"]) != null) credited.Add(sku);
            }
            call.Result["productidlist"] = credited;
        }
    }
}
