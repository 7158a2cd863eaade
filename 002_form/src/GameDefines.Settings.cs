using UnityEngine;

/// <summary>
/// The game's settings and run-time flags. The Setting_ values are kept in the config file
/// (PlayerPrefs): ReadConfigFile loads them and WriteConfigFile stores them.
/// Setting_ServerAddress and Setting_ServerPort say where the login and game server listen; they
/// come from the config keys "ServerAddress" and "ServerPort", else from the environment
/// variables GAME_SERVER_ADDRESS and GAME_SERVER_PORT, else 127.0.0.1 and 10007. PHP_Server_Name,
/// the web server's base address, comes from the key "PHP_Server_Name", else the environment
/// variable GAME_WEB_SERVER, else http://127.0.0.1:8080 (the default of Config.WEB_SERVER).
/// </summary>
public static class GameDefines
{
	public const int GAME_ID = 132;

	public static string Setting_LoginName = string.Empty;
	public static string Setting_LoginPass = string.Empty;
	public static string Setting_GameServerID = "1";
	public static int Setting_ScreenQuality = 0;
	public static string Setting_ServerAddress = "127.0.0.1";
	public static int Setting_ServerPort = 10007;

	/// <summary>Base address of the web server the game's HTTP calls go to.</summary>
	public static string PHP_Server_Name = "http://127.0.0.1:8080";

	public static string ConfigPath = "Configs";
	public static string ConfigWebPath = string.Empty;
	public static bool UseConfigWebPath = false;

	public static bool UseCsharpOss = true;
	public static bool USE_Http_Download_Store = false;

	public static string ServerGameIOSAppVersion = "1.0";
	public static string ServerGameIOSDataVersion = "1.0";
	public static bool UpgradCanBeUse = false;
	public static string DownloadSkipToUrl = string.Empty;

	public static bool loginFinish = false;
	public static bool waitLoadingLogin = false;
	public static bool hasAsksdkLogin = false;
	public static bool sdkHasTellUseMScript = false;
	public static bool useMScript = false;
	public static bool isMultiPlayerLogin = false;
	public static bool isServerFull = false;
	public static bool MrNisServerFull = false;
	public static bool isBeBanedLogin = false;
	public static bool B_NeedCallSDKQuit = false;

	public static bool Has_GameSave = false;
	public static bool IsEnableSave = false;
	public static bool IsMatchResult = false;
	public static bool IsRefreshInResult = false;
	public static int IsGetRefreshPay = 0;
	public static bool ISOpenBilling = true;
	public static bool NoLanguageFrom = false;
	public static bool ShowLog = false;

	public static bool ADMOB_ENABLE = false;
	public static bool ADMOBGOOLE_ENABLE = false;
	public static int AD_TIME = 0;
	public static int AD_MAXTIME = 0;
	public static int AD_REMAINTIME = 0;

	public static bool IsVIP = false;
	public static bool IsNewMonth = false;
	public static bool IsShowGet = false;
	public static bool IsBuyVipForUGUI = false;
	public static System.Text.StringBuilder VipShowInfo = new System.Text.StringBuilder();

	public static bool ShowUGUIChange = false;
	public static bool IsShowUGUIImg = false;
	public static bool IsShowZhoubianImg = true;
	public static string ZhoubianSite = string.Empty;
	public static int BtId = 0;

	/// <summary>Config files that are always read from the package, never from ConfigWebPath.</summary>
	private static readonly string[] NoUsingWebPath = { "changegaoji" };

	public static bool InNoUsingWebPath(string assetFile)
	{
		return System.Array.IndexOf(NoUsingWebPath, assetFile) != -1;
	}

	/// <summary>Height in pixels kept free for the ad banner.</summary>
	public static int GetAdHeight()
	{
		return ADMOB_ENABLE ? Screen.height / 10 : 0;
	}

	public static void ReadConfigFile()
	{
		Setting_LoginName = PlayerPrefs.GetString("Setting_LoginName", Setting_LoginName);
		Setting_LoginPass = PlayerPrefs.GetString("Setting_LoginPass", Setting_LoginPass);
		Setting_GameServerID = PlayerPrefs.GetString("Setting_GameServerID", Setting_GameServerID);
		Setting_ScreenQuality = PlayerPrefs.GetInt("Setting_ScreenQuality", Setting_ScreenQuality);

		string address = System.Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS");
		string port = System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		Setting_ServerAddress = PlayerPrefs.GetString("ServerAddress", string.IsNullOrEmpty(address) ? Setting_ServerAddress : address);
		Setting_ServerPort = PlayerPrefs.GetInt("ServerPort", StrParser.ParseDecInt(port, Setting_ServerPort));
		string web = System.Environment.GetEnvironmentVariable("GAME_WEB_SERVER");
		PHP_Server_Name = PlayerPrefs.GetString("PHP_Server_Name", string.IsNullOrEmpty(web) ? PHP_Server_Name : web);
	}

	public static void WriteConfigFile()
	{
		PlayerPrefs.SetString("Setting_LoginName", Setting_LoginName);
		PlayerPrefs.SetString("Setting_LoginPass", Setting_LoginPass);
		PlayerPrefs.SetString("Setting_GameServerID", Setting_GameServerID);
		PlayerPrefs.SetInt("Setting_ScreenQuality", Setting_ScreenQuality);
	}
}
