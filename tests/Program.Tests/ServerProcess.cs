// Starts the game's server stand-in (stubs/GameServer) in its own process on free ports, with its
// own data folder, for a test; Dispose ends it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Program.Tests
{
    /// <summary>
    /// The server picks its own ports and reports them in its first line of output, so several
    /// instances can run side by side without colliding.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        /// <summary>
        /// Guards the one-time build, since servers for different test classes may be constructed
        /// at the same time. dll then caches the built path for the rest of the run.
        /// </summary>
        static readonly object buildLock = new object();
        static string dll;

        readonly Process proc;
        public int LoginPort { get; private set; }
        public int GamePort { get; private set; }
        public int HttpPort { get; private set; }
        /// <summary>The server's GAMESERVER_DATA folder; a state.json written there before the
        /// start seeds the server.</summary>
        public string DataDir { get; private set; }
        /// <summary>
        /// Filled from the server's stderr as lines arrive through the process events, so every
        /// access locks the list.
        /// </summary>
        public readonly List<string> ErrorLines = new List<string>();

        /// <summary>dataDir: null for a new temp folder (removed on Dispose); state: the JSON of a
        /// state.json to start from (see stubs/GameServer/Store.cs), or null.</summary>
        public ServerProcess(string dataDir = null, string state = null)
        {
            // Only a folder created here is deleted on Dispose; a folder passed in is left for the
            // caller.
            ownDir = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "gameserver-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            if (state != null)
            {
                File.WriteAllText(Path.Combine(DataDir, "state.json"), state);
            }
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add(Dll());
            // Port 0 for each listener lets the server choose free ports.
            foreach (string a in new[] { "--login-port", "0", "--game-port", "0", "--http-port", "0" })
            {
                psi.ArgumentList.Add(a);
            }
            psi.Environment["GAMESERVER_DATA"] = DataDir;
            proc = Process.Start(psi);
            // Completes with the first non-null stdout line, or with an empty string if the
            // process exits first. TrySetResult turns every later line and the exit after them
            // into no-ops.
            TaskCompletionSource<string> first = new TaskCompletionSource<string>();
            proc.OutputDataReceived += (s, e) => { if (e.Data != null) first.TrySetResult(e.Data); };
            proc.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (ErrorLines) ErrorLines.Add(e.Data); };
            proc.Exited += (s, e) => first.TrySetResult("");
            // Exited is raised only when EnableRaisingEvents is set. Reading starts only after all
            // the handlers are attached.
            proc.EnableRaisingEvents = true;
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            if (!first.Task.Wait(TimeSpan.FromSeconds(30)))
            {
                // Dispose runs before the throw, because a failing constructor leaves the caller
                // no object to dispose.
                Dispose();
                throw new TimeoutException("the game server did not start");
            }
            // A first line such as "login=5000 game=5001 http=5002" yields the three ports in that
            // order. Any other line, including the empty one from an early exit, fails with the
            // collected stderr.
            Match m = Regex.Match(first.Task.Result, @"login=(\d+) game=(\d+) http=(\d+)");
            if (!m.Success)
            {
                Dispose();
                throw new InvalidOperationException("the game server did not start: " + first.Task.Result + " " + string.Join("\n", ErrorLines));
            }
            LoginPort = int.Parse(m.Groups[1].Value);
            GamePort = int.Parse(m.Groups[2].Value);
            HttpPort = int.Parse(m.Groups[3].Value);
        }

        readonly bool ownDir;

        /// <summary>Builds the server once per test run and gives its assembly.</summary>
        static string Dll()
        {
            lock (buildLock)
            {
                if (dll != null)
                {
                    return dll;
                }
                string dir = AppContext.BaseDirectory;
                // Walks up from the test output folder to the first folder that holds
                // Program.csproj. Running past the file system root throws.
                while (dir != null && !File.Exists(Path.Combine(dir, "Program.csproj")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                if (dir == null)
                {
                    throw new DirectoryNotFoundException("Program.csproj not found above " + AppContext.BaseDirectory);
                }
                string project = Path.Combine(dir, "stubs", "GameServer");
                string outDir = Path.Combine(project, "bin", "test");
                // Builds quietly into bin/test under the server project, so the assembly's path is
                // fixed and known.
                ProcessStartInfo psi = new ProcessStartInfo("dotnet", "build \"" + project + "\" -nologo -v q -o \"" + outDir + "\"")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                };
                using (Process p = Process.Start(psi))
                {
                    // Reads all the output before waiting for exit, so a full output pipe cannot
                    // stall the build.
                    string log = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                    {
                        throw new InvalidOperationException("building the game server failed:\n" + log);
                    }
                }
                dll = Path.Combine(outDir, "GameServer.dll");
                return dll;
            }
        }

        public void Dispose()
        {
            try
            {
                if (!proc.HasExited)
                {
                    // Kill(true) ends the whole process tree, and the wait gives it up to 5 s. An
                    // InvalidOperationException, which is raised when there is no process left to
                    // query or kill, is ignored.
                    proc.Kill(true);
                    proc.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            proc.Dispose();
            if (ownDir)
            {
                // A folder that cannot be deleted, or is already gone, is left as it is rather
                // than failing the test.
                try { Directory.Delete(DataDir, true); } catch (IOException) { }
            }
        }
    }
}
