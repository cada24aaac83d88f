/*
 * Fills one row of an arena rewards table from the reward tier data held by MultiplayerManager.
 * SetRewardsTier works out the rank range the tier covers and writes a localized rank label,
 * upper-cased with extra wording on big entries. It then shows the chest, credits, arena points
 * and shards, and for tier 0 also the current arena's exclusive item. Optional parts (prize,
 * shards) are skipped when their references are null. Tapping the row opens the tournament rewards
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardsEntry : MonoBehaviour
{
	public Text rankLabel;
	public Text creditsLabel;
	public Text arenaPointsLabel;
	public Text shardsLabel;
	public Text chestNumberLabel;
	public Image currentRankMarker;
	public RectTransform chestPlaceholder;
	public RectTransform prizePlaceholder;
	public GameObject prizeParent;
	public GameObject creditsParent;
	public GameObject chestParent;
	public GameObject pointsParent;
	public GameObject shardsParent;

	/// <summary>
	/// Set by the caller before SetRewardsTier and read only at its end to toggle
	/// currentRankMarker.
	/// </summary>
	[System.NonSerialized]
	public bool isCurrentReward;

	public bool bigEntry;
	
	public void SetRewardsTier(int rewardsTier)
	{
		// The previous tier's maxRank is the last rank before this tier, so the tier covers
		// minRank+1..maxRank; for tiers 0 and 1 minRank stays 0.
		int minRank = 0;
		if (rewardsTier > 1)
		{
			minRank = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier - 1).maxRank;
		}
		int maxRank = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).maxRank;
		int creditsAmount = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).credits;
		int arenaPointsAmount = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).arenaPoints;
		int shardsAmount = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).shards;

		if (bigEntry)
		{
			// On big entries, maxRank 0 means a single winner and maxRank 1 a first place shared
			// between players, each with its own wording.
			if (maxRank == 0)
			{
				rankLabel.text = (Locale.GetString("RANK_TEXT", 1) + " - " + Locale.GetString("SOLE_WINNER")).ToUpper();
			}
			else if (maxRank == 1)
			{
				rankLabel.text = (Locale.GetString("RANK_TEXT", 1) + " (" + Locale.GetString("SHARED") + ")").ToUpper();
			}
			else
			{
				// A gap above one means a span, e.g. previous maxRank 3 and maxRank 10 gives
				// RANKS_TEXT with 4 and 10; previous 5 and maxRank 6 gives RANK_TEXT with 6.
				if (maxRank - minRank > 1)
				{
					rankLabel.text = Locale.GetString("RANKS_TEXT", (minRank + 1), maxRank).ToUpper();
				}
				else
				{
					rankLabel.text = Locale.GetString("RANK_TEXT", maxRank).ToUpper();
				}
			}
		}
		else
		{
			// Small entries have no shared case, so maxRank 1 with minRank 0 falls through to
			// RANK_TEXT with 1.
			if (maxRank == 0)
			{
				rankLabel.text = Locale.GetString("SOLE_WINNER");
			}
			else
			{
				if (maxRank - minRank > 1)
				{
					rankLabel.text = Locale.GetString("RANKS_TEXT", (minRank + 1), maxRank);
				}
				else
				{
					rankLabel.text = Locale.GetString("RANK_TEXT", maxRank);
				}
			}
		}

		BonusType chest = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).chestType;
		int chestNumber = MultiplayerManager.Instance.GetArenaRewardAtTier(rewardsTier).chestNumber;
		// No chest, only credits
		if (chestNumber == 0)
		{
			// The prize is hidden in both branches and turned back on only for tier 0 further
			// down.
			if (prizeParent != null)
			{
				prizeParent.SetActive(false);
			}
			chestParent.SetActive(false);
			creditsParent.SetActive(true);
			pointsParent.SetActive(true);
			if (shardsParent != null)
			{
				shardsParent.SetActive(true);
			}
			creditsLabel.text = creditsAmount.ToString();
			arenaPointsLabel.text = arenaPointsAmount.ToString();
			if (shardsLabel != null)
			{
				shardsLabel.text = shardsAmount.ToString();
			}
		}
		else
		{
			if (prizeParent != null)
			{
				prizeParent.SetActive(false);
			}
			chestParent.SetActive(true);
			creditsParent.SetActive(true);
			pointsParent.SetActive(true);
			if (shardsParent != null)
			{
				shardsParent.SetActive(true);
			}
			chestNumberLabel.text = chestNumber.ToString();
			
			// Removes the chest graphic left from an earlier call so reused rows do not stack
			// graphics; only the first child is removed.
			if (chestPlaceholder.transform.childCount > 0)
			{
				Destroy(chestPlaceholder.transform.GetChild(0).gameObject);
			}

			GraphicsManager.Instance.GetBonusSpriteForType(chest, null, chestPlaceholder);

			creditsLabel.text = creditsAmount.ToString();
			arenaPointsLabel.text = arenaPointsAmount.ToString();
			if (shardsLabel != null)
			{
				shardsLabel.text = shardsAmount.ToString();
			}
		}

		// Display exclusive item
		if (rewardsTier == 0 && prizeParent != null)
		{
			// Only tier 0 rows that have a prizeParent show the exclusive item.
			prizeParent.SetActive(true);
			if (prizePlaceholder.transform.childCount > 0)
			{
				Destroy(prizePlaceholder.transform.GetChild(0).gameObject);
			}

			int index = MultiplayerManager.Instance.currentArenaIndex;
			ArenaTier currentArenaTier = MultiplayerManager.Instance.arenaTiers[index];
			// The exclusive item comes from the current arena's tier entry; if the inventory
			// lookup returns null the placeholder stays empty.
			InventoryObject invObject = InventoryManager.Instance.GetInventoryItem(currentArenaTier.currentExclusiveItem);
			if (invObject != null)
			{
				GraphicsManager.Instance.GetGraphicalRepresentationOfInventoryObject(invObject, prizePlaceholder, false, true, false);
			}
		}

		currentRankMarker.enabled = isCurrentReward;
	}
	
	public void OnTap()
	{
		// Tapping any row opens the same rewards window, whatever its tier.
		GameplayScene.Instance.tournamentRewardsWindow.Show();
	}
}
