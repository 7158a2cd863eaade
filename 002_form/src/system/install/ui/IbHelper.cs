/*
 * Runs the install-bonus flow through BririlinPlugin and reports the outcome to a callback as an
 * IbResult plus an optional BonusItem. The RESPONSE_RESULT_ codes are results reported by the
 * flow, and the negative IBHELPER_ codes come from this side; of those, only -1 is produced here,
 * when the returned bonus data cannot be decoded. LogDebug and LogError write only after
 * EnableDebugLogging(true).
 */
using bririlin.unity.native;
using bririlin.unity.util;

using java.lang;

namespace system.install.ui
{
	public class IbHelper
	{
		public static readonly SecureString INTENT_ACTION_INSTALL_BONUS = new SecureString("net.welmelia.android.INSTALL_BONUS");

		public static readonly SecureString INTENT_EXTRA_RESPONSE_CODE = new SecureString("net.welmelia.android.Response");

		public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA_VERSION = new SecureString("net.welmelia.android.InstallBonusDataVersion");

		public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA = new SecureString("net.welmelia.android.InstallBonusData");

		public const int RESPONSE_RESULT_OK = 0;

		public const int RESPONSE_RESULT_USER_CANCELED = 1;

		public const int RESPONSE_RESULT_ERROR = 2;

		public const int RESPONSE_RESULT_BONUS_ALREADY_RECEIVED = 3;

		public const int IBHELPER_BAD_RESPONSE = -1;

		public const int IBHELPER_ACTIVITY_NOT_FOUND_EXCEPTION = -2;

		public const int IBHELPER_USER_CANCELLED = -3;

		public const int IBHELPER_UNKNOWN_INSTALL_BONUS_RESPONSE = -4;

		public const int IBHELPER_UNKNOWN_ERROR = -5;

		private string debugTag_ = "IbHelper";

		private bool debugLog_;

		private int requestCode_;

		private IbHelper.OnIbBonusFinished bonusListener_;

		public delegate void OnIbBonusFinished(IbResult result, BonusItem bonus);

		public IbHelper()
		{
		}

		public void EnableDebugLogging(bool enable)
		{
			this.debugLog_ = enable;
		}

		/// <summary>
		/// The plugin returns an array: element 0 is the response code as decimal text, element 1 a
		/// message, element 2 the packed bonus data or null. A non-numeric code makes int.Parse
		/// throw out of this method before the listener runs. If decoding the bonus fails, the
		/// result becomes -1 and the bonus stays null. A non-null listener is called once,
		/// synchronously.
		/// </summary>
		public void LaunchBonusFlow(SecureString data, int requestCode, IbHelper.OnIbBonusFinished listener, string extraData)
		{
			string[] flowResult = BririlinPlugin.LaunchBonusFlow((string)data, requestCode);
			IbResult ibResult = new IbResult(int.Parse(flowResult[0]), flowResult[1]);
			BonusItem bonus = null;
			if (flowResult[2] != null)
			{
				try
				{
					bonus = new BonusItem(flowResult[2]);
				}
				catch (System.Exception ex)
				{
					bririlin.unity.util.Log.Info("Failed to read install bonus data.");
					bririlin.unity.util.Log.Info(string.Empty + ex);
					ibResult = new IbResult(-1, "Failed to read install bonus data.");
				}
			}
			if (listener != null)
			{
				listener(ibResult, bonus);
			}
		}

		internal void LogDebug(string msg)
		{
			if (this.debugLog_)
			{
				bririlin.unity.util.Log.Info(msg);
			}
		}

		internal void LogError(string msg)
		{
			if (this.debugLog_)
			{
				bririlin.unity.util.Log.Info("Install bonus error: " + msg);
			}
		}
	}
}
