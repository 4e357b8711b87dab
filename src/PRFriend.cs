/*
 * Holds one friend or ranking entry read from server JSON: Init takes the uid and friend flag,
 * then, only when a profile exists, reads profile fields, top-level score and jump, a main card
 * rebuilt from constant card data, and per-grade collection counts. GetFbPoint and GetLastLogin
 * derive display values from the stored state.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

public class PRFriend : PRAccount
{
	protected PRCard _main_card;  //フレンドメインカード

	protected long _lastPlayTS;	//最後の接続日UTC
	protected string _lastPlayDate;	//最後の接続日

	protected int _rank;	//ランキング
    protected int _score;   //スコア
	protected int _jump;	//成功回数
	protected FTYPE _ftype;

    public enum FTYPE
	{
		INVITE,     //招待(SNSから)
		REQUEST,    //リクエスト(アップされているリスト)
		FRIEND,     //フレンド(フレンド)
        FORRANK,    //ランキング用
	}

    public PRFriend()
    {
    }
    
	public PRCard Main_card
	{
		get
		{
			return _main_card;
		}
		set
		{
			_main_card = value;
		}
	}
	
	public long LastPlayTS
	{
		get
		{
			return _lastPlayTS;
		}
		set
		{
			_lastPlayTS = value;
		}
	}
	
	public string LastPlayDate
	{
		get
		{
			return _lastPlayDate;
		}
		set
		{
			_lastPlayDate = value;
		}
	}
	
	public int Rank
	{
		get
		{
			return _rank;
		}
		set
		{
			_rank = value;
		}
	}
	
	public int Score
	{
		get
		{
			return _score;
		}
		set
		{
			_score = value;
		}
	}
	
	public int Jump
	{
		get
		{
			return _jump;
		}
		set
		{
			_jump = value;
		}
	}
	
	public FTYPE FType
	{
		get
		{
			return _ftype;
		}
		set
		{
			_ftype = value;
		}
	}
	

	/// <summary>
	/// Returns true only when profile exists; uid and the new flag are read either way, but _ftype
	/// is set only with a profile.
	/// </summary>
	public bool Init(JObject json, FTYPE type)
	{
		_userId = json["uid"].Value<string>();

        JToken jObj;

        if (json.TryGetValue("isFriend", out jObj))
        {
            // The new flag is the inverse of isFriend, and GetFbPoint turns it into 5 points when
            // new and 10 otherwise; a missing key keeps the previous value.
            _isNew = !jObj.Value<bool>();
        }

        if (json["profile"] != null)
		{
			_ftype = type;

            _accountValue = json["profile"].Value<JObject>();
			
			if(_accountValue.TryGetValue("comment", out jObj))
			{
				_comment = _accountValue["comment"].Value<string>();
			}
			
			if(_accountValue.TryGetValue("nick", out jObj))
	    	{
	    		_userName = _accountValue["nick"].Value<string>();
	    	}
	    	
			if(_accountValue.TryGetValue("playCnt", out jObj))
			{
				_playCount = jObj.Value<int>();
			}
			
			if(_accountValue.TryGetValue("rank", out jObj))
			{
				_rank = jObj.Value<int>();
			}

            // Score and jump are read from the top-level json, not from the profile.
            if (json.TryGetValue("score", out jObj))
            {
                _score = jObj.Value<int>();
            }

            if (json.TryGetValue("jump", out jObj))
			{
				_jump = jObj.Value<int>();
			}
			
			// Only an integer timestamp and a string date are accepted; other types leave the
			// previous values.
			if(_accountValue.TryGetValue("lastPlayTS", out jObj) && jObj.Type == JTokenType.Integer)
			{
				_lastPlayTS = _accountValue["lastPlayTS"].Value<long>();
			}
			
			if(_accountValue.TryGetValue("lastPlayDate", out jObj) && jObj.Type == JTokenType.String)
			{
				_lastPlayDate = _accountValue["lastPlayDate"].Value<string>();
			}
			
			if(_accountValue.TryGetValue("card", out jObj) && jObj.Type == JTokenType.Object)
			{
				JToken c_json;
                if (jObj.Value<JObject>().TryGetValue("card_id", out c_json) && c_json.Type == JTokenType.String)
				{
                    // The card starts from the constant card for card_id; when level is given, a
                    // card_stat with that level, exp 0 and intimacy 0 is written into the incoming
                    // JSON before SetValue reads it, so that JSON is changed in place.
                    JObject jCard = jObj.Value<JObject>();
					_main_card = new PRCard();
					_main_card.Init(PRDeck.Instance.GetConstCard(c_json.Value<string>()));
					if(jCard.TryGetValue("level", out jObj))
					{
                        jCard["card_stat"] = new JObject(
                            new JProperty("level", jObj.Value<int>()),
                            new JProperty("exp", 0),
                            new JProperty("intimacy", 0)
                        );
					}
					_main_card.SetValue(jCard);
				}
				else
				{
					_main_card = null;
				}
			}
			else
			{
				_main_card = null;
			}

            JToken jToken;

            // Grades 1 to 7 are reset to 0 first, so grades missing from collections read as 0.
            for (int i = 1; i <= 7; i++)
            {
                _collection[(PR.Grade)i] = 0;
            }

            if (_accountValue.TryGetValue("collections", out jToken) && jToken.Type == JTokenType.Object)
            {
                foreach (KeyValuePair<string, JToken> item in jToken.Value<JObject>())
                {
                    // Keys are grade numbers as strings, e.g. "3": 12 sets the count for
                    // (PR.Grade)3 to 12; a non-numeric key makes Convert.ToInt32 throw.
                    PR.Grade grade = (PR.Grade)Convert.ToInt32(item.Key);
                    _collection[grade] = item.Value.ToObject<int>();
                }
            }
			
		    return true;
		}

	 	return false;
	}

    public int GetFbPoint()
    {
        return _isNew ? 5 : 10;
    }

    public string GetLastLogin()
    {
        // The difference is treated as seconds and the largest non-zero unit is shown: 90000
        // seconds is 1 day 1 hour, giving the day form with 1. Under a minute, or a negative gap,
        // falls to the zero-minute text.
        double seconds = MSAccount.Instance.RealTime - LastPlayTS;

        TimeSpan dateTime = TimeSpan.FromSeconds(seconds);

        string ret = string.Empty;

        if (dateTime.Days > 0)
        {
            ret = string.Format("{0}日前ログイン", dateTime.Days);
        }
        else if(dateTime.Hours > 0)
        {
            ret = string.Format("{0}時前ログイン", dateTime.Hours);
        }else if(dateTime.Minutes > 0)
        {
            ret = string.Format("{0}分前ログイン", dateTime.Minutes);
        }
        else
        {
            ret = string.Format("0分前ログイン");
        }

        return ret;
    }

}
