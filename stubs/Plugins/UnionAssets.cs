// Stands in for the UnionAssets.FLE event library shipped with Stan's Assets: named events with listeners.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public readonly string name;
		public readonly object data;
		public readonly EventDispatcher dispatcher;

		public CEvent(string name, object data, EventDispatcher dispatcher)
		{
			this.name = name;
			this.data = data;
			this.dispatcher = dispatcher;
		}
	}

	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<Action<CEvent>>> _listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string eventName, Action<CEvent> handler)
		{
			if (!_listeners.TryGetValue(eventName, out List<Action<CEvent>> list)) _listeners[eventName] = list = new List<Action<CEvent>>();
			list.Add(handler);
		}

		public void dispatch(string eventName, object data = null)
		{
			if (!_listeners.TryGetValue(eventName, out List<Action<CEvent>> list)) return;
			CEvent e = new CEvent(eventName, data, this);
			foreach (Action<CEvent> handler in list.ToArray()) handler(e);
		}
	}
}
