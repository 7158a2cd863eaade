/*
 * Draws this game form each frame and inserts objects into the game's draw lists. Draw skips the
 * frame entirely while a form with id 5 is a SubForm of type 97 in a mode other than 0 or 99.
 * Otherwise it refreshes the view size, clamps the scale and runs _draw inside a try block, which
 * logs errLine_ on failure and rethrows. _draw eases the HUD counters, then picks a layout by
 * state_: the main view, with touch areas, overlays and fades, or a dimmed chart screen for states
 * 2 and 3. That chart screen shows the circuit list, map, weather and race details. errFunc_ and
 * errLine_ act as shared progress markers for error logging.
 */
using game;
using java.lang;
using main;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;
using bririlin.unity.surface;

namespace form
{
	public partial class GameForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Types 6 and 5 take their seb from resCom_ or resGame_. For these, one layer is inserted
		/// per DepthInfo of the frame, at depth plus the layer's depth, with start and length
		/// packed by BitUtil.Join. Any other type goes into list j (0 or 1) for each bit j set in
		/// zlistBits, so 3 inserts into both lists. Returns the first inserted array, or null when
		/// nothing was inserted.
		/// </summary>
		public int[] InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag = 0, game.map.MapChip chip = null)
		{
			Seb sebData = null;
			if (type == 6)
			{
				sebData = apdat_.resCom_.seb[seb];
			}
			if (type == 5)
			{
				sebData = apdat_.resGame_.seb[seb];
			}
			int[] result = null;
			if (sebData != null)
			{
				foreach (DepthInfo depthInfo in sebData.GetDepthInfo(frame, 500, 0))
				{
					int[] layer = this.InsertGameObjectLayer(zlistBits, type, id, depth + depthInfo.depth, seb, frame, x, y, BitUtil.Join((short)depthInfo.start, (short)depthInfo.length), null);
					if (result == null)
					{
						result = layer;
					}
				}
			}
			else
			{
				for (int j = 0; j < 2; j++)
				{
					if (BitUtil.Check(zlistBits, 1 << j))
					{
						int[] obj = apdat_.InsertGameObject(j, type, id, depth, seb, frame, x, y, flag, -1, -1, null);
						if (chip != null)
						{
							// Packs grid x at bit 20, y at bit 10 and the layer in the low bits.
							// For example x=3, y=2, layer=1 gives 3145728 + 2048 + 1 = 3147777.
							// Each field stays separable only while y and layer are below 1024.
							obj[11] = (chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer());
						}
						if (result == null)
						{
							result = obj;
						}
					}
				}
			}
			return result;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// Returning here also skips the errFunc_ reset at the end, so errFunc_ keeps its
			// previous value for that frame.
			for (int i = 0; i < this.formMan_.GetFormsNum(); i++)
			{
				FormBase form = this.formMan_.GetForm(i);
				if (form.GetId() == 5)
				{
					SubForm subForm = (SubForm)form;
					if (subForm.type_ == 97 && subForm.mode_ != 0 && subForm.mode_ != 99)
					{
						return;
					}
				}
			}
			// Recomputed every frame from the current game size, so a resize changes the drawable
			// area on the next draw.
			VIEW_W = this.view_.GetGameWidth() - VIEW_X;
			VIEW_H = this.view_.GetGameHeight() - VIEW_Y;
			// errFunc_ 2 marks drawing in progress. errLine_ advances inside _draw (3, then 33),
			// so the catch can report how far drawing got.
			this.errFunc_ = 2;
			this.errLine_ = 0;
			// The upper bound is 40 above GetScaleMax. SetScale is called only when clamping
			// actually changed the value.
			int scale = AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
			if (scale != this.scale_)
			{
				this.SetScale(scale);
			}
			try
			{
				this._draw(g);
			}
			catch (System.Exception ex)
			{
				if (global::bririlin.common.cfg.Config.PRINT)
				{
					Log.Info("errLine=" + this.errLine_, null);
				}
				throw ex;
			}
			// Drawn after the game content so the connecting indicator sits centered on top while
			// thState_ is nonzero.
			if (this.thState_ != 0)
			{
				this.apdat_.DrawConnecting(g, this.view_.GetGameWidth() / 2, this.view_.GetGameHeight() / 2);
			}
			this.errFunc_ = -1;
		}

		public void _draw(Graphics g)
		{
			// When save slot 117 is 1, nothing is drawn and errLine_ keeps the 0 set by Draw.
			if (this.apdat_.save_.ints[117] == 1)
			{
				return;
			}
			this.errLine_ = 3;
			// Slots 0 to 3 follow point, fuel, nitro and grain; any further slot compares against
			// 0. A changed slot eases from displayBegin_ toward the live value over 500 ms of time
			// since displayTime_. This method only reads those two arrays and never updates them.
			for (int i = 0; i < this.displayValue_.Length; i++)
			{
				int value = 0;
				int maxValue = 0;
				if (i == 0)
				{
					value = this.apdat_.GetPoint();
					maxValue = this.apdat_.GetPointMax();
				}
				else if (i == 1)
				{
					value = this.apdat_.GetFuel();
					maxValue = this.apdat_.GetFuelMax();
				}
				else if (i == 2)
				{
					value = this.apdat_.GetNitro();
					maxValue = this.apdat_.GetNitroMax();
				}
				else if (i == 3)
				{
					value = this.apdat_.GetGrain();
					maxValue = this.apdat_.GetGrainMax();
				}
				if (value != this.displayValue_[i])
				{
					this.displayValue_[i] = (int)Graph.Easing(this.displayBegin_[i], value, 500L, AppData.GetTimeMillis() - this.displayTime_[i], 80);
				}
			}
			// States 0, 1 and 4 to 11 draw the main view; only states 2 and 3 draw the chart
			// screen.
			if (this.state_ == 0 || this.state_ == 1 || this.state_ == 4 || this.state_ == 5 || this.state_ == 6 || this.state_ == 7 || this.state_ == 8 || this.state_ == 9 || this.state_ == 10 || this.state_ == 11)
			{
				// The drag area 17 is registered only in states 1 and 6 to 10. On first touch it
				// spans a large offscreen-inclusive rectangle with flag 40; otherwise it covers
				// just the view rectangle.
				if (this.state_ != 0 && this.state_ != 5 && this.state_ != 11 && this.state_ != 4)
				{
					if (this.view_.CheckFirstTouch(17))
					{
						surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
					}
					else
					{
						surface.GameView.AddTouch(g, 17, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
					}
				}
				this.DrawMain(g);
				if (this.state_ == 1)
				{
					// Effects are offset by the camera so they line up with DrawMain's scrolled
					// world.
					this.apdat_.DrawEffect(g, VIEW_X - this.camX_, VIEW_Y - this.camY_, this.scale_);
				}
				if (this.state_ == 1 && !this.isSharing())
				{
					// An open popup is closed once the form is inactive, so it does not linger
					// behind another menu.
					if (!this.Active() && !this.apdat_.IsTopMenu() && this.popupPanel_.IsOpen())
					{
						this.popupPanel_.Close(false);
					}
					if (!this.apdat_.IsTopMenu())
					{
						this.shopPanel_.Draw(g);
					}
					if (!this.apdat_.IsTopMenu())
					{
						this.popupPanel_.Draw(g);
					}
				}
				// Fade over 9 frames of movingFrame_: mode 0 darkens from alpha 0 to 255, and any
				// other mode lightens from 255 to 0. Render mode 0 is restored afterwards so later
				// drawing is not blended.
				if (this.state_ == 4)
				{
					int alpha = 0;
					if (this.movingMode_ == 0)
					{
						alpha = Graph.Easing(0, 255, 9, this.movingFrame_, 0);
					}
					else
					{
						alpha = Graph.Easing(255, 0, 9, this.movingFrame_, 0);
					}
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.FillRect(0f, 0f, this.view_.GetGameWidth(), this.view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}
			else if (this.state_ == 2 || this.state_ == 3)
			{
				this.DrawMain(g);
				int shade = 128;
				// A fixed half alpha dims the main view behind the chart.
				g.SetRenderMode(1, shade, 255 - shade);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, this.view_.GetGameWidth(), this.view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
				// The chart is laid out in a 240 by 240 space around the center origin.
				this.SetCenterOrigin(g, false);
				g.SetClip(0f, 0f, 240f, 240f);
				data.EntryData entryData = null;
				// State 2 uses the entry in save slot 23, falling back to slot 22 when 23 is -1;
				// state 3 uses slot 24.
				if (this.state_ == 2)
				{
					if (this.apdat_.save_.ints[23] != -1)
					{
						entryData = this.apdat_.entryData_[this.apdat_.save_.ints[23]];
					}
					else
					{
						entryData = this.apdat_.entryData_[this.apdat_.save_.ints[22]];
					}
				}
				else
				{
					entryData = this.apdat_.entryData_[this.apdat_.save_.ints[24]];
				}
				// circuits_[i][0] indexes circuitData_; the selected row decides the circuit
				// shown.
				data.CircuitData circuitData = this.apdat_.circuitData_[entryData.circuits_[this.selectCircuit_][0]];
				int stage_ = circuitData.stage_;
				int chartPos = circuitData.GetChartPos(entryData);
				int chartX = 0;
				int chartY = 23;
				this.apdat_.resChart_.DrawSeb(g, chartX, chartY, 0, chartPos, 0);
				this.apdat_.resChart_.DrawSeb(g, 0f, 0f, 1);
				string raceName = entryData.GetName(false, -1);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(raceName, 120f, 6f, 2);
				// Later checks override earlier ones. For example, a world entry with save slot 16
				// equal to 1 ends at 152, and slot 16 equal to 2 beats both.
				int markerFrame = 150;
				if (this.apdat_.save_.ints[16] == 1)
				{
					markerFrame = 151;
				}
				if (entryData.IsWorld())
				{
					markerFrame = 152;
				}
				if (this.apdat_.save_.ints[16] == 2)
				{
					markerFrame = 153;
				}
				int[] sprite = this.apdat_.resChart_.seb[0].GetSprite(markerFrame, 1);
				// The car's start point comes from the marker sprite's offsets; sprite is then
				// reused for the destination chartPos.
				int startX = chartX + sprite[6];
				int startY = chartY + sprite[7] + 7;
				sprite = this.apdat_.resChart_.seb[0].GetSprite(chartPos, 1);
				g.ClearClip();
				// Timeline by transportFrame_: from 5 to 9 a red square shrinks from 50 to 6; from
				// 10 the destination blinks every 5 frames, steady from 35; the icon appears at
				// 35; the car appears at 40.
				if (this.state_ == 3)
				{
					if (5 <= this.transportFrame_ && this.transportFrame_ < 10)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						int rectSize = Graph.Easing(50, 6, 4, this.transportFrame_ - 5, 0);
						g.DrawRect(chartX + sprite[6] - rectSize / 2 + 2, chartY + sprite[7] - rectSize / 2 + 2, rectSize - 1, rectSize - 1);
					}
					if (10 <= this.transportFrame_ && this.transportFrame_ < 35 || 35 <= this.transportFrame_)
					{
						if (this.transportFrame_ / 5 % 2 == 0 || 35 <= this.transportFrame_)
						{
							this.apdat_.resChart_.seb[0].DrawFrame(g, chartX, chartY, this.apdat_.resChart_.img, chartPos, 1);
						}
					}
					if (35 <= this.transportFrame_)
					{
						int iconX = chartX + sprite[6] - 33;
						int iconY = chartY + sprite[7] - 16;
						this.apdat_.DrawCircuitIcon(g, iconX, iconY, entryData, circuitData, true);
						this.apdat_.resChart_.DrawSeb(g, iconX + 2, iconY + 11, 4);
					}
					if (40 <= this.transportFrame_)
					{
						// Elapsed is transportFrame_ - 45 over 20 frames. Direction 1 picks the
						// right-facing sprite: traffic * 2 + direction.
						int carX = Graph.Easing(startX, chartX + sprite[6], 20, this.transportFrame_ - 40 - 5, 0);
						int carY = Graph.Easing(startY, chartY + sprite[7] + 5, 20, this.transportFrame_ - 40 - 5, 0);
						int direction = 0;
						if (startX < chartX + sprite[6])
						{
							direction = 1;
						}
						this.apdat_.resChart_.DrawSeb(g, carX, carY, 3, circuitData.GetTransportTraffic(entryData) * 2 + direction);
					}
				}
				else
				{
					this.apdat_.resChart_.seb[0].DrawFrame(g, chartX, chartY, this.apdat_.resChart_.img, chartPos, 1);
					int iconX = chartX + sprite[6] - 33;
					int iconY = chartY + sprite[7] - 16;
					this.apdat_.DrawCircuitIcon(g, iconX, iconY, entryData, circuitData, true);
					this.apdat_.resChart_.DrawSeb(g, iconX + 2, iconY + 11, 4);
				}
				// The clip was cleared for the animation and must be restored before the list
				// rows.
				g.SetClip(0f, 0f, 240f, 240f);
				// Rows are 19 pixels apart from y=26, so row 2 sits at 64. Each row's touch value
				// carries the row index i in its low bits.
				for (int i = 0; i < entryData.circuits_.Length; i++)
				{
					data.CircuitData circuitData2 = this.apdat_.circuitData_[entryData.circuits_[i][0]];
					if (this.selectCircuit_ == i)
					{
						this.apdat_.resChart_.DrawSeb(g, 181f, 26 + 19 * i, 2);
					}
					this.apdat_.DrawCircuitIcon(g, 200, 26 + 19 * i + 3, entryData, circuitData2, false);
					g.SetColor(Graphics.GetColorOfRGB(23, 59, 199));
					g.DrawString("R" + (i + 1), 223f, 26 + 19 * i + 3);
					if (entryData.nextCircuit_ == i)
					{
						// The next-circuit marker animates at one frame per 4 loop ticks.
						this.apdat_.resChart_.DrawSeb(g, 183f, 26 + 19 * i, 5, this.loopCounter_ / 4 % this.apdat_.resChart_.seb[5].GetMaxFrame());
					}
					if (this.state_ == 2 && this.selectCircuit_ == i)
					{
						this.apdat_.resCom_.DrawSeb(g, 174f, 26 + 19 * i + 9, 1, this.loopCounter_ % this.apdat_.resCom_.seb[0].GetMaxFrame());
					}
					sprite = this.apdat_.resChart_.seb[2].GetSprite(0, 0);
					surface.GameView.AddTouch(g, 3, 181, 26 + 19 * i, sprite[4], sprite[5], 1179648 | i);
				}
				int mapX = 0;
				int mapY = 179;
				int mapW = 68;
				int mapH = 61;
				Image mapImage = this.imgCircuits_[circuitData.course_][stage_];
				int[] mapInfo = this.apdat_.mapInfo_[circuitData.course_][stage_];
				if (mapInfo != null)
				{
					// The fit ratios leave 4 and 15 pixels of margin inside the 68 by 61 map box;
					// the result is then further limited against 0.5. mapInfo[1] to [4] give the
					// source rectangle.
					float mapScale = AppData.ClampMax((mapW - 4) / (float)mapInfo[3], (mapH - 15) / (float)mapInfo[4]);
					mapScale = AppData.ClampMax(mapScale, 0.5f);
					float drawX = mapX + mapW / 2 - mapInfo[3] * mapScale / 2f + mapViewX_;
					float drawY = mapY + mapH / 2 - mapInfo[4] * mapScale / 2f + mapViewY_;
					if (mapImage != null)
					{
						g.DrawScaledImage(mapImage, drawX, drawY - 5f, mapInfo[3] * mapScale, mapInfo[4] * mapScale, mapInfo[1], mapInfo[2], mapInfo[3], mapInfo[4]);
					}
				}
				// State 3 shows conditions for the next circuit; state 2 shows the selected one.
				int circuitIndex = entryData.nextCircuit_;
				if (this.state_ == 2)
				{
					circuitIndex = this.selectCircuit_;
				}
				int temperature = entryData.GetTemperature(circuitIndex);
				int weather = entryData.GetWeather(circuitIndex);
				g.SetColor(30, 30, 30);
				// Level -1 is drawn blue, level 1 orange-red, and anything else stays dark gray.
				int temperaturesLevel = data.EntryData.GetTemperaturesLevel(temperature);
				if (temperaturesLevel == -1)
				{
					g.SetColor(0, 128, 255);
				}
				if (temperaturesLevel == 1)
				{
					g.SetColor(255, 64, 0);
				}
				g.DrawString(this.apdat_.GetTemperature("<0>℃", temperature), mapX + mapW - 2, mapY + mapH - 1, 68);
				int weatherIcon = data.EntryData.WEATHERICONS[weather];
				// A WEATHERICONS entry of -1 means no icon is drawn.
				if (weatherIcon != -1)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
					this.apdat_.resCom_.DrawSebAnchor(g, mapX + 2, mapY + mapH - 1 - 1, 134, weatherIcon, 64);
					g.PopMatrix();
				}
				chartX = 132;
				chartY = 203;
				g.SetColor(Graphics.GetColorOfRGB(23, 59, 199));
				// Types 1 and 7 label the round number, with a separate label for the last
				// circuit. Other types show a single venue label.
				if (entryData.type_ == 1 || entryData.type_ == 7)
				{
					if (this.selectCircuit_ == entryData.circuits_.Length - 1)
					{
						g.DrawString(MyFormBase.LT("最終戦"), chartX - 6, chartY - 10, 4);
					}
					else
					{
						g.DrawString(MyFormBase.LT("第  <0>戦", this.selectCircuit_ + 1), chartX - 6, chartY - 10, 4);
					}
					g.DrawString(circuitData.name_, chartX + 6, chartY - 10);
				}
				else
				{
					g.DrawString(MyFormBase.LT("開催地"), chartX - 6, chartY - 10, 4);
					g.DrawString(circuitData.name_, chartX + 6, chartY - 10);
				}
				if (this.state_ == 3)
				{
					// Type 4 shows the pass time. Other types show the prize only from frame 40,
					// in step with the car's appearance.
					int prize = entryData.GetPrize(entryData.nextCircuit_, 0, null);
					if (entryData.type_ == 4)
					{
						g.DrawString(MyFormBase.LT("合格ﾀｲﾑ"), chartX - 6, chartY + 10, 4);
						g.DrawString(this.apdat_.GetTimeString(entryData.GetLicense().passTime_), chartX + 6, chartY + 10);
					}
					else if (40 <= this.transportFrame_)
					{
						g.DrawString(MyFormBase.LT("優勝賞金"), chartX - 6, chartY + 10, 4);
						g.DrawString(MyFormBase.YEN(prize), chartX + 6, chartY + 10);
					}
				}
				else
				{
					int prize2 = entryData.GetPrize(this.selectCircuit_, 0, null);
					// Circuits already run show the rank as rank + 1, padded to 2 characters. A
					// rank of -1 gets its own label instead.
					if (this.selectCircuit_ < entryData.nextCircuit_)
					{
						g.DrawString(MyFormBase.LT("順位"), chartX - 6, chartY + 10, 4);
						int raceRank = entryData.GetRaceRank(this.selectCircuit_, 0);
						if (raceRank == -1)
						{
							g.DrawString(MyFormBase.LT("ﾘﾀｲｱ"), chartX + 6, chartY + 10);
						}
						else
						{
							g.DrawString(MyFormBase.LT("<0>位", StringUtil.FormatString(JString.ValueOf(raceRank + 1), 2)), chartX + 6, chartY + 10);
						}
					}
					else
					{
						// Upcoming circuits show road type and laps, with laps taken from circuit
						// param 5, one line lower.
						chartY += 10;
						int road = entryData.GetRoad(this.selectCircuit_);
						int laps = entryData.GetCircuitParam(this.selectCircuit_)[5];
						g.DrawString(MyFormBase.LT("コース"), chartX - 6, chartY, 4);
						g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
						this.apdat_.resCom_.DrawSeb(g, chartX + 6, chartY + 1, 131, road);
						g.PopMatrix();
						g.SetColor(data.ChipModel.ROADTYPECOLORS[road]);
						g.DrawString(MyFormBase.LT("<0> <1>周", AppData.ROADNAMES[road] + "\t" + laps), chartX + 6 + 15, chartY);
					}
				}
				// Clip and origin are reset so drawing after this method starts from the full
				// screen.
				g.ClearClip();
				g.SetOrigin(0f, 0f);
				if (this.state_ == 3)
				{
					surface.GameView.AddTouch(4);
				}
			}
			// Marks _draw as completed for the error log in Draw.
			this.errLine_ = 33;
		}
	}
}
