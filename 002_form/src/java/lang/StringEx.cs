/*
 * Extension methods give .NET strings the java.lang.String call names, each forwarding to the
 * matching .NET member with Java's argument conventions translated.
 */
using System;
using System.Text;

namespace java.lang
{
	/// <summary>
	/// java.lang.String methods for .NET strings.
	/// </summary>
	public static class StringEx
	{
		public static int Length(this string s)
		{
			return s.Length;
		}

		public static char CharAt(this string s, int index)
		{
			return s[index];
		}

		/// <summary>Java substring(begin): from begin to the end.</summary>
		public static string SubstringJ(this string s, int begin)
		{
			return s.Substring(begin);
		}

		/// <summary>Java substring(begin, end): end is exclusive.</summary>
		public static string SubstringJ(this string s, int begin, int end)
		{
			// Java passes an exclusive end index and .NET a length, so SubstringJ(2, 5) on
			// "abcdef" takes 5 - 2 = 3 characters, giving "cde".
			return s.Substring(begin, end - begin);
		}

		public static bool StartsWith(this string s, string prefix, int offset)
		{
			// An offset below zero, or too near the end for the prefix to fit, returns false
			// instead of throwing; the comparison is ordinal, so neither case nor culture is
			// folded.
			if (offset < 0 || offset > s.Length - prefix.Length) return false;
			return string.CompareOrdinal(s, offset, prefix, 0, prefix.Length) == 0;
		}

		public static byte[] GetBytes(this string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		public static string ToLowerCase(this string s)
		{
			return s.ToLowerInvariant();
		}

		public static bool EqualsIgnoreCase(this string s, string other)
		{
			return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
