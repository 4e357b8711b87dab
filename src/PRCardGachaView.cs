/*
 * Plays the reveal animation for a batch of drawn cards or pets, showing one item at a time and
 * opening a PRCardDialog summary after the last one. setCard or setPet queues the images of
 * entries whose bool flag is false into _arrGachaImg, and _curCount walks that queue. Cards first
 * pass a drag stage (CARD_STEP1), where the player pulls the card upward, then a spin-and-reveal
 * stage (CARD_STEP2) driven by tween callbacks that record progress in _cardGachaStep. Pets use
 * PET_STEP, where three taps open an egg. Taps in OnPointerDown either skip the running animation
 * or, once _finishAni is set, move on to the next item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public class PRCardGachaView : dLayout, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public enum GACHA_STEP
	{
		CARD_STEP1 = 0,
		CARD_STEP2,
		PET_STEP
	}

	[Space(5)]
	public GameObject _imgBg;			
	public GameObject _imgBigBg;		
	
	[Space(5)]
	[Header("Card Gacha 1")]
	public GameObject _panGatha1;
	public GameObject _card;
	public GameObject _shadow;
	public GameObject _effect;
	public dAnimation _aniArrow;
	
	[Space(5)]
	[Header("Card Gacha 2")]
	public GameObject _panGatha2;
	public GameObject _imgMagic;		
	public GameObject _imgLine;
	public GameObject _panCard;
	public GameObject _imgCard;
	public GameObject _maskObj;
	public GameObject _cardBg;
	public Animation _animationPanCard;
	public dAnimation _aniPanCard;
	public GameObject _effGacha1;
	public GameObject _effGacha2;

	[Header("Pet Gacha")]
	[Space(5)]
	public GameObject _panPetGacha;
	public GameObject _imgPet;
	public GameObject _imgPetTop;
	public GameObject _imgPetBottom;
	public GameObject _imgPetEff;
	public Animator _animPetTop;
	public Animator _animPetBottom;
	public Animation _aniPet;
	public Animation _aniPetEff;
	public dAnimation _aniJump;
	
	private dAnimation _aniPanGatha1;
	private dAnimation _aniFadeBg;		// 웬지 다를뜻 싶어서 Gacha1꺼를 사용하지 않음
	private dAnimation _aniLine;
	private dAnimation _aniCardPan;
	private dAnimation _aniCardBg;		// CardPan을 사용해도 됨
	
	/// <summary>
	/// Reveal queue: each entry pairs the PRCard or PRPet with its image, parented under _imgCard
	/// or _imgPet and hidden until its turn; list order is reveal order.
	/// </summary>
	private List<Pair<object, GameObject>> _arrGachaImg = new List<Pair<object, GameObject>>();
	/// <summary>
	/// Progress of the card reveal, read by OnPointerDown: -1 before setCardInit2, 0 to 4 as
	/// runAniGacha_2 advances, 11 on the PRETTYRARE path.
	/// </summary>
	private int _cardGachaStep = -1;
	
	private Vector2 originalLocalPointerPosition;
	private Vector3 originalCardLocalPosition;
	RectTransform cardRectTransform;
	RectTransform parentRectTransform;
	RectTransform shadowRectTransform;

	/// <summary>
	/// Chooses which branch Update, OnDrag, OnPointerDown and OnPointerUp take.
	/// </summary>
	GACHA_STEP _gachaStep;

	List<Pair<PRCard, bool>> _cards;
	List<Pair<PRPet, bool>> _pets;

	// card gacha 전용 ----

	bool _cardIsSuper = false;

	// card gacha 전용 끝 ----

	bool _finishAni = false;
	/// <summary>
	/// Index of the next queue entry to show; it is incremented as soon as an item is displayed, so
	/// it is 1 after the first reveal.
	/// </summary>
	int _curCount = 0;
	/// <summary>
	/// Counts egg taps: taps 0 and 1 wiggle the egg, tap 2 opens it, and from 3 on a tap only
	/// advances once _finishAni is set.
	/// </summary>
	int _petTouch = 0;

	/// <summary>
	/// Delayed spin sound, kept so a skip tap can stop it before it plays.
	/// </summary>
	private dTimer _soundTime;
	private dTimer _touchTime;
	/// <summary>
	/// In the card reveal stage a tap clears this and _touchTime sets it again 0.5 s later, so
	/// quicker repeat taps are ignored there.
	/// </summary>
	bool _enableTouch = true;

	// Use this for initialization
	void Start()
	{
		// During the tutorial (TutorialStep other than -1) opening this view advances the tutorial
		// animation.
		if (PRAccount.Instance.TutorialStep != -1)
		{
			PRTutorialScene.Instance.NextAnimation();
		}
	}

	/// <summary>
	/// Queues every card whose flag is false and starts the drag stage; cards flagged true stay in
	/// _cards for the final dialog but are never animated.
	/// </summary>
	public void setCard(List<Pair<PRCard, bool>> cards)
	{
		PRUI.Instance.SetUITouch(true);
		PRUI.Instance.MainBack.gameObject.SetActive(false);
		_cards = cards;
		int i = 0;
		foreach(Pair<PRCard, bool> data in cards)
		{
			if(data.Second == false)
			{
				GameObject tempObj = data.First.GetImage();
				tempObj.SetActive(false);

				tempObj.name = "card cell (" + i + ")";
				
				// Parenting under _imgCard means a queued card is only visible while _imgCard is
				// active, which the reveal turns on in its last steps.
				tempObj.transform.SetParent(_imgCard.transform, false);
				Pair<object, GameObject> value = new Pair<object, GameObject>();
				
				value.First = data.First;
				value.Second = tempObj;
				
				_arrGachaImg.Add(value);
			}
		}
		setCardInit1();
	}

	/// <summary>
	/// Pet counterpart of setCard: queues pet images under _imgPet, plays the opening sound, ties
	/// event 1 of the jump animation to the jump sound, then enters PET_STEP.
	/// </summary>
	public void setPet(List<Pair<PRPet, bool>> pets)
	{
		PRUI.Instance.SetUITouch(true);
		PRUI.Instance.MainBack.gameObject.SetActive(false);
		_pets = pets;
		int i = 0;
		foreach (Pair<PRPet, bool> data in pets)
		{
			if (data.Second == false)
			{
				GameObject tempObj = data.First.GetImage();

				tempObj.SetActive(false);

				tempObj.name = "pet cell (" + i + ")";

				tempObj.transform.SetParent(_imgPet.transform, false);
				Pair<object, GameObject> value = new Pair<object, GameObject>();

				value.First = data.First;
				value.Second = tempObj;

				_arrGachaImg.Add(value);
			}
		}
		PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_first);

		_aniJump.AniCallBack = delegate(int step) {
			switch (step)
			{
			case 1: PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_jump); break;
			}
		};

		setPetInit();
	}

	/// <summary>
	/// Caches the card, parent and shadow RectTransforms that Update, OnDrag and OnPointerDown
	/// need, so it must run before any drag; Update and OnDrag return while they are null.
	/// </summary>
	public void setCardInit1()
	{
		_gachaStep = GACHA_STEP.CARD_STEP1;

		PRUISound.Instance.PlayGachaCardMusic();

		_panGatha1.SetActive(true);
		_aniPanGatha1 = _panGatha1.GetComponent<dAnimation>();
		_aniFadeBg = _imgBg.GetComponent<dAnimation>();
		cardRectTransform = _card.transform as RectTransform;
		parentRectTransform = cardRectTransform.parent as RectTransform;
		shadowRectTransform = _shadow.transform as RectTransform;

		// The hint arrow bounces 35 units up and down in a ping-pong loop until the first press
		// hides it.
		_aniArrow.MoveTo(0.5f, new Vector3(0, 35), iTween.LoopType.pingPong, iTween.EaseType.easeInCubic);
	}

	/// <summary>
	/// Reached from runAniGacha_1 step 3 or, when the player taps during the intro, from
	/// OnPointerDown case -1; it resets _cardGachaStep to 0 and reveals the first card.
	/// </summary>
	public void setCardInit2()
	{
		_cardGachaStep = 0;
		_panGatha2.SetActive(true);
		_panGatha1.SetActive(false);

		_gachaStep = GACHA_STEP.CARD_STEP2;

		_aniLine = _imgLine.GetComponent<dAnimation>();
		_aniCardPan = _panCard.GetComponent<dAnimation>();
		_aniCardBg = _cardBg.GetComponentInChildren<dAnimation>();

		_aniLine.gameObject.SetActive(true);
		// The line starts at zero width; step 0 of runAniGacha_2 widens it to full size.
		_aniLine.transform.localScale = new Vector3(0f, 1f, 1f);
		
		// Turns _imgMagic to -720 degrees on local z over 6 s and repeats, so it keeps spinning
		// during every reveal.
		Hashtable table = new Hashtable();
		table.Add("islocal", true);
		table.Add("z", -720);
		table.Add("time", 6);
		table.Add("EaseType", iTween.EaseType.linear);
		table.Add("looptype", iTween.LoopType.loop);
		iTween.RotateTo(_imgMagic, table);
		runCardGatcha();
	}

	/// <summary>
	/// Enters the pet stage and shows the first pet; the egg then waits for taps.
	/// </summary>
	public void setPetInit()
	{
		_gachaStep = GACHA_STEP.PET_STEP;

		PRUISound.Instance.PlayGachaPetMusic();
        
		_panPetGacha.SetActive(true);
        _aniFadeBg = _imgBg.GetComponent<dAnimation>();
        
        runPetGatcha();
	}

	/// <summary>
	/// Shows the next queued card or, once _curCount is past the last index, restores main music
	/// and the back button, closes this popup and opens the summary. With three queued cards, calls
	/// with _curCount 0, 1 and 2 each show a card and the fourth call opens the dialog.
	/// </summary>
	public void runCardGatcha()
	{
		PRCard curPrCard = null;
		if (_arrGachaImg.Count -1 < _curCount)
		{
			PRUISound.Instance.playMainMusic();
			PRUI.Instance.MainBack.gameObject.SetActive(true);
			PRUI.Instance.removePopup(this.gameObject);

			GameObject dialogObj = PRUI.Instance.AddDialog("PRCardDialog", null, true);
			
			// With exactly one new card the dialog shows that card's details; otherwise it lists
			// all of _cards. It reads the first entry in _cards whose Second flag is false, which is
			// the card that was shown.
			if(_arrGachaImg.Count == 1)
			{
				Pair<PRCard, bool> temp = _cards.Find(c => c.Second == false);
				dialogObj.GetComponent<PRCardDialog>().setType<PRCard>(PRCardDialog.INFO_TYPE.CARD_DETAIL, temp.First);
			}
			else
			{
				dialogObj.GetComponent<PRCardDialog>().setType<List<Pair<PRCard, bool>>>(PRCardDialog.INFO_TYPE.CARD_DETAIL_2, _cards);
			}
			return;
		}
		else
		{
			// Activates only the image at index _curCount, hides the others and keeps its card for
			// the grade check.
			int count = 0;
			foreach (Pair<object, GameObject> data in _arrGachaImg)
			{
				if (_curCount == count++)
				{
					data.Second.SetActive(true);
					curPrCard = data.First as PRCard;
				}
				else
				{
					data.Second.SetActive(false);
				}
			}
			_curCount += 1;
		}

		// Resets for a fresh reveal: the panel starts 1300 units below and the mask is enabled and
		// fully opaque, so the card stays clipped until reveal step 1 removes the mask.
		_maskObj.transform.localPosition = new Vector3(0f, 184f, 0f);
		_panCard.transform.localPosition = new Vector3(0f, -1300f, 0f);

		_imgCard.SetActive(false);
		_cardBg.SetActive(true);
		_imgLine.SetActive(true);
		_maskObj.GetComponent<Mask>().enabled = true;
		Color alpha = _maskObj.GetComponent<Image>().color;
		_maskObj.GetComponent<Image>().color = new Color(alpha.r, alpha.g, alpha.b, 1f);
		
		_imgBigBg.SetActive(false);
		
		// NORMAL and RARE grades use the spin reveal; SUPERRARE grades use it too but set
		// _cardIsSuper so step 3 flashes _effGacha1; PRETTYRARE grades play the _animationPanCard
		// clip instead.
		switch (curPrCard.Grade)
		{
		case PR.Grade.NORMAL:
		case PR.Grade.RARE:
		case PR.Grade.RARE2:
			_cardIsSuper = false;
			runAniGacha_2(0);
			break;
		case PR.Grade.SUPERRARE:
		case PR.Grade.SUPERRARE2:
			_cardIsSuper = true;
			runAniGacha_2(0);
			break;
		case PR.Grade.PRETTYRARE:
		case PR.Grade.PRETTYRARE2:
			
			_imgBigBg.SetActive(true);
			// Step 11 keeps OnPointerDown from skipping this clip; a tap only advances once event
			// 4 sets _finishAni.
			_cardGachaStep = 11;
			
			_aniLine.ScaleTo(0.2f, new Vector3(1f, 1f, 1f),
				iTween.LoopType.none, iTween.EaseType.linear,
				string.Empty, null, 0.2f);
			
			_animationPanCard.Play();
			
			dTimer timer = new dTimer(1f, false, delegate(int repeatCount, dTimer runTimer) {
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_card_pr);
			});
			
			StartCoroutine(timer.Start());
			
			// Clip events mirror runAniGacha_2: 1 collapses the line and drops the mask, 2 fades
			// the background in and then calls runAniGacha_3 with 1, 3 flashes _effGacha1 for 2 s,
			// 4 marks the reveal finished.
			_aniPanCard.AniCallBack = delegate(int index) {
				switch (index)
				{
				case 1:
					_aniLine.ScaleTo(0.2f, new Vector3(0f, 1f, 1f),
						iTween.LoopType.none, iTween.EaseType.linear,
						string.Empty, null, 0f);
					_maskObj.GetComponent<Mask>().enabled = false;
					Color alpha2 = _maskObj.GetComponent<Image>().color;
					
					_maskObj.GetComponent<Image>().color = new Color(alpha2.r, alpha2.g, alpha2.b, 0f);
					break;
				case 2:
					_aniFadeBg.FadeTo(0.2f, 1f,
						iTween.LoopType.none, iTween.EaseType.linear,
						"runAniGacha_3", gameObject, 0f, 1);
					break;
				case 3:
					{
						_effGacha1.SetActive(true);
						dTimer timer2 = new dTimer(2f, true, delegate(int repeatCount2, dTimer runTimer2)
						{
							_effGacha1.SetActive(false);
						});	
						StartCoroutine(timer2.Start());
					}
					break;
				case 4:
					_finishAni = true;
					break;
				}
			};
			break;
		}
	}

	/// <summary>
	/// Same queue walk as runCardGatcha for pets, ending in the pet summary dialog. For the first
	/// pet _curCount becomes 1 and the egg waits for taps; for later pets it is above 1, so the
	/// opening starts at once through runAniPet(1).
	/// </summary>
	public void runPetGatcha()
	{
		_imgPet.SetActive(false);
		_imgPetEff.SetActive(false);

		if (_arrGachaImg.Count - 1 < _curCount)
		{
			PRUISound.Instance.playMainMusic();
			PRUI.Instance.MainBack.gameObject.SetActive(true);
			PRUI.Instance.removePopup(this.gameObject);

			GameObject dialogObj = PRUI.Instance.AddDialog("PRCardDialog", null, true);

			if (_arrGachaImg.Count == 1)
			{
				Pair<PRPet, bool> temp = _pets.Find(p => p.Second == false);
				dialogObj.GetComponent<PRCardDialog>().setType<PRPet>(PRCardDialog.INFO_TYPE.PET_DETAIL_1, temp.First);
			}
			else
			{
				dialogObj.GetComponent<PRCardDialog>().setType<List<Pair<PRPet, bool>>>(PRCardDialog.INFO_TYPE.PET_DETAIL_2, _pets);
			}
			return;
		}
		else
		{
			int count = 0;
			foreach (Pair<object, GameObject> data in _arrGachaImg)
			{
				if (_curCount == count++)
				{
					data.Second.SetActive(true);
				}
				else
				{
					data.Second.SetActive(false);
				}
			}
			_curCount += 1;
		}

		if (_curCount > 1)
		{
			runAniPet(1);
		}
	}

	// Update is called once per frame
	public void Update()
	{
		// Only the drag stage needs per-frame work.
		switch (_gachaStep)
		{
		case GACHA_STEP.CARD_STEP1:
			{
				// 스케일을 1.2배로...!!! 그림자 키우기.
				#region 카드 그림자 사이즈 가져오기

				if(cardRectTransform == null)
				{
					return;
				}
				
				// Shrinks card and shadow as the card rises above y 50: scale = 1.2 - 0.00064 * (y
				// - 50), floored at 0.85. At y 300 the scale is 1.04; it reaches 0.85 near y 597.
				// Below y 50 the last scale is kept.
				float dy = cardRectTransform.localPosition.y - 50f;
				
				if(dy < 0)
				{
					return;
				}

				dLog.Debug ("Update x :" + cardRectTransform.localPosition.x + "  y :" + cardRectTransform.localPosition.y);
				float scale = 1;
				scale = 1.2f - 0.00064f * dy;
				
				if(scale < 0.85f)
				{
					scale = 0.85f;
				}

				cardRectTransform.localScale = new Vector3(scale, scale, scale);
				shadowRectTransform.localScale = new Vector3(scale, scale, scale);

				#endregion
			}
			break;
		}
    }

	// 이펙트 나타나기 ---- card gatcha
	public void runAniGacha_1(int step)
	{
		// Intro after the card is released: step 1 plays a sound and slides the drag panel to the
		// origin, step 2 shows _effect and fades the background in over 1 s after a 2 s delay,
		// step 3 fades it out and switches to the reveal panel.
		switch (step)
		{
		case 1:
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_gacha_equip);
			_aniPanGatha1.MoveTo(0.5f, new Vector3(0f, 0f),
				iTween.EaseType.easeInCirc,
				"runAniGacha_1", gameObject, 0f, 2);
			break;

		case 2:
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_gacha_card_1);
			_effect.SetActive(true);
			_aniFadeBg.FadeTo(1f, 1f,
				iTween.LoopType.none, iTween.EaseType.linear,
				"runAniGacha_1", gameObject, 2f, 3);
			break;

		case 3:
			_aniFadeBg.FadeTo(1f, 0f,
				iTween.EaseType.linear);
			setCardInit2();
			break;
		default:
			break;
		}
	}

	// 이펙트 나타나기 ---- card gatcha
    public void runAniGacha_2(int step)
	{
		// Stores the step so a tap knows how far the reveal has got; each step's tween names the
		// next step as its callback.
		_cardGachaStep = step;
        switch (step)
		{
		case 0:
			// Step 0 widens the line, raises the panel to y -110 and spins it 3600 degrees, ten
			// turns, over 3 s; the move's completion runs step 1 and the spin's completion runs
			// step 2.
			_aniLine.ScaleTo(0.2f, new Vector3(1f, 1f, 1f),
				iTween.LoopType.none, iTween.EaseType.linear,
				string.Empty, null, 0.5f);
			
			_aniCardPan.MoveTo(1f, new Vector3(0f, -110f, 0f),
				iTween.LoopType.none, iTween.EaseType.easeOutBack,
				"runAniGacha_2", gameObject, 0.7f, 1);
			
			_aniCardPan.RotateTo(3f, new Vector3(0f, 3600f, 0f),
				iTween.LoopType.none, iTween.EaseType.easeInOutCirc,
				"runAniGacha_2", gameObject, 0f, 2);
			
			// The spin sound waits 1.2 s and is stored so a skip tap can cancel it.
			_soundTime = new dTimer(1.2f, false, delegate(int repeatCount, dTimer runTimer) {
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_gacha_card_2);
			});	
			StartCoroutine(_soundTime.Start());
			break;
		case 1:
			_aniLine.ScaleTo(0.2f, new Vector3(0f, 1f, 1f),
				iTween.LoopType.none, iTween.EaseType.linear,
				string.Empty, null, 0f);
			
			_maskObj.GetComponent<Mask>().enabled = false;
			Color alpha = _maskObj.GetComponent<Image>().color;
			
			_maskObj.GetComponent<Image>().color = new Color(alpha.r, alpha.g, alpha.b, 0f);
			break;
		case 2:
			_aniFadeBg.FadeTo(0.5f, 1f,
				iTween.LoopType.none, iTween.EaseType.linear,
				"runAniGacha_2", gameObject, 0f, 3);
			break;
		// Swaps the card back for the queued card's image, moves the mask from 184 to y 100 and
		// fades the background out, which then calls step 4.
		case 3:
			_cardBg.SetActive(false);
			_imgCard.SetActive(true);
			_imgCard.transform.localScale = new Vector3(1f, 1f, 1f);
			
			_maskObj.transform.localPosition = new Vector3(0f, 100f, 0f);
			
			_aniFadeBg.FadeTo(0.5f, 0f,
				iTween.LoopType.none, iTween.EaseType.linear,
				"runAniGacha_2", gameObject, 0f, 4);
			
			// Super-rare cards flash _effGacha1 for 2 s.
			if(_cardIsSuper == true)
			{
				_effGacha1.SetActive(true);
				dTimer timer2 = new dTimer(2f, true, delegate(int repeatCount2, dTimer runTimer2) {
					_effGacha1.SetActive(false);
				});	
				StartCoroutine(timer2.Start());
			}
			break;
		case 4:
			_finishAni = true;
			break;
		default:
			break;
		}
	}
	public void runAniGacha_3(int step)
	{
		// Reveal for PRETTYRARE cards, reached from the clip's event 2 fade: shows the card image,
		// fades the background out and plays the eff_gacha_card_blank clip. Step 2 does nothing.
		switch (step)
		{
		case 1:
			_cardBg.SetActive(false);
			_imgCard.SetActive(true);
			_aniFadeBg.FadeTo(1f, 0f,
				iTween.LoopType.none, iTween.EaseType.linear,
				string.Empty, null, 0f, 2);
			_animationPanCard.Play("eff_gacha_card_blank");
			_imgCard.gameObject.transform.localScale = Vector3.one;
			break;
		case 2:
			break;
		default:
			break;
		}
	}

	// 이펙트 나타나기 ---- pet gatcha
	public void runAniPet(int step)
	{
		// Pet opening: step 1 fades the background in, step 2 hides the egg halves, shows the pet
		// with its effect animations and fades back out, step 3 stops the top egg animator and
		// sets _finishAni so the next tap moves on.
		switch (step)
		{
		case 1:
			_aniFadeBg.FadeTo(0.5f, 1f,
				iTween.LoopType.none, iTween.EaseType.linear,
				"runAniPet", gameObject, 0f, 2);
			break;
		case 2:
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_appear);
			_imgPetTop.SetActive(false);
			_imgPetBottom.SetActive(false);
			_imgPet.SetActive(true);
			_imgPetEff.SetActive(true);
			_aniPetEff.Play();
			_aniPet.Play();

			_aniFadeBg.FadeTo(0.5f, 0f,
				iTween.LoopType.none, iTween.EaseType.linear,
				"runAniPet", gameObject, 0f, 3);
			break;
		case 3:
			_animPetTop.enabled = false;
			_finishAni = true;
			break;
		default:
			break;
		}
	}

	#region EventSystems interface methods

	public void OnPointerDown(PointerEventData data)
	{
		dLog.Debug("GachaView OnPointerDown");
		switch(_gachaStep)
		{
		case GACHA_STEP.CARD_STEP1:
			{
				_aniArrow.gameObject.SetActive(false);

				// Records where card and pointer start, in parent space, so OnDrag can move the
				// card by the pointer's offset.
				originalCardLocalPosition = cardRectTransform.localPosition;
				RectTransformUtility.ScreenPointToLocalPointInRectangle (parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);
			}
			break;

		case GACHA_STEP.PET_STEP:
			{
				if (_enableTouch == false)
				{
					return;
				}

				_touchTime = new dTimer(0.5f, false, delegate(int repeatCount, dTimer runTimer) {
					runTimer.Stop();
					_enableTouch = true;
				});

				StartCoroutine(_touchTime.Start());

				// After the egg has been opened and the pet fully shown, a tap moves to the next
				// pet; the check below then returns, so that tap plays no click sound.
				if(_finishAni)
				{
					if (_petTouch > 2)
					{
						_finishAni = false;
						runPetGatcha();
					}
				}

				if (_petTouch > 2)
				{
					return;
				}

				switch (_petTouch)
				{
				case 0:
					PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_click_1);
					break;
				case 1:
					PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_click_2);
					break;
				case 2:
					PRUISound.Instance.playEffect(PRUISound.Effect.Eft_Gacha_pet_click_3);
					break;
				}

				// The third tap stops both egg animators and starts the opening; earlier taps
				// trigger the touch animation.
				if (_petTouch == 2)
				{
					_animPetTop.SetBool("egg_stop", true);
					_animPetBottom.SetBool("egg_stop", true);
					runAniPet(1);
				}
				else
				{
					_animPetTop.SetBool("egg_touch", true);
					_animPetBottom.SetBool("egg_touch", true);
				}

				_petTouch += 1;
			}
			break;
		}
		// Card reveal taps are handled after the switch, which has no CARD_STEP2 case.
		if (_gachaStep == GACHA_STEP.CARD_STEP2)
		{
			if (_enableTouch == false)
			{
				return;
			}

			_enableTouch = false;
			_touchTime = new dTimer(0.5f, false, delegate(int repeatCount, dTimer runTimer) {
				runTimer.Stop();
				_enableTouch = true;
			});
			
			StartCoroutine(_touchTime.Start());

			dLog.Debug("CardGachaStep : " + _cardGachaStep);
			// A tap during the intro (-1) stops the fade, clears the background and jumps to the
			// reveal; while the card rises or spins (0 or 1) it stops spin and sound, snaps the
			// panel to y -100 and jumps to step 2; at 4 it shows the next card; at 11 it waits for
			// the clip to finish. Steps 2 and 3 ignore taps.
			switch (_cardGachaStep)
			{
			case -1:
				PRUISound.Instance.StopEffect();
				iTween.Stop(_aniFadeBg.gameObject);
				Color color = _imgBg.GetComponent<Image>().color;
				_imgBg.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.0f);

				setCardInit2();
				break;
			case 0:
			case 1:
				if(_soundTime != null)
				{
					_soundTime.Stop();
					_soundTime = null;
				}
				PRUISound.Instance.StopEffect();
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_gacha_card_3);
				
				iTween.Stop(_aniCardPan.gameObject);
				_aniCardPan.transform.localRotation = Quaternion.identity;
				
				_imgLine.SetActive(false);
				color = _maskObj.GetComponent<Image>().color;
				_maskObj.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.0f);
				_maskObj.GetComponent<Mask>().enabled = false;
				
				_panCard.transform.localPosition = new Vector3(0f, -100f, 0f);

				runAniGacha_2(2);
				break;
			case 4:
				_finishAni = false;
				runCardGatcha();
				break;
			case 11:
				if (_finishAni)
				{
					_finishAni = false;
					runCardGatcha();
				}
				break;
			}
		}
	}

	// 카드 드래그
	public void OnDrag(PointerEventData data)
	{
    	switch (_gachaStep)
		{
		case GACHA_STEP.CARD_STEP1:
			{
				// 스케일을 1.2배로...!!! 그림자 키우기.
				#region 카드 그림자 사이즈 가져오기

				if(cardRectTransform == null || parentRectTransform == null)
				{
					return;
				}
				
				Vector2 localPointerPosition;
				
				if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
					parentRectTransform, data.position, data.pressEventCamera, out localPointerPosition))
				{
					// The card follows the pointer's offset from the press; the shadow offset
					// comes from the scale Update last set: x = 260 - (1.2 - s) * 1185, y = 190 -
					// (1.2 - s) * 869. At s 1.2 the shadow sits 260 right and 190 below; at 0.85
					// about 155 left and 114 above.
					Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
					cardRectTransform.localPosition = originalCardLocalPosition + offsetToOriginal;

					float x = 260f;
					float y = 190f;

					x = 260f - (1.2f - cardRectTransform.localScale.x) * 7.5f * 100 * 1.58f ;
					y = 190f - (1.2f - cardRectTransform.localScale.y) * 5.5f * 100 * 1.58f ; 

					shadowRectTransform.localPosition = new Vector2(
						cardRectTransform.localPosition.x + x,
						cardRectTransform.localPosition.y - y);
				}
				#endregion
			}
			break;
		}
    }
    
    public void OnPointerUp(PointerEventData eventData)
	{
        switch (_gachaStep)
		{
		case GACHA_STEP.CARD_STEP1:
			{
				// Releasing above y -160 commits the card: the stage becomes CARD_STEP2 and card
				// and shadow tween to (2, 306) at scale 0.85 over 0.5 s, with runAniGacha_1 step 1
				// named as the completion callback of both moves. A lower release leaves the card
				// where it was dropped, ready to drag again.
				if(cardRectTransform.localPosition.y > -160f)
				{
					// Switching here means a tap during the intro falls into the -1 case of
					// OnPointerDown.
					_gachaStep = GACHA_STEP.CARD_STEP2;
						
					Hashtable table = new Hashtable();
					table.Add("islocal", true);
					
					table.Add("x", 2);
					table.Add("y", 306);
					table.Add("time", 0.5f);
					table.Add("oncomplete", "runAniGacha_1");
					table.Add("oncompleteparams", 1);
					
					table.Add("oncompletetarget", gameObject);
					table.Add("EaseType", iTween.EaseType.easeInCirc);
					
					Hashtable table2 = new Hashtable();
					
					table2.Add("islocal", true);
					table2.Add("scale", new Vector3(0.85f, 0.85f, 0.85f));
					table2.Add("time", 0.5f);
					table2.Add("EaseType", iTween.EaseType.easeInCirc);
					
					iTween.MoveTo(_card, table);
					iTween.ScaleTo(_card, table2);
					
					iTween.MoveTo(_shadow, table);
					iTween.ScaleTo(_shadow, table2);
				}
			}
			break;
		}
    }

	#endregion
}
