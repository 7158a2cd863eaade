/*
 * Holds a button's placement data, shows native system dialogs, and wraps a Unity GUIStyle as a
 * font with size, style and width measurement. DepthInfo packs a button's bounding rectangle into
 * one long and expands raw integer arrays into segments for detection lines. Dialog collects a
 * translated title, message, optional URL and button labels, and passes them to the native plugin.
 * Font maps preset sizes to pixel heights and applies a global percent scale. It loads a
 * language-specific default font from Resources, and instances replace a font that a language
 * change has made stale. Most Font work runs through the application's UI-thread runner.
 */
using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.native;
using bririlin.unity.ui;

using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;

namespace bririlin.unity.ui {
/**
 * ボタンの表示属性を保持するクラスです。
 */
public class DepthInfo {

	/// <summary>
	/// Supplies the horizontal and vertical flip state that GetBoundingRect mirrors the stored
	/// rectangle against.
	/// </summary>
	private Seb seb_;

	/** 設置時に有効となるボタンの奥行き情報 */
	public int depth;

	/** x座標 */
	public int x;

	/** y座標 */
	public int y;

	/** 有効となるメタタグ配置順の開始位置 */
	public int start;

	/** 有効となるメタタグ配置順の数 */
	public int length;

	/** デフォルトの奥行き情報かどうかです。 */
	public bool isDefaultDepth;

	/** 領域 */
	private long bound;

	/** 判定線 X 座標(0~) */
	public const int DLINE_X1 = 0;

	/** 判定線 Y 座標(0~) */
	public const int DLINE_Y1 = 1;

	/** 判定線 X 座標(1~) */
	public const int DLINE_X2 = 2;

	/** 判定線 Y 座標(1~) */
	public const int DLINE_Y2 = 3;

	/** １組のデータのサイズ */
	public const int DLINE_SIZE = 4;

	/** 判定線座標データ */
	public int[] depthLines;

	/// <summary>
	/// CreateDepthLines takes its own scale argument and does not read this field.
	/// </summary>
	public int scale = 1;

	internal DepthInfo(Seb seb) {
		this.seb_ = seb;
	}

	/**
	 * 判定線座標データの作成
	 */
	internal void CreateDepthLines(int[] sp, int scale) {
		// Each vector pair that is not all zero adds one 4-int segment: (sp[2],sp[3]) and
		// (sp[4],sp[5]) are offsets from the origin (sp[6],sp[7]). If neither pair has a nonzero
		// value, one slot is still allocated but nothing is written into it.
		int size = 0;
		if (sp[2] != 0 || sp[3] != 0) {
			if (sp[4] != 0 || sp[5] != 0) {
				size = DLINE_SIZE * 2;
			} else {
				size = DLINE_SIZE;
			}
		} else {
			size = DLINE_SIZE;
		}
		// The existing array is reused when its length already matches, so stale values can remain
		// in slots this call does not write.
		if (depthLines == null || depthLines.Length != size) {
			depthLines = new int[size];
		}
		int num = 0;
		if (sp[2] != 0 || sp[3] != 0) {
			depthLines[num + 0] = sp[6];
			depthLines[num + 1] = sp[7];
			depthLines[num + 2] = sp[6] + sp[2];
			depthLines[num + 3] = sp[7] + sp[3];
			num += DLINE_SIZE;
		}
		if (sp[4] != 0 || sp[5] != 0) {
			depthLines[num + 0] = sp[6];
			depthLines[num + 1] = sp[7];
			depthLines[num + 2] = sp[6] + sp[4];
			depthLines[num + 3] = sp[7] + sp[5];
			num += DLINE_SIZE;
		}
		// Odd indices hold Y values, so only Y is scaled. Example: origin (10,5), vector (3,4),
		// scale 2 gives [10,10,13,18].
		for (int i = 1; i < depthLines.Length; i += 2) {
			depthLines[i] *= scale;
		}
	}

