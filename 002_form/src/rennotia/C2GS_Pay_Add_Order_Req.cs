/*
 * Order-creation request contract. Three required fields come first in tag order: goodId 1,
 * goodNumber 2 and channel 3. Three optional strings follow: remark 4, publishChannel 5 and extra
 * 6.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Pay_Add_Order_Req")]
    public class C2GS_Pay_Add_Order_Req
    {
        /// <summary>
        /// The optional strings start empty to match their DefaultValue("") attributes, so they are
        /// skipped until given text. goodId has no initializer and is null until set.
        /// </summary>
        private int _channel;
        private string _extra = string.Empty;
        private string _goodId;
        private int _goodNumber;
        private string _publishChannel = string.Empty;
        private string _remark = string.Empty;

        /// <summary>
        /// Because this field is required, a channel of 0 is still written. Required fields are
        /// never omitted for holding a zero value.
        /// </summary>
        [ProtoMember(3, IsRequired=true, Name="channel", DataFormat=DataFormat.TwosComplement)]
        public int channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
            }
        }

        /// <summary>
        /// For example, goodId="g1", goodNumber=1, channel=0 and empty optional strings encode tags
        /// 1, 2 and 3 only.
        /// </summary>
        [DefaultValue(""), ProtoMember(6, IsRequired=false, Name="extra", DataFormat=DataFormat.Default)]
        public string extra
        {
            get
            {
                return this._extra;
            }
            set
            {
                this._extra = value;
            }
        }

        /// <summary>
        /// This is the required string under tag 1. It should be set before sending, because its
        /// field starts out null.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="goodId", DataFormat=DataFormat.Default)]
        public string goodId
        {
            get
            {
                return this._goodId;
            }
            set
            {
                this._goodId = value;
            }
        }

        /// <summary>
        /// The count is a 32-bit int encoded as a plain varint, so a negative count takes ten bytes
        /// on the wire.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="goodNumber", DataFormat=DataFormat.TwosComplement)]
        public int goodNumber
        {
            get
            {
                return this._goodNumber;
            }
            set
            {
                this._goodNumber = value;
            }
        }

        /// <summary>
        /// This field is declared before remark but tagged 5, so it is written after remark (tag
        /// 4).
        /// </summary>
        [DefaultValue(""), ProtoMember(5, IsRequired=false, Name="publishChannel", DataFormat=DataFormat.Default)]
        public string publishChannel
        {
            get
            {
                return this._publishChannel;
            }
            set
            {
                this._publishChannel = value;
            }
        }

        [DefaultValue(""), ProtoMember(4, IsRequired=false, Name="remark", DataFormat=DataFormat.Default)]
        public string remark
        {
            get
            {
                return this._remark;
            }
            set
            {
                this._remark = value;
            }
        }
    }
}
