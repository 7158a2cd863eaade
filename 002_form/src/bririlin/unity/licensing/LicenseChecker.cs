/*
 * Keeps the state, result and response code of a license check as int constants that callers poll.
 * DoCheck resets these fields and blocks the calling thread for 200 ms. It then reports
 * STATE_RECEIVED with RESULT_ALLOW, and the getters simply return the stored fields.
 */
using java.util;
using java.lang;

namespace bririlin.unity.licensing
{
	/// <summary>
	/// ライセンス認証用クラス
	/// 
	/// パブリックキーは環境毎に異なります。
	/// 参照URL(Licensing and In-app Billing)：http://developer.android.com/guide/publishing/licensing.html
	/// 
	/// 下記のパーミッションをmanifestに追加してください。
	/// <uses-permission android:name="com.android.vending.CHECK_LICENSE" />
	/// 
	/// ※署名を行わない場合はライセンス認証を実施すると常に成功します。
	/// </summary>
	public class LicenseChecker
	{
		//--------------------------------------------------------------------
		// 公開鍵
		private const string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		//--------------------------------------------------------------------
		//--------------------------------------------------------------------
		// Response
		public const int STATE_CHECKING = 0x00000000;
		/// <summary>
		/// DoCheck assigns none of the RESPONSE_ codes; it leaves the response code at
		/// int.MaxValue.
		/// </summary>
		public const int STATE_RECEIVED = 0x00000001;
		public const int RESULT_APPLICATION_ERROR = 0x00000000;
		public const int RESULT_ALLOW = 0x00000001;
		public const int RESULT_DONT_ALLOW = 0x00000002;
		public const int RESULT_LICENSING = 0x00000003;
		public const int RESPONSE_LICENSED = 0x00000000;
		public const int RESPONSE_NOT_LICENSED = 0x00000001;
		public const int RESPONSE_LICENSED_OLD_KEY = 0x00000002;
		public const int RESPONSE_ERROR_NOT_MARKET_MANAGED = 0x00000003;
		public const int RESPONSE_ERROR_SERVER_FAILURE = 0x00000004;
		public const int RESPONSE_ERROR_OVER_QUOTA = 0x00000005;
		public const int RESPONSE_ERROR_CONTACTING_SERVER = 0x00000101;
		public const int RESPONSE_ERROR_INVALID_PACKAGE_NAME = 0x00000102;
		public const int RESPONSE_ERROR_NON_MATCHING_UID = 0x00000103;
		//--------------------------------------------------------------------
		private int mnState;
		private int mnResult;
		private int mnResponseCode;
		private string msErrorCode;
		//--------------------------------------------------------------------
		public LicenseChecker()
		{
			mnState = STATE_CHECKING;
			mnResult = RESULT_DONT_ALLOW;
		}
		/// <summary>
		/// Runs synchronously, so a caller on the same thread only sees STATE_RECEIVED once this
		/// returns.
		/// </summary>
		public void DoCheck()
		{
			mnState = STATE_CHECKING;
			mnResult = RESULT_DONT_ALLOW;
			mnResponseCode = int.MaxValue;
			// ライセンスチェック
			JThread.Sleep(200L);
			// 結果格納
			mnState = STATE_RECEIVED;
			mnResult = RESULT_ALLOW;
		}
		public int GetState()
		{
			return mnState;
		}
		public int GetResult()
		{
			return mnResult;
		}
		public string GetErrorCode()
		{
			return msErrorCode;
		}
		public int GetResponseCode()
		{
			return mnResponseCode;
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// ライセンスチェック破棄処理
		/// </summary>
		public void OnDestroy()
		{
		}
	}
}
