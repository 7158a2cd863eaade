using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The shop's items and the lotteries, run from the start: a new team's grounds, then the
    /// lottery drawn the way the player does it.
    /// </summary>
    [Collection("engine")]
    public class LotteryTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>A new team's grounds: once the welcome (event 100) has run, the event after it
        /// opens the lottery (flag 1024) and gives the team a ticket of the item lot. The menu key opens the grounds' menu with the shop panel;
        /// its lottery entry opens the lottery; the item lot's signboard, then its lot; the ropes
        /// come (mode 4) and select cuts them: the team's ticket pays for the draw (no medals taken)
        /// and the prize is kept. Drawn again with no ticket and no medals, the lot is refused.</summary>
        [Fact]
        public void A_lottery_drawn_from_the_grounds_shop_panel_takes_the_ticket_and_keeps_the_prize()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                Wait(() => apdat.Check(main.AppData.FLAG_LOTTEY), 10000);
                data.LotData lot = apdat.lotData_[2];
                data.ItemData ticket = lot.GetFreeTicket();
                Func<int> prizes = () => apdat.itemData_[160].GetStock() + apdat.itemData_[161].GetStock();
                // The team holds the item lot's ticket and no medals.
                Assert.Equal(1, ticket.GetStock());
                Assert.Equal(0, apdat.GetMedal());
                Assert.Equal(0, prizes());

                game.Run("key M", "frames 10");
                Tap(game, 35, (int)global::game.ui.ShopPanel.Menu.Lottery, 5);
                form.SubForm lottery = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_LOTTERY, lottery.type_);
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_SELECT_CATEGORY, 3000);
                Tap(game, 49, 0, 5);
                Assert.Equal(global::game.ui.LotteryManager.MODE_SELECT_COUNT, lottery.mode_);
                Tap(game, 20160204, 0, 2);
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_RUN, 3000);
                game.Run("key Return", "frames 2");

                Assert.Equal(global::game.ui.LotteryManager.MODE_DECIDE, lottery.mode_);
                Assert.Equal(0, ticket.GetStock());
                Assert.Equal(0, apdat.GetMedal());
                Assert.Equal(1, prizes());

                // The boxes open; once they are shown, select closes them and the lots come back.
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_FINISH, 10000);
                game.Run("frames 60", "key Return");
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_SELECT_COUNT, 3000);

                // No ticket left and fewer medals than the lot costs: refused, nothing taken.
                Tap(game, 20160204, 0, 5);
                Assert.NotSame(lottery, fm.GetTopForm());
                Assert.Equal(global::game.ui.LotteryManager.MODE_SELECT_COUNT, lottery.mode_);
                Assert.Equal(1, prizes());
                Assert.Equal(0, apdat.GetMedal());
                Assert.False(Application.quitRequested);
            }
        }
    }

    /// <summary>
    /// The team's belongings (the store), in a process of their own: a second new game in one
    /// process does not reach the grounds.
    /// </summary>
    [Collection("engine")]
    public class BelongingsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The grounds' menu (menu key): its first tab opens the belongings (the store),
        /// where the lottery ticket that the game gave is listed; its use button opens the lottery
        /// on the ticket's lot, the ropes come and select cuts them: the ticket is taken, the prize
        /// kept.</summary>
        [Fact]
        public void A_lottery_ticket_used_from_the_belongings_draws_its_lot()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                Wait(() => apdat.Check(main.AppData.FLAG_LOTTEY), 10000);
                data.ItemData ticket = apdat.itemData_[159];
                Assert.Equal(1, ticket.GetStock());

                game.Run("key M", "frames 10");
                GroundsTests.Tap(game, 47, 0, 10);
                form.SubForm store = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_STORE, store.type_);
                GroundsTests.Tap(game, 3, 0x20000 | 0, 5);
                form.SubForm lottery = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_LOTTERY, lottery.type_);
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_RUN, 5000);
                game.Run("key Return", "frames 2");

                Assert.Equal(global::game.ui.LotteryManager.MODE_DECIDE, lottery.mode_);
                Assert.Equal(0, ticket.GetStock());
                Assert.Equal(1, apdat.itemData_[160].GetStock() + apdat.itemData_[161].GetStock());
                Assert.Equal(0, apdat.GetMedal());
                game.Run("frames 30");
                Assert.False(Application.quitRequested);
            }
        }
    }
}
