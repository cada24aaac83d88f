using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bonus monster (the alien) that comes by now and then; hitting it drops a bonus picked with
/// the chances of the current chance set (keys such as "gold", "premiumCurrency", "movie", "gem",
/// "Nuke", "Heal", "Shield", "Overdrive", "Focus", "Rage"), worth bonusValues (or
/// bonusValuesAfterAd after an ad). The chances and values are read from GameDesign/bonusMonster.
/// </summary>
public class BonusMonster
{
	public enum ChanceSet
	{
		SinglePlayer,
		SinglePlayerAfterAd,
		Arena,
		ArenaAfterAd
	}

	public bool isAlive;

	/// <summary>
	/// Where the alien flies while it is there.
	/// </summary>
	public Vector3 position;

	/// <summary>
	/// Seconds before the alien flies away unhit.
	/// </summary>
	public float timeLeft;

	public Dictionary<ChanceSet, Dictionary<string, double>> chances = new Dictionary<ChanceSet, Dictionary<string, double>>();
	public Dictionary<string, int> bonusValues = new Dictionary<string, int>();
	public Dictionary<string, int> bonusValuesAfterAd = new Dictionary<string, int>();

	public BonusMonster()
	{
		foreach (ChanceSet chanceSet in Enum.GetValues(typeof(ChanceSet)))
		{
			chances[chanceSet] = new Dictionary<string, double>();
		}
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/bonusMonster"))
		{
			string bonus = row["bonus"];
			bonusValues[bonus] = row.IntValue("value");
			bonusValuesAfterAd[bonus] = row.IntValue("valueAfterAd");
			foreach (ChanceSet chanceSet in Enum.GetValues(typeof(ChanceSet)))
			{
				chances[chanceSet][bonus] = row.DoubleValue(chanceSet.ToString());
			}
		}
	}

	public Dictionary<string, double> GetChances(ChanceSet chanceSet)
	{
		return chances[chanceSet];
	}

	/// <summary>
	/// Gold of the alien's gold bonus: the gold of that many minions of the current level.
	/// </summary>
	public double GetGoldBonus(bool adShown)
	{
		int minions = adShown ? bonusValuesAfterAd["gold"] : bonusValues["gold"];
		return GameManager.Instance.GetGoldForMonster(MonsterType.Minion) * minions;
	}

	/// <summary>
	/// The alien comes in above the monster, for a while.
	/// </summary>
	public void Spawn()
	{
		isAlive = true;
		timeLeft = GameManager.Instance.BonusMonsterStayTime;
		position = GameplayScene.Instance.GetMonsterPosition() + new Vector3(UnityEngine.Random.Range(-200f, 200f), 400f, 0f);
	}

	/// <summary>
	/// A shot landing at this point hits the alien.
	/// </summary>
	public bool IsHit(Vector3 shotPosition)
	{
		return isAlive && Vector3.Distance(shotPosition, position) <= GameManager.Instance.BonusMonsterHitRadius;
	}

	/// <summary>
	/// The alien is hit: it goes, leaving its bonus where it was.
	/// </summary>
	public void Hit(Vector3 shotPosition)
	{
		if (!isAlive)
		{
			return;
		}
		isAlive = false;
		SoundManager.Instance.PlayAlienKilledSound();
		BonusManager.Instance.GiveBonusFromMonsterAtPosition(position);
	}

	/// <summary>
	/// An alien left unhit flies away once its time is over.
	/// </summary>
	public void Update(float delta)
	{
		if (!isAlive)
		{
			return;
		}
		timeLeft -= delta;
		if (timeLeft <= 0)
		{
			isAlive = false;
		}
	}
}
