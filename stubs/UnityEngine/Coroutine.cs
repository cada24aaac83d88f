// Stand-in for UnityEngine.Coroutine (the Unity engine is not available here): a running coroutine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		// The routine and the nested IEnumerators it yielded, innermost on top.
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Finished;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitTime;
		internal bool m_WaitedAtEndOfFrame;

		internal Coroutine()
		{
		}
	}
}
