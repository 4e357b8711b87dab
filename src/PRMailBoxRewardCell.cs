/*
 * One cell in the multi-reward list. It sets the count number first. For card and pet gifts it
 * places a scaled card cell showing the constant card or pet looked up by GiftUID, and hides the
 * "x" label and count. Any other type just sets the reward sprite and keeps the count visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRMailBoxRewardCell : dTableViewCell
{
    public void SetCell(PRGift.Object obj)
    {
        Text txt = transform.FindChild("x").GetComponent<Text>();
        dNumber numCount = transform.FindChild("numCount").GetComponent<dNumber>();
        Image imgReward = transform.FindChild("imgReward").GetComponent<Image>();

        numCount.initNumber(obj.Count);

        if (obj.Type == PRGift.Type.CARD) {
            GameObject cell = getGameObject("PRCardTableViewCell");
            cell.transform.SetParent(transform, false);
            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(48, -49);
            // The card cell is shrunk to 0.45 of its size at (48, -49) inside this cell; the pet
            // branch uses the same placement.
            cell.GetComponent<RectTransform>().localScale = new Vector2(0.45f, 0.45f);

            PRCard card = PRDeck.Instance.GetConstCard(obj.GiftUID);
            cell.GetComponent<PRCardTableViewCell>().setCell(card);

            txt.gameObject.SetActive(false);
            numCount.gameObject.SetActive(false);

        }
        else if(obj.Type == PRGift.Type.PET) {
            GameObject cell = getGameObject("PRCardTableViewCell");
            cell.transform.SetParent(transform, false);
            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(48, -49);
            cell.GetComponent<RectTransform>().localScale = new Vector2(0.45f, 0.45f);

            PRPet pet = PRDeck.Instance.GetConstPet(obj.GiftUID);
            cell.GetComponent<PRCardTableViewCell>().setCell(pet);

            txt.gameObject.SetActive(false);
            numCount.gameObject.SetActive(false);
        }
        else {
            imgReward.sprite = obj.GetRewardSprite();
        }
    }

    public override void onClick ()
    {

    }
}
