using System;
using System.Collections.Generic;

/// <summary>
/// One boss hunt challenge (a stage): its tier, the lives range it covers and its rules.
/// </summary>
public class ChallengeModel
{
	public string challengeID;
	public int tier;
	public int rangeStart;
	public int rangeEnd;
	public double bossLife;
	public int heroLife;
	public Dictionary<string, double> challengeRules = new Dictionary<string, double>();

	public void FromCSV(CSVData csv)
	{
		throw new NotImplementedException("guilds");
	}

	public List<InventoryObject> GetChallengeItems(ItemType type)
	{
		throw new NotImplementedException("guilds");
	}
}
