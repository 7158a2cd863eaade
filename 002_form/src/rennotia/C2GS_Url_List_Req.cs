/*
 * Request contract carrying an integer range as two optional fields, from (tag 1) and to (tag 2).
 */
namespace rennotia
{
    using System;
    using ProtoBuf;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name=@"C2GS_Url_List_Req")]
    public class C2GS_Url_List_Req
    {
        private int _from;
        private int _to;
        /// <summary>
        /// Both bounds default to 0 and are dropped when zero. For example, from=10 and to=0 encode
        /// tag 1 only, and to reads back as 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(1, IsRequired=false, Name=@"from", DataFormat = DataFormat.TwosComplement)]
        public int from
        {
            get { return this._from; }
            set { this._from = value; }
        }

        [DefaultValue(0), ProtoMember(2, IsRequired=false, Name=@"to", DataFormat = DataFormat.TwosComplement)]
        public int to
        {
            get { return this._to; }
            set { this._to = value; }
        }
    }
}
