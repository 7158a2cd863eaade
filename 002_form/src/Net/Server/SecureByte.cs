#if FW_SERVER && FW_OBFUSCATION
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// 秘匿byte値
    /// </summary>
    public class SecureByte : SecureNumber
    {
        /// <summary>
        /// Create
        /// </summary>
        public SecureByte()
            : base()
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureByte(sbyte value)
            : base(value)
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        public SecureByte(SecureByte src)
            : base()
        {
            SetLong(src.GetLong());
        }

        public static implicit operator sbyte(SecureByte s)
        {
            return s.Get();
        }

        public static implicit operator SecureByte(sbyte s)
        {
            return new SecureByte(s);
        }

        public static SecureByte operator ++(SecureByte z)
        {
            return new SecureByte((sbyte)(z.Get() + 1));
        }

        public static SecureByte operator --(SecureByte z)
        {
            return new SecureByte((sbyte)(z.Get() - 1));
        }

        internal SecureByte Set(sbyte value)
        {
            SetLong(value);
            return this;
        }

        internal SecureByte Set(SecureByte value)
        {
            SetLong(value.GetLong());
            return this;
        }

        public sbyte Get()
        {
            return (sbyte)GetLong();
        }

        public static SecureByte[] Array(int n)
        {
            SecureByte[] ret = new SecureByte[n];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new SecureByte();
            }
            return ret;
        }

        public static SecureByte[][] Array(int n1, int n2)
        {
            SecureByte[][] ret = java.util.JTool.MakeArray<SecureByte[][]>(new int[] { n1, n2 });
            for (int i = 0; i < ret.Length; i++)
            {
                for (int k = 0; k < ret[i].Length; k++)
                {
                    ret[i][k] = new SecureByte();
                }
            }
            return ret;
        }

        /// <summary>
        /// SecureByteを配列の各要素に代入
        /// </summary>
        public static void Arraycopy(
            SecureByte[] srcArray,
            int srcIndex,
            SecureByte[] dstArray,
            int dstIndex,
            int length
            )
        {
            for (int i = 0; i < dstArray.Length; i++)
            {
                if (dstArray[i] == null)
                {
                    dstArray[i] = new SecureByte();
                }
            }
            for (int i = 0; i < length; i++)
            {
                dstArray[dstIndex + i].Set(srcArray[srcIndex + i]);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SecureByte)
            {
                return Get() == ((SecureByte)obj).Get();
            }
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return ach.GetHashCode();
        }
    }

#if FW_SERVER && FW_OBFUSCATION
    public class SecureByteArray : SecureNumber
#else
    public sealed class SecureByteArray : SecureNumber
#endif
    {
        private byte[] original_;
        private byte[] value_;
        private byte[] buffer_;

        public SecureByteArray()
        {
            Set(new byte[0]);
        }

        public SecureByteArray(byte[] ary)
        {
            Set(ary);
        }

        public SecureByteArray(SecureByteArray src)
        {
            Set(src.Get());
        }

        public byte this[int index]
        {
            get
            {
                return Generate(value_[index]);
            }
        }

        public int length;

        public static implicit operator byte[](SecureByteArray s)
        {
            return s.ToArray();
        }

        public static implicit operator SecureByteArray(byte[] s)
        {
            return new SecureByteArray(s);
        }

        public SecureByteArray Set(byte[] ary)
        {
            if (random_ == null)
            {
                random_ = new java.util.JRandom();
            }
            bitmask_ = 0x22 | random_.NextInt();

            original_ = ary;
            value_ = new byte[ary.Length];
            Generate(original_, value_);
            length = value_.Length;
            return this;
        }

        public byte[] Get()
        {
            if (buffer_ == null || buffer_.Length != value_.Length)
            {
                buffer_ = new byte[value_.Length];
            }
            Generate(value_, buffer_);
            for (int i = 0; i < buffer_.Length; i++)
            {
                if (buffer_[i] != original_[i])
                {
                    hacking_++;
                    java.lang.JSystem.Arraycopy(buffer_, 0, original_, 0, buffer_.Length);
                    break;
                }
            }
            return buffer_;
        }

        public byte[] ToArray()
        {
            return Get();
        }

        private void Generate(byte[] from, byte[] to)
        {
            for (int i = 0; i < from.Length; i++)
            {
                to[i] = Generate(from[i]);
            }
        }

        private byte Generate(byte value)
        {
            return (byte)(~(value | ~bitmask_) | (value & ~bitmask_));
        }

        public static void Arraycopy(
            SecureByteArray srcArray,
            int srcIndex,
            SecureByteArray dstArray,
            int dstIndex,
            int length
            )
        {
            byte[] dst = dstArray.ToArray();
            byte[] src = srcArray.ToArray();
            java.lang.JSystem.Arraycopy(src, srcIndex, dst, dstIndex, length);
            dstArray.Set(dst);
        }

        public static SecureByteArray ValueOf(byte[] ary)
        {
            if (ary == null)
            {
                return null;
            }
            return new SecureByteArray(ary);
        }

        public static byte[] ToArray(SecureByteArray ary)
        {
            if (ary == null)
            {
                return null;
            }
            return ary.Get();
        }
    }
}
