/*
 * Request contract that names one integer operation id under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_OSS_Del_Bucket_Req")]
    public class C2GS_OSS_Del_Bucket_Req
    {
        private int _operateId;

        /// <summary>
        /// Because the field is required, the id is written even when it is 0.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="operateId", DataFormat=DataFormat.TwosComplement)]
        public int operateId
        {
            get
            {
                return this._operateId;
            }
            set
            {
                this._operateId = value;
            }
        }
    }
}
