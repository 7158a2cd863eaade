/*
 * Account-unbinding request contract with three required strings. Their tags are accountName 1,
 * deviceUniqueID 2 and cooperateID 3. Unlike the bind request it has no password, and its tag
 * numbers differ, so it must be decoded with this type.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2LS_Account_Unbind_Req")]
    public class C2LS_Account_Unbind_Req
    {
        /// <summary>
        /// Each string starts null because there are no initializers. All three are marked required
        /// and should be assigned before the message is sent.
        /// </summary>
        private string _accountName;
        private string _cooperateID;
        private string _deviceUniqueID;

        /// <summary>
        /// The account name keeps tag 1, the same number it has in the bind request.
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
        /// cooperateID is tag 3 here because there is no password field, while the bind request
        /// uses tag 4.
        /// </summary>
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

        /// <summary>
        /// deviceUniqueID is tag 2 here, one lower than in the bind request, and is written before
        /// cooperateID.
        /// </summary>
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
    }
}
