/*
 * Tests of the game's system jobs, run through the player's script runner against a GameRun whose
 * test server also answers web requests on its HTTP port. Start points both the stored PHP server
 * name and Config.WEB_SERVER at that port. Dispose puts Config back so later tests see the
 * original address. Helpers post content to the server, run frames until a condition holds, push
 * screens directly and wait for program coroutines to finish. Several tests read the server's
 * webapi.json to see what the client sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;
using Config = bririlin.common.cfg.Config;

namespace Program.Tests
{
    /// <summary>
    /// The system jobs as the program joins them, run from the start through the player's script
    /// runner against a server stand-in: news, install bonus, Tapjoy offers, Lobi, notifications,
    /// restore, the save upload of SpForm and the player's scene script line.
    /// </summary>
    [Collection("engine")]
    public class SystemJobsTests : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Captured when the test class is constructed, before any test changes it, so Dispose can
        /// restore it.
        /// </summary>
        readonly string webServer = Config.WEB_SERVER;

        /// <summary>The web addresses go back to the setting's, for the tests that follow.</summary>
        public void Dispose()
        {
            // The address is restored before Init runs, so whatever Init builds from Config comes
            // from the original setting.
            Config.WEB_SERVER = webServer;
            Config.Init(null);
        }

        /// <summary>A game pointed at its server stand-in, web addresses too, as the settings do.</summary>
        static GameRun Start()
        {
            var game = new GameRun();
            string web = "http://127.0.0.1:" + game.Server.HttpPort;
            PlayerPrefs.SetString("PHP_Server_Name", web);
            Config.WEB_SERVER = web;
            return game;
        }

        static string Web(GameRun game) => "http://127.0.0.1:" + game.Server.HttpPort;

        static void Post(GameRun game, string path, byte[] body)
        {
            // Blocks on the result. The test server must answer with text starting with "OK" for
            // the posted content to count as stored.
            var res = http.PostAsync(Web(game) + path, new ByteArrayContent(body)).Result;
            Assert.StartsWith("OK", res.Content.ReadAsStringAsync().Result);
        }

        static form.FormManager Forms => form.FormManager.GetInstance();

        /// <summary>Runs frames of the player (30 a second) until done, at most the given seconds.</summary>
        static void RunUntil(Func<bool> done, float seconds)
        {
            // Each pass runs 3 frames, a tenth of a second at 30 frames a second, so 10 seconds
            // allow 100 passes. The final assert fails the test if the condition never held.
            for (int i = 0; i < seconds * 10 && !done(); i++) Player.RunScript(new[] { "frames 3" });
            Assert.True(done());
        }

        /// <summary>From the start to the title, then the screen pushed on FormManager as its caller
        /// does (the grounds, its caller, is not reached from the title yet).</summary>
        static T Open<T>(GameRun game, T screen) where T : form.MyFormBase
        {
            // Reaches the title first, so the screen is pushed onto a running form stack; Push
            // must report success.
            game.Run("start", "wait 2");
            Assert.True(Forms.Push(screen));
            return screen;
        }

        [Fact]
        public void Player_add_line_runs_destroyThisTimed_which_removes_its_object_after_five_seconds()
        {
            Engine.Reset();
            // The object is still there at 4.5 s and gone at 5.2 s, which brackets its five-second
            // life. RunScript returns 0 for a script that ran through.
            Assert.Equal(0, Player.RunScript(new[] { "add destroyThisTimed timed", "wait 4.5" }));
            Assert.Contains(Engine.Objects, o => o.name == "timed");
            Assert.Equal(0, Player.RunScript(new[] { "wait 0.7" }));
            Assert.DoesNotContain(Engine.Objects, o => o.name == "timed");
        }

        [Fact]
        public void News_set_on_the_server_is_read_with_its_banner()
        {
            using (var game = Start())
            {
                game.Run("start", "wait 1");
                // The language code with hyphens removed (for example, "en-US" gives "enUS") is
                // the key the news is stored under.
                string lang = bririlin.unity.util.Language.GetLanguageCode().Replace("-", string.Empty);
                Post(game, "/com/cgi/getNews.php?lang=" + lang, Encoding.UTF8.GetBytes("bnr1.png#New circuit open#Race at Suzuka#http://example/a"));
                // The banner image is posted under the same name that the news line refers to.
                Post(game, "/com/gm900/news/res/getImgData.php?img=bnr1.png", Png(2, 3));

                var news = system.form.NewsForm.GetInstance();
                news.GetNewsData();
                Assert.True(news.isNewsActive());
                Assert.Equal(new[] { "New circuit open" }, news.GetIntroList());
                // The banner's width is read from the image bytes, so the 2 passed to Png comes
                // back.
                Assert.Equal(2, news.GetBnrImgList()[0].GetWidth());
            }
        }

        static byte[] Png(int w, int h)
        {
            // A 24-byte stub image. Width and height are each written as a single byte cast from
            // int, so sizes above 255 wrap.
            byte[] b = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(b, 0);
            b[19] = (byte)w;
            b[23] = (byte)h;
            return b;
        }

        /// <summary>Runs a coroutine of the program on main.Main until it has finished.</summary>
        static void RunCoroutine(System.Collections.IEnumerator routine)
        {
            bool done = false;
            // Then waits on the nested coroutine and sets the flag only afterwards, so RunUntil
            // sees done only once the routine has finished.
            main.Main.GetInstance().StartCoroutine(Then(routine, () => done = true));
            RunUntil(() => done, 10);
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action after)
        {
            yield return main.Main.GetInstance().StartCoroutine(routine);
            after();
        }

        [Fact]
        public void Install_bonus_of_a_signed_in_player_sends_the_install_data_and_opens_the_install_page()
        {
            var opened = new System.Collections.Generic.List<string>();
            // Each URL the game opens is logged as "OpenURL " followed by the URL. The handler
            // collects these URLs, locking the list as it adds to it.
            Action<string> onLog = line => { if (line.StartsWith("OpenURL ")) lock (opened) opened.Add(line.Substring(8)); };
            // The handler is attached before the game starts and removed in finally, so a failure
            // leaves no handler behind for later tests.
            Debug.Logged += onLog;
            try
            {
                using (var game = Start())
                {
                    game.Run("start", "wait 1");
                    Config.Init(null);
                    system.BririlinService service = system.BririlinService.GetInstance();
                    service.Init(0, Web(game), Web(game), null, 2, false);
                    service.ConnectLogin(true, false);
                    system.form.LoginForm.SetKey();
                    var login = new system.form.LoginForm();
                    RunCoroutine(login.OpenLoginPage());
                    // Single asserts that the game opened exactly one page. Fetching that page
                    // stands for the player signing in there.
                    http.GetStringAsync(opened.Single()).Wait(); // the player signs in on the page the game opened
                    RunCoroutine(login.GetUsrObjIdFromSrv(system.form.LoginForm.GetKey()));
                    Assert.True(system.form.LoginForm.IsLogined());

                    Assert.True(Forms.Push(new system.form.InstallForm(system.form.InstallForm.TYPE_INSTALL_BONUS)));
                    // Waits until the bonus form has been replaced by the web view form; the
                    // form's ToString names its type.
                    RunUntil(() => Forms.GetTopForm().ToString() == "InstallForm:" + system.form.InstallForm.TYPE_WEB_VIEW, 10);
                    // The server keeps the install data, the player's id in it, under a new code.
                    var codes = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(game.Server.DataDir, "webapi.json")))
                        .RootElement.GetProperty("InstallCodes").EnumerateObject().ToList();
                    Assert.Single(codes);
                    // The stored value is Base64, and decoding it must reveal the signed-in
                    // player's id.
                    Assert.Contains(system.form.LoginForm.GetUsrObjId(), Encoding.UTF8.GetString(Convert.FromBase64String(codes[0].Value.GetString())));
                }
            }
            finally
            {
                Debug.Logged -= onLog;
            }
        }

        [Fact]
        public void SpForm_sends_all_data_to_the_save_upload()
        {
            using (var game = TitleTests.LoggedIn())
            {
                // A 5-second hold on the title's web button (GamePad.ID_WEB) opens it.
                game.Run("hold " + GroundsTests.Middle(surface.SurfaceManager.gpad_, 5, 2097152) + " 5.5");
                Assert.IsType<form.SpForm>(Forms.GetTopForm());
                // Return on "send all data", then Return on the dialog's "yes".
                game.Run("frames 2", "key Return", "frames 3", "key Return", "frames 3");
                RunUntil(() => !(Forms.GetTopForm() is form.SpForm), 10);
                // The test server hands back what was uploaded; its first four bytes must spell
                // "save".
                byte[] saved = http.GetByteArrayAsync(Web(game) + "/x/save.php?load=save").Result;
                Assert.Equal("save", Encoding.ASCII.GetString(saved, 0, 4));
            }
        }

        [Fact]
        public void Restore_with_nothing_bought_tells_so()
        {
            using (var game = new GameRun())
            {
                Open(game, new system.form.RestoreForm());
                // The restore form closes by itself, and the frames run after it draw the message
                // checked below.
                RunUntil(() => !(Forms.GetTopForm() is system.form.RestoreForm), 5);
                game.Run("frames 2");
                Assert.Contains(Engine.FrameText, t => t.Contains("復元できる購入はありません"));
            }
        }

        [Fact]
        public void Tapjoy_balance_opens_its_report_once_and_the_offer_wall_without_the_offer_service_tells_of_the_failure()
        {
            using (var game = new GameRun())
            {
                game.Run("start", "wait 1");
                var tapjoy = system.tapjoy.MyTapjoy.GetInstance();
                tapjoy.AddBalance(30);
                // The first call takes the balance and the second finds none left, so the report
                // opens only once.
                Assert.True(system.form.TapjoyForm.AcquireBalance());
                Assert.False(system.form.TapjoyForm.AcquireBalance());
                // The report form appears only after some frames have run.
                game.Run("frames 12");
                Assert.True(system.form.TapjoyForm.AlreadyTapjoyForm(system.form.TapjoyForm.TYPE_GET_TAP_JOY));
                Forms.GetTopForm().Pop();
                // The balance is taken back down so that it does not carry into the offer wall
                // check.
                tapjoy.SubBalance(30);

                system.form.TapjoyForm.ShowOfferwall();
                game.Run("frames 3");
                // No offer wall form opens; the failure text, looked up through LT, is drawn
                // instead.
                Assert.False(system.form.TapjoyForm.AlreadyTapjoyForm(system.form.TapjoyForm.TYPE_OFFERWALL));
                Assert.Contains(Engine.FrameText, t => t.Contains(system.BririlinText.LT("通信に失敗しました")));
            }
        }

        [Fact]
        public void Lobi_is_off_outside_japan_for_a_build_that_is_not_global()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                using (var game = new GameRun())
                {
                    game.Run("start", "wait 1");
                    // The device's country is read when Lobi is first asked for.
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    var lobi = system.lobi.MyLobi.GetInstance();
                    Assert.False(lobi.IsEnabled());
                }
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Push_notification_to_a_friend_is_sent_to_the_server()
        {
            using (var game = Start())
            {
                game.Run("start", "wait 1");
                system.BririlinService.GetInstance().Init(0, Web(game), Web(game), null, 2, false);
                system.notification.MyNotify.GetInstance().SendPushString("12345", "race at noon");
                string file = Path.Combine(game.Server.DataDir, "webapi.json");
                // The push may arrive after SendPushString returns, so the loop polls for up to 50
                // × 20 ms (one second) for the server to write webapi.json.
                for (int i = 0; i < 50 && !File.Exists(file); i++) System.Threading.Thread.Sleep(20);
                string kept = File.ReadAllText(file);
                Assert.Contains("race at noon", kept);
                Assert.Contains("12345", kept);
            }
        }
    }
}
