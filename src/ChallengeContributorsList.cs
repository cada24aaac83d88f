using System;
using System.Collections.Generic;

/// <summary>
/// Popup listing the members who contributed cups to the boss hunt.
/// </summary>
public class ChallengeContributorsList : BaseGuildPopup
{
	public static ChallengeContributorsList Spawn(List<GuildMember> contributors, bool showCups)
	{
		throw new NotImplementedException("guilds");
	}
}
