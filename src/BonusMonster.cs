using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bonus monster (the alien) that comes by now and then; hitting it drops a bonus picked with
/// the chances of the current chance set (keys such as "gold", "premiumCurrency", "movie", "gem",
/// "Nuke", "Heal", "Shield", "Overdrive", "Focus", "Rage"), worth bonusValues (or
/// bonusValuesAfterAd after an ad).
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

	public Dictionary<ChanceSet, Dictionary<string, double>> chances = new Dictionary<ChanceSet, Dictionary<string, double>>();
	public Dictionary<string, int> bonusValues = new Dictionary<string, int>();
	public Dictionary<string, int> bonusValuesAfterAd = new Dictionary<string, int>();

	public Dictionary<string, double> GetChances(ChanceSet chanceSet)
	{
		return chances[chanceSet];
	}

	public double GetGoldBonus(bool adShown)
	{
		throw new NotImplementedException("stage");
	}

	public void Spawn()
	{
		throw new NotImplementedException("stage");
	}

	public bool IsHit(Vector3 position)
	{
		throw new NotImplementedException("stage");
	}

	public void Hit(Vector3 position)
	{
		throw new NotImplementedException("stage");
	}
}
