// Stand-in for UnityEngine.GameObject (the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// False for prefabs that Resources.Load makes: they and their children are never active in the scene.
		internal bool m_InScene = true;
		// Placeholders stand in for scene and prefab content that is not written (see Placeholders.cs).
		internal bool m_Placeholder;
		internal int m_Depth;

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (Type t in components)
			{
				if (t != typeof(Transform) && t != typeof(RectTransform))
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(string name, bool rectTransform)
		{
			this.name = name;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
				{
					return false;
				}
				Transform p = m_Transform.m_Parent;
				return (object)p == null ? m_InScene : p.m_GameObject.activeInHierarchy;
			}
		}

		// Deactivating sends OnDisable down the hierarchy and stops its coroutines; activating sends Awake
		// (first time) and OnEnable.
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			m_ActiveSelf = value;
			Lifecycle.Sync(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Lifecycle.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		// Matches subclasses and interfaces. A placeholder object makes a missing component on first
		// use, as the unwritten scene would have carried it.
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			if (m_Placeholder && !m_Destroyed && Placeholders.CanCreate(type))
			{
				return AddComponent(type);
			}
			return null;
		}

		// The components the object carries (never makes one, unlike GetComponent on a placeholder).
		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T match && !c.m_Destroyed)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			return Engine.FindActive(name);
		}
	}
}
