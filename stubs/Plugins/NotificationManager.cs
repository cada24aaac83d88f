// Stand-in for the local-notification plugin's NotificationManager (the native Android/iOS plugin is not
// available here). It keeps the list of scheduled notifications instead of handing them to the system,
// and prints a log line for each one scheduled or cancelled.
// Android shows local notifications without asking, so the app counts as registered from the start.
using System;
using System.Collections.Generic;

public static class NotificationManager
{
	/// <summary>One scheduled local notification.</summary>
	public sealed class Scheduled
	{
		public readonly string Id;
		public readonly string Title;
		public readonly string Text;
		/// <summary>Local time at which it would be shown.</summary>
		public readonly DateTime FireTime;

		public Scheduled(string id, string title, string text, DateTime fireTime)
		{
			Id = id;
			Title = title;
			Text = text;
			FireTime = fireTime;
		}

		public override string ToString()
		{
			return Id + " @ " + FireTime.ToString("u") + ": " + Title + " - " + Text;
		}
	}

	/// <summary>The pending notifications, at most one per id.</summary>
	public static readonly List<Scheduled> Pending = new List<Scheduled>();

	private static bool registered = true;

	/// <summary>Schedules (or replaces) the notification with this id, to be shown after delaySeconds.</summary>
	public static void ScheduleLocalNotification(string id, string title, string text, long delaySeconds)
	{
		CancelLocalNotification(id);
		Pending.Add(new Scheduled(id, title, text, DateTime.Now.AddSeconds(delaySeconds)));
		UnityEngine.Debug.Log("[NotificationManager] Scheduled " + id + " in " + delaySeconds + " s");
	}

	public static void CancelLocalNotification(string id)
	{
		if (Pending.RemoveAll(n => n.Id == id) > 0)
		{
			UnityEngine.Debug.Log("[NotificationManager] Cancelled " + id);
		}
	}

	public static void RegisterForNotifications()
	{
		registered = true;
	}

	public static bool IsRegisteredForNotifications()
	{
		return registered;
	}
}
