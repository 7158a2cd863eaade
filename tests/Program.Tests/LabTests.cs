using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The laboratory's research from the grounds, run from the start: a new team with its hired
    /// driver, the laboratory and a data pump built from the menu's build list (the laboratory's
    /// first build opens the menu's research), the pump's research data taken from the HQ's
    /// facility list, then a research item chosen in the research list and worked on by the
    /// group until the grounds' clock finishes it.
    /// </summary>
    [Collection("engine")]
    public class LabTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        /// <summary>Opens the grounds' menu (it keeps its last row) and moves down to its row'th
        /// entry (build, entry, research once the laboratory is open, team, save); select.</summary>
        internal static void Menu(GameRun game, int row)
        {
            game.Run("key M", "frames 3");
            Assert.Equal(form.SubForm.TYPE_MAIN_MENU, TopSub().type_);
            for (int i = 0; i < 10 && TopSub().select_ != row; i++) game.Run("key DownArrow", "frames 2");
            game.Run("key Return", "frames 5");
        }

        /// <summary>The menu's Build; in the build list's two columns (the shed and removal, the
        /// sponsor board and the laboratory, the data pump) the keys move to the model, select:
        /// the grounds in build mode; the cursor moved down to a cell where the model can stand,
        /// select: built; back to the grounds.</summary>
        internal static game.map.Building Build(GameRun game, int model, params string[] keys)
        {
            main.AppData apdat = main.AppData.GetInstance();
            form.GameForm grounds = apdat.frmGame_;
            Menu(game, 0);
            foreach (string key in keys) game.Run("key " + key, "frames 2");
            game.Run("key Return", "frames 5");
            Assert.Equal(form.GameForm.STATE_BUILD, grounds.state_);
            Func<bool> buildable = () =>
            {
                int[] cell = apdat.mapFactory_.GetCellLocation(apdat.save_.ints[4], apdat.save_.ints[5]);
                return grounds.GetBuildPossible(model, cell[0], cell[1]) == 0;
            };
            for (int i = 0; i < 200 && !buildable(); i++) game.Run("key DownArrow", "frames 1");
            game.Run("key Return", "frames 5", "key Backspace", "frames 5");
            return Assert.Single(apdat.mapFactory_.modelBuildings_[model]);
        }

        /// <summary>From the start: the driver hired; the laboratory (chips.txt 204), whose
        /// first build turns on the laboratory flag, and a data pump (205) built.</summary>
        internal static game.map.Building BuildLaboratory(GameRun game)
        {
            main.AppData apdat = main.AppData.GetInstance();
            form.FormManager fm = form.FormManager.GetInstance();
            DevelopTests.HireDriver(game);
            game.Run("key Backspace", "frames 3");
            Wait(() => fm.GetTopForm() is form.GameForm, 2000);

            Assert.False(apdat.Check(main.AppData.FLAG_LABORATORY));
            Build(game, main.AppData.CHIP_LABORATORY, "DownArrow", "RightArrow");
            Assert.True(apdat.Check(main.AppData.FLAG_LABORATORY));
            return Build(game, main.AppData.CHIP_DATA_PUMP, "DownArrow", "DownArrow");
        }

        /// <summary>A minute on the game's clock fills the pump; its research data taken on its
        /// page (the menu's team, the HQ's facility list, the pump); then the menu's research
        /// list.</summary>
        internal static void OpenResearch(GameRun game, game.map.Building pump)
        {
            main.AppData apdat = main.AppData.GetInstance();
            form.FormManager fm = form.FormManager.GetInstance();
            apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += 61 * 1000L;
            Wait(() => pump.stock_ == pump.GetValue(), 3000);
            Menu(game, 3);
            game.Run("key DownArrow", "frames 2", "key Return", "frames 5",
                "key DownArrow", "frames 2", "key Return", "frames 5");
            Assert.Equal(form.SubForm.TYPE_BUILD_INFO, TopSub().type_);
            Assert.Same(pump, TopSub().building_);
            int points = apdat.GetPoint();
            game.Run("key Return", "frames 5");
            Assert.Equal(points + pump.GetValue(), apdat.GetPoint());
            game.Run("key Backspace", "frames 5");
            Wait(() => fm.GetTopForm() is form.GameForm, 2000);

            Menu(game, 2);
            Assert.Equal(form.SubForm.TYPE_LABORATORY, TopSub().type_);
        }

        [Fact]
        public void Research_chosen_in_the_laboratory_is_worked_on_by_the_group_until_its_result()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                game.map.Building pump = BuildLaboratory(game);

                // The menu's research at once: with no research data the first item is refused
                // (the shortage's dialog), and no group takes it.
                Menu(game, 2);
                Assert.Equal(form.SubForm.TYPE_LABORATORY, TopSub().type_);
                Assert.Equal(0, apdat.GetPoint());
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_DIALOG, TopSub().type_);
                game.Run("key Backspace", "frames 5", "key Backspace", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
                Assert.Equal(global::game.Group.MECWORK_NOTHING, apdat.groups_[0].mecWork_);
                Assert.Equal(data.ItemData.STATE_FINDED, apdat.itemData_[8].state_);

                OpenResearch(game, pump);

                // The list holds the research items found (items.txt 6, the turbo's design, and 8,
                // the research kit); the second, select: the group's choice; select: the first
                // group takes it, its research data spent.
                data.ItemData study = apdat.itemData_[8];
                Assert.Equal(new[] { 6, 8 }, TopSub().list1_);
                int points = apdat.GetPoint();
                game.Run("key DownArrow", "frames 2", "key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_RESEARCH_GROUP, TopSub().type_);
                game.Run("key Return", "frames 5");
                global::game.Group group = apdat.groups_[0];
                Assert.Equal(global::game.Group.MECWORK_RESEARCH, group.mecWork_);
                Assert.Equal(study.id_, group.mecResearchItem_);
                Assert.Equal(data.ItemData.STATE_RESEARCH, study.state_);
                Assert.Equal(points - study.devPoint_, apdat.GetPoint());
                for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");

                // Its time passed on the game's clock, the grounds finish it: researched, and what
                // it says done (one more grade for the muffler parts).
                data.PartsTypeData type = apdat.partsTypeData_[0];
                int gradeLimit = type.gradeLimit_;
                apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += study.GetResearchProgressMax() + 1000;
                Wait(() => study.state_ == data.ItemData.STATE_COMPLETE, 5000);
                Assert.Equal(gradeLimit + 1, type.gradeLimit_);
                Assert.Equal(global::game.Group.MECWORK_NOTHING, group.mecWork_);
            }
        }
    }

    /// <summary>
    /// A part developed from the grounds, from the start (a class of its own: one start of the
    /// game a process): the laboratory's research item that designs a part, researched by the
    /// group to its result, the part received into the team's belongings.
    /// </summary>
    [Collection("engine")]
    public class LabPartsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        [Fact]
        public void A_part_designed_in_the_laboratory_is_received_into_the_belongings_when_its_research_ends()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                global::game.Store store = global::game.Store.GetInstance();
                LabTests.OpenResearch(game, LabTests.BuildLaboratory(game));

                // The first row, the turbo's design (items.txt 6: its script gives parts.txt 2),
                // select; the first group takes it.
                data.ItemData design = apdat.itemData_[6];
                data.PartsData turbo = apdat.partsData_[2];
                Assert.Equal(data.PartsData.STATE_UNFINDED, turbo.state_);
                game.Run("key Return", "frames 5", "key Return", "frames 5");
                Assert.Equal(design.id_, apdat.groups_[0].mecResearchItem_);
                Assert.DoesNotContain(store.stock_, p => p.type_ == global::game.DataPack.TYPE_PARTS);

                // Its time passed on the game's clock: the design found, the new part shown;
                // select: the part kept in the belongings.
                apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += design.GetResearchProgressMax() + 1000;
                Wait(() => TopSub()?.type_ == form.SubForm.TYPE_GETITEM, 5000);
                Assert.Equal(data.ItemData.STATE_COMPLETE, design.state_);
                Assert.Equal(data.PartsData.STATE_FINDED, turbo.state_);
                game.Run("frames 20", "key Return", "frames 5");
                global::game.DataPack part = Assert.Single(store.stock_, p => p.type_ == global::game.DataPack.TYPE_PARTS);
                Assert.Same(turbo, part.Get<global::game.Parts>().GetData());
                Assert.False(Application.quitRequested);
            }
        }
    }
}
