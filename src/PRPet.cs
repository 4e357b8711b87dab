/*
 * Models a pet: Init(JObject) fills fixed data such as id, name, mapped grade, image URLs and
 * character, and SetValue fills player data such as owner, level, three brand stats and the uid of
 * the equipped card. Init(PRPet) and Clone copy a pet in the same two stages. PRCard adds these
 * stats to its own by brand, and equip checks and prices are forwarded to PRDeck.Instance.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class PRPet : System.ICloneable
{
	/// <summary>
	/// Set only when SetValue finds a string equipped_carduid; EquippedCard resolves it through the
	/// player's cards.
	/// </summary>
	private string _cardUid;
	private string _userid;
	private PR.Character _character;
	/// <summary>
	/// The raw grade from JSON; _constData.Grade holds the mapped value that Grade reads.
	/// </summary>
	private int _grade;

    private List<PR.Status> _stat = new List<PR.Status>();

    public List<PR.Status> Status
    {
        get { return _stat; }
    }

    /// <summary>
    /// The placeholder strings in the getters below are returned only when this is null.
    /// </summary>
    private MSConstant _constData = new MSConstant();
	private int _level = 1;

    public string Name
    {
        get { return _constData != null ? _constData.Name : "NO_CONST_NAME"; }
    }

    public string UID
    {
        get { return _constData != null ? _constData.UID : "NO_CONST_UID"; }
    }

    public string UserID
    {
        get { return _userid; }
    }

    public string ThumbURL
    {
        get { return _constData != null ? _constData.ThumbURL : "NO_THUMB_URL"; }
    }

    public string ImageURL
    {
        get { return _constData != null ? _constData.ImageURL : "NO_IMAGE_URL"; }
    }

    public int Level
    {
        get { return _level; }
    }

	public PR.Character Character
	{
		get { return _character; }
	}

	public PR.Grade Grade
	{
        get { return _constData != null ? PR.GetGrade(_constData.Grade) : PR.Grade.NORMAL; }
    }
	public int GradeInt
	{
		get { return _grade; }
	}

	public PR.Brand Brand
	{
        get { return _character.Brand; }
    }

    public string Descript
    {
        get { return _constData != null ? _constData.Descript : "NO_CONST_DESCRIPT"; }
    }

	public PRCard EquippedCard
	{
		get
		{
			return PRDeck.Instance.GetMyCard(_cardUid);
		}
	}

    public bool IsCardEquipable(PRCard card)
    {
        return PRDeck.Instance.IsCardEquipable(this, card);
    }

    /// <summary>
    /// An already equipped pet returns false; otherwise true as soon as any owned card accepts it,
    /// and false when the player has no cards.
    /// </summary>
    public bool IsPetEquipable()
    {
        bool equipable = false;

        if (EquippedCard != null)
        {
            return equipable;
        }
        else
        {
            foreach (PRCard item in PRDeck.Instance.GetMyCards())
            {
                equipable = IsCardEquipable(item);
                if (equipable)
                {
                    break;
                }
            }
        }
        return equipable;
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
    /// デコる料金を取得
    /// </summary>
    /// <returns>料金</returns>
    public int GetDecoCost()
    {
        return PRDeck.Instance.GetDecoCost(this);
    }

    /// <summary>
    /// 売ったときの値段
    /// </summary>
    /// <returns>半額で売った金額</returns>
    public int GetSellingPrice()
    {
        return PRDeck.Instance.GetSellingPrice(this);
    }

	public void Init(JObject json)
	{
		_constData.UID      = json["petid"].ToObject<string>();
		_constData.Name     = json["name"].ToObject<string>();
        _constData.JSON = json;

		_grade              = json["grade"].ToObject<int>();
		// Raw grades map 1 to 1, 2 to 2, 3 to 4 and 4 to 6; any other value leaves
		// _constData.Grade as it was.
		switch(_grade)
		{
		case 1:_constData.Grade = 1; break;
		case 2:_constData.Grade = 2; break;
		case 3:_constData.Grade = 4; break;
		case 4:_constData.Grade = 6; break;
		}
		
		_constData.ImageURL = json["img"]["big"].ToObject<string>();
		_constData.ThumbURL = json["img"]["small"].ToObject<string>();

		int petType = json["pettype"].Value<int>();
		_character = new PR.Character(petType);
	}

	public void Init(PRPet pet)
	{
		// Copies fixed data only; stats start empty and level, owner and card uid are left for
		// Clone or SetValue.
		_constData          = pet._constData;
        _stat = new List<PR.Status>();
		_character          = pet._character;
		_grade              = pet._grade;
	}

	public void SetValue(JObject json)
	{
		// Needs userid, pet_stat.level, the three attribute ranks and an equipped_carduid key;
		// without that last key the Type check throws.
		_userid             = json["userid"].ToObject<string>();
		_level              = json["pet_stat"]["level"].ToObject<int>();

        _stat.Clear();
        // As on cards, only the first property of each rank object is kept.
        foreach (JProperty prop in json["attribute"]["1ST"].ToObject<JObject>().Properties())
        {
            _stat.Add(new PR.Status { Brand = PR.GetBrand(prop.Name), Value = prop.Value.ToObject<int>() });
            break;
        }
        foreach (JProperty prop in json["attribute"]["2ND"].ToObject<JObject>().Properties())
        {
            _stat.Add(new PR.Status { Brand = PR.GetBrand(prop.Name), Value = prop.Value.ToObject<int>() });
            break;
        }
        foreach (JProperty prop in json["attribute"]["3RD"].ToObject<JObject>().Properties())
        {
            _stat.Add(new PR.Status { Brand = PR.GetBrand(prop.Name), Value = prop.Value.ToObject<int>() });
            break;
        }

		// A non-string value such as JSON null keeps the previous card uid.
		if( json["equipped_carduid"].Type == JTokenType.String)
			_cardUid = json["equipped_carduid"].ToObject<string>();
	}

	public GameObject GetImage()
	{
		// A new scene object is created on each call; if the texture is not found, it comes back
		// with an empty Image.
		GameObject go = new GameObject();
		go.AddComponent<UnityEngine.UI.Image>();

		Texture2D tex = dAssetBundle.FindAsset<Texture2D>("Pets/", _constData.ImageURL);

		if(tex != null)
		{
			// The sprite covers the whole texture with a centred pivot, and SetNativeSize sizes
			// the Image to it.
			go.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			go.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
		}

		return go;
	}

	/// <summary>
	/// Shared by all pets and loaded on first use; a failed load is retried on the next call.
	/// </summary>
	private static GameObject _petThumbnail = null;
	public GameObject GetThumbnail()
	{
		if(_petThumbnail == null)
		{
			_petThumbnail = Resources.Load("Card/PRPetThumbnail") as GameObject;
		}

		GameObject obj = GameObject.Instantiate(_petThumbnail, Vector3.zero, Quaternion.identity) as GameObject;

        PRPetThumbnail thumb = obj.GetComponent<PRPetThumbnail>();
        thumb.SetPet(this);

		return obj;
	}

    public virtual object Clone()
	{
		PRPet pet = new PRPet();
		pet.Init(this);

		pet._userid = _userid;

		pet._level = _level;
		pet._grade = _grade;
		
        // Needs at least three stats in the source, or indexing throws.
        pet._stat.Add(new PR.Status() { Brand = _stat[0].Brand, Value = _stat[0].Value });
        pet._stat.Add(new PR.Status() { Brand = _stat[1].Brand, Value = _stat[1].Value });
        pet._stat.Add(new PR.Status() { Brand = _stat[2].Brand, Value = _stat[2].Value });

		pet._cardUid = _cardUid;

		return pet;
	}

    public int GetSortValue(PR.SORT_TYPE type)
    {
        int ret = 0;

        // Sort types other than the three handled return 0.
        switch (type)
        {
            case PR.SORT_TYPE.ATTRIBUTE:
                ret = (int)Brand;
                break;
            case PR.SORT_TYPE.GRADE:
                ret = (int)Grade;
                break;
            case PR.SORT_TYPE.LEVEL:
                ret = _level;
                break;
        }

        return ret;
    }

}
