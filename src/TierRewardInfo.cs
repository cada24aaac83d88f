using LitJson;

/// <summary>
/// The reward of one boss hunt tier (difficulty): its lives, the guild bonus and each member's
/// shards and offering when won.
/// </summary>
public class TierRewardInfo
{
	public int tier;
	public int lives;
	public double rewardPercentage;
	public int shards;
	public int offeringTier;

	public static TierRewardInfo FromJSON(JsonData data)
	{
		TierRewardInfo info = new TierRewardInfo();
		info.tier = (int)data["tier"];
		info.lives = (int)data["lives"];
		info.rewardPercentage = Guild.Number(data["reward_percentage"]);
		info.shards = (int)data["shards"];
		info.offeringTier = (int)data["offering_tier"];
		return info;
	}
}
