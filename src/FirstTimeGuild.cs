/*
 * Shows the guild introduction popup. SpawnDelayed is a coroutine that checks once per frame and
 * spawns the popup only after the mission complete screen has gone. OnGoToGuilds closes the popup
 * and opens the guild screen for the active guild.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeGuild : BaseGuildPopup {

    public static IEnumerator SpawnDelayed() {
        while(MissionCompleteScreen.Instance != null) {
            yield return null;
        }
        Spawn();
    }

    public static FirstTimeGuild Spawn() {
        var prefab = Resources.Load<GameObject>("Hud/Guilds/FirstTimeGuild");
        var go = GameObject.Instantiate<GameObject>(prefab, GameplayScene.Instance.uiRoot);
        var ftg = go.GetComponent<FirstTimeGuild>();
        return ftg;
    }

    public void OnGoToGuilds() {
        OnCloseButtonPressed();
        GuildScreen.Spawn(GuildManager.Instance.activeGuild);
    }
}
