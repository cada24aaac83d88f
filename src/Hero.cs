using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's fighter: its figures (one skeleton per weapon family), its shots at the monster
/// and the monster's shots at it. Its damage is the current weapon's, its life the current
/// armor's (kept by InventoryManager); the hero skills give it critical hits, killing blows,
/// dodges and an auto attack.
/// </summary>
public class Hero
{
	public HeroGraphicalObject GraphicalObject;
	public List<HeroGraphicalObject> heroGraphicalObjects = new List<HeroGraphicalObject>();

	private float autoAttackTimer;
	private float autoFireTimer;
	private float autoTapTimer;

	/// <summary>
	/// Makes one figure per weapon skeleton; each holds the gun art of its weapons (normal and
	/// legendary) in its "GUN" slot.
	/// </summary>
	public Hero()
	{
		foreach (InventoryObject weapon in InventoryManager.Instance.weapons)
		{
			while (heroGraphicalObjects.Count <= weapon.skeletonIndex)
			{
				GameObject figure = new GameObject("hero_" + heroGraphicalObjects.Count);
				figure.SetActive(false);
				HeroGraphicalObject graphics = figure.AddComponent<HeroGraphicalObject>();
				heroGraphicalObjects.Add(graphics);
			}
			Spine.Skeleton skeleton = heroGraphicalObjects[weapon.skeletonIndex].GetSpineSkeleton();
			skeleton.AddAttachment("GUN", new Spine.RegionAttachment(weapon.modelName) { Width = 200, Height = 100 });
			skeleton.AddAttachment("GUN", new Spine.RegionAttachment(weapon.modelName + "2") { Width = 200, Height = 100 });
		}
	}

	/// <summary>
	/// Shows the equipped weapon on the hero: the weapon's skeleton.
	/// </summary>
	public void UpdateCurrentEquipment()
	{
		Weapon weapon = InventoryManager.Instance.currentWeapon;
		if (weapon == null || weapon.skeletonIndex >= heroGraphicalObjects.Count)
		{
			return;
		}

		for (int i = 0; i < heroGraphicalObjects.Count; i++)
		{
			heroGraphicalObjects[i].gameObject.SetActive(i == weapon.skeletonIndex);
		}
		GraphicalObject = heroGraphicalObjects[weapon.skeletonIndex];
		GraphicalObject.PlayAnimation("idle");
	}

	/// <summary>
	/// Damage of one shot: the current weapon's, doubled (or more) while Rage runs.
	/// </summary>
	public double GetTapDamage()
	{
		double damage = InventoryManager.Instance.currentWeapon.Damage;
		if (InventoryManager.Instance.getExtraDPTAbility().IsActive)
		{
			damage *= GameManager.Instance.RageDamageMultiplier;
		}
		return damage;
	}

	/// <summary>
	/// Critical chance in percent: the stat, raised while Focus runs.
	/// </summary>
	public double GetCriticalChance()
	{
		double chance = GameManager.Instance.currentCriticalChance;
		if (InventoryManager.Instance.getExtraCCAbility().IsActive)
		{
			chance += GameManager.Instance.FocusCriticalChance;
		}
		return Math.Min(100, chance);
	}

	/// <summary>
	/// Chance in percent that a hit kills a minion or an elite at once (the killingBlow skill,
	/// capped).
	/// </summary>
	public double GetKillingBlowChance()
	{
		return Math.Min(GameManager.Instance.GetSkillValue("killingBlow"), GameManager.Instance.statCaps["killingBlow"]);
	}

	/// <summary>
	/// Chance in percent that a monster shot misses the hero (the dodge skill, capped).
	/// </summary>
	public double GetDodgeChance()
	{
		return Math.Min(GameManager.Instance.GetSkillValue("dodge"), GameManager.Instance.statCaps["dodge"]);
	}

