/*
 * Draws the training and level-up window in three modes held in mode_. Mode 0 lists the selectable
 * training items with energy, cost and status values. Mode 1 plays the body animation. Mode 2
 * shows the end pose, the result text and the animated status changes. frame_ times the effects of
 * modes 1 and 2, and loopCounter_ drives idle cycles. GetTainingMaxFrame trims or stops the loop
 * of a body animation, and GetTrainingEndInfo relies on that trim to pick the end-pose frames that
 * the result screen alternates between. While drawing, one status entry of chara_ is changed
 * briefly and then restored, and touch regions are registered for the list and the energy bar.
 */
using form;
using java.util;

using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.graph;

using data;
using main;
using game.paint;
using resource;

namespace form
{

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {

        /// <summary>
        /// Draws one frame of the window. Layout comes from the array that DrawWindow returns:
        /// area[9] and area[7] serve as the left and right edges, area[6] as the content top and
        /// area[2] as the bottom used for the status rows. Between modes the code reuses the locals
        /// dy, dx2, textX and seb, so their meaning changes as drawing proceeds.
        /// </summary>
        private void TYPE_TRAINING_Draw(Graphics g)
        {

            int[] area;

            // Only the training window passes page_ and list3_.Length to DrawWindow. The level-up
            // window is drawn without them.
            if (type_ == TYPE_TRAINING)
            {
                area = DrawWindow(g, 0xda, 0xae, MyFormBase.LT("訓練"), 8, 24, 0x25, 0x44, page_, list3_.Length);
            }
            else
            {
                area = DrawWindow(g, 0xda, 0xae, MyFormBase.LT("レベルアップ"), 8, 24, 0x25, 0x4);
            }

            int dx = area[9] + 0xa;	// 左端

            int dy = GetBoxHeaderY(area[6]);

            dy = GetBoxHeaderY(area[6]);

            int textX;

            // dx2 is the header column here. It is reassigned to the list column further down,
            // once the character panel is drawn.
            int dx2 = area[9] + 0x37; // 左端

            int dx3 = area[7] - 0xa; // 右端

            // In mode 0, selected is the highlighted list entry, or null when select_ is past the
            // end of list1_. In other modes it is training_. It only feeds the stamina cost shown
            // beside the energy value in the mode-0 header.
            TrainingData selected = null;
            if (mode_ != 0)
            {
                selected = training_;
            }
            else
            {
                if (select_ < list1_.Length)
                {
                    selected = apdat_.trainingData_[list1_[select_]];
                }
            }


            g.SetColor(0x3c, 0x64, 200);


            // The header row with the energy icon, heal timer, energy bar, energy value and cost
            // caption exists only in the selection mode. Other modes show the character name
            // instead.
            if (mode_ == 0)
            {
                int iconX = dx2 - 0x25;
                int iconY = dy - 10;
                apdat_.resGame_.DrawSeb(g, iconX, iconY, 100);
                // The countdown appears only while energy is below its maximum. At full energy a
                // separate icon (seb 0x65) is drawn in its place.
                if (chara_.energy_ < chara_.GetEnergyMax())
                {
                    // Remaining seconds until the next heal tick is the heal interval minus the
                    // time elapsed since energyHealTime_, in whole seconds. For example, an
                    // interval of 300000 ms with 175000 ms elapsed gives 125 s.
                    long remainSec = (chara_.GetEnergyHealTime() - (main.AppData.GetTimeMillis() - chara_.energyHealTime_)) / 1000;
                    // Seconds are drawn zero-padded to two digits (125 s gives "05"). Minutes and
                    // the separator are drawn to their left only when at least one full minute
                    // remains (125 s gives 2).
                    apdat_.DrawNumImage(g, 0x80, MyFormBase.Format(remainSec % 60, 2, '0'), iconX + 0x19, iconY + 3, 0f, 4);
                    if (remainSec / 60 > 0)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, iconX + 14, iconY + 3, 0x80, 10, 4);
                        apdat_.DrawNumImage(g, 0x80, remainSec / 60, iconX + 9, iconY + 3, 0, 4);
                    }
                }
                else
                {
                    apdat_.resGame_.DrawSeb(g, iconX + 6, iconY + 3, 0x65);
                }

                // The bar runs from 3 px left of dx2 to 2 px past healX. barW is always 90 + 5 =
                // 95, whatever dx2 is. It is drawn as a 5-px left cap (frame 0), a middle of barW
                // - 10 repeated frame 1, and a 5-px right cap (frame 2).
                int healX = dx2 + 0x5a;
                int barX = dx2 - 3;
                int barW = healX - dx2 + 5;
                int barY = dy - 3;
                int barH = apdat_.resGame_.seb[0x81].GetBoundingRect()[3];
                apdat_.resGame_.DrawSeb(g, barX, barY, 0x81, 0);
                apdat_.DrawSebRepeat(g, apdat_.resGame_, barX + 5, barY, 0x81, 1, barW - 10);
                apdat_.resGame_.DrawSeb(g, barX + barW - 5, barY, 0x81, 2);
                g.DrawString(MyFormBase.LT("気力"), dx2, dy);
                textX = dx2 + 50;
                g.SetColor(30, 30, 30);
                // Energy is right-anchored at textX. The red stamina cost of the selected item
                // then starts 4 px to its right.
                g.DrawString(chara_.energy_, textX, dy, 4);
                if (selected != null)
                {
                    textX += 4;
                    g.SetColor(0xff, 0, 0);
                    g.DrawString("-" + selected.stamina_, textX, dy);
                }
                // The heal button and its touch region (id 3, code 0x140000) exist only while
                // energy is below its maximum. The white translucent overlay marks the bar while
                // that region is being touched.
                if (chara_.energy_ < chara_.GetEnergyMax())
                {
                    apdat_.resCom_.DrawSebAnchor(g, healX, dy + 6, 0xa7, 1, 36);
                    if (view_.CheckTouch(0x3, 0x140000))
                    {
                        g.SetColor(255, 255, 255, 0x80);
                        g.FillRect(barX, barY, barW, barH);
                    }
                    surface.GameView.AddTouch(g, 3, barX, barY, barW, barH, 0x140000, bririlin.unity.surface.TouchOption.Create().Keys(1 << 0x19));
                }
                g.SetColor(30, 30, 30);
                g.DrawString(MyFormBase.LT("費用"), dx3, dy, 4);


            }
            else
            {
                // Outside the selection mode the header shows the character name, centred at x
                // 120.
                g.DrawString(chara_.name_, 0x78, dy, 2);
            }

