using System;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Developing from the grounds, run from the start: the login through the title, a new team
    /// made from the title's menu, then the grounds' menus and tabs as the player opens them.
    /// </summary>
    [Collection("engine")]
    public class DevelopTests : IDisposable
    {
        const float Dt = 1f / 30f;

        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>From the start to the grounds of a new team in their main state (as
        /// GroundsTests.NewGame).</summary>
        static GameRun NewGame()
        {
            GameRun game = TitleTests.LoggedIn();
            form.FormManager fm = form.FormManager.GetInstance();
            game.Run("key Return", "frames 2",
                "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2",
                "type Rennteam", "frames 2", "key Return", "frames 2",
                "key UpArrow", "frames 2", "key Return");
            Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == form.GameForm.STATE_MAIN, 25000);
            return game;
        }

        /// <summary>Runs frames until done holds, for at most ms of real time; fails if the app
        /// ended.</summary>
        static void Wait(Func<bool> done, int ms)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && !Application.quitRequested && clock.ElapsedMilliseconds < ms)
            {
                Engine.Step(Dt);
                System.Threading.Thread.Sleep(2);
            }
            Assert.False(Application.quitRequested);
            Assert.True(done(), "top form: " + form.FormManager.GetInstance().GetTopForm() + "\n" + string.Join("\n", Engine.FrameText));
        }

        /// <summary>A tap on the middle of the touch area (id, value) drawn in the last frame.</summary>
        static void Tap(GameRun game, int id, int value)
        {
            surface.GameView view = surface.SurfaceManager.view_;
            bririlin.unity.surface.TouchComponent c = view.GetComponent(id, value);
            Assert.NotNull(c);
            float scale = view.GetScaleRatio() / 100;
            int x = (int)(view.GetX() + (c.x + c.width / 2f) * scale);
            int y = (int)(view.GetY() + (c.y + c.height / 2f) * scale);
            game.Run("tap " + x + " " + y, "frames 3");
        }

        static form.SubForm TopSub()
        {
            return form.FormManager.GetInstance().GetTopForm() as form.SubForm;
        }

        [Fact]
        public void New_car_from_the_garage_tab_opens_the_body_choice_with_room_in_the_garage()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                long money = apdat.save_.lngs[0];

                // The menu key opens the grounds' menu; its factory tabs are live over it.
                game.Run("key M", "frames 5");
                Assert.Equal(form.SubForm.TYPE_MAIN_MENU, TopSub().type_);
                Tap(game, 47, 1);
                Assert.Equal(form.SubForm.TYPE_GARAGE_LIST, TopSub().type_);

                // The one row of an empty garage is "a new car": the starting garage has room,
                // so the body choice opens (not the "no room" message) with the body for sale.
                Assert.Equal(0, apdat.GetCarTotal());
                Assert.True(apdat.GetCarMax() > 0);
                game.Run("key Return", "frames 10");
                Assert.Equal(form.SubForm.TYPE_CREATE_CAR, TopSub().type_);
                Assert.Contains("Runabout", game.Screen);
                Assert.Equal(money, apdat.save_.lngs[0]);
            }
        }
    }
}
