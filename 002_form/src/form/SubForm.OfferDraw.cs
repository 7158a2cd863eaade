/*
 * Draws one frame of SubForm's character detail window for the hire, layoff, member, recontract
 * and staff-selection types, type_ 101 and 103, and both item-use directions. It picks a title by
 * type_ and resolves the shown character: chara_ for TYPE_USE_CHARA_TOOL, otherwise
 * apdat_.characters_[list1_[page_]]. It then draws the window with DrawWindow and places every
 * later section relative to the array it returns. The sections run top to bottom: header, animated
 * body, cost or energy, skill slots and abilities, tension and stats, type-specific text, and
 * command buttons registered through GameView.AddTouch. In item use, mode_, frame3_, switch1_,
 * list2_, list3_ and qlist1_ drive a throw animation and the result shown. For TYPE_MEMBER it may
 * also draw an extra work-skip panel above the window.
 */
using bririlin.unity.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void TYPE_OFFER_Draw(bririlin.unity.ui.Graphics g)
		{
			// This default title remains for any type_ not matched below, TYPE_OFFER included.
			string title = MyFormBase.LT("人材雇用");
			if (type_ == TYPE_LAYOFF)
			{
				title = MyFormBase.LT("解雇");
			}
			else
			{
				if (type_ == TYPE_MEMBER)
				{
					title = MyFormBase.LT("ﾒﾝﾊﾞｰ");
				}
				else
				{
					if (type_ == TYPE_RECONTRACT)
					{
						title = MyFormBase.LT("契約更新");
					}
					else
					{
						if (type_ == TYPE_DESIGNER_SELECT)
						{
							title = MyFormBase.LT("車体設計を頼む人");
						}
						else
						{
							if (type_ == 101)
							{
								title = MyFormBase.LT("風洞実験を頼む人");
							}
							else
							{
								if (type_ == 103)
								{
									title = MyFormBase.LT("テスト走行を頼む人");
								}
								else
								{
									if (type_ == TYPE_USE_TOOL_CHARA)
									{
										title = MyFormBase.LT("誰に使用しますか？");
									}
									else
									{
										if (type_ == TYPE_USE_CHARA_TOOL)
										{
											title = MyFormBase.LT("どれを使いますか？");
										}
									}
								}
							}
						}
					}
				}
			}
			// go is true only in the two item-use types once mode_ has left 0; it adds 8 to the
			// DrawWindow flags (4 becomes 12) and enables the stat differences and the throw
			// animation further down.
			bool go = (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) && mode_ != 0;
			int i = 4;
			if (go)
			{
				i |= 8;
			}
			// meets is set only in go mode, when the first useScript_ entry of the item starts
			// with 8; it switches the footer to an experience gauge and the body sprite to 19
			// after the throw.
			bool meets = false;
			if (go)
			{
				int[] u = itemData_.useScript_[0];
				if (u[0] == 8)
				{
					meets = true;
				}
			}
			data.Character c = null;
			if (type_ == TYPE_USE_CHARA_TOOL)
			{
				c = chara_;
			}
			else
			{
				// list1_ holds character indices for the current page_; list1_.Length is also
				// passed to DrawWindow next to page_.
				c = apdat_.characters_[list1_[page_]];
			}
			// contentH makes the window 20 pixels taller (182 to 202) only for the types not
			// listed, and the stats block is later raised by the same amount so it stays aligned
			// with the bottom.
			int contentH = 20;
			if (type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103 || type_ == TYPE_MEMBER || type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL)
			{
				contentH = 0;
			}
			int extraY = 0;
			// When the member's group can skip its work, 50 pixels are reserved for the skip
			// panel, and -25 (-extraY / 2) is passed as the last DrawWindow argument.
			if (type_ == TYPE_MEMBER)
			{
				game.Group group = apdat_.groups_[c.GetGroup()];
				if (group.CanMecWorkSkip())
				{
					extraY = 50;
				}
			}
			int[] a;
			// Recontract uses the overload without page_ and list1_.Length, so no page arguments
			// are passed for it.
			if (type_ == TYPE_RECONTRACT)
			{
				a = this.DrawWindow(g, 218, 182 + contentH, title, 8, 24, 21, 4);
			}
			else
			{
				a = this.DrawWindow(g, 218, 182 + contentH, title, 8, 24, 21, i, page_, list1_.Length, 0, -extraY / 2);
			}
			// From the returned array, a[9] and a[7] are used below as the left and right x of the
			// content, a[6] as its top and a[8] as its bottom.
			int d = GetBoxHeaderY(a[6]);
			int textX = a[9] + 10;
			d = GetBoxHeaderY(a[6]);
			if (type_ == TYPE_LAYOFF || type_ == TYPE_MEMBER)
			{
				// Group index 1 maps to Group2 and 2 to Group3; any other value keeps Group1.
				int group2 = c.GetGroup();
				game.ui.PopupPanel.PopupType popupType = game.ui.PopupPanel.PopupType.Group1;
				if (group2 == 1)
				{
					popupType = game.ui.PopupPanel.PopupType.Group2;
				}
				if (group2 == 2)
				{
					popupType = game.ui.PopupPanel.PopupType.Group3;
				}
				this.DrawPopupIcon(g, a[9] + 3, d + 5, popupType, true, type_ == TYPE_MEMBER, 0.5f);
			}
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			// Check(8L) chooses which of the two role labels is drawn.
			if (c.Check(8L))
			{
				g.DrawString(MyFormBase.LT("ﾒｶﾆｯｸ"), a[9] + 16, d);
			}
			else
			{
				g.DrawString(MyFormBase.LT("ﾄﾞﾗｲﾊﾞｰ"), a[9] + 16, d);
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(c.name_, 125f, d, 2);
			this.apdat_.resCom_.DrawSebAnchor(g, a[7] - 5 - 18, d + 1, 50, 0, 4);
			this.apdat_.DrawNumImage(g, 80, c.level_, a[7] - 5, d + 1, 0, 4);
			// list3_[1] acts as a one-based frame counter for sprite 83: frame list3_[1] - 1 is
			// drawn while below the sprite's max frame, and the counter only advances when
			// nonzero, so 0 keeps it stopped; for example 1 draws frame 0 and becomes 2.
			if (meets)
			{
				int i2 = this.list3_[1] - 1;
				if (i2 < this.apdat_.resCom_.seb[83].GetMaxFrame())
				{
					this.apdat_.resCom_.DrawSeb(g, a[7] - 5 - 4, d + 1 + 5, 83, i2);
				}
				if (this.list3_[1] != 0)
				{
					this.list3_[1]++;
				}
			}
			int y = a[6] + 13 - 4;
			d = y;
			// On the hire screen each frame drawn for a new character shows a marker and
			// increments list2_[c.id_]; in go mode list2_ is instead read per status index.
			if (c.new_ && type_ == TYPE_OFFER && this.list2_ != null)
			{
				this.apdat_.resCom_.DrawSeb(g, textX - 10, a[6] - 1, 16);
				this.list2_[c.id_]++;
			}
			// Body sprite 8 is the default and 1 when Check(4L); during item-use mode 1 with
			// frame3_ at 0 or above, body 3 is driven by frame3_ instead of loopCounter_.
			int i3 = 8;
			if (c.Check(4L))
			{
				i3 = 1;
			}
			int j = this.loopCounter_;
			if (go && this.mode_ == 1 && this.frame3_ >= 0)
			{
				i3 = 3;
				j = this.frame3_;
			}
			int num = 102;
			// centerX sits midway between textX and 92 (num - 10); with a[9] = 20, textX is 30 and
			// centerX is 61, then 71 for non-offer types.
			int centerX = textX + (num - 10 - textX) / 2;
			int charaY = d + 47;
			if (type_ == TYPE_OFFER)
			{
				charaY -= 13;
			}
			if (type_ != TYPE_OFFER)
			{
				centerX += 10;
			}
			int x = centerX;
			int y2 = charaY;
			j = this.apdat_.GetBodyFrame(i3, j);
			// Ten frames into the throw, the meets case overrides the earlier frame: with
			// BODY_PARAMS[19][1] = 4, max frame 6 and frame3_ = 30, j = (1 + 20 / 4) % 6 = 0.
			if (meets && this.mode_ == 1 && this.frame3_ >= 10 && !this.switch1_)
			{
				i3 = 19;
				int num2 = main.AppData.BODY_PARAMS[i3][1];
				int maxFrame = this.apdat_.resBody_.seb[i3].GetMaxFrame();
				j = (1 + (this.frame3_ - 10) / num2) % maxFrame;
			}
			this.apdat_.DrawChara(g, x, y2, i3, j, c, 8, -1);
			int num4 = d;
			g.PushFont(10);
			num4 = y + 35;
			int study = a[9] + 10;
			// A negative contract cost is shown negated as a positive amount under a different
			// label; a positive cost turns red when CheckMoney fails.
			if (type_ == TYPE_OFFER)
			{
				if (c.GetContractCost() < 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawText(MyFormBase.LT("持込"), study, num4, 24f, 0);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
					g.DrawText(MyFormBase.YEN(-(long)c.GetContractCost()), num - 10 - 40, num4, 40f, 4);
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawText(MyFormBase.LT("契約"), study, num4, 24f, 0);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					if (!this.apdat_.CheckMoney(c.GetContractCost()))
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					}
					g.DrawText(MyFormBase.YEN(c.GetContractCost()), num - 10 - 40, num4, 40f, 4);
				}
			}
			else
			{
				// broughtIn needs Check(4L) and a negative contract cost; it lowers the energy
				// gauge by 5 pixels and adds a balloon with the negated cost above the character.
				bool broughtIn = type_ != TYPE_OFFER && c.Check(4L) && c.GetContractCost() < 0;
				this.apdat_.DrawEnergyGauge(g, x, y2 - 25 - ((!broughtIn) ? 5 : 0), c.energy_, c.GetEnergyMax(), 0.5f);
				if (broughtIn)
				{
					bririlin.unity.ui.Balloon balloon = new bririlin.unity.ui.Balloon(MyFormBase.LT("持込 <co=30,30,30><0></co>", MyFormBase.YEN(-(long)c.GetContractCost())), -15972869);
					balloon.Draw(g, centerX, charaY - 31);
				}
				// Remaining contract_ days are drawn only when Check(4L), in the left column above
				// the cost row.
				if (c.Check(4L))
				{
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("残り"), a[9] + 10, num4 - 16);
					g.SetColor(30, 30, 30);
					g.DrawString(MyFormBase.LT("<0>日", c.contract_), a[9] + 10 + 10, num4, 2);
				}
			}
			// The skill block starts at d - 5 and moves down one 13-pixel row (num6) for each slot
			// fewer than two; with exactly one slot, sprite 124 is drawn in the freed row.
			num4 = d - 5;
			int num5 = 10;
			int num6 = num5 + 4 - 1;
			int[] skillSlots = c.GetSkillSlots();
			num4 += (2 - skillSlots.Length) * num6;
			if (skillSlots.Length == 1)
			{
				this.apdat_.resCom_.DrawSeb(g, num, num4 - 2, 124);
			}
			num4 += 7;
			g.PushFont(num5);
			int num7 = num4;
			for (int k = 0; k < skillSlots.Length; k++)
			{
				// A slot value of -1 draws no inner box, icon or level, but its row still advances
				// by num6.
				if (skillSlots[k] != -1)
				{
					g.SetColor(main.AppData.COLOR_LINE2);
					g.DrawRect2(num - 2, num4 - 2, a[7] - 10 + 2 - (num - 2), num5 + 4);
				}
				data.SkillData skillData = null;
				if (skillSlots[k] != -1)
				{
					skillData = this.apdat_.skillData_[skillSlots[k]];
				}
				if (skillData != null)
				{
					// The icon is scaled by 10/14 to fit the 10-pixel row, and the name starts 3
					// pixels after the scaled 14-pixel icon width.
					float num8 = num5 / 14f;
					g.PushMatrix(Matrix.ScaleTemporary(num8, num8, 0f, 0f));
					this.apdat_.DrawIcon(g, num + 2, num4, skillData);
					g.PopMatrix();
					g.SetColor(60, 100, 200);
					g.DrawText(skillData.name_, num + 2 + 14f * num8 + 3f, num4, 60f, 0);
					// A skill level of 0 shows a gray text label; any other level shows "Lv." plus
					// the number.
					if (c.skillLevels_[skillData.id_] == 0)
					{
						g.SetColor(128, 128, 128);
						g.DrawString(MyFormBase.LT("未習得"), a[7] - 10 - 2, num4, 4);
					}
					else
					{
						g.SetColor(60, 100, 200);
						g.DrawString("Lv." + c.skillLevels_[skillData.id_], a[7] - 10 - 2, num4, 4);
					}
				}
				num4 += num6;
			}
			g.PopFont();
			g.SetColor(main.AppData.COLOR_LINE);
			// The outer frame runs from num7 - 2 down to the current num4, so it encloses every
			// slot row drawn above.
			g.DrawRect2(num - 2, num7 - 2, a[7] - 10 + 2 - (num - 2) + 1, num4 - (num7 - 2));
			num4 += 3;
			int num9 = 13;
			// The ability row lists driverAbilities_ when Check(4L), otherwise mechanicAbilities_;
			// icons sit 16 pixels apart, with a separator before each one except the first.
			data.SkillData[] array = (!c.Check(4L)) ? this.apdat_.mechanicAbilities_ : this.apdat_.driverAbilities_;
			for (int l = 0; l < array.Length; l++)
			{
				data.SkillData skillData2 = array[l];
				int num10 = c.skillLevels_[skillData2.id_];
				float num11 = num + l * 16f;
				if (l != 0)
				{
					g.SetColor(main.AppData.COLOR_LINE2);
					g.DrawLine(num11 - 2f, num4 - 2f, num11 - 2f, num4 + (float)num9 + 2f - 1f, 1f);
				}
				float scale = 1f;
				g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
				// Blend mode 3 is pushed and popped around a single icon when its level is 0 or
				// below; the level number is drawn at 0.67 scale only when positive.
				if (num10 <= 0)
				{
					g.PushBlendMode(3, 0);
				}
				this.apdat_.DrawIcon(g, num11 + 0.5f - 1f, num4 + 0.5f - 1f, skillData2);
				if (num10 <= 0)
				{
					g.PopBlendMode();
				}
				g.PopMatrix();
				if (num10 > 0)
				{
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					this.apdat_.DrawNumImage(g, 122, c.skillLevels_[skillData2.id_], num11 + 1f + 14f, num4 + 14, 0, 68);
					g.PopMatrix();
				}
			}
			g.SetColor(main.AppData.COLOR_LINE2);
			g.DrawRect2(num - 2, num4 - 2, a[7] - 10 + 2 - (num - 2) + 1 - 1, num9 + 4 + 1 - 1);
			g.SetColor(main.AppData.COLOR_LINE);
			g.DrawRect2(num - 2, num4 - 2, a[7] - 10 + 2 - (num - 2) + 1, num9 + 4 + 1);
			num4 += num9 + 2;
			// A single touch (kind 3, id 1310721) covers both the slot rows and the ability row,
			// widened by 2 pixels on each side.
			surface.GameView.AddTouch(g, 3, num - 2 - 2, num7 - 2 - 2, a[7] - 10 + 2 - (num - 2) + 4, num4 - (num7 - 2) + 4, 1310721, bririlin.unity.surface.TouchOption.Create(2048).Keys(33554432));
			// The hint balloon shows while save_.ints[87] is 0, moving by one pixel as the parity
			// of loopCounter_ / 10 changes.
			if (type_ == TYPE_OFFER && this.apdat_.save_.ints[87] == 0)
			{
				bririlin.unity.ui.Balloon balloon2 = new bririlin.unity.ui.Balloon(MyFormBase.LT("タッチで詳細"), -15972869);
				balloon2.Scale = 0.67f;
				balloon2.Draw(g, num + (a[7] - num) / 2, num7 + 1 - this.loopCounter_ / 10 % 2);
			}
			// The tension and status block is anchored to a[8], so it follows the window height
			// rather than the content above it.
			y = a[8] - 32 - 4 - contentH;
			num4 = y - 17;
			g.SetColor(60, 100, 200);
			g.DrawLine(a[9] + 10 - 1, (num4 + 11f), a[7] - 10 + 1, (num4 + 11f), 1f);
			// GetEvenlyDivisionArea splits the row into three columns; index 0 is used as the
			// label x and index 1 as the value x, and elsewhere index 2 is used as a centered x.
			int[] array2 = this.apdat_.GetEvenlyDivisionArea(a[9] + 10, a[7] - 20, 15, 0, 3, true);
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("調子"), array2[0], num4);
			int color = Graphics.GetColorOfRGB(100, 100, 100);
			// Tension below 2 and above 2 get distinct colors, exactly 2 stays gray; tension_ also
			// indexes TENSIONNAMES and sprite 160 directly.
			if (c.tension_ < 2)
			{
				color = Graphics.GetColorOfRGB(255, 64, 0);
			}
			if (c.tension_ > 2)
			{
				color = Graphics.GetColorOfRGB(0, 128, 255);
			}
			string st = data.Character.TENSIONNAMES[c.tension_];
			int num12 = array2[1] - 16;
			this.apdat_.resCom_.DrawSeb(g, num12, num4 - 2.5f, 160, c.tension_);
			g.SetColor(255, 255, 255);
			g.DrawStringBold(st, num12 + 16, num4, color);
			array2 = this.apdat_.GetEvenlyDivisionArea(a[9] + 10, a[7] - 20, 15, 2, 3, true);
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("成長性"), array2[0] - 6, num4);
			this.apdat_.resCom_.DrawSebAnchor(g, array2[1] - 9, num4 - 1, 34, c.potential_, 2);
			// GetDevCarPhase returns -1 when no highlighting is done; otherwise
			// PHASE_STATUS[phase] is read at even indices as status ids, and matching stats get a
			// green box.
			int gdPhase = this.GetDevCarPhase();
			for (int m = 0; m < data.Character.MAIN_STATUS.Length; m++)
			{
				int i4 = data.Character.MAIN_STATUS[m];
				// Stats are laid out three per row, rows 16 pixels apart (m / 3), with a narrower
				// column argument when Jp() is false.
				int[] array3 = this.apdat_.GetEvenlyDivisionArea(a[9] + 10, a[7] - 15, (!MyFormBase.Jp()) ? 13 : 15, m % 3, 3, true);
				num4 = y + m / 3 * 16;
				if (gdPhase != -1)
				{
					bool flag = false;
					for (int n = 0; n < game.Group.PHASE_STATUS[gdPhase].Length; n += 2)
					{
						if (game.Group.PHASE_STATUS[gdPhase][n] == i4)
						{
							flag = true;
						}
					}
					if (flag)
					{
						g.SetColor(60, 200, 100);
						g.DrawRect2(array3[0] - 3, num4 - 2, array3[1] - array3[0] + 6, 17f);
					}
				}
				g.SetColor(60, 100, 200);
				g.DrawText(data.Character.STATUSNAME[i4], array3[0], num4, 24f, 0);
				int status = c.GetStatus(i4);
				int num13 = 60;
				// In go mode list2_ holds each status before the item was used: raised stats use
				// number sprite 57 instead of 60, and any change is printed, prefixed with "+"
				// only when positive.
				if (go && this.list2_[i4] < status)
				{
					num13 = 57;
				}
				this.apdat_.DrawNumImage(g, num13, status, array3[1], num4 + 1, 0, 4);
				if (go && this.list2_[i4] != status)
				{
					int num14 = status - this.list2_[i4];
					g.PushFont(8);
					g.SetColor(0, 0, 255);
					g.DrawString(((num14 <= 0) ? string.Empty : "+") + num14, array3[1] + 1, num4 + 2);
					g.PopFont();
				}
			}
			num4 = a[8] - 18;
			// Comment texts are drawn with PushLocalizeSetting(false), and every branch pops it
			// again before leaving.
			if (type_ == TYPE_LAYOFF)
			{
				bririlin.unity.ui.Font.PushLocalizeSetting(false);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawText(c.layoffComment_, 25f, num4, 190f, 2);
				bririlin.unity.ui.Font.PopLocalizeSetting();
			}
			else
			{
				if (type_ == TYPE_OFFER)
				{
					bririlin.unity.ui.Font.PushLocalizeSetting(false);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawText(c.employComment_, 25f, num4, 190f, 2);
					bririlin.unity.ui.Font.PopLocalizeSetting();
				}
				else
				{
					if (type_ == TYPE_RECONTRACT)
					{
						bririlin.unity.ui.Font.PushLocalizeSetting(false);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LT("更新料"), 100f, num4, 4);
						int reContractCost = c.GetReContractCost();
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						// Recontract cost turns red when CheckMoney fails, matching the hire cost
						// rule.
						if (!this.apdat_.CheckMoney(reContractCost))
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						}
						g.DrawString(MyFormBase.YEN(reContractCost), 130f, num4);
						bririlin.unity.ui.Font.PopLocalizeSetting();
					}
				}
			}
			g.PopFont();
			num4 = GetBoxFooterY(a[8]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			// Single-command types register a touch without an id; member and recontract buttons
			// register ids 131072 and 131073 so the handler can tell them apart.
			if (type_ == TYPE_OFFER)
			{
				int[] commandRect = this.DrawCommand(g, MyFormBase.LT("雇用する"), 120, num4, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, commandRect[0], commandRect[1], commandRect[2], commandRect[3]);
			}
			else
			{
				if (type_ == TYPE_MEMBER)
				{
					for (int num15 = 0; num15 < 2; num15++)
					{
						int[] array4 = this.apdat_.GetEvenlyDivisionArea(a[9], a[7] - 20, 0, num15, 2, true);
						string text = string.Empty;
						if (num15 == 0)
						{
							text = MyFormBase.LT("訓練する");
						}
						else
						{
							text = MyFormBase.LT("スキル習得");
						}
						g.SetColor(30, 30, 30);
						int[] commandRect2 = this.DrawCommand(g, text, array4[2], num4, 2, this.select_ == num15, 5, this.select_ == num15);
						surface.GameView.AddTouch(g, 2, commandRect2[0], commandRect2[1], commandRect2[2], commandRect2[3], 131072 | num15);
						// The training button gets a new badge if any non-null training entry has
						// state_ 1 and new_ set.
						if (num15 == 0)
						{
							bool flag2 = false;
							data.TrainingData[] array5 = this.apdat_.trainingData_;
							for (int num16 = 0; num16 < array5.Length; num16++)
							{
								data.TrainingData trainingData = array5[num16];
								if (trainingData != null && trainingData.state_ == 1 && trainingData.new_)
								{
									flag2 = true;
								}
							}
							if (flag2)
							{
								this.apdat_.DrawNew(g, array4[2] - g.StringWidth(text) / 2 - 5, num4 - 4, 0, 0.67f);
							}
						}
					}
				}
				else
				{
					if (type_ == TYPE_LAYOFF)
					{
						int[] commandRect3 = this.DrawCommand(g, MyFormBase.LT("解雇する"), 120, num4, 2, true, 10, true, Graphics.GetColorOfRGB(255, 0, 0));
						surface.GameView.AddTouch(g, 2, commandRect3[0], commandRect3[1], commandRect3[2], commandRect3[3]);
					}
					else
					{
						if (type_ == TYPE_RECONTRACT)
						{
							int reContractCost2 = c.GetReContractCost();
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							// An unaffordable recontract only grays the first command; its touch
							// is still registered.
							if (!this.apdat_.CheckMoney(reContractCost2))
							{
								g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
							}
							int[] commandRect4 = this.DrawCommand(g, MyFormBase.LT("再契約する"), 70, num4, 2, this.select_ == 0, 5, this.select_ == 0);
							surface.GameView.AddTouch(g, 2, commandRect4[0], commandRect4[1], commandRect4[2], commandRect4[3], 131072);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							commandRect4 = this.DrawCommand(g, MyFormBase.LT("契約を解除"), 170, num4, 2, this.select_ == 1, 5, this.select_ == 1);
							surface.GameView.AddTouch(g, 2, commandRect4[0], commandRect4[1], commandRect4[2], commandRect4[3], 131073);
						}
						else
						{
							if (type_ == TYPE_DESIGNER_SELECT)
							{
								g.SetColor(0, 0, 0);
								int[] commandRect5 = this.DrawCommand(g, MyFormBase.LT("設計開始"), 120, num4, 2, true, 10, true);
								surface.GameView.AddTouch(g, 2, commandRect5[0], commandRect5[1], commandRect5[2], commandRect5[3]);
							}
							else
							{
								if (type_ == 101)
								{
									g.SetColor(0, 0, 0);
									int[] commandRect6 = this.DrawCommand(g, MyFormBase.LT("実験開始"), 120, num4, 2, true, 10, true);
									surface.GameView.AddTouch(g, 2, commandRect6[0], commandRect6[1], commandRect6[2], commandRect6[3]);
								}
								else
								{
									if (type_ == 103)
									{
										g.SetColor(0, 0, 0);
										int[] commandRect7 = this.DrawCommand(g, MyFormBase.LT("テスト走行開始"), 120, num4, 2, true, 10, true);
										surface.GameView.AddTouch(g, 2, commandRect7[0], commandRect7[1], commandRect7[2], commandRect7[3]);
									}
									else
									{
										if (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL)
										{
											// The experience gauge uses exp_ against GetNextExp,
											// and qlist1_[0][1] is shown as a gain when positive,
											// so qlist1_ must hold an entry here.
											if (meets)
											{
												int num17 = a[9];
												int num18 = a[7] - 28 - num17;
												this.apdat_.DrawSebGauge(g, num17, num4 + 3, num18, 65, c.exp_, c.GetNextExp(), 0, 3);
												int num19 = this.qlist1_[0][1];
												if (num19 > 0)
												{
													g.SetColor(0, 0, 255);
													g.DrawString("+" + num19, num17 + num18 + 2, num4);
												}
												if (this.switch1_)
												{
													// Sprite 4 is advanced and drawn at the window's
													// top-right, and AddTouch(2) registers a touch there
													// as well.
													this.apdat_.resCom_.seb[4].Frame();
													this.apdat_.resCom_.seb[4].Draw(g, a[7] - 5, a[2] - 5, this.apdat_.resCom_.img, -1);
													surface.GameView.AddTouch(2);
												}
											}
											else
											{
												if (go)
												{
													if (this.switch1_)
													{
														// An empty qlist1_ gives the no-effect text;
														// otherwise codes -1, -2 and -4 in qlist1_[0][0]
														// pick specific messages and any other value the
														// general one.
														if (this.qlist1_.Length == 0)
														{
															g.DrawString(MyFormBase.LT("効果がありませんでした…"), 120f, num4, 2);
														}
														else
														{
															int num20 = this.qlist1_[0][0];
															if (num20 == -1)
															{
																g.DrawString2(MyFormBase.LT("気力が回復しました!!"), 120f, num4, 2);
															}
															else
															{
																if (num20 == -2)
																{
																	g.DrawString2(MyFormBase.LT("オーラが発生しました!!"), 120f, num4, 2);
																}
																else
																{
																	if (num20 == -4)
																	{
																		g.DrawString2(MyFormBase.LT("調子が良くなりました!!"), 120f, num4, 2);
																	}
																	else
																	{
																		g.DrawString2(MyFormBase.LT("能力がアップしました!!"), 120f, num4, 2);
																	}
																}
															}
														}
														this.apdat_.resCom_.seb[4].Frame();
														this.apdat_.resCom_.seb[4].Draw(g, a[7] - 5, a[2] - 5, this.apdat_.resCom_.img, -1);
														surface.GameView.AddTouch(2);
													}
												}
												else
												{
													// Before use, the item name gains a stock suffix
													// only in the chara-to-tool direction and is grayed
													// at zero stock; the use button is registered
													// regardless.
													string text2 = this.itemData_.name_;
													int stock = this.itemData_.GetStock();
													if (type_ == TYPE_USE_CHARA_TOOL)
													{
														text2 = text2 + " " + this.itemData_.GetNumText(stock);
													}
													if (stock <= 0)
													{
														g.SetColor(128, 128, 128);
													}
													this.apdat_.DrawIcon(g, a[9] + 5, num4 - 2, this.itemData_, true, false);
													g.DrawString(text2, a[9] + 5 + 20, num4);
													int num22 = 135;
													int[] commandRect8 = this.DrawCommand(g, MyFormBase.LT("使用する"), num22 + (a[7] - num22) / 2, num4, 2, true, 5, true);
													surface.GameView.AddTouch(g, 2, commandRect8[0], commandRect8[1], commandRect8[2], commandRect8[3]);
												}
											}
											// For the first 10 frames of frame3_, the item icon
											// follows a Bezier curve from the footer to 18 pixels
											// above the character, with the middle point 70 pixels
											// left and a third of the way up; after that, sprite
											// 84 (empty qlist1_) or 83 plays until its last frame.
											if (go)
											{
												int num23 = a[9] + 5 + 7;
												int num24 = GetBoxFooterY(a[8]) - 1 + 7;
												int num25 = x;
												int num26 = y2 - 18;
												int num27 = num23 - 70;
												int num28 = num24 + (num26 - num24) / 3;
												int num29 = 10;
												if (this.frame3_ < num29)
												{
													int[] array6 = bririlin.unity.graph.Graph.Bezier(num23, num24, num27, num28, num25, num26, bririlin.unity.graph.Graph.Easing(0, 4096, num29 - 1, this.frame3_, -20), null);
													this.apdat_.DrawIcon(g, array6[0] - 7, array6[1] - 7, this.itemData_, false, false);
												}
												if (this.frame3_ >= num29)
												{
													int num30 = this.frame3_ - num29;
													int num31 = (this.qlist1_.Length == 0) ? 84 : 83;
													if (num30 < this.apdat_.resCom_.seb[num31].GetMaxFrame())
													{
														this.apdat_.resCom_.DrawSeb(g, num25, num26, num31, num30);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The skip panel sits above the window: num9 = 45 and its top is a[2] + 5; sprite 118
			// frames 0 and 2 are the end caps, and frame 1 repeats between them; num is reused as
			// the right edge a[1].
			if (extraY > 0)
			{
				game.Group group2 = this.apdat_.groups_[c.GetGroup()];
				num9 = extraY - 5;
				num4 = a[2] + extraY - num9;
				num7 = num4;
				num = a[1];
				int num32 = num4 + num9;
				int boxLeft = a[3];
				int a2 = boxLeft + 40;
				this.apdat_.resGame_.DrawSeb(g, boxLeft, num7, 118, 0);
				this.apdat_.resGame_.DrawSeb(g, num - 10, num7, 118, 2);
				this.apdat_.DrawSebRepeat(g, this.apdat_.resGame_, boxLeft + 10, num7, 118, 1, num - boxLeft - 20);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawText(group2.GetMecWorkText(), a2 + 6, num7 + 6, num - a2 - 12, 2);
				num4 = num32 - 20;
				int skipMedal = group2.GetMecWorkSkipMedal();
				// Two buttons with touch ids 1769472 and 1769473; view_.CheckTouch on the same id
				// gives each button its pressed state.
				for (int num33 = 0; num33 < 2; num33++)
				{
					int[] array7 = this.apdat_.GetEvenlyDivisionArea(a2 + 10, num - 10, 0, num33, 2, true);
					int[] array8 = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH)
					{
						btnG.PushFont(8);
						int num34 = btnX + btnW / 2;
						int num35 = btnY + 6;
						string b = (num33 != 0) ? MyFormBase.LT("中止する") : MyFormBase.LT("で完了");
						int num36 = 28;
						if (num33 == 0)
						{
							// Width example: the medal takes (int)(14 * 0.9) + 1 = 13 pixels; with
							// 3 digits of 6-pixel glyphs the number takes (int)16.2 = 16; the text
							// is capped at 28, and the sum is centered.
							float num37 = 0.9f;
							int num38 = (int)(14f * num37) + 1;
							int num39 = (int)(main.Util.GetNumFigures(skipMedal) * (float)this.apdat_.resCom_.seb[92].GetBoundingRect()[2] * num37);
							int num40 = num38 + num39 + main.AppData.ClampMax(btnG.StringWidth(b), num36);
							num34 -= num40 / 2;
							g.PushMatrix(Matrix.ScaleTemporary(0.88f * num37, 0.88f * num37, 0f, 0f));
							this.apdat_.DrawMedal(g, num34, num35 - 3, 0.5f);
							g.PopMatrix();
							num34 += num38;
							g.PushMatrix(Matrix.ScaleTemporary(num37, num37, 0f, 0f));
							this.apdat_.DrawNumImage(g, 92, skipMedal, num34, num35 - 2, 0, 0);
							g.PopMatrix();
							num34 += num39;
						}
						else
						{
							num34 -= btnG.StringWidth(b) / 2;
						}
						btnG.SetColor(255, 255, 255);
						btnG.DrawTextBold(b, num34, num35, btnX + btnW - 2 - num34, Graphics.GetColorOfRGB(60, 100, 200), 0);
						btnG.PopFont();
					}, array7[2], num4 - 4, this.apdat_.resGame_.seb[38], (num33 != 0) ? 3 : 1, 60, this.view_.CheckTouch(3, 1769472 | num33), 2);
					surface.GameView.AddTouch(g, 3, array8[0], array8[1], array8[2], array8[3], 1769472 | num33, bririlin.unity.surface.TouchOption.Create(1024).Keys(67108864));
				}
				// The clip keeps the character and work sprites 2 pixels inside the panel; it is
				// popped after the drawing.
				g.PushClip(boxLeft + 2, num7 + 2, num - boxLeft - 4, num32 - num7 - 4);
				game.Human human = this.apdat_.SearchHuman(c.id_);
				if (human != null)
				{
					x = a2 - 8;
					y2 = num32 - 5;
					int ad = 3;
					// Work values 2 and 4, and 7 with mecData_ type_ other than 3, draw a work
					// sprite offset along DIRECT4[3]; otherwise the group's car is drawn if
					// SearchCar finds it.
					bool flag3 = group2.mecWork_ == 2 || group2.mecWork_ == 4 || (group2.mecWork_ == 7 && group2.mecData_.type_ != 3);
					if (flag3)
					{
						int num43 = x - 8 + main.AppData.DIRECT4[ad][0] * 11;
						int num44 = y2 - 16;
						if (ad == 0 || ad == 3)
						{
							num44 -= 2;
						}
						// For work 2, when the research item's first exec script starts with 9,
						// the y is lowered by the parts-type offset_ plus 1 from element [3] of
						// UnpackElementsInfo.
						if (group2.mecWork_ == 2 && this.apdat_.itemData_[group2.mecResearchItem_].execsScript_.Length > 0 && this.apdat_.itemData_[group2.mecResearchItem_].execsScript_[0][0] == 9)
						{
							int[] array9 = this.apdat_.UnpackElementsInfo(this.apdat_.itemData_[group2.mecResearchItem_].execsScript_[0][1]);
							num44 += this.apdat_.partsData_[array9[3]].GetPartsType().offset_ + 1;
						}
						if (group2.mecWork_ == 4)
						{
							this.apdat_.resCom_.DrawSeb(g, num43 + 1, num44 + 1, 8, 20);
						}
						if (group2.mecWork_ == 7)
						{
							game.DataPack mecData = group2.mecData_;
							if (mecData.type_ == 1)
							{
								data.PartsTypeData partsType = mecData.Get<game.Parts>().GetPartsType();
								this.apdat_.resCom_.DrawSeb(g, num43, num44 + partsType.offset_ + 2, 8, mecData.Get<game.Parts>().GetData().GetTypeIcon());
							}
							if (mecData.type_ == 9)
							{
								this.apdat_.resCom_.DrawSeb(g, num43 + 1, num44 + 3, 8, 64);
							}
						}
					}
					else
					{
						game.Human human3 = this.apdat_.SearchCar(group2.car_);
						if (human3 != null)
						{
							this.apdat_.DrawCar(g, x - 16, y2 - 8, human3, human3.dir_, 0);
						}
					}
					// Body 14 alternates frames 6 and 7 for direction 3, switching every
					// BODY_PARAMS[14][1] ticks; work 2 uses body 17 with GetBodyFrame instead.
					int num45 = 14;
					int num46 = ad * 2 + this.loopCounter_ / main.AppData.BODY_PARAMS[num45][1] % 2;
					if (group2.mecWork_ == 2)
					{
						num45 = 17;
						num46 = this.apdat_.GetBodyFrame(num45, this.loopCounter_);
					}
					this.apdat_.DrawChara(g, x, y2, num45, num46, c, 0, -1);
				}
				g.PopClip();
			}
		}
	}
}