	/**
	 * 指定した座標配置で配置したとき、指定した奥行きにあるボタンの矩形を返します。
	 * @param x
	 * @param y
	 * @return 矩形
	 */
	public int[] GetBoundingRect(int x = 0, int y = 0) {
		int[] rc = new int[4];
		// Each 16-bit field is cast to short, which sign-extends it, so negative values survive
		// the round trip. Example: SetBoundingRect(-5,10,40,20) stores 0xFFFB in the top field,
		// and it reads back as -5.
		ulong v = ((ulong)(bound & unchecked((long)0xFFFF000000000000)) >> 48);
		rc[0] = (short)v;
		rc[1] = (short)((bound & 0x0000FFFF00000000) >> 32);
		rc[2] = (short)((bound & 0x00000000FFFF0000) >> 16);
		rc[3] = (short)((bound & 0x000000000000FFFF) >> 0);
		// 反転対応
		if (seb_.IsFlipHorizontal()) {
			// Mirrors the rectangle around 0 using its width. Example: x=0, width 40 gives -20 +
			// (-20 - 0) = -40, so [0,40] becomes [-40,0].
			rc[0] = -rc[2] / 2 + (-rc[2] / 2 - rc[0]);
		}
		if (seb_.IsFlipVertical()) {
			rc[1] = -rc[3] / 2 + (-rc[3] / 2 - rc[1]);
		}
		rc[0] += x;
		rc[1] += y;
		return rc;
	}

	/**
	 * 指定した座標配置で配置したとき、指定した奥行きにあるボタンの矩形を設定します。
	 * @param x
	 * @param y
	 * @param width
	 * @param height
	 */
	public void SetBoundingRect(int x, int y, int width, int height) {
		// Each argument is masked to 16 bits and placed in its own field: x in the top field, then
		// y, width and height.
		bound = (((long) x & 0xFFFF) << 48)
			| (((long) y & 0xFFFF) << 32)
			| (((long) width & 0xFFFF) << 16)
			| (((long) height & 0xFFFF) <<  0);
	}

	/**
	 * 有効となる連想配置上の最後を返します。
	 * 
	 * @return メタタグのストリーム順上の終端位置
	 */
	public int GetLast() {
		// Index of the last entry in the range. Example: start 3, length 4 gives 6; length 0 gives
		// start - 1.
		return start + length - 1;
	}
}

/**
 * システムのダイアログ表示のためのクラスです。
 */
public partial class Dialog {

	/** OK ボタンを表す定数 */
	public const int BUTTON_OK = 1;

	/** CANCEL ボタンを表す定数 */
	public const int BUTTON_CANCEL = 2;

	/** YES ボタンを表す定数 */
	public const int BUTTON_YES = 4;

	/** NO ボタンを表す定数 */
	public const int BUTTON_NO = 8;

	/** 情報種別 */
	public const int DIALOG_INFO = 0;

	/** 警告種別 */
	public const int DIALOG_WARNING = 1;

	/** エラー種別 */
	public const int DIALOG_ERROR = 2;
	
	/** YESNO種別 */
	public const int DIALOG_YESNO = 3;
	
	/** YESNOCANCEL種別 */
	public const int DIALOG_YESNOCANCEL = 4;

	/** フォント。 */
	private Font font_;

	/** タイトル。 */
	private string title_;

	/** メッセージ。 */
	private string msg_;

	/** ボタン・テキスト。 */
	private string[] cmds_;

	private int background_;

	private int type_;

	private string url_;

	/**
	 * コンストラクタ。
	 * @param type ダイアログ種別
	 * @param title タイトル
	 */
	public Dialog(int type, string title) {
		this.type_ = type;
		// The title is translated once, when the dialog is constructed.
		this.title_ = Language.TranslateText(title, true);
		this.font_ = new Font();
		this.msg_ = string.Empty;
		this.background_ = Graphics.GetColorOfName(unchecked((int)0xFF000000));
	}

	/**
	 * フォントを設定します。
	 * @param f フォント
	 */
	public void SetFont(Font f) {
		this.font_ = f;
	}

	/**
	 * メッセージを設定します。
	 * @param msg メッセージ
	 */
	public void SetText(string msg) {
		// A tab splits the text into a message and a URL. Any text after a second tab is ignored.
		string[] p = StringUtil.Split(msg, "\t");
		this.msg_ = Language.TranslateText(p[0], true);
		// The <br> replacement runs after translation, so it also applies to the translated text.
		this.msg_ = StringUtil.Replace(msg_, "<br>", "\n");
		url_ = null;
		if (p.Length > 1) {
			url_ = p[1];
		}
	}