            // dy is reset to just below the content top for the character panel. This discards any
            // change made to it while drawing the header.
            dy = area[6] + 10;

            textX = area[9] + 10 + 24;

            // animFlag marks a training whose animation_ is 4. Such a training is drawn as the
            // character inside a car rather than as a bare body.
            bool animFlag = false;

            if (mode_ != 0 && type_ == TYPE_TRAINING)
            {
                if (apdat_.trainingData_[list1_[select_]].animation_ == 4)
                {
                    animFlag = true;
                }
            }

            // The default is body seb 1, with an idle frame driven by loopCounter_. Modes 1 and 2
            // override seb and bodyFrame below.
            int seb = 1;

            int bodyFrame = apdat_.GetBodyFrame(seb, loopCounter_);

            if (mode_ == 1)
            {

                // For level-up, training stays null, so the animation keeps seb 1 and only the
                // frame timing below applies.
                TrainingData training = null;
                if (type_ == TYPE_TRAINING)
                {
                    training = apdat_.trainingData_[list1_[select_]];
                }

                int anim = 0;

                if (training != null)
                {
                    anim = training.animation_;
                    if (training.GetSeb() != -1)
                    {
                        seb = training.GetSeb();
                    }
                }

                // frameWait is the number of ticks each body frame is held. GetTainingMaxFrame may
                // shorten the frame count or switch looping off for this seb.
                int frameWait = AppData.BODY_PARAMS[seb][1];
                bool loop = true;
                int maxFrame = GetTainingMaxFrame(seb, ref loop);

                if (loop)
                {
                    // Frame 0 is skipped in the cycle start. With maxFrame 6 and frameWait 4,
                    // frame_ 0 to 3 gives frame 1 and frame_ 20 gives (1 + 5) % 6 = 0.
                    bodyFrame = (1 + frame_ / frameWait) % maxFrame;		// ループするならループする
                }
                else
                {
                    // A non-looping animation advances once and then holds its last frame,
                    // maxFrame - 1.
                    bodyFrame = 1 + frame_ / frameWait;					// ループしないなら
                    if (maxFrame - 1 < bodyFrame)
                    {
                        bodyFrame = maxFrame - 1;
                    }
                }

                // total becomes the largest multiple of one cycle that fits in 40 ticks, or in 50
                // when a cycle is longer than 40. With maxFrame 4 and frameWait 6, the cycle is
                // 24, 40 / 24 = 1 and total = 24. With a cycle of 60, 50 / 60 = 0, so total is 0.
                int total = maxFrame * frameWait;
                if (total > 40)
                {
                    total = 50 / total * total;
                }
                else
                {
                    total = 40 / total * total;	// 必ずひとまわりする様に
                }

                // Once frame_ reaches total, the body returns to frame 0 and stays there for the
                // rest of mode 1.
                if (total <= frame_)
                {
                    bodyFrame = 0;
                }




            }


