using System;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads, played by the ad network. A finished ad counts for the ad reporting
/// (AdCounter) and gives its reward: the daily ads ("stackable" placements) go on in the daily ads
/// window, with a VIP point for the video; the boss hunt's ("bossHunt") brings the next free fight
/// nearer; another ad gives the bonus it was shown for.
/// </summary>
public class AdManager
{
	private static AdManager _instance;

	private const string GameId = "1000000";
	private const string RewardedPlacement = "rewardedVideo";

	private AdManager()
	{
		Advertisement.Initialize(GameId);
	}

	public static AdManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AdManager();
			}

			return _instance;
		}
	}

	public bool IsAdAvailable
	{
		get { return Advertisement.IsReady(RewardedPlacement); }
	}

	/// <summary>
	/// Plays an ad for the given bonus; placement names where it is shown ("stackable", ...).
	/// </summary>
	public void ShowAd(BonusObject bonusObject, string placement)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = result => OnAdResult(result, bonusObject, placement);
		Advertisement.Show(RewardedPlacement, options);
	}

	private void OnAdResult(ShowResult result, BonusObject bonusObject, string placement)
	{
		if (result != ShowResult.Finished)
		{
			return;
		}

		AdCounter.Instance.OnAdWatched();
		if (placement.StartsWith("stackable", StringComparison.Ordinal))
		{
			VipManager.Instance.currentVipPoints += 1;
			GameplayScene.Instance.dailyAdsWindow.OnAdWatched();
		}
		else if (placement == "bossHunt")
		{
			// The guild boss hunt's ad (no bonus): the server brings the next free fight nearer.
			GuildManager.Instance.StartCoroutine(GuildManager.Instance.BossHuntAdWatched(null));
		}
		else
		{
			bonusObject.LaunchCollect();
		}
		GameStateManager.Instance.SaveToFile();
	}
}
