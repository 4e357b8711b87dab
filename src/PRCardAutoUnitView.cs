/*
 * Popup that fills a deck unit with the three cards that score highest for a chosen brand. A tap
 * on the popup's own surface closes it without changes. CardUnitLayout and Unit must be set before
 * onClicked runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using static PR;

public class PRCardAutoUnitView : dLayout, IPointerDownHandler
{
	PRCardUnitLayout _cardUnitLayout;
	PRDeck.Unit _unit;

	#region Properties
	public PRCardUnitLayout CardUnitLayout{ set{ _cardUnitLayout = value;}}
	public PRDeck.Unit Unit{set{ _unit = value;}}
	
	#endregion
	#region implementation
	private void OnDestroy()
	{
		_cardUnitLayout = null;
		_unit = null;
	}
	
	public void onClicked(int index)
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		List<PRCard> myCards = new List<PRCard>();
		foreach(PRCard myCard in PRDeck.Instance.GetMyCards())
		{
			myCards.Add(myCard);
		}

		Brand brand = (Brand)index;
		myCards.Sort(delegate(PRCard target1, PRCard target2){

			// Sorts in descending order by comparing target2 to target1: values 5 and 9 end up
			// with 9 first. Slots 0, 1 and 2 are then replaced, and fewer cards fill fewer slots.
			return target2.GetBrandStatus(brand).Value.CompareTo(target1.GetBrandStatus(brand).Value);
		});

		int i = 0;
		foreach(PRCard myCard in myCards)
		{
			PRDeck.Instance.ReplaceCardInUnit(myCard, _unit, i++);
			if(i == 3)
				break;
		}
		
		_cardUnitLayout.onResume();
		PRUI.Instance.removePopup(gameObject, true);
	}
	#endregion

	public void OnPointerDown (PointerEventData eventData)
	{
		PRUI.Instance.removePopup(gameObject, true);
	}
}
