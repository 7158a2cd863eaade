/*
 * Request contract carrying one 64-bit role identifier under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Reconnection_Req")]
    public class C2GS_Reconnection_Req
    {
        private long _roleId;

        /// <summary>
        /// Because the field is required, protobuf-net writes the id even when it is 0, so tag 1 is
        /// always present.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="roleId", DataFormat=DataFormat.TwosComplement)]
        public long roleId
        {
            get
            {
                return this._roleId;
            }
            set
            {
                this._roleId = value;
            }
        }
    }
}
