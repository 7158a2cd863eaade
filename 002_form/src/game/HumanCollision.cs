/*
 * Moves a race car one step and resolves its contacts with walls, breakable map chips and other
 * cars, all through the shared fields x_, y_, vx_, vy_, the extra push exVX_/exVY_, rapid_ and the
 * lane value movingLine_. CollisionWall drives _collisionWall up to three times; each pass that
 * hits leaves behind the hit wall and the travelled distance, which CollisionWall then reads for
 * angle, damage and stop checks. CollisionCar finds the nearest car it would overlap next step,
 * trades relative velocity based on tackle skill and GetImpact, applies damage, blow-away and line
 * changes, and lets Avoid pick a new lane for one of the pair. Rejected pushes the car sideways
 * along courseNormal_ away from a nearby car. Move advances the position, breaks chips, spawns
 * splash and drift effects, consumes route nodes and times laps at the start line.
 */
using bririlin.unity.m3d4.util3d;
using data;
using bririlin.unity.math;
using java.util;
using java.lang;
using bririlin.unity.graph;
using game.map;
using main;

namespace game
{
    public partial class Human : dalviren.bsp.IBspObject
    {
        /// <summary>
        /// Runs up to three sweep passes; each hitting pass moves the car to the wall and turns its
        /// velocity into a slide, so the next pass tests the slide. num ends as the count of
        /// hitting passes, from 0 to 3.
        /// </summary>
        public void CollisionWall(float mul)
        {
            // Reset here because each hitting pass of _collisionWall adds its travelled distance
            // to this total.
            _collisionWall_Length = 0;
            int num = 0;
            // The loop stops at the first pass that misses, so hit, hit, miss leaves num at 2.
            for (; num < 3; num++)
            {
                bool ret = _collisionWall(mul);
                if (!ret)
                {
                    break;
                }
            }
            float difx = x_ - oldX_;
            float dify = y_ - oldY_;
            // A wall hit while the car has moved at most 1 unit (squared distance) since
            // oldX_/oldY_ counts as irregular contact. For example a move of (0.6, 0.6) gives 0.72
            // and counts; a move of (1, 0.5) gives 1.25 and only runs the wait down, and
            // irregularCount_ clears once irregularWait_ reaches 0.
            if (num == 0 || (difx * difx + dify * dify) > 1)
            {
                irregularWait_--;
                if (irregularWait_ <= 0)
                {
                    irregularCount_ = 0;
                }
            }
            else
            {
                irregularCount_++;
                irregularWait_ = 4;
            }
            if (num == 0)
            {
                return;
            }

            // The hit wall's direction angle is taken from p1 minus p2, with z negated and 45
            // degrees subtracted, and is then compared with rotate_.
            float wallAngle = BririlinMath.VecToAngle(
                _collisionWall_HitWall.p1_.x_ - _collisionWall_HitWall.p2_.x_,
                -(_collisionWall_HitWall.p1_.z_ - _collisionWall_HitWall.p2_.z_)) -
                45f;
            // The difference is folded into 0..90, so running along the wall either way counts as
            // parallel; for example 170 degrees becomes 10.
            float dif = FastMath.Abs(BririlinMath.GetDifferenceAngle(rotate_, wallAngle));
            if (dif > 90f)
            {
                dif = 180f - dif;
            }
            // Only hits more than 15 degrees off the wall line count as an impact; a 10 degree
            // graze just slides with no damage or experience.
            if (FastMath.Abs(dif) > 15f)
            {
                float backupRapid = rapid_;
                // The new rapid_ is the distance travelled up to the wall this step plus the
                // remaining slide speed, and DamageWall gets both the old and the new value.
                rapid_ = _collisionWall_Length +
                        FastMath.Sqrt(vx_ * vx_ + vy_ * vy_);
                DamageWall(backupRapid, rapid_);
                if (acquireExpHitObjWait_ <= 0)
                {
                    AddAcquireExpValue(AcquireExpType.HitObject);
                }
                // Smoke appears only when the speed loss is larger than GetBrake() and the car is
                // at most 1 high.
                if (backupRapid - rapid_ > GetBrake() && GetH() <= 1)
                {
                    apdat_.AddEffectSmoke((int)x_, (int)y_, 0,
                            vx_, vy_, 0f);
                }
            }

            // If all three passes hit, the car is stuck between walls, so both its velocity and
            // its extra push are cleared.
            if (num >= 3)
            {
                vx_ = 0f;
                vy_ = 0f;
                exVX_ = 0f;
                exVY_ = 0f;
            }
        }


