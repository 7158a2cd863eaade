/*
 * Draws one frame of the main game view on top of the off-screen map image. The layers are eggs on
 * the buildings listed under model index 249, energy gauges, car status boxes over drivers, the
 * fuel, nitro and grain bars with timed items, the drag guide, the match bar, popups, the bottom
 * help line, and the fade overlays. state_ chooses which layers appear: 0 is a fade-in, 5 a fade
 * to black, and 6 to 9 are the build, road, removal and relocate modes. Finish, ChangeState and
 * SetStateSoftLabel reset the fields for each state and pick soft key labels from softLabels_.
 */
using System;
using data;
using game;
using game.map;
using game.multiplay;
using game.ui;
using java.lang;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using dalviren.bsp;
using main;
using surface;
namespace form
{
	public partial class GameForm : MyFormBase, JRunnable
	{
		private void DrawMain(Graphics g)
		{
			// The z-sort list is cleared at the start of every frame.
			apdat_.ClearZSortObjects();
			errLine_ = 4;
			g.DrawScaledImage(offGameScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());
			foreach (Building building in apdat_.mapFactory_.modelBuildings_[249])
			{
				foreach (Building.HenParam.Egg egg in building.hen_.layEggs_)
				{
					// A map position becomes a screen position by adding the view origin minus the
					// camera and then applying scale_ as a percentage: chip x 100, egg x 5, VIEW_X
					// 0 and camX_ 45 at scale_ 200 give (100 + 5 - 45) * 200 / 100 = 120.
					float eggX = (float)(building.mapchip_.GetDrawX() + egg.x_ + (VIEW_X - camX_)) * (float)scale_ / 100f;
					if (egg.state_ == 0)
					{
						float eggY = (float)(building.mapchip_.GetDrawY() + egg.y_ + (VIEW_Y - camY_)) * (float)scale_ / 100f;
						// A state-0 egg is drawn at half scale: a dark 4 by 1 shadow on the
						// ground, then its icon raised by h_. The matrix is popped before the next
						// egg.
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
						g.SetColor(0, 0, 0, 128);
						g.FillRect(eggX - 2f, eggY, 4f, 1f);
						eggY = (float)(building.mapchip_.GetDrawY() + egg.y_ - egg.h_ + (VIEW_Y - camY_)) * (float)scale_ / 100f;
						apdat_.DrawIcon(g, eggX - 4f, eggY - 8f, apdat_.itemData_[egg.egg_], false, false);
						g.PopMatrix();
					}
					else
					{
						float eggY = (float)(building.mapchip_.GetDrawY() + egg.y_ - 6 + (VIEW_Y - camY_)) * (float)scale_ / 100f;
						apdat_.DrawIcon(g, eggX - 8f, eggY - 8f, apdat_.itemData_[egg.egg_], false, false);
						// Other eggs sit 6 pixels higher, and sprite 83 plays only while frame_ is
						// below its frame count.
						if (egg.frame_ < apdat_.resCom_.seb[83].GetMaxFrame())
						{
							apdat_.resCom_.DrawSeb(g, eggX, eggY, 83, egg.frame_);
						}
					}
				}
			}
			for (int i = 0; i < apdat_.humans_[0].Size(); i++)
			{
				Human human = (Human)apdat_.humans_[0].ElementAt(i);
				Character character = human.GetCharacter();
				// Gauges appear only for characters with flag 12 set and energy below their
				// maximum.
				if (character.Check(12L) && character.energy_ < character.GetEnergyMax())
				{
					// The cast to int truncates the position before scale_ is applied.
					int x = (int)(human.x_ + (float)(VIEW_X - camX_)) * scale_ / 100;
					int y = (int)(human.y_ + (float)(VIEW_Y - camY_)) * scale_ / 100;
					apdat_.DrawEnergyGauge(g, x, y + 20 - 45 * scale_ / 100, character.energy_, character.GetEnergyMax(), 0.5f * (float)scale_ / 100f);
				}
			}
			for (int j = 0; j < apdat_.humans_[1].Size(); j++)
			{
				Human driver = (Human)apdat_.humans_[1].ElementAt(j);
				// Drivers with belong_ -1 are skipped; any other belong_ is used directly as an
				// index into groups_.
				if (driver.belong_ == -1)
				{
					continue;
				}
				Group group = apdat_.groups_[driver.belong_];
				Car car = group.car_;
				bool showStatus = car.IsDevelop() || car.state_ == 2;
				if (showStatus)
				{
					int baseX = (int)(driver.x_ - 2f - 10f + (VIEW_X - camX_));
					baseX = baseX * scale_ / 100;
					int baseY = (int)(driver.y_ - 1f - 44f + (VIEW_Y - camY_));
					baseY = baseY * scale_ / 100;
					g.PushMatrix(Matrix.ScaleTemporary((float)scale_ / 100f, (float)scale_ / 100f, 0f, 0f));
					g.BeginLocalCoordination(ref baseX, ref baseY);
					apdat_.resGame_.DrawSeb(g, baseX, baseY, 34, 0);
					int boxX = baseX - 28;
					int boxY = baseY - 56;
					// showCarStatus_ caches specks 1 to 3 for each group. Zero counts as not
					// filled yet, so a real value of zero is read again every frame.
					if (showCarStatus_[group.id_][0] == 0)
					{
						showCarStatus_[group.id_][0] = group.car_.GetSpeck(1, true, true);
					}
					if (showCarStatus_[group.id_][1] == 0)
					{
						showCarStatus_[group.id_][1] = group.car_.GetSpeck(2, true, true);
					}
					if (showCarStatus_[group.id_][2] == 0)
					{
						showCarStatus_[group.id_][2] = group.car_.GetSpeck(3, true, true);
					}
					apdat_.DrawNumImage(g, 57, showCarStatus_[group.id_][0], boxX + 41, boxY + 2, 0, 4);
					apdat_.DrawNumImage(g, 57, showCarStatus_[group.id_][1], boxX + 41, boxY + 2 + 12, 0, 4);
					apdat_.DrawNumImage(g, 57, showCarStatus_[group.id_][2], boxX + 41, boxY + 2 + 24, 0, 4);
					int k = 0;
					int l = showCarStatusAdd_[group.id_].Length;
					while (k < l)
					{
						int numImage = -1;
						// Each added value picks number image 25 when negative and 24 when
						// positive, and zero draws nothing. The magnitude is drawn, and its x
						// eases over 5 steps of showCarStatusFrame_.
						if (showCarStatusAdd_[group.id_][k] < 0)
						{
							numImage = 25;
						}
						else
						{
							if (showCarStatusAdd_[group.id_][k] > 0)
							{
								numImage = 24;
							}
						}
						if (numImage != -1)
						{
							apdat_.DrawNumImage(g, numImage, ";", JMath.Abs(showCarStatusAdd_[group.id_][k]), string.Empty, boxX + 39 + Graph.Easing(0, 4, 5, showCarStatusFrame_[group.id_][k], 80), boxY + 2 + 12 * k - 1, 0f, 0);
						}
						k++;
					}
					g.EndLocalCoordination();
					g.PopMatrix();
				}
			}
			// The top bar, the resource bars and the item timers are hidden while form 169 is
			// open.
			if (!isSharing())
			{
				DrawTopBar(g);
				int barY = VIEW_Y + 1;
				int barCount = 2;
				// Flag 67108864 adds a third bar. Bars stack down from VIEW_Y + 1 in steps of 15,
				// and the item icons continue below them.
				if (apdat_.Check(67108864))
				{
					barCount = 3;
				}
				for (int m = 0; m < barCount; m++)
				{
					int barWidth = 87;
					int barX = VIEW_X + VIEW_W - 1;
					int current = 0;
					int max = 0;
					int iconId = 0;
					int checkFlag = 0;
					if (m == 0)
					{
						current = displayValue_[1];
						max = apdat_.GetFuelMax();
						iconId = 206;
						checkFlag = 512;
					}
					if (m == 1)
					{
						current = displayValue_[2];
						max = apdat_.GetNitroMax();
						iconId = 207;
						checkFlag = 512;
					}
					if (m == 2)
					{
						current = displayValue_[3];
						max = apdat_.GetGrainMax();
						iconId = 250;
						checkFlag = 512;
					}
					// The highlight is on only when the form is active, flag 512 is set and the
					// value is below its maximum.
					apdat_.DrawFuelNitroBox(g, barX, barY, barWidth, current, max, iconId, Active() && apdat_.Check(checkFlag) && current < max, 4);
					barY += 15;
				}
				for (int itemIndex = apdat_.usingItems_.Count - 1; itemIndex >= 0; itemIndex--)
				{
					long[] usingItem = apdat_.usingItems_[itemIndex];
					ItemData itemData = apdat_.itemData_[(int)usingItem[0]];
					// Items are laid from right to left 17 pixels apart, and each one also moves
					// 16 pixels down.
					int iconX = VIEW_X + VIEW_W - 17 - itemIndex * 17;
					apdat_.DrawIcon(g, iconX, barY, itemData, true, false);
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					// usingItem holds the id, the start time and the duration: remaining =
					// duration - (now - start), floored at 0. An item started 10000 ms ago with
					// 30000 ms in total leaves 20000.
					long time = AppData.ClampMin(usingItem[2] - (AppData.GetTimeMillis() - usingItem[1]), 0L);
					apdat_.DrawTimeDigital(g, iconX + 8, barY + 13, time, 2);
					g.PopMatrix();
					barY += 16;
				}
			}
			g.SetOrigin(0f, 0f);
			g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			if (state_ == 6 || state_ == 7 || state_ == 9 || state_ == 8)
			{
				// The drag guide shows only when touch 17 is a first touch, no track is being
				// built and touchBuildDrag_ is set; touchBuildDragFrame_ counts its frames.
				if (view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
				{
					touchBuildDragFrame_++;
					int alpha = 255;
					// The guide stays fully opaque for 20 frames, then eases from 255 to 0 over
					// the next 20.
					if (touchBuildDragFrame_ > 20)
					{
						alpha = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
					}
					if (alpha > 0)
					{
						g.SetRenderMode(1, alpha);
						int[] cell = GetCurCellLocation();
						int cellX = cell[0];
						int cellY = cell[1];
						int[] position = apdat_.GetIsometric(cellX, cellY);
						// Inside the map data, the cursor uses the chip's own draw position
						// instead of the plain isometric one.
						if (apdat_.mapFactory_.CheckDataRange(cellX, cellY))
						{
							position[0] = apdat_.mapFactory_.mapchips_[cellY][cellX][0].GetDrawX();
							position[1] = apdat_.mapFactory_.mapchips_[cellY][cellX][0].GetDrawY();
						}
						int cursorX = VIEW_X + (position[0] + 30 - camX_) * scale_ / 100;
						int cursorY = VIEW_Y + (position[1] + 15 - camY_) * scale_ / 100;
						apdat_.resGame_.DrawSeb(g, cursorX + 60, cursorY - 30, 58, 0);
						apdat_.resGame_.DrawSeb(g, cursorX + 60, cursorY + 30, 58, 1);
						apdat_.resGame_.DrawSeb(g, cursorX - 60, cursorY + 30, 58, 2);
						apdat_.resGame_.DrawSeb(g, cursorX - 60 - 2, cursorY - 30 - 7, 58, 3);
						g.SetRenderMode();
					}
					int lastTouchX = view_.lastTouchX;
					int lastTouchY = view_.lastTouchY;
					int width = VIEW_W;
					int height = VIEW_H - 18;
					// A touch within 24 pixels of an edge draws an arrow strip on that edge; the
					// bottom edge used here is 18 pixels above the end of the view.
					if (lastTouchY < VIEW_Y + 24)
					{
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[56], 0, width, -1);
						apdat_.resGame_.DrawSeb(g, VIEW_X + width / 2, VIEW_Y, 57, 0);
					}
					if (lastTouchX > VIEW_X + width - 24)
					{
						apdat_.DrawSebScale(g, VIEW_X + width, VIEW_Y, apdat_.resGame_.seb[56], 1, -1, height);
						apdat_.resGame_.DrawSeb(g, VIEW_X + width, VIEW_Y + height / 2, 57, 1);
					}
					if (lastTouchY > VIEW_Y + height - 24)
					{
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + height, apdat_.resGame_.seb[56], 2, width, -1);
						apdat_.resGame_.DrawSeb(g, VIEW_X + width / 2, VIEW_Y + height, 57, 2);
					}
					if (lastTouchX < VIEW_X + 24)
					{
						apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[56], 3, -1, height);
						apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + height / 2, 57, 3);
					}
				}
			}
			g.ClearClip();
			// The match bar appears when flag 4096 is set and state_ is not 0. Touch 43 covers it,
			// 50 wide, or 100 wide when there is a challenger.
			if (apdat_.Check(4096) && state_ != 0)
			{
				int barTop = VIEW_Y;
				BattleLog matchChallenger = apdat_.GetMatchChallenger();
				int challengerFrame = (matchChallenger != null) ? 1 : 0;
				bool touched = view_.CheckTouch(43);
				if (touched)
				{
					g.PushBlendMode(1, 255, 255, 255, 128);
				}
				apdat_.resGame_.DrawSeb(g, 0f, barTop, DLGID_TESTLIMIT, challengerFrame);
				apdat_.resCom_.DrawSeb(g, 1f, barTop, 135);
				apdat_.DrawNumImage(g, 136, apdat_.GetLeaguePoint(), 20f, barTop + 2, 0, 0);
				int friendId = (matchChallenger != null) ? matchChallenger.vsFriendid_ : (-1);
				// A change of challenger restarts vsTime_ at -10, so the speech bubble waits 10
				// frames and then shows for 60.
				if (vsFriendId_ != friendId)
				{
					vsFriendId_ = friendId;
					vsTime_ = -10;
				}
				vsTime_++;
				if (matchChallenger != null)
				{
					int ownerX = 85;
					int ownerY = barTop + 14;
					g.PushClip(0f, barTop + 1, 240f, 12f);
					apdat_.DrawOwner(g, ownerX, ownerY, 0, 2, matchChallenger.team_.owner_);
					g.PopClip();
					if (0 <= vsTime_ && vsTime_ < 60)
					{
						apdat_.DrawFukidashi(g, ownerX, ownerY - 11, 40, vsTime_, 1f);
					}
				}
				if (touched)
				{
					g.PopBlendMode();
				}
				if (apdat_.IsTouchGuideVisible(14) && apdat_.IsTopForm(this))
				{
					// The hint sprite shifts by one pixel every 10 frames of loopCounter_.
					apdat_.resCom_.DrawSeb(g, 95 - loopCounter_ / 10 % 2, barTop + 5, 113, 0);
				}
				bool hasNew = false;
				int i2 = 0;
				int len = apdat_.matchLog_.Length;
				// The search stops at the first new_ entry in any matchLog_ list.
				while (i2 < len)
				{
					int j2 = 0;
					int count = apdat_.matchLog_[i2].Count;
					while (j2 < count)
					{
						if (apdat_.matchLog_[i2][j2].new_)
						{
							hasNew = true;
							break;
						}
						j2++;
					}
					if (hasNew)
					{
						break;
					}
					i2++;
				}
				if (hasNew)
				{
					apdat_.DrawNew(g, 37f, barTop - 1, 0, 0.67f);
				}
				surface.GameView.AddTouch(g, 43, 0, barTop, matchChallenger == null ? 50 : 100, 14, 1310720, TouchOption.Create(4).Margin(10, 10, 10, 10));
			}
			if (apdat_.IsTopForm(this))
			{
				if (state_ == 1 || state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
				{
					// Popups are clipped to end 20 pixels above the bottom of the screen.
					int messageBottom = view_.GetGameHeight() - 20;
					g.SetClip(VIEW_X, VIEW_Y, VIEW_W, messageBottom - VIEW_Y);
					apdat_.DrawPopupMessage(g, messageBottom);
					apdat_.DrawPopupMessage(g, messageBottom, true);
					g.ClearClip();
				}
			}
			if (state_ == 1 || state_ == 0)
			{
				bool active = Active();
				if (!apdat_.IsTopMenu())
				{
					// When the form is not active, the factory info is drawn dimmed with blend
					// mode 3.
					if (!active)
					{
						g.PushBlendMode(3, 0);
					}
					DrawFactoryInfo(g, active);
					if (!active)
					{
						g.PopBlendMode();
					}
				}
			}
			if (state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
			{
				int bottom = view_.GetGameHeight();
				apdat_.resGame_.DrawSebAnchor(g, 0f, bottom, 71, 64);
				int textY = bottom - 14;
				g.PushFont(10);
				if (state_ == 6)
				{
					ChipModel chipModel = apdat_.chipModels_[buildNo_];
					string name = chipModel.name_;
					int buildCost = chipModel.buildCost_;
					// While buildEffectWait_ is above zero, the just-built message shows, and its
					// wording depends on whether the model has a build time.
					if (buildEffectWait_ > 0)
					{
						string message = (chipModel.GetBuildTime() != 0L) ? LT("<0> を建てたよ！", name) : LT("<0> を敷設したよ！", name);
						g.SetColor(255, 255, 255);
						g.DrawString(message, 8f, textY);
					}
					else
					{
						int impossibleReason = -1;
						int price = -1;
						MapChip cursorChip = GetCursorChip();
						if (cursorChip != null)
						{
							if (IsBuildPossible(buildNo_, cursorChip.GetXi(), cursorChip.GetYi()))
							{
								g.SetColor(255, 255, 255);
								g.DrawString(LT("住所(<0>,<1>)", new StringBuffer(0).Append(cursorChip.GetXi()).Append("\t").Append(cursorChip.GetYi()).ToString()), 8f, textY);
								price = buildCost;
							}
							else
							{
								impossibleReason = GetBuildPossible(buildNo_, cursorChip.GetXi(), cursorChip.GetYi());
							}
						}
						else
						{
							impossibleReason = 1;
						}
						if (price != -1)
						{
							string priceText = YEN(price);
							// The price shows red when it is above the money in save_.lngs[0] and
							// cyan otherwise; the road and removal prices follow the same rule.
							if (price > apdat_.save_.lngs[0])
							{
								g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
							}
							else
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
							}
							g.DrawString(priceText, view_.GetGameWidth() - 8, textY, 4);
						}
						if (impossibleReason != -1)
						{
							string buildImpossibleExplain = GetBuildImpossibleExplain(impossibleReason);
							g.SetColor(255, 255, 255);
							g.DrawString(buildImpossibleExplain, 8f, textY);
						}
					}
				}
				if (state_ == 7)
				{
					ChipModel roadModel = apdat_.chipModels_[buildNo_];
					string roadName = roadModel.name_;
					int roadPrice = GetBuildRoadPrice(buildNo_);
					// buildRoadStartX_ of -1 means no start point has been chosen yet.
					if (buildRoadStartX_ == -1)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawString(LT("道路を始める場所をタッチしてね！", roadName), 8f, textY);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawString(LT("どこまで敷きますか？"), 8f, textY);
						if (roadPrice != -1)
						{
							string priceText = YEN(roadPrice);
							if (roadPrice > apdat_.save_.lngs[0])
							{
								g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
							}
							else
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
							}
							g.DrawString(priceText, view_.GetGameWidth() - 8, textY, 4);
						}
					}
				}
				if (state_ == 8)
				{
					int removalPrice = -1;
					MapChip mapChip = GetCursorChip();
					string modelName = null;
					if (buildRoadStartX_ == -1)
					{
						if (mapChip != null && mapChip.GetModel() != null && mapChip.Check(256))
						{
							ChipModel model = mapChip.GetModel();
							modelName = model.name_;
							removalPrice = model.removalCost_;
						}
						if (modelName != null)
						{
							g.SetColor(255, 255, 255);
							g.DrawString(LT("<0> を撤去するよ！", modelName), 8f, textY);
						}
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawString(LT("どこまで撤去しますか？"), 8f, textY);
						removalPrice = GetDestructRoadPrice(destructRoadModel_);
					}
					// Only a positive removal price is shown.
					if (removalPrice > 0)
					{
						string priceText = YEN(removalPrice);
						if (removalPrice > apdat_.save_.lngs[0])
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(priceText, view_.GetGameWidth() - 8, textY, 4);
					}
				}
				if (state_ == 9)
				{
					int relocatePrice = -1;
					MapChip relocateChip = GetCursorChip();
					if (buildNo_ != -1)
					{
						g.SetColor(255, 255, 255);
						// With the cursor on the source cell, the same frame asks for a
						// destination, and a different frame means turning the facility in place.
						if (relocateChip != null && relocateChip.GetXi() == replaceFromX_ && relocateChip.GetYi() == replaceFromY_)
						{
							if (buildFrame_ == relocateChip.GetFrame())
							{
								g.DrawString(LT("どこに移動しますか？"), 8f, textY);
							}
							else
							{
								g.DrawString(LT("その場で回転します"), 8f, textY);
							}
						}
						else
						{
							g.DrawString(LT("どこに配置しますか？"), 8f, textY);
							relocatePrice = 0;
						}
					}
					else
					{
						string modelName = null;
						if (relocateChip != null && relocateChip.GetModel() != null && IsBuildPossible(buildNo_, relocateChip.GetXi(), relocateChip.GetYi()))
						{
							ChipModel relocateModel = relocateChip.GetModel();
							modelName = relocateModel.name_;
						}
						if (modelName != null)
						{
							g.SetColor(255, 255, 255);
							g.DrawString(LT("<0> を移動するよ！", modelName), 8f, textY);
							relocatePrice = 0;
						}
						else
						{
							g.SetColor(255, 255, 255);
							g.DrawString(LT("どの施設を配置換えしますか？"), 8f, textY);
						}
					}
					if (relocatePrice > 0)
					{
						string priceText = YEN(relocatePrice);
						if (relocatePrice > apdat_.save_.lngs[0])
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
						}
						g.DrawString(priceText, view_.GetGameWidth() - 8, textY, 4);
					}
				}
				g.PopFont();
			}
			g.ClearClip();
			g.SetOrigin(0f, 0f);
			if (state_ == 5)
			{
				// frame_ drives a 5-frame ease for the black fill, and render mode 0 is restored
				// after it.
				int fadeAlpha = Graph.Easing(255, 0, 5, frame_, 0);
				g.SetRenderMode(1, fadeAlpha, 255 - fadeAlpha);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
			if (state_ == 0)
			{
				g.SetOrigin(0f, 0f);
				int top = 0;
				int fadeHeight = view_.GetGameHeight() - top;
				g.BeginGLRender(true);
				int step = 2;
				int row = 0;
				while (row < fadeHeight)
				{
					// Rows are 2 pixels high, and the last one is trimmed so the fill never runs
					// past the bottom.
					int rowHeight = AppData.ClampMax(step, fadeHeight - row);
					int rowAlpha = 255;
					// A row's alpha depends on its distance from the middle plus an offset that
					// eases from half the height to minus half the height over 5 frames of
					// startFrame_, so rows near the middle clear first.
					int distance = Math.Abs(fadeHeight / 2 - (row + rowHeight / 2));
					rowAlpha = Graph.Easing(0, 255, fadeHeight / 2, distance + Graph.Easing(fadeHeight / 2, -fadeHeight / 2, 5, startFrame_ - 1, 0), -80);
					g.SetColor(0, 0, 0, rowAlpha);
					g.FillRect(0f, (float)(top + row), (float)view_.GetGameWidth(), (float)rowHeight);
					row += step;
				}
				g.EndGLRender(false);
				startFrame_++;
			}
			// IsVIP picks image 186 over 185, and touch 63 covers the image at (10, 50).
			Image im = GameDefines.IsVIP ? apdat_.resGame_.img[186] : apdat_.resGame_.img[185];
			g.DrawImage(im, 10f, 50f);
			surface.GameView.AddTouch(g, 63, 10, 50, im.GetWidth(), im.GetHeight(), 0);
			// IsShowGet works once: it is cleared before VipShowInfo is pushed, and VipShowInfo is
			// then set to null.
			if (GameDefines.IsShowGet)
			{
				GameDefines.IsShowGet = false;
				Push(GameDefines.VipShowInfo.ToString());
				GameDefines.VipShowInfo = null;
			}
		}

		public override bool Resume()
		{
			return base.Resume();
		}

		public override bool Finish()
		{
			base.Finish();
			// In state 4 the resources stay in place; every other state releases the humans,
			// effects, popups and the off-screen image.
			if (state_ == 4)
			{
				return true;
			}
			bspHuman_ = null;
			apdat_.ClearPopupMessages();
			apdat_.effect_.RemoveAllElements();
			apdat_.RemoveAllHumans(true);
			if (offGameScreen_ != null)
			{
				offGameScreen_.Dispose();
			}
			offGameScreen_ = null;
			return true;
		}

		public void ChangeState(int state)
		{
			SetStateSoftLabel(state);
			frame_ = 0;
			// startFrame_ restarts only for state 0, whose fade reads it.
			if (state == 0)
			{
				startFrame_ = 0;
			}
			dialog_ = null;
			state_ = state;
			if (state == 1)
			{
				// Entering state 1 sets every group's carFrame_ to 100.
				int i = 0;
				int len = apdat_.groups_.Length;
				while (i < len)
				{
					apdat_.groups_[i].carFrame_ = 100;
					i++;
				}
			}
		}

		public void SetStateSoftLabel(int state)
		{
			// state must be 0 to 11, because softLabels_ has 12 rows of left and right indexes
			// into AppData.softLabels_.
			int[] labels = softLabels_[state];
			if (labels != null)
			{
				int left = labels[0];
				int right = labels[1];
				// A rotatable model switches the left label to 28 in build mode, when choosing a
				// road start, and when relocating with a facility picked.
				if (state == 6 || (state == 7 && buildRoadStartX_ == -1) || (state == 9 && buildNo_ != -1))
				{
					bool rotatable = apdat_.chipModels_[buildNo_].CheckRotate();
					if (rotatable)
					{
						left = 28;
					}
				}
				// When this is called from ChangeState, state_ still holds the earlier state,
				// because ChangeState assigns it only afterwards.
				if (state_ == 1 && (shopPanel_.IsOpen() || popupPanel_.IsOpen()))
				{
					right = 25;
				}
				if (state_ == 7 && buildRoadStartX_ != -1)
				{
					right = 24;
				}
				SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
			}
		}
	}
}
