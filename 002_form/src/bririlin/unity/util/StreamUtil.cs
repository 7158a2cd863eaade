/*
 * Reads and writes a binary layout over java.io stream types: fixed-width numbers through
 * EncodeUtil, length-prefixed byte blocks and UTF-8 strings, geometry records as consecutive
 * fields, and arrays and objects dispatched by runtime Type. Every reader mirrors a writer, so
 * reads must call the same methods in the same order as the writes did, field for field. A length
 * of -1 marks null for blocks, strings and arrays, and a leading boolean marks presence for
 * ISerializable objects. Strings can pass through a shared translation table when
 * Config.SAVEDATA_LOCALIZE is on. A static callback list lets deserializers defer work until a
 * whole load has finished.
 */
using System;
using System.IO;

using java.io;

using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.secure;
using bririlin.unity.type;
using bririlin.unity.ui;

using System.Text;
using System.Text.RegularExpressions;


using System.Collections.Generic;

namespace bririlin.unity.util
{
	/// <summary>
	/// Holds only static helpers; the constructor is private, so the class is never instantiated.
	/// </summary>
	public class StreamUtil
	{
		/*============================================================================*/
		/* パブリックメソッド                                                             */
		/*============================================================================*/
		public static byte[] Read(InputStream stream, int size) {
			// -1 is the null marker that Write(os, null, true) produces, so it yields null rather
			// than an empty array; any other negative size is rejected.
			if(size == -1) return null;
			if(size < 0) throw new ArgumentException("StreamUtil.Read : invalid size " + size);
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			// The scratch buffer never exceeds 8192 bytes, and each read asks for no more than is
			// still missing: a request of 20000 is filled in passes of 8192, 8192 and 3616.
			byte[] buf = new byte[Math.Min(size, 8192)]; int numRead = 0; int num = 0;
			while(num < size) {
				numRead = stream.Read(buf, 0, Math.Min(buf.Length, (size - num)));
				// A negative count means end of stream; leaving the loop here lets the check below
				// report how far the read got.
				if(numRead < 0) break;
				num += numRead;
				// A zero-byte read adds nothing, and the loop asks again.
				if(numRead > 0) bos.Write(buf, 0, numRead);
			}
			// Short data is an error, not a partial result: asking for 4 bytes with only 3 left
			// throws with request[4] read[3].
			if(num < size) throw new EOFException("request[" + size + "] read[" + num + "]");
			buf = null;
			return bos.ToByteArray();
		}
		/// <summary>
		/// Fills the caller's buffer from index 0 onward, continuing where the previous pass ended.
		/// The buffer must hold at least size bytes.
		/// </summary>
		public static byte[] Read(InputStream stream, byte[] buf, int size) {
			// Returns null for the -1 marker; otherwise the return value is the same buf the
			// caller passed in.
			if(size == -1) return null;
			int numRead = 0; int num = 0;
			while(num < size) {
				numRead = stream.Read(buf, num, (size - num));
				if(numRead < 0) break;
				num += numRead;
			}
			if(num < size) throw new EOFException("request[" + size + "] read[" + num + "]");
			return buf;
		}
		/// <summary>
		/// With size true, a 4-byte length written by Write(os, data, true) comes first and decides
		/// how much to read, with -1 giving null; with false, the rest of the stream is read.
		/// </summary>
		public static byte[] Read(InputStream stream, bool size){
			if(size) return Read(stream, ReadInt(stream));
			return Read(stream);
		}
		/// <summary>
		/// Drains the stream to its end in 1024-byte reads and returns everything seen; an already
		/// exhausted stream gives an empty array.
		/// </summary>
		public static byte[] Read(InputStream stream) {
			ByteArrayOutputStream buffer = new ByteArrayOutputStream();
			byte[] data = new byte[1024];
			while(true) {
				int numRead = stream.Read(data, 0, data.Length);
				if(numRead < 0) break;
				if(numRead > 0) buffer.Write(data, 0, numRead);
			}
			return buffer.ToByteArray();
		}
		/// <summary>
		/// The single byte is reinterpreted as signed, so 0xFF comes back as -1; ReadUnsignedByte
		/// returns the same byte as 0..255.
		/// </summary>
		public static sbyte ReadByte(InputStream stream) {
			byte[] buf = Read(stream, 1);
			return (sbyte)buf[0];
		}
		public static byte ReadUnsignedByte(InputStream stream) {
			byte[] buf = Read(stream, 1);
			return buf[0];
		}
		public static short ReadShort(InputStream stream) {
			byte[] buf = Read(stream, 2);
			// The plain readers pass true to EncodeUtil, the same flag every writer below uses, so
			// values read here match what this class writes; the LE variants pass false instead.
			return EncodeUtil.ByteAryToShort(buf, true);
		}
		public static short ReadShortLE(InputStream stream) {
			byte[] buf = Read(stream, 2);
			return EncodeUtil.ByteAryToShort(buf, false);
		}
		public static ushort ReadUnsignedShort(InputStream stream) {
			byte[] buf = Read(stream, 2);
			return EncodeUtil.ByteAryToUShort(buf, true);
		}
		public static int ReadInt(InputStream stream) {
			byte[] buf = Read(stream, 4);
			return EncodeUtil.ByteAryToInt(buf, true);
		}
		public static int ReadIntLE(InputStream stream) {
			byte[] buf = Read(stream, 4);
			return EncodeUtil.ByteAryToInt(buf, false);
		}
		public static uint ReadUnsignedInt(InputStream stream) {
			byte[] buf = Read(stream, 4);
			return EncodeUtil.ByteAryToUInt(buf, true);
		}
		public static long ReadLong(InputStream stream) {
			byte[] buf = Read(stream, 8);
			return EncodeUtil.ByteAryToLong(buf, true);
		}
		public static long ReadLongLE(InputStream stream) {
			byte[] buf = Read(stream, 8);
			return EncodeUtil.ByteAryToLong(buf, false);
		}
		public static ulong ReadUnsignedLong(InputStream stream) {
			byte[] buf = Read(stream, 8);
			return EncodeUtil.ByteAryToULong(buf, true);
		}
		/// <summary>
		/// Only the byte 1 counts as true; 0, 2 or any other value reads as false.
		/// </summary>
		public static bool ReadBoolean(InputStream stream) {
			byte[] buf = Read(stream, 1);
			return (buf[0] == 1);
		}
		public static float ReadFloat(InputStream stream) {
			byte[] buf = Read(stream, 4);
			return EncodeUtil.ByteAryToFloat(buf, true);
		}
		/// <summary>
		/// Reads a 4-byte int and scales it down by 10000, so a stored 12345 becomes 1.2345f and
		/// -5000 becomes -0.5f; no writer in this class produces this layout.
		/// </summary>
		public static float ReadFloat_iOS_OLD(InputStream stream) {
			byte[] buf = Read(stream, 4);
			int value = EncodeUtil.ByteAryToInt(buf, true);
			float value2 = value / 10000.0f;
			return value2;
		}
		public static double ReadDouble(InputStream stream) {
			byte[] buf = Read(stream, 8);
			return EncodeUtil.ByteAryToDouble(buf, true);
		}
		/// <summary>
		/// Three floats in X, Y, Z order, matching WriteVector3D.
		/// </summary>
		public static Vector3D ReadVector3D(InputStream stream) {
			Vector3D value = new Vector3D();
			value.SetX(ReadFloat(stream));
			value.SetY(ReadFloat(stream));
			value.SetZ(ReadFloat(stream));
			return value;
		}
		/// <summary>
		/// Same X, Y, Z order, with each component in the scaled-int form of ReadFloat_iOS_OLD.
		/// </summary>
		public static Vector3D ReadVector3D_iOS_OLD(InputStream stream) {
			Vector3D value = new Vector3D();
			value.SetX(ReadFloat_iOS_OLD(stream));
			value.SetY(ReadFloat_iOS_OLD(stream));
			value.SetZ(ReadFloat_iOS_OLD(stream));
			return value;
		}
		/// <summary>
		/// Object initializers run in the order written, so the ints are consumed as X, Y, H, the
		/// order WritePoint uses.
		/// </summary>
		public static Point ReadPoint(InputStream stream) {
			return new Point() {
				X = ReadInt(stream), 
				Y = ReadInt(stream), 
				H = ReadInt(stream)
			};
		}
		public static PointF ReadPointF(InputStream stream) {
			return new PointF() {
				X = ReadFloat(stream), 
				Y = ReadFloat(stream), 
				H = ReadFloat(stream)
			};
		}
		/// <summary>
		/// Same three-int layout as ReadPoint, stored into Xi, Yi and Hi to match WriteLocation.
		/// </summary>
		public static Location ReadLocation(InputStream stream) {
			return new Location() {
				Xi = ReadInt(stream), 
				Yi = ReadInt(stream), 
				Hi = ReadInt(stream)
			};
		}
		/// <summary>
		/// X, Y, H, then Radius; the F variants use the same order with 4-byte floats.
		/// </summary>
		public static Circle ReadCircle(InputStream stream) {
			return new Circle() {
				X = ReadInt(stream), 
				Y = ReadInt(stream), 
				H = ReadInt(stream), 
				Radius = ReadInt(stream)
			};
		}
		public static CircleF ReadCircleF(InputStream stream) {
			return new CircleF() {
				X = ReadFloat(stream), 
				Y = ReadFloat(stream), 
				H = ReadFloat(stream), 
				Radius = ReadFloat(stream)
			};
		}
		/// <summary>
		/// Extends the circle layout with Height as a fifth int.
		/// </summary>
		public static Cylinder ReadCylinder(InputStream stream) {
			return new Cylinder() {
				X = ReadInt(stream), 
				Y = ReadInt(stream), 
				H = ReadInt(stream), 
				Radius = ReadInt(stream), 
				Height = ReadInt(stream)
			};
		}
		public static CylinderF ReadCylinderF(InputStream stream) {
			return new CylinderF() {
				X = ReadFloat(stream), 
				Y = ReadFloat(stream), 
				H = ReadFloat(stream), 
				Radius = ReadFloat(stream), 
				Height = ReadFloat(stream)
			};
		}
		/// <summary>
		/// X, Y, Width, Height, the order in which WriteRect emits them.
		/// </summary>
		public static Rect ReadRect(InputStream stream) {
			return new Rect() {
				X = ReadInt(stream), 
				Y = ReadInt(stream), 
				Width = ReadInt(stream), 
				Height = ReadInt(stream)
			};
		}
		public static RectF ReadRectF(InputStream stream) {
			return new RectF() {
				X = ReadFloat(stream), 
				Y = ReadFloat(stream), 
				Width = ReadFloat(stream), 
				Height = ReadFloat(stream)
			};
		}
		/// <summary>
		/// Width comes before Height, as in WriteSize.
		/// </summary>
		public static Size ReadSize(InputStream stream) {
			return new Size() {
				Width = ReadInt(stream), 
				Height = ReadInt(stream)
			};
		}
		public static SizeF ReadSizeF(InputStream stream) {
			return new SizeF() {
				Width = ReadFloat(stream), 
				Height = ReadFloat(stream)
			};
		}
		/// <summary>
		/// Strings are stored as a 4-byte length followed by the bytes, and a length of -1 returns
		/// null before any translation. With Config.SAVEDATA_LOCALIZE on, the decoded text goes
		/// through ReadTranslate, so the caller may get a translated value rather than the stored
		/// one.
		/// </summary>
		public static string ReadString(InputStream stream) {
			byte[] buf = Read(stream, true);
			if(buf == null) {
				return null;
			}
			else if(Config.SAVEDATA_LOCALIZE) {
				return ReadTranslate(StringUtil.GetString(buf));
			}
			else {
				return StringUtil.GetString(buf);
			}
		}
		/// <summary>
		/// A leading boolean says whether an object follows; false returns default(T) without
		/// reading further. Otherwise a new T is built through its parameterless constructor and
		/// fills itself from the stream.
		/// </summary>
		public static T ReadObject<T>(InputStream stream) where T : ISerializable {
			if(!ReadBoolean(stream)) return default(T);
			var value = (ISerializable)Activator.CreateInstance(typeof(T));
			value.Deserialize(stream);
			return (T)value;
		}
		public static ISerializable ReadObject(InputStream stream, ISerializable obj) {
			// With no bytes left, the caller's obj comes back untouched, so fields set before the
			// call keep their values when the data ends early.
			if(stream.Available() <= 0) return obj;
			if(ReadBoolean(stream)) {
				obj.Deserialize(stream);
				return obj;
			}
			else {
				// A false flag returns null rather than obj, discarding the caller's instance.
				return null;
			}
		}

