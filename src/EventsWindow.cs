using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The league events view, opened from the HUD's events button: it holds the event views and
/// fills them from GameEventsManager. An event running shows its leaderboard (EventViewTop), the
/// player's score, rank and tier, and its rewards (EventViewRewardList); an event announced shows
/// the wait (EventViewWaiting) and the previous event's top list (EventViewPrevious).
/// </summary>
public class EventsWindow : ModalWindow
{
	/// <summary>
	/// True while the window is shown.
	/// </summary>
	public static bool Visible
	{
		get { return shown != null && shown.gameObject.activeInHierarchy; }
	}

	private static EventsWindow shown;

	public Text title;
	public Text patron;
	public Text statusLabel;
	public Text scoreLabel;
	public EventViewTop top;
	public EventViewWaiting waiting;
	public EventViewRewardList rewardList;
	public EventViewPrevious previous;
	public Button closeButton;

	/// <summary>
	/// Reward slots of a tier row.
	/// </summary>
	public int rewardSlots = 3;

	private GameEvent shownEvent;
	private GameEvent shownPrevious;
	private int shownPreviousID;
	private Text waitingText;
	private Text moreInfoText;
	private float openedAt;

	/// <summary>
	/// Opens the view over the stage.
	/// </summary>
	public static EventsWindow Spawn()
	{
		GameplayScene scene = GameplayScene.Instance;
		EventsWindow window = Instantiate(Resources.Load<GameObject>("Hud/Events/EventsWindow"), scene.uiRoot, false).GetComponent<EventsWindow>();
		scene.AddModalWindow(window);
		return window;
	}

	/// <summary>
	/// The HUD's events button: locked until the events open; then the countdown of the event (to
	/// its start, or to its end while it runs).
	/// </summary>
	public static void RefreshHudButton(SceneButton button)
	{
		GameEvent gameEvent = GameEventsManager.Instance.currentEvent;
		if (!GameManager.Instance.IsFeatureUnlocked("events"))
		{
			button.SetLocked();
		}
		else if (gameEvent != null && gameEvent.status == GameEvent.Status.Created)
		{
			button.SetWaiting(gameEvent.startDate);
		}
		else if (gameEvent != null && gameEvent.status == GameEvent.Status.Active)
		{
			button.SetActive(gameEvent.endDate);
		}
		else
		{
			button.SetText(Locale.GetString("EVENTS"));
		}
	}

	/// <summary>
	/// The parts as the prefab lays them out: the leaderboard, its loading and empty notes under
	/// the top's container, the more-info button and panel, the waiting bubble's text, and the
	/// reward slots of the tier rows.
	/// </summary>
	void Awake()
	{
		AddLabel(closeButton.transform, Locale.GetString("CLOSE"));
		closeButton.onClick.AddListener(Close);

		top.view.transform.SetParent(top.parent.transform, false);
		top.loading.transform.SetParent(top.parent.transform, false);
		top.noArenaFinished.transform.SetParent(top.parent.transform, false);
		AddLabel(top.loading.transform, Locale.GetString("LOADING"));
		AddLabel(top.noArenaFinished.transform, Locale.GetString("EVENT_NO_LEADERBOARD"));
		AddLabel(top.showMoreBtn.transform, Locale.GetString("MORE_INFO"));
		top.showMoreBtn.GetComponent<Button>().onClick.AddListener(top.OnMoreInfo);
		moreInfoText = AddLabel(top.moreInfoView.transform, "");
		top.moreInfoView.SetVisible(false);

		previous.parentTopContainer = top.parent;
		AddLabel(previous.topLoading.transform, Locale.GetString("LOADING"));
		previous.gameObject.SetActive(false);

		waitingText = AddLabel(waiting.bubbleContainer, "");
		waiting.gameObject.SetActive(false);

		rewardList.title.text = Locale.GetString("EVENT_REWARDS");
		rewardList.gameObject.SetActive(false);
		EventTierReward tierPrefab = Resources.Load<GameObject>("Hud/Events/EventTierReward").GetComponent<EventTierReward>();
		for (int i = tierPrefab.rewardContainer.childCount; i < rewardSlots; i++)
		{
			GameObject slot = new GameObject("Reward" + i, typeof(RectTransform));
			slot.AddComponent<EventRewardView>();
			slot.transform.SetParent(tierPrefab.rewardContainer, false);
		}
	}

	void OnDisable()
	{
		if (shown == this)
		{
			shown = null;
		}
	}

