namespace bririlin.unity.secure
{
	internal static class Mask
	{
		private static readonly System.Random random_ = new System.Random();

		internal static long Next()
		{
			lock (random_) {
				return random_.NextInt64();
			}
		}
	}

	/// <summary>An sbyte kept masked in memory.</summary>
	public struct XByte
	{
		private readonly long mask_;
		private readonly long value_;

		public XByte(sbyte value)
		{
			mask_ = Mask.Next();
			value_ = value ^ mask_;
		}

		public static implicit operator sbyte(XByte x)
		{
			return (sbyte)(x.value_ ^ x.mask_);
		}

		public static implicit operator XByte(sbyte value)
		{
			return new XByte(value);
		}
	}

	/// <summary>A short kept masked in memory.</summary>
	public struct XShort
	{
		private readonly long mask_;
		private readonly long value_;

		public XShort(short value)
		{
			mask_ = Mask.Next();
			value_ = value ^ mask_;
		}

		public static implicit operator short(XShort x)
		{
			return (short)(x.value_ ^ x.mask_);
		}

		public static implicit operator XShort(short value)
		{
			return new XShort(value);
		}
	}

	/// <summary>A int kept masked in memory.</summary>
	public struct XInt
	{
		private readonly long mask_;
		private readonly long value_;

		public XInt(int value)
		{
			mask_ = Mask.Next();
			value_ = value ^ mask_;
		}

		public static implicit operator int(XInt x)
		{
			return (int)(x.value_ ^ x.mask_);
		}

		public static implicit operator XInt(int value)
		{
			return new XInt(value);
		}
	}

	/// <summary>A long kept masked in memory.</summary>
	public struct XLong
	{
		private readonly long mask_;
		private readonly long value_;

		public XLong(long value)
		{
			mask_ = Mask.Next();
			value_ = value ^ mask_;
		}

		public static implicit operator long(XLong x)
		{
			return (long)(x.value_ ^ x.mask_);
		}

		public static implicit operator XLong(long value)
		{
			return new XLong(value);
		}
	}

	/// <summary>
	/// A string kept as its own type in saved data, so a reader can tell it from other fields.
	/// </summary>
	public class XString
	{
		private readonly string value_;

		private XString(string value)
		{
			value_ = value;
		}

		public static XString ValueOf(string value)
		{
			return (value == null) ? null : new XString(value);
		}

		public static implicit operator string(XString s)
		{
			return (s == null) ? null : s.value_;
		}

		public override string ToString()
		{
			return value_;
		}
	}
}
