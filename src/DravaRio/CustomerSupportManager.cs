using UnityEngine;
using System.Collections.Generic;
using DravaRioSDK;

namespace DravaRio
{		
	public class CustomerSupportManager
	{
		static List<string> _playerTags;

		public CustomerSupportManager ()
		{
			List<string> tagList = new List<string>();
			#if UNITY_IOS
			tagList.Add("ios");
			#else
			tagList.Add("android");
			#endif
			AddPlayerTags(tagList);
		}
		
		public bool Installed
		{
			get { return false; }
		}
		
		public void InstallHelpshift()
		{
		}
		
		public bool ShowHelp()
		{
			if (!Installed)
			{
				InstallHelpshift();
			}

			UpdateMetaData();
			return Installed;
		}

		public void ShowAppRatingDialog(string reviewUrl)
		{
			if (!Installed)
			{
				InstallHelpshift();
			}
		}		
		
		void UpdateMetaData()
		{
			Dictionary<string, object> metaDict = new Dictionary<string, object>();
			
			// Known properties
			var knownProperties = PlayerProperties.knownProperties;
			if (knownProperties != null && knownProperties.Count > 0)
			{
				foreach (var property in knownProperties)
				{
					metaDict.Add(property.Key.ToString(), property.Value);
				}
			}

			var customProperties = PlayerProperties.customProperties;
			if (customProperties != null && customProperties.Count > 0)
			{
				foreach (var property in customProperties)
				{
					metaDict.Add(property.Key, property.Value);
				}
			}

			if (_playerTags != null)
			{
				List<string> tagList = new List<string>();
				foreach (var tag in _playerTags)
				{
					tagList.Add(tag.ToLowerInvariant());
				}
			}

			if (metaDict.Count > 0)
			{

			}
		}

		public void GetNotificationCount()
		{
			if (!Installed)
			{
				Debug.Log("Can't get notification count, please call InstallHelpshift or ShowHelp first");
				return;
			}
		}
		
		public void SetPlayerID(string id)
		{
			if (Installed)
			{
			}
		}
		
		public void SetPlayerNameAndEmail(string name, string email)
		{
			if (Installed)
			{
			}
		}

		public static void AddPlayerTags(List<string> tags)
		{
			if (_playerTags == null)
			{
				_playerTags = new List<string>();
			}
			_playerTags.AddRange(tags);
		}

		public static void RemovePlayerTags(List<string> tags)
		{
			if (_playerTags != null)
			{
				foreach (var t in tags)
				{
					try
					{
						_playerTags.Remove(t);
					}
					catch (System.Exception)
					{						
					}
				}
			}
		}
		
	}
}
