/*
 * Plays song PTR001 end to end from the returning user's home. Play logs in, records stamina and
 * coin, then walks the playlist, helper and unit screens into the game scene. PlayChart turns the
 * chart's notes from gamedata.json into touch events and sends each one when the game's music
 * clock reaches its time. WaitFor polls until a result screen or a logged request appears.
 * Assertions compare the client's MSStoreData counts with the endgame request the fixture's server
 * logged and with the user JSON that server updated.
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

// One song: startgame, the loading scene, the play with touches at the chart's times, endgame and the result screens.
[Collection("Game")]
public class PlayTests
{
	readonly GameFixture _game;

	public PlayTests(GameFixture game)
	{
		_game = game;
	}

	/// <summary>
	/// Read on each access, so every value comes from the server's current user object.
	/// </summary>
	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	static JArray Chart(string songid)
	{
		// Each note is a JArray whose layout PlayChart decodes.
		return (JArray)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata.json")))["charts"][songid]["notes"];
	}

	// The playlist's PTR001, the first helper (u100002, a friend), the unit's play button: startgame, then the loading scene.
	static void Start(PlayerHost host)
	{
		// Each tap is followed by a wait so the next view exists before FindObjectOfType looks for
		// it. The first cell of each table is the one chosen.
		GameFixture.Tap(host, Object.FindObjectOfType<PRMainView>(), "btnShowTouch");
		host.Execute("wait 2");
		GameFixture.Tap(host, Object.FindObjectOfType<PRShowView>()._tblView.GetCell()[0], "btnPlayTouch");
		host.Execute("wait 2");
		GameFixture.Tap(host, Object.FindObjectOfType<PRShowFriendView>()._tblView.GetCell()[0], "onClick");
		host.Execute("wait 2");
		GameFixture.Tap(host, Object.FindObjectOfType<PRShowUnitView>(), "btnPlayTouch");
		// The longer wait covers startgame and the loading scene.
		host.Execute("wait 3");
	}

	int _stamina, _coin;   // the user's before the song

	PlayerHost Play()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Read after Home's login and before startgame, so tests can check the deltas startgame
		// and endgame make.
		_stamina = (int)User["stamina"];
		_coin = (int)User["coin"];
		Start(host);
		Assert.Equal("PRGameScene", EngineHost.LoadedScene);
		return host;
	}

	// The player's touches at each note of the chart on the music's clock: a tap Began then Ended, a hold Began, Moved at each lane step, Ended.
	static void PlayChart(PlayerHost host, string songid)
	{
		// A note is laid out as lane, start, then time and lane pairs, then end. The first pair
		// gives Began, each later pair gives a Moved, and the last entry gives Ended in the last
		// lane named. For example, [2, 1.0, 1.5, 3, 2.0] gives Began in lane 2 at 1.0, Moved in
		// lane 3 at 1.5 and Ended in lane 3 at 2.0. A three-entry tap whose start equals its end
		// has its Ended shifted 1/60 later, so it follows the Began.
		var touches = Chart(songid).SelectMany(n => Enumerable.Range(0, (n.Count() - 1) / 2)
				.Select(i => (t: (float)n[i == 0 ? 1 : 2 * i], lane: (int)n[i == 0 ? 0 : 2 * i + 1], phase: i == 0 ? "Began" : "Moved"))
				.Append((t: (float)n[n.Count() - 1] + (n.Count() == 3 && (float)n[1] == (float)n[2] ? 1 / 60f : 0), lane: (int)n[n.Count() == 3 ? 0 : n.Count() - 2], phase: "Ended")))
			.OrderBy(e => e.t).ToList();
		MSGameScript game = MSGameScript.Instance;
		foreach (var touch in touches)
		{
			while (game.duration < touch.t + game.msGameValueStoreData.NoteSync - 0.5f / 60) host.Execute("wait 0.016");
			// Lane n is centred at x = 240n - 120, so lane 1 is at 120 and lane 3 at 600. y 100 is
			// inside the lanes.
			host.Execute("touch " + (240 * touch.lane - 120) + " 100 " + touch.phase);
		}
	}

	static void WaitFor(PlayerHost host, Func<bool> done, float settle = 3)
	{
		// Polls up to 120 times at 0.5 apart, then asserts, so a screen that never comes fails the
		// test instead of hanging it.
		for (int i = 0; i < 120 && !done(); i++) host.Execute("wait 0.5");
		Assert.True(done());
		host.Execute("wait " + settle);   // the result view's count-up
	}

	[Fact]
	public void APlayedSongPostsEndgameAndTheResultShowsTheServersFigures()
	{
		PlayerHost host = Play();
		// Startgame has already taken 5 stamina, and the new-stage pref for PTR001 reads 2.
		Assert.Equal(_stamina - 5, (int)User["stamina"]);
		Assert.Equal(2, PlayerPrefs.GetInt(MS.PREF_NEWSTAGE + "PTR001"));
		// Captured before play, since this store is the object the game fills with counts.
		MSStoreData data = PRCatalog.Instance.GameData;
		PlayChart(host, "PTR001");
		JArray chart = Chart("PTR001");
		// A note with more than three entries, or with different start and end, is judged at both
		// ends. A tap [1, 2.0, 2.0] and a hold [2, 3.0, 4.0] therefore make 3 judgements.
		int judged = chart.Count + chart.Count(n => n.Count() > 3 || (float)n[1] != (float)n[2]);
		Assert.Equal(judged, data.CountPerfect);
		WaitFor(host, () => Object.FindObjectOfType<PRResultScoreView>() != null);

		JObject result = (JObject)_game.Requests("endgame").Single()["result"];
		Assert.True((bool)result["clear"]);
		Assert.Equal(judged, (int)result["combo"]);
		// note_cnt is two levels deep, and its top level includes boost names such as boost_1.5.
		// The PERFECT counts over both levels must sum to every judged note.
		Assert.Equal(judged, result["note_cnt"].Values().SelectMany(b => b.Values()).Sum(j => (int)j["PERFECT"]));
		Assert.Equal(data.maxJump(), (int)result["jump"]);
		// The server scores the counts by the client's own formula, keeps the best and pays the rewards.
		Assert.Equal(data.Score, Object.FindObjectOfType<PRResultLayout>().ResultObject.totalScore);
		PRResultScoreView view = Object.FindObjectOfType<PRResultScoreView>();
		Assert.Equal(data.Score.ToString(), GameFixture.Digits(view._numKarats));
		Assert.Equal(User["scores"]["PTR001"]["score"].ToString(), GameFixture.Digits(view._numBestScore));
		Assert.Equal(judged.ToString(), GameFixture.Digits(view._numCombo));
		// Coins gained are score / 100 in integer division plus 100. A score of 12345 pays 123 +
		// 100 = 223.
		Assert.Equal(_coin + data.Score / 100 + 100, (int)User["coin"]);
		Assert.Contains(("LEADERBOARD_ID_BEST_SCORE", (long)User["scores"]["PTR001"]["score"]), SA_Singleton<GooglePlayManager>.instance.SubmittedScores);

		// Two taps on next leave the score view. After a clear the mission view follows, and its
		// OK ends the result state and returns to the playlist.
		GameFixture.Tap(host, view, "btnNextTouch");
		host.Execute("wait 3");
		GameFixture.Tap(host, view, "btnNextTouch");
		WaitFor(host, () => Object.FindObjectOfType<PRResultMissionView>() != null);
		GameFixture.Tap(host, Object.FindObjectOfType<PRResultMissionView>(), "btnOkTouch");
		host.Execute("wait 1");
		Assert.False(PRApplication.IsResultView);
		Assert.NotNull(PRUI.Instance.GetView("PRShowView"));
	}

	[Fact]
	public void EveryMissCostsALifeAndLifeZeroEndsInAFail()
	{
		// No touches are sent, so every note passes unhit.
		PlayerHost host = Play();
		MSStoreData data = PRCatalog.Instance.GameData;
		float life = data.Life;
		WaitFor(host, () => data.CountMiss > 0, 0);
		Assert.Equal(life - 1, data.Life);
		Assert.Equal(0, data.CntCombo);
		WaitFor(host, () => Object.FindObjectOfType<PRResultScoreView>() != null);

		Assert.Equal(0f, data.Life);
		// The fail comes when life reaches zero, so the misses equal the starting life.
		Assert.Equal((int)life, data.CountMiss);
		JObject result = (JObject)_game.Requests("endgame").Single()["result"];
		Assert.False((bool)result["clear"]);
		Assert.Equal(0, Object.FindObjectOfType<PRResultLayout>().ResultObject.totalScore);
		PRResultScoreView view = Object.FindObjectOfType<PRResultScoreView>();
		Assert.Equal("0", GameFixture.Digits(view._numKarats));
		Assert.Equal(life.ToString(), GameFixture.Digits(view._numMiss));
		// A fail goes back to the playlist instead of the missions.
		GameFixture.Tap(host, view, "btnNextTouch");
		host.Execute("wait 3");
		GameFixture.Tap(host, view, "btnNextTouch");
		host.Execute("wait 1");
		Assert.Null(Object.FindObjectOfType<PRResultMissionView>());
		Assert.NotNull(PRUI.Instance.GetView("PRShowView"));
	}

	[Fact]
	public void ASkillThatRollsBoostsTheNextHitsAndCountsAsTheLeaders()
	{
		PlayerHost host = Play();
		MSStoreData data = PRCatalog.Instance.GameData;
		PlayChart(host, "PTR001");

		// The leader's (card 1_1_2) skill 1: ten hits at 1.5 times the score; its hits land under boost_1.5.
		Assert.True(data.SkillActiveCount > 0);
		// Hits made under the skill's boost are counted in the entry named boost_1.5, and Single
		// fails if that entry is missing or repeated.
		JudgeCount boosted = data.JudgeCntList.Single(j => j.name == "boost_1.5");
		Assert.True(boosted.perfectCnt.Sum() > 0);
		WaitFor(host, () => _game.Requests("endgame").Length > 0);
		JObject result = (JObject)_game.Requests("endgame")[0]["result"];
		// The endgame's boost_1.5 PERFECT counts and the skill count must match the client's.
		Assert.Equal(boosted.perfectCnt.Sum(), result["note_cnt"]["boost_1.5"].Values().Sum(j => (int)j["PERFECT"]));
		Assert.Equal(data.SkillActiveCount, (int)result["skill"]["cnt"]);
	}

	[Fact]
	public void AFingerReleasedAboveTheLanesLeavesTheNextTapInItsLaneJudged()
	{
		PlayerHost host = Play();
		MSGameScript game = MSGameScript.Instance;
		MSStoreData data = PRCatalog.Instance.GameData;
		JArray first = (JArray)Chart("PTR001")[0];   // a tap in lane 1
		WaitFor(host, () => game.duration > 1, 0);
		// A touch that begins in lane 1 and ends at y 1000, above the lanes, must not keep the
		// lane held. The later tap in the same lane is still judged perfect.
		host.Execute("touch 120 100 Began");
		host.Execute("touch 120 1000 Ended");
		while (game.duration < (float)first[1] + data.NoteSync - 0.5f / 60) host.Execute("wait 0.016");
		host.Execute("touch 120 100 Began");
		host.Execute("touch 120 100 Ended");
		Assert.Equal(1, data.CountPerfect);
		Assert.Equal(0, data.CountMiss);
	}

	[Fact]
	public void PauseStopsTheMusicClockResumeGoesOnAndExitEndsAFail()
	{
		PlayerHost host = Play();
		MSGameScript game = MSGameScript.Instance;
		WaitFor(host, () => game.duration > 1, 0);
		// A touch at y 1200 pauses the music, and the clock then keeps its value through a wait of
		// 2.
		host.Execute("touch 360 1200 Began");
		Assert.Equal(MSSound.SoundStatus.PAUSE, game.curSoundStatus);
		Assert.True(game.pauseDialog.activeSelf);
		float paused = game.duration;
		host.Execute("wait 2");
		Assert.Equal(paused, game.duration);

		GameFixture.Tap(host, game, "onResume");
		host.Execute("wait 1");
		// After resume, the clock has gone on by more than half of the wait.
		Assert.True(game.duration > paused + 0.5f);
		// Pausing again and choosing exit posts an endgame with clear false.
		host.Execute("touch 360 1200 Began");
		GameFixture.Tap(host, game, "onExit");
		WaitFor(host, () => _game.Requests("endgame").Length > 0);
		Assert.False((bool)_game.Requests("endgame")[0]["result"]["clear"]);
	}

	[Fact]
	public void TheServerRefusesShortStaminaAndAnUnknownGame()
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		// Four is below startgame's cost of 5, so the server refuses and stamina stays 4.
		User["stamina"] = 4;
		Start(host);   // refused: the client's dialog, and no start
		PRDefaultDialog dialog = Object.FindObjectOfType<PRDefaultDialog>();
		Assert.Equal("スタミナが足りません。", dialog._txtDesc.text);
		Assert.Equal("PRUIScene", EngineHost.LoadedScene);
		Assert.Equal(4, (int)User["stamina"]);
		// Sent without an assertion, only to close the refusal dialog.
		host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\"");

		host = Play();
		int plays = (int)User["playCnt"];
		Assert.Equal("PRGameScene", EngineHost.LoadedScene);
		// A second store with its own PlayUID of game0 posts an endgame for a game the server has
		// no record of. The refusal leaves playCnt and the current game unchanged.
		MSStoreData other = new MSStoreData(PRCatalog.Instance.GetTrack("PTR001")) { Unit = PRDeck.Instance.GetUnit(0), PlayUID = "game0" };
		PRCatalog.Instance.ResultGame(other, (status, json, cards) => { });
		host.Execute("wait 0.1");
		Assert.Equal("ゲーム情報が見つかりません。", Object.FindObjectOfType<PRDefaultDialog>()._txtDesc.text);
		Assert.Equal(plays, (int)User["playCnt"]);
		Assert.NotNull(User["game"]);
	}

	[Fact]
	public void EnoughExpShowsTheLevelUpPopupWithTheNextRanksFigures()
	{
		PlayerHost host = Play();
		User["exp"] = 3599;   // one short of rank 9
		WaitFor(host, () => Object.FindObjectOfType<PRResultScoreView>() != null);

		// The endgame's exp takes the user to level 9, and the popup shows the figures for that
		// rank.
		Assert.Equal(9, (int)User["level"]);
		PRResultScoreView view = Object.FindObjectOfType<PRResultScoreView>();
		GameFixture.Tap(host, view, "btnNextTouch");
		PRResultLevelupPopup popup = Object.FindObjectOfType<PRResultLevelupPopup>();
		Assert.Equal("29", popup.viewBottom.transform.FindChild("txtStaminaAfter").GetComponent<UnityEngine.UI.Text>().text);
		GameFixture.Tap(host, popup, "btnOkTouch");
		host.Execute("wait 3");
		Assert.Null(Object.FindObjectOfType<PRResultLevelupPopup>());
		// Closing the popup returns to the score view with its reward panel shown.
		Assert.True(view._viewReward.activeSelf);
	}

	[Fact]
	public void ClearedMissionsMoveTheSongToItsNextStage()
	{
		PlayerHost host = Play();
		JObject missions = (JObject)User["missions"]["PTR001"];
		// M2 is marked already rewarded, and M3 and M4 get stacks 99 and 2999 so this one play
		// completes them. One gift is added for each of the two.
		missions["PTR001_S2_M2"] = new JObject { ["reward"] = true, ["stack"] = 0 };
		missions["PTR001_S2_M3"]["stack"] = 99;
		missions["PTR001_S2_M4"]["stack"] = 2999;
		int gifts = ((JObject)User["gifts"]).Count;
		PlayChart(host, "PTR001");
		WaitFor(host, () => Object.FindObjectOfType<PRResultScoreView>() != null);

		PRResultScoreView view = Object.FindObjectOfType<PRResultScoreView>();
		Assert.Equal(new[] { "PTR001_S2_M3", "PTR001_S2_M4" }, Object.FindObjectOfType<PRResultLayout>().ResultObject.arrMissionSuccess);
		Assert.Equal(gifts + 2, ((JObject)User["gifts"]).Count);
		// With S2's missions done, the track's CurMission reads 2.
		Assert.Equal(2, PRCatalog.Instance.GetTrack("PTR001").CurMission);
		GameFixture.Tap(host, view, "btnNextTouch");
		host.Execute("wait 3");
		GameFixture.Tap(host, view, "btnNextTouch");
		WaitFor(host, () => Object.FindObjectOfType<PRResultMissionView>() != null);
		host.Execute("wait 5");
		// The board of the next stage holds S3's PET reward, drawn from the const pet.
		Assert.NotNull(Object.FindObjectOfType<PRResultMissionView>()._missionView.GetComponentsInChildren<PRPetThumbnail>().FirstOrDefault());
	}

	[Fact]
	public void AClearWithANewHelperOffersTheInviteBeforeTheScore()
	{
		PlayerHost host = _game.Start(Server.ReturningUserId);
		// Emptying friends before login makes the chosen helper a non-friend, so a clear shows the
		// invite view before the score.
		User["friends"] = new JArray();
		GameFixture.TapStart(host);
		Start(host);
		string helper = PRCatalog.Instance.GameData.Friend.UserID;
		PlayChart(host, "PTR001");
		WaitFor(host, () => Object.FindObjectOfType<PRResultFriendView>() != null);

		PRResultFriendView view = Object.FindObjectOfType<PRResultFriendView>();
		Assert.Equal(helper, PRCatalog.Instance.GameData.Friend.UserID);   // friend_recommend refilled it
		// btnTouch true posts the invite for that helper, and btnTouch false then moves on to the
		// score view.
		GameFixture.Tap(host, view, "btnTouch", "true");
		host.Execute("wait 1");
		Assert.Equal(helper, (string)_game.Requests("invite").Single()["friendid"]);
		GameFixture.Tap(host, view, "btnTouch", "false");
		host.Execute("wait 1");
		Assert.NotNull(Object.FindObjectOfType<PRResultScoreView>());
	}
}
