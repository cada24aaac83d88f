using UnityEngine;

/// <summary>
/// A floating damage text taken from the pool; given back to it on Cleanup once its clip is
/// over.
/// </summary>
public class Damage
{
	public GameObject textObject;

	/// <summary>
	/// The text's clip has ended: DamageText then hides the text and gives it back to the pool.
	/// </summary>
	public bool animationFinished
	{
		get { return textObject == null || !textObject.activeSelf; }
	}

	public void Cleanup()
	{
		if (textObject != null)
		{
			ObjectPoolManager.Instance.Destroy(PoolId.DamageText, textObject);
		}
		textObject = null;
	}

	/// <summary>
	/// Shows a floating text for a hit at a place of the stage; the current level keeps it until
	/// its clip is over. Nothing is shown in a test run (no graphics).
	/// </summary>
	public static Damage Show(double value, HitType hitType, Vector3 position)
	{
		Level level = GameManager.Instance.currentLevel;
		if (Cheats.Instance.testRun || level == null)
		{
			return null;
		}

		Damage damage = new Damage();
		damage.textObject = ObjectPoolManager.Instance.Spawn(PoolId.DamageText);
		damage.textObject.transform.position = position;
		damage.textObject.transform.GetChild(0).GetComponent<DamageText>().SetDamage(value, hitType);
		level.damageObjects.Add(damage);
		return damage;
	}
}
