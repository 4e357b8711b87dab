using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

	JObject User { get { return _game.Server.User(Server.ReturningUserId); } }

	static JArray Chart(string songid)
	{
		return (JArray)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata.json")))["charts"][songid]["notes"];
	}

	// The selection PRShowFriendView and PRShowUnitView make (the song, helper u100002, unit 1ST), then btnPlayTouch's start; status of startgame.
	int Start(PlayerHost host, string songid)
	{
		PRUI.Instance.AddView(PRUI.UI_TYPE.SHOW_MAIN);
		typeof(PRCatalog).GetField("_play_game", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(PRCatalog.Instance, new MSStoreData(PRCatalog.Instance.GetTrack(songid)));
		PRFriend friend = new PRFriend();
		friend.Init(JObject.Parse("{uid:'u100002',isFriend:true,profile:{nick:'ゆめ',rank:12,card:{card_id:'2_1_2',level:9,att_score:{'1ST':{POP:300},'2ND':{LOVELY:200},'3RD':{COOL:100}}}}}"), PRFriend.FTYPE.FRIEND);
		PRCatalog.Instance.SelectFriend(friend);
		PRCatalog.Instance.SelectUnit(0);
		int status = 0;
		PRCatalog.Instance.PlayGame((s, json, data) => status = s);
		host.Execute("wait 0.1");
		if (status == 1)
			PRUI.Instance.ChangeGameView(obj => { PRUISound.Instance.Release(); Application.LoadLevel("PRGameLoadingScene"); });
		host.Execute("wait 2");
		return status;
	}

	PlayerHost Play(string songid = "PTR001")
	{
		PlayerHost host = _game.Home(Server.ReturningUserId);
		Assert.Equal(1, Start(host, songid));
		Assert.Equal("PRGameScene", EngineHost.LoadedScene);
		return host;
	}

	// The player's touches at each note of the chart on the music's clock: a tap Began then Ended, a hold Began, Moved at each lane step, Ended.
	static void PlayChart(PlayerHost host, string songid)
	{
		var touches = Chart(songid).SelectMany(n => Enumerable.Range(0, (n.Count() - 1) / 2)
				.Select(i => (t: (float)n[i == 0 ? 1 : 2 * i], lane: (int)n[i == 0 ? 0 : 2 * i + 1], phase: i == 0 ? "Began" : "Moved"))
				.Append((t: (float)n[n.Count() - 1] + (n.Count() == 3 && (float)n[1] == (float)n[2] ? 1 / 60f : 0), lane: (int)n[n.Count() == 3 ? 0 : n.Count() - 2], phase: "Ended")))
			.OrderBy(e => e.t).ToList();
		MSGameScript game = MSGameScript.Instance;
		foreach (var touch in touches)
		{
			while (game.duration < touch.t + game.msGameValueStoreData.NoteSync - 0.5f / 60) host.Execute("wait 0.016");
			host.Execute("touch " + (240 * touch.lane - 120) + " 100 " + touch.phase);
		}
	}

	static void WaitFor(PlayerHost host, Func<bool> done)
	{
		for (int i = 0; i < 120 && !done(); i++) host.Execute("wait 0.5");
		Assert.True(done());
	}

	[Fact]
	public void APlayedSongPostsEndgameAndTheResultShowsTheServersFigures()
	{
		PlayerHost host = Play();
		Assert.Equal(28 - 5, (int)User["stamina"]);   // rank 8's full stamina less the song's
		MSStoreData data = PRCatalog.Instance.GameData;
		PlayChart(host, "PTR001");
		JArray chart = Chart("PTR001");
		int judged = chart.Count + chart.Count(n => n.Count() > 3 || (float)n[1] != (float)n[2]);
		Assert.Equal(judged, data.CountPerfect);
		WaitFor(host, () => Object.FindObjectOfType<PRResultScoreView>() != null);

		JObject result = (JObject)_game.Requests("endgame").Single()["result"];
		Assert.True((bool)result["clear"]);
		Assert.Equal(judged, (int)result["combo"]);
		Assert.Equal(judged, result["note_cnt"].Values().SelectMany(b => b.Values()).Sum(j => (int)j["PERFECT"]));
		Assert.Equal(data.maxJump(), (int)result["jump"]);
		// The server scores the counts by the client's own formula, keeps the best and pays the rewards.
		Assert.Equal(data.Score, (int)User["scores"]["PTR001"]["score"]);
		PRResultScoreView view = Object.FindObjectOfType<PRResultScoreView>();
		Assert.Equal(data.Score.ToString(), GameFixture.Digits(view._numKarats));
		Assert.Equal(data.Score.ToString(), GameFixture.Digits(view._numBestScore));
		Assert.Equal(judged.ToString(), GameFixture.Digits(view._numCombo));
		Assert.Equal(12000 + data.Score / 100 + 100, (int)User["coin"]);
		Assert.Contains(("LEADERBOARD_ID_BEST_SCORE", (long)data.Score), SA_Singleton<GooglePlayManager>.instance.SubmittedScores);

		GameFixture.Tap(host, view, "btnNextTouch");
		host.Execute("wait 3");
		GameFixture.Tap(host, view, "btnNextTouch");
		WaitFor(host, () => Object.FindObjectOfType<PRResultMissionView>() != null);
		GameFixture.Tap(host, Object.FindObjectOfType<PRResultMissionView>(), "btnOkTouch");
		host.Execute("wait 1");
		Assert.False(PRApplication.IsResultView);
		Assert.NotNull(PRUI.Instance.GetView("PRShowView"));
	}
}
