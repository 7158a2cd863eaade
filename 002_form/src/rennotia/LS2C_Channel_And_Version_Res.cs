/*
 * Reply to a channel and version check: a required error code under tag 1, an optional
 * isEnforceUpgrade flag under tag 2 and an optional versionDownload string under tag 3.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"LS2C_Channel_And_Version_Res")]
    public class LS2C_Channel_And_Version_Res
    {
        private int _errorCode;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// isEnforceUpgrade defaults to false and is not written when false, so a missing tag 2 and
        /// an explicit false read the same.
        /// </summary>
        private bool _isEnforceUpgrade = default(bool);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"isEnforceUpgrade", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool isEnforceUpgrade
        {
            get { return _isEnforceUpgrade; }
            set { _isEnforceUpgrade = value; }
        }
        /// <summary>
        /// versionDownload stays the empty string when the sender leaves tag 3 out, never null.
        /// </summary>
        private string _versionDownload = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"versionDownload", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string versionDownload
        {
            get { return _versionDownload; }
            set { _versionDownload = value; }
        }
    }
}
