/*
 * Turns server responses into client state. GetReceiverData deserializes a response stream into
 * the protobuf-net type chosen by its opcode. Each public handler carries a PacketHandler
 * attribute naming the same opcode and type, and casts pak.m_object back to that type. Login-stage
 * handlers mostly forward the packet to Globals.Instance.MGSNetManager, while game-server handlers
 * write into shared singletons and static flags (MOssManager, MActorData, MMailManager,
 * GameDefines, CYReceiver, MailManager, MonkeyGameLog) that other code reads. Some handlers send
 * the next request themselves: after entering the game an OSS key is requested, the key response
 * requests the save list, and the save-list response requests pay info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.MonkeyScript;
using Assets.Scripts.data;
using java.lang;
using bririlin.unity.util;
using main;
using ProtoBuf;
using rennotia;
using UnityEngine;
using Boolean = System.Boolean;

/************************************************************************************/
/*Function       : receive data from net and execute appropriate operations.
/************************************************************************************/
public class NetReceiver : Singleton<NetReceiver>
{
    public Packet PlayerInfoChangePacket;

    private NetReceiverPublisher _mPublisher;

    /// <summary>
    /// Paging counter for the mail list, shared across successive ReceiveGetMailList calls. While
    /// it is 0, the next successful list response clears the inbox before adding mails. It is set
    /// to 1, not 0, once paging ends, so later list responses add to the inbox without clearing it.
    /// </summary>
    private int mailNumReceived;

    public NetReceiver()
    {
        _mPublisher = new NetReceiverPublisher();
    }

