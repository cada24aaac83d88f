using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers shared by the screens: number and time formatting, text colours, bonus names,
/// random picks, version checks and the build settings.
/// </summary>
public static class CommonUtils
{
	public enum VersionCompareResult
	{
		Older,
		Same,
		Newer
	}

	public static readonly Color ColorRed = new Color(0.9f, 0.15f, 0.15f);
	public static readonly Color ColorGreen = new Color(0.2f, 0.85f, 0.2f);
	public static readonly Color ColorOrange = new Color(1f, 0.6f, 0.1f);
	public static readonly Color ColorEnoughCredits = new Color(1f, 1f, 1f);
	public static readonly Color ColorNoCredits = new Color(0.9f, 0.15f, 0.15f);

	private static readonly string[] NumberSuffixes = { "K", "M", "B", "T" };

	private static System.Random random = new System.Random();

	/// <summary>
	/// Beta builds read their downloads and cloud saves from the beta storage root. Set by the
	/// environment variable GAME_BETA_BUILD ("1" or "true").
	/// </summary>
	public static bool BetaBuild
	{
		get
		{
			string value = Environment.GetEnvironmentVariable("GAME_BETA_BUILD");
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// Build settings by key: "frb" is the Firebase storage root (GAME_STORAGE_ROOT), "frbbeta" the
	/// one of beta builds (GAME_STORAGE_ROOT_BETA).
	/// </summary>
	public static string GetString(string key)
	{
		switch (key)
		{
		case "frb":
			return FromEnvironment("GAME_STORAGE_ROOT", "gs://local-storage");
		case "frbbeta":
			return FromEnvironment("GAME_STORAGE_ROOT_BETA", "gs://local-storage-beta");
		default:
			throw new ArgumentException("Unknown setting: " + key);
		}
	}

	private static string FromEnvironment(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? defaultValue : value;
	}

	/// <summary>
	/// The store page where the player rates the game; the app id comes from GAME_APP_ID.
	/// </summary>
	public static string GetRateGameURL()
	{
		return "https://play.google.com/store/apps/details?id=" + FromEnvironment("GAME_APP_ID", "com.example.game");
	}

	/// <summary>
	/// The Android back key (Escape) went down this frame.
	/// </summary>
	public static bool BackKeyPressed()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	/// <summary>
	/// Compares a version such as "1.4.2" with the running app's version, number by number:
	/// Newer when the given version is ahead of the app.
	/// </summary>
	public static VersionCompareResult CompareVersions(string version)
	{
		string[] other = (version ?? string.Empty).Split('.');
		string[] mine = Application.version.Split('.');

		for (int i = 0; i < Math.Max(other.Length, mine.Length); i++)
		{
			int a = VersionPart(other, i);
			int b = VersionPart(mine, i);
			if (a != b)
			{
				return a > b ? VersionCompareResult.Newer : VersionCompareResult.Older;
			}
		}
		return VersionCompareResult.Same;
	}

	private static int VersionPart(string[] parts, int index)
	{
		int value;
		if (index < parts.Length && int.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Plain form: thousands separated, up to two decimals ("1,234,567", "12.5"). Short form: three
	/// significant digits with a suffix from 1000 up ("1.23K", "45.6M", "789B", then "aa", "ab"...).
	/// </summary>
	public static string FormatNumber(double value, bool shortFormat = false)
	{
		if (!shortFormat)
		{
			return value.ToString("#,0.##", CultureInfo.InvariantCulture);
		}

		string sign = value < 0 ? "-" : string.Empty;
		double number = Math.Abs(value);
		if (number < 1000)
		{
			return sign + number.ToString("0.##", CultureInfo.InvariantCulture);
		}

		int exponent = 0;
		while (number >= 999.5)
		{
			number /= 1000;
			exponent++;
		}

		string format = number < 10 ? "0.##" : (number < 100 ? "0.#" : "0");
		return sign + number.ToString(format, CultureInfo.InvariantCulture) + NumberSuffix(exponent);
	}

	private static string NumberSuffix(int exponent)
	{
		if (exponent <= NumberSuffixes.Length)
		{
			return NumberSuffixes[exponent - 1];
		}
		int index = exponent - NumberSuffixes.Length - 1;
		return string.Empty + (char)('a' + (index / 26) % 26) + (char)('a' + index % 26);
	}

	/// <summary>
	/// A countdown: "05:07:09", or "2d 05:07:09" from one day up. A time already past shows zero.
	/// </summary>
	public static string StringFromTimeInterval(TimeSpan interval)
	{
		if (interval < TimeSpan.Zero)
		{
			interval = TimeSpan.Zero;
		}

		string time = string.Format("{0:00}:{1:00}:{2:00}", interval.Hours, interval.Minutes, interval.Seconds);
		if (interval.Days > 0)
		{
			return string.Format("{0}d {1}", interval.Days, time);
		}
		return time;
	}

	/// <summary>
	/// A number from 0 up to (not including) 100, to compare with a chance in percent.
	/// </summary>
	public static double GetRandomChance()
	{
		return random.NextDouble() * 100.0;
	}

	/// <summary>
	/// Picks a key at random, each with a chance proportional to its value (the values need not add
	/// up to 100). Keys with no positive weight are never picked; an empty dictionary gives default.
	/// </summary>
	public static T GetObjectFromChancesInDictionary<T>(Dictionary<T, double> chances)
	{
		double total = 0;
		foreach (KeyValuePair<T, double> chance in chances)
		{
			if (chance.Value > 0)
			{
				total += chance.Value;
			}
		}

		double roll = random.NextDouble() * total;
		T picked = default(T);
		foreach (KeyValuePair<T, double> chance in chances)
		{
			if (chance.Value <= 0)
			{
				continue;
			}
			picked = chance.Key;
			roll -= chance.Value;
			if (roll < 0)
			{
				break;
			}
		}
		return picked;
	}

	/// <summary>
	/// The bonus name, with its amount in front when withNumber is set ("500 GOLD").
	/// </summary>
	public static string GetBonusObjectNameLocalized(BonusObject bonusObject, bool withNumber)
	{
		return GetBonusObjectDescription(bonusObject.bonusType, withNumber ? bonusObject.bonusNumber : 0, bonusObject.inventoryItemId);
	}

	/// <summary>
	/// Items (equipment, legendaries, artefacts, gems) are named by their own name key; any other
	/// bonus by "BONUS_" plus its type in upper case, e.g. "BONUS_GOLD". A positive number is put
	/// in front through "BONUS_AMOUNT"; for doubling bonuses the number is an exponent (3 = 8X).
	/// </summary>
	public static string GetBonusObjectDescription(BonusType type, double number, string itemId)
	{
		string name = null;
		if (!string.IsNullOrEmpty(itemId) && (type == BonusType.Object || type == BonusType.LegendaryObject || type == BonusType.Artefact || type == BonusType.Gem))
		{
			InventoryObject item = InventoryManager.Instance.GetInventoryItem(itemId);
			if (item != null)
			{
				name = Locale.GetString(item.itemName);
			}
		}
		if (name == null)
		{
			name = Locale.GetString("BONUS_" + type.ToString().ToUpper());
		}

		if (number <= 0)
		{
			return name;
		}

		string amount;
		if (type == BonusType.DoubleDamage || type == BonusType.DoubleLife)
		{
			amount = FormatNumber(Math.Pow(2, number), true) + "X";
		}
		else
		{
			amount = FormatNumber(number, true);
		}
		return Locale.GetString("BONUS_AMOUNT", amount, name);
	}

	/// <summary>
	/// The ability's description text with its duration in seconds.
	/// </summary>
	public static string GetDescriptionForAbility(Ability ability, double duration)
	{
		return Locale.GetString(ability.itemDescription, FormatNumber(duration, true));
	}

	/// <summary>
	/// The skill's description with the value of this tree entry, a percent for multiplying skills
	/// (0.25 shows as 25), as perk descriptions show it.
	/// </summary>
	public static string GetDescriptionForSkillTreeEntry(SkillTreeEntry entry)
	{
		double value = entry.value;
		if (entry.skill.isSkillMultiplying)
		{
			value *= 100;
		}
		return Locale.GetString(entry.skill.skillDescription, FormatNumber(value)).Replace("\\n", "\n");
	}
}
