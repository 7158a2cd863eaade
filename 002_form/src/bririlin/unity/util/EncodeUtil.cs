/*
 * Converts primitive numbers to byte arrays and back in a chosen byte order. The conversion goes
 * through BitConverter, and the bytes are reversed whenever the machine's order differs from the
 * order asked for. Writers reverse the fresh array that BitConverter returns. Readers first copy
 * the leading bytes, so the caller's array is never changed.
 */
using System;

namespace bririlin.unity.util
{
	/// <summary>
	/// Numbers to bytes and back. bigEndian true puts the highest byte first (network order);
	/// false puts the lowest byte first.
	/// </summary>
	public static class EncodeUtil
	{
		private static byte[] Order(byte[] b, bool bigEndian)
		{
			// BitConverter always uses the machine's order, so a reversal is needed only when that
			// order is the opposite of the one requested, such as big-endian asked for on a
			// little-endian machine.
			if (BitConverter.IsLittleEndian == bigEndian)
			{
				// The reversal happens in place, so Order changes and returns the very array it
				// was given.
				Array.Reverse(b);
			}
			return b;
		}

		private static byte[] Take(byte[] b, int size, bool bigEndian)
		{
			byte[] ret = new byte[size];
			// Only the first size bytes are copied, so longer input is accepted and its extra
			// bytes are ignored; input shorter than size makes Array.Copy throw.
			Array.Copy(b, ret, size);
			return Order(ret, bigEndian);
		}

		public static byte[] ShortToByteAry(short value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] ShortToByteAry(ushort value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] IntToByteAry(int value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] IntToByteAry(uint value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] LongToByteAry(long value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] LongToByteAry(ulong value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] FloatToByteAry(float value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }
		public static byte[] DoubleToByteAry(double value, bool bigEndian) { return Order(BitConverter.GetBytes(value), bigEndian); }

		/// <summary>The first two bytes of data as a short.</summary>
		public static short ByteAryToShort(byte[] data, bool bigEndian) { return BitConverter.ToInt16(Take(data, 2, bigEndian), 0); }
		public static ushort ByteAryToUShort(byte[] data, bool bigEndian) { return BitConverter.ToUInt16(Take(data, 2, bigEndian), 0); }
		/// <summary>
		/// Example: { 0x00, 0x00, 0x01, 0x02 } gives 258 with bigEndian true and 0x02010000 with
		/// bigEndian false.
		/// </summary>
		public static int ByteAryToInt(byte[] data, bool bigEndian) { return BitConverter.ToInt32(Take(data, 4, bigEndian), 0); }
		public static uint ByteAryToUInt(byte[] data, bool bigEndian) { return BitConverter.ToUInt32(Take(data, 4, bigEndian), 0); }
		public static long ByteAryToLong(byte[] data, bool bigEndian) { return BitConverter.ToInt64(Take(data, 8, bigEndian), 0); }
		public static ulong ByteAryToULong(byte[] data, bool bigEndian) { return BitConverter.ToUInt64(Take(data, 8, bigEndian), 0); }
		public static float ByteAryToFloat(byte[] data, bool bigEndian) { return BitConverter.ToSingle(Take(data, 4, bigEndian), 0); }
		public static double ByteAryToDouble(byte[] data, bool bigEndian) { return BitConverter.ToDouble(Take(data, 8, bigEndian), 0); }
	}
}
