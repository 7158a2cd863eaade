using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Staff work on the grounds (GameForm), run from the start: a new team's grounds, then the
    /// offered driver hired through the team's screens.
    /// </summary>
    [Collection("engine")]
    public class StaffTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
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

    /// <summary>
    /// The starting staff on the HQ's screens, from the start (a class of its own: one start of
    /// the game a process).
    /// </summary>
    [Collection("engine")]
    public class TeamInfoTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>A new team has its starting staff (charas.txt's FLAG_INIT_MEMBER: the mechanic
        /// Mia) in its first group. The HQ's team info opens with her among the team's figures;
        /// Escape, the grounds. The HQ's member list lists her; select: her page.</summary>
        [Fact]
        public void A_new_teams_info_shows_its_starting_staff_whose_page_the_member_list_opens()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                data.Character mia = apdat.characters_[1];
                Assert.Same(apdat.teamData_[0], mia.team_);
                Assert.Equal(1, apdat.groups_[0].GetMemberNum());

                Hq(game, 2);
                form.SubForm info = DevelopTests.TopSub();
                Assert.Equal(form.SubForm.TYPE_TEAMINFO, info.type_);
                Assert.Equal(mia.id_, ((int[])info.ary1_.FirstElement())[0]);
                Assert.Contains("総勢1", game.Screen);
                game.Run("key Escape", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);

                Hq(game, 0);
                Assert.Equal(form.SubForm.TYPE_MEMBERLIST, DevelopTests.TopSub().type_);
                Assert.Contains("Mia Sato", game.Screen);
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_MEMBER, DevelopTests.TopSub().type_);
                Assert.Contains("ﾒｶﾆｯｸMia Sato", game.Screen);
                game.Run("key Escape", "frames 5");
                Wait(() => fm.GetTopForm() is form.GameForm, 2000);
            }
        }
    }

    /// <summary>
    /// The HQ's team info and the build list paged by touch, from the start (a class of its own:
    /// one start of the game a process).
    /// </summary>
    [Collection("engine")]
    public class TeamInfoPagesTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The team info opens on its first of four pages; a tap in the middle of the
        /// title's right arrow (the com pack's seb 17, frame 1): the second. The build list's
        /// arrows (seb 5) press the keys left and right: from the left column, right moves to the
        /// right column, then to the next category; left from there goes back.</summary>
        [Fact]
        public void A_tap_on_a_page_arrow_or_a_list_arrow_pages_its_window_or_list()
        {
            using (GameRun game = NewGame())
            {
                Hq(game, 2);
                Assert.Equal(form.SubForm.TYPE_TEAMINFO, DevelopTests.TopSub().type_);
                Assert.Contains("ﾁｰﾑ情報 1/4", game.Screen);
                Tap(game, 1, 18);
                Assert.Contains("ﾁｰﾑ情報 2/4", game.Screen);

                game.Run("key Escape", "frames 5");
                Wait(() => form.FormManager.GetInstance().GetTopForm() is form.GameForm, 2000);
                LabTests.Menu(game, 0);
                form.SubForm build = DevelopTests.TopSub();
                Assert.Equal(form.SubForm.TYPE_BUILD, build.type_);
                Assert.Equal(0, build.GetTouchValue(0x50000, 0));
                Tap(game, 18, 18);
                Assert.Equal(1, build.select_);
                Tap(game, 18, 18);
                Assert.Equal(1, build.GetTouchValue(0x50000, 0));
                Tap(game, 18, 16);
                Assert.Equal(0, build.GetTouchValue(0x50000, 0));
            }
        }
    }
}
