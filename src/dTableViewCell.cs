/*
 * Base for table cells. SetInit binds a cell to its table and row index, then wires the cell's
 * Button so a click is reported to the table's delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class dTableViewCell : dLayout
{
	protected dTableView _parent;
	protected int		_mIndex = 0;		// position
	protected bool		_touch = true;

	public virtual void onClick()
	{
		return ;
	}

	public void SetInit( dTableView parent, int index )
	{
		this._parent = parent;
		this._mIndex = index;
		
		SetTouchEnabled( _touch );
	}

	public void SetTouchEnabled( bool enable )
	{
		this._touch = enable;
		
		var button = gameObject.GetComponent<Button>();
		if ( button != null )
		{
			// Clearing listeners first stops repeated calls from stacking handlers, so each click
			// reports once.
			button.onClick.RemoveAllListeners();
			if ( enable )
			{
				button.onClick.AddListener( () => {
					// The click is read at click time, so _parent must be set by SetInit by then.
					// The delegate hears first, then the cell's own onClick runs.
					this._parent.Delegate.onCellClicked( this, this._mIndex );
					onClick();
				} );
			}
		}
	}
}
