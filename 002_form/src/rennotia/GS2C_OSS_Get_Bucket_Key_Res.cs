/*
 * Reply that carries object-storage credentials. It holds an error code that is always written
 * under tag 1, then zero or more UserBucketKey entries under tag 2. Each entry is a nested message
 * with a key type, endpoint, key id, key secret, security token and expiration. Every
 * UserBucketKey field is optional and falls back to 0 or the empty string when absent. A reader
 * therefore cannot tell an empty value from a missing one.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_OSS_Get_Bucket_Key_Res")]
    public class GS2C_OSS_Get_Bucket_Key_Res
    {
        /// <summary>
        /// errorCode is marked required, so it is written even when its value is 0.
        /// </summary>
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// The list has no setter. protobuf-net fills it through the getter by adding each decoded
        /// entry, so decoding into an instance that already holds entries appends to them. An empty
        /// list puts nothing on the wire.
        /// </summary>
        private readonly global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey> _userBucketKeys = new global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey>();
        [global::ProtoBuf.ProtoMember(2, Name=@"userBucketKeys", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey> userBucketKeys
        {
            get { return _userBucketKeys; }
        }

        /// <summary>
        /// Each entry goes on the wire as a length-delimited message under tag 2 of the outer
        /// reply.
        /// </summary>
        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"UserBucketKey")]
        public class UserBucketKey
        {
            private int _keyType = default(int);
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"keyType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int keyType
            {
                get { return _keyType; }
                set { _keyType = value; }
            }
            /// <summary>
            /// The string members start as the empty string and carry DefaultValue(""). An empty
            /// value is not written, and a missing field leaves the empty string rather than null.
            /// </summary>
            private string _endpoint = "";
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"endpoint", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string endpoint
            {
                get { return _endpoint; }
                set { _endpoint = value; }
            }
            private string _accessKeyId = "";
            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"accessKeyId", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string accessKeyId
            {
                get { return _accessKeyId; }
                set { _accessKeyId = value; }
            }
            private string _accessKeySecret = "";
            [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"accessKeySecret", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string accessKeySecret
            {
                get { return _accessKeySecret; }
                set { _accessKeySecret = value; }
            }
            private string _securityToken = "";
            [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"securityToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string securityToken
            {
                get { return _securityToken; }
                set { _securityToken = value; }
            }
            /// <summary>
            /// expiration is kept as a plain string; nothing in this type parses or checks it.
            /// </summary>
            private string _expiration = "";
            [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"expiration", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string expiration
            {
                get { return _expiration; }
                set { _expiration = value; }
            }
        }

    }
}
