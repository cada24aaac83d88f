using System.Collections.Generic;

/// <summary>
/// One arena world: its exclusive items, won one after the other, and the player's wins there.
/// </summary>
public class ArenaTier
{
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
