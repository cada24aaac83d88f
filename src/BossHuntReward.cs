using System;
using System.Collections.Generic;

/// <summary>
/// A boss hunt reward waiting to be claimed: shards and offerings per offering tier.
/// </summary>
public class BossHuntReward
{
	public int shards;
	public List<int> offerings = new List<int>();

	public int GetRewardTier()
	{
		throw new NotImplementedException("guilds");
	}
}
