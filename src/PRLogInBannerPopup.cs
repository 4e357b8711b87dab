using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner popup that removes itself when closed.
/// </summary>
public class PRLogInBannerPopup : dLayout {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void btnCloseTouch()
	{
		Destroy(gameObject);
	}
}
