/*
 * Drives the client through a PlayerHost as a player would, starting from the returning user's
 * home screen. After each step it checks both the client's singletons and the user JSON held by
 * the fixture's server. The Click, Type and Tap helpers send player commands and assert that each
 * reply is empty, so a command that fails stops the test at that step. Some tests edit the
 * server's user and then resume, so the client only sees the change after its next login. Others
 * leave the client's copy stale on purpose, so that the server is the one to refuse the request.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// Home and account: tabs, stamina refill, attendance, items, profile, pause/resume, data transfer, forced update.
[Collection("Game")]
public class HomeTests
{
	/// <summary>
	/// xUnit injects this through the Game collection. Every class in that collection shares one
	/// instance, and their tests run one at a time instead of in parallel.
	/// </summary>
	readonly GameFixture _game;

	public HomeTests(GameFixture game)
	{
		_game = game;
	}

	/// <summary>
	/// Looked up on every access instead of cached, so each use finds the layout that exists at
	/// that moment.
	/// </summary>
	static PRMainBackLayout Back { get { return Object.FindObjectOfType<PRMainBackLayout>(); } }

	/// <summary>
	/// Clicks at the button's scene path, asserts the reply is empty, then runs wait 1 so the UI
	/// has reacted before the next lookup or assertion.
	/// </summary>
	static void Click(PlayerHost host, Component button)
	{
		Assert.Equal("", host.Execute("click \"" + GameFixture.PathOf(button.gameObject) + "\""));
		host.Execute("wait 1");
	}

	/// <summary>
	/// Does not wait afterwards, because the typed text is only read by the tap that follows. The
	/// text is appended unquoted as the rest of the command line.
	/// </summary>
	static void Type(PlayerHost host, Component field, string text)
	{
		Assert.Equal("", host.Execute("type \"" + GameFixture.PathOf(field.gameObject) + "\" " + text));
	}

	/// <summary>
	/// Calls the named method on the target through GameFixture.Tap, passing arg only when given.
	/// Like Click, it asserts an empty reply and waits so the call's effects settle.
	/// </summary>
	static void Tap(PlayerHost host, Component target, string method, object arg = null)
	{
		Assert.Equal("", GameFixture.Tap(host, target, method, arg));
		host.Execute("wait 1");
	}

	[Fact]
	public void TabsChangeBackPopsCardsReorderAndBannersStayOnce()
	{
		// Home has already logged in once, so the resume below makes the login count two.
		PlayerHost host = _game.Home(Server.ReturningUserId);
		PRMainView main = Object.FindObjectOfType<PRMainView>();
		int banners = ((JObject)PRAccount.Instance.BannerTable["main"]).Count;
		// Firing the card's animation callback with 2 must move that card to the last sibling
		// index, drawing it above the other cards.
		Tap(host, main._viewCards[1].GetComponent<dAnimation>(), "AnimationCallBack", 2);
		Assert.Equal(main._viewCards[1].transform.parent.childCount - 1, main._viewCards[1].transform.GetSiblingIndex());
		// The relogin must not add banners a second time: the cell count still equals the main
		// banner table's count read before it.
		host.Execute("resume");
		host.Execute("wait 2");
		Assert.Equal(2, _game.Requests("login").Length);
		Assert.Equal(banners, main.GetCellCount());

		// Bottom tab 5 removes the main view for the menu. Menu entry 7 opens the save view, and
		// back closes only that view, leaving the menu active.
		Tap(host, Back, "btnBottomTouch", 5);
		Assert.Null(PRUI.Instance.GetView("PRMainView"));
		Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 7);
		Assert.NotNull(PRUI.Instance.GetView("PRGameSaveCreateView"));
		Tap(host, Back, "btnBackTouch");
		Assert.Null(PRUI.Instance.GetView("PRGameSaveCreateView"));
		Assert.True(PRUI.Instance.GetView("PRMenuView").activeSelf);
	}

	[Fact]
	public void TheMainCardsStartOnTheFirstFilledSlotAndSwipesSkipTheEmptyOne()
	{
		PlayerHost host = _game.Start(Server.ReturningUserId);
		// Emptying the first card of unit 1ST after Start but before TapStart logs in means the
		// client builds its main cards with slot 0 empty, so it opens on slot 1.
		_game.Server.User(Server.ReturningUserId)["units"]["1ST"]["cards"][0] = null;
		GameFixture.TapStart(host);
		PRMainCardView cards = Object.FindObjectOfType<PRMainView>()._viewCardLayer;
		Assert.True(cards._cardsObj[1].activeSelf);

		string path = "\"" + GameFixture.PathOf(cards.gameObject) + "\"";
		// A pointer down at x 600 and up at x 100 is a leftward swipe of 500, which advances to
		// the next filled slot.
		void Swipe() { host.Execute("pointer " + path + " down 600 640"); host.Execute("pointer " + path + " up 100 640"); }
		Swipe();
		Assert.True(cards._cardsObj[2].activeSelf);
		Swipe();   // past slot 2 and over the empty slot 0
		Assert.True(cards._cardsObj[1].activeSelf);
	}

	[Fact]
	public void BuyStaminaFillsItForGemsAndIsRefusedWhenGemsAreShort()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		JObject user = _game.Server.User(Server.ReturningUserId);
		// Both values are read before buying, so gems must fall by exactly the full-stamina
		// product's price.
		int gems = (int)user["gem"], price = (int)PRShop.Instance.GetProductStaminaFull().Price;
		Assert.True(PRAccount.Instance.CurrentStamina < PRAccount.Instance.MaximalStamina);

		// The stamina button opens a confirm dialog, and its OK sends the purchase.
		Tap(host, Back, "btnStaminaTouch");
		Click(host, Object.FindObjectOfType<PRDefaultDialog>().btnOk);
		Assert.Equal(gems - price, (int)user["gem"]);
		Assert.Equal(PRAccount.Instance.MaximalStamina, PRAccount.Instance.CurrentStamina);
		Assert.Equal(gems - price, PRAccount.Instance.Cash);
		Assert.Equal("スタミナがチャージされました。", Object.FindObjectOfType<PRDefaultDialog>()._txtDesc.text);
		Click(host, Object.FindObjectOfType<PRDefaultDialog>().btnOk);

		// Stamina spent and the gems spent elsewhere: the client still sees enough, the server refuses.
		user["stamina"] = 3;
		// The relogin lets the client see the lowered stamina. Gems are cut only after it, so the
		// client's own cash check still passes and the refusal has to come from the server.
		host.Execute("resume");
		host.Execute("wait 2");
		user["gem"] = price - 1;
		Tap(host, Back, "btnStaminaTouch");
		Click(host, Object.FindObjectOfType<PRDefaultDialog>().btnOk);
		PRDefaultDialog refused = Object.FindObjectOfType<PRDefaultDialog>();
		// A refused purchase leaves the server's user untouched: stamina stays 3 and gems stay one
		// short of the price.
		Assert.Equal("CONNECT_FAIL|3", refused.Type);
		Assert.Equal(3, (int)user["stamina"]);
		Assert.Equal(price - 1, (int)user["gem"]);
	}

	[Fact]
	public void AttendanceIsStampedOnceADay()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		JObject user = _game.Server.User(Server.ReturningUserId);
		// While the attendance view is open, the marker file exists in the writable path; leaving
		// the view deletes it.
		string file = dUtils.GetWritablePath(PR.PREF_ATTEND);
		PRAttendanceView view = Object.FindObjectOfType<PRAttendanceView>();
		Assert.Equal("1日目のログインボーナス", view._txtDesc2.text);
		// The login that opened the view stamped attendance once; gifts are counted now so the
		// relogin can be compared against them.
		Assert.Equal(1, (int)user["attendCnt"]);
		int gifts = ((JObject)user["gifts"]).Count;
		Assert.True(File.Exists(file));

		Tap(host, view, "onBack");
		Assert.Null(Object.FindObjectOfType<PRAttendanceView>());
		Assert.False(File.Exists(file));

		// A same-day relogin must not stamp again, add gifts or recreate the file.
		host.Execute("resume");
		host.Execute("wait 2");
		Assert.Equal(2, _game.Requests("login").Length);
		Assert.False(File.Exists(file));
		Assert.Equal(1, (int)user["attendCnt"]);
		Assert.Equal(gifts, ((JObject)user["gifts"]).Count);
	}

	[Fact]
	public void UsingAnItemSpendsOneAndStartsTheBoostAndIsRefusedWithNoneLeft()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		JObject user = _game.Server.User(Server.ReturningUserId);
		Tap(host, Back, "btnItemTouch");
		PRItemPopup popup = Object.FindObjectOfType<PRItemPopup>();
		// initView 2 shows the item list. The cell helper picks a cell by its txtName text, and
		// Single fails when no cell or more than one matches.
		Tap(host, popup, "initView", 2);
		Func<string, PRItemsCell> cell = key => Object.FindObjectsOfType<PRItemsCell>().Single(c => c.transform.FindChild("txtName").GetComponent<UnityEngine.UI.Text>().text == key);

		Tap(host, cell("Coin_Boost_1"), "onClick");
		Click(host, Object.FindObjectOfType<PRItemDialog>().btnOk);
		Assert.Equal("Coin_Boost_1", (string)_game.Requests("useitem")[0]["boostertype"]);
		Assert.Equal(1, (int)user["items"]["Coin_Boost_1"]);
		Assert.Equal(1, PRAccount.Instance.Item[PR.Item.Coin_Boost_1]);
		PR.Item item;
		long end;
		Assert.True(PRAccount.Instance.TryGetEnableItem(out item, out end));
		Assert.Equal(PR.Item.Coin_Boost_1, item);
		// The boost ends about 1800 seconds after use. The 10-second window absorbs the time
		// between the request and this check.
		Assert.InRange(end - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 1790, 1800);
		Assert.StartsWith("残り00:", Object.FindObjectOfType<PRTopBarBoostTimeComp>().GetComponent<UnityEngine.UI.Text>().text);

		// The last one was used on another device: the server refuses and the boost stays.
		user["items"]["Allinone_1"] = 0;
		// The client still counts Allinone_1 in stock, so only the server can refuse. The server's
		// active booster stays Coin_Boost_1.
		Tap(host, cell("Allinone_1"), "onClick");
		Click(host, Object.FindObjectOfType<PRItemDialog>().btnOk);
		Assert.Equal("CONNECT_FAIL|2", Object.FindObjectOfType<PRDefaultDialog>().Type);
		Assert.Equal("Coin_Boost_1", (string)user["booster"]["boostertype"]);
	}

	[Fact]
	public void ProfileShowsTheUserAndStoresTheEditedComment()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Bottom tab 5 followed by menu entry 3 opens the profile dialog.
		Tap(host, Back, "btnBottomTouch", 5);
		Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 3);
		PRProfileDialog profile = Object.FindObjectOfType<PRProfileDialog>();
		Assert.Equal("友達ID : ミカ#100001", profile.txtNickTag.text);
		Assert.Equal("8", profile.txtRank.text);

		// Calling EndEdit with the text stands in for finishing an edit. The comment must reach
		// the server, the account singleton and the field.
		Tap(host, profile, "EndEdit", "またね");
		Assert.Equal("またね", (string)_game.Server.User(Server.ReturningUserId)["comment"]);
		Assert.Equal("またね", PRAccount.Instance.Comment);
		Assert.Equal("またね", profile.editComment.text);
	}

	[Fact]
	public void PauseSchedulesTheStaminaNotificationInTheSecondsLeftAndResumeLogsIn()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		AndroidNotificationManager notices = SA_Singleton<AndroidNotificationManager>.instance;
		// RemainStamina is an absolute Unix time, so the seconds left are that time minus now.
		long left = PRAccount.Instance.RemainStamina - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		host.Execute("pause");
		// Pausing schedules exactly one notification, due within 5 seconds of the time left. The
		// bound on left confirms the fixture's stamina refills between half an hour and a day
		// ahead.
		Assert.Single(notices.Scheduled);
		Assert.InRange(notices.Scheduled[0].seconds, left - 5, left + 5);
		Assert.True(left > 1800 && left < 86400);

		// Resume clears the scheduled notification and logs in again.
		host.Execute("resume");
		host.Execute("wait 2");
		Assert.Empty(notices.Scheduled);
		Assert.Equal(2, _game.Requests("login").Length);
	}

	[Fact]
	public void SignupRefusesATakenEmailAndLoginEmailTakesOverTheOtherAccount()
	{
		// u100002 is a second server user. Signing it up with the returning user's email is
		// refused, and its email stays null.
		PlayerHost host = _game.Home("u100002");
		Tap(host, Back, "btnBottomTouch", 5);
		Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 7);
		// Menu 7 opens the save view, and that view's entry 1 opens the create form.
		Tap(host, Object.FindObjectOfType<PRGameSaveCreateView>(), "btnMenuTouch", 1);
		PRGameSaveCreateShakeView create = Object.FindObjectOfType<PRGameSaveCreateShakeView>();
		Type(host, create.editEmail, Server.ReturningEmail);
		Type(host, create.editPass, "yume1234");
		Tap(host, create, "btnCreateTouch");
		Assert.Equal("CONNECT_FAIL|3", Object.FindObjectOfType<PRDefaultDialog>().Type);
		Assert.Null((string)_game.Server.User("u100002")["email"]);
		Click(host, Object.FindObjectOfType<PRDefaultDialog>().btnOk);
		// The password field keeps its text after the refusal, so only the email is retyped.
		Type(host, create.editEmail, "yume@example.com");
		Tap(host, create, "btnCreateTouch");
		Assert.Equal("yume@example.com", (string)_game.Server.User("u100002")["email"]);
		Assert.NotNull(PRUI.Instance.GetView("PRMainView"));

		Tap(host, Back, "btnBottomTouch", 5);
		Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 7);
		PRGameSaveCreateView login = Object.FindObjectOfType<PRGameSaveCreateView>();
		Type(host, login.editEmail, Server.ReturningEmail);
		Type(host, login.editPass, Server.ReturningPassword);
		// Logging in with the returning user's credentials switches accounts. The client goes back
		// to the splash scene with pref_userid replaced, and the next start logs in as that user.
		Tap(host, login, "btnMenuTouch", 3);
		Assert.Equal("PRSplashScene", EngineHost.LoadedScene);
		Assert.Equal(Server.ReturningUserId, PlayerPrefs.GetString("pref_userid"));
		GameFixture.TapStart(host);
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.Equal(Server.ReturningUserId, PRAccount.Instance.UserID);
		Assert.Equal(Server.ReturningUserId, (string)_game.Requests("login").Last()["userid"]);
	}

	[Fact]
	public void AHigherServerAppVersionShowsTheUpdateDialogInsteadOfTheHandler()
	{
		// Start stops on the splash scene, so the server's version is raised before the client's
		// login sees it.
		PlayerHost host = _game.Start(Server.ReturningUserId);
		_game.Server.AppVersion = "1.0.1";
		GameFixture.TapStart(host);
		PRDefaultDialog dialog = Object.FindObjectOfType<PRDefaultDialog>();
		// The version check keeps the client on the splash scene with an update dialog. Its OK
		// opens the server's web/app URL.
		Assert.StartsWith("NEED_UPDATE|", dialog.Type);
		Assert.Equal("PRSplashScene", EngineHost.LoadedScene);
		Click(host, dialog.btnOk);
		Assert.Equal(_game.Server.Url + "web/app", Application.LastOpenedURL);
	}
}
