/*
 * Shows what a card needs before it can evolve, and runs the evolve request. setInfo places a card
 * info view, fills the level, intimacy and equipped-pet progress bars, and lists the required coin
 * and stones. onClicked either closes the popup or asks PRDeck to evolve the card. On success it
 * swaps this popup for an evolve animation view, which gets the old card, the new card and the
 * parent list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRCardEvolvePopup : dLayout
{
    [Space(5.0f)]
    public GameObject _panel;
    public GameObject _requirement;

    [Space(5.0f)]
    public GameObject _Card;
    public GameObject _Inti;
    public GameObject _Pet;
    public GameObject _PetNumber;
    public Image _prsCard;
    public Image _prsInti;
    public Image _prsPet;

    public dNumber _coin;
    public dNumber _lvCount;
    public dNumber _lvMax;
    public dNumber _intiCount;
    public dNumber _intiMax;
    public dNumber _petCount;
    public dNumber _petMax;

    PRCard _card;
    PRCardListLayout _parent;

    public void setInfo(PRCardListLayout parent, PRCard card)
    {
        _parent = parent;
        _card = card;
        GameObject result = getGameObject ("PRCardPetInfoView");
        result.name = "card info";
        result.transform.SetParent (_panel.transform, false);
        result.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13, 538);
        result.GetComponent<PRCardPetInfoView> ().setInfo<PRCard> (PRCardDialog.INFO_TYPE.CARD_INFO, card);

        // A null condition hides all three progress rows and returns early, so the coin count,
        // stone list and tutorial step are skipped.
        Pair<int, Dictionary<PR.Stone, int>> condition = card.GetEvolveCondition ();
        if (condition == null)
        {
            _Card.SetActive (false);
            _Inti.SetActive (false);
            _Pet.SetActive (false);
            return;
        }

        // Fill is current over maximum as floats; for example, level 15 of max 30 gives 0.5.
        _prsCard.fillAmount = (float)card.Level / (float)card.GetMaxLevel ();
        _lvCount.initNumber (card.Level);
        _lvMax.initNumber (card.GetMaxLevel ());

        _prsInti.fillAmount = (float)card.Intimacy / (float)card.GetMaxIntimacy ();
        _intiCount.initNumber (card.Intimacy);
        _intiMax.initNumber (card.GetMaxIntimacy ());

        if(card.EquipPet != null)
        {
            _prsPet.fillAmount = (float)card.EquipPet.Level / (float)card.EquipPet.GetMaxLevel ();
            _petCount.initNumber (card.EquipPet.Level);
            _petMax.initNumber (card.EquipPet.GetMaxLevel ());
        }
        else
        {
            // With no equipped pet, only the number display is hidden; _prsPet keeps whatever fill
            // it already had.
            _PetNumber.gameObject.SetActive (false);
        }

        _coin.initNumber (condition.First);
        int count = 0;
        foreach (KeyValuePair<PR.Stone,int> pair in condition.Second)
        {
            GameObject stone_img = getGameObject ("PRStoneImage_2");
            stone_img.name = "stone ( " + count + ")";
            stone_img.transform.SetParent (_requirement.transform,false);
            // Stones are laid out left to right, 110 apart at y -193: the first at x 339, the
            // second at 449, the third at 559.
            stone_img.GetComponent<RectTransform>().anchoredPosition = new Vector2 (339 + count * 110, -193);
            PRStoneImage image = stone_img.GetComponent<PRStoneImage> ();
            image.setStone (pair.Key);
            // Each stone image pairs the amount the account owns with the amount evolution
            // requires.
            image.setCount (PRAccount.Instance.GetPrismStone (pair.Key));
            image.setMax (pair.Value);
            count++;
        }
        if (PRAccount.Instance.TutorialStep != -1) 
        {
            PRTutorialScene.Instance.NextAnimation();
        }
    }

    public void onClicked(int type)
    {
        // The click sound plays for every type, including values that match no case.
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
        switch(type)
        {
            case 0:
                {
                    PRUI.Instance.removePopup (gameObject, true);
                }
                break;
            case 1:
                {
                    // The callback only acts when status is 1; any other status leaves the popup
                    // open with nothing changed.
                    PRDeck.Instance.EvolveCard (_card, (int status, JObject json, PRCard card) => {
                        if (status == 1)
                        {
                            PRUI.Instance.removePopup (gameObject);
                            GameObject obj = PRUI.Instance.AddPopup ("PRCardAnimationView");
                            obj.GetComponent<PRCardAnimationView> ().PRCardListLayout = _parent;
                            // The animation view gets the card as it was before evolving (_card),
                            // the card returned by the request, and the isRareEvolve flag read
                            // from data.cardevolve in the response.
                            obj.GetComponent<PRCardAnimationView> ().setEvolveInfo (_card, card, json ["data"] ["cardevolve"] ["isRareEvolve"].Value<bool> ());

                            if (PRAccount.Instance.TutorialStep != -1)
                            {
                                PRTutorialScene.Instance.NextAnimation();
                            }
                        }
                    });
                }
                break;
        }
    }
}
