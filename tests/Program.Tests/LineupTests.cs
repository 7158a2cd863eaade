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

        static void Post(ServerProcess server, string path, byte[] body)
        {
            var res = http.PostAsync("http://127.0.0.1:" + server.HttpPort + "/" + path, new ByteArrayContent(body)).Result;
            Assert.StartsWith("OK", res.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Title_menu_shows_the_lineup_of_the_pack_and_closes_it()
        {
            var server = new ServerProcess();
            // The maker's app list names game 1, released on this platform in the game's language.
            Post(server, "app_list.php", Encoding.UTF8.GetBytes("1," + bririlin.unity.util.Language.GetLanguageCode() + ",Lineup,com.example.lineup,0,0,,,0,-1"));
            using (GameRun game = TitleTests.LoggedIn(server))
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
}
