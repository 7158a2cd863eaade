/*
 * Java-compatible form encoding and decoding. The text is turned into bytes of the named encoding,
 * UTF-8 by default, and each byte is written or read one at a time.
 */
using System.Text;

namespace java.net
{
	/// <summary>
	/// java.net.URLEncoder: application/x-www-form-urlencoded, as Java writes it. Letters, digits
	/// and ".-*_" stay, a space becomes '+', every other byte becomes %XY.
	/// </summary>
	public static class URLEncoder
	{
		public static string Encode(string s)
		{
			return Encode(s, "UTF-8");
		}

		public static string Encode(string s, string enc)
		{
			byte[] bytes = Encoding.GetEncoding(enc).GetBytes(s);
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes)
			{
				// Casting a byte keeps its value, so bytes from 0x80 up never match the kept
				// ranges and are escaped: "é" in UTF-8 is C3 A9 and becomes "%C3%A9".
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '*' || c == '_')
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(b.ToString("X2"));
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// java.net.URLDecoder: '+' becomes a space and %XY the byte XY.
	/// </summary>
	public static class URLDecoder
	{
		public static string Decode(string s)
		{
			return Decode(s, "UTF-8");
		}

		public static string Decode(string s, string enc)
		{
			System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
			StringBuilder sb = new StringBuilder();
			Encoding encoding = Encoding.GetEncoding(enc);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '%')
				{
					// A '%' needs two more characters after it; with fewer, this throws instead of
					// reading past the end.
					if (i + 2 >= s.Length)
					{
						throw new System.ArgumentException("URLDecoder: incomplete escape");
					}
					// Escaped bytes are gathered until a plain character or the end, then decoded
					// together, so a multi-byte sequence such as %C3%A9 turns back into one "é"; a
					// non-hex pair makes Convert.ToByte throw.
					bytes.Add(System.Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
					continue;
				}
				if (bytes.Count > 0)
				{
					sb.Append(encoding.GetString(bytes.ToArray()));
					bytes.Clear();
				}
				sb.Append(c == '+' ? ' ' : c);
			}
			if (bytes.Count > 0)
			{
				sb.Append(encoding.GetString(bytes.ToArray()));
			}
			return sb.ToString();
		}
	}
}
