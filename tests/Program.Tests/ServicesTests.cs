using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The system services as the program joins them, from the game's start against its own
    /// server stand-in: coins and their log, a store purchase that stays unpaid until the store
    /// says paid, friends and the account-linked ranking.
    /// </summary>
    [Collection("engine")]
    public class ServicesTests
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        static string Get(string url) => http.GetStringAsync(url).Result;

        /// <summary>The game from its start, its web addresses (the title's PHP_Server_Name and
        /// Config.WEB_SERVER with the URL_* built from it) on the run's server stand-in.</summary>
        static GameRun Start()
        {
            GameRun game = new GameRun();
            string web = "http://127.0.0.1:" + game.Server.HttpPort;
            PlayerPrefs.SetString("PHP_Server_Name", web);
            bririlin.common.cfg.Config.WEB_SERVER = web;
            bririlin.common.cfg.Config.Init(null);
            return game;
        }

        /// <summary>From the start through the title's login, then the title's two service steps:
        /// Init with its server (the title makes it once a process, and its form outlives the
        /// restarts of one test run) and Start (its load stops before that step on this title).</summary>
        static GameRun LoggedIn(out system.BririlinService service)
        {
            GameRun game = Start().Login();
            service = system.BririlinService.GetInstance();
            service.Init(0, GameDefines.PHP_Server_Name, GameDefines.PHP_Server_Name, null, 2, false);
            service.Start();
            Assert.True(service.IsLogin());
            return game;
        }

        /// <summary>A plain screen with the grounds' form id, where the game is being played (the
        /// grounds themselves need a team, which the title does not make yet).</summary>
        sealed class Grounds : bririlin.unity.form.FormBase
        {
            public Grounds() : base(main.AppData.FORMID_ROOM) { }
        }

        /// <summary>Runs frames until done, at most seconds long.</summary>
        static void RunUntil(GameRun game, Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
            {
                game.Run("frames 3");
            }
            Assert.True(done());
        }

        [Fact]
        public void Coins_added_and_spent_keep_their_log()
        {
            using (GameRun game = Start().Run("start", "wait 1"))
            {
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
        }

        [Fact]
        public void Coins_are_spent_from_the_free_set_and_paid_sets_not_reported_paid_drop_on_reading_the_backup()
        {
            using (GameRun game = Start().Run("start", "wait 1"))
            {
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
        }

        [Fact]
        public void Purchase_stays_unpaid_until_the_store_says_paid_and_then_applies_once()
        {
            StoreController.Clear();
            using (GameRun game = LoggedIn(out system.BririlinService service))
            {
                var fm = form.FormManager.GetInstance();
                Assert.IsType<form.TitleForm>(fm.GetTopForm());
                // A new game's service data, as the game's load hands it over (AppData.LoadGame
                // gives the service an empty block).
                service.LoadGame(null);
                var billing = system.billing.MyBilling.GetInstance();
                var coin = system.coin.MyCoin.GetInstance();
                int coins = coin.GetPayCoin();

                // The shop's purchase: the store keeps the order unpaid.
                billing.LaunchPurchaseFlow(billing.GetItem("medal_750_case0"));
                game.Run("wait 1");
                Assert.True(StoreController.IsPending("medal_750_case0"));
                Assert.Equal(coins, coin.GetPayCoin());
                Assert.Empty(billing.GetPurchaseLog());

                // Paid: nothing is given on the title; on the next screen of the game the service
                // gives it, once.
                StoreController.SetPaid("medal_750_case0", ProductType.Consumable);
                game.Run("wait 1");
                Assert.Equal(coins, coin.GetPayCoin());
                fm.ChangeCurrentForm(new Grounds(), false);
                RunUntil(game, () => coin.GetPayCoin() != coins, 5);
                fm.ChangeCurrentForm(new Grounds(), false);
                game.Run("wait 1");
                billing.RegistApplyTask(true);
                billing.UpdateApplyTask(true);

                Assert.Equal(coins + 750, coin.GetPayCoin());
                Assert.Empty(StoreController.GetPaidProducts());
                var record = billing.GetPurchaseLog().Single();
                Assert.Equal(("medal_750_case0", system.billing.ui.PurchaseRecord.PROVISION), (record.GetProductId(), record.GetState()));
                // The record goes to the server with the service's next request, and the service's
                // shared data (the system save's block) keeps it.
                service.ConnectTime();
                Assert.Contains("," + record.GetOrderId() + ",2", File.ReadAllText(Path.Combine(game.Server.DataDir, "webapi.json")));
                byte[] kept = service.Write();
                billing.ClearPurchaseLog();
                service.Load(kept);
                Assert.Equal(record.GetOrderId(), billing.GetPurchaseLog().Single().GetOrderId());
            }
        }

        [Fact]
        public void Friend_registered_and_applied_through_FriendData_comes_back_in_the_list()
        {
            using (GameRun game = LoggedIn(out system.BririlinService service))
            {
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
            var opened = new List<string>();
            Action<string> onLog = line => { if (line.StartsWith("OpenURL ")) lock (opened) opened.Add(line.Substring(8)); };
            Debug.Logged += onLog;
            try
            {
                using (GameRun game = LoggedIn(out system.BririlinService service))
                {
                    opened.Clear();
                    string pid = cfg.MyConfig.PID.ToString();
                    system.form.LoginForm.SetKey();
                    var login = new system.form.LoginForm();
                    Run(game, login.OpenLoginPage());
                    Get(opened.Single()); // the player signs in on the page the game opened
                    Run(game, login.GetUsrObjIdFromSrv(system.form.LoginForm.GetKey()));
                    Assert.True(system.form.LoginForm.IsLogined());

                    var ranking = new system.form.RankingForm();
                    Run(game, ranking.SetRankData("12,345", "1", pid));
                    Run(game, ranking.OpenRankPage("1", pid));

                    string page = Get(opened[1]);
                    Assert.Contains("<li class=\"me\">12345</li>", page);
                }
            }
            finally
            {
                Debug.Logged -= onLog;
            }
        }

        /// <summary>Runs a coroutine of the program on main.Main until it has finished (at most
        /// ten seconds).</summary>
        static void Run(GameRun game, System.Collections.IEnumerator routine)
        {
            bool done = false;
            main.Main.GetInstance().StartCoroutine(Then(routine, () => done = true));
            RunUntil(game, () => done, 10);
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action after)
        {
            yield return main.Main.GetInstance().StartCoroutine(routine);
            after();
        }
    }
}
