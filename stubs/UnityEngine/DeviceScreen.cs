// Stand-in for the device plug-in's screen answers (the Java side of getAppWidth, getAppHeight
// and getScaleRatio): the app fills the screen, and the scale that fits a design of width x
// height on it is the smaller of the two ratios in percent, as the plug-in's callers compute it
// off a device.
namespace UnityEngine
{
    public static class DeviceScreen
    {
        internal static bool Answers(string methodName) => methodName == "getAppWidth" || methodName == "getAppHeight" || methodName == "getScaleRatio";

        internal static object Answer(string methodName, object[] args)
        {
            if (methodName == "getAppWidth") return Screen.width;
            if (methodName == "getAppHeight") return Screen.height;
            float ratioW = Screen.width * 100f / (int)args[0];
            float ratioH = Screen.height * 100f / (int)args[1];
            return ratioW < ratioH ? ratioW : ratioH;
        }
    }
}
