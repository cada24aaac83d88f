// Stand-in for the result types of the Facebook SDK for Unity (IResult, ILoginResult, IGraphResult).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		/// <summary>Null on success.</summary>
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	internal sealed class LoginResult : ILoginResult
	{
		public LoginResult(AccessToken token)
		{
			ResultDictionary = new Dictionary<string, object>
			{
				{ "access_token", token.TokenString },
				{ "user_id", token.UserId },
				{ "permissions", string.Join(",", token.Permissions) }
			};
		}

		public string Error
		{
			// Always null in this stub, so a login never fails here, unlike the SDK, where a
			// failed login sets Error.
			get { return null; }
		}

		public IDictionary<string, object> ResultDictionary { get; private set; }
	}

	internal sealed class GraphResult : IGraphResult
	{
		public GraphResult(string error, IDictionary<string, object> data)
		{
			Error = error;
			ResultDictionary = data ?? new Dictionary<string, object>();
		}

		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }
	}
}
