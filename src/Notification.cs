using System.Collections;

/// <summary>
/// What NotificationCenter hands to observers: the object that posted and optional data.
/// </summary>
public class Notification
{
	public object sender;
	public Hashtable data;

	public Notification(object sender, Hashtable data)
	{
		this.sender = sender;
		this.data = data;
	}
}
