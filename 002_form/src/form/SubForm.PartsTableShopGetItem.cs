/*
 * Draws car specs, builds paged tables of parts and shop goods, moves the cursor through them,
 * prices and buys goods, draws acquired-item windows and boxes, and prepares lottery rope state.
 * GetPartsTable and MakeDataTable group entries into pages, and the first page always holds every
 * entry. ControlPartsTable and ShopProcess then read page_ and select_ to pick the current entry,
 * and ScrollUpdate keeps the scroll within the list. MakeDataTable's result must be stored in
 * dataTable_ before MakeDataTableSwipe runs, because the tab strip sizes itself from
 * dataTable_.Count and its renderer indexes dataTable_. lotteryDecide resets the shared lotMan_
 * collections that AddShineRopeEffect later appends to.
 */
using System;
using System.Collections.Generic;
using game;
using game.ui;
using game.map;
using data;
using system;
using main;
using surface;
using system.form;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.surface;

namespace form
{

	public partial class SubForm : MyFormBase , java.lang.JRunnable
	{

		/// <summary>
		/// Splits the span from x to x + width into four evenly divided columns, inset by padding.
		/// Each column shows a spec name in blue at pos[0] and its value in dark grey at pos[1]
		/// with anchor 4. The font is pushed and popped, so the caller's font is restored
		/// afterwards.
		/// </summary>
		public void DrawCarInfo(Graphics g, int x, int y, int width, Car car, int padding = 5)
		{
			g.PushFont(10);
			int sx = x;
			int sx2 = x + width;
			// Spec indices 0 to 3 pick both the label from SPECKNAMES2 and the value from
			// car.GetSpeck, so these two must stay in step.
			int[] specks = new int[4]{ 0, 1, 2, 3 };
			for (int i = 0; i < specks.Length; i++) {
				int[] pos = apdat_.GetEvenlyDivisionArea(sx, sx2, padding, i, specks.Length, true);
				int speck = specks[i];
				g.SetColor(60, 100, 200);
				g.DrawString(data.CarData.SPECKNAMES2[speck], pos[0], y);
				g.SetColor(30, 30, 30);
				g.DrawString(car.GetSpeck(speck, true, true), pos[1], y, 4);
			}
			g.PopFont();
		}

		/// <summary>
		/// The first pair of key codes moves page_ and the second pair moves select_ within the
		/// page. Returns the Parts at the selection, or null when the selection is past the end of
		/// the page.
		/// </summary>
		private Parts ControlPartsTable()
		{
			int osp = page_;
			if (canvas_.CheckKeyRepeat(65536)) {
				// Size() is added before the modulo so the result never goes negative. For
				// example, with 3 pages on page 0, (0 - 1 + 3) % 3 = 2, which wraps to the last
				// page.
				page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
			}
			// A page change resets scroll and selection. When value4_ is 1, the selection starts
			// at index 1 instead of 0.
			if (osp != page_) {
				scrollValue_ = 0;
				select_ = 0;
				if (value4_ == 1) {
					select_ = 1;
				}
			}
			// Each page is an object[] whose slot 1 holds a Vector of DataPack, in the shape
			// GetPartsTable builds.
			object[] op = (object[])ary1_.ElementAt(page_);
			java.util.Vector partsList = (java.util.Vector)op[1];
			Parts parts = null;
			int add = 0;
			if (canvas_.CheckKeyRepeat(131072)) {
				add = -1;
			}
			else if (canvas_.CheckKeyRepeat(524288)) {
				add = 1;
			}
			// Steps repeatedly in the chosen direction until it reaches an entry of type_ 1, which
			// skips car header packs. The loop runs at most Size() times, so a page with no type 1
			// entry stops after a full cycle. On an empty page the body never runs, so there is no
			// modulo by zero.
			if (add != 0) {
				for (int i = 0; i < partsList.Size(); i++) {
					select_ = (select_ + add + partsList.Size()) % partsList.Size();
					DataPack dp = (DataPack)partsList.ElementAt(select_);
					if (dp.type_ == 1) {
						break;
					}
				}
				ScrollUpdatePartstable();
			}
			if (select_ < partsList.Size()) {
				DataPack dp = (DataPack)partsList.ElementAt(select_);
				parts = dp.Get<Parts>();
			}
			return parts;
		}

