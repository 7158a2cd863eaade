// Stand-in for the engine members the network and services part calls: device info, the camera
// clear flags, text assets, the random seed, fixed-step time, and Mono's
// SecurityParser (the small XML reader Unity ships) for the config tables.
using System;
using System.IO;
using System.Security;
using System.Xml;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        /// <summary>A random id made once and kept in persistentDataPath/device-id.txt.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static partial class Time
    {
        /// <summary>FixedUpdate runs once a frame here, so its step is the frame's unless one is set.</summary>
        public static float fixedDeltaTime { get => fixedDeltaTime_ ?? deltaTime; set => fixedDeltaTime_ = value; }
        static float? fixedDeltaTime_;
    }

    public static partial class Debug
    {
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
    }

    public static partial class Random
    {
        public static int seed { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
    }

    public partial class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text); }
    }

}

namespace Mono.Xml
{
    /// <summary>Reads XML text into a SecurityElement tree.</summary>
    public class SecurityParser
    {
        private SecurityElement root;

        public void LoadXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            root = Convert(doc.DocumentElement);
        }

        public SecurityElement ToXml() => root;

        private static SecurityElement Convert(XmlElement element)
        {
            var result = new SecurityElement(element.Name);
            foreach (XmlAttribute attribute in element.Attributes)
                result.AddAttribute(attribute.Name, SecurityElement.Escape(attribute.Value));
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement e) result.AddChild(Convert(e));
                else if (child is XmlText t) result.Text = SecurityElement.Escape(t.Value);
            }
            return result;
        }
    }
}

namespace UnityEngine
{
    public static partial class Input
    {
        /// <summary>The key by its name ("escape", "a", "space", ...).</summary>
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode key) && GetKey(key);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public string path { get; internal set; }
    }

    /// <summary>One scene, always loaded: the events never fire.</summary>
    public static partial class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded { add { } remove { } }
        public static event Action<Scene> sceneUnloaded { add { } remove { } }
        public static int sceneCount => 1;
        public static Scene GetSceneAt(int index) => new Scene { buildIndex = 0, name = Application.productName, path = "" };
    }
}

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        /// <summary>The object's public fields as JSON.</summary>
        public static string ToJson(object obj) => obj == null ? "" : System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
    }
}
