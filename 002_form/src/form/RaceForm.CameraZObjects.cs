/*
 * Positions the map cursor and camera, builds the per-frame list of depth-sorted draw objects, and
 * paints the race screen. SetCamera and MoveCursor both go through SetCursor, and MoveCursor reads
 * apdat_.save_.ints[4] and [5] before and after that call to tell whether the cursor moved.
 * MakeZObjects first has MakeZMapChips queue the map chips, billboard, ripples and audience
 * balloons, then queues the flagman, people, cows, bullets and markers. Every item goes through
 * apdat_.InsertGameObject with a depth key that is mostly the screen y times 500 plus an offset.
 * Draw then paints one of three screens: a skip-mode progress overlay, a ceremony view, or the
 * normal view, followed by a fade to or from black.
 */
namespace form {
    using System;
    using data;
    using game;
    using game.map;
    using main;
    using java.lang;
    using java.util;
    using bririlin.unity.ui;
    using bririlin.unity.math;
    using bririlin.common.cfg;

    public partial class RaceForm : MyFormBase {

        /// <summary>
        /// States 0, 2, 3 and 4 only re-apply the saved cursor position and return. State 1
        /// re-applies it too but goes on to the mode checks, as does any other state. In those
        /// checks modes 2 and 12 keep the saved position, the listed camera modes move the cursor
        /// to GetCameraPos(), and any unlisted mode leaves it alone.
        /// </summary>
        private void SetCamera() {
            var cameraMove = false;
            if (state_ == 0 || state_ == 4) {
                SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
                return;
            }
            if (state_ == 2 || state_ == 3) {
                SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
                return;
            }
            if (state_ == 1) {
                SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
            }
            if (mode_ == 2) {
                SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
            } else if (mode_ == 0) {
                cameraMove = true;
            } else if (mode_ == 1) {
                cameraMove = true;
            } else if (mode_ == 16) {
                cameraMove = true;
            } else if (mode_ == 3) {
                cameraMove = true;
            } else if (mode_ == MODE_WAIT) {
                cameraMove = true;
            } else if (mode_ == 4) {
                cameraMove = true;
            } else if (mode_ == 5) {
                cameraMove = true;
            } else if (mode_ == 12) {
                SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
            } else if (mode_ == 10) {
                cameraMove = true;
            } else if (mode_ == 11) {
                cameraMove = true;
            } else if (mode_ == 7) {
                cameraMove = true;
            } else if (mode_ == 6) {
                cameraMove = true;
            } else if (mode_ == 8) {
                cameraMove = true;
            } else if (mode_ == 9) {
                cameraMove = true;
            }
            // The camera position is read once, after all mode checks, so the result is the same
            // whichever listed mode set the flag.
            if (cameraMove) {
                var cam = GetCameraPos();
                SetCursor(cam[0], cam[1]);
            }
        }

        /// <summary>
        /// Moves the cursor from the four direction keys and returns true only when the saved
        /// position actually changed.
        /// </summary>
        public bool MoveCursor() {
            int moveX = 0;
            int moveY = 0;
            int moveVal;
            int moveValD;
            // The step grows the longer a key is held. Up to 3 ticks it is 3 straight or 4
            // diagonal, up to 20 ticks it is 6 or 8, and after that it is 12 or 10.
            if (cursorPressCnt_ <= 3) {
                moveVal = 3;
                moveValD = 4;
            } else if (cursorPressCnt_ <= 20) {
                moveVal = 6;
                moveValD = 8;
            } else {
                moveVal = 12;
                moveValD = 10;
            }
            var upP = canvas_.CheckKeyState(131072);
            var downP = canvas_.CheckKeyState(524288);
            var leftP = canvas_.CheckKeyState(65536);
            var rightP = canvas_.CheckKeyState(262144);
            // Diagonal pairs are tested before single keys, and each diagonal moves the full step
            // in x but half of it in y. In the slowest tier, right+up gives (4, -2). With opposing
            // keys the earlier branch wins: up+down with no side key moves up.
            if (rightP && upP) {
                moveX = moveValD;
                moveY = -moveValD / 2;
            } else if (rightP && downP) {
                moveX = moveValD;
                moveY = moveValD / 2;
            } else if (leftP && upP) {
                moveX = -moveValD;
                moveY = -moveValD / 2;
            } else if (leftP && downP) {
                moveX = -moveValD;
                moveY = moveValD / 2;
            } else if (upP) {
                moveY = -moveVal;
            } else if (downP) {
                moveY = moveVal;
            } else if (rightP) {
                moveX = moveVal;
            } else if (leftP) {
                moveX = -moveVal;
            }
            // The old position is kept because SetCursor may leave ints[4]/[5] unchanged even when
            // a key is held. In that case no update is reported and the hide countdown keeps
            // running.
            int oldLX = apdat_.save_.ints[4];
            int oldLY = apdat_.save_.ints[5];
            // Releasing every key resets the hold counter, so the next press starts again at the
            // slowest tier.
            if (moveX == 0 && moveY == 0) {
                cursorPressCnt_ = 0;
            } else {
                cursorPressCnt_++;
                SetCursor(apdat_.save_.ints[4] + moveX, apdat_.save_.ints[5] + moveY);
            }
            var update = oldLX != apdat_.save_.ints[4] || oldLY != apdat_.save_.ints[5];
            if (update) {
                // Any real move holds the cursor visible for 40 calls. Otherwise the wait counts
                // down and stops at 0, because ClampMin returns the larger of its two arguments.
                cursorHideWait_ = 40;
            } else {
                cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
            }
            return update;
        }

