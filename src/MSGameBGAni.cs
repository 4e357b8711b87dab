/*
 * Scrolls two background objects, found by name at start, by a fixed step every frame. BgAni1
 * moves by (-0.06, -0.03) until its x reaches -6, and BgAni2 moves by (-0.03, -0.06) until its y
 * does; each then snaps back to (6, 6, 10) and starts over.
 */
using UnityEngine;

public class MSGameBGAni : MonoBehaviour {

	private GameObject _BgAni1;
	private GameObject _BgAni2;
	private Vector3 mvPos1;
	private Vector3 mvPos2;

	private Vector3 mvInitPos1;
	private Vector3 mvInitPos2;
	private float speedValx = 0.06f;
	private float speedValy = 0.03f;

	// Use this for initialization
	void Start () {
		_BgAni1 = GameObject.Find("BgAni1");
		_BgAni2 = GameObject.Find("BgAni2");	

		mvPos1 = new Vector3(speedValx, speedValy, 0.0f);
		mvPos2 = new Vector3(speedValy, speedValx, 0.0f);

		mvInitPos1 = new Vector3(6.0f, 6.0f,10.0f);
		mvInitPos2 = new Vector3(6.0f,6.0f,10.0f);
	}
	
	// Update is called once per frame
	void Update () {
		// Steps are applied per frame, not scaled by time, so the scroll speed follows the frame
		// rate.
		if(_BgAni1.transform.position.x > -6.0f)
		{
			_BgAni1.transform.position -= mvPos1;
		}
		else
		{
			_BgAni1.transform.position = mvInitPos1;
		}

		if(_BgAni2.transform.position.y > -6.0f)
		{
			_BgAni2.transform.position -= mvPos2;
		}
		else
		{
			_BgAni2.transform.position = mvInitPos2;
		}
	}
	void OnDestroy(){
		_BgAni1 = null;
		_BgAni2 = null;
	}
}
