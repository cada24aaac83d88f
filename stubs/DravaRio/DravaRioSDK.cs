// Stand-in for DravaRio.DravaRioSDK (the DravaRio analytics SDK is not available here).
// Its tracking and player-property calls are taken and dropped: nothing is sent anywhere.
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
		}

		public static void SetPlayerCustomProperty(string name, string value)
		{
		}

		public static void SetPlayerCustomProperties(Dictionary<string, string> properties)
		{
		}

		public void TrackGameProgression(string checkpointName, Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackFtueCompleted(Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackFtueStep(string stepName, int stepNumber, int ftueVersion, Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackGameCurrencyChange(string reason, List<EconomyWrapper> economyChanges, string itemId, int itemAmount, string location, Dictionary<string, object> customData)
		{
		}

		public void TrackClaimedReward(string rewardType, string rewardId, List<EconomyWrapper> economyChanges, int rewardLevel, Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackIapStore(IapStoreActions action, string location, Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackConnect(ConnectedNetworks network, string networkUserId, string networkUserName, Dictionary<string, object> networkData, Dictionary<string, object> customData, bool sendNow)
		{
		}

		public void TrackCSEvent(CSEventNames eventName, Dictionary<string, object> customData)
		{
		}

		public void TrackAdEvent(AdEvents adEvent, AdTypes adType, string adNetwork, string location, string placement, List<EconomyWrapper> economyChanges, Dictionary<string, object> customData)
		{
		}

		public void TrackCustomEvent(string eventName, Dictionary<string, object> customData, List<EconomyWrapper> economyChanges, bool sendNow)
		{
		}
	}
}
