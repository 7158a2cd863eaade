// Stand-in for the device plug-in's screen answers (the Java side of getAppWidth, getAppHeight
// and getScaleRatio): the app fills the device, 640x960, the size the screen starts at, which the
// game's Screen.SetResolution leaves alone; the scale that fits a design of width x height on it
// is the smaller of the two ratios in percent, as the plug-in's callers compute it off a device.
namespace UnityEngine
{
    public static class DeviceScreen
    {
        internal const int Width = 640, Height = 960;

        internal static bool Answers(string methodName) => methodName == "getAppWidth" || methodName == "getAppHeight" || methodName == "getScaleRatio";

        internal static object Answer(string methodName, object[] args)
        {
            if (methodName == "getAppWidth") return Width;
            if (methodName == "getAppHeight") return Height;
            float ratioW = Width * 100f / (int)args[0];
            float ratioH = Height * 100f / (int)args[1];
            return ratioW < ratioH ? ratioW : ratioH;
        }
    }
}
