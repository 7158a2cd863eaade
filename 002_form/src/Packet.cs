using UnityEngine;

/// <summary>
/// attribute used to handle the network packet
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public class PacketHandlerAttribute : System.Attribute
{
    /// <summary>
    /// PacketHandlerAttribute
    /// </summary>
    /// <param name="identifier"></param>
    public PacketHandlerAttribute(PacketOpcode identifier)
    {
        // Both constructors mark the packet as a game packet and as required. AllowMultiple lets
        // one method handle several opcodes.
        PacketOpcodeID = identifier;
        IsGamePacket = true;
        IsRequirePacket = true;
        HandlerType = null;
    }

    /// <summary>
    /// PacketHandlerAttribute
    /// </summary>
    /// <param name="identifier"></param>
    /// <param name="type"></param>
    public PacketHandlerAttribute(PacketOpcode identifier, System.Type type)
    {
        PacketOpcodeID = identifier;
        IsGamePacket = true;
        IsRequirePacket = true;
        // HandlerType is recorded per opcode in PacketManager's reflection table.
        HandlerType = type;
    }

    /// <summary>
    /// 包序列号
    /// </summary>
    public PacketOpcode PacketOpcodeID
    {
        get;
        set;
    }

    /// <summary>
    /// 处理器类型
    /// </summary>
    public System.Type HandlerType
    {
        get;
        set;
    }

    /// <summary>
    /// 包是否是游戏逻辑数据包
    /// </summary>
    public bool IsGamePacket
    {
        get;
        set;
    }

    // 包是否是必要包
    public bool IsRequirePacket
    {
        get;
        set;
    }
}

/// <summary>
/// packet hanler
/// </summary>
public class PacketHandler
{
    /// <summary>
    /// packet handler
    /// </summary>
    /// <param name="handler"></param>
    public PacketHandler(HandlePacketDelegate handler)
    {
        Handler = handler;
    }

    /// <summary>
    /// packet handler
    /// </summary>
    public HandlePacketDelegate Handler
    {
        get;
        set;
    }
}
