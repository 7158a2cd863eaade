namespace rennotia
{
    /// <summary>
    /// Empty body: the server tells that the role's currency is sent again.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Send_Player_Role")]
    public class Send_Player_Role
    {

    }
}
