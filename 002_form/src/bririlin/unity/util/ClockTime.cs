/*
 * Provides a clock that can be set to a given time and then keeps advancing. SetTime first asks
 * the native plugin to keep the clock. If that fails, it starts a ClockTimeCounter thread that
 * adds elapsed system time to the set value every few milliseconds. GetTime returns the system
 * time until SetTime has run, then the counter's value if one exists, else the plugin's.
 * UpdateServerTime runs a background thread that retries the server time request with growing
 * delays until it succeeds or gets a 404.
 */
using System;
using java.lang;
using bririlin.unity.native;

namespace bririlin
{
namespace unity
{
namespace util
{
public class ClockTime
{
    public ClockTime()
    {
    }
    private static bool isSetTime_;

    private static ClockTimeCounter counter_;
    class ClockTimeCounter
    {
        /// <summary>
        /// The clock value in milliseconds; GetTime reads it from another thread without locking.
        /// </summary>
        public long now_;
        public long lastUpdateTime_;
        public int precision_;
        public bool stop_;

        public JThread th_;

        public ClockTimeCounter()
        {
        }

        /// <summary>
        /// Only the first call starts the thread; later calls reset the value and the reference
        /// point.
        /// </summary>
        public void SetTime(long time,int precision = 10)
        {
            now_ = time;
            lastUpdateTime_ = JSystem.CurrentTimeMillis();
            precision_ = precision;
            if(th_ == null)
            {
                th_ = new JThread(Run);
                th_.Start();
            }
        }

        public void Run()
        {
            while(!stop_)
            {
                long cur = JSystem.CurrentTimeMillis();
                long dif = cur - lastUpdateTime_;
                // Clamping keeps a system clock that moves backwards from turning this clock back,
                // and limits a gap longer than a second, such as after a stall, to one second per
                // step.
                if(dif < 0)
                {
                    dif = 0;
                }
                if(dif > 1000)
                {
                    dif = 1000;
                }
                now_ += dif;
                lastUpdateTime_ = cur;
                JThread.Sleep(precision_);
            }
            th_ = null;
        }
    }

    private static JThread thServer_;
    private static bool serverTimeUpdating_;
    public static void SetTime(long time,int precision = 10)
    {
        // A false result means the plugin cannot keep the clock, so the managed counter takes
        // over.
        bool result = BririlinPlugin.SetClockTime(time,precision);
        if(result == false)
        {
            if(counter_ == null)
            {
                counter_ = new ClockTimeCounter();
            }
            counter_.SetTime(time,precision);
        }
        isSetTime_ = true;
    }

    public static long GetTime()
    {
        if(!isSetTime_)
        {
            return JSystem.CurrentTimeMillis();
        }

        if(counter_ != null)
        {
            return counter_.now_;
        }
        return BririlinPlugin.GetClockTime();
    }

    /// <summary>
    /// The thread stops at its next loop check. isSetTime_ stays true, so GetTime then falls back
    /// to the plugin.
    /// </summary>
    public static void Destroy()
    {
        if(counter_ != null)
        {
            counter_.stop_ = true;
            counter_ = null;
        }
    }

    private static bool isServerConnection_ = true;

    public static void UpdateServerTime()
    {
        // Runs only when no update thread is active, a time has been set, and the managed counter
        // is in use.
        if(thServer_ != null || !isSetTime_ || counter_ == null)
        {
            return;
        }
        thServer_ = new JThread(_updateServerTime);
        thServer_.Start();
    }

    private static void _updateServerTime()
    {
        bririlin.unity.system.BririlinBase bririlinBase = bririlin.unity.system.BririlinBase.GetInstance();
        try{
            // Seconds to wait before each retry: 5, 15, 30, then 60 for every later attempt.
            int[] request = new int[]{5,15,30,60};
            int requestIndex = 0;
            serverTimeUpdating_ = true;
            while(serverTimeUpdating_)
            {
                using(bririlinBase.ReadyConnection())
                {
                    try
                    {
                        bririlinBase.ConnectTime();
                        serverTimeUpdating_ = false;
                    }catch(Exception e)
                    {
                        // A 404 ends the retries and clears isServerConnection_; any other failure
                        // is retried after the next delay.
                        if(e.Message.Contains("404"))
                        {
                            if(bririlin.common.cfg.Config.PRINT)
                            {
                                Log.Info("time.php : " + e.Message,null);
                            }
                            isServerConnection_ = false;
                            serverTimeUpdating_ = false;
                        }
                    }
                }
                if(serverTimeUpdating_)
                {
                    JThread.Sleep(request[requestIndex] * 1000);
                    requestIndex++;
                    if(requestIndex >= request.Length)
                    {
                        requestIndex = request.Length - 1;
                    }
                }
            }
        }finally{
            // Cleared in finally, so UpdateServerTime can start a new run even after an exception.
            thServer_ = null;
            serverTimeUpdating_ = false;
        }
    }
}
}
}
}
