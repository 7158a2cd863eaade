using System;

namespace bririlin.unity.util {
	/// <summary>
	/// A file whose contents fail their check (for example a record whose CRC does not match).
	/// </summary>
	public class IllegalFileException : Exception {
		public IllegalFileException() : base("illegal file") {
		}
	}
}
