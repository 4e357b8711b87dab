/*
 * Lists the GOLD product group as a table sorted by ascending price and buys gold through a
 * confirm dialog. PRGoldView loads and sorts the products, and it reloads them whenever PRShop
 * fires the refresh callback registered in Start. Each row is a PRGoldCell. Its buy button opens a
 * dialog with itself as delegate. On OK, the cell looks up the open PRGoldView and calls buyGold,
 * which sends the purchase to PRShop and shows a completion dialog in the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRGoldCell : dTableViewCell, dPopupDialogDelegate {
	
	PRProduct _gold = null;

	public void SetCell(PRProduct gold) {

		_gold = gold;

		// The cell template must contain children at txtName and btnBuy/numPrice. Otherwise
		// FindChild returns null and the GetComponent call throws.
		Text txtName = transform.FindChild("txtName").GetComponent<Text>();
		dNumber numPrice = transform.FindChild("btnBuy/numPrice").GetComponent<dNumber>();
		
		txtName.text = gold.Name;
		// Price is cast to int because dNumber takes an int.
		numPrice.initNumber((int)gold.Price);
	}

	// セルが押された時した時
	public override void onClick() {
	}

	// コインを購入する
	public void btnBuyTouch() {

		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

		// ダイアログを開く
		GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog" , this);
		PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
		comp.initDialog( "Gold",true,string.Format( "コインx{0}を購入しますか？ ",_gold.Amount) );
	}

	// ダイアログボタンが押された場合
	public void dialogOkTouch(dPopupDialog dialog) {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		// Matches the "Gold" tag that btnBuyTouch gives to initDialog. If no PRGoldView is open,
		// OK only plays the sound.
		if(dialog.Type == "Gold") {
			GameObject view = PRUI.Instance.GetView( "PRGoldView");
			if(view != null) {
				PRGoldView comp = view.GetComponent<PRGoldView>();
				comp.buyGold( _gold);
			}
		}
	}

	// ダイアログでキャンセルが押された場合
	public void dialogCancelTouch(dPopupDialog dialog) {
	}
}

public class PRGoldView : dLayout, dTableViewDelegate {

	PRProduct[] _arrGold = null;
	PRProduct selectGold;

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;

	void Start () {
		PRShop.Instance.AddDelegate(this,new MSDelegateManager.RefreshDataDelegate(initData));
		initData();
	}

	// 初期化関数
	void initData() {

		// アイテム一覧の更新
		_arrGold = PRShop.Instance.GetProducts(PR.ProductGroup.GOLD);

		// ここまでの対象商品リストをソートする
		List<PRProduct> arrTemp = new List<PRProduct>();
		foreach(PRProduct product in _arrGold) {
			arrTemp.Add(product);
		}
		// Uses the same ascending order as the cash list: 500, 50 and 200 become 50, 200 and 500.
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
		_arrGold = arrTemp.ToArray();

		// 一覧作成
		_tblView.Delegate = this;
		_tblView.invalidate();
	}

	void OnDestroy() {
		PRShop.Instance.RemoveDelegate(this);
	}

	// テーブルビューデリゲート関数
	public int GetCellCount() {
		// Returns 0 until initData has filled the array.
		if(_arrGold == null) {
			return 0;
		}
		return _arrGold.Length;
	}
	public Rect GetCellRect() {
		return _cell.GetComponent<RectTransform>().rect;
	}
	public GameObject GetCell(int index) {
		
		GameObject cell = Instantiate(_cell) as GameObject;
		PRGoldCell cellRoot = cell.GetComponent<PRGoldCell>();

		PRProduct gold = _arrGold[index];
		cellRoot.SetCell(gold);

		return cell;
	}
	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell,int index) {
	}

	// 通貨を購入
	public void buyGold(PRProduct gold) {
		selectGold = gold;
		PRShop.Instance.BuyProduct(selectGold,delegate( int status , JObject json ){
			
			GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog");
			PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
			comp.initDialog( string.Empty, false ,string.Format("購入を完了しました。") );
		});
	}
}
