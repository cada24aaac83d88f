/*
 * Lazily created plain-object singleton that keeps the player's notification choices and schedules
 * local notifications through NotificationManager. Each Refresh method cancels its id before
 * adding it again, so at most one notification per id is pending. Turning notifications off
 * cancels all six ids. A system rejection, reported to RegisterResponseReceived, keeps the prompt
 * flag forced off.
 */
using UnityEngine;
using System;

//=================================================
public class NotificationsManager
{
	#region Singleton

	private static NotificationsManager _instance = null;
	public bool systemNotificationRejected;
	private bool _showNotificationPrompt;
	private bool _applicationNotificationsEnabled;

	private NotificationsManager()
	{
		// Goes through the property setter, so building the instance also cancels every pending
		// notification.
		ApplicationNotificationsEnabled = false;
		ShowNotificationPrompt = false;
		systemNotificationRejected = false;
	}

	public static NotificationsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NotificationsManager();
			}
			
			return _instance;
		}
	}

	public static void ResetInstance()
	{
		_instance = null;
	}

	#endregion

	//=================================================


	// At startup and each time a user rejects a notification prompt we should cache their choice
	public bool ShowNotificationPrompt
	{
		get {
			return _showNotificationPrompt;
		}
		set {
			// Once the system has rejected notifications, any attempt to turn the prompt on is
			// stored as false.
			if (systemNotificationRejected)
			{
				_showNotificationPrompt = false;
				return;
			}

			_showNotificationPrompt = value;
		}
	}

	// At startup or whenever the player enables notifications we should cache that choice
	public bool ApplicationNotificationsEnabled
	{
		get {
			return _applicationNotificationsEnabled;
		}
		set {
			_applicationNotificationsEnabled = value;

			// Check if the app is permitted to show notifications,if so handle refreshing any pending notifications.
			if (value)
			{
				// When the app is not registered yet, only registration is requested. The three
				// refreshes run later, from RegisterResponseReceived, if the player allows it.
				// Tournament and idle-gold notifications are not refreshed here.
				if (!IsRegisteredForNotifications())
				{
					RegisterForNotifications();
				}
				else
				{
					RefreshFreeChestNotification();
					RefreshFreeCreditsNotification();
					RefreshSpecialEventNotification();
				}
			}
			else
			{
				NotificationManager.CancelLocalNotification("specialEvent");
				NotificationManager.CancelLocalNotification("freeChest");
				NotificationManager.CancelLocalNotification("freeCredits");
				NotificationManager.CancelLocalNotification("tournament");
				NotificationManager.CancelLocalNotification("idleGold2d");
				NotificationManager.CancelLocalNotification("idleGold7d");
			}
		}
	}

	//=================================================

	public void RefreshSpecialEventNotification()
	{
		NotificationManager.CancelLocalNotification("specialEvent");
		AddSpecialEventNotification();
	}

	private void AddSpecialEventNotification()
	{
		// Fires 14 hours after nextEventDate. For example, if the event date was 10:00 and it is
		// now 20:00, 4 hours remain, so the delay is 14400 seconds. A time that has already passed
		// schedules nothing.
		TimeSpan remainingTime = FugitiveManager.Instance.nextEventDate.AddHours (14) - DateTime.Now;
		if (remainingTime.Ticks < 0)
			return;

		NotificationManager.ScheduleLocalNotification("specialEvent", "Tap Busters", Locale.GetString("NOTIF_SPECIAL_EVENT"), (long)remainingTime.TotalSeconds);
	}

	public void RefreshFreeChestNotification()
	{
		NotificationManager.CancelLocalNotification("freeChest");
		AddFreeChestNotification();
	}
	
	private void AddFreeChestNotification()
	{
		TimeSpan remainingTime = BonusManager.Instance.freeChestDate - DateTime.Now;
		if (remainingTime.Ticks < 0)
			return;
		
		NotificationManager.ScheduleLocalNotification("freeChest", "Tap Busters", Locale.GetString("NOTIF_FREE_CHEST"), (long)remainingTime.TotalSeconds);
	}

	public void RefreshFreeCreditsNotification()
	{
		NotificationManager.CancelLocalNotification("freeCredits");
		AddFreeCreditsNotification();
	}
	
	private void AddFreeCreditsNotification()
	{
		// Scheduled only while the monthly card has days left and freeCreditsDate is set, meaning
		// it differs from the default DateTime.
		if (StoreManager.Instance.DaysLeftFromMonthlyCard <= 0)
			return;
		if (StoreManager.Instance.freeCreditsDate.CompareTo(new DateTime()) == 0)
			return;
        
		// The reminder fires 18 hours after freeCreditsDate.
		DateTime deadlineEnd = StoreManager.Instance.freeCreditsDate.AddHours(18);

		TimeSpan remainingTime = deadlineEnd - DateTime.Now;
		if (remainingTime.Ticks < 0)
			return;
		
		NotificationManager.ScheduleLocalNotification("freeCredits", "Tap Busters", Locale.GetString("NOTIF_FREE_CREDITS"), (long)remainingTime.TotalSeconds);
	}
	
	public void RefreshTournamentNotification()
	{
		NotificationManager.CancelLocalNotification("tournament");
		AddTournamentNotification();
	}
	
	private void AddTournamentNotification()
	{
		// With no current tournament, nothing is scheduled, though the old notification was still
		// cancelled by the refresh.
		if (MultiplayerManager.Instance.currentTournament != null) {
			TimeSpan remainingTime = MultiplayerManager.Instance.currentTournament.startDate - DateTime.Now;
			if (remainingTime.Ticks < 0)
				return;
			
			NotificationManager.ScheduleLocalNotification("tournament", "Tap Busters", Locale.GetString("NOTIF_TOURNAMENT"), (long)remainingTime.TotalSeconds);
		}
	}

	public void RefreshIdleGoldNotifications()
	{
		NotificationManager.CancelLocalNotification("idleGold2d");
		NotificationManager.CancelLocalNotification("idleGold7d");
		
		// calculate the gold bonus for the player if he is offline for 2 days
		TimeSpan timeSpan2d = new TimeSpan(2, 0, 0, 0);
		DateTime awayTime2d = DateTime.Now.Subtract(timeSpan2d);
		// The bonus is estimated as if the app had been minimized 2 days ago, and the reminder
		// fires after 172800 seconds. The 7-day case works the same way with 604800 seconds.
		double goldEarned2d = GameManager.Instance.GetBonusForMinimizedTime(awayTime2d);
		
		NotificationManager.ScheduleLocalNotification("idleGold2d", "Tap Busters", Locale.GetString("NOTIF_IDLE_2DAYS", new object[]{CommonUtils.FormatNumber(goldEarned2d, true)}), (long)timeSpan2d.TotalSeconds);
		
		// calculate the gold bonus for the player if he is offline for 7 days
		TimeSpan timeSpan7d = new TimeSpan(7, 0, 0, 0);
		DateTime awayTime7d = DateTime.Now.Subtract(timeSpan7d);
		double goldEarned7d = GameManager.Instance.GetBonusForMinimizedTime(awayTime7d);
		
		
		NotificationManager.ScheduleLocalNotification("idleGold7d", "Tap Busters", Locale.GetString("NOTIF_IDLE_7DAYS", new object[]{CommonUtils.FormatNumber(goldEarned7d, true)}), (long)timeSpan7d.TotalSeconds);
	}
	
	public void RegisterForNotifications()
	{
		if (IsRegisteredForNotifications())
			return;      
		
		NotificationManager.RegisterForNotifications();
	}
	
	public bool IsRegisteredForNotifications()
	{
		return NotificationManager.IsRegisteredForNotifications();
	}
	
	public void RegisterResponseReceived(bool allowed)
	{
		if (allowed)
		{
			systemNotificationRejected = false;

			RefreshFreeChestNotification();
			RefreshFreeCreditsNotification();
			RefreshSpecialEventNotification();
		}
		else
		{
			// Turning the setting off cancels every notification. Then the rejected flag is set,
			// so later prompt requests stay false.
			ApplicationNotificationsEnabled = false;

			systemNotificationRejected = true;
		}
	}

	//=================================================
}
