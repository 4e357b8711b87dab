/*
 * Handles server messages in the same way as PRGift handles gifts: one shared list, filled by
 * RefreshData through "getmessage" and SetValue, and reduced by ReadMessage when the server
 * reports messages removed. Each entry comes from a "message_list" item keyed by its uid. The type
 * and target strings of an entry are turned into enums through the singleton's converter methods,
 * so building an entry touches Instance. Unlike the gift refresh, the refresh callback receives
 * null instead of a list.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class PRMessage
{
	private static PRMessage _instance;
	#region Properties
	private List<Object> _arrMassage = new List<Object>();
    #endregion
    #region Public Method
	public static PRMessage Instance
	{
		get {
			if(_instance == null)
			{
				_instance = new PRMessage();
			}     
			return _instance;
		}
	}
    #region get
	public List<Object> GetMessages()
	{
		return _arrMassage;
	}
	#endregion
	#region RefreshScript
	/// <summary>
	/// The handler is always called, with null as its list argument.
	/// </summary>
	public void RefreshData(ResponseValue handler)
    {
        MSHttpPost.Post(MS.URL("getmessage"), null, (status, json) => {
            if (status == 1)
            {
                SetValue(json["data"].ToObject<JObject>());
            }

			handler(status, json, null);
        });
    }
	#endregion
	#region getReceiveMassage
	public void ReadMessage(string uid, ResponseValue handler)
	{
		JObject json = new JObject();
		json["messageuid"] = uid;
		
		// Only status 1 removes messages here; no other status does.
		MSHttpPost.Post(MS.URL("readmessage"), json, (status, json2) => {
			List<PRMessage.Object> savedMassage = new List<Object>();
			if (status == 1)
			{
				foreach (JToken token in json2["data"]["readmessage"]["removed_message"])
                {
                    foreach (PRMessage.Object msg in _arrMassage)
                    {
						if(msg.UID == token.Value<string>())
						{
							savedMassage.Add(msg);
							// Breaking right after Remove avoids going on with a foreach over a
							// modified list.
							_arrMassage.Remove(msg);
							break;
						}
					}
				}
			}
			handler(status, json2, savedMassage);
		});
	}
	#endregion
	#endregion
	/// <summary>
	/// Clears the list first; each key of "message_list" becomes that message's uid.
	/// </summary>
	public void SetValue(JObject json)
	{
		_arrMassage.Clear();
		JToken token;
		if (json["getmessage"] != null && json["getmessage"].Value<JObject>().TryGetValue("message_list", out token) && token.Type == JTokenType.Object)
        {
			foreach (KeyValuePair<string, JToken> child in token.Value<JObject>())
            {
				JObject message = child.Value.ToObject<JObject>();
                message["uid"] = child.Key;
				_arrMassage.Add(new Object(message));
            }
        }
	}
	#region 메세지 타입에 따른 이벤트 처리
	/// <summary>
	/// FRIEND_REQUEST maps to an empty string, so converting it to a string and back yields
	/// PUBLIC_NOTICE.
	/// </summary>
	public string GetMessageType(MessageType type)
	{
		switch (type) {
		case MessageType.FRIEND_REQUEST:
			return string.Empty;
		case MessageType.EVOLVE_CONDITON_OK:
			return "EVOLVE_CONDITON_OK";
		case MessageType.COLLECTION_CONDITION_OK:
			return "COLLECTION_CONDITION_OK";
		case MessageType.PUBLIC_NOTICE:
			return "PUBLIC_NOTICE";
		default:
			return "PUBLIC_NOTICE";
		}
	}
	/// <summary>
	/// Any string that does not match falls back to PUBLIC_NOTICE.
	/// </summary>
	public MessageType GetMessageType(string typeStr)
	{
		MessageType type = MessageType.PUBLIC_NOTICE;
		if(typeStr == "FRIEND_REQUEST")
		{
			type = MessageType.FRIEND_REQUEST;
		}
		else if(typeStr == "EVOLVE_CONDITON_OK")
		{
			type = MessageType.EVOLVE_CONDITON_OK;
		}
		else if(typeStr == "COLLECTION_CONDITION_OK")
		{
			type = MessageType.COLLECTION_CONDITION_OK;
		}
		else if(typeStr == "PUBLIC_NOTICE")
		{
			type = MessageType.PUBLIC_NOTICE;
		}
		return type;
	}
	public string GetTarget(Target target)
	{
		switch (target) {
		case Target.EVOLVE:
			return "EVOLVE";
		case Target.WEBVIEW:
			return "WEBVIEW";
		case Target.COLLECTION:
			return "COLLECTION";
		case Target.FRIEND:
			return "FRIEND";
		default:
			return "WEBVIEW";
		}
	}
	/// <summary>
	/// Unmatched strings, "WEBVIEW" among them, fall back to WEBVIEW; "EVOLVE_CONDITON_OK" also
	/// gives WEBVIEW explicitly.
	/// </summary>
	public Target GetTarget(string targetStr)
	{
		Target target = Target.WEBVIEW;
		if(targetStr == "EVOLVE")
		{
			target = Target.EVOLVE;
		}
		else if(targetStr == "EVOLVE_CONDITON_OK")
		{
			target = Target.WEBVIEW;
		}
		else if(targetStr == "COLLECTION")
		{
			target = Target.COLLECTION;
		}
		else if(targetStr == "FRIEND")
		{
			target = Target.FRIEND;
		}
		return target;
	}
	#endregion
	#region Handler
	public delegate void ResponseValue(int status, JObject json, List<Object> arg);
	#endregion
	#region Class
	public enum MessageType
	{
		FRIEND_REQUEST = 0,
		EVOLVE_CONDITON_OK = 1,
		COLLECTION_CONDITION_OK = 2,
		PUBLIC_NOTICE = 3,
	}
	public enum Target
	{
		EVOLVE = 0,
		WEBVIEW = 1,
		COLLECTION = 2,
		FRIEND = 3,
	}
	public class Object
	{
		#region Variable
		private string _uid;
		private string _desc;
		private string _detail;	//웹뷰 HTML JSON 데이터
		private string _receiveDate;
		private MessageType _type;
		private string _typeStr;
		private Target _target;
		private string _targetStr;
		#endregion

		#region Properties
		public Object(JObject json) {
			// These five keys are read without the presence check that "detail" gets.
			_uid = json["uid"].Value<string>();									//고유번호 해당 스트링 값으로 보낼시 해당 Massage 읽음 처리됨.
			_desc = json["desc"].Value<string>();								//설명
			_receiveDate = json["regdate"].Value<string>();						//받은 시간
			_typeStr = json["messagetype"].Value<string>();						//메시지 타입 (FRIEND_REQUEST, EVOLVE_CONDITON, COLLECTION_CONDITION, PUBLIC_NOTICE)
			// Going through Instance creates the singleton if it does not exist yet.
			_type = PRMessage.Instance.GetMessageType(_typeStr);				//메시지 타입
			_targetStr = json["target"].Value<string>();						//상세화면 타켓 (EVOLVE, WEBVIEW[각종 공지사항], COLLECTION, FRIEND)
			_target = PRMessage.Instance.GetTarget(_targetStr);					//상세화면 타켓

			JToken token;
			// Only a string detail (the notice page's URL) is read; anything else leaves Detail empty, never null.
			if(json.TryGetValue("detail", out token) && token.Type == JTokenType.String)
			{
				_detail = token.Value<string>();				//공지사항 Javascript로 처리할 JSON  (only PUBLIC_NOTICE Type)
			}
			else
			{
				_detail = string.Empty;				//공지사항 Javascript로 처리할 JSON  (only PUBLIC_NOTICE Type)
			}
		}
		public string UID
		{
			get {
				return _uid;
			}
		}
		public string Descript
		{
			get {
				return _desc;
			}
		}
		public string Detail
		{
			get {
				return _detail;
			}
		}
		public string ReceivedDate
		{
			get {
				return _receiveDate;
			}	
		}
		public MessageType Type
		{
			get {
				return _type;
			}
		}
		public string TypeStr
		{
			get {
				return _typeStr;
			}
		}
		public Target Target
		{
			get {
				return _target;
			}
		}
		public string TargetStr
		{
			get {
				return _targetStr;
			}
		}
		#endregion
	}
	#endregion
}
