/*
 * Reply that lists stored objects: an error code that is always written under tag 1, and a
 * repeated list of UserBucket entries under tag 2. Each UserBucket must carry operateId under its
 * own tag 1. Game id, bucket name, object key, gold, save time, md5, file name, type and update
 * time are optional and decode to 0 or the empty string when missing. Nothing in these types
 * checks or links the values; protobuf-net reads and writes them through the public properties.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_OSS_Get_Bucket_Res")]
    public class GS2C_OSS_Get_Bucket_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// Read-only list: protobuf-net adds each decoded entry through the getter. Deserializing
        /// twice into the same instance therefore appends a second copy of the entries. Entries are
        /// written in list order.
        /// </summary>
        private readonly global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Res.UserBucket> _userBuckets = new global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Res.UserBucket>();
        [global::ProtoBuf.ProtoMember(2, Name=@"userBuckets", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<rennotia.GS2C_OSS_Get_Bucket_Res.UserBucket> userBuckets
        {
            get { return _userBuckets; }
        }

        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"UserBucket")]
        public class UserBucket
        {
            /// <summary>
            /// operateId is required inside each entry. Unlike the optional members, it has no
            /// DefaultValue and is written even when it is 0.
            /// </summary>
            private int _operateId;
            [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"operateId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            public int operateId
            {
                get { return _operateId; }
                set { _operateId = value; }
            }
            private int _gameId = default(int);
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int gameId
            {
                get { return _gameId; }
                set { _gameId = value; }
            }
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
            /// gold is a 64-bit varint. With TwosComplement a negative value takes ten bytes on the
            /// wire, while a small positive value such as 500 takes two.
            /// </summary>
            private long _gold = default(long);
            [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"gold", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(long))]
            public long gold
            {
                get { return _gold; }
                set { _gold = value; }
            }
            /// <summary>
            /// saveTime is a string while updateTime at tag 10 is a long, so the two times arrive
            /// in different forms and need different handling by any reader.
            /// </summary>
            private string _saveTime = "";
            [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"saveTime", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string saveTime
            {
                get { return _saveTime; }
                set { _saveTime = value; }
            }
            /// <summary>
            /// md5 is carried as text; nothing here computes it or compares it against the object
            /// data.
            /// </summary>
            private string _md5 = "";
            [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"md5", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string md5
            {
                get { return _md5; }
                set { _md5 = value; }
            }
            private string _fname = "";
            [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"fname", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string fname
            {
                get { return _fname; }
                set { _fname = value; }
            }
            /// <summary>
            /// type is a plain int with no enum attached; 0 is both its default and what a missing
            /// field decodes to.
            /// </summary>
            private int _type = default(int);
            [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int type
            {
                get { return _type; }
                set { _type = value; }
            }
            /// <summary>
            /// Tag 10 is the highest tag here. A new UserBucket field needs an unused tag number,
            /// because reusing a tag would make existing readers misread the data.
            /// </summary>
            private long _updateTime = default(long);
            [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"updateTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(long))]
            public long updateTime
            {
                get { return _updateTime; }
                set { _updateTime = value; }
            }
        }

    }
}
