/*
 * Walks a player through a fixed list of tutorial message keys: an index starts at zero, each
 * AdvanceTutorial call moves it one step and posts a notification, and analytics events mark the
 * start, two named steps and completion.
 */
using UnityEngine;

public class Tutorial 
{
	private string[] tutorialMessages;

	private int currentTutorialStep;

	public Tutorial ()
	{	
		tutorialMessages = new string[] {
			"TUTORIAL_1",
			"TUTORIAL_2",
			"show_monster",
			"TUTORIAL_3",
			"input_nickname",
			"TUTORIAL_4"
		};
	}

	public bool TutorialInProgress
	{
		get { return (currentTutorialStep < tutorialMessages.Length);}
	}

	public string GetCurrentTutorialMessage ()
	{
		if (currentTutorialStep < tutorialMessages.Length)
		{
			return tutorialMessages[currentTutorialStep];
		}
		return null;
	}

	public void AdvanceTutorial ()
	{
		currentTutorialStep++;

		NotificationCenter.PostNotification ("tutorialAdvanced", this);

		//Analytics
		if (currentTutorialStep == tutorialMessages.Length)
		{
			AnalyticsManager.Instance.SendIntroEvent("tutorial_complete", 0);
		}
		else
		{
			if (currentTutorialStep == 1)
			{
				AnalyticsManager.Instance.SendIntroEvent("tutorial_start", 2);			
			}
			else if (GetCurrentTutorialMessage().Equals("show_monster"))
			{
				AnalyticsManager.Instance.SendIntroEvent("show_monster", 3);		
			}
			else if (GetCurrentTutorialMessage().Equals("input_nickname"))
			{
				AnalyticsManager.Instance.SendIntroEvent("input_nickname", 4);			
			}
		}
	}
}
