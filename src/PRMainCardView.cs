/*
 * Shows the main deck's three card slots one at a time and lets a horizontal swipe cycle between
 * them. Start builds a display object for each filled slot, copies the placeholder's position,
 * anchors and scale onto it, and shows only the first filled slot. A press stores the local point.
 * On release, checkAction turns the horizontal distance into -1, 0 or 1, and initCard hides the
 * current card, steps the slot index with wraparound over 0..2 while skipping empty slots, shows
 * the new card and plays a sound.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PRMainCardView : dLayout, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// One display object per deck slot; slots without a card keep their inspector value.
    /// </summary>
    public GameObject[] _cardsObj = new GameObject[3];
    public GameObject _viewCardPosition;

    private PRCard[] _cards;
    /// <summary>
    /// Number of filled slots. Swipes are ignored when it is below 2.
    /// </summary>
    private int _cardCount;
    /// <summary>
    /// Slot currently shown, always in 0..2.
    /// </summary>
    private int _index;

    private Vector2 preVec;

    void Start()
    {
        // Outside the tutorial-finished state nothing is built and _cardCount stays 0, so
        // checkAction returns 0 and swipes do nothing.
        if (PRAccount.Instance.TutorialStep != -1) return;

        _cards = PRDeck.Instance.MainUnit.Deck;

        if(_cards[0] != null) {
            _cardCount++;
            _cardsObj[0] = _cards[0].GetImage(true);
            _cardsObj[0].transform.SetParent(transform, false);
            _cardsObj[0].GetComponent<RectTransform>().anchoredPosition = _viewCardPosition.GetComponent<RectTransform>().anchoredPosition;
            _cardsObj[0].GetComponent<RectTransform>().anchorMin = _viewCardPosition.GetComponent<RectTransform>().anchorMin;
            _cardsObj[0].GetComponent<RectTransform>().anchorMax = _viewCardPosition.GetComponent<RectTransform>().anchorMax;
            _cardsObj[0].GetComponent<RectTransform>().localScale = _viewCardPosition.GetComponent<RectTransform>().localScale;
        }

        if (_cards[1] != null) {
            _cardCount++;
            _cardsObj[1] = _cards[1].GetImage(true);
            _cardsObj[1].transform.SetParent(transform, false);
            _cardsObj[1].SetActive(false);
            _cardsObj[1].GetComponent<RectTransform>().anchoredPosition = _viewCardPosition.GetComponent<RectTransform>().anchoredPosition;
            _cardsObj[1].GetComponent<RectTransform>().anchorMin = _viewCardPosition.GetComponent<RectTransform>().anchorMin;
            _cardsObj[1].GetComponent<RectTransform>().anchorMax = _viewCardPosition.GetComponent<RectTransform>().anchorMax;
            _cardsObj[1].GetComponent<RectTransform>().localScale = _viewCardPosition.GetComponent<RectTransform>().localScale;
        }

        if (_cards[2] != null) {
            _cardCount++;
            _cardsObj[2] = _cards[2].GetImage(true);
            _cardsObj[2].transform.SetParent(transform, false);
            _cardsObj[2].SetActive(false);
            _cardsObj[2].GetComponent<RectTransform>().anchoredPosition = _viewCardPosition.GetComponent<RectTransform>().anchoredPosition;
            _cardsObj[2].GetComponent<RectTransform>().anchorMin = _viewCardPosition.GetComponent<RectTransform>().anchorMin;
            _cardsObj[2].GetComponent<RectTransform>().anchorMax = _viewCardPosition.GetComponent<RectTransform>().anchorMax;
            _cardsObj[2].GetComponent<RectTransform>().localScale = _viewCardPosition.GetComponent<RectTransform>().localScale;
        }

        // Start on the first filled slot and show its card.
        while (_index < 2 && _cards[_index] == null) {
            _index++;
        }
        // If all three slots are empty the loop stops at 2 and nothing is shown.
        if (_cards[_index] != null) {
            _cardsObj[_index].SetActive(true);
        }
    }

    private void initCard(int check)
    {
        if (check == -1) {// left
            _cardsObj[_index].SetActive(false);
            _index--;
            // Wraps from slot 0 to slot 2.
            if (_index < 0) {
                _index = 2;
            }

            // Stepping left skips empty slots. With only slot 2 empty, going left from 0 lands
            // on 1.
            while (_cardCount > 0 && _cards[_index] == null) {
                _index--;
                if (_index < 0) {
                    _index = 2;
                }
            }
            _cardsObj[_index].SetActive(true);
        }
        else if (check == 1) {// right
            _cardsObj[_index].SetActive(false);
            _index++;
            if (_index > 2) {
                _index = 0;
            }

            // Stepping right skips empty slots, wrapping past slot 2 to slot 0.
            while (_cardCount > 0 && _cards[_index] == null) {
                _index++;
                if (_index > 2) {
                    _index = 0;
                }
            }

            _cardsObj[_index].SetActive(true);
        }

        // Only an actual step plays the sound; a short drag (0) stays silent.
        if (check != 0) {
            PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back);
        }

        Debug.Log("index card : " + _index);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Press point in this view's local space, read again at release by checkAction.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), data.position, data.pressEventCamera, out preVec);
    }

    public void OnPointerUp(PointerEventData data)
    {
        Vector2 newVec;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), data.position, data.pressEventCamera, out newVec);
        initCard(checkAction(newVec));
    }

    private int checkAction(Vector2 newVec)
    {
        // With fewer than two cards there is nothing to switch to.
        if(_cardCount < 2) return 0;

        int result = 0;
        float mEndPos;
        float mStartPos = 0f;
        float canvasWidth = dScene.mainCanvas.referenceResolution.x;

        // Both branches compute the same value. Half the canvas width cancels out in the
        // difference, so vGesture is simply press x minus release x.
        if (preVec.x  < 0) {
            mEndPos = (canvasWidth / 2) + preVec.x;
        }
        else {
            mEndPos = (canvasWidth / 2) + preVec.x;
        }

        if (newVec.x < 0) {
            mStartPos = (canvasWidth / 2) + newVec.x;
        }
        else {
            mStartPos = (canvasWidth / 2) + newVec.x;
        }

        // Example on a 640-wide canvas: press x 150 gives 470, release x -100 gives 220, and
        // vGesture = 250. So moving the finger left by 200 or more steps right (1).
        float vGesture = mEndPos - mStartPos;

        // The threshold is 200 canvas units; a 199-unit drag gives 0.
        if (vGesture > 0 && Math.Abs(vGesture) >= 200) {
            result = 1;
        }
        else if (vGesture < 0 && Math.Abs(vGesture) >= 200) {
            result = -1;
        }
        else {
            result = 0;
        }

        return result;
    }
}
