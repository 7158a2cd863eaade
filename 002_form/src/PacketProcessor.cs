/*
 * Routes packets to per-module processors keyed by the high bits of the opcode. Every manager
 * instance shares one static table, so a processor registers itself from its constructor and
 * unregisters in its finalizer through a fresh manager, and any manager can then dispatch. Also
 * declares an attribute carrying an opcode and a game-packet flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public class PacketProcessorMgr
{
    private static readonly Dictionary<PacketModule, PacketProcessor> sharedProcessors = new Dictionary<PacketModule, PacketProcessor>();
    protected Dictionary<PacketModule, PacketProcessor> packetProcessors = sharedProcessors;
    public PacketProcessorMgr()
    {
    }

    public void ProcessPacket(Packet packet)
    {
        PacketModule module = GetPacketModule((int)packet.m_packetType);
        // Throws KeyNotFoundException when no processor is registered for the module.
        packetProcessors[module].ProcessPacket(packet);
    }

    public void AddPacketProcessor(PacketProcessor proc)
    {
        // Add throws ArgumentException if the module already has a processor, which also makes a
        // second processor constructor for that module fail.
        packetProcessors.Add(proc.Module, proc);
    }

    public void RemovePacketProcessor(PacketProcessor proc)
    {
        packetProcessors.Remove(proc.Module);
    }

    public static PacketModule GetPacketModule(int opcode)
    {
        // The module is the opcode shifted right by eight bits; 4102 (0x1006) gives module 16.
        return (PacketModule)(opcode >> 8);
    }

}

public abstract class PacketProcessor
{
    protected PacketModule processModule;

    public PacketProcessor(PacketModule module)
    {
        processModule = module;

        PacketProcessorMgr mgr = new PacketProcessorMgr();
        mgr.AddPacketProcessor(this);
    }

    public PacketModule Module
    {
        get { return processModule; }
    }

    ~PacketProcessor()
    {
        PacketProcessorMgr mgr = new PacketProcessorMgr();
        mgr.RemovePacketProcessor(this);
    }

    public abstract void ProcessPacket(Packet packet);
}

// 登陆相关
public class LoginProcessor : PacketProcessor
{
    public LoginProcessor(PacketModule module)
        : base(module)
    {

    }

    public override void ProcessPacket(Packet packet)
    {
        PacketModule module =  PacketProcessorMgr.GetPacketModule((int)packet.m_packetType);
        if (module != processModule)
        {
            return;
        }
    }
}
 
 /// <summary>
 /// 屏蔽连续请求同一个包的情况
 /// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public class PacketRepeateAttribute : System.Attribute
{
    public PacketRepeateAttribute(PacketOpcode identifier, bool gamePacket)
    {
        PacketOpcodeID = identifier;
        IsGamePacket = gamePacket;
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
}
