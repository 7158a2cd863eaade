/*
 * Reply to a put into object storage: an error code that is always written under tag 1, then an
 * optional operateId, bucket name, object key and bufIndex under tags 2 to 5.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_OSS_Put_Bucket_Res")]
    public class GS2C_OSS_Put_Bucket_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        private int _operateId = default(int);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"operateId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int operateId
        {
            get { return _operateId; }
            set { _operateId = value; }
        }
        /// <summary>
        /// bucket and objKey start empty and are not written while empty, so a reader gets the
        /// empty string when the server omits them.
        /// </summary>
        private string _bucket = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"bucket", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bucket
        {
            get { return _bucket; }
            set { _bucket = value; }
        }
        private string _objKey = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"objKey", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string objKey
        {
            get { return _objKey; }
            set { _objKey = value; }
        }
        /// <summary>
        /// bufIndex defaults to 0, which is also what an absent tag 5 decodes to, so index 0 and a
        /// missing index look the same to the reader.
        /// </summary>
        private int _bufIndex = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"bufIndex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int bufIndex
        {
            get { return _bufIndex; }
            set { _bufIndex = value; }
        }
    }
}
