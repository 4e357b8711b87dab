/*
 * Lets the player spend prism stones to raise one card's experience, previewing coin cost, level
 * and stats before sending the choice to the server. setInfo loads the card, setinit fills the
 * stock (_stone) and the selection (_useStone), and the table builds one PRCardDecoTableViewCell
 * per brand whose small, medium and large buttons call onDown and onUp. While a button is held,
 * Update moves stones from stock to selection at a rising pace, stopping on low coin or max level.
 * onClicked(0) submits through PRDeck.DecoCard, and setinit resets the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// File Name : PRCardDecoTableViewCell.cs
/// Content : TableViewCell for card decoration
///             {Image:Brand, Image: Small, Medium, Large, Image: Exp, dNumber: Exp, Count}
/// </summary>
public class PRCardDecoTableViewCell : dTableViewCell
{
	/// <summary>
	/// _first and _second are the background colors of even and odd rows.
	/// </summary>
	[Space(10)]
	public	Color		_first;
	public	Color		_second;
	public	GameObject	_imgExp;

	[Space(10)]
	public	Sprite[]	_imgBrand = new Sprite[7];
	[Space(10)]
	public	Sprite[]	_lovely	 = new Sprite[3];
	public	Sprite[]	_pop	 = new Sprite[3];
	public	Sprite[]	_cool	 = new Sprite[3];
	public	Sprite[]	_feminin = new Sprite[3];
	public	Sprite[]	_ethnic	 = new Sprite[3];
	public	Sprite[]	_sexy	 = new Sprite[3];
	public	Sprite[]	_star	 = new Sprite[3];

	/// <summary>
	/// Cached by setCell; setStoneCnt writes through the label fields, so it must not run before
	/// setCell.
	/// </summary>
	private	GameObject	_small;
	private	GameObject	_medium;
	private	GameObject	_large;
	private	dNumber		_lblSmall;
	private	dNumber		_lblMedium;
	private	dNumber		_lblLarge;

	private	PR.Brand	_brand;

	public	GameObject	Small
	{
		get { return _small; }
	}

	public	GameObject	Medium
	{
		get { return _medium; }
	}

	public	GameObject	Large
	{
		get { return _large; }
	}

	public	PR.Brand	Brand
	{
		get { return _brand; }
	}

	void OnDestroy()
	{
		for (int i=0; i<_imgBrand.Length; ++i)
		{
			_imgBrand[i] = null;
		}
		for (int i=0; i<3; ++i)
		{
			_lovely[i] = null;
			_pop[i] = null;
			_cool[i] = null;
			_feminin[i] = null;
			_ethnic[i] = null;
			_sexy[i] = null;
			_star[i] = null;
		}

		_small		 = null;
		_medium		 = null;
		_large		 = null;
		_lblSmall	 = null;
		_lblMedium	 = null;
		_lblLarge	 = null;
	}

	/// <summary>
	/// brandStone pairs this row's brand with the exp each of its stones gives; stones holds the
	/// remaining counts for all brands. Children are found by the names Brand, Small, Medium and
	/// Large, each with Exp, Img_Exp and Count below it.
	/// </summary>
	public void setCell(int index, Pair<PR.Brand, Dictionary<PR.Stone, int>> brandStone, Dictionary<PR.Stone, int> stones)
	{
		_brand = brandStone.First;

		if (index % 2 == 0)
		{
			gameObject.transform.GetComponent<Image>().color = _first;
		}
		else
		{
			gameObject.transform.GetComponent<Image>().color = _second;
		}

		Image img = transform.FindChild("Brand").GetComponent<Image>();
		
		_small	= transform.FindChild("Small").gameObject;
		_medium	= transform.FindChild("Medium").gameObject;
		_large	= transform.FindChild("Large").gameObject;

		dNumber smallExp = _small.transform.FindChild("Exp").GetComponent<dNumber>();
		dNumber mediumExp = _medium.transform.FindChild("Exp").GetComponent<dNumber>();
		dNumber largeExp = _large.transform.FindChild("Exp").GetComponent<dNumber>();

		Image smallImgExp = _small.transform.FindChild("Img_Exp").GetComponent<Image>();
		Image mediumImgExp = _medium.transform.FindChild("Img_Exp").GetComponent<Image>();
		Image largeImgExp = _large.transform.FindChild("Img_Exp").GetComponent<Image>();

		// The size slot is chosen by substring, so a stone whose enum name contains SMALL fills
		// the small slot.
		foreach (KeyValuePair<PR.Stone, int> i in brandStone.Second)
		{
			string stype = Enum.GetName(typeof(PR.Stone), i.Key);
			if (stype.Contains("SMALL"))
			{
				smallExp.initNumber(i.Value);
				RectTransform rt = smallExp.transform as RectTransform;
				// Puts the exp icon right after the number: x 10, width 40 and scale 0.5 give 30,
				// and y is kept.
				smallImgExp.rectTransform.anchoredPosition = new Vector2(rt.anchoredPosition.x + (rt.sizeDelta.x * rt.localScale.x), rt.anchoredPosition.y);
			}
			if (stype.Contains("MEDIUM"))
			{
				mediumExp.initNumber(i.Value);
				RectTransform rt = mediumExp.transform as RectTransform;
				mediumImgExp.rectTransform.anchoredPosition = new Vector2(rt.anchoredPosition.x + (rt.sizeDelta.x * rt.localScale.x), rt.anchoredPosition.y);
			}
			if (stype.Contains("LARGE"))
			{
				largeExp.initNumber(i.Value);
				RectTransform rt = largeExp.transform as RectTransform;
				largeImgExp.rectTransform.anchoredPosition = new Vector2(rt.anchoredPosition.x + (rt.sizeDelta.x * rt.localScale.x), rt.anchoredPosition.y);
			}
		}

		_lblSmall	= _small.transform.FindChild("Count").GetComponent<dNumber>();
		_lblMedium	= _medium.transform.FindChild("Count").GetComponent<dNumber>();
		_lblLarge	= _large.transform.FindChild("Count").GetComponent<dNumber>();

		// Must come after the Count labels are cached above.
		setStoneCnt(stones);

		// A brand outside these seven cases keeps the prefab's sprites.
		switch (_brand)
		{
		case PR.Brand.LOVELY:
			img.sprite			= _imgBrand[0];
			_small.GetComponent<Image>().sprite			= _lovely[0];
			_medium.GetComponent<Image>().sprite		= _lovely[1];
			_large.GetComponent<Image>().sprite			= _lovely[2];
			break;
		case PR.Brand.POP:
			img.sprite			= _imgBrand[1];
			_small.GetComponent<Image>().sprite			= _pop[0];
			_medium.GetComponent<Image>().sprite		= _pop[1];
			_large.GetComponent<Image>().sprite			= _pop[2];
			break;
		case PR.Brand.COOL:
			img.sprite			= _imgBrand[2];
			_small.GetComponent<Image>().sprite			= _cool[0];
			_medium.GetComponent<Image>().sprite		= _cool[1];
			_large.GetComponent<Image>().sprite			= _cool[2];
			break;
		case PR.Brand.FEMININ:
			img.sprite			= _imgBrand[3];
			_small.GetComponent<Image>().sprite			= _feminin[0];
			_medium.GetComponent<Image>().sprite		= _feminin[1];
			_large.GetComponent<Image>().sprite			= _feminin[2];
			break;
		case PR.Brand.ETHNIC:
			img.sprite			= _imgBrand[4];
			_small.GetComponent<Image>().sprite			= _ethnic[0];
			_medium.GetComponent<Image>().sprite		= _ethnic[1];
			_large.GetComponent<Image>().sprite			= _ethnic[2];
			break;
		case PR.Brand.SEXY:
			img.sprite			= _imgBrand[5];
			_small.GetComponent<Image>().sprite			= _sexy[0];
			_medium.GetComponent<Image>().sprite		= _sexy[1];
			_large.GetComponent<Image>().sprite			= _sexy[2];
			break;
		case PR.Brand.STAR:
			img.sprite			= _imgBrand[6];
			_small.GetComponent<Image>().sprite			= _star[0];
			_medium.GetComponent<Image>().sprite		= _star[1];
			_large.GetComponent<Image>().sprite			= _star[2];
			break;
		}

		img.SetNativeSize();
		_small.GetComponent<Image>().SetNativeSize();
		_medium.GetComponent<Image>().SetNativeSize();
		_large.GetComponent<Image>().SetNativeSize();
	}

	/// <summary>
	/// One shared dictionary feeds every row: only stones whose enum name contains this row's brand
	/// name count. For example, in the LOVELY row, LOVELY_SMALL sets the small label.
	/// </summary>
	public void setStoneCnt(Dictionary<PR.Stone, int> stones)
	{
		string brand = Enum.GetName(typeof(PR.Brand), _brand);
		foreach (KeyValuePair<PR.Stone, int> i in stones)
		{
			string stype = Enum.GetName(typeof(PR.Stone), i.Key);
			if (stype.Contains(brand) == false)
			{
				continue;
			}

			if (stype.Contains("SMALL"))
			{
				_lblSmall.initNumber(i.Value);
			}
			if (stype.Contains("MEDIUM"))
			{
				_lblMedium.initNumber(i.Value);
			}
			if (stype.Contains("LARGE"))
			{
				_lblLarge.initNumber(i.Value);
			}
		}
	}

	/// <summary>
	/// Uses the same substring rule; onDown uses it to find the row that owns the held stone.
	/// </summary>
	public bool IsContainStone(PR.Stone stone)
	{
		string brand = Enum.GetName(typeof(PR.Brand), _brand);
		string stype = Enum.GetName(typeof(PR.Stone), stone);
		if (stype.Contains(brand))
		{
			return true;
		}

		return false;
	}
}
    
/// <summary>
/// File Name : PRCardDecoView.cs
/// Content : card decoration
/// </summary>
public class PRCardDecoView : dLayout, dPopupDialogDelegate, dTableViewDelegate
{
	[Header(" Table"), Space(10)]
	public	dTableView		_statTable;
	public	GameObject		_statCell;

	[Header(" CardInfo"), Space(10)]
	public	Text			_lblName;
	public	Image			_imgExp;

	[Space(10)]
	public	dNumber			_coin;
	public	dNumber			_select;

	// cell data
	private	List<Pair<PR.Brand, Dictionary<PR.Stone, int>>>	_cellData;
	private	PRCard	_card;
	private	GameObject		_cardCell;
	private	GameObject		_cardInfo;
	private PRCardTableViewCell	_cardTableViewCell;

	/// <summary>
	/// _isRun is true while a held button keeps adding, and _pressedTime counts seconds since the
	/// last add. _allAddExp totals the exp of all stones chosen since setinit, _addExp is one held
	/// stone's exp, and _levelUp is the last level shown.
	/// </summary>
	private	PR.Stone		_selectStoneType;
	private	bool			_isRun;
	private	float			_pressedTime;
	private	int				_allAddExp;
	private	int				_addExp;
	private	PRCardDecoTableViewCell	_selectCell;
	private	int				_levelUp;

	/// <summary>
	/// _firstDown makes a press add one stone on its first frame, and _addTime is the current
	/// repeat interval in seconds.
	/// </summary>
	private	bool			_firstDown	= true;
	private	float			_addTime	= 0.2f;

	/// <summary>
	/// _stone is the stock still free per stone and drops as stones are chosen; _useStone counts
	/// the chosen stones and is what DecoCard sends.
	/// </summary>
	private	Dictionary<PR.Stone, int>	_stone		= new Dictionary<PR.Stone, int>();
	private	Dictionary<PR.Stone, int>	_useStone	= new Dictionary<PR.Stone, int>();

	/// <summary>
	/// Filled by setInfo in GetMergedStatus order, so entry i pairs with status i.
	/// </summary>
	private	List<PRStatImage>			_arrCardStat	= new List<PRStatImage>();

	void Awake()
	{
		_select.initNumber( 0 );
		_coin.initNumber( 0 );

		// Creates the card preview under CardInfo at 0.8 scale and a fixed offset, ready for
		// setInfo to fill.
		_cardInfo  = transform.FindChild("CardInfo").gameObject;

		_useStone = new Dictionary<PR.Stone, int>();

		_cardCell = getGameObject("PRCardTableViewCell");
		_cardCell.name = "cell";
		_cardCell.transform.SetParent(_cardInfo.transform, false);
		_cardCell.GetComponent<RectTransform>().anchoredPosition = new Vector2(129.3f, -28.1f);
		_cardCell.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

		_statTable.Delegate = this;
	}

	void Start()
	{
		// Advances the tutorial while TutorialStep is not -1.
		if (PRAccount.Instance.TutorialStep != -1)
		{
			PRTutorialScene.Instance.NextAnimation();
		}
	}

	void Update()
	{
		if (_isRun == true)
		{
			_pressedTime += Time.deltaTime;
			// The first frame adds at once. After that, a stone is added each time the held time
			// passes _addTime, and the gap shrinks by a fifth each time: 0.2, 0.16, 0.128 and so
			// on, down to 0.05.
			if (_pressedTime > _addTime || _firstDown == true)
			{
				if (_firstDown == false)
				{
					_addTime *= 0.8f;
					if (_addTime < 0.05f)
					{
						_addTime = 0.05f;
					}

					_pressedTime = 0.0f;
				}

				_firstDown = false;

				if (_stone[_selectStoneType] > 0)
				{
					// requireCoin is the total for all chosen stones including this one: with a
					// cost of 100 and 2 already chosen it is 300, checked against the whole
					// balance.
					int decoCost = _card.GetDecoCost();
					int selectCnt = 0;
					foreach (KeyValuePair<PR.Stone, int> i in _useStone)
					{
						selectCnt += i.Value;
					}

					Pair<int, float> lvRate = _card.GetLevelByExtremeValue(_allAddExp);
					int requireCoin = (selectCnt + 1) * decoCost;

					if (requireCoin > PRAccount.Instance.Coin)
					{
						_isRun = false;
						GameObject addDialog = PRUI.Instance.AddDialog("PRDefaultDialog", this, true);
						PRDefaultDialog dlg = addDialog.GetComponent<PRDefaultDialog>();
						// With stones already chosen, the dialog lets the player go on, and
						// dialogOkTouch then submits; with none, it only informs.
						if (selectCnt > 0)
						{
							dlg.initDialog("PRCardDecoView_Coin_1", true, " コインが足りません。\nこのままデコりますか？");
						}
						else
						{
							dlg.initDialog("PRCardDecoView_Coin_2", false, " コインが足りません。");
						}

						return;
					}

					// Uses the level before this stone, so a stone is still added below max even
					// if it overshoots.
					if (lvRate.First >= _card.GetMaxLevel())
					{
						_isRun = false;

						return;
					}
					else
					{
						PRUISound.Instance.playEffect( PRUISound.Effect.Eft_deco_touchStone );
						// Both dictionaries must hold the key; setinit adds every stock key to
						// _useStone.
						_stone[_selectStoneType]--;
						_useStone[_selectStoneType]++;
						if (_selectCell != null)
						{
							_selectCell.setStoneCnt(_stone);
						}

						_select.initNumber(selectCnt + 1);

						_coin.initNumber(requireCoin);

						_allAddExp = _allAddExp + _addExp;
						
						lvRate	= _card.GetLevelByExtremeValue(_allAddExp);
						_imgExp.fillAmount = lvRate.Second;
						_cardTableViewCell.setLevel(lvRate.First);

						// Stat previews refresh only when the level rises, and arrPred needs at
						// least as many entries as _arrCardStat.
						if (_levelUp < lvRate.First)
						{
							// exp img up
							List<PR.Status> arrPred = _card.GetStatusByLevel(true, lvRate.First);
							for (int i=0; i<_arrCardStat.Count; ++i)
							{
								_arrCardStat[i].changeStat(true, arrPred[i].Value);
							}
						}
						
						_levelUp = lvRate.First;
					}
				}
				else
				{
					// Running out of stock ends the hold until the next onDown.
					_isRun = false;
				}
			}
		}
	}

	/// <summary>
	/// Reloads the stock for each brand in _cellData from the account and clears the selection. It
	/// then resets counters, the exp bar, the level and the stats to the card's saved state. It
	/// runs from setInfo, on reset and after a failed submit.
	/// </summary>
	void setinit()
	{
		// need stone wiil be initialized every time.
		foreach (Pair<PR.Brand, Dictionary<PR.Stone, int>> j in _cellData)
		{
			// Account stones are kept when their enum name contains the string from PR.GetBrand.
			string brand = PR.GetBrand(j.First);
			foreach (KeyValuePair<PR.Stone, int> i in PRAccount.Instance.PrismStone)
			{
				string stype = Enum.GetName(typeof(PR.Stone), i.Key);
				if (stype.Contains(brand) == false)
				{
					continue;
				}

				_stone[i.Key] = i.Value;
			}
		}

		foreach (KeyValuePair<PR.Stone, int> i in _stone)
		{
			_useStone[i.Key] = 0;
		}

		dTableViewCell[] arr = _statTable.GetCell();
		// With no table cells yet, it returns here, leaving counters, exp bar and stats unchanged.
		if (arr == null) return;

		foreach (dTableViewCell o in arr)
		{
			(o as PRCardDecoTableViewCell).setStoneCnt(_stone);
		}

		int coin = _card.GetDecoCost();
		int selectCnt = 0;
		foreach (KeyValuePair<PR.Stone, int> i in _useStone)
		{
			selectCnt += i.Value;
		}

		_select.initNumber(selectCnt);
		// selectCnt is 0 after the clear above, so both labels show 0.
		_coin.initNumber(coin * selectCnt);

		_levelUp	= _card.Level;
		_allAddExp	= 0;

		Pair<int, int> lvRate = _card.GetLevelByExtremeValue();
		// The fill is the position inside the current level's range: Exp 150 in a range of 100 to
		// 200 gives 0.5.
		_imgExp.fillAmount = (float)(_card.Exp - lvRate.First) / (lvRate.Second - lvRate.First);
		_cardTableViewCell.setLevel(_card.Level);

		List<PR.Status> list = _card.GetMergedStatus();
		int cnt = 0;
		foreach (PRStatImage o in _arrCardStat)
		{
			o.changeStat(false, list[cnt++].Value);
		}
	}

	/// <summary>
	/// Needs Awake to have made _cardCell and must run before the table draws, since GetCell reads
	/// _cellData. Each merged status adds one stat image to _arrCardStat.
	/// </summary>
	public void setInfo( string cardId )
	{
		_card = PRDeck.Instance.GetMyCard(cardId);
		_levelUp	= _card.Level;
		_cellData	= _card.GetStoneExp();

		_cardTableViewCell = _cardCell.GetComponent<PRCardTableViewCell>();
		_cardTableViewCell.setCell<PRCard>( _card );

		// set Name
		_lblName.text = _card.Name;
		_lblName.color = PR.getBrandColor(_card.Brand);

		// set Exp
		Pair<int, int> lvRate = _card.GetLevelByExtremeValue();
		_imgExp.fillAmount = (float)(_card.Exp - lvRate.First) / (lvRate.Second - lvRate.First);

		// set Status
		int i=0;
		foreach (PR.Status sp in _card.GetMergedStatus())
		{
			GameObject stat = PR.GetStatusImage(sp.Brand, sp.Value);
			stat.transform.SetParent(_cardInfo.transform, false);
			// Stat images sit 140 apart from x -106: -106, 34, 174.
			stat.GetComponent<RectTransform>().anchoredPosition = new Vector2(-106 + (i++ * 140), 0);
			_arrCardStat.Add(stat.GetComponent<PRStatImage>());
		}

		// stone init
		setinit();

		// setstone
		_statTable.invalidate();
	}

	/// <summary>
	/// type is row*3 plus 0, 1 or 2 for small, medium or large, as wired in GetCell. It picks the
	/// type-th key of _stone, so _stone must list stones row by row and small, medium, large within
	/// a row. A type past the end keeps the previous stone.
	/// </summary>
	public void onDown( int type )
	{
		dLog.Debug("onDown : " + type);
		_isRun	= true;
		
		// stone define
		int cnt = 0;
		foreach (KeyValuePair<PR.Stone, int> i in _stone)
		{
			if (cnt == type)
			{
				_selectStoneType = i.Key;
				break;
			}

			++cnt;
		}

		// exp per stone
		_addExp = 0;
		// Looks up the stone's exp in _cellData; the break leaves only the inner loop.
		foreach (Pair<PR.Brand, Dictionary<PR.Stone, int>> j in _cellData)
		{
			foreach (KeyValuePair<PR.Stone, int> i in j.Second)
			{
				if (_selectStoneType == i.Key)
				{
					_addExp = i.Value;
					break;
				}
			}
		}

		dTableViewCell[] arr = _statTable.GetCell();
		if (arr == null) return;

		foreach (dTableViewCell o in arr)
		{
			PRCardDecoTableViewCell ot = o as PRCardDecoTableViewCell;
			if (ot.IsContainStone(_selectStoneType))
			{
				// The last row whose brand name is in the stone's name becomes the row refreshed
				// by Update.
				_selectCell = ot;
			}
		}

		// tutorial : use LOVELY_SMALL Stone to max_level*0.2
		if (PRAccount.Instance.TutorialStep != -1)
		{
			Pair<int, int> exp = _card.GetLevelByExp(_card.GetMaxLevel());
			// In the tutorial each stone gives a fifth of the first value GetLevelByExp returns
			// for max level, plus 10. A value of 1000 gives 210 per stone, so five stones give
			// 1050.
			_addExp = exp.First / 5 + 10;
		}
	}

	public void onUp()
	{
		// Resets the hold state so the next press adds at once and starts at 0.2 seconds again. In
		// the tutorial, five chosen LOVELY_SMALL stones advance it.
		_isRun		= false;
		_firstDown	= true;
		_selectCell	= null;
		_addTime	= 0.2f;
		_pressedTime= 0.0f;

		if (PRAccount.Instance.TutorialStep != -1)
		{
			if (_useStone[PR.Stone.LOVELY_SMALL] == 5)
			{
				PRTutorialScene.Instance.NextAnimation();
			}
		}
	}

	/// <summary>
	/// Builds the 12 stones shown by the deco animation in proportion to the selection. Each type
	/// with at least a tenth of the chosen stones gets one slot per full tenth, and leftover slots
	/// go to the largest share. For example, 3 LOVELY_SMALL out of 4 gives 7 slots, the other type
	/// gives 2, and the last 3 are LOVELY_SMALL. With nothing chosen, every slot is LOVELY_SMALL.
	/// </summary>
	PR.Stone[] getStoneRate()
	{
		PR.Stone[] array = new PR.Stone[12];

		int cnt = 0;
		foreach (KeyValuePair<PR.Stone, int> i in _useStone)
		{
			cnt += i.Value;
		}

		Dictionary<PR.Stone, float> rateDic = new Dictionary<PR.Stone, float>();
		foreach (KeyValuePair<PR.Stone, int> i in _useStone)
		{
			if (i.Value == 0)
			{
				continue;
			}

			float rate = ((float)i.Value / (float)cnt);
			if (rate < 0.1f)
			{
				continue;
			}

			rateDic[i.Key] = rate;
		}

		// fill array
		// use LOVELY_SMALLE
		int index	= 0;
		Pair<PR.Stone,float> big = new Pair<PR.Stone, float>();
		big.First	= PR.Stone.LOVELY_SMALL;
		big.Second	= 0f;
		foreach (KeyValuePair<PR.Stone, float> i in rateDic)
		{
			// Only a strictly larger share replaces big, so among ties the first one listed wins.
			if (big.Second < i.Value)
			{
				big.First = i.Key;
				big.Second = i.Value;
			}

			float tmp = i.Value;
			while (tmp >= 0.1f)
			{
				tmp -= 0.1f;
				array[index++] = i.Key;
			}
		}

		for (; index < 12; )
		{
			array[index++] = big.First;
		}

		return array;
	}

	public void onClicked( int type )
	{
		PRUISound.Instance.playEffect( PRUISound.Effect.Btn_sub );
		// Case 0 submits the selection and case 1 resets it.
		switch (type)
		{
		case 0:
		    // tutorial skip
		    if (PRAccount.Instance.TutorialStep != -1)
		    {
		        PRTutorialScene.Instance.NextAnimation();
		    }
            // On status 1 this opens the animation with the stone mix and the response's carddeco
            // object; any other status restores stock and selection through setinit.
            PRDeck.Instance.DecoCard( _useStone, _card.UserID, delegate (int status, JObject json, PRCard prevCard)
        	{
            	if (status == 1)
            	{
					dLog.Debug("card connect json : " + json["data"]["newCards"]["updated"].ToString());
					GameObject addView = PRUI.Instance.AddPopup("PRCardAnimationView");
					addView.GetComponent<PRCardAnimationView>().Stones = getStoneRate();
					addView.GetComponent<PRCardAnimationView>().setInfo<PRCard>(PRCardAnimationView.CARD_ACTION.DECO, prevCard, json["data"]["carddeco"].ToObject<JObject>());
            	}
				else
				{
					setinit();
				}
        	});
			break;
		case 1:
			setinit();
			break;
		}
	}

	public void dialogOkTouch( dPopupDialog dialog )
	{
		// Only the coin dialog that offered to go on submits; the other dialog and cancel do
		// nothing.
		if (dialog.Type == "PRCardDecoView_Coin_1")
		{
			onClicked(0);
		}
	}

	public void dialogCancelTouch( dPopupDialog dialog )
	{
	}

	public int GetCellCount()
	{
		// One row per brand; _cellData needs at least seven entries, since GetCell indexes it by
		// row.
		return 7;
	}

	public Rect GetCellRect()
	{
		return _statCell.GetComponent<RectTransform>().rect;
	}

	public GameObject GetCell(int index)
	{
		GameObject cell = (GameObject)Instantiate(_statCell);
		PRCardDecoTableViewCell decoCell = cell.GetComponent<PRCardDecoTableViewCell>();
		// Each row gets the shared _stone and shows only its own brand's counts from it.
		decoCell.setCell(index, _cellData[index], _stone);
		// The ids index*3, +1 and +2 are what onDown decodes, and all three buttons release into
		// onUp.
		decoCell.Small.GetComponent<dButton>().onDown.AddListener( () => {onDown(index*3);});
		decoCell.Medium.GetComponent<dButton>().onDown.AddListener( () => {onDown(index*3+1);});
		decoCell.Large.GetComponent<dButton>().onDown.AddListener( () => {onDown(index*3+2);});
		decoCell.Small.GetComponent<dButton>().onUp.AddListener( () => {onUp();});
		decoCell.Medium.GetComponent<dButton>().onUp.AddListener( () => {onUp();});
		decoCell.Large.GetComponent<dButton>().onUp.AddListener( () => {onUp();});

		return cell;
	}

	public void FocusCellIndex( int index )
	{  
	}

	public void onCellClicked( dTableViewCell cell, int index )
	{
	}
}
