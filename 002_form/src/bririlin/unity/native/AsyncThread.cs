using System.Threading;

using UnityEngine;

namespace bririlin.unity.native
{
	/// <summary>
	/// Calls a static method of a device (Java) class on a thread of its own and waits for its
	/// string answer, so a long device call does not hold the caller's thread.
	/// </summary>
	public static class AsyncThread
	{
		public static string CallStatic(AndroidJavaClass javaClass, string method, params object[] args)
		{
			string result = null;
			Thread thread = new Thread(delegate()
			{
				result = javaClass.CallStatic<string>(method, args);
			});
			thread.Start();
			thread.Join();
			return result;
		}
	}
}
