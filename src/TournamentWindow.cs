using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arena tournament window, opened from the HUD's arena button. Visible while it is shown. It
/// shows the current tournament (model and rules, time left, the player's score and rank, the
/// leaderboard, the rewards near the player's rank), plays it, and gives the reward of a finished
/// one. Nothing is shown without valid data (internet, an untampered clock, a fresh update).
/// </summary>
public class TournamentWindow : ModalWindow
{
	/// <summary>
	/// True while the window is shown.
	/// </summary>
	public static bool Visible
	{
		get { return shown != null && shown.gameObject.activeInHierarchy; }
	}

	private static TournamentWindow shown;

	public Text title;
	public Text statusLabel;
	public Text modelLabel;
	public Text scoreLabel;
	public Text rankLabel;
	public Text pointsLabel;
	public Text resultLabel;
	public RectTransform leaderboardList;
	public RewardsModule rewardsModule;
	public Button playButton;
	public Button rewardsButton;
	public Button collectButton;
	public Button closeButton;

	/// <summary>
	/// Rows of the leaderboard shown: the first ones, and the player's own row below them.
	/// </summary>
	public int leaderboardRows = 10;

	private bool leaderboardDirty = true;
	private Text playLabel;

	/// <summary>
	/// Opens the window over the stage.
	/// </summary>
	public static TournamentWindow Spawn()
	{
		GameplayScene scene = GameplayScene.Instance;
		TournamentWindow window = Instantiate(Resources.Load<GameObject>("Hud/Arena/TournamentWindow"), scene.uiRoot, false).GetComponent<TournamentWindow>();
		scene.AddModalWindow(window);
		return window;
	}

	/// <summary>
	/// The HUD's arena button: locked until the arena opens; then the countdown of the tournament
	/// (to its start, or to its end while it runs), a badge while a reward waits.
	/// </summary>
	public static void RefreshHudButton(SceneButton button)
	{
		MultiplayerManager arena = MultiplayerManager.Instance;
		Tournament tournament = arena.currentTournament;
		if (!GameManager.Instance.IsFeatureUnlocked("tournament"))
		{
			button.SetLocked();
		}
		else if (tournament != null && tournament.dataValid && tournament.status == TournamentStatus.Created)
		{
			button.SetWaiting(tournament.startDate);
		}
		else if (tournament != null && tournament.dataValid && tournament.status == TournamentStatus.Active)
		{
			button.SetActive(tournament.endDate);
			// While the tournament is played the button shows the score and rank too.
			if (GameManager.Instance.currentGameMode == GameMode.Tournament)
			{
				button.label.text = Locale.GetString("ARENA_HUD", tournament.currentScore, RankText(tournament.currentRank), button.label.text);
				if (arena.IsRuleActive("limited_ammo"))
				{
					button.label.text += " - " + Locale.GetString("ARENA_AMMO", InventoryManager.Instance.currentAmmo);
				}
			}
		}
		else
		{
			button.SetText(Locale.GetString("ARENA"));
		}
		button.SetNotifications(arena.IsRewardPending() ? 1 : 0);
	}

	void Awake()
	{
		playLabel = AddLabel(playButton);
		AddLabel(rewardsButton).text = Locale.GetString("ARENA_REWARDS");
		AddLabel(collectButton).text = Locale.GetString("COLLECT");
		AddLabel(closeButton).text = Locale.GetString("CLOSE");
		playButton.onClick.AddListener(OnPlay);
		rewardsButton.onClick.AddListener(OnRewards);
		collectButton.onClick.AddListener(OnCollect);
		closeButton.onClick.AddListener(Close);

		// The rewards of the tiers around the player's rank; a row opens the whole table.
		rewardsModule.showCurrentRank = true;
		rewardsModule.InitRewardEntries(Math.Min(4, MultiplayerManager.Instance.GetRewardTiersNumber()));
		foreach (Transform row in rewardsModule.ranksParent)
		{
			row.gameObject.AddComponent<Button>().onClick.AddListener(row.GetComponent<RewardsEntry>().OnTap);
		}
	}

	void OnEnable()
	{
		shown = this;
		leaderboardDirty = true;
		NotificationCenter.AddObserver(OnLeaderboardUpdated, "leaderboardUpdated");
		MultiplayerManager.Instance.forceRefresh = true;
	}

	void OnDisable()
	{
		if (shown == this)
		{
			shown = null;
		}
		NotificationCenter.RemoveObserver(OnLeaderboardUpdated, "leaderboardUpdated");
	}

	private void OnLeaderboardUpdated(Notification note)
	{
		leaderboardDirty = true;
	}

	void Update()
	{
		if (CommonUtils.BackKeyPressed() && !GameplayScene.Instance.tournamentRewardsWindow.gameObject.activeInHierarchy)
		{
			Close();
			return;
		}
		Refresh();
	}

