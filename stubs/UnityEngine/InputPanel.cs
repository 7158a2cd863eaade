// Stand-in for the device plug-in's text input panel (the Java side of startInputPanel,
// isInputPanelFinish and getInputPanelResult): the text typed in a frame while it is open
// (Input.Type, the player's "type" line) is its answer, as if typed and confirmed.
namespace UnityEngine
{
    public static class InputPanel
    {
        static bool open;
        static string result;

        internal static void Call(string methodName)
        {
            if (methodName == "startInputPanel")
            {
                open = true;
                result = null;
            }
        }

        internal static bool Answers(string methodName) => methodName == "isInputPanelFinish" || methodName == "getInputPanelResult";

        internal static object Answer(string methodName)
        {
            if (methodName == "getInputPanelResult") return result;
            if (open && Input.inputString.Length > 0)
            {
                open = false;
                // The plug-in answers tab-separated values, the typed text first.
                result = Input.inputString;
            }
            return !open;
        }
    }
}
