/*
 * Request contract for sending a mail. A required recipient name is sent under tag 1, and the
 * optional title, body text and integer type go under tags 2 to 4. Declaration order is
 * alphabetical, but protobuf-net writes fields by tag number.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [Serializable, ProtoContract(Name="C2GS_Mail_Send_Req")]
    public class C2GS_Mail_Send_Req
    {
        /// <summary>
        /// The empty-string initializers match the DefaultValue("") attributes below. A fresh
        /// instance therefore leaves title and context out of the encoding until they are given
        /// text.
        /// </summary>
        private string _context = string.Empty;
        private int _mailType;
        /// <summary>
        /// This field has no initializer, so it stays null until the recipient is assigned.
        /// </summary>
        private string _recvRoleName;
        private string _title = string.Empty;

        [DefaultValue(""), ProtoMember(3, IsRequired=false, Name="context", DataFormat=DataFormat.Default)]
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

        /// <summary>
        /// A mailType of 0 equals the declared default and is not written. For example, a send with
        /// only a recipient and mailType 0 encodes tag 1 alone.
        /// </summary>
        [DefaultValue(0), ProtoMember(4, IsRequired=false, Name="mailType", DataFormat=DataFormat.TwosComplement)]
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

        /// <summary>
        /// This is the only required member. protobuf-net writes it on every send, ahead of the
        /// other fields because its tag is 1.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="recvRoleName", DataFormat=DataFormat.Default)]
        public string recvRoleName
        {
            get
            {
                return this._recvRoleName;
            }
            set
            {
                this._recvRoleName = value;
            }
        }

        [DefaultValue(""), ProtoMember(2, IsRequired=false, Name="title", DataFormat=DataFormat.Default)]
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
    }
}
