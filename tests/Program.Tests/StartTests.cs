using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Runs the game from its start as the player does (Player.RunScript: the main camera, the
    /// object holding main.Main, the frame loop, taps and keys), pointed at a server stand-in of
    /// its own on free ports.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly ServerProcess Server;

        public GameRun(ServerProcess server = null)
        {
            Server = server ?? new ServerProcess();
            if (Globals.Instance.MGSNetManager) Globals.Instance.MGSNetManager.Disconnect();
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Server.DataDir, "client"));
            PlayerPrefs.Reload();
            PlayerPrefs.SetString("ServerAddress", "127.0.0.1");
            PlayerPrefs.SetInt("ServerPort", Server.LoginPort);
            GameDefines.loginFinish = false;
            // As a new process starts: the title's login button is up, no platform notice yet.
            main.AppData.IsShowLoginBTN = true;
            ThirdPartyPlatform.NoticeContralLoginServer = false;
            GameDefines.waitLoadingLogin = false;
            GameDefines.hasAsksdkLogin = false;
        }

        /// <summary>Runs script lines (see the head of player/Player.cs).</summary>
        public GameRun Run(params string[] lines)
        {
            Assert.Equal(0, Player.RunScript(lines));
            return this;
        }

        /// <summary>From the start to a login through the title: the login button, then the
        /// platform's notice.</summary>
        public GameRun Login()
        {
            return Run("start", "wait 1", "key Return", "wait 1", "key Return", "wait 3");
        }

        public string Screen => string.Join("\n", Engine.FrameText);

        public void Dispose()
        {
            if (Globals.Instance.MGSNetManager) Globals.Instance.MGSNetManager.Disconnect();
            Server.Dispose();
        }
    }

    [Collection("engine")]
    public class StartTests
    {
        [Fact]
        public void Title_login_makes_an_account_and_enters_the_game_server()
        {
            using (GameRun game = new GameRun().Login())
            {
                Assert.True(Globals.Instance.MGSNetManager.HasEnterGS);
                Assert.True(GameDefines.loginFinish);
                Assert.True(Globals.Instance.MGameDataManager.MActorData.PlayerID > 0);
            }
        }
    }
}
