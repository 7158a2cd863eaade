/*
 * Reply to a medal request. It holds an error code that is always written under tag 1, a repeated
 * list of CoinInfo entries under tag 2, then optional adtime, viptime, state and serTime under
 * tags 3 to 6. Each CoinInfo is a nested message with an id string, a count and a pay time. The
 * code states no unit or epoch for any of the long time values, so readers must agree on them with
 * the sender.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Pay_GetMedal_Res")]
    public class GS2C_Pay_GetMedal_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// Getter-only list filled by protobuf-net through Add, so decoding into a reused instance
        /// appends to the coins already present. An empty list writes no tag 2 at all.
        /// </summary>
        private readonly global::System.Collections.Generic.List<rennotia.GS2C_Pay_GetMedal_Res.CoinInfo> _coins = new global::System.Collections.Generic.List<rennotia.GS2C_Pay_GetMedal_Res.CoinInfo>();
        [global::ProtoBuf.ProtoMember(2, Name=@"coins", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<rennotia.GS2C_Pay_GetMedal_Res.CoinInfo> coins
        {
            get { return _coins; }
        }
  
        /// <summary>
        /// These longs are encoded as varints. 0 is the default and is not written, so 0 and a
        /// missing value are the same after decoding.
        /// </summary>
        private long _adtime = default(long);
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"adtime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long adtime
        {
            get { return _adtime; }
            set { _adtime = value; }
        }
        private long _viptime = default(long);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"viptime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long viptime
        {
            get { return _viptime; }
            set { _viptime = value; }
        }
        /// <summary>
        /// state is a plain int; the code attaches no enum or range to it.
        /// </summary>
        private int _state = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int state
        {
            get { return _state; }
            set { _state = value; }
        }
        /// <summary>
        /// serTime is another long alongside adtime and viptime; nothing here compares the three.
        /// </summary>
        private long _serTime = default(long);
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"serTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long serTime
        {
            get { return _serTime; }
            set { _serTime = value; }
        }

        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CoinInfo")]
        public class CoinInfo
        {
            private string _id = "";
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue("")]
            public string id
            {
                get { return _id; }
                set { _id = value; }
            }
            /// <summary>
            /// num is a 32-bit varint: a count such as 3 takes one byte, while a negative count
            /// would take ten.
            /// </summary>
            private int _num = default(int);
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"num", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int num
            {
                get { return _num; }
                set { _num = value; }
            }
            private long _payTime = default(long);
            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"payTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(long))]
            public long payTime
            {
                get { return _payTime; }
                set { _payTime = value; }
            }
        }

    }
}
