namespace bririlin.unity.util
{
	/// <summary>
	/// Data handed between applications as intent text: the bytes in Base64.
	/// </summary>
	public static class IntentUtil
	{
		public static SecureString PackSendData(byte[] data)
		{
			return new SecureString(Base64.Encode(data));
		}

		public static byte[] UnpackReceivedData(string data)
		{
			return Base64.Decode(data);
		}
	}
}
