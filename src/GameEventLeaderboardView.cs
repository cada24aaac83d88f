using System;
using UnityEngine;

/// <summary>
/// Shows a league event's leaderboard.
/// </summary>
public class GameEventLeaderboardView : MonoBehaviour
{
	public void Clear()
	{
		throw new NotImplementedException("arena");
	}

	public void SetValues(GameEventLeaderboard leaderboard)
	{
		throw new NotImplementedException("arena");
	}
}
