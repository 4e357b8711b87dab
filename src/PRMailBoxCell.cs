/*
 * One row of the mailbox list. SetCell keeps the gift and fills its icon, date and description.
 * Update rewrites the remaining-time label whenever the gap between the gift's expiry timestamp
 * and the account's current time changes. The accept button claims just this gift, and if the
 * claim returns status 1 or 26 with at least one reward, it opens the reward dialog and has the
 * open mailbox popup rebuild its list.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

public class PRMailBoxCell : dTableViewCell
{
    private PRGift.Object _obj;

    /// <summary>
    /// Starts at -1 so the first Update normally differs and writes the label.
    /// </summary>
    private double preExpireTime = -1;

    void Update()
    {
        if (_obj == null) return;

        double expireTime = _obj.ExpiredTS - MSAccount.Instance.RealTime;
        if (preExpireTime != expireTime) {
            preExpireTime = expireTime;
            UnityEngine.UI.Text txtExpireTime = transform.FindChild("txtExpireTime").GetComponent<UnityEngine.UI.Text>();
            TimeSpan ts = TimeSpan.FromSeconds(expireTime);
            string st = string.Empty;
            // Shows only the largest nonzero unit: 90000 s gives "1日" and 3000 s gives "50分".
            // Expired gifts (negative seconds) fall through to the "0分" text.
            if (ts.Days > 0) {
                st = string.Format("期限 あと{0}日", ts.Days);
            } else if (ts.Hours > 0) {
                st = string.Format("期限 あと{0}時", ts.Hours);
            } else if (ts.Minutes > 0) {
                st = string.Format("期限 あと{0}分", ts.Minutes);
            } else {
                st = string.Format("期限 あと0分");
            }
            txtExpireTime.text = st;
        }
    }

    public void SetCell(PRGift.Object obj, int index)
    {
        _obj = obj;
        UnityEngine.UI.Image imgBg = transform.FindChild("imgBg").GetComponent<UnityEngine.UI.Image>();
        // Alternating rows: even indexes hide the background and odd ones tint it pink.
        if(index %2 == 0) imgBg.gameObject.SetActive(false);
        else imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1);

        UnityEngine.UI.Image imgItem = transform.FindChild("imgItem").GetComponent<UnityEngine.UI.Image>();
        imgItem.sprite = obj.GetRewardSprite();
        imgItem.SetNativeSize();

        UnityEngine.UI.Text txtDate = transform.FindChild("txtDate").GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Text txtReward = transform.FindChild("txtReward").GetComponent<UnityEngine.UI.Text>();

        txtDate.text = obj.ReceivedDate;
        txtReward.text = obj.Descript;
    }

    public override void onClick ()
    {

    }

    public void btnAcceptTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        PRGift.Instance.ReceiveGift(_obj.UID, delegate(int status, JObject _json, System.Collections.Generic.List<PRGift.Object> arg) {
            // Statuses 1 and 26 are both handled as a successful claim; anything else does
            // nothing.
            if(status == 1 || status == 26) {
                if(arg.Count > 0) {
                    GameObject popupObj = PRUI.Instance.AddDialog("PRMailBoxRewardDialog");
                    popupObj.GetComponent<PRMailBoxRewardDialog>().initReward(arg);

                    // The open popup is found by type, whatever the cell's depth inside the table view.
                    FindObjectOfType<PRMailBoxPopup>().InitGift();
                }
            }
        });
    }
}
