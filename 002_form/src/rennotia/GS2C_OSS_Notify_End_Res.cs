/*
 * Reply that ends an object-storage operation, holding an error code under tag 1 and the operateId
 * under tag 2.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_OSS_Notify_End_Res")]
    public class GS2C_OSS_Notify_End_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// Unlike in the delete and put replies, operateId is required here, so it is written even
        /// when it is 0.
        /// </summary>
        private int _operateId;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"operateId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int operateId
        {
            get { return _operateId; }
            set { _operateId = value; }
        }
    }
}
