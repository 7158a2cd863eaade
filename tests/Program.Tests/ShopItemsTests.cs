using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The item shop, run from the start: a new team's grounds, the shop opened from the menu's
    /// shop panel and an item bought with the team's money.
    /// </summary>
    [Collection("engine")]
    public class ShopItemsTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>Once the welcome (event 100) has run, the event after it opens the item shop
        /// (flag 512). The menu key opens the grounds' menu with the shop panel; its item entry
        /// opens the shop: the sale of belongings, then the spanner set (1,500) and the crane
        /// (80,000). The crane costs more than the team has: refused, nothing taken. The spanner
        /// set is paid with money and kept in the belongings.</summary>
        [Fact]
        public void An_item_bought_in_the_item_shop_is_paid_with_money_and_kept()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                Wait(() => apdat.Check(main.AppData.FLAG_ITEMSHOP), 10000);
                data.ItemData spanner = apdat.itemData_[30], crane = apdat.itemData_[31];
                long money = apdat.save_.lngs[0];

                game.Run("key M", "frames 10");
                GroundsTests.Tap(game, 35, (int)global::game.ui.ShopPanel.Menu.Item, 10);
                form.SubForm shop = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_ITEM_SHOP, shop.type_);

                game.Run("key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 5");
                Assert.NotSame(shop, fm.GetTopForm());
                Assert.Equal(money, apdat.save_.lngs[0]);
                Assert.Equal(0, crane.GetStock());

                game.Run("key Backspace", "frames 5", "key UpArrow", "frames 3", "key Return", "frames 5");
                Assert.Same(shop, fm.GetTopForm());
                Assert.Equal(money - 1500, apdat.save_.lngs[0]);
                Assert.Equal(1, spanner.GetStock());
                Assert.Equal(0, crane.GetStock());
                Assert.False(Application.quitRequested);
            }
        }
    }

    /// <summary>
    /// Medals for the lottery, in a process of their own: given by the game for a redeem code the
    /// operator set on the server, and asked of the store from the treasure shop.
    /// </summary>
    [Collection("engine")]
    public class MedalLotteryTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The menu's HQ, its redeem code entry: the code typed and decided, the server
        /// answers with 100 medals (goods 100000) and the open menu gives them. The lottery from
        /// the shop panel: the normal lot's signboard, its lot (100 medals, no ticket): the ropes
        /// come and select cuts them, the medals are taken and the prize kept. Drawn again with
        /// no medals: refused; the refusal's shop button opens the treasure shop's medals, whose
        /// purchase is asked of the store, which leaves it unpaid: no medals are given.</summary>
        [Fact]
        public void Medals_given_for_a_redeem_code_pay_for_a_lottery_draw()
        {
            StoreController.Clear();
            string seed = "{\"RedeemCodes\":{\"MEDAL100\":[{\"ItemId\":100000,\"Num\":100}]}}";
            using (GameRun game = NewGame(new ServerProcess(state: seed)))
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.FormManager fm = form.FormManager.GetInstance();
                Func<int> prizes = () => apdat.itemData_[160].GetStock() + apdat.itemData_[161].GetStock();
                Wait(() => apdat.Check(main.AppData.FLAG_LOTTEY), 10000);
                Assert.Equal(0, apdat.GetMedal());

                game.Run("key M", "frames 3", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5");
                for (int i = 0; i < 6; i++)
                {
                    game.Run("key DownArrow", "frames 2");
                }
                game.Run("key Return", "frames 5", "type MEDAL100", "frames 2", "key Return", "frames 2");
                Wait(() => apdat.GetMedal() == 100, 5000);
                game.Run("key Backspace", "frames 5", "key Backspace", "frames 5");

                game.Run("key M", "frames 10");
                GroundsTests.Tap(game, 35, (int)global::game.ui.ShopPanel.Menu.Lottery, 5);
                form.SubForm lottery = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_SELECT_CATEGORY, 3000);
                GroundsTests.Tap(game, 49, 1, 5);
                GroundsTests.Tap(game, 20160204, 0, 2);
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_RUN, 3000);
                game.Run("key Return", "frames 2");
                Assert.Equal(global::game.ui.LotteryManager.MODE_DECIDE, lottery.mode_);
                Assert.Equal(0, apdat.GetMedal());
                Assert.Equal(1, prizes());

                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_FINISH, 10000);
                game.Run("frames 60", "key Return");
                Wait(() => lottery.mode_ == global::game.ui.LotteryManager.MODE_SELECT_COUNT, 3000);
                GroundsTests.Tap(game, 20160204, 0, 5);
                game.Run("key Return", "frames 10");
                form.SubForm treasure = Assert.IsType<form.SubForm>(fm.GetTopForm());
                Assert.Equal(form.SubForm.TYPE_TREASURE_SHOP, treasure.type_);
                game.Run("key Return", "frames 10");
                Wait(() => StoreController.IsPending("medal_150_case0"), 3000);
                for (int i = 0; i < 10 && fm.GetTopForm() != treasure; i++)
                {
                    game.Run("key Return", "frames 5");
                }
                Assert.Same(treasure, fm.GetTopForm());
                Assert.Equal(0, apdat.GetMedal());
                Assert.Equal(1, prizes());
                Assert.False(Application.quitRequested);
            }
        }
    }
}
