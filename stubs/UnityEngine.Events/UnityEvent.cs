// Stand-in for UnityEngine.Events.UnityEvent (the Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			// A copy, so listeners may add or remove listeners while being called.
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}
}
