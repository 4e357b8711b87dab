using UnityEngine;

public class MSScreenAspect : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		changeAspect();
		
	}
	/// <summary>
	/// Forces the camera to a 2:3 aspect (800/1200 = 0.667) on every frame, whatever the screen's
	/// real ratio.
	/// </summary>
	void changeAspect()
	{
		float target_deviceAspectRatio = 800.0f/1200.0f;

		this.GetComponent<Camera>().aspect  = target_deviceAspectRatio;		
	}
}
