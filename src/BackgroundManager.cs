using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where each stage background and each other large image can be found, by name: the ones shipped
/// in the game's resources and the ones downloaded packs add (first registration wins).
/// </summary>
public class BackgroundManager
{
	private Dictionary<string, string> backgrounds = new Dictionary<string, string>();
	private Dictionary<string, string> images = new Dictionary<string, string>();

	/// <summary>
	/// Registers the shipped files: those of the resource folders "Backgrounds" and "Images",
	/// by file name.
	/// </summary>
	public void LoadLocalInfos()
	{
		foreach (Object asset in Resources.LoadAll("Backgrounds"))
		{
			if (!Has(asset.name, true))
			{
				AddBackgroundRef(asset.name, "Backgrounds/" + asset.name);
			}
		}
		foreach (Object asset in Resources.LoadAll("Images"))
		{
			if (!Has(asset.name, false))
			{
				AddImageRef(asset.name, "Images/" + asset.name);
			}
		}
	}

	public bool Has(string name, bool background)
	{
		return (background ? backgrounds : images).ContainsKey(name);
	}

	public void AddBackgroundRef(string name, string path)
	{
		backgrounds[name] = path;
	}

	public void AddImageRef(string name, string path)
	{
		images[name] = path;
	}
}
