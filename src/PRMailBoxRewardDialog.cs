/*
 * Reward dialog opened after a claim. initReward picks between a single-item view with the
 * reward's image and description and a multi-item table whose cells come from the delegate methods
 * below, reading _arrReward. Both views get a looping fade and spin on the light image.
 */
using UnityEngine;
using System.Collections.Generic;

public class PRMailBoxRewardDialog : dPopupDialog, dTableViewDelegate
{
    public GameObject _viewMulti;
    public UnityEngine.UI.Image _imgItem;
    public UnityEngine.UI.Image _imgLight;
    public UnityEngine.UI.Text _txtDesc;

    [Header("TableView")]
    [Space(5)]
    public dTableView _tblView;
    public GameObject _cell;

    private List<PRGift.Object> _arrReward = new List<PRGift.Object>();

    void Start()
    {
        _tblView.Delegate = this;
    }

    #region // tableview Delegate
    public int GetCellCount()
    {
        if(_arrReward == null) return 0;
        return _arrReward.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = Instantiate(_cell) as GameObject;
        PRMailBoxRewardCell component = cell.GetComponent<PRMailBoxRewardCell>();

        component.SetCell(_arrReward[index]);

        return cell;
    }

    public void FocusCellIndex(int index)
    {

    }

    public void onCellClicked(dTableViewCell cell, int index)
    {

    }
    #endregion

    public void initReward(List<PRGift.Object> arr)
    {
        // Keeps the caller's list itself, so the table cells read whatever that list holds.
        _arrReward = arr;
        // Exactly one reward uses the large item view. Zero or several go to the table view.
        if(_arrReward.Count == 1) {
            _imgItem.gameObject.SetActive(true);
            _viewMulti.SetActive(false);

            PRGift.Object obj = _arrReward[0];

            // Appending string.Empty turns a null Descript into an empty string.
            _txtDesc.text = obj.Descript + string.Empty;

            if (obj.Type == PRGift.Type.CARD) {
                GameObject cell = getGameObject("PRCardTableViewCell");
                // Card and pet rewards are drawn as a half-scale card cell at (60, -60) inside the
                // item image rather than through its sprite.
                cell.transform.SetParent(_imgItem.transform, false);
                cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(60, -60);
                cell.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 1);

                PRCard card = PRDeck.Instance.GetConstCard(obj.GiftUID);
                cell.GetComponent<PRCardTableViewCell>().setCell(card);
            }
            else if (obj.Type == PRGift.Type.PET) {
                GameObject cell = getGameObject("PRCardTableViewCell");
                cell.transform.SetParent(_imgItem.transform, false);
                cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(60, -60);
                cell.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 1);

                PRPet pet = PRDeck.Instance.GetConstPet(obj.GiftUID);
                cell.GetComponent<PRCardTableViewCell>().setCell(pet);
            }
            else {
                _imgItem.sprite = obj.GetRewardSprite();
                _imgItem.SetNativeSize();
            }

            // Loops the item image in a ping-pong move toward (0, 310) through dAnimation.
            _imgItem.GetComponent<dAnimation>().MoveTo(1, new Vector3(0f, 310f), iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0);
        }
        else {
            _imgItem.gameObject.SetActive(false);
            _viewMulti.SetActive(true);
            // More than five rewards moves the table view up to y = 300.
            if(_arrReward.Count > 5) {
                _viewMulti.GetComponent<RectTransform>().localPosition = new Vector3(0f, 300f, 0f);
            }
            // Multi-reward claims show one fixed completion message instead of per-item text.
            _txtDesc.text = "一括受取を完了しました。";
            _tblView.invalidate();
        }

        // Both views get the light effect: a ping-pong fade and a looping 720° spin.
        _imgLight.GetComponent<dAnimation>().FadeTo(1, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0);
        _imgLight.GetComponent<dAnimation>().RotateTo(5, new Vector3(0f, 0f, 720f), iTween.LoopType.loop, iTween.EaseType.linear, string.Empty, null, 0);
    }
}
