/*
 * Wraps a short in SecureNumber storage and converts implicitly both ways, so it can stand in for
 * a plain short.
 */
namespace bririlin.unity.util
{
    /// <summary>
    /// 秘匿short値
    /// </summary>
    public class SecureShort : SecureNumber
    {
        public SecureShort()
            : base()
        {
        }

        public SecureShort(short value)
            : base(value)
        {
        }

        public static implicit operator short(SecureShort s)
        {
            // Converting a null SecureShort to short throws, because Get is called on it.
            return s.Get();
        }

        public static implicit operator SecureShort(short s)
        {
            return new SecureShort(s);
        }

        public short Get()
        {
            return GetShort();
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureShort)
            {
                // Equality compares values; an object that is not a SecureShort is equal only if
                // it is this same reference.
                return Get() == ((SecureShort)obj).Get();
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return ach.GetHashCode();
        }
    }
}
