// Stand-in for the game server's tutorial endpoint (not available here): each step checked against the user's progress and applied for real.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        partial void AddTutorialEndpoints()
        {
            _endpoints["tutorial"] = Tutorial;
        }

        /// <summary>{step, …}: a step must follow the user's last one (the helper lists 100 and 101 are asked at steps 2 and 5;
        /// the script goes from the evolve, 10, to the end, 12); 2 stores the nick, 12 ends the tutorial and sends the promised gift.
        /// The song and menu steps post the step alone: the server picks what the client's tutorial uses and answers each with
        /// the blocks of the endpoint it stands for.</summary>
        void Tutorial(Call call)
        {
            JObject user = call.User;
            int step = (int?)call.Req["step"] ?? 0, last = user == null ? -1 : (int)user["tutorial"];
            bool helpers = step == 100 && last == 2 || step == 101 && last == 5;
            if (last == -1 || !helpers && step != last + 1 && !(step == 12 && last == 10))
            {
                call.Fail(2, "チュートリアルの順番が正しくありません。");
                return;
            }
            string leader = (string)user["units"][(string)user["mainUnit"]]["cards"][0];
            // The guided songs: PRCatalog lists PTR001 (EASY) and PTR002 (NORMAL) in the tutorial; the second is the normal mode.
            string song = step == 100 || step == 3 || step == 4 ? "PTR001" : "PTR002";
            JObject game = user["game"] as JObject;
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
                case 100: case 101:
                    Inner(call, "ingamefriend", InGameFriend, new JObject { ["songid"] = song });
                    break;
                case 3: case 6:
                    Inner(call, "startgame", StartGame, new JObject { ["songid"] = song, ["unitid"] = user["mainUnit"], ["friendstat"] = new JObject() });
                    break;
                case 4: case 7:
                    // The client sends no result in the tutorial: the guided song counts as a clear with no judged notes.
                    JObject result = new JObject { ["clear"] = true, ["jump"] = 0, ["combo"] = 0,
                        ["skill"] = new JObject { ["cnt"] = 0 }, ["note_cnt"] = new JObject() };
                    // "EXPを集めてランクアップ！": the first guided song's exp (a clear's, as EndGame counts it) ends the user's rank.
                    if (step == 4) user["exp"] = Math.Max((int)user["exp"], (int)Info["userstat"]["exptable"][(string)user["level"]] - (int)Info["musicinfo"][song]["stamina"] * 10);
                    Inner(call, "endgame", EndGame, new JObject { ["gameuid"] = game?["gameuid"], ["result"] = result });
                    break;
                case 5:
                    // Five LOVELY small stones; in the tutorial each is worth a fifth of the card's way to its max level (PRCardDecoView).
                    JObject stones = new JObject { ["LOVELY"] = new JObject { ["SMALL"] = 5 } };
                    if (!Inner(call, "carddeco", CardDeco, new JObject { ["sourcestonelist"] = stones, ["targetcarduid"] = leader })) return;
                    JToken card = user["cards"][leader];
                    int max = (int)Info["cardstat"]["maxLevel"][CardGrade(card).ToString()];
                    card["level"] = max;
                    card["exp"] = Info["cardstat"]["statTable"][(max - 1).ToString()]["exp"];
                    call.Reply["carddeco"]["perfect_deco"] = true;
                    Updated(call, leader);
                    break;
                case 8:
                    JToken leaderCard = user["cards"][leader];
                    JProperty pet = ((JObject)user["pets"]).Properties().FirstOrDefault(p =>
                        (int)Info["petinfo"][(string)p.Value["petid"]]["pettype"] == (int)CardInfo(leaderCard)["charactertype"]);
                    Inner(call, "petequip", PetEquip, new JObject { ["targetcarduid"] = leader, ["targetpetuid"] = pet?.Name });
                    break;
                case 9:
                    // "今だけ特別に": the leader's pet decos to its max level for free.
                    string petUid = (string)user["cards"][leader]["pet"];
                    int coin = (int)user["coin"];
                    JToken before = null;
                    do
                    {
                        if (!Inner(call, "petdeco", PetDeco, new JObject { ["targetpetuid"] = petUid })) return;
                        before = before ?? call.Reply["petdeco"]["before"];
                        user["coin"] = coin;
                    } while ((int)user["pets"][petUid]["level"] < PetMaxLevel(user["pets"][petUid]));
                    call.Reply["petdeco"]["before"] = before;
                    break;
                case 10:
                    // "今だけ特別に": the stones and coins the evolve lacks are given first.
                    JToken condition = Info["cardstat"]["evolveCondition"][CardGrade(user["cards"][leader]).ToString()];
                    string brand = CardBrand(user["cards"][leader]);
                    if (condition != null && condition.Type != JTokenType.Null)
                    {
                        user["coin"] = Math.Max((int)user["coin"], (int)condition["coin"]);
                        foreach (string size in Sizes) user["stones"][brand][size] = Math.Max(Stones(user, brand, size), (int)condition["stone"][size]);
                    }
                    Inner(call, "cardevolve", CardEvolve, new JObject { ["targetcarduid"] = leader });
                    break;
                case 11:
                    // The tutorial's draw is free and reveals りんね's card 1_1_1 (PRTutorialScene's tutorial_1_1_1).
                    string uid = AddCard(user, "1_1_1");
                    call.Reply["cardgacha"] = new JObject { ["status"] = 1 };
                    Changes(call, "newCards")["added"][uid] = CardBlock(user["cards"][uid]);
                    call.Reply["newCards"]["added"][uid]["gift"] = false;
                    break;
                case 12:
                    AddGift(user, "チュートリアル完了プレゼント", _data["tutorialGift"], Now);
                    break;
            }
            if (call.Ok && !helpers) user["tutorial"] = step == 12 ? -1 : step;
        }

        /// <summary>Runs the handler of the endpoint the step stands for on the server's own request; its blocks go into the
        /// tutorial reply, and its refusal becomes the tutorial's.</summary>
        bool Inner(Call call, string endpoint, Action<Call> handler, JObject req)
        {
            Call inner = new Call(endpoint, req) { User = call.User };
            foreach (JProperty block in call.Reply.Properties().Where(p => p.Name != call.Endpoint)) inner.Reply[block.Name] = block.Value;
            handler(inner);
            foreach (JProperty block in inner.Reply.Properties()) call.Reply[block.Name] = block.Value;
            if (!inner.Ok) call.Fail((int)inner.Result["status"], (string)inner.Result["status_desc"]);
            return inner.Ok;
        }
    }
}
