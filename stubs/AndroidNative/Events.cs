// Stand-in for the Android Native plugin's event classes (UnionAssets.FLE): the event and the dispatcher its
// managers send their results through. Here dispatch is synchronous, and listeners may be added or removed while a
// dispatch runs (a listener removed before its turn is not called; one added is called from the next dispatch on).
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public readonly string name;
		public readonly object data;

		public CEvent(string name, object data)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

		public void addEventListener(string eventName, DataEventHandlerFunction handler)
		{
			List<DataEventHandlerFunction> list;
			if (!listeners.TryGetValue(eventName, out list)) listeners[eventName] = list = new List<DataEventHandlerFunction>();
			list.Add(handler);
		}

		public void removeEventListener(string eventName, DataEventHandlerFunction handler)
		{
			List<DataEventHandlerFunction> list;
			if (listeners.TryGetValue(eventName, out list)) list.Remove(handler);
		}

		protected void dispatch(string eventName, object data)
		{
			List<DataEventHandlerFunction> list;
			if (!listeners.TryGetValue(eventName, out list)) return;
			CEvent e = new CEvent(eventName, data);
			foreach (DataEventHandlerFunction handler in list.ToArray())
				if (list.Contains(handler)) handler(e);
		}
	}
}
