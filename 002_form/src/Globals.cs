/*
 * Singleton that, in Awake, finds the scene object named GlobalScripts and caches its manager
 * components in public fields, logging each one that is missing. It also keeps flags that record
 * why the next restart happens (server switch, relogin, restart after logout) and the routines for
 * release, restart and quit. GameInsideToServerList and Relogin set their flag and then call
 * Restart, which writes the config file. Release and the net checks use the cached fields, so
 * Awake must have run first.
 */
using UnityEngine;
using Assets.MonkeyScript;
using Process = System.Diagnostics.Process;

public class Globals : Singleton<Globals>
{
    public GSNetManager MGSNetManager;
    public Starter MStarter;
    public DataTableManager MDataTableManager;
    public GameDataManager MGameDataManager;
    public ResourceMgr MResourceManager;
    public MailManager MMailManager;
    public CYReceiver MCYReceiver;
    public OssManager MOssManager;

    /// <summary>
    /// Set true by Logout only on the built-in login path; the SDK login path leaves it unchanged.
    /// </summary>
    private bool _isNextFlagRestart = false;
    public bool Is_NextFlagRestart
    {
        get { return _isNextFlagRestart; }
        set { _isNextFlagRestart = value; }
    }

    /// <summary>
    /// 允许在两个区域使用同样账号登录，不踢之前的区域用户；
    /// </summary>
    public bool Is_MultipleLogin = false;

    public void Awake()
    {
        // If no object with this name exists, the whole block is skipped: nothing is logged and
        // every manager field keeps its earlier value, null on first run.
        GameObject global_script_obj = GameObject.Find("GlobalScripts");
        if (global_script_obj != null)
        {
            // A missing component yields null and is only logged, so Awake goes on wiring the
            // remaining managers while this field stays null.
            MGSNetManager = global_script_obj.GetComponent(typeof(GSNetManager)) as GSNetManager;
            if (MGSNetManager == null)
            {
                Debug.Log("global script doesn,t have MGSNetManager");
            }

            MDataTableManager = global_script_obj.GetComponent(typeof(DataTableManager)) as DataTableManager;
            if (MDataTableManager == null)
            {
                Debug.Log("global script doesn,t have MDataTableManager");
            }

            MGameDataManager = global_script_obj.GetComponent(typeof(GameDataManager)) as GameDataManager;
            if (MGameDataManager == null)
            {
                Debug.Log("global script doesn,t have MGameDataManager");
            }

            MResourceManager = global_script_obj.GetComponent<ResourceMgr>();
            if (MResourceManager == null)
            {
                Debug.Log("global script doesn,t have MResourceManager");
            }

            MCYReceiver = global_script_obj.GetComponent<CYReceiver>();
            if (MCYReceiver == null)
            {
                Debug.Log("global script doesn,t have CYReceiver");
            }

            MMailManager = global_script_obj.GetComponent(typeof(MailManager)) as MailManager;
            if (MMailManager == null)
            {
                Debug.Log("global script doesn,t have MMailManager");
            }

            MStarter = global_script_obj.GetComponent<Starter>();
            if (MStarter == null)
            {
                Debug.Log("global script doesn,t have MStarter");
            }
            MOssManager = global_script_obj.GetComponent<OssManager>();
            if (MOssManager == null)
            {
                Debug.Log("global script doesn,t have MOssManager");
            }
        }
    }

    public void Initialize()
    {

    }


    /// <summary>
    /// The network goes down before data is released, and event handlers are dropped afterwards so
    /// none runs against released state; the forced collection then reclaims what the releases let
    /// go.
    /// </summary>
    public void Release()
    {
        if (MGSNetManager.Connected)
        {
            MGSNetManager.Disconnect();
        }

        MGameDataManager.Release();

        GameStatusManager.Instance.Release();


        EventManager.UnsubscribeAll();

        System.GC.Collect();
    }

    public void GameInsideToServerList()
    {
        // The flag is set before Restart, so it is already true for anything that reads it during
        // or after the restart.
        IsSwitchServer = true;
        Restart();
    }

    public void Logout()
    {
        // Built-in login only marks the next restart; SDK login logs out of the analytics session
        // and leaves Is_NextFlagRestart as it was.
        if (!ThirdPartyPlatform.useSDKLogin)//自带的登陆组件
        {
            Is_NextFlagRestart = true; // restart
        }
        else //第三方SDK登陆组件
        {
            //logout talking data
            TalkingDataGA.Logout();
        }
    }

    /// <summary>
    /// Set by GameInsideToServerList and Relogin respectively; this class never clears them.
    /// </summary>
    public bool IsSwitchServer = false;
    public bool IsRelogin = false;

    public void Relogin()
    {
        IsRelogin = true;
        Restart();
    }

    public void Restart()
    {
        Debug.Log("[Globals]: Restart begin...");
        // Config is written first so settings survive the restart.
        GameDefines.WriteConfigFile();

        Debug.Log("[Globals]: Restart call Application.LoadLevel...");
        Debug.Log("[Globals]: Restart End...");
    }

    public void Update()
    {
        
    }

    public void QuitGame()
    {
        // Config is saved first so the settings are on disk before the process ends.
        GameDefines.WriteConfigFile();

        Application.Quit();

        // Application.Quit does nothing in the editor, so the process kill is skipped there to
        // avoid killing the editor itself; in a player the kill ends the process at once.
        if (!Application.isEditor)
        {
            Process process = Process.GetCurrentProcess();
            if (process != null) process.Kill();
        }
    }
}
