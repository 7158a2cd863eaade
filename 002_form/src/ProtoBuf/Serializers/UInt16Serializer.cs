/*
 * Converts ushort values for protobuf. Read ignores the value passed in and returns what
 * ProtoReader.ReadUInt16 decodes. Write unboxes the object and passes it to
 * ProtoWriter.WriteUInt16.
 */
using System;
namespace ProtoBuf.Serializers {
    internal class UInt16Serializer : IProtoSerializer {
        public UInt16Serializer(global::ProtoBuf.Meta.TypeModel model) {}
        private static readonly System.Type expectedType = typeof(ushort);
        public virtual System.Type ExpectedType { get { return expectedType; } }
        bool IProtoSerializer.RequiresOldValue { get { return false; } }
        bool IProtoSerializer.ReturnsValue { get { return true; } }
        public virtual object Read(object value, ProtoReader source) {
            return source.ReadUInt16();
        }
        public virtual void Write(object value, ProtoWriter dest) {
            // The unboxing cast needs a boxed ushort exactly, so a boxed int throws
            // InvalidCastException.
            ProtoWriter.WriteUInt16((ushort)value, dest);
        }
    }
}
