using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
/// <summary>
/// server에 저장되어 있는 single card
/// </summary>
public class MSCard : System.ICloneable 
{
	
	//	원본, 고정 정보
	protected MSConstant	_constData = new MSConstant();

	//	유저 정보
	protected int			_count;
    protected string		_userid;
	protected int			_exp;
	protected int			_level = 1;
	protected bool			_isHidden;
	protected bool			_isLock;
	
	
	
	
	public MSCard()
	{	
	}

	//기본 정보
	//cards
	public virtual void Init( JObject json )
	{
		// Throws if cardid, character, grade or the img big/small entries are missing.
		_constData.UID = json["cardid"].ToObject<string>();
		_constData.Name = json["character"].ToObject<string>();
		_constData.Grade = json["grade"].ToObject<int>();
		_constData.Descript = string.Empty;
		_constData.ImageURL = json["img"]["big"].ToObject<string>();
		_constData.ThumbURL = json["img"]["small"].ToObject<string>();
			
		_constData.JSON = json; //서버에서 가져온 json 값을 그대로 저장

		// Writes to the shared constant object, so every card sharing it is reset.
		IsCollect = false;			//isCollect	
	}

	
	/// <summary>
	/// 카피하기
	/// </summary>
	/// <param name="card">Card.</param>
	public virtual void Init( MSCard card )
	{
		// Only the constant object is shared; user fields are left as they were.
		_constData = card._constData; 
	}
	
	//외부 정보
    //my cards
	public virtual void SetValue( JObject json )
	{
		JToken data;
		if( json.TryGetValue( "userid", out data ) )
		{
			_userid = data.Value<string>();
		}
		if( json.TryGetValue( "card_stat", out data ) )
		{
			// card_stat wins over stat; stat alone is read as the level number.
			_exp = data["exp"].Value<int>();
			_level = data["level"].Value<int>();
		}
        else if( json.TryGetValue( "stat", out data ) )
        {
            _level = data.Value<int>();
        }
	}

	//Getter

	//고정 정보
	/// <summary>
	/// 이름
	/// </summary>
	/// <value>The name.</value>
	public virtual string 				Name
	{
		get { return _constData != null ? _constData.Name : "NO_CONST_NAME"; }
	}
	
	/// <summary>
	/// 수량
	/// </summary>
	/// <value>The count.</value>
	public virtual int 					Count
	{
		get { return _count; }
	}

	/// <summary>
	/// 표시 구분타입
	/// </summary>
	/// <value>The uid.</value>
	public virtual string 				UID
	{
		get { return _constData != null ? _constData.UID : "NO_CONST_UID"; }
	}
	
	
	/// <summary>
	/// 카드가 속한 유저 id
	/// </summary>
	/// <value>The user I.</value>
	public virtual string				UserID
	{
		get { return _userid; }
	}
	
	/// <summary>
	/// 작은 이미지 경로(index)
	/// </summary>
	/// <value>The thumb UR.</value>
	public virtual string 				ThumbURL
	{
		get { return _constData != null ? _constData.ThumbURL : "NO_THUMB_URL"; }
	}
	
	/// <summary>
	///  큰 이미지 경로(detail)
	/// </summary>
	/// <value>The image UR.</value>
	public virtual string 				ImageURL
	{
		get { return _constData != null ? _constData.ImageURL : "NO_IMAGE_URL"; }
	}

	/// <summary>
	/// 레벨
	/// </summary>
	/// <value>The level.</value>
	public virtual int					Level
	{
		get { return _level; }
	}

	/// <summary>
	/// 경험치
	/// </summary>
	/// <value>The exp.</value>
	public virtual int					Exp
	{
		get { return _exp; }
	}
	
	/// <summary>
	/// 등급
	/// </summary>
	/// <value>The grade.</value>
	public virtual MS.Grade 			Grade
	{
		get { return _constData != null ? MS.GetGrade( _constData.Grade ) : MS.Grade.NORMAL; }
	}
	
	/// <summary>
	/// 설명
	/// </summary>
	/// <value>The descript.</value>
	public virtual string 				Descript
	{
		get { return _constData != null ? _constData.Descript : "NO_CONST_DESCRIPT"; }
	}

	/// <summary>
	/// 감추기
	/// </summary>
	public virtual bool					IsHidden()
	{
		return _isHidden;
	}
	
	/// <summary>
	/// 잠김 여부
	/// </summary>
	public virtual bool					IsLock()
	{
		return _isLock;
	}

	/// <summary>
	/// 선호 카드 등록 상태
	/// </summary>
	/// <value>The is collect.</value>
	public virtual bool					IsCollect
	{
		get { return _constData != null ? _constData.IsCollect : false; }
		// Setting this affects every card that shares the same constant data.
		set { if( _constData != null ) { _constData.IsCollect = value; } }
	}

	//Clone
	public virtual object Clone()
	{
		// Shallow clone: user fields are copied but constant data is shared; count, hidden and
		// lock are not copied.
		MSCard clone = new MSCard();
		clone.Init( this );
		clone._userid = _userid;
		clone._exp= _exp;
		clone._level = _level;
		
		return clone;
	}
}
