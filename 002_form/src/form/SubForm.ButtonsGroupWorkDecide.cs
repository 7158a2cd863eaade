/*
 * Helpers for the sub-form's command and dialog flow. They draw medal and point command buttons,
 * sprite buttons and technology rows, and they confirm and then apply skipping or cancelling a
 * group's work. They also handle build-menu choices, auto-pick drivers and cars for race entries,
 * detect menus with new content, and prepare the compose, parts command and evolution-preview
 * state. Paired Select and Decide methods share a pattern: Select checks conditions and pushes a
 * dialog with a dialogId_, and Decide performs the action. The last three methods fill shared
 * fields (ary1_, ary2_, ary3_, list1_, textAry_, swipeBox_) that the draw code reads.
 */
using java.lang;
using System;
using System.Collections.Generic;
using game;
using game.factory;
using game.map;
using game.ui;
using data;
using main;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;

namespace form
{
public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// The command width is the 15 icon units, plus the digit count times the width of one
        /// digit sprite plus 2, plus the text width, plus margin on both sides. For medal 120 with
        /// 6-unit digits, numW = 3 * 6 + 2 = 20. Returns the rectangle from DrawCommand.
        /// </summary>
        private int[] DrawCommandMedal(Graphics g, int x, int y, int medal, string text, int margin = 10, int anchor = 0, bool active = false)
        {
            int iconW = 15;
            int numW = Util.GetNumFigures(medal) * apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] + 2;
            int w = iconW + numW + g.StringWidth(text);
            int[] pos = Graphics.GetAnchorPosition(x, y, w + margin * 2, 12, anchor);
            x = pos[0];
            y = pos[1];
            // The command frame starts margin units left of the anchored x, so the icon, digits
            // and text are drawn inside the padding.
            int[] r = DrawCommand(g, "", x - margin, y, w + margin * 2, 2, active, false);

            g.PushMatrix(Matrix.ScaleTemporary(0.88f, 0.88f, 0, 0));
            apdat_.DrawMedal(g, x, y - 1, 0.5f);
            g.PopMatrix();
            x += iconW;
            apdat_.DrawNumImage(g, TYPE_CAR_SHOP, medal, x, y, 0, 0);
            x += numW;
            g.SetColor(0, 0, 0);
            g.DrawString(text, x, y);

