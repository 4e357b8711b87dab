/*
 * Rank-up popup for the result screen. initView writes the post-game stamina, friend and gem
 * values from the second half of PRResult.GetStatValue (the gem label shows Life), then restarts
 * the animation. initAni hides the beam, rank and up images, scales the two labels to 1.3, and
 * parks the bottom panel a screen below. aniStep1_rankUpFadeIn fades and shrinks the labels in,
 * and the end of its rank fade triggers aniStep1_rankUpMove, which plays the sound and slides the
 * panels. The top panel's move ends in animEnd, and the OK button hands control back to
 * PRResultScoreView.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRResultLevelupPopup : dPopupDialog {
	
	public GameObject viewTop;
	public GameObject viewBottom;
	public GameObject viewReward;
	
	public GameObject imgStamina;
	public GameObject imgFriend;
	public GameObject imgGem;
	
	public GameObject imgBeam;
	public GameObject imgRank;
	public GameObject imgUp;
	
	PRResult _resultObj = null;
	
	/// <summary>
	/// Start and initView each reset and restart the sequence from hidden, so whichever runs last
	/// decides where it begins.
	/// </summary>
	void Start () {
		initAni();
		
		aniStep1_rankUpFadeIn();
	}

	public void initView(PRResult obj)
	{
		_resultObj = obj;
		
		Text txtStamina = viewBottom.transform.FindChild("txtStaminaAfter").GetComponent<Text>();
		Text txtFriend = viewBottom.transform.FindChild("txtFriendAfter").GetComponent<Text>();
		Text txtGem = viewBottom.transform.FindChild("txtGemAfter").GetComponent<Text>();
		
		Pair<PRResult.StatValue,PRResult.StatValue> statValues = _resultObj.GetStatValue();
		
		txtStamina.text = statValues.Second.Stamina.ToString();
		txtFriend.text = statValues.Second.Friend.ToString();
		txtGem.text = statValues.Second.Life.ToString();
		
		initAni();
		aniStep1_rankUpFadeIn();
	}
	
	void initAni()
	{
		Color clr = imgBeam.GetComponent<Image>().color;
		imgBeam.GetComponent<Image>().color = new Color(clr.r, clr.g, clr.b, 0f);
		clr = imgRank.GetComponent<Image>().color;
		imgRank.GetComponent<Image>().color = new Color(clr.r, clr.g, clr.b, 0f);
		clr = imgUp.GetComponent<Image>().color;
		imgUp.GetComponent<Image>().color = new Color(clr.r, clr.g, clr.b, 0f);
		
		imgRank.GetComponent<RectTransform>().localPosition = new Vector3(0,40,0);
		imgUp.GetComponent<RectTransform>().localPosition = new Vector3(85,-25,0);
		
		imgRank.GetComponent<RectTransform>().localScale = new Vector3(1.3f,1.3f,0);
		imgUp.GetComponent<RectTransform>().localScale = new Vector3(1.3f,1.3f,0);
		
		// Starts one full reference height below, so the later move to y -234 slides the panel up
		// into view.
		viewBottom.GetComponent<RectTransform>().localPosition = new Vector3(0,-dScene.mainCanvas.referenceResolution.y,0);
		viewTop.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
	}
	
	void aniStep1_rankUpFadeIn()
	{
		// The beam turns 720 degrees every 4 seconds, looping.
		imgBeam.GetComponent<dAnimation>().RotateTo(4f, new Vector3(0,0,720) ,iTween.LoopType.loop,  iTween.EaseType.linear, string.Empty, null);
		// The end of this fade is what triggers aniStep1_rankUpMove.
		imgRank.GetComponent<dAnimation>().FadeTo(0.3f, 1, iTween.EaseType.linear, "aniStep1_rankUpMove", gameObject);
		imgUp.GetComponent<dAnimation>().FadeTo(0.3f, 1, iTween.EaseType.linear, string.Empty, null);
		
		imgRank.GetComponent<dAnimation>().ScaleTo(0.3f, new Vector3(1f,1f,0), iTween.LoopType.none, iTween.EaseType.linear, string.Empty, null);
		imgUp.GetComponent<dAnimation>().ScaleTo(0.3f, new Vector3(1f,1f,0), iTween.LoopType.none, iTween.EaseType.linear, string.Empty, null);
	}
	
	void aniStep1_rankUpMove()
	{
		PRUISound.Instance.playEffect(PRUISound.Effect.Eft_result_rankup, 3f);
		imgRank.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(0,61,0), iTween.EaseType.linear,string.Empty,  gameObject, 0);
		imgUp.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(85,-55,0), iTween.EaseType.linear, string.Empty, gameObject, 0);
		
		// Both panels wait 0.2 seconds before moving, and only the top panel's move calls animEnd.
		viewBottom.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(0,-234,0), iTween.EaseType.linear,string.Empty, gameObject,0.2f);
		viewTop.GetComponent<dAnimation>().MoveTo(0.3f, new Vector3(0,275,0), iTween.EaseType.linear, "animEnd", gameObject ,0.2f);
		
		imgBeam.GetComponent<dAnimation>().FadeTo(0.3f, 1, iTween.EaseType.linear, string.Empty, null);
	}
	
	void animEnd()
	{
		if(PRAccount.Instance.TutorialStep != -1)
		{
			int step = PRAccount.Instance.TutorialStep;
			
			// Only tutorial step 4 advances the tutorial here.
			if(step == 4)
			{
				PRTutorialScene.Instance.NextAnimation();
			}
		}
	}
	
	public void btnOkTouch()
	{
		Destroy(gameObject);

        // 努力賞があるかチェック
        PRResultScoreView scoreView = FindObjectOfType<PRResultScoreView>();
        if( scoreView != null ) {
            scoreView.Leveluponce = 2;
            scoreView.btnNextTouch();
        }
	}
}
