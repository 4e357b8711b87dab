/*
 * Flip-book animator that cycles an Image through AniSprite. It advances one frame each time more
 * than Speed seconds have accumulated and wraps back to the first frame.
 */
using UnityEngine;

public class dSpriteAnimator : MonoBehaviour {


    public Sprite[] AniSprite;
    public float Speed;
    //--
    private UnityEngine.UI.Image image;
    private int step = 0;
    private float anim = 0;

	// Use this for initialization
	void Start () {
        image = GetComponent<UnityEngine.UI.Image>();
	}
	
	// Update is called once per frame
	void Update () {
        anim += Time.deltaTime;
	    if (anim > Speed){
            anim = 0;
            image.sprite = AniSprite[step];
            step++;
            if (step > AniSprite.Length-1) { step = 0; }
        }
	}
}
