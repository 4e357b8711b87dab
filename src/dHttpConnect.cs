/*
 * Loading overlay that binds its canvas to the main camera, hides its children for the first frame
 * and then shows them, and spins two indicator objects every frame.
 */
using UnityEngine;
using System.Collections;

public class dHttpConnect : MonoBehaviour
{
	public GameObject Loading_Ring;
	public GameObject Loading_PR;

	void Awake()
	{
		Canvas canvas = GetComponent<Canvas>();
		canvas.worldCamera = Camera.main;
	}

	IEnumerator Start()
	{
		setActiveForChild(false);

		// Waits exactly one frame before showing the children.
		yield return null;
		setActiveForChild(true);
	}
	
	void setActiveForChild( bool isVisible )
	{
		for( int i = 0 ; i < transform.childCount ; i++ )
		{
			transform.GetChild(i).gameObject.SetActive(isVisible);
		}
	}
	
	void Update()
	{
		// Scaled by deltaTime: 15 degrees per second around z for the ring and 150 around y for
		// the other object, at any frame rate.
		Loading_Ring.transform.Rotate(Vector3.forward, Time.deltaTime*15.0f);
		Loading_PR.transform.Rotate(Vector3.up, Time.deltaTime*150.0f);
	}
}