        /// <summary>
        /// Sweeps the segment from (x_, y_) along (vx_ + exVX_, vy_ + exVY_) * mul against the
        /// walls, using world y_ as the walls' z axis. It keeps the nearest crossing and returns
        /// false if there is none. On a hit it moves the car to the crossing, pushed 1 unit along
        /// the wall normal, clears the extra push and sets the velocity toward the wall plane point
        /// of the intended end point.
        /// </summary>
        public bool _collisionWall(float mul)
        {
            float velx = (vx_ + exVX_) * mul;
            float vely = (vy_ + exVY_) * mul;
            float shortLength = float.MaxValue;
            Map.WallObject shortWall = null;

            float lx = x_;
            float ly = y_;
            float lw = velx;
            float lh = vely;
            // The query box must have non-negative width and height. For example, velx = -5 at x =
            // 100 gives lx = 95 and lw = 5.
            if (lw < 0)
            {
                lx += lw;
                lw *= -1;
            }
            if (lh < 0)
            {
                ly += lh;
                lh *= -1;
            }

            Map.WallObject[] list;
            // GetRange returns the number of valid entries, and only that many entries of list are
            // read.
            int node = apdat_.mapRace_.wallBspMap_.GetRange(
                    lx, ly, lw, lh, out list);

            for (int i = 0; i < node; i++)
            {
                Map.WallObject wall = list[i];
                bool hitWall =
                        BririlinMath.CheckHitLinePlane(
                            x_, y_, x_ + velx, y_ + vely,
                            wall.p1_.x_, wall.p1_.z_, wall.p2_.x_, wall.p2_.z_);
                if (!hitWall)
                {
                    continue;
                }
                Vector3D crossP = BririlinMath.GetCrossLine(
                    wall.p1_, wall.p2_,
                    new Vector3D(x_, 0f, y_),
                    new Vector3D(x_ + velx, 0f, y_ + vely));
                // Squared distance is enough to find the nearest crossing and saves a square root
                // per wall.
                float crossLength = (crossP.GetX() - x_) * (crossP.GetX() - x_) +
                (crossP.GetZ() - y_) * (crossP.GetZ() - y_);
                if (crossLength < shortLength)
                {
                    shortLength = crossLength;
                    shortWall = wall;

                    // _collisionWall_hit is a shared field that ends up holding the nearest
                    // crossing point, and it is read below through the hit alias.
                    _collisionWall_hit.Set(crossP);
                }
            }
            // With no crossing, the position, velocity and hit fields stay as they were, and
            // CollisionWall ends its loop.
            if (shortWall == null)
            {
                return false;
            }

            //壁の当たり判定
            Vector3D plane_p = BririlinMath.GetCrossPlane(
                shortWall.p1_,
                shortWall.p2_,
                new Vector3D(x_ + velx, 0f, y_ + vely));

            //壁までの距離
            Vector3D hit = _collisionWall_hit;
            // The hit point and the slide target are both offset by this margin along
            // shortWall.normal_. plane_p is GetCrossPlane's point for the intended end position
            // and wall, and the slide velocity below runs from the new position to that point.
            float _margin = 1;

            //             車が壁に当たった時点での座標
            float _hitX = hit.GetX() + shortWall.normal_.x_ * _margin;
            float _hitZ = hit.GetZ() + shortWall.normal_.z_ * _margin;
            float l = (_hitX - x_);
            float m = (_hitZ - y_);
            // This total is summed over all hitting passes and gives CollisionWall the distance it
            // uses in the new rapid_.
            _collisionWall_Length += FastMath.Sqrt(l * l + m * m);
            x_ = _hitX;
            y_ = _hitZ;
            // The extra push is cleared, so the next pass and later movement use only the slide
            // velocity set below.
            exVX_ = exVY_ = 0.0f;
            //v0はライン上、vは壁方向 垂線ベクトルを引いて滑る
            vx_ = (plane_p.GetX() + shortWall.normal_.x_ * _margin) - x_;
            vy_ = (plane_p.GetZ() + shortWall.normal_.z_ * _margin) - y_;

            // A new eight-value array holds the wall endpoints, the wall normal and the raw
            // crossing point (without the margin), in x/z pairs.
            hitLine_ = new float[]{
                shortWall.p1_.x_,
                shortWall.p1_.z_,
                shortWall.p2_.x_,
                shortWall.p2_.z_,
                shortWall.normal_.x_,
                shortWall.normal_.z_,
                hit.GetX(),
                hit.GetZ()};

            // CollisionWall reads this wall after the loop to compute the hit angle.
            _collisionWall_HitWall = shortWall;
            return true;
        }