	/**
	 * ボタンを設定します。
	 * @param buttons ボタン・テキスト配列
	 */
	public void SetButtons(params string[] buttons) {
		this.cmds_ = buttons;
	}

	/**
	 * 背景色。
	 * @param c 色
	 */
	public void SetBackground(int c) {
		this.background_ = c;
	}

	/**
	 * ソフトキーを設定します。
	 * @param key ビットフィールド
	 * @param label ラベル
	 */
	public void SetSoftLabel(int key, string label) {
		// do nothing
	}

	/**
	 * ダイアログを表示します。
	 * @return 選択ボタンの ID(1,2,4,8)
	 */
	public int Show() {
        // Labels are joined with commas, so {"OK","Cancel"} becomes "OK,Cancel". When no buttons
        // were set, null is passed to the plugin instead of an empty string.
        string cmds_str = null;
        if (cmds_ != null) {
            cmds_str = string.Empty;
            for(int n=0; n < cmds_.Length; n++) {
                if (n != 0) cmds_str += ",";
                cmds_str += cmds_[n];
            }
        }

		int ret = BririlinPlugin.ShowDialog(type_, title_, msg_, cmds_str);
		if (url_ != null) {
			// The URL opens only when the returned ID is BUTTON_OK or BUTTON_YES.
			if (ret == BUTTON_OK || ret == BUTTON_YES) {
				Canvas.OpenBrowser(url_);
			}
		}
		// The key buffer is cleared after every dialog, whichever button was chosen.
		Canvas.GetInstance().ClearKeyBuffer();
		return ret;
	}
}

/**
 * フォントクラスです。
 */
public partial class Font {

	/** フォントサイズ、小サイズ。 */
	public const int SIZE_SMALL = 0;

	/** フォントサイズ、中サイズ。 */
	public const int SIZE_MEDIUM = 1;

	/** フォントサイズ、大サイズ。 */
	public const int SIZE_LARGE = 2;

	/** フォントスタイル、通常。 */
	public const int STYLE_PLAIN = 0;

	/** フォントスタイル、太字。 */
	public const int STYLE_BOLD = 1;

	/** フォントスタイル。斜体 */
	public const int STYLE_ITALIC = 2;

	/** フォント、システム。 */
	public const int FACE_SYSTEM = 0;

	/** フォント、モノスペース。 */
	public const int FACE_MONOSPACE = 1;

	/** フォント、プロポーショナル。 */
	public const int FACE_PROPORTIONAL = 2;

	/**
	 * フォントサイズ。
	 * <ul><li>SIZE_SMALL: 小サイズ、SIZE_MEDIUM: 中サイズ、SIZE_LARGE: 大サイズ</li></ul>.
	 */
	private int size_;

	/**
	 * フォントスタイル。
	 * <ul><li>STYLE_PLAIN: 通常、STYLE_BOLD: 太字、STYLE_ITALIC: イタリック</li></ul>.
	 */
	private int style_;

	/**
	 * フォント・ファミリ。
	 */
	private int face_;

	/**
	 * 使用中のフォント種別に応じたフォントサイズ（ドット単位）
	 */
	private int usedSize_;

	/**
	 * HEIGHT, WIDTHの定数を使ったサイズ指定をしているかどうか.
	 */
	private bool usePreset_;

	/** フォント高さ。 */
	private static readonly int[] HEIGHT = { 12, 24, 30 };

	/** フォント幅。 */
	private static readonly int[] WIDTH = { 6, 12, 15 };

	/** フォント・スタイル。 */
	private static readonly FontStyle[] STYLE = { FontStyle.Normal, FontStyle.Bold, FontStyle.Italic };

	/**
	 * GUI利用のためのフォント。
	 */
	private GUIStyle guiStyle_;

	/**
	 * スケールファクタ。
	 */
	private float scale_ = 1.0f;

	/**
	 * デフォルトのGUIフォント。
	 */
	private static UnityEngine.Font defaultGUIFont_;

	/**
	 * 不正となったフォント名
	 */
	private static List<string> invalidFontNames_ = new List<string>();

