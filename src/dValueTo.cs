/*
 * Wraps iTween.ValueTo: tweens a float from `from` to `to` over `time` on this object. It sends
 * each value to funcName_update and the finish to funcName_end, both on responseObj.
 */
using UnityEngine;
using System.Collections;

public class dValueTo : MonoBehaviour {

   	public void ValueTo(float from, float to, float time, iTween.EaseType easeType, string funcName_update, string funcName_end, GameObject responseObj)
	{
		Hashtable table = new Hashtable();
		
		table.Add("from", from);
		table.Add("to", to);
		table.Add("time", time);
		table.Add("easetype", easeType);
		table.Add("onupdate", funcName_update);
		table.Add("onupdatetarget", responseObj);
		table.Add("oncomplete", funcName_end); 
		table.Add("oncompletetarget", responseObj);
		
		iTween.ValueTo(gameObject, table);
	}

	void updateTest(float newValue)
	{
		dLog.Debug("updateTest : " + newValue);
	}
}
