/*
 * Notice of how delivery of an order went. Error code, order id, payStatus and goodRegId are
 * required under tags 1 to 4, and rechargeTimes, rechargeTotalTimes and virtualAmount are optional
 * ints under tags 5 to 7. The PayStatus enum names the values of payStatus, but the field itself
 * is an int, so a reader casts it or compares it against (int)PayStatus.SUCCESS.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Pay_Send_Status_Notify_Res")]
    public class GS2C_Pay_Send_Status_Notify_Res
    {
        /// <summary>
        /// How the delivery of the order ended, in payStatus.
        /// </summary>
        public enum PayStatus
        {
            SUCCESS = 1,
            FAIL = 2,
        }

        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        private string _orderId;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"orderId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string orderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }
        /// <summary>
        /// payStatus is stored as an int, not a PayStatus. A value of 1 matches SUCCESS and 2
        /// matches FAIL, while 0, the value before decoding, matches neither, so checks must handle
        /// that case too.
        /// </summary>
        private int _payStatus;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"payStatus", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int payStatus
        {
            get { return _payStatus; }
            set { _payStatus = value; }
        }
        /// <summary>
        /// goodRegId is a required string with no initializer, so it is null until it is set or
        /// decoded.
        /// </summary>
        private string _goodRegId;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"goodRegId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string goodRegId
        {
            get { return _goodRegId; }
            set { _goodRegId = value; }
        }
        /// <summary>
        /// These three counters default to 0 and are not written when 0, so a reader cannot tell a
        /// sent 0 from a missing field.
        /// </summary>
        private int _rechargeTimes = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"rechargeTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int rechargeTimes
        {
            get { return _rechargeTimes; }
            set { _rechargeTimes = value; }
        }
        private int _rechargeTotalTimes = default(int);
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"rechargeTotalTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int rechargeTotalTimes
        {
            get { return _rechargeTotalTimes; }
            set { _rechargeTotalTimes = value; }
        }
        private int _virtualAmount = default(int);
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"virtualAmount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int virtualAmount
        {
            get { return _virtualAmount; }
            set { _virtualAmount = value; }
        }
    }
}
