/*
 * Models one object on the game field. Each object holds a type code, a DataPack payload, a float
 * position and height, a sprite index and frame, flag bits and a queue of script commands. Each
 * tick, Update ages the speech balloon, advances counters and runs the script queue; a remove
 * command marks the object for removal. Render queues per-type draw calls through the shared
 * AppData and falls back to layered sprite drawing, and GetFukidashiInfo picks the balloon cell.
 * The bound rect is cached until the sprite or frame changes. Talk dispatches touches by type and
 * then starts a short cooldown.
 */
using System;
using System.Collections.Generic;
using main;
using form;
using data;
using surface;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using Vector = java.util.Vector;
using JInteger = java.lang.JInteger;
using JSystem = java.lang.JSystem;

namespace game {

public class GameObject {

	/// <summary>
	/// Shared by every instance: apdat_ is fetched once, and form_ is reassigned from
	/// apdat_.frmGame_ on every construction.
	/// </summary>
	private static AppData apdat_;
	private static GameForm form_;

	public int type_;
	public DataPack data_;

	/// <summary>
	/// Index into the sprite table that GetSeb chooses; a negative or out-of-range value means no
	/// sprite.
	/// </summary>
	public int seb_;

	public int frame_;
	/// <summary>
	/// Incremented once per Update and drives blinking, e.g. count_/10 % 2 switches between 0 and 1
	/// every 10 ticks.
	/// </summary>
	public int count_;
	/// <summary>
	/// Backing store for X and Y; for TYPE_HUMAN the properties read from the Human payload
	/// instead.
	/// </summary>
	private float x_;
	private float y_;
	private float h_;

	public int[] var_;
	public int dir_;
	/// <summary>
	/// Ticks left during which CheckHit refuses touches unless ignoreTalkWait is set; Talk sets it
	/// to 4 and Update counts it down.
	/// </summary>
	public int talkWait_;

	/*******************************************************************************
	 * ゲームオブジェクトのフラグ
	 *******************************************************************************/
	public const int FLAG_TALK = 0x01;		// 「話かける」か
	public const int FLAG_TOUCH_ONLY = 0x02;
	/// <summary>
	/// FLAG_EMPHASIS shows a bobbing balloon (cell 39); FLAG_INVISIBLE suppresses drawing, balloons
	/// and touch.
	/// </summary>
	public const int FLAG_EMPHASIS = 0x04;
	public const int FLAG_INVISIBLE = 0x08;
	public int flag_;		// ゲームオブジェクトのフラグ

	public const int STATE_NORMAL = 0;
	public const int STATE_REMOVE = 1;
	/// <summary>
	/// Update sets this to STATE_REMOVE when the script queue reaches a remove command.
	/// </summary>
	public int state_;

	public const int FUKITYPE_NONE = -1;
	public const int FUKITYPE_TALK = 0;

	/// <summary>
	/// fukiType_ selects the balloon; fukiFrame_ counts ticks since SetFukidashi, and the balloon
	/// is cleared on the 41st Update.
	/// </summary>
	public int fukiType_ = FUKITYPE_NONE;
	public int fukiId_;
	public int fukiFrame_;

	/// <summary>
	/// Script opcodes. Each queue entry is object[]{int[] script, object arg}, with the opcode in
	/// script[0] and parameters after it.
	/// </summary>
	public const int SCR_WAIT = 0;
	public const int SCR_TALK = 1;
	public const int SCR_EVENT = 2;
	public const int SCR_STATE = 3;
	public const int SCR_REMOVE = 4;
	public const int SCR_FUKIDASHI = 5;
	public const int SCR_FLAG_ON = 6;
	public const int SCR_FLAG_OFF = 7;
	public const int SCR_IDLE = 8;
	public const int SCR_IDLE_SYNC = 9;

	public Vector script_ = new Vector();
	/// <summary>
	/// These record the seb_ and frame_ that boundRect_ was computed for. GetBoundRect compares
	/// them with the current values.
	/// </summary>
	private int boundSeb_ = -1;
	private int boundFrame_ = -1;
	public int[] boundRect_ = new int[4];
	public int baseSeb_ = -1;

	/// <summary>
	/// Stays -1 outside Script. While a command runs, it is the slot where AddCommand inserts, so
	/// new commands go right after the head in the order they were added.
	/// </summary>
	private int insertScriptIndex_;

