/*
 * Counts ad views and sends one Facebook purchase event per power viewer who reaches the ad limit
 * within the first days after first run. Initialize pulls the limits and killswitch from Swrve
 * with the fields as defaults, and fills the revenue table from a CSV resource. It must run before
 * OnAdWatched, or the table is empty and nothing is sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using DravaRio;

public class AdCounter
{
	private static AdCounter _instance;
	
	private enum Platform
	{
		Android,
		iOS,
	}
	
	private class Reference
	{
		public Platform platform;
		public string countryCode;
		public float revenue;
	}
	
	private List<Reference> entries = new List<Reference>();
	
	public int adsWatched;
	public bool powerViewerSent;
	
	/// <summary>
	/// Initialize replaces the default with the current time, but keeps any date already set.
	/// </summary>
	public DateTime firstRunDate = default(DateTime);
	
	public int adLimit = 25;
	public int dayLimit = 7;
	
	public bool killswitch;
	
	public AdCounter()
	{
	}
	
	public static AdCounter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AdCounter();
			}
			
			return _instance;
		}
	}
	
	public void Initialize()
	{
		adLimit = SwrveManager.Instance.GetAdReportingParameter<int>("ad_limit", adLimit);
		dayLimit = SwrveManager.Instance.GetAdReportingParameter<int>("day_limit", dayLimit);
		killswitch = SwrveManager.Instance.GetAdReportingParameter<bool>("killswitch", killswitch);
		
		TextAsset csvFile = Resources.Load<TextAsset>("GameDesign/ad_view_revenue");
		
		if (csvFile != null)
		{
			CSVReadAction action = new CSVReadAction(csvFile.bytes);
			
			for (int i = 0; i < action.data.Count; ++i)
			{
				CSVData data = action.data[i];
				Reference entry = new Reference();
				
				entry.countryCode = data["country"];
				entry.platform = data["platform"] == "iOS" ? Platform.iOS : Platform.Android;
				entry.revenue = (float) data.DoubleValue("revenue");
				
				entries.Add(entry);
			}
		}
		
		if (firstRunDate == default(DateTime))
		{
			firstRunDate = DateTime.Now;
		}
	}
	
	public void OnAdWatched()
	{
		string country;
		Platform platform;
		
		// Counted before every check, so views still count while the killswitch is on.
		adsWatched += 1;
		
		if (killswitch)
		{
			return;
		}
		
		// With dayLimit 7, nothing is sent once 7.0 or more days have passed.
		if((DateTime.Now - firstRunDate).TotalDays >= dayLimit)
		{
			return;
		}
		
		// With adLimit 25, the 25th view is the first that can send.
		if(adsWatched < adLimit)
		{
			return;
		}
		
		if(powerViewerSent)
		{
			return;
		}
		
		if(Application.platform == RuntimePlatform.Android)
		{
			country 	= TPDeviceInfo.AndroidNativeInfo.localeCountry;
			platform 	= Platform.Android;
		}
		else
		{
			country 	= TPDeviceInfo.Country;
			platform 	= Platform.iOS;
		}
		
		Reference data = entries.Find(x => (x.countryCode == country && x.platform == platform));
		
		if (data == null)
		{
			// The "No Country" fallback ignores platform.
			data = entries.Find(x => (x.countryCode == "No Country"));
			
			if (data == null)
			{
				return;
			}
		}
		
		Dictionary<string, object> details = new Dictionary<string, object>();
		details["product_id"] = "ad_view";
		
		FB.LogPurchase(data.revenue, "USD", details);
		
		powerViewerSent = true;
	}
}