		/// <summary>
		/// Recomputes the scroll for the current page from its entry count and 5. When the page's
		/// first pack has type_ 3 and the selection is 1, a scroll of 1 is pulled back to 0 so that
		/// first entry stays visible.
		/// </summary>
		private void ScrollUpdatePartstable()
		{
			object[] op = (object[])ary1_.ElementAt(page_);
			java.util.Vector partsList = (java.util.Vector)op[1];
			ScrollUpdate(partsList.Size(), 5);
			if (scrollValue_ == 1 && select_ == 1 && ((DataPack)partsList.FirstElement()).type_ == 3) {
				scrollValue_ = 0;
			}
		}

		/// <summary>
		/// Each partsList entry is an object[] holding a Parts and, optionally, a Car. The result
		/// has one page per part type that has at least one part, plus a leading page with id -1
		/// that holds every part. Each page is an object[] of { JInteger id, Vector of DataPack }.
		/// </summary>
		private java.util.Vector GetPartsTable(java.util.Vector partsList, bool remove)
		{
			int[] num = new int[apdat_.partsTypeData_.Length];
			int[] num2 = new int[apdat_.partsTypeData_.Length];
			if (car_ != null) {
				for (int i = 0; i < num.Length; i++) {
					num[i] = car_.GetPartsMax(i);
					num2[i] = car_.GetPartsNum(i);
				}
				if (parts_ != null) {
					num2[parts_.GetPartsType().id_]--;
				}
			}
			int[] array = new int[apdat_.partsTypeData_.Length];
			for (int i = 0; i < array.Length; i++) {
				array[i] = i;
			}
			java.util.Vector v = new java.util.Vector();
			// i == -1 builds the page that holds everything, and each later i builds the page for
			// part type array[i]. Type pages with no parts are skipped.
			for (int i = -1; i < array.Length; i++) {
				java.util.Vector v2 = new java.util.Vector();
				for (int j = 0; j < partsList.Size(); j++) {
					object[] op2 = (object[])partsList.ElementAt(j);
					if (i == -1 || ((Parts)op2[0]).GetPartsType().id_ == array[i]) {
						v2.AddElement(op2);
					}
				}
				if (i != -1 && v2.Size() <= 0) {
					continue;
				}
				java.util.Vector v3 = new java.util.Vector();
				java.util.Vector v4 = new java.util.Vector();
				// Group slot 0 has a null car. Parts with no car entry fall into it, and the group
				// is written without a header.
				v3.AddElement(null);
				v4.AddElement(new java.util.Vector());
				for (int k = 0; k < v2.Size(); k++) {
					object[] op3 = (object[])v2.ElementAt(k);
					Parts parts = (Parts)op3[0];
					Car car = (Car)((1 < op3.Length) ? op3[1] : null);
					// Groups are keyed by car in the order cars first appear. A later part of the
					// same car joins that car's existing group.
					int num3 = v3.IndexOf(car);
					if (num3 == -1) {
						v3.AddElement(car);
						v4.AddElement(new java.util.Vector());
						num3 = v3.Size() - 1;
					}
					java.util.Vector v5 = (java.util.Vector)v4.ElementAt(num3);
					v5.AddElement(parts);
				}
				java.util.Vector v6 = new java.util.Vector();
				for (int l = 0; l < v3.Size(); l++) {
					Car car = (Car)v3.ElementAt(l);
					java.util.Vector v5 = (java.util.Vector)v4.ElementAt(l);
					// Empty groups are skipped. The null group adds nothing when every part has a
					// car, and each non-null car gets a DataPack header before its parts.
					if (v5.Size() == 0) {
						continue;
					}
					if (car != null) {
						v6.AddElement(new DataPack(car));
					}
					for (int m = 0; m < v5.Size(); m++) {
						Parts op4 = (Parts)v5.ElementAt(m);
						v6.AddElement(new DataPack(op4));
					}
				}
				v.AddElement(new object[]
				{
					new java.lang.JInteger((i == -1) ? (-1) : array[i]),
					v6
				});
			}
			// With exactly two pages, the single type page repeats the contents of the page that
			// holds everything. For example, when all parts are of one type, only the page with id
			// -1 is kept.
			if (v.Size() == 2) {
				v.RemoveElementAt(1);
			}
			return v;
		}

		/// <summary>
		/// Forwards with anchor 0 and margin 1. Every DrawSelect overload shows the cursor only
		/// while thState_ is 0.
		/// </summary>
		public int[] DrawSelect(Graphics g, string str, int x, int y, bool active, bool cursor)
		{
			return DrawSelect(g, str, x, y, 0, active, 1, thState_ == 0 && cursor);
		}

		public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
		{
			return DrawSelect(g, str, x, y, anchor, active, 1, thState_ == 0 && cursor);
		}

