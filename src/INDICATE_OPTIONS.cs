/// <summary>
/// How a dTableView marks the page indicator of the focused cell.
/// </summary>
public enum INDICATE_OPTIONS
{
	None, ColorTint, SpriteSwap
}
