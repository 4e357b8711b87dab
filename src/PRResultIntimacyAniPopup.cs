/*
 * Plays a short highlight for one card after a result. The card's thumbnail starts at the slot
 * given by pos and moves to the center while a max-text image fades in and particles emit. The
 * text then fades out and the card returns to its slot. After 2.5 seconds the popup calls the
 * parent score view's AniIntimacy and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PRResultIntimacyAniPopup : dLayout 
{
	public GameObject[]	_viewCardPosition;
	public GameObject	_viewSub;
	public GameObject	_viewCard;
	public GameObject	_viewCenter;
	public GameObject	_particle;
	public Image		_imgMaxText;
	
	private PRResultScoreView	_parent;
	private PRCard _card;
	
	void Start () {
	}
	
	public void initView(PRCard card, int pos, PRResultScoreView parent)
	{
		_card = card;
		_parent = parent;
		
		_card.GetThumbnail(_viewCard);
		// pos must be a valid index into _viewCardPosition; the same slot is used again for the
		// return move.
		_viewCard.GetComponent<RectTransform>().localPosition = _viewCardPosition[pos].GetComponent<RectTransform>().localPosition;
		_viewCard.transform.SetParent(_viewCenter.transform);
		
		_viewCard.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(0f, 108f, 0f), iTween.EaseType.linear, string.Empty, null, 0f);
		_viewCard.animation.Play();
		_imgMaxText.color = new Color(1f,1f,1f,0f);
		
		_imgMaxText.GetComponent<dAnimation>().FadeTo(0.3f, 1f, iTween.EaseType.linear, string.Empty, null, 0.1f);
		
		
		
		// All three timers start together, so they fire at 0.4, 1.15 and 2.5 seconds after
		// initView, whatever order they are written in.
		StartCoroutine( dTimer.Start(1.15f, false, delegate(int repeatCount, dTimer runTimer)
            {
				_imgMaxText.GetComponent<dAnimation>().FadeTo(0.3f, 0f, iTween.EaseType.linear, string.Empty, null, 0f);
				
				_viewCard.transform.SetParent(_viewSub.transform);
				_viewCard.GetComponent<dAnimation>().MoveTo(0.3f, _viewCardPosition[pos].GetComponent<RectTransform>().localPosition , iTween.EaseType.linear, string.Empty, null, 0f);
        }));
		
		StartCoroutine( dTimer.Start(0.4f, false, delegate(int repeatCount, dTimer runTimer)
            {
				_particle.particleEmitter.Emit();
				
        }));
		
		StartCoroutine( dTimer.Start(2.5f, false, delegate(int repeatCount, dTimer runTimer)
            {
				aniFinish();
        }));
	}
	
	void aniFinish()
	{
		_parent.AniIntimacy();
		PRUI.Instance.removePopup(gameObject);
	}
}
