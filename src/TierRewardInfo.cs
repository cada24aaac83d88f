using System;
using LitJson;

/// <summary>
/// The reward of one boss hunt tier.
/// </summary>
public class TierRewardInfo
{
	public static TierRewardInfo FromJSON(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}
}
