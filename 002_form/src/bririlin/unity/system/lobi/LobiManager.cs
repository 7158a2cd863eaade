/*
 * Opens an external chat or ranking screen through the native plugin. Open saves all game data,
 * packs a binary payload with IntentUtil and hands it to the plugin with type and number.
 * Subclasses supply the score lists and whether the feature is global; if it is not, it works only
 * where the country code read at construction is JP.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.native;

namespace bririlin.unity.system.lobi
{
	public abstract class LobiManager
	{
		protected static LobiManager instance_;
		
		public const int TYPE_CHAT    = 0;
		public const int TYPE_RANKING = 1;
		
		private SecureString country_;
		
		protected LobiManager() {
			// Read once, so a later locale change is not seen.
			country_ = new SecureString(java.util.JLocale.GetDefault().GetCountry()); // 国コードを取得
		}
		
		public static LobiManager GetInstance() {
			return instance_;
		}
		
		/// <summary>
		/// The payload is the PID as an int and number as a long, then for rankings the list count
		/// and, per list, its length and values. For example, lists {{5},{1,2}} append 2, 1, 5, 2,
		/// 1, 2.
		/// </summary>
		private byte[] WriteSendData(int type, int number) {
			var stream = new java.io.ByteArrayOutputStream();
			StreamUtil.WriteInt(stream, Config.PID);
			StreamUtil.WriteLong(stream, number);
			if (type == TYPE_RANKING) {
				long[][] array = GetScoreList();
				StreamUtil.WriteInt(stream, array.Length);
				for (int i = 0; i < array.Length; i++) {
					long[] list = array[i];
					StreamUtil.WriteInt(stream, list.Length);
					for (int j = 0; j < list.Length; j++) {
						StreamUtil.WriteLong(stream, list[j]);
					}
				}
			}
			return stream.ToByteArray();
		}
		
		/**
		 * Lobiを開く。
		 * @param type Lobiで表示させたい画面を指定。
		 * @param number チャットクリックで送信するルーム。ランキングでのスコアは渡されたものが送信される。
		 * */
		public void Open(int type, int number) {
			if (!IsEnabled()) {
				return;
			}
			// Lobiを開始する場合、ゲームが終了しているとセーブできなくなるため、ここでセーブしておく。
			BririlinBase bririlin = BririlinBase.GetInstance();
			bririlin.SaveAll();
			
			SecureString data = IntentUtil.PackSendData(WriteSendData(type, number));
			try {
				// プラグインに渡しているため、可視可能にしておく。
				BririlinPlugin.LaunchLobi((string)data, type, number);
			} catch (Exception e) {
				// A plugin failure is only logged; the save above has already happened.
				Log.Info("LobiManager: Open Lobi failed.");
				if (Config.PRINT) Log.Info(e);
			}
		}
		
		/**
		 * カイロクラブが使用可能かどうか取得する。
		 * @return 使用可能ならtrue
		 * */
		public bool IsEnabled() {
			if (!IsGlobal() && !country_.Equals("JP")) { // 日本国外ではGlobal以外無効
				return false;
			}
			return true;
		}
		
		// ターゲット国外ではLobiは無効
		protected abstract bool IsGlobal();
		protected abstract long[][] GetScoreList();
	}
}
