/*
 * Adds to the race form the handling of camera touches, the drawing of the bottom control panel
 * and of a retry button, the random placement of caskets on the course, and a snapshot and
 * rollback of progress for restarting a race. It also provides distance-based sound volume,
 * vibration and bullet creation. Touch areas are registered while drawing through
 * GameView.AddTouch, and view_.CheckTouch later reads them back with the same id and index pair,
 * so each pair used for drawing and checking must stay in step. backup must run before restore.
 * The queues that backup fills are drained by restore in exactly the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using game.map;
using game.race;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using data;
using java.util;

namespace form
{
    public partial class RaceForm : MyFormBase
    {
        /// <summary>
        /// Converts the touch point to course coordinates from the camera offset and scale_, a
        /// percentage. For example, camX_ 100, e.x 60 and scale_ 200 give scrX = 100 + 6000 / 200 =
        /// 130. Type 12 is a pinch. Types 0 and 13 are taps that collect objects near that point.
        /// </summary>
        public void OnTouchCamera(int type, int v, bririlin.unity.surface.TouchEvent e)
        {
            TouchComponent tc = e.component;
            int scrX = this.camX_ + (e.x * 100) / scale_;
            int scrY = this.camY_ + ((e.y - VIEW_Y) * 100) / scale_;

            // The pinch total may run 40 above GetScaleMax(). Any value over 100 has 40 taken off
            // and is held at 100 or more, which makes a dead band at 100%. For example, 120 gives
            // max(80, 100) = 100, while 150 gives 110. The method returns early so a pinch never
            // also counts as a tap.
            if (type == 12)
            {
                touchBuildDrag_ = false;
                // コース表示倍率変更後、操作性向上のためしばらく変更を無効にする処理を追加
                pinchScaleValue_ = main.AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + 40);
                int toScale = pinchScaleValue_;
                if (toScale > 100) {
                    toScale = main.AppData.ClampMin(toScale - 40, 100);
                }

                SetScale(toScale);
                // OnTouchCameraでイベントを取った場合
                touchDragCamera_ = false;
                return;
            }
            
            if (type == 0)
            {
                // Only caskets in state 0 can be picked. The target point is raised by GetH() so
                // the casket is hit where it is drawn. Squared distances are compared against a
                // 50-unit radius to avoid a square root. Every casket in range is taken, not only
                // the nearest one, and each is given to the focused player.
                foreach (var cb in caskets_)
                {
                    if (cb.state_ != 0) continue;
                    float dx = cb.GetX() - scrX;
                    float dy = cb.GetY() - cb.GetH() - scrY;
                    if (dx * dx + dy * dy < 50 * 50)
                    {
                        // 箱取得
                        game.Human player = players_[focusIndex_];
                        game.Car playerCar = player.car_;
                        
                        cb.car_ = players_[focusIndex_];
                        cb.ChangeState(1);
                    }
                }
            }
            else if (type == 13)
            {
                // Only points in state 1 within 30 units react. Each one moves to state 2 with its
                // frame reset, adds one to a save counter chosen by the collaboration mode (no
                // counter for other modes), and plays sound 52.
                foreach (var ap in aubPoints_)
                {
                    if (ap.state_ != 1) continue;
                    int dx = ap.x_ - scrX;
                    int dy = ap.y_ - scrY;
                    if (dx * dx + dy * dy < 30 * 30)
                    {
                        game.Human player = players_[focusIndex_];
                        game.Car playerCar = player.car_;
                        ap.state_ = 2;
                        ap.frame_ = 0;
                        if (apdat_.GetCollabo() == main.AppData.Collabos.None)
                        {
                            apdat_.save_.ints[150]++;
                        }
                        else if (apdat_.GetCollabo() == main.AppData.Collabos.Gumball)
                        {
                            apdat_.save_.ints[153]++;
                        }
                        apdat_.PlaySe(52);
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves the origin so that a width × height box is centred in the game area. For example,
        /// a game width of 320 with the default 240 puts the x origin at 40.
        /// </summary>
        void SetCenterOrigin(Graphics g, int width = 240, int height = 240)
        {
            g.SetOrigin((view_.GetGameWidth() - width) / 2, (view_.GetGameHeight() - height) / 2);
        }

        /// <summary>
        /// Slides the bottom bar with a small state machine. State 0 records the start position and
        /// reloads barMaxWidth from the sprite. State 1 eases toward the target over 5 frames.
        /// State 2 holds the target. barMoveDir_ 0 aims for -barLeft and 1 aims for 0. barLeft is
        /// computed from the barMaxWidth held on entry, before state 0 reloads it.
        /// </summary>
        private void ProBottomBar()
        {
            int leftX = 0;
            int leftWidth = view_.GetSideSoftWidth();
            // Keeps room for a 240-wide area plus both side bars. For example, side width 40 with
            // game width 300 gives max(300, 320) = 320.
            int viewWidth = main.AppData.ClampMin(view_.GetGameWidth(), 240 + leftWidth * 2);

            if (pad_.GetMode() == 2) leftX += leftWidth;
            int rightWidth = viewWidth - leftWidth * 2;
            // Equals 2 × barMaxWidth − rightWidth. For example, a max width of 200 with rightWidth
            // 240 gives 160.
            int barLeft = barMaxWidth - (rightWidth - barMaxWidth);
            if (barState_ == 0) {
                barState_ = 1;

                barStartPos_ = barMovePos_;
                barMoveFrame_ = 0;
                barMaxWidth = apdat_.resRace_.seb[3].GetSprite(0, 0)[4];
            }

            if (barState_ == 1) {
                barMoveFrame_++;

                if (barMoveFrame_ <= 5) {
                    if (barMoveDir_ == 0) 
                        barMovePos_ = Graph.Easing(barStartPos_, -barLeft, 5, barMoveFrame_, 100);
                    else if (barMoveDir_ == 1)
                        barMovePos_ = Graph.Easing(barStartPos_, 0, 5, barMoveFrame_, 100);
                }
                else {
                    // After frame 5 the position snaps exactly to the target, so any shortfall
                    // left by easing is removed before the state changes to 2.
                    if (barMoveDir_ == 0) {
                        barMovePos_ = -barLeft;
                    }
                    else if (barMoveDir_ == 1) {
                        barMovePos_ = 0;
                    }

                    barState_ = 2;
                }    
            }

            // State 2 writes the target again on every call, so it follows later changes to
            // barLeft. Changing only barMoveDir_ does not animate; barState_ has to be set back to
            // 0 to start a new slide.
            if (barState_ == 2) {
                if (barMoveDir_ == 0) {
                    barMovePos_ = -barLeft;
                }
                else if (barMoveDir_ == 1) {
                    barMovePos_ = 0;
                }
            }
        }

        /// <summary>
        /// Draws the focused player's panel along the bottom edge, using the height of the bounding
        /// rect of seb 23. While state_ is 1 the panel rises 3 units per carInfoFrame_ until it
        /// rests. For example, height 400 and panel 80 put it at rest at 320; frame 10 gives
        /// max(370, 320) = 370 and frame 30 gives 320.
        /// </summary>
        private void DrawControlPanel(Graphics g) {
            int dunXH = apdat_.resRace_.seb[23].GetBoundingRect(0)[3];
            int downX = 0;
            int downY = view_.GetGameHeight() - dunXH;

            if (state_ == 1) {
                downY = main.AppData.ClampMin(view_.GetGameHeight() - carInfoFrame_ * 3, downY);
            }

            int backX, backY;
            int focus = this.focusIndex_;
            
            game.Human h = players_[focus];
            data.Character dr = h.driver_;
            game.Car c = h.car_;

            // 自車情報
            int kph = h.GetKPH();
            int maxKph = h.GetMaxKPH();
            
            // 下地
            apdat_.resRace_.DrawSeb(g, (float)downX, (float)downY, 23);

            // 体力
            int x = 201;
            int y = downY + 11 + 24;

            apdat_.DrawDuraCircle(g, x, y, h.car_.durability_, h.car_.GetSpeck(0, true, true), 0.5f);

            // The car or driver icon is drawn at half scale. backX and backY are passed by ref so
            // that BeginLocalCoordination can rewrite them before drawing. Each Push must be
            // matched by its Pop.
            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
            {
                // Flag 16 is set unless useAuraType_ is 3, and the result is passed on to
                // DrawChara or DrawCar.
                int color = 0;
                if (dr.useAuraType_ != 3) {
                    color |= 16;
                }

                // A destroyed player shows the driver in place of the car.
                if (h.destroy_) {
                    //運転手
                    backX = x; backY = y + 2;
                    g.BeginLocalCoordination(ref backX, ref backY);
                    {
                        apdat_.DrawChara(g, backX, backY, 4, 1, h.GetDriver(), color, -1);
                    }
                    g.EndLocalCoordination();
                }
                else {

                    // 車
                    backX = x; backY = y;
                    g.BeginLocalCoordination(ref backX, ref backY);
                    {
                        apdat_.DrawCar(g, backX, backY, h, h.GetDirect(), color);
                    }
                    g.EndLocalCoordination();
                }
            }
            g.PopMatrix();
            
            // Gives the percentage of spec 0 left after damage. It is 100 when durability_ equals
            // that spec and damage_ is 0. For example, durability 50, damage 20000 and spec 100
            // give (50000 − 20000) / 100 / 10 = 30.
            int dura = (h.car_.durability_ * 1000 - (int)h.damage_) / h.car_.GetSpeck(0, true, true) / 10;
            apdat_.DrawNumImage(g, 104, "", (long)dura, ":", x + 1, downY + 13, 0, 2);
            
            // Turns speed into a count of meter segments. Each of the first 6 segments covers 5
            // kph, each of the next 6 covers 6, and the rest cover 7 each. For example, kph 79
            // gives spd 80: 6 segments (80 − 30 = 50), then 6 (50 − 36 = 14), then 14 / 7 = 2, so
            // 14 in all. The count is capped at the sprite's last frame.
            int spd = kph + 1;
            //speed meter
            int meterIndex = 0;
            {
                int n = 0;
                int inner = 5;
                while (n < 3 && spd > 0) {
                    if (n == 2) {
                        meterIndex += spd / inner;
                    }
                    else {
                        int round = main.AppData.ClampMax(spd / inner, 6);
                        meterIndex += round;
                        spd -= round * inner;
                    }
                    
                    n += 1;
                    inner += 1;
                }
                meterIndex = main.AppData.ClampMax(meterIndex, apdat_.resRace_.seb[2].GetMaxFrame() - 1);
            }
            

            // A change of focus makes the meter jump to the new value. Otherwise it closes half
            // the gap each frame, by at least one step. For example, from 4 toward 14 it goes 9,
            // 11, 12, 13, 14. Downward moves use ClampMax with −1 because integer division rounds
            // a gap of −1 to 0.
            if (speedMeterPlayer_ != focus) {
                speedMeter_ = meterIndex;
                speedMeterPlayer_ = focus;
            }
            else {                
                if (speedMeter_ < meterIndex) {
                    speedMeter_ += main.AppData.ClampMin((meterIndex - speedMeter_) / 2, 1);
                }
                else if (speedMeter_ > meterIndex) {
                    speedMeter_ += main.AppData.ClampMax((meterIndex - speedMeter_) / 2, -1);
                }
            }

            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
            backX = 6; backY = downY + 11 - 6;
            g.BeginLocalCoordination(ref backX, ref backY);
            {
                // The segments stack: frames 0 through speedMeter_ − 1 are each drawn.
                for (int i = 0; i < speedMeter_; i++) {
                    apdat_.resRace_.DrawSeb(g, backX, backY, 2, i);
                }
            }
            g.EndLocalCoordination();
            g.PopMatrix();

            // US builds convert to mph and show frame 1 of the unit label. For example, 100 kph
            // shows as 62, since the cast to long truncates 62.1.
            if (Language.IsUSA()) {
                apdat_.resRace_.DrawSeb(g, 67, downY + 31, 25, 1);
                apdat_.DrawNumImage(g, 105, (long)(kph / 1.609f), 67, downY + 23, 0, 4);
            }
            else {
                apdat_.resRace_.DrawSeb(g, 73, downY + 30, 25, 0);
                apdat_.DrawNumImage(g, 105, kph, 67, downY + 23, 0, 4);
            }
            
            apdat_.DrawNumImage(g, 103, h.GetGear(), 86, downY + 22, 0, 0);
            apdat_.resRace_.DrawSeb(g, 113, downY + 23, 74);
            apdat_.DrawNumImage(g, 179, (long)h.acquireExpTotal_, 168, downY + 28, 0, 4);

            // The buttons work only while state_ is 2 and the focused player has neither reached
            // the goal nor been destroyed. Even then, button 2 needs kers_ above 0 and button 3
            // needs CheckAura() to be false.
            bool btnAble = (state_ == 2 && h.goal_ == false && h.destroy_ == false);

            Int32[] btnPos = CTRLPANEL_BTN_POS;

            for (int i = 0; i < btnPos.Length; i++) {
                backX = btnPos[i];
                backY = downY + 45;

                bool able = btnAble;
                bool mark = true;
                if (btnAble) {
                    if (i == 0)
                        able = true;
                    if (i == 1)
                        able = true;
                    if (i == 2)
                        able = (h.car_.kers_ > 0);
                    if (i == 3)
                        able = h.CheckAura() == false;
                }

                // Without flag 1048576, button 2 keeps its base sprite but loses its icon and
                // label.
                if ((i == 2) && !apdat_.Check(1048576)) {
                    mark = false;
                }

                // Sprite frame is ic + i. ic is 0 for normal, 4 while pressed, and 8 on the KERS
                // button while KERS is in use and the button is not pressed.
                bool touching = this.view_.CheckTouch(30, i);

                int ic = touching ? 4 : 0;

                if ((i == 2) && h.useKers_ && touching == false) ic = 8;

                short[] r = apdat_.resRace_.seb[28].GetBoundingRect(i);

                apdat_.resRace_.DrawSeb(g, backX, backY, 28, ic + i);

                // Only enabled buttons register a touch area, so CheckTouch(30, i) has nothing to
                // match for a disabled one.
                if (able) {
                    GameView.AddTouch(g, 30, backX + r[0], backY + r[1], r[2], r[3], i);
                }

                int bWidth = r[2];
                int bHeight = r[3];

                // The pressed tint is popped before the label below is drawn, while the grey blend
                // for a disabled button stays until the end of the loop. Pushes and pops have to
                // stay in reverse order.
                if (touching) {
                    g.PushBlendMode(1, 255, 250, 200, 255);
                }

                if (able == false) {
                    g.PushBlendMode(3, 0);
                }

                // The label frame is 2i when idle and 2i + 1 when pressed. The aura button, when
                // not pressed and at a level above 0, uses 7 + level instead.
                int aor = i * 2 + (touching ? 1 : 0);

                if (mark) {
                    if (i == 0) {
                        // Nitro
                        int NITRO_PER_WIDTH = 12;
                        int NUM_LINES = c.GetNitroTankNum();
                        for (int n = 0; n < NUM_LINES; n++) {
                            // Centres the tanks 12 units apart. For example, bWidth 40 with 3
                            // tanks puts them at backX + 10, 22 and 34.
                            int nitroX = backX + 2 + bWidth / 2 - (NUM_LINES - 1) * NITRO_PER_WIDTH / 2 + n * NITRO_PER_WIDTH;
                            int nitroY = backY + 3;
                            apdat_.DrawCarNitroTank(g, nitroX, nitroY, c, c.nitro_, n, 0, frame_, 2);
                        }
                    }
                    if (i == 1) {
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                        {
                            if (touching) {
                                g.PushBlendMode(0, 0);
                                apdat_.resRace_.DrawSebAnchor(g, backX + bWidth / 2 + 2, backY + 11, 66, 1, BOTTOM_INFO_BAR);
                                g.PopBlendMode();
                            }
                            else {
                                apdat_.resRace_.DrawSebAnchor(g, backX + bWidth / 2 + 2, backY + 11, 66, 0, BOTTOM_INFO_BAR);
                            }
                        }
                        g.PopMatrix();
                    }
                    if (i == 2) {
                        // KERS
                        apdat_.DrawCarKers(g, backX + bWidth / 2 - 1, backY + 11, c, c.kers_, h.chargeKers_, BOTTOM_INFO_BAR, 0.5f, h.useKers_ && touching == false ? 2 : 0);
                    }

                    if (i == 3 && dr.auraLevel_ != -1) {
                        apdat_.resRace_.DrawSeb(g, backX + bWidth / 2, backY + 20, 67, dr.auraLevel_);
                        if (!touching && dr.auraLevel_ > 0) aor = 7 + dr.auraLevel_;
                    }
                }

                if (touching) {
                    g.PopBlendMode();
                }

                if (mark) {
                    apdat_.resRace_.DrawSebAnchor(g, backX + bWidth / 2, backY + bHeight - 2, 68, aor, 66);
                }

                if (able == false) {
                    g.PopBlendMode();
                }
            } 

            y = downY + 1;
            
            // Searches forward from the focused player, wrapping around, for the first one not
            // destroyed. For example, with 4 players and focus 3 it checks 0, 1, then 2. a1 stays
            // −1 when no other player is left.
            int a1 = -1;
            for (int i = 1; i < players_.Length; i++) {
                bool looser = players_[(focus + i) % players_.Length].destroy_;
                if (looser) continue;
                a1 = (focus + i) % players_.Length;
                break;
            }

            // ドライバー
            if (a1 != -1) {
                dr = players_[a1].driver_;
                int color = 0;
                if (dr.useAuraType_ != 3) {
                    color |= 16;
                }

                // The driver button uses id 3 with index 0x30000 and the car change button uses
                // index 0x30001. Each is also bound to key 0x02000000. When pressed, the same
                // sprite is drawn again under a blend and render mode.
                bool touch = view_.CheckTouch(3, 0x30000);
                backX = -(1 * 22);

                apdat_.resRace_.DrawSeb(g, backX, y - 3, 26, 0);
                apdat_.DrawChara(g, backX + 32, y + 14, 0, 3, dr, color, -1);

                short[] r = apdat_.resRace_.seb[26].GetBoundingRect(1);

                int paddingTopY = y  - 3;

                GameView.AddTouch(g, 3, backX + r[0], paddingTopY + r[1], r[2], r[3], 0x30000, TouchOption.Create().Keys(0x02000000));
                if (touch) {
                    g.PushBlendMode(1, 255, 255, 255, 255);
                    g.PushRenderMode(1, 128, 128);
                    apdat_.resRace_.DrawSeb(g, backX, y - 3, 26, 0);
                    g.PopRenderMode();
                    g.PopBlendMode();
                }
            }

            // カーチェンジ
            bool touchChange = view_.CheckTouch(3, 0x30000 | 0x1);
            // Places the car change button 28 units in from the right edge.
            backX = view_.GetGameWidth() - 50 + 22;

            apdat_.resRace_.DrawSeb(g, backX, y - 3, 26, 1);
            apdat_.resRace_.DrawSeb(g, backX + 9, y, 27, 0);

            {
                short[] r = apdat_.resRace_.seb[26].GetBoundingRect(0);
                int paddingTopY = y  - 3;
                GameView.AddTouch(g, 3, backX + r[0], paddingTopY + r[1], r[2], r[3], 0x30001, TouchOption.Create().Keys(0x02000000));
            }


            if (touchChange) {
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushRenderMode(1, 128, 128);
                apdat_.resRace_.DrawSeb(g, backX, y - 3, 26, 1);
                g.PopRenderMode();
                g.PopBlendMode();
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Places num caskets at random distances along the course. The course length is the sum of
        /// dist_ for checkpoints 1 onward. margin is half the average spacing, and a new position
        /// closer than margin / 2 to any casket, including those placed earlier in this call, is
        /// rejected. For example, roadDist 6000 with num 3 gives a margin of 1000, so caskets are
        /// at least 500 apart. num drops only when a casket is added, so draws repeat until num are
        /// placed.
        /// </summary>
        public void MakeCasket(int num = 1) {            
            if (num <= 0) return;
            
            Vector3D 
                p1 = null, 
                p2 = null, 
                p3 = null, 
                p4 = null;
            
            float 
                x = 0,
                y = 0,
                cr = 1;
            
            int roadDist = 0;
            for (int i = 1; i < apdat_.mapRace_.checkPoints_.Length; i++) {
                roadDist += (int)apdat_.mapRace_.checkPoints_[i].dist_;
            }

            int margin = roadDist / num / 2;
            
            while (num > 0) {
                // コースランダム
                int pos = (int)apdat_.mapRace_.checkPoints_[0].dist_ + main.Util.Random(roadDist);
                int core = -1;
                for (int j = 1; j < apdat_.mapRace_.checkPoints_.Length; j++) {
                    var check_point = apdat_.mapRace_.checkPoints_[j];
                    // Finds the checkpoint whose span [untilDist_, untilDist_ + dist_) holds pos.
                    if (check_point.untilDist_ <= pos && pos < check_point.untilDist_ + check_point.dist_) {
                        core = j;
                        break;
                    }
                }

                if (core == -1) continue;

                // Gives the lateral placement as a percentage from the inside edge (0) to the
                // outside edge (100). Values below 0 or above 100 fall beyond those edges.
                int insideLate = -25 + main.Util.Random(151);

                {
                    var cPrev = apdat_.mapRace_.checkPoints_[(core - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
                    var c0    = apdat_.mapRace_.checkPoints_[core];
                    var c1    = apdat_.mapRace_.checkPoints_[(core + 1) % apdat_.mapRace_.checkPoints_.Length];
                    
                    // On a straight, the two edge lines are cut by the boundary rays of the
                    // previous and next checkpoints. This gives four corners, p1 to p4. per is the
                    // fraction of the segment covered. The inside and outside points at per are
                    // then blended by insideLate. Map y is taken from the Z coordinate.
                    if (apdat_.mapRace_.course_[core].GetNodeType() == 0) {
                        var node = (StraightNode)apdat_.mapRace_.course_[core];
                        p1 = BririlinMath.GetCrossLine(cPrev.arcPos_, cPrev.arcPos_ + cPrev.arcVec2_, node.inside_[0], node.inside_[1]);
                        p2 = BririlinMath.GetCrossLine(c1.arcPos_   , c1.arcPos_ + c1.arcVec1_      , node.inside_[0], node.inside_[1]);
                        p3 = BririlinMath.GetCrossLine(cPrev.arcPos_, cPrev.arcPos_ + cPrev.arcVec2_, node.outside_[0], node.outside_[1]);
                        p4 = BririlinMath.GetCrossLine(c1.arcPos_   , c1.arcPos_ + c1.arcVec1_      , node.outside_[0], node.outside_[1]);
                        
                        float per = Graph.Easing(0, 1, c0.dist_, pos - c0.untilDist_);
                        float iX = p1.GetX() + (p2.GetX() - p1.GetX()) * per, iZ = p1.GetZ() + (p2.GetZ() - p1.GetZ()) * per;
                        float oX = p3.GetX() + (p4.GetX() - p3.GetX()) * per, oZ = p3.GetZ() + (p4.GetZ() - p3.GetZ()) * per;
                        x = iX + (oX - iX) * insideLate / 100f;
                        y = iZ + (oZ - iZ) * insideLate / 100f;
                    }
                    else {
                        // On a corner, the width comes from the nodes before and after it, which
                        // must be StraightNode or the casts throw. arcVec1_ is rotated by an angle
                        // eased along the arc, scaled by the eased width times insideLate / 100,
                        // and offset from arcPos_.
                        var node = (CornerNode)apdat_.mapRace_.course_[core];
                        float widthOut = ((StraightNode)apdat_.mapRace_.course_[(core - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length]).width_;
                        float widthIn = ((StraightNode)apdat_.mapRace_.course_[(core + 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length]).width_;
                        float rollRadius = System.Math.Abs((widthOut * 2 + widthIn * 2) * 3.14f * c0.arcAngle_ / 360f / 2);
                        cr = rollRadius / c0.dist_;

                        float rot = Graph.Easing(0, c0.arcAngle_, c0.dist_, pos - c0.untilDist_);
                        Matrix m = Matrix.RotateTemporary(rot);
                        float vX = c0.arcVec1_.GetX(), vZ = c0.arcVec1_.GetZ();
                        m.MapPoints(ref vX, ref vZ);
                        
                        float actWidth = Graph.Easing(widthOut, widthIn, c0.dist_, pos - c0.untilDist_) * insideLate / 100f;
                        x = c0.arcPos_.GetX() + vX * actWidth;
                        y = c0.arcPos_.GetZ() + vZ * actWidth;
                    }

                    bool isNearCasket = false;
                    foreach (var cb in caskets_) {
                        if (System.Math.Abs(cb.position_ - pos) < margin / 2) {
                            isNearCasket = true;
                            break;
                        }
                    }
                    // 近くに箱があるか
                    if (isNearCasket) continue;
                    
                    // 生成
                    var nCasketBox = new CasketBox();
                    // position_ holds the course distance used by the spacing check. pos_ holds
                    // the map point at height 60.
                    nCasketBox.position_ = (int)pos;
                    nCasketBox.pos_.Set(x, y, 60f);
                    nCasketBox.ChangeState(0);
                    caskets_.Add(nCasketBox);
                    
                    num--;
                }
            }
        }


        /// <summary>
        /// With useFrame −1 the button is interactive: a pressed tint, an animated icon, a price
        /// coloured by whether the medals cover it, a balloon and a touch area. Any other useFrame
        /// plays the payment animation. retryCost / 10 icons rise in turn, 2 frames apart, each
        /// lasting 16 frames.
        /// </summary>
        private void DrawRetryButton(Graphics g, int x, int y, int useFrame = -1)
        {
            int backX = x;
            int backY = y;
            g.SetColor(0, 0, 0, 128);
            g.FillRect(0, y - 25, view_.GetGameWidth(), 50);

            bool touch = (useFrame == -1 && this.view_.CheckTouch(3, 0x140000));

            if (touch) {
                g.PushBlendMode(1, 255, 255, 255, 128);
            }

            g.PushMatrix(Matrix.Scale(0.5f, 0.5f));
            {
                apdat_.resRace_.DrawSeb(g, backX, backY - 1, 61, touch ? 0 : (loopCounter_ / 3) % 6);
            }
            g.PopMatrix();

            for (int i = 0; i < players_.Length; i++) {
                // Spreads the drivers 8 units apart around x. For example, 4 players sit at x −
                // 12, −4, +4 and +12.
                int o = x - (players_.Length - 1) * 8 / 2 + i * 8;
                int qy = y - 2;
                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
                {
                        apdat_.DrawChara(g, o, qy, 0, 0, players_[i].GetDriver(), 0, -1);
                }
                g.PopMatrix();
            }

            g.PushMatrix(Matrix.Scale(0.67f, 0.67f));
            {
                int retryCost = apdat_.GetRetryCost();
                if (useFrame == -1) {
                    apdat_.resCom_.DrawSeb(g, backX - 12, backY - 1, 91, 0);
                    apdat_.DrawNumImage(g, apdat_.GetMedal() >= retryCost ? 24 : 25, (long)retryCost,
                        backX + 1, backY - 1 + 3, 0, 0);
                }
                else {
                    // For example, retryCost 30 gives 3 icons. The static icon stays while
                    // useFrame is below 4, and icon i shows for n = useFrame − 2i + 1 in the range
                    // 0 to 15.
                    if (useFrame < (apdat_.GetRetryCost() / 10 - 1) * 2) {
                        apdat_.resCom_.DrawSeb(g, backX - 12, backY - 1, 91, 0);
                    }
                    for (int i = 0; i < retryCost / 10; i++) {
                        int n = (useFrame - i * 2) + 1;
                        int p = 16;
                        if (0 <= n && n < p) {
                            // Alpha is eased from 255 toward 0 with progress n − 13, so the fade
                            // occupies only the last frames of each icon.
                            int alp = Graph.Easing(255, 0, 3, n - (p - 3));
                            if (alp != 255) {
                                g.PushRenderMode(1, alp, 255 - alp);
                            }
                            apdat_.resCom_.DrawSeb(g, backX - 12, backY - 1 - main.Util.Easing2(0, 50, p, n, 80), 91, 0);
                            if (alp != 255)
                                g.PopRenderMode();
                        }
                    }
                }
            }
            g.PopMatrix();

            if (touch) {
                g.PopBlendMode();
            }

            if (useFrame == -1) {
                Balloon balloon = new Balloon(LT("やり直す？"), -15972869);
                balloon.Draw(g, x, backY - 18 - loopCounter_ / 4 % 2);                
            }

            int half = 20;
            if (useFrame == -1) {
                // Registers a 40 × 40 area centred on x, y, and only in interactive mode.
                GameView.AddTouch(g, 45, backX - half, backY - half, half * 2, half * 2, 0x140000, TouchOption.Create(4));
            }
            apdat_.DrawTopBar(g, Active(), -1, 1);
        }

        // game restart

        public void backup()
        {
            // Each call starts fresh queues. Queues 0 to 4 hold global values, group members,
            // player cars, audiences and the entry record. Values are boxed in a fixed order.
            // restore must dequeue in the same order, with the same member lists and the same
            // types.
            backups_ = new Queue<object>[10];
            for (int i = 0; i < backups_.Length; i++) {
                backups_[i] = new Queue<object>();
            }
            Queue<object> list = backups_[0];

            list.Enqueue(apdat_.popupMessages_.Size()); // ポップアップの数とポップアップスクリプトの位置。
            list.Enqueue(apdat_.popupScriptBuffer_.Size());
            list.Enqueue(apdat_.audienceGifts_.Count);
            list.Enqueue(apdat_.save_.lngs[0]);
            list.Enqueue(apdat_.save_.lngs[2]);
            list.Enqueue(apdat_.GetPoint());
            list.Enqueue(apdat_.GetFuel());
            list.Enqueue(apdat_.GetNitro());

            list = backups_[1];
            Character[] ones = apdat_.GetGroupMembers();
            foreach (Character ch in ones) {
                list.Enqueue(ch.exp_);
                list.Enqueue(ch.level_);
                list.Enqueue(ch.prizeTotal_);
                list.Enqueue(ch.energy_);
                list.Enqueue(ch.auraLevel_);
                list.Enqueue(Util.ArrayCopy(ch.status_));
                list.Enqueue(Util.ArrayCopy(ch.lastPutSkillTime_));
            }

            list = backups_[2];
            foreach (Car c in playerCars_) {
                list.Enqueue(c.state_);
                list.Enqueue(c.level_);
                list.Enqueue(c.exp_);
                list.Enqueue(c.durability_);
                list.Enqueue(c.analyzeData_);
                list.Enqueue(c.nitro_);
                list.Enqueue(c.kers_);
                list.Enqueue(Util.ArrayCopy(c.speck_));
                list.Enqueue(Util.ArrayCopy(c.driveBonus_));
            }

            list = backups_[3];
            for (int i = 0; i < audiences_.Size(); i++) {
                // Audience ids below 1000 index characters_. Higher ids index sponsorData_ at id −
                // 1000; for example, 1003 is sponsorData_[3].
                int id = ((java.lang.JInteger)audiences_.ElementAt(i)).IntValue();
                if (id < 1000) {
                    Character ch = apdat_.characters_[id];
                    list.Enqueue(ch.fanGauge_);
                    list.Enqueue(ch.fans_);
                }
                else {
                    SponsorData sd = apdat_.sponsorData_[id - 1000];
                    list.Enqueue(sd.attention_);
                    list.Enqueue(sd.satisfaction_);
                }
            }

            list = backups_[4];
            list.Enqueue(entry_.record_.progress_);
            list.Enqueue(Util.ArrayCopy(entry_.record_.temas_));

            // Kept so restore can find the events whose counters changed after the snapshot.
            backupEventNum_ = Util.ArrayCopy(apdat_.eventNum_);
        }

        // リターンバックアップ
        void restore()
        {
            // Dequeue drains the snapshot, so every restore needs a backup before it. A second
            // restore would throw InvalidOperationException on an empty queue. Each unboxing cast
            // must match the type boxed in backup, or it throws InvalidCastException.
            Queue<object> list = backups_[0];

            apdat_.popupMessages_.SetSize((int)list.Dequeue());
            apdat_.popupScriptBuffer_.SetSize((int)list.Dequeue());
            int agSize = (int)list.Dequeue();
            // Gifts added since the backup are removed from the end until the count matches again.
            while (apdat_.audienceGifts_.Count > agSize) {
                apdat_.audienceGifts_.RemoveAt(apdat_.audienceGifts_.Count - 1);
            }
            apdat_.save_.lngs[0] = (long)list.Dequeue();
            apdat_.save_.lngs[2] = (long)list.Dequeue();
            // Points, fuel and nitro are set back through their Add methods with the difference.
            // For example, 500 saved and 620 now gives AddPoint(-120).
            apdat_.AddPoint((int)list.Dequeue() - apdat_.GetPoint());
            apdat_.AddFuel((int)list.Dequeue() - apdat_.GetFuel());
            apdat_.AddNitro((int)list.Dequeue() - apdat_.GetNitro(), true);

            list = backups_[1];
            Character[] ones = apdat_.GetGroupMembers();
            foreach (Character ch in ones) {
                ch.exp_ = (int)list.Dequeue();
                ch.level_ = (int)list.Dequeue();
                ch.prizeTotal_ = (int)list.Dequeue();
                ch.energy_ = (int)list.Dequeue();
                ch.auraLevel_ = (int)list.Dequeue();
                ch.status_ = (int[])list.Dequeue();
                ch.lastPutSkillTime_ = (long[])list.Dequeue();
            }

            list = backups_[2];
            foreach (Car c in playerCars_) {
                // Car state goes back through ChangeState rather than a plain field write.
                c.ChangeState((int)list.Dequeue());
                c.level_ = (int)list.Dequeue();
                c.exp_ = (int)list.Dequeue();
                c.durability_ = (int)list.Dequeue();
                c.analyzeData_ = (int)list.Dequeue();
                c.nitro_ = (int)list.Dequeue();
                c.kers_ = (int)list.Dequeue();
                c.speck_ = (int[])list.Dequeue();
                c.driveBonus_ = (int[])list.Dequeue();
            }

            list = backups_[3];
            for (int i = 0; i < audiences_.Size(); i++) {
                int id = ((java.lang.JInteger)audiences_.ElementAt(i)).IntValue();
                if (id < 1000) {
                    Character ch = apdat_.characters_[id];
                    ch.fanGauge_ = (int)list.Dequeue();
                    ch.fans_ = (int)list.Dequeue();
                }
                else {
                    SponsorData sd = apdat_.sponsorData_[id - 1000];
                    sd.attention_ = (int)list.Dequeue();
                    sd.satisfaction_ = (int)list.Dequeue();
                }
            }

            list = backups_[4];
            entry_.record_.progress_ = (int)list.Dequeue();
            entry_.record_.temas_ = (int[][])list.Dequeue();

            // For each event counter that changed, queued delay events running that event's script
            // are removed. The scan runs backwards so RemoveAt does not skip entries.
            for (int i = 0; i < backupEventNum_.Length; i++) {
                if (backupEventNum_[i] != apdat_.eventNum_[i]) {
                    for (int j = apdat_.delayEvents_.Count - 1; j >= 0 ; j--) {
                        DelayEvent de = apdat_.delayEvents_.ElementAt(j);
                        if (apdat_.GetDelayScript(de.delayId_) == apdat_.eventData_[i].execsScript_) {
                            apdat_.delayEvents_.RemoveAt(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when focusIndex_ is out of range.
        /// </summary>
        public Human GetFocusCar()
        {
            if (focusIndex_ < 0) return null;
            if (players_.Length <= focusIndex_) return null;
            return players_[focusIndex_];
        }

        /// <summary>
        /// Draws a time in milliseconds as m:ss.cc, right-aligned to the game width. Negative times
        /// show as 0. Minutes and their separator appear only when min &gt; 0. For example, 83456
        /// gives min 1, sec 23 and cent 45.
        /// </summary>
        private void DrawTime(Graphics g, int y, long time, int sebId = 22) {
            int centerX = view_.GetGameWidth();
            apdat_.resCom_.DrawSeb(g, centerX - 1 - 16 - 5, y, sebId, 10);

            if (time < 0) time = 0;

            int cent = (int)((time % 1000) / 10);
            int sec = (int)((time % (1000 * 60)) / 1000);
            int min = (int)(time / (1000 * 60));

            if (time != -1) {
                apdat_.DrawNumImage(g, sebId, cent < 10 ? "0" : "", cent, "", centerX - 1, y, 0, 4);

                if (min > 0) apdat_.resCom_.DrawSeb(g, centerX - 1 - 16 * 2 - 11, y, sebId, 10);

                apdat_.DrawNumImage(g, sebId, sec < 10 ? "0" : "", sec, "", centerX - 1 - 16 - 6, y, 0, 4);
                if (min > 0) apdat_.DrawNumImage(g, sebId, "", min, "", centerX - 1 - 16 * 2 - 12, y, 0, 4);
            }
        }

        /// <summary>
        /// Mode 1 starts restartX_ 30 units beyond the right edge.
        /// </summary>
        public void SetRestartMode(int mode)
        {
            restartMode_ = mode;
            restartFrame_ = 0;
            if (mode == 1) {
                restartX_ = view_.GetGameWidth() + 30;
            }
        }

        /// <summary>
        /// Maps course coordinates to screen coordinates, the reverse of the mapping in
        /// OnTouchCamera. It returns the same shared array on every call, so callers must read it
        /// before calling again.
        /// </summary>
        public float[] GetScreenLocation(float x, float y)
        {
            float[] r = GetScreenLocation_Result;

            r[0] = (x + (VIEW_X - this.camX_)) * scale_ / 100f;
            r[1] = (y + (VIEW_Y - this.camY_)) * scale_ / 100f;

            return r;
        }

        /// <summary>
        /// se −1 is passed straight through. Other sounds are scaled by distance, with 0–100 mapped
        /// to 0–255; for example, 60 gives 153. Sounds at volume 0 or below are skipped.
        /// </summary>
        public void PlaySe(int se, Human car = null)
        {
            if (se == -1) {
                apdat_.PlaySe(se);
            }
            else {
                int volume = GetSoundVolume(car);
                if (volume <= 0) return;

                apdat_.resSound_.sound[se].SetVolume(255 * volume / 100, false);
                apdat_.PlaySe(se);
            }
        }

        /// <summary>
        /// Vibrates only at full volume for the focused player. With car null, it fires only when
        /// GetFocusCar() also returns null.
        /// </summary>
        public void Vibrator(long ms, Human car = null)
        {
            int volume = GetSoundVolume(car);

            if (100 <= volume && car == this.GetFocusCar()) {
                main.AppData.Vibrator(ms);
            }
        }

        /// <summary>
        /// The setting times 20 gives a percentage, so a setting of 5 gives 100. Skip mode mutes
        /// sound during states 1 and 2. With a car given, the volume is eased toward 0 using its
        /// distance from the screen centre minus 10, over a range of 110.
        /// </summary>
        public int GetSoundVolume(Human car = null)
        {
            int volume = apdat_.sysSave_.ints[4] * 100 / 5;

            if (state_ == 1 ||
                state_ == 2) {
                if (skipMode_) return 0;
            }

            if (car == null) return volume;

            int cx = camX_ + GetGameWidth() / 2;
            int cy = camY_ + GetGameHeight() / 2;

            float dx = cx - car.x_, dy = cy - car.y_;
            int distance = (int)FastMath.Sqrt(dx * dx + dy * dy);

            return Graph.Easing(volume, 0, 110, distance - 10, 0);
        }

        public void SetSkipMode(bool skip)
        {
            skipMode_ = skip;
            
            // Turning skip on clears every skipSmokes_ list.
            if (skip) {
                for(var i = 0; i < skipSmokes_.Length; i++) {
                    skipSmokes_[i].Clear();
                }
            }
        }

        public bool isSharing() {
            return apdat_.IsContainsForm(169);
        }

        public void ShotBullet(int team, float x, float y, float h, int dir, float rapid) {
            Bullet b = new Bullet();
            b.team_ = team;
            b.x_ = x;
            b.y_ = y;
            b.h_ = h;
            b.dir_ = dir;
            b.speed_ = rapid;

            // Direction index dir is turned into the angle dir × 45 + 45. The x component is
            // doubled before normalising. The trail start, locus, is then set 30 units behind the
            // bullet along that unit vector.
            int dx = b.dir_ * 45 + 45;
            float tlx = FastMath.Sin(dx) * 2, tlz = -FastMath.Cos(dx) / 1;
            float ln = FastMath.Sqrt(tlx * tlx + tlz * tlz);
            tlx /= ln; tlz /= ln;

            b.locusX_ = b.x_ - tlx * 30;
            b.locusY_ = b.y_ - tlz * 30;
            b.locusH_ = b.h_;

            bulltes_.Add(b);
        }
    }
}
