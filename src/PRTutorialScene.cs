/*
 * Runs a scripted tutorial as a state machine keyed by tutorial_step, and also animates a
 * scrolling backdrop, rail texture and drifting particles on every physics tick. Awake reads the
 * saved step from PRAccount. FixedUpdate turns a starting step (1, 2, 3 or 6) into an entry step
 * that NextAnimation handles. NextAnimation then moves one step per call: each case writes the
 * next step, then shows the dialog or spotlights a target through the depth mask. Calls to
 * NextAnimation come from iTween oncomplete callbacks, one-shot dTimer coroutines and outside
 * callers. StartAnimation handles named keys, and EnterNickname posts the chosen nickname to the
 * server.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PRTutorialScene : MonoBehaviour {

	/// <summary>
	/// Base rise rate for particles. Each tick it is divided by a random 2.5 to 4 and scaled by
	/// deltaTime, so with a 0.02 s step a particle climbs (int)(0.02*300)=6 down to
	/// (int)(0.02*187.5)=3 units.
	/// </summary>
	private const int Speed = 750;

	public RectTransform Background;
	/// <summary>
	/// Each particle needs an Image component, because its alpha is rewritten every tick.
	/// </summary>
	public RectTransform[] Particles;
	/// <summary>
	/// Step 13 turns on and fades in indices 0, 1 and 2 by position, so the array needs at least
	/// three entries. Awake hides all of them first.
	/// </summary>
	public RectTransform[] Hole;

	/// <summary>
	/// The canvas size is captured once in Awake and particles wrap against its height, so a later
	/// resize is not seen.
	/// </summary>
	Rect canvasRect;
	/// <summary>
	/// Scratch vectors. bg_vector carries the backdrop offset from tick to tick; pt_vector is
	/// refilled for each particle.
	/// </summary>
	Vector2 bg_vector = new Vector2();
	Vector2 pt_vector = new Vector2();

	/// <summary>
	/// Per-particle fade period in seconds, matched to Particles by index. Entries start at 0 and
	/// get 1 to 3 on the first tick; since they never fall under 0.5 again, each particle keeps
	/// that period.
	/// </summary>
	float[] particleOpacity;
	float[] holeOpacity;

	/// <summary>
	/// Static, so it outlives scene reloads. It is set only when starting at step 1, and
	/// FixedUpdate acts on steps 2, 3 and 6 only while it is true.
	/// </summary>
	private static bool _firstPlay = false;

	[Space(10)]
	public GameObject Dialog;
	/// <summary>
	/// Root of the nickname form. It is destroyed in FixedUpdate steps 2, 3 and 6 and in the
	/// EnterNickname callback.
	/// </summary>
	public GameObject Nickname;
	public DepthMaskLayer _DepthMaskLayer;
	public Transform Rail;
	public Renderer[] RailMeshRenderer;
	public Transform Rail_Rinne;
	public Transform Rail_Particle;
	public GameObject Anim;
	public GameObject UI;

	/// <summary>
	/// Texture offset for the rail meshes; only y moves, looping from 0 to 1.
	/// </summary>
	private Vector2 _scrollYPos = new Vector2(0, 0);

	private static PRTutorialScene _instance = null;

	/// <summary>
	/// Lazy lookup. It searches the scene while the cache compares equal to null, which Unity's
	/// overload also reports for a destroyed object. It returns null when no instance exists.
	/// </summary>
	public static PRTutorialScene Instance {
		
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PRTutorialScene> ();
			}	
			return _instance;
		}
	}

	/// <summary>
	/// Current tutorial state. Values are not in time order: 21 goes to 121, then 122, then 22. A
	/// value with no case in NextAnimation does nothing there.
	/// </summary>
	public int tutorial_step {
		get { return _tutorial_step; }
		set { _tutorial_step = value; }
	}

	private int _tutorial_step;

	/// <summary>
	/// Re-fetched before each use. Disabling it blocks UI input during the card reveal and the
	/// reward ring steps.
	/// </summary>
	private UnityEngine.EventSystems.EventSystem eventSystem;

	void Awake () {

		canvasRect = dCanvas.rect;
		particleOpacity = new float[Particles.Length];
		holeOpacity = new float[Hole.Length];

		// Start with only the dialog showing. The UI root, depth mask and holes stay off until
		// later steps turn them on.
		Dialog.SetActive (true);
		UI.SetActive (false);
		_DepthMaskLayer.SetEnable (false);

		foreach (var item in Hole) {
			item.gameObject.SetActive (false);
		}

		// Raise both rail objects by one sorting order so they draw above renderers still at their
		// old order.
		Rail_Rinne.renderer.sortingOrder++;
		Rail_Particle.renderer.sortingOrder++;

		// Seeds the state machine from the account; FixedUpdate reads it on the next tick.
		tutorial_step = PRAccount.Instance.TutorialStep;
	}
	
	void FixedUpdate () {

		// The backdrop rises 50 units per second and snaps back once past 1281, about every 25.6
		// s.
		bg_vector.y += Time.deltaTime * 50;
		Background.anchoredPosition = bg_vector;

		if (bg_vector.y > 1281) {
			bg_vector.y = 0;
		}

		// At 0.12 per second the offset loops about every 8.3 s, and every rail material gets the
		// same offset.
		_scrollYPos.y += Time.deltaTime * 0.12f;
		if (_scrollYPos.y > 1.0f) {
			_scrollYPos.y = 0;
		}

		foreach (Renderer item in RailMeshRenderer) {
			item.material.mainTextureOffset = _scrollYPos;
		}

		int count = 0;
		foreach(var item in Particles){
		
			pt_vector.x = item.anchoredPosition.x;
			// The divisor is drawn again for each particle on each tick, so speed jitters. The int
			// cast drops the fraction.
			int y = (int)(Time.deltaTime * (Speed / UnityEngine.Random.Range (2.5f, 4f)));
			pt_vector.y = item.anchoredPosition.y + y;

			// Past the top edge a particle restarts at minus half the height plus this tick's
			// step. For example, a height of 1280 and a step of 5 gives -635.
			if (pt_vector.y > canvasRect.height) {
				pt_vector.y = (-canvasRect.height / 2) + y;
			}
			item.anchoredPosition = pt_vector;	

			if (particleOpacity [count] < 0.5f) {
				
				particleOpacity [count] = UnityEngine.Random.Range (1.0f, 3.0f);
			}

			// PingPong over period p rises from 0 to p and back every 2p seconds, and dividing by
			// p maps that to alpha 0 to 1. For example, p 2 at Time.time 3 gives 1/2 = 0.5.
			float value = Mathf.PingPong (Time.time, particleOpacity [count]);  
			item.GetComponent<Image> ().color = new Color (1f, 1f, 1f, (value / particleOpacity [count]));

			count++;
		}

		// Only entry steps are handled here. Each case moves the step out of this set, so it runs
		// once.
		switch(tutorial_step){
		
			// Fresh start: plays the intro music, hides the dialog, UI and nickname path, and
			// shows the rail and animation objects.
			case 1 : tutorial_step = 11; _firstPlay = true;  PRUISound.Instance.PlayTutorialMusic("start_1"); 
				Dialog.GetComponent<PRScriptLayout> ().PlayOnAwake = false; Dialog.SetActive(false); UI.SetActive (false);
				Rail.gameObject.SetActive (true); Rail_Rinne.gameObject.SetActive (true); Anim.SetActive(true);

				Rail.localPosition = new Vector3 ( 0, 0, 25 );
				Rail_Rinne.localPosition = new Vector3 ( 0, 2.3f, 20 );
				
				// The rail travels from z 25 to -1 in 1.5 s. iTween then calls NextAnimation on
				// this object, which handles step 11.
				iTween.MoveTo (Rail.gameObject, iTween.Hash ("z", -1, "islocal", true, "time", 1.5f, 
					"easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete"
					, "NextAnimation" ));
				break;

			case 2 : 

				// Resume at the nickname form. The script jumps to index 16 and advances, and the
				// step becomes 20, so the next NextAnimation call starts the card reveal.
				if ( _firstPlay == true) {
					tutorial_step = 20;		
					Destroy(Nickname);
					Rail.gameObject.SetActive (false);
					Anim.SetActive(false);
					Dialog.SetActive (true); UI.SetActive (true); Nickname.SetActive (true);

					Dialog .GetComponent<PRScriptLayout> ().SetScriptIndex (16);
					Dialog .GetComponent<PRScriptLayout> ().nextScript ();

					GameObject.Find ("Script/Hide").GetComponent<Image> ().color = new Color (0, 0, 0, 255);
				}
				break;

			case 3: case 6:

				// Resume points 3 and 6 map to NextAnimation steps 25 and 41. The intro objects
				// are dropped and only the UI is shown.
				if ( _firstPlay == true) {

					if(tutorial_step == 3 ){
						tutorial_step = 25;
					}

					else if(tutorial_step == 6 ){
						tutorial_step = 41;
					}

					UI.SetActive (true);
					Destroy( Nickname); 
					Anim.SetActive (false);
					Rail.gameObject.SetActive (false);

				}
				break;
		}
	}

	/// <summary>
	/// Handles one named key. Every call clears the mask list, so an unknown key only clears and
	/// logs. The start_ keys hide the dialog and spotlight one object found by name; end_result and
	/// the script_ keys turn the mask off and resume the dialog with next_script.
	/// </summary>
	public void StartAnimation(string key) {

		var mask = _DepthMaskLayer;
		mask.Clear ();

		Debug.Log ("StartAnimation : " + key);

		if (key == "clear") {

			// Removes the card and the white backing built in NextAnimation step 20, found by the
			// names given there. Either may already be gone.
			GameObject gameObject = GameObject.Find("tutorial_1_1_1");
			if (gameObject != null) {
				Destroy (gameObject);
			}
			gameObject = GameObject.Find("tutorial_white");
			if (gameObject != null) {
				Destroy (gameObject);
			}

			Dialog.SetActive (false);
			Rail.gameObject.SetActive (false);
			Anim.SetActive (false);

		} 

		else if (key == ("clear_mask")) {
			_DepthMaskLayer.Clear ();
		}

		else if (key == ("ignore_enable")) {
			// Turns the mask off and sets IgnoreDisable. ignore_disable below reverses both and
			// redraws.
			_DepthMaskLayer.SetEnable (false);
			_DepthMaskLayer.IgnoreDisable = true;
		}

		else if (key == ("ignore_disable")) {
			_DepthMaskLayer.SetEnable (true);
			_DepthMaskLayer.IgnoreDisable = false;
			_DepthMaskLayer.Invalidate ();
		}

		else if (key == ("play_game")) {
			// Music stops before the game loading scene replaces this one.
			PRUISound.Instance.stopMainMusic();
			Application.LoadLevel("PRGameLoadingScene");
		}

		else if (key == ("start_main")) {

			Dialog.SetActive (false);

			var tutorialObj = GameObject.Find ("tutorial_1_1_1");
			if (tutorialObj != null) {
				Destroy (tutorialObj);
			}
			tutorialObj = GameObject.Find ("tutorial_white");
			if (tutorialObj != null) {
				Destroy (tutorialObj);
			}

			// Input, disabled at NextAnimation step 20 for the card reveal, is enabled here.
			eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
			eventSystem.enabled = true;

			_DepthMaskLayer.SetEnable (true);

			// GameObject.Find sees only active objects, so btnPrism must be active when this key
			// arrives. The same holds for each button looked up by name below.
			GameObject btnPrism = GameObject.Find ("btnPrism"); 

			mask.AddMask (btnPrism);
			mask.Invalidate ();
		}

		else if (key == ("end_result")) { // 해당 마스크 숨기기. 

			_DepthMaskLayer.SetEnable (false);

			Dialog.SetActive (true);
			Dialog.GetComponent<PRScriptLayout> ().EventFinished ("next_script");
		}

		else if (key == ("start_card")) { // 해당 마스크 나타내기

			Dialog.SetActive (false);

			_DepthMaskLayer.SetEnable (true);

			GameObject btnCard = GameObject.Find ("btnCard"); 

			mask.AddMask (btnCard);
			mask.Invalidate ();

		}

		else if (key == ("script_deco")) { // 해당 마스크 숨기기. 
			_DepthMaskLayer.SetEnable (false);
			Dialog.SetActive (true);
			Dialog.GetComponent<PRScriptLayout> ().EventFinished ("next_script");
		}

		else if (key == ("start_deco")) { // 해당 마스크 나타내기

			Dialog.SetActive (false);

			_DepthMaskLayer.SetEnable (true);

			GameObject BtnDeco = GameObject.Find ("BtnDeco"); 

			mask.AddMask (BtnDeco);
			mask.Invalidate ();
		}

		else if (key == ("script_pet")) { // 해당 마스크 숨기기. 
			_DepthMaskLayer.SetEnable (false);
			Dialog.SetActive (true);
			Dialog.GetComponent<PRScriptLayout> ().EventFinished ("next_script");
		}

		else if (key == ("start_pet")) { // 해당 마스크 나타내기

			Dialog.SetActive (false);

			_DepthMaskLayer.SetEnable (true);

			GameObject BtnPets = GameObject.Find ("BtnPets"); 

			mask.AddMask (BtnPets);
			mask.Invalidate ();
		}

		else if (key == ("go_main")) { // 해당 마스크 다 숨기기. 
			_DepthMaskLayer.SetEnable (false);
			Dialog.SetActive (true);

			// next_script is held back until the animated call has added the main view.
			PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MAIN, true, delegate(GameObject obj) {

				Dialog.GetComponent<PRScriptLayout> ().EventFinished ("next_script");

			});
		}

		else if (key == ("start_evolve")) { // 해당 마스크 나타내기

			Dialog.SetActive (false);

			_DepthMaskLayer.SetEnable (true);

			mask.Clear ();

			GameObject BtnEvolve = GameObject.Find ("BtnEvolve"); 
			mask.AddMask (BtnEvolve);
			mask.Invalidate ();
		}

		else if (key == ("start_gacha")) { // 해당 마스크 나타내기
			
			Dialog.SetActive (false);
			_DepthMaskLayer.SetEnable (true);

			mask.Clear ();

			// The recruit button is looked up by its object name, Button-2.
			GameObject BtnRecruit = GameObject.Find ("Button-2"); 

			mask.AddMask (BtnRecruit);
			mask.Invalidate ();
		}

		else if (key == ("go_gacha")) { 
		
			// Rebuilds the screen from a bare main view, then reuses start_gacha to spotlight the
			// recruit button.
			PRUI.Instance.removeAllView ();
			PRUI.Instance.removeAllPopup ();
			PRUI.Instance.AddView ("PRMainView", true);
			StartAnimation ("start_gacha");
		}

		else if (key == ("tutorial_end")) { // 튜토리얼 끝

			_DepthMaskLayer.SetEnable (false);
			Dialog.SetActive (false);

			// Reports the final step to the server. Nothing in the callback runs unless the status
			// is 1; for any other status the dialog and mask stay hidden.
			JObject json = new JObject ();
			json ["step"] = 12;

			MSHttpPost.Post (MS.URL ("tutorial"), json, delegate(int status, JObject json2) {

				if (status == 1) {

					PRUI.Instance.removeAllPopup();
					// Cleanup waits for the main view animation. The tutorial asset bundle is
					// unloaded before PRUIScene is loaded.
					PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MAIN, true, delegate(GameObject obj) {
						PRUI.Instance.removeAllView();
						PRUI.Instance.removeAllPopup();
						PRCatalog.Instance.ClearGameData();
						PRUISound.Instance.isLoginPlayBgm = true;
						PRApplication.IsResultView = false; 

						dAssetBundle.UnloadAsset( "tutorial", true );
						Application.LoadLevel("PRUIScene");

					});

				}  
			}); 
		} 
	}
	   
	/// <summary>
	/// Moves the tutorial forward one step per call. The mask list is cleared first, so a step that
	/// spotlights something must add its targets again and call Invalidate after the adds. Each
	/// case writes the next step before its work, so a tween or timer callback started inside it
	/// lands on the following case.
	/// </summary>
	public void NextAnimation() {

		var mask = _DepthMaskLayer;
		mask.Clear ();

		PRScriptLayout script = Dialog.GetComponent<PRScriptLayout> ();

		dLog.Debug ("NextAnimation : " + tutorial_step);

		switch(tutorial_step){
		
			// Step 11 comes from the rail tween of step 1. Rinne waits 0.5 s, eases to z 5 over
			// 5.5 s, then calls back for step 12.
			case 11 : tutorial_step = 12;  
				iTween.MoveTo (Rail_Rinne.gameObject, iTween.Hash (
					"delay", 0.5f,"z", 5, "islocal", true, "time", 5.5f, 
					"easetype", iTween.EaseType.easeOutExpo, "oncompletetarget", gameObject, "oncomplete"
					, "NextAnimation" )); break;
			
			case 12 : tutorial_step = 13; 
				Dialog.SetActive (true); 
				script.nextScript ();
				break;

			// Swaps Rinne's texture for one from Resources and fades the three holes in at 0.3,
			// 0.5 and 0.7 s. The 1 s shake starts at 0.5 s and calls back for step 14.
			case 13 : tutorial_step = 14; PRUISound.Instance.PlayTutorialMusic("start_2"); 
				Rail_Rinne.GetComponent<MeshRenderer> ().material.SetTexture ("_MainTex", Resources.Load<Texture2D> ("Tutorial/rinne_2"));
				Dialog.SetActive (false);
				Hole [0].gameObject.SetActive (true);
				Hole [1].gameObject.SetActive (true);
				Hole [2].gameObject.SetActive (true);

				iTween.FadeTo (Hole[0].gameObject, iTween.Hash ("delay", 0.3f,"alpha", 1f, "time", 0.3f, "easetype", iTween.EaseType.linear));
				iTween.FadeTo (Hole[1].gameObject, iTween.Hash ("delay", 0.5f, "alpha", 1f, "time", 0.2f, "easetype", iTween.EaseType.linear));
				iTween.FadeTo (Hole[2].gameObject, iTween.Hash ("delay", 0.7f, "alpha", 1f, "time", 0.3f, "easetype", iTween.EaseType.linear));
				iTween.ShakePosition (Rail.gameObject, iTween.Hash("delay", 0.5f, "time", 1,"islocal", true, "amount", new Vector3(1, 1, 0),"oncompletetarget", 
					gameObject, "oncomplete", "NextAnimation"));
			break;
			
			case 14 : tutorial_step = 15; 
				Dialog.SetActive (true); 
				script.EventFinished ("custom_broken_rainbow");
				script.nextScript ();
			break;
			
			case 15 : tutorial_step = 16; 
				Dialog.SetActive (false);
				// Fades only the direct children of Rail named Plane; other children keep their
				// alpha.
				for (int i = 0; i < Rail.transform.childCount; i++) {

					Transform child = Rail.GetChild (i);		
					if (child.name == "Plane") {
						iTween.FadeTo (child.gameObject, iTween.Hash ("alpha", 0, "time", 1f, "easetype", iTween.EaseType.linear));
					}
				}

				// None of these tweens has an oncomplete, so step 16 is not started from here. The
				// fade begins at 1.5 s, so Rinne is gone by 2.5 s while the 7 s spin goes on.
				iTween.RotateTo (Rail_Rinne.gameObject, iTween.Hash ("x", 360, "y", 180, "z", 180, 
					"islocal", true, "time", 7f, "easetype", iTween.EaseType.linear));
				iTween.ScaleTo (Rail_Rinne.gameObject, iTween.Hash ("scale", new Vector3(0.0575f, 0.100f, 0.100f), "time", 2.5f, "easetype", iTween.EaseType.linear));

				iTween.FadeTo (Rail_Rinne.gameObject, iTween.Hash ("alpha", 0, "delay", 1.5f ,"time", 1f, "easetype", iTween.EaseType.easeInSine));

				script.EventFinished ("custom_fall_rinne_end");
			break;

			// Shows the nickname form and hides the main canvas. EnterNickname turns the canvas
			// back on and clears IgnoreDisable.
			case 16 : tutorial_step = 20; 
				mask.IgnoreDisable = true;
				Rail.gameObject.SetActive( false );
				Anim.SetActive(false);
				Dialog.SetActive (false); 
				UI.SetActive (true); 
				Nickname.SetActive (true );
				PRUI.Instance.MainCanvas.gameObject.SetActive(false); 
				break;
			
			case 20 : PRUISound.Instance.playMainMusic(); tutorial_step = 21; 
				Dialog.SetActive (false);  Anim.SetActive(false);
				UI.SetActive (true);

				// Input is blocked during the reveal; StartAnimation start_main enables it again.
				eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
				eventSystem.enabled = false;
					
				// The card starts at half scale and springs to full size in 0.8 s. The white
				// sliced backing grows from 0.5 to 1.2 by 1.1, then fades out over 1 s starting at
				// 0.8 s.
				GameObject obj = PRDeck.Instance.GetConstCard( "1_1_1").GetImage(false);
				obj.name = "tutorial_1_1_1";
				obj.transform.SetParent(UI.transform, false);
				obj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
					
				GameObject g = new GameObject();
				g.name = "tutorial_white";
				g.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				RectTransform rect = g.AddComponent<RectTransform>();
				rect.sizeDelta = new Vector2 (648, 1150); 
				Image img = g.AddComponent<Image>();
				img.sprite = Resources.Load<Sprite>("img_gacha_card_extend"); 
				img.type = Image.Type.Sliced; 
					
				g.transform.SetParent(UI.transform, false);
					
				iTween.ScaleTo (obj, iTween.Hash ("scale", new Vector3(1f, 1f, 1f), "time", 0.8f, "delay", 0f, "easetype", iTween.EaseType.easeOutBack));
				iTween.ScaleTo (g, iTween.Hash ("scale", new Vector3(1.2f, 1.1f, 1.1f), "time", 0.8f, "delay", 0f, "easetype", iTween.EaseType.easeOutBack));
				iTween.FadeTo (g, iTween.Hash ("alpha", 0, "delay", 0.8f, "time", 1f, "easetype", iTween.EaseType.linear));
					
				// A one-shot 2 s timer reopens the dialog just after the backing fade ends at 1.8
				// s.
				dTimer _timer = new dTimer (2.0f, false, delegate(int repeatCount, dTimer runTimer) {					 
					Dialog.SetActive (true); 
					script.EventFinished ("next_script");	
				});
				StartCoroutine (_timer.Start ());

			break;

			// From here most steps come in pairs: one shows the dialog and fires next_script with
			// the mask off, and the next hides the dialog and spotlights a target.
			case 21: tutorial_step = 121; 
				Dialog.SetActive (true); 
				_DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");	
			break;

			case 121: tutorial_step = 122; 
				Dialog.SetActive (false); 
				
				_DepthMaskLayer.SetEnable (true);

				// x[0] is whichever PRShowCell the search lists first. At least one cell with a
				// btnPlay child must exist, or the indexing or the FindChild chain throws.
				PRShowCell[] x = FindObjectsOfType<PRShowCell>(); 

				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(x[0].gameObject);   mask.AddMask(x[0].transform.FindChild("btnPlay").gameObject); 
				mask.Invalidate();

			break;

			case 122: tutorial_step = 22; 
				Dialog.SetActive (true); 
				_DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 22: tutorial_step = 123; Dialog.SetActive (false); 
			// Needs at least one friend cell with an imgBg child.
			PRShowFriendCell[] firstFriendCells = FindObjectsOfType<PRShowFriendCell>(); 

				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(firstFriendCells[0].gameObject);   mask.AddMask(firstFriendCells[0].transform.FindChild("imgBg").gameObject); 
				mask.Invalidate();

			break;

			case 123: tutorial_step = 23; 
				Dialog.SetActive (true); 
				_DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 23: tutorial_step = 24; 
				Dialog.SetActive (false); _DepthMaskLayer.SetEnable (true);
				mask.Clear(); mask.AddMask (GameObject.Find ("btnPlay")); mask.Invalidate();
			break;

			case 24: tutorial_step = 25; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
				script.PlayOnAwake = false;
			break;

			// Step 25 is also the resume target of FixedUpdate step 3. It jumps the script to
			// index 28 before advancing.
			case 25: tutorial_step = 26; Dialog.SetActive (true); 
					script.SetScriptIndex (28); script.nextScript ();
				
			break;

			case 26: tutorial_step = 27; Dialog.SetActive (false); 
				// Presses the score view's next button in code, so a PRResultScoreView must exist.
				FindObjectOfType<PRResultScoreView>().btnNextTouch();
				
			break;

			case 27: tutorial_step = 28; 
				Dialog.SetActive (true); script.EventFinished ("next_script");
			break;

			// Closes the level-up popup, moves the score view on, then blocks input until the
			// reward ring step turns it back on.
			case 28: tutorial_step = 129; Dialog.SetActive (false); 
				FindObjectOfType<PRResultLevelupPopup>().btnOkTouch();
				FindObjectOfType<PRResultScoreView>().btnNextTouch();
				
				eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
				eventSystem.enabled = false;
			break;

			case 129: tutorial_step = 29; Dialog.SetActive (false); 

			// The ring is placed at the first reward cell's world position and reparented with
			// worldPositionStays true so it stays there. It is pushed 50 render-queue slots later
			// on the UI sorting layer so it draws over the UI.
			GameObject ring = Instantiate( _DepthMaskLayer.Rings) as GameObject;


			ring.transform.position = FindObjectsOfType<PRResultRewardCell>()[0].gameObject.transform.position;
			ring.transform.SetParent(UI.transform, true);
			ring.GetComponent<ParticleRenderer> ().material.renderQueue = ring.GetComponent<ParticleRenderer> ().material.renderQueue + 50;
			ring.GetComponent<ParticleRenderer> ().sortingLayerName = "UI";
			ring.name = "tutorial_ring";
			// After 1.5 s input returns and NextAnimation runs step 29, which destroys the ring by
			// name.
			StartCoroutine (dTimer.Start (1.5f, false, delegate(int repeatCount, dTimer runTimer) {		
				eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
				eventSystem.enabled = true;
				NextAnimation ();
			}));
			break;

			case 29: tutorial_step = 130; Destroy(GameObject.Find ("tutorial_ring"));
				Dialog.SetActive (true); script.EventFinished ("next_script");
			break;

			case 130: tutorial_step = 30; _DepthMaskLayer.SetEnable(false); 
				Dialog.SetActive (true); script.EventFinished ("next_script");
			break;

			case 30: tutorial_step = 31; Dialog.SetActive (false);
				PRCardTableViewCell[] decoCells = FindObjectsOfType<PRCardTableViewCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				// The first table cell's thumbnail, its Image and its Btn are spotlit together;
				// all three paths must exist.
				mask.AddMask(decoCells[0].transform.FindChild("img/thumnail").gameObject);   mask.AddMask(decoCells[0].transform.FindChild("img/thumnail/Image").gameObject); 
				mask.AddMask(decoCells[0].transform.FindChild("Btn").gameObject); 
				mask.Invalidate();
			break;

			case 31: tutorial_step = 32; Dialog.SetActive (false); 
				// Find works only on active objects, so PRCardDialog must already be open with the
				// Btn_Select path present.
				GameObject btnSelect = GameObject.Find("PRCardDialog"); btnSelect = btnSelect.transform.FindChild("Panel/Pan_CardInfo/Btn_Select").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnSelect);   mask.Invalidate(); 
			break;

			case 32: tutorial_step = 33; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear();
				script.EventFinished ("next_script");
			break;

			case 33: tutorial_step = 134; Dialog.SetActive (false); 
				// Spotlights the Small part of the first item in the deco table, reached through
				// the item's generated name.
				GameObject stoneSmall = GameObject.Find("PRCardDecoTableView"); 
				stoneSmall = stoneSmall.transform.FindChild("Content/Content item at (0)").gameObject;
				stoneSmall = stoneSmall.transform.FindChild("Small").gameObject;
				
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(stoneSmall);   mask.Invalidate(); 
			break;

			case 134: tutorial_step = 34; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear();
				script.EventFinished ("next_script");
			break;

			case 34: tutorial_step = 35; Dialog.SetActive (false); 
				GameObject btnDeco = GameObject.Find("PRCardDecoView"); btnDeco = btnDeco.transform.FindChild("Pannel3/BtnDeco").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnDeco);  mask.Invalidate(); 
			break;
				
			// Quiet step: dialog and mask are off while the player uses the deco view.
			case 35: tutorial_step = 137; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
			break;
						
			case 137: tutorial_step = 138; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear();
				script.EventFinished ("next_script");
			break;

			case 138: tutorial_step = 37; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear();
				script.EventFinished ("next_script");
			break;

			case 37: tutorial_step = 38; Dialog.SetActive (false); 
				GameObject btnNormal = GameObject.Find("PRShowView"); btnNormal = btnNormal.transform.FindChild("viewButton/btnNormal").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnNormal);   mask.Invalidate(); 
			break;

			case 38: tutorial_step = 140; Dialog.SetActive (false); 
				PRShowCell[] songCells = FindObjectsOfType<PRShowCell>(); 

				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(songCells[0].gameObject);   mask.AddMask(songCells[0].transform.FindChild("btnPlay").gameObject); 
				mask.Invalidate();
			break;

			case 140: tutorial_step = 39; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear();
				script.EventFinished ("next_script");
			break;

			case 39: tutorial_step = 40; Dialog.SetActive (false); 
				PRShowFriendCell[] secondFriendCells = FindObjectsOfType<PRShowFriendCell>(); 

				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(secondFriendCells[0].gameObject);   mask.AddMask(secondFriendCells[0].transform.FindChild("imgBg").gameObject); 
				mask.Invalidate();
			break;

			case 40: tutorial_step = 41; Dialog.SetActive (false); 
				_DepthMaskLayer.SetEnable (true); 
				mask.Clear(); mask.AddMask (GameObject.Find ("btnPlay")); mask.Invalidate();
			break;

			// Step 41 is also the resume target of FixedUpdate step 6. IgnoreDisable stays on
			// through 142 and is cleared at 143.
			case 41: 
				_DepthMaskLayer.IgnoreDisable = true;
				tutorial_step = 142; Dialog.SetActive (false); 
				script.PlayOnAwake = false;
			break;
			// This step only blocks input. Step 143 shows the second ring and re-enables input
			// after 1.5 s, as in steps 28 to 29.
			case 142: tutorial_step = 143; 				
				eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
				eventSystem.enabled = false;
			break;

			case 143: tutorial_step = 42; _DepthMaskLayer.IgnoreDisable = false; Dialog.SetActive (false); 

				GameObject secondRing = Instantiate( _DepthMaskLayer.Rings) as GameObject;
				
				
				secondRing.transform.position = FindObjectsOfType<PRResultRewardCell>()[0].gameObject.transform.position;
				secondRing.transform.SetParent(UI.transform, true);
				secondRing.GetComponent<ParticleRenderer> ().material.renderQueue = secondRing.GetComponent<ParticleRenderer> ().material.renderQueue + 50;
				secondRing.GetComponent<ParticleRenderer> ().sortingLayerName = "UI";
				secondRing.name = "tutorial_ring";
				StartCoroutine (dTimer.Start (1.5f, false, delegate(int repeatCount, dTimer runTimer) {		
					eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem> ();
					eventSystem.enabled = true;
					NextAnimation ();
				}));
			break;

			case 42: tutorial_step = 43; 
				Destroy(GameObject.Find ("tutorial_ring"));
				Dialog.SetActive (true);_DepthMaskLayer.SetEnable (false); 
				// Jumps the script to index 53 before advancing.
				script.SetScriptIndex( 53); script.nextScript();
			break;

			case 43: tutorial_step = 44; 	_DepthMaskLayer.SetEnable (false); Dialog.SetActive (true); 
				script.EventFinished ("next_script");
			break;

			case 44: tutorial_step = 45; Dialog.SetActive (false); 
				PRCardTableViewCell[] petCells = FindObjectsOfType<PRCardTableViewCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(petCells[0].transform.FindChild("img/thumnail").gameObject);   mask.AddMask(petCells[0].transform.FindChild("img/thumnail/Image").gameObject); 
				mask.AddMask(petCells[0].transform.FindChild("Btn").gameObject); 
				mask.Invalidate();
			break;

			case 45: tutorial_step = 46; Dialog.SetActive (false); 
				GameObject btnEquip = GameObject.Find("PRCardDialog"); btnEquip = btnEquip.transform.FindChild("Panel/Pan_PetInfo/Btn_Equip").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnEquip);   mask.Invalidate(); 
			break;

			case 46: tutorial_step = 47; 
				Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				_DepthMaskLayer.Clear ();
				script.EventFinished ("next_script");
			break;

			case 47: tutorial_step = 48; Dialog.SetActive (false); 
				PRCardTableViewCell[] equipCells = FindObjectsOfType<PRCardTableViewCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(equipCells[0].transform.FindChild("img/thumnail").gameObject);   mask.AddMask(equipCells[0].transform.FindChild("img/thumnail/Image").gameObject); 
				mask.AddMask(equipCells[0].transform.FindChild("Btn").gameObject); 
				mask.Invalidate();
			break;

			case 48: tutorial_step = 49; Dialog.SetActive (false); 
				GameObject btnEquipOk = GameObject.Find("PRCardDialog"); btnEquipOk = btnEquipOk.transform.FindChild("Panel/Pan_Equip/Btn_OK").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnEquipOk);   mask.Invalidate(); 
			break;

			case 49: tutorial_step = 50; _DepthMaskLayer.SetEnable (false);
				Dialog.SetActive (false); 
			break;

			case 50: tutorial_step = 151; _DepthMaskLayer.SetEnable (false);
				Dialog.SetActive (true); 
				script.EventFinished ("next_script");
			break;
			case 151: tutorial_step = 51; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
				mask.Clear();
				// Calls onClicked(2) on the card result view directly, so that view must exist.
				PRCardResultView cardresult = FindObjectOfType<PRCardResultView>();
				cardresult.onClicked(2);	
			break;

			case 51: tutorial_step = 52; Dialog.SetActive (false); 
				PRCardTableViewCell[] petDecoCells = FindObjectsOfType<PRCardTableViewCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(petDecoCells[0].transform.FindChild("img/thumnail").gameObject);   mask.AddMask(petDecoCells[0].transform.FindChild("img/thumnail/Image").gameObject); 
				mask.AddMask(petDecoCells[0].transform.FindChild("Btn").gameObject); 
				mask.Invalidate();
			break;

			case 52: tutorial_step = 53; Dialog.SetActive (false); 
				GameObject btnPetDeco = GameObject.Find("PRCardDialog"); btnPetDeco = btnPetDeco.transform.FindChild("Panel/Pan_PetInfo/Btn_Deco").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnPetDeco);   mask.Invalidate(); 
			break;

			case 53: tutorial_step = 54; Dialog.SetActive (false); 
				GameObject btnDecoAgain = GameObject.Find("PRCardResultView"); btnDecoAgain = btnDecoAgain.transform.FindChild("Pan_Sub/BtnDeco").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnDecoAgain);   mask.Invalidate(); 
			break;

			case 54: tutorial_step = 55; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
			break;

			case 55: tutorial_step = 56; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
					script.EventFinished ("next_script");
			break;

			// Steps 56 and 57 each spotlight btnBack, so the back button is pressed twice. Each
			// time the target is whichever active btnBack Find returns.
			case 56: tutorial_step = 57; Dialog.SetActive (false); 
				_DepthMaskLayer.SetEnable (true);
				_DepthMaskLayer.IgnoreDisable = false;

				GameObject firstBack = GameObject.Find("btnBack"); 
				_DepthMaskLayer.SetEnable (true); 
				mask.Clear(); mask.AddMask(firstBack); 
				mask.Invalidate();
			break;

			case 57: tutorial_step = 158; Dialog.SetActive (false); 
				_DepthMaskLayer.SetEnable (true); 
				GameObject secondBack = GameObject.Find("btnBack"); 
				_DepthMaskLayer.SetEnable (true); 
				mask.Clear(); mask.AddMask(secondBack); 
				mask.Invalidate();
			break;
			case 158: tutorial_step = 159; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 159: tutorial_step = 58; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 58: tutorial_step = 59; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (true);
				PRCardTableViewCell[] evolveCells = FindObjectsOfType<PRCardTableViewCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(evolveCells[0].transform.FindChild("img/thumnail").gameObject);   mask.AddMask(evolveCells[0].transform.FindChild("img/thumnail/Image").gameObject); 
				mask.AddMask(evolveCells[0].transform.FindChild("Btn").gameObject); 
				mask.Invalidate();
			break;

			case 59: tutorial_step = 60; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 60: tutorial_step = 61; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (true);
				GameObject btnEvolve = GameObject.Find("PRCardEvolvePopup"); btnEvolve = btnEvolve.transform.FindChild("Panel/BtnOk").gameObject;
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();  mask.AddMask(btnEvolve);   mask.Invalidate(); 

			break;

			case 61: tutorial_step = 62; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
			break;

			// No case handles 63; this jump to 64 skips it.
			case 62: tutorial_step = 64; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				script.EventFinished ("next_script");
			break;

			case 64: tutorial_step = 65; Dialog.SetActive (false); 
				_DepthMaskLayer.SetEnable (true);
				PRRecruitCell[] recruitCells = FindObjectsOfType<PRRecruitCell>();
				_DepthMaskLayer.SetEnable (true);
				mask.Clear();
				mask.AddMask(recruitCells[0].transform.FindChild("Button-One").gameObject); 
				mask.Invalidate();
			break;

			case 65: tutorial_step = 66; Dialog.SetActive (false); _DepthMaskLayer.SetEnable (false);
			break;

			// Only advances the step; step 67 then fires the tutorial_end event on the script.
			case 66: tutorial_step = 67; 

			break;

			// Last handled step. There is no case for 68, so later calls only clear the mask and
			// log.
			case 67: tutorial_step = 68; Dialog.SetActive (true); _DepthMaskLayer.SetEnable (false);
				script.EventFinished ("tutorial_end");
			break;
		
		}
	}

	/// <summary>
	/// Sends the nickname with step 2. MSHttpPost runs the callback only on an accepted reply
	/// (status 1 or 25); a refused name gets its error dialog and the form stays open.
	/// </summary>
	public void EnterNickname(GameObject input){

		PRUISound.Instance.playEffect (PRUISound.Effect.Btn_sub);

		JObject json = new JObject();
		json ["step"] = 2;
		// The nickname is read from the Text component on the passed object and sent as it stands.
		json ["nick"] = input.GetComponent<Text> ().text;


		MSHttpPost.Post (MS.URL ("tutorial"), json, delegate(int status, JObject json2) {

			// The callback does not read status. It closes the form, clears IgnoreDisable,
			// restores the main canvas hidden at step 16, hides the tutorial UI and resumes the
			// dialog.
			Destroy(Nickname);
			_DepthMaskLayer.IgnoreDisable = false;
			PRUI.Instance.MainCanvas.gameObject.SetActive(true); 	
			UI.SetActive(false);	
			Dialog.SetActive(true);
			Dialog.GetComponent<PRScriptLayout>().EventFinished("next_script");
		}); 
	}
}
