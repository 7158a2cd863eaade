using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The debug screen (DebugForm), opened from the grounds where the config turns it on
    /// (Config.DEBUG) with the canvas key of bit 1: its rows, one applied, and back.
    /// </summary>
    [Collection("engine")]
    public class DebugFormTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address and the config's switch again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
            bririlin.common.cfg.Config.DEBUG = false;
        }

        [Fact]
        public void Debug_screen_opens_from_the_grounds_where_the_config_turns_it_on_and_applies_its_rows()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();

                // Off in the config: the key does nothing.
                game.Run("key Alpha0", "frames 5");
                Assert.IsType<form.GameForm>(fm.GetTopForm());

                bririlin.common.cfg.Config.DEBUG = true;
                game.Run("key Alpha0");
                Wait(() => fm.GetTopForm() is form.DebugForm, 5000);
                game.Run("frames 2");
                Assert.Contains(Engine.FrameText, t => t.StartsWith(">経過時間(+1h)"));
                Assert.Contains("資金30,000 G", Engine.FrameText);

                // The money row (the third) applied with Return; back leaves to the grounds.
                game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2");
                Assert.Contains(">資金1,030,000 G", Engine.FrameText);
                game.Run("key Escape", "frames 3");
                Assert.IsType<form.GameForm>(fm.GetTopForm());
                Assert.Contains("1,030,000Ｇ", Engine.FrameText);
                Assert.False(Application.quitRequested);
            }
        }
    }
}
