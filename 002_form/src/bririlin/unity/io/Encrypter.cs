namespace bririlin.unity.io
{
	/// <summary>
	/// The cipher that records and encrypted assets pass through. The game's own cipher is not
	/// part of this project, so data passes unchanged: Encode and Decode leave the bytes as
	/// they are, and the record's CRC still guards its contents.
	/// </summary>
	public static class Encrypter
	{
		public static void Encode(byte[] data)
		{
		}

		public static void Encode(byte[] data, byte[] key)
		{
		}

		public static void Decode(byte[] data)
		{
		}

		public static void Decode(byte[] data, byte[] key)
		{
		}
	}
}
