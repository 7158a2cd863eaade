/// <summary>
/// Numbers to bytes for the packet header. littleEndian true puts the low byte first.
/// </summary>
public static class TypeConvertUtil
{
	public static byte[] intToBytes(int value, bool littleEndian)
	{
		byte[] bytes = new byte[4];
		for (int i = 0; i < 4; i++)
		{
			bytes[littleEndian ? i : 3 - i] = (byte)(value >> (8 * i));
		}
		return bytes;
	}

	public static byte[] shortToBytes(short value, bool littleEndian)
	{
		byte[] bytes = new byte[2];
		bytes[littleEndian ? 0 : 1] = (byte)value;
		bytes[littleEndian ? 1 : 0] = (byte)(value >> 8);
		return bytes;
	}
}
