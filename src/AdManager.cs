using System;

/// <summary>
/// Rewarded video ads.
/// </summary>
public class AdManager
{
	private static AdManager _instance;

	private AdManager() { }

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
		get { throw new NotImplementedException("store"); }
	}

	/// <summary>
	/// Plays an ad for the given bonus; placement names where it is shown ("stackable", ...).
	/// </summary>
	public void ShowAd(BonusObject bonusObject, string placement)
	{
		throw new NotImplementedException("store");
	}
}
