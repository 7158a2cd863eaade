/*
 * Runs the game-server connection on top of NetManager. It sends heartbeats while connected,
 * reconnects when they go unanswered, and turns on packet encryption once the game server is
 * entered. It also drives login: a channel/version check leads to session verification, then an
 * SRP challenge and proof. The proof's session key is stored on the global MGSNetManager and later
 * feeds PacketCrypt in StartCrypt. A successful confirm sets m_hasLogined, which enables heartbeat
 * handling in FixedUpdate, and sends the enter-game-server request.
 */
using UnityEngine;
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Text;
using Debug = UnityEngine.Debug;

using Cryptography;


//===============================
//游戏服务器网络管理模块
//===============================
public class GSNetManager : NetManager
{
	/// <summary>
	/// RECONNECT_FAIL_LIMIT spaces restart flags between reconnect failures, HB_SEND_FAIL_LIMIT is
	/// the count of unanswered heartbeat intervals that forces a reconnect, and HB_SEND_INTERVAL is
	/// the heartbeat period in seconds.
	/// </summary>
	public static readonly int RECONNECT_FAIL_LIMIT = 2;
	public static readonly int HB_SEND_FAIL_LIMIT = 3;
	public static readonly float HB_SEND_INTERVAL = 10.0f;
	public static readonly float HB_C2GS_OVER_TIME = 5.0f;
	
	public enum GSRecommendState
	{
		Recommend = 1,
		NotRecommend = 2 ,
	}

	public enum GSLoginState
	{
		LatestLogin = 1,   //last logined server
		OnceLogin = 2,     //old server which have a player
		NeverLogin = 3,    //new server 
	};
	
	long hbSendTime = 0;
	long hbReceiveTime = 0;
	/// <summary>
	/// hbIntervalTimer accumulates Time.deltaTime between sends. hbWaitTime holds Time.time of the
	/// last received heartbeat and stays 0 until the first one arrives.
	/// </summary>
	float hbIntervalTimer = 0.0f;
	/// <summary>
	/// Reset by ReceiveHeartBeat and ReconnectServer, so it counts intervals with no reply.
	/// </summary>
	int hbSendCount = 0;		//发送次数
	float hbConnectTimer = 0.0f;
	float hbWaitTime = 0.0f;
	bool hbIsWaitTime = true;//是否统计等待时间
	
	int i;
	
	bool m_hasLogined;
	bool m_needBind;

	public bool HasEnterGS{get;set;}
	public static rennotia.LS2C_Confirm_Server_Res G_confirmLoginGameServer;
	
	private bool canGetNextMessage = true;
	public override bool BeCanGetNextMessage(){
		return canGetNextMessage;
	}
	
	public GSNetManager()
	{
		this.m_state = ConnectionState.NotConnect;
		m_sequencePacket = true;
		reconnectCount = 0;
		reconnectInterval = 0.0f;
		hbSendTime = 0;
		hbReceiveTime = 0;
		hbIntervalTimer = 0.0f;
		hbSendCount = 0;
		hbConnectTimer = 0.0f;
		HasEnterGS = false;
		isEncryptProtol = false;
	}

	//序列化，发送心跳包
	public void RequestHeartBeat()
	{
		// FixedUpdate calls this only once hbIntervalTimer has reached HB_SEND_INTERVAL, so the
		// truncated division usually adds 1 (10.02 / 10 gives 1). Three unanswered sends in a row
		// therefore reach the limit and reconnect, unless IsKickOutByServer or isMultiPlayerLogin
		// is set.
		hbSendCount += (int)(hbIntervalTimer/ HB_SEND_INTERVAL);
		if( hbSendCount >= HB_SEND_FAIL_LIMIT && !CYReceiver.IsKickOutByServer && !GameDefines.isMultiPlayerLogin)
		{
			ReconnectServer();
			Debug.Log("[HeartBeat:]The net connect is lost. will try reconnect the net.");
			return;
		}
		if(this.m_state != ConnectionState.ConnectFailed)
		{
			NetSender.Instance.RequestHeartBeat();
		}
	}
	