	void OnEnable()
	{
		shown = this;
		openedAt = Time.time;
		GameEventsManager.Instance.forceRefresh = true;
	}

	void Update()
	{
		if (CommonUtils.BackKeyPressed())
		{
			Close();
			return;
		}
		GameEventsManager events = GameEventsManager.Instance;
		if (events.currentEvent != shownEvent || events.previousEvent != shownPrevious)
		{
			Populate(events.currentEvent, events.previousEvent);
		}
		RefreshTexts();
	}

	/// <summary>
	/// Fills the views from the events: the previous event's top list while the next one is
	/// waiting, else the current event's leaderboard and rewards.
	/// </summary>
	public void Populate(GameEvent gameEvent, GameEvent previousEvent)
	{
		shownEvent = gameEvent;
		shownPrevious = previousEvent;
		if (gameEvent == null)
		{
			top.parent.SetActive(false);
			waiting.gameObject.SetActive(false);
			rewardList.gameObject.SetActive(false);
			previous.SetFromEvent(null);
			return;
		}

		title.text = gameEvent.GetEventName();
		patron.text = gameEvent.GetPatronName();
		bool waitingForStart = gameEvent.status == GameEvent.Status.Created;
		GameEvent shownPreviousEvent = waitingForStart ? previousEvent : null;
		if (shownPreviousEvent == null)
		{
			previous.SetFromEvent(null);
		}
		else if (shownPreviousEvent.id != shownPreviousID || !previous.gameObject.activeSelf)
		{
			// A new previous event is fetched again; the same one keeps its rows.
			if (shownPreviousEvent.id != shownPreviousID)
			{
				previous.Reset();
				shownPreviousID = shownPreviousEvent.id;
			}
			previous.SetFromEvent(shownPreviousEvent);
		}
		waiting.gameObject.SetActive(waitingForStart);
		top.moreInfoView.SetVisible(false);
		top.Populate(gameEvent);
		// The reward list fills itself each time it is shown.
		rewardList.gameObject.SetActive(false);
		rewardList.gameObject.SetActive(!waitingForStart);
	}

	private void RefreshTexts()
	{
		GameEvent gameEvent = shownEvent;
		if (gameEvent == null)
		{
			title.text = Locale.GetString("EVENTS");
			statusLabel.text = Locale.GetString(!NetworkWatcher.Instance.hasInternet ? "FEATURE_LOCKED_NETWORK" : "LOADING");
			scoreLabel.text = "";
			return;
		}

		switch (gameEvent.status)
		{
			case GameEvent.Status.Created:
				statusLabel.text = Locale.GetString("EVENT_STARTS_IN", CommonUtils.StringFromTimeInterval(gameEvent.startDate - DateTime.Now));
				waitingText.text = statusLabel.text;
				break;
			case GameEvent.Status.Active:
				statusLabel.text = Locale.GetString("EVENT_ENDS_IN", CommonUtils.StringFromTimeInterval(gameEvent.endDate - DateTime.Now));
				break;
			default:
				statusLabel.text = Locale.GetString("EVENT_CLOSED");
				break;
		}

		if (gameEvent.status == GameEvent.Status.Created)
		{
			scoreLabel.text = "";
			return;
		}
		EventReward tier = gameEvent.GetCurrentTier();
		string rank = gameEvent.GetPlayerRank() > 0 ? Locale.GetString("RANK_TEXT", gameEvent.GetPlayerRank()) : Locale.GetString("EVENT_NOT_RANKED");
		string tierText = tier != null ? GameEventBadges.GetName(tier.badge) + " (" + tier.GetBracketString() + ")" : Locale.GetString("EVENT_NO_TIER");
		scoreLabel.text = Locale.GetString("EVENT_SCORE", gameEvent.GetPlayerScore(), rank, tierText);
		moreInfoText.text = Locale.GetString("EVENT_FINAL_RESULT", gameEvent.GetPlayerScore(), rank, tierText);
	}

	public void Close()
	{
		AnalyticsManager.Instance.SendCheckLTEEvent(Time.time - openedAt);
		GameplayScene.Instance.DestroyModalWindow(this);
	}

	private static Text AddLabel(Transform parent, string text)
	{
		GameObject label = new GameObject("label", typeof(RectTransform), typeof(Text));
		label.transform.SetParent(parent, false);
		label.GetComponent<Text>().text = text;
		return label.GetComponent<Text>();
	}
}