	/*******************************************************************************
	 * ゲームオブジェクトのタイプ毎定義
	 *******************************************************************************/
	public const int TYPE_OWNER = 0;
	public const int TYPE_CHARA = 1;	// キャラクター
	public const int TYPE_CAR = 2;	// 車
	public const int TYPE_IMAGE = 3;	// 画像
	public const int TYPE_GARBAGE = 4;	// ゴミ
	public const int TYPE_SHOP = 5;	// 店舗
	public const int TYPE_RACE = 6;	// レース
	public const int TYPE_HUMAN = 7;	// 人間
	public const int TYPE_TRANSPORTER = 8;	// トレーラー
	public const int TYPE_GROUP = 9;	// グループ
	public const int TYPE_RQ = 10;	//　RQ
	public const int TYPE_COLLABO = 11;	// コラボキャラ

	/// <summary>
	/// Indexed by type code. Column TPARA_FUKIDASHI is added to the balloon height; it is -1 for
	/// most types and -5 for transporter and collabo.
	/// </summary>
	public static readonly int[][] TYPEPARAMS = {
		new int[] {1, -1}, // TYPE_OWNER
		new int[] {1, -1}, // TYPE_CHARA
		new int[] {1, -1}, // TYPE_CAR
		new int[] {0, -1}, // TYPE_IMAGE
		new int[] {1, -1}, // TYPE_GARBAGE
		new int[] {1, -1}, // TYPE_SHOP
		new int[] {1, -1}, // TYPE_RACE
		new int[] {1, -1}, // TYPE_HUMAN
		new int[] {1, -5}, // TYPE_TRANSPORTER
		new int[] {1, -1}, // TYPE_GROUP
		new int[] {1, -1}, // TYPE_RQ,
		new int[] {1, -5}, // TYPE_COLLABO
	};

	public const int TPARA_TMARGIN=0;
	public const int TPARA_FUKIDASHI=1;

/*******************************************************************************
 * ゲームオブジェクトのタイプ毎定義 ここまで
 *******************************************************************************/
	public GameObject() {
		if( apdat_ == null ) {
			apdat_ = AppData.GetInstance();
		}
		form_ = apdat_.frmGame_;
		insertScriptIndex_ = -1;
	}

	public GameObject( int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var) : this() {
		Init(type, data, x, y, h, seb, frame, flag, var);
	}

	public float X {
		get {
			if( type_ == TYPE_HUMAN ) {
				return data_.Get<Human>().x_;
			}
			return x_;
		}
		set {
			if( type_ == TYPE_HUMAN ) {
				data_.Get<Human>().x_ = value;
			}
			x_ = value;
		}
	}

	public float Y {
		get {
			if( type_ == TYPE_HUMAN ) {
				return data_.Get<Human>().y_;
			}
			return y_;
		}
		set {
			if( type_ == TYPE_HUMAN ) {
				data_.Get<Human>().y_ = value;
			}
			y_ = value;
		}
	}

	public float H {
		get {
			return h_;
		}
		set {
			h_ = value;
		}
	}

	/// <summary>
	/// Sets up the object and computes the bound rect once. The first constructor does not call
	/// this and leaves apdat_ uninitialised only on the very first object; the second constructor
	/// sets apdat_ through the first constructor.
	/// </summary>
	public void Init( int type, DataPack data, int x, int y, int h, int seb, int frame, int flag, int[] var ) {
		type_ = type;
		data_ = data;
		x_ = x;
		y_ = y;
		h_ = h;
		seb_ = seb;
		frame_ = frame;
		flag_ = flag;
		var_ = var;
		// The bound rect depends on type_, data_, seb_ and frame_, so it is computed after all of
		// them are set.
		UpdateBoundRect();
	}

	public void Update() {
		if( fukiType_ != FUKITYPE_NONE ) {
			// Example: after SetFukidashi, fukiFrame_ goes 1, 2, … 41, and the balloon is cleared
			// at 41.
			if( ++fukiFrame_ > 40 ) {
				fukiType_ = FUKITYPE_NONE;
			}
		}
		count_++;
		if( talkWait_ > 0 ) {
			talkWait_--;
		}
		if( script_.Size() > 0 ) {
			// Script returns false only for SCR_REMOVE.
			if( Script() == false ) {
				ChangeState(STATE_REMOVE);
				return;
			}
		}
	}

