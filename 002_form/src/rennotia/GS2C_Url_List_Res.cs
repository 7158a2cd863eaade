/*
 * Defines two messages. Url_Proto has a required long id under tag 1 and optional link and
 * image-url strings under tags 2 and 3. GS2C_Url_List_Res carries a repeated list of Url_Proto
 * under tag 1 and a required error code under tag 2.
 */
namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Url_Proto")]
    public class Url_Proto
    {
        /// <summary>
        /// id is required, so it is written even when 0; as a long varint, a negative id takes ten
        /// bytes.
        /// </summary>
        private long _id;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _link = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"link", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string link
        {
            get { return _link; }
            set { _link = value; }
        }
        private string _imgurl = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"imgurl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string imgurl
        {
            get { return _imgurl; }
            set { _imgurl = value; }
        }
    }

}

namespace rennotia
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GS2C_Url_List_Res")]
    public class GS2C_Url_List_Res
    {
        /// <summary>
        /// Here the list takes tag 1 and errorCode takes tag 2, the reverse of the other replies.
        /// Encoding must follow these tags, not those of the other types.
        /// </summary>
        private readonly global::System.Collections.Generic.List<rennotia.Url_Proto> _url = new global::System.Collections.Generic.List<rennotia.Url_Proto>();
        [global::ProtoBuf.ProtoMember(1, Name=@"url", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<rennotia.Url_Proto> url
        {
            get { return _url; }
        }

        private int _errorCode;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"errorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int errorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
    }
}
