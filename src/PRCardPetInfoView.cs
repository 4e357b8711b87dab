/*
 * Fills one dialog panel with card, pet, equip, sell/exchange, gacha-result or stone-result
 * content, picked by setInfo from a PRCardDialog.INFO_TYPE. Most branches turn on a panel, create
 * one preview cell through setCell, then let a setter write names, brand colors and status images.
 * The grid builders lay out small cells in rows of five and pad to ten with empty cells. For stone
 * results the view serves its own dTableView as delegate from _arrResultStone. After setCard,
 * runAniPrs and skipAniPrs animate the experience bar from _preCard to _curCard and then call
 * runAniCardDeco on Parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PRCardPetInfoView : dLayout, dTableViewDelegate
{
	[Space(10f)]
	public GameObject _panCard;
	public GameObject _panPet;
	public GameObject _panEquip;
	public GameObject _panPetDeco;
	public GameObject _panSellExchange;
	public GameObject _panResult;

	[Space(5f)]

	public Image _imgTitle;
	public Text   _textDesc;
	public Image _imgSubBg;

	[Space(5f)]
	public Sprite _imgTitleExchange;
	public Sprite _imgTitleSell;

	[Space(5f)]
	public Text _txtSkillName;
	public Text _txtSkillDesc;

	[Space(5f)]

	public GameObject _stonCell;
	public GameObject _stonTableObj;
	public dTableView _tblStonTable;
	/// <summary>
	/// Animation on the experience bar's Prs object; it is looked up in setCard, so the bar
	/// animations need setCard to have run first.
	/// </summary>
	private dAnimation _aniPrs;

	[Space(5f)]
	public Image _imgSubBg2;
	public Text  _txtDesc2;

	/// <summary>
	/// The card passed to setCard; its level is the starting point of the level-up animation.
	/// </summary>
	private PRCard _preCard;
	/// <summary>
	/// setCard looks this up in PRDeck by the UserID of _preCard, and setEquip sets it to the
	/// target card. The level gap between it and _preCard sets how many bar cycles runAniPrs plays.
	/// </summary>
	private PRCard _curCard;

	/// <summary>
	/// The single preview cell, created on the first setCell call and reused after that.
	/// </summary>
	public GameObject _cell;

	private Image _prsExp;

	/// <summary>
	/// Backing list for the stone table delegate methods; setStoneCell replaces it.
	/// </summary>
	private List<Pair<PR.Stone, int>> _arrResultStone = new List<Pair<PR.Stone, int>>();
	/// <summary>
	/// Status images made by the first setCard or setResultPet call and reused after that. Later
	/// calls only overwrite values by index.
	/// </summary>
	private List<PRStatImage> _arrStatImg = new List<PRStatImage>();


	public GameObject Cell
	{
		get{ return _cell; }
	}

	void Awake()
	{
		Debug.Log( "Test Awake");
	}

	/// <summary>
	/// Shows a card with its stats merged with the given pet. setCard on the next lines creates or
	/// refreshes _arrStatImg before the loop overwrites those entries with the pet-merged values.
	/// </summary>
	public void setEquipInfo(PRCard card,PRPet pet)
	{
		setCell( new Vector2( 144f, -181f ) );

		_panCard.SetActive( true );
		setCard( false, card );

		int index = 0;
		foreach( var stat in card.GetMergedStatus( pet ) )
		{
			_arrStatImg[ index++ ].setInfo( stat.Brand, stat.Value );
		}

		// setCardinfo already set this text from card.EquipPet; here it is overwritten from the
		// pet argument.
		Text petLevel = _panCard.transform.FindChild( "Text_PetLv" ).GetComponent< Text >();
		if( pet != null )
		{
			_cell.GetComponent< PRCardTableViewCell >().setEquipPet( pet );
			petLevel.text = "ペアともLV" + pet.Level;
		}
		else
		{
			petLevel.text = string.Empty;
		}
	}

	/// <summary>
	/// target is cast with as, so a target of the wrong type for the case reaches the setter as
	/// null.
	/// </summary>
	public void setInfo< T >( PRCardDialog.INFO_TYPE type, T target )
	{
		switch( type )
		{
		case PRCardDialog.INFO_TYPE.CARD_INFO:
		case PRCardDialog.INFO_TYPE.CARD_DETAIL:
			_panCard.SetActive( true );

			setCell( new Vector2( 144f, -181f ) );
			setCard( true, target as PRCard );
			break;

		// Gacha result pages reuse the result panel but hide the stone table.
		case PRCardDialog.INFO_TYPE.CARD_DETAIL_2:
			_panResult.SetActive( true );
			_stonTableObj.SetActive( false );
			setResultCardGatCha( target as List<Pair<PRCard, bool>> );
			break;
		case PRCardDialog.INFO_TYPE.CARD_RESULT:

			setCell( new Vector2( 144f, -181f ) );
			_panCard.SetActive( true );
			setCard( false, target as PRCard );
			break;

		case PRCardDialog.INFO_TYPE.PET_INFO:
		case PRCardDialog.INFO_TYPE.PET_DETAIL_1:

			_panPet.SetActive( true );
			setCell( new Vector2( 133f, -242f ) );
			setPet( target as PRPet );
			break;

		case PRCardDialog.INFO_TYPE.PET_DETAIL_2:
			_panResult.SetActive( true );
			_stonTableObj.SetActive( false );
			setResultPetGatCha( target as List<Pair<PRPet, bool>> );
			break;

		case PRCardDialog.INFO_TYPE.PET_EQUIP:

			_panEquip.SetActive( true );
			setCell( new Vector2( 132f, -304f ) );
			setEquip( target as Pair< PRCard, PRPet > );
			break;

		case PRCardDialog.INFO_TYPE.PET_RESULT:
			
			_panPetDeco.SetActive( true );
			setCell( new Vector2( 125f, -301.5f ) );
			setResultPet( target as PRPet );
			break;

			case PRCardDialog.INFO_TYPE.CARD_SELL:
			_textDesc.text = "このメンバーとお別れしますか？";
			_panSellExchange.SetActive(true);
			_imgTitle.sprite = _imgTitleSell;
			setSell( target as List<object> );

			break;
		case PRCardDialog.INFO_TYPE.PET_SELL:
			_textDesc.text = "このペアともとお別れしますか？";
			_panSellExchange.SetActive(true);
			_imgTitle.sprite = _imgTitleSell;
			setSell( target as List<object> );
			break;

		case PRCardDialog.INFO_TYPE.CARD_EXCHANGE:
			_textDesc.text = "このメンバーをプリズムストーンに交換しますか？";
			_panSellExchange.SetActive(true);
			_imgTitle.sprite = _imgTitleExchange;
			// Only the exchange text gets the wider sub background.
			_imgSubBg.GetComponent< RectTransform >().sizeDelta = new Vector2( 550f, 56f );
			setSell( target as List<object> );
			break;

		case PRCardDialog.INFO_TYPE.STONE_RESULT:
			_panResult.SetActive( true );
			// The delegate is set before setStoneCell invalidates the table, so the refresh reads
			// this view's cell count and cells.
			_tblStonTable.Delegate = this;
			setStoneCell( target as List<Pair<PR.Stone, int>> );
			break;

		case PRCardDialog.INFO_TYPE.CARD_EVOLVE:
			_panCard.SetActive( true );

			setCell( new Vector2( 144f, -230f ) );
			setCard( true, target as PRCard );
			break;

		}

		// Resizes the title image to its sprite, which the sell and exchange cases may have just
		// swapped.
		_imgTitle.SetNativeSize();
	}

	/// <summary>
	/// The cell is only created once. pos applies to that first creation, and later calls leave the
	/// existing cell where it is.
	/// </summary>
	public void setCell(Vector2 pos)
	{
		if( _cell == null )
		{
			_cell			 		= getGameObject ( "PRCardTableViewCell" );
			_cell.name		 		= "cell";
			_cell.transform.SetParent( transform, false );
			( _cell.transform as RectTransform ).anchoredPosition = pos;
		}
	}

	/// <summary>
	/// title turns Img_Title on or off. Experience and intimacy bars are fractions of the current
	/// level band and of the max intimacy.
	/// </summary>
	public void setCard(bool title, PRCard card)
	{
		_preCard = card;
		_curCard = PRDeck.Instance.GetMyCard( _preCard.UserID );

		setCardinfo( card );

		_panCard.transform.FindChild( "Img_Title" ).gameObject.SetActive( title );

		_prsExp = _panCard.transform.FindChild("Pan_Exp").transform.FindChild("Prs").GetComponent<Image>();
		_aniPrs = _panCard.transform.FindChild("Pan_Exp").transform.FindChild("Prs").GetComponent<dAnimation>();

		Image prsIntimacy = _panCard.transform.FindChild("Pan_Intimacy").transform.FindChild("Prs").GetComponent<Image>();
	
		Pair<int, int> extremeValue = card.GetLevelByExtremeValue();
			
		// Example: if the band for the card's level is (100, 200) and Exp is 150, the fill is 50 /
		// 100 = 0.5.
		_prsExp.fillAmount = ( float )( card.Exp - extremeValue.First ) / ( extremeValue.Second - extremeValue.First );
		prsIntimacy.fillAmount = ( float )card.Intimacy / card.GetMaxIntimacy();

		// Skill lines are joined with three spaces each, so "A\nB" becomes "A   B   ", trailing
		// spaces included. The skill comes from the deck copy, and the stats come from card.
		string[] arrSkillName = _curCard.Skill.Name.Split( new char[]{ '\n' } );
		string skillName = string.Empty;

		foreach( var name in arrSkillName )
		{
			skillName += name + "   ";
		}

		_txtSkillName.text = skillName;
		_txtSkillDesc.text = _curCard.Skill.Descript;

		// On reuse only values change; positions are kept from the first layout.
		if( _arrStatImg.Count > 0 )
		{
			int index = 0;
			foreach( var stat in card.GetMergedStatus() )
			{
				_arrStatImg[ index ].setInfo( stat.Brand, stat.Value );
				++index;
			}
		}
		else
		{
			int index = 0;
			foreach( var stat in card.GetMergedStatus() )
			{
				GameObject img = PR.GetStatusImage(stat.Brand, stat.Value);
				img.transform.SetParent(gameObject.transform, false);
				// Lays images in one row 135 apart: index 0 at x -68, 1 at 67, 2 at 202.
				img.GetComponent< RectTransform >().anchoredPosition = new Vector2( -68 + index++ * 135, 9 );
				_arrStatImg.Add( img.GetComponent<PRStatImage>() );
			}
		}
	}

	public void setCardinfo(PRCard card)
	{
		// Draws the preview cell at 0.75 scale. The null check below clears the pet level text
		// when no pet is equipped.
		_cell.GetComponent< PRCardTableViewCell >().setCell< PRCard >( card, 0.75f );
		Text panNameText = _panCard.transform.FindChild( "Text_Name" ).GetComponent<Text>();

		Text petLevel = _panCard.transform.FindChild( "Text_PetLv" ).GetComponent< Text >();

		panNameText.text = card.Name;
		panNameText.color = PR.getBrandColor( card.Brand );

		if( card.EquipPet != null )
		{
			petLevel.text = "ペアともLV" + card.EquipPet.Level;
		}
		else
		{
			petLevel.text = string.Empty;
		}
	}

	Pair< PR.Brand, int > getStat( PR.Brand brand, int value )
	{
		return new Pair< PR.Brand, int >(){ First = brand, Second = value };
	}

	/// <summary>
	/// Lists the card's current stats followed by its stats merged with the new pet, for a
	/// before/after comparison.
	/// </summary>
	public void setEquip( Pair< PRCard, PRPet > target )
	{
		_curCard = target.First;
		_cell.GetComponent< PRCardTableViewCell >().setCell< PRCard >( _curCard, 0.75f );

		Text panNameText = _panEquip.transform.FindChild( "Text_Name" ).GetComponent<Text>();

		panNameText.text = _curCard.Name;
		panNameText.color = PR.getBrandColor( _curCard.Brand );

		List< PR.Status > arrStatus = new List<PR.Status>();
		List< PR.Status > arrCurStatus = null;

		// If a pet is already equipped, the current stats include it, and a larger sub background
		// holds the warning text about parting from that pet.
		if( target.First.EquipPet != null )
		{
			arrCurStatus = target.First.GetMergedStatus();

			_imgSubBg2.gameObject.transform.GetComponent< RectTransform >().sizeDelta 
				= new Vector2( 502, 92f );

			_txtDesc2.fontSize = 22;
			_txtDesc2.text = "既にパートナーになっているペアともとは\nお別れになりますが、それでも進行しますか？";
		}
		else
		{
			arrCurStatus = target.First.Status;
		}

		foreach( var stat in arrCurStatus )
		{
			arrStatus.Add( stat );
		}
		foreach( var stat in target.First.GetMergedStatus( target.Second ) )
		{
			arrStatus.Add( stat );
		}

		int index = 0;
		int line = 0;
		int setY = 0;

		// Stats fill a left column of three at x -89 and then a right column at x 189 (-89 + 278).
		// setY resets at index 3, so rows go y -19, -57, -95 in each column.
		foreach( var stat in arrStatus )
		{
			if( index > 2 )
			{
				line = 278;
			}

			if( index == 3 )
			{
				setY = 0;
			}

			GameObject img = PR.GetStatusImage( stat.Brand, stat.Value );
			img.transform.SetParent( _panEquip.transform, false );
			img.GetComponent< RectTransform >().anchoredPosition = new Vector2( -89 + line, -19 - setY++ * 38 );

			index++;
		}
	}

	/// <summary>
	/// These status images are parented to the view itself and are not stored in _arrStatImg: one
	/// row at y 37, 135 apart from x -81.
	/// </summary>
	public void setPet(PRPet pet)
	{
		_cell.GetComponent< PRCardTableViewCell >().setCell< PRPet >( pet, 0.75f );
		
		Text panNameText = _panPet.transform.FindChild( "Text_Name" ).GetComponent<Text>();
		
		panNameText.text = pet.Name;
		panNameText.color = PR.getBrandColor(pet.Brand);

		int index = 0;

		foreach( var stat in pet.Status )
		{
			GameObject img = PR.GetStatusImage(stat.Brand, stat.Value);
			img.transform.SetParent(gameObject.transform, false);
			img.GetComponent< RectTransform >().anchoredPosition = new Vector2( -81 + index++ * 135, 37 );
		}
	}

	/// <summary>
	/// Uses the same two-column layout as setEquip, with a 436 column offset and a 41 row step, at
	/// 0.8 cell scale.
	/// </summary>
	public void setResultPet(PRPet pet)
	{
		Text panNameText = _panPetDeco.transform.FindChild( "Text_Name" ).GetComponent<Text>();

		panNameText.text = pet.Name;
		panNameText.color = PR.getBrandColor( pet.Brand );

		_cell.GetComponent< PRCardTableViewCell >().setCell< PRPet >( pet, 0.8f );
		
		List< PR.Status > arrStatus = new List< PR.Status >();
		
		foreach( var stat in pet.Status )
		{
			arrStatus.Add( stat );
		}

		// Reuse updates values in list order. The first call creates and records the images.
		if( _arrStatImg.Count > 0 )
		{
			int index = 0;
			foreach( var stat in arrStatus )
			{
				_arrStatImg[ index ].setInfo( stat.Brand, stat.Value );
				++index;
			}
		}
		else
		{
			int index = 0;
			int line = 0;
			int setY = 0;
			
			foreach( var stat in arrStatus )
			{
				if( index > 2 )
				{
					line = 436;
				}
				
				if( index == 3 )
				{
					setY = 0;
				}
				
				GameObject img = PR.GetStatusImage( stat.Brand, stat.Value );
				img.transform.SetParent( _panPetDeco.transform, false );
				img.GetComponent< RectTransform >().anchoredPosition = new Vector2( -85 + line, -12 - setY++ * 41 );
				_arrStatImg.Add( img.GetComponent< PRStatImage >() );
				index++;
			}
		}

	}

	/// <summary>
	/// Only pairs whose Second is false get a cell, packed without gaps. Null cells then pad the
	/// grid up to index 9.
	/// </summary>
	public void setResultCardGatCha(List< Pair< PRCard, bool > > arrGatcha )
	{
		int index = 0;
		foreach( var pair in arrGatcha )
		{
			if( pair.Second == false )
			{
				addGachaCell< PRCard >( pair.First, index++ );
			}
		}

		for( ; index < 10; index++ )
		{
			PRCard card = null;
			addGachaCell< PRCard >( card, index );
		}
	}

	/// <summary>
	/// Pets are packed first, then the grid is padded with null PRCard cells up to ten.
	/// </summary>
	public void setResultPetGatCha( List< Pair< PRPet, bool > > arrGatcha )
	{
		int index = 0;
		foreach( var pair in arrGatcha )
		{
			if( !pair.Second )
			{
				addGachaCell< PRPet >( pair.First, index++ );
			}
		}

		for( ; index < 10; index++ )
		{
			PRCard card = null;
			addGachaCell< PRCard >( card, index );
		}
	}

	/// <summary>
	/// Cards come before pets whatever the input order, and entries of other types are skipped.
	/// Empty cells pad the grid to ten.
	/// </summary>
	public void setSell(List<object> arr)
	{
		List< PRCard > arrCard = new List< PRCard >();
		List< PRPet > arrPet = new List< PRPet >();

		foreach( var target in arr )
		{
			if( target is PRCard )
			{
				arrCard.Add( target as PRCard );
			}

			if( target is PRPet )
			{
				arrPet.Add( target as PRPet );
			}
		}


		int index = 0;
		foreach( var card in arrCard )
		{
			addCell<PRCard>( card, index++ );
		}

		foreach( var pet in arrPet )
		{
			addCell<PRPet>( pet, index++ );
		}

		for( ; index < 10; index++ )
		{
			PRCard target = null;
			addCell<PRCard>( target, index );
		}
	}

	public void setStoneCell(List< Pair< PR.Stone, int > > arr)
	{
		_arrResultStone = arr;

		_tblStonTable.invalidate();
	}

	/// <summary>
	/// Grid of five columns on the sell/exchange panel: index 7 gives x = 2, y = 1, so the position
	/// is (94 + 252, -(245 + 128)) = (346, -373), at 0.55 scale.
	/// </summary>
	public void addCell<T>(T target, int index )
	{
		int y = index / 5;
		int x = index % 5;

		GameObject tapCell = getGameObject("PRCardTableViewCell");

		tapCell.name = "cell : " + index;
		tapCell.transform.SetParent(_panSellExchange.transform, false);
		tapCell.GetComponent<PRCardTableViewCell>().setCell<T>( target );
		tapCell.GetComponent< RectTransform >().anchoredPosition = new Vector2( 94 + x * 126, -(245 + y * 128));
		tapCell.transform.GetComponent< RectTransform >().localScale = new Vector3( .55f, .55f, .55f );
	}

	/// <summary>
	/// Same five-column grid as addCell but on the result panel, starting at (91, -157).
	/// </summary>
	public void addGachaCell<T>( T target, int index )
	{
		int y = index / 5;
		int x = index % 5;
		
		GameObject tapCell = getGameObject("PRCardTableViewCell");
		
		tapCell.name = "cell : " + index;
		tapCell.transform.SetParent(_panResult.transform, false);
		tapCell.GetComponent<PRCardTableViewCell>().setCell<T>( target );
		tapCell.GetComponent< RectTransform >().anchoredPosition = new Vector2( 91 + x * 126, -(157 + y * 128));
		tapCell.transform.GetComponent< RectTransform >().localScale = new Vector3( .55f, .55f, .55f );

		if( target != null && tapCell.GetComponentInChildren< dButton >() != null )
		{
			// The lambda captures this call's target, so each cell opens the details for its own
			// entry. Padding cells with a null target get no listener.
			tapCell.GetComponentInChildren< dButton >().onClick.AddListener( () => { onClick( target ); } );
		}
	}

	/// <summary>
	/// The dialog is added before the type checks. A card opens as CARD_DETAIL and a pet as
	/// PET_DETAIL_1.
	/// </summary>
	public void onClick<T>( T target )
	{
		PRCard card = target as PRCard;
		PRPet  pet  = target as PRPet;

		GameObject dialog =  PRUI.Instance.AddDialog( "PRCardDialog", null, true );

		if( card != null )
		{
			dialog.GetComponent< PRCardDialog >().setType< PRCard >( PRCardDialog.INFO_TYPE.CARD_DETAIL, card );
		}
		if( pet  != null )
		{
			dialog.GetComponent< PRCardDialog >().setType< PRPet >( PRCardDialog.INFO_TYPE.PET_DETAIL_1,  pet );
		}
	}

	/// <summary>
	/// Five-column stone grid on the result panel, 120 apart from (105, -153), at 1.1 scale.
	/// </summary>
	public void addStoneCell(Pair<PR.Stone, int> value, int index )
	{
		int y = index / 5;
		int x = index % 5;
		
		GameObject tapCell = getGameObject("PRStoneImage_1");

		tapCell.name = "stone : " + index;
		tapCell.transform.SetParent(_panResult.transform, false);
		tapCell.GetComponent<PRStoneImage>().setInfo( value );

		tapCell.GetComponent< RectTransform >().anchoredPosition = new Vector2( 105 + x * 120, -(153 + y * 120));
		tapCell.transform.GetComponent< RectTransform >().localScale = new Vector3( 1.1f, 1.1f, 1.1f );
	}

	/// <summary>
	/// Jumps straight to the end state of runAniPrs: final bar fill and level, sound timer stopped,
	/// and step 3 handed to Parent when levels were gained, otherwise step 4.
	/// </summary>
	public void skipAniPrs()
	{
		Pair< int, int > extremeValue = _curCard.GetLevelByExtremeValue();
		float max = ( float )( _curCard.Exp - extremeValue.First ) / ( extremeValue.Second - extremeValue.First );
		
		_prsExp.fillAmount = max;
		
		_cell.GetComponent< PRCardTableViewCell >().setLevel( _curCard.Level );

		if( timerSound != null )
		{
			timerSound.Stop();
			timerSound = null;
		}

		int nextStep = 3;

		if( _curCard.Level - _preCard.Level == 0 )
		{
			nextStep = 4;
		}
		
		Parent.GetComponent< PRCardResultView >().runAniCardDeco( nextStep );
	}

	/// <summary>
	/// Needs a PRCardResultView component, since both bar animations end by calling it.
	/// </summary>
	public GameObject Parent { get; set; }

	/// <summary>
	/// Number of level cycles runAniPrs has started. It is never reset here, so a replay on the
	/// same view continues from the old value.
	/// </summary>
	private int count = 0;
	private static dTimer.CallBackFunc uh;
	dTimer timerSound;
	/// <summary>
	/// Re-entered once per gained level through the ProgressTo callback. Example: from level 3 to
	/// 5, call 1 (count 0 &lt; 2) fills to 1. Call 2 resets the bar, shows level 4 stats and fills
	/// again. Call 3 shows level 5, and since 2 &lt; 2 fails, it fills to the final fraction and
	/// hands off to Parent.
	/// </summary>
	public void runAniPrs()
	{
		if( count > 0 )
		{
			_prsExp.fillAmount = 0;

			// Entries are matched to _arrStatImg by position, so both lists are assumed to have
			// the same stat order.
			List< PR.Status > arrStatus = _preCard.GetStatusByLevel( true, _preCard.Level + count );

			int index = 0;
			foreach( var stat in _arrStatImg )
			{
				stat.changeStat( true, arrStatus[ index++ ].Value );
			}

			_cell.GetComponent< PRCardTableViewCell >().setLevel( _preCard.Level + count );
		}

		// Plays the score effect every 0.05 s and stops after the seventh tick. The timer is kept
		// so skipAniPrs can stop it early.
		timerSound = new dTimer(0.05f, true, (repeatCount, runTimer) => {
			if (repeatCount > 6) {
				runTimer.Stop();
			} else {				
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_score);
			}
		});

		StartCoroutine(timerSound.Start());

		// count is compared before it is incremented, so the first call also runs when no level
		// was gained.
		if( count++ < _curCard.Level - _preCard.Level )
		{
			_aniPrs.ProgressTo( 0.3f, 1, iTween.EaseType.linear, "runAniPrs", gameObject, 0f );
		}
		else
		{
			Pair< int, int > extremeValue = _curCard.GetLevelByExtremeValue();
			float max = ( float )( _curCard.Exp - extremeValue.First ) / ( extremeValue.Second - extremeValue.First );

			int nextStep = 3;

			if( _curCard.Level - _preCard.Level == 0 )
			{
				nextStep = 4;
			}

			// Passes the method name runAniCardDeco, the Parent object and nextStep as the
			// completion callback.
			_aniPrs.ProgressTo( 0.3f, max, iTween.EaseType.linear, "runAniCardDeco", Parent, 0f, nextStep );
		}
	}
	
	public void runAniPetDeco(int step)
	{

		switch( step )
		{
		case 1:
			break;
		case 2:
			break;
		}

	}

	/// <summary>
	/// Opens the animation popup showing the current (deck) card.
	/// </summary>
	public void clickDetail()
	{
		GameObject popup = PRUI.Instance.AddPopup( "PRCardAnimationView" );
		popup.GetComponent< PRCardAnimationView >().setInfo< PRCard >( PRCardAnimationView.CARD_ACTION.DETAL, _curCard );
	}

	#region dTableView delegate
	/// <summary>
	/// Cell count for the stone table; it follows the list last set by setStoneCell.
	/// </summary>
	public int GetCellCount()
	{
		return _arrResultStone.Count;
	}
	
	/// <summary>
	/// Every stone cell is reported as a fixed 100 by 100 rect.
	/// </summary>
	public Rect GetCellRect()
	{
		return new Rect(0, 0, 100, 100);
	}
	
	/// <summary>
	/// Creates a fresh copy of the _stonCell template for each request and fills it with the stone
	/// pair at that index.
	/// </summary>
	public GameObject GetCell(int index)
	{
		GameObject cell = GameObject.Instantiate(_stonCell) as GameObject;
		
		cell.GetComponent< PRStoneImage >().setInfo( _arrResultStone[ index ] );
		
		return cell;
	}
	
	public void FocusCellIndex(int index)
	{
		
	}
	
	public void onCellClicked(dTableViewCell cell, int index)
	{

	}
	#endregion
}
