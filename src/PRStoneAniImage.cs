/*
 * Shows one stone as a fading, moving image and runs its entrance animation as a chain of steps.
 * setInfo must run first: it stores the parent view, sizes the image, hides it by setting its
 * alpha to 0, caches the two dAnimation components and picks the sprite for the stone.
 * runAniStone(1) then starts a sequence in which each tween calls runAniStone again with the next
 * step number, until step 4 hands control back to the parent.
 */
using UnityEngine;
using UnityEngine.UI;


public class PRStoneAniImage : MonoBehaviour {
	[Space(10)]
	public GameObject _effImage;
	public Image _img;

	/// <summary>
	/// Used only as the delay of the step-1 fade, so the caller must set it before starting the
	/// sequence.
	/// </summary>
	public float Delay {get;set;}

	[Space(20)]
	public Sprite[] _lovely = new Sprite[3];
	public Sprite[] _pop = new Sprite[3];
	public Sprite[] _cool = new Sprite[3];
	public Sprite[] _feminin = new Sprite[3];
	public Sprite[] _ethnic = new Sprite[3];
	public Sprite[] _sexy = new Sprite[3];
	public Sprite[] _star = new Sprite[3];

	private PRCardAnimationView _parent;
	private dAnimation _aniStone;
	private dAnimation _aniBg;
	
	public void setInfo (PRCardAnimationView parent, PR.Stone stone, Vector2 size) {
		_parent = parent;
		GetComponent<RectTransform>().sizeDelta = size;
		_img = GetComponent<Image>();
		// Alpha 0 keeps the stone invisible until step 1 fades it in.
		Color clear = new Color(1f, 1f, 1f, 0f);
		GetComponent<Image>().color = clear;
		
		// Both cached here and used by runAniStone, which fails with null references if setInfo
		// was not called first.
		_aniStone = GetComponent<dAnimation>();
		_aniBg = _effImage.GetComponent<dAnimation>();

		// A stone with no case here leaves whatever sprite the Image already had.
		switch (stone) {
		case PR.Stone.LOVELY_SMALL:
			_img.GetComponent<Image>().sprite = _lovely [0];
			break;
		case PR.Stone.LOVELY_MEDIUM:
			_img.GetComponent<Image>().sprite = _lovely [1];
			break;
		case PR.Stone.LOVELY_LARGE:
			_img.GetComponent<Image>().sprite = _lovely [2];
			break;
		case PR.Stone.POP_SMALL:
			_img.GetComponent<Image>().sprite = _pop [0];
			break;
		case PR.Stone.POP_MEDIUM:
			_img.GetComponent<Image>().sprite = _pop [1];
			break;
		case PR.Stone.POP_LARGE:
			_img.GetComponent<Image>().sprite = _pop [2];
			break;
		case PR.Stone.COOL_SMALL:
			_img.GetComponent<Image>().sprite = _cool [0];
			break;
		case PR.Stone.COOL_MEDIUM:
			_img.GetComponent<Image>().sprite = _cool [1];
			break;
		case PR.Stone.COOL_LARGE:
			_img.GetComponent<Image>().sprite = _cool [2];
			break;
		case PR.Stone.FEMININ_SMALL:
			_img.GetComponent<Image>().sprite = _feminin [0];
			break;
		case PR.Stone.FEMININ_MEDIUM:
			_img.GetComponent<Image>().sprite = _feminin [1];
			break;
		case PR.Stone.FEMININ_LARGE:
			_img.GetComponent<Image>().sprite = _feminin [2];
			break;
		case PR.Stone.ETHNIC_SMALL:
			_img.GetComponent<Image>().sprite = _ethnic [0];
			break;
		case PR.Stone.ETHNIC_MEDIUM:
			_img.GetComponent<Image>().sprite = _ethnic [1];
			break;
		case PR.Stone.ETHNIC_LARGE:
			_img.GetComponent<Image>().sprite = _ethnic [2];
			break;
		case PR.Stone.SEXY_SMALL:
			_img.GetComponent<Image>().sprite = _sexy [0];
			break;
		case PR.Stone.SEXY_MEDIUM:
			_img.GetComponent<Image>().sprite = _sexy [1];
			break;
		case PR.Stone.SEXY_LARGE:
			_img.GetComponent<Image>().sprite = _sexy [2];
			break;
		case PR.Stone.STAR_SMALL:
			_img.GetComponent<Image>().sprite = _star [0];
			break;
		case PR.Stone.STAR_MEDIUM:
			_img.GetComponent<Image>().sprite = _star [1];
			break;
		case PR.Stone.STAR_LARGE:
			_img.GetComponent<Image>().sprite = _star [2];
			break;
		}
	}

	/// <summary>
	/// Steps 1 to 3 pass "runAniStone", this gameObject and the next step number to the tween, so
	/// finishing one step starts the next: 1 then 2 then 3 then 4.
	/// </summary>
	public void runAniStone(int step){
		switch (step) {
		case 1:
			_aniStone.FadeTo(0.2f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniStone", gameObject, Delay, 2);
			break;
		case 2:
			_aniBg.FadeTo(0.5f, 1f, iTween.LoopType.none, iTween.EaseType.linear, "runAniStone", gameObject, 0f, 3);
			break;
		case 3:
			// Only this background fade carries the callback to step 4; the stone fade and move
			// below pass an empty name and a null target, so they advance nothing.
			_aniBg.FadeTo(0.3f, 0f, iTween.LoopType.none, iTween.EaseType.linear, "runAniStone", gameObject, 0f, 4);
			_aniStone.FadeTo(0.5f, 0f, iTween.LoopType.none, iTween.EaseType.linear, string.Empty, null, 0f);
			_aniStone.MoveTo(0.4f, new Vector3(0f, 0f, 0f), iTween.EaseType.easeInCubic, string.Empty, null, 0f);
			break;
		case 4:
			// Ends this image's sequence by letting the parent continue at its own step 4.
			_parent.runAniDeco(4);
			break;
		}
	}
}
