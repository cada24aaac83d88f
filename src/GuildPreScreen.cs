/*
 * Runs the guild entry popup shown to a player without a guild screen open. Awake picks one of
 * three states: locked below the unlock level, loading while the guild manager is not ready, or
 * unlocked with the join, create and find buttons. The loading state runs HandleLogin, which waits
 * for authentication and logs in if needed, and closes on a ban. It then waits for the guild
 * manager and opens the guild screen if a guild is active, otherwise it shows the unlocked or
 * locked state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuildPreScreen : BaseGuildPopup {
    public GameObject loadingParent;
    public GameObject lockedParent;
    public GameObject unlockedParent;

    public static GuildPreScreen Spawn() {
        var prefab = Resources.Load<GameObject>("Hud/Guilds/GuildPreScreen");
        var go = GameObject.Instantiate<GameObject>(prefab, GameplayScene.Instance.uiRoot);
        var screen = go.GetComponent<GuildPreScreen>();
        return screen;
    }


    protected override void Awake() {
        base.Awake();

        if(!GameManager.Instance.IsFeatureUnlocked("guilds")) {
            lockedParent.SetActive(true);
            unlockedParent.SetActive(false);
            var level = GameManager.Instance.GetFeatureUnlockLevel("guilds");
            var localizedText = lockedParent.transform.Find("LockedMessage").GetComponent<Text>();
            // The locked message shows the level at which guilds unlock.
            localizedText.text = Locale.GetString("GUILD_PS_LOCKED", level);
            return;
        }

        // ShouldStallUser also starts HandleLogin as a side effect, and that coroutine later
        // replaces the loading state.
        if(ShouldStallUser()) {
            loadingParent.SetActive(true);
            unlockedParent.SetActive(false);
            return;
        }

        lockedParent.SetActive(false);
        unlockedParent.SetActive(true);
    }

    public void OnJoinGuild() {
        RecommendedGuilds.Spawn();
    }

    public void OnCreateGuild() {
        CreateGuildScreen.Spawn();
    }

    public void OnFindGuild() {
        FindGuild.Spawn();
    }

    bool ShouldStallUser() {
        var shouldStall = !GuildManager.Instance.IsReady();
        if(shouldStall) {
            StartCoroutine(HandleLogin());
        }

        return shouldStall;
    }

    IEnumerator HandleLogin() {
        var lm = LoginManager.Instance;
        var gm = GuildManager.Instance;

        // An authentication already in progress is awaited before deciding whether to log in.
        while(lm.isAuthenticating) {
            yield return null;
        }

        if(lm.isBanned) {
            OnCloseButtonPressed();
            yield break;
        }

        if(!lm.isAuthenticated) {
            lm.Login();
            while(lm.isAuthenticating) {
                yield return null;
            }

            if(lm.isBanned) {
                OnCloseButtonPressed();
                yield break;
            }
        }
        if(lm.isAuthenticated) {
            while(!gm.IsReady()) {
                yield return null;
            }

            // A player who already has a guild goes straight to its screen instead of the
            // pre-screen.
            if(gm.activeGuild != null) {
                OnCloseButtonPressed();
                GuildScreen.Spawn(gm.activeGuild);
            }
            else {
                loadingParent.SetActive(false);
                // The unlock check is repeated here because the loading path skipped the one in
                // Awake.
                if(GameManager.Instance.IsFeatureUnlocked("guilds")) {
                    unlockedParent.SetActive(true);
                }
                else {
                    lockedParent.SetActive(true);
                }
            }
        }
    }
}
