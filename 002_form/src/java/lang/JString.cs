using System.Text;

namespace java.lang
{
	public static class JString
	{
		public static string ValueOf(object value)
		{
			return (value == null) ? "null" : value.ToString();
		}

		public static string ValueOf(bool value)
		{
			return value ? "true" : "false";
		}

		/// <summary>
		/// A string from UTF-8 bytes, as new String(bytes) reads them.
		/// </summary>
		public static string New(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>A copy of the string, as new String(str).</summary>
		public static string New(string value)
		{
			return new string(value.ToCharArray());
		}

		public static string New(byte[] bytes, string charsetName)
		{
			return Encoding.GetEncoding(charsetName).GetString(bytes);
		}
	}
}
