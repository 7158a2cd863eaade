/*
 * Declares the protobuf-net message contracts for requests named C2LS_..._Req and responses named
 * GS2C_..._Res, plus the records they embed: Mail_Proto, RewardItem and the nested PayGood. Each
 * class keeps private fields behind get/set properties. protobuf-net reads the ProtoMember
 * attributes to map each property to a numbered field, so the wire format comes from those numbers
 * and not from declaration order or property names. Optional members carry a DefaultValue and are
 * left off the wire while they hold it, and IsRequired members are always written. List members
 * have no setter, so decoding fills the list that the field initializer created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace rennotia
{
    /// <summary>
    /// Has three required strings in fields 1 to 3 and three optional members in fields 4 to 6. The
    /// required strings are written even when empty. sdkVersion and system are skipped while they
    /// equal "", and gameId while it is 0, so a receiver that finds no field 6 reads gameId as 0.
    /// </summary>
    [ProtoContract(Name="C2LS_Channel_And_Version_Req")]
    [Serializable]
    public class C2LS_Channel_And_Version_Req
    {
        /// <summary>
        /// This field and the next two have no initializer, so a fresh instance holds null in them
        /// until a caller assigns the matching property.
        /// </summary>
        private string _channelId;

        private string _versionNum;

        private string _deviceUniqueID;

        /// <summary>
        /// Starts as string.Empty to match the [DefaultValue("")] on its property. A fresh instance
        /// therefore serializes without field 4, and a decoded message that lacks field 4 still
        /// reads "" rather than null.
        /// </summary>
        private string _sdkVersion = string.Empty;

        private string _system = string.Empty;

        private int _gameId;

        /// <summary>
        /// protobuf-net compares the property with this System.ComponentModel default before
        /// writing, so assigning "" has the same wire effect as never assigning.
        /// </summary>
        [DefaultValue("")]
        [ProtoMember(4, IsRequired=false, Name="sdkVersion", DataFormat=DataFormat.Default)]
        public string sdkVersion
        {
            get
            {
                return this._sdkVersion;
            }
            set
            {
                this._sdkVersion = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(5, IsRequired=false, Name="system", DataFormat=DataFormat.Default)]
        public string system
        {
            get
            {
                return this._system;
            }
            set
            {
                this._system = value;
            }
        }

        /// <summary>
        /// This is field 1 even though it is declared after fields 4 and 5. protobuf-net writes
        /// fields in field-number order, and renumbering any member breaks decoding on every peer
        /// that uses the same numbers.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="channelId", DataFormat=DataFormat.Default)]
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

        [ProtoMember(2, IsRequired=true, Name="versionNum", DataFormat=DataFormat.Default)]
        public string versionNum
        {
            get
            {
                return this._versionNum;
            }
            set
            {
                this._versionNum = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="deviceUniqueID", DataFormat=DataFormat.Default)]
        public string deviceUniqueID
        {
            get
            {
                return this._deviceUniqueID;
            }
            set
            {
                this._deviceUniqueID = value;
            }
        }

        /// <summary>
        /// TwosComplement writes a plain varint. The value 300 takes two bytes, but any negative
        /// value such as -1 is sign-extended to 64 bits and takes ten bytes, because no ZigZag step
        /// is applied.
        /// </summary>
        [DefaultValue(0)]
        [ProtoMember(6, IsRequired=false, Name="gameId", DataFormat=DataFormat.TwosComplement)]
        public int gameId
        {
            get
            {
                return this._gameId;
            }
            set
            {
                this._gameId = value;
            }
        }
    }

    /// <summary>
    /// accountID (1), serverID (2), distributeChannelID (3) and gameId (4) are required, and
    /// activationCode (5) is optional. Unlike the other requests here, gameId is required in this
    /// class, so a value of 0 is still written as field 4: key byte 0x20 followed by varint 0x00.
    /// </summary>
    [ProtoContract(Name="C2LS_Confirm_Server_Req")]
    [Serializable]
    public class C2LS_Confirm_Server_Req
    {
        private long _accountID;

        private int _serverID;

        private string _distributeChannelID;

        /// <summary>
        /// With the empty default, field 5 reaches the wire only when a non-empty string has been
        /// assigned. Assigning "" leaves it off, exactly like never setting it.
        /// </summary>
        private string _activationCode = string.Empty;

        private int _gameId;

        [DefaultValue("")]
        [ProtoMember(5, IsRequired=false, Name="activationCode", DataFormat=DataFormat.Default)]
        public string activationCode
        {
            get
            {
                return this._activationCode;
            }
            set
            {
                this._activationCode = value;
            }
        }

        /// <summary>
        /// A long field encoded as a varint. Positive values up to 127 fit in one byte, and the
        /// full 64-bit range can take up to ten.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="accountID", DataFormat=DataFormat.TwosComplement)]
        public long accountID
        {
            get
            {
                return this._accountID;
            }
            set
            {
                this._accountID = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="serverID", DataFormat=DataFormat.TwosComplement)]
        public int serverID
        {
            get
            {
                return this._serverID;
            }
            set
            {
                this._serverID = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="distributeChannelID", DataFormat=DataFormat.Default)]
        public string distributeChannelID
        {
            get
            {
                return this._distributeChannelID;
            }
            set
            {
                this._distributeChannelID = value;
            }
        }

        [ProtoMember(4, IsRequired=true, Name="gameId", DataFormat=DataFormat.TwosComplement)]
        public int gameId
        {
            get
            {
                return this._gameId;
            }
            set
            {
                this._gameId = value;
            }
        }
    }

    /// <summary>
    /// All four members are required strings, written as UTF-8 with a length prefix. For example,
    /// "abc" in field 2 encodes as key 0x12, length 0x03, then the three bytes.
    /// </summary>
    [ProtoContract(Name="C2LS_Create_Account_Req")]
    [Serializable]
    public class C2LS_Create_Account_Req
    {
        /// <summary>
        /// None of these four fields has an initializer, so each stays null until assigned. This
        /// differs from the optional strings in this file, which start as string.Empty.
        /// </summary>
        private string _accountName;

        private string _password;

        private string _signature;

        private string _imei;

        [ProtoMember(1, IsRequired=true, Name="accountName", DataFormat=DataFormat.Default)]
        public string accountName
        {
            get
            {
                return this._accountName;
            }
            set
            {
                this._accountName = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="password", DataFormat=DataFormat.Default)]
        public string password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="signature", DataFormat=DataFormat.Default)]
        public string signature
        {
            get
            {
                return this._signature;
            }
            set
            {
                this._signature = value;
            }
        }

        [ProtoMember(4, IsRequired=true, Name="imei", DataFormat=DataFormat.Default)]
        public string imei
        {
            get
            {
                return this._imei;
            }
            set
            {
                this._imei = value;
            }
        }
    }

    /// <summary>
    /// accountName (1), deviceUniqueID (2) and cooperateID (3) are required. pmtChannelId (4) and
    /// gameId (5) are optional and omitted at "" and 0. _gameId is declared before _pmtChannelId,
    /// but only the field numbers affect the encoding.
    /// </summary>
    [ProtoContract(Name="C2LS_Login_Challenge_Req")]
    [Serializable]
    public class C2LS_Login_Challenge_Req
    {
        private string _accountName;

        private string _deviceUniqueID;

        private string _cooperateID;

        private int _gameId;

        /// <summary>
        /// Initialized to "" so that it agrees with the DefaultValue on pmtChannelId and is not
        /// sent unless set to something else.
        /// </summary>
        private string _pmtChannelId = string.Empty;

        [ProtoMember(1, IsRequired=true, Name="accountName", DataFormat=DataFormat.Default)]
        public string accountName
        {
            get
            {
                return this._accountName;
            }
            set
            {
                this._accountName = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="deviceUniqueID", DataFormat=DataFormat.Default)]
        public string deviceUniqueID
        {
            get
            {
                return this._deviceUniqueID;
            }
            set
            {
                this._deviceUniqueID = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="cooperateID", DataFormat=DataFormat.Default)]
        public string cooperateID
        {
            get
            {
                return this._cooperateID;
            }
            set
            {
                this._cooperateID = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(4, IsRequired=false, Name="pmtChannelId", DataFormat=DataFormat.Default)]
        public string pmtChannelId
        {
            get
            {
                return this._pmtChannelId;
            }
            set
            {
                this._pmtChannelId = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(5, IsRequired=false, Name="gameId", DataFormat=DataFormat.TwosComplement)]
        public int gameId
        {
            get
            {
                return this._gameId;
            }
            set
            {
                this._gameId = value;
            }
        }
    }

    /// <summary>
    /// Has no ProtoMember properties, so an instance serializes to a zero-byte payload. Decoding
    /// any payload yields an instance with nothing to read, because protobuf-net skips fields that
    /// the contract does not declare.
    /// </summary>
    [ProtoContract(Name="C2LS_Login_Game_Notify_Req")]
    [Serializable]
    public class C2LS_Login_Game_Notify_Req
    {
    }

    /// <summary>
    /// Carries two required byte arrays, a (1) and m1 (2), and the optional members sdkVersion (3),
    /// serverId (4) and gameId (5). The arrays use the length-delimited wire type: a 32-byte array
    /// in field 1 encodes as 0x0A, 0x20, then the 32 bytes.
    /// </summary>
    [ProtoContract(Name="C2LS_Login_Proof_Req")]
    [Serializable]
    public class C2LS_Login_Proof_Req
    {
        /// <summary>
        /// The setter stores the caller's array reference without copying it. Changes made to that
        /// array after assignment show up in whatever is serialized later.
        /// </summary>
        private byte[] _a;

        private byte[] _m1;

        private int _serverId;

        private int _gameId;

        private string _sdkVersion = string.Empty;

        [DefaultValue("")]
        [ProtoMember(3, IsRequired=false, Name="sdkVersion", DataFormat=DataFormat.Default)]
        public string sdkVersion
        {
            get
            {
                return this._sdkVersion;
            }
            set
            {
                this._sdkVersion = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="a", DataFormat=DataFormat.Default)]
        public byte[] a
        {
            get
            {
                return this._a;
            }
            set
            {
                this._a = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="m1", DataFormat=DataFormat.Default)]
        public byte[] m1
        {
            get
            {
                return this._m1;
            }
            set
            {
                this._m1 = value;
            }
        }

        /// <summary>
        /// serverId is optional here, so a value of 0 is not sent and cannot be told apart from an
        /// absent field.
        /// </summary>
        [DefaultValue(0)]
        [ProtoMember(4, IsRequired=false, Name="serverId", DataFormat=DataFormat.TwosComplement)]
        public int serverId
        {
            get
            {
                return this._serverId;
            }
            set
            {
                this._serverId = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(5, IsRequired=false, Name="gameId", DataFormat=DataFormat.TwosComplement)]
        public int gameId
        {
            get
            {
                return this._gameId;
            }
            set
            {
                this._gameId = value;
            }
        }
    }

    /// <summary>
    /// channelId (1), sessionId (2) and deviceUniqueID (3) are required. The strings sdkVersion
    /// (4), system (5), pmtChannelId (6) and verifyId (9) are optional, as are the ints bindFlag
    /// (7), serverId (8) and gameId (10). Every number is in the range 1 to 15, so each field key
    /// fits in one byte; gameId's key is 10 shifted left by 3 with wire type 0, which gives 80
    /// (0x50).
    /// </summary>
    [ProtoContract(Name="C2LS_Verify_Session_Req")]
    [Serializable]
    public class C2LS_Verify_Session_Req
    {
        private string _channelId;

        private string _sessionId;

        private string _deviceUniqueID;

        private string _sdkVersion = string.Empty;

        private string _system = string.Empty;

        private string _pmtChannelId = string.Empty;

        /// <summary>
        /// bindFlag is an int, not a bool, so it can carry any int value. With DefaultValue(0) it
        /// is written only when non-zero.
        /// </summary>
        private int _bindFlag;

        private int _serverId;

        /// <summary>
        /// Starts as "" to match its DefaultValue. Field 9 is therefore absent unless a non-empty
        /// value is assigned.
        /// </summary>
        private string _verifyId = string.Empty;

        private int _gameId;

        [DefaultValue(0)]
        [ProtoMember(7, IsRequired=false, Name="bindFlag", DataFormat=DataFormat.TwosComplement)]
        public int bindFlag
        {
            get
            {
                return this._bindFlag;
            }
            set
            {
                this._bindFlag = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(6, IsRequired=false, Name="pmtChannelId", DataFormat=DataFormat.Default)]
        public string pmtChannelId
        {
            get
            {
                return this._pmtChannelId;
            }
            set
            {
                this._pmtChannelId = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(4, IsRequired=false, Name="sdkVersion", DataFormat=DataFormat.Default)]
        public string sdkVersion
        {
            get
            {
                return this._sdkVersion;
            }
            set
            {
                this._sdkVersion = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(5, IsRequired=false, Name="system", DataFormat=DataFormat.Default)]
        public string system
        {
            get
            {
                return this._system;
            }
            set
            {
                this._system = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="channelId", DataFormat=DataFormat.Default)]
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

        [ProtoMember(2, IsRequired=true, Name="sessionId", DataFormat=DataFormat.Default)]
        public string sessionId
        {
            get
            {
                return this._sessionId;
            }
            set
            {
                this._sessionId = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="deviceUniqueID", DataFormat=DataFormat.Default)]
        public string deviceUniqueID
        {
            get
            {
                return this._deviceUniqueID;
            }
            set
            {
                this._deviceUniqueID = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(8, IsRequired=false, Name="serverId", DataFormat=DataFormat.TwosComplement)]
        public int serverId
        {
            get
            {
                return this._serverId;
            }
            set
            {
                this._serverId = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(9, IsRequired=false, Name="verifyId", DataFormat=DataFormat.Default)]
        public string verifyId
        {
            get
            {
                return this._verifyId;
            }
            set
            {
                this._verifyId = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(10, IsRequired=false, Name="gameId", DataFormat=DataFormat.TwosComplement)]
        public int gameId
        {
            get
            {
                return this._gameId;
            }
            set
            {
                this._gameId = value;
            }
        }
    }

    /// <summary>
    /// The only member is the required errorCode in field 1. Because it is written even when 0, an
    /// all-zero response is the two bytes 0x08 0x00.
    /// </summary>
    [ProtoContract(Name="GS2C_Check_Player_Name_Res")]
    [Serializable]
    public class GS2C_Check_Player_Name_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Has a required errorCode (1) and an optional nested playerRole (2) sent as a length-prefixed
    /// embedded message. When no field 2 arrives, playerRole stays null after decoding, so readers
    /// must check it before use.
    /// </summary>
    [ProtoContract(Name="GS2C_Create_Player_Res")]
    [Serializable]
    public class GS2C_Create_Player_Res
    {
        private int _errorCode;

        /// <summary>
        /// Has no initializer, so a fresh instance holds null here until a role is assigned.
        /// </summary>
        private Player_Role _playerRole;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }

        [DefaultValue(null)]
        [ProtoMember(2, IsRequired=false, Name="playerRole", DataFormat=DataFormat.Default)]
        public Player_Role playerRole
        {
            get
            {
                return this._playerRole;
            }
            set
            {
                this._playerRole = value;
            }
        }
    }

    /// <summary>
    /// errorCode is field 1 even though it is declared last. isFirst (2) is an optional bool
    /// written only when true, as 0x10 0x01. playerRole (3) is an optional nested message that
    /// stays null when absent.
    /// </summary>
    [ProtoContract(Name="GS2C_Enter_Game_Res")]
    [Serializable]
    public class GS2C_Enter_Game_Res
    {
        private int _errorCode;

        private bool _isFirst;

        private Player_Role _playerRole;

        [DefaultValue(false)]
        [ProtoMember(2, IsRequired=false, Name="isFirst", DataFormat=DataFormat.Default)]
        public bool isFirst
        {
            get
            {
                return this._isFirst;
            }
            set
            {
                this._isFirst = value;
            }
        }

        [DefaultValue(null)]
        [ProtoMember(3, IsRequired=false, Name="playerRole", DataFormat=DataFormat.Default)]
        public Player_Role playerRole
        {
            get
            {
                return this._playerRole;
            }
            set
            {
                this._playerRole = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Has the same shape as GS2C_Check_Player_Name_Res: a single required errorCode in field 1.
    /// </summary>
    [ProtoContract(Name="GS2C_GM_Ban_Player_Res")]
    [Serializable]
    public class GS2C_GM_Ban_Player_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Has a required errorcode (1, spelled with a lower-case c in both the property and the wire
    /// name), an optional totalBuyTimes (2) and the repeated payGoods (3). The code does not keep
    /// totalBuyTimes in step with the entries in payGoods.
    /// </summary>
    [ProtoContract(Name="GS2C_Get_Player_Pay_Info_Res")]
    [Serializable]
    public class GS2C_Get_Player_Pay_Info_Res
    {
        private int _errorcode;

        private int _totalBuyTimes;

        /// <summary>
        /// Because the list is readonly and created up front, payGoods is never null. With no
        /// setter, protobuf-net adds decoded PayGood entries to this same list, so merging a second
        /// payload into the same instance appends to the entries already there.
        /// </summary>
        private readonly List<GS2C_Get_Player_Pay_Info_Res.PayGood> _payGoods = new List<GS2C_Get_Player_Pay_Info_Res.PayGood>();

        [ProtoMember(1, IsRequired=true, Name="errorcode", DataFormat=DataFormat.TwosComplement)]
        public int errorcode
        {
            get
            {
                return this._errorcode;
            }
            set
            {
                this._errorcode = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(2, IsRequired=false, Name="totalBuyTimes", DataFormat=DataFormat.TwosComplement)]
        public int totalBuyTimes
        {
            get
            {
                return this._totalBuyTimes;
            }
            set
            {
                this._totalBuyTimes = value;
            }
        }

        /// <summary>
        /// A repeated field with no IsRequired. An empty list writes nothing, and each element is
        /// written as its own field 3 record, so two goods produce two length-prefixed records.
        /// </summary>
        [ProtoMember(3, Name="payGoods", DataFormat=DataFormat.Default)]
        public List<GS2C_Get_Player_Pay_Info_Res.PayGood> payGoods
        {
            get
            {
                return this._payGoods;
            }
        }

        /// <summary>
        /// Both members are optional. A PayGood whose goodRegId is "" and whose buyTimes is 0 has
        /// an empty body, but it still appears as one entry in the parent list, encoded as key 0x1A
        /// and length 0x00.
        /// </summary>
        [ProtoContract(Name="PayGood")]
        [Serializable]
        public class PayGood
        {
            private string _goodRegId = string.Empty;

            private int _buyTimes;

            [DefaultValue("")]
            [ProtoMember(1, IsRequired=false, Name="goodRegId", DataFormat=DataFormat.Default)]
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

            [DefaultValue(0)]
            [ProtoMember(2, IsRequired=false, Name="buyTimes", DataFormat=DataFormat.TwosComplement)]
            public int buyTimes
            {
                get
                {
                    return this._buyTimes;
                }
                set
                {
                    this._buyTimes = value;
                }
            }
        }
    }

    /// <summary>
    /// errorCode (1) is required and numbers (2) is optional. A count of 0 is not written, so on
    /// the receiving side a count of 0 and a missing count read the same.
    /// </summary>
    [ProtoContract(Name="GS2C_Gm_Get_Online_Number_Res")]
    [Serializable]
    public class GS2C_Gm_Get_Online_Number_Res
    {
        private int _errorCode;

        private int _numbers;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(2, IsRequired=false, Name="numbers", DataFormat=DataFormat.TwosComplement)]
        public int numbers
        {
            get
            {
                return this._numbers;
            }
            set
            {
                this._numbers = value;
            }
        }
    }

    /// <summary>
    /// The only member is the required errorCode, which is written even when 0.
    /// </summary>
    [ProtoContract(Name="GS2C_Gm_Kick_Out_Res")]
    [Serializable]
    public class GS2C_Gm_Kick_Out_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// curSerTime is field 2 but declared before errorCode (field 1). Its default of 0L matches the
    /// long type, so a time of 0 is left off the wire and decodes back to 0.
    /// </summary>
    [ProtoContract(Name="GS2C_Heartbeat_Res")]
    [Serializable]
    public class GS2C_Heartbeat_Res
    {
        private int _errorCode;

        private long _curSerTime;

        [DefaultValue(0L)]
        [ProtoMember(2, IsRequired=false, Name="curSerTime", DataFormat=DataFormat.TwosComplement)]
        public long curSerTime
        {
            get
            {
                return this._curSerTime;
            }
            set
            {
                this._curSerTime = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// mailId (2) is required here, so it is always written, including when it is 0. In
    /// GS2C_Mail_Get_Item_Res, by contrast, mailId is optional.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Delete_Res")]
    [Serializable]
    public class GS2C_Mail_Delete_Res
    {
        private int _errorCode;

        private long _mailId;

        [ProtoMember(2, IsRequired=true, Name="mailId", DataFormat=DataFormat.TwosComplement)]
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

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// errorCode (1) is required, items (2) is a repeated list of RewardItem and mailId (3) is
    /// optional. A response with no items writes no field 2, and items then decodes as an empty
    /// list, never null.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Get_Item_Res")]
    [Serializable]
    public class GS2C_Mail_Get_Item_Res
    {
        private int _errorCode;

        private long _mailId;

        /// <summary>
        /// The list is readonly and has no setter, so decoded RewardItem entries are appended to
        /// this instance's list.
        /// </summary>
        private readonly List<RewardItem> _items = new List<RewardItem>();

        [ProtoMember(2, Name="items", DataFormat=DataFormat.Default)]
        public List<RewardItem> items
        {
            get
            {
                return this._items;
            }
        }

        /// <summary>
        /// (long)0 is the same value as 0L. A mailId of 0 is left off the wire, so the receiver
        /// cannot tell 0 from an absent field.
        /// </summary>
        [DefaultValue((long)0)]
        [ProtoMember(3, IsRequired=false, Name="mailId", DataFormat=DataFormat.TwosComplement)]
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

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Both fields are required, so newMailNum is written even when it is 0. This differs from the
    /// optional counts in GS2C_Gm_Get_Online_Number_Res and GS2C_Mail_List_Res.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Get_New_Num_Res")]
    [Serializable]
    public class GS2C_Mail_Get_New_Num_Res
    {
        private int _errorCode;

        private int _newMailNum;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="newMailNum", DataFormat=DataFormat.TwosComplement)]
        public int newMailNum
        {
            get
            {
                return this._newMailNum;
            }
            set
            {
                this._newMailNum = value;
            }
        }
    }

    /// <summary>
    /// This record is embedded in GS2C_Mail_List_Res and GS2C_Mail_Recv_Res. mailId (1), mailType
    /// (2) and isRead (7) are required. title (3), context (4), isHaveItem (5), sendtime (6) and
    /// admiralAvatar (8) are optional, and items (9) is repeated. Because isRead is required, false
    /// is still written as 0x38 0x00.
    /// </summary>
    [ProtoContract(Name="Mail_Proto")]
    [Serializable]
    public class Mail_Proto
    {
        private long _mailId;

        private int _mailType;

        private string _title = string.Empty;

        private string _context = string.Empty;

        /// <summary>
        /// Stored independently of the items list. The code does not set this flag from items.Count
        /// or check one against the other.
        /// </summary>
        private bool _isHaveItem;

        /// <summary>
        /// A long varint that is omitted when 0. The code gives the value no unit.
        /// </summary>
        private long _sendtime;

        private bool _isRead;

        private string _admiralAvatar = string.Empty;

        /// <summary>
        /// The list is readonly and never null. Decoded RewardItem entries are added to it through
        /// the getter.
        /// </summary>
        private readonly List<RewardItem> _items = new List<RewardItem>();

        [DefaultValue(false)]
        [ProtoMember(5, IsRequired=false, Name="isHaveItem", DataFormat=DataFormat.Default)]
        public bool isHaveItem
        {
            get
            {
                return this._isHaveItem;
            }
            set
            {
                this._isHaveItem = value;
            }
        }

        [DefaultValue(0L)]
        [ProtoMember(6, IsRequired=false, Name="sendtime", DataFormat=DataFormat.TwosComplement)]
        public long sendtime
        {
            get
            {
                return this._sendtime;
            }
            set
            {
                this._sendtime = value;
            }
        }

        [ProtoMember(7, IsRequired=true, Name="isRead", DataFormat=DataFormat.Default)]
        public bool isRead
        {
            get
            {
                return this._isRead;
            }
            set
            {
                this._isRead = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(8, IsRequired=false, Name="admiralAvatar", DataFormat=DataFormat.Default)]
        public string admiralAvatar
        {
            get
            {
                return this._admiralAvatar;
            }
            set
            {
                this._admiralAvatar = value;
            }
        }

        [ProtoMember(9, Name="items", DataFormat=DataFormat.Default)]
        public List<RewardItem> items
        {
            get
            {
                return this._items;
            }
        }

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

        [ProtoMember(2, IsRequired=true, Name="mailType", DataFormat=DataFormat.TwosComplement)]
        public int mailType
        {
            get
            {
                return this._mailType;
            }
            set
            {
                this._mailType = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(3, IsRequired=false, Name="title", DataFormat=DataFormat.Default)]
        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(4, IsRequired=false, Name="context", DataFormat=DataFormat.Default)]
        public string context
        {
            get
            {
                return this._context;
            }
            set
            {
                this._context = value;
            }
        }
    }

    /// <summary>
    /// Both ints are optional and omitted at 0. An entry with itemId 0 and itemNum 0 has an empty
    /// body but still counts as one element in the list that contains it.
    /// </summary>
    [ProtoContract(Name="RewardItem")]
    [Serializable]
    public class RewardItem
    {
        private int _itemId;

        private int _itemNum;

        [DefaultValue(0)]
        [ProtoMember(1, IsRequired=false, Name="itemId", DataFormat=DataFormat.TwosComplement)]
        public int itemId
        {
            get
            {
                return this._itemId;
            }
            set
            {
                this._itemId = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(2, IsRequired=false, Name="itemNum", DataFormat=DataFormat.TwosComplement)]
        public int itemNum
        {
            get
            {
                return this._itemNum;
            }
            set
            {
                this._itemNum = value;
            }
        }
    }

    /// <summary>
    /// mail is field 1 and errorCode is field 2, the reverse of most responses here, where
    /// errorCode is field 1. totalMailNum (3) is optional and held separately from mail.Count, and
    /// this class does not keep the two equal.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_List_Res")]
    [Serializable]
    public class GS2C_Mail_List_Res
    {
        private int _errorCode;

        private int _totalMailNum;

        /// <summary>
        /// Created once and readonly, so decoding appends Mail_Proto entries here. An empty
        /// response leaves the list empty rather than null.
        /// </summary>
        private readonly List<Mail_Proto> _mail = new List<Mail_Proto>();

        [ProtoMember(1, Name="mail", DataFormat=DataFormat.Default)]
        public List<Mail_Proto> mail
        {
            get
            {
                return this._mail;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }

        [DefaultValue(0)]
        [ProtoMember(3, IsRequired=false, Name="totalMailNum", DataFormat=DataFormat.TwosComplement)]
        public int totalMailNum
        {
            get
            {
                return this._totalMailNum;
            }
            set
            {
                this._totalMailNum = value;
            }
        }
    }

    /// <summary>
    /// The only member is the required errorCode in field 1.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Read_Res")]
    [Serializable]
    public class GS2C_Mail_Read_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Both fields are required: the nested mail (1) and errorCode (2). _mail has no initializer,
    /// so a fresh instance holds null until a Mail_Proto is assigned.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Recv_Res")]
    [Serializable]
    public class GS2C_Mail_Recv_Res
    {
        private Mail_Proto _mail;

        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="mail", DataFormat=DataFormat.Default)]
        public Mail_Proto mail
        {
            get
            {
                return this._mail;
            }
            set
            {
                this._mail = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// The only member is a required errorCode, written even when 0.
    /// </summary>
    [ProtoContract(Name="GS2C_Mail_Send_Res")]
    [Serializable]
    public class GS2C_Mail_Send_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// Has the same single required errorCode in field 1 as GS2C_Gm_Kick_Out_Res, but is a separate
    /// contract type.
    /// </summary>
    [ProtoContract(Name="GS2C_Manager_Kick_Out_Res")]
    [Serializable]
    public class GS2C_Manager_Kick_Out_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// The only member is the required errorCode in field 1.
    /// </summary>
    [ProtoContract(Name="GS2C_Md_Log_Res")]
    [Serializable]
    public class GS2C_Md_Log_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }

    /// <summary>
    /// The only member is the required errorCode in field 1. A value of 0 encodes as 0x08 0x00.
    /// </summary>
    [ProtoContract(Name="GS2C_Multiple_Login_Res")]
    [Serializable]
    public class GS2C_Multiple_Login_Res
    {
        private int _errorCode;

        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }
}
