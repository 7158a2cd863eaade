/*
 * Game status for the main scene; its publisher announces entering the scene on Initialize and
 * leaving it on Release.
 */
using System;
using Assets.MonkeyScript;
using bririlin.common.cfg;

public class MainStatus : GameStatus
{
    /// <summary>
    /// Zoom limits, 26 to 68, exposed for other code to read.
    /// </summary>
    public static readonly float minZoomAmount = 26;
    public static readonly float maxZoomAmount = 68;

    private MainStatusPublisher _mPublisher;

    public MainStatus()
    {
        _mPublisher = new MainStatusPublisher();
    }

    public override void Initialize()
    {
        _gameStatusName = "MainStatus";
        _gameStatusType = System.Type.GetType("MainStatus");
		
		_mPublisher.NotifyEnterMainScene();
    }
    
    public override void Pause()
    {
        
    }

    public override void Resume()
    {

    }

    public override void Release()
    {
		_mPublisher.NotifyLeaveMainScene();
    }

    public override void Update()
    {

    }
}
