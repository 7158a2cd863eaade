using java;
using java.lang;

#if FW_SERVER && FW_OBFUSCATION
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// 秘匿long値
    /// </summary>
    public class SecureLong : SecureNumber
    {
        /// <summary>
        /// Create
        /// </summary>
        public SecureLong()
            : base()
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureLong(long value)
            : base(value)
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureLong(SecureLong src)
            : base()
        {
            SetLong(src.GetLong());
        }

        public static implicit operator long(SecureLong s)
        {
            return s.Get();
        }

        public static implicit operator SecureLong(long s)
        {
            return new SecureLong(s);
        }

        public static implicit operator SecureLong(int s)
        {
            return new SecureLong((long)s);
        }

        public static implicit operator SecureLong(short s)
        {
            return new SecureLong((long)s);
        }

        public static implicit operator SecureLong(sbyte s)
        {
            return new SecureLong((long)s);
        }

        public static implicit operator SecureLong(SecureInt s)
        {
            return new SecureLong((long)s.Get());
        }

        public static implicit operator SecureLong(SecureShort s)
        {
            return new SecureLong((long)s.Get());
        }

        public static implicit operator SecureLong(SecureByte s)
        {
            return new SecureLong((long)s.Get());
        }

        public static SecureLong operator ++(SecureLong z)
        {
            return new SecureLong(z.Get() + 1);
        }

        public static SecureLong operator --(SecureLong z)
        {
            return new SecureLong(z.Get() - 1);
        }

        internal SecureLong Set(long value)
        {
            SetLong(value);
            return this;
        }

        internal SecureLong Set(SecureLong value)
        {
            SetLong(value.GetLong());
            return this;
        }

        public long Get()
        {
            return GetLong();
        }

        public static SecureLong[] Array(int n)
        {
            SecureLong[] ret = new SecureLong[n];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new SecureLong();
            }
            return ret;
        }

        public static SecureLong[][] Array(int n1, int n2)
        {
            SecureLong[][] ret = java.util.JTool.MakeArray<SecureLong[][]>(new int[] { n1, n2 });
            for (int i = 0; i < ret.Length; i++)
            {
                for (int k = 0; k < ret[i].Length; k++)
                {
                    ret[i][k] = new SecureLong();
                }
            }
            return ret;
        }

        /// <summary>
        /// SecureLongを配列の各要素に代入
        /// </summary>
        public static void Arraycopy(
            SecureLong[] srcArray,
            int srcIndex,
            SecureLong[] dstArray,
            int dstIndex,
            int length
            )
        {
            for (int i = 0; i < dstArray.Length; i++)
            {
                if (dstArray[i] == null)
                {
                    dstArray[i] = new SecureLong();
                }
            }
            for (int i = 0; i < length; i++)
            {
                dstArray[dstIndex + i].Set(srcArray[srcIndex + i]);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureLong)
            {
                return Get() == ((SecureLong)obj).Get();
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return ach.GetHashCode();
        }
    }
}
