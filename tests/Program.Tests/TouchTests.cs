using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Taps on the game's view (screen pixels, 640x960; the view is 240 game units wide) from the
    /// start, as the player's script gives them; and the toasts drawn over the forms.
    /// </summary>
    [Collection("engine")]
    public class TouchTests
    {
        [Fact]
        public void Title_login_by_taps_enters_the_game_server()
        {
            // The login button is drawn at 90,202 (60x17) of the view: 240,539 on the screen;
            // tapped again until the title has taken it (it may come up late on a busy machine).
            using (GameRun game = new GameRun().Run("start", "wait 1"))
            {
                for (int i = 0; i < 20 && main.AppData.IsShowLoginBTN; i++) game.Run("tap 320 560", "wait 0.5");
                // The platform's notice is drawn, and so touched, some 50 frames after it comes;
                // then a tap anywhere on it, again until the title has taken it.
                for (int i = 0; i < 20 && !(ThirdPartyPlatform.NoticeContralLoginServer && ThirdPartyPlatform.showNotifyWait > 50); i++) game.Run("wait 0.5");
                for (int i = 0; i < 20 && ThirdPartyPlatform.NoticeContralLoginServer; i++) game.Run("tap 320 480", "wait 0.5");
                game.Run("wait 1.5");
                for (int i = 0; i < 20 && !(GameDefines.loginFinish && Globals.Instance.MGSNetManager.HasEnterGS); i++) game.Run("wait 0.5");
                Assert.True(Globals.Instance.MGSNetManager.HasEnterGS);
                Assert.True(GameDefines.loginFinish);
            }
        }

        [Fact]
        public void A_tap_on_a_dialog_button_chooses_it_and_decides()
        {
            using (GameRun game = new GameRun().Login())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                Assert.IsType<form.TitleForm>(fm.GetTopForm());
                // A yes/no dialog over the title, "no" chosen at first.
                form.SubForm dialog = form.SubForm.MakeDialog("?", "はい\tいいえ", 1);
                fm.Push(dialog);
                game.Run("frames 3");
                Assert.Same(dialog, fm.GetTopForm());

                // One tap on "yes", where the dialog drew its button.
                surface.GameView view = surface.SurfaceManager.view_;
                bririlin.unity.surface.TouchComponent yes = view.GetComponent(3, 0x20000 | 0);
                float scale = view.GetScaleRatio() / 100;
                int x = (int)(view.GetX() + (yes.x + yes.width / 2) * scale);
                int y = (int)(view.GetY() + (yes.y + yes.height / 2) * scale);
                game.Run("tap " + x + " " + y, "frames 3");
                Assert.Equal(0, dialog.select_);
                Assert.Equal(0, dialog.result_);
                Assert.IsType<form.TitleForm>(fm.GetTopForm());
            }
        }

        /// <summary>A toast (Toast.Add, as a job tells its message) is drawn over the forms, in
        /// the frame's text, while it lasts (two seconds).</summary>
        [Fact]
        public void A_toast_is_drawn_over_the_forms_while_it_lasts()
        {
            using (GameRun game = new GameRun().Login())
            {
                global::game.ui.Toast.Add("Toast test");
                game.Run("frames 2");
                Assert.Contains("Toast test", game.Screen);
                game.Run("wait 2.5");
                Assert.DoesNotContain("Toast test", game.Screen);
            }
        }
    }
}
