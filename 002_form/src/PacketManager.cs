/*
 * Acts as the central network message hub. It turns received streams into packets, dispatches them
 * to handler methods found by reflection, and holds back replies whose opcodes are marked as
 * sequenced until a request with the same opcode reaches the head of the request queue. The
 * constructor scans NetReceiver for handler attributes and NetSender for sequence attributes.
 * ReceivePacket either handles a packet at once or parks it; Update then pairs the oldest queued
 * request with a parked reply of the same opcode and handles it. A separate table maps the return
 * types of static Read methods to the serializer types that declare them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Reflection;

//------------------------------------------------

/// <summary>
/// packet manager 网络消息中心
/// </summary>
public class PacketManager : Singleton<PacketManager>
{
    /// <summary>
    /// Maps an opcode to the HandlerType from its handler attribute, which is null with the
    /// one-argument constructor; filled alongside handler registration.
    /// </summary>
    protected  Dictionary<PacketOpcode, System.Type> _mPacketReflections;
    /// <summary>
    /// Maps the return type of a static Read method to the type that declares it; filled by
    /// ReflectSerializerType.
    /// </summary>
    protected Dictionary<System.Type, System.Type> _mSerializerReflections;
    /// <summary>
    /// Holds requests with sequenced opcodes, oldest first, each waiting for its reply.
    /// </summary>
    protected Queue<Packet> _mRequestQueues;
    /// <summary>
    /// Holds sequenced replies parked until Update matches them to the head request.
    /// </summary>
    protected List<Packet> _mReceivePackets;
    /// <summary>
    /// Holds opcodes from sequence attributes; only true values are ever added.
    /// </summary>
    protected Dictionary<PacketOpcode, bool> _mSequencePackets;

    //ErrorHandler
    static readonly PacketOpcode[] ShowErrorOpcode = new PacketOpcode[0];

    // Opcodes that hide the network wait view when received
    public static readonly int[] ShowHideRadarOpcode = { 4102, 4098 };

    public PacketManager()
    {
        _mRequestQueues = new Queue<Packet>();  
        _mReceivePackets = new List<Packet>();
        _mSequencePackets = new Dictionary<PacketOpcode, bool>();
        _mPacketHandlers = new Dictionary<PacketOpcode, PacketHandler>();
        _mPacketReflections = new Dictionary<PacketOpcode, System.Type>();
        _mSerializerReflections = new Dictionary<Type, Type>();

        // The collections above must be created first because these scans write into them; a
        // registration error throws out of the constructor with the type and method name.
        RegisterPacketHandler(Singleton<NetReceiver>.Instance);
        RegisterPacketSequence(NetSender.Instance);

    }

    //---------------------------------

    protected Dictionary<PacketOpcode, PacketHandler> _mPacketHandlers;

    /// <summary>
    /// Exposes the live table, so edits made by callers change dispatch directly.
    /// </summary>
    public Dictionary<PacketOpcode, PacketHandler> Handlers
    {
        get { return _mPacketHandlers; }
    }

    public PacketHandler this[PacketOpcode id]
    {
        // Throws KeyNotFoundException for an unregistered opcode; the setter replaces any entry,
        // bypassing Register's keep-the-first rule.
        get { return _mPacketHandlers[id]; }
        set { _mPacketHandlers[id] = value; }
    }


    ~PacketManager()
    {
        _mRequestQueues.Clear();
        _mReceivePackets.Clear();
        _mSequencePackets.Clear();
        _mPacketHandlers.Clear();

        _mPacketReflections.Clear();
        _mSerializerReflections.Clear();
    }

    private void DeploySequencePackets()
    {

    }

    /// <summary>
    /// create packet through opcode and recv stream
    /// </summary>
    /// <param name="opcode">stream header</param>
    /// <param name="stm">recv stream</param>
    /// <returns>return the new packet</returns>
    public Packet HandlePacketStream(PacketOpcode opcode, System.IO.Stream stm)
    {
        object data = null;

        // Returns null when no data is produced for the opcode, and then no packet is built.
        data = NetReceiver.GetReceiverData(stm, opcode);

        if (data != null)
        {

            // Only opcodes 4102 and 4098 hide the network wait view, and only when data was read.
            if (System.Array.IndexOf(ShowHideRadarOpcode, (int)opcode)!=-1)
            {
                Singleton<Globals>.Instance.MGSNetManager.HideNetWait((int)opcode);
            }

            Packet packet = new Packet(opcode, data);
            return packet;
        }

        return null;
    }

    /// <summary>
    /// passing packet data to the game module
    /// </summary>
    /// <param name="Packet"> received packet </param>
    public void HandlePacket(Packet packet)
    {
        if (packet == null)
        {
            return;
        }

        if (packet.m_packetType != PacketOpcode.C2GS_HEARTBEAT_REQ)
        {
            Debug.Log("Handle Packet: " + packet.m_packetType);
        }
        // Server data is stored before the handler runs, and also when no handler exists.
        GameDataManager.SetServerData(packet.m_object);
        PacketOpcode opcode = (PacketOpcode)packet.m_packetType;

        PacketHandler packetHandle = null;
        // An opcode registered with a null handler is found here but skipped silently; only a
        // missing key is logged.
        if (null != _mPacketHandlers && _mPacketHandlers.TryGetValue(opcode, out packetHandle))
        {
            if (null != packetHandle)
            {
                packetHandle.Handler(packet);

            }
        }
        else
        {
            Debug.Log("Do you forget add [PacketHandlerAttribute(id)], and the id is " + opcode);
        }
    }


    /// <summary>
    /// request the packet  premises post
    /// </summary>
    /// <param name="packet"></param>
    public void RequestPacket(Packet packet)
    {
        bool sequence = false;
        // Only opcodes registered as sequenced are queued, and a packet already in the queue by
        // Contains is not added twice; all other requests are ignored here.
        if (_mSequencePackets.TryGetValue(packet.m_packetType, out sequence) && sequence && !_mRequestQueues.Contains(packet))
        {

            _mRequestQueues.Enqueue(packet);
        }
    }


    /// <summary>
    /// receiver packet
    /// </summary>
    /// <param name="packet"></param>
    public void ReceivePacket(Packet packet)
    {
        bool sequence = false;
        // Sequenced replies are parked for Update; unknown or non-sequenced opcodes are handled at
        // once.
        if (_mSequencePackets.TryGetValue(packet.m_packetType, out sequence))
        {
            if (sequence)
            {
                _mReceivePackets.Add(packet);
            }
            else
            {
                HandlePacket(packet);
            }

        }
        else
        {
            HandlePacket(packet);
        }
    }



    /// <summary>
    /// Sent cache queue packets are going
    /// </summary>
    public void SendCacheRequestQueue()
    {
        Packet[] requestPackets = new Packet[_mRequestQueues.Count];
        // CopyTo keeps oldest-first order; the queue is emptied before sending, so these requests
        // no longer gate parked replies in Update.
        _mRequestQueues.CopyTo(requestPackets, 0);
        _mRequestQueues.Clear();
        foreach (var packet in requestPackets)
        {
            Singleton<Globals>.Instance.MGSNetManager.Send(packet,null);
        }
    }


    public void Update()
    {
        // return if no request 
        if (_mRequestQueues.Count == 0)
        {
            return;
        }

        // Only the head request is matched, against the first parked reply with the same opcode,
        // and at most one packet is handled per call. Example: queue [A, B] and parked [B, A]
        // handles A now and B on the next call.
        Packet packet_reqeustQueue = null;
        Packet request_first = _mRequestQueues.Peek();
        foreach (var receive_item in _mReceivePackets)
        {
            if (receive_item.m_packetType == request_first.m_packetType)
            {
                _mRequestQueues.Dequeue();
                packet_reqeustQueue = receive_item;
                // Removing from the list during enumeration works only because break follows at
                // once; continuing the loop would throw InvalidOperationException.
                _mReceivePackets.Remove(receive_item);
                break;
            }
        }

        // process serial packet 
        if (packet_reqeustQueue != null)
        {
            HandlePacket(packet_reqeustQueue);
        }
        else
        {
            // With no match the head request stays in place, blocking later requests, and the next
            // call tries again.
            Debug.Log("Handle the first packet which in the temporary cache list? " + request_first.m_packetType);
        }

    }

    
    protected void AddReflectionsOfAsm(System.Reflection.Assembly asm)
    {
        
    }

    protected void ReflectSerializerType(Type type)
    {
        // Only public static methods whose name contains Read count; the first type registered for
        // a given return type wins.
        MethodInfo[] infos = type.GetMethods(BindingFlags.Static | BindingFlags.Public);

        foreach (var item in infos)
        {
            if (item.Name.Contains("Read"))
            {
                var rtType = item.ReturnType;
                if (!this._mSerializerReflections.ContainsKey(rtType))
                {
                    this._mSerializerReflections.Add(rtType, type);
                }
            }
        }
    }

    public Type GetSerializerType(System.Type type)
    {
        System.Type serializer;
        if (this._mSerializerReflections.TryGetValue(type, out serializer))
        {
            return serializer;
        }

        // Null means no serializer was registered for that exact type.
        return null;
    }

    public Type GetSerializerType(object obj)
    {
       // Uses the runtime type; a null obj throws NullReferenceException.
       return GetSerializerType(obj.GetType());
    }

    protected void RegisterPacketSequence(object obj)
    {
        MethodInfo[] infos = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);

        foreach (var method in infos)
        {
            // Inherited attributes are ignored because false is passed.
            PacketSequenceAttribute[] attributes = method.GetCustomAttributes(typeof(PacketSequenceAttribute), false) as PacketSequenceAttribute[];

            if (attributes.Length == 0)
            {
                continue;
            }

            try
            {
                foreach (var attr in attributes)
                {
                    if (attr.IsSequence)
                    {
                        // Add throws on an opcode that is already registered as sequenced; the
                        // catch rethrows it with the type and method name.
                        this._mSequencePackets.Add(attr.PacketOpcodeID, attr.IsSequence);
                    }
                }

            }
            catch (Exception ex)
            {
                string msg = obj.GetType().FullName + "." + method.Name;

                throw new Exception("Unable to register sequence packet " + msg + ".\n" + ex.Message);
            }


        }


    }

    /// <summary>
    /// register packet handle
    /// </summary>
    /// <param name="obj"></param>
    protected void RegisterPacketHandler(object obj)
    {
       MethodInfo[] infos = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);

       foreach (var method in infos)
       {
           PacketHandlerAttribute[] attributes = method.GetCustomAttributes(typeof(PacketHandlerAttribute), false) as PacketHandlerAttribute[];

           if (attributes.Length == 0)
           {
               continue;
           }

           try
           {

               // CreateDelegate throws if the method signature does not match
               // HandlePacketDelegate, and the catch reports that with the method name.
               HandlePacketDelegate handler = (HandlePacketDelegate)System.Delegate.CreateDelegate(typeof(HandlePacketDelegate), obj, method);

               foreach (var attr in attributes)
               {
                   this.Register(attr.PacketOpcodeID, handler);
                   // Register has already kept the handler by the time this Add throws on a
                   // duplicate opcode, so a duplicate stops registration partway.
                   this._mPacketReflections.Add(attr.PacketOpcodeID, attr.HandlerType);
               }
           }
           catch (Exception ex)
           {
               string msg = obj.GetType().FullName + "." + method.Name;

               throw new Exception("Unable to register PacketHandler " + msg + ".\n" + ex.Message);
           }

       }
       
       
    }

    private void Register(PacketOpcode id, HandlePacketDelegate fun)
    {
        // The first non-null handler for an opcode wins; later ones are ignored.
        if (_mPacketHandlers.ContainsKey(id) && _mPacketHandlers[id] != null)
        {
            return;
        }

        if (fun != null)
        {
            _mPacketHandlers[id] = new PacketHandler(fun);
        }
        else
        {
            // A null entry marks the opcode as known, so HandlePacket skips it without logging.
            _mPacketHandlers[id] = null;
        }
    }

}
