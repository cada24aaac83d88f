using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Writes a CSV file. The first line written is the header: WriteLineWithDictionary puts its
/// values in the header's column order. Nothing reaches the file before Flush.
/// </summary>
public class CSVWriter
{
	private string path;
	private StringBuilder text = new StringBuilder();
	private List<string> line = new List<string>();
	private List<string> header;

	public CSVWriter(string path)
	{
		this.path = path;
	}

	public void WriteField(string value)
	{
		line.Add(value);
	}

	public void FinishLine()
	{
		for (int i = 0; i < line.Count; i++)
		{
			if (i > 0)
			{
				text.Append(',');
			}
			text.Append(Quote(line[i]));
		}
		text.Append('\n');

		if (header == null)
		{
			header = line;
		}
		line = new List<string>();
	}

	/// <summary>
	/// Writes one row; a column missing from the dictionary gets an empty cell.
	/// </summary>
	public void WriteLineWithDictionary(Dictionary<string, string> values)
	{
		foreach (string column in header)
		{
			string value;
			values.TryGetValue(column, out value);
			WriteField(value);
		}
		FinishLine();
	}

	public void Flush()
	{
		File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
	}

	private static string Quote(string value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
		{
			return value;
		}
		return "\"" + value.Replace("\"", "\"\"") + "\"";
	}
}
