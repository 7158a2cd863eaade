/// <summary>
/// The game's log: hands the text on to the engine's log.
/// </summary>
public static class MWDebug
{
	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