        /// <summary>
        /// Tests this car's bounding circle, moved ahead by vx_/vy_ * mul, against every other car
        /// in humans_[1] at its own next position. It skips destroyed cars, cars with state_ 4,
        /// cars on a different sky-collision layer and blown cars, and keeps the nearest car that
        /// overlaps. It then settles that single contact.
        /// </summary>
        public void CollisionCar(float mul)
        {
            float velx = vx_ * mul;
            float vely = vy_ * mul;
            Human collisionCar = null;
            float collisionLen = float.MaxValue;

            float hitRadius = GetHitRadius();
            float boundingCircleX = GetBoundingCircleX();
            float boundingCircleY = GetBoundingCircleY();

            // A car whose blow_ is positive takes part in no car contact, whichever side starts
            // the check.
            if (blow_ > 0)
            {
                return;
            }
            for (int i = 0; i < apdat_.humans_[1].Size(); i++)
            {
                Human human = (Human)apdat_.humans_[1].ElementAt(i);
                if (human == this || human.destroy_ || human.state_ == 4 || IsSkyCollision() != human.IsSkyCollision())
                {
                    continue;
                }

                if (human.blow_ > 0)
                {
                    continue;
                }
                float dx = human.GetBoundingCircleX() - boundingCircleX;
                float dy = human.GetBoundingCircleY() - boundingCircleY;
                // The distance uses the predicted next positions of both cars, not their current
                // positions.
                dx = human.GetBoundingCircleX() + human.vx_ * mul - (boundingCircleX + velx);
                dy = human.GetBoundingCircleY() + human.vy_ * mul - (boundingCircleY + vely);
                float r = hitRadius + human.GetHitRadius();
                float len = dx * dx + dy * dy;
                // For example, radii 8 and 6 give r = 14 and r² = 196, so a squared distance of
                // 150 counts as contact.
                if (len < r * r)
                {
                    if (len < collisionLen)
                    {
                        collisionCar = human;
                        collisionLen = len;
                    }
                }
            }
            if (collisionCar == null)
            {
                return;
            }

            // Each contact with the tackle target counts up, and the second one clears tackleCar_;
            // the same applies to the other car.
            if (tackleCar_ == collisionCar)
            {
                if (++tackleCount_ >= 2)
                {
                    tackleCar_ = null;
                }
            }
            if (collisionCar.tackleCar_ == this)
            {
                if (++collisionCar.tackleCount_ >= 2)
                {
                    collisionCar.tackleCar_ = null;
                }
            }

            float dr = hitRadius + collisionCar.GetHitRadius();
            float dp = collisionCar.movingPosition_ - movingPosition_;
            // The cars count as side by side when their movingPosition_ values differ by less than
            // dr - 1; dr = 14 gives -13 < dp < 13.
            bool isSidePass = -(dr) + 1f < dp && dp < dr - 1f;

            // GetImpact returns 0 when this car's own motion causes the contact, 1 when the other
            // car's motion does, and -1 when neither can be singled out.
            int impact = GetImpact(collisionCar);
            if (bririlin.common.cfg.Config.PRINT)
            {
                if (team_ == 0 || collisionCar.team_ == 0)
                {
                    if (impact == -1)
                    {
                        bririlin.unity.util.Log.Info("衝撃:両方");
                    }
                    else if ((impact == 0 && team_ == 0) || (impact == 1 && collisionCar.team_ == 0))
                    {
                        bririlin.unity.util.Log.Info("衝撃:自分から");
                    }
                    else
                    {
                        bririlin.unity.util.Log.Info("衝撃:相手から");
                    }
                }
            }

            // Relative velocity, the other car's velocity minus this car's.
            velx = collisionCar.vx_ - vx_;
            vely = collisionCar.vy_ - vy_;
            float mulMe = 1f;
            float mulYou = 1f;



            if (team_ == 0)
            {
                int type = GetRoadType();
                if (type == 3 && speck_[BSMOKE_RATIO] < SCR_HEAP_UP)
                {
                    mulMe = 1f;
                }
                else
                {
                    mulMe = 0.5f;
                }
            }

            if (collisionCar.team_ == 0)
            {
                int type = collisionCar.GetRoadType();
                if (type == 3 && collisionCar.speck_[BSMOKE_RATIO] < SCR_HEAP_UP)
                {
                    mulYou = 1f;
                }
                else
                {
                    mulYou = 0.5f;
                }
            }

            // Higher tackle skill wins. An active tackle on the other car or a rocket headbutt
            // adds 100, and because of the else-if only one side can get the bonus.
            int myRank = GetSkillValue(SkillData.Script.Tackle);
            int youRank = collisionCar.GetSkillValue(SkillData.Script.Tackle);

            if (tackleCar_ == collisionCar || IsRocketHeadButt())
            {
                myRank += 100;
            }
            else if (collisionCar.tackleCar_ == this || collisionCar.IsRocketHeadButt())
            {
                youRank += 100;
            }

            // The winner keeps its velocity and the loser takes twice the relative velocity. For
            // example, this vx 2 and other vx 6 give velx = 4; if this car wins, the other gets 6
            // - 8 = -2. With factors 1 and 1 the cars simply swap, to 6 and 2.
            if (myRank > youRank)
            {
                mulMe = 0f;
                mulYou = 2f;
            }
            else if (myRank < youRank)
            {
                mulMe = 2f;
                mulYou = 0f;
            }
            else
            {
                mulMe = 1f;
                mulYou = 1f;
                // On a tie, the car whose own motion caused the contact keeps its velocity and the
                // other takes the double change.
                if (impact == 0)
                {
                    mulMe = 0f;
                    mulYou = 2f;
                }
                else if (impact == 1)
                {
                    mulMe = 2f;
                    mulYou = 0f;
                }
            }

            vx_ += velx * 1f * mulMe;
            vy_ += vely * 1f * mulMe;
            collisionCar.vx_ += -velx * 1f * mulYou;
            collisionCar.vy_ += -vely * 1f * mulYou;

            // The same change also goes into the extra push, which _collisionWall and Rejected add
            // on top of vx_/vy_.
            exVX_ += velx * 1f * mulMe;
            exVY_ += vely * 1f * mulMe;
            collisionCar.exVX_ += -velx * 1f * mulYou;
            collisionCar.exVY_ += -vely * 1f * mulYou;

            // Damage is applied only when a team 0 car is involved; both cars take the size of the
            // relative speed, and the square root is skipped when it is zero.
            if (team_ == 0 || collisionCar.team_ == 0)
            {
                float len = velx * velx + vely * vely;
                if (len > 0)
                {
                    len = FastMath.Sqrt(len);
                }
                DamageCar(len);
                collisionCar.DamageCar(len);
                if (team_ == 0 && acquireExpHitCarWait_ <= 0)
                {
                    AddAcquireExpValue(AcquireExpType.HitCar);
                }
                if (collisionCar.team_ == 0 && collisionCar.acquireExpHitCarWait_ <= 0)
                {
                    collisionCar.AddAcquireExpValue(AcquireExpType.HitCar);
                }
            }


            // Any pass target link between the two cars is dropped after contact.
            if (passCar_ == collisionCar)
            {
                passCar_ = null;
            }
            if (collisionCar.passCar_ == this)
            {
                collisionCar.passCar_ = null;
            }

            // A car that was not tackling its partner loses its planned line change.
            if (tackleCar_ != collisionCar)
            {
                changeLine_ = -1;
            }
            if (collisionCar.tackleCar_ != this)
            {
                collisionCar.changeLine_ = -1;
            }

            // The car being tackled loses 30% of rapid_.
            if (tackleCar_ == collisionCar)
            {
                collisionCar.rapid_ *= 0.7f;
            }
            if (collisionCar.tackleCar_ == this)
            {
                rapid_ *= 0.7f;
            }

            // 吹っ飛ばす
            if (IsRocketHeadButt())
            {
                // A headbutt blows the other car away only if it is not already blown and
                // DotProduct reports it ahead along this car's velocity. It then sets a blow of
                // scale 10 for time 8 without spin, cuts rapid_ to 30%, plays a sound and places a
                // hit effect halfway between the cars.
                if (collisionCar.blow_ == 0)
                {
                    if (BririlinMath.DotProduct(x_, y_, x_ + vx_, y_ + vy_, collisionCar.x_, collisionCar.y_) > 0)
                    {
                        collisionCar.blow_ = 1;
                        collisionCar.blowScale_ = 10;
                        collisionCar.blowTime_ = 8;
                        collisionCar.blowSpin_ = (false);
                        collisionCar.rapid_ *= 0.3f;
                        PlaySe(75);
                        apdat_.AddEffectHit(
                            x_ + (collisionCar.x_ - x_) / 2,
                            y_ + (collisionCar.y_ - y_) / 2,
                            10f,
                            collisionCar.vx_ * 0.3f,
                            collisionCar.vy_ * 0.3f);
                    }
                }
            }
            // The same blow-away, with the roles swapped, for a headbutt from the other car.
            if (collisionCar.IsRocketHeadButt())
            {
                if (blow_ == 0)
                {
                    if (BririlinMath.DotProduct(collisionCar.x_, collisionCar.y_,
                            collisionCar.x_ + collisionCar.vx_,
                            collisionCar.y_ + collisionCar.vy_, x_, y_) > 0)
                    {
                        blow_ = 1;
                        blowScale_ = 10;
                        blowTime_ = 8;
                        blowSpin_ = false;
                        rapid_ *= 0.3f;
                        collisionCar.PlaySe(75);
                        apdat_.AddEffectHit(
                            x_ + (collisionCar.x_ - x_) / 2,
                            y_ + (collisionCar.y_ - y_) / 2,
                            10f,
                            vx_ * 0.3f,
                            vy_ * 0.3f);
                    }
                }
            }

            // A pending route rebuild on a front node with flag 32 is brought forward to the next
            // countdown step, for both cars.
            if (route_.Size() > 0)
            {
                RaceRouteNode r = (RaceRouteNode)route_.FirstElement();
                if (r.Check(32) && r.remakeRouteWait_ > 0)
                {
                    r.remakeRouteWait_ = 1;
                }
            }
            if (collisionCar.route_.Size() > 0)
            {
                RaceRouteNode r = (RaceRouteNode)collisionCar.route_.FirstElement();
                if (r.Check(32) && r.remakeRouteWait_ > 0)
                {
                    r.remakeRouteWait_ = 1;
                }
            }

            // The sound and 50 ms vibration happen only for tackle contacts.
            if (tackleCar_ == collisionCar || collisionCar.tackleCar_ == this)
            {
                PlaySe(50);
                Vibrator(50L);
            }

            // A headbutting car never makes either car change line.
            bool avoidRaces = true;
            //体当たりの場合
            if (IsRocketHeadButt())
            {
                avoidRaces = false;
            }


            if (avoidRaces)
            {
                bool retAv = true;
                // 両者がインコースの場合
                if (isSidePass)
                {
                    if (movingLine_ > 50f && movingLine_ > collisionCar.movingLine_)
                    {
                        retAv = false;
                    }
                    if (50f > movingLine_ && collisionCar.movingLine_ > movingLine_)
                    {
                        retAv = false;
                    }
                }
                else if (dp < 0)
                {
                    retAv = false;
                }
                if (tackleCar_ == collisionCar)
                {
                    retAv = false;
                    collisionCar.tackleSlowWait_ = 60;
                }
                if (collisionCar.tackleCar_ == this)
                {
                    retAv = true;
                    tackleSlowWait_ = 60;
                }
                // If the first car finds no free line, Avoid returns false and the other car tries
                // instead.
                if (retAv)
                {
                    bool ret;
                    ret = Avoid(collisionCar);
                    if (!ret)
                    {
                        ret = collisionCar.Avoid(this);
                    }
                }
                else
                {
                    bool ret;
                    ret = collisionCar.Avoid(this);
                    if (!ret)
                    {
                        ret = Avoid(collisionCar);
                    }
                }
            }





        }

