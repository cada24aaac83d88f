// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here): a zip file whose
// entries are the assets, named by their entry paths in lower case as Unity names bundle assets.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();
		private readonly List<string> m_Names = new List<string>();
		private readonly List<Object> m_Owned = new List<Object>();

		private AssetBundle()
		{
		}

		// The bundle in these zip bytes, or null when they are not a zip file.
		internal static AssetBundle FromZip(byte[] bytes)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/"))
						{
							continue;
						}
						string name = entry.FullName.ToLowerInvariant();
						using (Stream s = entry.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							bundle.m_Entries[name] = m.ToArray();
						}
						bundle.m_Names.Add(name);
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		public string[] GetAllAssetNames()
		{
			return m_Names.ToArray();
		}

		// The asset of that entry (the name as GetAllAssetNames gives it, any case), named like the
		// entry's file without extension: a TextAsset of its bytes, a Texture2D loaded from them, or a
		// prefab - the one Resources lists for the entry path without extension in prefabs.txt, else a
		// blank placeholder prefab. Null for a missing entry or another asset type.
		public T LoadAsset<T>(string name) where T : Object
		{
			byte[] bytes;
			if (m_Destroyed || name == null || !m_Entries.TryGetValue(name.ToLowerInvariant(), out bytes))
			{
				return null;
			}
			string key = name.ToLowerInvariant();
			string assetName = Path.GetFileNameWithoutExtension(key);
			Object asset = null;
			if (typeof(T) == typeof(TextAsset))
			{
				asset = new TextAsset(bytes);
			}
			else if (typeof(T) == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(bytes);
				asset = texture;
			}
			else if (typeof(T) == typeof(GameObject))
			{
				string path = key.Substring(0, key.Length - Path.GetExtension(key).Length);
				GameObject listed = Resources.Load<GameObject>(path);
				if (listed != null)
				{
					// Belongs to Resources; Unload leaves it.
					return (T)(Object)listed;
				}
				GameObject prefab = new GameObject(assetName, true);
				prefab.m_InScene = false;
				prefab.m_Placeholder = true;
				asset = prefab;
			}
			if (asset == null)
			{
				return null;
			}
			asset.name = assetName;
			m_Owned.Add(asset);
			return (T)asset;
		}

		// The bundle is gone; with unloadAllLoadedObjects the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in m_Owned)
				{
					DestroyImmediate(asset);
				}
			}
			m_Owned.Clear();
			DestroyImmediate(this);
		}
	}
}
