// Stand-in for the game server's API (not available here): endpoint name → handler, each computing its reply from the request and the user's state.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void AddEndpoints()
        {
            _endpoints["getgameinfo"] = GetGameInfo;
            _endpoints["login"] = Login;
            _endpoints["loginemail"] = LoginEmail;
            AddHomeEndpoints();
            AddNoticeEndpoints();
            AddShopEndpoints();
            AddFriendEndpoints();
            AddCardEndpoints();
            AddRecruitEndpoints();
            AddSongEndpoints();
            AddPlayEndpoints();
            AddTutorialEndpoints();
        }

        // Each area's endpoints stand in a file of their own.
        partial void AddHomeEndpoints();
        partial void AddNoticeEndpoints();
        partial void AddShopEndpoints();
        partial void AddFriendEndpoints();
        partial void AddCardEndpoints();
        partial void AddRecruitEndpoints();
        partial void AddSongEndpoints();
        partial void AddPlayEndpoints();
        partial void AddTutorialEndpoints();

        /// <summary>The tables of gamedata with the cdn urls; web links are made absolute on this server.</summary>
        void GetGameInfo(Call call)
        {
            call.User = null;   // saved as gameinfo.json; carries no user blocks
            foreach (JProperty table in Info.Properties()) call.Result[table.Name] = table.Value.DeepClone();
            call.Result["cdn"] = Url + "cdn/";
            call.Result["asset_cdn"] = Url + "assets/";
            foreach (JProperty page in ((JObject)call.Result["webview"]).Properties()) page.Value = Url + (string)page.Value;
            foreach (JProperty group in ((JObject)call.Result["banner"]).Properties())
                foreach (JProperty banner in ((JObject)group.Value).Properties())
                    banner.Value["link"] = Url + (string)banner.Value["link"];
        }

        /// <summary>{userid, authtype}: a known userid logs that user in; an empty or unknown one makes a new user.</summary>
        void Login(Call call)
        {
            bool isNew = call.User == null;
            if (isNew) call.User = NewUser();
            call.User["lastLoginTS"] = Now;
            call.Result["userid"] = call.User["userid"];
            call.Result["newuser"] = isNew;
            call.Result["authtype"] = 0;
        }

        /// <summary>{email, pwd}: the user with that e-mail and password, else status 2.</summary>
        void LoginEmail(Call call)
        {
            string email = ((string)call.Req["email"] ?? "").Trim().ToLowerInvariant(), pwd = (string)call.Req["pwd"];
            call.User = _users.Values.FirstOrDefault(user => ((string)user["email"])?.ToLowerInvariant() == email && (string)user["pwd"] == pwd);
            if (call.User == null)
            {
                call.Fail(2, "メールアドレスまたはパスワードが正しくありません。");
                return;
            }
            call.User["lastLoginTS"] = Now;
            call.Result["userid"] = call.User["userid"];
        }
    }
}