        /// <summary>
        /// Finds out whose motion brings two cars into contact. It binary-searches the time t in
        /// 0..1, over one unscaled velocity step, for the first overlap. At each t without overlap
        /// it tests moving only A to t = 1 and then only B to t = 1. It returns 0 if only A's move
        /// causes contact and 1 if only B's does, and -1 if the cars overlap already or ten
        /// halvings settle nothing.
        /// </summary>
        private int GetImpact(Human hit)
        {
            UnityEngine.Vector2 posA = new UnityEngine.Vector2(GetBoundingCircleX(), GetBoundingCircleY());
            UnityEngine.Vector2 dirA = new UnityEngine.Vector2(vx_, vy_);
            float rA = GetHitRadius();
            UnityEngine.Vector2 posB = new UnityEngine.Vector2(hit.GetBoundingCircleX(), hit.GetBoundingCircleY());
            UnityEngine.Vector2 dirB = new UnityEngine.Vector2(hit.vx_, hit.vy_);
            float rB = hit.GetHitRadius();

            // 現在位置で既に接触していたら、双方1倍を返す
            if (CheckHitCircle(posA, rA, posB, rB))
            {
                return -1;
            }

            const int RATIO = 10;
            const float ZERO = 0;
            const float ONE = 1;
            float min = ZERO;
            float max = ONE;
            // Trace: mid starts at 0.5; an overlap there sets max 0.5 and mid 0.25; no overlap at
            // 0.25 sets min 0.25 and mid 0.375.
            float mid = min + (max - min) / 2;
            for (int i = 0; i < RATIO; i++)
            {
                UnityEngine.Vector2 tA = posA + dirA * mid;
                UnityEngine.Vector2 tB = posB + dirB * mid;
                float amari = ONE - mid;

                if (CheckHitCircle(tA, rA, tB, rB))
                {
                    max = mid;
                    mid = min + (max - min) / 2;
                }
                else
                {
                    // A is moved on to t = 1 (mid + amari) while B is held at mid; collisionB does
                    // the reverse.
                    bool collisionA = CheckHitCircle(
                    tA + dirA * amari,
                    rA,
                    tB,
                    rB);
                    bool collisionB = CheckHitCircle(
                    tA,
                    rA,
                    tB + dirB * amari,
                    rB);
                    // Only a one-sided result decides; if both or neither moves make contact, the
                    // search narrows the interval and goes on.
                    if (collisionA != collisionB)
                    {
                        if (collisionA)
                        {
                            // 自分が弱い, hitは１倍
                            return 0;
                        }
                        else if (collisionB)
                        {
                            // 相手が弱い, hitは０倍
                            return 1;
                        }
                    }

                    min = mid;
                    mid = min + (max - min) / 2;
                }
            }
            return -1;
        }

