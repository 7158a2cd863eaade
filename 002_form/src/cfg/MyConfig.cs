/*
 * Holds the application's switches, server endpoints, screen sizes and layout margins as public
 * static fields, plus helpers that derive platform and server state from them. Many debug switches
 * are computed from DEBUG and PTW by field initializers, which run once in textual order when the
 * type is first used. Assigning DEBUG at runtime afterwards does not update them, and a dependent
 * field declared above DEBUG or PTW would read false. IsAndroidAppli and IsiOSAppli read
 * APPLI_TYPE, UNITY_EDITOR and DEBUG_IS_IOSAPPLI on every call, and GetServerNotify queries the
 * server through Lib.ConnectPHP.
 */
using ext.util;
using bririlin.unity;
using bririlin.unity.util;
using main;
using java.lang;
using System;

namespace cfg {
	public class MyConfig : bririlin.common.cfg.Config {
		/// <summary>
		/// Platform selector read by IsAndroidAppli and IsiOSAppli: 3 means iOS and 2 means
		/// Android. Any other value makes both return false unless the editor or forced-iOS flags
		/// apply.
		/// </summary>
		public static int APPLI_TYPE = 2;

		/**
		 * デバッグモードですか？
		 */
		public static bool DEBUG = false;

		/**
		 * PTWバージョンですか？
		 */
		public static bool PTW = false;

		/**
		 * カウントしますか？
		 */
		public static bool COUNT_ENABLE = DEBUG ? true : false;

		/**
		 * ログ出力しますか？
		 */
		public static bool PRINT = DEBUG ? true : false;

		
		/**
		 * アンユーズチェックしますか？
		 */
		public static bool USE_UNUSE_CHECK = DEBUG ? !PTW : false;
		/**
		 * 言語設定. -1の場合はSYSTEMの言語設定から取得.
		 */
		public static int LANGUAGE = -1;

		/**
		 * ロードを１画面に収めるかどうか
		 */
		public static bool LOWDEPTH_TEST = false;
		
		/**
		 * フルスクリーン機能を使うかどうか
		 */
		public static bool FULLSCREEN = false;

		/**
		 * 広告のサイズ
		 */
		public static int AD_SIZE = 0;

		/**
		 * ローカライズフォントを使うかどうか
		 */
		public static bool LOCALIZE_FONT_SCALE = false;

		/**
		 * ICloud対応
		 */
		public static bool ICLOUD = false;

		/**
		 * 公開鍵.
		 */
		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		
		/**
		 * アドモブのユニットID.
		 */
		public static string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

		/**
		 * URLをトレースしますか？.
		 */
		public static bool TRACE_URL = DEBUG ? true : false;

		/**
		 * デバッグ用のＵＩＤを使用しますか？
		 */
		public static bool DEBUG_UID = true;

		/**
		 * デバッグに使用するＵＩＤ
		 */
		public static string UID = "DEBUG_USER_ID";

		/**
		 * 新規登録を行いますか？.
		 */
		public static bool REGIST_ENABLE = false;

		/**
		 * 試遊版ですか？.
		 */
		public static bool TRIAL_VERSION = false;

		/**
		 * 広告有効.
		 */
		public static bool ADMOB_ENABLE = false;

		/**
		 * デバッグ用コマンドですか？.
		 */
		public static bool DEBUG_CMD = DEBUG ? true : false;

		/**
		 * デバッグを表示しますか？.
		 */
		public static bool SHOW_DEBUG = (DEBUG ? false : false);

		/**
		 * FPSを表示しますか？.
		 */
		public static bool SHOW_FPS = false;

		/**
		 * メモリ占有を表示しますか？.
		 */
		public static bool SHOW_MEM = (DEBUG ? false : false);

		/**
		 * 無敵ですか？.
		 */
		public static bool DEFENSE_DISABLE = DEBUG ? true : false;

		/**
		 * デバッグ用に走行情報を送信しますか？.
		 */
		public static bool DEBUG_SEND_SC = (DEBUG ? false : false);

		/**
		 * 開発者用デバッグコマンドを有効化しますか？
		 */
		public static bool DEBUG_CMD_DEV = DEBUG ? true : false;

		/**
		 * 消音しますか？.
		 */
		public static bool MUTE_SE = DEBUG ? !PTW : false;

		/**
		 * FPSを60固定にしますか？.
		 */
		public static bool FPS_UNLIMITED = DEBUG ? !PTW : false;