	/**
	 * デフォルトのGUIフォントの生成時の言語
	 */
	private static string defaultGUIFontLanguage_;

	/**
	 * 文字列描画時の自動フォント倍率ON/OFFのスタック
	 */
	private static List<bool> localizeSettingStack_ = new List<bool>();

	/**
	 * 文字列描画時の自動フォント倍率ON/OFFのロック状態
	 */
	private static bool localizeSettingLock_;

	/**
	 * 文字列描画時の自動フォント倍率ON/OFFのスタック上の番号
	 */
	private static int localizeSettingCount_;

	/**
	 * フォント倍率（整数 %）
	 */
	internal static int requestFontScale_ = 100;

	/// <summary>
	/// Takes a snapshot of the global percent when the instance is created. UpdateFontScale brings
	/// it back in line after SetScale changes the global value.
	/// </summary>
	internal int fontScale_ = requestFontScale_;

	/**
	 * フォント表示位置補正
	 */
	internal static float requestFontOffset_;

	/**
	 * 作画方法がフォントテクスチャか？
	 */
	internal bool useFontTexture_;

	/**
	 * 文字列計算用バッファ
	 */
	private static GUIContent guiContents_ = new GUIContent();

	/** テキスト・レイアウトを停止する */
	internal static bool LT_DISABLE_TEXTLAYOUT = false;

	/**
	 * コンストラクタ。
	 */
	public Font() {
		this.Init();
	}

	/**
	 * コンストラクタ。
	 */
	public Font(Font font) {
		// This constructor skips Init. It builds a fresh GUIStyle and copies font, size, preset
		// flag, style and texture mode from the source.
		RunOnUiThread(delegate() {
			guiStyle_ = new GUIStyle();
			this.Set(font);
		});
	}

	/**
	 * 初期化。
	 */
	internal void Init() {
        IApplication app = IApplication.GetCurrentApp();
		if (app.CheckUiThread()) {
			this._init();
		} else {
			IApplication.GetCurrentApp().RunOnUiThread(delegate() {
				this._init();
			}, true);
		}
	}

	private void _init() {

		RunOnUiThread(delegate() {
			if (guiStyle_ == null) {
				guiStyle_ = new GUIStyle();
			}
			guiStyle_.font = GetDefaultGUIFont();

			// フォントパラメータを指定
			face_ = Font.FACE_PROPORTIONAL;
			// SIZE_SMALL is a preset index, so the GUI font size becomes 12 pixels times the
			// current percent scale.
			SetSize(Font.SIZE_SMALL, true);
			SetStyle(Font.STYLE_PLAIN);
		});
	}

	/**
	 * デフォルトのGUIフォントを取得
	 */
	private static UnityEngine.Font GetDefaultGUIFont() {
		IApplication app = IApplication.GetCurrentApp();
		if (app.CheckUiThread()) {
			return _getDefaultGUIFont();
		} else {
			return (UnityEngine.Font)app.RunOnUiThread(delegate() {
				return _getDefaultGUIFont();
			},true);
		}
	}

	/**
	 * デフォルトのGUIフォントを取得
	 */
	private static UnityEngine.Font _getDefaultGUIFont() {
		// Fonts are reloaded only when the language code differs from the one used for the last
		// load. The previous font's name goes into invalidFontNames_, and every instance still
		// using that font swaps it out in _updateGUIFont.
		if (defaultGUIFontLanguage_ != Language.GetLanguageCode()) {
			if (defaultGUIFontLanguage_ != null) {
				invalidFontNames_.Add(GetFontKey(defaultGUIFont_));
			}
			defaultGUIFont_ = null;

			string fontName = "Fonts/default";
            // 言語指定そのものによって分ける
            string code = Language.GetLanguageCode();
            if (code != null && code.Length > 0) {
                // Resources are tried from most to least specific. For "zh-CN" the order is
                // Fonts/default-zh-cn, then Fonts/default-zh, then Fonts/default-ja when the
                // language is Japanese, then Fonts/default. The code is lowercased before it is
                // used in the path.
                string[] cs = code.ToLower().Trim().Split('-');
                if (defaultGUIFont_ == null && cs.Length >= 2) {
                    // Ex. default-zh-CN
                    defaultGUIFont_ = (UnityEngine.Font) Resources.Load(fontName + "-" + cs[0] + "-" + cs[1]);
                }
                if (defaultGUIFont_ == null) {
                    // Ex. default-zh
                    defaultGUIFont_ = (UnityEngine.Font)Resources.Load(fontName + "-" + cs[0]);
                }
            }
			if (defaultGUIFont_ == null && Language.Japanese()) {
				defaultGUIFont_ = (UnityEngine.Font)Resources.Load(fontName + "-ja");
			}
			if (defaultGUIFont_ == null) {
				defaultGUIFont_ = (UnityEngine.Font)Resources.Load(fontName);
			}

			defaultGUIFontLanguage_ = Language.GetLanguageCode();

			// The newly loaded font must not stay marked invalid, even if it was invalidated
			// earlier. The TextLayout cache is cleared because widths measured with the old font
			// no longer apply.
			invalidFontNames_.Remove(GetFontKey(defaultGUIFont_));
			TextLayout.ClearCache();
		}

		return defaultGUIFont_;
	}

