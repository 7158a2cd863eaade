/*
 * Drawing routines for several kinds of SubForm window, each rendering into a Graphics and
 * registering touch regions through surface.GameView.AddTouch so later input can be matched to
 * what was drawn. They read form fields such as mode_, select_, page_, list1_ and loopCounter_,
 * and some advance animation fields (frame_, eventAnim_) while drawing, so each draw call also
 * steps the animation. Pushes of blend mode, matrix, font, clip and localize setting are each
 * paired with a pop in the same method, and that pairing must survive any edit.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using Aliyun.OSS;
using Aliyun.OSS.Util;
using main;
using game;

using System.IO;
using data;
using System.Xml.Serialization;

using game.paint;

namespace form {
	public partial class SubForm : MyFormBase, JRunnable {
	/// <summary>
	/// Draws the team registration window in two steps chosen by mode_: 0 asks for a team name and
	/// colour, and 1 sets up the owner's gender, face and career. Mode 1 uses a taller window (220
	/// against 165).
	/// </summary>
	private void TYPE_MAKE_TEAM_Draw(Graphics g) {
		int WIDTH = 202;
		int height_ = 165;
		if (mode_ == 1) {
			height_ = 220;
		}
		int numBox_ = 8;
		
		string title_name_;
		if (mode_ == 0) {
			title_name_ = LT("ﾚｰｼﾝｸﾞﾁｰﾑの登録");
		}
		else {
			title_name_ = LT("ﾁｰﾑｵｰﾅｰの登録");
		}
		// The returned array is used here with [9] and [7] as the left and right edges and [6] and
		// [8] as the top and bottom, so every later position is relative to the window.
		int[] matrix_ = DrawWindow(g, WIDTH, height_, title_name_, 8, numBox_, 21, 4);
		
		int x_ = matrix_[9] + 10;
		int y_ = GetBoxHeaderY(matrix_[6]);
		int i_, boxWidth_;
		if (mode_ == 0) {
			int VIEW_NAME_ = 0;
			int VIEW_COLOR_ = 1;
			int VIEW_NEXT_ = 2;
			
			y_ = matrix_[6] + 12;
			apdat_.resTitle_.DrawSebAnchor(g, 120, matrix_[6] + 5, 10, 0, 2);
			
			// value1_ picks both the previewed Human from ary1_ and, below, the colour name in
			// TEAMCOLOR_NAME, so the two stay in step.
			Human human = (Human)ary1_.ElementAt(value1_);
			data.CarData carData = human.GetCarData();
			apdat_.DrawCar(g, matrix_[7] - 70, matrix_[8] - 42, human, 4, 0);
			// Touch ids throughout are 131072 OR-ed with the local view index. When CheckTouch is
			// true the name box gets a half-alpha white overlay and the blinking cursor is not
			// drawn.
			Boolean noTouch_ = view_.CheckTouch(3, 131072 | VIEW_NAME_);
			float scale_ = 0.5f;
			boxWidth_ = matrix_[6] + 25;
			if (noTouch_) {
				g.PushBlendMode(1, 255, 255, 255, 128);
			}
			apdat_.resTitle_.DrawSebAnchor(g, 120, boxWidth_, 11, 0, 34);
			if (noTouch_) {
				g.PopBlendMode();
			}
			// An empty text_ shows the localized placeholder in blue instead of the entered name.
			if (text_.Length == 0) {
				g.SetColor(60, 100, 200);
				g.DrawString(LT("ﾁｰﾑ名"), 120, boxWidth_, 34);
			}
			else {
				g.SetColor(0, 0, 0);
				g.DrawString(text_, 120, boxWidth_, 34);
			}
			g.PushMatrix(Matrix.ScaleTemporary(scale_, scale_, 0, 0));
			if (!noTouch_) {
				// The cursor frame alternates between 1 and 2 every 10 ticks: loopCounter_ 25
				// gives 25/10%2 = 0, so frame 1, and 35 gives frame 2.
				apdat_.resTitle_.DrawSebAnchor(g, 120, boxWidth_ - 0.5f, 11, 1 + loopCounter_ / 10 % 2, 34);
			}
			g.PopMatrix();
			// The hit area is 100 by 20 starting at x 70, which centres it on the box drawn at x
			// 120.
			surface.GameView.AddTouch(g, 3, 70, boxWidth_ - 10, 100, 20, 131072 | VIEW_NAME_, TouchOption.Create(1024));
			
			noTouch_ = view_.CheckTouch(3, 131072 | VIEW_COLOR_);
			// When CheckTouch is true the colour selector is drawn 10% larger and its cursor frame
			// stays at 1 instead of blinking.
			scale_ = noTouch_ ? 0.55f : 0.5f;
			i_ = matrix_[9] + 35;
			boxWidth_ = matrix_[8] - 22;
			g.PushFont(8);
			g.SetColor(60, 100, 200);
			g.DrawStringBold(LT("チームカラー"), i_, boxWidth_ - 20, Graphics.GetColorOfRGB(255, 255, 255), 34);
			g.PopFont();
			// The frame, the colour name and the cursor are all drawn under one scale matrix, so
			// PopMatrix must stay after the last of them.
			g.PushMatrix(Matrix.ScaleTemporary(scale_, scale_, 0, 0));
			apdat_.resTitle_.DrawSebAnchor(g, i_, boxWidth_, 13, 0, 34);
			g.PushFont(24);
			g.SetColor(0, 0, 0);
			g.DrawString(AppData.TEAMCOLOR_NAME[value1_], i_, boxWidth_, 34);
			g.PopFont();
			apdat_.resTitle_.DrawSebAnchor(g, i_, boxWidth_, 13, 1 + (noTouch_ ? 0 : loopCounter_ / 10 % 2), 34);
			g.PopMatrix();
			surface.GameView.AddTouch(g, 3, i_ - 25, boxWidth_ - 10, 50, 20, 131072 | VIEW_COLOR_, TouchOption.Create(1024));
			
			y_ = GetBoxFooterY(matrix_[8]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			// The rectangle DrawCommand returns becomes the touch area, so the hit box always
			// matches the drawn button.
			int[] rect_ = DrawCommand(g, LT("次へ >>"), 120, y_, 2, select_ == VIEW_NEXT_, 1, select_ == VIEW_NEXT_);
			surface.GameView.AddTouch(g, 2, rect_[0], rect_[1], rect_[2], rect_[3], 131072 | VIEW_NEXT_, TouchOption.Create(258));
		}
		else if (mode_ == 1) {
			int VIEW_SEX_ = 0;
			int VIEW_FACE_ = 1;
			int VIEW_CAREER_ = 2;
			int VIEW_GAMESTART_ = 3;
			
			y_ = matrix_[6] + 14;
			apdat_.resTitle_.DrawSebAnchor(g, 120, matrix_[6] + 5, 10, 1, 2);
			
			// The head is re-derived on every draw from the gender and list2_, which keeps one
			// face index per gender, so switching gender restores that gender's last face.
			owner_.head_ = OWNER_HEADS[owner_.gender_][list2_[owner_.gender_]];
			apdat_.DrawOwner(g, matrix_[9] + 42, matrix_[6] + 58, 27, apdat_.GetBodyFrame(27, loopCounter_), owner_);
			
			int[] rect_;
			// Pass 0 draws the gender selector and pass 1 the face selector, 50 px further right.
			// The face is shown 1-based, so list2_ value 0 displays as 1.
			for (int i1 = 0; i1 < 2; i1++) {
				int viewIndex_ = i1 == 0 ? VIEW_SEX_ : VIEW_FACE_;
				int x1_ = matrix_[9] + 95 + i1 * 50;
				int y1_ = matrix_[6] + 40;
				Boolean noTouch_ = view_.CheckTouch(3, 131072 | viewIndex_);
				float scale_ = noTouch_ ? 0.55f : 0.5f;
				g.PushFont(10);
				String STR = i1 == 0 ? LT("性別") : LT("顔");
				g.SetColor(60, 100, 200);
				g.DrawStringBold(STR, x1_, y1_ - 20, Graphics.GetColorOfRGB(255, 255, 255), 34);
				g.PopFont();
				g.PushMatrix(Matrix.ScaleTemporary(scale_, scale_, 0, 0));
				g.PushFont(24);
				apdat_.resTitle_.DrawSebAnchor(g, x1_, y1_, 12, 0, 34);
				STR = i1 == 0 ? data.Character.GENDERNAMES[owner_.gender_] : "" + (list2_[owner_.gender_] + 1);
				g.SetColor(0, 0, 0);
				g.DrawString(STR, x1_, y1_, 34);
				apdat_.resTitle_.DrawSebAnchor(g, x1_, y1_, 12, 1 + (noTouch_ ? 0 : loopCounter_ / 10 % 2), 34);
				g.PopFont();
				g.PopMatrix();
				surface.GameView.AddTouch(g, 3, x1_ - 18, y1_ - 12, 37, 24, 131072 | viewIndex_, TouchOption.Create(1024));
			}
			
			data.CareerData careerData_ =  (apdat_.careerData_[owner_.career_]);
			int n1_ = 8;
			x_ = matrix_[9] + 10;
			int centerline_div_ = 60;
			int x_width = matrix_[7] - 20 - centerline_div_;
			int spot_width_ = x_width - 40;
			// The block is laid out upward from the bottom edge: with n1_ = 8, (8+3)*7 = 77, so y_
			// = bottom - 4 - 77 - 21 = bottom - 102, and the description starts 21 px lower.
			y_ = matrix_[8] - 4 - (n1_ + 3) * 7 - 21;
			g.PushFont(10);
			for (int i1 = 0; i1 < 2; i1++) {
				// Splits the inner width into two columns; the first column's [1] and the second
				// column's [0] are each moved 15 px right.
				int[] txtLay_ = apdat_.GetEvenlyDivisionArea(matrix_[9] + 10, matrix_[7] - 10, 6, i1, 2);
				if (i1 == 0) {
					txtLay_[1] = txtLay_[1] + 15;
				}
				else {
					txtLay_[0] = txtLay_[0] + 15;
				}
				if (i1 == 0) {
					int charaBaseX_ = 70;
					g.SetColor(60, 100, 200);
					g.DrawString(LT("経歴"), txtLay_[0], y_);
					g.SetColor(30, 30, 30);
					g.DrawText(careerData_.name_, txtLay_[1] - charaBaseX_ + 10, y_, charaBaseX_ - 20, 2);
					// Both arrows share the career touch id. loopCounter_ % 20 / 5 runs 0 to 3,
					// and it is subtracted for the left arrow and added for the right one, so they
					// move in opposite directions.
					surface.GameView.AddTouch(g, 24, txtLay_[1] + 5 - charaBaseX_ - loopCounter_ % 20 / 5, y_ + 4, apdat_.resCom_.seb[5], 3, 131072 | VIEW_CAREER_);
					surface.GameView.AddTouch(g, 25, txtLay_[1] - 8 + loopCounter_ % 20 / 5, y_ + 4, apdat_.resCom_.seb[5], 1, 131072 | VIEW_CAREER_);
				}
				else {
					int skillCur_ = 40;
					g.SetColor(60, 100, 200);
					g.DrawString(LT("特技"), txtLay_[0], y_);
					g.SetColor(30, 30, 30);
					g.DrawString(careerData_.GetSKill().name_, txtLay_[1] - skillCur_ / 2, y_, 2);
				}
			}
			g.PopFont();
			
			y_ = y_ + 21;
			// Localization is switched off only for the description text and restored after it.
			bririlin.unity.ui.Font.PushLocalizeSetting(false);
			g.PushFont(n1_);
			int line_dst_ = 3;
			for (int i1 = 0; i1 < 7; i1++) {
				int y2_ = y_ + i1 * (n1_ + line_dst_) + n1_ + 1;
				g.SetColor(200, 200, 200);
				g.DrawLine(matrix_[9] + 8, y2_, matrix_[7] - 8, y2_, 1);
			}
			int x2_ = x_;
			Boolean jp_ = MyFormBase.Jp();
			int xwidth = matrix_[7] - 8 - x2_;
			// For non-Japanese text the description starts 4 px further left and is 8 px wider.
			if (!jp_) {
				x2_ = x2_ -4;
				xwidth += 8;
			}
			// The height (8+3)*7 = 77 matches the seven ruled lines above.
			bririlin.unity.ui.TextLayout.Draw(g, careerData_.explain_, x2_, y_, xwidth, (n1_ + line_dst_) * 7, Graphics.GetColorOfRGB(30, 30, 30), 3, 0);
			g.PopFont();
			bririlin.unity.ui.Font.PopLocalizeSetting();
			
			y_ = GetBoxFooterY(matrix_[8]);
			g.SetColor(30, 30, 30);
			rect_ = DrawCommand(g, LT("ｹﾞｰﾑをｽﾀｰﾄする"), 120, y_, 2, select_ == VIEW_GAMESTART_, 1, select_ == VIEW_GAMESTART_);
			surface.GameView.AddTouch(g, 2, rect_[0], rect_[1], rect_[2], rect_[3], 131072 | VIEW_GAMESTART_, TouchOption.Create(256));
		}
	}
	
	/// <summary>
	/// Draws the play score screen: one table row per qlistL1_ entry, whose [0] is an amount and
	/// [1] its points, then the total valueL1_, then two buttons.
	/// </summary>
	private void TYPE_CLEARPOINT_Draw(Graphics g) {
		int[] matrix_ = DrawWindow(g, 226, 228, LT("プレイ評価"), 8, 6, 21, 0);
		int x_ = matrix_[9] + 10;
		int y_ = GetBoxHeaderY(matrix_[6]);
		y_ = matrix_[6] + 20;
		g.ClearClip();
		// qlist1_ is created once and then reused; row 0 holds column widths and row 1 column
		// colours.
		if (qlist1_ == null) {
			qlist1_ = JTool.MakeArray<int[][]>(new int[]{2, 3});
		}
		int x1_ = matrix_[9], x2_ = matrix_[7] + 3;
		y_ = matrix_[6] + 9;
		// The bar height of 17 per row plus 9 matches the 17 px row step in the loop below.
		AppData.DrawInfoBar(g, x1_ - 4, y_ - 4, x2_ - x1_ + 5, 17 * qlistL1_.Length + 9, AppData.INFO_BAR_COLOR_ORANGE4);
		qlist1_[0][0] = 34;
		qlist1_[0][2] = 76;
		// The middle column takes what is left after the fixed 34 and 76 px columns; a 210 px span
		// gives 210 - 110 = 100.
		qlist1_[0][1] = (x2_ - x1_) - (qlist1_[0][0] + qlist1_[0][2]);
		qlist1_[1][0] = Graphics.GetColorOfRGB(120, 80, 40);
		qlist1_[1][1] = -1;
		qlist1_[1][2] = -1;
		int lineNum_ = qlistL1_.Length;
		int colNum_ = 3;
		DrawTable(g, x1_, y_, lineNum_, colNum_, qlist1_[0], qlist1_[1]);
		y_ = y_ + 3;
		for (int i1 = 0; i1 < qlistL1_.Length; i1++) {
			int tabX_ = x1_;
			g.SetColor(255, 255, 255);
			g.DrawText(AppData.PLAYPOINTTEXTS[i1][0], tabX_ + qlist1_[0][0] / 2 - 15, y_ + 0, 30, 2);
			tabX_ = tabX_ + qlist1_[0][0];
			String str = AppData.PLAYPOINTTEXTS[i1][1];
			// A null template formats the amount as money, and otherwise the amount is put into
			// the localized template.
			if (str == null) {
				str = YEN(qlistL1_[i1][0]);
			}
			else {
				str = LT(str, JString.ValueOf(qlistL1_[i1][0]));
			}
			int strX_  = tabX_ + qlist1_[0][1] - 5;
			g.SetColor(255, 255, 255);
			g.DrawString(str, strX_, y_ + 0, 4);
			tabX_ = tabX_ + qlist1_[0][1];
			g.DrawString(Comma(qlistL1_[i1][1]) + "pt", tabX_ + qlist1_[0][2] - 5, y_ + 0, 4);
			y_ = y_ + 17;
		}
		
		y_ = y_ + 10;
		int labelWidth = 60;
		AppData.DrawInfoBar(g, x1_ - 4, y_ - 4, x2_ - x1_ + 5, 26, AppData.INFO_BAR_COLOR_BLUE);
		DrawTable(g, x1_, y_, 1, 2, new int[]{labelWidth, (x2_ - x1_) - labelWidth}, new int[]{Graphics.GetColorOfRGB(40, 80, 120), -1}, Graphics.GetColorOfRGB(140, 220, 250));
		y_ = y_ + 3;
		g.SetColor(255, 255, 255);
		g.DrawString(LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ"), x1_ + labelWidth / 2, y_, 2);
		g.DrawString(Comma(valueL1_) + "pt", x2_ - 5, y_, 4);
		// value4_ equal to 1 adds an extra sprite just right of the total.
		if (value4_ == 1) {
			apdat_.resCom_.DrawSebAnchor(g, x2_ - 5 + 2, y_ - 9, 64, 0, 4);
		}

		
		y_ = GetBoxFooterY(matrix_[8]) - 2;
		int n1_ = 2;
		// Two buttons share the footer row; the highlighted one is the one whose index equals
		// select_, and the touch ids are 131072|0 and 131072|1.
		for (int i1 = 0; i1 < 2; i1++) {
			String STR = i1 == 0 ? LT("自分の順位") : LT("ランキング");
			int[] menuTextLayout = apdat_.GetEvenlyDivisionArea(matrix_[9] + 10, matrix_[7] - 10, 0, i1, n1_);
			int x3_ = 74;
			g.SetColor(0, 0, 0);
			int[] rect_ = DrawCommand(g, STR, menuTextLayout[2] - x3_ / 2, y_, x3_, 2, i1 == select_, i1 == select_);
			surface.GameView.AddTouch(g, 2, rect_[0], rect_[1], rect_[2], rect_[3], 131072 | i1);
		}
	}
	
	/// <summary>
	/// Draws one page of the daily news, with the issue number taken from save slot 126 and the
	/// page turned through page_.
	/// </summary>
	private void TYPE_NEWS_Draw(Graphics g) {
		Font fnt_ = g.GetFont();
		int fntsize_ = fnt_.GetSize();
		int[] matrix_ = DrawWindow(g, 180, 180, "ﾃﾞｲﾘｰｸﾞﾗﾝﾌﾟﾘ", 8, 37, 8, 4, page_, pagesNum_, 0, 0);
		int y_ = GetBoxHeaderY(matrix_[6]);
		g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
		String str = "";
		// In Japanese, issue 0 gets its own label and other issues show the stored number. Other
		// languages always show the stored number plus one, so stored 0 reads as 1.
		if (MyFormBase.Jp()) {
			if (apdat_.save_.ints[126] == 0) {
				str = LT("創刊号");
			}
			else {
				str = LT("第 <0>号", apdat_.save_.ints[126]);
			}
		}
		else {
			str = LT("第 <0>号", apdat_.save_.ints[126] + 1);
		}
		g.DrawString(str, 178, y_, 4);
		apdat_.resCom_.seb[9].DrawFrame(g, 40, y_ + 14, apdat_.resCom_.img, 0);
		apdat_.resCom_.seb[9].DrawFrame(g, 200, y_ + 12, apdat_.resCom_.img, 1);
		// Each page starts 18*6 = 108 units further into textLay_; page 2 starts at 216.
		textLay_.Draw(g, 47, matrix_[6] + 9, page_ * (18 * 6));
		surface.GameView.AddTouch(2, TouchOption.Create(2));
	}
	
	/// <summary>
	/// Shared by item, new entry and fame event notices. list1_[0] chooses the kind and list1_[1]
	/// indexes the matching data table. Nothing is drawn unless this form is on top.
	/// </summary>
	private void TYPE_GETITEM_Draw(Graphics g) {
		if (!apdat_.IsTopForm(this)) {
			return;
		}
		String str = "";
		if (type_ == TYPE_GETITEM) {
			if (list1_[0] == 0) {
				str = LT("新しい車種");
			}
			else if (list1_[0] == 1) {
				str = LT("新しい駆動方式");
			}
			else if (list1_[0] == 2) {
				str = LT("パーツの入手");
			}
			else if (list1_[0] == 3) {
				str = LT("新しいスポンサー");
			}
			else if (list1_[0] == 5) {
				str = LT("新しい訓練");
			}
			else if (list1_[0] == 4) {
				if (arg1_ == 0) {
					str = LT("新しい施設");
				}
				else {
					str = LT("施設の入手");
				}
			}
		}
		else if (type_ == TYPE_NEW_ENTRY) {
			str = LT("新しいレース");
		}
		else if (type_ == TYPE_FAME_EVENT) {
			str = LT("イベント");
		}
		apdat_.DrawWindow(g, 200, 170, 0, str, 0, 0);
		apdat_.DrawBox(g, 26, 54, 212, 199);
		int eventIndex_ = eventIds_[page_];
		int y_ = 56;
		resEvents_[eventIndex_].seb[0].DrawFrame(g, 29, y_ + 2, resEvents_[eventIndex_].img, 0);
		frame_++;
		// The clipped explanation opens 3 px per frame and stops at 49.
		int h_ = frame_ * 3;
		// Sixteen draws give 48 px, still short; the 17th gives 51, clamped to 49. This is why the
		// continue marker below waits for frame_ >= 17.
		if (h_ >= 49) {
			h_ = 49;
		}
		int y2_ = y_ + 42;
		int x1_ = 120, y1_ = 56 + 42;
		
		resEvents_[eventIndex_].DrawSeb(g, x1_, y1_, 1);
		
		y2_ = y2_ + 24;
		if (type_ == TYPE_GETITEM) {
			if (list1_[0] == 0) {
				apdat_.DrawCar(g, 120, y2_, new PaintCar(apdat_.carData_[list1_[1]], 4, -1).SetLoop(loopCounter_));
			}
			else if (list1_[0] == 1) {
				apdat_.resGame_.DrawSeb(g, 108, y2_ - 40, 18, list1_[1]);
			}
			else if (list1_[0] == 2) {
				apdat_.DrawParts(g, 120, y2_ - 5, parts_, 100, apdat_.GetDrawParts(false, true, true, true, false), true);
			}
			else if (list1_[0] == 3) {
				data.SponsorData sponsorData_ = (apdat_.sponsorData_[list1_[1]]);
				data.Character spoCharacter_ = (apdat_.characters_[sponsorData_.character_]);
				if (spoCharacter_.talk_ != -1) {
					apdat_.DrawResident(g, 129, y2_ + 1, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), spoCharacter_.talk_);
				}
				else {
					apdat_.DrawChara(g, 129, y2_ + 1, 1, apdat_.GetBodyFrame(1, loopCounter_), spoCharacter_, 0);
				}
				apdat_.resCom_.DrawSeb(g, 103, y2_ - 15, 8, sponsorData_.icon_);
			}
			else if (list1_[0] == 5) {
				data.TrainingData trainingData_ = (apdat_.trainingData_[list1_[1]]);
				int bodyFrame_ = trainingData_.GetSeb();
				if (bodyFrame_ == -1) {
					if (chara_ != null && car_ != null) {
						apdat_.DrawCar(g, 120, y2_, new PaintCar(car_, 3, 0, 0, 0).SetLoop(loopCounter_), new PaintChara(chara_, -1, -1, 0, -1));
					}
					else if (apdat_.owner_ != null) {
						apdat_.DrawOwner(g, 120, y2_, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
					}
				}
				else {
					if (chara_ != null) {
						int BODY_PARAM_2 = AppData.BODY_PARAMS[bodyFrame_][1];
						Boolean repeat_ = true;
						// GetTainingMaxFrame also sets repeat_ through ref, which decides between
						// looping and holding the last frame.
						int maxframe_ = GetTainingMaxFrame(bodyFrame_, ref repeat_);
						int bodyFrameCur = 0;
						int[] offset_ = trainingData_.GetOffset();
						if (repeat_) {
							// With BODY_PARAM_2 = 4, maxframe_ = 6 and loopCounter_ = 30, the
							// looping case gives (1+7) % 6 = 2, and the held case gives 8 clamped
							// to 5.
							bodyFrameCur = (1 + loopCounter_ / BODY_PARAM_2) % maxframe_;
						}
						else {
							bodyFrameCur = 1 + loopCounter_ / BODY_PARAM_2;
							if (maxframe_ - 1 < bodyFrameCur) {
								bodyFrameCur = maxframe_ - 1;
							}
						}
						
						apdat_.DrawChara(g, 120 + offset_[0], y2_ + offset_[1] - offset_[2],
							bodyFrame_, bodyFrameCur, chara_
							, 0
                            );
					}
				}
			}
			else if (list1_[0] == 4) {
				data.ChipModel chipModel_ = apdat_.chipModels_[list1_[1]];
				short[] rect_ = resEvents_[eventIndex_].seb[1].GetBoundingRect();
				// Clips the facility model to the bounding box of sprite 1, inset by 3 px on each
				// side; PopClip below ends the clip.
				g.PushClip(x1_ + rect_[0] + 3, y1_ + rect_[1] + 3, rect_[2] - 6, rect_[3] - 6);
				int wn_ = chipModel_.GetWidthNum() - 1;
				int hn_ = chipModel_.GetHeightNum() - 1;
				// Centres the model from its tile counts; the 30 and 15 steps and the integer
				// division truncate toward zero. A 2 by 2 model (wn_ = hn_ = 1) gives cmodx_ = 90
				// and cmody_ = y2_ + 7 - 15 = y2_ - 8.
				int cmodx_ = 120 - (-wn_ + hn_) * 30 / 2 - 30;
				int cmody_ = y2_ - (-wn_ - hn_) * 15 / 4 - 15;
				apdat_.DrawChipModel(g, chipModel_, cmodx_, cmody_, false, false);
				g.PopClip();
			}
		}
		else {
			int w1_ = 66;
			int h1_ = 67;
			int x2_ = x1_ - w1_/2;
			int y3_ = y1_ - h1_/2;
			y3_ = y3_ + 5;
			h1_ = h1_ - 5;
			Image img_ = imgCircuits_[0][0];
			int[] mdata_ = apdat_.mapInfo_[circuit_.course_][circuit_.stage_];
			if (mdata_ != null && img_ != null) {
				// The scale is a percentage from the 66 by 62 box against the map source size in
				// mdata_[3] and mdata_[4]; a width of 132 gives 66*100/132 = 50. It is then
				// combined with 50 through ClampMax.
				int scale_ = AppData.ClampMax(w1_ * 100 / mdata_[3], h1_ * 100 / mdata_[4]);
				scale_ = AppData.ClampMax(scale_, 50);
				int scx_ = mdata_[3] * scale_ / 100, scy_ = mdata_[4] * scale_ / 100;
				// mdata_[1..4] is the source rectangle inside the circuit image, drawn centred in
				// the box at the scaled size.
				g.DrawScaledImage(img_, x2_ + w1_/2 - scx_ / 2, y3_ + h1_/2 - scy_ / 2, scx_, scy_
					, mdata_[1], mdata_[2], mdata_[3], mdata_[4]
                    );
			}

			int width2_ = (int)apdat_.GetCircuitIconWidth(g, entry_, circuit_, true);
			apdat_.DrawCircuitIcon(g, x2_ + w1_ / 2 - width2_ / 2, y1_ - 32, entry_, circuit_, true);
			
			if (car_ != null && chara_ != null) {
				apdat_.DrawCar(g, x2_ + w1_/2, y1_+31, new PaintCar(car_, 1, 0, 0, 0).SetLoop(loopCounter_), new PaintChara(chara_, -1, -1, 0, -1));
			}
		}
		resEvents_[eventIndex_].DrawSeb(g, 60, y_ + 80, 2, loopCounter_ % resEvents_[eventIndex_].seb[2].GetMaxFrame());
		resEvents_[eventIndex_].DrawSeb(g, 180, y_ + 80, 2, loopCounter_ % resEvents_[eventIndex_].seb[2].GetMaxFrame());
		// The description is revealed by a clip h_ px tall, which grows with frame_.
		g.SetClip(28, y_ + 90, 182, h_);
		String explain_ = null;
		if (type_ == TYPE_GETITEM) {
			if (list1_[0] == 0) {
				explain_ = LT("新しい車種\n<co=3c64c8><0></co>が\n開発可能になりました!!", apdat_.carData_[list1_[1]].name_);
			}
			else if (list1_[0] == 1) {
				explain_ = LT("新しい駆動方式\n<co=3c64c8><0></co>が\n使用可能になりました!!", apdat_.driveData_[list1_[1]].name_);
			}
			else if (list1_[0] == 2) {
				explain_ = LT("<0>ﾊﾟｰﾂ\n<co=3c64c8><1></co>を\n手に入れました!!", parts_.GetData().GetPartsType().name_ + "\t" + parts_.GetName());
			}
			else if (list1_[0] == 3) {
				explain_ = LT("新しいスポンサー\n<co=3c64c8><0></co>と\n知り合いました!!", apdat_.sponsorData_[list1_[1]].name_);
			}
			else if (list1_[0] == 5) {
				explain_ = LT("新しい訓練\n<co=3c64c8><0></co>が\n実施可能になりました!!", apdat_.trainingData_[list1_[1]].name_);
			}
			else if (list1_[0] == 4) {
				if (arg1_ == 0) {
					explain_ = LT("新しい施設\n<co=3c64c8><0></co>が\n建築可能になりました!!", apdat_.chipModels_[list1_[1]].name_);
				}
				else {
					explain_ = LT("施設\n<co=3c64c8><0></co>を\n手に入れました!!", apdat_.chipModels_[list1_[1]].name_);
				}
			}
		}
		else {
			explain_ = LT("新しいレース\n<co=3c64c8><0></co>へ\n参加可能になりました!!", entry_.GetName());
		}
		TextLayout.Draw(g, explain_, 28, y_ + 90, 182, 44
			, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
		g.ClearClip();
		// The continue marker appears only once the reveal has fully opened.
		if (frame_ >= 17) {
			apdat_.resCom_.seb[4].Draw(g, 203, y_ + 145, apdat_.resCom_.img);
		}
		
		surface.GameView.AddTouch(4);
	}
	
	/// <summary>
	/// Draws a story event page: a banner, the text for page_ revealed the same way as the item
	/// notice, and, for events 0 and 1, bobbing sprites.
	/// </summary>
	private void TYPE_EVENT_Draw(Graphics g) {
		if (!apdat_.IsTopForm(this)) {
			return;
		}
		apdat_.DrawWindow(g, 200, 170, 0, LT("イベント"), 0, 0);
		apdat_.DrawBox(g, 26, 54, 212, 199);
		int eventIndex_ = eventIds_[page_];
		int y_ = 56;
		resEvents_[eventIndex_].seb[0].DrawFrame(g, 29, y_ + 2, resEvents_[eventIndex_].img, 0);
		frame_++;
		int h_ = frame_ * 3;
		if (h_ >= 49) {
			h_ = 49;
		}
		g.SetClip(28, y_ + 90, 182, h_);
		
		Font.PushLocalizeSetting(false);
		TextLayout.Draw(g, eventTexts_[page_], 28, y_ + 90, 182, 44
			, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
		Font.PopLocalizeSetting();

		g.SetClip(30, y_ + 2 + 1, 178, 78);
		
		// Each table has 25 vertical offsets. A sprite's counter in eventAnim_ is halved to pick
		// an entry, so each entry lasts two draws; counter 9 uses entry 4, and counter 60 is past
		// the end and holds the last entry.
		if (eventIndex_ == 0 || eventIndex_ == 1) {
			int[] OSCLLATE_PERIODS;
			if (eventIndex_ == 0) {
				OSCLLATE_PERIODS = new int[] {
					10,
					9,
					8,
					7,
					6,
					5,
					4,
					3,
					2,
					1,
					0,
					0,
					0,
					0,
					0,
					0,
					1,
					2,
					3,
					4,
					4,
					3,
					2,
					1,
					0
				};
			}
			else {
				OSCLLATE_PERIODS = new int[] {
					0,
					0,
					1,
					1,
					2,
					2,
					3,
					4,
					4,
					5,
					5,
					6,
					6,
					7,
					7,
					6,
					5,
					4,
					3,
					2,
					1,
					1,
					1,
					2,
					3
				};
			}
			for (int i1 = 0; i1 < eventAnim_.Length; i1++) {
				int oscllatePeriod1_ = OSCLLATE_PERIODS[0];
				// A negative counter keeps the sprite on the first entry, and since the counter
				// rises on every draw, a negative start delays that sprite.
				if (eventAnim_[i1] >= 0) {
					if (OSCLLATE_PERIODS.Length > eventAnim_[i1] / 2) {
						oscllatePeriod1_ = OSCLLATE_PERIODS[eventAnim_[i1] / 2];
					}
					else {
						oscllatePeriod1_ = OSCLLATE_PERIODS[OSCLLATE_PERIODS.Length - 1];
					}
				}
				// Sprite i1 is drawn with frame i1 at x 74 + 46*i1.
				resEvents_[eventIndex_].seb[1].DrawFrame(g, 74 + i1 * 46, y_ + 82 + oscllatePeriod1_, resEvents_[eventIndex_].img, i1);
				eventAnim_[i1]++;
			}
			resEvents_[eventIndex_].DrawSeb(g, 45, y_ + 80, 2, loopCounter_ % resEvents_[eventIndex_].seb[2].GetMaxFrame());
			resEvents_[eventIndex_].DrawSeb(g, 195, y_ + 80, 2, loopCounter_ % resEvents_[eventIndex_].seb[2].GetMaxFrame());
		}
		g.ClearClip();
		if (frame_ >= 17) {
			apdat_.resCom_.seb[4].Draw(g, 203, y_ + 145, apdat_.resCom_.img);
		}
		
		surface.GameView.AddTouch(4);
	}
	
	/// <summary>
	/// Draws a talk message for the character at humanCharaIndex_. Save slot 100 chooses a
	/// conversation window (0) or a letter window (1); any other value draws nothing but still adds
	/// the touch.
	/// </summary>
	private void TYPE_TALK_Draw(Graphics g) {
		data.Character talkChara_ = (apdat_.characters_[humanCharaIndex_]);
		if (apdat_.save_.ints[100] == 0) {
			apdat_.DrawWindow(g, 204, 132, 0, LT("会話ウィンドウ"), 0, 0);
			apdat_.DrawBox(g, 26, 81, 213, 158);
			apdat_.resCom_.seb[3].Draw(g, 166, 156, apdat_.resCom_.img);
			textLay_.Draw(g, 36, 90);
			if (textLay_.IsEnd()) {
				apdat_.resCom_.seb[4].Draw(g, 201, 151, apdat_.resCom_.img);
			}
			g.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			g.DrawString(talkChara_.name_, 104, 166, 2);
			int bodyFrame_ = 1, loopCounter = loopCounter_;
			// The flag 2048 is checked after 8, so when both are set frame 58 wins.
			if (talkChara_.Check(8)) {
				bodyFrame_ = 8;
			}
			if (talkChara_.Check(2048)) {
				bodyFrame_ = 58;
			}
			// A character with talk_ = -1 is drawn as a body sprite, and otherwise as a resident
			// sprite indexed by talk_.
			if (talkChara_.talk_ == -1) {
				apdat_.DrawChara(g, 186, 179, bodyFrame_, apdat_.GetBodyFrame(bodyFrame_, loopCounter), talkChara_, 0);
			}
			else {
				apdat_.DrawResident(g, 186, 179, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), talkChara_.talk_);
			}
		}
		else if (apdat_.save_.ints[100] == 1) {
			apdat_.DrawWindow(g, 204, 132, 0, LT("手紙ウィンドウ"), 0, 0);
			apdat_.DrawBox(g, 26, 81, 213, 158);
			apdat_.resCom_.seb[3].Draw(g, 166, 156, apdat_.resCom_.img);
			int y_ = 90;
			// Each rule sits one pixel below a text line, stepping by the layout's line step.
			for (int i1 = 0; i1 < 10; i1++) {
				int y2_ = y_ + textLay_.GetLineHeight() + 1 + textLay_.GetLineStep() * i1;
				// Rules stop before reaching 68 below the text top, and there
				// are never more than 10.
				if (y2_ >= y_ + 68) {
					break;
				}
				g.SetColor(200, 200, 200);
				g.DrawLine(35, y2_, 205, y2_, 1);
			}
			textLay_.Draw(g, 36, y_);
			if (textLay_.IsEnd()) {
				apdat_.resCom_.seb[4].Draw(g, 201, 151, apdat_.resCom_.img);
			}
			g.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			// With an organization the letter shows it in place of the name and has no portrait.
			// Otherwise 20 px are reserved for a small portrait between the label and the name.
			Boolean orgExist_ = talkChara_.organization_.Length>0;
			String str1_ = LT("From:");
			String str2_ = orgExist_ ? (talkChara_.organization_) : (talkChara_.name_);
			int strw_ = g.StringWidth(str1_) + g.StringWidth(str2_);
			if (!orgExist_) {
				strw_ = strw_ + 20;
			}
			// The line is centred on x 100: label 30 px and name 50 px with no organization give
			// 100, so x_ starts at 50.
			int x_ = 100 - strw_ / 2;
			y_ = 166;
			g.DrawString(str1_, x_, y_);
			x_ = x_ + g.StringWidth(str1_);
			if (!orgExist_) {
				// Character id 45 gets resident sprite set 2 frame 0 rather than the rules used
				// for the others.
				if (talkChara_.id_ == 45) {
					apdat_.DrawResident(g, x_ + 10, y_ + 12, 2, 0, talkChara_.talk_);
				}
				else if (talkChara_.talk_ == -1)
				{
					apdat_.DrawChara(g, x_ + 10, y_ + 12, 0, 3, talkChara_, 0);
				}
				else
				{
					apdat_.DrawResident(g, x_ + 10, y_ + 12, 1, 3, talkChara_.talk_);
				}
				x_ = x_ + 20;
			}
			g.DrawString(str2_, x_, y_);
			apdat_.DrawResident(g, 186, 179, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), 169);
		}
		
		surface.GameView.AddTouch(2);
	}
	
	/// <summary>
	/// Shows menu 1 and adds its touch entry.
	/// </summary>
	private void TYPE_SAVE_MENU_Draw(Graphics g) {
		DrawMenu(g, 1);
		surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
	}
	}
}
