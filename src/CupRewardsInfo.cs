/*
 * Shows the current boss hunt's cup reward tiers, a progress bar toward them and the top
 * contributors. Spawn loads the prefab from Resources and places it under the gameplay UI root.
 * Awake then runs Populate, which reads ChallengeManager.Instance.currentBossHunt, fills each tier
 * and the bar, and finishes with RefreshContributions. OnViewContributors opens the full list only
 * while the "see all" label is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CupRewardsInfo : BaseGuildPopup
{
    /// <summary>
    /// The tier arrays are indexed in parallel by tier, so each must hold at least as many entries
    /// as tierCups.
    /// </summary>
    public Text[]               tierTime;
    public Text[]               tierLives;
    public Text[]               tierCups;
    public GameObject[]         unlockedMarkers;
    public GameObject[]         lockedMarkers;
    public CanvasGroup[]        timeParentCanvas;
    public CanvasGroup[]        lifeParentCanvas;
    public Image                cupsProgress;
    public GameObject           contributionThumbPrefab;
    public RectTransform        contributionsContainer;
    public Text                 seeAllContributionsLabel;
    public GameObject           cupsMarker;
    public Text                 currentCups;

    public static CupRewardsInfo Spawn()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Challenge/CupRewardsInfo");
        GameObject newGO = GameObject.Instantiate(prefab, GameplayScene.Instance.uiRoot);
        return newGO.GetComponent<CupRewardsInfo>();
    }

    protected override void Awake()
    {
        base.Awake();
        Populate();
    }

    public void Populate()
    {
        if (ChallengeManager.Instance.currentBossHunt == null)
            return;

        if (ChallengeManager.Instance.currentBossHunt.accelerateBossRewards == null)
            return;

        // If the reward count differs from the number of tier slots, Populate stops here and
        // leaves the prefab's defaults, and contributions are not refreshed either.
        if (ChallengeManager.Instance.currentBossHunt.accelerateBossRewards.Count != this.tierCups.Length)
            return;

        float currentFill = 0;

        for (int i=0; i<this.tierCups.Length; i++)
        {
            AccelerateBossRewardInfo reward = ChallengeManager.Instance.currentBossHunt.accelerateBossRewards[i];
            this.tierCups[i].text = reward.cupsRequired.ToString();
            // Hours are converted to minutes, and the value is negated before formatting.
            this.tierTime[i].text = Locale.GetString("DURATION_MIN", -reward.hours * 60);
            this.tierLives[i].text = Locale.GetString("LIVES_TEXT", -reward.lives);

            if (ChallengeManager.Instance.currentBossHunt.currentCups >= reward.cupsRequired)
            {
                this.lockedMarkers[i].SetActive(false);
                this.unlockedMarkers[i].SetActive(true);
                this.timeParentCanvas[i].alpha = 1;
                this.lifeParentCanvas[i].alpha = 1;
                // Each reached tier adds a fixed sixth of the bar, whatever the tier count.
                currentFill += 1f / 6;
            }
            else
            {
                this.lockedMarkers[i].SetActive(true);
                this.unlockedMarkers[i].SetActive(false);
                this.timeParentCanvas[i].alpha = 0.5f;
                this.lifeParentCanvas[i].alpha = 0.5f;

                // The segment for a locked tier starts at the previous tier's requirement, or at
                // zero for the first tier.
                int tierThreshold = 0;
                if (i > 0) 
                {
                    tierThreshold = ChallengeManager.Instance.currentBossHunt.accelerateBossRewards[i-1].cupsRequired;
                }

                // With ascending requirements, only the first locked tier can pass this test. For
                // example, with the previous tier at 10, this tier at 30 and 20 cups, the bar
                // gains 1/6 × 10/20 = 1/12.
                if (ChallengeManager.Instance.currentBossHunt.currentCups > tierThreshold)
                {           
                    currentFill += 1f / 6 * ((ChallengeManager.Instance.currentBossHunt.currentCups - tierThreshold) / (float)(reward.cupsRequired - tierThreshold));
                }
            }
        }

        this.cupsProgress.fillAmount = currentFill;

        if (ChallengeManager.Instance.currentBossHunt.currentCups > 0)
        {
            this.cupsMarker.SetActive(true);
            // The marker sits at the filled fraction of the bar's width, shifted 5 units left.
            float nextXCoord = ((RectTransform)cupsProgress.transform).rect.width * currentFill - 5;
            this.cupsMarker.transform.localPosition = new Vector3(nextXCoord,
                                                                  this.cupsMarker.transform.localPosition.y,
                                                                  this.cupsMarker.transform.localPosition.z);
        }
        else
        {
            this.cupsMarker.SetActive(false);
        }

        this.currentCups.text = ChallengeManager.Instance.currentBossHunt.currentCups.ToString();

        RefreshContributions();
    }

    void RefreshContributions()
    {
        // Destroy is deferred to the end of the frame, so old thumbs stay under the container
        // until then.
        foreach (Transform child in contributionsContainer)
        {
            GameObject.Destroy(child.gameObject);
        }

        if (ChallengeManager.Instance.currentBossHunt == null)
            return;

        if (ChallengeManager.Instance.currentBossHunt.accelerateBossRewards == null)
            return;

        if (ChallengeManager.Instance.currentBossHunt.currentCupContributions == null)
            return;


        // Only the first three contributors get thumbs.
        for (int i = 0; i < ChallengeManager.Instance.currentBossHunt.currentCupContributions.Count && i < 3; i++)
        {
            GuildMember member = ChallengeManager.Instance.currentBossHunt.currentCupContributions[i];
            GameObject newContributionThumbGO = Instantiate(contributionThumbPrefab, contributionsContainer);
            GuildMemberThumb contributeThumb = newContributionThumbGO.GetComponent<GuildMemberThumb>();
            contributeThumb.Populate(member);
        }

        // The label appears only when there are more than three contributors. OnViewContributors
        // reads its active state as a gate.
        seeAllContributionsLabel.gameObject.SetActive(ChallengeManager.Instance.currentBossHunt.currentCupContributions.Count > 3);
    }

    public void OnViewContributors()
	{
		if (!seeAllContributionsLabel.gameObject.activeInHierarchy)
			return;

		// The full list is passed to the contributors popup.
		ChallengeContributorsList.Spawn(ChallengeManager.Instance.currentBossHunt.currentCupContributions,true);
	}
}
