/*
 * Lists the SONG product group as a table in the order PRShop returns it and buys songs through a
 * confirm dialog. PRSongShopView loads the list in initData, which runs from Start and from each
 * PRShop refresh callback. Each PRSongShopCell shows a 1-based row number, the song name, the
 * descript text, a cover loaded from the CDN, and either the price or a sold mark. The cell's OK
 * handler finds the open PRSongShopView and calls buySong. On status 1, buySong shows a completion
 * dialog and reruns Start to redraw the list.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRSongShopCell : dTableViewCell, dPopupDialogDelegate {
	
	PRProduct _song = null;

	public void SetCell(PRProduct song, int index) {

		_song = song;
		// Converts the zero-based table index into the displayed row number, so row 0 shows "1".
		index ++;

		// The template must contain every child path used here. Otherwise FindChild returns null
		// and the GetComponent call throws.
		Text txtIndex = 	transform.FindChild("imgIndex/txtIndex").	GetComponent<Text>();
		Text txtSong = 		transform.FindChild("txtSong").				GetComponent<Text>();
		Text txtArtist = 	transform.FindChild("txtArtist").			GetComponent<Text>();
		dNumber numPrice = transform.FindChild("btnBuy/numPrice").	GetComponent<dNumber>();

		Image imgGem = 		transform.FindChild("btnBuy/imgGem").		GetComponent<Image>();
		Image imgSold = 	transform.FindChild("btnBuy/imgSold").		GetComponent<Image>();
		
		Image imgCover = 	transform.FindChild("imgCover").			GetComponent<Image>();
		Button btnBuy = 	transform.FindChild("btnBuy").				GetComponent<Button>();
		
		txtIndex.text = index.ToString();				// 番号テキスト
		txtSong.text = song.Name;						// 曲名テキスト
		txtArtist.text = song.Descript;					// アーティストテキスト

		// The cover URL is the CDN prefix joined with the product's ImageURL. The image is
		// requested at the cover rect's current width and height.
		imgCover.GetComponent<dSprite>().LoadNetImage(MS.CDN + song.ImageURL,new Vector2(imgCover.GetComponent<RectTransform>().rect.width,imgCover.GetComponent<RectTransform>().rect.height));

		// 購入済みの曲
		if(song.IsPaid()) {
			numPrice.gameObject.SetActive(false);
			btnBuy.interactable = false;
			imgGem.gameObject.SetActive(false);
			imgSold.gameObject.SetActive(true);
		}
		// 価格の表示
		else {
			numPrice.initNumber((int)song.Price);
			btnBuy.interactable = true;
			imgGem.gameObject.SetActive(true);
			imgSold.gameObject.SetActive(false);
		}
	}

	// セルが押された時した時
	public override void onClick() {
	}

	// 曲を購入
	public void btnBuyTouch() {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_main);

		//ダイアログを開く
		GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog" , this);
		PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
		// The "Song" tag here is what dialogOkTouch checks below.
		comp.initDialog( "Song",true,string.Format( "{0} を購入しますか？",_song.Name) );
	}

	// ダイアログボタンが押された場合
	public void dialogOkTouch(dPopupDialog dialog) {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
		// If no PRSongShopView is open, OK only plays the sound.
		if(dialog.Type == "Song") {
			GameObject view = PRUI.Instance.GetView( "PRSongShopView");
			if(view != null) {
				PRSongShopView comp = view.GetComponent<PRSongShopView>();
				comp.buySong( _song);
			}
		}
	}

	// ダイアログでキャンセルが押された場合
	public void dialogCancelTouch(dPopupDialog dialog) {
	}
}

public class PRSongShopView : dLayout, dTableViewDelegate {

	PRProduct[] _arrSong = null;
	PRProduct selectSong;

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

		// 検索対象の曲・商品を取得する
		_arrSong = PRShop.Instance.GetProducts(PR.ProductGroup.SONG);

		// 一覧作成
		_tblView.Delegate = this;
		_tblView.invalidate();
	}

	void OnDestroy() {
		PRShop.Instance.RemoveDelegate(this);
	}

	// テーブルビューデリゲート関数
	public int GetCellCount() {
		// Returns 0 until initData has loaded the array.
		if(_arrSong == null) {
			return 0;
		}
		return _arrSong.Length;
	}
	public Rect GetCellRect() {
		return _cell.GetComponent<RectTransform>().rect;
	}
	public GameObject GetCell(int index) {
		
		GameObject cell = Instantiate(_cell) as GameObject;
		PRSongShopCell cellRoot = cell.GetComponent<PRSongShopCell>();

		PRProduct song = _arrSong[index];
		cellRoot.SetCell(song,index);

		return cell;
	}
	public void FocusCellIndex(int index) {
	}

	public void onCellClicked(dTableViewCell cell,int index) {
	}

	// 曲を購入
	public void buySong(PRProduct song) {
		selectSong = song;
		PRShop.Instance.BuyProduct(selectSong,delegate( int status , JObject json ){

			if(status == 1){
				GameObject dialog = PRUI.Instance.AddDialog( "PRDefaultDialog");
				PRDefaultDialog comp = dialog.GetComponent<PRDefaultDialog>();
				comp.initDialog( string.Empty, false ,string.Format("購入を完了しました。") );
				
				// Rerunning Start calls AddDelegate with initData and runs initData again. The
				// reload redraws the purchased song as sold.
				Start();
			}
		});
	}
}
