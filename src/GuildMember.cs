global using GuildRole = GuildMember.Role;

/// <summary>
/// One member of a guild (or one player asking to join it). id names the membership (what the
/// admin calls send); userID is the player's.
/// </summary>
public class GuildMember
{
	/// <summary>
	/// Ordered: every role above Member may manage the guild.
	/// </summary>
	public enum Role
	{
		Member,
		Officer,
		Leader,
		member = Member
	}

	public string id;
	public string userID;
	public string nickname;
	public string armorId;
	public Role role;
	public int maxLevel;
	/// <summary>
	/// Cups won for the guild's boss hunt (its contributors).
	/// </summary>
	public int cups;
}
