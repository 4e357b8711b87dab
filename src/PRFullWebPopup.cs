/*
 * Adds a dWebView component to the popup, loads the given URL in it, and removes that web view
 * when the popup is destroyed.
 */
using UnityEngine;

public class PRFullWebPopup : dPopupDialog
{
    public void InitWebView(string url)
    {
        Vector4 size = dUtils.GetSizeScreenToCanvas(0, 0, 0, 100);
        dWebView webView = gameObject.AddComponent<dWebView>();
        webView.InitWebView(url, size);
        webView.LoadUrl();
    }

    void OnDestroy()
    {
        dWebView webView = gameObject.GetComponent<dWebView>();
        webView.RemoveWebView();
    }
}
