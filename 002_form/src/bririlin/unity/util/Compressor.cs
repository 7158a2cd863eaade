/*
 * Compresses byte arrays with a Huffman-style tree. Compress counts each byte value and joins the
 * two lightest nodes until one root remains. It then writes the tree and each byte's path as bits,
 * after a header that holds the total bit count. Expand reads that count, rebuilds the tree from
 * the bits and walks it bit by bit to recover the bytes. All working state, including the bit
 * buffer, its position and the leaf table, lives in static fields shared by every call.
 */
using bririlin.common.cfg;
using java.io;
using java.lang;

namespace bririlin
{
namespace unity
{
namespace util
{
public class Compressor
{
    private Compressor(){}
    /// <summary>
    /// A leaf has no children and holds its byte in value_, while an inner node holds the summed
    /// weight. parent_ lets Compress climb from a leaf to the root.
    /// </summary>
    class Node{
        public Node parent_;
        public Node left_;
        public Node right_;
        public int weight_;
        public int value_;

        public Node() { }

        public Node(Node parent, Node left, Node right, int weight, int value)
        {
            this.parent_ = parent;
            this.left_ = left;
            this.right_ = right;
            this.weight_ = weight;
            this.value_ = value;
        }
    }

    /// <summary>
    /// Number of occurrences of each byte value in the current input.
    /// </summary>
    private static int[] weights_ = new int[256];
    /// <summary>
    /// The leaf for each byte value, used to find where a byte's path starts.
    /// </summary>
    private static Node[] nodeTbl_ = new Node[256];
    public static byte[] Compress(byte[] data)
    {
        if(data == null || data.Length == 0)
        {
            // Null or empty input comes back unchanged and without a header, and Expand returns
            // such input unchanged as well.
            return data;
        }
        long now = JSystem.CurrentTimeMillis();
        for(int i=0;i<weights_.Length;i++)
        {
            weights_[i] = 0;
        }
        for(int i=0;i<nodeTbl_.Length;i++)
        {
            nodeTbl_[i] = null;
        }
        // Zeroes the scratch path buffer before encoding.
        JSystem.Arraycopy(nullbits_,0,bits_,0,bits_.Length);

        //出現数を調査
        for(int i=0;i<data.Length;i++)
        {
            weights_[data[i]&0xFF]++;
        }
        FastVector list = new FastVector();
        //ノードを作成
        for(int i=0;i<weights_.Length;i++)
        {
            if(weights_[i] <= 0)continue;
            Node newNode;
            newNode = new Node(null,null,null,weights_[i],i);
            list.AddElement(newNode);
            nodeTbl_[i] = newNode;
        }


        // With one distinct byte value, a root that has that leaf on both sides gives it a one-bit
        // code, so "AAA" is written as three 0 bits after the tree.
        if(list.elementCount == 1)
        {
            Node n = (Node)list.elementData[0];
            Node newNode;
            newNode = new Node(null,n,n,n.weight_ + n.weight_,0);
            n.parent_ = newNode;
            list.elementData[0] = newNode;
        }else{
            while(list.elementCount >= 2)
            {
                //重みの低いノードを引っ張ってくる
                int[] index = _getLowestNode(list);
                // The lightest node goes right and the second lightest goes left; for weights 5, 2
                // and 3, the 2 and 3 are joined first into a node of weight 5.
                Node left = (Node)list.elementData[index[1]];
                Node right = (Node)list.elementData[index[0]];
                //つなぐ
                Node newNode;
                newNode = new Node(null,left,right,left.weight_ + right.weight_,0);
                left.parent_ = newNode;
                right.parent_ = newNode;
                list.AddElement(newNode);
                //除去
                list.RemoveElement(left);
                list.RemoveElement(right);
            }
        }

        if(Config.PRINT && Config.LOG_COMPRESS)
        {
            Log.Info("符号化時間="+(JSystem.CurrentTimeMillis()-now),null);
        }
        now = JSystem.CurrentTimeMillis();
        //ビットバッファ作成
        _setBitBuffer(new byte[1024]);
        {
            //符号化ツリーをバッファに書き込む
            _writeNodeToBitBuffer((Node)list.elementData[0]);

            //バイトデータをビットデータにして書きこみ
            int rIdx = 0;
            for(int i=0;i<data.Length;i++)
            {
                int value = (data[i] & 0xFF);
                Node node = nodeTbl_[value];
                // Climbs from the leaf to the root and stores one bit per edge: 0 for a left
                // child, 1 for a right child. The bits come out leaf first, so they are written in
                // reverse to give the root-to-leaf order that Expand reads.
                while(node.parent_ != null)
                {
                    Node parent_ = node.parent_;
                    if(parent_.left_ == node)
                    {
                        bits_[rIdx++] = 0;
                    }else if(parent_.right_ == node)
                    {
                        bits_[rIdx++] = 1;
                    }
                    node = node.parent_;
                    parent_ = node.parent_;
                }
                // c is the path length, so only the bits just used are cleared.
                int c = rIdx;
                rIdx--;
                for(;rIdx >= 0;rIdx--)
                {
                    _writeBit(bits_[rIdx]);
                }
                rIdx = 0;
                JSystem.Arraycopy(nullbits_,0,bits_,0,c);
            }
        }
        if(Config.PRINT && Config.LOG_COMPRESS)
        {
            Log.Info("圧縮時間="+(JSystem.CurrentTimeMillis()-now),null);
        }
        //出力
        byte[] object_ = null;
        ByteArrayOutputStream stream = null;
        try
        {
            stream = new ByteArrayOutputStream();
            byte[] tmp = _getBitBuffer();
            // The header is the number of bits written, tree included; _getBitBuffer trims the
            // buffer to the bytes those bits occupy, so 20 bits give 3 bytes.
            StreamUtil.WriteInt(stream,bitPoint_);
            StreamUtil.Write(stream,tmp);
            object_ = stream.ToByteArray();
        }finally
        {
            if(stream != null){
                stream.Close();
            }
            stream = null;
        }
        return object_;
    }

