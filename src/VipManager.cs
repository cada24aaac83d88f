using System;

/// <summary>
/// VIP points and the permanent bonuses of the VIP levels they reach.
/// </summary>
public class VipManager
{
	private static VipManager _instance;

	public long currentVipPoints;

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

	public int GetCurrentVipLevel()
	{
		throw new NotImplementedException("store");
	}

	/// <summary>
	/// Value of a permanent VIP bonus at the current level, 0 when the level has none.
	/// </summary>
	public double VipBonusValue(BonusType bonusType)
	{
		throw new NotImplementedException("store");
	}

	public bool SkipAdsPermanent()
	{
		return VipBonusValue(BonusType.SkipAdsPermanent) > 0;
	}
}