        /// <summary>
        /// Spreads the velocities of two cars into their extra pushes. In the first branch, with b
        /// = COMPETESLOW_REVISION, me keeps b of its own velocity and gains (1 - b) of you's, and
        /// you gains b of me's. For example, b = 0.5, me vx 4 and you vx 2 add -1 to me and 2 to
        /// you. Otherwise both sides use 0.5.
        /// </summary>
        private void CollisionCar(Human hit)
        {
            int impact = GetImpact(hit);
            if (impact == 0 || impact == -1)
            {
                Human me = this;
                Human you = hit;
                if (impact == 1)
                {
                    me = hit;
                    you = this;
                }
                float backup = COMPETESLOW_REVISION;
                me.exVX_ +=
                        -me.vx_ * (1f - backup) + you.vx_ * (1f - backup);
                me.exVY_ +=
                        -me.vy_ * (1f - backup) + you.vy_ * (1f - backup);

                you.exVX_ += me.vx_ * backup;
                you.exVY_ += me.vy_ * backup;
            }
            else
            {
                float backup = 0.5f;
                exVX_ += -vx_ * (1f - backup) + hit.vx_ * (1f - backup);
                exVY_ += -vy_ * (1f - backup) + hit.vy_ * (1f - backup);
                hit.exVX_ += -hit.vx_ * backup + vx_ * (1f - backup);
                hit.exVY_ += -hit.vy_ * backup + vy_ * (1f - backup);
            }
        }

        /// <summary>
        /// The comparison is strict, so circles that only touch do not hit; radii 3 and 3 at
        /// distance 6 return false.
        /// </summary>
        private bool CheckHitCircle(UnityEngine.Vector2 pos1, float rad1, UnityEngine.Vector2 pos2, float rad2)
        {
            float difx = pos2.x - pos1.x;
            float dify = pos2.y - pos1.y;
            float r = rad1 + rad2;
            return (difx * difx + dify * dify) < r * r;
        }

