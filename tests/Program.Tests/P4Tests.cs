using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The system services as the program joins them: coins and their log, a store purchase that
    /// stays unpaid until the store says paid, friends and the account-linked ranking against the
    /// game's server stand-in.
    /// </summary>
    [Collection("engine")]
    public class P4Tests
    {
        const float Dt = 0.05f;
        static readonly HttpClient http = new HttpClient();

        /// <summary>Starts the application as the player does and runs frames until the title is up.</summary>
        static void StartApp()
        {
            Engine.Reset();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Main").AddComponent<main.Main>();
            form.FormManager fm = form.FormManager.GetInstance();
            RunUntil(() => fm.GetTopForm() is form.TitleForm, 200);
        }

        /// <summary>Runs frames, giving the requests on other threads real time between them.</summary>
        static void RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Engine.Step(Dt);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>Points the game's web addresses at the server and logs this device in.</summary>
        static system.BririlinService UseServer(ServerProcess server)
        {
            bririlin.common.cfg.Config.WEB_SERVER = "http://127.0.0.1:" + server.HttpPort;
            bririlin.common.cfg.Config.Init(null);
            system.BririlinService service = system.BririlinService.GetInstance();
            service.Init(0, bririlin.common.cfg.Config.WEB_SERVER, bririlin.common.cfg.Config.WEB_SERVER, null, 2, false);
            service.ConnectLogin(true, false);
            return service;
        }

        static string Get(string url) => http.GetStringAsync(url).Result;

        /// <summary>Runs a coroutine of the program on main.Main until it has finished.</summary>
        static void Run(System.Collections.IEnumerator routine)
        {
            bool done = false;
            main.Main.GetInstance().StartCoroutine(Then(routine, () => done = true));
            RunUntil(() => done, 600);
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action after)
        {
            yield return main.Main.GetInstance().StartCoroutine(routine);
            after();
        }

        [Fact]
        public void Coins_added_and_spent_keep_their_log()
        {
            StartApp();
            var coin = system.coin.MyCoin.GetInstance();
            coin.NewGame(false);

            coin.AddCoin(100, system.coin.MyCoin.LOGTYPE_LOGIN);
            coin.UseCoin(30, system.coin.MyCoin.LOGTYPE_GAME, 7);
            coin.UseCoin(500, system.coin.MyCoin.LOGTYPE_GAME);

            Assert.Equal(70, coin.GetCoin());
            var log = coin.GetLog();
            Assert.Equal(2, log.Count);
            Assert.Equal((1, 0, 100), ((int)log[0].Type, (int)log[0].Before, (int)log[0].After));
            Assert.Equal((4, 100, 70, 7), ((int)log[1].Type, (int)log[1].Before, (int)log[1].After, (int)log[1].Params[0]));
        }

        [Fact]
        public void Coins_are_spent_from_the_free_set_and_paid_sets_not_reported_paid_drop_on_reading_the_backup()
        {
            StartApp();
            var billing = system.billing.MyBilling.GetInstance();
            billing.Init();
            var coin = system.coin.MyCoin.GetInstance();
            coin.NewGame(false);
            coin.AddCoin(10, system.coin.MyCoin.LOGTYPE_LOGIN);
            coin.AddCoin(150, billing.GetItem("medal_150_case0"), system.coin.MyCoin.LOGTYPE_SHOP);
            coin.UseCoin(40);
            Assert.Equal((-30, 150, 120), (coin.GetFreeCoin(), coin.GetPayCoin(), coin.GetCoin()));

            byte[] backup = coin.WriteGame();
            coin.NewGame(false);
            coin.LoadGame(backup);
            Assert.Equal((-30, 0, 3), (coin.GetFreeCoin(), coin.GetPayCoin(), coin.GetLog().Count));
        }

        [Fact]
        public void Purchase_stays_unpaid_until_the_store_says_paid_and_then_applies_once()
        {
            StartApp();
            StoreController.Clear();
            var billing = system.billing.MyBilling.GetInstance();
            billing.Init();
            var coin = system.coin.MyCoin.GetInstance();
            coin.NewGame(false);
            system.billing.ui.BillingItem item = billing.GetItem("medal_750_case0");

            billing.LaunchPurchaseFlow(item);
            billing.RegistApplyTask(true);
            billing.UpdateApplyTask(true);
            Assert.True(StoreController.IsPending("medal_750_case0"));
            Assert.False(billing.CheckNextConsume());
            Assert.Equal(0, coin.GetCoin());

            StoreController.SetPaid("medal_750_case0", ProductType.Consumable);
            Assert.True(billing.CheckNextConsume());
            for (int i = 0; i < 2; i++)
            {
                billing.RegistApplyTask(true);
                billing.UpdateApplyTask(true);
            }

            Assert.Equal(750, coin.GetPayCoin());
            Assert.Empty(StoreController.GetPaidProducts());
            Assert.Equal(system.billing.ui.PurchaseRecord.PROVISION, billing.GetPurchaseLog().Single().GetState());
        }

        [Fact]
        public void Friend_registered_and_applied_through_FriendData_comes_back_in_the_list()
        {
            StartApp();
            using (var server = new ServerProcess())
            {
                system.BririlinService service = UseServer(server);
                string cgi = bririlin.common.cfg.Config.WEB_SERVER + "/android/gm132/cgi/";
                // Another player's device registers its name.
                string rival = Get(cgi + "login.php?uid=rival-device").Substring(3);
                Get(cgi + "friend/regist_friend.php?uid=rival-device&name=Rival&m=5");

                var friends = system.friend.MyFriend.GetInstance();
                friends.CgiRegistFriend("Rennteam", 12);
                friends.SetFriendName("Rennteam");
                system.friend.ui.Friend found = friends.CgiSearchFriend(rival);
                friends.CgiApplyFriend(bririlin.unity.util.SecureString.ToString(found.friendId_));
                Assert.Equal(0, friends.CgiGetFriendList().Size());

                // The rival accepts the request.
                Get(cgi + "friend/friend_approve.php?uid=rival-device&friendid=" + service.GetFriendId() + "&max=40");
                java.util.Vector list = friends.CgiGetFriendList();
                var friend = (system.friend.ui.Friend)list.ElementAt(0);
                Assert.Equal((1, rival, "Rival\b", 5), (list.Size(), friend.friendId_.Get(), friend.name_.Get(), friend.minute_.Get()));
                Assert.Throws<System.IO.IOException>(() => friends.CgiApplyFriend(rival));
            }
        }

        [Fact]
        public void Score_sent_by_RankingForm_comes_back_in_the_ranking_page()
        {
            StartApp();
            var opened = new List<string>();
            Action<string> onLog = line => { if (line.StartsWith("OpenURL ")) lock (opened) opened.Add(line.Substring(8)); };
            Debug.Logged += onLog;
            try
            {
                using (var server = new ServerProcess())
                {
                    UseServer(server);
                    string pid = cfg.MyConfig.PID.ToString();
                    system.form.LoginForm.SetKey();
                    var login = new system.form.LoginForm();
                    Run(login.OpenLoginPage());
                    Get(opened.Single()); // the player signs in on the page the game opened
                    Run(login.GetUsrObjIdFromSrv(system.form.LoginForm.GetKey()));
                    Assert.True(system.form.LoginForm.IsLogined());

                    var ranking = new system.form.RankingForm();
                    Run(ranking.SetRankData("12,345", "1", pid));
                    Run(ranking.OpenRankPage("1", pid));

                    string page = Get(opened[1]);
                    Assert.Contains("<li class=\"me\">12345</li>", page);
                }
            }
            finally
            {
                Debug.Logged -= onLog;
            }
        }
    }
}
