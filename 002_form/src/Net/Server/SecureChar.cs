using java;
using java.lang;

#if FW_SERVER && FW_OBFUSCATION
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// 秘匿char値
    /// </summary>
    public class SecureChar : SecureNumber
    {
        /// <summary>
        /// Create
        /// </summary>
        public SecureChar()
            : base()
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureChar(char value)
            : base(value)
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureChar(SecureChar src)
            : base()
        {
            SetLong(src.GetLong());
        }

        public static implicit operator char(SecureChar s)
        {
            return s.Get();
        }

        public static implicit operator SecureChar(char s)
        {
            return new SecureChar(s);
        }

        internal SecureChar Set(char value)
        {
            SetLong(value);
            return this;
        }

        internal SecureChar Set(SecureChar value)
        {
            SetLong(value.GetLong());
            return this;
        }

        public char Get()
        {
            return (char)GetLong();
        }

        public static SecureChar[] Array(int n)
        {
            SecureChar[] ret = new SecureChar[n];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new SecureChar();
            }
            return ret;
        }

        public static SecureChar[][] Array(int n1, int n2)
        {
            SecureChar[][] ret = java.util.JTool.MakeArray<SecureChar[][]>(new int[] { n1, n2 });
            for (int i = 0; i < ret.Length; i++)
            {
                for (int k = 0; k < ret[i].Length; k++)
                {
                    ret[i][k] = new SecureChar();
                }
            }
            return ret;
        }

        /// <summary>
        /// SecureCharを配列の各要素に代入
        /// </summary>
        public static void Arraycopy(
            SecureChar[] srcArray,
            int srcIndex,
            SecureChar[] dstArray,
            int dstIndex,
            int length
            )
        {
            for (int i = 0; i < dstArray.Length; i++)
            {
                if (dstArray[i] == null)
                {
                    dstArray[i] = new SecureChar();
                }
            }
            for (int i = 0; i < length; i++)
            {
                dstArray[dstIndex + i].Set(srcArray[srcIndex + i]);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureChar)
            {
                return Get() == ((SecureChar)obj).Get();
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return ach.GetHashCode();
        }
    }
}