	public void Render(int[] frontClips) {
		// With no clip list, nothing is drawn, not even the balloon.
		if( frontClips == null ) {
			return;
		}
		if(Check(FLAG_INVISIBLE)==false){
			Seb seb = GetSeb();
			int x = GetX();
			// y is the drawn top, the ground line minus height. depth sorts by row, then height:
			// y=120 and h=8 give 60008, in front of anything at row 119.
			int y = GetY() - GetH();
			int depth = GetY() * 500 + GetH();
			int sebId = -1;
			int frame = -1;

			GameObject selObj = apdat_.frmGame_.GetSelectObject();

			// The owner is tinted with 3128 while it is the form's selected touch object.
			if( type_ == TYPE_OWNER) {
				// 自分表示
				apdat_.InsertGameObject( 0, 14, 0, depth, 26, apdat_.GetBodyFrame(26, count_), x, y, 0, -1, form_.selectTouchObject_ == this ? 3128 : -1, null);
				seb = null;

			}
			else if( type_ == TYPE_GARBAGE) {
				// ゴミ描画
				Store store = Store.GetInstance();
				// Once the store is back within capacity, the garbage drops its selection. While
				// selected it blinks; otherwise it shows frame 1 only when over capacity.
				if( form_.selectTouchObject_ == this && store.GetTotal() <= store.GetMax() ) {
					form_.selectTouchObject_ = null;
				}
				if( form_.selectTouchObject_ == this ) {
					apdat_.InsertGameObject( 0, 16, 0, depth, 0, count_/10 % 2, x, y, 0, -1, -1, null);
				}
				else {
					apdat_.InsertGameObject( 0, 16, 0, depth, 0, store.GetTotal() <= store.GetMax() ? 0 : 1, x, y, 0, -1, -1, null);
				}
				seb = null;

			} else if (type_ == TYPE_TRANSPORTER) {
				// トレーラー描画
				apdat_.InsertGameObject( 0, 20, 0, depth, 92, count_/10 % 2, x, y, 0, -1, -1, null);
				seb = null;
			}else if( type_ == TYPE_COLLABO ) {
				// peopleの場合
				apdat_.InsertGameObject( 0, 45, data_.Get<Character>().id_, depth,
								0, count_ % apdat_.resResident_.seb[0].GetMaxFrame(),
								x, y, 0, -1, -1, null);
				seb = null;

			}
			// スマホゲーム用のタッチオブジェクト
			else if( type_ == TYPE_RQ) {
				int color = -1;
				// The highlight turns on when the selected object is any RQ-type object.
				if( selObj != null && selObj.type_ == type_ ) {
					color = 3128;
				}
				apdat_.InsertGameObject( 0, 30, 0, depth, 29, count_/12 % 2, x, y, 0, -1, color, null);
				seb = null;

			}
			// グループ
			else if( type_ == TYPE_GROUP) {
				// グループ描画

				apdat_.InsertGameObject(0, 5, 0, depth, 97, data_.Get<int>(), x, y, 0, -1, -1, null);
				// When the selected group carries the same int payload, the last frame of sprite
				// 97 is drawn one depth above as an overlay.
				if( selObj != null && selObj.type_ == type_ && selObj.data_.Get<int>() == data_.Get<int>() ) {
					apdat_.InsertGameObject(0, 5, 0, depth+1, 97, apdat_.resGame_.seb[97].GetMaxFrame()-1, x, y, 0, -1, -1, null);
				}

				seb = null;
			}

			// seb is still set only for types with no dedicated branch above. The call passes
			// -1/-1 as object type and id, with seb_ and frame_ as sprite and frame.
			if( seb != null ) {
				Render(sebId, frame, seb, seb_, frame_, x, y, depth, 0xFF, frontClips);
			}
		}

		// Balloons are drawn only in game form state 1, lifted by the height offset in
		// fukiInfo[3].
		if(apdat_.frmGame_.state_ == 1) {
			int[] fukiInfo = GetFukidashiInfo(false);
			if( fukiInfo != null ) {
				apdat_.InsertGameObject( 0, 0, 0, fukiInfo[4],
					0, fukiInfo[0],
					fukiInfo[1], fukiInfo[2] - fukiInfo[3],
					0, -1, -1, null);
			}
		}
	}

