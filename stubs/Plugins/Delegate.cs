// Stands in for the inspector delegate binding that dActionManager.InputAction uses: a list of messages sent by method name.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Delegate
{
	public List<DelegateMessage> events = new List<DelegateMessage>();

	public void Exec(MonoBehaviour sender)
	{
		foreach (DelegateMessage message in events.ToArray()) message.Send();
	}
}
