/*
 * Draws three kinds of modal sub-form content for the game's UI: a scrollable member list used by
 * several form types, a machine-analysis animation, and an upgrade-finished panel. Each routine
 * asks the window helper for a rect array and lays everything out from it: index 6 and 8 feed the
 * header and footer Y, and 9 and 7 serve as the inner left and right edges. The routines read form
 * state set elsewhere (type_, page_, tabs_, list1_, list2_, scrollValue_, select_, select2_,
 * frame_) and register touch areas while drawing. In the training variant, drawing also advances
 * the fly-in queue in ary3_ by turning pending requests into timed flight entries.
 */
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.surface;
using java.lang;
using game;
using data;
using main;
namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
	{
        /// <summary>
        /// Builds the list window: picks the title and size from type_, draws column headers for
        /// the current tab, and then draws rows from list1_. Non-negative entries index
        /// apdat_.characters_, and negative entries are action rows or section headers.
        /// Type-specific footers follow.
        /// </summary>
        private void TYPE_MEMBERLIST_Draw(Graphics g)
		{
			int w = 218;
			int h = 196;
			int lineH = 8;
			// Seven rows fit in view, and the row loop advances 18 px per row.
			int maxViewNum = 7;
			string title = string.Empty;
			if (type_ == SubForm.TYPE_MEMBERLIST || type_ == SubForm.TYPE_GROUPINFO)
			{
				title = SubForm.LT("ｸﾞﾙｰﾌﾟﾒﾝﾊﾞｰ");
			}
			else if (type_ == SubForm.TYPE_MEC_TRAINING_MEMBER)
			{
				title = SubForm.LT("教育するﾒｶﾆｯｸの登録");
			}
			else if (type_ == SubForm.TYPE_ASSIGN_CHANGE)
			{
				title = SubForm.LT("人事異動");
			}
			else
			{
				title = SubForm.LT("契約可能な人材");
			}
			// Group info keeps a shorter window with lineH 8. Training adds 22 px of height, which
			// holds the slot strip drawn at rect[8] - 22.
			if (type_ == SubForm.TYPE_GROUPINFO)
			{
				w = 218;
				h = 186;
			}
			else
			{
				if (type_ == SubForm.TYPE_MEC_TRAINING_MEMBER)
				{
					h += 22;
					lineH = 21;
				}
				else
				{
					lineH = 21;
				}
			}
			// The page indicator normally shows page_ out of tabs_.Length. Group info instead
			// pages through apdat_.groups_ using value1_.
			int pageIndex = page_;
			int pageCount = tabs_.Length;
			if (type_ == SubForm.TYPE_GROUPINFO)
			{
				pageCount = apdat_.groups_.Length;
				pageIndex = value1_;
			}
			int[] rect = DrawWindow(g, w, h, title, 8, 24, lineH, 4, pageIndex, pageCount, 0, 0);
			int left = rect[9] + 10;
			int y = GetBoxHeaderY(rect[6]);
			// tab is always read from tabs_[page_], even in group info, so tabs_ must have an
			// entry at page_.
			int tab = tabs_[page_];
			if (type_ == SubForm.TYPE_GROUPINFO)
			{
				this.DrawScroll(g, rect, 2, 1, 0, 131072);
			}
			else
			{
				int scrollCount = list1_.Length;
				// With exactly six entries and a leading header (entry <= -10), the scrollbar is
				// given one fewer item. For example, 6 entries become a count of 5 against 7
				// visible. The length test guarantees list1_[0] exists.
				if (list1_.Length + 1 == maxViewNum && list1_[0] <= -10)
				{
					scrollCount--;
				}
				this.DrawScroll(g, rect, scrollCount, maxViewNum, 0, 131072);
			}
			y = GetBoxHeaderY(rect[6]);
			apdat_.resCom_.DrawSebAnchor(g, left + 35, y + 1, 50, 0, 4);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			if (tab == 0)
			{
				g.DrawString(SubForm.LT("名前"), left + 40, y);
			}
			else
			{
				if (tab == 1)
				{
					g.PushFont(10);
					for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
					{
						int statusId = data.Character.MAIN_STATUS[i];
						// Status columns are right-aligned, 24 px apart, and end at rect[7] - 10.
						// With 4 statuses, column 0 sits 72 px left of that edge. The values at
						// the same formula below line up under these headers.
						int statusX = rect[7] - 10 - (data.Character.MAIN_STATUS.Length - i - 1) * 24;
						if (!SubForm.Jp() && i == 0)
						{
							statusX -= 4;
						}
						g.DrawString(data.Character.STATUSNAME[statusId], statusX - 5, y + 1, 2);
					}
					g.PopFont();
				}
				else
				{
					if (tab == 2)
					{
						g.DrawString(SubForm.LT("名前"), left + 40, y);
						g.DrawString(SubForm.LT("現在"), rect[7] - 40, y, 4);
						apdat_.resCom_.DrawSeb(g, rect[7] - 24, y - 2, 45);
					}
					else
					{
						if (tab == 3)
						{
							g.DrawString(SubForm.LT("名前"), left + 40, y);
							// The contract-fee header is shown only when arg1_ is 0 or 1.
							if (arg1_ == 0 || arg1_ == 1)
							{
								g.DrawString(SubForm.LT("契約金"), rect[7] - 10, y, 4);
							}
						}
						else
						{
							if (tab == 4)
							{
								g.DrawString(SubForm.LT("名前"), left + 40, y);
								g.DrawString(SubForm.LT("費用"), rect[7] - 10, y, 4);
							}
							else
							{
								if (tab == 5 || tab == 6)
								{
									g.DrawString(SubForm.LT("スキル"), left + 40, y);
								}
								else
								{
									if (tab == 7)
									{
										int hintX = left + 40;
										g.SetColor(60, 100, 200);
										g.DrawText(SubForm.LT("配属先をタッチ!!"), hintX, y, rect[7] - 10 - hintX, 2);
									}
								}
							}
						}
					}
				}
			}
			y = rect[6] + 6;
			if (type_ == SubForm.TYPE_GROUPINFO)
			{
				y += 4;
			}
			// An empty list draws no rows, and only the offer list shows a message.
			if (list1_.Length == 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				if (type_ == SubForm.TYPE_OFFERLIST)
				{
					g.DrawString(SubForm.LT("応募が一件もありません"), 120, y + 4, 2);
				}
			}
			// Group info always starts at row 0 and uses select_ - 1 as the highlighted row, while
			// touch ids are shifted up by the same one. For example, select_ 1 highlights row 0.
			int firstIndex = scrollValue_;
			int selectedIndex = select_;
			int touchOffset = 0;
			if (type_ == SubForm.TYPE_GROUPINFO)
			{
				firstIndex = 0;
				selectedIndex = select_ - 1;
				touchOffset = 1;
			}
			int listTop = y;
			// The loop ends at scrollValue_ + 7 or at the end of list1_, whichever comes first.
			for (int j = firstIndex; j < scrollValue_ + maxViewNum; j++)
			{
				if (j >= list1_.Length)
				{
					break;
				}
				int nameX = left + 40;
				int nameWidth = 65;
				int rowRight = rect[7] - 10;
				// Tab 7 narrows the row highlight and touch area to the name column, so the group
				// icons to its right can take their own touches.
				if (tab == 7)
				{
					rowRight = nameX + nameWidth;
				}
				// Only rows above -10 (characters and the -1/-2 action rows) can be highlighted,
				// and only while select2_ is 0. When select2_ is 1, the start command is drawn
				// highlighted instead.
				if (selectedIndex == j && list1_[selectedIndex] > -10 && select2_ == 0)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(left - 1f, y - 1f, rowRight - (float)left + 2f, 14);
				}
				// Both branches register the same touch, so header rows are touchable too. The id
				// is 131072 OR'd with (j + touchOffset), because + binds tighter than |.
				TouchOption touchOption = TouchOption.Create().ExtendValues(1376256);
				if (list1_[j] > -10)
				{
					surface.GameView.AddTouch(g, 11, left - 1, y - 1, rowRight - left + 2, 14, 131072 | j + touchOffset, touchOption);
				}
				else
				{
					surface.GameView.AddTouch(g, 11, left - 1, y - 1, rowRight - left + 2, 14, 131072 | j + touchOffset, touchOption);
				}
				// Entries -1 and -2 are blue action rows. Other negatives draw a tinted header
				// band: -10 to -14 is the driver header, -15 to -19 the mechanic header, and -100
				// to -102 the group header.
				int entry = list1_[j];
				if (entry < 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
					if (entry == -1)
					{
						g.DrawString(SubForm.LT("ﾄﾞﾗｲﾊﾞｰと契約する"), rect[9] + 30, y);
					}
					else
					{
						if (entry == -2)
						{
							g.DrawString(SubForm.LT("ﾒｶﾆｯｸを雇用する"), rect[9] + 30, y);
						}
						else
						{
							int headerLeft = rect[9] + 2 + 5;
							int headerRight = rect[7] - 2 - 5;
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 200));
							g.FillRect(headerLeft, y - 2, headerRight - (float)headerLeft, 16f);
							g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
							if (-10 >= entry && entry > -15)
							{
								g.DrawString(SubForm.LT("ﾄﾞﾗｲﾊﾞｰ"), rect[9] + 30, y);
							}
							else
							{
								if (-15 >= entry && entry > -20)
								{
									g.DrawString(SubForm.LT("ﾒｶﾆｯｸ"), rect[9] + 30, y);
								}
								else
								{
									if (entry == -100 || entry == -101 || entry == -102)
									{
										g.DrawString(SubForm.LT("ｸﾞﾙｰﾌﾟ"), rect[9] + 30, y);
									}
								}
							}
							g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
							g.DrawLine(headerLeft, y + 14, headerRight - 1, y + 14, 1);
							// The icon index is (-entry) % 5 - 1. For example, -12 gives 1, -17
							// gives 1, and -10 or -15 give -1, meaning no icon. The group headers
							// -100..-102 are forced to 0..2.
							int groupIcon = -entry % 5 - 1;
							if (entry == -100)
							{
								groupIcon = 0;
							}
							if (entry == -101)
							{
								groupIcon = 1;
							}
							if (entry == -102)
							{
								groupIcon = 2;
							}
							// The group icon appears only when there is more than one group. Its
							// frame is color_ * 3 + icon, giving three frames per team color.
							if (groupIcon >= 0 && apdat_.groups_.Length > 1)
							{
								apdat_.resGame_.DrawSeb(g, headerRight - 14, y - 2, 30, apdat_.teamData_[0].color_ * 3 + groupIcon);
							}
						}
					}
				}
				else
				{
					// Character rows draw a portrait and level, then the tab's columns. Font 10
					// pushed here is popped after the tab branches.
					data.Character character = apdat_.characters_[entry];
					apdat_.DrawChara(g, left + 7, y + 12, 0, 2, character, 0, -1);
					apdat_.DrawNumImage(g, 122, character.level_, left + 35, y + 1, 2, 4);
					g.PushFont(10);
					int textY = y + 1;
					if (tab == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawText(character.name_, nameX, textY, nameWidth, 0);
						// Characters with flag 4 also show their remaining contract days.
						if (character.Check(4L))
						{
							g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
							g.DrawString(SubForm.LT("残り"), rect[7] - 58, textY, 4);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(SubForm.LT("<0>日", character.contract_), rect[7] - 10, textY, 4);
						}
					}
					else
					{
						if (tab == 1)
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							for (int k = 0; k < data.Character.MAIN_STATUS.Length; k++)
							{
								int statusId = data.Character.MAIN_STATUS[k];
								int statusX = rect[7] - 10 - (data.Character.MAIN_STATUS.Length - k - 1) * 24;
								g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
								int status = character.GetStatus(statusId);
								// Characters with flag 8 show a dash instead of a zero status.
								if (character.Check(8L) && status == 0)
								{
									g.DrawString(SubForm.LT("－"), statusX, textY, 4);
								}
								else
								{
									g.DrawString(JString.ValueOf(status), statusX, textY, 4);
								}
							}
						}
						else
						{
							if (tab == 3)
							{
								g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
								g.DrawText(character.name_, nameX, textY, nameWidth, 0);
								// A negative contract cost is shown in blue as its absolute value.
								// Negating after the cast to long keeps int.MinValue from
								// overflowing.
								if (character.GetContractCost() < 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
									g.DrawString(SubForm.LT("持込"), rect[7] - 58, textY, 4);
									g.DrawString(SubForm.YEN(-(long)character.GetContractCost()), rect[7] - 10, textY, 4);
								}
								else
								{
									g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									// A cost above apdat_.save_.lngs[0] is drawn in red.
									if (apdat_.save_.lngs[0] < character.GetContractCost())
									{
										g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
									}
									g.DrawString(SubForm.YEN(character.GetContractCost()), rect[7] - 10, textY, 4);
								}
							}
							else
							{
								if (tab == 4)
								{
									g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									g.DrawText(character.name_, nameX, textY, nameWidth, 0);
									// For the affordability colour, slots holding -1 count as
									// empty, and one more is added if any slot is free, as if this
									// character joined. For example, 3 slots with 1 filled checks
									// 2 × the training cost. Only the single cost is printed.
									int memberCount = 0;
									foreach (int member in list2_)
									{
										if (member != -1)
										{
											memberCount++;
										}
									}
									if (memberCount < list2_.Length)
									{
										memberCount++;
									}
									int trainingCost = memberCount * building_.GetTrainingCost();
									g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									if (!apdat_.CheckMoney(trainingCost))
									{
										g.SetColor(255, 0, 0);
									}
									g.DrawString(SubForm.YEN(building_.GetTrainingCost()), rect[7] - 10, textY, 4);
								}
								else
								{
									if (tab == 5 || tab == 6)
									{
										// The first slot's level sits 52 px left of rect[7] (tab
										// 5), or 36 px right of the icon (tab 6). Every later slot
										// puts its icon 6 px past the previous level and its level
										// at rect[7] - 10. Tab 5 names only slot 0, and tab 6
										// names only slot 1.
										int[] skillSlots = character.GetSkillSlots();
										int firstLevelX = rect[7] - 10 - 36 - 6;
										int skillX = left + 40;
										int levelX = firstLevelX;
										if (tab == 6)
										{
											levelX = skillX + 36;
										}
										for (int slot = 0; slot < skillSlots.Length; slot++)
										{
											SkillData skillData = apdat_.skillData_[skillSlots[slot]];
											apdat_.DrawIcon(g, skillX, textY - 2, skillData);
											bool showName = tab == 5 ? (slot == 0) : (slot == 1);
											g.SetColor(30, 30, 30);
											if (showName)
											{
												g.DrawText(skillData.name_, skillX + 18, textY, 60, 0);
											}
											if (character.skillLevels_[skillData.id_] == 0)
											{
												g.DrawString(SubForm.LT("未"), levelX, textY, 4);
											}
											else
											{
												g.DrawString("Lv." + character.skillLevels_[skillData.id_], levelX, textY, 4);
											}
											skillX = levelX + 6;
											levelX = rect[7] - 10;
										}
									}
									else
									{
										if (tab == 7)
										{
											int iconWidth = apdat_.resGame_.seb[30].GetBoundingRect()[2];
											int iconHeight = apdat_.resGame_.seb[30].GetBoundingRect()[3];
											g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
											g.DrawText(character.name_, nameX, textY, nameWidth, 0);
											// One icon per group, 25 px apart. list2_[j] holds
											// this row's current group, and every other group is
											// drawn dimmed inside a pushed blend and render mode
											// that is popped in reverse order. Each icon's touch
											// carries the group as its argument.
											for (int group = 0; group < apdat_.groups_.Length; group++)
											{
												bool dimmed = group != list2_[j];
												if (dimmed)
												{
													g.PushBlendMode(3, 0);
													g.PushRenderMode(1, 64, 191);
												}
												int iconX = nameX + nameWidth + 5 + group * 25;
												apdat_.resGame_.DrawSeb(g, iconX, textY - 3, 30, apdat_.teamData_[0].color_ * 3 + group);
												surface.GameView.AddTouch(g, SubForm.TYPE_OFFER, iconX, textY - 3, iconWidth, iconHeight, 131072 | j, TouchOption.Create().Arg(new int[]
																			{
																				group
																			}).Margin(6, 6, 1, 1));
												if (dimmed)
												{
													g.PopRenderMode();
													g.PopBlendMode();
												}
											}
										}
									}
								}
							}
						}
					}
					g.PopFont();
					// For new characters in the offer list, a marker is drawn and
					// list3_[character.id_] is incremented every time the row is drawn.
					if (character.new_ && type_ == SubForm.TYPE_OFFERLIST)
					{
						apdat_.resCom_.DrawSeb(g, left - 17, textY + 4, 16);
						list3_[character.id_]++;
					}
				}
				if (selectedIndex == j && list1_.Length > 0 && list1_[selectedIndex] > -10 && this.select2_ == 0)
				{
					apdat_.resCom_.seb[1].Draw(g, left - 10, y + 6, apdat_.resCom_.img, -1);
				}
				y += 18;
			}
			int slotY = 0;
			if (type_ == SubForm.TYPE_MEC_TRAINING_MEMBER)
			{
				y = rect[8] - 22;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(rect[9] + 2, y, rect[7] - 3, y, 1);
				y += 4;
				slotY = y;
				int totalCost = 0;
				for (int index = 0; index < list2_.Length; index++)
				{
					if (list2_[index] != -1)
					{
						totalCost += building_.GetTrainingCost();
					}
				}
				for (int slot = 0; slot < list2_.Length; slot++)
				{
					int slotX = rect[9] + 5 + slot * 17;
					bool settled = true;
					// A slot counts as unsettled while any ary3_ entry with code 1 or 100 targets
					// it (anim[1]). It is then drawn empty so the flying portrait is not doubled.
					for (int k = 0; k < ary3_.Size(); k++)
					{
						int[] anim = (int[])ary3_.ElementAt(k);
						if (anim[0] == 1 || anim[0] == 100)
						{
							if (anim[1] == slot)
							{
								settled = false;
							}
						}
					}
					apdat_.resCom_.DrawSeb(g, slotX, y - 2, 97, (settled && list2_[slot] != -1) ? 1 : 0);
					if (list2_[slot] != -1 && settled)
					{
						g.PushClip(slotX, y - 2, 16f, 16f);
						apdat_.DrawChara(g, slotX + 8, y - 2 + 15, 0, 2, apdat_.characters_[list2_[slot]], 0, -1);
						g.PopClip();
					}
				}
				g.SetColor(60, 100, 200);
				g.DrawString(SubForm.LT("費用"), rect[7] - 70 + 2, y, 4);
				g.SetColor(30, 30, 30);
				if (!apdat_.CheckMoney(totalCost))
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(SubForm.YEN(totalCost), rect[7] - 5, y, 4);
			}
			y = GetBoxFooterY(rect[8]);
			// The detail hint is shown for the member and offer lists, but not for an empty offer
			// list.
			if (type_ == SubForm.TYPE_MEMBERLIST || type_ == SubForm.TYPE_OFFERLIST)
			{
				if (!(type_ == SubForm.TYPE_OFFERLIST && list1_.Length == 0))
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(SubForm.LT("タッチで詳細を見ます"), 120, y, 2);
				}
			}
			if (type_ == SubForm.TYPE_MEC_TRAINING_MEMBER)
			{
				// Queue entries are int arrays holding [code, slot, row, elapsed, duration, fromX,
				// fromY, toX, toY]. Codes 100 and -100 are requests that are replaced by flight
				// entries 1 and -1. Each request is removed, and animIndex is stepped back so
				// nothing is skipped. The appended flight is reached later in this same loop,
				// because Size() is re-read on every pass.
				for (int animIndex = 0; animIndex < ary3_.Size(); animIndex++)
				{
					int[] anim = (int[])ary3_.ElementAt(animIndex);
					if (anim[0] == 100 || anim[0] == -100)
					{
						int fromX = left + 7;
						// The start point is the row's portrait centre relative to the scroll. For
						// example, row 5 with scrollValue_ 2 gives listTop + 3 × 18 + 12. The end
						// point is the slot strip.
						int fromY = listTop + (anim[2] - scrollValue_) * 18 + 12;
						int toX = rect[9] + 5 + anim[1] * 18 + 8;
						int toY = slotY;
						int dx = toX - fromX;
						int dy = toY - fromY;
						// Duration is 4 frames plus the distance divided by 100. For example, dx
						// 60 and dy 80 give a distance of 100 and a duration of 5.
						int duration = 4 + (int)(FastMath.Sqrt(dx * dx + dy * dy) / 100f);
						// Code 1 flies from the row into the slot. Code -1 swaps the endpoints so
						// the portrait flies back out.
						if (anim[0] == 100)
						{
							ary3_.Add(new int[]
							{
								1,
								anim[1],
								anim[2],
								0,
								duration,
								fromX,
								fromY,
								toX,
								toY
							});
						}
						else
						{
							if (anim[0] == -100)
							{
								ary3_.Add(new int[]
								{
									-1,
									anim[1],
									anim[2],
									0,
									duration,
									toX,
									toY,
									fromX,
									fromY
								});
							}
						}
						ary3_.RemoveElementAt(animIndex);
						animIndex--;
					}
					else
					{
						if (anim[0] == 1 || anim[0] == -1)
						{
							// The Bezier control point is the midpoint pushed along the negative
							// normal by 10 × duration, so longer flights arc wider. For example,
							// duration 5 gives a 50 px bow.
							float[] normalVector2D = BririlinMath.GetNormalVector2D(anim[5], anim[6], anim[7], anim[8]);
							bririlin.unity.m3d4.util3d.Vector3D normal = new bririlin.unity.m3d4.util3d.Vector3D(normalVector2D[0], normalVector2D[1], 0f);
							normal.Normalize();
							int px = anim[5] + (anim[7] - anim[5]) / 2 + (int)(-normal.GetX() * 10f * anim[4]);
							int py = anim[6] + (anim[8] - anim[6]) / 2 + (int)(-normal.GetY() * 10f * anim[4]);
							int[] point = null;
							if (anim[0] == -1)
							{
								// The curve parameter runs over 0..4096, eased from elapsed
								// (anim[3]) against duration (anim[4]). The ease sign differs per
								// direction.
								point = Graph.Bezier(anim[5], anim[6], px, py, anim[7], anim[8], Graph.Easing(0, 4096, anim[4], anim[3], 80), null);
							}
							else
							{
								point = Graph.Bezier(anim[5], anim[6], px, py, anim[7], anim[8], Graph.Easing(0, 4096, anim[4], anim[3], -80), null);
							}
							int alpha = Graph.Easing(255, 0, anim[4], anim[3], -80);
							float scale = Graph.Easing(0.5f, 1.1f, anim[4], anim[3], 80f);
							// Inbound flights fade from 255 to 0 while growing from 0.5 to 1.1.
							// Outbound flights reverse both.
							if (anim[0] == -1)
							{
								alpha = Graph.Easing(0, 255, anim[4], anim[3], 80);
								scale = Graph.Easing(1.1f, 0.5f, anim[4], anim[3], -80f);
							}
							g.PushBlendMode(1, 255, 255, 255, alpha);
							g.PushMatrix(Matrix.Scale(scale, scale, 0f, 0f));
							int drawX = point[0];
							int drawY = point[1];
							g.BeginLocalCoordination(ref drawX, ref drawY);
							// The portrait is taken from list1_[anim[2]], so the stored row must
							// still index list1_.
							int characterIndex = list1_[anim[2]];
							apdat_.DrawChara(g, drawX, drawY, 0, 2, apdat_.characters_[characterIndex], 0, -1);
							g.EndLocalCoordination();
							g.PopMatrix();
							g.PopBlendMode();
						}
					}
				}
				// Total time adds one training time per filled slot. It is shown beside a
				// half-scale clock icon, with the text drawn white and then black at a half-pixel
				// offset.
				long totalTime = 0L;
				for (int slotIndex = 0; slotIndex < list2_.Length; slotIndex++)
				{
					if (list2_[slotIndex] != -1)
					{
						totalTime += building_.GetTrainingTime();
					}
				}
				int clockX = rect[9];
				int clockY = y + 2;
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				apdat_.resCom_.DrawSeb(g, clockX, clockY + 1, 94);
				g.PopMatrix();
				string timeTextUnit = AppData.GetTimeTextUnit(totalTime, true, 2, false, ' ');
				g.PushFont(8);
				g.SetColor(255, 255, 255);
				g.DrawString(timeTextUnit, clockX + 7 + 1 + 0.5f, clockY + 0.5f);
				g.SetColor(0, 0, 0);
				g.DrawString(timeTextUnit, clockX + 7 + 1, clockY);
				g.PopFont();
				g.SetColor(0, 0, 0);
				// The start command is highlighted when select2_ is 1.
				int[] startButton = base.DrawCommand(g, SubForm.LT("スタート"), 120, y, 2, this.select2_ == 1, 10, this.select2_ == 1);
				surface.GameView.AddTouch(g, 2, startButton[0], startButton[1], startButton[2], startButton[3], 1376257, TouchOption.Create(256));
			}
			if (type_ == SubForm.TYPE_ASSIGN_CHANGE)
			{
				// Column 0 holds a group's driver count and column 1 its mechanic count. The first
				// group with more than one driver, or more mechanics than GetMechanicMax(), stops
				// the scan. Its message then replaces the done button.
				int[][] groupAssignInfo = GetGroupAssignInfo();
				string mes = null;
				for (int group = 0; group < groupAssignInfo.Length && mes == null; group++)
				{
					if (groupAssignInfo[group][0] > 1)
					{
						mes = SubForm.LT("<0>のﾄﾞﾗｲﾊﾞｰが多すぎます", apdat_.groups_[group].GetName() + "\t" + groupAssignInfo[group][0]);
					}
					else
					{
						if (groupAssignInfo[group][1] > apdat_.GetMechanicMax())
						{
							mes = SubForm.LT("<0>のﾒｶﾆｯｸが多すぎます", apdat_.groups_[group].GetName() + "\t" + groupAssignInfo[group][1]);
						}
					}
				}
				if (mes != null)
				{
					g.SetColor(255, 0, 0);
					g.DrawText(mes, rect[3], y, rect[4], 2);
				}
				else
				{
					g.SetColor(0, 0, 0);
					int[] doneButton = base.DrawCommand(g, SubForm.LT("完了する"), 120, y, 2, true, 10, false);
					surface.GameView.AddTouch(g, 2, doneButton[0], doneButton[1], doneButton[2], doneButton[3], 1310720, TouchOption.Create().Keys(33554432));
				}
			}
		}
		/// <summary>
		/// Runs only while this form is on top. The whole sequence is keyed to frame_: the car
		/// shows until frame 50, then sprite 54 plays at half speed, the kit appears from 54, and
		/// the count-up number appears from 58.
		/// </summary>
		private void TYPE_ANALYSIS_Draw(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			Car car = car_;
			int[] rect = DrawWindow(g, 203, 186, SubForm.LT("マシンの解析"), 8, 24, 8, 4);
			int y = GetBoxHeaderY(rect[6]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(car.name_, 120, y, 2);
			int eventId = eventIds_[page_];
			resEvents_[eventId].seb[0].DrawFrame(g, rect[9] + 4, rect[6] + 4, resEvents_[eventId].img, 0, -1);
			int baseY = rect[6] + 4 + 79;
			int frame = 0;
			resEvents_[eventId].DrawSeb(g, 120, baseY - 39, 1);
			int kitFrame = frame_ - 54;
			if (kitFrame >= 0)
			{
				short[] boundingRect = resEvents_[eventId].seb[1].GetBoundingRect(0);
				// The kit is clipped to sprite 1's bounding rect, inset by 3 px on each side.
				g.PushClip(120 + boundingRect[0] + 3, baseY - 39 + boundingRect[1] + 3, boundingRect[2] - 6, boundingRect[3] - 6);
				int kitY = baseY - 39 + 24;
				apdat_.DrawKit(g, 120, kitY, kit_, 0.75f, true, true);
				g.PopClip();
			}
			if (frame_ < 50)
			{
				apdat_.DrawCar(g, 120, baseY - 39 + 24, new game.paint.PaintCar(car, 4, 0, 0, 0), 0, -1);
			}
			else
			{
				frame = (frame_ - 50) / 2;
				if (frame < apdat_.resCom_.seb[54].GetMaxFrame())
				{
					apdat_.resCom_.DrawSeb(g, 120, baseY - 39 + 24 - 12, 54, frame);
				}
			}
			if (frame_ >= 58)
			{
				frame = frame_ - 58;
				int numberY = baseY - 30 + 10;
				// The number rises 25 px over 7 frames and then eases back down, while counting
				// from 0 to value1_ over 17 frames. For example, frame_ 60 is rise frame 2.
				if (frame < 7)
				{
					numberY += Graph.Easing(0, -25, 10, 3 + frame, 80);
				}
				else
				{
					numberY += Graph.Easing(-25, 0, 10, frame - 7, -80);
				}
				int shownValue = Graph.Easing(0, value1_, 17, frame, 0);
				apdat_.resCom_.DrawSeb(g, 103, numberY, 45);
				apdat_.DrawNumImage(g, 139, shownValue, 123, numberY + 2, 2, 0);
			}
			if (list1_.Length > 0)
			{
				int charaIndex = list1_[0];
				int charaX = 133;
				int charaY = baseY - 10;
				int walkFrames = 40;
				int angle = 14;
				// For the first 20 frames the character alternates frames 6 and 7. For frames 20
				// to 39 it shifts 29 px left and alternates frames 0 and 1. From 40 it stands 38
				// px left, and after 64 it plays the body animation.
				if (frame_ < walkFrames)
				{
					if (frame_ < walkFrames / 2)
					{
						frame = 6 + frame_ / 5 % 2;
					}
					else
					{
						charaX -= 29;
						charaY += 4;
						frame = frame_ / 5 % 2;
					}
				}
				else
				{
					if (frame_ > 64)
					{
						angle = 10;
						frame = apdat_.GetBodyFrame(10, frame_ - 64);
						charaX -= 38;
						charaY += 6;
					}
					else
					{
						angle = 10;
						frame = 0;
						charaX -= 38;
						charaY += 6;
					}
				}
				apdat_.DrawChara(g, charaX, charaY, angle, frame, apdat_.characters_[charaIndex], 8, -1);
			}
			y = baseY + 6;
			g.PushFont(10);
			// The result text is revealed 3 px per frame once frame_ passes 75. For example,
			// frame_ 80 gives 15 px, and 48 is the limit given to ClampMax.
			int clipHeight = AppData.ClampMax((frame_ - 75) * 3, 48);
			if (clipHeight > 0)
			{
				g.SetClip(0f, y, 240, clipHeight);
				int partsCount = 0;
				// Any installed part adds the returned-to-storage note to the message.
				for (int i = 0; i < car.parts_.Length; i++)
				{
					if (car.parts_[i] != null)
					{
						partsCount++;
					}
				}
				string text = SubForm.LT("", value1_);
				if (partsCount > 0)
				{
					text += SubForm.LT("\n※パーツは倉庫に戻りました");
				}
				TextLayout.Draw(g, text, rect[9] + 5, y, rect[7] - rect[9] - 10, 44, Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
				g.ClearClip();
			}
			// The analysing label shows only while frame_ is below 45.
			if (frame_ < 45)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(SubForm.LT("解析中…"), 120, y + 22, 34);
			}
			g.PopFont();
			y = GetBoxFooterY(rect[8]);
			// mode_ 1 adds a marker at the window's top-right corner.
			if (mode_ == 1)
			{
				apdat_.resCom_.seb[4].Draw(g, rect[7] - 5, rect[2] - 5, apdat_.resCom_.img, -1);
			}
			surface.GameView.AddTouch(4);
		}
		/// <summary>
		/// Runs only while this form is on top, and advances frame_ itself once per draw, so frame_
		/// counts draws here.
		/// </summary>
		private void TYPE_UPGRADE_FINISH_Draw(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			string title = SubForm.LT("建築完了");
			apdat_.DrawWindow(g, 200, 154, 0, title, 0, 0);
			apdat_.DrawBox(g, 25, 62, 212, 191);
			int eventId = eventIds_[page_];
			int top = 64;
			resEvents_[eventId].seb[0].DrawFrame(g, 29, top + 2, resEvents_[eventId].img, 0, -1);
			int clipX = 30;
			int clipY = top + 2 + 1;
			int width = 177;
			int height = 78;
			g.SetClip(clipX, clipY, width, height);
			this.frame_++;
			// The text is revealed 3 px per draw and capped at 49. The marker appears from frame
			// 17, once 17 × 3 = 51 has passed the cap.
			int revealHeight = this.frame_ * 3;
			if (revealHeight >= 49)
			{
				revealHeight = 49;
			}
			g.SetClip(clipX - 1, clipY - 2, width + 2, height + 5);
			resEvents_[eventId].DrawSeb(g, 120, clipY + height - 40, 1, 0);
			short[] boundingRect = resEvents_[eventId].seb[1].GetBoundingRect();
			// The building model is clipped to sprite 1's bounds, inset by 3 px.
			g.PushClip(120 + boundingRect[0] + 3, clipY + height - 40 + boundingRect[1] + 3, boundingRect[2] - 6, boundingRect[3] - 6);
			apdat_.DrawChipModel(g, building_, 120, clipY + height - 35, true);
			g.PopClip();
			g.ClearClip();
			// Two looping sprites use loopCounter_ modulo the frame count of sprite 2, so the loop
			// wraps at any counter value.
			resEvents_[eventId].DrawSeb(g, 60, top + 76, 2, this.loopCounter_ % resEvents_[eventId].seb[2].GetMaxFrame());
			resEvents_[eventId].DrawSeb(g, 180, top + 76, 2, this.loopCounter_ % resEvents_[eventId].seb[2].GetMaxFrame());
			g.ClearClip();
			g.SetClip(28f, top + 82, 182f, revealHeight);
			int textY = top + 82;
			int textBoxHeight = 44;
			string text = SubForm.LT("<co=3c64c8><0></co>の\nｱｯﾌﾟｸﾞﾚｰﾄﾞが完了しました!!", building_.GetName() + "\t" + building_.level_);
			if (text != null)
			{
				TextLayout.Draw(g, text, 28, textY, 182, textBoxHeight, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
			}
			g.ClearClip();
			if (this.frame_ >= 17)
			{
				apdat_.resCom_.seb[4].Draw(g, 203f, top + 145 - 16, apdat_.resCom_.img, -1);
			}
			surface.GameView.AddTouch(2);
		}
    }
}
