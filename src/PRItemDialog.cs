/*
 * Popup for one item in USE or SHOP mode. It shows the item's name, description and sprite with
 * looping glow, spin and bob animations. Its prompt asks to use the item, or asks to buy it when
 * none are owned or in shop mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRItemDialog : dPopupDialog {

	public enum ViewType {
		USE,
		SHOP
	}
	
	public Image _imgItem;
	public Image _imgLight;
	public Text _txtDesc;
	public Text _txtDescUse;
	
	private PR.Item _item;
	private ViewType _ViewType;
	
	public void initView(PR.Item item, ViewType viewType) {
		
		_item = item;

		_ViewType = viewType;
		_txtDesc.text = PR.GetItemName(item) + PR.GetItemDesc(item);
		// The sprite named item_ plus PR.GetItem(item), taken from the Items/Items texture.
		_imgItem.sprite = dUtils.GetSpriteFindInTexture("Items/Items", string.Format ("item_{0}", PR.GetItem(item)));
		
		_imgLight.GetComponent<dAnimation>().FadeTo(1.0f, 0.3f, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0.0f);
		// Two full turns per 5 s loop.
		_imgLight.GetComponent<dAnimation>().RotateTo(5.0f, new Vector3(0.0f, 0.0f, 360*2), iTween.LoopType.loop, iTween.EaseType.linear, string.Empty, null, 0.0f);
		
		_imgItem.GetComponent<dAnimation>().MoveTo(1.0f, new Vector3(0.0f, -10.0f, 0.0f), iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0.0f, null);

		if(viewType == ViewType.USE) {
			GameObject popup = PRUI.Instance.GetPopup("PRItemPopup");
			// Tells the open PRItemPopup which item was picked; in USE mode GetPopup must find it.
			popup.GetComponent<PRItemPopup>().selectItem = _item;
			
			if(PRAccount.Instance.Item[item] != 0) {
				_txtDescUse.text = "スイーツを使用しますか？";

			}else{
				_txtDescUse.text = "使用可能なスイーツが\nありません。購入しますか？";
			}
		}
		else {
			_txtDescUse.text = string.Format("{0}を購入しますか？ ", PR.GetItemName(item));
		}


	}
}
