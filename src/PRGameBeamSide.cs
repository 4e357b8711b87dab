/*
 * Makes a UI Image twinkle: it waits a random number of frames (none at first when Immediately is
 * set), fades in and back out, then waits again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PRGameBeamSide : MonoBehaviour
{
    public bool Immediately = false;

	private int step;
	private int random;
	private int opacity;
	private Image image;
	private Vector4 _color ;
	
    public int Speed =30; 
	void Start ()
	{
		step = 0;
		random = Random.Range (0, 120);

		opacity = -1;

		image = GetComponent<Image> ();
		image.color = new Color (1, 1, 1, 0);
		_color = new Color (1, 1, 1, 1); 

		if (Immediately) {
			random = 0;
		}

		
	}

	void Update ()
	{
        if (opacity < 0)
        {
            if (step++ > random)
            {
                step = 0;
                random = Random.Range(0, 120);
                opacity = 0;
            }
        }
		if (opacity > -1) {
			// PingPong maps opacity 0..2*Speed to alpha 0 up to 1 and back; with Speed 30, opacity
			// 45 gives 15/30 = 0.5, and -1 marks the waiting phase.
			float n = Mathf.PingPong (opacity++, Speed);
			_color.w = n / Speed; 
			image.color = _color;

		

			if (opacity > Speed * 2) {
				opacity = -1;
            }
		}
	}

	void OnDestroy()
	{
	}

}
