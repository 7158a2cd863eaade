using System.Threading;

namespace java.lang
{
	/// <summary>
	/// A Java-style thread over System.Threading.Thread.
	/// </summary>
	public class JThread
	{
		private Thread thread_;

		private JThread(Thread thread)
		{
			thread_ = thread;
		}

		public JThread(JRunnable runnable)
			: this(new ThreadStart(runnable.Run))
		{
		}

		/// <summary>As in Java, an exception the body does not catch ends only this thread and is
		/// printed to the error stream.</summary>
		public JThread(ThreadStart start)
		{
			thread_ = new Thread(delegate() {
				try {
					start();
				} catch (System.Exception e) {
					System.Console.Error.WriteLine("Exception in thread: " + e);
				}
			});
			thread_.IsBackground = true;
		}

		public void Start()
		{
			thread_.Start();
		}

		public void Interrupt()
		{
			thread_.Interrupt();
		}

		public static void Sleep(long millis)
		{
			Thread.Sleep((int)millis);
		}

		public static void Yield()
		{
			Thread.Yield();
		}

		public static JThread CurrentThread()
		{
			return new JThread(Thread.CurrentThread);
		}

		/// <summary>
		/// True when the calling thread is the one the given JThread stands for.
		/// </summary>
		public static bool IsCurrentThread(JThread thread)
		{
			return thread != null && thread.thread_ == Thread.CurrentThread;
		}

		public override bool Equals(object obj)
		{
			JThread other = obj as JThread;
			return other != null && other.thread_ == thread_;
		}

		public override int GetHashCode()
		{
			return thread_.GetHashCode();
		}

		public static bool operator ==(JThread a, JThread b)
		{
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
			return a.Equals(b);
		}

		public static bool operator !=(JThread a, JThread b)
		{
			return !(a == b);
		}
	}
}
