/*
 * Java-style IllegalArgumentException: a .NET ArgumentException that carries only a message.
 */
namespace java.lang
{
	public class IllegalArgumentException : System.ArgumentException
	{
		public IllegalArgumentException(string message)
			: base(message)
		{
		}
	}
}
