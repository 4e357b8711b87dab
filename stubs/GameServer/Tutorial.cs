// Stand-in for the game server's tutorial endpoint (not available here): each step checked against the user's progress and applied for real.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        partial void AddTutorialEndpoints()
        {
            _endpoints["tutorial"] = Tutorial;
        }

        /// <summary>{step, …}: a step must follow the user's last one (the helper lists 100 and 101 are asked at steps 2 and 5);
        /// 2 stores the nick, 12 ends the tutorial and sends the promised gift.</summary>
        void Tutorial(Call call)
        {
            JObject user = call.User;
            int step = (int?)call.Req["step"] ?? 0, last = user == null ? -1 : (int)user["tutorial"];
            bool helpers = step == 100 && last == 2 || step == 101 && last == 5;
            if (last == -1 || !helpers && step != last + 1)
            {
                call.Fail(2, "チュートリアルの順番が正しくありません。");
                return;
            }
            switch (step)
            {
                case 2:
                    string nick = ((string)call.Req["nick"] ?? "").Trim();
                    if (nick.Length == 0)
                    {
                        call.Fail(3, "ニックネームを入力してください。");
                        return;
                    }
                    user["nick"] = nick;
                    break;
                case 12:
                    AddGift(user, "チュートリアル完了プレゼント", _data["tutorialGift"], Now);
                    break;
            }
            if (!helpers) user["tutorial"] = step == 12 ? -1 : step;
        }
    }
}
