using System;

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
	/// True when the device time disagrees with the server time.
	/// </summary>
	public bool IsTimeTampered()
	{
		throw new NotImplementedException("start");
	}
}
