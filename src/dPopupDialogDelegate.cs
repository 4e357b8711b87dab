/// <summary>
/// OK and Cancel callbacks of a popup dialog.
/// </summary>
public interface dPopupDialogDelegate
{
	void dialogOkTouch(dPopupDialog dialog);
	void dialogCancelTouch(dPopupDialog dialog);
}
