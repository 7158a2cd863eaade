using System;

namespace java.lang
{
	public static class JSystem
	{
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long CurrentTimeMillis()
		{
			return (long)(DateTime.UtcNow - EPOCH).TotalMilliseconds;
		}

		public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length)
		{
			Array.Copy(src, srcPos, dest, destPos, length);
		}

		public static void Gc()
		{
			GC.Collect();
		}

		/// <summary>
		/// A system property, read from the process environment; null when it is not set.
		/// </summary>
		public static string GetProperty(string key)
		{
			return Environment.GetEnvironmentVariable(key);
		}
	}
}
