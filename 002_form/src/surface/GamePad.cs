/*
 * Draws the on-screen touch pad around the game view and turns touches on it into key presses,
 * mode changes and debug toggles. Each frame, Draw paints background strips into the gaps above
 * and below the game surface, then calls AddTouch for each visible button. AddTouch draws the
 * button sprite and its label, and registers a TouchComponent with the button's hit rectangle.
 * Touches on those components return through OnTouchEvent, which dispatches on component id and
 * event type, then asks TouchEffectManager for a glow effect. Sprite and hit data come from the
 * TEXTURES and COMPONENTS tables, in base-image units that are scaled to the loaded images, so
 * Load must fill images_ before the first Draw.
 */
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using System;
using System.Collections.Generic;
using JSystem = java.lang.JSystem;
using StringEx = java.lang.StringEx;

namespace surface
{
    /// <summary>
    /// GamePad描画を司るクラス
    /// </summary>
    public class GamePad : SurfaceBase
    {
        /// <summary>
        /// GamePad唯一のインスタンス
        /// </summary>
        internal static GamePad instance_;

        /// <summary>
        /// アプリの参照
        /// </summary>
        internal IApplication app_;
        /// <summary>
        /// キャンバスの参照
        /// </summary>
        internal Canvas canvas_;
        /// <summary>
        /// タッチエフェクトマネージャの参照
        /// </summary>
        internal TouchEffectManager effMan_;

        /// <summary>
        /// パッド資源描画用テクスチャ
        /// </summary>
        internal static Image[] images_;
        /// <summary>
        /// Load reads these files in this order. Each position here is the T_IMG value used in
        /// TEXTURES and the index into IMAGE_WIDTH.
        /// </summary>
        internal static readonly String[] FILENAMES = { "keypad01.png", "keypad02.png" };
        /// <summary>
        /// パッド資源の基本画像幅(このサイズを基準として拡大率を算出する)
        /// </summary>
        internal static readonly int[] IMAGE_WIDTH = { 480, 320 };
        /// <summary>
        /// 通常背景描画
        /// </summary>
        internal const int TEX_BG_HIDE1 = 0;
        /// <summary>
        /// オーバーラップモード上部背景
        /// </summary>
        internal const int TEX_BG_HIDE2_TOP = 1;
        /// <summary>
        /// オーバーラップモード下部背景
        /// </summary>
        internal const int TEX_BG_HIDE2_BOTTOM = 2;
        /// <summary>
        /// フルサイズのボタン描画
        /// </summary>
        internal const int TEX_BUTTON = 3;
        /// <summary>
        /// フルサイズのボタン光彩描画
        /// </summary>
        internal const int TEX_BUTTON_L = 4;
        /// <summary>
        /// フルサイズのボタン押された状態の描画
        /// </summary>
        internal const int TEX_BUTTON_H = 5;
        /// <summary>
        /// 小サイズのボタン描画
        /// </summary>
        internal const int TEX_SBUTTON = 6;
        /// <summary>
        /// 小サイズのボタン光彩描画
        /// </summary>
        internal const int TEX_SBUTTON_L = 7;
        /// <summary>
        /// 小サイズのボタン押された状態の描画
        /// </summary>
        internal const int TEX_SBUTTON_H = 8;
        /// <summary>
        /// ロゴ
        /// </summary>
        internal const int TEX_BRIRILIN1 = 9;
        /// <summary>
        /// Second logo frame. AddTouch alternates it with TEX_BRIRILIN1 on the web button.
        /// </summary>
        internal const int TEX_BRIRILIN2 = 10;
        /// <summary>
        /// 著作権表記
        /// </summary>
        internal const int TEX_COPYLIGHT = 11;
        internal const int TEX_COPYLIGHT_EN = 12;
        /// <summary>
        /// パッドモード切替ボタン
        /// </summary>
        internal const int TEX_PAD_ON = 13;
        /// <summary>
        /// Icon drawn on the ID_PAD_OFF button, just as TEX_PAD_ON is drawn on ID_PAD_ON.
        /// </summary>
        internal const int TEX_PAD_OFF = 14;
        /// <summary>
        /// ソフトキーのエフェクト(プレーンモードではない場合)
        /// </summary>
        internal const int TEX_SOFT1_FRAME = 15;
        /// <summary>
        /// Frame drawn at the bottom right in overlap and race modes; TEX_SOFT1_FRAME is drawn at
        /// the bottom left.
        /// </summary>
        internal const int TEX_SOFT2_FRAME = 16;

        //テクスチャ配列定数
        /// <summary>
        /// 画像IDのインデックス
        /// </summary>
        internal const int T_IMG = 0;
        /// <summary>
        /// X座標
        /// </summary>
        internal const int T_X = 1;
        /// <summary>
        /// Y座標
        /// </summary>
        internal const int T_Y = 2;
        /// <summary>
        /// ソース画像Ｘ座標
        /// </summary>
        internal const int T_U = 3;
        /// <summary>
        /// ソース画像Ｙ座標
        /// </summary>
        internal const int T_V = 4;
        /// <summary>
        /// ソース画像幅
        /// </summary>
        internal const int T_W = 5;
        /// <summary>
        /// ソース画像高さ
        /// </summary>
        internal const int T_H = 6;


        /// <summary>
        /// ソフトキー1
        /// </summary>
        internal const int ID_SOFT1 = 0;
        /// <summary>
        /// ソフトキー2
        /// </summary>
        internal const int ID_SOFT2 = 1;
        /// <summary>
        /// ソフトキー3
        /// </summary>
        internal const int ID_SOFT3 = 2;
        /// <summary>
        /// ソフトキー4
        /// </summary>
        internal const int ID_SOFT4 = 3;
        /// <summary>
        /// ソフトキー中央
        /// </summary>
        internal const int ID_SOFTM = 4;
        /// <summary>
        /// Web Site
        /// </summary>
        internal const int ID_WEB = 5;
        /// <summary>
        /// デバッグ
        /// </summary>
        internal const int ID_DEBUG = 6;
        /// <summary>
        /// カーソルスキップ
        /// </summary>
        internal const int ID_SKIP = 7;
        /// <summary>
        /// ダイアログ送りモード
        /// </summary>
        internal const int ID_DIALOG = 8;
        /// <summary>
        /// 当たり判定表示
        /// </summary>
        internal const int ID_HITTEST = 9;
        /// <summary>
        /// ポーズモードでスロー表示
        /// </summary>
        internal const int ID_SLOW = 10;
        /// <summary>
        /// オプション
        /// </summary>
        internal const int ID_OPTION = 11;
        /// <summary>
        /// パッドの左右モード切替
        /// </summary>
        internal const int ID_LAYOUT = 12;
        /// <summary>
        /// 一時停止
        /// </summary>
        internal const int ID_PAUSE = 13;
        /// <summary>
        /// 強制キャプチャ
        /// </summary>
        internal const int ID_CAPTCHA = 14;
        /// <summary>
        /// タッチパッドの表示非表示切替
        /// </summary>
        internal const int ID_HIDE = 15;
        /// <summary>
        /// テキスト表示
        /// </summary>
        internal const int ID_TEXTRECT = 16;
        /// <summary>
        /// パッドONボタン
        /// </summary>
        internal const int ID_PAD_ON = 17;
        /// <summary>
        /// パッドOFFボタン
        /// </summary>
        internal const int ID_PAD_OFF = 18;
        /// <summary>
        /// 翻訳
        /// </summary>
        internal const int ID_TRANSLATE = 19;

        //座標配列定数
        /// <summary>
        /// パッドの左方向移動量
        /// </summary>
        internal const int C_L = 0;
        /// <summary>
        /// パッドの右方向移動量
        /// </summary>
        internal const int C_R = 1;
        /// <summary>
        /// パッドの上方向移動量
        /// </summary>
        internal const int C_T = 2;
        /// <summary>
        /// パッドの下方向移動量
        /// </summary>
        internal const int C_B = 3;
        /// <summary>
        /// 描画に使用するテクスチャの番号(TEXTURE配列内のインデックス)
        /// </summary>
        internal const int C_TEX = 4;
        /// <summary>
        /// ボタンが押された時に重ねて表示するテクスチャの番号(TEXTUREインデックス)
        /// -1の場合は重ねて表示しない
        /// </summary>
        internal const int C_TEX_ON = 5;
        /// <summary>
        /// ボタンが非表示の時のテクスチャインデックス
        /// </summary>
        internal const int C_TEX_HIDE = 6;

