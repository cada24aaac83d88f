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
	public GameObject settingsButton;
	public SceneButton guildButton;
	public SceneButton arenaButton;
	public SceneButton eventsButton;
	public RetentionSceneButton retentionButton;
	/// <summary>
	/// Opens the daily ads window.
	/// </summary>
	public UnityEngine.UI.Button dailyAdsButton;
	/// <summary>
	/// Opens the evolve window.
	/// </summary>
	public UnityEngine.UI.Button evolveButton;
	public LevelText levelText;
	public AbilityBar abilityBar;
	public InventoryScreen inventoryScreen;
	public Pointer tutorialPointer;

	#endregion

	#region Stage parts

	/// <summary>
	/// Where the hero stands.
	/// </summary>
	public Transform heroPosition;
	/// <summary>
	/// The gold and credits counters (under the coins panel).
	/// </summary>
	public UnityEngine.UI.Text goldText;
	public UnityEngine.UI.Text creditsText;
	public UnityEngine.UI.Text monsterNameText;
	public UnityEngine.UI.Text monsterLifeText;
	public UnityEngine.UI.Text heroLifeText;
	public UnityEngine.UI.Button fightBossButton;
	/// <summary>
	/// The bonus monster while it flies by: tapping it shoots at it.
	/// </summary>
	public UnityEngine.UI.Button bonusMonsterButton;
	/// <summary>
	/// What a bonus gave, for a moment.
	/// </summary>
	public UnityEngine.UI.Text bonusMessageText;
	public GameObject hitEffect;
	/// <summary>
	/// The intro's speech bubble, and the nickname the intro asks for.
	/// </summary>
	public DialogBubble dialogBubble;
	public UnityEngine.UI.InputField nicknameInput;
	public UnityEngine.UI.Button nicknameButton;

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
	public SettingsWindow settingsWindow;
	public VipHintWindow vipHintWindow;
	public TournamentRewardsWindow tournamentRewardsWindow;
	public EvolveWindow evolveWindow;
	public EvolveRewardsWindow evolveDetailsWindow;
	public DailyAdsWindow dailyAdsWindow;

	public ObjectDetails objectDetailsWindow;
	public ArtefactDetails artefactDetailsWindow;
	public PerkDescription perkDescription;
	public SkillDescription skillDescriptionWindow;
	/// <summary>
	/// Cheats: the developer panel. The scene holds it hidden and nothing in the game opens it
	/// (the settings keep their cheats button hidden).
	/// </summary>
	public CheatsWindow_v2 cheatsWindow;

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

	/// <summary>
	/// Deep links sent by news items, oldest first, not acted on yet.
	/// </summary>
	public List<string> deepLinkMessages = new List<string>();

	private List<ModalWindow> modalWindows = new List<ModalWindow>();

	#endregion

	private void Awake()
	{
		Instance = this;

		// The scene starts with its windows, popups and the tutorial pointer hidden. The windows
		// are UI: they sit under the UI root.
		foreach (ModalWindow window in SceneWindows())
		{
			window.transform.SetParent(uiRoot, false);
			Hide(window);
		}
		Hide(objectDetailsWindow);
		Hide(artefactDetailsWindow);
		Hide(perkDescription);
		Hide(skillDescriptionWindow);
		Hide(tutorialPointer);
		InitCheatsParts();
		InitStageParts();
		InitInventoryParts();
		InitStoreParts();

		// The news button is a HUD part under the UI root; pressing it opens the news.
		newsButton.transform.SetParent(uiRoot, false);
		newsButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnNewsButton);
		// The HUD's settings button opens the settings window.
		settingsButton.transform.SetParent(uiRoot, false);
		settingsButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(settingsWindow.OnShow);
		// The cloud save window's texts inside the mode that shows them; the GDPR screen's text
		// inside its text panel, hidden until a text opens.
		CloudSaveWindow cloud = cloudSaveWindow;
		NestStoreParts(cloud.enabledParent, cloud.timestamp.transform);
		NestStoreParts(cloud.conflictParent, cloud.remoteSaveDevice.transform, cloud.remoteSaveTime.transform, cloud.remoteSaveStage.transform, cloud.remoteSaveLevel.transform, cloud.localSaveDevice.transform, cloud.localSaveTime.transform, cloud.localSaveStage.transform, cloud.localSaveLevel.transform);
		GDPRScreen gdpr = Resources.Load<GDPRScreen>("Hud/GDPRScreen");
		NestStoreParts(gdpr.textPanel, gdpr.textTitle.transform, gdpr.contentParent, gdpr.scrollRect.transform);
		gdpr.textPanel.SetActive(false);
		// The HUD's guild button opens the guilds; its badge carries the count.
		guildButton.transform.SetParent(uiRoot, false);
		guildButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnGuildButton);
		guildButton.notificationLabel.transform.SetParent(guildButton.notificationBadge.transform, false);
		// Arena: the HUD's arena and events buttons open the tournament window and the events view.
		arenaButton.transform.SetParent(uiRoot, false);
		arenaButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnArenaButton);
		arenaButton.notificationLabel.transform.SetParent(arenaButton.notificationBadge.transform, false);
		eventsButton.transform.SetParent(uiRoot, false);
		eventsButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnEventsButton);
		InitRetentionParts();
		InitProgressParts();
	}

	private void Start()
	{
		// Boot, in order: the game-design data, the save, the caches that read both, then the
		// managers that keep time; then the first screen and the stage.
		InventoryManager.Instance.LoadItems();
		GameManager.Instance.LoadGameDesignData();
		MissionManager.Instance.Initialize();
		MissionManager.Instance.CheckMissions();
		FugitiveManager.Instance.Initialize();
		GameStateManager.Instance.LoadFromFile();
		GraphicsManager graphics = GraphicsManager.Instance;
		graphics.LoadMonsterModels();
		graphics.LoadMonsterIcons();
		graphics.LoadVipSprites();
		graphics.LoadEventBadgeSprites();
		graphics.LoadBlessingSprites();
		graphics.LoadGemSprites();
		graphics.LoadSpriteLists();
		graphics.LoadElementSprites();
		graphics.LoadSkillProgressSprites();
		graphics.LoadGrayscaleMaterial();
		graphics.avatars.LoadArmorAvatars();
		graphics.avatars.LoadUnlockableAvatars();
		graphics.avatars.UpdateUnlockStatus();
		SoundManager.Instance.InitSound();
		SoundManager.Instance.PlayMusic();
		BonusManager.Instance.LoadChestData();
		BonusManager.Instance.LoadOfferingTierData();
		StoreManager.Instance.Initialize();
		InitInventory();
		StartCoroutine(WatchNetwork());
		NewsManager.Instance.Initialize();
		DLCManager dlc = DLCManager.Instance;
		dlc.Initialize();
		dlc.StartCoroutine(dlc.InitialLoad());
		// Cloud: the cloud save logs in again when it was on; a player without consent is asked.
		if (CloudSaveManager.Instance.Enabled)
		{
			CloudSaveManager.Instance.Login();
		}
		if (!GameStateManager.Instance.gdprAccepted)
		{
			GDPRScreen.Spawn(null);
		}
		GameManager.Instance.PlaySinglePlayer();
	}

	/// <summary>
	/// Checks the server every half minute, and logs in once it answers.
	/// </summary>
	private System.Collections.IEnumerator WatchNetwork()
	{
		while (true)
		{
			yield return NetworkWatcher.Instance.Check();
			if (NetworkWatcher.Instance.hasInternet && !LoginManager.Instance.isAuthenticated && !LoginManager.Instance.isAuthenticating)
			{
				LoginManager.Instance.Login();
			}
			yield return new WaitForSeconds(30f);
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			NotificationCenter.PostNotification("applicationPause", this);
			GameStateManager.Instance.SaveToFile();
			// Cloud: leaving the game schedules the idle gold and tournament reminders.
			if (NotificationsManager.Instance.ApplicationNotificationsEnabled)
			{
				NotificationsManager.Instance.RefreshIdleGoldNotifications();
				NotificationsManager.Instance.RefreshTournamentNotification();
			}
		}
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
		yield return settingsWindow;
		yield return vipHintWindow;
		yield return tournamentRewardsWindow;
		yield return evolveWindow;
		yield return evolveDetailsWindow;
		yield return dailyAdsWindow;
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
	/// Opens the window of a special offer; its prefab is named like the offer's store panel. Its
	/// parts as the prefab lays them out: three item slots (name, subtitle, icon; a tap shows the
	/// item), the buy button with the price, the back button.
	/// </summary>
	public void ShowOfferWindow(string productKey, string prefabName)
	{
		OfferWindow prefab = Resources.Load<OfferWindow>("Hud/OfferWindows/" + prefabName);
		OfferWindow window = Instantiate(prefab, uiRoot, false);
		window.productKey = productKey;
		window.objectNames = new UnityEngine.UI.Text[3];
		window.objectSubtitles = new UnityEngine.UI.Text[3];
		window.iconRoots = new RectTransform[3];
		for (int i = 0; i < 3; i++)
		{
			int slot = i;
			UnityEngine.UI.Button item = NewButton(window.transform, "item" + i, () => window.OnObjectTap(slot));
			window.objectNames[i] = NewStoreText(item.transform, "name");
			window.objectSubtitles[i] = NewStoreText(item.transform, "subtitle");
			window.iconRoots[i] = (RectTransform)new GameObject("icon", typeof(RectTransform)).transform;
			window.iconRoots[i].SetParent(item.transform, false);
		}
		NestStoreParts(NewButton(window.transform, "buyButton", window.OnBuyButton).gameObject, window.price.transform);
		AddLabel(NewButton(window.transform, "backButton", window.OnBackButton), Locale.GetString("BACK"));
		AddModalWindow(window);
		window.Show();
	}

	private static UnityEngine.UI.Button NewButton(Transform parent, string name, UnityEngine.Events.UnityAction action)
	{
		UnityEngine.UI.Button button = new GameObject(name, typeof(RectTransform), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
		button.transform.SetParent(parent, false);
		button.onClick.AddListener(action);
		return button;
	}

	/// <summary>
	/// The bonus monster's drop after an ad: the player may watch an ad for it (a VIP player skips
	/// the ad and gets it at once); turned down, it is gone.
	/// </summary>
	public void ShowAdPopup(BonusObject bonusObject)
	{
		if (VipManager.Instance.SkipAdsPermanent())
		{
			bonusObject.LaunchCollect();
			ShowBonusMessage(bonusObject);
			return;
		}

		string title = CommonUtils.GetBonusObjectNameLocalized(bonusObject, true).ToUpper();
		confirmationWindow.ShowWithTitle(title, Locale.GetString("WATCH_AD_FOR_BONUS"), false, yes =>
		{
			AnalyticsManager.Instance.SendAdShownEvent(bonusObject, "alien", yes);
			if (yes)
			{
				AdManager.Instance.ShowAd(bonusObject, "alien");
			}
			else
			{
				BonusManager.Instance.CleanupBonus(bonusObject);
			}
		});
	}

	/// <summary>
	/// Tells for a moment what a bonus gave.
	/// </summary>
	public void ShowBonusMessage(BonusObject bonusObject)
	{
		bonusMessageText.text = CommonUtils.GetBonusObjectNameLocalized(bonusObject, true);
		bonusMessageTimeLeft = BonusMessageDuration;
	}

	/// <summary>
	/// Queues a deep link that a news item sent (its target, e.g. "store"), for the scene to act on.
	/// </summary>
	public void AddDeepLinkMessage(string deepLink)
	{
		deepLinkMessages.Add(deepLink);
	}

	/// <summary>
	/// The HUD's guild button: the guild window for a member, else the guild entry screen (locked,
	/// loading or the join and create options).
	/// </summary>
	public void OnGuildButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		Guild guild = GuildManager.Instance.activeGuild;
		if (guild != null)
		{
			GuildScreen.Spawn(guild);
		}
		else
		{
			GuildPreScreen.Spawn();
		}
	}

	/// <summary>
	/// A banned player has no guild button; it shows locked until guilds unlock, and the guild's
	/// notification count in its badge.
	/// </summary>
	private void RefreshGuildButton()
	{
		GuildManager guilds = GuildManager.Instance;
		guildButton.gameObject.SetActive(guilds.ShouldDisplayGuildButton());
		if (GameManager.Instance.IsFeatureUnlocked("guilds"))
		{
			guildButton.SetText(Locale.GetString("GUILDS"));
		}
		else
		{
			guildButton.SetLocked();
		}
		guildButton.SetNotifications(guilds.notifications.count);
	}

	/// <summary>
	/// The HUD's arena button: the tournament window, once the arena is open.
	/// </summary>
	public void OnArenaButton()
	{
		if (GameManager.Instance.IsFeatureUnlocked("tournament") && !TournamentWindow.Visible)
		{
			SoundManager.Instance.PlayInterfaceTapSound();
			TournamentWindow.Spawn();
		}
	}

	/// <summary>
	/// The HUD's events button: the league events view, once the events are open.
	/// </summary>
	public void OnEventsButton()
	{
		if (GameManager.Instance.IsFeatureUnlocked("events"))
		{
			SoundManager.Instance.PlayInterfaceTapSound();
			EventsWindow.Spawn();
		}
	}

	/// <summary>
	/// The HUD's news button: opens the news over the stage.
	/// </summary>
	public void OnNewsButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		NewsView view = Instantiate(Resources.Load<GameObject>("Hud/News/NewsPanel"), uiRoot, false).GetComponent<NewsView>();
		view.source = NewsView.Source.InGame;
		AddModalWindow(view);
		view.Populate(NewsManager.Instance);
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
		// The choice is applied once the cloud save window and its confirmation have closed.
		if (cloudSaveWindow.gameObject.activeInHierarchy || confirmationWindow.gameObject.activeInHierarchy)
		{
			return true;
		}
		bool useRemote = cloudSaveUseRemotePending;
		cloudSaveUseLocalPending = false;
		cloudSaveUseRemotePending = false;
		CloudSaveManager.Instance.ResolveConflict(useRemote);
		return true;
	}

	private void Update()
	{
		CheckForCloudSavePrompts();
		RefreshGuildButton();
		// Arena: the tournament and the league events keep in step with their servers.
		MultiplayerManager.Instance.Update(Time.deltaTime);
		GameEventsManager.Instance.Update(Time.deltaTime);
		TournamentWindow.RefreshHudButton(arenaButton);
		EventsWindow.RefreshHudButton(eventsButton);
		UpdateStage();
		MissionManager.Instance.Update();
		// Offers: the special offers, the bundles and the daily specials keep their time.
		StoreManager.Instance.Update();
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

	/// <summary>
	/// The inventory's parts as the scene wires them: the screen and the item panels under the UI
	/// root; the tab bar's buttons (hidden with the bar) with their badges; the screen's lists and
	/// its stats, skills and store screens; the scene's item and artefact panels as the screen's
	/// own; the item panel's stars, perk backgrounds and level bar. The gems drawer starts closed.
	/// </summary>
	private void InitInventoryParts()
	{
		InventoryScreen inventory = inventoryScreen;
		inventory.transform.SetParent(uiRoot, false);
		inventory.transform.SetAsFirstSibling();
		objectDetailsWindow.transform.SetParent(uiRoot, false);
		artefactDetailsWindow.transform.SetParent(uiRoot, false);
		perkDescription.transform.SetParent(uiRoot, false);
		DestroyImmediate(inventory.objectDetailsWindow.gameObject);
		DestroyImmediate(inventory.artefactDetailsWindow.gameObject);
		inventory.objectDetailsWindow = objectDetailsWindow;
		inventory.artefactDetailsWindow = artefactDetailsWindow;

		UnityEngine.UI.Button[] tabs = { inventory.weaponsButton, inventory.armorsButton, inventory.robotsButton, inventory.artefactsButton, inventory.skillsButton, inventory.storeButton };
		string[] tabNames = { "TAB_WEAPONS", "TAB_ARMOR", "TAB_ROBOTS", "TAB_ARTEFACTS", "TAB_SKILLS", "TAB_STORE" };
		UnityEngine.Events.UnityAction[] tabActions = { inventory.OnShowWeapons, inventory.OnShowArmor, inventory.OnShowRobot, inventory.OnShowArtefacts, inventory.OnShowSkills, inventory.OnShowChestScreen };
		inventory.notificationParent = new GameObject[4];
		inventory.notificationNew = new GameObject[4];
		inventory.notificationNumber = new UnityEngine.UI.Text[4];
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].transform.SetParent(inventory.buttonBar.transform, false);
			tabs[i].onClick.AddListener(tabActions[i]);
			AddLabel(tabs[i], Locale.GetString(tabNames[i]));
			if (i < 4)
			{
				Transform badge = tabs[i].transform.Find("Badge");
				inventory.notificationParent[i] = badge.gameObject;
				inventory.notificationNew[i] = badge.Find("New").gameObject;
				inventory.notificationNew[i].GetComponent<UnityEngine.UI.Text>().text = Locale.GetString("NEW");
				inventory.notificationNumber[i] = badge.Find("Number").GetComponent<UnityEngine.UI.Text>();
			}
		}
		inventory.skillsNotificationParent.transform.SetParent(inventory.skillsButton.transform, false);
		inventory.skillsNotificationNumber.transform.SetParent(inventory.skillsNotificationParent.transform, false);
		inventory.shopNotificationParent.transform.SetParent(inventory.storeButton.transform, false);
		inventory.shopNotificationNumber.transform.SetParent(inventory.shopNotificationParent.transform, false);
		inventory.sortingButtonLabel.transform.SetParent(inventory.sortingButton.transform, false);
		inventory.gemsNumberLabel.transform.SetParent(inventory.gemsButton.transform, false);
		inventory.energyLabel.transform.SetParent(inventory.headerBackground.transform, false);
		// The header and its buttons show with the inventory.
		foreach (Component part in new Component[] { inventory.headerBackground.transform, inventory.gemsButton, inventory.sortingButton, inventory.statsButton, inventory.avatarButton })
		{
			part.gameObject.SetActive(false);
		}
		AddLabel(inventory.gemsButton, Locale.GetString("GEMS"));
		AddLabel(inventory.backButton, Locale.GetString("BACK"));
		AddLabel(inventory.statsButton, Locale.GetString("STATS"));
		inventory.backButton.onClick.AddListener(inventory.OnBackButtonPressed);
		inventory.sortingButton.onClick.AddListener(inventory.OnCycleSortingMode);
		inventory.gemsButton.onClick.AddListener(inventory.OnGemsButton);
		inventory.statsButton.onClick.AddListener(inventory.OnShowStatsScreen);
		inventory.avatarButton.onClick.AddListener(inventory.OnChooseAvatar);
		inventory.gemsWindow.gameObject.SetActive(false);

		inventory.weaponScrollView = NewInventoryPart<InventoryScrollView>("weaponScrollView");
		inventory.armorScrollView = NewInventoryPart<InventoryScrollView>("armorScrollView");
		inventory.robotScrollView = NewInventoryPart<InventoryScrollView>("robotScrollView");
		inventory.artefactsScrollView = NewInventoryPart<InventoryScrollView>("artefactsScrollView");
		GameObject artefactMessage = new GameObject("ArtefactUnlockMessage", typeof(RectTransform), typeof(UnityEngine.UI.Text));
		artefactMessage.transform.SetParent(inventory.artefactsScrollView.transform, false);
		artefactMessage.GetComponent<UnityEngine.UI.Text>().text = Locale.GetString("ARTEFACTS_LOCKED", GameManager.Instance.GetFeatureUnlockLevel("tournament"));
		inventory.statsScreen = NewInventoryPart<StatsScreen>("statsScreen");
		// Arena: the stats screen's league medal slots, Purple to Bronze (a count and a badge each).
		for (int i = 0; i < 4; i++)
		{
			inventory.statsScreen.arenaBadgeContainer.Find("Medal" + (i + 1));
		}
		inventory.skillsScreen = NewInventoryPart<SkillsScreen>("skillsScreen");
		inventory.storeScreen = NewInventoryPart<StoreScreen>("storeScreen");

		// The item panel wakes (it makes its perk rows) before it is first given an item.
		ObjectDetails details = objectDetailsWindow;
		details.gameObject.SetActive(true);
		details.gameObject.SetActive(false);
		details.upgradeButton.onClick.AddListener(details.OnUpgradeButton);
		details.closeButton.onClick.AddListener(details.OnTap);
		details.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(details.OnTap);
		AddLabel(details.upgradeButton, Locale.GetString("LEVELUP"));
		AddLabel(details.closeButton, Locale.GetString("CLOSE"));
		// A perk row's tap shows its description; a tap on the description hides it.
		for (int i = 0; i < details.perksRoot.childCount; i++)
		{
			ObjectDetailsPerkItem perk = details.perksRoot.GetChild(i).GetComponent<ObjectDetailsPerkItem>();
			perk.name = "Perk" + (i + 1);
			perk.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(perk.OnTouch);
		}
		perkDescription.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(perkDescription.OnTouch);
		details.stars = NewMarks(details.starParent, "Star", "*");
		details.starsLegendary = NewMarks(details.starLegendaryParent, "Star", "*");
		details.perkBackgrounds = NewMarks(details.transform.Find("PerkBackgrounds").gameObject, "Background", null);
		details.fillBars = new UnityEngine.UI.Image[] { details.transform.Find("LevelBar").GetComponent<UnityEngine.UI.Image>() };
	}

	/// <summary>
	/// The store's lists as the scene lays them out: the three boosts, the credit packs (buttons
	/// that buy them), the monthly card's line, three reward slots in each chest screen; and the
	/// shop art.
	/// </summary>
	private void InitStoreParts()
	{
		StoreScreen store = inventoryScreen.storeScreen;
		int boosts = StoreManager.Instance.GetBoostNumber();
		store.boostNameLabels = new UnityEngine.UI.Text[boosts];
		store.boostCostLabels = new UnityEngine.UI.Text[boosts];
		for (int i = 0; i < boosts; i++)
		{
			store.boostNameLabels[i] = NewStoreText(store.transform, "boostName" + i);
			store.boostCostLabels[i] = NewStoreText(store.transform, "boostCost" + i);
		}

		// The chest slots hold their labels, so that a hidden slot hides them.
		NestStoreParts(store.freeChestParent, store.freeChestOpenButton.transform, store.freeChestReadyPanel.transform, store.freeChestTimerPanel.transform);
		NestStoreParts(store.freeChestReadyPanel, store.freeChestDescriptionLabel.transform);
		NestStoreParts(store.freeChestTimerPanel, store.freeChestTimerLabel.transform, store.freeChestDescriptionLabelCollected.transform);
		NestStoreParts(store.bountyChestParent, store.bountyChestNumberLabel.transform, store.bountyChestAvailable.transform);
		NestStoreParts(store.goldChestParent, store.goldChestNumberLabel.transform, store.goldChestAvailable.transform);
		NestStoreParts(store.silverChestParent, store.silverChestNumberLabel.transform, store.silverChestAvailable.transform);
		NestStoreParts(store.bronzeChestParent, store.bronzeChestNumberLabel.transform, store.bronzeChestAvailable.transform);
		NestStoreParts(store.mysteryChestParent, store.mysteryChestNumberLabel.transform, store.mysteryChestAvailable.transform);
		NestStoreParts(store.legendaryChestParent, store.legendaryChestNumberLabel.transform, store.legendaryChestAvailable.transform);
		NestStoreParts(store.goldChestPrice, store.goldChestCostLabel.transform);
		NestStoreParts(store.autoTapBoostActiveMarker, store.autoTapBoostTimeLeftLabel.transform);

		CreditsPanel credits = store.creditsView;
		credits.packLabels = new UnityEngine.UI.Text[6];
		for (int i = 0; i < credits.packLabels.Length; i++)
		{
			int pack = i;
			UnityEngine.UI.Button button = new GameObject("creditpack" + i, typeof(RectTransform), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
			button.transform.SetParent(credits.transform, false);
			button.onClick.AddListener(() => credits.OnBuyCreditsPack(pack));
			credits.packLabels[i] = NewStoreText(button.transform, "label");
		}

		// The not-enough-credits window asks whether to go to the credit packs (YES or NO).
		notEnoughCredits.textTitle.text = Locale.GetString("NOT_ENOUGH_CREDITS_TITLE").ToUpper();
		notEnoughCredits.textContents.text = Locale.GetString("NOT_ENOUGH_CREDITS");
		notEnoughCredits.buttonOK.gameObject.SetActive(false);

		foreach (OpenChestScreen screen in new OpenChestScreen[] { openFreeChestScreen, openMysteryChestScreen, openLegendaryChestScreen, openBountyChestScreen, openArenaGoldChestScreen, openArenaSilverChestScreen, openArenaBronzeChestScreen })
		{
			screen.rewardPositions = new RectTransform[3];
			for (int i = 0; i < screen.rewardPositions.Length; i++)
			{
				screen.rewardPositions[i] = (RectTransform)new GameObject("rewardPosition" + i, typeof(RectTransform)).transform;
				screen.rewardPositions[i].SetParent(screen.transform, false);
			}
		}

		// Offers: the daily specials (a row a slot: a tap asks to buy its offer; the button that
		// renews them for credits, with its price), the special offers' panels, the daily ads.
		DailySpecialsPanel specials = store.dailySpecialsPanel;
		specials.offerLabels = new UnityEngine.UI.Text[StoreManager.Instance.dailySpecials.offerCount];
		for (int i = 0; i < specials.offerLabels.Length; i++)
		{
			int slot = i;
			UnityEngine.UI.Button row = NewButton(specials.transform, "special" + i, () => StoreManager.Instance.dailySpecials.OnMoreOfferInfo(slot));
			specials.offerLabels[i] = NewStoreText(row.transform, "label");
		}
		NestStoreParts(NewButton(specials.transform, "refreshButton", specials.OnRefreshButton).gameObject, specials.refreshCostLabel.transform);
		// The special offers' store panels: the info button's label.
		foreach (string panel in new string[] { "StarterOffer", "ArenaOffer", "TierOffer2", "TierOffer3", "TierOffer4", "XMassOffer" })
		{
			AddLabel(Resources.Load<StorePanel>("Hud/StorePanels/" + panel).infoButton, Locale.GetString("MORE_INFO"));
		}
		InitDailyAdsParts();

		foreach (string sprite in new string[] { "shop/2x-damage", "shop/2x-duration", "shop/2x-gold", "shop/2x-life", "shop/auto_tap_boost", "shop/chest-bounty", "shop/chest-gold", "shop/chest-legendary", "shop/chest-mystery", "shop/credits-1", "shop/credits-2", "shop/credits-3", "shop/credits-4", "shop/credits-5", "shop/credits-6", "shop/credits-7", "shop/credits_boost", "shop/daily_ads_boost", "shop/energy_boost", "shop/fugitive_rewards_boost", "shop/gems-blue", "shop/gems-red", "shop/idle_gold_boost", "shop/life_boost", "shop/minion_dmg_boost", "shop/minion_speed_boost", "shop/monster_gold", "shop/monster_gold_boost", "shop/monster_life", "shop/no_ads_glasses", "shop/robo_finger", "shop/vip_points_boost", "shop/weapon_dmg_boost" })
		{
			if (!spritesDictionary.ContainsKey(sprite))
			{
				spritesDictionary[sprite] = Resources.Load<Sprite>(sprite);
			}
		}
	}

	/// <summary>
	/// The HUD's daily ads button opens the daily ads window. The window's parts as its prefab
	/// lays them out: the locked view holds its text; the unlocked view holds the bonus, the three
	/// states (the running one with its time left, the finished one with the time until the next
	/// round, the not started one), the change button, the VIP parts, and a slot an ad (its
	/// duration, watch and VIP collect buttons, done mark); a close button.
	/// </summary>
	private void InitDailyAdsParts()
	{
		DailyAdsWindow ads = dailyAdsWindow;
		dailyAdsButton.transform.SetParent(uiRoot, false);
		dailyAdsButton.onClick.AddListener(ads.Show);
		AddLabel(dailyAdsButton, Locale.GetString("DAILY_ADS_TITILE"));

		GameObject view = ads.unlockedParent;
		NestStoreParts(ads.lockedParent, ads.lockedText.transform);
		NestStoreParts(view, ads.iconParent, ads.bonusName.transform, ads.activeState.transform, ads.notStartedState.transform, ads.finishedState.transform, ads.changeBoostParent.transform, ads.vipMessage.transform, ads.nonVipMessage.transform, ads.vipGraphics.transform, ads.vipPointLabel.transform, ads.vipHintDailyAds.transform);
		NestStoreParts(ads.activeState, ads.timeLeft.transform);
		NestStoreParts(ads.finishedState, ads.timeLeftUntilActivation.transform);
		UnityEngine.UI.Button change = ads.changeBoostParent.AddComponent<UnityEngine.UI.Button>();
		change.onClick.AddListener(ads.OnChangeBoost);
		AddLabel(change, Locale.GetString("CHANGE_BONUS"));

		int slots = DailyAdsManager.Instance.bonusObjects.Length;
		ads.bonusDuration = new UnityEngine.UI.Text[slots];
		ads.watchButtons = new GameObject[slots];
		ads.vipButtons = new GameObject[slots];
		ads.disabledMarks = new GameObject[slots];
		for (int i = 0; i < slots; i++)
		{
			GameObject slot = new GameObject("ad" + i, typeof(RectTransform));
			slot.transform.SetParent(view.transform, false);
			ads.bonusDuration[i] = NewStoreText(slot.transform, "duration");
			UnityEngine.UI.Button watch = NewButton(slot.transform, "watch", ads.OnWatchAd);
			AddLabel(watch, Locale.GetString("WATCH_AD"));
			ads.watchButtons[i] = watch.gameObject;
			UnityEngine.UI.Button collect = NewButton(slot.transform, "collect", ads.OnCollect);
			AddLabel(collect, Locale.GetString("COLLECT"));
			ads.vipButtons[i] = collect.gameObject;
			ads.disabledMarks[i] = new GameObject("done", typeof(RectTransform));
			ads.disabledMarks[i].transform.SetParent(slot.transform, false);
		}
		AddLabel(NewButton(ads.transform, "closeButton", ads.OnCancelButton), Locale.GetString("CLOSE"));
	}

	private static void NestStoreParts(GameObject parent, params Transform[] parts)
	{
		foreach (Transform part in parts)
		{
			part.SetParent(parent.transform, false);
		}
	}

	private static UnityEngine.UI.Text NewStoreText(Transform parent, string name)
	{
		GameObject text = new GameObject(name, typeof(RectTransform), typeof(UnityEngine.UI.Text));
		text.transform.SetParent(parent, false);
		return text.GetComponent<UnityEngine.UI.Text>();
	}

	/// <summary>
	/// A part of the inventory screen, made hidden: the screen shows it with its tab.
	/// </summary>
	private T NewInventoryPart<T>(string name) where T : Component
	{
		GameObject part = new GameObject(name, typeof(RectTransform));
		part.SetActive(false);
		part.transform.SetParent(inventoryScreen.transform, false);
		return part.AddComponent<T>();
	}

	/// <summary>
	/// Five marks under the parent (stars: 1 to 5, backgrounds of the tiers 1 to 5).
	/// </summary>
	private static GameObject[] NewMarks(GameObject parent, string name, string text)
	{
		GameObject[] marks = new GameObject[5];
		for (int i = 0; i < marks.Length; i++)
		{
			marks[i] = parent.transform.Find(name + (i + 1)).gameObject;
			if (text != null)
			{
				marks[i].GetComponent<UnityEngine.UI.Text>().text = text;
			}
		}
		return marks;
	}

	/// <summary>
	/// Fills the inventory from the loaded items: the skills screen takes the skill tree, then
	/// the lists, the sort modes, the avatar and the screen's windows are made.
	/// </summary>
	private void InitInventory()
	{
		inventoryScreen.skillsScreen.gameObject.SetActive(true);
		inventoryScreen.skillsScreen.gameObject.SetActive(false);
		RefreshInventoryLists();
		inventoryScreen.InitWindows();
	}

	/// <summary>
	/// Makes the inventory's lists again for the items loaded, as after a save replaced the
	/// game state.
	/// </summary>
	public void RefreshInventoryLists()
	{
		inventoryScreen.InitWeaponsAndAvatar();
		inventoryScreen.InitArmors();
		inventoryScreen.InitRobots();
		inventoryScreen.InitArtefacts();
	}

	/// <summary>
	/// The HUD's missions button (its count inside its badge) opens the retention screen. That
	/// screen's parts as its prefab lays them out: the missions tab on, the two tabs in one group,
	/// each list inside its tab's panel (hidden until the tab shows it), the rows' prefabs; in the
	/// rows, each state's parts inside that state's group, the claim and fight buttons labelled.
	/// </summary>
	private void InitRetentionParts()
	{
		retentionButton.transform.SetParent(uiRoot, false);
		retentionButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(retentionButton.OnPressed);
		NestStoreParts(retentionButton.notificationParent, retentionButton.notificationCount.transform);

		RetentionScreen retention = Resources.Load<RetentionScreen>("Hud/Retention/RetentionScreen");
		UnityEngine.UI.ToggleGroup tabs = retention.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
		retention.missionsButton.group = tabs;
		retention.fugitiveButton.group = tabs;
		retention.missionsButton.isOn = true;
		AddLabel(retention.missionsButton, Locale.GetString("MISSIONS"));
		AddLabel(retention.fugitiveButton, Locale.GetString("HP_FUGITIVE"));
		NestStoreParts(retention.missionParent, retention.missionScroller.transform, retention.missionContainer);
		NestStoreParts(retention.fugitiveParent, retention.fugitiveScroller.transform, retention.fugitiveContainer, retention.fugitiveBlocked.transform);
		retention.missionParent.SetActive(false);
		retention.fugitiveParent.SetActive(false);
		retention.fugitiveBlocked.SetActive(false);

		MissionEntryView mission = Resources.Load<MissionEntryView>("Hud/Retention/MissionEntry");
		retention.missionThumb = mission.gameObject;
		NestStoreParts(mission.completedParent, mission.completedRewardDescription.transform, mission.completedMissionDescription.transform, mission.claimedMarker.transform, mission.claimBtn.transform);
		NestStoreParts(mission.progressParent, mission.progressRewardDescription.transform, mission.progressMissionDescription.transform, mission.progressFillBar.transform);
		NestStoreParts(mission.lockedParent, mission.lockedMissionDescription.transform);
		AddLabel(mission.claimBtn, Locale.GetString("CLAIM"));
		AddLabel(mission.claimedMarker.transform, Locale.GetString("CLAIMED"));
		mission.completedParent.SetActive(false);
		mission.progressParent.SetActive(false);
		mission.lockedParent.SetActive(false);
		FugitiveEntryView fugitive = Resources.Load<FugitiveEntryView>("Hud/Retention/FugitiveEntry");
		retention.fugitiveThumb = fugitive.gameObject;
		NestStoreParts(fugitive.actionBtn.gameObject, fugitive.actionLabel.transform);
		// The portrait sits in its own frame, which past days hide.
		GameObject portraitFrame = new GameObject("portraitFrame", typeof(RectTransform));
		portraitFrame.transform.SetParent(fugitive.transform, false);
		NestStoreParts(portraitFrame, fugitive.monsterPortrait.transform);
		AddLabel(fugitive.claimed.transform, Locale.GetString("CLAIMED"));
		fugitive.claimed.SetActive(false);
	}

	/// <summary>
	/// Progress: the HUD's evolve button opens the evolve window. The evolve window's parts as the
	/// scene lays them out: its buttons (evolve with its label, reset stage with its price, back),
	/// the stage blessing panel with three thumbs, its confirmation window over it, and its
	/// complete window at the UI root (it stays after the evolve window closes), with its continue
	/// and open-chests buttons; the rewards window's close button; the item panel's blessing
	/// button; the skill description's unlock button; the skill unlock popup's three branch
	/// backgrounds; the avatar tiles of the profile picker.
	/// </summary>
	private void InitProgressParts()
	{
		EvolveWindow evolve = evolveWindow;
		evolveButton.transform.SetParent(uiRoot, false);
		evolveButton.onClick.AddListener(evolve.Show);
		AddLabel(evolveButton, Locale.GetString("EVOLUTION_CHAMBER"));
		evolve.evolveButton.onClick.AddListener(evolve.OnEvolveButton);
		NestStoreParts(evolve.evolveButton.gameObject, evolve.evolveLabel.transform);
		evolve.resetStageButton.onClick.AddListener(evolve.OnResetStageButton);
		AddLabel(evolve.resetStageButton, Locale.GetString("RESET_STAGE"));
		NestStoreParts(evolve.resetStageButton.gameObject, evolve.resetStagePrice.transform);
		evolve.backButton.onClick.AddListener(evolve.OnBackButton);
		AddLabel(evolve.backButton, Locale.GetString("BACK"));
		EvolveBlessingPanel blessings = evolve.blessingPanel;
		blessings.thumbs = new GameObject[3];
		for (int i = 0; i < blessings.thumbs.Length; i++)
		{
			blessings.thumbs[i] = blessings.transform.Find("Thumb" + i).gameObject;
			blessings.thumbs[i].name = "ThumbPrefab";
			blessings.thumbs[i].AddComponent<UnityEngine.UI.Button>();
		}
		BlessingDescription tooltip = blessings.tooltip;
		tooltip.rarity = NewStoreText(tooltip.transform, "rarity");
		tooltip.effect = NewStoreText(tooltip.transform, "effect");
		tooltip.onEquipped = NewStoreText(tooltip.transform, "onEquipped");
		tooltip.background = new GameObject("background", typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
		tooltip.background.transform.SetParent(tooltip.transform, false);
		EvolveConfirmationWindow confirmation = evolve.evolveConfirmation;
		confirmation.textTitle.text = Locale.GetString("EVOLUTION_CHAMBER").ToUpper();
		confirmation.textContents.text = Locale.GetString("EVOLVE_CONFIRMATION");
		confirmation.buttonOK.gameObject.SetActive(false);
		Hide(confirmation);
		EvolveCompleteWindow complete = evolve.evolveComplete;
		complete.transform.SetParent(uiRoot, false);
		AddModalWindow(complete);
		Hide(complete);
		UnityEngine.UI.Button continueButton = complete.continueButton.AddComponent<UnityEngine.UI.Button>();
		continueButton.onClick.AddListener(complete.OnContinueButton);
		AddLabel(continueButton, Locale.GetString("CONTINUE"));
		// The open-chests button does nothing once Continue shows (the chests were opened).
		AddLabel(NewButton(complete.transform, "openChestsButton", () =>
		{
			if (!complete.continueButton.activeSelf)
			{
				complete.OnOpenChestsButton();
			}
		}), Locale.GetString("OPEN_CHESTS"));
		evolveDetailsWindow.closeButton.onClick.AddListener(evolveDetailsWindow.OnCloseButton);
		AddLabel(evolveDetailsWindow.closeButton, Locale.GetString("CLOSE"));

		// The item panel's blessing button is its blessing section's child "Button", holding its
		// label; the blessing's texts and icon sit in the section's active group. The blessing
		// screen is made when the button opens it.
		ObjectDetailsBlessing blessing = objectDetailsWindow.blessingPanel;
		DestroyImmediate(blessing.blessingsScreen.gameObject);
		blessing.blessingsScreen = null;
		DestroyImmediate(blessing.blessingButton);
		blessing.blessingButton = blessing.transform.Find("Button").gameObject;
		blessing.blessingButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(blessing.OnButtonPressed);
		NestStoreParts(blessing.blessingButton, blessing.buttonLabel.transform);
		NestStoreParts(blessing.activeParent, blessing.rarity.transform, blessing.effect.transform, blessing.onEquipped.transform, blessing.skillIcon.transform);

		SkillDescription skill = skillDescriptionWindow;
		skill.transform.SetParent(uiRoot, false);
		skill.unlockForPointsBtn.onClick.AddListener(skill.OnUnlock);
		NestStoreParts(skill.unlockForPoints, skill.unlockForPointsBtn.transform);
		NestStoreParts(skill.unlockForPointsBtn.gameObject, skill.unlockForPointsLabel.transform);
		SkillUnlockWindow unlock = Resources.Load<SkillUnlockWindow>("Hud/SkillUnlock");
		// The popup plays its opening clip by itself; its end lets a tap close it.
		unlock.GetComponent<Animator>().entryState = "show_animation";
		unlock.skillBackgrounds = new GameObject[3];
		for (int i = 0; i < unlock.skillBackgrounds.Length; i++)
		{
			unlock.skillBackgrounds[i] = unlock.transform.Find("Background" + i).gameObject;
		}
		Resources.Load<GameObject>("Hud/Profiles/ProfileImagePicker").GetComponent<ProfileImagePicker>().avatarPrefab = Resources.Load<GameObject>("Hud/Profiles/ProfileAvatar");
	}

	/// <summary>
	/// Cheats: the panel under the UI root, hidden. Its rows as the scene lays them out: a row
	/// "TierN" with its "Number" for each offering tier, and five challenge rule rows (the rule's
	/// name and its value).
	/// </summary>
	private void InitCheatsParts()
	{
		cheatsWindow.transform.SetParent(uiRoot, false);
		Hide(cheatsWindow);
		Transform offerings = cheatsWindow.transform.Find("Scroller/Viewport/Content/Offerings/Layout");
		for (int tier = 1; tier <= InventoryManager.Instance.totalCatalysts.Length; tier++)
		{
			Transform row = new GameObject("Tier" + tier, typeof(RectTransform)).transform;
			row.SetParent(offerings, false);
			NewStoreText(row, "Number");
		}
		cheatsWindow.challengeRules = new UnityEngine.UI.Text[5];
		cheatsWindow.challengeRuleParams = new UnityEngine.UI.Text[5];
		for (int i = 0; i < 5; i++)
		{
			Transform row = new GameObject("Rule" + (i + 1), typeof(RectTransform)).transform;
			row.SetParent(cheatsWindow.transform, false);
			cheatsWindow.challengeRules[i] = NewStoreText(row, "Name");
			cheatsWindow.challengeRuleParams[i] = NewStoreText(row, "Value");
		}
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

	public Vector3 GetHeroPosition()
	{
		return heroPosition.position;
	}

	/// <summary>
	/// Puts the current monster's figure in its place, with its name and life shown.
	/// </summary>
	public void RefreshMonsterGraphicalObject()
	{
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		if (monster == null || monster.GraphicalObject == null)
		{
			return;
		}
		monster.GraphicalObject.transform.position = GetMonsterPosition();
		RefreshStageTexts();
	}

	/// <summary>
	/// A spark where a shot lands.
	/// </summary>
	public void PlayHitEffect(Vector3 position)
	{
		hitEffect.transform.position = position;
		hitEffect.SetActive(true);
		hitEffect.GetComponent<Animator>().Play("hit_animation", -1, 0);
	}

	/// <summary>
	/// Shakes the stage for a moment.
	/// </summary>
	public void PlayShakeScreenEffect()
	{
		shakeTimeLeft = ShakeDuration;
	}

	private const float BonusMessageDuration = 2f;
	private const float ShakeDuration = 0.3f;
	private const float ShakeAmplitude = 10f;

	private float bonusMessageTimeLeft;
	private float shakeTimeLeft;
	private Level failedLevel;
	private float failedTimeLeft;
	private float minionMessageTimeLeft;

	/// <summary>
	/// Puts the stage parts of the HUD under the UI root and wires their buttons; the bubble, the
	/// nickname field and the bonus monster start hidden.
	/// </summary>
	private void InitStageParts()
	{
		goldText.transform.SetParent(coinsPanel.transform, false);
		creditsText.transform.SetParent(coinsPanel.transform, false);
		foreach (Component part in new Component[] { coinsPanel.transform, levelText, monsterNameText, monsterLifeText, heroLifeText, fightBossButton, bonusMonsterButton, bonusMessageText, hitEffect.transform, dialogBubble, nicknameInput, nicknameButton, tutorialPointer })
		{
			part.transform.SetParent(uiRoot, false);
		}
		AddLabel(fightBossButton, Locale.GetString("FIGHT_BOSS"));
		AddLabel(nicknameButton, Locale.GetString("OK_TEXT"));
		AddLabel(bonusMonsterButton, Locale.GetString("BONUS_MONSTER"));
		AddLabel(nicknameInput, Locale.GetString("NICKNAME"));
		fightBossButton.onClick.AddListener(OnFightBoss);
		nicknameButton.onClick.AddListener(OnNicknameConfirm);
		bonusMonsterButton.onClick.AddListener(OnBonusMonsterTap);
		Hide(dialogBubble);
		Hide(nicknameInput);
		Hide(nicknameButton);
		Hide(bonusMonsterButton);
		Hide(fightBossButton);
		hitEffect.SetActive(false);

		NotificationCenter.AddObserver(OnTutorialAdvanced, "tutorialAdvanced");
		NotificationCenter.AddObserver(OnTutorialCompleted, "tutorialCompleted");
		minionMessageTimeLeft = GameManager.Instance.minionMessageIntervalMin;

		// Drops fly to the coins panel; the timed bonuses are kept from here on.
		BonusManager.Instance.SetCollectPoint(coinsPanel.transform.position, BonusType.Gold, 0);
		BonusManager.Instance.SetCollectPoint(coinsPanel.transform.position, BonusType.Credits, 0);
		if (BonusManager.Instance.timedBonusExpiryDates == null)
		{
			BonusManager.Instance.timedBonusExpiryDates = new Dictionary<BonusType, DateTime>();
			BonusManager.Instance.timedBonusValues = new Dictionary<BonusType, double>();
		}
		// The drop art the stage shows.
		foreach (string sprite in new string[] { "drops/gold_icon", "shop/chest-bounty" })
		{
			if (!spritesDictionary.ContainsKey(sprite))
			{
				spritesDictionary[sprite] = Resources.Load<Sprite>(sprite);
			}
		}
	}

	private static void AddLabel(Component parent, string text)
	{
		GameObject label = new GameObject("label", typeof(RectTransform), typeof(UnityEngine.UI.Text));
		label.transform.SetParent(parent.transform, false);
		label.GetComponent<UnityEngine.UI.Text>().text = text;
	}

	/// <summary>
	/// The stage's frame: the level (which also runs the inventory's timers), the monster, hero,
	/// pet and bonus monster while the fight is on, the drops, the bonuses' timers, the bubble,
	/// the tutorials and the HUD. A failed stage shows it for a moment, then starts again.
	/// </summary>
	private void UpdateStage()
	{
		float delta = Time.deltaTime;
		GameManager game = GameManager.Instance;
		if (game.currentLevel != null)
		{
			game.currentLevel.Update(delta);
		}

		Level level = game.currentLevel;
		if (level != null && level.levelInProgress)
		{
			if (level.levelFailed)
			{
				UpdateFailedLevel(level, delta);
			}
			else if (!level.levelObjectiveFulfilled && !game.StartGameTutorialInProgress && !inventoryScreen.Visible)
			{
				Monster monster = level.GetCurrentMonster();
				if (monster != null)
				{
					monster.Update(delta);
				}
				game.hero.Update(delta);
				game.pet.Update(delta);
				game.bonusMonster.Update(delta);
			}
			BonusManager.Instance.UpdateBonusObjects(delta);
		}

		UpdateMinionMessage(level, delta);
		dialogBubble.ManualUpdate(delta);
		TutorialManager.Instance.Update();
		RefreshStageTexts();
		UpdateEffects(delta);
		BonusManager.Instance.Update(delta);
	}

	/// <summary>
	/// Now and then (every minionMessageIntervalMin to Max seconds of a stage) the minion says one
	/// of its robot's lines in the bubble, which hides itself again.
	/// </summary>
	private void UpdateMinionMessage(Level level, float delta)
	{
		GameManager game = GameManager.Instance;
		if (level == null || !level.levelInProgress || game.StartGameTutorialInProgress || InventoryManager.Instance.currentRobot == null)
		{
			return;
		}
		minionMessageTimeLeft -= delta;
		if (minionMessageTimeLeft > 0)
		{
			return;
		}
		minionMessageTimeLeft = UnityEngine.Random.Range(game.minionMessageIntervalMin, game.minionMessageIntervalMax);
		string line = InventoryManager.Instance.currentRobot.GetTextRandom();
		if (line != null)
		{
			dialogBubble.SetBubbleText(line);
			dialogBubble.ShowBubble();
		}
	}

	private void UpdateFailedLevel(Level level, float delta)
	{
		if (failedLevel != level)
		{
			failedLevel = level;
			failedTimeLeft = GameManager.Instance.LevelFailedDelay;
			levelText.ShowMessage("LEVEL_FAILED", failedTimeLeft);
		}
		failedTimeLeft -= delta;
		if (failedTimeLeft <= 0)
		{
			failedLevel = null;
			GameManager.Instance.RestartLevel();
		}
	}

	/// <summary>
	/// The HUD: gold and credits, the hero's life, the monster's name and life, the fight-boss
	/// button (once the boss was reached, while the stage holds before it) and the bonus monster.
	/// </summary>
	private void RefreshStageTexts()
	{
		GameManager game = GameManager.Instance;
		InventoryManager inventory = InventoryManager.Instance;
		Level level = game.currentLevel;
		Monster monster = level != null ? level.GetCurrentMonster() : null;

		goldText.text = CommonUtils.FormatNumber(inventory.totalGold);
		creditsText.text = CommonUtils.FormatNumber(inventory.totalCredits);
		heroLifeText.text = level != null ? string.Format("{0} {1}/{2}", Locale.GetString("LIFE_SHORT"), CommonUtils.FormatNumber(Math.Ceiling(inventory.currentLife)), CommonUtils.FormatNumber(Math.Ceiling(inventory.totalLife))) : "";
		bool monsterShown = monster != null && monster.IsAlive;
		monsterNameText.text = monsterShown ? Locale.GetString(monster.monsterName) : "";
		monsterLifeText.text = monsterShown ? string.Format("{0}/{1}", CommonUtils.FormatNumber(Math.Ceiling(monster.currentLife)), CommonUtils.FormatNumber(Math.Ceiling(monster.totalLife))) : "";

		bool fightBoss = level != null && game.currentGameMode == GameMode.SinglePlayer && game.bossReached && !level.levelFailed && !level.levelObjectiveFulfilled && level.monsterCursor < level.numberOfMonsters - 1;
		fightBossButton.gameObject.SetActive(fightBoss);

		bool alien = game.bonusMonster != null && game.bonusMonster.isAlive;
		bonusMonsterButton.gameObject.SetActive(alien);
		if (alien)
		{
			bonusMonsterButton.transform.position = game.bonusMonster.position;
		}
	}

	private void UpdateEffects(float delta)
	{
		if (bonusMessageTimeLeft > 0)
		{
			bonusMessageTimeLeft -= delta;
			if (bonusMessageTimeLeft <= 0)
			{
				bonusMessageText.text = "";
			}
		}
		if (shakeTimeLeft > 0)
		{
			shakeTimeLeft -= delta;
			uiRoot.anchoredPosition = shakeTimeLeft > 0 ? new Vector2(UnityEngine.Random.Range(-ShakeAmplitude, ShakeAmplitude), UnityEngine.Random.Range(-ShakeAmplitude, ShakeAmplitude)) : Vector2.zero;
		}
	}

	/// <summary>
	/// The touch area's tap. In the intro it moves the speech bubble on (until the nickname);
	/// with a monster there it fires a shot at it.
	/// </summary>
	public void OnTap()
	{
		GameManager game = GameManager.Instance;
		Level level = game.currentLevel;
		if (level == null)
		{
			return;
		}

		if (game.StartGameTutorialInProgress)
		{
			string step = game.startGameTutorial.GetCurrentTutorialMessage();
			if (step != "show_monster" && step != "input_nickname")
			{
				dialogBubble.HideBubble();
				return;
			}
		}

		Monster monster = level.GetCurrentMonster();
		if (level.levelFailed || level.levelObjectiveFulfilled || monster == null || !monster.IsAlive || inventoryScreen.Visible)
		{
			return;
		}
		// Arena: under the limited_ammo rule a tap spends one; with none left the stage fails.
		if (MultiplayerManager.Instance.IsRuleActive("limited_ammo") && !MultiplayerManager.Instance.SpendAmmo())
		{
			return;
		}
		game.StageTaps++;
		game.hero.Shoot();
	}

	/// <summary>
	/// The fight-boss button: the stage jumps to its boss.
	/// </summary>
	public void OnFightBoss()
	{
		Level level = GameManager.Instance.currentLevel;
		if (level != null && !level.levelFailed)
		{
			level.GoToBoss();
		}
	}

	/// <summary>
	/// A tap on the bonus monster: a shot at it.
	/// </summary>
	public void OnBonusMonsterTap()
	{
		GameManager game = GameManager.Instance;
		Level level = game.currentLevel;
		if (level == null || level.levelFailed || !game.bonusMonster.isAlive)
		{
			return;
		}
		game.StageTaps++;
		Bullet shot = new Bullet();
		shot.startPosition = GetHeroPosition();
		shot.endPosition = game.bonusMonster.position;
		shot.flightTime = game.HeroShotFlightTime;
		level.bulletObjects.Add(shot);
		SoundManager.Instance.PlayShootSound();
	}

	/// <summary>
	/// An ability button of the HUD (ability id: Nuke, Heal, Shield, Rage, Focus, Overdrive).
	/// </summary>
	public void OnAbility(string abilityId)
	{
		Level level = GameManager.Instance.currentLevel;
		Ability ability = (Ability)InventoryManager.Instance.GetInventoryItemOfType(abilityId, ItemType.Ability);
		if (level == null || level.levelFailed || ability == null)
		{
			return;
		}
		if (!ability.Activate())
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
		}
	}

	/// <summary>
	/// Shows the intro's current message in the speech bubble; the nickname step brings the
	/// nickname field.
	/// </summary>
	public void ShowTutorialMessage()
	{
		Tutorial tutorial = GameManager.Instance.startGameTutorial;
		string message = tutorial.GetCurrentTutorialMessage();
		if (message == "show_monster")
		{
			return;
		}
		dialogBubble.SetBubbleText(message);
		dialogBubble.ShowBubble();
		bool askNickname = message == "input_nickname";
		nicknameInput.gameObject.SetActive(askNickname);
		nicknameButton.gameObject.SetActive(askNickname);
	}

	/// <summary>
	/// The intro moved on: the next message; at "show_monster" the bubble goes and the pointer
	/// shows where to tap; at the end the bubble goes and the game is saved.
	/// </summary>
	private void OnTutorialAdvanced(Notification note)
	{
		Tutorial tutorial = GameManager.Instance.startGameTutorial;
		if (tutorial == null || note.sender != tutorial)
		{
			return;
		}
		if (tutorialPointer.tutorialName == "intro")
		{
			tutorialPointer.Hide();
		}
		if (tutorial.TutorialInProgress && tutorial.GetCurrentTutorialMessage() != "show_monster")
		{
			ShowTutorialMessage();
			return;
		}

		dialogBubble.gameObject.SetActive(false);
		if (tutorial.TutorialInProgress)
		{
			tutorialPointer.ShowWithMessage(null);
			tutorialPointer.SetPosition(GetMonsterPosition());
			tutorialPointer.tutorialName = "intro";
		}
		else
		{
			GameStateManager.Instance.SaveToFile();
		}
	}

	/// <summary>
	/// The pointer of a tutorial goes when that tutorial is done.
	/// </summary>
	private void OnTutorialCompleted(Notification note)
	{
		if (tutorialPointer.Visible && (note.sender as string) == tutorialPointer.tutorialName)
		{
			tutorialPointer.Hide();
		}
	}

	/// <summary>
	/// The nickname field's OK button: an empty nickname is refused (the bubble says so); a
	/// nickname is kept and the intro goes on.
	/// </summary>
	public void OnNicknameConfirm()
	{
		string nickname = nicknameInput.text.Trim();
		if (nickname.Length == 0)
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			dialogBubble.SetBubbleText("NICKNAME_EMPTY");
			return;
		}

		GameManager.Instance.nickname = nickname;
		SoundManager.Instance.PlayNicknameInputSound();
		nicknameInput.gameObject.SetActive(false);
		nicknameButton.gameObject.SetActive(false);
		dialogBubble.HideBubble();
		if (LoginManager.Instance.isAuthenticated)
		{
			LoginManager.Instance.RequestUpdateProfile();
		}
	}

	#endregion
}
