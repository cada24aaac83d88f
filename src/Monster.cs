using System;
using UnityEngine;

/// <summary>
/// A monster of a stage: its name and element from the monster table, its figure, and the level
/// and type the stage gives it when it comes up.
/// </summary>
public class Monster
{
	public string monsterID;
	public string monsterName;
	public ElementType monsterElement;
	public int monsterLevel;
	public MonsterType monsterType;
	public TBGraphicalObject GraphicalObject;

	public double totalLife;
	public double currentLife;

	private bool isAlive;
	private float attackTimer;

	/// <summary>
	/// Reads the monster's row: its name and its element (column "element", an ElementType name;
	/// none when empty).
	/// </summary>
	public void LoadMonster(CSVData data)
	{
		monsterName = data["monsterName"];
		monsterElement = ElementType.None;
		string element = data["element"];
		if (!string.IsNullOrEmpty(element))
		{
			monsterElement = (ElementType)Enum.Parse(typeof(ElementType), element, true);
		}
	}

	/// <summary>
	/// Alive from Spawn until its life runs out.
	/// </summary>
	public bool IsAlive
	{
		get { return isAlive; }
	}

	/// <summary>
	/// The monster comes up with the full life of its level and type.
	/// </summary>
	public void Spawn()
	{
		totalLife = GameManager.Instance.GetMonsterLife(monsterLevel, monsterType);
		currentLife = totalLife;
		isAlive = true;
		attackTimer = GameManager.Instance.MonsterAttackInterval;
		if (GraphicalObject != null)
		{
			GraphicalObject.PlayAnimation("idle");
		}
	}

	/// <summary>
	/// Hides the monster's figure.
	/// </summary>
	public void CleanupMonster()
	{
		if (GraphicalObject != null)
		{
			GraphicalObject.Paused = true;
			GraphicalObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes a hit; at no life left the monster dies.
	/// </summary>
	public void Hit(double damage, HitType hitType)
	{
		if (!isAlive)
		{
			return;
		}

		currentLife -= damage;
		Damage.Show(damage, hitType, GameplayScene.Instance.GetMonsterPosition());
		if (GraphicalObject != null)
		{
			GraphicalObject.PlayAnimation("hit");
		}
		if (currentLife <= 0)
		{
			Die();
		}
	}

	/// <summary>
	/// The monster drops its gold (and the boss the location's reward), then the stage goes on: to
	/// the next monster, or, for the boss, to its end. In the intro the first kill moves the intro on.
	/// </summary>
	private void Die()
	{
		isAlive = false;
		currentLife = 0;

		GameManager game = GameManager.Instance;
		Level level = game.currentLevel;
		Vector3 position = GameplayScene.Instance.GetMonsterPosition();

		SoundManager.Instance.PlayMonsterDeathSound(monsterType == MonsterType.Boss);
		BonusManager.Instance.SpawnGoldBonus(game.GetGoldForMonster(monsterType), position, monsterType != MonsterType.Minion, false);
		SoundManager.Instance.PlayGoldDropSound();
		if (monsterType == MonsterType.Boss && level.location.locationReward != null)
		{
			BonusObject reward = level.location.locationReward.Clone();
			BonusGraphicalObject rewardGraphics = new GameObject("locationReward").AddComponent<BonusGraphicalObject>();
			reward.InitWithGraphicalObject(rewardGraphics);
			rewardGraphics.InitObjectSprite();
			BonusManager.Instance.SpawnBonus(reward, position, false);
		}
		CleanupMonster();

		if (game.StartGameTutorialInProgress)
		{
			level.AdvanceToNextMonster();
			game.startGameTutorial.AdvanceTutorial();
		}
		else if (monsterType == MonsterType.Boss)
		{
			level.FinishLevel();
		}
		else
		{
			level.AdvanceToNextMonster();
		}
	}

	/// <summary>
	/// Damage of one of the monster's shots.
	/// </summary>
	public double GetAttackDamage()
	{
		return GameManager.Instance.GetMonsterDamage(monsterLevel, monsterType);
	}

	/// <summary>
	/// The monster shoots at the hero at a steady pace; its shots fly to the hero (the stage checks
	/// when they land).
	/// </summary>
	public void Update(float delta)
	{
		Level level = GameManager.Instance.currentLevel;
		if (isAlive)
		{
			attackTimer -= delta;
			if (attackTimer <= 0)
			{
				attackTimer += GameManager.Instance.MonsterAttackInterval;
				Bullet shot = new Bullet();
				shot.startPosition = GameplayScene.Instance.GetMonsterPosition();
				shot.endPosition = GameplayScene.Instance.GetHeroPosition();
				shot.flightTime = GameManager.Instance.MonsterShotFlightTime;
				level.monsterProjectileObjects.Add(shot);
				SoundManager.Instance.PlayMonsterAttackSound(monsterType == MonsterType.Boss);
				if (GraphicalObject != null)
				{
					GraphicalObject.PlayAnimation("attack");
				}
			}
		}
		foreach (Bullet shot in level.monsterProjectileObjects)
		{
			shot.Update(delta);
		}
	}
}
