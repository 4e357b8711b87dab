/*
 * Handles the main menu buttons. Each button passes an index, and btnMenuTouch turns it into a
 * sub-view, a dialog, a web page or a Google Play screen. The web pages take their base addresses
 * from the account's WebViewTable and add account and device details as query parameters.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PRMenuView : dLayout 
{
	public GameObject btnGameCenter;
	public GameObject btnGameCenter2;
	public GameObject btnAccount;
	public GameObject btnCoupon;
	
	void Awake() 
	{
		// The leaderboard button gets its sprite at runtime, and the account button is hidden for
		// users already signed in through SSO.
		btnGameCenter.GetComponent<Image>().sprite = dUtils.GetSpriteFindInTexture("Menu/Menu","menu_btn_google_leaderboard");
		btnGameCenter2.SetActive(true);
		if(PRAccount.Instance.UserSSO == true) btnAccount.SetActive(false);
	}

	public void btnMenuTouch(int index) 
	{
		// The button sound plays for every index, including an index the switch does not handle,
		// which opens nothing.
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

		JObject webview = PRAccount.Instance.WebViewTable;
		switch(index) 
		{
		case 1 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_COLLECT_1); break;
		case 2 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_FRIEND); break;
		case 3 :
			GameObject popupUser = PRUI.Instance.AddDialog("PRProfileDialog", null);
			popupUser.GetComponent<PRProfileDialog>().InitView(PRProfileDialog.ViewType.USER, null);
		break;

		case 4 : 
			// The notice address gets accountuid and mscode appended. For example, a base of "N",
			// UserID 42 and code "c" give "N?accountuid=42&mscode=c".
			string urlNotice = string.Format("{0}?accountuid={1}&mscode={2}", webview["notice"].Value<string>(), PRAccount.Instance.UserID, MS.Code);
			Debug.Log("urlNotice : " + urlNotice);
			// The callback runs with the new view's GameObject, and the address captured in it
			// loads there.
			PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_NOTICE, delegate(GameObject obj)
			{
				obj.GetComponent<PRWebView>().initWebView(urlNotice, PRWebView.WebViewType.NOTICE);
			});
		break;
		
		case 5 : 
			// Nine values are filled in order. jailbreak is always sent as false, and os is the
			// platform, a slash, then the system OS string with its spaces removed.
			string urlSupport = string.Format("{0}?lang={1}&email={2}&accountuid={3}&mscode={4}&version={5}&jailbreak={6}&os={7}&devicename={8}"
			                           , webview["support"].Value<string>(), dUtils.GetLanguage(), PRAccount.Instance.UserEmail, PRAccount.Instance.UserID, MS.Code, MS.Version, false, dUtils.GetPlatform()+"/"+SystemInfo.operatingSystem.Replace(" ",string.Empty)
			                           , SystemInfo.deviceModel);
			Debug.Log("urlSupport : " + urlSupport);
			PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_SUPPORT, delegate(GameObject obj)
			{
				obj.GetComponent<PRWebView>().initWebView(urlSupport, PRWebView.WebViewType.SUPPORT);
			});
		break;
		
		case 6 :
			string urlCommunity = webview["wiki"].Value<string>();
			Debug.Log("urlCommunity : " + urlCommunity);
			// The wiki address opens in a full-screen popup rather than a menu view, and no query
			// string is added.
			GameObject fullWebView = PRUI.Instance.AddPopup("PRFullWebPopup");
			fullWebView.GetComponent<PRFullWebPopup>().InitWebView(urlCommunity);
		break;

		case 7 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_LOGIN); break;
		case 8 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_SETTING); break;
		case 9 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_CODE); break;
		case 10 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_RANK); break;
		case 11 : SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI(); break;
		case 12 : SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI(); break;
		case 13 : PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_PRIVACY); break;
        }
	}	
}
