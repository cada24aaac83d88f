/// <summary>
/// The boss of the guild's hunt died: userName took its last life, and the guild gained a bonus.
/// </summary>
public class ChatBossHuntEvent : IChatElement
{
	public string userName;
	public double rewardPercentage;
	public ItemType rewardType;

	public string GetMessage()
	{
		return Locale.GetString("GUILD_CHAT_BOSS_DIED", userName, rewardPercentage, GuildManager.RewardStringFromItemType(rewardType));
	}
}
