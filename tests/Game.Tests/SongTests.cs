/*
 * Song-select tests drive the running client through PlayerHost: they tap handlers by method name,
 * wait a set time, then read Unity UI components, the fake server's recorded requests and its
 * per-user JSON. Each test edits that server JSON before the client loads the screen, so the edit
 * decides what the screen shows. The small static helpers locate the playlist, its rows and child
 * labels by transform path, and the tests assert on what they return.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Song select from the home screen: the playlist with its filters, locks and NEW badges, the song
// ranking, the song's missions, and the helper and unit pickers before a song starts.
[Collection("Game")]
public class SongTests
{
	/// <summary>
	/// Injected by xUnit for the "Game" collection; it gives access to the host, the server's user
	/// data and the recorded requests.
	/// </summary>
	readonly GameFixture _game;

	public SongTests(GameFixture game)
	{
		_game = game;
	}

	// The home screen's song button, and the playlist's rows.
	static PRShowView OpenPlaylist(PlayerHost host)
	{
		// Tap returns an empty string on success. The two-second wait lets the playlist appear
		// before FindObjectOfType looks for it.
		Assert.Equal("", GameFixture.Tap(host, Object.FindObjectOfType<PRMainView>(), "btnShowTouch"));
		host.Execute("wait 2");
		return Object.FindObjectOfType<PRShowView>();
	}

	static PRShowCell[] Rows(PRShowView view)
	{
		// Cast throws if any cell of the table is not a PRShowCell.
		return view._tblView.GetCell().Cast<PRShowCell>().ToArray();
	}

	static string Label(Component cell, string path)
	{
		// Unity's FindChild returns null for a missing path, so a wrong path fails here with a
		// NullReferenceException rather than a clean assert.
		return cell.transform.FindChild(path).GetComponent<Text>().text;
	}

	static bool Shown(Component cell, string path)
	{
		// activeSelf reads the child's own flag, so it stays true even when a parent object is
		// hidden.
		return cell.transform.FindChild(path).gameObject.activeSelf;
	}

	static string Lock(PRShowCell row)
	{
		// Null means the lock overlay is hidden. Otherwise it returns the lock's condition text,
		// such as the rank-10 text on the hard rows.
		return Shown(row, "viewLock") ? Label(row, "viewLock/txtLockCond") : null;
	}

	static void Catalog(PlayerHost host, PRShowView view, int group)
	{
		// Only the second tap's result is checked. The group index picks the catalog filter: 2
		// holds purchasable songs, 3 the daily song, and 1 an empty event list.
		GameFixture.Tap(host, view, "btnSpecialTouch");
		host.Execute("wait 1");
		Assert.Equal("", GameFixture.Tap(host, Object.FindObjectOfType<PRShowCatalogPopup>(), "btnCatalogTouch", group));
		host.Execute("wait 1");
	}

	[Fact]
	public void PlaylistShowsEachFilterWithItsLocksAndNewBadges()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		PRShowView view = OpenPlaylist(host);

		// Single also asserts that the default filter lists exactly one song.
		PRShowCell row = Rows(view).Single();
		Assert.Equal("はじまりのリズム", Label(row, "txtSong"));
		Assert.Equal("5", Label(row, "btnPlay/txtStamina"));
		Assert.True(Shown(row, "viewStone/Stone3"));
		Assert.True(Shown(row, "imgNew"));
		// Showing the NEW badge goes with the preference key MS.PREF_NEWSTAGE plus the song id
		// being 1. PTR004 has no badge, and its key reads 0 below.
		Assert.Equal(1, PlayerPrefs.GetInt(MS.PREF_NEWSTAGE + "PTR001"));
		Assert.Null(Lock(row));

		// Difficulty index 2 lists two rows, each locked for a different reason.
		GameFixture.Tap(host, view, "initDifficulty", 2);
		host.Execute("wait 1");
		PRShowCell[] hard = Rows(view);
		Assert.Equal(new[] { "ランク 10 で解禁されます。", "以前の難易度をクリアしてください。" }, hard.Select(Lock));
		Assert.False(Shown(hard[0], "imgNew"));
		Assert.Equal(0, PlayerPrefs.GetInt(MS.PREF_NEWSTAGE + "PTR004"));

		GameFixture.Tap(host, view, "initDifficulty", 0);
		Catalog(host, view, 2);
		Assert.Equal("楽曲を購入した後に選択できます。", Lock(Rows(view).Single()));
		Catalog(host, view, 3);
		Assert.Equal("きょうのデイリー", Label(Rows(view).Single(), "txtSong"));
		Catalog(host, view, 1);
		Assert.Empty(Rows(view));
		// An empty catalog group shows _txtEmptyEvent in place of rows.
		Assert.True(view._txtEmptyEvent.activeSelf);

		GameFixture.Tap(host, view, "btnBackTouch");
		host.Execute("wait 2");
		Assert.Null(Object.FindObjectOfType<PRShowView>());
	}

	[Fact]
	public void SongRankingRanksTheServersBestScores()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// The other player's score is raised before the playlist opens, so the ranking fetched
		// afterwards lists さくら first with 90000.
		_game.Server.User("u100003")["scores"]["PTR001"]["score"] = 90000;
		PRShowView view = OpenPlaylist(host);
		GameFixture.Tap(host, Rows(view)[0], "btnRankTouch");
		host.Execute("wait 2");

		// Exactly one songranking request was recorded, and it carries the tapped row's song id.
		Assert.Equal("PTR001", (string)_game.Requests("songranking").Single()["songid"]);
		PRShowRankView rank = Object.FindObjectOfType<PRShowRankView>();
		PRShowRankCell[] rows = rank._tblView.GetCell().Cast<PRShowRankCell>().ToArray();
		Assert.Equal(new[] { "さくら", "ひかる" }, rows.Select(r => Label(r, "txtNick")));
		Assert.Equal("90000", GameFixture.Digits(rows[0].transform.FindChild("numScore").GetComponent<dNumber>()));
		// The user's own entry is rank 4 at 100% with a score of 52000.
		Assert.Equal("4", Label(rank._viewUser.transform, "imgRank/txtRank"));
		Assert.Equal("100%", Label(rank._viewUser.transform, "imgRank/txtPercent"));
		Assert.Equal("52000", GameFixture.Digits(rank._viewUser.transform.FindChild("numScore").GetComponent<dNumber>()));
		Assert.StartsWith("終了まであと ", Label(rank._viewUser.transform, "txtTime"));

		GameFixture.Tap(host, rows[1], "onClick");
		host.Execute("wait 1");
		Assert.Equal("ひかる", Label(Object.FindObjectOfType<PRProfileDialog>(), "txtNick"));
	}

	[Fact]
	public void SongRankingWithoutAnOwnScoreShowsNoRank()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		((JObject)_game.Server.User(Server.ReturningUserId)["scores"]).Remove("PTR001");
		GameFixture.Tap(host, Rows(OpenPlaylist(host))[0], "btnRankTouch");
		host.Execute("wait 2");

		PRShowRankView rank = Object.FindObjectOfType<PRShowRankView>();
		Assert.Equal("-", Label(rank._viewUser.transform, "imgRank/txtRank"));
		Assert.False(rank._viewUser.transform.FindChild("numScore").gameObject.activeSelf);
	}

	[Fact]
	public void SongMissionsShowTheCurrentStage()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		GameFixture.Tap(host, Rows(OpenPlaylist(host))[0], "btnMissionTouch");
		host.Execute("wait 1");

		// u100001 finished PTR001's first stage and one mission of the second.
		PRShowMissionPopup popup = Object.FindObjectOfType<PRShowMissionPopup>();
		// Only the first four mission views are checked. The first mission shows the success image
		// and no reward backing, and the other three show the reverse.
		GameObject[] missions = popup.missionView._arrViewMission.Take(4).ToArray();
		Assert.Equal(new[] { "スコア50000以上を獲得", "50コンボ以上を達成", "LOVELYノートを累計100個獲得", "コインを累計3000枚獲得" },
			missions.Select(m => Label(m.transform, "txtDesc")));
		Assert.Equal(new[] { true, false, false, false }, missions.Select(m => m.transform.FindChild("mask/imgSuccess").GetComponent<Image>().enabled));
		Assert.Equal(new[] { false, true, true, true }, missions.Select(m => Shown(m.transform, "mask/imgRewardBack")));

		GameFixture.Tap(host, popup, "btnOkTouch");
		host.Execute("wait 1");
		Assert.Null(Object.FindObjectOfType<PRShowMissionPopup>());

		// A skill mission whose template names its card: [S] is the card of mission_sub.
		JObject skill = PRCatalog.Instance.GetMissionData("M12");
		skill["desc"] = "[S]のスキルを[M]回発動";
		skill["sub"] = true;
		PRTrack.Mission mission = PRCatalog.Instance.GetTrack("PTR001").GetMission()[0];
		mission.Key = "M12";
		mission.First = "3";
		mission.Second = "1_1_1";
		Assert.Equal(PRDeck.Instance.GetConstCard("1_1_1").Name + "のスキルを3回発動", PRCatalog.Instance.GetTrack("PTR001").GetMission()[0].Descript);
	}

	[Fact]
	public void PlayListsTheHelpersAndTheUnitWithTheHelpersCard()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		GameFixture.Tap(host, Rows(OpenPlaylist(host))[0], "btnPlayTouch");
		host.Execute("wait 2");

		Assert.Equal("PTR001", (string)_game.Requests("ingamefriend").Single()["songid"]);
		PRFriend[] helpers = PRCatalog.Instance.GetInviteFriends();
		Assert.Equal(new[] { "u100002", "u100003" }, helpers.Take(2).Select(f => f.UserID));
		// There are five helpers, and the first two give 10 points each.
		Assert.Equal(new[] { 10, 10, 5, 5, 5 }, helpers.Select(f => f.GetFbPoint()));
		PRShowFriendCell first = Object.FindObjectOfType<PRShowFriendView>()._tblView.GetCell().Cast<PRShowFriendCell>().First();
		Assert.Equal("ゆめ", Label(first, "txtNick"));
		Assert.Equal("+10", Label(first, "imgFP/txtFP"));

		GameFixture.Tap(host, first, "onClick");
		host.Execute("wait 2");
		// The helper picked from the cell is stored as GameData.Friend.Main_card.
		PRCard helper = PRCatalog.Instance.GameData.Friend.Main_card;
		Assert.Equal("2_1_2", helper.UID);
		Assert.Equal(9, helper.Level);
		PRShowUnitView unit = Object.FindObjectOfType<PRShowUnitView>();
		Assert.Equal(helper.Skill.Name, unit._lblFriendSkillName.text);
		Assert.Equal(PRDeck.Instance.Units[0].Deck[0].Skill.Name, unit._lblUserSkillName.text);
		// The expected top three is built from the first unit's deck plus the helper card: values
		// are summed per brand, sorted in descending order, and the first three are compared in
		// order. For example, brand sums of 300, 500, 200 and 100 give "500", "300", "200".
		IEnumerable<PR.Status> stats = PRDeck.Instance.Units[0].Deck.SelectMany(card => card.Status).Concat(helper.Status);
		string[] top = stats.GroupBy(s => s.Brand).Select(g => g.Sum(s => s.Value)).OrderByDescending(v => v).Take(3).Select(v => v.ToString()).ToArray();
		Assert.Equal(top, unit._stats.Select(s => GameFixture.Digits(s.GetComponent<PRStatImage>()._number)));
	}

	[Fact]
	public void PlayWithAnEmptyFirstSlotShowsTheDialogAndStartsNothing()
	{
		// Start comes before TapStart, so the cleared first card of unit "3RD" is in the data the
		// client loads at login.
		PlayerHost host = _game.Start(Server.ReturningUserId);
		_game.Server.User(Server.ReturningUserId)["units"]["3RD"]["cards"][0] = null;
		GameFixture.TapStart(host);
		GameFixture.Tap(host, Rows(OpenPlaylist(host))[0], "btnPlayTouch");
		host.Execute("wait 2");
		GameFixture.Tap(host, Object.FindObjectOfType<PRShowFriendView>()._tblView.GetCell()[0], "onClick");
		host.Execute("wait 2");

		PRShowUnitView unit = Object.FindObjectOfType<PRShowUnitView>();
		GameFixture.Tap(host, unit, "FocusCellIndex", 2);
		// The tap itself succeeds, but the client shows the member dialog and never posts
		// startgame, so the scene stays PRUIScene.
		Assert.Equal("", GameFixture.Tap(host, unit, "btnPlayTouch"));
		host.Execute("wait 3");
		Assert.StartsWith("１人以上のメンバー", Object.FindObjectOfType<PRDefaultDialog>()._txtDesc.text);
		Assert.DoesNotContain("startgame", _game.Endpoints());
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
	}
}
