/*
 * Lists the ITEM product group as a table sorted by price from high to low and buys items through
 * a detail dialog. PRItemShopView loads and sorts the products in initData. initData runs once
 * from Start and again on each PRShop refresh callback. Each PRItemShopCell shows an item's name,
 * short description, magnification text, price and sprite, looked up by the product UID. Pressing
 * buy opens a PRItemDialog in SHOP mode. Its OK button reaches the open PRItemShopView's buyItem,
 * which shows a completion dialog only when PRShop reports status 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRItemShopCell : dTableViewCell, dPopupDialogDelegate {
	
	PRProduct _item = null;

	public void SetCell(PRProduct item) {

		_item = item;

		// The template must contain children at txtName, txtDesc, imgItem/txtMagnification,
		// btnBuy/numPrice and imgItem. If any is missing, FindChild returns null and the
		// GetComponent call throws.
		Text txtName = 			transform.FindChild("txtName").		GetComponent<Text>();
		Text txtDesc = 			transform.FindChild("txtDesc").		GetComponent<Text>();
		Text txtMagnification = transform.FindChild("imgItem/txtMagnification").GetComponent<Text>();

		dNumber numPrice = transform.FindChild("btnBuy/numPrice").	GetComponent<dNumber>();
		
		Image imgIndex = transform.FindChild("imgItem").GetComponent<Image>();
		
		txtName.text = PR.GetItemName(item.UID);
		txtDesc.text = PR.GetItemShortDesc(item.UID);
		txtMagnification.text = PR.GetItemMagnification(_item.UID);

		numPrice.initNumber((int)item.Price);
		// The sprite name is built from the UID, so UID 12 looks up "item_12" in the Items/Items
		// texture.
		imgIndex.sprite = dUtils.GetSpriteFindInTexture( "Items/Items",string.Format("item_{0}",item.UID));
	}

	// セルが押された時した時
	public override void onClick() {
	}

	// アイテムを購入
	public void btnBuyTouch() {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

		// The cell passes itself as the delegate, so the dialog's buttons call dialogOkTouch or
		// dialogCancelTouch on this cell.
		GameObject dialog = PRUI.Instance.AddDialog( "PRItemDialog" , this);
		PRItemDialog comp = dialog.GetComponent<PRItemDialog>();
		comp.initView(PR.GetItem(_item.UID),PRItemDialog.ViewType.SHOP);
	}

	// ダイアログボタンが押された場合
	public void dialogOkTouch(dPopupDialog dialog) {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		// The tag compared here is the same prefab name given to AddDialog in btnBuyTouch. If no
		// PRItemShopView is open, nothing is bought.
		if(dialog.Type == "PRItemDialog") {
			GameObject view = PRUI.Instance.GetView( "PRItemShopView");
			if(view != null) {
				PRItemShopView comp = view.GetComponent<PRItemShopView>();
				comp.buyItem( _item);
			}
		}
	}

	// ダイアログでキャンセルが押された場合
	public void dialogCancelTouch(dPopupDialog dialog) {
	}
}

public class PRItemShopView : dLayout, dTableViewDelegate {

	PRProduct[] _arrItem = null;
	PRProduct selectItem;

	[Space(5)]
	[Header("TableView")]
	public dTableView _tblView;
	public GameObject _cell;

	void Start () {
		PRShop.Instance.AddDelegate(this,new MSDelegateManager.RefreshDataDelegate(initData));
		initData();
	}

	// 初期化関数
	void initData() {

		// アイテム一覧の更新
		_arrItem = PRShop.Instance.GetProducts(PR.ProductGroup.ITEM);

		// ここまでの対象商品リストをソートする
		List<PRProduct> arrTemp = new List<PRProduct>();
		foreach(PRProduct product in _arrItem) {
			arrTemp.Add(product);
		}
		// Sorts in descending order, unlike the cash and gold lists: prices 100, 300 and 200
		// become 300, 200 and 100. Equal prices may end up in either order.
		arrTemp.Sort(delegate(PRProduct x, PRProduct y) {
			if(x.Price == y.Price) {
				return 0;
			}
			else if(x.Price > y.Price) {
				return -1;
			}
			else {
				return 1;
			}
		});
		_arrItem = arrTemp.ToArray();

		// 一覧作成
		_tblView.Delegate = this;
		_tblView.invalidate();
	}

	void OnDestroy() {
		PRShop.Instance.RemoveDelegate(this);
	}

	// テーブルビューデリゲート関数
	public int GetCellCount() {
		if(_arrItem == null) {
			return 0;
		}
		return _arrItem.Length;
	}
	public Rect GetCellRect() {
		return _cell.GetComponent<RectTransform>().rect;
	}
	public GameObject GetCell(int index) {
		
		GameObject cell = Instantiate(_cell) as GameObject;
		PRItemShopCell cellRoot = cell.GetComponent<PRItemShopCell>();

		cellRoot.SetCell(_arrItem[index]);

		return cell;
	}
	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell,int index) {
	}

	// アイテムを購入
	public void buyItem(PRProduct item) {
		selectItem = item;
		PRShop.Instance.BuyProduct(selectItem,delegate( int status , JObject json ){

			// Any status other than 1 produces no dialog.
			if(status == 1){
				GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog");
				PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
				comp.initDialog( string.Empty, false ,string.Format("購入を完了しました。") );
			}
		});
	}
}
