using System.Security.Cryptography;
using java;

#if FW_SERVER && FW_OBFUSCATION
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// 秘匿数値(抽象クラス)
    /// </summary>
    public abstract class SecureNumber
    {
        protected static java.util.JRandom random_;
        protected static long hacking_;

        protected long bitmask_;
        protected long acg;
        protected long ach;

        private object lock_set_long = new object();
        private object lock_get_long = new object();

        /// <summary>
        /// Create
        /// </summary>
        public SecureNumber()
        {
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="value">value</param>
        public SecureNumber(long value)
        {
            SetLong(value);
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="src">original object</param>
        public SecureNumber(SecureNumber src)
        {
            SetLong(src.GetLong());
        }

        /// <summary>
        /// long値の入力
        /// </summary>
        /// <param name="value">long値</param>
        /// <returns>this object</returns>
        protected SecureNumber SetLong(long value)
        {
            lock (lock_set_long)
            {
                if (random_ == null)
                {
                    random_ = new java.util.JRandom();
                }
                bitmask_ = 0x22 | random_.NextInt();

                acg = value;
                ach = Generate(value);
                return this;
            }
        }

        /// <summary>
        /// byteで取得
        /// </summary>
        /// <returns>byte値</returns>
        protected byte GetByte()
        {
            return (byte)GetLong();
        }

        /// <summary>
        /// shortで取得
        /// </summary>
        /// <returns>short値</returns>
        protected short GetShort()
        {
            return (short)GetLong();
        }

        /// <summary>
        /// int値で取得
        /// </summary>
        /// <returns>int値</returns>
        protected int GetInt()
        {
            return (int)GetLong();
        }

        /// <summary>
        /// 秘匿値を返します。
        /// </summary>
        /// <returns>long値</returns>
        protected long GetLong()
        {
            lock (lock_get_long)
            {
                long answer = Generate(ach);
                if (answer != acg)
                {
                    hacking_++;
                    acg = answer;
                }
                return answer;
            }
        }

        /// <summary>
        /// Generate an ach value.
        /// </summary>
        private long Generate(long value)
        {
            return ~(value | ~bitmask_) | (value & ~bitmask_);
        }

        /// <summary>
        /// 文字列の取得
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            return java.lang.JString.ValueOf(GetLong());
        }

        /// <summary>
        /// ハッキング回数を取得
        /// </summary>
        public static long GetHackingCount()
        {
            return hacking_;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
