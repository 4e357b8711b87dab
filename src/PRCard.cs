/*
 * Models a player's card: fixed data such as image tags, character and skill comes from
 * Init(JObject), and per-player values such as stats, intimacy, equipped pet and evolve flag come
 * from SetValue. Init(MSCard) copies only the fixed part from another card, and Clone calls it
 * before copying the player values itself. Most level, price and evolve queries are forwarded to
 * PRDeck.Instance with this card as argument. Status interpolates between the starting stats and
 * the last stats by level, and the merged variants add the matching stat values of a pet. The
 * image and thumbnail prefabs are loaded once into static fields and instantiated per call.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class PRCard : MSCard
{
    /// <summary>
    /// Starts empty, and GetStatusByLevel merges pet stats only when it is not empty; SetValue
    /// reads equipped_petuid then pet_id, so pet_id wins when both are strings.
    /// </summary>
    private string _petUid = string.Empty;

    private int _intimacy;
    
	private PR.Character _character;

    private string _background = string.Empty;
    private string _nametag = string.Empty;
    private string _pettag = string.Empty;

    private bool _isTenchou;

	/// <summary>
	/// Filled by SetValue in 1ST, 2ND, 3RD order; Clone reads indexes 0 to 2, so it needs at least
	/// three entries.
	/// </summary>
	private List<PR.Status> _stat = new List<PR.Status>();
    /// <summary>
    /// Values from last_attribute in JSON property order, matched to _stat by index; when empty,
    /// Status returns the unscaled _stat.
    /// </summary>
    private List<int> _last_stat = new List<int>();
	private PRDeck.Skill _skill;

    private bool _isEvolve;

	public PR.Grade Grade
	{
		get { return _constData != null ? PR.GetGrade(_constData.Grade) : PR.Grade.NORMAL; }
	}

	public PR.Character Character
	{
		get { return _character; }
	}

	public PR.Brand Brand
	{
        get { return _character.Brand; }
    }

    public string NameURL
    {
        get { return _nametag; }
    }

    public string BackgroundURL
    {
        get { return _background; }
    }

    public string PetURL
    {
        get { return _pettag; }
    }

	public PRDeck.Skill Skill
	{
        get { return _skill; }
        set { _skill = value; }
    }

    public int Intimacy
    {
        get { return _intimacy; }
    }

    public List<PR.Status> Status
	{
        get
        {
            // With no last stats this returns the live _stat list itself; otherwise a new list
            // scaled to the current Level, without any pet bonus.
            return _last_stat.Count == 0 ? _stat : GetStatusByLevel(false, this.Level);
        }
	}

    public bool IsEvolve
    {
        get { return _isEvolve; }
    }

    /// <summary>
    /// 最高レベルを取得
    /// </summary>
    /// <returns>最高レベル</returns>
    public int GetMaxLevel()
    {
        return PRDeck.Instance.GetMaxLevel(this);
    }

    /// <summary>
    /// 最大親密度を取得
    /// </summary>
    /// <returns>最大親密度</returns>
    public int GetMaxIntimacy()
    {
        return PRDeck.Instance.GetMaxIntimacy(this);
    }

    /// <summary>
    /// 現在の経験値から現在のレベルと指定レベルへの足りない経験値を取得
    /// </summary>
    /// <returns>key = 現在のレベル, value.Key = value.Valueに足りないexp, value.Value = value.Keyレベルで必要なexp</returns>
    public Pair<int, int> GetLevelByExtremeValue()
    {
        return PRDeck.Instance.GetLevelByExtremeValue(this);
    }

    /// <summary>
    /// 引数の経験値から現在のレベルと指定レベルへの足りない経験値を取得
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>key = 到達カードのレベル, value = 次のレベルまで必要な経験値</returns>
    public Pair<int, int> GetLevelByExp(int level)
    {
        // Forwards only the int argument to the deck overload that takes no card, so the result
        // does not depend on this card's state.
        return PRDeck.Instance.GetLevelByExtremeValue(level);
    }

    /// <summary>
    /// 経験値追加による増加レベル
    /// </summary>
    /// <param name="addExp">経験値</param>
    /// <returns>key = 到達カードのレベル, value = %値</returns>
    public Pair<int, float> GetLevelByExtremeValue(int addExp)
    {
        return PRDeck.Instance.GetLevelByExtremeValue(this, addExp);
    }

    /// <summary>
    /// 売ったときの値段
    /// </summary>
    /// <returns>半額で売った金額</returns>
    public int GetSellingPrice()
    {
        return PRDeck.Instance.GetSellingPrice(this);
    }

    /// <summary>
    /// デコる料金を取得
    /// </summary>
    /// <returns>料金</returns>
    public int GetDecoCost()
    {
        return PRDeck.Instance.GetDecoCost(this);
    }

    /// <summary>
    /// 加算する属性値を取得
    /// </summary>
    /// <returns>List[key=属性, value=（属性id, Dictionary[key=石, value=個数](石の種類, 個数)）]</returns>
    public List<Pair<PR.Brand, Dictionary<PR.Stone, int>>> GetStoneExp()
    {
        return PRDeck.Instance.GetStoneExp(this);
    }

    /// <summary>
    /// 進化条件を取得
    /// </summary>
    /// <returns>進化後のid, 進化に必要な石, 個数</returns>
    public Pair<int, Dictionary<PR.Stone, int>> GetEvolveCondition()
    {
        return PRDeck.Instance.GetEvolveCondition(this);
    }

    /// <summary>
    /// 進化条件を満たしているか
    /// </summary>
    /// <returns>進化条件の充足</returns>
    public bool IsEvolveSatisfy()
    {
        return PRDeck.Instance.IsEvolveSatisfy(this);
    }

	public PRPet EquipPet
	{
		get
		{
			// Looks among the player's pets first and falls back to the constant pet data with the
			// same uid; whatever the fallback returns is passed through.
			PRPet pet = PRDeck.Instance.GetMyPet(_petUid);
			if(pet == null)
			{
				pet = PRDeck.Instance.GetConstPet(_petUid);
			}
            return pet;
		}
	}

    public bool IsTenchou()
    {
        return _isTenchou;
    }

    public void SetTenchou(bool isTenchou)
    {
        _isTenchou = isTenchou;
    }

	public override void Init(JObject json)
	{
		// Base fields are set first; a missing img object makes the chained indexers throw a
		// NullReferenceException.
		base.Init(json);

        _background = json["img"]["bg"].ToObject<string>();
        _nametag = json["img"]["nametag"].ToObject<string>();
        _pettag = json["img"]["pettag"].Value<string>();

        int charType = json["charactertype"].Value<int>();
        _character = new PR.Character(charType);

		// The skill is built with this card as its argument and then initialised from the numeric
		// skill id converted to a string.
		_skill = new PRDeck.Skill(this);
		_skill.Init( json["skill"].Value<int>().ToString() );
	}

	public override void Init(MSCard card)
	{
		base.Init(card);

		PRCard prCard = card as PRCard;
		// Only a PRCard source copies character, skill and image tags; intimacy, pet uid and last
		// stats are never copied here, which Clone handles itself.
		if(prCard != null)
		{
			// A fresh list, so three stats appended later by Clone do not land in the source's
			// list.
			_stat = new List<PR.Status>();
			_character = prCard._character;
			_skill = prCard._skill;
            _background = prCard._background;
            _nametag = prCard._nametag;
            _pettag = prCard._pettag;
		}
	}

	public override void SetValue(JObject json)
	{
		base.SetValue(json);
        
        _stat.Clear();

        JToken attribute;
        // Falls back to att_score when attribute is absent; if neither exists, attribute is null
        // and the next loop throws.
        if(!json.TryGetValue("attribute", out attribute))
            json.TryGetValue("att_score", out attribute);


        // Each rank object contributes only its first property because of the break, e.g.
        // {"1ST":{"n":120}} adds Brand PR.GetBrand("n") with Value 120; an empty rank object adds
        // nothing and shifts later indexes.
        foreach (JProperty prop in attribute["1ST"].Value<JObject>().Properties())
        {
            _stat.Add(new PR.Status() { Brand = PR.GetBrand(prop.Name), Value = prop.Value.Value<int>() });
            break;
        }

        foreach (JProperty prop in attribute["2ND"].ToObject<JObject>().Properties())
        {
            _stat.Add(new PR.Status() { Brand = PR.GetBrand(prop.Name), Value = prop.Value.Value<int>() });
            break;
        }

        foreach (JProperty prop in attribute["3RD"].ToObject<JObject>().Properties())
        {
            _stat.Add(new PR.Status() { Brand = PR.GetBrand(prop.Name), Value = prop.Value.Value<int>() });
            break;
        }

        _last_stat.Clear();

        JToken status;
        if (json.TryGetValue("last_attribute", out status))
        {
            foreach(var item in status.Value<JObject>())
            {
                _last_stat.Add(item.Value.Value<int>());
            }
        }

        // Intimacy changes only when card_stat is present; otherwise the previous value stays.
        if (json.TryGetValue("card_stat", out status))
		{
			_intimacy = status["intimacy"].Value<int>();
		}

        if (json.TryGetValue("equipped_petuid", out status) && status.Type == JTokenType.String)
        {
            _petUid = status.Value<string>();
        }

        // Non-string values such as JSON null leave the previous uid unchanged.
        if (json.TryGetValue("pet_id", out status) && status.Type == JTokenType.String)
		{
			_petUid = status.Value<string>();
		}

        // Here _constData is read without a null check, unlike the Grade property; an odd grade
        // sets the flag, and this method never clears it.
        if(_constData.Grade % 2 != 0)
        {
            _isEvolve = true;
        }
	}

	public override object Clone()
	{
		PRCard prCard = new PRCard();

		// Init(this) copies the fixed data and resets _stat; the player values are copied after
		// it.
		prCard.Init(this);
		prCard._userid = _userid;

		prCard._exp = _exp;
		prCard._level = _level;
		prCard._isEvolve = _isEvolve;
		
        // New Status entries are built from the source values; fewer than three source stats throw
        // ArgumentOutOfRangeException.
        prCard._stat.Add(new PR.Status() { Brand = _stat[0].Brand, Value = _stat[0].Value });
        prCard._stat.Add(new PR.Status() { Brand = _stat[1].Brand, Value = _stat[1].Value });
        prCard._stat.Add(new PR.Status() { Brand = _stat[2].Brand, Value = _stat[2].Value });

        foreach(int val in _last_stat)
        {
            prCard._last_stat.Add(val);
        }

        prCard._intimacy = _intimacy;
		prCard._petUid = _petUid;
		
		return prCard;
	}

	/// <summary>
	/// Shared by every card; a failed load leaves it null, so the next call tries again.
	/// </summary>
	private static GameObject _cardImage = null;
	public GameObject GetImage(bool disableFrame = false)
	{
        if (_cardImage == null)
        {
            _cardImage = Resources.Load("Card/PRCardImage") as GameObject;
        }

        // Every call creates a new object bound to this card; the caller keeps it.
        GameObject obj = GameObject.Instantiate(_cardImage, Vector3.zero, Quaternion.identity) as GameObject;

        PRCardImage img = obj.GetComponent<PRCardImage>();
        img.SetCard(this);
        img.DisableFrame(disableFrame);

        return obj;
	}

	private static GameObject _cardThumbnail;
	public GameObject GetThumbnail()
	{
		if(_cardThumbnail == null)
		{
			_cardThumbnail = Resources.Load("Card/PRCardThumbnail") as GameObject;
		}

		GameObject obj = GameObject.Instantiate(_cardThumbnail, Vector3.zero, Quaternion.identity) as GameObject;

        PRCardThumbnail thumb = obj.GetComponent<PRCardThumbnail>();
        thumb.SetCard(this);

		return obj;
	}

	/// <summary>
	/// カードサムネを取得, 親にサイズに合わせてくれるバージョン
	/// </summary>
	/// <returns>The thumbnail.</returns>
	/// <param name="parent">Parent.</param>
	public GameObject GetThumbnail(GameObject parent)
	{
		GameObject obj = GetThumbnail();
		// With worldPositionStays false the thumbnail keeps its local values and is placed
		// relative to the parent.
		obj.transform.SetParent(parent.transform, false);
        
		RectTransform parentRect = parent.GetComponent<RectTransform>();
		RectTransform rt = obj.GetComponent<RectTransform>();

		if(parentRect != null)
		{
			var objRect = rt.rect;
			var tmpRect = parentRect.rect;

			// Scales uniformly by the smaller ratio so the thumbnail fits inside the parent:
			// parent 200x100 and thumbnail 100x100 give ratios 2 and 1, so scale 1. Without a
			// parent RectTransform the scale is left as is.
			float scaleValW = tmpRect.width/objRect.width;
			float scaleValH = tmpRect.height/objRect.height;
			float scaleVal = scaleValW < scaleValH ? scaleValW : scaleValH;
			rt.localScale = new Vector2(scaleVal, scaleVal);
		}

		return obj;
	}

    /// <summary>
    /// 自身の属性の基礎パラメータを取得する
    /// </summary>
    /// <returns></returns>
    public PR.Status GetMainStatus()
    {
        return GetBrandStatus(this.Brand);
    }

	/// <summary>
	/// 指定属性のパラメータを取得する
	/// </summary>
	/// <returns>The main status.</returns>
	/// <param name="brand">Brand.</param>
	public PR.Status GetBrandStatus(PR.Brand brand)
	{
        // A brand absent from the merged list yields Brand COOL with Value 0.
        PR.Status status = new PR.Status();
        status.Brand = PR.Brand.COOL;
        status.Value = 0;

		// Uses the stats with the owned equipped pet added, and the first entry of the requested
		// brand wins.
		foreach (PR.Status item in GetMergedStatus())
		{
			if(item.Brand == brand)
            {
                status.Brand = item.Brand;
                status.Value = item.Value;
				break;
			}
		}
        return status;
    }

    /// <summary>
    /// spec表示のパラメタ
    /// </summary>
    /// <returns>The merged status.</returns>
    public List<PR.Status> GetMergedStatus()
    {
        // Only the player's own pets are searched here, with no fallback to constant pet data as
        // in EquipPet.
        return GetMergedStatus(PRDeck.Instance.GetMyPet(_petUid));
    }

    public List<PR.Status> GetMergedStatus(PRPet pet)
    {
        // Every pet stat of the same brand is added to each card stat, e.g. card 100 with pet
        // values 20 and 5 of that brand gives 125; with no pet the Status list is returned as it
        // is.
        if (pet != null)
        {
            List<PR.Status> list = new List<PR.Status>();
            foreach (var item in this.Status)
            {
                PR.Status tmp = item;
                foreach (var petStatus in pet.Status)
                {
                    if (petStatus.Brand == item.Brand)
                    {
                        tmp.Value += petStatus.Value;
                    }
                }
                list.Add(tmp);
            }
            return list;
        }
        else
        {
            return this.Status;
        }
    }

    /// <summary>
    /// Same merge as the overload above, but over a caller-supplied list; GetStatusByLevel uses it
    /// for totals.
    /// </summary>
    public List<PR.Status> GetMergedStatus(List<PR.Status> status, PRPet pet)
    {
        if (pet != null)
        {
            List<PR.Status> list = new List<PR.Status>();
            foreach (var item in status)
            {
                PR.Status tmp = item;
                foreach (var petStatus in pet.Status)
                {
                    if (petStatus.Brand == item.Brand)
                    {
                        tmp.Value += petStatus.Value;
                    }
                }
                list.Add(tmp);
            }
            return list;
        }
        else
        {
            return status;
        }
    }

    public List<PR.Status> GetStatusByLevel(bool isTotal, int level)
    {
        List<PR.Status> stats = new List<PR.Status>();
        for (int i = 0; i < _stat.Count; ++i)
        {
            PR.Status stat = _stat[i];
            int last_stat = 0;
            if (_last_stat.Count > i)
            {
                last_stat = _last_stat[i];
            }

            // The gain is scaled by level before flooring, so the max level reaches the last
            // value: base 100, last 250, max level 50 yields 250 at level 50. A max level of 1
            // yields the last value directly.
            int maxLevel = GetMaxLevel();
            int val = maxLevel <= 1 ? last_stat : stat.Value + Mathf.FloorToInt((float)(last_stat - stat.Value) * (level - 1) / (maxLevel - 1));

            stats.Add(new PR.Status() { Brand = stat.Brand, Value = val });
        }

        // The pet bonus is added only for totals with a pet uid set; if the uid matches no owned
        // pet, the unmerged list comes back through the null branch.
        if (isTotal && _petUid != string.Empty)
        {
            return GetMergedStatus(stats, PRDeck.Instance.GetMyPet(_petUid));
        }

        return stats;
    }

    /// <summary>
	/// カードを含んでいることを確認する
	/// </summary>
	/// <returns>The card.</returns>
	public bool IsContainUnit()
	{
		// Compares UserID with every non-null card in every unit deck; break leaves only the inner
		// loop, but the flag stays true.
		bool flag = false;

		foreach (PRDeck.Unit item in PRDeck.Instance.Units)
		{
			foreach (PRCard deck_item in item.Deck)
			{
                if (deck_item == null)
                    continue;

				if(deck_item.UserID == UserID)
				{
					flag = true;
					break;
				}
			}
		}

		return flag;
	}

    public int GetSortValue(PR.SORT_TYPE type)
    {
        // Sort types other than the three handled return 0.
        int ret = 0;

        switch (type)
        {
            case PR.SORT_TYPE.ATTRIBUTE:
                ret = (int)Brand;
                break;
            case PR.SORT_TYPE.GRADE:
                ret =(int)Grade;
                break;
            case PR.SORT_TYPE.LEVEL:
                ret = Level;
                break;
        }

        return ret;
    }
}
