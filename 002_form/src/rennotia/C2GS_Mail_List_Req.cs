/*
 * Request contract carrying an integer range as two optional protobuf fields, from (tag 1) and to
 * (tag 2).
 */
namespace rennotia
{
    using System;
    using ProtoBuf;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name=@"C2GS_Mail_List_Req")]
    public class C2GS_Mail_List_Req
    {
        private int _from;
        private int _to;
        /// <summary>
        /// Both bounds default to 0 and are left out when zero. For example, from=0 and to=20
        /// encode only tag 2, and the reader restores from as 0.
        /// </summary>
        [ProtoMember(1, IsRequired=false, Name=@"from", DataFormat = DataFormat.TwosComplement), DefaultValue(0)]
        public int from
        {
            get { return this._from; }
            set { this._from = value; }
        }

        [ProtoMember(2, IsRequired=false, Name=@"to", DataFormat = DataFormat.TwosComplement), DefaultValue(0)]
        public int to
        {
            get { return this._to; }
            set { this._to = value; }
        }
    }
}