	/// <summary>
	/// Splits the sprite into depth layers and asks frmRace_ which front clip layers the object's
	/// world rect touches. Bit j of the answer queues the layer on draw list j (0 or 1). With
	/// several layers, each call packs the part range as start&lt;&lt;16 | last&lt;&lt;8.
	/// </summary>
	private void Render(int objType, int id, Seb seb, int sebId, int frame, int x, int y, int depth, int alpha, int[] frontClips) {

		int[] bound = GetBoundRect();
		DepthInfo[] depths = seb.GetDepthInfo(frame, 500, 0);
		for( int i=0;i<depths.Length;i++) {
			if( frontClips == null ) {
				continue;
			}
			int flags = apdat_.frmRace_.GetZListBitsFront(frontClips, new int[]{x+bound[0], y+bound[1], bound[2], bound[3]});
			if( flags == 0 ) {
				continue;
			}

			for( int j=0;j<2;j++) {
				if( BitUtil.Check( flags, 1 << j ) ) {

					if( depths.Length == 1 ) {
						apdat_.InsertGameObject( j, objType, id, depth + depths[i].depth,
								sebId, frame,
								x, y, 0, -1, -1, null );

					}
					else {
						apdat_.InsertGameObject( j, objType, id, depth + depths[i].depth,
								sebId, frame,
								x, y, 0,
								(depths[i].start << 16) | (depths[i].GetLast() << 8),
								-1, null );

					}
				}
			}
		}
	}

	/// <summary>
	/// One static buffer serves every instance, so a result must be read or copied before the next
	/// call.
	/// </summary>
	private static readonly int[] getFukidashiInfo_result = new int[5];

	/// <summary>
	/// Returns [cell, centre x, ground y, height offset, depth], or null when invisible, when form
	/// 0 is not on top, or when no cell applies. In priority order: the object selected while
	/// touching, or forced, gets 27 (RQ none, garbage none); a transporter 30; a talk balloon
	/// fukiId_; emphasis 39.
	/// </summary>
	public int[] GetFukidashiInfo(bool force = false) {
		int[] result = getFukidashiInfo_result;

		if(Check(FLAG_INVISIBLE) || apdat_.IsTopForm(FormManager.GetInstance().GetForm(0)) == false) {
			return null;
		}
		int[] bound = GetBoundRect();
		result[0] = -1;
		result[1] = GetX() + bound[0] + bound[2] / 2;
		result[2] = GetY();
		result[3] = GetFukiHeight();
		// (y+5)*500 draws the balloon ahead of objects up to four rows below, assuming heights
		// under 500.
		result[4] = (GetY()+5) * 500;

		bool isPressed = GameView.GetInstance().IsTouch();
		GameObject selObj = isPressed ? form_.GetSelectObject() : null;

		if( selObj == this || force ) {
			if( type_ == TYPE_RQ ) {
				return null;
			}
			result[0] = 27;//cellID

			if( type_ == TYPE_GARBAGE ) {
				result[0] = -1;
			}

		} else if( type_ == TYPE_TRANSPORTER ) {
			result[0] = 30;//cellID
		} else if( fukiType_ == FUKITYPE_TALK ) {
			result[0] = fukiId_;
		} else if( Check(FLAG_EMPHASIS) ) {
			result[0] = 39;//cellID
			// Shifts the emphasis balloon by one pixel every 8 ticks.
			result[3] -= count_/8 % 2;
		}
		if( result[0] == -1 ) {
			return null;
		}
		return result;
	}

	/// <summary>
	/// Rect is [left, top, width, height] relative to (x, y-h). The default is 60×60 centred, and a
	/// sprite's bounding rect replaces it. The checks below override in order, and collabo widens
	/// whatever came before by 10 on each side.
	/// </summary>
	public void UpdateBoundRect() {
		boundSeb_ = seb_;
		boundFrame_ = frame_;
		boundRect_[0] = -30;
		boundRect_[1] = -30;
		boundRect_[2] = 30 * 2;
		boundRect_[3] =	30 * 2;
		Seb seb = GetSeb();
		if( seb != null ) {
			short[] rect = seb.GetBoundingRect(frame_);
			boundRect_[0] = rect[0];
			boundRect_[1] = rect[1];
			boundRect_[2] = rect[2];
			boundRect_[3] = rect[3];
		}

		Character chara = null;
		Human human = null;

		if( data_ != null ) {
			chara = data_.Get<Character>();
			human = data_.Get<Human>();
		}
		// The owner, and any payload yielding a character, get a fixed 20×28 box standing on the
		// base point.
		if( type_ == TYPE_OWNER || chara != null || (human != null && human.GetCharacter() != null) ) {
			boundRect_[0] = -10;
			boundRect_[1] = -28;
			boundRect_[2] = 10 * 2;
			boundRect_[3] = 28;
		}
		if( type_ == TYPE_GROUP ) {
			boundRect_[0] = -25;
			boundRect_[1] = -25;
			boundRect_[2] = 25 * 2;
			boundRect_[3] = 25 * 2;
		}
		if( type_ == TYPE_RQ ) {
			boundRect_[0] = -10;
		    boundRect_[1] = -40;
		    boundRect_[2] = 20 * 1;
		    boundRect_[3] = 40 * 1;
		}
		if( type_ == TYPE_COLLABO ) {
			boundRect_[0] -= 10;
			boundRect_[2] += 20;
		}
	}

