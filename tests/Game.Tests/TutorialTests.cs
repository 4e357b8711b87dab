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
}
