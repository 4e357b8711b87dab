/*
 * Fills one recruit (gacha) row for the type its parent assigns, and runs the purchase when one of
 * its two buy buttons is pressed. SetCell stores the parent view and type, loads the banner image,
 * keeps the banner link, and shows the single-pull and ten-pull prices with a matching currency
 * icon. btnBuyTouch reuses the stored type to fetch the same product pair, checks the balance or
 * free room, and calls PRShop.BuyProduct. A successful purchase opens PRCardGachaView with the
 * returned cards or pets, and a failed check opens a PRDefaultDialog with the message instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

public class PRRecruitCell : dTableViewCell {
	
	[Space(5)]
	public GameObject _imgFriendCount;
	[Space(5)]
	public Image	_imgPrice1;
	public Image	_imgPrice10;
	[Space(5)]
	public Text		_textUse1;
	public Text		_textUse10;
	public Text		_textFriend;
	
	[Space(10)]
	public Sprite	_imgCoin;
	public Sprite	_imgGem;
	public Sprite	_imgFriend;
	
	/// <summary>
	/// Recruit view that built this cell; after a friend-point purchase the cell calls its
	/// onResume, which invalidates the table.
	/// </summary>
	PRRecruitView _parent;
	private PRRecruitView.RECRUIT_TYPE _type;
	/// <summary>
	/// Holds the Second value of the banner pair; btnLink opens it in a full web popup.
	/// </summary>
	string _link;
	
	public PRRecruitCell()
	{
	
	}
	
	public void SetCell(PRRecruitView parent, PRRecruitView.RECRUIT_TYPE type, Pair<string,string> pair)
	{
		_parent = parent;
		_type = type;
		Pair<PRProduct,PRProduct> products = null;
		
		Image imgBanner = transform.FindChild("Img_Banner").GetComponent<Image>();
		RectTransform rectBanner = imgBanner.GetComponent<RectTransform>();
		// The banner path is appended to MS.CDN and loaded at the banner's current rect size.
		imgBanner.GetComponent<dSprite>().LoadNetImage(MS.CDN + pair.First,new Vector2(rectBanner.rect.width, rectBanner.rect.height));
		_link = pair.Second;
		// Starts hidden; only the friend-point case turns it on, and that case also writes the
		// account's friend points next to it.
		_imgFriendCount.SetActive(false);
		switch(type)
		{
		case PRRecruitView.RECRUIT_TYPE.CARD_PREMIUM:
			products = PRShop.Instance.GetProductGachaCash();
			_imgPrice1.sprite = _imgGem;
			_imgPrice10.sprite = _imgGem;
			break;
		case PRRecruitView.RECRUIT_TYPE.CARD_POIN:
			_imgFriendCount.SetActive(true);
			products = PRShop.Instance.GetProductGachaFP();
			_imgPrice1.sprite = _imgFriend;
			_imgPrice10.sprite = _imgFriend;
			_textFriend.text = string.Empty + PRAccount.Instance.FriendPoint;
			break;
		case PRRecruitView.RECRUIT_TYPE.PET:
			products = PRShop.Instance.GetProductGachaGold();
			_imgPrice1.sprite = _imgCoin;
			_imgPrice10.sprite = _imgCoin;
			break;
		}
		// First is the single-pull product and Second the ten-pull one, matching the 1 and 10
		// price labels.
		_textUse1.text = string.Empty + products.First.Price;
		_textUse10.text = string.Empty + products.Second.Price;
		_imgPrice1.SetNativeSize();
		_imgPrice10.SetNativeSize();
	}
	
	public void btnLink()
	{
		GameObject popup = PRUI.Instance.AddPopup("PRFullWebPopup");
		popup.GetComponent<PRFullWebPopup>().InitWebView(_link);
	}
	
	/// <summary>
	/// index 0 buys the single-pull product; any other value buys the ten-pull one.
	/// </summary>
	public void btnBuyTouch(int index)
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);
	
		Pair<PRProduct,PRProduct> products = null;
		PRProduct product = null;
		bool bErr = false;
		string strErr = string.Empty;
			
		switch(_type)
		{
		case PRRecruitView.RECRUIT_TYPE.CARD_PREMIUM:
			{
				
				// check cost, deck space
				products = PRShop.Instance.GetProductGachaCash();
				product = (index == 0) ? products.First : products.Second;
				// Gems are checked first, then free deck slots: capacity minus owned cards minus
				// the pack amount must not go below zero. For example, capacity 50 with 45 owned
				// and a 10-card pack gives -5, which sets the room message.
				if( PRAccount.Instance.Cash < product.Price )
				{
					bErr = true; strErr = "ジェムが足りません。";
				}
				else if( PRAccount.Instance.CountOfDeck - PRDeck.Instance.GetMyCards().Length - product.Amount < 0 )
				{
					bErr = true; strErr = "保有メンバー数が足りません。";
				}
				
				if( !bErr )
				{
					PRShop.Instance.BuyProduct(product, delegate(int status, JObject json, List<Pair<PRCard,bool>> cards)
                                               {
						if( status == 1 ){
							// UI touch is switched off before the gacha view opens; the pet path
							// below does not do this.
							PRUI.Instance.SetUITouch( false );
							GameObject popup = PRUI.Instance.AddPopup("PRCardGachaView");
							popup.GetComponent<PRCardGachaView>().setCard(cards);
						}
                    });
				}
			}
			break;
		case PRRecruitView.RECRUIT_TYPE.PET:
			{
				// check cost
				products = PRShop.Instance.GetProductGachaGold();
				product = (index == 0) ? products.First : products.Second;
				// Pets follow the same order: coin balance first, then pet capacity minus owned
				// pets minus the pack amount.
				if( PRAccount.Instance.Coin < product.Price )
				{
					bErr = true; strErr = "コインが足りません。";
				}
				else if( PRAccount.Instance.CountOfPet - PRDeck.Instance.GetMyPets().Length - product.Amount < 0 )
				{
					bErr = true; strErr = "保有ペアとも数が足りません。";
				}
				
				if( !bErr )
				{
					PRShop.Instance.BuyProduct(product, delegate(int status, JObject json, List<Pair<PRPet,bool>> pets) {
						if( status == 1 )
						{
							GameObject popup = PRUI.Instance.AddPopup("PRCardGachaView");
							popup.GetComponent<PRCardGachaView>().setPet(pets);
						}});
				}
			}
			break;
		case PRRecruitView.RECRUIT_TYPE.CARD_POIN:
			{
				// check cost, deck space
				products = PRShop.Instance.GetProductGachaFP();
				product = (index == 0) ? products.First : products.Second;
				// Friend points are not compared with the price here; only deck room is checked,
				// using the same capacity arithmetic as the gem pack.
				if( PRAccount.Instance.CountOfDeck - PRDeck.Instance.GetMyCards().Length - product.Amount < 0 )
				{
					bErr = true; strErr = "保有数の上限を超えています。";
				}
				
				if( !bErr )
				{
					PRShop.Instance.BuyProduct(product, delegate(int status, JObject json, List<Pair<PRCard,bool>> cards) {
						if( status == 1 )
						{
							PRUI.Instance.SetUITouch(false);
							GameObject popup = PRUI.Instance.AddPopup("PRCardGachaView");
							popup.GetComponent<PRCardGachaView>().setCard(cards);
							// onResume invalidates the parent's table, and SetCell reads
							// PRAccount.FriendPoint again when cells are built.
							_parent.onResume();
						}});
				}
			}
			break;
		}
		
		// Only one message is ever shown, because each branch stops at its first failed check.
		if( bErr ){
			GameObject popup = PRUI.Instance.AddDialog("PRDefaultDialog", null);
			popup.GetComponent<PRDefaultDialog>().initDialog(string.Empty, false, strErr);
		}
	}
}
