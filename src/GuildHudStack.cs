/*
 * Tracks guild popups and the single bound guild screen in static state. Windows are registered
 * both here and with the scene. ClearAllPopups destroys them newest first. The back key closes the
 * topmost popup, or otherwise the guild screen, unless the chat's profile editor is open. CloseAll
 * clears the popups and then closes the bound screen.
 */
using System;
using System.Collections.Generic;

public class GuildHudStack {
    static List<ModalWindow> windows = new List<ModalWindow>();
    static GuildScreen guildScreen = null;

    public static void AddWindow(ModalWindow window) {
        windows.Add(window);
        GameplayScene.Instance.AddModalWindow(window);
    }

    public static void RemoveWindow(ModalWindow window) {
        // Windows that were never registered here are left to their owner.
        if(windows.Contains(window)) {
            windows.Remove(window);
            GameplayScene.Instance.DestroyModalWindow(window);
        }
    }

    public static void ClearAllPopups() {
        // Removing from the end means each window is destroyed in the reverse of the order it was
        // added.
        while(windows.Count > 0) {
            var index = windows.Count - 1;
            var window = windows[index];
            GameplayScene.Instance.DestroyModalWindow(window);
            windows.RemoveAt(index);
        }
    }

    public static void BindScreen(GuildScreen screen) {
        guildScreen = screen;
    }

    public static void UnbindScreen(GuildScreen screen) {
        // Only the screen that is currently bound can unbind, so a stale screen cannot clear a
        // newer binding.
        if(guildScreen != screen) {
            UnityEngine.Debug.LogWarning("[GuildHudStack] Logic flaw. Unbinding a guild screen that wasn't previously bound.");
            return;
        }
        guildScreen = null;
    }

    public static void CloseAll() {
        ClearAllPopups();
        if(guildScreen != null) {
            guildScreen.OnCloseButton();
        }
    }

    public static void OnBackKeyPressed() {
        if(windows.Count > 0) {
            RemoveWindow(windows[windows.Count - 1]);
        }
        else if(guildScreen != null) {
            var chatScreen = GuildScreen.GetSubScreen<ChatScreen>();
            // The back key does nothing while the profile picker is open.
            if(chatScreen != null && chatScreen.profileEditor != null) {
                return;
            }

            guildScreen.OnCloseButton();
        }
    }
}
