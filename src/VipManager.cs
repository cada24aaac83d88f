using System.Collections.Generic;

/// <summary>
/// VIP points and the permanent bonuses of the VIP levels they reach. The levels are the table
/// GameDesign/vipLevels: the points a level needs, and one column per bonus (its bonus string) with
/// the value the level gives.
/// </summary>
public class VipManager
{
	private static VipManager _instance;

	public long currentVipPoints;

	private List<CSVData> levels;

	private VipManager() { }

	public static VipManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new VipManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Rows by level, level 1 first.
	/// </summary>
	private List<CSVData> Levels
	{
		get
		{
			if (levels == null)
			{
				levels = CSVLoader.LoadMultiple("GameDesign/vipLevels");
				levels.Sort((a, b) => a.IntValue("level").CompareTo(b.IntValue("level")));
			}
			return levels;
		}
	}

	/// <summary>
	/// The highest level whose points are reached, 0 below level 1.
	/// </summary>
	public int GetCurrentVipLevel()
	{
		int level = 0;
		foreach (CSVData row in Levels)
		{
			if (currentVipPoints >= row.IntValue("points"))
			{
				level = row.IntValue("level");
			}
		}
		return level;
	}

	public long GetPointsForVipLevel(int vipLevel)
	{
		return Levels[vipLevel - 1].IntValue("points");
	}

	/// <summary>
	/// The bonuses a level gives, with their values.
	/// </summary>
	public Dictionary<BonusType, double> GetBonusesForVipLevel(int vipLevel)
	{
		Dictionary<BonusType, double> bonuses = new Dictionary<BonusType, double>();
		CSVData row = Levels[vipLevel - 1];
		foreach (string key in row.GetKeys())
		{
			BonusType type = BonusManager.Instance.BonusTypeFromBonusString(key);
			if (type != BonusType.Invalid && row.DoubleValue(key) > 0)
			{
				bonuses[type] = row.DoubleValue(key);
			}
		}
		return bonuses;
	}

	/// <summary>
	/// Value of a permanent VIP bonus at the current level, 0 when the level has none.
	/// </summary>
	public double VipBonusValue(BonusType bonusType)
	{
		int level = GetCurrentVipLevel();
		if (level == 0)
		{
			return 0;
		}
		double value;
		return GetBonusesForVipLevel(level).TryGetValue(bonusType, out value) ? value : 0;
	}

	public bool SkipAdsPermanent()
	{
		return VipBonusValue(BonusType.SkipAdsPermanent) > 0;
	}
}
