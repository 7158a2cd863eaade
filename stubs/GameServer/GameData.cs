// The game's server stand-in: game data updates. The client sends either the whole block
// (msgData) or a patch against the block it sent before: LZMA-packed bytes cut into overwrite
// (patchData) and insert (extData) nodes, and remove nodes, applied the way the client's
// MonkeyMC rebuilds a block. The result must have the md5 the client names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using rennotia;
using SharpCompress.Compressors.LZMA;

namespace GameServer
{
    public partial class Session
    {
        void UpdateGameData(C2GS_UpdateGameData_Req req)
        {
            GameDataRec rec = Store.S.GameData.FirstOrDefault(g => g.RoleId == roleId && g.Flag == req.flg);
            byte[] data = null;
            try
            {
                if (req.msgData != null && req.msgData.Length > 0)
                {
                    data = req.msgData;
                }
                else if (rec != null && rec.Data != null)
                {
                    data = Patch(rec.Data, Unpack(req.patchLzmaData), req.patchData, req.extData, req.removeData);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("game data: " + e.Message);
                data = null;
            }
            int code = OK;
            if (data == null || !string.Equals(Convert.ToHexString(MD5.HashData(data)), req.md5, StringComparison.OrdinalIgnoreCase))
            {
                code = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else
            {
                if (rec == null)
                {
                    rec = new GameDataRec { RoleId = roleId, Flag = req.flg };
                    Store.S.GameData.Add(rec);
                }
                rec.Data = data;
                rec.Md5 = req.md5;
                Store.Save();
            }
            Send(PacketOpcode.GS2C_UpdateGameData_RES, new GS2C_UpdateGameData_Res { errorCode = code });
        }

        /// <summary>LZMA with the 13-byte header the client's CompressioManager writes: 5 bytes of
        /// coder properties and the unpacked length.</summary>
        static byte[] Unpack(byte[] packed)
        {
            if (packed == null || packed.Length < 13)
            {
                return new byte[0];
            }
            long size = BitConverter.ToInt64(packed, 5);
            byte[] props = packed.Take(5).ToArray();
            using (LzmaStream lz = new LzmaStream(props, new MemoryStream(packed, 13, packed.Length - 13), packed.Length - 13, size))
            {
                MemoryStream outp = new MemoryStream();
                lz.CopyTo(outp);
                return outp.ToArray();
            }
        }

        /// <summary>Overwrite and insert nodes take their bytes from the unpacked stream in turn:
        /// first all overwrites, then all inserts.</summary>
        static byte[] Patch(byte[] old, byte[] bytes, List<C2GS_UpdateGameData_Req.PatchNode> patch,
            List<C2GS_UpdateGameData_Req.PatchNode> ext, List<C2GS_UpdateGameData_Req.PatchNode> remove)
        {
            int pos = 0;
            List<byte[]> patchBytes = new List<byte[]>();
            List<byte[]> extBytes = new List<byte[]>();
            foreach (var n in patch) { patchBytes.Add(bytes.Skip(pos).Take(n.len).ToArray()); pos += n.len; }
            foreach (var n in ext) { extBytes.Add(bytes.Skip(pos).Take(n.len).ToArray()); pos += n.len; }
            MemoryStream outp = new MemoryStream();
            int e = 0, r = 0, p = 0;
            for (int i = 0; i < old.Length; i++)
            {
                if (e < ext.Count && i == ext[e].index)
                {
                    outp.Write(extBytes[e]);
                    e++;
                }
                else if (r < remove.Count && i == remove[r].index)
                {
                    i += remove[r].len;
                    r++;
                    if (i >= old.Length)
                    {
                        break;
                    }
                }
                if (p < patch.Count && i == patch[p].index)
                {
                    outp.Write(patchBytes[p]);
                    i += patch[p].len - 1;
                    p++;
                }
                else
                {
                    outp.WriteByte(old[i]);
                }
            }
            if (e < ext.Count && ext[e].index == old.Length)
            {
                outp.Write(extBytes[e]);
            }
            return outp.ToArray();
        }
    }
}
