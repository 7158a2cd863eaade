/*
 * Reply confirming a server choice, with errorCode, serverID and versionNum all required under
 * tags 1 to 3.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Confirm_Server_Res")]
    public class LS2C_Confirm_Server_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// serverID is a required int, so it is written even when it is 0.
        /// </summary>
        private int _serverID;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"serverID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int serverID
        {
            get { return _serverID; }
            set { _serverID = value; }
        }
        /// <summary>
        /// versionNum is text and starts as null, not empty, since it has no initializer; nothing
        /// here parses it.
        /// </summary>
        private string _versionNum;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"versionNum", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string versionNum
        {
            get { return _versionNum; }
            set { _versionNum = value; }
        }
    }
}
