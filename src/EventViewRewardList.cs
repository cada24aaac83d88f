/*
 * Fills the reward panel for the current event each time it is enabled. It first shows the
 * exclusive reward earned by reaching a score threshold, then adds one instantiated row per tier
 * reward and marks the current tier. OnDisable destroys those rows, so enabling again rebuilds
 * them rather than adding duplicates. With no current event nothing is filled.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EventViewRewardList : MonoBehaviour
{
	public RectTransform	bigContainer;
	public Text				title;
	public ScrollRect		scroller;

	public RectTransform	tierContainer;

	public RectTransform	exclusiveItemPlaceholder;
	public Text				exclusiveItemRequirement;
	public Text				exclusiveItemRequirementLong;
	public Text				exclusiveRewardNumber;
	public GameObject		requirementChecked;


	public void OnEnable()
	{
		GameEvent currentEvent = GameEventsManager.Instance.currentEvent;
		if (currentEvent == null)
		{
			return;
		}

		bigContainer.gameObject.SetActive(true);

		// Fill the threshold reward.
		SetThresholdRewards(currentEvent);

		// Fill the tier rewards.
		SetTierRewards(currentEvent);
	}


	public void OnDisable()
	{
		bigContainer.gameObject.SetActive(false);

		foreach (Transform child in tierContainer)
		{
			Destroy(child.gameObject);
		}
	}


	private void SetThresholdRewards(GameEvent currentEvent)
	{
		EventReward exclusiveReward = currentEvent.GetExclusiveReward();
		if (exclusiveReward == null)
		{
			exclusiveItemPlaceholder.gameObject.SetActive(false);
			return;
		}
		else
		{
			// Instantiate the exclusive item, if any.
			exclusiveItemPlaceholder.gameObject.SetActive(true);

			// Removes the item left from an earlier enable before a new one is requested for the
			// placeholder.
			if (exclusiveItemPlaceholder.transform.childCount > 0)
			{
				Destroy(exclusiveItemPlaceholder.transform.GetChild(0).gameObject);
			}

			if (exclusiveReward.rewards[0] != null)
			{
				GraphicsManager.Instance.GetBonusSpriteForType(
					exclusiveReward.rewards[0].bonusType,
					exclusiveReward.rewards[0].inventoryItemId,
					exclusiveItemPlaceholder, false);

				// The count label appears only above 1: a count of 3 shows "3", and a count of 1
				// hides it.
				if (exclusiveReward.rewards[0].bonusNumber > 1)
				{
					exclusiveRewardNumber.gameObject.SetActive(true);
					exclusiveRewardNumber.text = exclusiveReward.rewards[0].bonusNumber.ToString();
				}
				else
				{
					exclusiveRewardNumber.gameObject.SetActive(false);
				}
			}
		}

		// The requirement texts are filled whenever an exclusive reward exists, even if its first
		// reward entry is null.
		exclusiveItemRequirement.text = Locale.GetString("REQUIRES", exclusiveReward.threshold);
		exclusiveItemRequirementLong.text = Locale.GetString("WIN_EXCLUSIVE_EVENT_REWARD", exclusiveReward.threshold);

		int score = currentEvent.GetPlayerScore();
		// The check appears once the score reaches the threshold: with a threshold of 500, a score
		// of 500 is checked and 499 is not.
		requirementChecked.SetActive(score >= exclusiveReward.threshold);
	}


	private void SetTierRewards(GameEvent currentEvent)
	{
		List<EventReward> tierRewards = currentEvent.tierRewards;
		GameObject tierPrefab = Resources.Load<GameObject>("Hud/Events/EventTierReward");

		EventReward currentTier = currentEvent.GetCurrentTier();

		for (int i = 0; i < tierRewards.Count; ++i)
		{
			GameObject tierObj = Instantiate(tierPrefab);
			tierObj.transform.SetParent(tierContainer, false);

			EventTierReward tier = tierObj.GetComponent<EventTierReward>();
			// The current tier is found by reference equality, so a null current tier marks no
			// row.
			tier.Set(tierRewards[i], tierRewards[i] == currentTier);
		}
	}
}
