using UnityEngine.UI;

/// <summary>
/// A list that the title bar's sort buttons re-sort; it also swaps the button's icon.
/// </summary>
public interface PRSortDelegate
{
	void setSortType(Image imgBtn, int type);
}
