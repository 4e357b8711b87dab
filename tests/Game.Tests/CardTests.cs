/*
 * Drives the card screens of the returning user end to end through the player host and checks both
 * the client's PRDeck and the server's user JSON and recorded requests. Home seeds extra cards and
 * a pet into the server user before login. Open navigates to one menu tab. TapCell finds a cell by
 * uid in the list's private _arrCell array and hands its index to onCellClicked, as the table
 * would. Each test starts a fresh process, and Start resets the server users, so coin and stone
 * figures always begin from the same data.
 */
using System.Linq;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

// The card screen of the returning user: list and sort, deco, evolve, exchange, sell, pets, collection.
[Collection("Game")]
public class CardTests
{
	/// <summary>
	/// Shared by every test in the "Game" collection; the assembly disables parallel runs, so only
	/// one test drives its server at a time.
	/// </summary>
	readonly GameFixture _game;
	/// <summary>
	/// The current game process; it is replaced on each Start, so helpers must run after Home or
	/// Open has set it.
	/// </summary>
	PlayerHost _host;

	public CardTests(GameFixture game)
	{
		_game = game;
	}

	/// <summary>
	/// Looked up afresh on each read, so it always reaches the server's live data after a Start has
	/// reset the users; writes through it change what the server answers next.
	/// </summary>
	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	// The returning user's cards are all in units: before login it gets two more (c7 1_1_1 at max level, c8 6_1_1) and a free pet p4 (7_1_3).
	void Home()
	{
		// Start resets the server users, so the edits below must follow it; they must also precede
		// TapStart, because login is when the client loads them.
		_host = _game.Start(Server.ReturningUserId);
		User["cards"]["c7"] = new JObject { ["cardid"] = "1_1_1", ["level"] = 5, ["exp"] = 600, ["intimacy"] = 10, ["pet"] = null };
		User["cards"]["c8"] = new JObject { ["cardid"] = "6_1_1", ["level"] = 2, ["exp"] = 80, ["intimacy"] = 0, ["pet"] = null };
		User["pets"]["p4"] = new JObject { ["petid"] = "7_1_3", ["level"] = 1, ["card"] = null };
		GameFixture.TapStart(_host);
	}

	// Home, the card screen (bottom button 1), then its menu button: 0 exchange, 2 deco, 3 evolve, 4 pet, 5 sell, 6 list.
	PRCardListLayout Open(int button)
	{
		Home();
		// Bottom button 1 is the card screen; Tap returns "" only when the tap reached the method.
		Assert.Equal("", GameFixture.Tap(_host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 1));
		_host.Execute("wait 1");
		Assert.Equal("", GameFixture.Tap(_host, Object.FindObjectOfType<PRCardLayout>(), "onBtnTouch", button));
		_host.Execute("wait 1");
		return Object.FindObjectOfType<PRCardListLayout>();
	}

	static object[] Cells(PRCardListLayout list)
	{
		// Private field read by reflection: the list's items in display order, each a PRCard or a
		// PRPet depending on the tab.
		return (object[])typeof(PRCardListLayout).GetField("_arrCell", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
	}

	// A tap on the cell of the card or pet uid, as its dTableView hands it on.
	void TapCell(PRCardListLayout list, string uid)
	{
		// The uid must be in the list. With two cells per row of 156 units, index 5 is row 2 and
		// scrolls to 156 * 3 = 468.
		int index = Cells(list).ToList().FindIndex(o => (o as PRCard)?.UserID == uid || (o as PRPet)?.UserID == uid);
		Transform content = list._cardTable.transform.Find("content");
		((RectTransform)content).anchoredPosition = new Vector2(0, 156 * (index / 2 + 1));   // scrolled down to its row
		_host.Execute("wait 0.2");
		// A cell the table has not created yet comes as null, but the index still reaches
		// onCellClicked.
		dTableViewCell cell = index < content.childCount ? content.GetChild(index).GetComponent<dTableViewCell>() : null;
		list.onCellClicked(cell, index);
		_host.Execute("wait 1");
	}

