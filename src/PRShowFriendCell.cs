/*
 * Fills one friend row in the friend list and acts on taps. SetCell shows an alternating
 * background, the friend's main-card thumbnail and first status stone, rank, name and a "+N"
 * friend-point bonus. Tapping the row records the friend in the catalog and opens the
 * unit-selection view.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRShowFriendCell : dTableViewCell
{
    PRFriend _friend;

    public void SetCell(PRFriend friend, int index)
    {
        _friend = friend;

        Image imgBg = transform.FindChild("imgBg").GetComponent<Image>();

        // Even rows get alpha 0, which makes their background invisible, while odd rows get an
        // opaque tint. For example, index 0 is transparent and index 1 is tinted.
        if (index % 2 == 0)
        {
            imgBg.color = new Color(0.80f, 0.80f, 0.80f, 0f);
        }
        else
        {
            imgBg.color = new Color(0.957f, 0.867f, 0.957f, 1f);
        }


        Image image = transform.FindChild("imgCard").GetComponent<Image>();
        GameObject viewSt = transform.FindChild("imgStone").gameObject;

        Text lblRank = transform.FindChild("imgRank/txtRank").GetComponent<Text>();
        Text lblNick = transform.FindChild("txtNick").GetComponent<Text>();
        Text lblFp = transform.FindChild("imgFP/txtFP").GetComponent<Text>();

        // Main Card not NULL
        if (friend.Main_card != null)
        {
            // Without a main card, the card image and stone area keep their prefab defaults.
            friend.Main_card.GetThumbnail(image.gameObject);

            // Only the first status entry is shown. Each call parents a newly created stat object
            // under imgStone.
            PR.Status stat = friend.Main_card.Status[0];
            GameObject stat_Obj = PR.GetStatusImage(stat.Brand, stat.Value);
            stat_Obj.transform.SetParent(viewSt.transform, false);
        }

        lblRank.text = friend.Rank.ToString();
        lblNick.text = friend.UserName;
        // The point value is prefixed with a plus sign, so a bonus of 5 is shown as "+5".
        lblFp.text = "+" + friend.GetFbPoint().ToString();
    }
    public override void onClick()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

        // 하나를 선택하면..
        PRCatalog.Instance.SelectFriend(_friend);

        // The friend is selected in the catalog before the unit view opens, so that view is
        // created after the choice is stored.
        PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.SHOW_UNIT);
    }
}
