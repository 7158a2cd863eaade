/*
 * Reply to a redeem-code exchange: an error code that is always written under tag 1, and a
 * repeated list of Exchange_Goods entries under tag 2. Each entry is a nested message with an
 * optional goods id and goods count.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Redeem_Code_Exchange_Res")]
    public class GS2C_Redeem_Code_Exchange_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// Getter-only list: protobuf-net adds each decoded entry, so a second decode into the same
        /// instance appends rather than replaces. An empty list writes nothing, and a reader then
        /// sees a Count of 0.
        /// </summary>
        private readonly global::System.Collections.Generic.List<rennotia.GS2C_Redeem_Code_Exchange_Res.Exchange_Goods> _exchangeGoods = new global::System.Collections.Generic.List<rennotia.GS2C_Redeem_Code_Exchange_Res.Exchange_Goods>();
        [global::ProtoBuf.ProtoMember(2, Name=@"exchangeGoods", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<rennotia.GS2C_Redeem_Code_Exchange_Res.Exchange_Goods> exchangeGoods
        {
            get { return _exchangeGoods; }
        }

        [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Exchange_Goods")]
        public class Exchange_Goods
        {
            /// <summary>
            /// goodsId is an int here, while GS2C_Pay_Add_Order_Res carries goodsId as a string, so
            /// the two cannot be compared without conversion.
            /// </summary>
            private int _goodsId = default(int);
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"goodsId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int goodsId
            {
                get { return _goodsId; }
                set { _goodsId = value; }
            }
            private int _goodsNum = default(int);
            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"goodsNum", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int goodsNum
            {
                get { return _goodsNum; }
                set { _goodsNum = value; }
            }
        }

    }
}
