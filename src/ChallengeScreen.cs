using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle tab of the guild window (the boss hunt): the current hunt (its status and time, lives,
/// difficulty, cups, reward, the player's kills and next fight), a fight (free, bought with
/// credits, or nearer after an ad), leaving a fight in progress, the leader's difficulty and the
/// cup rewards.
/// </summary>
public class ChallengeScreen : IGuildSubScreen
{
	public Text status;
	public Text difficulty;
	public Text lives;
	public Text cups;
	public Text kills;
	public Text reward;
	public Text nextFight;
	public Button fightButton;
	public Button adButton;
	public Button bailButton;
	public Button easierButton;
	public Button harderButton;
	public Button cupRewardsButton;

	// The fight being bought or the ad being watched.
	private bool waiting;

	public override void Bind(GuildScreen parent)
	{
		base.Bind(parent);
		// The buttons' labels sit in them (the prefab file is not written here).
		foreach (Button button in new Button[] { fightButton, adButton, bailButton, easierButton, harderButton, cupRewardsButton })
		{
			new GameObject("label", typeof(RectTransform), typeof(Text)).transform.SetParent(button.transform, false);
		}
		fightButton.onClick.AddListener(OnFight);
		adButton.onClick.AddListener(OnWatchAd);
		bailButton.onClick.AddListener(OnBail);
		easierButton.onClick.AddListener(() => OnChangeDifficulty(-1));
		harderButton.onClick.AddListener(() => OnChangeDifficulty(1));
		cupRewardsButton.onClick.AddListener(OnCupRewards);
		Label(bailButton, Locale.GetString("GUILD_BH_BAIL"));
		Label(easierButton, Locale.GetString("GUILD_BH_EASIER"));
		Label(harderButton, Locale.GetString("GUILD_BH_HARDER"));
		Label(cupRewardsButton, Locale.GetString("GUILD_BH_CUP_REWARDS"));

		GuildManager manager = GuildManager.Instance;
		manager.StartCoroutine(manager.GetBossHuntRewardTiers());
		Refresh();
	}

	private void Update()
	{
		Refresh();
	}

	private static void Label(Button button, string text)
	{
		button.transform.Find("label").GetComponent<Text>().text = text;
	}

	/// <summary>
	/// The hunt as last heard from the server, and the times counting down.
	/// </summary>
	private void Refresh()
	{
		ChallengeManager challenges = ChallengeManager.Instance;
		BossHunt hunt = challenges.currentBossHunt;
		GameManager game = GameManager.Instance;
		bool fighting = game.currentGameMode == GameMode.BossChallenge && game.currentLevel != null;
		bool active = hunt != null && hunt.status == BossHuntStatus.Active;
		bool open = hunt != null && (active || hunt.status == BossHuntStatus.Upcoming);
		bool leader = parent.guild.localPlayer != null && parent.guild.localPlayer.role == GuildMember.Role.Leader;
		int cost = hunt != null ? hunt.timer.GetFightCost() : 0;

		foreach (Text label in new Text[] { difficulty, lives, cups, kills, reward, nextFight })
		{
			label.gameObject.SetActive(hunt != null);
		}
		fightButton.gameObject.SetActive(active && !fighting);
		adButton.gameObject.SetActive(active && !fighting && cost > 0 && hunt.timer.canWatchAds && AdManager.Instance.IsAdAvailable);
		bailButton.gameObject.SetActive(fighting);
		easierButton.gameObject.SetActive(leader && open && hunt.tier > 1);
		harderButton.gameObject.SetActive(leader && open && hunt.tier < 5);
		cupRewardsButton.gameObject.SetActive(hunt != null && hunt.accelerateBossRewards != null);
		if (hunt == null)
		{
			status.text = Locale.GetString("GUILD_BH_LOADING");
			return;
		}

		DateTime now = DateTime.Now;
		switch (hunt.status)
		{
			case BossHuntStatus.Upcoming:
				status.text = Locale.GetString("GUILD_BH_UPCOMING", CommonUtils.StringFromTimeInterval(hunt.startTime - now));
				break;
			case BossHuntStatus.Active:
				status.text = Locale.GetString("GUILD_BH_ACTIVE", CommonUtils.StringFromTimeInterval(hunt.endTime - now));
				break;
			case BossHuntStatus.Won:
				status.text = Locale.GetString("GUILD_BH_WON");
				break;
			default:
				status.text = Locale.GetString("GUILD_BH_LOST");
				break;
		}
		difficulty.text = Locale.GetString("GUILD_BH_DIFFICULTY", hunt.tier);
		lives.text = Locale.GetString("GUILD_BH_LIVES", hunt.livesLeft, hunt.totalLives);
		cups.text = Locale.GetString("GUILD_BH_CUPS", hunt.currentCups);
		kills.text = Locale.GetString("GUILD_BH_KILLS", hunt.GetCurrentPlayerWins());
		TierRewardInfo tierReward = challenges.rewardTiers.Find(x => x.tier == hunt.tier);
		reward.text = Locale.GetString("GUILD_BH_REWARD", hunt.rewardPercentage, GuildManager.RewardStringFromItemType(hunt.rewardType), tierReward != null ? tierReward.shards : 0);
		nextFight.text = cost == 0 ? Locale.GetString("GUILD_BH_FIGHT_READY") : Locale.GetString("GUILD_BH_NEXT_FIGHT", CommonUtils.StringFromTimeInterval(hunt.timer.nextFightTime - now));
		Label(fightButton, cost == 0 ? Locale.GetString("FIGHT") : Locale.GetString("GUILD_BH_BUY_FIGHT", cost));
		Label(adButton, Locale.GetString("GUILD_BH_WATCH_AD", (int)(hunt.timer.GetAdViewReduction() / 60)));
		fightButton.interactable = !waiting;
		adButton.interactable = !waiting;
	}

	/// <summary>
	/// A fight against the hunt's boss with the items of its tier: free once the wait is over,
	/// else bought with credits (charged once the server agrees).
	/// </summary>
	public void OnFight()
	{
		ChallengeManager challenges = ChallengeManager.Instance;
		if (waiting || challenges.currentBossHunt == null || challenges.currentBossHunt.status != BossHuntStatus.Active)
		{
			return;
		}
		if (!challenges.HasRequiredEquipment())
		{
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("GUILD_BH_TITLE"), Locale.GetString("GUILD_BH_NEED_ITEMS", challenges.currentChallenge.tier), true);
			return;
		}
		waiting = true;
		if (!challenges.StartFight(OnFightStarted))
		{
			waiting = false;
			GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
		}
	}

	private void OnFightStarted(bool started)
	{
		waiting = false;
		if (!started)
		{
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("GUILD_BH_TITLE"), Locale.GetString("GUILD_BH_BUY_FAILED"), true);
			return;
		}
		GuildHudStack.CloseAll();
		GameManager.Instance.PlayBossChallenge();
	}

	/// <summary>
	/// The store's credits, from which the inventory's back button comes back here.
	/// </summary>
	private void OnNotEnoughCreditsClosed(bool toStore)
	{
		if (toStore)
		{
			GuildHudStack.ClearAllPopups();
			parent.gameObject.SetActive(false);
			InventoryScreen.Instance.ShowForChallenge(parent.gameObject, true);
		}
	}

	/// <summary>
	/// An ad brings the next free fight nearer (the ad network's answer goes to the server).
	/// </summary>
	public void OnWatchAd()
	{
		if (!waiting)
		{
			AdManager.Instance.ShowAd(null, "bossHunt");
		}
	}

	/// <summary>
	/// Leaves the fight in progress: back to the bounty.
	/// </summary>
	public void OnBail()
	{
		GameManager game = GameManager.Instance;
		if (game.currentGameMode != GameMode.BossChallenge || game.currentLevel == null)
		{
			return;
		}
		ChallengeManager.Instance.OnPlayerBailedFight();
		GuildHudStack.CloseAll();
		game.PlaySinglePlayer();
	}

	/// <summary>
	/// The leader makes the hunt easier or harder (the guild hears of it in the chat).
	/// </summary>
	public void OnChangeDifficulty(int step)
	{
		BossHunt hunt = ChallengeManager.Instance.currentBossHunt;
		if (hunt != null)
		{
			GuildManager manager = GuildManager.Instance;
			manager.StartCoroutine(manager.ChangeDifficulty(hunt.tier + step));
		}
	}

	/// <summary>
	/// The cup tiers and the top contributors. The popup's prefab gets its row of parts for each
	/// cup tier (the prefab file is not written here).
	/// </summary>
	public void OnCupRewards()
	{
		BossHunt hunt = ChallengeManager.Instance.currentBossHunt;
		if (hunt == null || hunt.accelerateBossRewards == null)
		{
			return;
		}
		CupRewardsInfo prefab = Resources.Load<GameObject>("Hud/Guilds/Challenge/CupRewardsInfo").GetComponent<CupRewardsInfo>();
		int count = hunt.accelerateBossRewards.Count;
		if (prefab.tierCups.Length != count)
		{
			prefab.tierCups = new Text[count];
			prefab.tierTime = new Text[count];
			prefab.tierLives = new Text[count];
			prefab.unlockedMarkers = new GameObject[count];
			prefab.lockedMarkers = new GameObject[count];
			prefab.timeParentCanvas = new CanvasGroup[count];
			prefab.lifeParentCanvas = new CanvasGroup[count];
			for (int i = 0; i < count; i++)
			{
				Transform row = new GameObject("Tier" + (i + 1), typeof(RectTransform)).transform;
				row.SetParent(prefab.transform, false);
				prefab.tierCups[i] = NewPart(row, "Cups").AddComponent<Text>();
				prefab.tierTime[i] = NewPart(row, "Time").AddComponent<Text>();
				prefab.tierLives[i] = NewPart(row, "Lives").AddComponent<Text>();
				prefab.timeParentCanvas[i] = prefab.tierTime[i].gameObject.AddComponent<CanvasGroup>();
				prefab.lifeParentCanvas[i] = prefab.tierLives[i].gameObject.AddComponent<CanvasGroup>();
				prefab.unlockedMarkers[i] = NewPart(row, "Unlocked");
				prefab.lockedMarkers[i] = NewPart(row, "Locked");
				prefab.unlockedMarkers[i].AddComponent<Text>().text = Locale.GetString("GUILD_BH_TIER_UNLOCKED");
				prefab.lockedMarkers[i].AddComponent<Text>().text = Locale.GetString("GUILD_BH_TIER_LOCKED");
			}
		}
		CupRewardsInfo.Spawn();
	}

	private static GameObject NewPart(Transform parent, string name)
	{
		GameObject part = new GameObject(name, typeof(RectTransform));
		part.transform.SetParent(parent, false);
		return part;
	}
}
