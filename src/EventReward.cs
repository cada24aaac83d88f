using System.Collections.Generic;
using LitJson;

/// <summary>
/// A league event reward: the bonuses it gives, its badge, and the score threshold (exclusive
/// reward) it needs. A tier reward covers the ranks minRank to maxRank.
/// </summary>
public class EventReward
{
	public List<BonusObject> rewards = new List<BonusObject>();
	public int threshold;
	public EventBadge badge = EventBadge.None;
	public int minRank;
	public int maxRank;

	/// <summary>
	/// The ranks the tier covers: "Rank 1", "Ranks 4-10".
	/// </summary>
	public string GetBracketString()
	{
		if (maxRank > minRank)
		{
			return Locale.GetString("RANKS_TEXT", minRank, maxRank);
		}
		return Locale.GetString("RANK_TEXT", maxRank);
	}

	/// <summary>
	/// {maxRank, badge, threshold, rewards: [{type, number, item}]}: the bonus types by their
	/// bonus strings ("credits", "gold_arena_chest"...), item for an equipment reward. The tier
	/// starts after the previous tier's maxRank.
	/// </summary>
	public static EventReward FromJSON(JsonData data, int previousMaxRank)
	{
		EventReward reward = new EventReward();
		if (data.Keys.Contains("maxRank"))
		{
			reward.maxRank = (int)data["maxRank"];
			reward.minRank = previousMaxRank + 1;
		}
		if (data.Keys.Contains("threshold"))
		{
			reward.threshold = (int)data["threshold"];
		}
		if (data.Keys.Contains("badge"))
		{
			reward.badge = (EventBadge)System.Enum.Parse(typeof(EventBadge), (string)data["badge"], true);
		}
		for (int i = 0; i < data["rewards"].Count; i++)
		{
			JsonData entry = data["rewards"][i];
			BonusObject bonus = new BonusObject();
			bonus.bonusType = BonusManager.Instance.BonusTypeFromBonusString((string)entry["type"]);
			bonus.bonusNumber = (int)entry["number"];
			bonus.inventoryItemId = entry.Keys.Contains("item") ? (string)entry["item"] : null;
			reward.rewards.Add(bonus);
		}
		return reward;
	}
}
