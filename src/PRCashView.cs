/*
 * Lists the CASH product group as a table sorted by price from low to high and buys a chosen
 * product through PRShop. Start registers initData as the shop's refresh callback and then calls
 * it once, so the list is rebuilt whenever shop data changes. OnDestroy removes that registration.
 * The table pulls its rows through the dTableViewDelegate methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRCashView : dLayout, dTableViewDelegate {

	PRProduct[] arrCashShop;
	PRProduct selectCash;

	[Header("TableView")]
	[Space(5)]
	public dTableView _table;
	public GameObject _cell;

	void Start () {
		PRShop.Instance.AddDelegate(this,new MSDelegateManager.RefreshDataDelegate(initData));
		initData();
	}

	// 初期化関数
	void initData() {

		// 情報の取得
		arrCashShop = PRShop.Instance.GetProducts(PR.ProductGroup.CASH);

		// ここまでの対象商品リストをソートする
		List<PRProduct> arrTemp = new List<PRProduct>();
		foreach(PRProduct product in arrCashShop) {
			arrTemp.Add(product);
		}
		// Sorts by ascending price, so prices 300, 100 and 200 come out as 100, 200 and 300.
		// List.Sort is not stable, so products with equal prices may appear in either order.
		arrTemp.Sort(delegate(PRProduct x, PRProduct y) {
			if(x.Price == y.Price) {
				return 0;
			}
			else if(x.Price < y.Price) {
				return -1;
			}
			else {
				return 1;
			}
		});
		arrCashShop = arrTemp.ToArray();

		// 一覧作成
		_table.Delegate = this;
		_table.invalidate();
	}

	void OnDestroy() {
		PRShop.Instance.RemoveDelegate(this);
	}

	// テーブルビューデリゲート関数
	public int GetCellCount() {
		return arrCashShop.Length;
	}
	public Rect GetCellRect() {
		return _cell.GetComponent<RectTransform>().rect;
	}
	public GameObject GetCell(int index) {
		// Each call instantiates a new copy of the _cell template. The index follows the sorted
		// order of arrCashShop.
		GameObject cell = Instantiate(_cell) as GameObject;
		PRCashCell cellRoot = cell.GetComponent<PRCashCell>();
		cellRoot.SetCell(index,arrCashShop[index]);
		return cell;
	}
	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell,int index) {
	}

	// 通貨を購入
	public void buyCash(PRProduct cash) {
		// selectCash keeps only the product from the most recent call.
		selectCash = cash;
		PRShop.Instance.BuyProduct(selectCash,delegate( int status , JObject json ){
			
			GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog");
			PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
			comp.initDialog( string.Empty, false ,string.Format("購入を完了しました。") );
		});
	}
}
