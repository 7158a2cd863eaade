/*
 * Singleton overlay surface drawn above the game view. Draw may show a data-code line, then stops
 * on the title form or without a save; otherwise it draws a touch-guide arrow and new-item badges
 * by the soft labels, then a black fade set by SetFade, and advances a frame counter that makes
 * those marks shift.
 */
using System;
using java.util;
using main;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.surface;

namespace surface {

	public class GameFront : SurfaceBase {

		public enum Fade {
			None, In, Out
		}

		internal static GameFront instance_;

		internal IApplication app_;
		internal Canvas canvas_;
		internal TouchEffectManager effMan_;
		internal form.FormManager formMan_;
		public Fade fadeMode_;
		/// <summary>
		/// fadeFrame_ counts fade frames drawn from 0; the fade ends once it passes fadeLength_.
		/// </summary>
		public int fadeFrame_;
		public int fadeLength_;

		private int frame_;

		/**
		 * コンストラクタ
		 */
		private GameFront()
		{
			this.app_ = IApplication.GetCurrentApp();
			this.canvas_ = Canvas.GetInstance();
			this.effMan_ = TouchEffectManager.GetInstance();
			this.formMan_ = form.FormManager.GetInstance();
			IApplication app = IApplication.GetCurrentApp();
			SetScaleRatio(app.GetScaleRatio(false));
		}

		/**
		 * インスタンスを取得
		 */
		public static GameFront GetInstance()
		{
			if (GameFront.instance_ == null)
			{
				GameFront.instance_ = new GameFront();
			}
			return GameFront.instance_;
		}

		public void SetFade(Fade fade, int length)
		{
			this.fadeMode_ = fade;
			// Resetting to frame 0 lets a new fade replace one still running.
			this.fadeFrame_ = 0;
			this.fadeLength_ = length;
		}

		public override void RotateClear()
		{
		}

		protected override void OnTouchEvent(TouchEvent e)
		{
		}

		public override bool IsGameSurface()
		{
			return false;
		}

		/**
		 * 描画
		 */
		public override void Draw(Graphics g)
		{
			GameView man = GameView.GetInstance();
			GamePad pad = GamePad.GetInstance();
			// This local AppData shadows the app_ field, which holds the IApplication.
			AppData app_ = AppData.GetInstance();
			form.FormManager formMan = form.FormManager.GetInstance();

			// Draws the label and saved string strs[6] in a yellow tag twice, at the bottom and
			// top, under the game view's scale.
			if (app_.sysSave_.ints[19] == 0 && app_.sysSave_.ints[27] == 1)
			{
				float scale = man.GetScaleRatio() / 100f;
				g.PushMatrix(Matrix.Scale(scale, scale, 0, 0));
				g.SetColor(255, 255, 255);
				g.DrawString(bririlin.unity.util.Language.LT("ﾃﾞｰﾀｺｰﾄﾞ") + " 『<co=255,255,0>" + app_.sysSave_.strs[6] + "</co>』", GetGameWidth() / 2, GetGameHeight() - 4, 66);
				g.DrawString(bririlin.unity.util.Language.LT("ﾃﾞｰﾀｺｰﾄﾞ") + " 『<co=255,255,0>" + app_.sysSave_.strs[6] + "</co>』", GetGameWidth() / 2, 1, 18);
				g.PopMatrix();
			}

			FormBase bottomForm = formMan.GetForm(0);
			if (bottomForm == app_.frmTitle_ || app_.save_ == null)
			{
				return;
			}

			FormBase topForm = formMan.GetTopForm();

			bool downGuide = false;
			bool upGuide = false;
			for (int i = 0; i < app_.touchGuide_.Length; i++)
			{
				if (!app_.IsTouchGuideVisible(i))
				{
					continue;
				}

				// Only guides whose first parameter is 0 set upGuide, and only while the right
				// soft label matches the localized softLabels_[8].
				if (AppData.TOUCHGUIDE_PARAMS[i][0] == 0)
				{
					if (canvas_.GetSoftLabelR() == system.BririlinText.LT(AppData.softLabels_[8]))
					{
						upGuide = true;
					}
				}
			}

			g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
			Font font = g.GetFont();
			try
			{
				int ay = man.GetY() + man.GetHeight();
				float scale = man.GetScaleRatio() / 100f;
				g.PushMatrix(Matrix.Scale(scale, scale, 0, 0));
				if (pad.mode_ != 4)
				{
					if (downGuide)
					{
						// frame_ / 10 % 2 is 0 for frames 0-9 and 1 for 10-19, so the mark shifts
						// down by scale every ten frames.
						app_.resCom_.DrawSeb(g, 43 * pad.GetScaleRatio() / 100f, ay + 15 + this.frame_ / 10 % 2 * scale, 113, 2);
					}
					if (upGuide)
					{
						app_.resCom_.DrawSeb(g, GetWidth() - 43 * pad.GetScaleRatio() / 100f, ay + 15 + this.frame_ / 10 % 2 * scale, 113, 2);
					}
					// This PopMatrix only runs outside pad mode 4; in mode 4 the else branch below
					// pops the pushed scale.
					g.PopMatrix();
					// The badges are drawn after the pop, so positions are unscaled and scale is
					// passed in.
					String softLabelL = canvas_.GetSoftLabelL();
					if (softLabelL == (AppData.softLabels_[34]))
					{
						if (form.SubForm.CheckNewMenu(16))
						{
							app_.DrawNew(g, 7 * pad.GetScaleRatio() / 100f, ay + 3 + this.frame_ / 10 % 2 * scale, 0, scale);
						}
					}
					if (canvas_.GetSoftLabelR() == (AppData.softLabels_[8]))
					{
						if (form.SubForm.CheckNewMenu(-1))
						{
							app_.DrawNew(g, GetWidth() - 75 * pad.GetScaleRatio() / 100f, ay + 3 + this.frame_ / 10 % 2 * scale, 0, scale);
						}
					}
				}
				else
				{
					g.PopMatrix();
				}

				if (this.fadeMode_ != Fade.None)
				{
					int alpha;
					if (this.fadeMode_ == Fade.In)
					{
						// In eases alpha from 255 toward 0 and Out from 0 toward 255 over
						// fadeLength_ frames.
						alpha = bririlin.unity.graph.Graph.Easing(255, 0, this.fadeLength_, this.fadeFrame_);
					}
					else
					{
						alpha = bririlin.unity.graph.Graph.Easing(0, 255, this.fadeLength_, this.fadeFrame_);
					}
					g.SetColor(0, 0, 0, alpha);
					g.FillRect(0, 0, GetGameWidth(), GetGameHeight());
					this.fadeFrame_++;
					// Frames 0 through fadeLength_ are drawn, so a length of 10 gives 11 fade
					// frames.
					if (this.fadeFrame_ > this.fadeLength_)
					{
						this.fadeMode_ = Fade.None;
					}
				}

				frame_++;
			}
			finally
			{
				// Restores the saved font and clears the render rectangle even if drawing throws.
				g.SetFont(font);
				g.ClearRenderRect();
			}
		}
	}
}