        /// <summary>
        /// Rows are indexed by the TEX_ constants and read with the T_ constants: source image, a
        /// draw offset added to the requested position, then the source rectangle in units of that
        /// image's IMAGE_WIDTH base. For example, TEX_BUTTON_L is drawn 5 left of and 7 above the
        /// button position, from source (75, 0, 81, 47), so it overhangs the 73 by 37 TEX_BUTTON.
        /// Rows with image 1 come from keypad02.png and the rest from keypad01.png.
        /// </summary>
        internal static readonly int[][] TEXTURES = new[]
	{
		//0
		new int[] {1, 0, 0, 0, 0, 320, 65},//TEX_BG_HIDE1
		new int[] {1, 0, 0, 0, 67, 320, 50},//TEX_BG_HIDE2_TOP
		new int[] {1, 0, 0, 0, 118, 320, 90},//TEX_BG_HIDE2_BOTTOM
		new int[] {0, 0, 0, 1, 0, 73, 37},//TEX_BUTTON
		new int[] {0, -5, -7, 75, 0, 81, 47},//TEX_BUTTON_L
		//5
		new int[] {0, -1, 1, 237, 0, 73, 34},//TEX_BUTTON_H
		new int[] {0, 0, 0, 0, 37, 38, 20},//TEX_SBUTTON
		new int[] {0, -5, -2, 320, 69, 41, 22},//TEX_SBUTTON_L
		new int[] {0, -1, 0, 237, 35, 37, 17},//TEX_SBUTTON_H
		new int[] {0, 0, 0, 432, 13, 21, 19},//TEX_BRIRILIN1
		//10
		new int[] {0, 0, 0, 454, 13, 20, 19},//TEX_BRIRILIN2
		new int[] {0, 0, 0, 432, 0, 52, 12},//TEX_COPYLIGHT
		new int[] {0, 0, 0, 432, 53, 52, 12},//TEX_COPYLIGHT_EN
		new int[] {0, 0, 0, 432, 65, 22, 12},//TEX_PAD_ON
		new int[] {0, 0, 0, 453, 65, 22, 12},//TEX_PAD_OFF
		//15
		new int[] {1, -1, 0, 320, 0, 85, 46},//TEX_SOFT1_FRAME
		new int[] {1, 1, 0, 320, 46, 85, 46},//TEX_SOFT2_FRAME
	};
        /// <summary>
        /// Rows are indexed by the ID_ constants and read with the C_ constants. The first four
        /// values widen (positive) or narrow (negative) the touch rectangle on each side of the
        /// glow texture. The last three pick the normal, glow and hidden textures. Row order must
        /// match the ID_ values, because AddTouch and OnTouchEvent look rows up directly by id.
        /// </summary>
        internal static readonly int[][] COMPONENTS = new[]
	{
		//L ,R, T,B, TEX,TEX_ON,TEX_HIDE
		new int[] { 10, -7,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_SOFT1
		new int[] { -6,10,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_SOFT2
		new int[] { 10,-7,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_SOFT3
		new int[] { -6,10,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_SOFT4
		new int[] { 10,10,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_SOFTM
		new int[] { 10,-7,10,10,TEX_BUTTON,TEX_BUTTON_L,TEX_BUTTON_H },//ID_WEB
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_DEBUG
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_SKIP
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_DIALOG
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_HITTEST
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_SLOW
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_OPTION
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_LAYOUT
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_PAUSE
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_CAPTCHA
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_HIDE
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_TEXTRECT
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_PAD_ON
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_PAD_OFF
		new int[] { 1,1,0,0,TEX_SBUTTON,TEX_SBUTTON_L,TEX_SBUTTON_H },//ID_TRANSLATE
	};

        /// <summary>
        /// パッドのフォントサイズ
        /// </summary>
        internal Font font_;

        /// <summary>
        /// タッチ範囲の表示 用フラグ
        /// </summary>
        internal bool visibleTouchRange_;

        /// <summary>
        /// ウェブボタンが押下された時間(押下中にのみ値が入る)
        /// </summary>
        internal long webTouchBegin_;
        /// <summary>
        /// 終了ボタンが押下された時間
        /// </summary>
        internal long exitTouchBegin_;

        /// <summary>
        /// デバッグ用の各種ボタンを隠すか
        /// </summary>
        internal bool hideDebugButton_;


        /// <summary>
        /// PAD ONボタン押下開始時間
        /// </summary>
        internal long padTouchBegin_;

        /// <summary>
        /// オプションボタンの表示ページ
        /// </summary>
        internal int optionPage_;
        /// <summary>
        /// オプションページの最大値
        /// </summary>
        internal int optionPageMax_ = 2;

        /// <summary>
        /// 左右ボタンの高さを同じにしたいモード時に用いる左右ボタンのレイアウト用サイズ
        /// </summary>
        internal int layoutMode_;

        /// <summary>
        /// タッチパッド非表示フラグ
        /// </summary>
        internal bool hide_;

        /// <summary>
        /// フルモード
        /// </summary>
        public const int MODE_FULL = 0;
        /// <summary>
        /// フルモードの高さ
        /// </summary>
        public static int SIZE_FULL = 160;
        /// <summary>
        /// プレーンモード
        /// </summary>
        public const int MODE_PLAIN = 1;
        /// <summary>
        /// プレーンモードの高さ
        /// </summary>
        public static int SIZE_PLAIN = 65;
        /// <summary>
        /// プレーンモードの最低サイズ
        /// </summary>
        public static int SIZE_PLAIN_MIN = 40;
        /// <summary>
        /// オーバーラップモード
        /// </summary>
        public const int MODE_OVERLAP = 2;
        /// <summary>
        /// レースゲーム用モード
        /// </summary>
        public const int MODE_RACE = 3;
        /// <summary>
        /// 非表示
        /// </summary>
        public const int MODE_HIDE = 4;


        /// <summary>
        /// 現在のモード
        /// </summary>
        internal int mode_;

        #region コンストラクタ

        /// <summary>
        /// インスタンスを作成する。
        /// 外部クラスから直接呼び出すことはできない。
        /// </summary>
        private GamePad()
        {
            // The constructor reads the current application, canvas and effect manager, so all
            // three must be available when GetInstance is first called.
            app_ = IApplication.GetCurrentApp();
            canvas_ = Canvas.GetInstance();
            effMan_ = TouchEffectManager.GetInstance();

            //画面の拡大率、sizeは320*240の元のサイズ
            float ratio = app_.GetScaleRatio(true);
            // The pad scale comes from the app's scale for a 240-high view, applied to a 320-wide
            // pad. For example, an app ratio of 200 gives sizePad 480 and a pad scale of 480 * 100
            // / 320 = 150, which is three quarters of the app ratio.
            float sizePad = 240f * ratio / 100;
            float sizeWidth = 320;
            SetScaleRatio(((sizePad) * 100) / sizeWidth);

            // The size is set once here and reused by Draw through g.SetFont. Small buttons in
            // AddTouch push the current font at size 8 instead.
            font_ = new Font();
            font_.SetSize(14, true);

            // Starts in MODE_PLAIN. The pad on/off buttons in OnTouchEvent later switch between
            // MODE_PLAIN and MODE_FULL.
            mode_ = 1;
        }
        #endregion

        /// <summary>
        /// ゲームパッドの画像系リソースのロードを行う
        /// </summary>
        /// <param name="jar">リソースを含むJarInflaterオブジェクト</param>
        public static void Load(JarInflater jar)
        {
            try
            {
                // One slot per file name. A file that the jar reports with size -1 is skipped, and
                // its slot stays null.
                images_ = new Image[FILENAMES.Length];

                for (int i = 0; i < FILENAMES.Length; i++)
                {
                    if (jar.GetSize(FILENAMES[i]) != -1)
                    {
                        images_[i] = Image.Load(jar.GetData(FILENAMES[i]));
                        images_[i].SetName(FILENAMES[i]);
                    }
                }

                // The width of keypad01.png picks the base widths. For widths 384, 512, 576 or 768
                // the defaults 480 and 320 stay; for any other width both are replaced with 484
                // and 405. These bases divide the real image width in DrawScaledImage and
                // OnTouchEvent, so they set how TEXTURES coordinates map to pixels. Nothing in
                // this class sets them back.
                int imageWidth = images_[0].GetWidth();
                if (imageWidth != 384
                    && imageWidth != 512
                    && imageWidth != 576
                    && imageWidth != 768)
                {
                    IMAGE_WIDTH[0] = 484;
                    IMAGE_WIDTH[1] = 405;
                }
            }
            catch (Exception e)
            {
            }
        }

        #region Singleton
        /// <summary>
        /// 唯一のObjectを返す
        /// </summary>
        /// <returns>オブジェクト</returns>
        public static GamePad GetInstance()
        {
            // Created on the first call and reused afterwards.
            if (instance_ == null)
            {
                instance_ = new GamePad();
            }
            return instance_;
        }
        #endregion

        public int GetMode()
        {
            return mode_;
        }
        /// <summary>
        /// Stores the value without checking it. Draw draws nothing for MODE_HIDE, and for
        /// MODE_FULL only the top background strip.
        /// </summary>
        public void SetMode(int mode)
        {
            mode_ = mode;
        }
        public override bool IsGameSurface()
        {
            return false;
        }

        /// <summary>
        /// タッチコンポーネントの登録を行う
        /// </summary>
        /// <param name="g">描画先</param>
        /// <param name="x">タッチ範囲の左上X座標</param>
        /// <param name="y">タッチ範囲の左上Y座標</param>
        /// <param name="id">タッチコンポーネントのID</param>
        private void AddTouch(Graphics g, float x, float y, int id)
        {
            // Shorthand with value 0 and the button enabled. Draw uses it for debug buttons that
            // carry no key value.
            AddTouch(g, x, y, id, 0);
        }
        /// <summary>
        /// Shorthand that keeps the button enabled.
        /// </summary>
        private void AddTouch(Graphics g, float x, float y, int id, int value)
        {
            AddTouch(g, x, y, id, value, true);
        }
        /// <summary>
        /// Draws one button when g is non-null. When the button is enabled and has a glow texture,
        /// it also registers the touch rectangle; with g null, only registration happens. The value
        /// parameter is stored on the TouchComponent, and OnTouchEvent hands it to the Canvas key
        /// calls.
        /// </summary>
        private void AddTouch(Graphics g, float x, float y, int id, int value, bool enable)
        {


            // comp[C_TEX] picks the normal texture. tex is used for the label layout, then
            // reassigned to the glow texture to size the hit rectangle.
            int[] comp = COMPONENTS[id];
            int[] tex = TEXTURES[comp[C_TEX]];
            int texIndex = comp[C_TEX];


            //一部の描画タイプでは原点をゼロにする必要がある
            int ox = 0, oy = 0;
            // The graphics origin is folded into x and y and reset to zero, so the hit rectangle
            // and paint position are absolute. The finally block restores the origin even if
            // drawing throws.
            if (g != null)
            {
                ox = g.GetOriginX(); oy = g.GetOriginY();
                x += ox; y += oy;
                g.SetOrigin(0, 0);
            }
            try
            {

                if (g != null)
                {


                    if (enable)
                    {//キーボタン表示


                        // The glow overlay is drawn over the normal texture only while
                        // CheckFirstTouch reports this id and the component defines a glow
                        // texture.
                        DrawImage(g, x, y, texIndex);
                        if (CheckFirstTouch(id))
                        {
                            if (comp[C_TEX_ON] != -1)
                            {
                                DrawImage(g, x, y, comp[C_TEX_ON]);
                            }
                        }

                        // Label strings take the form "text|textColour|backgroundColour", with
                        // each colour as r,g,b or r,g,b,a. An empty part, as in
                        // "skip||0,255,0,64", leaves that colour at its default.
                        String label = null;//描画するラベル文字列

                        if (id == ID_SOFT1 || id == ID_WEB)
                        {
                            // The web button shows the left soft label, as ID_SOFT1 does. Draw
                            // puts ID_WEB in place of ID_SOFT1 when that label matches WEB_NAMES.
                            label = canvas_.GetSoftLabelL();
                        }
                        else if (id == ID_SOFT2)
                        {
                            label = canvas_.GetSoftLabelR();
                        }
                        else if (id == ID_SOFT3)
                        {
                            label = canvas_.GetSoftLabel(2);
                        }
                        else if (id == ID_SOFT4)
                        {
                            label = canvas_.GetSoftLabel(3);
                        }
                        else if (id == ID_DEBUG)
                        {
                            label = "debug|200,0,0";
                        }
                        else if (id == ID_SKIP)
                        {
                            label = "skip||0,255,0,64";
                        }
                        else if (id == ID_DIALOG)
                        {
                            label = "dialog||0,255,0,64";
                        }
                        else if (id == ID_HITTEST)
                        {
                            label = "hittest";
                        }
                        else if (id == ID_SLOW)
                        {
                            label = "slow|128,0,128|0,255,0,64";
                        }
                        else if (id == ID_OPTION)
                        {
                            //現在値を確実に描画するためキャッシュする
                            if (optionCachePage_ != optionPage_)
                            {
                                // Rebuilt only when the page differs from the cached page;
                                // optionCachePage_ starts at -1, so the first draw always builds
                                // it. For page 0 with optionPageMax_ 2, the label is "1 /
                                // 2|255,255,255|200,0,0,128": white text over a half-alpha 200,0,0
                                // background.
                                optionCacheLabel_ = (optionPage_ + 1)
                                    + " / " + optionPageMax_ + "|255,255,255|200,0,0,128";
                            }
                            optionCachePage_ = optionPage_;
                            label = optionCacheLabel_;
                        }
                        else if (id == ID_LAYOUT)
                        {
                            label = "layout";
                        }
                        else if (id == ID_PAUSE)
                        {
                            // Shows "play" while FormManager reports pause and "pause" otherwise.
                            // OnTouchEvent toggles the pause on this button.
                            label = form.FormManager.GetInstance().IsPause() ? "play" : "pause";
                        }
                        else if (id == ID_CAPTCHA)
                        {
                            label = "captcha";
                        }
                        else if (id == ID_HIDE)
                        {
                            label = "hide";
                        }
                        else if (id == ID_TEXTRECT)
                        {
                            label = "text";
                        }
                        else if (id == ID_TRANSLATE)
                        {
                            label = "localize";
                        }
                        else if (id == ID_SOFTM)
                        {
                            // The centre button shows the third soft label, or the fourth when the
                            // third is null. Draw uses this button only when exactly one of the
                            // two exists.
                            label = canvas_.GetSoftLabel(2);
                            if (label == null)
                            {
                                label = canvas_.GetSoftLabel(3);
                            }
                        }
                        // The pad on/off buttons draw an icon 10 right and 4 down inside the
                        // button. Neither id sets a text label.
                        if (id == ID_PAD_ON)
                        {
                            DrawImage(g, x + 10, y + 4, TEX_PAD_ON);
                        }
                        else if (id == ID_PAD_OFF)
                        {
                            DrawImage(g, x + 10, y + 4, TEX_PAD_OFF);
                        }

                        if (label != null)
                        {//ソフトラベル描画

                            object[] cache = null;//キャッシュデータ
                            // Parsed results are stored per full label string, so each distinct
                            // string is split and its colours computed only once. Because the
                            // option label contains the page number, each page adds its own entry.
                            if (!dicLabels_.TryGetValue(label, out cache))
                            {
                                //キャッシュが無かった場合は新規に作成する
                                String[] split = label.Split('|');
                                String[][] splitChild = new String[split.Length][];
                                // Segment 1 goes to col[0] (text colour) and segment 2 to col[1]
                                // (background colour).
                                int[] col = new int[2];
                                for (int i = 0; i < splitChild.Length; i++)
                                {
                                    splitChild[i] = split[i].Split(',');
                                    // Segment 0 is the text and is not parsed. A colour segment
                                    // with other than three or four numbers leaves its colour at
                                    // 0.
                                    if (i > 0)
                                    {
                                        if (splitChild[i].Length == 3)
                                        {
                                            col[i - 1] = Graphics.GetColorOfRGB(int.Parse(splitChild[i][0]),
                                                    int.Parse(splitChild[i][1]),
                                                    int.Parse(splitChild[i][2]));
                                        }
                                        else if (splitChild[i].Length == 4)
                                        {
                                            col[i - 1] = Graphics.GetColorOfRGB(int.Parse(splitChild[i][0]),
                                                    int.Parse(splitChild[i][1]),
                                                    int.Parse(splitChild[i][2]),
                                                    int.Parse(splitChild[i][3]));
                                        }
                                    }
                                }
                                dicLabels_[label] = cache = new object[] { splitChild, col };
                            }
                            String[][] splitChild2 = (String[][])cache[0];
                            int[] col2 = (int[])cache[1];


                            //ラベル文字
                            label = splitChild2[0][0];

                            //色
                            int labelCol = Graphics.GetColorOfRGB(0, 0, 0);
                            // Only a colour greater than zero replaces the black default, so a
                            // zero colour counts as unspecified.
                            if (0 < col2.Length && col2[0] > 0)
                            {//文字色指定がある
                                labelCol = col2[0];
                            }
                            if (1 < col2.Length && col2[1] > 0)
                            {//地色が指定されている

                                // The background fill is skipped while the glow is shown, so it
                                // cannot cover the glow overlay.
                                if (!CheckFirstTouch(id) || comp[C_TEX_ON] == -1)
                                {//タッチしていない または 光彩が無い場合のみ地色を描画する

                                    g.SetColor(col2[1]);
                                    // Fills inside the button outline, one unit in from the
                                    // texture's offset corner and three units narrower and shorter
                                    // than its source size. For TEX_BUTTON this is a 70 by 34
                                    // rectangle at (x+1, y+1).
                                    g.FillRect(x + tex[T_X] + 1, y + tex[T_Y] + 1, tex[T_W] - 3, tex[T_H] - 3);
                                }
                            }

                            //ラベル描画Ｘ座標
                            float fX = x + (tex[T_W] + tex[T_X]) / 2f - 1;
                            //ラベル描画Ｙ座標
                            float fY = y + (tex[T_H] + tex[T_Y]) / 2f - 1;

                            if (id == ID_WEB)
                            {

                                // Linear filtering is turned on only for the logo, and the
                                // previous setting is restored straight after.
                                bool backup = canvas_.IsLinearFilterEnable();
                                canvas_.SetLinearFilterEnable(true);
                                // The logo switches frames every 400 ms of an 800 ms cycle, based
                                // on the current time in milliseconds.
                                DrawImage(g, fX - 27, fY - 10, (JSystem.CurrentTimeMillis() % 800) < 400 ? TEX_BRIRILIN1 : TEX_BRIRILIN2);
                                canvas_.SetLinearFilterEnable(backup);
                                // Moves the text centre right to leave room for the logo drawn to
                                // its left.
                                fX += 12;//文字の中心がずれてしまうので
                            }
                            // Small buttons push the current font after setting its size to 8. The
                            // matching PopFont below runs under the same test, which keeps the
                            // font stack balanced.
                            if (comp[C_TEX] == TEX_SBUTTON)
                            {
                                Font sfont = g.GetFont();
                                sfont.SetSize(8, true);
                                g.PushFont(sfont);
                            }

                            //ラベル文字
                            g.SetColor(labelCol);
                            // The text passes through Language.TranslateSoftLabel before drawing,
                            // so the cache key stays the untranslated string.
                            g.DrawText(Language.TranslateSoftLabel(label), fX - 30, fY, 60, 34);

                            if (comp[C_TEX] == TEX_SBUTTON)
                            {
                                g.PopFont();
                            }


                        }

                    }
                    else
                    {
                        //ボタン非表示では、表示する壁がないのでソフトラベルだけは描画する
                        if (id != ID_SOFTM || mode_ != MODE_FULL)
                        {
                            // A disabled button is drawn with its hidden texture, except the
                            // centre button in MODE_FULL. The third, fourth and centre soft keys
                            // draw it only while their soft label exists.
                            bool enableHideOverWrite = comp[C_TEX_HIDE] != -1;
                            if (enableHideOverWrite)
                            {
                                if (id == ID_SOFT3)
                                {
                                    enableHideOverWrite = canvas_.GetSoftLabel(2) != null;
                                }
                                else if (id == ID_SOFT4)
                                {
                                    enableHideOverWrite = canvas_.GetSoftLabel(3) != null;
                                }
                                else if (id == ID_SOFTM)
                                {
                                    enableHideOverWrite = canvas_.GetSoftLabel(2) != null
                                            || canvas_.GetSoftLabel(3) != null;
                                }
                            }
                            if (enableHideOverWrite)
                            {
                                DrawImage(g, x, y, comp[C_TEX_HIDE]);
                            }
                        }
                    }
                }

                // Registration needs an enabled button with a glow texture. The hit rectangle is
                // based on the glow texture, not the normal one.
                if (enable && comp[C_TEX_ON] != -1)
                {//タッチコンポーネント登録
                    //タッチコンポーネントを追加する

                    //タッチ判定幅及びタッチ座標
                    tex = TEXTURES[comp[C_TEX_ON]];
                    // For ID_SOFT1 with TEX_BUTTON_L (offset -5,-7, size 81 by 47, margins L 10, R
                    // -7, T 10, B 10): width 81 + 10 - 7 + 5 = 89, height 47 + 20 + 7 = 74, left x
                    // - 15, top y - 17.
                    float width = tex[T_W] + comp[C_L] + comp[C_R] - tex[T_X];//判定幅
                    float height = tex[T_H] + comp[C_T] + comp[C_B] - tex[T_Y];//判定高さ
                    float left = x - comp[C_L] + tex[T_X];//タッチ範囲は光彩範囲にあわせて移動する
                    float top = y - comp[C_T] + tex[T_Y];//タッチ範囲は光彩範囲にあわせて移動する


                    //オプション作成
                    TouchOption tp = null;
                    // ID_DIALOG always, and ID_SKIP only in mode 0 (MODE_FULL), get
                    // TouchOption.Create(1). Every other button gets the default option.
                    if (id == ID_DIALOG)
                    {
                        tp = TouchOption.Create(1);
                    }
                    if (id == ID_SKIP && mode_ == 0)
                    {
                        tp = TouchOption.Create(1);
                    }
                    if (tp == null)
                    {
                        tp = TouchOption.Create();
                    }
                    //マルチタップを禁止する
                    if (mode_ != MODE_OVERLAP && mode_ != MODE_RACE)
                    {
                        // The value 2 is ORed into the option flags in every mode except
                        // MODE_OVERLAP and MODE_RACE.
                        tp.Flag(tp.flag | 2);
                    }

                    String sofLabelR = canvas_.GetSoftLabelR();
                    FormBase frmTop = form.FormManager.GetInstance().GetTopForm();

                    if (mode_ == MODE_OVERLAP || mode_ == MODE_RACE)
                    {
                        // In overlap and race modes, when the top form's id is 5 or 4 and the
                        // right soft label equals AppData.softLabels_[3], that key's hit area
                        // grows 10 to the left and 30 upwards.
                        if (id == ID_SOFT2 && sofLabelR.Equals(AppData.softLabels_[3]))
                        {
                            if (frmTop.GetId() == 5 || frmTop.GetId() == 4)
                            {
                                //シナリオセレクトのときだけ
                                left -= 10; width += 10;
                                top -= 30; height += 30;
                            }
                        }
                    }

                    // With the same label on the top form with id 6, the right soft key's hit area
                    // loses its leftmost 30 units.
                    if (id == ID_SOFT2 && sofLabelR.Equals(AppData.softLabels_[3])
                            && frmTop.GetId() == 6)
                    {
                        //キーコンフィグ画面での、終了ボタンでは当たり判定を移動する
                        left += 30; width -= 30;
                    }



                    //実際のタッチ当たり判定を作成する
                    TouchComponent touchComp = AddTouchComponent(id, (int)left, (int)top, (int)width, (int)height, value, tp);

                    // The paint position is recorded only when AddTouchComponent returns a
                    // component. OnTouchEvent uses it to place the glow effect.
                    if (touchComp != null)
                    {
                        //タッチエフェクト描画リクエスト用
                        touchComp.SetPaint((int)x, (int)y);
                    }

                }


            }
            finally
            {
                if (g != null)
                {
                    // Restores the origin that was read on entry.
                    g.SetOrigin(ox, oy);
                }
            }

        }

        /// <summary>
        /// タッチコンポーネントのイベント処理
        /// </summary>
        /// <param name="evt">処理するイベント</param>
        protected override void OnTouchEvent(TouchEvent evt)
        {
            // The component id chooses the action, and comp.value is the key code passed to
            // Canvas. Each case below tests the event type by its number.
            TouchComponent comp = evt.component;
            form.FormManager mgr = form.FormManager.GetInstance();
            FormBase frm = null;
            int id = evt.component.id;
            int type = evt.type;

            switch (id)
            {
                case ID_SKIP:
                    // The key is pressed on type 0. It is also pressed on type 13 when it is not
                    // already down and this id still holds the first touch, so a later type 13
                    // re-presses a key that was released.
                    if (type == 0 || (type == 13
                            && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id)))
                    {
                        canvas_.KeyDown(comp.value, true);
                    }
                    // Type 6 or 10 releases the key, which KeyDown left held.
                    if (type == 6 || type == 10)
                    {//レイアウトから外れた
                        //onKeyで押されたままにしているのでタッチがずれたら離す必要がある
                        canvas_.KeyUp(comp.value);
                    }
                    break;
                // Same press and release handling as ID_SKIP, using this component's key value.
                case ID_DIALOG:
                    if (type == 0 || (type == 13
                            && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id)))
                    {
                        canvas_.KeyDown(comp.value, true);
                    }
                    if (type == 6 || type == 10)
                    {//レイアウトから外れた
                     //onKeyで押されたままにしているのでタッチがずれたら離す必要がある
                        canvas_.KeyUp(comp.value);
                    }
                    break;
                case ID_HITTEST:
                    // A type 5 event toggles visibleTouchRange_.
                    if (type == 5)
                    {
                        visibleTouchRange_ = visibleTouchRange_ ? false : true;
                    }
                    break;
                // Same handling as ID_SKIP. Draw registers this button with key value 1024.
                case ID_SLOW:
                    if (type == 0 || (type == 13
                            && !canvas_.CheckKeyState(comp.value) && CheckFirstTouch(id)))
                    {
                        canvas_.KeyDown(comp.value, true);
                    }
                    if (type == 6 || type == 10)
                    {//レイアウトから外れた
                     //onKeyで押されたままにしているのでタッチがずれたら離す必要がある
                        canvas_.KeyUp(comp.value);
                    }
                    break;
                case ID_PAD_ON:
                case ID_PAD_OFF:
                    // Only in DEBUG builds without PTW: holding the pad button past 1000 ms flips
                    // hideDebugButton_ and calls ClearTouchComponent, so the next Draw registers
                    // the new button set.
                    if (Config.DEBUG && !Config.PTW)
                    {
                        //隠しボタン判定
                        if (type == 0)
                        {
                            // Type 0 records the start time. padTouchBegin_ at 0 means nothing is
                            // being timed, so the toggle fires at most once per press.
                            padTouchBegin_ = JSystem.CurrentTimeMillis();
                        }
                        if (type == 13 && padTouchBegin_ > 0 && CheckFirstTouch(id))
                        {
                            long sa = JSystem.CurrentTimeMillis() - padTouchBegin_;
                            if (sa > 1000)
                            {
                                padTouchBegin_ = 0;
                                hideDebugButton_ = !hideDebugButton_;
                                ClearTouchComponent();
                            }
                        }
                        //リリースされたら終了
                        if (type == 6)
                        {
                            padTouchBegin_ = 0;
                        }
                    }

                    //------------------------------------
                    //パッドの表示切り替え
                    if (type == 5)
                    {
                        // A type 5 event picks MODE_FULL for ID_PAD_ON or MODE_PLAIN for
                        // ID_PAD_OFF. It applies the mode, stores it in system save slot 14, then
                        // saves.
                        AppData appdata = AppData.GetInstance();
                        int setValue = id == ID_PAD_ON ? MODE_FULL : MODE_PLAIN;//0:フル,1:プレーン

                        SetMode(setValue);

                        //永続化保存
                        appdata.sysSave_.ints[14] = setValue;
                        try
                        {
                            appdata.SaveSystem();
                        }
                        catch (Exception e)
                        {
                        }
                    }

                    break;
                case ID_WEB:
                    if (type == 5)
                    {
                        // A type 5 event clicks the key value given by Draw. Separately, the
                        // timing below handles a long press.
                        canvas_.KeyClick(comp.value);
                    }

                    frm = mgr.GetTopForm();

                    if (type == 0)
                    {
                        webTouchBegin_ = JSystem.CurrentTimeMillis();
                    }
                    // Holding the button past 5000 ms while the top form's id is 1 pushes a new
                    // SpForm. Resetting webTouchBegin_ to 0 makes that happen once per press.
                    if (type == 13 && webTouchBegin_ > 0 && CheckFirstTouch(id) && frm.GetId() == 1)
                    {
                        long sa = JSystem.CurrentTimeMillis() - webTouchBegin_;
                        if (sa > 5000)
                        {
                            webTouchBegin_ = 0;
                            mgr.Push(new form.SpForm());
                        }
                    }
                    //リリースされたら終了
                    if (type == 6 || type == 10)
                    {
                        // Type 6 or 10 stops the timing, so the next press starts fresh.
                        webTouchBegin_ = 0;
                    }
                    break;
                case ID_OPTION:
                    if (type == 5)
                    {
                        // Cycles the page 0, 1, 0 with optionPageMax_ 2. Draw picks the debug
                        // row's buttons from the page.
                        optionPage_ = (optionPage_ + 1) % optionPageMax_;
                    }
                    break;
                case ID_LAYOUT:
                    if (type == 5)
                    {
                        // Toggles between 0 and 1 and applies the result at once through
                        // SetLayoutMode.
                        layoutMode_ = (layoutMode_ + 1) % 2;
                        SetLayoutMode(layoutMode_);
                    }
                    break;
                case ID_PAUSE:
                    if (type == 0)
                    {
                        // Toggles pause on type 0 and clears the running touch effects.
                        mgr.SetPause(!mgr.IsPause());
                        TouchEffectManager.GetInstance().Clear();//一時停止開始を見栄えよくするためにエフェクト消去
                    }
                    break;

                case ID_TRANSLATE:
                    if (type == 0)
                    {
                        // Flips the global switch in Language on type 0.
                        Language.TranslateEnable = !Language.TranslateEnable;
                    }
                    break;
                case ID_CAPTCHA:
                    if (type == 5)
                    {
                    }
                    break;
                case ID_HIDE:
                    if (type == 5)
                    {
                        // Flips hide_. While it is set, Draw registers only a full-width ID_HIDE
                        // strip, so the next tap on it brings the buttons back.
                        hide_ = !hide_;
                    }
                    break;
                default:
                    if (type == 5)
                    {
                        // Soft keys and other ids send a click with their key value on type 5.
                        canvas_.KeyClick(comp.value);
                    }
                    // When the right soft label equals Language.LT("終了", ...) and the top form's
                    // id is 1, holding past 5000 ms clears the key buffer, sets system save slot
                    // 27 to 1 and saves. Type 6 or 10 cancels the timing.
                    if (id == ID_SOFT2 && canvas_.GetSoftLabelR() == Language.LT("終了", String.Empty))
                    {
                        frm = mgr.GetTopForm();
                        if (type == 0)
                        {
                            exitTouchBegin_ = JSystem.CurrentTimeMillis();
                        }
                        if (type == 13 && exitTouchBegin_ > 0 && CheckFirstTouch(id) && frm.GetId() == 1)
                        {
                            long sa = JSystem.CurrentTimeMillis() - exitTouchBegin_;
                            if (sa > 5000)
                            {
                                exitTouchBegin_ = 0;
                                canvas_.ClearKeyBuffer();
                                AppData appdata = AppData.GetInstance();
                                appdata.sysSave_.ints[27] = 1;
                                appdata.SaveSystem();
                            }
                        }
                        //リリースされたら終了
                        if (type == 6 || type == 10)
                        {
                            exitTouchBegin_ = 0;
                        }
                    }
                    break;
            }

            //------------------------------------
            //タッチエフェクト
            if (type == 5
                    && comp.paintX != int.MaxValue
                    && COMPONENTS[id][C_TEX_ON] != -1
                    && id != ID_PAD_ON && id != ID_PAD_OFF)
            {
                //エフェクトリクエスト用
                int[] tex = TEXTURES[COMPONENTS[id][C_TEX_ON]];
                // The effect is requested only for type 5 on a component that has a recorded paint
                // position and a glow texture, excluding the pad on/off buttons.
                Image img = images_[tex[T_IMG]];

                //拡大率算出
                float ratio = (float)img.GetWidth() / IMAGE_WIDTH[tex[T_IMG]];
                // The first two values are the glow size in pad units; the next four are its
                // source rectangle in real pixels. With a 768-wide keypad01.png over base 480, the
                // ratio is 1.6, so TEX_BUTTON_L's source (75, 0, 81, 47) becomes (120, 0, 129.6,
                // 75.2).
                float[] effectParams = new float[] {
					tex[T_W],
                    tex[T_H],
                    tex[T_U] * ratio,
                    tex[T_V] * ratio,
                    tex[T_W] * ratio,
                    tex[T_H] * ratio,
				};
                object[] objParams = new object[] { images_[tex[T_IMG]], effectParams };
                // Placed at the recorded paint position plus the glow texture's offset, matching
                // where AddTouch drew the glow.
                effMan_.AddEffect(this, 0,
                        comp.paintX + tex[T_X],
                        comp.paintY + tex[T_Y],
                        comp, (object)objParams);
            }
        }

        /// <summary>
        /// 描画を行う
        /// </summary>
        /// <param name="g">描画先Graphicsオブジェクト</param>
        public override void Draw(Graphics g)
        {

            // form_hide is set when slot 117 of the game save is 1. It then skips both background
            // strips and leaves only ID_DEBUG in the debug row.
            AppData appdata = AppData.GetInstance();
            bool form_hide = false;
            if (appdata.save_ != null)
            {
                if (appdata.save_.ints[117] == 1)
                {//フォーム非表示設定
                    form_hide = true;
                }
            }

            // The game view's rectangle is used to measure the gaps above and below it that the
            // pad fills.
            SurfaceBase surface = SurfaceManager.view_;


            form.FormManager fm = form.FormManager.GetInstance();

            // MODE_HIDE draws nothing and registers no touches.
            if (mode_ == MODE_HIDE)
            {
                return;
            }



            Font oldfont = g.GetFont();
            try
            {
                // This push is popped in the finally block, which also restores scale, render rect
                // and font however the body exits.
                Font.PushLocalizeSetting(false);
                //描画範囲(左,上,幅,高さ)
                g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());

                //座標系を等倍スケールにする
                g.Scale(100);

                //パッドのフォント変更
                g.SetFont(font_);

                bool enableSoftLabel = false;//ソフトラベル が利用可能か
                if (GameDefines.ADMOB_ENABLE || AppData.isOPPO)
                {
                    Canvas canvas = Canvas.GetInstance();
                    IApplication app = IApplication.GetCurrentApp();
                    int maxScreenH = canvas.GetHeight() - GameDefines.GetAdHeight();
                    float ratio = app.GetScaleRatio(false);
                    int sizePad = (int)(240f * ratio / 100);
                    enableSoftLabel = maxScreenH - sizePad >= SIZE_FULL * GetScaleRatio() / 100;
                }
                enableSoftLabel = false; //ソフトラベル描画はもう行われません。(2020/06/22)
                bool isWebColor = false;//webの色かどうか

                String softLabelL = canvas_.GetSoftLabelL();
                // If the left soft label matches any WEB_NAMES entry, ignoring case, the web
                // button with its logo replaces the first soft key.
                for (int i = 0; i < WEB_NAMES.Length; i++)
                {
                    if (StringEx.EqualsIgnoreCase(WEB_NAMES[i], softLabelL))
                    {
                        isWebColor = true;
                        break;
                    }
                }

                //パッド描画幅・高さ
                int paddingTop = (int)((GetWidth() * 100) / GetScaleRatio());
                // Both values are pad sizes in units at scale 100: paddingTop holds the width and
                // paddingBottom the height. For a 480-wide pad at scale 150, paddingTop is 320.
                int paddingBottom = (int)((GetHeight() * 100) / GetScaleRatio());

                //上部・下部の隠れ領域の高さ
                int hideH1 = surface.GetY() - GetY();
                // hideH1 is the gap from the pad's top to the view's top, and hideH2 the gap from
                // the view's bottom to the pad's bottom. Both are still in screen units here.
                int hideH2 = GetY() + GetHeight() - (surface.GetY() + surface.GetHeight());

                //背景描画
                {
                    //上部
                    if (hideH1 > 0 && !form_hide)
                    {
                        int bgH = TEXTURES[TEX_BG_HIDE2_TOP][T_H];
                        // If the strip fits the gap, it is stretched to fill it. Otherwise it
                        // keeps its height and is shifted up so its bottom meets the view: with
                        // bgH 50 and a 30-high gap it starts at -20, and only its lower 30 show.
                        if (bgH <= hideH1)
                        {//今の幅以下であれば通常の幅で描画する
                            DrawScaledImage(g, 0, 0, GetWidth(), hideH1, TEX_BG_HIDE2_TOP);
                        }
                        else
                        {//今の幅以上である場合は下部から描画する
                            DrawScaledImage(g, 0, hideH1 - bgH, GetWidth(), bgH, TEX_BG_HIDE2_TOP);
                        }
                    }


                    if (mode_ == MODE_FULL)
                    {
                    }
                    else if (mode_ == MODE_PLAIN)
                    {
                        //-------------------
                        //プレーンモード描画
                        //-------------------
                        //下部
                        if (hideH2 > 0 && !form_hide)
                        {
                            int bgH = TEXTURES[TEX_BG_HIDE2_BOTTOM][T_H];
                            // The bottom strip starts one unit above the gap and is one unit
                            // taller, overlapping the view edge by one unit. When the gap is
                            // shorter than the strip, the strip keeps its full height and runs
                            // past the pad's bottom.
                            int topY = GetHeight() - hideH2;
                            if (bgH <= hideH2)
                            {//今の幅以下であれば通常の幅で描画する
                                DrawScaledImage(g, 0, topY - 1, GetWidth(), hideH2 + 1, TEX_BG_HIDE2_BOTTOM);
                            }
                            else
                            {//今の幅以上である場合は下部を引き伸ばして描画する
                                DrawScaledImage(g, 0, topY - 1, GetWidth(), bgH + 1, TEX_BG_HIDE2_BOTTOM);
                            }
                        }
                    }
                }
                // From here on, coordinates are in pad units. The two gaps are converted below so
                // the 320-wide layout can use them.
                g.Scale(GetScaleRatio());//実際に使う座標は拡大率百分率通りしたもの

                hideH1 = (int)((hideH1 * 100) / GetScaleRatio());
                hideH2 = (int)((hideH2 * 100) / GetScaleRatio());



                //-------------------
                //描画のみ部分
                if (mode_ == MODE_FULL)
                {//-------------------



                }
                else if (mode_ == MODE_PLAIN)
                {
                    // Puts y = 0 at the top of the bottom gap, so the soft keys drawn at by sit
                    // just below the game view.
                    g.SetOrigin(0, paddingBottom - hideH2);
                    //プレーンモード描画

                    //プレーンモードボタン描画Y座標
                    int by = 7;
                    // by is 7 normally and 4 in DEBUG builds.
                    if (Config.DEBUG)
                    {
                        by = 4;
                    }
                    if (isWebColor)
                    {//web色ならプライマリカラーにしておく
                        // These key values are what OnTouchEvent passes to Canvas.KeyClick for the
                        // left and right keys. ID_WEB is always enabled here.
                        AddTouch(g, 5, by, ID_WEB, 2097152);
                        // The right soft key is enabled only when its label is non-empty.
                        // Otherwise it gets its hidden texture and no touch.
                        AddTouch(g, 243, by, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);

                        if (Language.Japanese())
                        {
                            DrawImage(g, 15, 48, TEX_COPYLIGHT);
                        }
                        else
                        {
                            DrawImage(g, 15, 48, TEX_COPYLIGHT_EN);
                        }
                    }
                    else
                    {
                        // ID_SOFT1 is enabled only when the left label is non-empty, unlike ID_WEB
                        // in the other branch.
                        AddTouch(g, 5, by, ID_SOFT1, 2097152, StringEx.Length(canvas_.GetSoftLabelL()) > 0);
                        AddTouch(g, 243, by, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);
                    }
                    // Drawn only when the form at index 0 has id 1. The text is "ver 1." followed
                    // by sub, formatted through StringUtil.FormatString with width 2 and fill '0'.
                    if (fm.GetFormsNum() > 0 && fm.GetForm(0).GetId() == 1)
                    {//最初のフォームがタイトル画面なら表示する
                        // Paired with the PopFont below, so the 12-size font applies only to this
                        // text.
                        g.PushFont(12);
                        g.SetColor(255, 255, 255);

                        int sub = 0;
                        g.DrawString("ver " + 1 + "." + StringUtil.FormatString(String.Empty + sub, 2, '0'), 260, 48);

                        g.PopFont();
                    }

                    String softLabel3 = canvas_.GetSoftLabel(2);
                    String softLabel4 = canvas_.GetSoftLabel(3);
                    if (softLabel3 != null && softLabel4 != null)
                    {
                        // With both extra labels present, they take slots 1 and 2 of four equal
                        // areas between 5 and paddingTop - 5, each centred in its slot. For
                        // paddingTop 320, slot 1 spans 82 to 160 with centre 121, so ID_SOFT3 is
                        // drawn at 121 - 36 = 85.
                        float[] areaS3 = GetDivisionArea(5, paddingTop - 5, 0, 1, 4);
                        AddTouch(g, areaS3[2] - TEXTURES[TEX_BUTTON][T_W] / 2, by, ID_SOFT3, 8388608, softLabel3.Length > 0);
                        areaS3 = GetDivisionArea(5, paddingTop - 5, 0, 2, 4);
                        AddTouch(g, areaS3[2] - TEXTURES[TEX_BUTTON][T_W] / 2, by, ID_SOFT4, 16777216, softLabel4.Length > 0);
                    }
                    else if (softLabel3 != null || softLabel4 != null)
                    {
                        // With only one of them, the centre button ID_SOFTM takes the middle and
                        // carries the key value of whichever label exists.
                        if (softLabel3 != null)
                        {
                            AddTouch(g, paddingTop / 2 - TEXTURES[TEX_BUTTON][T_W] / 2, by, ID_SOFTM, 8388608, softLabel3.Length > 0);
                        }
                        else if (softLabel4 != null)
                        {
                            AddTouch(g, paddingTop / 2 - TEXTURES[TEX_BUTTON][T_W] / 2, by, ID_SOFTM, 16777216, softLabel4.Length > 0);
                        }
                    }

                    if (hide_)
                    {//--------------------

                        // Nothing is drawn. The strip is registered directly and runs from 30
                        // above the bottom of the gap to 5 below it, since the origin Y plus
                        // hideH2 equals paddingBottom.
                        AddTouchComponent(ID_HIDE, 0, g.GetOriginY() + hideH2 - 30, GetWidth(), 35, 0, null);
                        //--------------------
                    }
                    else if (!(enableSoftLabel && !Config.DEBUG))
                    {//--------------------

                     //デバッグボタン
                        if (Config.DEBUG && !hideDebugButton_ 
                            && !fm.IsCapturing() && !fm.IsFormChanging())
                        {
                            //描画する代物
                            int[] buttons = new int[] { -1, -1, -1, -1, -1, -1, -1 };
                            // Seven slots, with -1 meaning empty. PTW builds fill only slots 3 and
                            // 4. Other builds put the page switch in slot 0 and fill the rest
                            // according to optionPage_.
                            if (Config.PTW)
                            {
                                buttons[3] = ID_DEBUG;
                                buttons[4] = ID_SKIP;
                            }
                            else
                            {
                                buttons[0] = ID_OPTION;
                                if (optionPage_ == 0)
                                {
                                    buttons[1] = ID_HITTEST;
                                    buttons[2] = ID_TRANSLATE;
                                    buttons[3] = ID_DEBUG;
                                    buttons[4] = ID_SKIP;
                                    buttons[5] = ID_SLOW;
                                    buttons[6] = ID_HIDE;
                                }
                                else if (optionPage_ == 1)
                                {
                                    buttons[1] = ID_CAPTCHA;
                                    buttons[2] = ID_PAUSE;
                                    buttons[3] = ID_SKIP;
                                }
                            }
                            // With the form hidden, only ID_DEBUG in slot 3 remains.
                            if (form_hide)
                            {
                                Util.ArrayInit(buttons, -1);
                                buttons[3] = ID_DEBUG;
                            }
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                if (buttons[i] != -1)
                                {
                                    // Slots are seven equal areas between 3 and paddingTop - 3.
                                    // Slot 0 is left-aligned, slot 3 right-aligned and the rest
                                    // centred, all drawn 21 units above the bottom gap's lower
                                    // edge.
                                    float[] areaS3 = GetDivisionArea(3, paddingTop - 3, 0, i, 7);
                                    int hideDebugButton = buttons[i];
                                    float x = areaS3[2] - TEXTURES[TEX_SBUTTON][T_W] / 2;
                                    if (i == 0)
                                    {
                                        x = areaS3[0];
                                    }
                                    else if (i == 3)
                                    {
                                        x = areaS3[1] - TEXTURES[TEX_SBUTTON][T_W];
                                    }
                                    int y = hideH2 - 21;
                                    int effectID = -1;
                                    // SLOW, SKIP and DEBUG get the key values 1024, 16 and 1 for
                                    // Canvas. The others are registered with 0.
                                    if (hideDebugButton == ID_SLOW)
                                    {
                                        effectID = 1024;
                                    }
                                    if (hideDebugButton == ID_SKIP)
                                    {
                                        effectID = 16;
                                    }
                                    if (hideDebugButton == ID_DEBUG)
                                    {
                                        effectID = 1;
                                    }

                                    if (effectID == -1)
                                    {
                                        AddTouch(g, x, y, hideDebugButton);
                                    }
                                    else
                                    {
                                        AddTouch(g, x, y, hideDebugButton, effectID);
                                    }
                                }
                            }
                        }

                        //--------------------
                    }





                }
                else if (mode_ == MODE_OVERLAP || mode_ == MODE_RACE)
                {
                    //オーバーラップモードの場合は通常モードのスキップやデバッグボタンの位置を
                    //独立した場所において簡易パッドを付加する形にする

                    int baseX = 0;
                    // The two frames sit in the bottom corners. 85 and 46 are the frames' width
                    // and height, so the right frame ends at the pad's right edge and both end at
                    // its bottom.
                    int baseW = paddingTop - 85;
                    int baseH = paddingBottom - 46;

                    bool usePad1 = true;
                    bool usePad2 = true;
                    // Race mode leaves out each side whose soft label is empty. Overlap mode
                    // always shows both sides.
                    if (mode_ == MODE_RACE)
                    {
                        if (StringEx.Length(canvas_.GetSoftLabelL()) <= 0)
                        {
                            usePad1 = false;
                        }
                        if (StringEx.Length(canvas_.GetSoftLabelR()) <= 0)
                        {
                            usePad2 = false;
                        }
                    }

                    //プレーンモードボタン描画枠
                    if (usePad1)
                    {
                        DrawImage(g, baseX, baseH, TEX_SOFT1_FRAME);
                    }
                    if (usePad2)
                    {
                        DrawImage(g, baseW, baseH, TEX_SOFT2_FRAME);
                    }

                    // Moves the button positions inside the frames, measured from the frame
                    // corners.
                    baseX += 3;
                    baseW += 9;
                    baseH += 7;

                    if (hide_)
                    {//--------------------

                        // Same hide strip as plain mode, measured from the pad's bottom: from 30
                        // above it to 5 below.
                        AddTouchComponent(ID_HIDE, 0, paddingBottom - 30, GetWidth(), 35, 0, null);
                        //--------------------

                    }
                    else if (Config.DEBUG && !hideDebugButton_ 
                               && !fm.IsCapturing() && !fm.IsFormChanging())
                    {

                        // Debug and skip are stacked on the left at 125 and 100 above the hide
                        // strip's top. Non-PTW builds add capture and hide buttons at the same
                        // heights on the right.
                        if (Config.PTW)
                        {//台湾版は、スキップとデバッグだけ
                            if (Config.DEBUG) AddTouch(g, 5, paddingBottom - 30 - 125, ID_DEBUG, 1);
                            if (Config.DEBUG) AddTouch(g, 5, paddingBottom - 30 - 100, ID_SKIP, 16);
                        }
                        else
                        {
                            //デバッグボタン
                            if (Config.DEBUG) AddTouch(g, 5, paddingBottom - 30 - 125, ID_DEBUG, 1);
                            if (Config.DEBUG) AddTouch(g, 5, paddingBottom - 30 - 100, ID_SKIP, 16);
                            if (Config.DEBUG) AddTouch(g, paddingTop - 45, paddingBottom - 30 - 125, ID_CAPTCHA);
                            if (Config.DEBUG) AddTouch(g, paddingTop - 45, paddingBottom - 30 - 100, ID_HIDE);
                        }

                    }

                    if (isWebColor)
                    {//web色ならプライマリカラーにしておく
                        if (usePad1) AddTouch(g, baseX, baseH, ID_WEB, 2097152);
                        if (usePad2) AddTouch(g, baseW, baseH, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);

                        if (usePad1)
                        {
                            if (Language.Japanese())
                            {
                                DrawImage(g, baseX + 10, baseH - 20, TEX_COPYLIGHT);
                            }
                            else
                            {
                                DrawImage(g, baseX + 10, baseH - 20, TEX_COPYLIGHT_EN);
                            }
                        }
                    }
                    else
                    {
                        if (usePad1) AddTouch(g, baseX, baseH, ID_SOFT1, 2097152, StringEx.Length(canvas_.GetSoftLabelL()) > 0);
                        if (usePad2) AddTouch(g, baseW, baseH, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);

                    }

                }

            }
            catch (Exception e)
            {
            }
            finally
            {
                // Resets the scale to 100 and clears the render rect, then restores the localize
                // setting and the old font, undoing each change made at the start of the try.
                g.Scale(100);
                g.ClearRenderRect();
                Font.PopLocalizeSetting();
                g.SetFont(oldfont);
            }


        }

        /// <summary>
        /// 指定された座標に画像を表示する
        /// </summary>
        /// <param name="g">描画先</param>
        /// <param name="x">描画先Ｘ座標</param>
        /// <param name="y">描画先Ｙ座標</param>
        /// <param name="imgId">描画する画像のID</param>
        private void DrawImage(Graphics g, float x, float y, int imgId)
        {
            // Draws a texture at its own TEXTURES size in pad units.
            int[] p = TEXTURES[imgId];
            DrawScaledImage(g, x, y, p[T_W], p[T_H], imgId);
        }

        private void DrawScaledImage(Graphics g, float x, float y, float w, float h, int imgId)
        {
            int[] p = TEXTURES[imgId];
            Image src = images_[p[T_IMG]];
            // The source rectangle is multiplied by the loaded width over the IMAGE_WIDTH base,
            // then rounded by adding 0.5 before truncation. The destination is the TEXTURES offset
            // plus the given size. With a 768-wide keypad01.png over base 480, ratio 1.6 turns
            // TEX_BUTTON's source (1, 0, 73, 37) into (2, 0, 117, 59).
            float ratio = (float)src.GetWidth() / IMAGE_WIDTH[p[T_IMG]];

            g.DrawScaledImage(src, x + p[T_X], y + p[T_Y], w, h, (int)(p[T_U] * ratio + 0.5f), (int)(p[T_V] * ratio + 0.5f), (int)(p[T_W] * ratio + 0.5f), (int)(p[T_H] * ratio + 0.5f));
        }

        public override void RotateClear()
        {

        }


        /// <summary>
        /// Shared result buffer: GetDivisionArea returns this same array on every call, so each
        /// caller must read it before calling again, as Draw does.
        /// </summary>
        private float[] getEvenlyDivisionArea_tmp_ = new float[3];
        /// <summary>
        /// 指定範囲を均等に分割した領域のうち、指定番号の領域を返す
        /// </summary>
        /// <param name="left">分割を行う範囲始点</param>
        /// <param name="right">分割を行う範囲終点</param>
        /// <param name="padding">領域同士の開けたいスペースのサイズ</param>
        /// <param name="index">取得する領域の番号</param>
        /// <param name="max">領域数</param>
        /// <returns>分割領域左Ｘ座標 右Ｘ座標 中央Ｘ座標</returns>
        private float[] GetDivisionArea(float left, float right, float padding, int index, int max)
        {
            // index is passed through AppData.ClampMax with max - 1 before use.
            index = AppData.ClampMax(index, max - 1);
            // With max 1 the whole range is returned. Otherwise the range, minus max - 1 paddings,
            // is split into max equal widths, and each edge is truncated to a whole unit after
            // adding 0.1. Element 2 is always the midpoint of the two edges.
            if (max == 1)
            {
                getEvenlyDivisionArea_tmp_[0] = left;
                getEvenlyDivisionArea_tmp_[1] = right;
            }
            else
            {
                float areaw = (right - left - padding * (max - 1)) / max;
                getEvenlyDivisionArea_tmp_[0] = left + (int)(index * (areaw + padding) + 0.1f);
                getEvenlyDivisionArea_tmp_[1] = left + (int)(index * (areaw + padding) + areaw + 0.1f);
            }
            getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0]
                    + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
            return getEvenlyDivisionArea_tmp_;
        }

