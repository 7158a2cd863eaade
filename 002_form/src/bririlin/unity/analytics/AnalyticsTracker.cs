/*
 * Queues Google Analytics pageview hits as Measurement Protocol URLs in a static list, saves the
 * list to PlayerPrefs after each change and sends it from a background thread. Setup has to run
 * first; until then TrackPageView, DispatchPageView and Save return at once. Setup restores the
 * saved queue or, when none is saved, queues one referrer or locale hit, then dispatches.
 * TrackPageView only queues. DispatchPageView starts at most one sender, which sends hits oldest
 * first and stops at the first failure, leaving that hit at the head. lock_ guards the list.
 */
namespace bririlin.unity.analytics
{

    using System;
    using System.Collections.Generic;
    using System.Text;
    using java.lang;
    using java.util;
    using bririlin.unity.io;
    using bririlin.unity.ui;
    using bririlin.unity.util;

    public class AnalyticsTracker
    {
        private const string ANALYTICS_KEY = "_AnalyticsTracker";

        /// <summary>
        /// Indexed by HitType, so both lists must keep the same order.
        /// </summary>
        private static readonly string[] HIT_TYPES = { "pageview", "screenview", "event", "transaction", "item", "social", "exception", "timing" };

        private enum HitType
        {
            PageView,
            ScreenView,
            Event,
            Transaction,
            Item,
            Social,
            Exception,
            Timing
        }

        /// <summary>
        /// One queued hit: its full URL, its failed-send count and the ClockTime when it was
        /// queued. Setup fills restored rows through the empty constructor.
        /// </summary>
        class AnalyticsData
        {
            public string Url;
            public int Retry;
            public long Date;

            public AnalyticsData()
            {
            }

            public AnalyticsData(string url)
            {
                this.Url = url;
                this.Retry = 0;
                this.Date = ClockTime.GetTime();
            }
        }

        /// <summary>
        /// Non-null while a sender runs; Run clears it on exit so a later DispatchPageView can
        /// start another.
        /// </summary>
        private static JThread thread_;

        private static bool isSetup_ = false;
        private static List<AnalyticsData> analyticsBuffer_ = new List<AnalyticsData>();
        private static object lock_ = new object();

        public static void TrackPageView(bool packageName, string id, params string[] p)
        {
            if (!isSetup_)
            {
                return;
            }

            // p {"referrer","x"} with package name "a.b.c" gives "/a.b.c/referrer/x"; without
            // packageName it gives "/referrer/x".
            string path = "";
            for (int i = 0; i < p.Length; i++)
            {
                if (i != 0)
                {
                    path += "/";
                }
                path += p[i];
            }
            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }

            if (packageName)
            {
                path = "/" + IApplication.GetCurrentApp().GetPackageName() + path;
            }

            // Each hit gets a fresh GUID as its client id, and z adds a clock-seeded random number
            // so that each URL differs.
            string url = "https://ssl.google-analytics.com/collect?"
                + "&v=" + 1
                + "&tid=" + id
                + "&cid=" + MakeClientId()
                + "&t=" + HIT_TYPES[(int)HitType.PageView]
                + "&dl=" + Encode("http://site.example")
                + "&an=" + GetApplicationName()
                + "&dp=" + Encode(path)
            ;

            url += "&z=" + new System.Random((int)JSystem.CurrentTimeMillis()).Next();

            lock (lock_)
            {
                analyticsBuffer_.Add(new AnalyticsData(url));
            }

            Save();
        }


        public static void DispatchPageView()
        {
            if (!isSetup_)
            {
                return;
            }

            // Nothing starts with an empty queue, a running sender, or in the editor; the hits
            // stay queued and saved.
            if (analyticsBuffer_.Count <= 0 || thread_ != null) {
                return;
            }

            if (bririlin.common.cfg.Config.UNITY_EDITOR)
            {
                return;
            }



            thread_ = new JThread(Run);
            thread_.Start();
        }

