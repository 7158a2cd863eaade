/*
 * Computes a table-driven checksum of a byte array. The 256-entry table is built lazily on the
 * first Update. For each byte, the byte is XORed with the low byte of the running value, the
 * result indexes the table, and the entry is XORed with the running value shifted right by eight.
 */
namespace bririlin
{
namespace unity
{
namespace util
{
public class CRC64
{
    public const int SIZE = 8;

    private CRC64()
    {
    }

    /// <summary>
    /// Stays null until the first Update builds it.
    /// </summary>
    private static long[] crcTable_=null;

    private static void MakeCrcTable()
    {
        crcTable_ = new long[256];
        {
            long c;
            for(int n = 0;n < 256;n++){
                c = n;
                for(int k =0;k< 8;k++)
                {
                    if((c & 1) == 0){
                        c = 3988292384L ^ (c >> 1);
                    }else{
                        c = c >> 1;
                    }
                }
                crcTable_[n] = c;
            }
        }
    }

    private static long Update(long crc,byte[] buf,int len)
    {
/* 共通のルーチンです: CRC を更新して、返します。レジスタの最初の値として 1s から
   始めます。このルーチンを初期化する必要はありません。最初の呼出しが行うからです。*/
        long c = crc;
        if(crcTable_ == null){
            MakeCrcTable();
        }
        for(int n = 0;n < len;n++){
            c = crcTable_[(((int)c)^buf[n])&0xFF]^(c >> 8);
        }
        return c;
    }
/* このルーチンは共通で必要になる値を抽出するのに利用する。*/

    public static long GetValue(byte[] buf)
    {
        // Starts from 0xFFFFFFFF and XORs the result with the same value, so an empty array gives
        // 0.
        return (Update(0xFFFFFFFF,buf,buf.Length) ^ 0xFFFFFFFF);
    }
}
}
}
}
