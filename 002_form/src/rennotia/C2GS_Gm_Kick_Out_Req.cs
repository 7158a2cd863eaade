/*
 * Request contract that carries one 64-bit role identifier under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Gm_Kick_Out_Req")]
    public class C2GS_Gm_Kick_Out_Req
    {
        private long _roleId;

        /// <summary>
        /// IsRequired makes protobuf-net write this value even when it is zero. TwosComplement
        /// encodes it as a plain varint, so a negative id takes ten bytes on the wire.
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