	/// <summary>
	/// A character payload uses the resident set when talk_ is not -1 and the body set otherwise.
	/// The listed types use the game set; others without a character get null.
	/// </summary>
	public Seb GetSeb() {
		ResourceManager res = null;
		Character chara = data_ == null ? null : data_.Get<Character>();
		if( chara != null ) {
			if( chara.talk_ != -1 ) {
				res = apdat_.resResident_;
			}
			else {
				res = apdat_.resBody_;
			}

		}
		else if( type_ == TYPE_IMAGE ) {
			res = apdat_.resGame_;
		}
		else if( type_ == TYPE_GARBAGE ) {
			res = apdat_.resGame_;
		}
		else if( type_ == TYPE_TRANSPORTER ) {
			res = apdat_.resGame_;
		}
		else if( type_ == TYPE_GROUP ) {
			res = apdat_.resGame_;
		}
		else if( type_ == TYPE_RQ ) {
			res = apdat_.resGame_;
		}
		if( res != null && 0 <= seb_ && seb_ < res.seb.Length ) {
			return res.seb[seb_];
		}
		return null;
	}

	public void ChangeState( int state ) {
		state_ = state;
	}

	/// <summary>
	/// Immediate commands (state, balloon, event, flags) are removed and the loop continues, so
	/// several can run in one tick. WAIT and IDLE decrement in place, and IDLE_SYNC waits for
	/// frame_ 0. Any opcode not handled here, such as SCR_TALK, stays at the head and stops
	/// processing each tick.
	/// </summary>
	public bool Script() {
		while( script_.Size() > 0 ) {
			// Reset on each pass, so commands added by the running command land just behind it.
			insertScriptIndex_ = 1;
			try {
				int[] script = (int[])((object[])script_.ElementAt(0))[0];
				object arg = (object)((object[])script_.ElementAt(0))[1];

				switch( script[0] ) {
					case SCR_STATE:
						// AddCommandState always passes 1 in script[2].
						if( script[2] == 1 ) {
							ChangeState( script[1] );
						}
						else {
							state_ = script[1];
						}
						if( script_.Size() > 0 ) {
							script_.RemoveElementAt(0);
						}
						continue;
					case SCR_REMOVE:
						return false;
					case SCR_WAIT:
						// WAIT 3: ticks one and two leave 2 then 1; tick three reaches 0, removes
						// it, and the next command runs that same tick.
						if( (--script[1]) <= 0 ) {
							script_.RemoveElementAt(0);
							continue;
						}
						break;
					case SCR_FUKIDASHI:
						SetFukidashi( script[1], script[2] );
						script_.RemoveElementAt(0);
						continue;
					case SCR_EVENT:
						Character chara = GetChara();

						if( chara != null ) {
							// The character id is stored in save slot 8 before the event, and the
							// character name follows strs[0] after a tab.
							apdat_.save_.ints[8] = chara.id_;
							apdat_.ExecEvent( script[1], apdat_.save_.strs[0] + "\t" + chara.name_, null );
						}
						else {
							apdat_.ExecEvent( script[1], apdat_.save_.strs[0], null );
						}

						script_.RemoveElementAt(0);
						continue;
					case SCR_FLAG_ON:
						FlagOn(script[1]);
						script_.RemoveElementAt(0);
						continue;
					case SCR_FLAG_OFF:
						FlagOff(script[1]);
						script_.RemoveElementAt(0);
						continue;
					case SCR_IDLE:
						if( (--script[1]) <= 0 ) {
							script_.RemoveElementAt(0);
							continue;
						}
						break;
					case SCR_IDLE_SYNC:
						if( frame_ == 0 ) {
							script_.RemoveElementAt(0);
							continue;
						}
						break;
				}
				break;
			}
			catch( Exception e ) {
				// With Config.PRINT, the head command's values are logged comma-separated before
				// rethrowing.
				if( Config.PRINT ) {
					string errStr = "";
					if( script_.Size() > 0 ) {
						int[] script = (int[])((object[])script_.ElementAt(0))[0];
						for(int i=0;i<script.Length;i++) {
							if( i != 0 ) errStr += ",";
							errStr += script[i];
						}
					}
					Log.Info( "script=" + errStr, (Exception)null );
				}
				throw e;
			}
			finally{
				// Restores append mode for any AddCommand made outside Script.
				insertScriptIndex_ = -1;
			}
		}

		return true;
	}

