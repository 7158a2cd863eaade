/*
 * Login server's answer to the proof step. Only errorCode is required. m2, the account id, the
 * player fields and the activation flag are optional and are written only when they differ from
 * their defaults. A failure reply can therefore hold just the error code, and it reads back with
 * m2 null, numbers 0, strings empty and the flag false.
 */
namespace rennotia
{
    /// <summary>
    /// Reply to the SRP proof: the server proof m2 and the account's role on success.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Login_Proof_Res")]
    public class LS2C_Login_Proof_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// No initializer and DefaultValue(null): a reply without field 2 leaves m2 null rather
        /// than an empty array, so readers must check for null. A 32-byte value goes out as tag
        /// 0x12, length 0x20, then the bytes.
        /// </summary>
        private byte[] _m2;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"m2", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public byte[] m2
        {
            get { return _m2; }
            set { _m2 = value; }
        }
        private long _accountID;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"accountID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0L)]
        public long accountID
        {
            get { return _accountID; }
            set { _accountID = value; }
        }
        private string _playerName = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _playerAvatar = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"playerAvatar", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string playerAvatar
        {
            get { return _playerAvatar; }
            set { _playerAvatar = value; }
        }
        private int _playerDegree;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"playerDegree", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int playerDegree
        {
            get { return _playerDegree; }
            set { _playerDegree = value; }
        }
        private bool _isNeedActivation;
        /// <summary>
        /// A bool is a varint of 0 or 1. False equals the default and is not written, so only true
        /// reaches the wire, as bytes 38 01.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"isNeedActivation", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(false)]
        public bool isNeedActivation
        {
            get { return _isNeedActivation; }
            set { _isNeedActivation = value; }
        }
        /// <summary>
        /// A game server the account may enter.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LoginGameServer")]
        public class LoginGameServer
        {
        }
    }
}
