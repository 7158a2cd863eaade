// Stand-in for the Unity engine: value types, Input, Screen, Application and PlayerPrefs.
// Input is fed by the player or a test (Input.Tap, Input.Press); PlayerPrefs are kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x}, {y})";
    }

    public partial struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public partial struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color clear => new Color(0, 0, 0, 0);
    }

    public partial struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x; public float yMin => y;
        public float xMax => x + width; public float yMax => y + height;
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }

    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Hash = 35, Asterisk = 42,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home,
        F11 = 292, F12 = 293,
        RightShift = 303, LeftShift, RightControl, LeftControl, LeftWindows = 311,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }
    public enum IMECompositionMode { Auto, On, Off }

    /// <summary>Input as the player or a test feeds it for the next frame.</summary>
    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        static bool mouseHeld, mouseDown, mouseUp;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string inputString { get; private set; } = "";
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        /// <summary>
        /// GetAxis always gives 0 in this stub, whatever the name; Unity reads the axes set in its
        /// input manager and throws for a name that is not defined.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;

        /// <summary>Presses a key for the next frame; it is released the frame after.</summary>
        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void Type(string text) => inputString += text;
        /// <summary>Puts the mouse (and one touch) down at x,y in screen pixels, y from the bottom as Unity's.</summary>
        public static void MouseDown(float x, float y) { mousePosition = new Vector3(x, y); mouseHeld = mouseDown = true; touches.Clear(); touches.Add(new Touch { position = TouchPosition(), phase = TouchPhase.Began }); }
        public static void MouseUp() { mouseHeld = false; mouseUp = true; touches.Clear(); touches.Add(new Touch { position = TouchPosition(), phase = TouchPhase.Ended }); }
        /// <summary>The touch's position as the engine (5.4 and later) gives it on a device whose status
        /// bar shows (not full screen): 25 density-independent pixels up, the bar's, which the game
        /// takes off again.</summary>
        static Vector2 TouchPosition() => new Vector2(mousePosition.x, mousePosition.y + (Screen.fullScreen ? 0 : 25 * Screen.dpi / 160f));

        internal static void EndFrame()
        {
            up.Clear();
            foreach (var k in down) { held.Remove(k); up.Add(k); }
            down.Clear();
            mouseDown = false;
            if (mouseUp) { mouseUp = false; touches.Clear(); }
            else if (mouseHeld) for (int i = 0; i < touches.Count; i++) { var t = touches[i]; t.phase = TouchPhase.Stationary; t.position = TouchPosition(); touches[i] = t; }
            inputString = "";
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
    public static partial class Screen
    {
        public static int width { get; set; } = DeviceScreen.Width;
        public static int height { get; set; } = DeviceScreen.Height;
        /// <summary>
        /// The dpi is fixed at 160 here, where Unity reports the device's own value, so
        /// TouchPosition's non-full-screen offset is always 25 * 160 / 160 = 25 pixels.
        /// </summary>
        public static float dpi => 160f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        /// <summary>The folder under which the game keeps its files; UNITY_DATA_PATH sets it.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "program-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// platform, isEditor, the version strings and internetReachability are fixed values here,
        /// where Unity reads them from the running player.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string unityVersion => "5.6.0";
        public static string productName => "Program";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = 30;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested { get; internal set; }
        /// <summary>
        /// Quit only sets quitRequested and logs here; in a Unity player it ends the application.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// OpenURL and both LoadLevel overloads only log here; Unity opens the URL or loads the
        /// level.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void LoadLevel(int index) => Debug.Log("LoadLevel " + index);
        public static void LoadLevel(string name) => Debug.Log("LoadLevel " + name);
    }

    /// <summary>Kept in persistentDataPath/playerprefs.txt, one key=value line each.</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        public static void Reload() => values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        /// <summary>
        /// Every set, delete and clear rewrites the whole file at once here, where Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void SetFloat(string key, float value) => SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
    }
}
