// The game's server stand-in: the login server's answers (channel and version, session check,
// SRP challenge and proof, bulletins, confirm server, account binding) and the game server's
// entry (names, roles, enter game, reconnection, heartbeat, multiple-login and kick-out notices).
using System;
using System.IO;
using System.Linq;
using rennotia;

namespace GameServer
{
    public partial class Session
    {
        const int OK = (int)GSErrCode.ERR_Success;

        string device = "";
        string channel = "";
        Account account;
        SrpServer srp;
        bool verified;
        long roleId;

        /// <summary>Runs under Store.Lock.</summary>
        void Handle(PacketOpcode op, Stream body)
        {
            switch (op)
            {
                case PacketOpcode.CHANNEL_AND_VERSION_REQ: ChannelAndVersion(Read<C2LS_Channel_And_Version_Req>(body)); break;
                case PacketOpcode.VERIFY_SESSION_REQ: VerifySession(Read<C2LS_Verify_Session_Req>(body)); break;
                case PacketOpcode.LOGIN_CHALLENGE_REQ: Challenge(Read<C2LS_Login_Challenge_Req>(body)); break;
                case PacketOpcode.LOGIN_PROOF_REQ: Proof(Read<C2LS_Login_Proof_Req>(body)); break;
                case PacketOpcode.CONFORM_SERVER_REQ: ConfirmServer(Read<C2LS_Confirm_Server_Req>(body)); break;
                case PacketOpcode.USER_BINDING_REQ: Bind(Read<C2LS_Account_Bind_Req>(body)); break;
                case PacketOpcode.USER_UNBINDING_REQ: Unbind(Read<C2LS_Account_Unbind_Req>(body)); break;
                case PacketOpcode.Check_Player_Name_Req: CheckName(Read<C2GS_Check_Player_Name_Req>(body)); break;
                case PacketOpcode.C2GS_CREATE_ROLE_REQ: CreateRole(Read<C2GS_Create_Player_Req>(body)); break;
                case PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ: EnterGame(Read<C2GS_Enter_Game_Req>(body)); break;
                case PacketOpcode.C2GS_RECONNECT_REQ: Reconnect(Read<C2GS_Reconnection_Req>(body)); break;
                case PacketOpcode.GS2C_MANAGER_KICK_OUT: Kick(Read<C2GS_Gm_Kick_Out_Req>(body)); break;
                case PacketOpcode.C2GS_HEARTBEAT_REQ:
                    Read<C2GS_Heartbeat_Req>(body);
                    Send(op, new GS2C_Heartbeat_Res { errorCode = OK, curSerTime = Store.Now() });
                    break;
                case PacketOpcode.C2GS_Md_Log_Req:
                    // The client sends its game log whenever it is connected, in the game or not.
                    HandleGame(op, body);
                    break;
                default:
                    if (roleId == 0)
                    {
                        // Game requests before entering the game: not answered.
                        Console.Error.WriteLine("session: " + op + " before entering the game");
                        return;
                    }
                    HandleGame(op, body);
                    break;
            }
        }

        void ChannelAndVersion(C2LS_Channel_And_Version_Req req)
        {
            device = req.deviceUniqueID ?? "";
            channel = req.channelId ?? "";
            LS2C_Channel_And_Version_Res res = new LS2C_Channel_And_Version_Res { errorCode = OK };
            if (VersionLess(req.versionNum, Store.S.MinVersion))
            {
                res.errorCode = (int)PacketErrorCode.VERSION_NEED_UPDATE;
                res.isEnforceUpgrade = true;
                res.versionDownload = Store.S.DownloadUrl;
            }
            Send(PacketOpcode.CHANNEL_AND_VERSION_RES, res);
        }

