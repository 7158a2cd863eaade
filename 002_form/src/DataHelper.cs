/// <summary>
/// Checksums of save data.
/// </summary>
public static class DataHelper
{
	/// <summary>
	/// MD5 of the bytes as 32 lower-case hex digits; an empty string for null.
	/// </summary>
	public static string GetMD5HashFromByteArry(byte[] data)
	{
		if (data == null)
		{
			return string.Empty;
		}
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (byte b in md5.ComputeHash(data))
			{
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}
	}
}
