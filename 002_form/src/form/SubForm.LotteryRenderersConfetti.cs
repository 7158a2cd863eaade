/*
 * Turns the result of a lottery draw into stored gifts and shows lottery, shop, garage, grand prix
 * and training screens on the sub form, with helpers for the menu tree, command availability and a
 * falling-confetti effect. The list renderers share one signature so a SwipeBox can call them for
 * each cell, and they read selection state from list1_, mode_ and page_. Confetti particles are
 * int arrays kept in ary1_, created once, moved each frame by UpdateConfetti and drawn by
 * DrawConffetti. The garage and parts command renderers get their enabled state and display value
 * from the matching GetCommandInfo overload.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.graph;
using analytics;
using data;
using game;
using game.map;
using game.paint;
using game.ui;
using main;
using Vector = java.util.Vector;
using JRunnable = java.lang.JRunnable;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		private void lotteryRun()
		{
			// Works on a sorted copy so the cut rope indices in scissors_ keep their order, since
			// they are read again further down to start each rope's animation.
			int[] temp = new int[lotMan_.scissors_.Length];
			for (int i = 0; i < lotMan_.scissors_.Length; i++) temp[i] = lotMan_.scissors_[i];
			// Bubble sort, ascending, so gifts are made and laid out in rope order; for example
			// scissors {3,0,2} gives {0,2,3}.
			for (int i = 0; i < temp.Length - 1; i++) for (int j = temp.Length - 1; j > i; j--) if (temp[j - 1] > temp[j]) Util.ArrayChange(temp, j - 1, j);
			Vector vec = new Vector();
			for (int s = 0; s < temp.Length; s++)
			{
				int n = temp[s];
				DataPack gift = null;
				while (true)
				{
					gift = lotMan_.MakeLotteryItem(lot_, lotMan_.lotRopes_[n].premium_, lot_.free_);
					break;
				}
				LotObject box = new LotObject(1, 0, 0, 0, 0);
				box.data_ = gift;
				box.x_ = view_.GetGameWidth() / 2;
				box.shine_ = lotMan_.lotRopes_[n].shine_;
				box.premium_ = lotMan_.lotRopes_[n].premium_;
				// A gift the player did not own yet is flagged as a first acquisition on both the
				// data and the box, so the box can show it.
				if (gift.type_ == 4 && !gift.Get<ItemData>().acquired_)
				{
					ItemData item = gift.Get<ItemData>();
					box.acquire_ = item.acquired_ = true;
					if (item.IsNeedStoreNew()) item.storeNew_ = true;
				}
				if (gift.type_ == 1 && !gift.Get<Parts>().GetData().acquired_)
				{
					PartsData parts = gift.Get<Parts>().GetData();
					box.acquire_ = parts.acquired_ = true;
				}
				if (gift.type_ == 9 && !gift.Get<CarKit>().car_.acquired_)
				{
					CarData carData = gift.Get<CarKit>().car_;
					// The analytics page view is only sent the first time a car of rank 10 or
					// higher is won, and not for a service instance that reports a cheater. The
					// friend id's parity is one of the tags.
					if (carData.GetRank() >= 10 && !carData.acquired_)
					{
						system.BririlinService svc = system.BririlinService.GetInstance();
						if (svc != null && !svc.IsCheater())
						{
							AnalyticsTracker.TrackPageView(true, new string[] { (bririlin.common.cfg.Config.DEBUG ? "D_" : "") + "Sﾗﾝｸ", (svc.GetFriendIdInt() % 2 == 0 ? "偶数" : "奇数"), "car" + carData.id_, carData.GetName(0) });
						}
					}
					CarData car = gift.Get<CarKit>().car_;
					box.acquire_ = car.acquired_ = true;
				}
				// A single box stays centred. Several boxes go into groups of five: three across
				// on one row, then two across on the next. For example, s=3 gives ss=0, ve=1,
				// di=2, so it is the left box of the two-box row, 35 px down.
				if (temp.Length > 1)
				{
					int ss = s % 5, ve = s / 5 * 2, di = 3;
					if (ss >= 3)
					{
						ve++;
						ss -= 3;
						di = 2;
					}
					// The x is read from index 2 of the area returned for column ss out of di
					// columns across the game width less a 5 px margin. On two-box rows the left
					// box is moved 15 px right and the right box 10 px left.
					int[] swp = apdat_.GetEvenlyDivisionArea(5, view_.GetGameWidth() - 5, 0, ss, di, true);
					if (di == 2)
					{
						if (ss == 0) swp[2] += 15;
						else swp[2] -= 10;
					}
					box.x_ = swp[2];
					box.y_ = ve * 35;
					// Larger draws start higher so every row fits: 42 px up for ten or more boxes,
					// 17 px up for five to nine.
					if (temp.Length >= 10) box.y_ -= 42;
					else if (temp.Length >= 5) box.y_ -= 17;
				}
				vec.Add(box);
				// The gift sits in lotteryGiftBuffer_ only while it is moved into the store below,
				// then it is removed again.
				apdat_.lotteryGiftBuffer_.Add(gift);
				Store store = Store.GetInstance();
				gift = box.data_;
				if (gift.type_ == 4)
				{
					ItemData item = gift.Get<ItemData>();
					// Items of category 12 go to the chip model indexed by their first script's
					// second value instead of the store. The first stock marks the chip as found
					// and new.
					if (item.category_ == 12)
					{
						ChipModel chipMdl = apdat_.chipModels_[item.execsScript_[0][1]];
						chipMdl.PushStock(1, 0, string.Empty);
						if (chipMdl.state_ == 0)
						{
							chipMdl.ChangeState(ChipModel.STATE_FINDED);
							chipMdl.new_ = true;
						}
						item.stock_++;
					}else store.Add(item, 1);
					item.new_ = false;
				}
				else if (gift.type_ == 1)
				{
					Parts parts = gift.Get<Parts>();
					store.Add(parts, true);
					parts.GetData().new_ = false;
				}
				else if (gift.type_ == 9)
				{
					CarKit kit = gift.Get<CarKit>();
					store.Add(kit);
					kit.car_.new_ = false;
				}
				apdat_.lotteryGiftBuffer_.Remove(gift);

			}
			// The boxes built above replace any earlier ones as one group in boxBuffer_. Each cut
			// rope starts its animation at frame 1 before the form switches to mode 5.
			lotMan_.boxes_ = new Vector();
			lotMan_.boxBuffer_ = new Vector();
			lotMan_.boxBuffer_.AddElement(vec);
			for (int n = 0; n < lotMan_.scissors_.Length; n++)
			{
				int rope = lotMan_.scissors_[n];
				lotMan_.lotRopes_[rope].frame_ = 1;
			}
			mode_ = 5;
			frame_ = 0;
			apdat_.PlaySe(TYPE_GETITEM);
			// Payment comes after the gifts: a free draw only clears its flag; otherwise one free
			// ticket is used if any exist, and only without tickets is the lot's coin cost counted
			// and taken as medals.
			if (lot_.free_)
			{
				lot_.free_ = false;
			}
			else
			{
				ItemData item = null;
				if (lot_.GetFreeTicketsNum() > 0)
				{
					item = lot_.GetFreeTicket();
					item.SubStock(1);
				}
				else
				{
					int double_ = lot_.coin_;
					Counter.CountUp(Counter.Type.Lottery, double_, lot_);
					apdat_.SubMedal(double_, lot_.category_ % 3, 4, new int[0]);
				}
			}
			// Saved straight away so the gifts and the payment are stored together.
			apdat_.AutoSave();
		}
		/// <summary>
		/// Draws one lottery cell: the background, a half-size banner picked by how many items the
		/// lot gives, then its price line.
		/// </summary>
		private void LotterySelectRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			apdat_.resLottery_.DrawSeb(g, x, y, 22);
			LotData lot = lotMan_.lotteries_[item.Index];
			int cx = x + width / 2;
			int cy = y + 10;
			g.PushMatrix(Matrix.TranslateTemporary(cx, cy));
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
			int anchor = 0;
			// Anchor 0 is used for single draws, 1 for five-item draws and 2 for every other
			// count.
			if (lot.num_ == 1)
			{
				anchor = 0;
			}
			else if (lot.num_ == 5)
			{
				anchor = 1;
			}
			else
			{
				anchor = 2;
			}
			apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 25, anchor, 2);
			g.PopMatrix();
			g.PopMatrix();
			// The price line shows the first match in this order: the free banner, then the
			// free-ticket icon with its count, then the medal cost.
			if (lot.free_)
			{
				g.PushMatrix(Matrix.TranslateTemporary(x + width / 2, y + height / 2 + 13));
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 0, 34);
				apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 1, 34);
				g.PopMatrix();
				g.PopMatrix();
			}
			else if (lot.GetFreeTicketsNum() > 0)
			{
				ItemData itemData = lot.GetFreeTicket();
				apdat_.DrawIcon(g, x + width / 2 - 25, y + height - 23, itemData, false, false);
				int ex = x + width - 30, ey = y + height - 20;
				apdat_.DrawNumImage(g, TYPE_PAWN_SHOP, 1, ex - 5, ey, 0, 4);
				apdat_.DrawNumImage(g, TYPE_PAWN_SHOP, lot.GetFreeTicketsNum(), ex + 5, ey, 0, 0);
				apdat_.resCom_.DrawSebAnchor(g, ex, ey, TYPE_PAWN_SHOP, 10, 2);
			}
			else
			{
				// Width of the medal plus price: 14 px for the medal and one digit width per
				// figure. For a coin cost of 300, three figures give 14 + 3·digit width, and cx is
				// moved left by half that to centre it.
				int mw = 14 + apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] * Util.GetNumFigures(lot.coin_);
				cx = x + width / 2 - mw / 2;
				cy = y + height - 22;
				apdat_.DrawMedal(g, cx, cy, 0.38f);
				apdat_.DrawNumImage(g, TYPE_CAR_SHOP, lot.coin_, cx + 14, cy, 0, 0);
			}
		}
		/// <summary>
		/// Each MENU_HIERARCHY row holds a parent menu at index 0 followed by its children. The
		/// result is the parent of the first row that lists the menu as a child, or -1 when no row
		/// does.
		/// </summary>
		public int GetParentMenu(int menu)
		{
			for (int i = 0; i < MENU_HIERARCHY.Length; i++) for (int j = 1; j < MENU_HIERARCHY[i].Length; j++)
					if (MENU_HIERARCHY[i][j] == menu)return MENU_HIERARCHY[i][0];
			return -1;
		}
		/// <summary>
		/// True when the menus are equal or one is the parent of the other within a single row. The
		/// check goes one level only, so a grandparent does not count.
		/// </summary>
		public bool CheckConnectMenu(int menu1, int menu2)
		{
			if (menu1 == menu2)return true;
			for (int i = 0; i < MENU_HIERARCHY.Length; i++)
			{
				if (MENU_HIERARCHY[i][0] == menu1 && Util.Search(MENU_HIERARCHY[i], menu2) != -1)
				{
					return true;
				}
				else if (MENU_HIERARCHY[i][0] == menu2 && Util.Search(MENU_HIERARCHY[i], menu1) != -1)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True when any visible touch guide of kind 0 points at a menu that is the same as, or
		/// directly connected to, the given menu.
		/// </summary>
		public bool CheckConnectMenuGuide(int menu)
		{
			for (int i = 0; i < apdat_.touchGuide_.Length; i++)
			{
				if (apdat_.IsTouchGuideVisible(i) && AppData.TOUCHGUIDE_PARAMS[i][0] == 0 && CheckConnectMenu(AppData.TOUCHGUIDE_PARAMS[i][1], menu))return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the first guide whose target menu matches, or -1 when there is none.
		/// </summary>
		public int GetGuideId(int menu)
		{
			for (int i = 0; i < apdat_.touchGuide_.Length; i++) if (AppData.TOUCHGUIDE_PARAMS[i][1] == menu) return i;
			return -1;
		}
		/// <summary>
		/// Renders a cell for car development. Mode 0 lists bodies and mode 1 lists drives, and
		/// whichever part is not being listed comes from the current selection in list1_.
		/// </summary>
		public void CreateCarRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			bool sel = item.Index == list1_[mode_];
			if (sel)
			{
				g.SetColor(AppData.COLOR_SELECT_BG);
				g.FillRect(x, y, width, height);
			}
			CarKit kit = dataTable_[0].List[list1_[0]].Get<CarKit>();
			CarData base_ = dataTable_[0].List[list1_[0]].Get<CarData>();
			DriveData drive = dataTable_[1].List[list1_[1]].Get<DriveData>();
			DataPack pack = dataTable_[mode_].List[item.Index];
			long price = 0;
			// A body's cost is computed with drive -1. A drive's cost uses the selected body
			// together with that drive's id.
			if (mode_ == 0)
			{
				kit = pack.Get<CarKit>();
				base_ = pack.Get<CarData>();
				price = apdat_.GetDevelopCarCost(pack, -1);
			}
			if (mode_ == 1)
			{
				drive = pack.Get<DriveData>();
				price = apdat_.GetDevelopCarCost(dataTable_[0].List[list1_[0]], drive.id_);
			}
			string name = string.Empty;
			if (mode_ == 0)
			{
				name = kit != null ? kit.GetName(false) : dataTable_[mode_].List[item.Index].GetName();
			}
			else
			{
				name = dataTable_[mode_].List[item.Index].GetName();
			}
			int cx = x + width / 2;
			int cy = y + height - 26;
			if (mode_ == 0)
			{
				if (kit != null)
				{
					apdat_.DrawKit(g, cx, cy + 2, kit, 0.84f, true, true);

				}
				else
				{
					apdat_.DrawCar(g, cx, cy, new game.paint.PaintCar(base_, 3, -1, -1, false).SetLoop(loopCounter_));
				}
				// opt_[0] is shown as a count on the cell only when it is above 1.
				if (kit != null && pack != null && pack.opt_[0] > 1)
				{
					apdat_.DrawNumImage(g, 26, ":", pack.opt_[0], string.Empty, x, y + 14, 1, 64);

				}
				if (mode_ == 0 && kit != null && apdat_.CheckWorkEvolution(kit))
				{
					apdat_.DrawWorkEvolutionMark(g, x, y + height - 21, kit, 64);
				}
			}
			else if (mode_ == 1)
			{
				apdat_.resGame_.DrawSebAnchor(g, cx, cy + 8, 18, drive.id_, 66);
			}

			g.PushFont(8);
			int ty = y + height - 10 - 8;
			g.SetColor(60, 200, 100);
			Util.DrawTextShadow(g, name, x, ty, width, Graphics.GetColorOfRGB(30, 30, 30), 2);
			ty += 9;
			g.SetColor(30, 30, 30);
			if (sel)
			{
				g.SetColor(AppData.COLOR_SELECT_TEXT);
			}
			// Set after the selection colour so an unaffordable price shows in red even on the
			// selected cell.
			if (!apdat_.CheckMoney(price))
			{
				g.SetColor(255, 0, 0);
			}
			string priceText = YEN(price);
			if (mode_ == 0)
			{
				// Counts the drives in the found state. With more than one, the body price gets a
				// trailing mark, because the drive picked in mode 1 is also part of the cost.
				int r = 0;
				for (int i = 0; i < apdat_.driveData_.Length; i++)
				{
					if (apdat_.driveData_[i] != null && apdat_.driveData_[i].state_ == data.DriveData.STATE_FINDED)
					{
						r++;
					}
				}
				if (r > 1)
				{
					priceText += LT("～");
				}
			}
			g.DrawString(priceText, x + width / 2, ty, 2);
			g.PopFont();
		}
		/// <summary>
		/// Draws one command button for the part on the current page. A value of 0 from
		/// GetCommandInfo draws it greyed under a blend mode, which is always popped again.
		/// </summary>
		public void PartsCommandRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			Parts parts = (Parts)ary1_.ElementAt(page_);
			int com = commands_[item.Index];
			bool tguide = false;
			int feeling = GetCommandInfo(parts, com, out tguide);
			bool enabled = feeling > 0;
			if (!enabled) g.PushBlendMode(3, 0);
			apdat_.resGame_.DrawSeb(g, x, y, TYPE_BUILD_INFO, com);
			int px = 14, py = 15;
			if (com == 8 && enabled)
			{
				apdat_.resGame_.DrawSeb(g, x + px, y + py, TYPE_UPGRADE_FINISH, com);
				long p = parts.GetPurchasePrice();
				g.PushFont(7);
				g.SetColor(255, 255, 128);
				Util.DrawStringShadow(g, YEN(p), x + 18, y + 26, Graphics.GetColorOfRGB(30, 30, 30), 2);
				g.PopFont();
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, x + px, y + py, TYPE_UPGRADE_FINISH, com);
			}
			if (!enabled) g.PopBlendMode();
			if (enabled)
			{
				// The clip is cleared so the touch guide can be drawn past the cell's edges, then
				// restored.
				g.PushClip();
				g.ClearClip();
				if (tguide)
				{
					apdat_.DrawTouchGuide(g, x + width / 2, y + 7, 2);
				}
				g.PopClip();
			}
		}
		public void GarageCommandRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			// Same layout as the parts version, but for the garage car on the current page, with
			// extra overlays for the analyse and repair commands.
			Car car = apdat_.garage_[list1_[page_]];
			int com = commands_[item.Index];
			bool tguide = false;
			int feeling = GetCommandInfo(car, com, out tguide);
			bool enabled = feeling > 0;
			if (!enabled) g.PushBlendMode(3, 0);
			apdat_.resGame_.DrawSeb(g, x, y, TYPE_BUILD_INFO, com);
			int px = 14, py = 15;
			if (com == 4) px = 12;
			if (com == 3 && enabled)
			{
				// Draws step copies of the icon 3 px apart, with the last one at x+px. The easing
				// maps the value into 1..3 copies, and the value itself is shown at half scale.
				int step = Graph.Easing(1, 3, 100, feeling, 0);
				for (int i = 0; i < step; i++) apdat_.resGame_.DrawSeb(g, x + px + (i - step + 1) * 3, y + py, TYPE_UPGRADE_FINISH, com);
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f).PostTranslate(x + 24, y + height - 8));
				apdat_.DrawNumImage(g, 127, string.Empty, feeling, ";", 0, 0, 0, 66);
				g.PopMatrix();
			}
			else if (com == 8 && enabled)
			{
				apdat_.resGame_.DrawSeb(g, x + px, y + py, TYPE_UPGRADE_FINISH, com);
				int p = car.GetSalePrice();
				g.PushFont(7);
				g.SetColor(255, 255, 128);
				Util.DrawStringShadow(g, YEN(p), x + 18, y + 26, Graphics.GetColorOfRGB(30, 30, 30), 2);
				g.PopFont();
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, x + px, y + py, TYPE_UPGRADE_FINISH, com);
			}
			if (com == 1 && enabled)
			{
				// A car in state 5 shows its repair cost in coins with one sprite set. Any other
				// car shows repair points with another.
				if (car.state_ == 5)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.25f, 0.25f).PostTranslate(x + 10, y + height - 15));
					apdat_.resCom_.DrawSebAnchor(g, 0, 0, 91, 1, 66);
					g.PopMatrix();
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f).PostTranslate(x + 10, y + height - 8));
					apdat_.DrawNumImage(g, 92, feeling, 0, 0, 0, 66);
					g.PopMatrix();
				}
				else
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f).PostTranslate(x + 10, y + height - 15));
					apdat_.resCom_.DrawSebAnchor(g, 0, 0, 45, 1, 66);
					g.PopMatrix();
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f).PostTranslate(x + 10, y + height - 8));
					apdat_.DrawNumImage(g, 139, feeling, 0, 0, 0, 66);
					g.PopMatrix();
				}
			}
			if (!enabled) g.PopBlendMode();
			if (enabled)
			{
				g.PushClip();
				g.ClearClip();
				if (tguide)
				{
					apdat_.DrawTouchGuide(g, x + width / 2, y + 7, 2);
				}
				g.PopClip();
			}
		}
		/// <summary>
		/// Draws one race of the selected grand prix entry: a scaled course chart, the circuit icon
		/// with its race number, the place and the road type.
		/// </summary>
		public void GrandprixRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			EntryData entry = apdat_.entryData_[list1_[page_]];
			CircuitData cir = apdat_.circuitData_[entry.circuits_[item.Index][0]];
			Image cha = cir.GetChart(false);
			int[] cwnd = apdat_.mapInfo_[cir.course_][cir.stage_];
			// The scale comes from the cell width against the chart region's width and height,
			// which sits at (cwnd[1], cwnd[2]) with size cwnd[3]×cwnd[4]. Both axes are centred
			// using the cell width, and the chart is moved 10 px down.
			float r = AppData.ClampMax((float)width / cwnd[3], (float)width / cwnd[4]);
			int w = (int)(cwnd[3] * r), h = (int)(cwnd[4] * r);
			int x2 = x + width / 2 - w / 2;
			int y2 = y + width / 2 - h / 2 + 10;
			g.DrawScaledImage(cha, x2, y2, w, h, cwnd[1], cwnd[2], cwnd[3], cwnd[4]);

			g.PushFont(8);
			int yc = y + height - 19;
			g.PushMatrix(Matrix.TranslateTemporary(x + width / 2 - 10 - 2, y + 1));
			g.PushMatrix(Matrix.ScaleTemporary(0.7f, 0.7f));
			apdat_.DrawCircuitIcon(g, 0, 0, entry, cir, false);
			g.PopMatrix();
			g.PopMatrix();
			g.SetColor(255, 255, 255);
			g.DrawString("R" + (item.Index + 1), x + width / 2 + 2 - 2, y + 1);

			g.SetColor(255, 255, 255);

			g.DrawText(cir.place_, x - 4, yc, width + 8, 2);
			yc += 10;
			// Road type names start at index 22 of SPECKNAMES, and the same road index picks the
			// text colour.
			string name = CarData.SPECKNAMES[22 + entry.GetRoad(item.Index)];
			g.SetColor(255, 255, 255);
			g.DrawStringBold(name, x + width / 2, yc, ChipModel.ROADTYPECOLORS[entry.GetRoad(item.Index)], 2);
			g.PopFont();
		}
		/// <summary>
		/// Returns the garage command's display value, where 0 means disabled. The rules are
		/// checked in order: a car under development disables every command; a car in state 5
		/// allows only repair and sale; a locked or fame-entry car cannot be sold; a fame-entry car
		/// cannot be analysed.
		/// </summary>
		public int GetCommandInfo(Car car, int cmd, out bool tguide)
		{
			tguide = false;
			if (car.IsDevelop()) return 0;
			if (car.state_ == 5 && cmd != 1 && cmd != 8)
			{
				return 0;
			}
			if (car.lock_ || car.IsFameEntry())
			{
				if (cmd == 8) return 0;
			}
			if (car.IsFameEntry() && cmd == 3) return 0;
			if (cmd == 0)
			{
				if (apdat_.Check(524288)) return 1;
				return 0;
			}
			else if (cmd == 2)
			{
				Store store = Store.GetInstance();
				List<Car> carList = apdat_.GetCars();
				// Compose material is every other garage car (the minus one leaves out this car),
				// plus stored kits, plus items passing check 4. For example, three cars, one kit
				// and no items give 3.
				int feeling = carList.Count - 1 + store.kits_.Count;
				foreach (DataPack pack in store.stock_)
				{
					if (pack.type_ == 4 && pack.Get<ItemData>().Check(4)) feeling++;
				}
				// 素となる車が無い場合は合成可能なパーツがあるかどうかチェック
				if (feeling == 0)
				{
					for (int i = 0; i < car.parts_.Length; i++)
					{
						Parts parts = car.parts_[i];
						if (parts == null || !parts.IsCompose()) continue;
						foreach (DataPack pack in store.stock_) if (pack.type_ == 1) return 1;
					}
				}
				if (feeling > 0 && apdat_.IsTouchGuide(15))
				{
					tguide = true;
				}
				return feeling;
			}
			else if (cmd == 1)
			{
				if (car.state_ == 5) return car.GetRepairCoin(); // 故障中はコイン
				return car.GetRepairPoint();
			}
			else if (cmd == 3)
			{
				if (!apdat_.Check(131072))return 0;
				int v = car.GetAnalyzeValue();
				// The analyse guide appears only for the car whose id is in save slot 90.
				if (v > 0 && apdat_.IsTouchGuide(18) && car.id_ == apdat_.save_.ints[90])
				{
					tguide = true;
				}
				return v;
			}
			else if (cmd == 5)
			{
				return entry_.CheckQualification(car) ? 1 : 0;
			}
			return 1;
		}
		/// <summary>
		/// Parts version: cmd 2 counts stocked parts plus items passing check 4, and is forced to 0
		/// when the part cannot be composed. cmd 9 returns the number of evolution options unless
		/// evolution work is already running. cmd 6 is disabled for the part stored in parts_.
		/// </summary>
		public int GetCommandInfo(Parts parts, int cmd, out bool tguide)
		{
			tguide = false;
			if (cmd == 2)
			{
				Store store = Store.GetInstance();
				int feeling = 0;
				foreach (DataPack pack in store.stock_)
				{
					if (pack.type_ == 1)
					{
						feeling++;
					}
					else if (pack.type_ == 4 && pack.Get<ItemData>().Check(4))
					{
						feeling++;
					}
				}
				if (!parts.IsCompose()) feeling = 0;
				if (feeling > 0 && apdat_.IsTouchGuide(24))
				{
					tguide = true;
				}
				return feeling;
			}
			else if (cmd == 9)
			{
				if (!apdat_.CheckWorkEvolution(parts)) return parts.GetEvolutionParts().Count;
				else return 0;
			}
			else if (cmd == 6)
			{
				if ((object)parts_ == ary1_.ElementAt(page_)) return 0;
			}
			else if (cmd == 7)
			{
				return 1;
			}
			return 1;
		}
		private int GetDevCarPhase()
		{
			// Maps the form type to development phase 0, 1 or 2, and any other type to -1.
			if (type_ == TYPE_DESIGNER_SELECT || type_ == 100) return 0;
			if (type_ == 101 || type_ == 102) return 1;
			if (type_ == 103 || type_ == 104) return 2;
			return -1;
		}
		public string GetPhaseText(int id)
		{
			string bodyName = car_.GetData().name_;
			string driveName = car_.GetDrive().name_;
			int phase = GetDevCarPhase();
			// The phase is clamped to the last entry of the text row. An empty phase text falls
			// back to entry 0, and the body and drive names are passed as tab-separated arguments.
			phase = AppData.ClampMax(phase, PHASE_STR[id].Length - 1);
			if (PHASE_STR[id][phase].Length > 0) return LT(PHASE_STR[id][phase], bodyName + "\t" + driveName);
			else return LT(PHASE_STR[id][0], bodyName + "\t" + driveName);
		}
		public void LaboTaskFinish(game.map.Building building)
		{
			LaboTask task = building.laboTask_;
			// Every pending work step is ended before the task is finished. A type 0 task then
			// raises event 311 with the technology name and its next level (level_ + 1) before
			// stopping.
			while (task.workTask_.Size() > 0)
			{
				task.EndWorkTask();
			}
			if (task.type_ == 0)
			{
				data.TechnologyData tech = task.target_.Get<data.TechnologyData>();
				apdat_.ExecEvent(311, tech.name_ + "\t" + (tech.level_ + 1), new int[]{tech.id_});
				task.Stop(false);
			}
			else if (task.type_ == 1)
			{
				task.Stop(false);
			}
		}
		/// <summary>
		/// Builds 23 rows of particles, starting at y = -14 and moving up 6 px per row until below
		/// -150. Spacing grows by 3 px per row from 4, and the row offset cycles 0, 8, 16, 4, 12.
		/// Each particle is {x, y, sprite frame, flutter phase}, with a small random jitter.
		/// </summary>
		private void CreateConfetti()
		{
			if (ary1_ == null) ary1_ = new Vector();
			int cx = 0, cw = 4, move = -6, start = -14;
			while (start >= -150)
			{
				for (int n = 10; n < view_.GetGameWidth(); n += cw)
				{
					int x = n + cx + Util.Random(6) - 3, y = start + Util.Random(6) - 3;
					ary1_.AddElement(new int[]{ x, y, Util.Random(9), Util.Random(20) });
				}
				cx = (cx + 8) % 20;
				cw += 3;
				start += move;
			}
		}
		private void UpdateConfetti()
		{
			if (ary1_ != null)
			{
				// Walks backwards so removing a particle does not skip the next one.
				for (int n = ary1_.Size() - 1; n >= 0; n--)
				{
					int[] p = (int[])ary1_.ElementAt(n);
					p[1] += 1 + Util.Random(2);
					// The fall is slowed by 1 near the flips of the 30-step flutter, where the
					// phase mod 30 is below 4 or above 26.
					if (p[3] % 30 < 4 || 26 < p[3] % 30) p[1]--;
					p[3] = (p[3] + 1 + Util.Random(5)) % 60;
					// The phase cycles through 0..59: the first half forces an even sprite frame
					// and the second half an odd one. X drifts right for phases 11..19 and left
					// for 31..49, and a particle is dropped once y passes 152.
					if (p[3] < 30) p[2] = (p[2] / 2) * 2;
					if (p[3] >= 30) p[2] = (p[2] / 2) * 2 + 1;
					if (10 < p[3] && p[3] < 20) p[0]++;
					if (30 < p[3] && p[3] < 50) p[0]--;
					if (p[1] > 152) ary1_.RemoveElementAt(n);
				}
			}
		}
		public void DrawConffetti(Graphics g, int x, int y, int width, int height)
		{
			if (ary1_ == null) return;
			g.BeginGLRender(true);
			g.PushClip(x, y, width, height);
			for (int n = 0; n < ary1_.Size(); n++)
			{
				int[] p = (int[])ary1_.ElementAt(n);
				// Particle x is drawn 20 px left of its stored value, and everything is clipped to
				// the given rect.
				apdat_.resGame_.DrawSeb(g, x + p[0] - 20, y + p[1], TYPE_HEAD_SELECT, p[2]);
			}
			g.PopClip();
			g.EndGLRender(false);
		}
		/// <summary>
		/// Moves to the next {character index, levels gained} entry in ary1_ and returns false
		/// after the last one. It lowers the level by the gain, saves the statuses, runs LevelUp
		/// that many times to measure each status gain into list2_ (value2_ counts the non-zero
		/// gains), then restores energy and statuses. The level stays at the lowered value.
		/// </summary>
		private bool NextLevelUp()
		{
			page_++;
			if (page_ >= ary1_.Size()) return false;
			int[] lvd = (int[])ary1_.ElementAt(page_);
			chara_ = apdat_.characters_[lvd[0]];
			chara_.level_ -= lvd[1];
			int lv = chara_.level_;
			int feeling = chara_.energy_;
			int[] mem = new int[6];
			for (int n = 0; n < mem.Length; n++) mem[n] = chara_.GetStatus(n);
			for (int n = 0; n < lvd[1]; n++) chara_.LevelUp();
			list2_ = new int[6];
			for (int n = 0; n < list2_.Length; n++) list2_[n] = chara_.GetStatus(n) - mem[n];
			value2_ = 0;
			for (int n = 0; n < list2_.Length; n++) if (list2_[n] != 0) value2_++;
			chara_.level_ = lv;
			chara_.energy_ = feeling;
			for (int n = 0; n < chara_.status_.Length; n++) chara_.status_[n] = mem[n];
			mode_ = 1;
			frame_ = 0;
			return true;
		}
		private int GetEntryFuelCost()
		{
			// Circuit -1 is passed unless the form type is 20 or the retry type, where the entry's
			// next circuit is costed.
			int circuit = -1;
			if (type_ == 20 || type_ == TYPE_RACE_READY_RETRY)
			{
				circuit = entry_.nextCircuit_;
			}
			int feeling = 0;
			for (int i = 0; i < qlist1_.Length; i++)
			{
				// Slots missing a group or a car are skipped, as are cars not found in the garage.
				if (qlist1_[i][0] == -1 || qlist1_[i][1] == -1) continue;
				Car car = apdat_.SearchGarage(qlist1_[i][1]);
				if (car != null)
				{
					feeling += entry_.GetFuelCost(circuit, car);
				}
			}
			return feeling;
		}
		private bool DecideRaceEntry(bool force = false)
		{
			// Unless forced, a type 2 entry and a pending server send each start their own thread
			// and return false instead of deciding now.
			if (!force)
			{
				if (entry_.type_ == 2)
				{
					ThreadStart(5, null);
					return false;
				}
			}

			game.ServerData svc = game.ServerData.GetInstance();
			if (!force)
			{
				if (type_ == 20 || type_ == 111)
				{
					if (svc.IsSendRequired())
					{
						ThreadStart(7, null);
						return false;
					}
				}

			}

			Car cara0 = null, carb1 = null;
			Group grpa0 = null, grpb1 = null;
			// The first valid slot fills pair a. Every later valid slot overwrites pair b, so b
			// ends as the last one.
			for (int i = 0; i < qlist1_.Length; i++)
			{
				int group = qlist1_[i][0], car = qlist1_[i][1];
				if (car == -1 || group == -1) continue;
				if (cara0 == null)
				{
					cara0 = apdat_.SearchGarage(car);
					grpa0 = apdat_.groups_[group];
				}
				else
				{
					carb1 = apdat_.SearchGarage(car);
					grpb1 = apdat_.groups_[group];
				}
			}
			// Save slots 25 to 28 are reset to -1 first, so a missing pair is saved as -1 and not
			// as a value left from an earlier entry.
			apdat_.save_.ints[25] = apdat_.save_.ints[27] = -1;
			apdat_.save_.ints[26] = apdat_.save_.ints[28] = -1;
			if (grpa0 != null) apdat_.save_.ints[25] = grpa0.id_;
			if (cara0 != null) apdat_.save_.ints[26] = cara0.id_;
			if (grpb1 != null) apdat_.save_.ints[27] = grpb1.id_;
			if (carb1 != null) apdat_.save_.ints[28] = carb1.id_;
			List<object[]> grp_car = new List<object[]>();
			if (cara0 != null && grpa0 != null) grp_car.Add(new object[]{ cara0, grpa0 });
			if (carb1 != null && grpb1 != null) grp_car.Add(new object[]{ carb1, grpb1 });
			// For form type 20, one complete pair is picked at random for the race estimation
			// event.
			if (type_ == 20 && grp_car.Count > 0)
			{
				int r2 = Util.Random(grp_car.Count);
				apdat_.ExecRaceEstimationEvent(entry_, circuit_, (Car)grp_car[r2][0], (Group)grp_car[r2][1]);
			}
			result_ = 1;
			return true;
		}
		private void DrawTrainingStatus(Graphics g, int[] wnd, TrainingData training)
		{
			// Six statuses are laid out as two rows of three, 16 px apart. Each gets 1 to 3 arrows
			// by the size of the effect: above 150 gives 3 and above 100 gives 2. A positive
			// effect draws up arrows and a negative one down arrows, while 0 draws none.
			int y = wnd[2] - 32 - 1;
			for (int i = 0; i < 6; i++)
			{
				int n = TrainingData.TRAINING_TO_STATUS[i];
				int[] swp = apdat_.GetEvenlyDivisionArea(wnd[9] + 2, wnd[7], 5, i % 3, 3, true);
				int ey = y + i / 3 * 16;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(Character.STATUSNAME[n], swp[0], ey);
				if (training != null)
				{
					int v = training.effect_[i][0];
					int st = 1;
					if (System.Math.Abs(v) > 150) st = 3;
					else if (System.Math.Abs(v) > 100) st = 2;
					for (int t = 0; t < st; t++)
					{
						// Arrows are spaced 9 px apart, starting (st/2)·9 px left of swp[1]-18.
						// With st = 3 they sit at -9, 0 and +9 from that point.
						int sx = swp[1] - 10 - 8 - (st / 2) * 9 + t * 9;
						if (v > 0) apdat_.resCom_.DrawSebAnchor(g, sx, ey + 1, 24, 11, 2);
						else if (v < 0) apdat_.resCom_.DrawSebAnchor(g, sx, ey + 1, 25, 11, 2);
					}
				}
			}
		}

	}
}
