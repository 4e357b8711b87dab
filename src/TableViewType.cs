/// <summary>
/// Layout of a dTableView, taken from the layout group on its content.
/// </summary>
public enum TableViewType
{
	NONE, VERTICAL_ONE, HORIZONTAL_ONE, GRID
}
