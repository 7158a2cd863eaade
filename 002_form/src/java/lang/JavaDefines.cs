/*
 * Java-style contracts: a runnable with Run, and a vector exposing an object List.
 */
namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}
}

namespace java.util
{
	internal interface IVector
	{
		System.Collections.Generic.List<object> List { get; }
	}
}
