using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// League events: the current event and the one before it, kept in step with the events server
/// ({serverBaseURL}/current), and the rewards of a finished event the player ranked in.
/// </summary>
public class GameEventsManager
{
	private static GameEventsManager _instance;

	public static GameEventsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameEventsManager();
			}
			return _instance;
		}
	}

	public GameEvent currentEvent;
	public GameEvent previousEvent;
	public bool forceRefresh;

	/// <summary>
	/// The last finished event whose rewards were given (they are given once).
	/// </summary>
	public int lastRewardedEventID;

	/// <summary>
	/// Seconds between two refreshes of the events, and while the events view shows.
	/// </summary>
	public float refreshInterval = 60f;
	public float windowRefreshInterval = 10f;

	private float timeToRefresh;
	private bool requestInProgress;

	/// <summary>
	/// The events server: the game server's /events endpoints.
	/// </summary>
	public string serverBaseURL
	{
		get { return RequestWrapper.baseUrl + "/events"; }
	}

	/// <summary>
	/// A GET request to the events server, signed when the player is logged in.
	/// </summary>
	public UnityWebRequest MakeRequest(string url)
	{
		UnityWebRequest request = UnityWebRequest.Get(url);
		if (LoginManager.Instance.isAuthenticated)
		{
			request.SetRequestHeader("Authorization", "Bearer " + LoginManager.Instance.token);
		}
		return request;
	}

	/// <summary>
	/// The parsed answer, or null when it is not JSON.
	/// </summary>
	public JsonData GetResponse(string text)
	{
		try
		{
			return JsonMapper.ToObject(text);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Ticked by the scene every frame: once the events are open and the player logged in, the
	/// events are asked for every refreshInterval seconds, or at once after forceRefresh.
	/// </summary>
	public void Update(float delta)
	{
		if (!GameManager.Instance.IsFeatureUnlocked("events") || !LoginManager.Instance.isAuthenticated)
		{
			return;
		}
		timeToRefresh = Math.Min(timeToRefresh, EventsWindow.Visible ? windowRefreshInterval : refreshInterval) - delta;
		if ((forceRefresh || timeToRefresh <= 0) && !requestInProgress)
		{
			forceRefresh = false;
			timeToRefresh = refreshInterval;
			GameplayScene.Instance.StartCoroutine(Refresh());
		}
	}

	/// <summary>
	/// GET /current?user_id= answers {current, previous}, each an event (GameEvent.FromJSON) or
	/// null; a finished event is rewarded.
	/// </summary>
	private IEnumerator Refresh()
	{
		requestInProgress = true;
		UnityWebRequest request = MakeRequest(String.Format("{0}/current?user_id={1}", serverBaseURL, MultiplayerManager.Instance.userID));
		yield return request.Send();
		requestInProgress = false;
		JsonData response = request.isError ? null : GetResponse(request.downloadHandler.text);
		if (response == null)
		{
			Debug.LogWarning("[GameEvents] Failed to get the events: " + request.error);
			yield break;
		}
		currentEvent = GameEvent.FromJSON(response["current"]);
		previousEvent = GameEvent.FromJSON(response["previous"]);
		CollectEventReward(previousEvent);
		CollectEventReward(currentEvent);
	}

	/// <summary>
	/// A closed event with its final leaderboard gives, once, the rewards of the player's tier
	/// (and a medal of its badge) and the exclusive reward when the score reached its threshold.
	/// The player is told what came.
	/// </summary>
	private void CollectEventReward(GameEvent gameEvent)
	{
		if (gameEvent == null || gameEvent.status != GameEvent.Status.Closed || gameEvent.leaderboard == null
			|| gameEvent.leaderboard.state != GameEventLeaderboard.State.Final || gameEvent.id <= lastRewardedEventID)
		{
			return;
		}
		lastRewardedEventID = gameEvent.id;

		List<BonusObject> given = new List<BonusObject>();
		EventReward tier = gameEvent.GetCurrentTier();
		string medal = EventBadge.None.ToString();
		if (tier != null)
		{
			given.AddRange(tier.rewards);
			if (tier.badge != EventBadge.None && tier.badge != EventBadge.Placeholder && tier.badge != EventBadge.DaNada)
			{
				Dictionary<EventBadge, int> medals = InventoryManager.Instance.medals;
				medals[tier.badge] = (medals.ContainsKey(tier.badge) ? medals[tier.badge] : 0) + 1;
				medal = GameEventBadges.GetName(tier.badge);
			}
		}
		EventReward exclusive = gameEvent.GetExclusiveReward();
		bool exclusiveWon = exclusive != null && gameEvent.GetPlayerScore() >= exclusive.threshold;
		if (exclusiveWon)
		{
			given.AddRange(exclusive.rewards);
		}

		List<string> names = new List<string>();
		foreach (BonusObject bonus in given)
		{
			BonusManager.Instance.Collect(bonus);
			names.Add(CommonUtils.GetBonusObjectNameLocalized(bonus, true));
		}
		if (given.Count > 0)
		{
			BonusObject chest = given.Find(x => x.bonusType == BonusType.ArenaGoldChest || x.bonusType == BonusType.ArenaSilverChest || x.bonusType == BonusType.ArenaBronzeChest);
			AnalyticsManager.Instance.SendLTERewardClaimedEvent(gameEvent, medal, chest != null ? BonusManager.Instance.BonusStringFromBonusType(chest.bonusType) : "none",
				chest != null ? (int)chest.bonusNumber : 0, tier != null ? tier.GetBracketString() : "", exclusiveWon ? exclusive.rewards[0].inventoryItemId ?? BonusManager.Instance.BonusStringFromBonusType(exclusive.rewards[0].bonusType) : null,
				gameEvent.GetPlayerRank(), gameEvent.GetPlayerScore());
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(gameEvent.GetEventName(),
				Locale.GetString("EVENT_REWARD_COLLECTED", Locale.GetString("RANK_TEXT", gameEvent.GetPlayerRank()), string.Join(", ", names.ToArray())));
		}
		GameStateManager.Instance.SaveToFile();
	}
}
