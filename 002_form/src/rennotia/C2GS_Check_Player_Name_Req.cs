/*
 * Carries one role name to the game server as protobuf field 1; IsRequired makes protobuf-net
 * always write it, so an empty name still goes out as tag 0x0A and length 0.
 */
namespace rennotia
{
    /// <summary>
    /// Asks whether a role name is free.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"C2GS_Check_Player_Name_Req")]
    public class C2GS_Check_Player_Name_Req
    {
        private string _roleName = "";
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"roleName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string roleName
        {
            get { return _roleName; }
            set { _roleName = value; }
        }
    }
}
