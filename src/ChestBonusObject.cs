using System;

/// <summary>
/// One reward shown in the open chest screen (prefab).
/// </summary>
public class ChestBonusObject : BonusGraphicalObject
{
	public void SetBonusObject(BonusObject chestItem)
	{
		throw new NotImplementedException("store");
	}
}
