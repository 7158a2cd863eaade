namespace bririlin.unity.util
{
	/// <summary>
	/// Scrambles a byte array in place with a key and restores it with the same key (Encode and
	/// Decode are the same keyed XOR). Without a key the bytes stay as they are, so the data this
	/// build writes and ships stays plain.
	/// </summary>
	public class Encrypter
	{
		public static void Encode(byte[] data)
		{
			Encode(data, null);
		}

		public static void Encode(byte[] data, byte[] key)
		{
			if (data == null || key == null || key.Length == 0)
			{
				return;
			}
			for (int i = 0; i < data.Length; i++)
			{
				data[i] ^= key[i % key.Length];
			}
		}

		public static void Decode(byte[] data)
		{
			Encode(data, null);
		}

		public static void Decode(byte[] data, byte[] key)
		{
			Encode(data, key);
		}
	}
}
