/// <summary>
/// Remote game configuration. No remote values are available, so every getter answers the
/// default its caller passes.
/// </summary>
public class SwrveManager
{
	private static SwrveManager _instance;
	public static SwrveManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SwrveManager();
			}

			return _instance;
		}
	}

	public T GetGuildConfigParameter<T>(string key, T defaultValue)
	{
		return defaultValue;
	}

	public int GetGuildFightCost(string key, int defaultValue)
	{
		return defaultValue;
	}

	public string GetBossHuntModel(string key, string defaultValue)
	{
		return defaultValue;
	}

	public T GetAdReportingParameter<T>(string key, T defaultValue)
	{
		return defaultValue;
	}

	public T GetDailySpecialParameter<T>(string key, T defaultValue)
	{
		return defaultValue;
	}

	public T GetStoreParameter<T>(string key, T defaultValue)
	{
		return defaultValue;
	}

	public T GetSwrveResourceAttribute<T>(string resource, string attribute, T defaultValue)
	{
		return defaultValue;
	}

	/// <summary>
	/// Bundles are configured remotely in slots; with no remote values there are no slots.
	/// </summary>
	public int GetNumberOfBundleSlots()
	{
		return 0;
	}

	public T GetBundleParameter<T>(int slot, string key, T defaultValue)
	{
		return defaultValue;
	}
}
