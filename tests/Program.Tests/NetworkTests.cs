/*
 * Integration tests of the client's login, mail, save storage, config tables and payment, run
 * against a server process started fresh for each test; xUnit makes a new class instance per test.
 * Run drives the engine frame by frame until a condition holds. Login resets the engine and the
 * static flags the game keeps between runs, so every login starts from a clean client. Dispose
 * drops the connection before the server is ended.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The client's network code (NetSender, NetReceiver, GSNetManager) against the
    /// server stand-in, started in its own process on free ports.</summary>
    [Collection("engine")]
    public class NetworkTests : IDisposable
    {
        readonly ServerProcess server = new ServerProcess();

        public NetworkTests()
        {
            // Client files go into a folder inside the server's data folder, so they are removed
            // along with it when the server is disposed.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(server.DataDir, "client"));
        }

        public void Dispose()
        {
            // The Unity object's bool test is false when the manager was never created or has been
            // destroyed, so a test that never logged in skips the disconnect.
            if (Globals.Instance.MGSNetManager) Globals.Instance.MGSNetManager.Disconnect();
            server.Dispose();
        }

        /// <summary>
        /// Steps the engine 0.05 s at a time, so 400 frames make 20 s of game time, until the
        /// condition holds. The short sleep gives the server process time to answer. On running out
        /// it returns false instead of throwing, and callers assert on the result.
        /// </summary>
        static bool Run(Func<bool> until, int frames = 400)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(0.05f);
                if (until()) return true;
                System.Threading.Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>Starts the game pointed at the server and logs in with the built-in login as
        /// the given device.</summary>
        GSNetManager Login(string device)
        {
            // Statics such as loginFinish, FirstDownloadSys and PayFailed outlive Engine.Reset, so
            // they are cleared here by hand. PlayerPrefs are reloaded before the server address
            // and port are set in them.
            if (Globals.Instance.MGSNetManager) Globals.Instance.MGSNetManager.Disconnect();
            Engine.Reset();
            GameDefines.loginFinish = false;
            OssManager.FirstDownloadSys = false;
            CYReceiver.PayFailed = false;
            PlayerPrefs.Reload();
            PlayerPrefs.SetString("ServerAddress", "127.0.0.1");
            PlayerPrefs.SetInt("ServerPort", server.LoginPort);
            // The app as a start makes it (its global scripts, the device bridge); the title
            // waits for its login button.
            Player.RunScript(new[] { "start", "frames 1" });
            GSNetManager net = Globals.Instance.MGSNetManager;
            // The device value must be set before the login starts.
            net.SetUserMacDerivce(device);
            ThirdPartyPlatform.AtlanticLogin();
            // Waits up to 1200 frames (60 s of game time) without asserting. Callers check the
            // outcome, which also lets a refused login be tested.
            Run(() => net.HasEnterGS && GameDefines.loginFinish, 1200);
            return net;
        }

        [Fact]
        public void New_account_logs_in_and_enters_the_game_server()
        {
            GSNetManager net = Login("a31415926x");
            Assert.True(net.IsUserVerify);
            Assert.True(net.HasEnterGS);
            Assert.True(GameDefines.loginFinish);
            Assert.True(Globals.Instance.MGameDataManager.MActorData.PlayerID > 0);
        }

        [Fact]
        public void Same_account_with_another_password_is_refused()
        {
            Assert.True(Login("b27182818x").HasEnterGS);
            // Same digits, so the same account name; other letters, so another password.
            GSNetManager net = Login("c27182818y");
            Assert.False(net.IsUserVerify);
            Assert.False(net.HasEnterGS);
        }

        [Fact]
        public void Mail_sent_to_oneself_arrives_in_the_list_and_can_be_deleted()
        {
            Assert.True(Login("d16180339x").HasEnterGS);
            MailManager mails = Globals.Instance.MMailManager;
            // The mail is addressed to the player's own name, so it comes back in the inbox.
            NetSender.Instance.SendMail(Globals.Instance.MGameDataManager.MActorData.BasicData.Name, "race at noon", 0);
            NetSender.Instance.GetMailList(0, 30);
            Assert.True(Run(() => mails.InBoxMailList.Count == 1, 100));
            Assert.Equal("race at noon", mails.InBoxMailList[0].Text);

            NetSender.Instance.DeleteMail(mails.InBoxMailList[0].MailID);
            Assert.True(Run(() => mails.InBoxMailList.Count == 0, 100));
        }

        [Fact]
        public void Save_is_uploaded_to_oss_downloaded_and_deleted()
        {
            Assert.True(Login("e14142135x").HasEnterGS);
            OssManager oss = Globals.Instance.MOssManager;
            // The login's key request brings the storage keys that the transfers use.
            Assert.True(Run(() => oss.GetUploadAccessKeyIdby().Length > 0 && oss.GetDownloadAccessKeyId().Length > 0, 200));
            Type monkeyData = typeof(OssManager).Assembly.GetType("Assets.Scripts.data.MonkeyData");
            byte[] content = System.Text.Encoding.UTF8.GetBytes("team save " + new string('x', 200));
            // The game queues a save here; OssManager.FixedUpdate sends it through MonkeyData.
            monkeyData.GetMethod("SaveDataToOss", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { content, "save_slotNum1", 10L, "1", "file1", 1 });
            Assert.True(Run(() =>
            {
                // The list is requested again on every frame, because a single request may be
                // answered before the queued save has been uploaded.
                NetSender.Instance.RequestGetScordList();
                return oss.GetScordList().Count == 1;
            }, 200));
            OssManager.ScordStru save = oss.GetScordList().Values.First();

            oss.DownLoadFromOss(save.operatId);
            Assert.True(Run(() => oss.isDownLoadDataPrepared, 100));
            // The downloaded bytes are still compressed; decompressing them must give back exactly
            // the uploaded content.
            byte[] downloaded = (byte[])monkeyData.GetField("TestDownloadNetPlayerData").GetValue(null);
            Assert.Equal(content, CompressioManager.Instance.DecompressionMemoryData(downloaded));

            NetSender.Instance.RequestDelScord(save.operatId);
            Assert.True(Run(() => oss.GetScordList().Count == 0, 100));
        }

        [Fact]
        public void Config_tables_load_from_the_packaged_files()
        {
            // No server is needed: creating the global scripts alone loads the tables from the
            // packaged files.
            Engine.Reset();
            Starter.CreateGlobalScript();
            DataTableManager tables = Globals.Instance.MDataTableManager;
            Assert.Equal(new[] { 100, 200, 300, 400, 500 }, tables.GetConfig<GameSettingConfig>().GetConvoyCoinList());
            Assert.Equal(60, tables.GetConfig<PayConfig>()._mTaskObjectDic["gp60"].game_num);
            Assert.Equal(2, tables.GetConfig<HelpConfig>().GetSecondHelpObjList(1).Count);
        }

        [Fact]
        public void Order_stays_unpaid()
        {
            Assert.True(Login("f57721566x").HasEnterGS);
            NetSender.Instance.RequestPayAddOrder("gp60", "1", "lordalix_in");
            // Spends 20 frames on a condition that never holds, giving the order reply time to
            // arrive; the return value is ignored.
            Run(() => false, 20);
            // A success report with blank and made-up fields must be answered with a failure,
            // which sets PayFailed.
            NetSender.Instance.SendServer_PaySucess("lordalix_in", "pkg", "gp60", "token", "sig", "", 1, "");
            Assert.True(Run(() => CYReceiver.PayFailed, 100));
            NetSender.Instance.Get_Player_Pay_Info_Req();
            Run(() => false, 20);
            // After the pay info has been fetched again, the first-charge flag must still be
            // unset.
            Assert.False(Globals.Instance.MGameDataManager.MActorData.MShopListManager.IsHasFirstCharge);
        }
    }
}
