/*
 * Boxes a short and parses text into one in radix 16, 2, 8 or decimal.
 */
namespace java.lang
{
	public class JShort
	{
		public const short MAX_VALUE = (short)0x7fff;
		public const short MIN_VALUE = unchecked((short)0x8000);

		private short value_;

		public JShort(short value)
		{
			value_ = value;
		}

		/// <summary>
		/// Converting a null JShort throws NullReferenceException.
		/// </summary>
		public static implicit operator short(JShort s)
		{
			return s.ShortValue();
		}
		public static implicit operator JShort(short s)
		{
			return new JShort(s);
		}

		public short ShortValue()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}

		public static short ParseShort(string s)
		{
			return short.Parse(s);
		}

		public static short ParseShort(string s, int radix)
		{
			if (radix == 16) {
				// HexNumber accepts no sign character.
				return short.Parse(s, System.Globalization.NumberStyles.HexNumber);
			} else if (radix == 2 || radix == 8) {
				// The minus is stripped because Convert.ToInt16 takes none with a radix, and the
				// negated int is cast back to short: "-11" in radix 2 gives -3.
				return s.StartsWith("-") ? (short)-System.Convert.ToInt16(s.Substring(1), radix) : System.Convert.ToInt16(s, radix);
			} else {
				return short.Parse(s);
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is JShort)
			{
				return this.value_ == ((JShort)obj).value_;
			}
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return value_.GetHashCode();
		}
	}
}
