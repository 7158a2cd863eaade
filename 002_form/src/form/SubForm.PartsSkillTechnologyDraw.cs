/*
 * Renders the contents of several SubForm dialogs: a part's details, skill and technology
 * selection lists, a training plan summary, and frame-driven result screens for skill gains,
 * mechanic training, presents and technology upgrades. Every method takes the Graphics to draw on
 * and reads shared form state instead of parameters: list1_, ary1_, qlist1_, page_, select_,
 * scrollValue_, frame_, mode_ and switch1_, plus resources and data tables held by apdat_. The
 * animated screens compute each element's position or visibility from frame_, so a frame can be
 * redrawn from that value alone. TYPE_LVUP_SKILL_Draw sets value2_ and switch1_, and
 * TYPE_MEC_TRAINING_RESULT_Draw advances the counters in qlist1_. Selection rows register touch
 * ids of the form 131072 | row index through GameView.AddTouch.
 */
using bririlin.unity;
using bririlin.unity.ui;
using bririlin;
using bririlin.unity.surface;
using game.ui;
using surface;
using game;
using data;
using bririlin.unity.graph;
using java.util;
using bririlin.unity.form;
using java;
using java.lang;
using main;
namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Shows the part at index page_ of ary1_, with ary1_.Size() passed to DrawWindow as the
        /// page count. Each stat is compared with the baseline values in list1_, and the weight
        /// with the part in parts_. A gain is drawn in blue and a loss in red. The equip-command
        /// area at the bottom is delegated to swipeBox_.
        /// </summary>
        private void TYPE_PARTS_INFO_Draw(Graphics g)
        {
            int[] rw = DrawWindow(g, 198, 186, LT(
                "パーツ情報"), 8, 24, TYPE_MACINE_MENU, 4, page_, 
                ary1_.Size(), 0, 0);
            // The cast assumes ary1_ holds Parts and that page_ is a valid index into it.
            Parts parts = (Parts)ary1_.ElementAt(page_);
            PartsData partsData = parts.GetData();
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            int py = cy;
            g.SetColor(60, 100, 200);
            g.DrawText(parts.GetData().GetPartsType().name_, rw[9], 
                py, 42, 0);
            g.SetColor(30, 30, 30);
            g.DrawString(parts.GetName(), 140, cy, 2);
            cy = rw[6] + 5;
            g.PushFont(10);
            int px = rw[9] + 20;
            int pi = rw[6] + 20 + 10;
            int pw = 32;
            int ph = 32;
            apdat_.DrawParts(g, px + 16, pi + 24, parts, 100, 
                apdat_.GetDrawParts(false, true, true, false, 
                true), true, false);
            int ax = px + pw + 20;
            int ay = rw[6] + 9;
            int gx = ax + TYPE_RESEARCH_GROUP;
            // The rarity and level number are drawn only for parts that report a level. The grade
            // line below is drawn for every part.
            if (parts.HasLevel())
            {
                apdat_.DrawSebLevel(g, px, ay - 2 + 1, parts.GetRare(), 
                    0);
                apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, parts.level_, 
                    px + pw, ay - 1, 0, 4);
            }
            g.SetColor(60, 100, 200);
            g.DrawString(LT("ｸﾞﾚｰﾄﾞ"), ax, ay);
            apdat_.DrawGrade(g, gx, ay - 1, parts.GetData(), 
                parts.grade_, 0);
            ay = ay + 14;
            // The returned array is indexed by performance id, not by row. The rows below look
            // values up through partsData.performance_[i][0].
            int[] performances = parts.GetPerformances(null);
            // There are three fixed rows. Rows 0 and 1 show the first two ids in
            // partsData.performance_, and row 2 shows the weight. If performance_ has one entry,
            // row 1 takes the else branch and stays blank while the weight still lands in row 2.
            for (int i = 0; i < 3; i++)
            {
                if (i < partsData.performance_.Length && i < 2)
                {
                    int performanceId = partsData.performance_[i][0];
                    g.SetColor(60, 100, 200);
                    // Ids 12 to 15 are drawn as a grip gauge, scaled to 0.857, instead of a
                    // number. They get no up/down colouring.
                    if (performanceId == 12 || performanceId == 13 || 
                        performanceId == 14 || performanceId == 15)
                    {
                        g.DrawString(LT("ｸﾞﾘｯﾌﾟ"), ax, ay);
                        DrawPartsGrip(g, gx, ay - 1, parts, 0, 0, 
                            0.85714287f);
                    }
                    else
                    {
                        g.DrawString(PartsData.PERNAMES[performanceId], 
                            ax, ay);
                        int upDown = 0;
                        // With no baseline in list1_, upDown stays 0 and the value is drawn in the
                        // neutral dark colour.
                        if (list1_ != null)
                        {
                            if (list1_[performanceId] < 
                                performances[performanceId])
                            {
                                upDown = 1;
                            }
                            if (list1_[performanceId] > 
                                performances[performanceId])
                            {
                                upDown = -1;
                            }
                        }
                        // When parameter 5 of the performance is 0, the comparison is inverted.
                        // Example: baseline 10 and current 12 give upDown = 1, the flip turns it
                        // to -1, and the number is drawn red.
                        if (PartsData.GetPerformanceParam(performanceId, 
                            5) == 0)
                        {
                            upDown = -upDown;
                        }
                        g.SetColor(30, 30, 30);
                        if (upDown == 1)
                        {
                            g.SetColor(0, 0, 255);
                        }
                        else
                        {
                            if (upDown == -1)
                            {
                                g.SetColor(255, 0, 0);
                            }
                        }
                        g.DrawString((long)performances[performanceId], gx, 
                            ay);
                    }
                }
                else
                {
                    if (i == 2)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LT("重量"), ax, ay);
                        int upDown = 0;
                        // A heavier part than parts_ gives -1 (red), a lighter one gives +1
                        // (blue). No per-stat flip applies here, unlike the performance rows.
                        if (parts_ != null)
                        {
                            if (parts_.GetWeight() < parts.GetWeight())
                            {
                                upDown = -1;
                            }
                            else
                            {
                                if (parts_.GetWeight() > 
                                    parts.GetWeight())
                                {
                                    upDown = 1;
                                }
                            }
                        }
                        g.SetColor(30, 30, 30);
                        if (upDown == 1)
                        {
                            g.SetColor(0, 0, 255);
                        }
                        else
                        {
                            if (upDown == -1)
                            {
                                g.SetColor(255, 0, 0);
                            }
                        }
                        g.DrawString(apdat_.GetWeight(parts.GetWeight(), 
                            0), gx, ay);
                    }
                }
                // ay advances by 14 on every pass, including blank rows, so the weight always sits
                // in the third slot.
                ay = ay + 14;
            }
            // The explanation text is placed 35 above rw[8], the same reference the command area
            // below starts from. It therefore stays above that area whatever the stat rows take.
            ay = rw[8] - 35;
            g.SetColor(30, 30, 30);
            g.DrawText(parts.GetExplain(), rw[9] + 4, ay, rw[10] - 
                8, 2);
            if (apdat_.CheckWorkEvolution(parts))
            {
                apdat_.DrawWorkEvolutionMark(g, rw[9] + 3, ay - 2, 
                    partsData, 0);
            }
            ay = rw[8] - 16;
            g.SetColor(AppData.COLOR_RULED_LINE);
            g.DrawLine(rw[9] + 2, ay - 4, rw[7] - 3, ay - 4, 1.0f);
            g.SetColor(60, 100, 200);
            g.DrawString(LT("装着"), rw[9] + 10, ay);
            // Equip status: a grey dashed placeholder when no car has the part equipped, otherwise
            // the car's icon and name.
            Car car = parts.GetEquipCar();
            ax = rw[9] + TYPE_TRAINING;
            if (car == null)
            {
                g.SetColor(128, 128, 
                    128);
                g.DrawString("--------", ax + 20, ay);
            }
            else
            {
                apdat_.DrawIcon(g, ax, ay - 4, car, true);
                g.SetColor(30, 30, 30);
                g.DrawString(car.name_, ax + 20, ay);
            }
            // Closes the PushFont(10) opened before the part image.
            g.PopFont();
            cy = rw[8];
            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
            // The remaining height from rw[8] down to rw[2] goes to swipeBox_, which draws each
            // command through PartsCommandRender.
            swipeBox_.Draw(g, rw[3], cy, rw[4], rw[2] - cy - 1, 
                new SwipeBox.ItemRender(PartsCommandRender));
        }

        /// <summary>
        /// Plays the skill gain for chara_ and skill_ as a timed sequence on frame_. Effect frames
        /// start at once at half speed, the skill icon rises from frame 12, and the message is
        /// revealed by a growing clip. From frame 20 the confirm button appears.
        /// </summary>
        private void TYPE_LVUP_SKILL_Draw(Graphics g)
        {
            int[] rw = DrawWindow(g, 203, TYPE_FAME_EXPLAIN, chara_.
                name_, 8, 8, 21, 4);
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            cy = rw[6] + 5;
            int charaX = TYPE_COLLABO_SHOP;
            int charaY = TYPE_COMPOSE_EXECUTE;
            int rx = TYPE_PARTS_INFO - charaX / 2;
            int ry = rw[6] + 4;
            ResourceManager resEvent = resEvents_[2];
            resEvent.DrawSeb(g, rx, ry, 0, 0);
            int cx1 = rx + charaX / 2;
            int cy1 = ry + charaY - 5;
            apdat_.DrawChara(g, cx1, cy1, 3, apdat_.GetBodyFrame(3, 
                frame_), chara_, 0, -1);
            int pf = frame_;
            // pf / 2 plays the effect at half rate: frame_ 10 shows effect frame 5. Drawing stops
            // once the halved frame reaches the effect's frame count.
            if (0 <= pf && pf / 2 < apdat_.resCom_.seb[
                TYPE_MEC_TRAINING_MEMBER].GetMaxFrame())
            {
                apdat_.resCom_.DrawSeb(g, cx1, cy1 - 22, 
                    TYPE_MEC_TRAINING_MEMBER, pf / 2);
            }
            // Shifting pf by 12 delays the icon, so at frame_ 12 it starts its 30-pixel rise
            // spread over 8 steps.
            pf = pf - 12;
            if (0 <= pf)
            {
                apdat_.DrawIcon(g, cx1 - 7, cy1 - 32 - Graph.Easing(
                    0, 30, 8, pf, TYPE_COMPOSE_EXECUTE), skill_);
            }
            cy = rw[8] - 22 - 16;
            pf = frame_;
            // The clip height grows 2 pixels per frame, capped at 28. Frame_ 7 shows 14 rows of
            // text pixels, and from frame_ 14 the whole two-line message is visible.
            int ch = AppData.Clamp(pf * 2, 0, 28);
            g.ClipRect(0, cy, view_.GetGameWidth(), ch, true);
            string mes = LT("『<co=60,100,200><0></co>』を\n強化しました!!");
            // A current level of 0 switches to the first-acquisition wording. Otherwise the
            // strengthening wording is kept.
            if (chara_.skillLevels_[skill_.id_] == 0)
            {
                mes = LT("『<co=60,100,200><0></co>』を\n習得しました!!");
            }
            TextLayout.Draw(g, LT(mes, skill_.name_), rw[9], cy, 
                rw[10], 28f, Graphics.GetColorOfRGB(
                55, 55, 55), 4, 
                34);
            g.PopClip();
            // From frame 20 the screen marks itself complete. switch1_ is not cleared in this
            // method, so the button stays once shown.
            if (pf >= 20)
            {
                value2_ = 1;
                switch1_ = true;
            }
            cy = GetBoxFooterY(rw[8]);
            // Touch 2 is registered in both branches; only the visible confirm button depends on
            // switch1_.
            if (switch1_)
            {
                g.SetColor(0, 0, 0);
                DrawCommand(g, MyFormBase.LT("了解"), TYPE_PARTS_INFO, 
                    cy, 2, true, 10, false);
                GameView.AddTouch(2);
            }
            else
            {
                GameView.AddTouch(2);
            }
        }
        /// <summary>
        /// Lists the skill ids in list1_ for two screens. TYPE_SKILL_INFO shows a character's
        /// skills in a window sized to the list. Other types show the full-height window with a
        /// level-up cost column when type_ is TYPE_LVUP_SKILL_SELECT.
        /// </summary>
        private void TYPE_LVUP_SKILL_SELECT_Draw(Graphics g)
        {
            string title = LT("どのスキルを習得しますか？");
            if (type_ == TYPE_SKILL_INFO)
            {
                title = LT("<0>のスキル", chara_.name_);
            }
            int height = 218;
            if (type_ == TYPE_SKILL_INFO)
            {
                // The window shrinks 18 per row below nine, with a floor of two rows. Four skills
                // give 218 - 18 * 5 = 128, and an empty or one-item list gives 218 - 18 * 7 = 92.
                height = height - 18 * (9 - AppData.ClampMin(
                    list1_.Length, 2));
            }
            int[] rw = DrawWindow(g, 218, height, title, 8, 8, 21, 
                4);
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            DrawScroll(g, rw, list1_.Length, 9, 0, 131072);
            g.PushFont(10);
            cy = rw[6] + 8;
            // Up to nine rows from scrollValue_ are drawn. The loop stops at the end of list1_, so
            // a short list draws fewer rows.
            for (int i = scrollValue_; i < scrollValue_ + 9; i++)
            {
                if (i >= list1_.Length)
                {
                    break;
                }
                // An entry of -1 is a blank slot. It still gets a highlight, a touch area and a
                // separator line, but no icon, name or numbers.
                int skillId = -1;
                if (i < list1_.Length)
                {
                    skillId = list1_[i];
                }
                SkillData skillData = null;
                if (skillId != -1)
                {
                    skillData = apdat_.skillData_[skillId];
                }
                g.SetColor(30, 30, 30);
                if (select_ == i)
                {
                    g.SetColor(AppData.COLOR_SELECT_BG);
                    g.FillRect(cx, cy - 1, rw[7] - 10 - cx + 1, 14f);
                    g.SetColor(AppData.COLOR_SELECT_TEXT);
                }
                // Each row's touch id carries the list index in its low bits under the 131072
                // flag, the same base passed to DrawScroll.
                GameView.AddTouch(g, 11, cx, cy - 1, rw[7] - 10 - cx + 1, 
                    14, 131072 | i, TouchOption.Create(16));
                if (skillData != null)
                {
                    int lv = chara_.skillLevels_[skillData.id_];
                    // costLevel is the requirement returned for reaching lv + 1. A result of -1
                    // hides the cost number below.
                    int costLevel = skillData.GetLevelupData(chara_, 
                        lv + 1);
                    apdat_.DrawIcon(g, cx, cy - 1, skillData);
                    g.DrawString(skillData.name_, cx + 20, cy + 1);
                    // The level and cost numbers are drawn at 0.84 scale. The matching PopMatrix
                    // closes it before the selection marker is drawn.
                    g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0, 
                        0));
                    int lx = rw[7] - TYPE_OFFER;
                    // In the info view there is no cost column, so the level is pushed to the
                    // right edge.
                    if (type_ == TYPE_SKILL_INFO)
                    {
                        lx = rw[7] - 10;
                    }
                    if (lv > 0)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, lx - 10, cy + 1 + 
                            1, 50, 0, 4);
                        apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, lv, 
                            lx, cy + 1 + 0.5f, 0, 4);
                    }
                    if (type_ == TYPE_LVUP_SKILL_SELECT)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, rw[7] - 32, cy - 
                            2 + 1, TYPE_RESEARCH_GROUP, 4);
                        if (costLevel != -1)
                        {
                            // The cost number uses a different number image set when it exceeds
                            // apdat_.save_.ints[21].
                            int o = costLevel > apdat_.save_.ints[21] ? 
                                TYPE_DUMMY6 : TYPE_EVOLUTION_SELECT;
                            apdat_.DrawNumImage(g, o, costLevel, rw[
                                7] - 10, cy + 1, 0, 4);
                        }
                    }
                    g.PopMatrix();
                }
                if (select_ == i)
                {
                    apdat_.resCom_.seb[1].Draw(g, cx - 10, cy + 6, 
                        apdat_.resCom_.img, -1);
                }
                cy = cy + 18;
                g.SetColor(AppData.COLOR_LINE2);
                g.DrawLine(rw[9] + 10, cy - 4, rw[7] - 10, cy - 4, 1.0f);
                // A thicker separator is drawn where the skill type changes between adjacent
                // non-blank rows. The extra cy++ shifts every later row down by one pixel.
                if (i + 1 < list1_.Length && skillData != null && 
                    list1_[i + 1] != -1 && skillData.type_ != 
                    apdat_.skillData_[list1_[i + 1]].type_)
                {
                    g.SetColor(AppData.COLOR_LINE3);
                    g.FillRect(rw[9] + 10, cy - 3, rw[10] - 20, 1f);
                    cy++;
                }
            }
            g.PopFont();
            cy = GetBoxFooterY(rw[8]);
            // The footer explanation needs select_ inside the list and pointing at a real skill,
            // not a -1 slot.
            if (select_ < list1_.Length && list1_[select_] != -1)
            {
                SkillData skillData = apdat_.skillData_[list1_[
                    select_]];
                g.SetColor(60, 100, 200);
                g.DrawString(skillData.explain_, 120, cy, 2);
            }
        }

        /// <summary>
        /// Shows the outcome of mechanic training for the characters in qlist1_, and is drawn only
        /// while this form is on top. Each row uses [0] as the character id, [1] as the gain shown
        /// as "+n", and [3] as a level-up effect counter. mode_ picks the phase: 0 hides gains, 1
        /// slides them in, and 3 adds the completion message and touch 4.
        /// </summary>
        private void TYPE_MEC_TRAINING_RESULT_Draw(Graphics g)
        {
            if (!apdat_.IsTopForm(this))
            {
                return;
            }
            // The window grows 17 pixels per trainee, matching the row step in the list loop.
            int height = TYPE_GARAGE_LIST + qlist1_.Length * 17;
            int[] rw = DrawWindow(g, 203, height, LT("教育の完了"), 8, 
                8, 21, 4);
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            int eventId = eventIds_[page_];
            Seb seb = resEvents_[eventId].seb[0];
            seb.DrawFrame(g, rw[9] + 4, rw[6] + 4, resEvents_[eventId].
                img, 1, -1);
            // The height of frame 1's bounding rect puts the standing characters and the list just
            // below the event picture.
            int topOffsetY = seb.GetBoundingRect(1)[3];
            for (int i = 0; i < qlist1_.Length; i++)
            {
                int charaId = qlist1_[i][0];
                Character chara = apdat_.characters_[charaId];
                // Characters are spaced 30 apart and centred on TYPE_PARTS_INFO. With three
                // trainees the offsets are -30, 0 and +30.
                int x = TYPE_PARTS_INFO - (qlist1_.Length - 1) * 30 / 
                    2 + i * 30;
                int y = rw[6] + 4 + topOffsetY - 2;
                int bodyTypeId = 12;
                int addValue = qlist1_[i][1];
                if (this.mode_ == 3)
                {
                    bodyTypeId = 10;
                }
                apdat_.DrawChara(g, x, y, bodyTypeId, apdat_.GetBodyFrame(
                    bodyTypeId, this.frame_), chara, 0, -1);
            }
            g.PushFont(10);
            cy = rw[6] + topOffsetY + 11;
            int cy2 = cy;
            for (int i = 0; i < qlist1_.Length; i++)
            {
                int[] qlist = qlist1_[i];
                int charaId = qlist[0];
                Character chara = apdat_.characters_[charaId];
                if (i != 0)
                {
                    g.SetColor(AppData.COLOR_LINE2);
                    g.DrawLine(rw[9] + 5, cy - 4, rw[7] - 5, cy - 4, 
                        1.0f);
                }
                apdat_.DrawChara(g, cx + 7, cy + 13, 0, 2, chara, 0, -1);
                int nx = cx + 20;
                int w = 30;
                g.SetColor(0, 0, 0);
                g.DrawText(chara.omit_, nx, cy, w, 0);
                nx = nx + w + 5;
                int y = 0;
                // A positive counter in qlist1_[i][3] makes the level number bounce, eased from
                // the counter minus 2.
                if (qlist1_[i][3] > 0)
                {
                    y = Util.Easing2(0, 3, 3, qlist1_[i][3] - 2, TYPE_COMPOSE_EXECUTE);
                }
                g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0, 
                    0));
                apdat_.resCom_.DrawSeb(g, (float)nx, cy - 0.5f + 1, 
                    50);
                apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, chara.level_, 
                    nx + 30, cy - y, 0, 4);
                g.PopMatrix();
                if (qlist1_[i][3] > 0)
                {
                    // The effect frame is the counter minus 1. It plays until the effect's frame
                    // count is reached, while the counter keeps increasing on every draw.
                    int pxx = qlist1_[i][3] - 1;
                    if (pxx < apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame())
                    {
                        apdat_.resCom_.DrawSeb(g, nx + 30 - 5, cy + 3, 
                            TYPE_HEAD_SELECT, pxx);
                    }
                    qlist1_[i][3] = qlist1_[i][3] + 1;
                }
                nx = nx + TYPE_TRAINING;
                // The experience bar takes the width left between nx and 34 pixels inside rw[7].
                // The gain text is then placed at its right end.
                int barWidth = rw[7] - 10 - 24 - nx;
                apdat_.DrawSebGauge(g, nx, cy + 1, barWidth, TYPE_SPONSOR_PAY, 
                    chara.exp_, chara.GetNextExp(), 0, 3);
                nx = nx + barWidth;
                if (mode_ != 0)
                {
                    if (mode_ == 1)
                    {
                        // In mode 1 the gain text eases in from 3 pixels left over 3 frames.
                        nx = Graph.Easing(nx - 3, nx, 3, frame_, TYPE_COMPOSE_EXECUTE);
                    }
                    if (qlist[1] > 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
                        g.DrawString("+" + qlist[1], nx + 1, cy);
                    }
                }
                cy = cy + 17;
            }
            g.PopFont();
            g.SetColor(AppData.COLOR_LINE);
            // The outline spans from the first row's top, cy2 - 4, to just above where the next
            // row would start.
            g.DrawRect2(rw[9] + 5, cy2 - 4, rw[10] - 10, cy - (cy2 - 
                4) - 3);
            cy = GetBoxFooterY(rw[8]);
            if (mode_ == 3)
            {
                g.SetColor(30, 30, 30);
                g.DrawString2(LT("教育が完了しました"), 120, cy, 2);
                apdat_.resCom_.seb[4].Frame();
                apdat_.resCom_.seb[4].Draw(g, rw[1] - 17, rw[2] - 14, 
                    apdat_.resCom_.img, -1);
                GameView.AddTouch(4);
            }
        }

        /// <summary>
        /// A confirmation summary for a mechanic training plan: the training name, one trainee
        /// marker per entry in list1_, a time and a cost. Values are right-aligned at rw[7] - 10.
        /// The time and cost shown here are fixed arguments, 0 and 1000, not read from training_.
        /// </summary>
        private void TYPE_MEC_TRAINING_PLAN_Draw(Graphics g)
        {
            int[] rw = DrawWindow(g, 202, TYPE_FRIEND_GIFT, LT("メカニックの訓練計画"), 
                8, 24, 21, 4);
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            cy = GetBoxHeaderY(rw[6]);
            cx = rw[9] + 10;
            apdat_.DrawSideFukidashi(g, rw[9] + 5, cy + 1, rw[10] - 10, 
                apdat_.characters_[0], LT("この内容で実施しますか？"));
            int height = 20;
            cy = rw[6] + 10;
            g.SetColor(60, 100, 200);
            g.DrawString(LT("実施内容"), cx, cy);
            // s falls back to dashes when no training is chosen.
            string s = training_ == null ? "--------" : 
                training_.name_;
            g.SetColor(30, 30, 30);
            // The training name is drawn, or a dashed placeholder when training_ is null.
            if (s != null)
            {
                g.DrawString(training_ == null ? "--------" : 
                    training_.name_, rw[7] - 10, cy, 4);
            }
            cy = cy + height;
            g.SetColor(60, 100, 200);
            g.DrawString(LT("訓練生"), cx, cy);
            // Markers are right-aligned 18 apart. With three entries the first is at rw[7] - 62
            // and the last at rw[7] - 26.
            int x = rw[7] - 10 - 16 - 18 * (list1_.Length - 1);
            for (int i = 0; i < list1_.Length; i++)
            {
                int x2 = x + i * 18;
                apdat_.resCom_.DrawSeb(g, x2, cy - 1, TYPE_LOTTERY, 
                    0);
            }
            cy = cy + height;
            g.SetColor(60, 100, 200);
            g.DrawString(LT("時間"), cx, cy);
            g.SetColor(30, 30, 30);
            g.DrawString(apdat_.GetTimeString(0), rw[7] - 10, cy, 
                4);
            cy = cy + height;
            g.SetColor(60, 100, 200);
            g.DrawString(LT("費用"), cx, cy);
            g.SetColor(30, 30, 30);
            g.DrawString(MyFormBase.YEN(1000), rw[7] - 10, cy, 
                4);
            cy = GetBoxFooterY(rw[2]);
        }

        /// <summary>
        /// Animates the present reveal centred on screen, timed by three frame thresholds taken
        /// from list1_[0..2]. The box drops in until the first, changes frame and plays an effect
        /// from the second, and hands over to the item window for ary1_ from the third. Until then,
        /// touch 3 is registered.
        /// </summary>
        private void TYPE_PRESENT_Draw(Graphics g)
        {
            ResourceManager res = resEvents_[2];
            int cx = view_.GetGameWidth() / 2;
            int cy = view_.GetGameHeight() / 2;
            res.DrawSeb(g, cx, cy, 1);
            int cx1 = cx;
            int cy1 = cy + 20;
            int i5 = 0;
            int i0 = list1_[0];
            int i1 = list1_[1];
            int i2 = list1_[2];
            if (frame_ < i0)
            {
                // Before i0, the box eases down from i0 pixels above its rest position, taking i0
                // frames to arrive.
                cy1 = Graph.Easing(cy1 - i0, cy1, i0, frame_, 25);
            }
            if (frame_ >= i1)
            {
                i5 = 1;
            }
            // The loop stops at the first audience gift whose pack has opt_[1] == 1, so 2 is added
            // at most once. i5 therefore ranges 0 to 3: +1 after i1 and +2 for such a gift.
            for (int i = 0; i < apdat_.audienceGifts_.Count; i++)
            {
                int dialogId = (int)apdat_.audienceGifts_[i][0];
                DataPack pack = (DataPack)apdat_.audienceGifts_[i][1];
                if (1 < pack.opt_.Length && pack.opt_[1] == 1)
                {
                    i5 = i5 + 2;
                    break;
                }
            }
            // The box fades in over 10 frames. SetRenderMode() restores normal drawing right after
            // it.
            int alpha = Graph.Easing(0, 255, 10, frame_, 0);
            g.SetRenderMode(1, alpha, 255 - alpha);
            apdat_.resCom_.DrawSeb(g, cx1, cy1 - Util.Easing2(
                0f, 2f, 5f, (float)(frame_ - i1), 80f), TYPE_LVUP_SKILL_SELECT, 
                i5);
            g.SetRenderMode();
            if (frame_ >= i1)
            {
                int pf = frame_ - i1;
                if (0 <= pf && pf < apdat_.resCom_.seb[TYPE_HEAD_SELECT].
                    GetMaxFrame())
                {
                    apdat_.resCom_.DrawSeb(g, cx1, cy1 - 6, 
                        TYPE_HEAD_SELECT, pf);
                }
            }
            if (frame_ >= i2)
            {
                int pf = frame_ - i2;
                int gy = GameForm.VIEW_Y;
                int gh = view_.GetGameHeight() - GameForm.VIEW_Y - 
                    20;
                DrawGetItemWindow(g, 0, gy, view_.GetGameWidth(), 
                    gh, pf, ary1_, false);
            }
            else
            {
                GameView.AddTouch(3);
            }
        }

        /// <summary>
        /// Shows a technology's level-up result in a fixed-position window, drawn only while this
        /// form is on top. The owner animation, icon fade and rise, effect, shine and confetti are
        /// clipped to a black picture panel. The message and old-to-new level line below are then
        /// revealed by a clip that grows from frame 20.
        /// </summary>
        private void TYPE_TECHNOLOGY_LVUP_Draw(Graphics g)
        {
            if (!apdat_.IsTopForm(this))
            {
                return;
            }
            string title = LT("ﾃｸﾉﾛｼﾞｰの進化完了");
            apdat_.DrawWindow(g, 200, TYPE_FAME_EXPLAIN, 0, title, 
                0, 0);
            apdat_.DrawBox(g, 25, TYPE_OFFERLIST, 212, 199);
            int eventId = eventIds_[page_];
            int x = TYPE_LAYOFF;
            int left = 30;
            int top = x + 2 + 1;
            int w0 = TYPE_LT_003;
            int h = TYPE_COMPOSE_CAR_SELECT;
            // A dark 1-pixel border is drawn by filling a rectangle 2 larger before the black
            // panel.
            g.SetColor(68, 19, 21);
            g.FillRect(left - 1, top - 1, w0 + 2, h + 2);
            g.SetColor(0, 0, 0);
            g.FillRect(left, top, w0, h);
            int pf;
            int rx = 29;
            int ry = x + 2;
            int width = resEvents_[eventId].seb[0].GetBoundingRect(
                0)[2];
            int height = resEvents_[eventId].seb[0].GetBoundingRect(
                0)[3];
            resEvents_[eventId].seb[0].DrawFrame(g, rx, ry, resEvents_[
                eventId].img, 0, -1);
            int charaY = x + TYPE_GROUPINFO + 34 - 3;
            int cx1 = left + w0 / 2;
            // Everything up to PopClip stays inside the picture panel.
            g.PushClip(left, top, w0, h);
            int charaY2 = charaY - 3 + 5;
            // The owner's body animation holds its first frame for 10 frames, since f stays 0
            // until then.
            int f = AppData.ClampMin(frame_ - 10, 0);
            apdat_.DrawOwner(g, cx1, charaY2, 28, apdat_.GetBodyFrame(
                28, f), apdat_.owner_);
            // The icon fades in over 3 frames while rising 15 pixels over 8.
            int alpha = Graph.Easing(0, 255, 3, frame_, 0);
            int iconY = charaY2 - 35 - Graph.Easing(0, 15, 8, frame_, 
                TYPE_COMPOSE_EXECUTE);
            g.SetRenderMode(1, alpha, 255 - alpha);
            apdat_.resCom_.DrawSebAnchor(g, cx1, iconY, 8, technology_.
                icon_, 2);
            g.SetRenderMode();
            if (frame_ >= 10)
            {
                // From frame 10 the effect plays at half speed and stops after its last frame.
                pf = (frame_ - 10) / 2;
                if (pf < apdat_.resCom_.seb[TYPE_MEC_TRAINING_MEMBER].
                    GetMaxFrame())
                {
                    apdat_.resCom_.DrawSeb(g, cx1, iconY + 8, 
                        TYPE_MEC_TRAINING_MEMBER, pf);
                }
            }
            if (frame_ > 19)
            {
                Util.DrawShine(g, cx1, iconY - 4 - Graph.Easing(0, 
                    3, 3, frame_ - 19, TYPE_COMPOSE_EXECUTE), apdat_.
                    resCom_.seb[TYPE_MEMBERLIST], 0, loopCounter_, 1f, 
                    TYPE_TRAINING, 1f);
            }
            DrawConffetti(g, rx + 1, ry + 1, width - 2, height - 2);
            g.PopClip();
            x = x + TYPE_UPGRADE_FINISH;
            pf = frame_ - 20;
            // The lower text area opens 3 pixels per frame from frame 20: frame 30 gives 30,
            // capped at TYPE_EVOLUTION_GROUP.
            int d1 = pf * 3;
            if (d1 >= TYPE_EVOLUTION_GROUP)
            {
                d1 = TYPE_EVOLUTION_GROUP;
            }
            g.SetClip(28, x, 182, d1);
            int y = x;
            int fh = TYPE_TALENT_MENU;
            string mes = LT("<co=3c64c8><0></co>のﾃｸﾉﾛｼﾞｰが\n進化しました!!", 
                technology_.name_);
            if (mes != null)
            {
                TextLayout.Draw(g, mes, 28, y, 182, fh, Graphics.GetColorOfRGB(
                    37, 35, 54), 4, 2);
            }
            int cy1 = x + 36;
            apdat_.resCom_.DrawSeb(g, 60, cy1 - 3 + 1, 50, 0);
            // The previous level, level_ - 1, is drawn only when it is not negative. Three marks
            // then lead to the new level.
            if (technology_.level_ - 1 >= 0)
            {
                apdat_.DrawNumImage(g, 35, technology_.level_ - 1, 
                    110, cy1 - 1, 0, 4);
            }
            
            for (int se = 0; se < 3; se++)
            {
                apdat_.resCom_.DrawSeb(g, (float)(TYPE_PARTS_INFO + se * 8), (float)(cy1 + 5), 17, 1);
            }
            apdat_.DrawNumImage(g, 35, technology_.level_, 
                152, cy1 - 1, 0, 0);
            // Removes the reveal clip set by SetClip so later drawing is not cut off.
            g.ClearClip();
            // The marker from resCom_.seb[4] appears once switch1_ is set. Touch 2 is registered
            // on every frame regardless.
            if (switch1_)
            {
                apdat_.resCom_.seb[4].Draw(g, 203, x + TYPE_SALE_CAR, 
                    apdat_.resCom_.img, -1);
            }
            GameView.AddTouch(2);
        }
        /// <summary>
        /// Lists technology ids from list1_, six rows of 21 pixels from scrollValue_, with -1
        /// entries as blank slots. The header shows the stock count of itemData_[200]. Each
        /// non-blank row is drawn by DrawTechnologyBar and highlighted when its index equals
        /// select_.
        /// </summary>
        private void TYPE_TECHNOLOGY_Draw(Graphics g)
        {
            int[] rw = DrawWindow(g, 218, 194, LT("どれを進化しますか？"), 8, 
                24, 21, 4);
            int cx = rw[9] + 10;
            int cy = GetBoxHeaderY(rw[6]);
            ItemData itemData = apdat_.itemData_[200];
            cy = GetBoxHeaderY(rw[6]);
            cx = rw[9] + 10;
            DrawScroll(g, rw, list1_.Length, 6, 0, 131072);
            apdat_.resGame_.DrawSeb(g, rw[9], cy - 4, TYPE_LICENSE);
            g.PushFont(10);
            apdat_.DrawIcon(g, rw[9] + 5, cy - 2.5f, itemData, false, 
                false);
            apdat_.DrawNumImage(g, TYPE_PAWN_SHOP, itemData.GetStock(), 
                rw[9] + TYPE_TRAINING - 2, cy + 1, 1, 2);
            g.SetColor(255, 255, 255);
            Util.DrawStringShadow(g, LT("所持"), rw[9] + TYPE_COMPOSE_EXECUTE - 5, 
                cy + 1, Graphics.GetColorOfRGB(60, 100, 200), 4);
            g.PopFont();
            g.SetColor(60, 100, 200);
            g.DrawString(LT("消費量"), rw[7] - 10, cy, 4);
            int height = 21;
            g.PushFont(10);
            cy = rw[6] + 11 - 3;
            for (int i = scrollValue_; i < scrollValue_ + 6; i++)
            {
                if (i >= list1_.Length)
                {
                    break;
                }
                TechnologyData technologyData = null;
                if (list1_[i] != -1)
                {
                    technologyData = apdat_.technologyData_[list1_[
                        i]];
                }
                bool sel = select_ == i;
                int color = sel ? AppData.COLOR_SELECT_TEXT : Graphics.
                    GetColorOfRGB(30, 30, 30);
                // The touch area starts 20 pixels right of cx and its id carries the row index
                // under the 131072 flag, matching DrawScroll.
                GameView.AddTouch(g, 11, cx + 20 - 1, cy - 1, rw[7] - 
                    10 - (cx + 20) + 2, 14, 131072 | i);
                if (technologyData != null)
                {
                    DrawTechnologyBar(g, rw[9] + 6, cy, technologyData, 
                        sel, 0);
                }
                if (sel)
                {
                    apdat_.resCom_.seb[1].Draw(g, cx - 10, cy + 6, 
                        apdat_.resCom_.img, -1);
                }
                // Rows advance by 21 even for blank slots, so positions stay aligned with the
                // scroll index.
                cy = cy + height;
            }
            g.PopFont();
            cy = GetBoxFooterY(rw[8]);
            // The explanation is shown only when select_ is inside list1_ on a real row.
            if (select_ < list1_.Length && list1_[select_] != -1)
            {
                g.SetColor(30, 30, 30);
                g.DrawString(apdat_.technologyData_[list1_[select_]].
                    explain_, 120, cy, 2);
            }
        }
    }
}
