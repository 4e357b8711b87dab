/*
 * Runs the two-page game result screen. Start fills the score page and moves both pages
 * off-screen. A chain of animations, mostly linked by completion callbacks named as strings, then
 * slides the score page in, counts up the score, fills the rank experience bar and drops in the
 * judgement counts. The Next button, tracked by _step, either shows the level-up dialog or slides
 * to the reward page, where card bars, a one-card-at-a-time intimacy chain and the reward table
 * are filled. From the reward page it hands off to PRResultMissionView or returns to the main
 * view, advancing tutorial steps at fixed points.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using static MS;

public class PRResultScoreView : dLayout, dPopupDialogDelegate, dTableViewDelegate
{
	public GameObject _viewScore;
	public GameObject _viewReward;
	public GameObject _viewRewardSub;
	public GameObject _viewScoreBottom;

	public dNumber _numKarats;
	public dNumber _numBestScore;
	public dNumber _numRanking;
	public dNumber _numRankExp;
	public dNumber _numRankExpCur;
	public dNumber _numRankExpMax;
	public dNumber _numJump;
	public dNumber _numCombo;
	public dNumber _numPerfect;
	public dNumber _numGreat;
	public dNumber _numGood;
	public dNumber _numMiss;
	
	public Text _txtSong;
	public Image _imgCover;
	public Image _imgGrade;
	public Image _imgDifficulty;
	public Image _imgBest;
	public Image _prgExp;
	public Image _imgBoosterExp;
	
	/// <summary>
	/// Set in Start from the grandparent transform; it owns ResultObject and later hosts the
	/// mission view.
	/// </summary>
	private PRResultLayout _parent;
	private PRDeck.Unit _unit;
	private PRResult _resultObj;
	/// <summary>
	/// Index of the deck card whose intimacy bar AniIntimacy is handling; reaching 3 ends the chain
	/// and restores touch.
	/// </summary>
	private int _intimacyStep = 0;

	#region tableView

	[Header("TableView")]
	[Space(5)]
	public dTableView _tblView;
	public GameObject _cell;

	/// <summary>
	/// Stays 0 until the level-up dialog has been opened, then becomes 1, which makes Next ignore
	/// step 1 until the dialog's OK moves on; a value of 2 is treated like 0.
	/// </summary>
	public int Leveluponce;

	/// <summary>
	/// Mixed list read by GetCell: Pair&lt;string,int&gt; for coin and rank experience,
	/// Pair&lt;PR.Stone,int&gt; for stones, then PRPet entries, in that order.
	/// </summary>
	private ArrayList _reward = new ArrayList();
	
	#endregion

	/// <summary>
	/// Set to 1 while the score page is shown and to 2 once runAniStep4_viewReward_2 has switched
	/// to the reward page.
	/// </summary>
	private int _step = 1;
	
	#region Main
	
	/// <summary>
	/// Order matters: _resultObj must be read before initScore, and initAnimation must move the
	/// pages off-screen before step 1 slides the score page in.
	/// </summary>
	void Start()
	{
		_unit = PRCatalog.Instance.GameData.Unit;
		_parent = transform.parent.parent.GetComponent<PRResultLayout>();
		_resultObj = _parent.ResultObject;
		
		_viewScore.SetActive(true);
		_viewReward.SetActive(false);

		initScore();
		initAnimation();
		runAniStep1_viewScore();
	}

	/// <summary>
	/// Fills every score-page number and image at once; the dNumber counters are only initialised
	/// here, and the karat count is animated later in step 2.
	/// </summary>
	void initScore()
	{
		Pair<PRResult.StatValue, PRResult.StatValue> rankExp = _resultObj.GetStatValue();
		
		_txtSong.text = _resultObj.track.Name;

		_numKarats.initNumber(_resultObj.gameData.Score);
		_numBestScore.initNumber(_resultObj.bestScore);
		_numRanking.initNumber(_resultObj.ranking);
		// Shows Second.Exp minus First.Exp; for example, 120 and 170 give 50.
		_numRankExp.initNumber(rankExp.Second.Exp - rankExp.First.Exp);
		_numJump.initNumber(_resultObj.gameData.maxJump());
		_numCombo.initNumber(_resultObj.gameData.MaxCombo);
		_numPerfect.initNumber(_resultObj.gameData.CountPerfect);
		_numGreat.initNumber(_resultObj.gameData.CountGreat);
		_numGood.initNumber(_resultObj.gameData.CountGood);
		_numMiss.initNumber(_resultObj.gameData.CountMiss);
		
		// GetLevelByExtremeValue gives the current level's lower bound in First and upper bound in
		// Second. For example, bounds of 1000 and 1500 with Exp 1200 show 200 of 500.
		int level = PRAccount.Instance.GetLevelByExtremeValue().Second;
		int levelMin = PRAccount.Instance.GetLevelByExtremeValue().First;
		int curExp = PRAccount.Instance.Exp;
		
		_numRankExpCur.initNumber( curExp - levelMin );
		_numRankExpMax.initNumber( level - levelMin );

		// On a failed run the bar is set at once and the karats show 0; on a clear the bar is left
		// to the step 2 animation. For example, 200 of 500 fills 0.4.
		if (!_resultObj.gameData.IsClear()) {
			float percent = (float)(curExp - levelMin) / (float)(level - levelMin);
			_prgExp.fillAmount = percent;
			_numKarats.initNumber(0);
		}

		_imgGrade.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", string.Format("gr_icon_grade_{0}", _resultObj.grade.ToLower()));
		_imgCover.GetComponent<dSprite>().LoadBundleImage(_resultObj.track.CoverURL, new Vector2(_imgCover.GetComponent<RectTransform>().rect.width, _imgCover.GetComponent<RectTransform>().rect.height));

		// Any difficulty other than the three checked leaves the sprite null.
		Sprite diffSprite = null;
		if( _resultObj.track.Difficulty == Difficulty.EASY )
		{
			diffSprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", "gr_txt_easy");
		}
		else if( _resultObj.track.Difficulty == Difficulty.NORMAL )
		{
			diffSprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", "gr_txt_normal");
		}
		else if( _resultObj.track.Difficulty == Difficulty.HARD )
		{
			diffSprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", "gr_txt_hard");
		}
		_imgDifficulty.sprite = diffSprite;
	}

	/// <summary>
	/// Called from runAniStep4_viewReward_2 when the reward page arrives. It fills the card slots,
	/// starts the intimacy chain on a clear and builds _reward before the table is refreshed.
	/// </summary>
	void initReward()
	{
		for (int i = 0; i < _unit.Deck.Length; ++i) 
		{
			Transform trThumbnail = null;
			Image imgExp = null;
			Image imgIntimacy = null;
			Image imgBooster = null;

			// Deck indexes 0, 1 and 2 map to the viewCard1, viewCard2 and viewCard3 slots.
			if( i == 0 )
			{
				trThumbnail = _viewRewardSub.transform.FindChild("viewCard/viewCard1/Card");
				imgExp = _viewRewardSub.transform.FindChild("viewCard/viewCard1/prgExp/prgExp").GetComponent<Image>();
				imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard1/prgIntimacy/prgIntimacy").GetComponent<Image>();
				imgBooster = _viewRewardSub.transform.FindChild("viewCard/viewCard1/imgBoosterCardBack/imgBoosterCard").GetComponent<Image>();
			}

			if( i == 1 )
			{
				trThumbnail = _viewRewardSub.transform.FindChild("viewCard/viewCard2/Card");
				imgExp = _viewRewardSub.transform.FindChild("viewCard/viewCard2/prgExp/prgExp").GetComponent<Image>();
				imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard2/prgIntimacy/prgIntimacy").GetComponent<Image>();
				imgBooster = _viewRewardSub.transform.FindChild("viewCard/viewCard2/imgBoosterCardBack/imgBoosterCard").GetComponent<Image>();
			}

			if( i == 2 )
			{
				trThumbnail = _viewRewardSub.transform.FindChild("viewCard/viewCard3/Card");
				imgExp = _viewRewardSub.transform.FindChild("viewCard/viewCard3/prgExp/prgExp").GetComponent<Image>();
				imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard3/prgIntimacy/prgIntimacy").GetComponent<Image>();
				imgBooster = _viewRewardSub.transform.FindChild("viewCard/viewCard3/imgBoosterCardBack/imgBoosterCard").GetComponent<Image>();
			}

			PRCard card = _unit.Deck[i];
			if( card != null )
			{
				trThumbnail.GetComponent<Image>().enabled = false;
				card.GetThumbnail(trThumbnail.gameObject);	
				imgExp.fillAmount = 0;
				imgIntimacy.fillAmount = 0;

				// Exp
				Pair<int, int> lvExp = card.GetLevelByExtremeValue();
				// Fraction through the card's current level; for example, Exp 350 between 300 and
				// 400 gives 0.5.
				float percentExp = (float)(card.Exp - lvExp.First) / (float)(lvExp.Second - lvExp.First);
				
				// Intimacy
				float percentIntimacy = (float)card.Intimacy / (float)card.GetMaxIntimacy();
				
				// A failed run sets both bars directly; on a clear only the experience bar is
				// animated here, since AniIntimacy animates intimacy.
				if (!_resultObj.gameData.IsClear()) {
					imgExp.fillAmount = percentExp;
					imgIntimacy.fillAmount = percentIntimacy;
				}
				else {
					imgExp.GetComponent<dAnimation>().ProgressTo( 1.0f, percentExp, iTween.EaseType.easeOutCubic, "", null, 0.5f);
				}

				PR.Item item = PR.Item.Allinone_1;
				long endTime = -1;
				if (PRAccount.Instance.TryGetEnableItem(out item, out endTime))
				{
					switch( item ) 
					{
					case PR.Item.Allinone_1:
					case PR.Item.Allinone_2:
					case PR.Item.CardExp_Boost_1:
					case PR.Item.CardExp_Boost_2:
						imgBooster.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", string.Format("gr_img_item_{0}", PR.GetItemMagnification(item)));
						
						// aNI
						imgBooster.animation.Play();
						imgBooster.GetComponent<dAnimation>().FadeTo(0.42f, 0, iTween.EaseType.linear, "", null, 0.18f);
						break;
					}
				}
			}
			else {
				// An empty deck slot hides both of its progress bars.
				imgExp.transform.parent.gameObject.SetActive(false);
				imgIntimacy.transform.parent.gameObject.SetActive(false);
			}
		}

		// Touch stays blocked until AniIntimacy reaches the end of the deck or an empty slot.
		if (_resultObj.gameData.IsClear()) {
			PRUI.Instance.SetUITouch(false);
			AniIntimacy();
		}

		// Reward
		Pair<string, int> rewardData = new Pair<string, int>();
		
		// A zero coin or rank experience reward adds no row. A fresh Pair is made for each entry
		// so the rows do not share one object.
		if( _resultObj.rewardCoin > 0 )
		{
			rewardData.First = "COIN";
			rewardData.Second = _resultObj.rewardCoin;
			_reward.Add(rewardData);
		}

		if( _resultObj.rewardExp > 0 )
		{
			rewardData = new Pair<string, int>();
			rewardData.First = "RANKEXP";
			rewardData.Second = _resultObj.rewardExp;
			_reward.Add(rewardData);
		}

		foreach (Pair<PR.Stone, int> item in _resultObj.Stones)
		{
			_reward.Add(item);
		}

		foreach(PRPet pet in _resultObj.Pets ) 
		{
			_reward.Add(pet);
		}

		// The delegate is set before invalidate so the table reads GetCellCount and GetCell from
		// this view.
		_tblView.Delegate = this;
		_tblView.invalidate();
	
	}

	/// <summary>
	/// Animates each card's intimacy bar in deck order. A card that has just reached maximum
	/// intimacy animates with setIntimacy as its completion callback and waits for the popup. Any
	/// other card animates with no callback and the method recurses at once, so several bars can
	/// fill together.
	/// </summary>
	public void AniIntimacy()
	{
		// Re-shows all three Card objects, since setIntimacy hides the one under the popup.
		Transform card1 = _viewRewardSub.transform.FindChild("viewCard/viewCard1/Card");
		card1.gameObject.SetActive(true);

		Transform card2 = _viewRewardSub.transform.FindChild("viewCard/viewCard2/Card");
		card2.gameObject.SetActive(true);
		
		Transform card3 = _viewRewardSub.transform.FindChild("viewCard/viewCard3/Card");
		card3.gameObject.SetActive(true);

		if (_intimacyStep >= 3)
		{
			PRUI.Instance.SetUITouch(true);
			return;
		}
		
		Image imgIntimacy = null;
		
		if( _intimacyStep == 0 )
		{
			card1 = _viewRewardSub.transform.FindChild("viewCard/viewCard1/Card");
			imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard1/prgIntimacy/prgIntimacy").GetComponent<Image>();
		}
		
		if( _intimacyStep == 1 )
		{
			card1 = _viewRewardSub.transform.FindChild("viewCard/viewCard2/Card");
			imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard2/prgIntimacy/prgIntimacy").GetComponent<Image>();
		}
		
		if( _intimacyStep == 2 )
		{
			card1 = _viewRewardSub.transform.FindChild("viewCard/viewCard3/Card");
			imgIntimacy = _viewRewardSub.transform.FindChild("viewCard/viewCard3/prgIntimacy/prgIntimacy").GetComponent<Image>();
		}

		PRCard card = _unit.Deck[_intimacyStep];
		if (card != null)
		{
			card1.GetComponent<Image>().enabled = false;
			card.GetThumbnail(card1.gameObject);

			imgIntimacy.fillAmount = 0;
			float currPercentIntimacy = (float)card.Intimacy / (float)card.GetMaxIntimacy();

			PRCard preCard = _resultObj.PreCards[_intimacyStep];
			int maxInt = card.GetMaxIntimacy();
			
			// Takes the popup path only when intimacy was below maximum before the game and equals
			// it now. For example, with a maximum of 100, a card that went from 90 to 100 takes
			// this path, while one that went from 100 to 100 takes the else path.
			if (preCard != null && maxInt == card.Intimacy && maxInt != preCard.Intimacy)
			{
				imgIntimacy.GetComponent<dAnimation>().ProgressTo(1.0f, currPercentIntimacy, iTween.EaseType.easeOutCubic, "setIntimacy", gameObject);
			}
			else {
				imgIntimacy.GetComponent<dAnimation>().ProgressTo(1.0f, currPercentIntimacy, iTween.EaseType.easeOutCubic, "", null, 0.0f);
				
				_intimacyStep++;
				AniIntimacy();
			}
		}
		else
		{
			// An empty slot ends the chain here, so later slots are not animated and touch is
			// restored.
			PRUI.Instance.SetUITouch(true);
		}
	}

	#region Intimacy Popup

	/// <summary>
	/// Completion callback of the intimacy bar, named by string in AniIntimacy. It repeats the
	/// max-out test; if the test holds, it hides that slot's card, opens PRResultIntimacyAniPopup
	/// with this view and advances _intimacyStep without recursing, so the chain continues only
	/// when AniIntimacy is called again.
	/// </summary>
	void setIntimacy()
	{
		PRCard preCard = _resultObj.PreCards[_intimacyStep];
		PRCard currCard = _unit.Deck[_intimacyStep];
		int maxInt = currCard.GetMaxIntimacy();

		if (preCard != null && maxInt == currCard.Intimacy && maxInt != preCard.Intimacy)
		{
			Transform cardTR = null;
			if( _intimacyStep == 0 )
			{
				cardTR = _viewRewardSub.transform.FindChild("viewCard/viewCard1/Card");
			}
			
			if( _intimacyStep == 1 )
			{
				cardTR = _viewRewardSub.transform.FindChild("viewCard/viewCard2/Card");
			}
			
			if( _intimacyStep == 2 )
			{
				cardTR = _viewRewardSub.transform.FindChild("viewCard/viewCard3/Card");
			}
			
			cardTR.gameObject.SetActive(false);

			GameObject popup = PRUI.Instance.AddPopup("PRResultIntimacyAniPopup");
			PRResultIntimacyAniPopup intimacy = popup.GetComponent<PRResultIntimacyAniPopup>();
			intimacy.initView(currCard, _intimacyStep, this);
			
			_intimacyStep++;
		}
		else
		{
			_intimacyStep++;
			AniIntimacy();
		}
	}

	#endregion

	#region Table View

	public int GetCellCount()
	{
		return _reward.Count;
	}

	public Rect GetCellRect()
	{
		return _cell.GetComponent<RectTransform>().rect;
	}
	
	public GameObject GetCell(int index)
	{
		// Makes a fresh copy of the _cell prefab for each row and configures it with the overload
		// that matches the entry's exact runtime type; an entry of any other type gives an
		// unconfigured cell.
		GameObject cell = Instantiate(_cell) as GameObject;
		PRResultRewardCell cellCp = cell.GetComponent<PRResultRewardCell>();

		System.Type type = _reward[index].GetType();
		
		if( type == typeof(Pair<string, int>) )
		{
			cellCp.SetCell(_reward[index] as Pair<string, int>);
		}
		else if( type == typeof(Pair<PR.Stone, int>) )
		{
			cellCp.SetCell(_reward[index] as Pair<PR.Stone, int>);
		}
		else if( type == typeof(PRPet) )
		{
			cellCp.SetCell(_reward[index] as PRPet);
		}

		return cell;
	}

	public void FocusCellIndex(int index)
	{
	}

	public void onCellClicked(dTableViewCell cell, int index)
	{
	}

	#endregion

	#endregion

	#region Event Listener

	/// <summary>
	/// Handles the Next button; its effect depends on _step and, in step 1, on Leveluponce.
	/// </summary>
	public void btnNextTouch()
	{
		// Step
		if( _step == 1 )
		{
			// The first press after a level-up opens the dialog with this view as delegate, and
			// dialogOkTouch then starts the reward page.
			if( _resultObj.IsLevelUp() && Leveluponce == 0)
			{
				Leveluponce = 1;
				GameObject grade = PRUI.Instance.AddDialog("PRResultLevelupPopup", this);
				PRResultLevelupPopup view = grade.GetComponent<PRResultLevelupPopup>();
				view.initView(_resultObj);
			}
			else if (Leveluponce == 0 || Leveluponce == 2)
			{
				if( PRAccount.Instance.TutorialStep != -1 )
				{
					int tutorialStep = PRAccount.Instance.TutorialStep;

					if( tutorialStep == 7 )
					{
						PRTutorialScene.Instance.NextAnimation();
					}
				}
				
				runAniStep4_viewReward_1();
			}
		} 
		else if( _step == 2 )
		{
			// Outside the tutorial, a clear goes on to the mission view and a failed run returns
			// to the main view; during the tutorial only MAIN is added.
			if( PRAccount.Instance.TutorialStep == -1 )
			{
				if( _resultObj.gameData.IsClear() )
				{
					runAniStep5_viewReward_disappear_1();
				}
				else 
				{
					PRUI.Instance.removeAllView();
					PRUI.Instance.AddView(PRUI.UI_TYPE.MAIN);
					PRUI.Instance.AddView(PRUI.UI_TYPE.SHOW_MAIN);
				}
			}
			else
			{
				PRUI.Instance.removeAllView();
				PRUI.Instance.AddView(PRUI.UI_TYPE.MAIN);	
			}
		}
	}

	#endregion

	#region Animation

	/// <summary>
	/// Places both pages one reference-resolution height below the origin and lifts the four
	/// judgement images to y 190, from where step 3 moves them to 10.
	/// </summary>
	void initAnimation()
	{
		_viewScore.GetComponent<RectTransform>().localPosition = new Vector3(0, -dScene.mainCanvas.referenceResolution.y, 0);
		_viewReward.GetComponent<RectTransform>().localPosition = new Vector3(0, -dScene.mainCanvas.referenceResolution.y, 0);

		RectTransform bottomTR = _viewScoreBottom.transform.FindChild("imgPerfect").GetComponent<RectTransform>();
		bottomTR.localPosition = new Vector3(bottomTR.localPosition.x, 190, 0);

		bottomTR = _viewScoreBottom.transform.FindChild("imgGreat").GetComponent<RectTransform>();
		bottomTR.localPosition = new Vector3(bottomTR.localPosition.x, 190, 0);

		bottomTR = _viewScoreBottom.transform.FindChild("imgGood").GetComponent<RectTransform>();
		bottomTR.localPosition = new Vector3(bottomTR.localPosition.x, 190, 0);

		bottomTR = _viewScoreBottom.transform.FindChild("imgMiss").GetComponent<RectTransform>();
		bottomTR.localPosition = new Vector3(bottomTR.localPosition.x, 190, 0);
	}

	private void runAniStep1_viewScore()
	{
		Vector3 goalPosition = transform.FindChild("viewScorePosition").GetComponent<RectTransform>().localPosition;
		dAnimation vScoreAni = _viewScore.GetComponent<dAnimation>();
		// The completion callback is looked up by name on gameObject, so each runAniStep method
		// name must match the string passed by the step before it.
		vScoreAni.MoveTo(0.3f, goalPosition, iTween.EaseType.linear, "runAniStep2_karats", gameObject);
	}

	
	private void runAniStep2_karats()
	{
		/////////////////AUDIO
		int digitCount =  _numKarats.NumberString.Length;
		dTimer t1 = new dTimer(0.15f, true, delegate(int repeatCount, dTimer runTimer) 
		                       {
			if( repeatCount > digitCount ) 
			{
				runTimer.Stop(); 
			}
			else 
			{
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_score);
			}
		});
		StartCoroutine( t1.Start() );
		
		if( _resultObj.isBestScore )
		{
			_imgBest.animation.Play();
		}

		// After the count-up finishes and a further 0.5 s, the rank experience bar fills to the
		// current fraction, and its completion starts step 3.
		_numKarats.startAnimation(delegate() {

			StartCoroutine(dTimer.Start(0.5f, false, delegate(int repeatCount, dTimer runTimer) {
				// AUDIO
				int level = PRAccount.Instance.GetLevelByExtremeValue().Second;
				int levelMin = PRAccount.Instance.GetLevelByExtremeValue().First;
				int curExp = PRAccount.Instance.Exp;

				float percent = (float)(curExp - levelMin) / (float)(level - levelMin);
				_prgExp.GetComponent<dAnimation>().ProgressTo( 1.0f, percent, iTween.EaseType.easeInOutCubic, "runAniStep3_moveBottom_1", gameObject);
				
				PR.Item item = PR.Item.Allinone_1;
				long endTime = -1;
				// Shows a badge only for the all-in-one items and the user experience boosts.
				if (PRAccount.Instance.TryGetEnableItem(out item, out endTime))
				{
					switch( item ) 
					{
					case PR.Item.Allinone_1:
					case PR.Item.Allinone_2:
					case PR.Item.UserExp_Boost_1:
					case PR.Item.UserExp_Boost_2:
						_imgBoosterExp.sprite = dUtils.GetSpriteFindInTexture("GameResult/GameResult", string.Format("gr_img_item_{0}", PR.GetItemMagnification(item)));
						
						// aNI
						_imgBoosterExp.animation.Play();
						_imgBoosterExp.GetComponent<dAnimation>().FadeTo(0.42f, 0, iTween.EaseType.linear, "", null, 0.18f);
						break;
					}
				}
				
				StartCoroutine(dTimer.Start(0.1f, false, delegate(int repeatCount2, dTimer runTimer2) 
				{
					if( repeatCount2 > 8 ) 
					{
						runTimer2.Stop(); 
					}
					else 
					{
						PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_score);
					}
				}));
			}));
		});
	}

	/// <summary>
	/// Waits 0.5 s after the experience bar fills before the judgement images move.
	/// </summary>
	private void runAniStep3_moveBottom_1()
	{
		dTimer t1 = new dTimer(0.5f, false, delegate(int repeatCount, dTimer runTimer) {
			runAniStep3_moveBottom_2();	
		});
		StartCoroutine( t1.Start() );
	}

	private void runAniStep3_moveBottom_2()
	{
		RectTransform bottomTR = _viewScoreBottom.transform.FindChild("imgPerfect").GetComponent<RectTransform>();
		dAnimation bottomAni = bottomTR.GetComponent<dAnimation>();
		// Delays of 0, 0.2, 0.4 and 0.6 s make the four images drop one after another; only the
		// last one calls resultAnimEnd.
		bottomAni.MoveTo(0.3f, new Vector3(bottomTR.localPosition.x, 10, 0), iTween.EaseType.linear, "", null, 0.0f);

		bottomTR = _viewScoreBottom.transform.FindChild("imgGreat").GetComponent<RectTransform>();
		bottomAni = bottomTR.GetComponent<dAnimation>();
		bottomAni.MoveTo(0.3f, new Vector3(bottomTR.localPosition.x, 10, 0), iTween.EaseType.linear, "", null, 0.2f);
		
		bottomTR = _viewScoreBottom.transform.FindChild("imgGood").GetComponent<RectTransform>();
		bottomAni = bottomTR.GetComponent<dAnimation>();
		bottomAni.MoveTo(0.3f, new Vector3(bottomTR.localPosition.x, 10, 0), iTween.EaseType.linear, "", null, 0.4f);
		
		bottomTR = _viewScoreBottom.transform.FindChild("imgMiss").GetComponent<RectTransform>();
		bottomAni = bottomTR.GetComponent<dAnimation>();
		bottomAni.MoveTo(0.3f, new Vector3(bottomTR.localPosition.x, 10, 0), iTween.EaseType.linear, "resultAnimEnd", gameObject, 0.6f);

		// AUDIO
		PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_score);
		// Plays one sound now, then a tick every 0.25 s until repeatCount exceeds 3.
		dTimer t2 = new dTimer(0.25f, true, delegate(int repeatCount, dTimer runTimer) {
			if( repeatCount > 3 ) 
			{
				runTimer.Stop(); 
			}
			else 
			{
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_score);
			}
		});
		StartCoroutine( t2.Start() );
	}

	/// <summary>
	/// Slides the score page back below the screen, after which runAniStep4_viewReward_2 swaps in
	/// the reward page.
	/// </summary>
	private void runAniStep4_viewReward_1()
	{
		Debug.Log("ITEM GET DIALOG");

		dAnimation vScoreAni = _viewScore.GetComponent<dAnimation>();
		vScoreAni.MoveTo(0.3f, new Vector3(0, -dScene.mainCanvas.referenceResolution.y, 0), iTween.EaseType.linear, "runAniStep4_viewReward_2", gameObject);
	}
	
	private void runAniStep4_viewReward_2()
	{
		// Moves to step 2 before the reward page is visible, so any Next press from now on follows
		// the reward branch.
		_step++;
		
		_viewScore.SetActive(false);
		_viewReward.SetActive(true);
		
		Vector3 goalPosition = transform.FindChild("viewRewardPosition").GetComponent<RectTransform>().localPosition;
		dAnimation vRewardAni = _viewReward.GetComponent<dAnimation>();
		vRewardAni.MoveTo(0.3f, goalPosition, iTween.EaseType.linear, "runAniStep5_viewReward_disappear", gameObject);

		// InitReward
		initReward();
	}

	/// <summary>
	/// Completion callback of the reward page slide-in; it only advances the tutorial, at steps 4
	/// and 7.
	/// </summary>
	private void runAniStep5_viewReward_disappear()
	{
		if( PRAccount.Instance.TutorialStep != -1 )
		{
			int tutorialStep = PRAccount.Instance.TutorialStep;
			
			if( tutorialStep == 4 )
			{
				PRTutorialScene.Instance.NextAnimation();
			} 
			else if( tutorialStep == 7 )
			{
				PRTutorialScene.Instance.NextAnimation();
			}
		}
	}

	private void runAniStep5_viewReward_disappear_1()
	{
		dAnimation vRewardAni = _viewReward.GetComponent<dAnimation>();
		vRewardAni.MoveTo(0.3f, new Vector3(0, -dScene.mainCanvas.referenceResolution.y, 0), iTween.EaseType.linear, "runAniStep5_viewReward_disappear_2", gameObject);
	}
	
	/// <summary>
	/// Adds the mission view to the parent layout, whose ResultObject InitSong reads, then destroys
	/// this view.
	/// </summary>
	private void runAniStep5_viewReward_disappear_2()
	{
		GameObject mission = _parent.AddView("PRResultMissionView");
		PRResultMissionView missionCP = mission.GetComponent<PRResultMissionView>();
		missionCP.InitSong(this._resultObj.track);
		
		Destroy(gameObject);
	}

	/// <summary>
	/// Runs after the last judgement image lands and advances the tutorial only at step 4.
	/// </summary>
	private void resultAnimEnd()
	{
		if( PRAccount.Instance.TutorialStep != -1 )
		{
			int tutorialStep = PRAccount.Instance.TutorialStep;
			
			if( tutorialStep == 4 )
			{
				PRTutorialScene.Instance.NextAnimation();
			}
		}
	}

	#endregion

	#region Dialog Callback

	public void dialogOkTouch(dPopupDialog dialog)
	{
		// Only the level-up dialog leads on; it is the type opened in btnNextTouch.
		if( dialog.Type == "PRResultLevelupPopup" )
		{
			runAniStep4_viewReward_1();
		}
	}

	public void dialogCancelTouch(dPopupDialog dialog)
	{
	}

	#endregion
}
