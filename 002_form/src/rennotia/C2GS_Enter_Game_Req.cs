/*
 * Request to enter the game with a role id, carrying the client's device data and the version of
 * each data node it holds. protobuf-net always writes roleId, as field 1, and writes the other
 * scalars only when they differ from their DefaultValue. nodeList is repeated field 4, written as
 * one length-prefixed node message per entry in list order. Each node must have both its id and
 * its version.
 */
namespace rennotia
{
    /// <summary>
    /// Enters the game server with the role chosen at login.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"C2GS_Enter_Game_Req")]
    public class C2GS_Enter_Game_Req
    {
        private long _roleId;
        /// <summary>
        /// A long with TwosComplement: id 5 is written as bytes 08 05, while a negative id costs
        /// ten bytes after the tag.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private int _gameId;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int gameId
        {
            get { return _gameId; }
            set { _gameId = value; }
        }
        private string _deviceToken = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"deviceToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string deviceToken
        {
            get { return _deviceToken; }
            set { _deviceToken = value; }
        }
        /// <summary>
        /// Readonly and created here, so nodeList is never null. The property has no setter, so
        /// callers and the deserializer both add entries to this same list, and an empty list
        /// writes nothing.
        /// </summary>
        private readonly global::System.Collections.Generic.List<node> _nodeList = new global::System.Collections.Generic.List<node>();
        [global::ProtoBuf.ProtoMember(4, Name=@"nodeList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<node> nodeList
        {
            get { return _nodeList; }
        }
        private int _deviceModel;
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"deviceModel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int deviceModel
        {
            get { return _deviceModel; }
            set { _deviceModel = value; }
        }
        /// <summary>
        /// Version of one data node the client holds.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"node")]
        public class node
        {
            private int _nodeId;
            /// <summary>
            /// Required in the nested message too, so a node with id 0 and an empty version still
            /// writes both fields.
            /// </summary>
            [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nodeId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            public int nodeId
            {
                get { return _nodeId; }
                set { _nodeId = value; }
            }
            private string _version = "";
            [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"version", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public string version
            {
                get { return _version; }
                set { _version = value; }
            }
        }
    }
}
