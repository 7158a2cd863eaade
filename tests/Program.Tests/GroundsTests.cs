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

        /// <summary>Runs frames (at most three seconds: the game's worker threads may fall behind
        /// the frames on a busy machine) until the touch area id/value is drawn, then taps its
        /// middle, then runs frames.</summary>
        internal static void Tap(GameRun game, int id, int value, int frames = 3)
        {
            Wait(() => surface.SurfaceManager.view_.GetComponent(id, value) != null, 3000);
            game.Run("tap " + Middle(surface.SurfaceManager.view_, id, value), "frames " + frames);
        }

        /// <summary>The middle of a surface's touch area id/value drawn in the last frame, as the
        /// player's script lines take a point (At).</summary>
        internal static string Middle(bririlin.unity.surface.SurfaceBase surface, int id, int value)
        {
            bririlin.unity.surface.TouchComponent c = surface.GetComponent(id, value);
            Assert.NotNull(c);
            return At(surface, c.x + c.width / 2f, c.y + c.height / 2f);
        }

        /// <summary>The point of the screen, as the player's script lines take it ("x y"), where
        /// x, y of a surface (in its game units) is drawn.</summary>
        internal static string At(bririlin.unity.surface.SurfaceBase surface, float x, float y)
        {
            float scale = surface.GetScaleRatio() / 100;
            return (int)(surface.GetX() + x * scale) + " " + (int)(surface.GetY() + y * scale);
        }

        /// <summary>The menu's HQ (LabTests.Menu: its third row before the laboratory), then the
        /// HQ's row'th entry (the member list, the facility list, the team info, the technology,
        /// the orb bonus, the ranking, the redeem code, the mail).</summary>
        internal static void Hq(GameRun game, int row)
        {
            LabTests.Menu(game, 2);
            Assert.Equal(form.SubForm.TYPE_OFFICE_MENU, DevelopTests.TopSub().type_);
            for (int i = 0; i < 10 && DevelopTests.TopSub().select_ != row; i++) game.Run("key DownArrow", "frames 2");
            game.Run("key Return", "frames 5");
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
    /// The HQ's orb bonus, from the start (a class of its own: one start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class OrbBonusTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The HQ's orb bonus: the first bonus's first hole touched with no orb of its
        /// kind: the no-orb toast is drawn, nothing set; Escape, the grounds. The orbs got as the
        /// game gives items (a redeem code the operator set: one of each kind, into the
        /// belongings, which turn them into the team's orb points); the hole touched again: the
        /// orb is set in it and the bonus's percentage goes up; Escape, the grounds.</summary>
        [Fact]
        public void An_orb_got_and_set_in_a_hole_raises_its_bonus_and_a_hole_without_one_tells_so()
        {
            string seed = "{\"RedeemCodes\":{\"ORBS\":[{\"ItemId\":105190,\"Num\":1},{\"ItemId\":105191,\"Num\":1},{\"ItemId\":105192,\"Num\":1}]}}";
            using (GameRun game = NewGame(new ServerProcess(state: seed)))
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                data.AubBonusData bonus = apdat.aubBonusData_[0];
                int kind = bonus.aubs_[0];
                Func<string> percent = () => bonus.name_ + " + " + (int)bonus.GetValue() + "." + (int)(bonus.GetValue() * 10) % 10 + "%";

                Hq(game, 4);
                Assert.Equal(form.SubForm.TYPE_FRIENDAUB_EDIT, DevelopTests.TopSub().type_);
                Assert.Contains(percent(), game.Screen);
                Tap(game, 3, 0x1d0000);
                Assert.Contains(apdat.aubItemData_[kind].name_ + "がありません", game.Screen);
                Assert.False(bonus.setup_[0]);
                game.Run("key Escape", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);

                Hq(game, 6);
                game.Run("type ORBS", "frames 2", "key Return", "frames 2");
                Wait(() => apdat.save_.ints[main.AppData.SAVEI_AUB_SPHERE + kind] == 10, 5000);
                for (int i = 0; i < 6 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Backspace", "frames 5");

                Hq(game, 4);
                Tap(game, 3, 0x1d0000);
                Assert.True(bonus.setup_[0]);
                Assert.True(bonus.GetValue() > 0);
                Assert.Equal(0, apdat.save_.ints[main.AppData.SAVEI_AUB_SPHERE + kind]);
                game.Run("frames 2");
                Assert.Contains(percent(), game.Screen);
                game.Run("key Escape", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
            }
        }
    }

    /// <summary>
    /// The fuel and the nitro plants on the grounds, from the start (a class of its own: one
    /// start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class GroundsPlantsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The fuel and the nitro plants (chips.txt 216, 217: the build list's facility
        /// tab) built from the menu's Build; a minute on the game's clock fills their stock; each
        /// plant's page, from the facility list of the menu's headquarters, collects its stock
        /// into the team's fuel and nitro.</summary>
        [Fact]
        public void Fuel_and_nitro_plants_built_from_the_build_menu_make_stock_collected_into_the_team_fuel_and_nitro()
        {
            using (GameRun game = GroundsTests.NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                // The facility tab is left of the first tab, where the cursor lands on its
                // second entry: the nitro plant; left of it, the fuel plant.
                global::game.map.Building fuel = LabTests.Build(game, 216, "LeftArrow", "LeftArrow");
                global::game.map.Building nitro = LabTests.Build(game, 217, "LeftArrow");
                Assert.Equal(0, fuel.stock_ + nitro.stock_);
                apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += 61 * 1000L;
                GroundsTests.Wait(() => fuel.stock_ == fuel.GetValue() && nitro.stock_ == nitro.GetValue(), 3000);
                Assert.True(fuel.stock_ > 0 && nitro.stock_ > 0);

                // Each plant's page (the menu's headquarters, its facility list, the plants in
                // the order built): collected into the tank, the plant's stock emptied.
                int[] tanks = { apdat.GetFuel() + fuel.stock_, apdat.GetNitro() + nitro.stock_ };
                for (int i = 0; i < 2; i++)
                {
                    LabTests.Menu(game, 2);
                    game.Run("key DownArrow", "frames 2", "key Return", "frames 5");
                    if (i == 1) game.Run("key DownArrow", "frames 2");
                    game.Run("key Return", "frames 5");
                    Assert.Same(i == 0 ? fuel : nitro, DevelopTests.TopSub().building_);
                    game.Run("key Return", "frames 5", "key Backspace", "frames 5");
                }
                Assert.Equal(tanks, new[] { apdat.GetFuel(), apdat.GetNitro() });
                Assert.Equal(0, fuel.stock_ + nitro.stock_);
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
    /// The group page's member slots by touch, from the start (a class of its own: one start of
    /// the game a process).
    /// </summary>
    [Collection("engine")]
    public class GroupSlotsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>On the first group's page (the ｸﾞﾙｰﾌﾟ tab), a tap on a slot opens what Return
        /// on its row opens: the starting mechanic's slot (the second) her member page, the empty
        /// driver slot the offers for a driver; the grounds' area under the page takes none.</summary>
        [Fact]
        public void A_tap_on_a_member_slot_or_the_empty_driver_slot_opens_its_page()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                game.Run("key M", "frames 5");
                Tap(game, 47, 2, 5);
                Assert.Equal(form.SubForm.TYPE_GROUPINFO, Assert.IsType<form.SubForm>(fm.GetTopForm()).type_);
                Tap(game, 3, 0x1b0000 | 1, 5);
                var member = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_MEMBER, member.type_);
                Assert.Equal(((java.lang.JInteger)main.AppData.GetInstance().groups_[0].mechanic_.ElementAt(0)).IntValue(), member.list1_[member.page_]);
                game.Run("key Backspace", "frames 5");
                Tap(game, 3, 0x1b0000, 5);
                var offers = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_OFFERLIST, offers.type_);
                Assert.Equal(1, offers.arg1_);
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
                global::game.Car car = DevelopTests.ReadyCar();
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
