using System;

/// <summary>
/// Runs the feature tutorials ("skills", "spendCredits", "dailyCredits", "specialGems",
/// "legendaryChest", "offerings", "newBundle"...), one at a time.
/// </summary>
public class TutorialManager
{
	private static TutorialManager _instance;
	public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TutorialManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Name of the running tutorial, null when none runs.
	/// </summary>
	public string GetCurrentTutorial()
	{
		throw new NotImplementedException("stage");
	}

	public bool TutorialPending(string tutorialName)
	{
		throw new NotImplementedException("stage");
	}

	public void CancelCurrentTutorial()
	{
		throw new NotImplementedException("stage");
	}

	public void ShowNewBundlePrompt()
	{
		throw new NotImplementedException("stage");
	}

	public void HideNewBundlePrompt()
	{
		throw new NotImplementedException("stage");
	}
}
