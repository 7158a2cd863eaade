using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The grounds (GameForm) and what is reached from them, run from the start: the login through
    /// the title, a new team made from the title's menu, then keys and taps on the grounds.
    /// </summary>
    [Collection("engine")]
    public class GroundsTests : IDisposable
    {
        const float Dt = 1f / 30f;

        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>From the start to the grounds of a new team: the login and the title's menu
        /// (TitleTests.LoggedIn, the web calls on the run's server too), Start (it waits for the
        /// title's background load, then opens the team's registration), the team's name typed
        /// and decided, the owner's page decided; frames (the new game is made on a worker
        /// thread) until GameForm is on top and in its main state. The server, when given, is
        /// the run's.</summary>
        internal static GameRun NewGame(ServerProcess server = null)
        {
            GameRun game = TitleTests.LoggedIn(server);
            form.FormManager fm = form.FormManager.GetInstance();
            Assert.Equal("TitleForm:1", fm.GetTopForm().ToString());
            game.Run("key Return", "frames 2");
            Wait(() => fm.GetTopForm() is form.SubForm make && make.type_ == form.SubForm.TYPE_MAKE_TEAM, 10000);
            game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2",
                "type Rennteam", "frames 2", "key Return", "frames 2",
                "key UpArrow", "frames 2", "key Return");
            Wait(() => fm.GetTopForm() is form.GameForm, 20000);
            Wait(() => ((form.GameForm)fm.GetTopForm()).state_ == form.GameForm.STATE_MAIN, 10000);
            return game;
        }

        /// <summary>Runs frames until done holds, for at most ms of real time (the game's worker
        /// threads run beside the frames); fails if the app ended.</summary>
        internal static void Wait(Func<bool> done, int ms)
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
        internal static void Tap(GameRun game, int id, int value)
        {
            game.Run("tap " + Middle(surface.SurfaceManager.view_, id, value), "frames 3");
        }

        /// <summary>The middle of a surface's touch area id/value drawn in the last frame, as the
        /// player's script lines take a point (At).</summary>
        internal static string Middle(bririlin.unity.surface.SurfaceBase surface, int id, int value)
        {
            bririlin.unity.surface.TouchComponent c = surface.GetComponent(id, value);
            Assert.NotNull(c);
            return At(surface, c.x + c.width / 2f, c.y + c.height / 2f);
        }

        /// <summary>The point of the screen, as the player's script lines take it ("x y"), whose
        /// touch lands on x, y of a surface (in its game units): a finger's touch is moved down by
        /// the status bar (when the screen is not full) and by the surface's touch offset, which the
        /// point makes up for.</summary>
        internal static string At(bririlin.unity.surface.SurfaceBase surface, float x, float y)
        {
            float scale = surface.GetScaleRatio() / 100;
            bririlin.unity.ui.Canvas canvas = bririlin.unity.ui.Canvas.GetInstance();
            int bar = !canvas.IsFullscreen() && canvas.GetStatusBarPosition() == 0 ? (int)(25 * bririlin.unity.ui.DisplayMetrics.Density) : 0;
            return (int)(surface.GetX() + x * scale) + " " + ((int)(surface.GetY() + y * scale) - surface.GetTouchOffset() - bar);
        }

        [Fact]
        public void New_team_from_the_title_menu_opens_its_grounds_where_time_passes()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                Assert.StartsWith("Rennteam", apdat.save_.strs[0]);
                int[] ints = apdat.save_.ints;
                int week = ints[2], time = ints[3];

                game.Run("frames 60");

                // The clock (save slots 3, time in the week, and 2, the week) has moved on; the
                // play time counts from the new game.
                Assert.True(ints[2] > week || ints[3] > time);
                Assert.InRange(apdat.save_.lngs[main.AppData.SAVEL_PLAYTIME], 0, 60000);
                Assert.IsType<form.GameForm>(form.FormManager.GetInstance().GetTopForm());
            }
        }
    }

    /// <summary>
    /// The grounds' tabs and the menu's picture button by touch, from the start (a class of its
    /// own: one start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class GroundsTabsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>With the menu open, the bar across the bottom of the view holds the three tabs
        /// side by side (持ち物, ガレージ, ｸﾞﾙｰﾌﾟ); a tap in the middle of each one's third of the
        /// bar opens its page: the stock, the garage list, the groups. The menu draws its picture
        /// button under its rows (28 high each), as wide as the menu; a tap in the button's middle
        /// opens the activity policy (活動方針).</summary>
        [Fact]
        public void Each_tab_and_the_menu_picture_button_open_their_pages_from_a_tap_in_the_middle_of_their_places()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                surface.GameView view = surface.SurfaceManager.view_;
                int[] pages = { form.SubForm.TYPE_STORE, form.SubForm.TYPE_GARAGE_LIST, form.SubForm.TYPE_GROUPINFO };
                for (int i = 0; i < pages.Length; i++)
                {
                    game.Run("key M", "frames 5");
                    Assert.Equal(form.SubForm.TYPE_MAIN_MENU, Assert.IsType<form.SubForm>(fm.GetTopForm()).type_);
                    float bar = ((form.GameForm)fm.GetForm(0)).GetFactoryInfoHeight(), third = view.GetGameWidth() / 3f;
                    game.Run("tap " + At(view, third * i + third / 2, view.GetGameHeight() - bar / 2), "frames 5");
                    Assert.Equal(pages[i], Assert.IsType<form.SubForm>(fm.GetTopForm()).type_);
                    game.Run("key Backspace", "frames 5");
                    Wait(() => fm.GetTopForm() is form.GameForm, 3000);
                }

                game.Run("key M", "frames 5");
                bririlin.unity.surface.TouchComponent row = view.GetComponent(8, 0x20000);
                int rows = 0;
                while (view.GetComponent(8, 0x20000 | rows) != null) rows++;
                int height = main.AppData.GetInstance().resGame_.img[187].GetHeight();
                game.Run("tap " + At(view, row.x + row.width / 2f, row.y + rows * 28 + 3 + 5 + height / 2f), "frames 5");
                Assert.Equal(form.SubForm.TYPE_ACTIVITY, Assert.IsType<form.SubForm>(fm.GetTopForm()).type_);
            }
        }
    }

    /// <summary>
    /// The garage car page by touch, from the start (a class of its own: one start of the game a
    /// process).
    /// </summary>
    [Collection("engine")]
    public class GarageTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The garage car page (the garage tab, Return on the car) draws its commands
        /// (nitro, parts, repair, kit, sell) side by side in the middle of its strip; a tap in the
        /// middle of one chooses it. Repair of a worn car (its points in hand), yes: its durability
        /// is full again. Sell, yes: the money is up by its sale price and the garage holds no
        /// car.</summary>
        [Fact]
        public void Car_page_repairs_and_sells_the_car_by_a_tap_on_each_command()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                surface.GameView view = surface.SurfaceManager.view_;
                global::game.Car car = apdat.StartDevelopCar(0, 0, 0, null);
                apdat.groups_[0].ResetWork();
                car.ChangeState(0);
                car.durability_ -= 30;
                apdat.AddPoint(car.GetRepairPoint());
                game.Run("frames 3", "key M", "frames 5");
                Tap(game, 47, 1);
                game.Run("key Return", "frames 5");
                var page = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_GARAGE, page.type_);
                // The strip's swipe box, its items centred in the box it is drawn in.
                global::game.ui.SwipeBox strip = page.swipeBox_;
                bririlin.unity.surface.TouchComponent box = view.GetComponent(20160204, strip.componentKey_);
                int left = box.x + box.width / 2 - (strip.ItemSpace + strip.ItemNum * (strip.ItemWidth + strip.ItemSpace)) / 2;
                Func<int, string> command = i => At(view, left + strip.ItemSpace + i * (strip.ItemWidth + strip.ItemSpace) + strip.ItemWidth / 2f, box.y + box.height / 2f);

                game.Run("tap " + command(2), "frames 5");
                Tap(game, 3, 0x20000);
                Assert.Equal(car.GetSpeck(0, true, true), car.durability_);

                long money = apdat.save_.lngs[0];
                int price = car.GetSalePrice();
                game.Run("tap " + command(4), "frames 5");
                Tap(game, 3, 0x20000);
                Assert.Equal(money + price, apdat.save_.lngs[0]);
                Assert.Empty(apdat.garage_);
            }
        }
    }
}
