/*
 * Reads big-endian primitives, in Java's DataInput style, from another InputStream through a
 * BinaryReader over it. BinaryReader is always little-endian, so integers are flipped with
 * IPAddress.NetworkToHostOrder and floats by reversing their bytes on little-endian machines;
 * ReadIntLE is the one reader left little-endian. Strings are a two-byte unsigned length followed
 * by that many UTF-8 bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using bririlin.unity.util;

namespace java.io
{
	public class DataInputStream : InputStream, IDisposable
	{
        private BinaryReader br_;

		public DataInputStream(InputStream stream)
		{
            Wrapped = stream;
			br_ = new BinaryReader(stream);
		}

		public bool ReadBoolean()
		{
			return br_.ReadBoolean();
		}

		public sbyte ReadByte()
		{
			return br_.ReadSByte();
		}

		public byte ReadUnsignedByte()
		{
			return br_.ReadByte();
		}

		public char ReadChar()
		{
            return (char)(IPAddress.NetworkToHostOrder(br_.ReadInt16()));
		}

		public short ReadShort()
		{
			return IPAddress.NetworkToHostOrder(br_.ReadInt16());
		}

		public int ReadUnsignedShort()
		{
            // Casting to ushort before widening keeps high values positive: bytes FF FE give
            // 65534, not -2.
            return ((ushort)IPAddress.NetworkToHostOrder(br_.ReadInt16()));
		}

		public int ReadInt()
		{
			return IPAddress.NetworkToHostOrder(br_.ReadInt32());
		}

		public int ReadIntLE()
		{
			return br_.ReadInt32();
		}

		public long ReadLong()
		{
			return IPAddress.NetworkToHostOrder(br_.ReadInt64());
		}

		public float ReadFloat()
		{
			byte[] buf = new byte[4];
            br_.Read(buf, 0, buf.Length);
			// The stored bytes are big-endian, so they are reversed only when BitConverter expects
			// little-endian order.
			if (BitConverter.IsLittleEndian)
			{
				Reverse(buf);
			}
			return BitConverter.ToSingle(buf, 0);
		}

		public double ReadDouble()
		{
            byte[] buf = new byte[8];
            br_.Read(buf, 0, buf.Length);
			if (BitConverter.IsLittleEndian)
			{
				Reverse(buf);
			}
			return BitConverter.ToDouble(buf, 0);
		}
		
		public string ReadUTF()
		{
			int len = ReadUnsignedShort();
			byte[] bytes = new byte[len];
			br_.Read(bytes, 0, bytes.Length);
			
			// With save-data localization on, the decoded text is passed through
			// StreamUtil.ReadTranslate before it is returned.
			if(bririlin.common.cfg.Config.SAVEDATA_LOCALIZE){
				return StreamUtil.ReadTranslate(Encoding.UTF8.GetString(bytes));
			}else{
				return Encoding.UTF8.GetString(bytes);
			}
		}

		public int SkipBytes(int n)
		{
			return (int)Skip(n);
		}

        public void ReadFully(byte[] b)
        {
            Read(b);
        }

		public void ReadFully(byte[] b, int off, int len)
		{
			Read(b, off, len);
		}

		/// <summary>
		/// Closes the reader before the base stream; br_ is cleared so a second Close skips the
		/// reader.
		/// </summary>
		public override void Close()
		{
			if (br_ != null)
			{
				br_.Close();
			}
			br_ = null;
			base.Close();
		}

		/// <summary>
		/// Swaps bytes pairwise from the middle outward: for four bytes, i runs 1 then 0, swapping
		/// 1 with 2 and then 0 with 3.
		/// </summary>
		protected void Reverse(byte[] data)
		{
			for (int i = data.Length / 2 - 1; i >= 0; i--)
			{
				byte d = data[i];
				data[i] = data[data.Length - i - 1];
				data[data.Length - i - 1] = d;
			}
		}
	}
}
