using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tutorial of a new device: the opening script, the nickname, the guided song and menus, the end.
[Collection("Game")]
public class TutorialTests
{
	readonly GameFixture _game;

	public TutorialTests(GameFixture game)
	{
		_game = game;
	}

	static void Touch(PlayerHost host, int times)
	{
		for (int i = 0; i < times; i++)
		{
			host.Execute("touch 360 640 Began");
			host.Execute("touch 360 640 Ended");
			host.Execute("wait 3");
		}
	}

	// A new device through the opening (rail, Rinne, script lines on touches) to the nickname form.
	PlayerHost ToNickname()
	{
		PlayerHost host = _game.Home(null);
		host.Execute("wait 12");
		Touch(host, 10);
		return host;
	}

	PlayerHost Named()
	{
		PlayerHost host = ToNickname();
		host.Execute("type /PRTutorialScene/Nickname/InputField Mika");
		host.Execute("click /PRTutorialScene/Nickname/btnOk");
		host.Execute("wait 2");
		return host;
	}

	[Fact]
	public void TheOpeningAdvancesOnTouchesToTheNickname()
	{
		PlayerHost host = _game.Home(null);
		host.Execute("wait 12");
		PRTutorialScene scene = PRTutorialScene.Instance;
		Text panel = scene.Dialog.transform.Find("Panel").GetComponent<Text>();
		Assert.Equal("この先に、プリズムのきらめきを必要としている世界が！", panel.text);
		Touch(host, 1);
		Assert.Equal("ふむ。たしかに感じるが、なにかいやな予感が......。", panel.text);
		Touch(host, 9);
		Assert.True(scene.Nickname.activeInHierarchy);
		Assert.False(scene.Dialog.activeSelf);
		Assert.Equal(20, scene.tutorial_step);
	}

	[Fact]
	public void TheNicknameIsStoredAndTheScriptGoesOnWithIt()
	{
		PlayerHost host = ToNickname();
		string uid = PRAccount.Instance.UserID;
		host.Execute("click /PRTutorialScene/Nickname/btnOk");
		host.Execute("wait 1");
		Assert.Equal("", (string)_game.Server.User(uid)["nick"]);
		Assert.Equal("CONNECT_FAIL|3", Object.FindObjectOfType<PRDefaultDialog>().Type);

		host.Execute("type /PRTutorialScene/Nickname/InputField Mika");
		host.Execute("click /PRTutorialScene/Nickname/btnOk");
		host.Execute("wait 2");
		JObject user = _game.Server.User(uid);
		Assert.Equal("Mika", (string)user["nick"]);
		Assert.Equal(2, (int)user["tutorial"]);
		Assert.Equal(2, PRAccount.Instance.TutorialStep);
		Assert.StartsWith("キラキラ......「Mika」", PRTutorialScene.Instance.Dialog.transform.Find("Panel").GetComponent<Text>().text);
	}

	[Fact]
	public void AStepOutOfOrderIsRefused()
	{
		PlayerHost host = ToNickname();
		string uid = PRAccount.Instance.UserID;
		PRTutorialScene.Instance.StartAnimation("tutorial_end");
		host.Execute("wait 2");
		Assert.Equal("CONNECT_FAIL|2", Object.FindObjectOfType<PRDefaultDialog>().Type);
		Assert.Equal(1, (int)_game.Server.User(uid)["tutorial"]);
		Assert.Empty((JObject)_game.Server.User(uid)["gifts"]);
	}

	// The in-song lessons on the local track: the play windows open on the dialog's touches, touches in the lanes hit each
	// lesson's notes (taps, holds, slides, the jump's group 12), no retry, and the script's end brings the tutorial scene back.
	[Fact]
	public void TheInSongTutorialRunsOnTouchesAndReturnsToTheTutorial()
	{
		PlayerHost host = Named();
		Touch(host, 6);
		void Run(params object[] w) { for (int i = 0; i < w.Length; i += 3) { host.Execute("wait " + w[i]); host.Execute($"touch {w[i + 1]} 100 {w[i + 2]}"); } }
		void Line() => Run(12, 360, "Began", 0, 360, "Ended");
		string Panel() => GameObject.Find("/Script(Clone)/Panel").GetComponent<Text>().text;
		host.Execute("wait 4");
		Line();
		for (int i = 0; i < 18; i++) Run(0, 120, "Began", 0, 120, "Ended", 0, 360, "Began", 0, 360, "Ended", 0, 600, "Began", 0, 600, "Ended");
		host.Execute("wait 13");
		Assert.StartsWith("タイミング良く", Panel());
		Line(); host.Execute("wait 7"); Line(); Line();
		Run(1.02, 360, "Began", 1, 360, "Ended", 0.97, 120, "Began", 1, 120, "Ended"); Line();
		Run(1.52, 120, "Began", 0.5, 360, "Moved", 0.5, 360, "Ended", 0.97, 600, "Began", 0.5, 360, "Moved", 0.5, 360, "Ended"); Line();
		host.Execute("wait 1.05");
		foreach (int x in new[] { 120, 360, 600, 360, 120, 360 }) Run(0.47, x, "Began", 0, x, "Ended");
		host.Execute("wait 13");
		Assert.StartsWith("あなたのプレー", Panel());
		Line(); host.Execute("wait 6"); Line(); host.Execute("wait 6");
		Assert.Equal("PRTutorialScene", EngineHost.LoadedScene);
		Assert.Equal(20, PRTutorialScene.Instance.tutorial_step);
		Assert.Equal(new[] { 2 }, _game.Requests("tutorial").Select(r => (int)r["step"]));
	}

