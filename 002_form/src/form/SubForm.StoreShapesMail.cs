/*
 * Builds the store window's filtered and categorized stock tables, picks a default car and driver,
 * adjusts preliminary qualifying times, and condenses billing sales to one item per series. It
 * also supplies drawing helpers, the nitro button, the entry estimate balloon and the mailbox
 * screens. ChangeStoreWindow resets paging and selection, then calls ResetStoreWindow, which
 * rebuilds dataTable_ before the swipe tabs are made. The mail screens share view_id, select_,
 * scrollValue_ and mail_clicked: the list view stores the chosen mail in mail_clicked and switches
 * view_id, and DrawMailBox reads it and switches back. FillCaption and FillCaption4 return field
 * arrays that the next call overwrites.
 */
using System;
using System.Collections.Generic;



using bririlin.unity.ui;

using surface;

using game;
using game.multiplay;
using system.billing.ui;
using game.map;
using game.ui;

using bririlin.unity.util;                                              
using bririlin.unity.native;
using bririlin.unity.graph;

using data;

using java.lang;

using UnityEngine;
using Debug = UnityEngine.Debug;

using Graphics = bririlin.unity.ui.Graphics;

#pragma warning disable 0162, 0219, 0649, 1717, 0414

namespace form {
    public partial class SubForm : MyFormBase, JRunnable {
		// -------------------------------------------------------
		#region ストア窓
		private void ResetStoreWindow() {
			// Sort is called with null before the rebuild and with the finished dataList_ at the
			// end of this method.
			store_.Sort(null);
			
			dataList_ = new List<DataPack>();
			List<DataPack> list = apdat_.store_.stock_;
			// Garbage mode lists only GetGarbageStocks. Otherwise the stocks are copied, and one
			// DataPack per unit of itemData_[200].stock_ is appended to the copy, so the list from
			// GetStocks itself is not extended. For example, stock_ 3 adds three packs.
			if (type_ == TYPE_GARBAGE) {
				list = apdat_.store_.GetGarbageStocks();
			} else {
				list = apdat_.store_.GetStocks();
				List<DataPack> list2 = new List<DataPack>(list);
				for (int i = 0; i < apdat_.itemData_[200].stock_; i++) {
					list2.Add(new DataPack(apdat_.itemData_[200]));
				}
				list = list2;
			}
			
			// Per-category counters that decide which tabs exist. An item category_ must be below
			// 20 and a kit or car slot below 10, or the increments go out of range.
			int[] itemCategory = new int[20];
			
			int[] partsTypeCategory = new int[apdat_.partsTypeData_.Length];
			
			int[] specialCategory = new int[10];
			
			// Indexed by item id, so repeated stocks of one item collapse into a single row. An id
			// must be below itemData_.Length.
			DataPack[] tmp = new DataPack[apdat_.itemData_.Length];
			
			// arg1_ filters by kind: 0 keeps all, 1 only items (type 4), 2 only parts (type 1), 3
			// only kits (type 9). Evolution selection drops items and any part or kit for which
			// CheckWorkEvolution is true.
			for (int i = 0; i < list.Count; i++) {
				DataPack data = list[i];
				if (data.type_ == 4) {
					if (arg1_ != 0 && arg1_ != 1) continue;
					if (type_ == TYPE_EVOLUTION_SELECT) continue;
					
					ItemData data_ = data.Get<ItemData>();
					
					itemCategory[data_.category_]++;
					
					if (tmp[data_.id_] != null) {
						// A further stock of an id already seen raises num_ on the pack already in
						// dataList_ instead of adding a row.
						tmp[data_.id_].num_++;
					} else {
						tmp[data_.id_] = new DataPack(data);
						
						dataList_.Add(tmp[data_.id_]);
					}
					
				} else if (data.type_ == 1) {
					if (arg1_ != 0 && arg1_ != 2) continue;
					
					Parts data_ = data.Get<Parts>();
					
					if (type_ == TYPE_EVOLUTION_SELECT && apdat_.CheckWorkEvolution(data_)) continue;
				
					partsTypeCategory[data_.GetData().type_]++;
					
					dataList_.Add(new DataPack(data));
					
				} else if (data.type_ == 9) {
					if (arg1_ != 0 && arg1_ != 3) continue;
					
					CarKit data_ = data.Get<CarKit>();
					
					if (type_ == TYPE_EVOLUTION_SELECT && apdat_.CheckWorkEvolution(data_)) continue;
					
					// Slot 1 counts kits and slot 0 counts cars, matching tab ids 201 and 200
					// built below.
					specialCategory[1]++;
					
					dataList_.Add(new DataPack(data));
					
				}
			}
			
			// 保管車
			if (type_ == TYPE_STORE) {
				// In store mode, parts mounted on garage cars are listed beside loose parts when
				// the filter is all or parts. Empty part slots are skipped.
				if (arg1_ == 0 || arg1_ == 2) {
					foreach (Car data_ in apdat_.garage_) {
						foreach (Parts parts in data_.parts_) {
							if (parts == null) continue;
							
							partsTypeCategory[parts.GetData().type_]++;
							
							dataList_.Add(new DataPack(parts));
						}
					}
				}
			}
			
			// 強化
			if (type_ == TYPE_EVOLUTION_SELECT) {

				// Garage cars with state_ 0 that are not already in work evolution are offered
				// regardless of arg1_. The parts on those cars follow, skipping empty slots and
				// parts already in evolution.
				foreach (Car car in apdat_.garage_) {
					if (car.state_ != 0 || apdat_.CheckWorkEvolution(car)) continue;
					
					specialCategory[0]++;
					
					dataList_.Add(new DataPack(car));
				}

				foreach (Car car in apdat_.garage_) {
					if (car.state_ != 0) continue;
					
					foreach (Parts parts in car.parts_) {
						if (parts == null) continue;
						
						if (apdat_.CheckWorkEvolution(parts)) continue;
					
						partsTypeCategory[parts.GetData().type_]++;
						
						dataList_.Add(new DataPack(parts));
					}
				}
				
				if (type_ == TYPE_EVOLUTION_SELECT) {
					// Sets an option code: 1 when grade has reached the limit, 2 when no evolution
					// target exists, and 0 otherwise. The limit is tested first, so a maxed entry
					// gets 1 even with no targets.
					foreach (DataPack pack in dataList_) {
						if (pack.type_ == 3) {
							Car car = pack.Get<Car>();
							if (car.grade_ >= car.GetGradeLimit()) {
								pack.SetOption(1);
							} else
							if (car.GetEvolutionCars().Count <= 0) {
								pack.SetOption(2);
							} else {
								pack.SetOption(0);
							}

						} else
						if (pack.type_ == 9) {
							CarKit kit = pack.Get<CarKit>();
							if (kit.grade_ >= kit.GetGradeLimit()) {
								pack.SetOption(1);
							} else
							if (kit.GetEvolutionCars().Count <= 0) {
								pack.SetOption(2);
							} else {
								pack.SetOption(0);
							}
							
						} else
						if (pack.type_ == 1) {
							Parts parts = pack.Get<Parts>();
							if (parts.grade_ >= parts.GetGradeLimit()) {
								pack.SetOption(1);
							} else
							if (parts.GetEvolutionParts().Count <= 0) {
								pack.SetOption(2);
							} else {
								pack.SetOption(0);
							}
						}
					}
				}
			}

			// Sorting before the tables are built keeps each table in sorted order, because the
			// tables copy dataList_ in sequence.
			store_.Sort(dataList_);
			
			
			// Tab ids: -1 means all, 0–19 are item categories, 200 is cars, 201 is kits, and 100+n
			// is parts type n. Tabs are added in that order, after the leading -1.
			List<int> categories = new List<int>();
			categories.Add(-1);
			
			for (int i = 0; i < itemCategory.Length; i++) {
				if (itemCategory[i] > 0) {
					categories.Add(i);
				}
			}
			for (int i = 0; i < specialCategory.Length; i++) {
				if (specialCategory[i] > 0) {
					categories.Add(200 + i);
				}
			}
			for (int i = 0; i < partsTypeCategory.Length; i++) {
				if (partsTypeCategory[i] > 0) {
					categories.Add(100 + i);
				}
			}
			
			// With only one real category, that tab would repeat the all tab, so it is dropped and
			// only -1 remains.
			if (categories.Count == 2) {
				categories.RemoveAt(categories.Count - 1);
			}
			
			dataTable_ = new List<DataTable>();
			
			for (int i = 0; i < categories.Count; i++) {
				int id = categories[i];
				DataTable table = new DataTable(0, null);
				table.Id = id;
				
				foreach (DataPack data in dataList_) {
					bool check = false;
					if (id == -1) check = true;
					// Decodes the id. For example, 103 gives cat 1 and index 3 (parts type 3). For
					// -1, C# gives cat 0 and index -1, so no category test matches, but check is
					// already true. A parts type of 100 or more would not decode back to cat 1.
					int cat = id / 100;
					int index = id % 100;
					if (data.type_ == 4 && cat == 0 && index == data.Get<ItemData>().category_) {
						check = true;
					}
					if (data.type_ == 1 && cat == 1 && index == data.Get<Parts>().GetData().type_) {
						check = true;
					}
					if (data.type_ == 9 && cat == 2 && index == 1) {
						check = true;
					}
					if (data.type_ == 3 && cat == 2 && index == 0) {
						check = true;
					}
					if (check) {
						table.List.Add(data);
					}
				}
				
				dataTable_.Add(table);
			}

			// The tables now own the packs. The flat list is only a temporary for this build.
			dataList_ = null;
		}
		#endregion
		
