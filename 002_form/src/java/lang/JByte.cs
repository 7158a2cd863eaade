/*
 * Boxes a signed byte and parses text into one, with radix 16, radix 10 and every other radix
 * taking separate paths.
 */
namespace java.lang
{
	public class JByte
	{
		public const sbyte MAX_VALUE = (sbyte)0x7f;
		public const sbyte MIN_VALUE = unchecked((sbyte)0x80);

		private sbyte value_;

		public JByte(sbyte value)
		{
			value_ = value;
		}

		public static implicit operator sbyte(JByte s)
		{
			return s.ByteValue();
		}
		public static implicit operator JByte(sbyte s)
		{
			return new JByte(s);
		}

		public sbyte ByteValue()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public static sbyte ParseByte(string s)
		{
			return sbyte.Parse(s);
		}

		public static sbyte ParseByte(string s, int radix)
		{
			if (radix == 16) {
				return sbyte.Parse(s, System.Globalization.NumberStyles.HexNumber);
			}
			if (radix != 10) {
				return ParseInRadix(s, radix);
			}
			return sbyte.Parse(s);
		}

		private static sbyte ParseInRadix(string s, int radix)
		{
			// An optional leading sign is consumed; a lone sign or an empty string throws
			// FormatException.
			bool negative = s.Length > 0 && s[0] == '-';
			int start = (negative || (s.Length > 0 && s[0] == '+')) ? 1 : 0;
			if (start == s.Length) throw new System.FormatException();
			int result = 0;
			for (int i = start; i < s.Length; i++) {
				char c = char.ToLowerInvariant(s[i]);
				// Digits map 0-9 and then a-z to 10-35; case is folded first, and a digit not
				// below radix throws FormatException.
				int d = (c >= '0' && c <= '9') ? c - '0' : (c >= 'a' && c <= 'z') ? c - 'a' + 10 : -1;
				if (d < 0 || d >= radix) throw new System.FormatException();
				result = result * radix + d;
				// Checking after each digit keeps result small; 128 is still allowed so that a
				// negative input can reach -128 below.
				if (result > 128) throw new System.OverflowException();
			}
			if (negative) result = -result;
			// Tracing "-200" in radix 8: result goes 2, 16, 128, is negated to -128 and returned;
			// "200" stays 128 and throws OverflowException.
			if (result > 127) throw new System.OverflowException();
			return (sbyte)result;
		}

		public override bool Equals(object obj)
		{
			if (obj is JByte)
			{
				return this.value_ == ((JByte)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
