/*
 * Holds a whole number of any size for the SRP login and offers only what that needs: building
 * from a long, unsigned big-endian bytes or text; exporting bytes; modular power; arithmetic; and
 * comparison. Every operation returns a new instance and the wrapped value is readonly, so
 * instances never change and can be shared. Text in radix 16 is read as hex, and any other radix
 * is read as decimal.
 */
using System;
using System.Globalization;

namespace Cryptography
{
    /// <summary>
    /// Whole number of any size for the SRP login, a thin wrapper over System.Numerics.BigInteger.
    /// Byte arrays are read and written big-endian and unsigned: getBytes gives the shortest form
    /// with no sign byte, and a byte array is never read as negative.
    /// </summary>
    [Serializable]
    public class BigInteger
    {
        private readonly System.Numerics.BigInteger value;

        private BigInteger(System.Numerics.BigInteger value)
        {
            this.value = value;
        }

        public BigInteger(long value) : this(new System.Numerics.BigInteger(value))
        {
        }

        /// <summary>
        /// The two true flags mean unsigned and big-endian: { 0x01, 0x00 } is 256, and { 0xFF } is
        /// 255, not -1.
        /// </summary>
        public BigInteger(byte[] data) : this(new System.Numerics.BigInteger(data, true, true))
        {
        }

        public BigInteger(string value, int radix) : this(Parse(value, radix))
        {
        }

        private static System.Numerics.BigInteger Parse(string text, int radix)
        {
            if (radix == 16)
            {
                // The leading "0" stops a hex string whose first digit is 8 to F from being read
                // as negative: "FF" alone would give -1, while "0FF" gives 255.
                return System.Numerics.BigInteger.Parse("0" + text, NumberStyles.AllowHexSpecifier);
            }
            // Every radix other than 16 ends up here as decimal, and the radix value itself is
            // never checked.
            return System.Numerics.BigInteger.Parse(text, CultureInfo.InvariantCulture);
        }

        public byte[] getBytes()
        {
            // Zero gets one zero byte, so the result is never an empty array.
            if (value.Sign == 0)
            {
                return new byte[] { 0 };
            }
            // Abs drops the sign, so a negative value exports the same bytes as its magnitude:
            // both -5 and 5 give { 0x05 }.
            return System.Numerics.BigInteger.Abs(value).ToByteArray(true, true);
        }

        /// <summary>this^exp mod m, always in [0, m).</summary>
        public BigInteger modPow(BigInteger exp, BigInteger m)
        {
            // The double remainder moves a negative base into [0, m) before ModPow: for -3 mod 7,
            // (-3 % 7) is -3, adding 7 gives 4, and 4 % 7 is 4.
            System.Numerics.BigInteger b = ((value % m.value) + m.value) % m.value;
            return new BigInteger(System.Numerics.BigInteger.ModPow(b, exp.value, m.value));
        }

        public static implicit operator BigInteger(long value)
        {
            return new BigInteger(value);
        }

        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value + b.value);
        }

        public static BigInteger operator -(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value - b.value);
        }

        public static BigInteger operator *(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value * b.value);
        }

        public static bool operator <(BigInteger a, BigInteger b)
        {
            return a.value < b.value;
        }

        public static bool operator >(BigInteger a, BigInteger b)
        {
            return a.value > b.value;
        }

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            // Two nulls compare equal, and null against a value compares unequal, without reading
            // value from a null side.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, b);
            }
            return a.value == b.value;
        }

        public static bool operator !=(BigInteger a, BigInteger b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            BigInteger other = obj as BigInteger;
            return !ReferenceEquals(other, null) && value == other.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
