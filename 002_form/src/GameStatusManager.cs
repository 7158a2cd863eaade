using System.Collections.Generic;

/// <summary>
/// Runs the status that belongs to the current game state. Each state's status class is named
/// here and made when the state is entered, the way GameStatus records its type by name.
/// </summary>
public class GameStatusManager : Singleton<GameStatusManager>
{
    private static readonly Dictionary<GameState, string> StatusTypeNames = new Dictionary<GameState, string>
    {
        { GameState.GAME_STATE_LOGIN, "LoginStatus" },
        { GameState.GAME_STATE_MAIN, "MainStatus" },
    };

    private GameStatus _current;

    public void Initialize()
    {
        _current = null;
    }

    public void SetGameState(GameState state)
    {
        if (_current != null)
        {
            _current.MEnabled = false;
            _current.Release();
            _current = null;
        }
        string typeName;
        System.Type type = StatusTypeNames.TryGetValue(state, out typeName) ? System.Type.GetType(typeName) : null;
        if (type != null)
        {
            _current = (GameStatus)System.Activator.CreateInstance(type);
            _current.Initialize();
            _current.MEnabled = true;
        }
    }

    public void Update()
    {
        if (_current != null && _current.MEnabled)
        {
            _current.Update();
        }
    }

    public void Release()
    {
        if (_current != null)
        {
            _current.Release();
            _current = null;
        }
    }
}
