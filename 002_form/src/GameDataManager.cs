using UnityEngine;

/// <summary>
/// Holds the logged-in player's data (MActorData) on the "GlobalScripts" object.
/// </summary>
public class GameDataManager : MonoBehaviour
{
	private static object _lastServerData;

	public ActorData MActorData = new ActorData();

	/// <summary>The body of the packet being handled, kept before its handler runs.</summary>
	public static void SetServerData(object data)
	{
		_lastServerData = data;
	}

	/// <summary>Drops the player's data, as on logout or restart.</summary>
	public void Release()
	{
		MActorData = new ActorData();
	}
}