	/*******************************************************************************
	 * スクリプトコマンド
	 *******************************************************************************/
	public void AddCommandWait(int wait) {
		AddCommand( new int[]{ SCR_WAIT, wait } );
	}
	public void AddCommandState(int state) {
		AddCommand( new int[]{ SCR_STATE, state, 1 } );
	}

	public void AddCommandRemove() {
		AddCommand( new int[]{ SCR_REMOVE } );
	}

	public void AddCommandFukidashi( int fukidashiNo, int time ) {
		// script[1] and script[2] reach SetFukidashi as type and id, so the second argument
		// becomes fukiId_.
		AddCommand( new int[]{ SCR_FUKIDASHI, fukidashiNo, time, 0 } );
	}

	public void AddCommandEvent( int evtId ) {
		AddCommand( new int[]{ SCR_EVENT, evtId } );
	}

	public void AddCommandFlagOn( int bits ) {
		AddCommand( new int[]{ SCR_FLAG_ON, bits } );
	}
	public void AddCommandFlagOff( int bits ) {
		AddCommand( new int[]{ SCR_FLAG_OFF, bits } );
	}

	public void AddCommandIdle( int wait ) {
		AddCommand( new int[]{ SCR_IDLE, wait } );
	}

	public void AddCommandIdleSync() {
		AddCommand( new int[]{ SCR_IDLE_SYNC } );
	}

	/*******************************************************************************
	 * スクリプトコマンド終了
	 *******************************************************************************/
	public void AddCommand(int[] script) {
		AddCommand( script, (object)null );
	}

	public void AddCommand(int[] script, object arg) {
		if( insertScriptIndex_ == -1 ) {
			script_.AddElement( new object[]{script, arg} );
		}
		else {
			// Incrementing keeps several inserts from one command in call order.
			script_.InsertElementAt( new object[]{script, arg}, insertScriptIndex_ );
			insertScriptIndex_++;
		}
	}

	public void ClearScript() {
		script_.RemoveAllElements();
		// When cleared during Script, inserts start again at the front of the now empty queue.
		if( insertScriptIndex_ != -1 ) {
			insertScriptIndex_ = 0;
		}
	}

	public object[] GetFirstScript() {
		if( script_.Size() == 0 ) {
			return null;
		}
		return (object[])script_.ElementAt(0);
	}

	/// <summary>
	/// Returns the head's opcode, or -1 for an empty queue.
	/// </summary>
	public int GetFirstScriptId() {
		if( script_.Size() == 0 ) {
			return -1;
		}
		object[] o = (object[])script_.ElementAt(0);
		int[] scr = (int[])o[0];
		return scr[0];
	}

	/// <summary>
	/// Returns the index of the first queued command with this opcode, or -1.
	/// </summary>
	public int SearchScript(int id) {
		for(int i=0;i<script_.Size();i++) {
			object[] o = (object[])script_.ElementAt(i);
			int[] scr = (int[])o[0];
			if( scr[0] == id ) {
				return i;
			}
		}
		return -1;
	}


	public void SetFukidashi(int type) {
		SetFukidashi(type, 0);
	}
	public void SetFukidashi(int type, int id) {
		fukiType_ = type;
		fukiId_ = id;
		// Restarts the 40-tick lifetime.
		fukiFrame_ = 0;
	}

	public bool Check(int bit) {
		// True when any bit of the mask is set.
		return (flag_ & bit) != 0;
	}
	public void FlagOn(int bit) {
		flag_ |= bit;
	}
	public void FlagOff(int bit) {
		flag_ &= ~bit;
	}

