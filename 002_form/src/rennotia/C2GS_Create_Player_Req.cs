/*
 * Request to create a role, serialized by protobuf-net under tag numbers 1 to 4, which must stay
 * fixed for the other side to read it. Only roleName is required and always written. The other
 * fields carry a DefaultValue that matches their initializer, so they are left off the wire when
 * they equal it. An empty avatar or token, or sex 0, therefore reads back as the same default.
 */
namespace rennotia
{
    /// <summary>
    /// Creates the role of the logged-in account.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"C2GS_Create_Player_Req")]
    public class C2GS_Create_Player_Req
    {
        private string _roleName = "";
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"roleName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string roleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }
        private string _roleAvatar = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"roleAvatar", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string roleAvatar
        {
            get { return _roleAvatar; }
            set { _roleAvatar = value; }
        }
        private int _roleSex;
        /// <summary>
        /// TwosComplement writes a plain varint: sex 1 takes one byte, but any negative value takes
        /// ten.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"roleSex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int roleSex
        {
            get { return _roleSex; }
            set { _roleSex = value; }
        }
        private string _deviceToken = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"deviceToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string deviceToken
        {
            get { return _deviceToken; }
            set { _deviceToken = value; }
        }
    }
}
