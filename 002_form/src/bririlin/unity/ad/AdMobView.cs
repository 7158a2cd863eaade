/*
 * Wraps a native ad view object kept in a static field, so every instance and GetAdHeight use the
 * one last passed to a constructor. Start, IsStart and IsLoad forward to AdMobPlugin, and Dispose
 * removes the view and clears the field for all instances.
 */
namespace bririlin.unity.ad
{
    using java.lang;
    using bririlin.common.cfg;
    using bririlin.unity.native;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using UnityEngine;

    public class AdMobView : System.IDisposable
    {
        private static AndroidJavaObject admob_;

        #region メモリ管理

        public AdMobView(AndroidJavaObject admob)
        {
            admob_ = admob;
        }

        public void Start()
        {
            AdMobPlugin.Start(admob_);
        }

        public bool IsStart()
        {
            return AdMobPlugin.IsStart(admob_);
        }

        public bool IsLoad()
        {
            return AdMobPlugin.IsLoad(admob_);
        }

        public void Dispose()
        {
            AdMobPlugin.RemoveAdMobView(admob_);
            admob_ = null;
        }

        #endregion

        private static int adHeight_ = -1;
        /// <summary>
        /// AD_SIZE 4 asks the ad object on every call, giving 0 when there is none; otherwise 50
        /// times density is computed once and cached. The result is scaled by a percentage ratio,
        /// with +0.01 keeping float error from truncating it down: 100 at ratio 150 gives 150.
        /// </summary>
        public static int GetAdHeight() {
            IApplication app = IApplication.GetCurrentApp();
            if (Config.AD_SIZE == 4)
            {
                adHeight_ = admob_ == null ? 0 : admob_.Call<int>("getAdHeight");
            }
            else
            {
                if (adHeight_ == -1)
                {
                    adHeight_ = (int)(50 * DisplayMetrics.Density);
                }
            }
            return (int)(adHeight_ * app.GetResolutionScaleRatio() / 100f + 0.01f);
        }
    }
}
