// Stand-in for GameAnalyticsSDK.Events.GA_Debug (the GameAnalytics Unity SDK is not available here).
// The error events it would send are not sent anywhere.
using UnityEngine;

namespace GameAnalyticsSDK.Events
{
	public static class GA_Debug
	{
		public static void HandleLog(string logString, string stackTrace, LogType type)
		{
		}
	}
}
