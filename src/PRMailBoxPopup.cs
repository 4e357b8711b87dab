/*
 * Mailbox popup that serves as its own table view delegate. Awake registers it and asks PRGift to
 * refresh, and on status 1 InitGift copies the gift list, trims it, toggles the empty label, and
 * invalidates the table so it asks again for count and cells. Receive-all claims every gift, and
 * if the call succeeds with rewards it opens the reward dialog and rebuilds the list the same way.
 * Cells also call InitGift after claiming one gift.
 */
using UnityEngine;
using System.Collections.Generic;

public class PRMailBoxPopup : dLayout, dTableViewDelegate
{
    public GameObject txtEmpty;
    public GameObject btnReceiveAll;

    [Header("TableView")]
    [Space(5)]
    public dTableView _tblView;
    public GameObject _cell;

    private List<PRGift.Object> _arrGift = new List<PRGift.Object>();

    void Awake()
    {
        _tblView.Delegate = this;

        PRGift.Instance.RefreshData(delegate(int status, Newtonsoft.Json.Linq.JObject _json, List<PRGift.Object> arg) {
            if(status == 1) {
                InitGift();
            }
        });
    }

    public void InitGift()
    {
        _arrGift = PRGift.Instance.GetGifts();
        // Keeps the first 71 entries: with 100 gifts, RemoveRange(71, 29) drops the rest. With 71
        // it removes none.
        if(_arrGift.Count > 70) {
            _arrGift.RemoveRange(71, _arrGift.Count -71);
        }

        if(_arrGift.Count == 0) {
            txtEmpty.SetActive(true);
            // Only the empty case touches the button. The non-empty branch leaves its enabled
            // state as it was.
            btnReceiveAll.GetComponent<UnityEngine.UI.Button>().enabled = false;
        }
        else {
            txtEmpty.SetActive(false);
        }

        _tblView.invalidate();
    }

    #region // tableview Delegate
    public int GetCellCount()
    {
        if(_arrGift == null) return 0;
        return _arrGift.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        // Each request builds a fresh copy of the cell template and passes the index for row
        // striping.
        GameObject cell = Instantiate(_cell) as GameObject;
        PRMailBoxCell component = cell.GetComponent<PRMailBoxCell>();

        component.SetCell(_arrGift[index], index);

        return cell;
    }

    public void FocusCellIndex(int index)
    {

    }

    public void onCellClicked(dTableViewCell cell, int index)
    {

    }
    #endregion

    public void btnCloseTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5f);
        PRUI.Instance.removePopup(gameObject, true);
    }

    public void btnReceiveAllTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        PRGift.Instance.ReceiveAllGifts(delegate(int status, Newtonsoft.Json.Linq.JObject _json, System.Collections.Generic.List<PRGift.Object> arg) {
            if(status == 1 || status == 26) {
                if(arg.Count > 0) {
                    GameObject popupObj = PRUI.Instance.AddDialog("PRMailBoxRewardDialog");
                    PRMailBoxRewardDialog component = popupObj.GetComponent<PRMailBoxRewardDialog>();
                    component.initReward(arg);

                    InitGift();
                }
            }
        });
    }
}