	//显示网络等待
	public void ShowNetWait(int code)
	{
	}
	
	
	//关闭
	public void HideNetWait(int code)
	{
	}

	public void ReceiveHeartBeat()
	{
		// Feeds the timeout check in FixedUpdate and clears the unanswered count.
		hbWaitTime = Time.time;
		hbSendCount = 0;
	}
	
	protected override void ReconnectServer()
	{
		// Drops encryption state, so packets during the new handshake go unencrypted and
		// StartCrypt builds a fresh PacketCrypt.
		base.ReconnectServer();
		hbSendCount = 0;
		HasEnterGS = false;
		isEncryptProtol = false;
		packetCrypt = null;
	}
	
	protected override void ReconnectDoneProc(ConnectionState state)
	{
		// On success, the failure count is cleared, the server is asked to resume for the stored
		// PlayerID, and ConnectErrorState moves from 1 to 2.
		if( state == ConnectionState.Connected )//重连成功
		{
			reconnectCount = 0;
			long tRoleID = Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
			NetSender.Instance.RequestReConnectGameServer( tRoleID );
			Debug.Log("[Reconnect:]Try reconnect game server is successful.");
			if(main.AppData.ConnectErrorState == 1)
			{
				main.AppData.ConnectErrorState = 2;
			}
		}
		if( state == ConnectionState.ConnectFailed || (ConnectionState)state == ConnectionState.NotConnect)//重连失败
		{
			reconnectCount ++;
			// Every second failure (2, 4, 6…) sets Is_NextFlagRestart. Only a successful reconnect
			// resets the count.
			if(reconnectCount%RECONNECT_FAIL_LIMIT == 0)
			{	
				Singleton<Globals>.Instance.Is_NextFlagRestart = true;
			}
			Debug.LogWarning("重连失败,退出游戏");
			Debug.Log("[Reconnect:]The connect request is failed.");
		}
		Debug.Log("[Reconnect:]Try reconnect game server count is "+reconnectCount);
	}
	
	public void printKey(byte[] ar)
	{
		string hashStr = string.Empty;
		for(int i = 0; i < ar.Length; i++)
		{
			hashStr += ar[i].ToString("x2");
		}
		Debug.Log(hashStr);
	}
	
	public void StartCrypt()
	{
		// Needs sessionKey, which ReceiveLoginProof sets. isEncryptProtol and packetCrypt are set
		// together here and cleared together in ReconnectServer, so OnEncrypt and OnDecrypt find
		// packetCrypt non-null once past their guard.
		HasEnterGS = true;
		isEncryptProtol = true;
		canGetNextMessage = true;
		if(packetCrypt == null)
		{
			packetCrypt = new PacketCrypt(sessionKey);
		}
	}
	
	public override void OnEncrypt(byte[] data)
	{
		if(!isEncryptProtol)
			return;
		packetCrypt.Encrypt(data,0,4);
	}
	
	public override void OnDecrypt(byte[] data)
	{
		if(!isEncryptProtol)
			return;	
		packetCrypt.Decrypt(data,0,4);
	}

	public override void FixedUpdate()
	{
		// Before the login confirm, only the base update runs: no heartbeats and no timeout check.
		if(!m_hasLogined){
			base.FixedUpdate();
			return;
		}
		
		if( IsValidate() )
		{	//以一定频率发送心跳包
			if( m_state == ConnectionState.Connected && HasEnterGS )
			{	//已经连接，则发送心跳包
				if( hbIntervalTimer >= HB_SEND_INTERVAL )
				{
					RequestHeartBeat();
					hbIntervalTimer = 0.0f;
				}
				else
				{
					hbIntervalTimer += Time.deltaTime;
				}
			}
			// Raises a real-time error once 10 * 3 * 2 = 60 seconds pass without a heartbeat
			// reply. While hbWaitTime is still 0, the check stays off.
			if(hbIsWaitTime && hbWaitTime != 0.0f && Time.time - hbWaitTime > HB_SEND_INTERVAL * HB_SEND_FAIL_LIMIT * 2)
			{
				CYReceiver.RealTimeError = true;
				CYReceiver.RealTimeErrorMsg = "等待时间超时(30023)"; 
			}
		}
		base.FixedUpdate();
	}
	
