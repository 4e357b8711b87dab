/*
 * Wraps iTween.MoveTo in a parameter hash to tween this GameObject to a local position with a
 * delay, easing and an optional completion callback.
 */
using UnityEngine;
using System.Collections;

public class dMoveTo : MonoBehaviour {

    public void MoveTo(float time, float delay, Vector3 TargetPos, iTween.EaseType easeType, string callFuncName, GameObject targetObj)
    {
        if (this != null)
        {
            Hashtable hash = new Hashtable();
            hash.Add("time", time);
            hash.Add("position", TargetPos);
            hash.Add("easetype", easeType);
            hash.Add("delay", delay);
            hash.Add("islocal", true);
            // When targetObj is null, callFuncName is ignored and no completion callback is
            // registered.
            if (targetObj != null)
            {
                hash.Add("oncomplete", callFuncName);
                hash.Add("oncompletetarget", targetObj);
            }
            iTween.MoveTo(gameObject, hash);
        }
    }
}
