// Stand-in for UnityEngine.Animator (the Unity engine is not available here). There are no clips: a state
// that is played ends on the next frame (after Update), and the object then gets the clip's end event, as
// the clips' animation events would send it: each script on the object has the first of
// AnimationComplete, OnAnimEnded, OnAnimationEnded, AnimationEnded that it declares called, with the state
// name when it takes a string. Speed 0 holds the clip; an inactive or disabled animator drops it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal static readonly List<Animator> s_Playing = new List<Animator>();
		static readonly string[] s_EndEvents = { "AnimationComplete", "OnAnimEnded", "OnAnimationEnded", "AnimationEnded" };

		string m_State;
		int m_PlayFrame;

		public float speed { get; set; } = 1f;

		// The state its controller enters when the object is shown (the controller assets are not written
		// here, so the code that lays out a prefab names it); null: none. Stand-in only.
		public string entryState;
		bool m_Entered;

		internal void SyncEntry(bool active)
		{
			if (active && !m_Entered && entryState != null && m_Enabled)
			{
				m_Entered = true;
				Play(entryState);
			}
			else if (!active)
			{
				m_Entered = false;
			}
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_PlayFrame = Time.frameCount;
			if (!s_Playing.Contains(this))
			{
				s_Playing.Add(this);
			}
		}

		// Clips have no length here; they end on the frame after Play whatever this advances.
		public void Update(float deltaTime)
		{
		}

		internal static void EndClips()
		{
			foreach (Animator a in s_Playing.ToArray())
			{
				if (a.m_PlayFrame >= Time.frameCount || (a.isActiveAndEnabled && a.speed == 0f))
				{
					continue;
				}
				s_Playing.Remove(a);
				if (a.isActiveAndEnabled)
				{
					SendEnd(a.m_GameObject, a.m_State);
				}
			}
		}

		static void SendEnd(GameObject go, string state)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
				{
					continue;
				}
				foreach (string name in s_EndEvents)
				{
					MethodInfo m = Lifecycle.FindMethod(mb.GetType(), name, new Type[] { typeof(string) });
					if (m != null)
					{
						Lifecycle.Invoke(m, mb, new object[] { state });
						break;
					}
					m = Lifecycle.FindMethod(mb.GetType(), name, Type.EmptyTypes);
					if (m != null)
					{
						Lifecycle.Invoke(m, mb, null);
						break;
					}
				}
			}
		}
	}
}