		public static void Write(OutputStream os, byte[] data) {
			Write(os, data, false);
		}
		public static void Write(OutputStream os, byte[] data, bool size) {
			if(size) {
				// The prefix is -1 for null and the byte count otherwise; ReadString and
				// Read(stream, true) turn it back into null or a block.
				WriteInt(os, (data == null ? -1 : data.Length));
				if(data == null) return;
			}
			// Without the prefix, data must not be null. An empty array writes nothing at all, so
			// a reader cannot tell it apart from no call.
			if(data.Length > 0) os.Write(data);
		}
		public static void WriteByte(OutputStream os, sbyte data) {
			os.Write(data);
		}
		public static void WriteByte(OutputStream os, byte data) {
			os.Write(data);
		}
		public static void WriteShort(OutputStream os, short data) {
			byte[] buf = EncodeUtil.ShortToByteAry(data, true);
			// The encoded bytes are written one at a time in the order EncodeUtil returns them;
			// the unsigned overloads produce the same width as the signed ones.
			foreach (sbyte b in buf) os.Write(b);
		}
		public static void WriteShort(OutputStream os, ushort data) {
			byte[] buf = EncodeUtil.ShortToByteAry(data, true);
			foreach(sbyte b in buf) os.Write(b);
		}
		public static void WriteInt(OutputStream os, int data) {
			byte[] buf = EncodeUtil.IntToByteAry(data, true);
			foreach(sbyte b in buf) os.Write(b);
		}
		public static void WriteInt(OutputStream os, uint data) {
			byte[] buf = EncodeUtil.IntToByteAry(data, true);
			foreach(sbyte b in buf) os.Write(b);
		}
		public static void WriteLong(OutputStream os, long data) {
			byte[] buf = EncodeUtil.LongToByteAry(data, true);
			foreach(sbyte b in buf) os.Write(b);
		}
		public static void WriteLong(OutputStream os, ulong data) {
			byte[] buf = EncodeUtil.LongToByteAry(data, true);
			foreach(sbyte b in buf) {
				os.Write(b);
			}
		}
		public static void WriteBoolean(OutputStream os, bool data) {
			// Writes 1 or 0, which ReadBoolean reads back as true or false.
			os.Write((sbyte)(data ? 1 : 0));
		}
		public static void WriteFloat(OutputStream os, float data) {
			byte[] buf = EncodeUtil.FloatToByteAry(data, true);
			foreach(sbyte b in buf) os.Write(b);
		}
		public static void WriteDouble(OutputStream os, double data) {
			byte[] buf = EncodeUtil.DoubleToByteAry(data, true);
			foreach(sbyte b in buf) {
				os.Write(b);
			}
		}
		/// <summary>
		/// The order must stay X, Y, Z to match ReadVector3D.
		/// </summary>
		public static void WriteVector3D(OutputStream os, Vector3D value) {
			WriteFloat(os, value.GetX());
			WriteFloat(os, value.GetY());
			WriteFloat(os, value.GetZ());
		}
		public static void WritePoint(OutputStream os, Point data) {
			WriteInt(os, data.X);
			WriteInt(os, data.Y);
			WriteInt(os, data.H);
		}
		public static void WritePoint(OutputStream os, PointF data) {
			WriteFloat(os, data.X);
			WriteFloat(os, data.Y);
			WriteFloat(os, data.H);
		}
		public static void WriteLocation(OutputStream os, Location data) {
			WriteInt(os, data.Xi);
			WriteInt(os, data.Yi);
			WriteInt(os, data.Hi);
		}
		public static void WriteCircle(OutputStream os, Circle data) {
			WriteInt(os, data.X);
			WriteInt(os, data.Y);
			WriteInt(os, data.H);
			WriteInt(os, data.Radius);
		}
		public static void WriteCircle(OutputStream os, CircleF data) {
			WriteFloat(os, data.X);
			WriteFloat(os, data.Y);
			WriteFloat(os, data.H);
			WriteFloat(os, data.Radius);
		}
		public static void WriteCylinder(OutputStream os, Cylinder data) {
			WriteInt(os, data.X);
			WriteInt(os, data.Y);
			WriteInt(os, data.H);
			WriteInt(os, data.Radius);
			WriteInt(os, data.Height);
		}
		public static void WriteCylinder(OutputStream os, CylinderF data) {
			WriteFloat(os, data.X);
			WriteFloat(os, data.Y);
			WriteFloat(os, data.H);
			WriteFloat(os, data.Radius);
			WriteFloat(os, data.Height);
		}
		public static void WriteRect(OutputStream os, Rect data) {
			WriteInt(os, data.X);
			WriteInt(os, data.Y);
			WriteInt(os, data.Width);
			WriteInt(os, data.Height);
		}
		public static void WriteRect(OutputStream os, RectF data) {
			WriteFloat(os, data.X);
			WriteFloat(os, data.Y);
			WriteFloat(os, data.Width);
			WriteFloat(os, data.Height);
		}
		public static void WriteSize(OutputStream os, Size data) {
			WriteInt(os, data.Width);
			WriteInt(os, data.Height);
		}
		public static void WriteSize(OutputStream os, SizeF data) {
			WriteFloat(os, data.Width);
			WriteFloat(os, data.Height);
		}
		/// <summary>
		/// First offers the text to WriteTranslate, which does nothing unless Config.UNITY_EDITOR
		/// and TranslateEnable are both set. Then it writes the UTF-8 bytes behind a length prefix,
		/// using -1 for null.
		/// </summary>
		public static void WriteString(OutputStream os, SecureString data) {
			if(Config.SAVEDATA_LOCALIZE) {
				WriteTranslate(data);
			}
			Write(os, data == null ? null : Encoding.UTF8.GetBytes(data.Get()), true);
		}
		public static void WriteString(OutputStream os, XString data) {
			if(Config.SAVEDATA_LOCALIZE) {
				WriteTranslate(data);
			}
			Write(os, data == null ? null : Encoding.UTF8.GetBytes(data), true);
		}
		public static void WriteString(OutputStream os, string data) {
			if(Config.SAVEDATA_LOCALIZE) {
				WriteTranslate(data);
			}
			Write(os, data == null ? null : Encoding.UTF8.GetBytes(data), true);
		}
		/// <summary>
		/// A boolean presence flag precedes the object's own Serialize output; ReadObject&lt;T&gt;
		/// and ReadObject(stream, obj) read them back in the same order.
		/// </summary>
		public static void WriteObject(OutputStream os, ISerializable obj) {
			WriteBoolean(os, obj != null);
			if(obj != null) obj.Serialize(os);
		}

