using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One boss hunt challenge (a stage): its tier, the lives range it covers and its rules.
/// </summary>
public class ChallengeModel
{
	public string challengeID;
	public int tier;
	public int rangeStart;
	public int rangeEnd;
	/// <summary>
	/// The boss's life, in shots of the weapon as the challenge has it.
	/// </summary>
	public double bossLife;
	/// <summary>
	/// Boss shots the hero takes, with the armor's life as the challenge has it.
	/// </summary>
	public int heroLife;
	public Dictionary<string, double> challengeRules = new Dictionary<string, double>();

	/// <summary>
	/// A row of GameDesign/Guilds/challenge_models: challengeID, tier, range_start, range_end
	/// (the hunt's lives left it is played at), boss_life, hero_life and rules
	/// ("rule=value;rule=value", may be empty).
	/// </summary>
	public void FromCSV(CSVData csv)
	{
		challengeID = csv["challengeID"];
		tier = csv.IntValue("tier");
		rangeStart = csv.IntValue("range_start");
		rangeEnd = csv.IntValue("range_end");
		bossLife = csv.DoubleValue("boss_life");
		heroLife = csv.IntValue("hero_life");
		challengeRules = new Dictionary<string, double>();
		foreach (string rule in (csv["rules"] ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] parts = rule.Split('=');
			challengeRules[parts[0].Trim()] = double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// The items of that type the challenge lets the player use: those of its tier (all of them
	/// for tier 0).
	/// </summary>
	public List<InventoryObject> GetChallengeItems(ItemType type)
	{
		InventoryManager inventory = InventoryManager.Instance;
		List<InventoryObject> items = type == ItemType.Weapon ? inventory.weapons : type == ItemType.Armor ? inventory.armors : inventory.robots;
		return items.FindAll(item => tier == 0 || item.tier == tier);
	}
}
