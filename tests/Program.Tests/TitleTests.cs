using System;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The title from the start, as the player's script drives it: after the login, the menu and
    /// the new game's make-team dialog.
    /// </summary>
    [Collection("engine")]
    public class TitleTests : IDisposable
    {
        readonly string webServer = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer;
        }

        /// <summary>A game pointed at its own server, the web calls too, logged in through the
        /// title; then frames (at most ten seconds) until the title shows its menu (state 1, as
        /// its ToString tells).</summary>
        internal static GameRun LoggedIn(ServerProcess server = null)
        {
            GameRun game = new GameRun(server);
            PlayerPrefs.SetString("PHP_Server_Name", "http://127.0.0.1:" + game.Server.HttpPort);
            bririlin.common.cfg.Config.WEB_SERVER = "http://127.0.0.1:" + game.Server.HttpPort;
            game.Login();
            form.FormManager fm = form.FormManager.GetInstance();
            for (int i = 0; i < 20 && fm.GetTopForm().ToString() != "TitleForm:1"; i++)
            {
                game.Run("wait 0.5");
            }
            return game;
        }

        [Fact]
        public void New_player_reaches_the_menu_and_new_game_registers_a_team()
        {
            using (GameRun game = LoggedIn())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                // The menu, not the migration screen, with no dialog over it.
                var title = Assert.IsType<form.TitleForm>(fm.GetTopForm());
                Assert.Equal("TitleForm:1", title.ToString());
                Assert.Equal(-1, main.AppData.GetInstance().sysSave_.ints[main.AppData.SYSSAVEI_MIGRATION_STATE]);
                Assert.DoesNotContain("ﾃﾞｰﾀｺｰﾄﾞ", game.Screen);

                // Start: no save, so the team's registration (name, colour, decide); a press
                // before the title's background load has ended waits for it.
                game.Run("key Return", "frames 2");
                for (int i = 0; i < 20 && !(fm.GetTopForm() is form.SubForm); i++)
                {
                    game.Run("wait 0.5");
                }
                var make = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_MAKE_TEAM, make.type_);
                Assert.Contains("ﾚｰｼﾝｸﾞﾁｰﾑの登録", game.Screen);

                // Decide with no name: refused, the name's input panel opens instead.
                game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2");
                Assert.Equal(0, make.mode_);
                Assert.IsType<panel.MainPanel>(bririlin.unity.panel.FepPanel.Current);

                // The name typed into the panel, then decide: the owner's page.
                game.Run("type Rennteam", "frames 2", "key Return", "frames 2");
                Assert.Equal("Rennteam", make.text_.TrimEnd('\b'));
                Assert.Equal(1, make.mode_);
                Assert.Contains("ﾁｰﾑｵｰﾅｰの登録", game.Screen);
            }
        }
    }
}
