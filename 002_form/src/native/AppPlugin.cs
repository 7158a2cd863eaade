/*
 * Bridges to two Android Java classes, plugin.Config and plugin.Utility, which the static
 * constructor looks up once. Init calls its Java method directly, while Finish, ShowPurchaseLog
 * and LaunchMailer each wrap their call in a lambda passed to the current application's
 * RunOnUiThread with true.
 */
using UnityEngine;

namespace native
{
	public static class AppPlugin
	{
		private static AndroidJavaClass Config;

		private static AndroidJavaClass Utility;

		static AppPlugin()
		{
			Config = new AndroidJavaClass("plugin.Config");
			Utility = new AndroidJavaClass("plugin.Utility");
		}

		public static void Init(int language, bool log, string licenseKey)
		{
			Config.CallStatic("init", language, log, licenseKey);
		}

		public static void Finish()
		{
			bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUiThread(() => Config.CallStatic("finish"), true);
		}

		public static int ShowPurchaseLog(string title, int num, string text, bool log)
		{
			// The value that RunOnUiThread returns is cast back to the int from showPurchaseLog.
			return (int)bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUiThread(() => Utility.CallStatic<int>("showPurchaseLog", title, num, text, log), true);
		}

		public static void LaunchMailer(string subject, string text)
		{
			bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUiThread(() => Utility.CallStatic("launchMailer", subject, text), true);
		}

	}

}