            return r;
        }

		/// <summary>
		/// Works the same as DrawCommandMedal with a 19-unit icon. When CheckPoint fails for the
		/// point value, the digit sprite set switches from TYPE_EVOLUTION_SELECT to TYPE_DUMMY6,
		/// which also changes the digit width used in the layout.
		/// </summary>
		private int[] DrawCommandPoint(Graphics g, int x, int y, int point, string text, int margin = 10, int anchor = 0, bool active = false) {
			int type = TYPE_EVOLUTION_SELECT;
			if(!apdat_.CheckPoint(point)) {
				type = TYPE_DUMMY6;
			}
			int iconW = 19;
			int numW = Util.GetNumFigures(point) * apdat_.resCom_.seb[type].GetBoundingRect()[2] + 2;
			int w = iconW + numW + g.StringWidth(text);
			int[] pos = Graphics.GetAnchorPosition(x, y, w + margin * 2, 12, anchor);
			x = pos[0];
			y = pos[1];
			int[] r = DrawCommand(g, "", x - margin, y, w + margin * 2, 2, active, false);
			
			g.PushMatrix(Matrix.ScaleTemporary(0.88f, 0.88f, 0, 0));
			apdat_.resCom_.DrawSeb(g, x, y - 1, TYPE_RESEARCH_GROUP);
			g.PopMatrix();
			x += iconW;
			apdat_.DrawNumImage(g, type, point, x, y + 0.5f, 0, 0);
			x += numW;
			g.SetColor(0, 0, 0);
			g.DrawString(text, x, y);
			
			return r;
		}

        /// <summary>
        /// Adds up GetPowerUpLaboCost over the factory buildings that are power-up labs, are not
        /// toggled (isToggle_), are not being built and are not upgrading. Null slots are skipped
        /// and an empty map gives 0.
        /// </summary>
        private int GetAllPowerLaboCost()
        {
            int totalCost = 0;
            for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); ++i)
            {
                Building building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
                if (building != null && building.IsPowerUpLabo() && !building.isToggle_ && !building.IsConstructing() && !building.isUpgrade_)
                {
					totalCost += building.GetPowerUpLaboCost();
                }
            }
            return totalCost;
        }

        /// <summary>
        /// scale is a percentage, so 100 means 1.0, and the font size follows it: a scale of 50
        /// gives (int)(20 * 0.5 + 0.1) = 10. Frame 0 draws the text grey. With focus, the sprite is
        /// drawn a second time with a brightening blend.
        /// </summary>
        public static int[] DrawButton(bririlin.unity.ui.Graphics g, string text, int x, int y, Seb seb, int frame,
            int scale = 100, bool focus = false, int anchor = 17)
        {
            short[] boundingRect = seb.GetBoundingRect();

            float scale_f = scale / 100.0f;
            float[] pos = Graphics.GetAnchorPositionF(x, y, boundingRect[2] * scale_f, boundingRect[3] * scale_f, anchor);

            g.PushMatrix(Matrix.Scale(scale_f, scale_f, 0, 0));
            seb.DrawFrame(g, pos[0], pos[1], seb.GetManager().img, frame);
            g.PopMatrix();

            // text
            g.PushFont((int)(20 * scale_f + 0.1f));
            g.SetColor(0, 0, 0);
            if (frame == 0) g.SetColor(0x80, 0x80, 0x80);
            g.DrawString(text, pos[0] + boundingRect[2] * scale_f / 2.0f,
                              pos[1] + boundingRect[3] * scale_f / 2.0f - 0.5f,
                              34);
            g.PopFont();

            if (focus)
            {
                g.PushRenderMode(1, 0x80, 255);
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushMatrix(Matrix.Scale(scale_f, scale_f, 0, 0));
                seb.DrawFrame(g, pos[0], pos[1], seb.GetManager().img, frame);
                g.PopMatrix();
                g.PopBlendMode();
                g.PopRenderMode();
            }

            // DrawButton_Result is one shared static array that both overloads overwrite, so a
            // caller must copy the returned x, y, w, h before calling DrawButton again.
            DrawButton_Result[0] = (int)pos[0];
            DrawButton_Result[1] = (int)pos[1];
            DrawButton_Result[2] = (int)(boundingRect[2] * scale_f + 0.1f);
            DrawButton_Result[3] = (int)(boundingRect[3] * scale_f + 0.1f);

            return DrawButton_Result;
        }
		
        /// <summary>
        /// Same layout as the text overload, but the size comes from the bounding rect of the given
        /// frame, and the label is drawn by the render callback, which receives the scaled button
        /// rectangle.
        /// </summary>
        public static int[] DrawButton(bririlin.unity.ui.Graphics g, form.SubForm.ButtonRender render, int x, int y, Seb seb, int frame,
            int scale = 100, bool focus = false, int anchor = 17)
        {
            short[] boundingRect = seb.GetBoundingRect(frame);
            int width = boundingRect[2];
            int height = boundingRect[3];

            float scale_f = scale / 100.0f;
            float[] pos = Graphics.GetAnchorPositionF(x, y, width * scale_f, height * scale_f, anchor);
            float gx = pos[0];
            float gy = pos[1];

            g.PushMatrix(Matrix.Scale(scale_f, scale_f, 0, 0));
            seb.DrawFrame(g, gx, gy, seb.GetManager().img, frame);
            g.PopMatrix();

            // text
            g.PushFont((int)(20 * scale_f + 0.1f));
            g.SetColor(0, 0, 0);
            if (frame == 0) g.SetColor(0x80, 0x80, 0x80);
            render(g, (int)gx, (int)gy, (int)(width * scale_f), (int)(height * scale_f));
            g.PopFont();

            if (focus)
            {
                g.PushRenderMode(1, 0x80, 0x80);
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushMatrix(Matrix.Scale(scale_f, scale_f, 0, 0));
                seb.DrawFrame(g, gx, gy, seb.GetManager().img, frame);
                g.PopMatrix();
                g.PopBlendMode();
                g.PopRenderMode();
            }

            DrawButton_Result[0] = (int)gx;
            DrawButton_Result[1] = (int)gy;
            DrawButton_Result[2] = (int)(width * scale_f + 0.1f);
            DrawButton_Result[3] = (int)(height * scale_f + 0.1f);

            return DrawButton_Result;
        }
		
        /// <summary>
        /// Each work type converts its remaining progress (the maximum minus mecProgress_) into a
        /// time and then into a medal price. Work types other than 2, 4, 6 and 7 cost 0. When
        /// medals are short, the shortage dialog (item 2) is pushed; otherwise a yes/no
        /// confirmation with dialogId_ 104 is pushed.
        /// </summary>
        public bool GroupWorkSelectSkip(Group group)
        {
            int medalCost = 0;
            if (group.mecWork_ == 2)
            {
                ItemData primary = apdat_.itemData_[group.mecResearchItem_];
                medalCost = TimeManager.GetSkipTimeMedal(group.GetResearchTime(primary, (long)(primary.GetResearchProgressMax() - group.mecProgress_)));
            }
            if (group.mecWork_ == 4)
            {
                CarData carData = apdat_.carData_[group.mecCar_];
                medalCost = TimeManager.GetSkipTimeMedal(group.GetTuneTime(carData, group.mecCarTune_, (long)(carData.GetTuneProgressMax(group.mecCarTune_) - group.mecProgress_)));
            }
            if (group.mecWork_ == 6)
            {
                Car car = group.car_;
                medalCost = TimeManager.GetSkipTimeMedal(group.GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - group.mecProgress_)));
            }
            if (group.mecWork_ == 7)
            {
                DataPack data = group.mecData_;
                medalCost = TimeManager.GetSkipTimeMedal(group.GetEvolutionTime(data, (long)(apdat_.GetEvolutionTime(data) - group.mecProgress_)));
            }
            if (!apdat_.CheckMedal(medalCost))
            {
                return Push(LT("GPメダルが不足しています"), 2, medalCost);
            }
            dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT(BUTTONSTR_HAI_IIE));
            dialog_.dialogId_ = 104;
            return Push(dialog_);
        }
		
        /// <summary>
        /// Recomputes the same medal cost as GroupWorkSelectSkip, so the amount charged matches
        /// what was checked as long as progress has not changed in between. The payment source is
        /// 10 to 13 by work type, or 14 otherwise. The group's work is then completed.
        /// </summary>
        public void GroupWorkDecideSkip(Group group)
        {
            int paymentSource = 14;
            int medalCost = 0;
            if (group.mecWork_ == 2)
            {
                ItemData primary = apdat_.itemData_[group.mecResearchItem_];
                medalCost = TimeManager.GetSkipTimeMedal(group.GetResearchTime(primary, (long)(primary.GetResearchProgressMax() - group.mecProgress_)));
                paymentSource = 10;
            }
            if (group.mecWork_ == 4)
            {
                CarData carData = apdat_.carData_[group.mecCar_];
                medalCost = TimeManager.GetSkipTimeMedal(group.GetTuneTime(carData, group.mecCarTune_, (long)(carData.GetTuneProgressMax(group.mecCarTune_) - group.mecProgress_)));
                paymentSource = 11;
            }
            if (group.mecWork_ == 6)
            {
                Car car = group.car_;
                medalCost = TimeManager.GetSkipTimeMedal(group.GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - group.mecProgress_)));
                paymentSource = 12;
            }
            if (group.mecWork_ == 7)
            {
                DataPack data = group.mecData_;
                medalCost = TimeManager.GetSkipTimeMedal(group.GetEvolutionTime(data, (long)(apdat_.GetEvolutionTime(data) - group.mecProgress_)));
                paymentSource = 13;
            }
            apdat_.SubMedal(medalCost, paymentSource, 4, new int[0]);
            group.CompleteWork();
        }
		
        /// <summary>
        /// The message says what stopping refunds: research data is returned for work types 2, 4
        /// and 7, and not for analysis (6). Any other work type leaves the message empty. The
        /// confirmation uses dialogId_ 104's neighbour, 109.
        /// </summary>
        public bool GroupWorkSelectCancel(Group group)
        {
            string message = string.Empty;
            if (group.mecWork_ == 2)
            {
                message = LT("研究を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
            }
            if (group.mecWork_ == 4)
            {
                message = LT("車種の改良を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
            }
            if (group.mecWork_ == 6)
            {
                message = LT("マシンの解析を中止します");
            }
            if (group.mecWork_ == 7)
            {
                message = LT("進化を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
            }
            dialog_ = MakeDialog(message, LT(BUTTONSTR_HAI_IIE), 1);
            dialog_.dialogId_ = 109;
            return Push(dialog_);
        }
		
        public void GroupWorkDecideCancel(Group group)
        {
            group.CancelWork();
        }
		
        /// <summary>
        /// Removes one garage id and renumbers the later ones so the ids stay dense. For example,
        /// {3, 0, 5} with index 0 removes id 3, leaving {0, 5}, which becomes {0, 4}.
        /// </summary>
        public int[] RemoveGarageList(int[] list, int index)
        {
            int id = list[index];
            list = Util.ArrayRemove(list, index);
            for (int i = 0; i < list.Length; i++)
            {
                if (id <= list[i])
                {
                    list[i]--;
                }
            }
            return list;
        }

        /// <summary>
        /// Rolls a value for each list1_ slot inside its qlist1_ [min, max] range. While save int
        /// 50 is 1 or less, each value is fixed at 30% of the range plus 1. The average fill
        /// percentage picks mode_ 0 to 3 (cut at 30, 65 and 95), and a roll is kept only if its
        /// mode_ suits the driver's tension.
        /// </summary>
        public void DecideSetupSpeck()
        {
            Car car = human_.car_;
            data.Character driver = human_.driver_;
            game.map.Map map = apdat_.mapRace_;
            int tensionAdd = 0;
            if (driver.tension_ == 1)
            {
                tensionAdd--;
            }
            if (driver.tension_ == 3)
            {
                tensionAdd++;
            }
            if (driver.tension_ == 4)
            {
                tensionAdd += 2;
            }
            if (driver.useAuraType_ == 2)
            {
                tensionAdd = AppData.ClampMin(tensionAdd++, 2);
            }
            // At most 100 tries are made. If no roll is accepted, the last roll and its mode_
            // stay.
            for (int i = 0; i < 100; i++)
            {
                for (int j = 0; j < list1_.Length; j++)
                {
                    if (apdat_.save_.ints[50] <= 1)
                    {
                        list1_[j] = qlist1_[j][0] + (qlist1_[j][1] - qlist1_[j][0]) * 30 / 100 + 1;
                    }
                    else
                    {
                        list1_[j] = qlist1_[j][0] + Util.Random(qlist1_[j][1] - qlist1_[j][0] + 1);
                    }
                }
                int sumAdd = 0;
                for (int j2 = 0; j2 < qlist1_.Length; j2++)
                {
                    // Each slot adds its position within the range as a percentage; for min 10,
                    // max 20 and value 13, that slot adds 30.
                    sumAdd += (list1_[j2] - qlist1_[j2][0]) * 100 / (qlist1_[j2][1] - qlist1_[j2][0]);
                }
                sumAdd /= qlist1_.Length;
                if (sumAdd < 30)
                {
                    mode_ = 0;
                }
                else if (sumAdd < 65)
                {
                    mode_ = 1;
                }
                else if (sumAdd < 95)
                {
                    mode_ = 2;
                }
                else
                {
                    mode_ = 3;
                }
                // Higher tension rejects the low modes: +1 rejects mode 0, +2 rejects modes 0 and
                // 1, and 3 or more accepts only mode 3. Lower tension rejects the high modes: 0
                // rejects mode 3, -1 rejects modes 2 and 3, and -2 or less accepts only mode 0.
                if (tensionAdd == 1)
                {
                    if (mode_ == 0)
                    {
                        continue;
                    }
                }
                else if (tensionAdd == 2)
                {
                    if (mode_ == 0 || mode_ == 1)
                    {
                        continue;
                    }
                }
                else if (tensionAdd >= 3)
                {
                    if (mode_ != 3)
                    {
                        continue;
                    }
                }
                else if (tensionAdd == 0)
                {
                    if (mode_ == 3)
                    {
                        continue;
                    }
                }
                else if (tensionAdd == -1)
                {
                    if (mode_ == 3 || mode_ == 2)
                    {
                        continue;
                    }
                }
                else if (tensionAdd <= -2 && mode_ != 0)
                {
                    continue;
                }
                break;
            }
        }
		
        /// <summary>
        /// Models that pass Check(64) are built from stock. With no stock, the message depends on
        /// whether any building of that model already exists. Otherwise the money check comes
        /// first, and the form switches only when BuildMode accepts the model.
        /// </summary>
        public void DecideBuild(ChipModel model)
        {
			int cost = model.buildCost_;
			if (model.Check(64L) && model.GetStockNum() <= 0)
			{
				if (apdat_.mapFactory_.modelBuildings_[model.id_].Count == 0)
				{
					Push(MakeDialog(LT("その施設は持っていません")));
				}
				else
				{
					Push(MakeDialog(LT("在庫がありません<br>既存の施設を撤去してください")));
				}
			}
			else if (!apdat_.CheckMoney(cost))
			{
				Push(LT("資金が足りません"), 0, cost);
			}
			else
			{
				if (apdat_.frmGame_.BuildMode(model.id_, true))
				{
					apdat_.frmGame_.buildEffectWait_ = 0;
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					// Events 321 and 322 fire once each, selected by the game form's state_ right
					// after entering build mode.
					if (apdat_.frmGame_.state_ == 6 && !apdat_.CheckAlreadyEvent(321))
					{
						apdat_.ExecEvent(321, model.name_, null);
					}
					else if (apdat_.frmGame_.state_ == 7 && !apdat_.CheckAlreadyEvent(322))
					{
						apdat_.ExecEvent(322, model.name_, null);
					}
				}
			}
		}
        /// <summary>
        /// When the popup's touch is held, the icon grows by 10% and highlight frame 13 is drawn
        /// over it. When not possible, the icon is drawn with blend mode 3 and no touch area is
        /// registered. The touch area is 20 x 20, centred on the point, with an 8-unit margin.
        /// </summary>
        public void DrawPopupIcon(Graphics g, int x, int y, PopupPanel.PopupType popup, bool possible = true, bool touch = true, float scale = 0.5f)
        {
            bool isTouch = view_.CheckTouch(TYPE_EMPROY_GROUP, (int)popup);
            if (isTouch)
            {
                scale *= 1.1f;
            }
            if (!possible)
            {
                g.PushBlendMode(3, 0);
            }
            g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
            apdat_.resGame_.DrawSebAnchor(g, x, y, TYPE_EQUIP_PARTS, (int)popup, 34);
            if (isTouch)
            {
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushRenderMode(1, 0x80, 0x80);
                apdat_.resGame_.DrawSebAnchor(g, x, y, TYPE_EQUIP_PARTS, 13, 34);
                g.PopRenderMode();
                g.PopBlendMode();
            }
            g.PopMatrix();
            if (!possible)
            {
                g.PopBlendMode();
            }
            if (possible && touch)
            {
                surface.GameView.AddTouch(g, TYPE_EMPROY_GROUP, x - 10, y - 10, 20, 20, (int)popup, TouchOption.Create(4).Keys(67108864).Margin(8, 8, 8, 8));
            }
        }
		
        public bool Push(string text, int itemId, long num)
        {
            SubForm dialog = MakeDialog(text, itemId, num);
            return Push(dialog);
        }

        /// <summary>
        /// For item id 2 the given text is ignored and a fixed medal-shortage message is shown. The
        /// item id and the amount, cast to int, are stored in dialogExtension_ under dialogId_ 111.
        /// </summary>
        public static SubForm MakeDialog(string text, int itemId, long num)
        {
            SubForm sf;
            if (itemId == 2)
            {
                sf = MakeDialog(AppData.GetInstance().Replace(LT("GPメダルが足りません…。\n購入するには、お宝ショップに行ってみましょう。"), string.Empty));
            }
            else
            {
                sf = MakeDialog(LT("", text));
            }
            sf.dialogExtension_ = new int[] { itemId, (int)num };
            sf.dialogId_ = 111;
            return sf;
        }
		
        /// <summary>
        /// The bar is built from a left cap (frame 0), GetLevelMax() - 1 middle pieces (frame 1)
        /// and a right cap (frame 2). Level pips are spaced 9 units apart up to GetLevelLimit. For
        /// example, level 2 with limit 4 fills pips 0 and 1 and leaves pips 2 and 3 empty.
        /// </summary>
        private void DrawTechnologyBar(Graphics g, int x, int y, TechnologyData tech, bool focus, int anchor = 0)
        {
            ItemData gem = apdat_.itemData_[200];
            int width = apdat_.resGame_.seb[TYPE_LOGIN_BONUS].GetBoundingRect()[2];
            int height = apdat_.resGame_.seb[TYPE_LOGIN_BONUS].GetBoundingRect()[3];
            int[] pos = Graphics.GetAnchorPosition(x, y, width, height, anchor);
            x = pos[0];
            y = pos[1];
            apdat_.resGame_.DrawSeb(g, x, y - 3, TYPE_LOGIN_BONUS, (!focus) ? 0 : 1);
            g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0, 0));
            apdat_.DrawIcon(g, x + 2, y - 1, tech);
            g.PopMatrix();
            if (tech.level_ > 0)
            {
                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0, 0));
                apdat_.resCom_.DrawSebAnchor(g, x + 2, y + 14, 50, 1, 64);
                apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, tech.level_, x + 12, y + 14, 0, 64);
                g.PopMatrix();
            }
            g.SetColor(30, 30, 30);
            Util.DrawTextShadow(g, tech.name_, x + 29, y + 1, 35, Graphics.GetColorOfRGB(255, 255, 255));
            int barX = x + 29 + 35;
            int barY = y + 1;
            int ptr = barX;
            apdat_.resGame_.DrawSeb(g, ptr, barY, TYPE_SHOP_SELECT, 0);
            ptr += apdat_.resGame_.seb[TYPE_SHOP_SELECT].GetBoundingRect(0)[2];
            for (int i = 0; i < tech.GetLevelMax() - 1; i++)
            {
                apdat_.resGame_.DrawSeb(g, ptr, barY, TYPE_SHOP_SELECT, 1);
                ptr += apdat_.resGame_.seb[TYPE_SHOP_SELECT].GetBoundingRect(1)[2];
            }
            apdat_.resGame_.DrawSeb(g, ptr, barY, TYPE_SHOP_SELECT, 2);
            int space = 8;
            int interval = space + 1;
            for (int j = 0; j < tech.GetLevelLimit(null); j++)
            {
                int ox = barX + j * interval;
                apdat_.resGame_.DrawSeb(g, ox, barY - 1, TYPE_GIFT, (tech.level_ <= j) ? 0 : 1);
            }
            // Work time and cost appear only while the level is below the limit. A cost of -1
            // hides the gem price, and the price uses number set 96 instead of 95 when the gem
            // stock is below the cost.
            if (tech.level_ < tech.GetLevelLimit(null))
            {
                int workTime = LaboTask.GetWorkTimeTechnology(tech);
                string string_ = AppData.GetTimeTextUnit(workTime, true, 2, false, ' ');
                int ox = x + width - 34 - 21;
                g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
                apdat_.resCom_.DrawSebAnchor(g, ox, y - 0.5f, TYPE_TREASURE_SHOP, 2);
                g.PopMatrix();
                g.PushFont(6);
                g.SetColor(60, 100, 200);
                g.DrawString(string_, ox, y + 7, 2);
                g.PopFont();

                int cost = tech.GetLevelUpCost();
                if (cost != -1)
                {
                    apdat_.DrawIcon(g, x + width - 34, y - 2.5f, gem, false, false);
                    apdat_.DrawNumImage(g, (gem.GetStock() < cost) ? 96 : 95, cost, x + width - 8, y + 1, 0, 4);
                }
            }
        }
		
        /// <summary>
        /// Returns to mode 0 and clears switch1_; it always reports true.
        /// </summary>
        private bool UseAfter()
        {
            mode_ = 0;
            switch1_ = false;
            return true;
        }
		
        /// <summary>
        /// Returns one [group id, car id] pair per race, with -1 meaning empty. Two races are used
        /// when there are at least two groups, unless the entry has type_ 4 or passes Check(128).
        /// The saved favourites (save ints 29/30 and 31/32) are placed first, and the remaining
        /// groups and free, eligible cars fill the other slots.
        /// </summary>
        private int[][] GetAutoEntryRacers(EntryData entry)
        {
            int raceNum = 1;
            if (apdat_.groups_.Length >= 2)
            {
                raceNum = 2;
            }
            if (entry.type_ == 4)
            {
                raceNum = 1;
            }
            if (entry.Check(128L))
            {
                raceNum = 1;
            }
            int[][] set = java.util.JTool.MakeArray<int[][]>(new int[] { raceNum, 2 });
            Util.ArrayInit(set, -1);
            CircuitData circuit = entry.GetCircuit(0);
            List<Group> list = new List<Group>();
            List<Car> list2 = new List<Car>();
            Group[] groups = apdat_.groups_;
            foreach (Group group in groups)
            {
                if (group.GetDriver() != null)
                {
                    list.Add(group);
                }
            }
            List<Car> cars = apdat_.GetCars();
            foreach (Car car in cars)
            {
                if (car.CanEntry(entry) && car.state_ == 0)
                {
                    list2.Add(car);
                }
            }
            int entryCarNum = 0;
            for (int i = 0; i < raceNum; i++)
            {
                int fameDriverId = -1;
                int fameCarId = -1;
                if (i == 0)
                {
                    fameDriverId = apdat_.save_.ints[29];
                    fameCarId = apdat_.save_.ints[30];
                }
                else
                {
                    fameDriverId = apdat_.save_.ints[31];
                    fameCarId = apdat_.save_.ints[32];
                }
                Group fameGroup = null;
                if (fameDriverId != -1)
                {
                    // When several groups or cars match a favourite id, the last match wins. A
                    // favourite car counts only if it is free (state_ 0) and can enter.
                    for (int j = 0; j < apdat_.groups_.Length; j++)
                    {
                        if (apdat_.groups_[j].GetDriverId() == fameDriverId)
                        {
                            fameGroup = apdat_.groups_[j];
                        }
                    }
                }
                Car fameCar = null;
                if (fameCarId != -1)
                {
                    List<Car> cars2 = apdat_.GetCars();
                    for (int j = 0; j < cars2.Count; j++)
                    {
                        if (cars2[j].id_ == fameCarId && cars2[j].CanEntry(entry) && cars2[j].state_ == 0)
                        {
                            fameCar = cars2[j];
                        }
                    }
                }
                // entryCarNum advances only when a favourite was found, so the second race's
                // favourites move into slot 0 when the first race has none.
                if (fameCar != null || fameGroup != null)
                {
                    list2.Remove(fameCar);
                    list.Remove(fameGroup);
                    if (fameGroup != null)
                    {
                        set[entryCarNum][0] = fameGroup.id_;
                    }
                    if (fameCar != null)
                    {
                        set[entryCarNum][1] = fameCar.id_;
                    }
                    entryCarNum++;
                }
            }
            for (int k = 0; k < set.Length; k++)
            {
                if (set[k][0] == -1)
                {
                    if (list.Count <= 0)
                    {
                        break;
                    }
                    set[k][0] = list[0].id_;
                    list.RemoveAt(0);
                }
            }
            for (int k = 0; k < set.Length; k++)
            {
                if (set[k][1] == -1)
                {
                    if (list2.Count <= 0)
                    {
                        break;
                    }
                    // When save int 95 + k equals 1, auto car choice for that slot is skipped and
                    // its car stays -1.
                    if (apdat_.save_.ints[95 + k] != 1)
                    {
                        int topSpeck = int.MinValue;
                        int index = -1;
                        for (int l = 0; l < list2.Count; l++)
                        {
                            Car car3 = list2[l];
                            // The car score is the sum of specs 1 to 3, times durability_ divided
                            // by spec 0, times the road spec (22 + GetRoad(-1)) divided by 100.
                            // The highest score wins, and an earlier car keeps a tie.
                            int speck = car3.GetSpeck(1, true, true) + car3.GetSpeck(2, true, true) + car3.GetSpeck(3, true, true);
                            speck = speck * car3.durability_ / car3.GetSpeck(0, true, true);
                            speck = speck * car3.GetSpeck(22 + entry.GetRoad(-1), true, true) / 100;
                            if (topSpeck < speck)
                            {
                                topSpeck = speck;
                                index = l;
                            }
                        }
                        if (index != -1)
                        {
                            set[k][1] = list2[index].id_;
                            list2.RemoveAt(index);
                        }
                    }
                }
            }
            // When neither race has a full pair, the parts present in slot 1 move up to slot 0, so
            // the first race gets whatever exists.
            if (set.Length > 1)
            {
                if (set[0][0] == -1 || set[0][1] == -1)
                {
                    if (set[1][0] == -1 || set[1][1] == -1)
                    {
                        if (set[0][0] == -1 && set[1][0] != -1)
                        {
                            set[0][0] = set[1][0];
                            set[1][0] = -1;
                        }
                        if (set[0][1] == -1 && set[1][1] != -1)
                        {
                            set[0][1] = set[1][1];
                            set[1][1] = -1;
                        }
                    }
                }
            }
            // Entries that pass Check(128) ignore the chosen car and use only the entry's
            // fameCar_, and only if it is in the garage and qualifies; otherwise the car stays -1.
            if (entry.Check(128L))
            {
                set[0][1] = -1;
                if (entry.fameCar_ != null && apdat_.garage_.Contains(entry.fameCar_))
                {
                    Car fameCar2 = entry.fameCar_;
                    if (entry.CheckQualification(fameCar2))
                    {
                        set[0][1] = fameCar2.id_;
                    }
                }
            }
            return set;
        }

		/// <summary>
		/// Returns true when a menu has unseen content. A menu of -1 checks build models, items,
		/// offers, entries and licences, match-race log and mail. The friend-data check runs for
		/// menu 30 or 0, not for -1.
		/// </summary>
		public static bool CheckNewMenu(int menu = -1) {
			AppData app = AppData.GetInstance();
			if (menu == 26 || menu == -1) {
				for (int i = 0; i < app.chipModels_.Length; i++) {
					ChipModel model = app.chipModels_[i];
					if (model != null && model.state_ == 1 && model.new_) {
						return true;
					}
				}
			}
			if (menu == 10 || menu == -1) {
				if (app.Check(8)) {
					for (int item_index = 0; item_index < app.itemData_.Length; item_index++) {
						if (app.itemData_[item_index] != null && app.itemData_[item_index].category_ == 1 && app.itemData_[item_index].new_) {
							return true;
						}
					}
				}
			}
			if (menu == 18 || menu == -1) {
				for (int i = 0; i < app.characters_.Length; i++) {
					data.Character c = app.characters_[i];
					// Offered characters with no team count as new. Those with Check(8) are
					// skipped until bit 16 of save int 6 is set.
					if (c == null || c.team_ != null || !c.isOffer_) continue;
					if (c.Check(8L) && !BitUtil.Check(app.save_.ints[6], 16)) continue;
					if (c.new_) return true;
				}
			}
			if (menu == 16 || menu == -1) {
				for (int k = 0; k < app.entryData_.Length; k++) {
					EntryData ent = app.entryData_[k];
					if (ent == null) continue;
					if (ent.type_ != 0 && ent.type_ != 1 && ent.type_ != 6) continue;
					if (ent.state_ == 1 && ent.new_) return true;
				}
				for (int k = 0; k < app.licenseData_.Length; k++) {
					LicenseData  license= app.licenseData_[k];
					if (license == null) continue;
					if (license.state_ == 1 && license.new_) return true;
				}
				if (app.Check(4096) && app.save_.ints[TYPE_MATCHRACE_LOG] == 1) {
					return true;
				}
			}
			if (menu == 30 || menu == 0) {
				if (system.friend.ui.FriendData.GetInstance().IsFriendDataUpdated())
				{
					return true;
				}
			}
			if (menu == 36 || menu == 11 || menu == -1) {
				if (MailIsNew()) {
					return true;
				}
			}
			return false;
		}
		
        /// <summary>
        /// Resets compose state. ary1_ gets five empty material slots, and ary2_ lists candidates
        /// as DataPacks whose option 0 holds the usable count: the full stock for Check(4) items,
        /// or 1 for each car, kit or part. The target itself is excluded, and the list view goes
        /// back to the top.
        /// </summary>
        public void SetComposeTarget(DataPack target)
        {
            ary1_ = new java.util.Vector();
            for (int i = 0; i < 5; i++)
            {
                ary1_.Add(null);
            }
            ary2_ = new java.util.Vector();
            ary3_ = new java.util.Vector();
            foreach (ItemData item in apdat_.itemData_)
            {
                if (item == null) continue;
                if (!item.Check(4L)) continue;
                int stock = item.GetStock();
                if (stock <= 0) continue;
                ary2_.Add(new DataPack(item).SetOption(0, stock));
            }
            if (target.type_ == 3)
            {
                List<Car> list = apdat_.GetCars();
                for (int l = 0; l < list.Count; l++)
                {
                    Car car = list[l];
                    if (car == target.Get<Car>()) continue; //全く同じでなければ入れるよ
                    ary2_.Add(new DataPack(car).SetOption(0, 1));

                    // Event 406 (and 407 for parts) runs only on the first candidate, because
                    // CheckAlreadyEvent then reports it done.
                    if (!apdat_.CheckAlreadyEvent(406)) {
                        apdat_.ExecEvent(406, null, null);
                    }
                }
                for (int i = 0; i < store_.kits_.Count; i++)
                {
                    CarKit kit = store_.kits_[i].Get<CarKit>();
                    if (kit == null) continue;
                    ary2_.Add(new DataPack(kit).SetOption(0, 1));
                }
                apdat_.ClearTouchGuide(15);
            }
            else
            {
                for (int i = 0; i < store_.stock_.Count; i++)
                {
                    Parts parts = store_.stock_[i].Get<Parts>();
                    if (parts == null || parts == target.Get<Parts>()) continue;//パーツの場合も全く同じでなければ入れるよ
                    ary2_.Add(new DataPack(parts).SetOption(0, 1));

                    if (!apdat_.CheckAlreadyEvent(407))
                    {
                        apdat_.ExecEvent(407, null, null);
                    }
                }
                apdat_.ClearTouchGuide(24);
            }
            select_ = 0;
            scrollValue_ = 0;
        }		

        /// <summary>
        /// Needs ary1_ to hold Parts and page_ to be a valid index into it. Commands 2 and 9 are
        /// added only when the app flags are set, command 8 is always last, and the swipe box is
        /// rebuilt with one cell per command and scrolling off.
        /// </summary>
        private void UpdatePartsInfoCommand()
        {
            if (ary1_.Size() <= 0)
            {
                return;
            }
            Parts parts = (Parts)ary1_.ElementAt(page_);
            List<int> list = new List<int>();
            if (parts.GetEquipCar() != null)
            {
                list.Add(7);
            }
            if (apdat_.Check(16777216))
            {
                list.Add(2);
            }
            if (apdat_.Check(262144))
            {
                list.Add(9);
            }
            list.Add(8);
            commands_ = list.ToArray();
            swipeBox_ = new SwipeBox();
            swipeBox_.Init(TYPE_TRAINING, TYPE_TRAINING, commands_.Length, 2, true);
            swipeBox_.scrollEnable_ = false;
        }
        /// <summary>
        /// Builds a preview copy of the data for evolution with grade + 1 and a level of 90% of the
        /// current level, passed through ClampMin with 1; level 25, for example, becomes 22. list1_
        /// holds {old level, new level, old grade, new grade} and textAry_ holds {old name, new
        /// name}. For a type_ other than 3, 9 or 1, only the preview fields are reset to null.
        /// </summary>
        private void ResetEvolutionWindow()
        {
            car_ = null;
            kit_ = null;
            parts_ = null;
            if (data_.type_ == 3)//type 3 = car
            {
                dataList_ = data_.Get<Car>().GetEvolutionCars();
                car_ = new Car(data_.Get<Car>());
                car_.SetGrade(car_.grade_ + 1);
                // The level is set after the grade, and the name is computed from the raised
                // grade, so the preview shows the post-evolution name.
                car_.SetLevel(AppData.ClampMin(data_.Get<Car>().level_ * 90 / 100, 1));//進化直後のLVを計算
                car_.name_ = Car.GetEvolutionName(car_.GetData(), car_.name_, car_.grade_);//進化後の名前を計算
                Car car = data_.Get<Car>();
                list1_ = new int[]
                {
                    car.level_,
                    car_.level_,
                    car.grade_,
                    car_.grade_
                };
                textAry_ = new string[]
                {
                    car.name_,
                    car_.name_
                };
            }
            if (data_.type_ == 9)//type 9 = kit
            {
                dataList_ = data_.Get<CarKit>().GetEvolutionCars();
                kit_ = new CarKit(data_.Get<CarKit>());
                kit_.grade_++;
                kit_.level_ = AppData.ClampMin(data_.Get<CarKit>().level_ * 90 / 100, 1);
                kit_.name_ = Car.GetEvolutionName(kit_.GetData(), kit_.name_, kit_.grade_);
                CarKit kit2 = data_.Get<CarKit>();
                list1_ = new int[]
                {
                    kit2.level_,
                    kit_.level_,
                    kit2.grade_,
                    kit_.grade_
                };
                textAry_ = new string[]
                {
                    kit2.name_,
                    kit_.name_
                };
            }
            if (data_.type_ == 1)//type 1 = parts
            {
                dataList_ = data_.Get<Parts>().GetEvolutionParts();
                parts_ = new Parts(data_.Get<Parts>());
                parts_.GradeUp();
                parts_.level_ = AppData.ClampMin(data_.Get<Parts>().level_ * 90 / 100, 1);
                Parts parts = data_.Get<Parts>();
                list1_ = new int[]
                {
                    parts.level_,
                    parts_.level_,
                    parts.grade_,
                    parts_.grade_
                };
                textAry_ = new string[]
                {
                    parts.GetName(),
                    parts_.GetName()
                };
            }
        }
    }
}
