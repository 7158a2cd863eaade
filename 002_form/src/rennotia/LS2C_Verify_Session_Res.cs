/*
 * Reply to a session check from the login server. errorCode is always written. cuid, sessionId,
 * bindFlag, dPlayerId, dTypeId and fPlayerId are optional and are skipped when they hold their
 * default. A missing field therefore reads as 0 or an empty string, and cannot be told apart from
 * one that was sent with that value.
 */
namespace rennotia
{
    /// <summary>
    /// Reply to the session check: the account number (cuid) and the bound player ids.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Verify_Session_Res")]
    public class LS2C_Verify_Session_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        private long _cuid;
        /// <summary>
        /// A long written as a two's-complement varint under tag 0x10: a value of 1 takes two bytes
        /// in all, a negative one eleven.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"cuid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0L)]
        public long cuid
        {
            get { return _cuid; }
            set { _cuid = value; }
        }
        private string _sessionId = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"sessionId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string sessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }
        private int _bindFlag;
        /// <summary>
        /// bindFlag 0 is not written; any other value, such as 1, goes out as 20 01.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"bindFlag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int bindFlag
        {
            get { return _bindFlag; }
            set { _bindFlag = value; }
        }
        /// <summary>
        /// The player ids and type id travel as length-prefixed text, not numbers: an id "42" goes
        /// out as 2A 02 34 32.
        /// </summary>
        private string _dPlayerId = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"dPlayerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string dPlayerId
        {
            get { return _dPlayerId; }
            set { _dPlayerId = value; }
        }
        private string _dTypeId = "";
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"dTypeId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string dTypeId
        {
            get { return _dTypeId; }
            set { _dTypeId = value; }
        }
        private string _fPlayerId = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"fPlayerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string fPlayerId
        {
            get { return _fPlayerId; }
            set { _fPlayerId = value; }
        }
    }
}
