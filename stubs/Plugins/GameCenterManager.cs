// Stand-in for the leaderboard plugin's GameCenterManager (Game Center / Google Play Games are not available
// here). SendScores gets no score from its caller; this plain stand-in records when each send happened.
using System;
using System.Collections.Generic;

public class GameCenterManager
{
	private static GameCenterManager instance;

	/// <summary>The local time of each SendScores call, oldest first.</summary>
	public static readonly List<DateTime> ScoresSent = new List<DateTime>();

	private GameCenterManager()
	{
	}

	public static GameCenterManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameCenterManager();
			}
			return instance;
		}
	}

	public void SendScores()
	{
		ScoresSent.Add(DateTime.Now);
	}
}
