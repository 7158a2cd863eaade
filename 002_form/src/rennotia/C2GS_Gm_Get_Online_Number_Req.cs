/*
 * Request contract with no fields, so its protobuf encoding is an empty body.
 */
namespace rennotia
{
    using System;
    using ProtoBuf;

    [Serializable, ProtoContract(Name=@"C2GS_Gm_Get_Online_Number_Req")]
    public class C2GS_Gm_Get_Online_Number_Req
    {
    }
}
