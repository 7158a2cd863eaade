using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The title's continue: a team made and saved by one start of the game (the player, a process
    /// of its own), read back by the next start (this process's first) from the cloud saves.
    /// </summary>
    [Collection("engine")]
    public class ContinueTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>Runs the player (the README's player, from the tests' build) on script lines,
        /// pointed at the server and at its data folder as the device's; at most two minutes.</summary>
        internal static string RunPlayer(ServerProcess server, params string[] lines)
        {
            string script = Path.Combine(server.DataDir, "script.txt");
            File.WriteAllLines(script, lines);
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
            psi.ArgumentList.Add(script);
            psi.Environment["UNITY_DATA_PATH"] = Path.Combine(server.DataDir, "client");
            psi.Environment["GAME_SERVER_ADDRESS"] = "127.0.0.1";
            psi.Environment["GAME_SERVER_PORT"] = server.LoginPort.ToString();
            psi.Environment["GAME_WEB_SERVER"] = "http://127.0.0.1:" + server.HttpPort;
            using (Process p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(120000))
                {
                    p.Kill(true);
                }
                p.WaitForExit();
                return output.Result + error.Result;
            }
        }

        /// <summary>The saves the server holds as stored (their upload reported done).</summary>
        static JsonElement[] Saves(ServerProcess server)
        {
            JsonElement state = JsonDocument.Parse(File.ReadAllText(Path.Combine(server.DataDir, "state.json"))).RootElement;
            return state.GetProperty("Saves").EnumerateArray().Where(s => s.GetProperty("Done").GetBoolean()).ToArray();
        }

        /// <summary>The player's script of a first start: the login, a new team from the title's
        /// menu (as GroundsTests), its grounds, which save the game once set up.</summary>
        internal static readonly string[] NewTeam = { "start", "wait 1", "key Return", "wait 1", "key Return", "wait 10",
            "key Return", "wait 4",
            "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2",
            "type Rennteam", "frames 2", "key Return", "frames 2",
            "key UpArrow", "frames 2", "key Return", "wait 15" };

        [Fact]
        public void A_team_saved_by_the_game_continues_after_a_restart()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // The first start: the login, a new team from the title's menu (as GroundsTests),
                // its grounds, which save the game (the system save and the team's) once set up.
                string log = RunPlayer(server, NewTeam);
                JsonElement[] saves = Saves(server);
                JsonElement team = saves.FirstOrDefault(s => s.GetProperty("Type").GetInt32() == 2);
                Assert.True(saves.Any(s => s.GetProperty("Type").GetInt32() == 1) && team.ValueKind != JsonValueKind.Undefined,
                    File.ReadAllText(Path.Combine(server.DataDir, "state.json")) + string.Join("\n", log.Split('\n').TakeLast(30)));
                // The stored save's name is the team's, without the input's end mark (MonkeyData.SaveData).
                Assert.Equal("Rennteam", team.GetProperty("FName").GetString());

                // The restart: the login, the cloud saves read; Start on the title's menu continues
                // (frames, at most twenty seconds, until the grounds are set up).
                using (GameRun game = TitleTests.LoggedIn(server))
                {
                    form.FormManager fm = form.FormManager.GetInstance();
                    game.Run("key Return", "frames 2");
                    Stopwatch clock = Stopwatch.StartNew();
                    while (!(fm.GetTopForm() is form.GameForm && GameDefines.IsEnableSave) && !Application.quitRequested && clock.ElapsedMilliseconds < 20000)
                    {
                        game.Run("frames 1");
                    }
                    Assert.IsType<form.GameForm>(fm.GetTopForm());
                    main.AppData apdat = main.AppData.GetInstance();
                    Assert.Equal("Rennteam", apdat.save_.strs[0].Replace("\b", string.Empty));
                    Assert.Equal(team.GetProperty("Gold").GetInt64(), apdat.save_.lngs[0]);
                }
            }
        }
    }
}