	// After the nickname: the song list, a helper and the unit, the song played and back to the tutorial scene.
	[Fact]
	public void TheGuidedSongPostsItsStepsAndReturnsToTheTutorial()
	{
		PlayerHost host = Named();
		string uid = PRAccount.Instance.UserID, m = "/Canvas/PRCanvas/PRMainBackLayout(Clone)/mainContent";
		foreach (string line in new[] { $"tap \"{m}/PRMainView\" btnShowTouch", "wait 2", $"tap \"{m}/PRShowView/_tblView/content/content item at (0)\" btnPlayTouch",
			"wait 2", $"tap \"{m}/PRShowFriendView/_tblView/content/content item at (0)\" onClick", "wait 2", $"tap \"{m}/PRShowUnitView\" btnPlayTouch", "wait 60" })
			Assert.Equal("", host.Execute(line));
		Assert.Equal(new[] { 2, 100, 3, 4 }, _game.Requests("tutorial").Select(r => (int)r["step"]));
		Assert.Equal("PRTutorialScene", EngineHost.LoadedScene);
		Assert.Equal(4, (int)_game.Server.User(uid)["tutorial"]);
		Assert.Contains("PTR001", _game.Server.User(uid)["cleared"].Select(id => (string)id));
		Assert.Equal(26, PRTutorialScene.Instance.tutorial_step);   // the score view's animation ended: the script's next line
	}

	// The deco step: PRDeck's deco posts step 5 and the server decos the leader with five LOVELY stones to its max level.
	[Fact]
	public void TheDecoStepChangesTheCardOnTheServer()
	{
		PlayerHost host = ToNickname();
		JObject user = _game.Server.User(PRAccount.Instance.UserID);
		user["tutorial"] = 4;
		int coin = (int)user["coin"];
		PRDeck.Instance.DecoCard(new Dictionary<PR.Stone, int> { { PR.Stone.LOVELY_SMALL, 5 } }, "c1", (status, json, card) => { });
		host.Execute("wait 1");
		Assert.Equal(5, (int)_game.Requests("tutorial").Last()["step"]);
		Assert.Equal(5, (int)user["cards"]["c1"]["level"]);
		Assert.Equal(0, (int)user["stones"]["LOVELY"]["SMALL"]);
		Assert.Equal(coin - 50, (int)user["coin"]);
		Assert.Equal(5, PRDeck.Instance.GetMyCard("c1").Level);
		Assert.Equal(5, (int)user["tutorial"]);
	}

	// The end: step 12 after the evolve, the gems in the gift box, the home screen; the next login goes straight there.
	[Fact]
	public void StepTwelveEndsTheTutorialAndTheNextLoginReachesHome()
	{
		PlayerHost host = Named();
		string uid = PRAccount.Instance.UserID;
		JObject user = _game.Server.User(uid);
		user["tutorial"] = 10;
		host.Execute("tap \"/Canvas/PRCanvas/PRMainBackLayout(Clone)\" btnBottomTouch 1");   // the card screen, where the evolve ends
		host.Execute("wait 1");
		PRTutorialScene.Instance.StartAnimation("tutorial_end");
		host.Execute("wait 3");
		Assert.Equal(-1, (int)user["tutorial"]);
		Assert.Contains(((JObject)user["gifts"]).Properties(), g => (string)g.Value["reward"]["type"] == "GEM" && (int)g.Value["reward"]["amount"] == 5);
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.NotNull(Object.FindObjectOfType<PRMainView>());

		host = new PlayerHost();
		host.Boot();
		host.Execute("wait 1");
		GameFixture.TapStart(host);
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.NotNull(Object.FindObjectOfType<PRMainView>());
		Assert.Equal(-1, PRAccount.Instance.TutorialStep);
	}
}
