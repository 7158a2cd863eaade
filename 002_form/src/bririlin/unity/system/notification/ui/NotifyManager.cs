/*
 * Sends local notifications through the native plugin and push notifications through BririlinBase,
 * and keeps strings delivered by notifications. UpdateValues appends received values and saves
 * them in PlayerPrefs as one newline-joined string, which the constructor reloads. Outgoing calls
 * add '@level' and '@id' tokens to customField. The filter level is read from the plugin and
 * written back to it. Subclasses override OnNotify and OnReceiveValue.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.native;

using System.Collections.Generic;

namespace bririlin.unity.system.notification.ui
{
	public class NotifyManager
	{
		protected static NotifyManager instance_;
		
		// 受け取った値
		protected List<string> values_;
		
		// 通知のフィルタレベル
		public enum FilterLevel
		{
			None      = 0,
			Important = 1,
			Middle    = 2,
			All       = 3,
		}
		
		protected bool pushEnable_;
		
		private FilterLevel filterLevel_ = FilterLevel.All;
		
		private const string NOTIFY_DATA_PREFS = "_notification_data";
		
		protected NotifyManager() {
			values_ = new List<string>();
			// 受け取った文字列を読み込む
			string text = UnityEngine.PlayerPrefs.GetString(NOTIFY_DATA_PREFS, string.Empty);
			// Empty entries are dropped, so an empty value does not come back, and a value
			// containing a newline returns as several values.
			foreach (string line in text.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries)) {
				values_.Add(line);
			}
			
			// フィルタレベルを取得
			filterLevel_ = (FilterLevel)BririlinPlugin.GetNotificationFilter();
		}
		
		public static NotifyManager GetInstance() {
			return instance_;
		}
		
		public void SendString(long delay, string text, string customField = "") {
			SendString(0, delay, text, customField);
		}

		/**
		 * id :配信で同じテキストを送信した場合に通知を置き換えるための識別子で、
		 *     未指定の場合は0。
		 * */
		public void SendString(int id, long delay, string text, string customField = "") {
            // レベルがない場合は通知する。
            if (!System.Text.RegularExpressions.Regex.IsMatch(customField, @"(^|\s)@level\s")) {
                // The pattern wants '@level' plus whitespace, at the start or after whitespace;
                // without it, level 0 is added. For example, "" reaches the plugin as "@id 0
                // @level 0 ".
                customField = "@level 0 " + customField;
            }
            // id 設定
            customField = "@id " + id + " " + customField;

			BririlinPlugin.SendNotification(delay, text, customField);
		}
		
		// 複数行での通知
		public void SendText(long delay, string text, string customField = "") {
			SendText(0, delay, text, customField);
		}

		/// <summary>
		/// The id given here is added to the field and passed on to the call below.
		/// </summary>
		public void SendText(int id, long delay, string text, string customField = "") {
			// SendText(3, d, t, "") reaches the plugin as "@id 3 @level 0 @id 3 @multiline on ",
			// because SendString adds its own tokens in front.
			customField = "@id " + id + " @multiline on " + customField;
			SendString(id, delay, text, customField);
		}

        // プッシュ通知
		public void SendPushString(string friendId, string text, string customField = "") {
			// Push defaults use id 100 and level 1, where local sends use 0 and 0.
			SendPushString(100, friendId, text, customField);
		}

		public void SendPushString(int id, string friendId, string text, string customField = "") {
            // レベルがない場合は通知する。
            if (!System.Text.RegularExpressions.Regex.IsMatch(customField, @"(^|\s)@level\s")) {
                customField = "@level 1 " + customField;
            }
			BririlinBase bririlin = BririlinBase.GetInstance();
			if (bririlin != null) {
				// An id of -1 passes null as the last argument; otherwise the id goes as text.
				// Nothing is sent without a BririlinBase instance.
				bririlin.ConnectNotificationSend(friendId, "@id " + id + "@text " + text + " " + customField, id == -1 ? null : "" + id);
			}
		}

		// 複数行での通知
		public void SendPushText(string friendId, string text, string customField = "") {
			SendPushText(100, friendId, text, customField);
		}

		/// <summary>
		/// The id given here is added to the field and passed on to the call below.
		/// </summary>
		public void SendPushText(int id, string friendId, string text, string customField = "") {
			customField = "@id " + id + " @multiline on " + customField;
			SendPushString(id, friendId, text, customField);
		}
		
		internal void DoNotify() {
			BririlinBase bririlin = BririlinBase.GetInstance();
			// Notifications are cancelled and OnNotify runs only while a game is playing.
			if (bririlin != null && bririlin.IsGamePlaying()) {
				BririlinPlugin.CancelNotifications(false, true);
				OnNotify();
			}
		}
		
		public virtual void OnNotify() {
		}
		
		/* 値を受け取った */
		public virtual void OnReceiveValue() {
		}
		
		internal void DoCancel() {
			BririlinBase bririlin = BririlinBase.GetInstance();
			if (bririlin != null && bririlin.IsGamePlaying()) {
				// The second flag follows whether a game is playing.
				BririlinPlugin.CancelNotifications(true, true);
			} else {
				BririlinPlugin.CancelNotifications(true, false);
			}
		}
		
		public int GetValuesNum() {
			return values_.Count;
		}
		
		/* 値を取得 */
		public string GetValue(int index) {
			if (index < 0 || values_.Count <= index) {
				return null;
			}
			return values_[index];
		}
		
		/* 値を削除 */
		public void RemoveValues(params int[] indicies) {
			// Indices are marked first and removed from the end, so earlier indices stay valid;
			// duplicate and out-of-range indices are ignored. For example, {0, 2, 2, 9} on five
			// values removes items 2 and 0.
			bool[] b = new bool[values_.Count];
			foreach (int i in indicies) {
				if (0 <= i && i < b.Length) {
					b[i] = true;
				}
			}
			for (int i = b.Length - 1; i >= 0; i--) {
				if (b[i]) {
					values_.RemoveAt(i);
				}
			}
			SaveValues();
		}
		
		public void ClearValues() {
			values_.Clear();
			SaveValues();
		}
		
		/// 値をチェック
		internal void UpdateValues() {
			BririlinBase bririlin = BririlinBase.GetInstance();
			if (bririlin == null) {
				return;
			}
			try {
				string[] datum = BririlinPlugin.GetNotificationData();
				// A null reply throws here and is logged by the catch.
				if (datum.Length <= 0) {
					return;
				}
				
				foreach (string data in datum) {
					values_.Add(data);
				}
				
				// Values are saved before the plugin's copy is removed, and OnReceiveValue runs
				// only after both steps.
				SaveValues();
				
				BririlinPlugin.RemoveNotificationData();
				
				// プレートなどが必要な場合はオーバーライド
				OnReceiveValue();
			} catch (Exception e) {
				Log.Info(e);
			}
		}
		
		internal void SaveValues() {
			try {
				// Newline-joined with no trailing separator, which matches the split in the
				// constructor.
				string datum = string.Empty;
				foreach (string data in values_) {
					if (datum.Length > 0) {
						datum += "\n";
					}
					datum += data;
				}
				UnityEngine.PlayerPrefs.SetString(NOTIFY_DATA_PREFS, datum);
			} catch (Exception e) {
				Log.Info(e);
			}
		}

		public FilterLevel GetFilterLevel() {
			return filterLevel_;
		}
		public void SetFilterLevel(FilterLevel level) {
			filterLevel_ = level;
			BririlinPlugin.SetNotificationFilter((int)level);
		}

        /// SetPushEnableでプッシュ通知の受信可否を設定します
		public void SetPushEnable(bool enable) {
			// This class does not persist the flag.
			pushEnable_ = enable;
		}
		public bool IsPushEnable() {
			return pushEnable_;
		}
	}
}
