/*
 * Lists one row per entry of the account's item-count dictionary. Each PRItemsCell shows the
 * item's name, icon and count. Clicking a row opens a PRItemDialog in use mode, with the
 * PRItemPopup found three parents above the cell as its delegate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using static PR;

using UnityEngine;
using UnityEngine.UI;


public class PRItemsCell : dTableViewCell{
		
	Item _item;
	int _count = 0;
	
	public void SetCell(Item item, int count)
	{
		_item = item;
		_count = count;

		Image imgItem = transform.FindChild ("imgItem").GetComponent<Image>();
		Text txtName = transform.FindChild ("txtName").GetComponent<Text>();
		dNumber numCount = transform.FindChild ("numCount").GetComponent<dNumber> ();;

		txtName.text = PR.GetItem(item);
		numCount.initNumber (_count);
		imgItem.sprite = dUtils.GetSpriteFindInTexture("Items/Items", string.Format ("item_{0}", PR.GetItem (item)));
	}

	public override void onClick()
	{
		// The delegate is found by walking exactly three parents up. If the cell prefab is moved
		// elsewhere in the hierarchy, GetComponent returns nothing here and the dialog has no
		// delegate.
		GameObject dialog = PRUI.Instance.AddDialog("PRItemDialog", transform.parent.parent.parent.GetComponent<PRItemPopup> ());
		dialog.GetComponent<PRItemDialog> ().initView (_item, PRItemDialog.ViewType.USE);
	}
}




public class PRItemsTblView : dTableView, dTableViewDelegate
{

	Dictionary<Item, int> _dictItems;

	[Header("TableView")]
	[Space(5)]
	public GameObject _cell;
	
	void Awake ()
	{
		// Holds the dictionary that PRAccount.Instance.Item returned at Awake. Later invalidate
		// calls read this stored reference rather than asking the account again.
		_dictItems = PRAccount.Instance.Item;

		this.Delegate = this;
		
		invalidate ();
	}
	
	
	public int GetCellCount()
	{
		if(_dictItems == null)
		{
			return 0;
		}
		
		return _dictItems.Count;
	}
	
	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell(int index)
	{
		// Every call instantiates a fresh copy of the prefab.
		GameObject obj = Instantiate (_cell) as GameObject;
		PRItemsCell cell = obj.GetComponent<PRItemsCell> ();
		
		// The row index picks the dictionary's index-th key, in the order the server sent them.
		Item item  = new List<Item>(_dictItems.Keys)[index];
		// Builds a new key list for every row, so filling n rows copies the keys n times.
		cell.SetCell (item, _dictItems[item]);
		
		return obj;
	}
	
	public void FocusCellIndex(int index) 
	{
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{
		
	}
}
