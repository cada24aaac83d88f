// Part of the stand-in for the Facebook SDK for Unity: the one local user that login always gives.
// Settings (environment variables, read on each use): GAME_FB_ID (default "100000000000001"),
// GAME_FB_FIRST_NAME (default "Local"), GAME_FB_LAST_NAME (default "Player"),
// GAME_FB_EMAIL (default "player@localhost").
using System;

namespace Facebook.Unity
{
	internal static class FacebookLocalUser
	{
		public static string Id
		{
			get { return Setting("GAME_FB_ID", "100000000000001"); }
		}

		/// <summary>The value of a Graph user field, or null when the user has no such field.</summary>
		public static string Field(string name)
		{
			switch (name)
			{
				case "id":
					return Id;
				case "first_name":
					return Setting("GAME_FB_FIRST_NAME", "Local");
				case "last_name":
					return Setting("GAME_FB_LAST_NAME", "Player");
				case "name":
					return Field("first_name") + " " + Field("last_name");
				case "email":
					return Setting("GAME_FB_EMAIL", "player@localhost");
				default:
					return null;
			}
		}

		private static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