	/**
	 * GUIフォントを更新
	 */
	private UnityEngine.Font UpdateGUIFont() {
		IApplication app = IApplication.GetCurrentApp();
		if (app.CheckUiThread()) {
			return this._updateGUIFont();
		} else {
			return (UnityEngine.Font)app.RunOnUiThread(delegate() {
				return this._updateGUIFont();
			},true);
		}
	}

	private UnityEngine.Font _updateGUIFont() {
		UnityEngine.Font font = GetDefaultGUIFont();
		string currentFontName = GetFontKey(guiStyle_.font);
		// Replaces this style's font only when its key matches an invalidated name. A style with
		// no font has the key "*" and is replaced only if "*" was recorded.
		for (int i=0; i<invalidFontNames_.Count; i++) {
			if (invalidFontNames_[i].Length == currentFontName.Length && invalidFontNames_[i] == currentFontName) {
				guiStyle_.font = font;
				break;
			}
		}
		return guiStyle_.font;
	}

	/**
	 * フォントを識別するキーを返します。
	 * @param font フォント
	 * @return フォント名（フォントがない場合は "*"）
	 */
	private static string GetFontKey(UnityEngine.Font font) {
		if (font == null) {
			return "*";
		}
		return font.name;
	}

	/**
	 * フォントを書き換えます。
	 */
	public void Set(Font font) {
		RunOnUiThread(delegate() {
			this.useFontTexture_ = font.useFontTexture_;
			this.guiStyle_.font = font.GetFont();
			this.SetSize(font.size_, font.usePreset_);
			this.SetStyle(font.style_);
		});
	}

	/**
	 * フォントを描画に利用する GUI スタイルに適用してから返す
	 * @return フォント
	 */
	public UnityEngine.Font GetFont() {
		return UpdateGUIFont();
	}

	/**
	 * 指定されたグラフィック上にフォントを描画する。
	 * @param graphics グラフィック
	 * @param text 描画するテキスト
	 * @param x 描画先の X 座標
	 * @param y 描画先の Y 座標
	 */
	public void Draw(Graphics g, string text, float x, float y) {
		RunOnUiThread(delegate() {
			Font oldFont = g.GetFont(null);
			g.SetFont(this);
			g.DrawString(text, x, y);
			g.SetFont(oldFont);
		});
	}

	/**
	 * フォントサイズを返します。
	 * @return フォントサイズ
	 */
	public int GetSize() {
		return size_;
	}

	/**
	 * フォントサイズを設定します。
	 * @param size フォントサイズ
	 */
	public void SetSize(int size, bool usePreset=true) {
		RunOnUiThread(delegate() {
			// size_ keeps the requested value, and usedSize_ becomes the pixel height. Values
			// below 3 with usePreset index HEIGHT; any other value is taken as pixels. Example:
			// SIZE_MEDIUM at fontScale_ 150 gives 24 * 150 / 100 = 36.
			size_ = usedSize_ = size;
			usePreset_ = usePreset;
			if (size_ < HEIGHT.Length && usePreset == true) {
				usedSize_ = HEIGHT[size];
			}
			usedSize_ = usedSize_ * fontScale_ / 100;
			guiStyle_.fontSize = usedSize_;
		});
	}

