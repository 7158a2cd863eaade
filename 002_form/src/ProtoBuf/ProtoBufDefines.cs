/*
 * Protocol-buffer serialization contracts: wire encodings for values, extension data read and
 * written through paired begin/end stream calls, length-prefix styles, time-span units, event
 * handler signatures, and internal serializer interfaces that can create instances and run type
 * callbacks.
 */
namespace ProtoBuf
{
	public enum DataFormat
	{
		Default = 0,
		ZigZag = 1,
		TwosComplement = 2,
		FixedSize = 3,
		Group = 4,
	}

	public interface IExtensible
	{
		IExtension GetExtensionObject(bool createIfMissing);
	}

	public interface IExtension
	{
		/// <summary>
		/// BeginAppend pairs with EndAppend, which takes the same stream back along with a commit
		/// flag. BeginQuery likewise pairs with EndQuery.
		/// </summary>
		System.IO.Stream BeginAppend();
		void EndAppend(System.IO.Stream stream, bool commit);
		System.IO.Stream BeginQuery();
		void EndQuery(System.IO.Stream stream);
		int GetLength();
	}

	public enum ImplicitFields
	{
		None = 0,
		AllPublic = 1,
		AllFields = 2,
	}

	public enum PrefixStyle
	{
		None = 0,
		Base128 = 1,
		Fixed32 = 2,
		Fixed32BigEndian = 3,
	}

	internal enum TimeSpanScale
	{
		Days = 0,
		Hours = 1,
		Minutes = 2,
		Seconds = 3,
		Milliseconds = 4,
		Ticks = 5,
		/// <summary>
		/// MinMax is 15, outside the contiguous 0–5 run of real units.
		/// </summary>
		MinMax = 15,
	}
}

namespace ProtoBuf.Meta
{
	public delegate void LockContentedEventHandler(object sender, LockContentedEventArgs args);

	public delegate void TypeFormatEventHandler(object sender, TypeFormatEventArgs args);
}

namespace ProtoBuf.Serializers
{
	internal interface IProtoTypeSerializer : IProtoSerializer
	{
		bool HasCallbacks(ProtoBuf.Meta.TypeModel.CallbackType callbackType);
		bool CanCreateInstance();
		object CreateInstance(ProtoReader source);
		void Callback(object value, ProtoBuf.Meta.TypeModel.CallbackType callbackType, SerializationContext context);
	}

	internal interface ISerializerProxy
	{
		IProtoSerializer Serializer { get; }
	}
}