        public void MakeZObjects(int[] frontClips) {
            MakeZObjects(apdat_.mapRace_, frontClips);
        }

        /// <summary>
        /// frontClips is an [x, y, w, h] rectangle. When it is null, only the map-chip pass runs
        /// and the method returns before the actors are queued.
        /// </summary>
        public void MakeZObjects(game.map.Map map, int[] frontClips) {
            var isNight = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
            var isSaver = apdat_.save_.ints[9] == 1;
            var isDepthSort = !sceneMode_;
            MakeZMapChips(map, frontClips);
            errLine_ = 13;
            if (frontClips == null) {
                return;
            }
            // The flagman model's frame selects a FLAGMAN_POS row holding the base flag frame and
            // the x and y offsets from its draw position. The depth (drawY + 15) * 500 + 10 sorts
            // the flagman just after things standing slightly below it. For example, drawY 100
            // gives 57510.
            var wlancha = map.modelTable_[MODE_RESULT_MATCH][0];
            var wlanchaFrame = wlancha.GetFrame();
            var wlanchaX = wlancha.GetDrawX() + ChipModel.FLAGMAN_POS[wlanchaFrame][1];
            var wlanchaY = wlancha.GetDrawY() + ChipModel.FLAGMAN_POS[wlanchaFrame][2];
            var wlanchaDepth = (wlancha.GetDrawY() + 15) * 500 + 10;
            var flagFrame = ChipModel.FLAGMAN_POS[wlanchaFrame][0];
            // The first control-tower entry advances the flag frame by 1 + flag[0] / 3, capped at
            // 4. flag[0] = 5 adds 2, and flag[0] = 12 adds 4.
            if (controlTower_.Size() > 0) {
                var flag = (int[])controlTower_.FirstElement();
                flagFrame += AppData.ClampMax(1 + flag[0] / 3, 4);
            }
            var flagSeb = apdat_.resRace_.seb[9];
            var flagRect = apdat_.GetBRectSeb(flagSeb, wlanchaX, wlanchaY, flagFrame);
            // Zlist bit 0 alone sends the flag only to draw list 0, and a flag wholly outside the
            // clip rectangle is not queued.
            var zlist = GetZListBitsFront(frontClips, flagRect);
            if (zlist != 0) {
                InsertGameObject(zlist, 4, 0, wlanchaDepth, 9, flagFrame, wlanchaX, wlanchaY, wlancha);
            }
            //--people
            for (var i = 0; i < apdat_.allHumans_.Size(); i++) {
                // Hidden humans and humans with no bounding rectangle are skipped. Only their body
                // paint is culled against the clip, while balloons and rank badges below are
                // queued whenever they are due.
                var human = (Human)apdat_.allHumans_.ElementAt(i);
                if (!human.draw_) {
                    continue;
                }
                var bRect = (int[])null;
                bRect = human.GetBoundingRect();
                if (bRect == null) {
                    continue;
                }
                if (frontClips[0] <= bRect[0] + bRect[2] && frontClips[1] <= bRect[1] + bRect[3] && frontClips[0] + frontClips[2] >= bRect[0] && frontClips[1] + frontClips[3] >= bRect[1]) {
                    var bit = 0;
                    var sebno = 0;
                    if (apdat_.IsTimeEffectEnable() && apdat_.CheckNightTime()) {
                        sebno = 1;
                    }
                    for (var j = 0; j < human.paintNum_; j++) {
                        var paint = human.paintInfo_[j];
                        // A paint entry whose id is -1 is given this human's list index. The write
                        // goes into the human's own paintInfo_, so the id persists on later
                        // frames.
                        if (paint[1] == -1) {
                            paint[1] = i;
                        }
                        // The paint entry is passed through with slot 7 replaced by sebno, which
                        // is 1 at night with time effects on. Slot 11 is copied onto the queued
                        // object afterwards.
                        var obj = apdat_.InsertGameObject(bit, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], sebno, paint[8], paint[9], null);
                        obj[11] = paint[11];
                    }
                }
                // A speech balloon shows once its delay has run out. Ids 6, 36–38, 45 and 46 use
                // their own object types, with fukidashiTime_ as the frame. Every other id is
                // drawn as frame id of sheet 30, at the height from GetFukidashiY raised by 25.
                if (human.GetFukidashi() != -1 && human.fukidashiDelay_ <= 0) {
                    var fx = human.headCenterX_;
                    var fy = human.headTopY_ - 2 + human.GetPopHeadOffset() - human.car_.GetData().fukiHeight_;
                    var fy2 = apdat_.GetFukidashiY(fy, human.GetFukidashi(), (int)human.fukidashiTime_);
                    if (human.GetFukidashi() == 6) {
                        // Adding 30000, 4000, 15000 or 20000 to the body's first paint depth sorts
                        // these overlays in front of that human's body.
                        apdat_.InsertGameObject(0, 11, i, human.paintInfo_[0][2] + 30000, 30, human.fukidashiTime_, fx, fy, 0, -1, -1, null);
                    } else if (human.GetFukidashi() == 36 || human.GetFukidashi() == 37 || human.GetFukidashi() == 38) {
                        apdat_.InsertGameObject(0, 13, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, fx, fy, 0, -1, -1, null);
                    } else if (human.GetFukidashi() == 45) {
                        apdat_.InsertGameObject(0, 32, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, fx, fy, 0, -1, -1, null);
                    } else if (human.GetFukidashi() == 46) {
                        apdat_.InsertGameObject(0, 33, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, fx, fy, 0, -1, -1, null);
                    } else {
                        apdat_.InsertGameObject(0, 0, -1, human.paintInfo_[0][2] + 15000, 30, human.GetFukidashi(), fx, fy2 - 25, 0, human.fukidashiTime_, -1, null);
                    }
                }
                // The experience marker is shown only for team 0 humans whose cattleMutilation_ is
                // 0.
                if (human.acquireExpFrame_ > 0 && human.team_ == 0 && human.cattleMutilation_ == 0) {
                    var fc = human.headCenterX_;
                    var frt = (int)(human.y_ - human.GetH()) + 2;
                    apdat_.InsertGameObject(0, 35, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, fc, frt, 0, -1, -1, null);
                }
                // The rank badge counts showRankWait_ down once per call. It sits 19 units higher
                // while a balloon is showing, so the two do not overlap. Its sheet frame is 0 for
                // team 0 and 1 otherwise, and the badge frame is the rank.
                if (human.showRankWait_ > 0 && human.state_ != 4) {
                    var rx = human.headCenterX_;
                    var ry = human.headTopY_ - 35;
                    if (human.GetFukidashi() != -1 && human.fukidashiDelay_ <= 0) {
                        ry -= 19;
                    }
                    ry -= human.car_.GetData().fukiHeight_;
                    apdat_.InsertGameObject(0, 26, -1, human.paintInfo_[0][2] + 20000, human.team_ == 0 ? 0 : 1, human.rank_, rx, ry, 0, -1, -1, null);
                    human.showRankWait_--;
                }
            }
            //--caskets
            for (var i = 0; i < this.caskets_.Count; i++) {
                // Caskets queue their own draw objects through Draw(), so no depth is computed
                // here.
                var casket = caskets_[i];
                casket.Draw();
            }
            //--cows
            for (var i = 0; i < cows_.Count; i++) {
                var cow = cows_[i];
                // Free cows use sheet 76 frame 0 with depth y * 500, so they sort only by their
                // ground y.
                apdat_.InsertGameObject(0, 4, -1, (int)cow.y_ * 500, 76, 0, (int)cow.x_, (int)cow.y_, 0, -1, -1, null);
            }
            for (var i = 0; i < players_.Length; i++) {
                var cow = players_[i].cow_;
                if (cow == null) {
                    continue;
                }
                // A cow carried by a player cycles frames 1–4, changing every 2 counts of
                // cattleMutilation_. For example, 7 gives 7 / 2 % 4 = 3, so frame 4. The cow is
                // drawn h_ above the player-relative point and sorted from 2 units above it.
                var f = 1 + players_[i].cattleMutilation_ / 2 % 4;
                apdat_.InsertGameObject(0, 4, -1, (int)(players_[i].y_ + cow.y_ - 2) * 500, 76, f, (int)(players_[i].x_ + cow.x_), (int)(players_[i].y_ + cow.y_ - cow.h_), 0, -1, -1, null);
            }
            //--bullets
            for (var i = 0; i < this.bulltes_.Count; i++) {
                var bullet = bulltes_[i];
                var dir = bullet.dir_;
                // Each bullet is queued twice with the same direction and frame: type 43 at its
                // ground y, and type 42 raised by h_. The raised part takes depth (y + 20) * 500,
                // so it sorts as if 20 units lower and draws over the ground part.
                apdat_.InsertGameObject(0, 43, -1, (int)bullet.y_ * 500, dir, bullet.frame_, (int)bullet.x_, (int)bullet.y_, 0, -1, -1, null);
                apdat_.InsertGameObject(0, 42, -1, (int)(bullet.y_ + 20) * 500, dir, bullet.frame_, (int)bullet.x_, (int)(bullet.y_ - bullet.h_), 0, -1, -1, null);
            }
            //--aubPoints
            for (var i = 0; i < this.aubPoints_.Count; i++) {
                var aubPoint = this.aubPoints_[i];
                // Points with a negative frame are neither drawn nor given a new distance.
                if (aubPoint.frame_ < 0) {
                    continue;
                }
                // The test box is the clip rectangle widened by 5 on every side, with strict
                // comparisons. The point tested is the raised position (x, y - h), not the ground
                // point.
                var nls = frontClips[0] - 5;
                var nlt = frontClips[1] - 5;
                var nle = frontClips[0] + frontClips[2] + 5;
                var nlb = frontClips[1] + frontClips[3] + 5;
                var nlx = aubPoint.x_;
                var nly = (aubPoint.y_ - aubPoint.h_);
                if (nls < nlx && nlx < nle && nlt < nly && nly < nlb) {
                    var bit = 0;
                    apdat_.InsertGameObject(0, 25, i, aubPoint.y_ * 500, bit + aubPoint.h_, aubPoint.frame_, aubPoint.x_, aubPoint.y_, 0, -1, -1, null);
                    // While the point is visible its distance is zero. While it is off screen,
                    // screenDistance_ keeps the largest outward distance seen since it was last
                    // visible. For example, nls 100 and nlx 40 give at least 60, and negative gaps
                    // never lower it.
                    aubPoint.screenDistance_ = 0;
                } else {
                    aubPoint.screenDistance_ = AppData.ClampMin(nls - nlx, aubPoint.screenDistance_);
                    aubPoint.screenDistance_ = AppData.ClampMin(nlt - nly, aubPoint.screenDistance_);
                    aubPoint.screenDistance_ = AppData.ClampMin(nlx - nle, aubPoint.screenDistance_);
                    aubPoint.screenDistance_ = AppData.ClampMin(nly - nlb, aubPoint.screenDistance_);
                }
            }
            // Effects are queued last, after every map and actor object for this frame.
            apdat_.DrawEffect3D(0, 0, frontClips);
        }

