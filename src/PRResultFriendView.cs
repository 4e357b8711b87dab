/*
 * Shows the helper friend from the finished game. The panel includes their main card, rank, name,
 * comment, play count, last login, skill and three status icons, plus the account's friend counts.
 * Start fills these from PRCatalog.GameData.Friend and slides the panel up from half a screen
 * below. btnTouch either posts an invite for that friend or skips it. Both paths slide the panel
 * off and end in aniFinish, which adds PRResultScoreView to the parent layout and destroys this
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using Newtonsoft.Json.Linq;

public class PRResultFriendView : dLayout {

	public GameObject viewSub;
	public GameObject viewCard;
	public GameObject viewStatus1;
	public GameObject viewStatus2;
	public GameObject viewStatus3;
	public dNumber numFCount;
	public dNumber numFMaxCount;
	public Text	txtRank;
	public Text	txtNick;
	public Text	txtComment;
	public Text	txtPlayCount;
	public Text	txtLastPlay;
	public Text	txtSkill;
	public Image imgRank;
	
	Vector3 aniPrePosition;
	
	PRFriend _friend;
	
	PRResultLayout _parent;
	
	void Start () {
		// Assumes this view's grandparent transform holds the PRResultLayout, which later receives
		// the score view.
		_parent = transform.parent.parent.GetComponent<PRResultLayout>();
		
		_friend = PRCatalog.Instance.GameData.Friend;
		PRCard card = _friend.Main_card;
		card.GetImage(false).transform.SetParent(viewCard.transform ,false);
		
		txtRank.text = _friend.Rank.ToString();
		txtNick.text = _friend.UserName;
		txtComment.text = _friend.Comment;
		txtPlayCount.text = dUtils.getComma((ulong)_friend.PlayCount);
		txtLastPlay.text = _friend.GetLastLogin();
		txtSkill.text = card.Skill.Name + "\n\n"+card.Skill.Descript;
		
		string spriteName = string.Format("common_img_userrank_{0}_bg", PR.GetBrand(card.Brand));
		imgRank.sprite = dUtils.GetSpriteFindInTexture("Common/Common", spriteName.ToLower());
		numFCount.initNumber(PRAccount.Instance.CountOfFriend);
		numFMaxCount.initNumber(PRAccount.Instance.CountOfFriendDeckCount);
		
		// The main card needs at least three status entries, one for each status slot.
		PR.Status status = _friend.Main_card.Status[0];
		GameObject statusView = PR.GetStatusImage( status.Brand, status.Value );
		statusView.transform.SetParent(viewStatus1.transform, false);
		
		status = _friend.Main_card.Status[1];
		statusView = PR.GetStatusImage( status.Brand, status.Value );
		statusView.transform.SetParent(viewStatus2.transform, false);
		
		status = _friend.Main_card.Status[2];
		statusView = PR.GetStatusImage( status.Brand, status.Value );
		statusView.transform.SetParent(viewStatus3.transform, false);
		
		
		// start aniamtion
		aniStep1();
	}
	
	public void btnTouch(bool isOk)
	{
		if( isOk )
		{
			JObject param = new JObject();
			param["friendid"] = _friend.UserID;
			// Only status 1 from the invite request slides the panel out; any other reply leaves
			// the panel on screen.
			MSHttpPost.Post(MS.URL("invite"), param, delegate(int status, JObject json) {
				if (status == 1) {
					dAnimation anim = viewSub.gameObject.GetComponent<dAnimation>();
					// Slides down by a full reference height over 0.3 seconds, then calls
					// aniFinish on this object.
					anim.MoveTo(0.3f, new Vector3(0,-dScene.mainCanvas.referenceResolution.y,0), iTween.EaseType.linear, "aniFinish", gameObject, 0f, null);
				}
			});
		}
		else
		{
			dAnimation anim = viewSub.gameObject.GetComponent<dAnimation>();
			anim.MoveTo(0.3f, new Vector3(0,-dScene.mainCanvas.referenceResolution.y,0), iTween.EaseType.linear, "aniFinish", gameObject, 0f, null);
		}
	}
	
	void aniStep1()
	{
		// Keeps the laid-out position, moves the panel half a screen lower, and tweens it back
		// over 0.3 seconds.
		aniPrePosition = viewSub.GetComponent<RectTransform>().localPosition;
		viewSub.GetComponent<RectTransform>().localPosition = new Vector3(0,-dScene.mainCanvas.referenceResolution.y/2,0);
		dAnimation anim = viewSub.GetComponent<dAnimation>();
		anim.MoveTo(0.3f, aniPrePosition, iTween.EaseType.linear, string.Empty, null, 0f, null);
	}
	
	void aniFinish()
	{
		// The score view is added before this view destroys itself, so the result flow carries on.
		_parent.AddView("PRResultScoreView");
		Destroy(gameObject);
	}
	
}
