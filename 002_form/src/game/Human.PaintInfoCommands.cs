/*
 * Builds a Human's per-frame draw list and manages its queue of script commands. UpdatePaintInfo
 * fills paintInfo_ from row 0, the base sprite. It adds effect rows, mostly by copying row 0 and
 * changing kind, depth, seb, frame and position, and stores the row count in paintNum_.
 * GetBoundingRect reads row 0 back and returns null when paintNum_ is 0, so it depends on an
 * earlier UpdatePaintInfo that produced rows. The AddCommand* helpers encode each command as an
 * int array whose first element is its id, and queue it through AddCommand; UpdatePaintInfo reads
 * the head of that queue to pick poses.
 */
namespace game {
    using form;
    using main;
    using game.map;
    using data;
    using bririlin.unity.ui;
    using bririlin.unity.m3d4.util3d;
    using bririlin.unity.math;
    using java.lang;
    using bririlin.unity.graph;
    using bririlin.unity.util;
    
    public partial class Human : dalviren.bsp.IBspObject {
        /// <summary>
        /// Returns car's movingPosition_ minus this one's, wrapped into the range of half a lap
        /// either way, so a positive result means car is further along after wrapping. Example with
        /// totalDistance_ 1000: this at 950 and car at 50 give -900, which is below -500, so 1000
        /// is added and the result is 100.
        /// </summary>
        public float GetDistDifference(Human car) {
            float a = this.movingPosition_;
            float b = car.movingPosition_;
            float c = (b - a);
            
            // 走行距離の差は、トータルの距離の半分を超えたら逆に回ると考える
            if ((c > (apdat_.mapRace_.totalDistance_ / 2f))) {
                // Example with totalDistance_ 1000: this at 50 and car at 950 give 900, which is
                // above 500, so the result becomes -100. Each side applies its correction once.
                c = (c - apdat_.mapRace_.totalDistance_);
            }
            
            if ((c < (-apdat_.mapRace_.totalDistance_ / 2f))) {
                c = (c + apdat_.mapRace_.totalDistance_);
            }
            
            return c;
        }
        
        /// <summary>
        /// Picks the resource set and seb from row 0's kind and passes row 0's screen position
        /// ([5], [6]) to apdat_.GetBRectSeb. Callers must handle null when nothing is drawn.
        /// </summary>
        public int[] GetBoundingRect() {
            // たまにpaintNumが0のときここを読んじゃうことがあるので回避
            if ((this.paintNum_ <= 0)) {
                return null;
            }
            
            bririlin.unity.ui.ResourceManager a = null;
            int b = this.paintInfo_[0][0];
            int[] c = null;
            // For kind 2, row 0's seb [3] and frame [4] are ignored. The car data's sebId_ picks
            // the seb from GetResource, and GetDirect() is passed where the other kinds pass the
            // frame.
            if ((b == 2)) {
                data.CarData d = this.GetCarData();
                a = this.GetResource();
                return apdat_.GetBRectSeb(a.seb[d.sebId_], this.paintInfo_[0][5], this.paintInfo_[0][6], this.GetDirect());
            } 
            
            // Kinds 6 and 4 use the common and race resources. Every other kind, including the
            // body kinds 1 and 5, reads resBody_ with row 0's seb [3] and frame [4].
            if ((b == 6)) {
                a = apdat_.resCom_;
            } else {
                if ((b == 4)) {
                    a = apdat_.resRace_;
                } else {
                    a = apdat_.resBody_;
                }
            }
            
            c = apdat_.GetBRectSeb(a.seb[this.paintInfo_[0][3]], this.paintInfo_[0][5], this.paintInfo_[0][6], this.paintInfo_[0][4]);
            
            return c;
        }
        
        // 所属するリソースを取得する
        public bririlin.unity.ui.ResourceManager GetResource() {
            // type_ 1 is the only type mapped to the vehicle resources. Types 0, 2, 4 and any
            // other value fall through to resBody_.
            if ((this.type_ == 1)) {
                return apdat_.resVehicle_;
            }
            
            return apdat_.resBody_;
        }
        