            if (mode_ == 2)
            {
                TrainingData training = null;
                if (type_ == TYPE_TRAINING)
                {
                    training = apdat_.trainingData_[list1_[select_]];
                }
                // endType 0 is a normal finish, 1 is a big bonus or any level-up, and 2 is a
                // failure. Failure is assigned last, so it wins over a big bonus. The same failure
                // test, value2_ <= 0 with a non-negative cost_, is repeated below.
                int endType = 0;
                if (trainingBigBonus_ || type_ == TYPE_LEVELUP)
                {
                    endType = 1;
                }
                if (training != null && value2_ <= 0 && training.cost_ >= 0)
                {
                    endType = 2;
                }
                int[] endInfo = GetTrainingEndInfo(training, endType);
                if (endInfo != null)
                {
                    seb = endInfo[0];
                    int frameA = endInfo[1];
                    int frameB = endInfo[2];
                    // The end pose alternates between the two returned frames every 12 ticks:
                    // frameA for frame_ 0 to 11, frameB for 12 to 23, and so on.
                    bodyFrame = (frame_ / 12) % 2 == 0 ? frameA : frameB;
                }
                else
                {
                    // When GetTrainingEndInfo returns null, the pose is picked from animation_ 0
                    // to 3. Any other value leaves seb at 1.
                    int anim = 0;
                    if (training != null)
                    {
                        anim = training.animation_;
                    }

                    if (anim == 0)
                    {
                        seb = 0x12;
                    }
                    else
                    {
                        if (anim == 1)
                        {
                            seb = 0x2e;
                        }
                        else
                        {
                            if (anim == 2)
                            {
                                seb = 0x15;
                            }
                            else
                            {
                                if (anim == 3)
                                {
                                    seb = 0x14;
                                }
                            }
                        }
                    }


                    // A normal finish holds frame 0 of the chosen seb.
                    bodyFrame = 0;
                    // The bonus or level-up pose uses its own seb per animation_, or seb 3 for
                    // other values. seb 3 is tested later by the cheer and car drawing.
                    if (trainingBigBonus_ || type_ == TYPE_LEVELUP)
                    {
                        seb = 3;
                        if (anim == 0)
                        {
                            seb = 48;
                        }
                        else
                        {
                            if (anim == 1)
                            {
                                seb = 46;
                            }
                            else
                            {
                                if (anim == 2)
                                {
                                    seb = 50;
                                }
                                else
                                {
                                    if (anim == 3)
                                    {
                                        seb = 44;
                                    }
                                }
                            }
                        }
                        // Both end poses toggle between frames 0 and 1, timed from frame_ - 4. The
                        // bonus pose adds 1 before taking the parity, so it shows the other frame
                        // from the failure formula for the same non-negative GetBodyFrame value.
                        bodyFrame = (1 + apdat_.GetBodyFrame(seb, frame_ - 4)) % 2;
                    }
                    // The failure pose uses its own seb per animation_, or seb 4 for other values.
                    // A car training whose seb is 4 is drawn as a bare body instead of in the car.
                    if (training != null && value2_ <= 0 && training.cost_ >= 0)
                    {
                        seb = 4;
                        if (anim == 0)
                        {
                            seb = 49;
                        }
                        else
                        {
                            if (anim == 1)
                            {
                                seb = 47;
                            }
                            else
                            {
                                if (anim == 2)
                                {
                                    seb = 0x33;
                                }
                                else
                                {
                                    if (anim == 3)
                                    {
                                        seb = 0x2d;
                                    }
                                }
                            }
                        }
                        bodyFrame = apdat_.GetBodyFrame(seb, frame_ - 4) % 2;
                    }





                }
            }

            // The character stands 24 px right of the panel's left edge and 69 px below dy. A
            // cheering partner and the training's offset adjust this position further down.
            int charaX = textX; 
            int charaY = dy + 64 + 5;
            int bgFrame = 0;

            // animation_ 12 and 16 switch the panel background (seb 11) to frames 1 and 2.
            if (mode_ != 0 && type_ == TYPE_TRAINING)
            {
                TrainingData current = apdat_.trainingData_[list1_[select_]];
                if (current.animation_ == 12)
                {
                    bgFrame = 1;
                }
                if (current.animation_ == 16)
                {
                    bgFrame = 2;
                }
            }

            apdat_.resGame_.DrawSeb(g, area[9] + 10, dy, 11, bgFrame);

            // When a cheering partner exists, it is drawn at a fixed spot on the left and the main
            // character shifts 7 px left. The partner copies the bonus or failure timing when the
            // main seb is 3 or 4.
            if (trainingCheer_ != null)
            {
                TrainingData cheerTraining = apdat_.trainingData_[list1_[select_]];
                int cheerSeb = 42;
                int cheerFrame = apdat_.GetBodyFrame(cheerSeb, frame_);
                if (seb == 3)
                {
                    cheerSeb = 10;
                    cheerFrame = (1 + apdat_.GetBodyFrame(cheerSeb, frame_ - 4)) % 2;
                }
                if (seb == 4)
                {
                    cheerSeb = 4;
                    cheerFrame = apdat_.GetBodyFrame(cheerSeb, frame_ - 4) % 2;
                }
                apdat_.DrawChara(g, area[9] + 43, charaY - 5, cheerSeb, cheerFrame, trainingCheer_, 0, -1);
                charaX -= 7;
            }

            if (type_ == TYPE_TRAINING && mode_ != 0)
            {
                TrainingData current = apdat_.trainingData_[list1_[select_]];
                // offset[0] moves the character right. offset[1] moves it down and offset[2] moves
                // it up.
                int[] offset = current.GetOffset();
                charaX += offset[0];
                charaY += offset[1] - offset[2];
            }

