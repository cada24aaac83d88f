// Part of the stand-in for the Unity engine (not available here): adding and destroying components and
// sending Unity's messages (Awake, OnEnable, Start, Update, ...) by name, to methods of any visibility;
// the most-derived declaration wins.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();
		// While > 0, objects being built (placeholders, copies) get no messages; the builder syncs them after.
		internal static int s_Suspend;

		internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			(Type, string, Type) key = (type, name, parameters.Length > 0 ? parameters[0] : null);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
				if (found != null)
				{
					break;
				}
			}
			s_Methods[key] = found;
			return found;
		}

		// Sends a parameterless message; exceptions are logged, as Unity does, and the frame goes on.
		internal static void Send(MonoBehaviour target, string message)
		{
			MethodInfo m = FindMethod(target.GetType(), message, Type.EmptyTypes);
			if (m != null)
			{
				Invoke(m, target, null);
			}
		}

		internal static void Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed)
			{
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.m_Transform;
			}
			if (IsUi(type) || type == typeof(RectTransform))
			{
				MakeRect(go);
				if (type == typeof(RectTransform))
				{
					return go.m_Transform;
				}
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add a " + type.Name + " to " + go.name);
				return null;
			}
			s_Suspend++;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
				Attach(go, c);
				Placeholders.Fill(c);
			}
			finally
			{
				s_Suspend--;
			}
			Sync(go);
			return c;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.s_Behaviours.Add(mb);
			}
		}

		// UI components live on objects whose transform is a RectTransform.
		static bool IsUi(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.Namespace == "UnityEngine.UI")
				{
					return true;
				}
			}
			return false;
		}

		// Replaces a plain Transform by a RectTransform in place (same parent, children and values).
		internal static void MakeRect(GameObject go)
		{
			Transform old = go.m_Transform;
			if (old is RectTransform)
			{
				return;
			}
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalScale = old.m_LocalScale;
			rt.m_LocalEuler = old.m_LocalEuler;
			rt.m_Parent = old.m_Parent;
			if ((object)old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOf(old)] = rt;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
		}

		// Brings the messages of an object and its children in line with their state: an active object's
		// components get Awake (once) and, when enabled, OnEnable; components that stopped being active and
		// enabled get OnDisable; objects no longer active lose their coroutines.
		internal static void Sync(GameObject go)
		{
			if (s_Suspend > 0 || go.m_Destroyed)
			{
				return;
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				Animator animator = c as Animator;
				if (animator != null && !animator.m_Destroyed)
				{
					animator.SyncEntry(go.activeInHierarchy);
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || !ReferenceEquals(mb.m_GameObject, go))
				{
					continue;
				}
				if (go.activeInHierarchy)
				{
					if (!mb.m_Awoken)
					{
						mb.m_Awoken = true;
						Send(mb, "Awake");
					}
					if (mb.m_Enabled && !mb.m_OnEnableSent && go.activeInHierarchy && !mb.m_Destroyed)
					{
						mb.m_OnEnableSent = true;
						Send(mb, "OnEnable");
					}
					else if (!mb.m_Enabled && mb.m_OnEnableSent)
					{
						mb.m_OnEnableSent = false;
						Send(mb, "OnDisable");
					}
				}
				else
				{
					if (mb.m_OnEnableSent)
					{
						mb.m_OnEnableSent = false;
						Send(mb, "OnDisable");
					}
					Coroutines.StopAll(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				Sync(child.m_GameObject);
			}
		}

		// Destroys at once: OnDisable and OnDestroy (for components that had their Awake), children too.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				DestroyObject(go);
			}
			else if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed: " + c.name);
			}
			else if (c != null)
			{
				DestroyComponent(c);
				if (c.m_GameObject != null)
				{
					c.m_GameObject.m_Components.Remove(c);
				}
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyObject(GameObject go)
		{
			if (go.m_Destroyed)
			{
				return;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				DestroyObject(child.m_GameObject);
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				DestroyComponent(c);
			}
			go.m_Destroyed = true;
			Transform t = go.m_Transform;
			if ((object)t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnableSent)
				{
					mb.m_OnEnableSent = false;
					Send(mb, "OnDisable");
				}
				Coroutines.StopAll(mb);
				if (mb.m_Awoken)
				{
					Send(mb, "OnDestroy");
				}
			}
			c.m_Destroyed = true;
		}
	}
}
