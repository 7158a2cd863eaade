// Stand-in for the device plug-in's clock (the Java side of setClockTime and getClockTime): the
// time set goes on with the machine's clock from when it was set; before any is set it is the
// machine's time.
namespace UnityEngine
{
    public static class DeviceClock
    {
        static long offset;

        static long Now => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        internal static void Call(string methodName, object[] args)
        {
            if (methodName == "setClockTime") offset = (long)args[0] - Now;
        }

        internal static bool Answers(string methodName) => methodName == "getClockTime";

        internal static object Answer() => Now + offset;
    }
}
