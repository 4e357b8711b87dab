/*
 * Loads the friend list from the server once at start and shows it in one table made of three
 * groups: pending requests, current friends and sent invites, in that order. Each group is sorted
 * on its own by rank or last play time, ascending or descending, and the groups are then joined
 * into the combined list that the table reads. The accept, delete, reject and cancel requests edit
 * the matching group only after the server answers. Each of them then calls SortFriend, which
 * rebuilds the combined list, redraws the table and refreshes the counts. The sort buttons flip
 * the shared sort state and sort again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Serves as its own table data source and as the sort delegate for the sort buttons.
/// </summary>
public class PRFriendView : dLayout, PRSortDelegate, dTableViewDelegate
{

    /// <summary>
    /// The shown friend count and maximum are refreshed from PRAccount on every SortFriend call.
    /// </summary>
    public dNumber numFCount, numFMaxCount;

    public GameObject btnType;
    public GameObject btnUpper;
    public enum SortType
    {
        RANK,
        LOGINTIME
    }
    /// <summary>
    /// Shared by all three group sorts. It is never set at declaration, so it starts at RANK, the
    /// enum's first member.
    /// </summary>
    SortType _sortType;
    /// <summary>
    /// true sorts ascending, false (the start value) descending.
    /// </summary>
    bool _sortUpper = false;

    [Header("TableView")][Space(5)]
    public dTableView _tblView;
    public GameObject _cell;

    List<PRFriend> arrFriendCurrent = new List<PRFriend>();
    public List<PRFriend> arrFriendInvite = new List<PRFriend>();
    List<PRFriend> arrFriendRequest = new List<PRFriend>();
    /// <summary>
    /// The combined list the table reads by cell index: requests, then friends, then invites.
    /// </summary>
    List<PRFriend> arrFriendTotal = new List<PRFriend>();

    // Use this for initialization
    void Start()
    {
        // The table reads its cell count and cells from this view.
        _tblView.Delegate = this;
        MSHttpPost.Post(MS.URL("friendlist"), null, delegate (int status, Newtonsoft.Json.Linq.JObject json)
        {
            if(status == 1)
            {
                // Only a status of 1 fills the groups. On any other status the lists stay empty
                // and nothing is drawn.
                InitFriend(json);
            }
        });
    }

    private void InitFriend(Newtonsoft.Json.Linq.JObject json)
    {
        // The friendlist object holds up to three sections, request, list and invite, each an
        // object keyed by user ID.
        var friendListJson = json["data"]["friendlist"].ToObject<Newtonsoft.Json.Linq.JObject>();

        //承認が必要なフレンド登録申請
        Newtonsoft.Json.Linq.JToken container;
        // A section is read only when it is present and is an object. A missing section, or one of
        // another JSON type, leaves its group empty.
        if (friendListJson.Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("request", out container) && container.Type == Newtonsoft.Json.Linq.JTokenType.Object)
        {
            foreach (var obj in container.Value<Newtonsoft.Json.Linq.JObject>())
            {
                //UIDをもっていない
                var defaultJson = obj.Value.ToObject<Newtonsoft.Json.Linq.JObject>();
                // The entry's key is written into the uid field so that PRFriend.Init can read it
                // as part of the object.
                defaultJson["uid"] = obj.Key;

                PRFriend friend = new PRFriend();
                friend.Init(defaultJson, PRFriend.FTYPE.REQUEST);
                // Groups are appended to without being cleared first.
                arrFriendRequest.Add(friend);
            }
        }

        //フレンド
        if (friendListJson.Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("list", out container) && container.Type == Newtonsoft.Json.Linq.JTokenType.Object)
        {
            foreach (var obj in container.Value<Newtonsoft.Json.Linq.JObject>())
            {
                //UIDをもっていない
                var defaultJson = obj.Value.ToObject<Newtonsoft.Json.Linq.JObject>();
                defaultJson["uid"] = obj.Key;

                PRFriend friend = new PRFriend();
                friend.Init(defaultJson, PRFriend.FTYPE.FRIEND);
                arrFriendCurrent.Add(friend);
            }
        }

        //招待中
        if (friendListJson.Value<Newtonsoft.Json.Linq.JObject>().TryGetValue("invite", out container) && container.Type == Newtonsoft.Json.Linq.JTokenType.Object)
        {
            foreach (var obj in container.Value<Newtonsoft.Json.Linq.JObject>())
            {
                //UIDをもっていない
                var defaultJson = obj.Value.ToObject<Newtonsoft.Json.Linq.JObject>();
                defaultJson["uid"] = obj.Key;

                PRFriend friend = new PRFriend();
                friend.Init(defaultJson, PRFriend.FTYPE.INVITE);
                arrFriendInvite.Add(friend);
            }
        }

        // SortFriend, called at the end, clears and rebuilds this list again in sorted order.
        arrFriendTotal.Clear();
        foreach (PRFriend friend in arrFriendRequest)
        {
            arrFriendTotal.Add(friend);
        }
        foreach (PRFriend friend in arrFriendCurrent)
        {
            arrFriendTotal.Add(friend);
        }
        foreach (PRFriend friend in arrFriendInvite)
        {
            arrFriendTotal.Add(friend);
        }
        
        SortFriend();
    }

    /// <summary>
    /// Sorts each group into a fresh copy, swaps the copy in, rebuilds the combined list and
    /// redraws. Example: ranks 3, 1, 2 with _sortUpper false give 3, 2, 1, and with true they give
    /// 1, 2, 3. Groups never mix, so every request row stays above every friend row whatever the
    /// ranks.
    /// </summary>
    public void SortFriend()
    {
        //Request

        if(arrFriendRequest != null)
        {
            List<PRFriend> arrFriendTmp = new List<PRFriend>();
            foreach (PRFriend friend in arrFriendRequest)
            {
                arrFriendTmp.Add(friend);
            }

            // The comparison reads _sortType and _sortUpper when it runs, so both must be set
            // before SortFriend is called.
            arrFriendTmp.Sort(delegate (PRFriend target1, PRFriend target2)
            {
                if (_sortType == SortType.RANK)
                {
                    if (_sortUpper)
                    {
                        return target1.Rank.CompareTo(target2.Rank);
                    }
                    else return target2.Rank.CompareTo(target1.Rank);
                }
                else
                {
                    if (_sortUpper)
                    {
                        // LOGINTIME compares LastPlayTS, and ascending puts the smallest value
                        // first.
                        return target1.LastPlayTS.CompareTo(target2.LastPlayTS);
                    }
                    else return target2.LastPlayTS.CompareTo(target1.LastPlayTS);
                }
            });


            // The field now points at the sorted copy; any other reference to the old list keeps
            // the old order.
            arrFriendRequest = arrFriendTmp;
        }
        
        //Current

        if(arrFriendCurrent != null)
        {
            List<PRFriend> arrFriendTmp = new List<PRFriend>();
            foreach (PRFriend friend in arrFriendCurrent)
            {
                arrFriendTmp.Add(friend);
            }
            arrFriendTmp.Sort(delegate (PRFriend target1, PRFriend target2)
            {
                if (_sortType == SortType.RANK)
                {
                    if (_sortUpper)
                    {
                        return target1.Rank.CompareTo(target2.Rank);
                    }
                    else return target2.Rank.CompareTo(target1.Rank);
                }
                else
                {
                    if (_sortUpper)
                    {
                        return target1.LastPlayTS.CompareTo(target2.LastPlayTS);
                    }
                    else return target2.LastPlayTS.CompareTo(target1.LastPlayTS);
                }
            });

            arrFriendCurrent = arrFriendTmp;
        }

        //Invite

        if(arrFriendInvite != null)
        {
            List<PRFriend> arrFriendTmp = new List<PRFriend>();
            foreach (PRFriend friend in arrFriendInvite)
            {
                arrFriendTmp.Add(friend);
            }

            arrFriendTmp.Sort(delegate (PRFriend target1, PRFriend target2)
            {
                if (_sortType == SortType.RANK)
                {
                    if (_sortUpper)
                    {
                        return target1.Rank.CompareTo(target2.Rank);
                    }
                    else return target2.Rank.CompareTo(target1.Rank);
                }
                else
                {
                    if (_sortUpper)
                    {
                        return target1.LastPlayTS.CompareTo(target2.LastPlayTS);
                    }
                    else return target2.LastPlayTS.CompareTo(target1.LastPlayTS);
                }
            });

            arrFriendInvite = arrFriendTmp;
        }

        

        // The order of these three loops sets the group order in the table.
        arrFriendTotal.Clear();
        foreach (PRFriend friend in arrFriendRequest)
        {
            arrFriendTotal.Add(friend);
        }
        foreach (PRFriend friend in arrFriendCurrent)
        {
            arrFriendTotal.Add(friend);
        }
        foreach (PRFriend friend in arrFriendInvite)
        {
            arrFriendTotal.Add(friend);
        }

        // The table redraws from arrFriendTotal, so the combined list has to be rebuilt before
        // this call.
        _tblView.invalidate();

        int count = PRAccount.Instance.CountOfFriend;
        // A friend count of -1 is shown as 0.
        if (count == -1) count = 0;
        numFCount.initNumber(count);
        numFMaxCount.initNumber(PRAccount.Instance.CountOfFriendDeckCount);
    }


    //通信系
    #region フレンドApi

    public void httpFriendAccept(PRFriend friend)
    {
        var data = new Newtonsoft.Json.Linq.JObject();
        // Each friend request sends only the friend's UserID, under the key friendid.
        data["friendid"] = friend.UserID;

        MSHttpPost.Post(MS.URL("accept"), data, delegate (int status, Newtonsoft.Json.Linq.JObject json)
        {
            if (status == 1)
            {
                //フレンドに追加
                friend.FType = PRFriend.FTYPE.FRIEND;
                // On success the friend moves from the request group to the friend group, with its
                // type changed to match.
                arrFriendCurrent.Add(friend);
                arrFriendRequest.Remove(friend);

                GameObject objDialog = PRUI.Instance.AddDialog("PRDefaultDialog", null);
                objDialog.GetComponent<PRDefaultDialog>().initDialog(string.Empty, false, "友達が追加されました。");
            }
            else
            {
                GameObject objDialog = PRUI.Instance.AddDialog("PRDefaultDialog", null);
                objDialog.GetComponent<PRDefaultDialog>().initDialog(string.Empty, false, "失敗しました。");
            }

            // Runs after both success and failure, so the table and counts are redrawn either way.
            SortFriend();
        });
    }

    public void httpFriendDelete(PRFriend friend)
    {
        var data = new Newtonsoft.Json.Linq.JObject();
        data["friendid"] = friend.UserID;

        MSHttpPost.Post(MS.URL("remove"), data, delegate (int status, Newtonsoft.Json.Linq.JObject _json)
        {
            if (status == 1)
            {
                // Delete, reject and cancel change their group only when status is 1. On failure
                // the lists stay as they were and no dialog is shown.
                arrFriendCurrent.Remove(friend);
                SortFriend();
            }
        });
    }

    public void httpFriendReject(PRFriend friend)
    {
        var data = new Newtonsoft.Json.Linq.JObject();
        data["friendid"] = friend.UserID;

        MSHttpPost.Post(MS.URL("reject"), data, delegate (int status, Newtonsoft.Json.Linq.JObject _json)
        {
            if (status == 1)
            {
                arrFriendRequest.Remove(friend);
                SortFriend();
            }
        });
    }

    public void httpFriendCancel(PRFriend friend)
    {
        var data = new Newtonsoft.Json.Linq.JObject();
        data["friendid"] = friend.UserID;

        MSHttpPost.Post(MS.URL("cancel"), data, delegate (int status, Newtonsoft.Json.Linq.JObject _json)
        {
            if (status == 1)
            {
                arrFriendInvite.Remove(friend);
                SortFriend();
            }
        });
    }
    #endregion

    //検索から来る
    #region Friend検索
    public void btnSearchTouch()
    {
        // The search view is given this view as its parent once it has been added.
        PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_FRIEND_SEARCH, delegate (GameObject addView)
        {
            //フレンド検索

            addView.GetComponent<PRFriendSearchView>().parent = this;
        });
    }
    #endregion

    public void btnRankTouch()
    {
        // Flips between the two sort keys, swaps the button sprite to match the new key, then
        // re-sorts.
        if (_sortType == SortType.RANK)
        {
            _sortType = SortType.LOGINTIME;

            //ログイン
            btnType.GetComponent<Image>().sprite = dUtils.GetSpriteFindInTexture("Menu/Menu", "menu_btn_friend_playtime");
        }
        else
        {
            _sortType = SortType.RANK;

            //ランク
            btnType.GetComponent<Image>().sprite = dUtils.GetSpriteFindInTexture("Menu/Menu", "menu_btn_friend_rank");
        }

        SortFriend();

    }

    public void btnUpTouch()
    {
        // Flips the direction; the up sprite marks ascending and the next sprite marks descending.
        _sortUpper = !_sortUpper;
        if (_sortUpper)
        {
            //上昇
            btnUpper.GetComponent<Image>().sprite = Resources.Load<Sprite>("Common/common_btn_up");
        }
        else
        {
            //下降
            btnUpper.GetComponent<Image>().sprite = Resources.Load<Sprite>("Common/common_btn_next");
        }

        SortFriend();
    }

    #region PRSortDelegate

    /// <summary>
    /// Called through PRSortDelegate with the tapped button's image. Type 0 flips the sort key and
    /// type 1 flips the direction, each also changing that image. Any other type only re-sorts.
    /// </summary>
    public void setSortType(Image imgBtn, int type)
    {
        switch (type)
        {
            //SortType
            case 0:
                if (_sortType == SortType.RANK) _sortType = SortType.LOGINTIME;
                else _sortType = SortType.RANK;

                switch (_sortType)
                {
                    case SortType.LOGINTIME: imgBtn.sprite = dUtils.GetSpriteFindInTexture("Menu/Menu", "menu_btn_friend_playtime"); break;
                    case SortType.RANK: imgBtn.sprite = dUtils.GetSpriteFindInTexture("Menu/Menu", "menu_btn_friend_rank"); break;
                }

                // Resizes the image to the native size of its new sprite.
                imgBtn.SetNativeSize();

                break;
            //Upper
            case 1:
                if (_sortUpper) _sortUpper = false;
                else _sortUpper = true;

                if (_sortUpper)
                {
                    //上昇
                    imgBtn.sprite = dUtils.GetSpriteFindInTexture("Common/Common", "common_btn_up");
                }
                else
                {
                    //下降
                    imgBtn.sprite = dUtils.GetSpriteFindInTexture("Common/Common", "common_btn_next");
                }
                break;
        }

        SortFriend();
    }

    #endregion


    #region dTableViewDelegate

    public int GetCellCount()
    {
        // A null list is reported as zero rows.
        if (arrFriendTotal == null) return 0;
        return arrFriendTotal.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    /// <summary>
    /// Builds a new cell from the template for each index and hands it this view along with the
    /// friend at that index of the combined list.
    /// </summary>
    public GameObject GetCell(int index)
    {
        GameObject obj = Instantiate(_cell) as GameObject;
        var cell = obj.GetComponent<PRFriendCell>();

        cell.SetCell(this, arrFriendTotal[index], index);

        return obj;
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }

    #endregion
}
