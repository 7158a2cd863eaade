// Stand-in for the Unity engine's drawing, GUI, camera, texture, mesh, resource and device
// plug-in (AndroidJava*) APIs that the UI framework calls. It draws nothing: GUI.Label and the
// other text calls add the string to Engine.FrameText, so the player can print a frame's text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public partial class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public partial class GUIStyle
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; normal.textColor = other.normal.textColor; }
        /// <summary>Measures as a fixed-pitch font: half the size a character, a full size for wide ones.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 12;
            float w = 0;
            string text = content?.text ?? "";
            foreach (char c in text) w += c < 0x2000 || (c >= 0xFF61 && c <= 0xFF9F) ? size / 2f : size;
            return new Vector2(w, size);
        }
    }

    public partial class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public partial class GUISkin : Object
    {
        public Font font;
        public GUIStyle label = new GUIStyle();
    }

    public static partial class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) => Engine.AddFrameText(position, text);
        /// <summary>
        /// The style is ignored and nothing is drawn; only the text and position are recorded.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Engine.AddFrameText(position, text);
        /// <summary>
        /// Groups do nothing here, so positions handed to Label stay as given. In Unity, positions
        /// inside a group become relative to the group and are clipped to it.
        /// </summary>
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }
    public partial class Event
    {
        public EventType type = EventType.Repaint;
        public static Event current { get; set; } = new Event();

        /// <summary>The GUI events of this frame: the mouse's (down, drag or up), then Repaint.</summary>
        internal static EventType[] FrameEvents()
        {
            // No Layout event is ever produced, and mouse state is read only from button 0. Unity
            // sends OnGUI a Layout event before each other event.
            if (Input.GetMouseButtonDown(0)) return new[] { EventType.MouseDown, EventType.Repaint };
            if (Input.GetMouseButtonUp(0)) return new[] { EventType.MouseUp, EventType.Repaint };
            if (Input.GetMouseButton(0)) return new[] { EventType.MouseDrag, EventType.Repaint };
            return new[] { EventType.Repaint };
        }
    }

    public partial struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public partial struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    /// <summary>A 4x4 matrix, row-major fields as Unity's (m row column).</summary>
    public partial struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
        public static Matrix4x4 zero => new Matrix4x4();
        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }
        /// <summary>
        /// No division by w is done, so this gives the same result as MultiplyPoint3x4. Unity's
        /// MultiplyPoint divides by the projected w, which changes the result for projection
        /// matrices.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z + m03,
            m10 * v.x + m11 * v.y + m12 * v.z + m13,
            m20 * v.x + m21 * v.y + m22 * v.z + m23);
        public Vector3 MultiplyPoint3x4(Vector3 v) => MultiplyPoint(v);
        /// <summary>Translation and scale; rotation is not kept by the stand-in.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1, m03 = pos.x, m13 = pos.y, m23 = pos.z };
        public static Matrix4x4 Scale(Vector3 s) => TRS(Vector3.zero, Quaternion.identity, s);
        public static Matrix4x4 Translate(Vector3 v) => TRS(v, Quaternion.identity, Vector3.one);
    }

    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// rect is ignored, so this is the full width of the target. In Unity it is the width of
        /// the camera's viewport rect in pixels.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>Renders the camera: its behaviours get OnPreRender and OnPostRender.</summary>
        public void Render()
        {
            foreach (var c in gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) { Engine.Call(mb, "OnPreRender"); Engine.Call(mb, "OnPostRender"); }
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGB4444 = 5, RGB565 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[Math.Max(0, width * height)];
        }
        /// <summary>
        /// Coordinates outside the texture give Color.clear here. Unity clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear;
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        /// <summary>
        /// Copies nothing, so the texture keeps its current pixels. Unity reads the region from the
        /// active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        /// <summary>Reads the size of a PNG; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
            return true;
        }
        /// <summary>
        /// Always returns an empty array, while Unity returns the encoded PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public bool enableRandomWrite { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public static bool SupportsStencil(RenderTexture rt) => true;
        public bool Create() => true;
        public void Release() { }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, whatever the name is. Unity returns
        /// null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public int renderQueue { get; set; } = 2000;
    }

    public partial class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; renderQueue = source.renderQueue; }
        public Material(string contents) { }
        public bool SetPass(int pass) => true;
        /// <summary>
        /// Only _MainTex and _Color are kept, and SetFloat and the other setters below keep
        /// nothing. Unity stores any named property on the material.
        /// </summary>
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; }
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
        public void SetFloat(string name, float value) { }
        public void SetInt(string name, int value) { }
        public void SetMatrix(string name, Matrix4x4 value) { }
        public void SetVector(string name, Vector4 value) { }
        public void SetBuffer(string name, ComputeBuffer value) { }
    }

    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) => Clear();
        public void SetTriangles(int[] t, int submesh) { triangles = t; }
        public void SetVertices(Vector3[] v, int start, int length) { vertices = v[start..(start + length)]; }
        public void SetUVs(int channel, Vector2[] v, int start, int length) { if (channel == 0) uv = v[start..(start + length)]; }
        public void SetColors(Color[] c, int start, int length) { colors = c[start..(start + length)]; }
        public void SetTriangles(List<int> t, int submesh) { triangles = t.ToArray(); }
        public void RecalculateBounds() { }
        public void MarkDynamic() { }
    }

    public static partial class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public static partial class GL
    {
        public const int TRIANGLES = 4, QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void TexCoord2(float x, float y) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Viewport(Rect pixelRect) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        public static void Flush() { }
    }

    public static partial class SystemInfo
    {
    }

    public static partial class QualitySettings
    {
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        /// <summary>
        /// Always returns the first level, 0. Unity returns the quality level currently in use.
        /// </summary>
        public static int GetQualityLevel() => 0;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
    }

    public static partial class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>The device plug-in bridge. Off a device there is no Java side: calls do nothing
    /// and answer empty values (an empty string or array, else the type's default), but for the
    /// text input panel (InputPanel), the screen's size and scale (DeviceScreen) and the clock (DeviceClock).</summary>
    public partial class AndroidJavaObject : IDisposable
    {
        public string className { get; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Empty<T>();
        public void CallStatic(string methodName, params object[] args) { InputPanel.Call(methodName); DeviceClock.Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) => InputPanel.Answers(methodName) ? (T)InputPanel.Answer(methodName) : DeviceScreen.Answers(methodName) ? (T)DeviceScreen.Answer(methodName, args) : DeviceClock.Answers(methodName) ? (T)DeviceClock.Answer() : Empty<T>();
        public T Get<T>(string fieldName) => Empty<T>();
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) => Empty<T>();
        static T Empty<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T).IsArray) return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0);
            return default;
        }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        /// <summary>A new object with the same name, tag and kinds of components (as Instantiate makes from a prefab).</summary>
        internal GameObject Clone()
        {
            // No field values or child objects are copied, and the name gets no suffix. Unity's
            // Instantiate copies serialized fields and the child hierarchy, and appends "(Clone)"
            // to the name.
            var c = new GameObject(name) { tag = tag };
            foreach (var comp in components)
                if (!(comp is Transform)) c.AddComponent(comp.GetType());
            return c;
        }
    }

    public static partial class Resources
    {
        /// <summary>The framework's prefabs: the offscreen renderer is an object with a camera.</summary>
        static readonly Dictionary<string, Func<Object>> prefabs = new Dictionary<string, Func<Object>>
        {
            ["Prefabs/Offscreen"] = () => Prefab("Offscreen", typeof(Camera)),
        };

        static GameObject Prefab(string name, params Type[] components)
        {
            // Awake runs on these components as they are added, which Unity never does for a
            // prefab asset. Removing the object from Engine.Objects keeps it out of Find and the
            // frame loop.
            var go = new GameObject(name, components);
            Engine.Objects.Remove(go);
            return go;
        }

        internal static Object LoadPrefab(string path) => prefabs.TryGetValue(path, out var make) ? make() : null;
    }

    public partial struct Touch
    {
        public Vector2 deltaPosition;
        public float deltaTime;
    }

    public partial struct Vector2
    {
        public void Set(float newX, float newY) { x = newX; y = newY; }
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public void Normalize()
        {
            float m = (float)Math.Sqrt(x * x + y * y);
            if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; }
        }
    }

    public partial struct Vector3
    {
        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
    }

    public partial struct Color
    {
        public static bool operator ==(Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public partial struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
    }

    public partial class Transform
    {
        /// <summary>
        /// Children are found by scanning every object in creation order. GetChild therefore
        /// follows that order, not a sibling order kept by the transform as in Unity.
        /// </summary>
        List<Transform> Children() => Engine.Objects.FindAll(o => o.transform.parent == this).ConvertAll(o => o.transform);
        public int childCount => Children().Count;
        public Transform GetChild(int index) => Children()[index];
    }

    /// <summary>A GPU buffer handed to a material; the stand-in keeps nothing.</summary>
    public partial class ComputeBuffer : IDisposable
    {
        public ComputeBuffer(int count, int stride) { }
        public void Dispose() { }
    }

}

