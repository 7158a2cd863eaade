using UnityEngine;
using bririlin.unity.component;
using bririlin.unity.type;

namespace bririlin.unity.ui {
public class KeyEvent {
	/** HOMEキーです。 */
	public const KeyCode KEYCODE_HOME = KeyCode.Home;

	/** BACKキーです。 */
	public const KeyCode KEYCODE_BACK = KeyCode.Escape;

	/** focusキーです。 */
	public const KeyCode KEYCODE_FOCUS = KeyCode.LeftWindows;

	/** アクション：ダウンです。 */
	public const int ACTION_DOWN = 0;

	/** アクション：アップです。 */
	public const int ACTION_UP = 1;

	/** 実行アクションです。 */
	private int action_;

	/** キーコードです。 */
	private KeyCode keyCode_;

	/**
	 * <p>keyEventを作成します。
	 *
	 * @param action 実行アクション
	 * @param keyCode キーコード
	 */
	public KeyEvent(int action, KeyCode keyCode) {
		action_ = action;
		keyCode_ = keyCode;
	}

	/**
	 * 実行アクションを取得します。
	 * @return 実行アクション
	 */
	public int GetAction() {
		return action_;
	}

	/**
	 * キーコードを取得します。
	 * @return キーコード
	 */
	public KeyCode GetKeyCode() {
		return keyCode_;
	}

	/**
	 * リピート回数を取得します。
	 * @return リピート回数
	 */
	public int GetRepeatCount() {
		// Always zero; repeats are not counted here.
		return 0;
	}
}

}
