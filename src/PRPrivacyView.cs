/*
 * Opens one of three fixed legal pages in a full-screen web popup. The button passes an index: 1
 * opens the terms, 2 the privacy page and 3 the legal page.
 */
using UnityEngine;

public class PRPrivacyView : dLayout 
{
	public void btnPrivacyTouch(int index) 
	{
		string url = string.Empty;
		if(index == 1) url = "http://www.game-site.example/terms.php";
		else if(index == 2) url = "http://www.game-site.example/privacy.php";
		else if(index == 3) url = "http://www.game-site.example/law.php";
		
		GameObject fullWebView = PRUI.Instance.AddPopup("PRFullWebPopup");
		fullWebView.GetComponent<PRFullWebPopup>().InitWebView(url);	
	}
}
