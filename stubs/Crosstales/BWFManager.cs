// Stand-in for Crosstales.BWF.BWFManager (the Crosstales "Bad Word Filter" asset is not available here).
// It filters with a small built-in English list: whole words, case-insensitive.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Crosstales.BWF.Model;

namespace Crosstales.BWF
{
	public static class BWFManager
	{
		private static readonly string[] badWords =
		{
			"fuck", "fucker", "fucking", "shit", "bullshit", "bitch", "bastard", "asshole",
			"dick", "cunt", "piss", "wanker", "slut", "whore", "motherfucker", "damn"
		};

		private static readonly Regex badWordRegex = new Regex(
			@"\b(" + string.Join("|", badWords) + @")\b",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>Every bad word found in text, in order of appearance. The sources are ignored (one built-in list).</summary>
		public static List<string> GetAll(string text, ManagerMask mask, params string[] sources)
		{
			List<string> found = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				return found;
			}
			foreach (Match match in badWordRegex.Matches(text))
			{
				found.Add(match.Value);
			}
			return found;
		}

		/// <summary>Text with each bad word replaced by '*' of the same length.</summary>
		public static string ReplaceAll(string text, ManagerMask mask, params string[] sources)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return badWordRegex.Replace(text, match => new string('*', match.Length));
		}
	}
}
