namespace rennotia
{
    /// <summary>
    /// Empty body: the server tells that a third-party top-up changed the role's wealth.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Send_Player_Wealth")]
    public class Send_Player_Wealth
    {

    }
}
