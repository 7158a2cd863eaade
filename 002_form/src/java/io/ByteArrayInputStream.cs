/*
 * Wraps a byte array, or a slice of one, in a MemoryStream for the base stream to read; Available
 * reports bytes left after the position.
 */
namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		public ByteArrayInputStream(byte[] data)
		{
            Wrapped = new System.IO.MemoryStream(data);
		}

		public ByteArrayInputStream(byte[] data, int off, int len)
		{
            Wrapped = new System.IO.MemoryStream(data, off, len);
		}

        public override int Available()
        {
            System.IO.MemoryStream ms = ((System.IO.MemoryStream)Wrapped);
            return (int)(ms.Length - ms.Position);
        }
	}
}
