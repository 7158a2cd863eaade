using System.Collections.Generic;
using System.Text;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		/// <summary>
		/// Splits at every separator; empty pieces are kept.
		/// </summary>
		public static string[] Split(string src, string separator)
		{
			return src.Split(new string[] { separator }, System.StringSplitOptions.None);
		}

		/// <summary>
		/// Splits at every separator: each piece trimmed when trim is set, empty pieces left out
		/// when removeEmpty is set, the separator matched in any case when ignoreCase is set.
		/// </summary>
		public static string[] Split(string src, string separator, bool trim, bool removeEmpty, bool ignoreCase)
		{
			List<string> ret = new List<string>();
			int start = 0;
			System.StringComparison cmp = ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
			while (true)
			{
				int pos = src.IndexOf(separator, start, cmp);
				string piece = (pos < 0) ? src.Substring(start) : src.Substring(start, pos - start);
				if (trim) piece = piece.Trim();
				if (!removeEmpty || piece.Length > 0) ret.Add(piece);
				if (pos < 0) break;
				start = pos + separator.Length;
			}
			return ret.ToArray();
		}

		public static string Replace(string src, string from, string to)
		{
			return src.Replace(from, to);
		}

		/// <summary>
		/// Fills the placeholders &lt;0&gt;, &lt;1&gt;, ... with the tab-separated pieces of args.
		/// </summary>
		public static string Replace(string src, string args)
		{
			if (src == null || string.IsNullOrEmpty(args)) return src;
			string[] values = Split(args, "\t");
			for (int i = 0; i < values.Length; i++)
			{
				src = src.Replace("<" + i + ">", values[i]);
			}
			return src;
		}

		/// <summary>
		/// Pads the text to the given width: on the left, or on the right when leftAlign is set.
		/// </summary>
		public static string FormatString(string src, int width, char pad = ' ', bool leftAlign = false)
		{
			return leftAlign ? src.PadRight(width, pad) : src.PadLeft(width, pad);
		}

		/// <summary>
		/// UTF-8 text; a leading byte order mark is dropped. Null gives null.
		/// </summary>
		public static string GetString(byte[] data)
		{
			if (data == null) return null;
			string s = Encoding.UTF8.GetString(data);
			if (s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
			return s;
		}

		/// <summary>
		/// The lines of a text file in the pack, without line ends; empty lines are left out. Null
		/// when the pack has no such file.
		/// </summary>
		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			return LoadStringArray(jar, name, false);
		}

		/// <summary>
		/// As above; with trim, each line is trimmed of white space first.
		/// </summary>
		public static string[] LoadStringArray(JarInflater jar, string name, bool trim)
		{
			byte[] data = jar.GetData(name);
			if (data == null) return null;
			string text = GetString(data);
			List<string> lines = new List<string>();
			foreach (string l in text.Replace("\r", string.Empty).Split('\n'))
			{
				string line = trim ? l.Trim() : l;
				if (line.Length > 0) lines.Add(line);
			}
			return lines.ToArray();
		}

		/// <summary>
		/// The tab-separated values of a string handed back by the device plug-in.
		/// </summary>
		public static string[] GetStrArray(string src)
		{
			if (src == null) return null;
			return Split(src, "\t");
		}
	}
}
