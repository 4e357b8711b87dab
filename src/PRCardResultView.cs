/*
 * Shows the result screen after a card is decorated, a card is equipped to a pet, or a pet is
 * decorated, and runs its step-by-step animations. One of the setInfo overloads must run first.
 * Each forwards to the five-argument version, which stores the action type, card and pet, parents
 * an info panel under the target panel and prepares arrows, effects and status images for that
 * action. Animation runs as chains of tweens whose completion calls runAniCardDeco, runAniEquip or
 * runAniPetDeco again with the next step number, so the arrow fades keep looping. The first pass
 * through the last step of a chain pops in the status images held in _arrStat, and the third
 * image's callback flashes a highlight and turns touch input back on. Taps during a card
 * decoration skip ahead according to _decoStep, and onClicked handles the equip, decorate-again
 * and close buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;

public class PRCardResultView : dLayout, IPointerDownHandler
{
	/// <summary>
	/// Only the card decoration result restarts the main music when this view is destroyed.
	/// </summary>
	void OnDestroy ()
	{

		Debug.Log ("OnDestroy  PRCardResultView");
		if (_type == PRCardAnimationView.CARD_ACTION.DECO) {
			PRUISound.Instance.playMainMusic ();

		}
	}

	[Space (5)]
	public GameObject _panTarget;
	public GameObject _panStat;
	public GameObject _panSub;
	public GameObject _panEffect;
	public GameObject _panArrow;

	public Image _imgCritical;
	public GameObject _effStat;
	public GameObject _effStat2;

	[Space (5)]
	public dNumber _coin;

	public Sprite _imgPetTitle;
	public Button _btnNext1;
	public Button _btnNext2;

	[Header ("Sprite")]
	[Space (5)]
	public Sprite _imgEffDeco1;
	public Sprite _imgEffDeco2;

	dAnimation _aniEffect1;
	dAnimation _aniEffect2;

	dAnimation _aniPanStat;
	dAnimation _aniarrow1;
	dAnimation _aniarrow2;
	dAnimation _aniarrow3;

	/// <summary>
	/// Arrow colour read from the first arrow in setInfo for DECO and PET; onClicked(1) writes it
	/// back to all three arrows before the pet decoration replays.
	/// </summary>
	Color _colorDefault;
	/// <summary>
	/// Local position of the stat panel, saved before DECO parks it at y -800 so that step 5 can
	/// slide it back.
	/// </summary>
	Vector2 _panStatPos;

	GameObject _panCur;

	public GameObject _cellObj;

	PRCard _card;
	PRPet _pet;
	/// <summary>
	/// Set in DECO only when the deck's copy of the card has a higher level than the passed card.
	/// It decides whether the chain goes on to the stat panel (step 5) or ends at step 10.
	/// </summary>
	bool _visibleStat = false;

	/// <summary>
	/// Status images that start at scale zero and pop in when a chain's last step first runs; the
	/// third one carries the callback that ends the reveal.
	/// </summary>
	List<PRStatImage> _arrStat;

	PRCardAnimationView.CARD_ACTION _type;

	/// <summary>
	/// Card-decoration step that OnPointerDown uses to choose what a tap skips. 12 means a tap
	/// closes the view, and 13 means it has already closed.
	/// </summary>
	int _decoStep = 0;
	/// <summary>
	/// False until the first pass through a chain's final step, so status images and buttons are
	/// revealed once and later passes only loop the arrows.
	/// </summary>
	bool _finishAniStep = false;

	/// <summary>
	/// Lets endAnimation re-enable touch and advance the tutorial only once. onClicked(1) resets it
	/// during the tutorial.
	/// </summary>
	private bool once_action = true;

	/// <summary>
	/// The shorter overloads forward to the five-argument version, passing null for the missing
	/// card, pet or previous pet.
	/// </summary>
	public void setInfo (PRCardAnimationView.CARD_ACTION type, PRCard card, JObject resultInfo)
	{
		setInfo (type, card, null, resultInfo);
	}

	public void setInfo (PRCardAnimationView.CARD_ACTION type, PRPet pet, JObject resultInfo)
	{
		setInfo (type, null, pet, resultInfo);
	}

	public void setInfo (PRCardAnimationView.CARD_ACTION type, PRCard card, PRPet pet, JObject resultInfo)
	{
		setInfo (type, card, null, pet, resultInfo);
	}

	public void setInfo (PRCardAnimationView.CARD_ACTION type, PRCard card, PRPet prePet, PRPet pet, JObject resultInfo)
	{
		_type = type;
		_card = card;
		_pet = pet;

		// Every branch below dereferences this info panel and parents it under _panTarget.
		_cellObj = getGameObject ("PRCardPetInfoView");

		_arrStat = new List<PRStatImage> ();

		switch (type) {
		case PRCardAnimationView.CARD_ACTION.DECO:

			_panEffect.SetActive (true);

			_aniarrow1 = _panStat.transform.FindChild ("Img_Arrow1").GetComponent<dAnimation> ();
			_aniarrow2 = _panStat.transform.FindChild ("Img_Arrow2").GetComponent<dAnimation> ();
			_aniarrow3 = _panStat.transform.FindChild ("Img_Arrow3").GetComponent<dAnimation> ();

			_colorDefault = _aniarrow1.GetComponent<Image> ().color;

			_panCur = _panStat.transform.FindChild ("Pan_Cur").gameObject;

			_aniEffect1 = _panEffect.transform.FindChild ("Img_Effect1").GetComponent<dAnimation> ();
			_aniEffect2 = _panEffect.transform.FindChild ("Img_Effect2").GetComponent<dAnimation> ();

			_aniPanStat = _panStat.GetComponent<dAnimation> ();

			// Save the panel's position, then move it 800 units down so step 5 can slide it in.
			_panStatPos = _aniPanStat.gameObject.transform.localPosition;

			_panStat.transform.localPosition = new Vector3 (0f, -800f);

			_cellObj.name = "card info";
			_cellObj.transform.SetParent (_panTarget.transform, false);
			_cellObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-19, 82f);
			_cellObj.GetComponent<PRCardPetInfoView> ().setInfo<PRCard> (PRCardDialog.INFO_TYPE.CARD_RESULT, card);

			// Compares the passed card with the deck's copy that has the same UserID; only a
			// higher deck level fills the stat panel and shows it later.
			if (PRDeck.Instance.GetMyCard (_card.UserID).Level > _card.Level) {
				_visibleStat = true;
				setStatCardResult (card);
			}

			// perfect_deco must be present in resultInfo; it picks one of the two effect sprites,
			// and SetNativeSize then resizes the image to that sprite.
			if (resultInfo ["perfect_deco"].ToObject<bool> ()) {
				_imgCritical.sprite = _imgEffDeco1;
			} else {
				_imgCritical.sprite = _imgEffDeco2;
			}
			_imgCritical.SetNativeSize ();

			runAniCardDeco (1);

			break;

		case PRCardAnimationView.CARD_ACTION.EQUIP:
			// Touch stays off until the third status image's callback or endAnimation turns it
			// back on.
			PRUI.Instance.SetUITouch (false);

			_panStat.SetActive (true);

			_panCur = _panStat.transform.FindChild ("Pan_Cur").gameObject;

			_aniarrow1 = _panStat.transform.FindChild ("Img_Arrow1").GetComponent<dAnimation> ();
			_aniarrow2 = _panStat.transform.FindChild ("Img_Arrow2").GetComponent<dAnimation> ();
			_aniarrow3 = _panStat.transform.FindChild ("Img_Arrow3").GetComponent<dAnimation> ();

			_cellObj.name = "card info";
			_cellObj.transform.SetParent (_panTarget.transform, false);
			_cellObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-19, 82f);
			_cellObj.GetComponent<PRCardPetInfoView> ().setEquipInfo (card, prePet);

			// setEquipResult also replaces _card with the deck's current copy of the card.
			setEquipResult (prePet, card);

			// Opens the equip animation popup on top and gives it a reference to this view.
			GameObject o = PRUI.Instance.AddPopup ("PRCardAnimationView");
			o.GetComponent<PRCardAnimationView> ().setInfo<PRPet> (PRCardAnimationView.CARD_ACTION.EQUIP, pet);
			o.GetComponent<PRCardAnimationView> ().PRCardResultView = this;
			break;

		case PRCardAnimationView.CARD_ACTION.PET:

			// PET takes its arrows from _panArrow and its after-panel from _panTarget, not from
			// _panStat as the other actions do.
			_panArrow.SetActive (true);

			_aniarrow1 = _panArrow.transform.FindChild ("Img_Arrow1").GetComponent<dAnimation> ();
			_aniarrow2 = _panArrow.transform.FindChild ("Img_Arrow2").GetComponent<dAnimation> ();
			_aniarrow3 = _panArrow.transform.FindChild ("Img_Arrow3").GetComponent<dAnimation> ();

			_colorDefault = _aniarrow1.GetComponent<Image> ().color;

			_panCur = _panTarget.transform.FindChild ("Pan_Cur").gameObject;

			_panTarget.transform.FindChild ("ImgTitle").GetComponent<Image> ().sprite = _imgPetTitle;

			_panSub.SetActive (true);

			// At max level the cost is hidden and the decorate button is disabled; otherwise the
			// coin display shows GetDecoCost.
			if (pet.Level != pet.GetMaxLevel ()) {
				_coin.initNumber (pet.GetDecoCost ());
			} else {
				_coin.gameObject.SetActive (false);
				_panSub.transform.FindChild ("BtnDeco").GetComponent<Button> ().interactable = false;
			}

			_cellObj.name = "pet info";
			_cellObj.transform.SetParent (_panTarget.transform, false);
			_cellObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 95f);
			_cellObj.GetComponent<PRCardPetInfoView> ().setInfo<PRPet> (PRCardDialog.INFO_TYPE.PET_RESULT, pet);

			// A pet that already has an equipped card gets a disabled equip button.
			if (pet.EquippedCard != null) {
				_panSub.transform.FindChild ("BtnEquip").GetComponent<Button> ().interactable = false;

			}

			// A TutorialStep other than -1 means the tutorial is running, so it is advanced.
			if (PRAccount.Instance.TutorialStep != -1) {
		
				PRTutorialScene.Instance.NextAnimation ();
			}

			break;
		}
	}

	/// <summary>
	/// Card-decoration chain. Steps 1, 3, 4 and 5 end with a tween whose completion calls this
	/// method with the next step. Steps 6 to 9 fade the three arrows in turn, and step 9 loops back
	/// to 6.
	/// </summary>
	public void runAniCardDeco (int step)
	{
		// Steps are stored only while the current value is below 10. Example: at 9, calling step
		// 11 stores 11, and the following call with 6 keeps 11.
		if (_decoStep < 10) {
			_decoStep = step;
		}

		switch (step) {
		case 1:
			_aniEffect1.ScaleTo (0.8f, new Vector3 (1f, 1f, 1f), iTween.LoopType.none, iTween.EaseType.easeOutBack, "runAniCardDeco", gameObject, 0, 2);
			PRUISound.Instance.playEffect (PRUISound.Effect.Eft_deco_bigHit);
			break;

		// Hands this object to the info view as Parent and starts its animation; this method does
		// not request step 3 itself.
		case 2:
			_cellObj.GetComponent<PRCardPetInfoView> ().Parent = gameObject;
			_cellObj.GetComponent<PRCardPetInfoView> ().runAniPrs ();
			break;

		case 3:
			_aniEffect2.ScaleTo (0.5f, new Vector3 (1f, 1f, 1f), iTween.LoopType.none, iTween.EaseType.easeOutBack, "runAniCardDeco", gameObject, 0, 4);
			PRUISound.Instance.playEffect (PRUISound.Effect.Eft_deco_bigHit);
			break;

		case 4:
			// Without stat changes the chain jumps from 4 to 10. Only the first effect's fade
			// carries a callback, so the next step runs once.
			int nextStep = 5;

			if (!_visibleStat) {
				nextStep = 10;
			}
			_aniEffect1.FadeTo (0.5f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", gameObject, 0, nextStep);
			_aniEffect2.FadeTo (0.5f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", null, 0);
			break;

		case 5:
			
			_panStat.SetActive (true);
			// Slides the panel from y -800 back to its saved y, with x set to 0.
			_aniPanStat.MoveTo (0.5f, new Vector3 (0f, _panStatPos.y, 0), iTween.EaseType.linear, "runAniCardDeco", gameObject, 0, 6);
			break;

		case 6:
			_aniarrow1.FadeTo (0.2f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", gameObject, 0, 7);
			break;

		case 7:

			_aniarrow1.FadeTo (0.2f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", null, 0);
			_aniarrow2.FadeTo (0.2f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", gameObject, 0, 8);
			break;

		case 8:

			_aniarrow2.FadeTo (0.2f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", null, 0);
			_aniarrow3.FadeTo (0.2f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniCardDeco", gameObject, 0, 9);
			break;

		case 9:

			// Every fade of the last arrow calls endAnimation, which acts only once.
			_aniarrow3.FadeTo (0.2f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "endAnimation", gameObject);
			_panCur.SetActive (true);

			// First pass: step 11 shows the second Next button, then each status image pops in 0.3
			// s after the previous one (0, 0.3, 0.6 s), each with its own 0.25 s sound timer.
			if (!_finishAniStep) {
				_finishAniStep = true;
				runAniCardDeco (11);

				int i = 0;

				foreach (PRStatImage o in _arrStat) {

					o.runAni (0.3f * i);
					i++;

					dTimer timer = new dTimer (0.25f, false, (int repeatCount, dTimer runTitmer) => {
						PRUISound.Instance.playEffect (PRUISound.Effect.Eft_new_stat);
					});

					StartCoroutine (timer.Start ());

					// i has already been incremented, so this is the third image. Its callback
					// shows the highlight, then after 1.8 s sets step 12 so a tap closes the view,
					// re-enables touch and restarts the arrows at 6. With fewer than three images
					// no callback is set.
					if (i == 3) {

						o._aniSubStat.AniCallBack = (int aniStep) => {

							_effStat.SetActive (true);

							dTimer popupTimer = new dTimer (1.8f, false, (int repeatCount, dTimer runTitmer) => {
								_decoStep = 12;
								_effStat.SetActive (false);
								PRUI.Instance.SetUITouch (true);
								runAniCardDeco (6);
							});

							StartCoroutine (popupTimer.Start ());
						};
					}
				}

			} else {
				// Later passes only restart the arrow loop.
				runAniCardDeco (6);
			}

			break;

		case 10:
			// Without stats only the first Next button appears, and 0.25 s later step 12 lets a
			// tap close the view.
			_btnNext1.gameObject.SetActive (true);

			dTimer timer2 = new dTimer (0.25f, false, (int repeatCount, dTimer runTitmer) => {
				_decoStep = 12;
			});

			StartCoroutine (timer2.Start ());


			break;

		case 11:
			_btnNext2.gameObject.SetActive (true);
			break;
		}
	}

	/// <summary>
	/// Reached from the completion of every final arrow fade in all three chains.
	/// </summary>
	void endAnimation ()
	{
		if (once_action) {
			once_action = false;
			PRUI.Instance.SetUITouch (true);
			if (PRAccount.Instance.TutorialStep != -1) {

				PRTutorialScene.Instance.NextAnimation ();
			}
		}
	}

	/// <summary>
	/// Equip chain: steps 1 to 4 fade the arrows for 0.5 s each, and step 4 loops back to 1.
	/// </summary>
	public void runAniEquip (int step)
	{
		switch (step) {
		case 1:
			_aniarrow1.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0, 2);
			break;

		case 2:
			_aniarrow1.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", null, 0);
			_aniarrow2.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0, 3);
			break;

		case 3:
			_aniarrow2.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", null, 0);
			_aniarrow3.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniEquip", gameObject, 0, 4);
			break;

		case 4:
			_aniarrow3.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "endAnimation", gameObject);

			// First pass shows the after-panel and both Next buttons and pops in the status images
			// as the card chain does. The third image's callback reloads the info view from _card,
			// which setEquipResult set to the deck's current copy.
			if (!_finishAniStep) {
				_finishAniStep = true;
				_panCur.SetActive (true);

				_btnNext1.gameObject.SetActive (true);
				_btnNext2.gameObject.SetActive (true);

				int i = 0;

				foreach (PRStatImage o in _arrStat) {

					o.runAni (0.3f * i);

					i++;

					dTimer timer = new dTimer (0.25f, false, (int repeatCount, dTimer runTitmer) => {
						PRUISound.Instance.playEffect (PRUISound.Effect.Eft_new_stat);
					});

					StartCoroutine (timer.Start ());
					if (i == 3) {

						o._aniSubStat.AniCallBack = (int aniStep) => {

							_cellObj.GetComponent<PRCardPetInfoView> ().setInfo<PRCard> (PRCardDialog.INFO_TYPE.CARD_RESULT, _card);
							_effStat.SetActive (true);

							dTimer popupTimer = new dTimer (1.8f, false, (int repeatCount, dTimer runTitmer) => {
								PRUI.Instance.SetUITouch (true);
								_effStat.SetActive (false);
								runAniEquip (1);
							});

							StartCoroutine (popupTimer.Start ());
						};
					}
				}

			} else {
				runAniEquip (1);
			}

			break;
		}
	}

	/// <summary>
	/// Started at step 0 by onClicked(1) after a successful decoration request. Steps 0 and 1 both
	/// fade in the first arrow and continue at 2, then steps 2 to 4 run as in the equip chain, with
	/// step 4 returning to 1.
	/// </summary>
	public void runAniPetDeco (int step)
	{
		switch (step) {
		case 0:
			_aniarrow1.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", gameObject, 1, 2);
			break;

		case 1:
			_aniarrow1.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", gameObject, 0, 2);
			break;

		case 2:
			_aniarrow1.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", null, 0);
			_aniarrow2.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", gameObject, 0, 3);
			break;

		case 3:
			_aniarrow2.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", null, 0);
			_aniarrow3.FadeTo (0.5f, 1, iTween.LoopType.none, iTween.EaseType.linear, "runAniPetDeco", gameObject, 0, 4);
			break;

		case 4:
			_aniarrow3.FadeTo (0.5f, 0, iTween.LoopType.none, iTween.EaseType.linear, "endAnimation", gameObject);
			_panCur.SetActive (true);

			if (!_finishAniStep) {
				_finishAniStep = true;

				int i = 0;

				foreach (PRStatImage o in _arrStat) {

					o.runAni (0.3f * i);

					i++;

					dTimer timer = new dTimer (0.25f, false, (int repeatCount, dTimer runTitmer) => {
						PRUISound.Instance.playEffect (PRUISound.Effect.Eft_new_stat);
					});

					StartCoroutine (timer.Start ());
					if (i == 3) {

						// The third image's callback shows the second highlight and restarts the
						// loop after 1.8 s. It also refreshes the pet cell at scale 0.8 and the
						// cost or max-level state for the pet's new level right away.
						o._aniSubStat.AniCallBack = (int aniStep) => {

							_effStat2.SetActive (true);

							dTimer popupTimer = new dTimer (1.8f, false, (int repeatCount, dTimer runTitmer) => {
								_effStat2.SetActive (false);
								PRUI.Instance.SetUITouch (true);
								runAniPetDeco (1);
							});

							StartCoroutine (popupTimer.Start ());

							PRCardPetInfoView petInfo = _cellObj.GetComponent<PRCardPetInfoView> ();
							petInfo._cell.GetComponent<PRCardTableViewCell> ().setCell<PRPet> (_pet, 0.8f);
							if (_pet.Level != _pet.GetMaxLevel ()) {
								_coin.initNumber (_pet.GetDecoCost ());
							} else {
								_coin.gameObject.SetActive (false);
								_panSub.transform.FindChild ("BtnDeco").GetComponent<Button> ().interactable = false;
							}
						};
					}
				}
			} else {
				runAniPetDeco (1);
			}
			break;
		}
	}

	/// <summary>
	/// Advances the enumerator once and reads only the first property: its name becomes the brand
	/// and its value an int, so a property with value 12 gives Second = 12. Any other properties
	/// are ignored.
	/// </summary>
	public Pair<PR.Brand, int> getStat (IEnumerator iter)
	{
		iter.MoveNext ();
		JProperty sat = (JProperty)iter.Current;

		return new Pair<PR.Brand, int> () {
			First = PR.GetBrand (sat.Name), 
			Second = sat.Value.ToObject<int> ()
		};
	}

	/// <summary>
	/// The first entries come from preCard merged with prePet, or from preCard alone when prePet is
	/// null; the rest come from the deck's current card merged with its equipped pet.
	/// </summary>
	public void setEquipResult (PRPet prePet, PRCard preCard)
	{
		PRCard curCard = PRDeck.Instance.GetMyCard (preCard.UserID);
		_card = curCard;

		List<PR.Status> list = new List<PR.Status> ();

		if (prePet != null) {
			foreach (PR.Status s in preCard.GetMergedStatus(prePet)) {
				list.Add (s);
			}
		} else {
			foreach (PR.Status s in preCard.GetMergedStatus()) {
				list.Add (s);
			}
		}

		foreach (PR.Status s in curCard.GetMergedStatus(curCard.EquipPet)) {
			list.Add (s);
		}

		int count = 0;
		int beginX = 0;
		int y = 0;

		// Entries 0-2 go to _panStat at x -240 and y 19, -29, -77 (19 - y*48). From entry 3 on
		// they go to _panCur at x -45 (beginX stays 195) with a 30 offset, giving y 49, 1, -47,
		// and they start at scale zero in _arrStat. The split is by position, so before and after
		// line up only when the first list has three entries.
		foreach (PR.Status o in list) {

			Transform parent;
			float by = 0;

			if (count > 2) {
				beginX = 195;
				by = 30;
				parent = _panCur.transform;
			} else {
				parent = _panStat.transform;
			}

			if (count == 3)	y = 0;

			GameObject stat = PR.GetStatusImage (o.Brand, o.Value);
			stat.transform.SetParent (parent.transform, false);
			stat.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-240 + beginX, 19 + by - y * 48);


			if (count > 2) {
				PRStatImage t = stat.GetComponent<PRStatImage> ();
				stat.transform.localScale = Vector3.zero;

				_arrStat.Add (t);
			}

			y++;
			count++;

		}
	}

	/// <summary>
	/// Same layout as setEquipResult: the passed card's statuses are followed by those of the
	/// deck's copy, appended to the list returned by card.GetMergedStatus().
	/// </summary>
	public void setStatCardResult (PRCard card)
	{
		List<PR.Status> list = card.GetMergedStatus ();

		foreach (PR.Status s in PRDeck.Instance.GetMyCard (card.UserID).GetMergedStatus()) {
			list.Add (s);

		}

		int count = 0;
		int beginX = 0;
		int y = 0;

		foreach (PR.Status o in list) {

		
			Transform parent;
			float by = 0;

			if (count > 2) {
				beginX = 195;
				by = 30;
				parent = _panCur.transform;
			} else {
				parent = _panStat.transform;
			}

			if (count == 3)	y = 0;

			GameObject stat = PR.GetStatusImage (o.Brand, o.Value);
			stat.transform.SetParent (parent, false);
			stat.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-240 + beginX, 19 + by - y * 48);


			if (count > 2) {
				PRStatImage t = stat.GetComponent<PRStatImage> ();
				stat.transform.localScale = Vector3.zero;

				_arrStat.Add (t);
			}

			y++;
			count++;

		}
	}

	/// <summary>
	/// Builds six images from the before and after groups keyed 1ST, 2ND and 3RD; a null input only
	/// logs a warning.
	/// </summary>
	public void setStatPetResult (JObject resultInfo)
	{
		if (resultInfo == null) {
			dLog.Warning ("resultJson is null.");
			return;
		}

		Pair<PR.Brand, int>[] arrPair = new Pair<PR.Brand, int>[6];

		arrPair [0] = getStat (resultInfo ["before"] ["1ST"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [1] = getStat (resultInfo ["before"] ["2ND"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [2] = getStat (resultInfo ["before"] ["3RD"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [3] = getStat (resultInfo ["after"] ["1ST"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [4] = getStat (resultInfo ["after"] ["2ND"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [5] = getStat (resultInfo ["after"] ["3RD"].ToObject<JObject> ().Properties ().GetEnumerator ());

		int count = 0;
		int beginX = 0;
		int y = 0;

		// Before values go to _panStat at x -333 and after values to _panCur at x 206 (-333 +
		// 539). Both use y 34, -51, -136, because y resets at index 3 and steps by 85. These
		// images stay at full scale and are not added to _arrStat.
		foreach (Pair<PR.Brand,int> o in arrPair) {
	
			Transform parent;

			if (count > 2) {
				beginX = 539;
				parent = _panCur.transform;
			} else {
				parent = _panStat.transform;
			}

			if (count == 3)
				y = 0;

			GameObject stat = PR.GetStatusImage (o.First, o.Second);
			stat.transform.SetParent (parent.transform, false);
			stat.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-333 + beginX, 34 - y++ * 85);

			count++;
		}
	}

	public void setPetDeco (JObject resultInfo)
	{
		if (resultInfo == null) {
			dLog.Warning ("resultJson is null.");
			return;
		}

		Pair<PR.Brand, int>[] arrPair = new Pair<PR.Brand, int>[3];

		arrPair [0] = getStat (resultInfo ["after"] ["1ST"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [1] = getStat (resultInfo ["after"] ["2ND"].ToObject<JObject> ().Properties ().GetEnumerator ());
		arrPair [2] = getStat (resultInfo ["after"] ["3RD"].ToObject<JObject> ().Properties ().GetEnumerator ());

		// On a repeat decoration the existing images are reused: each gets the new brand and value
		// by index and shrinks to zero to pop in again. _arrStat must hold at most three images to
		// keep the index in range.
		if (_arrStat.Count > 0) {
			int count = 0;

			foreach (PRStatImage o in _arrStat) {

				o.setInfo (arrPair [count].First, arrPair [count].Second);
				o.transform.localScale = Vector3.zero;
				count++;
			}

		} else {

			// First decoration: create three images under _panCur at x 192 and y -49, -90, -131.
			int y = 0;

			foreach (Pair<PR.Brand,int> o in arrPair) {
	
	
				GameObject stat = PR.GetStatusImage (o.First, o.Second);
				stat.transform.SetParent (_panCur.transform, false);
				stat.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (192, -49 - y * 41);
				stat.transform.localScale = Vector3.zero;

				_arrStat.Add (stat.GetComponent<PRStatImage> ());
				y++;
			}
		}
	}

	/// <summary>
	/// Redraws the info view's cell for the card at scale 0.75. When the card has an equipped pet,
	/// that pet's level follows the label; otherwise the text is left unchanged.
	/// </summary>
	public void setEquipPet (PRCard card)
	{
		_cellObj.GetComponent<PRCardPetInfoView> ()._cell.GetComponent<PRCardTableViewCell> ().setCell<PRCard> (card, 0.75f);

		Text text_level = _cellObj.GetComponent<PRCardPetInfoView> ()._panCard.transform.FindChild ("Text_PetLv").GetComponent<Text> ();

		if (card.EquipPet != null) {
			text_level.text = "ペアともLV" + card.EquipPet.Level;
		}
	}

	/// <summary>
	/// Button 0 opens the card-pet equip list with this pet preselected, 1 decorates the pet again,
	/// and 2 closes the result view.
	/// </summary>
	public void onClicked (int type)
	{
		PRUISound.Instance.playEffect (PRUISound.Effect.Btn_sub);
		switch (type) {
		case 0:

			PRUI.Instance.AddViewWithAni (PRUI.UI_TYPE.CARD_PET_EQUIP, (GameObject addView) => {

				PRCardListLayout targetView = addView.GetComponent<PRCardListLayout> ();
				targetView.SelectPetId = _pet.UserID;
				targetView.setType (PRUI.UI_TYPE.CARD_PET_EQUIP);
			});

			break;
		case 1:
			// Reset so that the next step 4 reveals the status images again. Then hide the
			// after-panel, stop this object's tweens and restore the arrow colours before
			// replaying.
			_finishAniStep = false;
			_panCur.SetActive (false);

			iTween.Stop (gameObject, true);

			_aniarrow1.GetComponent<Image> ().color = _colorDefault;
			_aniarrow2.GetComponent<Image> ().color = _colorDefault;
			_aniarrow3.GetComponent<Image> ().color = _colorDefault;

			PRCardPetInfoView petInfo = _cellObj.GetComponent<PRCardPetInfoView> ();
			petInfo.setInfo<PRPet> (PRCardDialog.INFO_TYPE.PET_RESULT, _pet);

			// Only status 1 starts the chain and fills _arrStat from data.petdeco; setPetDeco runs
			// right away, well before step 4 reveals the images. During the tutorial once_action
			// is reset so that endAnimation acts again.
			PRDeck.Instance.DecoPet (_pet.UserID, (int status, JObject json) => {
				if (status == 1) {
					runAniPetDeco (0);
					PRUI.Instance.SetUITouch (false);

					setPetDeco (json ["data"] ["petdeco"].ToObject<JObject> ());
				
				}
				if (PRAccount.Instance.TutorialStep != -1) {
					once_action = true;

					PRTutorialScene.Instance.NextAnimation ();

				}

			}); 
			break;

		case 2:

			// EQUIP passes 2 to removeAniView, and the other types pass 1.
			int step = 1;

			if (_type == PRCardAnimationView.CARD_ACTION.EQUIP) {
				step = 2;
			}

			PRUI.Instance.removeAniView (step);
			break;
		}
	}

	#region IPointerDownHandler_implementation

	/// <summary>
	/// Taps matter only for card decoration, and the action depends on _decoStep; taps at steps 5
	/// to 11 do nothing.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData)
	{
		Debug.Log ("OnPointerDown");
		if (_type != PRCardAnimationView.CARD_ACTION.DECO)
			return;

		switch (_decoStep) {
		case 1:
		case 2:
			// iTween.Stop() with no argument stops all running tweens. The first effect is then
			// set to scale 0.8 and the info view skips its animation.
			iTween.Stop ();
			_aniEffect1.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			_cellObj.GetComponent<PRCardPetInfoView> ().Parent = gameObject;
			_cellObj.GetComponent<PRCardPetInfoView> ().skipAniPrs ();
			break;
	
		case 3:
		case 4:
			iTween.Stop ();
			_aniEffect1.gameObject.SetActive (false);
			_aniEffect2.gameObject.SetActive (false);

			// With stat changes, placing the panel at y -120 skips the step 5 slide and starts the
			// arrow loop at 6; without them the chain jumps to step 10.
			if (_visibleStat) {
				_panCur.SetActive (true);
				_panStat.SetActive (true);
				_panStat.transform.localPosition = new Vector3 (0, -120f);
				runAniCardDeco (6);
			} else {
				runAniCardDeco (10);
			}
			break;
	
		case 12:
			onClicked (2);
			// Moving to 13 makes later taps do nothing once the view has been closed.
			_decoStep = 13;
			break;
		}
	}

	#endregion
}
