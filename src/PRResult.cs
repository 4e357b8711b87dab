using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parsed from the "endgame" object of one end-of-round reply; the constructor reads that object
/// directly and throws if it is absent.
/// </summary>
public class PRResult
{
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

  private Pair<StatValue, StatValue> _levelupvalue;
  public int preMissionStage;

  public List<string> arrMissionSuccess = new List<string>();

  public PRResult(JObject json, PRCard[] card)
  {
    PreCards = card;
    JObject jObject = json["endgame"].Value<JObject>();
    totalScore = jObject["totalScore"].Value<int>();
    grade = jObject["grade"].Value<string>();
    isBestScore = jObject["score"]["isBestScore"].Value<bool>();
    // On a new best the current score is the best; otherwise the previous best is kept. Ranking
    // below follows the same rule.
    if (isBestScore)
    {
      bestScore = jObject["score"]["currentScore"].Value<int>();
    }
    else
    {
      bestScore = jObject["score"]["prevBestScore"].Value<int>();
    }
    isBestRanking = jObject["ranking"]["isBestRanking"].Value<bool>();
    if (isBestRanking)
    {
      ranking = jObject["ranking"]["currentRanking"].Value<int>();
    }
    else
    {
      ranking = jObject["ranking"]["prevRanking"].Value<int>();
    }
    // -1 from the server means no value yet; it is shown as 0. For example prevRanking -1 becomes
    // ranking 0.
    if (bestScore == -1)
    {
      bestScore = 0;
    }
    if (ranking == -1)
    {
      ranking = 0;
    }
    rewardCoin = jObject["ingameReward"]["COIN"].Value<int>();
    rewardExp = jObject["ingameReward"]["USEREXP"].Value<int>();
    Stones = new List<Pair<PR.Stone, int>>();
    Pets = new List<PRPet>();
    JToken value;
    // STONE is nested two levels deep, and each inner number becomes one stone and count pair; if
    // STONE is absent or not an object, Stones stays empty.
    if (jObject["ingameReward"].Value<JObject>().TryGetValue("STONE", out value) && value.Type == JTokenType.Object)
    {
      foreach (KeyValuePair<string, JToken> item in value.Value<JObject>())
      {
        string key = item.Key;
        foreach (KeyValuePair<string, JToken> item2 in value.Value<JObject>()[key].Value<JObject>())
        {
          string key2 = item2.Key;
          Pair<PR.Stone, int> pair = new Pair<PR.Stone, int>();
          pair.First = PR.GetStone(key, key2);
          pair.Second = item2.Value.Value<int>();
          Stones.Add(pair);
        }
      }
    }
    JToken value2;
    // Only the pet keys are read; their values are ignored.
    if (jObject["ingameReward"].Value<JObject>().TryGetValue("PET", out value2) && value2.Type == JTokenType.Object)
    {
      foreach (KeyValuePair<string, JToken> item3 in value2.Value<JObject>())
      {
        PRPet constPet = PRDeck.Instance.GetConstPet(item3.Key);
        Pets.Add(constPet);
      }
    }
    _levelupvalue = new Pair<StatValue, StatValue>();
    StatValue statValue = new StatValue();
    statValue.Life = PRAccount.Instance.Life;
    statValue.Stamina = PRAccount.Instance.CurrentStamina;
    statValue.Friend = PRAccount.Instance.CountOfFriend;
    statValue.Rank = PRAccount.Instance.Level;
    // Exp starts from Level, not an experience value, so before and after match unless "rankUp"
    // replaces them.
    statValue.Exp = PRAccount.Instance.Level;
    StatValue statValue2 = new StatValue();
    statValue2.Life = PRAccount.Instance.Life;
    statValue2.Stamina = PRAccount.Instance.CurrentStamina;
    statValue2.Friend = PRAccount.Instance.CountOfFriend;
    statValue2.Rank = PRAccount.Instance.Level;
    statValue2.Exp = PRAccount.Instance.Level;
    _levelupvalue.First = statValue;
    _levelupvalue.Second = statValue2;
    JToken value3;
    // Without a "rankUp" object both sides keep the same account values, so IsLevelUp returns
    // false; with it, the account snapshot is overwritten by the server's before and after stats.
    if (jObject.TryGetValue("rankUp", out value3) && value3.Type == JTokenType.Object)
    {
      JObject jObject2 = value3.Value<JObject>();
      statValue.Life = jObject2["stat"]["before"]["life"].Value<int>();
      statValue.Stamina = jObject2["stat"]["before"]["stamina"].Value<int>();
      statValue.Friend = jObject2["stat"]["before"]["friend"].Value<int>();
      statValue.Rank = jObject2["rank"]["before"].Value<int>();
      statValue.Exp = jObject2["exp"]["before"].Value<int>();
      statValue2.Life = jObject2["stat"]["after"]["life"].Value<int>();
      statValue2.Stamina = jObject2["stat"]["after"]["stamina"].Value<int>();
      statValue2.Friend = jObject2["stat"]["after"]["friend"].Value<int>();
      statValue2.Rank = jObject2["rank"]["after"].Value<int>();
      statValue2.Exp = jObject2["exp"]["after"].Value<int>();
    }
    track = PRCatalog.Instance.GameData.Track;
    // SetValue runs before CurMission is read, so preMissionStage holds the mission stage after
    // this reply is applied.
    track.SetValue(json);
    gameData = PRCatalog.Instance.GameData;
    preMissionStage = track.CurMission;
    arrMissionSuccess = new List<string>();
    JToken value4;
    if (jObject.TryGetValue("missionSuccess", out value4) && value4.Type == JTokenType.Array)
    {
      foreach (JToken item4 in value4.Value<JArray>())
      {
        string item5 = item4.Value<string>();
        arrMissionSuccess.Add(item5);
      }
    }
    JToken value5;
    // Only the first recommended friend is used: its key becomes "uid", it fills the shared Friend
    // object, and the loop stops. With no recommendation the shared Friend is cleared to null.
    if (jObject.TryGetValue("friend_recommend", out value5) && value5.Type == JTokenType.Object)
    {
      PRFriend friend = gameData.Friend;
      foreach (KeyValuePair<string, JToken> item6 in value5.Value<JObject>())
      {
        JObject jObject3 = item6.Value.ToObject<JObject>();
        jObject3["uid"] = item6.Key;
        friend.Init(jObject3, PRFriend.FTYPE.FRIEND);
        break;
      }
    }
    else
    {
      gameData.Friend = null;
    }
  }

  public Pair<StatValue, StatValue> GetStatValue()
  {
    return _levelupvalue;
  }

  public bool IsLevelUp()
  {
    // A level-up means the rank differs between before and after.
    return !(_levelupvalue.First.Rank == _levelupvalue.Second.Rank);
  }
}
