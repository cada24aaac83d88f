// Stand-in for DravaRio.DravaRioSDK (the DravaRio analytics SDK is not available here).
// Nothing is sent anywhere: every tracking call is recorded in DravaRioSDK.Sent, and player properties are kept
// in DravaRioSDK.CustomProperties / DravaRioSDK.KnownPropertyValues, for the tests and the host to read.
// Setting: GAME_DRAVARIO_TEST_DEVICE ("1" or "true" marks this device as a test device; default: not one).
using System;
using System.Collections.Generic;
using DravaRio.PlayerProperties;

namespace DravaRio
{
	public class DravaRioSDK
	{
		public enum ConnectedNetworks
		{
			Facebook
		}

		public enum IapStoreActions
		{
			Open,
			Close
		}

		public enum CSEventNames
		{
			conversation_started
		}

		public enum AdEvents
		{
			ad_completed
		}

		public enum AdTypes
		{
			RewardedVideo
		}

		private static DravaRioSDK instance;

		/// <summary>Every tracking call, oldest first.</summary>
		public static readonly List<RecordedCall> Sent = new List<RecordedCall>();

		/// <summary>The player's custom properties as last set.</summary>
		public static readonly Dictionary<string, string> CustomProperties = new Dictionary<string, string>();

		/// <summary>The player's known properties as last set.</summary>
		public static readonly Dictionary<KnownProperties, string> KnownPropertyValues = new Dictionary<KnownProperties, string>();

		private DravaRioSDK()
		{
		}

		public static DravaRioSDK Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DravaRioSDK();
				}
				return instance;
			}
		}

		public bool IsTestDevice
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("GAME_DRAVARIO_TEST_DEVICE");
				return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
			}
		}

		public static void SetPlayerKnownProperty(KnownProperties property, string value)
		{
			KnownPropertyValues[property] = value;
		}

		public static void SetPlayerCustomProperty(string name, string value)
		{
			CustomProperties[name] = value;
		}

		public static void SetPlayerCustomProperties(Dictionary<string, string> properties)
		{
			foreach (KeyValuePair<string, string> property in properties)
			{
				CustomProperties[property.Key] = property.Value;
			}
		}

		public void TrackGameProgression(string checkpointName, Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackGameProgression", checkpointName, customData, sendNow));
		}

		public void TrackFtueCompleted(Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackFtueCompleted", customData, sendNow));
		}

		public void TrackFtueStep(string stepName, int stepNumber, int ftueVersion, Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackFtueStep", stepName, stepNumber, ftueVersion, customData, sendNow));
		}

		public void TrackGameCurrencyChange(string reason, List<EconomyWrapper> economyChanges, string itemId, int itemAmount, string location, Dictionary<string, object> customData)
		{
			Sent.Add(new RecordedCall("TrackGameCurrencyChange", reason, economyChanges, itemId, itemAmount, location, customData));
		}

		public void TrackClaimedReward(string rewardType, string rewardId, List<EconomyWrapper> economyChanges, int rewardLevel, Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackClaimedReward", rewardType, rewardId, economyChanges, rewardLevel, customData, sendNow));
		}

		public void TrackIapStore(IapStoreActions action, string location, Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackIapStore", action, location, customData, sendNow));
		}

		public void TrackConnect(ConnectedNetworks network, string networkUserId, string networkUserName, Dictionary<string, object> networkData, Dictionary<string, object> customData, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackConnect", network, networkUserId, networkUserName, networkData, customData, sendNow));
		}

		public void TrackCSEvent(CSEventNames eventName, Dictionary<string, object> customData)
		{
			Sent.Add(new RecordedCall("TrackCSEvent", eventName, customData));
		}

		public void TrackAdEvent(AdEvents adEvent, AdTypes adType, string adNetwork, string location, string placement, List<EconomyWrapper> economyChanges, Dictionary<string, object> customData)
		{
			Sent.Add(new RecordedCall("TrackAdEvent", adEvent, adType, adNetwork, location, placement, economyChanges, customData));
		}

		public void TrackCustomEvent(string eventName, Dictionary<string, object> customData, List<EconomyWrapper> economyChanges, bool sendNow)
		{
			Sent.Add(new RecordedCall("TrackCustomEvent", eventName, customData, economyChanges, sendNow));
		}
	}
}
