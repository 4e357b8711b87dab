/*
 * Shows a web page in a native web view placed inside this layout, and removes that view when the
 * layout is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRWebView : dLayout 
{
    #region public
	public enum WebViewType {SUPPORT, NOTICE, COMMUNITY}
	public Image imgTitle;
    #endregion

    #region private 
	private string _url;
	private WebViewType _type;
    #endregion
		
	public void initWebView(string url, WebViewType type)
	{		
		_url = url;
		_type = type;
	
		// The four margins are converted from screen to canvas size to give the web view's rect.
		Vector4 rect = dUtils.GetSizeScreenToCanvas(30, 295, 30, 185);
 
		dWebView webView = gameObject.AddComponent<dWebView>();
		webView.InitWebView(url, rect);
		webView.LoadUrl();
	}

	void OnDestroy()
	{
		// A component exists only if initWebView ran. Removing it here keeps the native view from
		// outliving the layout.
		dWebView webView = GetComponent<dWebView>();
                
        if (webView != null)
        {
            webView.RemoveWebView();
        }
	}
}
