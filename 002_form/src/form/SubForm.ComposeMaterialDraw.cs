/*
 * Draws two screens of this form: one where material packs are chosen to feed experience into a
 * single target car or part, and one where the part to improve is picked. The compose drawing
 * works out the target from car_, tabs_ and page_. It lays out the chosen materials in ary1_ as a
 * row of icons drawn right to left, then sums their exp and cost through apdat_ to preview the
 * level gain. It then lists the candidates in ary2_ with touch regions and plays the fly-in and
 * fly-out animation records kept in ary3_. Records with kind 100 or -100 are turned here into
 * moving records of kind 1 or -1 once the icon positions for this frame are known.
 */
using bririlin.unity.ui;
using bririlin.unity.surface;
using main;
using data;
using java.lang;
using java.util;
using surface;
using m3d = bririlin.unity.m3d4;
using col = bririlin.unity.graph;
using mathf = bririlin.unity.math.BririlinMath;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		//パーツ合成画面
		private void TYPE_COMPOSE_MATERIAL_Draw(Graphics g)
		{
			// The window and its header grow by 24 pixels only when a swipe box exists; otherwise
			// selH is 0 and the layout closes up.
			int selH = (swipeBox_ != null) ? 24 : 0;//selH:選択バーの高さ

			// Later code treats area[9] and area[7] as the inner left and right edges, and area[6]
			// and area[8] as vertical bounds of the boxes.
			int[] area = DrawWindow(g, 230, 219+selH, LT("合成素材を選びましょう"), 8, 24+selH, 27, 0);

			// Five material rows are visible at once; the list loop draws from scrollValue_ up to
			// five entries on.
			int scrCount = 5;

			int x = area[9]+10, y = GetBoxHeaderY(area[6]);

			//選択バー描画
			g.PushImageClip(
				area[3]-1, area[0]+1,
				area[4]+2, selH-1);
			apdat_.resCom_.DrawSeb(g, area[3]-1, area[0]+1, 111, 0);

			g.PopImageClip();
			if (swipeBox_ != null)
			{
				g.PushClip(area[3], area[0], area[4], selH);
				swipeBox_.Draw(g, area[3]-1, area[0], area[4]+2, selH, null);
				g.PopClip();
				DrawSwipeScroll(g, area, swipeBox_);
			}

			//素材パーツと目的パーツ
			Vector arg = ary2_;//素材リスト

			Vector parts = ary1_;//合成元パーツ
			game.Car    car = null;
			game.Parts  ps  = null;
			// With a car open, tabs_[page_] of -1 makes the car itself the target; any other value
			// indexes car_.parts_. Without a car, parts_ is the target.
			if (car_ != null)
			{
				if (tabs_[page_] == -1) { car = car_; }
				else                    { ps  = car_.parts_[ tabs_[page_]]; }
			}
			else                        { ps  = parts_; }

			// When set, the target is at its level limit: the +/- touches are not added and the
			// start command is replaced by a message.
			bool levelUpLock = false;
			if (car != null)
			{
				int x_ = area[9]+8;
				int y_ = y+10;
				// The car preview is drawn at half scale; BeginLocalCoordination takes x_ and y_
				// by ref so they can be adjusted for the pushed matrix.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
				g.BeginLocalCoordination(ref x_, ref y_);
				apdat_.DrawCar(g, x_, y_, new game.paint.PaintCar(car, 4, 0, 0, 0), 0, -1);
				g.EndLocalCoordination();
				g.PopMatrix();

				int x_1 = area[9] + 20;
				int y_1 = y;
				// The name wraps 16 pixels short per chosen material, so it stops before the icon
				// row that grows leftwards from area[7].
				int wrapWidth = area[7] - 10 - 16 * parts.Size();
				float fontSize = 12f;
				int c = Graphics.GetColorOfRGB(60, 100, 200);
				int align = 0;
				int alpha = 32;
				TextLayout.Draw(g, car.name_, x_1, y_1, wrapWidth, fontSize, c, align, alpha);
				levelUpLock = (car.level_ >= car.GetBodyStyle().levelLimit_);
			}
			if (ps != null)
			{
				apdat_.DrawIcon(g, area[9], y-2, ps, true, true, 50);

				int x_1 = area[9] + 20;
				int y_1 = y;
				int wrapWidth = area[7] - 10 - 16 * parts.Size();
				float fontSize = 12f;
				int c = Graphics.GetColorOfRGB(60, 100, 200);
				int align = 0;
				int alpha = 32;
				TextLayout.Draw(g, ps.GetName(), x_1, y_1, wrapWidth, fontSize, c, align, alpha);
				levelUpLock = (ps.level_ >= ps.GetPartsType().levelLimit_);
			}

			// drawPos[index] holds the centre of each material's slot icon; the animation pass
			// below uses it as a flight endpoint.
			int[][] drawPos = new int[parts.Size()][];
			int x2_ = area[7];
			for (int i=0; i<parts.Size(); i++)
			{
				// The loop walks the materials from last to first, so the last one sits rightmost.
				// Each slot takes 16 pixels plus a 1-pixel gap. With area[7]=220 and two
				// materials, index 1 gets x 204 (centre 211) and index 0 gets x 187 (centre 194).
				int index = parts.Size()-1-i;
				game.DataPack pack = (game.DataPack)parts.ElementAt(index);
				bool draw = true;
				if (pack != null)
				{
					// A slot whose material is still flying in (kind 1 or 100 aimed at this index)
					// is drawn empty until the record is gone.
					for (int i2=0; i2<ary3_.Size(); i2++)
					{
						int[] o2 = (int[])ary3_.ElementAt(i2);
						if (o2[0] == 1 || o2[0] == 100)//パーツ移動
						{
							if (o2[1] == index) { draw = false; }
						}
					}
				}

				if (pack == null || !draw)
				{
					x2_ -= 16;
					apdat_.DrawIcon(g, x2_, y-3, (game.Parts)null, true, true, 50);
				}
				else if (pack.type_ == 3)
				{
					x2_ -= 16;
					g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
					apdat_.resCom_.DrawSeb(g, x2_, y-3, TYPE_TUNEUPD_PARTS, 1);
					g.PopMatrix();
					apdat_.DrawIcon(g, x2_, y-3, pack.Get<game.Car>() , true);
				}
				else if (pack.type_ == 9)
				{
					x2_ -= 16;
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
					apdat_.resCom_.DrawSeb(g, x2_, y - 3, TYPE_TUNEUPD_PARTS, 1);
					g.PopMatrix();
					apdat_.DrawIcon(g, x2_, y - 3, pack.Get<game.CarKit>(), true);
				}
				else if (pack.type_ == 1)
				{
					x2_ -= 16;
					apdat_.DrawIcon(g, x2_, y-3, pack.Get<game.Parts>() , true, true, 50);
				}
				else if (pack.type_ == 4)
				{
					x2_ -= 16;
					apdat_.DrawIcon(g, x2_, y-3, pack.Get<ItemData>() , true, false);
				}

				// For a pack type that no branch handles, no icon is drawn and x2_ only moves by
				// the 1-pixel gap.
				drawPos[index] = new int[]{ x2_+7, y+6 };
				x2_ -= 1;
			}

			apdat_.DrawBox(g, area[9], area[6], area[7], area[6]+24);
			y = area[6]+6;
			int expExchange = 0, costExchange = 0;
			// Exp and cost are totalled over every chosen slot, including null ones, and both go
			// to the level-up preview and the cost check.
			for (int i = 0; i < parts.Size(); i++)
			{
				game.DataPack pack = (game.DataPack)parts.ElementAt(i);
				expExchange  += apdat_.GetComposeExp(car, ps, pack );
				costExchange += apdat_.GetComposeCost(car, ps, pack);
			}
			// v[0] is read as the number of levels gained; car or ps must be non-null here.
			int[] v = car != null ? car.GetLevelUpInfo(expExchange) : ps.GetLevelUpInfo(expExchange);
			g.PushFont(10);
			int level = car != null ? car.level_ : ps.level_;
			int rare  = car != null ? car.GetRare() : ps.GetRare();
			// Three columns are drawn: 0 shows rarity and level, 1 shows total exp, and 2 shows
			// cost. Columns 1 and 2 split a 125-pixel strip ending at area[7]-10 through
			// GetEvenlyDivisionArea with index i-1.
			for (int i = 0; i < 3; i++)
			{
				int left = area[9]+10;
				int r = area[7]-10;
				if (i == 0)
				{
					r -= TYPE_PARTS_INFO+15;//レアリティ表示の右端処理
				}
				else
				{
					int[] area3 = apdat_.GetEvenlyDivisionArea(r-125, r, 10, i-1, 2, true);
					left = area3[0]; r = area3[1];
					if (i == 1)
					{
						left -= 3;
						r -= 15;
					}
					else
					{
						left -= 15;
					}
				}
				if (i == 0)
				{
					apdat_.DrawSebIconLevel(g, left,  y, rare, 0);
					apdat_.DrawLevel(g, r-20-2, y, car, null, ps, level, true, 4);//Lv値表示
					//Lvアップ演出
					if (v[0] > 0)
					{
						apdat_.resCom_.DrawSeb(g, r-20 + loopCounter_/5%2, y+5, 5, 5);
						int alp = main.Util.Easing2(0, 200, 14, loopCounter_%14, 0);
						g.PushBlendMode(1,255,255,255,alp);
						apdat_.DrawLevel(g, r-13, y, car, null, ps, level + v[0], true, 0);//Lv値表示
						g.PopBlendMode();
					}
				}
				else if (i == 1)
				{
					apdat_.resCom_.DrawSeb(g, left, y+1, TYPE_COMPOSE_MATERIAL);
					g.SetColor(30, 30, 30);
					g.DrawString(expExchange,             r, y+1, 4);
				}
				else if (i == 2)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("費用"),  left, y+1);
					g.SetColor(30, 30, 30);
					// The total cost turns red when CheckMoney rejects it.
					if (!apdat_.CheckMoney(costExchange)) { g.SetColor(255, 0, 0); }
					g.DrawString(YEN(costExchange),  r, y+1, 4);
				}
			}
			g.PopFont();

			// The material list box starts 27 pixels below the summary box's top.
			area[6] += 27;
			apdat_.DrawBox(g, area[9], area[6], area[7], area[8] );

			DrawScroll(g, area, arg.Size(), scrCount, 0, 131072);

			int hei = 23;
			int y1 = area[6] + 6+3;
			y = y1;
			// Mode 1 replaces row names with each row's exp and cost.
			if (mode_ == 1)
			{
				apdat_.resCom_.DrawSeb(g, x+20, area[6]-3, TYPE_COMPOSE_MATERIAL);
			}

			g.PushFont(10);
			for (int i=scrollValue_; i<scrollValue_ + scrCount; i++)
			{
				if (i >= arg.Size()) {break;}

				game.DataPack pack = (game.DataPack)arg.ElementAt(i);
				bool select = (select_ == i);
				int right = area[7] - 70;
				int color = select ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
				if (select)
				{
					int left = x+20;
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(left-1, y-1, right-left+2, hei-1-8);//選択バー
				}

				// Once opt_[0] reaches opt_[1], the row text is grey, and this overrides the
				// selection colour.
				if (pack.opt_[0] >= pack.opt_[1])//100%は明るくする
				{
					color = Graphics.GetColorOfRGB(128, 128, 128);
				}

				// The row touch value ORs the row index i into a fixed flag, so the handler can
				// tell rows apart.
				GameView.AddTouch(g, 11, x+20-1, y-1, right-(x+20)+2, hei-1-8, 131072|i, TouchOption.Create().ExtendValues(1441792));
				bool isNew = false;
				bool locked = false;
				//項目
				if (pack.type_ == 1)
				{
					game.Parts materialParts = pack.Get<game.Parts>();
					apdat_.DrawIcon(g, x, y-2, materialParts, true, true, 50);
					if (mode_ == 0)
					{
						g.SetColor(color);
						g.DrawString(pack.GetName(),   x+20, y+1, 17);
					}
					// Drawing a row sets the data's read_ flag, while the New mark still follows
					// new_.
					materialParts.GetData().read_ = true;
					isNew = materialParts.GetData().new_;
					locked = materialParts.lock_;
				}
				else if (pack.type_ == 3)
				{
					game.Car materialCar = pack.Get< game.Car >();
					int right2 = right-6;
					apdat_.DrawIcon(g, x, y - 2, materialCar, true);
					if (mode_ == 0)
					{
						g.SetColor(color);
						g.DrawText(materialCar.name_,    x+20, y+1, right2-(x+20)-1, 17);
						apdat_.resGame_.DrawSebAnchor(g, right-14, y+2, TYPE_DUMMY2, 4);
						apdat_.resCom_.DrawSebAnchor(g, right, y, 34, materialCar.GetRank(), 4);
					}
					materialCar.GetData().read_ = true;
					isNew = materialCar.GetData().new_;
					// A car also counts as locked when IsFameEntry is true.
					locked = (materialCar.lock_ || materialCar.IsFameEntry());
				}
				else if (pack.type_ == 9)
				{
					game.CarKit carKit = pack.Get< game.CarKit >();
					apdat_.DrawIcon(g, x, y-2, carKit, true);
					if (mode_ == 0)
					{
						g.SetColor(color);
						g.DrawString(carKit.name_,    x+20, y+1, 17);
						apdat_.resGame_.DrawSebAnchor(g , right-14, y+2, TYPE_DUMMY2, 4);
						apdat_.resCom_.DrawSebAnchor(g , right, y, 34, carKit.GetRank(), 4);
					}
					carKit.car_.read_ = true;
					isNew = carKit.car_.new_;
					locked = carKit.lock_;
				}
				else if (pack.type_ == 4)
				{
					ItemData itemData = pack.Get<ItemData>();

					apdat_.DrawIcon(g, x, y-2, itemData, true, false);
					if (mode_ == 0)
					{
						g.SetColor(color);
						g.DrawString(itemData.name_,   x+20, y+1, 17);
					}
					g.SetColor(color);
					// Items show the remaining count, opt_[1] minus opt_[0].
					g.DrawString(itemData.GetNumText(pack.opt_[1]-pack.opt_[0]), right, y+1, 4);

					itemData.read_ = true;
					isNew = itemData.new_;
				}
				if (mode_ == 1)
				{
					g.SetColor(color);
					g.DrawString(apdat_.GetComposeExp(car, ps, pack),   x+20, y+1);

					int cost = apdat_.GetComposeCost(car, ps, pack);
					g.SetColor(color);
					// The row's cost turns red if the running total plus this row's cost fails
					// CheckMoney.
					if (!apdat_.CheckMoney(costExchange+cost)) { g.SetColor(255, 0, 0); }
					g.DrawString(YEN(cost), right-26, y+1, 4);
				}

				// The lock icon takes priority over the compatibility medal shown when
				// GetComposeCompatible returns 1.
				if (locked)
				{	//キーロック
					apdat_.DrawLock(g, area[9]-9, y+1, 0);
				}
				else if (apdat_.GetComposeCompatible(car, ps, pack) == 1)
				{
					apdat_.resCom_.DrawSeb(g, area[9]-6, y, TYPE_COMPOSE_CAR_SELECT, 0);//合成Sメダル
				}

				// The + touch exists only while opt_[0] < opt_[1], and the - touch only while
				// opt_[0] > 0.
				if (!locked && !levelUpLock)
				{
					if (pack.opt_[0] < pack.opt_[1])//付与量上限分まで
					{
						GameView.AddTouch(g, 31, area[7]-40-30, y-6, 30, 24, 131072|i, TouchOption.Create().Keys(67108864).ExtendValues(1441792));
					}
					if (pack.opt_[0] > 0)//上昇中は減らせる
					{
						GameView.AddTouch(g, 32,   area[7]-40,    y-6, 30, 24, 131072|i, TouchOption.Create().Keys(134217728).ExtendValues(1441792));
					}
				}
				if (isNew)
				{
					apdat_.DrawNew(g, x-6, y-2, 0, 0.67f);
				}
				y += hei;
			}
			if (arg.Size() == 0)
			{
				int y2 = area[6] + area[11]/2 - 6-8;
				g.SetColor(60, 100, 200);//ヒント
				g.DrawString(LT("合成可能な素材がありません"), 120, y2, 2);
			}
			g.PopFont();

			for (int i=0; i<ary3_.Size(); i++)
			{
				int[] o2 = (int[])ary3_.ElementAt(i);
				// A pending record is [kind, slot index, list index, flag]. Despite their names,
				// fr_x holds the row's y, while to_y and fr_y hold the slot's x and y from
				// drawPos. A flag of 1 moves the row-side x to area[9]+17.
				if (o2[0] == 100 || o2[0] == -100)//パーツ初期位置決定
				{
					int to_x = 0;
					int fr_x = y1 + (o2[2]-scrollValue_)*hei + 6;
					int to_y = drawPos[o2[1]][0];
					int fr_y = drawPos[o2[1]][1];
					if (o2[0] == 100)//選択中
					{
						to_x = area[7]-40-30 + 15;
					}
					else if (o2[0] == -100)
					{
						to_x = area[7]-40 + 15;
					}
					if (o2[3] == 1)
					{
						to_x = area[9]+10+7;
					}
					int d_x = to_y - to_x;
					int d_y = fr_y - fr_x;
					// The duration grows by one step per 120 pixels of distance; a 240-pixel
					// flight gives 4+2=6.
					int dis = 4 + (int)(m3d.util3d.FastMath.Sqrt(d_x*d_x + d_y*d_y)/120f);//奥にある分短くする
					if (o2[0] == 100)
					{
						// Moving records are [±1, slot, list index, step, duration, start x, start
						// y, end x, end y]. Kind 1 flies from the row to the slot, and kind -1
						// flies the reverse way.
						ary3_.Add(new int[]{ 1, o2[1], o2[2], 0, dis, to_x, fr_x, to_y, fr_y });
					}
					else if (o2[0] == -100)
					{
						ary3_.Add(new int[]{-1, o2[1], o2[2], 0, dis, to_y, fr_y, to_x, fr_x });
					}
					// Removing the record and stepping i back keeps the next record from being
					// skipped. Records appended above are reached later in this same pass, so they
					// draw in the frame they are created.
					ary3_.RemoveElementAt(i);i--;
				}
				else if (o2[0] == 1 || o2[0] == -1)//パーツ移動
				{
					// The Bezier control point sits off the midpoint along the normal by
					// 10×duration pixels, so longer flights arc wider.
					float[] distV = mathf.GetNormalVector2D(o2[5],o2[6],o2[7],o2[8]);
					m3d.util3d.Vector3D normal = new m3d.util3d.Vector3D(distV[0], distV[1], 0);
					normal.Normalize();
					int x2 = o2[5] + (o2[7]-o2[5])/2 + (int)(normal.GetX()*10 * o2[4]);
					int y2 = o2[6] + (o2[8]-o2[6])/2 + (int)(normal.GetY()*10 * o2[4]);
					int[] c = null;
					if (o2[0] == -1)
					{
						// Progress is eased from 0 to 4096 using the step o2[3] over duration
						// o2[4]; each direction uses a different last argument.
						c = col.Graph.Bezier(o2[5], o2[6], x2, y2, o2[7], o2[8], col.Graph.Easing(0, 4096, o2[4], o2[3], 480-400), null);
					}
					else
					{
						c = col.Graph.Bezier(o2[5], o2[6], x2, y2, o2[7], o2[8], col.Graph.Easing(0, 4096, o2[4], o2[3], -80), null);
					}
					// Outgoing icons fade out while growing from 0.5 to 1.1; returning icons fade
					// in while shrinking back.
					int alp = col.Graph.Easing(255, 0, o2[4], o2[3], -80);
					float scale = col.Graph.Easing(0.5f, 1.1f, o2[4], o2[3], 80);
					if (o2[0] == -1)
					{
						alp = col.Graph.Easing(0, 255, o2[4], o2[3], 480-400);
						scale = col.Graph.Easing(1.1f, 0.5f, o2[4], o2[3], -80);
					}
					g.PushBlendMode(1,255,255,255,alp);
					g.PushMatrix(Matrix.Scale(scale, scale, 0,0));
					// The icon is taken from the candidate list by the record's list index o2[2].
					game.DataPack composeParts = (game.DataPack)arg.ElementAt(o2[2]);
					apdat_.DrawIcon(g, c[0], c[1], composeParts , 16+16+2);
					g.PopMatrix();
					g.PopBlendMode();
				}
			}

			y = GetBoxFooterY(area[8]);
			int offs = TYPE_PARTS_INFO;
			bool evol   = false;
			bool hasEvo = false;
			// The evolution badge shows while the grade is below its limit (for a car, only when
			// state_ is 0). hasEvo records whether evolution targets exist, and offs shifts the
			// command 5 pixels right.
			if (car != null && car.state_ == 0 && car.grade_ < car.GetGradeLimit())
			{
				evol = true;
				hasEvo = (car.GetEvolutionCars().Count > 0);
			}
			if (ps != null && ps.grade_ < ps.GetGradeLimit())
			{
				evol = true;
				hasEvo = (ps.GetEvolutionParts().Count > 0);
			}
			if (evol)
			{
				int x2 = area[9] + 6;
				int y2 = y+9;
				DrawPopupIcon(g, x2, y2, game.ui.PopupPanel.PopupType.Evolution, hasEvo, true, 0.5f);
				offs += 5;
			}

			g.SetColor(0, 0, 0);
			// With zero total cost, the command is drawn grey and gets no touch region, so
			// composing cannot start.
			if (costExchange == 0) { g.SetColor(128, 128, 128); }
			if (levelUpLock)
			{
				g.DrawString(LT("レベル上限に達しています"), 120, y+3, 2);
			}
			else
			{
				int[] comAria = DrawCommand(g, LT("合成を開始する"), offs, y+3, 2, focus_ == 1, 10, focus_ == 1);
				if (costExchange > 0)
				{
					GameView.AddTouch(g, 2, comAria[0], comAria[1], comAria[2], comAria[3], 1441793, TouchOption.Create(258).Keys(33554432));
				}
			}
		}

		//パーツの素材を選択する
		private void TYPE_COMPOSE_PARTS_SELECT_Draw(Graphics g)
		{
			// Each page of ary1_ is one window page, and page_ selects the current one.
			int[] area = DrawWindow(g, 218, 206, LT("改良するパーツの選択"), 8, 24, 21, 4, page_, ary1_.Size(), 0, 0);
			int x = area[9]+10, y = GetBoxHeaderY(area[6]);

			// Each page entry is an object[] holding a JInteger and the Vector of packs for that
			// page.
			object[] ary = (object[])ary1_.ElementAt(page_);
			DrawPartsTable(g, area, ((JInteger)ary[0]).IntValue(), (Vector)ary[1], tabs_[tab_]);
			Vector arg = (Vector)ary[1];


			x = area[9]+5;
			y = GetBoxFooterY(area[8]);
			// The footer describes the selected pack only when select_ is in range and the pack
			// yields a Parts.
			if (type_ == TYPE_COMPOSE_PARTS_SELECT && select_ >= 0 && select_ < arg.Size())
			{
				game.DataPack pack = (game.DataPack)arg.ElementAt(select_);
				game.Parts parts = pack.Get< game.Parts >();
				if (parts != null)
				{
					if (parts.HasLevel())
					{
						apdat_.DrawSebLevel(g, area[9], y+11, parts.GetRare(), 64);
						apdat_.DrawLevel(g, area[9]+18, y+11, parts, -1, 65);
						apdat_.resCom_.DrawSeb(g, area[9]+TYPE_TRAINING, y+1, TYPE_COMPOSE_MATERIAL);
						int fr_x = area[9]+TYPE_TRAINING+18;
						int to_x = area[7]-TYPE_RESEARCH_GROUP;
						apdat_.DrawSebGauge(g,
							fr_x, y, to_x - fr_x, 65,
							parts.exp_, parts.GetNextExp(), 0, 3);
						// A next-exp value of -1 hides the numeric text; the gauge is still drawn.
						if (parts.GetNextExp() != -1)
						{
							g.PushFont(10);
							g.SetColor(30,30,30);
							g.DrawString(""+parts.exp_+"/"+parts.GetNextExp(),    to_x+2, y+1);
							g.PopFont();
						}
					}
					else
					{
						g.SetColor(30,30,30);
						g.DrawString(LT("このパーツは合成出来ません"), 120, y, 2);
					}
				}
			}
		}

	}
}
