/*
 * Drives the guild chat sub-screen. Awake binds to the active guild, spawns views for the chat
 * elements already loaded, and subscribes to chat and guild events that OnDestroy removes again.
 * SpawnEntry turns each chat element into a message view or a notification box under msgContainer.
 * Live messages are appended at the end, while older pages are inserted at the top above the
 * load-more row. Action boxes for join requests, boss hunt rewards and gifts are tracked in
 * pinnedEntries, and RefreshPinned moves them back to the bottom after every change. The player's
 * avatar opens a profile picker whose result is stored in GameManager and sent through
 * LoginManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChatScreen : IGuildSubScreen {
    public GameObject actionPrefab;
    public GameObject notifPrefab;
    public GameObject msgPrefab;

    public RectTransform msgContainer;
    public ProfileAvatarView playerAvatar;
    public InputField messageInput;
    public Button sendMessageButton;
    public Transform loadMore;
    public Button loadMoreBtn;
    public GameObject loadMoreImage;

    private Guild guild;
    /// <summary>
    /// Set once a ChatSentinel is spawned; after that no path shows the load-more button again.
    /// </summary>
    private bool fullChatDownloaded;
    /// <summary>
    /// True from OnRequestMoreMessages until OnPreviousMessagesLoaded; while set, OnNewMessage
    /// leaves the loading indicator and button untouched.
    /// </summary>
    private bool requestingMoreMessages;

    /// <summary>
    /// Action boxes kept at the bottom of the container, identified by their GameObject name
    /// ("PendingInvites", "BHReward", "Gift") so each handler can find and replace its own.
    /// </summary>
    private List<GameObject> pinnedEntries;

    public ProfileImagePicker profileEditor { get; protected set; }

    private void Awake() {
        pinnedEntries = new List<GameObject>();
        guild = GuildManager.Instance.activeGuild;

        guild.chat.SetLastSeenStamp(DateTime.UtcNow, true);
        guild.chat.onMessageAdded += OnNewMessage;
        guild.chat.onPreviousPageLoaded += OnPreviousMessagesLoaded;
        for(int i = 0; i < guild.chat.elements.Count; i++) {
            SpawnEntry(guild.chat.elements[i]);
        }
        // With nothing loaded yet, the loading indicator shows in place of the button until the
        // first OnNewMessage.
        if(guild.chat.elements.Count == 0) {
            loadMoreImage.SetActive(true);
            loadMoreBtn.gameObject.SetActive(false);
        }

        var avatarTransform = transform.Find("NewMessage/Scaler/ProfileAvatar").GetComponent<RectTransform>();
        playerAvatar = ProfileAvatarView.Spawn(avatarTransform);
        playerAvatar.Populate(GameManager.Instance.avatarId);
        playerAvatar.button.onClick.AddListener(OnProfilePressed);
        playerAvatar.button.enabled = true;

        guild.onGiftsChanged += OnGiftsUpdated;
        // Each guild handler is also called once right after subscribing, so the pinned boxes
        // match the current state on opening.
        OnGiftsUpdated();

        guild.onBossHuntRewardsChanged += OnBossHuntRewardsUpdated;
        OnBossHuntRewardsUpdated();

        guild.onPendingRequestChanged += OnPendingJoinRequestsChanged;
        OnPendingJoinRequestsChanged();
    }

    private void Update() {
        if(guild != null) {
            guild.chat.SetLastSeenStamp(DateTime.UtcNow, false);
        }
    }

    private void OnDestroy() {
        foreach(Transform child in msgContainer) {
            GameObject.Destroy(child.gameObject);
        }

        // Removing the handlers stops later guild and chat events from calling into this destroyed
        // screen.
        if(guild != null && guild.chat != null) {
            guild.chat.onMessageAdded -= OnNewMessage;
            guild.chat.onPreviousPageLoaded -= OnPreviousMessagesLoaded;

            guild.onGiftsChanged -= OnGiftsUpdated;
            guild.onBossHuntRewardsChanged -= OnBossHuntRewardsUpdated;
            guild.onPendingRequestChanged -= OnPendingJoinRequestsChanged;
        }
    }

    void OnNewMessage(IChatElement newMsg) {
        SpawnEntry(newMsg);

        // The spinner and button are only changed when no older page is outstanding, so a live
        // message cannot cancel a pending load.
        if(!requestingMoreMessages) {
            loadMoreImage.SetActive(false);
            if(!fullChatDownloaded) {
                loadMoreBtn.gameObject.SetActive(true);
            }
        }
    }

    void OnPreviousMessagesLoaded(List<IChatElement> messages) {
        // Reverse reorders the caller's list in place. Each entry is then moved to the top, so
        // [A,B,C] is processed as C, B, A and ends as A,B,C at the top, keeping the page's own
        // order.
        messages.Reverse();
        for(int i = 0; i < messages.Count; i++) {
            var go = SpawnEntry(messages[i]);
            go.transform.SetAsFirstSibling();
        }
        // The load-more row goes back above the page that was just inserted.
        loadMore.SetAsFirstSibling();

        loadMoreImage.SetActive(false);
        // An empty page, or a page that contained the sentinel, hides the button.
        if(messages.Count > 0 && !fullChatDownloaded) {
            loadMoreBtn.gameObject.SetActive(true);
        }
        else {
            loadMoreBtn.gameObject.SetActive(false);
        }

        requestingMoreMessages = false;
    }

    public GameObject SpawnEntry(IChatElement element) {
        GameObject boxRef = null;
        // A sentinel marks the start of the chat history, so no more pages can be loaded.
        if(element is ChatSentinel) {
            fullChatDownloaded = true;
            loadMoreBtn.gameObject.SetActive(false);
            boxRef = CreateNotificationBox(Locale.GetString("GUILD_CHAT_SENTINEL"));
        }
        else if(element is ChatMessage) {
            var msg = (ChatMessage)element;
            var newMsgGO = GameObject.Instantiate<GameObject>(msgPrefab, msgContainer);
            var chatMsg = newMsgGO.GetComponent<ChatMessageView>();
            chatMsg.Populate(msg);
            boxRef = newMsgGO;
        }
        else if(element is ChatGuildActivity) {
            var ga = (ChatGuildActivity)element;
            boxRef = CreateNotificationBox(ga.GetMessage());
        }
        else if(element is ChatBossHuntTierChange) {
            var bh = (ChatBossHuntTierChange)element;
            boxRef = CreateNotificationBox(bh.GetMessage(guild));
        }
        else if(element is ChatBossHuntEvent) {
            var bhe = (ChatBossHuntEvent)element;
            boxRef = CreateNotificationBox(bhe.GetMessage());
        }
        else if(element is ChatGuildGift) {
            var gg = (ChatGuildGift)element;
            boxRef = CreateNotificationBox(gg.GetMessage());
        }
        else if(element is ChatBossHuntStarted) {
            var bh = (ChatBossHuntStarted)element;
            boxRef = CreateNotificationBox(bh.GetMessage());
        }
        else {
            Debug.LogWarning("[ChatScreen] Unhandled element type.");
        }

        // New entries are instantiated after the pinned boxes, so the boxes are moved back to the
        // end after every spawn.
        RefreshPinned();

        return boxRef;
    }

    public void OnEditMessageEnded() {
        // The send button is only enabled while the input has text.
        sendMessageButton.interactable = messageInput.text.Length > 0;
    }

    public void OnSendMessage() {
        if(messageInput.text.Length == 0) {
            return;
        }

        guild.chat.PushMessage(messageInput.text);
        // Analytics receives the text before the input field is cleared.
        AnalyticsManager.Instance.SendGuildChatSentEvent(messageInput.text);
        messageInput.text = string.Empty;
    }

    public void OnRequestMoreMessages() {
        // The button stays hidden and the spinner shown until OnPreviousMessagesLoaded restores
        // them.
        loadMoreImage.SetActive(true);
        loadMoreBtn.gameObject.SetActive(false);
        guild.chat.FetchPreviousMessages();
        requestingMoreMessages = true;
    }
    #region Pinned-Entries

    public void OnPendingJoinRequestsChanged() {
        GameObject alreadyActiveGO = null;
        // At most one pending-requests box exists, and it is found by name.
        pinnedEntries.ForEach(x => {
            if(x.name == "PendingInvites") {
                alreadyActiveGO = x;
            }
        });
        if(alreadyActiveGO != null) {
            // An existing box is kept unchanged while requests remain, since its title does not
            // include the count.
            if(guild.pendingRequests.Count == 0) {
                pinnedEntries.Remove(alreadyActiveGO);
                GameObject.Destroy(alreadyActiveGO);
                return;
            }
        }
        else {
            if(guild.pendingRequests.Count > 0) {
                var title = Locale.GetString("GUILD_CHAT_PENDING_REQUESTS");
                var action = Locale.GetString("OK_TEXT");
                UnityEngine.Events.UnityAction callback = () => {
                    GuildPendingJoinRequests.Spawn(guild);
                };
                var entry = CreateActionBox(title, action, callback);
                entry.name = "PendingInvites";
            }
        }
        RefreshPinned();
    }

    public void OnBossHuntRewardsUpdated() {
        // Removes every box named "BHReward"; there is one box per pending reward.
        UnityEngine.Events.UnityAction removeEntries = () => {
            var toDelete = new List<GameObject>();
            pinnedEntries.ForEach(x => {
                if(x.name == "BHReward") {
                    toDelete.Add(x);
                }
            });
            toDelete.ForEach(x => {
                pinnedEntries.Remove(x);
                GameObject.Destroy(x);
            });
        };

        removeEntries();

        for(int i = 0; i < guild.pendingRewards.Count; i++) {
            var bhReward = guild.pendingRewards[i];
            var title = Locale.GetString("GUILD_MESSAGE_BH_PINNED", bhReward.GetRewardTier(), bhReward.shards);
            var action = Locale.GetString("OK_TEXT");
            // Pressing any reward box clears all reward boxes, consumes that box's reward, and
            // rebuilds the boxes from the rewards that remain. bhReward is declared inside the
            // loop, so each callback captures its own reward.
            UnityEngine.Events.UnityAction callback = () => {
                removeEntries();
                guild.ConsumePendingReward(bhReward);
                OnBossHuntRewardsUpdated();
            };
            var entry = CreateActionBox(title, action, callback);
            entry.name = "BHReward";
        }

        RefreshPinned();
    }

    public void OnGiftsUpdated() {
        // Same removal pattern as the rewards, but only a single gift box is shown, however many
        // gifts are pending.
        UnityEngine.Events.UnityAction removeEntries = () => {
            var toDelete = new List<GameObject>();
            pinnedEntries.ForEach(x => {
                if(x.name == "Gift") {
                    toDelete.Add(x);
                }
            });
            toDelete.ForEach(x => {
                pinnedEntries.Remove(x);
                GameObject.Destroy(x);
            });
        };

        removeEntries();

        // Gift entries are removed first, then one box is added if any gifts remain, so repeated
        // calls never stack boxes.
        if(guild.pendingGifts.Count > 0) {

            var title = Locale.GetString("GUILD_GIFTS_PENDING");
            var action = Locale.GetString("OK_TEXT");
            UnityEngine.Events.UnityAction callback = () => {
                GuildPendingGifts.Spawn(guild);
            };
            var entry = CreateActionBox(title, action, callback);
            entry.name = "Gift";
        }
        RefreshPinned();
    }

    private void RefreshPinned() {
        // Walking the list in order keeps the pinned boxes at the bottom in their creation order.
        for(int i = 0; i < pinnedEntries.Count; i++) {
            var entry = pinnedEntries[i];
            entry.transform.SetAsLastSibling();
        }
    }

    #endregion
    private void OnProfilePressed() {
        var nickname = GameManager.Instance.nickname;
        var avatarId = GameManager.Instance.avatarId;
        // profileEditor stays set while the picker is open, and GuildHudStack's back-key handling
        // checks it.
        profileEditor = ProfileImagePicker.Spawn(nickname, avatarId, OnProfileChanged);
    }

    private void OnProfileChanged(string newName, string newArmorId, Sprite newImage) {
        // The profile update request is only sent when the name or armor changed, but the avatar
        // is refreshed either way.
        if(newArmorId != GameManager.Instance.avatarId || newName != GameManager.Instance.nickname) {
            GameManager.Instance.nickname = newName;
            GameManager.Instance.avatarId = newArmorId;
            LoginManager.Instance.RequestUpdateProfile();
        }
        playerAvatar.Populate(newArmorId);
        playerAvatar.button.enabled = true;

        // Clearing the reference lets the back key close the guild screen again.
        profileEditor = null;
    }

    #region Subentries
    GameObject CreateNotificationBox(string text) {
        var go = GameObject.Instantiate<GameObject>(notifPrefab, msgContainer);
        var textComp = go.transform.Find("Text").GetComponent<Text>();
        textComp.text = text;

        var rt = go.GetComponent<RectTransform>();
        // The text's height is only known after layout, so the box is sized at the end of the
        // frame.
        StartCoroutine(ResizeNextFrame(rt, textComp));

        return go;
    }

    IEnumerator ResizeNextFrame(RectTransform rt, Text text) {
        yield return new WaitForEndOfFrame();

        var sizeDelta = rt.sizeDelta;
        // The box is 20 taller than its text: text 56 tall gives a box 76 tall.
        sizeDelta.y = text.GetComponent<RectTransform>().rect.height + 20;
        rt.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// A null callback leaves the button disabled. Boxes are added to pinnedEntries unless
    /// autoAddAsPinned is false; every call in this class uses the default.
    /// </summary>
    GameObject CreateActionBox(string text, string action, UnityAction callback, bool autoAddAsPinned = true) {
        var go = GameObject.Instantiate<GameObject>(actionPrefab, msgContainer);
        var labelText = go.transform.Find("Label").GetComponent<Text>();
        labelText.text = text;

        var button = go.transform.Find("SeeButton").GetComponent<Button>();
        if(callback != null) {
            button.onClick.AddListener(callback);
        }
        else {
            button.interactable = false;
        }
        var buttonText = go.transform.Find("SeeButton/Text").GetComponent<Text>();
        buttonText.text = action;

        if(autoAddAsPinned) {
            pinnedEntries.Add(go);
        }
        return go;
    }
    #endregion
}
