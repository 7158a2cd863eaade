using System;

using System.IO;

using bririlin.common.cfg;
using bririlin.unity.util;

namespace java.io
{
    /// <summary>
    /// Write only adapter class for Java's DataOutputStream.
    /// </summary>
    public class DataOutputStream : OutputStream
    {
        /// <summary>
        /// BinaryWriter always writes multi-byte values little-endian. The integer writers below
        /// swap bytes with HostToNetworkOrder first, so on a little-endian host the bytes land
        /// big-endian: WriteShort(0x1234) emits 12 34.
        /// </summary>
        private System.IO.BinaryWriter bw_;

        /// <summary>
        /// DataOutputStream constructor.
        /// </summary>
        /// <param name="stream">The output stream where the data should be written.</param>
        public DataOutputStream(OutputStream stream)
        {
            // Each cast to Stream builds a new WrappedSystemStream around the argument. Wrapped
            // and the writer therefore hold separate wrappers over the same OutputStream.
            Wrapped = (System.IO.Stream)stream;
            bw_ = new System.IO.BinaryWriter((System.IO.Stream)stream);
        }

        /// <summary>
        /// Writes a Boolean value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw, nor does this</remarks>
        /// <param name="v">The boolean value to write into the stream.</param>
        public void WriteBoolean(bool v)
        {
            bw_.Write(v);
        }
        /// <summary>
        /// Writes an 8-bit byte value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, nor will this</remarks>
        /// <param name="v">The byte value to write into the stream.</param>
        public void WriteByte(int v)
        {
            // Only the low 8 bits of v are kept, so 300 is written as 0x2C.
            bw_.Write((byte)v);
        }
        /// <summary>
        /// Writes a Unicode character into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If the internal OutputStream does not throw Exception, nor will this.</remarks>
        /// <param name="v">The char value to write into the stream.</param>
        public void WriteChar(int v)
        {
            // A char takes two bytes, high byte first. Only the low 16 bits of v survive the cast.
            short v2 = System.Net.IPAddress.HostToNetworkOrder((short)v);
            bw_.Write(v2);
        }
        /// <summary>
        /// Writes a 16-bit signed short value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The short value to write into the stream.</param>
        public void WriteShort(int v)
        {
            short v2 = System.Net.IPAddress.HostToNetworkOrder((short)v);
            bw_.Write(v2);
        }
        /// <summary>
        /// Writes a 16-bit unsigned short value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The short value to write into the stream.</param>
        public void WriteUnsignedShort(int v)
        {
            // Same bytes as WriteShort. 65535 and -1 both become FF FF.
            short v2 = System.Net.IPAddress.HostToNetworkOrder((short)v);
            bw_.Write(v2);
        }
        /// <summary>
        /// Writes a 32-bit signed int value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The int value to write into the stream.</param>
        public void WriteInt(int v)
        {
            // For example, 1 is written as 00 00 00 01.
            int v2 = System.Net.IPAddress.HostToNetworkOrder(v);
            bw_.Write(v2);
        }
        /// <summary>
        /// Writes a 64-bit signed long value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The long value to write into the stream.</param>
        public void WriteLong(long v)
        {
            long v2 = System.Net.IPAddress.HostToNetworkOrder(v);
            bw_.Write(v2);
        }
        /// <summary>
        /// Writes a 32-bit floating point value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The float value to write into the stream.</param>
        public void WriteFloat(float v)
        {
            // GetBytes returns the IEEE 754 bytes in host order. Reversing them on a little-endian
            // host gives big-endian order, so 1.0f is written as 3F 80 00 00.
            byte[] b = System.BitConverter.GetBytes(v);
            if (System.BitConverter.IsLittleEndian)
            {
                Reverse(b);
            }
            bw_.Write(b, 0, b.Length);
        }
        /// <summary>
        /// Writes a 64-bit double precision floating point value into the output stream and writes to the datasource.
        /// </summary>
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="v">The double value to write into the stream.</param>
        public void WriteDouble(double v)
        {
            // Same reversal as WriteFloat, over eight bytes. 1.0 is written as 3F F0 00 00 00 00
            // 00 00.
            byte[] b = System.BitConverter.GetBytes(v);
            if (System.BitConverter.IsLittleEndian)
            {
                Reverse(b);
            }
            bw_.Write(b, 0, b.Length);
        }
        /// <summary>
        /// Writes a UTF characters into the output stream and writes to the datasource
        /// </summary> 
        /// <remarks>If internal OutputStream does not throw Exception, neither will this.</remarks>
        /// <param name="str">The UTF string to write into the stream.</param>
        public void WriteUTF(string str)
        {
            if (Config.SAVEDATA_LOCALIZE) {
                StreamUtil.WriteTranslate(str);
            }
            // The two-byte prefix counts UTF-8 bytes, not characters. "é" encodes to two bytes, so
            // it is written as 00 02 followed by C3 A9.
            byte[] b = System.Text.Encoding.UTF8.GetBytes(str);
            WriteUnsignedShort(b.Length);
            bw_.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Close the stream.
        /// </summary>
        public override void Close()
        {
            // Closing the writer flushes it and closes the stream under it. Nulling bw_ lets a
            // second Close skip the writer, and any later write throws NullReferenceException.
            if (bw_ != null)
            {
                bw_.Close();
            }
            bw_ = null;
            base.Close();
        }

        /// <summary>
        /// Reverses the order of the given array.
        /// </summary>
        /// <param name="data"></param>
        protected void Reverse(byte[] data)
        {
            // Swaps pairs from the middle outward. For 4 bytes, i=1 swaps 1 and 2, then i=0 swaps
            // 0 and 3. On odd lengths the middle byte stays put.
            for (int i = (data.Length / 2) - 1; i >= 0; i--)
            {
                byte temp = data[i];
                data[i] = data[data.Length - i - 1];
                data[data.Length - i - 1] = temp;
            }
        }
    }
}