        /// <summary>Compares dotted versions part by part as numbers ("1.10" is above "1.9").</summary>
        static bool VersionLess(string v, string min)
        {
            if (string.IsNullOrEmpty(min))
            {
                return false;
            }
            string[] a = (v ?? "").Split('.');
            string[] b = min.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                long x, y;
                long.TryParse(i < a.Length ? a[i] : "0", out x);
                long.TryParse(i < b.Length ? b[i] : "0", out y);
                if (x != y)
                {
                    return x < y;
                }
            }
            return false;
        }

        /// <summary>Without a platform SDK there is no outside session to check: the device is the
        /// user, and its account (if any) gives the user id.</summary>
        void VerifySession(C2LS_Verify_Session_Req req)
        {
            if (!string.IsNullOrEmpty(req.deviceUniqueID))
            {
                device = req.deviceUniqueID;
            }
            Account acc = Store.S.Accounts.FirstOrDefault(a => a.Device == device);
            LS2C_Verify_Session_Res res = new LS2C_Verify_Session_Res
            {
                errorCode = OK,
                bindFlag = req.bindFlag,
                cuid = acc != null ? acc.Id : 0,
                sessionId = "",
                dPlayerId = "",
                dTypeId = req.channelId ?? "",
                fPlayerId = "",
            };
            Send(PacketOpcode.VERIFY_SESSION_RES, res);
        }

        /// <summary>An account is made the first time its name is seen, with the password that
        /// the client derives from its device; afterwards the same password must be proved.</summary>
        void Challenge(C2LS_Login_Challenge_Req req)
        {
            verified = false;
            string name = (req.accountName ?? "").ToUpper();
            if (!string.IsNullOrEmpty(req.deviceUniqueID))
            {
                device = req.deviceUniqueID;
            }
            account = Store.S.Accounts.FirstOrDefault(a => a.Name == name);
            if (name.Length == 0 || device.Length < 4)
            {
                Send(PacketOpcode.LOGIN_CHALLENGE_RES, new LS2C_Login_Challenge_Res { errorCode = (int)PacketErrorCode.INVALID_ACCOUNT });
                return;
            }
            if (account == null)
            {
                account = new Account { Id = Store.NewId(), Name = name, Device = device, Channel = req.cooperateID };
                string salt, verifier;
                SrpServer.MakeVerifier(SrpServer.Password(device), out salt, out verifier);
                account.Salt = salt;
                account.Verifier = verifier;
                Store.S.Accounts.Add(account);
                Store.Save();
            }
            srp = new SrpServer(account.Salt, account.Verifier);
            Send(PacketOpcode.LOGIN_CHALLENGE_RES, new LS2C_Login_Challenge_Res
            {
                errorCode = OK,
                salt = srp.Salt.getBytes(),
                b = srp.B.getBytes(),
            });
        }

        void Proof(C2LS_Login_Proof_Req req)
        {
            LS2C_Login_Proof_Res res = new LS2C_Login_Proof_Res();
            if (srp == null || req.a == null || req.m1 == null || !srp.Verify(req.a, req.m1))
            {
                res.errorCode = (int)PacketErrorCode.LOGIN_FAILED;
                srp = null;
                Send(PacketOpcode.LOGIN_PROOF_RES, res);
                return;
            }
            verified = true;
            keys[account.Id] = srp.SessionKey;
            Role role = Store.RoleById(account.Id);
            res.errorCode = OK;
            res.m2 = srp.M2;
            res.accountID = account.Id;
            res.isNeedActivation = false;
            res.playerName = role != null ? role.Name : "";
            res.playerAvatar = role != null ? role.Avatar : "";
            res.playerDegree = role != null ? role.Level : 0;
            Send(PacketOpcode.LOGIN_PROOF_RES, res);

            LS2C_Login_Game_Notify_Res notice = new LS2C_Login_Game_Notify_Res { errorCode = OK };
            foreach (Bulletin b in Store.S.Bulletins)
            {
                notice.bulletins.Add(new LS2C_Login_Game_Notify_Res.Bulletin
                {
                    title = b.Title ?? "",
                    content = b.Content ?? "",
                    linkUrl = b.LinkUrl ?? "",
                    linkModelId = b.LinkModelId,
                });
            }
            Send(PacketOpcode.ALL_GAME_BULLETIN_BOARD, notice);
        }

