/*
 * Packs single bits into bytes, least significant bit first, and hands each finished byte to a
 * ByteListOutputStream. A partly filled byte is only pushed out when one of the ToByteArray
 * methods is called.
 */
namespace bririlin.unity.io
{
    /// <summary>ビット配列の出力ストリームです。
    /// 
    /// </summary>
    public class BitArrayOutputStream
    {
        protected ByteListOutputStream blos_;
        protected int buf_;
        protected int len_;
        /// <summary>
        /// Counts every bit written, including bits still pending in buf_; Size, by contrast,
        /// counts only bytes already stored.
        /// </summary>
        protected int count_;
        public BitArrayOutputStream()
        {
            blos_ = new ByteListOutputStream();
        }
        public void Close()
        {
            if (blos_ != null)
            {
                blos_.Close();
            }
            blos_ = null;
        }
        public void Reset()
        {
            blos_.Reset();
        }
        public int Size()
        {
            return blos_.Size();
        }
        public int BitCount()
        {
            return count_;
        }
        public byte[] ToByteArray()
        {
            // A byte is appended here only when bits are pending.
            if (len_ > 0)
            {
                blos_.Write(buf_);
                buf_ = len_ = 0;
            }
            return blos_.ToByteArray();
        }
        public byte[] ToByteArray(int index, int length)
        {
            return ToByteArray(index, length, null);
        }
        public byte[] ToByteArray(int index, int length, byte[] dst)
        {
            // A pending partial byte is stored with its unused high bits as zero, so a later Write
            // starts a new byte rather than filling that one.
            if (len_ > 0)
            {
                blos_.Write(buf_);
                buf_ = len_ = 0;
            }
            return blos_.ToByteArray(index, length, dst);
        }
        public void Write(int b)
        {
            // Only the lowest bit of b is kept, placed at position len_; writing 1, 0, 1 leaves
            // buf_ at 5 and len_ at 3.
            buf_ |= (b & 0x01) << len_;
            count_++;
            if (++len_ >= 8)
            {
                blos_.Write(buf_);
                buf_ = len_ = 0;
            }
        }

        public void Flush()
        {
        }
    }

}
