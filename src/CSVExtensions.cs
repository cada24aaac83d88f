using System.Globalization;

public static class CSVExtensions
{
	/// <summary>
	/// Reads a CSV cell or a key as a whole number, e.g. "2" gives 2. Throws when it is not one.
	/// </summary>
	public static int IntValue(this string text)
	{
		return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}
}
