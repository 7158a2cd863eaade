using UnityEngine;

#if UNITY_IPHONE || UNITY_APPLE || UNITY_ANDROID || UNITY_WP8
using System.IO;
#endif

using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using surface;
using main;
using Graphics = bririlin.unity.ui.Graphics;
using Font = bririlin.unity.ui.Font;
using Rect = UnityEngine.Rect;
using TouchOption = bririlin.unity.surface.TouchOption;

namespace form {
#region SUB_FORM
	///-------------------------------------------------------------------------------
	/// サブフォーム.
	///-------------------------------------------------------------------------------
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		//---------------------------------------------------
		// タレントのメニュー.
		private void TYPE_TALENT_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// 機械のメニュー.
		private void TYPE_MACINE_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// システムのメニュー.
		private void TYPE_SYSTEM_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// 情報のメニュー.
		private void TYPE_INFO_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// チームメンバーのメニュー.
		private void TYPE_MEMBER_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// グランプリのメニュー.
		private void TYPE_GRANDPRIX_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// オフィスのメニュー.
		private void TYPE_OFFICE_MENU_Draw(Graphics g) {
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// レースメニュー描画：プレイ中.
		private void TYPE_RACE_MENU_Draw(Graphics g) {
			Rect r = GetMenuRect(g, 1);
			apdat_.DrawShareButton(g, 0, (int)r.yMax + 5);
			DrawMenu(g, 1);
			GameView.AddTouch(4, 22, TouchOption.Create(2));
		}

		//---------------------------------------------------
		// メインメニュー描画：ポーズ中.
		private void TYPE_MAIN_MENU_Draw(Graphics g) {
			if (apdat_.IsTopForm(this)) {
				int[] roomNos = new int[]{ apdat_.save_.ints[22], apdat_.save_.ints[23] };
				int c = 0;
				for (int i=0; i<roomNos.Length; i++) {
					if (roomNos[i] == -1) {
						continue;
					}
					//========================================
					// エントリー中のレースの残り時間.
					data.EntryData ed = apdat_.entryData_[roomNos[i]];
					int ex = 1 - x_;
					int ey = view_.GetGameHeight() - 53 - c * 21 - y_;
					g.PushFont(11);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					if (ed.type_ == 1 || ed.type_ == 7) {
						apdat_.resGame_.seb[33].Draw(g, ex, ey - 4, apdat_.resGame_.img, -1);
						g.DrawString("R" + (ed.nextCircuit_ + 1) + "/" + ed.circuits_.Length, ex + 8, ey);
						g.DrawText(ed.GetName(false, -1), ex + 38, ey, 80, 0);
					} else {
					    apdat_.resGame_.seb[33].Draw(g, ex, ey - 4, apdat_.resGame_.img, -1);
						g.DrawString(ed.GetName(false, -1), ex + 8, ey);
					}
					long t = AppData.ClampMin(ed.circuits_[ed.nextCircuit_][4] - (main.AppData.GetTimeMillis() - ed.lastRaceTime_), 0);
					g.DrawString(LT("<0>後", main.AppData.GetTimeTextUnit(t, true, 1, false, ' ')), ex + 154, ey, 4);
					g.PopFont();
					//========================================
					c++;
				}
			}
			GameView.AddTouch(4, 22, TouchOption.Create(2));

			Seb seb = apdat_.resCom_.seb[187];
			short[] bounding = seb.GetBoundingRect();

			Rect r = GetMenuRect(g, 0);
			int bx = 0;
			int by = (int)r.yMax + 5;
			int gh = view_.GetGameHeight() - 35 - y_ - 5;
			if (by + bounding[3] > gh) {
				bx = (int)r.xMax + 3;
				by = (int)r.yMax - bounding[3] + 3;
			}
			if (!GameDefines.IsVIP || GameDefines.ADMOB_ENABLE) {
				apdat_.DrawActivityButton(g, bx, by);
			}
			DrawMenu(g, 0, (mode_ == 0));
		}

		//---------------------------------------------------
		// ダイアログ描画.
		private void TYPE_DIALOG_Draw(Graphics g, Font font) {
			if (dialogExtension_ != null) {
				//-----------------------------------
				// 拡張ダイアログ描画.
				int dialogExtension = dialogExtension_[0];
				int count = dialogExtension_[1];
				if (dialogExtension == 2) {
					data.Character ch = apdat_.characters_[0];
					int ix = frame_ + 1;
					int rx = Graph.Easing(0, 210, 5, ix, 80);
					int ry = Graph.Easing(0, 138, 5, ix, 80);
					int[] r = DrawWindow(g, rx, ry, LT("<0>枚不足", (count - apdat_.GetMedal())), 8, 9, 32, 4);
					apdat_.resCom_.seb[3].Draw(g, r[7] - 25, r[8] - 2, apdat_.resCom_.img);
					if (ix >= 5) {
						if (textLay_ == null) {
							textLay_ = new TextLayout();
							textLay_.SetSize(r[10] - 20, r[11] - 20);
							textLay_.SetSpeed(3000);
							textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
							textLay_.SetLineSpace(4);
							textLay_.SetText(text_);
							textLay_.Flush();
						}
						textLay_.Draw(g, r[9] + 10, r[6] + 10);
						for (int i = 0; i < 1; i++) {
							// 所属会社ショップへ誘導する.
							int[] btnR = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
								if (i == 0) {
									btnG.PushFont(9);
									string _s = LT("ショップへ");
									int _w = 18 + 2 + btnG.StringWidth(_s);
									int _x = btnX + btnW / 2 - _w / 2;
									apdat_.DrawResident(g, _x + 8, btnY + 8 + 11, 1, 1, apdat_.characters_[8]);
									btnG.SetColor(255, 255, 255);
									btnG.DrawStringBold(_s, _x + 20, btnY + 8, Graphics.GetColorOfRGB(60, 100, 200));
									btnG.PopFont();
								} else {
									btnG.PushFont(9);
									string _s = LT("無料でゲット!!");
									btnG.SetColor(255, 255, 255);
									btnG.DrawStringBold(_s, btnX + btnW / 2, btnY + 8, Graphics.GetColorOfRGB(60, 100, 200), 2);
									btnG.PopFont();
								}
							}, (105 + i * 87) + 10, GetBoxFooterY(r[8]) + 1, apdat_.resGame_.seb[38], ((i == 0) ? 2 : 1), 70, view_.CheckTouch(3, 0x00020000 | i), 2);
							surface.GameView.AddTouch(g, 3, btnR[0], btnR[1], btnR[2], btnR[3], (0x00020000 | i), TouchOption.Create((short)1024));
						}
						apdat_.DrawResident(g, r[7] - 6, r[2] - 4, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), ch);
					}
				} else {
					int[] r = DrawWindow(g, 210, 120, LT("メッセージ"), 8, 9, 37, 4);
					TextLayout.Draw(g, text_, r[9] + 4, r[6] + 4, r[10] - 9, r[11] - 9, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
					int bi = 1;
					int n = 2;
					for (int i = 0; i < n; i++) {
						int[] btnR = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
							if (i == 0) {
								int w1 = apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect(0)[2] * main.Util.GetNumFigures(value2_);
								int w2 = (Jp() ? (apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect(10)[2]) : 0);
								int _w = 18 + 1 + w1 + w2;
								int _x = btnX + btnW / 2 - _w / 2;
								int _y = btnY + 8;
								apdat_.DrawMedal(btnG, _x, _y - 4, 0.5f);
								_x += 18;
								apdat_.DrawNumImage(btnG, TYPE_CAR_SHOP, value2_, _x, _y - 2, 0, 0);
								if (Jp()) {
									apdat_.resCom_.DrawSeb(g, _x + w1 + 1, _y - 2, TYPE_CAR_SHOP, 10);
								}
							} else {
								btnG.PushFont(9);
								string _s = LT("いいえ");
								btnG.SetColor(255, 255, 255);
								btnG.DrawStringBold(_s, btnX + btnW / 2, btnY + 8, Graphics.GetColorOfRGB(60, 100, 200), 2);
								btnG.PopFont();
							}
						}, (120 - (n - 1) * 95 / 2) + i * 95, GetBoxFooterY(r[8]) + 1, apdat_.resGame_.seb[38], ((i == 0) ? bi : 3), 75, view_.CheckTouch(3, 0x00020000 | i), 2);
						surface.GameView.AddTouch(g, 3, btnR[0], btnR[1], btnR[2], btnR[3], (0x00020000 | i), TouchOption.Create((short)1024));
					}
				}
			} else {
				//-----------------------------------
				// 通常ダイアログ描画.
				int[] r = DrawWindow(g, 210, 110, LT("メッセージ"), 8, 9, 27, 4);
				TextLayout.Draw(g, text_, r[9] + 4, r[6] + 4, r[10] - 9, r[11] - 9, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
				//-----------------------------------
				if (arg1_ == TYPE_DESIGNER_SELECT && chara_ != null) {
					apdat_.DrawResident(g, r[9] + 1, r[8], 2, loopCounter_ % apdat_.resResident_.seb[2].GetMaxFrame(), chara_);
				}
				//-----------------------------------
				if (type_ != 11 || saveState_ == 2) {
					int maxW = 0;
					for (int i = 0; i < selectButtons_.Length; i++) {
						int sw = font.StringWidth(selectButtons_[i]);
						if (maxW < sw) {
							maxW = sw;
						}
					}
					maxW += 2;
					for (int i = 0; i < selectButtons_.Length; i++) {
						int bx = 120 - (selectButtons_.Length - 1) * 72 / 2 + i * 72;
						int by = GetBoxFooterY(r[8]) + 3;
						int fx = bx - maxW / 2 - 5 - 4;
						int fy = by - 1 - 1;
						int fw = maxW + 10 + 8;
						int fh = 16;
						int tx = bx - maxW / 2 - 5 - 16;
						int ty = by - 1 - 8;
						int tw = maxW + 10 + 32;
						int th = 30;
						if (i == select_) {
							g.SetColor(main.AppData.COLOR_COMMAND_BG);
							g.FillRect(fx, fy, fw, fh);
						}
						if (selectButtons_.Length <= 1) {
							surface.GameView.AddTouch(3);
						} else {
							surface.GameView.AddTouch(g, 3, tx, ty, tw, th, (0x00020000 | i));
						}
						g.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
						if (i == select_) {
							g.SetColor(main.AppData.COLOR_COMMAND_TEXT);
						}
						g.DrawString(selectButtons_[i], bx, by, 2);
					}
				}
			}
		}
	}
	#endregion // SUB_FORM
}// namespace form
