/*
 * Keeps one shared client-side list of pending gifts and keeps it in step with the server.
 * RefreshData posts "getgifts" and, on status 1, SetValue rebuilds the list from the response.
 * ReceiveGift and ReceiveAllGifts post "receivegifts" and take out of the list each gift whose uid
 * the server reports as removed, then pass those gifts to the caller's callback. Each entry is
 * parsed from JSON into the nested Object, which works out a Type and, for some types, a detail
 * uid or stone used to pick its sprite. Callers get the list itself, so they see later changes.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class PRGift
{
	private static PRGift _instance;
	#region Properties
	private List<Object> _arrGift = new List<Object>();
	#endregion
    #region Public Method
	/// <summary>
	/// Creates the single instance on first access, and every later access returns that same
	/// instance.
	/// </summary>
	public static PRGift Instance {
        get {
            if (_instance == null) {
                _instance = new PRGift();
            }     
            return _instance;
        }
    }
	/// <summary>
	/// Returns the live list rather than a copy, so refreshes and receives change what the caller
	/// holds.
	/// </summary>
	public List<Object> GetGifts()
	{
		return _arrGift;
	}
	#region RefreshScript
	/// <summary>
	/// The handler is called whatever the status; if the status is not 1, the list passed to it is
	/// left as it was.
	/// </summary>
	public void RefreshData(ResponseValue handler)
	{
		MSHttpPost.Post(MS.URL("getgifts"), null, (status, json) => {
			if (status == 1)
			{
				// SetValue looks for a "getgifts" key inside this "data" object.
				SetValue(json["data"].ToObject<JObject>());
			}

			handler(status, json, _arrGift);
		});
	}
	#endregion
	/// <summary>
	/// Clears the list first, so a response without a "gift_list" object leaves it empty. For
	/// example, {"getgifts":{"gift_list":{"g7":{...}}}} yields one entry with uid "g7".
	/// </summary>
	public void SetValue(JObject json)
	{
		_arrGift.Clear();
		JToken token;
		if (json["getgifts"] != null && json["getgifts"].Value<JObject>().TryGetValue("gift_list", out token) && token.Type == JTokenType.Object)
        {
			foreach (KeyValuePair<string, JToken> child in token.Value<JObject>())
            {
				JObject reward = child.Value.ToObject<JObject>();
                // The dictionary key becomes the uid and overwrites any "uid" field inside the
                // entry.
                reward["uid"] = child.Key;
				_arrGift.Add(new Object(reward));
            }
        }
	}
	#region get
	/// <summary>
	/// Linear search that returns the first entry with a matching uid, or null if none matches.
	/// </summary>
	public Object GetGift(string uid)
	{
		for (int i = 0; i < _arrGift.Count; i++)
		{
			Object gift = _arrGift[i];
			if (gift.UID == uid)
			{
				return _arrGift[i];
			}
		}
		return null;
	}
	#endregion
	#region getReceiveGift
	public void ReceiveGift(string uid, ResponseValue handler)
	{
		JArray giftuidlist = new JArray();
		giftuidlist.Add(uid);

		JObject json = new JObject();
		json["giftuidlist"] = giftuidlist;

		MSHttpPost.Post(MS.URL("receivegifts"), json, (status, json2) => {
			List<Object> savedGifts = new List<Object>();
			if (status == 1 || status == 26)	//26 받을 수 있는 양 초과 상태와 함께 수령 처리됨.
			{
				// Gifts are removed by the ids in "removed_gift_list", not by the requested uid,
				// so the local list follows what the server actually removed.
				foreach (JToken token in json2["data"]["receivegifts"]["removed_gift_list"])
				{
					foreach (Object gift in _arrGift)
					{
						if(gift.UID == token.Value<string>())
						{
							savedGifts.Add(gift);
							// The break right after Remove is required, because going on with the
							// foreach over a modified list would throw.
							_arrGift.Remove(gift);
							break;
						}
					}
				}
			}
			// savedGifts stays empty for any status other than 1 or 26.
			handler(status, json2, savedGifts);
		});
	}
	#endregion
	#region getReceiveAllGift
	/// <summary>
	/// Sends at most the first 10 uids. With 25 gifts, only the first 10 are requested and the
	/// other 15 stay until a later call; an empty list posts an empty array.
	/// </summary>
	public void ReceiveAllGifts(ResponseValue handler)
	{
		JArray giftuids = new JArray();
		for (int i = 0; i < _arrGift.Count; i++)
		{
			giftuids.Add(_arrGift[i].UID);
			if(giftuids.Count == 10)
			{
				break;
			}
		}
		
		JObject json = new JObject();
		json["giftuidlist"] = giftuids;
		
		MSHttpPost.Post(MS.URL("receivegifts"), json, (status, json2) => {
			List<Object> savedGifts = new List<Object>();
			if (status == 1 || status == 26)	//26 받을 수 있는 양 초과 상태와 함께 수령 처리됨.
			{
				foreach (JToken token in json2["data"]["receivegifts"]["removed_gift_list"])
				{
					foreach (Object gift in _arrGift)
					{
						if(gift.UID == token.Value<string>())
						{
							savedGifts.Add(gift);
							_arrGift.Remove(gift);
							break;
						}
					}
				}
			}
			handler(status, json2, savedGifts);
		});
	}
	#endregion
    #endregion
    #region Private Method
    /// <summary>
    /// Removes only the first entry with a matching uid and does nothing if none matches.
    /// </summary>
    private void removeGift(string uid)
	{
		for (int i = 0; i < _arrGift.Count; i++)
		{
			Object gift = _arrGift[i];
			if (gift.UID == uid)
			{
				_arrGift.RemoveAt(i);
				break;
			}
		}
	}
    #endregion
    #region Handler
	/// <summary>
	/// arg carries the gift entries that the call concerns.
	/// </summary>
	public delegate void ResponseValue(int status, JObject json, List<Object> arg);
	#endregion
    #region Class
	public enum Type
	{
		GOLD = 0,
		ITEM = 1,
		CASH = 2,
		STAMINA = 3,
		STONE = 4,
		PET = 5,
		CARD = 6,
		FRIEND_POINT = 7
	}
	public class Object
	{
		#region Variable
		private string _uid;
		private int _count = 0;
		private string _desc;
		private string _rewardName;
		private string _receiveDate;
		private long _expiredTS;
		private Type _type;
		private PR.Stone _stone;
		private string _gift_uid = string.Empty;
		#endregion

		#region Properties
		/// <summary>
		/// Accepts two shapes: a "reward" object with "type", "sub_1" and "sub_2", or flat
		/// "gifttype", "gift_detail" and "gift_detail_2". The amount comes from the top level if
		/// present, otherwise from reward.amount.
		/// </summary>
		public Object(JObject json) {
			JToken token;
			if(json.TryGetValue("uid", out token))
				_uid = token.Value<string>();

			if(json.TryGetValue("amount", out token))
			{
				_count = token.Value<int>();
			}
			else if(json["reward"].Value<JObject>().TryGetValue("amount", out token))
            {
                _count = token.Value<int>();
            }
			if(json.TryGetValue("desc", out token))
				_desc = token.Value<string>();
			if(json.TryGetValue("regdate", out token))
				_receiveDate = token.Value<string>();
			if(json.TryGetValue("expiredTS", out token))
				_expiredTS = token.Value<long>();

			JToken rewardData;
			JToken rewardData2;

			if(json.TryGetValue("reward", out token))
			{
				_rewardName = token["type"].Value<string>();
				rewardData = token["sub_1"];
				rewardData2 = token["sub_2"];
			}
			else
			{
				_rewardName = json["gifttype"].Value<string>();
				rewardData = json["gift_detail"];
				rewardData2 = json["gift_detail_2"];
			}

			// An unrecognised name leaves _type at its default of 0, which is GOLD.
			switch (_rewardName) {
			case "ITEM":
				_type = Type.ITEM;
				_gift_uid = rewardData.Value<string>();
				break;
			case "COIN":
				_type = Type.GOLD;
				break;
			case "GEM":
				_type = Type.CASH;
				break;
			case "STAMINA":
				_type = Type.STAMINA;				
				break;
			case "STONE":
					_type = Type.STONE;
					// A stone needs both detail values, passed in order to PR.GetStone.
					_stone = PR.GetStone(rewardData.Value<string>(), rewardData2.Value<string>());
				break;
			case "PET":
				_type = Type.PET;
				_gift_uid = rewardData.Value<string>();				
				break;
			case "CARD":
				_type = Type.CARD;
                _gift_uid = rewardData.Value<string>();				
				break;
			case "FRIEND_POINT":
				_type = Type.FRIEND_POINT;				
				break;
			}
		}
		/// <summary>
		/// Leaves uid, description and reward name null and the gift uid empty.
		/// </summary>
		public Object(Type type, int value)
		{
			// The entry takes the given type and value.
			_type = type;
			_count = value;
		}
		public string UID
		{
			get {
				return _uid;
			}
		}
		public string GiftUID
		{
			get {
				return _gift_uid;
			}
		}
		public int Count
		{
			get {
				return _count;
			}
		}
		public string Descript
		{
			get {
				return _desc;
			}
		}
		public string DescComplete
		{
			get {
				// Uses the raw server reward name (for example "COIN"), not the Type.
				return string.Format("{0} {1} 個を受け取りました。", _rewardName, _count);
			}
		}
		public string RewardName
		{
			get {
				return _rewardName;
			}
		}
		public string ReceivedDate
		{
			get {
				return _receiveDate;
			}
		}
		public long ExpiredTS
		{
			get {
				return _expiredTS;
			}
		}
		public Type Type
		{
			get {
				return _type;
			}
		}
		public PR.Stone Stone
		{
			get {
				return _stone;
			}
		}
		public void AddCount(int count)
		{
			_count += count;
		}
		/// <summary>
		/// The sprite is chosen by Type. ITEM looks up "item_" plus the gift uid, and STONE looks
		/// up the lowercased "ps_img_" plus the stone's string form; every other type uses a fixed
		/// sprite name.
		/// </summary>
		public UnityEngine.Sprite GetRewardSprite()
		{
			Sprite sprite = null;
			if(_type == Type.GOLD)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_coin");
			}
			else if(_type == Type.ITEM)
			{
				sprite = dUtils.GetSpriteFindInTexture("Items/Items", string.Format("item_{0}", _gift_uid));
			}
			else if(_type == Type.STONE)
			{
				sprite = dUtils.GetSpriteFindInTexture("Common/Common", string.Format("ps_img_{0}", _stone).ToLower());
			}
			else if(_type == Type.CASH)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_gem");
			}
			else if(_type == Type.STAMINA)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_stamina");
			}
			else if(_type == Type.PET)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_pet");
			}
			else if(_type == Type.CARD)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_card");
			}
			else if(_type == Type.FRIEND_POINT)
			{
				sprite = dUtils.GetSpriteFindInTexture("Main/Main", "main_img_reward_fp");
			}
			return sprite;
		}
		#endregion
	}
	#endregion
}
