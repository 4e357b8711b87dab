using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Notices, the gift box, web pages, settings, codes, the member ranking and Google Play, run from
// the returning user's home and menu.
[Collection("Game")]
public class NoticeTests
{
	/// <summary>
	/// The one fixture of the "Game" collection, shared by every test here; its server state is
	/// cleared only when Start runs.
	/// </summary>
	readonly GameFixture _game;

	public NoticeTests(GameFixture game)
	{
		_game = game;
	}

	/// <summary>
	/// Looked up again on each use, so a test can edit the server's record before a tap and read
	/// back what the request changed after it.
	/// </summary>
	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	/// <summary>
	/// Opens the bottom bar's fifth button and then the menu entry at index. With no host it starts
	/// a new home session; passing a host keeps a session whose server data was already edited.
	/// </summary>
	PlayerHost Menu(int index, PlayerHost host = null)
	{
		host = host ?? _game.Home(Server.ReturningUserId);
		// The wait lets the view appear before FindObjectOfType looks for the next component.
		GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 5);
		host.Execute("wait 1");
		GameFixture.Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", index);
		host.Execute("wait 1");
		return host;
	}

	/// <summary>
	/// Without includeInactive Unity returns only active components, depth first, so cells that are
	/// hidden are not counted.
	/// </summary>
	static T[] Cells<T>(Component popup) where T : Component
	{
		return popup.GetComponentsInChildren<T>();
	}

	/// <summary>
	/// child is a slash path under the cell, e.g. "viewBadgeMessage/txtBadge"; a missing child
	/// makes FindChild return null and the test fails here with a NullReferenceException.
	/// </summary>
	static string Text(Component cell, string child)
	{
		return cell.transform.FindChild(child).GetComponent<Text>().text;
	}

	[Fact]
	public void NoticesListedAndAWebNoticeOpensItsPage()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		PRMainView main = Object.FindObjectOfType<PRMainView>();
		// The badge counts the two unread messages that the notice list then shows.
		Assert.Equal("2", Text(main, "viewBadgeMessage/txtBadge"));
		GameFixture.Tap(host, main, "btnNoticeTouch");
		host.Execute("wait 1");

		PRNoticeCell[] cells = Cells<PRNoticeCell>(Object.FindObjectOfType<PRNoticePopup>());
		Assert.Equal(new[] { "メンテナンスのお知らせ", "あいりさんから友達申請が届きました" }, cells.Select(c => Text(c, "txtDesc")));
		Assert.Equal("2015-02-14 10:00:00", Text(cells[0], "txtDate"));

		GameFixture.Tap(host, cells[0], "btnAcceptTouch");
		host.Execute("wait 1");
		// Reading a web notice sends readmessage with its uid, and the server drops it, so the
		// badge goes from 2 to 1.
		Assert.Equal("m1", (string)_game.Requests("readmessage")[0]["messageuid"]);
		Assert.Null(User["messages"]["m1"]);
		Assert.Equal(_game.Server.Url + "web/message_m1", Object.FindObjectOfType<WebViewObject>().url);
		Assert.Single(PRMessage.Instance.GetMessages());
		Assert.Equal("1", Text(main, "viewBadgeMessage/txtBadge"));

		// A FRIEND notice opens the friend list and closes the popups.
		GameFixture.Tap(host, Cells<PRNoticeCell>(Object.FindObjectOfType<PRNoticePopup>())[0], "btnAcceptTouch");
		host.Execute("wait 1");
		// Both messages are read now, so the messages object is empty rather than missing.
		Assert.Empty((JObject)User["messages"]);
		Assert.NotNull(PRUI.Instance.GetView("PRFriendView"));
		Assert.Null(Object.FindObjectOfType<PRNoticePopup>());
	}

	[Fact]
	public void AGiftClaimedIsCreditedAndClaimAllTakesTheRest()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Balances are taken before the box opens so the checks are relative: the first gift adds
		// 5 gems, and claim-all adds 4000 coins and 2 medium POP stones.
		int gem = (int)User["gem"], coin = (int)User["coin"], pop = (int)User["stones"]["POP"]["MEDIUM"];
		GameFixture.Tap(host, Object.FindObjectOfType<PRMainView>(), "btnMailBoxTouch");
		host.Execute("wait 1");
		PRMailBoxPopup popup = Object.FindObjectOfType<PRMailBoxPopup>();
		PRMailBoxCell first = Cells<PRMailBoxCell>(popup)[0];
		Assert.Equal("運営からのプレゼント", Text(first, "txtReward"));
		Assert.StartsWith("期限 あと", Text(first, "txtExpireTime"));

		GameFixture.Tap(host, first, "btnAcceptTouch");
		host.Execute("wait 1");
		// Even a single claim sends a uid list; claim-all later sends every remaining uid in one
		// request, which is Requests index 1.
		Assert.Equal(new[] { "g1" }, _game.Requests("receivegifts")[0]["giftuidlist"].Select(t => (string)t));
		Assert.Equal(gem + 5, (int)User["gem"]);
		Assert.Null(User["gifts"]["g1"]);
		Assert.Equal((gem + 5).ToString(), GameFixture.Digits(Object.FindObjectOfType<PRTopBarView>().numCash));
		PRMailBoxRewardDialog dialog = Object.FindObjectOfType<PRMailBoxRewardDialog>();
		Assert.Equal("運営からのプレゼント", dialog._txtDesc.text);
		Assert.False(dialog._viewMulti.activeSelf);
		Assert.DoesNotContain(PRGift.Instance.GetGifts(), g => g.UID == "g1");
		// Single fails if a second box popup was opened; the same popup is refreshed and its top
		// cell is now the event reward.
		Assert.Equal("イベント報酬", Text(Object.FindObjectsOfType<PRMailBoxPopup>().Single().GetComponentInChildren<PRMailBoxCell>(), "txtReward"));

		// Counted after g1 is gone, so it is the number that the claim-all request and the reward
		// dialog's cells must match.
		int left = ((JObject)User["gifts"]).Count;
		GameFixture.Tap(host, popup, "btnReceiveAllTouch");
		host.Execute("wait 1");
		Assert.Equal(left, _game.Requests("receivegifts")[1]["giftuidlist"].Count());
		Assert.Empty((JObject)User["gifts"]);
		Assert.Equal(coin + 3000 + 1000, (int)User["coin"]);   // the event gift and the attendance gift of the day
		Assert.Equal(pop + 2, (int)User["stones"]["POP"]["MEDIUM"]);
		// The single-gift dialog hides its multi view, so the filter picks the claim-all dialog.
		dialog = Object.FindObjectsOfType<PRMailBoxRewardDialog>().Single(d => d._viewMulti.activeSelf);
		Assert.Equal("一括受取を完了しました。", dialog._txtDesc.text);
		Assert.Equal(left, dialog.GetCellCount());
		Assert.True(popup.txtEmpty.activeSelf);
		Assert.Equal((coin + 4000).ToString(), GameFixture.Digits(Object.FindObjectOfType<PRTopBarView>().numCoin));
	}

	[Fact]
	public void AGiftCardBecomesTheUsersCardAndAGoneGiftIsRefused()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		((JObject)User["gifts"]).AddFirst(new JProperty("g9", new JObject
		{
			["desc"] = "カード", ["regdate"] = "2015-02-16 10:00:00", ["expiredTS"] = 4102444800,
			["reward"] = new JObject { ["type"] = "CARD", ["sub_1"] = "6_1_1", ["sub_2"] = null, ["amount"] = 1 }
		}));
		// The card gift was put into the server's JSON after home loaded, yet the box lists it;
		// cards is counted before the claim.
		int cards = PRDeck.Instance.GetMyCards().Length;
		GameFixture.Tap(host, Object.FindObjectOfType<PRMainView>(), "btnMailBoxTouch");
		host.Execute("wait 1");
		PRMailBoxCell[] cells = Cells<PRMailBoxCell>(Object.FindObjectOfType<PRMailBoxPopup>());
		PRMailBoxCell card = cells.Single(c => Text(c, "txtReward") == "カード");

		GameFixture.Tap(host, card, "btnAcceptTouch");
		host.Execute("wait 1");
		Assert.Equal(cards + 1, PRDeck.Instance.GetMyCards().Length);
		Assert.Contains(((JObject)User["cards"]).Properties(), c => (string)c.Value["cardid"] == "6_1_1");
		Assert.Contains(PRDeck.Instance.GetMyCards(), c => c.UID == "6_1_1");

		((JObject)User["gifts"]).Remove("g1");   // claimed elsewhere meanwhile
		// g1 is gone on the server but still in the game's list, so the claim is refused with a
		// CONNECT_FAIL|2 dialog and the game keeps g1.
		GameFixture.Tap(host, Cells<PRMailBoxCell>(Object.FindObjectOfType<PRMailBoxPopup>()).First(c => Text(c, "txtReward") == "運営からのプレゼント"), "btnAcceptTouch");
		host.Execute("wait 1");
		Assert.Equal("CONNECT_FAIL|2", Object.FindObjectOfType<PRDefaultDialog>().Type);
		Assert.Contains(PRGift.Instance.GetGifts(), g => g.UID == "g1");
	}

	[Fact]
	public void WebPagesGetTheirUrlsAndClosingRemovesTheWebView()
	{
		PlayerHost host = Menu(4);
		string web = _game.Server.Url + "web/";
		Assert.Equal(web + "notice?accountuid=u100001&mscode=MSCODE", Object.FindObjectOfType<WebViewObject>().url);
		EngineHost.QueueKey(KeyCode.Escape);   // the Android back key closes the page with its host object
		host.Execute("wait 0.1");
		// GameObject.Find only finds active objects, so this shows the host object is gone or
		// inactive.
		Assert.Null(GameObject.Find("WebViewObject"));

		GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBackTouch");
		host.Execute("wait 1");
		Assert.Null(Object.FindObjectOfType<WebViewObject>());
		GameFixture.Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 5);
		host.Execute("wait 1");
		Assert.StartsWith(web + "support?lang=", Object.FindObjectOfType<WebViewObject>().url);
		// The lang value is not checked; the rest pins the account email, uid, version, jailbreak
		// flag and the os prefix.
		Assert.Contains("&email=mika@example.com&accountuid=u100001&mscode=MSCODE&version=1.0.0&jailbreak=False&os=android/", Object.FindObjectOfType<WebViewObject>().url);

		GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBackTouch");
		host.Execute("wait 1");
		GameFixture.Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 6);
		host.Execute("wait 1");
		PRFullWebPopup popup = Object.FindObjectOfType<PRFullWebPopup>();
		Assert.Equal(web + "wiki", Object.FindObjectOfType<WebViewObject>().url);
		// A real button click instead of a method tap; the empty reply means it went through, and
		// closing the popup also removes the web view.
		Assert.Equal("", host.Execute("click \"" + GameFixture.PathOf(popup.btnOk.gameObject) + "\""));
		host.Execute("wait 1");
		Assert.Null(Object.FindObjectOfType<PRFullWebPopup>());
		Assert.Null(Object.FindObjectOfType<WebViewObject>());

		GameFixture.Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 13);
		host.Execute("wait 1");
		GameFixture.Tap(host, Object.FindObjectOfType<PRPrivacyView>(), "btnPrivacyTouch", 3);
		host.Execute("wait 1");
		// This page is a fixed outside address, not one under the server's web path.
		Assert.Equal("http://www.game-site.example/law.php", Object.FindObjectOfType<WebViewObject>().url);
	}

	[Fact]
	public void ABannerOpensItsLinkForTheAccount()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		PRMainBannerCell banner = Object.FindObjectOfType<PRMainView>().GetComponentsInChildren<PRMainBannerCell>()[0];
		GameFixture.Tap(host, banner, "onClick");
		host.Execute("wait 1");
		Assert.Equal(_game.Server.Url + "web/banner_1?accountuid=u100001&mscode=MSCODE", Object.FindObjectOfType<WebViewObject>().url);
	}

	[Fact]
	public void VolumesAreSavedAndReadBackByANewProcess()
	{
		PlayerHost host = Menu(8);
		PRSettingView view = Object.FindObjectOfType<PRSettingView>();
		Assert.Equal(1f, view._sliderBgm.value);
		// Tap writes the argument into the command text, so the string "0.25" and the int 0 both
		// reach the player as text.
		GameFixture.Tap(host, view, "initVolumeBgm", "0.25");
		GameFixture.Tap(host, view, "initVolumeFx", 0);
		Assert.Equal(0.25f, PRUISound.Instance.AudioBgm.volume);
		Assert.Equal(0f, PRUISound.Instance.AudioFx.volume);

		// The saved prefs are handed to a new Home, which replaces the data folder with just these
		// prefs, as a restart that keeps its settings would.
		JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(_game.DataPath, "playerprefs.json")));
		Menu(8, _game.Home(Server.ReturningUserId, saved));
		view = Object.FindObjectOfType<PRSettingView>();
		Assert.Equal(0.25f, view._sliderBgm.value);
		Assert.Equal(0f, view._sliderFx.value);
	}

	[Fact]
	public void ACodeIsRedeemedOnceThenRefused()
	{
		PlayerHost host = Menu(9);
		PRCodeView view = Object.FindObjectOfType<PRCodeView>();
		GameFixture.Tap(host, view, "btnRedeemTouch");
		host.Execute("wait 1");
		// An empty code field makes no usecoupon request.
		Assert.Empty(_game.Requests("usecoupon"));

		int gifts = ((JObject)User["gifts"]).Count;
		host.Execute("type \"" + GameFixture.PathOf(view._editCode.gameObject) + "\" prism2015");
		GameFixture.Tap(host, view, "btnRedeemTouch");
		host.Execute("wait 1");
		Assert.Equal("prism2015", (string)_game.Requests("usecoupon")[0]["coupon"]);
		Assert.Equal(gifts + 1, ((JObject)User["gifts"]).Count);
		// The redeemed gift is appended last in the server's gifts object, with an amount of 10.
		Assert.Equal(10, (int)((JObject)User["gifts"]).Properties().Last().Value["reward"]["amount"]);
		Assert.Equal("", view._editCode.text);
		Assert.StartsWith("コードの入力が完了しました。", Object.FindObjectOfType<PRDefaultDialog>()._txtDesc.text);

		host.Execute("click \"" + GameFixture.PathOf(Object.FindObjectOfType<PRDefaultDialog>().btnOk.gameObject) + "\"");
		// The upper-case form counts as the same code: the server refuses it, no gift is added and
		// the field keeps the typed text.
		host.Execute("type \"" + GameFixture.PathOf(view._editCode.gameObject) + "\" PRISM2015");
		GameFixture.Tap(host, view, "btnRedeemTouch");
		host.Execute("wait 1");
		Assert.Equal(gifts + 1, ((JObject)User["gifts"]).Count);
		Assert.Equal("このコードは入力済みです。", Object.FindObjectOfType<PRDefaultDialog>()._txtDesc.text);
		Assert.Equal("PRISM2015", view._editCode.text);
	}

	[Fact]
	public void TheMemberRankingFollowsTheServersScores()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Set before the menu opens so the ranking that is fetched shows 90 and puts ひなの first
		// with rank 1.
		User["cards"]["c4"]["intimacy"] = 90;   // ひなの's only card
		Menu(10, host);
		PRMemberRankCell[] cells = Cells<PRMemberRankCell>(Object.FindObjectOfType<PRMemberRankView>());
		Assert.Equal(new[] { "ひなの", "りんね" }, cells.Take(2).Select(c => Text(c, "txtName")));
		Assert.Equal("90", GameFixture.Digits(cells[0].transform.FindChild("numIntimacy").GetComponent<dNumber>()));
		Assert.Equal("1", GameFixture.Digits(cells[0].transform.FindChild("imgRank/numRank").GetComponent<dNumber>()));
	}

	[Fact]
	public void LeaderboardsAndAchievementsOpenGooglePlay()
	{
		GooglePlayManager play = SA_Singleton<GooglePlayManager>.instance;
		// Counts are read first because earlier tests may already have raised them.
		int boards = play.LeaderBoardsUIShown, achievements = play.AchievementsUIShown;
		PlayerHost host = Menu(11);
		// No wait follows this tap; the counters have risen by the time it returns.
		GameFixture.Tap(host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 12);
		Assert.Equal(boards + 1, play.LeaderBoardsUIShown);
		Assert.Equal(achievements + 1, play.AchievementsUIShown);
	}
}
