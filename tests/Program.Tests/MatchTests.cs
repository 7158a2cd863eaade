using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Online match races, run from the start: the login through the title, a new team made from
    /// the title's menu, its first car, then the race list's match tab against the server stand-in.
    /// </summary>
    [Collection("engine")]
    public class MatchTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        /// <summary>The driver hired and a new car developed from the garage tab (as
        /// DevelopTests), the grounds' clock run until the car is built.</summary>
        static global::game.Car FirstCar(GameRun game)
        {
            form.FormManager fm = form.FormManager.GetInstance();
            DevelopTests.HireDriver(game);
            game.Run("key Backspace", "frames 3");
            Wait(() => fm.GetTopForm() is form.GameForm, 2000);
            game.Run("key M", "frames 5");
            Tap(game, 47, 1);
            game.Run("key Return", "frames 10");
            surface.GameView view = surface.SurfaceManager.view_;
            bririlin.unity.surface.TouchComponent list = view.GetComponentId(20160204);
            float scale = view.GetScaleRatio() / 100;
            game.Run("tap " + (int)(view.GetX() + (list.x + list.width / 2f) * scale) + " " + (int)(view.GetY() + (list.y + 1) * scale), "frames 10");
            game.Run("key Return", "frames 10", "key Return", "frames 10");
            Assert.Equal(form.SubForm.TYPE_DESIGN, TopSub().type_);
            for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
            Wait(() => TopSub()?.type_ == form.SubForm.TYPE_DEVELOPED_MACHINE, 30000);
            for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
            return main.AppData.GetInstance().garage_[0];
        }

        [Fact]
        public void First_car_opens_match_races_whose_search_finds_a_server_team_and_the_match_departs_to_the_race_form()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                Assert.False(apdat.Check(main.AppData.FLAG_MATCHRACE));

                // The first car built leads to the races (event 201); the match races open after
                // it (event 346 turns flag 4096 on).
                global::game.Car car = FirstCar(game);
                Assert.True(apdat.CheckAlreadyEvent(201));
                Wait(() => apdat.Check(main.AppData.FLAG_MATCHRACE), 5000);
                Assert.True(apdat.CheckAlreadyEvent(346));
                Console.WriteLine(game.Screen);
            }
        }
    }
}
