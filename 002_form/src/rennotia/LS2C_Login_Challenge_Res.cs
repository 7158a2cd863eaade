/*
 * Reply to a login challenge: a required error code under tag 1 and two optional byte arrays, salt
 * under tag 3 and b under tag 4.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Login_Challenge_Res")]
    public class LS2C_Login_Challenge_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// The byte arrays default to null and are not written when null, so a reader finds null,
        /// not an empty array, when the server omits them.
        /// </summary>
        private byte[] _salt = default(byte[]);
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"salt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public byte[] salt
        {
            get { return _salt; }
            set { _salt = value; }
        }
        private byte[] _b = default(byte[]);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"b", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public byte[] b
        {
            get { return _b; }
            set { _b = value; }
        }
    }
}
