// Stand-in for UnityEngine's yield instructions: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, WaitUntil, AsyncOperation (the Unity engine is not available here).
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Polled once per frame by the coroutine runner until keepWaiting is false.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	// The coroutine runner polls isDone once per frame. Stand-ins in this assembly complete it by
	// calling SetDone().
	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;

		public AsyncOperation()
		{
		}

		internal void SetDone()
		{
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }
	}
}
