using System;
using System.Collections.Generic;
using System.Globalization;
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

	private int playerWins;

	/// <summary>
	/// The whole hunt (GameServer's BossHuntEndpoints): its id, tier, time window, reward and cup
	/// tiers, then its status. Its stages are the challenge models of its tier, in table order.
	/// </summary>
	public void FromJSON(JsonData data)
	{
		bossHuntID = (string)data["id"];
		tier = (int)data["tier"];
		startTime = ReadTime(data["start_time"]);
		endTime = ReadTime(data["end_time"]);
		rewardPercentage = Guild.Number(data["reward_percentage"]);
		rewardType = GuildManager.GuildBonusTypeFromString((string)data["reward_type"]);
		accelerateBossRewards = new List<AccelerateBossRewardInfo>();
		for (int i = 0; i < data["cup_rewards"].Count; i++)
		{
			accelerateBossRewards.Add(AccelerateBossRewardInfo.FromJSON(data["cup_rewards"][i]));
		}
		stages = new List<ChallengeModel>();
		foreach (ChallengeModel model in ChallengeManager.Instance.challengeModels.Values)
		{
			if (model.tier == tier)
			{
				stages.Add(model);
			}
		}
		ReadStatusFromJSON(data);
	}

	/// <summary>
	/// What fights change: the status, lives, cups and contributors, the player's kills and fight
	/// timer (a boss kill answers with it).
	/// </summary>
	public void ReadStatusFromJSON(JsonData data)
	{
		string state = (string)data["status"];
		status = state == "upcoming" ? BossHuntStatus.Upcoming : state == "won" ? BossHuntStatus.Won : state == "lost" ? BossHuntStatus.Lost : BossHuntStatus.Active;
		endTime = ReadTime(data["end_time"]);
		livesLeft = (int)data["lives_left"];
		totalLives = (int)data["total_lives"];
		currentCups = (int)data["cups"];
		currentCupContributions = Guild.ReadMembers(data["contributions"]);
		for (int i = 0; i < currentCupContributions.Count; i++)
		{
			currentCupContributions[i].cups = (int)data["contributions"][i]["cups"];
		}
		playerWins = (int)data["my_kills"];
		timer.FromJSON(data["timer"]);
	}

	/// <summary>
	/// The player's kills in this hunt.
	/// </summary>
	public int GetCurrentPlayerWins()
	{
		return playerWins;
	}

	private static DateTime ReadTime(JsonData value)
	{
		return DateTime.ParseExact((string)value, "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
	}
}
