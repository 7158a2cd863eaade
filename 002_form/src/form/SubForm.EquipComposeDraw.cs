/*
 * Draws three SubForm screens: a head picker overlaid on the previous form, a parts-change window
 * that previews stat changes, and the animated compose-result window. The methods only paint and
 * register touch areas. They read state kept elsewhere on the form, such as car_, parts_, select_,
 * focus_, mode_, frame_, list1_, qlist1_ and objMan_. Only a few writes happen here: owner_.head_
 * is set while the picker is drawn, car_.parts_[arg1_] is swapped and then restored during the
 * stat preview, and switch1_ is set once the compose result has finished sliding in.
 */
using System;
using main;
using data;
using game;
using game.ui;
using game.paint;
using java.lang;
using java.net;
using bririlin.unity;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;
using bririlin.unity.graph;

namespace form
{
    public partial class SubForm : form.MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Paints the previous form as a backdrop, dims it, then draws the swipe box of heads with
        /// a scroll bar that fades out. The matching PushOrigin and PopOrigin wrap every step.
        /// </summary>
        private
            void TYPE_HEAD_SELECT_Draw(Graphics g)
        {
            g.PushOrigin(0, 0, false);

            // Touch registration is off while the form underneath paints, so its buttons get no
            // touch areas behind this overlay. It is turned back on before this form's own swipe
            // box registers anything.
            view_.SetTouchRegistEnable(false);
            // The form one index below this one is the backdrop. It must be a SubForm, or the cast
            // throws InvalidCastException.
            int cnt = formMan_.GetFormIndex(this);
            SubForm form = (SubForm)formMan_.GetForm(cnt - 1);
            // forceDraw_ is true only for this one Draw call and is reset straight after.
            form.forceDraw_ = true;
            form.Draw(g);
            form.forceDraw_ = false;
            view_.SetTouchRegistEnable(true);
            // Alpha 128 of 255 draws a roughly half-transparent black sheet over the whole game
            // area.
            g.SetColor(0, 0, 0, 128);
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

            // The box is the item height plus 100 px, centred on two thirds of the screen height.
            // For example, a 320 px screen and a 60 px item give h = 160 and cy = 213 - 80 = 133.
            int h = swipeBox_.ItemHeight + 100;
            int cy = (int)(view_.GetGameHeight() / 1.5f) - h / 2;
			swipeBox_.Draw(g, 0, cy, view_.GetGameWidth(), h, delegate (
				Graphics g2, int x, int y, int w, int h2
				, SwipeBox.SwipeItem item
			)
			{
				// The title sprite is drawn at half scale, so the matrix is popped before the
				// number and owner drawing.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				apdat_.resTitle_.DrawSeb(g, x, y, 15);
				g.PopMatrix();

				// Numbers shown to the player are one-based (item.Index + 1). The head itself is
				// taken from list1_ by item.index_.
				apdat_.DrawNumImage(g, 142, item.Index + 1, x + 39, y + 6, 0, 2);

				// owner_.head_ is overwritten for each item drawn, so DrawOwner shows that item's
				// head. After the box finishes, head_ holds whichever item was drawn last.
				owner_.head_ = list1_[item.index_];
				apdat_.DrawOwner(g,
					x + w / 2 - 2, y + h2,
					27, apdat_.GetBodyFrame(27, this.loopCounter_),
					owner_
				);
			});

            int cnt2 = swipeBox_.GetScrollValue();
            int vchg = swipeBox_.GetScrollLargeChange();
            int max = swipeBox_.GetScrollMaximum();

            // value1_ of 0 leaves a at 0, which hides the bar. Otherwise Graph.Easing maps value1_
            // - 20 on a 20-step range from 255 down to 0, so the bar fades as value1_ grows.
            int a = 0;
            if (value1_ > 0)
            {
                a = Graph.Easing(255, 0, 20, value1_ - 20, 0);
            }

			// The bar is drawn only when the content is longer than one page (max > vchg) and it
			// is not fully faded.
			if (max > vchg && a != 0)
            {
                g.PushRenderMode(Graphics.OP_ADD, a, 255-a);
                int cx = 0;
                int cy2 = cy + h / 2 + 35;

                int w = view_.GetGameWidth();
                apdat_.DrawSebRepeat(g, apdat_.resCom_, cx, cy2, 141, 0, w);

                // The thumb width is the visible share of the track. For example, vchg 3, max 12
                // and w 240 give blockw = 60.
                int blockw = (vchg * w) / max;
                // The scroll value is eased linearly onto 0 to w - blockw, so scrolling to max
                // puts the thumb flush against the right edge.
                int blockx = Graph.Easing(0, w - blockw, max, cnt2, 0);
                apdat_.DrawSebRepeat(g, apdat_.resCom_, blockx, cy2, 141, 1, blockw);

                g.PopRenderMode();
            }

            g.PopOrigin();
        }

