using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using rennotia;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The network jobs from the start: the game logged in through its title (GameRun),
    /// then the server or the network doing what it does to a player in the game.</summary>
    [Collection("engine")]
    public class NetJobsTests : IDisposable
    {
        static readonly Type GameLog = typeof(NetSender).Assembly.GetType("Assets.MonkeyScript.MonkeyGameLog");

        /// <summary>Each test is a new start of the game: the statics a new process starts with
        /// (the title's login button among them).</summary>
        public NetJobsTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            main.AppData.IsShowLoginBTN = true;
            ThirdPartyPlatform.NoticeContralLoginServer = false;
            GameDefines.waitLoadingLogin = false;
            GameDefines.hasAsksdkLogin = false;
            CYReceiver.IsKickOutByServer = false;
            CYReceiver.RealTimeError = false;
            GameDefines.isMultiPlayerLogin = false;
            main.AppData.ConnectErrorState = 0;
            Globals.Instance.Is_NextFlagRestart = false;
            OssManager.FirstDownloadSys = false;
            OssManager.OssSaveBucketIng = false;
            OssManager.GetKeyIng = false;
            OssManager.OssSaveBucketName = string.Empty;
            OssManager.OssGetBucketName = false;
            ((System.Collections.IDictionary)typeof(NetSender).Assembly.GetType("Assets.Scripts.data.MonkeyData")
                .GetField("OssUpdateListDic").GetValue(null)).Clear();
            GameDefines.IsEnableSave = false;
        }

        /// <summary>Runs frames in real time, as the player does, until the condition holds or the
        /// seconds have passed.</summary>
        static bool Until(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++)
            {
                Player.RunScript(new[] { "frames 1" });
            }
            return done();
        }

        /// <summary>Runs the game's clock ahead without waiting (timeouts, heartbeats), a tenth of a
        /// second a frame, until the condition holds or the game seconds have passed.</summary>
        static bool Ahead(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
            {
                Engine.Step(0.1f);
                Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>GameRun.Login, with the platform's notice answered until the title takes it
        /// (a dialog over the title may take the first key), then the login through to the game
        /// server.</summary>
        static GameRun LogIn(GameRun game)
        {
            game.Run("start", "wait 1", "key Return", "wait 1");
            for (int i = 0; i < 3 && ThirdPartyPlatform.NoticeContralLoginServer; i++)
            {
                game.Run("key Return", "wait 1");
            }
            Assert.True(Until(() => GameDefines.loginFinish, 5));
            return game;
        }

        static GSNetManager Net => Globals.Instance.MGSNetManager;

        static long RoleId => Globals.Instance.MGameDataManager.MActorData.PlayerID;

        static int Medals => main.AppData.GetInstance().GetMedal();

        static JsonElement State(ServerProcess server)
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(server.DataDir, "state.json"))).RootElement;
        }

        /// <summary>Saves whose upload the server was told is done.</summary>
        static int DoneSaves(ServerProcess server)
        {
            int n = 0;
            foreach (JsonElement save in State(server).GetProperty("Saves").EnumerateArray())
            {
                if (save.GetProperty("Done").GetBoolean()) n++;
            }
            return n;
        }

        /// <summary>The network between the client and the server's login port: Drop cuts every
        /// connection and refuses new ones, Resume takes them again on the same port.</summary>
        sealed class Relay : IDisposable
        {
            readonly int target;
            readonly List<Socket> open = new List<Socket>();
            TcpListener listener;
            public readonly int Port;

            public Relay(int target)
            {
                this.target = target;
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Accept(listener);
            }

            void Accept(TcpListener l)
            {
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            Socket client = l.AcceptSocket();
                            Socket server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            server.Connect(IPAddress.Loopback, target);
                            lock (open) { open.Add(client); open.Add(server); }
                            Pipe(client, server);
                            Pipe(server, client);
                        }
                    }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            static void Pipe(Socket from, Socket to)
            {
                new Thread(() =>
                {
                    byte[] buf = new byte[8192];
                    try
                    {
                        int n;
                        while ((n = from.Receive(buf)) > 0) to.Send(buf, n, SocketFlags.None);
                        to.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public void Drop()
            {
                listener.Stop();
                lock (open)
                {
                    foreach (Socket s in open) s.Close();
                    open.Clear();
                }
            }

            public void Resume()
            {
                listener = new TcpListener(IPAddress.Loopback, Port);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                Accept(listener);
            }

            public void Dispose()
            {
                Drop();
            }
        }

        [Fact]
        public void A_dropped_connection_shows_the_connect_error_then_reconnects()
        {
            using (GameRun game = new GameRun())
            using (Relay net = new Relay(game.Server.LoginPort))
            {
                PlayerPrefs.SetInt("ServerPort", net.Port);
                LogIn(game);
                Assert.True(Net.HasEnterGS);

                net.Drop();
                // The heartbeat finds the connection gone; two failed reconnections show the
                // connect error form over the game.
                Assert.True(Ahead(() => main.AppData.ConnectErrorState == 1, 60));
                Assert.Equal(form.SubForm.TYPE_CONECTERROR, ((form.SubForm)form.FormManager.GetInstance().GetTopForm()).type_);
                Assert.False(Net.HasEnterGS);

                net.Resume();
                Assert.True(Until(() => main.AppData.ConnectErrorState == 0 && Net.HasEnterGS, 8));
                form.SubForm top = form.FormManager.GetInstance().GetTopForm() as form.SubForm;
                Assert.False(top != null && top.type_ == form.SubForm.TYPE_CONECTERROR);
                // The ciphered headers go on from the session key: the server answers again.
                Globals.Instance.MOssManager.CurrServerTime = 0;
                Net.RequestHeartBeat();
                Assert.True(Until(() => Globals.Instance.MOssManager.CurrServerTime > 0, 3));
            }
        }

        [Fact]
        public void A_mail_with_medals_is_read_its_medals_taken_and_then_deleted()
        {
            // The first account made gets id 1001.
            string seed = "{\"Mails\":[{\"Id\":5,\"To\":1001,\"Title\":\"gift\",\"Text\":\"five medals\",\"SendTime\":1,"
                + "\"Items\":[{\"ItemId\":100,\"Num\":5}]}]}";
            using (GameRun game = LogIn(new GameRun(new ServerProcess(state: seed))))
            {
                system.BririlinService.GetInstance().NewGame(false);
                // The mail form, as the menu opens it.
                form.FormManager.GetInstance().Push(new form.SubForm(form.SubForm.TYPE_MAIL));
                MailManager mails = Globals.Instance.MMailManager;
                NetSender.Instance.GetMailState();
                Assert.True(Until(() => mails.NewMailCount == 1, 3));
                NetSender.Instance.GetMailList(0, 30);
                Assert.True(Until(() => mails.InBoxMailList.Count == 1, 3));
                Mail mail = mails.InBoxMailList[0];
                Assert.True(mail.IsHaveItem);

                NetSender.Instance.ReadMail(mail.MailID);
                NetSender.Instance.GetMailState();
                Assert.True(Until(() => mails.NewMailCount == 0, 3));

                // As the mail form's take button: the form gives the medals and takes the mail out
                // of the box.
                int before = Medals;
                NetSender.Instance.GetMailItem(mail.MailID, true);
                MailManager.MailsDataGet = -1;
                Assert.True(Until(() => mails.InBoxMailList.Count == 0, 3));
                Assert.Equal(before + 5, Medals);
                Assert.Equal(0, MailManager.MailsDataGet);

                // Emptied, it comes back without items, for the delete button.
                NetSender.Instance.GetMailList(0, 30);
                Assert.True(Until(() => mails.InBoxMailList.Count == 1, 3));
                Assert.False(mails.InBoxMailList[0].IsHaveItem);
                NetSender.Instance.DeleteMail(mail.MailID);
                Assert.True(Until(() => mails.InBoxMailList.Count == 0, 3));
                Assert.Equal(0, State(game.Server).GetProperty("Mails").GetArrayLength());
            }
        }

        [Fact]
        public void An_existing_account_logs_in_again_to_the_same_role()
        {
            ServerProcess server = new ServerProcess();
            long id;
            LogIn(new GameRun(server));
            id = RoleId;
            // As a new process starts.
            Dispose();
            using (GameRun again = LogIn(new GameRun(server)))
            {
                Assert.True(Net.HasEnterGS);
                Assert.True(GameDefines.loginFinish);
                Assert.Equal(id, RoleId);
                Assert.Equal(1, State(server).GetProperty("Accounts").GetArrayLength());
            }
        }

        [Fact]
        public void The_heartbeat_is_answered()
        {
            using (GameRun game = LogIn(new GameRun()))
            {
                Globals.Instance.MOssManager.CurrServerTime = 0;
                // The game's clock past the heartbeat interval.
                Assert.True(Ahead(() => Globals.Instance.MOssManager.CurrServerTime > 0, GSNetManager.HB_SEND_INTERVAL + 2));
                Assert.True(Net.Connected);
            }
        }

        [Fact]
        public void A_second_login_of_the_account_is_noticed_and_not_fought_back()
        {
            using (GameRun game = LogIn(new GameRun()))
            using (GameServerTests.Wire other = GameServerTests.Login(game.Server.LoginPort, SystemInfo.deviceUniqueIdentifier))
            {
                Assert.Equal(RoleId, other.RoleId);
                Assert.True(Until(() => GameDefines.isMultiPlayerLogin, 3));
                // The client does not reconnect over the other login.
                Ahead(() => false, GSNetManager.HB_SEND_INTERVAL * 2);
                Assert.Equal(10000, other.Ask<GS2C_Heartbeat_Res>((int)PacketOpcode.C2GS_HEARTBEAT_REQ, new C2GS_Heartbeat_Req()).errorCode);
            }
        }

        [Fact]
        public void A_managers_kick_ends_the_game()
        {
            using (GameRun game = LogIn(new GameRun()))
            using (GameServerTests.Wire gm = new GameServerTests.Wire(game.Server.GamePort))
            {
                Assert.Equal(10000, gm.Ask<GS2C_Gm_Kick_Out_Res>((int)PacketOpcode.GS2C_MANAGER_KICK_OUT, new C2GS_Gm_Kick_Out_Req { roleId = RoleId }).errorCode);
                Assert.True(Until(() => Application.quitRequested, 3));
                Assert.True(CYReceiver.IsKickOutByServer);
                Assert.Null(form.FormManager.GetInstance().GetTopForm());
            }
        }

        [Fact]
        public void The_login_step_of_the_game_log_reaches_the_server()
        {
            using (GameRun game = LogIn(new GameRun()))
            {
                string log = Path.Combine(game.Server.DataDir, "gamelog.txt");
                Assert.True(Until(() => File.Exists(log), 3));
                // Type 1100: the first-play steps; "login" is sent once a device has logged in.
                Assert.Contains("\t1100\tlogin", File.ReadAllText(log));
            }
        }

        [Fact]
        public void A_redeem_code_gives_its_medals_once_and_a_wrong_code_is_refused()
        {
            // Goods 100000: category 100 (currency), index 0 (medals).
            string seed = "{\"RedeemCodes\":{\"RACE1\":[{\"ItemId\":100000,\"Num\":10}]}}";
            using (GameRun game = LogIn(new GameRun(new ServerProcess(state: seed))))
            {
                system.BririlinService.GetInstance().NewGame(false);
                // An open SubForm gives the goods (the office menu, where the code is entered, is
                // one; the mail form stands in for it).
                form.FormManager.GetInstance().Push(new form.SubForm(form.SubForm.TYPE_MAIL));
                FieldInfo get = GameLog.GetField("DuihuanmaGet");
                int before = Medals;
                // As the code entry of the menu.
                get.SetValue(null, -1);
                NetSender.Instance.SendDuihuanma("RACE1");
                Assert.True(Until(() => (int)get.GetValue(null) == 0, 3));
                Assert.Equal(before + 10, Medals);

                get.SetValue(null, -1);
                NetSender.Instance.SendDuihuanma("RACE1");
                Assert.True(Until(() => (int)get.GetValue(null) == 0, 3));
                Assert.Equal(before + 10, Medals);

                get.SetValue(null, -1);
                NetSender.Instance.SendDuihuanma("NOPE");
                Assert.True(Until(() => (int)get.GetValue(null) == 0, 3));
                Assert.Equal(before + 10, Medals);
            }
        }

        [Fact]
        public void An_account_is_bound_to_a_name_and_unbound()
        {
            using (GameRun game = LogIn(new GameRun()))
            {
                NetSender.Instance.RequestUserBinding("racer1", "secret");
                Assert.True(Until(() => State(game.Server).GetProperty("Accounts")[0].GetProperty("BindName").ValueKind == JsonValueKind.String, 3));
                Assert.Equal("racer1", State(game.Server).GetProperty("Accounts")[0].GetProperty("BindName").GetString());
                Until(() => false, 0.5f);
                Assert.Equal("racer1", GameDefines.Setting_LoginName);

                NetSender.Instance.RequestUserUnbinding("racer1");
                Assert.True(Until(() => GameDefines.Setting_LoginName == string.Empty, 3));
                Assert.Equal(JsonValueKind.Null, State(game.Server).GetProperty("Accounts")[0].GetProperty("BindName").ValueKind);
            }
        }

        [Fact]
        public void The_system_save_is_uploaded_listed_and_deleted()
        {
            using (GameRun game = LogIn(new GameRun()))
            {
                // Saving opens once the grounds are entered (GameForm), which the title does not
                // reach from the player yet.
                GameDefines.IsEnableSave = true;
                main.AppData.GetInstance().SaveSystem();
                Assert.True(Until(() => DoneSaves(game.Server) == 1, 5));

                OssManager oss = Globals.Instance.MOssManager;
                NetSender.Instance.RequestGetScordList();
                Assert.True(Until(() => oss.GetScordList().Count == 1, 3));
                OssManager.ScordStru save = oss.GetScordList().Values.First();
                Assert.Equal(1, save._type);

                NetSender.Instance.RequestDelScord(save.operatId);
                Assert.True(Until(() => oss.GetScordList().Count == 0, 3));
                Assert.Equal(0, DoneSaves(game.Server));
            }
        }
    }
}