    public static byte[] Expand(byte[] data)
    {
        if(data == null || data.Length == 0)
        {
            return data;
        }
        long now = JSystem.CurrentTimeMillis();
        _setBitBuffer(data);
        // The local bitPoint_ is the end marker: the header's count plus the 32 header bits, which
        // the static read position also skips.
        int bitPoint_ = EncodeUtil.ByteAryToInt(data,true)+32;
        Compressor.bitPoint_ += 32;
        Node tree = _readNodeFromBitBuffer();
        ByteArrayOutputStream stream = null;
        try{
            stream = new ByteArrayOutputStream();
            while(Compressor.bitPoint_ < bitPoint_)
            {
                Node next = tree;
                // Leaves have no left child, so the descent stops at a leaf; each bit picks a side
                // as Compress wrote it.
                while(next.left_ != null)
                {
                    int bit = _readBit();
                    if(bit == 0)
                    {
                        next = next.left_;
                    }else{
                        next = next.right_;
                    }
                }
                stream.Write((byte)next.value_);
            }
            if(Config.PRINT && Config.LOG_COMPRESS)
            {
                Log.Info("解凍時間="+(JSystem.CurrentTimeMillis()-now),null);
            }
            return stream.ToByteArray();
        }finally
        {
            if(stream != null )
            {
                try
                {
                    stream.Close();
                }catch(System.Exception)
                {}
            }
            stream = null;
        }
    }

    private static byte[] bits_ = new byte[256];
    private static byte[] nullbits_ = new byte[256];
    private static int[] _getLowestNode_result = new int[2];
    /// <summary>
    /// Returns the indices of the lightest and second-lightest nodes; because of &gt;=, ties go to
    /// the later index. The result array is static and is overwritten on each call.
    /// </summary>
    static int[] _getLowestNode(FastVector list)
    {
        int first = -1;
        int second = -1;
        for(int i=0;i<list.elementCount;i++)
        {
            if(first == -1)
            {
                first = i;
            }else if (((Node)list.elementData[first]).weight_ >= ((Node)list.elementData[i]).weight_)
            {
                first = i;
            }
        }
        for(int i=0;i<list.elementCount;i++)
        {
            if(i==first)continue;
            if(second == -1)
            {
                second = i;
            }else if(((Node)list.elementData[second]).weight_ >= ((Node)list.elementData[i]).weight_)
            {
                second = i;
            }
        }
        _getLowestNode_result[0] = first;
        _getLowestNode_result[1] = second;
        return _getLowestNode_result;
    }

