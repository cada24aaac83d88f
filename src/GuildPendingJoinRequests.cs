using System;

/// <summary>
/// Popup listing the players asking to join the guild.
/// </summary>
public class GuildPendingJoinRequests : BaseGuildPopup
{
	public static GuildPendingJoinRequests Spawn(Guild guild)
	{
		throw new NotImplementedException("guilds");
	}
}