	/**
	 * フォントスタイルを返します。
	 * @return フォントスタイル
	 */
	public int GetStyle() {
		return style_;
	}

	/**
	 * GUI 用のフォントスタイルを返します。
	 * @return フォントスタイル
	 */
	public FontStyle GetFontStyle() {
		// style_ indexes STYLE directly, so only 0, 1 and 2 are valid.
		return STYLE[style_];
	}

	/**
	 * フォントスタイルを設定します。
	 * @param style フォントスタイル
	 */
	public void SetStyle(int style) {
		RunOnUiThread(delegate() {
			style_ = style;
			guiStyle_.fontStyle = STYLE[style_];
		});
	}

	/**
	 * フォント・ファミリを返します。
	 * @return フォント・ファミリ
	 */
	public int GetFace() {
		return face_;
	}

	/**
	 * フォント・ファミリを設定します。
	 * @param face フォント・ファミリ
	 */
	public void SetFace(int face) {
		face_ = face;
	}

	/**
	 * フォントの高さを返します。
	 * @return フォントの高さ（ドット単位）
	 */
	public int GetHeight() {
		return usedSize_;
	}

	/**
	 * フォントの幅を返します。
	 * @return フォントの幅（ドット単位）
	 */
	public float GetWidth() {
		// Width is estimated as half the pixel height, not measured.
		return usedSize_ / 2f;
	}

	/**
	 * 指定された文字列を、この Font で描画した場合に必要なドット幅を返します。
	 * @param text 指定の文字列
	 * @return ドット単位の幅（正数）
	 */
	public int StringWidth(string text) {
		return this.StringWidth(null, text);
	}
	
	/**
	 * 指定された文字列を、指定されたフォントで描画した場合に必要なドット幅を返します。
	 * @param text 指定の文字列
	 * @param font 計算のために適用するフォント
	 * @return ドット単位の幅（正数）
	 */
	public int StringWidth(TextFormat lf, string text) {
		return (int)RunOnUiThread(delegate() {
			// Returns 0 for null text or after Dispose. Text with '<' goes to the TextLayout path
			// when auto layout is on.
			if (text == null || guiStyle_==null) return 0;
			text = Language.TranslateText(text, true);
			if (Graphics.PeekAutoTextLayout() && text.IndexOf('<') != -1) {
				return this.StringWidth2(lf, text);
			}
			// The 0.01 absorbs float error before truncation, so 11.999 becomes 11 instead of
			// staying at 11.999, and 12.0 is kept as 12.
			return (int) (this.StringWidthF(lf, text) + 0.01);
		});
	}

	/**
	 * 指定された文字列を、この Font で描画した場合に必要なドット幅を返します。
	 * @param text 指定の文字列
	 * @return ドット単位の幅（正数）
	 */
	public float StringWidthF(string text) {
		return this.StringWidthF(null, text);
	}
	