	protected override void OnPacket(Packet pak)
	{
		base.OnPacket(pak);
	}

	private void Start()
	{}

	#region Security Center

	private string m_udid = string.Empty;

	public string M_udid
	{
		get
		{
			return m_udid;
		}
	}

	public bool IsUserVerify{ get; internal set; }

	Cryptography.SecureRemotePassword srpProtocol = null;
	static readonly string sandHashKey = "SALT_PLACEHOLDER";
	
	/// <summary> Srps the session key. 密钥交换 </summary>
	/// <returns> The session key. </returns>
	public string SrpSessionKey()
	{
		// Null until RequestLoginChallenge has created srpProtocol.
		if (srpProtocol != null){
			return Cryptography.HashUtilities.ArrayToString(srpProtocol.SessionKeyRaw.getBytes());
		}
		return null;
	}

	public rennotia.LS2C_Login_Proof_Res.LoginGameServer CurrGameServer { get; set; }

	public List<rennotia.LS2C_Login_Proof_Res.LoginGameServer> AllGameServers {get; set; }


	public void SetUserMacDerivce(string userUDID)
	{
		m_udid = userUDID;
	}

	/// <summary> Gets the user mac device. </summary>
	/// <returns>The user mac device.</returns>
	public string GetUserMacDevice()
	{
		// Fills m_udid from the device identifier on first use and keeps it.
		if (m_udid.Length < 1)
		{
			m_udid = SystemInfo.deviceUniqueIdentifier;
		}
		
		return m_udid;
	}
	#endregion

