using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The grounds' build list, run from the start: a building bought from the menu's build list
    /// and placed on the grounds with keys.
    /// </summary>
    [Collection("engine")]
    public class ShopTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>On the grounds, the menu key opens the menu; Build (its first entry) opens the
        /// build list, whose first entry is the shed (chips.txt, build cost 1000, built at once);
        /// deciding it puts the grounds in build mode. The cursor is moved down onto the free lot
        /// above the factory and the build decided: the money drops by the cost and the shed
        /// stands on the map.</summary>
        [Fact]
        public void A_building_bought_from_the_build_list_is_placed_on_the_grounds()
        {
            using (GameRun game = NewGame())
            {
                main.AppData apdat = main.AppData.GetInstance();
                form.GameForm grounds = apdat.frmGame_;
                data.ChipModel shed = apdat.chipModels_[4];
                long money = apdat.save_.lngs[0];

                game.Run("key M", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
                Assert.Equal(form.GameForm.STATE_BUILD, grounds.state_);
                for (int i = 0; i < 40; i++)
                {
                    game.Run("key DownArrow", "frames 1");
                }
                game.Run("key Return", "frames 10");

                Assert.Equal(money - shed.buildCost_, apdat.save_.lngs[0]);
                Assert.Single(apdat.mapFactory_.modelBuildings_[shed.id_]);
                Assert.False(Application.quitRequested);
            }
        }
    }

    /// <summary>
    /// The shop panel's free ad, from the start (a class of its own: one start of the game a
    /// process, as the other classes that start it).
    /// </summary>
    [Collection("engine")]
    public class ShopAdTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The menu key opens the menu with the shop panel sliding in at the view's right
        /// edge; once its free ad tile (免费广告) lies within the view, a tap in the tile's middle
        /// asks the platform for its video ad, and with no ad to show the platform answers the
        /// game's receiver that it failed to load: the menus close and the grounds show the game's
        /// message for it.</summary>
        [Fact]
        public void The_free_ad_tile_ends_in_the_failed_ad_message()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                game.Run("key M", "frames 10");
                Assert.Contains("免费广告", game.Screen);
                TapPanelTile(game, global::game.ui.ShopPanel.Menu.FreeMedal);
                game.Run("frames 5");
                Assert.Same(main.AppData.GetInstance().frmGame_, fm.GetDownForm());
                Assert.Contains("加载视频广告失败", game.Screen);
            }
        }

        /// <summary>Waits until the open shop panel's tile of menu lies within the view, then taps
        /// its middle.</summary>
        internal static void TapPanelTile(GameRun game, global::game.ui.ShopPanel.Menu menu)
        {
            surface.GameView view = surface.SurfaceManager.view_;
            Wait(() => view.GetComponent(35, (int)menu) is var tile && tile != null && tile.x + tile.width <= view.GetGameWidth(), 3000);
            Tap(game, 35, (int)menu);
        }
    }

    /// <summary>
    /// The shop panel's pages, from the start (a class of its own, as the free ad's).
    /// </summary>
    [Collection("engine")]
    public class ShopPageTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        /// <summary>The shop panel's first page ends in Back: a tap on it turns the panel to its
        /// second page, the install bonus (KaroLand) and the offer wall.</summary>
        [Fact]
        public void Back_on_the_shop_panel_turns_to_its_second_page()
        {
            using (GameRun game = NewGame())
            {
                game.Run("key M", "frames 10");
                ShopAdTests.TapPanelTile(game, global::game.ui.ShopPanel.Menu.Back);
                Wait(() => surface.SurfaceManager.view_.GetComponent(35, (int)global::game.ui.ShopPanel.Menu.KaroLand) != null, 3000);
            }
        }
    }
}
