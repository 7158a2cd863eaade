/*
 * Draws the two kinds of banner panel, the lottery or sale "flier" and the activity image
 * carousel, and holds the per-type setup methods that fill list1_, list2_, ary1_, image arrays and
 * resources before a form of that type runs. DrawFlier and DrawActivity share one banner geometry,
 * 224 wide and centred on TYPE_PARTS_INFO, and both bob their page arrows with loopCounter_, which
 * Update advances every frame. Several setup methods create resources that Finish later releases:
 * movie_, apdat_.resSociety_, imgCircuits_ and resEvents_. DrawFlier sets read_ on a limited
 * lottery when it draws it, and Finish then uses that flag to clear the lottery's new_ mark.
 */
using System.Collections.Generic;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		/// <summary>
		/// Returns at once for null data or for a sale item (type 4) with saleNum_ at 0 or below.
		/// Type 17 draws a limited-lottery banner and type 4 draws a sale-item banner; any other
		/// type draws nothing and gets no banner touch.
		/// </summary>
		private void DrawFlier(bririlin.unity.ui.Graphics g, int y, game.DataPack data, int frame, List<game.DataPack> dataList = null)
		{
			if ((null == data))
			{
				return;
			}

			if ((data.type_ == 4) && (data.Get<data.ItemData>().saleNum_ <= 0))
			{
				return;
			}

			// The outline width is saved here and put back on the last line, and nothing returns
			// in between, so no path leaves the thinner outline set.
			var strokeWidth = bririlin.unity.ui.Graphics.GetOutlineWidth();
			bririlin.unity.ui.Graphics.SetOutlineWidth(0.5f);

			int range = 224;
			int height = TYPE_BUILD_INFO;
			int x = TYPE_PARTS_INFO - range / 2;
			int y2 = y;
			int x2 = x + TYPE_RESEARCH_GROUP;
			int y3 = y2 + height - 15;
			int x3 = x + TYPE_BUILD;
			int y4 = y2 + 18;
			int fontSize = 20;

			if ((data.type_ == 17))
			{
				var dat = data.Get<data.LimitedLotteryData>();
				// Setting read_ here means simply showing the banner counts as read, so Finish can
				// clear the lottery's new_ flag.
				dat.read_ = true;
				string text = string.Empty;
				var service = system.BririlinService.GetInstance();
				// Players with an even friend id see the movie banner at once. Everyone else sees
				// it once three days (259,200,000 ms) have passed since startDate_.
				bool b = (service.GetFriendIdInt() % 2) == 0;
				if ((main.AppData.GetTimeMillis() - dat.startDate_) >= (3 * 24 * 60 * 60 * 1000L)) b = true;
				// The movie is used only when the first banner is a car whose contents equal
				// TYPE_GARAGE and movieWait_ is 0 or below. When Draw reports true, movieWait_
				// becomes 1 and the static banner below takes over.
				if ((dat.banner_[0].type_ == 0) && ((int)(dat.banner_[0].contents_) == TYPE_GARAGE) && (movieWait_ <= 0) && b)
				{
					apdat_.resGame_.DrawSeb(g, x, y2, TYPE_SPONSOR_REWARDS, 2);
					var data2 = apdat_.carData_[(int)dat.banner_[0].contents_];
					text = data2.GetName(0);
					if ((movie_ == null))
					{
						// Created lazily on first draw; Finish disposes it and sets movie_ back to
						// null.
						movie_ = new game.Movie();
					}
					var b2 = movie_.Draw(g, x + 2 + 3, y2 + 9);
					if (b2)
					{
						movieWait_ = 1;
					}
					if (!data2.acquired_)
					{
						apdat_.DrawNew(g, x + 18, y2 + TYPE_LEVELUP_MACHINE_PARTS, 2, 1.005f);
					}
				}
				else
				{
					if ((dat.banner_[0].type_ == 0) && ((int)(dat.banner_[0].contents_) == TYPE_GARAGE))
					{
						// Counts movieWait_ up modulo TYPE_PARTS_INFO, so the static banner stays
						// up for one full cycle (1, 2, … back to 0) before the movie plays again.
						movieWait_ = (movieWait_ + 1) % TYPE_PARTS_INFO;
					}
					var texindex = (dat.banner_[0].type_ == 3) ? 1 : 0;
					apdat_.resGame_.DrawSeb(g, x, y2, TYPE_SPONSOR_REWARDS, texindex);
					var sx = x2;
					var sy = (y3 - TYPE_MEMBER_MENU);
					// Each banner entry is drawn at its own x_ and y_ offset: type 0 as a car,
					// type 3 as a chip model or item icon, type 2 as a balloon holding fukidashi_.
					// Car and item names are joined with tabs into text, the same tab form used
					// for the date arguments further down.
					for (int j = 0; j < dat.banner_.Length; j++)
					{
						var bner = dat.banner_[j];
						if ((bner.type_ == 0))
						{
							var carData2 = apdat_.carData_[(int)bner.contents_];
							var paint = new game.paint.PaintChara();
							if (bner.chara_ != -1)
							{
								paint = new game.paint.PaintChara(apdat_.characters_[bner.chara_], 5, -1, 0, -1);
							}
							// scale_ is a percentage that is then multiplied by 1.5, so a scale_
							// of 100 draws at 1.5 times size and 50 at 0.75 times.
							var scale = 1.5f * bner.scale_ / 100f;
							var paintX = x2 + bner.x_;
							var paintY = y3 + bner.y_;
							// Each push or begin is undone in reverse order before the next entry,
							// so one banner's scale does not carry over to the next.
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(scale, scale, 0f, 0f));
							g.BeginLocalCoordination(ref paintX, ref paintY);
							apdat_.DrawCar(g, paintX, paintY, new game.paint.PaintCar(carData2, 4, -1, -1, false, 0, 0, 0, 0), paint, 0, -1);
							if (!carData2.acquired_)
							{
								apdat_.DrawNew(g, paintX - 5, paintY, 2, 0.67f);
							}
							g.EndLocalCoordination();
							g.PopMatrix();
							if ((text.Length > 0))
							{
								text += "\t";
							}
							text += carData2.GetName(0);
						}
						else if ((bner.type_ == 3))
						{
							var itemData2 = apdat_.itemData_[(int)bner.contents_];
							data.ChipModel chipModel = null;
							if ((itemData2.category_ == 12))
							{
								chipModel = apdat_.chipModels_[itemData2.execsScript_[0][1]];
							}
							var scale = 1.5f * bner.scale_ / 100f;
							var paintX = x2 + bner.x_;
							var paintY = y3 + bner.y_;
							// Chip sizes are nudged by 8 pixels: 2x1 moves right, 1x2 moves left
							// and 1x1 moves up. Any other size keeps the plain offset.
							if ((chipModel != null))
							{
								if ((chipModel.GetWidthNum() == 2) && (chipModel.GetHeightNum() == 1))
								{
									paintX += 8;
								}
								if ((chipModel.GetWidthNum() == 1) && (chipModel.GetHeightNum() == 2))
								{
									paintX -= 8;
								}
								if ((chipModel.GetWidthNum() == 1) && (chipModel.GetHeightNum() == 1))
								{
									paintY -= 8;
								}
							}
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(scale, scale, 0f, 0f));
							g.PushMatrix(bririlin.unity.ui.Matrix.TranslateTemporary(-15f, -20f));
							g.BeginLocalCoordination(ref paintX, ref paintY);
							if ((chipModel != null))
							{
								apdat_.DrawChipModel(g, chipModel, paintX, paintY, false, chipModel.frame_, false, false);
							}
							else
							{
								apdat_.DrawIcon(g, paintX, paintY, itemData2, true, false);
							}
							g.EndLocalCoordination();
							g.PopMatrix();
							g.PopMatrix();
							// The new mark goes at the unscaled panel spot (x2 + 11, y3), not at
							// the chip's scaled position.
							if (((chipModel != null) && (chipModel.state_ == 0)))
							{
								apdat_.DrawNew(g, x2 + 11, y3, 2, 1f);
							}
							if ((text.Length > 0))
							{
								text += "\t";
							}
							text += itemData2.name_;
						}
						else
						{
							if ((bner.type_ == 2))
							{
								var b3 = new bririlin.unity.ui.Balloon(dat.fukidashi_, -15972869);
								b3.Scale = bner.scale_ / 100f;
								b3.Draw(g, sx + bner.x_, sy + bner.y_);
							}
						}
					}
					// Shows how many lots are left when max_ is set and the first banner is an
					// item. For example, max_ 10 and stock_ 7 shows 3; 0 or less shows the red
					// sold-out balloon.
					if (((dat.max_ != -1) && (dat.banner_[0].type_ == 3)))
					{
						var itemData3 = apdat_.itemData_[(int)dat.banner_[0].contents_];
						var n = dat.max_ - itemData3.stock_;
						bririlin.unity.ui.Balloon b4;
						if (n > 0)
						{
							b4 = new bririlin.unity.ui.Balloon(LT("", n), -15972869);
						}
						else
						{
							b4 = new bririlin.unity.ui.Balloon(LT("品切れ"), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
						}
						b4.Draw(g, sx + 11, sy + 6);
					}
				}
				// The default headline depends on the first banner's type; a non-empty text_
				// replaces it. The text is split on <br>, and only the first two pieces are ever
				// drawn.
				var text2 = LT("あの<0>が<br>期間限定で登場!!");
				if ((dat.banner_[0].type_ == 3))
				{
					text2 = LT("<0>が<br>お宝くじに登場!!");
				}
				if ((dat.text_.Length > 0))
				{
					text2 = dat.text_;
				}
				var texts = bririlin.unity.util.StringUtil.Split(text2, "<br>");
				if ((texts.Length == 1))
				{
					var text3 = LT(texts[0], text);
					g.PushFont(16);
					int z = fontSize - 16;
					int col = TYPE_LOGIN_BONUS;
					int col2 = TYPE_TALENT_MENU;
					// A single line is drawn twice, first in black one pixel lower as a shadow and
					// then in red.
					bririlin.unity.ui.TextLayout.Draw(g, text3, x3 + 2, y4 - 5 + 1, col, col2, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), z);
					bririlin.unity.ui.TextLayout.Draw(g, text3, x3 + 2, y4 - 5, col, col2, bririlin.unity.ui.Graphics.GetColorOfRGB(230, 0, 18), z);
					g.PopFont();
				}
				else
				{
					var text4 = LT(texts[0], text);
					var text5 = (1 < texts.Length) ? LT(texts[1], text) : null;
					// With two lines, each is drawn as a black shadow offset by 2 pixels and then
					// in bold red with a white outline, the second line one fontSize (20) lower.
					g.PushFont(16);
					g.SetColor(0, 0, 0);
					if ((text4 != null))
					{
						g.DrawString(text4, x3 + 2, y4 + 2);
					}
					if ((text5 != null))
					{
						g.DrawString(text5, x3 + 2, y4 + fontSize + 2);
					}
					g.SetColor(230, 0, 18);
					if ((text4 != null))
					{
						g.DrawStringBold(text4, x3, y4, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
					}
					if ((text5 != null))
					{
						g.DrawStringBold(text5, x3, y4 + fontSize, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
					}
					g.PopFont();
				}
				var date = apdat_.GetCalendar(dat.lastDate_, false);
				g.PushFont(9);
				g.SetColor(0, 0, 0);
				// The year, month and day from GetCalendar are tab-joined to fill placeholders
				// <0>, <1> and <2>.
				g.DrawStringBold(LT("抽選期間:<0>年<1>月<2>日まで", date[0] + "\t" + date[1] + "\t" + date[2]), x3 + 5, (y2 + height - 20), bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.PopFont();
				// The whole 224-wide panel becomes one touch area carrying the lottery's id_.
				surface.GameView.AddTouch(g, TYPE_SCRAP, x, y2, range, height, dat.id_, bririlin.unity.surface.TouchOption.Create(2048));
			}
			else
			{
				if ((data.type_ == 4))
				{
					var data2 = data.Get<data.ItemData>();
					apdat_.resGame_.DrawSeb(g, x, y2, TYPE_SPONSOR_REWARDS, 1);
					// Item 103 has its own layout of three fixed chip models. The text origin
					// moves 17 right and 4 down, and the line gap grows to 22.
					if ((data2.id_ == 103))
					{
						var centerX = x2 + 12;
						var centerY = y3 - 26;
						apdat_.DrawChipModel(g, apdat_.chipModels_[252], centerX - 22, centerY - 8, true, 0, true, true);
						apdat_.DrawChipModel(g, apdat_.chipModels_[253], centerX + 22, centerY - 8, true, 0, true, true);
						apdat_.DrawChipModel(g, apdat_.chipModels_[251], centerX, centerY + 6, true, 0, true, true);
						x3 += 17;
						y4 += 4;
						fontSize += 2;
						var text6 = LT("情熱のﾀﾞﾝｽ人形");
						var text7 = "NOW ON SALE!!";
						g.PushFont(16);
						g.SetColor(0, 0, 0);
						g.DrawString(text6, x3 + 2, y4 + 2);
						g.DrawString(text7, x3 + 2, y4 + fontSize + 2);
						g.SetColor(230, 0, 18);
						g.DrawStringBold(text6, x3, y4, bririlin.unity.ui.Graphics.GetColorOfRGB(250, 245, 143));
						g.DrawStringBold(text7, x3, y4 + fontSize, bririlin.unity.ui.Graphics.GetColorOfRGB(250, 245, 143));
						g.PopFont();

						g.PushFont(8);
						g.SetColor(0, 0, 0);
						g.DrawStringBold("※期限内", x + range - 8, y2 + height - 5, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), TYPE_DEVELOPED_PARTS);
						g.PopFont();
					}
					else
					{
						apdat_.resGame_.DrawSeb(g, x + 22, y2 + 17, TYPE_RIVALRACE_ENTRY);
						apdat_.resGame_.DrawSeb(g, x + 102, y2 + 10, TYPE_RIVALRACE_RESULT);
						// Japanese builds draw a half-scale image label; others draw a translated
						// text label with a grey shadow.
						if (Jp())
						{
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
							apdat_.resGame_.DrawSeb(g, x + TYPE_TRAINING, y2 + 19, TYPE_LICENSE_ACQUIRE);
							g.PopMatrix();
						}
						else
						{
							g.PushFont(18);
							var sx = x + TYPE_GROUPINFO;
							var sy = y2 - 2;
							var text8 = LT("限定１個！");
							g.SetColor(151, 151, 151);
							g.DrawText(text8, sx - 50, sy + 2, 100, 2);
							g.SetColor(255, 255, 150);
							g.DrawTextBold(text8, sx - 50, sy, 100, bririlin.unity.ui.Graphics.GetColorOfRGB(84, 8, 8), 2);
							g.PopFont();
						}

						var packs = data2.GetBillingGift();

						g.PushFont(9);
						g.SetColor(255, 255, 255);
						g.DrawString(data2.name_, x + 110, y2 + 14);
						// productId_ 32 shows a fixed note in place of the sale end date.
						if ((data2.productId_ == 32))
						{
							g.DrawString("※每月刷新一次", x + 210, y2 + 24, 4);
						}
						else
						{
							var date = apdat_.GetCalendar(data2.saleLastDate_, false);
							g.DrawString(LT("<0>年<1>月<2>日まで", date[0] + "\t" + date[1] + "\t" + date[2]), x + 210, y2 + 24, 4);
						}
						g.PopFont();
						// The shown value is the billing item's provision value, plus 400 when its
						// provision type is "bonus".
						var item = system.billing.MyBilling.GetInstance().GetItem(data2.productId_);
						var value = item.GetProvisionValue();
						if ((item.GetProvisionType() == "bonus"))
						{
							value += 400;
						}

						// With no gift packs, the value is drawn with a medal and the sale
						// caption. Otherwise the value goes on one row and each item gift below
						// it.
						if ((packs.Length == 0))
						{
							var value2 = LT("", value);
							var saleText = LT("８割引!!");
							x3 = x + range - TYPE_ENTRY_MENU;
							y4 = y2 + TYPE_TRAINING;
							g.PushFont(14);
							g.SetColor(148, 149, 143);
							g.DrawString(value2, x3 + 2, y4 + 2, 2);
							g.SetColor(0, 0, 0);
							g.DrawStringBold(value2, x3, y4, bririlin.unity.ui.Graphics.GetColorOfRGB(245, 245, 245), 2);
							g.PopFont();
							y4 = y2 + TYPE_SALE_CAR;
							apdat_.DrawMedal(g, x3 - TYPE_DUMMY5, y4 - 5, 0.9f);
							g.PushFont(22);
							g.SetColor(0, 0, 0);
							g.DrawString(saleText, x3 + 2, y4 + 2, 2);
							g.SetColor(230, 0, 18);
							g.DrawStringBold(saleText, x3, y4, bririlin.unity.ui.Graphics.GetColorOfRGB(250, 245, 143), 2);
							g.PopFont();
						}
						else
						{
							var value3 = LT("", value);
							x3 = x + range - TYPE_ENTRY_MENU - TYPE_SALE_CAR;
							y4 = y2 + TYPE_TRAINING + 2;
							var x4 = x3 + 20;
							// Text width runs from x4 to 15 pixels short of the right edge of the
							// game view.
							var width = view_.GetGameWidth() - 15 - x4;
							apdat_.DrawMedal(g, x3, y4 - 1, 0.5f);
							g.PushFont(14);
							g.SetColor(148, 149, 143);
							g.DrawText(value3, x4 + 2, y4 + 2, width, 0);
							g.SetColor(0, 0, 0);
							g.DrawTextBold(value3, x4, y4, width, bririlin.unity.ui.Graphics.GetColorOfRGB(245, 245, 245), 0);
							g.PopFont();
							y4 = y2 + TYPE_SALE_CAR + 4;
							// Only item packs (type 4) get a row, each 16 pixels below the last,
							// so three items sit at y4, y4 + 16 and y4 + 32. Other pack types are
							// skipped without leaving a gap.
							for (var i = 0; i < packs.Length; i++)
							{
								var pack = packs[i];
								if ((pack.type_ == 4))
								{
									var itemData = pack.Get<data.ItemData>();
									apdat_.DrawIcon(g, x3, y4 - 1, itemData, false, false);
									var text = itemData.name_;
									if ((pack.num_ > 1))
									{
										text = (text + string.Empty) + itemData.GetNumText(pack.num_);
									}
									g.PushFont(14);
									g.SetColor(148, 149, 143);
									g.DrawText(text, x4 + 2, y4 + 2, width);
									g.SetColor(0, 0, 0);
									g.DrawTextBold(text, x4, y4, width, bririlin.unity.ui.Graphics.GetColorOfRGB(245, 245, 245));
									g.PopFont();
									y4 += 16;
								}
							}
						}
					}
					surface.GameView.AddTouch(g, TYPE_MEMBER, x, y2, range, height, data2.id_, bririlin.unity.surface.TouchOption.Create(2048));
				}
			}
			// Page arrows appear only when data is in dataList and the list holds more than one
			// banner.
			if ((dataList != null))
			{
				var index = dataList.IndexOf(data);
				if ((index != -1))
				{
					if ((dataList.Count > 1))
					{
						// loopCounter_ % 20 / 5 steps through 0 to 3 every five frames. The left
						// arrow drifts left and the right arrow drifts right by that amount,
						// giving a small pulse.
						surface.GameView.AddTouch(g, 24, x - 10 + 10 - loopCounter_ % 20 / 5, y2 + TYPE_TRAINING, apdat_.resCom_.seb[5], 3, 26);
						surface.GameView.AddTouch(g, 25, x + 10 + range - 14 + loopCounter_ % 20 / 5, y2 + TYPE_TRAINING, apdat_.resCom_.seb[5], 1, 27);
					}
				}
			}
			bririlin.unity.ui.Graphics.SetOutlineWidth(strokeWidth);
		}

		/// <summary>
		/// Uses the same banner geometry as DrawFlier. Returns without drawing when
		/// TYPE_ACTIVITY_Init kept no images.
		/// </summary>
		private void DrawActivity(bririlin.unity.ui.Graphics g, int y)
		{
			if (activity_Imgs == null || activity_Imgs.Length == 0)
			{
				return;
			}

			int range = 224;
			int height = TYPE_BUILD_INFO;
			int x = TYPE_PARTS_INFO - range / 2;
			int y2 = y;

			// An index outside the array is reset to 0, so code that steps activity_Index past the
			// last image wraps to the first.
			if (activity_Index < 0 || activity_Index >= activity_Imgs.Length)
			{
				activity_Index = 0;
			}
			bririlin.unity.ui.Image image = activity_Imgs[activity_Index];

			g.DrawScaledImage(image, x, y2, 224, 64, 0, 0, 260, TYPE_DUMMY2);
			// The touch carries the Event_Value that TYPE_ACTIVITY_Init stored on this image.
			surface.GameView.AddTouch(g, TYPE_ENTRY_MENU, x, y2, range, height, image.Event_Value, bririlin.unity.surface.TouchOption.Create(2048));
			if ((activity_Imgs.Length > 1))
			{
				surface.GameView.AddTouch(g, 24, x - 10 + 10 - loopCounter_ % 20 / 5, y2 + TYPE_TRAINING, apdat_.resCom_.seb[5], 3, 26);
				surface.GameView.AddTouch(g, 25, x + 10 + range - 14 + loopCounter_ % 20 / 5, y2 + TYPE_TRAINING, apdat_.resCom_.seb[5], 1, 27);
			}
		}

		/// <summary>
		/// Draws a grid of row by column cells, each 18 high. Column i is widths[i] wide; y2 is the
		/// running x offset. Neighbouring cells are pulled back one pixel so they share borders.
		/// With widths {40, 60}, column 1 starts at x + 39, and row j starts at y + 17j. A
		/// columnColors entry of -1 leaves that column unfilled; otherwise the cell is filled one
		/// pixel inside its border.
		/// </summary>
		private void DrawTable(bririlin.unity.ui.Graphics g, int x, int y, int row, int column, int[] widths, int[] columnColors, int lineColor)
		{
			var height = 18;
			var y2 = 0;
			for (int i = 0; i < column; i++)
			{
				for (int j = 0; j < row; j++)
				{
					g.SetColor(lineColor);
					g.DrawRect2(x + y2 - i, y + j * height - j, widths[i], height);
					if ((columnColors[i] != -1))
					{
						g.SetColor(columnColors[i]);
						g.FillRect(x + y2 + 1 - i, y + j * height + 1 - j, widths[i] - 2, height - 2);
					}
				}
				y2 += widths[i];
			}
		}

		/// <summary>
		/// Same grid with the default line colour.
		/// </summary>
		private void DrawTable(bririlin.unity.ui.Graphics g, int x, int y, int row, int column, int[] widths, int[] columnColors)
		{
			DrawTable(g, x, y, row, column, widths, columnColors, bririlin.unity.ui.Graphics.GetColorOfRGB(250, 220, 140));
		}

		/// <summary>
		/// Returns one pair per group: index 0 counts assigned characters with flag 4, and index 1
		/// counts those without it. list2_[i] is the group for character list1_[i], and -1 means
		/// unassigned and is skipped. The array is cached and reused on every call, so a caller's
		/// earlier result is overwritten by the next call.
		/// </summary>
		private int[][] GetGroupAssignInfo()
		{
			if ((GetGroupAssignInfo_tmp == null))
			{
				GetGroupAssignInfo_tmp = new int[apdat_.groups_.Length][];
				for (int i = 0; i < GetGroupAssignInfo_tmp.Length; i++)
				{
					GetGroupAssignInfo_tmp[i] = new int[2];
				}
			}
			// The cached array is reset with ArrayInit before counting, because its counts would
			// otherwise carry over from the previous call.
			main.Util.ArrayInit(GetGroupAssignInfo_tmp, 0);
			var builder = GetGroupAssignInfo_tmp;
			for (int i = 0; i < list2_.Length; i++)
			{
				if ((list2_[i] == -1))
				{
					continue;
				}
				var index = list2_[i];
				var chara = apdat_.characters_[list1_[i]];
				if (chara.Check(4L))
				{
					builder[index][0]++;
				}
				else
				{
					builder[index][1]++;
				}
			}
			return builder;
		}

		private void TYPE_CHINDON_Init()
		{
			// The chindon form runs through a Process built from its init, per-frame and draw
			// methods.
			process_ = new Process(InitChindon, ProChindon, DrawChindon);
		}

		private void TYPE_ACTIVITY_Init()
		{
			ImgIndexs = null;
			activity_Imgs = null;
			activity_Index = 0;

			ImgIndexs = new List<Activity_Image>();

			// Event value 100 is the ad entry, added only when ADMOB_ENABLE; its image index
			// depends on isHW or isOPPO. Event 101 is added only for non-VIP players.
			if (GameDefines.ADMOB_ENABLE)
			{
				ImgIndexs.Add(new Activity_Image((main.AppData.isHW || main.AppData.isOPPO) ? 188 : TYPE_CAREER_EXEC, 100));
			}
			if(!GameDefines.IsVIP) ImgIndexs.Add(new Activity_Image(182, 101));
			activity_Imgs = new bririlin.unity.ui.Image[ImgIndexs.Count];

			int j = 0;
			foreach (Activity_Image imgindex in ImgIndexs)
			{
				int i = imgindex.image_Index;

				// Entries whose image is missing are skipped, and the array is shrunk to the count
				// kept, so activity_Imgs may end up empty.
				if ((apdat_.resGame_.img[i] != null) && (i >= 0) && (i < apdat_.resGame_.img.Length))
				{
					activity_Imgs[j] = apdat_.resGame_.img[i];
					activity_Imgs[j].Event_Value = imgindex.eventValue;
					j++;
				}
			}
			System.Array.Resize(ref activity_Imgs, j);
		}

		private void TYPE_MARKET_RIREKI_Init()
		{
			var myCoin = system.coin.MyCoin.GetInstance();
			var billing = system.billing.MyBilling.GetInstance();
			var coinList = myCoin.GetCoinList();
			// Coins with ItemId -1 are left out. For each kept coin, Num is added to value1_ and
			// its billing provision value to value2_, on top of whatever those fields held before.
			ary1_ = new java.util.Vector();
			for (int i = 0; i < coinList.Count; i++)
			{
				var set = coinList[i];
				if ((int)set.ItemId == -1)
				{
					continue;
				}
				var coinItem = billing.GetItem((int)set.ItemId);
				value1_ += (int)set.Num;
				value2_ += coinItem.GetProvisionValue();
				ary1_.Add(coinList[i]);
			}
		}

		private static void TYPE_BUY_BILLING_ITEM_Init()
		{
			var service = system.BririlinService.GetInstance();
			var billing = system.billing.MyBilling.GetInstance();
		}

		private void TYPE_BILLING_ERR_Init()
		{
			string text;
			// APPLI_TYPE 0 joins three translated notices with newlines; other app types use one
			// combined notice.
			if ((bririlin.common.cfg.Config.APPLI_TYPE == 0))
			{
				text = LT("通信を許可し電波を確認して再起動してください。") + "\n" + LT("おまかせロック等をご利用の方は解除をご確認ください。") + "\n" + LT("ｷｯｽﾞiﾓｰﾄﾞﾌｨﾙﾀ設定中は一部機能がご利用頂けません。");
			}
			else
			{
				text = system.BririlinText.LT("通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。");
			}
			// The text is laid out in a 166 by 124 box with 6 pixels between lines.
			textLay_ = new bririlin.unity.ui.TextLayout();
			textLay_.SetSize(166f, 124f);
			textLay_.SetLineSpace(6);
			textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			textLay_.SetText(text);
			textLay_.Flush();
		}

		/// <summary>
		/// Builds the policy page address from a debug or release base, an iPhone path for platform
		/// 3 or an Android path otherwise, a Japanese or English folder, and the Config.PID file
		/// name. If the browser cannot open, an error dialog is pushed; this form is popped either
		/// way.
		/// </summary>
		private bool TYPE_MARKET_NOTES_Init()
		{
			string str = bririlin.common.cfg.Config.DEBUG ? "http://test.portal.example/" : "http://portal.example/";
			if ((main.AppData.GetPlatform() == 3))
			{
				str = bririlin.unity.util.Language.Japanese() ? (str + "iphone/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html") : (str + "iphone/en/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html");
			}
			else
			{
				str = bririlin.unity.util.Language.Japanese() ? (str + "android/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html") : (str + "android/en/policy/app_gm" + bririlin.common.cfg.Config.PID + "_kiyaku.html");
			}
			if (!bririlin.unity.ui.Canvas.OpenBrowser(str))
			{
				Push(MakeDialog(system.BririlinText.LT("通信に失敗しました")));
			}
			return Pop();
		}

		private void TYPE_BOX_OPEN_Init()
		{
			apdat_.PlayJingle(5, 20);
		}
		/// <summary>
		/// 新しい企画に突入する場合の初期化
		/// </summary>
		private void TYPE_NEW_ENTRY_Init()
		{
			// The circuit chart is kept as a one-by-one imgCircuits_, which Finish disposes
			// because refImgCircuits_ is not set here. jingle_ 5 is played once by Update and then
			// cleared.
			circuit_ = entry_.GetCircuit(-1);
			imgCircuits_ = new bririlin.unity.ui.Image[1][];
			imgCircuits_[0] = new bririlin.unity.ui.Image[] { circuit_.GetChart(false) };
			resEvents_ = new bririlin.unity.ui.ResourceManager[6];
			eventIds_ = new int[] { 2 };
			SetEvent(0);
			jingle_ = 5;
			GetDefaultCarDriver(out car_, out chara_);
		}
		/// <summary>
		/// 選択登録画面を開く時の初期化
		/// </summary>
		private void TYPE_FRIENDAUB_EDIT_Init()
		{
			// list1_ holds the indexes of non-null bonus entries. list2_ copies one saved value
			// per aub item from save slots starting at 101, and flist1_ holds each bonus value at
			// its own index.
			apdat_.ClearTouchGuide(23);
			var vec = new java.util.Vector();
			for (int i = 0; i < apdat_.aubBonusData_.Length; i++)
			{
				if (apdat_.aubBonusData_[i] != null)
				{
					vec.Add(new java.lang.JInteger(i));
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(vec);
			list2_ = new int[apdat_.aubItemData_.Length];
			for (int i = 0; i < list2_.Length; i++)
			{
				list2_[i] = apdat_.save_.ints[101 + i];
			}
			flist1_ = new float[apdat_.aubBonusData_.Length];
			for (int i = 0; i < apdat_.aubBonusData_.Length; i++)
			{
				if (apdat_.aubBonusData_[i] != null)
				{
					flist1_[i] = apdat_.aubBonusData_[i].GetValue();
				}
			}
			selects_ = new int[2];
			ary1_ = new java.util.Vector();
			// Event 418 runs only the first time this screen opens.
			if (!apdat_.CheckAlreadyEvent(418))
			{
				apdat_.ExecEvent(418, null, null);
			}
		}
		/// <summary>
		/// 取得演出の初期化
		/// </summary>
		private void TYPE_FRIENDAUB_GET_Init()
		{
			resEvents_ = new bririlin.unity.ui.ResourceManager[6];
			eventIds_ = new int[] { 2 };
			SetEvent(0);
			jingle_ = 5;
		}
		private void TYPE_LICENSE_ACQUIRE_Init()
		{
			// License flag 2 picks the img0.inf layout and otherwise img1.inf; both load the same
			// record. Finish disposes resSociety_ for this form type.
			if ((license_.Check(2L)))
			{
				apdat_.resSociety_ = new bririlin.unity.ui.ResourceManager("img0.inf", null, null, null, null, null, null).SetRecordNameBits(0);
				apdat_.resSociety_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 28), 3);
			}
			else
			{
				apdat_.resSociety_ = new bririlin.unity.ui.ResourceManager("img1.inf", null, null, null, null, null, null).SetRecordNameBits(0);
				apdat_.resSociety_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 28), 3);
			}
			apdat_.PlayJingle(5, 20);
		}

		private void TYPE_USE_CHARA_TOOL_Init()
		{
			var vec = new java.util.Vector();
			foreach (var useItemData in apdat_.useItemData_)
			{
				if ((null == useItemData))
				{
					continue;
				}
				// Use type 0 items are always offered; type 2 only when the character has flag 4.
				// Items out of stock are left out.
				if (((useItemData.useType_ == 0)) || (((useItemData.useType_ == 2) && (chara_.Check(4L)))))
				{
					if ((useItemData.GetStock() > 0))
					{
						vec.Add(new java.lang.JInteger(useItemData.id_));
					}
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(vec);
			// list1_ holds use-item ids, and these index itemData_ directly for the current page.
			itemData_ = apdat_.itemData_[list1_[page_]];
		}

		private void TYPE_TECH_UPGRADE_Init()
		{
			var vec = new java.util.Vector();
			foreach (var technologyData in apdat_.technologyData_)
			{
				// Only technologies below their level limit are listed. page_ is set to
				// technology_'s position in the list so the screen opens on it.
				if ((technologyData != null) && (technologyData.level_ < technologyData.GetLevelLimit(null)))
				{
					vec.Add(new java.lang.JInteger(technologyData.id_));
					if ((technology_ == technologyData))
					{
						page_ = (vec.Size() - 1);
					}
				}
			}
			list1_ = main.Util.IntegerVectorToIntAry(vec);
		}

		private void TYPE_BUILD_UPGRADE_Init()
		{
			// Lists what the next level unlocks; a building at level 2 shows what becomes
			// available at level 3. Each entry is {0, DataPack, message}.
			int level = building_.level_ + 1;
			ary1_ = new java.util.Vector();
			// Building 204 lists technologies whose laboLevels_ has a value other than -1 for the
			// next level; state_ 0 picks the first message.
			if ((building_.model_.id_ == 204))
			{
				foreach (var technologyData in apdat_.technologyData_)
				{
					if ((null == technologyData))
					{
						continue;
					}
					if ((level < technologyData.laboLevels_.Length) && (technologyData.laboLevels_[level] != -1))
					{
						if ((technologyData.state_ == 0))
						{
							ary1_.Add(new object[]{ 0, new game.DataPack(technologyData), LT("<co=60,100,200><0></co>のﾃｸﾉﾛｼﾞｰが進化可能", technologyData.name_ + "\t" + technologyData.laboLevels_[level]) });
						}
						else
						{
							ary1_.Add(new object[]{ 0, new game.DataPack(technologyData), LT("<co=60,100,200><0></co>を<co=60,100,200>Lv.<1></co>へ進化可能", technologyData.name_ + "\t" + technologyData.laboLevels_[level]) });
						}
					}
				}
			}
			if ((building_.model_.id_ == 208))
			{
				foreach (var itemData in apdat_.itemData_)
				{
					if ((null == itemData))
					{
						continue;
					}
					// Building 208 lists items with state_ 0 whose gymLevel_ equals the next
					// level.
					if ((itemData.state_ == 0) && (itemData.gymLevel_ == level))
					{
						ary1_.Add(new object[]{ 0, new game.DataPack(itemData), LT("<co=60,100,200><0></co>が研究可能", itemData.name_) });
					}
				}
			}
			if ((building_.model_.id_ == 221))
			{
				foreach (var sponsorData in apdat_.sponsorData_)
				{
					// Building 221 lists sponsors whose officeLevel_ equals the next level.
					if (sponsorData != null && sponsorData.officeLevel_ == level)
					{
						ary1_.Add(new object[] { 0, new game.DataPack(sponsorData), LT("<co=60,100,200><0></co>と契約可能", sponsorData.name_) });
					}
				}
			}
		}
	}

}