		/// <summary>
		/// Picks an encoding from the declared type rather than obj's runtime type. Arrays and
		/// ISerializable values get a presence flag, plain and wrapped scalars do not, and strings
		/// rely on their -1 length. Returns false, writing nothing, when no branch matches.
		/// ReadObject(stream, type) tests the same types, which is what lets data round-trip.
		/// </summary>
		public static bool WriteObject(OutputStream os, object obj, Type type) {
			if(type.IsArray) {
				WriteBoolean(os, obj != null);
				// The array then carries its own 4-byte length, so a non-null array costs a flag
				// plus a prefix.
				if(obj != null)	WriteArray(os, (Array)obj);
			}
			else if(type == typeof(bool)) {
				WriteBoolean(os, (bool)obj);
			}
			else if(type == typeof(byte)) {
				WriteByte(os, (byte)obj);
			}
			else if(type == typeof(sbyte)) {
				WriteByte(os, (sbyte)obj);
			}
			else if(type == typeof(short)) {
				WriteShort(os, (short)obj);
			}
			else if(type == typeof(ushort)) {
				WriteShort(os, (ushort)obj);
			}
			else if(type == typeof(int)) {
				WriteInt(os, (int)obj);
			}
			else if(type == typeof(uint)) {
				WriteInt(os, (uint)obj);
			}
			else if(type == typeof(long)) {
				WriteLong(os, (long)obj);
			}
			else if(type == typeof(ulong)) {
				WriteLong(os, (ulong)obj);
			}
			else if(type == typeof(float)) {
				WriteFloat(os, (float)obj);
			}
			else if(type == typeof(double)) {
				WriteDouble(os, (double)obj);
			}
			else if(type == typeof(string)) {
				WriteString(os, (string)obj);
			}
			else if(type == typeof(SecureByte)) {
				// The wrapper values go through the plain-number writers, so they take the same
				// byte width as byte, short, int and long; the reader rebuilds each wrapper from
				// the plain value.
				WriteByte(os, (SecureByte)obj);
			}
			else if(type == typeof(SecureShort)) {
				WriteShort(os, (SecureShort)obj);
			}
			else if(type == typeof(SecureInt)) {
				WriteInt(os, (SecureInt)obj);
			}
			else if(type == typeof(SecureLong)) {
				WriteLong(os, (SecureLong)obj);
			}
			else if(type == typeof(SecureString)) {
				WriteString(os, (SecureString)obj);
			}
			else if(type == typeof(XByte)) {
				WriteByte(os, (XByte)obj);
			}
			else if(type == typeof(XShort)) {
				WriteShort(os, (XShort)obj);
			}
			else if(type == typeof(XInt)) {
				WriteInt(os, (XInt)obj);
			}
			else if(type == typeof(XLong)) {
				WriteLong(os, (XLong)obj);
			}
			else if(type == typeof(XString)) {
				WriteString(os, (XString)obj);
			}
			else if(type.GetInterface(typeof(ISerializable).Name) != null) {
				ISerializable obj2 = (ISerializable)obj;
				WriteBoolean(os, obj2 != null);
				if(obj2 != null) obj2.Serialize(os);
			}
			else {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Counterpart of WriteObject(os, obj, type): each branch reads exactly what the matching
		/// write branch wrote and returns it boxed as object. Unlike the writer, an unsupported
		/// type throws ArgumentException rather than returning a flag.
		/// </summary>
		public static object ReadObject(InputStream stream, Type type) {
			if(type.IsArray) {
				bool notNull = ReadBoolean(stream);
				if(notNull) {
					// ReadArray reads the 4-byte length that follows the flag and builds an array
					// of the element type of type.
					return ReadArray(stream, null, type);
				}
				else {
					return null;
				}
			}
			else if(type == typeof(bool)) {
				return ReadBoolean(stream);
			}
			else if(type == typeof(byte)) {
				// byte maps to the unsigned reader and sbyte to the signed one, so each boxed
				// value has exactly the requested type.
				return ReadUnsignedByte(stream);
			}
			else if(type == typeof(sbyte)) {
				return ReadByte(stream);
			}
			else if(type == typeof(short)) {
				return ReadShort(stream);
			}
			else if(type == typeof(ushort)) {
				return ReadUnsignedShort(stream);
			}
			else if(type == typeof(int)) {
				return ReadInt(stream);
			}
			else if(type == typeof(uint)) {
				return ReadUnsignedInt(stream);
			}
			else if(type == typeof(long)) {
				return ReadLong(stream);
			}
			else if(type == typeof(ulong)) {
				return ReadUnsignedLong(stream);
			}
			else if(type == typeof(float)) {
				return ReadFloat(stream);
			}
			else if(type == typeof(double)) {
				return ReadDouble(stream);
			}
			else if(type == typeof(string)) {
				return ReadString(stream);
			}
			else if(type == typeof(SecureByte)) {
				return new SecureByte(ReadByte(stream));
			}
			else if(type == typeof(SecureShort)) {
				return new SecureShort(ReadShort(stream));
			}
			else if(type == typeof(SecureInt)) {
				return new SecureInt(ReadInt(stream));
			}
			else if(type == typeof(SecureLong)) {
				return new SecureLong(ReadLong(stream));
			}
			else if(type == typeof(SecureString)) {
				return SecureString.ValueOf(ReadString(stream));
			}
			else if(type == typeof(XByte)) {
				return new XByte(ReadByte(stream));
			}
			else if(type == typeof(XShort)) {
				return new XShort(ReadShort(stream));
			}
			else if(type == typeof(XInt)) {
				return new XInt(ReadInt(stream));
			}
			else if(type == typeof(XLong)) {
				return new XLong(ReadLong(stream));
			}
			else if(type == typeof(XString)) {
				return XString.ValueOf(ReadString(stream));
			}
			else if(type.GetInterface(typeof(ISerializable).Name) != null) {
				ISerializable obj = null;
				if(ReadBoolean(stream)) {
					// Needs a parameterless constructor; Activator.CreateInstance throws for types
					// without one.
					obj = (ISerializable)Activator.CreateInstance(type);
					obj.Deserialize(stream);
				}
				return obj;
			}
			else {
				throw new ArgumentException("StreamUtil.ReadArray : unsupported by " + type.FullName);
			}
		}
		/// <summary>
		/// Writes a length prefix of 1, 2 or 8 bytes, or 4 bytes for any other value, then every
		/// element according to the element type. A null array writes -1 and stops there. Nested
		/// arrays recurse with the same prefix width, so the reader must pass the same
		/// arrayLengthBytes.
		/// </summary>
		public static void WriteArray(OutputStream os, Array array, int arrayLengthBytes=4) {
			long length = (array == null ? -1 : array.GetLength(0));
			long maxLength = Int32.MaxValue;
			if(arrayLengthBytes == 1) { maxLength = sbyte.MaxValue; }
			else if(arrayLengthBytes == 2) { maxLength = Int16.MaxValue; }
			else if(arrayLengthBytes == 8) { maxLength = Int64.MaxValue; }
			// The length must be strictly below the prefix's maximum: with a 1-byte prefix the
			// limit is 127, so 126 elements pass and 127 throw.
			if(maxLength <= length) {
				throw new ArgumentException("StreamUtil.WriteArray : out of range " + length + " >= " + maxLength);
			}
			if(arrayLengthBytes == 1) { WriteByte(os, (sbyte)length); }
			else if(arrayLengthBytes == 2) { WriteShort(os, (short)length); }
			else if(arrayLengthBytes == 8) { WriteLong(os, length); }
			else { WriteInt(os, (int)length); }
			if(length == -1) return;
			Type elementType = array.GetType().GetElementType();
			// Each inner array writes its own prefix, so rows of a jagged array may differ in
			// length or be null.
			if(elementType.IsArray) {
				foreach(object ele in array) {
					WriteArray(os, (Array)ele, arrayLengthBytes);
				}
			}
			else if(elementType == typeof(bool)) {
				foreach(object ele in array) {
					WriteBoolean(os, (bool)ele);
				}
			}
			else if(elementType == typeof(byte)) {
				foreach(object ele in array) {
					WriteByte(os, (byte)ele);
				}
			}
			else if(elementType == typeof(sbyte)) {
				foreach(object ele in array) {
					WriteByte(os, (sbyte)ele);
				}
			}
			else if(elementType == typeof(short)) {
				foreach(object ele in array) {
					WriteShort(os, (short)ele);
				}
			}
			else if(elementType == typeof(ushort)) {
				foreach(object ele in array) {
					WriteShort(os, (ushort)ele);
				}
			}
			else if(elementType == typeof(int)) {
				foreach(object ele in array) {
					WriteInt(os, (int)ele);
				}
			}
			else if(elementType == typeof(uint)) {
				foreach(object ele in array) {
					WriteInt(os, (uint)ele);
				}
			}
			else if(elementType == typeof(long)) {
				foreach(object ele in array) {
					WriteLong(os, (long)ele);
				}
			}
			else if(elementType == typeof(ulong)) {
				foreach(object ele in array) {
					WriteLong(os, (ulong)ele);
				}
			}
			else if(elementType == typeof(float)) {
				foreach(object ele in array) {
					WriteFloat(os, (float)ele);
				}
			}
			else if(elementType == typeof(double)) {
				foreach(object ele in array) {
					WriteDouble(os, (double)ele);
				}
			}
			else if(elementType == typeof(string)) {
				// Strings carry their own -1 length for null instead of a presence flag.
				foreach(object ele in array) {
					WriteString(os, (string)ele);
				}
			}
			else if(elementType == typeof(SecureByte)) {
				foreach(object ele in array) {
					WriteByte(os, (SecureByte)ele);
				}
			}
			else if(elementType == typeof(SecureShort)) {
				foreach(object ele in array) {
					WriteShort(os, (SecureShort)ele);
				}
			}
			else if(elementType == typeof(SecureInt)) {
				foreach(object ele in array) {
					WriteInt(os, (SecureInt)ele);
				}
			}
			else if(elementType == typeof(SecureLong)) {
				foreach(object ele in array) {
					WriteLong(os, (SecureLong)ele);
				}
			}
			else if(elementType == typeof(SecureString)) {
				foreach(object ele in array) {
					WriteString(os, (SecureString)ele);
				}
			}
			else if(elementType == typeof(XByte)) {
				foreach(object ele in array) {
					WriteByte(os, (XByte)ele);
				}
			}
			else if(elementType == typeof(XShort)) {
				foreach(object ele in array) {
					WriteShort(os, (XShort)ele);
				}
			}
			else if(elementType == typeof(XInt)) {
				foreach(object ele in array) {
					WriteInt(os, (XInt)ele);
				}
			}
			else if(elementType == typeof(XLong)) {
				foreach(object ele in array) {
					WriteLong(os, (XLong)ele);
				}
			}
			else if(elementType == typeof(XString)) {
				foreach(object ele in array) {
					WriteString(os, (XString)ele);
				}
			}
			else if(elementType.GetInterface(typeof(ISerializable).Name) != null) {
				// Each element gets its own presence flag, so null slots survive the round trip.
				foreach(object ele in array) {
					ISerializable dst2 = (ISerializable)ele;
					WriteBoolean(os, dst2 != null);
					if(dst2 != null) dst2.Serialize(os);
				}
			}
			else {
				throw new ArgumentException("StreamUtil.WriteArray : unsupported by " + elementType.FullName);
			}
		}
		/// <summary>
		/// T is the array type itself, such as int[][], not the element type; the result is cast
		/// back to T.
		/// </summary>
		public static T ReadArray<T>(InputStream stream, int arrayLengthBytes=4) {
			return (T)ReadArray(stream, null, typeof(T), arrayLengthBytes);
		}
		/// <summary>
		/// Reads into an existing array whose runtime type decides the element decoding; array must
		/// not be null, because its type is taken from it.
		/// </summary>
		public static Array ReadArray(InputStream stream, Array array, int arrayLengthBytes=4) {
			return (Array)ReadArray(stream, array, array.GetType(), arrayLengthBytes);
		}
		public static Array ReadArray(InputStream stream, Type type, int arrayLengthBytes=4) {
			return (Array)ReadArray(stream, null, type, arrayLengthBytes);
		}
		/// <summary>
		/// Core reader. Returns dst unchanged when no bytes are available and null for a -1 length.
		/// Otherwise it builds a new array element by element; when dst is given, the values are
		/// copied into it and dst is returned.
		/// </summary>
		static object ReadArray(InputStream stream, Array dst, Type type, int arrayLengthBytes=4) {
			if(stream.Available() <= 0) return dst;
			long length = 0;
			// The prefix width must match the arrayLengthBytes used by WriteArray; a 1-byte prefix
			// is read signed, so a stored -1 still comes back as -1.
			if(arrayLengthBytes == 1) { length = ReadByte(stream); }
			else if(arrayLengthBytes == 2) { length = ReadShort(stream); }
			else if(arrayLengthBytes == 8) { length = ReadLong(stream); }
			else { length = ReadInt(stream); }
			if(length == -1) return null;
			if(length < 0) {
				throw new ArgumentException("StreamUtil.ReadArray : invalid length " + length);
			}
			int available = stream.Available();
			// Every element takes at least one byte, so a count above the bytes still available
			// cannot be valid. A length of 1000 with 200 bytes left throws before the array is
			// allocated.
			if(length > available) {
				throw new EOFException("request[" + length + "] available[" + available + "]");
			}
			// type arrives as the array type and from here on means the element type, which the
			// branches below test.
			type = type.GetElementType();
			Array array = Array.CreateInstance(type, new long[]{length});
			if(type.IsArray) {
				for(int i = 0; i < length; i++) {
					// The recursive call receives the element type, which is itself an array type,
					// and takes its element type in turn.
					array.SetValue(ReadArray(stream, null, type, arrayLengthBytes), i);
				}
			}
			else if(type == typeof(bool)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadBoolean(stream), i);
				}
			}
			else if(type == typeof(byte)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadUnsignedByte(stream), i);
				}
			}
			else if(type == typeof(sbyte)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadByte(stream), i);
				}
			}
			else if(type == typeof(short)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadShort(stream), i);
				}
			}
			else if(type == typeof(ushort)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadUnsignedShort(stream), i);
				}
			}
			else if(type == typeof(int)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadInt(stream), i);
				}
			}
			else if(type == typeof(uint)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadUnsignedInt(stream), i);
				}
			}
			else if(type == typeof(long)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadLong(stream), i);
				}
			}
			else if(type == typeof(ulong)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadUnsignedLong(stream), i);
				}
			}
			else if(type == typeof(float)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadFloat(stream), i);
				}
			}
			else if(type == typeof(double)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadDouble(stream), i);
				}
			}
			else if(type == typeof(string)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(ReadString(stream), i);
				}
			}
			else if(type == typeof(SecureByte)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new SecureByte(ReadByte(stream)), i);
				}
			}
			else if(type == typeof(SecureShort)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new SecureShort(ReadShort(stream)), i);
				}
			}
			else if(type == typeof(SecureInt)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new SecureInt(ReadInt(stream)), i);
				}
			}
			else if(type == typeof(SecureLong)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new SecureLong(ReadLong(stream)), i);
				}
			}
			else if(type == typeof(SecureString)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(SecureString.ValueOf(ReadString(stream)), i);
				}
			}
			else if(type == typeof(XByte)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new XByte(ReadByte(stream)), i);
				}
			}
			else if(type == typeof(XShort)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new XShort(ReadShort(stream)), i);
				}
			}
			else if(type == typeof(XInt)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new XInt(ReadInt(stream)), i);
				}
			}
			else if(type == typeof(XLong)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(new XLong(ReadLong(stream)), i);
				}
			}
			else if(type == typeof(XString)) {
				for(int i = 0; i < length; i++) {
					array.SetValue(XString.ValueOf(ReadString(stream)), i);
				}
			}
			else if(type.GetInterface(typeof(ISerializable).Name) != null) {
				for(int i = 0; i < length; i++) {
					ISerializable obj = null;
					if(ReadBoolean(stream)) {
						// Slots whose flag is false stay null.
						obj = (ISerializable)Activator.CreateInstance(type);
						obj.Deserialize(stream);
					}
					array.SetValue(obj, i);
				}
			}
			else {
				throw new ArgumentException("StreamUtil.ReadArray : unsupported by " + type.FullName);
			}
			// Copies only the overlap. A dst of length 5 with 3 values read gets indices 0 to 2
			// overwritten while 3 and 4 keep their old contents; with 7 values read, the last 2
			// are dropped.
			if(dst != null) {
				long dstLength = dst.GetLength(0);
				if(length < dstLength) dstLength = length;
				for(int i = 0; i < dstLength; i++) {
					dst.SetValue(array.GetValue(i), i);
				}
				array = dst;
			}
			return array;
		}

		/// <summary>
		/// Uses its own layout instead of WriteArray: one marker byte, 0 for a present array and 1
		/// for null (the reverse of WriteBoolean), then the row count, then each row as a length
		/// followed by its ints. Rows must not be null.
		/// </summary>
		public static void WriteDoubleIntArray(OutputStream os, int[][] data) {
			if(data != null) {
				WriteByte(os, 0);
				WriteInt(os, data.Length);
				for(int i = 0; i < data.Length; i++) {
					var line = data[i];
					WriteInt(os, line.Length);
					for(int j = 0; j < line.Length; j++) {
						WriteInt(os, line[j]);
					}
				}
			} else {
				WriteByte(os, 1);
			}
		}
		
		/*============================================================================*/
		/* パブリック変数                                                             */
		/*============================================================================*/
		
		internal static Dictionary<string, string> translateTable_;
		/// <summary>
		/// translateTable_ maps escaped source text to its replacement and translateTableRev_ maps
		/// the other way. ReadTranslate fills both from a tab-separated file on first use, and
		/// WriteTranslate adds entries to both.
		/// </summary>
		internal static Dictionary<string, string> translateTableRev_;
		/// <summary>
		/// Destination of the file WriteTranslate writes; it is computed once and then reused.
		/// </summary>
		internal static string translatePath_;
		/// <summary>
		/// Turning this off makes both ReadTranslate and WriteTranslate return without touching the
		/// tables.
		/// </summary>
		internal static bool TranslateEnable = true;
        /// <summary>
        /// Looks text up in the translation table and returns the replacement, or s itself when
        /// there is none. While the table is still null, the work of building it is handed to
        /// RunOnUiThread.
        /// </summary>
        internal static string ReadTranslate(string s) {
			if(!TranslateEnable) return s;

			if(translateTable_ == null) {
				IApplication.GetCurrentApp().RunOnUiThread(() => {
					translateTable_ = new Dictionary<string, string>();
					translateTableRev_ = new Dictionary<string, string>();

					byte[] data = null;
					string name = "translate_table.txt";
					try {
						// A failed read is swallowed and leaves both tables empty, so every later
						// lookup misses and s is returned unchanged.
						data = Storage.Read(3, false, name);
					}
					catch
					{
					}

					if(data != null) {
						// Each line holds one entry as key, tab, value. Lines with fewer than two
						// fields are skipped, extra fields are ignored, and a repeated key keeps
						// its last value.
						string[] lines = Encoding.UTF8.GetString(data).Split('\n');
						foreach(var s1 in lines) {
							string[] s3 = s1.Split('\t');
							if(s3.Length >= 2) {
								translateTable_[s3[0]] = s3[1];
								translateTableRev_[s3[1]] = s3[0];
							}
						}
					}
				}, true);
			}
			// Only short texts are looked up: non-null, under 128 characters, containing at least
			// one non-digit, and not starting with one of the listed prefixes. So "123" and the
			// empty string are returned as they are, while "12a" is looked up.
			if(s != null && s.Length < 128 && Regex.IsMatch(s, @"[^0-9]+")
			   && s.StartsWith("http://") == false
			   && s.StartsWith("https://") == false
			   && s.StartsWith("GPA.") == false) {
				// Keys are stored escaped so each entry fits on one line of the file: a CRLF or LF
				// becomes the two characters backslash and n, a tab becomes backslash and t, and
				// backspace characters are removed. A found value is unescaped the same way on
				// return.
				string ss = s.Replace("\r\n", "\n").Replace("\n", "\\n")
								.Replace("\t", "\\t").Replace("\b", string.Empty);
				if(translateTable_.ContainsKey(ss))
					return translateTable_[ss].Replace("\\n", "\n").Replace("\\t", "\t");
			}
			return s;
		}
        /// <summary>
        /// Records new text as a candidate for translation and rewrites the whole table file; it
        /// acts only when Config.UNITY_EDITOR and TranslateEnable are both true.
        /// </summary>
        internal static void WriteTranslate(string s) {
			if(!Config.UNITY_EDITOR || !TranslateEnable) return;

			// If no table has been loaded, this starts from empty ones, so the file written below
			// holds only the entries added since then.
			if(translateTable_ == null) {
				translateTable_ = new Dictionary<string, string>();
				translateTableRev_ = new Dictionary<string, string>();
			}
			// Uses the same filter and escaping as ReadTranslate, so the keys written match the
			// keys looked up.
			if(s != null && s.Length < 128 && Regex.IsMatch(s, @"[^0-9]+")
			   && s.StartsWith("http://") == false
			   && s.StartsWith("https://") == false
			   && s.StartsWith("GPA.") == false) {
				string ss = s.Replace("\r\n", "\n").Replace("\n", "\\n")
								.Replace("\t", "\\t").Replace("\b", String.Empty);
				// Text already known as a key or as a translation is not added again, so a
				// translated value that is read back and saved does not become a new entry.
				if(translateTable_.ContainsKey(ss) || translateTableRev_.ContainsKey(ss)) {
					return;
				}

				Log.Info(s.Length + ":" + ss);
				// A new entry maps to itself, so a lookup returns the original text.
				translateTable_[ss] = ss;
				translateTableRev_[ss] = ss;
                
                // Writes every entry as key, tab, value, joined by newlines with no trailing
                // newline, which is the format ReadTranslate parses.
                var sb = new StringBuilder();
                foreach(var item in translateTable_) {
                    if(sb.Length > 0) sb.Append("\n");
                    sb.Append(item.Key + "\t" + item.Value);
                }
                
                if(translatePath_ == null) {
                    // The path is resolved through RunOnUiThread and cached in translatePath_.
                    translatePath_ = (string)IApplication.GetCurrentApp().RunOnUiThread(()=>{ return UnityEngine.Application.dataPath + @"/Resources/Data/" + Config.ROOT_FOLDER + "translate_table.txt"; }, true);
                }
                System.IO.File.WriteAllBytes(translatePath_, Encoding.UTF8.GetBytes(sb.ToString()));
			}
		}
		
		/// <summary>
		/// Callbacks queued during deserialization and run later by ExecuteFinalDeserialize or
		/// PopFinalDeserialize.
		/// </summary>
		public delegate void FinalDeserialize();
		static List<FinalDeserialize> finalDeserializer_ = new List<FinalDeserialize>();
		/// <summary>
		/// Saved outer lists for nested loads; PushFinalDeserialize appends to the end and
		/// PopFinalDeserialize takes from the end.
		/// </summary>
		static List<List<FinalDeserialize>> finalDeserializeStack_
			= new List<List<FinalDeserialize>>();
		/// <summary>
		/// Drops pending callbacks without running them.
		/// </summary>
		public static void ClearFinalDeserialize() {
			finalDeserializer_.Clear();
		}
		public static void AddFinalDeserialize(FinalDeserialize method) {
			finalDeserializer_.Add(method);
		}
		public static void ExecuteFinalDeserialize() {
			// Count is re-read on each pass, so a callback that queues another gets it run in this
			// same call, in insertion order.
			for(int i = 0; i < finalDeserializer_.Count; i++) {
				finalDeserializer_[i]();
			}
			finalDeserializer_.Clear();
		}
		/// <summary>
		/// Starts a nested scope: the current list is saved, and new callbacks go into a fresh one
		/// until the matching PopFinalDeserialize.
		/// </summary>
		public static void PushFinalDeserialize() {
			finalDeserializeStack_.Add(finalDeserializer_);
			finalDeserializer_ = new List<FinalDeserialize>();
		}
		public static void PopFinalDeserialize() {
			// With nothing pushed, this returns at once and leaves the current callbacks queued
			// and not run.
			if(finalDeserializeStack_.Count <= 0) return;
			// Inner callbacks run before the outer list is restored, so they finish ahead of
			// anything the outer load queued.
			ExecuteFinalDeserialize();
			finalDeserializer_ = finalDeserializeStack_[finalDeserializeStack_.Count-1];
			finalDeserializeStack_.RemoveAt(finalDeserializeStack_.Count-1);
		}
		
		
		
		
		
		
		/*============================================================================*/
		/* プライベートメソッド                                                          */
		/*============================================================================*/
		
		// プライベートコンストラクタ
		StreamUtil() {
		}
		
	}
}