	public void RequestCheckChannelAndVersion(string channel, string version, string sdkVersion)
	{
		NetSender.Instance.RequestCheckChannelAndVersion(channel, version,sdkVersion);

	}
	public void ReceiveCheckChannelAndVersion(Packet pak)
	{
		rennotia.LS2C_Channel_And_Version_Res message = (rennotia.LS2C_Channel_And_Version_Res)pak.m_object;
		// On 10000 a session verification is sent. With SDK login the bind flag is 1 only while
		// m_needBind is set, and it is cleared first so only one request carries 1. Without SDK
		// login, a fixed channel string is used.
		if (message.errorCode == 10000)
		{
			Debug.LogWarning("ReceiveCheckChannelAndVersion---" + message.errorCode);
			if (ThirdPartyPlatform.useSDKLogin)
			{
				if (m_needBind)
				{
					m_needBind = false;

					NetSender.Instance.RequestTh3PlatformVerifySession(ThirdPartyPlatform.SessionId, ThirdPartyPlatform.ChannelId, ThirdPartyPlatform.SDKVersion, 1);
				}
				else {
					NetSender.Instance.RequestTh3PlatformVerifySession(ThirdPartyPlatform.SessionId, ThirdPartyPlatform.ChannelId, ThirdPartyPlatform.SDKVersion, 0);
				}
			}
			else {
				NetSender.Instance.RequestTh3PlatformVerifySession(ThirdPartyPlatform.SessionId, "lordalix_in", ThirdPartyPlatform.SDKVersion, 0);
			}
		}
		else if (message.errorCode == 10037)
		{

			// A forced upgrade stores the download address for later use.
			if (message.isEnforceUpgrade == true)
			{
				Debug.LogWarning("客户端版本不对，强制更新");
				
				GameDefines. DownloadSkipToUrl = message.versionDownload;

			}
		}
	}
	public void ReceiveTh3PlatformVerifySession(Packet pak)
	{
		rennotia.LS2C_Verify_Session_Res message = (rennotia.LS2C_Verify_Session_Res)pak.m_object;
		if (message.errorCode == 10000)
		{
			// Both bindFlag cases store cuid as the login name and usually start the SRP
			// challenge. With bindFlag 0 two cases skip it: an empty sessionId whose dPlayerId is
			// set and whose dTypeId matches neither fixed type string, or a non-empty sessionId
			// with no fPlayerId, a dPlayerId and the in-type string.
			if (message.bindFlag == 0)
			{
				GameDefines.Setting_LoginName = message.cuid.ToString();
				ThirdPartyPlatform.UserUniqId = message.cuid;
				Debug.LogWarning("SendUserID+" + message.cuid);
				if (message.sessionId.Length <= 0)
				{

					if (message.dPlayerId.Length > 0 && message.dTypeId != "lordalix_in" && message.dTypeId != "lordalix")
					{
					}

					else if (message.dPlayerId.Length > 0)
					{         
						RequestLoginChallenge(GameDefines.Setting_LoginName, GameDefines.Setting_LoginPass);
					}
					else {

						RequestLoginChallenge(GameDefines.Setting_LoginName, GameDefines.Setting_LoginPass);
					}
				}
				else {
					if (message.fPlayerId.Length <= 0 && message.dPlayerId.Length > 0 && message.dTypeId == "lordalix_in")
					{
					}
					else {
						RequestLoginChallenge(GameDefines.Setting_LoginName, GameDefines.Setting_LoginPass);


					}
				}
			}
			else {
				GameDefines.Setting_LoginName = message.cuid.ToString();
				ThirdPartyPlatform.UserUniqId = message.cuid;
				Debug.LogWarning("SendUserID+" + message.cuid);

				RequestLoginChallenge(GameDefines.Setting_LoginName, GameDefines.Setting_LoginPass);
			}
		}
		else if (message.errorCode == 10053)
		{


		}

	}

	/// <summary> Requests the login challenge. </summary>
	/// <param name="account">登录账户 </param>
	/// <param name="password">密码 </param>
	public void RequestLoginChallenge(string account, string password)
	{
		string tmp_account = account;
		string tmp_password = password;
		
		string uiddevice = m_udid;
		
		// An empty m_udid is filled from the device identifier and kept for later calls.
		if (uiddevice.Length < 1)
		{
			m_udid = SystemInfo.deviceUniqueIdentifier;
			uiddevice = SystemInfo.deviceUniqueIdentifier;
		}
		string playPlatform = "lordalix_in";
		
		Debug.LogWarning("request challenge " + uiddevice);

		// In both branches the password is the device id, then sandHashKey, then id characters 1
		// to 3. Substring(1, 3) throws if the id has fewer than 4 characters. SDK login keeps the
		// account and uses the platform name, while otherwise the account becomes digits from the
		// id.
		if (ThirdPartyPlatform.useSDKLogin)
		{
			string sss = uiddevice.Substring(1, 3);
			tmp_password = uiddevice + sandHashKey + sss;
		
			playPlatform = ThirdPartyPlatform.PlatformName;
	
		}
		else {
			tmp_account = ParseNumberString(uiddevice);
			string sss = uiddevice.Substring(1, 3);
			tmp_password = uiddevice + sandHashKey + sss;
		}
		string tmp_password_Hash = Cryptography.HashUtilities.CalculateMD5Hash(tmp_password);
		// The SRP identity is the upper-cased account with the MD5 of the built password. The
		// request sends the account unchanged, and srpProtocol must exist before
		// ReceiveLoginChallenge runs.
		srpProtocol = new SecureRemotePassword(tmp_account.ToUpper(), tmp_password_Hash);
		NetSender.Instance.RequestLoginChallenge(tmp_account, uiddevice, playPlatform);
	}
	

