/*
 * Spawns short-lived twinkling stars at random points inside the hidden RandomRect area, one about
 * every 32 to 61 frames, each a child Image that PRGameBeamSide fades in and out and that is
 * destroyed after 3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameEffectStar : MonoBehaviour
{
	public Sprite[] EffectStar;
	public RectTransform RandomRect;
	
	private int step;
	private int idx;

	// Use this for initialization
	void Start ()
	{
		step = 0;
		idx = Random.Range (30, 60);

		RandomRect.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (step++ > idx) {
			step = 0;
			idx = Random.Range (30, 60);


			GameObject star = new GameObject ();
			star.transform.parent = gameObject.transform;
			
			// The flash behaviour is added before the Image, which works because its Start runs
			// later, before its first Update.
			star.AddComponent<PRGameBeamSide> ().Immediately = true;

            float halfX = RandomRect.sizeDelta.x / 2;
			float halfY = RandomRect.sizeDelta.y / 2;

			Vector3 vec3 = Vector3.zero;
			vec3.x = Random.Range (RandomRect.anchoredPosition.x - halfX, RandomRect.anchoredPosition.x + halfX);
			vec3.y = Random.Range (RandomRect.anchoredPosition.y - halfY, RandomRect.anchoredPosition.y + halfY);

			RectTransform t = star.AddComponent<RectTransform> ();
			t.localScale = Vector3.one;
			
			t.anchoredPosition3D = vec3;

			Image image = star.AddComponent<Image> ();

            int rand = 1;
            // r covers 0..10, so EffectStar[0] is picked 1 time in 11 and EffectStar[1] otherwise;
            // the array needs at least two sprites.
            int r = Random.Range (0, 11);
			if (r == 10) {
                rand = 0;
            }

            image.sprite = EffectStar[rand];
            image.SetNativeSize ();

            star.name = EffectStar [rand].name;
			Destroy (star, 3);
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < EffectStar.Length; i++)
		{
			EffectStar[i] = null;
		}
		RandomRect = null;
	}
}
