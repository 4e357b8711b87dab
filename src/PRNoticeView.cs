/*
 * Lists the player's messages in a popup and handles taps on each row. PRNoticePopup refreshes
 * PRMessage in Awake, takes its message list and feeds it to the table, and each PRNoticeCell
 * keeps its message and a link back to the popup. Accepting a message marks it read through
 * PRMessage.ReadMessage. Web view messages then reload the list and open the message's page. Other
 * messages clear the views and popups and jump to the collection, evolve or friend screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Also serves as a popup dialog delegate: OK and Cancel each mark this cell's message read.
/// </summary>
public class PRNoticeCell : dTableViewCell, dPopupDialogDelegate
{
	PRNoticePopup _parentView;
	private PRMessage.Object _obj;
	
	public void SetCell(PRNoticePopup parent, PRMessage.Object obj, int index)
	{
		_parentView = parent;
		_obj = obj;
		
		Image imgBg = transform.FindChild("imgBg").GetComponent<Image>();
		// Rows alternate: even indexes hide the background and odd ones tint it, so index 0 is
		// plain and index 1 is tinted.
		if(index % 2 == 0)
		{
			imgBg.gameObject.SetActive(false);
		}
		else
		{
			imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1.0f);
		}	
		
		Text txtSentTime = transform.FindChild("txtDate").GetComponent<Text>();
		Text txtDesc = transform.FindChild("txtDesc").GetComponent<Text>();
		txtSentTime.text = obj.ReceivedDate;
		txtDesc.text = obj.Descript;
	}

	public override void onClick()
	{
	}

	// Btn Event
	public void btnAcceptTouch()
	{
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
		// Both branches mark the message read first and act only when status is 1 and the returned
		// list holds at least one message.
		if(_obj.Target == PRMessage.Target.WEBVIEW)
		{
			PRMessage.Instance.ReadMessage(_obj.UID, (int status, JObject _json, List<PRMessage.Object> arg) =>
			{
				if(status == 1)
				{
					if(arg.Count > 0)
					{
						_parentView.InitMessage();
						
						GameObject popupLayer = PRUI.Instance.AddPopup("PRFullWebPopup");
						// The page opened comes from this cell's own message Detail, not from the
						// returned list.
						popupLayer.GetComponent<PRFullWebPopup>().InitWebView(_obj.Detail);
					}
				}
			});
		}
		else
		{
			PRMessage.Instance.ReadMessage(_obj.UID, (int status, JObject _json, List<PRMessage.Object> arg) =>
			{
				if(status == 1)
				{
					if(arg.Count > 0)
					{
                        // Every view is cleared before the target screen is added, so the target
                        // is built on an empty stack.
                        PRUI.Instance.removeAllView();
                        // The target screen is chosen from the first returned message rather than
                        // from this cell's message.
                        var obj = arg[0];
						
						if(obj.Target == PRMessage.Target.COLLECTION)
						{
                            PRUI.Instance.AddView(PRUI.UI_TYPE.MENU_MAIN);
                            // The main menu is added first without animation, and the target
                            // screen goes on top of it.
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_COLLECT_1, false);
						}
						else if(obj.Target == PRMessage.Target.EVOLVE)
						{
                            PRUI.Instance.AddView(PRUI.UI_TYPE.CARD_MAIN);
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_LIST, false, addView =>
                            {
                                addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_EVOLVE);
                            });
						}
						else if(obj.Target == PRMessage.Target.FRIEND)
						{
                            PRUI.Instance.AddView(PRUI.UI_TYPE.MENU_MAIN);
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_FRIEND, false);
						}
                        // Popups are removed only after the new views have been added.
                        PRUI.Instance.removeAllPopup();
					}
				}
			});
		}
	}
	
	public void dialogOkTouch (dPopupDialog dialog)
	{
		// Only these three dialog types trigger the read and the jump; any other type does
		// nothing.
		if(dialog.Type == "EVOLVE" ||
			dialog.Type == "COLLECTION" ||
			dialog.Type == "FRIEND")
		{
			PRMessage.Instance.ReadMessage(_obj.UID, (int status, JObject _json, List<PRMessage.Object> arg) =>
			{
				if(status == 1)
				{
					if(arg.Count > 0)
					{
                        PRUI.Instance.removeAllView();
                        var obj = arg[0];

                        if(obj.Target == PRMessage.Target.COLLECTION)
                        {
                            PRUI.Instance.AddView(PRUI.UI_TYPE.MENU_MAIN);
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_COLLECT_1, false);
                        }
                        else if(obj.Target == PRMessage.Target.EVOLVE)
                        {
                            PRUI.Instance.AddView(PRUI.UI_TYPE.CARD_MAIN);
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_LIST, false, addView =>
                            {
                                addView.GetComponent<PRCardListLayout>().setType(PRUI.UI_TYPE.CARD_EVOLVE);
                            });
                        }
                        else if(obj.Target == PRMessage.Target.FRIEND)
                        {
                            PRUI.Instance.AddView(PRUI.UI_TYPE.MENU_MAIN);
                            PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MENU_FRIEND, false);
                        }
                        PRUI.Instance.removeAllPopup();
					}
				}
			});
		}
	}
	
	public void dialogCancelTouch (dPopupDialog dialog)
	{
		if(dialog.Type == "EVOLVE" ||
			dialog.Type == "COLLECTION" ||
			dialog.Type == "FRIEND")
		{
			PRMessage.Instance.ReadMessage(_obj.UID, (int status, JObject _json, List<PRMessage.Object> arg) =>
			{
				if(status == 1)
				{
					if(arg.Count > 0)
					{
						// Cancel only marks the message read and reloads the list, leaving the
						// popup open.
						_parentView.InitMessage();
					}
				}
			});
		}
	}
}

public class PRNoticePopup : dLayout, dTableViewDelegate
{
	public GameObject txtEmpty;
	
	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;
	
	private List<PRMessage.Object> _arrMessage = new List<PRMessage.Object>();
	
	// Use this for initialization
	void Awake ()
	{
		_tblView.Delegate = this;
		
		// The list is filled only after a successful refresh; until then the table has zero rows.
		PRMessage.Instance.RefreshData((int status, JObject json, List<PRMessage.Object> arg) =>{
			
			if(status == 1)
				InitMessage();
		});
	}

	public void InitMessage()
	{
		_arrMessage = PRMessage.Instance.GetMessages();
		
		// Keeps at most the first 71 messages. With 100, RemoveRange(71, 29) drops the rest; with
		// 70 or fewer, nothing is removed.
		if(_arrMessage.Count > 70)
			_arrMessage.RemoveRange(71, _arrMessage.Count - 71);
		
		// The empty notice shows only when no messages remain.
		if(_arrMessage.Count == 0)
			txtEmpty.SetActive(true);
		else
			txtEmpty.SetActive(false);
		
		
		_tblView.invalidate();
	}
	
	// TableView
	public int GetCellCount()
	{
		if(_arrMessage == null) return 0;
		return _arrMessage.Count;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell(int index)
	{
		var newCell = Instantiate(_cell) as GameObject;
		
		PRNoticeCell disCell = newCell.GetComponent<PRNoticeCell>();
		// Passes this popup so the cell can reload the list after it marks its message read.
		disCell.SetCell(this, _arrMessage[index], index);
		
		return newCell;
	}
	
	public void FocusCellIndex(int index)
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
	}
	
	
	// BtnEvent
	public void btnReceiveAllTouch()
	{
	}
	
	public void btnCloseTouch()
	{
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back);
		// Plays the back sound, then removes this popup.
		PRUI.Instance.removePopup(gameObject, true);
	}
}