        /// <summary>The account is the one proved on this connection, whatever id the request
        /// names.</summary>
        void ConfirmServer(C2LS_Confirm_Server_Req req)
        {
            LS2C_Confirm_Server_Res res = new LS2C_Confirm_Server_Res { errorCode = OK, serverID = req.serverID, versionNum = "" };
            if (!verified)
            {
                res.errorCode = (int)PacketErrorCode.LOGIN_FAILED;
            }
            else if (!string.IsNullOrEmpty(req.distributeChannelID))
            {
                account.Channel = req.distributeChannelID;
                Store.Save();
            }
            Send(PacketOpcode.CONFORM_SERVER_RES, res);
        }

        void Bind(C2LS_Account_Bind_Req req)
        {
            int code = OK;
            Account acc = Store.S.Accounts.FirstOrDefault(a => a.Device == req.deviceUniqueID);
            if (acc == null || string.IsNullOrEmpty(req.accountName))
            {
                code = (int)PacketErrorCode.INVALID_ACCOUNT;
            }
            else if (Store.S.Accounts.Any(a => a != acc && a.BindName == req.accountName))
            {
                code = (int)PacketErrorCode.ERROR_IS_BINDING_YET;
            }
            else
            {
                acc.BindName = req.accountName;
                acc.BindPassword = req.password;
                Store.Save();
            }
            Send(PacketOpcode.USER_BINDING_RES, new LS2C_Account_Bind_Res { errorCode = code });
        }

        void Unbind(C2LS_Account_Unbind_Req req)
        {
            Account acc = Store.S.Accounts.FirstOrDefault(a => a.Device == req.deviceUniqueID && a.BindName != null
                && (a.BindName == req.accountName || req.accountName == req.deviceUniqueID));
            if (acc != null)
            {
                acc.BindName = null;
                acc.BindPassword = null;
                Store.Save();
            }
            Send(PacketOpcode.USER_UNBINDING_RES, new LS2C_Account_Unbind_Res { errorCode = acc != null ? OK : (int)PacketErrorCode.INVALID_ACCOUNT });
        }

        void CheckName(C2GS_Check_Player_Name_Req req)
        {
            int code = string.IsNullOrEmpty(req.roleName) ? (int)PacketErrorCode.INVALID_CLIENT_PARAMETER
                : Store.RoleByName(req.roleName) != null ? NameTaken : OK;
            Send(PacketOpcode.Check_Player_Name_Res, new GS2C_Check_Player_Name_Res { errorCode = code });
        }

        /// <summary>Codes the client's confirm-server handler names: name in use, role made.</summary>
        const int NameTaken = 10050;
        const int RoleExists = 10041;

        void CreateRole(C2GS_Create_Player_Req req)
        {
            GS2C_Create_Player_Res res = new GS2C_Create_Player_Res { errorCode = OK };
            if (!verified)
            {
                res.errorCode = (int)PacketErrorCode.LOGIN_FAILED;
            }
            else if (Store.RoleById(account.Id) != null)
            {
                res.errorCode = RoleExists;
            }
            else if (string.IsNullOrEmpty(req.roleName))
            {
                res.errorCode = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER;
            }
            else if (Store.RoleByName(req.roleName) != null)
            {
                res.errorCode = NameTaken;
            }
            else
            {
                Role role = new Role { Id = account.Id, Name = req.roleName, Avatar = req.roleAvatar ?? "", Sex = req.roleSex, Created = Store.Now() };
                Store.S.Roles.Add(role);
                Store.Save();
                res.playerRole = ToProto(role);
            }
            Send(PacketOpcode.GS2C_CREATE_ROLE_RES, res);
        }

