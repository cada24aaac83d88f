using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One guild boss hunt as the server reports it: its stages, lives, cups and fight timer.
/// </summary>
public class BossHunt
{
	public string bossHuntID;
	public int tier;
	public BossHuntStatus status;
	public DateTime startTime;
	public DateTime endTime;
	public List<ChallengeModel> stages = new List<ChallengeModel>();
	public int livesLeft;
	public int totalLives;
	public double rewardPercentage;
	public ItemType rewardType;
	public int currentCups;
	public List<AccelerateBossRewardInfo> accelerateBossRewards;
	public List<GuildMember> currentCupContributions;
	public BossHuntTimer timer = new BossHuntTimer();

	public void FromJSON(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	public void ReadStatusFromJSON(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	public int GetCurrentPlayerWins()
	{
		throw new NotImplementedException("guilds");
	}
}
