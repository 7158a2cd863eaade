/*
 * Draws four SubForm screens: a match-race screen with a battle-log tab and a ranking tab, the
 * login news window, the daily login-bonus panel, and a license exam details page. Each method
 * frames its content with DrawWindow and reads the returned array for the box coordinates, then
 * places text, images and touch areas relative to it. Fields set elsewhere in SubForm decide what
 * is shown: page_ picks the tab or license, mode_ the sub-state, scrollValue_ and select_ the
 * visible rows and cursor, and value1_ to value3_ the sizes and fades. Touch regions added with
 * GameView.AddTouch carry packed values, a tag in the high bits with the row or tab index in the
 * low bits.
 */
using System;
using bririlin;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.graph;
using main;
using game;
using game.multiplay;
using surface;

namespace form
{

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		#region In the case of TYPE_MATCHRACE_LOG.
		//-------------------------------------------------- 
		// 対戦記録情報画面 
		//-------------------------------------------------- 
		private void TYPE_MATCHRACE_LOG_Draw(Graphics g)
		{
			//枠を描画する
			int[] draw = DrawWindow(g, 218, 223, LT("マッチレースの情報"), 8, 24, 21, 4);

			// draw[9] serves as the inner left edge and draw[10] as the inner width throughout
			// this layout; content starts 10 pixels in.
			int left = draw[9] + 10;
			//メニュー
			int top = GetBoxHeaderY(draw[6]);

			// The two tabs share the width: each is half of it plus one pixel, and they are
			// stepped one pixel closer so neighbours overlap on their border. Example: inner width
			// 200 gives tab width 101 and step 100, so tab 1 starts at draw[9] + 100.
			int barWidth = draw[10] / 2 + 1;
			int barGap = barWidth - 1;
			for (int i = 0; i < 2; i++)
			{
				int barX = draw[9] + i * barGap;
				int barY = top - 2;
				int barW = barWidth;
				int barH = 19;

				string t = string.Empty;
				if (i == 0)
					t = LT("対戦記録");
				else if (i == 1)
					t = LT("ランキング");

				//各メニュー
				g.SetColor(141, 142, 77);
				// The outer fill forms a one-pixel border; the active tab (page_) gets a gradient
				// inside it, the other tab a stacked three-rectangle bevel.
				g.FillRect(barX, barY, barW, barH);

				if (i == page_)
					AppData.FillGradientRect(g, barX + 1, barY + 1, barW - 2, barH - 2, 251, 213, 104, 248, 246, 223, 0);
				else
				{
					g.SetColor(33, 38, 37);
					g.FillRect(barX + 1, barY + 1, barW - 2, barH - 2);
					g.SetColor(73, 69, 61);
					g.FillRect(barX + 2, barY + 2, barW - 3, barH - 3);
					g.SetColor(48, 54, 54);
					g.FillRect(barX + 3, barY + 3, barW - 5, barH - 4);
				}

				if (i == page_)
					g.SetColor(0, 0, 0);
				else
					g.SetColor(150, 150, 150);
				g.DrawString(t, barX + barW / 2, barY + barH / 2 + 1, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
				// Tab touches are registered only while thState_ is 0 and neither touch tag 11
				// (the log rows) nor 13 is pressed. The value packs tag 7 above bit 18 with the
				// tab index below.
				if (this.thState_ == 0 && !this.view_.CheckTouch(11) && !this.view_.CheckTouch(13))
					GameView.AddTouch(g, 44, barX, barY, barW, barH, (7 << 18) | i, TouchOption.Create(TouchOption.Anchor.CENTER));
			}


			{
				int height = 28;

				int barX = draw[9] + this.page_ * barGap;
				// The arrows bracket the active tab only when this form is on top and thState_ is
				// 0; (draw_ % 20) / 5 steps 0 to 3, so both arrows drift outward by up to three
				// pixels over a repeating 20-frame cycle.
				if (this.apdat_.IsTopForm(this) && thState_ == 0)
				{
					apdat_.resCom_.seb[17].DrawFrame(g, barX + 4 - (this.draw_ % 20) / 5 + 3, top + 7, apdat_.resCom_.img, 0, Graphics.NONE);
					apdat_.resCom_.seb[17].DrawFrame(g, barX + barWidth - 4 + (this.draw_ % 20) / 5 - 3, top + 7, apdat_.resCom_.img, 1, Graphics.NONE);
				}

				//デフォルトの開始Y位置
				int defY = int.MaxValue;
				// defY and defYLay stay at int.MaxValue unless the selected row is drawn, which
				// tells the code after the loop whether to draw the cursor marker.
				int defYLay = int.MaxValue;
				//各メニュー
				switch (page_)
				{
					//対戦記録
					case 0:
						{
							//タイトル
							int titleX = left;
							int btnWidth = 22;


							int rowHeight = height + 10;

							//スクロールバーの表示
							DrawScroll(g, draw, ary1_.Size(), 4, 0, (int)TouchOption.Anchor.LTRB);

							// Rows start 10 pixels below the box top; up to four log entries from
							// scrollValue_ are shown, 38 pixels apart, and the loop stops early
							// when the list runs out.
							top = draw[6] + 10;
							for (int i = this.scrollValue_; i < this.scrollValue_ + 4; i++)
							{
								if (i >= ary1_.Size())
									break;

								game.multiplay.BattleLog log = (game.multiplay.BattleLog)ary1_.ElementAt(i);
								//結果
								int result = log.result_;
								// An undecided battle is treated as result -1, which switches the
								// row's right side to the rematch button and countdown instead of
								// the win/loss label and score.
								if (!log.decision_)
									result = -1;

								//枠
								int boxX = (titleX - 4);
								int boxY = (top - 4);
								// draw[7] acts as the box right edge; the frame spans from 4
								// pixels left of the title to 6 pixels short of it, and is 36
								// pixels tall for the 28-pixel row height.
								int boxW = (draw[7] - 10 + 4) - boxX;
								int boxH = (top + height + 4) - boxY;
								g.SetColor(128, 128, 128);
								g.DrawRect2(boxX, boxY, boxW, boxH);
								g.SetColor(64, 64, 64);
								g.DrawRect2(boxX + 1, boxY + 1, boxW - 1, boxH - 1);
								g.SetColor(250, 250, 240);
								g.FillRect(boxX + 1, boxY + 1, boxW - 2, boxH - 2);

								g.SetColor(255, 200, 100);
								// The left 20-pixel strip is tinted by who started the battle:
								// green when this side was the challenger, orange otherwise.
								if (log.type_ == BattleLog.BTYPE.CHALLENGER)
									g.SetColor(180, 240, 180);
								g.FillRect(boxX + 1, boxY + 1, 20, boxH - 2);

								//文字描画x位置
								int btnX = titleX + btnWidth;
								//文字描画y位置
								int btnY = top + height + 4 - 2;
								//文字描画x位置2
								int selX = (titleX + btnWidth);
								//文字描画色
								int renderColor = select_ == i ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;

								//もしカーソルが合わさっている場合
								if (select_ == i)
								{
									g.SetColor(AppData.COLOR_SELECT_BG);
									// Highlight for the selected row; the cursor marker position
									// is saved so it can be drawn after all rows, 6 pixels past
									// the right margin near the row top.
									g.FillRect(selX - 1, top - 1, draw[7] - 10 - selX + 2, 14);
									defY = draw[7] - 10 + 6;
									defYLay = top + 5;
								}

								//タッチエリア
								GameView.AddTouch(g, 11, (boxX - 1), (boxY - 1), boxW + 2, boxH + 2, (1 << 17) | i);

								//オーナー
								int ownerX = titleX + 6;
								int ownerY = btnY;

								int baseY = top;
								int y1 = baseY;
								int y3 = baseY + 16 + 1;

								//対戦成績によって変化する箇所
								if (this.mode_ == 0) //チーム名
								{
									if (result != -1)
									{
										//日付
										int[] c = this.apdat_.GetCalendar(log.timestamp_, false);
										// GetCalendar fields 1, 2, 4 and 5 fill the placeholders
										// in order; the pieces are tab-separated so LT can
										// substitute them, and the month, day and minute are
										// padded with '0' to two digits.
										string time = LT("<0>/<1> <2>:<3>",
											Format(c[1], 2, '0') + "\t" + Format(c[2], 2, '0') + "\t" + Format(c[4], 2) + "\t" + Format(c[5], 2, '0')
										);
										g.PushFont(10);
										g.SetColor(60, 100, 200);
										if (select_ == i)
											g.SetColor(renderColor);
										g.DrawString(time, boxX + boxW - 45, y1 + 1, 4);
										g.PopFont();
									}
									//name.
									g.SetColor(30, 30, 30);
									g.DrawString(log.team_.name_, btnX, y3);
								}
								else //ランキング順位
								{
									if (result != -1)
									{
										int[] c = this.apdat_.GetCalendar(log.timestamp_, false);
										string time = LT("<0>/<1>/<2> <3>:<4>",
											c[0] + "\t" + Format(c[1], 2, '0') + "\t" + Format(c[2], 2, '0') + "\t" + Format(c[4], 2) + "\t" + Format(c[5], 2, '0')
										);
										g.PushFont(10);
										g.SetColor(60, 100, 200);
										if (select_ == i)
											g.SetColor(renderColor);
										g.DrawString(time, btnX, y1 + 1);
										g.PopFont();
									}
									g.SetColor(30, 30, 30);
									g.DrawString(Comma(log.vsFriendid_), btnX, y3);
								}
								//対戦ボタン 
								if (result == -1)
								{
									// The button is drawn pressed when touch tag 3 with value (21
									// << 16) | row is active, and the same value is registered
									// below so the press state and the target match.
									bool isTouch = this.view_.CheckTouch(3, (21 << 16) | i);
									int[] rect = DrawButton(g, LT("対戦する"), boxX + boxW - 5, y3 - 3, apdat_.resGame_.seb[38], 2, 50, isTouch, 4);
									g.PushFont(10);
									// The remaining rematch time is drawn on the upper line,
									// right-aligned with the button.
									long remainMs = log.GetRevangeRemainTime();
									g.SetColor(renderColor);
									g.DrawString(LT("あと <0>", AppData.GetTimeText(remainMs)), boxX + boxW - 5, y1 + 1, Graphics.ANCHOR_RIGHT);
									g.PopFont();
									GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], (21 << 16) | i, TouchOption.Create(TouchOption.Anchor.RIGHT | TouchOption.Anchor.VCENTER).Keys(1 << 25).Margin(16, 6, 8, 8));
								}
								//[対戦結果]勝敗ボタン 
								else
								{
									g.PushFont(11);
									// A result_ of 0 is drawn as a loss; any other decided value
									// is drawn as a win.
									if (log.result_ == 0)
									{
										g.SetColor(255, 64, 64);
										Util.DrawStringShadow(g, LT("敗北"), boxX + boxW - 5, y1, Graphics.GetColorOfRGB(0, 0, 0), Graphics.ANCHOR_RIGHT);
									}
									else
									{
										g.SetColor(64, 255, 255);
										Util.DrawStringShadow(g, LT("勝利"), boxX + boxW - 5, y1, Graphics.GetColorOfRGB(0, 0, 0), Graphics.ANCHOR_RIGHT);
									}
									g.PopFont();

									apdat_.resCom_.DrawSeb(g, boxX + boxW - 52, y3 - 1, 135);

									// The shown score is revengeScore_ for a rematch and myScore_
									// otherwise. Negative values use number style 25 with the
									// absolute value, so -120 is drawn as 120 in that style; zero
									// and above use style 24.
									int cost = log.isRevenge_ ? log.revengeScore_ : log.myScore_;
									if (cost >= 0)
										apdat_.DrawNumImage(g, 24, ";", (long)cost, string.Empty, boxX + boxW - 5, y3 + 1, 0, Graphics.ANCHOR_RIGHT);
									else
										apdat_.DrawNumImage(g, 25, ";", (long)Math.Abs(cost), string.Empty, boxX + boxW - 5, y3 + 1, 0, Graphics.ANCHOR_RIGHT);
								}

								//オーナー
								apdat_.DrawOwner(g, ownerX, ownerY, 27, apdat_.GetBodyFrame(27, loopCounter_), log.team_.owner_);

								// Drawing a new entry's badge also sets read_, so merely
								// displaying the row marks it read.
								if (log.new_)
								{
									apdat_.DrawNew(g, left - 6, top - 5, 0, 0.67f);
									log.read_ = true;
								}

								top += rowHeight;
							}

							if (apdat_.IsTopForm(this) && defY != int.MaxValue)
								apdat_.resCom_.seb[0].Draw(g, defY, defYLay, apdat_.resCom_.img, Graphics.NONE);

							// The footer describes the selected entry: its date in mode_ 0,
							// otherwise its team name, plus who started the battle, right-aligned.
							top = GetBoxFooterY(draw[8]);
							if (ary1_.Size() > 0)
							{
								game.multiplay.BattleLog log = (game.multiplay.BattleLog)ary1_.ElementAt(select_);

								//日付
								if (this.mode_ == 0)
								{
									int[] c = this.apdat_.GetCalendar(log.timestamp_, false);
									string time = LT("<0>/<1>/<2> <3>:<4> ",
										c[0] + "\t" + Format(c[1], 2, '0') + "\t" + Format(c[2], 2, '0') + "\t" + Format(c[4], 2) + "\t" + Format(c[5], 2, '0')
									);
									g.SetColor(60, 100, 200);
									g.DrawString(time, draw[9], top);
								}
								else
								{
									g.SetColor(60, 100, 200);
									g.DrawString(log.team_.name_, draw[9], top);
								}

								string text;
								//バトルをしかけた場合
								if (log.type_ == BattleLog.BTYPE.CHALLENGER)
									text = LT("自分から");
								else //他人からしかけられた場合
									text = LT("相手から");
								g.DrawString(text, draw[7], top, Graphics.ANCHOR_RIGHT);
							}
						}
						break;
					//ランキング
					default:
						{
							// Ranking tab: seven 22-pixel rows read from matchRanking_[0] starting
							// at scrollValue_; rows past the end still draw their separator line
							// but no content.
							int height2 = 22;

							//スクロールバーの表示
							DrawScroll(g, draw, this.matchRanking_[0].Length, 7, 0, (int)TouchOption.Anchor.LTRB);

							top = draw[6] + 10;
							for (int i = 0; i < 7; i++)
							{
								int d = (this.scrollValue_ + i);
								MatchRankingRecord record = (d < this.matchRanking_[0].Length) ? matchRanking_[0][d] : null;

								//ラインの表示
								g.SetColor(206, 187, 153);
								g.DrawLine(left - 1, top + 13, draw[7] - 10, top + 13, 1.0f);

								if (record != null)
								{
									try
									{
										// The entry whose friend id equals the one from
										// BririlinService gets a highlight band; the first visible
										// row extends 7 pixels upward instead of 9.
										if (record.friendId_ == system.BririlinService.GetInstance().GetFriendIdInt())
										{
											int space = i == 0 ? 7 : 9;
											g.SetColor(100, 255, 200);
											g.FillRect(draw[9] + 9, top - space, draw[10] - 20, 12 + space);
										}

										//順位
										g.SetColor(60, 100, 200);
										// The rank is printed only when it differs from the record
										// above, so tied entries after the first leave the rank
										// column empty; the first visible row always prints it and
										// never reads d - 1.
										if (i == 0 || this.matchRanking_[0][d - 1].rank_ != record.rank_)
											g.DrawString(LT("<0>位", record.rank_), left, top);

										//owner
										apdat_.DrawOwner(g, left + 35, top + 12, 0, 0, record.owner_);

										//teamname
										g.SetColor(30, 30, 30);
										g.DrawText(record.teamName_, left + 45, top, 90f, 0);

										//score
										apdat_.resCom_.DrawSeb(g, draw[7] - 10 - 42 - 3, top - 1, 135);
										apdat_.DrawNumImage(g, 136, (long)record.score_, draw[7] - 10 - 2, top + 1, 0, Graphics.ANCHOR_RIGHT);
									}
									catch (Exception e)
									{
										apdat_.resCom_.DrawSeb(g, draw[7] - 10 - 42 - 3, top - 1, 135);
										apdat_.DrawNumImage(g, 136, (long)record.score_, draw[7] - 10 - 2, top + 1, 0, Graphics.ANCHOR_RIGHT);
									}
								}

								top += height2;
							}

							top = GetBoxFooterY(draw[8]);
							// The first entry of matchRanking_[1] supplies the footer rank; when
							// that array is empty myRank stays -1 and nothing is printed.
							int myRank = -1;
							if (this.matchRanking_[1].Length > 0)
								myRank = this.matchRanking_[1][0].rank_;
							if (myRank != -1)
							{
								//順位表示
								g.SetColor(0, 0, 0);
								g.DrawString2(LT("<0>位", myRank), 120f, top, 2);
							}
							// While thState_ is 1 a connecting indicator is drawn at the centre of
							// the box.
							if (this.thState_ == 1)
								apdat_.DrawConnecting(g, draw[9] + draw[10] / 2, draw[6] + draw[11] / 2);

							break;
						}
				}

			}

		}
		#endregion

		#region TYPE_LOGIN_NEWS
		private void TYPE_LOGIN_NEWS_Draw(Graphics g)
		{
			int[] draw;
			// value1_ 0 marks the first call as a measuring pass: text_ is laid out in a temporary
			// TextLayout, value1_ is set to 177, and if GetHeight is below GetRenderingHeight the
			// window is shortened by the difference, capped at 70. A difference of 40 gives 137,
			// one of 100 gives 107. Nothing else is drawn that frame.
			if (value1_ == 0)
			{
				draw = DrawWindow(g, 188, 177, "", 8, 8, 21, 16);
				int w = draw[10] - 20;
				int h = draw[11] - 16;
				// The text height is snapped to a multiple of the 14-pixel line pitch plus 10,
				// dropping one line if that overshoots. Example: h 150 gives 10*14+10 = 150, kept;
				// h 145 also gives 150, too tall, so 136.
				int h2 = h / 14 * 14 + 10;
				if (h2 > h) h2 -= 14;
				h = h2;
				textLay_ = new bririlin.unity.ui.TextLayout();
				textLay_.SetSize(w, h);
				textLay_.SetFontSize(10);
				textLay_.SetLineSpace(4);
				textLay_.SetAnchor(Graphics.ANCHOR_CENTER);
				textLay_.SetText(text_);
				value1_ = 177;
				int th = textLay_.GetHeight();
				if (th < textLay_.GetRenderingHeight())
					value1_ -= AppData.Clamp(textLay_.GetRenderingHeight() - th, 0, 70);
				textLay_ = null;
				return;
			}

			// The window is eased with frame_ from 18 to 188 wide and from a tenth of value1_ to
			// value1_ tall, so the height found in the measuring pass is the final size.
			int x = Graph.Easing(18, 188, 8, this.frame_, 80);
			int y = Graph.Easing(value1_ / 10, value1_, 8, this.frame_, 80);

			// list1_ holds the year, month, day and a weekday index; month, day and the
			// AppData.WEEKS entry fill the title.
			int year = this.list1_[0];
			int month = this.list1_[1];
			int date = this.list1_[2];
			int weekf = this.list1_[3];

			draw = DrawWindow(g, x, y, LT("<0>月<1>日(<2>) のおしらせ", month + "\t" + date + "\t" + LT(AppData.WEEKS[this.list1_[3]]).Trim()), 8, 8, 21, 4);

			int left = draw[9] + 10;
			int top = GetBoxHeaderY(draw[6]);

			//本文＋テロップ
			if (this.mode_ == 1)
			{
				int w = draw[10] - 20;
				int h = draw[11] - 16;

				int h2 = h / 14 * 14 + 10;
				if (h2 > h) h2 -= 14;
				h = h2;

				//文章
				if (textLay_ == null)
				{
					textLay_ = new bririlin.unity.ui.TextLayout();
					textLay_.SetSize(w, h);
					textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
					textLay_.SetFontSize(10);
					textLay_.SetLineSpace(4);
					textLay_.SetAnchor(Graphics.ANCHOR_CENTER);
					textLay_.SetText(text_);
					textLay_.Flush();
				}

				// Scrolling compares the layout's height against its rendering height, and
				// scrollValue_ is passed to Draw as the offset.
				DrawScroll(g, draw, textLay_.GetHeight(), textLay_.GetRenderingHeight(), 0, Graphics.NONE);

				top = draw[6] + 10;
				textLay_.Draw(g, draw[9] + 10, draw[6] + 8, this.scrollValue_);
			}

			top = GetBoxFooterY(draw[8]);

			if (this.data_ != null)
			{
				// The flier is drawn with the origin's y set to 0, so its position 85 pixels above
				// the game height is measured from the screen top rather than the window;
				// PopOrigin restores it. frame2_ advances once per draw.
				g.PushOrigin(g.GetOriginX(), 0);
				DrawFlier(g, view_.GetGameHeight() - 85, this.data_, frame2_++, this.dataList_);
				g.PopOrigin();
			}

			// The close button and its tag-2 touch exist only in mode_ 1, once the body text is
			// shown.
			if (this.mode_ == 1)
			{
				//決定ボタン
				g.SetColor(30, 30, 30);
				int[] rect = DrawCommand(g, LT("閉じる"), 120, top, 2, true, 10);
				GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
			}
		}
		#endregion

		#region TYPE_LOGIN_BONUS
		//TYPE_LOGIN_BONUS
		private void TYPE_LOGIN_BONUS_Draw(Graphics g)
		{
			//各アイテムの表示高さ
			const int ITEM_HEIGHT = 19;

			//ウィンドウのサイズ
			int winW = 184;
			// The window is 184 wide and grows by ITEM_HEIGHT per reward after the first: three
			// rewards give 79 + 2*19 = 117.
			int winH = 79 + (ary2_.Size() - 1) * ITEM_HEIGHT;

			//拡縮されたサイズ
			int weekdayResoW = winW * value3_ / 100;
			// value3_ is a percentage scale, and the scaled rect is centred on (120, 120). At
			// value3_ 50 a 184x117 window becomes 92x58 placed at (74, 91).
			int weekdayResoH = winH * value3_ / 100;

			int weekdayResoX = (120) - weekdayResoW / 2;
			int weekdayResoY = (120) - weekdayResoH / 2;

			//初期化
			if (this.mode_ == 0)
			{
				// In mode_ 0 only a white rectangle with alpha value2_ is drawn in place of the
				// window.
				g.SetColor(255, 255, 255, value2_);
				g.FillRect(weekdayResoX, weekdayResoY, weekdayResoW, weekdayResoH);
			}
			//ログインボーナス受取前
			else if (this.mode_ == 1 || this.mode_ == 2)
			{
				g.SetColor(176, 125, 78);
				g.DrawRect2(weekdayResoX, weekdayResoY, weekdayResoW, weekdayResoH);
				g.SetColor(255, 255, 255);
				g.DrawRect2(weekdayResoX + 1, weekdayResoY + 1, weekdayResoW - 2, weekdayResoH - 2);
				g.SetColor(255, 233, 204);
				g.DrawRect2(weekdayResoX + 2, weekdayResoY + 2, weekdayResoW - 4, weekdayResoH - 4);
				//背景
				AppData.FillRect(g, weekdayResoX + 3, weekdayResoY + 3, weekdayResoW - 6, weekdayResoH - 6, LOGIN_BONUS_BG_START_COLOR, LOGIN_BONUS_BG_END_COLOR, 2);

				//文字
				int headY = weekdayResoY + 7;
				// save_.ints[77] fills the consecutive-days line; at 1 or less that line is
				// skipped and the heading moves down 8 pixels to stay centred.
				if (apdat_.save_.ints[77] <= 1)
					headY += 8;
				g.SetColor(30, 30, 30);
				g.DrawString(LT("日付が変わりました"), weekdayResoX + weekdayResoW / 2, headY, Graphics.ANCHOR_CENTER);
				if (apdat_.save_.ints[77] > 1)
					g.DrawString(LT("<0>日連続起動!", "" + apdat_.save_.ints[77]), weekdayResoX + weekdayResoW / 2, headY + 17, Graphics.ANCHOR_CENTER);

				//ブロックの基準
				int cellH = 0;

				//ボーナス囲み
				g.SetColor(255, 227, 133);
				// The panel behind the rewards is 151 wide, centred, and grows by ITEM_HEIGHT per
				// extra reward like the window.
				g.FillRect(weekdayResoX + weekdayResoW / 2 - 75, weekdayResoY + 39 + cellH, 151, 18 + (ary2_.Size() - 1) * ITEM_HEIGHT);

				//ボーナス
				int itemY = weekdayResoY + 42 + cellH;
				for (int i = 0; i < ary2_.Size(); i++)
				{
					DataPack pack = (DataPack)ary2_.ElementAt(i);
					int iconW = 17;
					// Each row is centred on a width of the 17-pixel icon, 8 pixels per unit of
					// GetNumFigures(value1_) and 5 more; if that returns 3 the width is 46. The
					// amount comes from pack.opt_[0], right-aligned to that width.
					int rowW = iconW + Util.GetNumFigures(value1_) * 8 + 5;
					data.ItemData item = pack.Get<data.ItemData>();
					// Points and medals get their own icons, and medals use number style 92
					// instead of 139.
					if (item.id_ == data.ItemData.ID_POINT)
						apdat_.resCom_.DrawSeb(g, weekdayResoX + weekdayResoW / 2 - rowW / 2 - 3, itemY - 2, 45);
					else if (item.id_ == data.ItemData.ID_MEDAL)
						apdat_.DrawMedal(g, weekdayResoX + weekdayResoW / 2 - rowW / 2 - 1.5f, itemY - 2, 0.5f);
					apdat_.DrawNumImage(g, item.id_ == data.ItemData.ID_MEDAL ? 92 : 139, (long)pack.opt_[0], weekdayResoX + weekdayResoW / 2 + rowW / 2, itemY, 0, Graphics.ANCHOR_RIGHT);
					itemY += ITEM_HEIGHT;
				}
				// cellH then carries the extra list height so the sprite, button and effects below
				// shift down with the list.
				cellH += (ary2_.Size() - 1) * ITEM_HEIGHT;

				apdat_.resGame_.DrawSeb(g, weekdayResoX + 137, weekdayResoY + 44 + cellH, 103);

				//ボタン
				if (this.mode_ == 2)
				{
					g.SetColor(30, 30, 30);
					// The button appears only in mode_ 2 and registers no touch rect of its own;
					// the whole-screen touch added at the end covers it.
					DrawCommand(g, LT("ﾎﾞｰﾅｽをうけとる"), weekdayResoX + weekdayResoW / 2, weekdayResoY + 61 + cellH, 2, true, 10, true);
				}

				if (this.ary1_ != null)
				{
					for (int i = 0; i < ary1_.Size(); i++)
					{
						// Each ary1_ entry is an int[] holding x and y offsets inside the window
						// and the frame of sprite 83, shifted by cellH like the rest.
						int[] data = (int[])ary1_.ElementAt(i);
						apdat_.resCom_.DrawSeb(g, weekdayResoX + data[0], weekdayResoY + data[1] + cellH, 83, data[2]);
					}
				}
				// A positive value2_ overlays the finished panel with white at that alpha.
				if (this.value2_ > 0)
				{
					g.SetColor(255, 255, 255, value2_);
					g.FillRect(weekdayResoX, weekdayResoY, weekdayResoW, weekdayResoH);
				}
			}
			// Touch tag 2 is registered without a rectangle on every draw, whatever mode_ is.
			GameView.AddTouch(2);
		}
		#endregion

		#region 免許認定
		//-------------------------------------------------- 
		// ライセンスHowTodraw
		//-------------------------------------------------- 
		private void TYPE_LICENSE_Draw(Graphics g)
		{
			//HowTodrawWindow
			int[] draw = DrawWindow(g, 218, TYPE_FAME_EXPLAIN, LT("新規ライセンス"), 8, 24, 21, 4, page_, list1_.Length, 0, 0);

			// The right column, 60 wide and ending 8 pixels inside draw[7], holds the course
			// chart; the text column is measured against it.
			int rightW = 60;
			int right = draw[7] - 8 - rightW;
			int left = draw[9] + 10;

			//メニュー
			int top = GetBoxHeaderY(draw[6]);

			int titleLeft = left + 10;

			int titleRight = right;

			// page_ indexes list1_, whose values are ids into licenseData_; when page_ runs past
			// the list only the window is drawn.
			if (this.page_ < list1_.Length)
			{
				data.LicenseData license = apdat_.licenseData_[this.list1_[page_]];
				data.EntryData e = null;
				// An entry_ of -1 leaves e and c null, which skips the venue name and the chart.
				if (license.entry_ != -1)
					e = apdat_.entryData_[license.entry_];

				data.CircuitData c = null;
				if (e != null)
					c = e.GetCircuit(0);

				// Showing the page sets read_ on the license.
				license.read_ = true;

				top = GetBoxHeaderY(draw[6]);
				//介绍
				apdat_.resCom_.DrawSeb(g, draw[9], top, 145, license.icon_);
				g.SetColor(255, 255, 255);
				g.DrawStringBold(LT("『 <0> 』", license.name_), 120, top, Graphics.GetColorOfRGB(60, 100, 200), Graphics.ANCHOR_CENTER);
				g.PushFont(10);
				top = draw[6] + 10;

				g.SetColor(60, 100, 200);
				g.DrawString(LT("試験会場"), left, top);
				if (c != null)
				{
					g.SetColor(30, 30, 30);
					g.DrawText(c.name_, titleRight - rightW - 10, top, rightW, Graphics.ANCHOR_RIGHT);
				}

				top += 16;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("合格ﾀｲﾑ"), left, top);
				g.SetColor(30, 30, 30);
				g.DrawString(apdat_.GetTimeString(license.passTime_), titleRight - 10, top, Graphics.ANCHOR_RIGHT);

				top += 16;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("受験費用"), left, top);
				g.SetColor(30, 30, 30);
				// The cost turns red when CheckMoney returns false for it.
				if (!apdat_.CheckMoney(license.cost_))
					g.SetColor(255, 0, 0);
				g.DrawString(YEN(license.cost_), titleRight - 10, top, Graphics.ANCHOR_RIGHT);

				top += 16;

				if (e != null)
				{
					Image img = c.GetChart(false);

					int[] pos = apdat_.mapInfo_[c.course_][c.stage_];

					if (pos != null && img != null)
					{
						int titleY0 = draw[6] + 8;
						// The chart box runs from 8 pixels below the box top down to 5 pixels
						// above the current text line, so its height follows the three rows above.
						int titleH = top - 5 - titleY0;
						g.SetColor(30, 30, 30);
						g.DrawRect2(right - 1, titleY0 - 1, rightW + 2, titleH + 2);
						// mag is a percentage taken from ClampMax of the width and height ratios
						// against the source size pos[3] by pos[4], then capped at 50. At 50 a
						// 100x60 source is drawn 50x30, centred in the column; pos[1] and pos[2]
						// give its origin in img.
						int mag = AppData.ClampMax(rightW * 100 / pos[3], titleH * 100 / pos[4]);
						if (mag > 50)
							mag = 50;
						g.DrawScaledImage(img, right + rightW / 2 - pos[3] * mag / 100 / 2, titleY0 + titleH / 2 - pos[4] * mag / 100 / 2, pos[3] * mag / 100, pos[4] * mag / 100, pos[1], pos[2], pos[3], pos[4]);

						g.PushFont(8);
						// The road value picks both the label, from SPECKNAMES starting at index
						// 22, and its colour in ROADTYPECOLORS.
						int road = e.GetRoad(-1);

						g.SetColor(255, 255, 255);
						g.DrawStringBold(data.CarData.SPECKNAMES[22 + road], right + 1, titleY0 + titleH - 1, data.ChipModel.ROADTYPECOLORS[road], Graphics.ANCHOR_BOTTOM);
						g.PopFont();
					}
				}

				g.SetColor(60, 100, 200);
				g.DrawString(LT("概要"), left, top);
				top += 16;
				g.SetColor(30, 30, 30);
				g.DrawString(license.explain_, titleLeft, top);

				top += 16;
				string list = string.Empty;
				// Grand prix names are joined with the separator and each is wrapped in a
				// <co=60,100,200> colour tag for the string drawer.
				for (int i = 0; i < license.grandprixs_.Length; i++)
				{
					if (list.Length > 0)
						list += LT("、");
					list += "<co=60,100,200>" + apdat_.entryData_[license.grandprixs_[i]].GetName(false, -1) + "</co>";
				}

				if (list.Length > 0)
				{
					g.SetColor(30, 30, 30);
					g.DrawString(LT("", list), titleLeft, top);
				}
				g.PopFont();

				// A new license gets a badge at the window's top-left corner.
				if (license.new_)
					apdat_.resCom_.DrawSeb(g, draw[9] - 6, draw[6] - 2, 16);

				top = GetBoxFooterY(draw[8]);

				//受験するボタン
				if (license.state_ == data.LicenseData.STATE_ACQUIRE)
				{
					int[] rect = DrawCommand(g, LT("試験を受ける"), 120, top, 2, true, true);
					GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("取得済みです"), 120, top, Graphics.ANCHOR_CENTER);
				}
			}
		}
		#endregion
	}
}
