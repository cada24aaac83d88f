using System;
using System.Collections.Generic;

/// <summary>
/// The daily ads bonus: one timed bonus type a day, whose duration grows with each ad watched
/// (bonusObjects[i] is what the i-th ad adds).
/// </summary>
public class DailyAdsManager
{
	private static DailyAdsManager _instance;

	/// <summary>
	/// Minutes each ad of a round adds, in order: the first starts the bonus, the others stack.
	/// </summary>
	private static readonly double[] adDurations = { 30, 30, 60 };
	/// <summary>
	/// The timed bonuses the daily bonus is picked from.
	/// </summary>
	private static readonly BonusType[] dailyBonuses = { BonusType.GoldBoostTimed, BonusType.WeaponDamageTimed, BonusType.LifeBoostTimed, BonusType.MinionDamageTimed, BonusType.MonsterGoldTimed };

	private BonusType _currentDailyBonus;
	public BonusObject[] bonusObjects;
	public int adsWatched;
	/// <summary>
	/// When the next round of ads opens. MinValue when not set.
	/// </summary>
	public DateTime bonusActivateDate;
	/// <summary>
	/// When the bonus type changes next.
	/// </summary>
	public DateTime bonusChangeDate;

	private DailyAdsManager()
	{
		bonusObjects = new BonusObject[adDurations.Length];
		for (int i = 0; i < bonusObjects.Length; i++)
		{
			bonusObjects[i] = new BonusObject();
			bonusObjects[i].bonusDuration = adDurations[i];
		}
		bonusActivateDate = DateTime.MinValue;
		RefreshBonus();
	}

	public static DailyAdsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DailyAdsManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The bonus type of today; the bonus objects take it.
	/// </summary>
	public BonusType currentDailyBonus
	{
		get { return _currentDailyBonus; }
		set
		{
			_currentDailyBonus = value;
			foreach (BonusObject bonusObject in bonusObjects)
			{
				bonusObject.bonusType = value;
			}
		}
	}

	/// <summary>
	/// The bonus the next ad gives (the last one once all are watched).
	/// </summary>
	public BonusObject CurrentBonusObject()
	{
		return bonusObjects[Math.Min(adsWatched, bonusObjects.Length - 1)];
	}

	/// <summary>
	/// An ad of the round was watched: its duration is added to the bonus (which starts it when it
	/// does not run). After the last ad, the next round opens the next day.
	/// </summary>
	public void AdWatched()
	{
		if (adsWatched >= bonusObjects.Length)
		{
			return;
		}

		BonusManager.Instance.Collect(CurrentBonusObject().Clone());
		adsWatched++;
		if (adsWatched >= bonusObjects.Length)
		{
			bonusActivateDate = DateTime.Today.AddDays(1);
		}
	}

	/// <summary>
	/// Another bonus type, until the next day.
	/// </summary>
	public void RefreshBonus()
	{
		List<BonusType> others = new List<BonusType>(dailyBonuses);
		others.Remove(_currentDailyBonus);
		currentDailyBonus = others[UnityEngine.Random.Range(0, others.Count)];
		bonusChangeDate = DateTime.Today.AddDays(1);
	}

	/// <summary>
	/// A new round of ads: none watched yet.
	/// </summary>
	public void ActivateBonus()
	{
		adsWatched = 0;
		bonusActivateDate = DateTime.MinValue;
	}

	/// <summary>
	/// A finished round of ads opens again at bonusActivateDate, and the bonus type changes at
	/// bonusChangeDate; a date left at MinValue is not running.
	/// </summary>
	public void UpdateTimers()
	{
		DateTime now = DateTime.Now;
		if (bonusActivateDate != DateTime.MinValue && now >= bonusActivateDate)
		{
			ActivateBonus();
		}
		if (bonusChangeDate != DateTime.MinValue && now >= bonusChangeDate)
		{
			RefreshBonus();
		}
	}
}
