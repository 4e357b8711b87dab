/*
 * Builds an end-of-game result from a server JSON response, reading the "endgame" object for
 * score, ranking, grade and coin, experience, stone and pet rewards. It records a before/after
 * pair of account stats, which are overwritten with server values when a rank-up is reported. It
 * also passes the whole response to the shared catalog's track, reads the mission stage after that
 * call, and updates or clears the shared game data friend. The constructor does all the work;
 * GetStatValue and IsLevelUp only read the pair it builds.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PRResult
{
  /// <summary>
  /// One snapshot of account stats; the result keeps two of these, one before and one after the
  /// game.
  /// </summary>
  public class StatValue
  {
    public int Stamina;

    public int Friend;

    public int Life;

    public int Rank;

    public int Exp;
  }

  public int totalScore { get; set; }

  public int bestScore { get; set; }

  public int ranking { get; set; }

  public string grade { get; set; }

  public int rewardCoin { get; set; }

  public int rewardExp { get; set; }

  public bool isBestRanking { get; set; }

  public bool isRankUP { get; set; }

  public bool isBestScore { get; set; }

  public List<Pair<PR.Stone, int>> Stones { get; set; }

  public List<PRPet> Pets { get; set; }

  public PRCard[] PreCards { get; set; }

  private PRFriend Friend { get; set; }

  public PRTrack track { get; set; }

  public MSStoreData gameData { get; set; }

  /// <summary>
  /// First is the before snapshot and Second is the after snapshot. They hold equal values unless
  /// the response has a "rankUp" object.
  /// </summary>
  private Pair<StatValue, StatValue> _levelupvalue;
  public int preMissionStage;

  public List<string> arrMissionSuccess = new List<string>();

  /// <summary>
  /// The response must contain endgame.score, endgame.ranking and endgame.ingameReward with COIN
  /// and USEREXP, since these are read without any presence check. The cards are stored as given.
  /// </summary>
  public PRResult(JObject json, PRCard[] card)
  {
    PreCards = card;
    JObject endgame = json["endgame"].Value<JObject>();
    totalScore = endgame["totalScore"].Value<int>();
    grade = endgame["grade"].Value<string>();
    isBestScore = endgame["score"]["isBestScore"].Value<bool>();
    // The flag chooses which field to read: true takes currentScore as the new best, false keeps
    // prevBestScore.
    if (isBestScore)
    {
      bestScore = endgame["score"]["currentScore"].Value<int>();
    }
    else
    {
      bestScore = endgame["score"]["prevBestScore"].Value<int>();
    }
    isBestRanking = endgame["ranking"]["isBestRanking"].Value<bool>();
    if (isBestRanking)
    {
      ranking = endgame["ranking"]["currentRanking"].Value<int>();
    }
    else
    {
      ranking = endgame["ranking"]["prevRanking"].Value<int>();
    }
    // A value of -1 is shown as 0, so a first game with prevBestScore -1 reports a best score of
    // 0.
    if (bestScore == -1)
    {
      bestScore = 0;
    }
    if (ranking == -1)
    {
      ranking = 0;
    }
    rewardCoin = endgame["ingameReward"]["COIN"].Value<int>();
    rewardExp = endgame["ingameReward"]["USEREXP"].Value<int>();
    Stones = new List<Pair<PR.Stone, int>>();
    Pets = new List<PRPet>();
    JToken stones;
    // STONE nests counts by brand, then by size, so each brand/size leaf becomes one (stone,
    // count) pair. The list stays empty when STONE is absent or is not an object.
    if (endgame["ingameReward"].Value<JObject>().TryGetValue("STONE", out stones) && stones.Type == JTokenType.Object)
    {
      foreach (KeyValuePair<string, JToken> brandEntry in stones.Value<JObject>())
      {
        string brand = brandEntry.Key;
        foreach (KeyValuePair<string, JToken> sizeEntry in stones.Value<JObject>()[brand].Value<JObject>())
        {
          string size = sizeEntry.Key;
          Pair<PR.Stone, int> pair = new Pair<PR.Stone, int>();
          pair.First = PR.GetStone(brand, size);
          pair.Second = sizeEntry.Value.Value<int>();
          Stones.Add(pair);
        }
      }
    }
    JToken pets;
    if (endgame["ingameReward"].Value<JObject>().TryGetValue("PET", out pets) && pets.Type == JTokenType.Object)
    {
      // Only the keys are used to look up pets; the values under PET are ignored.
      foreach (KeyValuePair<string, JToken> pet in pets.Value<JObject>())
      {
        Pets.Add(PRDeck.Instance.GetConstPet(pet.Key));
      }
    }
    _levelupvalue = new Pair<StatValue, StatValue>();
    // Both snapshots start as copies of the current account values.
    StatValue before = new StatValue();
    before.Life = PRAccount.Instance.Life;
    before.Stamina = PRAccount.Instance.CurrentStamina;
    before.Friend = PRAccount.Instance.CountOfFriend;
    before.Rank = PRAccount.Instance.Level;
    before.Exp = PRAccount.Instance.Level;
    StatValue after = new StatValue();
    after.Life = PRAccount.Instance.Life;
    after.Stamina = PRAccount.Instance.CurrentStamina;
    after.Friend = PRAccount.Instance.CountOfFriend;
    after.Rank = PRAccount.Instance.Level;
    after.Exp = PRAccount.Instance.Level;
    // StatValue is a class, so the pair holds references, and the rank-up assignments below change
    // what the pair returns.
    _levelupvalue.First = before;
    _levelupvalue.Second = after;
    JToken rankUpToken;
    if (endgame.TryGetValue("rankUp", out rankUpToken) && rankUpToken.Type == JTokenType.Object)
    {
      JObject rankUp = rankUpToken.Value<JObject>();
      before.Life = rankUp["stat"]["before"]["life"].Value<int>();
      before.Stamina = rankUp["stat"]["before"]["stamina"].Value<int>();
      before.Friend = rankUp["stat"]["before"]["friend"].Value<int>();
      before.Rank = rankUp["rank"]["before"].Value<int>();
      before.Exp = rankUp["exp"]["before"].Value<int>();
      after.Life = rankUp["stat"]["after"]["life"].Value<int>();
      after.Stamina = rankUp["stat"]["after"]["stamina"].Value<int>();
      after.Friend = rankUp["stat"]["after"]["friend"].Value<int>();
      after.Rank = rankUp["rank"]["after"].Value<int>();
      after.Exp = rankUp["exp"]["after"].Value<int>();
    }
    // The track is the catalog's shared instance, and it receives the full response rather than
    // only "endgame".
    track = PRCatalog.Instance.GameData.Track;
    track.SetValue(json);
    gameData = PRCatalog.Instance.GameData;
    // This is read after SetValue has processed the response.
    preMissionStage = track.CurMission;
    arrMissionSuccess = new List<string>();
    JToken missionSuccess;
    if (endgame.TryGetValue("missionSuccess", out missionSuccess) && missionSuccess.Type == JTokenType.Array)
    {
      foreach (JToken mission in missionSuccess.Value<JArray>())
      {
        arrMissionSuccess.Add(mission.Value<string>());
      }
    }
    JToken friendRecommend;
    if (endgame.TryGetValue("friend_recommend", out friendRecommend) && friendRecommend.Type == JTokenType.Object)
    {
      PRFriend friend = gameData.Friend;
      foreach (KeyValuePair<string, JToken> recommended in friendRecommend.Value<JObject>())
      {
        JObject friendJson = recommended.Value.ToObject<JObject>();
        friendJson["uid"] = recommended.Key;
        friend.Init(friendJson, PRFriend.FTYPE.FRIEND);
        break;
      }
    }
    else
    {
      // With no recommendation, the shared game data's friend is cleared.
      gameData.Friend = null;
    }
  }

  public Pair<StatValue, StatValue> GetStatValue()
  {
    return _levelupvalue;
  }

  /// <summary>
  /// Only Rank is compared, so this is false whenever no "rankUp" object was present.
  /// </summary>
  public bool IsLevelUp()
  {
    return !(_levelupvalue.First.Rank == _levelupvalue.Second.Rank);
  }
}
