/*
 * Screen for choosing a deck unit before a show. The table lists the units, and FocusCellIndex
 * stores the chosen index and refreshes the unit name, first-card skill and the three largest
 * brand totals over the unit's cards plus the friend card. Play checks that the unit has a first
 * card, selects the unit, asks the catalog to start the game, and starts a 2-second timer. Update
 * switches to the loading scene only after both the server callback (status 1) and the timer have
 * set their flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRShowUnitView : dLayout, dTableViewDelegate
{
    /// <summary>
    /// _viewStats are the three parent slots. _stats receives the stat images created in Start, and
    /// initTotalStat updates those images in place.
    /// </summary>
    public GameObject[] _viewStats = new GameObject[3];
    public GameObject[] _stats = new GameObject[3];

    public Text _lblUnitName;
    public Text _lblUserSkillName;
    public Text _lblUserSkill;
    public Text _lblFriendSkill;
    public Text _lblFriendSkillName;
    public GameObject _viewFriendThumb;
    public GameObject _viewFriendStat;

    PRDeck.Unit[] _unit;
    /// <summary>
    /// Stays 0 until the table reports a focused cell. refreshInfo, initTotalStat and btnPlayTouch
    /// all use it as the index into _unit.
    /// </summary>
    int _unitIndex;

    /// <summary>
    /// The selected friend's main card. When it is null, the friend's stats are left out of the
    /// totals and the friend views keep their defaults.
    /// </summary>
    PRCard _cardFriend;

    /// <summary>
    /// Reused for each unit and cleared at the start of every initTotalStat call.
    /// </summary>
    List<Pair<PR.Brand, int>> _arrTotalStat = new List<Pair<PR.Brand, int>>();

    #region COMPONENT
    // RIGHT MENU
    [Space(5)]
    [Header("TableView")]
    public dTableView _tblView;
    public GameObject _cell;
    #endregion

    void Start()
    {
        _unit = PRDeck.Instance.Units;

        // Creates three placeholder images (COOL, 0) so the slots exist before any unit is
        // focused.
        for (int i = 0; i < 3; i++)
        {
            _stats[i] = PR.GetStatusImage(PR.Brand.COOL, 0);
            _stats[i].transform.SetParent(_viewStats[i].transform, false);
        }

        _cardFriend = PRCatalog.Instance.GameData.Friend.Main_card;
        // Without a friend card, the friend skill labels, thumbnail and stat view keep their
        // prefab values.
        if (_cardFriend != null)
        {
            _lblFriendSkill.text = _cardFriend.Skill.Descript;
            _lblFriendSkillName.text = _cardFriend.Skill.Name;

            _cardFriend.GetThumbnail(_viewFriendThumb);

            PR.Status stat = _cardFriend.Status[0];
            GameObject stat_Obj = PR.GetStatusImage(stat.Brand, stat.Value);
            stat_Obj.transform.SetParent(_viewFriendStat.transform, false);
        }

        // The delegate must be set before invalidate so the table can query the unit count and
        // cells.
        _tblView.Delegate = this;
        _tblView.invalidate();

        // 튜토리얼 스텝
        if (PRAccount.Instance.TutorialStep != -1)
        {
            // Advances the tutorial one step when this view starts during a tutorial (TutorialStep
            // other than -1).
            PRTutorialScene.Instance.NextAnimation();
        }
    }

    #region NGUI Table View Delegate

    public int GetCellCount()
    {
        // One row per deck unit.
        return _unit.Length;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        GameObject cell = Instantiate(_cell) as GameObject;

        PRShowUnitCell cellScript = cell.GetComponent<PRShowUnitCell>();

        cellScript.SetCell(_unit[index]);

        return cell;
    }

    public void FocusCellIndex(int index)
    {
        // This is the only place that changes _unitIndex, so the refresh and any later play use
        // the unit last focused by the table.
        _unitIndex = index;

        // refresh..
        refreshInfo();
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {

    }

    #endregion

    /// <summary>
    /// _tblView가 움직일때마 캐릭터 변경..
    /// </summary>
    private void refreshInfo()
    {
        // Deck[0] is the unit's first card. When it is null, the skill labels fall back to empty
        // text and the no-skill message.
        PRDeck.Unit target = _unit[_unitIndex];

        _lblUnitName.text = target.Name;
        PRCard unitCard = target.Deck[0];

        if (unitCard != null)
        {
            _lblUserSkill.text = unitCard.Skill.Descript;
            _lblUserSkillName.text = unitCard.Skill.Name;
        }
        else
        {
            _lblUserSkill.text = string.Empty;
            _lblUserSkillName.text = "スキルがありません。";
        }

        // stat init..
        initTotalStat();
    }

    /// <summary>
    /// 선택된 유닛을 가지고 계산한다.
    /// </summary>
    private void initTotalStat()
    {
        // Clears the list so totals from the previously focused unit don't carry over.
        _arrTotalStat.Clear();

        PRDeck.Unit target = _unit[_unitIndex];

        // The loop stops at the first empty slot. With Deck [A, null, C], only A's stats are
        // counted.
        for (int i = 0; i <= 2; i++)
        {
            PRCard card = target.Deck[i];
            if (card == null)
            {
                break;
            }

            foreach (PR.Status stat in card.Status)
            {
                bool isExist = false;

                // Stats of the same brand are summed into one entry. For example, a COOL 10 card
                // and a COOL 7 card give a single COOL 17 entry, and an unseen brand adds a new
                // entry.
                foreach(var ps in _arrTotalStat)
                {
                    if (ps.First == stat.Brand)
                    {
                        ps.Second += stat.Value;

                        isExist = true;
                    }
                }

                if (!isExist)
                {
                    Pair<PR.Brand, int> pair = new Pair<PR.Brand, int>();

                    pair.First = stat.Brand;
                    pair.Second = stat.Value;

                    _arrTotalStat.Add(pair);
                }
            }
        }

        // 친구 스텟
        if (_cardFriend != null)
        {
            // The friend card's stats are merged into the same totals in the same way.
            foreach (PR.Status stat in _cardFriend.Status)
            {
                bool isExist = false;

                foreach (var ps in _arrTotalStat)
                {
                    if (ps.First == stat.Brand)
                    {
                        ps.Second += stat.Value;

                        isExist = true;
                    }
                }

                if (!isExist)
                {
                    Pair<PR.Brand, int> pair = new Pair<PR.Brand, int>();

                    pair.First = stat.Brand;
                    pair.Second = stat.Value;

                    _arrTotalStat.Add(pair);
                }
            }
        }

        // Sorts by total, largest first. List.Sort is not stable, so equal totals may appear in
        // any order.
        _arrTotalStat.Sort(delegate(Pair<PR.Brand, int> x, Pair<PR.Brand, int> y)
        {
            if (x.Second == y.Second) { return 0; } else if (x.Second > y.Second) { return -1; } else { return 1; };
        });

        // With fewer than three distinct brands across the unit and friend, the remaining slots
        // show the placeholder value.
        for(int i=0;i<3;i++)
        {
            // Slots 0 to 2 show the three largest totals in order.
            PRStatImage _Stat = _stats[i].GetComponent<PRStatImage>();
            if (i < _arrTotalStat.Count)
            {
                var stat = _arrTotalStat[i];
                _Stat.setInfo(stat.First, stat.Second);
            }
            else
            {
                _Stat.setInfo(PR.Brand.COOL, 0);
            }
        }
    }

    /// <summary>
    /// 플레이 버튼을 누르면 게임 시작이야..!!!!
    /// </summary>
    public void btnPlayTouch()
    {
        // Touch input is turned off as soon as play is pressed, and main music stops before the
        // start effect plays.
        PRUI.Instance.SetUITouch(false);

        PRUISound.Instance.stopMainMusic();
        PRUISound.Instance.playEffect(PRUISound.Effect.Eft_playlist_gamestart);

        // 데이터 확인을 해봐...
        PRDeck.Unit target = _unit[_unitIndex];

        // A unit whose first card is empty cannot start. It shows the dialog and returns, so no
        // flags are set and no timer runs.
        PRCard unitCard = target.Deck[0];

        // 유닛이 하나도 없는 경우
        if (unitCard == null)
        {
            GameObject obj = PRUI.Instance.AddDialog("PRDefaultDialog", null, true);
            PRDefaultDialog script = obj.GetComponent<PRDefaultDialog>();
            script.initDialog(string.Empty, false, "１人以上のメンバーがユニットに所属された場合、プリズムショーを開始することができます。");
            return;
        }
        else
        {
            #region ALGORITM GAME START
            // 선택한 Unit
            PRCatalog.Instance.SelectUnit(_unitIndex);

            // 선택하고 최종 데이터 확인 요청
            PRCatalog.Instance.PlayGame(delegate(int status, JObject json, MSStoreData result)
            {
                // Only status 1 sets connectOK. Any other status leaves it false, so Update never
                // changes scenes for this attempt.
                if (status == 1)
                {
                    // 2연결이 맺어짐..
                    Debug.Log("ConnnectOk");
                    connectOK = true;

                    PRUI.Instance.SetUITouch(false);
                }
            });

            // 2012.05.01 2초간 waiting한다.
            dTimer waitTimer = new dTimer(2.0f, false, delegate(int repeatCount, dTimer runTimer)
            {
                // 2타이머 종료..
                Debug.Log("TimerOk");
                // The timer sets its flag after 2 seconds whatever the server is doing, so the
                // scene never changes sooner than that.
                timerOK = true;
            });

            // The timer runs as a coroutine of this component, so it stops if the object is
            // deactivated or destroyed before it fires.
            StartCoroutine(waitTimer.Start());
            #endregion
        }
    }

    /// <summary>
    /// Set by the PlayGame callback and the wait timer, and checked together in Update.
    /// </summary>
    bool connectOK = false;
    bool timerOK = false;

    
    void Update()
    {
        // Whichever flag is set last triggers the change. For example, if the server answers at
        // 0.5 s and the timer fires at 2 s, the switch happens on the first frame after 2 s.
        if (connectOK && timerOK)
        {
            Debug.Log("Connect & Timer OK");
            // Both flags are reset before the view change, so the change starts only once.
            connectOK = false;
            timerOK = false;

            PRUI.Instance.ChangeGameView(delegate(GameObject obj) {

                // 로딩음악이 시작되므로.. 메인 음악 제거..
                PRUISound.Instance.Release();

                // Sound is released inside the view-change callback, just before the loading scene
                // is loaded by name.
                Application.LoadLevel("PRGameLoadingScene");
            });
        }
    }
}
