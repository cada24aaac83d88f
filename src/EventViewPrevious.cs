/*
 * Shows the leaderboard of a past event. SetFromEvent fills the names and then does one of three
 * things: nothing if rows are already built, builds them from data already fetched, or starts one
 * coroutine that downloads the top list and the player count. Populate turns the stored entries
 * into instantiated rows. The flags infoFetched and populated carry state across calls, so repeat
 * calls neither request again nor duplicate rows until Reset clears them and destroys the rows.
 * While this view is enabled the parent top container is hidden, and disabling shows it again and
 * stops any running request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EventViewPrevious : MonoBehaviour
{
	[Space(10)]
	public GameObject		entryPrefab;
	public GameObject		parentTopContainer;

	[Space(10)]
	public Text				patronName;
	public Text				eventName;
	public Text				playerResult;

	[Space(10)]
	public RectTransform	entryList;
	public GameObject		topLoading;


	private GameEvent						previousEvent;
	private List<GameEventLeaderboard.Entry>	entries;
	/// <summary>
	/// Stays -1 until a reply carries "total_players", and keeps -1 when a reply lacks that key.
	/// </summary>
	private int								totalPlayers = -1;
	private bool							infoFetched;
	private bool							populated;
	private Coroutine						ongoingRequest;


	void Awake()
	{
		playerResult.text = String.Empty;
	}


	void OnEnable()
	{
		parentTopContainer.SetActive(false);
	}


	void OnDisable()
	{
		// A stopped request never sets infoFetched, so the next SetFromEvent starts a new one.
		if (ongoingRequest != null)
		{
			StopCoroutine(ongoingRequest);
			ongoingRequest = null;
		}
		parentTopContainer.SetActive(true);
	}


	/// <summary>
	/// Returns the view to its unfetched state so the next SetFromEvent downloads again; rows are
	/// destroyed so Populate does not append to old ones.
	/// </summary>
	public void Reset()
	{
		totalPlayers = -1;
		entries = null;
		infoFetched = false;
		populated = false;

		foreach (Transform child in entryList)
		{
			Destroy(child.gameObject);
		}
	}


	public void SetFromEvent(GameEvent prevEvent)
	{
		previousEvent = prevEvent;
		if (prevEvent != null)
		{
			patronName.text = prevEvent.GetPatronName();
			eventName.text = prevEvent.GetEventName();

			// The object is activated before any coroutine starts, since Unity cannot start a
			// coroutine on an inactive object.
			gameObject.SetActive(true);

			// Populated means the rows are already built; fetched but not populated means the
			// reply arrived while the view was hidden.
			if (populated)
			{
				// Nothing to do.
			}
			else if (infoFetched)
			{
				topLoading.SetActive(false);
				Populate();
			}
			else
			{
				topLoading.SetActive(true);
				// A request still running for an earlier call is dropped, so only one reply fills
				// the rows.
				if (ongoingRequest != null)
				{
					StopCoroutine(ongoingRequest);
				}
				ongoingRequest = StartCoroutine(GetEventTop());
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}


	private IEnumerator GetEventTop()
	{
		// Fetch the current leaderboard's information.
		GameEventsManager manager = GameEventsManager.Instance;

		string url = String.Format("{0}/top?event_id={1}&user_id={2}", manager.serverBaseURL, previousEvent.id,
			MultiplayerManager.Instance.userID);
		UnityEngine.Networking.UnityWebRequest request = manager.MakeRequest(url);
		yield return request.Send();

		// On error infoFetched stays false and the loading indicator stays shown, so a later
		// SetFromEvent retries.
		if (request.isError)
		{
			Debug.LogWarning("[GameEvents] Failed to get extra event info: " + request.error);
		}
		else
		{
			LitJson.JsonData responseData = manager.GetResponse(request.downloadHandler.text);
			if (responseData != null)
			{
				if (responseData.Keys.Contains("total_players") &&
					responseData["total_players"] != null)
				{
					totalPlayers = (int)responseData["total_players"];
				}

				// The list is created even when the reply has no "top" key, so Populate still
				// runs, builds zero rows and marks the view populated.
				entries = new List<GameEventLeaderboard.Entry>();
				if (responseData.Keys.Contains("top") &&
					responseData["top"] != null)
				{
					for (int i = 0; i < responseData["top"].Count; ++i)
					{
						entries.Add(GameEventLeaderboard.Entry.FromJSON(responseData["top"][i]));
					}
				}

				infoFetched = true;
				// Rows are only built while the view is shown; otherwise the stored entries wait
				// for SetFromEvent's infoFetched branch.
				if (gameObject.activeInHierarchy)
				{
					topLoading.SetActive(false);
					Populate();
				}
			}
		}
		ongoingRequest = null;
	}


	private void Populate()
	{
		if (entries == null ||
			previousEvent == null)
		{
			return;
		}

		// A rank of -1 means the player has no rank, and a different text is shown.
		int playerRank = previousEvent.GetPlayerRank();
		if (playerRank == -1)
		{
			playerResult.text = Locale.GetString("PREVIOUS_EVENT_NO_RANK");
		}
		else
		{
			string rankText = "<color=yellow>" + playerRank + "</color>";
			string totalText = "<color=yellow>" + totalPlayers + "</color>";
			playerResult.text = Locale.GetString("PREVIOUS_EVENT_RANK", rankText, totalText);
		}

		for (int i = 0; i < entries.Count; ++i)
		{
			GameObject row = Instantiate(entryPrefab);
			row.transform.SetParent(entryList, false);

			// The badge comes from the reward tier that covers the entry's rank; when no tier
			// covers it, the placeholder badge is used.
			EventReward reward = previousEvent.GetTierForRank(entries[i].rank);

			GraphicsManager graphics = GraphicsManager.Instance;
			Sprite badgeSprite = (reward != null)
				? graphics.GetEventBadge(reward.badge)
				: graphics.GetEventBadge(EventBadge.Placeholder);

			row.transform.Find("Rank").GetComponent<Text>().text = entries[i].rank + ".";
			row.transform.Find("UserName").GetComponent<Text>().text = entries[i].userName;
			row.transform.Find("BadgePlaceholder/Image").GetComponent<Image>().sprite = badgeSprite;
			row.transform.Find("Score").GetComponent<Text>().text = entries[i].score + string.Empty;
		}

		populated = true;
	}
}
