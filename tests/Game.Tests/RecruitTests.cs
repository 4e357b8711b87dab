/*
 * Covers card and pet draws and unit editing by addressing scene objects through hierarchy paths
 * built from the Main, Table, Units and Popups constants. Commands are tap, click, pointer and
 * type, and each must reply with an empty string. Recruit sets the server's gems before login and
 * opens the recruit tab, while UnitLayout opens the unit editor from home. Refusals are provoked
 * by changing the server's user after the client has loaded it, and are checked through the
 * dialog's Type.
 */
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

// Recruit (card draws with gems and friend points, pet draws) and units (slots, auto-fill, main unit, rename),
// run from the returning user's home as the player runs them.
[Collection("Game")]
public class RecruitTests
{
	/// <summary>
	/// These paths include the cloned prefabs' names, so every command built from them depends on
	/// that hierarchy.
	/// </summary>
	const string Main = "/Canvas/PRCanvas/PRMainBackLayout(Clone)";
	const string Table = Main + "/mainContent/PRRecruitView/_tblView";
	const string Units = Main + "/mainContent/PRCardUnitLayout";
	const string Popups = "/Canvas/PRPopupCanvas(Clone)";
	readonly GameFixture _game;

	public RecruitTests(GameFixture game)
	{
		_game = game;
	}

	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	/// <summary>
	/// Runs the commands in order and stops at the first reply that is not empty.
	/// </summary>
	static void Run(PlayerHost host, params string[] lines)
	{
		foreach (string line in lines) Assert.Equal("", host.Execute(line));
	}

	// Home, then the recruit tab; gems as given on the server before logging in.
	PlayerHost Recruit(int gem)
	{
		PlayerHost host = _game.Start(Server.ReturningUserId);
		User["gem"] = gem;
		GameFixture.TapStart(host);
		// Bottom tab 2 opens the recruit table.
		Run(host, "tap \"" + Main + "\" btnBottomTouch 2", "wait 2");
		return host;
	}

