/*
 * Boots the client from its title and checks each way out of the login. A returning user reaches
 * the home screen with the server's figures and the downloaded assets. A new device is given a
 * user and sent to the tutorial scene. A login that fails with any status other than -1 leaves the
 * title with one request, while -1 sends the login again after the dialog is confirmed.
 */
using System.IO;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

// The start: the title, then logging in, for a returning user and for a new device, and the
// connection-failure dialog.
[Collection("Game")]
public class StartTests
{
	readonly GameFixture _game;

	public StartTests(GameFixture game)
	{
		_game = game;
	}

	[Fact]
	public void ReturningUserReachesHomeWithTheServersFigures()
	{
		PlayerHost host = _game.Start(Server.ReturningUserId);
		GameFixture.TapStart(host);

		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.NotNull(PRUI.Instance.GetView("PRMainView"));
		JObject user = _game.Server.User(Server.ReturningUserId);
		PRTopBarView bar = Object.FindObjectOfType<PRTopBarView>();
		Assert.Equal(user["coin"].ToString(), GameFixture.Digits(bar.numCoin));
		Assert.Equal(user["gem"].ToString(), GameFixture.Digits(bar.numCash));
		Assert.Equal(user["level"].ToString(), GameFixture.Digits(bar.numLevel));
		// Stamina is compared with the client's own value, not a server field.
		Assert.Equal(PRAccount.Instance.CurrentStamina.ToString(), GameFixture.Digits(bar.numStamina));
		// -1 is the step of a user past the tutorial, the same value the tutorial end sets.
		Assert.Equal(-1, PRAccount.Instance.TutorialStep);

		// The init block made the client fetch getgameinfo and apply it to the PR* models.
		Assert.Equal(new[] { "login", "getgameinfo" }, _game.Endpoints());
		// The login also wrote the asset file under the data path, and the asset CDN points at the
		// fake server.
		Assert.True(File.Exists(Path.Combine(_game.DataPath, MS.AssetPath)));
		Assert.Equal(((JObject)user["cards"]).Count, PRDeck.Instance.GetMyCards().Length);
		Assert.StartsWith(_game.Server.Url, MS.ASSET_CDN);
		Assert.NotNull(dAssetBundle.FindAsset<Texture2D>("Cards/", PRDeck.Instance.GetMyCards()[0].ImageURL));
	}

	[Fact]
	public void NewDeviceGetsANewUserAndStartsTheTutorial()
	{
		PlayerHost host = _game.Start(null);
		GameFixture.TapStart(host);

		Assert.Equal("PRTutorialScene", EngineHost.LoadedScene);
		// A null user id makes the first request carry an empty userid; the id the server returns
		// is stored in PlayerPrefs and in the account.
		lock (_game.Server.Received) Assert.Equal("", _game.Server.Received[0].Data["userid"].ToString());
		string uid = PlayerPrefs.GetString("pref_userid");
		Assert.Equal(PRAccount.Instance.UserID, uid);
		Assert.NotNull(_game.Server.User(uid));
		Assert.True(PRAccount.Instance.IsNewUser());
		Assert.NotEqual(-1, PRAccount.Instance.TutorialStep);
	}

	[Fact]
	public void AFailedStatusShowsTheDialogAndOnlyMinusOneRetries()
	{
		PlayerHost host = _game.Start(Server.ReturningUserId);
		_game.Server.StatusOverride = (endpoint, request) => endpoint == "login" ? 3 : (int?)null;
		GameFixture.TapStart(host);

		PRDefaultDialog dialog = Object.FindObjectOfType<PRDefaultDialog>();
		Assert.Equal("CONNECT_FAIL|3", dialog.Type);
		Assert.Equal("PRSplashScene", EngineHost.LoadedScene);
		Assert.Equal("", host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\""));
		host.Execute("wait 1");
		Assert.Null(Object.FindObjectOfType<PRDefaultDialog>());
		// Confirming the status-3 dialog sends nothing further: the log still holds the single
		// login.
		Assert.Equal(new[] { "login" }, _game.Endpoints());

		int calls = 0;
		// Only the first login of this round gets -1. Confirming its dialog sends the login again,
		// and that one succeeds: three logins in all, then getgameinfo.
		_game.Server.StatusOverride = (endpoint, request) => endpoint == "login" && calls++ == 0 ? -1 : (int?)null;
		GameFixture.TapStart(host);
		dialog = Object.FindObjectOfType<PRDefaultDialog>();
		Assert.Equal("CONNECT_FAIL|-1", dialog.Type);
		host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\"");
		host.Execute("wait 3");
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.Equal(new[] { "login", "login", "login", "getgameinfo" }, _game.Endpoints());
	}
}
