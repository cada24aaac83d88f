/// <summary>
/// One row of a guild leaderboard.
/// </summary>
public class GuildLeaderboardEntry
{
	public int rank;
	public Guild guild;
}