	void Ok(dPopupDialog dialog)
	{
		// Clicks the dialog's OK button through the player's click command, by its hierarchy path.
		Assert.Equal("", _host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\""));
		_host.Execute("wait 1");
	}

	[Fact]
	public void SortCyclesGradeLevelAttributeAndFlipsTheOrder()
	{
		PRCardListLayout list = Open(6);
		PRMainBackLayout back = Object.FindObjectOfType<PRMainBackLayout>();
		// Sort keys of the cells in their current display order; comparing them with a sorted copy
		// checks the order.
		int[] Keys(PR.SORT_TYPE type) { return Cells(list).Select(c => ((PRCard)c).GetSortValue(type)).ToArray(); }

		// The list shows every card the server holds, the two seeded by Home included.
		Assert.Equal(((JObject)User["cards"]).Count, Cells(list).Length);
		Assert.Equal(Keys(PR.SORT_TYPE.GRADE).OrderByDescending(v => v), Keys(PR.SORT_TYPE.GRADE));
		// Button 0 steps the sort type from grade to level to attribute; button 1 flips the order
		// to ascending.
		GameFixture.Tap(_host, back, "btnSort", 0);
		Assert.Equal(Keys(PR.SORT_TYPE.LEVEL).OrderByDescending(v => v), Keys(PR.SORT_TYPE.LEVEL));
		GameFixture.Tap(_host, back, "btnSort", 0);
		Assert.Equal(Keys(PR.SORT_TYPE.ATTRIBUTE).OrderByDescending(v => v), Keys(PR.SORT_TYPE.ATTRIBUTE));
		GameFixture.Tap(_host, back, "btnSort", 1);
		Assert.Equal(Keys(PR.SORT_TYPE.ATTRIBUTE).OrderBy(v => v), Keys(PR.SORT_TYPE.ATTRIBUTE));

		// On the list tab, a tapped cell opens the detail dialog rather than an action.
		TapCell(list, "c1");
		Assert.Equal(PRCardDialog.INFO_TYPE.CARD_DETAIL, Object.FindObjectOfType<PRCardDialog>()._dialog_type);
	}

	[Fact]
	public void ACardAtItsMaxLevelHasTheStatsOfItsLastAttribute()
	{
		_host = _game.Start(Server.ReturningUserId);
		// Set after Start and before TapStart, so login loads level 10; the expected stats are the
		// top of each range, in LOVELY, POP, COOL order.
		User["cards"]["c1"]["level"] = 10;   // 1_1_2 (grade 2) at its max level: LOVELY 220-880, POP 146-586, COOL 110-440
		GameFixture.TapStart(_host);
		Assert.Equal(new[] { 880, 586, 440 }, PRDeck.Instance.GetMyCard("c1").Status.Select(s => s.Value).ToArray());
	}

