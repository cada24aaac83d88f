/// <summary>
/// One player in a tournament leaderboard.
/// </summary>
public class TournamentLeaderboardEntry
{
	public string userName;
	public string userID;
	public int score;

	public TournamentLeaderboardEntry(string userName, string userID, int score)
	{
		this.userName = userName;
		this.userID = userID;
		this.score = score;
	}
}
