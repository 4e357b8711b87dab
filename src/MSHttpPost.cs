using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
#if UNITY_IOS
#endif

public class MSHttpPost : dHttpPost, dPopupDialogDelegate
{
    const string VERSION_TRACK = "PREF_TRACK_VER";
    const string VERSION_PET = "PREF_PET_VER";
    const string VERSION_CARD = "PREF_CARD_VER";
	const string md5_hash_key = "CHECKSUM_KEY_PLACEHOLDER";

    static GameObject ConnectLayout;
    static GameObject DownloadLayout = null;
    static GameObject _activeConnectLayout;
    static GameObject _activeDownloadLayout;
    JObject _isLock = null;
    private string _pre_url;
    private JObject _pre_json;
    public MSHttpPost()
    {
    }
    private bool _dialogOk = true;
	public static void Post(string url, JObject json, ResponseHandler callback)
	{
        MSHttpPost _http = Camera.main.gameObject.AddComponent<MSHttpPost>();
        _http._handler = callback;
		_http.Send(url, json);
	}

	protected override WWW Send(string url, JObject json)
	{
        _pre_json = null;
        _pre_url = url;
        if (json == null)
		{
			json = new JObject();
		}
		else
		{
			_pre_json = new JObject(json);
		}

		json["deviceos"] = dUtils.Platform;
		json["devicename"] = SystemInfo.deviceModel;
		json["deviceuid"] = SystemInfo.deviceUniqueIdentifier;
        json["mscode"] = MS.Code;
        json["userid"] = MSAccount.Instance.UserID;

        JToken curr_;
        if(json.TryGetValue("lock", out curr_)){
            _isLock = curr_.Value<JObject>();
            json.Remove("lock");
        } else {
            _isLock = null;
        }

        string _md_encoded = dUtils.Base64Encode(json.ToString(Formatting.Indented));
        string _md_checksum = dUtils.Md5(_md_encoded + md5_hash_key);

        dLog.Debug("MSHttpPost Send (" + url + "): \n" + json + "\n\n"
                    + url + "?data=" + _md_encoded + "&chkSum=" + _md_checksum + "\n");

        WWWForm _www_form = new WWWForm();
        _www_form.AddField("data", _md_encoded);
        _www_form.AddField("chkSum", _md_checksum);

        string _url = url + "?data=" + _md_encoded + "&chkSum=" + _md_checksum;
        int dbgcnt = 0;
        int idx = 0;
        while (idx < _url.Length)
        {
            int cutlen = 1000;
            if (_url.Length < dbgcnt + 1000)
            {
                cutlen = _url.Length - dbgcnt;
            }
            dLog.Debug(_url.Substring(idx, cutlen));
            idx = idx + 1000;
            dbgcnt = dbgcnt + 1000;
        }

        PRUI.Instance.SetUITouch(false);
        WWW _www = new WWW(url, _www_form);
        StartCoroutine(WaitForRequest(_www));

		return _www;
	}

    protected WWW Send(string url, WWWForm form)
    {
        WWW _www = new WWW(url, form);
        StartCoroutine(WaitForRequest(_www));
        return _www;
    }

    private void retryConnect() {
        string url = string.Copy(_pre_url);
        JObject json = _pre_json != null ? new JObject(_pre_json) : null;

        MSHttpPost _http = Camera.main.gameObject.AddComponent<MSHttpPost>();
        _http._handler = _handler;
        _http.Send(url, json);
    }

    protected JObject parseWWW(WWW www, string prefix_url) {
        if(www == null || !www.isDone || www.error != null)
        {
            dLog.Warning("WWW Connection Error");
            return null;
        }

        dLog.Debug("WWW text : \n" + www.text);
        JObject _json = null;
        try
        {
            _json = Newtonsoft.Json.Linq.JObject.Parse(www.text);
        }
        catch (JsonReaderException)
        {
            _json = null;
        }
        if (_json == null || _json["code"] != null) {
            dLog.Warning("WWW Parse Error : \n" + www.text);
            return null;
        }

        string _received_text = _json["data"].ToString(Formatting.None).Replace("\"", string.Empty);
        string _received_checksum = dUtils.Md5(_received_text + md5_hash_key);

        if (!_json["chkSum"].ToObject<string>().Equals(_received_checksum)){
            dLog.Warning("WWW ChkSum Error : www[" + _json["chkSum"].ToObject<string>() + "], client[" + _received_checksum + "]");
            return null;
        }

        JObject _data = JObject.Parse(dUtils.Base64Decode(_received_text));
        _json["data"] = _data;
        
        JToken curr_status;
        if(prefix_url == null || !_data.TryGetValue(prefix_url, out curr_status)){
            dLog.Warning("WWW Status Error(" + prefix_url + ") :\n" + _json);
            return null;
        }

        return _json;
    }