	[Fact]
	public void DecoSpendsStonesAndCoinsAndLevelsTheCardAsPreviewed()
	{
		PRCardListLayout list = Open(2);
		// On the deco tab, a tapped card first asks for confirmation; OK opens PRCardDecoView.
		TapCell(list, "c6");
		Ok(Object.FindObjectOfType<PRCardDialog>());
		PRCardDecoView deco = Object.FindObjectOfType<PRCardDecoView>();
		PRCard card = PRDeck.Instance.GetMyCard("c6");
		int coin = (int)User["coin"];

		// 7_2_2 has STAR, ETHNIC, LOVELY: LOVELY is row 2, a LARGE stone is button 2*3+2 (third 30 + default 20 = 50 exp).
		GameFixture.Tap(_host, deco, "onDown", 8);
		// A press of onDown, then onUp after a short wait, selects one stone; the view then shows
		// 1 selected and a cost of 10 coins.
		_host.Execute("wait 0.1");
		GameFixture.Tap(_host, deco, "onUp");
		Assert.Equal("1", GameFixture.Digits(deco._select));
		Assert.Equal("10", GameFixture.Digits(deco._coin));
		// Taken before the request, so it is what the client predicts for level 2; the next
		// assertions compare it with the stats after the server's answer.
		int[] preview = card.GetStatusByLevel(false, 2).Select(s => s.Value).ToArray();
		GameFixture.Tap(_host, deco, "onClicked", 0);
		_host.Execute("wait 1");

		JObject request = _game.Requests("carddeco").Single();
		Assert.Equal("c6", (string)request["targetcarduid"]);
		Assert.Equal(1, (int)request["sourcestonelist"]["LOVELY"]["LARGE"]);
		// The single LARGE LOVELY stone is gone on the server, and 50 exp has taken the card to
		// level 2.
		Assert.Equal(0, (int)User["stones"]["LOVELY"]["LARGE"]);
		Assert.Equal(coin - 10, (int)User["coin"]);
		Assert.Equal(2, card.Level);
		Assert.Equal(50, card.Exp);
		Assert.Equal(preview, card.Status.Select(s => s.Value).ToArray());
		Assert.NotNull(Object.FindObjectOfType<PRCardAnimationView>());

		// The server's coins ran out since the client's last figures: the deco is refused and nothing is spent.
		Object.FindObjectOfType<PRCardAnimationView>().gameObject.SetActive(false);
		// Changed on the server only, so the client still sends the request; the second carddeco
		// below shows it was posted and refused.
		User["coin"] = 5;
		// Following the row * 3 + size scheme, button 6 is LOVELY row 2, size 0, a SMALL stone;
		// the server's 12 small stones remain afterwards.
		GameFixture.Tap(_host, deco, "onDown", 6);
		_host.Execute("wait 0.1");
		GameFixture.Tap(_host, deco, "onUp");
		GameFixture.Tap(_host, deco, "onClicked", 0);
		_host.Execute("wait 1");
		Assert.Equal(2, _game.Requests("carddeco").Length);
		Assert.Equal(2, (int)User["cards"]["c6"]["level"]);
		Assert.Equal(5, (int)User["coin"]);
		Assert.Equal(12, (int)User["stones"]["LOVELY"]["SMALL"]);
	}

	[Fact]
	public void EvolveReplacesTheCardOnlyWhenItsPetIsAtMaxLevel()
	{
		PRCardListLayout list = Open(3);
		TapCell(list, "c2");
		PRCardEvolvePopup popup = Object.FindObjectOfType<PRCardEvolvePopup>();
		// Button 1 confirms the evolve. While p2 is below level 5, the server refuses it and c2
		// stays on both sides.
		GameFixture.Tap(_host, popup, "onClicked", 1);
		_host.Execute("wait 1");
		Assert.NotNull(User["cards"]["c2"]);
		Assert.NotNull(PRDeck.Instance.GetMyCard("c2"));

		// Raised on the server only; the same popup is confirmed again.
		User["pets"]["p2"]["level"] = 5;
		GameFixture.Tap(_host, popup, "onClicked", 1);
		_host.Execute("wait 1");
		Assert.Null(User["cards"]["c2"]);
		Assert.Null(PRDeck.Instance.GetMyCard("c2"));
		// The evolved card keeps c2's pet and takes its place in unit 0, slot 1.
		PRCard evolved = PRDeck.Instance.GetMyCards().Single(c => c.UID == "2_1_2");
		Assert.Equal("p2", evolved.EquipPet.UserID);
		Assert.Equal(evolved, PRDeck.Instance.Units[0].Deck[1]);
		// 1000 coins out of the 12000 start, and the POP stones left, are the cost of the second
		// attempt.
		Assert.Equal(12000 - 1000, (int)User["coin"]);
		Assert.Equal(new[] { 3, 1 }, new[] { (int)User["stones"]["POP"]["SMALL"], (int)User["stones"]["POP"]["MEDIUM"] });
		// Both attempts were posted, so the refusal came from the server, not the client.
		Assert.Equal(2, _game.Requests("cardevolve").Length);
	}

