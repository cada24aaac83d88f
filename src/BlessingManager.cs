using System;
using System.Collections.Generic;

/// <summary>
/// All blessing records, with the queries on the evolution stages that unlock them.
/// </summary>
public class BlessingManager
{
	public List<BlessingData> blessings = new List<BlessingData>();

	/// <summary>
	/// The blessings that this stage unlocks.
	/// </summary>
	public List<BlessingData> GetUnlockedForStage(int stage)
	{
		return blessings.FindAll(data => data.unlockStage == stage);
	}

	/// <summary>
	/// The blessings unlocked by evolving from startStage to endStage: unlocked after the first and
	/// up to the second.
	/// </summary>
	public List<BlessingData> GetUnlockedOnMultipleEvolve(int startStage, int endStage)
	{
		return blessings.FindAll(data => data.unlockStage > startStage && data.unlockStage <= endStage);
	}

	public static double GetBlessingShardPrice(BlessingData.Type type, int tier)
	{
		throw new NotImplementedException("inventory");
	}
}
