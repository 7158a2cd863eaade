/*
 * Order-confirmation contract in which all eight fields are optional. Seven are strings
 * initialized empty and one is the integer payFlag. An instance whose values were never changed
 * encodes to an empty body. Tags are channelId 1, productId 2, gPackageName 3, gPurchaseToken 4,
 * gSignature 5, appReceipt 6, payFlag 7 and orderId 8.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Pay_Order_Confirm_Notify_Req")]
    public class C2GS_Pay_Order_Confirm_Notify_Req
    {
        /// <summary>
        /// Each string starts as an empty string to match its DefaultValue(""). Only strings given
        /// non-empty text reach the wire, and absent strings read back as empty rather than null.
        /// </summary>
        private string _appReceipt = string.Empty;
        private string _channelId = string.Empty;
        private string _gPackageName = string.Empty;
        private string _gPurchaseToken = string.Empty;
        private string _gSignature = string.Empty;
        private string _orderId = string.Empty;
        private int _payFlag;
        private string _productId = string.Empty;

        /// <summary>
        /// For example, setting only orderId="x" and appReceipt="r" writes tag 6 before tag 8,
        /// because encoding follows tag number.
        /// </summary>
        [ProtoMember(6, IsRequired=false, Name="appReceipt", DataFormat=DataFormat.Default), DefaultValue("")]
        public string appReceipt
        {
            get
            {
                return this._appReceipt;
            }
            set
            {
                this._appReceipt = value;
            }
        }

        /// <summary>
        /// The channel id is a string here, while the pay-status contract carries channelId as an
        /// int. Callers converting between the two must translate the type.
        /// </summary>
        [ProtoMember(1, IsRequired=false, Name="channelId", DataFormat=DataFormat.Default), DefaultValue("")]
        public string channelId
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

        /// <summary>
        /// Tags 3, 4 and 5 are separate optional strings. Any subset may be filled, and unfilled
        /// ones are left out entirely.
        /// </summary>
        [DefaultValue(""), ProtoMember(3, IsRequired=false, Name="gPackageName", DataFormat=DataFormat.Default)]
        public string gPackageName
        {
            get
            {
                return this._gPackageName;
            }
            set
            {
                this._gPackageName = value;
            }
        }

        [DefaultValue(""), ProtoMember(4, IsRequired=false, Name="gPurchaseToken", DataFormat=DataFormat.Default)]
        public string gPurchaseToken
        {
            get
            {
                return this._gPurchaseToken;
            }
            set
            {
                this._gPurchaseToken = value;
            }
        }

        [DefaultValue(""), ProtoMember(5, IsRequired=false, Name="gSignature", DataFormat=DataFormat.Default)]
        public string gSignature
        {
            get
            {
                return this._gSignature;
            }
            set
            {
                this._gSignature = value;
            }
        }

        /// <summary>
        /// The order id is optional in this contract with tag 8. In the other pay contracts it is
        /// required with tag 1, so the field number differs and each type must be decoded as
        /// itself.
        /// </summary>
        [ProtoMember(8, IsRequired=false, Name="orderId", DataFormat=DataFormat.Default), DefaultValue("")]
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
        /// This is the only numeric field. A flag of 0 equals the default and is not sent.
        /// </summary>
        [ProtoMember(7, IsRequired=false, Name="payFlag", DataFormat=DataFormat.TwosComplement), DefaultValue(0)]
        public int payFlag
        {
            get
            {
                return this._payFlag;
            }
            set
            {
                this._payFlag = value;
            }
        }

        [DefaultValue(""), ProtoMember(2, IsRequired=false, Name="productId", DataFormat=DataFormat.Default)]
        public string productId
        {
            get
            {
                return this._productId;
            }
            set
            {
                this._productId = value;
            }
        }
    }
}
