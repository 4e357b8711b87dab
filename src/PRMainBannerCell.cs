/*
 * Banner cell that loads its image from the CDN. On click it opens a full-screen web popup at the
 * banner's link, with the user ID and MS.Code added as query parameters.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRMainBannerCell : dTableViewCell
{
    private PRMainView.MainBanner _banner;

    public void SetCell(PRMainView.MainBanner banner, int index)
    {
        _banner = banner;

        UnityEngine.UI.Image imgBanner = transform.FindChild("imgBanner").GetComponent<UnityEngine.UI.Image>();
        RectTransform rt = imgBanner.GetComponent<RectTransform>();
        imgBanner.GetComponent<dSprite>().LoadNetImage(MS.CDN + _banner.img, new Vector2(rt.rect.width, rt.rect.height));
    }

    public override void onClick ()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        // The link is followed by "?" directly, so these two parameters make up its query string.
        string url = string.Format("{0}?accountuid={1}&mscode={2}", _banner.link, PRAccount.Instance.UserID, MS.Code);
        Debug.Log("urlNotice : " + url);
        GameObject popupObj = PRUI.Instance.AddPopup("PRFullWebPopup");
        popupObj.GetComponent<PRFullWebPopup>().InitWebView(url);
    }
}
