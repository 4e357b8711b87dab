// Stands in for Stan's Assets' AndroidMessage: a native OK dialog, recorded, that is closed with "complete" on the next frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AndroidMessage : UnionAssets.FLE.EventDispatcher
{
	public static readonly List<(string title, string message, string ok)> Shown = new List<(string, string, string)>();

	public static AndroidMessage Create(string title, string message, string ok)
	{
		Shown.Add((title, message, ok));
		GameObject go = new GameObject("AndroidMessage");
		DontDestroyOnLoad(go);
		AndroidMessage dialog = go.AddComponent<AndroidMessage>();
		dialog.StartCoroutine(dialog.Close());
		return dialog;
	}

	IEnumerator Close()
	{
		yield return null;
		Destroy(gameObject);
		dispatch("complete");
	}
}
