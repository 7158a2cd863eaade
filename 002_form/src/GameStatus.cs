/*
 * Abstract base for one game state: subclasses supply its name and type and implement the
 * Initialize, Release, Pause, Resume and per-frame Update hooks.
 */
using System;

public abstract class GameStatus
{
	protected string _gameStatusName;
	protected System.Type _gameStatusType;
	protected bool _enabled = false;
	protected bool _mPaused = false;
	
	public String MGameStatusName
	{
		get{return _gameStatusName;}
	}
	
	public Type MGameStatusType
	{
		get{return _gameStatusType;}
	}
	
	public bool MEnabled
	{
		get{return _enabled;}
		set{_enabled = value;}
	}
	
	public abstract void Initialize();
	
	public abstract void Release();

	public abstract void Pause();

	public abstract void Resume();
	
	public abstract void Update();
}
