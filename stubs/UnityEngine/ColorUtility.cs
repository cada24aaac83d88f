// Stand-in for UnityEngine.ColorUtility (the Unity engine is not available here): hex colour strings.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		// "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA".
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(1f, 1f, 1f, 1f);
			// Only strings starting with '#' are parsed in this stub; Unity also accepts colour
			// names such as red or blue, which give false here.
			if (htmlString == null || !htmlString.StartsWith("#"))
			{
				return false;
			}
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				string wide = "";
				foreach (char ch in hex)
				{
					wide += new string(ch, 2);
				}
				hex = wide;
			}
			uint value;
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFF;
			}
			color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
			return true;
		}

		public static string ToHtmlStringRGB(Color color)
		{
			return Byte(color.r).ToString("X2") + Byte(color.g).ToString("X2") + Byte(color.b).ToString("X2");
		}

		static int Byte(float c)
		{
			return (int)Math.Round(Mathf.Clamp01(c) * 255f);
		}
	}
}
