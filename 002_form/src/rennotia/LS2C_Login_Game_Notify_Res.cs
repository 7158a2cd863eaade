/*
 * Reply from the login server carrying an error code and a list of bulletins. errorCode is
 * required, so it is written even when it is 0. bulletins is repeated field 2, and each entry is a
 * nested message whose four fields are all optional and default to empty text or 0. A reader gets
 * an empty list, never null, when no bulletin was sent.
 */
namespace rennotia
{
    /// <summary>
    /// Bulletins the login server sends after the proof.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Login_Game_Notify_Res")]
    public class LS2C_Login_Game_Notify_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// The list is filled in place on read. Because the getter returns this one instance,
        /// entries that callers add are serialized in the order they were added.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Bulletin> _bulletins = new global::System.Collections.Generic.List<Bulletin>();
        [global::ProtoBuf.ProtoMember(2, Name=@"bulletins", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Bulletin> bulletins
        {
            get { return _bulletins; }
        }
        /// <summary>
        /// One bulletin.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Bulletin")]
        public class Bulletin
        {
            private string _title = "";
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"title", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string title
            {
                get { return _title; }
                set { _title = value; }
            }
            private string _content = "";
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"content", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string content
            {
                get { return _content; }
                set { _content = value; }
            }
            private string _linkUrl = "";
            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"linkUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string linkUrl
            {
                get { return _linkUrl; }
                set { _linkUrl = value; }
            }
            private int _linkModelId;
            /// <summary>
            /// Left off the wire when 0, so a bulletin without a model link spends no bytes on it;
            /// a value of 300 goes out as tag 0x20, then varint AC 02.
            /// </summary>
            [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"linkModelId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(0)]
            public int linkModelId
            {
                get { return _linkModelId; }
                set { _linkModelId = value; }
            }
        }
    }
}
