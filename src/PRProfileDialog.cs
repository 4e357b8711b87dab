/*
 * Fills a profile dialog for either the signed-in user or a friend. It shows the main card's
 * stats, image, skill and rank frame, plus card counts grouped by grade. Only the user's own
 * comment is editable: EndEdit sends a change to the server and restores the old text if the
 * server rejects it.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System.Collections.Generic;

public class PRProfileDialog : dPopupDialog
{
    #region public
	public GameObject viewCard;
	public GameObject[] viewStats;
	public InputField editComment;
	public Text txtRank;	
	public Text txtNick;			
	public Text txtNickTag;					
	public Text txtPlayCount;					
	public Text txtLastPlay;						
	public Text txtSkill;			
	public dNumber numNCount;	
	public dNumber numRCount;	
	public dNumber numSRCount;	
	public dNumber numPRCount;	
	public Image imgRank;

	public enum ViewType { USER, FRIEND, }
	#endregion
	
	#region private 
	private PRFriend _friend;
	private PRAccount _user;
	private Dictionary<PR.Grade, int> _collection;
	#endregion

	/// <summary>
	/// For FRIEND, friend must be non-null because its fields are read at once. For USER, the main
	/// card is the first card in the main unit's deck.
	/// </summary>
	public void InitView(ViewType type, PRFriend friend = null)
	{
		PRCard card = null;
		if(type == ViewType.FRIEND)
		{
			_friend = friend;
			txtNickTag.gameObject.SetActive(false);
			card = _friend.Main_card;
			txtRank.text = _friend.Rank.ToString();
			txtNick.text = _friend.UserName;
			txtPlayCount.text = _friend.PlayCount.ToString();
			txtLastPlay.text = _friend.GetLastLogin();
			editComment.text = _friend.Comment;
			// A friend's comment is shown read-only, and their nick tag is hidden.
			editComment.interactable = false;
			_collection = _friend.Collection;
		}
		else if(type == ViewType.USER)
		{
			_user = PRAccount.Instance;
			txtLastPlay.gameObject.SetActive(false);
			card = PRDeck.Instance.MainUnit.Deck[0];
			txtRank.text = _user.Level.ToString();
			txtNickTag.text = "友達ID : " + _user.UserName + "#" + _user.UserTag;
			txtNick.text = _user.UserName;
			editComment.text = _user.Comment;
			txtPlayCount.text = _user.PlayCount.ToString();
			_collection = _user.Collection;
		}

		// As in the friend list, a user with no main card keeps the default card, stats and rank.
		if(card == null)
		{
			initCollection();
			return;
		}

		// Each merged status fills the next slot in viewStats, in order. An image is centred in
		// its slot by setting its anchors to 0.5 and its position to zero, and worldPositionStays
		// is false so that local layout holds.
		int cnt = 0;
		foreach(PR.Status status in card.GetMergedStatus())
		{			
			GameObject parent = viewStats[cnt];
			GameObject statusImg = PR.GetStatusImage(status.Brand,status.Value);
			statusImg.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
			statusImg.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
			statusImg.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
			statusImg.transform.SetParent(parent.transform, false);
			cnt++;
		}

		// 카드
		card.GetImage(false).transform.SetParent(viewCard.transform, false);
		txtSkill.text = card.Skill.Name + "\n\n" + card.Skill.Descript;
		// The sprite name comes from the card's brand and is lowercased, so a brand named "Xy"
		// gives "common_img_userrank_xy_bg".
		imgRank.GetComponent<Image>().sprite = dUtils.GetSpriteFindInTexture("Common/Common", string.Format("common_img_userrank_{0}_bg", PR.GetBrand(card.Brand)).ToLower() );

		initCollection();
	}

	#region private method
	private void initCollection()
	{
		// The four passes fill the N, R, SR and PR counters. Each rarer group adds two grades, so
		// RARE 3 plus RARE2 2 shows 5. Every grade read here must be a key in _collection, because
		// the Dictionary indexer throws on a missing key.
		for(int i=1; i<=4; i++)
		{
			int num = 0;

			if(i == 1)
			{
				num = _collection[PR.Grade.NORMAL];
				numNCount.initNumber(num);
			}
			else if(i == 2)
			{
				num = _collection[PR.Grade.RARE];
				num += _collection[PR.Grade.RARE2];	
				numRCount.initNumber(num);
			}
			else if(i == 3)
			{
				num = _collection[PR.Grade.SUPERRARE];
				num += _collection[PR.Grade.SUPERRARE2];	
				numSRCount.initNumber(num);
			}
			else if(i == 4)
			{
				num = _collection[PR.Grade.PRETTYRARE];
				num += _collection[PR.Grade.PRETTYRARE2];	
				numPRCount.initNumber(num);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// A server post is sent only when the text differs from the stored comment. On status 1 the
	/// new text stays, and on any other status the field reverts to _user.Comment. The callback
	/// changes only the field, not _user.Comment.
	/// </summary>
	public void EndEdit(string comment)
	{
		string old_comment = _user.Comment;		
		Debug.Log("EndEdit");
		if(old_comment != comment)
		{			
			JObject json = new JObject();           
			json["comment"] = comment;            			
			
			MSHttpPost.Post( MS.URL("changecomment"), json, delegate(int status, JObject _json) 	{		    			
				if(status == 1) 
				{
					editComment.text = comment;
				}
				else
				{
					editComment.text = _user.Comment;
				}
			});	
		}
	}
}