	[Fact]
	public void ExchangeGivesStonesAndItsResultDialogPostsNothing()
	{
		PRCardListLayout list = Open(0);
		// Cards are selected in tap order, and the request lists them in that order.
		TapCell(list, "c8");
		TapCell(list, "c7");
		// Button 3 asks for the exchange; OK confirms it.
		GameFixture.Tap(_host, list, "onClicked", 3);
		_host.Execute("wait 1");
		Ok(Object.FindObjectOfType<PRCardDialog>());

		Assert.Equal(new[] { "c8", "c7" }, _game.Requests("cardtostone").Single()["targetcarduidlist"].Select(t => (string)t));
		Assert.Equal(2, (int)User["stones"]["SEXY"]["SMALL"]);
		Assert.Equal(14, (int)User["stones"]["LOVELY"]["SMALL"]);
		// Six cards remain once c7 and c8 are gone.
		Assert.Equal(6, PRDeck.Instance.GetMyCards().Length);
		PRCardDialog result = Object.FindObjectOfType<PRCardDialog>();
		Assert.Equal(PRCardDialog.INFO_TYPE.STONE_RESULT, result._dialog_type);
		// OK on the result dialog closes it without posting a second cardtostone.
		Ok(result);
		Assert.Single(_game.Requests("cardtostone"));
		Assert.Null(Object.FindObjectOfType<PRCardDialog>());
	}

	[Fact]
	public void SellPaysForCardsAndPetsAndRefusesAUnitCard()
	{
		PRCardListLayout list = Open(5);
		TapCell(list, "c7");
		// Read before the sale, since afterwards the card is gone.
		int price = PRDeck.Instance.GetMyCard("c7").GetSellingPrice();
		// Button 2 sells the selection; OK confirms it.
		GameFixture.Tap(_host, list, "onClicked", 2);
		_host.Execute("wait 1");
		Ok(Object.FindObjectOfType<PRCardDialog>());
		Assert.Equal(12000 + price, (int)User["coin"]);
		Assert.Null(User["cards"]["c7"]);
		Assert.Contains(price + " コインを受け取りました。", Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text));

		// Button 1 switches the list to pets, so p4 becomes a cell.
		GameFixture.Tap(_host, list, "onClicked", 1);
		TapCell(list, "p4");
		price = PRDeck.Instance.GetMyPet("p4").GetSellingPrice();
		GameFixture.Tap(_host, list, "onClicked", 2);
		_host.Execute("wait 1");
		Ok(Object.FindObjectOfType<PRCardDialog>());
		Assert.Equal("p4", (string)_game.Requests("petsell").Single()["targetpetuidlist"][0]);
		Assert.Null(PRDeck.Instance.GetMyPet("p4"));

