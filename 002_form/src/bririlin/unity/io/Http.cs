/*
 * Runs HTTP exchanges through one HttpObject per calling thread, tracked in a shared, lock-guarded
 * list ordered from most to least recently used. Connect obtains the caller's entry through
 * MakeHttp, which marks it busy and gives it a fresh HttpObject. It then delegates the exchange,
 * and in a finally block moves the entry to the front and marks it idle. Interrupt reaches every
 * busy entry, while the error getters read whatever the entry chosen by GetHttp recorded, so they
 * report the calling thread's last request when that thread has an entry.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.io;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.native;

namespace bririlin.unity.io
{
    /// <summary>HTTPに準拠して、通信を行います。
    /// 
    /// </summary>
    public class Http
    {
        /// <summary>
        /// Result codes; GetErrorCode returns HTTP_OK when no thread has made a request yet.
        /// </summary>
        public const int HTTP_OK = 0;
        public const int HTTP_NOMYMENU = -1;
        public const int HTTP_NG = -98;
        public const int HTTP_PERMISSION = -99;

        /// <summary>
        /// Copied into each HttpObject that MakeHttp creates, so a change affects only connections
        /// started afterwards.
        /// </summary>
        internal static bool IsRetryEnable
        {
            get;
            set;
        }

        protected Http()
        {
        }

        /// <summary> 通信を行います。
        /// </summary>
        /// <param name="url">URL文字列</param>
        /// <param name="send">送信データ</param>
        /// <returns>受信したデータ配列</returns>
        public static byte[] Connect(string url, byte[] send, bool check)
        {
            // Calls the four-argument form with split false and returns its first element.
            return Connect(url, send, check, false)[0];
        }

        /// <summary> 通信を行います。
        /// <p>
		/// Keep-Aliveで複数のHTTP通信が行われている場合、splitをtrueにすると、
        /// 複数のレスポンスを分割して返します。
        /// </p>
        /// </summary>
        /// <param name="url">URL文字列</param>
        /// <param name="send">送信データ</param>
        /// <param name="split">レスポンスをすべて取り出すかどうか</param>
        /// <returns>受信したデータ配列</returns>
        public static byte[][] Connect(string url, byte[] send, bool check, bool split)
        {
            HttpThread th = MakeHttp();
            try
            {
                // In debug builds, a toast warns when the request runs on the UI thread.
                if (Config.DEBUG && IApplication.GetCurrentApp().CheckUiThread())
                {
                    string str = "UIスレッドで通信が行われました。\niOS版ではフリーズします。\n" + url;
                    BririlinPlugin.ShowToast(str, 0);
                }
                return th.http_.Connect(url, send, check, split);
            }
            finally
            {
                // Runs even when the exchange throws, so the entry is always freed and becomes the
                // most recent, keeping it away from the end of the list where MakeHttp prunes.
                lock (lock_)
                {
                    httpThreads_.Remove(th);
                    httpThreads_.Insert(0, th);
                }
                th.connect_ = false;
            }
        }

        /// <summary>通信中の全てのスレッドに対して強制終了を要求します。
        /// 
        /// </summary>
        public static void Interrupt()
        {
            lock (lock_)
            {
                foreach (HttpThread th in httpThreads_)
                {
                    // A failure while interrupting one connection is ignored, so the remaining
                    // connections are still reached.
                    try
                    {
                        if (th.connect_)
                        {
                            th.http_.Interrupt();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public static int GetErrorCode()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return HTTP_OK;
            }
            return th.http_.GetErrorCode();
        }
        public static string GetErrorText()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return string.Empty;
            }
            return th.http_.GetErrorText();
        }
        public static string GetErrorText2()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return string.Empty;
            }
            return th.http_.GetErrorText2();
        }
        public static string GetErrorUrl()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return string.Empty;
            }
            return th.http_.GetErrorUrl();
        }
        public static int PopErrorCode()
        {
            // Like the Get methods, each Pop method falls back to a neutral value (0 or an empty
            // string) when no request has been made.
            HttpThread th = GetHttp();
            if (th == null)
            {
                return 0;
            }
            return th.http_.PopErrorCode();
        }
        public static string PopErrorText()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return string.Empty;
            }
            return th.http_.PopErrorText();
        }
        public static string PopErrorUrl()
        {
            HttpThread th = GetHttp();
            if (th == null)
            {
                return string.Empty;
            }
            return th.http_.PopErrorUrl();
        }

        /// <summary>ほとんど使いません。
        /// 
        /// </summary>
        private static HttpObject http_ = new HttpObject(false);

        /// <summary>HTTPオブジェクトの呼出し要求が重なったらブロックするロックです。
        /// 
        /// </summary>
        private static readonly object lock_ = new object();

        /// <summary>これまで呼出し要求が発行されたスレッドのリストです。
        /// <p>
		/// 新しい順に、およそ20スレッド分残します。
        /// </p>
        /// </summary>
        private static readonly List<HttpThread> httpThreads_ = new List<HttpThread>();

        /// <summary>
        /// Binds a thread to its current HttpObject; connect_ is true only while a Connect call
        /// from that thread is in progress.
        /// </summary>
        private class HttpThread
        {
            public JThread thread_;
            public HttpObject http_;
            public bool connect_;
        }

        /// <summary>呼出し要求を行ったスレッドに対応するHTTPオブジェクトを返します。
        /// <p>
		/// 過去にオブジェクトを作成していたら、それを返し、なければ作成します。
        /// </p>
        /// </summary>
        private static HttpThread MakeHttp()
        {
            JThread thread = JThread.CurrentThread();
            lock (lock_)
            {
                HttpThread th = null;
                // A thread already in the list is moved to the front, so the list stays ordered by
                // last use.
                for (int i = 0; i < httpThreads_.Count; i++)
                {
                    HttpThread wk = httpThreads_[i];
                    if (wk.thread_ == thread)
                    {
                        if (i != 0)
                        {
                            httpThreads_.RemoveAt(i);
                            httpThreads_.Insert(0, wk);
                        }
                        th = wk;
                        break;
                    }
                }
                if (th == null)
                {
                    th = new HttpThread();
                    th.http_ = new HttpObject(IsRetryEnable);
                    th.http_.IsRetryEnable = IsRetryEnable;
                    th.thread_ = thread;
                    httpThreads_.Insert(0, th);
                    // Beyond 20 entries, the idle entry nearest the end, which is the least
                    // recently used, is removed. If every entry is busy, none is removed and the
                    // list stays longer.
                    if (httpThreads_.Count > 20)
                    {
                        for (int i = httpThreads_.Count - 1; i >= 0; i--)
                        {
                            HttpThread wk = httpThreads_[i];
                            if (!wk.connect_)
                            {
                                httpThreads_.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                // Every call replaces the HttpObject, so error state left by an earlier request
                // from the same thread is not reported for this one.
                th.http_ = new HttpObject(IsRetryEnable);
                th.connect_ = true;
                return th;
            }
        }

        /// <summary>呼出し要求を行ったスレッドに対応するHTTPオブジェクトを返します。
        /// <p>
		/// 過去になければnull。フリーなものがあれば返し、なければ先頭を返します。
        /// </p>
        /// </summary>
        private static HttpThread GetHttp()
        {
            if (httpThreads_.Count <= 0)
            {
                return null;
            }
            JThread thread = JThread.CurrentThread();
            lock (lock_)
            {
                // Prefers the caller's own entry, then the first idle entry, and finally the most
                // recently used one. For example, a thread that never connected reads the errors
                // of the newest idle entry.
                for (int i = 0; i < httpThreads_.Count; i++)
                {
                    HttpThread wk = httpThreads_[i];
                    if (wk.thread_ == thread)
                    {
                        return wk;
                    }
                }
                for (int i = 0; i < httpThreads_.Count; i++)
                {
                    HttpThread wk = httpThreads_[i];
                    if (!wk.connect_)
                    {
                        return wk;
                    }
                }
                return httpThreads_[0];
            }
        }
    }
}
