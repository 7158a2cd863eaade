using System;
using System.Net.Http;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The friend screen from the start: a team made on this device (the player, a process of its
    /// own), the game started again, the screen opened from the title's menu and from the grounds'
    /// System menu; a second device's ID typed there, a wrong one refused; requests of two more
    /// devices approved in turn.
    /// </summary>
    [Collection("engine")]
    public class FriendTests : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static string Top => form.FormManager.GetInstance().GetTopForm().ToString();

        /// <summary>Frames until the friend list is on top with its friends read (the screen's own
        /// ID drawn).</summary>
        static void WaitList(GameRun game)
        {
            Wait(() => Top == "FriendForm:2" && game.Screen.Contains("あなたのID"), 10000);
        }

        [Fact]
        public void Friend_screen_from_the_title_and_the_grounds_shows_the_own_id_and_registers_a_friend_by_id_and_approves_requests_in_turn()
        {
            using (ServerProcess server = new ServerProcess())
            {
                ContinueTests.RunPlayer(server, ContinueTests.NewTeam);
                // A second device: its login and its team's name for friends.
                string cgi = "http://127.0.0.1:" + server.HttpPort + "/android/gm132/cgi/";
                string rival = http.GetStringAsync(cgi + "login.php?uid=rival-device").Result.Substring(3);
                http.GetStringAsync(cgi + "friend/regist_friend.php?uid=rival-device&name=Rival&m=5").Wait();

                using (GameRun game = TitleTests.LoggedIn(server))
                {
                    // The title's friend button: the About page, drawn to its Close command (after the
                    // friend pack's frame); closed, the list with the own ID.
                    game.Run("frames 3");
                    Tap(game, 3, 196609);
                    Wait(() => Top == "FriendForm:11", 5000);
                    game.Run("frames 3");
                    Assert.Contains("Close", game.Screen);
                    game.Run("key Return", "frames 3");
                    WaitList(game);
                    string own = system.BririlinService.GetInstance().GetFriendId();
                    Assert.Contains("あなたのID" + int.Parse(own).ToString("N0", System.Globalization.CultureInfo.InvariantCulture), game.Screen);
                    Assert.Contains("Find a friend", game.Screen);

                    // Its first row searches: a wrong ID is refused once, with the screen's message.
                    game.Run("key Return", "frames 3", "key Return", "frames 2", "type 999999", "frames 2",
                        "key DownArrow", "frames 2", "key Return", "frames 2");
                    Wait(() => form.FormManager.GetInstance().GetTopForm() is form.SubForm, 5000);
                    game.Run("frames 3");
                    Assert.Contains("抱歉,您的好友未找到!", game.Screen);
                    game.Run("key Return", "frames 3");
                    Assert.Equal("FriendForm:3", Top);

                    // With the web server out of reach the search fails with the connection error,
                    // not a sent request.
                    var service = bririlin.unity.system.BririlinBase.GetInstance();
                    var address = typeof(bririlin.unity.system.BririlinBase).GetField("server_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    object web = address.GetValue(service);
                    address.SetValue(service, "http://127.0.0.1:1");
                    game.Run("key Return", "frames 2");
                    Wait(() => form.FormManager.GetInstance().GetTopForm() is form.SubForm, 10000);
                    game.Run("frames 3");
                    Assert.DoesNotContain("已发送!", game.Screen);
                    Assert.Contains("Transmission failed.", game.Screen);
                    address.SetValue(service, web);
                    game.Run("key Return", "frames 3");
                    Assert.Equal("FriendForm:3", Top);

                    // The second device's ID: found, applied for.
                    game.Run("key UpArrow", "frames 2", "key Return", "frames 2", "type " + rival, "frames 2",
                        "key DownArrow", "frames 2", "key Return", "frames 2");
                    Wait(() => Top == "FriendForm:4", 5000);
                    game.Run("frames 3", "key Return", "frames 2");
                    Wait(() => Top == "FriendForm:5", 5000);

                    // The second device approves and two more apply; back to the title, Start continues
                    // to the grounds, whose System menu opens the list: the friend in it.
                    http.GetStringAsync(cgi + "friend/friend_approve.php?uid=rival-device&friendid=" + own + "&max=40").Wait();
                    foreach (string name in new[] { "First", "Second" })
                    {
                        http.GetStringAsync(cgi + "login.php?uid=" + name).Wait();
                        http.GetStringAsync(cgi + "friend/regist_friend.php?uid=" + name + "&name=" + name + "&m=5").Wait();
                        http.GetStringAsync(cgi + "friend/friend_apply.php?uid=" + name + "&friendid=" + own + "&max=40").Wait();
                    }
                    for (int i = 0; i < 6 && Top != "TitleForm:1"; i++) game.Run("key Backspace", "frames 3");
                    Assert.Equal("TitleForm:1", Top);
                    game.Run("key Return", "frames 2");
                    Wait(() => form.FormManager.GetInstance().GetTopForm() is form.GameForm grounds && grounds.state_ == form.GameForm.STATE_MAIN, 20000);
                    game.Run("key M", "frames 3", "key UpArrow", "frames 2", "key Return", "frames 3",
                        "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 3");
                    WaitList(game);
                    Assert.Contains("Rival", game.Screen);

                    // Its first row opens the first request; approved and its report closed, the
                    // approval goes on to the second.
                    game.Run("key Return", "frames 3");
                    Wait(() => Top == "FriendForm:6" && game.Screen.Contains("First"), 5000);
                    game.Run("key Return", "frames 2");
                    Wait(() => Top == "FriendForm:7", 5000);
                    game.Run("frames 30", "key Return", "frames 3");
                    Wait(() => Top == "FriendForm:6" && game.Screen.Contains("Second"), 5000);
                }
            }
        }
    }
}
