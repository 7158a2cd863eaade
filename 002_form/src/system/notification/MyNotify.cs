/*
 * Provides a singleton NotifyManager subclass whose notification callbacks are empty.
 */
namespace system.notification {
	using System;
	using bririlin.common.cfg;
	using bririlin.unity.ui;
	using bririlin.unity.surface;
	using bririlin.unity.system.notification.ui;
	using UnityEngine;
	using TapjoyUnity;
	using TapjoyUnity.Internal;

	public class MyNotify : NotifyManager {
		private MyNotify() {
			GameObject tj = GameObject.Find("TapjoyUnity");
			if (tj != null) {
				TapjoyComponent tjcomp = tj.GetComponent<TapjoyComponent>();
				// When a TapjoyUnity object has a non-blank Android push key, push is turned off
				// here; otherwise the base setting stays.
				if (tjcomp != null && tjcomp.settings.AndroidSettings.PushKey.Trim().Length > 0) {
					SetPushEnable(false);
				}
			}
			
		}

		public static new MyNotify GetInstance() {
			if (NotifyManager.instance_ == null) {
				NotifyManager.instance_ = new MyNotify();
			}
			return (MyNotify)NotifyManager.instance_;
		}

		public override void OnNotify() {
			//通知を受けた時の処理
		}

		public override void OnReceiveValue() {
			//通知を受けて値の処理が完了した時の処理
		}
	}
}