		/**
		 * GUIDE_POINT表示.
		 */
		public static bool SHOW_GUIDEPOINT = DEBUG ? !PTW : false;

		/**
		 * オートセーブを行いませんか？.
		 */
		public static bool AUTOSAVE_DISABLE = false;

		/**
		 * レビュー版ですか？.
		 */
		public static bool REVIEW_ENABLE = false;

		/**
		 * レースをスキップ出来るようにしますか？.
		 */
		public static bool RACESKIP_ENABLE = false;

		/**
		 * スローにしますか？
		 */
		public static bool DEBUG_SLOW = DEBUG ? !PTW : false;

		/**
		 * 早送りに
		 */
		public static bool DEBUG_FAST = DEBUG ? true : false;

		/// <summary>
		/// Same pattern as the flags above: true only when DEBUG is set and PTW is not, fixed once
		/// when the type is initialized.
		/// </summary>
		public static bool DEBUG_MONEYUP = DEBUG ? !PTW : false;

		public static bool TAPJOY_ENABLE = false;

		/**
		 * LOBI
		 */
		public static string URL_LOBI = "https://community.example/game/sample-game/group/0000000000";

		/**
		 * DEBUGPRINT
		 */
		public static bool DEBUG_PRINT = false;

		/**
		 * BILLING WITH ERRORLOG
		 */
		public static bool DEBUG_BILLING_ERROR_LOG = false;

		
		/// <summary>
		/// This and the following (DEBUG)?false:false flags evaluate to false whatever DEBUG holds,
		/// so turning one on means editing its initializer.
		/// </summary>
		public static bool DEBUG_USABLE_DEBUGMODE = (DEBUG)?false:false;

		public static bool DEBUBPLAY_DISPBANNER = (DEBUG)?false:false;

		public static bool DEBUG_BTM_DISP = (DEBUG)?false:false;

		public static bool DEBUG_ANDROID_BILLINGITEM_CONSUME = false;

		public static bool DEBUG_IS_IOSAPPLI = (DEBUG)?false:false;

		public static bool DEBUG_CH_FORCE_VERUP = (DEBUG)?false:false;

		public static bool DEBUG_FORCE_VERUP = (DEBUG)?false:false;


		public static bool DEBUG_NOT_INSTITIAL = (DEBUG)?false:false;

		public static bool DEBUG_WORK = (DEBUG)?false:false;
		


		/**
		 * debug コインログを表示する
		 */
		public static bool DEBUG_LOG_COINUSEINFO = (DEBUG)?false:false;

		public static bool DEBUG_ADMOB_NOTUSE = (DEBUG)?false:false;

		public static bool DEBUG_CH_ERROR_DIALOG = (DEBUG)?false:false;
		
		public static bool DEBUG_CH_COINPAYNUM_DIALOG = (DEBUG)?false:false;

		/*****｜
							*URL 定義                                                                                  │
						  └───┘******/		
		public static string URL_ACCESS_COUNTR = "";
		/// <summary>
		/// These request paths start as empty strings, so code reading them before any assignment
		/// gets "" rather than null.
		/// </summary>
		public static string URL_MAKE_USERID = "";
		public static string URL_GET_MY_RANKING = "";
		public static string URL_ITEM_BUY = "";
		public static string URL_COIN_USE = "";
		public static string URL_MARKET_BUY = "";
		public static string URL_REGIST_JA = "";
		public static string URL_REGIST_EN = "";

		//==============================以下は「バンクVer4.1 PHP_APIリスト」を元に記述
		//--------APIリストから記述
		public static string URL_FRIEND_REGIST;
		/// <summary>
		/// Unlike the strings above, the friend URLs have no initializer and are null until
		/// assigned. String concatenation still works, but calling a method on one throws.
		/// </summary>
		public static string URL_FRIEND_GET_LIST;
		public static string URL_FRIEND_SEARCH;
		public static string URL_FRIEND_APPLY;
		public static string URL_FRIEND_APPROVE;
		public static string URL_FRIEND_REFUSE;
		public static string URL_FRIEND_RANDOM;

		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_REGIST_CREATEDATA;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_REGIST_TEAMDATA;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_REGIST_MATCH;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_REGIST_NBDLERROR;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_GET_CREATEDATA;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_GET_TEAMDATA;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_GET_MATCHDATA;
		/// <summary>
		/// Girising Client & Server DataLink URLs
		/// </summary>
		public static string URL_FRIEND_RANDOMTEAMDATA;

