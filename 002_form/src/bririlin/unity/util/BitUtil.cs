/*
 * Static helpers that test, set and clear bit masks, and that join integers from their high and
 * low halves or split them back. Each Split overload returns its own static array, which the next
 * call to that overload overwrites, so callers must copy the values before splitting again.
 */
namespace bririlin
{
namespace unity
{
namespace util
{
public class BitUtil
{
    private BitUtil()
    {
    }

    /// <summary>
    /// True if any bit of the mask is set in v.
    /// </summary>
    public static bool Check(long v,long bit)
    {
        return (v & bit) != 0;
    }
    public static long On(long v,long bit)
    {
        return v | bit;
    }
    /// <summary>
    /// The &amp;= only changes the parameter copy; the result is v with every bit of the mask
    /// cleared.
    /// </summary>
    public static long Off(long v,long bit)
    {
        return v &= ~bit;
    }

    public static bool Check(int v,int bit)
    {
        return (v & bit) != 0;
    }
    public static int On(int v,int bit)
    {
        return v | bit;
    }
    public static int Off(int v,int bit)
    {
        return v &= ~bit;
    }

    /// <summary>
    /// The byte and sbyte versions of On return int because | promotes its operands to int.
    /// </summary>
    public static int On(byte v,byte bit)
    {
        return v | bit;
    }
    public static byte Off(byte v,byte bit)
    {
        return v &= (byte)(~bit);
    }

    public static int On(sbyte v,sbyte bit)
    {
        return v | bit;
    }
    public static sbyte Off(sbyte v,sbyte bit)
    {
        return v &= (sbyte)(~bit);
    }

    public static short On(short v,short bit)
    {
        return (short)(v | bit);
    }
    public static short Off(short v,short bit)
    {
        return v &= (short)(~bit);
    }

    /// <summary>
    /// Masking keeps the low byte from spreading into the high bits: high 0x12 and low 0x80 give
    /// 0x1280.
    /// </summary>
    public static short Join(byte high,byte low)
    {
        return (short)((((int)high & 0xFF) << 8)
            | ((int)low & 0xFF));
    }
    /// <summary>
    /// Masking turns sbyte -1 into 0xFF, so Join(1, -1) yields 0x01FF.
    /// </summary>
    public static short Join(sbyte high,sbyte low)
    {
        return (short)((((sbyte)high & 0xFF) << 8)
            | ((sbyte)low & 0xFF));
    }

    private static sbyte[] split_tmpB = new sbyte[2];
    /// <summary>
    /// For example, 0x1280 splits into 0x12 and (sbyte)0x80, which is -128.
    /// </summary>
    public static sbyte[] Split(short value)
    {
        split_tmpB[0] = (sbyte)((value & 0xFF00) >> 8);
        split_tmpB[1] = (sbyte)(value & 0xFF);
        return split_tmpB;
    }
    public static int Join(short high,short low)
    {
        return ((high & 0xFFFF) << 16)
            | (low & 0xFFFF);
    }

    private static short[] split_tmpS = new short[2];
    public static short[] Split(int value)
    {
        split_tmpS[0] = (short)((value & 0xFFFF0000) >> 16);
        split_tmpS[1] = (short)(value & 0xFFFF);
        return split_tmpS;
    }

    /// <summary>
    /// 0xFFFFFFFF is a long constant, so high is widened before the shift and low's sign bits are
    /// masked away; Join(1, -1) gives 0x1FFFFFFFF.
    /// </summary>
    public static long Join(int high,int low)
    {
        return ((high  & 0xFFFFFFFF)<< 32)
            | (low & 0xFFFFFFFF);
    }

    private static int[] split_tmpI = new int[2];
    public static int[] Split(long value)
    {
        ulong mask = 0xFFFFFFFF00000000;
        split_tmpI[0] = (int)((value & (long)mask) >> 32);
        split_tmpI[1] = (int)(value & 0xFFFFFFFF);
        return split_tmpI;
    }

    private static int EncodeInt(params int[] values)
    {
        return 0;
    }
}
}
}
}
