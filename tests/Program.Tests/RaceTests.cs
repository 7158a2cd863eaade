using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Entering a race from the grounds (GameForm) and running it to its end in the race form,
    /// run from the start: the login through the title, a new team made from the title's menu,
    /// then the grounds' menu.
    /// </summary>
    [Collection("engine")]
    public class RaceTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        [Fact]
        public void Race_menu_runs_the_no_car_event_and_with_a_car_and_a_driver_enters_a_race_that_runs_to_its_end_and_pays_the_prize_of_its_rank()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                game.Run("frames 60");
                Assert.Empty(apdat.garage_);
                Assert.False(apdat.CheckAlreadyEvent(221));
                surface.GameView view = surface.SurfaceManager.view_;
                Func<string> place = () => view.GetX() + " " + view.GetY() + " " + view.GetWidth() + "x" + view.GetHeight() + " " + view.GetScaleRatio();
                string grounds = place();

                // The menu key opens the grounds' menu (Build, Race, Team, System); down to Race,
                // select: no race is entered (slot 22 -1) and the garage holds no car, so the
                // no-car event runs, its message telling why, and every menu closes instead of
                // the entry list opening.
                game.Run("key M", "frames 3");
                var menu = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_MAIN_MENU, menu.type_);
                game.Run("key DownArrow", "frames 2", "key Return", "frames 20");
                Assert.True(apdat.CheckAlreadyEvent(221));
                Assert.Contains("There is no car in the garage", game.Screen);
                game.Run("key Return", "frames 3");
                Assert.IsType<form.GameForm>(fm.GetTopForm());
                Assert.Equal(-1, apdat.save_.ints[22]);

                // The found driver hired as the team's screens do (StaffTests): menu, team tab,
                // the group's empty driver row, the offer, hired.
                data.Character ken = apdat.characters_[0];
                Wait(() => ken.isOffer_, 5000);
                game.Run("key M", "frames 3");
                Tap(game, 47, 2);
                game.Run("key DownArrow", "frames 2", "key Return", "frames 3", "key Return", "frames 3", "key Return", "frames 3");
                Wait(() => ken.team_ != null, 3000);
                game.Run("key Backspace", "frames 3");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);

                // A car ready in the garage (DevelopTests.ReadyCar). Race again (the menu keeps
                // its choice): the list of the races found at the start.
                game.Car car = DevelopTests.ReadyCar();
                game.Run("frames 3", "key M", "frames 3", "key Return", "frames 5");
                var list = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_ENTRY_LIST, list.type_);
                Assert.Contains("Beginner Cup", game.Screen);
                Assert.Contains("Winter Cup", game.Screen);

                // The second race's entry page, then its line-up page, down to the machine: the
                // garage's cars to pick from, with their specks (the fans' bonuses counted); back.
                game.Run("key DownArrow", "frames 2", "key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_ENTRY_RACE, ((form.SubForm)fm.GetTopForm()).type_);
                Assert.Contains("Beginner Cup", game.Screen);
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_ENTRY_MACHINE, ((form.SubForm)fm.GetTopForm()).type_);
                game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_RACE_MACHINE, ((form.SubForm)fm.GetTopForm()).type_);
                Assert.Contains(car.name_, game.Screen);
                Assert.Contains("耐久100/100", game.Screen);
                game.Run("key Backspace", "frames 5");
                Assert.Equal(form.SubForm.TYPE_ENTRY_MACHINE, ((form.SubForm)fm.GetTopForm()).type_);

                // Down to Depart: the driver and the car are set; the first time, the notice of
                // the car's grip on the course's road (event 444) comes first. Depart again: the
                // opening's fuel covers the race's, so the entry is made (slots 22 and 24 name it)
                // and the trip to the circuit starts on the grounds' chart (GameForm state 3).
                Assert.Contains("Ken Aoyama", game.Screen);
                Assert.Contains("出発する", game.Screen);
                game.Run("key DownArrow", "frames 2", "key Return", "frames 5");
                Assert.True(apdat.CheckAlreadyEvent(444));
                game.Run("key Return", "frames 5");
                data.EntryData cup = apdat.entryData_[0];
                Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == 3, 5000);
                Assert.Equal(1, cup.entryCount_);
                Assert.Equal(cup.id_, apdat.save_.ints[22]);
                Assert.Equal(cup.id_, apdat.save_.ints[24]);

                // The trip ends after 150 frames (or a key): the chart is put away and the race
                // form takes over the screen; it loads the circuit's map (course00_0.mab).
                var race = Depart(game);

                // SELECT through the qualifying (its times, the car's setup page, the grid) to
                // the start; then the three laps run with no input until every player car is in.
                Run(() => race.state_ >= 1, true, 20000);
                Run(() => race.state_ == 3, false, 30000);
                game.Human player = Assert.Single(race.players_);
                Assert.True(player.goal_);
                // Collisions wear the car (about half its durability in this race): worn out
                // before the line, it is wrecked and ranks last; else it has run the three laps.
                if (player.destroy_) Assert.Equal(race.racerInfo_.Length - 1, player.rank_);
                else Assert.Equal(3, player.thisLap_);

                // The result's times page, then its prize page: each team's prize, the cup's prize
                // money times the rate of its rank (1st 100%, 2nd 50%, 3rd 40%); SELECT pays the
                // player's team. Both name the player's team as registered.
                Run(() => race.mode_ == 6 && game.Screen.Contains("Rennteam"), false, 5000);
                Run(() => race.mode_ == 7, true, 5000);
                Assert.Contains("Green Park 決勝ﾚｰｽ結果", game.Screen);
                int prize = cup.prizeMoney_ * new[] { 100, 50, 40 }[player.rank_] / 100;
                Assert.Contains("Rennteam" + prize.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "Ｇ", game.Screen);
                long money = apdat.save_.lngs[0];
                Run(() => race.mode_ != 7, true, 5000);
                Assert.Equal(money + prize, apdat.save_.lngs[0]);

                // The experience and fans pages, then the race form hands back to the grounds,
                // whose view keeps its place and scale: a tap on the menu's group tab opens it.
                Run(() => fm.GetTopForm() is form.GameForm, true, 10000);
                game.Run("frames 40");
                Assert.Equal(grounds, place());
                game.Run("key M", "frames 3");
                Tap(game, 47, 2);
                Assert.Equal(form.SubForm.TYPE_GROUPINFO, DevelopTests.TopSub().type_);

                // Every circuit's map holds its stage (a match race may pick any circuit), set up
                // as the race form sets up its race's.
                foreach (data.CircuitData c in apdat.circuitData_)
                {
                    apdat.mapRace_ = apdat.LoadMap(c.GetFileName() + ".mab", true);
                    apdat.mapRace_.Setup(c.stage_);
                }
            }
        }

        /// <summary>Return on the trip to a race (the grounds' state 3) ends it: the race form,
        /// once it is on top.</summary>
        internal static form.RaceForm Depart(GameRun game)
        {
            game.Run("key Return");
            Wait(() => form.FormManager.GetInstance().GetTopForm() is form.RaceForm, 5000);
            return (form.RaceForm)form.FormManager.GetInstance().GetTopForm();
        }

        /// <summary>Runs frames until done holds, for at most ms of real time, as Wait does (the
        /// race runs a frame a step); with select, SELECT (Return) is pressed every tenth frame,
        /// as a player taps through the race's pages.</summary>
        internal static void Run(Func<bool> done, bool select, int ms)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; !done() && !Application.quitRequested && clock.ElapsedMilliseconds < ms; i++)
            {
                if (select && i % 10 == 0)
                {
                    Input.Press(KeyCode.Return);
                }
                Engine.Step(1f / 30f);
                System.Threading.Thread.Sleep(2);
            }
            Assert.False(Application.quitRequested);
            Assert.True(done(), "top form: " + form.FormManager.GetInstance().GetTopForm() + "\n" + string.Join("\n", Engine.FrameText));
        }
    }

    /// <summary>
    /// The race's buttons by touch, from the start (a class of its own: one start of the game a
    /// process).
    /// </summary>
    [Collection("engine")]
    public class RaceButtonsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The race's control panel (RaceForm.DrawControlPanel), by touch once the race
        /// runs: the dashboard at the bottom of the view, its buttons 45 below its top at x 30, 90,
        /// 150 and 210 (nitro, brake, kers, aura), the car change at its top right, 50 wide with 22
        /// of it past the view's edge. A tap in the middle of the nitro button with the tank empty
        /// runs the empty-tank event (455), which fills a part of it; a tap again uses nitro. The
        /// brake brakes while held. A tap on the car change opens the race menu.</summary>
        [Fact]
        public void Race_buttons_by_touch_use_nitro_brake_while_held_and_open_the_race_menu()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                DevelopTests.HireDriver(game);
                game.Run("key Backspace", "frames 3");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
                game.Car car = DevelopTests.ReadyCar();

                // Race from the menu, as RaceTests does: the second race, its line-up (the machine
                // page and back, down to Depart), the road's notice, depart; the trip, the race form.
                game.Run("frames 3", "key M", "frames 3", "key DownArrow", "frames 2", "key Return", "frames 5",
                    "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5",
                    "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5", "key Backspace", "frames 5",
                    "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == 3, 5000);
                var race = RaceTests.Depart(game);
                RaceTests.Run(() => race.state_ >= 1, true, 20000);
                RaceTests.Run(() => race.state_ == 2, false, 20000);
                game.Run("frames 5");
                game.Human player = race.players_[0];

                // The dashboard's top and its buttons' row, which lies on the view.
                surface.GameView view = surface.SurfaceManager.view_;
                int top = view.GetGameHeight() - apdat.resRace_.seb[23].GetBoundingRect(0)[3];
                short[] nitro = apdat.resRace_.seb[28].GetBoundingRect(0);
                Assert.InRange(top + 45 + nitro[3], 0, view.GetGameHeight());
                Assert.Equal(0, player.car_.nitro_);
                game.Run("tap " + At(view, 30 + nitro[2] / 2f, top + 45 + nitro[3] / 2f), "frames 3");
                Assert.True(apdat.CheckAlreadyEvent(455));
                Assert.True(player.car_.nitro_ > 0);
                for (int i = 0; i < 10 && fm.GetTopForm() != race; i++) game.Run("key Return", "frames 5");
                game.Run("tap " + At(view, 30 + nitro[2] / 2f, top + 45 + nitro[3] / 2f), "frames 3");
                Assert.True(player.nitroSwitch_);

                // The brake held, as the player's hold line holds it, then let go.
                float speed = player.rapid_;
                PressBrake();
                game.Run("frames 20");
                Assert.True(player.userBrake_);
                Assert.True(player.rapid_ < speed);
                Input.MouseUp();
                game.Run("frames 2");
                Assert.False(player.userBrake_);

                // The car change: the middle of its 28 on the view.
                short[] change = apdat.resRace_.seb[26].GetBoundingRect(0);
                game.Run("tap " + At(view, view.GetGameWidth() - 14, top - 2 + change[3] / 2f), "frames 3");
                Assert.Equal(form.SubForm.TYPE_RACE_MENU, Assert.IsType<form.SubForm>(fm.GetTopForm()).type_);
            }
        }

        /// <summary>A touch down in the middle of the race's brake button (the dashboard's row,
        /// the second button), as the player's hold line starts; Input.MouseUp lets go.</summary>
        internal static void PressBrake()
        {
            main.AppData apdat = main.AppData.GetInstance();
            surface.GameView view = surface.SurfaceManager.view_;
            int top = view.GetGameHeight() - apdat.resRace_.seb[23].GetBoundingRect(0)[3];
            short[] brake = apdat.resRace_.seb[28].GetBoundingRect(1);
            string[] at = At(view, 90 + brake[2] / 2f, top + 45 + brake[3] / 2f).Split(' ');
            Input.MouseDown(float.Parse(at[0]), Screen.height - float.Parse(at[1]));
        }
    }

    /// <summary>
    /// A licence found by racing and gained in its licence race, from the start (a class of its
    /// own: one start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class LicenseTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>Licence 0's term asks for a finish in the first three of the Beginner Cup
        /// (entry 0); raced so, the grounds' timed update finds the licence (its event 335), and the
        /// race list's first row, 新規ライセンスの取得, opens its page; Return there enters its licence
        /// race (entry 2, paid its cost), which run within the pass time gains the licence.</summary>
        [Fact]
        public void Racing_as_a_licences_term_asks_shows_its_row_and_its_licence_race_gains_the_licence()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                data.LicenseData license = EnterLicenceRace(game);

                // The licence race, in its pass time: the licence's page, then it is gained.
                var race = RaceTests.Depart(game);
                RaceTests.Run(() => race.state_ == 3, true, 60000);
                Assert.InRange(race.players_[0].goalTime_, 1, license.passTime_);
                RaceTests.Run(() => fm.GetTopForm() is form.SubForm s && s.type_ == form.SubForm.TYPE_LICENSE_ACQUIRE, true, 20000);
                RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);
                Assert.Equal(data.LicenseData.STATE_ACQUIRE, license.state_);

                // The licence gained finds the grand prix tied to it: the race list's ｸﾞﾗﾝﾌﾟﾘ tab.
                Wait(() => apdat.Check(1), 10000);
                for (int i = 0; i < 10 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 5");
                game.Run("frames 3", "key M", "frames 3", "key Return", "frames 5");
                Assert.Contains("ｸﾞﾗﾝﾌﾟﾘ(", game.Screen);
            }
        }

        /// <summary>From a new team to the trip to licence 0's licence race (the grounds' state 3):
        /// the driver hired, a car ready, the Beginner Cup raced (the licence's term), the licence
        /// found, its page, its race entered and its cost paid; the licence.</summary>
        internal static data.LicenseData EnterLicenceRace(GameRun game)
        {
            form.FormManager fm = form.FormManager.GetInstance();
            main.AppData apdat = main.AppData.GetInstance();
            data.LicenseData license = apdat.licenseData_[0];
            DevelopTests.HireDriver(game);
            game.Run("key Backspace", "frames 3");
            Wait(() => fm.GetTopForm() is form.GameForm, 2000);
            global::game.Car car = DevelopTests.ReadyCar();

            // The Beginner Cup entered as RaceButtonsTests does, raced to its end.
            game.Run("frames 3", "key M", "frames 3", "key DownArrow", "frames 2", "key Return", "frames 5",
                "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5",
                "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5");
            Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == 3, 5000);
            var race = RaceTests.Depart(game);
            RaceTests.Run(() => race.state_ >= 1, true, 20000);
            RaceTests.Run(() => race.state_ == 3, false, 30000);
            Assert.Equal(0, license.state_);
            RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);
            Wait(() => license.state_ == 1, 3000);
            Assert.True(apdat.CheckAlreadyEvent(main.AppData.EVENT_APPEAR_LICENSE));

            // The race list: the licence row first; its page; the licence race's line-up.
            game.Run("frames 3", "key M", "frames 3", "key Return", "frames 5");
            Assert.Contains("新規ライセンスの取得", game.Screen);
            game.Run("key Return", "frames 5");
            Assert.Equal(form.SubForm.TYPE_LICENSE, ((form.SubForm)fm.GetTopForm()).type_);
            Assert.Contains("合格ﾀｲﾑ1:30.00", game.Screen);
            // The car repaired after the Beginner Cup, as a team does between races: a worn
            // car may break down (durability 0) in the licence race and have no time.
            car.Repair(car.GetSpeck(0), false);
            long money = apdat.save_.lngs[0];
            game.Run("key Return", "frames 5", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5");
            Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == 3, 5000);
            Assert.Equal(license.entry_, apdat.save_.ints[24]);
            Assert.Equal(money - license.cost_, apdat.save_.lngs[0]);
            return license;
        }
    }

    /// <summary>
    /// A licence race run over its pass time, from the start (a class of its own: one start of
    /// the game a process).
    /// </summary>
    [Collection("engine")]
    public class LicenseFailTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The licence race entered as LicenseTests does and run over its pass time (the
        /// car held on the brake a while): its event (359) tells the team so, with the race's and
        /// the licence's names; the cost is spent and the licence is still to be gained.</summary>
        [Fact]
        public void A_licence_race_over_its_pass_time_ends_in_its_message_and_the_licence_stays()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                data.LicenseData license = LicenseTests.EnterLicenceRace(game);

                // The race under way; its brake button held (as RaceButtonsTests holds it) until the
                // race's clock is past the pass time, then let go: the car runs on to the end.
                var race = RaceTests.Depart(game);
                RaceTests.Run(() => race.state_ == 2, true, 20000);
                game.Human player = race.players_[0];
                RaceButtonsTests.PressBrake();
                RaceTests.Run(() => System.Linq.Enumerable.Sum(player.lapTime_) > license.passTime_, false, 60000);
                Input.MouseUp();
                RaceTests.Run(() => race.state_ == 3, false, 60000);
                Assert.True(player.goalTime_ > license.passTime_);

                // The result: the event's message with the race's and the licence's names; back on
                // the grounds, the licence is still to be gained.
                // (compared without the spaces and line ends its wrapping moves)
                string message = (apdat.entryData_[license.entry_].GetName(false, -1) + " was not finished within its pass time, so " + license.name_ + " was not gained.").Replace(" ", "");
                RaceTests.Run(() => game.Screen.Replace("\n", "").Replace(" ", "").Contains(message), true, 20000);
                Assert.True(apdat.CheckAlreadyEvent(359));
                RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);
                Assert.Equal(data.LicenseData.STATE_FINDED, license.state_);
            }
        }
    }

    /// <summary>
    /// The Grand Prix, from the start (a class of its own: one start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class GrandPrixTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>A licence gained (the page a passed licence race opens, SubForm 148) finds the
        /// grand prix tied to it, whose tab the race list then shows; the grand prix is entered
        /// (its three audience seats drawn); once its first round is due, its chart opens the
        /// race ready page, and the round runs to its result.</summary>
        [Fact]
        public void Licence_gained_finds_its_grand_prix_which_is_entered_and_its_first_race_runs_to_its_result()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                DevelopTests.HireDriver(game);
                game.Run("key Backspace", "frames 3");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
                DevelopTests.ReadyCar();
                data.LicenseData licence = apdat.licenseData_[0];
                data.EntryData spring = apdat.entryData_[1];
                Assert.False(apdat.Check(1));

                var passed = new form.SubForm(148);
                passed.license_ = licence;
                fm.Push(passed);
                game.Run("frames 15", "key Return", "frames 5");
                Assert.Equal(data.LicenseData.STATE_ACQUIRE, licence.state_);
                Wait(() => spring.state_ == data.EntryData.STATE_FINDED, 10000);
                Assert.True(apdat.Check(1));
                for (int i = 0; i < 10 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 5");

                // The grounds' timed update (every 20 frames) run; race from the menu: the list
                // has the grand prix tab, which holds the licence's grand prix alone (the Grand
                // Prix, entry 22, is licence 1's and stays unfound); on it, the first one's entry
                // page, its entry (Yes).
                game.Run("frames 30", "key M", "frames 3", "key DownArrow", "frames 2", "key Return", "frames 5");
                Assert.Contains("ｸﾞﾗﾝﾌﾟﾘ(1)", game.Screen);
                Assert.Equal(data.EntryData.STATE_UNFINDED, apdat.entryData_[22].state_);
                game.Run("key RightArrow", "frames 5");
                Assert.Contains("Spring GP", game.Screen);
                Assert.DoesNotContain("Grand Prix", game.Screen);
                game.Run("key Return", "frames 5", "key Return", "frames 5");
                Assert.Contains("ｴﾝﾄﾘｰします", game.Screen);
                game.Run("key Return", "frames 10");
                Assert.False(Application.quitRequested);
                Assert.NotEqual(-1, apdat.save_.ints[23]);
                data.EntryData gp = apdat.entryData_[apdat.save_.ints[23]];
                Assert.Equal(3, gp.audiences_.Length);
                for (int i = 0; i < 10 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 5");

                // The clock on to the first round (as the debug screen's clock rows move it); the
                // race list's grand prix tab, its chart, the race ready page, down to Depart; the
                // road's notice (event 444), depart: the trip, the race form.
                apdat.save_.lngs[3] += gp.circuits_[0][data.EntryData.CIRCUIT_OPEN_TIME];
                game.Run("frames 5", "key M", "frames 3", "key Return", "frames 5", "key RightArrow", "frames 5", "key Return", "frames 5");
                Assert.Equal(2, ((form.GameForm)fm.GetTopForm()).state_);
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_RACE_READY, DevelopTests.TopSub().type_);
                game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == 3, 5000);
                Assert.Equal(gp.id_, apdat.save_.ints[24]);
                var race = RaceTests.Depart(game);
                RaceTests.Run(() => race.state_ >= 1, true, 20000);
                RaceTests.Run(() => race.state_ == 3, false, 60000);
                RaceTests.Run(() => game.Screen.Contains("R1 Green Park 決勝ﾚｰｽ結果"), true, 10000);
                RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);

                // The grounds take the round's result: the grand prix, still entered, is at its
                // second round.
                Wait(() => gp.nextCircuit_ == 1, 10000);
                Assert.Equal(gp.id_, apdat.save_.ints[23]);
            }
        }
    }
}
