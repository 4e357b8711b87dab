using UnityEngine;

/// <summary>
/// Data source and callbacks of a dTableView.
/// </summary>
public interface dTableViewDelegate
{
	Rect GetCellRect();
	int GetCellCount();
	GameObject GetCell(int index);
	void FocusCellIndex(int index);
	void onCellClicked(dTableViewCell cell, int index);
}
