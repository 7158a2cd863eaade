/*
 * Renders two SubForm screens with the shared Graphics object: a mechanic-group panel used for
 * browsing groups and for picking a group to take on a job, and a panel for choosing a car body
 * and then its drive layout. Both methods start from DrawWindow and position everything from the
 * int array it returns, used here as window edges: ls[6] top, ls[7] right, ls[8] bottom, ls[9]
 * left, ls[10] width, ls[11] height. Which parts appear is decided by the SubForm fields type_,
 * mode_ and scrollValue_. Touch regions are registered through GameView.AddTouch while drawing, so
 * every button drawn also becomes hit-testable in the same frame. Font, matrix, clip and localize
 * pushes are each matched by a pop before the method returns.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using game.ui;
using game.map;
using data;
using main;

namespace form {

    public partial class SubForm : MyFormBase, java.lang.JRunnable {

        /// <summary>
        /// Draws one group's card: a title row, a row of seats for the driver and mechanics, the
        /// driver's record, a status or estimate line, the action buttons and a bottom strip of
        /// five stat cells. It works in three modes. TYPE_GROUPINFO browses groups by value1_. Type
        /// 50 steps through the group indices in list1_ by page_. Every other type indexes groups_
        /// directly by page_ and titles the window after the job being assigned. value and max
        /// describe the current position among those groups and are passed to DrawWindow.
        /// </summary>
        private void TYPE_GROUPINFO_Draw(bririlin.unity.ui.Graphics g) {
            game.Group group = null;
            string name = null;
            // Passed to DrawWindow together with total, value and max.
            int line = 4;
            int value;
            int max;
            if (type_ == TYPE_GROUPINFO) {
                max = apdat_.groups_.Length;
                value = value1_;
                group = apdat_.groups_[value1_];
                name = group.GetName();
                // -1 means the group has no driver, so only the group name is shown.
                if (group.driver_ != -1) {
                    name += " - " + apdat_.characters_[group.driver_].name_;
                }
            } else if (type_ == 50) {
                max = list1_.Length;
                value = page_;
                // In type 50, page_ is an index into list1_, not into groups_, so only the listed
                // groups can be reached.
                group = apdat_.groups_[list1_[page_]];
                name = LT("出場するグループ ");
            } else {
                group = apdat_.groups_[page_];
                max = apdat_.groups_.Length;
                value = page_;
                if (type_ == TYPE_RESEARCH_GROUP) {
                    name = LT("研究するグループ");
                } else if (type_ == TYPE_DEVCAR_GROUP) {
                    name = LT("開発するグループ");
                } else if (type_ == TYPE_TUNEUP_GROUP) {
                    name = LT("改良するグループ");
                } else if (type_ == TYPE_EMPROY_GROUP) {
                    name = LT("配属するグループ");
                } else if (type_ == TYPE_EVOLUTION_GROUP) {
                    name = LT("進化するグループ");
                } else if (type_ == TYPE_ANALYSIS_GROUP) {
                    name = LT("解析するグループ");
                }
            }
            // The base window height is 186; the dev-car and type 50 screens each take 18 off it.
            int areaH = 186;
            if (type_ == TYPE_DEVCAR_GROUP) {
                areaH -= 18;
            }
            if (type_ == 50) {
                areaH -= 18;
            }
            // In the group-info screen this value drops to 8 when scrollValue_ is 1.
            int total = 37;
            if (type_ == TYPE_GROUPINFO && scrollValue_ == 1) {
                total = 8;
            }
            if (type_ == TYPE_GROUPINFO) {
                // The height comes from Graph.Easing, which is given a start of areaH / 10 (18 for
                // 186), an end of areaH, and frame_.
                areaH = bririlin.unity.graph.Graph.Easing(areaH / 10,areaH,5,frame_,80);
            }
            int[] ls = this.DrawWindow(g,218,areaH,name,8,8,total,line,value,max,0,0);
            // While frame_ is below 5, the group-info screen draws only the window frame and
            // returns before any contents.
            if (type_ == TYPE_GROUPINFO && frame_ < 5) {
                return;
            }
            if (type_ == TYPE_GROUPINFO) {
                this.DrawScroll(g,ls,2,1,0,0x20000);
            }
            int left = ls[9]+10;
            int top = GetBoxHeaderY(ls[6]);
            top = GetBoxHeaderY(ls[6]);
            top = ls[6]+7;
            // The seat sprite defaults to image 8. An occupied group switches to image 14, and
            // mecWork_ 2 switches to image 17. The mecWork_ check comes second, so it overrides
            // the occupied choice.
            int imageId = 8;
            int frame = apdat_.GetBodyFrame(8,loopCounter_);
            if (group.CheckWorkOccupy()) {
                imageId = 14;
                // Alternates between frames 4 and 5. The count loopCounter_ / BODY_PARAMS[14][1]
                // goes up by one every BODY_PARAMS[14][1] ticks, and % 2 flips it.
                frame = 4 + loopCounter_ / main.AppData.BODY_PARAMS[imageId][1] % 2;
            }
            if (group.mecWork_ == 2) {
                imageId = 17;
                frame = apdat_.GetBodyFrame(imageId,loopCounter_);
            }
            // One slot per possible mechanic plus slot 0 for the driver, so the row width follows
            // the maximum crew size rather than the current one.
            int max1 = apdat_.GetMechanicMax() + 1;
            for (int i = 0; i < max1; i++) {
                // Centres the row on x = 120 with a 27-pixel pitch. For max1 = 4: 120 - 3*27/2 =
                // 120 - 40 = 80 (integer division), so the slots sit at 80, 107, 134 and 161.
                int sx = 120 - (max1 - 1) * 27 / 2 + i * 27;
                int sy = top + 30;
                // The last argument is 1 only for slot 0, which gives the driver seat its own
                // sprite variant.
                this.apdat_.resGame_.DrawSeb(g,sx + 4,sy,19,((i == 0) ? 1 : 0));
                if (i == 0) {
                    int driverId = group.driver_;
                    if (driverId != -1) {
                        apdat_.DrawChara(g,sx,sy,1,apdat_.GetBodyFrame(1,loopCounter_),apdat_.characters_[driverId],8,-1);
                        // Type 50 also draws an entry estimate 25 pixels above the driver for the
                        // current entry_, team_ and car_.
                        if (type_ == 50) {
                            this.DrawEntryEstimate(g,sx,sy - 25,entry_,team_,group,car_,true,false);
                        }
                    }
                } else if (i - 1 < group.mechanic_.Size()) {
                    int memberId = ((java.lang.JInteger)group.mechanic_.ElementAt(i - 1)).IntValue();
                    apdat_.DrawChara(g,sx,sy,imageId,frame,apdat_.characters_[memberId],8,-1);
                }
                // Every slot gets a touch region, including empty ones, and the slot index i is
                // ORed into the id.
                surface.GameView.AddTouch(g,3,sx - 15,sy - 35,30,TYPE_TRAINING,1769472 | i,bririlin.unity.surface.TouchOption.Create(0x802).Keys(0x2000000));
            }
            top = top + 33;
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(153,153,153));
            g.DrawLine(ls[9] + 2,top,ls[7] - 3,top,1f);
            top += 6;
            // The dev-car screen skips the record block, which is why its window height is
            // reduced.
            if (type_ != TYPE_DEVCAR_GROUP) {
                // English text is drawn in a 10-point font between PushFont and PopFont; both
                // calls are guarded by the same En() check so the stack stays balanced.
                if (En()) {
                    g.PushFont(10);
                }
                // The record, prize and renewal values belong to the driver. A group without a
                // driver shows the labels with no numbers.
                data.Character owner = null;
                if (group.driver_ != -1) {
                    owner = apdat_.characters_[group.driver_];
                }
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200));
                g.DrawString(LT("成績"),ls[9] + 10,top);
                if (owner != null) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                    g.DrawText(LT("<0>戦<1>勝","" + owner.entryCount_ + "\t" + owner.entryWin_),55f,top,60f,4);
                }
                top += 18;
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200));
                // When the prize total reaches 1,000,000 the label is drawn 6 pixels further left
                // (ls[9] + 4 instead of + 10).
                if (((owner != null) && (owner.prizeTotal_ >= 1000000))) {
                    g.DrawString(LT("賞金 ").Trim(),ls[9] + 4,top);
                } else {
                    g.DrawString(LT("賞金 ").Trim(),ls[9] + 10,top);
                }
                if (owner != null) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                    g.DrawText(YEN(owner.prizeTotal_),50f,top,65f,4);
                }
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200));
                g.DrawString(LT("更新"),125f,top);
                if (owner != null) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                    // The value is right-aligned so that it ends 10 pixels inside the window's
                    // right edge, in a 55-pixel field.
                    g.DrawText(YEN(owner.GetReContractCost()),ls[7] - 10 - 55,top,55f,4);
                }
                if (En()) {
                    g.PopFont();
                }
            }
            if (type_ == TYPE_GROUPINFO) {
                //mec work
                top = ls[8] - 20 - 20;
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200));
                // GetMecWorkText may return null, and in that case no status line is drawn.
                string text = group.GetMecWorkText();
                if (text != null) {
                    g.DrawString2(text,120,top,2);
                }
                top = ls[8] - 36 - 2;
            }
            if (type_ == TYPE_RESEARCH_GROUP ||
                type_ == TYPE_DEVCAR_GROUP ||
                type_ == TYPE_TUNEUP_GROUP ||
                type_ == TYPE_EVOLUTION_GROUP ||
                type_ == TYPE_ANALYSIS_GROUP) {
                if (En()) {
                    g.PushFont(10);
                }
                top = ls[8] - 20 - 20;
                if (group.GetMemberNum() == 0) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0xff,0,0));
                    g.DrawString(LT("メンバーがいません"),120,top,2);
                } else if (!group.CheckWorkOccupy()) {
                    if (type_ != TYPE_DEVCAR_GROUP) {
                        string time = "";
                        // The estimated time is computed for the current job with the matching
                        // target: itemData_ for research, carData_ with the part index arg1_ for
                        // tuning, car_ for analysis, and data_ for evolution. Each uses that
                        // target's full progress amount.
                        if (type_ == TYPE_RESEARCH_GROUP) {
                            time = main.AppData.GetTimeText(group.GetResearchTime(itemData_,itemData_.GetResearchProgressMax()));
                        } else if (type_ == TYPE_TUNEUP_GROUP) {
                            time = main.AppData.GetTimeText(group.GetTuneTime(carData_,arg1_,carData_.GetTuneProgressMax(arg1_)));
                        } else if (type_ == TYPE_ANALYSIS_GROUP) {
                            time = main.AppData.GetTimeText(group.GetAnalysisTime(car_,car_.GetAnalysisProgressMax()));
                        } else if (type_ == TYPE_EVOLUTION_GROUP) {
                            time = main.AppData.GetTimeText(group.GetEvolutionTime(data_,apdat_.GetEvolutionTime(data_)));
                        }

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                        g.DrawString2(LT("",time),120,top,2);
                    } else {
                        // Instead of a time, the dev-car screen draws a two-line comment. The
                        // first line picks the singular or plural pronoun from the member count (1
                        // gives the singular). The second line comes from GetDevelopComment for
                        // the car's rank and kit_.
                        data.CarData cardata = carData_;
                        int grade = 0;
                        if (kit_ != null) {
                            grade = kit_.grade_;
                        }
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200));
                        g.DrawString(LT("<0>の技術力で開発するなら、",
                                        group.GetMemberNum() == 1 ? LT("私") : LT("私達")),120,top - 18,2);
                        g.DrawString(group.GetDevelopComment(cardata.GetRank(),false,kit_),120,top,2);
                    }
                } else {
                    // Each mecWork_ code 1, 2, 4, 5, 6 and 7 selects its own label. Any other code
                    // leaves the text empty.
                    string text = string.Empty;
                    if (group.mecWork_ == 1) {
                        text = LT("マシンを開発しています");
                    } else if (group.mecWork_ == 2) {
                        text = LT("研究しています");
                    } else if (group.mecWork_ == 5) {
                        text = LT("パーツを改良しています");
                    } else if (group.mecWork_ == 4) {
                        text = LT("車種を改良しています");
                    } else if (group.mecWork_ == 6) {
                        text = LT("解析しています");
                    } else if (group.mecWork_ == 7) {
                        text = LT("進化しています");
                    }
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0xff,0,0));
                    g.DrawString(text,120,top,2);
                }
                if (En()) {
                    g.PopFont();
                }
            }
            // The button row sits 20 pixels above the window's bottom edge in every mode.
            top = ls[8] - 20;
            if (type_ == TYPE_GROUPINFO) {
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                // Grey is set for a driverless group, but every DrawCommand below sets its own
                // colour first.
                if (group.driver_ == -1) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128,128,128));
                }
                // While work can be skipped, the two buttons are a medal-priced finish (index 0)
                // and a cancel (index 1). Otherwise they are training and repair. Both pairs share
                // the touch ids 0xE0000 | a, so the meaning of an id depends on which pair is
                // currently on screen.
                if (group.CanMecWorkSkip()) {
                    int medal = group.GetMecWorkSkipMedal();
                    for (int a = 0; a < 2; a++) {
                        // Splits the inner width (10 pixels in from each side) into two areas.
                        // ap[0] and ap[1] are used as an area's left and right edges, and ap[2] as
                        // the position for the medal button.
                        int[] ap = apdat_.GetEvenlyDivisionArea(ls[9]+10,ls[7]-10,10,a,2,true);
                        if (a == 0) {
                            // a == value3_ highlights the button whose index equals the current
                            // selection value3_.
                            int[] command = DrawCommandMedal(g,ap[2],top,medal,LT("で完了"),1,2, a == value3_);
                            surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3],0xE0000|a);
                        } else {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));

                            int[] command = DrawCommand(g,LT("中止する"),ap[0] + (ap[1] - ap[0])/2,top,2, a == value3_, 5, a == value3_);
                            surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3],0xE0000|a);
                        }
                    }
                } else {
                    string[] texts = new string[]{
                        LT("訓練する"),
                        LT("修理の指示")
                    };
                    for (int a = 0; a < texts.Length; a++) {
                        int[] ap = apdat_.GetEvenlyDivisionArea(ls[9]+10,ls[7]-10,10,a,texts.Length,true);
                        bool flag = true;
                        // Training needs at least one member. Repair also needs at least one car
                        // waiting for repair and a group that is not occupied.
                        if (group.GetMemberNum() == 0 ||
                            a == 0 && group.GetMemberNum() <= 0 ||
                            a == 1 && (apdat_.GetRepairCars() == 0 ||
                                       group.CheckWorkOccupy())) {
                            flag = false;
                        }
                        if (flag) {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                            int[] command = DrawCommand(g,texts[a],ap[0] + (ap[1] - ap[0])/2,top,2, a == value3_, 5, a == value3_);
                            surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3],0xE0000|a);
                        } else {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128,128,128));
                            int[] command = DrawCommand(g,texts[a],ap[0] + (ap[1] - ap[0])/2,top,2, a == value3_, 5, a == value3_, bririlin.unity.ui.Graphics.GetColorOfRGB(128,128,128));
                            surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3],0xE0000|a);
                        }
                        if (a == 0) {
                            bool boo = false;
                            // The training button gets a marker when any training entry has state
                            // 1 and is still flagged new_. Null slots in trainingData_ are
                            // skipped.
                            foreach (data.TrainingData dat in apdat_.trainingData_) {
                                if (((dat != null) && (dat.state_ == 1)) && dat.new_) {
                                    boo = true;
                                }
                            }
                            if (boo) {
                                // Places the marker 5 pixels left of the centred label's left
                                // edge: the area centre minus half the string width minus 5.
                                apdat_.DrawNew(g,ap[0] + (ap[1] - ap[0])/2 - g.StringWidth(texts[a])/2 - 5,top - 4,0,0.67f);
                            }
                        }
                    }
                }
            } else if (type_ == 50) {
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                int[] command = DrawCommand(g,LT("設定する"),120,top,2,true,10,true);
                // These single confirm buttons register a touch without an extra id, unlike the
                // indexed buttons above.
                surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3]);
            } else if (type_ == TYPE_EMPROY_GROUP) {
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                int[] command = DrawCommand(g,LT("配属する"),120,top,2,true,10,true);
                surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3]);
            } else {
                string str = string.Empty;
                if (type_ == TYPE_RESEARCH_GROUP) {
                    str = LT("研究を開始する");
                } else if (type_ == TYPE_DEVCAR_GROUP) {
                    str = LT("このグループに任せる");
                } else if (type_ == TYPE_TUNEUP_GROUP) {
                    str = LT("改良を開始する");
                } else if (type_ == TYPE_ANALYSIS_GROUP) {
                    str = LT("分解して解析する");
                } else if (type_ == TYPE_EVOLUTION_GROUP) {
                    str = LT("進化を開始する");
                }
                // The start button turns grey when the group has no members or is already
                // occupied. It is still drawn and still registered for touch.
                if (((group.GetMemberNum() > 0) && !group.CheckWorkOccupy())) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                } else {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0x80,0x80,0x80));
                }
                int[] command = DrawCommand(g,str,120,top,2,true,10,true);
                surface.GameView.AddTouch(g,2,command[0],command[1],command[2],command[3]);
            }
            // The stat strip below the footer line is drawn in an 8-point font that is popped
            // after the loop.
            top = GetBoxFooterY(ls[8]);
            int drawX = 0;
            g.PushFont(8);
            // Five equal cells. Each `if (i == index++)` compares and then advances index, so the
            // blocks map to i = 0..4 in written order, and inserting a block shifts every block
            // after it.
            for (int i = 0; i < 5; i++) {
                int[] area = this.apdat_.GetEvenlyDivisionArea(ls[9] + 3,ls[7] - 3,0,i,5,true);
                int sy = top + 1;
                if (i == 0) {
                    // drawX carries the previous cell's right edge forward. Each cell therefore
                    // spans from the last cell's end to its own area[1], with no gaps between
                    // cells.
                    drawX = area[0];
                }
                string str = null;
                int power = 0;
                bool flag = false;
                // flag gives the cell an orange header instead of a blue one and is set for
                // driving and charm. flag2 marks the stat relevant to the current screen: driving
                // and charm for type 50, development for dev-car, and repair speed for research.
                bool flag2 = false;
                int index = 0;
                if (i == index++) {
                    str = LT("運転");
                    power = 0;
                    flag = true;
                    int driverId = group.GetDriverId();
                    if (driverId != -1) {
                        // The driving stat uses the driver character's value and stays 0 when
                        // there is no driver.
                        power = apdat_.characters_[driverId].GetDrivePower();
                    }
                    if (type_ == 50) {
                        flag2 = true;
                    }
                }
                if (i == index++) {
                    str = LT("魅力");
                    power = group.GetCharm(-1);
                    flag = true;
                    if (type_ == 50) {
                        flag2 = true;
                    }
                }
                if (i == index++) {
                    str = LT("開発力");
                    power = group.GetDevelopmentPower(null,-1);
                    if (type_ == TYPE_DEVCAR_GROUP) {
                        flag2 = true;
                    }
                }
                if (i == index++) {
                    str = LT("解析力");
                    power = group.GetAnalysys(-1);
                }
                if (i == index++) {
                    str = LT("修理速度");
                    power = group.GetRepairSpeed(-1);
                    if (type_ == TYPE_RESEARCH_GROUP) {
                        flag2 = true;
                    }
                }
                int w2 = area[1] - drawX;
                int h = 8;
                int p = 12;
                int x = drawX;
                g.SetColor(255,255,255);
                // The white cell body is h + p + 5 = 25 pixels tall. Its top 10 pixels (h + 2) are
                // overpainted with the header colour, and two outlines frame the whole cell and
                // the header.
                g.FillRect(drawX,sy - 1,w2,h + p + 5);
                if (flag) {
                    g.SetColor(200,100,60);
                } else {
                    g.SetColor(60,100,200);
                }
                g.FillRect(drawX,sy - 1,w2,h + 2);
                g.SetColor(main.AppData.COLOR_RULED_LINE);
                g.DrawRect2(drawX - 1,sy - 2,w2 + 2,h + p + 5 + 2);
                g.DrawRect2(drawX - 1,sy - 2,w2 + 2,h + 4);
                g.SetColor(255,255,255);
                g.DrawString(str,x + (w2 / 2),sy,2);
                // A highlighted cell passes 57 instead of 60 as the first argument to
                // DrawNumImage.
                int w3 = (flag2 ? 57 : 60);
                // Vertical centre of the number area: the top of the header band, plus its height,
                // plus 3, plus half the padding, with 0.5 added.
                apdat_.DrawNumImage(g,w3,power,(x + (w2 / 2)),(((sy + h) + 3) + (p / 2) + 0.5f),0,0x22);
                drawX = area[1];
            }
            g.PopFont();
        }

        /// <summary>
        /// Draws the car-creation chooser. mode_ 0 picks a body from dataTable_[0] and mode_ 1
        /// picks a drive layout from dataTable_[1]; list1_[0] and list1_[1] hold the selected rows.
        /// selectCar, taken from cars_, is the baseline that each value of a sample car built from
        /// the current choices is compared against. scrollValue_ 0 shows a spec sheet, and any
        /// other value shows a description page. A swipe list of options is always drawn along the
        /// bottom edge.
        /// </summary>
        private void TYPE_CREATE_CAR_Draw(bririlin.unity.ui.Graphics g) {
            game.CarKit kit = dataTable_[0].List[list1_[0]].Get<CarKit>();
            data.CarData cardata = dataTable_[0].List[list1_[0]].Get<CarData>();
            data.DriveData drive = dataTable_[1].List[list1_[1]].Get<DriveData>();
            game.Car selectCar = cars_[list1_[0]];
            // The drive data only enters the sample car in mode 1, so in mode 0 the comparison
            // reflects body and kit alone.
            game.Car currentCar = apdat_.MakeSampleCar(cardata,kit,(mode_ == 1) ? drive : null);
            // A kit's own name takes precedence over the car data name.
            string nameText = (kit != null) ? kit.GetName(false) : cardata.GetName(0);
            string titleText = string.Empty;
            int value = -1;
            if (mode_ == 0) {
                titleText = LT("車種の選択");
            } else if (mode_ == 1) {
                titleText = LT("駆動方式の選択");
                value = drive.id_;
            }
            int total = dataTable_[mode_].List.Count;
            int[] ls = DrawWindow(g,218,186,titleText,8,8,8,4);
            int left = ls[9] + 10;
            int top = GetBoxHeaderY(ls[6]);
            int scrollHeaderNum = 50;
            DrawScroll(g,ls,2,1,0,-1);
            top = ls[6] + 8;
            // This 10-point font stays pushed across both pages and is popped only just before the
            // swipe box is drawn.
            g.PushFont(10);
            int halfOfX = left + scrollHeaderNum + 10 - 5;
            int lineTop = top;
            halfOfX = left + scrollHeaderNum;
            int lineY2 = top;
            // The horizontal rule below the spec block sits 74 pixels (56 + 18) under the content
            // top on both pages.
            int lineH = top + 56 + 18;
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(153,153,153));
            if (scrollValue_ == 0) {
                int y = ls[6] + 21;
                g.DrawLine(left + scrollHeaderNum,y,left + scrollHeaderNum,lineH - 1,1f);
                g.DrawLine(ls[9] + 2,y,ls[7] - 3,y,1f);
            }
            g.DrawLine(ls[9] + 2,lineH,ls[7] - 3,lineH,1f);
            int drawY2 = lineY2 + 18;
            if (scrollValue_ == 0) {
                // Left column: four main specs on rows 14 pixels apart, starting one row below the
                // title line.
                int[] specks = new int[]{0,1,2,3};
                for (int i = 0; i < specks.Length; i++) {
                    lineTop = drawY2 + (i * 14);
                    int speck = specks[i];
                    if (speck != -1) {
                        g.SetColor(60,100,200);
                        g.DrawString(CarData.SPECKNAMES[speck],(ls[9] + 10),lineTop);
                        int selectValue = selectCar.GetSpeck(speck,true,true);
                        int currentValue = currentCar.GetSpeck(speck,true,true);
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                        // A value lower than the baseline is drawn blue with sprite 0x18, and a
                        // higher one red with sprite 0x19. Equal values stay dark and get no
                        // sprite.
                        if (selectValue < currentValue) {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0,0,200));
                        } else if (selectValue > currentValue) {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200,0,0));
                        }
                        g.DrawString("" + currentValue,halfOfX - 4,lineTop,4);
                        if (selectValue < currentValue) {
                            apdat_.resCom_.DrawSeb(g,halfOfX - 3,lineTop,0x18,11);
                        } else if (selectValue > currentValue) {
                            apdat_.resCom_.DrawSeb(g,halfOfX - 3,lineTop,0x19,11);
                        }
                    } else {
                        g.SetColor(60,100,200);
                        g.DrawString(cardata.GetBodyStyle().name_,(ls[9] + 10),lineTop);
                    }
                }
                int halfOfX2 = 0;
                int halfOfX3 = 0;
                int featureY = 0;
                // Eight cells laid out as two columns of four: column = j / 4 and row = j % 4. For
                // example j = 3 is column 0, row 3, which is the -1 entry that shows the feature
                // instead of a spec. j = 5 is column 1, row 1.
                int[] specks2 = new int[]{6,7,0x1a,-1,0x16,0x17,0x18,0x19};
                for (int j = 0; j < specks2.Length; j++) {
                    int column = j / 4;
                    int row = j % 4;
                    // Both columns share the space right of halfOfX. Column 0's right edge is
                    // pushed out 8 pixels and column 1's left edge pushed in 8, which narrows the
                    // gap between them.
                    int[] area = this.apdat_.GetEvenlyDivisionArea(halfOfX + 8,ls[7] - 8,8,column,2,true);
                    if (column == 0) {
                        area[1] += 8;
                    } else {
                        area[0] += 8;
                    }
                    if (column == 1) {
                        halfOfX2 = area[0];
                    }
                    lineTop = drawY2 + (row * 14);
                    int speck = specks2[j];
                    if (speck == -1) {
                        g.SetColor(60,100,200);
                        g.DrawString(LT("特性"),area[0],lineTop);
                        g.SetColor(30,30,30);
                        g.DrawString(apdat_.skillData_[cardata.feature_].name_,area[1],lineTop,4);
                        // Remembers the feature row's position; the explanation balloon is
                        // anchored there.
                        halfOfX3 = area[1] - 10;
                        featureY = lineTop;
                    } else {
                        g.SetColor(60,100,200);
                        g.DrawString(CarData.SPECKNAMES2[speck],area[0],lineTop);
                        int selectValue = selectCar.GetSpeck2(speck,true,true);
                        int currentValue = currentCar.GetSpeck2(speck,true,true);
                        // In mode 1 only the comparison sprites are drawn next to each value. The
                        // values themselves are shown only in mode 0.
                        if (mode_ == 1) {
                            if (selectValue < currentValue) {
                                apdat_.resCom_.DrawSeb(g,area[1] - 15,lineTop,0x18,11);
                            } else if (selectValue > currentValue) {
                                apdat_.resCom_.DrawSeb(g,area[1] - 15,lineTop,0x19,11);
                            }
                        } else {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30));
                            if (selectValue < currentValue) {
                                g.SetColor(0,0,0xff);
                            } else if (selectValue > currentValue) {
                                g.SetColor(0xff,0,0);
                            }
                            if (column == 0) {
                                int unitX = area[0] + 20;
                                string unit = CarData.GetSpeckUnit(speck);
                                // Converts the value for the active measurement system. The unit
                                // text is replaced through ref, and the result is truncated to
                                // int.
                                currentValue = (int)main.AppData.ChangeMeasurementSystem(currentValue,ref unit);
                                string valueText = "" + currentValue;
                                // Spec 26 is shown as GetDecimalInt(value, 2, 0). Specs with flag
                                // 0x100 in SPECKPARAMS[speck][4] use (value, 2, 2), and specs with
                                // 0x800 get thousands separators.
                                if (speck == 26) {
                                    valueText = main.Util.GetDecimalInt(currentValue,2,0);
                                } else if (BitUtil.Check(CarData.SPECKPARAMS[speck][4],0x100)) {
                                    valueText = main.Util.GetDecimalInt(currentValue,2,2);
                                } else if (BitUtil.Check(CarData.SPECKPARAMS[speck][4],0x800)) {
                                    valueText = Comma(currentValue);
                                }
                                g.DrawString(valueText,(area[1] - 10 - 4),lineTop,4);
                                g.DrawString(unit,area[1] - 10,lineTop);
                            } else {
                                g.DrawString(CarData.GetSpeckText(speck,currentValue,true,true),area[1],lineTop,4);
                            }
                        }
                    }
                }
                g.SetColor(60,100,200);
                g.DrawString(cardata.GetBodyStyle().name_,(ls[9] + 10),lineY2);
                g.SetColor(30,30,30);
                g.DrawString(nameText,(halfOfX + 0x1a),lineY2);
                int cx = (halfOfX + 0x1a) - 10;
                int cy = lineY2 + 8;
                // The car preview is drawn at half scale. BeginLocalCoordination adjusts cx and cy
                // by reference, and the matching End and PopMatrix calls restore the state in
                // reverse order.
                g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f,0.5f,0f,0f));
                g.BeginLocalCoordination(ref cx,ref cy);
                apdat_.DrawCar(g,cx,cy,(kit == null) ? new game.paint.PaintCar(cardata,3,-1,-1,false,0,0,0,0) : new game.paint.PaintCar(kit,3,0,0,0,0),0,-1);
                g.EndLocalCoordination();
                g.PopMatrix();
                g.SetColor(60,100,200);
                g.DrawString(LT("製造難度"),ls[7] - 10 - 15,lineY2,4);
                // The difficulty rank is drawn as a right-anchored sprite 10 pixels inside the
                // window's right edge.
                apdat_.resCom_.DrawSebAnchor(g,ls[7] - 10,lineY2 - 1,0x22,cardata.GetRank(),4);
                // value1_ == 1 opens a balloon with the feature's explanation, pointing at the
                // feature value.
                if (value1_ == 1) {
                    data.SkillData skill = apdat_.skillData_[cardata.feature_];
                    int balloonX = halfOfX3;
                    int textWidth = g.StringWidth(skill.explain_);
                    int val1 = halfOfX3 - (textWidth / 2);
                    // val2 is the left edge at which the text would end 30 pixels short of the
                    // game width. ClampMax combines it with val1, the position centred on the
                    // feature.
                    int val2 = (view_.GetGameWidth() - 30) - textWidth;
                    int windowX = main.AppData.ClampMax(val1,val2);
                    int windowY = featureY - 2;
                    apdat_.DrawFukidashiWindow2(g,windowX,windowY,textWidth,true,balloonX,skill.explain_,false);
                }
            } else {
                lineY2 = ls[6] + 8;
                top = lineY2;
                // The description page turns the localize setting off until PopLocalizeSetting
                // below, and it is drawn in an 8-point font nested inside the outer 10-point one.
                Font.PushLocalizeSetting(false);
                int textX = ls[9] + 8;
                int textY = lineY2 + 27;
                int lineW2 = ls[7] - 3 - textX;
                // The explanation box runs from 27 pixels below the header to 2 pixels above the
                // rule at lineH.
                int textH = (lineH - 2) - textY;
                g.PushFont(8);
                if (mode_ == 0) {
                    g.SetColor(60,100,200);
                    g.DrawString(LT("",nameText),ls[9] + 8,lineY2 + 1);
                    g.DrawString(LT("ﾎﾞﾃﾞｨｽﾀｲﾙ : <0>",cardata.GetBodyStyle().name_),ls[9] + 8,(lineY2 + 1) + 11);
                    TextLayout.Draw(g,cardata.GetExplain(),textX,textY,lineW2,textH,bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200),3,0x11);
                    game.paint.PaintCar paint;
                    if (kit != null) {
                        paint = new game.paint.PaintCar(cardata,4,kit.color_,kit.grade_,false,0,0,0,0);
                    } else {
                        paint = new game.paint.PaintCar(cardata,4,-1,-1,false,0,0,0,0);
                    }
                    game.paint.PaintChara paintcharacter = new game.paint.PaintChara();
                    // The preview car is driven by the first group's driver that exists. If no
                    // group has a driver, an empty PaintChara is used.
                    for (int i = 0; i < apdat_.groups_.Length; i++) {
                        int driverId = apdat_.groups_[i].GetDriverId();
                        if (driverId != -1) {
                            paintcharacter = new game.paint.PaintChara(apdat_.characters_[driverId],-1,-1,0,-1);
                            break;
                        }
                    }
                    int carX = ls[9] + 130;
                    // With a kit the preview is shifted 32 pixels (0x20) right.
                    if (kit != null) {
                        carX += 0x20;
                    }
                    apdat_.DrawCar(g,carX,lineY2 + 18,paint.SetLoop(loopCounter_),paintcharacter,0,-1);
                } else {
                    g.SetColor(60,100,200);
                    g.DrawString(LT("ｴﾝｼﾞﾝ  : <0>",drive.engine_),ls[9] + 8,lineY2 + 1);
                    g.DrawString(LT("ﾄﾞﾗｲﾌﾞ : <0>",drive.drive_),ls[9] + 8,(lineY2 + 1) + 11);
                    TextLayout.Draw(g,drive.explain_,textX,textY,lineW2,textH,bririlin.unity.ui.Graphics.GetColorOfRGB(60,100,200),3,0x11);
                }
                g.PopFont();
                Font.PopLocalizeSetting();
                // Brings top down to the content height of the spec page, so the next step applies
                // to both pages.
                top = top + 56;
            }

            top = top + 15;

            g.PopFont();
            // The option list is one item tall plus 12 pixels of padding, and it is drawn against
            // the window's bottom edge.
            int height = this.swipeBox_.ItemHeight + 12;

            // The clip keeps the swipe items inside the window body while they scroll;
            // CreateCarRender draws each item.
            g.PushClip(ls[9]+2,ls[6],ls[10]-5,ls[11]);
            // スクロール
            this.swipeBox_.Draw(g,ls[9] + 2,ls[8] - height,ls[10] - 5,height,CreateCarRender);
            g.PopClip();
        }
    }
}