		int coinBefore = (int)User["coin"];
		// Called on PRDeck directly for c1, a unit card; the server refuses, so the card and the
		// coins stay.
		PRDeck.Instance.SellCards(new System.Collections.Generic.List<PRCard> { PRDeck.Instance.GetMyCard("c1") }, (s, j, g) => { });
		_host.Execute("wait 1");
		Assert.NotNull(User["cards"]["c1"]);
		Assert.Equal(coinBefore, (int)User["coin"]);
	}

	[Fact]
	public void PetDecoLevelsThePetForCoins()
	{
		PRCardListLayout list = Open(4);
		TapCell(list, "p2");
		PRCardDialog info = Object.FindObjectOfType<PRCardDialog>();
		// Cancel on the pet's info dialog leads to PRCardResultView; OK would lead to equipping
		// instead, as the next test shows.
		Assert.Equal("", _host.Execute("click \"" + GameFixture.PathOf(info.btnCancel.gameObject) + "\""));
		_host.Execute("wait 1");
		PRCardResultView result = Object.FindObjectOfType<PRCardResultView>();
		// Button 1 levels the pet: level 3 for 200 coins.
		GameFixture.Tap(_host, result, "onClicked", 1);
		_host.Execute("wait 1");

		Assert.Equal("p2", (string)_game.Requests("petdeco").Single()["targetpetuid"]);
		Assert.Equal(3, PRDeck.Instance.GetMyPet("p2").Level);
		Assert.Equal(12000 - 200, (int)User["coin"]);
	}

	[Fact]
	public void PetEquipMovesThePetAndRefusesAGradeTheCardCannotTake()
	{
		PRCardListLayout list = Open(4);
		TapCell(list, "p4");
		Ok(Object.FindObjectOfType<PRCardDialog>());
		// OK opens a second list for choosing the card, found by its SelectPetId and by not being
		// the first list.
		PRCardListLayout equip = Object.FindObjectsOfType<PRCardListLayout>().Single(l => l.SelectPetId == "p4" && l != list);
		TapCell(equip, "c6");
		Ok(Object.FindObjectOfType<PRCardDialog>());
		Assert.Equal("p4", PRDeck.Instance.GetMyCard("c6").EquipPet.UserID);
		Assert.Equal("c6", (string)User["pets"]["p4"]["card"]);
		Assert.NotNull(Object.FindObjectOfType<PRCardResultView>());

		// p3 (grade 2) may not go on c3 (grade 1: equipmentPet [1]); p1 moves off c1 onto c7.
		int before = _game.Requests("petequip").Length;
		// Both calls go straight to PRDeck and each posts petequip; a single wait lets both
		// answers arrive.
		PRDeck.Instance.EquipPet("c3", "p3", (s, j) => { });
		PRDeck.Instance.EquipPet("c7", "p1", (s, j) => { });
		_host.Execute("wait 1");
		Assert.Equal(before + 2, _game.Requests("petequip").Length);
		// The server refused p3, so c3 still has no pet, while p1 left c1 for c7.
		Assert.Null(PRDeck.Instance.GetMyCard("c3").EquipPet);
		Assert.Equal("c7", PRDeck.Instance.GetMyPet("p1").EquippedCard.UserID);
		Assert.Null(PRDeck.Instance.GetMyCard("c1").EquipPet);
	}

	[Fact]
	public void CollectionMarksTheCardsTheServerListsByCharacter()
	{
		Home();
		// Bottom button 5 opens the menu; its button 1 opens the collection.
		GameFixture.Tap(_host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 5);
		_host.Execute("wait 1");
		GameFixture.Tap(_host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 1);
		_host.Execute("wait 1");

		Assert.Single(_game.Requests("getcollection"));
		string[] owned = User["collection"].Select(t => (string)t).ToArray();
		// Sorted on both sides, so only membership matters: a card counts as collected exactly
		// when the server's collection lists it.
		Assert.Equal(owned.OrderBy(s => s), PRDeck.Instance.GetConstCards().Where(c => c.IsCollect).Select(c => c.UID).OrderBy(s => s));
		Assert.NotNull(Object.FindObjectOfType<PRCardCollectionView>());
	}

	[Fact]
	public void StoneTabCountsEachBrandAndDescribesAStone()
	{
		_host = _game.Home(Server.ReturningUserId);
		GameFixture.Tap(_host, Object.FindObjectOfType<PRMainBackLayout>(), "btnItemTouch");
		_host.Execute("wait 1");
		// The stone cell at sibling index 0 is LOVELY; each of its three buttons shows one size's
		// count.
		PRStoneCell lovely = Object.FindObjectsOfType<PRStoneCell>().First(c => c.transform.GetSiblingIndex() == 0);
		string[] counts = new[] { "btn1", "btn2", "btn3" }.Select(b => GameFixture.Digits(lovely.transform.Find(b + "/numCount").GetComponent<dNumber>())).ToArray();
		Assert.Equal(new[] { "SMALL", "MEDIUM", "LARGE" }.Select(size => User["stones"]["LOVELY"][size].ToString()), counts);

		// Button 2 is LARGE, so the dialog shows the LOVELY_LARGE description.
		GameFixture.Tap(_host, lovely, "btnTouch", 2);
		Assert.Equal(PR.GetStoneDesc(PR.Stone.LOVELY_LARGE), Object.FindObjectOfType<PRStoneDescDialog>()._txtDesc.text);
	}
}