	public Character GetChara() {
		// A character is returned only for shop-type payloads; SCR_EVENT uses this to pass the
		// name.
		if( data_ == null || data_.type_ != TYPE_SHOP ) {
			return null;
		}
		return data_.Get<Character>();
	}

	public int CheckHit(int x, int y) {
		return CheckHit(x,y,false);
	}
	public int CheckHit(int x, int y, bool ignoreTalkWait) {
		if( (!ignoreTalkWait && talkWait_ > 0) ||
				Check(GameObject.FLAG_INVISIBLE)) {
			return -1;
		}
		return -1;
	}

	public int GetFukiHeight() {
		if( data_ != null ) {
			if( data_.type_ == TYPE_SHOP || data_.type_ == TYPE_TRANSPORTER) {
				// Example for a shop payload on a non-transporter object: H=0 gives 0+28-1 = 27.
				int result = (int)H + 28 + TYPEPARAMS[type_][TPARA_FUKIDASHI];
				if( data_.type_ == TYPE_TRANSPORTER ) {
					result -= data_.Get<Human>().GetPopHeadOffset();
				}
				return result;
			}
		}
		// The top is negative, so H=0 with top -28 and offset -1 gives 27.
		return (int)H - GetBoundRect()[1] + TYPEPARAMS[type_][TPARA_FUKIDASHI];
	}

	public void Talk() {
		if( type_ == TYPE_GARBAGE ) {
			Store store = Store.GetInstance();
			if( store.GetTotal() > store.GetMax() ) {
				apdat_.Push( new SubForm( 87 ) );
			}
		}
		else if( type_ == TYPE_OWNER ) {
			apdat_.Push( new SubForm( 143 ) );
		}
		else if( type_ == TYPE_TRANSPORTER ) {
			int charaId = -1;
			if(!apdat_.CheckAlreadyEvent(375)) {
				// Until event 375 has run, this looks for the first gift whose DataPack has
				// opt_[1] == 1. Entries are [character id, DataPack].
				for( int i=0;i<apdat_.audienceGifts_.Count;i++ ) {
					DataPack pack = (DataPack)apdat_.audienceGifts_[i][1];
					if( 1 < pack.opt_.Length && pack.opt_[1] == 1 ) {
						charaId = (int)apdat_.audienceGifts_[i][0];
						break;
					}
				}
			}
			if( charaId != -1 ) {
				apdat_.save_.ints[8] = charaId;
				apdat_.ExecEvent( 375, apdat_.characters_[charaId].name_, null );
			}
			else {
				// Otherwise the first gift's character is used, so audienceGifts_ needs at least
				// one entry. Event 314 runs the first time and 315 after that.
				int charaId0 = (int)apdat_.audienceGifts_[0][0];
				string name = apdat_.characters_[charaId0].name_;
				apdat_.save_.ints[8] = charaId0;
				if( !apdat_.CheckAlreadyEvent(314) ) {
					apdat_.ExecEvent( 314, name, null );
				}
				else {
					apdat_.ExecEvent( 315, name, null );
				}
			}
		}
		else if( type_ == TYPE_HUMAN ) {
			Human human = data_.Get<Human>();
			Character chara = human.GetCharacter();
			Car car = human.car_;
			if( car != null ) {
				SubForm form = new SubForm( 53 );
				for(int i=0;i<apdat_.garage_.Count;i++) {
					// page_ becomes the garage index of this human's car; the last match wins.
					if( (object)apdat_.garage_[i] == (object)car ) {
						form.page_=i;
					}
				}
				apdat_.Push(form);
			}
			if( chara != null ) {
				// The list holds the group's driver, then its mechanics, skipping -1, and page_
				// points at this character.
				Group group = apdat_.groups_[chara.GetGroup()];
				List<int> list = new List<int>();
				if( group.driver_ != -1 ) {
					list.Add( group.driver_ );
				}
				for( int i=0;i<group.mechanic_.Size();i++ ) {
					int charaId = ((JInteger)group.mechanic_.ElementAt(i)).IntValue();
					if( charaId != -1 ) {
						list.Add( charaId );
					}
				}
				SubForm form = new SubForm( 57 );
				form.list1_ = list.ToArray();
				for( int i=0;i<form.list1_.Length;i++) {
					if( form.list1_[i] == chara.id_ ) {
						form.page_ = i;
						break;
					}
				}
				apdat_.Push(form);
			}
		}
		else if( type_ == TYPE_GROUP ) {
			SubForm form = new SubForm( 42 );
			form.value1_ = data_.Get<int>();
			apdat_.Push( form );
		}
		else if( type_ == TYPE_RQ ) {
			apdat_.frmGame_.ProgramMode();
		}
		else if( type_ == TYPE_COLLABO ) {
			int id = data_.Get<Character>().id_;
			// Characters 37 and 44 run a one-time event on first touch, drop emphasis and call
			// EndEvent(500). Later touches open sub-form 179.
			if( id == 37 ) {
				if( apdat_.CheckAlreadyEvent( 495 ) == false ) {
					apdat_.ExecEvent( 495, null, null );
					FlagOff( FLAG_EMPHASIS );
					apdat_.EndEvent( 500 );
				}
				else {
					SubForm form = new SubForm( 179 );
					form.chara_ = apdat_.characters_[id];
					apdat_.Push( form );
				}
			} else if( id == 44 ) {
				if( apdat_.CheckAlreadyEvent( 502 ) == false ) {
					apdat_.ExecEvent( 502, null, null );
					FlagOff( FLAG_EMPHASIS );
					apdat_.EndEvent( 500 );
				}
				else {
					SubForm form = new SubForm( 179 );
					form.chara_ = apdat_.characters_[id];
					apdat_.Push( form );
				}
			}


		}
		// Blocks further hits for the next 4 Updates.
		talkWait_ = 4;
	}

