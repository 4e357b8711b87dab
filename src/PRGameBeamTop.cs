/*
 * Rocks a UI element about its z axis between 0 and 45 degrees, tilted negative when IsClockwise,
 * after giving it a random width scale of 0.6 to 1.
 */
using UnityEngine;

public class PRGameBeamTop : MonoBehaviour
{
    private int count;
    private bool isReverse;
    private RectTransform trans;
	public bool IsClockwise = true;
	private float angleX;
	private Vector3 rotateVec;
    void Start ()
    {
		isReverse = false;

        count = 0;
        trans = GetComponent<RectTransform>() ;
        float x = Random.Range(0.6f, 1f);
        trans.localScale = new Vector3(x,1,1); 

		rotateVec = new Vector3(0, 0, 0);

		// The 5-frame head start keeps clockwise elements out of step with counter-clockwise ones.
		if (IsClockwise)
			count = 5;
		else
			count = 0;


	}

	void Update ()
    {
		if (count > 90)
        {
            count = 0;
        }

		float angle;
		angle = trans.localRotation.z;
		angle = Mathf.PingPong(count++, 45);

		angle = IsClockwise ? -angle : angle;

		rotateVec.z = angle;

		trans.localRotation = Quaternion.Euler( rotateVec);
	}

	void OnDestroy()
	{
		trans = null;
	}
}
