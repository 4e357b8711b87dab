/*
 * Lists invitable friends in a table view and acts as the table's delegate. Awake loads the friend
 * array from the catalog and invalidates the table. The table then asks for the cell count, cell
 * size and cells, and each cell is a new copy of the _cell prefab filled by
 * PRShowFriendCell.SetCell.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Friend 랭킹
/// </summary>
public class PRShowFriendView : dLayout, dTableViewDelegate
{
    #region component
    [Header("TableView")]
    [Space(5)]
    public dTableView _tblView;
    public GameObject _cell;
    #endregion

    /// <summary>
    /// May be null, in which case GetCellCount reports zero rows.
    /// </summary>
    PRFriend[] _arrFriend;

    void Awake()
    {
        _arrFriend = PRCatalog.Instance.GetInviteFriends();

        // The delegate must be set before invalidate, because invalidate makes the table query
        // this view.
        _tblView.Delegate = this;
        _tblView.invalidate();
    }

    #region NGUI Talbe View Delegate

    public int GetCellCount()
    {
        if (_arrFriend == null)
            return 0;

        return _arrFriend.Length;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = Instantiate(_cell) as GameObject;

        PRShowFriendCell cellScript = cell.GetComponent<PRShowFriendCell>();

        cellScript.SetCell(_arrFriend[index], index);

        // 첫번째 Friend면 튜토리얼 애니메이션 실행...
        if (index == 0 && PRAccount.Instance.TutorialStep != -1)
        {
            // This runs every time cell 0 is built while a tutorial step is active (TutorialStep
            // other than -1), advancing the tutorial one animation each time.
            PRTutorialScene.Instance.NextAnimation();
        }

        return cell;
    }

    public void FocusCellIndex(int index)
    {

    }

    public void onCellClicked(dTableViewCell cell, int index)
    {

    }


    #endregion
}
