/*
 * Popup whose close button removes its own GameObject through PRUI's popup removal.
 */
using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json.Linq;

public class PRRecruitBuyPopup : dLayout {

	public PRRecruitBuyPopup()
	{
	}
	void Start () {
	}
	
	void Update () {
	}
	
	public void btnCloseTouch()
	{
		PRUI.Instance.removePopup(this.gameObject);
	}
}
