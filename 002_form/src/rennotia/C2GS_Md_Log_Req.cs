/*
 * Log request contract made of a required type string (tag 1) and an optional body string (tag 2).
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Md_Log_Req")]
    public class C2GS_Md_Log_Req
    {
        /// <summary>
        /// The body starts as an empty string to match DefaultValue(""), so it is left out of the
        /// encoding until text is assigned. The type string has no initializer and is null until
        /// set.
        /// </summary>
        private string _logBody = string.Empty;
        private string _logType;

        [DefaultValue(""), ProtoMember(2, IsRequired=false, Name="logBody", DataFormat=DataFormat.Default)]
        public string logBody
        {
            get
            {
                return this._logBody;
            }
            set
            {
                this._logBody = value;
            }
        }

        /// <summary>
        /// This field is declared second but tagged 1, so protobuf-net writes it before logBody.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="logType", DataFormat=DataFormat.Default)]
        public string logType
        {
            get
            {
                return this._logType;
            }
            set
            {
                this._logType = value;
            }
        }
    }
}
