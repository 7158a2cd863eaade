/*
 * Collects written bytes in a growable MemoryStream. ToByteArray copies them out, ToString decodes
 * them as UTF-8, Close leaves the buffer readable, and Reset swaps in an empty stream.
 */
namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		public ByteArrayOutputStream()
		{
			Wrapped = new System.IO.MemoryStream();
		}

		public ByteArrayOutputStream(int bufferSize)
		{
			Wrapped = new System.IO.MemoryStream(bufferSize);
		}

		public long Size()
		{
            return ((System.IO.MemoryStream)Wrapped).Length;
		}

		public byte[] ToByteArray()
        {
            return ((System.IO.MemoryStream)Wrapped).ToArray();
        }

		public override void Close()
		{
        }

        public override string ToString()
		{
			return System.Text.Encoding.UTF8.GetString(ToByteArray());
		}

		public void Reset()
		{
            Wrapped = new System.IO.MemoryStream();
        }
	}
}
