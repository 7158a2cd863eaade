using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Sponsors on the grounds (GameForm), run from the start: a new team's grounds, a sponsor
    /// board built from the main menu, a sponsor taken on it through the team's building list.
    /// </summary>
    [Collection("engine")]
    public class SponsorTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>Presses Return after frames while the top form is not the awaited one, at
        /// most tries times.</summary>
        static void ReturnUntil(GameRun game, Func<bool> done, int tries)
        {
            for (int i = 0; i < tries && !done(); i++)
            {
                game.Run("frames 20");
                if (!done()) game.Run("key Return", "frames 3");
            }
            Assert.True(done(), "top form: " + form.FormManager.GetInstance().GetTopForm() + "\n" + game.Screen);
        }

        [Fact]
        public void A_sponsor_taken_on_a_board_built_from_the_grounds_pays_its_fee_on_sponsor_day()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                var grounds = (form.GameForm)fm.GetForm(0);
                data.SponsorData sponsor = apdat.sponsorData_[0];
                Assert.Equal(data.SponsorData.STATE_FINDED, sponsor.state_);

                // The menu's Build: the build list, the board (chips.txt 221) on its second row
                // (the shed, then removal, on the first); select: the grounds in build mode; the
                // cursor down onto the lot, select: built.
                game.Run("key M", "frames 3", "key Return", "frames 5", "key DownArrow", "frames 3", "key Return", "frames 5");
                Assert.Equal(6, grounds.state_);
                Func<bool> buildable = () =>
                {
                    int[] cell = apdat.mapFactory_.GetCellLocation(apdat.save_.ints[4], apdat.save_.ints[5]);
                    return grounds.GetBuildPossible(221, cell[0], cell[1]) == 0;
                };
                for (int i = 0; i < 200 && !buildable(); i++)
                {
                    game.Run("key DownArrow", "frames 1");
                }
                game.Run("key Return", "frames 5", "key Backspace", "frames 5");
                game.map.Building board = Assert.Single(apdat.mapFactory_.modelBuildings_[221]);
                Assert.Equal(29900, apdat.save_.lngs[0]);

                // The menu's HQ, its facility list, the board; select: its page; select: the
                // sponsors that fit it; select, yes: the contract.
                game.Run("key M", "frames 3", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5",
                    "key DownArrow", "frames 2", "key Return", "frames 5", "key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_BUILD_INFO, ((form.SubForm)fm.GetTopForm()).type_);
                game.Run("key Return", "frames 5");
                Assert.Contains("Fresh Foods", game.Screen);
                game.Run("key Return", "frames 5", "key Return", "frames 5");
                Assert.Equal(data.SponsorData.STATE_CONTRACT, sponsor.state_);
                Assert.Same(sponsor, board.GetSponsor());
                Assert.Equal(sponsor.benefitValue_, apdat.save_.ints[main.AppData.SAVEI_SPONSOR_COMPOSE]);

                // A day later (the game's own clock offset), the day's boot bonus taken; eight
                // days on a sponsor day has passed: the fee's page, closed, pays the fee.
                long pay = sponsor.GetTotalPay();
                Assert.True(pay > 0);
                apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += 24L * 60 * 60 * 1000;
                game.Run("frames 30");
                ReturnUntil(game, () => fm.GetTopForm() is form.GameForm, 10);
                apdat.save_.lngs[main.AppData.SAVEL_OFFSETTIME] += 8 * 24L * 60 * 60 * 1000;
                ReturnUntil(game, () => fm.GetTopForm() is form.SubForm s && s.type_ == form.SubForm.TYPE_SPONSOR_PAY, 10);
                ReturnUntil(game, () => fm.GetTopForm() is form.GameForm, 10);
                Assert.Equal(29900 + pay, apdat.save_.lngs[0]);
                Assert.Equal(data.SponsorData.STATE_CONTRACT, sponsor.state_);
                Assert.False(Application.quitRequested);
            }
        }
    }

    /// <summary>
    /// The game's net ranking, run from the start: a new team's grounds, the HQ's net ranking
    /// (a class of its own: one start per process).
    /// </summary>
    [Collection("engine")]
    public class NetRankingTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        [Fact]
        public void The_HQ_net_ranking_registers_the_play_points_and_shows_their_rank_from_the_server()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();

                // The menu's HQ, down to its net ranking: the play points' page; select: register.
                game.Run("key M", "frames 3", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5");
                for (int i = 0; i < 5; i++)
                {
                    game.Run("key DownArrow", "frames 2");
                }
                game.Run("key Return", "frames 5");
                Assert.Equal(form.SubForm.TYPE_CLEARPOINT, ((form.SubForm)fm.GetTopForm()).type_);
                game.Run("key Return", "frames 5");
                for (int i = 0; i < 20 && !game.Screen.Contains("今日1/1位"); i++)
                {
                    game.Run("wait 0.25");
                }

                // The server's answer: the only team registered is first today and of all time.
                Assert.IsType<form.RankForm>(fm.GetTopForm());
                Assert.Contains("今日1/1位", game.Screen);
                Assert.Contains("歴代1/1位", game.Screen);
            }
        }
    }
}
