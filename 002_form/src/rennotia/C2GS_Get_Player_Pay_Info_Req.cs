namespace rennotia
{
    /// <summary>
    /// Empty body: asks for the buy counts of the logged-in role.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"C2GS_Get_Player_Pay_Info_Req")]
    public class C2GS_Get_Player_Pay_Info_Req
    {

    }
}
