/*
 * Scene entry: Active initializes the application singleton, and Start finds the object named
 * Canvas and instantiates the login layout prefab under it.
 */
using UnityEngine;

public class PRSplashScene : dScene {

	// Use this for initialization
	protected override void Active()
	{
		PRApplication.Instance.Awake();
	}
	
	private GameObject _mainCanvas;
	public GameObject MainCanvas
	{
		get { return _mainCanvas;}
		set { _mainCanvas = value;}
	}
	
	void Start () {
		_mainCanvas = GameObject.Find("Canvas");
		GameObject obj = PRApplication.Instance.GetLayout("PRLogInLayout");
		GameObject sobj = Instantiate(obj) as GameObject;
		sobj.transform.SetParent(_mainCanvas.transform, false);
	}
}
