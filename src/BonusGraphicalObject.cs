using System;
using UnityEngine;

/// <summary>
/// On-screen view of a bonus: a sprite or coins that spawn, then fly to the bonus's collect point.
/// </summary>
public class BonusGraphicalObject : MonoBehaviour
{
	/// <summary>
	/// Set by BonusObject.InitWithGraphicalObject.
	/// </summary>
	[NonSerialized]
	public BonusObject bonusObject;

	public void InitObjectSprite()
	{
		throw new NotImplementedException("stage");
	}

	public void InitObjectSpriteFromChestBonus(ChestBonusObject chestBonusObject)
	{
		throw new NotImplementedException("stage");
	}

	public void SpawnCoins(int numCoins)
	{
		throw new NotImplementedException("stage");
	}

	public void PlayAnimation(string animationName)
	{
		throw new NotImplementedException("stage");
	}

	public void CleanupGraphicalObject()
	{
		Destroy(gameObject);
	}
}
