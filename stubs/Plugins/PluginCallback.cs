// Stands in for the native side of the Android plugins: their answers arrive on the next frame.
using System;
using System.Collections;
using UnityEngine;

internal class PluginCallback : MonoBehaviour
{
	public static void NextFrame(Action action)
	{
		GameObject go = new GameObject("PluginCallback");
		DontDestroyOnLoad(go);
		PluginCallback callback = go.AddComponent<PluginCallback>();
		callback.StartCoroutine(callback.Run(action));
	}

	IEnumerator Run(Action action)
	{
		yield return null;
		Destroy(gameObject);
		action();
	}
}
