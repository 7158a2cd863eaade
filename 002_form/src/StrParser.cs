/// <summary>
/// Reads config attribute text, falling back to a default when it is missing or does not parse.
/// </summary>
public static class StrParser
{
	public static string ParseStr(string str, string defaultValue)
	{
		return str == null ? defaultValue : str;
	}

	public static int ParseDecInt(string str, int defaultValue)
	{
		int value;
		if (str != null && int.TryParse(str.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}
}
