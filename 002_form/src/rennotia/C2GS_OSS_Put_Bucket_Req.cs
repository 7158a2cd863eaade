/*
 * Request contract made of six optional fields, tagged in this order: objKey 1, gold 2, saveTime
 * 3, fname 4, type 5, bufIndex 6. None is required, so an instance left at its initial values
 * encodes to an empty body. Fields are declared alphabetically but written in tag order.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_OSS_Put_Bucket_Req")]
    public class C2GS_OSS_Put_Bucket_Req
    {
        /// <summary>
        /// The string fields are initialized to empty strings to match their DefaultValue("")
        /// attributes, so unset strings are never written. The numeric fields start at zero, which
        /// equals their defaults.
        /// </summary>
        private int _bufIndex;
        private string _fname = string.Empty;
        private long _gold;
        private string _objKey = string.Empty;
        private string _saveTime = string.Empty;
        private int _type;

        /// <summary>
        /// For example, objKey="a", gold=0 and type=3 with all other fields at their defaults
        /// encode tags 1 and 5 only.
        /// </summary>
        [DefaultValue(0), ProtoMember(6, IsRequired=false, Name="bufIndex", DataFormat=DataFormat.TwosComplement)]
        public int bufIndex
        {
            get
            {
                return this._bufIndex;
            }
            set
            {
                this._bufIndex = value;
            }
        }

        [ProtoMember(4, IsRequired=false, Name="fname", DataFormat=DataFormat.Default), DefaultValue("")]
        public string fname
        {
            get
            {
                return this._fname;
            }
            set
            {
                this._fname = value;
            }
        }

        /// <summary>
        /// This is the only 64-bit member. Its default is given as 0L so that it is compared as a
        /// long.
        /// </summary>
        [ProtoMember(2, IsRequired=false, Name="gold", DataFormat=DataFormat.TwosComplement), DefaultValue(0L)]
        public long gold
        {
            get
            {
                return this._gold;
            }
            set
            {
                this._gold = value;
            }
        }

        [ProtoMember(1, IsRequired=false, Name="objKey", DataFormat=DataFormat.Default), DefaultValue("")]
        public string objKey
        {
            get
            {
                return this._objKey;
            }
            set
            {
                this._objKey = value;
            }
        }

        /// <summary>
        /// The time is carried as a string, not a number, and no format is enforced here.
        /// </summary>
        [DefaultValue(""), ProtoMember(3, IsRequired=false, Name="saveTime", DataFormat=DataFormat.Default)]
        public string saveTime
        {
            get
            {
                return this._saveTime;
            }
            set
            {
                this._saveTime = value;
            }
        }

        /// <summary>
        /// A value of 0 equals the default and is skipped, so a receiver cannot tell type 0 from an
        /// absent type.
        /// </summary>
        [DefaultValue(0), ProtoMember(5, IsRequired=false, Name="type", DataFormat=DataFormat.TwosComplement)]
        public int type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
    }
}
