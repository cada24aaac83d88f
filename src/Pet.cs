using System;
using UnityEngine;

/// <summary>
/// The hero's companion (the equipped robot), which also shoots at the monster.
/// </summary>
public class Pet
{
	public TBGraphicalObject GraphicalObject;

	/// <summary>
	/// A pet shot landed on the monster at this point.
	/// </summary>
	public void HitMonster(Vector3 position)
	{
		throw new NotImplementedException("stage");
	}
}
