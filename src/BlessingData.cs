using System.Collections.Generic;

/// <summary>
/// A blessing record: the skill it raises, the rarities it comes in with their values, whether it
/// applies globally (permanent) or only while its item is equipped, and the evolution stage that
/// unlocks it.
/// </summary>
public class BlessingData
{
	public enum Type
	{
		Invalid,
		Uncommon,
		Epic,
		Legendary
	}

	public string id;

	public Skill skill;

	public bool permanent;

	public int unlockStage;

	//skill value given at each supported rarity
	public Dictionary<Type, double> values = new Dictionary<Type, double>();

	public bool IsUnlocked()
	{
		return GameManager.Instance.evolutionStage >= unlockStage;
	}

	public bool Supports(Type type)
	{
		return values.ContainsKey(type);
	}
}
