using System.Collections;
using System.Text.Json;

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
		try
		{
			using (JsonDocument document = JsonDocument.Parse(new string(json)))
				return Convert(document.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Convert(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = Convert(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
