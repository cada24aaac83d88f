// Part of the stand-in for the Unity engine (not available here). The scene and prefab files, which wire
// the inspector fields of the game's scripts, are not written; placeholders take their place.
//
// When a component is created (AddComponent, Instantiate, Resources prefabs), each public instance field
// declared by a game class (not by a stand-in class) that is not [NonSerialized] and is null gets:
//   - GameObject: a blank child object named like the field;
//   - Transform / RectTransform: the transform of such a child;
//   - another concrete component type: such a child carrying that component (whose own fields are then
//     filled the same way);
//   - Sprite, Texture2D, Texture, Material, Font, AudioClip: a blank asset named like the field;
//   - an array or List<T>: an empty one.
// Placeholder children have a RectTransform (the game is UI) and are marked as placeholders: Transform.Find
// on them makes a missing child blank on first use, and GetComponent makes a missing concrete component.
// Depth rule (stops self-referencing types and cycles): a placeholder made for a field of an object at depth
// d has depth d + 1 (real objects and Resources prefabs have depth 0); components on objects of depth
// Engine.PlaceholderDepth (default 3) or more get no placeholders of their own, their fields stay null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		internal static void Fill(Component c)
		{
			GameObject go = c.m_GameObject;
			if (go.m_Depth >= Engine.PlaceholderDepth)
			{
				return;
			}
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(c) != null)
					{
						continue;
					}
					object value = Make(f.FieldType, f.Name, go);
					if (value != null)
					{
						f.SetValue(c, value);
					}
				}
			}
		}

		static object Make(Type type, string name, GameObject owner)
		{
			if (type == typeof(GameObject))
			{
				return MakeChild(owner, name);
			}
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				return MakeChild(owner, name).m_Transform;
			}
			if (CanCreate(type))
			{
				return Lifecycle.AddComponent(MakeChild(owner, name), type);
			}
			if (Resources.IsBlankAsset(type))
			{
				return Resources.MakeBlank(type, name);
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		// Component types a placeholder can carry: concrete ones, not the transform or the bare base classes.
		internal static bool CanCreate(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type)
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
		}

		// A blank placeholder child, active, at the end of the parent's children.
		internal static GameObject MakeChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, true);
			child.m_Placeholder = true;
			child.m_Depth = parent.m_Depth + 1;
			child.m_Transform.m_Parent = parent.m_Transform;
			parent.m_Transform.m_Children.Add(child.m_Transform);
			return child;
		}
	}
}
