/// <summary>
/// One network message: its opcode and the protobuf object it carries.
/// </summary>
public class Packet
{
    public PacketOpcode m_packetType;
    public object m_object;

    public Packet()
    {
    }

    public Packet(PacketOpcode opcode, object data)
    {
        m_packetType = opcode;
        m_object = data;
    }

    /// <summary>
    /// Reads the body of a received message; null when the opcode has no reply type.
    /// </summary>
    public static Packet Parse(PacketOpcode opcode, System.IO.Stream stm)
    {
        return PacketManager.Instance.HandlePacketStream(opcode, stm);
    }
}
