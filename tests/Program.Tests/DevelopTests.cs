using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Developing from the grounds, run from the start: the login through the title, a new team
    /// made from the title's menu, then the grounds' menus and tabs as the player opens them.
    /// </summary>
    [Collection("engine")]
    public class DevelopTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        internal static form.SubForm TopSub()
        {
            return form.FormManager.GetInstance().GetTopForm() as form.SubForm;
        }

        /// <summary>A car of the first body as the design page starts it (StartDevelopCar), its
        /// work done: in the garage, ready.</summary>
        internal static global::game.Car ReadyCar()
        {
            main.AppData apdat = main.AppData.GetInstance();
            global::game.Car car = apdat.StartDevelopCar(0, 0, 0, null);
            apdat.groups_[0].ResetWork();
            car.ChangeState(0);
            return car;
        }

        /// <summary>Hires the driver the grounds found into the first group's empty driver row,
        /// from the team tab over the menu (as StaffTests), and goes back to the grounds.</summary>
        internal static data.Character HireDriver(GameRun game)
        {
            data.Character ken = main.AppData.GetInstance().characters_[0];
            Wait(() => ken.isOffer_, 5000);
            game.Run("key M", "frames 3");
            Tap(game, 47, 2);
            game.Run("key DownArrow", "frames 2", "key Return", "frames 3", "key Return", "frames 3", "key Return", "frames 3");
            Wait(() => ken.team_ != null && TopSub() != null && TopSub().type_ == form.SubForm.TYPE_GROUPINFO, 3000);
            return ken;
        }

        [Fact]
        public void New_car_developed_from_the_garage_tab_is_paid_built_in_time_kept_in_the_garage_and_opens_tuning()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                HireDriver(game);
                game.Run("key Backspace", "frames 3");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
                long money = apdat.save_.lngs[0];
                int week = apdat.save_.ints[2];

                // A second body offered (as an event's find-car command does); the menu key, then
                // the garage tab over it: its one row is "a new car"; the starting garage has
                // room, so the body choice opens.
                apdat.carData_[1].Find(true);
                game.Run("key M", "frames 5");
                Tap(game, 47, 1);
                Assert.Equal(form.SubForm.TYPE_GARAGE_LIST, TopSub().type_);
                Assert.True(apdat.GetCarMax() > apdat.GetCarTotal());
                game.Run("key Return", "frames 10");
                Assert.Equal(form.SubForm.TYPE_CREATE_CAR, TopSub().type_);
                Assert.Contains("Runabout", game.Screen);

                // The two bodies are drawn side by side in the middle of the list's box. A tap in
                // the middle of the marked one decides it (its group page; back); a tap on the
                // other marks it, a second decides it; then the group, and the driver to design
                // it: paid, that body in the garage under development, the group at work.
                surface.GameView view = surface.SurfaceManager.view_;
                global::game.ui.SwipeBox box = TopSub().swipeBox_;
                bririlin.unity.surface.TouchComponent list = view.GetComponent(20160204, box.componentKey_);
                int left = list.x + list.width / 2 - (box.ItemSpace + box.ItemNum * (box.ItemWidth + box.ItemSpace)) / 2;
                Func<int, string> body = i => At(view, left + box.ItemSpace + i * (box.ItemWidth + box.ItemSpace) + box.ItemWidth / 2f, list.y + list.height / 2f);
                Assert.Equal(2, box.ItemNum);
                game.Run("tap " + body(0), "frames 10");
                Assert.Equal(form.SubForm.TYPE_DEVCAR_GROUP, TopSub().type_);
                Assert.Same(apdat.carData_[0], TopSub().carData_);
                game.Run("key Backspace", "frames 10");
                Assert.Equal(form.SubForm.TYPE_CREATE_CAR, TopSub().type_);
                game.Run("tap " + body(1), "frames 5", "tap " + body(1), "frames 10");
                Assert.Equal(form.SubForm.TYPE_DEVCAR_GROUP, TopSub().type_);
                Assert.Same(apdat.carData_[1], TopSub().carData_);
                game.Run("key Return", "frames 10");
                Assert.Equal(form.SubForm.TYPE_DESIGNER_SELECT, TopSub().type_);
                game.Run("key Return", "frames 10");
                Assert.Equal(form.SubForm.TYPE_DESIGN, TopSub().type_);
                Assert.True(apdat.save_.lngs[0] < money);
                Assert.Single(apdat.garage_);
                global::game.Car car = apdat.garage_[0];
                Assert.Equal(1, car.state_);
                Assert.Same(apdat.carData_[1], car.GetData());
                Assert.Equal(global::game.Group.MECWORK_DEVCAR, apdat.groups_[0].mecWork_);

                // The design's talk read on; then the grounds' clock runs until the result.
                for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
                Wait(() => TopSub()?.type_ == form.SubForm.TYPE_DEVELOPED_MACHINE, 30000);
                Assert.True(apdat.save_.ints[2] > week);
                Assert.Same(car, apdat.garage_[0]);
                Assert.Equal(0, car.state_);
                Assert.Equal(global::game.Group.MECWORK_NOTHING, apdat.groups_[0].mecWork_);

                // The finished car's event (123) opens tuning: the garage tab's Tune tile, after
                // Paint, opens the improvement of car types.
                Assert.True(apdat.Check(main.AppData.FLAG_TUNE));
                for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
                game.Run("key M", "frames 5");
                Tap(game, 47, 1);
                Tap(game, 39, 1);
                Assert.Equal(form.SubForm.TYPE_TUNE_MACHINE_LIST, TopSub().type_);
                Assert.Contains("車種の改良", game.Screen);
            }
        }
    }

    /// <summary>
    /// Fitting a part from the garage tab's car page, from the start (a class of its own: one
    /// start of the game a process, as the other classes that start it).
    /// </summary>
    [Collection("engine")]
    public class DevelopPartsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        /// <summary>A built car (as the design page starts it, its work done) and a muffler in
        /// the belongings (as the laboratory's result keeps it); the garage tab, Return on the
        /// car: its page. A tap on the car's first parts slot, the muffler's, opens the parts
        /// that fit it; select fits the muffler on
        /// the car.</summary>
        [Fact]
        public void A_tap_on_a_parts_slot_of_the_car_page_opens_its_parts_and_one_is_fitted()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                global::game.Car car = DevelopTests.ReadyCar();
                global::game.Parts muffler = new global::game.Parts(apdat.partsData_[0], null);
                global::game.Store.GetInstance().Add(muffler);

                game.Run("frames 3", "key M", "frames 5");
                Tap(game, 47, 1);
                game.Run("key Return", "frames 10");
                Assert.Equal(form.SubForm.TYPE_GARAGE, TopSub().type_);
                Tap(game, 3, (21 << 16) | 0);
                Assert.Equal(form.SubForm.TYPE_EQUIP_PARTS, TopSub().type_);
                Assert.Contains("Sport muffler", game.Screen);
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_GARAGE, TopSub().type_);
                Assert.Same(muffler, car.parts_[0]);
            }
        }
    }

    /// <summary>
    /// Training from the grounds, from the start (a class of its own: one start of the game a
    /// process, as the other classes that start it).
    /// </summary>
    [Collection("engine")]
    public class DevelopTrainingTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        [Fact]
        public void Training_from_the_team_tab_takes_its_cost_and_raises_the_driver()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();

                // The team tab's page, a driver hired there; up to the page's commands: training.
                data.Character ken = DevelopTests.HireDriver(game);
                game.Run("key UpArrow", "frames 2", "key Return", "frames 3");
                Assert.True(TopSub()?.type_ == form.SubForm.TYPE_TRAINING, form.FormManager.GetInstance().GetTopForm() + " quit " + Application.quitRequested + "\n" + game.Screen);

                // The first training chosen: its cost paid, the driver's status raised once it
                // is shown and closed.
                data.TrainingData training = apdat.trainingData_[TopSub().list1_[0]];
                long money = apdat.save_.lngs[0];
                int cost = training.GetCost(ken);
                int[] status = (int[])ken.status_.Clone();
                game.Run("key Return", "frames 3");
                Assert.Equal(money - cost, apdat.save_.lngs[0]);
                Wait(() => TopSub().mode_ == 2, 5000);
                game.Run("frames 80", "key Return", "frames 3");
                Assert.Equal(0, TopSub().mode_);
                int raised = 0;
                for (int i = 0; i < status.Length; i++) raised += ken.status_[i] - status[i];
                Assert.True(raised > 0);
            }
        }
    }

    /// <summary>
    /// The garage tab's Paint and Lock, from the start (a class of its own: one start of the game
    /// a process, as the other classes that start it).
    /// </summary>
    [Collection("engine")]
    public class DevelopPaintTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        /// <summary>A ready car of the body a new team develops (as the design page starts it,
        /// its work done, as RaceTests makes one); the garage tab over the menu, its car chosen.
        /// The tab's Paint tile opens the colour picker; a touch on a colour sets it, and the car
        /// is drawn in it; the Lock tile locks the car.</summary>
        [Fact]
        public void Paint_on_the_garage_tab_sets_the_car_colour_from_the_picker_and_Lock_locks_the_car()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                global::game.Car car = DevelopTests.ReadyCar();
                game.Run("frames 3", "key M", "frames 5");
                Tap(game, 47, 1);
                game.Run("frames 20");
                form.SubForm garage = TopSub();
                Assert.Equal(form.SubForm.TYPE_GARAGE_LIST, garage.type_);
                Assert.Equal(0, garage.select_);

                // The tiles: Paint, Lock.
                Tap(game, 39, 0);
                Assert.Equal(form.SubForm.TYPE_CAR_COLOR_SELECT, TopSub().type_);
                Assert.Equal(car.color_, TopSub().select_);
                int color = (car.color_ + 4) % main.AppData.TEAMCOLOR_END;
                Tap(game, 3, 0x20000 | color);
                Wait(() => TopSub() == garage, 2000);
                Assert.Equal(color, car.color_);
                Assert.Equal("vehicle/car00_" + main.AppData.TEAMCOLOR_FILE[color] + ".png", car.GetImage().GetName());

                // Lock: locks the car.
                Assert.False(car.lock_);
                Tap(game, 39, 1);
                Assert.True(car.lock_);
                game.Run("frames 10");
                Assert.Same(garage, TopSub());
            }
        }
    }
}
