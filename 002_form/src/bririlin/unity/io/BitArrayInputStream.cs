/*
 * Reads a byte array one bit at a time, least significant bit of each byte first. A byte index and
 * a bit position advance together, and Skip is built on repeated Read calls.
 */
namespace bririlin.unity.io
{
    /// <summary>ビット配列の入力ストリームです。
    /// 
    /// </summary>
    public class BitArrayInputStream
    {
        protected byte[] buf_;
        protected int index_;
        protected int bit_;

        public BitArrayInputStream(byte[] buf)
        {
            buf_ = buf;
            bit_ = 0;
        }

        public BitArrayInputStream(byte[] buf, int offset)
        {
            buf_ = buf;
            index_ = offset;
            bit_ = 0;
        }

        /// <summary>
        /// Returns 0 or 1, or -1 once every byte is used. For example, the byte 0x05 yields 1, 0,
        /// 1, then five 0s.
        /// </summary>
        public int Read()
        {
            if (index_ >= buf_.Length)
            {
                return -1;
            }
            int ret = (buf_[index_] >> bit_) & 0x01;
            if (++bit_ >= 8)
            {
                index_++;
                bit_ = 0;
            }
            return ret;
        }

        public void Close()
        {
            buf_ = null;
        }
        /// <summary>
        /// Counts bits, not bytes, and stops early when the data runs out.
        /// </summary>
        public long Skip(long n)
        {
            long c = 0;
            long b = 0;
            while (b < n)
            {
                if (Read() == -1)
                {
                    break;
                }
                b = b + 1;
                c = c + 1;
            }
            return c;
        }
    }
}
