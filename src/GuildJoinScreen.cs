/*
 * Guild discovery popups. FindGuild searches guilds by name and RecommendedGuilds pages through
 * suggested guilds. Each one asks GuildManager for data through a coroutine, hides its container
 * behind a loading indicator while waiting, and then fills the container with GuildThumbSmall
 * entries. Tapping an entry opens a GuildInfoPanel, which shows the guild's details and member
 * list and sends a join or apply request through GuildManager.JoinGuild. FindGuild sets
 * GuildManager.joinFromSearch to true when enabled and RecommendedGuilds sets it to false, so the
 * flag follows whichever list popup was enabled last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FindGuild : BaseGuildPopup
{
    public GameObject entryPrefab;

    public GameObject loading;
    public RectTransform container;
    public InputField guildName;
    public Button searchButton;

    Coroutine activeRequest = null;

    /// <summary>
    /// Loads the prefab from Resources and instantiates it under the gameplay UI root, so the
    /// prefab must carry a FindGuild component or this returns null.
    /// </summary>
    public static FindGuild Spawn()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Join/FindGuild");
        GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);

        FindGuild p = instance.GetComponent<FindGuild>();
        return p;
    }

    public void OnEnable()
    {
        GuildManager.Instance.joinFromSearch = true;
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the removed entries are still children
    /// of the container for the rest of the current frame.
    /// </summary>
    public void Clean()
    {
        foreach (Transform child in container)
        {
            Destroy(child.gameObject);
        }
    }

    public void AppendGuild(Guild g)
    {
        // The entry prefab must have a GuildThumbSmall component, because Populate is called on it
        // straight away.
        GameObject instance = Instantiate(entryPrefab, container);
        GuildThumbSmall t = instance.GetComponent<GuildThumbSmall>();
        t.Populate(g);
    }

    public void OnSearchGuild()
    {
        // An empty field starts no request and leaves the button as it is; a field of only spaces,
        // such as " " with Length 1, still starts a search.
        if (guildName.text.Length > 0)
        {
            // The button stays disabled until OnGuildsRetrieved turns it back on, so the button
            // cannot start a second search while one is pending.
            searchButton.interactable = false;
            Clean();
            container.gameObject.SetActive(false);
            loading.gameObject.SetActive(true);

            // The coroutine runs on this popup, so destroying the popup stops it and the callback
            // is then not called.
            StartCoroutine(GuildManager.Instance.FindGuild(guildName.text, OnGuildsRetrieved));
        }
    }

    /// <summary>
    /// Whatever the result, the container, loading indicator and button are restored afterwards; an
    /// empty list just leaves the container empty.
    /// </summary>
    public void OnGuildsRetrieved(List<Guild> guilds)
    {
        // if list is null... there was an error => don't show the thing
        if (guilds != null)
        {
            for (int i = 0; i < guilds.Count; i++)
            {
                AppendGuild(guilds[i]);
            }
        }

        container.gameObject.SetActive(true);
        loading.gameObject.SetActive(false);
        searchButton.interactable = true;
    }
}

public class GuildInfoPanel : BaseGuildPopup
{
    public GameObject memberEntryPrefab;

    public Image banner;
    public Image shield;
    public Text  guildName;
    public Text  memberCount;

    public GameObject infoParent;
    public Text description;
    public Text leaderName;
    public Text guildPower;
    public Text privacy;
    public Text lvlRequirement;
    public Text[] guildBonuses;

    public GameObject membersParent;
    public RectTransform container;

    public GameObject loadingParent;

    public Text switchView;
    public Text joinApplyGuild;

    /// <summary>
    /// Captured in Awake, so it holds the player's active guild as it was when the panel was
    /// created.
    /// </summary>
    private Guild initialPlayerGuild;

    Guild guild;
    bool  displayInfo = true;

    /// <summary>
    /// Awake runs inside Instantiate, before guild is assigned below, and every label is then
    /// filled from g in one pass.
    /// </summary>
    public static GuildInfoPanel Spawn(Guild g)
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Join/GuildInfoPanel");
        GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);

        GuildInfoPanel p = instance.GetComponent<GuildInfoPanel>();
        p.guild = g;

        p.banner.sprite = GuildResources.GetBanner(g.bannerId);
        p.shield.sprite = GuildResources.GetShield(g.shieldId);
        p.guildName.text = g.name;
        // Shown as current over maximum; for example, 12 members with a maximum of 30 gives
        // "12/30".
        p.memberCount.text = g.memberCount + "/" + Guild.maxMemberCount;
        p.description.text = g.description;
        GuildMember leader = g.GetLeader();
        if(leader != null)
        {
            p.leaderName.text = g.GetLeader().nickname;
        }
        else
        {
            p.leaderName.text = Locale.GetString("ELEM_NONE");
        }
        
        p.guildPower.text = g.totalPower + string.Empty;
        p.privacy.text = g.privacy == Guild.Privacy.Open ? Locale.GetString("GUILD_PRIVACY_OPEN") : Locale.GetString("GUILD_PRIVACY_CLOSED");
        p.lvlRequirement.text = g.levelRequirement + string.Empty;

        // Member rows are built now even though the members view stays hidden until OnSwitchView
        // shows it.
        for(int i = 0; i < g.members.Count; i++)
        {
            p.AppendMember(g.members[i]);
        }

        p.switchView.text = Locale.GetString("GUILD_VIEW_MEMBERS");

        Guild localGuild = GuildManager.Instance.activeGuild;
        // If the panel shows the player's own active guild, the join button's parent is hidden.
        // Otherwise an open guild offers Join, a closed guild not yet applied to offers Apply, and
        // a closed guild already applied to shows a disabled button. The Button component sits on
        // the label's parent.
        if(localGuild == null || localGuild.id != g.id)
        {
            if(g.privacy == Guild.Privacy.Open)
            {
                p.joinApplyGuild.text = Locale.GetString("GUILD_JOIN");
            }
            else if(g.alreadyApplied == false)
            {
                p.joinApplyGuild.text = Locale.GetString("GUILD_APPLY");
            }
            else
            {
                p.joinApplyGuild.text = Locale.GetString("GUILD_ALREADY_APPLIED");
                p.joinApplyGuild.transform.parent.GetComponent<Button>().interactable = false;
            }
        } 
        else
        {
            p.joinApplyGuild.transform.parent.gameObject.SetActive(false);
        }

        // The first three ItemType values are obtained by casting 0, 1 and 2, so guildBonuses
        // needs at least three entries; for example, a bonus of 5 shows "5%".
        for (int i = 0; i < 3; i++)
        {
            ItemType iType = (ItemType)i;
            p.guildBonuses[i].text = string.Format("{0}%", g.GetGuildBonusForType(iType));
        }

        return p;
    }

    protected override void Awake()
    {
        base.Awake();

        initialPlayerGuild = GuildManager.Instance.activeGuild;
    }

    /// <summary>
    /// The child objects are looked up by the names "Nickname", "Role", "MaxLevel" and
    /// "ProfileAvatar"; if one is missing, Find returns null and the GetComponent call throws.
    /// </summary>
    void AppendMember(GuildMember member)
    {
        GameObject instance = Instantiate(memberEntryPrefab, container);
        instance.transform.Find("Nickname").GetComponent<Text>().text = member.nickname;
        instance.transform.Find("Role").GetComponent<Text>().text = Guild.RoleAsString(member.role);
        // For example, maxLevel 42 shows as "Level" with "42" on the next line.
        instance.transform.Find("MaxLevel").GetComponent<Text>().text = "Level\n" + member.maxLevel;

        RectTransform avatarParent = instance.transform.Find("ProfileAvatar").GetComponent<RectTransform>();
        ProfileAvatarView avatarView = ProfileAvatarView.Spawn(avatarParent);
        avatarView.Populate(member.armorId, false);
    }

    /// <summary>
    /// The label always names the view the button will switch to, and displayInfo is flipped only
    /// after the views change so it records which view is now visible.
    /// </summary>
    public void OnSwitchView()
    {
        if (displayInfo == true)
        {
            switchView.text = Locale.GetString("GUILD_VIEW_INFO");

            infoParent.SetActive(false);
            membersParent.SetActive(true);
        }
        else
        {
            switchView.text = Locale.GetString("GUILD_VIEW_MEMBERS");

            infoParent.SetActive(true);
            membersParent.SetActive(false);
        }

        displayInfo = !displayInfo;
    }

    public void OnTryJoin()
    {
        GameManager gm = GameManager.Instance;
        int playerLvl = gm.GetDisplayLevelForBountyLevel(gm.maxBountyLevelReached, -1);
        // The player's display level comes from the highest bounty level reached; below the
        // guild's requirement, an error window is shown and no request is sent.
        if(playerLvl < guild.levelRequirement)
        {
            string title = Locale.GetString("GUILD_ERROR_LVL_REQUIREMENT_TITLE");
            string message = Locale.GetString("GUILD_ERROR_LVL_REQUIREMENT");
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, true, null);
            return;
        }

        // Rate limit on joins: the interval is stored in seconds and shown in hours, so 86400
        // becomes 24.0; a limit of one uses the singular message, any other limit uses the plural
        // message that includes the count.
        if(GuildManager.Instance.GetNbJoinsLastDay() >= GuildManager.Instance.maxJoinPerDay)
        {
            double timeBeforeJoinHours = (GuildManager.Instance.intervalForMaxJoin / 3600.0);
            if (GuildManager.Instance.maxJoinPerDay == 1)
            {
                GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR"), Locale.GetString("JOIN_GUILD_ONCE", timeBeforeJoinHours), true, null);
            }
            else
            {
                GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR"), Locale.GetString("JOIN_GUILD_MULTIPLE", GuildManager.Instance.maxJoinPerDay, timeBeforeJoinHours), true, null);
            }
            return;
        }

        // Everything except the loading indicator is hidden while the request runs; OnGuildJoined
        // brings the views back if the request fails.
        loadingParent.SetActive(true);
        infoParent.SetActive(false);
        membersParent.SetActive(false);
        switchView.transform.parent.gameObject.SetActive(false);
        joinApplyGuild.transform.parent.gameObject.SetActive(false);

        GuildManager gMgr = GuildManager.Instance;
        // The coroutine runs on GuildManager rather than on this panel, so it is not stopped when
        // the panel is destroyed.
        gMgr.StartCoroutine(gMgr.JoinGuild(guild, OnGuildJoined));
    }

    /// <summary>
    /// When the request succeeds and the returned guild is this one, the player is now a member:
    /// all popups are cleared and the GuildScreen opens. Any other success (for example a closed
    /// guild) clears the popups and shows the request-sent message. On failure, the view that was
    /// visible before (chosen by displayInfo) and both buttons are shown again.
    /// </summary>
    public void OnGuildJoined(Guild joinedGuild, bool success)
    {
        if(success)
        {
            if(joinedGuild != null && joinedGuild.id == this.guild.id)
            {
                GuildHudStack.ClearAllPopups();

                GuildScreen.Spawn(joinedGuild);
            }
            else
            {
                GuildHudStack.ClearAllPopups();

                string title = Locale.GetString("GUILD_MESSAGE_REQUEST_TITLE");
                string message = Locale.GetString("GUILD_MESSAGE_REQUEST_CONTENT");
                GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, true, null);
            }
        }
        else
        {
            loadingParent.SetActive(false);

            if(displayInfo)
            {
                infoParent.SetActive(true);
            }
            else
            {
                membersParent.SetActive(true);
            }

            switchView.transform.parent.gameObject.SetActive(true);
            joinApplyGuild.transform.parent.gameObject.SetActive(true);
        }
    }
}

public class GuildThumbSmall : MonoBehaviour
{
    public Image banner;
    public Image shield;
    public Text guildName;
    public Text levelRequirement;
    public GameObject privateOn;
    public GameObject privateOff;
    public Text occupancy;

    public void Populate(Guild g)
    {
        guildName.text = g.name.ToUpper();
        banner.sprite = GuildResources.GetBanner(g.bannerId);
        shield.sprite = GuildResources.GetShield(g.shieldId);

        // The level text is wrapped in rich-text colour tags; a requirement of 0 shows the
        // localized "none" string instead of a number.
        string levelText = "<color=yellow>";
        if (g.levelRequirement == 0)
        {
            levelText += Locale.GetString("ELEM_NONE");
        }
        else
        {
            levelText += string.Empty + g.levelRequirement;
        }
        levelText += "</color>";

        levelRequirement.text = Locale.GetString("GUILD_THUMB_REQUIREMENT", levelText);

        // Only Open and Closed are handled; any other value logs a warning and leaves both privacy
        // indicators as they were.
        if (g.privacy == Guild.Privacy.Open)
        {
            privateOff.SetActive(true);
            privateOn.SetActive(false);
        }
        else if (g.privacy == Guild.Privacy.Closed)
        {
            privateOff.SetActive(false);
            privateOn.SetActive(true);
        }
        else
        {
            Debug.LogWarning("Unhandled privacy type: " + g.privacy);
        }

        // For example, 12 members with a maximum of 30 gives "<color=yellow>12</color>/30", so
        // only the current count is coloured.
        string memberCount = "<color=yellow>" + g.memberCount + "</color>";
        occupancy.text = memberCount + "/" + Guild.maxMemberCount;

        Button buttonGuild = GetComponent<Button>();
        // The lambda captures g, so a click opens the info panel for the guild this thumbnail was
        // last populated with.
        buttonGuild.onClick.AddListener
        (
            () =>
            {
                GuildInfoPanel.Spawn(g);
            }
        );
    }
}

public class RecommendedGuilds : BaseGuildPopup
{
    public GameObject entryPrefab;
    public GameObject loading;
    public RectTransform container;
    public Button moreGuildsBtn;

    /// <summary>
    /// Set from each response; when it is true, the "more guilds" button is hidden because the
    /// server has no further pages.
    /// </summary>
    bool recommendedAllGuilds = false;
    /// <summary>
    /// Paging cursor: it is empty for the first request and replaced by the nextHash of each
    /// response, so each call asks for the page after the previous one.
    /// </summary>
    string cursorHash = string.Empty;

    public static RecommendedGuilds Spawn()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Join/RecommendedGuilds");
        GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);

        RecommendedGuilds p = instance.GetComponent<RecommendedGuilds>();
        return p;
    }

    public void OnEnable()
    {
        GuildManager.Instance.joinFromSearch = false;
    }

    /// <summary>
    /// The first page is requested as soon as the popup starts, with no user action needed.
    /// </summary>
    private void Start()
    {
        OnMoreGuilds();
    }

    public void AppendGuild(Guild g)
    {
        GameObject instance = Instantiate(entryPrefab, container);
        GuildThumbSmall t = instance.GetComponent<GuildThumbSmall>();
        t.Populate(g);
    }

    public void Clean()
    {
        foreach (Transform child in container)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Each page replaces the entries shown before instead of adding to them, and the button stays
    /// disabled until the response arrives.
    /// </summary>
    public void OnMoreGuilds()
    {
        Clean();
        container.gameObject.SetActive(false);
        loading.gameObject.SetActive(true);
        moreGuildsBtn.interactable = false;

        StartCoroutine(GuildManager.Instance.GetRecommendedGuilds(cursorHash, OnGuildsRetrieved));
    }

    public void OnGuildsRetrieved(List<Guild> guilds, string nextHash, bool noMoreRecommendations)
    {
        recommendedAllGuilds = noMoreRecommendations;
        cursorHash = nextHash;

        // Count is read without a null check, so the callback is expected to receive a list, which
        // may be empty.
        for (int i = 0; i < guilds.Count; i++)
        {
            AppendGuild(guilds[i]);
        }

        container.gameObject.SetActive(true);
        loading.gameObject.SetActive(false);
        moreGuildsBtn.interactable = true;

        if(recommendedAllGuilds)
        {
            moreGuildsBtn.gameObject.SetActive(false);
        }
        else
        {
            moreGuildsBtn.gameObject.SetActive(true);
        }
    }
}
