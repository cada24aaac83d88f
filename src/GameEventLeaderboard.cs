using LitJson;

/// <summary>
/// State of a league event's leaderboard.
/// </summary>
public class GameEventLeaderboard
{
	public enum State
	{
		Available,
		Final,
		NotAvailable,
		Rebuilding,
		WaitingForLeaderboards
	}

	/// <summary>
	/// One row of an event top list.
	/// </summary>
	public class Entry
	{
		public int rank;
		public string userName;
		public int score;

		public static Entry FromJSON(JsonData data)
		{
			Entry entry = new Entry();
			entry.rank = (int)data["rank"];
			entry.userName = data["userName"].ToString();
			entry.score = (int)data["score"];
			return entry;
		}
	}

	public State state;
}
