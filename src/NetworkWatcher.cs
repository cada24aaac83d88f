using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using LitJson;
using UnityEngine.Networking;

/// <summary>
/// Knows whether the network is reachable and whether the device clock was changed.
/// </summary>
public class NetworkWatcher
{
	private static NetworkWatcher _instance;
	public static NetworkWatcher Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NetworkWatcher();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Set by the network check.
	/// </summary>
	public bool hasInternet;

	/// <summary>
	/// Largest difference allowed between the device clock and the server's.
	/// </summary>
	private static readonly TimeSpan maxClockDrift = TimeSpan.FromMinutes(5);

	private bool serverTimeKnown;
	private DateTime serverTimeAtSync;
	// Real time elapsed since the sync, which changing the device clock does not move.
	private readonly Stopwatch sinceSync = new Stopwatch();

	/// <summary>
	/// Asks the server for its time: answers mean the network is reachable, and give the clock to
	/// compare with.
	/// </summary>
	public IEnumerator Check()
	{
		UnityWebRequest request = UnityWebRequest.Get(RequestWrapper.baseUrl + "/time");
		yield return request.Send();
		JsonData response = request.isError ? null : RequestWrapper.GetResponse(request.downloadHandler.text);
		hasInternet = response != null;
		if (hasInternet)
		{
			SetServerTime((string)response["serverTime"]);
		}
	}

	/// <summary>
	/// Keeps the server's UTC time (yyyy_MM_dd_HH_mm_ss) as the reference for IsTimeTampered.
	/// </summary>
	public void SetServerTime(string serverTime)
	{
		serverTimeAtSync = DateTime.ParseExact(serverTime, "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		sinceSync.Restart();
		serverTimeKnown = true;
	}

	/// <summary>
	/// The server's time now (UTC); the device's until the server answered.
	/// </summary>
	public DateTime ServerTime
	{
		get { return serverTimeKnown ? serverTimeAtSync + sinceSync.Elapsed : DateTime.UtcNow; }
	}

	/// <summary>
	/// True when the device time disagrees with the server time.
	/// </summary>
	public bool IsTimeTampered()
	{
		if (!serverTimeKnown)
		{
			return false;
		}
		DateTime serverNow = serverTimeAtSync + sinceSync.Elapsed;
		return (DateTime.UtcNow - serverNow).Duration() > maxClockDrift;
	}
}
