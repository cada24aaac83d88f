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

	//shards a roll costs on an item of tier 1, per rarity rolled; the price grows with the tier
	private static readonly Dictionary<BlessingData.Type, double> shardPricesTier1 = new Dictionary<BlessingData.Type, double>
	{
		{ BlessingData.Type.Uncommon, 50 },
		{ BlessingData.Type.Epic, 200 },
		{ BlessingData.Type.Legendary, 500 }
	};

	/// <summary>
	/// Shards that rolling a blessing of this rarity costs on an item of this tier.
	/// </summary>
	public static double GetBlessingShardPrice(BlessingData.Type type, int tier)
	{
		return shardPricesTier1[type] * tier;
	}
}
