/*
 * Role record shared between server and client as a protobuf message. Only roleId, field 1, is
 * required and always written. Name, avatar, sex, level and currTime are optional, left off the
 * wire at their defaults, and read back as empty text or 0 when absent. Field numbers 1 to 6 form
 * the contract with the other side.
 */
namespace rennotia
{
    /// <summary>
    /// The role of an account: id, name, avatar, sex, level and the server time in seconds.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Player_Role")]
    public class Player_Role
    {
        private long _roleId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private string _roleName = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"roleName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string roleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }
        private string _roleAvatar = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"roleAvatar", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string roleAvatar
        {
            get { return _roleAvatar; }
            set { _roleAvatar = value; }
        }
        private int _roleSex;
        /// <summary>
        /// Sex and level use TwosComplement: 0 is skipped, small positive values take one byte, and
        /// negative values take ten.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"roleSex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int roleSex
        {
            get { return _roleSex; }
            set { _roleSex = value; }
        }
        private int _roleLevel;
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"roleLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int roleLevel
        {
            get { return _roleLevel; }
            set { _roleLevel = value; }
        }
        private long _currTime;
        /// <summary>
        /// A long varint written under tag 0x30; a value of 100000 takes three bytes after the tag.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"currTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0L)]
        public long currTime
        {
            get { return _currTime; }
            set { _currTime = value; }
        }
    }
}
