using UnityEngine;

/// <summary>
/// The hero's companion (the equipped robot), which also shoots at the monster: one shot every
/// robot attack interval, quicker with the minion speed bonus, for the robot's damage.
/// </summary>
public class Pet
{
	public TBGraphicalObject GraphicalObject;

	private float attackTimer;

	/// <summary>
	/// Seconds between two shots.
	/// </summary>
	public double GetAttackInterval()
	{
		return InventoryManager.Instance.currentRobot.AttackInterval / (1 + GameManager.Instance.CurrentAutoAttackBonus / 100);
	}

	public void Update(float delta)
	{
		Level level = GameManager.Instance.currentLevel;
		Monster monster = level.GetCurrentMonster();
		if (InventoryManager.Instance.currentRobot == null || monster == null || !monster.IsAlive)
		{
			return;
		}

		attackTimer += delta;
		if (attackTimer >= GetAttackInterval())
		{
			attackTimer = 0;
			Bullet shot = new Bullet();
			shot.IsPetBullet = true;
			shot.startPosition = GraphicalObject != null ? GraphicalObject.transform.position : GameplayScene.Instance.GetHeroPosition();
			shot.endPosition = GameplayScene.Instance.GetMonsterPosition();
			shot.flightTime = GameManager.Instance.HeroShotFlightTime;
			level.bulletObjects.Add(shot);
			if (GraphicalObject != null)
			{
				GraphicalObject.PlayAnimation("attack_animation");
			}
			SoundManager.Instance.PlayMinionShootSound();
		}
	}

	/// <summary>
	/// A pet shot landed on the monster at this point.
	/// </summary>
	public void HitMonster(Vector3 position)
	{
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		if (monster == null || !monster.IsAlive)
		{
			return;
		}
		monster.Hit(InventoryManager.Instance.currentRobot.Damage, HitType.Pet);
	}
}