		// ========================================================
		#region ヘルパ
		private void GetDefaultCarDriver(out Car car, out Character driver) {
			// First pass takes the first driver and the first car found across groups, falling
			// back to the first of GetCars. Then two saved slots, save ints 25/26 and then 27/28,
			// are tried in order. The first slot with both values set replaces both the driver and
			// the car.
			driver = null;
			car = null;
			
			for (int i = 0; i < apdat_.groups_.Length; i++) {
				if (driver == null) driver = apdat_.groups_[i].GetDriver();
				if (car == null) car = apdat_.groups_[i].car_;
			}
			if (car == null && apdat_.GetCars().Count > 0) {
				car = apdat_.GetCars()[0];
			}
			
			for (int i = 0; i < 2; i++) {
				int g = -1, c = -1;
				
				if (i == 0) {
					g = apdat_.save_.ints[25];
					c = apdat_.save_.ints[26];
				} else {
					g = apdat_.save_.ints[27];
					c = apdat_.save_.ints[28];
				}
				
				if (g != -1 && c != -1) {
					driver = apdat_.groups_[g].GetDriver();
					car = apdat_.SearchGarage(c);
					break;
				}
			}
		}
		#endregion
		
		// ========================================================
		#region 予選
		private int RevisePreliminaryTime(data.EntryData entry, int time) {
			// NOTE: 4台だとわざと酷くなる
			if (entry.Check(8) && entry.entryCount_ >= 5) {
				
				// Only for entries flagged 8 with at least five entrants. It collects other teams'
				// preliminary times, skipping team 0, and places the player's time between two of
				// them.
				data.CircuitData circuit = entry.GetCircuit(-1);
				
				// 他のチームのベスト前後といい感じより、良めの記録を出す
				List<int> preTimes = new List<int>();
				
				for (var i = 0; i < apdat_.mapRace_.racers_.Count; i++) {
				    game.Human human = apdat_.mapRace_.racers_[i];
				    if (human.team_ == 0) continue;
				    
					preTimes.Add(circuit.GetPreliminary(entry, human.team_, human.car_, true, human));
				}
				
				ArrayUtil.Sort<int>(preTimes, null, null);
				
				int j = 0;
				
				// Scanning from the end, j becomes one past the last index whose time is below
				// time. If none is below, j stays 0 and the time is returned unchanged.
				for (int i = preTimes.Count - 1; i >= 0; i--) {
					if (preTimes[i] < time) {
						j = i + 1;
						break;
					}
				}

				// Needs at least two times below time. The result interpolates between
				// preTimes[j-2] and preTimes[j-1] by ratio percent. For example, with [60000,
				// 61000, 62000], time 61500 and ratio 50, j is 2 and the result is 60000 +
				// 1000*50/100 = 60500.
				if (j > 1) {
					int ratio = 50;
					// The ratio adapts across calls. If time is larger than the previous base, the
					// ratio moves halfway to 100 (50 becomes 75). If it is smaller, the ratio
					// halves (50 becomes 25). If it is equal, the ratio stays. A base of 0 means
					// the first call uses 50.
					if (RevisePreliminaryTimeBase_ != 0) {
						ratio = RevisePreliminaryTimeRatio_;
						if (RevisePreliminaryTimeBase_ < time) {
							ratio = RevisePreliminaryTimeRatio_ + (100 - RevisePreliminaryTimeRatio_) / 2;
						}
						if (RevisePreliminaryTimeBase_ > time) {
							ratio = RevisePreliminaryTimeRatio_ / 2;
						}
					}
					RevisePreliminaryTimeBase_ = time;
					RevisePreliminaryTimeRatio_ = ratio;
					
					return preTimes[j - 2] + (preTimes[j - 1] - preTimes[j - 2]) * ratio / 100;
				}
			}
			
			return time;
		}
		#endregion
		
