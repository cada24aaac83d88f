using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Runs the feature tutorials ("skills", "spendCredits", "dailyCredits", "specialGems",
/// "legendaryChest", "offerings", "newBundle"...), one at a time, once the intro is over. A
/// tutorial ends when "tutorialCompleted" is posted with its name, or when the action it teaches
/// is done; an ended tutorial does not come back (except the new bundle prompt).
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
	/// The names of the tutorials done (kept in the save).
	/// </summary>
	public HashSet<string> completedTutorials = new HashSet<string>();

	private string currentTutorial;

	/// <summary>
	/// Tutorials that start by themselves once what they teach becomes possible, in the order they
	/// are offered. The others are started by their feature through StartTutorial.
	/// </summary>
	private readonly List<KeyValuePair<string, Func<bool>>> startConditions;

	private TutorialManager()
	{
		startConditions = new List<KeyValuePair<string, Func<bool>>>
		{
			Condition("objectEquipped", () => TabsUnlocked() && InventoryManager.Instance.weapons.Any(w => w.IsUnlocked && !w.IsObjectCurrent())),
			Condition("objectUpgraded", () => TabsUnlocked() && InventoryManager.Instance.currentWeapon != null && InventoryManager.Instance.currentWeapon.IsUpgradePossible()),
			Condition("skills", () => TabsUnlocked() && InventoryManager.Instance.skillPoints > 0),
			Condition("gems", () => TabsUnlocked() && InventoryManager.Instance.GetCurrentGemsNumber() > 0),
			Condition("specialGems", () => TabsUnlocked() && InventoryManager.Instance.GetFirstSpecialGem() != null),
			Condition("artefacts", () => GameManager.Instance.IsFeatureUnlocked("artefacts") && InventoryManager.Instance.artefacts.Any(a => a.IsUnlocked)),
			Condition("blessings", () => GameManager.Instance.IsFeatureUnlocked("blessings"))
		};

		NotificationCenter.AddObserver(OnTutorialCompleted, "tutorialCompleted");
		// The actions that the tutorials of the same name (or of the given name) teach.
		CompleteOn("objectEquipped", "objectEquipped");
		CompleteOn("objectUpgraded", "objectUpgraded");
		CompleteOn("skillPointAdded", "skills");
		CompleteOn("gemEquipped", "gems");
		CompleteOn("specialGemEquipped", "specialGems");
		CompleteOn("artefactUpgraded", "artefacts");
		CompleteOn("blessingChanged", "blessings");
	}

	private static KeyValuePair<string, Func<bool>> Condition(string tutorialName, Func<bool> condition)
	{
		return new KeyValuePair<string, Func<bool>>(tutorialName, condition);
	}

	private static bool TabsUnlocked()
	{
		return GameManager.Instance.IsFeatureUnlocked("tabs");
	}

	private void CompleteOn(string notificationName, string tutorialName)
	{
		NotificationCenter.AddObserver(note => Complete(tutorialName), notificationName);
	}

	private void OnTutorialCompleted(Notification note)
	{
		string tutorialName = note.sender as string;
		if (!string.IsNullOrEmpty(tutorialName))
		{
			Complete(tutorialName);
		}
	}

	private void Complete(string tutorialName)
	{
		completedTutorials.Add(tutorialName);
		if (currentTutorial == tutorialName)
		{
			currentTutorial = null;
		}
	}

	/// <summary>
	/// Name of the running tutorial, null when none runs.
	/// </summary>
	public string GetCurrentTutorial()
	{
		return currentTutorial;
	}

	/// <summary>
	/// The tutorial has not been done yet (running or still to come).
	/// </summary>
	public bool TutorialPending(string tutorialName)
	{
		return !completedTutorials.Contains(tutorialName);
	}

	/// <summary>
	/// Starts a tutorial that is still pending, when no other runs, the intro is over and the
	/// tutorials are not turned off.
	/// </summary>
	public void StartTutorial(string tutorialName)
	{
		if (currentTutorial != null || !TutorialPending(tutorialName) || Cheats.Instance.disableTutorials || GameManager.Instance.StartGameTutorialInProgress)
		{
			return;
		}
		currentTutorial = tutorialName;
	}

	/// <summary>
	/// Ends the running tutorial as done.
	/// </summary>
	public void CancelCurrentTutorial()
	{
		if (currentTutorial != null)
		{
			Complete(currentTutorial);
		}
	}

	/// <summary>
	/// Points the player at the store for a new bundle; shown again for each new bundle.
	/// </summary>
	public void ShowNewBundlePrompt()
	{
		completedTutorials.Remove("newBundle");
		StartTutorial("newBundle");
	}

	public void HideNewBundlePrompt()
	{
		if (currentTutorial == "newBundle")
		{
			Complete("newBundle");
		}
	}

	/// <summary>
	/// Starts the first pending tutorial whose action has become possible (once a frame).
	/// </summary>
	public void Update()
	{
		if (currentTutorial != null || Cheats.Instance.disableTutorials || GameManager.Instance.StartGameTutorialInProgress)
		{
			return;
		}
		foreach (KeyValuePair<string, Func<bool>> condition in startConditions)
		{
			if (TutorialPending(condition.Key) && condition.Value())
			{
				StartTutorial(condition.Key);
				return;
			}
		}
	}
}
