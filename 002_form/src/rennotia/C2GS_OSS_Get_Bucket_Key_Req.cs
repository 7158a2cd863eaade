/*
 * Request contract with a single optional integer key type under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_OSS_Get_Bucket_Key_Req")]
    public class C2GS_OSS_Get_Bucket_Key_Req
    {
        private int _keyType;

        /// <summary>
        /// A value of 0 matches the declared default and is not written, so keyType 0 yields an
        /// empty body that reads back as 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(1, IsRequired=false, Name="keyType", DataFormat=DataFormat.TwosComplement)]
        public int keyType
        {
            get
            {
                return this._keyType;
            }
            set
            {
                this._keyType = value;
            }
        }
    }
}