        /// <summary>
        /// Draws the parts-change window: the car with its stats on top, a five-row scrolling list
        /// of candidate parts, details of the row under the cursor, and a help line. When focus_ is
        /// 1, the stats preview what the car would have with the cursor row equipped.
        /// </summary>
        private void TYPE_EQUIP_PARTS_Draw(Graphics g)
        {
            int cw = 218;
            int ch = 206;
            // DrawWindow returns the window geometry. Below, a[9] and a[7] serve as the inner left
            // and right edges, a[6] and a[8] as the top and bottom, and a[10] as the width.
            int[] a = DrawWindow(g, cw, ch, LT("パーツの変更"), 8, TYPE_TALENT_MENU, 21, 4);
            int cx = a[9] + 10;
            int cy = GetBoxHeaderY(a[6]);
            DataPack selpk = null;
            // An out-of-range select_ leaves selpk null, which hides the detail panel and shows
            // the default help text.
            if (0 <= select_ && select_ < ary1_.Size())
            {
                selpk = (DataPack)ary1_.ElementAt(select_);
            }
            {
                //マシンの能力値
                int x = a[9] + 34;
                int y = a[6] - 14;
                int speckDMode = 4;
                apdat_.DrawDuraCircle(g, x, y,
                    car_.durability_,
                    car_.GetSpeck(CarData.SPECK_DURABILITY, true, true),
                    1.0f);
                apdat_.DrawCar(g,
                    x, y,
                    new PaintCar(car_, speckDMode, 0, 0, 0).SetLoop(loopCounter_),
                    0, -1);
            }

            g.PushFont(8);

            // Six slots make a grid of two columns by three rows: i / 3 picks the column and i % 3
            // the row. The -1 entry leaves the middle of the second column empty.
            int[] speckTypes = new int[] { 1, 2, 3, 0, -1, 7 };
            for (int i = 0; i < speckTypes.Length; i++)
            {
                int speck = speckTypes[i]; if (speck == -1) { continue; }
                int y = a[6] - 35 + i % 3 * 12;
                int[] b = apdat_.GetEvenlyDivisionArea(a[9] + TYPE_COMPOSE_EXECUTE, a[7] - 10, 10, i / 3, 2, true);
                // The first column's value edge moves 5 px right and the second column's label
                // edge moves 5 px right, widening the gap between the columns.
                if (i / 3 == 0)
                {
                    b[1] += 5;
                }
                else
                {
                    b[0] += 5;
                }
                int col;
                int dra = car_.durability_;
                int col2 = Graphics.GetColorOfRGB(30, 30, 30);

                // pal is the stat with the parts actually equipped. col becomes the stat to
                // display, which is the previewed value when focus_ is 1.
                int pal = car_.GetSpeck2(speck, true, true);
                if (focus_ == 1)
                {
                    // For the preview, the cursor's part (null for the remove row) is put into
                    // slot arg1_ just long enough to read the stat. The slot is then set back to
                    // parts_. Leaving it out of that order would change the car's real equipment.
                    Parts parts = selpk == null ? null : selpk.Get<Parts>();

                    // Durability for the preview comes from GetEquipDurability, whose first
                    // element replaces the car's current durability in the display.
                    int[] reg_dra = car_.GetEquipDurability(arg1_, parts);
                    dra = reg_dra[0];
                    car_.parts_[arg1_] = parts;
                    col = car_.GetSpeck2(speck, true, true);//カーソルのあるパーツをそうびした状態
                    car_.parts_[arg1_] = parts_;

                    // For stat 7 the colours are reversed: a rise is drawn red and a fall blue.
                    // For every other stat a rise is blue and a fall is light red. No change keeps
                    // the dark grey.
                    if (speck == 7)
                    {
                        if (pal < col)
                        {
                            col2 = Graphics.GetColorOfRGB(255, 0, 0);
                        }
                        if (pal > col)
                        {
                            col2 = Graphics.GetColorOfRGB(60, 60, 255);
                        }
                    }
                    else
                    {
                        if (pal < col)
                        {
                            col2 = Graphics.GetColorOfRGB(0, 0, 255);//表示が変わった
                        }
                        if (pal > col)
                        {
                            col2 = Graphics.GetColorOfRGB(255, 60, 60);//表示が変わった
                        }
                    }
                }
                else
                {
                    col = car_.GetSpeck2(speck, true, true);
                }

                // Durability is shown as current over maximum, for example "80/120", using the
                // previewed values when focus_ is 1.
                if (speck == CarData.SPECK_DURABILITY)
                {
                    g.SetColor(60, 100, 200);
                    g.DrawText(LT("耐久"), b[0], y, 22, 0);

                    g.SetColor(col2);
                    g.SetColor(30, 30, 30);
                    g.DrawString(dra + "/" + col, b[1], y, 4);
                }
                else if (speck == 7)
                {
                    g.SetColor(col2);
                    g.DrawString(CarData.GetSpeckText(speck, col, false, true), b[1], y, 4);
                }
                else
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(CarData.SPECKNAMES2[speck], b[0], y);

                    g.SetColor(30, 30, 30);
                    g.DrawString(CarData.GetSpeckText(speck, col, false, true), b[1] - 16 - 1, y, 4);
                    // Only a non-zero change is printed. A positive dif gets an explicit "+" and a
                    // negative one already carries its minus sign. For example, pal 40 and col 45
                    // print "+5".
                    int dif = col - pal;
                    if (dif != 0)
                    {
                        g.SetColor(col2);
                        g.DrawString((dif > 0 ? "+" : string.Empty) + dif, b[1] - 16, y);
                    }
                }
            }