        /// <summary>
        /// With a clip rectangle, only chips returned by the BSP query for the current view are
        /// handled. Without one, the whole map grid is walked instead.
        /// </summary>
        public void MakeZMapChips(game.map.Map map, int[] frontClips) {
            var isNight = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
            var isSaver = apdat_.save_.ints[9] == 1;
            if (frontClips != null) {
                MapChip[] bspResult;
                var bspCount = map.bspMap_.GetRange(camX_, camY_, VIEW_W, VIEW_H, out bspResult);
                for (var i = 0; i < bspCount; i++) {
                    var chip = bspResult[i];
                    // Chips with flag 32768 are never drawn on this path. They only latch
                    // zawamekiInside_ to 1, and once it is 1 they are skipped without checks. The
                    // latch happens when a chip also has flag 536870912, a frame in (10,
                    // MODE_RESULT_RIVAL] or (30, 40], and a bounding rectangle that touches the
                    // view.
                    if (chip.Check(32768)) {
                        if (zawamekiInside_ == 1) {
                            continue;
                        }
                        if (!chip.Check(536870912)) {
                            continue;
                        }
                        var f = chip.GetFrame();
                        if (10 < f && f <= MODE_RESULT_RIVAL || 30 < f && f <= 40) {
                            var seb2 = GetChipSeb(chip.GetModel());
                            var rect2 = apdat_.GetBRectSeb(seb2, chip.GetDrawX(), chip.GetDrawY(), f);
                            if (BririlinMath.CheckHitRect(rect2[0], rect2[1], rect2[2], rect2[3], camX_, camY_, VIEW_W, VIEW_H)) {
                                zawamekiInside_ = 1;
                            }
                        }
                        continue;
                    }
                    MakeZMapChip(chip, frontClips);
                }
                // The billboard array holds x in [0], y in [1], state in [4], a counter in [5] and
                // a variant in [6]. The variant picks a block of five frames, so the drawn frame
                // is [6] * 5 + seb. When seb stays -1, nothing is queued.
                if (electricBuillboard_ != null) {
                    var x = electricBuillboard_[0];
                    var y = electricBuillboard_[1];
                    var dep = (y + 15) * 500 + 250;
                    var seb = -1;
                    if (electricBuillboard_[4] == 0) {
                        if (signalMode_ == 1) {
                            // In signal mode 1, only whole seconds 1 to 3 of signalTime_ show
                            // frames 0 to 2. Any other count shows nothing.
                            var cnt = signalTime_ / 1000;
                            if (cnt == 1) {
                                seb = 0;
                            }
                            if (cnt == 2) {
                                seb = 1;
                            }
                            if (cnt == 3) {
                                seb = 2;
                            }
                        } else if (signalMode_ == 2) {
                            seb = 3;
                        }
                    } else if (electricBuillboard_[4] == 1) {
                        seb = 4;
                    } else if (electricBuillboard_[4] == 2) {
                        // 消す直前
                        seb = 4;
                        // The frame blinks with a period of 6 counts of [5]: counts 0–2 show it
                        // and counts 3–5 hide it.
                        if (electricBuillboard_[5] / 3 % 2 == 1) {
                            seb = -1;
                        }
                    }
                    if (seb != -1) {
                        apdat_.InsertGameObject(0, 4, 0, dep, 57, electricBuillboard_[6] * 5 + seb, x, y, 0, -1, -1, null);
                    }
                }
                //--ripple
                var cposX = camX_;
                var cposY = camY_;
                // The cell range is taken from the view's four corners, with each bound widened by
                // one cell and clamped to the ripple grid. The view's top, right, bottom and left
                // edges each come from a different corner.
                var min = map.GetCellLocation(cposX, cposY); // 左上
                var minX = AppData.Clamp(min[0] - 1, 0, map.rippleMap_[0].Length - 1);
                var max = map.GetCellLocation(cposX + VIEW_W, cposY);
                var minY = AppData.Clamp(max[1] - 1, 0, map.rippleMap_.Length - 1);
                var max2 = map.GetCellLocation(cposX + VIEW_W, cposY + VIEW_H);
                var maxX = AppData.Clamp(max2[0] + 1, 0, map.rippleMap_[0].Length - 1);
                var max3 = map.GetCellLocation(cposX, cposY + VIEW_H);
                var maxY = AppData.Clamp(max3[1] + 1, 0, map.rippleMap_.Length - 1);
                for (var y = minY; y <= maxY; y++) {
                    for (var x = minX; x <= maxX; x++) {
                        if (map.rippleMap_[y][x] != null) {
                            var rp = map.rippleMap_[y][x];
                            // A negative rp[2] acts as a start delay: the ripple is not drawn, but
                            // its counter still advances. Each sheet frame lasts 2 ticks (rp[2] /
                            // 2), and the ripple is reset once that reaches the sheet's frame
                            // count.
                            if (0 <= rp[2]) {
                                var isoPos = apdat_.GetIsometric(x, y);
                                var x2 = isoPos[0] + rp[0];
                                var y2 = isoPos[1] + rp[1];
                                // Subtracting 5000 sorts ripples 10 rows behind objects at the
                                // same y.
                                var depth = y2 * 500 - 5000;
                                var pObj = apdat_.InsertGameObject(0, 4, 0, depth, rp[4], rp[2] / 2, x2, y2, 0, -1, -1, null);
                                var chip2 = map.mapchips_[y][x][0];
                                // The chip key packs xi << 20 | yi << 10 | layer. For example, xi
                                // 3, yi 5 and layer 2 give 3150850. Each field can be read back
                                // only while yi and layer stay below 1024.
                                pObj[11] = (chip2.GetXi() << 20 | chip2.GetYi() << 10 | chip2.GetLayer());
                            }
                            //--アニメカウント
                            rp[2]++;
                            if (rp[2] / 2 >= apdat_.resRace_.seb[rp[4]].GetMaxFrame()) {
                                map.ResetRipple(x, y);
                            }
                        }
                        //--audience
                        var ac = audienceMan_.map_[y][x];
                        if (ac != null && ac.Spots != null) {
                            for (var i = 0; i < ac.Spots.Length; i++) {
                                var sp = ac.Spots[i];
                                // Audience spots with no balloon (fukiId_ -1) are skipped. The
                                // rest are drawn 15 above their head point, offset by an eased
                                // value of fukiFrame_.
                                if (sp.fukiId_ == -1) {
                                    continue;
                                }
                                var depth = (sp.y_ + sp.h_ + 5) * 500;
                                apdat_.InsertGameObject(0, 37, -1, depth, 30, sp.fukiId_, sp.x_, sp.y_ - sp.h_ - 15 - bririlin.unity.graph.Graph.Easing(-5, 5, 10, sp.fukiFrame_, 80), 0, 67, -1, null);
                            }
                        }
                    }
                }
                return;
            }
            // The whole-map pass sends only chips flagged 32768 to MakeZMapChip, with a null clip.
            // A cell's stack is walked from index 0 and stops after the first chip whose
            // CheckSpace() is false.
            for (var index5 = 0; index5 < map.mapchips_.Length; index5 = (index5 + 1)) {
                for (var index = 0; index < map.mapchips_[index5].Length; index = (index + 1)) {
                    foreach (MapChip chip2 in map.mapchips_[index5][index]) {
                        if (chip2 == null || chip2.IsEmptyChip()) {
                            continue;
                        }
                        if (chip2.Check(32768)) {
                            MakeZMapChip(chip2, null);
                        }
                        if (!chip2.CheckSpace()) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues one object per depth layer of the chip's model and frame, plus an optional night
        /// overlay.
        /// </summary>
        private void MakeZMapChip(game.map.MapChip chip, int[] frontClips) {
            var dx = chip.GetDrawX();
            var dy = chip.GetDrawY();
            // Higher layers sort slightly earlier at the same y: each layer step subtracts 125.
            // For example, dy 200 and layer 2 give 100000 - 250 = 99750.
            var baseDepth = dy * 500 - (chip.GetLayer() * 500 / 4);
            var sebno = 0;
            var chipModel = (data.ChipModel)chip.GetModel();
            var xi = chip.GetXi();
            var yi = chip.GetYi();
            if (chipModel == null) {
                return;
            }
            Seb seb = null;
            int[] rect;
            var zlistBits = 0;
            var frame = chip.GetFrame();
            var hasCulset = chipModel.Check(2L);
            // The sinking offset is added to dy after baseDepth is fixed, so the chip is drawn
            // lower without changing its sort order.
            if (chip.Check(67108864) && apdat_.mapRace_.onMapTime_[yi][xi] > 0) {
                dy += apdat_.mapRace_.onMapTime_[yi][xi] / 2;
            }
            seb = GetChipSeb(chipModel);
            // With a clip, chips whose bounding rectangle misses it are dropped. Without one,
            // zlistBits is 1, which sends the chip to draw list 0.
            if (frontClips != null) {
                rect = apdat_.GetBRectSeb(seb, dx, dy, frame);
                zlistBits = GetZListBitsFront(frontClips, rect);
                if (zlistBits == 0) {
                    return;
                }
            } else {
                zlistBits = 1;
            }
            var minDepth = System.Int32.MinValue;
            // Each depth-layer row gives a layer value in [0] and a depth offset in [1]. Models
            // with flag 2 are pushed 50000 earlier in the sort.
            for (var i = 0; i < chipModel.depthLayers_[frame].Length; i++) {
                var depth = baseDepth + chipModel.depthLayers_[frame][i][1];
                if (hasCulset) {
                    depth -= 50000;
                }
                if (depth > minDepth) {
                    minDepth = depth;
                }
                // The object id is the model id times 10000.
                InsertGameObjectLayer(zlistBits, 3, chipModel.id_ * 10000, depth, chip.GetSebId(), frame, dx, dy, sebno, chipModel.depthLayers_[frame][i][0], chip);
            }
            //--depthはobjの最大depth+1
            if (chipModel.sebNight_ != -1 && entry_.IsNight()) {
                // The night overlay goes only to list 0, one step after the largest layer depth,
                // so it sorts after every layer of this chip.
                InsertGameObject(1, 3, chipModel.id_ * 10000, minDepth + 1, chipModel.sebNight_, frame, dx, dy, null);
            }
        }

        /// <summary>
        /// Returns 1 when the two [x, y, w, h] rectangles overlap or only touch at an edge, and 0
        /// otherwise. For example, clip [0,0,100,100] and rect [100,50,10,10] give 1.
        /// </summary>
        public int GetZListBitsFront(int[] frontClips, int[] rect) {
            int zlistBits;
            {
                zlistBits = 0;
                if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1]) {
                    zlistBits = 1;
                }
            }
            return zlistBits;
        }

        /// <summary>
        /// Takes no flag argument and passes 0 as the flag.
        /// </summary>
        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer, game.map.MapChip chip = null) {
            InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, chip);
        }

        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, game.map.MapChip chip = null) {
            // Bits 0 and 1 of zlistBits choose draw lists 0 and 1, and a value of 3 queues the
            // same object in both. Only when a chip is given is slot 11 set to the packed chip
            // key.
            for (var i = (int)0; i < 2; i++) {
                if (bririlin.unity.util.BitUtil.Check(zlistBits, 1 << i)) {
                    //--[team, type, id, depth, sebno, frame, x, y, flag, layer, state]
                    var obj = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, -1, null);
                    if (chip != null) {
                        obj[11] = (chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer());
                    }
                }
            }
        }

        /// <summary>
        /// Takes no flag argument and passes 0 as the flag.
        /// </summary>
        public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, game.map.MapChip chip = null) {
            InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, chip);
        }

        /// <summary>
        /// Works the same way as InsertGameObjectLayer, except that the layer is always -1.
        /// </summary>
        public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, game.map.MapChip chip = null) {
            for (var i = (int)0; i < 2; i++) {
                if (bririlin.unity.util.BitUtil.Check(zlistBits, 1 << i)) {
                    //--[team, type, id, depth, sebno, frame, x, y, flag, layer, state]
                    var obj = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1, -1, null);
                    if (chip != null) {
                        obj[11] = (chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer());
                    }
                }
            }
        }

        /// <summary>
        /// drawTime_ holds the start time and is replaced at the end by the elapsed milliseconds.
        /// errFunc_ and errLine_ mark the point of progress that the error handler reports.
        /// </summary>
        public override void Draw(Graphics g) {
            this.drawTime_ = JSystem.CurrentTimeMillis();
            base.Draw(g);
            errFunc_ = 2;
            errLine_ = 0;
            var test = JSystem.CurrentTimeMillis();
            try {
                var BOTTOM_INFO_BAR = 0;
                // The view size is recomputed from the game view on every draw, and VIEW_H is
                // reset to the configured screen height before returning.
                VIEW_W = view_.GetGameWidth() - VIEW_X;
                VIEW_H = view_.GetGameHeight() - VIEW_Y - BOTTOM_INFO_BAR;
                // In skip mode, the last off-screen frame is stretched over the view and dimmed
                // with half-transparent black. A 240-high band is then centred on it, showing one
                // row per racer.
                if (skipMode_ && (state_ == 1 || state_ == 2 || state_ == 3)) {
                    g.DrawScaledImage(this.offScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H - BOTTOM_INFO_BAR,
                    VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight() - (BOTTOM_INFO_BAR * 100 / this.scale_)
                    );
                    {
                        g.SetColor(0, 0, 0, 128);
                        g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                        var mapH = 240;
                        var mapy = view_.GetGameHeight() / 2 - mapH / 2;
                        apdat_.mapRace_.DrawViewFactorBegin(g, -5, mapy, view_.GetGameWidth() + 10, mapH, loopCounter_ * -10, 10, mapy + 12);
                        var y = mapy + mapH / 2 - 13;
                        var height = 135;
                        var num = this.apdat_.mapRace_.racers_.Count;
                        // Rows are spaced 135 / racer count apart and centred on y. For example, 5
                        // racers give a step of 27 and offsets from -54 to +54.
                        var step = height / num;
                        for (var i = 0; i < this.apdat_.mapRace_.racers_.Count; i++) {
                            var human = this.apdat_.mapRace_.racers_[i];
                            // Each racer's x is eased from its total moving position over the
                            // total distance of all laps.
                            var x = bririlin.unity.graph.Graph.Easing((float)view_.GetGameWidth(), 19, this.apdat_.mapRace_.GetTotalLapsDistance(), human.movingTotalPosition_, 0);
                            var y2 = y - (num - 1) * step / 2 + i * step;
                            var color = -1;
                            // Finished or destroyed racers, and every racer in state 3, advance a
                            // per-racer counter. It flashes colour 5 during the first 10 of every
                            // 20 ticks.
                            if (human.goal_ || human.destroy_ || state_ == 3) {
                                this.skipModeInfo_[i][0]++;
                                if (this.skipModeInfo_[i][0] % 20 < 10) {
                                    color = 5;
                                }
                            }
                            if (human.destroy_) {
                                this.apdat_.resCom_.DrawSeb(g, x, y2, 55, 0);
                                // The destruction animation runs at half the counter rate and
                                // stops drawing once its frames are used up.
                                var f = this.skipModeInfo_[i][0] / 2;
                                if (f < this.apdat_.resCom_.seb[54].GetMaxFrame()) {
                                    this.apdat_.resCom_.DrawSeb(g, x, y2 - 13 + 1f, 54, f);
                                }
                            } else {
                                this.apdat_.DrawCar(g, x - human.car_.GetData().nose_, y2, new game.paint.PaintCar(human.car_, 5, 0, 0, 0), new game.paint.PaintChara(human.GetDriver(), color, -1, 0, -1), 0, -1);
                            }
                            // The gauge anchor starts at the car's nose-adjusted x and moves to
                            // the centre of the first sprite with id 30 in frame 5 of the car's
                            // sheet, if there is one.
                            var imgX2 = x - human.car_.GetData().nose_;
                            foreach (var h in human.car_.GetSeb().GetSprites(5)) {
                                if (h[1] == 30) {
                                    imgX2 = imgX2 + h[6] + h[4] / 2;
                                    break;
                                }
                            }
                            // The team and rank badges show only for the first 20 counts of the
                            // flash counter.
                            if (human.goal_ || state_ == 3) {
                                if (this.skipModeInfo_[i][0] < 20) {
                                    this.apdat_.resRace_.DrawSeb(g, x + 5, y2 - 36 + 1f, 7, human.team_ == 0 ? 0 : 1);
                                    this.apdat_.resRace_.DrawSeb(g, x + 5, y2 - 36 + 1f, 8, human.rank_);
                                }
                            }
                            if (human.team_ == 0 && !human.destroy_) {
                                g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f));
                                this.apdat_.DrawDuraGauge(g, imgX2 - 7f, y2 - 30, 28, human.car_.durability_, human.car_.GetSpeck(0, true, true));
                                g.PopMatrix();
                            }
                            //--煙
                            if (human.team_ == 0 && !human.destroy_) {
                                // Durability is turned into a percentage of spec value 0. At 25 or
                                // below, a smoke puff is spawned whenever the racer's tick counter
                                // is a multiple of nextFreq.
                                var dura = human.car_.durability_ * 100 / human.car_.GetSpeck(0, true, true);
                                var nextFreq = 0;
                                if (dura <= 25) {
                                    nextFreq = bririlin.unity.graph.Graph.Easing(1, 20, 20, dura - 5, 0);
                                }
                                if (nextFreq > 0 && this.skipModeInfo_[i][1] % nextFreq == 0) {
                                    // The random offset in [-6, 5] is pushed six units forward or
                                    // backward along direction 5 of ROTATE8VECTOR.
                                    var offX = Util.Random(12) - 6;
                                    var offY = Util.Random(12) - 6;
                                    var offX2 = (int)(AppData.ROTATE8VECTOR[5][0] * 6);
                                    var offY2 = (int)(AppData.ROTATE8VECTOR[5][1] * 6);
                                    if (Util.Random(2) == 0) {
                                        offX = offX + offX2;
                                        offY = offY + offY2;
                                    } else {
                                        offX = offX - offX2;
                                        offY = offY - offY2;
                                    }
                                    this.skipSmokes_[i].Add(new int[] {
                                        offX, offY, 0
                                    });
                                }
                                var egList = this.skipSmokes_[i];
                                // Each puff rises 2 per tick and shows frame age / 2. Finished
                                // puffs are removed, and the index is stepped back so the next
                                // puff is not skipped.
                                for (var f2 = 0; f2 < egList.Count; f2 = (f2 + 1)) {
                                    var eg = egList[f2];
                                    var fc = eg[2] / 2;
                                    if (fc >= this.apdat_.resCom_.seb[47].GetMaxFrame()) {
                                        egList.RemoveAt(f2); f2 = (f2 - 1);
                                        continue;
                                    }
                                    eg[1] -= 2;
                                    eg[2]++;
                                    this.apdat_.resCom_.DrawSeb(g, x + eg[0], y2 + eg[1], 47, fc);
                                }
                                this.skipModeInfo_[i][1]++;
                            }
                        }
                        apdat_.mapRace_.DrawViewFactorEnd(g);
                    }
                    DrawWindow(g);
                    // Touch input 2 is registered only while the skip overlay is shown in state 1
                    // or 2.
                    if (state_ == 1 || state_ == 2) {
                        surface.GameView.AddTouch(2);
                    }
                }
                else if (this.state_ == 4) {
                    // State 4 draws the ceremony between BeginGLRender and EndGLRender. All
                    // remaining states go to _draw.
                    g.BeginGLRender(true);
                    _celemonyDraw(g);
                    g.EndGLRender(false);
                }
                else {
                    _draw(g);
                }
            } catch (System.Exception ex) {
                if (Config.PRINT) {
                    bririlin.unity.util.Log.Info("errLine=" + errLine_ + " ex=" + exErrLine_);
                }
                // Before rethrowing, the random seed and the two entry pairs from save ints 25–28
                // are added to the error log.
                apdat_.AddErrorLog("sedd=" + randomSeed_ + "\nentry1=" + apdat_.save_.ints[25] + "," + apdat_.save_.ints[26] + "\n" + "entry2=" + apdat_.save_.ints[27] + "," + apdat_.save_.ints[28] + "\n");
                throw ex;
            }
            g.SetOrigin(0, 0);
            // In modes 0 and 2 a black overlay fades from opaque to clear over modeFrame_ 0–5, and
            // mode 1 fades the other way. The render mode is reset to normal afterwards.
            if (mode_ == 0 || mode_ == 2) {
                var a_4 = bririlin.unity.graph.Graph.Easing(255, 0, 5, modeFrame_, 0);
                g.SetRenderMode(1, a_4, 255 - a_4);
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetRenderMode(0, 255, 0);
            } else if (mode_ == 1) {
                var a_6 = bririlin.unity.graph.Graph.Easing(0, 255, 5, modeFrame_, 0);
                g.SetRenderMode(1, a_6, 255 - a_6);
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetRenderMode(0, 255, 0);
            }
            this.drawTime_ = JSystem.CurrentTimeMillis() - this.drawTime_;
            VIEW_H = cfg.MyConfig.GAMESCREEN_HEIGHT - VIEW_Y - BOTTOM_INFO_BAR;
            errFunc_ = -1;
        }
    }
}
