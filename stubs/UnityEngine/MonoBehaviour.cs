// Stand-in for UnityEngine.MonoBehaviour (the Unity engine is not available here). Messages (Awake, Start,
// Update, ...) are found by name on the game's classes and sent by the Engine's frame loop (Lifecycle.cs).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_OnEnableSent;
		internal bool m_Started;

		// Runs the routine to its first yield now; it goes on in later frames (Coroutines.cs).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, this))
			{
				Coroutines.Stop(routine);
			}
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}
