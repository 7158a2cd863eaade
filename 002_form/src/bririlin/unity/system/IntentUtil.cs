using System;

namespace bririlin.unity.system
{
	/// <summary>
	/// Packs data handed between apps (through a launch intent) as Base64 text and unpacks it.
	/// </summary>
	public class IntentUtil
	{
		public static bririlin.unity.util.SecureString PackSendData(byte[] data)
		{
			return new bririlin.unity.util.SecureString(Convert.ToBase64String(data ?? new byte[0]));
		}

		/// <summary>
		/// Empty for text that is not Base64.
		/// </summary>
		public static byte[] UnpackReceivedData(string data)
		{
			try
			{
				return Convert.FromBase64String(data ?? string.Empty);
			}
			catch (FormatException)
			{
				return new byte[0];
			}
		}
	}
}
