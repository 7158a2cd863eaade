/*
 * Adapts a System.IO.Stream to a Java-style byte sink and back. Converting a Stream stores it in
 * Wrapped of a plain OutputStream, while converting an OutputStream to a Stream makes a new
 * WrappedSystemStream around it. Writes go to the OutputStream of a wrapped WrappedSystemStream,
 * or else straight to Wrapped. With nothing wrapped, array writes fall back to the virtual
 * Write(int) one byte at a time.
 */
using System;
using System.IO;

namespace java.io {
    public class OutputStream : IDisposable
    {
        protected Stream Wrapped = null;

        static public implicit operator OutputStream(Stream s)
        {
            return Wrap(s);
        }
        static public implicit operator Stream(OutputStream s)
        {
            return s.GetWrappedStream();
        }
        public OutputStream() {}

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

        public virtual void Flush()
        {
            if (Wrapped != null) {
                Wrapped.Flush();
            }
        }

        public virtual void Write(int b)
        {
            if (Wrapped is WrappedSystemStream) {
                ((WrappedSystemStream)Wrapped).OutputStream.Write(b);
            } else if (Wrapped != null) {
                // Only the low eight bits are kept, so 0x1FF is written as 0xFF.
                Wrapped.WriteByte((byte)b);
            } else {
                throw new NotImplementedException ();
            }
        }
        public virtual void Write(byte[] b)
        {
            Write(b, 0, b.Length);
        }
        public virtual void Write(byte[] b, int offset, int len)
        {
            if (Wrapped is WrappedSystemStream) {
                ((WrappedSystemStream)Wrapped).OutputStream.Write(b, offset, len);
            } else if (Wrapped != null) {
                Wrapped.Write(b, offset, len);
            } else {
                // A subclass that overrides only Write(int) receives array writes here; offset 2
                // and len 3 send b[2], b[3] and b[4].
                for (int i = 0; i < len; i++) {
                    Write((int)b[i + offset]);
                }
            }
        }

        internal Stream GetWrappedStream()
        {
            return new WrappedSystemStream(this);
        }
        internal static OutputStream Wrap(Stream s)
        {
            return new OutputStream() { Wrapped = s };
        }
    }
}