        /// <summary>
        /// 画面を左右反転するかを選択する。
        /// </summary>
        /// <param name="mode">1=反転する、0=反転しない</param>
        public void SetLayoutMode(int mode)
        {
            SurfaceManager pm = (SurfaceManager)(object)Canvas.GetInstance().GetSurfaceManager();
            if (mode == 0)
            {
                pm.SetLayoutMode(false);
                // Mode 0 turns the flipped layout off and calls app_.SetScaleRatio with NaN. Mode
                // 1 turns it on. Any other value changes nothing.
                app_.SetScaleRatio(float.NaN);
            }
            else if (mode == 1)
            {
                pm.SetLayoutMode(true);
            }

        }

        /// <summary>
        /// フリップ状態を取得する
        /// </summary>
        /// <returns>フリップ状態を取得する</returns>
        public int GetLayoutMode()
        {
            return layoutMode_;
        }
        /// <summary>
        /// Stores the page without a range check. Draw fills page-specific slots only for pages 0
        /// and 1.
        /// </summary>
        public void SetOptionPage(int page)
        {
            optionPage_ = page;
        }
        public int GetOptionPage()
        {
            return optionPage_;
        }

        #region パッドで利用できる高速化したあれです

        /// <summary>
        /// 簡易WEBサイト一覧
        /// </summary>
        internal static readonly String[] WEB_NAMES = { "ｻｲﾄ", "site", "web" };

        #endregion
        #region キャッシュ

        /// <summary>
        /// Parsed labels keyed by the full label string, each holding the split segments and the
        /// two colours. Nothing in this class removes entries.
        /// </summary>
        static Dictionary<String, object[]> dicLabels_ = new Dictionary<String, object[]>();

        /// <summary>
        /// Starts at -1 so the option label is built on first use.
        /// </summary>
        static int optionCachePage_ = -1;

        /// <summary>
        /// Label text built for the page held in optionCachePage_.
        /// </summary>
        static string optionCacheLabel_;

        /// <summary>
        /// ボタン数保持配列
        /// </summary>
        static int[] debugButtonsBuffer_ = new int[20];

        #endregion
    }
}
