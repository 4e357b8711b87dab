/*
 * Sends a typed coupon code to the server and opens one of two web pages from the social buttons.
 * On a successful redeem it clears the field and shows a dialog, and both link URLs are read from
 * the account's web view table.
 */
using UnityEngine;
using UnityEngine.UI;


using Newtonsoft.Json.Linq;

public class PRCodeView : dLayout
{
	public InputField _editCode;
	
	// BtnEvent
	public void btnRedeemTouch()
	{
		string _code = _editCode.text;
		// An empty field sends no request at all.
		if(_code.Length > 0)
		{

            var _data = new JObject();
            _data["coupon"] = _code;


			MSHttpPost.Post(MS.URL ("usecoupon"), _data, (int status, JObject _json) =>
			{
				if(status == 1)
				{
					// The field is cleared only when status is 1, so a rejected code stays in
					// place for editing.
					_editCode.text = string.Empty;
					
					var popupLayer = PRUI.Instance.AddDialog("PRDefaultDialog", null);
	                var dialog = popupLayer.GetComponent<PRDefaultDialog>();
	                dialog.initDialog(string.Empty, false, "コードの入力が完了しました。獲得したアイテムはギフトBOXで受け取れます。");
				}
			});
		}
	}
	
	public void btnSocialTouch(int index)
	{
		JObject webViewTable = PRAccount.Instance.WebViewTable;
		
		string url = string.Empty;
		if(index == 1)
		{
            // The notice page gets the user ID and MS.Code added as query parameters.
            url = string.Format("{0}?accountuid={1}&mscode={2}", webViewTable["notice"].Value<string>(), PRAccount.Instance.UserID, MS.Code);
			Debug.Log("urlNotice : " + url);
			
			PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_NOTICE, obj=>
			{	
				obj.GetComponent<PRWebView>().initWebView(url, PRWebView.WebViewType.NOTICE);
			});
		}
		else if(index == 2)
		{				
			string urlCommunity = webViewTable["wiki"].Value<string>();
			Debug.Log("urlCommunity : " + urlCommunity);
			
			var popupLayer = PRUI.Instance.AddPopup("PRFullWebPopup");
			popupLayer.GetComponent<PRFullWebPopup>().InitWebView(urlCommunity);
		}
	}
}