    static int bitPoint_;
    static byte[] bitBuffer_;
    static void _setBitBuffer(byte[] data)
    {
        bitBuffer_ = data;
        bitPoint_ = 0;
    }

    static byte[] _getBitBuffer(){
        // Rounds the bit count up to whole bytes.
        byte[] expand = new byte[(bitPoint_+8-1)/8];
        JSystem.Arraycopy(bitBuffer_,0,expand,0,expand.Length);
        return expand;
    }

    static void _writeBit(int bit)
    {
        // Doubles the capacity when full: a 1024-byte buffer grows to 2048 bytes when bit 8192 is
        // written.
        if(bitBuffer_.Length*8 <= bitPoint_)
        {
            byte[] expandBuffer = new byte[bitBuffer_.Length*2];
            JSystem.Arraycopy(bitBuffer_,0,expandBuffer,0,bitBuffer_.Length);
            bitBuffer_ = expandBuffer;
        }
        // Fills each byte from its least significant bit upward, so bit position 10 sets bit 2 of
        // byte 1. Bits are only ORed in, so the buffer must start zeroed.
        bitBuffer_[bitPoint_/8] = (byte)((bitBuffer_[bitPoint_/8]&0xFF) | (bit << (bitPoint_ % 8)));
        bitPoint_++;
    }

    /// <summary>
    /// Writes the least significant bit first, the order _readByte expects.
    /// </summary>
    static void _writeByte(int v)
    {
        for(int i=0;i<8;i++)
        {
            _writeBit((v & (1 << i)) >> i);
        }
    }

    static int _readBit()
    {
        int bit = ((bitBuffer_[bitPoint_/8]&0xFF) & (1 << (bitPoint_ % 8))) >> (bitPoint_ % 8);
        bitPoint_++;
        return bit;
    }

    static int _readByte()
    {
        int v = 0;
        for(int i=0;i<8;i++)
        {
            int b = _readBit();
            v |= (b << i);
        }
        return v;
    }

    /// <summary>
    /// Writes the tree in preorder: a leaf is a 1 bit followed by its byte, and an inner node
    /// writes a 0 bit before each child. A root whose two children are the same leaf writes that
    /// leaf twice.
    /// </summary>
    static void _writeNodeToBitBuffer(Node node)
    {
        if(node.left_ == null && node.right_ == null)
        {
            _writeBit(1);
            _writeByte(node.value_);
        }else
        {
            if(node.left_ != null)
            {
                _writeBit(0);
                _writeNodeToBitBuffer(node.left_);
            }
            if(node.right_ != null)
            {
                _writeBit(0);
                _writeNodeToBitBuffer(node.right_);
            }
        }
    }

    /// <summary>
    /// Reads the same preorder form: a 1 makes a leaf; after a 0 comes the left subtree, then one
    /// more bit, and a 0 there announces the right subtree. A node with leaves A and B reads as 0,
    /// 1, A, 0, 1, B.
    /// </summary>
    static Node _readNodeFromBitBuffer()
    {
        Node node = new Node();
        int tag = 0;
        tag = _readBit();
        if(tag == 1)
        {
            node.value_ = _readByte();
        }else
        {
            if(tag == 0)
            {
                node.left_ = _readNodeFromBitBuffer();
                node.left_.parent_ = node;
            }
            tag = _readBit();
            if(tag == 0)
            {
                node.right_ = _readNodeFromBitBuffer();
                node.right_.parent_ = node;
            }
        }
        return node;
    }
}
}
}
}