        public void Rejected()
        {
            if (movingLine_ <= 10 || 90 <= movingLine_)
            {
                return;
            }
            if (CheckAura())
            {
                return;
            }
            if (IsRocketHeadButt())
            {
                return;
            }

            float cx = GetBoundingCircleX();
            float cy = GetBoundingCircleY();

            float velx = vx_ + exVX_;
            float vely = vy_ + exVY_;
            float hitRadius = GetHitRadius();
            Human collisionCar = null;
            float collisionLen = float.MaxValue;
            for (int i = 0; i < apdat_.humans_[1].Size(); i++)
            {
                Human human = (Human)apdat_.humans_[1].ElementAt(i);
                if (human == this || human.state_ == 4 || IsSkyCollision() != human.IsSkyCollision() ||
                    human == tackleCar_ || human.tackleCar_ == this)
                {
                    continue;
                }
                if (human.IsRocketHeadButt())
                {
                    continue;
                }

                const float lv = 2f;

                // The predicted positions here include the extra push and are not scaled by mul.
                float dx = human.GetBoundingCircleX() + human.vx_ + human.exVX_ - (cx + velx);
                float dy = human.GetBoundingCircleY() + human.vy_ + human.exVY_ - (cy + vely);
                float r = (hitRadius + lv) + (human.GetHitRadius() + lv);
                float len = dx * dx + dy * dy;
                if (len < collisionLen && len < r * r)
                {
                    collisionLen = len;
                    collisionCar = human;
                }
            }
            if (collisionCar != null)
            {
                int d = 0;
                if (movingLine_ < collisionCar.movingLine_)
                {
                    d = -1;
                }
                else
                {
                    d = 1;
                }

                if (d == -1 && movingLine_ < 15f)
                {
                    d = 1;
                }
                if (d == 1 && movingLine_ > (100 - 15))
                {
                    d = -1;
                }

                float distV = (hitRadius + 2) + (collisionCar.GetHitRadius() + 2);

                collisionLen = FastMath.Sqrt(collisionLen);
                // The overlap depth is capped at 3, and half of it is applied. For example, distV
                // 18 and distance 16 give 2, which becomes 1 unit along courseNormal_ times d.
                float len = AppData.ClampMax(distV - collisionLen, 3f);
                float plusX = courseNormal_.GetX() * len * d / 2;
                float plusZ = courseNormal_.GetZ() * len * d / 2;

                // 現在速度から、衝突ベクトル成分を引く。

                // 方向ベクトル
                float normalX = nvy_;
                // (nvy_, -nvx_) is perpendicular to (nvx_, nvy_). k comes from DotProduct of that
                // direction and the push, and the direction scaled by k is added onto the push.
                float normalZ = -nvx_;
                // 位置と現在速度から、衝突までの計算
                float k = 0;
                k = BririlinMath.DotProduct(normalX, normalZ, plusX, plusZ);
                plusX += normalX * k;
                plusZ += normalZ * k;


                // The push is added to both the velocity and the extra push.
                vx_ += plusX;
                vy_ += plusZ;
                exVX_ += plusX;
                exVY_ += plusZ;
            }
        }

        /// <summary>
        /// Tries to move this car to a lane l = GetLineWidth(sum of radii) + 10 away from the
        /// target's line. It tries the side given by s first and then the other side. A lane counts
        /// only if it lies between SCR_CHINDON and 86 and CheckLineChange accepts it. Tackle
        /// partners never avoid each other, and the method returns false when no lane fits.
        /// </summary>
        public bool Avoid(Human target)
        {
            //避けるということ、現在地は透過
            if (target == tackleCar_)
            {
                return false;
            }
            if (target.tackleCar_ == this)
            {
                return false;
            }
            float width = GetLineWidth(GetHitRadius() + target.GetHitRadius());
            // NaN marks that no lane has been found yet.
            float line = float.NaN;
            float l = width + 10f;
            int s = 1;
            if (movingLine_ > target.movingLine_)
            {
                s = -1;
            }
            int ignore = (int)(target.movingLine_ + (l * s));
            if ((SCR_CHINDON <= ignore && ignore <= (100 - 14)) && CheckLineChange(ignore))
            {
                line = ignore;
            }
            else
            {
                ignore = (int)(target.movingLine_ + (l * -s));
                if ((SCR_CHINDON <= ignore && ignore <= (100 - 14)) && CheckLineChange(ignore))
                {
                    line = ignore;
                }
            }
            if (float.IsNaN(line))
            {
                return false;
            }
            ChangeLine((int)line, target);
            return true;
        }

