/*
 * Builds every client-to-server request the game sends (login, role creation, entering the game
 * server, cloud saves, payment, mail, redeem codes, logs and game-data updates) and serializes
 * those requests for the wire. Each request method fills one message object, wraps it in a Packet
 * tagged with an opcode, and passes it to Singleton<Globals>.Instance.MGSNetManager.Send.
 * GetSendData is the other half: given a Packet, it picks the message type from the opcode and
 * writes it with protobuf-net, so every opcode a method sends needs a matching branch there. Most
 * methods only read shared settings from GameDefines, ThirdPartyPlatform and the network manager.
 * RequestUserBinding also writes login settings, and SendGameData sets a waiting flag on MonkeyMC.
 * The methods do not enforce any call order themselves.
 */
using UnityEngine;
using Cryptography;
using ProtoBuf;
using System.IO;

/// <summary>
/// Only one instance exists, reached through Instance. It holds no per-request state, so each
/// method builds a fresh Packet and message on every call.
/// </summary>
public class NetSender
{
    /// <summary>
    /// Created once when the class is first used and never replaced, so Instance always returns
    /// this same object.
    /// </summary>
    private static readonly NetSender instance = new NetSender();

    /// <summary>
    /// Private so that code outside the class cannot create a second NetSender; Instance is the
    /// only way in.
    /// </summary>
    private NetSender()
    {

    }

    public static NetSender Instance
    {
        get { return instance; }
    }

    #region Heartbeat

