/*
 * Reply to adding a payment order: an error code that is always written under tag 1, plus an order
 * id, goods id and an extra string under tags 2 to 4, all of them optional.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Pay_Add_Order_Res")]
    public class GS2C_Pay_Add_Order_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// All three strings start empty and are skipped while empty. A reply that sets only
        /// errorCode still decodes with empty strings in these members.
        /// </summary>
        private string _orderId = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"orderId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string orderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }
        private string _goodsId = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"goodsId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string goodsId
        {
            get { return _goodsId; }
            set { _goodsId = value; }
        }
        /// <summary>
        /// extra is opaque text; this type does not parse it.
        /// </summary>
        private string _extra = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"extra", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string extra
        {
            get { return _extra; }
            set { _extra = value; }
        }
    }
}
