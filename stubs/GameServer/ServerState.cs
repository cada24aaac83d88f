// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Everything the backend remembers, in memory. The players are here; an area keeps its own
/// state in a class of its own file, reached through Area&lt;T&gt;(). Requests are answered one at a
/// time while holding the lock on this object; a test reading it from another thread locks it
/// too.
/// </summary>
public class ServerState
{
	public readonly List<ServerPlayer> Players = new List<ServerPlayer>();

	private readonly Dictionary<Type, object> areas = new Dictionary<Type, object>();

	/// <summary>
	/// The server's clock (UTC).
	/// </summary>
	public DateTime UtcNow
	{
		get { return DateTime.UtcNow; }
	}

	/// <summary>
	/// The times the game reads: "yyyy_MM_dd_HH_mm_ss", UTC.
	/// </summary>
	public static string FormatTime(DateTime utc)
	{
		return utc.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The state object of one area, made on first use.
	/// </summary>
	public T Area<T>() where T : class, new()
	{
		object area;
		if (!areas.TryGetValue(typeof(T), out area))
		{
			area = new T();
			areas[typeof(T)] = area;
		}

		return (T)area;
	}

	public ServerPlayer FindByToken(string token)
	{
		if (string.IsNullOrEmpty(token))
		{
			return null;
		}

		return Players.Find(x => x.Token == token);
	}

	public ServerPlayer FindByDevice(string deviceID)
	{
		return Players.Find(x => x.DeviceID == deviceID);
	}

	/// <summary>
	/// A new player for the device, with the next user id and a fresh token.
	/// </summary>
	public ServerPlayer AddPlayer(string deviceID)
	{
		ServerPlayer player = new ServerPlayer();
		player.UserID = (Players.Count + 1).ToString(CultureInfo.InvariantCulture);
		player.DeviceID = deviceID;
		player.Token = Guid.NewGuid().ToString("N");
		player.Nickname = "Player" + player.UserID;
		player.Avatar = string.Empty;
		Players.Add(player);
		return player;
	}
}
