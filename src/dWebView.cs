using UnityEngine;

public class dWebView : MonoBehaviour
{
	private WebViewObject _webViewObject;
	private string _strUrl;
	
	/// <summary>
	/// Must run before LoadUrl. vec4 holds the left, top, right and bottom margins, truncated to
	/// int.
	/// </summary>
	public void InitWebView( string url, Vector4 vec4 )
	{
		_strUrl = url;
		
		_webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();

		_webViewObject.Init( (msg) => 
		{
			dLog.Debug( string.Format("CallFromJS[{0}]", msg ) );
		});

		_webViewObject.SetMargins( (int)vec4.x, (int)vec4.y, (int)vec4.z, (int)vec4.w );
	}
	
	void Update()
	{
		// The Android back key arrives as KeyCode.Escape.
		if ( Application.platform == RuntimePlatform.Android 
			&& Input.GetKey(KeyCode.Escape))
		{
			RemoveWebView();
			return;
		}
	}

	public void LoadUrl()
	{
		_webViewObject.LoadURL( _strUrl );
		_webViewObject.SetVisibility( true );
	}

	/// <summary>
	/// Removes the whole host GameObject created in InitWebView, once: the back key may have
	/// removed it already.
	/// </summary>
	public void RemoveWebView()
	{
		if( _webViewObject != null ){
			Destroy( _webViewObject.gameObject );
		}
	}
}
