// Stand-in for UnityEngine.WWWForm (the Unity engine is not available here): form fields sent by
// UnityWebRequest.Post as an application/x-www-form-urlencoded body.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
		}

		// name=value pairs joined by '&', both sides escaped as WWW.EscapeURL does.
		internal byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in m_Fields)
				{
					if (sb.Length > 0)
					{
						sb.Append('&');
					}
					sb.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
