/*
 * Request contract reporting the end of an operation. It carries a required operation id (tag 1),
 * an optional integer result (tag 2) and an optional md5 string (tag 3).
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_OSS_Notify_End_Req")]
    public class C2GS_OSS_Notify_End_Req
    {
        /// <summary>
        /// The md5 field starts empty to match its default, and result starts at 0. A fresh
        /// instance therefore serializes only operateId.
        /// </summary>
        private string _md5 = string.Empty;
        private int _operateId;
        private int _result;

        /// <summary>
        /// An empty md5 is treated as the default and left out of the encoding. It reads back as an
        /// empty string, not null.
        /// </summary>
        [ProtoMember(3, IsRequired=false, Name="md5", DataFormat=DataFormat.Default), DefaultValue("")]
        public string md5
        {
            get
            {
                return this._md5;
            }
            set
            {
                this._md5 = value;
            }
        }

        /// <summary>
        /// This is the only required field, so it is always written, even at 0.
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

        /// <summary>
        /// For example, operateId=5 with result=0 encodes only tag 1. Setting result=2 adds tag 2
        /// after it.
        /// </summary>
        [DefaultValue(0), ProtoMember(2, IsRequired=false, Name="result", DataFormat=DataFormat.TwosComplement)]
        public int result
        {
            get
            {
                return this._result;
            }
            set
            {
                this._result = value;
            }
        }
    }
}
