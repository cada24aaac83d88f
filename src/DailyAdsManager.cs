using System;

/// <summary>
/// The daily ads bonus: one timed bonus type a day, whose duration grows with each ad watched
/// (bonusObjects[i] is what the i-th ad adds).
/// </summary>
public class DailyAdsManager
{
	private static DailyAdsManager _instance;

	public BonusType currentDailyBonus;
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

	private DailyAdsManager() { }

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
	/// The bonus the next ad gives (the last one once all are watched).
	/// </summary>
	public BonusObject CurrentBonusObject()
	{
		return bonusObjects[Math.Min(adsWatched, bonusObjects.Length - 1)];
	}

	public void AdWatched()
	{
		throw new NotImplementedException("store");
	}

	public void RefreshBonus()
	{
		throw new NotImplementedException("store");
	}

	public void ActivateBonus()
	{
		throw new NotImplementedException("store");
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
			adsWatched = 0;
			bonusActivateDate = DateTime.MinValue;
		}
		if (bonusChangeDate != DateTime.MinValue && now >= bonusChangeDate)
		{
			RefreshBonus();
		}
	}
}
