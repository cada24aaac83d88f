using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CSVLoader
{
	/// <summary>
	/// Reads the CSV TextAsset at a Resources path, e.g. "GameDesign/bundles", and returns its rows.
	/// </summary>
	public static List<CSVData> LoadMultiple(string path)
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
		{
			throw new FileNotFoundException("CSV resource not found: " + path);
		}
		return new CSVReadAction(asset.bytes).data;
	}
}