	/// <summary>
	/// Copies digits in order and stops once nine are collected, since the check follows the
	/// append. For example, "ab12cd3456789012" gives "123456789". An id with no digits gets a fixed
	/// fallback.
	/// </summary>
	private string ParseNumberString(string deviceUniqueId)
	{
		StringBuilder builder = new StringBuilder();
		
		for (int i = 0; i < deviceUniqueId.Length; i++)
		{
			char c = deviceUniqueId[i];
			if (char.IsDigit(c))
			{
				builder.Append(c);
				if (builder.Length > 8)
					break;
			}
		}
		
		if (builder.Length == 0) return "188888";
		
		return builder.ToString();
	}

	/// <summary> Receives the login challenge. 密钥交换 </summary>
	/// <param name="pak">Pak.</param>
	public void ReceiveLoginChallenge(Packet pak)
	{
		rennotia.LS2C_Login_Challenge_Res message = (rennotia.LS2C_Login_Challenge_Res)pak.m_object;
		if (message.errorCode == 10000)
		{
			Debug.LogWarning(" receiveLoginChallenge ");
			
			// Leading zeros are added via AddZeroFirst before building each BigInteger. The client
			// proof M is read only after B and Salt are set, because SRP computes M from them.
			srpProtocol.PublicEphemeralValueB = new BigInteger(Cryptography.HashUtilities.AddZeroFirst(message.b));
			srpProtocol.Salt = new BigInteger(Cryptography.HashUtilities.AddZeroFirst(message.salt));
			byte[] eA = srpProtocol.PublicEphemeralValueA.getBytes();
			byte[] cM = srpProtocol.ClientSessionKeyProof_M.getBytes();
			NetSender.Instance.RequestLoginProof(eA, cM, ThirdPartyPlatform.SDKVersion, GameDefines.GAME_ID);
			
		}
		else if(message.errorCode == 10051)
		{
			// Error codes other than 10000 and 30042 clear the stored login password. 30042 sets
			// the server-full flag instead.
			GameDefines.Setting_LoginPass = string.Empty;
			
			Debug.Log("[LSNetManager]: " + message.errorCode + " In ReceiveLoginChallenge");
		}
		else if(message.errorCode == 30042)
		{
			GameDefines.MrNisServerFull = true;
		}
		else
		{
			GameDefines.Setting_LoginPass = string.Empty;
			
			Debug.Log("[LSNetManager]: " + message.errorCode + " In ReceiveLoginChallenge");
		}
	}

	public void ReceiveLoginProof(Packet pak)
	{
		rennotia.LS2C_Login_Proof_Res message = (rennotia.LS2C_Login_Proof_Res)pak.m_object;
		
		if (message.errorCode == 10000)
		{
			ThirdPartyPlatform.needActivtionCode = message.isNeedActivation;
			// When the server's M2 fails the SRP check, verification is false and no session data
			// is stored.
			srpProtocol.ServerProof = new BigInteger(Cryptography.HashUtilities.AddZeroFirst(message.m2));
			if (!srpProtocol.ServerProofValid)
			{
				IsUserVerify = false;
				GameDefines.Setting_LoginPass = string.Empty;
				Debug.Log("[LSNetManager]: server proof invalid In ReceiveLoginProof");
				return;
			}
			IsUserVerify = true;
			// The raw key goes to the global MGSNetManager for StartCrypt. It is also saved as
			// lowercase hex in MActorData.SessionKey (bytes 0x0A, 0xFF become "0aff"), which
			// RequestEnterGameServer sends.
			Singleton<Globals>.Instance.MGSNetManager.sessionKey = srpProtocol.SessionKeyRaw.getBytes();
			Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID = message.accountID;
			Singleton<Globals>.Instance.MGameDataManager.MActorData.PresentPlayerIcon = message.playerAvatar;
			Singleton<Globals>.Instance.MGameDataManager.MActorData.PresentPlayerLv = message.playerDegree;
			Singleton<Globals>.Instance.MGameDataManager.MActorData.PresentPlayerName = message.playerName;

			StringBuilder sBuilder = new StringBuilder();
			for(int i = 0; i< Singleton<Globals>.Instance.MGSNetManager.sessionKey.Length; i ++)
			{
				sBuilder.Append(Singleton<Globals>.Instance.MGSNetManager.sessionKey[i].ToString("x2"));
			}
			Singleton<Globals>.Instance.MGameDataManager.MActorData.SessionKey = sBuilder.ToString();
		}
		else if (message.errorCode == 30041)
		{
			GameDefines.isServerFull = true;
		}
		else
		{
			IsUserVerify = false;
			
			GameDefines.Setting_LoginPass = string.Empty;
			
			Debug.Log("[LSNetManager]: " + message.errorCode + " In ReceiveLoginProof");
		}
	}

