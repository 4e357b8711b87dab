/*
 * Sets up a generic popup with a text body and either one OK button or OK and Cancel, then passes
 * the chosen button to the dialog delegate and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRDefaultDialog : dPopupDialog 
{
	#region inspector
	public Text _txtDesc;
	#endregion
	
	public void initDialog(string type, bool isYesNo, string text)
	{
		_txtDesc.text = text;
		Type = type;
		// With one button, OK is centred at x 0; with two, OK sits at x +150 and Cancel at x -150.
		if(!isYesNo)
		{
			btnCancel.gameObject.SetActive(false);
			Vector3 pos = btnOk.GetComponent<RectTransform>().anchoredPosition3D;
			pos.x = 0f;
			btnOk.GetComponent<RectTransform>().anchoredPosition3D = pos;
		}
		else
		{
			btnCancel.gameObject.SetActive(true);
			Vector3 pos = btnOk.GetComponent<RectTransform>().anchoredPosition3D;
			pos.x = +150f;
			btnOk.GetComponent<RectTransform>().anchoredPosition3D = pos;
			
			Vector3 cancelPos = btnCancel.GetComponent<RectTransform>().anchoredPosition3D;
			cancelPos.x = -150f;
			btnCancel.GetComponent<RectTransform>().anchoredPosition3D = cancelPos;
		}
		
		// Listeners are cleared before they are added, so calling initDialog again on the same
		// dialog does not stack handlers.
		btnOk.onClick.RemoveAllListeners();
		btnOk.onClick.AddListener (btnOkTouch);
		
		btnCancel.onClick.RemoveAllListeners();		
		if(btnCancel != null && isYesNo)btnCancel.onClick.AddListener (btnCancelTouch);
	}
	
	private void btnOkTouch()
	{
		// The delegate is told first, then the dialog's GameObject is destroyed, so the delegate
		// still receives a live dialog reference.
		if(_delegate != null) _delegate.dialogOkTouch (this);		
		Destroy (this.gameObject);
	}
	
	private void btnCancelTouch()
	{
		if(_delegate != null) _delegate.dialogCancelTouch (this);
		Destroy (this.gameObject);
	}
}
