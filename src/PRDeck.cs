/*
 * Keeps one shared deck model for a card game. RefreshData loads balance tables (card, pet, skill,
 * stone and set-effect JSON) and builds template cards and pets. SetValue then mirrors the
 * player's owned cards, owned pets and three three-card units from server JSON. Owned items are
 * copied from templates, and units point at owned cards by key, so RefreshData must run before
 * SetValue; within SetValue, owned cards are handled before units are rebuilt. Helper methods
 * derive level caps, prices, experience ranges, stone needs and evolve readiness from the tables.
 * The remaining methods post requests to server endpoints and pass the parsed results to caller
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// All state sits on the single object returned by Instance, except _setEffect, which is static so
/// the nested Unit class can read it.
/// </summary>
public class PRDeck : MSDeck, dAdapter {

  // 코드 길이가 길어져서 클래스를 나누었다.
  public class Skill
  {
    /// <summary>
    /// Every Skill starts as ACTIVE in its constructor; after that only the public setter changes
    /// it.
    /// </summary>
    public enum Activity
    {
      ACTIVE,
      IDLE
    }

    /// <summary>
    /// The group decides which effect fields Init fills: the *_COUNT groups store the duration in
    /// _count, and the *_TIME groups store it in _time.
    /// </summary>
    public enum Group
    {
      BOOST_COUNT,          // 공격타이밍 부스팅 : 일정횟수 (횟수)
      BOOST_TIME,           // 공격타이밍 부스팅 : 일정시간 (초)

      CHANGE_COUNT,         // 영혼류 수정 : 일정횟수 (횟수)
      CHANGE_TIME,          // 영혼류 수정 : 일정시간 (초)

      HEAL_TIME,            // 회복시간증가 : 일정시간 (초)
      HEAL_COUNT,           // 회복 : 일정횟수 (횟수)

      PERFECT_PLAY_TIME,    // PERFECT 느낌의 초단위 패턴 (초)
      PERFECT_PLAY_COUNT    // 지속형태 느낌의 횟수제 패턴 (횟수)
    }

    // member variables
    private PRCard _card;                 // 카드정보
    /// <summary>
    /// If the table's "type" string matches none of the eight names, this keeps its default value,
    /// BOOST_COUNT, and Init then parses the effect as that group.
    /// </summary>
    private Group _group;                 // 타입
    private string _name;                 // 로컬라이징된 스킬이름
    private string _desc;                 // 로컬라이징된 스킬설명
    /// <summary>
    /// First holds the condition key ("combo", "life", "time", "step" or "perfect") and Second
    /// holds its integer threshold.
    /// </summary>
    private Pair<string, int> _cond;      // 스킬 발동조건

    /// <summary>
    /// Stored as a fraction: the table gives a percentage, and Init divides it by 100, so 35
    /// becomes 0.35. RollTheDice compares against this value.
    /// </summary>
    private float _chance;                // 발동 확률
    /// <summary>
    /// Set to 0 when the table target is "all"; otherwise set to the integer value of the brand
    /// that PR.GetBrand returns.
    /// </summary>
    private int _target_brand;            // 정령류 0:ALL, 1~7:속성
    private float _effect_multiply;       // boost 효과 - 배수
    private int _count;                   // 횟수
    /// <summary>
    /// Declared as long but always filled from an int read of "duration".
    /// </summary>
    private long _time;                   // 시간
    /// <summary>
    /// Only the CHANGE_COUNT and CHANGE_TIME groups assign this; every other group keeps 0.
    /// </summary>
    private PR.Brand _effect_brand = 0;   // 변화되는 속성
    private int _effect_point;            // 영혼 회복 - 포인트
    /// <summary>
    /// Only the PERFECT_PLAY groups assign this, by casting the table's integer straight to the
    /// enum.
    /// </summary>
    private MSGameScript.JudgeType _effect_judge;

    // properties
    public PRCard Card { get { return _card; } }
    public string Name { get { return _name; } }
    public string Descript { get { return _desc; } }
    public Group Type { get { return _group; } }
    public Pair<string, int> Condition { get { return _cond; } }
    public int TargetBrand { get { return _target_brand; } }
    public float EffectMultiply { get { return _effect_multiply; } }
    public int ApplyCount { get { return _count; } }
    public long ApplyTime { get { return _time; } }
    public PR.Brand EffectBrand { get { return _effect_brand; } }
    public int EffectPoint { get { return _effect_point; } }
    public MSGameScript.JudgeType EffectJudge { get { return _effect_judge; } }

    /// <summary>
    /// The constructor sets this to ACTIVE; outside code can change it through the setter.
    /// </summary>
    public Activity CurrentActivity { get; set; }
    public float Chance { get { return _chance; } }

    // constructor
    public Skill(PRCard card)
    {
      _card = card;
      CurrentActivity = Activity.ACTIVE;
    }

    /// <summary>
    /// Looks up skill_number in PRDeck.Instance.SkillTable, so a RefreshData call carrying
    /// "skillinfo" must come first. Returns false for an unknown number. Any exception during
    /// parsing, such as a missing key, is logged and returns false, and fields already read stay
    /// set.
    /// </summary>
    public bool Init(string skill_number)
    {
      try
      {
        JToken info;
        // 스킬정보 테이블
        if(!PRDeck.Instance.SkillTable.TryGetValue(skill_number, out info))
          return false;

        // info is reused below as the out variable for each condition lookup, so it no longer
        // refers to the table entry.
        JObject json = info.Value<JObject>();

        // 이름
        _name = json["name"].Value<string>();

        // 설명
        _desc = json["desc"].Value<string>();

        // 조건
        _cond = new Pair<string, int>();
        // Conditions are tried in a fixed order: combo, life, time, then step. The first key
        // holding an integer wins. For example, with combo 10 and life 3 the result is ("combo",
        // 10). If none match, the result is ("perfect", 0).
        if(json.TryGetValue("combo", out info) &&
          info.Type == JTokenType.Integer)
        {
          _cond.First = "combo";
          _cond.Second = info.Value<int>();
        }
        else if(json.TryGetValue("life", out info) &&
          info.Type == JTokenType.Integer)
        {
          _cond.First = "life";
          _cond.Second = info.Value<int>();
        }
        else if(json.TryGetValue("time", out info) &&
          info.Type == JTokenType.Integer)
        {
          _cond.First = "time";
          _cond.Second = info.Value<int>();
        }
        else if(json.TryGetValue("step", out info) &&
          info.Type == JTokenType.Integer)
        {
          _cond.First = "step";
          _cond.Second = info.Value<int>();
        }
        else
        {
          _cond.First = "perfect";
          _cond.Second = 0;
        }

        // 발동 확률
        _chance = json["chance"].Value<float>() / 100.0f;

        // role 타입으로 판단
        string role = json["type"].Value<string>();

        // 타입은 총 8타입
        if(role == "boost_count")
          _group = Group.BOOST_COUNT;
        else if(role == "boost_time")
          _group = Group.BOOST_TIME;

        else if(role == "change_count")
          _group = Group.CHANGE_COUNT;
        else if(role == "change_time")
          _group = Group.CHANGE_TIME;

        else if(role == "heal_time")
          _group = Group.HEAL_TIME;
        else if(role == "heal_count")
          _group = Group.HEAL_COUNT;

        else if(role == "judge_count")
          _group = Group.PERFECT_PLAY_COUNT;
        else if(role == "judge_time")
          _group = Group.PERFECT_PLAY_TIME;

        // effect 내용
        switch(_group)
        {
        // 공격 타이밍 부스팅 일정횟수 부스팅 (횟수)
        case Group.BOOST_COUNT:
          { // 변수 초기화
            // In every case, a target of "all" maps to 0 and any other name maps to its brand
            // number. TargetBrand therefore treats 0 as meaning every brand.
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            // For boost groups, "effect" is a float multiplier, and "duration" is a count here and
            // a number of seconds in BOOST_TIME.
            _effect_multiply = json["effect"]["effect"].Value<float>();
            _count = json["effect"]["duration"].Value<int>();
            break;
          }
        // 공격 타이밍 부스팅 일정시간 부스팅 (초)
        case Group.BOOST_TIME:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            _effect_multiply = json["effect"]["effect"].Value<float>();
            // The duration is read as int and widened into the long _time.
            _time = json["effect"]["duration"].Value<int>();
            break;
          }
        // 영혼류 수정 일정 횟수 수정 (횟수)
        case Group.CHANGE_COUNT:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            // For change groups, "effect" is a brand name rather than a number. It is converted
            // with PR.GetBrand into the brand that the change produces.
            _effect_brand = PR.GetBrand(json["effect"]["effect"].Value<string>());
            _count = json["effect"]["duration"].Value<int>();
            break;
          }
        // 영혼류 수정 일정 시간 수정 (초)
        case Group.CHANGE_TIME:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            _effect_brand = PR.GetBrand(json["effect"]["effect"].Value<string>());
            _time = json["effect"]["duration"].Value<int>();
            break;
          }
        // 회복 일정 횟수 회복 (횟수)
        case Group.HEAL_COUNT:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            _count = json["effect"]["duration"].Value<int>();
            // For heal groups, "effect" is an integer number of points.
            _effect_point = json["effect"]["effect"].Value<int>();
            break;
          }
        // 회복 일정 시간 회복 (초)
        case Group.HEAL_TIME:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            // Applies the same all-or-brand rule as the other cases, but reads the target token a
            // second time instead of using brand.
            _target_brand = json["effect"]["target"].Value<string>() != "all" ? (int)PR.GetBrand(brand) : 0;
            _time = json["effect"]["duration"].Value<int>();
            _effect_point = json["effect"]["effect"].Value<int>();
            break;
          }
        // 지속형태 느낌의 횟수제 패턴
        case Group.PERFECT_PLAY_COUNT:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            _count = json["effect"]["duration"].Value<int>();
            // The integer effect becomes a JudgeType by a direct cast, with no range check.
            _effect_judge = (MSGameScript.JudgeType)json["effect"]["effect"].Value<int>();
            break;
          }
        // PERFECT 느낌의 초단위 패턴
        case Group.PERFECT_PLAY_TIME:
          { // 변수 초기화
            string brand = json["effect"]["target"].Value<string>();
            _target_brand = (brand != "all") ? (int)PR.GetBrand(brand) : 0;
            _time = json["effect"]["duration"].Value<int>();
            _effect_judge = (MSGameScript.JudgeType)json["effect"]["effect"].Value<int>();
            break;
          }
        }
        // Reached only after every field for the chosen group has parsed without an exception.
        return true;
      }
      catch(Exception e)
      {
        // Logs through Unity's console; the caller sees only the false result.
        UnityEngine.Debug.LogException(e);
        return false;
      }
    }

    /// <summary>
    /// Draws a float from Unity's inclusive [0, 1] range and fires when it is at most _chance. With
    /// _chance 0.35, a roll of 0.2 fires and a roll of 0.5 does not. A chance of 1 always fires.
    /// </summary>
    public bool RollTheDice()
    {
      float chance_rate = UnityEngine.Random.Range(0.0f, 1.0f);
      return chance_rate <= _chance;
    }
  }

  // 유닛
  public class Unit
  {
    /// <summary>
    /// Always three slots; a null slot means the position is empty.
    /// </summary>
    private PRCard[] _deck = new PRCard [3];
    /// <summary>
    /// Only SetMain writes this, and only to true. SetValue replaces the Unit objects when the
    /// "init" block arrives, which is how the flag is reset.
    /// </summary>
    private bool _isMain = false;    // 메인유닛 설정?
    public string UID { get; set; }
    public string Name { get; set; }
    public PRCard[] Deck { get{ return _deck; } }
    /// <summary>
    /// ReplaceCardInUnit sets this, and SetUnit reads it to decide what to send, then clears it.
    /// </summary>
    public bool Modified { get; set; }

    // 메인유닛 체크
    public bool IsMain() { return _isMain; }

    // 메인유닛 셋팅
    public void SetMain() { _isMain = true; }

    /// <summary>
    /// Sums each brand's status values over the non-null cards. Brands 1 to 7 that no card has are
    /// added with 0. The list is then sorted by total, highest first. For example, cards with fire
    /// 10, and with fire 5 plus water 3, give fire 15 and water 3 ahead of the zero brands.
    /// List.Sort is not stable, so tied brands have no fixed order.
    /// </summary>
    public List<Pair<PR.Brand, int>> GetUnitStatus()
    {
      // 한 유닛에 들어있는 구성원 3장의 스텟값
      Dictionary<PR.Brand, int> data = new Dictionary<PR.Brand, int>();

      // 순차적으로 값을 스텟에다가 합치기
      List<PR.Brand> brands = new List<PR.Brand>();
      int brands_count = 0;
      foreach(PRCard card in _deck) {

        // 덱이 비어있을 경우, 처리
        if(card == null) {continue;}

        // Uses each card's merged status list, so a brand that appears on several cards is added
        // once per occurrence.
        foreach(PR.Status each_status in card.GetMergedStatus())
        {
          if(data.ContainsKey(each_status.Brand))
            data[each_status.Brand] += each_status.Value;
          else
          {
            data[each_status.Brand] = each_status.Value;
            brands.Add(each_status.Brand);
            brands_count ++;
          }
        }
      }

      // 리스트 안에 없는 속성은 0으로 채움
      for(int i = 1; i < 8; ++i)
      {
        // Only fills brands that are missing; brands already summed keep their totals.
        if(!brands.Contains((PR.Brand)i))
          data[(PR.Brand)i] = 0;
      }

      // Sort를 위한 임시 리스트
      List<Pair<PR.Brand, int>> sort_data = new List<Pair<PR.Brand, int>>();

      // Sort를 위한 리스트에 값을 채워넣음
      foreach(KeyValuePair<PR.Brand, int> pair in data)
      {
        Pair<PR.Brand, int> each_data = new Pair<PR.Brand, int>();
        each_data.First = pair.Key;
        each_data.Second = pair.Value;
        sort_data.Add(each_data);
      }

      // sort! 내림차순 정렬
      sort_data.Sort((target1, target2) => {
        // The arguments are compared in reverse order, which makes the sort descending.
        return target2.Second.CompareTo(target1.Second);
      });
      return sort_data;
    }

    /// <summary>
    /// 유닛이 세트가 되는지 여부를 판단하고 될시 세트 이펙트의 값을 갱신
    /// </summary>
    /// <param name="jumpCount">세트 이펙트에 의해 증가되는 JumpCount를 보관할 변수</param>
    /// <param name="setName">세트의 이름</param>
    /// <returns>세트 충족여부</returns>
    public bool TrySetEffect(out int jumpCount, out string setName)
    {
      // Both outputs get defaults first, so a false result always returns 0 and an empty name.
      jumpCount = 0;
      setName = string.Empty;

      // Reads the static table loaded from "unitEffect" by RefreshData. The minimum grade and the
      // jump value are shared by every set. Each "unitlist" entry maps a set name to an array of
      // character ids.
      int GRADE = _setEffect["grade"].Value<int>();

      // 조건을 만족하는 유닛이 있는지 판단
      foreach(KeyValuePair<string, JToken> setInfo in _setEffect["unitlist"].Value<JObject>())
      {
        // Each set is tested on its own, and matchCard is rebuilt for each one.
        JArray unitList = setInfo.Value.Value<JArray>();
        List<int> matchCard = new List<int>();

        // 키값에 해당하는 json데이터의 cID, grade를 확인해서 조건을 만족하는 카드가 있는지 확인하고 리스트에 추가
        foreach(PRCard card in Deck)
        {
          // Empty slots add nothing to any set.
          if(card == null) continue;

          int characterType = card.Character.Value;
          int grade = (int)card.Grade;
          bool isChar = false;
          foreach(JToken unit in unitList)
          {
            if(unit.Value<int>() == characterType)
            {
              isChar = true;
              break;
            }
          }

          // 기준 등급 이상인 카드만 추가
          if(isChar && matchCard.Contains(characterType) == false && grade >= GRADE)
          {
            // A character is counted at most once, and only if the card's grade is at least GRADE.
            // Two cards of the same character therefore cannot fill two set entries.
            matchCard.Add(characterType);
          }
        }

        // 리스트에 추가된 카드의 수가 unitList의 수와 일치하면 추가 점프값 설정
        if(matchCard.Count == unitList.Count)
        {
          // A set is complete when the number of distinct matching characters equals the length of
          // its list. For example, list [101,102,103] with all three characters present at or
          // above GRADE gives 3 == 3. Sets are checked in JSON order, and the first complete set
          // wins.
          jumpCount = _setEffect["jump"].Value<int>();
          setName = setInfo.Key;
          return true;
        }
      }
      return false;
    }
  }

  // 상태값들
  private JObject _cardStat;
  /// <summary>
  /// These tables are replaced only by RefreshData. The lookup helpers below index into them
  /// directly, so they must be loaded before those helpers are called.
  /// </summary>
  private JObject _petStat;
  private JObject _skillStat;
  private JObject _stoneStat;
  /// <summary>
  /// Static and set only from "unitEffect" in RefreshData; TrySetEffect reads it with no null
  /// check.
  /// </summary>
  static private JObject _setEffect;

  // 펫들
  private Dictionary<string, PRPet> _constPets = new Dictionary<string, PRPet>();
  /// <summary>
  /// _constPets holds templates keyed by template id; _myPets holds owned pets keyed by the
  /// server's per-user key.
  /// </summary>
  private Dictionary<string, PRPet> _myPets = new Dictionary<string, PRPet>();

  // 유닛판
  private Unit [] _unit = new Unit[3]{ null, null, null };
  /// <summary>
  /// Index into _unit, from 0 to 2. GetUnit and the "init" block in SetValue change it.
  /// </summary>
  private int _selectUnit;

  /// <summary>
  /// The card currently flagged through SetTenchou: slot 0 of the selected unit after each rebuild.
  /// </summary>
  private PRCard _tenchouCard = null;

  public PRDeck()
  {
  }

  /// <summary>
  /// Forwards to Integration, which has an empty body.
  /// </summary>
  public static void Integrate() { Instance.Integration(); }
  /// <summary>
  /// Hides the base Instance. It lazily creates a PRDeck in the inherited _instance field and
  /// returns it cast to PRDeck.
  /// </summary>
  new public static PRDeck Instance
  {
    get
    {
      if(_instance == null)
        _instance = new PRDeck();
      return _instance as PRDeck;
    }
  }

  public void Integration()
  {
  }

  public int CurrentUnitIndex { get { return _selectUnit; } }

  /// <summary>
  /// Maps the index to the same "1ST"/"2ND"/"3RD" keys that SetValue and SetUnit use with the
  /// server.
  /// </summary>
  public string CurrentUnitName
  {
    get {
      if(_selectUnit == 0)
        return "1ST";
      else if(_selectUnit == 1)
        return "2ND";
      else if(_selectUnit == 2)
        return "3RD";
      else
        return "WRONG_NAME";
    }
  }

  // 선택유닛 반환
  public Unit FocusedUnit { get { return _unit[_selectUnit]; } }

  // 메인유닛 반환
  public Unit MainUnit { get {
    // Returns the first unit flagged as main, or null if none is flagged. Call it only after
    // SetValue has built all three units, since the array starts with nulls.
    foreach(Unit each_unit in _unit)
    {
      if(each_unit.IsMain() == true)
        return each_unit;
    }
    return null;
  } }

  // 해당인덱스 유닛 반환
  public Unit GetUnit(int index) {
    // Changes the selected unit as a side effect; the index must be 0 to 2.
    _selectUnit = index;
    return  _unit[index];
  }

  // 유닛 어레이 반환
  public Unit[] Units { get { return _unit; } }

  /// <summary>
  /// Read by Skill.Init. It is null until a RefreshData call carrying "skillinfo" has run.
  /// </summary>
  public JObject SkillTable { get { return _skillStat; } }

  // 게임내 데이터 초기화
  public override void RefreshData(JObject json)
  {
    JToken info;
    // Each section replaces its table only when its key is present. Absent keys keep the tables
    // from earlier calls.
    if(json.TryGetValue("cardstat", out info))
      _cardStat = info.Value<JObject>();

    if(json.TryGetValue("petstat", out info))
      _petStat = info.Value<JObject>();

    if(json.TryGetValue("stonestat", out info))
      _stoneStat = info.Value<JObject>();

    // Runs whenever both tables are available, even if they came from different RefreshData calls.
    if( _cardStat != null && _petStat != null)
      PR.Character.Init(_cardStat, _petStat);

    if(json.TryGetValue("skillinfo", out info))
      _skillStat = info.Value<JObject>();

    // 원본 카드리스트
    if(json.TryGetValue("cardinfo", out info))
    {
      // An existing template is re-initialized in place, so references already held to it see the
      // new data. Unknown keys get a new PRCard.
      foreach(KeyValuePair<string, JToken> field in json["cardinfo"].Value<JObject>())
      {
        PRCard temp;
        if(_constCards.ContainsKey(field.Key) == true)
          temp = (PRCard) _constCards[field.Key];
        else
        {
          temp = new PRCard();
          _constCards[field.Key] = temp;
        }

        // Each template is initialized from its own JSON object.
        temp.Init(field.Value.Value<JObject>());
      }
    }

    // 원본 펫리스트
    if(json.TryGetValue("petinfo", out info))
    {
      foreach(KeyValuePair<string, JToken> field in json["petinfo"].Value<JObject>())
      {
        PRPet temp;
        if(_constPets.ContainsKey(field.Key) == true)
          temp = _constPets[field.Key];
        else
        {
          temp = new PRPet();
          _constPets[field.Key] = temp;
        }

        // Pets follow the same update-in-place rule as card templates.
        temp.Init(field.Value.Value<JObject>());
      }
    }

    // Replaces the static set table that every Unit reads in TrySetEffect.
    if(json.TryGetValue("unitEffect", out info))
      _setEffect = info.Value<JObject>();

    // 데이터 갱신 이벤트 랜 - 귀찮으니깐 무조건 보낸다. 굳이 구분짓지 않아도 됨.
    MSDelegateManager.Instance.Run (this);
  }

  // 게임내 데이터 갱신
  public override void SetValue(JObject json)
  {
    // 유저가 보유한 카드
    JToken info;
    // Cards already owned are reused. A new key is looked up as a template through its "cardid",
    // copied into a new PRCard, and stored. If no template is found, a warning is logged and the
    // entry is skipped.
    if(json.TryGetValue("usercard", out info) && info.Type == JTokenType.Object)
    {
      foreach(KeyValuePair<string, JToken> field in info.Value<JObject>())
      {
        PRCard obj = null;
        if(_myCards.ContainsKey(field.Key))
          obj = (PRCard)_myCards[field.Key];
        else
        {
          // getUniqueId accepts either a numeric or a string cardid.
          PRCard copy = GetConstCard(getUniqueId(field.Value["cardid"]));
          if(copy != null)
          {
            obj = new PRCard();
            obj.Init(copy);
            _myCards[field.Key] = obj;
          }
          else
          {
            dLog.Warning("SetValue : card copy object is null. (" + getUniqueId(field.Value["cardid"]) + ")");
            continue;
          }
        }

        // Writes the owned key into the incoming JSON as "userid" before handing it to the card,
        // which changes the caller's JSON object.
        field.Value["userid"] = field.Key;
        obj.SetValue((JObject)field.Value);
      }
    }

    // 유저가 보유한 펫
    if(json.TryGetValue("userpet", out info) && info.Type == JTokenType.Object)
    {
      // Pets follow the same reuse-or-copy-from-template path as cards, keyed by "petid".
      foreach(KeyValuePair<string, JToken> field in info.Value<JObject>())
      {
        PRPet obj = null;
        if(_myPets.ContainsKey(field.Key))
          obj = _myPets[field.Key];
        else
        {
          PRPet copy = GetConstPet(getUniqueId(field.Value["petid"]));
          if(copy != null)
          {
            obj = new PRPet();
            obj.Init(copy);
            _myPets[field.Key] = obj;
          }
          else
          {
            dLog.Warning("SetValue : pet copy object is null. \n" + field);
            continue;
          }
        }

        field.Value["userid"] = field.Key;
        obj.SetValue((JObject)field.Value);
      }
    }

    // 카드 업데이트
    if(json.TryGetValue("newCards", out info) && info.Type == JTokenType.Object)
    {
      // The card delta is applied in order: removals, then additions, then updates. It reads
      // "removed", "added" and "updated" directly, so all three keys must be present. The pet
      // delta below checks for each key first.
      if( info["removed"].Type == JTokenType.Array)
      {
        foreach(JToken removed in info["removed"])
        {
          string key = removed.ToObject<string>();
          if(_myCards.ContainsKey(key) == false)
          {
            dLog.Warning("[CARD] removed ( " + key + " ) key is wrong key. check this out.");
            continue;
          }

          _myCards.Remove(key);
        }
      }

      if(info["added"].Type == JTokenType.Object)
      {
        foreach(KeyValuePair<string, JToken> added in info["added"].ToObject<JObject>())
        {
          // A key that is already owned is skipped with a warning rather than treated as an
          // update.
          if(_myCards.ContainsKey(added.Key) == true)
          {
            dLog.Warning("[CARD] added ( " + added.Key + " ) key is wrong key. check this out.");
            continue;
          }

          // 선물 보상으로 받으면 무시한다.
          JToken isGift;
          // Entries marked as gifts are not added here.
          if(added.Value.Value<JObject>().TryGetValue("gift", out isGift) == true &&
              isGift.Value<bool>() == true)
            continue;

          PRCard obj = null;
          PRCard copy = GetConstCard(getUniqueId(added.Value["cardid"]));
          // When no template matches the cardid, the entry is dropped without a warning.
          if(copy != null)
          {
            obj = new PRCard();
            obj.Init(copy);
            _myCards[added.Key] = obj;

            added.Value["userid"] = added.Key;
            obj.SetValue((JObject)added.Value);
          }

        }
      }

      if(info["updated"].Type == JTokenType.Object)
      {
        foreach(KeyValuePair<string, JToken> updated in info["updated"].ToObject<JObject>())
        {
          if(_myCards.ContainsKey(updated.Key) == false)
          {
            dLog.Warning("[CARD] updated ( " + updated.Key + " ) key is wrong key. check this out.");
            continue;
          }

          // Only keys already owned are updated; the incoming object also receives the "userid"
          // key.
          PRCard obj = _myCards[updated.Key] as PRCard;
          updated.Value["userid"] = updated.Key;
          obj.SetValue((JObject)updated.Value);
        }
      }
    }

    // 펫 업데이트
    if(json.TryGetValue("newPets", out info) && info.Type == JTokenType.Object)
    {
      // Each part of the pet delta is optional and is checked with TryGetValue before use.
      JToken removed;
      if(info.Value<JObject>().TryGetValue("removed", out removed)
         && removed.Type == JTokenType.Array)
      {
        foreach(JToken removedToken in removed)
        {
          string key = removedToken.ToObject<string>();
          if(_myPets.ContainsKey(key) == false)
          {
            dLog.Warning("[PET] removed ( " + key + " ) key is wrong key. check this out.");
            continue;
          }

          _myPets.Remove(key);
        }
      }

      JToken added;
      if(info.Value<JObject>().TryGetValue("added", out added)
         && added.Type == JTokenType.Object)
      {
        foreach(KeyValuePair<string, JToken> addedToken in added.ToObject<JObject>())
        {
          // An already-owned pet key is skipped with a warning, matching the card path.
          if(_myPets.ContainsKey(addedToken.Key))
          {
            dLog.Warning("[PET] added ( " + addedToken.Key + " ) key is wrong key. check this out.");
            continue;
          }

          // 선물 보상으로 받으면 무시한다.
          JToken isGift;
          if(addedToken.Value.Value<JObject>().TryGetValue("gift", out isGift) == true &&
              isGift.Value<bool>() == true)
            continue;

          PRPet copy = GetConstPet(getUniqueId(addedToken.Value["petid"]));

          PRPet obj = new PRPet();
          obj.Init(copy);
          _myPets[addedToken.Key] = obj;

          addedToken.Value["userid"] = addedToken.Key;
          obj.SetValue((JObject)addedToken.Value);
        }
      }

      JToken updated;
      if(info.Value<JObject>().TryGetValue("updated", out updated)
         && updated.Type == JTokenType.Object)
      {
        foreach(KeyValuePair<string, JToken> updatedToken in updated.ToObject<JObject>())
        {
          // Unknown keys are only logged, so an update can never create a pet.
          if(_myPets.ContainsKey(updatedToken.Key) == false)
          {
            dLog.Warning("updated ( " + updatedToken.Key + " ) key is wrong key. check this out.");
            continue;
          }

          PRPet obj = _myPets[updatedToken.Key];
          updatedToken.Value["userid"] = updatedToken.Key;
          obj.SetValue((JObject)updatedToken.Value);
        }
      }
    }

    // 초기덱과 결합!
    if(json.TryGetValue("init", out info) &&
      info.Value<JObject>().TryGetValue("unit", out info) == true)
    {
      // At this point info refers to init.unit, because the TryGetValue above overwrote it with
      // the "unit" child.
      string mainUnit = json["init"]["main_unit"].ToObject<string>();

      // 유닛1
      JObject temp = info["1ST"].ToObject<JObject>();
      // Fresh Unit objects are built on every rebuild, so Modified and main flags start clean.
      // GetMyCard returns null for unknown or null keys, which leaves the slot empty. Cards added
      // earlier in this same call are found.
      _unit[0] = new Unit();
      _unit[0].Deck[0] = GetMyCard(temp["card_uid_list"]["1ST"].ToObject<string>());
      _unit[0].Deck[1] = GetMyCard(temp["card_uid_list"]["2ND"].ToObject<string>());
      _unit[0].Deck[2] = GetMyCard(temp["card_uid_list"]["3RD"].ToObject<string>());
      _unit[0].Name = temp["name"].ToObject<string>();
      _unit[0].UID = "1ST";
      _unit[0].Modified = false;

      // If main_unit matches none of the three keys, no unit is flagged as main and _selectUnit
      // keeps its earlier value.
      if( mainUnit == "1ST") {
        _selectUnit = 0;
        _unit[0].SetMain();
      }

      // 유닛2
      temp = info["2ND"].ToObject<JObject>();
      _unit[1] = new Unit();
      _unit[1].Deck[0] = GetMyCard(temp["card_uid_list"]["1ST"].ToObject<string>());
      _unit[1].Deck[1] = GetMyCard(temp["card_uid_list"]["2ND"].ToObject<string>());
      _unit[1].Deck[2] = GetMyCard(temp["card_uid_list"]["3RD"].ToObject<string>());
      _unit[1].Name = temp["name"].ToObject<string>();
      _unit[1].UID = "2ND";
      _unit[1].Modified = false;

      if( mainUnit == "2ND") {
        _selectUnit = 1;
        _unit[1].SetMain();
      }


      // 유닛3
      temp = info["3RD"].ToObject<JObject>();
      _unit[2] = new Unit();
      _unit[2].Deck[0] = GetMyCard(temp["card_uid_list"]["1ST"].ToObject<string>());
      _unit[2].Deck[1] = GetMyCard(temp["card_uid_list"]["2ND"].ToObject<string>());
      _unit[2].Deck[2] = GetMyCard(temp["card_uid_list"]["3RD"].ToObject<string>());
      _unit[2].Name = temp["name"].ToObject<string>();
      _unit[2].UID = "3RD";
      _unit[2].Modified = false;
      if( mainUnit == "3RD") {
        _selectUnit = 2;
        _unit[2].SetMain();
      }

      // 갱신된 유닛 테이블을 보고 표현이 바뀐 카드를 갱신해준다!
      if(_tenchouCard != null)
        _tenchouCard.SetTenchou(false);

      // The old flag is cleared before the new one is set, so only one card carries it: slot 0 of
      // the selected unit. This can be null when that slot is empty.
      _tenchouCard = _unit[_selectUnit].Deck[0];
      if(_tenchouCard != null)
        _tenchouCard.SetTenchou(true);
    }
  }

  /// <summary>
  /// Copies the template values into an array in the dictionary's enumeration order.
  /// </summary>
  public PRCard[] GetConstCards()
  {
    PRCard[] list = new PRCard[_constCards.Count];
    int i = 0;
    foreach(DictionaryEntry tmp in _constCards)
      list[i++] = tmp.Value as PRCard;
    return list;
  }

  /// <summary>
  /// Returns null for a null or unknown id, and never throws.
  /// </summary>
  public PRCard GetConstCard(string uid)
  {
    if(uid == null || _constCards.ContainsKey(uid) == false)
      return null;
    return _constCards[uid] as PRCard;
  }

  /// <summary>
  /// Gives a snapshot array; later changes to the owned set do not change it.
  /// </summary>
  public PRCard[] GetMyCards()
  {
    PRCard[] list = new PRCard[_myCards.Count];
    int i = 0;
    foreach(DictionaryEntry field in _myCards)
      list[i++] = (PRCard)field.Value;
    return list;
  }

  /// <summary>
  /// Returns null for a null or unknown key. SetValue relies on this to leave unit slots empty.
  /// </summary>
  public PRCard GetMyCard(string userid)
  {
    if(userid == null || _myCards.ContainsKey(userid) == false)
      return null;
    return _myCards[userid] as PRCard;
  }

  /// <summary>
  /// Returns null for a null or unknown id.
  /// </summary>
  public PRPet GetConstPet(string uid)
  {
    if(uid == null || _constPets.ContainsKey(uid) == false)
      return null;
    return _constPets[uid];
  }

  /// <summary>
  /// Returns null for a null or unknown key.
  /// </summary>
  public PRPet GetMyPet(string userid)
  {
    if(userid == null || _myPets.ContainsKey(userid) == false)
      return null;
    return _myPets[userid];
  }

  /// <summary>
  /// Copies the owned pets into an array in dictionary order.
  /// </summary>
  public PRPet[] GetMyPets()
  {
    PRPet[] list = new PRPet[_myPets.Count];
    int index = 0;
    foreach(KeyValuePair<string, PRPet> pair in _myPets)
      list[index++] = pair.Value;
    return list;
  }

  /* 펫 정보 */
  //===========================
  public int GetMaxLevel(PRPet pet)
  {
    // Buckets the pet grade before lookup: grade 1 or below maps to 1, grades 2 to 3 map to 2,
    // grades 4 to 5 map to 3, and anything above 5 maps to 4. For example, grade 5 reads
    // maxLevel["3"].
    int index = (int)pet.Grade;
    if(index > 5) index = 4;
    else if(index > 3) index = 3;
    else if(index > 1) index = 2;
    else index = 1;

    return _petStat["maxLevel"][index.ToString()].ToObject<int>();
  }

  public int GetDecoCost(PRPet pet)
  {
    // The cost is the "exp" entry for the pet's current level in the pet cost table.
    return _petStat["costTable"][pet.Level.ToString()]["exp"].ToObject<int>();
  }

  public int GetSellingPrice(PRPet pet)
  {
    // Sum of three parts: the base price, the rarity part for the bucketed grade (same buckets as
    // GetMaxLevel), and the part for the current level. For example, 100 + 50 + 30 gives 180.
    int sellPrice = _petStat["defaultSellCost"].Value<int>();

    int index = (int)pet.Grade;
    if(index > 5) index = 4;
    else if(index > 3) index = 3;
    else if(index > 1) index = 2;
    else index = 1;

    sellPrice += _petStat["raritySellCost"][index.ToString()].Value<int>();

    sellPrice += _petStat["costTable"][(pet.Level).ToString()]["sell"].Value<int>();

    return sellPrice;
  }

  /* 카드 정보 */
  //===========================
  public int GetMaxLevel(PRCard card)
  {
    // Unlike pets, cards index their tables directly by the numeric grade, with no bucketing.
    return _cardStat["maxLevel"][((int)card.Grade).ToString()].ToObject<int>();
  }

  public int GetMaxIntimacy(PRCard card)
  {
    return _cardStat["maxIntimacy"][((int)card.Grade).ToString()].ToObject<int>();
  }

  /// <summary>
  /// Returns the cumulative experience bounds of the card's current level. First is the previous
  /// level's threshold, or 0 at level 1. Second is the current level's threshold, or -1 at max
  /// level. For example, at level 3 with table values 2→100 and 3→250, the result is (100, 250).
  /// </summary>
  public Pair<int, int> GetLevelByExtremeValue(PRCard card)
  {
    Pair<int, int> ret = new Pair<int, int>();

    // Second : MAX
    ret.Second = (card.Level != card.GetMaxLevel()) ? _cardStat["statTable"][card.Level.ToString()]["exp"].ToObject<int>() : -1;
    ret.First = (card.Level != 1) ? _cardStat["statTable"][(card.Level - 1).ToString()]["exp"].ToObject<int>() : 0;

    return ret;
  }

  //현 레벨값에 대한 경험치의 상하한 수치반환
  public Pair<int, int> GetLevelByExtremeValue(int level)
  {
    // Same as the card overload but with no max-level check, so Second is never -1 here.
    Pair<int, int> ret = new Pair<int, int>();
    // Second : MAX
    ret.Second = _cardStat["statTable"][level.ToString()]["exp"].ToObject<int>();
    ret.First = (level != 1) ? _cardStat["statTable"][(level - 1).ToString()]["exp"].ToObject<int>() : 0;

    return ret;
  }

  public Pair<int, float> GetLevelByExtremeValue(PRCard card, int addExp)
  {
    // Works on a projected total and does not change the card.
    int cardtotalExp = card.Exp + addExp;

    int cardLevel = card.Level;

    Pair<int, int> temp = GetLevelByExtremeValue(card);

    Pair<int, float> ret = new Pair<int, float>();
    ret.First = cardLevel;
    // The starting fraction is progress within the current level. A card already at max level
    // reports 1.
    ret.Second = (temp.Second == -1) ? 1 : ((float)cardtotalExp - (float)temp.First) / ((float)temp.Second - (float)temp.First);
    // 레벨업!
    while(temp.Second != -1 && temp.Second <= cardtotalExp)
    {
      // Each pass moves up one level while the next threshold is no higher than the total. For
      // example, level 3 with Exp 200 plus 100 gives 300; since 250 ≤ 300 it becomes level 4, and
      // if level 4's bound is 400, the fraction is (300-250)/150 ≈ 0.33.
      cardLevel++;
      temp = GetLevelByExtremeValue(cardLevel);
      ret.First = cardLevel;
      ret.Second = ((float)cardtotalExp - (float)temp.First) / ((float)temp.Second - (float)temp.First);

      if(cardLevel >= card.GetMaxLevel())
      {
        // Once the card's max level is reached, the loop stops and the progress is reported as
        // full. This check is the only cap after the first step, since the int overload never
        // returns -1.
        ret.Second = 1;
        break;
      }
    }
    dLog.Debug("card exp : " + cardtotalExp + "  exp cur : " + (cardtotalExp - temp.First) + "   card max : " + (temp.Second - temp.First));
    return ret;
  }

  /// <summary>
  /// The price is the level's sell value plus the rarity value for the grade, plus 70% of the
  /// equipped pet's own selling price, truncated. A pet worth 180 adds 126.
  /// </summary>
  public int GetSellingPrice(PRCard card)
  {
    int price = _cardStat["statTable"][card.Level.ToString()]["sell"].ToObject<int>();
    price += _cardStat["raritySellCost"][((int)card.Grade).ToString()].ToObject<int>();

    if(card.EquipPet != null)
      price += (int)(card.EquipPet.GetSellingPrice() * 0.7f);

    return price;
  }

  public int GetDecoCost(PRCard card)
  {
    // The coin cost for the card's current level.
    return _cardStat["statTable"][card.Level.ToString()]["coin"].ToObject<int>();
  }

  /// <summary>
  /// The pet and the card must share a character. Then the pet's grade must appear in the card
  /// grade's list under "equipmentPet". A missing table or grade entry returns false.
  /// </summary>
  public bool IsCardEquipable(PRPet dst, PRCard src)
  {
    // 캐릭터가 상이하면 해당 아이템 장착 불가.
    if(dst.Character != src.Character)
      return false;

    JToken token;
    // equipmentPet 정보
    if(_cardStat.TryGetValue("equipmentPet", out token) == true)
    {
      JObject pets = token.Value<JObject>();

      // 등급별 장착후보 펫
      if(pets.TryGetValue(((int)src.Grade).ToString(), out token) == true)
      {
        // 등급에 맞는 펫
        foreach(JToken pet in token.Value<JArray>())
        {
          if(pet.Value<int>() == dst.GradeInt)
            return true;
        }
      }
    }
    return false;
  }

  // 현재 인텐시티에 필요한 경험치 지정
  public List<Pair<PR.Brand, Dictionary<PR.Stone, int>>> GetStoneExp(PRCard card)
  {
    // Returns one entry per brand: first the card's own statuses in their order, then the other
    // brands from 1 to 7 in ascending order.
    List<Pair<PR.Brand, Dictionary<PR.Stone, int>>> data = new List<Pair<PR.Brand, Dictionary<PR.Stone, int>>>();

    List<PR.Brand> brands = new List<PR.Brand>();
    for(int i = 1; i < 8; i++)
    {
      brands.Add((PR.Brand)i);
    }
    // Rows used: "first", "second" and "third" for status positions, "default" added to every
    // brand the card has, and "star" for the STAR brand.
    JObject exps = _stoneStat["exptable"].ToObject<JObject>();

    int count = 0;
    foreach(PR.Status status in card.Status)
    {
      // Removes the card's brands so the second loop covers only the brands the card lacks.
      brands.Remove(status.Brand);

      Pair<PR.Brand, Dictionary<PR.Stone, int>> target = new Pair<PR.Brand, Dictionary<PR.Stone, int>>();

      // 속성
      target.First = status.Brand;
      // 속성에 대한 이름(문자)
      string brand_name = PR.GetBrand(status.Brand);

      // 몇번째 속성인지에 따라 string으로 json에 get하기위한 index
      string index = string.Empty;
      // Only positions 0 to 2 have a row name, so the card is expected to carry at most three
      // statuses.
      switch(count++)
      {
      case 0:
        index = "first";
        break;
      case 1:
        index = "second";
        break;
      case 2:
        index = "third";
        break;
      }

      Dictionary<PR.Stone, int> data_stone = new Dictionary<PR.Stone, int>();
      // For a brand the card has, each stone size's value is its position row plus the default
      // row.
      data_stone[PR.GetStone(brand_name, "SMALL")] = exps[index]["SMALL"].ToObject<int>() + exps["default"]["SMALL"].ToObject<int>();
      data_stone[PR.GetStone(brand_name, "MEDIUM")] = exps[index]["MEDIUM"].ToObject<int>() + exps["default"]["MEDIUM"].ToObject<int>();
      data_stone[PR.GetStone(brand_name, "LARGE")] = exps[index]["LARGE"].ToObject<int>() + exps["default"]["LARGE"].ToObject<int>();

      // 스타일리쉬 속성일 경우, 추가해준다.
      if(status.Brand == PR.Brand.STAR)
      {
        // If STAR is one of the card's brands, the star row is added on top of the position row
        // and the default row.
        data_stone[PR.GetStone(brand_name, "SMALL")] += exps["star"]["SMALL"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "MEDIUM")] += exps["star"]["MEDIUM"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "LARGE")] += exps["star"]["LARGE"].ToObject<int>();
      }

      target.Second = data_stone;

      data.Add(target);
    }

    // 카드에 없는 나머지 속성에 대한 부분 추가!
    foreach(PR.Brand temp in brands)
    {
      // For a brand the card lacks, STAR uses only the star row and every other brand uses only
      // the default row; the rows are not summed here.
      string brand_name = PR.GetBrand(temp);

      Pair<PR.Brand, Dictionary<PR.Stone, int>> target = new Pair<PR.Brand, Dictionary<PR.Stone, int>>();

      // 속성
      target.First = temp;

      Dictionary<PR.Stone, int> data_stone = new Dictionary<PR.Stone, int>();

      if(temp == PR.Brand.STAR)
      {
        data_stone[PR.GetStone(brand_name, "SMALL")] = exps["star"]["SMALL"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "MEDIUM")] = exps["star"]["MEDIUM"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "LARGE")] = exps["star"]["LARGE"].ToObject<int>();
      }
      else
      {
        data_stone[PR.GetStone(brand_name, "SMALL")] = exps["default"]["SMALL"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "MEDIUM")] = exps["default"]["MEDIUM"].ToObject<int>();
        data_stone[PR.GetStone(brand_name, "LARGE")] = exps["default"]["LARGE"].ToObject<int>();
      }
      target.Second = data_stone;

      data.Add(target);
    }

    return data;
  }

  public Pair<int, Dictionary<PR.Stone, int>> GetEvolveCondition(PRCard card)
  {
    Pair<int, Dictionary<PR.Stone, int>> condition = null;

    // The evolve table is keyed by the numeric grade.
    int grade = (int)card.Grade;

    // 만렙찍어도 진화조건이 없을때는 null반환
    if(_cardStat["evolveCondition"][grade.ToString()] == null)
      return null;

    // When an entry exists, the result holds its coin cost and the stone counts for the card's own
    // brand, one per size.
    JObject cond = _cardStat["evolveCondition"][grade.ToString()].ToObject<JObject>();
    if(cond != null && cond.Type == JTokenType.Object)
    {
      condition = new Pair<int, Dictionary<PR.Stone, int>>();
      condition.First = cond["coin"].ToObject<int>();
      string brand = PR.GetBrand(card.Brand);
      Dictionary<PR.Stone, int> data_stone = new Dictionary<PR.Stone, int>();
      data_stone[PR.GetStone(brand, "SMALL")] = cond["stone"]["SMALL"].ToObject<int>();
      data_stone[PR.GetStone(brand, "MEDIUM")] = cond["stone"]["MEDIUM"].ToObject<int>();
      data_stone[PR.GetStone(brand, "LARGE")] = cond["stone"]["LARGE"].ToObject<int>();

      condition.Second = data_stone;
    }
    return condition;
  }

  /// <summary>
  /// Evolving requires all of the following: the card at max level, a pet equipped and at its own
  /// max level, an evolve entry for the grade, enough coins, and enough of every required stone.
  /// The null check on the pet comes before its use.
  /// </summary>
  public bool IsEvolveSatisfy(PRCard card)
  {
    // 카드와 펫의 경험치 조건
    if(card.GetMaxLevel() - card.Level != 0 ||
      card.EquipPet == null)
      return false;

    if(card.EquipPet.GetMaxLevel() - card.EquipPet.Level != 0)
      return false;

    // 재료조건
    Pair<int, Dictionary<PR.Stone, int>> condition = GetEvolveCondition(card);

    // 진화조건이 없으면 진화 불가
    if(condition == null)
      return false;

    // COIN 충족시켜 주는지?
    if(PRAccount.Instance.Coin < condition.First)
      return false;

    // PRISM STONE 충족시켜 주는지?
    foreach(KeyValuePair<PR.Stone, int> pair in condition.Second)
    {
      // Checks each stone size separately against the account's count; one shortfall fails the
      // whole check.
      if(PRAccount.Instance.GetPrismStone(pair.Key) < pair.Value)
        return false;
    }
    return true;
  }

  /// <summary>
  /// Sends the owned card keys to "cardtostone". On status 1, the response's newStone brand → size
  /// → count map becomes a list of stone/count pairs. On any other status, the handler gets an
  /// empty list.
  /// </summary>
  public void DisassembleCards(List<PRCard> cards, dHttpPost.ResponseHandler<List<Pair<PR.Stone, int>>> handler)
  {
    JArray array = new JArray();
    foreach(PRCard target in cards)
      array.Add(target.UserID);

    JObject param = new JObject();
    param["targetcarduidlist"] = array;

    // Only stones are parsed from the response; the local owned-card dictionary is not changed
    // here.
    MSHttpPost.Post(MS.URL("cardtostone"), param, (int status, JObject json) => {
      List<Pair<PR.Stone, int>> stone = new List<Pair<PR.Stone, int>>();

      if(status == 1)
      {
        foreach(KeyValuePair<string, JToken> brandToken in json["data"]["cardtostone"]["newStone"].ToObject<JObject>())
        {
          string brand = brandToken.Key;
          foreach(KeyValuePair<string, JToken> sizeToken in brandToken.Value.ToObject<JObject>())
          {
            string size = sizeToken.Key;
            int count = sizeToken.Value.ToObject<int>();
            PR.Stone s = PR.GetStone(brand, size);

            Pair < PR.Stone, int> p = new Pair<PR.Stone, int>();
            p.First = s;
            p.Second = count;
            stone.Add(p);
          }
        }
      }

      handler(status, json, stone);
    });
  }

  public void SellCards(List<PRCard> cards, dHttpPost.ResponseHandler<PRGift.Object> handler)
  {
    // An empty list returns without posting and without calling the handler.
    if(cards.Count == 0)
      return;

    JArray array = new JArray();
    foreach(PRCard target in cards)
      array.Add(target.UserID);

    JObject param = new JObject();
    param["targetcarduidlist"] = array;

    MSHttpPost.Post(MS.URL("cardsell"), param, (int status, JObject json) => {
      PRGift.Object gift = null;
      // On success the handler gets a gold gift for the coins reported; otherwise it gets null.
      if(status == 1)
        gift = new PRGift.Object(PRGift.Type.GOLD, json["data"]["cardsell"]["coin"].ToObject<int>());

      handler(status, json, gift);
    });
  }

  public void SellPets(List<PRPet> pets, dHttpPost.ResponseHandler<PRGift.Object> handler)
  {
    // An empty list returns without posting and without calling the handler, as in SellCards.
    if(pets.Count == 0)
      return;

    JArray array = new JArray();
    foreach(PRPet pet in pets)
      array.Add(pet.UserID);

    JObject param = new JObject();
    param["targetpetuidlist"] = array;

    MSHttpPost.Post(MS.URL("petsell"), param, (int status, JObject json) => {
      PRGift.Object gift = null;
      if(status == 1)
        gift = new PRGift.Object(PRGift.Type.GOLD, json["data"]["petsell"]["coin"].ToObject<int>());

      handler(status, json, gift);
    });
  }

  // 선택된 유닛의 해당 위치에 카드를 강제로 셋한다!
  public void ReplaceCardInUnit(PRCard card, Unit selectUnit, int card_position)
  {
    // Units are matched by UID rather than by reference. The replaced unit is marked Modified so
    // that SetUnit will send it. card_position must be 0 to 2.
    foreach(Unit temp in _unit)
    {
      if(temp.UID == selectUnit.UID)
      {
        temp.Deck[card_position] = card;
        temp.Modified = true;
      }
    }
  }

  /// <summary>
  /// Sends only the units marked Modified, each keyed by its array position, with empty slots sent
  /// as JSON null. Every unit's flag is cleared before the request goes out, whatever the result.
  /// If nothing changed, the handler gets -1000 at once and no request is made.
  /// </summary>
  public void SetUnit( dHttpPost.ResponseHandler handler)
  {
    JObject temp_json = new JObject();

    bool sendable = false;
    int index = 0;
    foreach(Unit unit in _unit)
    {
      if( unit.Modified == true)
      {
        sendable = true;
        JObject child_json = new JObject();

        // 카드 위치조정. null이면 다시 null로 설정 및 서버에 알림.
        if(unit.Deck[0] != null)
          child_json.Add("1ST", unit.Deck[0].UserID);
        else
          child_json.Add("1ST", null);
        if(unit.Deck[1] != null)
          child_json.Add("2ND", unit.Deck[1].UserID);
        else
          child_json.Add("2ND", null);
        if(unit.Deck[2] != null)
          child_json.Add("3RD", unit.Deck[2].UserID);
        else
          child_json.Add("3RD", null);

        // The array position, not the unit's UID, picks the key.
        switch(index)
        {
        case 0:
          temp_json.Add("1ST", child_json);
          break;
        case 1:
          temp_json.Add("2ND", child_json);
          break;
        case 2:
          temp_json.Add("3RD", child_json);
          break;
        }
      }
      index ++;

      unit.Modified = false;
    }

    if(sendable == false)
    {
      handler(-1000, null);
      return;
    }

    JObject json = new JObject();
    json["unitlist"] = temp_json;

    MSHttpPost.Post(MS.URL("setunit"), json, (int status, JObject json2) => {
      handler(status, json2);
    });
  }

  // 유닛판에 있는 메인 유닛으로 지정된 것을 변경한다.
  public void SetMainUnit(int unit_index, dHttpPost.ResponseHandler  handler)
  {
    // Indexes outside 0 to 2 send an empty unit id. The local main flag changes only when a later
    // SetValue "init" block rebuilds the units.
    string unit = string.Empty;

    if(unit_index == 0) unit = "1ST";
    else if(unit_index == 1) unit = "2ND";
    else if(unit_index == 2)unit = "3RD";

    JObject json = new JObject();
    json["unitid"] = unit;

    MSHttpPost.Post(MS.URL("setmainunit"), json, handler);
  }