	/// <summary>
	/// Fills the window from the current tournament.
	/// </summary>
	public void Refresh()
	{
		MultiplayerManager arena = MultiplayerManager.Instance;
		Tournament tournament = arena.currentTournament;
		ArenaTier tier = arena.arenaTiers[arena.currentArenaIndex];
		title.text = Locale.GetString("ARENA") + " - " + Locale.GetString(tier.name);
		pointsLabel.text = Locale.GetString("ARENA_POINTS", arena.arenaPoints);

		bool valid = tournament != null && tournament.tournamentModel != null && tournament.dataValid;
		bool playing = GameManager.Instance.currentGameMode == GameMode.Tournament;
		playButton.gameObject.SetActive(valid && tournament.status == TournamentStatus.Active);
		playLabel.text = Locale.GetString(playing ? "ARENA_LEAVE" : "PLAY");
		collectButton.gameObject.SetActive(arena.IsRewardPending());
		rewardsModule.gameObject.SetActive(valid && tournament.TournamentJoined);
		leaderboardList.gameObject.SetActive(valid);
		foreach (Text label in new Text[] { modelLabel, scoreLabel, rankLabel, resultLabel })
		{
			label.gameObject.SetActive(valid);
		}
		if (!valid)
		{
			statusLabel.text = Locale.GetString(!NetworkWatcher.Instance.hasInternet ? "FEATURE_LOCKED_NETWORK" : NetworkWatcher.Instance.IsTimeTampered() ? "FEATURE_LOCKED_TAMPERED" : "LOADING");
			return;
		}

		switch (tournament.status)
		{
			case TournamentStatus.Created:
				statusLabel.text = Locale.GetString("ARENA_STARTS_IN", CommonUtils.StringFromTimeInterval(tournament.startDate - DateTime.Now));
				break;
			case TournamentStatus.Active:
				statusLabel.text = Locale.GetString("ARENA_ENDS_IN", CommonUtils.StringFromTimeInterval(tournament.endDate - DateTime.Now));
				break;
			default:
				statusLabel.text = Locale.GetString(tournament.IsWaitingForResults() ? "ARENA_WAITING_RESULTS" : "ARENA_CLOSED");
				break;
		}

		List<string> rules = new List<string>();
		foreach (string rule in tournament.tournamentModel.rulesList)
		{
			rules.Add(ChallengeManager.GetRuleDescription(rule, true));
		}
		modelLabel.text = Locale.GetString("ARENA_MODEL_" + tournament.tournamentModel.key.ToUpper()) + ": " + string.Join(", ", rules.ToArray());

		if (tournament.TournamentJoined)
		{
			scoreLabel.text = Locale.GetString("ARENA_SCORE", tournament.currentScore);
			rankLabel.text = RankText(tournament.currentRank);
			rewardsModule.RefreshRewards();
		}
		else
		{
			scoreLabel.text = "";
			rankLabel.text = Locale.GetString("ARENA_NOT_JOINED");
		}
		resultLabel.text = arena.IsRewardPending() ? Locale.GetString("ARENA_RESULT", RankText(tournament.currentRank)) : "";

		if (leaderboardDirty)
		{
			leaderboardDirty = false;
			FillLeaderboard(tournament);
		}
	}

	/// <summary>
	/// "Rank 1 - sole winner" for rank 0, else "Rank n".
	/// </summary>
	private static string RankText(int rank)
	{
		if (rank == 0)
		{
			return Locale.GetString("RANK_TEXT", 1) + " - " + Locale.GetString("SOLE_WINNER");
		}
		return Locale.GetString("RANK_TEXT", rank);
	}

	private void FillLeaderboard(Tournament tournament)
	{
		foreach (Transform child in leaderboardList)
		{
			Destroy(child.gameObject);
		}
		if (tournament.leaderboard == null)
		{
			return;
		}
		// The player's own entry is in the list only once the tournament is joined.
		int rank = 0;
		foreach (TournamentLeaderboardEntry entry in tournament.leaderboard)
		{
			bool own = entry.userID == MultiplayerManager.Instance.userID;
			if (own && !tournament.TournamentJoined)
			{
				continue;
			}
			rank++;
			if (rank > leaderboardRows && !own)
			{
				continue;
			}
			GameObject row = new GameObject(own ? "OwnEntry" : "Entry", typeof(RectTransform), typeof(Text));
			row.transform.SetParent(leaderboardList, false);
			row.GetComponent<Text>().text = string.Format("{0}. {1} {2}", rank, entry.userName, entry.score);
		}
	}

	private void OnPlay()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		if (GameManager.Instance.currentGameMode == GameMode.Tournament)
		{
			GameManager.Instance.PlaySinglePlayer();
		}
		else
		{
			MultiplayerManager.Instance.PlayTournament();
		}
		Close();
	}

	private void OnRewards()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		GameplayScene.Instance.tournamentRewardsWindow.Show();
	}

	private void OnCollect()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		MultiplayerManager.Instance.CollectTournamentReward();
		leaderboardDirty = true;
	}

	public void Close()
	{
		GameplayScene.Instance.DestroyModalWindow(this);
	}

	private static Text AddLabel(Button button)
	{
		GameObject label = new GameObject("label", typeof(RectTransform), typeof(Text));
		label.transform.SetParent(button.transform, false);
		return label.GetComponent<Text>();
	}
}
