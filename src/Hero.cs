using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's fighter: its figures (one skeleton per weapon family), its shots at the monster
/// and the monster's shots at it.
/// </summary>
public class Hero
{
	public HeroGraphicalObject GraphicalObject;
	public List<HeroGraphicalObject> heroGraphicalObjects = new List<HeroGraphicalObject>();

	/// <summary>
	/// A hero shot landed on the monster at this point.
	/// </summary>
	public void HitMonster(Vector3 position)
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// A monster shot reached the hero.
	/// </summary>
	public void Hit()
	{
		throw new NotImplementedException("stage");
	}

	public double GetKillingBlowChance()
	{
		throw new NotImplementedException("stage");
	}

	public double GetDodgeChance()
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// Shows the equipped weapon and armor on the hero.
	/// </summary>
	public void UpdateCurrentEquipment()
	{
		throw new NotImplementedException("stage");
	}
}
