/*
 * Boxes an int and converts it to and from text in radix 2, 8, 10 or 16 through System.Int32 and
 * System.Convert.
 */
using System;

namespace java.lang
{
	public class JInteger
	{
		public const int MAX_VALUE = (int)0x7fffffff;
		public const int MIN_VALUE = unchecked((int)0x80000000);

		private int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public static implicit operator int(JInteger s)
		{
			return s.IntValue();
		}
		public static implicit operator JInteger(int s)
		{
			return new JInteger(s);
		}

		public int IntValue()
		{
			return value_;
		}

		public static JInteger ValueOf(string s)
		{
			return new JInteger(JInteger.ParseInt(s));
		}

		public static JInteger ValueOf(string s, int radix)
		{
			return new JInteger(ParseInt(s, radix));
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public static string ToString(int i)
		{
			return i.ToString();
		}

		/// <summary>
		/// Radix 2, 8, 10 or 16 is supported. In radix 16, -255 gives "-ff"; the value is
		/// widened to long before Math.Abs so MIN_VALUE does not overflow.
		/// </summary>
		public static string ToString(int i, int radix)
		{
			if (i >= 0) {
				// Non-negative values print directly, so 10 in radix 2 gives "1010".
				return System.Convert.ToString(i, radix);
			} else {
				// For a negative value, Convert.ToString would print two's complement digits in
				// radix 2, 8 or 16, so the sign is split off: -8 in radix 2 gives "-1000".
				return "-" + System.Convert.ToString(System.Math.Abs((long)i), radix);
			}
		}

		public static string ToBinaryString(int i)
		{
			return System.Convert.ToString(i, 2);
		}

		/// <summary>
		/// Negative values come out as two's complement, so -1 gives "ffffffff".
		/// </summary>
		public static string ToHexString(int i)
		{
			return System.Convert.ToString(i, 16);
		}

		public static string ToOctalString(int i)
		{
			return System.Convert.ToString(i, 8);
		}

		public static int ParseInt(string s)
		{
			return Int32.Parse(s);
		}

		public static int ParseInt(string s, int radix)
		{
			if (radix == 16) {
				// HexNumber accepts no sign character.
				return Int32.Parse(s, System.Globalization.NumberStyles.HexNumber);
			}
			if (radix == 2 || radix == 8) {
				// Convert.ToInt32 with a radix takes no minus sign, so the sign is stripped and
				// the result negated: "-101" in radix 2 gives -5.
				return s.StartsWith("-") ? -System.Convert.ToInt32(s.Substring(1), radix) : System.Convert.ToInt32(s, radix);
			}
			return Int32.Parse(s);
		}

		public override bool Equals(object obj)
		{
			if (obj is JInteger)
			{
				return this.value_ == ((JInteger)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
