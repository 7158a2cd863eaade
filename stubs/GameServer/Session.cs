// The game's server stand-in: one client connection. Frames are those of the client's NetManager:
// [int32 length incl. the 6-byte header, little-endian][int16 opcode, little-endian][protobuf
// body]. Once the game is entered (or a reconnection accepted) the first 4 bytes of every header
// are run through the client's PacketCrypt, keyed with the SRP session key, in both directions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Cryptography;
using ProtoBuf;

/// <summary>A message and its opcode, as the client's Packet carries them.</summary>
public class Packet
{
    public PacketOpcode m_packetType;
    public object m_object;
}

namespace GameServer
{
    public partial class Session
    {
        /// <summary>Sessions of roles in the game, by role id.</summary>
        static readonly Dictionary<long, Session> online = new Dictionary<long, Session>();
        /// <summary>SRP session keys of roles that logged in, for reconnection.</summary>
        static readonly Dictionary<long, byte[]> keys = new Dictionary<long, byte[]>();
        /// <summary>The game id each role entered with, kept for its reconnections.</summary>
        static readonly Dictionary<long, int> gameIds = new Dictionary<long, int>();

        readonly Socket sock;
        readonly object sendLock = new object();
        PacketCrypt crypt;
        bool closed;

        public Session(Socket s)
        {
            sock = s;
            sock.NoDelay = true;
        }

        public void Run()
        {
            byte[] header = new byte[6];
            try
            {
                while (ReadFull(header))
                {
                    if (crypt != null)
                    {
                        crypt.Decrypt(header, 0, 4);
                    }
                    int len = BitConverter.ToInt32(header, 0) & 0x7FFFFFFF;
                    PacketOpcode op = (PacketOpcode)BitConverter.ToUInt16(header, 4);
                    if (len < 6 || len - 6 > 102400)
                    {
                        break;
                    }
                    byte[] body = new byte[len - 6];
                    if (!ReadFull(body))
                    {
                        break;
                    }
                    lock (Store.Lock)
                    {
                        Handle(op, new MemoryStream(body));
                    }
                }
            }
            catch (Exception e)
            {
                if (!closed)
                {
                    Console.Error.WriteLine("session: " + e.Message);
                }
            }
            Close();
        }

        bool ReadFull(byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = sock.Receive(buf, got, buf.Length - got, SocketFlags.None);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        public void Send(PacketOpcode op, object msg)
        {
            MemoryStream ms = new MemoryStream();
            ms.SetLength(6);
            ms.Position = 6;
            Serializer.NonGeneric.Serialize(ms, msg);
            byte[] frame = ms.ToArray();
            BitConverter.GetBytes(frame.Length).CopyTo(frame, 0);
            BitConverter.GetBytes((ushort)op).CopyTo(frame, 4);
            lock (sendLock)
            {
                if (closed)
                {
                    return;
                }
                if (crypt != null)
                {
                    crypt.Encrypt(frame, 0, 4);
                }
                try
                {
                    sock.Send(frame);
                }
                catch (Exception)
                {
                    closed = true;
                }
            }
        }

        /// <summary>Headers after this point, both ways, go through the crypt.</summary>
        void StartCrypt(byte[] key)
        {
            lock (sendLock)
            {
                crypt = new PacketCrypt(key);
            }
        }

        public void Close()
        {
            lock (sendLock)
            {
                closed = true;
            }
            try { sock.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            sock.Close();
            lock (Store.Lock)
            {
                Session s;
                if (roleId != 0 && online.TryGetValue(roleId, out s) && s == this)
                {
                    online.Remove(roleId);
                }
            }
        }

        static T Read<T>(Stream body)
        {
            return Serializer.Deserialize<T>(body);
        }
    }
}
