/*
 * Shows one deck unit as three card slots. Each slot gets its card's thumbnail and first status
 * stone, and empty slots are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// PRShowUnitCell
/// </summary>
public class PRShowUnitCell : dTableViewCell
{
    /// <summary>
    /// Stored by SetCell; nothing else in this class reads it.
    /// </summary>
    PRDeck.Unit _unit;

    // 유닛 3개의 뷰..
    public GameObject[] _unitCell = new GameObject[3];

    public void SetCell(PRDeck.Unit unit)
    {
        _unit = unit;

        int cnt = 0;

        // VIEW
        foreach (GameObject cell in _unitCell)
        {
            GameObject viewThumb = cell.transform.FindChild("viewThumb").gameObject;
            GameObject viewStat = cell.transform.FindChild("viewStat").gameObject;

            // cnt pairs slot view i with Deck[i] and is incremented before the null check, so an
            // empty slot still moves to the next card. Deck must have at least as many entries as
            // _unitCell.
            PRCard card = unit.Deck[cnt++];
            if (card == null)
            {
                // An empty slot keeps whatever its thumbnail and stat views already show.
                continue;
            }

            card.GetThumbnail(viewThumb);

            // stat init
            PR.Status stat = card.Status[0];
            GameObject stat_Obj = PR.GetStatusImage(stat.Brand, stat.Value);
            // Each call adds a new stat object under viewStat.
            stat_Obj.transform.SetParent(viewStat.transform, false);
        }
    }

    public override void onClick()
    {
    }
}
