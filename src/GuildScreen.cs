/*
 * Guild modal window that shows one sub-screen at a time (chat, battle, members, leaderboards or
 * info), chosen by a group of toggles. Only one GuildScreen exists at a time, reachable through
 * Instance: Spawn closes any open one, binds the guild, turns on the matching toggle and builds
 * the sub-screen through OnMenuButton. Each frame, Update switches sub-screens when another toggle
 * is turned on. It closes the window when no toggle is active, when there is no internet
 * connection or when the device time is judged tampered.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildScreen : ModalWindow
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static GuildScreen Instance { get; protected set; }
    public Guild guild { get; protected set; }

    enum GuildView
    {
        None,
        Chat,
        Battle,
        Members,
        Leaderboards,
        Info
    }

    public RectTransform subScreenContainer = null;
    public ToggleGroup buttonGroup = null;
    public Toggle      chatButton = null;
    public Toggle      battleButton = null;
    public Toggle      membersButton = null;
    public Toggle      leaderboardButton = null;
    public Toggle      infoButton = null;

    /// <summary>
    /// Starts as null, so the first OnMenuButton call never matches it and does not close the
    /// window.
    /// </summary>
    private string screenId;
    private IGuildSubScreen    subScreen = null;
    GuildView currentViewType;

    public static GuildScreen Spawn(Guild guild)
    {
        return Spawn(guild, "chat");
    }

    public static GuildScreen Spawn(Guild guild, string screenId)
    {
        // OnCloseButton uses DestroyImmediate, so the old window's OnDestroy clears Instance
        // before the new window's Awake sets it. If no level is current, closing the old window
        // also starts single-player play.
        if (Instance != null)
        {
            Instance.OnCloseButton();
        }

        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/GuildScreen");
        GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);

        GuildScreen guildScreen = instance.GetComponent<GuildScreen>();
        guildScreen.Bind(guild);

        // The toggle is turned on before OnMenuButton sets currentViewType, so the next Update
        // finds the views already in sync and does not rebuild the sub-screen.
        if (screenId == "chat")
        {
            guildScreen.chatButton.isOn = true;
        }
        else if (screenId == "battle")
        {
            guildScreen.battleButton.isOn = true;
        }
        else if (screenId == "members")
        {
            guildScreen.membersButton.isOn = true;
        }
        else if (screenId == "leaderboards")
        {
            guildScreen.leaderboardButton.isOn = true;
        }
        else if (screenId == "info")
        {
            guildScreen.infoButton.isOn = true;
        }
        else
        {
            Debug.LogWarning("[GuildScreen] Unhandled screen id: " + screenId);
        }

        guildScreen.OnMenuButton(screenId);

        return guildScreen;
    }

    void Awake()
    {
        Instance = this;

        GuildHudStack.BindScreen(this);

        GameplayScene.Instance.AddModalWindow(this);

        Rect safeArea = GraphicsManager.Instance.GetSafeArea();
        // The toggle bar is shifted only for safe-area offsets above 10; for example, an offset of
        // 44 raises it by 24 (44 − 20).
        if (safeArea.y > 10.0f)
        {
            buttonGroup.transform.localPosition = new Vector2(buttonGroup.transform.localPosition.x, buttonGroup.transform.localPosition.y + safeArea.y - 20);
        }

        // fetch all the juicy guild data available
        GuildManager.Instance.RefreshBossHunt(false);
    }
    
    void Update()
    {
        // The else-if chain switches at most one sub-screen per frame, checking the toggles in
        // chat-to-info order.
        if (chatButton.isOn && currentViewType != GuildView.Chat)
        {
            OnMenuButton("chat");
        }
        else if (battleButton.isOn && currentViewType != GuildView.Battle)
        {
            OnMenuButton("battle");
        }
        else if (membersButton.isOn && currentViewType != GuildView.Members)
        {
            OnMenuButton("members");
        }
        else if (leaderboardButton.isOn && currentViewType != GuildView.Leaderboards)
        {
            OnMenuButton("leaderboards");
        }
        else if (infoButton.isOn && currentViewType != GuildView.Info)
        {
            OnMenuButton("info");
        }

        // The loop only checks whether the group has any active toggle; if the user turns off the
        // last one, the window closes.
        bool anyToggle = false;
        foreach (UnityEngine.UI.Toggle t in buttonGroup.ActiveToggles())
        {
            anyToggle = true;
        }

        if (!anyToggle)
        {
            OnCloseButton();
            return;
        }

        // Connectivity and time tampering are checked every frame, so losing either one while the
        // window is open shows an error window and closes the screen.
        if (!NetworkWatcher.Instance.hasInternet)
        {
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);

            OnCloseButton();
            return;
        }

        if (NetworkWatcher.Instance.IsTimeTampered())
        {
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true);

            OnCloseButton();
            return;
        }
    }

    private void OnDestroy()
    {
        Instance = null;

        GuildHudStack.UnbindScreen(this);
        // Any exception from DestroyModalWindow is swallowed so the rest of the teardown is not
        // stopped by it.
        try
        {
            GameplayScene.Instance.DestroyModalWindow(this);
        }
        catch (System.Exception)
        {
        }
    }

    public void Bind(Guild guild)
    {
        this.guild = guild;
    }

    void OnChatScreen()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Chat/ChatScreen");
        GameObject instance = Instantiate(prefab, subScreenContainer);
        ChatScreen subScreen = instance.GetComponent<ChatScreen>();

        this.subScreen = subScreen;
    }

    void OnMembersScreen()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Members/MembersScreen");
        GameObject instance = Instantiate(prefab, subScreenContainer);
        MembersScreen subScreen = instance.GetComponent<MembersScreen>();

        this.subScreen = subScreen;
    }

    void OnLeaderboardsScreen()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Leaderboard/LeaderboardsScreen");
        GameObject instance = Instantiate(prefab, subScreenContainer);
        LeaderboardScreen subScreen = instance.GetComponent<LeaderboardScreen>();

        this.subScreen = subScreen;
    }

    void OnInfoScreen()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Info/InfoScreen");
        GameObject instance = Instantiate(prefab, subScreenContainer);
        InfoScreen subScreen = instance.GetComponent<InfoScreen>();

        this.subScreen = subScreen;
    }

    void OnChallengeScreen()
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Challenge/ChallengeScreen");
        GameObject instance = Instantiate(prefab, subScreenContainer);
        ChallengeScreen subScreen = instance.GetComponent<ChallengeScreen>();

        this.subScreen = subScreen;
    }

    public void OnMenuButton(string newScreenId)
    {
        // Asking for the sub-screen that is already shown closes the whole window instead of
        // reloading it.
        if (screenId == newScreenId)
        {
            OnCloseButton();
            return;
        }

        // kill current subscreen
        if (subScreen != null)
        {
            // Destroy is deferred, so the old sub-screen remains until the end of the frame while
            // the new one is created.
            Destroy(subScreen.gameObject);
        }

        if (newScreenId == "chat")
        {
            currentViewType = GuildView.Chat;
            OnChatScreen();
        }
        else if (newScreenId == "battle")
        {
            currentViewType = GuildView.Battle;
            OnChallengeScreen();
        }
        else if (newScreenId == "members")
        {
            currentViewType = GuildView.Members;
            OnMembersScreen();
        }
        else if (newScreenId == "leaderboards")
        {
            currentViewType = GuildView.Leaderboards;
            OnLeaderboardsScreen();
        }
        else if (newScreenId == "info")
        {
            currentViewType = GuildView.Info;
            OnInfoScreen();
        }
        else
        {
            Debug.LogWarning("[GuildScreen] Unknown screen id: " + newScreenId);
        }

        if (subScreen != null)
        {
            // Bind gives the new sub-screen its parent GuildScreen, which it uses to read the
            // guild.
            subScreen.Bind(this);
        }

        // The id is stored even when it is unknown.
        screenId = newScreenId;
    }

    //Use this to return the internal class. from HUD call GuildScreen.Instance.GetSubScreen<ChatScreen>()
    public static T GetSubScreen<T>() where T : IGuildSubScreen
    {
        // Returns null when no GuildScreen is open.
        if (Instance == null)
        {
            return default(T);
        }

        try
        {
            // If the current sub-screen is of another type, the cast throws InvalidCastException,
            // which is caught, and null is returned instead.
            return (T)Instance.subScreen;
        }
        catch (System.Exception)
        {
            return default(T);
        }
    }

    public void OnCloseButton()
    {
        // The window is destroyed at once rather than at the end of the frame, so OnDestroy clears
        // Instance before this method returns.
        DestroyImmediate(gameObject);

        // If no level is current, single-player play is started after the window closes.
        if (GameManager.Instance.currentLevel == null)
        {
            GameManager.Instance.PlaySinglePlayer();
        }
    }
}
