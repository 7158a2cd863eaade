/*
 * Owns the game's surfaces and lays them out for the current screen. Setup runs once. It decides
 * from the app's size whether the layout is wide, loads GameView and GamePad data, and registers
 * the view, pad, banner and front surfaces in that order, in both surfaceList_ and the static
 * fields. AdjustSurfaceLayout reads those static surfaces, so it needs Setup first. It sizes the
 * view against a pad height chosen from the current form, mirrors the pad onto the front surface,
 * and places the banner below the play area. Draw puts toasts and touch effects over the base
 * drawing and then advances the effects.
 */
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using system.surface;
using main;
using form;

namespace surface
{
	public class SurfaceManager : SurfaceManagerBase
	{
		//======== static start ========
		//---- member ----
		internal static SurfaceManager instance_;		//!< シングルトンインスタンス

		//---- managed surface ----
		public static GameView view_;
		public static GamePad gpad_;
		public static GameBanner gban_;
		public static GameFront gfront_;

		/// <summary>
		/// Set once in Setup; AdjustSurfaceLayout compares it with the live app size to decide
		/// whether width and height must be swapped.
		/// </summary>
		internal bool wide_;	//!< ワイドレイアウトかどうか
		/// <summary>
		/// When true, AdjustSurfaceLayout caps the view height at the app's viewport height.
		/// </summary>
		internal bool layoutMode_;
		
		//======== static end   ========
		
		
		//******** constructor ********
		private SurfaceManager()
		{

		}
		
		//==================================================
		//******** singleton ********
		public static void Setup()
		{
			// Repeat calls return at once, so surfaces are loaded and added only once.
			if(instance_ != null)	return;

			instance_ = new SurfaceManager();

			// Portrait/Landscape
			IApplication app = IApplication.GetCurrentApp();
			// IsSide inverts the test: an 800x480 app is wide when not side, while a 480x800 app
			// is wide when side.
			if(!app.IsSide())
			{
				instance_.wide_ = app.GetWidth() > app.GetHeight();
			}
			else
			{
				instance_.wide_ = app.GetWidth() < app.GetHeight();
			}

			Canvas canvas = Canvas.GetInstance();
			canvas.SetSurfaceManager(instance_);

			JarInflater ji = null;
			// Any failure while reading or loading is swallowed, leaving GameView and GamePad with
			// whatever state they had; the finally still closes the inflater.
			try
			{
				ji = new JarInflater(Storage.Read(3, false, "system.dat"));
				GameView.Load(ji);
				GamePad.Load(ji);
			}
			catch(System.Exception)
			{
			}
			finally
			{
				if(ji != null){ ji.Close();}
				ji = null;
			}
			
			// GameView
			instance_.surfaceList_.Add(view_ = GameView.GetInstance());

			// GamePad
			instance_.surfaceList_.Add(gpad_ = GamePad.GetInstance());
			
			// GameBanner
			instance_.surfaceList_.Add(gban_ = GameBanner.GetInstance());


			// GameFront
			instance_.surfaceList_.Add(gfront_ = GameFront.GetInstance());
		}
		