	private static readonly int[] getBoundRect_result = new int[4];
	private static readonly int[] getTouchRect_result = new int[4];

	public int[] GetBoundRect() {
		// Only seb_ and frame_ changes are detected; a change of type_ or data_ alone needs an
		// explicit UpdateBoundRect.
		if( boundSeb_ != seb_ || frame_ != boundFrame_ ) {
			UpdateBoundRect();
		}

		JSystem.Arraycopy( boundRect_, 0, getBoundRect_result, 0, boundRect_.Length);
		return getBoundRect_result;
	}

	/// <summary>
	/// Grows the bound rect by 5 px on each side and moves it to world space. For example,
	/// -10,-28,20,28 at x=100, y=200, h=0 gives 95,167,30,38.
	/// </summary>
	public int[] GetTouchRect() {
		int[] result = GetBoundRect();
		Array.Copy(result, 0, getTouchRect_result, 0, result.Length );
		result = getTouchRect_result;
		result[0] -= 5;
		result[1] -= 5;
		result[2] += 10;
		result[3] += 10;
		result[0] += (int)X;
		result[1] += (int)(Y - H);
		return result;
	}

	public int GetX() {
		// The 0.01 absorbs float error, so 2.9999 truncates to 3, not 2.
		return (int)(X+0.01f);
	}
	public int GetY() {
		return (int)(Y+0.01f);
	}
	public int GetH() {
		return (int)(H+0.01f);
	}

	/// <summary>
	/// Checked in order: invisible refuses first, the talk flag accepts, then type rules mirror the
	/// branches Talk handles.
	/// </summary>
	public bool IsTouchEnable() {
		if(Check(FLAG_INVISIBLE)) {
			return false;
		}

		if( Check(GameObject.FLAG_TALK) ) {
			return true;
		}
		if( type_ == GameObject.TYPE_GARBAGE ) {
			Store store = Store.GetInstance();
			if( store.GetTotal() > store.GetMax() ) {
				return true;
			}
		}
		if( type_ == GameObject.TYPE_OWNER ) {
			return true;
		}
		if( type_ == GameObject.TYPE_TRANSPORTER ) {
			return true;
		}
		if( type_ == GameObject.TYPE_RQ ) {
			return true;
		}
		if( type_ == GameObject.TYPE_GROUP ) {
			return true;
		}
		if( type_ == GameObject.TYPE_HUMAN ) {
			Human human = data_.Get<Human>();
			Character chara = human.GetCharacter();
			Car car = human.car_;
			// A human is touchable when its character belongs to a group or its car is in the
			// garage.
			if( chara != null && chara.GetGroup() != -1 ) {
				return true;
			}
			if( car != null ) {
				for( int i=0;i<apdat_.garage_.Count;i++) {
					if( (object)apdat_.garage_[i] == (object)car ) {
						return true;
					}
				}
			}
		}
		return false;
	}
}

}
