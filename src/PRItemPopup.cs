/*
 * Runs a two-tab popup that shows either the stone list or the item list. initView switches which
 * tab button is disabled, which text sprites are used and which table is visible. Choosing the
 * item tab calls setUseItem, which asks PRAccount for an item that is currently enabled. If there
 * is one, setUseItem stores it in selectItem, shows the use-item panel and makes the item table
 * shorter. dialogOkTouch acts on selectItem: it spends the item through the account when the
 * player holds any, and otherwise opens the item shop.
 */
using UnityEngine;
using static PR;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRItemPopup : dLayout, dPopupDialogDelegate {

	public GameObject _viewButton;
	public GameObject _viewUseItem;

	public Button _btnItems;

	//top menu
	public dTableView _stoneTblView;
	public dTableView _itemTblView;

	/// <summary>
	/// Tab selector: 1 is the stone tab and 2 is the item tab. For any other value initView leaves
	/// every view as it was. Start sets it to 1.
	/// </summary>
	int _selectView = 0;

	public Item selectItem{get;set;}

	void Start () {
		_selectView = 1;
		
		initView(_selectView);
	}

	public void initView(int selectView)
	{
		_selectView = selectView;

		Button btnStone = _viewButton.transform.FindChild("btnStone").GetComponent<Button>();
		Image btnStoneText = _viewButton.transform.FindChild("btnStone/imgText").GetComponent<Image>();

		Button btnItem = _viewButton.transform.FindChild("btnItem").GetComponent<Button>();
		Image btnItemText = _viewButton.transform.FindChild("btnItem/imgText").GetComponent<Image>();

		// The active tab's button is made non-interactable and gets the "_s" text sprite, and the
		// other tab gets the plain sprite.
		if(_selectView == 1)
		{
			btnStone.interactable = false;
			btnItem.interactable = true;

			_btnItems.gameObject.SetActive(false);

			_stoneTblView.gameObject.SetActive(true);
			_itemTblView.gameObject.SetActive(false);

			_viewUseItem.gameObject.SetActive(false);

			btnStoneText.sprite =  dUtils.GetSpriteFindInTexture("Items/Items", "item_btn_pslist_txt_s");
			btnItemText.sprite = dUtils.GetSpriteFindInTexture("Items/Items", "item_btn_txt");
		}
		else if(_selectView == 2)
		{
			btnStone.interactable = true;
			btnItem.interactable = false;

			_btnItems.gameObject.SetActive(true);
			
			_stoneTblView.gameObject.SetActive(false);
			_itemTblView.gameObject.SetActive(true);

			btnStoneText.sprite = dUtils.GetSpriteFindInTexture("Items/Items", "item_btn_pslist_txt");
			btnItemText.sprite =  dUtils.GetSpriteFindInTexture("Items/Items", "item_btn_txt_s");

			// In the item tab, _viewUseItem is not set directly here; setUseItem decides whether
			// it is shown.
			setUseItem();
		}
	}

	void setUseItem()
	{
		RectTransform tblItemRect = _itemTblView.GetComponent<RectTransform>();
		Text txtDesc = _viewUseItem.transform.FindChild("txtDesc").GetComponent<Text>();

		Item item = Item.Allinone_1;
		long time = -1;
		// The time out-value is not read here. selectItem changes only when this call succeeds.
		if(PRAccount.Instance.TryGetEnableItem(out item, out time))
		{
			selectItem = item;
			_viewUseItem.SetActive(true);

			// Only the height changes and the width is kept. With the panel shown the table is 390
			// high, and without it 455, so the panel takes up 65 units.
			tblItemRect.sizeDelta = new Vector2(tblItemRect.rect.width, 390f);

			txtDesc.text = string.Format("{0}", PR.GetItemName(selectItem));
		}
		else
		{
			_viewUseItem.SetActive(false);
			tblItemRect.sizeDelta = new Vector2(tblItemRect.rect.width, 455f);
		}
	}
	public void btnItemShopTouch()
	{
		PRUI.Instance.removeAllPopup ();
		PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.SHOP_ITEM, false);
	}
	
	public void btnBackTouch()
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5f);
		PRUI.Instance.removePopup(gameObject, true);
	}


	// dialog delegate
	public void dialogOkTouch(dPopupDialog dialog)
	{
		if(dialog.Type == "PRItemDialog")
		{
			// A count of zero for selectItem sends the player to the item shop instead of spending
			// the item.
			if(PRAccount.Instance.Item[selectItem] != 0)
			{
				//use item
				PRAccount.Instance.UseItem(selectItem, delegate(int status, JObject json){
					// Only status 1 refreshes the view. setUseItem runs again because the enabled
					// item may have changed, and invalidate rebuilds the rows so they show the new
					// counts.
					if(status == 1)
					{
						setUseItem();

						//item update
						_itemTblView.invalidate();
					}
				});
			}
			else
			{
				//open itemshop
				PRUI.Instance.removeAllPopup ();
				PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.SHOP_ITEM, false);

			}
		}
	}
	public void dialogCancelTouch(dPopupDialog dialog){
		//대화 취소버튼 터치
	}
}
