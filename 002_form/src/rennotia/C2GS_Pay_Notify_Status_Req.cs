/*
 * Payment status contract. Two required fields, orderId (tag 1) and payStatus (tag 2), are
 * followed by six optional fields under tags 3 to 8. Those are virtualAmount, roleId, amountUnit,
 * channelId, goodRegId and rmbPrice. Only the required pair is guaranteed to be present on the
 * wire.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Pay_Notify_Status_Req")]
    public class C2GS_Pay_Notify_Status_Req
    {
        /// <summary>
        /// The numeric fields start at zero and goodRegId starts empty, each equal to its declared
        /// default, so they are written only after being changed. orderId has no initializer and is
        /// null until set.
        /// </summary>
        private int _amountUnit;
        private int _channelId;
        private string _goodRegId = string.Empty;
        private string _orderId;
        private int _payStatus;
        private long _roleId;
        private float _rmbPrice;
        private int _virtualAmount;

        /// <summary>
        /// A unit of 0 equals the default and is omitted, so a reader gets 0 for both an explicit
        /// zero and an absent field.
        /// </summary>
        [ProtoMember(5, IsRequired=false, Name="amountUnit", DataFormat=DataFormat.TwosComplement), DefaultValue(0)]
        public int amountUnit
        {
            get
            {
                return this._amountUnit;
            }
            set
            {
                this._amountUnit = value;
            }
        }

        /// <summary>
        /// Here the channel id is an int, while the order-confirm contract carries channelId as a
        /// string. Values cannot be passed between the two without conversion.
        /// </summary>
        [ProtoMember(6, IsRequired=false, Name="channelId", DataFormat=DataFormat.TwosComplement), DefaultValue(0)]
        public int channelId
        {
            get
            {
                return this._channelId;
            }
            set
            {
                this._channelId = value;
            }
        }

        [ProtoMember(7, IsRequired=false, Name="goodRegId", DataFormat=DataFormat.Default), DefaultValue("")]
        public string goodRegId
        {
            get
            {
                return this._goodRegId;
            }
            set
            {
                this._goodRegId = value;
            }
        }

        /// <summary>
        /// This is the required tag 1. protobuf-net writes it first even though it is declared
        /// fourth.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="orderId", DataFormat=DataFormat.Default)]
        public string orderId
        {
            get
            {
                return this._orderId;
            }
            set
            {
                this._orderId = value;
            }
        }

        /// <summary>
        /// Because the field is required, a status of 0 is still written.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="payStatus", DataFormat=DataFormat.TwosComplement)]
        public int payStatus
        {
            get
            {
                return this._payStatus;
            }
            set
            {
                this._payStatus = value;
            }
        }

        /// <summary>
        /// The role id is optional here with a default of 0L, so a zero id is not sent. In the
        /// kick-out and reconnection requests it is required.
        /// </summary>
        [ProtoMember(4, IsRequired=false, Name="roleId", DataFormat=DataFormat.TwosComplement), DefaultValue(0L)]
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

        /// <summary>
        /// FixedSize stores the float as four fixed bytes, not a varint. A float holds about seven
        /// significant digits, so a price such as 0.1 is kept only approximately.
        /// </summary>
        [ProtoMember(8, IsRequired=false, Name="rmbPrice", DataFormat=DataFormat.FixedSize), DefaultValue(0f)]
        public float rmbPrice
        {
            get
            {
                return this._rmbPrice;
            }
            set
            {
                this._rmbPrice = value;
            }
        }

        /// <summary>
        /// For example, orderId="o", payStatus=1 and virtualAmount=0 encode tags 1 and 2 only.
        /// Setting virtualAmount=100 adds tag 3.
        /// </summary>
        [DefaultValue(0), ProtoMember(3, IsRequired=false, Name="virtualAmount", DataFormat=DataFormat.TwosComplement)]
        public int virtualAmount
        {
            get
            {
                return this._virtualAmount;
            }
            set
            {
                this._virtualAmount = value;
            }
        }
    }
}
