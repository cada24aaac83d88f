// Stand-in for DravaRio.TPUserConsent (the DravaRio SDK's terms/privacy consent; the SDK is not available here).
// LoadLegal reads the two texts from files instead of the SDK's server: terms.txt and privacy.txt in the folder
// given by env GAME_LEGAL_DIR, by default the first "stubs/DravaRio" folder found walking up from the program's
// folder. Until loaded, or when a file is missing, the text is null (as after a failed download).
// The player's consent is kept in HasConsent.
using System;
using System.IO;
using UnityEngine;

namespace DravaRio
{
	public static class TPUserConsent
	{
		public static string TermsAndConditions { get; private set; }

		public static string PrivacyPolicy { get; private set; }

		public static bool HasConsent { get; set; }

		public static void LoadLegal(MonoBehaviour owner)
		{
			string folder = LegalFolder();
			if (folder == null)
			{
				return;
			}
			string terms = Path.Combine(folder, "terms.txt");
			string privacy = Path.Combine(folder, "privacy.txt");
			if (File.Exists(terms))
			{
				TermsAndConditions = File.ReadAllText(terms);
			}
			if (File.Exists(privacy))
			{
				PrivacyPolicy = File.ReadAllText(privacy);
			}
		}

		private static string LegalFolder()
		{
			string configured = Environment.GetEnvironmentVariable("GAME_LEGAL_DIR");
			if (!string.IsNullOrEmpty(configured))
			{
				return configured;
			}
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "stubs", "DravaRio");
				if (File.Exists(Path.Combine(candidate, "terms.txt")))
				{
					return candidate;
				}
			}
			return null;
		}
	}
}
