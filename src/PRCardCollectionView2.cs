/*
 * Lists the cards of one group, given through setCards, as a grid and opens a detail popup for a
 * tapped card. setCards replaces the list and redraws the table. GetCellCount and GetCell read
 * that list, so the table is empty until setCards runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// File Name : PRCardCollectionView2.cs
/// Content : View to display card details
/// </summary>
public class PRCardCollectionView2 : dLayout, dTableViewDelegate
{
	[Header("TableView")]
	public dTableView		_cardTable;
	public GameObject		_cardCell;

	private	List<PRCard>	_arrCell = new List<PRCard>();

	void Awake()
	{
		_cardTable.Delegate = this;
	}

	void OnDestroy()
	{
		_cardTable = null;
		_cardCell  = null;
		_arrCell   = null;
	}

	public void setCards( List<PRCard> card )
	{
		// Keeps the caller's list object itself, so this view and the collection view's dictionary
		// share it.
		_arrCell = card;
		_cardTable.invalidate();
	}

	public int GetCellCount()
	{
		return _arrCell.Count;
	}

	public Rect GetCellRect()
	{
		return new Rect(0, 0, 158, 156);
	}

	public GameObject GetCell(int index)
	{
		GameObject cell = Instantiate(_cardCell) as GameObject;
		// Draws the card at 0.7 scale with its IsCollect flag, then marks the thumbnail as
		// collected when the cell has one.
		cell.GetComponent<PRCardTableViewCell>().setCell<PRCard>( _arrCell[index], 0.7f, _arrCell[index].IsCollect );
		if (cell.GetComponent<PRCardTableViewCell>()._thumbnail != null)
		{
			cell.GetComponent<PRCardTableViewCell>()._thumbnail.GetComponent<PRCardThumbnail>().SetCollect();
		}

		return cell;
	}

	public void onCellClicked( dTableViewCell cell, int index )
	{
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );
		dLog.Debug("onClick : " + index);

		PRCard card = _arrCell[index];
		GameObject addView = PRUI.Instance.AddPopup( "PRCardAnimationView" );
		addView.GetComponent<PRCardAnimationView>().setInfo<PRCard>(PRCardAnimationView.CARD_ACTION.DETAL, card );
	}

	public void FocusCellIndex( int index )
	{
	}
}
