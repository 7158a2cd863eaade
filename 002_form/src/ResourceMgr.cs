using System.IO;
using UnityEngine;

/// <summary>
/// Loads the game's packaged resources: a text resource is a file under the Resources folder
/// beside the program, named by its path with .xml, .txt or .bytes after it.
/// </summary>
public class ResourceMgr : MonoBehaviour
{
    private static readonly string[] Extensions = { ".xml", ".txt", ".bytes" };

    public WwwLoaderMgr WWWLOADER
    {
        get { return GetComponent<WwwLoaderMgr>(); }
    }

    /// <summary>Null when no such resource exists.</summary>
    public Object Load(string path)
    {
        foreach (string extension in Extensions)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + extension);
            if (File.Exists(file))
            {
                return new TextAsset(File.ReadAllText(file));
            }
        }
        return null;
    }
}
