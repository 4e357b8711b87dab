/*
 * Runs the title screen. Start plays the main music, hides the subviews and loops the logo and
 * touch-prompt animations. Both the start button and the login button call PRAccount.Login. On
 * success they load PRUIScene when TutorialStep is -1 and PRTutorialScene otherwise; on failure
 * they only log. The other buttons switch between the download, create, login and find views.
 * There is also a chain of animations: runAniFadeIn fades in member and pet pairs 1 to 7, each
 * step starting the next through iTween oncomplete. After that, runAniStep1 flashes white and
 * runAniStep2 shows the login view.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;



public class PRLogInLayout : dLayout, dPopupDialogDelegate {

	public GameObject viewDownload;
	public GameObject viewLogin;
	public GameObject viewCreate;
	public GameObject viewFind;

	public GameObject viewSub;

	public GameObject imgLogo;

	public Image imgMember1;
	public Image imgMember2;
	public Image imgMember3;
	public Image imgMember4;
	public Image imgMember5;
	public Image imgMember6;
	public Image imgMember7;

	public Image imgMemberBack1;
	public Image imgMemberBack2;
	public Image imgMemberBack3;
	public Image imgMemberBack4;
	public Image imgMemberBack5;
	public Image imgMemberBack6;
	public Image imgMemberBack7;

	public Image imgPet1;
	public Image imgPet2;
	public Image imgPet3;
	public Image imgPet4;
	public Image imgPet5;
	public Image imgPet6;
	public Image imgPet7;

	public Image imgBlack;
	public Image imgWhite;

	public Image imgTouch;
	
	void Start () {
		dLog.Debug ("Start PRLogInLayout");

		PRUISound.Instance.playMainMusic ();
		PRUISound.Instance.isLoginPlayBgm = false;

		viewDownload.SetActive (false);
		viewCreate.SetActive (false);

		viewLogin.SetActive (false);

		Vector2 logoPos = imgLogo.GetComponent<RectTransform> ().localPosition;
		// The logo moves between its current position and a point 20 units lower, ping-ponging
		// forever.
		imgLogo.GetComponent<dAnimation> ().MoveTo (1, new Vector3 (logoPos.x, logoPos.y-20, 0), iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0, null);

		// Pulses the touch prompt's alpha in an endless ping-pong loop.
		imgTouch.GetComponent<dAnimation> ().FadeTo (0.5f, 0, iTween.LoopType.pingPong, iTween.EaseType.linear, string.Empty, null, 0);

	}

	/// <summary>
	/// This is a coroutine, so it has to be started with StartCoroutine. It waits 2 seconds and
	/// then loads PRUIScene.
	/// </summary>
	IEnumerator nextScene()
	{
		yield return new WaitForSeconds (2);
		
		Application.LoadLevel("PRUIScene");
	}

	public void btnStartTouch()
	{
		PRAccount.Instance.Login(delegate(int status, JObject json) { 
			
			if(status == 1)
			{
				// A TutorialStep of -1 sends the player to the main UI. Any other value, including
				// 0, goes to the tutorial scene.
				if(PRAccount.Instance.TutorialStep == -1)
				{
					Application.LoadLevel("PRUIScene");
				}
				else
				{
					Application.LoadLevel("PRTutorialScene");
				}
			}
			else
			{
				// On failure the screen stays as it is and the only record is the warning log.
				dLog.Warning("Login Failed : " + status + "\n" + json);
			}
			
		});
	}
	public void btnNoticeTouch(int index)
	{
		// 이벤트팝업
		AddLayout("PRLoginBannerPopup");

	}

	public void btnGamesaveTouch()
	{
		viewDownload.SetActive (false);

		viewCreate.SetActive (false);
		viewLogin.SetActive (true);
		viewFind.SetActive (false);
	}

	public void btnCreateTouch()
	{
		// Needs a PRSplashScene on the main camera. The dialog is added under that component's
		// MainCanvas, and making this layout its delegate routes OK presses to dialogOkTouch.
		PRSplashScene layout = Camera.main.GetComponent<PRSplashScene> ();	
		
		GameObject dialogPrefab = PRApplication.Instance.GetLayout ("PRDefaultDialog");
		GameObject dialog = AddLayout (layout.MainCanvas.gameObject, dialogPrefab);
		PRDefaultDialog dialogContent = dialog.GetComponent<PRDefaultDialog> ();
		
		dialogContent.Delegate = this;

		dialogContent.initDialog ("Dialog_Create", false, "ㄱㅏㅇㅣㅂ ㅇㅗㅏㄴㄹㅛ");
	}
	public void btnFindTouch()
	{
		viewDownload.SetActive (false);
		viewCreate.SetActive (false);
		viewLogin.SetActive (false);
		viewFind.SetActive (true);
	}
	
	public void btnLoginTouch()
	{
		
		
		// Same login flow and scene choice as btnStartTouch.
		PRAccount.Instance.Login(delegate(int status, JObject json) { 
			
			if(status == 1)
			{
				
				if(PRAccount.Instance.TutorialStep == -1)
				{
					Application.LoadLevel("PRUIScene");
				}
				else
				{
					Application.LoadLevel("PRTutorialScene");
				}
			}
			else
			{
				dLog.Warning("Login Failed : " + status + "\n" + json);
			}
			
		});
	}
	public void btnCancelTouch()
	{
		viewDownload.SetActive (false);
		
		viewCreate.SetActive (false);
		viewLogin.SetActive (true);
		viewFind.SetActive (false);
	}
	// dialog delegate
	public void dialogOkTouch(dPopupDialog dialog){
		if(dialog.Type == "Dialog_Create")
		{
			// OK on the create dialog only destroys it. Other dialog types are ignored here.
			Destroy(dialog.gameObject);
		}
		

	}
	public void dialogCancelTouch(dPopupDialog dialog){
		//대화 취소버튼 터치

	}


	void runPrepareAni(){
		// Alpha 0 hides all seven member and pet images before the fade-in chain. The back images
		// are not changed here.
		Color transparentColor = new Color (255, 255, 255, 0);
		imgMember1.color = transparentColor;
		imgMember2.color = transparentColor;
		imgMember3.color = transparentColor;
		imgMember4.color = transparentColor;
		imgMember5.color = transparentColor;
		imgMember6.color = transparentColor;
		imgMember7.color = transparentColor;
		
		imgPet1.color = transparentColor;
		imgPet2.color = transparentColor;
		imgPet3.color = transparentColor;
		imgPet4.color = transparentColor;
		imgPet5.color = transparentColor;
		imgPet6.color = transparentColor;
		imgPet7.color = transparentColor;
	}

	/// <summary>
	/// The index is incremented before the branch, so each call fades the next pair. For example,
	/// runAniFadeIn(1) bursts back image 1 and then fades member 2 and pet 2. When that tween
	/// completes it calls runAniFadeIn(2), and so on.
	/// </summary>
	private void runAniFadeIn(int index) {

		runAniFadeInMemberBack (index);

		Hashtable tableAni = new Hashtable();
		tableAni.Add("alpha", 1f);
		tableAni.Add("time", 0.4f);
		tableAni.Add("delay", 0f);
		tableAni.Add("EaseType", iTween.EaseType.linear);
		tableAni.Add("oncomplete", "runAniFadeIn");
		tableAni.Add("oncompletetarget", gameObject);
		// ++index is evaluated when the entry is added. Both the oncomplete argument and the
		// branches below therefore see the incremented value.
		tableAni.Add("oncompleteparams", ++index);

		if(index == 1)
		{
			iTween.FadeTo(imgMember1.gameObject, tableAni);
			iTween.FadeTo(imgPet1.gameObject, tableAni);
		}
		else if(index == 2)
		{
			iTween.FadeTo(imgMember2.gameObject, tableAni);
			iTween.FadeTo(imgPet2.gameObject, tableAni);
		}
		else if(index == 3)
		{
			iTween.FadeTo(imgMember3.gameObject, tableAni);
			iTween.FadeTo(imgPet3.gameObject, tableAni);
		}
		else if(index == 4)
		{
			iTween.FadeTo(imgMember4.gameObject, tableAni);
			iTween.FadeTo(imgPet4.gameObject, tableAni);
		}
		else if(index == 5)
		{
			iTween.FadeTo(imgMember5.gameObject, tableAni);
			iTween.FadeTo(imgPet5.gameObject, tableAni);
		}
		else if(index == 6)
		{
			iTween.FadeTo(imgMember6.gameObject, tableAni);
			iTween.FadeTo(imgPet6.gameObject, tableAni);
		}
		else if(index == 7)
		{
			iTween.FadeTo(imgMember7.gameObject, tableAni);
			iTween.FadeTo(imgPet7.gameObject, tableAni);
		}
		else
		{
			// Once the index passes 7, the chain moves on to the flash step.
			runAniStep1();
		}
		
	}

	/// <summary>
	/// Shows back image n, then scales it to 1.3 while fading it to alpha 0 over 0.5 s, which gives
	/// a burst effect. An index outside 1 to 7 does nothing.
	/// </summary>
	void runAniFadeInMemberBack(int index){
		Hashtable tableScaleUp = new Hashtable();
		tableScaleUp.Add("scale", new Vector3(1.3f, 1.3f, 1f));
		tableScaleUp.Add("time", 0.5f);
		tableScaleUp.Add("EaseType", iTween.EaseType.linear);
		
		Hashtable tableFadeOut = new Hashtable();
		tableFadeOut.Add("alpha", 0f);
		tableFadeOut.Add("time", 0.5f);
		tableFadeOut.Add("EaseType", iTween.EaseType.linear);
		

		if(index == 1)
		{
			imgMemberBack1.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack1.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack1.gameObject, tableFadeOut);
		}
		else if(index == 2)
		{
			imgMemberBack2.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack2.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack2.gameObject, tableFadeOut);
		}
		else if(index == 3)
		{
			imgMemberBack3.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack3.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack3.gameObject, tableFadeOut);
		}
		else if(index == 4)
		{
			imgMemberBack4.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack4.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack4.gameObject, tableFadeOut);
		}
		else if(index == 5)
		{
			imgMemberBack5.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack5.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack5.gameObject, tableFadeOut);
		}
		else if(index == 6)
		{
			imgMemberBack6.gameObject.SetActive(true);
			iTween.ScaleTo(imgMemberBack6.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack6.gameObject, tableFadeOut);
		}
		else if(index == 7)
		{
			imgMemberBack7.gameObject.SetActive (true);
			iTween.ScaleTo(imgMemberBack7.gameObject, tableScaleUp);
			iTween.FadeTo(imgMemberBack7.gameObject, tableFadeOut);
		}
	}

	/// <summary>
	/// The black overlay fades out over 0.5 s. The white overlay fades in over 0.2 s, then a second
	/// tween fades it out after a 0.2 s delay. That second tween ends at about 0.7 s and calls
	/// runAniStep2.
	/// </summary>
	private void runAniStep1() {

		Hashtable tableAni = new Hashtable();
		tableAni.Add("alpha", 0f);
		tableAni.Add("time", 0.5f);
		tableAni.Add("delay", 0f);
		tableAni.Add("EaseType", iTween.EaseType.linear);
		iTween.FadeTo(imgBlack.gameObject, tableAni);

		Hashtable tableWhiteFadeIn = new Hashtable();
		tableWhiteFadeIn.Add("alpha", 1f);
		tableWhiteFadeIn.Add("time", 0.2f);
		tableWhiteFadeIn.Add("delay", 0f);
		tableWhiteFadeIn.Add("EaseType", iTween.EaseType.linear);
		iTween.FadeTo(imgWhite.gameObject, tableWhiteFadeIn);

		Hashtable tableWhiteFadeOut = new Hashtable();
		tableWhiteFadeOut.Add("alpha", 0f);
		tableWhiteFadeOut.Add("time", 0.5f);
		tableWhiteFadeOut.Add("delay", 0.2f);
		tableWhiteFadeOut.Add("EaseType", iTween.EaseType.linear);
		tableWhiteFadeOut.Add("oncomplete", "runAniStep2");
		tableWhiteFadeOut.Add("oncompletetarget", gameObject);
		iTween.FadeTo(imgWhite.gameObject, tableWhiteFadeOut);
	}

	/// <summary>
	/// Last step of the intro chain: it leaves the login view visible.
	/// </summary>
	private void runAniStep2() {


		
		viewDownload.SetActive (false);
		
		viewCreate.SetActive (false);
		viewLogin.SetActive (true);
		
	}
}
