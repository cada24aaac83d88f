/*
 * Builds and refreshes a column of RewardsEntry rows, one per reward tier. InitRewardEntries must
 * run before RefreshRewards, since it creates the list the refresh writes into. When a joined
 * tournament's rank lies far down the list, RefreshRewards skips middle tiers so the first tier
 * and those near the player fit in the rows, with points as a gap marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardsModule : MonoBehaviour
{
	public Transform rank1Parent;
	public Transform ranksParent;
	public UnityEngine.UI.Image points;

	[System.NonSerialized]
	public bool showCurrentRank = false;

	private List<RewardsEntry> rewardEntries;

	public void InitRewardEntries(int nbRewardEntries, bool bigEntries = false)
	{
		rewardEntries = new List<RewardsEntry>();
		RewardsEntry prefab = null;
		RewardsEntry exclusivePrefab = null;
		if (bigEntries)
		{
			prefab = Resources.Load<RewardsEntry>("Hud/RewardsEntryBig");
		}
		else
		{
			prefab = Resources.Load<RewardsEntry>("Hud/RewardsEntry");
			exclusivePrefab = Resources.Load<RewardsEntry>("Hud/RewardsEntryExclusive");
		}

		for (int i = 0; i < nbRewardEntries; ++i)
		{
			RewardsEntry newEntry = null;
			if (i == 0)
			{
				if (exclusivePrefab != null)
				{
					newEntry = Instantiate(exclusivePrefab);
				}
				else
				{
					// Without an exclusive prefab, the row already on rank1Parent is reused in
					// place and not reparented; if it has none, a prefab copy is made.
					newEntry = rank1Parent.GetComponent<RewardsEntry>();
					if (newEntry != null)
					{
						newEntry.bigEntry = bigEntries;
						rewardEntries.Add(newEntry);
						continue;
					}
				}
			}
			if (newEntry == null)
			{
				newEntry = Instantiate(prefab);
			}
			newEntry.bigEntry = bigEntries;
			rewardEntries.Add(newEntry);
			newEntry.transform.SetParent(ranksParent, false);
		}
	}

	public void RefreshRewards()
	{
		int nbRewardEntries = MultiplayerManager.Instance.GetRewardTiersNumber();

        // Rank stays -1 unless the current rank is shown and the tournament was joined.
        int rank = -1;
        if (showCurrentRank)
        {
            Tournament tournament = MultiplayerManager.Instance.currentTournament;
            if (tournament != null && (tournament.TournamentJoined))
            {
                rank = tournament.currentRank;
            }
        }

		int rewardId = MultiplayerManager.Instance.GetRewardsTierForRank(rank);
		int k = 0;
		bool rankPastAllTiers = false;

		// A tier id equal to the tier count means the rank is beyond the last tier.
		if (rewardId == nbRewardEntries)
		{
			rankPastAllTiers = true;
		}
		
		if (points != null)
		{
			if (showCurrentRank && rewardId > 3)
			{
				points.gameObject.SetActive(true);
				// Sibling index 1 places the gap marker right after the first row.
				points.transform.SetSiblingIndex(1);
			}
			else
			{
				points.gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < nbRewardEntries; ++i)
		{
			// Example with 10 tiers: rewardId 6 skips i 1..3 and shows 0,4..9; rewardId 10 (past
			// all tiers) skips 1..6 and shows 0,7,8,9. Rows stop when k reaches the list size.
			if (showCurrentRank && rewardId > 3)
			{
				if (rankPastAllTiers)
				{
					if (i > 0 && i < (rewardId - 3))
					{
						continue;
					}
				}
				else
				{
					if (i > 0 && i < (rewardId - 2))
					{
						continue;
					}
				}
			}
			if (k >= rewardEntries.Count)
			{
				break;
			}
			if (showCurrentRank)
			{
				// When the rank is hidden, isCurrentReward keeps whatever value it had.
				rewardEntries[k].isCurrentReward = (i == rewardId);
			}
			rewardEntries[k].SetRewardsTier(i);
			k++;
		}
	}
}
