/*
 * Fills one row of a song ranking from a (rank, user) pair. It shows an alternating background, a
 * medal icon chosen by row position, name, score, rank number, jump count and the user's main-card
 * thumbnail. Tapping the row opens a profile dialog for that user in FRIEND mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// PRShowRankCell
/// </summary>
public class PRShowRankCell : dTableViewCell
{
    /// <summary>
    /// First holds the rank number and Second the ranked user. onClick uses Second.
    /// </summary>
    Pair<int, PRFriend> _user;

    public void SetCell(Pair<int, PRFriend> user, int index)
    {
        _user = user;

        Image imgBg = transform.FindChild("imgBg").GetComponent<Image>();

        // Even rows hide the background object entirely, while odd rows tint it. For example,
        // index 0 has no background and index 1 is tinted.
        if (index % 2 == 0)
        {
            imgBg.gameObject.SetActive(false);
        }
        else
        {
            imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1f);
        }

        GameObject viewIcon = transform.FindChild("imgProfile").gameObject;

        Text lblNick = transform.FindChild("txtNick").GetComponent<Text>();
        dNumber ndScore = transform.FindChild("numScore").GetComponent<dNumber>();

        dNumber ndRank = transform.FindChild("imgRank/numRank").GetComponent<dNumber>();
        dNumber ndJump = transform.FindChild("numJump").GetComponent<dNumber>();

        Image medalIcon = transform.FindChild("imgRank").GetComponent<Image>();
        // The medal follows the row index, not the rank value. Indexes 0 to 2 load
        // pl_img_rank_icon_1 to _3 (index 1 gives pl_img_rank_icon_2), and index 3 and later load
        // pl_img_rank_icon_others.
        if (index < 3)
        {
            medalIcon.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", string.Format("pl_img_rank_icon_{0}", index + 1));
        }
        else
        {
            medalIcon.sprite = dUtils.GetSpriteFindInTexture("Playlist/Playlist", "pl_img_rank_icon_others");
        }

        lblNick.text = user.Second.UserName;
        ndScore.initNumber(user.Second.Score);

        // Rank and jump are cast to ulong, the type passed to dNumber here.
        ndRank.initNumber((ulong)user.First);
        ndJump.initNumber((ulong)user.Second.Jump);

        // Card Load
        if (user.Second.Main_card != null)
        {
            // Without a main card, the profile image keeps its prefab default.
            user.Second.Main_card.GetThumbnail(viewIcon.gameObject);
        }
    }

    // 해당 Rank를 클릭하면..
    public override void onClick()
    {
        GameObject addView = PRUI.Instance.AddDialog("PRProfileDialog", null);
        PRProfileDialog script = addView.GetComponent<PRProfileDialog>();
        script.InitView(PRProfileDialog.ViewType.FRIEND, _user.Second);
    }
}
