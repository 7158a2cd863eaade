/*
 * Base form for game screens that keeps the shared application singletons, formats numbers and
 * money as text, lays out and draws framed windows, and answers touch-control reads and writes.
 * Init caches the application, app data, canvas, form manager, view and pad; the other instance
 * methods use those fields, so Init must run before them. Update and Draw each advance a frame
 * counter, and DrawWindow uses the draw counter to animate its page arrows. Touch controls pass a
 * kind in the high 16 bits and a value in the low 16 bits, as Tv builds them; GetTouchValue and
 * SetTouchValue map each kind to a save slot and its side effects.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.util;

using bririlin.unity.surface;

using game;
using main;

using system;
using system.billing;
using system.billing.ui;

using cfg;

using java.util;
using java.lang;

using bririlin.unity.form;
namespace form {
	public class MyFormBase : FormBase, bririlin.unity.surface.TouchValueAccessor {

		//	インスタンス変数.

		/** アプリケーション. */
		internal IApplication app_;
		/** アプリケーションデータ. */
		internal AppData apdat_;
		/** 描画キャンバス. */
		internal Canvas canvas_;
		/** フォームマネージャ. */
		internal FormManager formMan_;
		/// <summary>
		/// Another manager that a form may hand its talk forms to; none is set, so the forms
		/// push on their own manager.
		/// </summary>
		internal FormManager formManager_;
		/** サーフェイス */
		internal surface.GameView view_;

		/** パッド. */
		internal surface.GamePad pad_;

		/** 更新間隔. */
		internal int update_;
		/** 描画間隔. */
		internal int draw_;
		
		/** ダイアログ. */
		public SubForm dialog_;
		/** ダイアログ返り値. */
		public int result_;

		/** ループカウンタ. */
		internal int loopCounter_;

		/**
		 * @Constructor.
		 */
		internal MyFormBase(int id) : base(id) {
		}
		
		/** 初期化を行う */
		public override bool Init() {
			// Caches the singletons once per Init, so the other members can use the fields without
			// looking them up again.
			app_ = IApplication.GetCurrentApp();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			view_ = surface.SurfaceManager.view_;
			pad_ = surface.SurfaceManager.gpad_;
			// Minus one means no dialog has returned yet; Pop(int) overwrites it.
			result_ = -1;
			canvas_.DecideKeyState();
			surface.TouchEffectManager tieff = surface.TouchEffectManager.GetInstance();
			// Detaches the shared view from the touch-effect manager on entry; Finish does the
			// same on exit.
			tieff.RemoveSurface(view_);
			return true;
		}

		/** 更新処理を行う */
		public override bool Update() {
			// The modulo keeps the counter in 0 to int.MaxValue - 1: at int.MaxValue - 1 the sum
			// is int.MaxValue, which wraps to 0, so the counter never overflows.
			update_ = (update_ + 1) % int.MaxValue;
			return true;
		}
		/** 描画処理を行う */
		public override void Draw(bririlin.unity.ui.Graphics g) {
			// Wraps the same way as update_; DrawWindow reads this counter to move the page
			// arrows.
			draw_ = (draw_ + 1) % int.MaxValue;
		}
		/** 復帰処理を行う */
		public override bool Resume() {
			return true;
		}
		/// <summary>
		/// Sets the frame rate that Main reads from save slot 116 each frame: the normal 20 fps,
		/// as the form manager starts with, or 10 fps.
		/// </summary>
		internal void SetFrameRate(bool normal) {
			apdat_.save_.ints[116] = normal ? 20 : 10;
		}
		/** 終了処理を行う */
		public override bool Finish() {
			surface.TouchEffectManager tieff = surface.TouchEffectManager.GetInstance();
			tieff.RemoveSurface(view_);
			return true;
		}

		//	クラスメソッド.

		public static string Unit(long value, bool cs) {
			// The sign is noted first and the digits are taken from the absolute value, so the
			// commas are placed on the digits alone and the minus is added last.
			bool flg = value < 0;
			string str = JString.ValueOf(JMath.Abs(value));
			if(cs) {
				string tmp = str;
				str = string.Empty;
				// Walks the digits from right to left while i counts those already written; a
				// comma goes in before every third one. For example, 1234567 gives "1,234,567" and
				// -1000 gives "-1,000".
				for(int i = 0, j = StringEx.Length(tmp) - 1;j >= 0;j--,i++) {
					if(i > 0 && i % 3 == 0) {
						str = ',' + str;
					}
					str = StringEx.CharAt(tmp, j) + str; 
				}
			}
			if(flg) {
				str = '-' + str;
			}
			return str;
		}

		internal static string
		Comma(long value) {
			return Unit(value, true);
		}
		
		internal static string Format(string str, int len) {
			return StringUtil.FormatString(str, len);
		}
		internal static string Format(string str, int len, char padding) {
			return StringUtil.FormatString(str, len, padding);
		}
		internal static string Format(int v, int len) {
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}
		internal static string Format(int v, int len, char padding) {
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}
		internal static string Format(long v, int len) {
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}
		internal static string Format(long v, int len, char padding) {
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}

		//	インスタンスメソッド.

		public static string Replace (string text, string arg) {
			return StringUtil.Replace(text, arg);
		}

		public static string Replace (string text, string oldStr, string newStr) {
			return StringUtil.Replace(text, oldStr, newStr);
		}

		internal void DrawStringShadow(Graphics g, string str, int x, int y) {
			DrawStringShadow(g, str, x, y, 17);
		}
		internal void DrawStringShadow(Graphics g, string str, int x, int y, int anchor) {
			int color = g.GetColor();
			g.SetColor(0,0,0);
			g.DrawString(str, x+1, y+1, anchor);
			g.SetColor(color);
			g.DrawString(str, x, y, anchor);
		}
		internal bool Active() {
			FormManager formMan = FormManager.GetInstance();
			// True only when this form is on top of the manager's stack, the application has focus
			// and the process mode is not 4.
			return this == formMan.GetTopForm() && app_.Focus() && GetProcessMode() != 4;
		}
		internal bool Push(string text) {
			// Unlike the overloads below, this one pushes the dialog without keeping it in
			// dialog_.
			return Push(SubForm.MakeDialog(text));
		}
		internal bool Push(string text, string cmds) {
			dialog_ = SubForm.MakeDialog(text, cmds);
			return Push(dialog_);
		}
		internal bool Push(string text, string cmds, int defaultSelect) {
			dialog_ = SubForm.MakeDialog(text, cmds, defaultSelect);
			return Push(dialog_);
		}
		internal bool Pop(int result) {
			// The result is stored before the pop, so the form beneath can read result_ once it is
			// back on top.
			result_ = result;
			return Pop();
		}
		internal bool Check(int flag, int bit) {
			// True when any bit of the mask is set in flag.
			return (flag & bit) != 0;
		}
		
		internal static bool
		Jp() {
			return Language.Japanese();
		}
		internal static bool
		En() {
			return Language.English();
		}

		public string FixedNumber(int value) {
			// Reads the value as hundredths: 1234 gives "12.34" and 5 gives "0.05", since the
			// remainder is padded to two digits with zeros.
			return (value / 100) + "." + Format(value % 100, 2, '0');
		}

		/**
		 * タッチイベントから情報取得を行う.
		 */
		public override int GetTouchValue(int type, int index) {
			// A read of type 0 with index 0 returns 0 before the kind is checked.
			if (type == 0 && index == 0) {
				return 0;
			}
			// Only the kind in the high 16 bits picks the case, so any low bits are ignored.
			type &= unchecked((int)0xffff0000);
			switch (type) {
			case 0x10000:
				return 0;
			case 0x60000:
				return apdat_.save_.ints[9];
			case 0x70000:
				return apdat_.save_.ints[10];
			case 0x80000:
				return apdat_.sysSave_.ints[3];
			case 0x90000:
				return apdat_.sysSave_.ints[4];
			case 0xA0000:
				return apdat_.sysSave_.ints[13];
			case 0xB0000:
				return apdat_.sysSave_.ints[12];
			case 0x190000:
				return apdat_.sysSave_.ints[18];
			case 0x140000:
				return 0;
			default:
				// An unknown kind throws only when MyConfig.PRINT is set; otherwise it falls
				// through and reads as 0.
				if(cfg.MyConfig.PRINT) {
					throw new System.ArgumentException("getTouchValue() : not found value type (" + type + ")");
				}
				break;
			}
			return 0;
		}
		
		public override void SetTouchValue(int type, int value) {
			// Captured up front because the resolution and sound cases below need them.
			IApplication app = IApplication.GetCurrentApp();
			SoundPlayer player = SoundPlayer.GetInstance();
			// A write of type 0 with value 0 does nothing.
			if(type == 0 && value == 0) {
				return;
			}
			type &= unchecked((int)0xffff0000);
			switch(type) {
			case 0x10000:
				// The value is taken as a bit position, so value 3 clicks key mask 8.
				canvas_.KeyClick(1 << value);
				break;
			case 0x60000:
				// In the editor only the stored value and the filter change. Elsewhere value 0
				// selects the half resolution ratio and any other value selects a ratio of 100.
				if(!MyConfig.UNITY_EDITOR) {
					if(value == 0) {
						app.SetResolutionScaleRatio(app.GetHalfResolutionScaleRatio());
					} else {
						app.SetResolutionScaleRatio(100);
					}
				}
				apdat_.save_.ints[9] = value;
				// After the setting changes, the offscreen buffer is rebuilt and every form is
				// redrawn so the new filter shows at once.
				canvas_.SetLinearFilterEnable(value == 1);
				apdat_.frmGame_.ResetOffscreen();
				formMan_.DrawAllForms();
				break;
			case 0x70000:
				apdat_.save_.ints[10] = value;
				break;
			case 0x80000:
				// Only a change is applied. The level is stored in PlayerPrefs and in the system
				// save, and it is scaled by 51 for the player, so 5 gives 255 and 0 also mutes
				// channel 0.
				if(apdat_.sysSave_.ints[3] != value) {
					UnityEngine.PlayerPrefs.SetInt("BGM", value);
					apdat_.sysSave_.ints[3] = value;
					player.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
					player.SetMute(0, apdat_.sysSave_.ints[3] == 0);
					player.ReflectVolumeAndMute();
				}
				break;
			case 0x90000:
				// Same as the music case but on channel 1; a sample sound also plays so the new
				// level can be heard.
				if(apdat_.sysSave_.ints[4] != value) {
					UnityEngine.PlayerPrefs.SetInt("SE", value);
					apdat_.sysSave_.ints[4] = value;
					player.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
					player.SetMute(1, apdat_.sysSave_.ints[4] == 0);
					player.ReflectVolumeAndMute();
					player.Play(apdat_.resSound_.sound[51]);
				}
				break;
			case 0xA0000:
				apdat_.sysSave_.ints[13] = value;
				formMan_.DrawAllForms();
				break;
			case 0xB0000:
				break;
			case 0x190000:
				// Vibrates for 50 only when the setting goes from 0 to 1; the new value is stored
				// in every case.
				if(apdat_.sysSave_.ints[18] == 0 && value == 1) {
					formMan_.StartVibrator(50);
				}
				apdat_.sysSave_.ints[18] = value;
				break;
			case 0x140000:
				break;
			default:
				if(cfg.MyConfig.PRINT) {
					throw new System.ArgumentException("setTouchValue() : not found value type (" + type + ")");
				}
				break;
			}
		}
		
		public virtual bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		public virtual void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1) {
			// Indexes are keys into AppData.softLabels_; -1 for the third or fourth key passes
			// null, which leaves that label out.
			SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], soft3 == -1? null: AppData.softLabels_[soft3], soft4 == -1? null: AppData.softLabels_[soft4]);
		}
		
		public static string YEN(long value) {
			return YEN(value, true);
		}
		public static string YEN(long value, bool comma) {
			return YEN(LT("Ｇ"), value, comma);
		}
		public static string YEN(string text, long value) {
			return YEN(text, value, true);
		}
		public static string YEN(long value, string text) {
			return YEN(text, value, true);
		}
		public static string YEN(long value, string text, bool comma) {
			return YEN(text, value, comma);
		}
		public static string YEN(string text, long value, bool comma) {
			// A backslash unit goes before the number; every other unit goes after it.
			if(text.Equals("\\")) {
				return "\\" + (comma? Comma(value): string.Empty + JString.ValueOf(value));
			}
			if(text.Equals(LT("億"))) {
				value /= 10000;
			}
			return (comma? Comma(value): string.Empty + JString.ValueOf(value)) + text;
		}
		public static string YENU(long value) {
			return YENU(value, "G", false);
		}
		public static string YENU(long value, bool omit) {
			return YENU(value, "G", omit);
		}
		public static string YENU(long value, string text) {
			return YENU(value, text, false);
		}
		public static string YENU(long value, string text, bool omit) {
			// Splits the value into groups of 10^8, 10^4 and the remainder. For example, 123456789
			// gives 1, 2345 and 6789.
			long okuV = value / 100000000;
			value %= 100000000;
			long manV = value / 10000;
			value %= 10000;
			string str = string.Empty;
			if(okuV > 0) {
				str += LT("{0}億", okuV);
			}
			// With omit false, once a higher group is written each lower group is written as well,
			// zero-padded to four digits. With omit true, zero groups are dropped.
			if(StringEx.Length(str) > 0 && !omit) {
				str += LT("<0>億", Format(manV, 4, '0'));
			} else if(manV > 0) {
				str += LT("{0}万", manV);
			}
			if(StringEx.Length(str) > 0 && !omit) {
				str += Format(value, 4, '0') + text;
			} else if(value > 0  || StringEx.Length(str) == 0) {
				str += value + text;
			}
			return str;
		}
		public static string UNI(string text, long value) {
			return UNI(text, value, true);
		}
		public static string UNI(string text, long value, bool comma) {
			return JString.ValueOf(comma? Comma(value): string.Empty + JString.ValueOf(value)) + text;
		}
		public static string LT(string text) {
			return Language.TranslateText(text, true);
		}
		public static string LT(string text, string arg) {
			return Replace(Language.TranslateText(text, true), arg);
		}
		public static string LT(string text, long arg) {
			return Replace(Language.TranslateText(text, true), JString.ValueOf(arg));
		}
		/// <summary>
		/// The text translated, with &lt;0&gt;, &lt;1&gt;, ... filled by args in order.
		/// </summary>
		public static string LT(string text, object[] args) {
			string[] values = new string[args.Length];
			for (int i = 0; i < args.Length; i++) {
				// A null argument becomes an empty string. The values are joined with tabs and
				// handed to the single-argument Replace as one string.
				values[i] = args[i] == null ? string.Empty : args[i].ToString();
			}
			return LT(text, string.Join("\t", values));
		}
		public TextFormat LF(string format) {
			return TextFormat.Create(format);
		}
		public TextFormat LF(string format, Graphics g, string text, int width) {
			// Japanese text gets no format at all, so callers must handle null.
			if (Language.Japanese()) {
				return null;
			}

			Font font = g.GetFont(null);
			int height = font.GetHeight();
			string package = string.Empty;
			if (format != null) {
				TextFormat tf = LF(format);
				// The requested format is used as it stands if the text fits the width. Otherwise
				// shrinking starts one below that format's font size, or from the current font
				// height when the format gives none.
				if (font.StringWidth(tf, text) <= width) {
					return tf;
				}
				if (tf.GetFont() != -1) {
					height = tf.GetFont() - 1;
				}
				// Keeps the part after the first comma, up to the next comma or the end, so it can
				// be carried over into each smaller format that is tried.
				int pkgIdx = format.IndexOf(',');
				if (pkgIdx != -1) {
					pkgIdx++;
					int astIdx = format.IndexOf(',', pkgIdx);
					// もし次のカンマが見つからなかったら
					if (astIdx == -1) {
						astIdx = StringEx.Length(format);
					}
					if (pkgIdx < astIdx) {
						package = StringEx.SubstringJ(format, pkgIdx, astIdx);
					}
				}
			}
			TextFormat tf2 = null;
			// Tries each smaller height down to 2 and stops at the first that fits. The offset is
			// (12 - height + 1) / 2, so height 10 gives "10,pkg,+1". If nothing fits, the height-2
			// format is returned, and if the start height is 1 or less the result is null.
			for (; height > 1; height--) {
				tf2 = LF("" + height + "," + package + ",+" + (WNDRET_BOX_END - height + 1) / 2);
				if (font.StringWidth(tf2, text) <= width) {
					break;
				}
			}
			return tf2;
		}

		internal const int TITLE_HEIGHT = 16;

		/// <summary>
		/// One array per form, reused by every DrawWindow call, so each call overwrites the
		/// coordinates from the last one.
		/// </summary>
		internal int[] drawWindow_tmp;

		/// <summary>
		/// Bit flags for DrawWindow, which can be combined with |.
		/// </summary>
		public const int WNDFLAG_LEFT_ARW = 1;
		public const int WNDFLAG_RIGHT_ARW = 2;
		public const int WNDFLAG_BOX = 4;
		public const int WNDFLAG_NONE_ARW = 8;
		public const int WNDFLAG_NONE_WND = 16;
		/** なにもかも書かないフラグ */
		public const int WNDFLAG_NONE = 32;
		public const int WNDFLAG_LOW_ARW = 64;

		/// <summary>
		/// Indexes into the array DrawWindow returns; WNDRET_BOX_END is its length.
		/// </summary>
		public const int WNDRET_TOP = 0;
		public const int WNDRET_RIGHT = 1;
		public const int WNDRET_BOTTOM = 2;
		public const int WNDRET_LEFT = 3;
		public const int WNDRET_WIDTH = 4;
		public const int WNDRET_HEIGHT = 5;
		public const int WNDRET_BOX_TOP = 6;
		public const int WNDRET_BOX_RIGHT = 7;
		public const int WNDRET_BOX_BOTTOM = 8;
		public const int WNDRET_BOX_LEFT = 9;
		public const int WNDRET_BOX_WIDTH = 10;
		public const int WNDRET_BOX_HEIGHT = 11;
		public const int WNDRET_BOX_END = 12;

		/// <summary>
		/// A window with the usual margins: 8 at the sides, 24 above, 21 below, flag 4.
		/// </summary>
		internal int[] DrawWindow(Graphics g, int width, int height, string title) {
			return DrawWindow(g, width, height, title, 8, 24, 21, 4);
		}
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag) {
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, flag, 0, -1);
		}
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag, int page, int pageMax, int offsetX = 0, int offsetY = 0) {
			if (drawWindow_tmp == null) {
				drawWindow_tmp = new int[WNDRET_BOX_END];
			}
			title = LT(title);
			// Any pageMax of 1 or more adds a "page/pageMax" counter to the translated title, such
			// as " 2/5". More than one page also turns on both arrows.
			if (pageMax >= 1) {
				title += " " + (page + 1) + "/" + pageMax;
			}
			if (pageMax > 1) {
				flag |= WNDFLAG_RIGHT_ARW | WNDFLAG_LEFT_ARW;
			}
			try {
				// Centers on 120. For width 200, height 100, margins 8, 24 and 21, and no offset,
				// the frame is 20 to 220 by 86 to 170, 201 by 85, and the box is 28 to 212 by 110
				// to 149, 185 by 40.
				drawWindow_tmp[WNDRET_TOP] = 120 - height / 2 + TITLE_HEIGHT + offsetY;

				drawWindow_tmp[WNDRET_LEFT] = 120 - width / 2 + offsetX;
				drawWindow_tmp[WNDRET_RIGHT] = drawWindow_tmp[WNDRET_LEFT] + width;
				drawWindow_tmp[WNDRET_BOTTOM] = drawWindow_tmp[WNDRET_TOP] + height - TITLE_HEIGHT;
				drawWindow_tmp[WNDRET_WIDTH] = drawWindow_tmp[WNDRET_RIGHT] - drawWindow_tmp[WNDRET_LEFT] + 1;
				drawWindow_tmp[WNDRET_HEIGHT] = drawWindow_tmp[WNDRET_BOTTOM] - drawWindow_tmp[WNDRET_TOP] + 1;

				drawWindow_tmp[WNDRET_BOX_LEFT] = drawWindow_tmp[WNDRET_LEFT] + sideSpace;
				drawWindow_tmp[WNDRET_BOX_RIGHT] = drawWindow_tmp[WNDRET_RIGHT] - sideSpace;
				drawWindow_tmp[WNDRET_BOX_TOP] = drawWindow_tmp[WNDRET_TOP] + topSpace;
				drawWindow_tmp[WNDRET_BOX_BOTTOM] = drawWindow_tmp[WNDRET_BOTTOM] - bottomSpace;
				drawWindow_tmp[WNDRET_BOX_WIDTH] = drawWindow_tmp[WNDRET_BOX_RIGHT] - drawWindow_tmp[WNDRET_BOX_LEFT] + 1;
				drawWindow_tmp[WNDRET_BOX_HEIGHT] = drawWindow_tmp[WNDRET_BOX_BOTTOM] - drawWindow_tmp[WNDRET_BOX_TOP] + 1;

				// WNDFLAG_NONE returns the layout only and draws nothing.
				if(BitUtil.Check(flag, WNDFLAG_NONE)) {
					return drawWindow_tmp;
				}
				if(!BitUtil.Check(flag, WNDFLAG_NONE_WND)) {
					apdat_.DrawWindow(g, width + 3, height, 0, title, offsetX, offsetY);
					// The page arrows are only added while this form is on top, the no-arrow flag
					// is clear and there is more than one page.
					if(apdat_.IsTopForm(this)
							&& !BitUtil.Check(flag, WNDFLAG_NONE_ARW)
							&& pageMax > 1) {
						// The low-arrow flag changes only the touch option, 2 instead of 4. The
						// positions are the same.
						if(BitUtil.Check(flag, WNDFLAG_LOW_ARW)) {
							if (BitUtil.Check(flag, WNDFLAG_LEFT_ARW)) {
								// Subtracting draw_ % 20 / 5, which runs from 0 to 3, moves the
								// left arrow outward over each 20-frame cycle; the right arrow
								// adds the same amount.
								surface.GameView.AddTouch(g, 1, 120 - width / 2 + 15 - draw_ % 20 / 5 + offsetX, 10 + (240 - height) / 2 + offsetY - 3, apdat_.resCom_.seb[17], 3, 16, TouchOption.Create(2));
							}
							if (BitUtil.Check(flag, WNDFLAG_RIGHT_ARW)) {
								surface.GameView.AddTouch(g, 1, 120 + width / 2 - 15 + draw_ % 20 / 5 + offsetX, 10 + (240 - height) / 2 + offsetY, apdat_.resCom_.seb[17], 1, 18, TouchOption.Create(2));
							}
						} else {
							if (BitUtil.Check(flag, WNDFLAG_LEFT_ARW)) {
								surface.GameView.AddTouch(g, 1, 120 - width / 2 + 15 - draw_ % 20 / 5 + offsetX, 10 + (240 - height) / 2 + offsetY - 3, apdat_.resCom_.seb[17], 3, 16, TouchOption.Create(4));
							}
							if (BitUtil.Check(flag, WNDFLAG_RIGHT_ARW)) {
								surface.GameView.AddTouch(g, 1, 120 + width / 2 - 15 + draw_ % 20 / 5 + offsetX, 10 + (240 - height) / 2 + offsetY, apdat_.resCom_.seb[17], 1, 18, TouchOption.Create(4));
							}
						}
					}
				}
				if(BitUtil.Check(flag, WNDFLAG_BOX)) {
					apdat_.DrawBox(g, drawWindow_tmp[WNDRET_BOX_LEFT], drawWindow_tmp[WNDRET_BOX_TOP], drawWindow_tmp[WNDRET_BOX_RIGHT], drawWindow_tmp[WNDRET_BOX_BOTTOM]);
				}
			} catch(System.Exception e) {
				// If any drawing step throws, a plain white rectangle with a black outline, and
				// its box outline if flagged, is drawn in the same place.
				g.SetColor(255,255,255);
				g.FillRect(drawWindow_tmp[WNDRET_LEFT], drawWindow_tmp[WNDRET_TOP], drawWindow_tmp[WNDRET_WIDTH], drawWindow_tmp[WNDRET_HEIGHT]);
				g.SetColor(0,0,0);
				g.DrawRect2(drawWindow_tmp[WNDRET_LEFT], drawWindow_tmp[WNDRET_TOP], drawWindow_tmp[WNDRET_WIDTH], drawWindow_tmp[WNDRET_HEIGHT]);
				if(BitUtil.Check(flag, WNDFLAG_BOX)) {
					g.DrawRect2(drawWindow_tmp[WNDRET_BOX_LEFT], drawWindow_tmp[WNDRET_BOX_TOP], drawWindow_tmp[WNDRET_BOX_WIDTH], drawWindow_tmp[WNDRET_BOX_HEIGHT]);
				}
			}
			return drawWindow_tmp;
		}
		
		public static int GetBoxHeaderY(int boxTop) {
			return boxTop - TITLE_HEIGHT;
		}

		public static int GetBoxFooterY(int boxBottom) {
			// The footer starts four pixels below the box bottom.
			return boxBottom + 3 + 1;
		}

		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor) {
			// Defaults to anchor 0 and margin 1.
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		/// <summary>
		/// A command button without the cursor mark.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active) {
			return DrawCommand(g, str, x, y, anchor, active, false);
		}
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin) {
			return DrawCommand(g, str, x, y, anchor, active, margin, false);
		}
		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor) {
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}
		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor) {
			// Every DrawCommand overload ends in AppData.DrawCommand, passing this form and
			// loopCounter_.
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color) {
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_, color);
		}
		public virtual int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor) {
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}
		public int Tv(int type, int value) {
			// Packs a touch value: the kind is kept and the low 16 bits of value are added.
			// Tv(0x80000, 3) gives 0x80003, and a value of -1 becomes 0xFFFF.
			return type | ((short)value & 0xffff);
		}
		
	}
}
