/*
 * Draws three SubForm window layouts: the owner's career sheet with its skill gauge and friend
 * team, the animated evolution result, and the evolution confirmation window for a car, kit or
 * part. Each method builds its frame with DrawWindow and reads positions from the returned array,
 * using draw[6] and draw[8] as the top and bottom edges and draw[9] and draw[7] as the left and
 * right edges. Each method also registers touch areas through GameView.AddTouch, which the view
 * checks on later frames with CheckTouch. The result screen is driven by frame_, and the
 * confirmation window reads state set elsewhere on the form: data_, car_, kit_, parts_, list1_,
 * dataList_ and select_.
 */
using System;
using bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.graph;
using main;
using data;
using game;
using bririlin.unity.form;
using surface;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		//-------------------------------------------------------------------------
		// オーナー情報
		private void TYPE_OWNER_INFO_Draw(Graphics g) {
			CareerData careerData = apdat_.owner_.GetCareer();

			// The career's call_ is filled into the caption's <0> slot, so the title changes with
			// the career.
			int[] draw = DrawWindow(g, 202, 186, LT("<0>情報", careerData.call_), 8, 8, 21, 4);
			int left = draw[9] + 10;
			int top = GetBoxHeaderY(draw[6]);

			apdat_.DrawOwner(g, draw[9] + 25, draw[6] + 47, 27, apdat_.GetBodyFrame(27, loopCounter_), apdat_.owner_);

			DrawScroll(g, draw, 2, 1, 0, -1);

			g.PushFont(10);
			int x = draw[9] + 50;
			top = draw[6] + 10;

			g.SetColor(60, 100, 200);
			g.DrawString(LT("経歴"), x, top);

			g.SetColor(30, 30, 30);
			g.DrawString(careerData.name_, x + 25, top);

			// The change button appears only while item 316 has a shop, that is while saleShop_ is
			// not -1. Its style switches from 4 to 5 when GetStock() reports zero stock, and it
			// registers touch area 3 with id 1.
			if(apdat_.itemData_[316].saleShop_ != -1) {
				int type = 4;
				if(apdat_.itemData_[316].GetStock() == 0) {
					type = 5;
				}
				int[] rect = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
					btnG.PushFont(7);
					string text = LT("変更");
					btnG.SetColor(255, 255, 255);
					btnG.DrawStringBold(text, btnX + btnW / 2, btnY + 3, Graphics.GetColorOfRGB(60, 100, 200), 2);
					btnG.PopFont();
				}, draw[7] - 8, top - 2, apdat_.resGame_.seb[38], type, 40, view_.CheckTouch(3, 1), 4);
				GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], 1, TouchOption.Create(1024).Keys(67108864));
			}

			top += 14;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("特技"), x, top);

			g.SetColor(30, 30, 30);
			g.DrawString(careerData.GetSKill().name_, x + 25, top);
			g.PopFont();

			top += 12;
			// Splits the free width into three equal segments. gaugeTotalW adds 2 px for the outer
			// caps and 2 px for the dividers, though the loop below never reads it.
			int gaugeW = (draw[7] - 10 - x - 2) / 3;
			int gaugeTotalW = gaugeW * 3 + 2 + 2;
			int dx = x;

			apdat_.resGame_.DrawSeb(g, dx, top, 123, 0);
			dx++;
			for(int i = 0; i < 3; i++) {
				// Each segment holds 100 points of skillGauge_. For a gauge of 250, the three
				// values clamp to 100, 100 and 50, so the first two segments are full and the
				// third is partly filled.
				int value = AppData.Clamp((int)apdat_.owner_.skillGauge_ - i * 100, 0, 100);
				apdat_.DrawSebRepeat(g, apdat_.resGame_, dx, top, 123, 1, gaugeW);

				if(value > 0) {
					apdat_.DrawSebRepeat(g, apdat_.resGame_, dx, top + 1, 123, 4 + i, Graph.Easing(1, gaugeW, 100, value));
				}
				dx += gaugeW;
				// After the last segment an end cap (frame 2) is drawn instead of a divider (frame
				// 3). Each cap or divider takes the extra 1 px that dx++ adds.
				if(i == (3 - 1)) {
					apdat_.resGame_.DrawSeb(g, dx, top, 123, 2);
				} else {
					apdat_.resGame_.DrawSeb(g, dx, top, 123, 3);
				}
				dx++;
			}

			if(owner_.skillGauge_ < owner_.GetSkillGaugeMax()) {
				// Remaining time is the time needed for the missing points minus the time since
				// skillTime_. For example, with max 300, gauge 250 and gauge time 600000, the
				// share is 50*600000/300 = 100000, and 20000 ms already passed leaves 80000. When
				// the gauge is full, a fixed marker is shown instead.
				long t = (long)((owner_.GetSkillGaugeMax() - owner_.skillGauge_) * owner_.GetSkillGaugeTime() / owner_.GetSkillGaugeMax()) - (AppData.GetTimeMillis() - owner_.skillTime_);
				apdat_.DrawTimeDigital(g, dx + 2, top + 4, t, 4);
			} else {
				apdat_.resCom_.DrawSebAnchor(g, dx + 2, top + 4, 58, 4);
			}

			// サポートクルー欄
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine(draw[9] + 2, top + 16, draw[7] - 3, top + 16);

			// A scroll value of 0 shows the friend team page; any other value shows the career
			// description page.
			if(0 == scrollValue_) {
				for(int i = 0; i < ary1_.Size(); i++) {
					// Each entry is {Owner, x offset, y offset, animation counter}. The counter is
					// written back incremented, so each draw call advances that member's animation
					// by one frame.
					object[] ary = (object[])ary1_.ElementAt(i);
					Owner owner = (Owner)ary[0];
					int x1 = 120 + (int)ary[1];
					int y1 = draw[8] - 5 + (int)ary[2];
					apdat_.DrawOwner(g, x1, y1, 28, apdat_.GetBodyFrame(28, (int)ary[3]), owner);
					ary[3] = (int)ary[3] + 1;
				}
				g.PushFont(10);
				// When the team is empty, a hint text fills the area between the separator and the
				// window bottom.
				if(ary1_.Size() == 0) {
					int ty = top + 32;
					TextLayout.Draw(g, LT("フレンドが増えると\nオーブが手に入ります"), draw[9], ty, draw[10], draw[8] - ty,
						Graphics.GetColorOfRGB(60, 100, 200), 4, 34);
				}
				g.PopFont();

				g.PushFont(10);
				g.SetColor(255, 255, 255);
				g.DrawStringBold(LT("フレンドなチーム"), draw[9] + 5, top + 23, Graphics.GetColorOfRGB(60, 100, 200));
				g.PopFont();

				int btnS = 22;
				int left2 = draw[7] - 4 - btnS * 3;
				int btnY = top + 20 - 1;
				// While touch area 3, id 0 is pressed, the three point icons are drawn through a
				// translucent white blend. The push and pop must stay paired around the loop.
				bool isTouch = view_.CheckTouch(3, 0);
				if(isTouch) {
					g.PushBlendMode(1, 255, 255, 255, 196);
				}

				for(int i = 0; i < 3; i++) {
					apdat_.DrawAubPoint(g, left2 + i * btnS, btnY, i, apdat_.save_.ints[101 + i]);
				}

				if(isTouch) {
					g.PopBlendMode();
				}


				// The touch rectangle starts 10 px left of the icons, so the label side is also
				// touchable.
				GameView.AddTouch(g, 3, left2 - 10, btnY, btnS * 3 + 10, 40, 0, TouchOption.Create(2).Keys(33554432));
			} else {
				int fontS = 8;
				// The ruled area is anchored to the window bottom. With font size 8, seven rows of
				// 11 px place top at draw[8] - 81.
				top = draw[8] - 4 - 7 * (fontS + 3);
				Font.PushLocalizeSetting(false);
				g.PushFont(fontS);
				for(int i = 0; i < 7; i++) {
					int ly = top + i * (fontS + 3) + (fontS + 1);
					g.SetColor(200, 200, 200);
					g.DrawLine(draw[9] + 8, ly, draw[7] - 8, ly);
				}

				int s = left;
				int s2 = draw[7] - 8 - left;
				// In a non-Japanese locale the text box is widened by 4 px on each side.
				if(!Jp()) {
					s -= 4;
					s2 += 8;
				}

				// 説明文
				TextLayout.Draw(g, careerData.explain_, s, top, s2, (fontS + 3) * 7, Graphics.GetColorOfRGB(30, 30, 30), 3);
				g.PopFont();
				Font.PopLocalizeSetting();
			}

			// コマンド
			top = GetBoxFooterY(draw[8]);
			// Two commands share the footer width evenly. The touch id is 0x20000 OR the index, so
			// the handler can tell them apart. The skill command is only greyed at skill level 0
			// and still registers its touch.
			for(int i = 0; i < 2; i++) {
				int[] pos = apdat_.GetEvenlyDivisionArea(draw[3], draw[1], 0, i, 2, true);

				g.SetColor(30, 30, 30);
				if(i == 0 && apdat_.owner_.GetSkillLevel() == 0) {
					g.SetColor(128, 128, 128);
				}
				string s = i == 0 ? LT("特技を使う") : LT("フレンドを探す");
				int[] btn = DrawCommand(g, s, pos[2], top, 2, select_ == i, 5, select_ == i);
				GameView.AddTouch(g, 2, btn[0], btn[1], btn[2], btn[3], 0x20000 | i);
			}

		}


		//-------------------------------------------------------------------------
		// 進化結果表示
		private void TYPE_EVOLUTION_Draw(Graphics g) {
			// The result is drawn only while this form is the top form.
			if(!apdat_.IsTopForm(this)) {
				return;
			}

			int[] draw = DrawWindow(g, 203, 186, LT("進化完了"), 8, 24, 8, 4);

			int top = GetBoxHeaderY(draw[6]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(data_.GetName(), 80 + 40, top, 2);

			// page_ selects which event resource supplies the frame and background art.
			int eventId = eventIds_[page_];

			int pw = draw[9] + 4;
			int ph = draw[6] + 4;
			int pw2 = resEvents_[eventId].seb[0].GetBoundingRect(0)[2];
			int ph2 = resEvents_[eventId].seb[0].GetBoundingRect(0)[3];

			resEvents_[eventId].seb[0].DrawFrame(g, pw, ph, resEvents_[eventId].img, 0, -1);

			int y = draw[6] + 4 + 79;
			int loop = 0;

			resEvents_[eventId].DrawSeb(g, 80 + 40, y - 39, 1);

			int frSaiseiShindo = -1;
			// From frame 62 the seb 102 effect loops while its blend value d eases from 255 toward
			// 0 over 20 frames. Once d reaches 0, the effect is switched off.
			loop = frame_ - 62;
			if(loop >= 0) {
				frSaiseiShindo = loop % apdat_.resGame_.seb[102].GetMaxFrame();
			}
			int d = 0;
			if(loop >= 0) {
				d = Graph.Easing(255, 0, 20, loop);
			}
			if(d == 0) {
				frSaiseiShindo = -1;
			}

			int w2 = 120;
			int h2 = y - 39 + 24;

			// The effect's layer 0 is drawn before the item and layer 1 after it, so the item
			// appears between the two layers.
			if(frSaiseiShindo != -1) {
				g.PushRenderMode(1, d, 255 - d);
				apdat_.resGame_.DrawSebAnchor(g, (float)w2, (float)(h2 + 15), 102, frSaiseiShindo, 0, 66);
				g.PopRenderMode();
			}

			int del = 0;
			if(frame_ >= 64) {
				del = Util.Easing2(0, 5, 5, (frame_ - 64) + 1, 80);
			}
			del = 0;
			// data_.type_ chooses the renderer: 3 draws a car, 1 a part and 9 a kit. The car's
			// paint animation starts counting at frame 70.
			if(data_.type_ == 3) {
				game.paint.PaintCar pc = new game.paint.PaintCar(data_.Get<Car>(), 4, 0, 0, 0);
				if(frame_ >= 70) {
					pc.SetLoop((frame_ - 70));
				}

				apdat_.DrawCar(g, w2, h2 - del, pc, 0, -1);
			} else if(data_.type_ == 1) {

				apdat_.DrawParts(g, w2, h2 - del, data_.Get<Parts>(), 100, apdat_.GetDrawParts(false, true, true, false, true), true, false);
				
			}else if(data_.type_ == 9) {
				apdat_.DrawKit(g, w2, h2 - del, data_.Get<CarKit>(), 1.0f, true, true);
			}

			if(frSaiseiShindo != -1) {
				g.PushRenderMode(1, d, 255 - d);
				apdat_.resGame_.DrawSebAnchor(g, (float)w2, (float)(h2 + 15), 102, frSaiseiShindo, 1, 66);
				g.PopRenderMode();

			}

			loop = frame_ - 70;
			// From frame 71 the grade image is drawn at a scale that eases from 5 down to 1, and a
			// white blend with alpha a is applied while a stays above 0.
			if(loop > 0) {
				// グレード数値の拡大アニメーションと色
				int grade = 0;
				if(data_.type_ == 3) {
					grade = data_.Get<Car>().grade_;
				} else if(data_.type_ == 1) {
					grade = data_.Get<Parts>().grade_;
				} else if(data_.type_ == 9) {
					grade = data_.Get<CarKit>().grade_;
				}

				float scale = Graph.Easing(5f, 1f, 5f, (float)loop, 80f);
				int a = Graph.Easing(255, 0, 5, loop, -80);

				g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
				int y2 = h2 - 40;
				if(a > 0) {
					g.PushBlendMode(1, 255, 255, 255, a);
				}
				apdat_.DrawGrade(g, 80 + 40, y2, data_, grade, 34);

				if(a > 0) {
					g.PopBlendMode();
				}
				g.PopMatrix();
			}

			if(list1_.Length > 0) {
				// 顔
				int characterId = list1_[0];
				int x = 133;
				int y2 = y - 10;
				int characterFrames = 40;
				int f;
				int c = 14;
				if(frame_ < characterFrames) {
					// 驚く
					if(frame_ < (characterFrames / 2)) {
						f = 6 + (frame_ / 5) % 2;
					} else {
						x -= 29;
						y2 += 4;
						f = (frame_ / 5) % 2;
					}
				} else if(frame_ > 64) {
					// 登場後
					c = 10;
					f = apdat_.GetBodyFrame(c, frame_ - 64);
					x -= 38;
					y2 += 6;
				} else {
					// 待機中
					c = 10;
					f = 0;
					x -= 38;
					y2 += 6;
				}
				apdat_.DrawChara(g, x, y2, c, f, apdat_.characters_[characterId], 8, -1);

			}

			if(frame_ >= 50) {
				// Seb 113 plays at half speed from frame 50 and stops drawing once its frames are
				// used up.
				int fr = (frame_ - 50) / 2;
				if(0 <= fr && fr < apdat_.resGame_.seb[113].GetMaxFrame()) {
					apdat_.resGame_.DrawSeb(g, 80 + 40, y - 39 + 24 - 12, 113, fr);
				}
			}

			DrawConffetti(g, pw + 1, ph + 1, pw2 - 2, ph2 - 2);

			// テキスト
			top = y - 20 + 34;
			// The message is revealed by a clip whose height grows 3 px per frame from frame 75,
			// capped at 32.
			int ls = AppData.ClampMax((frame_ - 75) * 3, 32);
			if(ls > 0) {
				g.SetClip(0, top, 240, ls);
				string grade = string.Empty;
				if(data_.type_ == 1) {
					// Parts show the grade as two grade_num pictures, and other types use one
					// grade picture. Both use value1_ + 1, so a value1_ of 2 gives
					// "<pic=grade,3>". The tab separates the <0> and <1> arguments.
					grade = "<pic=grade_num,10><pic=grade_num," + (value1_ + 1) + ">";
				} else {
					grade = "<pic=grade," + (value1_ + 1) + ">";
				}
				TextLayout.Draw(g, LT("<0>が\nｸﾞﾚｰﾄﾞ<1>に進化しました!!", text_ + "\t" + grade), draw[9] + 5, top, draw[7] - draw[9] - 10, 28, Graphics.GetColorOfRGB(30, 30, 30), 4, 2);

				g.ClearClip();
			}

			// 進化中
			if(frame_ < 45) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(LT("進化中…"), 80 + 40, top + 6, 2);
			}

			top = GetBoxFooterY(draw[8]);
			// An extra marker is drawn at the bottom-right corner only in mode 1.
			if(mode_ == 1) {
				apdat_.resCom_.seb[4].Draw(g, draw[7] - 5, draw[2] - 5, apdat_.resCom_.img, -1);
			}

			GameView.AddTouch(4);
		}

		//-------------------------------------------------------------------------
		// マシン・パーツ進化ウィンドウ
		private void TYPE_EVOLUTION_WINDOW_Draw(Graphics g) {
			string caption = string.Empty;
			// A non-null car_ or kit_ marks a machine evolution, and the later branches follow the
			// same order: car, kit, then parts.
			if(car_ != null || kit_ != null) {
				caption = LT("マシンの進化");
			}else {
				caption = LT("パーツの進化");
			}

			int[] draw = DrawWindow(g, 218, 199, LT(caption), 8, 24, 21, 0, page_, ary1_.Size(), 0, 0);
			int left =  draw[9] + 10;
			int top = GetBoxHeaderY(draw[6]);

			// 現在のグレードと進化後のグレード
			int scoreEvol, scorePay;
			// GetGrade returns the current score and also supplies scoreEvol and scorePay. When
			// the score is at least scoreEvol, the after-evolution column is hidden, and the lower
			// box names the next needed item instead of offering materials and a cost.
			int score = GetGrade(data_, out scoreEvol, out scorePay);
			bool enough = score >= scoreEvol;

			// ～ウィンドウ
			top = GetBoxHeaderY(draw[6]);
			g.SetColor(30, 30, 30);
			g.DrawString(textAry_[0], draw[9] + (115 - draw[9]) / 2, top, 2);
			apdat_.resCom_.DrawSebAnchor(g, 120, top + 4, 5, 5, 2);
			if(!enough) {
				g.DrawString(textAry_[1], 125 + (draw[7] - 125) / 2, top, 2);
			}
			// マシン・パーツ
			float scale = 0.9f;
			int left2 = draw[9] + 11;
			int top2 = draw[6] + 8;
			int width = (int)(72 * scale);
			int height = (int)(73 * scale) + 1 + 4;

			apdat_.DrawBox(g, draw[9], draw[6], draw[7], 0 + top2 + height + 8);

			g.PushFont(10);
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			resEvents_[2].DrawSeb(g, left2 + width / 2, top2 + height / 2, 1);
			g.PopMatrix();
			if(car_ != null) {
				apdat_.DrawCar(g, left2 + width / 2, top2 + height - 13, new game.paint.PaintCar(data_.Get<Car>(), 4, 0, 0, 0), 0, -1);
			}else if(kit_ != null) {
				apdat_.DrawKit(g, left2 + width / 2, top2 + height - 6, data_.Get<CarKit>(), 1.0f, true, true);
			}else {
				apdat_.DrawParts(g, left2 + width / 2, top2 + height - 15, data_.Get<Parts>(), 100, apdat_.GetDrawParts(false, true, true, true, true), true, false);
			}

			// /現在の能力・進化後の能力
			int x1 = left2 + width + 7;
			int x2 = draw[7] - 10;

			int x = x1;
			int y;
			top = y = top2;
			int x3 = x1 + 5;
			int rightNow = x1 + 5 + 50 + 5;
			int rightNext = draw[7] - 50;

			y = top;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("ｸﾞﾚｰﾄﾞ"), x3, y);
			// list1_ holds the current level at [0], the next level at [1], the current grade at
			// [2] and the next grade at [3].
			apdat_.DrawGrade(g, rightNow, y - 1, data_, list1_[2], 4);
			apdat_.resCom_.DrawSeb(g, rightNext, y + 5, 5, 5);
			if(!enough) {
				apdat_.DrawGrade(g, x2, y - 1, data_, list1_[3], 4);
			}

			// レベル
			y += 15;
			// For parts, the level row appears only if HasLevel() returns true. It is always shown
			// for cars and kits.
			if(parts_ == null || parts_.HasLevel()) {
				g.SetColor(60, 100, 200);
				g.DrawString(LT("ﾚﾍﾞﾙ"), x3, y);
				g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
				apdat_.DrawNumImage(g, 151, list1_[0], rightNow, y + 1, 0, 4);
				g.PopMatrix();
				apdat_.resCom_.DrawSeb(g, rightNext, y + 5, 5, 5);
				if(!enough) {
					g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
					apdat_.DrawNumImage(g, 151, list1_[1], x2, y + 1, 0, 4);
					g.PopMatrix();
				}
			}

			// 性能リスト
			y += 15;
			if((car_ != null || kit_ != null)) {
				for(int i = 0; i < CarData.EVOL_SPECKS.Length; i++) {
					int id = CarData.EVOL_SPECKS[i];

					int valueBefore = 0;
					int valueAfter = 0;

					if(car_ != null) {
						valueBefore = data_.Get<Car>().GetSpeck(id, true, true);
						valueAfter = car_.GetSpeck(id, true, true);
					} else {
						CarKit kit = data_.Get<CarKit>();
						valueBefore = kit.GetCar().GetSpeck(id, true, true);
						valueAfter = kit_.GetCar().GetSpeck(id, true, true);
					}

					g.SetColor(60, 100, 200);
					g.DrawString(CarData.SPECKNAMES[id], x3, y);

					g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
					apdat_.DrawNumImage(g, 151, valueBefore, rightNow, y + 1, 0, 4);
					g.PopMatrix();
					apdat_.resCom_.DrawSeb(g, rightNext, y + 5, 5, 5);
					if(!enough) {
						g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
						// A value that rises after evolution uses number image 23; an equal or
						// lower value uses 151.
						apdat_.DrawNumImage(g, valueBefore < valueAfter ? 23 : 151, valueAfter, x2, y + 1, 0, 4);
						g.PopMatrix();
					}

					y += 15;
				}
			}
			if(parts_ != null) {
				int performanceGarip = 0;

				y += 15;
				PartsData pd = parts_.GetData();
				for(int i = 0; i < pd.performance_.Length; i++) {
					int id = pd.performance_[i][0];

					// Performance ids 12 to 15 are folded into one grip row. The counter lets only
					// the first of them draw, through DrawPartsGrip.
					bool isGrip = (12 <= id && id <= 15);
					if(isGrip) {
						if(performanceGarip != 0) {
							continue;
						}
						performanceGarip++;
					}

					int valueBefore = data_.Get<Parts>().GetPerformance(id);
					int valueAfter = parts_.GetPerformance(id);

					if(isGrip) {
						g.SetColor(60, 100, 200);
						g.DrawString(LT("ｸﾞﾘｯﾌﾟ"), x3, y);
					} else {
						g.SetColor(60, 100, 200);
						g.DrawString(PartsData.PERNAMES[id], x3, y);
					}
					if(isGrip) {
						DrawPartsGrip(g, draw[7] - 10, y - 1, data_.Get<Parts>(), 2, 4, 1f);
					} else {
						g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
						apdat_.DrawNumImage(g, 151, valueBefore, rightNow, y + 1, 0, 4);
						g.PopMatrix();
						apdat_.resCom_.DrawSeb(g, rightNext, y + 5, 5, 5);
						if(!enough) {
							g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
							apdat_.DrawNumImage(g, valueBefore < valueAfter ? 23 : 151, valueAfter, x2, y + 1, 0, 4);
							g.PopMatrix();
						}
					}
					y += 15;
				}
			}

			// ボックス
			y = top2 + height + 10;
			apdat_.DrawBox(g, draw[9], y, draw[7], draw[8]);


			y += 10;
			x += 10;
			int dx;

			// 足りない素材一覧
			if(enough) {
				int left3 = 0;
				ItemData[] evolItems = null;
				// Types 3 and 9 read the car data's item list and type 1 reads the part data's
				// list. The left3 value set here is not read afterwards.
				if(data_.type_ == 3 || data_.type_ == 9) {
					left3 = 3;
					evolItems = data_.Get<CarData>().evolItems_;
				} else if(data_.type_ == 1) {
					left3 = 5;
					evolItems = data_.Get<Parts>().GetData().evolItems_;
				}

				ItemData itemData = null;
				// The first pass counts upward from scoreEvol over items whose state is neither 0
				// nor 3, and picks the first one where the count passes score. State-0 items are
				// tried only afterwards. For example, with scoreEvol 2, score 3 and states [1, 1,
				// 0], item 1 is chosen at count 4.
				int count = scoreEvol;
				for(int i = 0; i < evolItems.Length; i++) {
					if(evolItems[i].state_ == 3 || evolItems[i].state_ == 0) {
						continue;
					}
					if(score < ++count) {
						itemData = evolItems[i];
						break;
					}
				}
				for(int i = 0; i < evolItems.Length && itemData == null; i++) {
					if(evolItems[i].state_ == 0) {
						if(score < ++count) {
							itemData = evolItems[i];
							break;
						}
					}
				}

				g.SetColor(60, 100, 200);
				// If no item was chosen, the evolution limit message is shown instead.
				if(itemData == null) {
					g.DrawString(LT("進化の上限に達しています"), 80 + 40, y + 10 + 1, 2);
				} else {
					g.DrawString(LT("<pic=icon,<0>><1> が必要です", (itemData.GetIcon()) + "\t" + (itemData.name_)), 80 + 40, y + 10 + 1, 2);
				}
			} else {
				g.SetColor(60, 100, 200);

				if(dataList_.Count == 0) {
					g.DrawString(LT("素材(0/0)"), draw[9] + 10, y);
				} else {
					g.DrawString(LT("素材(<0>)", (select_ + 1) + "/" + dataList_.Count), draw[9] + 10, y);
				}
				// select_ may be at or past the end of dataList_. In that case no material is
				// drawn, and the "no material" text is shown.
				if(select_ < dataList_.Count) {
					// 素材名
					DataPack dataPack = dataList_[select_];
					string name = dataPack.GetName();
					dx = x;
					if(dataPack.type_ == 3) {
						apdat_.DrawIcon(g, dx, y - 4, dataPack.Get<Car>(), true);
					}
					if (dataPack.type_ == 9) {
						apdat_.DrawIcon(g, dx, y - 4, dataPack.Get<CarKit>(), true);
					}
					if(dataPack.type_ == 1) {
						Parts parts = dataPack.Get<Parts>();
						apdat_.DrawIcon(g, dx, y - 4, parts, false, true, 50);

						// A part mounted on a car also shows that car's icon, placed 22 px to the
						// left of the part's icon.
						Car equipCar = parts.GetEquipCar();
						if(equipCar != null) {
							apdat_.DrawIcon(g, dx - 22, y - 4, equipCar, true);
						}
					}
					dx += 22;

					g.SetColor(30, 30, 30);
					g.DrawString(name, dx, y);
					// Switch arrows appear only with more than one material. They sway 0 to 3 px
					// on a 20-frame cycle and use touch ids 24 and 25.
					if(dataList_.Count > 1) {
						// 「素材の切り替え」ボタン
						GameView.AddTouch(g, 24, x - 15 - ((loopCounter_ % 20) / 5), y + 5, apdat_.resCom_.seb[5], 3, 26);
						GameView.AddTouch(g, 25, x2 - 8 + ((loopCounter_ % 20) / 5), y + 5, apdat_.resCom_.seb[5], 1, 27);
					}
				} else {
					g.SetColor(128, 128, 128);
					g.DrawString(LT("必要な素材が無い"), x, y);
				}

				// 料金
				y += 20;
				scale = 0.9f;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("進化費用"), draw[9] + 10, y);
				dx = x;
				g.PushMatrix(Matrix.ScaleTemporary(0.9f, 0.9f, 0, 0));
				apdat_.resCom_.DrawSeb(g, dx, y - 2, 45);
				// The cost digits use image 139 when CheckPoint accepts scorePay, and image 63
				// otherwise.
				int pointImg = apdat_.CheckPoint(scorePay) ? 139 : 63;
				apdat_.DrawNumImage(g, pointImg, scorePay, dx + 22, y + 0, 0, 0);
				g.PopMatrix();
			}

			g.PopFont();

			// コマンド
			top = GetBoxFooterY(draw[8]);
			int[] cmd = DrawCommand(g, LT("次へ"), 120, top, 2, true, 10, false);
			GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
		}

	}
}
