using System.IO;

namespace java.io
{
    /// <summary>
    /// Wrapper class for Java's EOFException.
    /// </summary>
    public class EOFException : System.IO.EndOfStreamException
    {
        /// <summary>
        /// EOFException constructor.
        /// </summary>
        /// <param name="s">A message describing the exception.</param>
        public EOFException(string s)
            : base(s)
        {
        }
    }
}
