/*
 * Boxes a UTF-16 char and forwards Java-style character tests and case mapping to System.Char.
 */
using System;

namespace java.lang
{
	public class JCharacter
	{
		public const char MAX_VALUE = (char)0xffff;
		public const char MIN_VALUE = (char)0x0000;

		private char value_;

		public JCharacter(char value)
		{
			value_ = value;
		}

		public static implicit operator char(JCharacter s)
		{
			return s.CharValue();
		}
		public static implicit operator JCharacter(char s)
		{
			return new JCharacter(s);
		}

		public char CharValue()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		/// <summary>
		/// Char.IsDigit accepts any Unicode decimal digit, not only '0' to '9'.
		/// </summary>
		public static bool IsDigit(char ch)
		{
			return Char.IsDigit(ch);
		}
		public static bool IsLowerCase(char ch)
		{
			return Char.IsLower(ch);
		}
		public static bool IsUpperCase(char ch)
		{
			return Char.IsUpper(ch);
		}

		/// <summary>
		/// Char.ToLower and Char.ToUpper apply the current culture's casing rules.
		/// </summary>
		public static char ToLowerCase(char ch)
		{
			return Char.ToLower(ch);
		}
		public static char ToUpperCase(char ch)
		{
			return Char.ToUpper(ch);
		}

		/// <summary>
		/// Any object that is not a JCharacter, null included, gives false, because ReferenceEquals
		/// with this cannot hold for it.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is JCharacter)
			{
				return this.value_ == ((JCharacter)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
