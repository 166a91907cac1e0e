using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// A small JSON reader for the GameVars blocks: objects become Hashtable, arrays ArrayList,
/// numbers double, and true/false/null bool and null.
/// </summary>
public static class MicroJSON
{
	/// <summary>
	/// "Decompress special characters". The game's own mapping is not known and no writer of the
	/// blocks is part of the game, so the text is passed on unchanged (a copy); the JSON string
	/// escapes (\n, \uXXXX ...) are read by jsonDecode itself.
	/// </summary>
	public static char[] DekomprimiereSonderZeichen(char[] data)
	{
		return (char[])data.Clone();
	}

	/// <summary>
	/// The decoded value, or null when the text is not one complete JSON value.
	/// </summary>
	public static object jsonDecode(char[] json)
	{
		int index = 0;
		object value;
		if (!ParseValue(json, ref index, out value))
			return null;
		SkipWhitespace(json, ref index);
		return index == json.Length ? value : null;
	}

	static void SkipWhitespace(char[] json, ref int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
			index++;
	}

	static bool ParseValue(char[] json, ref int index, out object value)
	{
		value = null;
		SkipWhitespace(json, ref index);
		if (index >= json.Length)
			return false;

		char c = json[index];
		if (c == '{')
			return ParseObject(json, ref index, out value);
		if (c == '[')
			return ParseArray(json, ref index, out value);
		if (c == '"')
		{
			string s;
			bool ok = ParseString(json, ref index, out s);
			value = s;
			return ok;
		}
		if (c == '-' || char.IsDigit(c))
			return ParseNumber(json, ref index, out value);
		if (Matches(json, ref index, "true"))
		{
			value = true;
			return true;
		}
		if (Matches(json, ref index, "false"))
		{
			value = false;
			return true;
		}
		return Matches(json, ref index, "null");
	}

	static bool Matches(char[] json, ref int index, string word)
	{
		if (index + word.Length > json.Length)
			return false;
		for (int i = 0; i < word.Length; i++)
		{
			if (json[index + i] != word[i])
				return false;
		}
		index += word.Length;
		return true;
	}

	static bool ParseObject(char[] json, ref int index, out object value)
	{
		value = null;
		Hashtable table = new Hashtable();
		index++; // '{'
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == '}')
		{
			index++;
			value = table;
			return true;
		}

		while (true)
		{
			SkipWhitespace(json, ref index);
			string key;
			if (index >= json.Length || json[index] != '"' || !ParseString(json, ref index, out key))
				return false;
			SkipWhitespace(json, ref index);
			if (index >= json.Length || json[index] != ':')
				return false;
			index++;
			object item;
			if (!ParseValue(json, ref index, out item))
				return false;
			table[key] = item;

			SkipWhitespace(json, ref index);
			if (index >= json.Length)
				return false;
			if (json[index] == ',')
			{
				index++;
				continue;
			}
			if (json[index] != '}')
				return false;
			index++;
			value = table;
			return true;
		}
	}

	static bool ParseArray(char[] json, ref int index, out object value)
	{
		value = null;
		ArrayList list = new ArrayList();
		index++; // '['
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == ']')
		{
			index++;
			value = list;
			return true;
		}

		while (true)
		{
			object item;
			if (!ParseValue(json, ref index, out item))
				return false;
			list.Add(item);

			SkipWhitespace(json, ref index);
			if (index >= json.Length)
				return false;
			if (json[index] == ',')
			{
				index++;
				continue;
			}
			if (json[index] != ']')
				return false;
			index++;
			value = list;
			return true;
		}
	}

	static bool ParseString(char[] json, ref int index, out string value)
	{
		value = null;
		StringBuilder builder = new StringBuilder();
		index++; // opening quote
		while (index < json.Length)
		{
			char c = json[index++];
			if (c == '"')
			{
				value = builder.ToString();
				return true;
			}
			if (c != '\\')
			{
				builder.Append(c);
				continue;
			}
			if (index >= json.Length)
				return false;
			c = json[index++];
			switch (c)
			{
				case '"': builder.Append('"'); break;
				case '\\': builder.Append('\\'); break;
				case '/': builder.Append('/'); break;
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					int code;
					if (index + 4 > json.Length
						|| !int.TryParse(new string(json, index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						return false;
					builder.Append((char)code);
					index += 4;
					break;
				default:
					return false;
			}
		}
		return false;
	}

	static bool ParseNumber(char[] json, ref int index, out object value)
	{
		int start = index;
		while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
			index++;
		double number;
		bool ok = double.TryParse(new string(json, start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		value = number;
		return ok;
	}
}
