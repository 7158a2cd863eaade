/*
 * Draws several SubForm window types: item use, the building list, the status hints, the car
 * colour picker, the tuning result and the machine tuning screens. Each method lays out its box
 * through DrawWindow, and the returned array coma gives the box edges used for all later
 * placement: coma[9] and coma[7] as left and right, coma[6] and coma[8] as top and bottom. The
 * methods read the form's shared state, such as mode_, frame_, select_, scrollValue_, page_,
 * list1_, ary1_ and qlist1_, and they draw a different scene for each stage. Touch areas are
 * registered while drawing, through GameView.AddTouch. Row ids are 131072 OR the row index, so the
 * index sits in the low bits of the id.
 */
using bririlin.unity.form;
using bririlin.unity.ui;
using java.util;
using java.lang;
using bririlin.unity;
using data;
using game;
using game.map;
using UnityEngine;
using game.paint;
using main;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// mode_ picks the stage: 0 shows the item and a use button, 1 plays the use animation, 2
		/// and 3 show the characters in list1_, and 4 plays a call for item ids 83 to 85.
		/// </summary>
		private void TYPE_USE_TOOL_Draw(bririlin.unity.ui.Graphics g)
		{
			int[] coma = DrawWindow(g, 120 + 88, 154, MyFormBase.LT("アイテムの使用"), 8, 24, 21, 4);
			int ssx = coma[9] + 10;
			int ssy = GetBoxHeaderY(coma[6]);
			ssy = GetBoxHeaderY(coma[6]);
			g.SetColor(60, 100, 200);
			g.DrawString(itemData_.name_, 120, ssy, 2);
			// b is the base y of the scene area under the header. The first sprite sits on it,
			// then b moves down 24 so the characters in mode 3 stand on that line.
			int b = coma[6] + 46;
			bririlin.unity.ui.ResourceManager to = resEvents_[2];
			to.DrawSebAnchor(g, 120, b, 0, 0, 34);
			b += 24;
			int sx = 65;
			int sy = b + 10;
			int ex = 120;
			int ey = b + 2;
			// This sprite is anchored at the centre of the box, found from coma[9] + coma[10] / 2
			// and coma[6] + coma[11] / 2.
			to.DrawSebAnchor(g, coma[9] + coma[10] / 2, coma[6] + coma[11] / 2 - 1, 1, 0, 34);
			if (mode_ == 0)
			{
				apdat_.resGame_.DrawSeb(g, sx, sy, 111, 0);
				// The icon is drawn inside a 2x scale that is popped at once, so later drawing is
				// not scaled.
				g.PushMatrix(bririlin.unity.ui.Matrix.Scale(2, 2, 0, 0));
				apdat_.DrawIcon(g, ex - 16, ey - 32, itemData_, false, false);
				g.PopMatrix();
			} else if (mode_ == 1)
			{
				if (switch1_)
				{
					// switch1_ is set further down once the use text has settled. frame2_ rises on
					// every draw, so the frame is 1 for frame2_ 0 to 9 and 0 for 10 to 19,
					// toggling every 10 draws.
					apdat_.resGame_.DrawSeb(g, sx, sy, 111, (1 + frame2_++ / 10) % 2);
				} else
				{
					apdat_.resGame_.DrawSeb(g, sx, sy, 111, 0);
				}
				// The enlarged icon shows only for the first 10 ticks of the animation.
				if (frame_ < 10)
				{
					g.PushMatrix(bririlin.unity.ui.Matrix.Scale(2, 2, 0, 0));
					apdat_.DrawIcon(g, ex - 16, ey - 32, itemData_, false, false);
					g.PopMatrix();
				}
				// Entries in ary2_ are paired by index with the packs in ary1_. info[0] and
				// info[1] are offsets in hundredths of a pixel, and info[1] is subtracted so
				// larger values go up. For example, info[0] 1500 moves the icon 15 px right.
				// Entries with a negative info[4] are skipped.
				if (ary2_ != null)
				{
					for (int i = 0; i < ary2_.Size(); i++)
					{
						int[] info = (int[])ary2_.ElementAt(i);
						game.DataPack p = (game.DataPack)ary1_.ElementAt(i);
						if (info[4] >= 0)
						{
							apdat_.DrawIcon(g, ex - 8 + info[0] / 100, ey - 16 + 2 - info[1] / 100, p.Get<data.ItemData>(), false, false);
						}
					}
				}
				// Effect 116 advances one frame every two ticks and stops being drawn after its
				// last frame.
				int seq = frame_ / 2;
				if (seq < apdat_.resCom_.seb[116].GetMaxFrame())
				{
					apdat_.resCom_.DrawSeb(g, ex, ey - 16, 116, seq);
				}
			} else if (mode_ == 2)
			{
				// Sprite 140 toggles between frames 2 and 3 every 10 ticks.
				apdat_.resGame_.DrawSeb(g, sx, sy, 140, 2 + frame_ / 10 % 2);
			} else if (mode_ == 3)
			{
				// With no characters, or in the first 5 ticks, the static frame is shown. After
				// that the sprite alternates every 10 ticks, counted from tick 5.
				if (list1_.Length == 0 || frame_ < 5)
				{
					apdat_.resGame_.DrawSeb(g, sx, sy, 140, 0);
				} else
				{
					apdat_.resGame_.DrawSeb(g, sx, sy, 111, (frame_ - 5) / 10 % 2);
				}
				int sW = 68;
				int sH = 69;
				// A 68 x 69 clip is centred on the same box centre as the sprite anchored above.
				int tx = coma[9] + coma[10] / 2 - sW / 2;
				int ty = coma[6] + coma[11] / 2 - sH / 2;
				g.PushClip(tx, ty, sW, sH);
				// The alpha comes from Graph.Easing between 255 and 0, driven by frame_ - 1, and
				// applies to the whole character layer.
				int alpha = bririlin.unity.graph.Graph.Easing(255, 0, 5, (frame_ - 1), 0);
				g.PushBlendMode(1, 255, 255, 255, alpha);
				for (int i = 0; i < list1_.Length; i++)
				{
					data.Character chara = apdat_.characters_[list1_[i]];
					// The characters are centred on x 120, 20 pixels apart; with 3 of
					// them the x offsets are -20, 0 and +20.
					int px = 120 - (list1_.Length - 1) * 20 / 2 + i * 20;
					// Characters passing Check(4) use body set 3, the others set 10. Both use the
					// same two-frame cycle.
					if (chara.Check(4))
					{
						apdat_.DrawChara(g, px, b, 3, (frame_ - 5) / 10 % 2, chara, 0, -1);
					} else
					{
						apdat_.DrawChara(g, px, b, 10, (frame_ - 5) / 10 % 2, chara, 0, -1);
					}
				}
				// Blend mode and clip are popped in the reverse order of their pushes.
				g.PopBlendMode();
				g.PopClip();
			} else if (mode_ == 4)
			{
				apdat_.resGame_.DrawSeb(g, sx, sy, 111, 0);
				// r marks the first 40 ticks, the calling phase. After that the text switches to
				// the connected message.
				bool r = (frame_ < 40);
				g.PushFont(9);
				string str = MyFormBase.LT("呼出中");
				// Outside Japanese, the calling phase shows only the dots.
				if (!MyFormBase.Jp())
				{
					str = string.Empty;
				}
				// The start x is measured before the dots are added, so the dots grow to the right
				// without moving the text. The width is measured again when the text switches.
				int ssx2 = 120 - g.StringWidth(str) / 2;
				// One dot per 10 ticks; at frame_ 35 three dots are added.
				for (int i = 0; i < frame_ / 10; i++)
				{
					str += ".";
				}
				if (!r)
				{
					str = MyFormBase.LT("通話中");
					if (!MyFormBase.Jp())
					{
						str = "!!";
					}
					ssx2 = 120 - g.StringWidth(str) / 2;
				}
				g.SetColor(0, 0, 0);
				g.DrawString(str, ssx2, ey - 10);
				g.PopFont();
				data.Character chara = null;
				// Items 83, 84 and 85 map to characters 15, 16 and 17. Any other id leaves chara
				// null.
				if (itemData_.id_ == 83)
				{
					chara = apdat_.characters_[15];
				}
				if (itemData_.id_ == 84)
				{
					chara = apdat_.characters_[16];
				}
				if (itemData_.id_ == 85)
				{
					chara = apdat_.characters_[17];
				}
				// During the calling phase the resident is drawn under render mode (0, 0, 0),
				// which is popped right after.
				if (r)
				{
					g.PushRenderMode(0, 0, 0);
				}
				apdat_.DrawResident(g, 120, ey - 10 - 2, 1, 0, chara);
				if (r)
				{
					g.PopRenderMode();
				}
			}
			ssy = GetBoxFooterY(coma[8]);
			if (mode_ == 0)
			{
				g.SetColor(30, 30, 30);
				string name = MyFormBase.LT("使う");
				// If GetUsingItem finds an entry for this item, the button offers an extension
				// instead of use.
				if (apdat_.GetUsingItem(itemData_.id_) != null)
				{
					name = MyFormBase.LT("時間を延長する");
				}
				int[] button = DrawCommand(g, name, 120, ssy, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 0, bririlin.unity.surface.TouchOption.Create().Margin(31, 31, 9, 18));
			}
			// The use text slides up into a 14 px clip. y3 = frame_ - 8, and its offset is 14 - 2
			// * y3, clamped at 0. So frame_ 10 gives 10 px and frame_ 15 gives 0. At that point
			// switch1_ starts the sprite toggle and touch 2 is registered.
			if (mode_ == 1 && frame_ > 8)
			{
				int y3 = frame_ - 8;
				string str = itemData_.useText_;
				g.PushClip(0, ssy - 1, 240, 14);
				g.SetColor(30, 30, 30);
				g.DrawString(str, 120, ssy + AppData.ClampMin(14 - y3 * 2, 0), 2);
				g.PopClip();
				if (y3 >= 7)
				{
					this.switch1_ = true;
					apdat_.resCom_.seb[4].Frame();
					apdat_.resCom_.seb[4].Draw(g, coma[7] - 5, coma[2] - 5, apdat_.resCom_.img, -1);
					surface.GameView.AddTouch(2);
				}
			}
			if (mode_ == 3)
			{
				g.SetColor(30, 30, 30);
				// An empty list1_ gives the no-effect text; otherwise the text includes the number
				// of characters.
				if (list1_.Length == 0)
				{
					g.DrawString(MyFormBase.LT("効果がありませんでした…"), 120, ssy, 2);
				} else
				{
					g.DrawString(MyFormBase.LT("<0>人の配属先を選びましょう!!", list1_.Length), 120, ssy, 2);
				}
				// The animation is stepped with Frame() before each Draw, so it advances once per
				// draw call.
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, coma[7] - 5, coma[2] - 5, apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// ary1_ holds Building objects. Seven rows of 18 px are drawn from scrollValue_, and touch
		/// 11 carries 131072 OR the row index.
		/// </summary>
		private void TYPE_BUILD_LIST_Draw(bririlin.unity.ui.Graphics g)
		{
			int[] coma = DrawWindow(g, 120 + 98, 116 + 70, MyFormBase.LT("施設の一覧"), 8, 8, 21, 4);
			int ssx = coma[9] + 10;
			int ssy = GetBoxHeaderY(coma[6]);
			DrawScroll(g, coma, ary1_.Size(), 7, 0, 131072);
			ssy = GetBoxHeaderY(coma[6]);
			g.SetColor(60, 100, 200);
			ssy = coma[6] + 10;
			// The loop stops early when fewer than 7 buildings remain after scrollValue_.
			for (int i = scrollValue_; i < scrollValue_ + 7; i++)
			{
				if (i >= ary1_.Size())
				{
					break;
				}
				game.map.Building build = (game.map.Building)ary1_.ElementAt(i);
				data.ChipModel mod = build.model_;
				if (select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(ssx + 20 - 1, ssy - 1, coma[7] - 10 - (ssx + 20) + 1, 14);
				}
				surface.GameView.AddTouch(g, 11, ssx + 20 - 1, ssy - 1, coma[7] - 10 - (ssx + 20) + 1, 14, 131072 | i);
				// The model is drawn at quarter scale inside a 30 x 18 clip at the left of the
				// row. Buildings with rotate direction 1 are shifted 15 px left before local
				// coordinates begin.
				g.PushClip(coma[9], ssy - 3, 30, 18);
				g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.25f, 0.25f, 0, 0));
				int bx = ssx + 5;
				int by = ssy + 5;
				if (build.GetRotateDirect() == 1)
				{
					bx -= 15;
				}
				g.BeginLocalCoordination(ref bx, ref by);
				apdat_.DrawChipModel(g, build, bx, by, true);
				g.EndLocalCoordination();
				g.PopMatrix();
				g.PopClip();
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(build.GetName(), ssx + 20, ssy);
                // The level icon and number are drawn only when the model HasLevel.
                if (mod.HasLevel())
				{
                    apdat_.resCom_.DrawSeb(g, coma[7] - 45, ssy + 1, 50);
					apdat_.DrawNumImage(g, 80, build.level_, coma[7] - 10, ssy + 1, 0, 4);
				}
				if (select_ == i)
				{
					// The cursor sprite marks the selected row, to the left of the name.
					apdat_.resCom_.seb[1].Draw(g, ssx - 10, ssy + 6, apdat_.resCom_.img, -1);
				}
				ssy += 18;
			}
			ssy = GetBoxFooterY(coma[8]);
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("タッチして詳細確認"), 120, ssy, 2);
		}

		private void TYPE_STATUS_HINT_Draw(bririlin.unity.ui.Graphics g)
		{
			// Nothing is drawn unless this form is on top.
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			int[] coma = DrawWindow(g, 120 + 98, 176, MyFormBase.LT("能力について"), 8, 8, 21, 4);
			int ssx = coma[9] + 10;
			int ssy = GetBoxHeaderY(coma[6]);
			ssy = coma[6] + 10;

			// There is one 20 px row per entry of MAIN_STATUS. Each row shows the status name,
			// then its explanation parts spread across the area right of the name by
			// GetEvenlyDivisionArea.
			for (int i = 0; i < Character.MAIN_STATUS.Length; i++)
			{
				int value = Character.MAIN_STATUS[i];
				g.SetColor(60, 100, 200);
				if (select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(ssx - 1, ssy - 1, coma[7] - 10 - ssx + 2, 14);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				}
				g.DrawString(Character.STATUSNAME[value], ssx, ssy);

				// The selected row keeps COLOR_SELECT_TEXT for its explanation; other rows switch
				// to dark grey.
				if (select_ != i)
				{
					g.SetColor(30, 30, 30);
				}
				for (int sub = 0; sub < Character.STATUSEXPLAIN[value].Length; sub++)
				{
					string str = Character.STATUSEXPLAIN[value][sub];
					// A null part is skipped, and its slot in the division is left empty.
					if (str == null)
					{
						continue;
					}
					var ss = apdat_.GetEvenlyDivisionArea(ssx + 50, coma[7] - 10, 0, sub, 2, true);
					g.DrawString(str, ss[2], ssy, 2);
				}
                surface.GameView.AddTouch(g, 10, ssx, ssy, coma[7] - 10 - ssx, 12, 131072 | i, bririlin.unity.surface.TouchOption.Create(16));
                ssy += 20;
			}
			ssy = GetBoxFooterY(coma[8]);
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("知りたい項目をタッチしてください"), 120, ssy, 2);
		}

		private void TYPE_CAR_COLOR_SELECT_Draw(bririlin.unity.ui.Graphics g)
		{
			// The form just below this one in formMan_ is drawn first, with forceDraw_ set and
			// touch registration turned off, so it shows behind the picker without adding its own
			// touch areas.
			view_.SetTouchRegistEnable(false);
			var ai = formMan_.GetFormIndex(this);
			SubForm parent = (SubForm)formMan_.GetForm(ai - 1);
			parent.forceDraw_ = true;
			parent.Draw(g);
			parent.forceDraw_ = false;
			view_.SetTouchRegistEnable(true);
			g.PushOrigin(0, 0, false);
			// A half-transparent black fill dims the whole game area.
			g.SetColor(0, 0, 0, 128);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			// The loop runs one extra time: the selected index is skipped in its turn and drawn
			// last, so it sits on top. With 6 colours and select_ 2, the order is 0, 1, 3, 4, 5,
			// 2.
			for (int i = 0; i < list1_.Length + 1; i++)
			{
				int cSelect = i;
				if (i < list1_.Length)
				{
					if (i == select_)
					{
						continue;
					}
				} else
				{
					cSelect = select_;
				}
				// A swatch currently touched under id 3 is drawn at 1.2x scale.
				bool cIsSelect = view_.CheckTouch(3, 131072 | cSelect);
				if (cIsSelect)
				{
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(1.2f, 1.2f, 0, 0));
				}
				// The swatches form a grid of 3 columns, 61 px wide and 52 px high, around the
				// screen centre. Index 4 gives cx 1, cy 1, so it lands at the exact centre.
				int cx = cSelect % 3;
				int cy = cSelect / 3;
				int px = view_.GetGameWidth() / 2 - 61 + cx * 61;
				int py = view_.GetGameHeight() / 2 - 52 + cy * 52;
				g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.6f, 0.6f, 0, 0));
				apdat_.resCom_.DrawSebAnchor(g, px, py, 143, 0, 34);
				g.PopMatrix();
				int apx = px;
				int apy = py + 8;
				g.BeginLocalCoordination(ref apx, ref apy);
				// The swatch index cSelect is passed as the colour of the PaintCar.
				apdat_.DrawCar(g, apx, apy, new game.paint.PaintCar(car_.GetData(), 4, cSelect, car_.grade_, car_.state_ == 5, car_.GetTire(), 0, 0, 0), 0, -1);
				g.EndLocalCoordination();
				if (cIsSelect)
				{
					g.PopMatrix();
				}
				surface.GameView.AddTouch(g, 3, px - 30, py - 26, 61, 52, 131072 | cSelect, bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopOrigin();
		}

		private void TYPE_TUNEUPD_MACHINE_Draw(bririlin.unity.ui.Graphics g)
		{
			// Drawing is skipped unless this form is on top.
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			int charaId = apdat_.groups_[arg1_].GetMainTalkChara();
			data.CarData carData = apdat_.carData_[arg2_];
			string title = MyFormBase.LT("車種の改良結果");
			// Each entry of updates holds the spec index, the old value and the new value.
			int[][] updates = qlist1_;
			int color = apdat_.teamData_[0].color_;
			int[] coma = DrawWindow(g, 120 + 83, 116 + 70, title, 8, 24, 21, 4);
			int ssy = GetBoxHeaderY(coma[6]);
			g.SetColor(30, 30, 30);
			g.DrawString(carData.GetName(0), 120, ssy, 2);
			int eventId = eventIds_[page_];
			resEvents_[eventId].seb[0].DrawFrame(g, coma[9] + 4, coma[6] + 4, resEvents_[eventId].img, 0, -1);
			int by2 = coma[6] + 4 + 79;
			int sub = 0;
			resEvents_[eventId].DrawSeb(g, 120, by2 - 39, 1);
			// sub is still 0 here, so the car loop starts at 0. sub is reused below for the pose
			// and the timings.
			apdat_.DrawCar(g, 120, by2 - 39 + 24, new game.paint.PaintCar(carData, 4, color, -1, false, 0, 0, 0, 0).SetLoop(sub), 0, -1);
			int x = 133;
			int by1 = by2 - 10;
			int frame = 14;
			// Before tick 64 the pose toggles between frames 6 and 7 at the period
			// BODY_PARAMS[14][1]. At exactly 64 it holds frame 0 of body 10, and after 64
			// GetBodyFrame drives body 10.
			if (frame_ < 64)
			{
				sub = 6 + frame_ / AppData.BODY_PARAMS[frame][1] % 2;
			} else if (frame_ > 64)
			{
				frame = 10;
				sub = apdat_.GetBodyFrame(10, frame_ - 64);
			} else
			{
				frame = 10;
				sub = 0;
			}
			apdat_.DrawChara(g, x, by1, frame, sub, apdat_.characters_[charaId], 0, -1);
			// From tick 24 effect 32 plays at one frame per two ticks until its last frame.
			if (frame_ >= 24)
			{
				sub = (frame_ - 24) / 2;
				if (sub < apdat_.resGame_.seb[32].GetMaxFrame())
				{
					apdat_.resGame_.DrawSeb(g, 120, by2 - 22, 32, sub);
				}
			}
			ssy = by2 + 7;
			if (updates != null)
			{
				int line = 2;
				for (int i = 0; i < updates.Length; i++)
				{
					// Stats are laid out in two columns, i % 2, with rows of 17 px, i / 2.
					var vec = apdat_.GetEvenlyDivisionArea(coma[9] + 30, coma[7] - 30, 10, i % line, line, true);
					int by3 = ssy + i / line * 17;
					string key = CarData.SPECKNAMES2[updates[i][0]];
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(key, vec[0], by3);
					if (frame_ < 24)
					{
						continue;
					}
					sub = frame_ - 24;
					// cValue is new minus old; for example 50 to 53 gives a blue +3. An unchanged
					// value appears only once sub passes 39.
					int cValue = updates[i][2] - updates[i][1];
					if (cValue == 0)
					{
						if (sub > 39)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(java.lang.JString.ValueOf(updates[i][2]), vec[1], by3, 4);
						}
					} else
					{
						// The difference blinks, visible for sub 0 to 9 and 21 to 39. After 40 the
						// new value rises from 12 px below through a 12 px clip, red if it fell
						// and blue if it rose.
						if (sub < 10 || 20 < sub && sub < 40)
						{
							if (cValue < 0)
							{
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
								g.DrawString(java.lang.JString.ValueOf(cValue), vec[1], by3, 4);
							} else if (cValue > 0)
							{
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
								g.DrawString("+" + cValue, vec[1], by3, 4);
							}
						}
						if (40 < sub)
						{
							g.ClipRect(0, by3, 240, 12, true);
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
							if (cValue < 0)
							{
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
							} else if (cValue > 0)
							{
								g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
							}
							g.DrawString(java.lang.JString.ValueOf(updates[i][2]), vec[1], by3 + bririlin.unity.graph.Graph.Easing(12, 0, 12, sub - 40, 0), 4);
							g.PopClip();
						}
					}
				}
				ssy = GetBoxFooterY(coma[8]);
				// In mode 1 the footer names the spec TUNESTATUS[arg3_], with stronger wording
				// when tuneBonus_ is positive.
				if (this.mode_ == 1)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					if (carData.tuneBonus_ > 0)
					{
						g.DrawString(MyFormBase.LT("<0>が大きく向上しました!!", MyFormBase.LT(CarData.SPECKNAMES2[CarData.TUNESTATUS[arg3_]])), 120, ssy, 2);
					} else
					{
						g.DrawString(MyFormBase.LT("<0>が向上しました!!", MyFormBase.LT(CarData.SPECKNAMES2[CarData.TUNESTATUS[arg3_]])), 120, ssy, 2);
					}
					apdat_.resCom_.seb[4].Draw(g, coma[7] - 5, coma[2] - 5, apdat_.resCom_.img, -1);
				}
			}
			// Touch 4 is registered whether or not updates exist.
			surface.GameView.AddTouch(4);
		}

		private void TYPE_TUNE_MACHINE_Draw(bririlin.unity.ui.Graphics g)
		{
			// page_ indexes list1_ for the car id, and page_ and the list length are also passed
			// to DrawWindow.
			int[] coma = DrawWindow(g, 120 + 98, 116 + 70, MyFormBase.LT("車種の改良"), 8, 24, 21, 4, page_, list1_.Length, 0, 0);
			int ssx = coma[9] + 10;
			int ssy = GetBoxHeaderY(coma[6]);
			ssy = GetBoxHeaderY(coma[6]);
			data.CarData machine = apdat_.carData_[list1_[page_]];
			apdat_.resCom_.DrawSeb(g, coma[9], ssy - 2, 8, 20);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
			apdat_.resCom_.DrawSeb(g, coma[9] + 10 + 10, ssy, 34, machine.GetRank());
			g.DrawString(machine.GetName(0), coma[9] + 38, ssy);
			apdat_.resCom_.DrawSeb(g, coma[7] - 80, ssy - 1, 45);
			g.DrawString(MyFormBase.LT("研究ﾃﾞｰﾀ"), coma[7] - 10, ssy, 4);
			ssy = coma[6] + 13;
			int sx = coma[9] + 10;
			int mx = coma[9] + 60;
			int ex = coma[7] - 40;
			int ex2 = coma[7] - 10;
			// Drawing this screen sets read_ on the machine.
			machine.read_ = true;
			if (machine.tuneNew_)
			{
				apdat_.DrawNew(g, coma[9] + 1, coma[6] + 3, 0, 0.67f);
			}
			// There are four 16 px rows, one per TUNESTATUS entry: the name, a gauge of tuneCount_
			// against GetTuneMax, and the research value.
			for (int i = 0; i < 4; i++)
			{
				int by = ssy + 16 * i;
				int mod = CarData.TUNESTATUS[i];
				if (select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(coma[9] + 10, by - 3, 51, 16);
				}
				surface.GameView.AddTouch(g, 3, coma[9] + 10, by - 3, coma[7] - 20, 16, 131072 | i);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(CarData.SPECKNAMES2[mod], sx + (mx - sx) / 2 + 1, by, 2);
				DrawTuneGauge(g, mx + 4, ex - 2, by, machine.tuneCount_[i], machine.GetTuneMax(), i == select_);
				int research = machine.GetTuneResearch(i);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				// A research value of -1 shows sprite 58 instead of a number. A positive value
				// above save_.ints[21] uses number image 63 instead of 139.
				if (research == -1)
				{
					apdat_.resCom_.DrawSeb(g, ex2 - 5 - 23, by + 2, 58);
				} else
				{
					int type = 139;
					if (research > 0 && (apdat_.save_.ints[21] < research))
					{
						type = 63;
					}
					apdat_.DrawNumImage(g, type, research, ex2 - 5, by, 0, 4);
				}
			}
			// Five horizontal lines bound the four rows. The vertical lines are 64 px, 4 rows of
			// 16, at sx, mx, ex and ex2.
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 200));
			for (int i = 0; i < 5; i++)
			{
				int by = ssy + 16 * i - 3;
				g.DrawLine(coma[9] + 10, by, coma[7] - 10, by, 1);
			}
			g.DrawLine(sx, ssy - 3, sx, ssy + 64 - 3, 1);
			g.DrawLine(mx, ssy - 3, mx, ssy + 64 - 3, 1);
			g.DrawLine(ex, ssy - 3, ex, ssy + 64 - 3, 1);
			g.DrawLine(ex2, ssy - 3, ex2, ssy + 64 - 3, 1);
			apdat_.resCom_.seb[1].Draw(g, sx - 6, ssy + 16 * select_ + 6, apdat_.resCom_.img, -1);
			// The spec panel is a 2 x 2 grid, i % 2 for the column and i / 2 for the row. In
			// English the values shift 8 px right.
			ssy = coma[8] - 22 - 17;
			for (int i = 0; i < 4; i++)
			{
				var vec = apdat_.GetEvenlyDivisionArea(mx, coma[7] - 10, 10, i % 2, 2, true);
				int by = ssy + i / 2 * 17;
				int mod = CarData.TUNESTATUS[i];
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(CarData.SPECKNAMES2[mod], vec[0], by);
				int cSubX = 0;
				if (MyFormBase.En())
				{
					cSubX = 8;
				}
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(java.lang.JString.ValueOf(machine.GetSpeck(mod, null, true, true)), vec[1] - 12 + cSubX, by, 4);
				if (i == select_)
				{
					apdat_.resCom_.DrawSeb(g, vec[1] - 12 + 2 + cSubX, by + 1, 24, 11);
				}
			}
			apdat_.DrawCar(g, coma[9] + 28, coma[8] - 18, new game.paint.PaintCar(machine, 4, apdat_.teamData_[0].color_, -1, false, 0, 0, 0, 0), 0, -1);
			ssy = GetBoxFooterY(coma[8]);
			// Footer priority: first another group tuning this car, then the selected spec being
			// below the maximum, then a tune maximum of 0, and finally a spec already at the
			// maximum.
			if (apdat_.GetTuneCarGroup(machine.id_) != -1)
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 0, 0));
				g.DrawString(MyFormBase.LT("他のｸﾞﾙｰﾌﾟが改良を実行中です"), 120, ssy, 2);
			} else if (machine.tuneCount_[select_] < machine.GetTuneMax())
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("タッチで改良を始めます"), 120, ssy, 2);
			} else if (machine.GetTuneMax() == 0)
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("この車種は改良出来ません"), 120, ssy, 2);
			} else
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(MyFormBase.LT("<0>は最大まで改良済み", MyFormBase.LT(CarData.SPECKNAMES2[CarData.TUNESTATUS[select_]])), 120, ssy, 2);
			}
		}

		private void TYPE_TUNE_MACHINE_LIST_Draw(bririlin.unity.ui.Graphics g)
		{
			// Six rows of 19 px are drawn from scrollValue_, and touch 11 carries 131072 OR the
			// row index.
			int[] coma = DrawWindow(g, 120 + 98, 116 + 70, MyFormBase.LT("車種の改良"), 8, 24, 21, 4);
			int ssx = coma[9] + 10;
			int ssy = GetBoxHeaderY(coma[6]);
			int[] carIds = list1_;
			DrawScroll(g, coma, carIds.Length, 6, 0, 131072);
			ssy = GetBoxHeaderY(coma[6]);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("車種の一覧"), coma[9] + 5, ssy);
			g.DrawString(MyFormBase.LT("ﾗﾝｸ"), coma[7] - 58, ssy, 4);
			g.DrawString(MyFormBase.LT("改良率"), coma[7] - 10, ssy + (MyFormBase.En() ? 1 : 0), 4);
			ssy = coma[6] + 9;
			for (int i = scrollValue_; i < scrollValue_ + 6; i++)
			{
				if (i >= carIds.Length)
				{
					break;
				}
				if (select_ == i)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 153, 0));
					g.FillRect(ssx - 1, ssy - 2, coma[7] - 10 - ssx + 1, 16);
				}
				surface.GameView.AddTouch(g, 11, ssx - 1, ssy - 2, coma[7] - 10 - ssx + 1, 16, 131072 | i);
				data.CarData carData = apdat_.carData_[carIds[i]];
				apdat_.resCom_.DrawSeb(g, ssx, ssy - 2, 8, 20);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				// A car that another group is tuning is greyed, and shows the in-progress label
				// instead of its tune ratio.
				if (apdat_.GetTuneCarGroup(carData.id_) != -1)
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
				}
				g.DrawString(carData.GetName(0), ssx + 25, ssy);
				apdat_.resCom_.DrawSeb(g, coma[7] - 70, ssy, 34, carData.GetRank());
				if (apdat_.GetTuneCarGroup(carData.id_) == -1)
				{
					g.DrawString(carData.GetTuneRatio() + "%", coma[7] - 10, ssy, 4);
				} else
				{
					g.DrawString(MyFormBase.LT("改良中"), coma[7] - 10, ssy, 4);
				}
				// Each row that is drawn sets read_ on its car.
				carData.read_ = true;
				if (carData.tuneNew_)
				{
					apdat_.DrawNew(g, ssx - 6, ssy - 2, 0, 0.67f);
				}
				if (select_ == i)
				{
					apdat_.resCom_.seb[1].Draw(g, ssx - 10, ssy + 6, apdat_.resCom_.img, -1);
				}
				ssy += 19;
			}
			ssy = GetBoxFooterY(coma[8]);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("どの車種を改良しましょう"), 120, ssy, 2);
		}
	}
}
