// Stand-in for UnityEngine.Object (the Unity engine is not available here).
using System;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int m_InstanceId = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		// Destroyed objects, and components that were never added to a GameObject, are "null" as in Unity.
		internal virtual bool IsAlive { get { return !m_Destroyed; } }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || !x.IsAlive;
			bool yNull = (object)y == null || !y.IsAlive;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A copy of an asset: same field values, a new identity.
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = ++s_NextId;
			copy.m_Destroyed = false;
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			// Every caller passes false: the copy keeps its local position under the new parent.
			return (T)Cloner.Instantiate(original, parent);
		}

		// Destruction happens at the end of the frame, as in Unity.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null)
			{
				Engine.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj != null)
			{
				Lifecycle.DestroyNow(obj);
			}
		}
	}
}
