/*
 * Runs the inventory screen: tabs for weapons, armor, robots, artefacts, skills, the store and
 * stats, plus drag-and-drop of gems between the gem window, equipment gem slots and three fuse
 * slots. Awake sets the singleton, subscribes to notifications and loads the gem window;
 * Initialize, or the separate Init calls, then builds the scroll lists; only after that can the
 * Visible setter and Update run safely. Notification handlers only raise the pending flags
 * updateTabNotificationsPending and rearrangeItemsPending, and Update consumes them once per
 * frame, together with polling energy and gem counts, driving the tutorial pointer, animating list
 * heights and registering bonus collect points. A gem drag is carried by draggingGem,
 * draggingGemVisual and the dragSender fields, shared by the drag callbacks, the fuse auto-fill
 * coroutine, GemFused and CancelGemDrag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// The three drag methods further down, OnBeginDrag, OnDrag and OnEndDrag, receive the touched
/// GemCell as sender, and every one of them reads and writes the shared drag fields declared below.
/// </summary>
public class InventoryScreen : MonoBehaviour, GemTouchDelegate {
    /// <summary>
    /// Backing field for the singleton; it stays null until Awake runs, so Instance throws for any
    /// caller that reaches it earlier.
    /// </summary>
    private static InventoryScreen _instance;
    /// <summary>
    /// Throws instead of returning null, so any caller that runs before Awake fails at once with a
    /// clear message rather than later with a null reference.
    /// </summary>
    public static InventoryScreen Instance {
        get {
            if (_instance == null) {
                throw new Exception("InventoryScreen not initialized");
            }
            return _instance;
        }
    }

	/// <summary>
	/// These references are NonSerialized, so they are not filled from the scene; the Visible
	/// setter, Update and the Init methods dereference them, so they must be assigned before any of
	/// those run.
	/// </summary>
	[NonSerialized]
	public InventoryScrollView weaponScrollView;
	[NonSerialized]
	public InventoryScrollView armorScrollView;
	[NonSerialized]
	public InventoryScrollView robotScrollView;
	[NonSerialized]
	public InventoryScrollView artefactsScrollView;
	[NonSerialized]
	public StatsScreen statsScreen;
	[NonSerialized]
	public SkillsScreen skillsScreen;
	[NonSerialized]
	public StoreScreen storeScreen;
    [NonSerialized]
    public GemTooltip gemTooltip;
	
	/// <summary>
	/// The order is load-bearing: Weapon, Armor, Robot and Artefact (0 to 3) are cast to ItemType
	/// and used as indices into newUpgrades, newObjects and the badge arrays, and range checks such
	/// as Weapon to Robot depend on these three being adjacent.
	/// </summary>
	enum InventoryView {
		Weapon,
		Armor,
		Robot,
		Artefact,
		Ability,
        Store,
        Skill,
        Stats,
		None
	}
	/// <summary>
	/// Defaults to Weapon (0) until SetCurrentView assigns it; the tutorial checks, the tab button
	/// selection and the drag logic all read it.
	/// </summary>
	InventoryView currentViewType;
    /// <summary>
    /// Set only by OnShowStatsScreen, so that the back button on the stats screen returns to the
    /// tab it was opened from.
    /// </summary>
    InventoryView previousViewType;

    public Button gemsButton;
	public Button backButton;
	public Button weaponsButton;
	public Button armorsButton;
	public Button robotsButton;
	public Button artefactsButton;
    public Button skillsButton;
    public Button storeButton;
    public Button sortingButton;
    public Text sortingButtonLabel;
    public Image sortingButtonSprite;
    public Button avatarButton;
    public Button statsButton;

    public RectTransform weaponCollectPoint;
    public RectTransform armorCollectPoint;
	public RectTransform robotCollectPoint;
    public RectTransform skillsCollectPoint;
    public GameObject arenaCoinsRoot;
    
    public Text energyLabel;
    public Text artefactUnlockMessage;

    public Text gemsNumberLabel;
    public GemsWindow gemsWindow;

    /// <summary>
    /// Indexed by tab 0 to 3 in UpdateTabNotifications, so the first four elements of each array
    /// must belong to weapons, armor, robots and artefacts in that order.
    /// </summary>
    public GameObject[] notificationParent;
    public GameObject[] notificationNew;
    public Text[] notificationNumber;

    public GameObject skillsNotificationParent;
    public Text skillsNotificationNumber;
    
    public GameObject shopNotificationParent;
    public Text shopNotificationNumber;

    public GameObject headerBackground;
    public GameObject buttonBar;

    /// <summary>
    /// When true, showing the screen forces the weapon list on, and tapping the already open tab
    /// does not close the inventory.
    /// </summary>
    [NonSerialized]
	public bool fromMenu;

    /// <summary>
    /// The gem currently held by the pointer or moved by an auto-fill animation; null when no drag
    /// is running.
    /// </summary>
    public Gem draggingGem;
    public GameObject draggingGemVisual;
    /// <summary>
    /// Cached in Awake from draggingGemVisual so the sprite can be swapped on each drag without a
    /// component lookup.
    /// </summary>
    private Image draggingGemImage;
    /// <summary>
    /// Set only when a drag starts from a gem slot on an equipped object; OnDrag may move that cell
    /// out of its list, and these fields let CheckDragEnd and CancelGemDrag put it back at the same
    /// parent and sibling index.
    /// </summary>
    private GemCell dragSender;
    private Transform dragSenderParent;
    private int senderTabIndex;
    private int senderSiblingIndex;
    
    public ObjectDetails objectDetailsWindow;
    private SkillUnlockWindow skillUnlockWindow;
    public ArtefactDetails artefactDetailsWindow;

    /// <summary>
    /// Reactivated by OnBackButton when the inventory closes; ShowForChallenge stores the screen
    /// that launched it here.
    /// </summary>
    public GameObject screenToRestore = null;
    [NonSerialized]
	public Pointer tutorialPointer;

	/// <summary>
	/// Both start at -1 so the first Update finds a difference and writes the labels, as long as
	/// the real value is not -1.
	/// </summary>
	double _oldEnergyValue = -1;
    int _oldGemsNumber = -1;
    /// <summary>
    /// Countdown used by the gem, special gem and fuse tutorials to wait a few frames after the gem
    /// window opens before reading positions inside it.
    /// </summary>
    int frameCount;
	/// <summary>
	/// The first time the spend-credits prompt appears it uses ShowWithMessage; every later showing
	/// uses ShowTemporaryWithMessage.
	/// </summary>
	bool spendCreditsTutorialShown;

    /// <summary>
    /// Any handler may set this; Update clears it and calls UpdateTabNotifications once, so several
    /// notifications in one frame cost a single badge refresh.
    /// </summary>
    [NonSerialized]
    public bool updateTabNotificationsPending;

    public Text challengeRules;

	/// <summary>
	/// Update counts initComponentsInFrame down from 2: the first counted frame gives 1, the second
	/// gives 0 and calls InitBonusCollectPoints, the third gives -1 and stops the countdown for
	/// good. Frames that Update leaves early (loading, tournament window, tabs locked) do not
	/// count.
	/// </summary>
	const Int32 initComponentPositions = 2;
	Int32 initComponentsInFrame = initComponentPositions;

    /// <summary>
    /// Raised on show and on object changes; Update applies it only while the screen is visible and
    /// neither details window is open, so the lists are not reordered underneath an open details
    /// window.
    /// </summary>
    private bool rearrangeItemsPending = false;

    /// <summary>
    /// originalScrollViewSize is the list height with the gem window closed and gemsScrollViewSize
    /// the height with it open; scrollViewSize is the height currently applied, starting at zero
    /// and eased toward one of the two by Update.
    /// </summary>
    private Vector2 originalScrollViewSize;
    private Vector2 gemsScrollViewSize;
    private Vector2 scrollViewSize;

    /// <summary>
    /// Per-type counters for tabs 0 to 3: newUpgrades holds a 0 or 1 flag from
    /// NewUpgradesAvailableHandler, and newObjects counts items unlocked or duplicated since the
    /// tab was last opened. Opening a tab resets both entries to 0.
    /// </summary>
    int[] newUpgrades = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
    int[] newObjects = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

    /// <summary>
    /// World positions for the fuse slots other than the one dropped on, keyed by slot number 1 to
    /// 3; CheckDragEnd fills it and MoveGemToFuseSlot reads it.
    /// </summary>
    private Dictionary<int, Vector3> fuseSlotsPositionsForAnimation;
    private bool isDraggedFromFuseSlot;
    /// <summary>
    /// isPreviousMoveEnded lets AutoCompleteFuseSlots wait for each tween, canStartNextMove blocks
    /// a second tween while one runs, and autoDragInProgress makes new drags and GemFused ignore
    /// input during an animation.
    /// </summary>
    private bool isPreviousMoveEnded;
    private bool canStartNextMove;
    private bool autoDragInProgress;

    /// <summary>
    /// Kept so CancelGemDrag can stop the auto-fill coroutine halfway through.
    /// </summary>
    private Coroutine autoCompleteFuseSlotsCoroutine;

    private Camera mainCamera;

    private bool _visible;

    /// <summary>
    /// Showing and hiding the inventory goes through this setter; it changes which lists are active
    /// but does not change currentViewType.
    /// </summary>
    public bool Visible {
        get { return _visible; }
        set {
            // Runs only on a hidden-to-visible change: scroll positions reset, the gem window
            // closes and a rearrangement is queued, so setting true twice does not reset again.
            if (!_visible && value) {
                // reset scrolling to default on fresh show
                weaponScrollView.ResetPosition();
                armorScrollView.ResetPosition();
                robotScrollView.ResetPosition();
                artefactsScrollView.ResetPosition();
                skillsScreen.ResetPosition();

                gemsWindow.gameObject.SetActive(false);
                rearrangeItemsPending = true;

                if (ChallengeManager.Instance.challengeModeOn) {
                    UpdateChallengeUI();
                }
            }

            _visible = value;
            // With fromMenu the weapon list is turned on directly, bypassing SetCurrentView, so
            // currentViewType keeps whatever tab it held before.
            if (_visible && fromMenu) {
                weaponScrollView.gameObject.SetActive (true);
                armorScrollView.gameObject.SetActive (false);
                robotScrollView.gameObject.SetActive (false);
                artefactsScrollView.gameObject.SetActive (false);
                skillsScreen.gameObject.SetActive (false);
                storeScreen.gameObject.SetActive (false);
			}
            if (!_visible) {
                weaponScrollView.gameObject.SetActive(false);
                armorScrollView.gameObject.SetActive(false);
                robotScrollView.gameObject.SetActive(false);
                artefactsScrollView.gameObject.SetActive(false);
                skillsScreen.gameObject.SetActive(false);
                storeScreen.gameObject.SetActive(false);
                // Clearing the EventSystem selection stops a tab button from staying highlighted
                // while the screen is hidden.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
    		
    		if (_visible) {
    			// don't "pause" these animations during the transition
    			GameManager.Instance.hero.GraphicalObject.Paused = false;
    			GameManager.Instance.pet.GraphicalObject.Paused = false;
    		}

            // The back button exists only while the screen is visible; Awake hides it at start.
            backButton.gameObject.SetActive(_visible);
        }
    }
	
	/// <summary>
	/// Must run before any other member uses Instance or the gem window; notification subscriptions
	/// are made here and in InitNotifications.
	/// </summary>
	void Awake() {
		_instance = this;
        mainCamera = Camera.main;

        NotificationCenter.AddObserver (SkillUnlockedHandler, "skillUnlocked");

        gemsWindow.LoadGemSlots();
        gemsWindow.LoadGemObjects();

        // The drag visual is one shared object reused by every drag and animation; it starts
        // hidden and its active state doubles as the "drag running" flag throughout this class.
        draggingGemImage = draggingGemVisual.GetComponent<Image>();
        draggingGemVisual.SetActive(false);
        
        InitNotifications();
        
        // Every badge label starts at "10"; UpdateTabNotifications later writes the real number
        // into the first four when their count is above zero.
        for(int i = 0; i < notificationNumber.Length; i++)
        {
            notificationNumber[i].text = "10";
        }

        backButton.gameObject.SetActive(false);

        // List heights come from the screen height: for a 1920 high screen the lists get 1170 with
        // the gem window closed and 948 with it open, a gap of 222.
        Vector2 screenResolution = GameplayScene.Instance.GetScreenResolution();
        originalScrollViewSize = new Vector2(0, screenResolution.y - 750);
        gemsScrollViewSize = new Vector2(0, screenResolution.y - 972);
        
        arenaCoinsRoot.SetActive(false);
		
        challengeRules.gameObject.SetActive(false);
        
        // Forces the first Update to fill all tab badges.
        updateTabNotificationsPending = true;

        MoveScreenTopToSafeArea();
	}

    /// <summary>
    /// Moves the top UI below a device notch or cutout using the safe area from GraphicsManager.
    /// </summary>
    private void MoveScreenTopToSafeArea() {
        GraphicsManager.Instance.CheckSafeAreaTop(arenaCoinsRoot);
        Rect safeArea = GraphicsManager.Instance.GetSafeArea();
        // Only a safe-area y above 10 moves the bar; the shift is safeArea.y - 20, so 44 raises it
        // by 24, while 15 would lower it by 5.
        if(safeArea.y > 10f)
        {
            buttonBar.transform.localPosition = new Vector2(buttonBar.transform.localPosition.x, buttonBar.transform.localPosition.y +(safeArea.y - 20));
        }
    }
    
    /// <summary>
    /// Builds all lists and instantiates the unlock window, tooltip and pointer in one call. The
    /// InitWeaponsAndAvatar, InitArmors, InitRobots, InitArtefacts and InitWindows calls build the
    /// same parts one at a time.
    /// </summary>
    public void Initialize() {
        // Builds all four lists; each InitScrollView call activates its list while filling it and
        // deactivates it again at the end.
        InitScrollViews();

        SkillUnlockWindow skillUnlockWindowRes = Resources.Load<SkillUnlockWindow>("Hud/SkillUnlock");
        skillUnlockWindow = Instantiate( skillUnlockWindowRes );
        // Parenting with worldPositionStays false makes the window use its prefab layout relative
        // to this screen instead of keeping its spawn position.
        skillUnlockWindow.transform.SetParent( transform, false );
        skillUnlockWindow.gameObject.SetActive( false );

        GemTooltip gemTooltipRes = Resources.Load<GemTooltip>("Hud/GemTooltip");
        gemTooltip = Instantiate(gemTooltipRes, transform, false);
        gemTooltip.gameObject.SetActive(false);
		
        Pointer pointerRes = Resources.Load<Pointer>("Hud/Pointer");
		tutorialPointer = Instantiate(pointerRes);
		tutorialPointer.transform.SetParent(transform, false);
		// The pointer starts hidden; CheckTutorials shows and moves it each frame once a tutorial
		// is active.
		tutorialPointer.Hide();
    }

    /// <summary>
    /// Needs skillUnlockWindow, created by Initialize or InitWindows, to exist before a
    /// "skillUnlocked" notification arrives. The sender is cast with as, so a sender of another
    /// type reaches ShowForSkillEntry as null.
    /// </summary>
    void SkillUnlockedHandler (Notification note) {
        SkillTreeEntry entry = note.sender as SkillTreeEntry;
        skillUnlockWindow.ShowForSkillEntry( entry );
        updateTabNotificationsPending = true;
    }

    /// <summary>
    /// Registers the world positions of the tab collect points with BonusManager, using the tab
    /// number as index: objects and legendary objects fly to their own tab, skill points to the
    /// skills tab, and gems with both index 0 and index 1 go to the robot point.
    /// </summary>
    void InitBonusCollectPoints() {
        // OnDrag reads the BonusType.Object points 0 to 2 back to detect the dragged gem hovering
        // over a tab, so gem drags between tabs depend on this registration having run.
        BonusManager.Instance.SetCollectPoint(weaponCollectPoint.position, BonusType.Object, 0);
        BonusManager.Instance.SetCollectPoint(armorCollectPoint.position, BonusType.Object, 1);
        BonusManager.Instance.SetCollectPoint(robotCollectPoint.position, BonusType.Object, 2);
        BonusManager.Instance.SetCollectPoint(weaponCollectPoint.position, BonusType.LegendaryObject, 0);
        BonusManager.Instance.SetCollectPoint(armorCollectPoint.position, BonusType.LegendaryObject, 1);
        BonusManager.Instance.SetCollectPoint(robotCollectPoint.position, BonusType.LegendaryObject, 2);
        BonusManager.Instance.SetCollectPoint(skillsCollectPoint.position, BonusType.SkillPoints, 0);
        BonusManager.Instance.SetCollectPoint(robotCollectPoint.position, BonusType.Gem, 0);
        BonusManager.Instance.SetCollectPoint(robotCollectPoint.position, BonusType.Gem, 1);
    }

	/// <summary>
	/// Per-frame driver: polls counters and labels, syncs list entries with lock state, advances
	/// tutorials, applies pending flags, eases the list height and handles the back key. The order
	/// of the early returns decides which of these run at all.
	/// </summary>
	void Update() {
        // Nothing below runs while the scene is loading or the tournament window is open,
        // including the collect-point countdown.
        if (GameplayScene.Instance.Loading) {
            return;
        }
        if(TournamentWindow.Visible)
        {
            return;
        }
        
        // While the "tabs" feature is locked the button bar is hidden and the rest of Update is
        // skipped, so tutorials and collect-point registration wait until it unlocks.
        if (GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            buttonBar.SetActive(true);
        }
        else
        {
            buttonBar.SetActive(false);
            return;
        }

        // The label is reformatted only when the total energy changes, not every frame.
        if (_oldEnergyValue != InventoryManager.Instance.TotalEnergy) {
			_oldEnergyValue = InventoryManager.Instance.TotalEnergy;
            energyLabel.text = CommonUtils.FormatNumber(_oldEnergyValue, true);
		}
        
        // CheckScrollViews runs every frame, but each list updates at most one changed entry per
        // call, so several unlocks at once are picked up over several frames.
        CheckScrollViews();
        CheckTutorials();

        int gemsNumber = InventoryManager.Instance.GetCurrentGemsNumber ();
		// The gem count label shows "(n)" only for a nonzero count; for example 7 gems shows
		// "(7)", and 0 hides the label. Activation is toggled only when the state actually
		// differs.
		if (gemsNumber != 0) {
			if (gemsNumber != _oldGemsNumber) {
				_oldGemsNumber = gemsNumber;
                gemsNumberLabel.text = string.Format("({0})", gemsNumber);
			}
			if (!gemsNumberLabel.gameObject.activeInHierarchy) {
                gemsNumberLabel.gameObject.SetActive(true);
			}
		} else {
			if (gemsNumberLabel.gameObject.activeInHierarchy) {
                gemsNumberLabel.gameObject.SetActive (false);
			}
		}

        // All four lists are repositioned together and the flag cleared, but only once both
        // details windows are closed.
        if (_visible && rearrangeItemsPending && !objectDetailsWindow.gameObject.activeInHierarchy && !artefactDetailsWindow.gameObject.activeInHierarchy) {
            weaponScrollView.CheckItemPositioningForItems();
            armorScrollView.CheckItemPositioningForItems();
            robotScrollView.CheckItemPositioningForItems();
            artefactsScrollView.CheckItemPositioningForItems();
            rearrangeItemsPending = false;
        }

        // make sure to give the collectPoints enough initializing time
        if (initComponentsInFrame >= 0)
		{
            initComponentsInFrame--;
            if (initComponentsInFrame == 0)
            {
                InitBonusCollectPoints();
            }
		}

        // The active tab button is selected again every frame, so it keeps its selected look even
        // after other UI takes the EventSystem selection. Stats shows no tab highlight.
        if (_visible) {
            switch (currentViewType) {
            case InventoryView.Weapon:
                weaponsButton.Select();
                break;
            case InventoryView.Armor:
                armorsButton.Select();
                break;
            case InventoryView.Robot:
                robotsButton.Select();
                break;
            case InventoryView.Artefact:
                artefactsButton.Select();
                break;
            case InventoryView.Skill:
                skillsButton.Select();
                break;
            case InventoryView.Store:
                storeButton.Select();
                break;
            }
        }

        if (_visible) {
            // Each frame the height moves 30% of the remaining gap toward its target until it is
            // within 0.5: easing from 1170 to 948 gives 1103.4 after one frame, and about 18
            // frames reach the target.
            Vector2 currentScrollViewSize = gemsWindow.gameObject.activeInHierarchy ? gemsScrollViewSize : originalScrollViewSize;

            if (Mathf.Abs(scrollViewSize.y - currentScrollViewSize.y) > 0.5f) {
                scrollViewSize = Vector2.Lerp(scrollViewSize, currentScrollViewSize, 0.3f);
                weaponScrollView.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                armorScrollView.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                robotScrollView.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                artefactsScrollView.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                statsScreen.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                if (gemsWindow.gameObject.activeInHierarchy && GameManager.Instance.IsFeatureUnlocked("fuse"))
                {
                    // The gem window slides by the same amount the lists shrink: at full height
                    // its y is 222, and after the 222 gap closes it is 0. This only happens when
                    // the "fuse" feature is unlocked.
                    gemsWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 222 - (originalScrollViewSize.y - scrollViewSize.y));
                }
            }
        }

        // Consumes the pending flag set by any handler, so the badges are refreshed at most once
        // per frame.
        if (updateTabNotificationsPending) {
			updateTabNotificationsPending = false;
			UpdateTabNotifications();
		}
        
        // The hardware back key acts only when no modal window, details window or skill unlock
        // window is open, so those windows get the key first.
        if (_visible && CommonUtils.BackKeyPressed() && !GameplayScene.Instance.ModalWindowActive() && !objectDetailsWindow.gameObject.activeInHierarchy && !artefactDetailsWindow.gameObject.activeInHierarchy && !skillUnlockWindow.gameObject.activeInHierarchy) {
            OnBackButtonPressed();
        }
    }
	
    /// <summary>
    /// Picks the check for the tutorial TutorialManager names; an empty name or any name not listed
    /// hides the pointer. Each check acts as a small state machine keyed on
    /// tutorialPointer.tutorialStep, and the "Visible and step == n" guards keep it from re-showing
    /// the same step every frame.
    /// </summary>
    private void CheckTutorials()
    {
        string tutorial = TutorialManager.Instance.GetCurrentTutorial();
        
        if(String.IsNullOrEmpty(tutorial))
        {
            if (tutorialPointer.Visible)
            {
                tutorialPointer.Hide();
            }
            return;
        }
        
        if(tutorial.Equals("objectEquipped"))
        {
            CheckObjectEquippedTutorial();
        }
        else if(tutorial.Equals("objectUpgraded"))
        {
            CheckObjectUpgradedTutorial();
        }
        else if (tutorial.Equals("skills"))
        {
            CheckSkillPointsTutorial();
        }
        else if (tutorial.Equals("gems"))
        {
            CheckGemsTutorial();
        }
        else if (tutorial.Equals("specialGems"))
        {
            CheckSpecialGemsTutorial();
        }
        else if(tutorial.Equals("fuse"))
        {
            CheckFuseTutorial();
        }
        else if(tutorial.Equals("spendCredits"))
        {
            CheckSpendCreditsTutorial();
        }
        else if(tutorial.Equals("artefacts"))
        {
            CheckArtefactTutorial();
        }
        else if(tutorial.Equals("newBundle"))
        {
            CheckNewBundlePrompt();
        }
        else if(tutorial.Equals("blessings"))
        {
            CheckBlessingsTutorial();
        }
        else if(tutorial.Equals("epicItems"))
        {
            CheckEpicItemsTutorial();
        }
        else
        {
            if (tutorialPointer.Visible)
            {
                tutorialPointer.Hide();
            }
        }
    }

    /// <summary>
    /// Two steps: outside the weapon tab the pointer marks the weapon tab's collect point; inside
    /// it, the pointer marks the list entry of the first unlocked weapon that is not the current
    /// one.
    /// </summary>
    void CheckObjectEquippedTutorial()
    {
        if(!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        // Any open details window hides the pointer for this tutorial until it closes.
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Weapon || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_NEW_WEAPON");
            tutorialPointer.SetPosition(weaponCollectPoint.position);
            tutorialPointer.tutorialName = "objectEquipped";
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            // Waits while a rearrangement is pending, so the pointer is not placed on an entry
            // that is about to move.
            if(rearrangeItemsPending)
            {
                return;
            }

            Weapon weapon = null;
            // Takes the first unlocked weapon that is not equipped, in list order; if every
            // unlocked weapon is the current one, nothing is shown.
            foreach(Weapon w in InventoryManager.Instance.weapons)
            {
                if (w.IsUnlocked && !w.IsObjectCurrent())
                {
                    weapon = w;
                    break;
                }
            }

            if(weapon == null)
            {
                return;
            }

            InventoryEntryEquipment entry = GetInventoryEntryForObject(weapon);
            // An entry still tweening into place is skipped this frame and checked again the next,
            // so the pointer lands on its final position.
            if (LeanTween.isTweening(entry.gameObject))
            {
                return;
            }

            tutorialPointer.ShowWithMessage("TUT_EQUIP_WEAPON");
            tutorialPointer.SetPosition(entry.transform.position);
            tutorialPointer.tutorialName = "objectEquipped";
            tutorialPointer.tutorialStep = 1;
        }
    }

    /// <summary>
    /// Three steps: point to the weapon tab, then to the upgrade cost of an upgradable weapon in
    /// the list, then to the upgrade cost inside the object details window.
    /// </summary>
    void CheckObjectUpgradedTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (currentViewType != InventoryView.Weapon || !_visible)
        {
            if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
            {
                tutorialPointer.Hide();
                return;
            }
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_ENOUGH_GOLD");
            tutorialPointer.SetPosition(weaponCollectPoint.position);
            tutorialPointer.tutorialName = "objectUpgraded";
        }
        else if(!objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            Weapon weapon = null;

            // The current weapon is preferred; otherwise the first unlocked weapon that can be
            // upgraded is used, and with none the step is skipped.
            if (InventoryManager.Instance.currentWeapon.IsUpgradePossible())
            {
                weapon = InventoryManager.Instance.currentWeapon;
            }
            else
            {
                foreach (Weapon w in InventoryManager.Instance.weapons)
                {
                    if (w.IsUnlocked && w.IsUpgradePossible())
                    {
                        weapon = w;
                        break;
                    }
                }
            }

            if (weapon == null)
            {
                return;
            }

            InventoryEntryEquipment entry = GetInventoryEntryForObject(weapon);
            tutorialPointer.ShowWithMessage("TUT_LEVELUP_WEAPONS");

            tutorialPointer.SetPosition(entry.upgradeCostLabel.transform.position);
            tutorialPointer.tutorialName = "objectUpgraded";
            tutorialPointer.tutorialStep = 1;
        }
        else if(!objectDetailsWindow.animInProgress)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            UpgradableObject weapon = objectDetailsWindow.targetObject;
            // If the weapon shown in details can no longer be upgraded, for instance just after an
            // upgrade, the pointer hides but the step is still recorded as 2.
            if ( weapon != null && weapon.IsUnlocked && weapon.IsUpgradePossible() )
            {
                tutorialPointer.ShowWithMessage("TUT_LEVELUP_NOW");
                tutorialPointer.SetPosition(objectDetailsWindow.upgradeCostLabel.transform.position);
            }
            else
            {
                tutorialPointer.Hide();
            }
            tutorialPointer.tutorialName = "objectUpgraded";
            tutorialPointer.tutorialStep = 2;
        }
    }

    /// <summary>
    /// Gated on the "artefacts" feature rather than "tabs"; the first step points at the artefacts
    /// tab button, the second at the upgrade cost of the first entry in the artefact list.
    /// </summary>
    void CheckArtefactTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("artefacts"))
        {
            return;
        }
        if (currentViewType != InventoryView.Artefact || !_visible)
        {
            if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
            {
                tutorialPointer.Hide();
                return;
            }
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_ARTEFACTS");
            tutorialPointer.SetPosition(artefactsButton.transform.position);
            tutorialPointer.tutorialName = "artefacts";
        }
        else if (!objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            // Uses entries[0], the first entry in list order, and casts it to
            // InventoryEntryArtefact, so the artefact list must contain at least one entry of that
            // type.
            MonoBehaviour[] entries = artefactsScrollView.GetInventoryEntries();
            InventoryEntryArtefact entry = (InventoryEntryArtefact)entries[0];

            tutorialPointer.ShowTemporaryWithMessage("TUT_LEVELUP_ARTEFACTS");
            tutorialPointer.SetPosition(entry.upgradeEnergyCost.transform.position);
            tutorialPointer.tutorialName = "artefacts";
            tutorialPointer.tutorialStep = 1;
        }
    }

    /// <summary>
    /// Step 0 points at the skills tab's collect point; once the skills tab is open, step 1 points
    /// at the attack button label on the skills screen.
    /// </summary>
    void CheckSkillPointsTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Skill || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_SKILLPOINTS");
            tutorialPointer.SetPosition(skillsCollectPoint.position);
            tutorialPointer.tutorialName = "skills";
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_ADD_SKILLPOINT");
            tutorialPointer.SetPosition(skillsScreen.attackButtonLabel.transform.position);
            tutorialPointer.tutorialName = "skills";
            tutorialPointer.tutorialStep = 1;
        }
    }

    /// <summary>
    /// Three steps: go to the weapon tab, open the gem window, then an animated pointer dragging a
    /// gem onto the current weapon.
    /// </summary>
    void CheckGemsTutorial()
    {
        if(!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Weapon || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_GEMS");
            tutorialPointer.SetPosition(weaponCollectPoint.position);
            tutorialPointer.tutorialName = "gems";
            frameCount = 0;
        }
        else if(!gemsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_OPEN_GEM_SCREEN");
            tutorialPointer.SetPosition(gemsButton.transform.position);
            tutorialPointer.tutorialName = "gems";
            tutorialPointer.tutorialStep = 1;
            // frameCount is set when the gem window prompt appears; once the window opens, the
            // else branch skips 10 frames (frameCount 10 down to 1) while Update is still easing
            // the list height and gem window position.
            frameCount = 10;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            // Post-decrement: the check returns while the value before decrementing is above zero,
            // so with 10 the eleventh call proceeds. If RunTutorialGemAnimation finds no gems it
            // shows nothing, and it is retried on every later frame.
            if (frameCount-- > 0)
            {
                return;
            }
            RunTutorialGemAnimation();
        }
    }

    /// <summary>
    /// Shows the special gem drag hint: the pointer starts at the first special gem in the gem
    /// window and moves toward the first gem slot of the current object's entry.
    /// </summary>
    void RunTutorialSpecialGemAnimation()
    {
        Gem gem = InventoryManager.Instance.GetFirstSpecialGem();
        if(gem == null)
        {
            return;
        }

        // The tab is cast to ItemType by number, so this requires the current tab to be weapons,
        // armor or robots; the special gems tutorial only gets here on the armor tab.
        UpgradableObject targetObject = InventoryManager.Instance.GetCurrentObjectOfType((ItemType)currentViewType);
        InventoryEntryEquipment entry = GetInventoryEntryForObject(targetObject);
        Vector3 start = entry.getFirstGemPosition();

        Vector3 end = gemsWindow.GetGemPosition(gem);

        tutorialPointer.ShowWithMessage("TUT_BLUE_GEMS", true);
        tutorialPointer.tutorialName = "specialGem";
        tutorialPointer.SetPosition(end);
        tutorialPointer.tutorialStep = 2;

        // The pointer moves from the gem to the slot over 2 seconds with an ease-in-out curve,
        // repeating 20 times.
        LeanTween.move(tutorialPointer.gameObject, start, 2f).setEase(LeanTweenType.easeInOutQuad).setLoopCount(20);
    }

    /// <summary>
    /// Same motion as the special gem hint, starting from the first entry of GetCurrentGems; with
    /// an empty list nothing is shown.
    /// </summary>
    void RunTutorialGemAnimation() {
        List<Gem> gems = InventoryManager.Instance.GetCurrentGems ();
        if(gems.Count == 0)
        {
            return;
        }
        Gem gem = gems [0];

        UpgradableObject targetObject = InventoryManager.Instance.GetCurrentObjectOfType((ItemType)currentViewType);
        InventoryEntryEquipment entry = GetInventoryEntryForObject(targetObject);
        Vector3 start = entry.getFirstGemPosition();
        
        Vector3 end = gemsWindow.GetGemPosition(gem);
        
        tutorialPointer.ShowWithMessage("TUT_DRAG_GEM", true);
        tutorialPointer.tutorialName = "gem";
        tutorialPointer.SetPosition(end);
        tutorialPointer.tutorialStep = 2;
        
        LeanTween.move(tutorialPointer.gameObject, start, 2f).setEase(LeanTweenType.easeInOutQuad).setLoopCount(20);
    }

    /// <summary>
    /// Same three-step flow as CheckGemsTutorial but on the armor tab, ending with the special gem
    /// animation.
    /// </summary>
    void CheckSpecialGemsTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Armor || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_NEW_GEM_TYPE");
            tutorialPointer.SetPosition(armorCollectPoint.position);
            tutorialPointer.tutorialName = "specialGems";
            frameCount = 0;
        }
        else if (!gemsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_OPEN_GEM_SCREEN");
            tutorialPointer.SetPosition(gemsButton.transform.position);
            tutorialPointer.tutorialName = "specialGems";
            tutorialPointer.tutorialStep = 1;
            frameCount = 10;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            if (frameCount-- > 0)
            {
                return;
            }
            RunTutorialSpecialGemAnimation();
        }
    }

    /// <summary>
    /// Four steps: go to any equipment tab, open the gem window, drag gems into the fuse slots,
    /// then tap the fuse cost.
    /// </summary>
    void CheckFuseTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        // && binds tighter than ||, so this branch runs when the tab is not weapons, armor or
        // robots, or when the screen is hidden.
        if (currentViewType != InventoryView.Weapon && currentViewType != InventoryView.Armor && currentViewType != InventoryView.Robot || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_FUSE_GEMS");
            tutorialPointer.SetPosition(armorCollectPoint.position);
            tutorialPointer.tutorialName = "fuse";
            frameCount = 0;
        }
        else if (!gemsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_OPEN_GEM_SCREEN");
            tutorialPointer.SetPosition(gemsButton.transform.position);
            tutorialPointer.tutorialName = "fuse";
            tutorialPointer.tutorialStep = 1;
            frameCount = 5;
        }
        else if(InventoryManager.Instance.GemToFuse() == null)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            // Waits 5 frames after the gem window opens before pointing at the fuse center,
            // counted the same way as in the gem tutorial.
            if (frameCount-- > 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_DRAG_3_GEMS");
            tutorialPointer.SetPosition(gemsWindow.fuseCenterPosition.transform.position);
            tutorialPointer.tutorialName = "fuse";
            tutorialPointer.tutorialStep = 2;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 3)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_TAP_FUSE");
            tutorialPointer.SetPosition(gemsWindow.fuseCostLabel.transform.position);
            tutorialPointer.tutorialName = "fuse";
            tutorialPointer.tutorialStep = 3;
        }
    }

    /// <summary>
    /// Step 0 points at the store button from any other tab; inside the store, step 1 points at the
    /// gold chest price.
    /// </summary>
    void CheckSpendCreditsTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Store || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            // The first showing persists through ShowWithMessage; after spendCreditsTutorialShown
            // is set, repeats use the temporary variant.
            if (spendCreditsTutorialShown)
            {
                tutorialPointer.ShowTemporaryWithMessage("TUT_ENOUGH_CREDITS");
            }
            else
            {
                tutorialPointer.ShowWithMessage("TUT_ENOUGH_CREDITS");
            }
            spendCreditsTutorialShown = true;
            tutorialPointer.SetPosition(storeButton.transform.position);
            tutorialPointer.tutorialName = "spendCredits";
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowTemporaryWithMessage("TUT_GOLD_POT");
            tutorialPointer.SetPosition(storeScreen.goldChestPrice.transform.position);
            tutorialPointer.tutorialName = "spendCredits";
            tutorialPointer.tutorialStep = 1;
        }
    }

    /// <summary>
    /// Four steps: weapon tab, the first weapon's upgrade cost, the blessing button in the object
    /// details window, then the common roll price on the blessings screen.
    /// </summary>
    void CheckBlessingsTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        
        // Any chest-opening screen in front hides the pointer, so it never points through an
        // overlay.
        if (GameplayScene.Instance.openLegendaryChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openMysteryChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openBountyChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openArenaGoldChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openFreeChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openArenaSilverChestScreen.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        
        if (currentViewType != InventoryView.Weapon || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("BLESSINGS_TUTORIAL_1");
            tutorialPointer.SetPosition(weaponsButton.transform.position);
            tutorialPointer.tutorialName = "blessings";
        }
        else if(!objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            MonoBehaviour[] entries = weaponScrollView.GetInventoryEntries();
            InventoryEntryEquipment entry = (InventoryEntryEquipment)entries[0];

            tutorialPointer.ShowWithMessage("BLESSINGS_TUTORIAL_2");
            
            tutorialPointer.SetPosition(entry.upgradeCostLabel.transform.position);
            tutorialPointer.tutorialName = "blessings";
            tutorialPointer.tutorialStep = 1;
        }
        else if(objectDetailsWindow.blessingPanel.blessingsScreen == null || !objectDetailsWindow.blessingPanel.blessingsScreen.gameObject.activeInHierarchy)
        {
            if(objectDetailsWindow.animInProgress)
            {
                return;
            }
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("BLESSINGS_TUTORIAL_3");
            tutorialPointer.SetPosition(objectDetailsWindow.blessingPanel.buttonLabel.transform.position);
            tutorialPointer.tutorialName = "blessings";
            tutorialPointer.tutorialStep = 2;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 3)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("BLESSINGS_TUTORIAL_4");
            tutorialPointer.SetPosition(objectDetailsWindow.blessingPanel.blessingsScreen.common.rollPrice.transform.position);
            tutorialPointer.tutorialName = "blessings";
            tutorialPointer.tutorialStep = 3;
        }
    }
    
    /// <summary>
    /// Same flow as the blessings tutorial with one more step: after the blessings screen opens,
    /// point at the offering until a tier is picked, then at the epic roll price.
    /// </summary>
    void CheckEpicItemsTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        
        if (GameplayScene.Instance.openLegendaryChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openMysteryChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openBountyChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openArenaGoldChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openFreeChestScreen.gameObject.activeInHierarchy
            || GameplayScene.Instance.openArenaSilverChestScreen.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        
        if (currentViewType != InventoryView.Weapon || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("EPIC_ITEMS_TUTORIAL_1");
            tutorialPointer.SetPosition(weaponsButton.transform.position);
            tutorialPointer.tutorialName = "epicItems";
        }
        else if(!objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            MonoBehaviour[] entries = weaponScrollView.GetInventoryEntries();
            InventoryEntryEquipment entry = (InventoryEntryEquipment)entries[0];

            tutorialPointer.ShowWithMessage("EPIC_ITEMS_TUTORIAL_2");
            
            tutorialPointer.SetPosition(entry.upgradeCostLabel.transform.position);
            tutorialPointer.tutorialName = "epicItems";
            tutorialPointer.tutorialStep = 1;
        }
        else if(objectDetailsWindow.blessingPanel.blessingsScreen == null || !objectDetailsWindow.blessingPanel.blessingsScreen.gameObject.activeInHierarchy)
        {
            if(objectDetailsWindow.animInProgress)
            {
                return;
            }
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("EPIC_ITEMS_TUTORIAL_3");
            tutorialPointer.SetPosition(objectDetailsWindow.blessingPanel.buttonLabel.transform.position);
            tutorialPointer.tutorialName = "epicItems";
            tutorialPointer.tutorialStep = 2;
        }
        else if(objectDetailsWindow.blessingPanel.blessingsScreen.epic.selectedOfferingTier == -1)
        {
            if(objectDetailsWindow.blessingPanel.blessingsScreen.catalystSelectorScreen != null && objectDetailsWindow.blessingPanel.blessingsScreen.catalystSelectorScreen.gameObject.activeInHierarchy)
            {
                tutorialPointer.Hide();
                return;
            }
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 3)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("EPIC_ITEMS_TUTORIAL_4");
            tutorialPointer.SetPosition(objectDetailsWindow.blessingPanel.blessingsScreen.epic.offering.transform.position);
            tutorialPointer.tutorialName = "epicItems";
            tutorialPointer.tutorialStep = 3;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 4)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("EPIC_ITEMS_TUTORIAL_5");
            tutorialPointer.SetPosition(objectDetailsWindow.blessingPanel.blessingsScreen.epic.rollPrice.transform.position);
            tutorialPointer.tutorialName = "epicItems";
            tutorialPointer.tutorialStep = 4;
        }
    }

    /// <summary>
    /// Points at the store button from any other tab; there is no branch for the store tab itself,
    /// so once there the pointer is left as it was.
    /// </summary>
    void CheckNewBundlePrompt()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Store || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("NEW_BUNDLE_MESSAGE");
            tutorialPointer.SetPosition(storeButton.transform.position);
            tutorialPointer.tutorialName = "newBundle";
        }
    }

    void CheckQuickFuseTutorial()
    {
        if (!GameManager.Instance.IsFeatureUnlocked("tabs"))
        {
            return;
        }
        if (objectDetailsWindow.gameObject.activeInHierarchy || artefactDetailsWindow.gameObject.activeInHierarchy)
        {
            tutorialPointer.Hide();
            return;
        }
        if (currentViewType != InventoryView.Weapon && currentViewType != InventoryView.Armor && currentViewType != InventoryView.Robot || !_visible)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_QUICK_FUSE");
            tutorialPointer.SetPosition(armorCollectPoint.position);
            tutorialPointer.tutorialName = "quickFuse";
            frameCount = 0;
        }
        else if (!gemsWindow.gameObject.activeInHierarchy)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 1)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_OPEN_GEM_SCREEN");
            tutorialPointer.SetPosition(gemsButton.transform.position);
            tutorialPointer.tutorialName = "quickFuse";
            tutorialPointer.tutorialStep = 1;
            frameCount = 5;
        }
        else if(gemTooltip.IsShownForGem(InventoryManager.Instance.GetInventoryItem("0:1") as Gem) == false)
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 2)
            {
                return;
            }
            if (frameCount-- > 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_QUICK_FUSE");
            tutorialPointer.SetPosition(gemsWindow.GetGemCell(GemType.Power, 0).transform.position);
            tutorialPointer.tutorialName = "quickFuse";
            tutorialPointer.tutorialStep = 2;
            frameCount = 5;
        }
        else
        {
            if (tutorialPointer.Visible && tutorialPointer.tutorialStep == 3)
            {
                return;
            }
            if (frameCount-- > 0)
            {
                return;
            }
            tutorialPointer.ShowWithMessage("TUT_QUICK_FUSE");
            tutorialPointer.SetPosition(gemTooltip.quickFuseButton.transform.position);
            tutorialPointer.tutorialName = "quickFuse";
            tutorialPointer.tutorialStep = 3;
        }
    }
    
    /// <summary>
    /// Refreshes all tab badges. For each of tabs 0 to 3 the count is possible upgrades plus new
    /// objects; for example 2 upgradable items and 1 new item show "3", and the "new" marker
    /// appears because newObjects is nonzero.
    /// </summary>
    void UpdateTabNotifications()
    {
        for(int typeIndex = 0; typeIndex < 4; typeIndex++)
        {
            int objectsPossibleForUpgrade = InventoryManager.Instance.GetNumberOfPossibleUpgradesOfType((ItemType)typeIndex) + newObjects[typeIndex];
            if (objectsPossibleForUpgrade > 0)
            {
				notificationParent[typeIndex].SetActive(true);
                notificationNumber[typeIndex].text = objectsPossibleForUpgrade.ToString();

                // The "new" marker needs a fresh upgrade flag or a newly gained object; a count
                // made only of upgrades that were already known shows without it.
                if(newUpgrades[typeIndex] > 0 || newObjects[typeIndex] > 0)
                {
                    notificationNew[typeIndex].SetActive(true);
                }
                else
                {
                    notificationNew[typeIndex].SetActive(false);
                }
			}
			else
			{
				notificationParent [typeIndex].SetActive (false);
			}
        }

        if (InventoryManager.Instance.skillPoints > 0) {
            skillsNotificationParent.SetActive(true);
            skillsNotificationNumber.text = InventoryManager.Instance.skillPoints.ToString();
		} else {
			skillsNotificationParent.SetActive(false);
		}

        // The store badge adds one each for the free chest and free credits, plus every chest
        // count, each cast to int.
        int availableChests = 0;
        
        if (BonusManager.Instance.freeChestAvailable) {
            availableChests++;
        }
        
        if (StoreManager.Instance.FreeCreditsAvailable)
        {
            availableChests++;
        }
        
        availableChests += (int)InventoryManager.Instance.bountyChestNumber;
        availableChests += (int)InventoryManager.Instance.arenaGoldChestNumber;
        availableChests += (int)InventoryManager.Instance.arenaSilverChestNumber;
        availableChests += (int)InventoryManager.Instance.arenaBronzeChestNumber;
        availableChests += (int)InventoryManager.Instance.mysteryChestNumber;
        availableChests += (int)InventoryManager.Instance.legendaryChestNumber;

        if (availableChests > 0) {
            shopNotificationParent.SetActive(true);
            shopNotificationNumber.text = availableChests.ToString();
		} else {
			shopNotificationParent.SetActive(false);
		}
	}
	
	/// <summary>
	/// Several events share handlers: upgrades, equips and artefact upgrades all reorder the lists
	/// and refresh the badges, while skill point and shop changes only refresh the badges.
	/// </summary>
	void InitNotifications() {
		NotificationCenter.AddObserver(ObjectChangedHandler, "objectUpgraded");
		NotificationCenter.AddObserver(ObjectUnlockedHandler, "objectUnlocked");
		NotificationCenter.AddObserver(ObjectChangedHandler, "objectEquipped");
		NotificationCenter.AddObserver(ObjectChangedHandler, "artefactUpgraded");
        NotificationCenter.AddObserver(NewUpgradesAvailableHandler, "newUpgradesAvailable");
		NotificationCenter.AddObserver(TabNotificationsChanged, "skillPointsChanged");
		NotificationCenter.AddObserver(DuplicateCollectedHandler, "duplicateCollected");
		NotificationCenter.AddObserver(TabNotificationsChanged, "shopItemsChanged");
		NotificationCenter.AddObserver(GemFused, "gemFused");
    }

	/// <summary>
	/// Only raises flags; Update does the work in its next frame.
	/// </summary>
	void ObjectChangedHandler(Notification note) {
        rearrangeItemsPending = true;
		updateTabNotificationsPending = true;
	}

    /// <summary>
    /// Counts a new object for its tab; types past Artefact have no tab badge and are ignored.
    /// </summary>
    void CheckNewObjectNotification( InventoryObject obj )
    {
        if(obj.type <= ItemType.Artefact)
        {
            newObjects[(int)obj.type]++;
        }
    }

    /// <summary>
    /// A duplicate counts as a new object for its tab but does not queue a list rearrangement,
    /// unlike an unlock.
    /// </summary>
    void DuplicateCollectedHandler( Notification note )
	{
        if(note.sender != null)
        {
            CheckNewObjectNotification((InventoryObject)note.sender);
        }
        updateTabNotificationsPending = true;
    }

    /// <summary>
    /// A null sender still queues the rearrangement and badge refresh, but adds nothing to the
    /// new-object count.
    /// </summary>
    void ObjectUnlockedHandler (Notification note) {
        if (note.sender != null)
        {
            CheckNewObjectNotification((InventoryObject)note.sender);
        }
        rearrangeItemsPending = true;
		updateTabNotificationsPending = true;
	}

	void TabNotificationsChanged (Notification note) {
		updateTabNotificationsPending = true;
	}

	/// <summary>
	/// note.data is read as a Hashtable of ItemType keys and int values; a nonzero value sets that
	/// tab's flag to 1 and zero clears it, while the tab currently open and visible is left
	/// unchanged.
	/// </summary>
	void NewUpgradesAvailableHandler (Notification note) {
		if (note.data != null)
        {
            Hashtable upgradesAvailable = note.data;
            if(upgradesAvailable.Count > 0)
            {
                foreach (DictionaryEntry entry in upgradesAvailable)
                {
                    ItemType type = (ItemType) entry.Key;
                    if (_visible && (int)type == (int)currentViewType)
                    {
                        //ignore new upgrades for open tabs
                        continue;
                    }
                    int val = (int) entry.Value;
                    if (val != 0) {
                        newUpgrades[(int)type] = 1;
                    } else {
                        newUpgrades[(int)type] = 0;
                    }
                }
            }
            // Set whenever data is present, even for an empty table, so the badges are always
            // refreshed after the event.
            updateTabNotificationsPending = true;
		}
	}

    /// <summary>
    /// Switches the visible tab content. Leaving the store sends a store-closed analytics event and
    /// leaving stats sends stats analytics; because of the else-if only one is sent per call.
    /// </summary>
    void SetCurrentView(InventoryView viewType)
    {
        if(storeScreen.gameObject.activeInHierarchy && viewType != InventoryView.Store)
        {
            AnalyticsManager.Instance.SendStoreScreenEvent(false, "");
        }
        else if(statsScreen.gameObject.activeInHierarchy && viewType != InventoryView.Stats)
        {
            statsScreen.SendAnalytics();
        }
        
        currentViewType = viewType;

        // Sorting is offered only on the weapon, armor and robot tabs, which the enum order places
        // next to each other.
        sortingButton.gameObject.SetActive(viewType >= InventoryView.Weapon && viewType <= InventoryView.Robot);

        // Exactly one content object is left active, the one matching viewType; the gem window is
        // not touched here, so callers that need it closed do so themselves.
        weaponScrollView.gameObject.SetActive(viewType == InventoryView.Weapon);
        armorScrollView.gameObject.SetActive(viewType == InventoryView.Armor);
        robotScrollView.gameObject.SetActive(viewType == InventoryView.Robot);
        artefactsScrollView.gameObject.SetActive(viewType == InventoryView.Artefact);
        statsScreen.gameObject.SetActive(viewType == InventoryView.Stats);
        skillsScreen.gameObject.SetActive(viewType == InventoryView.Skill);
        storeScreen.gameObject.SetActive(viewType == InventoryView.Store);

        // Pending duplicates for the opened equipment tab are turned into upgrades first, and only
        // then are the tab's new flags cleared.
        CheckForDuplicatesForObjectType(currentViewType);
        if(currentViewType <= InventoryView.Artefact)
        {
            newUpgrades[(int)currentViewType] = 0;
            newObjects[(int)currentViewType] = 0;
            updateTabNotificationsPending = true;
        }

        // Only the three sortable tabs have a sorter; the button label and sprite come from that
        // tab's sorter.
        switch (currentViewType)
        {
            case InventoryView.Weapon:
                sortingButtonLabel.text = weaponScrollView.sorter.GetSorterLabel();
                sortingButtonSprite.sprite = weaponScrollView.sorter.GetSprite();
                break;
            case InventoryView.Armor:
                sortingButtonLabel.text = armorScrollView.sorter.GetSorterLabel();
                sortingButtonSprite.sprite = armorScrollView.sorter.GetSprite();
                break;
            case InventoryView.Robot:
                sortingButtonLabel.text = robotScrollView.sorter.GetSorterLabel();
                sortingButtonSprite.sprite = robotScrollView.sorter.GetSprite();
                break;
            default:
                break;
        }
		
		gemTooltip.Hide();
        UpdateButtonsVisibility();
    }

	/// <summary>
	/// Recomputes header buttons from currentViewType alone, so it must run after currentViewType
	/// changes; SetCurrentView calls it last.
	/// </summary>
	public void UpdateButtonsVisibility() {
        GameplayScene.Instance.SetCoinsVisible((currentViewType >= InventoryView.Weapon && currentViewType <= InventoryView.Robot) || currentViewType == InventoryView.Store, true);
        
        arenaCoinsRoot.SetActive(currentViewType == InventoryView.Artefact && GameManager.Instance.IsFeatureUnlocked("tournament"));
        // The gems button needs both an equipment tab and at least one gem owned.
        gemsButton.gameObject.SetActive(currentViewType >= InventoryView.Weapon && currentViewType <= InventoryView.Robot && InventoryManager.Instance.HasGems());
		headerBackground.SetActive (true);
        avatarButton.gameObject.SetActive(currentViewType == InventoryView.Stats);
        statsButton.gameObject.SetActive(currentViewType >= InventoryView.Weapon && currentViewType <= InventoryView.Robot);
	}


    /// <summary>
    /// Tapping the weapon tab while it is already open closes the inventory, unless the screen was
    /// opened from the menu.
    /// </summary>
    public void OnShowWeapons() {
		SoundManager.Instance.PlayInterfaceTapSound();
        if (!fromMenu && _visible && weaponScrollView.gameObject.activeInHierarchy) {
            OnBackButton();
            return;
        }
        
		SetCurrentView(InventoryView.Weapon);
        
		// keepDrag is true only while ShowTabIndex runs, which OnDrag calls when a gem hovers a
		// tab, so the gem in hand survives that tab switch; a real tap cancels the drag.
		if (!keepDrag) {
			CancelGemDrag ();
		}
        
		// If the inventory is not showing, GameplayScene is asked to show it after the tab has
		// been chosen.
		if (!_visible) {
			GameplayScene.Instance.ShowInventory(false);
		}
    }
	
    public void OnShowArmor()
    {
		SoundManager.Instance.PlayInterfaceTapSound();
		if (!fromMenu && _visible && armorScrollView.gameObject.activeInHierarchy) {
			OnBackButton();
			return;
		}
        
        SetCurrentView(InventoryView.Armor);
        
        if (!keepDrag)
        {
            CancelGemDrag ();
        }
        
        if (!_visible)
        {
            GameplayScene.Instance.ShowInventory(false);
        }
    }

    public void OnShowRobot()
    {
		SoundManager.Instance.PlayInterfaceTapSound();
		if (!fromMenu && _visible && robotScrollView.gameObject.activeInHierarchy) {
			OnBackButton();
			return;
		}
        
        SetCurrentView(InventoryView.Robot);
        
        if (!keepDrag)
        {
            CancelGemDrag();
        }
        
        if (!_visible)
        {
            GameplayScene.Instance.ShowInventory(false);
        }
    }

    public void OnShowArtefacts()
    {
		SoundManager.Instance.PlayInterfaceTapSound();
		if (!fromMenu && _visible && artefactsScrollView.gameObject.activeInHierarchy) {
			OnBackButton();
			return;
		}
        // The gem window has no role on the artefact tab and is closed before switching.
        gemsWindow.gameObject.SetActive(false);
		SetCurrentView(InventoryView.Artefact);
		// The unlock message is hidden once the tournament feature is unlocked or any artefact is
		// unlocked; otherwise it is shown.
		bool hideUnlockMessage = GameManager.Instance.IsFeatureUnlocked("tournament");
		if (!hideUnlockMessage)
		{
            hideUnlockMessage = InventoryManager.Instance.AreUnlockedObjectsOfType(ItemType.Artefact);
		}
        artefactUnlockMessage.gameObject.SetActive(!hideUnlockMessage);

        if (!keepDrag)
        {
            CancelGemDrag();
        }

        if (!_visible)
        {
            GameplayScene.Instance.ShowInventory(false);
        }
    }

    public void OnShowSkills()
    {
		SoundManager.Instance.PlayInterfaceTapSound();
		if (!fromMenu && _visible && skillsScreen.gameObject.activeInHierarchy) {
			OnBackButton();
			return;
		}
        // Same toggle, drag and show flow as the other tabs, with the gem window closed first.
        gemsWindow.gameObject.SetActive(false);
        SetCurrentView(InventoryView.Skill);
        
        if (!keepDrag )
        {
            CancelGemDrag();
        }
        
        if (!_visible)
        {
            GameplayScene.Instance.ShowInventory(false);
        }
    }

    /// <summary>
    /// A plain store tap passes no scroll target, so a second tap on an open store closes the
    /// inventory.
    /// </summary>
    public void OnShowChestScreen()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        ShowChestScreen(false, false, "mainStore");
    }
	
	/// <summary>
	/// Cycles the sorting only of the tab currently shown and copies the new sorter label and
	/// sprite onto the button; other tabs do nothing.
	/// </summary>
	public void OnCycleSortingMode() {
        if (currentViewType == InventoryView.Weapon) {
            weaponScrollView.CycleSorting();
            sortingButtonLabel.text = weaponScrollView.sorter.GetSorterLabel();
            sortingButtonSprite.sprite = weaponScrollView.sorter.GetSprite();
		}
		if (currentViewType == InventoryView.Armor) {
			armorScrollView.CycleSorting();
            sortingButtonLabel.text = armorScrollView.sorter.GetSorterLabel();
            sortingButtonSprite.sprite = armorScrollView.sorter.GetSprite();
		}
		if (currentViewType == InventoryView.Robot) {
			robotScrollView.CycleSorting();
            sortingButtonLabel.text = robotScrollView.sorter.GetSorterLabel();
            sortingButtonSprite.sprite = robotScrollView.sorter.GetSprite();
		}
	}


    /// <summary>
    /// OnProfileChanged is the only place here that sets enabled back to true, so the screen stays
    /// disabled until the picker reports back through it.
    /// </summary>
    public void OnChooseAvatar()
    {
		// make sure we ignore all these callbacks
		enabled = false;
		
        string name = GameManager.Instance.nickname;
        string armorId = GameManager.Instance.avatarId;
        
        ProfileImagePicker.Spawn( name, armorId, OnProfileChanged );
    }

    /// <summary>
    /// Applies and uploads a new nickname or avatar only when one of them actually differs; a
    /// picker closed without changes only re-enables the screen.
    /// </summary>
    public void OnProfileChanged( string newName, string newArmorId, Sprite newImage )
    {
		enabled = true;
		
        if (newArmorId != GameManager.Instance.avatarId || newName != GameManager.Instance.nickname)
        {
            GameManager.Instance.nickname = newName;
            GameManager.Instance.avatarId = newArmorId;
			avatarButton.transform.Find("Image").GetComponent<Image>().sprite = newImage;
			LoginManager.Instance.RequestUpdateProfile();
        }
	}

    /// <summary>
    /// Remembers the current tab first so that the back button on the stats screen can return to
    /// it.
    /// </summary>
    public void OnShowStatsScreen()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        previousViewType = currentViewType;
        SetCurrentView(InventoryView.Stats);
    }
    
    public void ShowChests() {
        ShowChestScreen(true, false, "mainStore");
    }

    public void ShowCredits() {
        ShowChestScreen(false, true, "mainStore");
    }
    
    /// <summary>
    /// Opens the store tab, optionally scrolled to a section, and reports the opening with location
    /// for analytics.
    /// </summary>
    public void ShowChestScreen(bool scrollToChests, bool scrollToCredits, string location, bool scrollToMonthlyCard = false) {
        // The toggle-to-close applies only to a plain open; any call asking to scroll to chests or
        // credits keeps the store open.
        if (!fromMenu && _visible && storeScreen.gameObject.activeInHierarchy && !scrollToChests && !scrollToCredits) {
            OnBackButton();
            return;
        }
        
        gemsWindow.gameObject.SetActive (false);
        SetCurrentView(InventoryView.Store);
        
        if (!keepDrag)
        {
            CancelGemDrag();
        }
        
        string tutorial = TutorialManager.Instance.GetCurrentTutorial();
        if(!String.IsNullOrEmpty(tutorial))
        {
            // During the "legendaryChest" and "offerings" tutorials the store always scrolls to
            // the chests.
            if (tutorial.Equals("legendaryChest") || tutorial.Equals("offerings"))
            {
                scrollToChests = true;
            }
        }

        // Scroll targets are exclusive, with priority monthly card, then credits, then chests.
        if(scrollToMonthlyCard)
        {
            storeScreen.ScrollToMonthlyCard();
        }
        else if (scrollToCredits)
        {
            storeScreen.ScrollToCredits();
        }
        else if (scrollToChests)
        {
            storeScreen.ScrollToChests();
        }
		
        if (!_visible)
        {
            GameplayScene.Instance.ShowInventory(false);
        }
        
        AnalyticsManager.Instance.SendStoreScreenEvent(true, location);
    }

	/// <summary>
	/// Back closes one layer at a time: first the gem window, then the stats screen back to its
	/// previous tab, and only then the whole inventory.
	/// </summary>
	public void OnBackButtonPressed() {
		SoundManager.Instance.PlayInterfaceTapSound();
		if (gemsWindow.gameObject.activeInHierarchy) {
            gemsWindow.gameObject.SetActive(false);
			statsButton.gameObject.SetActive (true);
		} else if (statsScreen.gameObject.activeInHierarchy) {
			SetCurrentView(previousViewType);
		} else {
			OnBackButton();
		}
	}

    /// <summary>
    /// Closes the inventory and resets everything opened inside it: header buttons, gem window,
    /// tooltip, any drag, challenge restrictions and challenge mode.
    /// </summary>
    public void OnBackButton()
    {
        if(currentViewType == InventoryView.Store)
        {
            AnalyticsManager.Instance.SendStoreScreenEvent(false, "");
        }

		GameplayScene.Instance.HideInventory();
        gemsButton.gameObject.SetActive(false);
        gemsWindow.gameObject.SetActive(false);
        arenaCoinsRoot.SetActive(false);
		headerBackground.SetActive (false);
        sortingButton.gameObject.SetActive(false);
        avatarButton.gameObject.SetActive(false);
        statsButton.gameObject.SetActive(false);
		gemTooltip.Hide();
		
		// The drag is cancelled before the screen goes away, which returns any held gem to its
		// stack and puts a moved cell back in its list.
		CancelGemDrag();

        weaponScrollView.RemoveItemListRestriction();
        armorScrollView.RemoveItemListRestriction();
        robotScrollView.RemoveItemListRestriction();

        challengeRules.gameObject.SetActive(false);

        // Restores the screen that was active before, as stored by ShowForChallenge; it stays
        // referenced after closing.
        if (screenToRestore)
        {
            screenToRestore.SetActive(true);
        }

        ChallengeManager.Instance.challengeModeOn = false;
    }

	/// <summary>
	/// Maps 0 to 5 onto weapons, armor, robots, artefacts, skills and store; other values do
	/// nothing. keepDrag is held true for the call so the tab handlers keep the current gem drag
	/// alive.
	/// </summary>
	public void ShowTabIndex(int tabIndex)
	{
		keepDrag = true;
        switch (tabIndex)
        {
		case 0:
            OnShowWeapons();
            break;
        case 1:
            OnShowArmor();
            break;
        case 2:
            OnShowRobot();
            break;
        case 3:
            OnShowArtefacts();
            break;
        case 4:
            OnShowSkills();
            break;
        case 5:
            OnShowChestScreen();
            break;
        default:
            break;
        }

		keepDrag = false;
    }

	/// <summary>
	/// Read by the tab handlers to decide whether to cancel a gem drag; ShowTabIndex is the only
	/// place that sets it.
	/// </summary>
	bool keepDrag = false;

    /// <summary>
    /// Builds the weapon list and applies the sort mode stored in InventoryManager, then shows the
    /// saved avatar picture on the avatar button.
    /// </summary>
    public void InitWeaponsAndAvatar()
    {
        InitScrollView(weaponScrollView, InventoryManager.Instance.weapons);
        weaponScrollView.sorter.sortMode = InventoryManager.Instance.weaponSort;

        Image avatarImage = avatarButton.transform.Find("Image").GetComponent<Image>();
        ProfileAvatar avatar = GraphicsManager.Instance.avatars.GetAvatar(GameManager.Instance.avatarId, true);
        avatarImage.sprite = avatar.picture;
    }

    public void InitArmors()
    {
        InitScrollView(armorScrollView, InventoryManager.Instance.armors);
        armorScrollView.sorter.sortMode = InventoryManager.Instance.armorSort;
    }

    public void InitRobots()
    {
        InitScrollView(robotScrollView, InventoryManager.Instance.robots);
        robotScrollView.sorter.sortMode = InventoryManager.Instance.robotSort;
    }

    public void InitArtefacts()
    {
        InitArtefactScrollView();
    }

    /// <summary>
    /// Creates the same three children as Initialize: the skill unlock window and tooltip hidden,
    /// the pointer hidden.
    /// </summary>
    public void InitWindows()
    {
        SkillUnlockWindow unlockWindowPrefab = Resources.Load<SkillUnlockWindow>("Hud/SkillUnlock");
        skillUnlockWindow = Instantiate( unlockWindowPrefab );
        skillUnlockWindow.transform.SetParent( transform, false );
        skillUnlockWindow.gameObject.SetActive( false );

        GemTooltip tooltipPrefab = Resources.Load<GemTooltip>("Hud/GemTooltip");
        gemTooltip = Instantiate(tooltipPrefab, transform, false);
        gemTooltip.gameObject.SetActive(false);

        Pointer pointerPrefab = Resources.Load<Pointer>("Hud/Pointer");
        tutorialPointer = Instantiate(pointerPrefab);
        tutorialPointer.transform.SetParent(transform, false);
        tutorialPointer.Hide();
    }

    private void InitScrollViews()
    {
        InitScrollView(weaponScrollView, InventoryManager.Instance.weapons);
        InitScrollView(armorScrollView, InventoryManager.Instance.armors);
        InitScrollView(robotScrollView, InventoryManager.Instance.robots);

        InitArtefactScrollView();
    }
	
	/// <summary>
	/// The list is activated while it is filled, then positioned and reset, and deactivated again
	/// at the end. Each item is cast to UpgradableObject in the loop, so the list must hold only
	/// that type.
	/// </summary>
	void InitScrollView(InventoryScrollView scrollView, List<InventoryObject> items)
	{
		scrollView.gameObject.SetActive(true);
		
        InventoryEntryEquipment entryRes = Resources.Load<InventoryEntryEquipment>("Hud/InventoryEntryEquipment");
        List<InventoryEntryEquipment> entries = new List<InventoryEntryEquipment>(items.Count);
		foreach (UpgradableObject obj in items)
		{
			InventoryEntryEquipment entry = Instantiate<InventoryEntryEquipment>( entryRes );
			entry.SetGameObject(obj);
			// isUnlockedItem records the lock state the entry was built with;
			// CheckScrollViewContent compares it against the object each frame to spot unlocks and
			// relocks.
			entry.isUnlockedItem = obj.IsUnlocked;
			entries.Add(entry);
		}
        scrollView.InitWithEntries(entries.ToArray());
        scrollView.CheckItemPositioningForItems();
        
        // Pending duplicates are turned into upgrades during setup, so entries built here may show
        // a level below the result.
        CheckForDuplicatesInItems(items);
        
        scrollView.ResetPosition();
		scrollView.gameObject.SetActive(false);
    }

	void InitArtefactScrollView()
	{
		artefactsScrollView.gameObject.SetActive(true);
		
		// The unlock message reference is looked up by child name under the artefact list,
		// replacing whatever was assigned in the inspector.
		artefactUnlockMessage = artefactsScrollView.transform.Find("ArtefactUnlockMessage").GetComponent<Text>();
        InventoryEntryArtefact entryRes = Resources.Load<InventoryEntryArtefact>("Hud/InventoryEntryArtefact");
        List<InventoryEntryArtefact> entries = new List<InventoryEntryArtefact>(InventoryManager.Instance.artefacts.Count);
		foreach (Artefact artefact in InventoryManager.Instance.artefacts)
		{
			InventoryEntryArtefact entry = Instantiate<InventoryEntryArtefact>(entryRes);
			entry.SetArtefact(artefact);
			entry.isUnlockedItem = artefact.IsUnlocked;
			entries.Add(entry);
		}
		artefactsScrollView.InitWithEntries(entries.ToArray());
        artefactsScrollView.CheckItemPositioningForItems();
		artefactsScrollView.ResetPosition();
		
		artefactsScrollView.gameObject.SetActive(false);
	}
    
    /// <summary>
    /// Only the three equipment lists are synced each frame; the artefact list is not.
    /// </summary>
    private void CheckScrollViews()
    {
        CheckScrollViewContent(weaponScrollView, InventoryManager.Instance.weapons);
        CheckScrollViewContent(armorScrollView, InventoryManager.Instance.armors);
        CheckScrollViewContent(robotScrollView, InventoryManager.Instance.robots);
    }
    
    /// <summary>
    /// Rebuilds the first entry whose lock state no longer matches its object, then returns; with
    /// two changes in one frame the second is handled on the next frame.
    /// </summary>
    void CheckScrollViewContent(InventoryScrollView scrollView, List<InventoryObject> items)
    {
        foreach (UpgradableObject obj in items)
        {
            InventoryEntryEquipment entry = GetInventoryEntryForObject(obj);
            bool unlocked = obj.IsUnlocked && !entry.isUnlockedItem;
            bool locked = !obj.IsUnlocked && entry.isUnlockedItem;

            if(locked || unlocked)
            {
                entry.SetGameObject(obj);
                // unlocked is true only for a newly unlocked object, so a relock stores false and
                // an unlock stores true.
                entry.isUnlockedItem = unlocked;
                return;
            }
        }
    }

    /// <summary>
    /// Linear search of the list matching the object's type by reference; artefacts and objects
    /// with no entry give null.
    /// </summary>
    InventoryEntryEquipment GetInventoryEntryForObject( UpgradableObject obj )
    {
        if( obj.type == ItemType.Weapon ) {
            MonoBehaviour[] entries = weaponScrollView.GetInventoryEntries();
            foreach(InventoryEntryEquipment entry in entries)
            {
                if(entry.targetObject == obj)
                {
                    return entry;
                }
            }
        }
        else if( obj.type == ItemType.Armor ) {
            MonoBehaviour[] entries = armorScrollView.GetInventoryEntries();
            foreach(InventoryEntryEquipment entry in entries)
            {
                if(entry.targetObject == obj)
                {
                    return entry;
                }
            }
        }
        else if( obj.type == ItemType.Robot ) {
            MonoBehaviour[] entries = robotScrollView.GetInventoryEntries();
            foreach(InventoryEntryEquipment entry in entries)
            {
                if(entry.targetObject == obj)
                {
                    return entry;
                }
            }
        }
        return null;
    }
    
    #region gems
    /// <summary>
    /// Opens the gem window and sets the target list height: with fuse unlocked the lists shrink by
    /// 972 instead of 750, so on a 1920 high screen they end at 948; without fuse they keep 1170.
    /// </summary>
    public void OnGemsButton()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        gemsWindow.gameObject.SetActive(true);

        float currentHeight = GameplayScene.Instance.GetScreenResolution().y;

        if (GameManager.Instance.IsFeatureUnlocked("fuse"))
        {
            gemsScrollViewSize = new Vector2(originalScrollViewSize.x, currentHeight - 972);
        }
        else
        {
            gemsScrollViewSize = new Vector2(originalScrollViewSize.x, currentHeight - 750);
        }
    }

    /// <summary>
    /// Starts a drag by taking one gem from its source, a gem slot on an object, a fuse slot, or
    /// the gem stack, and showing the drag visual at the touch point.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData, GemCell sender)
    {
        if (sender.Gem == null)
        {
            return;
        }

        // New drags are ignored while an auto-fill or fused-gem animation is moving the visual.
        if (autoDragInProgress)
        {
            return;
        }

        // Any earlier drag is cancelled first, returning its gem, before this one takes a new gem.
        CancelGemDrag();

        // Nothing is taken from a stack cell with stackSize 0 unless the cell is an equipped slot
        // or a fuse slot; fuse slot numbers start at 1, so 0 or less means "not a fuse slot".
        if (sender.equippedOnObject == null && sender.fuseSlotEquipped <= 0 && sender.Gem.stackSize == 0)
        {
            return;
        }

        if (sender.equippedOnObject != null)
        {
            // The object's gem at this cell's sibling index must be the same item as the cell
            // shows; on a mismatch "gemsChanged" is posted and the drag is refused.
            Gem equippedGem = sender.equippedOnObject.gems[sender.transform.GetSiblingIndex()];
            if (equippedGem == null || (sender.Gem.ItemId.Equals(equippedGem.ItemId) == false))
            {
                NotificationCenter.PostNotification("gemsChanged", null);
                return;
            }

            // Only equipped-slot drags record the sender, because only those cells get moved
            // between tabs in OnDrag.
            dragSender = sender;
            dragSenderParent = dragSender.transform.parent;
            senderTabIndex = (int)currentViewType;
            senderSiblingIndex = sender.transform.GetSiblingIndex();
        }

        draggingGemVisual.SetActive(true);
        draggingGemImage.sprite = GraphicsManager.Instance.GetGemSprite(sender.Gem.gemType, sender.Gem.level);
        
        // The screen point is turned into world space with the main camera cached in Awake.
        Vector2 touchPosition = mainCamera.ScreenToWorldPoint(eventData.position);
        draggingGemVisual.transform.position = touchPosition;
        
        draggingGem = sender.Gem;
        isDraggedFromFuseSlot = false;

        // The gem leaves its source at drag start: unequipped from the object, removed from the
        // fuse slot, or taken off the stack. CheckDragEnd and CancelGemDrag put it back on the
        // stack if it is dropped nowhere.
        if (sender.equippedOnObject != null)
        {
            sender.equippedOnObject.UnequipGemFromSlot(sender.transform.GetSiblingIndex(), true);
        }
        else if (sender.fuseSlotEquipped > 0)
        {
            InventoryManager.Instance.RemoveGemFromFuseSlot(sender.fuseSlotEquipped);
            isDraggedFromFuseSlot = true;
        }
        else
        {
            draggingGem.stackSize--;
        }
    }

    /// <summary>
    /// Moves the visual with the pointer and, on equipment tabs, switches tab when the pointer
    /// comes within 1 world unit of another tab's registered collect point.
    /// </summary>
    public void OnDrag(PointerEventData eventData, GemCell sender)
    {
        if (!draggingGemVisual.activeInHierarchy)
        {
            return;
        }

        Vector2 touchPosition = mainCamera.ScreenToWorldPoint(eventData.position);
        draggingGemVisual.transform.position = touchPosition;

        if (currentViewType == InventoryView.Weapon || currentViewType == InventoryView.Armor || currentViewType == InventoryView.Robot)
        {
            // Only tabs 0 to 2 are checked, and the open tab is skipped, so hovering can switch
            // between weapons, armor and robots only.
            for (int i = 0; i < 3; i++)
            {
                if (i == (int)currentViewType)
                {
                    continue;
                }
                
                Vector2 collectPosition = BonusManager.Instance.GetCollectPoint(BonusType.Object, i);
                float distance = Vector2.Distance(touchPosition, collectPosition);
                
                if (distance < 1)
                {
                    if (dragSender != null)
                    {
                        // When hovering a tab other than the one the gem came from, the sender
                        // cell moves onto this screen with its image hidden, so it stays active
                        // when SetCurrentView deactivates its list.
                        if (senderTabIndex != i && dragSenderParent == dragSender.transform.parent)
                        {
                            dragSender.transform.SetParent(transform, true);
                            dragSender.GetComponent<Image>().enabled = false;
                        }
                        else if (senderTabIndex == i && dragSenderParent != dragSender.transform.parent)
                        {
                            dragSender.transform.SetParent(dragSenderParent, true);
                            dragSender.transform.SetSiblingIndex(senderSiblingIndex);
                            dragSender.GetComponent<Image>().enabled = true;
                        }
                    }
                    
                    ShowTabIndex(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// During an animation the drag end is ignored; otherwise the drop is resolved, and a failed
    /// drop reopens the gem window.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData, GemCell sender)
    {
        if (autoDragInProgress)
        {
            return;
        }

        if (!draggingGemVisual.activeInHierarchy)
        {
            return;
        }

        bool success = CheckDragEnd(eventData.position);
        if (!success && !gemsWindow.gameObject.activeInHierarchy)
        {
            gemsWindow.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resolves a drop. Inside the gem window, a fuse slot above 0 gets the gem, and anywhere else
    /// in the window returns it to the stack. Outside, the first gem slot under the point in the
    /// active equipment list gets it. Returns true when the gem was placed.
    /// </summary>
    private bool CheckDragEnd(Vector2 screenPoint)
    {
        bool success = false;
        bool turnOnAnimation = false;

        if (draggingGemVisual.activeInHierarchy)
        {
            RectTransform rect = gemsWindow.GetComponent<RectTransform>();
            if (gemsWindow.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, mainCamera))
            {
                int fuseGemSlot = gemsWindow.IndexOfFuseGemSlotAtPoint(screenPoint);
                if (fuseGemSlot > 0)
                {
                    // The auto-fill runs only when the gem came from outside the fuse slots;
                    // moving a gem from one fuse slot to another places just that gem.
                    turnOnAnimation = !isDraggedFromFuseSlot;
                    
                    InventoryManager.Instance.AddGemToFuseSlot(draggingGem, fuseGemSlot);

                    if (turnOnAnimation)
                    {
                        fuseSlotsPositionsForAnimation = new Dictionary<int, Vector3>();
                        // Targets are computed for the two slots not dropped on: each fuse cell's
                        // local position raised by twice the drag visual's height, converted with
                        // TransformVector.
                        for (int i = 1; i <= 3; i++)
                        {
                            if (i != fuseGemSlot)
                            {
                                float height = draggingGemVisual.GetComponent<RectTransform>().rect.height;
                                Vector3 posToMove = new Vector3(gemsWindow.fuseCells[i - 1].transform.localPosition.x, gemsWindow.fuseCells[i - 1].transform.localPosition.y + (height * 2), gemsWindow.fuseCells[i - 1].transform.localPosition.z);

                                Vector3 globalPosToMove = draggingGemVisual.transform.TransformVector(posToMove);
                                
                                fuseSlotsPositionsForAnimation.Add(i, globalPosToMove);
                            }
                        }
                    }

                    success = true;
                }
                else
                {
                    draggingGem.stackSize++;
                    SoundManager.Instance.PlayGemEquipSound();
                }
            }
            else
            {
                // The weapon list is the default; armor or robots is used when that list is
                // active.
                InventoryScrollView scrollView = weaponScrollView;
                if (armorScrollView.gameObject.activeInHierarchy)
                {
                    scrollView = armorScrollView;
                }
                else if (robotScrollView.gameObject.activeInHierarchy)
                {
                    scrollView = robotScrollView;
                }
                
                MonoBehaviour[] entries = scrollView.GetInventoryEntries();
                foreach (InventoryEntryEquipment entry in entries)
                {
                    int index = entry.IndexOfGemSlotAtPoint(screenPoint);
                    if (index != -1)
                    {
                        // The gem is equipped on the object of the first entry whose slot contains
                        // the point; without a hit it goes back to the stack with the equip sound.
                        entry.targetObject.EquipGemInSlot(draggingGem, index, true);
                        success = true;
                        break;
                    }
                }

                if (!success)
                {
                    draggingGem.stackSize++;
                    SoundManager.Instance.PlayGemEquipSound();
                }
            }
        }

        // With an auto-fill, the visual and draggingGem stay set for the coroutine, which hides
        // and clears them at the end; otherwise they are cleared here.
        if (turnOnAnimation)
        {
            canStartNextMove = true;
            autoCompleteFuseSlotsCoroutine = StartCoroutine(AutoCompleteFuseSlots());
        }
        else
        {
            draggingGemVisual.SetActive(false);
            draggingGem = null;
        }

        // A sender cell moved out during OnDrag always returns to its list and sibling index,
        // whatever the drop result.
        if (dragSender != null && dragSenderParent != dragSender.transform.parent)
        {
            dragSender.transform.SetParent(dragSenderParent, true);
            dragSender.transform.SetSiblingIndex(senderSiblingIndex);
            dragSender.GetComponent<Image>().enabled = true;
        }
        dragSender = null;

        return success;
    }

    /// <summary>
    /// Fills fuse slots 1 to 3 in order with copies of the dropped gem from its stack, waiting for
    /// each tween to end before starting the next, then hides the visual and clears the drag.
    /// </summary>
    public IEnumerator AutoCompleteFuseSlots()
    {
        autoDragInProgress = true;
        for (int slot = 1; slot <= 3; slot++)
        {
            if (MoveGemToFuseSlot(slot))
            {
                yield return new WaitUntil(() => isPreviousMoveEnded);
            }
        }
        draggingGemVisual.SetActive(false);
        draggingGem = null;
        autoDragInProgress = false;
    }

    /// <summary>
    /// Returns false only when the slot already holds the dragged gem, such as the slot it was
    /// dropped into, and the coroutine then moves on without waiting.
    /// </summary>
    public bool MoveGemToFuseSlot(int fuseSlot)
    {
        var gemInSlot = InventoryManager.Instance.gemsForFuse[fuseSlot - 1];
        if (gemInSlot != null && gemInSlot == draggingGem)
        {
            return false;
        }

        // Cleared before any branch; every branch sets it back, at once or in the tween callback,
        // so the coroutine's wait always ends.
        isPreviousMoveEnded = false; 

        if (draggingGem != null)
        {
            if (canStartNextMove)
            {
                Vector3 globalPosToMove;
                // A copy moves only while the stack has one left. Example: a stack of 3 drops to 2
                // at drag start; dropped on slot 2, slots 1 and 3 each take one, leaving 0. A
                // stack of 1 fills only the dropped slot.
                if (fuseSlotsPositionsForAnimation.TryGetValue(fuseSlot, out globalPosToMove) && draggingGem.stackSize > 0)
                {
                    canStartNextMove = false;
                    draggingGem.stackSize--;
                    // The visual jumps back to the gem's cell in the gem window and then tweens
                    // for 0.2 seconds to the slot position computed in CheckDragEnd.
                    draggingGemVisual.transform.position = gemsWindow.GetGemCellForGem(draggingGem).transform.position;
                    LeanTween.move(draggingGemVisual, globalPosToMove, 0.2f).setMove().setOnComplete(delegate
                    {
                        isPreviousMoveEnded = true;
                        canStartNextMove = true;

                        // The gem is added to the fuse slot only when the tween completes, so a
                        // cancelled tween has already taken it off the stack without placing it.
                        InventoryManager.Instance.AddGemToFuseSlot(draggingGem, fuseSlot);
                    });
                }
                else
                {
                    isPreviousMoveEnded = true;
                }
            }
        }
        else
        {
            isPreviousMoveEnded = true;
        }

        return true;
    }
    
    /// <summary>
    /// After a fuse, a gem still in fuse slot 2 (index 1 of gemsForFuse, as slots are numbered from
    /// 1) is animated back from above that slot to its cell in the gem window and returned to its
    /// stack.
    /// </summary>
    public void GemFused(Notification note)
    {
        if (autoDragInProgress)
        {
            return;
        }

        // A manual drag in progress blocks this, as does an auto-fill running.
        if (draggingGem != null)
        {
            return;
        }

        var gemInSlot = InventoryManager.Instance.gemsForFuse[1];
        if (gemInSlot == null)
        {
            return;
        }

        autoDragInProgress = true;
        draggingGemVisual.SetActive(true);
        draggingGemImage.sprite = GraphicsManager.Instance.GetGemSprite(gemInSlot.gemType, gemInSlot.level);

        float height = draggingGemVisual.GetComponent<RectTransform>().rect.height;
        Vector3 posToMove = new Vector3(gemsWindow.fuseCells[1].transform.localPosition.x, gemsWindow.fuseCells[1].transform.localPosition.y + (height * 2), gemsWindow.fuseCells[1].transform.localPosition.z);
        Vector3 globalPosToMove = draggingGemVisual.transform.TransformVector(posToMove);
        // The visual starts above the second fuse cell using the same offset as the auto-fill
        // targets.
        draggingGemVisual.transform.position = globalPosToMove;

        draggingGem = gemInSlot;

        var pos = gemsWindow.GetGemCellForGem(draggingGem).transform.position;
        // The gem leaves the slot at once, but its stack is increased only when the 0.15 second
        // tween completes.
        InventoryManager.Instance.RemoveGemFromFuseSlot(2);
        LeanTween.move(draggingGemVisual, pos, 0.15f).setMove().setOnComplete(delegate
        {
            draggingGem.stackSize++;
            draggingGemVisual.SetActive(false);
            draggingGem = null;
            autoDragInProgress = false;
        });
    }
	
	/// <summary>
	/// Returns the gem taken at drag start to its stack, whatever its source, and stops any running
	/// auto-fill or fused-gem move. While those run, the dropped gem already sits in its fuse slot,
	/// so only a gem still moving goes back.
	/// </summary>
	public void CancelGemDrag()
	{
        // With the drag visual inactive there is no drag or animation to cancel.
        if (!draggingGemVisual.activeInHierarchy)
        {
            return;
        }

        // The held gem returns to the stack for a manual drag, or while a tween is still moving a
        // gem that has left the stack but not yet reached a slot; this must run before draggingGem
        // is cleared.
        if (!autoDragInProgress || LeanTween.isTweening(draggingGemVisual))
        {
            draggingGem.stackSize++;
        }
        // Cancelling the tween stops its completion callback from placing the gem or changing the
        // stack later.
        LeanTween.cancel(draggingGemVisual);
		draggingGemVisual.SetActive(false);
		draggingGem = null;
        autoDragInProgress = false;

        // Stopping the coroutine keeps it from starting further moves after the drag state has
        // been cleared.
        if (autoCompleteFuseSlotsCoroutine != null)
        {
            StopCoroutine(autoCompleteFuseSlotsCoroutine);
        }
		
		if (dragSender != null && dragSenderParent != dragSender.transform.parent)
		{
            dragSender.transform.SetParent(dragSenderParent, true);
            dragSender.transform.SetSiblingIndex(senderSiblingIndex);
            dragSender.GetComponent<Image>().enabled = true;
		}
		dragSender = null;
	}
	
	/// <summary>
	/// Turns duplicates into upgrades for unlocked items below max level or at max tier. The loop
	/// keeps calling Upgrade while duplicates remain, so it ends only because each Upgrade lowers
	/// the count.
	/// </summary>
	void CheckForDuplicatesInItems(List<InventoryObject> items) {
        foreach (UpgradableObject obj in items)
        {
            if (obj.IsUnlocked && obj.duplicates > 0)
            {
                if (obj.currentLevel < obj.maxLevel || obj.IsMaxTier())
                {
                    while (obj.duplicates > 0)
                    {
                        obj.Upgrade(); //consumes 1 duplicate
                    }
                }
            }
		}
	}

	/// <summary>
	/// Only the three equipment tabs process duplicates; other tabs, artefacts among them, do
	/// nothing here.
	/// </summary>
	void CheckForDuplicatesForObjectType(InventoryView type)
	{
		switch (type)
		{
		case InventoryView.Weapon:
                CheckForDuplicatesInItems(InventoryManager.Instance.weapons);
			break;
		case InventoryView.Armor:
                CheckForDuplicatesInItems(InventoryManager.Instance.armors);
			break;
		case InventoryView.Robot:
                CheckForDuplicatesInItems(InventoryManager.Instance.robots);
			break;
		}
	}

    void CheckItemPositioningForObjectType(ItemType type)
    {
        switch (type)
        {
            case ItemType.Weapon:
                weaponScrollView.CheckItemPositioningForItems();
                break;
            case ItemType.Armor:
                armorScrollView.CheckItemPositioningForItems();
                break;
            case ItemType.Robot:
                robotScrollView.CheckItemPositioningForItems();
                break;
            case ItemType.Artefact: 
                artefactsScrollView.CheckItemPositioningForItems();
                break;
        }
    }
	
	/// <summary>
	/// Opens weapons, or the store scrolled to credits with the "bossHuntScreen" location, and
	/// stores the screen that OnBackButton reactivates on close.
	/// </summary>
	public void ShowForChallenge(GameObject _screenToRestore, bool showChestScreen = false)
	{
        if (showChestScreen)
        {
            ShowChestScreen(false, true, "bossHuntScreen");
        }
        else
        {
		    OnShowWeapons();
        }

        screenToRestore = _screenToRestore;
    }
    
    /// <summary>
    /// Limits each equipment list to the current challenge's items of that type; OnBackButton lifts
    /// the limits for all three lists.
    /// </summary>
    public void UpdateChallengeUI()
    {
        weaponScrollView.RestrictToItemList(ChallengeManager.Instance.currentChallenge.GetChallengeItems(ItemType.Weapon));
        armorScrollView.RestrictToItemList(ChallengeManager.Instance.currentChallenge.GetChallengeItems(ItemType.Armor));
        robotScrollView.RestrictToItemList(ChallengeManager.Instance.currentChallenge.GetChallengeItems(ItemType.Robot));

        challengeRules.text = "";
    }
    #endregion
}
