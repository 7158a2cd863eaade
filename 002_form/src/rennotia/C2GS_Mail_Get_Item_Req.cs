/*
 * Request contract that names one mail by id and adds an optional integer action code. The two
 * fields are encoded under tags 1 and 2.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Mail_Get_Item_Req")]
    public class C2GS_Mail_Get_Item_Req
    {
        private int _doType;
        private long _mailId;

        /// <summary>
        /// This field is optional with a default of 0. A zero value is left out of the encoding and
        /// reads back as 0, so absent and zero cannot be told apart.
        /// </summary>
        [ProtoMember(2, IsRequired=false, Name="doType", DataFormat=DataFormat.TwosComplement), DefaultValue(0)]
        public int doType
        {
            get
            {
                return this._doType;
            }
            set
            {
                this._doType = value;
            }
        }

        /// <summary>
        /// This field is declared after doType but tagged 1. protobuf-net writes fields in tag
        /// order, so mailId comes first on the wire.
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
