using System.Collections.Generic;
using LitJson;

/// <summary>
/// State of a league event's leaderboard, and its top entries.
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
	public List<Entry> entries = new List<Entry>();

	/// <summary>
	/// {state: "available" | "final" | "not-available" | "rebuilding" | "waiting", top: [entry]}.
	/// </summary>
	public static GameEventLeaderboard FromJSON(JsonData data)
	{
		GameEventLeaderboard leaderboard = new GameEventLeaderboard();
		switch ((string)data["state"])
		{
			case "available": leaderboard.state = State.Available; break;
			case "final": leaderboard.state = State.Final; break;
			case "rebuilding": leaderboard.state = State.Rebuilding; break;
			case "waiting": leaderboard.state = State.WaitingForLeaderboards; break;
			default: leaderboard.state = State.NotAvailable; break;
		}
		for (int i = 0; data.Keys.Contains("top") && i < data["top"].Count; i++)
		{
			leaderboard.entries.Add(Entry.FromJSON(data["top"][i]));
		}
		return leaderboard;
	}
}
