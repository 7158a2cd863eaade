/*
 * Adapts between .NET Stream and a Java-style InputStream in both directions. Converting a Stream
 * to an InputStream stores it in Wrapped, and converting back yields a WrappedSystemStream around
 * the InputStream. Each InputStream method first checks whether Wrapped is such a wrapper and, if
 * so, calls the inner InputStream directly. A round trip therefore skips the extra layer and the
 * translation between the two end-of-data signals: -1 on the Java side and 0 on the .NET side.
 */
using System;
using System.IO;

namespace java.io {
    /// <summary>
    /// Java-style input stream over a System.IO.Stream. Read returns -1 at the end of the data,
    /// as Java does.
    /// </summary>
    public class InputStream : IDisposable
    {
        /// <summary>
        /// Null when a subclass supplies its own bytes by overriding Read(); the base Read() then
        /// throws.
        /// </summary>
        protected Stream Wrapped = null;

        static public implicit operator InputStream(Stream s)
        {
            return Wrap(s);
        }
        static public implicit operator Stream(InputStream s)
        {
            return s.GetWrappedStream();
        }
        public InputStream() {}

        public virtual int Available()
        {
            if (Wrapped is WrappedSystemStream) {
                return ((WrappedSystemStream)Wrapped).InputStream.Available();
            }
            // Only seekable streams can report a count (Length minus Position); anything else
            // reports 0, not the bytes that may still arrive.
            if (Wrapped != null && Wrapped.CanSeek) {
                return (int)(Wrapped.Length - Wrapped.Position);
            }
            return 0;
        }

        public virtual void Close()
        {
            if (Wrapped != null) {
                Wrapped.Close();
            }
        }
        public void Dispose()
        {
            Close();
        }

        public virtual int Read()
        {
            if (Wrapped is WrappedSystemStream) {
                return ((WrappedSystemStream)Wrapped).InputStream.Read();
            }
            if (Wrapped == null) {
                throw new NotImplementedException();
            }
            return Wrapped.ReadByte();
        }
        public virtual int Read(byte[] b)
        {
            return Read(b, 0, b.Length);
        }
        public virtual int Read(byte[] b, int off, int len)
        {
            if (Wrapped is WrappedSystemStream) {
                return ((WrappedSystemStream)Wrapped).InputStream.Read(b, off, len);
            }
            if (Wrapped != null) {
                // A zero-length request returns 0 here because a 0 from Stream.Read below is taken
                // as end of data and turned into -1.
                if (len == 0) return 0;
                int num = Wrapped.Read(b, off, len);
                return (num <= 0) ? -1 : num;
            }
            // Without a wrapped stream, the buffer is filled one byte at a time through Read(). If
            // the end comes after some bytes, the partial count is returned; -1 is returned only
            // when nothing was read.
            int total = 0;
            while (total < len) {
                int c = Read();
                if (c == -1) return (total == 0) ? -1 : total;
                b[off + total] = (byte)c;
                total++;
            }
            return total;
        }

        public virtual long Skip(long n)
        {
            // The scratch buffer holds at most 8192 bytes, so large skips loop. For example, n =
            // 20000 reads 8192, 8192, then 3616. When n is 0 the loop never runs and 0 is
            // returned.
            byte[] buf = new byte[Math.Min(n, 8192)];
            long skipped = 0;
            while (skipped < n) {
                int r = Read(buf, 0, (int)Math.Min(buf.Length, n - skipped));
                // Stops early at end of data, so the result can be less than n.
                if (r <= 0) break;
                skipped += r;
            }
            return skipped;
        }

        internal Stream GetWrappedStream()
        {
            // Every call builds a new wrapper whose Position starts at 0.
            return new WrappedSystemStream(this);
        }
        internal static InputStream Wrap(Stream s)
        {
            return new InputStream() { Wrapped = s };
        }
    }

    /// <summary>
    /// A System.IO.Stream over an InputStream or an OutputStream, for the places that hand a
    /// Java-style stream to .NET readers and writers.
    /// </summary>
    internal class WrappedSystemStream : Stream
    {
        private InputStream ist;
        private OutputStream ost;
        private long position;

        public WrappedSystemStream(InputStream ist)
        {
            this.ist = ist;
        }
        public WrappedSystemStream(OutputStream ost)
        {
            this.ost = ost;
        }

        public InputStream InputStream { get { return ist; } }
        public OutputStream OutputStream { get { return ost; } }

        public override void Close()
        {
            if (ist != null) ist.Close();
            if (ost != null) ost.Close();
            base.Close();
        }
        public override void Flush()
        {
            if (ost != null) ost.Flush();
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            int res = ist.Read(buffer, offset, count);
            // Turns the Java end marker -1 into the 0 that .NET readers expect.
            if (res <= 0) return 0;
            position += res;
            return res;
        }
        public override int ReadByte()
        {
            int res = ist.Read();
            if (res != -1) position++;
            return res;
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            ost.Write(buffer, offset, count);
            // Position only counts bytes passed through this wrapper. It cannot be set or sought,
            // since CanSeek is false.
            position += count;
        }
        public override void WriteByte(byte value)
        {
            ost.Write(value);
            position++;
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Read and write support follow from the constructor used: only one of ist and ost is ever
        /// set.
        /// </summary>
        public override bool CanRead { get { return ist != null; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return ost != null; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { return position; }
            set { throw new NotSupportedException(); }
        }
    }
}