		//==================================================
		public override void AdjustSurfaceLayout()
		{
			AppData data = AppData.GetInstance();
			Canvas canvas = Canvas.GetInstance();
			TouchEffectManager tem = TouchEffectManager.GetInstance();
			FormManager formMgr = FormManager.GetInstance();

			// formがない場合は何もしない
			if(formMgr.GetFormsNum() == 0)		return;

			FormBase form = formMgr.GetForm(0);

			// ゲームパッドの更新が初回かどうか
			bool ifFirst = gpad_.GetHeight() == 0;

			// ad表示領域を更新
			UpdateAdMobView();

			//--------
			// Canvas側のサイズ情報を現状に即して更新
			if(canvas.IsGetStatusBarHeight() == false)
			{
				// ステータスバー高さを取得できていない場合は取得
				canvas.GetStatusBarHeight();
			}

			if(canvas.IsGetStatusBarPosition() == false)
			{
				// ステータスバー位置を取得できていない場合は取得
				canvas.GetStatusBarPosition();
			}

			IApplication app = IApplication.GetCurrentApp();
			int appWidth = app.GetWidth();
			int appHeight = app.GetHeight();

			// 描画装置情報
			int appWidth2 = canvas.GetWidth2();
			int appHeight2 = canvas.GetHeight2();

			// アプリケーション情報を、ポートレイトorランドスケープの状態に合わせる
			// （デバッグ環境下ではやらない）
			if(Config.DEBUG == false)
			{
				// Swaps both size pairs when the live shape disagrees with wide_, so the
				// orientation fixed in Setup is kept. For example, with wide_ false and not side,
				// an 800x480 report becomes 480x800.
				if(wide_ == false && ((app.IsSide() == false && appWidth > appHeight) || (app.IsSide() == true && appWidth < appHeight))	||
						wide_ == true && ((app.IsSide() == false && appWidth < appHeight) || (app.IsSide() == true && appWidth > appHeight))
						)
				{
					// 縦横入れ替え
					int temp = appWidth;
					appWidth = appHeight;
					appHeight = temp;
					
					temp = appWidth2;
					appWidth2 = appHeight2;
					appHeight2 = temp;
				}
			}

			// The ad height is taken off the usable height when the ad size setting is 4 or the
			// screen is taller than wide; the banner is later placed in that freed strip.
			if(Config.AD_SIZE == 4 || appHeight > appWidth)
			{
				if(GameDefines.ADMOB_ENABLE || AppData.isOPPO)
				{
					appHeight -= GameDefines.GetAdHeight();
					appHeight2 -= GameDefines.GetAdHeight();
				}
			}

			//------------------
			// ゲーム画面及びゲームパッドの初期サイズを、拡大率に応じて設定する
			
			// 拡大率を取得（端末の解像度に即したゲーム画面全体の倍率を取得）
			float scale = app.GetScaleRatio(true);
			
			// The pad ratio works out to 240*scale/320: with scale 200, touchPadSize is 480 and
			// the pad ratio set below is 150.
			float touchPadSize = 240 * scale / 100;
			
			// 320での割合に換算した値に変換する
			float touchPadSize102 = 320;
			
			view_.SetScaleRatio(app.GetScaleRatio(false));
			
			gpad_.SetScaleRatio(touchPadSize*100/touchPadSize102);

			// Sizes from before this layout pass; they are compared at the end to drop touch
			// effects whose surface changed size.
			int gvWidth = view_.GetWidth();
			int gvHeight = view_.GetHeight();
			int gpWidth = gpad_.GetWidth();
			int gpHeight = gpad_.GetHeight();
			
			// gvScale is a percentage, and the view is first made 240*gvScale/100 square, e.g.
			// 360x360 at 150. The +0.01 keeps a value like 359.99 from truncating down.
			float gvScale = view_.GetScaleRatio();
			float gpScale = gpad_.GetScaleRatio();

			// ゲーム画面のサイズを設定
			view_.SetSize((int)(240*gvScale/100+0.01f), (int)(240*gvScale/100+0.01f));

			// ゲームパッドのサイズを選択
			gpad_.SetSize(view_.GetWidth(), appHeight2);

			//------------------
			// ゲームパッド領域のレイアウトの高さを、モードに応じて決定する

			// ゲームパッドフル
			int gamePadHeightFull = (int)(GamePad.SIZE_FULL*gpScale/100+0.01f);
			// ゲームパッド通常
			int gpHeightPlainMax = (int)(GamePad.SIZE_PLAIN*gpScale/100+0.01f);
			// ゲームパッド最小
			int gpHeightPlainMin = (int)(GamePad.SIZE_PLAIN_MIN*gpScale/100+0.01f);

			// ゲームパッド用として確保可能な画面領域の縦幅
			int gamePadAreaHeight = appHeight - view_.GetHeight();

			// ゲームパッドのモードを取得
			int gpMode = gpad_.GetMode();
			// フォームに応じてゲームパッドのモードを変更する
			gpMode = 1;

			// The mode starts at 1 and is raised by the form. It becomes 3 when the first form is
			// the race form, and 4 when that form is the game form over a race or when the top
			// form has id 5 and type 169. The cast relies on id 5 forms being SubForm.
			FormBase topFrm_ = FormManager.GetInstance().GetForm(0);

			FormBase topFrm = FormManager.GetInstance().GetTopForm();
			if(topFrm_ == data.frmRace_)
			{
				gpMode = 3;
			}
			else if(topFrm_ == data.frmGame_ && data.frmGame_.backRace_)
			{
				gpMode = 4;
			}
			else if(topFrm.GetId() == 5 && ((SubForm)topFrm).type_ == 169)
			{
				gpMode = 4;
			}

			// ゲームパッドのモードを設定
			if(gpMode != gpad_.GetMode())	gpad_.SetMode(gpMode);

			// ゲームパッド高さ
			int gamePadHeight = 0;
			// Only modes 0 and 1 give the pad a height; other modes leave it at 0.
			if(gpMode == 0)
			{
				gamePadHeight = gamePadHeightFull;
			}
			else if(gpMode == 1)
			{
				gamePadHeight = gamePadAreaHeight;

				// ステータスバー分を引く
				gamePadHeight -= canvas.GetStatusBarHeight();
				
				// The area minus the status bar is capped at the plain maximum and then raised to
				// the plain minimum; say area 500, status bar 40 and max 300 gives 300.
				gamePadHeight = gamePadHeight < gpHeightPlainMax ? gamePadHeight : gpHeightPlainMax;
				
				if(gamePadHeight < gpHeightPlainMin)
				{
					gamePadHeight = gpHeightPlainMin;
				}
			}

			gpad_.SetHeight(gamePadHeight);
			
			//----
			// フルスクリーンの状態を変更
			bool isFullscr = false;
			if(gpMode == 2)
			{
				isFullscr = true;
			}

			// Toggling fullscreen changes the canvas size. On the first layout, when the pad
			// height was still 0, the 100 ms sleep gives the change time to take effect before the
			// size is read again.
			if(Config.DEBUG == false && isFullscr != canvas.IsFullscreen())
			{
				canvas.Fullscreen(isFullscr);

				if(ifFirst)
				{
					try{ JThread.Sleep(100);} catch(System.Exception){}
				}
			}

			// Read again after any fullscreen change, so the ad height has to be subtracted again
			// below.
			appWidth2 = canvas.GetWidth2();
			appHeight2 = canvas.GetHeight2();
			
			if(Config.AD_SIZE == 4 || appHeight > appWidth)
			{
				if(GameDefines.ADMOB_ENABLE || AppData.isOPPO)
				{
					appHeight2 -= GameDefines.GetAdHeight();
				}
			}

			// Modes 2 and 3 place the view at the origin over the whole canvas.
			if(gpMode == 2 || gpMode == 3)
			{
				int gameViewHeightTemp = 0;
				// 全画面で表示する
				view_.SetSize(appWidth2, appHeight2 - gameViewHeightTemp);
				view_.SetLocation(0, gameViewHeightTemp);
			}
			else
			{
				// ビューポートの高さを取得
				int viewHeight = 0;


				if(layoutMode_)
				{
					int[] viewport = app.GetViewport();
					// The viewport height is scaled by the view's percentage, like the other
					// heights.
					viewHeight = (int)(viewport[1]*gvScale/100+0.01f);
				}

				// ゲーム画面のサイズを指定
				view_.SetHeight(appHeight2 - gamePadHeight);
				
				// The viewport cap applies only when layout mode produced a positive height.
				if(viewHeight > 0 && view_.GetHeight() > viewHeight)
				{
					view_.SetHeight(viewHeight);
				}

				// Centres the view horizontally and sets its bottom edge on top of the pad area;
				// e.g. canvas 1080x1800, view 720 wide and 1500 high, pad 300 gives (180, 0).
				view_.SetLocation((appWidth2 - view_.GetWidth())/2, appHeight2 - (view_.GetHeight() + gamePadHeight));
			}
			
			//-------------------
			// コントローラサイズ変更
			gpad_.SetSize(appWidth2, appHeight2);
			// The pad, and after it the front surface, take the whole canvas size; gamePadHeight
			// only shapes the view.
			gpad_.SetLocation((appWidth2 - gpad_.GetWidth())/2, 0);
			
			// フロントサーフェースをゲームパッドと同じように設定する
			gfront_.SetSize(gpad_.GetWidth(), gpad_.GetHeight());
			gfront_.SetLocation(gpad_.GetX(), gpad_.GetY());

			// ビュー上端が画面外に出ないようにする
			if(view_.GetY() < 0)
			{
				// A view taller than the room above the pad would get a negative top; it is pinned
				// to 0 and runs into the pad area instead.
				view_.SetLocation(view_.GetX(), 0);
			}
			
			// ゲームパッド領域のサイズが変わった場合はクリアする
			if(gpWidth != gpad_.GetWidth() || gpHeight != gpad_.GetHeight())
			{
				// All effects on a surface whose size changed are dropped.
				tem.RemoveSurface(gpad_);
			}

			// ゲーム領域のサイズが変わった場合はクリアする
			if(gvWidth != view_.GetWidth() || gvHeight != view_.GetHeight())
			{
				tem.RemoveSurface(view_);
			}

			// AdMob
			gban_.SetLocation(0, appHeight2);
			// The banner sits just below appHeight2, in the strip freed by the ad height
			// subtraction, and uses appWidth rather than the canvas width.
			gban_.SetSize(appWidth, GameDefines.GetAdHeight());
		}
		
		public override void Draw(Graphics g)
		{
			Canvas canvas = Canvas.GetInstance();
			TouchEffectManager tem = TouchEffectManager.GetInstance();

			// Forms are drawn first, then toasts, then touch effects on top. Frame runs after
			// drawing, so an effect that expires now was still drawn this frame.
			base.Draw(g);
			// The toasts (Toast.Add) over the forms, once a frame.
			game.ui.Toast.Draw(g);
			
			tem.Draw(g);
			tem.Frame();
		}
		
		public override void DrawComponents(Graphics g)
		{
			// Component outlines are drawn only while touch-range display is on and either the pad
			// or the view is being touched.
			if(gpad_.visibleTouchRange_)
			{
				if(gpad_.IsTouch() || view_.IsTouch())
				{
					base.DrawComponents(g);
				}
			}
		}
		
		public void UpdateAdMobView()
		{

		}

		public void SetLayoutMode(bool enable)
		{
			layoutMode_ = enable;
		}

		public bool IsLayoutMode()
		{
			return layoutMode_;
		}
	}
}
