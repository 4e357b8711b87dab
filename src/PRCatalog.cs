/*
 * Keeps the track catalog and mission data sent by the server, and runs one play session through
 * the steps of picking a track, friend and unit, starting the game and reporting its result.
 * RefreshData fills the track table and the mission object. SelectTrack, or DeserializeGame for
 * the tutorial, creates the session object that SelectFriend, SelectUnit, PlayGame and ResultGame
 * then read and extend, and ClearGameData drops it. Whenever the account's TutorialStep is not -1,
 * each server call switches to the tutorial endpoint and sends a step number instead of the normal
 * payload. Replies come back through callbacks, which update the session or the deck before
 * handing the status and JSON to the caller's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json.Linq;

/// <summary>
/// The catalog is a singleton reached through Instance. The session methods expect SelectTrack or
/// DeserializeGame to run first; until then they log a warning and return null, false or status -1.
/// </summary>
public class PRCatalog : MSCatalog, dAdapter
{
  /// <summary>
  /// Mission section from the latest RefreshData, read by key through GetMissionData.
  /// </summary>
  private JObject _missionData;
  /// <summary>
  /// Current session, exposed as GameData. It is created by SelectTrack or DeserializeGame, filled
  /// in by SelectFriend and SelectUnit, and set to null by ClearGameData.
  /// </summary>
  private MSStoreData _play_game;
  /// <summary>
  /// Friend candidates for the current session. The list is emptied whenever a track is selected
  /// and filled later, when the SelectTrack reply arrives.
  /// </summary>
  private List<PRFriend> _friends;
  
  public PRCatalog() : base()
  {
  }

  public static void Integrate()
  {
    Instance.Integration();
  }

  /// <summary>
  /// Lazily creates the shared instance in the base class's _instance field. The cast only works
  /// while that field holds a PRCatalog, so the first access to the field has to come through this
  /// property.
  /// </summary>
  public new static PRCatalog Instance
  {
      get{
        if(_instance == null)
          _instance = new PRCatalog();
        return (PRCatalog)_instance;
      }
  }
  
  public void Integration()
  {
  }

  public MSStoreData GameData
  {
    get{
      return _play_game;
    }
  }

  /// <summary>
  /// Each section is applied only if its key is present, so a payload without "musicinfo" leaves
  /// the existing tracks untouched.
  /// </summary>
  public override void RefreshData(JObject json)
  {
    JToken token;

    if(json.TryGetValue("mission", out token))
      _missionData = token.Value<JObject>();
 
    JToken service_token;
    if(json.TryGetValue("musicinfo", out service_token))
    {
      if(_catalog == null)
        _catalog = new System.Collections.Hashtable();

      foreach(var pair in service_token.Value<JObject>())
      {
        PRTrack track;
        // Existing tracks are re-initialised in place, so references to them held elsewhere stay
        // valid. Tracks missing from the new payload stay in the table.
        if(_catalog.ContainsKey(pair.Key))
          track = _catalog[pair.Key] as PRTrack;
        else{
          track = new PRTrack();
          _catalog[pair.Key] = track;
        }
        track.Init(pair.Value.Value<JObject>());
      }
    }

    // Runs after both sections are applied, so anything it triggers sees the updated catalog.
    MSDelegateManager.Instance.Run(this);  
  }

  /// <summary>
  /// Scans every catalog entry for the requested difficulty and group and skips hidden tracks. Paid
  /// tracks come first in the result, then the rest by UID; for example, an unpaid track with a
  /// lower UID still sorts after any paid track.
  /// </summary>
  public PRTrack[] GetTracks(MS.CatalogGroup group, MS.Difficulty difficulty)
  {
    List<PRTrack> list =  new List<PRTrack>();
    foreach(System.Collections.DictionaryEntry pair in _catalog)
    {
      PRTrack track = pair.Value as PRTrack;
      if(track.Difficulty == difficulty && track.Group == group && !track.IsHidden())
      {

        // A TutorialStep other than -1 means the tutorial is running, and then only the two
        // tutorial tracks can be listed.
        if(PRAccount.Instance.TutorialStep != -1)
        {

          if(track.UID != "PTR001" && track.UID != "PTR002")
          {

            continue;
          }
        }
		
       
        list.Add(track);
      }
    }

    list.Sort((PRTrack x, PRTrack y)=>{
      if(x.IsPaid() && !y.IsPaid()) return -1;
      if(y.IsPaid() && !x.IsPaid()) return 1;

      return x.UID.CompareTo(y.UID);
    });

    return list.ToArray();
  }

  /// <summary>
  /// Compares each track's UID rather than using the table key, so this is a linear scan. Returns
  /// null when no track matches.
  /// </summary>
  public PRTrack GetTrack(string uid)
  {
    foreach(System.Collections.DictionaryEntry pair in _catalog)
    {
      PRTrack track = pair.Value as PRTrack;
      if(track.UID == uid)
        return track;
    }

    return null;
  }

  public JObject GetMissionData(string key)
  {
    return _missionData[key].Value<JObject>();
  }

  public void ClearGameData()
  {
    _play_game = null;
    if(_friends != null)
      _friends.Clear();
  }


  public void SelectTrack(PRTrack track, dHttpPost.ResponseHandler handler)
  {
    // Replaces any earlier session, which drops the friend and unit chosen for it.
    _play_game = new MSStoreData(track);

    if(_friends == null)
      _friends = new List<PRFriend>();
    // Emptied at once even though the new list arrives later, so GetInviteFriends returns an empty
    // array until the reply has been handled.
    _friends.Clear();

    JObject postData = new JObject();

    string url = MS.URL("ingamefriend");
     
    // Outside the tutorial the song id is posted. In the tutorial, step 2 sends 100 and step 5
    // sends 101; any other step posts no step field but still goes to the tutorial URL.
    if(PRAccount.Instance.TutorialStep == -1)
    {
      postData["songid"] = track.UID;
    }else{
      int step = PRAccount.Instance.TutorialStep;
      if(step == 2)
      {
        postData["step"] = 100;
      }else if(step == 5)
      {
        postData["step"] = 101;
      }

      url = MS.URL("tutorial");
    }

    //post
    MSHttpPost.Post(url, postData, delegate(int status, JObject json){

      JToken token;
      // The friend list is read only when data.ingamefriend.friendlist exists and is a JSON
      // object. Any other shape leaves the list empty but still reaches the handler.
      JObject ingamefriend = json.SelectToken("data.ingamefriend") as JObject;
      if(ingamefriend != null && ingamefriend.TryGetValue("friendlist", out token))
      {
        if(token.Type == JTokenType.Object){
          foreach(var pair in token.Value<JObject>())
          {
            JObject element = pair.Value.Value<JObject>();
            // The friend's id is the property name, not a field of the element, so it is copied
            // into "uid" before Init.
            element["uid"] = pair.Key;
            PRFriend item = new PRFriend();
            item.Init(element, PRFriend.FTYPE.FRIEND);
            _friends.Add(item);
          }

          // Moves new users after the others. Because List.Sort is not stable, the order within
          // each of the two groups is not kept.
          _friends.Sort((PRFriend x, PRFriend y)=>{
            if(x.IsNewUser() == y.IsNewUser()) return 0;

            return x.IsNewUser() ? 1 : -1;

          });

        }
      }
         

      // Called for every reply, success or not, after the friend list has been updated.
      handler(status, json);

    });
  }

  public PRFriend[] GetInviteFriends()
  {
    if(_play_game == null)
    {
        dLog.Warning("You don't select track. Please Call method step by step.");
        return null;
    }
    return _friends.ToArray();
  }

  public bool SelectFriend(PRFriend friend_account)
  {
    if(_play_game == null)
    {
      dLog.Warning("You don't select track. Please Call method step by step.");
      return false;
    }
    _play_game.Friend = friend_account;

    return true;
  }

  public bool SelectUnit(int unit_index)
  {
    if(_play_game == null)
    {
      dLog.Warning("You don't select track or friend. Please Call method step by step.");
      return false;
    }

    // Stores whatever unit PRDeck returns for the index, without checking it here.
    _play_game.Unit = PRDeck.Instance.GetUnit(unit_index);

   return true;

  }

  /// <summary>
  /// Only the "tutorial" id is recognised. It builds a complete session with no server call: a
  /// built-in track and friend, plus a unit whose first slot holds a fixed card and whose other two
  /// slots are empty. Any other id returns false and leaves the session unchanged.
  /// </summary>
  public bool DeserializeGame(string gameuid)
  {
    if(gameuid == "tutorial")
    {

      _play_game = new MSStoreData(CreateTutorialTrack());
      _play_game.Friend = CreateTutorialFriend();
      _play_game.Unit = new PRDeck.Unit();
      _play_game.Unit.Deck[0] = PRDeck.Instance.GetConstCard("1_3_2");
      _play_game.Unit.Deck[1] = null;
      _play_game.Unit.Deck[2] = null;
      _play_game.Unit.Name = string.Empty;
 
      return true;
    }

    return false;
  }

  /// <summary>
  /// Expects the session to have a track, unit and friend when not in the tutorial, because all
  /// three are read below.
  /// </summary>
  public void PlayGame(dHttpPost.ResponseHandler<MSStoreData> handler)
  {
    if(_play_game == null)
    {
        dLog.Warning("You don't select track or friend or unit. Please Call method step by step.");
        handler(-1, null, null);
        return;
    }

    JObject postData = new JObject();

    string url = MS.URL("startgame");

    // The friend's profile and main card are sent along with the chosen ids, in the same shape as
    // the "profile" object used by CreateTutorialFriend.
    if(PRAccount.Instance.TutorialStep == -1)
    {
      postData["songid"] = _play_game.Track.UID;
      postData["unitid"] = _play_game.Unit.UID;
      postData["friendid"] = _play_game.Friend.UserID;
      postData["devicename"] = SystemInfo.deviceName;

      JObject friendstat = new JObject();
      friendstat["comment"] = _play_game.Friend.Comment;
      friendstat["lastPlayDate"] = _play_game.Friend.LastPlayDate;
      friendstat["lastPlayTS"] = _play_game.Friend.LastPlayTS;
      friendstat["nick"] = _play_game.Friend.UserName;
      friendstat["playCnt"] = _play_game.Friend.PlayCount;
      friendstat["rank"] = _play_game.Friend.Rank;
      JObject cardstat = new JObject();
      cardstat["level"] = _play_game.Friend.Main_card.Level;
      cardstat["card_id"] = _play_game.Friend.Main_card.UID;
      if(_play_game.Friend.Main_card.EquipPet != null)
        cardstat["pet_id"] = _play_game.Friend.Main_card.EquipPet.UID;
      else
        cardstat["pet_id"] = null;
      // Only the first three merged statuses are sent, as "1ST", "2ND" and "3RD". Each one maps
      // the brand name to its value, so the card needs at least three statuses.
      PR.Status[] statuses = _play_game.Friend.Main_card.GetMergedStatus().ToArray();
      JObject status_score = new JObject();
      status_score["1ST"] = new JObject(){{PR.GetBrand(statuses[0].Brand),statuses[0].Value}};
      status_score["2ND"] = new JObject(){{PR.GetBrand(statuses[1].Brand),statuses[1].Value}};
      status_score["3RD"] = new JObject(){{PR.GetBrand(statuses[2].Brand),statuses[2].Value}};
      cardstat["att_score"] = status_score;
      friendstat["card"] = cardstat;

      postData["friendstat"] = friendstat;
      
    }else{
      // Tutorial step 2 sends 3 and step 5 sends 6. Other steps post an empty body to the tutorial
      // URL.
      int step = PRAccount.Instance.TutorialStep;
      if(step == 2)
      {
        postData["step"] = 3;
      }else if(step == 5)
      {
        postData["step"] = 6;
      }

      url = MS.URL("tutorial");
    }
        
    //post
    MSHttpPost.Post(url, postData, (int status, JObject json)=>{
      // Status 1 is treated as success. Only then are the server's game uid and sync value stored
      // on the session.
      if(status == 1)
      {
        dLog.Debug(_play_game);
        _play_game.PlayUID = json["data"]["startgame"]["gameuid"].Value<string>();
        _play_game.AdjustmentSyncValue = json["data"]["startgame"]["sync"].Value<float>();
        // Marks this track under a per-track preference key built from the track UID, with the
        // value 2.
        PlayerPrefs.SetInt(MS.PREF_NEWSTAGE + _play_game.Track.UID, 2);

        if(PRAccount.Instance.TutorialStep != -1)
        {
          PRTutorialScene.Instance.StartAnimation("clear_mask");
        }
      }
      // The handler receives the session even when the call failed, without the server values.
      handler(status, json, _play_game);

    });
        

  }

  /// <summary>
  /// Reports the finished session. The callback returns copies of the unit's deck cards taken
  /// before the server's deck data is applied.
  /// </summary>
  public void ResultGame(MSStoreData game_data,
    dHttpPost.ResponseHandler<PRCard[]> handler)
  {
    JObject postData = new JObject();

    string url = MS.URL("endgame");

    // Outside the tutorial the full result is posted. In the tutorial, step 3 sends 4 and step 6
    // sends 7. Both cases ask for the deck to be locked.
    if(PRAccount.Instance.TutorialStep == -1)
    {
    
    postData["gameuid"] = game_data.PlayUID;

    JObject Result = new JObject();
    Result["clear"] = game_data.IsClear();
    Result["jump"] = game_data.maxJump();
    Result["combo"] = game_data.MaxCombo;
    // The skill entry uses the character of the card in deck slot 0, so that slot must not be
    // empty here.
    Result["skill"] = new JObject(){{"character",game_data.Unit.Deck[0].Character.Value},{"cnt",game_data.SkillActiveCount}};
    JObject note_cnt = new JObject();
    // Each judge entry becomes an object keyed by its name, holding per-brand PERFECT, GREAT and
    // GOOD counts.
    foreach(JudgeCount pair in game_data.JudgeCntList)
    {
      JObject _cnt = new JObject();
      for(int i = 0; i < pair.perfectCnt.Length; i++)
      {
        // Array index maps to brand: 0 COOL, 1 ETHNIC, 2 FEMININ, 3 LOVELY, 4 POP, 5 SEXY, 6 STAR,
        // and any higher index falls back to LOVELY. For example, with 8 entries, index 7 also
        // writes under LOVELY and replaces index 3's counts.
        PR.Brand brand = PR.Brand.LOVELY;
        if(i == 0)
          brand = PR.Brand.COOL;
        else if(i == 1)
          brand = PR.Brand.ETHNIC;
        else if(i == 2)
          brand = PR.Brand.FEMININ;
        else if(i == 3)
          brand = PR.Brand.LOVELY;
        else if(i == 4)
          brand = PR.Brand.POP;
        else if(i == 5)
          brand = PR.Brand.SEXY;
        else if(i == 6)
          brand = PR.Brand.STAR;
        string brand_str = PR.GetBrand(brand);
        _cnt[brand_str] = new JObject(){{"PERFECT", pair.perfectCnt[i]},{"GREAT", pair.greatCnt[i]},{"GOOD", pair.goodCnt[i]}};
      }
      note_cnt[pair.name] = _cnt;
    }
    Result["note_cnt"] = note_cnt;

    postData["result"] = Result;

    postData["lock"] = new JObject(){{"deck",true}};
    }else{

      //change url
      if(PRAccount.Instance.TutorialStep == 3)
      {
        postData["step"] = 4;
       
      }else if(PRAccount.Instance.TutorialStep == 6)
      {
        postData["step"] = 7;
      }

      postData["lock"] = new JObject(){{"deck",true}};
      url = MS.URL("tutorial");
     
      
    }
    //snapshot data
    MSHttpPost.Post(url, postData, (int status, JObject json)=>{

      // One entry per deck slot, with null kept for empty slots, so the array has the same length
      // and order as the deck.
      List<PRCard> snapshot = new List<PRCard>();
      foreach(PRCard card in game_data.Unit.Deck)
      {
        PRCard c = null;
        if(card != null)
          c = card.Clone() as PRCard;
        snapshot.Add(c);
      }

      if(status == 1)
      {
        // Applied only on success, after the snapshot, so the snapshot still holds the cards as
        // they were before this update.
        PRDeck.Instance.SetValue(json["data"].Value<JObject>());

      }

      // Called on every reply. On failure the snapshot is still passed, and the deck is left as it
      // was.
      handler(status, json, snapshot.ToArray());

    });

    


  }


  /// <summary>
  /// Builds the tutorial track from a fixed JSON literal each time it is called, so every call
  /// returns a new object.
  /// </summary>
  public static PRTrack CreateTutorialTrack()
  {
    string json = "{\"order\":-1,\"songid\":\"PTR000\",\"songtype\":\"NORMAL\",\"difficulty\":\"EASY\",\"name\":\"연습곡\",\"stamina\":6,\"unlock\":{\"rank\":1,\"songid\":null},\"brand\":[\"LOVELY\",\"POP\",\"COOL\"],\"mission\":{\"S1\":{\"PTR000_S1_M1\":{\"mission_num\":\"M11\",\"mission_main\":1,\"mission_sub\":null,\"reward\":{\"type\":\"GEM\",\"sub_1\":null,\"sub_2\":null,\"amount\":1}},\"PTR000_S1_M2\":{\"mission_num\":\"M12\",\"mission_main\":1,\"mission_sub\":null,\"reward\":{\"type\":\"ITEM\",\"sub_1\":\"Coin_Boost_2\",\"sub_2\":null,\"amount\":1}},\"PTR000_S1_M3\":{\"mission_num\":\"M7\",\"mission_main\":5,\"mission_sub\":\"LOVELY\",\"reward\":{\"type\":\"COIN\",\"sub_1\":null,\"sub_2\":null,\"amount\":1000}},\"PTR000_S1_M4\":{\"mission_num\":\"M1\",\"mission_main\":0,\"mission_sub\":null,\"reward\":{\"type\":\"FRIEND_POINT\",\"sub_1\":null,\"sub_2\":null,\"amount\":100}}},\"S2\":{\"PTR000_S2_M1\":{\"mission_num\":\"M11\",\"mission_main\":2,\"mission_sub\":null,\"reward\":{\"type\":\"GEM\",\"sub_1\":null,\"sub_2\":null,\"amount\":1}},\"PTR000_S2_M2\":{\"mission_num\":\"M13\",\"mission_main\":10,\"mission_sub\":null,\"reward\":{\"type\":\"STONE\",\"sub_1\":\"LOVELY\",\"sub_2\":\"MEDIUM\",\"amount\":1}},\"PTR000_S2_M3\":{\"mission_num\":\"M8\",\"mission_main\":30,\"mission_sub\":\"LOVELY\",\"reward\":{\"type\":\"COIN\",\"sub_1\":null,\"sub_2\":null,\"amount\":3000}},\"PTR000_S2_M4\":{\"mission_num\":\"M2\",\"mission_main\":3000000,\"mission_sub\":null,\"reward\":{\"type\":\"FRIEND_POINT\",\"sub_1\":null,\"sub_2\":null,\"amount\":300}}},\"S3\":{\"PTR000_S3_M1\":{\"mission_num\":\"M11\",\"mission_main\":3,\"mission_sub\":null,\"reward\":{\"type\":\"GEM\",\"sub_1\":null,\"sub_2\":null,\"amount\":1}},\"PTR000_S3_M2\":{\"mission_num\":\"M13\",\"mission_main\":50,\"mission_sub\":null,\"reward\":{\"type\":\"STONE\",\"sub_1\":\"LOVELY\",\"sub_2\":\"MEDIUM\",\"amount\":1}},\"PTR000_S3_M3\":{\"mission_num\":\"M8\",\"mission_main\":100,\"mission_sub\":\"LOVELY\",\"reward\":{\"type\":\"COIN\",\"sub_1\":null,\"sub_2\":null,\"amount\":5000}},\"PTR000_S3_M4\":{\"mission_num\":\"M2\",\"mission_main\":4000000,\"mission_sub\":null,\"reward\":{\"type\":\"FRIEND_POINT\",\"sub_1\":null,\"sub_2\":null,\"amount\":500}}}},\"daily_type\":null,\"daily_special\":null,\"startTS\":null,\"endTS\":null,\"asset\":{\"mp3\":\"tutorial_mp3\",\"note\":\"tutorial_note\",\"cover\":\"/Tutorial/tutorial_cover\",\"background_img\":\"null\"},\"target_score\":100000}";
    PRTrack track = new PRTrack();
    track.Init(JObject.Parse(json));
    return track;
  }

  /// <summary>
  /// Builds the tutorial partner from a fixed JSON literal, initialised as a friend entry, and
  /// returns a new object on each call.
  /// </summary>
  public static PRFriend CreateTutorialFriend()
  {
    string json = "{\"uid\":\"54d5c92abe8d4b8e7b559247\",\"profile\":{\"comment\":\"よろしくね♪\",\"nick\":\"あん・おいしいリズム\",\"card\":{\"level\":1,\"card_id\":\"2_1_1\",\"pet_id\":\"2_1_1\",\"att_score\":{\"1ST\":{\"POP\":990},\"2ND\":{\"LOVELY\":640},\"3RD\":{\"FEMININ\":496}}},\"lastPlayTS\":1423296990,\"lastPlayDate\":\"2015-02-15 00:17:40\",\"rank\":1},\"isFriend\":false}";
    PRFriend friend = new PRFriend();
    friend.Init(JObject.Parse(json), PRFriend.FTYPE.FRIEND);
    return friend;
  }
}
