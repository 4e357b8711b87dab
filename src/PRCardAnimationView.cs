/*
 * Plays a full-screen card animation popup for one card action: a close-up of a card, decorating
 * it, evolving it, or equipping a pet. When it ends it closes itself and, depending on the action,
 * opens a result view or a dialog. setInfo or setEvolveInfo picks the layout and starts the
 * sequence. Later steps are chained by callbacks: dAnimation tweens name a method on this object
 * ("runAniDeco", "runAniEquip", "runAniEvolve") with an integer step, AniCallBack delegates switch
 * on the index an animation reports, and dTimer coroutines add delays. Once _isFinish is set, a
 * tap runs onClick, which restores the popup background images, removes the popup and routes by
 * _type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;

public class PRCardAnimationView : dLayout, IPointerDownHandler
{
	// detail
	[Header("Detail")]
	public GameObject _layoutDetail;
	
	// deco
	[Header("Deco")]
	public GameObject _layoutDeco;
	/// <summary>
	/// Faded in while the deco card spins and faded out at deco step 2, whose completion calls
	/// runAniDeco(3).
	/// </summary>
	public dAnimation _effFade;
	/// <summary>
	/// White overlay faded up to full and back to zero, so the view switch at the end of the deco
	/// and equip sequences happens while it covers the screen.
	/// </summary>
	public dAnimation _effWhite;

	// evolove
	[Header("Evolve")]
	public GameObject _evolveLayout;
	public GameObject _evolvePanCard;
	public GameObject _evolveCardBg;
	public GameObject _evolveCard1;
	public GameObject _evolveCard2;
	public Animation _animationEvolveCard;
	public dAnimation _aniEvolveCardPan;
	public dAnimation _aniEvolveCardBg;
	public GameObject _effEvolve1;
	public GameObject _effEvolve2;
	public GameObject _imgEvolveText;
	public Animation _aniEvolveText;
	public Sprite _spriteBigHit;

	// equip
	[Header("Equip")]
	public GameObject _equipLayout;
	public Animation _animationEquipPet;
	public Animation _animationEquipTxt;
	public Animation _animationEquipBg;
	public Animation _animationEquipCircle;
	public dAnimation _aniEquipPet;
	public dAnimation _aniEquipTxt;
	public dAnimation _aniEquipBg;
	public dAnimation _aniEquipBg2;
	public dAnimation _aniEquipCircle;
	public GameObject _imgCircle;
	public GameObject _effEquip;
	public GameObject _layoutPet;

	/// <summary>
	/// setInfo has branches for DETAL, DECO and EQUIP. EVOLVED is set only by setEvolveInfo, and
	/// PET has no branch in this class.
	/// </summary>
	public enum CARD_ACTION
	{
		DETAL,
		DECO,
		EVOLVED,
		EQUIP,
		PET
	}
	/// <summary>
	/// Read by onClick to choose the follow-up, and passed to the result view at deco step 5.
	/// </summary>
	CARD_ACTION _type;
	/// <summary>
	/// _card and _pet are both filled from one generic target with 'as' casts, so after setInfo at
	/// most one of them is non-null.
	/// </summary>
	PRCard _card;
	PRPet _pet;
	/// <summary>
	/// Read at indices 0 to 11 during deco step 3, so it needs at least 12 entries before that step
	/// runs.
	/// </summary>
	public PR.Stone[] Stones {get;set;}
	public PRCardListLayout PRCardListLayout {get;set;}
	public PRCardResultView PRCardResultView {get;set;}
	JObject _changeCardInfo;
	/// <summary>
	/// Lets only the first runAniDeco(4) start the white fade; later step-4 calls do nothing.
	/// </summary>
	bool _effWhiteEnd;
	/// <summary>
	/// Gates OnPointerDown. DETAL and DECO set it at setup, evolve sets it from callback index 4 or
	/// 14, and the equip path never sets it.
	/// </summary>
	bool _isFinish;
	/// <summary>
	/// Found under _layoutDeco during DECO setup. Spun in deco step 1 and hidden in step 5.
	/// </summary>
	GameObject _panCard;
	private static dTimer.CallBackFunc ss;

	/// <summary>
	/// Stops iTween tweens still running on this object before the references are cleared.
	/// </summary>
	private void OnDestroy(){
		iTween.Stop(gameObject);
		_layoutDetail= null;
		_layoutDeco= null;
		_effFade= null;
		_effWhite= null;
		_evolveLayout= null;
		_evolvePanCard= null;
		_evolveCardBg= null;
		_evolveCard1= null;
		_evolveCard2= null;
		_animationEvolveCard= null;
		_aniEvolveCardPan= null;
		_aniEvolveCardBg= null;
		_effEvolve1= null;
		_effEvolve2= null;
		_imgEvolveText= null;
		_aniEvolveText= null;
		_spriteBigHit= null;
		_equipLayout= null;
		_animationEquipPet= null;
		_animationEquipTxt= null;
		_animationEquipBg= null;
		_animationEquipCircle= null;
		_aniEquipPet= null;
		_aniEquipTxt= null;
		_aniEquipBg= null;
		_aniEquipBg2= null;
		_aniEquipCircle= null;
		_imgCircle= null;
		_effEquip= null;
		_layoutPet= null;
		_card= null;
		_pet= null;
		_changeCardInfo= null;
		_panCard= null;
		PRCardListLayout = null;
		PRCardResultView = null;
	}

	#region interface
	public void setInfo<T>(CARD_ACTION type, T target)
	{
		// Same as the three-argument overload with no change info, which reaches the result view
		// as null.
		setInfo(type, target, null);
	}

	public void setInfo<T>(CARD_ACTION type, T target, JObject changeCardInfo)
	{
		_type = type;
		_card = (target as PRCard);
		_pet = (target as PRPet);
		_changeCardInfo = changeCardInfo;

		GameObject obj = null;
		switch(type)
		{
		// Tapping is allowed at once. The card image is scaled to 1 over 0.5 s with easeOutBack by
		// a dAnimation added here.
		case CARD_ACTION.DETAL:
			_isFinish = true;
			_layoutDetail.SetActive(true);
			obj = _card.GetImage(false);
			obj.transform.SetParent(_layoutDetail.transform, false);
			// run scale
			dAnimation ani_detail = _layoutDetail.AddComponent<dAnimation>();
			ani_detail.ScaleTo (0.5f, new Vector3(1.0f, 1.0f, 1.0f), iTween.LoopType.none, iTween.EaseType.easeOutBack, string.Empty, null, 0.0f);
		break;
		// Expects the child path Pan_Card/Card under _layoutDeco. runAniDeco(1) starts the chain
		// that ends at step 6. Because _isFinish is already true, a tap mid-animation jumps
		// straight to the result view through onClick.
		case CARD_ACTION.DECO:
			_isFinish = true;
			_layoutDeco.SetActive(true);
			_panCard = _layoutDeco.transform.FindChild("Pan_Card").gameObject;
			GameObject parent = _panCard.transform.FindChild("Card").gameObject;
			obj = _card.GetImage(false);
			obj.transform.SetParent(parent.transform, false);
			// run deco
			runAniDeco(1);
		break;			
		case CARD_ACTION.EQUIP:
			// Closing on this path comes only from runAniEquip step 3, not from a tap.
			_equipLayout.SetActive(true);
			if(_pet != null)
			{
				GameObject im_pet = _pet.GetThumbnail();
				im_pet.transform.SetParent(_layoutPet.transform, false);
			}
				
			// Hides the popup's own background and its viewBg image. They come back after 0.5 s,
			// are set again at 0.8 s, and then setEquip starts.
			PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = false;
			PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = false;
			dTimer timerEquipClose = new dTimer(0.5f, false, delegate(int repeatCount, dTimer runTitmer) {
				PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = true;
				PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
			});			
			StartCoroutine(timerEquipClose.Start());
				
			dTimer timerEquip = new dTimer(0.8f, false, delegate(int repeatCount, dTimer runTitmer) {
				PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = true;
				PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
				setEquip(_pet);
			});			
			StartCoroutine(timerEquip.Start());
		break; 
		}
	}

	/// <summary>
	/// Shows preCard in _evolveCard1 and curCard in _evolveCard2, both at 0.8 scale. isBigHit picks
	/// the clip, the sound and the text sprite. The rest of the sequence runs from
	/// _aniEvolveCardPan's callback, using indices 1 to 5 or 11 to 15.
	/// </summary>
	public void setEvolveInfo(PRCard preCard, PRCard curCard, bool isBigHit)
	{
		_type = CARD_ACTION.EVOLVED;
		_card = curCard;
		_evolveLayout.SetActive(true);

		GameObject obj = preCard.GetImage(false);
		obj.transform.SetParent(_evolveCard1.transform, false);
		obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f); // 이미지 사이즈 정책때문에 강제 조정..

		obj = curCard.GetImage(false);
		obj.transform.SetParent(_evolveCard2.transform, false);
		obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f); // 이미지 사이즈 정책때문에 강제 조정..

		// Main music stays off until onClick's EVOLVED branch restarts it.
		PRUISound.Instance.stopMainMusic();

		if(isBigHit)
		{
			Image evolveText = _imgEvolveText.GetComponent<Image>();
			evolveText.sprite = _spriteBigHit;
			evolveText.SetNativeSize();

			_animationEvolveCard.Play("ani_evolve_bighit");
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_evlove_2);
		}
		else
		{
			_animationEvolveCard.Play("ani_evolve");
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_evlove_1);
		}

		_aniEvolveCardPan.AniCallBack = delegate(int type)
		{
			dLog.Debug("dAni callback");
			dTimer timerRunDeco = null;
			switch(type)
			{
			case 1 :
				// Fades the background in over 0.2 s. On completion runAniEvolve(1) hides the old
				// card and shows the new one.
				_aniEvolveCardBg.FadeTo(0.2f, 1.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEvolve", gameObject, 0.0f, 1);
			break;
			case 2 :
				_aniEvolveCardBg.FadeTo(0.02f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, string.Empty, null, 0.0f, 3);
			break;
			case 3 :
				_effEvolve1.SetActive(true);
				// The effect object hides itself after 1 s, so it can be shown again by a later
				// index.
				timerRunDeco = new dTimer(1f, false, delegate(int repeatCount, dTimer runTitmer) {
					_effEvolve1.SetActive(false);	
				});			
				StartCoroutine(timerRunDeco.Start());
			break;
			case 4 :
				// From here a tap closes the popup and opens the evolve dialog.
				_isFinish = true;
			break;				
			case 5 :
				_imgEvolveText.SetActive(true);
				_aniEvolveText.Play();
			break;
			case 11 :
				_aniEvolveCardBg.FadeTo(0.2f, 1.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEvolve", gameObject, 0.0f, 11);
			break;
			case 12 :
				_aniEvolveCardBg.FadeTo(0.2f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEvolve", gameObject, 0.0f, 11);
				_effEvolve1.SetActive(true);
				_effEvolve2.SetActive(true);
				timerRunDeco = new dTimer(1f, false, delegate(int repeatCount, dTimer runTitmer) {
					_effEvolve1.SetActive(false);		
					_effEvolve2.SetActive(false);		

				});			
				StartCoroutine(timerRunDeco.Start());	
			break;
			case 13 :
				_effEvolve1.SetActive(true);
				_effEvolve2.SetActive(true);
				timerRunDeco = new dTimer(1f, false, delegate(int repeatCount, dTimer runTitmer) {
					_effEvolve1.SetActive(false);		
					_effEvolve2.SetActive(false);		
				});			
				StartCoroutine(timerRunDeco.Start());			
			break;
			case 14 :
				_isFinish = true;
			break;					
			case 15 :
				_imgEvolveText.SetActive(true);
				_aniEvolveText.Play();
				break;
			}
		};	
	}

	/// <summary>
	/// Sets up the equip chain. The pet scales in, and after 0.3 s the text plays with a sound.
	/// Text index 1 plays the colour background and a 1 s effect, then fades the text. The
	/// background callback fades out and calls runAniEquip(1). The circle callback fades the white
	/// in and calls runAniEquip(2).
	/// </summary>
	public void setEquip(PRPet pet)
	{	
		//장착완료 문구 등장
		_animationEquipPet.gameObject.SetActive(true);
		_animationEquipPet.Play("ani_scale");
		dTimer timer = new dTimer(0.3f, false, delegate(int repeatCount, dTimer runTitmer) {
			_animationEquipTxt.Play();
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_pet_equip);
		});			
		StartCoroutine(timer.Start());
			
		//펫 등장 이벤트	
		_aniEquipPet.AniCallBack = delegate(int index)
		{
			// Index 11 shows the circle image; index 12 plays its animation, whose callback starts
			// the white fade.
			switch(index) {
			case 11 : 
				_imgCircle.SetActive(true);
			break;
			case 12 :
				_animationEquipCircle.Play();
			break;
			}
		};
	
		_aniEquipTxt.AniCallBack = delegate(int index)
		{
			if(index == 1)
			{
				//펫카드 계열색 문구 배경 출력 및 카드 이펙트
				_animationEquipBg.Play();
				_effEquip.SetActive(true);
				//펫 등장 이펙트
				timer = new dTimer(1.0f, false, delegate(int repeatCount, dTimer runTitmer) {
					_effEquip.SetActive(false);
					_aniEquipTxt.FadeTo(0.3f, 0.0f, iTween.EaseType.linear, string.Empty, null, 0.0f);

				});
				StartCoroutine(timer.Start());				
			}
		};
			
		//계열색 배경 퇴장
		_aniEquipBg.AniCallBack = delegate(int index)
		{
			// Runs for any index the background reports.
			_aniEquipBg.FadeTo(0.3f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0.0f, 1);
		};
		
		//하얀빛 퇴장
		_aniEquipCircle.AniCallBack = delegate(int index)
		{
			_effWhite.gameObject.SetActive(true);
			_effWhite.FadeTo(1f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0.0f, 2);
		};
	}	

	/// <summary>
	/// Runs the later steps of the equip sequence, called by tween completions set up in setEquip.
	/// </summary>
	public void runAniEquip(int step)
	{
		switch(step)
		{
		case 1 :
			// Step 1 fades the second background in over 0.2 s and plays the pet's ani_scale2
			// clip.
			_aniEquipBg2.FadeTo(0.2f, 1.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", null, 0.0f, 0);
			_animationEquipPet.Play("ani_scale2");
			
			break;
		case 2 :
			_imgCircle.SetActive(false);
			// Step 2 runs under full white: the popup backgrounds are hidden, the result view gets
			// the pet's equipped card, and the white fades out toward step 3. PRCardResultView and
			// _pet must both be set by now.
			PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = false;
			PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = false;
			_effWhite.FadeTo(1f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0.0f, 3);
			PRCardResultView.setEquipPet(_pet.EquippedCard); // 펫 장착 후 카드 장착하면 펫 스킬 상승 할 수 있도록 수정함. 
			break;
		case 3 :
			PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = true;
			PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
			// Step 3 closes this popup and hands control to the result view's own runAniEquip(1).
			PRUI.Instance.removePopup(gameObject);
			PRCardResultView.runAniEquip(1);
			break;		
		}
	}
	
	/// <summary>
	/// Decorate sequence: 1 spins the card, 2 fades _effFade, 3 spawns the stone animations, 4
	/// fades the white in, 5 swaps in the result view under the white, 6 closes this popup.
	/// </summary>
	public void runAniDeco(int step)
	{
		switch(step)
		{
		case 1 :
			// play deco sound
			PRUISound.Instance.PlayDecoMusic();
			PRUISound.Instance.playEffect(PRUISound.Effect.Eft_deco_rotateCard);
			// play deco sound effect
			dTimer timerRotateCard = new dTimer(0.4f, true, delegate(int repeatCount, dTimer runTimer) {
				if(repeatCount > 2)
				{
					runTimer.Stop();
				}
				else
				{
					PRUISound.Instance.playEffect(PRUISound.Effect.Eft_deco_rotateCard);
				}
			});			
			StartCoroutine(timerRotateCard.Start());
			// run deco
			dAnimation anim = _panCard.GetComponent<dAnimation>();
			// Two full turns (720 degrees) about Y in 1 s, ending in runAniDeco(2). The scale and
			// move tweens run alongside it without callbacks.
			anim.RotateTo(1f, new Vector3(0.0f, 720.0f,0.0f), iTween.LoopType.none, iTween.EaseType.linear, "runAniDeco", gameObject, 0.0f, 2);
			anim.ScaleTo (1.0f, new Vector3(1.0f, 1.0f, 1.0f), iTween.LoopType.none, iTween.EaseType.linear, string.Empty, null, 0.0f);
			anim.MoveTo(1f, new Vector3(0.0f,0f,0f), iTween.EaseType.linear, string.Empty, null, 0.0f);
			_effFade.FadeTo(0.5f, 1.0f, iTween.EaseType.linear, string.Empty, null, 0.0f);
		break;
		case 2 :
			_effFade.FadeTo(0.2f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniDeco", gameObject, 0.0f, 3);
		break;
		case 3 :
			// run stone anim 
			for(int i = 0; i < 12; ++i)
			{
				GameObject aniObj = getGameObject("PRStoneAniImage");
				aniObj.transform.SetParent( gameObject.transform, false );
				PRStoneAniImage aniTarget = aniObj.GetComponent<PRStoneAniImage>();
				switch(i)
				{
				case 0 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-269, 439);
					aniTarget.setInfo(this, Stones[i], new Vector2(140, 140));
					aniTarget.Delay = 0.0f;
					aniTarget.runAniStone(1);
				break;
				case 1 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-21f, 484f);
					aniTarget.setInfo(this, Stones[i], new Vector2(116, 116));
					aniTarget.Delay = 0.1f;
					aniTarget.runAniStone(1);
				break;
				case 2 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(217, 442);
					aniTarget.setInfo(this, Stones[i], new Vector2(81, 81));
					aniTarget.Delay =  0.0f;
					aniTarget.runAniStone(1);
				break;
				case 3 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(289, 76);
					aniTarget.setInfo(this, Stones[i], new Vector2(133, 133));
					aniTarget.Delay =  0.0f;
					aniTarget.runAniStone(1);
				break;
				case 4 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-286, 204);
					aniTarget.setInfo(this, Stones[i], new Vector2(87, 87));
					aniTarget.Delay = 0.2f;
					aniTarget.runAniStone(1);
				break;
				case 5 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-277, 51);
					aniTarget.setInfo(this, Stones[i], new Vector2(99, 99));
					aniTarget.Delay = 0.3f;
					aniTarget.runAniStone(1);
				break;
				case 6 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-277, -173);
					aniTarget.setInfo(this, Stones[i], new Vector2(116, 116));
					aniTarget.Delay =0.1f;
					aniTarget.runAniStone(1);
				break;
				case 7 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(158, -457);
					aniTarget.setInfo(this, Stones[i], new Vector2(140, 140));
					aniTarget.Delay = 0.0f;
					aniTarget.runAniStone(1);
				break;
				case 8 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(298, -215);
					aniTarget.setInfo(this, Stones[i], new Vector2(99, 99));
					aniTarget.Delay = 0.3f;
					aniTarget.runAniStone(1);
				break;
				case 9 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(308, 260);
					aniTarget.setInfo(this, Stones[i], new Vector2(99, 99));
					aniTarget.Delay = 0.3f;
					aniTarget.runAniStone(1);
				break;
				case 10 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-242, -443);
					aniTarget.setInfo(this, Stones[i], new Vector2(99, 99));
					aniTarget.Delay = 0.3f;
					aniTarget.runAniStone(1);
				break;
				case 11 :
					(aniObj.transform as RectTransform).anchoredPosition = new Vector2(-52, -411);
					aniTarget.setInfo(this, Stones[i], new Vector2(87, 87));
					aniTarget.Delay = 0.2f;
					aniTarget.runAniStone(1);
				break;
				}
			}
		break;
		case 4 :
			// The flash fades white to full over 1 s and then calls step 5.
			if(_effWhiteEnd == false)
			{
				// play deco soud effect
				PRUISound.Instance.playEffect(PRUISound.Effect.Eft_deco_3);
				_effWhite.gameObject.SetActive(true);
				_effWhite.FadeTo(1f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniDeco", gameObject, 0.0f, 5);
				_effWhiteEnd = true;
			}
		break;
		case 5 :
			// Step 5 replaces the current view with a CARD_RESULT view filled with _type, _card
			// and _changeCardInfo. The white then fades out over 1 s to step 6.
			_panCard.SetActive(false);
			PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = false;
			PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = false;
			PRUI.Instance.removeView();
			GameObject view = PRUI.Instance.AddView(PRUI.UI_TYPE.CARD_RESULT);
			view.GetComponent<PRCardResultView>().setInfo(_type, _card, _changeCardInfo);
			_effWhite.FadeTo(1f, 0.0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniDeco", gameObject, 0.0f, 6);
		break;
		case 6 :
			// Step 6 removes this popup and restores the popup background images hidden in step 5.
			PRUI.Instance.removePopup(gameObject);
			PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = true;
			PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
		break;
		}
	}
	
	public void runAniEvolve(int step)
	{
		switch(step)
		{
		case 1 :
			_evolveCard1.SetActive(false);
			_evolveCard2.SetActive(true);		
		break;
		case 2 :
		break;
		case 11 :
			_evolveCard1.SetActive(false);	
			_evolveCard2.SetActive(true);	
		break;
		case 12 :
			break;
		}
	}
	
	public void onClick()
	{
		// The background images are restored first, because the deco and equip paths may have
		// hidden them.
		PRUI.Instance.Popup.gameObject.GetComponent<Image>().enabled = true;
		PRUI.Instance.Popup.gameObject.transform.FindChild("viewBg").GetComponent<Image>().enabled = true;
		PRUI.Instance.removePopup(gameObject);
		switch(_type)
		{
		// DETAL and EQUIP need nothing beyond closing the popup.
		case CARD_ACTION.DETAL :
			// do nothing
			break;
		// Opens the same result view as deco step 5, for a tap that arrives before the animation
		// finishes.
		case CARD_ACTION.DECO :
			PRUI.Instance.removeView();
			GameObject view = PRUI.Instance.AddView(PRUI.UI_TYPE.CARD_RESULT);
			view.GetComponent<PRCardResultView>().setInfo(_type, _card, _changeCardInfo);
			break;
		case CARD_ACTION.EQUIP :
			break;
		// Needs PRCardListLayout to be set. Opens the CARD_EVOLVE dialog for the new card and
		// restarts the music stopped in setEvolveInfo.
		case CARD_ACTION.EVOLVED :
			PRCardListLayout.resetEvolve();
			PRCardDialog dlg = PRUI.Instance.AddDialog("PRCardDialog").GetComponent<PRCardDialog>();
			dlg.setType<PRCard>(PRCardDialog.INFO_TYPE.CARD_EVOLVE, _card );
			PRUISound.Instance.playMainMusic();
			break;
		}
	}
	
	public void OnPointerDown (PointerEventData eventData)
	{
		dLog.Debug("OnPointerDown");
		// Taps before the animation allows it are ignored.
		if (_isFinish)
		{
			onClick();
		}
	}
	#endregion
}
