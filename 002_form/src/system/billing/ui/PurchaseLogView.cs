/*
 * Shows the stored purchase log in a native dialog. When the dialog returns 1, it clears the
 * billing manager's purchase log and saves the app data.
 */
namespace system.billing.ui
{

	using BririlinBase = bririlin.unity.system.BririlinBase;
	using IApplication = bririlin.unity.ui.IApplication;
	using ClockTime = bririlin.unity.util.ClockTime;
	using StringUtil = bririlin.unity.util.StringUtil;
	using JCalendar = java.util.JCalendar;

	using AppPlugin = native.AppPlugin;

	/// <summary>
	/// 決済ログ表示
	/// </summary>
	public class PurchaseLogView
	{
		private string title_ = null;
		private int num_ = 0;
		private string text_ = null;
		private bool log_ = false;

		public PurchaseLogView(string title)
		{
			title_ = title;
		}

		public void SetLog(int num, string text, bool log)
		{
			num_ = num;
			// HTML line breaks become newlines before the text reaches the native dialog.
			text_ = StringUtil.Replace(text, "<br>", "\n");
			log_ = log;
		}

		public void Show()
		{
			int result = AppPlugin.ShowPurchaseLog(title_, num_, text_, log_);
			if (result == 1)
			{
				IApplication app_ = IApplication.GetCurrentApp();

				BillingManager billingManager = BillingManager.GetInstance();
				billingManager.ClearPurchaseLog();

				//ログ情報もセーブしておく
				BririlinBase bririlin = BririlinBase.GetInstance();
				// A failed save is silently ignored, and the log has already been cleared in
				// memory by then.
				try
				{
					bririlin.Save();
				}
				catch (System.Exception)
				{

				}

			}
		}
	}
}
