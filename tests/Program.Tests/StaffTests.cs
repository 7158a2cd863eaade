using System;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Staff work on the grounds (GameForm), run from the start: a new team's grounds, then the
    /// offered driver hired through the team's screens.
    /// </summary>
    [Collection("engine")]
    public class StaffTests : IDisposable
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
            Assert.Equal("TitleForm:1", fm.GetTopForm().ToString());
            game.Run("key Return", "frames 2",
                "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2",
                "type Rennteam", "frames 2", "key Return", "frames 2",
                "key UpArrow", "frames 2", "key Return");
            Wait(() => fm.GetTopForm() is form.GameForm, 20000);
            Wait(() => ((form.GameForm)fm.GetTopForm()).state_ == form.GameForm.STATE_MAIN, 5000);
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

        /// <summary>Taps the middle of the touch area id/value drawn in the last frame.</summary>
        static void Tap(GameRun game, int id, int value)
        {
            surface.GameView view = surface.SurfaceManager.view_;
            bririlin.unity.surface.TouchComponent c = view.GetComponent(id, value);
            Assert.NotNull(c);
            float scale = view.GetScaleRatio() / 100;
            int x = (int)(view.GetX() + (c.x + c.width / 2) * scale);
            int y = (int)(view.GetY() + (c.y + c.height / 2) * scale);
            game.Run("tap " + x + " " + y, "frames 3");
        }

        [Fact]
        public void The_offered_driver_is_hired_from_the_grounds_team_tab_into_the_first_group()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                data.Character ken = apdat.characters_[0];
                // With no driver in any group the grounds put the found driver on the offer list.
                Wait(() => ken.isOffer_, 5000);
                long money = apdat.save_.lngs[0];
                int cost = ken.GetContractCost();
                Assert.True(cost > 0);

                // The menu key opens the grounds' menu, over it the team tab opens the first group's
                // page; down to its empty driver row, select: the drivers on offer; select: the
                // offer; select: hired.
                game.Run("key M", "frames 3");
                Tap(game, 47, 2);
                Assert.Equal(form.SubForm.TYPE_GROUPINFO, ((form.SubForm)fm.GetTopForm()).type_);
                game.Run("key DownArrow", "frames 2", "key Return", "frames 3");
                game.Run("key Return", "frames 3", "key Return", "frames 3");
                Wait(() => ken.team_ != null, 3000);

                Assert.Same(apdat.teamData_[0], ken.team_);
                Assert.Equal(0, apdat.groups_[0].driver_);
                Assert.Equal(money - cost, apdat.save_.lngs[0]);

                // Back on the grounds, time and their event checks go on.
                game.Run("key Backspace", "frames 3");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
                game.Run("frames 150");
                Assert.False(Application.quitRequested);
            }
        }
    }
}
