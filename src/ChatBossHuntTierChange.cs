/// <summary>
/// A change of boss hunt difficulty announced in the chat.
/// </summary>
public class ChatBossHuntTierChange : IChatElement
{
	public string userId;
	public string userName;
	public int difficulty;

	/// <summary>
	/// Names the player as the guild now knows them (their name when they sent it for a leaver).
	/// </summary>
	public string GetMessage(Guild guild)
	{
		GuildMember member = guild.members.Find(x => x.userID == userId);
		return Locale.GetString("GUILD_CHAT_TIER_CHANGE", member != null ? member.nickname : userName, difficulty);
	}
}
