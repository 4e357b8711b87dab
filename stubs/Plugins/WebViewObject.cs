// Stands in for the unity-webview plugin's WebViewObject: records the URL, margins and visibility asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public static readonly List<string> LoadedUrls = new List<string>();

	public string url;
	public int left, top, right, bottom;
	public bool visible;
	Action<string> _callFromJs;

	public void Init(Action<string> callFromJs) { _callFromJs = callFromJs; }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		LoadedUrls.Add(url);
	}

	public void SetVisibility(bool visible) { this.visible = visible; }
}