		public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, thState_ == 0 && cursor, this, loopCounter_);
		}

		public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color)
		{
			return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, thState_ == 0 && cursor, this, loopCounter_, color);
		}

		public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
		{
			return apdat_.DrawSelect(g, str, x, y, w, anchor, active, thState_ == 0 && cursor, this, loopCounter_);
		}
		
		/// <summary>
		/// Buckets packs by kind: type 4 by item category (20 buckets), type 1 by the parts data
		/// type, and type 9 into the first of 10 further buckets. Table ids are -1 for all entries,
		/// 0 to 19 for categories, 200 + m for the 10 further buckets and 100 + n for parts types.
		/// Other types appear only in the table with id -1.
		/// </summary>
		private List<DataTable> MakeDataTable(List<DataPack> dataList)
		{
			List<DataPack>[] dataAry = new List<DataPack>[20];
			List<DataPack>[] dataAry1 = new List<DataPack>[apdat_.partsTypeData_.Length];
			List<DataPack>[] dataAry2 = new List<DataPack>[10];
			for (int i = 0; i < dataAry.Length; i++) {
				dataAry[i] = new List<DataPack>();
			}
			for (int j = 0; j < dataAry1.Length; j++) {
				dataAry1[j] = new List<DataPack>();
			}
			for (int k = 0; k < dataAry2.Length; k++) {
				dataAry2[k] = new List<DataPack>();
			}
			foreach (DataPack data in dataList) {
				if (data.type_ == 4) {
					ItemData itemData = data.Get<ItemData>();
					// Category must be below 20 and the parts type below partsTypeData_.Length, or
					// the bucket index is out of range.
					dataAry[itemData.category_].Add(data);
				}
				else if (data.type_ == 1) {
					Parts parts = data.Get<Parts>();
					dataAry1[parts.GetData().type_].Add(data);
				}
				else if (data.type_ == 9) {
					dataAry2[0].Add(data);
				}
			}
			List<DataTable> list = new List<DataTable>();
			// Tables are ordered as all, then categories, then 200-range buckets, then parts
			// types. page_ indexes this order.
			list.Add(new DataTable(-1, dataList.ToArray()));
			for (int l = 0; l < dataAry.Length; l++) {
				if (dataAry[l].Count > 0) {
					list.Add(new DataTable(l, dataAry[l].ToArray()));
				}
			}
			for (int m = 0; m < dataAry2.Length; m++) {
				if (dataAry2[m].Count > 0) {
					list.Add(new DataTable(200 + m, dataAry2[m].ToArray()));
				}
			}
			for (int n = 0; n < dataAry1.Length; n++) {
				if (dataAry1[n].Count > 0) {
					list.Add(new DataTable(100 + n, dataAry1[n].ToArray()));
				}
			}
			// A lone extra table duplicates the table with id -1, so it is dropped.
			if (list.Count == 2) {
				list.RemoveAt(list.Count - 1);
			}
			return list;
		}

		/// <summary>
		/// Builds a tab strip with one item per entry in dataTable_, so dataTable_ must already be
		/// filled.
		/// </summary>
		private void MakeDataTableSwipe()
		{
			swipeBox_ = new SwipeBox();
			swipeBox_.Init(32, 16, dataTable_.Count, 4, true);
			swipeBox_.singleTouch_ = true;
			swipeBox_.focusLight_ = false;
			swipeBox_.focusScale_ = false;
			swipeBox_.SetSpace(0, 30, 0, 0);
			swipeBox_.SetItemSpace(0, 30, 0, 0);
			swipeBox_.SetRender(delegate(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
			{
				int num = x + item.Width / 2 - 8;
				int num2 = y + item.Height / 2 - 8;
				// The selected tab gets a highlight. Its icon is raised 2 px on frame2_ 1 and 1 px
				// on frame2_ 2 to make it bob.
				bool flag = item.Index == page_;
				if (flag) {
					apdat_.resCom_.DrawSebAnchor(g, num + 8, num2 - 2, 112, (flag ? 1 : 0), 2);
				}
				int num3 = num;
				int num4 = num2;
				if (flag) {
					if (frame2_ == 1) {
						num4 -= 2;
					}
					if (frame2_ == 2) {
						num4--;
					}
				}
				DataTable dataTable = dataTable_[item.Index];
				if (dataTable.Id == -1) {
					g.PushFont(10);
					g.SetColor(255, 255, 255);
					g.DrawStringBold("ALL", num3 + 8, num4 + 8, Graphics.GetColorOfRGB(200, 100, 60), 34);
					g.PopFont();
				}
				else {
					// Decodes the table id made in MakeDataTable. For example, 103 gives num5 1
					// and num6 3, which draws the icon of parts type 3. Ids in the 200 range draw
					// fixed icons only for buckets 0 and 1.
					int num5 = dataTable.Id / 100;
					int num6 = dataTable.Id % 100;
					if (num5 == 0) {
						int num7 = ItemData.CATEGORYICONS[num6];
						apdat_.resCom_.DrawSeb(g, num3 + 1, num4 + 1, 8, num7);
						if (num6 == 13) {
							g.PushFont(8);
							g.SetColor(255, 255, 255);
							g.DrawStringBold("use", num3 + 6, num4 + 15, Graphics.GetColorOfRGB(60, 200, 100), 66);
							g.PopFont();
						}
					}
					else if (num5 == 1) {
						apdat_.resCom_.DrawSeb(g, num3, num4, 8, apdat_.partsTypeData_[num6].icon_);
					}
					else if (num5 == 2 && num6 == 0) {
						apdat_.resCom_.DrawSeb(g, num3 + 1, num4 + 1, 8, 20);
					}
					else if (num5 == 2 && num6 == 1) {
						apdat_.resCom_.DrawSeb(g, num3 + 1, num4 + 1, 8, 64);
					}
				}
				// Sums num_ over the tab's entries and counts -1 as one. For example, entries with
				// num_ 3, -1 and 2 give 6, which is drawn at 0.67 scale in the item's bottom-right
				// corner.
				int num8 = 0;
				for (int l = 0; l < dataTable.List.Count; l++) {
					if (dataTable.List[l].num_ == -1) {
						num8++;
					}
					else {
						num8 += dataTable.List[l].num_;
					}
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
				apdat_.DrawNumImage(g, 23, num8, item.x_ + item.Width - 2, item.y_ + item.Height - 1, 0, 68);
				g.PopMatrix();
			});
		}

		/// <summary>
		/// Acts on dataTable_[page_].List[select_]. When type_ is 95, it reads the purchase price,
		/// returns early for locked parts or kits, runs event list5_[3] with the name and the
		/// YEN-formatted price joined by a tab, and calls ShopPurchaseGoods. Otherwise it calls
		/// ShopBuyGoods and passes only the name to the event.
		/// </summary>
		private void ShopProcess(bool free = false)
		{
			DataPack data = dataTable_[page_].List[select_];
			FormBase formBase = null;
			switch1_ = true;
			if (type_ == 95) {
				long num = 0L;
				if (data.type_ == 4) {
					num = data.Get<ItemData>().GetPurchasePrice();
				}
				else if (data.type_ == 1) {
					if (data.Get<Parts>().lock_) {
						return;
					}
					num = data.Get<Parts>().GetPurchasePrice();
				}
				else if (data.type_ == 9) {
					if (data.Get<CarKit>().lock_) {
						return;
					}
					num = data.Get<CarKit>().GetPurchasePrice();
				}
				if (list5_[3] != -1) {
					apdat_.ExecEvent(list5_[3], data.GetName() + "\t" + YEN(num), null);
				}
				ShopPurchaseGoods(data);
			}
			else {
				DataPack dataPack = ShopBuyGoods(data, free);
				if (list5_[3] != -1) {
					apdat_.ExecEvent(list5_[3], data.GetName(), null);
				}
			}
			// The list may have shrunk, so the selection is clamped. For example, count 3 with
			// select_ 3 gives 2. An empty list gives -1 from ClampMax, which ClampMin then raises
			// to 0.
			select_ = AppData.ClampMax(select_, dataTable_[page_].List.Count - 1);
			select_ = AppData.ClampMin(select_, 0);
			ScrollUpdate(dataTable_[page_].List.Count, scrollMax_);
		}

		/// <summary>
		/// Same result as the three-output overload, with the point and medal costs discarded.
		/// </summary>
		public long GetPrice(DataPack goods)
		{
			int num;
			int num2;
			return GetPrice(goods, out num, out num2);
		}

		/// <summary>
		/// When type_ is 95, the purchase price is used and point and medal stay 0. Otherwise the
		/// regular price, point and medal are read. Types 0 and 1 are both read as Parts, and any
		/// other type yields 0.
		/// </summary>
		public long GetPrice(DataPack goods, out int point, out int medal)
		{
			long num = 0L;
			point = 0;
			medal = 0;
			if (goods.type_ == 4) {
				ItemData itemData = goods.Get<ItemData>();
				if (type_ == 95) {
					num = itemData.GetPurchasePrice();
				}
				else {
					num = itemData.GetPrice();
					point = itemData.GetPoint();
					medal = itemData.GetMedal();
				}
			}
			else if (goods.type_ == 9) {
				CarKit carKit = goods.Get<CarKit>();
				if (type_ == 95) {
					num = carKit.GetPurchasePrice();
				}
				else {
					num = carKit.GetPrice();
					point = carKit.GetPoint();
					medal = carKit.GetMedal();
				}
			}
			else if (goods.type_ == 1 || goods.type_ == 0) {
				Parts parts = goods.Get<Parts>();
				if (type_ == 95) {
					num = parts.GetPurchasePrice();
				}
				else {
					num = parts.GetPrice();
					point = parts.GetPoint();
					medal = parts.GetMedal();
				}
			}
			if (num > 0L) {
				// A positive price is rounded down to a multiple of 10, with a floor of 10. For
				// example, 1234 becomes 1230 and 7 becomes 10.
				num = AppData.ClampMin(num / 10L * 10L, 10L);
			}
			// Any point or medal cost replaces the money price with 0.
			if (medal > 0 || point > 0) {
				num = 0L;
			}
			return num;
		}
		

		/// <summary>
		/// Walks down height in steps of 20 and picks a random row inside each step. Each step has
		/// a 1 in 4 chance of spawning a kind-1 effect (an int[7] holding x at slot 2 and y at slot
		/// 3) near x. The last 20 px never spawn.
		/// </summary>
		public void AddShineRopeEffect(int x, int y, int height)
		{
			int num = 20;
			for (int i = 0; i < height - num; i += num) {
				int num2 = i + main.Util.Random(num);
				if (main.Util.Random(4) == 0) {
					int num3 = x;
					if (main.Util.Random(2) == 0) {
						num3 -= 1 + main.Util.Random(3);
					}
					else {
						num3 += 1 - main.Util.Random(3);
					}
					int num4 = y + num2;
					bool flag = false;
					for (int j = 0; j < lotMan_.effects_.Size(); j++) {
						int[] array = (int[])lotMan_.effects_.ElementAt(j);
						if (array[0] == 1) {
							// A spawn is skipped when an existing kind-1 effect satisfies dx²/2 +
							// dy² < 64. The horizontal distance counts half, so at dy 0 the limit
							// is |dx| ≤ 11, and at dx 0 it is |dy| ≤ 7.
							if (((num3 - array[2]) * (num3 - array[2]) / 2 + (num4 - array[3]) * (num4 - array[3])) < 64) {
								flag = true;
								break;
							}
						}
					}
					if (!flag) {
						lotMan_.effects_.AddElement(new int[]
						{
							1,
							0,
							num3,
							num4,
							0,
							0,
							0
						});
					}
				}
			}
		}

		public void AddShineContainerEffect(int x, int y, int frame, int open)
		{
		}

		/// <summary>
		/// Draws a 214x118 window with a caption and optional title, text and push indicator. It
		/// returns the array from DrawWindow, whose slots 9 and 6 anchor the inner content.
		/// </summary>
		public int[] DrawGetWindow(Graphics g, string caption, string title, string text, bool push)
		{
			bool cinemaMode = apdat_.save_.ints[9] == 1;
			// When save_.ints[9] is 1, the whole view is first filled with black in render mode 1.
			// The origin is zeroed so the fill ignores the caller's origin, then restored. The
			// fill uses the game view's area when the game form is on top.
			if (cinemaMode) {
				g.SetRenderMode(1, 48, 207);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				int mx = g.GetOriginX();
				int my = g.GetOriginY();
				g.SetOrigin(0f, 0f);
				if (formMan_.GetTopForm() == apdat_.frmGame_) {
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, apdat_.frmGame_.GetGameWidth(), apdat_.frmGame_.GetGameHeight());
				}
				else {
					g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
				}
				g.SetOrigin(mx, my);
				g.SetRenderMode(0, 255, 0);
			}
			int thickness = 4;
			int[] array = DrawWindow(g, 214, 118, BririlinText.LT(caption), 6, 4, 7, thickness);
			ResourceManager resFriend_ = system.form.FriendForm.resFriend_;
			resFriend_.seb[system.form.FriendForm.RESFRIEND_SEB_FOUNDATION].DrawFrame(g,
				array[9] + 4, array[6] + 6, resFriend_.img, 0, -1
			);
			if (title != null) {
				apdat_.resLottery_.seb[21].DrawFrame(g,
					array[9] + 94, array[6] + 13, apdat_.resLottery_.img, 0, -1
				);
				g.SetColor(0, 128, 255);
				g.DrawString(BririlinText.LT(title), array[9] + 120, array[6] + 19, 1);
			}
			if (text != null) {
				// The clip height equals frame_, capped to the space left below y, so the text is
				// revealed one pixel row per frame.
				int y = array[6] + 41;
				int num = frame_;
				if (num > view_.GetGameHeight() - y) {
					num = view_.GetGameHeight() - y;
				}
				g.SetClip(0f, y, view_.GetGameWidth(), num);
				TextLayout.Draw(g, BririlinText.LT(text),
					array[9] + 88, y, 120f, 30f, Graphics.GetColorOfRGB(0, 0, 0), 4, 2
				);
				g.ClearClip();
			}
			if (push) {
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g,
					array[1] - 17, array[2] - 14, apdat_.resCom_.img, -1
				);
			}
			return array;
		}

		/// <summary>
		/// The width eases from 40 to 200 over 5 frames. The height fits up to 5 rows and gets 6 px
		/// more when the list holds more than 5. For example, 3 entries give 22 + 30 + 10 + 36 * 2
		/// + 33 = 167. The box is centred in the area given by bx, by, bw and bh.
		/// </summary>
		public void DrawGetItemWindow(Graphics g, int bx, int by, int bw, int bh, int frame, java.util.Vector list, bool lottery)
		{
			int period1 = 5;
			int boxHt = 33;
			int cellHt = boxHt + 3;
			int boxHtOffset = 22;
			int blankY = 30;
			int count = AppData.ClampMax(list.Size(), 5);
			int width = Graph.Easing(40, 200, period1, frame, 80);
			int height = boxHtOffset + blankY + 10 + cellHt * (count - 1) + boxHt;
			if (list.Size() > count) {
				height += 6;
			}
			int px = bx + bw / 2 - width / 2;
			int py = by + bh / 2 - height / 2;
			g.SetRenderMode(1, 200, 55);
			g.SetColor(151, 150, 105);
			g.DrawRect2(px - 1, py - 1, width + 2, height + 2);
			g.DrawRect2(px, py, width, height);
			g.SetColor(Graphics.GetColorOfRGB(219, 214, 188));
			g.FillRect(px, py, width, height);
			g.SetRenderMode();
			if (frame >= period1) {
				// The swipe box is created once and reused while it is non-null, so its item count
				// comes from the list at the first draw past the easing.
				if (swipeBox2_ == null) {
					swipeBox2_ = new SwipeBox();
					swipeBox2_.Init(width, boxHt, list.List.Count, cellHt - boxHt, false);
					swipeBox2_.SelectEnable = false;
				}
				int sy = py + 7;
				int num = px + 5;
				int arrowOffset = 44;
				apdat_.resGame_.DrawSeb(g, px + width / 2, py + boxHtOffset / 2, 132);
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				apdat_.resGame_.DrawSeb(g, px + width / 2, py + boxHtOffset / 2, 134);
				g.PopMatrix();
				sy = py + 5 + boxHtOffset;
				g.PushClip(px, sy, width, py + height - blankY - sy);
				swipeBox2_.Draw(g, px, sy, width, py + height - blankY - sy,
					delegate(Graphics g2, int x, int y, int width2, int height2, SwipeBox.SwipeItem item)
					{
						LotObject lotObject = null;
						DataPack data_ = null;
						Character character = null;
						// In lottery mode the list holds LotObject entries. Otherwise each entry
						// is an object[] of { character index or -1, DataPack }, and -1 means no
						// sender.
						if (lottery) {
							lotObject = (LotObject)list.ElementAt(item.Index);
							data_ = lotObject.data_;
						}
						else {
							object[] op = (object[])list.ElementAt(item.Index);
							character = ((int)op[0] != -1) ? apdat_.characters_[(int)op[0]] : null;
							data_ = (DataPack)op[1];
						}
						DrawGetItemBox(g2, x + width2 / 2, y, lotObject, data_, lottery, character, 2);
					}
				);
				g.PopClip();
				switch1_ = true;
				if (switch1_) {
					int ax = 120;
					int ay = py + height - 14;
					// The close button uses touch id 3 and is drawn lighter while touched. Its
					// touch area is 60x20 around ax, ay.
					bool hit = view_.CheckTouch(3, 0);
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					if (hit) {
						g.PushBlendMode(1, 255, 255, 255, 96);
					}
					apdat_.resGame_.DrawSeb(g, ax, ay, 133);
					if (hit) {
						g.PopBlendMode();
					}
					g.PopMatrix();
					GameView.AddTouch(g, 3, ax - 30, ay - 10, 60, 20, 0,
						TouchOption.Create(1024)
					);
				}
			}
		}

		/// <summary>
		/// Forwards with the LotObject's own DataPack and no sender.
		/// </summary>
		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, bool lottery, int anchor = 0)
		{
			DrawGetItemBox(g, x, y, obj, obj.data_, lottery, anchor);
		}

		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, DataPack data, bool lottery, int anchor = 0)
		{
			DrawGetItemBox(g, x, y, obj, data, lottery, null, anchor);
		}

		/// <summary>
		/// Positions the box from the bounding rect of sprite 138 and the given anchor. Rarity
		/// comes from the item, the parts data or the kit's car, and its icon is drawn only when
		/// rarity is above 0.
		/// </summary>
		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, DataPack data, bool lottery, Character chara, int anchor = 0)
		{
			int height = 33;
			int width = 44;
			short[] boundingRect = apdat_.resGame_.seb[138].GetBoundingRect();
			int w = boundingRect[2];
			int h = boundingRect[3];
			int[] anchorPosition = Graphics.GetAnchorPosition(x, y, w, h, anchor);
			x = anchorPosition[0];
			y = anchorPosition[1];
			apdat_.resGame_.DrawSeb(g, x, y, 138);
			int num = y + height / 2 - 1;
			int num2 = y + 5;
			int num3 = y + height - 12 - 5;
			int num4 = 0;
			if (data.type_ == 4) {
				num4 = data.Get<ItemData>().rare_;
			}
			else if (data.type_ == 1) {
				num4 = data.Get<Parts>().GetData().rare_;
			}
			else if (data.type_ == 9) {
				num4 = data.Get<CarKit>().car_.rare_;
			}
			int num5 = x + width + 5;
			int num6 = y + height / 2 - 6;
			num6 = y + 18;
			g.SetRenderMode(1, 64, 255);
			apdat_.resGame_.DrawSeb(g, x + width, num6 - 2, 135);
			g.SetRenderMode();
			bool flag = false;
			int num7 = 0;
			int num8 = 0;
			if (chara != null) {
				num7 = 2;
			}
			string unit = null;
			string text = data.GetName();
			g.SetColor(0, 0, 0);
			if (data.type_ == 4) {
				ItemData itemData = data.Get<ItemData>();
				if (obj != null) {
					flag = obj.acquire_;
				}
				// An acquired lottery object moves the icon down 3 px and adds a marker. A sender
				// moves the icon 2 px right.
				if (flag) {
					num8 = 3;
				}
				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 0);
				if (itemData.category_ == 12) {
					apdat_.DrawIcon(g, x + width / 2 - 7 + num7, num + num8 - 4, itemData,
						false, true
					);
				}
				else {
					apdat_.DrawIcon(g, x + width / 2 - 7 + num7, num + num8 - 4, itemData,
						true, false
					);
				}
			}
			else if (data.type_ == 1) {
				Parts parts = data.Get<Parts>();
				if (obj != null) {
					flag = obj.acquire_;
				}
				if (flag) {
					num8 = 3;
				}
				unit = parts.GetPartsType().name_;
				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 1);
				apdat_.DrawIcon(g, x + width / 2 - 8 + num7, num + num8 - 5, parts,
					true, true, 50
				);
			}
			else if (data.type_ == 9) {
				CarKit carKit = data.Get<CarKit>();
				if (obj != null) {
					flag = obj.acquire_;
				}
				if (flag) {
					num8 = 3;
				}
				unit = carKit.GetData().GetBodyStyle().name_;
				text = carKit.GetName(false);
				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 2);
				apdat_.DrawIcon(g, x + width / 2 - 8 + num7, num + num8 - 5, carKit,
					false
				);
			}
			if (flag) {
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				apdat_.resGame_.DrawSebAnchor(g, x + width / 2, y + 2, 136, 2);
				g.PopMatrix();
			}
			// The sender label and name are drawn twice, first in white 0.5 px lower as a shadow,
			// then in colour. When opt_[1] is 1, a further marker is added.
			if (chara != null) {
				apdat_.DrawResident(g, x + 10, y + height - 2, 1, 1, chara);
				int num9 = x + boundingRect[2] - 70;
				string text2 = LT("送り主");
				g.PushFont(7);
				g.SetColor(255, 255, 255);
				g.DrawString(text2, num9, y + 4 + 0.5f);
				g.SetColor(60, 100, 200);
				g.DrawString(text2, num9, y + 4);
				num9 += g.StringWidth(text2);
				g.SetColor(255, 255, 255);
				g.DrawText(chara.name_, num9 + 5, y + 4 + 0.5f, x + boundingRect[2] - num9 - 10, 0);
				g.SetColor(30, 30, 30);
				g.DrawText(chara.name_, num9 + 5, y + 4, x + boundingRect[2] - num9 - 10, 0);
				g.PopFont();
				if (1 < data.opt_.Length && data.opt_[1] == 1) {
					apdat_.resCom_.DrawSebAnchor(g, x + boundingRect[2] - 6, num6 - 1, 39, 1, 4);
				}
			}
			// Outside the lottery, item quantities above 1 from opt_[0] are appended to the name.
			if (!lottery && data.type_ == 4) {
				ItemData itemData3 = data.Get<ItemData>();
				if (data.opt_[0] > 1) {
					text = text + " " + itemData3.GetNumText(data.opt_[0]);
				}
			}
			g.SetColor(30, 30, 30);
			g.DrawString(text, num5, num6);
			if (data.type_ == 9) {
				CarKit carKit = data.Get<CarKit>();
				g.SetColor(60, 100, 200);
				g.DrawString(carKit.GetBodyStyle().name_, x + boundingRect[2] - 6, num6, 4);
				apdat_.resGame_.DrawSebAnchor(g, x + boundingRect[2] - 6 - 14, num6 - 15 + 2, 74, 4);
				apdat_.resCom_.DrawSebAnchor(g, x + boundingRect[2] - 6, num6 - 15, 34, carKit.GetRank(), 4);
			}
			if (num4 > 0) {
				int y2 = num6 - 2;
				g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0f, 0f));
				apdat_.resGame_.DrawSebAnchor(g, num5, y2, 139, num4 - 1, 64);
				g.PopMatrix();
			}
		}

		/// <summary>
		/// Stores the lot, switches to mode 3 and resets frame_ and every lotMan_ collection. It
		/// then lays out 15 ropes at x = i * 13, which spans 0 to 182.
		/// </summary>
		private void lotteryDecide(data.LotData lot)
		{
			lot_ = lot;
			mode_ = 3;
			frame_ = 0;
			lotMan_.boxes_ = new java.util.Vector();
			lotMan_.effects_ = new java.util.Vector();
			lotMan_.boxBuffer_ = new java.util.Vector();
			lotMan_.lotRopes_ = new List<LotObject>();
			for (int i = 0; i < 15; i++) {
				lotMan_.lotRopes_.Add(new LotObject(0, 0, i * 13, 0, 0));
			}
			// When lot.Check(2L) holds, 8 ropes are marked premium and shining. Otherwise only 1
			// is. Ropes already marked are skipped, so each pick lands on a different rope.
			if (lot.Check(2L)) {
				int num = 8;
				while (num > 0) {
					int index = main.Util.Random(lotMan_.lotRopes_.Count);
					if (lotMan_.lotRopes_[index].premium_ != 0) {
						continue;
					}
					lotMan_.lotRopes_[index].premium_++;
					lotMan_.lotRopes_[index].shine_ = true;
					num--;
				}
			}
			else {
				int num2 = 1;
				while (num2 > 0) {
					int index2 = main.Util.Random(lotMan_.lotRopes_.Count);
					if (lotMan_.lotRopes_[index2].premium_ != 0) {
						continue;
					}
					lotMan_.lotRopes_[index2].premium_ = 1;
					lotMan_.lotRopes_[index2].shine_ = true;
					num2--;
				}
			}
			lotMan_.shake_ = 0;
			lotMan_.scissorFrame_ = 0;
			int num3 = lot_.num_;
			// Chooses lot_.num_ distinct rope indices. The -1 fill keeps Search from matching
			// unused slots, and a duplicate draw is retried by stepping i back. For example, num_
			// 3 yields three different indices from 0 to 14.
			lotMan_.scissors_ = new int[num3];
			main.Util.ArrayInit(lotMan_.scissors_, -1);
			for (int i = 0; i < lotMan_.scissors_.Length; i++) {
				int num4 = main.Util.Random(lotMan_.lotRopes_.Count);
				if (main.Util.Search(lotMan_.scissors_, num4, 0, -1) != -1) {
					i--;
				}
				else {
					lotMan_.scissors_[i] = num4;
				}
			}
		}
	}
}
