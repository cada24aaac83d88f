// Part of the stand-in for the Unity engine (not available here): Object.Instantiate.
// A GameObject (or a component's GameObject) is copied with its children and the same components. Each
// component's instance fields (public and private, declared by the game's classes and the stand-in
// component classes) are copied: values and strings as they are; references to objects inside the copied
// hierarchy go to their counterparts in the copy, other object references stay; arrays and List<T> are
// copied into new ones the same way; any other reference (dictionaries, data objects, UnityEvents) keeps
// the copy's own value from its constructor when it has one, else the original's; delegates are not
// copied. Then placeholders are filled for fields still null, the copy is parented, and gets Awake/OnEnable
// if it is active. Assets are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).m_GameObject;
			}
			if (source == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject copy;
			Lifecycle.s_Suspend++;
			try
			{
				copy = CopyTree(source, null, map, sources);
				copy.name = source.name + "(Clone)";
				foreach (Component c in sources)
				{
					CopyFields(c, (Component)map[c], map);
				}
				foreach (Component c in sources)
				{
					Placeholders.Fill((Component)map[c]);
				}
				if (parent != null)
				{
					copy.m_Transform.SetParent(parent, false);
				}
			}
			finally
			{
				Lifecycle.s_Suspend--;
			}
			Lifecycle.Sync(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			Transform st = source.m_Transform;
			GameObject go = new GameObject(source.name, st is RectTransform);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_Placeholder = source.m_Placeholder;
			go.m_Depth = source.m_Depth;
			Transform t = go.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalScale = st.m_LocalScale;
			t.m_LocalEuler = st.m_LocalEuler;
			if (st is RectTransform)
			{
				((RectTransform)t).m_SizeDelta = ((RectTransform)st).m_SizeDelta;
			}
			map[source] = go;
			map[st] = t;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)nc).m_Enabled = b.m_Enabled;
				}
				Lifecycle.Attach(go, nc);
				map[c] = nc;
				sources.Add(c);
			}
			foreach (Transform child in st.m_Children)
			{
				CopyTree(child.m_GameObject, t, map, sources);
			}
			return go;
		}

		// The engine's own bookkeeping (declared by these base classes) is not copied.
		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (typeof(Delegate).IsAssignableFrom(ft))
					{
						continue;
					}
					object value = f.GetValue(from);
					if (value == null || ft.IsValueType || value is string)
					{
						f.SetValue(to, value);
					}
					else if (value is Object)
					{
						f.SetValue(to, Remap(value, map));
					}
					else if (value is Array)
					{
						Array source = (Array)value;
						Array copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
						for (int i = 0; i < source.Length; i++)
						{
							copy.SetValue(Remap(source.GetValue(i), map), i);
						}
						f.SetValue(to, copy);
					}
					else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							copy.Add(Remap(item, map));
						}
						f.SetValue(to, copy);
					}
					else if (f.GetValue(to) == null)
					{
						f.SetValue(to, value);
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if ((object)o != null && map.TryGetValue(o, out mapped))
			{
				return mapped;
			}
			return value;
		}
	}
}
