/*
 * Loads and shows one full-screen ad through AdMobPlugin and reads its state by polling the
 * plugin. Calls go SetAdUnitId, then Load, then Show. Show blocks its thread until the ad closes
 * and then disposes it, so the instance needs a new Load before it can show again. While Show
 * waits for loading, a static flag lets DrawLoading, called from a drawing pass running meanwhile,
 * paint a centered loading box.
 */
namespace bririlin.unity.ad
{

    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using java.lang;
    using bririlin.unity.native;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using UnityEngine;

    public class InterstitialAd : System.IDisposable
    {
        public enum State
        {
            None = -1,
            Load = 0,
            Loaded = 1,
            Show = 2,
            Close = 3,
        }

        private string adUnitId_;

        public InterstitialAd()
        {
        }

        public void SetAdUnitId(string adUnitId)
        {
            // An id containing '@' holds one id per language: "@ja A @en B" gives "A" in Japanese
            // and "B" otherwise. A missing tag leaves an empty id.
            if (adUnitId.Contains('@'))
            {
                if (Language.Japanese())
                {
                    adUnitId = Regex.Match(adUnitId, "@ja\\s+([^\\s@]+)").Groups[1].Value;
                }
                else
                {
                    adUnitId = Regex.Match(adUnitId, "@en\\s+([^\\s@]+)").Groups[1].Value;
                }
            }
            this.adUnitId_ = adUnitId;
        }

        public bool Load()
        {
            if (this.adUnitId_ == null)
            {
                throw new System.ArgumentException("広告IDが未設定");
            }
            this.object_ = AdMobPlugin.LoadInterstitialAd(this.adUnitId_);
            return this.object_ != null;
        }

        private static bool showLoading_ = false;

        private AndroidJavaObject object_;

        public void Show()
        {
            // Waits at most 20 seconds for loading to finish; a negative elapsed time, from the
            // clock moving back, also ends the wait.
            if (this.GetState() == State.Load) {

                showLoading_=true;

                long start = JSystem.CurrentTimeMillis();
                while (this.GetState() == State.Load)
                {
                    JThread.Sleep(10);
                    long time = JSystem.CurrentTimeMillis() - start;
                    if (time < 0 || time > 20000)
                        break;
                }

                showLoading_=false;

            }

            // A failed or missing Load leaves no ad object, so there is nothing to show.
            if (this.object_ == null)
                return;

            AdMobPlugin.ShowInterstitialAd(this.object_);

            // Blocks, with no time limit, until the plugin reports that the ad has left the Show
            // state.
            while (this.GetState() == State.Show)
            {
                System.Threading.Thread.Sleep(10);
            }
            this.Dispose();
        }

        public State GetState()
        {
            if (this.object_ == null)
            {
                return State.None;
            }
            return (State)AdMobPlugin.GetInterstitialAdState(this.object_);
        }

        #region メモリ管理

        public void Dispose()
        {
            if (this.object_ != null)
            {
                this.object_.Dispose();
            }
            this.object_ = null;
        }

        #endregion

        public bool IsLoaded()
        {
            if (this.GetState() == State.Loaded)
            {
                return true;
            }
            if (this.GetState() == State.Show)
            {
                return true;
            }
            return false;
        }

        public static void DrawLoading(bririlin.unity.ui.Graphics g)
        {
            if (!showLoading_)
            {
                return;
            }

            // rate is a percentage, so the screen size divided by rate/100 centers the box in
            // scaled coordinates. The width is measured with three dots so the box fits the
            // longest text, while the drawn dots cycle from 0 to 3, one step per 200 ms.
            float rate = IApplication.GetCurrentApp().GetScaleRatio(false);
            float scale = g.GetScale();
            g.Scale(rate);
            g.PushFont(10);
            try
            {
                string t = Language.LT("広告読み込み中", string.Empty);
                int width = g.StringWidth(t + "...");
                int height = g.GetFont().GetHeight();
                float x = (Screen.width * 100 / rate) / 2 - width / 2;
                float y = (Screen.height * 100 / rate) / 2 - height / 2;
                int count = (int)((JSystem.CurrentTimeMillis() / 200) % 4);
                for (int i = 0; i < count; i++)
                {
                    t += ".";
                }



                g.SetColor(0, 0, 0, 128);
                g.FillRect(x - 12, y - 2, width + 24, height + 4);
                g.SetColor(255, 255, 255);
                g.DrawRect2(x - 13, y - 3, width + 26, height + 6);

                g.SetColor(255, 255, 255);
                g.DrawString(t, x, y);
            }
            catch
            {
            }
            // Font and scale are restored outside the try, so a drawing error, swallowed above,
            // does not leave them changed.
            g.PopFont();
            g.Scale(scale);
        }
    }

}
