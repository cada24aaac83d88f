/*
 * Shows one chat message as a bubble whose height follows its text. Populate fills the message,
 * sizes the bubble, and picks the nickname, avatar and role from the active guild's member list.
 * Start then sets the bubble width to the parent's width minus 60. Update resizes the bubble again
 * whenever the text's preferred height differs from the cached value. For the local user's own
 * messages, the view subscribes to the login manager's profile-changed event so that the name and
 * avatar follow later edits, and OnDestroy removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageView : MonoBehaviour {
    private ChatMessage cm;
    public HorizontalLayoutGroup layoutGroup;
    public RectTransform bubble;
    public Text nickname;
    public Text message;
    public Text role;
    public ProfileAvatarView avatar;
    /// <summary>
    /// Preferred text height at the last resize; Update compares against it so the bubble is only
    /// resized when the text layout actually changes.
    /// </summary>
    private float cachedTextHeight;

    private void Awake() {
        // Awake runs during Instantiate for an active object, so the avatar exists by the time
        // ChatScreen calls Populate right after instantiating.
        var avatarTransform = transform.Find("Bubble/ProfileAvatar").GetComponent<RectTransform>();
        avatar = ProfileAvatarView.Spawn(avatarTransform);
    }

    private void Start() {
        // Set bubble width to parent's width minus margin
        var requiredSize = bubble.sizeDelta;
        var availableWidth = transform.parent.GetComponent<RectTransform>().rect.width;
        // For example, a parent 1000 wide gives a bubble 940 wide.
        requiredSize.x = availableWidth - 60f;
        bubble.sizeDelta = requiredSize;
    }

    public void Populate(ChatMessage cm) {
        this.cm = cm;
        message.text = cm.message;

        // Rebuilding both layouts now makes message.preferredHeight reflect the new text before
        // ResizeBubble reads it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(bubble);
        LayoutRebuilder.ForceRebuildLayoutImmediate(message.rectTransform);

        ResizeBubble();

        var guild = GuildManager.Instance.activeGuild;
        if(guild != null) {
            var member = guild.GetMemberById(cm.userId);
            if(member != null) {
                // The local player's entry uses GameManager's current avatar and nickname rather
                // than the guild's stored copy.
                if(member.userID == MultiplayerManager.Instance.userID) {
                    avatar.Populate(GameManager.Instance.avatarId);
                    nickname.text = GameManager.Instance.nickname;
                    nickname.color = new Color(0, 137f / 255, 29f / 255);
                }
                else {
                    avatar.Populate(member.armorId);
                    nickname.text = member.nickname;
                }

                role.text = Guild.RoleAsString(member.role);
            }
            else {
                nickname.text = cm.userName;
                avatar.Populate("Generic Armor 1");
                role.text = "Leaver";
            }
        }
        else {
            avatar.Populate("Generic Armor 1");
            role.text = string.Empty;
        }

        // OnDestroy checks the same condition, so the subscription is only removed for views that
        // added it.
        if(cm.userId == MultiplayerManager.Instance.userID) {
            LoginManager.Instance.onPlayerProfileChanged += OnProfileChanged;
        }
    }

    private void OnDestroy() {
        if(cm.userId == MultiplayerManager.Instance.userID) {
            LoginManager.Instance.onPlayerProfileChanged -= OnProfileChanged;
        }
    }

    private void Update() {
        if(cachedTextHeight != message.preferredHeight) {
            ResizeBubble();
        }
    }

    void OnProfileChanged() {
        // A null or empty nickname falls back to the placeholder name.
        if(GameManager.Instance.nickname != null && GameManager.Instance.nickname.Length > 0) {
            nickname.text = GameManager.Instance.nickname;
        }
        else {
            nickname.text = "Unnamed Tapper";
        }
        avatar.Populate(GameManager.Instance.avatarId);
    }

    void ResizeBubble() {
        cachedTextHeight = message.preferredHeight;
        // Height is at least 200, otherwise the text height plus 100: text 80 tall gives 200, text
        // 150 tall gives 250.
        var newHeight = Mathf.Max(200, cachedTextHeight + 100);

        var newSize = bubble.sizeDelta;
        newSize.y = newHeight;
        bubble.sizeDelta = newSize;
    }
}
