/*
 * Extends Human with route-following movement, lookups of character and car data, a binary save
 * and load of its state, speed rules, two speech-bubble slots, height lookup and race-course
 * targeting with drift choices. Most methods read shared game state through the static
 * Human.apdat_, such as the map factory, the race map, the save data and the data tables.
 * MoveStart turns a route map into a chain of move commands and returns the last point it queued.
 * Serialize and Deserialize must write and read the same fields in the same order, and Deserialize
 * rebuilds derived state only after every field is read.
 */
using System;
using System.Collections.Generic;
using data;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.util;
using main;

namespace game
{
    public partial class Human : dalviren.bsp.IBspObject
    {
        /// <summary>
        /// Builds a path from the current position to the pixel target (x, y) and queues one move
        /// command per path point. Pass a prebuilt nodeMap to reuse it, or null to compute one
        /// here. A non-null queue is an extra point that may be added after the goal. Returns the
        /// shared moveStart_tmp array holding the last queued point, so the same instance comes
        /// back on every call.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, game.map.RouteMap nodeMap, int[] queue)
        {
            game.map.Map map = Human.apdat_.mapFactory_;
            java.util.Vector routeNodes = new java.util.Vector();
            int[] cellLocation = map.GetCellLocation((int)this.x_, (int)this.y_);
            // Both start and goal cells are clamped into the grid, so a position off the map still
            // indexes a valid Route entry.
            int startX = global::main.AppData.Clamp(cellLocation[0], 0, map.GetWidthNum() - 1);
            int startY = global::main.AppData.Clamp(cellLocation[1], 0, map.GetHeightNum() - 1);
            cellLocation = map.GetCellLocation(x, y);
            int goalX = global::main.AppData.Clamp(cellLocation[0], 0, map.GetWidthNum() - 1);
            int goalY = global::main.AppData.Clamp(cellLocation[1], 0, map.GetHeightNum() - 1);
            int dest_dir = this.dir_;
            // For type 1 the direction handed to the route search is halved.
            if (this.type_ == 1)
            {
                dest_dir /= 2;
            }
            // The route search runs only when the caller supplied no map.
            if (nodeMap == null)
            {
                nodeMap = map.GetRouteMap(this.type_ == 1, startX, startY, goalX, goalY, dest_dir, true, null);
            }
            game.map.RouteNode routeNode = nodeMap.Route[goalY][goalX];
            // A goal node without bit 1 of flag_ set was not reached by the search, so the nearest
            // reachable neighbour stands in for it.
            bool unreachable = (routeNode.flag_ & 1) == 0;
            if (unreachable)
            {
                routeNode = Human.apdat_.GetNearNeighborNode(nodeMap, goalX, goalY, -1);
            }
            if (routeNode != null)
            {
                int offsetX = goalX - routeNode.x_;
                int offsetY = goalY - routeNode.y_;
                x += (offsetX - offsetY) * 2 * offset;
                y += (offsetX + offsetY) * offset;
            }
            // With no reachable neighbour, the lowest map chip near the goal and its own nearest
            // reachable neighbour are tried instead. The offset shift above is not applied on this
            // branch.
            if (routeNode == null)
            {
                game.map.MapChip lowestMapChip = Human.apdat_.GetLowestMapChip(nodeMap, goalX, goalY);
                if (lowestMapChip != null)
                {
                    routeNode = nodeMap.Route[lowestMapChip.GetYi()][lowestMapChip.GetXi()];
                    if ((routeNode.flag_ & 1) == 0)
                    {
                        routeNode = Human.apdat_.GetNearNeighborNode(nodeMap, lowestMapChip.GetXi(), lowestMapChip.GetYi(), -1);
                    }
                }
            }
            // Follows the fromX_/fromY_ back-links toward the start and inserts each node at the
            // front, so the list runs start to goal. The walk stops at the node whose fromX_ is
            // -1.
            while (routeNode != null)
            {
                routeNodes.InsertElementAt(routeNode, 0);
                if (routeNode.fromX_ == -1)
                {
                    break;
                }
                routeNode = nodeMap.Route[(int)routeNode.fromY_][(int)routeNode.fromX_];
            }
            // For an unreachable goal, the goal cell is added after the reachable part so the path
            // still ends there.
            if (unreachable)
            {
                routeNodes.AddElement(nodeMap.Route[goalY][goalX]);
            }
            java.util.Vector points = new java.util.Vector();
            for (int j = 0; j < routeNodes.Size(); j++)
            {
                routeNode = (game.map.RouteNode)routeNodes.ElementAt(j);
                cellLocation = Human.apdat_.GetCellCenter((int)routeNode.x_, (int)routeNode.y_);
                int[] point = new int[2];
                java.lang.JSystem.Arraycopy(cellLocation, 0, point, 0, 2);
                // The first point is replaced by the exact current position and the last by the
                // possibly shifted target. With a single node both apply, and the target wins.
                if (j == 0)
                {
                    point[0] = (int)this.x_;
                    point[1] = (int)this.y_;
                }
                if (j == routeNodes.Size() - 1)
                {
                    point[0] = x;
                    point[1] = y;
                }
                points.AddElement(point);
            }
            // A goal point is added unless the path already ends exactly at (x, y). This also
            // covers an empty node list, so points always holds at least one entry.
            bool appendGoal = true;
            if (points.Size() > 0)
            {
                cellLocation = (int[])points.LastElement();
                if (cellLocation[0] == x && cellLocation[1] == y)
                {
                    appendGoal = false;
                }
            }
            if (appendGoal)
            {
                points.AddElement(new int[]
                {
                x,
                y
                });
            }
            // The queue point is added only when the dot product of the last point, the point
            // before it and the queue point is not negative. With one point, the point before it
            // is the current position.
            if (points.Size() > 0 && queue != null)
            {
                int prevX = (int)this.x_;
                int prevY = (int)this.y_;
                int lastX = prevX;
                int lastY = prevY;
                if (points.Size() == 1)
                {
                    cellLocation = (int[])points.ElementAt(0);
                    lastX = cellLocation[0];
                    lastY = cellLocation[1];
                }
                else
                {
                    cellLocation = (int[])points.ElementAt(points.Size() - 2);
                    prevX = cellLocation[0];
                    prevY = cellLocation[1];
                    cellLocation = (int[])points.ElementAt(points.Size() - 1);
                    lastX = cellLocation[0];
                    lastY = cellLocation[1];
                }
                int dot = (int)global::bririlin.unity.math.BririlinMath.DotProduct(lastX, lastY, prevX, prevY, queue[0], queue[1]);
                if (dot >= 0)
                {
                    points.AddElement(queue);
                }
            }
            // The finished point list is passed to Smooth before any commands are created.
            Smooth(points);
            int currentX = (int)this.x_;
            int currentY = (int)this.y_;
            for (int k = 0; k < points.Size(); k++)
            {
                int[] target = (int[])points.ElementAt(k);
                int dx = target[0] - currentX;
                int dy = target[1] - currentY;
                // A leg whose half |dx| is within 4 of |dy| lies near the 2:1 diagonal and uses
                // AddCommandMove, while other legs use AddCommandMoveStep. Example: dx 40, dy 18
                // gives |20 - 18| = 2, so AddCommandMove. dx 40, dy 0 gives 20, so
                // AddCommandMoveStep. dx / 2 is integer division.
                if (global::System.Math.Abs(global::System.Math.Abs(dx / 2) - global::System.Math.Abs(dy)) <= 4)
                {
                    this.AddCommandMove(target[0], target[1], rapid);
                }
                else
                {
                    this.AddCommandMoveStep(target[0], target[1], rapid);
                }
                // Each leg starts from the previous target, and moveStart_tmp keeps the last one
                // for the return value.
                currentX = (this.moveStart_tmp[0] = target[0]);
                currentY = (this.moveStart_tmp[1] = target[1]);
            }
            return this.moveStart_tmp;
        }
        /// <summary>
        /// Returns null for a Human without a character index or of type 1, and otherwise the
        /// characters_ entry at characterIndex_.
        /// </summary>
        public data.Character GetCharacter()
        {
            if (this.characterIndex_ == -1 || this.type_ == 1)
            {
                return null;
            }
            return Human.apdat_.characters_[this.characterIndex_];
        }
        /// <summary>
        /// An attached car_ takes precedence. Otherwise only a type 1 Human with an index has car
        /// data, looked up by the index modulo 1000, so 1003 reads carData_[3].
        /// </summary>
        public data.CarData GetCarData()
        {
            if (this.car_ != null)
            {
                return this.car_.GetData();
            }
            if (this.characterIndex_ == -1 || this.type_ != 1)
            {
                return null;
            }
            return Human.apdat_.carData_[this.characterIndex_ % 1000];
        }
        /// <summary>
        /// Writes the save record. The widths used here define the format: id_ as int,
        /// characterIndex_ as short, type_, h_, dir_ and state_ as signed bytes, and positions and
        /// velocities as floats. The IGNRBGN and IGNREND byte blocks around the motion fields are
        /// skipped by length when reading back.
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            bririlin.unity.util.StreamUtil.WriteInt(os, this.id_);
            bririlin.unity.util.StreamUtil.WriteShort(os, (short)this.characterIndex_);
            bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.type_);
            bririlin.unity.util.StreamUtil.Write(os, Human.IGNRBGN, false);
            bririlin.unity.util.StreamUtil.WriteFloat(os, this.x_);
            bririlin.unity.util.StreamUtil.WriteFloat(os, this.y_);
            bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.h_);
            bririlin.unity.util.StreamUtil.WriteFloat(os, this.vx_);
            bririlin.unity.util.StreamUtil.WriteFloat(os, this.vy_);
            bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.dir_);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.frame_);
            bririlin.unity.util.StreamUtil.Write(os, Human.IGNREND, false);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.flag_);
            bririlin.unity.util.StreamUtil.WriteInt(os, this.headDir_);
            bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.state_);
            Human.apdat_.SerializeScripts(os, this.script_);
            // Only type 4 carries the extra block. A footprint count of -1 stands for a null list,
            // which a count of 0 would not.
            if (this.type_ == 4)
            {
                if (this.chindonFootPrint_ == null)
                {
                    bririlin.unity.util.StreamUtil.WriteInt(os, -1);
                }
                else
                {
                    bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonFootPrint_.Count);
                    for (int i = 0; i < this.chindonFootPrint_.Count; i++)
                    {
                        bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonFootPrint_[i][0]);
                        bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonFootPrint_[i][1]);
                        bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonFootPrint_[i][2]);
                    }
                }
                bririlin.unity.util.StreamUtil.WriteInt(os, this.trackOffset_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonNumber_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonReadCnt_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonPlayCnt_);
                bririlin.unity.util.StreamUtil.WriteInt(os, this.chindonTalkCnt_);
                bririlin.unity.util.StreamUtil.WriteBoolean(os, this.chindonCmEnd_);
                bririlin.unity.util.StreamUtil.WriteBoolean(os, this.chindonEnter_);
            }
        }
        /// <summary>
        /// Reads the fields back in exactly the order Serialize writes them. Any change to one
        /// method must be mirrored in the other. h_ comes back as a whole number because it was
        /// stored as a byte.
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            this.id_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            this.characterIndex_ = bririlin.unity.util.StreamUtil.ReadShort(stream);
            this.type_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
            stream.Skip(Human.IGNRBGN.Length);
            this.x_ = bririlin.unity.util.StreamUtil.ReadFloat(stream);
            this.y_ = bririlin.unity.util.StreamUtil.ReadFloat(stream);
            this.h_ = (float)bririlin.unity.util.StreamUtil.ReadByte(stream);
            this.vx_ = bririlin.unity.util.StreamUtil.ReadFloat(stream);
            this.vy_ = bririlin.unity.util.StreamUtil.ReadFloat(stream);
            this.dir_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
            this.frame_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            stream.Skip(Human.IGNREND.Length);
            this.flag_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            this.headDir_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
            this.state_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
            this.script_ = Human.apdat_.DeserializeScripts(stream);
            if (this.type_ == 4)
            {
                // A count of -1 restores a null footprint list, and any other count rebuilds a
                // list of three-int entries.
                int footPrintCount = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonFootPrint_ = null;
                if (footPrintCount != -1)
                {
                    this.chindonFootPrint_ = new global::System.Collections.Generic.List<int[]>();
                    for (int i = 0; i < footPrintCount; i++)
                    {
                        int[] footPrint = new int[3];
                        footPrint[0] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                        footPrint[1] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                        footPrint[2] = bririlin.unity.util.StreamUtil.ReadInt(stream);
                        this.chindonFootPrint_.Add(footPrint);
                    }
                }
                this.trackOffset_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonNumber_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonReadCnt_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonPlayCnt_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonTalkCnt_ = bririlin.unity.util.StreamUtil.ReadInt(stream);
                this.chindonCmEnd_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
                this.chindonEnter_ = bririlin.unity.util.StreamUtil.ReadBoolean(stream);
            }
            // _setup and SetPosition run only after every field is loaded, so they work from the
            // restored type, position and direction.
            this._setup();
            this.SetPosition(this.x_, this.y_, this.dir_);
        }
        /// <summary>
        /// Returns a fixed speed by type: 6.69 for type 1, 4.46 for type 2 at a construction site
        /// and 2.23 for type 4. A type 2 Human without a site falls through to the character check.
        /// A character with flag 2048 standing on a chip inside the lot_ rectangle moves at half
        /// speed, 1.115. Everything else moves at 2.23.
        /// </summary>
        public float GetMoveSpeed()
        {
            if (this.type_ == 1)
            {
                return 6.69f;
            }
            if (this.type_ == 2)
            {
                if (this.GetConstructionSite() != null)
                {
                    return 4.46f;
                }
            }
            else if (this.type_ == 4)
            {
                return 2.23f;
            }
            data.Character character = this.GetCharacter();
            if (character != null && character.Check(2048L))
            {
                game.map.MapChip mapChip = Human.apdat_.mapFactory_.GetMapChip(this.x_, this.y_, true);
                if (mapChip == null)
                {
                    return 2.23f;
                }
                int lotX = Human.apdat_.mapFactory_.lot_[0];
                int lotY = Human.apdat_.mapFactory_.lot_[1];
                int lotWidth = Human.apdat_.mapFactory_.lot_[2];
                int lotHeight = Human.apdat_.mapFactory_.lot_[3];
                if (global::bririlin.unity.math.BririlinMath.CheckHitPointRect(mapChip.GetXi(), mapChip.GetYi(), lotX, lotY, lotWidth, lotHeight))
                {
                    return 1.115f;
                }
            }
            return 2.23f;
        }

        /// <summary>
        /// Always fills the non-draw slot through the other overload. The delay is stored only on
        /// success and afterwards, because that overload resets fukidashiDelay_ to 0.
        /// </summary>
        public bool SetFukidashi(int id, int time, int delay = 0, int fukiArg = 0)
        {
            bool result = this.SetFukidashi(id, time, false, fukiArg);
            if (result)
            {
                this.fukidashiDelay_ = delay;
            }
            return result;
        }

        /// <summary>
        /// Keeps two independent bubble slots, one chosen when draw is true and one when it is
        /// false. A slot whose time has reached its maximum is first cleared to -1, so the priority
        /// check compares the new id against an empty slot rather than an expired one. Returns
        /// false and changes nothing further when CheckFukidashiPriority rejects the id.
        /// </summary>
        public bool SetFukidashi(int id, int time, bool draw, int fukiArg = 0)
        {
            if (this.drawFukidashiTime_ >= this.drawFukidashiTimeMax_)
            {
                this.drawFukidashiNo_ = -1;
            }
            if (this.fukidashiTime_ >= this.fukidashiTimeMax_)
            {
                this.fukidashiNo_ = -1;
            }
            if (draw)
            {
                if (Human.apdat_.CheckFukidashiPriority(id, this.drawFukidashiNo_))
                {
                    this.drawFukidashiNo_ = id;
                    this.drawFukidashiTimeMax_ = time;
                    this.drawFukidashiTime_ = 0;
                    this.drawFukidashiArg_ = fukiArg;
                    return true;
                }
            }
            else if (Human.apdat_.CheckFukidashiPriority(id, this.fukidashiNo_))
            {
                this.fukidashiNo_ = id;
                this.fukidashiTimeMax_ = time;
                this.fukidashiTime_ = 0;
                this.fukidashiDelay_ = 0;
                this.fukidashiArg_ = fukiArg;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Character index 26 reports bubble 39 whenever save int 137 equals 1, whatever the stored
        /// slot holds.
        /// </summary>
        public int GetFukidashi()
        {
            if (this.characterIndex_ == 26 && Human.apdat_.save_.ints[137] == 1)
            {
                return 39;
            }
            return this.fukidashiNo_;
        }

        /// <summary>
        /// Only valid for a Human with a character, because GetCharacter returns null for type 1 or
        /// for index -1, and its gender_ is read without a check.
        /// </summary>
        public int GetGender()
        {
            data.Character character = this.GetCharacter();
            int gender_ = character.gender_;

            return gender_;
        }

        /// <summary>
        /// Tests a bit of flag_ through BitUtil.
        /// </summary>
        public bool Check(int bit)
        {
            return global::bririlin.unity.util.BitUtil.Check(this.flag_, bit);
        }

        /// <summary>
        /// Returns 0 without a race map. Otherwise it takes the largest model height_ among the
        /// chips at the current position. On a chip matching flag 67108864, a third of that cell's
        /// onMapTime_ is subtracted. Example: a top height of 12 with an onMapTime_ of 9 gives 9.
        /// </summary>
        public int GetHeight()
        {
            int height = 0;
            if (Human.apdat_.mapRace_ == null)
            {
                return 0;
            }
            foreach (object obj in Human.apdat_.mapRace_.GetMapChips(this.x_, this.y_))
            {
                game.map.MapChip mapChip = (game.map.MapChip)obj;
                if (mapChip != null)
                {
                    data.ChipModel model = mapChip.GetModel();
                    if (height < model.height_)
                    {
                        height = model.height_;
                    }
                }
            }
            if (this.CheckOnMapchip(67108864, false))
            {
                game.map.MapChip currentChip = Human.apdat_.mapRace_.GetMapChip(this.x_, this.y_, true);
                height -= Human.apdat_.mapRace_.onMapTime_[currentChip.GetYi()][currentChip.GetXi()] / 3;
            }
            return height;
        }

        /// <summary>
        /// Only value is used, and it is forwarded as effect type 0. The map, deck and coordinate
        /// arguments are ignored.
        /// </summary>
        public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value)
        {
            this.AddEffect(0, new int[]
            {
            value
            });
        }

        private void AddEffect(int type, int[] args)
        {
            int effectX = this.headCenterX_;
            int effectY = this.headTopY_ - 10;
            // && binds tighter than ||, so the bubble counts as shown when a bubble id is set and
            // its delay has run out, or when the draw slot holds any id.
            if (this.GetFukidashi() != -1 && this.fukidashiDelay_ <= 0 || this.drawFukidashiNo_ != -1)
            {
                effectY -= 10;
            }
        }

        /// <summary>
        /// Empties the script list before dropping the reference, so any other holder of the same
        /// list also sees it cleared.
        /// </summary>
        public void Dispose()
        {
            this.lastOnMapChip_ = null;
            if (this.script_ != null)
            {
                this.script_.RemoveAllElements();
            }
            this.script_ = null;
            this.positionList_ = null;
            this.paintInfo_ = null;
        }

        /// <summary>
        /// Sets the next course section and re-rolls the lane lines used to drive it, decides
        /// whether to drift, sets a lane-change wait on straights and starts the last spurt on the
        /// final lap.
        /// </summary>
        public void SetTargetSection(int section)
        {
            // The section is read before targetSection_ changes, so the walk below can cover every
            // section passed over.
            int previousSection = this.GetThisSection();
            this.targetSection_ = section;
            // A pending drift section is cancelled if the walk passes it. The walk steps forward
            // from the old section to the current one, wrapping at the course length and stopping
            // before the current section. Example: length 8, old 6, current 1 visits 6, 7 and 0,
            // so a drift section of 7 is cleared.
            if (this.driftSection_ != -1)
            {
                int walkSection = previousSection;
                while (walkSection != this.GetThisSection())
                {
                    if (walkSection == this.driftSection_)
                    {
                        this.driftSection_ = -1;
                    }
                    walkSection = (walkSection + 1) % Human.apdat_.mapRace_.course_.Length;
                }
            }
            // The random spread applied to the lane lines is narrower in debug builds.
            int randomRange = 1;
            if (!Config.DEBUG)
            {
                randomRange = 10;
            }
            game.map.CornerNode cornerNode = null;
            // A corner section uses its own corner node and ends any active drift, adding a
            // driftDelay_ of 8 when GetH() is at most 1. A straight uses the corner before it,
            // with section 0 wrapping to the last section.
            if (Human.apdat_.mapRace_.course_[section].GetNodeType() == 1)
            {
                cornerNode = (game.map.CornerNode)Human.apdat_.mapRace_.course_[section];
                if (this.drift_)
                {
                    this.drift_ = false;
                    if (this.GetH() <= 1f)
                    {
                        this.driftDelay_ = 8;
                    }
                }
            }
            else
            {
                cornerNode = (game.map.CornerNode)Human.apdat_.mapRace_.course_[(section - 1 + Human.apdat_.mapRace_.course_.Length) % Human.apdat_.mapRace_.course_.Length];
                this.startStraight_ = false;
            }
            // inLine_ and outLine_ are pulled lower by the random spread and clipLine_ is pushed
            // higher, all clamped to 10..85. Section 0 narrows the in line and section 1 the out
            // line to 20..80.
            this.targetSectionInLine_ = global::main.AppData.Clamp(cornerNode.inLine_ - global::main.Util.Random(randomRange), 10, 85);
            this.targetSectionClipLine_ = global::main.AppData.Clamp(cornerNode.clipLine_ + global::main.Util.Random(randomRange), 10, 85);
            this.targetSectionOutLine_ = global::main.AppData.Clamp(cornerNode.outLine_ - global::main.Util.Random(randomRange), 10, 85);
            if (section == 0)
            {
                this.targetSectionInLine_ = global::main.AppData.Clamp(this.targetSectionInLine_, 20, 80);
            }
            if (section == 1)
            {
                this.targetSectionOutLine_ = global::main.AppData.Clamp(this.targetSectionOutLine_, 20, 80);
            }
            // Base copies are kept before the drift shift, so the second shift below is measured
            // from the undrifted lines.
            this.targetSectionInLineBase_ = this.targetSectionInLine_;
            this.targetSectionClipLineBase_ = this.targetSectionClipLine_;
            this.targetSectionOutLineBase_ = this.targetSectionOutLine_;
            if (this.CheckDrift())
            {
                // Moves a line two-thirds of the way toward 50. Example: 20 + (50 - 20) * 100 /
                // 150 = 20 + 20 = 40.
                this.targetSectionInLine_ += (50 - this.targetSectionInLine_) * 100 / 150;
                this.targetSectionOutLine_ += (50 - this.targetSectionOutLine_) * 100 / 150;
            }
            // MakeRoute runs after the lines are set so the route uses them.
            this.MakeRoute();
            int driftChance = 0;
            // With nitro the drift chance is 100 percent only while thisCircle_[2] is below 200.
            // Otherwise Graph.Easing derives it from driver skill 118 and thisCircle_[2].
            if (this.CheckNitro())
            {
                if (this.thisCircle_[2] < 200f)
                {
                    driftChance = 100;
                }
            }
            else
            {
                driftChance = global::bririlin.unity.graph.Graph.Easing(this.driver_.GetSkillValue(Human.apdat_.skillData_[118], true), 0, 60, (int)this.thisCircle_[2] - 30, -80);
            }
            // A successful roll adds a second shift based on the base lines, which stacks with the
            // first when CheckDrift is true. Example: base 20 becomes 40, then 60.
            if (global::main.Util.Random(100) < driftChance)
            {
                this.targetSectionInLine_ += (50 - this.targetSectionInLineBase_) * 100 / 150;
                this.targetSectionOutLine_ += (50 - this.targetSectionOutLineBase_) * 100 / 150;
                // In a corner the drift starts now and the route is remade for the straight. On a
                // straight, the drift is set for the following section and the corner route is
                // remade.
                if (Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 1)
                {
                    this.driftSection_ = this.GetThisSection();
                    this.drift_ = true;
                    this.RemakeRouteInStraight();
                }
                else
                {
                    this.driftSection_ = this.GetThisSection() + 1;
                    this.RemakeRouteInCorner();
                }
            }
            // On a straight, the lane-change wait grows with the shorter of the inside and outside
            // edge lengths, compared squared. Edges under 600 units give 3 plus Random(4), under
            // 1000 give 4 plus Random(10), and longer ones give 6 plus Random(25).
            if (Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 0)
            {
                game.map.StraightNode straightNode = (game.map.StraightNode)Human.apdat_.mapRace_.course_[this.GetThisSection()];
                float insideDx = straightNode.inside_[0].GetX() - straightNode.inside_[1].GetX();
                float insideDz = straightNode.inside_[0].GetZ() - straightNode.inside_[1].GetZ();
                float outsideDx = straightNode.outside_[0].GetX() - straightNode.outside_[1].GetX();
                float outsideDz = straightNode.outside_[0].GetZ() - straightNode.outside_[1].GetZ();
                float lengthSquared = insideDx * insideDx + insideDz * insideDz;
                if (lengthSquared > outsideDx * outsideDx + outsideDz * outsideDz)
                {
                    lengthSquared = outsideDx * outsideDx + outsideDz * outsideDz;
                }
                if (lengthSquared < 360000f)
                {
                    this.changeLineWait_ = 3 + global::main.Util.Random(4);
                }
                else if (lengthSquared < 1000000f)
                {
                    this.changeLineWait_ = 4 + global::main.Util.Random(10);
                }
                else
                {
                    this.changeLineWait_ = 6 + global::main.Util.Random(25);
                }
            }
            // The last spurt fires once, on first entering section 0 from another section during
            // the final lap. The moved-distance check keeps it from firing before the car has
            // moved. It shows bubble 45 with argument 131 if skill 131 is held, sets a rank
            // display wait of 40 and grants LastSpurt experience.
            if (!this.lastSpurt_ && this.movingTotalPosition_ > 0f && previousSection != this.GetThisSection() && this.GetThisSection() == 0 && this.thisLap_ == this.lapTime_.Length - 1)
            {
                this.lastSpurt_ = true;
                if (this.GetSkillValue(Human.apdat_.skillData_[131]) > 0)
                {
                    this.SetFukidashi(45, 20, 0, 131);
                }
                this.showRankWait_ = 40;
                this.AddAcquireExpValue(Human.AcquireExpType.LastSpurt, new int[0]);
            }
        }
    }
}