            // The energy gauge sits 37 px above the character's base line. In mode 1 it falls from
            // current energy to energy minus stamina over 30 ticks. In mode 2 it shows the reduced
            // value directly. Other modes show current energy.
            if (type_ == TYPE_TRAINING)
            {
                int gaugeY = dy + 64 + 5 - 37;
                int energy = chara_.energy_;
                if (mode_ == 1 || mode_ == 2)
                {
                    TrainingData current = apdat_.trainingData_[list1_[select_]];
                    if (mode_ == 1)
                    {
                        energy = Graph.Easing(chara_.energy_, chara_.energy_ - current.stamina_, 30, frame_, 0);
                    }
                    else
                    {
                        energy = chara_.energy_ - current.stamina_;
                    }
                }
                apdat_.DrawEnergyGauge(g, textX, gaugeY, energy, chara_.GetEnergyMax(), 0.5f);
            }


            if (animFlag && seb != 4)
            {
                // The car's animation is 1 until tick 30, 2 for ticks 31 to 35, and 3 from tick 36
                // on. Mode 2 always uses 3.
                int carAnim = 1;

                if (frame_ >= 36)
                {
                    carAnim = 3;
                }
                else
                {
                    if (frame_ >= 31)
                    {
                        carAnim = 2;
                    }
                }


                if (mode_ == 2)
                {
                    carAnim = 3;
                }
                // A non-zero useAuraType_ draws the character with aura value 8. The speech
                // balloon of mode 1 is also suppressed in that case.
                int aura = 0;
                if (chara_.useAuraType_ != 0)
                {
                    aura = 8;
                }

                // Inside the car the body is seb 5 only on frame 1 of the bonus pose (seb 3), and
                // seb 2 otherwise. This replaces whatever pose was chosen above.
                if (seb == 3 && bodyFrame == 1)
                {
                    seb = 5;
                }
                else
                {
                    seb = 2;
                }

                apdat_.DrawCar(g, charaX, charaY, new PaintCar(apdat_.carData_[0], carAnim, -1, -1, false).SetLoop(loopCounter_), new PaintChara(chara_, seb, -1, aura, -1), 0, -1);
            }
            else
            {
                TrainingData current = null;
                if (type_ == TYPE_TRAINING && mode_ != 0)
                {
                    current = apdat_.trainingData_[list1_[select_]];
                }
                int aura = 0;
                if (chara_.useAuraType_ != 0)
                {
                    aura = 8;
                }
                apdat_.DrawChara(g, charaX, charaY, seb, bodyFrame, chara_, aura, -1);
            }

            // ふきだし
            if (mode_ == 1 && chara_.useAuraType_ == 0)
            {
                // During the first 30 ticks of mode 1, a balloon (type 0x16) is drawn 35 px above
                // the character. A big bonus in mode 2 shows balloon type 0 for the whole result.
                if (frame_ < 30)
                {
                    apdat_.DrawFukidashi(g, charaX, charaY - 35, 0x16, frame_, 1f);
                }
            }
            if (mode_ == 2 && trainingBigBonus_)
            {
                apdat_.DrawFukidashi(g, charaX, charaY - 35, 0, frame_, 1f);
            }

            if (mode_ != 0 && type_ == TYPE_TRAINING)
            {
                TrainingData current = apdat_.trainingData_[list1_[select_]];
                if (current.animation_ == 12)
                {
                    // animation_ 12 adds an overlay over the character that steps through six
                    // frames, advancing every 4 loopCounter_ ticks.
                    apdat_.resGame_.DrawSeb(g, charaX, charaY, 0x92, loopCounter_ / 4 % 6);
                }
            }

            // dx2 now marks the text column right of the character panel, used by the list and by
            // all centred labels below.
            dx2 = area[9] + 0x41;

