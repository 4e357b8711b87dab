using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// MISSION CELL
/// PRMissionViewComponent에 통합..
/// </summary>
public class PRShowMissionCell : dTableViewCell
{
    /// <summary>
    /// Empty; missions are shown through PRMissionViewComponent instead.
    /// </summary>
    public void SetCell(int index)
    {
    }

    public override void onClick()
    {
    }
}
