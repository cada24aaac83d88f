using System.Collections.Generic;

/// <summary>
/// One arena world (a row of GameDesign/Arena/arenaTiers): the arena points that open it, the
/// energy multiplier of the chests won there, its exclusive items, won one after the other, and
/// the player's wins there.
/// </summary>
public class ArenaTier
{
	public string name;
	public long arenaPoints;
	public double energyMultiplier = 1;
	public List<string> exclusiveItems = new List<string>();
	public int nbWins;

	/// <summary>
	/// The exclusive item the next win gives, or null once all are won.
	/// </summary>
	public string currentExclusiveItem
	{
		get
		{
			if (nbWins >= 0 && nbWins < exclusiveItems.Count)
			{
				return exclusiveItems[nbWins];
			}
			return null;
		}
	}
}
