/*
 * Shows one song's weekly ranking together with the player's own standing. InitView posts the song
 * id to the "songranking" endpoint, and on status 1 the callback fills _arrRank, _userRank and the
 * week end time, then updates the player panel and rebuilds the table. Update then counts down to
 * the week end, rewriting the label only when the remaining seconds change. The table view calls
 * back into this class as its delegate to build rows from _arrRank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Show Rank View
/// </summary>
public class PRShowRankView : dLayout, dTableViewDelegate
{
    #region COMPONENT
    /// <summary>
    /// The player's own panel; InitUser and Update find its labels by child path.
    /// </summary>
    public GameObject _viewUser;

    // RIGHT MENU
    [Space(5)]
    [Header("TableView")]
    public dTableView _tblView;
    public GameObject _cell;

    /// <summary>
    /// Rank Data
    /// </summary>
    List<Pair<int, PRFriend>> _arrRank = new List<Pair<int, PRFriend>>();
    #endregion

    /// <summary>
    /// User
    /// </summary>
    UserRank _userRank;

    /// <summary>
    /// UserRank is a struct, so this sets every field to zero. A rank of 0 is what InitUser treats
    /// as "no ranking data".
    /// </summary>
    void Awake()
    {
        // init data
        _userRank = new UserRank();
    }

    /// <summary>
    /// 남은 시간..
    /// </summary>
    long _weekTime = -1L;
    /// <summary>
    /// Holds the last remaining-seconds value written to the label, so Update redraws only when it
    /// changes. While _weekTime is still -1, no end time has arrived and Update does nothing.
    /// </summary>
    long _remainTime = -1L;

    void Update()
    {
        //  남은 시간을 체크해서 출력한다.
        if (_weekTime != -1L)
        {
            // Both values are treated as seconds. For example, a difference of 93784 gives 1 day,
            // 2 h, 3 min, 4 s, which is shown as "1:02:03" because seconds are not printed.
            long time = _weekTime - PRAccount.Instance.RealTime;

            if (time != _remainTime)
            {
                _remainTime = time;

                TimeSpan ts = TimeSpan.FromSeconds(_remainTime);

                Text lblTime = _viewUser.transform.FindChild("txtTime").GetComponent<Text>();
                lblTime.text = string.Format("終了まであと {0:0}:{1:00}:{2:00}", ts.Days, ts.Hours, ts.Minutes);
            }
        }
    }

    /// <summary>
    /// 정보 초기화
    /// </summary>
    /// <param name="track"></param>
    public void InitView(PRTrack track)
    {

        // The delegate is set before the request, so the invalidate in the callback can query this
        // view.
        _tblView.Delegate = this;

        JObject reqData = new JObject();
        reqData["songid"] = track.UID;

        dHttpPost.ResponseHandler cb = delegate(int status, JObject json) {

            // On any status other than 1, nothing is stored. The table stays empty and the player
            // panel keeps its prefab values.
            if (status == 1)
            {
                JToken jtoken;

                // JData를 수집한다.
                if (json["data"]["songranking"].Value<JObject>().TryGetValue("list", out jtoken) && jtoken.Type == JTokenType.Object)
                {
                    // 해당 오브젝트는 유저..
                    foreach (var arr in jtoken.Value<JObject>())
                    {
                        // Each "list" entry is keyed by a rank number in string form, and its
                        // value is the user object. "uid" is copied from "userid" before
                        // PRFriend.Init reads the object.
                        JObject objUser = arr.Value.ToObject<JObject>();
                        objUser["uid"] = arr.Value["userid"].Value<string>();
                        
                        PRFriend user = new PRFriend();
                        user.Init(objUser, PRFriend.FTYPE.FORRANK);

                        Pair<int, PRFriend> pair = new Pair<int, PRFriend>();
                        // Key "3" becomes rank 3. A key that is not numeric makes Convert.ToInt32
                        // throw, which ends the callback.
                        pair.First = Convert.ToInt32(arr.Key);
                        pair.Second = user;

                        // Rows are appended in the JSON object's key order and are not sorted
                        // afterwards.
                        _arrRank.Add(pair);
                    }
                }

                
                // 나에 대한 Rank를 가져온다.
                if (json["data"]["songranking"].Value<JObject>().TryGetValue("myrank", out jtoken) && jtoken.Type == JTokenType.Object)
                {
                    // The key of the "myrank" object is the player's rank. If there are several
                    // keys, the last one wins.
                    foreach (var obj in jtoken.Value<JObject>())
                    {
                        _userRank.rank = Convert.ToInt32(obj.Key.ToString());

                        // The percentage is read as an int and stored in the float field.
                        _userRank.percent = obj.Value["percentage"].Value<int>();
                        _userRank.score = obj.Value["score"].Value<int>();
                        _userRank.jump = obj.Value["jump"].Value<int>();
                    }

                }

                // 남은 시간 -----------------------------------------
                if (json["data"]["songranking"].Value<JObject>().TryGetValue("weeklimit", out jtoken))
                {
                    // The "weeklimit" value becomes the countdown target that Update compares with
                    // the account's real time.
                    _weekTime = jtoken.Value<int>();
                }

                // 내 정보 업데이트기
                InitUser();

                // Rebuilds the table now that _arrRank holds the received rows.
                _tblView.invalidate();
            }
        };

        // 서버로 요청..
        MSHttpPost.Post(MS.URL("songranking"), reqData, cb);
    }

    /// <summary>
    /// Fills the player panel. It takes the thumbnail from the first card of the first deck unit,
    /// so that card must exist. When rank is 0, it shows dashes and hides score and jump.
    /// </summary>
    private void InitUser()
    {
        // 자기 연결된 캐릭터 정보 가져와서..
        PRCard unitCard = PRDeck.Instance.Units[0].Deck[0];

        GameObject viewIcon = _viewUser.transform.FindChild("imgProfile").gameObject;
        unitCard.GetThumbnail(viewIcon.gameObject);

        Text lblRank = _viewUser.transform.FindChild("imgRank/txtRank").GetComponent<Text>();
        Text lblPercent = _viewUser.transform.FindChild("imgRank/txtPercent").GetComponent<Text>();
        dNumber ndScore = _viewUser.transform.FindChild("numScore").GetComponent<dNumber>();
        dNumber ndJump = _viewUser.transform.FindChild("numJump").GetComponent<dNumber>();

        // 랭킹데이터가 있는 경우
        if (_userRank.rank != 0)
        {
            lblRank.text = _userRank.rank.ToString();
            // For example, a percent of 12 is shown as "12%".
            lblPercent.text = _userRank.percent.ToString() + "%";
            ndScore.initNumber(_userRank.score);
            ndJump.initNumber((ulong)_userRank.jump);
        }
        else
        {
            // 랭킹데이터가 없는 경우
            lblRank.text = "-";
            lblPercent.text = "- %";
            // Score and jump are hidden rather than shown as zero when there is no ranking.
            ndScore.gameObject.SetActive(false);
            ndJump.gameObject.SetActive(false);
        }

    }

    #region NGUI Table View Delegte

    public int GetCellCount()
    {
        // This is 0 until a successful response has filled the list.
        return _arrRank.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = Instantiate(_cell) as GameObject;

        PRShowRankCell cellScript = cell.GetComponent<PRShowRankCell>();

        cellScript.SetCell(_arrRank[index], index);

        return cell;
    }

    public void FocusCellIndex(int index)
    {

    }

    public void onCellClicked(dTableViewCell cell, int index)
    {

    }

    #endregion

    /// <summary>
    /// The player's own ranking as parsed from "myrank". Zero-initialised fields mean no data was
    /// received.
    /// </summary>
    private struct UserRank
    {
        public int rank;
        public float percent;
        public int score;
        public int jump;
    }



}
