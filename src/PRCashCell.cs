/*
 * Fills a shop row with one product's name, description and price. Its buy button opens a
 * confirmation dialog with this cell as the delegate, and when that dialog's OK arrives the stored
 * product is passed to the open PRCashView's buyCash.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRCashCell : dTableViewCell, dPopupDialogDelegate
{
	private PRProduct _cash;

	#region Data

	public void SetCell(int index, PRProduct product) {
		_cash = product;

		Text name = transform.FindChild("txtName").GetComponent<Text>();
		Text desc = transform.FindChild("txtDesc").GetComponent<Text>();
		Text price = transform.FindChild("btnBuy/txtPrice").GetComponent<Text>();
		
		name.text = product.Name;
		desc.text = product.Descript;
		// The custom format drops trailing zeros, so a price of 120 shows as "120 円" and 1.5 shows
		// as "1.5 円".
		price.text = product.Price.ToString("###.##") + " 円";
	}

	#endregion

	#region Event Listener
	
	public override void onClick()
	{
	}

	public void btnBuyTouch()
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);
		GameObject dialog = PRUI.Instance.AddDialog("PRDefaultDialog", this);
		PRDefaultDialog dialogCp = dialog.GetComponent<PRDefaultDialog>();
		dialogCp.initDialog("Cash", true, string.Format("{0}を購入しますか？ ", (string)_cash.Descript));
	}


	public void dialogOkTouch(dPopupDialog dialog)
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
		// Acts only for the "Cash" type given to initDialog in btnBuyTouch; if PRCashView is not
		// open, nothing is bought.
		if( dialog.Type == "Cash" )
		{
			GameObject viewObject = PRUI.Instance.GetView("PRCashView");
			if( viewObject != null )
			{
				PRCashView viewCP = viewObject.GetComponent<PRCashView>();
				viewCP.buyCash(this._cash);
			}
		}
	}

	public void dialogCancelTouch(dPopupDialog dialog)
	{
	}

	#endregion
}
