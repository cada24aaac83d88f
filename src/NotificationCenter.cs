using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Named notifications between game objects. Observers are called in the order they were added.
/// An observer removed while a notification is being posted is not called afterwards, and one added
/// meanwhile waits for the next post.
/// </summary>
public static class NotificationCenter
{
	private static Dictionary<string, List<Action<Notification>>> observers = new Dictionary<string, List<Action<Notification>>>();

	public static void AddObserver(Action<Notification> observer, string name)
	{
		List<Action<Notification>> list;
		if (!observers.TryGetValue(name, out list))
		{
			list = new List<Action<Notification>>();
			observers[name] = list;
		}
		list.Add(observer);
	}

	/// <summary>
	/// Removes one registration of the observer; a method group compares equal to the one added.
	/// </summary>
	public static void RemoveObserver(Action<Notification> observer, string name)
	{
		List<Action<Notification>> list;
		if (observers.TryGetValue(name, out list))
		{
			list.Remove(observer);
		}
	}

	public static void PostNotification(string name, object sender = null, Hashtable data = null)
	{
		List<Action<Notification>> list;
		if (!observers.TryGetValue(name, out list) || list.Count == 0)
		{
			return;
		}

		Notification note = new Notification(sender, data);
		Action<Notification>[] current = list.ToArray();
		for (int i = 0; i < current.Length; i++)
		{
			if (list.Contains(current[i]))
			{
				current[i](note);
			}
		}
	}
}
