// Stand-in for DravaRio.Json (the MiniJSON-style helper of the DravaRio analytics SDK; the SDK is not available here).
// Deserialize gives Dictionary<string, object> for objects, List<object> for arrays, string, long, double,
// bool or null, and null for text that is not JSON. Serialize writes dictionaries, lists, strings, numbers,
// bools and null; any other value is written as the string of its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace DravaRio
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return FromElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, obj);
			return builder.ToString();
		}

		private static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = FromElement(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(FromElement(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string || value is char || value is Enum)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is float || value is double || value is decimal)
			{
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					WriteString(builder, entry.Key.ToString());
					builder.Append(':');
					Write(builder, entry.Value);
				}
				builder.Append('}');
			}
			else if (value is IEnumerable)
			{
				builder.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					Write(builder, item);
				}
				builder.Append(']');
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
