// Stand-in for UnityEngine.Resources (the Unity engine is not available here). Reads Engine.ResourcesRoot:
//   - TextAsset: the file whose path without extension is the path asked for (missing -> null);
//   - GameObject: a prefab listed in <ResourcesRoot>/prefabs.txt (lines "path: ComponentType, ..."),
//     carrying those components (unlisted -> null);
//   - a component type: the listed prefab if there is one, else a prefab carrying just that component;
//   - Sprite, Texture2D, Texture, Material, Font, AudioClip: a blank asset named by the path's last part
//     (the art is not here).
// Prefabs are placeholder objects outside the scene (never active, not among Engine.Roots); prefabs and
// blank assets are the same object for the same path until Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static Dictionary<string, string[]> s_PrefabTable;
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				return LoadText(path);
			}
			if (type == typeof(GameObject))
			{
				return Prefab(path, null);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(path, type);
				return prefab == null ? null : prefab.GetComponent(type);
			}
			if (IsBlankAsset(type))
			{
				string key = type.Name + ":" + path;
				Object asset;
				if (!s_Cache.TryGetValue(key, out asset))
				{
					asset = MakeBlank(type, Path.GetFileName(path));
					s_Cache[key] = asset;
				}
				return asset;
			}
			return null;
		}

		// Everything in the folder: images as Texture2D, other files as TextAsset, named by file name.
		public static Object[] LoadAll(string path)
		{
			string folder = Engine.ResourcesRoot == null ? null : Path.Combine(Engine.ResourcesRoot, path);
			if (folder == null || !Directory.Exists(folder))
			{
				return new Object[0];
			}
			List<Object> assets = new List<Object>();
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				Object asset;
				if (Array.IndexOf(s_ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
				{
					Texture2D texture = new Texture2D(1, 1);
					texture.LoadImage(File.ReadAllBytes(file));
					asset = texture;
				}
				else
				{
					asset = new TextAsset(File.ReadAllBytes(file));
				}
				asset.name = Path.GetFileNameWithoutExtension(file);
				assets.Add(asset);
			}
			return assets.ToArray();
		}

		internal static bool IsBlankAsset(Type type)
		{
			return type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Material)
				|| type == typeof(Font) || type == typeof(AudioClip);
		}

		internal static Object MakeBlank(Type type, string name)
		{
			Object asset = type == typeof(Texture) || type == typeof(Texture2D) ? new Texture2D(0, 0) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
			s_PrefabTable = null;
		}

		static TextAsset LoadText(string path)
		{
			string root = Engine.ResourcesRoot;
			if (root == null)
			{
				return null;
			}
			string folder = Path.GetDirectoryName(Path.Combine(root, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = name;
					return asset;
				}
			}
			return null;
		}

		// The prefab for a path: as listed in prefabs.txt, or (when a component type is asked for and the
		// path is not listed) one carrying that component.
		static GameObject Prefab(string path, Type required)
		{
			string key = "prefab:" + path;
			Object cached;
			GameObject prefab = null;
			if (s_Cache.TryGetValue(key, out cached))
			{
				prefab = (GameObject)cached;
			}
			else
			{
				string[] typeNames;
				if (!PrefabTable().TryGetValue(path, out typeNames))
				{
					if (required == null)
					{
						return null;
					}
					typeNames = new string[0];
				}
				prefab = new GameObject(Path.GetFileName(path), true);
				prefab.m_InScene = false;
				prefab.m_Placeholder = true;
				foreach (string typeName in typeNames)
				{
					Type type = FindType(typeName);
					if (type == null)
					{
						Debug.LogError("prefabs.txt: unknown component type " + typeName + " for " + path);
						continue;
					}
					prefab.AddComponent(type);
				}
				s_Cache[key] = prefab;
			}
			if (required != null)
			{
				// GetComponent on a placeholder adds the component when the prefab lacks it.
				prefab.GetComponent(required);
			}
			return prefab;
		}

		static Dictionary<string, string[]> PrefabTable()
		{
			if (s_PrefabTable != null)
			{
				return s_PrefabTable;
			}
			s_PrefabTable = new Dictionary<string, string[]>();
			string file = Engine.ResourcesRoot == null ? null : Path.Combine(Engine.ResourcesRoot, "prefabs.txt");
			if (file == null || !File.Exists(file))
			{
				return s_PrefabTable;
			}
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int colon = line.IndexOf(':');
				if (line.Length == 0 || line.StartsWith("#") || colon < 0)
				{
					continue;
				}
				List<string> types = new List<string>();
				foreach (string part in line.Substring(colon + 1).Split(','))
				{
					if (part.Trim().Length > 0)
					{
						types.Add(part.Trim());
					}
				}
				s_PrefabTable[line.Substring(0, colon).Trim()] = types.ToArray();
			}
			return s_PrefabTable;
		}

		// A type by full name, else by simple name, across the loaded assemblies (the game's included).
		static Type FindType(string name)
		{
			Type found;
			if (s_Types.TryGetValue(name, out found))
			{
				return found;
			}
			Type byName = null;
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = assembly.GetType(name);
				if (found != null)
				{
					break;
				}
				if (byName == null)
				{
					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (System.Reflection.ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
						{
							byName = t;
							break;
						}
					}
				}
			}
			found = found ?? byName;
			s_Types[name] = found;
			return found;
		}
	}
}