        /// <summary>Enters the game with the proved account's role, making it if the player made
        /// none; isFirst tells the role's first entry. Another connection in the game with the
        /// same role is told of the second login and closed.</summary>
        void EnterGame(C2GS_Enter_Game_Req req)
        {
            GS2C_Enter_Game_Res res = new GS2C_Enter_Game_Res { errorCode = OK };
            Role role = verified && req.roleId == account.Id ? Store.RoleById(account.Id) : null;
            if (!verified || req.roleId != account.Id)
            {
                res.errorCode = (int)PacketErrorCode.LOGIN_FAILED;
            }
            else if (role != null && role.Banned)
            {
                res.errorCode = (int)PacketErrorCode.ERROR_IS_BANED;
            }
            else
            {
                if (role == null)
                {
                    role = new Role { Id = account.Id, Name = "Player" + account.Id, Avatar = "", Created = Store.Now() };
                    Store.S.Roles.Add(role);
                }
                res.isFirst = role.LastEnter == 0;
                role.LastEnter = Store.Now();
                Store.Save();
                res.playerRole = ToProto(role);
                Session old;
                if (online.TryGetValue(role.Id, out old) && old != this)
                {
                    old.Send(PacketOpcode.GS2C_MULTIPLE_LOGIN, new GS2C_Multiple_Login_Res { errorCode = OK });
                    old.roleId = 0;
                    old.Close();
                }
                online[role.Id] = this;
                roleId = role.Id;
                GameId = gameIds[role.Id] = req.gameId;
            }
            Send(PacketOpcode.GS2C_LOGIN_GAME_SERVER_RES, res);
            if (res.errorCode == OK)
            {
                StartCrypt(srp.SessionKey);
            }
        }

        /// <summary>A role that logged in since the server started may come back on a new
        /// connection; the crypt starts again from its session key.</summary>
        void Reconnect(C2GS_Reconnection_Req req)
        {
            byte[] key;
            Role role = Store.RoleById(req.roleId);
            if (role == null || role.Banned || !keys.TryGetValue(req.roleId, out key))
            {
                Send(PacketOpcode.GS2C_RECONNECT_RES, new GS2C_Reconnection_Res { errorCode = (int)PacketErrorCode.INVALID_CLIENT_PARAMETER });
                return;
            }
            Session old;
            if (online.TryGetValue(role.Id, out old) && old != this)
            {
                old.roleId = 0;
                old.Close();
            }
            online[role.Id] = this;
            roleId = role.Id;
            gameIds.TryGetValue(role.Id, out GameId);
            account = Store.S.Accounts.FirstOrDefault(a => a.Id == role.Id);
            Send(PacketOpcode.GS2C_RECONNECT_RES, new GS2C_Reconnection_Res { errorCode = OK });
            StartCrypt(key);
        }

        /// <summary>A manager's kick: the role's connection is told and closed.</summary>
        void Kick(C2GS_Gm_Kick_Out_Req req)
        {
            Session s;
            bool found = online.TryGetValue(req.roleId, out s) && s != this;
            if (found)
            {
                s.Send(PacketOpcode.GS2C_MANAGER_KICK_OUT, new GS2C_Manager_Kick_Out_Res { errorCode = OK });
                s.roleId = 0;
                online.Remove(req.roleId);
                s.Close();
            }
            Send(PacketOpcode.GS2C_MANAGER_KICK_OUT, new GS2C_Gm_Kick_Out_Res { errorCode = found ? OK : (int)PacketErrorCode.INVALID_ACCOUNT });
        }

        static Player_Role ToProto(Role r)
        {
            Player_Role p = new Player_Role();
            p.roleId = r.Id;
            p.roleName = r.Name;
            p.roleAvatar = r.Avatar;
            p.roleSex = r.Sex;
            p.roleLevel = r.Level;
            p.currTime = Store.Now() / 1000;
            return p;
        }
    }
}
