// Stand-in for Facebook.Unity.AccessToken (the Facebook SDK for Unity is not available here).
// FB.LogInWithReadPermissions sets a fresh token for the local user; FB.LogOut clears it.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, List<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal string UserId { get; private set; }

		internal IEnumerable<string> Permissions { get; private set; }
	}
}