            g.PopFont();

            // Five rows are visible, and 131072 is the same base value that each row ORs into its
            // touch value below.
            DrawScroll(g, a, ary1_.Size(), 5, 0, 131072);

            cy = a[6] + 9;
            g.PushFont(10);
            for (int i = 0; i < 5; i++)
            {
                // Rows start at scrollValue_, and indices at or past the list size are skipped,
                // leaving their 20 px slots blank.
                int sc = scrollValue_ + i;
                if (sc >= ary1_.Size()) { continue; }
                DataPack datpk = (DataPack)ary1_.ElementAt(sc);
                Parts parts = datpk == null ? null : datpk.Get<Parts>();
                if (parts != null)
                {
                    apdat_.DrawIcon(g, a[9] + 10, cy - 3, parts, true, true, 50);
                }
                int x = a[9] + 10 + 20;
                // The part equipped now is marked by reference equality with parts_, whatever the
                // cursor position.
                if (parts_ != null && parts_ == parts)
                {
                    //選択フレーム
                    g.SetColor(AppData.COLOR_SELECTED);
                    g.FillRect(x - 1, cy - 2, a[7] - 10 - x + 2, 14);
                }
                int col = select_ == sc ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
                // An entry whose opt_[0] is 0 is drawn grey instead of the normal or cursor text
                // colour.
                if (datpk != null && datpk.opt_ != null && datpk.opt_[0] == 0)
                {
                    col = Graphics.GetColorOfRGB(128, 128, 128);
                }
                if (select_ == sc && focus_ == 1)
                {
                    // A cursor on the remove row starts its highlight at cx, left of the icon
                    // column, because that row has no icon.
                    int x2 = x;
                    if (parts == null)
                    {
                        x2 = cx;
                    }
                    g.SetColor(AppData.COLOR_SELECT_BG);
                    g.FillRect(x2 - 1, cy - 2, a[7] - 10 - x2 + 2, 14);
                }

                // A null entry stands for removing the part and is drawn as centred text.
                if (parts == null)
                {
                    g.SetColor(col);
                    g.DrawString(LT("[パーツを外す]"), a[9] + a[10] / 2, cy, 2);
                }
                else
                {
                    PartsData pdat = parts.GetData();

                    // mode_ 0 shows name, part type and fuel cost. Any other mode clips the name
                    // to 60 px and fills the right side with performance cells.
                    if (mode_ == 0)
                    {
                        g.SetColor(col);
                        GraphicsExtensions.DrawString(g, datpk, x, cy, 0);

                        g.SetColor(60, 100, 200);
                        g.DrawText(parts.GetPartsType().name_, a[7] - 70 - 21, cy, 42, 2);
                        
                        g.SetColor(col);
                        g.DrawString(apdat_.GetFuelText(parts.GetFuelCost(-1)), a[7] - 10, cy, 4);
                    }
                    else
                    {
                        g.PushClip(x, cy - 2, 60, 14);
                        g.SetColor(col);
                        GraphicsExtensions.DrawString(g, datpk, x, cy, 0);
                        g.PopClip();

                        int wid = TYPE_RESEARCH_GROUP;
                        int x2 = a[7] - 10 - wid;
                        // Cells are laid out right-aligned. The first x is moved left by one cell
                        // plus a 5 px gap for each step AppData.ClampMax allows, and the loop
                        // stops at the first cell DrawPartsPerfomanceInfo reports as not drawn.
                        x2 -= (wid + 5) * AppData.ClampMax(pdat.displayPerformances_.Length - 1, 1);
                        for (int n = 0; n < pdat.displayPerformances_.Length; n++)
                        {
                            //1個分のパーツの数字を出す処理
                            bool suc = DrawPartsPerfomanceInfo(g, x2, cy, wid, pdat.displayPerformances_[n], parts, null, 10);
                            if (suc == false) { break; }
                            x2 += wid + 5;
                        }
                    }
                    if (apdat_.CheckWorkEvolution(datpk))
                    {
                        apdat_.DrawWorkEvolutionMark(g, a[9] - 8, cy - 3, datpk, 0);
                    }
                }
                // The row index is ORed into the low bits of 131072 (bit 17), so the handler can
                // split the two parts apart while sc stays below 131072.
                surface.GameView.AddTouch(g, 11, x - 1, cy - 2, a[7] - 10 - x + 2, 14,
                    131072 | sc, TouchOption.Create(16).ExtendValues(1441793));
                cy += 20;
            }