		// -------------------------------------------------------
		public void ChangeStoreWindow(int type) {
			// Page, selection and scroll are reset before the rebuild so they do not point past a
			// shorter new list. ResetStoreWindow must run before MakeDataTableSwipe because it
			// creates dataTable_.
			page_ = 0;
			arg1_ = type;
			select_ = 0;
			scrollValue_ = 0;
			ResetStoreWindow();
			MakeDataTableSwipe();
			
			GameView.ClearMarker();
		}
		
		
		// ========================================================
		#region キット同一判定
		private bool EqualsKit(CarKit kit1, CarKit kit2) {
			// Kits count as the same only when all six of these fields match. Any other field is
			// ignored.
			return kit1.car_ == kit2.car_
			    && kit1.grade_ == kit2.grade_
			    && kit1.level_ == kit2.level_
			    && kit1.color_ == kit2.color_
			    && kit1.isLots_ == kit2.isLots_
			    && kit1.name_ == kit2.name_;
		}
		#endregion

		// -------------------------------------------------------
		private void DrawSwipeScroll(Graphics g, int[] wnd, SwipeBox swipe) {
			// Returns early on an empty swipe so the indexing below is valid. The right arrow
			// shows when the last item reaches wnd[1]. The left arrow shows when the first item
			// starts at or before wnd[3].
			if (swipe.items_.Length <= 0) return;
			
			SwipeBox.SwipeItem item;
			
			item = swipe.items_[swipe.items_.Length - 1];
			if (wnd[1] <= item.x_ + item.Width) {
				// loopCounter_/10%2 toggles between 0 and 1 every ten ticks, nudging the arrow one
				// pixel to make it pulse.
				apdat_.resCom_.DrawSebAnchor(g, wnd[1] - 1 + loopCounter_ / 10 % 2,
						item.y_ + item.Height / 2, 17, 1, 33);
			}
			
			item = swipe.items_[0];
			if (item.x_ <= wnd[3]) {
				apdat_.resCom_.DrawSebAnchor(g, wnd[3] + 2 - loopCounter_ / 10 % 2,
						item.y_ + item.Height / 2, 17, 0, 36);
			}
		}
		