        /// <summary>
        /// Advances the position by vx_/vy_ * mul only; the extra push affects collision sweeps,
        /// not this step. While goal_ is set, goalFrame_ counts up, and for goalFrame_ below 20 the
        /// goal camera follows by an eased percentage of the step, divided by 100.
        /// </summary>
        public bool Move(float mul)
        {
            float velx = vx_ * mul;
            float vely = vy_ * mul;
            x_ += velx;
            y_ += vely;
            if (goal_)
            {
                goalFrame_++;
            }
            if (goal_ && goalFrame_ < 20)
            {
                float camx = velx;
                float camy = vely;
                goalCamX_ += camx * Graph.Easing(50, 0, 20,
                    goalFrame_, 80) / 100;
                goalCamY_ += camy * Graph.Easing(50, 0, 20,
                    goalFrame_, 80) / 100;
            }
            {
                // The map chips under the car are scanned from last to first, and only those with
                // flag 16 are tested. A line is taken from TIRE_COLLISION by the chip frame modulo
                // the table length and offset by the chip's isometric position. A side of 0 or
                // more halves the extra push, cuts rapid_ to 70% when above 2, destroys the chip
                // and ends the scan.
                MapChip[] chips = apdat_.mapRace_.GetMapChips(x_, y_);
                if (chips != null)
                {
                    for (int i = chips.Length - 1; i >= 0; i--)
                    {
                        if (chips[i].Check(16))
                        {
                            int[] iso = apdat_.GetIsometric(
                                    chips[i].GetXi(),
                                    chips[i].GetYi());

                            int[] hit = AppData.TIRE_COLLISION[chips[i].GetFrame() % AppData.TIRE_COLLISION.Length];
                            int side = BririlinMath.GetLineSide(
                                    (int)x_, (int)y_,
                                    iso[0] + hit[0], iso[1] + hit[1],
                                    iso[0] + hit[2], iso[1] + hit[3]);
                            if (side >= 0)
                            {
                                exVX_ /= 2;
                                exVY_ /= 2;
                                if (rapid_ > 2f)
                                {
                                    rapid_ = rapid_ * 70 / 100;
                                }
                                apdat_.mapRace_.Destruct(chips[i],
                                        true, true, false);

                                if (acquireExpHitObjWait_ <= 0)
                                {
                                    AddAcquireExpValue(AcquireExpType.HitObject);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // GetGeology returns -1 for no geology, and then no splash is made.
            int geo = GetGeology(false);
            int[] geoData = null;
            if (geo != -1)
            {
                geoData = data.ChipModel.GEOLOGYPARAMS[geo];
            }
            // geoFrame_ counts consecutive grounded steps (GetH() <= 1) on geology; any step that
            // does not advance it resets it to 0.
            int backupFrame = geoFrame_;
            if (GetH() <= 1 && geoData != null)
            {

                float dispDx = -AppData.ROTATE8VECTOR[dir_][0];
                float dispDy = -AppData.ROTATE8VECTOR[dir_][1];
                if (geoData[2] == 1)
                {
                    AddGeologySplash(geo);
                }
                else
                {
                    AddGeologySplash(geo);
                }
                geoFrame_++;
            }
            if (geoFrame_ == backupFrame)
            {
                geoFrame_ = 0;
            }

            // Drift smoke is placed behind the car, 18 units back or SCR_HEAP_UP back for
            // directions 3 and 7, only on plain ground or geology whose third value is 0.
            // driftFrame_ % 2 alternates the effect, and the count resets whenever no smoke can be
            // made.
            if (drift_)
            {
                if (geoData == null || geoData[2] == 0)
                {
                    int dir = GetDirect();
                    int dis = 18;
                    if (dir == 3 || dir == 7)
                    {
                        dis = SCR_HEAP_UP;
                    }
                    int cx = (int)(x_ - AppData.ROTATE8VECTOR[dir][0] * dis);
                    int cy = (int)(y_ - AppData.ROTATE8VECTOR[dir][1] * dis);

                    if (GetH() <= 1)
                    {
                        apdat_.AddEffectDriftSmoke(cx, cy, 0,
                        vx_, vy_, 0f, GetDirect(), driftFrame_ % 2);
                    }
                    driftFrame_++;
                }
                else
                {
                    driftFrame_ = 0;
                }
            }
            else
            {
                driftFrame_ = 0;
            }
            // The loop keeps removing completed front route nodes in the same step until the front
            // node is not yet reached.
            DamageFrame();

            bool next = false;
            while (!next)
            {
                next = true;


                if (route_.Size() > 0)
                {
                    RaceRouteNode r = (RaceRouteNode)route_.FirstElement();
                    bool removeCheck = false;

                    // ノードに回転が設定されている場合、その回転に合わせ終了する
                    if (r.Check(16))
                    {
                        // A node with flag 16 is complete when rotate_ is within 1 degree of
                        // targetRot_ across the wrap. For example, rotate 350 and target 5 differ
                        // by 345, so the target becomes 365 and the difference 15.
                        float tRot = r.targetRot_;
                        float dRot = JMath.Abs(rotate_ - tRot);
                        if (dRot > 180)
                        {
                            if (rotate_ < tRot)
                            {
                                tRot -= 360;
                            }
                            else
                            {
                                tRot += 360;
                            }
                            dRot = JMath.Abs(rotate_ - tRot);
                        }
                        if (dRot < 1)
                        {
                            removeCheck = true;
                        }
                    }

                    // Nodes not completed by rotation are tested by CheckNode on the position.
                    if (!removeCheck)
                    {
                        removeCheck = CheckNode(r, x_, y_);
                    }

                    if (removeCheck)
                    {
                        if (r.Check(2))
                        {
                            // 何もしなくても移動関係のメソッドである程度補助
                        }
                        // Flag 256 starts a drift, flag 4 moves the target section on modulo the
                        // course length, and flag 8 gives cornering experience for the node radius
                        // and resets the cornering state.
                        if (r.Check(256))
                        {
                            drift_ = true;
                        }
                        if (r.Check(4))
                        {
                            if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 0)
                            {
                                //ラップ周回ＯＫ
                                SetTargetSection((targetSection_ + 1) % apdat_.mapRace_.course_.Length);
                            }
                            else
                            {
                                SetTargetSection((targetSection_ + 1) % apdat_.mapRace_.course_.Length);
                            }
                        }
                        if (r.Check(8))
                        {
                            AddAcquireExpValue(AcquireExpType.Cornering, new int[] { (int)r.cornerRadius_ });
                            corneringRevision_ = 0;
                            startCornering_ = false;
                            startStriaght_ = false;
                        }
                        route_.RemoveElementAt(0);
                        next = false;
                    }
                }
            }


            // radius is this step's lap time share. When the line is crossed, the part before the
            // crossing goes to the finishing lap, and what is left is added to the new lap below.
            int radius = 50;
            if (!goal_)
            {
                // The start line is checked only for type_ 1 cars in section 0, with the old and
                // new positions and the line origin changed to top view.
                if (type_ == 1 && GetThisSection() == 0)
                {
                    Vector3D orgin = apdat_.mapRace_.startLinePoint_;
                    int[] iso1 = null;
                    iso1 = apdat_.TransormTopView((int)oldX_, (int)oldY_);
                    int x1 = iso1[0];
                    int y1 = iso1[1];
                    iso1 = apdat_.TransormTopView((int)x_, (int)y_);
                    int x = iso1[0];
                    int y = iso1[1];
                    iso1 = apdat_.TransormTopView((int)orgin.GetX(), (int)orgin.GetZ());
                    int ox = iso1[0];
                    int oy = iso1[1];

                    bool isLine = false;
                    float ratio = 0;
                    // Each courseDirection_ value checks a crossing along one axis in one sense.
                    // ratio is the part of the step that lies past the line; for example x1 = 105,
                    // x = 97 and ox = 100 give 3/8 = 0.375.
                    if (apdat_.mapRace_.courseDirection_ == 3 && (x - ox) <= 0 && (x1 - ox) > 0)
                    {
                        isLine = true;
                        ratio = FastMath.Abs(ox - x) / FastMath.Abs(x - x1);
                    }
                    if (apdat_.mapRace_.courseDirection_ == 1 && (x - ox) >= 0 && (x1 - ox) < 0)
                    {
                        isLine = true;
                        ratio = FastMath.Abs(ox - x) / FastMath.Abs(x - x1);
                    }
                    if (apdat_.mapRace_.courseDirection_ == 0 && (y - oy) <= 0 && (y1 - oy) > 0)
                    {
                        isLine = true;
                        ratio = FastMath.Abs(oy - y) / FastMath.Abs(y - y1);
                    }
                    if (apdat_.mapRace_.courseDirection_ == 2 && (y - oy) >= 0 && (y1 - oy) < 0)
                    {
                        isLine = true;
                        ratio = FastMath.Abs(oy - y) / FastMath.Abs(y - y1);
                    }
                    if (isLine)
                    {
                        //次の周回でラインをまたいだ
                        if (startLine_)
                        {
                            if (500f < JMath.Abs(lapTotalMovePosition_
                                    - movingTotalPosition_))
                            {
                                if (!JFloat.IsNaN(ratio))
                                {
                                    // With ratio 0.375, back = (int)18.75 = 18 goes to the
                                    // finishing lap and radius keeps 32 for the new one.
                                    int back = (int)(radius * ratio);
                                    back = AppData.ClampMax(back, radius);
                                    lapTime_[thisLap_] += back;
                                    radius -= back;
                                }

                                // thisLap_ never goes past the number of laps.
                                if (thisLap_ < lapTime_.Length)
                                {
                                    thisLap_++;
                                }

                                showRankWait_ = STARTDASH_LENGTH;
                                lapTotalMovePosition_ = movingTotalPosition_;

                                // Finishing the last lap sets the goal once (goalTime_ starts at
                                // -1) with the summed lap times and fixes the goal and camera
                                // position.
                                if (thisLap_ == lapTime_.Length
                                        && goalTime_ == -1)
                                {
                                    goalReserve_ = true;
                                    goalTime_ = 0;
                                    for (int i = 0; i < lapTime_.Length; i++)
                                    {
                                        goalTime_ += (int)lapTime_[i];
                                    }
                                    goalCamX_ = goalX_ = x_;
                                    goalCamY_ = goalY_ = y_;
                                }
                            }
                        }
                        else
                        {
                            lapTotalMovePosition_ = movingTotalPosition_;
                            startLine_ = true;
                        }
                    }
                }

                // The bound check keeps the index inside lapTime_ once all laps are done.
                if (measureTime_ && thisLap_ < lapTime_.Length)
                {
                    lapTime_[thisLap_] += radius;
                }
            }

            // The moving position is updated after the position change and node removal above, and
            // the method returns true on every path.
            UpdateMovingPosition();
            return true;
        }

    }
}
