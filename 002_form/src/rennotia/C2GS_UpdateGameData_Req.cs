/*
 * Game-data update contract. Apart from a required operation id (tag 1), it carries an optional
 * md5 string and three repeated lists of PatchNode under tags 3, 4 and 5. It also has two optional
 * byte arrays, msgData (tag 6) and patchLzmaData (tag 9), and two optional ints, msgLen (7) and
 * flg (8). Each PatchNode pairs an index and a length with an optional byte array. Callers fill
 * the lists by adding nodes rather than by replacing them.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_UpdateGameData_Req")]
    public class C2GS_UpdateGameData_Req
    {
        /// <summary>
        /// The three lists are created by field initializers and exposed without setters.
        /// protobuf-net therefore fills them by adding entries, and merging into an existing
        /// instance appends to the nodes already present.
        /// </summary>
        private readonly List<PatchNode> _extData = new List<PatchNode>();
        private int _flg;
        private string _md5 = string.Empty;
        /// <summary>
        /// The byte arrays start as null, which matches their DefaultValue(null). They are written
        /// only after an array is assigned.
        /// </summary>
        private byte[] _msgData;
        private int _msgLen;
        private int _operateId;
        private readonly List<PatchNode> _patchData = new List<PatchNode>();
        private byte[] _patchLzmaData;
        private readonly List<PatchNode> _removeData = new List<PatchNode>();

        /// <summary>
        /// Each node becomes one length-delimited entry under tag 4. An empty list writes nothing
        /// and reads back as an empty list, never null.
        /// </summary>
        [ProtoMember(4, Name="extData", DataFormat=DataFormat.Default)]
        public List<PatchNode> extData
        {
            get
            {
                return this._extData;
            }
        }

        /// <summary>
        /// A flag of 0 equals the default and is omitted, like msgLen and every other optional
        /// integer here.
        /// </summary>
        [DefaultValue(0), ProtoMember(8, IsRequired=false, Name="flg", DataFormat=DataFormat.TwosComplement)]
        public int flg
        {
            get
            {
                return this._flg;
            }
            set
            {
                this._flg = value;
            }
        }

        [DefaultValue(""), ProtoMember(2, IsRequired=false, Name="md5", DataFormat=DataFormat.Default)]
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

        [ProtoMember(6, IsRequired=false, Name="msgData", DataFormat=DataFormat.Default), DefaultValue((string) null)]
        public byte[] msgData
        {
            get
            {
                return this._msgData;
            }
            set
            {
                this._msgData = value;
            }
        }

        [DefaultValue(0), ProtoMember(7, IsRequired=false, Name="msgLen", DataFormat=DataFormat.TwosComplement)]
        public int msgLen
        {
            get
            {
                return this._msgLen;
            }
            set
            {
                this._msgLen = value;
            }
        }

        /// <summary>
        /// This is the only required member, so it is written even when it is 0. An instance with
        /// empty lists and default values encodes this tag alone.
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
        /// Nodes are written in list order under tag 3, and the reader rebuilds them in that same
        /// order.
        /// </summary>
        [ProtoMember(3, Name="patchData", DataFormat=DataFormat.Default)]
        public List<PatchNode> patchData
        {
            get
            {
                return this._patchData;
            }
        }

        [ProtoMember(9, IsRequired=false, Name="patchLzmaData", DataFormat=DataFormat.Default), DefaultValue((string) null)]
        public byte[] patchLzmaData
        {
            get
            {
                return this._patchLzmaData;
            }
            set
            {
                this._patchLzmaData = value;
            }
        }

        /// <summary>
        /// This is the third PatchNode list, under tag 5. It uses the same per-node encoding as
        /// patchData and extData.
        /// </summary>
        [ProtoMember(5, Name="removeData", DataFormat=DataFormat.Default)]
        public List<PatchNode> removeData
        {
            get
            {
                return this._removeData;
            }
        }

        /// <summary>
        /// Nested contract for one entry in the three lists. All its members are optional, so a
        /// node with index 0, len 0 and null bytesPatch encodes to an empty sub-message but still
        /// counts as a list entry.
        /// </summary>
        [Serializable, ProtoContract(Name="PatchNode")]
        public class PatchNode
        {
            private byte[] _bytesPatch;
            private int _index;
            private int _len;

            [DefaultValue(0), ProtoMember(1, IsRequired=false, Name="index", DataFormat=DataFormat.TwosComplement)]
            public int index
            {
                get
                {
                    return this._index;
                }
                set
                {
                    this._index = value;
                }
            }

            /// <summary>
            /// This is tagged 3, after len, although it is declared between index and len. A null
            /// array is not written.
            /// </summary>
            [ProtoMember(3, IsRequired=false, Name="bytesPatch", DataFormat=DataFormat.Default), DefaultValue((string) null)]
            public byte[] bytesPatch
            {
                get
                {
                    return this._bytesPatch;
                }
                set
                {
                    this._bytesPatch = value;
                }
            }

            /// <summary>
            /// Nothing in the contract ties this value to the length of bytesPatch. The two are set
            /// and sent independently.
            /// </summary>
            [DefaultValue(0), ProtoMember(2, IsRequired=false, Name="len", DataFormat=DataFormat.TwosComplement)]
            public int len
            {
                get
                {
                    return this._len;
                }
                set
                {
                    this._len = value;
                }
            }
        }
    }
}
