using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One row of a CSV table: the cells by column name, in the order of the header.
/// </summary>
public class CSVData
{
	private Dictionary<string, string> values = new Dictionary<string, string>();
	private List<string> keys = new List<string>();

	/// <summary>
	/// The cell of a column; null when the row has no such column.
	/// </summary>
	public string this[string key]
	{
		get
		{
			string value;
			values.TryGetValue(key, out value);
			return value;
		}
		set
		{
			if (!values.ContainsKey(key))
			{
				keys.Add(key);
			}
			values[key] = value;
		}
	}

	public bool ContainsKey(string key)
	{
		return values.ContainsKey(key);
	}

	public List<string> GetKeys()
	{
		return new List<string>(keys);
	}

	/// <summary>
	/// Throws when the cell is missing or not a whole number.
	/// </summary>
	public int IntValue(string key)
	{
		return this[key].IntValue();
	}

	/// <summary>
	/// Throws when the cell is missing or not a number.
	/// </summary>
	public double DoubleValue(string key)
	{
		return double.Parse(this[key], NumberStyles.Float, CultureInfo.InvariantCulture);
	}
}
