/*
 * Runs a modal window with two tabs, missions and fugitive, each a scrolling list of entry views
 * built once in Awake from the mission and fugitive managers. Spawn loads the prefab under the
 * gameplay UI root and layers it just above the free chest screen; the static Instance stops a
 * second copy and is cleared on destroy. Each frame, Update closes the window if there is no
 * internet or the time is tampered. Otherwise it shows whichever panel's toggle is on and closes
 * on the back key. Showing a panel scrolls its list so the active entry sits near the middle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetentionScreen : ModalWindow {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; Spawn refuses to create another while it is non-null.
    /// </summary>
    public static RetentionScreen Instance;

    public GameObject missionThumb;
    public GameObject fugitiveThumb;
    public GameObject missionParent;
    public ScrollRect missionScroller;
    public RectTransform missionContainer;
    public GameObject fugitiveParent;
    public ScrollRect fugitiveScroller;
    public RectTransform fugitiveContainer;

    public Toggle missionsButton;
    public Toggle fugitiveButton;
    public GameObject fugitiveBlocked;

    /// <summary>
    /// Chosen by PopulateMissions and read by ShowMissions, so it stays null, and ShowMissions
    /// cannot position, when there are no missions.
    /// </summary>
    private MissionEntryView activeMission;
    public FugitiveEntryView activeFugitive { get; protected set; }

    /// <summary>
    /// With fugitiveOn, the toggles are flipped before the first Update runs, so the fugitive panel
    /// is the first one shown.
    /// </summary>
    public static RetentionScreen Spawn(bool fugitiveOn = false) {
        if (Instance != null) {
            Debug.LogWarning("[RetentionScreen] Shouldn't have multiple instances. Will not spawn.");
            return null;
        }

        GameObject prefab = Resources.Load<GameObject>("Hud/Retention/RetentionScreen");
        GameObject retentionObj = Instantiate(prefab, GameplayScene.Instance.uiRoot);

        RetentionScreen retention = retentionObj.GetComponent<RetentionScreen>();
        // Placing the window one sibling after the free chest screen makes it render on top of
        // that screen.
        int siblingIndex = GameplayScene.Instance.openFreeChestScreen.transform.GetSiblingIndex();
        retention.transform.SetSiblingIndex(siblingIndex + 1);


        if (fugitiveOn) {
            retention.missionsButton.isOn = false;
            retention.fugitiveButton.isOn = true;
        }

        return retention;
    }

    private void Awake() {
        // Awake runs inside Instantiate, so Instance is already set by the time Spawn returns.
        Instance = this;

        GameplayScene.Instance.AddModalWindow(this);

        PopulateMissions();
        PopulateFugitive();

        // The "Locked" child overlay stays visible and the toggle stays disabled until the
        // fugitive feature is unlocked.
        GameObject locked = fugitiveButton.transform.Find("Locked").gameObject;

        if (GameManager.Instance.IsFeatureUnlocked("fugitive")) {
            locked.SetActive(false);
            fugitiveButton.interactable = true;
        } else {
            locked.SetActive(true);
            fugitiveButton.interactable = false;
        }
    }

    private void Update() {
        ConfirmationWindow cw = GameplayScene.Instance.confirmationWindow;

        // These checks run before any tab logic and return right after closing, so nothing else
        // runs on a closing frame.
        if (!NetworkWatcher.Instance.hasInternet) {
            OnCloseButtonPressed();
            cw.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
            return;
        }
        if (NetworkWatcher.Instance.IsTimeTampered()) {
            OnCloseButtonPressed();
            cw.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true);
            return;
        }

        // A panel is switched only while its toggle is on and the panel is hidden, so the layout
        // rebuild and recentring happen once per switch, not every frame.
        if (missionsButton.isOn && !missionParent.activeInHierarchy) {
            ShowMissions();
        }

        if (fugitiveButton.isOn && !fugitiveParent.activeInHierarchy) {
            if (!fugitiveParent.activeInHierarchy) {
                ShowFugitive();
            }

            if (!NetworkWatcher.Instance.hasInternet) {
                fugitiveBlocked.SetActive(true);
                Text fugTitle = fugitiveBlocked.transform.Find("Window/Title").GetComponent<Text>();
                fugTitle.text = Locale.GetString("ERROR");
                Text fugContent = fugitiveBlocked.transform.Find("Window/Contents").GetComponent<Text>();
                fugContent.text = Locale.GetString("FEATURE_LOCKED_NETWORK");
            } else if (NetworkWatcher.Instance.IsTimeTampered()) {
                fugitiveBlocked.SetActive(true);
                Text fugTitle = fugitiveBlocked.transform.Find("Window/Title").GetComponent<Text>();
                fugTitle.text = Locale.GetString("TIME_ERROR");
                Text fugContent = fugitiveBlocked.transform.Find("Window/Contents").GetComponent<Text>();
                fugContent.text = Locale.GetString("FEATURE_LOCKED_TAMPERED");
            } else {
                fugitiveBlocked.SetActive(false);
            }
        }

        if (CommonUtils.BackKeyPressed()) {
            OnCloseButtonPressed();
        }
    }

    private void OnDestroy() {
        Pointer mainPointer = GameplayScene.Instance.tutorialPointer;

        // Only a pointer showing the "fugitiveFail" tutorial is hidden; pointers for other
        // tutorials are left alone.
        if (mainPointer.Visible && mainPointer.tutorialName == "fugitiveFail") {
            mainPointer.Hide();
        }

        Instance = null;
    }

    public void OnCloseButtonPressed() {
        GameplayScene.Instance.DestroyModalWindow(this);
    }

    /// <summary>
    /// A call with active true while the missions panel is already showing closes the whole window.
    /// </summary>
    public void OnMissionsTapped(bool active) {
        if (active && missionParent.activeInHierarchy) {
            OnCloseButtonPressed();
        }
    }

    private void PopulateMissions() {
        MissionEntryView activeEntry = null;
        for (int i = 0; i < MissionManager.Instance.missions.Count; i++) {
            Mission mission = MissionManager.Instance.missions[i];

            GameObject thumbObj = Instantiate(missionThumb, missionContainer);
            MissionEntryView mEntry = thumbObj.GetComponent<MissionEntryView>();
            mEntry.Populate(mission);

            // The current mission's entry is preferred; if none matches, the check below falls
            // back to the last entry. For example, with 3 missions and no current one, the entry
            // at index 2 becomes active.
            if (mission == MissionManager.Instance.currentMission) {
                activeEntry = mEntry;
            }

            if (activeEntry == null && i == MissionManager.Instance.missions.Count - 1) {
                activeEntry = mEntry;
            }
        }

        activeMission = activeEntry;
    }

    private void ShowMissions() {
        missionParent.SetActive(true);
        fugitiveParent.SetActive(false);

        RectTransform scroller = missionScroller.GetComponent<RectTransform>();
        // The layout is forced to rebuild first so the new entries have real positions and the
        // scroller has its real height before anything is measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroller);
        Canvas.ForceUpdateCanvases();
        float scrollerHeight = scroller.rect.height;

        // The container and the active entry are measured in the scroller's local space, and half
        // the viewport height is subtracted. For example, with the container at y 0 and the entry
        // at y -400 in a 600-tall scroller, y becomes 400 - 300 = 100.
        missionContainer.anchoredPosition = (Vector2)scroller.transform.InverseTransformPoint(missionContainer.position)
                                            - (Vector2)scroller.transform.InverseTransformPoint(activeMission.transform.position)
                                            - new Vector2(0, scrollerHeight / 2);

        // Clamping to 0..1 keeps an entry near either end of the list from scrolling the content
        // past its bounds.
        missionScroller.verticalNormalizedPosition = Mathf.Clamp01(missionScroller.verticalNormalizedPosition);
    }

    public void OnFugitiveTapped(bool active) {
        if (active && fugitiveParent.activeInHierarchy) {
            OnCloseButtonPressed();
        }
    }

    private void PopulateFugitive() {
        FugitiveEntryView activeEntry = null;
        for (int i = 0; i < FugitiveManager.Instance.entries.Count; i++) {
            Fugitive fugitive = FugitiveManager.Instance.entries[i];

            // Null entries get no view, but their index still counts, so day matching below
            // follows list positions rather than the number of views created.
            if (fugitive == null) {
                continue;
            }

            GameObject thumbObj = Instantiate(fugitiveThumb, fugitiveContainer);
            FugitiveEntryView fEntry = thumbObj.GetComponent<FugitiveEntryView>();
            fEntry.Populate(fugitive, this);

            // Days are 1-based: a currentDay of 3 matches the entry at index 2.
            if (i + 1 == FugitiveManager.Instance.currentDay) {
                activeEntry = fEntry;
            }

            // If no entry matches the day, the last non-null entry becomes active.
            if (activeEntry == null && i == FugitiveManager.Instance.entries.FindLastIndex(x => x != null)) {
                activeEntry = fEntry;
            }
        }

        // Exposed publicly with a protected setter, so other code can read the chosen entry.
        activeFugitive = activeEntry;
    }

    private void ShowFugitive() {
        missionParent.SetActive(false);
        fugitiveParent.SetActive(true);

        RectTransform scroller = fugitiveScroller.GetComponent<RectTransform>();
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroller);
        Canvas.ForceUpdateCanvases();
        float scrollerHeight = scroller.rect.height;

        // Uses the same centring as ShowMissions, applied to the active fugitive entry.
        fugitiveContainer.anchoredPosition = (Vector2)scroller.transform.InverseTransformPoint(fugitiveContainer.position)
                                            - (Vector2)scroller.transform.InverseTransformPoint(activeFugitive.transform.position)
                                            - new Vector2(0, scrollerHeight / 2);

        fugitiveScroller.verticalNormalizedPosition = Mathf.Clamp01(fugitiveScroller.verticalNormalizedPosition);
    }
}
