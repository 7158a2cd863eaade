/*
 * Caches configuration objects by type name, creating and filling each one on first request from
 * an XML file that is either downloaded from the web or loaded from local resources. GetConfig
 * triggers AddConfig, which creates the instance, loads and parses the XML through LoadConfig, and
 * hands the root element to the object's Load. The module lifecycle methods do no work.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using Mono.Xml;
using UnityEngine;
using System.Security.Cryptography;

public class SystemConfig : SystemModule
{
    protected Dictionary<string, ConfigBase> _configs = new Dictionary<string, ConfigBase>();

    public SystemConfig()
    {
    }

    public override bool Initialize()
    {
        return true;
    }

    public override void Dispose()
    {
    }

    public override void Start(object startInfo)
    {
    }

    public override void Update()
    {
    }

    public override void OnGUI()
    {
    }

    public T GetConfig<T>() where T : ConfigBase
    {
        Type type = typeof(T);

        // The key is the short type name, which is also passed to AddConfig as the file name.
        if (!_configs.ContainsKey(type.Name))
        {
            // Returns null when the file could not be read or when Load returned false.
            if (!AddConfig<T>(type.Name))
                return null;
        }

        return _configs[type.Name] as T;
    }

    protected bool AddConfig<T>(string assetFile) where T : ConfigBase
    {
        Type type = typeof(T);

        if (_configs.ContainsKey(type.Name))
            return false;

        // The instance is stored before its XML is read, so the key exists even if loading then
        // fails.
        _configs[type.Name] = Activator.CreateInstance<T>();

        SecurityElement element = LoadConfig(assetFile);
        if (element == null)
            return false;

        return _configs[type.Name].Load(element);
    }

    public static string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return constructedString;
    }

    public static byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }

    protected SecurityElement LoadConfig(string assetFile)
    {
        try
        {
            SecurityParser parser = new SecurityParser();
            TextAsset asset = null;
            // The web path is used when enabled and the asset is not excluded. A failed download
            // returns null.
            if (GameDefines.UseConfigWebPath && !GameDefines.InNoUsingWebPath(assetFile))
            {
                int iErrCode = 0;

                // The web path appends .xml and the local path does not: for an assetFile Foo
                // these are ConfigWebPath + Foo.xml and ConfigPath/Foo.
                byte[] byteXml = Singleton<Globals>.Instance.MResourceManager.WWWLOADER.DownLoadByte(GameDefines.ConfigWebPath + assetFile + ".xml", out iErrCode);
                if (byteXml != null)
                {
                    string szXml = UTF8ByteArrayToString(byteXml);
                    parser.LoadXml(szXml);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                UnityEngine.Object obj = Singleton<Globals>.Instance.MResourceManager.Load(GameDefines.ConfigPath + "/" + assetFile);
                asset = obj as TextAsset;
                parser.LoadXml(asset.text);
            }

            // Returns the parsed root element.
            return parser.ToXml();
        }
        catch (Exception e)
        {
            // The error is logged with its message and stack trace, then thrown again to
            // GetConfig's caller.
            Debug.LogError("Load " + assetFile + " config error:" + e.Message + " " + e.StackTrace);
            Exception exception = e;
            throw exception;
        }
    }
}
