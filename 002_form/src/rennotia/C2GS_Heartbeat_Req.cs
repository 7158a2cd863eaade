/*
 * Request contract carrying one role identifier, sent under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Heartbeat_Req")]
    public class C2GS_Heartbeat_Req
    {
        private int _roleId;

        /// <summary>
        /// Unlike the long role ids in the kick-out and reconnection requests, this one is a 32-bit
        /// int. It is still written on every send because it is required.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="roleId", DataFormat=DataFormat.TwosComplement)]
        public int roleId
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
