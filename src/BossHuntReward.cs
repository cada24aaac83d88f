using System.Collections.Generic;
using LitJson;

/// <summary>
/// A boss hunt reward waiting to be claimed: shards and offerings per offering tier.
/// </summary>
public class BossHuntReward
{
	public int shards;
	public List<int> offerings = new List<int>();

	private int tier;

	/// <summary>
	/// The difficulty of the hunt won.
	/// </summary>
	public int GetRewardTier()
	{
		return tier;
	}

	/// <summary>
	/// {tier, shards, offerings: [count of offering tier 1, 2...]}, as the server's claim gives it
	/// and the save keeps it.
	/// </summary>
	public static BossHuntReward FromJSON(JsonData data)
	{
		BossHuntReward reward = new BossHuntReward();
		reward.tier = (int)data["tier"];
		reward.shards = (int)data["shards"];
		for (int i = 0; i < data["offerings"].Count; i++)
		{
			reward.offerings.Add((int)data["offerings"][i]);
		}
		return reward;
	}

	public JsonData ToJSON()
	{
		JsonData data = new JsonData();
		data["tier"] = tier;
		data["shards"] = shards;
		JsonData counts = new JsonData();
		counts.SetJsonType(JsonType.Array);
		offerings.ForEach(x => counts.Add(x));
		data["offerings"] = counts;
		return data;
	}
}
