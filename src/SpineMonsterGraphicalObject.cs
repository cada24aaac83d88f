using UnityEngine;

/// <summary>
/// A monster's figure: made hidden, named after its skeleton (or from a downloaded prefab),
/// shown by the stage when the monster spawns.
/// </summary>
public class SpineMonsterGraphicalObject : SpineGraphicalObject
{
	public static SpineMonsterGraphicalObject CreateMonsterGraphicalObject(string skeletonDataName, string skin)
	{
		GameObject go = new GameObject(skeletonDataName);
		SpineMonsterGraphicalObject monster = go.AddComponent<SpineMonsterGraphicalObject>();
		go.SetActive(false);
		return monster;
	}

	public static SpineMonsterGraphicalObject CreateMonsterGraphicalObject(SpineMonsterGraphicalObject template, string skin)
	{
		SpineMonsterGraphicalObject monster = Instantiate(template);
		monster.gameObject.SetActive(false);
		return monster;
	}
}
