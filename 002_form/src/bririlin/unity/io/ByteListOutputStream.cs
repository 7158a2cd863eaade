/*
 * Collects written bytes in a list of fixed 256-byte blocks instead of one growing array, so
 * blocks already written never move when capacity runs out. clst_ and cidx_ mark the block and
 * position of the next write, and count_ holds the total bytes. Both Write overloads step to the
 * next block when the current one is full, calling _expand to add a single block if none is left.
 * The ToByteArray methods read the blocks back in order, either as a whole or from a byte offset.
 */
using java.lang;
using java.util;
using bririlin.unity.io;
using bririlin.unity.util;

namespace bririlin.unity.io
{
    /// <summary>複数のバイト配列を作り管理する出力ストリームです。
    /// <p>
    /// 直接、初期容量までの配列を作りますが、それ以上の容量を使うと、
    /// 分割して配列を作り管理するようになります。
    /// </p>
    /// <p>
    /// 主にインターネット通信の受信などで使います。メモリコピーを抑えて、
    /// もっとも効率がよいと思われます。
    /// </p>
    /// </summary>
    public class ByteListOutputStream : java.io.OutputStream
    {
        protected const int BUFFER_SIZE = 256;
        protected byte[][] list_;
        protected int count_;
        protected int clst_, cidx_;
        public ByteListOutputStream()
        {
            _init(1);
        }
        public ByteListOutputStream(int size)
        {
            // Rounds up to whole blocks, e.g. 600 bytes gives 3 blocks. A size of 0 still gives
            // one block.
            int listNum = (size + BUFFER_SIZE -1) / BUFFER_SIZE;
            _init(listNum > 0 ? listNum : 1);
        }
        protected void _init(int listNum)
        {
            // The list starts with listNum blocks, and each block is filled up to BUFFER_SIZE
            // bytes before the next is used.
            list_ = JTool.MakeArray<byte[][]>(listNum, BUFFER_SIZE);
            count_ = 0;
            clst_ = cidx_ = 0;
        }
        public override void Close()
        {
            for (int i = list_.Length - 1; i >= 1; i--)
            {
                list_[i] = null;
            }
            list_ = null;
            count_ = 0;
            clst_ = cidx_ = 0;
        }
        public void Reset()
        {
            // Keeps only the first block, so the stream can be reused without reallocating it;
            // later writes grow the list again through _expand.
            for (int i = list_.Length - 1; i >= 1; i--)
            {
                list_[i] = null;
            }
            list_ = new byte[][]{ list_[0] };
            count_ = 0;
            clst_ = cidx_ = 0;
        }
        public int Size()
        {
            return count_;
        }
        public byte[] ToByteArray()
        {
            // Copies whole blocks in order and trims the last copy so exactly count_ bytes are
            // returned. With count_ of 600, blocks 0 and 1 give 256 bytes each and block 2 gives
            // 88.
            byte[] ret = new byte[count_];
            int index = 0;
            
            for (int i = 0; i < list_.Length; i++)
            {
                byte[] bytes = list_[i];
                int size = ret.Length - index;
                if (size > bytes.Length)
                {
                    size = bytes.Length;
                }
                JSystem.Arraycopy(bytes, 0, ret, index, size);
                index += size;
                if (index >= ret.Length){
                    break;
                }
            }
            return ret;
        }
        public byte[] ToByteArray(int index, int length)
        {
            return ToByteArray(index, length, null);
        }
        public byte[] ToByteArray(int index, int length, byte[] dst)
        {
            if (dst == null)
            {
                dst = new byte[length];
            }
            // Maps the byte offset to a block and a position within it; for example, index 300 is
            // block 1, position 44. After the first block, copying continues from position 0.
            int lst = index / BUFFER_SIZE;
            int idx = index % BUFFER_SIZE;
            int n = 0;
            // Stops when length bytes are copied or the blocks run out, so dst may be left partly
            // filled.
            for (int i = lst; i < list_.Length && n < length;  i++)
            {
                byte[] buf = list_[i];
                int len = length - n;
                if (len > buf.Length - idx)
                {
                    len = buf.Length - idx;
                }
                JSystem.Arraycopy(buf, idx, dst, n, len);
                n += len;
                idx = 0;
            }
            return dst;
        }
        public override void Write(byte[] b, int off, int len)
        {
            int s = off;
            // Copies in pieces that end at block boundaries. With cidx_ at 200 and len 100, 56
            // bytes fill the current block and 44 go to the next.
            while (len > 0)
            {
                if (cidx_ >= BUFFER_SIZE)
                {
                    clst_++;
                    cidx_ = 0;
                    if (clst_ >= list_.Length)
                    {
                        _expand();
                    }
                }
                int size = BUFFER_SIZE - cidx_;
                if (size > len)
                {
                    size = len;
                }
                JSystem.Arraycopy(b, s, list_[clst_], cidx_, size);
                cidx_ += size;
                count_ += size;
                len -= size;
                s += size;
            }
        }

        public override void Write(byte[] b)
        {
            Write(b, 0, b.Length);
        }
        public override void Write(int b)
        {
            if (cidx_ >= BUFFER_SIZE)
            {
                clst_++;
                cidx_ = 0;
                if (clst_ >= list_.Length)
                {
                    _expand();
                }
            }
            // Only the low 8 bits of b are stored.
            list_[clst_][cidx_] = (byte)(b & 0xff);
            cidx_++;
            count_++;
        }
        public override void Flush()
        {
            base.Flush();
        }
        protected void _expand()
        {
            byte[][] nl = new byte[list_.Length + 1][];
            JSystem.Arraycopy(list_, 0, nl, 0, list_.Length);
            nl[nl.Length-1] = new byte[BUFFER_SIZE];
            list_ = nl;
        }
    }
}
