using java;
using java.lang;

#if FW_SERVER && FW_OBFUSCATION
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// 秘匿int値
    /// </summary>
    public class SecureInt : SecureNumber
    {
        /// <summary>
        /// Create
        /// </summary>
        public SecureInt()
            : base()
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureInt(int value)
            : base(value)
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureInt(SecureInt src)
            : base()
        {
            SetLong(src.GetLong());
        }

        public static implicit operator int(SecureInt s)
        {
            return s.Get();
        }

        public static implicit operator SecureInt(int s)
        {
            return new SecureInt(s);
        }

        public static implicit operator SecureInt(short s)
        {
            return new SecureInt((int)s);
        }

        public static implicit operator SecureInt(sbyte s)
        {
            return new SecureInt((int)s);
        }

        public static implicit operator SecureInt(SecureShort s)
        {
            return new SecureInt((int)s.Get());
        }

        public static implicit operator SecureInt(SecureByte s)
        {
            return new SecureInt((int)s.Get());
        }

        public static SecureInt operator ++(SecureInt z)
        {
            return new SecureInt(z.Get() + 1);
        }

        public static SecureInt operator --(SecureInt z)
        {
            return new SecureInt(z.Get() - 1);
        }

        internal SecureInt Set(int value)
        {
            SetLong(value);
            return this;
        }

        internal SecureInt Set(SecureInt value)
        {
            SetLong(value.GetLong());
            return this;
        }

        public int Get()
        {
            return (int)GetLong();
        }

        public static SecureInt[] Array(int n)
        {
            SecureInt[] ret = new SecureInt[n];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new SecureInt();
            }
            return ret;
        }

        public static SecureInt[][] Array(int n1, int n2)
        {
            SecureInt[][] ret = java.util.JTool.MakeArray<SecureInt[][]>(new int[] { n1, n2 });
            for (int i = 0; i < ret.Length; i++)
            {
                for (int k = 0; k < ret[i].Length; k++)
                {
                    ret[i][k] = new SecureInt();
                }
            }
            return ret;
        }

        /// <summary>
        /// SecureIntを配列の各要素に代入
        /// </summary>
        public static void Arraycopy(
            SecureInt[] srcArray,
            int srcIndex,
            SecureInt[] dstArray,
            int dstIndex,
            int length
            )
        {
            for (int i = 0; i < dstArray.Length; i++)
            {
                if (dstArray[i] == null)
                {
                    dstArray[i] = new SecureInt();
                }
            }
            for (int i = 0; i < length; i++)
            {
                dstArray[dstIndex + i].Set(srcArray[srcIndex + i]);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureInt)
            {
                return Get() == ((SecureInt)obj).Get();
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return ach.GetHashCode();
        }
    }
}
