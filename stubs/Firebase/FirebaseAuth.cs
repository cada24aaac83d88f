// Stand-in for Firebase.Auth (the Firebase Authentication SDK for Unity is not available here).
// A local sign-in that always succeeds for one local user when given a non-empty credential.
// Settings (environment variables, read at sign-in): GAME_FIREBASE_UID (default "local-user"),
// GAME_FIREBASE_NAME (display name, default "Local Player").
// The signed-in user lives in memory only. Tasks complete on the frame thread through UnityEngine.Engine.Post.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public class Credential
	{
		internal Credential(string token)
		{
			Token = token;
		}

		internal string Token { get; private set; }
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken)
		{
			return new Credential(accessToken);
		}
	}

	public sealed class FirebaseUser
	{
		internal FirebaseUser(string userId, string displayName)
		{
			UserId = userId;
			DisplayName = displayName;
		}

		public string UserId { get; private set; }

		public string DisplayName { get; private set; }
	}

	public sealed class FirebaseAuth
	{
		private static FirebaseAuth defaultInstance;

		private FirebaseAuth()
		{
		}

		public static FirebaseAuth DefaultInstance
		{
			get
			{
				if (defaultInstance == null)
				{
					defaultInstance = new FirebaseAuth();
				}
				return defaultInstance;
			}
		}

		/// <summary>The signed-in user, or null.</summary>
		public FirebaseUser CurrentUser { get; private set; }

		/// <summary>Signs the local user in on the next frame; faults when the credential has no token.</summary>
		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			TaskCompletionSource<FirebaseUser> completion = new TaskCompletionSource<FirebaseUser>();
			Engine.Post(() =>
			{
				if (credential == null || string.IsNullOrEmpty(credential.Token))
				{
					completion.SetException(new ArgumentException("The supplied auth credential is malformed or has expired."));
					return;
				}
				CurrentUser = new FirebaseUser(Setting("GAME_FIREBASE_UID", "local-user"), Setting("GAME_FIREBASE_NAME", "Local Player"));
				completion.SetResult(CurrentUser);
			});
			return completion.Task;
		}

		public void SignOut()
		{
			CurrentUser = null;
		}

		private static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
