// Stand-in for the TalkingData analytics SDK bridge (TalkingDataGA) and the platform SDK calls
// the game routes through it (SDK login, ads, the native OSS client). It sends nothing and
// shows nothing: each call is written to the console; the login entry and the video ad answer
// the game's receiver.
using System;

public static class TalkingDataGA
{
    static void Log(string call) => Console.WriteLine("[TalkingDataGA] " + call);

    public static void CY_Event(string eventId) => Log("CY_Event " + eventId);
    public static void CY_OnBackButton() => Log("CY_OnBackButton");
    public static void AskIfUseSDKLogin() => Log("AskIfUseSDKLogin");
    public static void Login() => Log("Login");
    /// <summary>
    /// The platform's login entry: with no platform account behind it, the SDK answers the game's
    /// receiver at once that its notice is up and the login server may be entered.
    /// </summary>
    public static void LoginAg()
    {
        Log("LoginAg");
        UnityEngine.GameObject.Find("GlobalScripts")?.SendMessage("NoticeLoginServer");
    }
    public static void FirstLogin() => Log("FirstLogin");
    public static void Logout() => Log("Logout");
    public static void TalkingDataCreatRole(string roleId, string roleName, string level) => Log("TalkingDataCreatRole " + roleId);
    public static void DoCallAD(string channel) => Log("DoCallAD " + channel);
    /// <summary>
    /// The platform's video ad: there is no ad service behind it, so the SDK answers the game's
    /// receiver that the ad failed to load.
    /// </summary>
    public static void AndroidMovieAdShow(string ad)
    {
        Log("AndroidMovieAdShow " + ad);
        UnityEngine.GameObject.Find("GlobalScripts")?.SendMessage("JifenADShowFailed");
    }
    public static void AndroidShowLog(string text) => Log("AndroidShowLog " + text);
    public static void DoGameOver() => Log("DoGameOver");
    public static void DoSDKCallQuit() => Log("DoSDKCallQuit");
    public static void InitOssClient(string endpoint) => Log("InitOssClient " + endpoint);

    public static void UpLoadScord(string index, string accessKeyId, string accessKeySecret, string token,
        string bucketName, string bucketKey, string operateId, byte[] content) => Log("UpLoadScord " + bucketKey);

    public static void DownLoadScord(string accessKeyId, string accessKeySecret, string token,
        string bucketName, string bucketKey, string savePath) => Log("DownLoadScord " + bucketKey);
}
