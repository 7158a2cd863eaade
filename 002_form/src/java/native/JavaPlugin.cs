using System;

namespace java.native
{
	/// <summary>
	/// The Java runtime's memory figures, read from the .NET heap.
	/// </summary>
	public static class JavaPlugin
	{
		/// <summary>Nothing to prepare: the figures come from the running heap.</summary>
		public static void Init()
		{
		}

		/// <summary>The bytes the heap has taken from the system.</summary>
		public static long TotalMemory()
		{
			return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));
		}

		/// <summary>The part of TotalMemory not in use by live objects.</summary>
		public static long FreeMemory()
		{
			return Math.Max(0, TotalMemory() - GC.GetTotalMemory(false));
		}
	}
}
