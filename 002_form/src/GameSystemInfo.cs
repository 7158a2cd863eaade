using UnityEngine;

/// <summary>
/// Logs the device the game runs on, once at start.
/// </summary>
public static class GameSystemInfo
{
	public static void CollectSystemInfo()
	{
		Debug.Log("[GameSystemInfo]: " + SystemInfo.deviceModel + ", " + SystemInfo.operatingSystem + ", " + SystemInfo.deviceUniqueIdentifier);
	}
}
