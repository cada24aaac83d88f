using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owner of the game scene: its UI root, the HUD parts, and the windows and screens opened over
/// the stage. Windows that open and close themselves register with AddModalWindow and are removed
/// with DestroyModalWindow.
/// </summary>
public class GameplayScene : MonoBehaviour
{
	public static GameplayScene Instance;

	#region Scene parts

	public RectTransform uiRoot;
	/// <summary>
	/// Where the monsters stand.
	/// </summary>
	public Transform monsterPosition;
	public GameObject coinsPanel;
	public GameObject newsButton;
	public LevelText levelText;
	public AbilityBar abilityBar;
	public InventoryScreen inventoryScreen;
	public Pointer tutorialPointer;

	#endregion

	#region Windows

	public ConfirmationWindow confirmationWindow;
	public ConfirmationWindow notEnoughCredits;
	public UpdateWithCredits updateWithCredits;
	public RecoverSkillPointsConfirmation recoverSkillPointsConfirmation;
	public ChestConfirmation chestConfirmation;
	public ChestConfirmation goldChestConfirmation;
	public BonusConfirmation bonusConfirmation;
	public EquipmentConfirmation equipmentConfirmation;
	public CreditsPurchaseWindow creditsPurchaseWindow;
	public CloudSaveWindow cloudSaveWindow;
	public VipHintWindow vipHintWindow;
	public TournamentRewardsWindow tournamentRewardsWindow;
	public EvolveWindow evolveWindow;
	public ConfirmationWindow evolveDetailsWindow;

	public ObjectDetails objectDetailsWindow;
	public ArtefactDetails artefactDetailsWindow;
	public PerkDescription perkDescription;
	public SkillDescription skillDescriptionWindow;

	public OpenChestScreen openFreeChestScreen;
	public OpenChestScreen openMysteryChestScreen;
	public OpenChestScreen openLegendaryChestScreen;
	public OpenChestScreen openBountyChestScreen;
	public OpenChestScreen openArenaGoldChestScreen;
	public OpenChestScreen openArenaSilverChestScreen;
	public OpenChestScreen openArenaBronzeChestScreen;

	#endregion

	#region State

	/// <summary>
	/// Shop and HUD sprites by name (read by GraphicsManager.GetSpritefromDictionary).
	/// </summary>
	public Dictionary<string, Sprite> spritesDictionary = new Dictionary<string, Sprite>();

	/// <summary>
	/// Size of the UI canvas the layout is made for; the canvas keeps its width and follows the
	/// screen's shape in height.
	/// </summary>
	public Vector2 referenceResolution = new Vector2(1080f, 1920f);

	public bool Loading;
	public bool LevelFinishedWindowInProgress;
	public bool LevelObjectiveWindowInProgress;
	public bool blockBLupdate;
	public bool cloudSaveUseLocalPending;
	public bool cloudSaveUseRemotePending;

	private List<ModalWindow> modalWindows = new List<ModalWindow>();

	#endregion

	private void Awake()
	{
		Instance = this;

		// The scene starts with its windows, popups and the tutorial pointer hidden.
		foreach (ModalWindow window in SceneWindows())
		{
			Hide(window);
		}
		Hide(objectDetailsWindow);
		Hide(artefactDetailsWindow);
		Hide(perkDescription);
		Hide(skillDescriptionWindow);
		Hide(tutorialPointer);
	}

	private static void Hide(Component component)
	{
		if (component != null)
		{
			component.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The modal windows that belong to the scene itself (the others register with
	/// AddModalWindow).
	/// </summary>
	private IEnumerable<ModalWindow> SceneWindows()
	{
		yield return confirmationWindow;
		yield return notEnoughCredits;
		yield return updateWithCredits;
		yield return recoverSkillPointsConfirmation;
		yield return chestConfirmation;
		yield return goldChestConfirmation;
		yield return bonusConfirmation;
		yield return equipmentConfirmation;
		yield return creditsPurchaseWindow;
		yield return cloudSaveWindow;
		yield return vipHintWindow;
		yield return tournamentRewardsWindow;
		yield return evolveWindow;
		yield return evolveDetailsWindow;
		yield return openFreeChestScreen;
		yield return openMysteryChestScreen;
		yield return openLegendaryChestScreen;
		yield return openBountyChestScreen;
		yield return openArenaGoldChestScreen;
		yield return openArenaSilverChestScreen;
		yield return openArenaBronzeChestScreen;
	}

	#region Modal windows

	public void AddModalWindow(ModalWindow window)
	{
		if (!modalWindows.Contains(window))
		{
			modalWindows.Add(window);
		}
	}

	public void DestroyModalWindow(ModalWindow window)
	{
		modalWindows.Remove(window);
		if (window != null)
		{
			Destroy(window.gameObject);
		}
	}

	/// <summary>
	/// True while a modal window (registered or the scene's own) is showing, so that screens below
	/// leave the back key to it.
	/// </summary>
	public bool ModalWindowActive()
	{
		foreach (ModalWindow window in modalWindows)
		{
			if (window != null && window.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		foreach (ModalWindow window in SceneWindows())
		{
			if (window != null && window.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Opens the window of a special offer; its prefab is named like the offer's store panel.
	/// </summary>
	public void ShowOfferWindow(string productKey, string prefabName)
	{
		OfferWindow prefab = Resources.Load<OfferWindow>("Hud/OfferWindows/" + prefabName);
		OfferWindow window = Instantiate(prefab, uiRoot, false);
		window.productKey = productKey;
		AddModalWindow(window);
		window.Show();
	}

	public void ShowAdPopup(BonusObject bonusObject)
	{
		throw new NotImplementedException("store");
	}

	public void ShowBonusMessage(BonusObject bonusObject)
	{
		throw new NotImplementedException("stage");
	}

	public void AddDeepLinkMessage(string deepLink)
	{
		throw new NotImplementedException("news");
	}

	/// <summary>
	/// Handles a cloud-save choice left pending; true while one is being handled.
	/// </summary>
	public bool CheckForCloudSavePrompts()
	{
		if (!cloudSaveUseLocalPending && !cloudSaveUseRemotePending)
		{
			return false;
		}
		throw new NotImplementedException("cloud");
	}

	#endregion

	#region Inventory and HUD

	public void ShowInventory(bool fromMenu)
	{
		inventoryScreen.fromMenu = fromMenu;
		inventoryScreen.Visible = true;
	}

	public void HideInventory()
	{
		inventoryScreen.Visible = false;
	}

	/// <summary>
	/// Shows or hides the currency counters (there are no clips here, so animated changes at once
	/// too).
	/// </summary>
	public void SetCoinsVisible(bool visible, bool animated)
	{
		coinsPanel.SetActive(visible);
	}

	#endregion

	#region Screen

	public Vector2 GetScreenReferenceResolution()
	{
		return referenceResolution;
	}

	/// <summary>
	/// Size of the UI canvas on this screen: the reference width, and the height that keeps the
	/// screen's shape.
	/// </summary>
	public Vector2 GetScreenResolution()
	{
		return new Vector2(referenceResolution.x, referenceResolution.x * Screen.height / Screen.width);
	}

	#endregion

	#region Stage

	public Vector3 GetMonsterPosition()
	{
		return monsterPosition.position;
	}

	public void RefreshMonsterGraphicalObject()
	{
		throw new NotImplementedException("stage");
	}

	public void PlayHitEffect(Vector3 position)
	{
		throw new NotImplementedException("stage");
	}

	public void PlayShakeScreenEffect()
	{
		throw new NotImplementedException("stage");
	}

	#endregion
}
