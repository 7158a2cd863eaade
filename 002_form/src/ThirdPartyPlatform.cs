using UnityEngine;

/// <summary>
/// What the platform (channel) SDK or the built-in login sets up: the channel, the session, the
/// server chosen, and the login and activation flags.
/// </summary>
public static class ThirdPartyPlatform
{
	public static string System = string.Empty;
	public static string PlatformName = "lordalix_in";
	public static string ChannelId = "lordalix_in";
	public static string ChannelID_Long = string.Empty;
	public static string ChannelPayParam = string.Empty;
	public static string SDKVersion = string.Empty;
	public static string SessionId = string.Empty;
	public static string verifyId = string.Empty;
	public static string DeviceToken = string.Empty;
	public static long UserUniqId;

	public static bool useSDKLogin = false;
	public static bool isSDKSetAdressOK = false;
	public static bool hasPlayedMoving = false;

	public static string CurServerID = string.Empty;
	public static string CurServerName = string.Empty;
	public static string LoginAdress = string.Empty;
	public static int Port;

	public static bool needActivtionCode = false;
	public static bool ForbidActiveCode = false;
	public static string AllPowerfulActiveCode = string.Empty;
	public static bool IsInputActivtionCode = false;
	public static bool IsInputActivtionCodeing = false;

	public static bool NoticeContralLoginServer = false;
	public static int showNotifyWait = 0;

	public static string MovieStr = string.Empty;
	public static string JifenStr = string.Empty;
	public static int JifenADShow = 0;
	public static int JifenADShowCoin = 0;

	/// <summary>
	/// The built-in login: connects to the login server and, once connected, starts the login
	/// with the channel and version check.
	/// </summary>
	public static void AtlanticLogin()
	{
		GSNetManager net = Singleton<Globals>.Instance.MGSNetManager;
		net.BeginConnect(LoginAdress, Port, (state) =>
		{
			if (state == NetManager.ConnectionState.Connected)
			{
				net.RequestCheckChannelAndVersion(ChannelId, Application.version, SDKVersion);
			}
		});
	}

	/// <summary>The SDK's server list panel: the built-in login has none to show.</summary>
	public static void ShowChooseServerPanel()
	{
	}

	/// <summary>Closes the platform SDK: the built-in login has none open.</summary>
	public static void CloseSDK()
	{
	}
}
