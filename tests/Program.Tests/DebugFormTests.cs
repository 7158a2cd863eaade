using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// The debug screen (DebugForm), opened from the grounds where the config turns it on
    /// (Config.DEBUG) with the canvas key of bit 1.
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
        public void Debug_screen_opens_from_the_grounds_where_the_config_turns_it_on()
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
                Assert.False(Application.quitRequested);
            }
        }
    }
}
