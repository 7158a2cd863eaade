using System.IO;
using UnityEngine;

/// <summary>
/// Where the game keeps its files: RESROOT for the player's saves, the streaming assets for the
/// files shipped with the game.
/// </summary>
public static class PathKit
{
	/// <summary>The folder of the player's own files, ending in '/'.</summary>
	public static string RESROOT
	{
		get { return Application.persistentDataPath + "/"; }
	}

	/// <summary>Path of a file shipped in the streaming assets: its name followed by ext.</summary>
	public static string GetStreamingPathByExt(string name, string ext)
	{
		return Path.Combine(Application.streamingAssetsPath, name + ext);
	}

	/// <summary>Makes the folder that path lies in (for "a/b/" that is a/b itself).</summary>
	public static void CreateDirIfNotExists(string path)
	{
		string dir = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}
	}
}