    public float NetSenderTime = 0;
    /// <summary>
    /// Sends a heartbeat whose roleId is always the constant 6 rather than a value passed in by the
    /// caller.
    /// </summary>
    public void RequestHeartBeat()
    {
        Packet packet = new Packet();
        rennotia.C2GS_Heartbeat_Req req = new rennotia.C2GS_Heartbeat_Req();
        req.roleId = 6;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_HEARTBEAT_REQ;

        // Every sender ends with this hand-off. The Packet pairs the message with its opcode, and
        // GetSendData later chooses the serializer from m_packetType alone, so the opcode and the
        // message type must match.
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    #endregion

    #region Explore

    public void Explore_Start_Req()
    {
    }

    public void Explore_Manual_Req()
    {
    }

    public void Explore_Auto_Req(int startExploreId, int endExploreId)
    {
    }

    public void Explore_Skip_Req()
    {
    }

    public void Explore_Skip_Cost_Req()
    {
    }

    public void Explore_Refresh_Req()
    {
    }

    #endregion

    #region Login
    /// <summary>
    /// Checks channel and version. The caller supplies the channel, version and SDK strings; the
    /// device ID comes from the network manager, the system from ThirdPartyPlatform and the game ID
    /// from GameDefines.GAME_ID.
    /// </summary>
    [PacketSequence(PacketOpcode.CHANNEL_AND_VERSION_REQ, true, false)]
    public void RequestCheckChannelAndVersion(string channelId, string versionNum, string sdkVersion)
    {
        // CY_Event is called with a fixed tag before the request is built. The login steps use
        // "checkversion", "reqlogin", "loginsessionone" and "loginsessiontwo" in turn.
        TalkingDataGA.CY_Event("checkversion");
        Packet packet = new Packet();
        rennotia.C2LS_Channel_And_Version_Req req = new rennotia.C2LS_Channel_And_Version_Req();
        req.deviceUniqueID = Singleton<Globals>.Instance.MGSNetManager.GetUserMacDevice();
        req.channelId = channelId;
        req.versionNum = versionNum;
        req.sdkVersion = sdkVersion;
        req.system = ThirdPartyPlatform.System;
        req.gameId = GameDefines.GAME_ID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.CHANNEL_AND_VERSION_REQ;

        Debug.Log("send check channelandversion ");
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Verifies a session. The platform parameter is stored as channelId and _flag as bindFlag, and
    /// the device ID, promotion channel, verifyId and system are filled in from shared state.
    /// </summary>
    [PacketSequence(PacketOpcode.VERIFY_SESSION_REQ, true, false)]
    public void RequestTh3PlatformVerifySession(string seesionId,string platform,string sdkVersion,int _flag)
    {
        TalkingDataGA.CY_Event("reqlogin");
        Packet packet = new Packet();
        rennotia.C2LS_Verify_Session_Req req = new rennotia.C2LS_Verify_Session_Req();
        req.deviceUniqueID = Singleton<Globals>.Instance.MGSNetManager.GetUserMacDevice();
        req.sessionId = seesionId;
        req.channelId = platform;
        req.gameId = GameDefines.GAME_ID;
        req.pmtChannelId = ThirdPartyPlatform.ChannelID_Long; 
        req.sdkVersion = sdkVersion;
        req.system = ThirdPartyPlatform.System;
        // PresentServerID is parsed with StrParser.ParseDecInt, with 0 as the second argument.
        // RequestLoginProof instead uses int.Parse on a different setting.
        int serverID = StrParser.ParseDecInt(Singleton<Globals>.Instance.MGameDataManager.MActorData.PresentServerID, 0);
        req.serverId       = serverID;
        req.verifyId = ThirdPartyPlatform.verifyId;
        req.bindFlag = _flag;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.VERIFY_SESSION_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    // 登录挑战请求
    [PacketSequence(PacketOpcode.LOGIN_CHALLENGE_REQ, true,false)]
    public void RequestLoginChallenge(string account, string deviceUniqueId, string cooperateId)
    {
        // Starts the login challenge. Unlike the other login requests, the device ID and cooperate
        // ID come from the caller, not from the network manager.
        TalkingDataGA.CY_Event("loginsessionone");
        Packet packet = new Packet();
        rennotia.C2LS_Login_Challenge_Req req = new rennotia.C2LS_Login_Challenge_Req();
        req.accountName = account;
        req.deviceUniqueID = deviceUniqueId;
        req.cooperateID = cooperateId;
        req.pmtChannelId = ThirdPartyPlatform.ChannelID_Long;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.LOGIN_CHALLENGE_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Sends the login proof. The byte arrays a and m1 are stored unchanged, and gameId comes from
    /// the gameID parameter rather than from GameDefines.GAME_ID.
    /// </summary>
    [PacketSequence(PacketOpcode.LOGIN_PROOF_REQ, true,false)]
    public void RequestLoginProof(byte[] a, byte[] m1, string sdkVersion, int gameID)
    {
        TalkingDataGA.CY_Event("loginsessiontwo");
        Packet packet = new Packet();
        rennotia.C2LS_Login_Proof_Req req = new rennotia.C2LS_Login_Proof_Req();
        req.a = a;
        req.m1 = m1;
        req.sdkVersion = sdkVersion;
        // int.Parse throws on a null or non-numeric Setting_GameServerID, so this method fails
        // before Send unless that setting holds an integer such as "12".
        req.serverId = int.Parse( GameDefines.Setting_GameServerID );
        req.gameId = gameID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.LOGIN_PROOF_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Confirms the chosen game server. When the caller leaves out actCode, the request carries the
    /// default string "-1". The distribution channel comes from ThirdPartyPlatform.ChannelId.
    /// </summary>
    [PacketSequence(PacketOpcode.CONFORM_SERVER_REQ, true,false)]
    public void RequestLoginConfirmGameServer(long accountId, int serverId, string actCode="-1")
    {
        Packet packet = new Packet();
        rennotia.C2LS_Confirm_Server_Req req = new rennotia.C2LS_Confirm_Server_Req();
        req.accountID = accountId;
        req.serverID = serverId;
        req.gameId = GameDefines.GAME_ID;
        req.distributeChannelID = ThirdPartyPlatform.ChannelId;
        req.activationCode = actCode; //清缓存后应该为"-1"
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.CONFORM_SERVER_REQ;
        Debug.Log("[NetSenders]: call  ReceiveLoginConfirmGameServer");
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Binds an account. Before the request is built, the account name and plain password are
    /// written into GameDefines.Setting_LoginName and Setting_LoginPass, so they are updated even
    /// if the server later rejects the binding.
    /// </summary>
    [PacketSequence(PacketOpcode.USER_BINDING_REQ, true,false)]
    public void RequestUserBinding(string account, string password)
    {
        GameDefines.Setting_LoginName = account;
        GameDefines.Setting_LoginPass = password;
        string cooperator = "<PASSWORD_SALT>";
        // The request carries only this digest, never the plain password. The digest is the MD5 of
        // the password with the cooperator string appended, for example password "abc" hashed as
        // "abc" followed by that string.
        string md5 = HashUtilities.CalculateMD5Hash(password + cooperator);
        // The device ID is taken from M_udid as it stands. RequestUserUnbinding fills it in when
        // it is empty, but this method does not.
        string deviceId = Singleton<Globals>.Instance.MGSNetManager.M_udid ;
        string cooperateID = "cy";
        deviceId += string.Empty;
        cooperateID = ("cy");

        Packet packet = new Packet();
        rennotia.C2LS_Account_Bind_Req req = new rennotia.C2LS_Account_Bind_Req();
        req.accountName = account;
        req.password = md5;
        req.deviceUniqueID = deviceId;
        req.cooperateID = cooperateID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.USER_BINDING_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Unbinds an account. The device ID and the account name are both filled in from the device
    /// identifier when they are missing.
    /// </summary>
    [PacketSequence(PacketOpcode.USER_UNBINDING_REQ, true,false)]
    public void RequestUserUnbinding(string account)
    {
        string deviceId = Singleton<Globals>.Instance.MGSNetManager.M_udid;
        // M_udid must not be null, because Length would throw. An empty value is replaced by
        // SystemInfo.deviceUniqueIdentifier, and that value is also stored back on the network
        // manager for later requests.
        if (deviceId.Length < 1)
        {
            Singleton<Globals>.Instance.MGSNetManager.SetUserMacDerivce(SystemInfo.deviceUniqueIdentifier);
            deviceId = SystemInfo.deviceUniqueIdentifier;
        }
        string cooperateId = "cy";
        // A null or empty account falls back to the device ID, so the unbind request is then keyed
        // by device alone.
        if (string.IsNullOrEmpty(account))
        {
            account = deviceId;
        }
        deviceId += string.Empty;
        cooperateId = ("cy");
        Packet packet = new Packet();
        rennotia.C2LS_Account_Unbind_Req req = new rennotia.C2LS_Account_Unbind_Req();
        req.accountName = account;
        req.deviceUniqueID = deviceId;
        req.cooperateID = cooperateId;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.USER_UNBINDING_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Asks the game server to reconnect with the given role ID.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_RECONNECT_REQ, true, false)]
    public void RequestReConnectGameServer(long roleID)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Reconnection_Req req = new rennotia.C2GS_Reconnection_Req();
        req.roleId = roleID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_RECONNECT_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    #endregion

    #region Create Player
    /// <summary>
    /// Checks whether a role name is already taken. Check_Player_Name_Res appears in the attribute,
    /// as the packet type, and in the GetSendData branch that serializes
    /// C2GS_Check_Player_Name_Req, so all three must change together.
    /// </summary>
    [PacketSequence(PacketOpcode.Check_Player_Name_Res, true,false)]
    public void RequestCheckRandomNameRepeat(string name)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Check_Player_Name_Req req = new rennotia.C2GS_Check_Player_Name_Req();
        req.roleName = name;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.Check_Player_Name_Res;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Creates a role from the name, avatar name and gender (sent as roleSex), together with the
    /// platform device token.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_CREATE_ROLE_REQ, true, true)]
    public void RequestCreatePlayer(string roleName, int gender, int countryID, string avatarName)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Create_Player_Req req = new rennotia.C2GS_Create_Player_Req();
        req.deviceToken = ThirdPartyPlatform.DeviceToken;
        req.roleName = roleName;
        req.roleAvatar = avatarName;
        req.roleSex = gender;

        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_CREATE_ROLE_REQ;

        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    #endregion

    #region EnterGameServer
    //进入游戏服务器
    [PacketSequence(PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ, true, true)]
    public void RequestEnterGameServer(long roleID, string sessionKey, string[] nodeVersion)
    {
        // Enters the game server. It sends the role ID, the game ID, the device token and one node
        // entry per version string.
        Debug.Log("[NetSender]: RequestEnterGameServer Begin send");

        Packet packet = new Packet();
        rennotia.C2GS_Enter_Game_Req req = new rennotia.C2GS_Enter_Game_Req();
        req.roleId     = (long)roleID;
        req.gameId     = GameDefines.GAME_ID;
        req.deviceToken  = ThirdPartyPlatform.DeviceToken;
        // The list is cleared first so that it holds only the entries added below. Each entry's
        // nodeId is the array index: ["1.0", "1.2"] becomes (0, "1.0") and (1, "1.2"). A null
        // nodeVersion throws at Length.
        req.nodeList.Clear();
        for (int i = 0; i < nodeVersion.Length; i++)
        {
            rennotia.C2GS_Enter_Game_Req.node node = new rennotia.C2GS_Enter_Game_Req.node();
            node.nodeId = i;
            node.version = nodeVersion[i];
            req.nodeList.Add(node);
        }
        // deviceModel is always 0 here, and the log line that follows records it.
        req.deviceModel = 0;
        Debug.Log("[NetSender]: RequestEnterGameServer req.deviceModel is " + req.deviceModel);
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
        Debug.Log("[NetSender]: RequestEnterGameServer End send");
    }

    #endregion

    #region Scord

    /// <summary>
    /// Requests a bucket key of the given keyType.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ, true,false)]
    public void RequestOssKey(int keyType)
    {
        Packet packet = new Packet();
        rennotia.C2GS_OSS_Get_Bucket_Key_Req req = new rennotia.C2GS_OSS_Get_Bucket_Key_Req();
        req.keyType = keyType;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    /// <summary>
    /// Requests the save list. The message carries no fields; the opcode alone selects the request.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_OSS_GET_BUCKET_REQ, true, false)]
    public void RequestGetScordList()
    {
        Packet packet = new Packet();
        rennotia.C2GS_OSS_Get_Bucket_Req req = new rennotia.C2GS_OSS_Get_Bucket_Req();
        
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_OSS_GET_BUCKET_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    /// <summary>
    /// Uploads save metadata: file name, object key, gold, save time string, type and buffer index,
    /// all copied as given.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ, true, false)]
    public void RequestSaveScord(string fileName, string scordName, long gold, string gameTime, int _type, int index)
    {
        Packet packet = new Packet();
        rennotia.C2GS_OSS_Put_Bucket_Req req = new rennotia.C2GS_OSS_Put_Bucket_Req();
        req.fname = fileName;
        req.objKey = scordName;
        req.gold = gold;
        req.saveTime = gameTime;
        req.type = _type;
        req.bufIndex = index;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    /// <summary>
    /// Reports the end of a save operation, sending its operateId, result code and MD5 string.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_OSS_NOTIFY_End_REQ, true, false)]
    public void RequestCheckSaveResult(int operateId, int result, string md5)
    {
        Packet packet = new Packet();
        rennotia.C2GS_OSS_Notify_End_Req req = new rennotia.C2GS_OSS_Notify_End_Req();
        req.operateId = operateId;
        req.result = result;
        req.md5 = md5;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_OSS_NOTIFY_End_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    /// <summary>
    /// Deletes the save identified by operateId.
    /// </summary>
    [PacketSequence(PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ, true, false)]
    public void RequestDelScord(int operateId)
    {
        Packet packet = new Packet();
        rennotia.C2GS_OSS_Del_Bucket_Req req = new rennotia.C2GS_OSS_Del_Bucket_Req();
        req.operateId = operateId;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    #endregion
    #region Payment

	/// <summary>
	/// Creates a payment order. The quantity is always 1 and the remark always empty; extra comes
	/// from ThirdPartyPlatform.ChannelPayParam.
	/// </summary>
	public void RequestPayAddOrder(string goodsID,string Paychnl,string loginChannel)
	{
		Packet packet = new Packet();
        rennotia.C2GS_Pay_Add_Order_Req req = new rennotia.C2GS_Pay_Add_Order_Req();
        req.goodId = goodsID;
        req.goodNumber = 1;
        // The pay channel arrives as a string and is converted with ParseDecInt, with 0 as the
        // second argument, because the message field is numeric.
        req.channel = StrParser.ParseDecInt(Paychnl,0);
        req.remark = string.Empty;
		req.publishChannel = loginChannel;
		req.extra = ThirdPartyPlatform.ChannelPayParam;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.PAY_ADD_ORDER_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
	}
	
	/// <summary>
	/// Sends a medal request with no fields.
	/// </summary>
	public void RequestGetPlayMedal()
	{
         Packet packet = new Packet();
        rennotia.C2GS_Pay_GetMedal_Req req = new rennotia.C2GS_Pay_GetMedal_Req();
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.PAY_GETMEDAL_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
	}

	/// <summary>
	/// Requests the player's payment info; the message has no fields.
	/// </summary>
	public void Get_Player_Pay_Info_Req()
	{
        Packet packet = new Packet();
        rennotia.C2GS_Get_Player_Pay_Info_Req req = new rennotia.C2GS_Get_Player_Pay_Info_Req();
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Get_Player_Pay_Info_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
	}

	/// <summary>
	/// Confirms a completed store purchase. _AppleOrGoogle becomes payFlag, and the package name,
	/// token and signature go into the g-prefixed fields.
	/// </summary>
	public void SendServer_PaySucess(string _channelID,string _packageName, string _productID, string _token,string _Signature, string _appReceipt,int _AppleOrGoogle,string orderID)
	{
		Packet packet = new Packet();
        rennotia.C2GS_Pay_Order_Confirm_Notify_Req req = new rennotia.C2GS_Pay_Order_Confirm_Notify_Req();
        req.channelId = _channelID;
        req.productId = _productID;
        req.gPackageName = _packageName;
        req.gPurchaseToken = _token;
        req.gSignature = _Signature;
        req.appReceipt = _appReceipt;//iOS平台时候需要的
		req.payFlag = _AppleOrGoogle;
		req.orderId = orderID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.PAY_ORDER_CONFIRM_NOTIFY_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
	}
    #endregion
	
    /// <summary>
    /// Sends a log entry whose type travels as text and whose body is passed through unchanged.
    /// </summary>
    public void SendMdDataReq(int type, string logBodydata)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Md_Log_Req req = new rennotia.C2GS_Md_Log_Req();
        // Appending string.Empty turns the int into its decimal text, so type 3 becomes "3".
        req.logType = type + string.Empty;
        req.logBody = logBodydata;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Md_Log_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    #region Exchange
    /// <summary>
    /// Sends a redeem code exactly as the caller gives it.
    /// </summary>
    public void SendDuihuanma(string Duihuanma)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Redeem_Code_Exchange_Req req = new rennotia.C2GS_Redeem_Code_Exchange_Req();
        req.redeemCode = Duihuanma;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    #endregion


    #region Email

    /// <summary>
    /// Mail type values. SendMail takes a plain int, so callers cast these values, and other
    /// numbers pass through unchecked.
    /// </summary>
    public enum SENDMAIL_TYPE
    {
        other_email = 0,
        army_Email = 13, //军团发送邮件
    }

    /// <summary>
    /// Requests mail in the from..to range; both bounds are sent unchanged.
    /// </summary>
    public void GetMailList(int fromNum, int toNum)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_List_Req req = new rennotia.C2GS_Mail_List_Req();
        req.from = fromNum;
        req.to = toNum;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_List_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Marks the mail with the given ID as read.
    /// </summary>
    public void ReadMail(long nMailID)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_Read_Req req = new rennotia.C2GS_Mail_Read_Req();
        req.mailId = nMailID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_Read_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Sends mail to a role by name, with the text and the mail type as an int.
    /// </summary>
    public void SendMail(string sRecvRoleName, string sContext, int email_type)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_Send_Req req = new rennotia.C2GS_Mail_Send_Req();
        req.recvRoleName = sRecvRoleName;
        req.context = sContext;
        req.mailType = email_type;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_Send_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Deletes the mail with the given ID.
    /// </summary>
    public void DeleteMail(long nMailID)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_Delete_Req req = new rennotia.C2GS_Mail_Delete_Req();
        req.mailId = nMailID;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_Delete_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Collects attachments from a mail. getFirst defaults to true, which selects doType 1; false
    /// selects doType 2.
    /// </summary>
    public void GetMailItem(long nMailID,bool getFirst = true)
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_Get_Item_Req  req = new rennotia.C2GS_Mail_Get_Item_Req();
        req.mailId = nMailID;
        if (getFirst)
        {
            req.doType = 1;     //提取合成类附件的首个附件
        }
        else
        {
            req.doType = 2;     //一键提取，提取附件栏里的剩余附件
        }
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_Get_Item_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    /// <summary>
    /// Asks for the new-mail count; the message has no fields.
    /// </summary>
    public void GetMailState()
    {
        Packet packet = new Packet();
        rennotia.C2GS_Mail_Get_New_Num_Req req = new rennotia.C2GS_Mail_Get_New_Num_Req();
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Mail_Get_New_Num_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }

    #endregion

    #region OnLine Exchange

    /// <summary>
    /// Requests the URL list, always with from and to both set to 1.
    /// </summary>
    public void RequestGetURLList()
    {
        Packet packet = new Packet();
        rennotia.C2GS_Url_List_Req req = new rennotia.C2GS_Url_List_Req();
        req.from = 1;
        req.to = 1;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_Url_List_Req;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
    }
    #endregion

    #region GameUpdate

    /// <summary>
    /// Sends a game-data update. The patch and ext node bytes are packed into one buffer, which is
    /// then compressed, while each node's index and len go into their own lists. Remove nodes send
    /// only index and len. All three lists must be non-null.
    /// </summary>
    public void SendGameData(int flag,bool needSend,byte[] sendbytes,int len, System.Collections.Generic.List<Assets.MonkeyScript.MonkeyMC.PatchNode> PatchNodeList ,System.Collections.Generic.List<Assets.MonkeyScript.MonkeyMC.PatchNode> ExtNodeList, System.Collections.Generic.List<Assets.MonkeyScript.MonkeyMC.PatchNode> RemoveNodeList)
    {
        Packet packet = new Packet();
        rennotia.C2GS_UpdateGameData_Req req = new rennotia.C2GS_UpdateGameData_Req();
        // operateId is always 1 for this request.
        req.operateId = 1;
        // The MD5 is taken over sendbytes whether or not needSend is true, so the hash is sent
        // even when the data itself is not.
        req.md5 = DataHelper.GetMD5HashFromByteArry(sendbytes);
        req.flg = flag;
        req.msgLen = len;
        // msgLen keeps the caller's len unless the bytes are actually attached. In that case it
        // becomes the real array length: len 0 with a 512-byte array sends 512.
        if (needSend && sendbytes != null)
        {
            req.msgLen = sendbytes.Length;
            req.msgData = sendbytes;
        }
        // PatchNodeLen adds up every patch and ext node len, so the buffer fits both groups
        // exactly. For example, patch lens 3 and 2 plus ext len 4 give 9.
        int PatchNodeLen = 0;
        int curPos = 0;
        //计算Patch节点的大小
        for (int i = 0; i < PatchNodeList.Count; i++)
        {
            
            PatchNodeLen += PatchNodeList[i].len;
        }
        for(int i = 0; i < ExtNodeList.Count; i++)
        {
            PatchNodeLen += ExtNodeList[i].len;
        }
        int totalLen = PatchNodeLen;
        // The combined buffer starts uncompressed. It is filled in place and swapped for its
        // compressed form before sending.
        req.patchLzmaData = new byte[totalLen];
                          
        // Patch bytes are copied first. Using the example above, they fill positions 0-2 and 3-4.
        // Only lens are recorded, not offsets, so list order fixes each node's position in the
        // buffer.
        for (int i = 0; i < PatchNodeList.Count; i++)
        {
            rennotia.C2GS_UpdateGameData_Req.PatchNode patchNode = new rennotia.C2GS_UpdateGameData_Req.PatchNode();
            patchNode.index = PatchNodeList[i].index;
            patchNode.len = PatchNodeList[i].len;
            // Each bytesPatch must hold at least len bytes, or the copy throws
            // IndexOutOfRangeException.
            for (int j = 0; j < patchNode.len; j++)
            {
                req.patchLzmaData[curPos] = PatchNodeList[i].bytesPatch[j];
                curPos++;
            }
            req.patchData.Add(patchNode);
        }

        // curPos carries on from the patch loop, so ext bytes follow directly after the patch
        // bytes, at positions 5-8 in the example.
        for (int i = 0; i < ExtNodeList.Count; i++)
        {
            rennotia.C2GS_UpdateGameData_Req.PatchNode patchNode = new rennotia.C2GS_UpdateGameData_Req.PatchNode();
            patchNode.index = ExtNodeList[i].index;
            patchNode.len = ExtNodeList[i].len;
            for (int j = 0; j < patchNode.len; j++)
            {
                req.patchLzmaData[curPos] = ExtNodeList[i].bytesPatch[j];
                curPos++;
            }
            req.extData.Add(patchNode);
        }

        // A remove node's len is copied, but its bytes are never read.
        for (int i = 0; i < RemoveNodeList.Count; i++)          //Remove节点没有记录具体值
        {
            rennotia.C2GS_UpdateGameData_Req.PatchNode patchNode = new rennotia.C2GS_UpdateGameData_Req.PatchNode();
            patchNode.index = RemoveNodeList[i].index;
            patchNode.len = RemoveNodeList[i].len;
            req.removeData.Add(patchNode);
        }

        byte[] packData = null;        
        // The compressed output replaces patchLzmaData, so the wire carries only the compressed
        // form.
        packData = CompressioManager.Instance.CompressionMemoryData(req.patchLzmaData);
        req.patchLzmaData = packData;
        packet.m_object = req;
        packet.m_packetType = PacketOpcode.C2GS_UpdateGameData_REQ;
        Singleton<Globals>.Instance.MGSNetManager.Send(packet);
        // The waiting flag is set after Send returns, marking that an update request is now
        // outstanding.
        Assets.MonkeyScript.MonkeyMC.B_GameUpdateWaiting = true;
    }
    #endregion

    /// <summary>
    /// Writes the packet's message into ms and returns true. It returns false, writing nothing, for
    /// opcodes that have no message here and for any opcode it does not recognise.
    /// </summary>
    public static bool GetSendData(MemoryStream ms, Packet pak)
    {
        // Each branch casts m_object with "as" to the type linked to the opcode. A message of
        // another type becomes null rather than throwing at the cast.
        if (pak.m_packetType == PacketOpcode.LOGIN_CHALLENGE_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Login_Challenge_Req>(ms, pak.m_object as rennotia.C2LS_Login_Challenge_Req);
        }
        else if (pak.m_packetType == PacketOpcode.LOGIN_PROOF_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Login_Proof_Req>(ms, pak.m_object as rennotia.C2LS_Login_Proof_Req);
        }
        else if (pak.m_packetType == PacketOpcode.CONFORM_SERVER_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Confirm_Server_Req>(ms, pak.m_object as rennotia.C2LS_Confirm_Server_Req);
        }
        else if (pak.m_packetType == PacketOpcode.USER_BINDING_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Account_Bind_Req>(ms, pak.m_object as rennotia.C2LS_Account_Bind_Req);
        }
        else if (pak.m_packetType == PacketOpcode.USER_UNBINDING_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Account_Unbind_Req>(ms, pak.m_object as rennotia.C2LS_Account_Unbind_Req);
        }
        else if (pak.m_packetType == PacketOpcode.CHANNEL_AND_VERSION_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Channel_And_Version_Req>(ms, pak.m_object as rennotia.C2LS_Channel_And_Version_Req);
        }
        else if (pak.m_packetType == PacketOpcode.VERIFY_SESSION_REQ)
        {
            Serializer.Serialize<rennotia.C2LS_Verify_Session_Req>(ms, pak.m_object as rennotia.C2LS_Verify_Session_Req);
        }
        else if (pak.m_packetType == PacketOpcode.OPEN_GAME_REQ)
        {
            // OPEN_GAME_REQ, ALL_GAME_BULLETIN_BOARD, NETWORK_CHECK_CONNECT, C2GS_RECHARGE_ADD_REQ
            // and GS2C_MULTIPLE_LOGIN all take these early false returns, so nothing is serialized
            // for them.
            return false;
        }
        else if (pak.m_packetType == PacketOpcode.ALL_GAME_BULLETIN_BOARD)
        {
            return false;
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_HEARTBEAT_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Heartbeat_Req>(ms, pak.m_object as rennotia.C2GS_Heartbeat_Req);
        }
        else if (pak.m_packetType == PacketOpcode.NETWORK_CHECK_CONNECT)
        {
            return false;
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_RECONNECT_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Reconnection_Req>(ms, pak.m_object as rennotia.C2GS_Reconnection_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Enter_Game_Req>(ms, pak.m_object as rennotia.C2GS_Enter_Game_Req);
        }
        else if (pak.m_packetType == PacketOpcode.Check_Player_Name_Res)
        {
            Serializer.Serialize<rennotia.C2GS_Check_Player_Name_Req>(ms, pak.m_object as rennotia.C2GS_Check_Player_Name_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_CREATE_ROLE_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Create_Player_Req>(ms, pak.m_object as rennotia.C2GS_Create_Player_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_OSS_Get_Bucket_Key_Req>(ms, pak.m_object as rennotia.C2GS_OSS_Get_Bucket_Key_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_OSS_GET_BUCKET_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_OSS_Get_Bucket_Req>(ms, pak.m_object as rennotia.C2GS_OSS_Get_Bucket_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_OSS_Put_Bucket_Req>(ms, pak.m_object as rennotia.C2GS_OSS_Put_Bucket_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_OSS_Del_Bucket_Req>(ms, pak.m_object as rennotia.C2GS_OSS_Del_Bucket_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_OSS_NOTIFY_End_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_OSS_Notify_End_Req>(ms, pak.m_object as rennotia.C2GS_OSS_Notify_End_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_RECHARGE_ADD_REQ)
        {
            return false;
        }
        else if (pak.m_packetType == PacketOpcode.GS2C_MULTIPLE_LOGIN)
        {
            return false;
        }
        else if (pak.m_packetType == PacketOpcode.PAY_ADD_ORDER_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Pay_Add_Order_Req>(ms, pak.m_object as rennotia.C2GS_Pay_Add_Order_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Get_Player_Pay_Info_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Get_Player_Pay_Info_Req>(ms, pak.m_object as rennotia.C2GS_Get_Player_Pay_Info_Req);
        }
        else if (pak.m_packetType == PacketOpcode.PAY_ORDER_CONFIRM_NOTIFY_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Pay_Order_Confirm_Notify_Req>(ms, pak.m_object as rennotia.C2GS_Pay_Order_Confirm_Notify_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Md_Log_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Md_Log_Req>(ms, pak.m_object as rennotia.C2GS_Md_Log_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Redeem_Code_Exchange_Req>(ms, pak.m_object as rennotia.C2GS_Redeem_Code_Exchange_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_UpdateGameData_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_UpdateGameData_Req>(ms, pak.m_object as rennotia.C2GS_UpdateGameData_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_Send_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_Send_Req>(ms, pak.m_object as rennotia.C2GS_Mail_Send_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_Delete_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_Delete_Req>(ms, pak.m_object as rennotia.C2GS_Mail_Delete_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_List_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_List_Req>(ms, pak.m_object as rennotia.C2GS_Mail_List_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_Read_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_Read_Req>(ms, pak.m_object as rennotia.C2GS_Mail_Read_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_Get_New_Num_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_Get_New_Num_Req>(ms, pak.m_object as rennotia.C2GS_Mail_Get_New_Num_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Mail_Get_Item_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Mail_Get_Item_Req>(ms, pak.m_object as rennotia.C2GS_Mail_Get_Item_Req);
        }
        else if (pak.m_packetType == PacketOpcode.PAY_GETMEDAL_REQ)
        {
            Serializer.Serialize<rennotia.C2GS_Pay_GetMedal_Req>(ms, pak.m_object as rennotia.C2GS_Pay_GetMedal_Req);
        }
        else if (pak.m_packetType == PacketOpcode.C2GS_Url_List_Req)
        {
            Serializer.Serialize<rennotia.C2GS_Url_List_Req>(ms, pak.m_object as rennotia.C2GS_Url_List_Req);

        }
        else
        {
            // Any opcode not listed above ends here. A new request method therefore needs its own
            // branch, or its packet is never serialized.
            return false;
        }
        // Reached only after one of the serialize branches has written to ms.
        return true;
    }
}
