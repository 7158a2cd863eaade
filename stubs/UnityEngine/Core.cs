// Stand-in for the Unity engine (the program's host). It draws nothing; it runs the
// MonoBehaviour messages, coroutines, timed Destroy, Time, Input and PlayerPrefs on a frame
// loop that the player (player/) or a test drives through Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;
        public string name { get; set; } = "";
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj is not null) Engine.ScheduleDestroy(obj, Time.time + t); }
        public static void DestroyImmediate(Object obj) { if (obj is not null) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.Objects)
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        /// <summary>
        /// Any object that is not a GameObject comes back as itself, not as a copy. Unity clones
        /// it, cloning a component together with its whole GameObject.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => original is GameObject go ? (T)(Object)go.Clone() : original;
        public override string ToString() => name;
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() where T : class => gameObject?.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject?.GetComponent(type);
        public new string name { get => gameObject?.name; set { if (gameObject != null) gameObject.name = value; } }
        public string tag { get => gameObject?.tag; set { if (gameObject != null) gameObject.tag = value; } }
        public void SendMessage(string methodName) => gameObject?.SendMessage(methodName);
    }

    public partial class Transform : Component
    {
        /// <summary>
        /// position and localPosition are separate fields here and never follow parent. In Unity
        /// each is derived from the other through the parent chain.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
    }

    public partial class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void Invoke(string methodName, float time) => StartCoroutine(Engine.Delay(this, methodName, time));
        public static void print(object message) => Debug.Log(message);
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.Objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }
        public GameObject gameObject => this;
        /// <summary>
        /// Only the flag changes here. Inactive objects still get Start, Update and OnGUI and are
        /// still found by Find. Unity stops updating them, skips them in those searches and sends
        /// OnDisable or OnEnable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Awake runs at once, even on an inactive object, and OnEnable is never sent in this
            // stub. Unity waits to call Awake until the object is active and follows it with
            // OnEnable.
            if (c is MonoBehaviour mb) Engine.Awake(mb);
            return c;
        }
        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : class => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// Components without the method are skipped silently, and a method that takes parameters
        /// is not matched. With its default options, Unity logs an error when nothing receives the
        /// message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToArray())
                c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(c, null);
        }
        public static GameObject Find(string name) => Engine.Objects.Find(o => o.name == name && !o.destroyed);
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws. Inactive objects
        /// are also returned here, while Unity skips them.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.Objects.Find(o => o.tag == tag && !o.destroyed);
    }

    /// <summary>The camera the code looks up as Camera.main; it renders nothing.</summary>
    public sealed partial class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public partial class YieldInstruction { }
    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal bool done;
    }
    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public static partial class Debug
    {
        public static event Action<string> Logged;
        static void Write(string kind, object message)
        {
            string line = kind + message;
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => time;
        /// <summary>
        /// Step never reads timeScale, so setting it changes neither deltaTime nor time. Unity
        /// scales both.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The frame loop: Awake on AddComponent, Start before a behaviour's first Update,
    /// then Update, coroutines, LateUpdate, OnGUI and timed Destroy each frame.</summary>
    public static partial class Engine
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<Coroutine, float> waits = new Dictionary<Coroutine, float>();

        public static void Reset()
        {
            Objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); waits.Clear();
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Application.quitRequested = false;
        }

        internal static void Awake(MonoBehaviour mb) => Call(mb, "Awake");
        internal static void Call(object target, string message)
        {
            // As the engine does, a message method may be private to a base class.
            MethodInfo m = null;
            for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null) return;
            var r = m.Invoke(target, null);
            if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        internal static void ScheduleDestroy(Object obj, float at) => pendingDestroy.Add((obj, at));
        internal static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            // For a GameObject, OnDestroy is looked up on the GameObject itself rather than on its
            // components. Unity sends OnDestroy to each component and also destroys child objects.
            if (obj is GameObject go) { foreach (var c in go.components) c.destroyed = true; Objects.Remove(go); Call(go, "OnDestroy"); }
            else if (obj is Component c) { c.gameObject?.components.Remove(c); if (c is MonoBehaviour) Call(c, "OnDestroy"); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        internal static void StopCoroutine(IEnumerator e) => coroutines.FindAll(c => c.root == e).ForEach(StopCoroutine);
        internal static void StopCoroutines(MonoBehaviour mb) => coroutines.FindAll(c => c.owner == mb).ForEach(StopCoroutine);
        internal static IEnumerator Delay(MonoBehaviour mb, string method, float t) { yield return new WaitForSeconds(t); Call(mb, method); }

        static void Advance(Coroutine co)
        {
            if (waits.TryGetValue(co, out var until)) { if (Time.time < until) return; waits.Remove(co); }
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: waits[co] = Time.time + w.seconds; return;
                    case CustomYield y: co.stack.Push(WaitWhile(y)); continue;
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    case Coroutine other: if (!other.done) { co.stack.Push(WaitFor(other)); } return;
                    // null, WaitForEndOfFrame and any other yielded value resume on the next Step.
                    // Unity resumes WaitForEndOfFrame at the end of the same frame.
                    default: return;
                }
            }
            co.done = true;
        }
        static IEnumerator WaitFor(Coroutine other) { while (!other.done) yield return null; }
        static IEnumerator WaitWhile(CustomYield y) { while (y.keepWaiting) yield return null; }

        /// <summary>Runs one frame of <paramref name="dt"/> seconds.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            foreach (var mb in Behaviours()) if (!mb.started) { mb.started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per Step, whatever dt is. Unity runs it on its fixed
            // timestep, zero or more times per frame.
            foreach (var mb in Behaviours()) Call(mb, "FixedUpdate");
            foreach (var mb in Behaviours()) Call(mb, "Update");
            foreach (var co in coroutines.ToArray()) { if (co.done || co.owner.destroyed) { coroutines.Remove(co); continue; } Advance(co); if (co.done) coroutines.Remove(co); }
            foreach (var mb in Behaviours()) Call(mb, "LateUpdate");
            // OnGUI runs once for the frame's mouse event, if any, and once to repaint.
            foreach (var type in Event.FrameEvents())
            {
                Event.current.type = type;
                if (type == EventType.Repaint) { FrameText.Clear(); lastText = default; }
                foreach (var mb in Behaviours()) Call(mb, "OnGUI");
            }
            foreach (var d in pendingDestroy.ToArray()) if (Time.time >= d.at) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Objects.ToArray())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) list.Add(mb);
            return list;
        }

        /// <summary>The strings handed to be drawn in the last frame, in order; glyphs drawn one
        /// after another on one line are joined into one string.</summary>
        public static readonly List<string> FrameText = new List<string>();
        static Rect lastText;

        internal static void AddFrameText(Rect position, string text)
        {
            bool sameLine = position.y == lastText.y || (float.IsNaN(position.y) && float.IsNaN(lastText.y));
            if (FrameText.Count > 0 && sameLine && !(position.x < lastText.x))
                FrameText[FrameText.Count - 1] += text;
            else
                FrameText.Add(text);
            lastText = position;
        }
    }

    /// <summary>Base of yield objects that wait while keepWaiting is true.</summary>
    public abstract partial class CustomYield : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
