using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The evolve screen of the scene (evolve and reset-stage choices). Evolving, once the display
/// level reaches a tier's unlock level, gains that many evolution stages: damage and life double
/// by the tier's bonus, its gold chests are granted, and the bounty starts again from level 1.
/// Resetting the stage starts the bounty again from level 1 at the same stage, for credits.
/// </summary>
public class EvolveWindow : ModalWindow
{
	public Text stageText;
	public Text evolveLabel;
	public Button evolveButton;
	public Button resetStageButton;
	public Text resetStagePrice;
	public Button backButton;
	public EvolveBlessingPanel blessingPanel;
	public EvolveConfirmationWindow evolveConfirmation;
	public EvolveCompleteWindow evolveComplete;

	public void Show()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		GameManager game = GameManager.Instance;
		int tier = game.GetEvolutionRewardsTierForCurrentLevel();
		stageText.text = Locale.GetString("EVOLUTION_STAGE_NB", game.evolutionStage).ToUpper();
		if (tier <= 0)
		{
			evolveLabel.text = Locale.GetString("REQUIRES_LEVEL", game.GetUnlockLevelForEvolutionTier(1)).ToUpper();
		}
		else if (tier == 1)
		{
			evolveLabel.text = Locale.GetString("EVOLVE_1_STAGE").ToUpper();
		}
		else
		{
			evolveLabel.text = Locale.GetString("EVOLVE_STAGES", tier).ToUpper();
		}
		evolveButton.interactable = tier > 0;
		resetStagePrice.text = CommonUtils.FormatNumber(game.resetStageCreditPrice);
		gameObject.SetActive(true);
		// Over the HUD, under the rewards window that its confirmation opens.
		transform.SetAsLastSibling();
		GameplayScene.Instance.evolveDetailsWindow.transform.SetAsLastSibling();
		blessingPanel.gameObject.SetActive(false);
		blessingPanel.Show();
	}

	public void OnBackButton()
	{
		gameObject.SetActive(false);
	}

	public void OnEvolveButton()
	{
		if (GameManager.Instance.GetEvolutionRewardsTierForCurrentLevel() <= 0)
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();
		evolveConfirmation.ShowWithDelegate(OnEvolveConfirmClosed);
	}

	private void OnEvolveConfirmClosed(bool yes)
	{
		GameManager game = GameManager.Instance;
		int tier = game.GetEvolutionRewardsTierForCurrentLevel();
		if (!yes || tier <= 0)
		{
			return;
		}
		InventoryManager inventory = InventoryManager.Instance;
		int startStage = game.evolutionStage;
		int level = game.DisplayLevel;
		int doublings = game.GetDoubleDamageEvolutionBonusForEvolutionTier(tier);
		int chests = game.GetGoldChestEvolutionBonusForEvolutionTier(tier, level);
		game.evolutionStage += tier;
		inventory.doublePowerCount += doublings;
		NotificationCenter.PostNotification("damageBoostChanged");
		NotificationCenter.PostNotification("lifeBoostChanged");
		// The chests are kept until opened: the complete window opens them.
		inventory.arenaGoldChestNumber += chests;
		AnalyticsManager.Instance.SendEvolveEvent(game.evolutionStage, startStage, level, chests, BonusManager.Instance.BonusStringFromBonusType(BonusType.ArenaGoldChest), doublings, doublings);
		RestartBounty();

		EvolveCompleteWindow.startStage = startStage;
		EvolveCompleteWindow.endStage = game.evolutionStage;
		// The confirmation closes first: its hide clip would not run under the hidden window.
		evolveConfirmation.gameObject.SetActive(false);
		gameObject.SetActive(false);
		// Over the HUD, under the chest screen that it opens.
		evolveComplete.transform.SetAsLastSibling();
		GameplayScene.Instance.openArenaGoldChestScreen.transform.SetAsLastSibling();
		evolveComplete.Show(doublings, chests);
	}

	public void OnResetStageButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		ResetStageWindow window = ResetStageWindow.Spawn(GameManager.Instance.resetStageCreditPrice, OnResetStageClosed);
		window.label.text = Locale.GetString("RESET_STAGE_MESSAGE", GameManager.Instance.evolutionStage);
		window.buttonYES.onClick.AddListener(window.OnYESButton);
		window.buttonNO.onClick.AddListener(window.OnNOButton);
	}

	/// <summary>
	/// The reset window calls this with true only when the credits are enough.
	/// </summary>
	private void OnResetStageClosed(bool yes)
	{
		if (!yes)
		{
			return;
		}
		GameManager game = GameManager.Instance;
		InventoryManager.Instance.totalCredits -= game.resetStageCreditPrice;
		game.stageResetCount++;
		AnalyticsManager.Instance.SendRestartStageEvent();
		RestartBounty();
		gameObject.SetActive(false);
		game.PlaySinglePlayer();
	}

	/// <summary>
	/// The bounty goes back to level 1 with full life (saved at once); the bounty level being
	/// played, or kept while another mode is played, is left.
	/// </summary>
	private static void RestartBounty()
	{
		GameManager game = GameManager.Instance;
		if (game.currentGameMode == GameMode.SinglePlayer && game.currentLevel != null)
		{
			game.currentLevel.CleanupLevel();
		}
		game.singlePlayerBountyInProgress = null;
		game.BountyLevel = 1;
		game.bossReached = false;
		game.monsterIndexSinglePlayer = 0;
		game.currentSinglePlayerLocation = null;
		InventoryManager.Instance.lifeRatioSinglePlayerMode = 0;
		GameStateManager.Instance.SaveToFile();
	}
}
