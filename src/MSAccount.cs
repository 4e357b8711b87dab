/*
 * Keeps the player's account state in one lazily created object. The constructor restores the user
 * id, email and account type from PlayerPrefs. Login posts to the guest or email endpoint, adopts
 * the returned id and saves it back. SetValue fills level, exp, stamina, currency and profile
 * fields from a server "init" payload and keeps that payload for badge counts. RefreshData takes
 * the experience table and deck cap from cached game info, and RealTime corrects the local clock
 * by the server offset measured in SetValue.
 */
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MSAccount : MSDelegate
{
	protected static MSAccount _instance = null;
	/// <summary>
	/// The first access runs the parameterless constructor, so PlayerPrefs are read at that point.
	/// </summary>
	public static MSAccount Instance
	{
        get
        {
            if(_instance == null){
                _instance = new MSAccount();
            }
            return _instance;
        }
	}

	protected const string PREF_USERID		= "pref_userid";
	protected const string PREF_USEREMAIL	= "pref_useremail";
	protected const string PREF_USERTYPE	= "pref_usertype";

	/// <summary>
	/// Stays -1 until SetValue reads stat.level from the init payload.
	/// </summary>
	protected int _level = -1;

	protected string _userId 	= string.Empty;
	protected string _userName 	= string.Empty;
	protected string _userEmail = string.Empty;
	protected string _userTag	= string.Empty;
	protected string _comment 	= string.Empty;

	protected int _coin;
	protected int _cash;
	protected int _exp;

	protected bool _userSSO;

	protected bool _isNew;

	protected int _stamina_current;
	protected int _stamina_maximal;

	protected int _deck_count;
	protected int _deck_maximal;

	protected int _playCount;

	protected MS.AccountType _type = MS.AccountType.DEFAULT;

	protected JObject _accountValue;

	protected long _updateTime = 0;
	protected long _serverTime = 0;

	protected JObject _userTable;

	protected long _staminaTime = 0;

	private bool _firstLogin = false;
	/// <summary>
	/// Returns true until a successful Login sets _firstLogin; MSApplication.OnStart uses this to
	/// trigger an automatic login.
	/// </summary>
	public bool IsFirstLogin()
	{
		return !_firstLogin;
	}

	public MSAccount()
	{
        // GetString and GetInt return empty and 0 for keys never saved, so a fresh install starts
        // with no id and the DEFAULT (0) type; a stored int outside the enum leaves _type at its
        // initializer.
        _userId     = PlayerPrefs.GetString(PREF_USERID);
		_userEmail  = PlayerPrefs.GetString(PREF_USEREMAIL);
		int type      = PlayerPrefs.GetInt(PREF_USERTYPE);
		if (type == (int)MS.AccountType.DEFAULT)
			_type = MS.AccountType.DEFAULT;
		else if (type == (int)MS.AccountType.EMAIL)
			_type = MS.AccountType.EMAIL;
		else if (type == (int)MS.AccountType.FACEBOOK)
			_type = MS.AccountType.FACEBOOK;

		_firstLogin = false;
	}

	/// <summary>
	/// Loads nothing from PlayerPrefs; every field keeps its initializer.
	/// </summary>
	public MSAccount(MS.AccountType type)
	{

	}
    #region DELEGATE

    public void RemoveDelegate(Object _object)
    {
        MSDelegateManager.Instance.Remove(this, _object);
    }

    public void AddDelegate(Object _object, MSDelegateManager.RefreshDataDelegate _delegate)
    {
        MSDelegateManager.Instance.Add(this, _object, _delegate);
    }
    #endregion

    public int Coin { get { return _coin; } }
	public int Cash { get { return _cash; } }

	public int Level { get { return _level; } }
	public int Exp { get { return _exp; } }

	public string UserID {get{ return _userId; } }
	public string UserName { get { return _userName; } }
	public string UserEmail { get { return _userEmail; } }
	public bool UserSSO { get { return _userSSO; } }

	public string UserTag { get { return _userTag; } }

	public string Comment { get { return _comment; } }

	public MS.AccountType AccountType{ get { return _type; }}

	public int CountOfDeck { get{ return _deck_count; } }

	public int CurrentStamina { get{ return _stamina_current; } }
	public int MaximalStamina { get { return _stamina_maximal; } }

	/// <summary>
	/// Returns the stamina maxDate value stored by SetValue, a point in time rather than a
	/// duration; MSApplication.OnStop subtracts RealTime from it.
	/// </summary>
	public long RemainStamina { get { return _staminaTime; } }

	public int MaximalCardDeck { get { return _deck_maximal; } }

	public int PlayCount { get { return _playCount; } }

	public bool IsNewUser(){
		return _isNew;
	}

	/// <summary>
	/// Local UTC timestamp shifted by the offset measured in SetValue. For example, a serverTS of
	/// 1000 read when the local clock said 990 gives _updateTime 10, so later readings add 10.
	/// Before SetValue this is plain local time.
	/// </summary>
	public long RealTime{
		get{
			long time = dUtils.TimeStamp(System.DateTime.UtcNow);
			if(_serverTime > 0){
				return time + _updateTime;
			}
			return time;
		}
	}

	/// <summary>
	/// Reads counters from the init payload kept by SetValue; before SetValue, _accountValue is
	/// null and indexing it throws. Both friend badges come from the nested cnt.friend object.
	/// </summary>
	public int GetBadgeCount(MS.Badge badge)
	{
		switch(badge)
		{
			case MS.Badge.FEEDBACK:
				return  _accountValue["cnt"]["feedback"].ToObject<int>();
			case MS.Badge.GIFT:
				return  _accountValue["cnt"]["gift"].ToObject<int>();
			case MS.Badge.MESSAGE:
				return  _accountValue["cnt"]["message"].ToObject<int>();
			case MS.Badge.FRIEND_COUNT:
                return _accountValue["cnt"]["friend"]["cnt"].ToObject<int>();
			case MS.Badge.FRIEND_RECEIVE:
				return  _accountValue["cnt"]["friend"]["reg"].ToObject<int>();
		}
		return 0;
	}

	public int GetBadgeCountAll()
	{
		return GetBadgeCount(MS.Badge.FEEDBACK) + GetBadgeCount(MS.Badge.FRIEND_COUNT) + GetBadgeCount(MS.Badge.FRIEND_RECEIVE) + GetBadgeCount(MS.Badge.GIFT) + GetBadgeCount(MS.Badge.MESSAGE);
	}

	/// <summary>
	/// Returns the experience bounds of the current level from userstat.exptable, whose keys are
	/// level numbers as strings. Level is clamped to Count-1. With 5 entries and level 3, First =
	/// exptable["2"] and Second = exptable["3"]. Level 1 gives First 0, and level 4 or above gives
	/// Second -1 to mark the top level. Needs _userTable from RefreshData.
	/// </summary>
	public Pair<int, int> GetLevelByExtremeValue()
	{
		Pair<int, int> pair = new Pair<int, int>();

		JObject exp_table = _userTable["exptable"].Value<JObject>();

		int level = Level < exp_table.Count ? Level : exp_table.Count - 1;
        int count = exp_table.Count;

		pair.First = level != 1 ? _userTable["exptable"][(level-1).ToString()].Value<int>() : 0;
        pair.Second = level != count - 1 ? _userTable["exptable"][level.ToString()].Value<int>() : -1;

		return pair;
    }

    /// <summary>
    /// Each table is replaced only when its key is present, so a partial game-info object keeps
    /// earlier values.
    /// </summary>
    public virtual void RefreshData(JObject json)
    {
        // 経験値テーブル
        JToken jt_userstat;
        if (json.TryGetValue("userstat", out jt_userstat))
        {
            _userTable = jt_userstat.Value<JObject>();
        }

        // 最大上限テーブル情報
        JToken jt_maxAddedDeck;
        if (json.TryGetValue("maxAddedDeck", out jt_maxAddedDeck))
        {
            _deck_maximal = jt_maxAddedDeck["card"].Value<int>();
        }


    }

	public virtual void SetValue(JObject json)
	{
		JToken account;
		// Nothing changes unless the payload has an init object. When it does, account, stat,
		// stamina, deck, goods, profile and serverTS are indexed without checks, so a missing one
		// throws partway through and leaves earlier fields updated.
		if(json.TryGetValue("init", out account))
		{
			_accountValue = account.ToObject<JObject>();

			JToken email;
			// Email and sso are taken only when their JSON type matches; null or other types leave
			// the previous values.
			if(account["account"].Value<JObject>().TryGetValue("email", out email) && email.Type == JTokenType.String)
			{
				_userEmail = email.ToObject<string>();
			}

			JToken sso;
			if(account["account"].Value<JObject>().TryGetValue("sso", out sso) && sso.Type == JTokenType.Boolean)
			{
				_userSSO = sso.ToObject<bool>();
			}

			_level = _accountValue["stat"]["level"].ToObject<int>();
			_exp = _accountValue["stat"]["exp"].ToObject<int>();

            // スタミナ
            _stamina_current = _accountValue["stamina"]["current"].ToObject<int>();
			_stamina_maximal = _accountValue["stamina"]["max"].ToObject<int>();

            _staminaTime = _accountValue["stamina"]["maxDate"].Value<int>();

			// デッキ数
			_deck_count = _accountValue["deck"]["cardDeck"]["max"].ToObject<int>();

			_level = _accountValue["stat"]["level"].ToObject<int>();
			_exp = _accountValue["stat"]["exp"].ToObject<int>();

			_coin = _accountValue["goods"]["coin"].ToObject<int>();
			_cash = _accountValue["goods"]["gem"].ToObject<int>();

			JToken name;
			if(_accountValue["profile"].Value<JObject>().TryGetValue("nick", out name))
			{
				_userName = name.Value<string>();
			}

			_serverTime = account["serverTS"].ToObject<long>();
			JToken playCnt;
			if(_accountValue["profile"].Value<JObject>().TryGetValue("playCnt", out playCnt))
			{
				_playCount = playCnt.ToObject<int>();
			}

			// Server minus local clock, captured with serverTS; RealTime adds it once _serverTime
			// is positive.
			_updateTime  = _serverTime - dUtils.TimeStamp(System.DateTime.UtcNow);

			JToken comment;
			if(_accountValue["profile"].Value<JObject>().TryGetValue("comment", out comment))
			{
				_comment = comment.Value<string>();
			}

			JToken userTag;
			if(account.Value<JObject>().TryGetValue("nickTag", out userTag))
			{
				_userTag = userTag.Value<string>();
			}
		}
	}

	/// <summary>
	/// Guest login sends the saved id with authtype DEFAULT. On status 1 it adopts the id, new-user
	/// flag and auth type from data.login and saves them to PlayerPrefs; the raw type int is saved
	/// even when it matches no enum member. The handler runs after that bookkeeping, on success or
	/// failure.
	/// </summary>
	public void Login(dHttpPost.ResponseHandler handler)
	{
		JObject p_login = new JObject();
		p_login["userid"] = _userId;
		p_login["authtype"] = (int)MS.AccountType.DEFAULT;
		MSHttpPost.Post (MS.URL ("login"), p_login, (int status_login, JObject json_login) => {
			if (status_login == 1) {
				_userId = json_login ["data"] ["login"] ["userid"].ToObject<string> ();
				_isNew = json_login["data"]["login"]["newuser"].ToObject<bool>();

				int type  = json_login ["data"] ["login"] ["authtype"].ToObject<int> ();


				if (type == (int)MS.AccountType.DEFAULT)
					_type = MS.AccountType.DEFAULT;
				else if (type == (int)MS.AccountType.EMAIL)
					_type = MS.AccountType.EMAIL;
				else if (type == (int)MS.AccountType.FACEBOOK)
					_type = MS.AccountType.FACEBOOK;

				PlayerPrefs.SetString (PREF_USERID, _userId);
				PlayerPrefs.SetString (PREF_USEREMAIL, _userEmail);
				PlayerPrefs.SetInt (PREF_USERTYPE, type);

				_firstLogin = true;
			}

			if(handler != null)
				handler (status_login, json_login);
		});
	}

	/// <summary>
	/// On status 1 it adopts the returned id and the given email and saves both; the account type
	/// and its saved pref are left unchanged.
	/// </summary>
	public void Login(string email, string password, dHttpPost.ResponseHandler handler)
	{
		JObject p_email = new JObject();
		p_email["email"] = email;
		p_email["pwd"] = password;
		MSHttpPost.Post (MS.URL ("loginemail"), p_email, (int status_login, JObject json_login) => {
			if (status_login == 1) {
				_userId = json_login ["data"] ["loginemail"] ["userid"].ToObject<string> ();
				_userEmail = email;

				PlayerPrefs.SetString (PREF_USERID, _userId);
				PlayerPrefs.SetString (PREF_USEREMAIL, _userEmail);

				_firstLogin = true;
			}

			handler (status_login, json_login);
		});
	}
}
