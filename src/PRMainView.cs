/*
 * Drives the main screen: a banner table built from the account's banner table, up to three deck
 * card images, and the mail and message badges. Awake registers initBanner with PRAccount so the
 * banners rebuild when account data refreshes, and OnDestroy removes that registration. Update
 * polls both badge counts every frame and changes the UI only when a count differs from the last
 * one seen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PRMainView : dLayout, dTableViewDelegate
{
	public PRMainCardView _viewCardLayer;
	PRCard[] _cards;

	public GameObject viewBadgeMail;
	public GameObject viewBadgeMessage;

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;
	private List<MainBanner> arrBanner = new List<MainBanner>();

    /// <summary>
    /// One banner entry holding its numeric key, image string and link string; a copy is passed to
    /// each banner cell.
    /// </summary>
    public struct MainBanner
    {
        public int order;
        public string img;
        public string link;
    }

	// Use this for initialization
	void Awake ()
	{
		PRAccount.Instance.AddDelegate(this, new MSDelegateManager.RefreshDataDelegate(initBanner));
		initBanner();
		initCard();

		// The saved attendance file opens the attendance popup only when TutorialStep is -1. If
		// the file does not exist, Awake stops here.
		if(PRAccount.Instance.TutorialStep == -1)
		{
			string readPath = dUtils.GetWritablePath(PR.PREF_ATTEND);
			if(File.Exists(readPath) == false) return;
			using(StreamReader readerFile = File.OpenText(readPath))
			{
				using(JsonTextReader reader = new JsonTextReader(readerFile))
				{
					// The whole file is read as one JSON value, and the cast requires it to be an
					// object.
					JObject jsonDec = (JObject)JToken.ReadFrom(reader);
					PRUI.Instance.AddPopup("PRAttendanceView", true).
						GetComponent<PRAttendanceView>().setAttend(jsonDec);
				}
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		int mailCount = PRAccount.Instance.GetBadgeCount(MS.Badge.GIFT);
		if(preMailCount != mailCount)
		{
			preMailCount = mailCount;
			viewBadgeMail.transform.FindChild("txtBadge").GetComponent<Text>().text = mailCount.ToString();
			// A badge is hidden at zero and shown for any other count.
			if(mailCount == 0) viewBadgeMail.SetActive(false);
			else viewBadgeMail.SetActive(true);
		}

		int msgCount = PRAccount.Instance.GetBadgeCount(MS.Badge.MESSAGE);
		if(preMessageCount != msgCount)
		{
			preMessageCount = msgCount;
			viewBadgeMessage.transform.FindChild("txtBadge").GetComponent<Text>().text = msgCount.ToString();
			if(msgCount == 0) viewBadgeMessage.SetActive(false);
			else viewBadgeMessage.SetActive(true);
		}
	}

	/// <summary>
	/// The -1 start values make the first frame write both badges for any count of 0 or more.
	/// </summary>
	int preMailCount = -1;
	int preMessageCount = -1;
	void initBanner()
	{
		_tblView.Delegate = this;
		arrBanner.Clear();

		JObject json = PRAccount.Instance.BannerTable;
		// Each key under main must parse as an integer. Banners keep the JSON key order, because
		// order is stored but not sorted on here.
		foreach(var keyValue in json["main"].Value<JObject>())
        {
            MainBanner ban;
            ban = new MainBanner();
            ban.order = Convert.ToInt32(keyValue.Key);
            ban.img = keyValue.Value["img"].Value<string>();
            ban.link = keyValue.Value["link"].Value<string>();
            arrBanner.Add(ban);
        }
        // Redraws the table after the list has been rebuilt.
        _tblView.invalidate();
	}

	void OnDestroy()
	{
		PRAccount.Instance.RemoveDelegate(this);
	}

    public GameObject[] _viewCards = new GameObject[3];
	private void initCard()
	{
	    // Expects a deck of at least three slots. Each filled slot gets its card image and the
	    // animation callback, and each empty slot is hidden.
	    _cards = PRDeck.Instance.MainUnit.Deck;
	    if (_cards[0] != null)
	    {
	        var imageObj = _cards[0].GetImage(false);
	        _viewCards[0].GetComponent<dAnimation>().AniCallBack = orderCard;
	        // false keeps the image's local layout rather than its world position.
	        imageObj.transform.SetParent(_viewCards[0].transform, false);
	    }
	    else
	    {
	        _viewCards[0].SetActive(false);
	    }

	    if (_cards[1] != null)
	    {
	        var imageObj = _cards[1].GetImage(false);
            _viewCards[1].GetComponent<dAnimation>().AniCallBack = orderCard;
            imageObj.transform.SetParent(_viewCards[1].transform, false);
	    }
	    else
	    {
	        _viewCards[1].SetActive(false);
	    }

	    if (_cards[2] != null)
	    {
	        var imageObj = _cards[2].GetImage(false);
            _viewCards[2].GetComponent<dAnimation>().AniCallBack = orderCard;
            imageObj.transform.SetParent(_viewCards[2].transform, false);
	    }
	    else
	    {
	        _viewCards[2].SetActive(false);
	    }
	}

    /// <summary>
    /// Animation callback: 1, 2 or 3 moves slot 0, 1 or 2 to the end of its siblings, which Unity
    /// UI draws on top. Any other value does nothing.
    /// </summary>
    private void orderCard(int cardFowardIndex)
    {
        if (cardFowardIndex == 1)
		{
			_viewCards[0].transform.SetAsLastSibling();
		}
		else if(cardFowardIndex == 2)
		{
			_viewCards[1].transform.SetAsLastSibling();
		}
		else if(cardFowardIndex == 3)
		{
			_viewCards[2].transform.SetAsLastSibling();
		}
    }

	// TableView
	public int GetCellCount()
	{
		return arrBanner.Count;
    }

    public Rect GetCellRect()
    {
        return _cell.GetComponent<RectTransform>().rect;
    }

    public GameObject GetCell(int index)
    {
        var newCell = Instantiate(_cell) as GameObject;
		
		// Each cell receives its own copy of the banner struct.
		newCell.GetComponent<PRMainBannerCell>().SetCell(arrBanner[index], index);
        return newCell;
    }

    public void FocusCellIndex(int index)
    {
    }

    public void onCellClicked(dTableViewCell cell, int index)
    {
    }

	// BtnEvent
	public void btnShowTouch()
	{
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);
        
		PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOW_MAIN);
	}

	public void btnNoticeTouch()
	{
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        PRUI.Instance.AddPopup("PRNoticePopup", true);
	}
	
	public void btnMailBoxTouch()
	{
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        PRUI.Instance.AddPopup("PRMailBoxPopup", true);
	}
}
