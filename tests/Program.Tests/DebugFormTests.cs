using System;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The debug screen (DebugForm), opened from the grounds where the config turns it on
    /// (Config.DEBUG) with the canvas key of bit 1.
    /// </summary>
    [Collection("engine")]
    public class DebugFormTests : IDisposable
    {
        const float Dt = 1f / 30f;

        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address and the config's switch again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
            bririlin.common.cfg.Config.DEBUG = false;
        }

        /// <summary>Runs frames until done holds, for at most ms of real time.</summary>
        static void Wait(Func<bool> done, int ms)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && !Application.quitRequested && clock.ElapsedMilliseconds < ms)
            {
                Engine.Step(Dt);
                System.Threading.Thread.Sleep(2);
            }
            Assert.True(done(), "top form: " + form.FormManager.GetInstance().GetTopForm());
        }

        [Fact]
        public void Debug_screen_opens_from_the_grounds_where_the_config_turns_it_on()
        {
            using (GameRun game = TitleTests.LoggedIn())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                game.Run("key Return", "frames 2",
                    "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 2",
                    "type Rennteam", "frames 2", "key Return", "frames 2",
                    "key UpArrow", "frames 2", "key Return");
                Wait(() => fm.GetTopForm() is form.GameForm gf && gf.state_ == form.GameForm.STATE_MAIN, 25000);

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
