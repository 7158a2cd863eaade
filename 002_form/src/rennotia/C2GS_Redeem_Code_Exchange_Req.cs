/*
 * Request contract carrying one required code string under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Redeem_Code_Exchange_Req")]
    public class C2GS_Redeem_Code_Exchange_Req
    {
        private string _redeemCode;

        /// <summary>
        /// The backing field has no initializer, so the code is null until assigned and should be
        /// set before the message is serialized.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="redeemCode", DataFormat=DataFormat.Default)]
        public string redeemCode
        {
            get
            {
                return this._redeemCode;
            }
            set
            {
                this._redeemCode = value;
            }
        }
    }
}
