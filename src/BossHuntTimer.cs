/*
 * Tracks when the next guild boss fight is free and prices an earlier one. FromJSON loads the
 * server state, GetFightCost is zero once nextFightTime passes and otherwise tiers by
 * fightsBought, and GetAdViewReduction derives from that cost.
 */
using UnityEngine;
using System;
using LitJson;

public class BossHuntTimer
{
	public int adsWatched { get; protected set; }
	public bool canWatchAds { get; protected set; }
	public int fightsBought { get; protected set; }
	public DateTime nextFightTime { get; protected set; }

	public BossHuntTimer() 
	{
		adsWatched = 0;
		canWatchAds = false;
		fightsBought = 0;
		nextFightTime = new DateTime();
	}

	public int GetFightCost()
	{
		// Once the wait is over the fight is free; ResetTimer makes this true at once.
		if(nextFightTime <= DateTime.Now)
			return 0;

		SwrveManager svm = SwrveManager.Instance;

		int cost = svm.GetGuildFightCost("base", 50);
		// Four or more bought fights all use the maximum tier (500 by default).
		switch(fightsBought)
		{
			case 0:
				cost = svm.GetGuildFightCost("base", 50);
				break;
			case 1:
				cost = svm.GetGuildFightCost("first", 100);
				break;
			case 2:
				cost = svm.GetGuildFightCost("second", 200);
				break;
			case 3:
				cost = svm.GetGuildFightCost("third", 300);
				break;
			default:
				cost = svm.GetGuildFightCost("maximum", 500);
				break;
		}

		return cost;
	}

	public double GetAdViewReduction()
	{
		int cost = GetFightCost();
		double amount = 0;
		if(cost > 0)
		{
			// Integer division happens before widening: cost 50 gives 3600, cost 70 gives 2571.
			amount = (3*3*20*1000) / cost;
		}
		return amount;
	}

	public void FromJSON(JsonData root)
	{
		try
		{
			string dateStr = root["next_fight_at"].ToString();
        	// AssumeUniversal reads the stamp as UTC and yields local time, matching the
        	// DateTime.Now comparison; a throw here leaves all later fields unchanged.
        	nextFightTime = DateTime.ParseExact(dateStr, "yyyy_MM_dd_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
			adsWatched = (int)root["ads_watched"];
			canWatchAds = (bool)root["can_watch_ads"];
			fightsBought = (int)root["fights_bought"];
		}
		catch(Exception e)
		{
			Debug.LogWarning("[BossHuntTimer] Cannot parse timer timestamp: " + e.Message);
		}
	}

	public void ResetTimer()
	{
		nextFightTime = DateTime.Now;
	}
}