	/**
	 * 指定された文字列を、指定されたフォントで描画した場合に必要なドット幅を返します。
	 * @param text 指定の文字列
	 * @param font 計算のために適用するフォント
	 * @return ドット単位の幅（正数）
	 */
	public float StringWidthF(TextFormat lf, string text) {
		return (float)RunOnUiThread(delegate() {
			if (text == null || this.guiStyle_==null) return 0f;
			if (!LT_DISABLE_TEXTLAYOUT) {
				text = Language.TranslateText(text, true);
			}
			if (Graphics.PeekAutoTextLayout() && text.IndexOf('<') != -1) {
				return this.StringWidthF2(lf, text);
			}

			int currentFontScale = -1;
			// Outside Japanese, a TextFormat size different from this font's size is applied for
			// the measurement. The old size_ is saved in currentFontScale and restored at the end.
			if (!Language.Japanese() && lf!=null && lf.GetFont()!=-1 && lf.GetFont() != this.GetSize()) {
				currentFontScale = this.GetSize();
				this.SetSize(lf.GetFont(), true);
			}
			// フォント倍率の自動設定
			if (lf == null || lf.GetFont()==-1) {
				// Without a TextFormat size, the automatic localize size may be applied
				// temporarily instead.
				if (IsNeedLocalizeScale()) {
					currentFontScale = this.GetSize();
					this.SetSize(GetLocalizeScale(), true);
				}
			}

			// フォントテクスチャの参照がクリアされている場合があるのを想定して、ここで毎回上書き
			this.UpdateGUIFont();

			int currentFontSize = this.guiStyle_.fontSize;
			float scale = IApplication.GetCurrentApp().GetScaleRatio(false);
			// DrawString と同様にユーザー指定のフォントサイズに画面スケール係数を乗じた値で文字列幅計算を行う
			// フォント倍率設定と画面スケールを組み合わせる
			this.guiStyle_.fontSize = (int)(this.guiStyle_.fontSize * scale / 100f + 0.001f);

			if (guiContents_ == null) {
				guiContents_ = new GUIContent();
			}
			// 文字列幅計算のため ' ' を '.' に置き換えます
			guiContents_.text = text.Replace(' ', '.');
			float x;
			if (useFontTexture_) {
				// The texture path measures through the native plugin at the percent from
				// GetFontTextureScale.
				int textureFontSize = (this.guiStyle_.fontSize * GetFontTextureScale()) / 100;
				x = (BririlinPlugin.GetFontTextureSize(text, textureFontSize).Width * 100f) / scale;
			} else {
				x = this.guiStyle_.CalcSize(guiContents_).x * 100 / scale;
			}
			// Restores the unscaled pixel size so the screen scale is not left applied to the
			// style.
			this.guiStyle_.fontSize = currentFontSize;

			if (currentFontScale!=-1) {
				this.SetSize(currentFontScale);
			}
			return x;
		});
	}

	/**
	 * 改行コンバート機能付き
	 */
	public int StringWidth2(string text) {
		return this.StringWidth2(null, text);
	}

	/**
	 * 改行コンバート機能付き
	 */
	public int StringWidth2(TextFormat lf, string text) {
		return (int)RunOnUiThread(delegate() {
			if (text == null || guiStyle_==null) return 0;
			return (int) (this.StringWidthF2(lf, text) + 0.01);
		});
	}

	/**
	 * 改行コンバート機能付き
	 */
	public float StringWidthF2(string text) {
		// This overload calls StringWidthF2, which uses TextLayout.
		return this.StringWidthF2(null, text);
	}

	/**
	 * 改行コンバート機能付き
	 */
	public float StringWidthF2(TextFormat lf, string text) {
		return (float)RunOnUiThread(delegate() {
			if (text == null || this.guiStyle_==null) return 0f;
			// Width measurement with layout markup is delegated to TextLayout, which receives this
			// font.
			return TextLayout.StringWidthF(lf, this, text);
		});
	}

        /**
         * Fontの不要なリソースを破棄。
	 * 独自フォントが残ったままになっている場合があったので、スタイルを破棄。
         */
	public void Dispose() {
		RunOnUiThread(delegate() {
			// After this, the measurement methods return 0. SetSize, SetStyle and Copy use
			// guiStyle_ without checking it.
			guiStyle_ = null;
		});
	}

	/**
	 * フォントを指定のフォントに置き換え
	 * @param font 置き換えるフォント
	 */
	public void Copy(Font font) {
		RunOnUiThread(delegate() {
			this.size_ = font.size_;
			this.style_ = font.style_;
			this.face_ = font.face_;
			this.usedSize_ = font.usedSize_;
			this.scale_ = font.scale_;

			this.fontScale_ = font.fontScale_;

			// Both this font and the source must still have their guiStyle_. The text color is
			// copied as well.
			this.guiStyle_.font = font.GetFont();
			this.guiStyle_.fontSize = font.guiStyle_.fontSize;
			this.guiStyle_.fontStyle = font.guiStyle_.fontStyle;
			this.guiStyle_.normal.textColor = font.guiStyle_.normal.textColor;
		});
	}

	/**
	 * 同値比較
	 * @param font
	 * @return 比値判定
	 */
	public bool Equals(Font font) {
		// Compares only face, requested size and style, not the percent scale, pixel size or font
		// asset.
		return this.face_ == font.face_
				&& this.size_ == font.size_
				&& this.style_ == font.style_;
	}