		/// <summary>
		/// Starts as an empty string, not null like the friend URLs above.
		/// </summary>
		public static string URL_FRIEND_SERVER = string.Empty;

		public static int ERROR_CODE_ILLEGAL_SIGNATURE = -300; // 不正な署名
		/*****｜
						*URL 定義                                                                                  │
					  └───┘******/
		/**
		 * 開発番号.
		 */
		public static int PID = 132;

		/**
		 * ptw用のバージョンを作成したり.
		 */
		public static string STR_PTW_VER = string.Empty;

		/**
		 * アプリ名.
		 */
		public static string APPLI_NAME = "paddock2_android_ja";

		/**
		 * CSV用のアプリ名.
		 */
		public static string OUTPUT_CSV_NAME = "Grand Prix Story2";

		/**
		 * FAQ 請求なし.
		 */
		public static string URL_FAQ_LATE_MARKET_ITEM = string.Empty;

		public static int SCREEN_WIDTH = 240;

		public static int SCREEN_HEIGHT = 240;

		/**
		 * ゲーム画面の幅.
		 */
		public static int GAMESCREEN_WIDTH = 240;

		/**
		 * ゲーム画面の高さ.
		 */
		public static int GAMESCREEN_HEIGHT = 240;

		/// <summary>
		/// FX and FY are the extra fill extent per side on each axis; the four fill constants are
		/// derived from them at compile time.
		/// </summary>
		const float FX = 4.0f;
		const float FY = 1.0f;

		/// <summary>
		/// The offset is the negated extent and the size twice the extent. With FX 4, fillMarginX
		/// is -4 and fillMarginW is 8, so adding both to a rectangle's x and width grows it by 4 on
		/// each side and keeps its center; vertically the values are -1 and 2.
		/// </summary>
		public const int fillMarginX = (int)-FX;
		public const int fillMarginY = (int)-FY;
		public const int fillMarginW = (int)(+FX * 2);
		public const int fillMarginH = (int)(+FY * 2);

		/// <summary>
		/// Same scheme for touch areas: -16 and 32 horizontally, -8 and 16 vertically. The int
		/// casts truncate, so a fractional extent like 4.5 would give -4 and 9 and shift the
		/// center.
		/// </summary>
		const float TX = 16.0f;
		const float TY = 8.0f;

		public const int touchMarginX = (int)-TX;
		public const int touchMarginY = (int)-TY;
		public const int touchMarginW = (int)(+TX * 2);
		public const int touchMarginH = (int)(+TY * 2);
    
		public static int PLAY_BONUS_MAX = 10;
		public static int PLAY_BONUS_WAIT = 10;
    
		/**
		 * エディターですか？.
		 */
		public static bool UNITY_EDITOR = false;

		/**
		 * Androidアプリですか？
		 */
		public static bool IsAndroidAppli()
		{
			// Checked first, so APPLI_TYPE 3 returns false even when UNITY_EDITOR is true.
			if(MyConfig.APPLI_TYPE == 3) {
				return false;
			}

			// With the default APPLI_TYPE of 2 this returns true; any other type counts as Android
			// only when UNITY_EDITOR is set.
			if(MyConfig.APPLI_TYPE == 2 || MyConfig.UNITY_EDITOR){
				return true;
			}
            return false;
			
		}

		/**
		 * iOSアプリですか？
		 */
		public static bool IsiOSAppli()
		{
			// Forced iOS overrides APPLI_TYPE, so with this flag on and APPLI_TYPE 2 both
			// IsAndroidAppli and IsiOSAppli return true.
			if(MyConfig.DEBUG_IS_IOSAPPLI){
				return true;
			}

			if(MyConfig.APPLI_TYPE == 3) {
				return true;
			}
	
			return false;
		}

		/**
		 * エディターですか？
		 */
		public static bool IsUnityEditor()
		{
			bool ret = (false)?true:false;
			return(ret);
		}

		/**
		 * サーバーの通知を取得.
		 */
		public static string GetServerNotify()
		{
			// Requests get_server_notify.php with GameDefines.GAME_ID as pid, wraps the reply in
			// JString and splits it on '|'.
			string[] result = StringUtil.Split(JString.New(Lib.ConnectPHP("get_server_notify.php?pid=" + GameDefines.GAME_ID)), "|");

			// The message is the second field, so a reply "0|text|x" yields "text". A null split
			// result or fewer than two fields yields an empty string.
			if(result != null && result.Length > 1) {
				return result[1];
			}

			return string.Empty;
		}
	}
}
