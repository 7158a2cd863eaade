/*
 * Bootstraps the game and relays Unity application lifecycle callbacks through a
 * MonoEventPublisher. CreateGlobalScript builds a GlobalScripts object that carries the managers
 * and this component. Awake configures the runtime and globals. Start loads settings, initializes
 * the state manager, enters login and stores a fixed server choice. The pause and focus handlers
 * share lt to report how long the app was away.
 */
using UnityEngine;
using System;
using Assets.MonkeyScript;

public class Starter : MonoBehaviour
{
	private MonoEventPublisher publisher = new MonoEventPublisher();

	/// <summary>
	/// Wall-clock time of the last pause or focus loss; both handlers overwrite it and measure the
	/// away span from it.
	/// </summary>
	private DateTime lt;

    public static void CreateGlobalScript()
    {
        GameObject startObject = new GameObject();
        startObject.name  = "GlobalScripts";
        startObject.AddComponent<GSNetManager>();
        startObject.AddComponent<GameDataManager>();
        startObject.AddComponent<DataTableManager>();
        startObject.AddComponent<WwwLoaderMgr>();
        startObject.AddComponent<CYReceiver>();
        startObject.AddComponent<ResourceMgr>();
        startObject.AddComponent<MailManager>();
        startObject.AddComponent<OssManager>();
        // Adding Starter last means its Awake runs on this object, which DontDestroyOnLoad then
        // keeps across scene loads.
        startObject.AddComponent<Starter>();

		changegaoji config = Globals.Instance.MDataTableManager.GetConfig<changegaoji>();
    }

    void Awake()
    {
		publisher.NotifyMonoAwake();

		DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 30;
        Input.imeCompositionMode = IMECompositionMode.On;

        //方便插件中使用随机数的机制
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

        //设置运行平台
        ThirdPartyPlatform.System = "Android";

        ThirdPartyPlatform.isSDKSetAdressOK = false;
        Globals.Instance.Awake();

        GameSystemInfo.CollectSystemInfo();

        NotificationSDK.CleanNotification();

        if (Application.platform == RuntimePlatform.Android)
        {
                ThirdPartyPlatform.useSDKLogin = true;
                TalkingDataGA.AskIfUseSDKLogin();
			GameDefines.sdkHasTellUseMScript = false;
        }
    }

    void Start()
    {
		publisher.NotifyMonoStart();

        GameDefines.ReadConfigFile();
        Globals.Instance.Initialize();
		GameStatusManager.Instance.Initialize();
		GameStatusManager.Instance.SetGameState(GameState.GAME_STATE_LOGIN);
		

		ChooseServer();
    }

    private void ChooseServer()
    {
        // Fixes server ID "1" plus the configured port and address in both the platform and the
        // actor data, then persists them through WriteConfigFile.
        ThirdPartyPlatform.CurServerID = "1";
        ThirdPartyPlatform.CurServerName = string.Empty;
        ThirdPartyPlatform.Port = GameDefines.Setting_ServerPort;
        ThirdPartyPlatform.LoginAdress = GameDefines.Setting_ServerAddress;
        Globals.Instance.MGameDataManager.MActorData.PresentServerPort = GameDefines.Setting_ServerPort;
        Globals.Instance.MGameDataManager.MActorData.PresentServerName = string.Empty;
        Globals.Instance.MGameDataManager.MActorData.PresentServerID = "1";
        GameDefines.Setting_GameServerID = "1";

        //保存
        GameDefines.WriteConfigFile();
    }

    void Update()
    {
        // GetKey is true on every frame the key is held, so the back-button handler fires
        // repeatedly during a long press.
        if (Input.GetKey("escape"))
        {
            TalkingDataGA.CY_OnBackButton();
        }
        GameStatusManager.Instance.Update();
		MonkeyGameLog.UpdateSendLog();
    }

    void  OnApplicationQuit()
	{
		publisher.NotifyMonoQuit();

        Globals.Instance.QuitGame();

		

        //关闭平台SDK
        ThirdPartyPlatform.CloseSDK();
	}

    void OnApplicationPause(bool pause)
    {
		long deltaTime = 0;

		if (pause)
		{
			publisher.NotifyMonoPause(pause, deltaTime);
		}
	
        if (pause)
        {
			_lastPauseTime = Time.realtimeSinceStartup;
			
			lt = DateTime.Now;

			NotificationSDK.NofificationGameCloseMessage();
		}
        else
        {
			//为针对iOS长时间离开后返回游戏的断线不提示 断线有一定的几率了，那样就更麻烦
			float delta = Time.realtimeSinceStartup - _lastPauseTime;
			_lastPauseTime = 0.0f;
			// Being away for more than 600 seconds of real time flags a realtime error in
			// CYReceiver with the code "30030".
			if ( delta > 600.0f)
			{
				CYReceiver.RealTimeError = true;
				CYReceiver.RealTimeErrorMsg = "30030";
			}

		 	deltaTime = HelpUtil.GetTimeSpan(lt);
			if (deltaTime < 0)
			{
				deltaTime = 0;
			}
			
			NotificationSDK.NofificationGameOpenMessage();

			publisher.NotifyMonoPause(pause, deltaTime);

		}
	}

	int _LastflagsChange=0;
	private void LateUpdate () 
	{ 
		// Counts down by one each frame while positive, and touches the UI camera only at 1. For
		// example, starting at 3: the frames at 3 and 2 only decrement, the frame at 1 sets
		// clearFlags to Nothing, and then the value stays 0.
		if ( _LastflagsChange > 0 )
		{
			if ( _LastflagsChange < 2 )
			{
				if( GameObject.Find("UI_ROOT/Camera") )   
				{
					Camera camera = GameObject.Find("UI_ROOT/Camera").GetComponent<Camera>();    
					if( camera != null ) {                                       
						camera.clearFlags = CameraClearFlags.Nothing;  
					}
				}
			}
			_LastflagsChange--;
		}
	}
	
	float _lastPauseTime = 0.0f;
	
	void OnApplicationFocus(bool focus)
	{
		// Ignored in the editor. Elsewhere, losing focus stamps lt, and regaining it reports the
		// span since then, clamped at zero; lt is shared with the pause handler.
		if( !UnityEngine.Application.isEditor )
		{
			long deltaTime = 0;

			if (!focus)
			{
				lt = DateTime.Now;
			}
			else
			{
				deltaTime = HelpUtil.GetTimeSpan(lt);
				
				if (deltaTime < 0)
				{
					deltaTime = 0;
				}

				UnityEngine.Debug.Log ("OnApplicationFocus timeSpan " + deltaTime);
			}
			publisher.NotifyMonoFocus(focus, deltaTime);
		}
	}
}
