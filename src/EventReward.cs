using System;
using System.Collections.Generic;

/// <summary>
/// A league event reward: the bonuses it gives, its badge, and the score threshold (exclusive
/// reward) it needs.
/// </summary>
public class EventReward
{
	public List<BonusObject> rewards = new List<BonusObject>();
	public int threshold;
	public EventBadge badge;

	public string GetBracketString()
	{
		throw new NotImplementedException("arena");
	}
}
