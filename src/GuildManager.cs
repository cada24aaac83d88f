/*
 * Keeps the local player's guild membership in step with a REST backend and runs guild, boss-hunt
 * and gift requests as coroutines. Update polls the backend: when the guilds feature first unlocks
 * it starts one auto-join request, then re-fetches the current guild every 60 seconds, and while a
 * guild is active it asks for boss-hunt data at most every 30 seconds. The `refreshing` handle is
 * shared by the auto-join and current-guild coroutines, so Update and RefreshGuild never start a
 * second one while one is in flight, and each clears the handle when it ends. Server replies pass
 * through SetActiveGuild and UpdateMembershipStatus, which keep activeGuild, lastGuildId,
 * cachedStatus and cachedGuildBonuses consistent and raise the joined and kicked popups. Gift
 * receipts are collected in issuedGifts so new gifts can be checked against a rolling spending
 * budget.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;
using System;

/// <summary>
/// Component expected on the scene object named OnlineServices and reached through the static
/// Instance property.
/// </summary>
public class GuildManager : MonoBehaviour
{
    /// <summary>
    /// Local record of one issued gift: the server id, the time it was issued on the local clock,
    /// and its price. CheckGiftingBudget sums these records.
    /// </summary>
    public struct GiftEntry
    {
        public long giftId;
        public DateTime issued;
        public double price;
    }
    private static GuildManager _instance;
    /// <summary>
    /// The first read looks up the GameObject named OnlineServices and caches its GuildManager; if
    /// no such object exists, Find returns null and the GetComponent call throws. Every read also
    /// re-enables the component, so reading Instance restarts Update polling on a disabled manager.
    /// </summary>
    public static GuildManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("OnlineServices").GetComponent<GuildManager>();
            }
            if (!_instance.enabled)
            {
                _instance.enabled = true;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Seconds that must pass after a current-guild fetch ends before Update starts the next one.
    /// </summary>
    private const float updateCooldown = 60.0f;
    /// <summary>
    /// Set at the end of the first GetCurrentGuild run, whether that run succeeded or failed;
    /// IsReady reports this value.
    /// </summary>
    private bool firstRequestDone;
    /// <summary>
    /// Handle of the running auto-join or current-guild coroutine. While it is non-null, Update
    /// stops before its polling steps and RefreshGuild does nothing. Both coroutines set it back to
    /// null at their end.
    /// </summary>
    private Coroutine refreshing;
    /// <summary>
    /// Fallback read by GetCurrentGuildBonus when activeGuild is null. SetActiveGuild fills it from
    /// the active guild and sets it to null when the player has no guild.
    /// </summary>
    public Dictionary<ItemType, double> cachedGuildBonuses;
    public DateTime lastMessageStamp;
    /// <summary>
    /// Turns true on the first frame Update sees the guilds feature unlocked. It never turns back
    /// to false here, so AutoJoinGuild is started from Update only once.
    /// </summary>
    public bool unlocked;
    /// <summary>
    /// Decides which analytics event a successful JoinGuild sends, found_guild or joined_guild.
    /// </summary>
    public bool joinFromSearch;
    /// <summary>
    /// Times of successful joins. GetNbJoinsLastDay counts the recent ones. The list is not created
    /// in this class, so it must be assigned before JoinGuild or AutoJoinGuild append to it.
    /// </summary>
    public List<DateTime> lastJoinDates;
    /// <summary>
    /// Created in Awake. When SetActiveGuild receives a guild with the same id as last time, it
    /// appends these entries to that guild's own list.
    /// </summary>
    public List<BossHuntReward> pendingRewards { get; protected set; }

    /// <summary>
    /// Filled from CreateGift receipts and from unknown server receipts in CheckGuildGifts;
    /// CheckGiftingBudget only counts the entries still inside the limit window.
    /// </summary>
    public List<GiftEntry> issuedGifts = new List<GiftEntry>();

    /// <summary>
    /// The default DateTime is year 1, so the first cooldown check would pass at once; Update
    /// resets this value when it starts auto-join.
    /// </summary>
    private DateTime lastRefresh = new DateTime();
    /// <summary>
    /// Last membership_status received or set locally. UpdateMembershipStatus compares it with
    /// "active" to detect kicks and acceptances. CreateGuild, JoinGuild and AutoJoinGuild set it to
    /// "active", and LeaveGuild empties it.
    /// </summary>
    public string cachedStatus = string.Empty;
    /// <summary>
    /// Kept after the player leaves a guild, so the kicked popup and the acceptance message can
    /// still name the guild.
    /// </summary>
    public string lastGuildName = string.Empty;
    /// <summary>
    /// Id of the guild last passed to SetActiveGuild. A guild with an equal id on the next call
    /// counts as a reload, not as a new join.
    /// </summary>
    public string lastGuildId = string.Empty;

    /// <summary>
    /// Read from the remote guild config on every access; the default is 2.
    /// </summary>
    public int maxJoinPerDay { get { return SwrveManager.Instance.GetGuildConfigParameter("max_join_per_day", 2); } }
    /// <summary>
    /// Length of the join-limit window in seconds: 24 × 3600 = 86400.
    /// </summary>
    public double intervalForMaxJoin { get { return 24.0f * 3600.0f; } }

    /// <summary>
    /// Counts the joins whose time plus 86400 seconds is still in the future. Example: joins 3 h
    /// and 30 h ago give 1, because only the first lies inside the window. A null list gives 0.
    /// </summary>
    public int GetNbJoinsLastDay()
    {
        int res = 0;
        if (lastJoinDates != null)
        {
            foreach (DateTime dt in lastJoinDates)
            {
                if(dt.AddSeconds(intervalForMaxJoin) > DateTime.Now)
                {
                    ++res;
                }
            }
        }
        return res;
    }

    public Guild activeGuild { get; protected set; }
    public GuildNotifications notifications { get; protected set; }

    /// <summary>
    /// The live guild always wins. If there is no guild, the cached table is used. A missing table
    /// or a missing key both give 0.0.
    /// </summary>
    public double GetCurrentGuildBonus(ItemType type)
    {
        if(activeGuild != null)
        {
            return activeGuild.GetGuildBonusForType(type);
        }
        else if(cachedGuildBonuses != null && cachedGuildBonuses.ContainsKey(type))
        {
            return cachedGuildBonuses[type];
        }
        return 0.0;
    }

    /// <summary>
    /// Creates the reward list and the notifications object that SetActiveGuild uses, before any
    /// request can finish.
    /// </summary>
    void Awake()
    {
        pendingRewards = new List<BossHuntReward>();
        notifications = new GuildNotifications();
    }

    /// <summary>
    /// Back-key handling runs on every frame, even when the player is signed out. The steps after
    /// it run only when the player is authenticated and no refresh coroutine holds the slot.
    /// </summary>
    void Update()
    {
        if (CommonUtils.BackKeyPressed())
        {
            GuildHudStack.OnBackKeyPressed();
        }

        if (!LoginManager.Instance.isAuthenticated)
        {
            return;
        }

        if (refreshing != null)
        {
            return;
        }

        // Nothing after this block runs until the feature is unlocked. On the first unlocked
        // frame, auto-join takes the refreshing slot, and lastRefresh is stamped so the periodic
        // fetch waits a full cooldown after it.
        if (GameManager.Instance.IsFeatureUnlocked("guilds"))
        {
            if (!unlocked)
            {
                unlocked = true;
                refreshing = StartCoroutine(AutoJoinGuild());
                lastRefresh = DateTime.Now;
            }
        }
        else
        {
            return;
        }

        // Starts GetCurrentGuild once more than 60 seconds have passed since lastRefresh; that
        // coroutine stamps lastRefresh again when it ends.
        if ((DateTime.Now - lastRefresh).TotalSeconds > updateCooldown)
        {
            RefreshGuild();
        }

        // Called on every frame while a guild is active; RefreshBossHunt's own 30-second throttle
        // limits how often a request is actually sent.
        if (activeGuild != null)
        {
            RefreshBossHunt();
        }
    }

    /// <summary>
    /// On pause, schedules one local notification for the next boss-hunt event: the next fight of
    /// an active hunt, or the start of an upcoming hunt. On resume, it cancels both notification
    /// ids so neither fires while the game is in the foreground.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (activeGuild == null)
            {
                return;
            }
            var currentBh = ChallengeManager.Instance.currentBossHunt;
            if (currentBh == null)
            {
                return;
            }
            if (currentBh.status == BossHuntStatus.Active)
            {
                var target = currentBh.timer.nextFightTime;
                // Skips scheduling when no next fight time is known (default value) or when that
                // fight would come after the hunt's end.
                if (target == default(DateTime) || target > currentBh.endTime)
                {
                    return;
                }
                var diffTime = target - DateTime.Now;

                // The old notification is cancelled first, so repeated pauses leave at most one
                // notification under this id.
                NotificationManager.CancelLocalNotification("guilds_current_fight");

                // A fight that is already available (delay of zero or less) gets no notification,
                // but the old one is still cancelled.
                if (diffTime.TotalSeconds > 0.0)
                {
                    NotificationManager.ScheduleLocalNotification("guilds_current_fight", "Tap Busters", Locale.GetString("GUILD_PN_BOSS_HUNT_READY"), (long)diffTime.TotalSeconds);
                }
            }
            else if (currentBh.status == BossHuntStatus.Upcoming)
            {
                // The notification is aimed at the hunt's start time. The cast to long drops the
                // fraction, so 90.7 seconds becomes 90.
                var diffTime = currentBh.startTime - DateTime.Now;
                NotificationManager.CancelLocalNotification("guilds_next_fight");
                NotificationManager.ScheduleLocalNotification("guilds_next_fight", "Tap Busters", Locale.GetString("GUILD_PN_BOSS_HUNT_STARTED"), (long)diffTime.TotalSeconds);
            }
        }
        else
        {
            NotificationManager.CancelLocalNotification("guilds_current_fight");
            NotificationManager.CancelLocalNotification("guilds_next_fight");
        }
    }

    /// <summary>
    /// Only a banned player loses the guild button; every other player sees it.
    /// </summary>
    public bool ShouldDisplayGuildButton()
    {
        if (LoginManager.Instance.isBanned)
        {
            return false;
        }
        return true;
    }
      
    /// <summary>
    /// True only after the player is authenticated and at least one GetCurrentGuild run has
    /// finished, even a failed one.
    /// </summary>
    public bool IsReady()
    {
        if (!LoginManager.Instance.isAuthenticated)
        {
            return false;
        }
        return firstRequestDone;
    }

    /// <summary>
    /// Sets activeGuild to a new guild object or to none; in this class, every change to
    /// activeGuild goes through here. Callers pass fromJoin as true when they show their own
    /// feedback, or when UpdateMembershipStatus will announce the change.
    /// </summary>
    public void SetActiveGuild(Guild guild, bool fromJoin = false)
    {
        activeGuild = guild;
        if (activeGuild != null)
        {
            // Same id as the previous guild: the call is a reload, so the manager's pendingRewards
            // are appended to the new object.
            if (lastGuildId == activeGuild.id)
            {
                activeGuild.pendingRewards.AddRange(pendingRewards);
            }
            else
            {
                // A different guild starts with an empty reward list, whatever the parsed object
                // held.
                activeGuild.pendingRewards.Clear();
                // The popup's lambda reads activeGuild when the button is pressed, so it opens the
                // screen for whichever guild is active at that moment.
                if (!fromJoin)
                {
                    string title = Locale.GetString("GUILD_JOINED_TITLE");
                    string message = Locale.GetString("GUILD_JOINED_MESSAGE", activeGuild.name);
                    GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, false, (result) => { if (result) { GuildScreen.Spawn(activeGuild); } });
                    AnalyticsManager.Instance.SendGuildUpdateEvent("accepted_guild");
                }
            }
            // Stored so a later kick popup can still name this guild, and so the next call can
            // compare ids.
            lastGuildName = activeGuild.name;
            lastGuildId = activeGuild.id;
            activeGuild.Initialize();

            // Bonus fallback for GetCurrentGuildBonus, taken after Initialize has run on the
            // guild.
            cachedGuildBonuses = activeGuild.guildBonuses;
        }
        else
        {
            // With lastGuildId empty, the next guild passed in, even the same one, is treated as
            // new. lastGuildName is kept for the kicked popup.
            lastGuildId = string.Empty;
            cachedGuildBonuses = null;
            ChallengeManager.Instance.OnGuildExit();
        }
        // Bind is also called with null when the player has no guild.
        notifications.Bind(activeGuild);
    }

    /// <summary>
    /// Starts a current-guild fetch only when no auto-join or fetch is running. A skipped call is
    /// silent, so the change may only show after the next periodic poll.
    /// </summary>
    public void RefreshGuild()
    {
        if (refreshing != null)
        {
            return;
        }
        refreshing = StartCoroutine(GetCurrentGuild());
    }

    /// <summary>
    /// Compares the server's status with cachedStatus to raise one-time UI reactions, then stores
    /// the new status. Examples: "active" to any other value is a kick, "" to "active" is an
    /// acceptance, and "active" to "active" does nothing.
    /// </summary>
    private void UpdateMembershipStatus(string nextStatus)
    {
        // Kicked from guild
        if (cachedStatus == "active" && nextStatus != cachedStatus)
        {
            // Close bh if opened
            GameManager gm = GameManager.Instance;
            // If a boss fight is running, the level is torn down and single-player starts again
            // before the guild screens close and the popup opens.
            if (gm.currentGameMode == GameMode.BossChallenge)
            {
                gm.currentLevel.CleanupLevel();
                gm.PlaySinglePlayer();
            }
            // Close guild screens in hud stack
            GuildHudStack.CloseAll();
            // Kicked
            GuildKickedPopup.Spawn(lastGuildName);
        }
        // Uses lastGuildName, which SetActiveGuild has just updated during GetCurrentGuild, so the
        // message names the newly joined guild.
        if (cachedStatus != "active" && nextStatus == "active")
        {
            string title = Locale.GetString("GUILD_JOINED_TITLE");
            string message = Locale.GetString("GUILD_JOINED_MESSAGE", lastGuildName);
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, false, (result) => { if (result) { GuildScreen.Spawn(activeGuild); } });
            AnalyticsManager.Instance.SendGuildUpdateEvent("accepted_guild");
        }
        // Stored last, so both checks above compare against the previous status.
        cachedStatus = nextStatus;
    }

    /// <summary>
    /// Fetches the player's membership and guild and reconciles activeGuild with them. It then
    /// starts the reward fetch, the gift fetch and, for roles above member, the pending-request
    /// fetch. Its tail clears refreshing and stamps lastRefresh on success, on request errors and
    /// on unusable replies, so a failing server is retried once per cooldown rather than on every
    /// frame.
    /// </summary>
    public IEnumerator GetCurrentGuild()
    {
        string url = string.Format("{0}/guilds/current", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            // Failure test used across this class. A request error counts as a failure only when
            // the status is 400 or lower (including 0 when no reply arrived) or 500 and higher.
            // Errors with a status from 401 to 499 fall through, and their body is parsed.
            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to get current guild: " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

                if (response != null)
                {
                    string nextStatus = response["membership_status"].ToString();
                    if (nextStatus == "active")
                    {
                        if (activeGuild == null)
                        {
                            // No local guild yet, so one is built from the reply.
                            Guild guild = new Guild();
                            guild.FromJSON(response["guild"]);
                            // Entering "active" is announced by UpdateMembershipStatus below.
                            SetActiveGuild(guild, cachedStatus != "active");
                        }
                        else
                        {
                            // If guild id remains unchanged, just update guild
                            string serverGuildId = response["guild"]["id"].ToString();
                            if (serverGuildId == activeGuild.id)
                            {
                                // FromJSON updates the existing object in place, so other
                                // references to activeGuild stay valid.
                                activeGuild.FromJSON(response["guild"]);
                            }
                            else
                            {
                                // Guild exists but is different than the active one -> refresh active guild
                                Guild newGuild = new Guild();
                                newGuild.FromJSON(response["guild"]);
                                newGuild.Initialize();
                                // fromJoin is false and the id differs from lastGuildId, so
                                // SetActiveGuild shows the joined popup for the new guild.
                                SetActiveGuild(newGuild);
                                // The guild screen is respawned for the new guild only if one is
                                // already open.
                                if( GuildScreen.Instance != null )
                                {
                                    GuildScreen.Spawn(activeGuild);
                                }
                            }
                        }
                        // These coroutines run alongside this one and outside the refreshing
                        // guard, so each active poll starts them again.
                        StartCoroutine(TryClaimRewards());
                        StartCoroutine(GetGifts());
                        // Roles are compared as enum values; only roles ranked above member fetch
                        // pending join requests.
                        if (activeGuild.localPlayer.role > GuildRole.member)
                        {
                            StartCoroutine(RequestPendingRequests());
                        }
                    }
                    else
                    {
                        // Any status other than active drops the local guild.
                        // UpdateMembershipStatus then treats the change as a kick if the previous
                        // status was active.
                        SetActiveGuild(null);
                    }
                    UpdateMembershipStatus(nextStatus);
                }
                else
                {
                    Debug.LogWarning("[GuildManager] Unexpected response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }

        // Runs after every branch above, including failures and unusable replies.
        firstRequestDone = true;
        lastRefresh = DateTime.Now;
        refreshing = null;
        yield break;
    }

    /// <summary>
    /// Posts the guild settings and the device's two-letter language code. When the reply contains
    /// a guild, that guild becomes active without a joined popup, and the callback receives it. The
    /// callback is not called on any failure.
    /// </summary>
    public IEnumerator CreateGuild(GuildData data, UnityAction<Guild> onGuildCreated)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", data.name);
        form.AddField("description", data.description);
        // bool.ToString sends "True" or "False".
        form.AddField("is_private", data.isPrivate.ToString());
        form.AddField("level_requirement", data.levelRequirement);
        form.AddField("banner_id", data.bannerId);
        form.AddField("shield_id", data.shieldId);
        form.AddField("language", DravaRio.LanguageHelper.Get2LetterISOCodeFromSystemLanguage());

        string url = string.Format("{0}/guilds/create", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[CreateGuild] Failed to create guild " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null && response.Keys.Contains("guild"))
            {
                Guild guild = new Guild();
                guild.FromJSON(response["guild"]);
                SetActiveGuild(guild, true);
                // Set at once so the next poll's "active" status does not trigger
                // UpdateMembershipStatus's acceptance message.
                cachedStatus = "active";
                if (onGuildCreated != null)
                {
                    onGuildCreated.Invoke(guild);
                }
                AnalyticsManager.Instance.SendGuildUpdateEvent("created_guild");
            }
            else
            {
                Debug.LogWarning("[CreateGuild] Error happened.");
            }
        }
        else
        {
            Debug.LogWarning("[CreateGuild] Could not make request.");
        }
    }

    /// <summary>
    /// Sends the same form as CreateGuild. On success, the reply's guild fields are written into
    /// the guild passed in, which need not be activeGuild. The callback runs only on success.
    /// </summary>
    public IEnumerator UpdateGuild(Guild guild, GuildData newData, UnityAction onGuildEdited)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", newData.name);
        form.AddField("description", newData.description);
        form.AddField("is_private", newData.isPrivate.ToString());
        form.AddField("level_requirement", newData.levelRequirement);
        form.AddField("banner_id", newData.bannerId);
        form.AddField("shield_id", newData.shieldId);
        form.AddField("language", DravaRio.LanguageHelper.Get2LetterISOCodeFromSystemLanguage());

        string url = string.Format("{0}/guilds/update", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[UpdateGuild] Failed to update guild " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                guild.FromJSON(response["guild"]);
                if (onGuildEdited != null)
                {
                    onGuildEdited.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("[UpdateGuild] Null response.");
            }
        }
        else
        {
            Debug.LogWarning("[UpdateGuild] Could not make request.");
        }
    }

    /// <summary>
    /// Searches guilds by text. The callback always runs: it gets null on any failure and a list,
    /// possibly empty, on success, so callers can tell a failure from no results.
    /// </summary>
    public IEnumerator FindGuild(string searchStr, UnityAction<List<Guild>> onGuildsRetrieved)
    {
        List<Guild> fetchedGuilds = null;

        // Null search text becomes an empty query. EscapeDataString percent-encodes it, so "red
        // fox" becomes "red%20fox".
        string url = string.Format("{0}/guilds/find?query={1}", RequestWrapper.baseUrl, Uri.EscapeDataString(searchStr ?? string.Empty));
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[FindGuild] Failed to search for guild: " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

                if (response != null)
                {
                    // The server's count drives the loop, so results must hold at least count
                    // entries.
                    int count = (int)response["count"];
                    fetchedGuilds = new List<Guild>();
                    for (int i = 0; i < count; ++i)
                    {
                        Guild guild = new Guild();
                        guild.FromJSON(response["results"][i]);
                        fetchedGuilds.Add(guild);
                    }
                }
                else
                {
                    Debug.LogWarning("[FindGuild] Could not retrieve guilds.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[FindGuild] Not authenticated.");
        }

        if (onGuildsRetrieved != null)
        {
            onGuildsRetrieved.Invoke(fetchedGuilds);
        }
    }

    /// <summary>
    /// Pages through recommended guilds with a cursor. The callback always runs, with the guilds
    /// (an empty list on failure), the cursor for the next page, and a flag that is true when no
    /// further page exists or the body was unusable. After a request error the flag stays false and
    /// the same cursor comes back, so the caller can ask for that page again.
    /// </summary>
    public IEnumerator GetRecommendedGuilds(string cursorHash, UnityAction<List<Guild>, string, bool> onRecommendationDone)
    {
        List<Guild> fetchedGuilds = new List<Guild>();
        bool noMoreRecommendations = false;
        string url = string.Format("{0}/guilds/recommended?cursor={1}", RequestWrapper.baseUrl, cursorHash);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[RecommendedGuilds] Failed to search for guild: " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

                if (response != null)
                {
                    int count = (int)response["count"];
                    for (int i = 0; i < count; ++i)
                    {
                        Guild guild = new Guild();
                        guild.FromJSON(response["results"][i]);
                        fetchedGuilds.Add(guild);
                    }

                    // A next_cursor key that is present but holds JSON null also ends paging.
                    if ( response.Keys.Contains("next_cursor") && response["next_cursor"] != null)
                    {
                        cursorHash = response["next_cursor"].ToString();
                    }
                    else
                    {
                        noMoreRecommendations = true;
                    }
                }
                else
                {
                    Debug.LogWarning("[RecommendedGuilds] Could not retrieve guilds.");
                    noMoreRecommendations = true;
                }
            }
        }
        else
        {
            Debug.LogWarning("[RecommendedGuilds] Not authenticated.");
        }

        if (onRecommendationDone != null)
        {
            onRecommendationDone.Invoke(fetchedGuilds, cursorHash, noMoreRecommendations);
        }
    }

    /// <summary>
    /// Asks to join a guild. The callback gets (guild, true) when membership is active at once,
    /// (null, true) when the request went through but membership is not active, and (null, false)
    /// on any failure.
    /// </summary>
    public IEnumerator JoinGuild(Guild guild, UnityAction<Guild, bool> onGuildJoined)
    {
        WWWForm form = new WWWForm();
        form.AddField("guild_id", guild.id);

        string url = string.Format("{0}/guilds/join", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[JoinGuild] Failed to join guild " + request.error);
                if (onGuildJoined != null)
                {
                    onGuildJoined.Invoke(null, false);
                }
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                string nextStatus = response["membership_status"].ToString();
                if (nextStatus == "active")
                {
                    Guild guild_ = new Guild();
                    guild_.FromJSON(response["guild"]);
                    // fromJoin is true because the callback reports the join. Setting cachedStatus
                    // to "active" stops the next poll from showing the acceptance message as well.
                    SetActiveGuild(guild_, true);
                    cachedStatus = "active";
                    // This timestamp counts toward maxJoinPerDay through GetNbJoinsLastDay.
                    lastJoinDates.Add(DateTime.Now);
                    if (onGuildJoined != null)
                    {
                        onGuildJoined.Invoke(guild_, true);
                    }
                    // The analytics event depends on how the join was reached, as recorded in
                    // joinFromSearch.
                    if (joinFromSearch)
                    {
                        AnalyticsManager.Instance.SendGuildUpdateEvent("found_guild");
                    }
                    else
                    {
                        AnalyticsManager.Instance.SendGuildUpdateEvent("joined_guild");
                    }
                }
                else
                {
                    // Membership is not active, so no guild is set locally and the caller gets
                    // (null, true).
                    if (onGuildJoined != null)
                    {
                        onGuildJoined.Invoke(null, true);
                    }
                    AnalyticsManager.Instance.SendGuildUpdateEvent("applied_guild");
                }
            }
            else
            {
                Debug.LogWarning("[JoinGuild] Null response.");
                if (onGuildJoined != null)
                {
                    onGuildJoined.Invoke(null, false);
                }
            }
        }
        else
        {
            Debug.LogWarning("[JoinGuild] Could not make request.");
            if (onGuildJoined != null)
            {
                onGuildJoined.Invoke(null, false);
            }
        }
    }

    /// <summary>
    /// Update starts this coroutine when guilds unlock, and the server picks the guild. afterKicked
    /// only suppresses the first-time guild message. Local state changes only when the reply says
    /// active.
    /// </summary>
    public IEnumerator AutoJoinGuild(bool afterKicked = false)
    {
        WWWForm form = new WWWForm();

        string url = string.Format("{0}/guilds/autojoin", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[AutoJoinGuild] Failed to join guild " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
                if (response != null)
                {
                    string nextStatus = response["membership_status"].ToString();
                    if (nextStatus == "active")
                    {
                        Guild guild = new Guild();
                        guild.FromJSON(response["guild"]);
                        SetActiveGuild(guild, true);
                        cachedStatus = "active";
                        lastJoinDates.Add(DateTime.Now);

                        if (afterKicked == false)
                        {
                            // We don't want to show this message when we got kicked
                            StartCoroutine(FirstTimeGuild.SpawnDelayed());
                        }
                        AnalyticsManager.Instance.SendGuildUpdateEvent("joined_guild");
                    }
                    else
                    {
                        Debug.LogWarning("[AutoJoinGuild] Assigned me to private guild.");
                        AnalyticsManager.Instance.SendGuildUpdateEvent("applied_guild");
                    }
                }
                else
                {
                    Debug.LogWarning("[AutoJoinGuild] Null response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[AutoJoinGuild] Could not make request.");
        }

        // Cleared on every path, so Update's polling resumes after auto-join.
        refreshing = null;
    }

    /// <summary>
    /// On any parsable reply, clears the guild locally and empties cachedStatus, so the next poll's
    /// non-active status is not taken for a kick. The callback runs only in that case.
    /// </summary>
    public IEnumerator LeaveGuild(UnityAction onGuildLeft)
    {
        WWWForm form = new WWWForm();

        string url = string.Format("{0}/guilds/leave", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[LeaveGuild] Failed to leave guild " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                SetActiveGuild(null);
                cachedStatus = string.Empty;
                if (onGuildLeft != null)
                {
                    onGuildLeft.Invoke();
                }
                AnalyticsManager.Instance.SendGuildUpdateEvent("left_guild");
            }
            else
            {
                Debug.LogWarning("[LeaveGuild] Null response.");
            }
        }
        else
        {
            Debug.LogWarning("[LeaveGuild] Could not make request.");
        }
    }

    /// <summary>
    /// Fetches the join requests that are waiting for approval and hands them to activeGuild.
    /// GetCurrentGuild starts this for roles above member. activeGuild must still be set when the
    /// reply arrives.
    /// </summary>
    public IEnumerator RequestPendingRequests()
    {
        string url = string.Format("{0}/guilds/admin/pending", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to get pending join requests: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null)
            {
                activeGuild.ParsePendingRequests(response);
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Approves one pending member. An "ok" key in the reply, whatever its value, starts a guild
    /// refresh so the new member appears. Otherwise the guild's pending-request listener is called
    /// so the UI can redraw. Both paths need activeGuild to be set.
    /// </summary>
    public IEnumerator AcceptJoinRequest(GuildMember member)
    {
        WWWForm form = new WWWForm();
        form.AddField("member_id", member.id);

        string url = string.Format("{0}/guilds/admin/accept", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to accept pending join request: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null && response.Keys.Contains("ok"))
            {
                // RefreshGuild does nothing while a fetch is running, so the change may only show
                // after the next poll.
                RefreshGuild();
            }
            else
            {
                if (activeGuild.onPendingRequestChanged != null)
                {
                    activeGuild.onPendingRequestChanged.Invoke();
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Declines one pending member. It follows the same steps as AcceptJoinRequest, except that a
    /// reply without "ok" is only logged, with no listener call.
    /// </summary>
    public IEnumerator RejectJoinRequest(GuildMember member)
    {
        WWWForm form = new WWWForm();
        form.AddField("member_id", member.id);

        string url = string.Format("{0}/guilds/admin/reject", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to reject pending join requests: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null && response.Keys.Contains("ok"))
            {
                RefreshGuild();
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }

        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Raises a member's role on the server. A reply with an "ok" key starts a guild refresh, and
    /// the refreshed guild shows the new role.
    /// </summary>
    public IEnumerator PromoteMember(GuildMember member)
    {
        WWWForm form = new WWWForm();
        form.AddField("member_id", member.id);

        string url = string.Format("{0}/guilds/admin/promote", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to promote member: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null && response.Keys.Contains("ok"))
            {
                RefreshGuild();
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }

        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Lowers a member's role. The flow matches PromoteMember: only a reply with an "ok" key starts
    /// a guild refresh.
    /// </summary>
    public IEnumerator DemoteMember(GuildMember member)
    {
        WWWForm form = new WWWForm();
        form.AddField("member_id", member.id);

        string url = string.Format("{0}/guilds/admin/demote", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to demote member: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null && response.Keys.Contains("ok"))
            {
                RefreshGuild();
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }

        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Removes a member from the guild. A reply with an "ok" key starts a guild refresh so the
    /// member list updates. The kicked player's own client learns of the change through its next
    /// poll.
    /// </summary>
    public IEnumerator KickMember(GuildMember member)
    {
        WWWForm form = new WWWForm();
        form.AddField("member_id", member.id);

        string url = string.Format("{0}/guilds/admin/kick", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to kick member: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null && response.Keys.Contains("ok"))
            {
                RefreshGuild();
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }

        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Passing true for local picks the local leaderboard path, and false picks the global one. The
    /// raw reply goes to the callback, which is not called on failure.
    /// </summary>
    public IEnumerator GetLeaderboard(bool local, UnityAction<JsonData> callback)
    {
        string url = string.Format("{0}/guilds/leaderboard/{1}", RequestWrapper.baseUrl, local ? "local" : "global");
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to fetch leaderboard: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                if (callback != null)
                {
                    callback.Invoke(response);
                }
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Minimum number of seconds between boss-hunt requests that are not forced.
    /// </summary>
    float bossHuntUpdateMinTime = 30.0f;
    /// <summary>
    /// The year-1 default lets the first throttle check pass at once.
    /// </summary>
    DateTime lastBossHuntRefreshRequest = new DateTime();
    /// <summary>
    /// Throttles on when a request started, not on when it finished. Without forcing, a call 10
    /// seconds after the last start returns early, and a call at 30 seconds or later starts
    /// GetBossHunt. Forced calls also reset the timer.
    /// </summary>
    public void RefreshBossHunt(bool forceRefresh = false)
    {
        if(!forceRefresh)
        {
            if ((DateTime.Now - lastBossHuntRefreshRequest).TotalSeconds < bossHuntUpdateMinTime)
            {
                return;
            }
        }
        StartCoroutine(GetBossHunt());
        lastBossHuntRefreshRequest = DateTime.Now;
    }

    /// <summary>
    /// Passes the whole reply to ChallengeManager. Failures are only logged, and the previous
    /// boss-hunt data stays as it was.
    /// </summary>
    private IEnumerator GetBossHunt()
    {
        string url = string.Format("{0}/guilds/boss_hunt", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to get current boss hunt: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);

            if (response != null)
            {
                ChallengeManager.Instance.OnBossHuntDataRetrieved(response);
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] GetBossHunt request failed.");
        }
    }

    /// <summary>
    /// Posts an empty form to report a boss kill. The reply goes to the callback only when the
    /// request succeeds and the reply can be parsed.
    /// </summary>
    public IEnumerator SendBossKilled(UnityAction<JsonData> callback)
    {
        string url = string.Format("{0}/guilds/boss_hunt/kill", RequestWrapper.baseUrl);
        WWWForm form = new WWWForm();
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] send boss kill:" + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                if (callback != null)
                {
                    callback.Invoke(response);
                }
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Buys an extra fight. On success, the reply is loaded into the current hunt's fight timer and
    /// the callback gets true. Every other path reaches the final false. A current boss hunt must
    /// exist when the reply arrives.
    /// </summary>
    public IEnumerator BuyFight(UnityAction<bool> callback)
    {
        string url = string.Format("{0}/profile/boss_hunt/buy_fight", RequestWrapper.baseUrl);
        WWWForm form = new WWWForm();
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Cannot buy fight:" + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
                if (response != null)
                {
                    ChallengeManager.Instance.currentBossHunt.timer.FromJSON(response);
                    if (callback != null)
                    {
                        callback.Invoke(true);
                    }
                    // Early exit so the trailing callback with false is not also called.
                    yield break;
                }
                else
                {
                    Debug.LogWarning("[GuildManager] Unexpected response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }

        if (callback != null)
        {
            callback.Invoke(false);
        }
    }

    /// <summary>
    /// Follows the same steps as BuyFight at the ad-watch endpoint: success refreshes the fight
    /// timer and reports true, and any other result reports false.
    /// </summary>
    public IEnumerator BossHuntAdWatched(UnityAction<bool> callback)
    {
        string url = string.Format("{0}/profile/boss_hunt/watch_ad", RequestWrapper.baseUrl);
        WWWForm form = new WWWForm();
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Cannot watch ad:" + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
                if (response != null)
                {
                    ChallengeManager.Instance.currentBossHunt.timer.FromJSON(response);
                    if (callback != null)
                    {
                        callback.Invoke(true);
                    }
                    yield break;
                }
                else
                {
                    Debug.LogWarning("[GuildManager] Unexpected response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }

        if (callback != null)
        {
            callback.Invoke(false);
        }
    }

    /// <summary>
    /// Posts the new difficulty. On success it reloads the current hunt, if one exists, from the
    /// reply, adds a difficulty-change chat entry with this player's id and nickname while in a
    /// guild, and broadcasts bossHuntChanged.
    /// </summary>
    public IEnumerator ChangeDifficulty(int difficulty)
    {
        string url = string.Format("{0}/guilds/boss_hunt/difficulty", RequestWrapper.baseUrl);
        WWWForm form = new WWWForm();
        form.AddField("difficulty", difficulty);
        UnityWebRequest request = RequestWrapper.Post(url, form);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] send change difficulty:" + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                if (ChallengeManager.Instance.currentBossHunt != null)
                {
                    ChallengeManager.Instance.currentBossHunt.FromJSON(response);
                }

                if (activeGuild != null)
                {
                    activeGuild.chat.PushBossHuntDifficultyChange(MultiplayerManager.Instance.userID, GameManager.Instance.nickname, difficulty);
                }
                // Posted after every parsable reply, even when there was no current hunt to
                // update.
                NotificationCenter.PostNotification("bossHuntChanged", null);
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Fetches the boss-hunt reward tiers and lets ChallengeManager parse them. The log text on
    /// error matches the difficulty request's text.
    /// </summary>
    public IEnumerator GetBossHuntRewardTiers()
    {
        string url = string.Format("{0}/guilds/boss_hunt/rewards", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null && (request.responseCode <= 400 || request.responseCode >= 500))
        {
            yield return request.Send();

            // Here any request error ends the coroutine, whatever the status code.
            if (request.isError)
            {
                Debug.LogWarning("[GuildManager] send change difficulty:" + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                ChallengeManager.Instance.ParseRewardTiers(response);
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Posts an empty form to claim pending rewards, and activeGuild parses what comes back. Each
    /// GetCurrentGuild run that finds an active guild starts this.
    /// </summary>
    public IEnumerator TryClaimRewards()
    {
        string url = string.Format("{0}/profile/blessing_rewards/claim", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Post(url, new WWWForm());

        if (request != null && (request.responseCode <= 400 || request.responseCode >= 500))
        {
            yield return request.Send();

            if (request.isError)
            {
                Debug.LogWarning("[GuildManager] Cannot claim rewards for boss hunts: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null)
            {
                if(activeGuild != null)
                {
                    activeGuild.ParsePendingReward(response);
                }
                else
                {
                    Debug.LogWarning("[GuildManager] There's no current guild to add reward in.");
                }
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Sends the gift JSON as text in the item field. When the reply's ok is true and a callback is
    /// given, a receipt in the reply is recorded in issuedGifts for the budget, and the callback
    /// gets true. Every other path ends with the final false.
    /// </summary>
    public IEnumerator CreateGift(JsonData gift, UnityAction<bool> callback)
    {
        string url = string.Format("{0}/guilds/gifts/create", RequestWrapper.baseUrl);
        string jsonAsStr = gift.ToJson();

        WWWForm prms = new WWWForm();
        prms.AddField("item", jsonAsStr);
        UnityWebRequest request = RequestWrapper.Post(url, prms);

        if (request != null && (request.responseCode <= 400 || request.responseCode >= 500))
        {
            yield return request.Send();

            if (request.isError)
            {
                Debug.LogWarning("[GuildManager] Cannot create gift " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
                if (response != null && response["ok"].IsBoolean)
                {
                    bool ok = (bool)response["ok"];
                    if (ok && callback != null)
                    {
                        if (response.Keys.Contains("receipt"))
                        {
                            JsonData receipt = response["receipt"];
                            GiftEntry entry = new GiftEntry();
                            entry.issued = DateTime.Now;
                            // The receipt id may come back as a double or as an int. A double is
                            // truncated to long (12.0 becomes 12), and an int is widened.
                            if (receipt["id"].IsDouble)
                            {
                                entry.giftId = (long)((double)receipt["id"]);
                            }
                            else
                            {
                                entry.giftId = (int)receipt["id"];
                            }
                            JsonData giftedItem = receipt["item"];
                            // The price is read the same way, so 4.5 stays 4.5 and an int 5
                            // becomes 5.0.
                            if (giftedItem["price"].IsDouble)
                            {
                                entry.price = (double)giftedItem["price"];
                            }
                            else
                            {
                                entry.price = (int)giftedItem["price"];
                            }
                            Instance.issuedGifts.Add(entry);
                        }
                        
                        if (callback != null)
                        {
                            callback.Invoke(true);
                        }
                        // Early exit so the trailing callback with false is not also called.
                        yield break;
                    }
                }
                else
                {
                    Debug.LogWarning("[GuildManager] Unexpected response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }

        if (callback != null)
        {
            callback.Invoke(false);
        }
    }

    /// <summary>
    /// Maps a server bonus name to an item type. Any name not listed, including an empty one, maps
    /// to Skill. A null argument throws, because Equals is called on it.
    /// </summary>
    public static ItemType GuildBonusTypeFromString(string rewardTypeString)
    {
        ItemType res = ItemType.Skill;
        if (rewardTypeString.Equals("tap_damage"))
        {
            res = ItemType.Weapon;
        }
        else if (rewardTypeString.Equals("life"))
        {
            res = ItemType.Armor;
        }
        else if (rewardTypeString.Equals("minion_damage"))
        {
            res = ItemType.Robot;
        }
        return res;
    }

    /// <summary>
    /// The display direction of the mapping: only Weapon, Armor and Robot get localised text, and
    /// Skill or any other type gets the literal "Unknown".
    /// </summary>
    public static string RewardStringFromItemType(ItemType iType)
    {
        switch (iType)
        {
            case ItemType.Weapon:    return Locale.GetString("TAP_DMG");
            case ItemType.Armor:     return Locale.GetString("LIFE");
            case ItemType.Robot:     return Locale.GetString("MINION_DMG");
        }
        return "Unknown";
    }

    /// <summary>
    /// Fetches the gifts waiting for this player and passes the parsed reply straight to
    /// activeGuild. A reply that cannot be parsed is passed on as it is.
    /// </summary>
    public IEnumerator GetGifts()
    {
        string url = string.Format("{0}/guilds/gifts", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null && (request.responseCode <= 400 || request.responseCode >= 500))
        {
            yield return request.Send();

            if (request.isError)
            {
                Debug.LogWarning("[GuildManager] Get gifts failed: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (activeGuild != null)
            {
                activeGuild.ParsePendingGifts(response);
            }
            else
            {
                Debug.LogWarning("[GuildManager] Gifts response received, but no active guild.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Redeems a gift by its id. The callback gets true only when the reply's ok is true, and false
    /// otherwise.
    /// </summary>
    public IEnumerator SpendGift(int giftId, UnityAction<bool> callback)
    {
        string url = string.Format("{0}/guilds/gifts/spend", RequestWrapper.baseUrl);
        WWWForm prms = new WWWForm();
        prms.AddField("id", giftId);
        UnityWebRequest request = RequestWrapper.Post(url, prms);

        if (request != null && (request.responseCode <= 400 || request.responseCode >= 500))
        {
            yield return request.Send();

            if (request.isError)
            {
                Debug.LogWarning("[GuildManager] Cannot claim gift " + request.error);
            }
            else
            {
                JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
                if (response != null && response["ok"].IsBoolean)
                {
                    bool ok = (bool)response["ok"];
                    if (ok && callback != null)
                    {
                        callback.Invoke(true);
                        yield break;
                    }
                }
                else
                {
                    Debug.LogWarning("[GuildManager] Unexpected response.");
                }
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }

        if (callback != null)
        {
            callback.Invoke(false);
        }
    }

    /// <summary>
    /// Adds up the prices of gifts issued within the last gift_limit_duration_days and checks that
    /// adding the new price stays at or under gift_maximum_budget. Example: with a budget of 100, a
    /// window of 1 day, and gifts of 30 (2 h ago) and 50 (3 days ago), the total spent is 30, so a
    /// price of 70 passes and 71 fails. With both config values at their default of 0, any positive
    /// price fails.
    /// </summary>
    public bool CheckGiftingBudget(double price)
    {
        int guild_max_budget = SwrveManager.Instance.GetGuildConfigParameter("gift_maximum_budget", 0);
        double gift_limit_duration_days = SwrveManager.Instance.GetGuildConfigParameter("gift_limit_duration_days", 0.0);
        double totalSpentBudget = 0.0;
        List<GiftEntry> issuedGiftsCopy = new List<GiftEntry>(Instance.issuedGifts);
        for (int i = 0; i < issuedGiftsCopy.Count; ++i)
        {
            DateTime at = issuedGiftsCopy[i].issued;
            at = at.AddDays(gift_limit_duration_days);
            // A gift whose issue time plus the window lies in the past no longer counts against
            // the budget.
            if (at < DateTime.Now)
            {
                continue;
            }
            totalSpentBudget += issuedGiftsCopy[i].price;
        }
        return totalSpentBudget + price <= guild_max_budget;
    }

    /// <summary>
    /// Fetches the gift receipts and passes the receipts array to CheckGuildGifts. A reply without
    /// that key is only logged.
    /// </summary>
    public IEnumerator GetGuildGiftReceipts()
    {
        string url = string.Format("{0}/guilds/gifts/receipts", RequestWrapper.baseUrl);
        UnityWebRequest request = RequestWrapper.Get(url);

        if (request != null)
        {
            yield return request.Send();

            if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
            {
                Debug.LogWarning("[GuildManager] Failed to get guild gift receipts: " + request.error);
                yield break;
            }

            JsonData response = RequestWrapper.GetResponse(request.downloadHandler.text);
            if (response != null && response.Keys.Contains("receipts"))
            {
                JsonData receipts = response["receipts"];
                CheckGuildGifts(receipts);
            }
            else
            {
                Debug.LogWarning("[GuildManager] Unexpected response.");
            }
        }
        else
        {
            Debug.LogWarning("[GuildManager] User not authenticated.");
        }
    }

    /// <summary>
    /// Finds receipts whose id is not yet in issuedGifts, records each one with its parsed time and
    /// price, and deducts their total from the player's credits in one step. Receipts already
    /// recorded are skipped, so running this again on the same list deducts nothing. Example: with
    /// receipt 7 already known and receipt 9 priced 20, only 9 is added, and credits fall by 20.
    /// </summary>
    void CheckGuildGifts(JsonData receipts)
    {
        double totalCreditsSpent = 0.0;
        // An empty array records nothing and deducts nothing.
        if (receipts.Count > 0)
        {
            for (int i = 0; i < receipts.Count; i++)
            {
                JsonData receipt = receipts[i];
                long giftId = 0L;
                if (receipt["id"].IsDouble)
                {
                    giftId = (long)((double)receipt["id"]);
                }
                else
                {
                    giftId = (int)receipt["id"];
                }
                bool found = false;
                for (int j = 0; j < issuedGifts.Count; j++)
                {
                    // A match by id means the gift is already counted, whether it came from
                    // CreateGift or from an earlier run of this method.
                    if (issuedGifts[j].giftId == giftId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    JsonData giftedItem = receipt["item"];
                    double itemPrice = 0.0;
                    // The price is read as a double or an int, the same way as in CreateGift.
                    if (giftedItem["price"].IsDouble)
                    {
                        itemPrice = (double)giftedItem["price"];
                    }
                    else
                    {
                        itemPrice = (int)giftedItem["price"];
                    }
                    totalCreditsSpent += itemPrice;
                    
                    GiftEntry entry = new GiftEntry();
                    try
                    {
                        // With AssumeUniversal and no AdjustToUniversal, the parsed GMT time comes
                        // back as local time. That keeps it comparable with DateTime.Now in
                        // CheckGiftingBudget. The day and month names are English on any device.
                        entry.issued = DateTime.ParseExact(receipt["gifted_at"].ToString(), "ddd, dd MMM yyyy HH:mm:ss 'GMT'", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
                    }
                    catch(Exception exc)
                    {
                        Debug.LogWarning("[CheckGuildGifts] Cannot parse issued date: " + exc.Message);
                        // A date that cannot be parsed falls back to now, which keeps that gift
                        // inside the budget window for the whole window length.
                        entry.issued = DateTime.Now;
                    }
                    entry.price = itemPrice;
                    entry.giftId = giftId;
                    Instance.issuedGifts.Add(entry);
                }
            }
        }
        // Only newly found gifts are deducted, with one deduction and one popup for the whole
        // batch.
        if (totalCreditsSpent > 0.0)
        {
            InventoryManager.Instance.totalCredits -= totalCreditsSpent;
            string title = Locale.GetString("GUILD_GIFTS_TITLE");
            // The localised message is formatted with the batch total.
            string message = Locale.GetString("CREDITS_SUBTRACT_MESSAGE_2", totalCreditsSpent);
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, true);
        }
    }
}
