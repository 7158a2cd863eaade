/*
 * Tracks key input as bit masks, one bit per key. Other code writes raw input into keyStateWork_,
 * keyEventState_ and keyBackWork_. DecideKeyState, called once per frame, latches these into
 * keyState_, derives keyPulse_ for newly pressed keys and appends the frame's state to a 60-entry
 * ring buffer. The Check methods read those values, and the repeat and double-press checks look
 * back through the buffer frame by frame.
 */
using UnityEngine;

using bririlin.unity.form;
using bririlin.unity.component;

namespace bririlin.unity.ui {
/**
 * <ja>
 * キー入力状態を管理します。
 * </ja>
 */
public class Keypad {

	internal FormBase form_;
	internal UIComponent component_;

	/** キー入力履歴バッファのサイズ */
	internal const int KEYBUFFER_SIZE = 60;

	/** キー入力履歴のバッファ格納位置。 */
	internal int keyBufIndex_;
	/** キー入力状態（アプリケーション本体用ワーク） */
	internal int keyStateWork_;
	/** キー入力状態（アプリケーション本体用） */
	internal int keyState_;
	/** キー入力パルス情報 */
	internal int keyPulse_;
	/** キー入力パルス無効化情報 */
	internal int keyPulseInvalid_;
	/** キー入力状態（検出漏れを回避） */
	internal int keyEventState_;
	/** BACKキー押下状態 */
	internal bool keyBack_;
	/** BACKキー押下状態ワーク */
	internal bool keyBackWork_;
	/** キー入力状態保持バッファ */
	internal int[] keyBuffer_ = new int[KEYBUFFER_SIZE];

	public Keypad() {
	}

	/**
	 * キー状態を決定にします。
	 * キー状態を取得する1フレーム前に実行しておく必要がある
	 */
	public void DecideKeyState() {
		int ks = keyStateWork_;					// WorkからKeyStateへ入力（初期化しない）
		int t = ks | keyEventState_;			// keyEventStateオンは強制オン
		keyEventState_ = 0;						// keyEventStateはクリア
		// A pulse holds the bits that are on now but were off last frame: with an old state of 01
		// and a new state of 11, the pulse is 10. keyPulseInvalid_ masks out bits for one frame.
		keyPulse_ = (t ^ keyState_) & t & ~keyPulseInvalid_;	// キーパルス作成
		keyState_ = t;
		keyPulseInvalid_ = 0;					// キーパルス無効クリア
		keyStateWork_ &= ~0x200000;				// OKキーのキー入力状態クリア
		keyStateWork_ &= ~0x400000;				// Cancelキーのキー入力状態クリア
		keyBack_ = keyBackWork_;
		keyBackWork_ = false;

		// After this store, the newest frame sits at keyBufIndex_-1 and the one before it at
		// keyBufIndex_-2.
		keyBuffer_[keyBufIndex_] = t;			// キー入力状態保持バッファにキー入力状態をストア
		keyBufIndex_ = (keyBufIndex_ + 1) % keyBuffer_.Length;	// バッファ格納位置更新
	}

	/**
	 * キーの通常状態取得。
	 * @return キー状態
	 */
	public int GetKeyState() {
		return keyState_;
	}

	/**
	 * キーの状態取得。
	 * @param key キー種別
	 * @return キー状態
	 */
	public bool CheckKeyState(int key) {
		return ((keyState_ & key) != 0);
	}

	/**
	 * キーの押下を検出。
	 * @param key キー種別
	 * @return 
	 */
	public bool CheckKeyPulse(int key) {
		// The key value 0x8001 reads and clears keyBack_ instead of the pulse bits.
		if(key == 0x8001) {
			bool ret = keyBack_;
			keyBack_ = false;
			return ret;
		}
		int t = keyPulse_;
		// Reading consumes the pulse, so a second check for the same key in the same frame returns
		// false.
		keyPulse_ = t & ~key;
		return ((t & key) != 0);
	}

	/**
	 * キーのリピート検出。 
	 * @param key キー種別
	 * @param interval 周期
	 * @return 
	 */
	public bool CheckKeyRepeat(int key, int interval) {
		//押下中でない場合は処理終了
		if((keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - 1) % keyBuffer_.Length] & key) == 0) {
			return false;
		}
		//最初のキー押下時は、真を返す処理。
		//２つ前の状態でキーが押下されていなかったら、真を返す
		if((keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - 2) % keyBuffer_.Length] & key) == 0) {
			return true;
		}
		//２つ前の状態からインターバルで指定された値分前までキーの押下をチェック
		for(int i = 1;i < interval;i ++) {
			int k = keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - 2 - i) % keyBuffer_.Length];
			int r = k & key;
			//押下されていたキー以外の状態が変更されたら、無効
			if((k - r) != 0) {
				return false;
			}
			//インターバル前にキーの押下がなかったら、無効
			if(r == 0) {
				return false;
			}
		}
		return true;
	}

	public bool CheckKeyDouble(int key, int interval) {
		//押下中でない場合は処理終了
		if((keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - 1) % keyBuffer_.Length] & key) == 0) {
			return false;
		}
		//１つ前にキー押下を検出したら処理終了
		if((keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - 2) % keyBuffer_.Length] & key) != 0) {
			return false;
		}
		// The key must be down now and up in the previous frame. Scanning from three frames back
		// over interval entries, the first entry holding the key gives true, and any entry holding
		// another key gives false.
		for(int i = 3;i < interval + 3;i ++) {
			int k = keyBuffer_[(keyBufIndex_ + keyBuffer_.Length - i) % keyBuffer_.Length];
			int r = k & key;
			//押下されていたキー以外の状態が変更されたら、無効
			if((k - r) != 0) {
				return false;
			}
			//２回目のキーの押下を検出
			if(r != 0) {
				return true;
			}
		}
		return false;
	}

	/**
	 * キー入力状態取得。
	 * @return キー状態
	 */
	public int GetKeypadState() {
		return keyStateWork_;
	}

	/**
	 * キー入力状態バッファのクリア。
	 */
	public void ClearKeyBuffer() {
		// keyPulseInvalid_ and the BACK key flags are not reset here.
		for(int i = 0;i < keyBuffer_.Length; i++) {
			keyBuffer_[i] = 0x0000;
		}
		keyBufIndex_ = 0;
		keyPulse_ = 0;
		keyState_ = 0;
		keyEventState_ = 0;
		keyStateWork_ = 0;
	}
}

}
