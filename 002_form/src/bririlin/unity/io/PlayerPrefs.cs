using System;
using UnityEngine;

namespace bririlin.unity.io
{
  /// <summary>
  /// Same surface as UnityEngine.PlayerPrefs, but every key passes through GetKey, so packages that
  /// share one preference store keep separate keys.
  /// </summary>
  public sealed class PlayerPrefs
  {
    public PlayerPrefs()
    {
    }

    public static void DeleteAll()
    {
      // When several packages share the store, deleting everything would also remove the other
      // packages' keys, so the call is refused.
      if (bririlin.common.cfg.Config.MULTIPLE_PACKAGE)
      {
        throw new Exception("DeleteAll は使えません。");
      }
      UnityEngine.PlayerPrefs.DeleteAll();
    }

    public static void DeleteKey(string key)
    {
      UnityEngine.PlayerPrefs.DeleteKey(GetKey(key));
    }
    public static float GetFloat(string key)
    {
      return UnityEngine.PlayerPrefs.GetFloat(GetKey(key));
    }
    public static float GetFloat(string key, float defaultValue)
    {
      return UnityEngine.PlayerPrefs.GetFloat(GetKey(key), defaultValue);
    }
    public static int GetInt(string key)
    {
      return UnityEngine.PlayerPrefs.GetInt(GetKey(key));
    }
    public static int GetInt(string key, int defaultValue)
    {
      return UnityEngine.PlayerPrefs.GetInt(GetKey(key), defaultValue);
    }
    public static string GetString(string key)
    {
      return UnityEngine.PlayerPrefs.GetString(GetKey(key));
    }
    public static string GetString(string key, string defaultValue)
    {
      return UnityEngine.PlayerPrefs.GetString(GetKey(key), defaultValue);
    }
    public static bool HasKey(string key)
    {
      return UnityEngine.PlayerPrefs.HasKey(GetKey(key));
    }
    /// <summary>
    /// Save takes no key, so no prefix is needed.
    /// </summary>
    public static void Save()
    {
      UnityEngine.PlayerPrefs.Save();
    }
    public static void SetFloat(string key, float value)
    {
      UnityEngine.PlayerPrefs.SetFloat(GetKey(key), value);
    }
    public static void SetInt(string key, int value)
    {
      UnityEngine.PlayerPrefs.SetInt(GetKey(key), value);
    }
    public static void SetString(string key, string value)
    {
      UnityEngine.PlayerPrefs.SetString(GetKey(key), value);
    }

    /// <summary>
    /// ROOT_FOLDER takes priority over MULTIPLE_PACKAGE. For example, ROOT_FOLDER "a/b/" with key
    /// "x" gives "a_b_x".
    /// </summary>
    static private string GetKey(string key)
    {
      // ルートフォルダが設定されていたら、それをキーのprefixとする
      if (bririlin.common.cfg.Config.ROOT_FOLDER.Length > 0)
      {
        return bririlin.common.cfg.Config.ROOT_FOLDER.Replace("/", "_") + key;
      }
      // 複数パッケージならば root_ を prefixとする
      if (bririlin.common.cfg.Config.MULTIPLE_PACKAGE)
      {
        return "root_" + key;
      }
      return key;
    }
  }
}
