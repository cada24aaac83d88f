using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key. The table is the CSV TextAsset "Locale/locale", read at first use: a
/// "key" column and one column per language (named like "en_US"). The first language column is
/// the fallback for a missing cell; an unknown key gives the key itself. DLC packs append rows.
/// </summary>
public static class Locale
{
	private const string KeyColumn = "key";

	// key -> language -> text
	private static Dictionary<string, Dictionary<string, string>> strings;
	private static List<string> locales;
	private static int currentLocale;

	private static void Load()
	{
		if (strings != null)
		{
			return;
		}

		strings = new Dictionary<string, Dictionary<string, string>>();
		locales = new List<string>();
		currentLocale = 0;

		TextAsset table = Resources.Load<TextAsset>("Locale/locale");
		if (table == null)
		{
			Debug.LogError("[Locale] No locale table at Resources/Locale/locale");
			return;
		}
		AppendStrings(new CSVReadAction(table.bytes).data, true);
	}

	/// <summary>
	/// Adds locale rows; with overwrite, a text already present for a key and language is replaced.
	/// Empty cells are skipped, so they fall back to the first language.
	/// </summary>
	public static void AppendStrings(List<CSVData> rows, bool overwrite)
	{
		Load();

		foreach (CSVData row in rows)
		{
			string key = row[KeyColumn];
			if (string.IsNullOrEmpty(key))
			{
				continue;
			}

			Dictionary<string, string> texts;
			if (!strings.TryGetValue(key, out texts))
			{
				texts = new Dictionary<string, string>();
				strings[key] = texts;
			}

			foreach (string language in row.GetKeys())
			{
				if (language == KeyColumn)
				{
					continue;
				}
				if (!locales.Contains(language))
				{
					locales.Add(language);
				}

				string text = row[language];
				if (string.IsNullOrEmpty(text))
				{
					continue;
				}
				if (overwrite || !texts.ContainsKey(language))
				{
					texts[language] = text;
				}
			}
		}
	}

	/// <summary>
	/// The text of a key in the current language, formatted with the args when there are any (so
	/// a text without args keeps its "{0}" placeholders). An unknown key gives the key.
	/// </summary>
	public static string GetString(string key, params object[] args)
	{
		Load();

		string text = Lookup(key);
		if (text == null)
		{
			text = key;
		}

		if (args != null && args.Length > 0)
		{
			text = string.Format(text, args);
		}
		return text;
	}

	private static string Lookup(string key)
	{
		Dictionary<string, string> texts;
		if (key == null || locales.Count == 0 || !strings.TryGetValue(key, out texts))
		{
			return null;
		}

		string text;
		if (texts.TryGetValue(locales[currentLocale], out text) || texts.TryGetValue(locales[0], out text))
		{
			return text;
		}
		return null;
	}

	public static bool StringExists(string key)
	{
		Load();
		return key != null && strings.ContainsKey(key);
	}

	/// <summary>
	/// The current language column, e.g. "en_US".
	/// </summary>
	public static string GetCurrentLocale()
	{
		Load();
		if (locales.Count == 0)
		{
			return string.Empty;
		}
		return locales[currentLocale];
	}

	/// <summary>
	/// Switches to the next language column of the table, after the last back to the first, and
	/// posts "localeChanged" so that shown labels can refresh.
	/// </summary>
	public static void SetNextLocale()
	{
		Load();
		if (locales.Count == 0)
		{
			return;
		}
		currentLocale = (currentLocale + 1) % locales.Count;
		NotificationCenter.PostNotification("localeChanged");
	}

	/// <summary>
	/// Switches to the named language column (the saved one); a name not in the table gives the
	/// first.
	/// </summary>
	public static void SetLocale(string locale)
	{
		Load();
		currentLocale = System.Math.Max(0, locales.IndexOf(locale));
	}
}
