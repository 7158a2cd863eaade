namespace bririlin.unity.util
{
	/// <summary>
	/// Converts numbers to and from byte arrays. bigEndian true puts the most significant byte
	/// first (the order StreamUtil reads and writes); false puts it last.
	/// </summary>
	public class EncodeUtil
	{
		private static ulong ToULong(byte[] buf, int size, bool bigEndian)
		{
			ulong v = 0;
			for (int i = 0; i < size; i++)
			{
				int idx = bigEndian ? i : size - 1 - i;
				v = (v << 8) | buf[idx];
			}
			return v;
		}

		private static byte[] FromULong(ulong v, int size, bool bigEndian)
		{
			byte[] buf = new byte[size];
			for (int i = 0; i < size; i++)
			{
				int idx = bigEndian ? size - 1 - i : i;
				buf[idx] = (byte)(v & 0xFF);
				v >>= 8;
			}
			return buf;
		}

		public static short ByteAryToShort(byte[] buf, bool bigEndian) { return (short)ToULong(buf, 2, bigEndian); }
		public static ushort ByteAryToUShort(byte[] buf, bool bigEndian) { return (ushort)ToULong(buf, 2, bigEndian); }
		public static int ByteAryToInt(byte[] buf, bool bigEndian) { return (int)ToULong(buf, 4, bigEndian); }
		public static uint ByteAryToUInt(byte[] buf, bool bigEndian) { return (uint)ToULong(buf, 4, bigEndian); }
		public static long ByteAryToLong(byte[] buf, bool bigEndian) { return (long)ToULong(buf, 8, bigEndian); }
		public static ulong ByteAryToULong(byte[] buf, bool bigEndian) { return ToULong(buf, 8, bigEndian); }
		public static float ByteAryToFloat(byte[] buf, bool bigEndian) { return System.BitConverter.Int32BitsToSingle(ByteAryToInt(buf, bigEndian)); }
		public static double ByteAryToDouble(byte[] buf, bool bigEndian) { return System.BitConverter.Int64BitsToDouble(ByteAryToLong(buf, bigEndian)); }

		public static byte[] ShortToByteAry(short data, bool bigEndian) { return FromULong((ulong)(ushort)data, 2, bigEndian); }
		public static byte[] IntToByteAry(int data, bool bigEndian) { return FromULong((ulong)(uint)data, 4, bigEndian); }
		public static byte[] LongToByteAry(long data, bool bigEndian) { return FromULong((ulong)data, 8, bigEndian); }
		public static byte[] ShortToByteAry(ushort data, bool bigEndian) { return FromULong(data, 2, bigEndian); }
		public static byte[] IntToByteAry(uint data, bool bigEndian) { return FromULong(data, 4, bigEndian); }
		public static byte[] LongToByteAry(ulong data, bool bigEndian) { return FromULong(data, 8, bigEndian); }
		public static byte[] FloatToByteAry(float data, bool bigEndian) { return IntToByteAry(System.BitConverter.SingleToInt32Bits(data), bigEndian); }
		public static byte[] DoubleToByteAry(double data, bool bigEndian) { return LongToByteAry(System.BitConverter.DoubleToInt64Bits(data), bigEndian); }
	}
}
