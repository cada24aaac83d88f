using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A guild's chat: the elements received so far, oldest first, and the count of unseen messages.
/// Once opened it asks the server for new entries every few seconds while its guild is the
/// player's (GET guilds/chat?after=id); older pages come on request (?before=id), and what the
/// player writes goes to POST guilds/chat/send.
/// </summary>
public class ChatChannel
{
	public List<IChatElement> elements = new List<IChatElement>();
	public int unseenMessages;

	public Action<IChatElement> onMessageAdded;
	public Action<List<IChatElement>> onPreviousPageLoaded;
	public Action onReadStatusRefreshed;

	private const float pollInterval = 5.0f;

	private long newestId;
	private long oldestId;
	private bool startReached;
	private bool fetchingPrevious;
	// UTC.
	private DateTime lastSeenStamp;
	// When each message of another player was sent (UTC), for the unseen count.
	private readonly List<DateTime> othersMessageStamps = new List<DateTime>();

	/// <summary>
	/// Starts following the chat, with the last-seen time the player had (kept in the save).
	/// </summary>
	public void Open()
	{
		lastSeenStamp = GuildManager.Instance.lastMessageStamp;
		GuildManager.Instance.StartCoroutine(Poll());
	}

	private IEnumerator Poll()
	{
		GuildManager manager = GuildManager.Instance;
		while (true)
		{
			yield return Request(RequestWrapper.Get(string.Format("{0}/guilds/chat?after={1}", RequestWrapper.baseUrl, newestId)), AddNewest);
			yield return new WaitForSeconds(pollInterval);
			if (manager.activeGuild == null || manager.activeGuild.chat != this)
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Marks what was sent up to stamp (UTC) as seen; listeners hear of a changed unseen count, or
	/// always with force.
	/// </summary>
	public void SetLastSeenStamp(DateTime stamp, bool force)
	{
		if (stamp > lastSeenStamp)
		{
			lastSeenStamp = stamp;
			GuildManager.Instance.lastMessageStamp = stamp;
		}
		RefreshUnseen(force);
	}

	public void PushMessage(string message)
	{
		WWWForm form = new WWWForm();
		form.AddField("text", message);
		Send(form);
	}

	/// <summary>
	/// The page before the oldest element; onPreviousPageLoaded gets it (empty when there is none
	/// or the request failed).
	/// </summary>
	public void FetchPreviousMessages()
	{
		if (fetchingPrevious)
		{
			return;
		}
		if (startReached || oldestId == 0)
		{
			PreviousPageLoaded(new List<IChatElement>());
			return;
		}
		fetchingPrevious = true;
		string url = string.Format("{0}/guilds/chat?before={1}", RequestWrapper.baseUrl, oldestId);
		GuildManager.Instance.StartCoroutine(Request(RequestWrapper.Get(url), AddPrevious));
	}

	public void PushBossHuntDifficultyChange(string userId, string userName, int difficulty)
	{
		WWWForm form = new WWWForm();
		form.AddField("type", "tier_change");
		form.AddField("difficulty", difficulty);
		Send(form);
	}

	/// <summary>
	/// The player's kill took the hunt's last life: the guild hears of it and of the bonus won
	/// (rewardType an ItemType).
	/// </summary>
	public void PushBossHuntDiedEvent(double rewardPercentage, int rewardType)
	{
		WWWForm form = new WWWForm();
		form.AddField("type", "boss_died");
		form.AddField("reward_percentage", rewardPercentage.ToString(CultureInfo.InvariantCulture));
		form.AddField("reward_type", rewardType);
		Send(form);
	}

	/// <summary>
	/// Posts an entry; the answer holds it with whatever else came since the newest one here.
	/// </summary>
	private void Send(WWWForm form)
	{
		form.AddField("after", newestId.ToString(CultureInfo.InvariantCulture));
		UnityWebRequest request = RequestWrapper.Post(RequestWrapper.baseUrl + "/guilds/chat/send", form);
		if (request != null)
		{
			GuildManager.Instance.StartCoroutine(Request(request, AddNewest));
		}
	}

	private IEnumerator Request(UnityWebRequest request, Action<JsonData> onAnswer)
	{
		JsonData response = null;
		if (request != null)
		{
			yield return request.Send();
			if (request.isError)
			{
				Debug.LogWarning("[ChatChannel] " + request.url + ": " + request.error);
			}
			else
			{
				response = RequestWrapper.GetResponse(request.downloadHandler.text);
			}
		}
		onAnswer(response);
	}

	/// <summary>
	/// {"messages": [...], "has_more": bool}: entries newer than the newest here are appended. The
	/// first answer with nothing older starts the chat with the sentinel. A new guild activity
	/// (a join, a kick...) has the guild read again, so its members stay current.
	/// </summary>
	private void AddNewest(JsonData response)
	{
		if (response == null)
		{
			return;
		}
		bool firstPage = newestId == 0;
		bool membersChanged = false;
		if (oldestId == 0 && !startReached && !(bool)response["has_more"])
		{
			startReached = true;
			Append(new ChatSentinel());
		}
		JsonData list = response["messages"];
		for (int i = 0; i < list.Count; i++)
		{
			long id = (long)Guild.Number(list[i]["id"]);
			if (id <= newestId)
			{
				continue;
			}
			newestId = id;
			if (oldestId == 0)
			{
				oldestId = id;
			}
			IChatElement element = Read(list[i]);
			if (element != null)
			{
				Append(element);
				membersChanged |= !firstPage && element is ChatGuildActivity;
			}
		}
		RefreshUnseen(false);
		if (membersChanged)
		{
			GuildManager.Instance.RefreshGuild();
		}
	}

	private void AddPrevious(JsonData response)
	{
		fetchingPrevious = false;
		List<IChatElement> page = new List<IChatElement>();
		if (response != null)
		{
			JsonData list = response["messages"];
			long before = oldestId;
			for (int i = 0; i < list.Count; i++)
			{
				long id = (long)Guild.Number(list[i]["id"]);
				if (id >= before)
				{
					continue;
				}
				oldestId = Math.Min(oldestId, id);
				IChatElement element = Read(list[i]);
				if (element != null)
				{
					page.Add(element);
				}
			}
			if (!(bool)response["has_more"])
			{
				startReached = true;
				page.Insert(0, new ChatSentinel());
			}
		}
		elements.InsertRange(0, page);
		RefreshUnseen(false);
		PreviousPageLoaded(page);
	}

	private void PreviousPageLoaded(List<IChatElement> page)
	{
		if (onPreviousPageLoaded != null)
		{
			onPreviousPageLoaded(page);
		}
	}

	private void Append(IChatElement element)
	{
		elements.Add(element);
		if (onMessageAdded != null)
		{
			onMessageAdded(element);
		}
	}

	/// <summary>
	/// The element of a server entry: "message", "activity", "tier_change", or from the boss hunt
	/// "boss_died", "hunt_started" or "gift"; null for another type.
	/// </summary>
	private IChatElement Read(JsonData entry)
	{
		string type = (string)entry["type"];
		string userId = (string)entry["user_id"];
		string userName = (string)entry["user_name"];
		if (type == "message")
		{
			ChatMessage message = new ChatMessage();
			message.message = (string)entry["text"];
			message.userId = userId;
			message.userName = userName;
			if (userId != MultiplayerManager.Instance.userID)
			{
				othersMessageStamps.Add(DateTime.ParseExact((string)entry["sent_at"], "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
			}
			return message;
		}
		if (type == "activity")
		{
			ChatGuildActivity activity = new ChatGuildActivity();
			activity.activity = (string)entry["activity"];
			activity.userName = userName;
			return activity;
		}
		if (type == "tier_change")
		{
			ChatBossHuntTierChange change = new ChatBossHuntTierChange();
			change.userId = userId;
			change.userName = userName;
			change.difficulty = (int)entry["difficulty"];
			return change;
		}
		if (type == "boss_died")
		{
			ChatBossHuntEvent died = new ChatBossHuntEvent();
			died.userName = userName;
			died.rewardPercentage = Guild.Number(entry["reward_percentage"]);
			died.rewardType = (ItemType)(int)entry["reward_type"];
			return died;
		}
		if (type == "hunt_started")
		{
			ChatBossHuntStarted started = new ChatBossHuntStarted();
			started.difficulty = (int)entry["difficulty"];
			return started;
		}
		if (type == "gift")
		{
			ChatGuildGift gift = new ChatGuildGift();
			gift.userName = userName;
			return gift;
		}
		Debug.LogWarning("[ChatChannel] Unhandled chat entry type: " + type);
		return null;
	}

	private void RefreshUnseen(bool force)
	{
		int count = othersMessageStamps.FindAll(x => x > lastSeenStamp).Count;
		if (force || count != unseenMessages)
		{
			unseenMessages = count;
			if (onReadStatusRefreshed != null)
			{
				onReadStatusRefreshed();
			}
		}
	}
}
