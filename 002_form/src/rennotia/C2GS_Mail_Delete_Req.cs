/*
 * Request contract naming one mail by its 64-bit id under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Mail_Delete_Req")]
    public class C2GS_Mail_Delete_Req
    {
        private long _mailId;

        /// <summary>
        /// Because the field is required, protobuf-net writes it even when it is zero, so a
        /// receiver always finds tag 1 in the body.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="mailId", DataFormat=DataFormat.TwosComplement)]
        public long mailId
        {
            get
            {
                return this._mailId;
            }
            set
            {
                this._mailId = value;
            }
        }
    }
}
