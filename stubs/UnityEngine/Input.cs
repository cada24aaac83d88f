// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (the Unity engine is not available here). There is
// no keyboard: Engine.PressKey makes a key go down during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

		// True during the frame in which the key went down.
		public static bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		internal static void Press(KeyCode key)
		{
			lock (s_Pending)
			{
				s_Pending.Add(key);
			}
		}

		internal static void Clear()
		{
			s_Down.Clear();
			lock (s_Pending)
			{
				s_Pending.Clear();
			}
		}

		// At the start of a frame: the keys pressed since the last frame are down during this one.
		internal static void NextFrame()
		{
			s_Down.Clear();
			lock (s_Pending)
			{
				s_Down.UnionWith(s_Pending);
				s_Pending.Clear();
			}
		}
	}
}
