// The player: does the Unity player's part and no more. It makes the objects the code looks up,
// runs the frame loop of the engine stand-in at 30 frames a second, feeds taps, keys and waits from
// an input script, and prints Debug.Log lines and, on request, the text drawn in the last frame.
//
// Usage: dotnet run --project player -- [script]   (no script: "start", then "wait 3" and "text")
// Script lines (# starts a comment):
//   start              make the main camera and the object that holds main.Main
//   add <Class> [name] add a MonoBehaviour by its class name on a new object
//   wait <seconds>     run frames for that long        frames <n>   run n frames
//   tap <x> <y>        touch down and up at x,y (pixels, y from the top of the screen)
//   hold <x> <y> <s>   touch down at x,y, run frames for s seconds, then let go
//   key <KeyCode>      press a key for one frame       type <text>  type text
//   text               print the text drawn in the last frame
//   objects            print the live objects and their components
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Player
{
    const float Dt = 1f / 30f;

    static int Main(string[] args)
    {
        return RunScript(args.Length > 0 ? File.ReadAllLines(args[0]) : new[] { "start", "wait 3", "text" });
    }

    /// <summary>Runs the lines of an input script (the tests run theirs through this too).</summary>
    public static int RunScript(string[] lines)
    {
        foreach (var raw in lines)
        {
            var line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            var w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = w.Length > 1 ? w[1] : "";
            switch (w[0])
            {
                case "start":
                    new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                    Add("main.Main", "Main");
                    break;
                case "add": var a = arg.Split(' '); Add(a[0], a.Length > 1 ? a[1] : a[0]); break;
                case "wait": Run((int)Math.Ceiling(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Dt)); break;
                case "frames": Run(int.Parse(arg)); break;
                case "tap":
                case "hold":
                    var p = arg.Split(' ').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Input.MouseDown(p[0], Screen.height - p[1]); Run(w[0] == "tap" ? 1 : Math.Max(1, (int)Math.Ceiling(p[2] / Dt))); Input.MouseUp(); Run(1);
                    break;
                case "key": Input.Press(Enum.Parse<KeyCode>(arg)); Run(1); break;
                case "type": Input.Type(arg); Run(1); break;
                case "text": Console.WriteLine("--- screen ---"); foreach (var t in Engine.FrameText) Console.WriteLine(t); Console.WriteLine("--------------"); break;
                case "objects":
                    foreach (var go in Engine.Objects) Console.WriteLine(go.name + ": " + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)));
                    break;
                default: Console.Error.WriteLine("unknown script line: " + line); return 2;
            }
            if (Application.quitRequested) break;
        }
        return 0;
    }

    static void Add(string className, string objectName)
    {
        var type = AppDomain.CurrentDomain.GetAssemblies().Concat(new[] { typeof(destroyThisTimed).Assembly })
            .SelectMany(a => a.GetTypes()).FirstOrDefault(t => (t.FullName == className || t.Name == className) && typeof(MonoBehaviour).IsAssignableFrom(t));
        if (type == null) throw new ArgumentException("no MonoBehaviour named " + className);
        new GameObject(objectName).AddComponent(type);
    }

    static void Run(int frames)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            Engine.Step(Dt);
            int ahead = (int)((i + 1) * Dt * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }
}
