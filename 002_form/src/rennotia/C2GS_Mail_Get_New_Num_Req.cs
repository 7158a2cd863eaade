/*
 * Request contract with no fields, so its protobuf encoding is an empty body.
 */
namespace rennotia
{
    using System;
    using ProtoBuf;

    [Serializable, ProtoContract(Name=@"C2GS_Mail_Get_New_Num_Req")]
    public class C2GS_Mail_Get_New_Num_Req
    {
    }
}
