/*
 * Popup dialog whose OK and Cancel buttons close it through PRUI.removeDialog, passing true for OK
 * and false for Cancel.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class dPopupDialog : PRPopupComponent 
{
	private string _type = string.Empty;
	public string Type
	{
		get{
			return _type;
		}
		set{
			_type = value;
		}
	}

	public Button btnOk;
	public Button btnCancel;

	protected dPopupDialogDelegate _delegate = null;
	public dPopupDialogDelegate Delegate
	{
		get{
			return _delegate;
		}
		set{
			_delegate = value;
		}
	}

	/// <summary>
	/// Animation is turned off before the button listeners are wired.
	/// </summary>
	public void Awake()
	{
		EnableAni = false;
		init();
	}

	public Tuple<dPopupDialog, dPopupDialogDelegate, bool> GetDialog()
	{
		// Built at click time, so it carries the delegate and EnableAni value current at that
		// moment.
		return new Tuple<dPopupDialog,dPopupDialogDelegate, bool>{First = this, Second = _delegate, Third = EnableAni};
	}

	public virtual void finishDialogAni()
	{

	}

	public void init()
	{
		if (null != btnOk) {
			btnOk.onClick.AddListener (()=>{
				PRUI.Instance.removeDialog (GetDialog(), true);
			});
		}

		if (null != btnCancel) {
			btnCancel.onClick.AddListener (()=>{
				PRUI.Instance.removeDialog (GetDialog(), false);
			});
		}
	}
}
