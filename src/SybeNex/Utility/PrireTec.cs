/*
 * Turns a parameter dictionary into JSON text by recursion. CreateJSONString hands the whole
 * dictionary to WriteValue, which sorts each value by its TypeCode, nests into dictionaries and
 * lists, and passes every string and key through WriteString for escaping. For example, id=5,
 * tags=List{"a","b"}, ok=true gives {"id":5,"tags":["a","b"],"ok":true}, with keys in the
 * dictionary's own enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SybeNex.Utility
{
	/// <summary>
	/// Writes a request's parameters as a JSON object (the body of SybeNex's authenticated POSTs).
	/// </summary>
	public static class PrireTec
	{
		/// <summary>
		/// Strings, numbers, bools, null, dictionaries (objects) and lists (arrays), nested at any
		/// depth; any other value is written as its ToString() text. A null input gives "".
		/// </summary>
		public static string CreateJSONString(Dictionary<string, object> input)
		{
			if (input == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			WriteValue(sb, input);
			return sb.ToString();
		}

		static void WriteValue(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
				return;
			}

			// A string has TypeCode.String and so reaches the default case here, before the
			// IEnumerable test below, which would otherwise write it as an array of chars.
			switch (Convert.GetTypeCode(value))
			{
				case TypeCode.Boolean:
					sb.Append((bool)value ? "true" : "false");
					return;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Decimal:
					// Invariant culture keeps the output free of locale group or sign formats.
					sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
					return;
				case TypeCode.Single:
				case TypeCode.Double:
					// "R" round-trips the value, and the invariant culture writes 1.5 as 1.5,
					// never as 1,5 in a comma-decimal locale.
					sb.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
					return;
				case TypeCode.Object:
					break;
				default:
					// String, Char, DateTime.
					WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
					return;
			}

			// Tested before IEnumerable because every IDictionary is also enumerable and would
			// otherwise come out as an array of entries.
			if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					// A comma goes before every member but the first, so an empty dictionary gives
					// {}.
					if (!first)
						sb.Append(',');
					first = false;
					// Keys are always written as strings; an int key 3 becomes "3".
					WriteString(sb, entry.Key.ToString());
					sb.Append(':');
					WriteValue(sb, entry.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteValue(sb, item);
				}
				sb.Append(']');
			}
			else
			{
				// Any other object is written as its quoted ToString() text.
				WriteString(sb, value.ToString());
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
