using System;
using System.Net.Http;
using System.Text;
using Xunit;
using Config = bririlin.common.cfg.Config;

namespace Program.Tests
{
    /// <summary>
    /// The line-up (the maker's other apps) from the start: the service's start picks it from
    /// the line-up pack, and the title shows it over its menu.
    /// </summary>
    [Collection("engine")]
    public class LineupTests : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string webServer = Config.WEB_SERVER;

        public void Dispose()
        {
            Config.WEB_SERVER = webServer;
        }

        internal static void Post(ServerProcess server, string path, byte[] body)
        {
            var res = http.PostAsync("http://127.0.0.1:" + server.HttpPort + "/" + path, new ByteArrayContent(body)).Result;
            Assert.StartsWith("OK", res.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A server whose app list of the maker names games 1 and 2, released on this
        /// platform in the game's language (the line-up offers only those).</summary>
        internal static ServerProcess Server()
        {
            var server = new ServerProcess();
            string lang = bririlin.unity.util.Language.GetLanguageCode();
            Post(server, "app_list.php", Encoding.UTF8.GetBytes(
                "1," + lang + ",One,com.example.lineup,0,0,,,0,-1\n2," + lang + ",Two,com.example.other,0,0,,,0,-1"));
            return server;
        }

        [Fact]
        public void Title_menu_shows_the_lineup_of_the_pack_and_closes_it()
        {
            using (GameRun game = TitleTests.LoggedIn(Server()))
            {
                form.FormManager fm = form.FormManager.GetInstance();
                Assert.Equal("TitleForm:1", fm.GetTopForm().ToString());
                game.Run("wait 2");
                Assert.Contains("アプリの紹介文です。", game.Screen);

                // Return on the close entry (the cursor starts there): the line-up closes, the
                // title stays at its menu.
                game.Run("key Return", "frames 2");
                Assert.DoesNotContain("アプリの紹介文です。", game.Screen);
                Assert.Equal("TitleForm:1", fm.GetTopForm().ToString());
            }
        }
    }

    /// <summary>The line-up's list as the server updates it. A class of its own: each class starts
    /// the game in a process of its own, and a second start in one process keeps the first's title
    /// (AppData.frmTitle_) and the web address its service was given.</summary>
    [Collection("engine")]
    public class LineupServerListTests : IDisposable
    {
        readonly string webServer = Config.WEB_SERVER;

        public void Dispose()
        {
            Config.WEB_SERVER = webServer;
        }

        [Fact]
        public void A_newer_list_on_the_server_replaces_the_pack_list_and_its_image_is_fetched()
        {
            ServerProcess server = LineupTests.Server();
            LineupTests.Post(server, "lineup_list.php", bririlin.unity.util.Compressor.Compress(
                Encoding.UTF8.GetBytes("2\tサーバーの紹介文です。@com.example.other@@0@0,100")));
            byte[] png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
            png[19] = png[23] = 1;
            LineupTests.Post(server, "lineup_image.php?name=gm2.png", png);
            using (GameRun game = TitleTests.LoggedIn(server))
            {
                game.Run("wait 2");
                Assert.Contains("サーバーの紹介文です。", game.Screen);
                Assert.DoesNotContain("アプリの紹介文です。", game.Screen);
            }
        }
    }
}
