/*
 * Keeps a string only as its UTF-8 bytes inside a SecureByteArray and decodes them again on every
 * read. The string helpers, conversions, equality and hash all work on this freshly decoded text.
 * ValueOf and the static ToString carry null through both conversions, so a null string becomes a
 * null SecureString and turns back into null.
 */
using System.Text;

namespace bririlin.unity.util
{
    /// <summary>
    /// 秘匿文字列: the UTF-8 bytes are kept masked in a SecureByteArray.
    /// </summary>
    public sealed class SecureString
    {
        private SecureByteArray value_;

        public SecureString(string value)
        {
            // A null value throws here from GetBytes; ValueOf is the way in that accepts null.
            value_ = new SecureByteArray(Encoding.UTF8.GetBytes(value));
        }

        public string Get()
        {
            return Encoding.UTF8.GetString(value_.Get());
        }

        public bool StartsWith(string value)
        {
            // Ordinal comparison matches the characters exactly and does not depend on culture.
            return Get().StartsWith(value, System.StringComparison.Ordinal);
        }

        public int IndexOf(char value)
        {
            return Get().IndexOf(value);
        }

        public bool EndsWith(string value)
        {
            return Get().EndsWith(value, System.StringComparison.Ordinal);
        }

        public int Length()
        {
            return Get().Length;
        }

        public static implicit operator SecureString(string s)
        {
            return ValueOf(s);
        }

        public static implicit operator string(SecureString s)
        {
            return ToString(s);
        }

        public static SecureString ValueOf(string value)
        {
            if (value == null)
            {
                return null;
            }
            return new SecureString(value);
        }

        public static string ToString(SecureString s)
        {
            if (s == null)
            {
                return null;
            }
            return s.Get();
        }

        public override string ToString()
        {
            return Get();
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureString)
            {
                // A SecureString also equals a plain string with the same text, but a string's own
                // Equals returns false when given a SecureString.
                return Get() == ((SecureString)obj).Get();
            }
            if (obj is string)
            {
                return Get() == (string)obj;
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the decoded text, so SecureStrings that are equal hash alike.
            return Get().GetHashCode();
        }
    }
}