		// -------------------------------------------------------
		#region DataPackから限界値と強化値を取得する
		private int GetGrade(DataPack data, out int limit, out int cost) {
			
			// Kits (9), cars (3) and parts (1) return grade, limit and cost. Any other kind sets
			// all three to -1.
			if (data.type_ == 9) {
				CarKit kit = data.Get<CarKit>();
				limit = kit.GetGradeLimit();
				cost = kit.GetEvolutionCost();
				return kit.grade_;
			} else
			if (data.type_ == 3) {
				Car car = data.Get<Car>();
				limit = car.GetGradeLimit();
				cost = car.GetEvolutionCost();
				return car.grade_;
			} else
			if (data.type_ == 1) {
				Parts parts = data.Get<Parts>();
				limit = parts.GetGradeLimit();
				cost = parts.GetEvolutionCost();
				return parts.grade_;
			}
			
			limit = -1;
			cost = -1;
			
			return -1;
		}
		#endregion

		// -------------------------------------------------------
		private void DrawEntryEstimate(Graphics g, int x, int y, data.EntryData entry, TeamData team, Group group, Car car, bool checkWinPer = true, bool checkRoad = true) {
			// Win percentage is computed only for entry types 2 and 6. Type 2 compares against
			// team.onlineTeam_ under the entry's road, weather, temperature and time zone, so team
			// must be set for that type.
			if (entry == null || car == null || group == null) return;
			
			int winPer = -1;
			if (checkWinPer) {
				if (entry.type_ == 2 || entry.type_ == 6) {
					if (group != null && car != null) {
						if (entry.type_ == 2) {
							winPer = apdat_.GetWinningPercentage(entry, team.onlineTeam_.car_, team.onlineTeam_, entry.GetRoad(-1), entry.GetWeather(-1), entry.GetTemperature(-1), entry.GetTimeZone(-1), group, car);
						} else {
							winPer = apdat_.GetWinningPercentage(entry, group, car);
						}
					}
				}
			}
			
			if (winPer != -1) {
				// At 30 or below the figure is drawn in red, at 70 or above in blue, and otherwise
				// in dark gray.
				string treatment = "<co=30,30,30>";
				if (winPer <= 30)  {treatment = "<co=255,0,0>";}
				if (winPer >= 70)  {treatment = "<co=0,0,255>";}
				
				Balloon b = new Balloon(LT("勝率 <0><1>%</co>", treatment + "\t" + winPer), unchecked((int)0xFF0C45FB));
				b.Draw(g, x, y);
			} else
			if (checkRoad) {
				// Without a win percentage, a road warning appears when the compatibility rank for
				// this road's spec is below 2 and the car data lacks flag 512. The rank icon is
				// drawn at 0.8 scale to the right of the balloon text.
				int rank = apdat_.GetCompatiRank(car.GetSpeck(22 + entry.GetRoad(-1), true, true));
				if (rank < 2 && !car.GetData().Check(512)) {
					Balloon b = new Balloon(LT("路面"), unchecked((int)0xFFFF3838));
					
					b.SetSpace(0, 15, 0, 0, delegate (Graphics bg, float by, bririlin.unity.graphics.RectangleF bleft, bririlin.unity.graphics.RectangleF bright) {
						g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
						apdat_.resCom_.DrawSebAnchor(g, bright.right + 2f, bright.top - 6f, TYPE_MACINE_MENU, rank, 4);
						g.PopMatrix();
					});
					
					b.Draw(g, x, y);
				}
			}
		}
		
