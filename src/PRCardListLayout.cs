/*
 * Shows the player's cards or pets in a scrolling table and, depending on the screen type passed
 * to setType, lets the player inspect them, pick one for a unit, equip a pet, evolve, sell or
 * exchange. setType records the type, shows the matching sub-panel and loads the source array.
 * init then sorts it, clears the picks, redraws the table and updates the counters. The table
 * pulls its rows through the dTableViewDelegate methods, which read the shared _arrCell array,
 * while sell and exchange picks collect in _arrSell. Dialogs opened with this layout as delegate
 * call back into dialogOkTouch and dialogCancelTouch, which branch on dialog.Type or _type to send
 * deck requests and open follow-up views.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Newtonsoft.Json.Linq;

/// <summary>
/// Serves as its own table data source and as the delegate of the dialogs it opens with itself, so
/// those callbacks rely on _type, SelectCardId and SelectPetId still holding the values they had
/// when the dialog opened.
/// </summary>
public class PRCardListLayout : dLayout, PRSortDelegate, dPopupDialogDelegate, dTableViewDelegate {
	#region INSPECTOR
	[Space(5)]
	public Image _imgSub;
	public Image _imgSellType;
	public Image _imgTargetType;

	[Space(10)]
	[Header("Table")]
	public dTableView _cardTable;
	public GameObject _cardTableCell;

	[Space(10)]
	[Header("Sub")]
	public GameObject _panSub;
	public GameObject _panSell;
	public GameObject _panExchange;

	[Header("Sprite")]
	[Space(10)]
	public Sprite _imgType;
	public Sprite _imgGrade;
	public Sprite _imgLevel;

	[Space(5)]
	public Sprite _imgTextMember;
	public Sprite _imgTextPet;

	[Space(5)]
	public Sprite _imgSubPetBye;

	[Space(5)]
	public Sprite _imgSubCardBye;

	[Space(5)]
	public Sprite _imgTargetCard;
	public Sprite _imgTargetPet;

	public Sprite _imgSellCard;
	public Sprite _imgSellPet;

	public Sprite _imgSortingUp;
	public Sprite _imgSortingDown;
	#endregion

	#region MEMBER VARIABLES
	/// <summary>
	/// Rows of the table, a PRCard[] or PRPet[] built from PRDeck; it is replaced rather than
	/// edited by setType, the card/pet toggle, sorting and request callbacks, and SortingCell tells
	/// the two kinds apart by casting the array.
	/// </summary>
	private object[] _arrCell;

	private PRUI.UI_TYPE _type;

	/// <summary>
	/// True while the list holds cards; in setType only CARD_PET sets it false, and onClicked(1)
	/// flips it on the sell screen. It picks the deck limit, the purchase dialog and the sell
	/// dialog kind.
	/// </summary>
	private bool _isCard = true;
	/// <summary>
	/// Sort direction; when true, SortingCell swaps the compare operands so larger sort values come
	/// first.
	/// </summary>
	private bool _isDescendingOrder = true;

    /// <summary>
    /// Unit being edited; it is passed to every cell and, in CARD_UNIT_SELECT, used to mark cards
    /// already in it and to receive the chosen card at _unitCardPos.
    /// </summary>
    private PRDeck.Unit _selectUnit;
    private int _unitCardPos;

    public string SelectCardId { get; set; }

	public string SelectPetId { get; set; }

	public PRDeck.Unit SelectUnit {
		set { _selectUnit = value; }
	}

	public int UnitCardPos {
		set { _unitCardPos = value; }
	}

	/// <summary>
	/// Sort key as a PR.SORT_TYPE value, cycled through 1, 2, 3 by setSortType; starting at 1 means
	/// the first list is sorted by that key.
	/// </summary>
	private int _soringIndex = 1;


	/// <summary>
	/// Cards or pets picked on the sell or exchange screens, at most 10 because onCellClicked
	/// refuses an eleventh; init empties it, so reloading the list or finishing a request drops the
	/// picks.
	/// </summary>
	private List<object> _arrSell = new List<object>();
	#endregion

	#region UNITY FUNCTION
	// Use this for initialization
	void Awake(){
		// Hooking the delegate before the first invalidate lets the table ask this layout for
		// rows; _arrCell is still null here, so GetCellCount returns 0 until setType fills it.
		_cardTable.Delegate = this;
		_cardTable.invalidate();
	}

	void Start(){
		// Tutorial hooks run only when TutorialStep is not -1; here the recommend phase moves on
		// once the list starts.
		if ( PRAccount.Instance.TutorialStep != -1 ) {
			TutorialPhases phase = (TutorialPhases)PRAccount.Instance.TutorialStep;
			switch( phase ){
			case TutorialPhases.PhaseRecommend:
				PRTutorialScene.Instance.NextAnimation();
				break;
			}
		}
	}
	#endregion

	#region MEMBER FUNCTION
	/// <summary>
	/// Order matters: sort first so the redraw shows the sorted array, and clear the picks before
	/// refresh so the counters start at zero picks and zero coins.
	/// </summary>
	private void init(){
		SortingCell((PR.SORT_TYPE)_soringIndex);
		_arrSell.Clear();
		_cardTable.invalidate();

		setMemberCount();
		refresh();
	}

	/// <summary>
	/// Shows how many items are held against the account's card or pet limit in whichever panel the
	/// screen type uses; other types leave the counters alone. It reads _arrCell.Length, so for
	/// CARD_EVOLVE the count covers only the evolvable cards.
	/// </summary>
	public void setMemberCount(){
		dNumber curMemberNum = null;
		dNumber maxMemberNum = null;
		switch( _type ){
		case PRUI.UI_TYPE.CARD_UNIT_SELECT:
		case PRUI.UI_TYPE.CARD_DECO:
		case PRUI.UI_TYPE.CARD_EVOLVE:
		case PRUI.UI_TYPE.CARD_PET_EQUIP:
		case PRUI.UI_TYPE.CARD_LIST:
			maxMemberNum = _panSub.transform.FindChild("Img_Member").FindChild("dNumber_Max").GetComponent<dNumber>();
			curMemberNum = _panSub.transform.FindChild("Img_Member").FindChild("dNumber_Cur").GetComponent<dNumber>();
			maxMemberNum.initNumber(PRAccount.Instance.CountOfDeck);
			curMemberNum.initNumber(_arrCell.Length);
			break;
		case PRUI.UI_TYPE.CARD_PET:
			maxMemberNum = _panSub.transform.FindChild("Img_Member").FindChild("dNumber_Max").GetComponent<dNumber>();
			curMemberNum = _panSub.transform.FindChild("Img_Member").FindChild("dNumber_Cur").GetComponent<dNumber>();
			maxMemberNum.initNumber(PRAccount.Instance.CountOfPet);
			curMemberNum.initNumber(_arrCell.Length);
			break;
		case PRUI.UI_TYPE.CARD_BYE:
			maxMemberNum = _panSell.transform.FindChild("Img_Target").FindChild("dNumber_Max").GetComponent<dNumber>();
			curMemberNum = _panSell.transform.FindChild("Img_Target").FindChild("dNumber_Cur").GetComponent<dNumber>();
			curMemberNum.initNumber(_arrCell.Length);
			// The sell panel serves both kinds, so its limit follows the current card/pet toggle.
			if( _isCard ){
				maxMemberNum.initNumber(PRAccount.Instance.CountOfDeck);
			} else {
				maxMemberNum.initNumber(PRAccount.Instance.CountOfPet);
			}
			break;
		case PRUI.UI_TYPE.CARD_EXCHANGE:
			maxMemberNum = _panExchange.transform.FindChild("Img_Member").FindChild("dNumber_Max").GetComponent<dNumber>();
			curMemberNum = _panExchange.transform.FindChild("Img_Member").FindChild("dNumber_Cur").GetComponent<dNumber>();
			maxMemberNum.initNumber(PRAccount.Instance.CountOfDeck);
			curMemberNum.initNumber(_arrCell.Length);
			break;
		}	
	}

	/// <summary>
	/// Shows the pick count against the fixed cap of 10 that onCellClicked uses; on the sell screen
	/// it also totals the selling prices, e.g. two cards priced 100 and 250 show 2 picked and 350
	/// coins.
	/// </summary>
	public void refresh(){
		if( _type == PRUI.UI_TYPE.CARD_BYE ){
			dNumber max = _panSell.transform.FindChild("Img_Select").FindChild("dNumber_Max").GetComponent<dNumber>();
			dNumber cur = _panSell.transform.FindChild("Img_Select").FindChild("dNumber_Cur").GetComponent<dNumber>();
			dNumber coin = _panSell.transform.FindChild("Img_Coin").FindChild("dNumber_Coin").GetComponent<dNumber>();
			max.initNumber(10);
			int priceTotal = 0;
			// Each pick is either a card or a pet, so only one of the two casts adds its price.
			foreach( object info in _arrSell ){
				PRCard card = info as PRCard;
				if( card != null ){
					priceTotal += card.GetSellingPrice();
				}
				PRPet pet = info as PRPet;
				if( pet != null ){
					priceTotal += pet.GetSellingPrice();
				}
			}
			cur.initNumber(_arrSell.Count);
			coin.initNumber(priceTotal);
		} else {
			// Every other type uses the exchange panel's pick counter.
			dNumber max = _panExchange.transform.FindChild("Img_Select").FindChild("dNumber_Max").GetComponent<dNumber>();
			dNumber cur = _panExchange.transform.FindChild("Img_Select").FindChild("dNumber_Cur").GetComponent<dNumber>();
			max.initNumber(10);
			cur.initNumber(_arrSell.Count);
		}
	}

	/// <summary>
	/// Called when the view is opened; onResume calls it again with the stored type to reload the
	/// data, and init at the end sorts and draws.
	/// </summary>
	public void setType(PRUI.UI_TYPE type){
		_type = type;

		switch(type){
		case PRUI.UI_TYPE.CARD_LIST:
			_isCard = true;
			_panSub.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		case PRUI.UI_TYPE.CARD_UNIT_SELECT:
			_isCard = true;
			_panSub.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		case PRUI.UI_TYPE.CARD_DECO:
			_isCard = true;
			_panSub.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		case PRUI.UI_TYPE.CARD_PET_EQUIP:
			_isCard = true;
			// The pet text sprite is set here and for CARD_PET; other types keep the sprite
			// assigned in the scene.
			_imgSub.sprite = _imgTextPet;
			_panSub.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		case PRUI.UI_TYPE.CARD_EVOLVE:
			{
				_isCard = true;
				_panSub.SetActive(true);
				// Only cards whose IsEvolve is true are listed; if none qualify the table is
				// empty.
				PRCard[] cards = PRDeck.Instance.GetMyCards();
				List<PRCard> evolveCards = new List<PRCard>();
				foreach( PRCard card in cards ){
					if( card.IsEvolve ){
						evolveCards.Add(card);
					}
				}
				_arrCell = evolveCards.ToArray();
			}
			break;
		case PRUI.UI_TYPE.CARD_PET:
			_isCard = false;
			_panSub.SetActive(true);
			_imgSub.sprite = _imgTextPet;
			_arrCell = PRDeck.Instance.GetMyPets();
			break;
		case PRUI.UI_TYPE.CARD_BYE:
			_isCard = true;
			_panSell.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		case PRUI.UI_TYPE.CARD_EXCHANGE:
			_isCard = true;
			_panExchange.SetActive(true);
			_arrCell = PRDeck.Instance.GetMyCards();
			break;
		}

		_imgSub.SetNativeSize();

		init();
	}

	/// <summary>
	/// Button handler keyed by an int from the UI: 0 offers to buy a larger deck, 1 toggles cards
	/// and pets on the sell screen, 2 opens the sell confirmation and 3 the exchange confirmation.
	/// The dialog's OK then comes back through dialogOkTouch.
	/// </summary>
	public void onClicked( int type ){
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );

		GameObject addView = null;

		switch( type ){
		case 0:
			{
				string dialogType = string.Empty;
				string dialogText = string.Empty;
				if( _isCard ){
					// This type string is the key dialogOkTouch matches to choose the purchase
					// request, so the two must change together.
					dialogType = "PRCardListLayout_Buy_CardDeck";
					dialogText = "ジェム1つを使って保有メンバー数を5拡張しますか？";
				}else{
					dialogType = "PRCardListLayout_Buy_PetDeck";
					dialogText = "ジェム1つを使って保有ペアとも数を5拡張しますか？";
				}

				addView = PRUI.Instance.AddDialog("PRDefaultDialog", (dPopupDialogDelegate)this, true);
				PRDefaultDialog defultDialog = addView.GetComponent<PRDefaultDialog>();
				defultDialog.initDialog(dialogType, true, dialogText );
			}
			break;
		case 1:
			if( _isCard ){
				_isCard = false;
				// Switching kind swaps the title and type sprites; init then re-sorts the new
				// array and drops picks of the other kind.
				PRUI.Instance.SetTitleSub(null, _imgSubPetBye);
				_imgSellType.sprite = _imgSellCard;
				_imgTargetType.sprite = _imgTargetPet;
				_arrCell = PRDeck.Instance.GetMyPets();
			} else {
				_isCard = true;
				PRUI.Instance.SetTitleSub(null, _imgSubCardBye);
				_imgSellType.sprite = _imgSellPet;
				_imgTargetType.sprite = _imgTargetCard;
				_arrCell = PRDeck.Instance.GetMyCards();
			}
			_imgTargetType.SetNativeSize();
			_imgSellType.SetNativeSize();
			init();
			break;
		case 2:
			// With no picks nothing opens.
			if( _arrSell.Count > 0 ){
				addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				if(_isCard){
					addView.GetComponent<PRCardDialog>().setType<List<object> >( PRCardDialog.INFO_TYPE.CARD_SELL, _arrSell );
				} else {
					addView.GetComponent<PRCardDialog>().setType<List<object> >( PRCardDialog.INFO_TYPE.PET_SELL, _arrSell );
				}
			}
			break;
		case 3:
			if( _arrSell.Count > 0 ){
				addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				addView.GetComponent<PRCardDialog>().setType<List<object> >( PRCardDialog.INFO_TYPE.CARD_EXCHANGE, _arrSell );
			}
			break;
		}
	}

	/// <summary>
	/// Copies the array into a list, sorts it by GetSortValue for the given key and stores a new
	/// array, so the array handed out by PRDeck is not reordered; a PRPet[] array takes the second
	/// path.
	/// </summary>
	public void SortingCell( PR.SORT_TYPE type ){
		PRCard[] cards = _arrCell as PRCard[];
		if(cards != null){
			List<PRCard> listCard = new List<PRCard>();
			foreach( PRCard card in cards ){
				listCard.Add( card );	
			}

			// Example: with sort values 3, 7 and 5, descending order gives 7, 5, 3 because the
			// operands are swapped, and ascending order gives 3, 5, 7. List.Sort is not stable, so
			// items with equal values may come out in any order.
			listCard.Sort(delegate(PRCard target1, PRCard target2){
				if( !_isDescendingOrder ){
					return target1.GetSortValue(type).CompareTo(target2.GetSortValue(type));
				} else {
					return target2.GetSortValue(type).CompareTo(target1.GetSortValue(type));
				}
			});

			_arrCell = listCard.ToArray();
		}

		PRPet[] pets = _arrCell as PRPet[];
		if(pets != null){
			List<PRPet> listPet = new List<PRPet>();
			foreach( PRPet pet in pets ){
				listPet.Add( pet );	
			}
			
			listPet.Sort(delegate(PRPet target1, PRPet target2){
				if( !_isDescendingOrder ){
					return target1.GetSortValue(type).CompareTo(target2.GetSortValue(type));
				} else {
					return target2.GetSortValue(type).CompareTo(target1.GetSortValue(type));
				}
			});
			
			_arrCell = listPet.ToArray();
		}
	}

	/// <summary>
	/// type 0 cycles the key 1→2→3→1 and shows its icon, type 1 flips the direction and shows its
	/// arrow; either way the list is then re-sorted and redrawn.
	/// </summary>
	public void setSortType( Image imgBtn, int type ){
		switch(type){
		case 0:
			_soringIndex++;
			if( _soringIndex > 3 ){
				_soringIndex = 1;
			}

			// The icon follows the key value now in use.
			switch((PR.SORT_TYPE)_soringIndex){
			case PR.SORT_TYPE.GRADE:
				imgBtn.sprite = _imgGrade;
				break;
			case PR.SORT_TYPE.LEVEL:
				imgBtn.sprite = _imgLevel;
				break;
			case PR.SORT_TYPE.ATTRIBUTE:
				imgBtn.sprite = _imgType;
				break;
			}
			break;
		case 1:
			if( _isDescendingOrder ){
				imgBtn.sprite = _imgSortingUp;
				_isDescendingOrder = false;
			} else {
				imgBtn.sprite = _imgSortingDown;
				_isDescendingOrder = true;
			}
			break;
		}

		imgBtn.SetNativeSize();

		SortingCell((PR.SORT_TYPE)_soringIndex);
		_cardTable.invalidate();
	}

	/// <summary>
	/// Rebuilds everything from PRDeck through setType, which also empties the picks and re-sorts,
	/// so changes made in other views appear when this layout comes back.
	/// </summary>
	public override void onResume(){
        Debug.Log("test onResume");
		setType(_type);

		if ( PRAccount.Instance.TutorialStep != -1 ) {
			TutorialPhases phase = (TutorialPhases)PRAccount.Instance.TutorialStep;
			switch( phase ){
			case TutorialPhases.PhaseMokki:
				PRTutorialScene.Instance.NextAnimation();
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the evolvable cards, then runs onResume, which reruns setType for the stored type
	/// and the tutorial hook.
	/// </summary>
	public void resetEvolve(){
		PRCard[] cards = PRDeck.Instance.GetMyCards();
		List<PRCard> evolveCards = new List<PRCard>();
		foreach( PRCard card in cards ){
			if( card.IsEvolve ){
				evolveCards.Add(card);
			}
		}
		_arrCell = evolveCards.ToArray();
		onResume();
	}
	#endregion

	#region dTableViewDelegate
	/// <summary>
	/// Returning 0 while _arrCell is null keeps the table empty before setType.
	/// </summary>
	public int GetCellCount(){
		if( _arrCell != null ){
			return _arrCell.Length;
		}

		return 0;
	}

	/// <summary>
	/// Every cell uses this fixed size.
	/// </summary>
	public Rect GetCellRect(){
		return new Rect(0, 0, 158f, 156f);
	}

	/// <summary>
	/// Builds a fresh cell from the prefab on each request and marks it by screen type. The index-0
	/// branches advance the tutorial when the first cell is built, so those steps follow the
	/// table's drawing.
	/// </summary>
	public GameObject GetCell( int index ){
		bool isPetEquip = false;
		// isPetEquip is true only for the pet list.
		if( _type == PRUI.UI_TYPE.CARD_PET ){
			isPetEquip = true;
		}
	
		GameObject cell = Instantiate (_cardTableCell) as GameObject;
		cell.GetComponent<PRCardTableViewCell>().setCell(_arrCell[index], isPetEquip, _selectUnit, 0.7f);

		PRCard card = _arrCell[index] as PRCard;
		PRPet pet = _arrCell[index] as PRPet;

		switch( _type ){
		case PRUI.UI_TYPE.CARD_EVOLVE:
			if( index == 0 ){
				if( PRAccount.Instance.TutorialStep != -1 ){
					PRTutorialScene.Instance.NextAnimation();
				}
			}
			break;
		case PRUI.UI_TYPE.CARD_UNIT_SELECT:
			foreach( PRCard c in _selectUnit.Deck ){
				if( c == null ){
					continue;
				}

				// Cards match by UserID, not by reference, so a card object from a separate load
				// still counts as in the unit.
				if( c.UserID == card.UserID ){
					cell.GetComponent<PRCardTableViewCell>().setInUsed(true);
					break;
				}
			}
			break;
		case PRUI.UI_TYPE.CARD_DECO:
			// A card whose Level equals GetMaxLevel is flagged as maxed.
			if( card.Level == card.GetMaxLevel() ){
				cell.GetComponent<PRCardTableViewCell>().setMAX(true);	
			}
			if( index == 0 ){
				if( PRAccount.Instance.TutorialStep != -1 ){
					PRTutorialScene.Instance.NextAnimation();
				}
			}
			break;
		case PRUI.UI_TYPE.CARD_PET_EQUIP:
			PRPet curPet = PRDeck.Instance.GetMyPet(SelectPetId);

			if( curPet == null ){
				dLog.Warning( " Select pet is null");
			}

			// setEnable(true) dims a cell and stops its touch, so only the cards the pet can be
			// equipped on stay touchable.
			if( curPet.IsCardEquipable(card) ){
				cell.GetComponent<PRCardTableViewCell>().setEnable(false);
			} else {
				cell.GetComponent<PRCardTableViewCell>().setEnable(true);
			}

			break;
		case PRUI.UI_TYPE.CARD_BYE:
			// On the sell screen, cards in a unit are flagged as in use and pets attached to a
			// card are flagged as equipped.
			if( _isCard ){
				if( card.IsContainUnit() ){
					cell.GetComponent<PRCardTableViewCell>().setInUsed(true);	
				}
			} else {
				if( pet.EquippedCard != null ){
					cell.GetComponent<PRCardTableViewCell>().setEquip(true);
				}
			}
			break;
		case PRUI.UI_TYPE.CARD_EXCHANGE:
			if( card.IsContainUnit() ){
				cell.GetComponent<PRCardTableViewCell>().setInUsed(true);	
			}
			break;
        case PRUI.UI_TYPE.CARD_PET:
            if (index == 0)
			{
				if( PRAccount.Instance.TutorialStep != -1 ){
					TutorialPhases phase = (TutorialPhases)PRAccount.Instance.TutorialStep;
					switch( phase ){
					case TutorialPhases.PhaseMokkiGo:
						PRTutorialScene.Instance.NextAnimation();
						break;
					}
				}
			}
			break;
		default:
			break;
		}

        return cell;
	}

	/// <summary>
	/// Inspecting types store the tapped item's UserID in SelectCardId or SelectPetId and open a
	/// dialog or popup that reports back to this class; sell and exchange toggle the item in
	/// _arrSell instead.
	/// </summary>
	public void onCellClicked(dTableViewCell cell, int index){
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );
		
		Debug.Log("onClick : " + index);
		if( PRAccount.Instance.TutorialStep != -1 ){
			PRTutorialScene.Instance.StartAnimation("clear_mask");
		}

		PRCard card = _arrCell[index] as PRCard;
		PRPet pet = _arrCell[index] as PRPet;

		PRCardTableViewCell tableCell = cell as PRCardTableViewCell;

		switch(_type){
		case PRUI.UI_TYPE.CARD_UNIT_SELECT:
			{
				SelectCardId = card.UserID;
				GameObject addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				addView.GetComponent<PRCardDialog>().setType<PRCard>( PRCardDialog.INFO_TYPE.CARD_INFO , card );
				addView.GetComponent<PRCardDialog>().CloseAni = false;
			}
			break;
		case PRUI.UI_TYPE.CARD_DECO:
			{
				SelectCardId = card.UserID;
				GameObject addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				addView.GetComponent<PRCardDialog>().setType<PRCard>( PRCardDialog.INFO_TYPE.CARD_INFO , card );
				addView.GetComponent<PRCardDialog>().CloseAni = false;
			}
			break;
		case PRUI.UI_TYPE.CARD_EVOLVE:
			{
				SelectCardId = card.UserID;
				GameObject addView = PRUI.Instance.AddPopup("PRCardEvolvePopup", true);
				addView.GetComponent<PRCardEvolvePopup>().setInfo(this, card);
			}
			break;
		case PRUI.UI_TYPE.CARD_PET:
			{
				SelectPetId = pet.UserID;
				GameObject addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				addView.GetComponent<PRCardDialog>().setType<PRPet>( PRCardDialog.INFO_TYPE.PET_INFO , pet );
				addView.GetComponent<PRCardDialog>().CloseAni = false;
			}
			break;
		case PRUI.UI_TYPE.CARD_PET_EQUIP:
			{
				SelectCardId = card.UserID;
				GameObject addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				// The pair is looked up again from PRDeck by id rather than reusing the tapped
				// card object.
				Pair<PRCard, PRPet> info = new Pair<PRCard, PRPet>();
				info.First = PRDeck.Instance.GetMyCard(SelectCardId);
				info.Second = PRDeck.Instance.GetMyPet(SelectPetId);
				addView.GetComponent<PRCardDialog>().setType<Pair<PRCard, PRPet> >( PRCardDialog.INFO_TYPE.PET_EQUIP , info );
			}
			break;
		case PRUI.UI_TYPE.CARD_LIST:
			{
				SelectCardId = card.UserID;
				GameObject addView = PRUI.Instance.AddDialog("PRCardDialog", (dPopupDialogDelegate)this, true);
				addView.GetComponent<PRCardDialog>().setType<PRCard>( PRCardDialog.INFO_TYPE.CARD_DETAIL, card );
			}
			break;
		case PRUI.UI_TYPE.CARD_BYE:
		case PRUI.UI_TYPE.CARD_EXCHANGE:
			// Contains compares by reference, so a second tap on the same object unpicks it. At 10
			// picks a new pick is ignored while unpicking still works; the break leaves the
			// switch, so refresh is skipped because nothing changed.
			if( _arrSell.Contains(_arrCell[index]) ){
				_arrSell.Remove(_arrCell[index]);

				tableCell.setSelect(false);
			} else {
				if( _arrSell.Count == 10 ){
					break;
				}
				_arrSell.Add(_arrCell[index]);
				tableCell.setSelect(true);
			}

			refresh();
			break;
		}
	}

	public void FocusCellIndex( int index ){
	}
	#endregion

	#region PRSortDelegate
	#endregion

	#region dPopupDialogDelegate
	/// <summary>
	/// Deck purchase dialogs are recognised by their Type string; any other OK is handled according
	/// to the current screen type.
	/// </summary>
	public void dialogOkTouch (dPopupDialog dialog){
		if ( PRAccount.Instance.TutorialStep != -1 ) {
			PRTutorialScene.Instance.StartAnimation("clear_mask");
		}

		//alert handler dialog
		if ( dialog.Type == "PRCardListLayout_Buy_CardDeck" ){
			// setMemberCount runs whatever the status, so the limit display is redrawn after a
			// success or a failure.
			PRDeck.Instance.BuyDeck(MS.URL("buycarddeck"), delegate(int status, JObject json){
				if( status == 1 ){
					GameObject alertDialog = PRUI.Instance.AddDialog("PRDefaultDialog", null, true);
					alertDialog.GetComponent<PRDefaultDialog> ().initDialog (string.Empty, false, "保有メンバーの上限がUPされました。");
				}
				setMemberCount();
			});
		} else if ( dialog.Type == "PRCardListLayout_Buy_PetDeck" ){
			PRDeck.Instance.BuyDeck(MS.URL("buypetdeck"), delegate(int status, JObject json){
				if( status == 1 ){
					//alert open
					GameObject alertDialog = PRUI.Instance.AddDialog("PRDefaultDialog", null, true);
					alertDialog.GetComponent<PRDefaultDialog> ().initDialog (string.Empty, false, "保有ペアともの上限がUPされました。");
				}
				setMemberCount();
			});
		} else {
			List<PRCard> cardGifts = null;
			List<PRPet> petGifts = null;
			
			switch(_type){
			case PRUI.UI_TYPE.CARD_UNIT_SELECT:
				{
					PRCard selectCard = PRDeck.Instance.GetMyCard(SelectCardId);
					
					// The card is written into the unit's deck array before ReplaceCardInUnit is
					// called, and the view is then closed with removeAniView.
					PRCard[] units = _selectUnit.Deck;
					units[_unitCardPos] = selectCard;
					
					PRDeck.Instance.ReplaceCardInUnit(selectCard, _selectUnit, _unitCardPos);	

					PRUI.Instance.removeAniView();
				}
				break;
			case PRUI.UI_TYPE.CARD_DECO:
				PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_DECO2, delegate(GameObject addView){
					PRCardDecoView decoView = addView.GetComponent<PRCardDecoView>();
					decoView.setInfo(SelectCardId);
				});
				break;
			case PRUI.UI_TYPE.CARD_PET:
				PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_PET_EQUIP, delegate(GameObject addView){
					PRCardListLayout cardListView = addView.GetComponent<PRCardListLayout>();
					cardListView.SelectPetId = SelectPetId;
					// The new layout receives SelectPetId before setType, because its GetCell
					// looks that pet up while drawing cells.
					cardListView.setType(PRUI.UI_TYPE.CARD_PET_EQUIP);
				});
				break;
			case PRUI.UI_TYPE.CARD_PET_EQUIP:
				if ( PRAccount.Instance.TutorialStep != -1 ) {
					PRTutorialScene.Instance.NextAnimation();
				}
				// Clones made before the request keep the card and its previous pet as they were,
				// so the result view can show them before the change; curPet is the live object.
				PRCard curCard = PRDeck.Instance.GetMyCard(SelectCardId).Clone() as PRCard;
				PRPet prePet = null;
				if( curCard.EquipPet != null ){
					prePet = curCard.EquipPet.Clone() as PRPet;
				}
				
				PRPet curPet = PRDeck.Instance.GetMyPet(SelectPetId);
						
				PRDeck.Instance.EquipPet( SelectCardId, SelectPetId,
				                         delegate(int status, JObject json) {
									if( status == 1 ){
						                PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_RESULT, delegate(GameObject addView){
											PRCardResultView resultView = addView.GetComponent<PRCardResultView>();
											resultView.setInfo(PRCardAnimationView.CARD_ACTION.EQUIP, curCard, prePet, curPet, null );	
										});
									}
								});
				break;
			case PRUI.UI_TYPE.CARD_BYE:
				{
					cardGifts = new List<PRCard>();
					petGifts = new List<PRPet>();
					foreach( object gift in _arrSell ){
						if( gift is PRCard ){
							cardGifts.Add(gift as PRCard);
						}
						if( gift is PRPet ){
							petGifts.Add(gift as PRPet);
						}
					}
					// Cards and pets go as two requests, but the picks are all of the listed kind
					// (init clears them when the kind flips) and an empty list sends nothing, so
					// only the listed kind's request goes out and reloads the list.
					PRDeck.Instance.SellCards( cardGifts, delegate(int status, JObject json, PRGift.Object gift) {
						if ( status == 1 ) {
							GameObject alertDialog = PRUI.Instance.AddDialog ("PRDefaultDialog", null, true);
							alertDialog.GetComponent<PRDefaultDialog> ().initDialog (string.Empty, false, string.Format("{0} コインを受け取りました。", gift.Count));
						}
						_arrCell = PRDeck.Instance.GetMyCards();
						init();
					});

					PRDeck.Instance.SellPets(petGifts, delegate(int status, JObject json, PRGift.Object gift) {
						if ( status == 1 ) {
							GameObject alertDialog = PRUI.Instance.AddDialog ("PRDefaultDialog", null, true);
							alertDialog.GetComponent<PRDefaultDialog> ().initDialog (string.Empty, false, string.Format("{0} コインを受け取りました。", gift.Count));
						}
						_arrCell = PRDeck.Instance.GetMyPets();
						init();
					});
				}
				break;
			case PRUI.UI_TYPE.CARD_EXCHANGE:
				{
					cardGifts = new List<PRCard>();
					foreach( object gift in _arrSell ){
						if( gift is PRCard ){
							cardGifts.Add(gift as PRCard);
						}
					}
					
					// Only cards are sent; on success the returned stones and counts are shown,
					// and in every case the list reloads from PRDeck.
					PRDeck.Instance.DisassembleCards( cardGifts, delegate(int status, JObject json, List<Pair<PR.Stone, int > > stone) {
						if( status == 1 ){
							GameObject stoneDialog = PRUI.Instance.AddDialog("PRCardDialog", null, true);
							stoneDialog.GetComponent<PRCardDialog>().setType<List<Pair<PR.Stone, int > > >(PRCardDialog.INFO_TYPE.STONE_RESULT, stone);
						}
						_arrCell = PRDeck.Instance.GetMyCards();
						init();
					});
				}
				break;
			}
		}
	}

	/// <summary>
	/// Only the pet list reacts to cancel: it opens the pet result view for the selected pet.
	/// </summary>
	public void dialogCancelTouch (dPopupDialog dialog){
		if ( PRAccount.Instance.TutorialStep != -1 ) {
			PRTutorialScene.Instance.StartAnimation("clear_mask");
		}

		switch(_type ){
		case PRUI.UI_TYPE.CARD_PET:
			PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.CARD_RESULT_PET, delegate(GameObject addView){
				PRCardResultView resultView = addView.GetComponent<PRCardResultView>();
				resultView.setInfo(PRCardAnimationView.CARD_ACTION.PET, PRDeck.Instance.GetMyPet(SelectPetId), null );	
			});
			break;
		}
	}
	#endregion
}
