/*
 * Shows a short-lived touch effect where the screen is touched, and at startup mounts the main
 * back layout and registers it with PRUI. Each began touch makes its own effect instance, which a
 * dTimer coroutine destroys later.
 */
using UnityEngine;

public class PRCanvas : dLayout 
{	
	[Space(10)]
	public GameObject _mainCamera;
	public GameObject _TouchCanvas;
	public GameObject _touchEff;

	void Awake() 
	{
		// Awake builds the back layout as a child of this canvas, so PRUI can reach it from its
		// first frame.
		GameObject obj = AddLayout(gameObject, PRApplication.Instance.GetLayout("PRMainBackLayout"));
		PRMainBackLayout mainback = obj.GetComponent<PRMainBackLayout>();
		
		PRUI.Instance.setMainback(mainback);
	}

    public void InputAction(dAction action) 
	{				
		if(action.phase == TouchPhase.Began)
		{
			GameObject eff =  Instantiate(_touchEff) as GameObject;
			
			eff.name = "touch ";
			eff.transform.SetParent(_TouchCanvas.transform);

			Vector2 localPoint;
			// The screen point is first mapped into the touch canvas rect through the main camera,
			// then turned back into a world position, so the effect lands under the finger.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_TouchCanvas.transform as RectTransform, action.position, _mainCamera.camera, out localPoint);
			eff.transform.position = _TouchCanvas.transform.TransformPoint(localPoint);

			// The callback destroys the effect passed in and stops its own timer, so each touch
			// cleans up only its own instance.
			dTimer timer = new dTimer( 0.5f, false, eff, delegate(int repeatCount, dTimer runTitmer, GameObject gameobject) {			
				Destroy(gameobject);				
				runTitmer.Stop();
				runTitmer = null;
			});
			StartCoroutine (timer.Start ());	
		}
	}
}
