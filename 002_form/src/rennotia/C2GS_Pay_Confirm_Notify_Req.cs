/*
 * Request contract carrying a single required order id string under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Pay_Confirm_Notify_Req")]
    public class C2GS_Pay_Confirm_Notify_Req
    {
        private string _orderId;

        /// <summary>
        /// The backing field has no initializer, so the order id is null until assigned.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="orderId", DataFormat=DataFormat.Default)]
        public string orderId
        {
            get
            {
                return this._orderId;
            }
            set
            {
                this._orderId = value;
            }
        }
    }
}