	/// <summary>
	/// Fires a shot at the monster (a tap, the auto attack or Overdrive).
	/// </summary>
	public void Shoot()
	{
		Level level = GameManager.Instance.currentLevel;
		Bullet shot = new Bullet();
		shot.startPosition = GameplayScene.Instance.GetHeroPosition();
		shot.endPosition = GameplayScene.Instance.GetMonsterPosition();
		shot.flightTime = GameManager.Instance.HeroShotFlightTime;
		level.bulletObjects.Add(shot);
		if (GraphicalObject != null)
		{
			GraphicalObject.PlayAnimation("shoot");
		}
		SoundManager.Instance.PlayShootSound();
	}

	/// <summary>
	/// A hero shot landed on the monster at this point: a killing blow (not on the boss), a
	/// critical hit or a plain hit.
	/// </summary>
	public void HitMonster(Vector3 position)
	{
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		if (monster == null || !monster.IsAlive)
		{
			return;
		}

		double damage = GetTapDamage();
		HitType hitType = HitType.Normal;
		if (monster.monsterType != MonsterType.Boss && GetKillingBlowChance() > CommonUtils.GetRandomChance())
		{
			damage = monster.currentLife;
			hitType = HitType.KillingBlow;
		}
		else if (GetCriticalChance() > CommonUtils.GetRandomChance())
		{
			damage *= GameManager.Instance.currentCriticalDamageMultiplier;
			hitType = HitType.Critical;
		}
		monster.Hit(damage, hitType);
	}

	/// <summary>
	/// A monster shot reached the hero: the shield stops it, a dodge avoids it, otherwise it takes
	/// the hero's life; at no life left the hero dies and the stage fails.
	/// </summary>
	public void Hit()
	{
		Level level = GameManager.Instance.currentLevel;
		Monster monster = level.GetCurrentMonster();
		InventoryManager inventory = InventoryManager.Instance;
		if (monster == null || !monster.IsAlive || inventory.currentLife <= 0 || inventory.getShieldAbility().IsActive)
		{
			return;
		}

		if (GetDodgeChance() > CommonUtils.GetRandomChance())
		{
			ShowDamageText(0, HitType.Dodge);
			return;
		}

		double damage = monster.GetAttackDamage();
		inventory.currentLife = Math.Max(0, inventory.currentLife - damage);
		ShowDamageText(damage, HitType.Hero);
		if (inventory.currentLife <= 0)
		{
			Die();
		}
	}

	private void Die()
	{
		GameManager.Instance.LivesLostCount++;
		// A stage started again after a death starts with full life.
		if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer)
		{
			InventoryManager.Instance.lifeRatioSinglePlayerMode = 0;
		}
		else if (GameManager.Instance.currentGameMode == GameMode.Tournament)
		{
			InventoryManager.Instance.lifeRatioTournamentMode = 0;
		}
		if (GraphicalObject != null)
		{
			GraphicalObject.PlayAnimation("death");
		}
		SoundManager.Instance.PlayHeroDieSound();
		GameManager.Instance.currentLevel.FailLevel();
	}

	public void ShowDamageText(double value, HitType hitType)
	{
		Damage.Show(value, hitType, GameplayScene.Instance.GetHeroPosition());
	}

	/// <summary>
	/// The hero's auto attack (shots a second from the heroAutoAttack skill), Overdrive's rapid
	/// fire and the auto-tap boost's taps.
	/// </summary>
	public void Update(float delta)
	{
		double autoAttacksPerSecond = GameManager.Instance.currentHeroAutoAttackPerSecond;
		if (autoAttacksPerSecond > 0)
		{
			ShootAtRate(ref autoAttackTimer, autoAttacksPerSecond, delta);
		}
		if (InventoryManager.Instance.getAutoFireAbility().IsActive)
		{
			ShootAtRate(ref autoFireTimer, GameManager.Instance.OverdriveShotsPerSecond, delta);
		}
		if (InventoryManager.Instance.AutoTapBoostActive)
		{
			ShootAtRate(ref autoTapTimer, GameManager.Instance.AutoTapShotsPerSecond, delta);
		}
	}

	/// <summary>
	/// Counts the timer on and shoots once it reaches one shot's interval at that rate.
	/// </summary>
	private void ShootAtRate(ref float timer, double shotsPerSecond, float delta)
	{
		timer += delta;
		if (timer >= 1 / shotsPerSecond)
		{
			timer = 0;
			Shoot();
		}
	}
}
