// Stand-in for the game server's home and account API (not available here): stamina refill, items, profile comment, e-mail signup and the app version it asks for.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The app version the replies ask for; null = gamedata's appVersion. Above the client's, it forces the update dialog.</summary>
        public string AppVersion { get; set; }

        partial void AddHomeEndpoints()
        {
            _endpoints["buystamina"] = BuyStamina;
            _endpoints["useitem"] = UseItem;
            _endpoints["changecomment"] = ChangeComment;
            _endpoints["signup"] = Signup;
        }

        /// <summary>{}: staminaFull.gem gems fill stamina to the rank's max; refused when full or the gems are short.</summary>
        void BuyStamina(Call call)
        {
            long now = Now, maxDate;
            int price = (int)Info["staminaFull"]["gem"];
            if (Stamina(call.User, now, out maxDate) >= (int)Rank(call.User)["stamina"])
                call.Fail(2, "既にスタミナが最大値になりました。");
            else if ((int)call.User["gem"] < price)
                call.Fail(3, "ジェムが足りません。");
            else
            {
                call.User["gem"] = (int)call.User["gem"] - price;
                call.User["stamina"] = Rank(call.User)["stamina"];
                call.User["staminaTS"] = now;
            }
        }

        /// <summary>{boostertype}: one of the user's items is spent and its booster runs for itemshop[key].sec.</summary>
        void UseItem(Call call)
        {
            string key = (string)call.Req["boostertype"];
            JToken shop = key == null ? null : Info["itemshop"][key];
            int count = (int?)call.User["items"][key ?? ""] ?? 0;
            if (shop == null || count <= 0)
            {
                call.Fail(2, "使用可能なスイーツがありません。");
                return;
            }
            call.User["items"][key] = count - 1;
            call.User["booster"] = new JObject { ["boostertype"] = key, ["endTS"] = Now + (long)shop["sec"] };
        }

        /// <summary>{comment}: stored as the profile's comment.</summary>
        void ChangeComment(Call call)
        {
            call.User["comment"] = (string)call.Req["comment"] ?? "";
        }

        /// <summary>{email, pwd}: the user's login for a later loginemail; refused when another user holds the e-mail.</summary>
        void Signup(Call call)
        {
            string email = ((string)call.Req["email"] ?? "").Trim().ToLowerInvariant(), pwd = (string)call.Req["pwd"];
            if (email.Length == 0 || string.IsNullOrEmpty(pwd))
                call.Fail(2, "メールアドレスとパスワードを入力してください。");
            else if (_users.Values.Any(user => user != call.User && ((string)user["email"])?.ToLowerInvariant() == email))
                call.Fail(3, "このメールアドレスは既に登録されています。");
            else
            {
                call.User["email"] = email;
                call.User["pwd"] = pwd;
            }
        }
    }
}
