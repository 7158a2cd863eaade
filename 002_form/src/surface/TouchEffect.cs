/*
 * Holds one short-lived visual response to a touch, drawn over a surface. TouchEffectManager
 * reuses instances: Init overwrites the state for a new effect, Frame moves it and reports when
 * its 400 ms life is over, and Draw renders it according to id_. Each id expects its own arg_
 * shape, such as an image with a source rectangle for buttons, a Human for characters, or an int
 * rectangle for tabs and boxes. Age is counted in 50 ms steps from time_, so fading and growth
 * follow elapsed time rather than frame count.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;
using java.lang;
using main;
using game;
using form;

namespace surface
{
	public class TouchEffect
	{
		// エフェクト対象のサーフェース
		public SurfaceBase surface_;
		
		// 座標
		public float x_, y_;
		
		// 初速度
		public float vx_, vy_;
		
		// 加速度
		public float ax_, ay_;
		
		// 発生時点時刻
		public long time_;
		
		// タッチオブジェクトキー
		public long key_;

		// 演出番号
		public int id_;
		
		// 引数情報（演出個別情報を入れておく）
		public object arg_;
		
		/// <summary>
		/// Start of the interval Frame integrates over; reset by Init and after each Frame.
		/// </summary>
		internal long lastFrameTime_;				// 前回フレーム描画時刻
		
		/// <summary>
		/// Values of id_ that select a branch in Draw; the ID_BUILDTAB and ID_MAPCHIP branches draw
		/// nothing.
		/// </summary>
		public const int ID_BUTTON = 0;
		public const int ID_BUILDTAB = 1;
		public const int ID_HUMAN = 2;
		public const int ID_MAPCHIP = 3;
		public const int ID_RACE_INFO = 4;
		public const int ID_LOT_BTN = 5;
		public const int ID_TAB = 6;
		public const int ID_GRADATION_BOX = 7;
		
		//**************************************************
		//******** method ********
		public TouchEffect(){}
		
		public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
		{
			Init(surface, id, x, y, component, null);
		}
		public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
		{
			surface_ = surface;
			id_ = id;
			x_ = x;
			y_ = y;
			// Both timestamps start equal, so the first Frame integrates only the time since Init.
			time_ = lastFrameTime_ = JSystem.CurrentTimeMillis();
			
			arg_ = arg;
			
			// Effects made without a component keep key 0.
			key_ = 0;
			if(component != null)
			{
				key_ = component.GetKey();
			}

			// Velocity and acceleration start at zero, so an effect stays put unless a caller sets
			// vx_, vy_, ax_ or ay_ after Init.
			vx_ = vy_ = 0;
			ax_ = ay_ = 0;		// 加速
		}

		public bool Frame()
		{
			// The lifetime is 8 steps of 50 ms, so Frame returns true once 400 ms have passed; the
			// manager then removes the effect.
			int lifeTime = 8;
			// ライフタイム
			int passed = (int)(JSystem.CurrentTimeMillis() - time_)/50;
			
			if(passed >= lifeTime)
			{
				return true;
			}
			
			double pvx = vx_;
			double pvy = vy_;
			// Seconds since the last Frame. Position moves by velocity times this value, then
			// velocity moves by acceleration; e.g. vx_ 100 over 0.05 s moves x_ by 5.
			double fps = (JSystem.CurrentTimeMillis() - lastFrameTime_)/1000.0;
			
			x_ += (float)(vx_*fps);
			y_ += (float)(vy_*fps);
			
			vx_ += (float)(ax_*fps);
			vy_ += (float)(ay_*fps);
			
			// 符号が反転したら停止
			if((pvx >= 0.0f && vx_ < 0.0f) || (vx_ >= 0.0f && pvx < 0.0f))
			{
				// When acceleration carries the x velocity across zero, the velocity is set to
				// zero, so slowing down stops the motion instead of reversing it.
				vx_ = 0.0f;
			}
			
			if((pvy >= 0.0f && vy_ < 0.0f) || (vy_ >= 0.0f && pvy < 0.0f))
			{
				vx_ = 0.0f;
			}
			
			lastFrameTime_ = JSystem.CurrentTimeMillis();
			return false;
		}

		public void Draw(Graphics g)
		{
			// The surface ratio is a percentage; 150 gives effectScale 1.5, which converts effect
			// coordinates into screen pixels.
			float effectScale = surface_.GetScaleRatio()/100.0f;
			
			//---------------
			int passed = (int)(JSystem.CurrentTimeMillis() - time_)/50;
			if(id_ == ID_BUTTON)
			{
				//---------------
				// scale(width) / color(alpha)
				object[] param = (object[])arg_;
				// arg_ is object[]{Image, float[]}. d[0] and d[1] are the base draw width and
				// height, and d[2] to d[5] are the source rectangle, rounded to int.
				Image img = (Image)param[0];
				float[] d = (float[])param[1];

				// ライフタイム
				int alpha = 160 - 18*passed;
				// Fades from 160 by 18 per step. The manager draws before it runs Frame, so at
				// step 8 the effect can still draw once at alpha 16; the guard only returns on
				// later steps.
				if(alpha <= 0)	return;

				// 画像の伸ばし幅
				float rvw = 2.5f*passed*effectScale;
				float rvh = 2.5f*passed*effectScale;

				float viewX = surface_.GetX();
				float viewY = surface_.GetY();

				// 描画位置
				float imgX = (viewX + (x_*effectScale)) - (rvw/2);
				// Moving left and up by half the growth keeps the enlarged image centred on its
				// first spot; at step 4 with effectScale 2, rvw is 20, so it draws 20 px wider and
				// 10 px further left.
				float imgY = (viewY + (y_*effectScale)) - (rvh/2);

				float imgW = d[0]*effectScale;
				float imgH = d[1]*effectScale;
				// Render mode 1 with the current alpha is set only around this draw, and mode 0 is
				// restored right after it.
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.DrawScaledImage(img, imgX, imgY, imgW + rvw, imgH + rvh, (int)(d[2] + 0.5f), (int)(d[3] + 0.5f), (int)(d[4] + 0.5f), (int)(d[5] + 0.5f));
				g.SetRenderMode(0, 255, 0);
			}
			else if(id_ == ID_BUILDTAB)
			{
			}
			else if(id_ == ID_HUMAN)
			{
				AppData data = AppData.GetInstance();
				Human hum = (Human)arg_;
				// Characters of type 4 skip the visibility and list checks; any other human must
				// be visible, still in data.humans_[1] and have paint entries.
				if(hum.type_ != 4)
				{
					if(hum.Visible() == false || data.humans_[1].IndexOf(hum) == -1 || hum.paintNum_ <= 0)		return;
				}
				
				// 描画情報がなければ処理しない
				int[] paintInfo = null;
				// Uses the first paint entry whose element [0] is 1; its elements [3] to [6] feed
				// the draw calls below.
				for(int i2 = 0;i2 < hum.paintNum_;i2++)
				{
					if(hum.paintInfo_[i2][0] == 1)
					{
						paintInfo = hum.paintInfo_[i2];
						break;
					}
				}
				
				if(paintInfo == null)	return;
				
				// ライフタイム
				int alpha = 128 - 15*passed;
				if(alpha <= 0)	return;
				
				int[] rect = hum.GetBoundingRect();
				if(rect == null)	return;

				//--------
				// 全体のスケーリングを維持する
				Matrix matPaint = g.GetMatrix(null);
							
				// アンチエイリアス設定を保存しておく
				bool isEnableAntiAlias = g.IsLinearFilter();

				// The matrix and linear filter setting are saved first and restored in finally, so
				// an exception inside still leaves the Graphics state as it was.
				try
				{
					if(hum.type_ == 4)
					{
						// Game-form characters start at twice their size and grow 0.3 per step. px
						// and py are world coordinates moved by the camera and scaled by the
						// form's percentage, e.g. scale_ 50 halves them.
						float rvw = 2 + passed*0.3f;
						float scaleWorld = data.frmGame_.scale_/100.0f;

						Matrix matDraw = new Matrix();
						
						// ビューの座標を格納
						int px = paintInfo[5] + (GameForm.VIEW_X - data.frmGame_.camX_);
						int py = paintInfo[6] + (GameForm.VIEW_Y - data.frmGame_.camY_);
						
						px = px*data.frmGame_.scale_/100;
						py = py*data.frmGame_.scale_/100;

						// スケーリングしてスクリーン位置に対応させる
						matDraw.PostScale(effectScale, effectScale, 0.0f, 0.0f);

						matDraw.PostTranslate(surface_.GetX(), surface_.GetY());

						// 中央から拡大して、伸ばしていく
						matDraw.PostScale(rvw, rvw, surface_.GetX() + (int)(px*effectScale), surface_.GetY() + (int)((py - rect[3]/3)*effectScale));

						// Growth is centred a third of the bounding height above the paint point.
						// This shift then accounts for the form's world scaling and is zero at
						// scaleWorld 1.
						matDraw.PostTranslate(0.0f, GameForm.VIEW_Y*(1-scaleWorld)*effectScale);
						
						// 出力の上書き
						g.SetMatrix(matDraw);
						
						// 色のオーバーレイ設定
						g.SetRenderMode(1, alpha, 255 - alpha);

						// スケーリングに対応させた描画
						data.DrawChara(g, px, py, paintInfo[3], paintInfo[4], hum.GetCharacter(), 0, -1);
						
						g.SetRenderMode(0, 255, 0);
					}
					else
					{
						// Race characters start at 1.5 and grow 0.15 per step, and an extra
						// race-form scale is applied about the surface origin.
						float rvw = 1.5f + passed*0.3f/2;
						float scaleWorld = data.frmRace_.scale_/100.0f;

						Matrix matDraw = new Matrix();

						// スケーリングしてスクリーン位置に対応させる
						matDraw.PostScale(effectScale, effectScale, 0.0f, 0.0f);
						
						matDraw.PostTranslate(surface_.GetX(), surface_.GetY());

						// 中央から拡大して、伸ばしていく
						matDraw.PostScale(rvw, rvw, surface_.GetX() + (int)(paintInfo[5]*effectScale), surface_.GetY() + (int)((paintInfo[6] - rect[3]/3)*effectScale));
						
						matDraw.PostScale(scaleWorld, scaleWorld, surface_.GetX(), surface_.GetY());
						matDraw.PostTranslate(0.0f, RaceForm.VIEW_Y*(1-scaleWorld)*effectScale);
						
						// 出力の上書き
						g.SetMatrix(matDraw);
						
						// 色のオーバーレイ設定
						g.SetRenderMode(1, alpha, 255 - alpha);

						// スケーリングに対応させた描画
						g.LinearFilter(true);
						data.DrawCar(g, paintInfo[5], paintInfo[6], hum, -1, 16);
						
						g.SetRenderMode(0, 255, 0);
					}
					
				}
				finally
				{
					// 変更したアンチエイリアス設定値を復元する
					g.LinearFilter(isEnableAntiAlias);
					
					// 元のマトリクスを復元する
					// 途中で処理を抜けると崩れるので、finallyで回復する
					g.SetMatrix(matPaint);
				}
			}
			else if(id_ == ID_MAPCHIP)
			{
			}
			else if(id_ == ID_RACE_INFO)
			{
				// arg_ is an int[] with at least six entries: t[1] and t[2] offset the position,
				// and t[5] can narrow the drawn width.
				int[] t = (int[])arg_;

				// ライフタイム
				int alpha = 160 - 18*passed;
				if(alpha <= 0)	return;

				
				AppData data = AppData.GetInstance();
				
				// The sprite record supplies the image index in conf[1] and the source x, y, width
				// and height in conf[2] to conf[5].
				int[] conf = data.resRace_.seb[3].GetSprite(0, 0);
				Image img = data.resRace_.img[conf[1]];

				float rvw = 2.5f*passed*effectScale;
				float rvh = 2.5f*passed*effectScale;

				float viewX = surface_.GetX();
				float viewY = surface_.GetY();

				// 描画位置
				float imgX = viewX + (x_ + t[1])*effectScale - rvw/2;
				float imgY = viewY + (y_ + t[2])*effectScale - rvh/2;

				float imgW = conf[4]*effectScale;
				float imgH = conf[5]*effectScale;
				float imgWT = imgW;
				
				int view_w = conf[4];
				// A t[5] below the sprite width clips both source and destination to that width;
				// e.g. 40 against a 64 wide sprite shows its left 40 px.
				if(t[5] < conf[4])
				{
					imgWT = t[5]*effectScale;
					view_w = t[5];
				}

				g.SetRenderMode(1, alpha, 255 - alpha);
				g.DrawScaledImage(
						img, 
						imgX, 
						imgY, 
						imgWT + rvw, imgH + rvh, conf[2], conf[3], view_w, conf[5]);
				g.SetRenderMode(0, 255, 0);
			}
			else if(id_ == ID_LOT_BTN)
			{
				AppData data = AppData.GetInstance();

				// arg_ is a rectangle x, y, width, height. The lottery sprite grows by 5% per step
				// about its centre, e.g. 1.2 at step 4.
				int[] t = (int[])arg_;

				// ライフタイム
				int alpha = 180 - 20*passed;
				if(alpha <= 0)	return;

				Matrix matPaint = g.GetMatrix(null);
				try
				{
					// 画像の伸ばし幅
					float rate = 1.0f + 0.05f*passed;

					// 描画位置
					int px = t[0] + t[2]/2;
					int py = t[1] + t[3]/2;

					float imgX = px;
					float imgY = py;

					// 描画器のマトリクスが伝播していないので、自前で計算して変換・描画を行う
					{
						// A fresh matrix maps effect coordinates to the screen: it scales by
						// effectScale, moves to the surface, then grows about the scaled centre.
						// The caller's matrix comes back in finally.
						Matrix matDraws = new Matrix();

						// スケーリングしてスクリーン位置に対応させる
						matDraws.PostScale(effectScale, effectScale, 0.0f, 0.0f);	
						matDraws.PostTranslate(surface_.GetX(), surface_.GetY());

						matDraws.PostScale(rate, rate, surface_.GetX() + (int)(imgX*effectScale), surface_.GetY() + (int)(imgY*effectScale));
						
						// 出力の上書き
						g.SetMatrix(matDraws);

						g.SetRenderMode(1, alpha, 255 - alpha);
						data.resLottery_.DrawSeb(g, imgX, imgY, 18, 1);
						g.SetRenderMode(0, 255, 0);
					}
				}
				finally
				{
					g.SetMatrix(matPaint);
				}
			}
			else if(id_ == ID_TAB)
			{
				AppData data = AppData.GetInstance();

				// Same rectangle layout and growth as ID_LOT_BTN, but it draws
				// AppData.FillGradientRect over the rectangle instead of a sprite.
				int[] t = (int[])arg_;

				// ライフタイム
				int alpha = 180 - 20*passed;
				if(alpha <= 0)	return;

				Matrix matPaint = g.GetMatrix(null);
				try
				{
					// 画像の伸ばし幅
					float rate = 1.0f + 0.05f*passed;

					// 描画位置
					int px = t[0] + t[2]/2;
					int py = t[1] + t[3]/2;

					// 描画器のマトリクスが伝播していないので、自前で計算して変換・描画を行う
					{
						Matrix matDraws = new Matrix();

						// スケーリングしてスクリーン位置に対応させる
						matDraws.PostScale(effectScale, effectScale, 0.0f, 0.0f);	
						matDraws.PostTranslate(surface_.GetX(), surface_.GetY());

						matDraws.PostScale(rate, rate, surface_.GetX() + (int)(px*effectScale), surface_.GetY() + (int)(py*effectScale));

						// 出力の上書き
						g.SetMatrix(matDraws);

						// 色のオーバーレイ設定
						g.SetRenderMode(1, alpha, 255 - alpha);
						AppData.FillGradientRect(g, t[0], t[1], t[2], t[3], 251, 213, 104, 248, 246, 223, 0);
						g.SetRenderMode(0, 255, 0);
					}
				}
				finally
				{
					g.SetMatrix(matPaint);
				}
			}
			else if(id_ == ID_GRADATION_BOX)
			{
				int[] t = (int[])arg_;

				// ライフタイム
				int alpha = 160 - 18*passed;
				if(alpha <= 0)	return;
				
				Matrix matPaint = g.GetMatrix(null);
				try
				{
					// 描画器のマトリクスが伝播していないので、自前で計算して変換・描画を行う
					{
						Matrix matDraws = new Matrix();

						// Grows 2.5% per step about the rectangle centre, which is computed in
						// screen units.
						float rate = 1.0f + 0.025f*passed;
						float rate2 = 1.0f;

						// スケーリングしてスクリーン位置に対応させる
						matDraws.PostScale(effectScale, effectScale, 0.0f, 0.0f);	
						matDraws.PostTranslate(0, 0);

						matDraws.PostScale(rate, rate, surface_.GetX() + (int)((t[0]*effectScale) + (t[2]/2*effectScale)), surface_.GetY() + (int)((t[1]*effectScale) + (t[3]/2*effectScale)));
						matDraws.PostScale(rate2, rate2, surface_.GetX(), surface_.GetY());

						matDraws.PostTranslate(0.00f, 0.00f*(1-rate2)*effectScale);

						// 出力の上書き
						g.SetMatrix(matDraws);

						// 色のオーバーレイ設定
						g.SetRenderMode(1, alpha, 255 - alpha);
						FillRect3(g, t[0], t[1], t[2], t[3], Graphics.GetColorOfRGB(188, 146, 119), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(220, 255, 91));
						g.SetRenderMode(0, 255, 0);
					}
				}
				finally
				{
					g.SetMatrix(matPaint);
				}
				g.SetRenderMode(0, 255, 0);
			}
		}
		
		/// <summary>
		/// Draws two outline rings and a fill. Width 10 gives an outer rect of 9 from x, an inner
		/// one of 7 from x+1 and a 6 wide fill from x+2, so the three colours nest inside the
		/// rectangle.
		/// </summary>
		public static void FillRect3(Graphics g, float x, float y, float width, float height, int color1, int color2, int color3)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width - 1, height - 1);

			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 3, height - 3);

			g.SetColor(color3);
			g.FillRect(x + 2, y + 2, width - 4, height - 4);
		}
	}
}
