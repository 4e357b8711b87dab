/*
 * A row of the friend list and the popup that confirms a friend's deletion. SetCell fills the row
 * from a PRFriend, chooses which buttons show from the friend type, and writes how long ago the
 * friend logged in. Accept and reject go straight to the parent PRFriendView. Delete and cancel
 * first open a dialog with this cell as delegate, and its OK comes back to dialogOkTouch, which
 * calls the matching PRFriendView request. PRFriendDeleteDialog shows the same profile with a
 * finer last-login text.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;


public class PRFriendCell : dTableViewCell, dPopupDialogDelegate
{
	private PRFriend _friend;
	private PRFriendView _parentView;
	private int _index;
	
	public void SetCell(PRFriendView parent, PRFriend friend, int index)
	{
		_parentView = parent;
		_friend = friend;
		_index = index;
		
		Image imgBg = transform.FindChild("imgBg").GetComponent<Image>();
		// Even rows hide the background and odd rows tint it light pink, which gives alternating
		// stripes.
		if(index % 2 == 0)
		{
			imgBg.gameObject.SetActive(false);
		}
		else
		{
			imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1.0f);
		}
		
		GameObject imgProfile = transform.FindChild("imgProfile").gameObject;
		GameObject viewRequest = transform.FindChild("viewRequest").gameObject;
		GameObject btnDelete = transform.FindChild("btnDelete").gameObject;
		GameObject btnWaiting = transform.FindChild("btnWaiting").gameObject;
		
		dNumber txtLevel = transform.FindChild("imgRank/numRank").GetComponent<dNumber>();
		Text txtName = transform.FindChild("txtNick").GetComponent<Text>();
		Text txtMsg = transform.FindChild("txtComment").GetComponent<Text>();
		
		txtLevel.initNumber(friend.Rank);
		txtName.text = friend.UserName;
		txtMsg.text = friend.Comment;
		
		// Without a main card the profile image keeps its prefab look.
		if(friend.Main_card != null)
		{
			friend.Main_card.GetThumbnail(imgProfile.gameObject);
		}
		
		// REQUEST shows the accept and reject view, FRIEND shows delete, and INVITE shows waiting.
		// Any other type leaves the three objects as they are.
		if(friend.FType == PRFriend.FTYPE.REQUEST)
		{
			btnDelete.SetActive(false);
			viewRequest.SetActive(true);
			btnWaiting.SetActive(false);
		}
		else if(friend.FType == PRFriend.FTYPE.FRIEND)
		{
			btnDelete.SetActive(true);
			viewRequest.SetActive(false);
			btnWaiting.SetActive(false);
		}
		else if(friend.FType == PRFriend.FTYPE.INVITE)
		{
			btnDelete.SetActive(false);
			viewRequest.SetActive(false);
			btnWaiting.SetActive(true);
		}
		
		lastTime();
	}
	
	void lastTime()
	{
		var txtLast = transform.FindChild("txtLast").GetComponent<Text>();
		
		// The difference is used as seconds.
		double lastPlayDiffSec = MSAccount.Instance.RealTime - _friend.LastPlayTS;
		
		System.TimeSpan fromDays = System.TimeSpan.FromSeconds(lastPlayDiffSec);
		
		string timeStr = string.Empty;
		// Only the largest nonzero unit is shown: 90000 s is 1 day 1 hour and shows the days.
		// Under a minute, or a negative difference (every field is then at most 0), falls to the
		// "0 minutes" text.
		if(fromDays.Days > 0)
		{
			timeStr = string.Format("{0}日前ログイン", fromDays.Days);
		}
		else if(fromDays.Hours > 0)
		{
			timeStr = string.Format("{0}時前ログイン", fromDays.Hours);
		}
		else if(fromDays.Minutes > 0)
		{
			timeStr = string.Format("{0}分前ログイン", fromDays.Minutes);
		}
		else
		{
			timeStr = string.Format("0分前ログイン");
		}
		txtLast.text = timeStr;
	}
	
	public override void onClick()
	{
		// No delegate is passed, so this profile dialog reports to no one.
		var popupLayer = PRUI.Instance.AddDialog("PRProfileDialog", null);
		popupLayer.GetComponent<PRProfileDialog>().InitView(PRProfileDialog.ViewType.FRIEND, _friend);
	}
	
	public void btnRequestTouch(bool isOk)
	{
		if(isOk)
		{
			_parentView.httpFriendAccept(_friend);
		}
		else
		{
			_parentView.httpFriendReject(_friend);
		}
	}
	
	public void btnDeleteTouch()
	{
		// Passing this cell as delegate routes the dialog's OK back to dialogOkTouch.
		var popupLayer = PRUI.Instance.AddDialog("PRFriendDeleteDialog", this);
		popupLayer.GetComponent<PRFriendDeleteDialog>().InitView(_friend);
	}
	
	public void btnCancelTouch()
	{
		var popupLayer = PRUI.Instance.AddDialog("PRDefaultDialog", this);
		// "FriendCancel" is the same string dialogOkTouch compares dialog.Type against.
		popupLayer.GetComponent<PRDefaultDialog>().initDialog("FriendCancel", true, "友達要請をキャンセルしますか？");
	}
	
	public void dialogOkTouch (dPopupDialog dialog)
	{
		// The branches are picked by dialog Type, so any other dialog's OK does nothing here.
		if(dialog.Type == "PRFriendDeleteDialog")
		{
			_parentView.httpFriendDelete(_friend);
		}
		
		if(dialog.Type == "FriendCancel")
		{
			_parentView.httpFriendCancel(_friend);
		}
	}
	
	/// <summary>
	/// Cancel closes without a request.
	/// </summary>
	public void dialogCancelTouch (dPopupDialog dialog)
	{
	}
}


public class PRFriendDeleteDialog : dPopupDialog
{
	public GameObject viewFriend;

	private PRFriend _friend;
	
	public void InitView (PRFriend friend)
	{
		_friend = friend;
		GameObject imgPro = viewFriend.transform.FindChild("imgProfile").gameObject;
		Text txtlv = viewFriend.transform.FindChild("imgRank/txtRank").GetComponent <Text>();
		Text txtName = viewFriend.transform.FindChild("txtNick").GetComponent <Text>();
		Text txtMsg = viewFriend.transform.FindChild("txtComment").GetComponent <Text>();
		
		Image imgRank = viewFriend.transform.FindChild("imgRank").GetComponent <Image>();

		// Here the rank is plain Text, unlike the dNumber in the list cell.
		txtlv.text = friend.Rank.ToString();
		txtName.text = friend.UserName;
		txtMsg.text = friend.Comment;
		
		// As in the list cell, a friend with no main card keeps the default images.
		if(friend.Main_card != null)
		{
			friend.Main_card.GetThumbnail(imgPro.gameObject);

			// The rank background follows the main card's brand: COOL looks up
			// "common_img_userrank_cool_bg".
			imgRank.sprite = dUtils.GetSpriteFindInTexture("Common/Common", string.Format("common_img_userrank_{0}_bg", PR.GetBrand(friend.Main_card.Brand)).ToLower());
		}
		
		lastTime();
	}
	
	void lastTime()
	{
		var txtLast = viewFriend.transform.FindChild("txtLast").GetComponent<Text>();
		
		double lastPlayDiffSec = MSAccount.Instance.RealTime - _friend.LastPlayTS;
		// Raised to 60, so anything under a minute (or negative) shows "1分" and never an empty
		// text.
		if(lastPlayDiffSec < 60)
			lastPlayDiffSec = 60;
		
		System.TimeSpan fromDays = System.TimeSpan.FromSeconds(lastPlayDiffSec);
		string timeStr = string.Empty;
		
		// A full breakdown: 90061 s gives "1日 1時 1分" and 3700 s gives "1時 1分". After the clamp the
		// last branch always runs when under an hour.
		if(fromDays.Days > 0)
			timeStr = string.Format("{0}日 {1}時 {2}分", fromDays.Days, fromDays.Hours, fromDays.Minutes);
		else if(fromDays.Hours > 0)
			timeStr = string.Format("{0}時 {1}分", fromDays.Hours, fromDays.Minutes);
		else if(lastPlayDiffSec > 0)
			timeStr = string.Format("{0}分", fromDays.Minutes);
		
		txtLast.text = timeStr;
	}
}
