using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Parses a CSV table. The first line names the columns; every later line is a row of data.
/// Quoted fields may hold commas, line breaks and doubled quotes. Blank lines are skipped, and a
/// row shorter than the header lacks the missing columns.
/// </summary>
public class CSVReadAction
{
	public List<CSVData> data;

	public CSVReadAction(byte[] bytes)
	{
		Parse(new UTF8Encoding(false).GetString(bytes));
	}

	public CSVReadAction(string filePath)
	{
		Parse(File.ReadAllText(filePath, Encoding.UTF8));
	}

	private void Parse(string text)
	{
		data = new List<CSVData>();
		List<string> header = null;

		int pos = 0;
		if (text.Length > 0 && text[0] == '\uFEFF')
		{
			pos = 1;
		}

		while (pos < text.Length)
		{
			List<string> fields = ReadLine(text, ref pos);
			// A blank line is one empty field.
			if (fields.Count == 1 && fields[0].Length == 0)
			{
				continue;
			}

			if (header == null)
			{
				header = new List<string>();
				foreach (string name in fields)
				{
					header.Add(name.Trim());
				}
				continue;
			}

			CSVData row = new CSVData();
			for (int i = 0; i < fields.Count && i < header.Count; i++)
			{
				row[header[i]] = fields[i];
			}
			data.Add(row);
		}
	}

	/// <summary>
	/// Reads the fields of one line from pos and leaves pos after its line break.
	/// </summary>
	private static List<string> ReadLine(string text, ref int pos)
	{
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;

		while (pos < text.Length)
		{
			char c = text[pos++];
			if (quoted)
			{
				if (c == '"')
				{
					if (pos < text.Length && text[pos] == '"')
					{
						field.Append('"');
						pos++;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && pos < text.Length && text[pos] == '\n')
				{
					pos++;
				}
				break;
			}
			else
			{
				field.Append(c);
			}
		}

		fields.Add(field.ToString());
		return fields;
	}
}
