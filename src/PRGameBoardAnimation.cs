/*
 * Runs an endless two-board slideshow over Sources: one board slides off in a 3-second iTween
 * move, then a crossfade brings the other board in with the next sprite, and the roles alternate.
 * Update drives a state machine whose idle state -1 is left only when iTween calls EndAnim, which
 * also flips enableBoard_1 to choose which board is shown next.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameBoardAnimation : MonoBehaviour
{
	public RectTransform ImgBoard_1;
	public RectTransform ImgBoard_2;
	public Sprite[] Sources;

    public int Speed = 30;

	private Image img_1;
	private Image img_2;

	private int state = 0;
	private bool enableBoard_1 = true;

	private int idx;
	private int opa_step;


	Vector2 vec2_Zero;
	Vector2 vec2_Pt1;
	Vector2 vec2_Pt2;
	Vector3 vec3_Pt1;

	Vector4 vec4_color1;


	// Use this for initialization
	void Start ()
	{
		img_1 = ImgBoard_1.GetComponent<Image> ();
		img_2 = ImgBoard_2.GetComponent<Image> ();

		// img_2 starts on the sprite after img_1's (the same one when Sources has a single entry),
		// and idx returns to 0 so state 1 advances from board 1's sprite.
		idx = 0;
		img_1.sprite = Sources [idx];
		idx++;
		if (idx > Sources.Length - 1) {	idx = 0;}
		img_2.sprite = Sources [idx];
		idx--;


		enableBoard_1 = true;


		vec2_Zero = Vector2.zero;
		vec2_Pt1 = new Vector2(-140f,0);
		vec2_Pt2 = new Vector2 (140f, 0);
		vec3_Pt1 = new Vector3 (320f, 0, 0);

		vec4_color1 = new Vector4 (1f, 1f, 1f, 0f);
	}
	 
	// Update is called once per frame
	void Update ()
	{
		switch (state) {

		case 0:
			ImgBoard_1.gameObject.SetActive (true);
			ImgBoard_2.gameObject.SetActive (false);

			ImgBoard_1.anchoredPosition = vec2_Zero;
			iTween.MoveTo (ImgBoard_1.gameObject, iTween.Hash (
					"islocal", true,
					"oncompletetarget", gameObject,
					"oncomplete", "EndAnim",
					"x", -320,
					"time", 3f,
					"easetype", iTween.EaseType.linear));
			state = -1;
			break;

		case 1:
			ImgBoard_1.gameObject.SetActive (true);
			ImgBoard_2.gameObject.SetActive (true);

			// false means board 1 has just slid left, so board 2 gets the next sprite, is made
			// transparent and centred, while board 1 sits at -140.
			if (enableBoard_1 == false) {
				idx++;
				if (idx > Sources.Length - 1) {	idx = 0;}
				img_2.sprite = Sources [idx];

				img_2.color = vec4_color1;

				ImgBoard_1.anchoredPosition = vec2_Pt1;
				ImgBoard_2.anchoredPosition = vec2_Zero;

			} else {
				idx++;
				if (idx > Sources.Length - 1) {	idx = 0;}
				img_1.sprite = Sources [idx];

				img_1.color = vec4_color1;


				ImgBoard_1.anchoredPosition = vec2_Zero;
				ImgBoard_2.anchoredPosition = vec2_Pt2;
			}
			state = 10;
			break;

		case 10:
			// p runs from 0 to 1 over Speed+1 frames; with Speed 30, step 15 gives both boards
			// alpha 0.5.
			float p = (float) opa_step / (float) Speed;

			if (enableBoard_1 == false) {
				// fade out img1
				Color c1 = img_1.color;
				c1.a = 1 - p;
				img_1.color = c1;

				Color c2 = img_2.color;
				c2.a = p;
				img_2.color = c2;
			} else {
				Color c1 = img_1.color;
				c1.a = p;
				img_1.color = c1;

				Color c2 = img_2.color;
				c2.a = 1 - p;
				img_2.color = c2;
			}

			opa_step++;
			if (opa_step > Speed) {
				opa_step = 0;
				// After fading to board 2 it slides right (state 2); after fading back to board 1
				// it slides left again (state 0).
				if (enableBoard_1 == false) {
					state = 2;
				}	
				else {
					state = 0;
			}
			}

			break;

		case 2:
			ImgBoard_1.gameObject.SetActive (false);
			ImgBoard_2.gameObject.SetActive (true);

			ImgBoard_2.anchoredPosition = vec2_Zero;
			iTween.MoveTo (ImgBoard_2.gameObject, iTween.Hash (
					"islocal", true,
					"oncompletetarget", gameObject,
					"oncomplete", "EndAnim",
					"position", vec3_Pt1,
					"time", 3f,
					"easetype", iTween.EaseType.linear));
			state = -1;
			break;
		}
	}


	public void EndAnim()
	{
		state = 1;
		enableBoard_1 = !enableBoard_1;
	}


	void OnDestroy()
	{
		ImgBoard_1 = null;
		ImgBoard_2 = null;
		for (int i = 0; i < Sources.Length; i++)
		{
			Sources[i] = null;
		}
	}
}
