/*
 * Reply to a bucket delete, serialized with protobuf-net: an error code that is always written
 * under tag 1, and an optional operateId under tag 2.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_OSS_Del_Bucket_Res")]
    public class GS2C_OSS_Del_Bucket_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// operateId is optional with a default of 0, so a value of 0 is not written, and a reader
        /// that finds no tag 2 keeps 0.
        /// </summary>
        private int _operateId = default(int);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"operateId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int operateId
        {
            get { return _operateId; }
            set { _operateId = value; }
        }
    }
}
