/*
 * Reply confirming a payment notice, with an error code under tag 1 and the order id under tag 2,
 * both required.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Pay_Confirm_Notify_Res")]
    public class GS2C_Pay_Confirm_Notify_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// orderId has no initializer, so it is null until it is set or decoded, unlike the
        /// optional strings elsewhere that start empty.
        /// </summary>
        private string _orderId;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"orderId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string orderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }
    }
}
