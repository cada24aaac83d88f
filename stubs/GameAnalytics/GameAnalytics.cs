// Stand-in for GameAnalyticsSDK.GameAnalytics (the GameAnalytics Unity SDK is not available here).
// Nothing is sent anywhere: each event is recorded in GameAnalytics.Sent for the tests and the host to read.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start = 1,
		Complete = 2,
		Fail = 3
	}

	public enum GAResourceFlowType
	{
		Undefined = 0,
		Source = 1,
		Sink = 2
	}

	public static class GameAnalytics
	{
		/// <summary>Every event sent, oldest first.</summary>
		public static readonly List<RecordedCall> Sent = new List<RecordedCall>();

		/// <summary>
		/// Every call is recorded as given, even with a null or ill-formed event id; the real SDK
		/// validates its arguments and drops an invalid event without sending it.
		/// </summary>
		public static void NewDesignEvent(string eventName)
		{
			Sent.Add(new RecordedCall("NewDesignEvent", eventName));
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Sent.Add(new RecordedCall("NewDesignEvent", eventName, eventValue));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Sent.Add(new RecordedCall("NewProgressionEvent", progressionStatus, progression01, progression02));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Sent.Add(new RecordedCall("NewProgressionEvent", progressionStatus, progression01, score));
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Sent.Add(new RecordedCall("NewResourceEvent", flowType, currency, amount, itemType, itemId));
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Sent.Add(new RecordedCall("NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType, receipt, signature));
		}
	}
}
