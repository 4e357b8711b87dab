/*
 * Shows the player's collected cards grouped into lists, one table row per group, and opens a
 * detail view for a tapped group. On Awake the view becomes the table's delegate and asks PRDeck
 * for the collection. Only a status of 1 replaces the empty dictionary and redraws the table. Each
 * row draws the first card of its group, and a tap hands the whole group to PRCardCollectionView2.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// File Name : PRCardCollectionCell.cs
/// Content : TableViewCell for collecting card to player
///             only Image, Text in layout
/// </summary>
public class PRCardCollectionCell : dTableViewCell
{
    public Image		_imgMember;
	public Text			_txtName;

	void OnDestroy()
	{
		_imgMember = null;
		_txtName = null;
	}

	/// <summary>
	/// Only the first card is drawn and index is not read; an empty list leaves the cell's text and
	/// image as they were.
	/// </summary>
	public void setCell( List<PRCard> arrCard, int index )
	{
		if (arrCard.Count <= 0)
		{
			dLog.Warning("collect card is 0");
			return;
		}

		PRCard card = arrCard[0];
		_txtName.text = card.Character.Name;
		_imgMember.sprite = dAssetBundle.FindAsset<Sprite>("Cards/", card.Character.DefaultImage);
	}
}

/// <summary>
/// File Name : PRCardCollectionView.cs
/// Content : List of cards collected by player
/// </summary>
public class PRCardCollectionView : dLayout, dTableViewDelegate
{
	[Header("TableView")]
	public dTableView		_collectionTable;
	public GameObject		_collectionCell;

	private	Dictionary<string, List<PRCard>> _collections = new Dictionary<string, List<PRCard>>();

	void Awake()
	{
		_collectionTable.Delegate = this;

		PRDeck.Instance.GetCollection( delegate (int status, JObject json, Dictionary<string, List<PRCard>> collections)
		{
			if (status == 1)
			{
				_collections = collections;
				_collectionTable.invalidate();
			}
		});
	}

	void OnDestroy()
	{
		_collectionTable = null;
		_collectionCell	 = null;
		_collections.Clear();
		_collections = null;
	}

	public int GetCellCount()
	{
		return _collections.Count;
	}

	public Rect GetCellRect()
	{
		return new Rect(0, 0, 650, 130);
	}

	/// <summary>
	/// Row indexes map to dictionary keys "1", "2" and so on, so row 0 reads key "1". The keys must
	/// run from "1" up to Count, or the lookup throws KeyNotFoundException.
	/// </summary>
	public GameObject GetCell( int index)
	{
		// All excess cards of the same member
		string member = (index+1).ToString();
		GameObject cell = Instantiate(_collectionCell) as GameObject;
		cell.GetComponent<PRCardCollectionCell>().setCell( _collections[member], index );
		return cell;
	}

	public void onCellClicked( dTableViewCell cell, int index )
	{
		dLog.Debug("onCellClicked : " + index);

		// Uses the same row-to-key mapping as GetCell; the group is passed on once AddViewWithAni
		// supplies the created view.
		string member = (index+1).ToString();
		PRUI.Instance.AddViewWithAni( PRUI.UI_TYPE.MENU_COLLECT_2, delegate (GameObject addView)
		{
			addView.GetComponent<PRCardCollectionView2>().setCards( _collections[member] );
		});
	}

	public void FocusCellIndex( int index )
	{
	}
}
