using UnityEngine;
using LitJson;

public class AccelerateBossRewardInfo
{
	public int cupsRequired;
	public double hours;
	public int lives;

	public AccelerateBossRewardInfo()
	{
	}

	public static AccelerateBossRewardInfo FromJSON(JsonData data)
	{
		AccelerateBossRewardInfo info = new AccelerateBossRewardInfo();

		// whole numbers are read as ints, fractional ones as doubles... we'll have to check manually
		JsonData hours = data["hours"];
		// An Int token must be cast to int first and then widened, because casting it straight to
		// double throws. If hours has neither type, info.hours stays 0.
		if(hours.GetJsonType() == JsonType.Int)
		{
			info.hours = (int)data["hours"];
		}
		else if(hours.GetJsonType() == JsonType.Double)
		{
			info.hours = (double)data["hours"];
		}

		info.cupsRequired = (int)data["cups"];
		info.lives = (int)data["lives"];
		return info;
	}
}