    protected override IEnumerator WaitForRequest(WWW www)
	{
        if (ConnectLayout == null)
        {
            ConnectLayout = Resources.Load("Connect/ConnectLayout") as GameObject;
        }
        if (_activeConnectLayout == null)
        {
            _activeConnectLayout = Instantiate(ConnectLayout) as GameObject;
            _activeConnectLayout.GetComponent<Canvas>().worldCamera = Camera.main;
        }
        _dialogOk = true;

        yield return www;

        if (_activeConnectLayout != null)
        {
            Destroy(_activeConnectLayout);
            _activeConnectLayout = null;
        }

        dLog.Debug("MSHttpPost Connect Finish");
		if(_handler != null)
		{
            string[] _url = www.url.Split('/');
            string prefix_url = _url[_url.Length - 1];
            JObject _json = parseWWW(www, prefix_url);

            if (_json == null || _json["data"][prefix_url]["status"].Value<int>() != 1 && _json["data"][prefix_url]["status"].Value<int>() != 25)
            {
                connectionFailDialog(_json, prefix_url);
                if (_json == null)
                {
                    while (!_dialogOk)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                dLog.Debug("MSHttpPost Received (" + www.url + ") : \n" + _json);
                JToken curr;
                JToken block;

                if (_json["data"].Value<JObject>().TryGetValue("init", out block)) {

                    JObject ver = block["resourceVer"].ToObject<JObject>();

                    if(ver["version"] != null) {
                        string vs = ver["version"]["os"][dUtils.Platform].ToObject<string>();
                        int version = dUtils.VersionIntToString(vs);
                        int client = dUtils.VersionIntToString(MS.Version);

                        if (client < version)
                        {
                            PRUI.Instance.SetUITouch(true);

                            GameObject dialogObj = PRUI.Instance.AddDialog("PRDefaultDialog", this);
                            PRDefaultDialog dialog = dialogObj.GetComponent<PRDefaultDialog>();
                            dialog.initDialog("NEED_UPDATE|" + ver["app_url"]["os"][dUtils.Platform].Value<string>(), false, "このアプリは最新のバージョンではありません。\nお手数ですがアップデートをお願いいたします。");
                            
                            PRTutorialScene tutorial = FindObjectOfType<PRTutorialScene>();
                            if(tutorial != null){
                                PRTutorialScene.Instance.StartAnimation("ignore_enable");
                            }

                            www.Dispose();
                            Destroy(this);
                            yield break;
                        }
                    }

                    JObject _down = new JObject();

                    if(ver["resource"] != null){
                        JArray arr = new JArray();
                        string _cdn = ver["asset_cdn"].Value<string>();

						foreach (var item in ver["resource"][dUtils.Platform].ToObject<JObject>())
						{
							foreach (JObject item_ in item.Value.ToObject<JArray>())
							{
								JToken raw;

								if (block["stat"]["tutorial"].Value<int>() != -1 && item_.TryGetValue("t", out raw) && !raw.Value<bool>())
								{
									continue;
								}

								string url = _cdn + item_["url"].ToObject<string>();
								int version = item_["ver"].ToObject<int>();

								if (!Caching.IsVersionCached(url, version))
								{
									item_["type"] = "bundle";
									arr.Add(item_);
								}
								else
								{
									WWW _bdl = WWW.LoadFromCacheOrDownload(url, version);
									int cnt = 0;
									while (!_bdl.isDone && cnt++ <= 180 && _bdl.error == null)
									{
										yield return null;
									}

									if (_bdl == null || ((_bdl.error != null) && !_bdl.error.Contains("already")))
									{
										item_["type"] = "bundle";
										arr.Add(item_);
									}
									else
									{
										dAssetBundle.CachingAssetBundle(url, version, _bdl);
									}
								}
							}
						}

						if (arr.Count > 0)
						{
							_down["bundle"] = arr;
						}
					}

					if(ver["resource_version"] != null){
                        JObject vs = ver["resource_version"][dUtils.Platform].ToObject<JObject>();
                        int song_version = vs["song"].ToObject<int>();
                        int song_client = PlayerPrefs.GetInt(VERSION_TRACK, -1);
                        int pet_version = vs["pet"].ToObject<int>();
                        int pet_client = PlayerPrefs.GetInt(VERSION_PET, -1);
                        int card_version = vs["card"].ToObject<int>();
                        int card_client = PlayerPrefs.GetInt(VERSION_CARD, -1);
                        if (song_client < song_version || pet_client < pet_version || card_client < card_version)
                        {
                            JObject song = new JObject();
                            song["url"] = MS.URL("getgameinfo");
                            song["type"] = "gameinfo";
                            song["song_ver"] = song_version;
                            song["pet_ver"] = pet_version;
                            song["card_ver"] = card_version;
                            _down["gameinfo"] = song;
                        }
                    }

                    if (MSApplication.Instance.RequireAssetDownload()) {
                        JObject song = null;
                        if (!_down.TryGetValue("gameinfo", out curr))
                        {
                            song = new JObject();
                            song["url"] = MS.URL("getgameinfo");
                            song["type"] = "gameinfo";
                            _down["gameinfo"] = song;
                        } else {
                            song = curr.Value<JObject>();
                        }
                        if(!song.TryGetValue("song_ver", out curr)){
                            song["song_ver"] = -1;
                        }
                        if(!song.TryGetValue("pet_ver", out curr)){
                            song["pet_ver"] = -1;
                        }
                        if(!song.TryGetValue("card_ver", out curr)){
                            song["card_ver"] = -1;
                        }
                    }

                    if (_down.Count > 0) {
                        yield return StartCoroutine(WaitForDownload(_down));
                    }

					JToken attend;
					if (block.Value<JObject>().TryGetValue("attend", out attend))
					{
						if (attend.Type == JTokenType.Object)
						{
							string _json_path = dUtils.GetWritablePath(PR.PREF_ATTEND);

							using (StreamWriter file = File.CreateText(_json_path))
							{
								using (JsonTextWriter writer = new JsonTextWriter(file))
								{
									attend.WriteTo(writer);
								}
							}
						}
					}
				}

                if(_isLock == null || !_isLock.TryGetValue("account", out curr)){
                    MSAccount.Instance.SetValue(_json["data"].ToObject<JObject>());
                }
                if(_isLock == null || !_isLock.TryGetValue("deck", out curr)){
                    MSDeck.Instance.SetValue(_json["data"].ToObject<JObject>());
                }
                if(_isLock == null || !_isLock.TryGetValue("catalog", out curr)){
                    MSCatalog.Instance.SetValue(_json["data"].Value<JObject>());
                }
                if(_isLock == null || !_isLock.TryGetValue("shop", out curr)){
                    MSShop.Instance.SetValue(_json["data"].Value<JObject>());
                }

                PRUI.Instance.SetUITouch(true);
                _handler(_json["data"][prefix_url]["status"].Value<int>(), _json);
            }
        }
        else
        {
            PRUI.Instance.SetUITouch(true);
        }

        www.Dispose();
        Destroy(this);
	}

    private IEnumerator WaitForDownload(JObject down_list)
    {
        dLog.Debug("MSHttpPost Download Start : \n" + down_list);
        if (DownloadLayout == null)
        {
            DownloadLayout = Resources.Load("Connect/DownloadLayout") as GameObject;
        }
        if (_activeDownloadLayout == null)
        {
            _activeDownloadLayout = Instantiate(DownloadLayout) as GameObject;
        }
        _dialogOk = true;

        dHttpDownload download = _activeDownloadLayout.GetComponent<dHttpDownload>();

        int cur = 0, max = 0;
        string cdn = MS.ASSET_CDN;

        JToken gameinfo;
        if (down_list.TryGetValue("gameinfo", out gameinfo)) {
            JObject gameinfo_src = null;
            while(gameinfo_src == null){
                JObject _params = new JObject();
                _params["mscode"] = MS.Code;
                _params["deviceuid"] = SystemInfo.deviceUniqueIdentifier;
                _params["userid"] = MSAccount.Instance.UserID;

                string encodedText = dUtils.Base64Encode(_params.ToString());
                string md5_hash = dUtils.Md5(encodedText + md5_hash_key);

                WWWForm _www_form = new WWWForm();
                _www_form.AddField("data", encodedText);
                _www_form.AddField("chkSum", md5_hash);

                WWW www = new WWW(MS.URL("getgameinfo"), _www_form);
                yield return www;

                gameinfo_src = parseWWW(www, "getgameinfo");
                if(gameinfo_src == null){
                    connectionFailDialogWithSystem(null, "getgameinfo");
                    while (!_dialogOk)
                    {
                        yield return null;
                    }
                }
                www.Dispose();
            }

            string _json_path = dUtils.GetWritablePath(MS.AssetPath);

            using (StreamWriter file = File.CreateText(_json_path))
            {
                using (JsonTextWriter writer = new JsonTextWriter(file))
                {
                    gameinfo_src.WriteTo(writer);
                    cdn = gameinfo_src["data"]["getgameinfo"]["asset_cdn"].Value<string>();

                    PlayerPrefs.SetInt(VERSION_TRACK, gameinfo["song_ver"].Value<int>());
                    PlayerPrefs.SetInt(VERSION_CARD, gameinfo["card_ver"].Value<int>());
                    PlayerPrefs.SetInt(VERSION_PET, gameinfo["pet_ver"].Value<int>());
                }
            }

        }

        JToken bundle;
        if (down_list.TryGetValue("bundle", out bundle)) {
            JArray dl_list = bundle.ToObject<JArray>();
            max = dl_list.Count;

            foreach (JToken token in bundle)
            {
                string type = token["type"].ToObject<string>();
                string bdl_url = cdn + token["url"].ToObject<string>();
                int ver = dUtils.VersionIntToString(token["ver"].ToObject<string>());

                WWW asset = null;
                do
                {
                    do {
                        asset = WWW.LoadFromCacheOrDownload(bdl_url, ver);
                        while (!asset.isDone && asset.error == null) {
                            float percentage = (cur != 0) ? ((float)cur / (float)max) : 0f;
                            percentage += 1f / max * asset.progress;
                            download.Percentage = percentage;
                            yield return null;
                        }
                        
                        dLog.Debug("download error : " + asset.error);
                        if (asset == null || !asset.isDone || ((asset.error != null) && !asset.error.Contains("already")))
                        {
                            connectionFailDialogWithSystem(null, "assetbundle");
                            while (!_dialogOk)
                            {
                                yield return null;
                            }
                        }
                    } while (asset == null || !asset.isDone);
                } while (asset.error != null && !asset.error.Contains("already"));
                 
                dAssetBundle.CachingAssetBundle(bdl_url, ver, asset);

                cur++;
            }
        }
        download.Percentage = 1f;
        yield return new WaitForSeconds(1f);
        Destroy(_activeDownloadLayout);
        _activeDownloadLayout = null;

        MSApplication.Instance.RefreshData();
    }

    private void connectionFailDialog(JObject json, string prefix_url)
    {
        PRUI.Instance.SetUITouch(true);
        _dialogOk = false;
        JToken msg;
        int status =  (json==null)? -1 : json["data"][prefix_url]["status"].Value<int>();
        string msg_ = "通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。";
        if(json!=null && json["data"][prefix_url].Value<JObject>().TryGetValue("status_desc", out msg) && msg.Type == JTokenType.String)
        {
            msg_ = msg.Value<string>();
        }

        GameObject dialogObj = PRUI.Instance.AddDialog("PRDefaultDialog", this);
        PRDefaultDialog dialog = dialogObj.GetComponent<PRDefaultDialog>();
        dialog.initDialog("CONNECT_FAIL|"+status.ToString(), false, msg_);
        dLog.Warning("MSHttpPost Error : \n" + json);

        PRTutorialScene tutorial = FindObjectOfType<PRTutorialScene>();
        if (tutorial != null)
        {
            PRTutorialScene.Instance.StartAnimation("ignore_enable");
        }
    }

    public void dialogOkTouch(dPopupDialog dialog)
    {
        if(dialog.Type.Contains("CONNECT_FAIL"))
        {
            string[] _splits = dialog.Type.Split('|');
            int _status = -1;
            if (_splits.Length > 1){
                _status = System.Convert.ToInt32(_splits[1]);
            }
            if (_status == 100)
            {
                Application.LoadLevel("PRSplashScene");
            }
            
            PRTutorialScene tutorial = FindObjectOfType<PRTutorialScene>();
            if (tutorial != null)
            {
                if(tutorial.tutorial_step != 20){
                    PRTutorialScene.Instance.StartAnimation("ignore_disable");
                }
            }

            if (_status == -1)
            {
                retryConnect();
            }
            else
            {
                _dialogOk = true;
            }
        }
        else if (dialog.Type.Contains("NEED_UPDATE"))
        {
            string[] _splits = dialog.Type.Split('|');
            string _url = _splits[1];
            Application.OpenURL(_url);
        }
    }

    public void dialogCancelTouch(dPopupDialog dialog)
    {

    }

    private void connectionFailDialogWithSystem(JObject json, string prefix_url)
    {
        PRUI.Instance.SetUITouch(true);
        _dialogOk = false;
        JToken msg;
        int status = -1;
        string msg_ = "通信エラーが発生しました。\nしばらく時間をおいてから再度お試しください。";
        if (json != null && json["data"][prefix_url].Value<JObject>().TryGetValue("status_desc", out msg) && msg.Type == JTokenType.String)
        {
            msg_ = msg.Value<string>();
            status = json["data"][prefix_url]["status"].Value<int>();
        }
        dLog.Warning("MSHttpPost Error : \n" + json);

        AndroidMessage _alert = AndroidMessage.Create(string.Empty, msg_, "確認");
        _alert.addEventListener("complete", dialogClicked);
    }

    private void dialogClicked(UnionAssets.FLE.CEvent _event)
    {
        _dialogOk = true;
    }
}