    /// <summary>
    /// 295 服务端之间的心跳
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_HEARTBEAT_REQ, typeof(global::rennotia.GS2C_Heartbeat_Res))]
    public void ReceiveHeartBeat(Packet pak)
    {
        GS2C_Heartbeat_Res res = (GS2C_Heartbeat_Res)pak.m_object;
        // Only the literal code 10000 is acted on; any other heartbeat code is ignored. curSerTime
        // is stored as received and then pushed into ClockTime, so both clocks hold the same
        // value.
        if(res.errorCode==10000)
        {
            Debug.LogWarning("接收到心跳包");
            Singleton<Globals>.Instance.MOssManager.CurrServerTime = res.curSerTime;
            ClockTime.SetTime(Globals.Instance.MOssManager.CurrServerTime, 10);
            // The net manager is tested through its bool conversion before the heartbeat is
            // forwarded to it.
            if ((bool) Singleton<Globals>.Instance.MGSNetManager)
            {
                Singleton<Globals>.Instance.MGSNetManager.ReceiveHeartBeat();
            }
        }
    }
        
    /// <summary>
    /// 112 check 客户端和服务段渠道
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.CHANNEL_AND_VERSION_REQ, typeof(global::rennotia.LS2C_Channel_And_Version_Res))]
	public void ReceiveCheckChannelAndVersion(Packet pak)
	{
        // Runs for every channel-and-version response whatever its errorCode; MGSNetManager
        // receives the raw packet and does its own checks.
        TalkingDataGA.CY_Event("checkversionsucess");
        Globals.Instance.MGSNetManager.ReceiveCheckChannelAndVersion(pak);
	}
        
    /// <summary>
    /// 120 第三方平台验证
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.VERIFY_SESSION_REQ, typeof(global::rennotia.LS2C_Verify_Session_Res))]
	public void ReceiveTh3PlatformVerifySession(Packet pak)
	{
	    LS2C_Verify_Session_Res info = (LS2C_Verify_Session_Res)pak.m_object;
        Debug.LogWarning("验证第三方============================="+info.errorCode);
        // Both a success and the needs-update code are forwarded to MGSNetManager, but only
        // success also logs the "reqloginsucess" event. Every other code, including the two listed
        // below, ends the handler with no further action.
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            TalkingDataGA.CY_Event("reqloginsucess");
            Globals.Instance.MGSNetManager.ReceiveTh3PlatformVerifySession(pak);
        }
        else if (info.errorCode == (int)GSErrCode.ERR_Login_Client_Needs_Update)
        {
            Globals.Instance.MGSNetManager.ReceiveTh3PlatformVerifySession(pak);
        }
        else if (info.errorCode == (int) GSErrCode.ERR_Login_No_Exit_User)
        {

        }
        else if (info.errorCode == (int) GSErrCode.ERR_Login_NotAuthorizedAccount)
        {
        }
	}
        
    /// <summary>
    /// 114 体验账号登陆服务器登录（登录会话）
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.LOGIN_CHALLENGE_REQ, typeof(global::rennotia.LS2C_Login_Challenge_Res))]
	public void ReceiveLoginChallenge(Packet pak)
	{
        // Logs the event and forwards the packet without looking at errorCode, so MGSNetManager
        // must inspect the result itself.
        TalkingDataGA.CY_Event("loginsessionone_sucess");
	    Globals.Instance.MGSNetManager.ReceiveLoginChallenge(pak);
	}
        
    /// <summary>
    /// 116 登录服务器登录会话（登录账户离线）
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.LOGIN_PROOF_REQ, typeof(global::rennotia.LS2C_Login_Proof_Res))]
	public void ReceiveLoginProof(Packet pak)
	{
        
        // Same pattern as the challenge step: the event is logged and the packet forwarded on
        // every response, whatever its code.
        TalkingDataGA.CY_Event("loginsessiontwo_sucess");
        Globals.Instance.MGSNetManager.ReceiveLoginProof(pak);
	}

    /// <summary>
    /// 122 服务器公告信息
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.ALL_GAME_BULLETIN_BOARD, typeof(global::rennotia.LS2C_Login_Game_Notify_Res))]
    public void ReceiveLoginAnnouncement(Packet pak)
    {
        LS2C_Login_Game_Notify_Res info = (LS2C_Login_Game_Notify_Res)pak.m_object;
        Debug.Log("NoticeInfo____" + info.errorCode);
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            // Bulletins are appended to the actor's existing queue, which is not cleared here, so
            // a second successful response adds its bulletins after the first set.
            System.Collections.Generic.Queue<NoticeInfo> MNoticeStr = Singleton<Globals>.Instance.MGameDataManager.MActorData.NoticeStr;
            for (int i = 0; i < info.bulletins.Count; i++)
            {
                NoticeInfo noticeInfo = new NoticeInfo();
                noticeInfo.title = info.bulletins[i].title;
                noticeInfo.content = info.bulletins[i].content;
                noticeInfo.strLink = info.bulletins[i].linkUrl;
                // linkModelId is cast straight to NoticeInfo.ELinkType, so the server's number
                // must match an enum value for the link type to be meaningful.
                noticeInfo.eType = (NoticeInfo.ELinkType)info.bulletins[i].linkModelId;
                MNoticeStr.Enqueue(noticeInfo);
            }
        }
        // Runs whatever the bulletin errorCode was. With needActivtionCode false the client enters
        // the login server with "-1". With it true and ForbidActiveCode true, it enters with
        // AllPowerfulActiveCode. With it true and ForbidActiveCode false, no enter request is sent
        // from here.
        if (ThirdPartyPlatform.needActivtionCode)
        {
            if (ThirdPartyPlatform.ForbidActiveCode)
            {
                Globals.Instance.MGSNetManager.RequestEnterLoginServer(ThirdPartyPlatform.AllPowerfulActiveCode);
            }
            else
            {
            }
        }
        else
        {
            Globals.Instance.MGSNetManager.RequestEnterLoginServer("-1");
        }
    }
        
    /// <summary>
    /// 124 登陆服务器选择服务器进入游戏
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.CONFORM_SERVER_REQ, typeof(global::rennotia.LS2C_Confirm_Server_Res))]
	public void ReceiveLoginConfirmGameServer(Packet pak)
	{
        // Forwarded without checking errorCode; MGSNetManager handles the server choice result.
        Globals.Instance.MGSNetManager.ReceiveLoginConfirmGameServer(pak);
	}
        
    /// <summary>
    /// 126 账号绑定
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.USER_BINDING_REQ, typeof(global::rennotia.LS2C_Account_Bind_Res))]
    public void ReceiveUserBinding(Packet pak)
    {
        LS2C_Account_Bind_Res info = (LS2C_Account_Bind_Res)pak.m_object;

        // Here a failed bind clears the stored login name and password, and a success leaves them
        // as they are. ReceiveUserUnbinding does the opposite.
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
        }
        else
        {
            GameDefines.Setting_LoginName = string.Empty;
            GameDefines.Setting_LoginPass = string.Empty;
        }
    }
        
    /// <summary>
    /// 128 体验账号解绑
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.USER_UNBINDING_REQ, typeof(global::rennotia.LS2C_Account_Unbind_Res))]
    public void ReceiveUserUnbinding(Packet pak)
    {
        LS2C_Account_Unbind_Res info = (LS2C_Account_Unbind_Res)pak.m_object;

        // Clears the saved credentials only when unbinding succeeds.
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            GameDefines.Setting_LoginName = string.Empty;
            GameDefines.Setting_LoginPass = string.Empty;
        }
    }
    /// <summary>
    /// 135 重连游戏服务器
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_RECONNECT_REQ, typeof(global::rennotia.GS2C_Reconnection_Res))]
    public void ReceiveReConnectGameServer(Packet pak)
    {
        GS2C_Reconnection_Res info = (GS2C_Reconnection_Res)pak.m_object;

        // StartCrypt is called before the cached request queue is flushed, so the queued requests
        // go out after the crypt call. A medal request follows the flush.
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            Globals.Instance.MGSNetManager.StartCrypt();
            Singleton<PacketManager>.Instance.SendCacheRequestQueue();
            Debug.Log("Reconnect the game server successful.");
            NetSender.Instance.RequestGetPlayMedal();
        }
        else if (info.errorCode == 10002)
        {
            CYReceiver.RealTimeError = true;
            CYReceiver.RealTimeErrorMsg = "网络不稳定,请重新连接T T";
        }
    }
        
    /// <summary>
    /// 130 注册服务器检测昵称
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.Check_Player_Name_Res, typeof(global::rennotia.GS2C_Check_Player_Name_Res))]
	public void ReceiveCheckPlayerName(Packet pak)
	{
	    // The result is cast, and no state is changed for any code.
	    GS2C_Check_Player_Name_Res info = (GS2C_Check_Player_Name_Res) pak.m_object;
    }
        
	/// <summary>
    /// 138 创建角色
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_CREATE_ROLE_REQ, typeof(global::rennotia.GS2C_Create_Player_Res))]
	public void ReceiverCreatePlayer(Packet pak)
	{
        GS2C_Create_Player_Res info = (GS2C_Create_Player_Res)pak.m_object;

        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            // A success without playerRole returns early, leaving actor data unchanged and sending
            // no creation event.
            if (info.playerRole == null)
            {
	            return;
            }
            
            // Actor data must be updated first, because the player ID, name and level read below
            // come from it.
            Globals.Instance.MGameDataManager.MActorData.UpdateFromServerData(info.playerRole);
            Debug.Log("[NetReceiver]:  Request this player necessary data 0.1");
            long playerId = Globals.Instance.MGameDataManager.MActorData.PlayerID;
            Debug.Log("[NetReceiver]:  Request this player necessary data 0.2");

            Debug.Log("[NetReceiver]:  Request this player necessary data 0.3");
            long playerid = Globals.Instance.MGameDataManager.MActorData.PlayerID;
            int playerport = Globals.Instance.MGameDataManager.MActorData.PortID;
            // Appending string.Empty turns the numeric ID and level into strings for the event
            // call. For example, ID 42 and level 1 become "42" and "1".
            TalkingDataGA.TalkingDataCreatRole(playerid + string.Empty, Globals.Instance.MGameDataManager.MActorData.BasicData.Name, Globals.Instance.MGameDataManager.MActorData.BasicData.LevelRole + string.Empty);
        }
        else
        {
            Debug.LogError("reguest error");
        }
	}
        
    /// <summary>
    /// 140 登入游戏
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ, typeof(global::rennotia.GS2C_Enter_Game_Res))]
    public void ReceiveEnterGameServer(Packet pak)
    {
        GS2C_Enter_Game_Res info = (GS2C_Enter_Game_Res)pak.m_object;

        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
	        // StartCrypt runs on every successful enter response, before the null check on
	        // playerRole, so crypt is started even when the handler returns early.
	        Globals.Instance.MGSNetManager.StartCrypt();
            
            bool isFirst = info.isFirst;
            Debug.Log("[NetReceiver]: Success In ReceiveEnterGameServer");
            if (info.playerRole == null)
            {
	            return;
            }
            
            // Actor data is filled before the OSS key and medal requests are sent. The save key
            // built in ReceiveGetScord reads PlayerID from this data.
            Globals.Instance.MGameDataManager.MActorData.UpdateFromServerData(info.playerRole);
            NetSender.Instance.RequestOssKey(-1);
            NetSender.Instance.RequestGetPlayMedal();

            // currTime is multiplied by 1000 as a long, so a large value cannot overflow int. For
            // example, 1234 becomes 1234000 before being stored and pushed to ClockTime.
            Globals.Instance.MOssManager.CurrServerTime = info.playerRole.currTime * 1000L;
            ClockTime.SetTime(Globals.Instance.MOssManager.CurrServerTime, 10);

            Debug.Log("[NetReceiver]:  Request this player necessary data 0.1");
          
            // Runs last, after actor data and server time are set.
            Globals.Instance.MGameDataManager.MActorData.LoadLocalPayData();
        }
        else if (info.errorCode == 30030)
        {
            GameDefines.isBeBanedLogin = true;
        }
    }

    /// <summary>
    /// 181 服务端保留字通知客户端被T
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.GS2C_MANAGER_KICK_OUT, typeof(global::rennotia.GS2C_Manager_Kick_Out_Res))]
    public void ReceiverManagerKickout(Packet pak)
    {
        GS2C_Manager_Kick_Out_Res info = (GS2C_Manager_Kick_Out_Res)pak.m_object;

        // A success code and the codes 30028 and 30029 each set a different real-time error
        // message. Any other code sets no message.
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            CYReceiver.RealTimeError = true;
            CYReceiver.RealTimeErrorMsg = "您已被移出服务器,请联系客服人员(30027)";
        }
        else if (info.errorCode == 30028)
        {
            CYReceiver.RealTimeError = true;
            CYReceiver.RealTimeErrorMsg = "您已被系统移出服务器,请联系客服人员(30028)";
        }
        else if (info.errorCode == 30029)
        {
            CYReceiver.RealTimeError = true;
            CYReceiver.RealTimeErrorMsg = "您已被系统移出服务器,请联系客服人员(30029)";
        }
        // Runs for every kick-out packet, whatever its code, so the kicked flag is set even when
        // no message was chosen.
        CYReceiver.IsKickOutByServer = true;
    }
        
    /// <summary>
    /// 170 服务端获取存取Key
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ, typeof(global::rennotia.GS2C_OSS_Get_Bucket_Key_Res))]
    public void ReceiveBucketKey(Packet pak)
    {
        GS2C_OSS_Get_Bucket_Key_Res info = (GS2C_OSS_Get_Bucket_Key_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            // Resets the time since the last key fetch and counts one refresh per successful
            // response, before the keys are applied.
            Globals.Instance.MOssManager.fromLastGetKeyTime = 0;
            Globals.Instance.MOssManager.resKeyFreshTime++;
            bool flag = false;
            // keyType 2 fills the upload settings and keyType 1 fills the download settings. An
            // entry with any other type changes neither, though it can still take the client-init
            // branch below.
            foreach (GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey stru in info.userBucketKeys)
            {
                if (stru.keyType == 2)
                {
                    Singleton<Globals>.Instance.MOssManager.UpdateUpLoadOssStru(stru.endpoint, stru.accessKeyId, stru.accessKeySecret, stru.securityToken);
                }
                if (stru.keyType == 1)
                {
                    Singleton<Globals>.Instance.MOssManager.UpdateDownLoadOssStru(stru.endpoint, stru.accessKeyId, stru.accessKeySecret, stru.securityToken);
                }
                // flag lets only the first entry in the list initialise the client from its
                // endpoint, whatever that entry's keyType is. Nothing is initialised when
                // UseCsharpOss is set.
                if (!flag)
                {
                    flag = true;
                    if (!GameDefines.UseCsharpOss)
                    {
                        TalkingDataGA.InitOssClient(stru.endpoint);
                    }
                }
            }

            // The save list is requested after each successful key response, including an empty
            // key list.
            NetSender.Instance.RequestGetScordList();
        }
    }

    /// <summary>
    /// 180 服务端获取存档信息
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_OSS_GET_BUCKET_REQ, typeof(global::rennotia.GS2C_OSS_Get_Bucket_Res))]
    public void ReceiveGetScord(Packet pak)
    {
        GS2C_OSS_Get_Bucket_Res info = (GS2C_OSS_Get_Bucket_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            // A null or empty bucket list takes the else branch, which marks login finished and
            // the first download as done.
            if (info.userBuckets != null && info.userBuckets.Count > 0)
            {
                foreach (GS2C_OSS_Get_Bucket_Res.UserBucket stru in info.userBuckets)
                {
                    TalkingDataGA.CY_Event("ossgetbucket_" + stru.fname + "_" + stru.gold);
                    Globals.Instance.MOssManager.UpdateScordDic(stru.operateId, stru.type, stru.objKey, stru.bucket, stru.gold, stru.fname, stru.saveTime, stru.md5);
                    // For type 1 entries, Save_Once and LastSaveDataTime are set only while they
                    // are still 0 or less. The first type 1 entry to arrive fixes them, and later
                    // responses do not overwrite them.
                    if (stru.type == 1)
                    {
                        if (OssManager.Save_Once <= 0)
                        {
                            // saveTime arrives as a string and is parsed to an int here. For
                            // example, "300" gives 300.
                            OssManager.Save_Once = JInteger.ParseInt(stru.saveTime);
                        }
                        if (OssManager.LastSaveDataTime <= 0L)   
                        {
                            OssManager.LastSaveDataTime = stru.updateTime;
                        }
                    }
                }
                // FirstDownloadSys makes the save download below run once. Once set, later
                // save-list responses only update the dictionary.
                if (!OssManager.FirstDownloadSys)
                {
                    OssManager.FirstDownloadSys = true;
                    Dictionary<int, OssManager.ScordStru> dictionary = Globals.Instance.MOssManager.GetScordList();
                    OssManager.ScordStru ss = null;

                    if (dictionary != null && dictionary.Count != 0)
                    {
                        // The loop does not stop on a match, so ss ends as the last type 1 entry
                        // the enumeration yields.
                        foreach (OssManager.ScordStru scordStru in dictionary.Values)
                        {
                            if (scordStru._type == 1)
                            {
                                ss = scordStru;
                            }
                        }
                        if (ss != null)
                        {
                            // Builds the key by concatenation. With GAME_ID "g" and PlayerID 42 it
                            // is "g_42_slotNum1001".
                            string key = string.Concat(new object[]
                            {
						        GameDefines.GAME_ID,
						        "_",
						        Globals.Instance.MGameDataManager.MActorData.PlayerID,
						        "_slotNum",
						        1001
                            });
                            int operaId = ss.operatId;
                            if (!GameDefines.UseCsharpOss)
                            {

                                // Without the C# OSS path, the Windows editor or
                                // USE_Http_Download_Store downloads by the built key over HTTP,
                                // and any other platform downloads by the entry's operatId. With
                                // UseCsharpOss set, the operatId route is always used.
                                if (Application.platform == RuntimePlatform.WindowsEditor
                                    || GameDefines.USE_Http_Download_Store)
                                {
                                    string filename = key;
                                    Assets.Scripts.data.MonkeyData.DownloadPlayerNetData(filename);
                                }

                                else
                                {
                                    Singleton<Globals>.Instance.MOssManager.DownLoadFromOss(ss.operatId);
                                }
                            }
                            else
                            {
                                Singleton<Globals>.Instance.MOssManager.DownLoadFromOss(ss.operatId);
                            }
                        }
                        else
                        {
                            // With no type 1 save, login is marked finished at once, because no
                            // download will finish it.
                            GameDefines.loginFinish = true;
                        }
                    }
                }
            }
            else
            {
                // No saves on the server means nothing to download, so login finishes and the
                // first-download gate closes.
                GameDefines.loginFinish = true;
                OssManager.FirstDownloadSys = true;
            }
             // Pay info is requested after every successful save-list response, whichever branch
             // ran.
             NetSender.Instance.Get_Player_Pay_Info_Req();

        }
    }



    /// <summary>
    /// 174 存储
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ, typeof(global::rennotia.GS2C_OSS_Put_Bucket_Res))]
    public void ReceivePutBucket(Packet pak)
    {   
        GS2C_OSS_Put_Bucket_Res info = (GS2C_OSS_Put_Bucket_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {

            // Only successful responses are passed on; failures are dropped.
            Assets.Scripts.data.MonkeyData.OnOssPutBucketRes(info);
        }
    }

    /// <summary>
    /// 178 删除存档
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ, typeof(global::rennotia.GS2C_OSS_Del_Bucket_Res))]
    public void ReceiveDelScordResult(Packet pak)
    {
        GS2C_OSS_Del_Bucket_Res info = (GS2C_OSS_Del_Bucket_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {

            // The local record is removed by operateId only after the server confirms the delete.
            Globals.Instance.MOssManager.DelOneScore(info.operateId);

        }
    }
    /// <summary>
    /// 176 存储结束
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_OSS_NOTIFY_End_REQ, typeof(global::rennotia.GS2C_OSS_Notify_End_Res))]
    public void ReceiveSaveCheckResult(Packet pak)
    {
        GS2C_OSS_Notify_End_Res info = (GS2C_OSS_Notify_End_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {     
        }
    }

    /// <summary>
    /// 118 重发货币信息
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_RECHARGE_ADD_REQ, typeof(global::rennotia.Send_Player_Role))]
	public void Receiveplayerrole(Packet pak)
	{
	    Send_Player_Role role = (Send_Player_Role)pak.m_object;
	}
        
    /// <summary>
    /// 119 第三方充值
    /// </summary>
    /// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_RECHARGE_UPDATE_STATE_REQ, typeof(global::rennotia.Send_Player_Wealth))]
	public void Receiveplayerwealth(Packet pak)
	{
		Send_Player_Wealth ss=(Send_Player_Wealth)pak.m_object;
	}
        
	[PacketHandler(PacketOpcode.GS2C_MULTIPLE_LOGIN, typeof(global::rennotia.GS2C_Multiple_Login_Res))]
    public void OnMultiplePlayerLogin(Packet pak)
    {
        Debug.LogWarning("接收到重复登录包:");
        GS2C_Multiple_Login_Res info = (GS2C_Multiple_Login_Res)pak.m_object;
        Debug.LogWarning("登录包的错误代码:"+info.errorCode);
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
            // The flag is raised only on a success code; other codes only produce the log lines.
            GameDefines.isMultiPlayerLogin = true;
        }
    }

    /// <summary>
    /// 支付下单
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.PAY_ADD_ORDER_REQ, typeof(global::rennotia.GS2C_Pay_Add_Order_Res))]
    public void ReceivePayAddOrder(Packet pak)
    {
        GS2C_Pay_Add_Order_Res info = (GS2C_Pay_Add_Order_Res)pak.m_object;
        Debug.LogWarning("返回的错误代码是"+info.errorCode);
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {

            Debug.Log("[GUIVipStore]: ReceivePayAddOrder orderId " + info.orderId);
            // The server's order ID, goods ID and extra data are passed on. Any failure raises
            // CYReceiver.PayFailed instead.
            Singleton<Globals>.Instance.MCYReceiver.GetPayOrderIDSucess(info.orderId, info.goodsId, info.extra);
        }
        else
        {
            CYReceiver.PayFailed = true;
        }
    }

    /// <summary>
    /// 支付状态同步
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.C2GS_Get_Player_Pay_Info_Req, typeof(global::rennotia.GS2C_Get_Player_Pay_Info_Res))]
    public void ReceiveGS2C_Get_Player_Pay_Info_Res(Packet pak)
    {
        GS2C_Get_Player_Pay_Info_Res info = (GS2C_Get_Player_Pay_Info_Res)pak.m_object;
        HandleErrorCode(info.errorcode);
        // The total buy count is updated first. Each goods entry is then updated with its own
        // count and the same total.
        if (info.errorcode == (int)GSErrCode.ERR_Success)
        {
            var data = Globals.Instance.MGameDataManager.MActorData;
            data.UpdatePlayerTotalBuyNum(info.totalBuyTimes);
            foreach (var item in info.payGoods)
            {
                data.UpdatePlayerShopState(item.goodRegId, item.buyTimes, info.totalBuyTimes);
            }
        }
    }
    /// <summary>
    /// 发货状态通知
    /// </summary>
    /// <param name="pak"></param>
    [PacketHandler(PacketOpcode.PAY_ND_SEND_STATUS_RES, typeof(global::rennotia.GS2C_Pay_Send_Status_Notify_Res))]
    public void ReceivePaySendStatusNotify(Packet pak)
    {
        GS2C_Pay_Send_Status_Notify_Res info = (GS2C_Pay_Send_Status_Notify_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {

            Debug.Log("[GUIVipStore]: ReceivePaySendStatusNotify orderId " + info.orderId);
            // Shop state is updated only when both errorCode and payStatus report success. A
            // success code with any other status counts as a failed payment below.
            if (info.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.SUCCESS)
            {
                var mActorData = Globals.Instance.MGameDataManager.MActorData; 
                mActorData.UpdatePlayerTotalBuyNum(info.rechargeTotalTimes);
                mActorData.UpdatePlayerShopState(info.goodRegId, info.rechargeTimes, info.rechargeTotalTimes);


                string msg = string.Empty;
                // When this is the first recharge overall, text from the first value the shop
                // dictionary enumerates is added. The loop breaks after one item only to read that
                // value.
                if (info.rechargeTotalTimes == 1)//total times ==1 
                {
                    ShopListInfo totalShopInfo=null;
                    foreach (var item in mActorData.MShopListManager.shopListDictionary.Values)
                    {
                        totalShopInfo = item;
                        break;
                    }
                    if(null!=totalShopInfo)
                    {
                        msg += "\n" + totalShopInfo.game_firstPayReward;
                    }
                }
                // When this goods item's recharge count is 1, its first-pay description is added,
                // if the goods ID is in the shop dictionary.
                if (info.rechargeTimes == 1)//单个商品的membot
                {
                    ShopListInfo shopInfo = null;
                    if(mActorData.MShopListManager.shopListDictionary.TryGetValue(info.goodRegId,out shopInfo))
                    {
                        msg += "\n" + shopInfo.game_firstPayDesc;
                    }
                }
            }
            else
            {
                // A success code whose payStatus is not SUCCESS marks the payment failed.
                CYReceiver.PayFailed = true;
            }
        }
        else
        {
            // A failed errorCode also marks the payment failed, without reading the pay fields.
            CYReceiver.PayFailed = true;
        }
        Debug.LogWarning("PAY_ND_SEND_STATUS_RES  get msg");
        // Runs whatever errorCode was: only a SUCCESS or FAIL status finishes the order, and any
        // other status leaves it open for a later notify.
        if (info.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.SUCCESS || info.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.FAIL)
        {
            Singleton<Globals>.Instance.MCYReceiver.FinishPayOrder(info.orderId);
            Debug.LogWarning("PAY_ND_SEND_STATUS_RES  do get msg  " + info.orderId);
        }
    }

	[PacketHandler(PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ, typeof(GS2C_Redeem_Code_Exchange_Res))]
	public void ReceiveDuihuanma(Packet pak)
    {
		GS2C_Redeem_Code_Exchange_Res info = (GS2C_Redeem_Code_Exchange_Res)pak.m_object;
          if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
			// Exchanged goods are appended to DuihuamaData, which is not cleared here, before
			// DuihuanmaGet is set.
			foreach (GS2C_Redeem_Code_Exchange_Res.Exchange_Goods item in info.exchangeGoods)
            {
				MonkeyGameLog.PlayerDuihuanmaGoods temp=new MonkeyGameLog.PlayerDuihuanmaGoods();
				temp.goodsID=item.goodsId;
				temp.goodsNum=item.goodsNum;
				MonkeyGameLog.DuihuamaData.Add(temp);
			}
			// DuihuanmaGet reports the result: 1 on success, 2 for a repeat exchange, 5 for any
			// other code.
			MonkeyGameLog.DuihuanmaGet=1;            
        }
		else if(info.errorCode==(int)GSErrCode.ERR_Gift_Exchange_Repeat)
		{
			MonkeyGameLog.DuihuanmaGet=2;
		}
		else
		{
			MonkeyGameLog.DuihuanmaGet=5;
		}
	}

	
	[PacketHandler(PacketOpcode.C2GS_Mail_List_Req, typeof(GS2C_Mail_List_Res))]
	public void ReceiveGetMailList(Packet pak)
	{
		GS2C_Mail_List_Res info = (GS2C_Mail_List_Res)pak.m_object;
		// The total is read before the errorCode check; it is only used on success.
		int totalnum = info.totalMailNum;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
			// The inbox is cleared only while the counter is 0, so pages after the first add to
			// the mails already in it.
			if (mailNumReceived == 0)
			{
				Globals.Instance.MMailManager.ClearBoxMail();
			}
			foreach (Mail_Proto item in info.mail)
			{
				// Each proto mail is copied field by field into a Mail, with its item list copied
				// as award items. RecvMail copies a single mail the same way.
				Mail tempmail= new Mail(item.mailId);				
				tempmail.MailType=item.mailType;
				tempmail.Name=item.title;
				tempmail.Avatar=item.admiralAvatar;
				tempmail.Text=item.context;
				tempmail.SendTime=item.sendtime;
				tempmail.IsHaveItem=item.isHaveItem;
				tempmail.IsRead=item.isRead;
				for(int i=0;i<item.items.Count;i++)
				{
					Mail.MailAwardItem tempitem=new Mail.MailAwardItem();
					tempitem.nItemAmount=item.items[i].itemNum;
					tempitem.nLogicID=item.items[i].itemId;
					tempmail.MailItemList.Add(tempitem);	
				}
				// false is passed here, while RecvMail passes true for a newly pushed mail.
				Globals.Instance.MMailManager.AddInBoxMail(tempmail, false);
			}
			// If counter times 30 is below the total, the next 30-wide range starts at that
			// product. With 45 mails, the first response (counter 0) asks for 0 to 30 and sets 1,
			// the second asks for 30 to 60 and sets 2, and the third finds 60 not below 45 and
			// sets the counter to 1.
			if (mailNumReceived*30<totalnum)
			{
				NetSender.Instance.GetMailList(mailNumReceived*30,(mailNumReceived+1)*30);
				mailNumReceived++;
			}
			else
			{
				// Paging ends here. A total of 0 ends it on the first response, after the inbox
				// has been cleared.
				mailNumReceived = 1;
			}
		}
	}

	/// <summary>
	/// read mail
	/// </summary>
	/// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_Mail_Read_Req, typeof(GS2C_Mail_Read_Res))]
	public void ReceiveReadMail(Packet pak)
	{
		GS2C_Mail_Read_Res info = (GS2C_Mail_Read_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
        }
	}
	/// <summary>
	/// send mail
	/// </summary>
	/// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_Mail_Send_Req, typeof(GS2C_Mail_Send_Res))]
	public void ReceiveSendMail(Packet pak)
	{
		GS2C_Mail_Send_Res info = (GS2C_Mail_Send_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
        }
		else if(info.errorCode==(int)GSErrCode.ERR_Admiral_Name_Not_Exist)
		{
            
		}
	}
	/// <summary>
	/// delete mail
	/// </summary>
	/// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_Mail_Delete_Req, typeof(GS2C_Mail_Delete_Res))]
	public void ReceiveDeleteMail(Packet pak)
	{
		GS2C_Mail_Delete_Res info = (GS2C_Mail_Delete_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
            Globals.Instance.MMailManager.RemoveInBoxMail(info.mailId);
        }
	}
	/// <summary>
	/// get mail item
	/// </summary>
	/// <param name="pak"></param>
	[PacketHandler(PacketOpcode.C2GS_Mail_Get_Item_Req, typeof(GS2C_Mail_Get_Item_Res))]
	public void ReceiveGetMailItem(Packet pak)
	{
		GS2C_Mail_Get_Item_Res info = (GS2C_Mail_Get_Item_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
			// A success with mailId 0 or less changes nothing. A positive ID appends the reward
			// goods, sets MailsDataGet to 1 and records the mail ID.
			if (info.mailId>0)
			{
				foreach (RewardItem item in info.items)
				{
					MailManager.PlayerMailGoods temp=new MailManager.PlayerMailGoods();
					temp.goodsID=item.itemId;
					temp.goodsNum=item.itemNum;
					// MailsData is appended to, not cleared here, so goods from several claims
					// stack up until other code clears them.
					MailManager.MailsData.Add(temp);
				}
				MailManager.MailsDataGet=1; 
				MailManager.GetMailID=info.mailId;
			}
			else
			{
                
			}
        }
		else
		{
			// Any failure code sets MailsDataGet to 2; GetMailID keeps its old value.
			MailManager.MailsDataGet=2; 
		}
	}
	
	[PacketHandler(PacketOpcode.GS2C_Mail_Recv_Res, typeof(GS2C_Mail_Recv_Res))]
	public void RecvMail(Packet pak)
	{
		GS2C_Mail_Recv_Res info=(GS2C_Mail_Recv_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{      
			
			Mail tempmail= new Mail(info.mail.mailId);				
			tempmail.MailType=info.mail.mailType;
			tempmail.Name=info.mail.title;
			tempmail.Avatar=info.mail.admiralAvatar;
			tempmail.Text=info.mail.context;
			tempmail.SendTime=info.mail.sendtime;
			tempmail.IsHaveItem=info.mail.isHaveItem;
			tempmail.IsRead=info.mail.isRead;
			for(int i=0;i<info.mail.items.Count;i++)
			{
				Mail.MailAwardItem tempitem=new Mail.MailAwardItem();
				tempitem.nItemAmount=info.mail.items[i].itemNum;
				tempitem.nLogicID=info.mail.items[i].itemId;
				tempmail.MailItemList.Add(tempitem);	
			}
			if(info.mail.mailType==2)
			{
                
                
			}
			if(info.mail.mailType==3)
			{                
			}
			// true marks the mail as newly received, and the new-mail count goes up by one for
			// each pushed mail.
			Globals.Instance.MMailManager.AddInBoxMail(tempmail,true);
			Globals.Instance.MMailManager.NewMailCount++;
		}  
	}
	
	[PacketHandler(PacketOpcode.C2GS_Mail_Get_New_Num_Req, typeof(GS2C_Mail_Get_New_Num_Res))]
	public void GetMailNum(Packet pak)
	{
		GS2C_Mail_Get_New_Num_Res info = (GS2C_Mail_Get_New_Num_Res)pak.m_object;
		if (info.errorCode == (int)GSErrCode.ERR_Success)
		{    
			// Replaces the local new-mail count with the server's number instead of adding to it.
			Globals.Instance.MMailManager.NewMailCount=info.newMailNum;     
        }
	}

	[PacketHandler(PacketOpcode.C2GS_UpdateGameData_REQ, typeof(GS2C_Redeem_Code_Exchange_Res))]
	public void ReceiveGameDataUpdate(Packet pak)
	{
		// This update response is read as the redeem-code exchange type, matching its branch in
		// GetReceiverData.
		GS2C_Redeem_Code_Exchange_Res info = (GS2C_Redeem_Code_Exchange_Res)pak.m_object;
          if (info.errorCode == (int)GSErrCode.ERR_Success)
        {			
			// Clears the waiting flag only on success; on failure the flag keeps its current
			// value.
			Assets.MonkeyScript.MonkeyMC.B_GameUpdateWaiting=false;
		}
		else
		{
		}
        
	}
	[PacketHandler(PacketOpcode.PAY_GETMEDAL_REQ, typeof(GS2C_Pay_GetMedal_Res))]
	public void ReceiveGamePayGetMedal(Packet pak)
    {
        Debug.LogWarning("获得了商品包【】【【】【】【】【】");
		global::rennotia.GS2C_Pay_GetMedal_Res info = (global::rennotia.GS2C_Pay_GetMedal_Res)pak.m_object;
          if (info.errorCode == (int)GSErrCode.ERR_Success)
        {

			// The state, VIP time, ad time and server time are copied on every successful
			// response, before the state-specific coin handling.
			MonkeyGameLog.PlayerPayDataValue.state=info.state;
			MonkeyGameLog.PlayerPayDataValue.VipTime=info.viptime;
			MonkeyGameLog.PlayerPayDataValue.AdTime=info.adtime;
		    MonkeyGameLog.PlayerPayDataValue.ServerTime = info.serTime;
			// isVip and isADRemove are set only when their time is positive, so 0 or a negative
			// value leaves the previous AppData values in place.
			if (MonkeyGameLog.PlayerPayDataValue.VipTime >0)
			{
				AppData.isVip=MonkeyGameLog.PlayerPayDataValue.VipTime;
			}
			if (MonkeyGameLog.PlayerPayDataValue.AdTime >0)
			{
				AppData.isADRemove=MonkeyGameLog.PlayerPayDataValue.AdTime;
			}
			// State 99 replaces the whole coin list: it clears coinData, then adds every coin in
			// the response.
			if (info.state==99)
			{
                Debug.LogWarning("获得了更新包【【】【】【【【】【】【【】【【【】】");
				MonkeyGameLog.PlayerPayDataValue.coinData.Clear();
				foreach (GS2C_Pay_GetMedal_Res.CoinInfo item in info.coins)
				{
					MonkeyGameLog.PlayerPayGoods tempgoods=new MonkeyGameLog.PlayerPayGoods();
					tempgoods.goodsID=item.id;
                    Debug.LogWarning("商品id是:"+item.id);
					tempgoods.goodsNum=item.num;
					tempgoods.payTime=item.payTime;
					MonkeyGameLog.PlayerPayDataValue.coinData.Add(tempgoods);
				}
			}
			else if(info.state==1)
			{
			    Debug.LogWarning("获得了奖牌包【】【】【】【】【】【】");
				// State 1 appends coins without clearing. AddCoinData is reassigned on each pass,
				// so it ends as the last coin in the response. Other states change no coin data.
				foreach (GS2C_Pay_GetMedal_Res.CoinInfo item in info.coins)
				{
					MonkeyGameLog.PlayerPayGoods tempgoods=new MonkeyGameLog.PlayerPayGoods();
					tempgoods.goodsID=item.id;
					tempgoods.goodsNum=item.num;
					tempgoods.payTime=item.payTime;
					MonkeyGameLog.PlayerPayDataValue.coinData.Add(tempgoods);		 
					MonkeyGameLog.PlayerPayDataValue.AddCoinData=tempgoods;	
				}
			}
		}
		else
		{
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Url_List_Req, typeof(GS2C_Url_List_Res))]
	public void ReceiveGetURLList(Packet pak)
	{
		GS2C_Url_List_Res info = (GS2C_Url_List_Res)pak.m_object;
        if (info.errorCode == (int)GSErrCode.ERR_Success)
        {
			// On success the URL is only logged; nothing is stored.
			Debug.LogWarning(info.url);
		}
	}

	void HandleErrorCode(int code)
	{
		if (code == (int)GSErrCode.ERR_CanNotFindThreePlatformLogin)
		{
		}
		if (code == (int)GSErrCode.ERR_ZFB_Cert_Not_Valid)
		{
		}
		if (code == (int)GSErrCode.ERR_ZFB_TimeOut)
		{
		}
		if (code == (int)GSErrCode.ERR_Pay_No_SDK)
		{
		}
		if (code == (int)GSErrCode.ERR_ModifyCoinFailed)
		{
		}
		if (code == (int)GSErrCode.ERR_Login_Third_Platform_Check_Data_Failed)
		{	      
		}
        if (code == (int)GSErrCode.ERR_Please_Update_Game_Client_App)
        {
        }
	}

     /// <summary>
    /// Gets the receiver data.
    /// </summary>
    /// <returns>The receiver data.</returns>
    public static object GetReceiverData(Stream ms, PacketOpcode pakOpcode)
    {
		// Tests opcodes in sequence and returns the first match, deserialized from the stream with
		// protobuf-net. Each branch uses the same opcode and type as a handler attribute above, so
		// the two must be changed together.
		if(pakOpcode == PacketOpcode.LOGIN_CHALLENGE_REQ)
		{
			LS2C_Login_Challenge_Res data = Serializer.Deserialize<LS2C_Login_Challenge_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.LOGIN_PROOF_REQ)
		{
			LS2C_Login_Proof_Res data = Serializer.Deserialize<LS2C_Login_Proof_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.CONFORM_SERVER_REQ)
		{
			LS2C_Confirm_Server_Res data = Serializer.Deserialize<LS2C_Confirm_Server_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.USER_BINDING_REQ)
		{
			LS2C_Account_Bind_Res data = Serializer.Deserialize<LS2C_Account_Bind_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.USER_UNBINDING_REQ)
		{
			LS2C_Account_Unbind_Res data = Serializer.Deserialize<LS2C_Account_Unbind_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.CHANNEL_AND_VERSION_REQ)
		{
			LS2C_Channel_And_Version_Res data = Serializer.Deserialize<LS2C_Channel_And_Version_Res>(ms);
			return data;
		}
			
		if(pakOpcode == PacketOpcode.VERIFY_SESSION_REQ)
		{
			LS2C_Verify_Session_Res data = Serializer.Deserialize<LS2C_Verify_Session_Res>(ms);
			return data;
		}
        
		// This opcode has an empty branch and falls through the remaining tests to the final null.
		if(pakOpcode == PacketOpcode.OPEN_GAME_REQ)
		{
		}
		
		if(pakOpcode == PacketOpcode.ALL_GAME_BULLETIN_BOARD)
		{
			LS2C_Login_Game_Notify_Res data = Serializer.Deserialize<LS2C_Login_Game_Notify_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_HEARTBEAT_REQ)
		{
			GS2C_Heartbeat_Res data = Serializer.Deserialize<GS2C_Heartbeat_Res>(ms);
			return data;
		}
        
		// Also falls through to null, like the open-game opcode.
		if(pakOpcode == PacketOpcode.NETWORK_CHECK_CONNECT)
		{
		}
		
		if(pakOpcode == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
		{
			GS2C_Enter_Game_Res data = Serializer.Deserialize<GS2C_Enter_Game_Res >(ms);
			return data;
		}
		
		if (pakOpcode == PacketOpcode.C2GS_RECONNECT_REQ)
		{
			GS2C_Reconnection_Res data = Serializer.Deserialize<GS2C_Reconnection_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.Check_Player_Name_Res)
		{
			GS2C_Check_Player_Name_Res data = Serializer.Deserialize<GS2C_Check_Player_Name_Res>(ms);
			return data;
		}
        
		if(pakOpcode == PacketOpcode.C2GS_CREATE_ROLE_REQ)
		{
			GS2C_Create_Player_Res data = Serializer.Deserialize<GS2C_Create_Player_Res>(ms);
			return data;
		}
            
		if(pakOpcode == PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ)
		{
			GS2C_OSS_Get_Bucket_Key_Res data = Serializer.Deserialize<GS2C_OSS_Get_Bucket_Key_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_OSS_GET_BUCKET_REQ)
		{
			GS2C_OSS_Get_Bucket_Res data = Serializer.Deserialize<GS2C_OSS_Get_Bucket_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ)
		{
			GS2C_OSS_Put_Bucket_Res data = Serializer.Deserialize<GS2C_OSS_Put_Bucket_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ)
		{
			GS2C_OSS_Del_Bucket_Res data = Serializer.Deserialize<GS2C_OSS_Del_Bucket_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_OSS_NOTIFY_End_REQ)
		{
			GS2C_OSS_Notify_End_Res data = Serializer.Deserialize<GS2C_OSS_Notify_End_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.GS2C_MANAGER_KICK_OUT)
		{
			GS2C_Manager_Kick_Out_Res data = Serializer.Deserialize<GS2C_Manager_Kick_Out_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_RECHARGE_ADD_REQ)
		{
			Send_Player_Role  data = Serializer.Deserialize<Send_Player_Role>(ms);
			return data;
		}
		
        if (pakOpcode == PacketOpcode.GS2C_MULTIPLE_LOGIN)
        {
            GS2C_Multiple_Login_Res data = Serializer.Deserialize<GS2C_Multiple_Login_Res>(ms);
            return data;
        }
        
        if(pakOpcode == PacketOpcode.C2GS_RECHARGE_UPDATE_STATE_REQ)
		{
			Send_Player_Wealth  data = Serializer.Deserialize<Send_Player_Wealth>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.PAY_ADD_ORDER_REQ)
		{
			GS2C_Pay_Add_Order_Res  data = Serializer.Deserialize<GS2C_Pay_Add_Order_Res>(ms);
			return data;
		}
		
		
		if(pakOpcode == PacketOpcode.PAY_ND_SEND_STATUS_RES)
		{
			GS2C_Pay_Send_Status_Notify_Res  data = Serializer.Deserialize<GS2C_Pay_Send_Status_Notify_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_Get_Player_Pay_Info_Req)
		{
			GS2C_Get_Player_Pay_Info_Res  data = Serializer.Deserialize<GS2C_Get_Player_Pay_Info_Res>(ms);
			return data;
		}

		
		if(pakOpcode == PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ)
		{
			GS2C_Redeem_Code_Exchange_Res data = Serializer.Deserialize<GS2C_Redeem_Code_Exchange_Res>(ms);
			return data;
		}
		// This opcode is read as the redeem-code exchange type, the same type
		// ReceiveGameDataUpdate casts to.
		if(pakOpcode == PacketOpcode.C2GS_UpdateGameData_REQ)
		{
			GS2C_Redeem_Code_Exchange_Res data = Serializer.Deserialize<GS2C_Redeem_Code_Exchange_Res>(ms);
			return data;
		}
		if(pakOpcode == PacketOpcode.C2GS_Mail_Send_Req)
		{
			GS2C_Mail_Send_Res data = Serializer.Deserialize<GS2C_Mail_Send_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_Mail_Delete_Req)
		{
			GS2C_Mail_Delete_Res data = Serializer.Deserialize<GS2C_Mail_Delete_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_Mail_List_Req)
		{
			GS2C_Mail_List_Res data = Serializer.Deserialize<GS2C_Mail_List_Res>(ms);
			return data;
		}
		if(pakOpcode == PacketOpcode.C2GS_Mail_Read_Req)
		{
			GS2C_Mail_Read_Res data = Serializer.Deserialize<GS2C_Mail_Read_Res>(ms);
			return data;
		}
		
		if(pakOpcode == PacketOpcode.C2GS_Mail_Get_New_Num_Req)
		{
			GS2C_Mail_Get_New_Num_Res data = Serializer.Deserialize<GS2C_Mail_Get_New_Num_Res>(ms);
			return data;
		}
        
		if(pakOpcode == PacketOpcode.GS2C_Mail_Recv_Res)
		{
			GS2C_Mail_Recv_Res data = Serializer.Deserialize<GS2C_Mail_Recv_Res>(ms);
			return data;
		}
        
		if(pakOpcode == PacketOpcode.C2GS_Mail_Get_Item_Req)
		{
			GS2C_Mail_Get_Item_Res data = Serializer.Deserialize<GS2C_Mail_Get_Item_Res>(ms);
			return data;
		}
        
		if(pakOpcode == PacketOpcode.PAY_GETMEDAL_REQ)
		{
			GS2C_Pay_GetMedal_Res data = Serializer.Deserialize<GS2C_Pay_GetMedal_Res>(ms);
			return data;
		}
        
		if(pakOpcode == PacketOpcode.C2GS_Url_List_Req)
		{
			GS2C_Url_List_Res data = Serializer.Deserialize<GS2C_Url_List_Res>(ms);
			return data;
		}
		
		// Any opcode without a branch, including the two empty ones above, returns null and leaves
		// the stream unread.
		return null;

    }
}
