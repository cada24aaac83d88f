// Stand-in for DravaRio.LanguageHelper (the DravaRio SDK is not available here).
using System.Globalization;

namespace DravaRio
{
	public static class LanguageHelper
	{
		/// <summary>The system UI language as a two-letter ISO 639-1 code, "en" when the culture names none.</summary>
		public static string Get2LetterISOCodeFromSystemLanguage()
		{
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return (string.IsNullOrEmpty(code) || code == "iv") ? "en" : code;
		}
	}
}
