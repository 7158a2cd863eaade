/*
 * Draws two list screens onto the shared Graphics. The build picker has three category tabs, a
 * two-column grid of buildable entries taken from buildList_[buildCategory_] and a name and price
 * footer. The store list draws a six-row scrolling window over dataTable_[page_] for the store,
 * for items that did not fit into storage, and for evolution selection. Both methods read
 * selection and scroll state (select_, scrollValue_, frame_) and register touch areas through
 * GameView.AddTouch. Drawing also has side effects: it advances frame_ and sets read_ flags on the
 * data that becomes visible.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using bririlin;
using bririlin.unity.surface;
using bririlin.unity.ui;
using game;
using staticData = data;
using main;
using UnityEngine.SceneManagement;


using component = bririlin.unity.component;
using Graphics = bririlin.unity.ui.Graphics;

namespace form {
public partial class SubForm : MyFormBase, java.lang.JRunnable {

	// 造る一覧描画
	void TYPE_BUILD_Draw(Graphics g) {
		var x = -26;
		var y = 4;
		// frame_ stops at 3, so w and scale (1000 * frame_ / 3) grow 333, 666, 1000 over the first
		// frames and then stay at full size; every width and height below is multiplied by w / 3
		// to follow this open animation.
		frame_++;
		if (frame_ > 3) frame_ = 3;
		var dx = x + 64;
		var dy = y + 24;
		var w = frame_;
		g.SetColor(61, 60, 56);
		g.DrawRect(dx - 1, dy - 1, 168 * w / 3, (31 * 6 + 2) * w / 3);
		g.SetColor(177, 178, 180);
		g.DrawRect(dx, dy, 166 * w / 3, (31 * 6 + 0) * w / 3);
		g.SetColor(209, 210, 211);
		g.DrawRect(dx, dy, 166 * w / 3 - 1, (31 * 6 + 0) * w / 3 - 1);
		var cs = new string[] {LT("環境 "), LT("貯蔵 "), LT("施設 ")};
		var ii = new int[]{0, 1, 2};
		var idleCarpenter = apdat_.GetIdleCarpenters();
		for (int j = 0; j < cs.Length; j++) {
			var scale = 1000 * frame_ / 3;
			var tx = x + 66 + 53 * j;
			cs[j] = LT(cs[j]).Trim();
			var xywh = apdat_.DrawSeb(null, tx, y + 26, apdat_.resCom_.seb[98], apdat_.resCom_.img, (j == buildCategory_ ? 1 : 0), scale, scale);
			if (j == 2)
				xywh[2] += 5;
			g.SetColor(236, 238, 238);
			g.FillRect(xywh[0] - 1, xywh[1] - 1, xywh[2] + 2, xywh[3] + 2);
			apdat_.DrawSeb(g, tx, y + 26, apdat_.resCom_.seb[98], apdat_.resCom_.img, (j == buildCategory_ ? 1 : 0), scale, scale);
			if (j == buildCategory_) {
				g.SetColor(255, 237, 237);
				g.DrawString(cs[j], tx + 26, y + 31 - 2, 2);
			} else {
				g.SetColor(145, 156, 178);
				g.DrawString(cs[j], tx + 26, y + 31 - 2, 2);
			}

			// NEWアイコン
			var bn = false;
			// The NEW badge appears on a tab when at least one non-null chip model has new_ set
			// and its category_ equals that tab's index.
			for (int i = 0; i < apdat_.chipModels_.Length; i++) {
				var chipModel = apdat_.chipModels_[i];
				if (chipModel == null || !chipModel.new_) continue;
				if (chipModel.category_ == ii[j]) {
					bn = true;
					break;
				}
			}
			if (bn)
				apdat_.resCom_.DrawSeb(g, tx + 3, y + 29 - 5, 16);

			// The touch guide points at tab 2 only while tab 2 is not already selected.
			if (j != buildCategory_ && j == 2 && apdat_.IsTouchGuideVisible(10)) {
				apdat_.DrawTouchGuide(g, tx + 26, y + 30, 2);
			}

		}
		// 一覧
		for (int j = 0; j < 6; j++) {
			// Cell j is in column j % 2 and row j / 2, so six cells give a 2 x 3 grid; the list
			// index is scrollValue_ * 2 + j, which means one scroll step moves the list by one
			// row.
			var i = j % 2;
			var p = j / 2;
			var scale = 1000 * frame_ / 3;
			var img = (p == 2 ? 4 : 2);
			var xywh = apdat_.DrawSeb(null, x + 69 + 78 * i - 2, y + 49 + 54 * p - 3, apdat_.resCom_.seb[98], apdat_.resCom_.img, img + (select_ == scrollValue_ * 2 + j ? 1 : 0), scale, scale);
			if (i == 0) {
				xywh[0] -= 1;
				xywh[2] += 1;
			}
			if (i == 1) {
				xywh[2] += 7;
			}
			if (p == 2)
				xywh[3] += 1;
			g.SetColor(236, 238, 238);
			g.FillRect(xywh[0] - 1, xywh[1] - 1, xywh[2] + 2, xywh[3] + 2);
			apdat_.DrawSeb(g, x + 69 + 78 * i - 2, y + 49 + 54 * p - 3,
				apdat_.resCom_.seb[98], apdat_.resCom_.img,
				img + (select_ == scrollValue_ * 2 + j ? 1 : 0), scale, scale);

			// The touch id is 0x20000 plus the list index, and it is registered even for cells
			// past the end of the list.
			surface.GameView.AddTouch(g, 11, x + 66 + 78 * i, y + 46 + 54 * p, 79 * w / 3, 56 * w / 3, 0x20000 | (scrollValue_ * 2 + j),
				TouchOption.Create(16).Margin(i == 0 ? 10 : 0, 0, 0, 0));

			// 以下、中身等描画
			var n = scrollValue_ * 2 + j;
			if (n < buildList_[buildCategory_].Length) {
				g.SetClip(x + 69 + 78 * i, y + 49 + 54 * (j / 2) - 1, 73 * w / 3, 51 * w / 3);
				dx = x + 69 + 78 * i + 9 - 2;
				dy = y + 49 + 54 * p + 44 - 2 - 25;
				var x2 = dx;
				var y2 = dy;
				var cs1 = buildList_[buildCategory_][n];
				// An entry is an int pair: first element -1 is the removal tool and -2 the
				// relocation tool; otherwise the second element is an index into chipModels_ and
				// the first is a count, shown with ":" for models that pass Check(64).
				if (cs1[0] == -1) {
					apdat_.resGame_.seb[54].Draw(g, dx, dy, apdat_.resGame_.img);
				} else if (cs1[0] == -2) {
					apdat_.resGame_.seb[70].Draw(g, dx - 6, dy+10, apdat_.resGame_.img);
				} else {
					var model = apdat_.chipModels_[cs1[1]];
					var io = model.GetWidthNum() - 1;
					var jo = model.GetHeightNum() - 1;
					// Offsets the footprint so that larger models stay centred. For a model 2 wide
					// and 1 high, io = 1 and jo = 0, so dx grows by 15 and dy grows by 3 (-15 / 4
					// truncates to -3).
					dx -= (jo - io) * 30 / 2;
					dy -= (-io - jo) * 15 / 4;
					apdat_.DrawChipModel(g, model, dx, dy, true);
					var dx2 = x + 69 + 78 * i;
					var dy2 = y + 49 + 54 * p;
					var tx2 = x2 + 2;
					var ty2 = y2 + 54 - 14;
					// The cell is dimmed when no carpenter is idle and the model needs build time,
					// or when a Check(64) model has no remaining count.
					if ((idleCarpenter <= 0 && model.GetBuildTime() > 0) ||
						(model.Check(64) && cs1[0] <= 0)) {
						g.SetColor(0, 0, 0, 128);
						g.FillRect(dx2 - 5, dy2 - 5, 31 * 2 + 13 * 2, 31 * 2 + 1 * 2);
					}
					if (model.GetBuildTime() > 0) {
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
						apdat_.resCom_.DrawSeb(g, tx2, ty2 + 1, 94);
						g.PopMatrix();
						var str = AppData.GetTimeTextUnit(model.GetBuildTime(), true, 2, false);
						g.PushFont(8);
						g.SetColor(0, 0, 0);
						g.DrawString(str, tx2 + 8 + 0.5f, ty2 + 0.5f);
						g.SetColor(255, 255, 255);
						g.DrawString(str, tx2 + 8, ty2);
						g.PopFont();
					}
					if (idleCarpenter <= 0 && model.GetBuildTime() > 0) {
						apdat_.resCom_.DrawSebAnchor(g, x2 + 78 - 5, y2 + 54 - 5, 149, 0, 68);
					}

					if (apdat_.chipModels_[model.id_].new_)
						apdat_.resCom_.DrawSeb(g, x + 69 + 78 * i + 2, y + 49 + 54 * (j / 2) + 3, 16);

					if (model.Check(64)) {
						dx = x + 69 + 78 * i + 73;
						dy = y + 49 + 54 * (j / 2);
						apdat_.DrawNumImage(g, 26, ":" + cs1[0], dx - 2, dy + 3, 2, 4);
					}

					// The level badge is right-aligned: after the digits are drawn, dx moves left
					// by their width (8 units per digit, scaled by 0.8, plus 2) so the level
					// sprite sits before them.
					if (model.HasLevel() && model.stocks_.Count > 0) {
						dx = x + 69 + 78 * i + 78 - 6;
						dy = y + 49 + 54 * (j / 2) + 54 - 6;
						g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0, 0));
						apdat_.DrawNumImage(g, 80, model.stocks_[0].Level, dx, dy, 0, 68);
						dx -= (int)(Util.GetNumFigures(model.stocks_[0].Level) * 8 * 0.8f + 2);
						apdat_.resCom_.DrawSebAnchor(g, dx, dy, 50, 68);
						g.PopMatrix();
					}

					if (apdat_.IsTouchGuideVisible(10) && model.id_ == 216) {
						g.ClearClip();
						apdat_.DrawTouchGuide(g, dx2 + 39, dy2 + 10, 2);
					}
				}
				// Clears the cell clip so that drawing after the grid is not cut to the last cell.
				g.ClearClip();
			}
		}
		// The scroll bar receives the row count (entries + 1) / 2 and 3 visible rows; for example,
		// 7 entries give 4 rows.
		surface.GameView.AddTouch(g, 14, x + 64 + 164 - 6 + 1, y + 46 + 1, 3, 163, 0x40000,
			TouchOption.Create().Arg(new int[]{(buildList_[buildCategory_].Length + 1) / 2, 3, 0x20000}));

		for (int j = 0; j < 3; j++) {
			var tx = x + 66 + 53 * j;
			surface.GameView.AddTouch(g, 3, tx, y + 26, 54, 25, 0x50000 | j,
				TouchOption.Create().Margin(0, 0, 30, 0).Keys(0x4000000));
		}
		// The two arrow touch areas shift with loopCounter_ % 20 / 5, a 0 to 3 pixel bounce that
		// moves the arrows in opposite directions.
		surface.GameView.AddTouch(g, 18, x + 64 + 10 - (loopCounter_ % 20) / 5 - 5, y + 31 + 4, apdat_.resCom_.seb[5], 3, 16,
			TouchOption.Create().Margin(50, -10, 20, 0));
		surface.GameView.AddTouch(g, 18, x + 64 + 164 - 10 + (loopCounter_ % 20) / 5, y + 31 + 4, apdat_.resCom_.seb[5], 1, 18,
			TouchOption.Create().Margin(-10, 50, 20, 0));

		// The cursor position comes from select_ relative to the first visible index and is split
		// into column and row the same way as the grid cells.
		var lx = (select_ - scrollValue_ * 2) % 2;
		var ly = (select_ - scrollValue_ * 2) / 2;
		apdat_.resCom_.seb[0].Draw(g, x + 135 + 78 * lx, 80 + 54 * ly - 2, apdat_.resCom_.img);
		view_.EndWindow();

		var ox = g.GetOriginX();
		var oy = g.GetOriginY();
		g.SetOrigin(0, 0);
		dy = view_.GetGameHeight();
		y = dy - 10 - 4;
		apdat_.resGame_.DrawSebAnchor(g, 0, dy, 71, 64);

		g.PushFont(10);
		if (select_ < buildList_[buildCategory_].Length) {
			var grid = buildList_[buildCategory_][select_];
			var name = "";
			// A price of -1 hides the price, which applies to the removal tool; relocation shows a
			// price of 0. When CheckMoney fails, the price is drawn in red.
			var price = -1;
			var upkeep = -1;
			staticData.ChipModel model = null;
			if (grid[0] == -1) {
				name = LT("撤去");
			} else if (grid[0] == -2) {
				name = LT("配置替え");
				price = 0;
			} else {
				model = apdat_.chipModels_[grid[1]];
				name = model.name_;
				price = model.buildCost_;
				upkeep = model.upkeepCost_;
			}
			g.SetColor(255, 255, 255);
			g.DrawString(name, 8, y);
			if (price != -1) {
				var cx = 224;
				g.SetColor(255, 255, 255);
				if (!apdat_.CheckMoney(price)) {
					g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
				}
				g.DrawString(MyFormBase.YEN(price), view_.GetGameWidth() - 8, y, 4);
			}
		}
		g.PopFont();

		g.SetOrigin(ox, oy);
	}

	void TYPE_STORE_Draw(Graphics g) {
		var x = 8 + 210;
		var y = 0 + 208;
		var dy = 0;

		// Only the store window animates: y eases in from y / 10 over frame_, and the contents are
		// not drawn before frame 5.
		if (type_ == TYPE_STORE) {
			y = bririlin.unity.graph.Graph.Easing(y / 10, y, 5, frame_, 80);
		}

		// Any type other than TYPE_STORE and TYPE_EVOLUTION_SELECT gets the overflow title, and
		// its header shows the collect time instead of the swipe box.
		var cs = type_ == TYPE_STORE ? LT("持ち物") : LT("倉庫に入りきらない持ち物");
		if (type_ == TYPE_EVOLUTION_SELECT) cs = LT("進化選択");
		var xywh = DrawWindow(g, x, y + dy, cs, 8, 24, 21, 4);

		if (type_ == TYPE_STORE && frame_ < 5)
			return;

		var ti = dataTable_[page_].Id;
		var list = dataTable_[page_].List;

		var dx = xywh[9] + 15;
		y = GetBoxHeaderY(xywh[6]);
		if (type_ == TYPE_STORE || type_ == TYPE_EVOLUTION_SELECT) {
			g.PushImageClip(xywh[3] - 1, xywh[0] + 1, xywh[4] + 2, xywh[6] - xywh[0] - 1);
			apdat_.resCom_.DrawSeb(g, xywh[3] - 1, xywh[0] + 1, 111);
			g.PopImageClip();
			g.PushClip(xywh[3], xywh[0], xywh[4], xywh[6] - xywh[0]);
			swipeBox_.Draw(g, xywh[3] - 1, xywh[0], xywh[4] + 2, xywh[6] - xywh[0]);
			g.PopClip();
			DrawSwipeScroll(g, xywh, swipeBox_);
		} else {
			apdat_.resGame_.DrawSeb(g, xywh[9], y - 4, 60);
			var s = AppData.GetTimeTextUnit(store_.GetCollectTime(), true, 2, false);
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("　", s), xywh[9] + 25, y);
		}
		// スクロール
		DrawScroll(g, xywh, list.Count, 6, 0, 0x20000);

		y = xywh[6] + 8;
		var p_forWorkEvolution = -1;
		// Up to six rows are drawn from scrollValue_, spaced 20 pixels apart, and the loop stops
		// early at the end of the list.
		for (int i = scrollValue_; i < scrollValue_ + 6; i++) {
			if (i >= list.Count) break;
			var pack = list[i];
			var select = select_ == i;
			var xr = xywh[7] - 10;
			var x2 = xywh[7] - 10;
			// A row is drawn grey when its num_ is 0 or less. In evolution select, it is also grey
			// when opt_ is null or opt_[0] is non-zero.
			var c = select ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
			if (type_ == TYPE_EVOLUTION_SELECT) {
				if (pack.opt_ == null || pack.opt_[0] != 0) c = Graphics.GetColorOfRGB(128, 128, 128);
			}
			if (pack.num_ <= 0) c = Graphics.GetColorOfRGB(128, 128, 128);
			if (select) {
				x = dx + 20;
				g.SetColor(AppData.COLOR_SELECT_BG);
				g.FillRect(x - 1, y - 1, xr - x + 2, 14);
			}

			TouchOption option = null;
			if (pack.type_ == 1 || type_ == TYPE_EVOLUTION_SELECT)
				option = TouchOption.Create(16);
			surface.GameView.AddTouch(g, 11, dx + 20 - 1, y - 1, xr - (dx + 20) + 2, 14, 0x20000 | i, option);

			var cs1 = -1; // 星数
			var xr1 = -1; // アイテムのランクフレーム用
			var wr1 = -1; // 重量
			var isNew = false;
			// pack.type_ picks the row layout: 4 is an item, 1 is parts, 9 is a car kit and 3 is a
			// car. Each branch marks the data read_ and takes its new flag for the NEW badge.
			if (pack.type_ == 4) {
				var item = pack.Get<staticData.ItemData>();
				apdat_.DrawIcon(g, dx, y - 2, item);
				g.PushFont(10);
				g.SetColor(c);
				g.DrawString(item.name_, dx + 20, y + 1, 17);
				// The use button appears only for usable items in stock. It is drawn brightened
				// while touch id 0x20000 | i is held, and its own touch area reuses that id under
				// touch type 3.
				if (pack.num_ > 0 && item.IsUsable()) {
					x = dx + 110;
					var y1 = y - 1;
					var x2a = apdat_.resCom_.seb[150].GetBoundingRect()[2];
					var y2 = apdat_.resCom_.seb[150].GetBoundingRect()[3];
					var check = view_.CheckTouch(3, 0x20000 | i);
					if (check) {
						g.PushBlendMode(1, 255, 255, 255, 128);
					}
					apdat_.resCom_.DrawSeb(g, x, y1, 150);
					if (check) {
						g.PopBlendMode();
					}
					surface.GameView.AddTouch(g, 3, x, y1, x2a, y2, 0x20000 | i, TouchOption.Create().Keys(0x2000000).Margin(10, 10, 3, 3));
				}
				g.SetColor(c);
				g.DrawString(item.GetNumText(pack.num_), xywh[7] - 10, y + 1, 4);
				item.read_ = true;
				isNew = item.storeNew_;
				g.PopFont();
			} else if (pack.type_ == 1) {
				var parts = pack.Get<Parts>();
				apdat_.DrawIcon(g, dx, y - 2, parts, true, true, 50);
				g.PushFont(10);
				x = dx + 20;
				if (mode_ == 0) {
					g.SetColor(c);
					g.DrawString(pack, x, y, 0);

					g.SetColor(60, 100, 200);
					g.DrawText(parts.GetPartsType().name_, xywh[7] - 70 - 21, y, 42, 2);
					if (parts.HasLevel()) {
						apdat_.DrawSebLevel(g, xywh[7] - 32, y, parts.GetRare(), 4);
						apdat_.DrawLevel(g, xywh[7] - 10, y, parts, parts.level_, 4);
					}
				} else {
					g.PushClip(x, y - 2, 60, 14);
					g.SetColor(c);
					g.DrawString(pack, x, y, 0);
					g.PopClip();
					// 性能
					var d = parts.GetData();
					// Performance columns are 45 wide with a gap of 5, laid out leftward from the
					// right edge by the ClampMax value. Drawing stops at the first entry for which
					// DrawPartsPerfomanceInfo returns false.
					var perfW = 45;
					var perfX = (xywh[7] - 10 - perfW);
					perfX -= (perfW + 5) * AppData.ClampMax(d.displayPerformances_.Length - 1, 1);
					for (int j = 0; j < d.displayPerformances_.Length; j++) {
						var perfOk = DrawPartsPerfomanceInfo(g, perfX, y, perfW, d.displayPerformances_[j], parts, null, 10);
						if (!perfOk) break;
						perfX += perfW + 5;
					}
				}

				if (apdat_.CheckWorkEvolution(pack)) {
					apdat_.DrawWorkEvolutionMark(g, xywh[9] - 8, y - 3, pack, 0);
				}

				parts.GetData().read_ = true;
				isNew = parts.GetData().new_;
				g.PopFont();

				wr1 = parts.GetWeight();
				var car = parts.GetEquipCar();
				if (car != null) {
					apdat_.DrawIcon(g, xywh[9] - 6, y - 2, car, true);
				}

				// Only the first composable parts row on screen records its y, so at most one
				// work-evolution touch guide is drawn, after the loop.
				if (p_forWorkEvolution == -1 && parts.IsCompose() && apdat_.IsTouchGuideVisible(24)) {
					p_forWorkEvolution = y;
				}
			} else if (pack.type_ == 9) {
				var kit = pack.Get<game.CarKit>();
				var car = kit.GetCar();
				var carData = car.GetData();
				apdat_.DrawIcon(g, dx, y - 2, kit, true);
				g.PushFont(10);
				g.SetColor(c);
				g.DrawString(kit.GetName(true), dx + 20, y + 1, 17);
				g.SetColor(60, 100, 200);
				g.DrawString(kit.GetBodyStyle().omit_, xywh[7] - 70, y + 1, 2);
				x = xywh[7] - 80;
				cs1 = kit.GetRank();
				xr1 = kit.level_;
				carData.read_ = true;
				isNew = carData.new_;
				g.PopFont();
				wr1 = kit.GetWeight();
			} else if (pack.type_ == 3) {
				var car = pack.Get<game.Car>();
				var carData = car.GetData();
				apdat_.DrawIcon(g, dx, y - 2, car, true);
				g.PushFont(10);
				g.SetColor(c);
				g.DrawString(car.name_, dx + 20, y + 1, 17);
				g.SetColor(60, 100, 200);
				g.DrawString(car.GetBodyStyle().omit_, xywh[7] - 70, y + 1, 2);
				x = xywh[7] - 80;
				cs1 = car.GetRank();
				xr1 = car.level_;
				carData.read_ = true;
				isNew = carData.new_;
				g.PopFont();
				wr1 = car.GetWeight();
			}

			// cs1 holds the rank and is set only by the car and kit branches, so only those rows
			// get the rank sprite.
			if (cs1 != -1) {
				apdat_.resGame_.DrawSebAnchor(g, xywh[7] - 30, y + 2, 74, 4);
				apdat_.resCom_.DrawSebAnchor(g, xywh[7] - 10, y, 100, cs1, 4);
			}

			if (apdat_.CheckWorkEvolution(pack)) {
				apdat_.DrawWorkEvolutionMark(g, xywh[9] - 8, y + 14, pack, 0x40);
			}

			if (isNew) {
				apdat_.DrawNew(g, dx - 6, y - 2, 0, 0.67f);
			}
			y += 20;
		}
		if (p_forWorkEvolution != -1) {
			apdat_.DrawTouchGuide(g, xywh[9] + 120, p_forWorkEvolution + 5, 3);
		}

		// 説明
		y = xywh[8] - 19;
		g.SetColor(AppData.COLOR_RULED_LINE);
		g.DrawLine(xywh[9] + 2, y, xywh[7] - 3, y, 1);
		y += 4;
		string str01 = null;
		// The description block follows select_ and is skipped when select_ is outside the list.
		// For car rows str01 stays null, so no explanation line is drawn.
		if (0 <= select_ && select_ < list.Count) {
			if (list[select_].type_ == 4) {
				var item = list[select_].Get<staticData.ItemData>();
				DrawItemInfo(g, xywh[9] + 5, y, xywh[10] - 10, item);
				str01 = item.GetExplain();
			} else if (list[select_].type_ == 1) {
				var parts = list[select_].Get<Parts>();
				DrawPartsInfo(g, xywh[9] + 5, y, xywh[10] - 10, parts, null, false);
				str01 = parts.GetExplain();
			} else if (list[select_].type_ == 9) {
				var kit = list[select_].Get<game.CarKit>();
				DrawCarKitInfo(g, xywh[9] + 5, y, xywh[10] - 10, kit, 5);
				str01 = LT("キットを使って新車を作れます");
			} else if (list[select_].type_ == 3) {
				var car = list[select_].Get<Car>();
				DrawCarInfo(g, xywh[9] + 5, y, xywh[10] - 10, car, 5);
			}
		}

		y = GetBoxFooterY(xywh[8]);
		g.SetColor(60, 100, 200);
		if (type_ == TYPE_EVOLUTION_SELECT) {
			if (0 <= select_ && select_ < list.Count) {
				var pack = list[select_];
				var x2 = xywh[9];
				g.PushFont(10);
				g.SetColor(60, 100, 200);
				if (pack.type_ == 3 || pack.type_ == 9) {
					data.BodyStyleData carData = null;
					if (pack.type_ == 3) {
						carData = pack.Get<Car>().GetBodyStyle();
					} else {
						carData = pack.Get<CarKit>().GetBodyStyle();
					}
					apdat_.DrawIcon(g, x2, y - 2, apdat_.skillData_[carData.masterly_]);
					g.DrawText(carData.name_, x2 + 20, y + 1, 42, 0);
				} else {
					var partsType = pack.Get<Parts>().GetPartsType();
					apdat_.DrawIcon(g, x2, y - 2, partsType);
					g.DrawText(partsType.name_, x2 + 20, y + 1, 42, 0);
				}
				x2 += 20 + 40;
				// GetGrade returns the target grade through rareTypeX and the point button through
				// buttonNo. A rareTypeX of 0 or less shows "--"; parts show the value as digits
				// and cars or kits show it as a sprite frame.
				var rareType = GetGrade(pack, out int rareTypeX, out int buttonNo);
				x2 = xywh[7] - 90;

				g.SetColor(60, 100, 200);
				g.DrawString(LT("まで"), x2 + 11 - 1, y + 1);
				if (rareTypeX <= 0) {
					g.SetColor(30, 30, 30);
					g.DrawString("--", x2, y + 1, 2);
				} else if (pack.type_ == 1) {
					apdat_.DrawNumImage(g, 178, ":", rareTypeX, "", x2, y, 0, 2);
				} else {
					apdat_.resCom_.DrawSebAnchor(g, x2, y, 133, rareTypeX, 2);
				}
				g.SetColor(60, 100, 200);
				g.DrawString(LT("進化"), x2 - 11, y + 1, 4);
				apdat_.resCom_.DrawSebAnchor(g, xywh[7] - 30, y - 2, 0x2d, 4);
				// The point cost is drawn in its insufficient style when CheckPoint fails for
				// buttonNo.
				if (buttonNo != -1)
					apdat_.DrawPointNum(g, xywh[7] - 5, y, buttonNo, 4, !apdat_.CheckPoint(buttonNo));
				g.PopFont();
			}
		} else if (str01 != null) {
			g.DrawString2(str01, 120, y, 2);
		}
	}
}
}