	#region select System Server
	public void RequestEnterLoginServer(string actCode = "-1")
	{
		
		long playerId = Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
		// int.Parse throws if Setting_GameServerID is not numeric, before anything is sent.
		int curID = int.Parse(GameDefines.Setting_GameServerID);
		
		NetSender.Instance.RequestLoginConfirmGameServer(playerId, curID, actCode);
		
		
		
		GameDefines.Setting_ScreenQuality = 1;
		GameDefines.WriteConfigFile();
		
	}

	public void ReceiveLoginConfirmGameServer(Packet pak)
	{
		rennotia.LS2C_Confirm_Server_Res message = null;
		
		if (pak != null)
		{
			message = (rennotia.LS2C_Confirm_Server_Res)pak.m_object;
		}
		else {
			return;
		}
		
		bool showMessage = false;

		// Only 10000 sets m_hasLogined and sends the enter request. Codes 10050 and 10041 leave
		// showMessage false.
		if (message.errorCode == 10000)
		{
			m_hasLogined = true;

			Debug.Log("[LSNetManager]: before request enter ReceiveLoginConfirmGameServer");
			
			RequestEnterGameServer(ThirdPartyPlatform.LoginAdress);
			Debug.Log("[LSNetManager]: Success In ReceiveLoginConfirmGameServer");
			
			ThirdPartyPlatform.needActivtionCode = false;
		}
		else if (message.errorCode == 10050)
		{ //角色名称重复
		}
		else if (message.errorCode == 10041)
		{ //角色已创建
        }
		else {
			showMessage = true;
		}
		
		// This second check overrides the first: 10040 and 10015 suppress the message even though
		// the first chain set it.
		if (message.errorCode == 10040)
		{
			showMessage = false;
		}
		else if (message.errorCode == 10015)
		{
			//activation code error
			showMessage = false;
			
			Debug.Log("[LSNetManager]: " + message.errorCode + " In ReceiveLoginConfirmGameServer");
		}

		if (showMessage)
		{
			if (ThirdPartyPlatform.needActivtionCode)
			{
				ThirdPartyPlatform.IsInputActivtionCode = false;
			}
			Debug.Log("[LSNetManager]: " + message.errorCode + " In ReceiveLoginConfirmGameServer");
		}
	}
	#region game_pathSR

	public void RequestEnterGameServer(string ip)
	{
		// Both branches send the same request: PlayerID, the hex SessionKey, and a three-entry
		// version array ending in "0".
		if (GameDefines.UpgradCanBeUse)
		{
			string[] version = { GameDefines.ServerGameIOSAppVersion, GameDefines.ServerGameIOSDataVersion, "0" };
			NetSender.Instance.RequestEnterGameServer(Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID, Singleton<Globals>.Instance.MGameDataManager.MActorData.SessionKey, version);
		}
		else {
			string[] version = { GameDefines.ServerGameIOSAppVersion, GameDefines.ServerGameIOSDataVersion, "0" };
			NetSender.Instance.RequestEnterGameServer(Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID, Singleton<Globals>.Instance.MGameDataManager.MActorData.SessionKey, version);
		}
		
	}
	#endregion
	#endregion

}