        protected static void Run()
        {
            try
            {
                while (analyticsBuffer_.Count > 0)
                {
                    AnalyticsData data = null;
                    // Only the head is read under the lock; the request runs outside it so
                    // TrackPageView can keep queuing.
                    lock (lock_)
                    {
                        if (analyticsBuffer_.Count > 0)
                        {
                            data = analyticsBuffer_[0];
                        }
                    }

                    if (data == null) {
                        break;
                    }

                    bririlin.unity.io.HttpObject http = new bririlin.unity.io.HttpObject(false);
                    try
                    {
                        http.Connect(data.Url, null, false);
                    }
                    catch
                    {
                        // The failed hit stays at the head with Retry raised and saved. Rethrowing
                        // reaches the outer catch, which logs and ends this run.
                        data.Retry++;
                        Save();
                        throw;
                    }

                    analyticsBuffer_.Remove(data);
                    Save();
                }
            }
            catch (System.Exception ex)
            {
                Log.Info(ex);
            }
            finally
            {
                thread_ = null;
            }
        }

        private static string Encode(string url)
        {
            return System.Uri.EscapeDataString(url);
        }

        private static string MakeClientId()
        {
            return System.Guid.NewGuid().ToString();
        }

        private static string GetApplicationName()
        {
            string packageName = IApplication.GetCurrentApp().GetPackageName();
            // "a.b.c" gives "c"; a name without '.' is used whole.
            return packageName.Substring(packageName.LastIndexOf(".") + 1);
        }

        internal static void Save()
        {
            if (!isSetup_)
            {
                return;
            }

            // Posted through RunOnUiThread so that Run's background thread can call Save; any
            // error is dropped.
            IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    lock (lock_)
                    {
                        // Format: a leading '1', then one row per hit of Url, Retry and Date
                        // separated by tabs, with rows separated by newlines, e.g.
                        // "1u1\t0\t5\nu2\t1\t7". An empty queue still saves "1", which Setup
                        // treats as saved data, so its first-run hit is queued only once.
                        sb.Append('1');
                        for (int i = 0; i < analyticsBuffer_.Count; i++)
                        {
                            AnalyticsData data = analyticsBuffer_[i];
                            if (data == null)
                            {
                                continue;
                            }

                            if (i != 0)
                            {
                                sb.Append('\n');
                            }
                            sb.Append(data.Url + "\t" + data.Retry + "\t" + data.Date);
                        }
                    }
                    PlayerPrefs.SetString(ANALYTICS_KEY, sb.ToString());
                    PlayerPrefs.Save();
                }
                catch
                {
                }
            }, true);
        }

        internal static void Setup()
        {
            if (isSetup_)
            {
                return;
            }
            // Set before loading so the TrackPageView and Save calls below are not skipped.
            isSetup_ = true;

            try
            {
                string csv = PlayerPrefs.GetString(ANALYTICS_KEY, null);
                if (csv != null && csv.Length > 0)
                {
                    lock (lock_)
                    {
                        analyticsBuffer_ = new List<AnalyticsData>();
                        // Drops the leading '1'. A malformed row throws to the outer catch,
                        // keeping the rows read so far and skipping the dispatch.
                        csv = csv.Substring(1);
                        if (csv.Length > 0)
                        {
                            string[] rows = csv.Split('\n');
                            foreach (string row in rows)
                            {
                                string[] colms = row.Split('\t');
                                AnalyticsData data = new AnalyticsData();
                                data.Url = colms[0];
                                data.Retry = int.Parse(colms[1]);
                                data.Date = long.Parse(colms[2]);
                                analyticsBuffer_.Add(data);
                            }
                        }
                    }
                }
                else
                {
                    string referrer = bririlin.unity.native.BririlinPlugin.GetInstallReferrer(null);
                    // TrackPageView takes lock_ again on this thread; C# locks are re-entrant, so
                    // this does not deadlock.
                    lock (lock_)
                    {
                        analyticsBuffer_ = new List<AnalyticsData>();
                        if (referrer != null && referrer.Length > 0)
                        {
                            TrackPageView(true, "YOUR_ANALYTICS_TRACKING_ID", new string[] { "referrer", referrer });
                        }
                        else if (!bririlin.common.cfg.Config.UNITY_EDITOR && !bririlin.common.cfg.Config.DEBUG && bririlin.common.cfg.Config.APPLI_TYPE == bririlin.common.cfg.Config.APPLITYPE_ANDROID)
                        {
                            TrackPageView(true, "YOUR_ANALYTICS_TRACKING_ID", new string[] { "noreferrer", JLocale.GetDefault().ToString() });
                        }
                        Save();
                    }
                }

                DispatchPageView();
            }
            catch
            {
            }
        }
    }
}
