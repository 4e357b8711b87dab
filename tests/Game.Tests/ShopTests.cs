using System.Linq;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The shops from the home screen: songs, items, coins, gems through the billing stand-in, the
// restore of owned purchases at store setup, and the card capacity bought from the card list.
[Collection("Game")]
public class ShopTests : System.IDisposable
{
	/// <summary>
	/// The message the client shows after any successful purchase; the song and gem tests compare
	/// the default dialog's text with it.
	/// </summary>
	const string Done = "購入を完了しました。";
	readonly GameFixture _game;

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test and Dispose
	/// runs after it.
	/// </summary>
	public ShopTests(GameFixture game)
	{
		_game = game;
		FreshBilling();
	}

	public void Dispose()
	{
		FreshBilling();
	}

	/// <summary>
	/// The returning user's record on the fake server, read on each access. Tests read it to check
	/// the server's figures and write to it to set up a case, such as a gem count too low to pay.
	/// </summary>
	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	static AndroidInAppPurchaseManager Billing { get { return SA_Singleton<AndroidInAppPurchaseManager>.instance; } }

	// The billing plugin as a new process has it (no store, purchases or listeners of older games), before and after each test.
	static void FreshBilling()
	{
		// Empty delegates replace the static events, so handlers that earlier games subscribed no
		// longer run here.
		AndroidInAppPurchaseManager.ActionProductPurchased = delegate { };
		AndroidInAppPurchaseManager.ActionProductConsumed = delegate { };
		AndroidInAppPurchaseManager.ActionBillingSetupFinished = delegate { };
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished = delegate { };
		// The singleton's static field is non-public, so it is nulled through reflection; Billing
		// then no longer reaches the previous test's instance.
		typeof(SA_Singleton<AndroidInAppPurchaseManager>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		AndroidMessage.Shown.Clear();
	}

	// Home → shop tab → one of the shops (1 song, 2 item, 3 coin, 4 gem).
	PlayerHost Shop(int index)
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Tap returns an empty string on success, so asserting "" makes a failed tap fail the test
		// here rather than at a later, unrelated check.
		Assert.Equal("", GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 4));
		host.Execute("wait 1");
		Assert.Equal("", GameFixture.Tap(host, Object.FindObjectOfType<PRShopView>(), "btnShopTouch", index));
		host.Execute("wait 1");
		return host;
	}

	static T Dialog<T>(string type) where T : dPopupDialog
	{
		// Returns null when no open dialog has that type. Said turns that null into a null result,
		// while Ok dereferences the dialog and fails the test with a null reference.
		return Object.FindObjectsOfType<T>().FirstOrDefault(d => d.Type == type);
	}

	// Taps the cell's buy button and OK on the dialog it opens.
	static void Buy(PlayerHost host, Component cell, string dialogType)
	{
		Assert.Equal("", GameFixture.Tap(host, cell, "btnBuyTouch"));
		host.Execute("wait 1");
		Ok(host, Dialog<dPopupDialog>(dialogType));
	}

	static void Ok(PlayerHost host, dPopupDialog dialog)
	{
		Assert.Equal("", host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\""));
		host.Execute("wait 1");
	}

	static string Said(string type)
	{
		PRDefaultDialog dialog = Dialog<PRDefaultDialog>(type);
		return dialog == null ? null : dialog._txtDesc.text;
	}

	[Fact]
	public void ASongIsBoughtOnceAndTurnsSold()
	{
		PlayerHost host = Shop(1);
		PRSongShopCell cell = Object.FindObjectOfType<PRSongShopCell>();
		Assert.True(cell.transform.FindChild("btnBuy/imgGem").gameObject.activeSelf);

		Buy(host, cell, "Song");
		Assert.Equal("PTR003", (string)_game.Requests("buysong").Single()["songshopid"]);
		Assert.Equal(23, (int)User["gem"]);
		Assert.Contains("PTR003", User["paid"].Select(id => (string)id));
		Assert.Equal(Done, Said(""));
		Ok(host, Dialog<PRDefaultDialog>(""));
		// Looked up again after the purchase, so the check reads the cell the list shows now.
		cell = Object.FindObjectOfType<PRSongShopCell>();
		Assert.True(cell.transform.FindChild("btnBuy/imgSold").gameObject.activeSelf);
		// The gems fell from 30 to 23 (a price of 7), and the top bar shows the server's new
		// figure.
		Assert.Equal("23", GameFixture.Digits(Object.FindObjectOfType<PRTopBarView>().numCash));
		Assert.True(PRCatalog.Instance.GetTrack("PTR003").IsPaid());

		// A second purchase of the owned song is refused. The gem count and the single paid entry
		// stay as they were.
		Buy(host, cell, "Song");
		Assert.Equal("購入済みの曲です。", Said("CONNECT_FAIL|4"));
		Assert.Equal(23, (int)User["gem"]);
		Assert.Single(User["paid"]);
	}

	[Fact]
	public void AnItemAndCoinsAreBoughtAndRefusedWhenGemsAreShort()
	{
		PlayerHost host = Shop(2);
		PRItemShopCell item = Object.FindObjectOfType<PRItemShopCell>();
		Buy(host, item, "PRItemDialog");
		Assert.Equal("Allinone_1", (string)_game.Requests("buybooster").Single()["boostertype"]);
		Assert.Equal(2, PRAccount.Instance.Item[PR.GetItem("Allinone_1")]);
		// The gems fell from 30 to 25 for the item, and the client's own Cash follows the server.
		Assert.Equal(25, PRAccount.Instance.Cash);
		Ok(host, Dialog<PRDefaultDialog>(""));

		GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 4);
		host.Execute("wait 1");
		GameFixture.Tap(host, Object.FindObjectOfType<PRShopView>(), "btnShopTouch", 3);
		host.Execute("wait 1");
		// A Func rather than a stored cell, so each call finds the cell with the 5500-coin name
		// anew after dialogs and reloads.
		System.Func<PRGoldCell> gold = () => Object.FindObjectsOfType<PRGoldCell>().First(c => c.transform.FindChild("txtName").GetComponent<UnityEngine.UI.Text>().text == "コイン5500枚");
		Buy(host, gold(), "Gold");
		Assert.Equal("coin_5500", (string)_game.Requests("buycoin").Single()["coinshopid"]);
		Assert.Equal(12000 + 5500, PRAccount.Instance.Coin);
		// The coins cost 5 gems: 25 became 20.
		Assert.Equal(20, (int)User["gem"]);
		Ok(host, Dialog<PRDefaultDialog>(""));

		// Four gems is less than the five the coin pack took, so the next purchase must be refused
		// and leave 17500 coins and 4 gems.
		User["gem"] = 4;
		Buy(host, gold(), "Gold");
		Assert.Equal("ジェムが足りません。", Said("CONNECT_FAIL|2"));
		Assert.Equal(17500, (int)User["coin"]);
		Assert.Equal(4, (int)User["gem"]);
	}

	[Fact]
	public void AGemPurchaseIsUnpaidUnlessTheTestPaysItAndCreditsEachTransactionOnce()
	{
		PlayerHost host = Shop(4);
		// With nothing armed, the purchase stops after the product list loads: no purchase overlay
		// remains, input is enabled again, no buygem is sent and the gems stay 30.
		Buy(host, Object.FindObjectOfType<PRCashCell>(), "Cash");
		Assert.Equal(new[] { "gem_10", "gem_50", "gem_100" }, Billing.products);
		Assert.Null(GameObject.Find("PRODUCT_PURCHASE"));
		Assert.True(Object.FindObjectOfType<EventSystem>().enabled);
		Assert.Empty(_game.Requests("buygem"));
		Assert.Equal(30, (int)User["gem"]);

		GooglePurchaseTemplate paid = new GooglePurchaseTemplate
		{
			SKU = "gem_10", signature = "sig", token = "token-1", originalJson = "{\"productId\":\"gem_10\",\"purchaseToken\":\"token-1\"}"
		};
		// The armed purchase feeds the buygem request: token becomes transactionId, signature
		// becomes transactionReceipt, and originalJson is sent parsed as receipt_json. The server
		// then credits 30 + 10 = 40 and the client consumes gem_10.
		Billing.PayNextPurchaseForTest(paid);
		Buy(host, Object.FindObjectOfType<PRCashCell>(), "Cash");
		JObject request = _game.Requests("buygem").Single();
		Assert.Equal("token-1", (string)request["transactionId"]);
		Assert.Equal("sig", (string)request["transactionReceipt"]);
		Assert.Equal("gem_10", (string)request["receipt_json"]["productId"]);
		Assert.Equal(40, (int)User["gem"]);
		Assert.Equal(new[] { "gem_10" }, Billing.consumed);
		Assert.Equal(Done, Said(""));
		Assert.Null(GameObject.Find("PRODUCT_PURCHASE"));
		Ok(host, Dialog<PRDefaultDialog>(""));

		// Paying again with the same token is refused with status 6. Nothing is credited or
		// consumed, and gem_10 stays in the inventory as purchased.
		Billing.PayNextPurchaseForTest(paid);
		Buy(host, Object.FindObjectOfType<PRCashCell>(), "Cash");
		Assert.Equal(2, _game.Requests("buygem").Length);
		Assert.NotNull(Dialog<PRDefaultDialog>("CONNECT_FAIL|6"));
		Assert.Equal(40, (int)User["gem"]);
		Assert.Single(Billing.consumed);
		Assert.True(Billing.inventory.IsProductPurchased("gem_10"));
	}

	[Fact]
	public void RestoreConsumesOnlyTheTransactionsTheServerCredits()
	{
		// Two purchases are already owned before the game starts. The restore at store setup sends
		// both tokens in one buygemnew list, in this order.
		Billing.SetPurchasedForTest(new GooglePurchaseTemplate { SKU = "gem_50", signature = "s1", token = "new", originalJson = "{\"productId\":\"gem_50\"}" });
		Billing.SetPurchasedForTest(new GooglePurchaseTemplate { SKU = "gem_10", signature = "s2", token = "old", originalJson = "{\"productId\":\"gem_10\"}" });
		PlayerHost host = _game.Start(Server.ReturningUserId);
		// Set after Start and before the login, so the server already counts "old" as credited
		// when the restore list arrives.
		_game.Server.User("u100002")["transactions"] = new JArray("old");
		GameFixture.TapStart(host);

		JArray sent = (JArray)_game.Requests("buygemnew").Single()["transactionlist"];
		Assert.Equal(new[] { "new", "old" }, sent.Select(t => (string)t["transactionId"]));
		// Only "new" is credited, 30 + 50 = 80, and only gem_50 is consumed; gem_10 stays owned.
		Assert.Equal(30 + 50, (int)User["gem"]);
		Assert.Equal(new[] { "gem_50" }, Billing.consumed);
		Assert.True(Billing.inventory.IsProductPurchased("gem_10"));
		Assert.Contains(AndroidMessage.Shown, m => m.message == "以前に購入したジェムが配布されました。確認お願いします。");
		Assert.Equal(80, PRAccount.Instance.Cash);
	}

	[Fact]
	public void CardCapacityIsRaisedUpToTheMaximum()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		GameFixture.Tap(host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 1);
		host.Execute("wait 1");
		// Bottom tab 1 is the card screen, and its button 6 opens the card list, whose member
		// maximum starts at 35.
		GameFixture.Tap(host, Object.FindObjectOfType<PRCardLayout>(), "onBtnTouch", 6);
		host.Execute("wait 1");
		PRCardListLayout list = Object.FindObjectOfType<PRCardListLayout>();
		dNumber max = list._panSub.transform.FindChild("Img_Member/dNumber_Max").GetComponent<dNumber>();
		Assert.Equal("35", GameFixture.Digits(max));

		// Buying capacity raises the maximum from 35 to 40 for one gem (30 to 29), on the server,
		// in the account and on the shown counter.
		Assert.Equal("", GameFixture.Tap(host, list, "onClicked", 0));
		host.Execute("wait 1");
		Ok(host, Dialog<PRDefaultDialog>("PRCardListLayout_Buy_CardDeck"));
		Assert.Single(_game.Requests("buycarddeck"));
		Assert.Equal(40, (int)User["cardDeck"]);
		Assert.Equal(29, (int)User["gem"]);
		Assert.Equal(40, PRAccount.Instance.CountOfDeck);
		Assert.Equal("40", GameFixture.Digits(max));
		Assert.Equal("保有メンバーの上限がUPされました。", Said(""));
		Ok(host, Dialog<PRDefaultDialog>(""));

		// With the server's count set to 100, the same purchase is refused with status 5 and
		// changes neither gems nor capacity.
		User["cardDeck"] = 100;
		GameFixture.Tap(host, list, "onClicked", 0);
		host.Execute("wait 1");
		Ok(host, Dialog<PRDefaultDialog>("PRCardListLayout_Buy_CardDeck"));
		Assert.NotNull(Dialog<PRDefaultDialog>("CONNECT_FAIL|5"));
		Assert.Equal(29, (int)User["gem"]);
		Assert.Equal(100, (int)User["cardDeck"]);
	}
}
