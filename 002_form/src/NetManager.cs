/*
 * Keeps one TCP connection to a game server and moves length-prefixed, opcode-tagged packets over
 * it from inside Unity's frame loop. A connect runs as a coroutine that starts an asynchronous
 * socket connect and polls it for up to ten seconds; on success it builds a send iterator and a
 * receive iterator, which FixedUpdate then advances by hand once per fixed step while the state is
 * Connected. Outgoing packets go through Send or SendPacket into a pending queue that the send
 * iterator drains; incoming frames are read, their six-byte header decrypted, then parsed into
 * Packets and handed to PacketManager and any per-opcode callbacks. While a socket object exists
 * and the state is NotConnect or ConnectFailed, FixedUpdate retries every RECONNECT_INTERVAL
 * seconds. Subclasses supply the header crypto and the gate that decides whether the next message
 * may be read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System;
using Cryptography;

/// <summary>
/// 网络处理模块
/// 实现基本的网络访问，包括游戏服务器的TCP连接和发送，接收处理
/// </summary>
public abstract class NetManager : MonoBehaviour
{

    private bool once = true;
	//重连时间间隔
	public static readonly float RECONNECT_INTERVAL = 3f;
	//包最大尺寸
	public static readonly int MAX_PACKET_SIZE = 102400;

    /// <summary>
    /// Receives the state the attempt ended in, which is Connected on success and ConnectFailed
    /// otherwise.
    /// </summary>
    public delegate void NetDelegate(ConnectionState state);
    /// <summary>
    /// Parameterless callback stored per packet type in revCallBackDic and fired after a received
    /// packet of that type has gone through OnPacket.
    /// </summary>
    public delegate void RevCallBack();
    /// <summary>
    /// 连接状态
    /// </summary>
    public enum ConnectionState{
		//非连接状态（disconnect状态）
		NotConnect=0,
		//客户端请求连接，收到ack报文之前
		Connecting,
		//已经连接
		Connected,
		//连接失败
		ConnectFailed
	};

	/// <summary>
	/// Keyed by the int value of a PacketOpcode. Send overwrites any existing entry, so each type
	/// holds at most one callback, and the receive loops leave entries in place after firing, so a
	/// callback runs again for every later packet of that type.
	/// </summary>
	public Dictionary<int,RevCallBack> revCallBackDic = new Dictionary<int, RevCallBack> ();

	protected int reconnectCount = 0;
	/// <summary>
	/// Seconds accumulated by FixedUpdate while neither connected nor connecting; reset to zero
	/// whenever a reconnect starts.
	/// </summary>
	protected float reconnectInterval = 0;
	/// <summary>
	/// Starts as NotConnect, the enum's zero value, which is the only state in which BeginConnect
	/// starts a connect.
	/// </summary>
	protected ConnectionState m_state;
	//协程
	protected IEnumerator m_sendCoroutine;
    /// <summary>
    /// This and the send iterator are created by StartConnect but never passed to StartCoroutine;
    /// FixedUpdate advances them with MoveNext.
    /// </summary>
    protected IEnumerator m_recvCoroutine;
    protected int serverPort;
	protected string serverHost = string.Empty;
    //包队列
    private List<Packet> m_pendingSendQueue = new List<Packet>();
    //按顺序处理报文(是否需要验证包顺序)
    protected bool m_sequencePacket = false;
    //-------超时处理参数begin------------------------------------------
    // 连接时间监控
    private float m_connectingTime = 0f;
    //-------超时处理参数end--------------------------------------------

    protected NetDelegate m_connectDoneDelegate = null;

    protected PacketCrypt packetCrypt;
    [HideInInspector]
    public bool isEncryptProtol = false ;

    /// <summary>
    /// Null means no attempt is in place: IsValidate is then false and FixedUpdate neither pumps
    /// nor times a reconnect.
    /// </summary>
    private Socket m_socket;

    /// <summary>
    /// Applied in place to each outgoing frame before the payload is copied in, so only its effect
    /// on the first six bytes reaches the wire.
    /// </summary>
    public abstract void OnEncrypt(byte[] data);
    /// <summary>
    /// Applied in place to the six-byte header of each incoming frame before its length and opcode
    /// are decoded; the body is passed on as read.
    /// </summary>
    public abstract void OnDecrypt(byte[] data);
    /// <summary>
    /// Checked each time the socket has data; when false that round reads nothing but still counts
    /// toward the per-step limit.
    /// </summary>
    public abstract bool BeCanGetNextMessage();
    public byte[] sessionKey { get; set; }

    void OnDestroy()
    {
        Disconnect();
    }

    public virtual void FixedUpdate()
    {
        // With no socket nothing is pumped and no reconnect is timed, so after Disconnect the
        // object stays idle until BeginConnect is called.
        if (!IsValidate()) { return; }

        //重连检测
        if (m_state == ConnectionState.Connected)
        {
            try
            {
                // Each MoveNext runs an iterator to its next yield, so a WaitForSeconds it yields
                // is not timed by Unity; the iterator simply resumes on the next FixedUpdate.
                m_recvCoroutine.MoveNext( );
                m_sendCoroutine.MoveNext( );
                if (m_sequencePacket)
                {
                    PacketManager.Instance.Update();
                }
            }
            catch (Exception e)
            {
		        Globals.Instance.MGSNetManager.ShowNetWait(4096);
			    MWDebug.LogError(e.ToString());
                // Any exception from either iterator drops the state to NotConnect but keeps the
                // socket object, so the next FixedUpdate takes the reconnect branch below.
                m_state = ConnectionState.NotConnect;
				  Debug.Log("ConnectionState.NotConnect"+m_state);
                return;
            }
        }
        else if ( m_state != ConnectionState.Connecting )
        {
            // Reached in NotConnect and ConnectFailed. Example: with a fixed step of 0.02 s the
            // interval reaches 3 s after 150 steps, resets, and a reconnect starts, unless the
            // server kicked the client or a multi-login is flagged.
            reconnectInterval += Time.deltaTime;
            if (reconnectInterval >= RECONNECT_INTERVAL && !CYReceiver.IsKickOutByServer && !GameDefines.isMultiPlayerLogin)
            {
                reconnectInterval = 0;
                ReconnectServer();
            }
        }
    }

    protected virtual void OnPacket( Packet pak)
    {
         Debug.Log("Receive Packet: " + pak.m_packetType);
         // In sequence mode the packet goes to PacketManager's ordered receive path; otherwise it
         // is handled at once.
         if (m_sequencePacket)
         {
             PacketManager.Instance.ReceivePacket(pak);
         }
         else
         {
             PacketManager.Instance.HandlePacket(pak);
         }
    }

    /**
	 * 用于连接socket服务器的协程
	 */
    protected IEnumerator DoConnect( NetDelegate _dele=null)
    {
        m_connectingTime = 0f;
        // Setting Connecting before StartConnect runs keeps FixedUpdate's reconnect timer from
        // firing while the attempt is under way.
        m_state = ConnectionState.Connecting;
        
        // StartConnect runs as its own coroutine; this wrapper yields once and ends without
        // waiting for it.
        StartCoroutine(StartConnect(serverHost,serverPort,_dele));

        yield return 0;
    }

    public void BeginConnect(string host, int port, NetDelegate dele=null)
    {
        serverHost = host;
        serverPort = port;
        m_connectDoneDelegate = dele;

        // In any other state the new host, port and delegate are only stored; a later
        // ReconnectServer uses them.
        if (m_state == ConnectionState.NotConnect)
        {
            StartCoroutine(DoConnect((state) =>
                {
                    ConnectedDoneProc(state);
                }));			   
        }


    }


	protected virtual void ReconnectServer()
    {
         // Disconnect clears the old socket first, so StartConnect always works on a fresh one.
         Disconnect();
        Debug.Log("[Reconnect:]Request reconnect the server: " + serverHost + " port: " + serverPort);
		       // ReconnectDoneProc runs before the stored connect delegate, on success and failure
		       // alike.
		       StartCoroutine(DoConnect((state) => {
                   ReconnectDoneProc(state);
                   ConnectedDoneProc(state);
			   }));
    }

    private void ConnectedDoneProc( ConnectionState state )
    {
        Debug.Log("do ConnectedDoneProc");
        if (m_connectDoneDelegate != null)
        {
            Debug.Log("do connect done delegate before" + state);
            m_connectDoneDelegate(state);
            Debug.Log("do connect done delegate" + state);
            // The delegate is kept after a failed attempt so each retry reports to it again, and
            // dropped after the first success so Connected reaches it only once.
            if (state == ConnectionState.Connected)
            {
                m_connectDoneDelegate = null;
            }           
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called with the result of each ReconnectServer attempt.
    /// </summary>
    protected virtual void ReconnectDoneProc(ConnectionState state)
    {
		
    }

    public void Disconnect()
    {
        Close();
        m_state = ConnectionState.NotConnect;
        // Resetting the crypto flag and packetCrypt keeps nothing from the old session for the
        // next connection.
        isEncryptProtol = false;
        packetCrypt = null;
    }

    public void Send(Packet pak,RevCallBack callBack=null)
    {
        // The packet is only queued; the send iterator writes it on a later FixedUpdate. The
        // callback is keyed by the request's own opcode, so it fires when a packet with that same
        // opcode arrives.
        SendPacket(pak);
        if (m_sequencePacket)
        {
            PacketManager.Instance.RequestPacket(pak);
        }
		if(callBack!=null){
			this.revCallBackDic[(int)pak.m_packetType]=callBack;
		}
    }

    public ConnectionState State
    {
        get { return m_state; }
    }

    public bool Connected
    {
        get { return m_state == ConnectionState.Connected; }
    }

    public void Close()
    {
        try
        {
            if(m_socket != null)
            {
                // Shutdown throws on a socket that never connected; the error is logged and the
                // reference is still cleared below.
                m_socket.Shutdown(SocketShutdown.Both);
                m_socket.Close();
            }
		} catch (Exception e) {
	 		Debug.LogError("m_socket.Shutdown Exception:" + e.Message);
	 	}
        m_socket = null;
    }

    private void OnEndConnect ( IAsyncResult ar)
    {
        // A refused connect throws here, on the socket's own thread: it is logged, as
        // BeginConnect's is, and StartConnect sees the socket unconnected. The socket is the one
        // the connect began on (a reconnect may have made another since).
        try
        {
            ((Socket)ar.AsyncState).EndConnect(ar);
        } catch (Exception e) {
            Debug.LogError("m_socket.EndConnect Exception:" + e.Message);
        }
    }

    public void OnAPPBePasued()
    {
        // This stops FixedUpdate from pumping the iterators and starts the reconnect timer; the
        // socket itself stays open.
        m_state = ConnectionState.ConnectFailed;
    }

    public IEnumerator StartConnect( string host, int port ,NetDelegate del)
    {
        // Created before the first yield, so m_socket is already set when StartCoroutine returns.
        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        if (m_socket == null)
        {
            m_state = ConnectionState.ConnectFailed;
            Debug.LogWarning(" create socket failed");
            yield return 0;
            yield break;
        }

        // NoDelay turns off Nagle batching so small frames go out at once; linger off lets Close
        // return without waiting for unsent data.
        m_socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);        
        m_socket.LingerState = new LingerOption(false, 0);
        

        IAsyncResult ar = null;
		try {
	        // Passing the socket as state makes OnEndConnect finish the connect on this socket.
	        ar = m_socket.BeginConnect(host, port, new AsyncCallback(OnEndConnect), m_socket);
		} catch (Exception e) {
	 		Debug.LogError("m_socket.BeginConnect Exception:" + e.Message);
	 	}
        // The wait is counted in frame time: the loop ends once connected or after about ten
        // seconds of Time.deltaTime, e.g. 600 frames at 60 fps. If BeginConnect threw, the full
        // ten seconds pass.
        m_connectingTime = 0f;
        // 等待Connect操作完成
        while (!m_socket.Connected && m_connectingTime < 10.0f)
        {
            m_connectingTime += Time.deltaTime;
            // Reasserted every frame so FixedUpdate never starts a reconnect during this wait.
            m_state = ConnectionState.Connecting;
            yield return 0;
        }

        if (m_socket != null && m_socket.Connected)
        {                
            m_state = ConnectionState.Connected;
            // 开启收发协程
            m_sendCoroutine = StartSendIE( );
            // FixedUpdate starts advancing both iterators on its next step now that the state is
            // Connected.
            m_recvCoroutine = StartReceiveIE();
            
			Globals.Instance.MGSNetManager.HideNetWait(4096);
            Debug.LogWarning(" m_socket Connected sucess");
        }
        else
        {
            Debug.Log(" m_socket Connected failed  " + host);
            m_state = ConnectionState.ConnectFailed;
            ShowUI = true;

        }

        if (del != null)
        {
            
            Debug.Log(" m_socket Connected sucess and do del  " + host);
            
            // The delegate gets the final state either way.
            del(m_state);

        }
    }

    /// <summary>
    /// Blocking counterpart of StartConnect. The host must be a literal IP address, since
    /// IPAddress.Parse throws on anything else and that call is outside the try. It sets state the
    /// same way but creates no send or receive iterator.
    /// </summary>
    public bool Connect(string host, int port)
    {
        IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(host), port);
        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        if (m_socket == null)
        {
            m_state = ConnectionState.ConnectFailed;
            Debug.LogWarning(" create socket failed");
            return false;
        }
        m_socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
        m_socket.LingerState = new LingerOption(false, 0);
        try
        {
            // Blocks the calling thread until the connect succeeds or fails; a failure is logged
            // and read back through m_socket.Connected.
            m_socket.Connect(endPoint);
        }
        catch (Exception e)
        {
            Debug.LogError("m_socket.BeginConnect Exception:" + e.Message);
        }
        m_state = ConnectionState.Connecting;
        if (m_socket != null && m_socket.Connected)
        {
            m_state = ConnectionState.Connected;
            Globals.Instance.MGSNetManager.HideNetWait(4096);
            Debug.LogWarning(" m_socket Connected sucess");
            return true;
        }
        else
        {
            Debug.LogWarning(" m_socket Connected failed  " + host);
            m_state = ConnectionState.ConnectFailed;
            ShowUI = true;
            return false;
        }

    }

    public IEnumerator StartReceiveIE( )
    {
        while (m_socket == null)
        {
            yield return 0;
        }

        // Header layout: four length bytes, lowest first, then two opcode bytes, lowest first; the
        // length counts the header itself.
        byte[] header = new byte[6];
        int[] headInt = new int[4];
        int tProcessedPacket = 0 ;
        //只要socket是活的，就循环接收；
        while (true)
        {
            if ( m_socket.Connected && m_socket.Poll(1, SelectMode.SelectRead))
            {
                if (BeCanGetNextMessage() ==true) {
                    if (this.ForceReadByte(header, header.Length)) {
                        this.OnDecrypt(header);
                        headInt[0] = header[0] & 0xFF;
                        headInt[1] = (header[1] << 8) & 0xFF00;
                        headInt[2] = (header[2] << 16) & 0xFF0000;
                        // Masking the top bit keeps the length within 0x7FFFFFFF and never
                        // negative. Example: 1A 00 00 00 gives 26, leaving 20 body bytes.
                        headInt[3] = (header[3] << 24) & 0x7F000000;

                        int _headLen = headInt[0] | headInt[1] | headInt[2] | headInt[3];

                        int packetContentLen = _headLen - 6;
                        // A frame with no body or a body over MAX_PACKET_SIZE flags a real-time
                        // error and breaks the loop, which ends this iterator; every later
                        // MoveNext returns false, so reading stops until a reconnect builds a new
                        // one.
                        if (packetContentLen <= 0 || packetContentLen > MAX_PACKET_SIZE)
                        {
                            CYReceiver.RealTimeError = true;
                            CYReceiver.RealTimeErrorMsg = "游戏消息解析异常2(30025)";
                            break;
                        }

                        // Low byte first, e.g. 0x34 0x12 gives opcode 0x1234.
                        PacketOpcode opcode = (PacketOpcode)((int)header[4] | ((int)header[5] << 8));
                        byte[] internalmsg = new byte[packetContentLen];
                        if (ForceReadByte(internalmsg, packetContentLen))
                        {
                            // A null result means an opcode Parse cannot build; its body is
                            // already consumed, so the stream stays aligned on the next header.
                            Packet pak = Packet.Parse(opcode, new MemoryStream(internalmsg));
                            if (pak != null)
                            {
                                Debug.LogWarning("接收到" + pak.m_packetType + "包 ");
                                OnPacket(pak);

                                // Keys are copied first so a callback may add or replace entries
                                // without breaking the enumeration.
                                foreach (int i in new List<int>(revCallBackDic.Keys))
                                {
                                    if (i == (int)pak.m_packetType)
                                    {
                                        revCallBackDic[i]();
                                    }
                                }

                            }
                            else
                            {
                                Debug.LogError("Unhandler Opcode:0x" + ((int)opcode).ToString("X4"));
                            }
                        }
                    }
                }
                // Counts every readable poll, read or not; after six in one step the loop yields,
                // so one FixedUpdate reads at most six frames.
                if (++tProcessedPacket > 5)
                {
                    tProcessedPacket = 0;
                    yield return null;
                }
            }
            else
            {
                tProcessedPacket = 0;
                // No data within the one-microsecond poll ends this step.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Single-call form of the receive loop: it reads at most one frame per call, uses the shared
    /// header fields instead of locals, and returns rather than breaking on a bad length.
    /// </summary>
    public void StartReceive()
    {
        if (m_socket == null)
        {
            Debug.LogError("receive message error,socket is null!");
            return;
        }
        if (m_socket.Connected && m_socket.Poll(1, SelectMode.SelectRead))
        {
            if (BeCanGetNextMessage() == true) {
                if (this.ForceReadByte(header, header.Length)) {
                    this.OnDecrypt(header);
                    headInt[0] = header[0] & 0xFF;
                    headInt[1] = (header[1] << 8) & 0xFF00;
                    headInt[2] = (header[2] << 16) & 0xFF0000;
                    headInt[3] = (header[3] << 24) & 0x7F000000;

                    int _headLen = headInt[0] | headInt[1] | headInt[2] | headInt[3];

                    int packetContentLen = _headLen - 6;
                    if (packetContentLen <= 0 || packetContentLen > MAX_PACKET_SIZE)
                    {
                        CYReceiver.RealTimeError = true;
                        CYReceiver.RealTimeErrorMsg = "游戏消息解析异常(30024)";
                        return;
                    }

                    PacketOpcode opcode = (PacketOpcode)((int)header[4] | ((int)header[5] << 8));
                    byte[] internalmsg = new byte[packetContentLen];
                    if (ForceReadByte(internalmsg, packetContentLen))
                    {
                        Packet pak = Packet.Parse(opcode, new MemoryStream(internalmsg));
                        if (pak != null)
                        {
                            OnPacket(pak);

                            foreach (int i in new List<int>(revCallBackDic.Keys))
                            {
                                if (i == (int)pak.m_packetType)
                                {
                                    revCallBackDic[i]();
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("Unhandler Opcode:0x" + ((int)opcode).ToString("X4"));
                        }
                    }
                }

            }
            if (++tProcessedPacket > 1)
            {
                tProcessedPacket = 0;
                return;
            }
        }
        else
        {
            tProcessedPacket = 0;
            return;
        }
    }

    /// <summary>
    /// Returns true only when exactly len bytes arrived; len 0 returns true at once, and a negative
    /// len or any exception returns false.
    /// </summary>
    private bool ForceReadByte( byte [] bytes, int len )
    {
        int leftOrRight=0;
        int whileCounter = 1024;
        try
        {
            if (len < 0)
            {
                Debug.LogWarning("ForceReadByte len < 0 Close this socket!");
                return false;
            }
            // Once the peer has closed, Receive returns 0 each time, so the counter caps the loop
            // at 1024 calls.
            while( leftOrRight < len && m_socket.Connected && whileCounter-- > 0)
            {
                leftOrRight += m_socket.Receive(bytes, leftOrRight, len - leftOrRight,SocketFlags.None);
            }
			if(whileCounter <= 0 && leftOrRight < len)
			{
				// Closing makes the next Connected check fail, but m_socket is not cleared.
				m_socket.Close();
				Debug.LogWarning("ForceReadByte 1024 Close this socket! " + "Current Length need read<" + len + "> has been read<" + leftOrRight + ">");
			}
			return(leftOrRight == len);
        }
        catch
        {
            return false;
        }
    }

    private byte[] header = new byte[6];
    private int[] headInt = new int[4];
    private bool ShowUI = false;
    /// <summary>
    /// Per-call counter for StartReceive; the iterator keeps a local of the same name.
    /// </summary>
    private int tProcessedPacket = 0;

    /// <summary>
    /// Drains the queue one packet per resume, writing a frame of four length bytes and two opcode
    /// bytes from TypeConvertUtil, followed by the serialized payload.
    /// </summary>
    public IEnumerator StartSendIE( )
    {
        MemoryStream ms = new MemoryStream( );
        while (true)
        {
            Debug.Log("sending...");
            while (!this.Connected || m_pendingSendQueue.Count == 0)
            {
                // Under FixedUpdate's MoveNext this wait lasts one step, not half a second, so the
                // queue is checked every fixed step.
                yield return new WaitForSeconds(0.5f);
            }
            Packet pak = m_pendingSendQueue[0];
            m_pendingSendQueue.RemoveAt(0);
            // The stream is reused across packets; SetLength(0) also moves Position to 0, so
            // serialization starts at the front.
            ms.SetLength(0);
            if (!NetSender.GetSendData(ms, pak))
            {
                Debug.Log("The Protobuf serializer is error!");
                yield return 0;
            }

            int size = (int)ms.Length;
            // Example: a 20-byte payload gives a 26-byte frame, and 26 is written into the length
            // field.
            size += 6;      //size + opcode
            byte[] protobuf = new byte[size];
            byte[] headBytes = TypeConvertUtil.intToBytes(size, true);
            protobuf[0] = headBytes[0];
            protobuf[1] = headBytes[1];
            protobuf[2] = headBytes[2];
            protobuf[3] = headBytes[3];

            short opcode = (short)(int)pak.m_packetType;
            byte[] bytes = TypeConvertUtil.shortToBytes(opcode, true);
            protobuf[4] = bytes[0];
            protobuf[5] = bytes[1];
            // Bytes 6 and up are still zero here; the payload copied in below overwrites them,
            // matching the receive side, which decrypts only the header.
            this.OnEncrypt(protobuf);
            if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
            {
                Debug.Log("[NetManager]: Prepare send the login packet 3");

            }
            ms.Position = 0;
            ms.Read(protobuf, 6,(int)ms.Length);
            if (protobuf != null)
            {
                m_socket.Send(protobuf);
            }
            else
            {
                Debug.LogError("[NetManager]: protobuf is Error ");
            }
            if (pak.m_packetType == PacketOpcode.C2GS_RECONNECT_REQ)
            {
                // As above, this yields for one step before the next packet is taken.
                yield return new WaitForSeconds(1.5f);
            }
        }
    }

    /// <summary>
    /// One-shot send step outside the iterator: it writes at most one queued packet synchronously,
    /// and it returns without sending when serialization fails.
    /// </summary>
    public void StartSend()
    {
        if (ms == null)
        {
            ms = new MemoryStream();
        }
        if (m_pendingSendQueue.Count == 0)
        {
            return;
        }

        if (!this.Connected)
        {
            return;
        }
        
        Packet pak = m_pendingSendQueue[0];
        m_pendingSendQueue.RemoveAt(0);
        ms.Position = 0;
        ms.SetLength(0);
        if (!NetSender.GetSendData(ms, pak))
        {
            Debug.Log("The Protobuf serializer is error!");
            return;
        }

        int size = (int)ms.Length;
        size += 6;      //size + opcode
        byte[] protobuf = new byte[size];
        byte[] headBytes = TypeConvertUtil.intToBytes(size, true);
        protobuf[0] = headBytes[0];
        protobuf[1] = headBytes[1];
        protobuf[2] = headBytes[2];
        protobuf[3] = headBytes[3];

        short opcode = (short)(int)pak.m_packetType;
        byte[] bytes = TypeConvertUtil.shortToBytes(opcode, true);
        protobuf[4] = bytes[0];
        protobuf[5] = bytes[1];
        if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
        {
            Debug.LogWarning("[NetManager]: Prepare send the login packet 2");

        }
        this.OnEncrypt(protobuf);
        if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
        {
            Debug.LogWarning("[NetManager]: Prepare send the login packet 3");

        }
        ms.Position = 0;
        ms.Read(protobuf, 6, (int)ms.Length);
        m_socket.Send(protobuf);
    }

    /// <summary>
    /// Created lazily by StartSend; the iterator keeps its own stream.
    /// </summary>
    private MemoryStream ms;

    public void SendPacket(Packet pak)
    {
        if (Array.IndexOf(PacketManager.ShowHideRadarOpcode, (int)(pak.m_packetType)) != -1)
        {
            // Opcodes listed in PacketManager.ShowHideRadarOpcode show the wait indicator, keyed
            // by the opcode.
            Globals.Instance.MGSNetManager.ShowNetWait((int)pak.m_packetType);
        }
        if (pak.m_packetType == PacketOpcode.C2GS_RECONNECT_REQ)
        {
            // A reconnect request jumps ahead of everything already queued; other packets go out
            // first in, first out.
            m_pendingSendQueue.Insert(0, pak);
        }
        else
        {
            Debug.Log("sendmsg add " + m_pendingSendQueue.Count);
            m_pendingSendQueue.Add(pak);
        }
    }

    public bool IsValidate( )
    {
        // True whenever a socket object exists, connected or not.
        return m_socket != null;
    }
}
