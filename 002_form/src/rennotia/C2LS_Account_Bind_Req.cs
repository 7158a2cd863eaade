/*
 * Account-binding request contract with four required strings. Their tags are accountName 1,
 * password 2, deviceUniqueID 3 and cooperateID 4. Declaration order is alphabetical, but the wire
 * follows these tag numbers.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2LS_Account_Bind_Req")]
    public class C2LS_Account_Bind_Req
    {
        /// <summary>
        /// None of these fields has an initializer, so each string stays null until assigned. All
        /// four should be set before serializing, since each is marked required.
        /// </summary>
        private string _accountName;
        private string _cooperateID;
        private string _deviceUniqueID;
        private string _password;

        /// <summary>
        /// Being required, this is written on every send, first because its tag is 1.
        /// </summary>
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

        /// <summary>
        /// cooperateID is tag 4 here but tag 3 in the unbind request, so the two contracts are not
        /// wire-compatible.
        /// </summary>
        [ProtoMember(4, IsRequired=true, Name="cooperateID", DataFormat=DataFormat.Default)]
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

        /// <summary>
        /// deviceUniqueID is tag 3 here but tag 2 in the unbind request.
        /// </summary>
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
        /// The password is carried as an ordinary length-delimited string field under tag 2.
        /// </summary>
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
    }
}
