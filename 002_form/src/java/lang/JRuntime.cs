/*
 * Gives Java-style process control: one shared instance created on the first GetRuntime call, exit
 * with a status code, and memory figures from JavaPlugin.
 */
using System;

namespace java.lang
{
	public class JRuntime
	{
		private static JRuntime instance = null;

		public JRuntime()
		{
		}

		public static JRuntime GetRuntime()
		{
			if (instance == null) {
				instance = new JRuntime();
			}
			return instance;
		}

		public void Exit(int status)
		{
			Environment.Exit(status);
		}

		public Int64 FreeMemory()
		{
            return java.native.JavaPlugin.FreeMemory();
		}

		public Int64 TotalMemory()
		{
            return java.native.JavaPlugin.TotalMemory();
		}

		public void Gc()
		{
			// Only generation 0 is collected.
			GC.Collect(0);
		}
	}
}