	/**
	 * カレントパーセンテージ（整数で）を設定する
	 */
	public void AdjustFontSize(float scaleRatio) {
		RunOnUiThread(delegate() {
			// The global percent is synced first so usedSize_ reflects it. Multiplying by scale_
			// and then dividing by it leaves fontSize at usedSize_; for example 24 * 1.5 / 1.5 +
			// 0.01 gives 24.
			UpdateFontScale();
			scale_ = scaleRatio / 100.0f;
			float s = usedSize_ * scale_;
			guiStyle_.fontSize = (int) (s / scale_ +0.01);
		});
	}

	/* 改行位置補正を使用する環境かどうか */
	internal bool IsNeedLocalizeScale() {
		// The top entry of the pushed stack decides; when the stack is empty,
		// Config.LOCALIZE_FONT_SCALE decides. A lock, Japanese, or a pixel height below 6 turns
		// the adjustment off either way.
		bool f = localizeSettingCount_ <= 0 ? Config.LOCALIZE_FONT_SCALE : localizeSettingStack_[localizeSettingCount_-1];
		return f && !localizeSettingLock_ && !Language.Japanese() && usedSize_ >= 6;
	}

	/**
	 * 改行位置補正を使用した場合のフォント倍率
	 */
	internal int GetLocalizeScale() {
		// 23px -> 19px
		return (int) (usedSize_ * 0.83f + 0.1f);
	}

	/**
	 * 改行位置補正機能のON/OFFを指定できないように
	 */
	internal static void LockLocalizeSetting() {
		localizeSettingLock_ = true;
	}

	/**
	 * 改行位置補正機能のON/OFFを指定できるように
	 */
	internal static void UnlockLocalizeSetting() {
		localizeSettingLock_ = false;
	}

	/**
	 * 改行位置補正機能のON/OFFを積む
	 */
	public static void PushLocalizeSetting(bool scale) {
		// The list grows only when the count reaches its length. Slots freed by a pop are
		// overwritten on the next push.
		if (localizeSettingCount_ >= localizeSettingStack_.Count) {
			localizeSettingStack_.Add(true);
		}
		localizeSettingStack_[localizeSettingCount_] = scale;
		localizeSettingCount_++;
	}

	/**
	 * 改行位置補正機能のON/OFFを戻す
	 */
	public static void PopLocalizeSetting() {
		// A pop on an empty stack is ignored, so extra pops cannot make the count negative.
		if (localizeSettingCount_ <= 0) return;
		localizeSettingCount_--;
	}

	/**
	 * 情報を初期化
	 */
	internal static void ClearLocalizeSettings() {
		// Only the count is reset; the list keeps its capacity for later pushes.
		localizeSettingCount_ = 0;
	}

	/**
	 * フォント倍率（整数 %）を設定する
	 */
	internal static void SetScale(int scale) {
		requestFontScale_ = scale;
	}

	/**
	 * フォント表示位置補正を指定する
	 */
	internal static void SetOffset(float offset) {
		requestFontOffset_ = offset;
	}

	/**
	 * フォント倍率を反映する
	 */
	private void UpdateFontScale() {
		// Does nothing unless the global percent has changed since the last sync. Otherwise
		// SetSize recomputes the pixel height from size_.
		if (requestFontScale_ == fontScale_) return;

		fontScale_ = requestFontScale_;
		this.SetSize(this.GetSize());
	}

	public float GetOffset() {
		// The global offset is scaled by this font's percent. Example: offset 2 at 150 gives 3.
		return requestFontOffset_ * fontScale_ / 100f;
	}

	/**
	 * UI スレッドで指定された処理を実行します。
	 */
	private static object RunOnUiThread(IApplication.UIMethod start) {
		// Returns whatever the delegate returned, which the measurement methods then cast to int
		// or float.
		return IApplication.GetCurrentApp().RunOnUiThread(start, true);
	}

	/**
	 * UI スレッドで指定された処理を実行します。
	 */
	private static void RunOnUiThread(ThreadStart start) {
		IApplication.GetCurrentApp().RunOnUiThread(start, true);
	}

	internal static int GetFontTextureScale() {
		// Percent applied to the font size for texture measurement: 75 in the editor, 100
		// otherwise.
		if (Config.UNITY_EDITOR) {
			return 75;
		}
		return 100;
	}
	
}

}
