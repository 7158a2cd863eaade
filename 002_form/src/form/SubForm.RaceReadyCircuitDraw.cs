/*
 * Draws two SubForm screens. The first is the race-ready screen, where each entry slot pairs a
 * driver group with a garage car and shows its stats, nitro, fuel cost and touch regions, above a
 * strip comparing the fuel held with the fuel needed. The second is a circuit information panel
 * with prize, best time, conditions, lap data and a scaled course chart. Both lay out from the int
 * array DrawWindow returns, whose entries 9, 6, 7 and 8 are used as the left, top, right and
 * bottom edges. Touch regions carry base ids ORed with slot or row indexes so input handling can
 * tell the slots apart.
 */
using game;
using main;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using System;
using System.Runtime.CompilerServices;
using bririlin.unity.surface;
using System.Collections.Generic;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		/// <summary>
		/// Each qlist1_ row holds a groups_ index and a garage car id, with -1 meaning empty; the
		/// window's size, the title and the start command all depend on these rows.
		/// </summary>
		private void TYPE_RACE_READY_Draw(Graphics g)
		{
			data.EntryData entryData = this.entry_;
			data.CircuitData circuitData = this.circuit_;
			data.TeamData teamData = this.apdat_.teamData_[0];
			// Each slot takes 62 px, with 5 px between slots, plus 70 for the header and 24 for
			// the fuel strip; two slots give 70 + 124 + 24 + 5 = 223.
			int height = 70 + this.qlist1_.Length * 62 + 24 + (this.qlist1_.Length - 1) * 5;
			String name = circuitData.name_;
			// Entry types 1 and 7 step through a list of circuits, so the title names the round;
			// other types use the entry's own name.
			if (this.entry_.type_ == 1 || this.entry_.type_ == 7)
			{
				if (entryData.nextCircuit_ == entryData.circuits_.Length - 1)
				{
					name = MyFormBase.LT("最終戦", name);
				}
				else
				{
					// Integer addition runs before string concatenation, so nextCircuit_ 2 yields
					// "3\t" plus the name, and the tab-separated parts fill <0> and <1>.
					name = MyFormBase.LT("第<0>戦 <1>", entryData.nextCircuit_ + 1 + "\t" + name);
				}
			}
			else
			{
				name = this.entry_.GetName(false, -1);
			}
			string title = MyFormBase.LT("<0>に出発");
			if (this.type_ == 111)
			{
				title = MyFormBase.LT("出場者の登録");
			}
			if (this.type_ == 132)
			{
				title = MyFormBase.LT("レースのやり直し");
			}
			int offsetY = 0;
			// The default title's <0> is filled with the name here; the titles for types 111 and
			// 132 have no placeholder.
			int[] window = this.DrawWindow(g, 218, height, MyFormBase.LT(title, name), 8, 24, 21, 0);
			int topBoxTop = window[6];
			// The window's bottom 24 px become a second box for the fuel summary and command,
			// separate from the slot list above.
			int topBoxBottom = window[8] - 24;
			int bottomBoxTop = topBoxBottom;
			int bottomBoxBottom = window[8];
			this.apdat_.DrawBox(g, window[9], topBoxTop, window[7], topBoxBottom);
			this.apdat_.DrawBox(g, window[9], bottomBoxTop, window[7], bottomBoxBottom);
			// The bottom edge is narrowed to the upper box while slots are drawn, and restored at
			// the end for the fuel strip.
			window[8] = topBoxBottom;
			int leftX = window[9] + 10;
			int boxHeaderY = GetBoxHeaderY(window[6]);
			int columnX = leftX + 60;
			string[] headers = new string[]
			{
				data.CarData.SPECKNAMES[1],
				data.CarData.SPECKNAMES[2],
				data.CarData.SPECKNAMES[3],
				MyFormBase.LT("路面")
			};
			Font font = g.GetFont(null);
			int size = font.GetSize();
			for (int i = 0; i < headers.Length; i++)
			{
				// The span from columnX + 5 to the right edge is cut into equal parts, one per
				// header, and each label is centred in its part; the stat values later use the
				// same division, so they line up under these labels.
				int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(columnX + 5, window[7] + 3, 0, i, headers.Length, true);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(headers[i], evenlyDivisionArea[0] + (evenlyDivisionArea[1] - evenlyDivisionArea[0]) / 2, boxHeaderY, 2);
			}
			int firstSelection = this.list1_[0];
			int cursor = this.list1_[1];
			// boxHeaderY now serves as a running y cursor that each slot moves down.
			boxHeaderY = window[6] + 6;
			// Keeps the refill balloon to at most one slot per frame.
			bool balloonShown = false;
			for (int j = 0; j < this.qlist1_.Length; j++)
			{
				Group group = null;
				Car car = null;
				if (this.qlist1_[j][0] != -1)
				{
					group = this.apdat_.groups_[this.qlist1_[j][0]];
				}
				if (this.qlist1_[j][1] != -1)
				{
					car = this.apdat_.SearchGarage(this.qlist1_[j][1]);
				}
				int driverId = -1;
				if (group != null)
				{
					driverId = group.GetDriverId();
				}
				int centerX = leftX + (columnX - 5 - leftX) / 2;
				if (car != null)
				{
					game.paint.PaintChara paintChara = new game.paint.PaintChara();
					if (driverId != -1)
					{
						paintChara = new game.paint.PaintChara(this.apdat_.characters_[driverId], -1, -1, 0, -1);
					}
					int carX = centerX - 1;
					int carY = boxHeaderY + 32 + 10;
					int nitroX = window[9] + 6 + 1;
					this.apdat_.DrawDuraCircle(g, carX, carY, car.durability_, car.GetSpeck(0, true, true), 1f);
					int nitroRight = this.DrawNitroButton(g, nitroX - 10, boxHeaderY + 1 - 1, car);
					// The hint needs save flag 138 set to 1, nitro in stock and a car below its
					// nitro maximum; loopCounter_ / 4 % 2 bobs it by 1 px every four frames.
					if (this.apdat_.save_.ints[138] == 1 && !balloonShown && this.apdat_.GetNitro() > 0 && car.nitro_ < car.GetNitroMax())
					{
						new Balloon(MyFormBase.LT("ﾀｯﾁで補充"), -15972869).Draw(g, nitroX - 10 + (nitroRight - (nitroX - 10)) / 2 - 2, boxHeaderY - this.loopCounter_ / 4 % 2);
						balloonShown = true;
					}
					if (this.apdat_.Check(1048576))
					{
						this.apdat_.DrawCarKers(g, columnX - 18, boxHeaderY - 1, car, car.kers_, 0f, 0, 0.47f, 0);
					}
					this.apdat_.DrawCar(g, carX, carY, new game.paint.PaintCar(car, 4, 0, 0, 0).SetLoop(this.loopCounter_), paintChara, 0, -1);
					if (!this.view_.IsTouch())
					{
						this.DrawEntryEstimate(g, carX, carY - 25, entryData, this.team_, group, car, true, true);
					}
					int fuelY = boxHeaderY + 60;
					// Type 111 passes -1 as the circuit index, so its fuel cost is not tied to the
					// next circuit.
					int circuitIndex = (type_ == 111) ? -1 : entryData.nextCircuit_;
					int fuelCost = entryData.GetFuelCost(circuitIndex, car);
					apdat_.DrawNumFuel(g, fuelCost, columnX - 5, fuelY, apdat_.itemData_[3], 68);
				}
				else if (driverId != -1)
				{
					this.apdat_.DrawChara(g, centerX, boxHeaderY + 48 + 8, 1, this.apdat_.GetBodyFrame(1, this.loopCounter_), this.apdat_.characters_[driverId], 8, -1);
				}
				// The base id's low 16 bits are zero, so ORing in j keeps the slot index readable
				// from the touch id.
				surface.GameView.AddTouch(g, 3, leftX - 7, boxHeaderY + 15, columnX - leftX + 5, 40, 1376256 | j, TouchOption.Create(2048).Keys(67108864).Margin(5, 5, 5, 5));
				if (car == null && driverId == -1)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("<0>台目の出場枠", j + 1), columnX + (window[7] - columnX) / 2, boxHeaderY, 2);
				}
				else
				{
					// The fourth stat id is 22 plus the current road index, so the last column
					// shows the car's fit for this road as a rank icon and not a number.
					int[] speckIds = new int[]
					{
						1,
						2,
						3,
						22 + entryData.GetRoad(-1)
					};
					if (car != null)
					{
						// headers and speckIds both have four entries, so either length gives the
						// same column division.
						for (int k = 0; k < headers.Length; k++)
						{
							int[] area = this.apdat_.GetEvenlyDivisionArea(columnX + 5, window[7] + 3, 0, k, speckIds.Length, true);
							if (k <= 2)
							{
								this.apdat_.DrawNumImage(g, 23, car.GetSpeck(speckIds[k], true, true), area[0] + (area[1] - area[0]) / 2, boxHeaderY, 0, 2);
							}
							else
							{
								int compatiRank = this.apdat_.GetCompatiRank(car.GetSpeck(speckIds[k], true, true));
								this.apdat_.resCom_.DrawSeb(g, area[0] + (area[1] - area[0]) / 2 - 7, boxHeaderY - 3, 43, compatiRank);
							}
						}
					}
				}
				// Moves below the stat row, draws a separator under it and starts the driver and
				// car rows.
				boxHeaderY += 20;
				g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
				g.DrawLine(columnX, boxHeaderY - 5, window[7] - 3, boxHeaderY - 5, 1f);
				boxHeaderY += 2;
				// centerX is reused here as the midpoint of the right-hand area; the rows below do
				// not read it.
				centerX = columnX + 5 + 24 - 5;
				centerX += (window[7] - 5 - centerX) / 2;
				for (int l = 0; l < 2; l++)
				{
					bool hilight = cursor / 2 == j && cursor % 2 == l;
					string label = string.Empty;
					bool hasLabel = false;
					if (this.qlist1_[j][l] != -1)
					{
						if (l == 0 && group != null)
						{
							label = group.GetDriver().name_;
							hasLabel = true;
						}
						else if (l == 1 && car != null)
						{
							label = car.name_;
							hasLabel = true;
						}
					}
					// The low bits hold l + j * 2, one id per row; for slot 1's car row this gives
					// 786432 | 3.
					int touchId = 786432 | (l + j * 2);
					int slotX = columnX + 10;
					int slotY = boxHeaderY;
					int slotWidth = window[7] - 10 - slotX;
					int slotHeight = 18;
					// The driver row is raised 2 px and the car row 1 px so both fit the fixed 20
					// px row pitch.
					if (l == 0)
					{
						slotY -= 2;
					}
					else
					{
						slotY--;
					}
					this.apdat_.DrawSeb3Piece(g, this.apdat_.resCom_, slotX, slotY, 180, l * 3, slotWidth, 0);
					int textX = slotX + 5;
					if (l == 0 && group != null)
					{
						this.apdat_.DrawChara(g, textX + 8, slotY + 16, 0, 2, group.GetDriver(), 0, -1);
					}
					else if (l == 1 && car != null)
					{
						this.apdat_.DrawIcon(g, textX, slotY, car, true);
					}
					textX += 20;
					g.SetColor(30, 30, 30);
					if (hasLabel)
					{
						// Width is limited so a long name stops 2 px before the slot's right edge.
						g.DrawText(label, textX, slotY + 3, slotX + slotWidth - 2 - textX, 0);
					}
					surface.GameView.AddTouch(g, 2, slotX, slotY, slotWidth, slotHeight, touchId);
					if (this.qlist1_[j][l] == -1)
					{
						g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					}
					boxHeaderY += 20;
				}
				g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
				g.DrawLine(window[9] + 2, boxHeaderY, window[7] - 3, boxHeaderY, 1f);
				// Adds the 5 px gap only between slots, matching the (Length - 1) * 5 term in the
				// height.
				if (j != this.qlist1_.Length - 1)
				{
					boxHeaderY += 5;
				}
			}
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			// The column divider runs from the box top to the y reached after the last slot.
			g.DrawLine(columnX, window[6] + 2, columnX, boxHeaderY, 1f);
			// Switches the edges to the lower box for the fuel strip and command.
			window[6] = bottomBoxTop;
			window[8] = bottomBoxBottom;
			boxHeaderY = window[6] + 6;
			this.apdat_.resGame_.DrawSeb(g, window[9] + 10, boxHeaderY - 2, 47);
			string costLabel = MyFormBase.LT("消費");
			int nextCircuit = entryData.nextCircuit_;
			g.SetColor(60, 100, 200);
			g.DrawString(costLabel, window[9] + 25, boxHeaderY);
			int entryFuelCost = this.GetEntryFuelCost();
			// In the USA layout the strip reads "stock / cost" with the stock in converted units;
			// otherwise it reads "cost / stock". Both parts turn red when the stock is below the
			// cost.
			if (bririlin.unity.util.Language.IsUSA())
			{
				string fuelSuffix = " / " + data.CarData.GetSpeckText(7, entryFuelCost, true, true);
				g.SetColor(30, 30, 30);
				if (this.apdat_.GetFuel() < entryFuelCost)
				{
					g.SetColor(255, 0, 0);
				}
				// Both strings are right-aligned: the suffix is drawn flush with the right margin,
				// and the number is placed one suffix width to its left.
				g.DrawString(fuelSuffix, window[7] - 10, boxHeaderY, 4);
				g.SetColor(0, 0, 255);
				if (this.apdat_.GetFuel() < entryFuelCost)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(MyFormBase.Comma(main.AppData.ChangeMeasurementSystem(this.apdat_.GetFuel(), apdat_.itemData_[3].unit_)), window[7] - 10 - g.StringWidth(fuelSuffix), boxHeaderY, 4);
			}
			else
			{
				string fuelSuffix = " / " + data.CarData.GetSpeckText(7, this.apdat_.GetFuel(), true, true);
				g.SetColor(0, 0, 255);
				if (this.apdat_.GetFuel() < entryFuelCost)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(fuelSuffix, window[7] - 10, boxHeaderY, 4);
				g.SetColor(30, 30, 30);
				if (this.apdat_.GetFuel() < entryFuelCost)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(MyFormBase.Comma(main.AppData.ChangeMeasurementSystem(entryFuelCost, apdat_.itemData_[3].unit_)), window[7] - 10 - g.StringWidth(fuelSuffix), boxHeaderY, 4);
			}
			// When fuel runs short, a touchable resident character appears; while pressed it is
			// drawn under a blend mode, and each PushBlendMode is paired with a PopBlendMode.
			if (this.apdat_.GetFuel() < this.GetEntryFuelCost())
			{
				int residentX = window[9] + 7;
				int residentY = boxHeaderY + 17;
				int residentTouchId = 1310720;
				bool residentPressed = this.view_.CheckTouch(3, residentTouchId);
				if (residentPressed)
				{
					g.PushBlendMode(1, 255, 255, 255, 128);
				}
				this.apdat_.DrawResident(g, residentX, residentY, 1, 1, apdat_.characters_[0]);
				if (residentPressed)
				{
					g.PopBlendMode();
				}
				// The touch margin of 15 on each side widens the 20 by 20 px hit area well past
				// the sprite.
				surface.GameView.AddTouch(g, 3, residentX - 10, residentY - 20, 20, 20, residentTouchId, TouchOption.Create().Keys(33554432).Margin(15, 15, 15, 15));
				if (!residentPressed)
				{
					int localX = residentX;
					// The hint bubble bobs by 1 px every ten frames and is hidden while the
					// character is pressed.
					int localY = residentY - 16 - this.loopCounter_ / 10 % 2;
					// The bubble is drawn at 0.67 scale in local coordinates; EndLocalCoordination
					// and PopMatrix must follow in reverse order to restore the transform.
					g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
					g.BeginLocalCoordination(ref localX, ref localY);
					string hint = MyFormBase.LT("私をタッチ");
					int hintWidth = g.StringWidth(hint);
					this.apdat_.DrawFukidashiWindow(g, localX, localY, hintWidth - 2, true);
					localX -= hintWidth / 2;
					localY -= 15;
					g.SetColor(208, 214, 192);
					g.DrawString(hint, localX, localY + 1);
					g.SetColor(255, 75, 55);
					g.DrawString(hint, localX, localY);
					g.EndLocalCoordination();
					g.PopMatrix();
				}
			}
			boxHeaderY = GetBoxFooterY(window[8]);
			int commandX = 120;
			// The extra button appears only if any building of model 216 or 217 exists, and then
			// the start command moves 10 px right to make room.
			if (this.apdat_.mapFactory_.modelBuildings_[216].Count > 0 || this.apdat_.mapFactory_.modelBuildings_[217].Count > 0)
			{
				int buttonWidth = 50;
				int buttonHeight = 25;
				int buttonX = window[9] - 7;
				int buttonY = window[8] + 1;
				bool buttonPressed = this.view_.CheckTouch(55);
				// Frames 0 to 2 draw the normal button and 3 to 5 the pressed one, each as left
				// cap, repeated middle and right cap.
				int buttonFrame = buttonPressed ? 3 : 0;
				int localX = buttonX;
				int localY = buttonY;
				// At 0.36 scale the local width buttonWidth * 2 = 100 spans about 36 screen px.
				g.PushMatrix(Matrix.ScaleTemporary(0.36f, 0.36f, 0f, 0f));
				g.BeginLocalCoordination(ref localX, ref localY);
				this.apdat_.resCom_.DrawSebAnchor(g, localX, localY, 184, buttonFrame, 0);
				this.apdat_.DrawSebRepeat(g, this.apdat_.resCom_, localX + 20, localY, 184, buttonFrame + 1, buttonWidth * 2 - 40);
				this.apdat_.resCom_.DrawSebAnchor(g, localX + buttonWidth * 2, localY, 184, buttonFrame + 2, 4);
				g.EndLocalCoordination();
				g.PopMatrix();
				// Centres the model icons: (int)(50 * 0.36) = 18, half is 9, plus 1 puts them at
				// buttonX + 10.
				localX = buttonX + (int)(buttonWidth * 0.36f) / 2 + 1;
				localY = buttonY + buttonHeight - 17;
				List<data.ChipModel> models = new List<data.ChipModel>();
				if (this.apdat_.mapFactory_.modelBuildings_[216].Count > 0)
				{
					models.Add(this.apdat_.chipModels_[216]);
				}
				if (this.apdat_.mapFactory_.modelBuildings_[217].Count > 0)
				{
					models.Add(this.apdat_.chipModels_[217]);
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.25f, 0.25f, 0f, 0f));
				g.BeginLocalCoordination(ref localX, ref localY);
				int modelOffset = 0;
				int pressOffset = buttonPressed ? 1 : 0;
				// With two models, shifting by -24 and spacing them 48 apart keeps the pair
				// centred.
				if (models.Count >= 2)
				{
					modelOffset = -24;
				}
				for (int m = 0; m < models.Count; m++)
				{
					int stock = 0;
					// Only finished buildings that are not mid-upgrade add to the stock; a model
					// with no stock is drawn under blend mode 3.
					foreach (game.map.Building building in this.apdat_.mapFactory_.modelBuildings_[models[m].id_])
					{
						if (building != null && !building.IsConstructing() && !building.isUpgrade_)
						{
							stock += building.stock_;
						}
					}
					if (stock <= 0)
					{
						g.PushBlendMode(3, 0);
					}
					this.apdat_.DrawChipModel(g, models[m], localX + modelOffset + m * 48, localY + pressOffset, true, false);
					if (stock <= 0)
					{
						g.PopBlendMode();
					}
				}
				g.EndLocalCoordination();
				g.PopMatrix();
				surface.GameView.AddTouch(g, 55, buttonX, buttonY, buttonWidth, buttonHeight);
				commandX += 10;
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			bool ready = false;
			// The start command is drawn grey unless at least one slot has both a driver and a
			// car; its touch region is still registered.
			for (int n = 0; n < this.qlist1_.Length; n++)
			{
				if (this.qlist1_[n][0] != -1 && this.qlist1_[n][1] != -1)
				{
					ready = true;
				}
			}
			if (!ready)
			{
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
			}
			if (this.type_ == 132)
			{
				int[] command = this.DrawCommand(g, MyFormBase.LT("レースを再開する"), commandX, boxHeaderY + offsetY, 2, true, 10, false);
				// Row ids run from 0 to Length * 2 - 1, so Length * 2 is the next free index; with
				// two slots the command id is 851968 | 4.
				surface.GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 851968 | this.qlist1_.Length * 2);
			}
			else
			{
				int[] command = this.DrawCommand(g, MyFormBase.LT("出発する"), commandX, boxHeaderY + offsetY, 2, true, 10, false);
				surface.GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 851968 | this.qlist1_.Length * 2);
			}
		}
		/// <summary>
		/// Draws the circuit information panel: a header with the circuit icon and place, a clipped
		/// course chart, two columns of race conditions, and a close command.
		/// </summary>
		private void TYPE_CIRCUIT_INFO_Draw(Graphics g)
		{
			data.EntryData entryData = this.entry_;
			int[] circuitParam = entryData.GetCircuitParam(-1);
			data.CircuitData circuitData = this.circuit_;
			int stage = circuitData.stage_;
			String title = string.Empty;
			// Only series entries, types 1 and 7, add the round, either as the final-round label
			// or as "<0>戦" filled with the round number and the circuit count.
			if (entryData.type_ != 1 && entryData.type_ != 7)
			{
				title = entryData.GetName(false, -1);
			}
			else
			{
				title = entryData.GetName(false, -1) + " ";
				if (entryData.type_ == 1 || entryData.type_ == 7)
				{
					if (entryData.nextCircuit_ == entryData.circuits_.Length - 1)
					{
						title += MyFormBase.LT("最終戦");
					}
					else
					{
						title += MyFormBase.LT("<0>戦", entryData.nextCircuit_ + 1 + "\t" + entryData.circuits_.Length);
					}
				}
			}
			int[] window;
			// With ltCheck_ set, the overload also gets page_ and list1_.Length.
			if (!this.ltCheck_)
			{
				window = this.DrawWindow(g, 218, TYPE_LT_002, title, 8, 24, 21, 4);
			}
			else
			{
				window = this.DrawWindow(g, 218, TYPE_LT_002, title, 8, 24, 21, 4,
					this.page_,
					this.list1_.Length,
					0,
					0
				);
			}
			int x = window[9] + 10;
			int y = GetBoxHeaderY(window[6]);
			int nameWidth = g.StringWidth(circuitData.name_) + 20;
			x = 120 - nameWidth / 2;
			x = window[9];
			g.SetColor(30, 30, 30);
			g.DrawText(circuitData.place_ + "/" + circuitData.country_, window[7] - 95, y, 95f, 4);
			this.apdat_.DrawCircuitIcon(g, x, y + 2, entryData, circuitData, false);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawText(circuitData.name_, x + 20, y, 80f, 0);
			y = window[6] + 12;
			int chartWidth = 90;
			int chartHeight = 57;
			int chartX = window[7] - 10 - chartWidth;
			int chartY = window[6] + 13;
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.DrawRect(chartX, chartY, chartWidth - 1, chartHeight - 1);
			// Clips drawing to the inside of the 1 px chart frame; the clip is cleared once the
			// chart is drawn.
			g.SetClip(chartX + 1, chartY + 1, chartWidth - 2, chartHeight - 2);
			Image chart = circuitData.GetChart(true);
			int[] mapInfo = this.apdat_.mapInfo_[circuitData.course_][stage];
			if (mapInfo != null && chart != null)
			{
				// The scale fits the map region's width mapInfo[3] and height mapInfo[4] into the
				// 90 by 57 frame and is capped at 0.5.
				float scale = AppData.ClampMax(chartWidth / (float)mapInfo[3], chartHeight / (float)mapInfo[4]);
				if (scale > 0.5f)
				{
					scale = 0.5f;
				}
				// The 0.1 nudge stops a product such as 89.9999 from truncating to 89 where 90 is
				// meant.
				int scaledWidth = (int)(mapInfo[3] * scale + 0.1f);
				int scaledHeight = (int)(mapInfo[4] * scale + 0.1f);
				// mapInfo[1] and mapInfo[2] give the source region's origin within the chart
				// image, and the scaled result is centred in the frame.
				g.DrawScaledImage(chart, chartX + chartWidth / 2 - scaledWidth / 2, chartY + chartHeight / 2 - scaledHeight / 2, scaledWidth, scaledHeight, mapInfo[1], mapInfo[2], mapInfo[3], mapInfo[4]);
			}
			int valueX = chartX - 10;
			g.ClearClip();
			g.PushFont(10);
			int prize = entryData.GetPrize(0);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("賞金"), window[9] + 10, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(MyFormBase.YEN(prize), valueX, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("BEST", window[9] + 10, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(this.apdat_.GetTimeString(circuitData.bestTime_), valueX, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("時間"), window[9] + 10, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(data.EntryData.TIMEZONENAMES[entryData.GetTimeZone(-1)], valueX, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("天候"), window[9] + 10, y);
			int weatherIcon = data.EntryData.WEATHERICONS[entryData.GetWeather(-1)];
			// A weather icon entry of -1 means no icon is drawn for that weather.
			if (weatherIcon != -1)
			{
				g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
				this.apdat_.resCom_.DrawSeb(g, window[9] + 45, y - 1, 134, weatherIcon);
				g.PopMatrix();
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(data.EntryData.WEATHER_NAMES[entryData.GetWeather(-1)], valueX, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("気温"), window[9] + 10, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			int temperaturesLevel = data.EntryData.GetTemperaturesLevel(entryData.GetTemperature(-1));
			// Temperature level -1 draws the value blue and level 1 orange-red; any other level
			// keeps the dark default.
			if (temperaturesLevel == -1)
			{
				g.SetColor(0, 128, 255);
			}
			if (temperaturesLevel == 1)
			{
				g.SetColor(255, 64, 0);
			}
			g.DrawString(this.apdat_.GetTemperature("<0>℃", entryData.GetTemperature(-1)), valueX, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("路面"), window[9] + 10, y);
			g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
			this.apdat_.resCom_.DrawSeb(g, window[9] + 45, y - 1, 131, entryData.GetRoad(-1));
			g.PopMatrix();
			// The road level number is shown only for weather 0 and only when that level is 80 or
			// lower.
			if (entryData.GetWeather(-1) == 0)
			{
				int roadLevel = circuitData.stageRoads_[entryData.GetRoad(-1)];
				if (roadLevel <= 80)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					this.apdat_.DrawNumImage(g, 127, string.Empty, roadLevel, ";", window[9] + 45 + 5, y - 1 + 9, 0f, 2);
					g.PopMatrix();
				}
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(AppData.ROADNAMES[entryData.GetRoad(-1)], valueX, y, 4);
			int rightLabelX = valueX + 10;
			// The right column starts one row up, so distance shares the temperature row and laps
			// share the road row, both right-aligned to the window edge.
			y -= 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("距離"), rightLabelX, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(circuitData.GetCourseKm(1, 1), window[7] - 10, y, 4);
			y += 16;
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("周回数"), rightLabelX, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			// circuitParam[5] supplies the lap count.
			g.DrawString(MyFormBase.LT("<0>週", circuitParam[5]), window[7] - 10, y, 4);
			g.PopFont();
			y = GetBoxFooterY(window[8]);
			this.DrawCommand(g, MyFormBase.LT("閉じる"), 120, y, 2, true, 10, false);
			// Registers touch id 2 for the close command drawn just above.
			surface.GameView.AddTouch(2);
		}
	}
}
