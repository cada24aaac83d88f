// Stand-in for GameAnalyticsSDK.Events.GA_Debug (the GameAnalytics Unity SDK is not available here).
// The error events it would send are recorded in GA_Debug.Sent instead.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Events
{
	public static class GA_Debug
	{
		/// <summary>Every log handed over, oldest first: Method "HandleLog", Args (logString, stackTrace, type).</summary>
		public static readonly List<RecordedCall> Sent = new List<RecordedCall>();

		public static void HandleLog(string logString, string stackTrace, LogType type)
		{
			Sent.Add(new RecordedCall("HandleLog", logString, stackTrace, type));
		}
	}
}
