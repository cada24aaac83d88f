using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named lists of sprites. A list is the text file at its path under the resources, naming its
/// sprites one a line (blank lines and lines starting with '#' skipped); each sprite is the one at
/// "path/name". A missing list is empty.
/// </summary>
public static class SpriteList
{
	public static List<Sprite> LoadSpriteList(string path)
	{
		List<Sprite> sprites = new List<Sprite>();
		foreach (string name in LoadNames(path))
		{
			sprites.Add(Resources.Load<Sprite>(path + "/" + name));
		}
		return sprites;
	}

	public static Dictionary<string, Sprite> LoadSpriteDictionary(string path)
	{
		Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
		foreach (string name in LoadNames(path))
		{
			sprites[name] = Resources.Load<Sprite>(path + "/" + name);
		}
		return sprites;
	}

	private static List<string> LoadNames(string path)
	{
		List<string> names = new List<string>();
		TextAsset list = Resources.Load<TextAsset>(path);
		if (list == null)
		{
			Debug.LogWarning("[SpriteList] No sprite list at " + path);
			return names;
		}
		foreach (string line in list.text.Split('\n'))
		{
			string name = line.Trim();
			if (name.Length > 0 && !name.StartsWith("#"))
			{
				names.Add(name);
			}
		}
		return names;
	}
}
