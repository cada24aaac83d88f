// Part of the stand-in for the Unity engine (not available here): runs coroutines. A routine runs to its
// first yield when started, then resumes once per frame after Update when what it yielded is over:
// null or an unknown value -> the next frame; WaitForSeconds -> that much simulated time later;
// WaitForEndOfFrame -> the end of the frame; CustomYieldInstruction (WaitUntil, WWW) -> keepWaiting is
// false; AsyncOperation -> isDone; Coroutine -> that coroutine finished; IEnumerator -> runs nested, to
// completion, first. A coroutine stops when its object is deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (!owner.IsAlive || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			co.m_Finished = true;
			s_Running.Remove(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			for (int i = s_Running.Count - 1; i >= 0; i--)
			{
				if (ReferenceEquals(s_Running[i].m_Owner, owner))
				{
					s_Running[i].m_Finished = true;
					s_Running.RemoveAt(i);
				}
			}
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}

		// Resumes every coroutine whose wait is over (the end-of-frame ones when Engine.s_InEndOfFrame).
		internal static void Resume()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (!co.m_Finished && Ready(co))
				{
					Step(co);
				}
			}
		}

		static bool Ready(Coroutine co)
		{
			object wait = co.m_Wait;
			if (wait is WaitForEndOfFrame)
			{
				return Engine.s_InEndOfFrame && (co.m_WaitFrame < Engine.s_Frame || !co.m_WaitedAtEndOfFrame);
			}
			if (Engine.s_InEndOfFrame || co.m_WaitFrame >= Engine.s_Frame)
			{
				return false;
			}
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null)
			{
				return Engine.s_Time >= co.m_WaitTime + seconds.m_Seconds - 1e-5;
			}
			CustomYieldInstruction custom = wait as CustomYieldInstruction;
			if (custom != null)
			{
				try
				{
					return !custom.keepWaiting;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(co);
					return false;
				}
			}
			AsyncOperation operation = wait as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			Coroutine other = wait as Coroutine;
			if (other != null)
			{
				return other.m_Finished;
			}
			return true;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Finished)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(co);
					return;
				}
				if (co.m_Finished)
				{
					return;
				}
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						Stop(co);
						return;
					}
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null && !(yielded is CustomYieldInstruction))
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = yielded;
				co.m_WaitFrame = Engine.s_Frame;
				co.m_WaitTime = Engine.s_Time;
				co.m_WaitedAtEndOfFrame = Engine.s_InEndOfFrame;
				return;
			}
		}
	}
}
