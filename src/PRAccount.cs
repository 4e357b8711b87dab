/*
 * The player's account, extending MSAccount with state parsed from server JSON. SetValue reads the
 * "init" block into counters, items, the active booster, prism stones and the grade collection,
 * then runs MSDelegateManager so listeners see the finished state. RefreshData replaces the web
 * view, banner and event tables, but only for keys present in the reply. Instance keeps the object
 * in MSAccount's static field, so MSAccount code and PR code share one account.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json.Linq;

/// <summary>
/// The player's account: MSAccount's values plus the tutorial step, items, prism stones, friend
/// figures and the tables of web pages, banners and events.
/// </summary>
public class PRAccount : MSAccount
{
	/// <summary>
	/// Stays -1 until SetValue reads "tutorial".
	/// </summary>
	protected int _tutorialStep = -1;
	protected int _life;
	protected int _pet_count;
	protected int _friend_count;
	protected int _friend_maximal;
	protected int _friendPoint;

	protected Dictionary<PR.Item, int> _item = new Dictionary<PR.Item, int>();
	protected Dictionary<PR.Stone, int> _prismStone = new Dictionary<PR.Stone, int>();
	protected Dictionary<PR.Grade, int> _collection = new Dictionary<PR.Grade, int>();

	protected JObject _booster;
	protected JObject _webViewTable = new JObject();
	protected JObject _bannerTable = new JObject();
	protected JObject _eventTable = new JObject();

	public PRAccount()
	{
	}

	public static new PRAccount Instance
	{
		get
		{
			// A plain MSAccount already stored here would make the cast below throw.
			// PRApplication.Awake reads Instance before base.Awake so that a PRAccount is the one
			// created.
			if (MSAccount._instance == null)
			{
				MSAccount._instance = new PRAccount();
			}
			return (PRAccount)MSAccount._instance;
		}
	}

	public int TutorialStep { get { return _tutorialStep; } }
	public int Life { get { return _life; } }
	public int CountOfPet { get { return _pet_count; } }
	public int CountOfFriend { get { return _friend_count; } }
	public int CountOfFriendDeckCount { get { return _friend_maximal; } }
	public int FriendPoint { get { return _friendPoint; } }

	/// <summary>
	/// These properties return the live dictionaries. SetValue clears and refills them in place, so
	/// references held by callers see the new values.
	/// </summary>
	public Dictionary<PR.Item, int> Item { get { return _item; } }
	public Dictionary<PR.Stone, int> PrismStone { get { return _prismStone; } }
	public Dictionary<PR.Grade, int> Collection { get { return _collection; } }

	public JObject WebViewTable { get { return _webViewTable; } }
	public JObject BannerTable { get { return _bannerTable; } }

	public JObject GetEventData()
	{
		return _eventTable;
	}

	public int GetPrismStone(PR.Stone stone)
	{
		int count;
		// A stone the server did not list counts as 0.
		return _prismStone.TryGetValue(stone, out count) ? count : 0;
	}

	/// <summary>
	/// The booster in use and the server time it ends at, while it lasts.
	/// </summary>
	public bool TryGetEnableItem(out PR.Item item, out long endTime)
	{
		// With no booster the out values are Allinone_1 and -1, and the result is false.
		item = PR.Item.Allinone_1;
		endTime = -1;
		if (_booster == null)
			return false;

		item = PR.GetItem(_booster["boostertype"].Value<string>());
		endTime = _booster["endTS"].Value<long>();
		// After the end time passes, the result is false, but item and endTime still hold the
		// expired booster.
		return endTime > RealTime;
	}

	public void UseItem(PR.Item item, dHttpPost.ResponseHandler handler)
	{
		JObject param = new JObject();
		// Sends the enum name, such as "Coin_Boost_1", which PR.GetItem parses back without regard
		// to case.
		param["boostertype"] = PR.GetItem(item);
		MSHttpPost.Post(MS.URL("useitem"), param, handler);
	}

	public override void RefreshData(JObject json)
	{
		// The base class reads the reply first. A key missing here keeps the previous table rather
		// than clearing it.
		base.RefreshData(json);

		JToken token;
		if (json.TryGetValue("webview", out token))
			_webViewTable = token.Value<JObject>();

		if (json.TryGetValue("banner", out token))
			_bannerTable = token.Value<JObject>();

		if (json.TryGetValue("event", out token))
			_eventTable = token.Value<JObject>();
	}

	public override void SetValue(JObject json)
	{
		base.SetValue(json);

		JToken init;
		// Without "init", only the base values change and no delegates run.
		if (!json.TryGetValue("init", out init))
			return;

		JObject stat = init["stat"].Value<JObject>();
		JObject goods = init["goods"].Value<JObject>();
		JToken token;

		// Each path read below must exist. A missing one throws, leaving earlier fields set and
		// later ones unchanged.
		_tutorialStep = stat["tutorial"].Value<int>();
		_life = stat["life"].Value<int>();
		_pet_count = init["deck"]["petDeck"]["max"].Value<int>();
		_friend_maximal = init["deck"]["friendDeck"]["max"].Value<int>();
		_friend_count = init["cnt"]["friend"]["cnt"].Value<int>();
		_friendPoint = goods["friendPoint"].Value<int>();

		_item.Clear();
		foreach (KeyValuePair<string, JToken> entry in goods["items"].Value<JObject>())
		{
			// An item key that is not an Item name throws from Enum.Parse.
			_item[PR.GetItem(entry.Key)] = entry.Value.Value<int>();
		}

		// The booster is kept only when it is a JSON object. A JSON null or an absent key gives
		// null, which TryGetEnableItem treats as no booster.
		_booster = goods.TryGetValue("booster", out token) && token.Type == JTokenType.Object ? token.Value<JObject>() : null;

		_prismStone.Clear();
		foreach (KeyValuePair<string, JToken> brand in goods["stones"].Value<JObject>())
		{
			foreach (KeyValuePair<string, JToken> size in brand.Value.Value<JObject>())
			{
				// The brand key and size key are joined: "cool" and "small" give COOL_SMALL.
				_prismStone[PR.GetStone(brand.Key, size.Key)] = size.Value.Value<int>();
			}
		}

		// Grades 1..7 start at 0, so a grade the profile leaves out reads 0 and not a value kept
		// from an earlier load.
		for (int i = 1; i <= 7; i++)
		{
			_collection[(PR.Grade)i] = 0;
		}
		if (init["profile"].Value<JObject>().TryGetValue("collections", out token) && token.Type == JTokenType.Object)
		{
			foreach (KeyValuePair<string, JToken> entry in token.Value<JObject>())
			{
				// Keys are grade numbers as strings: "3" gives RARE2.
				_collection[PR.GetGrade(Convert.ToInt32(entry.Key))] = entry.Value.Value<int>();
			}
		}

		// Runs last, so every delegate sees all fields already updated.
		MSDelegateManager.Instance.Run(this);
	}
}