            // The training list shows 5 rows of 16 px starting at scrollValue_. DrawScroll is
            // given 131072 (0x20000) as the touch code base.
            if (mode_ == 0 && type_ == TYPE_TRAINING)
            {
                dy++;
                DrawScroll(g, area, list1_.Length, 5, 0, 131072);
                int topY = dy;
                g.PushFont(0xa);
                // Rows past the end of list1_ stop the loop. An entry of -1 still gets a highlight
                // and a touch region, but no text.
                for (int j = scrollValue_; j < scrollValue_ + 5; j++)
                {
                    if (j >= list1_.Length)
                    {
                        break;
                    }
                    TrainingData item = null;
                    if (list1_[j] != -1)
                    {
                        item = apdat_.trainingData_[list1_[j]];
                    }

                    if (select_ == j)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0xff, 0x99, 0));
                        g.FillRect(dx2 - 1, dy - 2, area[7] - 0xa - dx2 + 1, 0x10);
                    }
                    // The touch code is 131072 | j, so the row index travels in the low bits of
                    // the code. Rows with an item get TouchOption 0x10, and empty rows get none.
                    surface.GameView.AddTouch(g, 0xb, dx2 - 1, dy - 2, area[7] - 0xa - dx2 + 1, 0x10, 131072 | j, item != null ? TouchOption.Create(0x10) : null);
                    if (item != null)
                    {
                        // An item is greyed when money does not cover GetCost for this character
                        // or energy is below its stamina. A paid job (negative cost_) is also
                        // greyed while chara_.Check(8) holds.
                        bool disabled = !apdat_.CheckMoney(item.GetCost(chara_)) || chara_.energy_ < item.stamina_;
                        if (item.cost_ < 0 && chara_.Check(8))
                        {
                            disabled = true;
                        }
                        g.SetColor(30, 30, 30);
                        if (disabled)
                        {
                            g.SetColor(0x80, 0x80, 0x80);
                        }
                        g.DrawText(item.name_, dx2, dy + 1, 70f, 0);
                        // A negative cost_ is a payment to the player. It is shown as "+" and the
                        // negated cost, in blue unless greyed.
                        if (item.cost_ < 0)
                        {
                            if (!disabled)
                            {
                                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0xff));
                            }
                            g.DrawString("+" + MyFormBase.YEN(-item.GetCost(chara_)), dx3, dy + 1, 4);
                        }
                        else
                        {
                            g.DrawString(MyFormBase.YEN(item.GetCost(chara_)), dx3, dy + 1, 4);
                        }
                    }
                    if (select_ == j)
                    {
                        // The selection marker (common seb 0) sits 5 px inside the right edge,
                        // beside the highlighted row.
                        apdat_.resCom_.seb[0].Draw(g, area[7] - 5, dy + 6, apdat_.resCom_.img);
                    }
                    dy += 0x10;
                }
                g.PopFont();
                // "New" badges are drawn in a second pass over the same rows, after the font is
                // popped. This way no later row's highlight fill or text is painted over a badge.
                dy = topY;
                for (int j = scrollValue_; j < scrollValue_ + 5; j++)
                {
                    if (j >= list1_.Length)
                    {
                        break;
                    }
                    if (list1_[j] != -1)
                    {
                        TrainingData item = apdat_.trainingData_[list1_[j]];
                        if (item.new_)
                        {
                            apdat_.DrawNew(g, dx2 - 6, dy - 4, 0, 0.67f);
                        }
                    }
                    dy += 0x10;
                }

            }
            else
            {
                int centerX;
                if (mode_ == 1)
                {


                    // centerX is the midpoint between the list column and the right margin. The
                    // progress and result texts are centred on it.
                    centerX = dx2 + (area[7] - 0xa - dx2) / 2;
                    string label = string.Empty;
                    if (type_ == TYPE_TRAINING)
                    {
                        label = MyFormBase.LT("<0>中", apdat_.trainingData_[list1_[select_]].name_);
                    }
                    else
                    {
                        label = MyFormBase.LT("レベルアップ中");
                    }

                    g.SetColor(Graphics.GetColorOfRGB(0x3c, 0x64, 200));
                    g.DrawString(label, centerX, dy + 20, 2);

                    // During the first 40 ticks of mode 1, a progress gauge is drawn that fills by
                    // frame_ over 30 ticks.
                    if (frame_ < 40)
                    {
                        apdat_.DrawSebGauge(g, centerX - 40, dy + 50, 0x50, 0x9a, frame_, 30, 0, 3);
                    }
                    surface.GameView.AddTouch(4);


                }
                else
                {
                    if (mode_ == 2)
                    {

                        centerX = dx2 + (area[7] - 0xa - dx2) / 2;

                        if (type_ == TYPE_TRAINING)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0x3c, 0x64, 200));
                            g.DrawString(MyFormBase.LT("<0>中", apdat_.trainingData_[list1_[select_]].name_), centerX, dy + 20, 2);
                        }
                        else
                        {
                            if (type_ == TYPE_LEVELUP)
                            {
                                // Level-up result: "in progress" and "complete" show for ticks 0
                                // to 39, nothing shows for ticks 40 to 51, and the new level
                                // appears from tick 52.
                                if (frame_ < 40)
                                {
                                    g.SetColor(Graphics.GetColorOfRGB(0x3c, 0x64, 200));
                                    g.DrawString(MyFormBase.LT("レベルアップ中"), centerX, dy + 20, 2);
                                    g.SetColor(Graphics.GetColorOfRGB(0x3c, 0x64, 200));
                                    g.DrawString(MyFormBase.LT("完了"), centerX, dy + 50, 2);
                                }
                                else
                                {
                                    if (frame_ >= 52)
                                    {
                                        int lineY = dy + 20 + 6;
                                        // The new level is the current level plus element 1 of the
                                        // ary1_ entry at page_.
                                        int[] levelInfo = (int[])ary1_.ElementAt(page_);
                                        g.SetColor(30, 30, 30);
                                        g.DrawString(MyFormBase.LT("Lv.<0>にｱｯﾌﾟ!!", chara_.level_ + levelInfo[1]), centerX, lineY, 2);
                                        if (chara_.energy_ < chara_.GetEnergyMax())
                                        {
                                            g.DrawString(MyFormBase.LT("気力も回復しました"), centerX, lineY + 18, 2);
                                        }
                                    }
                                }
                                // The level-up arrow rises 20 px over 10 ticks, starting at tick
                                // 50 of the result.
                                apdat_.resCom_.DrawSeb(g, charaX, charaY - 30 - Graph.Easing(0, 20, 10, frame_, 50), 0x38);
                            }
                        }
                        surface.GameView.AddTouch(4);
                    }
                }

            }



            if (type_ == TYPE_TRAINING)
            {
                // Training result text starts at tick 43 of mode 1 and stays for all of mode 2.
                if (mode_ == 2 || (mode_ == 1 && frame_ >= 0x2b))
                {
                    TrainingData current = apdat_.trainingData_[list1_[select_]];
                    int resultY = dy + 50;
                    if (mode_ == 1)
                    {
                        // In mode 1 the text slides up into its 12-px band. At tick 43, slide = -3
                        // and the text is 15 px low, clipped away. At tick 52 it is 6 px low. From
                        // tick 58 it rests at dy + 50.
                        int slide = frame_ - 46;
                        resultY = resultY + 12 - main.AppData.ClampMax(slide, 12);
                    }

                    // The clip limits drawing to the 12-px band at dy + 50 across the 240-px
                    // width, so the sliding text is hidden until it enters the band.
                    g.SetClip(0f, dy + 50, 240f, 12f);
                    int centerX = dx2 + (area[7] - 0xa - dx2) / 2;
                    // The result is checked in this order: a paid job shows its reward value3_,
                    // then a big bonus, then a failure (value2_ <= 0), otherwise "complete".
                    if (current.cost_ < 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(MyFormBase.LT("報酬 <0>", MyFormBase.YEN(value3_)), centerX, resultY, 2);
                    }
                    else
                    {
                        if (trainingBigBonus_)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0xff));
                            g.DrawString(MyFormBase.LT("大成功!!"), centerX, resultY, 2);
                        }
                        else
                        {
                            if (value2_ <= 0 && current.cost_ >= 0)
                            {
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(MyFormBase.LT("失敗…"), centerX, resultY, 2);
                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(MyFormBase.LT("完了"), centerX, resultY, 2);
                            }
                        }
                    }



                    g.ClearClip();
                }
            }

            // パラメータ表示
            dy = area[2] - 0x20 - 1;


            // cheerUp stays null unless the list is showing a real, selected entry. Its values
            // come from GetTrainingUpStatusTest for that entry and this character.
            int[] cheerUp = null; // 今回のトレーニングの応援加算値

            if (mode_ == 0 && type_ == TYPE_TRAINING)
            {
                if (select_ < list1_.Length && list1_[select_] != -1)
                {
                    TrainingData current = apdat_.trainingData_[list1_[select_]];
                    cheerUp = apdat_.GetTrainingUpStatusTest(current, chara_);
                }
            }

            int index = 0;
            // Six statuses are drawn in a 3 × 2 grid. index % 3 picks the column from an even
            // three-way split of the width, and index / 3 picks the row, 16 px apart.
            // TRAINING_TO_STATUS maps each slot to a status number.
            for (; index < 6; index++)
            {
                int statusNo = TrainingData.TRAINING_TO_STATUS[index];
                int[] cell = apdat_.GetEvenlyDivisionArea(area[9] + 2, area[7], 10, index % 3, 3, true);
                int rowY = dy + (index / 3) * 16;
                g.SetColor(Graphics.GetColorOfRGB(0x3c, 0x64, 200));

                Font sysFont = g.GetFont(null);
                int fontSize = sysFont.GetSize();
                int textOffsetY = 0;
                int numOffsetX = 0;
                // When MyFormBase.En() holds, names use font 0xa, drop 2 px lower, and numbers
                // move 4 px right.
                if (MyFormBase.En())
                {
                    numOffsetX = 4;
                    textOffsetY = 2;
                    g.PushFont(0xa);
                }
                g.DrawText(Character.STATUSNAME[statusNo], cell[0], rowY + textOffsetY, 28f);
                if (MyFormBase.En())
                {
                    g.PopFont();
                }
                // The selection mode shows current values, plus marks for any change the selected
                // training would give.
                if (mode_ == 0 && type_ == TYPE_TRAINING)
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    apdat_.DrawNumImage(g, 0x3c, chara_.GetStatus(statusNo), cell[1] - 10 + numOffsetX, rowY + 2, 0, 4);

                    // 応援による加算値
                    if (cheerUp != null)
                    {
                        int up = cheerUp[statusNo];
                        if (up != 0)
                        {

                            int absUp = System.Math.Abs(up);
                            // Mark count grows with the size of the change: |up| of 1 to 3 gives 1
                            // mark, 4 to 6 gives 2, 7 to 9 gives 3, and 10 or more gives 4.
                            int marks = 0;
                            if (absUp >= 1)
                            {
                                marks++;
                            }
                            if (absUp >= 4)
                            {
                                marks++;
                            }
                            if (absUp >= 7)
                            {
                                marks++;
                            }
                            if (absUp >= 10)
                            {
                                marks++;
                            }

                            if (marks > 0)
                            {
                                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
                                // One mark is drawn alone, two side by side, three as a pair over
                                // one, and four as a 2 × 2 grid. The second column is 6 px right
                                // and the second row 6 px down, all under a 0.67 scale.
                                int level1 = marks <= 2 ? 1 : 2;
                                int level2 = marks == 1 ? 1 : 2;
                                for (int j = 0; j < marks; j++)
                                {

                                    float markX = cell[1] - 8 + numOffsetX;
                                    float markY = rowY + 2.5f;
                                    if (level2 == 2)
                                    {
                                        markX += (6 * (j % 2));
                                    }
                                    if (level1 == 2)
                                    {
                                        markY += -2.5f + 6 * (j / 2);
                                    }
                                    // Mark frame 1 shows a rise and frame 0 a drop.
                                    apdat_.resCom_.DrawSeb(g, markX, markY, 0xb5, up > 0 ? 1 : 0);
                                }
                                g.PopMatrix();
                            }
                        }
                    }

                }
                else
                {
                    if (mode_ == 2)
                    {

                        // list2_ holds the raw change. Adding it to status_ briefly and reading
                        // GetStatus before and after turns it into the change actually visible.
                        // status_ is restored at once, so no state persists.
                        int diff = list2_[statusNo];
                        if (diff != 0)
                        {
                            int tmpSt = chara_.status_[statusNo];
                            int tmp = chara_.GetStatus(statusNo);
                            chara_.status_[statusNo] += diff;
                            diff = chara_.GetStatus(statusNo) - tmp;
                            chara_.status_[statusNo] = tmpSt;
                        }

                        // Change timeline, counted from tick 13 of the result. The signed change
                        // shows for ticks 0 to 9, hides for 10 to 20, and shows again for 21 to
                        // 39.
                        int elapsed = frame_ - 13;
                        if (elapsed >= 0)
                        {
                            if (elapsed < 10 || 20 < elapsed && elapsed < 40)
                            {
                                if (diff < 0)
                                {
                                    g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
                                    g.DrawString(java.lang.JString.ValueOf(diff), cell[1] - 10, rowY, 4);
                                }
                                else
                                {
                                    if (diff > 0)
                                    {
                                        g.SetColor(Graphics.GetColorOfRGB(0, 0, 0xff));
                                        g.DrawString("+" + diff, cell[1] - 10, rowY, 4);
                                    }
                                }
                            }
                            // An unchanged status reappears as a plain number from tick 40.
                            if (diff == 0)
                            {
                                if (39 < elapsed)
                                {
                                    apdat_.DrawNumImage(g, 0x3c, chara_.GetStatus(statusNo) + diff, cell[1] - 10 + numOffsetX, rowY + 2, 0, 4);
                                }
                            }
                            else
                            {
                                // A changed status reappears from tick 45. It rises from 12 px
                                // below into a row clip over 12 ticks. The value drawn is
                                // GetStatus plus the effective change.
                                if (44 < elapsed)
                                {
                                    g.ClipRect(0f, rowY, 240f, 12f, true);
                                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                    // seb is reused here as the number-image style: 62 for a rise,
                                    // 0x19 for a drop.
                                    seb = 60;
                                    if (diff > 0)
                                    {
                                        seb = 62;
                                    }
                                    else
                                    {
                                        if (diff < 0)
                                        {
                                            seb = 0x19;
                                        }
                                    }
                                    apdat_.DrawNumImage(g, seb, chara_.GetStatus(statusNo) + diff, cell[1] - 10 + numOffsetX, rowY + 2 + Graph.Easing(12, 0, 12, elapsed - 44, 0), 0, 4);
                                    g.PopClip();
                                }
                            }
                        }
                    }
                }
            }
            dy += 0x10;

            // 計算アニメーションの場合
            if (mode_ == 2 && 69 < frame_)
            {
                // After tick 69 of the result, the corner marker blinks 12 ticks on and 12 off,
                // counted from tick 56. At tick 70 it is off (14 / 12 = 1), and ticks 80 to 91 are
                // on.
                int blink = frame_ - 56;
                if (blink / 12 % 2 == 0)
                {
                    apdat_.resCom_.DrawSeb(g, area[1] - 12, area[2] - 8, 5, 2);
                }
            }
        }

        /// <summary>
        /// バンクをつかんでループ中にアニメーションの最大フレーム数を得る
        /// </summary>
        private int GetTainingMaxFrame(int seb, ref bool loop)
        {


            // Starts from the frame count of the body seb in resBody_.
            int maxFrame = apdat_.resBody_.seb[seb].GetMaxFrame();

            if (seb == 0x12)
            {
                // 修行
            }
            else
            {
                if (seb == 0x13)
                {
                    // 単独練習
                }
                else
                {
                    if (seb == 0x15)
                    {
                        // 応援訓練
                    }
                    else
                    {
                        if (seb == 0x14)
                        {
                            // グループ訓練
                        }
                        else
                        {
                            // Seven sebs (0x41, 0x43, 0x44, 0x47, 0x48, 0x4A, 0x4B) lose their
                            // last three frames from the loop. seb 0x42 stops looping, and every
                            // other seb is returned unchanged.
                            if (seb == 0x48)
                            {
                                maxFrame -= 3;
                            }
                            else
                            {
                                if (seb == 64)
                                {
                                    // 解析中
                                }
                                else
                                {
                                    if (seb == 0x41)
                                    {
                                        // 研究開発
                                        maxFrame -= 3;
                                    }
                                    else
                                    {
                                        if (seb == 0x42)
                                        {
                                            // 開発中
                                            loop = false;
                                        }
                                        else
                                        {
                                            if (seb == 0x44)
                                            {
                                                // テストドライバー中
                                                maxFrame -= 3;
                                            }
                                            else
                                            {
                                                if (seb == 0x49)
                                                {
                                                    // 契約中
                                                }
                                                else
                                                {
                                                    if (seb == 0x4A)
                                                    {
                                                        // 技術向上中
                                                        maxFrame -= 3;
                                                    }
                                                    else
                                                    {
                                                        if (seb == 0x43)
                                                        {
                                                            // 開発中
                                                            maxFrame -= 3;
                                                        }
                                                        else
                                                        {
                                                            if (seb == 0x45)
                                                            {
                                                                // チューンアップ部品開発中
                                                            }
                                                            else
                                                            {
                                                                if (seb == 70)
                                                                {
                                                                    // チューンアップマシン開発中
                                                                }
                                                                else
                                                                {
                                                                    if (seb == 0x47 || seb == 0x4b)
                                                                    {
                                                                        // 研究開発
                                                                        maxFrame -= 3;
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
                        }
                    }
                }
            }


            // loop is only ever set to false here, so the caller's initial value stands for every
            // seb except 0x42.
            return maxFrame;
        }

        /// <summary>
        /// トレーニング／レベルアップの終了時の体の型番を返す
        /// </summary>
        private int[] GetTrainingEndInfo(TrainingData training, int type)
        {

            // A null training returns null. This covers level-up, where the caller then picks the
            // pose from animation_ 0 and the bonus flag.
            if (training == null)
            {
                return null;
            }

            int anim = 0;
            if (training != null)
            {
                anim = training.animation_;
            }
            // animation_ 0 to 3 have their own poses in the caller, so they get null here.
            if (anim == 0)
            {
                // デフォルト
                return null;
            }
            else
            {
                if (anim == 1)
                {
                    // ソロレース
                    return null;
                }
                else
                {
                    if (anim == 2)
                    {
                        // 応援訓練
                        return null;
                    }
                    else
                    {
                        if (anim == 3)
                        {
                            // グループ訓練
                            return null;
                        }
                    }
                }
            }

            int seb = training.GetSeb();

            // A negative seb from GetSeb means the training has no body animation of its own, so
            // null is returned.
            if (seb < 0)
            {
                return null;
            }

            // Comparing the raw frame count with GetTainingMaxFrame shows whether this seb keeps
            // three extra end frames outside its loop.
            int maxFrame = apdat_.resBody_.seb[seb].GetMaxFrame();
            bool loop = false;
            // bonus関係なし最大フレーム
            if (GetTainingMaxFrame(seb, ref loop) == maxFrame)
            {

                if (seb == 70)
                {
                    return null;
                }
                else
                {
                    if (seb == 0x44)
                    {
                        if (type == 0)
                        {
                            return new int[] { 0x44, 10, 10 };
                        }
                        else
                        {
                            if (type == 1)
                            {
                                return new int[] { 0x44, 10, 11 };
                            }
                            else
                            {
                                if (type == 2)
                                {
                                    return new int[] { 0x44, 10, 12 };
                                }
                            }
                        }
                    }
                }



                // When nothing is trimmed, seb 70 gets null. Otherwise fixed shared poses are
                // used: 0x12 for a normal finish, and 0x30 or 0x31 alternating frames 0 and 1 for
                // bonus or failure.
                if (type == 0)
                {
                    return new int[] { 0x12, 0, 0 };
                }
                else
                {
                    if (type == 1)
                    {
                        return new int[] { 0x30, 0, 1 };
                    }
                    else
                    {
                        if (type == 2)
                        {
                            return new int[] { 0x31, 0, 1 };
                        }
                    }
                }

                return null;
            }
            else
            {
                // When trimmed, the last three frames are the end poses. For example, with 12
                // frames, maxFrame becomes 11: normal gives {seb, 9, 9}, bonus {seb, 9, 10} and
                // failure {seb, 9, 11}. So the pose alternates between frame 9 and the frame for
                // its result.
                maxFrame--;
                if (type == 0)
                {
                    return new int[] { seb, maxFrame - 2, maxFrame - 2 };
                }
                else
                {
                    if (type == 1)
                    {
                        return new int[] { seb, maxFrame - 2, maxFrame - 1 };
                    }
                    else
                    {
                        if (type == 2)
                        {
                            return new int[] { seb, maxFrame - 2, maxFrame };
                        }
                    }
                }
            }



            // Reached only for a type other than 0, 1 or 2 on a trimmed seb, and the caller then
            // uses its fallback pose.
            return null;
        }

    }
}
