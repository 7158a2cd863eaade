/*
 * Boxes a long and converts it to and from text, with radix 2, 8 and 16 handled apart from
 * decimal.
 */
using System;

namespace java.lang
{
	public class JLong
	{
		public const long MAX_VALUE = 0x7fffffffffffffffL;
		public const long MIN_VALUE = unchecked((long)0x8000000000000000L);

		private long value_;

		public JLong(long value)
		{
			value_ = value;
		}

		public static implicit operator long(JLong s)
		{
			return s.LongValue();
		}
		public static implicit operator JLong(long s)
		{
			return new JLong(s);
		}

		public long LongValue()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public static string ToString(long i)
		{
			return i.ToString();
		}

		/// <summary>
		/// Radix 2, 8, 10 or 16 is supported. In radix 16, -16 gives "-10"; MIN_VALUE negates to
		/// itself, whose two's complement digits are its magnitude.
		/// </summary>
		public static string ToString(long i, int radix)
		{
			// Decimal output already carries a sign, so a negative value is printed as it is only
			// in radix 10: -7 gives "-7".
			if (i >= 0 || radix == 10) {
				return System.Convert.ToString(i, radix);
			} else {
				// Other radixes would give two's complement digits, so the magnitude is printed
				// after a minus: -5 in radix 2 gives "-101".
				return "-" + System.Convert.ToString(unchecked(-i), radix);
			}
		}

		public static long ParseLong(string s)
		{
			return Int64.Parse(s);
		}

		public static long ParseLong(string s, int radix)
		{
			if (radix == 16) {
				return Int64.Parse(s, System.Globalization.NumberStyles.HexNumber);
			}
			if (radix == 2 || radix == 8) {
				// Convert.ToInt64 with radix 2 or 8 takes no minus sign, so the sign is stripped
				// and the value negated: "-777" in radix 8 gives -511.
				if (s.StartsWith("-")) {
					return -Convert.ToInt64(s.Substring(1), radix);
				}
				return Convert.ToInt64(s, radix);
			}
			return Int64.Parse(s);

		}

		public override bool Equals(object obj)
		{
			if (obj is JLong)
			{
				return this.value_ == ((JLong)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