        /// <summary>
        /// Recomputes every draw row for this frame. offsetX and offsetY are added to screen
        /// positions, and the head coordinates subtract them again. Type 2 with an empty queue or a
        /// construction command at its head is hidden at once (paintNum_ 0). Other types fill row 0
        /// with defaults, then apply type-specific changes.
        /// </summary>
        public void UpdatePaintInfo(int offsetX, int offsetY) {
            if ((this.type_ == 2)) {
                int a = this.GetFirstScriptId();
                if (((a == -1) 
                            || (a == SCR_CONSTRUCTION))) {
                    this.paintNum_ = 0;
                    return;
                }
            }
            
            // b is the next free row and ends as paintNum_. It starts at 1 because row 0 is
            // already claimed; only the destroy branch restarts it at 0 and overwrites row 0.
            int b = 1;
            this.paintCalcOffsetX_ = offsetX;
            this.paintCalcOffsetY_ = offsetY;
            int c = this.drawX_;
            int d = this.drawY_;
            // e is the sprite's top, drawY_ minus its height. It is used both for the screen y and
            // for the map chip lookup below.
            int e = (d - this.GetHeight());
            // f and g refer to the same row-0 array, so every write through g is visible through
            // f. That is why the head lookup at the end reads the final seb and frame.
            int[] f = this.paintInfo_[0];
            int[] g = this.paintInfo_[0];
            g[1] = -1;
            g[5] = (c + offsetX);
            g[6] = (e + offsetY);
            g[0] = 1;
            // Depth grows 500 per pixel of screen y plus the integer part of GetH(). Example: a
            // top of 100 and a height of 4.7 give (100 + 4) * 500 = 52000. Effect rows offset by
            // ±500 move a full pixel step, while offsets like -2, +3 or +100 stay within one.
            g[2] = ((e + offsetY) 
                        + ((int)(this.GetH()))) * 500;
            // Defaults: seb 1, frame taken from frame_, [1] and [8] set to -1 (no linked id and no
            // range), and full opacity 255. The type branches below override seb and frame.
            g[3] = 1;
            g[4] = this.frame_;
            g[8] = -1;
            g[9] = 255;
            
            // A car in state 3 draws 4 pixels higher.
            if (((this.car_ != null) 
                        && (this.car_.state_ == 3))) {
                g[6] = (g[6] - 4);
            }
            
            // Packs the map chip indices into one int with X above bit 20 and Y above bit 10.
            // Example: Xi 3 and Yi 5 give 3145728 | 5120 = 3150848. Without a race map, the chip
            // comes from mapFactory_.
            if ((apdat_.mapRace_ != null)) {
                MapChip h = apdat_.mapRace_.GetMapChip(c, e, false);
                g[SCR_HEAL] = ((h.GetXi() << 20) 
                                | (h.GetYi() << 10));
            } else {
                MapChip i = apdat_.mapFactory_.GetMapChip(c, e, false);
                g[SCR_HEAL] = ((i.GetXi() << 20) 
                                | (i.GetYi() << 10));
            }
            
            // paintInfo_の記述の形式は以下の通りとする
            // [0]:0=非表示
            // [0]:1=背景表示
            // [0]:2=車表示
            // [0]:3=1カット(乗り物位置検索用)
            // [0]:4=1カット(探索モードの地上絵描画)
            // [0]:5=体表示
            // [0]:6=地上絵
            // [1]:ひもづけしたデータのId (時限爆弾が関係者用のsebを読み込むように指定する)
            // [2]:奥行き(x * 10000 | y) / yは反転させる
            // [3]:Seb番号
            // [4]:FrameNo
            // [5]:x座標
            // [6]:y座標
            // [7]:proxyとなっている実体
            // [8]:Range (start * 65536 + length)  -1は表示指定なし
            // [9]:透過度(0~255)
            // [10]:mapPanel:固定値(設定しません)
            // [11]:マップ座標。Xが10ビット、Yが10ビット
            if ((this.type_ == 1)) {
                data.CarData j = this.GetCarData();
                // belong_ -1 means no group, so k is null and the hide rule below cannot apply.
                Group k = ((this.belong_ == -1) ? null : apdat_.groups_[this.belong_]);
                // Outside a race, the vehicle is hidden while its group's mecWork_ is 1 and
                // mecTime_ has not reached mecMaxTime_, unless the car is in state 3.
                if ((((apdat_.mapRace_ == null) 
                            && (k != null))
                            && ((k.mecWork_ == 1) 
                            && ((k.mecMaxTime_ > k.mecTime_) 
                            && (this.car_.state_ != 3))))) {
                    this.paintNum_ = 0;
                    return;
                }

                if ((this.state_ == 4)) {
                    this.paintNum_ = 0;
                    return;
                }

                // Destroyed vehicles drop the normal sprite. b resets to 0, so the wreck rows
                // overwrite row 0 and keep its base depth and position.
                if ((this.destroy_ == true)) {
                    b = 0;
                    
                    // The first wreck row (common seb 55, frame 0) appears once destroyFrame_
                    // reaches 8, that is 8 / 2 = 4.
                    if (((this.destroyFrame_ / 2) >= 4)) {
                        this.paintInfo_[b][0] = 6;
                        this.paintInfo_[b][3] = 55;
                        this.paintInfo_[b][4] = 0;
                        this.paintInfo_[b][SCR_HEAL] = g[SCR_HEAL];
                        b++;
                    }
                    
                    // The explosion (common seb 54) plays one frame every 2 destroyFrame_ ticks
                    // until its frames run out. Example: destroyFrame_ 10 shows frame 5 after the
                    // seb 55 row. When both tests fail, paintNum_ ends at 0 and GetBoundingRect
                    // returns null.
                    if (((this.destroyFrame_ / 2) 
                                < apdat_.resCom_.seb[54].GetMaxFrame())) {
                        // When b is still 0, row 0 is reused in place and needs no copy.
                        if ((b > 0)) {
                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                        }
                        
                        this.paintInfo_[b][0] = 6;
                        this.paintInfo_[b][3] = 54;
                        this.paintInfo_[b][4] = (this.destroyFrame_ / 2);
                        // The +100 depth is smaller than one 500 pixel step, so this row sorts
                        // next to the wreck row without crossing rows one pixel away.
                        this.paintInfo_[b][2] = (this.paintInfo_[b][2] + 100);
                        this.paintInfo_[b][6] = (this.paintInfo_[b][6] - SCR_STUDY);
                        this.paintInfo_[b][SCR_HEAL] = g[SCR_HEAL];
                        b++;
                    }
                } else {
                    // ライディングは2カットに設定
                    g[0] = 2;

                    // ボスマイロ、地上は4カット
                    if (this.car_ != null && this.car_.GetData().id_ == 53) {
                        // Only for vehicle data id 53. The seb 77 frame comes from Graph.Easing
                        // over nitroPower_ with bounds 0 and the last frame. During the first 20
                        // nitro frames it is instead nitroFrame_ / 2, clamped to the last frame;
                        // for example, nitroFrame_ 7 gives frame 3.
                        if (CheckNitro() || this.cattleMutilation_ > 0) {
                            bool isNitroLoop = true;
                            int swriteNumber = Graph.Easing(0, apdat_.resRace_.seb[77].GetMaxFrame() - 1, 100,
                                                             this.nitroPower_, 0);
                            
                            if (this.nitroFrame_ < 20) {
                                swriteNumber = AppData.ClampMax((this.nitroFrame_ / 2), apdat_.resRace_.seb[77].GetMaxFrame() - 1);
                            }
                            
                            // cattleMutilation_ replaces the nitro frame. When Graph.Easing yields
                            // -1, the seb 77 loop row is dropped. From 35 on, common seb 83 plays
                            // frame cattleMutilation_ - 35 until its frames run out; for example,
                            // 40 gives frame 5, drawn 500 deeper than base.
                            if (this.cattleMutilation_ > 0) {
                                swriteNumber = Graph.Easing(apdat_.resRace_.seb[77].GetMaxFrame() - 1,
                                                             -1, 5, this.cattleMutilation_ - 35, 0);
                                if (swriteNumber == -1) {
                                    isNitroLoop = false;
                                }
                                if (this.cattleMutilation_ >= 35) {
                                    swriteNumber = this.cattleMutilation_ - 35;
                                    if (swriteNumber < apdat_.resCom_.seb[83].GetMaxFrame()) {
                                        JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                                        this.paintInfo_[b][0] = 6;
                                        this.paintInfo_[b][2] = (g[2] + 500);
                                        this.paintInfo_[b][3] = 83;
                                        this.paintInfo_[b][4] = this.cattleMutilation_ - 35;
                                        this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH())));
                                        b++;
                                    }
                                }
                            }

                            // The loop row is placed 500 below base depth and raised by the
                            // height.
                            if (isNitroLoop) {
                                JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                                this.paintInfo_[b][0] = 4;
                                this.paintInfo_[b][2] = (g[2] - 500);
                                this.paintInfo_[b][3] = 77;
                                this.paintInfo_[b][4] = swriteNumber;
                                this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH())));
                                b++;
                            }
                        }
                    }

                    // ターボをかけている時は下に表示しなくてはならない
                    if (((this.turboFrame_ > 0) 
                                || (this.CheckAura() == true)) 
                                || (this.CheckAdrenerigicBoost() == true) || (this.nitroPower_ > 0) || (this.rocketFrame_ > 0)) {
                        JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                        this.paintInfo_[b][0] = 4;
                        // For directions 2 through 4, the boost row sits 2 below the base depth;
                        // for other directions it sits 3 above.
                        if (((2 <= this.GetDirect()) 
                                    && (this.GetDirect() <= 4))) {
                            this.paintInfo_[b][2] = (g[2] - 2);
                        } else {
                            this.paintInfo_[b][2] = (g[2] + 3);
                        }

                        // Nitro rows use kind 23. Slot [3] packs two shorts: the direction
                        // vector's angle (with y negated) minus 180, and nitroBoostRotate_
                        // relative to that angle. The frame alternates 0/1 with nitroFrame_
                        // parity. Position and depth add the boost position, with its third
                        // component scaled to 500 per step.
                        if (this.nitroPower_ > 0)
                        {
                            int boostDir = GetDirect();
                            int[] boostPos = apdat_.GetBoostPosition(this.car_.GetData(), boostDir);
                            int verticalAngle = (int)(BririlinMath.VecToAngle(AppData.ROTATE8VECTOR[boostDir][0], -AppData.ROTATE8VECTOR[boostDir][1])) - 180;
                            this.paintInfo_[b][0] = 23;
                            this.paintInfo_[b][3] = BitUtil.Join((short)(verticalAngle), (short)(this.nitroBoostRotate_ - verticalAngle));
                            this.paintInfo_[b][4] = (this.nitroFrame_ % 2);
                            this.paintInfo_[b][5] += boostPos[0];
                            this.paintInfo_[b][6] += boostPos[1] - (int)GetH();
                            this.paintInfo_[b][2] += boostPos[2] * 500;
                            this.paintInfo_[b][SCR_HEAL] = -1;
                        }
                        else
                        {
                            // Without nitro, each direction owns four frames starting at direction
                            // * 4. The cases below add 0 to 3 to that base, and the position is
                            // reset from row 0 plus the boost offset.
                            int boostDir = GetDirect();
                            int[] boostPos = apdat_.GetBoostPosition(this.car_.GetData(), boostDir);
                            this.paintInfo_[b][3] = ((this.nitroPower_ > 0) ? 22 : SCR_HEAP_UP);
                            this.paintInfo_[b][4] = (this.GetDirect() * 4);
                            this.paintInfo_[b][5] = (g[5] + boostPos[0]);
                            this.paintInfo_[b][6] = (g[6] + boostPos[1] - (int)this.GetH());
                            this.paintInfo_[b][SCR_HEAL] = -1;

                            if (CheckAura() == true || this.CheckAdrenerigicBoost() == true) {
                                // escapeBoost_ takes priority over adrenergicBoost_, which takes
                                // priority over auraFrame_. A frame of 1 or less adds 0, 2 adds 1,
                                // and from 3 on the offset alternates 2 and 3; for example, frame
                                // 5 adds 2 + 1 = 3.
                                int frame = auraFrame_ - 1;
                                if (this.adrenergicBoost_ > 0) {
                                    frame = this.adrenergicBoost_ - 1;
                                }

                                if (this.escapeBoost_ > 0)
                                {
                                    frame = this.escapeBoost_ - 1;
                                }
                                
                                if ((frame <= 1)) {
                                    ref int lc = ref this.paintInfo_[b][4];
                                    lc = lc;
                                }
                                else if (frame <= 2) {
                                    this.paintInfo_[b][4] = (this.paintInfo_[b][4] + 1);
                                }
                                else {
                                    this.paintInfo_[b][4] = (this.paintInfo_[b][4] + (2 + (frame % 2)));
                                }
                            }
                            else {
                                // turboFrame_ takes priority over rocketFrame_. The first two
                                // counts add 0 and then 1. After that, a low ratio alternates
                                // offsets 0 and 3, and a higher ratio alternates 2 and 3; for
                                // example, turboRatio_ 20 with frameNoLoop 5 adds 3.
                                int frame = this.turboFrame_ > 0 ? this.turboFrame_ : this.rocketFrame_;
                                int frameNoLoop = (frame - 1);
                                if ((frameNoLoop <= 1)) {
                                    ref int lt = ref this.paintInfo_[b][4];
                                    lt = lt;
                                }
                                else if ((frameNoLoop <= 2)) {
                                    this.paintInfo_[b][4] = (this.paintInfo_[b][4] + 1);
                                }
                                else if (this.turboFrame_ > 0) {
                                    if ((this.turboRatio_ < 30)) {
                                        this.paintInfo_[b][4] = (this.paintInfo_[b][4] + ((frameNoLoop % 2) * 3));
                                    }
                                    else {
                                        this.paintInfo_[b][4] = (this.paintInfo_[b][4] + (2 + (frameNoLoop % 2)));
                                    }
                                }
                                else if ((this.rocketRatio_ < SCR_HEAP_UP)) {
                                    this.paintInfo_[b][4] = (this.paintInfo_[b][4] + ((frameNoLoop % 2) * 3));
                                }
                                else {
                                    this.paintInfo_[b][4] = (this.paintInfo_[b][4] + (2 + (frameNoLoop % 2)));
                                }
                            }
                        }

                        b++;
                    }
                    
                    // OUBLIETTEのエフェクト
                    if ((this.aubFrame_ > 0)) {
                        // Integer division truncates toward zero, so aubFrame_ 1 and 2 both give l
                        // = 0, and l rises by one every two ticks.
                        int l = ((this.aubFrame_ - 2) / 2);
                        if (((0 <= l) 
                                    && (l < apdat_.resRace_.seb[42].GetMaxFrame()))) {
                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                            this.paintInfo_[b][0] = 4;
                            this.paintInfo_[b][2] = (g[2] + 500);
                            this.paintInfo_[b][3] = 42;
                            this.paintInfo_[b][4] = l;
                            this.paintInfo_[b][6] = (this.paintInfo_[b][6] - (SCR_STUDY + (int)this.GetH()));
                            b++;
                        }
                        
                        // From l = 3, a second row loops race seb 43 from frame 0, drawn
                        // SCR_HEAP_UP behind the first. Its alpha comes from Graph.Easing between
                        // 255 and 0, driven by aubFrame_ - (aubFrameLength_ - SCR_HEAP_UP), the
                        // count of ticks from that point near the end of aubFrameLength_.
                        if ((3 <= l)) {
                            l = (l - 3);
                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                            this.paintInfo_[b][0] = 4;
                            this.paintInfo_[b][2] = (g[2] + 500 - SCR_HEAP_UP);
                            this.paintInfo_[b][3] = 43;
                            this.paintInfo_[b][4] = l % (apdat_.resRace_.seb[43].GetMaxFrame());
                            this.paintInfo_[b][6] = (this.paintInfo_[b][6] - (15 + (int)this.GetH()));
                            this.paintInfo_[b][9] = Graph.Easing(255, 0, SCR_HEAP_UP, (this.aubFrame_
                                        - (this.aubFrameLength_ - SCR_HEAP_UP)), 0);
                            b++;
                        }
                    }
                    
                    // TAKE OFFのエフェクト
                    if (((this.GetSkillValue(SkillData.Script.TakeOff) > 0) 
                                && (this.GetH() >= 1f))) {
                        // Uses the depth info of seb 44 at frame direction * 2 to place the row
                        // just past that depth, plus 250. The frame alternates between direction *
                        // 2 and the next frame with the application's total frame parity.
                        DepthInfo[] depthInfo = apdat_.resRace_.seb[44].GetDepthInfo(((this.GetDirect() * 2)), 500, 0);
                        JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                        this.paintInfo_[b][0] = 4;
                        this.paintInfo_[b][2] = (g[2] + (depthInfo[0].depth + 250));
                        this.paintInfo_[b][3] = 44;
                        this.paintInfo_[b][4] = ((this.GetDirect() * 2) 
                                    + IApplication.GetCurrentApp().GetTotalFrames() % 2);
                        this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH())));
                        b++;
                    }
                    
                    // ライトに照らされているときは、光を表示させる(地下のみ)
                    if (((this.lamp_ == true) 
                                && (j.Check(64L) == true))) {
                        // Adds one row per depth slice of race seb 58 at the current direction.
                        // Each row draws only its slice, packed into [8] as start and length
                        // shorts, at base depth plus that slice's depth.
                        int m = this.GetDirect();
                        float[] n = AppData.ROTATE8VECTOR[m];
                        DepthInfo[] o = apdat_.resRace_.seb[58].GetDepthInfo(m, 500, 0);
                        for (int p = 0; (p < o.Length); p++) {
                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                            this.paintInfo_[b][0] = 4;
                            this.paintInfo_[b][2] = (g[2] + o[p].depth);
                            this.paintInfo_[b][3] = 58;
                            this.paintInfo_[b][4] = m;
                            this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH())));
                            this.paintInfo_[b][SCR_HEAL] = -1;
                            this.paintInfo_[b][8] = BitUtil.Join(((short)(o[p].start)), ((short)(o[p].length)));
                            b++;
                        }
                    }
                    
                    // ブーストエフェクト
                    if ((apdat_.mapRace_ != null)) {
                        // リアルタイムレース
                        if (((this.nitroSwitch_ == true) 
                                    && ((j.boostType_ == 1) 
                                    || (j.boostType_ == 2))) || j.id_ == 54) {
                            int q = this.GetDirect();
                            // Each direction owns 8 frames, and the nitro counter cycles through
                            // them. Example: direction 3 with nitroFrame_ 10 gives 24 + 2 = 26. Id
                            // 54 steps 7 per direction and cycles with the form manager's loop
                            // counter instead.
                            int phase = ((q * 8) + (this.nitroFrame_ % 8));
                            if (j.id_ == 54)
                            {
                                phase = ((q * 7) + (FormManager.GetInstance().loopCounter_ % 8));
                            }

                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                            this.paintInfo_[b][0] = 4;
                            this.paintInfo_[b][2] = (g[2] + 1000);
                            // Boost type 1 draws seb 60 and type 2 draws seb 59; id 54 then
                            // replaces either with seb 78.
                            if ((j.boostType_ == 1)) {
                                this.paintInfo_[b][3] = 60;
                            }
                            if ((j.boostType_ == 2)) {
                                this.paintInfo_[b][3] = 59;
                            }

                            if (j.id_ == 54) {
                                this.paintInfo_[b][3] = 78;
                            }
                            
                            this.paintInfo_[b][4] = phase;
                            this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH())));
                            this.paintInfo_[b][SCR_HEAL] = -1;
                            this.paintInfo_[b][8] = -1;
                            b++;
                        }
                    }
                    
                    // 風のエフェクト
                    if (((this.windFrame_ > 0) 
                                || (this.windEndFrame_ >= 0))) {
                        int r = this.GetDirect();
                        bool isReverse = false;
                        // Directions are turned into five offset rows by mirroring. rotId is
                        // (direction + 1) % 8, and values 5 to 7 fold to 3 to 1 with the x offset
                        // negated. Example: direction 5 gives 6, which becomes row 2 reversed.
                        int rotId = ((r + 1) % 8);

                        if ((rotId >= 5)) {
                            rotId = (8 - rotId);
                            isReverse = true;
                        }
                        
                        int xOffsetSeb = j.slipstreamOffset_[rotId][0];
                        int yOffsetSeb = j.slipstreamOffset_[rotId][1];
                        
                        if (isReverse) {
                            xOffsetSeb = -xOffsetSeb;
                        }

                        int ratioCS = 0;
                        // Opacity ramps toward 128 while windFrame_ runs and back toward 0 through
                        // windEndFrame_. The rows are skipped while the value is 0.
                        if ((this.windFrame_ > 0)) {
                            ratioCS = Graph.Easing(0, 128, 5, this.windFrame_, 0);
                        }
                        else {
                            ratioCS = Graph.Easing(128, 0, SCR_HEAP_UP, this.windEndFrame_, 0);
                        }

                        if ((ratioCS > 0)) {
                            // Two wind layers run four phases apart in an 8-step cycle. Only
                            // phases 0 to 4 are drawn, matching five frames per direction at
                            // direction * 5. Example: windLoopFrame_ 3 gives phase 2 for the first
                            // layer and 6 for the second, which is skipped.
                            for (int s = 0; (s < 2); s++) {
                                int phase = ((s * 4) 
                                            + (this.windLoopFrame_ - 1)) % 8;
                                if ((phase >= 5)) {
                                    continue;
                                }
                                JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                                this.paintInfo_[b][0] = 4;
                                this.paintInfo_[b][2] = (g[2] + 1000);
                                this.paintInfo_[b][3] = 63;
                                this.paintInfo_[b][4] = ((r * 5) 
                                            + phase);
                                this.paintInfo_[b][5] += xOffsetSeb;
                                this.paintInfo_[b][6] += yOffsetSeb - (int)GetH();
                                this.paintInfo_[b][SCR_HEAL] = -1;
                                this.paintInfo_[b][9] = ratioCS;
                                b++;
                            }
                        }
                    }
                    
                    // Plays common seb 83 frame acquireCasketFrame_ - 1 as a ground-drawing row
                    // 1500 deeper than base, raised by the height plus SCR_STUDY, until its frames
                    // run out.
                    if ((this.acquireCasketFrame_ > 0)) {
                        int t = (this.acquireCasketFrame_ - 1);
                        
                        if ((t < apdat_.resCom_.seb[83].GetMaxFrame())) {
                            JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                            this.paintInfo_[b][0] = 6;
                            this.paintInfo_[b][2] = g[2] + 1500;
                            this.paintInfo_[b][3] = 83;
                            this.paintInfo_[b][4] = (this.acquireCasketFrame_ - 1);
                            this.paintInfo_[b][6] = (this.paintInfo_[b][6] - ((int)(this.GetH()))
                                        - SCR_STUDY);
                            b++;
                        }
                    }
                }
            } else if (((this.type_ == 0) 
                        || (this.type_ == 4))) {
                // Types 0 and 4 choose a body seb. Character flags 32 or 64 select 30 + dir_ when
                // standing and 34 + dir_ when moving, and flag 2048 selects 56 + dir_ or 60 +
                // dir_. A non -1 overwriteSeb_ overrides both.
                data.Character cr = this.GetCharacter();
                int[] cs = this.GetFirstScript();
                if (((cr.Check(32L) == true) 
                            || (cr.Check(64L) == true))) {
                    // アイテムのとった直後は動いていなくてもカートを表示する
                    if ((((this.oldVX_ * this.oldVX_) + (this.oldVY_ * this.oldVY_)) <= 0f)) {
                        g[3] = (30 + this.dir_);
                    } else {
                        g[3] = (34 + this.dir_);
                    }
                }

                if (cr.Check(2048L) == true) {
                    // アイテムのとった直後は動いていなくてもカートを表示する
                    if ((((this.oldVX_ * this.oldVX_) + (this.oldVY_ * this.oldVY_)) <= 0f)) {
                        g[3] = (56 + this.dir_);
                    } else {
                        g[3] = (60 + this.dir_);
                    }
                }

                if ((this.overwriteSeb_ != -1)) {
                    g[3] = this.overwriteSeb_;
                }

                // No -1 check is made here, so belong_ must index a valid group for these types.
                Group cx = apdat_.groups_[this.belong_];
                if ((this.state_ == 3)) {
                    if ((cr.Check(8L) == true)) {
                        g[3] = 8;
                    }
                }

                // In state 2, the listed mecWork_ values with mecFrame_ at 0 or more show seb 15
                // at frame mecFrame_. mecWork_ 2 reaches the seb 17 case only when mecFrame_ is
                // negative, and every other case shows SCR_CHINDON.
                if ((this.state_ == 2)) {
                    if (((cx.mecWork_ == 1) 
                                || (((cx.mecWork_ == 5) 
                                || ((cx.mecWork_ == 4) 
                                || ((cx.mecWork_ == 2) 
                                || ((cx.mecWork_ == 6) 
                                || (cx.mecWork_ == 7)))))))
                                && (cx.mecFrame_ >= 0)) {
                        g[3] = 15;
                        g[4] = cx.mecFrame_;
                    } else if ((cx.mecWork_ == 2)) {
                        g[3] = 17;
                    }
                    else {
                        g[3] = SCR_CHINDON;
                    }

                    // Kind 28 rows carry an encoded id in [3]: 10000 + mecCar_ * SCR_HEAP_UP for
                    // work 4, and 20000 + group id for work 7. [1] holds belong_. The row shifts 8
                    // left and 16 up, plus 2 more up when facing 0 or 3.
                    if (((cx.mecWork_ == 4) 
                                || ((cx.mecWork_ == 7) 
                                && (cx.mecData_.type_ != 3)))) {
                        JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                        this.paintInfo_[b][0] = 28;
                        if ((cx.mecWork_ == 4)) {
                            this.paintInfo_[b][3] = (10000 + (cx.mecCar_ 
                                        * SCR_HEAP_UP));
                        }

                        if ((cx.mecWork_ == 7)) {
                            this.paintInfo_[b][3] = (20000 + cx.id_);
                        }

                        this.paintInfo_[b][1] = this.belong_;
                        this.paintInfo_[b][5] -= 8;
                        this.paintInfo_[b][6] -= 16;
                        if (((dir_ == 0) 
                                    || (dir_ == 3))) {
                            this.paintInfo_[b][6] -= 2;
                        }

                        // With flag 8, only directions 3 and 1 shift x and change depth. Direction
                        // 3 goes 1 below base and direction 1 goes 10000 above; directions 0 and 2
                        // keep base depth and x. Without the flag, every direction shifts and goes
                        // 10000 above.
                        if ((cr.Check(8L) == true)) {
                            if ((dir_ == 3)) {
                                this.paintInfo_[b][5] += (AppData.DIRECT4[this.dir_][0] 
                                            * SCR_HEAL);
                                this.paintInfo_[b][2] = (g[2] - 1);
                            } else if ((dir_ == 1)) {
                                this.paintInfo_[b][5] += (AppData.DIRECT4[this.dir_][0] 
                                            * SCR_HEAL);
                                this.paintInfo_[b][2] = (g[2] + 10000);
                            }
                        } else {
                            this.paintInfo_[b][5] += (AppData.DIRECT4[this.dir_][0] * SCR_HEAL);
                            this.paintInfo_[b][2] = (g[2] + 10000);
                        }

                        b++;
                    }
                }

                // BODY_PARAMS[seb][1] divides frame_ into animation steps. SCR_CHINDON uses two
                // frames per direction; for example, dir_ 1 with frame_ 6 and a divisor of 3 gives
                // 2 + 0 = 2. Other sebs wrap by their frame count.
                if ((g[3] == SCR_CHINDON)) {
                    g[4] = ((this.dir_ * 2) 
                                + ((g[4] / AppData.BODY_PARAMS[g[3]][1]) % 2));
                } else {
                    g[4] = ((g[4] / AppData.BODY_PARAMS[g[3]][1]) 
                                % apdat_.resBody_.seb[g[3]].GetMaxFrame());
                }

                // A heap-up command at the queue head shows seb 15, switching between two frames
                // every SCR_HEAP_UP ticks of its counter cs[1].
                if (((cs != null) 
                            && (cs[0] == SCR_HEAP_UP))) {
                    g[3] = 15;
                    g[4] = ((cs[1] / SCR_HEAP_UP) % 2);
                }

                if (((cs != null) 
                            && (cs[0] == SCR_HEAL))) {
                    // u accumulates boundaries only up to the first test that succeeds. cs[1]
                    // below SCR_HEAP_UP gives frame 0, the next 2 ticks give 1, and the next
                    // SCR_HEAP_UP give 2. Eight blocks of 4 then give 3, 2, 3, 2, 3, 2, 4, 5. Past
                    // 2 * SCR_HEAP_UP + 34, v stays -1 and u holds that full sum.
                    int u = 0;
                    int v = -1;
                    if ((cs[1] < (u = u + SCR_HEAP_UP))) {
                        v = 0;
                    } else if ((cs[1] < (u = u + 2))) {
                        v = 1;
                    } else if ((cs[1] < (u = u + SCR_HEAP_UP))) {
                        v = 2;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 3;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 2;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 3;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 2;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 3;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 2;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 4;
                    }
                    else if ((cs[1] < (u = u + 4))) {
                        v = 5;
                    }

                    if ((v != -1)) {
                        g[3] = STARTDASH_LENGTH;
                        g[4] = v;
                    } else {
                        // Past the table, the base sprite keeps its earlier seb. An extra kind 31
                        // row loops frames 6 to 9 every 4 ticks; for example, cs[1] - u of 9 gives
                        // 6 + 2 = 8. It is drawn 500 deeper, with alpha from Graph.Easing over
                        // cs[3].
                        JSystem.Arraycopy(this.paintInfo_[0], 0, this.paintInfo_[b], 0, paintInfo_[0].Length);
                        this.paintInfo_[b][0] = 31;
                        this.paintInfo_[b][3] = STARTDASH_LENGTH;
                        this.paintInfo_[b][4] = (6 + (((cs[1] - u) / 4) % 4));
                        this.paintInfo_[b][2] = (this.paintInfo_[b][2] + 500);
                        this.paintInfo_[b][9] = Graph.Easing(255, 0, SCR_HEAP_UP, cs[3], 0);
                        b++;
                    }
                }

                if (((cs != null) 
                            && (cs[0] == SCR_STUDY))) {
                    g[3] = 41;
                    g[4] = ((cs[1] / AppData.BODY_PARAMS[g[3]][1]) 
                                % apdat_.resBody_.seb[g[3]].GetMaxFrame());
                }

                // Reads the final base sprite through the alias f and uses the first sprite part
                // whose [1] is 0 or 1. The head anchor is [6] plus half of [4] and [7] plus half
                // of [5]. A change of exactly one pixel is ignored.
                foreach (int[] spe in apdat_.resBody_.seb[f[3]].GetSprites(f[4]))
                {
                    if ((spe[1] == 0) || (spe[1] == 1)) {
                        int dx = (spe[6] + (spe[4] / 2));
                        int dy = (spe[7] + (spe[5] / 2));
                        if ((System.Math.Abs((this.headCenterU_ - dx)) > 1)) {
                            this.headCenterU_ = dx;
                        }
                        
                        if ((System.Math.Abs((this.headTopV_ - dy)) > 1)) {
                            this.headTopV_ = dy;
                        }
                        
                        // Head coordinates remove the paint offset and sit 6 pixels above that
                        // anchor, lifted by the height.
                        this.headCenterX_ = (f[5] - offsetX + this.headCenterU_);
                        this.headTopY_ = (f[6] - offsetY + this.headTopV_ - 6 - (int)this.GetH());
                        break;
                    }
                }
            } else if ((this.type_ == 2)) {
                data.Character fs = this.GetCharacter();
                Building fy = this.GetConstructionSite();
                // Type 2 draws as kind 5 with seb 109, or 110 when a construction site is found.
                // Frames are direction * 5 plus a four-step cycle of frame_ / 4, or frame_ / 3 at
                // a site. Example: dir_ 2 with frame_ 13 gives 10 + 3 = 13. Standing still shows
                // only direction * 5.
                g[0] = 5;
                g[3] = 109;
                if ((fy != null)) {
                    g[3] = 110;
                }

                int gf = ((this.dir_ * 5) 
                            + ((g[4] / 4) % 4));
                if ((fy != null)) {
                    gf = ((this.dir_ * 5) 
                                + ((g[4] / 3) % 4));
                }
                if ((((this.oldVX_ * this.oldVX_) + (this.oldVY_ * this.oldVY_)) <= 0f)) {
                    gf = (this.dir_ * 5);
                }
                g[4] = gf;
            }

            // Types not handled above keep only the default row 0, so paintNum_ is 1 for them.
            this.paintNum_ = b;
        }
        
        public bool Visible() {
            // State 1 is the only hidden state; every other state reports visible.
            if ((this.state_ == 1)) {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Resets the animation counter and sets headDir_ to -1 so both restart with the new state.
        /// </summary>
        public void ChangeState(int state) {
            this.frame_ = 0;
            this.headDir_ = -1;
            this.state_ = state;
        }
        
        /// <summary>
        /// Empties the queue. If insertion mode is on, it restarts at index 0; otherwise it stays
        /// in append mode (-1).
        /// </summary>
        public void ClearScript() {
            this.script_.RemoveAllElements();
            if ((this.insertScriptIndex_ != -1)) {
                this.insertScriptIndex_ = 0;
            }
        }
        
        /// <summary>
        /// Move commands are id 0 with target x, y and rapid, which is 0 in the overloads without
        /// it. The array overloads read only the first two elements of pos.
        /// </summary>
        public void AddCommandMove(int x, int y) {
            this.AddCommand(new int[] {
                        0,
                        x,
                        y,
                        0});
        }
        
        public void AddCommandMove(int x, int y, int rapid) {
            this.AddCommand(new int[] {
                        0,
                        x,
                        y,
                        rapid});
        }
        
        public void AddCommandMove(int[] pos, int rapid) {
            this.AddCommand(new int[] {
                        0,
                        pos[0],
                        pos[1],
                        rapid});
        }
        
        public void AddCommandMove(int[] pos) {
            this.AddCommand(new int[] {
                        0,
                        pos[0],
                        pos[1],
                        0});
        }
        
        /// <summary>
        /// Step moves are id 1 with x, y, rapid and a side value: 1 or 0 from the flag, or -1 when
        /// no side is given.
        /// </summary>
        public void AddCommandMoveStep(int x, int y, int rapid, bool side) {
            this.AddCommand(new int[] {
                        1,
                        x,
                        y,
                        rapid,
                        (side ? 1 : 0)});
        }
        
        /// <summary>
        /// Without a side flag, the fifth element is -1.
        /// </summary>
        public void AddCommandMoveStep(int x, int y, int rapid) {
            this.AddCommand(new int[] {
                        1,
                        x,
                        y,
                        rapid,
                        -1});
        }
        
        public void AddCommandMoveStep(int[] pos, bool side) {
            this.AddCommand(new int[] {
                        1,
                        pos[0],
                        pos[1],
                        0,
                        (side ? 1 : 0)});
        }
        
        public void AddCommandMoveStep(int[] pos) {
            this.AddCommand(new int[] {
                        1,
                        pos[0],
                        pos[1],
                        0,
                        -1});
        }
        
        /// <summary>
        /// Route moves are id 2 with x, y, rapid and offset; the short overloads pass 0 for both.
        /// </summary>
        public void AddCommandMoveRoute(int x, int y, int rapid, int offset) {
            this.AddCommand(new int[] {
                        2,
                        x,
                        y,
                        rapid,
                        offset});
        }
        
        public void AddCommandMoveRoute(int[] pos, int rapid, int offset) {
            this.AddCommand(new int[] {
                        2,
                        pos[0],
                        pos[1],
                        rapid,
                        offset});
        }
        
        public void AddCommandMoveRoute(int[] pos) {
            this.AddCommand(new int[] {
                        2,
                        pos[0],
                        pos[1],
                        0,
                        0});
        }
        
        public void AddCommandMoveRoute(int x, int y) {
            this.AddCommand(new int[] {
                        2,
                        x,
                        y,
                        0,
                        0});
        }
        
        /// <summary>
        /// The remove command is the only one encoded as the id alone, with no arguments.
        /// </summary>
        public void AddCommandRemove() {
            this.AddCommand(new int[] {
                        5});
        }
        
        /// <summary>
        /// Rotate is id 3, with the direction and a trailing 0.
        /// </summary>
        public void AddCommandRotate(int dir) {
            this.AddCommand(new int[] {
                        3,
                        dir,
                        0});
        }
        
        /// <summary>
        /// State commands are id 4. The third element is the init flag, which is 1 unless the
        /// caller passes false.
        /// </summary>
        public void AddCommandState(int state) {
            this.AddCommand(new int[] {
                        4,
                        state,
                        1});
        }
        
        public void AddCommandState(int state, bool init) {
            this.AddCommand(new int[] {
                        4,
                        state,
                        (init ? 1 : 0)});
        }
        
        /// <summary>
        /// Wait is id 6. The third element is 1 when animation should stop during the wait, which
        /// is the default overload's choice.
        /// </summary>
        public void AddCommandWait(int wait, bool stopAnimation) {
            this.AddCommand(new int[] {
                        6,
                        wait,
                        (stopAnimation ? 1 : 0)});
        }
        
        public void AddCommandWait(int wait) {
            this.AddCommandWait(wait, true);
        }
        
        /// <summary>
        /// Speech bubble commands are id 7 with the bubble number, time and delay; delay defaults
        /// to 0.
        /// </summary>
        public void AddCommandFukidashi(int fukidashiNo, int time) {
            this.AddCommand(new int[] {
                        7,
                        fukidashiNo,
                        time,
                        0});
        }
        
        public void AddCommandFukidashi(int fukidashiNo, int time, int delay) {
            this.AddCommand(new int[] {
                        7,
                        fukidashiNo,
                        time,
                        delay});
        }
        
        /// <summary>
        /// Visit is id 8 with two zero slots, and the ready variant is id 9 with the map indices xi
        /// and yi.
        /// </summary>
        public void AddCommandVisit() {
            this.AddCommand(new int[] {
                        8,
                        0,
                        0});
        }
        
        public void AddCommandVisitReady(int xi, int yi) {
            this.AddCommand(new int[] {
                        9,
                        xi,
                        yi});
        }
        
        /// <summary>
        /// Element 1 starts at 0 and is the counter that UpdatePaintInfo reads as cs[1] for the
        /// heap-up pose.
        /// </summary>
        public void AddCommandHeapUp() {
            this.AddCommand(new int[] {
                        SCR_HEAP_UP,
                        0});
        }
        
        /// <summary>
        /// Five elements; UpdatePaintInfo reads element 1 as the step counter and element 3 as the
        /// fade input, both starting at 0.
        /// </summary>
        public void AddCommandHeal() {
            this.AddCommand(new int[] {
                        SCR_HEAL,
                        0,
                        0,
                        0,
                        0});
        }
        
        public void AddCommandStudy() {
            this.AddCommand(new int[] {
                        SCR_STUDY,
                        0,
                        0,
                        0});
        }
        
        /// <summary>
        /// Stores the building's map chip indices. A construction command at the queue head hides a
        /// type 2 Human in UpdatePaintInfo.
        /// </summary>
        public void AddCommandConstruction(Building b) {
            this.AddCommand(new int[] {
                        SCR_CONSTRUCTION,
                        b.mapchip_.GetXi(),
                        b.mapchip_.GetYi(),
                        0});
        }
        
        /// <summary>
        /// The layout is id, a counter starting at 0, the max (600 by default), then the map
        /// indices xi and yi.
        /// </summary>
        public void AddCommandChindon(int xi, int yi, int max = 600) {
            this.AddCommand(new int[] {
                        SCR_CHINDON,
                        0,
                        max,
                        xi,
                        yi});
        }
        
        public void AddCommand(int[] script) {
            // insertScriptIndex_ -1 means append. Otherwise each command is inserted at the index,
            // which then advances so consecutive inserts keep their call order; for example, with
            // index 0, A and then B give A, B, then the older commands.
            if ((this.insertScriptIndex_ == -1)) {
                this.script_.AddElement(script);
            } else {
                this.script_.InsertElementAt(script, this.insertScriptIndex_);
                this.insertScriptIndex_++;
            }
        }
        
        // 座標と速度を渡して移動する
        public bool Move(float x, float y, float rapid) {
            // A rapid from 0 up to 0.1 is treated as "use the default speed".
            if (((0f <= rapid) 
                        && (rapid < 0.1f))) {
                rapid = this.GetMoveSpeed();
            }

            float dx = (x - this.x_);
            float dy = (y - this.y_);
            // A negative rapid teleports: the position is set, the position history is reset to
            // this single recorded point, all stored motion is zeroed, and the call returns true.
            if ((rapid < 0f)) {
                this.x_ = x;
                this.y_ = y;
                this.positionListNum_ = 0;
                this.RecordPosition();
                this.odx_ = 0f;
                this.ody_ = 0f;
                this.ovx_ = 0f;
                this.ovy_ = 0f;
                return true;
            }

            float distance2 = ((dx * dx) + (dy * dy));
            // Within 0.5 units, the target counts as reached: stored offsets and previous velocity
            // are cleared and the call returns true, with vx_ and vy_ left unchanged.
            if ((distance2 < 0.25f)) {
                this.odx_ = 0f;
                this.ody_ = 0f;
                this.ovx_ = 0f;
                this.ovy_ = 0f;
                return true;
            }

            // The step is clamped to the remaining distance so the move does not overshoot.
            // Example: dx 3, dy 4 and rapid 2 give vx_ 1.2 and vy_ 1.6; rapid 10 is cut to 5,
            // giving 3 and 4.
            float distance = FastMath.Sqrt(distance2);
            if (((distance < rapid) 
                        && (FastMath.FloatToInnerInt(distance2) >= 0))) {
                rapid = distance;
            }

            // Only velocity and offsets are set here; the position is left for the caller to
            // advance. The result is false while the target is still ahead.
            this.vx_ = ((dx * rapid) / distance);
            this.vy_ = ((dy * rapid) / distance);
            this.ovx_ = this.vx_;
            this.ovy_ = this.vy_;
            this.odx_ = dx;
            this.ody_ = dy;
            return false;
        }
        
        // 2点の座標から移動する向きを4方向で返す
        public int GetDirect(int x1, int y1, int x2, int y2) {
            // Projects the delta onto skewed axes, x = dx + 2dy and y = dy - dx / 2 (truncated),
            // and returns the dominant axis. Examples: dx 10, dy 0 gives x 10 and y -5, so 1; dx
            // 0, dy -10 gives x -20 and y -10, so 3. Equal magnitudes, including no movement, give
            // 0.
            int dx = (x2 - x1);
            int dy = (y2 - y1);
            int x = (dx + ((dy * 30) / 15));
            int y = (dy - ((dx * 15) / 30));
            float dirx = ((x >= 0) ? x : -x);
            float diry = ((y >= 0) ? y : -y);
            if ((dirx > diry)) {
                if ((x < 0)) {
                    return 3;
                }

                return 1;
            }

            if ((dirx < diry)) {
                if ((y < 0)) {
                    return 0;
                }

                return 2;
            }

            return 0;
        }
        
        /// <summary>
        /// Queues zero, one or two moves via the cross point from GetCrossPoint. A cross point
        /// equal to the start skips the first move, and one equal to the end skips the second.
        /// </summary>
        public void AddMoveCommand(int x1, int y1, int x2, int y2, int rapid, bool side) {
            int[] pos = apdat_.GetCrossPoint(x1, y1, x2, y2, side);
            if (((pos[0] != x1) 
                        || (pos[1] != y1))) {
                this.AddCommandMove(pos[0], pos[1], rapid);
            }

            if (((pos[0] != x2) 
                        || (pos[1] != y2))) {
                this.AddCommandMove(x2, y2, rapid);
            }
        }
        
        /// <summary>
        /// Returns null on an empty queue; UpdatePaintInfo checks for that null before reading a
        /// command.
        /// </summary>
        public int[] GetFirstScript() {
            if ((this.script_.Size() == 0)) {
                return null;
            }

            return ((int[])(this.script_.FirstElement()));
        }
        
        /// <summary>
        /// -1 stands for an empty queue and is the value UpdatePaintInfo tests to hide type 2
        /// Humans.
        /// </summary>
        public int GetFirstScriptId() {
            int[] script = this.GetFirstScript();
            if ((script == null)) {
                return -1;
            }

            return script[0];
        }
        
        /// <summary>
        /// Returns the index of the first queued command with this id, so duplicates after it are
        /// not reported; -1 when none matches.
        /// </summary>
        public int SearchScript(int id) {
            for (int i = 0; (i < this.script_.Size()); i++) {
                if ((((int[])(this.script_.ElementAt(i)))[0] == id)) {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Passes a null route map to the six-argument overload.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset) {
            return this.MoveStart(x, y, rapid, justStop, offset, null);
        }
        
        /// <summary>
        /// Passes null for the final argument of the seven-argument overload.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, RouteMap nodeMap) {
            return this.MoveStart(x, y, rapid, justStop, offset, nodeMap, null);
        }
    }
}