            //4列目
            cy = a[8] - 19;
            g.SetColor(AppData.COLOR_RULED_LINE);
            g.DrawLine(a[9] + 2, cy, a[7] - 3, cy);//選択パーツ上

            //5列目
            cy += 4;

            if (selpk != null)
            {
                Parts parts = selpk.Get<Parts>();
                DrawPartsInfo(g, a[9] + 5, cy, a[10] - 10, parts, null, false, 10);
            }
            g.PopFont();

            cy = GetBoxFooterY(a[8]);

            {
                //説明
                if (selpk != null && focus_ == 1)
                {
                    // An owned part explains itself through Parts.GetExplain. Any other pack type
                    // is read as a PartsData and uses its explain_ field.
                    string str = selpk.type_ == DataPack.TYPE_PARTS ? selpk.Get<Parts>().GetExplain() : selpk.Get<PartsData>().explain_;
                    g.SetColor(60, 100, 200);
                    g.DrawString(str, 120, cy, 2);
                }
                else
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(LT("装着するパーツを選んでください"), 120, cy, 2);
                }
            }
        }

        /// <summary>
        /// Draws the compose result: a backdrop, the z-sorted animation objects, the stat panel,
        /// and in mode_ 5 the result text and an advance cursor. Each object type has its own
        /// effect, driven by its state and count.
        /// </summary>
        private void TYPE_COMPOSE_EXECUTE_Draw(Graphics g)
        {
            int cw = 206;
            int ch = 216;

            // With a part (parts_ set) the window is 42 px shorter, otherwise 20 px. For example,
            // ch is 174 for a part and 196 for a car.
            if (parts_ != null) ch -= 42; else ch -= 20;
            int[] a = DrawWindow(g, cw, ch, LT("合成実行"), 8, 8, 21, 4);
            int cy = GetBoxHeaderY(a[6]);

            int x = a[9] + 10;
            int y = a[6] + 5;
            int w = a[10] - 20 - 1;
            int h = 95;
            int y0 = y + 5;
            // y1 is the ground line of the stage, taken from the height of backdrop frame 1 minus
            // 14. value2_ of 1 raises it 10 px, and in mode_ 0 it eases from 10 px up back to rest
            // over the first 10 frames.
            int y1 = y0 + resEvents_[2].seb[1].GetBoundingRect()[3] - 14;
            if (value2_ == 1)
            {
                y1 -= 10;
            }
            if (mode_ == 0)
            {
                y1 += Graph.Easing(-10, 0, 10, frame_, 0);
            }

            resEvents_[2].DrawSebAnchor(g, x + w / 2, y, 0, 2, 2);
            resEvents_[2].DrawSebAnchor(g, x + w / 2, y0, 1, 0, 2);

            // Objects are sorted by depth before the loop, so later items paint over earlier ones.
            objMan_.ZSort();

            foreach (MyObject obj in objMan_.list_)
            {
                if (obj.kill == true) { continue; }
                if (obj.seb != null)
                {
                    // A sprite object stays hidden while its frame or count is negative, which
                    // lets it wait before it appears.
                    if (obj.seb != null && obj.frame >= 0 && obj.count >= 0)
                    {
                        obj.seb.DrawFrame(g, (int)obj.x, (int)obj.y - (int)obj.h + y1, obj.seb.GetManager().img, obj.frame, -1);
                    }
                }
                else if (obj.type == 0)
                {
                    DataPack datpk = obj.data;
                    int n = 0;

                    bool flag = false;
                    // In state 1 the first four counts jolt the sprite by 1, 2, 2, 1 px. A white
                    // colour blend fades over the first 10 counts and is popped after drawing.
                    if (obj.state == 1)
                    {
                        if (obj.count < 10)
                        {
                            if (obj.count == 0 || obj.count == 3) { n = 1; }//ガクッの代用
                            if (obj.count == 1 || obj.count == 2) { n = 2; }//ガクッの代用
                            int chg = Graph.Easing(255, 0, 5, obj.count, -80);
                            g.PushBlendMode(Graphics.BLEND_COLOR, 255, 255, 255, chg);
                            flag = true;
                        }
                    }

                    if (datpk.type_ == DataPack.TYPE_CAR)
                    {
                        Car car = datpk.Get<Car>();
                        apdat_.DrawCar(g,
                            (int)obj.x, (int)obj.y + y1 - (int)obj.h,
                            new PaintCar(car, 1, 0, 0, n),
                            0, -1
                        );
                    }
                    else
                    {
                        Parts parts = datpk.Get<Parts>();

                        // The shadow is drawn on the ground line y1. The part itself is lifted by
                        // obj.h and nudged down by the jolt n.
                        apdat_.DrawPartsShadow(g, (int)obj.x, (int)obj.y + y1, parts, 100, true, -1);
                        apdat_.DrawParts(g,
                            (int)obj.x, (int)obj.y + y1 - (int)obj.h + n,
                            parts, 100, apdat_.GetDrawParts(false, false, true, true, true), true, false);
                    }

                    if (flag)
                    {
                        g.PopBlendMode();
                    }
                }
                else
                if (obj.type == 1)
                {
                    DataPack datpk = obj.data;
                    int sx = 120, sy = y1 - 16;
                    float scale1 = 1.0f, scale2 = 0.0f;
                    int alpha = 0;

                    // In state 1 the icon's distance from the centre grows from 30 to 50 and it
                    // fades in over 4 counts.
                    if (obj.state == 1)
                    {
                        scale2 = Graph.Easing(30, 50, 4, obj.count, 80);
                        alpha = Graph.Easing(0, 255, 4, obj.count, 80);
                    }
                    else
                    if (obj.state == 2)
                    {
                        scale2 = Graph.Easing(50, 0, 5, obj.count - 2, -80);
                        // Adding 1000 to alpha picks the blend mode: alpha / 1000 chooses additive
                        // (0) or white colour blend (1), and alpha % 1000 is the strength. For
                        // example, 1128 gives colour blend at 128.
                        alpha = 1000 + Graph.Easing(0, 255, 5, obj.count, 80);
                        scale1 = Graph.Easing(scale1, 0.3f, 5, obj.count - 2, -80);
                        // In state 2 the icon is hidden once count - 2 passes 5, after it has
                        // shrunk back toward the centre.
                        if (obj.count - 2 > 5)
                        {
                            alpha = 0;
                        }
                    }
                    if (alpha > 0)
                    {
                        // The icon orbits the point (120, y1 - 16). Sin of the angle moves it
                        // across, and minus cos moves it up, so angle 0 places it straight above
                        // the centre.
                        sx = (int)(sx + FastMath.Sin(obj.angle) * scale2);
                        sy = (int)(sy - FastMath.Cos(obj.angle) * scale2);

                        int render = alpha / 1000;
                        alpha = alpha % 1000;

                        if (render == 0)
                        {
                            g.PushRenderMode(Graphics.OP_ADD, alpha, 255 - alpha);
                        }
                        else
                        if (render == 1)
                        {
                            g.PushBlendMode(Graphics.BLEND_COLOR, 255, 255, 255, alpha);
                        }

                        // The glow sprite is drawn at two thirds of the icon scale, first behind
                        // the icon and again additively at 64/191 on top of it.
                        Matrix matrix = Matrix.Scale(scale1 *0.67f, scale1 *0.67f);
                        g.PushMatrix(matrix);
                            apdat_.resGame_.DrawSeb(g, sx, sy, 39);
                        g.PopMatrix();

                        g.PushMatrix(Matrix.Scale(scale1, scale1));
                            // The icon is shifted by -8, -8 inside the scale, which appears to
                            // centre a 16 px icon on sx, sy. Pack types other than the four listed
                            // draw only the glow.
                            g.PushMatrix(Matrix.Translate(-8, -8));
                                if (datpk.type_ == DataPack.TYPE_CAR)
                                {
                                    apdat_.DrawIcon(g, sx, sy, datpk.Get<Car>(), false);
                                }
                                else
                                if (datpk.type_ == DataPack.TYPE_CARKIT)
                                {
                                    apdat_.DrawIcon(g, sx, sy, datpk.Get<CarKit>(), false);
                                }
                                else
                                if (datpk.type_ == DataPack.TYPE_PARTS)
                                {
                                    apdat_.DrawIcon(g, sx, sy, datpk.Get<Parts>(), false, false, 50);
                                }
                                else
                                if (datpk.type_ == DataPack.TYPE_ITEM_DATA)
                                {
                                    apdat_.DrawIcon(g, sx, sy, datpk.Get<ItemData>(), false, false);
                                }
                            g.PopMatrix();
                        g.PopMatrix();

                        g.SetRenderMode(Graphics.OP_ADD, 64, 191);
                        g.PushMatrix(matrix);
                            apdat_.resGame_.DrawSeb(g, sx, sy, 39);
                        g.PopMatrix();
                        g.SetRenderMode();

                        // The mode pushed above is popped by the same render value, keeping the
                        // push and pop counts equal.
                        if (render == 0)
                        {
                            g.PopRenderMode();
                        }
                        else
                        if (render == 1)
                        {
                            g.PopBlendMode();
                        }
                    }
                }
                else if (obj.type == 2)
                {
                    int margin = 2;
                    // The label and number are centred on x = 120 by adding the label width, the
                    // margin and one digit width per figure. For example, label 30, margin 2,
                    // digit 8 and list1_[0] = 150 give 56, so x2 = 92.
                    int w2 = apdat_.resCom_.seb[79].GetBoundingRect()[2] + margin + apdat_.resCom_.seb[21].GetBoundingRect()[2] * Util.GetNumFigures(list1_[0]);
                    int x2 = 120 - w2 / 2;
                    int y2 = Graph.Easing(y1 - 30, y1 - 55, 5, obj.count, 80);
                    apdat_.resCom_.DrawSeb(g, x2, y2 + 1, 79, 0);
                    x2 += apdat_.resCom_.seb[79].GetBoundingRect()[2] + margin;
                    apdat_.DrawNumImage(g, 173, list1_[0], x2, y2, 0, 0);

                    // value1_ of 1 adds a flash sprite 4 counts later. It fades from white over 5
                    // counts, then pulses on a 20-count cycle, while its scale drops from 2.0 to
                    // 0.95 and is forced to 1.0 at count 6.
                    if (value1_ == 1)
                    {
                        int cnt = obj.count - 4;
                        if (cnt >= 0)
                        {
                            int chg = Graph.Easing(255, 0, 5, cnt, -80);
                            if (cnt >= 5) { chg = Util.Easing2(0, 128, 20, (cnt - 5) % 20, 0); }
                            g.PushBlendMode(Graphics.BLEND_COLOR, 255, 255, 255, chg);
                            float scale = Graph.Easing(2.0f, 0.95f, 5, cnt, 80);
                            if(cnt == 6) {scale = 1.0f;}
                            g.PushMatrix(Matrix.Scale(scale, scale));
                            apdat_.resGame_.DrawSebAnchor(g, 120, y1 - 41, 40, 0, 2);
                            g.PopMatrix();
                            g.PopBlendMode();
                        }
                    }
                }
                else if (obj.type == 3)
                {
                    // The level, experience and rarity come from car_ when it is set and from
                    // parts_ otherwise, so one of them must be non-null.
                    int level = car_ != null ? car_.level_ : parts_.level_;
                    int exp = car_ != null ? car_.exp_ : parts_.exp_;
                    int expnext = car_ != null ? car_.GetNextExp() : parts_.GetNextExp();
                    int rare = car_ != null ? car_.GetRare() : parts_.GetRare();

                    int x2 = x + 1, y2 = y + h - 3;
                    apdat_.DrawSebLevel(g, x2, y2, rare, 64);

                    x2 = x + 18;
                    apdat_.DrawLevel(g, x2, y2, car_, (CarKit)null, parts_, level, false, TYPE_SPONSOR_PAY);

                    x2 = x + 60;
                    apdat_.resCom_.DrawSebAnchor(g, x2 - 1, y2, 79, 0, 68);
                    apdat_.DrawSebGauge(g, x2, y2 - 9, x + w - 1 - x2, 65, exp, expnext, 0, 3);
                }
                else if (obj.type == 4)
                {
                    // The sprite rises 1 px per count and stays at full additive strength until
                    // count 15, then fades over the next 5.
                    int alpha = Graph.Easing(255, 0, 5, obj.count - 15, 0);
                    g.SetRenderMode(Graphics.OP_ADD, alpha, 255 - alpha);
                    g.PushMatrix(Matrix.Scale(0.67f, 0.67f));
                    apdat_.resCom_.DrawSeb(g, 120, y1 - 16 - obj.count, TYPE_MEMBERLIST);
                    g.PopMatrix();
                    g.SetRenderMode();
                }
            }
            
            if (mode_ == 0)
            {
                // In mode_ 0 a black cover over the stage fades from opaque to clear over 10
                // frames.
                int alpha = Graph.Easing(255, 0, 10, frame_, 0);
                g.SetColor(0, 0, 0, alpha);
                g.FillRect(x, y, w, h);
            }
            
            cy = y + h + 8;
            //ステータス
            {
                // A car shows its main stats in two columns with rows 21 px apart. A part shows
                // its displayed performances on one row.
                if (car_ != null)
                {
                    for (int n = 0; n < CarData.MAINSPECKS.Length; n++)
                    {
                        int speck = CarData.MAINSPECKS[n];
                        int[] b = apdat_.GetEvenlyDivisionArea(a[9] + 10, a[7] - 10, 10, n % 2, 2, true);
                        int cy3 = cy + n / 2 * 21;
                        g.SetColor(30, 30, 30);
                        apdat_.DrawNumImage(g, 24, car_.GetSpeck(speck, true, true), b[1] - 30, cy3+1, 0, 4);

                        // A non-zero bonus in qlist1_[id][1] is printed as "+n" in blue. It slides
                        // in from 5 px to the left as qlist1_[id][2] moves over 3 steps.
                        if (qlist1_[speck][1] != 0)
                        {
                            g.SetColor(0, 0, 255);
                            g.DrawString("+" + qlist1_[speck][1], b[1] - 30 + 2 + Graph.Easing(-5, 0, 3, qlist1_[speck][2], 80), cy3);
                        }

                        g.SetColor(60, 100, 200);
                        g.DrawString(CarData.SPECKNAMES[speck], b[0], cy3);
                    }
                }
                else
                {
                    PartsData pdat = parts_.GetData();
                    for (int n = 0; n < pdat.displayPerformances_.Length; n++)
                    {
                        int col2 = pdat.performance_[pdat.displayPerformances_[n]][0];
                        int[] b = apdat_.GetEvenlyDivisionArea(a[9] + 10, a[7] - 10, 10, n % 2, 2, true);

                        int cy3 = cy;
                        // Performance ids 12 to 15 get a full-column cell from
                        // DrawPartsPerfomanceInfo, and no further performances are drawn after
                        // one.
                        if (col2 == 12 || col2 == 13 || col2 == 15 || col2 == 14)
                        {
                            DrawPartsPerfomanceInfo(g, b[0], cy3, b[1] - b[0], pdat.displayPerformances_[n], parts_, null, 10);
                            break;
                        }
                        else
                        {
                            int limXadd = 0;

                            // A translated name longer than three characters moves the value 10 px
                            // right so that the two do not overlap.
                            if (Language.TranslateText(PartsData.PERNAMES[col2], true).Length > 3) limXadd = 10;

                            g.SetColor(30, 30, 30);

                            // A negative performance is drawn as its absolute value through the
                            // DrawNumImage overload that takes a prefix string and image 25.
                            if (parts_.GetPerformance(col2) >= 0) {
                                apdat_.DrawNumImage(g, 24, parts_.GetPerformance(col2), b[1] - 30 + limXadd, cy3 + 1, 0, 4);
                            }
                            else
                            {
                                apdat_.DrawNumImage(g, 25, ";", System.Math.Abs(parts_.GetPerformance(col2)), string.Empty, b[1] - 30 + limXadd, cy3 + 1, 0, 4);
                            }

                            if (qlist1_[col2][1] != 0)
                            {
                                g.SetColor(0, 0, 255);
                                g.DrawString("+" + qlist1_[col2][1], b[1] - 30 + 2 + Graph.Easing(-5, 0, 3, qlist1_[col2][2], 80) + limXadd, cy3);
                            }

                            g.SetColor(60, 100, 200);
                            g.DrawString(PartsData.PERNAMES[col2], b[0], cy3);
                        }
                    }
                }
            }

            cy = GetBoxFooterY(a[8]);

            if (mode_ == 5)
            {
                g.PushClip(0, cy, 240, 12);
                g.SetColor(30, 30, 30);
                // The result text slides up 2 px per frame from 14 px below its line and settles
                // at frame 7, clipped to a 12 px strip.
                g.DrawString2(text_, 120, cy + AppData.ClampMin(14 - frame_ * 2, 0), 2);
                g.PopClip();

                // From frame 8 on, the advance cursor is drawn at the bottom right, touch 2 is
                // registered, and switch1_ is set on every frame that passes this check.
                if (frame_ >= 8)
                {
                    apdat_.resCom_.seb[4].Frame();
                    apdat_.resCom_.seb[4].Draw(g, a[7] - 5, a[2] - 5, apdat_.resCom_.img, -1);
                    surface.GameView.AddTouch(2);
                    switch1_ = true;
                }
            }
        }
    }
}
