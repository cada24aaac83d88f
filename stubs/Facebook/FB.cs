// Stand-in for Facebook.Unity.FB (the Facebook SDK for Unity is not available here).
// Login always succeeds for one local user whose profile comes from settings (see FacebookLocalUser).
// Callbacks are delivered on the next frame through UnityEngine.Engine.Post, as the SDK answers later.
// App events and purchases are not sent anywhere: they are recorded in FB.Sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public sealed class FB
	{
		/// <summary>Every app event and purchase logged, oldest first.</summary>
		public static readonly List<RecordedCall> Sent = new List<RecordedCall>();

		private FB()
		{
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken token = new AccessToken(Guid.NewGuid().ToString("N"), FacebookLocalUser.Id, new List<string>(permissions ?? new string[0]));
			AccessToken.CurrentAccessToken = token;
			LoginResult result = new LoginResult(token);
			if (callback != null)
			{
				Engine.Post(() => callback(result));
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>Answers Graph requests for the local user: "/me" or "/{id}", with "?fields=a,b,c".</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			GraphResult result = GraphRequest(query, method);
			if (callback != null)
			{
				Engine.Post(() => callback(result));
			}
		}

		public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
		{
			Sent.Add(new RecordedCall("LogAppEvent", logEvent, valueToSum, parameters));
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			Sent.Add(new RecordedCall("LogPurchase", logPurchase, currency, parameters));
		}

		private static GraphResult GraphRequest(string query, HttpMethod method)
		{
			if (!IsLoggedIn)
			{
				return new GraphResult("An active access token must be used to query information about the current user.", null);
			}
			if (method != HttpMethod.GET)
			{
				return new GraphResult("Unsupported method: " + method, null);
			}

			string path = query ?? string.Empty;
			string fields = "id,name";
			int questionMark = path.IndexOf('?');
			if (questionMark >= 0)
			{
				foreach (string pair in path.Substring(questionMark + 1).Split('&'))
				{
					if (pair.StartsWith("fields=", StringComparison.Ordinal))
					{
						fields = Uri.UnescapeDataString(pair.Substring("fields=".Length));
					}
				}
				path = path.Substring(0, questionMark);
			}
			path = path.Trim('/');
			if (path != "me" && path != FacebookLocalUser.Id)
			{
				return new GraphResult("Unsupported get request: /" + path, null);
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (string field in fields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = field.Trim();
				string value = FacebookLocalUser.Field(name);
				if (value == null)
				{
					return new GraphResult("(#100) Tried accessing nonexisting field (" + name + ")", null);
				}
				data[name] = value;
			}
			return new GraphResult(null, data);
		}
	}
}
