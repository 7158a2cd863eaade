/*
 * Marks a method with one opcode plus game-packet and sequence flags, and can be repeated on one
 * method. PacketManager reads these from NetSender and treats only opcodes with the sequence flag
 * set as sequenced.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public class PacketSequenceAttribute : System.Attribute
{

    public PacketSequenceAttribute(PacketOpcode identifier, bool gamePacket, bool sequencePacket)
    {
        PacketOpcodeID = identifier;
        IsGamePacket = gamePacket;
        IsSequence = sequencePacket;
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
    /// 包是否是游戏逻辑数据包
    /// </summary>
    public bool IsGamePacket
    {
        get;
        set;
    }

    /// <summary>
    /// 包有先后顺序的数据包
    /// </summary>
    public bool IsSequence
    {
        get;
        set;
    }
}