	PlayerHost UnitLayout()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Bottom tab 1 and then the card layout's button 1 open the unit editor.
		Run(host, "tap \"" + Main + "\" btnBottomTouch 1", "wait 2", "tap \"" + Main + "/mainContent/PRCardLayout\" onBtnTouch 1", "wait 2");
		return host;
	}

	static PRCardDialog Summary()
	{
		// GameObject.Find returns null when the dialog is not open, so this throws instead of
		// returning.
		return GameObject.Find(Popups + "/PRCardDialog").GetComponent<PRCardDialog>();
	}

	/// <summary>
	/// Returns null for a missing dialog, so the caller's assert reports it as a mismatch.
	/// </summary>
	static string Status(PRDefaultDialog dialog) { return dialog == null ? null : dialog.Type; }

	[Fact]
	public void GemTenDrawSpendsThePriceAddsTenCardsAndRevealsThem_RefusedWhenShort()
	{
		PlayerHost host = Recruit(50);
		// The client was logged in with 50 gems, so it allows the ten draw and only the server
		// refuses. Cards stay at 6 and gems at 40.
		User["gem"] = 40;   // the client still counts 50
		Run(host, "tap \"" + Table + "/content/content item at (0)\" btnBuyTouch 1", "wait 1");
		Assert.Equal("CONNECT_FAIL|2", Status(Object.FindObjectOfType<PRDefaultDialog>()));
		Assert.Equal(6, ((JObject)User["cards"]).Count);
		Assert.Equal(40, (int)User["gem"]);

		User["gem"] = 50;
		// The ten draw (gachatype 1, gachacnt 10) takes 45 of the 50 gems and adds 10 cards to the
		// 6.
		Run(host, "tap \"" + Table + "/content/content item at (0)\" btnBuyTouch 1", "wait 1");
		JObject request = _game.Requests("cardgacha").Last();
		Assert.Equal(10, (int)request["gachacnt"]);
		Assert.Equal(1, (int)request["gachatype"]);
		Assert.Equal(5, (int)User["gem"]);
		Assert.Equal(16, ((JObject)User["cards"]).Count);
		Assert.Equal(16, PRDeck.Instance.GetMyCards().Length);
		Assert.Equal(5, PRAccount.Instance.Cash);

		Reveal(host);
		Assert.Equal(PRCardDialog.INFO_TYPE.CARD_DETAIL_2, Summary()._dialog_type);
	}

	// Drag the card up past y -160 and let go, then tap through the reveals to the summary (a pretty rare's
	// reveal waits for its clip's last event, which the player passes as the clip would).
	static void Reveal(PlayerHost host)
	{
		string view = Popups + "/PRCardGachaView";
		Run(host, "pointer \"" + view + "\" down 360 300", "pointer \"" + view + "\" drag 360 700", "pointer \"" + view + "\" up 360 700", "wait 5");
		// At most 11 rounds cover a ten-card reveal. Each round fires the clip's callback 4 and
		// taps to move on, and the loop stops once the view is gone.
		for (int i = 0; i < 11 && GameObject.Find(view) != null; i++)
			Run(host, "tap \"" + view + "/_aniPanCard\" AnimationCallBack 4", "pointer \"" + view + "\" down 360 600", "wait 5");
		Assert.Null(GameObject.Find(view));
	}

	[Fact]
	public void FriendPointDrawSpendsPoints_RefusedByTheServerWhenShort()
	{
		PlayerHost host = Recruit(30);
		// The friend-point cell is the third: scroll the table to it.
		Run(host, "pointer \"" + Table + "\" down 360 300", "pointer \"" + Table + "\" drag 360 500", "pointer \"" + Table + "\" up 360 500", "wait 1");
		string cell = Table + "/content/content item at (2)";
		// The friend-point draw sends gachatype 2, leaves gems at 30 and adds one card to the 6.
		Run(host, "tap \"" + cell + "\" btnBuyTouch 0", "wait 1");
		Assert.Equal(2, (int)_game.Requests("cardgacha").Last()["gachatype"]);
		Assert.Equal(50, (int)User["friendPoint"]);
		Assert.Equal(30, (int)User["gem"]);
		Assert.Equal(7, PRDeck.Instance.GetMyCards().Length);
		Reveal(host);
		Assert.Equal(PRCardDialog.INFO_TYPE.CARD_DETAIL, Summary()._dialog_type);
		Assert.Equal("50", GameObject.Find(cell + "/_textFriend").GetComponent<UnityEngine.UI.Text>().text);

		// A second draw with 50 points left is refused, and the server keeps 7 cards.
		Run(host, "tap \"" + cell + "\" btnBuyTouch 0", "wait 1");
		Assert.Equal("CONNECT_FAIL|2", Status(Object.FindObjectOfType<PRDefaultDialog>()));
		Assert.Equal(7, ((JObject)User["cards"]).Count);
	}

	[Fact]
	public void PetDrawSpendsCoinsAndThreeTapsHatchTheEgg()
	{
		PlayerHost host = Recruit(30);
		// A single pet draw brings coins to 11000 and pets to 4.
		Run(host, "tap \"" + Table + "/content/content item at (1)\" btnBuyTouch 0", "wait 1");
		Assert.Equal(1, (int)_game.Requests("petgacha").Last()["gachacnt"]);
		Assert.Equal(11000, (int)User["coin"]);
		Assert.Equal(4, ((JObject)User["pets"]).Count);
		Assert.Equal(4, PRDeck.Instance.GetMyPets().Length);

		string view = Popups + "/PRCardGachaView";
		// Two pointer downs do not hatch the egg: the pet cell appears only after the third, and a
		// fourth opens the summary.
		Run(host, "pointer \"" + view + "\" down 1 1", "wait 1", "pointer \"" + view + "\" down 1 1", "wait 1");
		Assert.Null(GameObject.Find(view + "/_imgPet/pet cell (0)"));
		Run(host, "pointer \"" + view + "\" down 1 1", "wait 2");
		Assert.NotNull(GameObject.Find(view + "/_imgPet/pet cell (0)"));
		Run(host, "pointer \"" + view + "\" down 1 1", "wait 1");
		Assert.Equal(PRCardDialog.INFO_TYPE.PET_DETAIL_1, Summary()._dialog_type);
	}

	[Fact]
	public void ACardPutInASlotIsPostedAndKept()
	{
		PlayerHost host = UnitLayout();
		// Slot 2 of the second unit, then the first listed card and Btn_Select, post setunit with
		// that card as 2ND's 3RD card.
		Run(host, "tap \"" + Units + "/_unitTable/content/content item at (1)\" unitTouch 2", "wait 2",
			"click \"" + Main + "/mainContent/PRCardListLayout/_cardTable/content/content item at (0)\"", "wait 1");
		string picked = Object.FindObjectOfType<PRCardListLayout>().SelectCardId;
		Run(host, "click \"" + Popups + "/PRCardDialog/_panCardInfo/Btn_Select\"", "wait 2");

		Assert.Equal(picked, (string)_game.Requests("setunit").Last()["unitlist"]["2ND"]["3RD"]);
		Assert.Equal(new[] { "c4", "c5", picked }, User["units"]["2ND"]["cards"].Select(id => (string)id));
		Assert.Equal(picked, PRDeck.Instance.Units[1].Deck[2].UserID);
	}

	[Fact]
	public void AutoFillPutsTheTopThreeByBrandInTheUnit()
	{
		PlayerHost host = UnitLayout();
		// Focusing index 2 (3RD) and opening auto-fill, then choosing LOVELY by its enum number,
		// stores c1, c2 and c4 in that order.
		Run(host, "tap \"" + Units + "\" FocusCellIndex 2", "tap \"" + Units + "\" onClicked 0", "wait 1",
			"tap \"" + Popups + "/PRCardAutoUnitView\" onClicked " + (int)PR.Brand.LOVELY, "wait 1");
		Assert.Equal(new[] { "c1", "c2", "c4" }, User["units"]["3RD"]["cards"].Select(id => (string)id));
		Assert.Equal("c1", PRDeck.Instance.Units[2].Deck[0].UserID);
	}

	[Fact]
	public void TheMainUnitMoves()
	{
		PlayerHost host = UnitLayout();
		// Focusing index 1 and onClicked 1 ask to make 2ND the main unit; the dialog's OK posts
		// setmainunit.
		Run(host, "tap \"" + Units + "\" FocusCellIndex 1", "tap \"" + Units + "\" onClicked 1", "wait 1",
			"click \"" + Popups + "/PRDefaultDialog/btnOk\"", "wait 2");
		Assert.Equal("2ND", (string)_game.Requests("setmainunit").Last()["unitid"]);
		Assert.Equal("2ND", (string)User["mainUnit"]);
		Assert.True(PRDeck.Instance.Units[1].IsMain());
		Assert.False(PRDeck.Instance.Units[0].IsMain());
		Assert.NotNull(GameObject.Find(Units + "/_imgMain"));
	}

	[Fact]
	public void ARenameIsStored_AnEmptyNameRefused()
	{
		PlayerHost host = UnitLayout();
		string name = Popups + "/PRCardDialog/_panChangeName";
		// onClicked 2 opens the rename panel. Selecting with no name typed is refused, and the old
		// name stays.
		Run(host, "tap \"" + Units + "\" onClicked 2", "wait 1", "click \"" + name + "/Btn_Select\"", "wait 1");
		Assert.Equal("CONNECT_FAIL|2", Status(Object.FindObjectOfType<PRDefaultDialog>()));
		Assert.Equal("ミカのユニット", (string)User["units"]["1ST"]["name"]);

		// After dismissing the refusal, reopening the panel and typing a name stores it on the
		// server and in the unit label.
		Run(host, "click \"" + Popups + "/PRDefaultDialog/btnOk\"", "wait 1", "tap \"" + Units + "\" onClicked 2", "wait 1",
			"type \"" + name + "\" ステージ組", "click \"" + name + "/Btn_Select\"", "wait 1");
		Assert.Equal("ステージ組", (string)User["units"]["1ST"]["name"]);
		Assert.Equal("ステージ組", GameObject.Find(Units + "/_lblUnitName").GetComponent<UnityEngine.UI.Text>().text);
	}
}
