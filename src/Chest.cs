using System.Collections.Generic;

/// <summary>
/// The rewards of one opened chest.
/// </summary>
public class Chest
{
	public List<BonusObject> chestItems;

	public Chest()
	{
		chestItems = new List<BonusObject>();
	}
}