		// -------------------------------------------------------
		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1);
		}
		
		// -------------------------------------------------------
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			// Weak devices get a solid line. Otherwise 1-pixel segments start every 3 pixels from
			// x1 up to x2. Each segment runs from y1 to y2, so the dots suit horizontal lines, and
			// nothing is drawn when x2 <= x1.
			if (BririlinPlugin.IsWeakDrawDevice()) {
				g.DrawLine(x1, y1, x2, y2, 1);
			} else {
				for (int i = x1; i < x2; i += 3) {
					g.DrawLine(i, y1, i + 1, y2, 1);
				}
			}
		}
		
		// -------------------------------------------------------
		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}
		
		// -------------------------------------------------------
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			// Two outlines, the second inset by one pixel on each side.
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		}
		
		// -------------------------------------------------------
		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, width - 4, height - 4);
		}
		
		// -------------------------------------------------------
		public static void FillRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}
		
		// -------------------------------------------------------
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			// The outline uses width-1 and height-1, and the fill starts one pixel inside it.
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}
		
		// -------------------------------------------------------
		public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}
		
		// -------------------------------------------------------
		public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}
		
		// -------------------------------------------------------
		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			// The color2 lines run along the inner bottom and right edges, leaving an edge shading
			// inside the outline.
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, y + height - 2, x + width - 2, y + height - 2, color2);
			DrawLine(g, x + width - 2, y + 1, x + width - 2, y + height - 2, color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}
		
		// -------------------------------------------------------
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			// One-pixel color1 lines at top and bottom enclose a color2 body of height-2.
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, y + height - 1, width, 1, color1);
		}
		
		// -------------------------------------------------------
		public int[] FillCaption(Graphics g, int x, int y, int w, int h, int color) {
			// Returns the shared FillCaption_result array, so a caller must copy it before the
			// next call.
			g.SetColor(color);
			g.FillRect(x, y, w, h);
			
			FillCaption_result[0] = x;
			FillCaption_result[1] = y;
			FillCaption_result[2] = w;
			FillCaption_result[3] = h;
			return FillCaption_result;
		}
		
		// -------------------------------------------------------
		public int[] FillCaption4(Graphics g, int x, int y, int w, int h, int color1, int color2, int color3, int color4) {
			g.SetColor(color1);
			g.DrawRect(x, y, w - 1, h - 1);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, w - 3, h - 3);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, w - 5, h - 5);
			g.SetColor(color4);
			g.FillRect(x + 3, y + 3, w - 6, h - 6);
			
			// Like FillCaption, it returns a shared array that the next call overwrites.
			FillCaption4_result[0] = x;
			FillCaption4_result[1] = y;
			FillCaption4_result[2] = w;
			FillCaption4_result[3] = h;
			return FillCaption4_result;
		}
		
		// -------------------------------------------------------
		public void UpdateSaleList() {
			system.billing.MyBilling bilManager = system.billing.MyBilling.GetInstance();
			BillingItem[] getBilItem = bilManager.GetSales();
			
			// 取得
			int[] serNo = new int[getBilItem.Length];
			for (int i = 0; i < serNo.Length; i++) serNo[i] = -1;
			
			// Groups sales by series name. An item not yet grouped opens a new group index, and
			// later items that have a series number and the same name join it. Items with series
			// number -1 form a group of their own.
			int index = 0;
			for (int i = 0; i < getBilItem.Length; i++) {
				if (serNo[i] != -1) continue;
				
				BillingItem item = getBilItem[i];
				
				if (item.GetSeriesNumber() != -1) {
					for (int j = i + 1; j < getBilItem.Length; j++) {
						if (getBilItem[j].GetSeriesNumber() != -1 && getBilItem[i].GetSeriesName().Equals(getBilItem[j].GetSeriesName())) {
							serNo[j] = index;
						}
					}
				}
				
				serNo[i] = index;
				
				index++;
			}
			
			java.util.Vector eval = new java.util.Vector();
			
			// From each group it keeps the state-0 item with the smallest series number, or, if
			// there is none, the non-zero-state item with the largest. For example, series 1
			// (state 1), 2 (state 0) and 3 (state 0) yield item 2.
			for (int i = 0; i < index; i++) {
				BillingItem size = null, large = null;
				int min = int.MaxValue, max = int.MinValue;
				for (int j = 0; j < serNo.Length; j++) {
					if (serNo[j] != i) continue;
					
					BillingItem item = getBilItem[j];
					
					if (item.GetState() == 0 && item.GetSeriesNumber() < min) {
						min = item.GetSeriesNumber();
						size = item;
					}
					if (item.GetState() != 0 && item.GetSeriesNumber() > max) {
						max = item.GetSeriesNumber();
						large = item;
					}
				}
				
				if (size != null) {
					eval.AddElement(size);
				} else if (large != null) {
					eval.AddElement(large);
				}
			}
			
			// ストアアイテム処理
			if (type_ == TYPE_TREASURE_SHOP) {
				java.util.Vector ret = new java.util.Vector();
				for (int i = 0; i < eval.Size(); i++) {
					BillingItem b = (BillingItem)eval.ElementAt(i);

					ret.Add(new DataPack(b).SetOption(-1));
				}
			}
		}

		// -------------------------------------------------------
		public int DrawNitroButton(Graphics g, int x, int y, Car car) {

			// Width grows 11 per tank beyond the first: 3 tanks give width 32 and width4 43. The
			// background is drawn at half scale, so its coordinates are doubled. The end caps take
			// 20 units each, and the middle repeats for width4*2-40.
			int size = 11;
			int num = car.GetNitroTankNum();

			float[] pos = Graphics.GetAnchorPositionF(x, y, 10 + (num - 1) * size, 16f, 0);
			int width = (num - 1) * size + 10;
			int width2 = 16;
			int width3 = (int)pos[0] - 5, height = (int)pos[1] - 4;
			int width4 = width + 11, height2 = 25;
			
			bool check = view_.CheckTouch(TYPE_GARAGE, apdat_.garage_.IndexOf(car));
			
			// When touched, the sprites shift to the pressed set (index +3) and the tank drops one
			// pixel.
			int index = check ? 3 : 0;
			int x2, y2;
			
			x2 = width3; y2 = height;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			g.BeginLocalCoordination(ref x2, ref y2);
			apdat_.resCom_.DrawSebAnchor(g, x2, y2, TYPE_ACTIVITY, index + 0, 0);
			apdat_.DrawSebRepeat(g, apdat_.resCom_, x2 + 20, y2, TYPE_ACTIVITY, index + 1, width4 * 2 - 40);
			apdat_.resCom_.DrawSebAnchor(g, x2 + width4 * 2, y2, TYPE_ACTIVITY, index + 2, 4);
			g.EndLocalCoordination();
			g.PopMatrix();

			int by = check ? 1 : 0;
			
			// While this car is animating, the shown level eases from nitroAnimValue_ toward
			// car.nitro_ based on the time since nitroAnimationTime_. The animation clears once
			// the value is reached.
			if (nitroAnimCar_ == car) {
				int per = (int)Graph.Easing(nitroAnimValue_, car.nitro_, 
					500, JSystem.CurrentTimeMillis() -  nitroAnimationTime_, 80);
				
				apdat_.DrawNitroTank(g, x, y + by, car, 1, per);
				
				if (per == car.nitro_) {
					nitroAnimCar_ = null;
				}
			} else {
				apdat_.DrawNitroTank(g, x, y + by, car, 1);
			}


			// The touch id is the car's garage index. The method returns the button's right edge.
			GameView.AddTouch(g, TYPE_GARAGE, width3, height, width4, height2, apdat_.garage_.IndexOf(car), bririlin.unity.surface.TouchOption.Create(4));
			
			return width3 + width4;
		}
		
		// -------------------------------------------------------
		public static bool MailIsNew() {
			// True as soon as any inbox mail is unread. A null inbox yields false.
			List<Mail> InboxLst = Globals.Instance.MMailManager.InBoxMailList;
			
			if (InboxLst != null)
			{
				for (int i = 0; i < InboxLst.Count; i++) 
				{
					if (!InboxLst[i].IsRead)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		#region メール関連画面
		private void DrawMail(Graphics g) {
			List<Mail> InboxLst = Globals.Instance.MMailManager.InBoxMailList;
			if(view_id == view_MailList)
			{
				int[] wnd = DrawWindow(g, 218, 200, "邮箱", 8, 10, 10, 4);
				
				DrawScroll(g, wnd, InboxLst.Count, 5, 0, 131072); //滑动条
				
				int start_y = 47;
				int start_x = 30;
				int step = 37;
				
				// Shows at most four rows from scrollValue_, 37 pixels apart. Each row's touch id
				// is 131072 combined with the mail index, the same flag passed to DrawScroll.
				for (int i = scrollValue_; i < InboxLst.Count && InboxLst.Count > 0; i++) {
					int j = i - scrollValue_;
					if (j >= 4) break;
					
					Mail m = InboxLst[i];
					g.SetColor(SC_WINDOW_GRAY);
					g.FillRect(start_x, start_y + 8 + step * j, 176, 33);
					if (select_ == i) {
						g.SetColor(SC_WINDOW_SELECT);
						g.FillRect(start_x, start_y + 8 + step * j, 176, 33);
					}
					if (!m.IsRead) {
						apdat_.resCom_.DrawSeb(g, start_x + 3, start_y + 14 + step * j, 16);
					}
					
					
					g.SetColor(SC_WINDOW_BLACK);
					
					// 名前
					g.DrawString(m.Name, start_x + 25, start_y + 14 + step * j);
					
					// 添付ファイルがあるか
					if (m.MailItemList.Count > 0)
					{
						string retStr = AboutAffix(g, m);
						
						g.SetColor(SC_WINDOW_RED);
						g.DrawString(LF("9,-1,+2"),
			                     "附件：" + retStr,
				                 start_x + 100, start_y + 30 + step * j);
					}
					
					int touch = 131072 | i;
					
					GameView.AddTouch(g, 11, start_x, start_y + 8 + step * j, 180, 34, touch);
					// On a confirm pulse, the mail at select_ (not necessarily this row) opens:
					// view_id becomes 1 and the mail is marked read.
					if (canvas_.CheckKeyPulse(1048576))
					{
						view_id = 1;
						
						mail_clicked = InboxLst[select_];
						mail_clicked.IsRead = true;
					}
					
				}
			}//End邮箱
			
			// 内容フレーム
			if (view_id == view_OpenMail) {
				DrawMailBox(g, mail_clicked, 40, 65, 180, 150);
			}
		}
		
		// メールボックスを開く
		private void DrawMailBox(Graphics g, Mail c, int x, int y, int w, int h)
		{
			string[] test = new string[]{"删除","返回"};
			
			apdat_.DrawWindow(g, 202, 160, 0, "阅览邮件", 0, 0);
			
			// 内容
			apdat_.DrawBox(g, 27, 65, 214, 175);
			
			TextLayout.Draw(g, c.Text, 31, 78, 180, 100, SC_WINDOW_BLACK, 5, 1);
			
			// 記載文
			if (c.IsHaveItem)
			{
				string retStr = AboutAffix(g, c);
				
				g.SetColor(SC_WINDOW_RED);
				g.DrawString(LF("9,-1,+2"),
				             "附件："+retStr,
				             55,160);
			}

			// クリックボタン
			if(c.IsHaveItem){
				// The left button label depends on whether the mail carries items. The action
				// below compares against that label.
				test[0] = "获取";
			}else{
				test[0] = "删除";
			}
			for (int i = 0; i < test.Length; i++) {
				int touch = 131072 | i;
				int x3 = 45;
				int first_y = 178;
				int width = 55;
				int margin = 95;
				
				g.SetColor(SC_WINDOW_GRAY);
				g.FillRect(x3 + margin * i, first_y, width, 17);
				g.SetColor(SC_WINDOW_BLACK);
				g.DrawString(test[i], x3 + margin * i + 13, first_y + 2);
				
				GameView.AddTouch(g, 11, 65+margin*i, 182,45,20, touch);
				// On a confirm pulse, the left button either requests the attachments and resets
				// MailsDataGet to -1, or deletes the mail on the server and from the local inbox.
				// Both return to the list, and the right button only returns. The break handles a
				// single action per pulse.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == mail_LeftBtn) //左ボタン
					{
						if (test[i] != "删除")
						{
							NetSender.Instance.GetMailItem(c.MailID,true);
							MailManager.MailsDataGet = -1;
							view_id = view_MailList;
						}else
						{
							view_id = view_MailList;
							NetSender.Instance.DeleteMail(c.MailID);
							Debug.Log("删除");
							Globals.Instance.MMailManager.RemoveInBoxMail(mail_clicked);
						}
					}else
					if (select_ == mail_RightBtn) //右ボタン
					{
						view_id = view_MailList;
					}
					break;
				}
			}
		}
		
		public string AboutAffix(Graphics g, Mail m)
		{
			string temp = string.Empty;
			string retStr = string.Empty;
			
			// Builds a "label:amount" entry per attachment, separated by spaces. Logic ids 100 and
			// 101 set the label; any other id keeps the label from the previous attachment, or an
			// empty one if it is the first.
			for (int i = 0; i < m.MailItemList.Count; i++)
			{
				if (m.MailItemList[i].nLogicID == 100)
				{
					temp = "奖牌";
				}else
				if (m.MailItemList[i].nLogicID == 101)
				{
					temp = "金币";
				}
				retStr = retStr + temp+":"+ m.MailItemList[i].nItemAmount+"      ";
			}
			
			return retStr;
		}
		#endregion
		
		// -------------------------------------------------------
		public void ChangeUpBiSale(bool boo) {
			skipUpdateBillingSales_ = boo;
		}
	}
}
