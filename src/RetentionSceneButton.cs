/*
 * Drives the HUD missions button. Every frame, Update refreshes the progress fill, the
 * notification badge and the label from MissionManager and FugitiveManager. OnPressed opens
 * RetentionScreen only after the level, network and clock checks pass.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class RetentionSceneButton : MonoBehaviour
{
    public Image fill;
    public Text label;
    
    public GameObject notificationParent;
    public Text notificationCount;

    public void Update()
    {
        MissionManager mm = MissionManager.Instance;
        
        float progress = mm.GetProgress();
        fill.fillAmount = progress;
        
        // The badge is hidden at zero; two unclaimed missions plus a playable fugitive event show
        // "3".
        int notifications = ComputeNotifications();
        if (notifications > 0)
        {
            notificationParent.SetActive(true);
            notificationCount.text = "" + notifications;
        }
        else
        {
            notificationParent.SetActive(false);
        }
        
        // Without a current mission the label reads MISSIONS; otherwise it shows the unlock level
        // of the current mission.
        if (mm.currentMission == null)
        {
            label.text = Locale.GetString("MISSIONS").ToUpper();
        }
        else
        {
            label.text = Locale.GetString("LEVEL_SHORT", new object[]{mm.currentMission.unlockLevel});
        }
    }
    
    public void OnPressed()
    {
        // Returns silently when the level objective is met but the player cannot yet advance to
        // the next level.
        if (GameManager.Instance.currentLevel.levelObjectiveFulfilled && !GameManager.Instance.currentLevel.CanGoToNextLevel())
        {
            return;
        }
        
        ConfirmationWindow confirmationWindow = GameplayScene.Instance.confirmationWindow;
        
        if (!NetworkWatcher.Instance.hasInternet)
        {
            confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true, null);
            return;
        }

        // Reached only with a connection; a tampered clock shows its own error dialog and stops
        // before the screen opens.
        if (NetworkWatcher.Instance.IsTimeTampered())
        {
            confirmationWindow.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true, null);
            return;
        }
        
        RetentionScreen.Spawn(false);
        AnalyticsManager.Instance.SendMissionUpdate("check_missions");
        
        SoundManager.Instance.PlayInterfaceTapSound();
    }

    private int ComputeNotifications()
    {
        int notifications = 0;

        notifications += MissionManager.Instance.unclaimedMissions;
        
        // The fugitive event adds at most one to the count.
        if (FugitiveManager.Instance.CanPlay())
        {
            notifications++;
        }
        
        return notifications;
    }
}