// 유닛 이름 설정하기
  public void SetUnitName(int unit_index, string changeName, dHttpPost.ResponseHandler handler)
  {
    // Only the request is sent; the local Unit.Name changes only on a later rebuild.
    string unit = string.Empty;

    if(unit_index == 0) unit = "1ST";
    else if(unit_index == 1) unit = "2ND";
    else if(unit_index == 2)unit = "3RD";

    JObject json = new JObject();
    json["unitid"] = unit;
    json["unitname"] = changeName;

    MSHttpPost.Post(MS.URL("setunitname"), json, (int status, JObject json2) => {
      handler(status, json2);
    });
  }

  public void EquipPet(string cardUid, string petUid, dHttpPost.ResponseHandler handler)
  {
    JObject json = new JObject();
    string url;
    // When TutorialStep is -1, the real endpoint is called with both keys. Any other value posts
    // step 8 to the tutorial endpoint and sends no ids.
    if(PRAccount.Instance.TutorialStep == -1)
    {
      json["targetcarduid"] = cardUid;
      json["targetpetuid"] = petUid;
      url = MS.URL("petequip");
    }
    else
    {
      json["step"] = 8;
      url = MS.URL("tutorial");
    }

    MSHttpPost.Post(url, json, (int status, JObject json2) => {
      handler(status, json2);
    });
  }

  public void DecoCard(Dictionary<PR.Stone, int> stone, string cardUid, dHttpPost.ResponseHandler<PRCard> handler)
  {
    // Groups stone counts into a nested object: the first part of PR.GetStone's pair is the outer
    // key and the second part is the inner key. Zero counts are still sent when some other count
    // is positive. If every count is zero or less, the method returns without calling the handler.
    bool anyDeco = false;

    JObject stone_json = new JObject();
    foreach(KeyValuePair<PR.Stone, int> temp in stone)
    {
      if(temp.Value > 0)
        anyDeco = true;

      Pair<string, string> name = PR.GetStone(temp.Key);
      JObject latest = null;

      // The inner object is read back, given one more key, and stored again, so stones that share
      // an outer key end up in one object.
      if(stone_json[name.First] == null)
        latest = new JObject();
      else
        latest = stone_json[name.First].ToObject<JObject>();

      latest.Add(name.Second, temp.Value);
      stone_json[name.First] = latest;
    }

    // 증가한 CARD 경험치가 없으면 리턴
    if(anyDeco == false)
      return;

    // Copies the card before the request so the handler can compare against its state before the
    // upgrade. cardUid must be an owned key.
    PRCard _prevCard = GetMyCard(cardUid).Clone() as PRCard;

    JObject json = new JObject();

    string url = MS.URL("carddeco");

    if(PRAccount.Instance.TutorialStep == -1)
    {
      json["sourcestonelist"] = stone_json;
      json["targetcarduid"] = cardUid;
    }
    else
    {
      json["step"] = 5;
      url = MS.URL("tutorial");
    }

    MSHttpPost.Post(url, json, (int status, JObject json2) =>
    {
      handler(status, json2, _prevCard);
    });
  }

  public void DecoPet(string petUid, dHttpPost.ResponseHandler handler)
  {
    JObject json = new JObject();

    string url;
    // Same split as EquipPet: the real endpoint with the pet key, or tutorial step 9.
    if(PRAccount.Instance.TutorialStep == -1)
    {
      json["targetpetuid"] = petUid;
      url = MS.URL("petdeco");
    }
    else
    {
      json["step"] = 9;
      url = MS.URL("tutorial");
    }

    MSHttpPost.Post(url, json, (int status, JObject json2) => {
      handler(status, json2);
    });
  }

  public void EvolveCard(PRCard card, dHttpPost.ResponseHandler<PRCard> handler)
  {
    JObject json = new JObject();
    string url;
    // Same split, using tutorial step 10.
    if(PRAccount.Instance.TutorialStep == -1)
    {
      json["targetcarduid"] = card.UserID;
      url = MS.URL("cardevolve");
    }
    else
    {
      json["step"] = 10;
      url = MS.URL("tutorial");
    }

    MSHttpPost.Post(url, json, (int status, JObject json2) => {
      PRCard evolved_card = null;
      if(status == 1)
      {
        // 카드 생성
        IEnumerator iter = json2["data"]["newCards"]["added"].Value<JObject>().Properties().GetEnumerator();
        // Takes the first key under newCards.added and resolves it through GetMyCard. The handler
        // gets the card only if that key is already registered, through SetValue, by the time the
        // callback runs; otherwise it gets null.
        iter.MoveNext();

        JProperty tmp_prope = (JProperty) iter.Current;

        evolved_card = GetMyCard(tmp_prope.Name);
      }

      handler(status, json2, evolved_card);
    });
  }

  // 사용자의 도감(컬렉션)을 반환
  public void GetCollection(dHttpPost.ResponseHandler <Dictionary<string, List<PRCard>>> handler)
  {
    // Groups every template card by its character value as a string, whatever the request status.
    // On status 1, it then sets IsCollect on each card whose UID appears in the collection array
    // under the matching key. This code only sets IsCollect to true and never clears it.
    MSHttpPost.Post(MS.URL("getcollection"), null, (int status, JObject json) => {
      Dictionary<string, List<PRCard>> result = new Dictionary<string, List<PRCard>>();
      foreach(DictionaryEntry tmp in _constCards)
      {
        PRCard card = (PRCard)tmp.Value;
        List<PRCard> list = null;

        // Each list is fetched or created and then stored back, so every character key ends up
        // with all of its templates.
        if(result.ContainsKey(card.Character.Value.ToString()) == false)
          list = new List<PRCard>();
        else
          list = result[card.Character.Value.ToString()];

        list.Add((PRCard) tmp.Value);

        result[card.Character.Value.ToString()] = list;
      }

      // 컬렉에 등록된 카드인지 판단하여 플래깅해준다!
      if(status == 1)
      {
        JToken collection;
        if(json["data"]["getcollection"].Value<JObject>().TryGetValue("collection", out collection)
           && collection.Type == JTokenType.Object)
        {
          IEnumerator iter = collection.Value<JObject>().Properties().GetEnumerator();
          while(iter.MoveNext())
          {
            JProperty p = (JProperty)iter.Current;

            foreach(KeyValuePair<string, List<PRCard>> pair in result)
            {
              if(p.Name != pair.Key) // p.Name (string) == cardid
                continue;

              foreach(PRCard card in pair.Value)
              {
                foreach(JToken carduid in p.Value.Value<JArray>())
                {
                  // 현재존재하는 CARD 인스턴스의 ID와 같으면 등록된거다. --;
                  if(carduid.ToObject<string>() == card.UID)
                  {
                    card.IsCollect = true;
                    break;
                  }
                }
              }
            }
          }
        }
      }

      handler(status, json, result);
    });
  }

  /// <summary>
  /// Integer tokens become their decimal string and string tokens are used as they are; any other
  /// token type gives an empty string.
  /// </summary>
  private string getUniqueId(JToken token)
  {
    string ret = string.Empty;

    if(token.Type == JTokenType.Integer)
      ret = token.ToObject<int>().ToString();
    else if(token.Type == JTokenType.String)
      ret = token.ToObject<string>();

    return ret;
  }

  // 덱 구입
  public void BuyDeck(string url, dHttpPost.ResponseHandler handler)
  {
    // Posts only the account's user id to the URL the caller supplies, and passes the status and
    // response straight to the handler.
    JObject param = new JObject();
    param["userid"] = PRAccount.Instance.UserID;

    MSHttpPost.Post(url, param, (int after, JObject response) =>
    {
      handler(after, response);
    });
  }
}
