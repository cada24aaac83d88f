// Stand-in for DravaRio.TPDeviceInfo (the DravaRio SDK's device information; the SDK is not available here).
// Settings (environment variables): GAME_DEVICE_MODEL (default: this machine's name);
// GAME_COUNTRY (two-letter country code; default: the current culture's region, or "US" when it names none).
using System;
using System.Globalization;

namespace DravaRio
{
	public static class TPDeviceInfo
	{
		/// <summary>What the Android native layer reports.</summary>
		public sealed class NativeInfo
		{
			public string localeCountry;
		}

		public static string DeviceModel
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("GAME_DEVICE_MODEL");
				return string.IsNullOrEmpty(value) ? Environment.MachineName : value;
			}
		}

		public static string Country
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("GAME_COUNTRY");
				if (!string.IsNullOrEmpty(value))
				{
					return value;
				}
				try
				{
					string region = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
					if (region.Length == 2 && region != "IV")
					{
						return region;
					}
				}
				catch (ArgumentException)
				{
				}
				return "US";
			}
		}

		public static NativeInfo AndroidNativeInfo
		{
			get
			{
				NativeInfo info = new NativeInfo();
				info.localeCountry = Country;
				return info;
			}
		}
	}
}
