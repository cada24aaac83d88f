// Stand-in for UnityEngine.Transform (the Unity engine is not available here): the hierarchy and the
// local position, scale and rotation. Rotations turn about the z axis only (the game is 2D UI).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Vector3 m_LocalEuler;

		/// <summary>
		/// Get only here; in Unity parent can also be assigned, which acts like SetParent keeping
		/// the world position.
		/// </summary>
		public Transform parent
		{
			get { return m_Parent; }
		}

		public int childCount { get { return m_Children.Count; } }
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles
		{
			// At the root the stored angles come back as set, so -90 stays -90, where Unity gives
			// 270.
			get { return (object)m_Parent == null ? m_LocalEuler : Wrap(m_Parent.eulerAngles + m_LocalEuler); }
			set { m_LocalEuler = (object)m_Parent == null ? value : Wrap(value - m_Parent.eulerAngles); }
		}

		/// <summary>
		/// Private here; Unity exposes lossyScale as a public read-only property.
		/// </summary>
		Vector3 lossyScale
		{
			get
			{
				Vector3 s = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				return new Vector3(s.x * m_LocalScale.x, s.y * m_LocalScale.y, s.z * m_LocalScale.z);
			}
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_Parent))
			{
				return;
			}
			for (Transform t = parent; (object)t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make a transform a child of itself: " + name);
					return;
				}
			}
			Vector3 worldPos = position;
			Vector3 worldEuler = eulerAngles;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if ((object)parent != null)
			{
				parent.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
				eulerAngles = worldEuler;
				position = worldPos;
			}
			if (wasActive != m_GameObject.activeInHierarchy)
			{
				Lifecycle.Sync(m_GameObject);
			}
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				// Unity throws a UnityException with this message instead of an
				// ArgumentOutOfRangeException.
				throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			}
			return m_Children[index];
		}

		// Path of child names separated by '/'. On a placeholder a missing child is made blank (the
		// unwritten scene had it); on a real object a missing child gives null, as in Unity.
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					if (!current.m_GameObject.m_Placeholder)
					{
						return null;
					}
					next = Placeholders.MakeChild(current.m_GameObject, part).m_Transform;
				}
				current = next;
			}
			return current;
		}

		List<Transform> Siblings
		{
			get { return (object)m_Parent != null ? m_Parent.m_Children : null; }
		}

		public int GetSiblingIndex()
		{
			List<Transform> siblings = Siblings;
			return siblings == null ? 0 : siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings;
			if (siblings == null)
			{
				return;
			}
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		// Local point of this transform -> world point.
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 r = Rotate(Mul(p, m_LocalScale), m_LocalEuler.z) + m_LocalPosition;
			return (object)m_Parent == null ? r : m_Parent.TransformPoint(r);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 l = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			l = Rotate(l - m_LocalPosition, -m_LocalEuler.z);
			return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 r = Rotate(Mul(vector, m_LocalScale), m_LocalEuler.z);
			return (object)m_Parent == null ? r : m_Parent.TransformVector(r);
		}

		// Enumerates the children by index, as Unity does.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
			{
				yield return m_Children[i];
			}
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		static Vector3 Rotate(Vector3 v, float degrees)
		{
			if (degrees == 0f)
			{
				return v;
			}
			double rad = degrees * Math.PI / 180.0;
			float c = (float)Math.Cos(rad);
			float s = (float)Math.Sin(rad);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		static Vector3 Wrap(Vector3 e)
		{
			return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
		}

		static float Wrap(float a)
		{
			a %= 360f;
			return a < 0f ? a + 360f : a;
		}
	}
}
