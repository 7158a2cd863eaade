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
            ThirdPartyPlatform.showNotifyWait = 0;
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
        /// platform's notice, each pressed again until the title has taken it (on a busy machine
        /// the title may not be up a second after the start); then frames (at most ten seconds
        /// more) until the login is done.</summary>
        public GameRun Login()
        {
            Run("start", "wait 1");
            for (int i = 0; i < 20 && main.AppData.IsShowLoginBTN; i++) Run("key Return", "wait 0.5");
            for (int i = 0; i < 20 && ThirdPartyPlatform.NoticeContralLoginServer; i++) Run("key Return", "wait 0.5");
            Run("wait 1.5");
            for (int i = 0; i < 20 && !(GameDefines.loginFinish && Globals.Instance.MGSNetManager.HasEnterGS); i++) Run("wait 0.5");
            return this;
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
