/*
 * Draws two SubForm windows: a sponsor fee payment table and a car setup or running view. Both
 * read state prepared elsewhere (qlistL1_, qlist2_, qlist3_, ary4_, page_, select_, frame_) and
 * register touch areas through GameView.AddTouch. Drawing also advances state: post-incremented
 * qlist2_ counters feed Graph.Easing, human_.frame_ ticks, and value1_/value2_ move on every draw.
 * So the result depends on how many frames have been drawn, not only on the data.
 */
using data;
using game;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// On page_ 0 this shows base fee and bonus columns; on page_ 1 it shows item benefits.
		/// qlistL1_ holds one row per sponsor plus a final total row at index sp.Length, and a
		/// negative cell is left blank.
		/// </summary>
		private void TYPE_SPONSOR_PAY_Draw(Graphics g)
		{
			string title = LT("ｽﾎﾟﾝｻｰ料の支払い");
			SponsorData[] sp = apdat_.GetContractSponsors();
			
			// The window grows by the 18 px row step for each sponsor beyond four; six sponsors
			// give 162 + 2*18 = 198.
			int base_height = 162;
			if(sp.Length > 4) {
				base_height += (sp.Length - 4) * 18;
			}
			
			int[] wr = this.DrawWindow(g, 232, base_height, title, 8, 8, 21, 4);
			
			// wr[9] and wr[7] serve as the content's left and right edges, and wr[6] and wr[8] as
			// its top and bottom. x3 and x4 are column dividers set 52 px apart, leftwards from
			// the right edge.
			int x = wr[9] + 5;
			int x3 = wr[7] - 5 - 52 + 3;
			int x4 = x3 - 52;
			int y = wr[6];
			
			y = wr[6] + 6;
			
			g.PushFont(10);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT("ｽﾎﾟﾝｻｰ"), wr[9] + (x4 - wr[9]) / 2, y + 1, 2);
			
			if(this.page_ == 0) {
				g.DrawString(LT("基本料"), x4 + (x3 - x4) / 2, y + 1, 2);
				g.DrawString(LT("ﾎﾞｰﾅｽ"), x3 + (wr[7] - x3) / 2, y + 1, 2);
			}
			else {
				g.DrawString(LT("支給品"), x3, y + 1, 2);
			}
			y += 14;
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			
			g.DrawLine(wr[9] + 2, y, wr[7] - 3, y, 1);
			y += 5;
			
			for(int i = 0; i < sp.Length; i++) {
				SponsorData s = sp[i];
				// On page_ 0 the icon and name wait until column 0 of the row is non-negative;
				// page_ 1 always shows them.
				if(this.page_ == 1 || this.qlistL1_[i][0] >= 0) {
					this.apdat_.resCom_.DrawSeb(g, x, y - 2, 8, s.icon_);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(s.name_, x + 20, y + 1);
				}
					
				if(this.page_ == 0) {
					int localAddToNum = 0;
					int localAddToNum2 = 0;
					int plusWidth = 0;

					//固定費
					if(this.qlistL1_[i][1] >= 0) {
						// Amounts are right-anchored (anchor 4), and values of 10000 or more shift
						// 2 px right. plusWidth and localAddToNum stay zero here.
						int xx5 = wr[7] - 5 - 52 + plusWidth;
						if(qlistL1_[i][1] >= 10000) {
							xx5 += 2;
						}
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						// The post-increment advances this cell's easing counter on each draw, so
						// the offset animates over successive frames.
						g.DrawString(YEN(qlistL1_[i][1]), xx5 + Graph.Easing(-1, 0, 1, this.qlist2_[i][1]++) + localAddToNum, y + 1 + localAddToNum2, 4);
					}
					
					//ボーナス
					if(this.qlistL1_[i][2] >= 0) {
						int xx6 = wr[7] - 5 + plusWidth;
						if(qlistL1_[i][2] >= 10000) {
							xx6 += 2;
						}
						
						g.SetColor(30, 30, 30);
						g.DrawString(YEN(qlistL1_[i][2]), xx6 + Graph.Easing(-1, 0, 1, this.qlist2_[i][2]++), y + 1 + localAddToNum2, 4);
					}
				}
				else {
					// Only benefitType_ 2 rows draw an item, indexed by benefitContents_. The
					// extra marker appears when stock is at or below benefitValue_.
					if(s.benefitType_ == 2) {
						ItemData it = apdat_.itemData_[s.benefitContents_];
						apdat_.DrawIcon(g, x4 + 4, y - 2, it);
						g.SetColor(30, 30, 30);
						g.DrawText(it.name_, x4 + 4 + 18, y, 47, 0);
						if(it.GetStock() <= s.benefitValue_) {
							apdat_.resGame_.DrawSebAnchor(g, wr[7] - 5, y + 0.5f, 103, 0, 4);
						}
					}
				}
				y += 18;
			}
			// yy is the separator above the total row, one 18 px row up from the bottom edge.
			int yy = wr[8] - 3 - 18;
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			g.DrawLine(x4, wr[6] + 2, x4, wr[8] - 3, 1);
			if(page_ == 0) {
				g.DrawLine(x3, wr[6] + 2, x3, yy, 1);
				
			}
			g.DrawLine(wr[9] + 2, yy, wr[7] - 3, yy, 1);
			
			y = wr[8] - 17;
			
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT("合計"), wr[9] + (x4 - wr[9]) / 2, y + 1, 2);
			
			// The total uses the extra row at index sp.Length, and its easing counter is column 2
			// of that row.
			if(this.page_ == 1 || this.qlistL1_[sp.Length][0] >= 0) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(YEN(this.qlistL1_[sp.Length][0]), x4 + (wr[7] - x4) / 2, y + 1 + Graph.Easing(-2, 0, 1, this.qlist2_[sp.Length][2]++), 2);
			}
			
			g.PopFont();

			//-----------------------------------
			//タッチ判定描画
			//-----------------------------------
			
			if(this.page_ == 0) {
				// The button appears only once select_ reaches qlistL1_.Length, past every sponsor
				// row and the total row.
				if(this.select_ >= this.qlistL1_.Length) {
					int cnt = 0;
					for(int i = 0; i < sp.Length; i++) {
						if(sp[i].benefitType_ == 2) {
							cnt++;
						}
					}
					y = GetBoxFooterY(wr[8]);
					// Any item-giving sponsor (benefitType_ 2) makes page 0 offer "next" to the
					// item page; otherwise it offers "receive" directly. Both use touch id 2.
					int[] ui = this.DrawCommand(g, cnt > 0 ? LT("次へ") : LT("受け取る"), 120, y, 2, true, 10, true);
					GameView.AddTouch(g, 2, ui[0], ui[1], ui[2], ui[3]);
				}
			}
			else {
				if(this.select_ >= this.qlistL1_.Length) {
					y = GetBoxFooterY(wr[8]);
					int[] ui = this.DrawCommand(g, LT("受け取る"), 120, y, 2, true, 10, true);
					GameView.AddTouch(g, 2, ui[0], ui[1], ui[2], ui[3]);
				}
			}
		}
		
		/// <summary>
		/// value3_ == 1 makes the window 16 px taller. entry_.type_ 4 switches the title and skips
		/// the time display further down.
		/// </summary>
		private void TYPE_SETUP_Draw(Graphics g)
		{
			Character c = human_.driver_;
			int hh = 0;
			if(this.value3_ == 1) {
				hh = 16;
			}
			string taketori = LT("<0> 走行中");
			if(this.entry_.type_ == 4) {
				taketori = LT("<0> 練習中");
			}
			int[] wr = this.DrawWindow(g, 218, 206 + hh, LT(taketori, c.name_), 8, 8, 8, 4);
			
			// The rectangle is the window interior inset by 2 px, and the clip keeps the car view
			// and the list inside it.
			int rx = wr[9] + 2;
			int ry = wr[6] + 2;
			int rw = wr[7] - wr[9] - 4;
			int rh = wr[8] - wr[6] - 4;

			g.SetClip(rx, ry, rw, rh);
			int render_h = wr[8] - 140;
			int y1 = render_h + 12;
			
			// carSetup_[10] goes to the view and is also subtracted from the car's x, while
			// carSetup_[0] and [1] offset the car.
			apdat_.mapRace_.DrawViewFactorBegin(g, wr[9], wr[6], wr[7], wr[8], this.carSetup_[10], 5);
			

			int unity_yy = y1 + 30 + 15 + this.carSetup_[1];
			int unity_xx = wr[7] + this.carSetup_[0] - this.carSetup_[10];
			
			int gg = 0;
			if(c.useAuraType_ != 2) gg = 16;
			
			// Zeroing rapid_ and bumping frame_ on each draw keeps the car animating in place.
			human_.rapid_ = 0;
			human_.frame_++;
			this.apdat_.DrawCar(g, unity_xx, unity_yy, human_, 5, gg);
			apdat_.mapRace_.DrawViewFactorEnd(g);
			
			int ggg = 8;
			float xxx = rx + 4;
			float yyy = ry + 4;
			g.PushFont(ggg);
			// Each ary4_ entry is {icon (SkillData or int sprite), label, percent}. Icons are
			// scaled by 8/14 to the font size. Positive percents draw cyan with "+", negatives
			// draw red, and zero draws no number. Rows step 10.5 px.
			for(int i = 0; i < ary4_.Size(); i++){
				object[] o = (object[])ary4_.ElementAt(i);
				float xxx2 = xxx + 80;
				
				data.SkillData ss = null;
				if(o[0] is data.SkillData) {
					ss = (data.SkillData)o[0];
				}
				
				g.SetColor(0, 0, 0, 128);
				g.FillRect(xxx - 1, yyy - 1, xxx2 - xxx + 2, ggg + 2);
				g.SetColor(255, 255, 255);
				
				if(ss != null) {
					float s = ggg / 14f;
					g.PushMatrix(Matrix.ScaleTemporary(s, s, 0, 0));
					this.apdat_.DrawIcon(g, xxx, yyy, ss);
					g.PopMatrix();
				}
				
				if(o[0] is int) {
					float s = ggg / 14f;
					g.PushMatrix(Matrix.ScaleTemporary(s, s, 0, 0));
					this.apdat_.resCom_.DrawSeb(g, xxx, yyy, 160, (int)o[0]);
					g.PopMatrix();
				}
				
				g.DrawString((string)o[1], xxx + 10, yyy);
				
				int num = (int)o[2];
				if(num > 0){
					g.SetColor(0, 255, 255);
					g.DrawString("+" + num + "%", xxx2, yyy, 4);
				}
				else if(num < 0){
					g.SetColor(255, 90, 90);
					g.DrawString(num + "%", xxx2, yyy, 4);
				}
				yyy += ggg + 2.5f;
			}
			g.PopFont();
			
			if(this.page_ == 4){
				int id = -1;
				// Bubble id follows mode_ 0 to 3, and a mode_ outside that range leaves -1. A fuel
				// ratio under 100 overrides it with 42.
				if(this.mode_ == 0) {
					id = 4;
				}
				else if(this.mode_ == 1) {
					id = 2;
				}
				else if(this.mode_ == 2) {
					id = 3;
				}
				else if(this.mode_ == 3) {
					id = 5;
				}
				
				if(human_.fuelSpeckRatio_ < 100) {
					id = 42;
				}
				
				apdat_.DrawFukidashi(g, unity_xx, unity_yy - 30 - human_.car_.GetData().fukiHeight_ - (int)human_.GetH(), id, 1);
			}
			

			
			//オーラ
			if(c.useAuraType_ == 2 && page_ == 0 && 12 < frame_ && frame_ < 42 ) {
				apdat_.DrawFukidashi(g, unity_xx, unity_yy - 30 - human_.car_.GetData().fukiHeight_ - (int)human_.GetH(), 21, 1);
			}
				
			
			if(this.entry_.type_ != 4) {
			
				if(this.page_ == 4 && frame_ > 20) {
					int unity_yy2 = y1 + 30 + 15 + this.carSetup_[9];
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawStringBold(this.apdat_.GetTimeString(result_), 120, unity_yy2 - 23, Graphics.GetColorOfRGB(0, 0, 255), 2);
				}
			
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold(LT("ﾄｯﾌﾟﾀｲﾑ"), wr[7] - 5 - 56, wr[6] + 5, Graphics.GetColorOfRGB(60, 100, 200), 4);
				
				string tt = "--:--:--";
				// An arg3_ of -1 means no top time yet, so the placeholder stays.
				if(this.arg3_ != -1) {
					tt = apdat_.GetTimeString(this.arg3_);
				}
				
				
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold(tt, wr[7] - 5, wr[6] + 5, Graphics.GetColorOfRGB(30, 30, 30), 4);
			}
			g.ClearClip();
						
			this.apdat_.resCom_.DrawSeb(g, wr[9] + 2, wr[6] + 2, 2, 4);
			this.apdat_.resCom_.DrawSeb(g, wr[7] - 4, wr[6] + 2, 2, 5);

			// value1_ grows by 13 per draw. Once it passes xx, value2_ holds the overshoot, frozen
			// on page 4 after frame 10.
			this.value1_ += 13;
			int xx = wr[9] + (wr[7] - wr[9]) / 2 - 40;
			if(xx < this.value1_) {
				if(this.page_ < 4 || this.frame_ < 10) {
					this.value2_ = this.value1_ - xx;
				}
			}
			
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			// The sprite bounds are halved to match the half-scale matrix pushed above. That keeps
			// the panel centred on x = 120.
			int wid = apdat_.resRace_.seb[34].GetBoundingRect()[2] / 2;
			int hei = apdat_.resRace_.seb[34].GetBoundingRect()[3] / 2;
			
				int panelX = 120 - wid / 2;
				int panelY = wr[8] - hei - 5;
				apdat_.resRace_.DrawSeb(g, panelX, panelY, 34);
				
				int xxx3 = panelX + 16;
				int yyy2 = panelY + 22;
				int www2 = 52;
				int hhh2 = 44;
				int[] bb = {1, 2, 3};
				
				for(int i = 0; i < bb.Length; i++) {
					int xxx4 = xxx3 + 31 * i;
					int yyy3 = yyy2;
					
					int dd = 22;
					g.PushClip(xxx4, yyy3, www2, hhh2);
					// qlist3_[i][0] % 100 gives a scroll fraction of one 22 px cell; 50 shifts by
					// 50*22/100 = 11 px. The three values in qlist2_[i] are drawn one cell apart
					// around that point inside the clip, like a rolling reel.
					int rrr = yyy3 + hhh2 / 4 - dd / 2 - ((int)this.qlist3_[i][0] % 100 * dd / 100);
					for(int j = 0; j < 3; j++) {
						int yyy4 = rrr + (j - 1) * dd;
						int lll = main.Util.GetNumFigures(this.qlist2_[i][j]);
						// Values with three or more digits are squeezed to 0.8 width to fit the
						// reel.
						if(lll >= 3) {
							g.PushMatrix(Matrix.ScaleTemporary(0.8f, 1, 0, 0));
						}
						apdat_.DrawNumImage(g, 119, this.qlist2_[i][j], xxx4 + www2 / 2 / 2, yyy4 + dd / 2, 0, 34);
						if(lll >= 3) {
							g.PopMatrix();
						}
					}
					g.PopClip();
					this.apdat_.resRace_.DrawSeb(g, xxx4, yyy3, 35);

				}
				g.PopMatrix();
				
				for(int i = 0; i < bb.Length; i++) {
					int xxx4 = xxx3 + 31 * i;
					
					// A marker is shown when qlist3_[i][1] is at least 3 and saved slot 41+i is
					// positive but below list1_[i].
					if(qlist3_[i][1] >= 3 && apdat_.save_.ints[41 + i] > 0 && apdat_.save_.ints[41 + i] < list1_[i])
					{
						apdat_.resCom_.DrawSebAnchor(g, xxx4 + www2 / 2 / 2, panelY + hei - 10, 64, 0, 2);
					}
				}
			
			if(this.page_ == 4 && frame_ > 20) {
				int b = frame_- 20;
				// After frame 20 on page 4 the sprite blinks, toggling every 12 frames.
				if((b / 12) % 2 == 0) {
					apdat_.resCom_.DrawSeb(g, wr[1] - 12, wr[2] - 8, 5, 2);
				}
			}

			//===============================================
			//タッチ判定描画
			//===============================================
			surface.GameView.AddTouch(4);
			
			if(c.auraLevel_ != -1) {
				// The aura prompt shows while auraLevel_ is not -1, on pages below 3, or during
				// the first 10 frames of page 3.
				if(this.page_ < 3 || this.page_ == 3 && this.frame_ < 10) {
					string text = LT("オーラを使って性能アップ!!");
					
					int w2 = g.StringWidth(text) + 10;
					xxx = 120 - w2 / 2;
					yyy = wr[2] + 3;
					bool tt = view_.CheckTouch(3, 1310720);
					int[] spr = apdat_.resRace_.seb[64].GetSprite(1, 0);
					// The first pass draws the plate and the text. The second pass runs only while
					// touch 3 is held and redraws the plate in another render mode.
					for(int i = 0; i < 2; i++) {
						if(i == 1 && !tt) {
							break;
						}
						if(i == 1) {
							g.PushRenderMode(1, 128, 255);
						}
						apdat_.resRace_.DrawSebAnchor(g, xxx, yyy, 64, 0, 4);
						
						// The middle strip is tiled in chunks up to spr[4] wide; w2 = 100 with
						// spr[4] = 40 gives 40, 40, 20.
						for(int j = 0; j < w2; ) {
							int ww2 = main.AppData.ClampMax(spr[4], w2 - j);
							g.DrawImage(apdat_.resRace_.img[spr[1]], xxx + j, yyy, spr[2], spr[3], ww2, spr[5]);
							j += ww2;
						}
						apdat_.resRace_.DrawSebAnchor(g, xxx + w2, yyy, 64, 2, 1);
						if(i == 1) {
							g.PopRenderMode();
						}
						g.SetColor(255, 255, 0);

						if(i == 0) {
							main.Util.DrawStringShadow(g, text, 120, yyy + 4, Graphics.GetColorOfRGB(0, 0, 0), 2);
						}
					}
					// Touch id 3 covers the same rectangle as the plate, so the held check above
					// matches what was drawn.
					GameView.AddTouch(g, 3, (int)xxx, (int)yyy, w2, spr[5], 1310720, TouchOption.Create(1024).Keys(33554432));
				}
			}
		}
		
	}
}
