/*
 * Runs the login sequence as a state machine that Update steps forward. INI_GAME waits for
 * ThirdPartyPlatform.isSDKSetAdressOK. GET_SERVERLIST moves on at the next update, and PLAY_MOVIE
 * waits for ThirdPartyPlatform.hasPlayedMoving before reaching SERVER_LIST, after which Update
 * makes no more transitions. ChangeState only records the new state.
 */
using UnityEngine;
using System.Collections;
using Assets.MonkeyScript;
using Assets.Scripts.data;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.util;
using main;


public class LoginStatus : GameStatus
{
    /// <summary>
    /// Starts at INI_GAME, and only Update, through ChangeState, moves it forward.
    /// </summary>
    private ELoginState _mLoginState = ELoginState.INI_GAME;
    private WWW www_instance;

	public LoginStatus ()
	{
		
	}
	
	public override void Initialize ()
	{
		_gameStatusName = "LoginStatus";
	}
	
	public override void Release ()
	{

	}

	public void Login ()
	{

	}

	private IEnumerator DoLogin ()
	{
        // Waits one frame at a time until the game server connection is up.
        while (!Singleton<Globals>.Instance.MGSNetManager.Connected)
        {
			yield return null;
		}
	}
	
	public override void Pause ()
	{
		
	}
	
	public override void Resume ()
	{
		
	}
	
	public override void Update ()
	{
		switch(_mLoginState)
		{
		    case    ELoginState.INI_GAME:
                if (ThirdPartyPlatform.isSDKSetAdressOK)
                {
                    ChangeState(ELoginState.GET_SERVERLIST);
                }
			    break;
		    case    ELoginState.GET_SERVERLIST:
			    // No server-list request is made in this state, so it goes straight on to the
			    // movie step.
			    ChangeState(ELoginState.PLAY_MOVIE);
			    break;
		    case    ELoginState.PLAY_MOVIE:
                if (ThirdPartyPlatform.hasPlayedMoving)
                {
				    ChangeState(ELoginState.SERVER_LIST);
			    }
			    break;
		    case    ELoginState.SERVER_LIST:
			    break;
		    case    ELoginState.LOGIN_FINISHED:
			    break;
		    case    ELoginState.CREATE_ROLE:
			    break;
		    case    ELoginState.ENTERGAME:
			    break;
		}
    }
	
	private void ChangeState(ELoginState _state)
	{
		_mLoginState = _state;
		
		switch(_mLoginState)
		{
		    case    ELoginState.INI_GAME:
			    break;
		    case    ELoginState.GET_SERVERLIST:
			    break;
		    case    ELoginState.PLAY_MOVIE:
			    break;
		    case    ELoginState.SERVER_LIST:
			    break;
		    case    ELoginState.LOGIN_FINISHED:
			    break;
		    case    ELoginState.CREATE_ROLE:
			    break;
		    case    ELoginState.ENTERGAME:
			    break;
		}
	}
	
	private void InitGame()
	{
        ThirdPartyPlatform.ShowChooseServerPanel();
    }
}
