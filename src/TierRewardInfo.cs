using LitJson;

/// <summary>
/// The reward of one boss hunt tier (difficulty): each member's shards when won.
/// </summary>
public class TierRewardInfo
{
	public int tier;
	public int shards;

	public static TierRewardInfo FromJSON(JsonData data)
	{
		TierRewardInfo info = new TierRewardInfo();
		info.tier = (int)data["tier"];
		info.shards = (int)data["shards"];
		return info;
	}
}
