/*
 * Draws the race entry dialog that SubForm shows for several form types: a normal tournament
 * entry, a match race against an online team, a rival race and a promotion page. The current page
 * is looked up in list1_ and resolved either to an entry in apdat_.entryData_ or to an index into
 * the matchRace* arrays. The method then draws an animated window, the circuit preview, details
 * for that kind of race and the action buttons. Button touch regions are registered with GameView
 * as part of the same draw pass. The fields value1_ and value2_ carry the win-rate count-up from
 * one frame to the next.
 */
using game;
using game.multiplay;
using game.paint;
using bririlin.unity.graph;
using bririlin.unity.ui;
using main;
using System;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void TYPE_ENTRY_RACE_Draw(Graphics g)
		{
			// When switch1_ is set, nothing at all is drawn.
			if (this.switch1_)
			{
				return;
			}
			// Types 127 and 130 are always match races, and type 149 is a match race when its
			// list1_ value is -100 or lower. Type 149 with a non-negative value is a rival race,
			// and its data still comes from entryData_.
			bool isMatch = this.type_ == 127 || this.type_ == 130 || (this.type_ == 149 && this.list1_[this.page_] <= -100);
			bool isRival = this.type_ == 149 && this.list1_[this.page_] >= 0;
			data.EntryData entry = null;
			// Match pages have no entry. entry also stays null when page_ is past the end of
			// list1_, and that case later shows the no-tournament message.
			if (!isMatch && this.page_ < this.list1_.Length)
			{
				entry = this.apdat_.entryData_[this.list1_[this.page_]];
			}
			// Entry types 3 and 5 are time-limited: their name is moved left and a countdown is
			// drawn on the right.
			bool isLimited = entry != null && (entry.type_ == 3 || entry.type_ == 5);
			int windowOffset = 21;
			int windowHeight = 181;
			string qualification = (entry == null) ? null : entry.GetQualification();
			int windowWidth = 218;
			int windowMargin = 30;
			int index = this.page_;
			// Match and rival windows end up 197 high with margin 8 and offset 31. Other pages are
			// 223 high so the level, record and prize rows fit. For type 149 the page value holds
			// the match slot: -102 gives index 2.
			if (isMatch || isRival)
			{
				windowMargin = 8;
				windowOffset += 10;
				windowHeight += 16;
				if (this.type_ == 149)
				{
					index = Math.Abs(this.list1_[this.page_]) - 100;
				}
			}
			else
			{
				windowHeight += 42;
			}
			string title = MyFormBase.LT("ﾚｰｽ ｴﾝﾄﾘｰ");
			if (isMatch || isRival)
			{
				title = MyFormBase.LT("ﾏｯﾁﾚｰｽ ｴﾝﾄﾘｰ");
			}
			// Type 156 replaces whichever title was chosen above.
			if (this.type_ == 156)
			{
				title = MyFormBase.LT("レースの昇格");
			}
			int[] rect = null;
			// In mode_ 1, frame_ is passed to Graph.Easing with the full size as the start and
			// zero as the end, for both width and height.
			if (this.mode_ == 1)
			{
				windowWidth = Graph.Easing(windowWidth, 0, 2, this.frame_, -80);
				windowHeight = Graph.Easing(windowHeight, 0, 2, this.frame_, -80);
			}
			// In mode_ 2 the size is eased from zero to 103% of full size during frames 0 to 2.
			// From frame 3 on, the unmodified full size is used.
			if (this.mode_ == 2)
			{
				int counter = this.frame_;
				if (counter <= 2)
				{
					windowWidth = Graph.Easing(0, windowWidth * 103 / 100, 2, counter, 80);
					windowHeight = Graph.Easing(0, windowHeight * 103 / 100, 2, counter, 80);
				}
			}
			// A window shorter than 40 pixels is skipped entirely unless forceDraw_ is set.
			if (windowHeight < 40 && !this.forceDraw_)
			{
				return;
			}
			// Type 130 calls the DrawWindow overload without page arguments. Every other type also
			// passes page_ and the page count list1_.Length.
			if (this.type_ == 130)
			{
				rect = this.DrawWindow(g, windowWidth, windowHeight, title, 8, windowMargin, windowOffset, 4);
			}
			else
			{
				rect = this.DrawWindow(g, windowWidth, windowHeight, title, 8, windowMargin, windowOffset, 4, this.page_, this.list1_.Length, 0, 0);
			}
			// While mode_ is not 0, only the window frame is drawn; the contents wait until mode_
			// is 0 or forceDraw_ is set.
			if (this.mode_ != 0 && !this.forceDraw_)
			{
				return;
			}
			// The returned rect is read by position: 6 is the content top, 7 its right edge, 8 its
			// bottom, 9 its left edge and 10 its width.
			int left = rect[9] + 10;
			int posY = GetBoxHeaderY(rect[6]);
			posY = GetBoxHeaderY(rect[6]);
			if (entry != null && !isRival)
			{
				// A trophy appears only when highRank_ is not -1 and is at most 2.
				if (entry.highRank_ != -1 && entry.highRank_ <= 2)
				{
					int trophy = entry.GetTrophyImage(entry.highRank_);
					int[] sprite = this.apdat_.resCom_.seb[40].GetSprite(trophy, 0);
					int trophyY = posY + 12;
					// This step sets the trophy's vertical position from the sprite height in
					// sprite[5]. Example: a sprite 8 high is drawn at posY+10, and one 30 high at
					// posY+19.
					if (sprite[5] < 12)
					{
						trophyY -= (12 - sprite[5]) / 2;
					}
					if (sprite[5] > 23)
					{
						trophyY += sprite[5] - 23;
					}
					this.apdat_.resCom_.DrawSeb(g, rect[9] + 7, trophyY, 40, trophy);
				}
				string name = entry.GetName(false, -1);
				// The name and its 20-pixel icon are centred on x=120. Example: text 60 wide gives
				// nameX 80, so the icon is at 80 and the text at 100.
				int nameWidth = g.StringWidth(name) + 20;
				int nameX = 120 - nameWidth / 2;
				if (isLimited)
				{
					nameX -= 15;
				}
				this.apdat_.DrawIcon(g, nameX, posY, entry);
				g.SetColor(30, 30, 30);
				g.DrawString(entry.GetName(false, -1), nameX + 20, posY);
				if (isLimited)
				{
					g.PushFont(8);
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("残り時間"), rect[7] - 23, posY + 1, 66);
					g.PopFont();
					// The remaining time is the appearance length minus the milliseconds since
					// appearBeginTime_, floored at zero.
					long remain = AppData.ClampMin(entry.appearTimeLength_ - (AppData.GetTimeMillis() - entry.appearBeginTime_), 0L);
					this.apdat_.DrawTimeDigital(g, rect[7] - 5, posY + 3, remain, 4);
				}
			}
			// New entries get a badge at the window corner. Their list2_ counter is incremented on
			// every frame this page is drawn.
			if (entry != null && entry.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, rect[9], rect[6] - 1, 16);
				this.list2_[entry.id_]++;
			}
			posY = rect[6] + 14;
			g.PushFont(11);
			if (entry == null && !isMatch)
			{
				// With nothing to show, two message lines are centred vertically between the
				// content top and bottom.
				int centerY = rect[6] + (rect[8] - rect[6]) / 2;
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("エントリー出来る大会は"), 120, centerY - 14, 2);
				g.DrawString(MyFormBase.LT("開催されていません"), 120, centerY - 14 + 16, 2);
			}
			else
			{
				// In circuitInfo, slot 0 is the circuit id and slot 5 the course index. Match
				// slots also carry weather (2) and temperature (3).
				int[] circuitInfo = null;
				if (isMatch)
				{
					circuitInfo = this.matchRaceCircuits_[index];
				}
				else
				{
					circuitInfo = entry.circuits_[0];
				}
				data.CircuitData circuit = this.apdat_.circuitData_[circuitInfo[0]];
				int stage = circuit.stage_;
				int courseIndex = circuitInfo[5];
				int weather;
				int temperature;
				int road;
				if (isMatch)
				{
					weather = circuitInfo[2];
					temperature = circuitInfo[3];
					road = circuit.GetRoad(weather);
				}
				else
				{
					// Entry races use the first weather and temperature of the entry, and take the
					// road from the entry instead of from the circuit.
					weather = entry.weathers_[0];
					temperature = entry.temperatures_[0];
					road = entry.GetRoad(-1);
				}
				int drawX;
				int drawY;
				// The preview area starts at x=120, runs to 10 pixels inside the right edge and is
				// 60 high. For match and rival races it is pushed down under the circuit name.
				int chartWidth = rect[7] - 10 - 120;
				int chartHeight = 60;
				drawX = 120;
				drawY = rect[6] + 10;
				if (isMatch || isRival)
				{
					g.SetColor(60, 255, 100);
					Util.DrawStringShadow(g, circuit.name_, drawX + chartWidth / 2 - 5, drawY, Graphics.GetColorOfRGB(30, 30, 30), 2);
					drawX += 10;
					chartWidth -= 10;
					drawY += 16;
				}
				// circuit_ is reloaded only when the match circuit id changes, so repeated frames
				// reuse the same object.
				if (isMatch && (this.circuit_ == null || this.circuit_.id_ != this.matchRaceCircuits_[index][0]))
				{
					this.circuit_ = this.apdat_.circuitData_[this.matchRaceCircuits_[index][0]];
				}
				Image chart = circuit.GetChart(false);
				int[] mapInfo = this.apdat_.mapInfo_[circuit.course_][stage];
				// The chart is drawn at half the mapInfo source size and centred in the preview
				// area. It is skipped if either the chart or mapInfo is missing.
				if (mapInfo != null && chart != null)
				{
					g.DrawScaledImage(chart, drawX + (chartWidth - mapInfo[3] / 2) / 2, drawY + (chartHeight - mapInfo[4] / 2) / 2, mapInfo[3] / 2, mapInfo[4] / 2, mapInfo[1], mapInfo[2], mapInfo[3], mapInfo[4]);
				}
				int column2X = 115;
				int labelWidth;
				int valueRight = column2X - 10;
				int infoTop = posY + 24;
				int bottomY = rect[8] - 56;
				if (!isMatch && !isRival)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("レベル"), left, posY);
					posY += 18;
					// ClampMin keeps at least five icons, and each icon stands for two levels:
					// level 9 gives five icons, level 13 gives seven. More than five icons wrap
					// into a second row and move up 3 pixels.
					int levelIcons = AppData.ClampMin((entry.level_ + 1) / 2, 5);
					int pitchX = 17;
					int pitchY = 14;
					for (int i = 0; i < levelIcons; i++)
					{
						drawX = left + i % 5 * pitchX;
						drawY = posY - 4 + i / 5 * pitchY;
						if (levelIcons > 5)
						{
							drawY -= 3;
						}
						int levelFrame = 0;
						// Frame 2 is for icons wholly below the level, and frame 1 marks an odd
						// level's last step. Example: at level 5, icons 0 and 1 get frame 2 and
						// icon 2 gets frame 1. Frame 0 is always drawn underneath.
						if (i * 2 == entry.level_ - 1)
						{
							levelFrame = 1;
						}
						else if (i * 2 < entry.level_ - 1)
						{
							levelFrame = 2;
						}
						this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 22, 0);
						this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 22, levelFrame);
					}
					posY = infoTop;
					posY += 18;
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("賞金"), left, posY);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.YEN((long)entry.GetPrize(0)), valueRight, posY, 4);
					posY += 18;
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("成績"), left, posY);
					g.SetColor(30, 30, 30);
					// The entry and win counts are joined with a tab and passed as the two
					// substitution arguments of the localized format.
					g.DrawString(MyFormBase.LT("<0>戦<1>勝", string.Concat(new object[]
					{
						entry.entryCount_,
						"\t",
						entry.championCount_
					})), valueRight, posY, 4);
					posY += 18;
					g.SetColor(60, 100, 200);
					g.DrawString("BEST", left, posY);
					g.SetColor(30, 30, 30);
					g.DrawString(this.apdat_.GetTimeString(circuit.bestTime_), valueRight, posY, 4);
				}
				else
				{
					OnlineTeam team = null;
					game.Owner owner = null;
					game.Car car = null;
					data.Character driver = null;
					// For a match the car, owner and driver come from the online team. For a rival
					// they come from the entry, with the driver looked up through racers_[0][2].
					if (isMatch)
					{
						team = this.matchRaceTeams_[index];
						owner = team.owner_;
						car = team.car_;
						driver = team.driver_;
					}
					else
					{
						car = entry.rivalCar_;
						driver = this.apdat_.characters_[entry.racers_[0][2]];
					}
					// The car is centred between the left column and valueRight. Types 130 and 149
					// place it 10 pixels lower.
					int carX = left + (valueRight - left) / 2;
					posY = rect[6] + 10;
					int carY = posY + 50;
					if (this.type_ == 130)
					{
						carY += 10;
					}
					if (this.type_ == 149)
					{
						carY += 10;
					}
					this.apdat_.DrawCar(g, carX - 10, carY, new PaintCar(car, 4, 0, 0, 0).SetLoop(this.loopCounter_), new PaintChara(driver, -1, -1, 0, -1), 0, -1);
					g.SetColor(255, 100, 60);
					Util.DrawStringShadow(g, isMatch ? team.name_ : driver.name_, carX, posY, Graphics.GetColorOfRGB(30, 30, 30), 2);
					if (this.type_ == 130)
					{
						Balloon balloon = new Balloon(MyFormBase.LT("勝負だ!!"), -15972869);
						balloon.Scale = 0.8f;
						balloon.Draw(g, (float)(carX - 10), (float)(carY - 28));
					}
					posY = bottomY;
					// team is only set for match races, so league points and the win and lose
					// scores appear only there.
					if (team != null)
					{
						int scoreRight = valueRight;
						int pointY = rect[6] - 4;
						this.apdat_.resCom_.DrawSeb(g, left + 3 + 14, pointY - 2, 135);
						this.apdat_.DrawNumImage(g, 136, (long)team.leaguePoint_, left + 25 + 14, pointY + 1, 0, 0);
						// Both scores are computed from the player's league point, save slot 80
						// and the team's league point. The last argument selects the win or the
						// lose result.
						int winScore = this.apdat_.GetLeagueResultScore(this.apdat_.GetLeaguePoint(), this.apdat_.save_.ints[80], team.leaguePoint_, true);
						int loseScore = this.apdat_.GetLeagueResultScore(this.apdat_.GetLeaguePoint(), this.apdat_.save_.ints[80], team.leaguePoint_, false);
						g.SetColor(64, 64, 255);
						g.DrawString(MyFormBase.LT("勝利"), left, posY);
						this.apdat_.resCom_.DrawSebAnchor(g, scoreRight - 25, posY - 2, 135, 0, 4);
						this.apdat_.DrawNumImage(g, 156, (long)winScore, scoreRight - 12, posY + 1, 0, 0);
						this.apdat_.resCom_.DrawSebAnchor(g, scoreRight - 12 - 1, posY + 1, 156, 10, 4);
						g.SetColor(255, 64, 64);
						g.DrawString(MyFormBase.LT("敗北"), column2X, posY);
						scoreRight = rect[7] - 10;
						this.apdat_.resCom_.DrawSebAnchor(g, scoreRight - 25, posY - 2, 135, 0, 4);
						// The lose score is drawn as its absolute value with its own number image.
						this.apdat_.DrawNumImage(g, 155, (long)Math.Abs(loseScore), scoreRight - 12, posY + 1, 0, 0);
						this.apdat_.resCom_.DrawSebAnchor(g, scoreRight - 12 - 1, posY + 1, 155, 11, 4);
					}
					if (isMatch || isRival)
					{
						int prizeMoney;
						game.DataPack prizePack = null;
						if (isMatch)
						{
							// For a match, the prize is the first pack in matchRacePrizes_. For a
							// rival it is the entry's first prize item, and it stays null when
							// there is none.
							prizeMoney = this.matchRaceMonies_[index];
							if (this.matchRacePrizes_[index].Length > 0)
							{
								prizePack = this.matchRacePrizes_[index][0];
							}
						}
						else
						{
							prizeMoney = entry.GetPrize(0);
							if (entry.GetPrizeItemNum() > 0)
							{
								prizePack = entry.GetPrizeItem(0);
							}
						}
						posY += 18;
						g.SetColor(60, 100, 200);
						g.DrawString(MyFormBase.LT("賞金"), left, posY);
						g.SetColor(30, 30, 30);
						g.DrawString(MyFormBase.YEN((long)prizeMoney), valueRight, posY, 4);
						posY += 18;
						g.SetColor(60, 100, 200);
						g.DrawString(MyFormBase.LT("賞品"), left, posY);
						if (prizePack != null)
						{
							// Item packs (type 4) whose icon can't be omitted are drawn as an icon
							// plus a count. Anything else is drawn as its name, clipped to the
							// column.
							if (prizePack.type_ == 4 && !prizePack.Get<data.ItemData>().IsIconOmitable())
							{
								int[] area = this.apdat_.GetEvenlyDivisionArea(left, valueRight, 6, 1, 2, true);
								area[0] -= 7;
								int numWidth = this.apdat_.resCom_.seb[24].GetBoundingRect()[2] * Util.GetNumFigures(prizePack.opt_[0]);
								// ClampMax puts the icon at whichever is further left: just before
								// the number or at the area's left edge, which was already moved 7
								// pixels left.
								int iconX = AppData.ClampMax(area[1] - numWidth - 16, area[0]);
								this.apdat_.DrawIcon(g, iconX, posY - 2, prizePack, 0);
								this.apdat_.DrawNumImage(g, 24, (long)prizePack.opt_[0], area[1], posY + 1, 0, 4);
							}
							else
							{
								string prizeName = prizePack.GetName();
								int prizeX = left + 20;
								g.SetColor(30, 30, 30);
								g.DrawText(prizeName, prizeX, posY, valueRight - prizeX, 4);
							}
						}
					}
				}
				drawY = infoTop;
				drawY += 36;
				// For match and rival pages, the road and place rows start one row below the score
				// row instead of 36 below the info top.
				if (isMatch || isRival)
				{
					drawY = bottomY + 18;
				}
				// The casket count is drawn only when the entry has one or more. Match pages have
				// no entry, so they never show it.
				if (entry != null && entry.caskets_ > 0)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
					this.apdat_.resCom_.DrawSebAnchor(g, column2X + 2, drawY - 18 + 11 + 2, 146, 1, 65);
					g.PopMatrix();
					int casketX = column2X + 20;
					this.apdat_.DrawNumImage(g, 118, (long)entry.caskets_, casketX, drawY - 18 + 11, 0, 64);
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
				this.apdat_.resCom_.DrawSeb(g, column2X + 2, drawY, 131, road);
				g.PopMatrix();
				// The numeric road value is drawn only in weather 0, and only when it is 80 or
				// less.
				if (weather == 0)
				{
					int roadValue = circuit.stageRoads_[road];
					if (roadValue <= 80)
					{
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
						this.apdat_.DrawNumImage(g, 127, string.Empty, (long)roadValue, ";", column2X + 2 + 5, drawY + 9, 0f, 2);
						g.PopMatrix();
					}
				}
				g.SetColor(data.ChipModel.ROADTYPECOLORS[road]);
				g.DrawString(data.CarData.SPECKNAMES[22 + road], column2X + 17, drawY);
				g.DrawString(circuit.GetCourseKm(courseIndex, 1), rect[7] - 10, drawY, 4);
				drawY += 18;
				g.SetColor(30, 30, 30);
				// A temperature level of -1 tints the place and temperature text blue, 1 tints it
				// orange-red, and other levels leave it dark grey.
				int temperatureLevel = data.EntryData.GetTemperaturesLevel(temperature);
				if (temperatureLevel == -1)
				{
					g.SetColor(0, 128, 255);
				}
				if (temperatureLevel == 1)
				{
					g.SetColor(255, 64, 0);
				}
				this.apdat_.DrawCircuitIcon(g, column2X, drawY, entry, circuit, false);
				g.DrawText(circuit.place_, column2X + 17, drawY, 41f, 0);
				int weatherIcon = data.EntryData.WEATHERICONS[weather];
				// Weather codes whose icon entry is -1 draw no icon, only the temperature.
				if (weatherIcon != -1)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
					this.apdat_.resCom_.DrawSeb(g, rect[7] - 46, drawY, 134, weatherIcon);
					g.PopMatrix();
				}
				g.DrawString(this.apdat_.GetTemperature("<0>℃", temperature), rect[7] - 10, drawY, 4);
				// Only normal entries get the footer: a ruled line, the rank points with a gauge,
				// then up to three prize and effect slots.
				if (!isMatch && !isRival)
				{
					game.DataPack winningPrize = entry.GetPrizeItem(0);
					game.DataPack particPrize = entry.GetPrizePartic();
					drawY = rect[8] - 26 - 18;
					g.SetColor(AppData.COLOR_RULED_LINE);
					g.FillRect(rect[9] + 2, drawY, rect[10] - 4, 1f);
					drawY += 7;
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("ﾗﾝｸﾎﾟｲﾝﾄ"), rect[9] + 10, drawY);
					g.SetColor(30, 30, 30);
					g.DrawString("+" + entry.GetRankPoint(0), valueRight + 20, drawY, 4);
					drawX = column2X + 20;
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					this.apdat_.resCom_.DrawSeb(g, drawX, drawY - 1, 163, 0);
					g.PopMatrix();
					// The gauge gets the player's current rank points from save slot 61, the
					// points needed for the next rank and the points this race adds.
					this.apdat_.DrawRankGauge(g, drawX, drawY + 6, rect[7] - 10 - drawX, this.apdat_.save_.ints[61], this.apdat_.GetNextRankPoint(-1), entry.GetRankPoint(0));
					drawY += 18;
					drawX = valueRight - 30 - 2 - 16 + 20;
					int shown = 0;
					// The slots are the winning prize, the participation prize and the special
					// effect. A slot is skipped when its pack is null or specialEffectId_ is -1,
					// and shown counts those drawn.
					for (int slot = 0; slot < 3; slot++)
					{
						string label = null;
						game.DataPack pack = null;
						bool acquired = false;
						int labelX = rect[9] + 10;
						int valueX = rect[7] - 10;
						labelWidth = 0;
						if (slot == 0)
						{
							label = MyFormBase.LT("優勝賞品");
							pack = winningPrize;
							acquired = entry.acquireWinningPrize_;
							labelWidth = 52;
							if (pack == null)
							{
								continue;
							}
						}
						if (slot == 1)
						{
							label = MyFormBase.LT("参加賞");
							pack = particPrize;
							acquired = entry.acquireParticPrize_;
							labelWidth = 40;
							if (pack == null)
							{
								continue;
							}
						}
						if (slot == 2)
						{
							label = string.Empty;
							if (entry.specialEffectId_ == -1)
							{
								continue;
							}
						}
						// The first drawn slot keeps its label at the left and ends its value at
						// valueRight+20. Later slots move the label to column2X+20 and keep the
						// value at the right edge.
						if (shown == 0)
						{
							valueX = valueRight + 20;
						}
						else
						{
							labelX = column2X + 20;
						}
						g.SetColor(60, 100, 200);
						g.DrawText(label, labelX, drawY, labelWidth, 0);
						if (slot < 2)
						{
							// A prize already acquired shows a half-scale mark instead of its
							// value.
							if (acquired)
							{
								g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
								this.apdat_.resGame_.DrawSebAnchor(g, valueX, drawY - 1.5f, 81, 0, 4);
								g.PopMatrix();
							}
							else
							{
								data.ItemData item = pack.Get<data.ItemData>();
								// Item id 0 is shown as money. Ids 3 to 5 are drawn as a scaled
								// number with an icon, and any other item as a count with an icon.
								if (item.id_ == 0)
								{
									g.SetColor(30, 30, 30);
									g.DrawString(MyFormBase.YEN((long)pack.opt_[0]), valueX, drawY, 4);
								}
								else if (item.id_ == 3 || item.id_ == 4 || item.id_ == 5)
								{
									int amount = pack.opt_[0];
									int figures = Util.GetNumFigures(amount);
									int commas = (figures - 1) / 3;
									// The width allows 7 per digit, 6 per comma and 16 for the
									// icon. Example: 12345 has 5 digits and 1 comma, giving 57, so
									// the scale is 49/57, about 0.86. Amounts that fit in 49 keep
									// scale 1.
									int fuelWidth = figures * 7 + commas * 6 + 16;
									float scale = AppData.ClampMax(49f / fuelWidth, 1f);
									g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
									this.apdat_.DrawNumFuel(g, amount, valueX, drawY + 1 + 5, item, 36);
									this.apdat_.DrawIcon(g, valueX - fuelWidth * scale, drawY - 2 + (16f - 16f * scale) / 2f, item, false, false);
									g.PopMatrix();
								}
								else
								{
									int numWidth = this.apdat_.DrawItemNum(g, valueX, drawY + 1, item, pack.opt_[0], 4);
									this.apdat_.DrawIcon(g, valueX - numWidth - 18, drawY - 2, item, false, false);
								}
							}
						}
						else
						{
							string effectText = string.Empty;
							// Effect 0 stores its value in hundredths, and only the tenths digit
							// is kept. Example: 150 gives "1.5", while 105 gives "1" because its
							// tenths digit is zero.
							if (entry.specialEffectId_ == 0)
							{
								effectText = string.Empty + entry.specialEffectValue_ / 100;
								if (entry.specialEffectValue_ % 100 / 10 > 0)
								{
									effectText = effectText + "." + entry.specialEffectValue_ % 100 / 10;
								}
								effectText = MyFormBase.LT(string.Empty, effectText);
							}
							g.SetColor(30, 30, 30);
							g.DrawString(effectText, labelX, drawY);
						}
						// A thin vertical rule goes just left of the second slot's label.
						if (shown == 1)
						{
							g.SetColor(AppData.COLOR_RULED_LINE);
							g.FillRect(labelX - 5, drawY, 1f, 11f);
						}
						shown++;
					}
					// When no slot was drawn, the row shows the qualification text instead, or a
					// placeholder when GetQualification returned null.
					if (shown == 0)
					{
						string conditionLabel = MyFormBase.LT("出走条件");
						g.SetColor(60, 100, 200);
						g.DrawText(conditionLabel, rect[9] + 10, drawY, rect[10] - 20, 0);
						drawX = rect[9] + 10 + g.StringWidth(conditionLabel) + 10;
						if (qualification != null)
						{
							g.SetColor(30, 30, 30);
							g.DrawText(qualification, drawX, drawY, rect[7] - 5 - drawX, 0);
						}
						else
						{
							g.SetColor(30, 30, 30);
							g.DrawString(MyFormBase.LT("無し"), valueRight + 20, drawY, 4);
						}
					}
				}
				g.PopFont();
				// Buttons sit at the footer position, and which set is drawn depends on type_.
				posY = GetBoxFooterY(rect[8]);
				if (this.type_ == 127)
				{
					// Type 127 splits the footer into two buttons. Their touch ids are 131072
					// combined with the button index (0 or 1), and the second button uses button
					// style 2.
					for (int i = 0; i < 2; i++)
					{
						int[] area = this.apdat_.GetEvenlyDivisionArea(rect[9], rect[7], 0, i, 2, true);
						int buttonType = 1;
						if (i == 1)
						{
							buttonType = 2;
						}
						int[] button = DrawButton(g, new ButtonRender((Graphics btnG, int btnX, int btnY, int btnW, int btnH) =>
						{
							string label = (i == 0) ? MyFormBase.LT("挑戦する") : MyFormBase.LT("他を探す");
							btnG.PushFont(9);
							int textX = btnX + btnW / 2;
							int textY = btnY + 9;
							if (i == 1)
							{
								btnG.PushFont(8);
								string fee = MyFormBase.YEN(500L);
								this.apdat_.resGame_.DrawSebAnchor(btnG, btnX + 20, btnY + btnH / 2 - 1, 119, 0, 34);
								int feeWidth = 8 + btnG.StringWidth(fee);
								int feeX = btnX + 20 - feeWidth / 2;
								int feeY = btnY + btnH - 10;
								g.SetColor(255, 255, 255, 128);
								g.FillRect(feeX - 1, feeY, feeWidth + 2, 9f);
								btnG.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
								this.apdat_.resCom_.DrawSeb(btnG, feeX, feeY + 1, 93);
								btnG.PopMatrix();
								feeX += 8;
								btnG.SetColor(30, 30, 30);
								// The 500 fee on the second button turns red when the player can't
								// afford it.
								if (!this.apdat_.CheckMoney(500L))
								{
									btnG.SetColor(255, 0, 0);
								}
								Util.DrawStringShadow(btnG, fee, feeX, feeY, Graphics.GetColorOfRGB(255, 255, 255));
								btnG.PopFont();
								textX += 20;
							}
							btnG.SetColor(255, 255, 255);
							btnG.DrawStringBold(label, textX, textY, Graphics.GetColorOfRGB(60, 100, 200), 2);
							btnG.PopFont();
						}), area[2], posY - 2, this.apdat_.resGame_.seb[38], buttonType, 80, this.view_.CheckTouch(3, 131072 | i), 2);
						surface.GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3], 131072 | i, bririlin.unity.surface.TouchOption.Create(1024));
					}
				}
				else if (this.type_ == 149)
				{
					// Types 149 and 130 each draw one centred button, both with the touch id
					// 1310720 and different labels.
					int[] button = DrawButton(g, new ButtonRender((Graphics btnG, int btnX, int btnY, int btnW, int btnH) =>
					{
						string label = MyFormBase.LT("勝負する");
						btnG.PushFont(12);
						int textX = btnX + btnW / 2;
						int textY = btnY + 8;
						btnG.SetColor(255, 255, 255);
						btnG.DrawTextBold(label, btnX, textY, btnW, Graphics.GetColorOfRGB(60, 100, 200), 2);
						btnG.PopFont();
					}), 120, posY - 2, this.apdat_.resGame_.seb[38], 1, 80, this.view_.CheckTouch(3, 1310720), 2);
					GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3], 1310720, bririlin.unity.surface.TouchOption.Create(1024));
				}
				else if (this.type_ == 130)
				{
					int[] button = DrawButton(g, new ButtonRender((Graphics btnG, int btnX, int btnY, int btnW, int btnH) =>
					{
						string label = MyFormBase.LT("受けて立つ");
						btnG.PushFont(12);
						int textX = btnX + btnW / 2;
						int textY = btnY + 8;
						btnG.SetColor(255, 255, 255);
						btnG.DrawTextBold(label, btnX, textY, btnW, Graphics.GetColorOfRGB(60, 100, 200), 2);
						btnG.PopFont();
					}), 120, posY - 2, this.apdat_.resGame_.seb[38], 1, 80, this.view_.CheckTouch(3, 1310720), 2);
					GameView.AddTouch(g, 3, button[0], button[1], button[2], button[3], 1310720, bririlin.unity.surface.TouchOption.Create(1024));
				}
				else if (this.type_ == 156)
				{
					g.SetColor(0, 0, 0);
					int[] button = this.DrawCommand(g, MyFormBase.LT("昇格する"), 120, posY, 2, true, 10, true);
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}
				else
				{
					g.SetColor(0, 0, 0);
					int[] button = this.DrawCommand(g, MyFormBase.LT("参加する"), 120, posY, 2, true, 10, true);
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}
				if (isMatch || isRival)
				{
					OnlineTeam rivalTeam = null;
					game.DataPack[] prizes = null;
					int money = 0;
					game.DataPack firstPrize = null;
					if (isMatch)
					{
						rivalTeam = this.matchRaceTeams_[index];
						prizes = this.matchRacePrizes_[index];
						money = this.matchRaceMonies_[index];
						firstPrize = prizes.Length > 0 ? prizes[0] : null;
					}
					// value1_ == -1 forces the win percentage to be computed. A match race
					// computes it from the team and the conditions, a rival race reads it from the
					// entry, and the shown value2_ restarts at 0.
					if (this.value1_ == -1)
					{
						if (isMatch)
						{
							this.value1_ = this.apdat_.GetWinningPercentage(entry, this.matchRaceTeams_[index], road, weather, temperature, circuitInfo[1], null, null);
						}
						else
						{
							this.value1_ = entry.winningPercent_;
						}
						this.value2_ = 0;
					}
					int diff = this.value1_ - this.value2_;
					// The shown value moves a third of the remaining gap each frame, at least 1.
					// Example: from 0 toward 60 it shows 20, 33, 42, 48 and so on until it reaches
					// 60.
					if (diff > 0)
					{
						this.value2_ += AppData.ClampMin(diff / 3, 1);
					}
					if (diff < 0)
					{
						this.value2_ += AppData.ClampMax(diff / 3, -1);
					}
					column2X = valueRight + 10;
					column2X = valueRight + (120 - valueRight) / 2;
					drawY = rect[6] + 48 + 5;
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					this.apdat_.resGame_.DrawSebAnchor(g, column2X, drawY, 115, 0, 34);
					g.PopMatrix();
					// The digit image depends on the target: 157 at 30 or less, 158 at 70 or more,
					// and 159 in between.
					int numImage = 159;
					if (this.value1_ <= 30)
					{
						numImage = 157;
					}
					if (this.value1_ >= 70)
					{
						numImage = 158;
					}
					this.apdat_.DrawNumImage(g, numImage, string.Empty, (long)this.value2_, ":", column2X, drawY + 4, 0f, 34);
					g.PushFont(6);
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("勝 率"), column2X, drawY - 6, 66);
					g.PopFont();
				}
			}
		}
	}
}
