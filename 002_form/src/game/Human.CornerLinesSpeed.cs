/*
 * Plans a car's path through a corner section, tracks where the car sits on the course, and
 * computes its top speed and acceleration. RemakeRouteInCorner builds a triangle from the car, the
 * point where its heading meets the exit edge, and a point along that edge. It picks a circle
 * between that triangle's inscribed and escribed circles and puts one RaceRouteNode in route_.
 * UpdateMovingPosition advances checkPoint_ and checkPointLoop_, then derives movingLine_,
 * movingPosition_, attentionPosition_ and movingTotalPosition_; CheckLineChange,
 * GetRankDiffRevision and GetMaxRapid read these afterwards. ChangeLine sets changeLine_, which
 * UpdateMovingPosition clears once the car reaches that lane or after 60 calls. GetMaxRapid and
 * GetAccel stack skill, boost and revision factors onto base spec values.
 */
using System;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using java.lang;
using java.util;
using main;
using game.map;
using data;
using dalviren.bsp;
using UnityEngine;
using bririlin.unity.m3d4;

namespace game
{
	public partial class Human : IBspObject
	{
		/// <summary>
		/// Returns at once unless the current section's node type is 1. Otherwise it replaces
		/// route_ with a single node. Flag 37 aims at a point on the inner-outer line and is the
		/// fallback for several cases. Flag 4 is used when the inscribed radius is below 1. Flag 15
		/// follows a blended circle, and becomes flag 21 once the car is past the inner point.
		/// </summary>
		public void RemakeRouteInCorner()
		{
			// Computed before the node-type check, so every flag-37 branch below, including the
			// catch block, can store it in remakeRouteWait_.
			int wait = Graph.Easing(5, 2, 10, (int)(this.rapid_ - 10), 0);

			Map map = apdat_.mapRace_;
			if(map.course_[this.GetThisSection()].GetNodeType() != 1)
			{
				return;
			}

			// Every path out of the try block below leaves route_ holding exactly one node.
			route_.RemoveAllElements();

			RaceRouteNode info = null;

			CornerNode corner = (CornerNode)map.course_[this.GetThisSection()];
			// The entry straight is the section before the corner and the exit straight is
			// targetSection_, which GetThisSection puts one after it. These casts sit outside the
			// try block, so a non-straight neighbour throws to the caller instead of reaching the
			// fallback.
			StraightNode inLine = (StraightNode)map.course_[(this.GetThisSection() - 1 + map.course_.Length) % map.course_.Length];
			StraightNode outLine = (StraightNode)map.course_[this.targetSection_];

			Vector3D[] inPos = inLine.inside_;
			Vector3D[] outPos = outLine.inside_;
			Vector3D innerPoint = corner.innerPoint_;
			Vector3D outerPoint = corner.outerPoint_;
			Vector3D inDirect = outLine.normal_;
			int cornerSide = 1;

			// For a reversed corner the edges, the inner and outer points, and the direction used
			// for the final pass test are all swapped. cornerSide = -1 flips the margins.
			if(corner.CheckReverse())
			{
				inPos = inLine.outside_;
				outPos = outLine.outside_;
				innerPoint = corner.outerPoint_;
				outerPoint = corner.innerPoint_;
				inDirect = inLine.normal_;

				cornerSide = -1;
			}

			// attackPoint is a percent along the line from innerPoint toward outerPoint. It is 15
			// normally and 0 for corners with |rotate_| >= 2. It is -10, past the inner point,
			// when the car is also within 70 units of it. Example: offsets of 50 and 40 give 2500
			// + 1600 = 4100 < 4900, so the value is -10.
			int attackPoint = 15;
			if(FastMath.Abs(corner.rotate_) >= 2f)
			{
				attackPoint = 0;

				float inPointDist = innerPoint.GetX() - this.x_;
				float outPointDist = innerPoint.GetZ() - this.y_;

				if((inPointDist * inPointDist) + (outPointDist * outPointDist) < 70f * 70f)
				{
					attackPoint = -10;
				}
			}

			try
			{
				// (sin, -cos) of rotate_ + 45 is a unit vector along the car's heading in x/y.
				float carVectorX = FastMath.Sin(this.rotate_ + 45f);
				float carVectorY = -FastMath.Cos(this.rotate_ + 45f);

				// Both edges are pushed inward along their normals. The entry edge moves by a
				// fixed 10% of its width, and the exit edge by targetSectionOutLine_ percent.
				// Example: a width of 200 with targetSectionOutLine_ 30 shifts the exit edge by 60
				// units.
				Vector3D inMergin = new Vector3D(inLine.normal_.GetX() * cornerSide * inLine.width_ * 10f / 100f, 0f, inLine.normal_.GetZ() * cornerSide * inLine.width_ * 10f / 100f);
				Vector3D outMergin = new Vector3D(outLine.normal_.GetX() * cornerSide * outLine.width_ * this.targetSectionOutLine_ / 100f, 0f, outLine.normal_.GetZ() * cornerSide * outLine.width_ * this.targetSectionOutLine_ / 100f);

				Vector3D carPos = new Vector3D(this.x_, 0f, this.y_);

				Vector3D sideEndPos = new Vector3D(outPos[1].GetX() + outMergin.GetX(), 0f, outPos[1].GetZ() + outMergin.GetZ());
				// cross is where the car's heading, extended 1000 units, meets the shifted exit
				// edge. That edge runs from outPos[1] back past outPos[0] by 1000 units along the
				// exit straight's ROTATE8VECTOR.
				Vector3D cross = BririlinMath.GetCrossLine(
					carPos,
					new Vector3D(this.x_ + (carVectorX * 1000f), 0f, this.y_ + (carVectorY * 1000f)),
					sideEndPos,
					new Vector3D(outPos[0].GetX() + outMergin.GetX() - (AppData.ROTATE8VECTOR[outLine.rotate_][0] * 1000f), 0f, outPos[0].GetZ() + outMergin.GetZ() - (AppData.ROTATE8VECTOR[outLine.rotate_][1] * 1000f)));

				bool isCheckStraight = false;

				// DotProduct is used in this file as a signed distance of the last point along the
				// direction from the first point to the second. A negative value here puts cross
				// behind the car, so the triangle cannot be built.
				if(BririlinMath.DotProduct(this.x_, this.y_, this.x_ + carVectorX, this.y_ + carVectorY, cross.GetX(), cross.GetZ()) < 0)
				{
					isCheckStraight = true;
				}

				if(!isCheckStraight)
				{
					// The straight path from the car to cross is also rejected if it hits the
					// shifted entry edge.
					isCheckStraight = BririlinMath.CheckHitLinePlane(
						carPos,
						cross,
						new Vector3D(inPos[0].GetX() + inMergin.GetX(), 0f, inPos[0].GetZ() + inMergin.GetZ()),
						new Vector3D(inPos[1].GetX() + inMergin.GetX(), 0f, inPos[1].GetZ() + inMergin.GetZ()));
				}

				// Fallback: aim at the attack point on the inner-outer line, facing
				// corner.clipVec_. Example: inner (100,200), outer (200,200) and attackPoint 15
				// give (115,200).
				if(isCheckStraight)
				{
					info = new RaceRouteNode();

					float attackDiffX = outerPoint.GetX() - innerPoint.GetX();
					float attackDiffY = outerPoint.GetZ() - innerPoint.GetZ();

					info.pos_ = new float[2];
					info.pos_[0] = innerPoint.GetX() + (attackPoint * attackDiffX / 100f);
					info.pos_[1] = innerPoint.GetZ() + (attackPoint * attackDiffY / 100f);
					info.vec_ = new float[]{corner.clipVec_.GetX(), corner.clipVec_.GetZ()};
					info.flag_ = 37;
					info.remakeRouteWait_ = wait;

					this.triangle_[0] = null;

					route_.AddElement(info);
					return;
				}

				// sideEndPos is moved along the exit edge so that it is as far from cross as the
				// car is. The triangle's two sides meeting at cross then have equal length.
				// Example: with the car 80 units from cross, sideEndPos ends up 80 units from
				// cross.
				float diffX = cross.GetX() - carPos.GetX();
				float diffY = cross.GetZ() - carPos.GetZ();
				float crossDist = FastMath.Sqrt((diffX * diffX) + (diffY * diffY));
				Vector3D _vec = new Vector3D();
				_vec.Set(sideEndPos.GetX() - cross.GetX(), 0f, sideEndPos.GetZ() - cross.GetZ());
				_vec.Normalize();
				sideEndPos.Set(cross.GetX() + (_vec.GetX() * crossDist), 0f, cross.GetZ() + (_vec.GetZ() * crossDist));

				// The circle arrays are read as [centreX, centreY, radius].
				float[] minCircle = AppData.GetInscribedCircle(carPos.GetX(), carPos.GetZ(), cross.GetX(), cross.GetZ(), sideEndPos.GetX(), sideEndPos.GetZ());
				// An inscribed radius below 1 yields a flag-4 node. Its point lies one
				// ROTATE8VECTOR step behind the car along the corner's out angle, and it has no
				// remakeRouteWait_.
				if(minCircle[2] < 1f)
				{
					info = new RaceRouteNode();
					info.vec_ = AppData.ROTATE8VECTOR[corner.outAngle_];
					info.pos_ = new float[]{this.x_ - info.vec_[0], this.y_ - info.vec_[1]};
					info.flag_ = 4;
					route_.AddElement(info);
					return;
				}

				float[] maxCircle = AppData.GetEscribedCircle(carPos.GetX(), carPos.GetZ(), cross.GetX(), cross.GetZ(), sideEndPos.GetX(), sideEndPos.GetZ(), 2);

				// Both circles and the triangle are kept in fields after this method returns.
				// triangle_[0] is nulled on every branch that does not build a circle.
				java.lang.JSystem.Arraycopy(minCircle, 0, this.minCircle_, 0, 3);
				java.lang.JSystem.Arraycopy(maxCircle, 0, this.maxCircle_, 0, 3);

				this.triangle_[0] = carPos;
				this.triangle_[1] = cross;
				this.triangle_[2] = sideEndPos;

				// targetSectionClipLine_ blends from the escribed circle (0) to the inscribed one
				// (100). Example: radii 300 and 50 with a ratio of 40 give 300 + (50 - 300) * 0.4
				// = 200.
				float thisCircleX = maxCircle[0] + ((minCircle[0] - maxCircle[0]) * targetSectionClipLine_ / 100f);
				float thisCircleY = maxCircle[1] + ((minCircle[1] - maxCircle[1]) * targetSectionClipLine_ / 100f);
				float thisCircleR = maxCircle[2] + ((minCircle[2] - maxCircle[2]) * targetSectionClipLine_ / 100f);

				// The blend above is computed first, but an infinite escribed radius discards it
				// and falls back to the flag-37 apex node.
				if(java.lang.JFloat.IsInfinite(maxCircle[2]))
				{
					this.route_.RemoveAllElements();

					diffX = outerPoint.GetX() - innerPoint.GetX();
					diffY = outerPoint.GetZ() - innerPoint.GetZ();
					info = new RaceRouteNode();

					info.pos_ = new float[2];
					info.pos_[0] = innerPoint.GetX() + (attackPoint * diffX / 100f);
					info.pos_[1] = innerPoint.GetZ() + (attackPoint * diffY / 100f);
					info.vec_ = new float[]{corner.clipVec_.GetX(), corner.clipVec_.GetZ()};
					info.flag_ = 37;
					info.remakeRouteWait_ = wait;
					this.triangle_[0] = null;


					this.route_.AddElement(info);

					return;
				}

				float nextLineDist = BririlinMath.DotProduct(x_, y_, x_ + carVectorX, y_ + carVectorY, thisCircleX, thisCircleY);
				// When the blended centre lies behind the car, the ratio is recomputed from the
				// absolute distances of the two centres. Example: min at -30 and max at 90 give
				// 100 - 3000/120 = 75. The centre's distance becomes 90 + (-30 - 90) * 0.75 = 0,
				// which is level with the car.
				if(nextLineDist < 0)
				{
					float minCircleDist = BririlinMath.DotProduct(x_, y_, x_ + carVectorX, y_ + carVectorY, minCircle[0], minCircle[1]);
					float maxCircleDist = BririlinMath.DotProduct(x_, y_, x_ + carVectorX, y_ + carVectorY, maxCircle[0], maxCircle[1]);

					if(minCircleDist < 0)
					{
						minCircleDist *= -1;
					}
					if(maxCircleDist < 0)
					{
						maxCircleDist *= -1;
					}
					float diffCircleDist = maxCircleDist + minCircleDist;
					float clipRatio = 100f - ((minCircleDist * 100f) / diffCircleDist);

					thisCircleX = maxCircle[0] + ((minCircle[0] - maxCircle[0]) * clipRatio / 100f);
					thisCircleY = maxCircle[1] + ((minCircle[1] - maxCircle[1]) * clipRatio / 100f);
					thisCircleR = maxCircle[2] + ((minCircle[2] - maxCircle[2]) * clipRatio / 100f);

					nextLineDist = BririlinMath.DotProduct(x_, y_, x_ + carVectorX, y_ + carVectorY, thisCircleX, thisCircleY);
				}

				// The corner speed comes from the chosen radius and the current steering, capped
				// by the section's maximum.
				float speed = CalcSpeed(thisCircleR, GetSteering());
				speed = AppData.ClampMax(speed, GetCornerNodeMaxSpeed(GetThisSection()));

				this.thisCircle_[0] = thisCircleX;
				this.thisCircle_[1] = thisCircleY;
				this.thisCircle_[2] = thisCircleR;

				// The node is added to route_ before its fields are filled. If a later step
				// throws, the catch block clears route_ again.
				info = new RaceRouteNode();
				route_.AddElement(info);
				info.pos_ = new float[2];
				info.vec_ = AppData.ROTATE8VECTOR[corner.outAngle_];
				info.flag_ = 15;
				info.speed_ = speed;
				info.cornerSection_ = this.GetThisSection();
				info.cornerRadius_ = thisCircleR;
				info.cornerSteering_ = GetSteering();
				// The target point lies on the exit edge, from cross along the exit direction by
				// the circle centre's distance along that direction. For corners with |rotate_| <=
				// 1 that distance is halved.
				nextLineDist = BririlinMath.DotProduct(cross.GetX(), cross.GetZ(), cross.GetX() + AppData.ROTATE8VECTOR[outLine.rotate_][0], cross.GetZ() + AppData.ROTATE8VECTOR[outLine.rotate_][1], thisCircleX, thisCircleY);
				if(FastMath.Abs(corner.rotate_) <= 1)
				{
					nextLineDist = nextLineDist / 2f;
				}
				info.pos_[0] = cross.GetX() + (AppData.ROTATE8VECTOR[outLine.rotate_][0] * nextLineDist);
				info.pos_[1] = cross.GetZ() + (AppData.ROTATE8VECTOR[outLine.rotate_][1] * nextLineDist);
				info.circleRadius_ = thisCircleR;
				info.circleCenter_ = new float[]{thisCircleX, thisCircleY};
				// The arc direction follows the sign of corner.rotate_, and zero counts as
				// positive.
				info.circleDirect_ = corner.rotate_ >= 0?1:-1;

				// Once the car is on the non-negative side of the line through the inner point
				// along inDirect, the node becomes flag 21. It drops the circle and heads for the
				// exit angle. Example: exit rotate_ 2 gives targetRot_ 90.
				nextLineDist = BririlinMath.DotProduct(innerPoint.GetX(), innerPoint.GetZ(), x_, y_, innerPoint.GetX() + inDirect.GetX(), innerPoint.GetZ() + inDirect.GetZ());
				if(nextLineDist >= 0)
				{
					info.flag_ = 21;
					info.targetRot_ = outLine.rotate_ * 45;
					info.circleCenter_ = null;
					this.triangle_[0] = null;
					return;
				}
			}
			catch(System.Exception)
			{
				route_.RemoveAllElements();

				float diffX = outerPoint.GetX() - innerPoint.GetX();
				float diffY = outerPoint.GetZ() - innerPoint.GetZ();
				info = new RaceRouteNode();

				info.pos_ = new float[2];
				info.pos_[0] = innerPoint.GetX() + (attackPoint * diffX / 100f);
				info.pos_[1] = innerPoint.GetZ() + (attackPoint * diffY / 100f);
				info.vec_ = new float[]{corner.clipVec_.GetX(), corner.clipVec_.GetZ()};
				info.flag_ = 37;
				info.remakeRouteWait_ = wait;
				this.triangle_[0] = null;

				route_.AddElement(info);
				return;
			}

		}

		public void Corner(StraightNode var_in, CornerNode corner, StraightNode var_out)
		{

		}

		/// <summary>
		/// Gets the this section.
		/// </summary>
		/// <returns>
		/// The this section.
		/// </returns>
		public int GetThisSection()
		{
			// Wraps to the previous index. Example: with 12 sections and targetSection_ 0, (0 - 1
			// + 12) % 12 = 11. Any targetSection_ from 0 to the section count minus 1 maps to a
			// valid index.
			return (this.targetSection_ - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length;
		}

		/// <summary>
		/// Checks on mapchip.
		/// </summary>
		/// <returns>
		/// The on mapchip.
		/// </returns>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public bool CheckOnMapchip(int flag, bool ignoreRoad = false)
		{
			// Returns false when there is no race map, when GetH() is positive, or when no chips
			// lie under the car.
			if(apdat_.mapRace_ == null)
			{
				return false;
			}

			if(GetH() > 0)
			{
				return false;
			}

			MapChip[] chips = apdat_.mapRace_.GetMapChips(this.x_, this.y_);
			if(chips == null)
			{
				return false;
			}

			bool f = false;

			// Chips are checked in array order. A road chip whose collision line has the car on
			// its negative side ends the search with false, even after an earlier chip matched.
			for(int i = 0; i < chips.Length; i++)
			{
				MapChip mc = chips[i];
				if(mc == null)
				{
					continue;
				}

				if(mc.Check(524288))
				{
					int[] iso = apdat_.GetIsometric(mc.GetXi(), mc.GetYi());
					// The road table index wraps with a modulo. The terrain table at the next
					// lookup is indexed directly.
					int[] table = AppData.ROAD_COLLISION[mc.GetFrame() % AppData.ROAD_COLLISION.Length];
					if(table == null)
					{
						return false;
					}

					int side = BririlinMath.GetLineSide((int)x_, (int)y_, iso[0] + table[0], iso[1] + table[1], iso[0] + table[2], iso[1] + table[3]);
					if(side < 0)
					{
						return false;
					}
				}
				else if(mc.GetModel().terrainTable_ != null)
				{
					int[] iso = apdat_.GetIsometric(mc.GetXi(), mc.GetYi());
					int[] table = AppData.TERRAIN_COLLISION[mc.GetModel().terrainTable_[mc.GetFrame()]];

					if(table != null)
					{
						// A car on the positive side of a terrain chip's line skips that chip, so
						// it cannot match flag.
						int side = BririlinMath.GetLineSide((int)x_, (int)y_, iso[0] + table[0], iso[1] + table[1], iso[0] + table[2], iso[1] + table[3]);
						if(side > 0)
						{
							continue;
						}
					}
				}

				if(mc.Check(flag))
				{
					f = true;

					// Without ignoreRoad the first matching chip returns true. With it, the loop
					// keeps scanning so later road chips can still veto the match.
					if(ignoreRoad == false)
					{
						return f;
					}
				}
			}


			if(ignoreRoad)
			{
				return f;
			}

			return false;
		}

		/// <summary>
		/// Updates the moving position.
		/// </summary>
		public void UpdateMovingPosition()
		{
			if(apdat_.mapRace_ == null)
			{
				return;
			}

			// The lane from before this update is kept to detect whether the car crossed
			// changeLine_ during it.
			float backupMovingLine = this.movingLine_;

			CheckPoint cp;
			// Each advance of checkPoint_ that wraps to 0 counts a lap in checkPointLoop_. Corner
			// checkpoints followed by one with dist_ <= 0 are skipped outright. Otherwise the loop
			// stops at the first checkpoint near targetSection_ (circular difference >= -4) whose
			// target line the car has not yet crossed.
			while(true)
			{
				cp = apdat_.mapRace_.checkPoints_[checkPoint_];
				if(cp.IsCorner() && apdat_.mapRace_.checkPoints_[(checkPoint_ + 1) % apdat_.mapRace_.checkPoints_.Length].dist_ <= 0f)
				{
					checkPoint_ = (checkPoint_ + 1) % apdat_.mapRace_.checkPoints_.Length;
					if(checkPoint_ == 0)
					{
						checkPointLoop_ ++;
					}
					continue;
				}

				int c = Util.GetCircularDifference(this.targetSection_, apdat_.mapRace_.checkPoints_[checkPoint_].section_, apdat_.mapRace_.course_.Length);

				if(c >= -4)
				{
					float dot = BririlinMath.DotProduct(cp.targetPos_.GetX(), cp.targetPos_.GetZ(), cp.targetPos_.GetX() + cp.targetVec_.GetX(), cp.targetPos_.GetZ() + cp.targetVec_.GetZ(), this.x_, this.y_);
					if(dot < 0)
					{
						break;
					}
				}

				checkPoint_ = (checkPoint_ + 1) % apdat_.mapRace_.checkPoints_.Length;
				if(checkPoint_ == 0)
				{
					checkPointLoop_ ++;
				}
			}

			int currentSection = GetThisSection();
			StraightNode line = null;

			// On a straight, the lateral position is measured against that straight. In a corner
			// it is measured against the exit straight or the entry straight. The choice depends
			// on which side of the inner-outer line the car is on.
			if(apdat_.mapRace_.course_[currentSection].GetNodeType() == 0)
			{
				line = (StraightNode)apdat_.mapRace_.course_[currentSection];
			}
			else
			{
				CornerNode corner = (CornerNode)apdat_.mapRace_.course_[currentSection];

				Vector3D inPos = corner.innerPoint_;
				Vector3D outPos = corner.outerPoint_;

				if(corner.CheckReverse())
				{
					inPos = corner.outerPoint_;
					outPos = corner.innerPoint_;
				}

				float ix = inPos.GetX();
				float iy = inPos.GetZ();

				// (oy, ox) is the inner-to-outer vector turned a quarter turn, flipped for
				// left-turning corners.
				float oy = -(outPos.GetZ() - inPos.GetZ());
				float ox = outPos.GetX() - inPos.GetX();

				if(corner.rotate_ < 0)
				{
					oy *= -1;
					ox *= -1;
				}

				float dot = BririlinMath.DotProduct(ix, iy, ix + oy, iy + ox, this.x_, this.y_);
				if(dot >= 0)
				{
					line = ((StraightNode)apdat_.mapRace_.course_[(currentSection + 1) % apdat_.mapRace_.course_.Length]);
				}
				else
				{
					line = ((StraightNode)apdat_.mapRace_.course_[(currentSection - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length]);
				}

			}

			Vector3D outLine = line.outside_[0];
			float dist = BririlinMath.DotProduct(outLine.GetX(), outLine.GetZ(), outLine.GetX() - line.normal_.GetX(), outLine.GetZ() - line.normal_.GetZ(), x_, y_);

			// movingLine_ is 100 on outside_[0]'s edge and 0 one road width inward. It is not
			// clamped, so an off-road car reads below 0 or above 100. Example: width 200 and dist
			// 50 give 75.
			this.movingLine_ = 100f - (dist * 100f / line.width_);

			Vector3D outLine2 = line.outside_[1] - line.outside_[0];
			outLine2.Normalize();

			float outLineDist = BririlinMath.DotProduct(outLine.GetX(), outLine.GetZ(), outLine.GetX() + outLine2.GetX(), outLine.GetZ() + outLine2.GetZ(), x_, y_);

			// The car is projected onto the outside edge and then moved half a width against
			// normal_, giving the matching point on the centre line.
			this.centerLinePosition_[0] = outLine.GetX() + (outLine2.GetX() * outLineDist) - (line.normal_.GetX() * line.width_/2f);
			this.centerLinePosition_[1] = outLine.GetZ() + (outLine2.GetZ() * outLineDist) - (line.normal_.GetZ() * line.width_/2f);


			CheckPoint bcp = apdat_.mapRace_.checkPoints_[(checkPoint_ - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
			cp = apdat_.mapRace_.checkPoints_[checkPoint_];

			// Both positions start from the current checkpoint's untilDist_ and add the car's
			// progress inside it, clamped to [0, cp.dist_].
			this.movingPosition_ = cp.untilDist_;
			this.attentionPosition_ = cp.untilDist_;

			if(cp.IsCorner())
			{
				Vector3D pos = new Vector3D(this.x_ - cp.arcPos_.GetX(), 0f, this.y_ - cp.arcPos_.GetZ());
				pos.Normalize();
				// The angle from arcVec1_ to the car around arcPos_ is wrapped into (-180, 180].
				// Both signs flip for a negative arcAngle_, so progress counts upward. Example:
				// arcAngle_ 90, dist_ 150 and ang 30 add 50.
				float ang = BririlinMath.VecToAngle(cp.arcVec1_.GetX(), cp.arcVec1_.GetZ(), pos.GetX(), pos.GetZ());
				if(ang > 180)
				{
					ang -= 360f;
				}

				float angleSub = cp.arcAngle_;
				if(angleSub < 0)
				{
					angleSub *= -1;
					ang *= -1;
				}

				this.movingPosition_ += AppData.Clamp(ang * cp.dist_ / angleSub, 0f, cp.dist_);
				this.attentionPosition_ = this.movingPosition_;

				float clipRatio = AppData.Clamp(ang * 100f / angleSub, 0, 100);

				// The course normal blends the arc's two end normals by progress. The 0–100
				// weights cancel when it is normalised.
				this.courseNormal_.Set(cp.arcNormal1_.GetX() * (100f - clipRatio) + cp.arcNormal2_.GetX() * clipRatio, 0f, cp.arcNormal1_.GetZ() * (100f - clipRatio) + cp.arcNormal2_.GetZ() * clipRatio);
				this.courseNormal_.Normalize();
			}
			else
			{
				Vector3D targetPos = bcp.targetPos_;
				Vector3D targetVec = bcp.targetVec_;

				// Progress on a straight is where a line through the car crosses the previous
				// checkpoint's target line. movingPosition_ and attentionPosition_ use lines with
				// different slants.
				float dx = -targetVec.GetZ() * 2;
				float dy = targetVec.GetX() / 2;


				Vector3D crossPos = BririlinMath.GetCrossLine(targetPos.GetX(), targetPos.GetZ(), targetPos.GetX() + targetVec.GetX(), targetPos.GetZ() + targetVec.GetZ(), x_, y_, x_ + dx, y_ + dy);
				float dist2 = BririlinMath.DotProduct(targetPos.GetX(), targetPos.GetZ(), targetPos.GetX() + targetVec.GetX(), targetPos.GetZ() + targetVec.GetZ(), crossPos.GetX(), crossPos.GetZ());

				this.movingPosition_ += AppData.Clamp(dist2, 0f, cp.dist_);

				dx = -targetVec.GetZ() * 1;
				dy = targetVec.GetX() / 2;


				crossPos = BririlinMath.GetCrossLine(targetPos.GetX(), targetPos.GetZ(), targetPos.GetX() + targetVec.GetX(), targetPos.GetZ() + targetVec.GetZ(), x_, y_, x_ + dx, y_ + dy);
				dist2 = BririlinMath.DotProduct(targetPos.GetX(), targetPos.GetZ(), targetPos.GetX() + targetVec.GetX(), targetPos.GetZ() + targetVec.GetZ(), crossPos.GetX(), crossPos.GetZ());

				this.attentionPosition_ += AppData.Clamp(dist2, 0f, cp.dist_);

				this.courseNormal_.Set(line.normal_);
			}

			// movingTotalPosition_ is full laps times totalDistance_ plus the position on this
			// lap, minus startLineDist_.
			this.movingTotalPosition_ = ((apdat_.mapRace_.totalDistance_ * checkPointLoop_) + this.movingPosition_) - apdat_.mapRace_.startLineDist_;

			if(this.changeLine_ != -1)
			{
				// The lane change finishes when changeLine_ lies between the old and new
				// movingLine_, with 4 units of slack on the far side. Example: old 40, target 50
				// and now 47 give 40 <= 50 <= 51.
				if((backupMovingLine <= this.changeLine_) && (this.changeLine_ <= this.movingLine_ + 4f))
				{
					this.changeLine_ = -1;
				}
				else if((this.changeLine_ <= backupMovingLine) && (this.movingLine_ - 4f <= this.changeLine_))
				{
					this.changeLine_ = -1;
				}

				if(this.changeLine_ != -1)
				{
					// A pending change that is not reached within 60 updates is dropped.
					if((++this.changeLineTime_) >= 60)
					{
						this.changeLine_ = -1;
					}
				}

				if(this.changeLine_ == -1)
				{
					this.changeLineTime_ = 0;
					// Finishing a change also ends any tackle and starts tackleFinWait_ at 20.
					if(tackleCar_ != null)
					{
						tackleCar_ = null;
						tackleFinWait_ = 20;
					}
				}
			}
		}

		/// <summary>
		/// Changes the line.
		/// </summary>
		/// <param name='line'>
		/// Line.
		/// </param>
		public bool ChangeLine(int line)
		{
			// Requests a lane change with no pass or tackle target.
			return this.ChangeLine(line, null, null);
		}

		/// <summary>
		/// Changes the line.
		/// </summary>
		/// <param name='line'>
		/// Line.
		/// </param>
		/// <param name='pass'>
		/// Pass.
		/// </param>
		/// <param name='tackle'>
		/// Tackle.
		/// </param>
		public bool ChangeLine(int line, Human pass, Human tackle = null)
		{

			// tackleCar_ is set before the lane check and stays set even if the check fails. While
			// it is set, CheckLineChange always allows the change.
			tackleCar_ = tackle;
			if(tackleCar_ != null)
			{
				this.tackleWait_ = 20;
			}

			// A line of -1 skips the check and cancels any pending change. passCar_ is only
			// updated when the request is accepted.
			if((line != -1) && !CheckLineChange(line))
			{
				return false;
			}

			this.changeLine_ = line;
			this.changeLineTime_ = 0;
			this.passCar_ = pass;

			return true;
		}

		/// <summary>
		/// Checks the line change.
		/// </summary>
		/// <returns>
		/// The line change.
		/// </returns>
		/// <param name='line'>
		/// Line.
		/// </param>
		public bool CheckLineChange(int line)
		{
			// Near either road edge (below 10 or above 90), CheckDart(true) alone allows the
			// change.
			if((this.movingLine_ < 10) || (90 < this.movingLine_))
			{
				if(CheckDart(true))
				{
					return true;
				}
			}

			if(tackleCar_ != null)
			{
				return true;
			}
			
			// GetLineWidth always returns 30, so the margin is 30 plus SCR_HEAP_UP.
			int hit = GetLineWidth(GetHitRadius() + 5) + SCR_HEAP_UP;
			
			float min;
			float max;
			// The range to scan runs from the current lane to the target, extended by the margin
			// past the target.
			if(line < this.movingLine_)
			{
				min = line - hit;
				max = this.movingLine_;
			}
			else
			{
				min = this.movingLine_;
				max = line + hit;
			}

			// Only cars in humans_[1] that are not destroyed and whose lane falls inside that
			// range are considered.
			for(int i = 0; i < apdat_.humans_[1].Size(); i ++)
			{
				Human human2 = ((Human)apdat_.humans_[1].ElementAt(i));
				if((human2 == this) || (human2.destroy_))
				{
					continue;
				}

				float diff = human2.movingLine_ - this.movingLine_;

				if((human2.movingLine_ < min) || (max < human2.movingLine_))
				{
					continue;
				}
				
				float absDiffY = JMath.Abs(diff);
				float diffRapid = this.rapid_ - human2.rapid_;
				
				// The speed difference becomes its square divided by AdjustLineMoveSpeed, and it
				// then shifts the gap allowed below by 5 times its value.
				diffRapid *= diffRapid / this.AdjustLineMoveSpeed(diffRapid);
				
				int bonus = BSMOKE_RATIO;
				if(CheckDart(true))
				{
					bonus = 0;
				}
				
				float dist = GetDistDifference(human2);
				if(dist < 0)
				{
					int revision = 20;
					// Cars within 20 lane units of this one are ignored. Beyond that, the change
					// is refused when the distance gap is inside the combined hit radii plus
					// bonus, adjusted by the speed term. Dart removes the bonus.
					if(absDiffY <= revision)
					{
						continue;
					}
					if(-(GetHitRadius() + human2.GetHitRadius()) - bonus + (diffRapid * 5) <= dist)
					{
						return false;
					}
				}
				else
				{
					int revision = 20;
					if(absDiffY <= revision)
					{
						continue;
					}
					if(dist <= GetHitRadius() + human2.GetHitRadius() + bonus - (diffRapid * 5))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Gets the width of the line.
		/// </summary>
		/// <returns>
		/// The line width.
		/// </returns>
		/// <param name='pixel'>
		/// Pixel.
		/// </param>
		public int GetLineWidth(float pixel)
		{
			// Ignores pixel.
			return 30;
		}

		/// <summary>
		/// Gets the rank diff revision.
		/// </summary>
		/// <returns>
		/// The rank diff revision.
		/// </returns>
		public float GetRankDiffRevision()
		{
			// Team 0 is never revised. Other cars are compared with the best-ranked type-1 car in
			// team 0. At least one such car must exist, or pc stays null and reading its rank
			// throws.
			if(this.team_ == 0)
			{
				return 1f;
			}

			data.EntryData ent = apdat_.mapRace_.entry_;
			bool rush = apdat_.mapRace_.entry_.type_ == 2;


			Human pc = null;
			for(int i = 0; i < apdat_.allHumans_.Size(); i++)
			{
				Human tmpHum = ((Human)apdat_.allHumans_.ElementAt(i));
				if((tmpHum.type_ == 1) && (tmpHum.team_ == 0))
				{
					if((pc == null) || (tmpHum.rank_ < pc.rank_))
					{
						pc = tmpHum;
					}
				}
			}

			int hrank = pc.rank_;
			float tmpLvl = 100f;
			// The entry's difficulty replaces the default 100 only when levelupCount_ is 0 and
			// difficulty_ is positive.
			if((ent.levelupCount_ == 0) && (ent.difficulty_ > 0))
			{
				tmpLvl = (float)ent.difficulty_;
			}

			float dist = movingTotalPosition_ - pc.movingTotalPosition_;
			int rank_diff = hrank - this.rank_;

			float revision = 1f;

			// A positive rank_diff means this car ranks ahead of pc.
			if(rank_diff > 0)
			{
				if(rush == true)
				{
					if((this.dataRank_ == 0) && (hrank == 1))
					{
						revision = Graph.Easing(1f, COMPETESLOW_REVISION, 50, System.Math.Abs(dist) - 50, 0);
					}
				}
				else
				{
					// Outside rush races, the boost grows by 0.1 per rank beyond the first, scaled
					// by the level. It is then eased back toward 1 once |dist| passes excMax.
					// Example: rank_diff 3 at level 100 gives 1.2 with excMax 280.
					revision += ((rank_diff - 1) * 0.1f) * tmpLvl / 100;
					int excMax = 80 + ((rank_diff - 1) * 100);
					int maxFrame = 150;

					revision = Graph.Easing(revision, 1f, maxFrame, System.Math.Abs(dist) - excMax, 0);

				}
			}
			else if(rank_diff < 0)
			{
				if(this.dataRank_ == 0)
				{
					revision = Graph.Easing(1.1f, 1.2f, 100, System.Math.Abs(dist) - 100, 0);
				}
				else
				{
					// For cars ranked behind pc with a nonzero dataRank_, each rank beyond the
					// first removes 0.05. Example: rank_diff -3 gives 0.9.
					revision = 1f + ((rank_diff + 1) * 0.05f);
				}
			}

			return revision;
		}

		/// <summary>
		/// Gets the start revision.
		/// </summary>
		/// <returns>
		/// The start revision.
		/// </returns>
		public float GetStartRevision()
		{
			if(this.team_ == 0)
			{
				return 1f;
			}
			
			if(apdat_.mapRace_.entry_.type_ == 2)
			{
				return 1f;
			}

			data.EntryData ent = apdat_.mapRace_.entry_;

			float tmpLvl = 100f;
			if((ent.levelupCount_ == 0) && (ent.difficulty_ > 0))
			{
				tmpLvl = (float)ent.difficulty_;
			}

			// The easing period is the total lap distance divided by 30, keyed on startFrames_.
			// The start factor falls from maxRevision toward 1 as the race begins.
			int lapDist = (int)(this.GetTotalLapsDistance()) / 30;

			float maxRevision = 1f + ((this.gridDashRatio_ * 2) / 100) * (tmpLvl / 100);

			float revision = Graph.Easing(maxRevision, 1f, lapDist, this.startFrames_, 0);

			return revision;
		}

		/// <summary>
		/// Adjusts the leave speed.
		/// </summary>
		/// <returns>
		/// The leave speed.
		/// </returns>
		/// <param name='speed'>
		/// Speed.
		/// </param>
		public float AdjustLeaveSpeed(float speed)
		{
			return speed;
		}

		/// <summary>
		/// Gets the compete slow revision.
		/// </summary>
		/// <returns>
		/// The compete slow revision.
		/// </returns>
		public float GetCompeteSlowRevision()
		{
			if(this.competeSlow_ > 0)
			{
				return COMPETESLOW_REVISION;
			}

			return 1;
		}

		/// <summary>
		/// Gets the side by side bonus.
		/// </summary>
		/// <returns>
		/// The side by side bonus.
		/// </returns>
		public float GetSideBySideBonus()
		{
			// The base bonus eases from 0 to sideBySidePower_ with sideBySideBonus_. A larger
			// aroundSideBySideBonus_ pulls it up by a share of the gap. Example: a divisor of 5
			// closes one fifth of the gap.
			float srate = Graph.Easing(0, this.sideBySidePower_, 100, this.sideBySideBonus_, 0);

			if(this.aroundSideBySideBonus_ > srate)
			{
				srate += (this.aroundSideBySideBonus_ - srate) / Graph.Easing(5, 1, 40, this.aroundSideBySideFrame_, 0);
			}

			return srate;
		}

		/// <summary>
		/// Gets the max rapid.
		/// </summary>
		/// <returns>
		/// The max rapid.
		/// </returns>
		public float GetMaxRapid()
		{
			// Same result as GetMaxRapid(true).
			return GetMaxRapid(true);
		}

		/// <summary>
		/// Gets the max rapid.
		/// </summary>
		/// <returns>
		/// The max rapid.
		/// </returns>
		public float GetMaxRapid(bool road)
		{
			// speck is an int, so each percentage step truncates. Each bonus compounds on the
			// value already boosted by the steps before it.
			int speck = this.speck_[1] + car_.driveBonus_[1];

			if(team_ != 0)
			{
				speck = speck * apdat_.mapRace_.speckRatio_[0] / 100;
			}

			speck = speck * this.speck_[21] / 100;

			int rev = 100 + this.GetSkillValue(apdat_.skillData_[121]);
			if(this.CheckAura())
			{
				speck += (int)(this.GetAuraSpeed() * rev / 100);
			}

			if(this.CheckKers() == true)
			{
				// KERS adds 30 plus 5%. Example: 200 becomes 200 + 30 + 10 = 240.
				speck += 30 + (int)((speck * 5) / 100);
			}

			if(this.GetSkillValue(SkillData.Script.CrapTraveling) > 0)
			{
				speck += speck * Graph.Easing(this.GetSkillValue(SkillData.Script.CrapTraveling), 0, car_.GetSpeck(0, true, true), this.car_.durability_, 0) / 100;
			}

			if(this.adrenergicBoost_ > 0)
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[124]) / 100;
			}

			if(this.escapeBoost_ > 0)
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[129]) / 100;
			}

			if((this.lastSpurt_ == true) && (this.GetSkillValue(apdat_.skillData_[131]) > 0))
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[131]) / 100;
			}

			// This skill costs up to half its value in the first half of the race distance. It
			// then builds up to its full value by the finish.
			if(this.GetSkillValue(apdat_.skillData_[123]) > 0)
			{
				float rt = this.GetSkillValue(apdat_.skillData_[123]);
				float rtt = 0;
				
				if(this.movingTotalPosition_ < this.GetTotalLapsDistance() / 2)
				{
					rtt = Graph.Easing(-rt / 2, 0, this.GetTotalLapsDistance() / 2, this.movingTotalPosition_, 0);
				}
				else
				{
					rtt = Graph.Easing(0, rt, this.GetTotalLapsDistance() / 2, this.movingTotalPosition_ - (this.GetTotalLapsDistance() / 2), 0);
				}
				speck += (int)(speck * rtt / 100);
			}

			// Revision values of 0.1 or below count as unset. Set values apply at half strength
			// here. Example: 1.2 gives a factor of 1.1.
			if(this.startRevision_ > 0.1f)
			{
				speck = (int)(speck * (1f + ((this.startRevision_ - 1f) / 2f)));
			}


			float max = GetMaxRapid(speck);

			max += this.GetSideBySideBonus();

			if(this.rankDiffRevision_ > 0.1f)
			{
				max *= 1f + ((this.rankDiffRevision_ - 1f) / 2f);
			}

			if(this.betweenRevision_ > 0.1f)
			{
				max *= 1f + ((this.betweenRevision_ - 1f) / 2f);
			}

			if(this.CheckNitro())
			{
				max += GetNitroSpeed() * rev / 100f;
			}

			max *= GetCompeteSlowRevision();
			
			// fuelSpeckRatio_ is a percent applied last.
			max = max * this.fuelSpeckRatio_ / 100;

			return max;
		}

		/// <summary>
		/// Gets the max rapid.
		/// </summary>
		/// <returns>
		/// The max rapid.
		/// </returns>
		/// <param name='speed'>
		/// Speed.
		/// </param>
		public static float GetMaxRapid(int speed)
		{
			// Speed above 30 is multiplied by 4, and the excess over 100, 300 and 600 is halved in
			// turn. Then 50 is removed and the result is divided by 50. Example: 100 gives 280,
			// then 190, then 140, then 6 + 3 + 2.8 = 11.8. Anything at or below 30 gives 9.
			speed = AppData.ClampMin(speed - 30, 0) * 4;
			if(speed > 100)
			{
				speed = (100 + ((speed - 100) / 2));
			}
			if(speed > 300)
			{
				speed = (300 + ((speed - 300) / 2));
			}
			if(speed > 600)
			{
				speed = (600 + ((speed - 600) / 2));
			}
			speed = AppData.ClampMin(speed - 50, 0);
			float a = 3f + (speed / 50f);
			return 6f + a;
		}

		/// <summary>
		/// Gets the accel.
		/// </summary>
		/// <returns>
		/// The accel.
		/// </returns>
		public float GetAccel()
		{
			int speck = this.speck_[2] + car_.driveBonus_[2];

			if(this.team_ != 0)
			{
				speck = speck * apdat_.mapRace_.speckRatio_[1] / 100;
			}

			if(this.tackleSlowWait_ > 0)
			{
				// While tackleSlowWait_ runs, acceleration is eased between 100% and 50% of spec.
				speck = speck * Graph.Easing(100, 50, 20, tackleSlowWait_, 0) / 100;
			}

			int rev = 100 + this.GetSkillValue(apdat_.skillData_[121]);

			if(this.CheckAura())
			{
				speck += (int)(this.GetAuraAccell() * rev / 100);
			}

			if(this.CheckKers() == true)
			{
				int sp = 500 + ((speck * 10) / 100);
				int sp2 = 50 + ((speck * 5) / 100);

				// The KERS bonus eases from sp down to sp2 as rapid_ rises.
				speck += (int)(Graph.Easing(sp, sp2, 12, this.rapid_, 0.0f));
			}

			if(this.GetSkillValue(SkillData.Script.CrapTraveling) > 0)
			{
				speck += speck * Graph.Easing(this.GetSkillValue(SkillData.Script.CrapTraveling), 0, car_.GetSpeck(0, true, true), this.car_.durability_, 0) / 100;
			}

			if(this.adrenergicBoost_ > 0)
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[124]) / 100;
			}
			
			if(this.escapeBoost_ > 0)
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[129]) / 100;
			}

			if((this.lastSpurt_ == true) && (this.GetSkillValue(apdat_.skillData_[131]) > 0))
			{
				speck += speck * this.GetSkillValue(apdat_.skillData_[131]) / 100;
			}

			// For non-mob cars these skills split the speed range in quarters of max speed, scaled
			// by 100. LowSpeedTorque peaks at a quarter and fades out by three quarters.
			// StreamlinedShape rises from a quarter to three quarters and fades out by full speed.
			if(car_.mob_ == false)
			{
				for(int i = 0; i < 2; i ++)
				{
					SkillData.Script script = (i == 0) ? SkillData.Script.LowSpeedTorque : SkillData.Script.StreamlinedShape;
					if(GetSkillValue(script) <= 0)
					{
						continue;
					}

					int sc_rapid = (int)(this.rapid_ * 100f);
					int sc_mr = (int)(this.GetMaxRapid() * 100f);

					int p = sc_mr / 4;
					int o = GetSkillValue(script);

					int rd = 0;

					if(script == SkillData.Script.LowSpeedTorque)
					{
						if(sc_rapid < p)
						{
							rd = Graph.Easing(0, o, p, sc_rapid, 80);
						}
						else
						{
							rd = Graph.Easing(o, 0, p * 3 - p, sc_rapid - p, 0);
						}
					}
					else if(script == SkillData.Script.StreamlinedShape)
					{
						if(sc_rapid < p * 3)
						{
							rd = Graph.Easing(0, o, p * 3 - p, sc_rapid - p, 0);
						}
						else
						{
							rd = Graph.Easing(o, 0, p * 4 - p * 3, sc_rapid - p * 3, -80);
						}
					}

					speck += speck * rd / 100;
				}
			}

			// Unlike GetMaxRapid, startRevision_ and the revisions below apply at full strength
			// here.
			if(startRevision_ > 0.1f)
			{
				speck = (int)(speck * startRevision_);
			}

			// When GetH() is at least 1, acceleration gets 20% more.
			if(this.GetH() >= 1)
			{
				speck = speck * 120 / 100;
			}

			float ac = GetAccel(speck, GetRoadRatio());

			if(CheckNitro())
			{
				ac += GetNitroAccell() * rev / 100f;
			}


			if(rankDiffRevision_ > 0.1f)
			{
				ac *= rankDiffRevision_;
			}

			if(betweenRevision_ > 0.1f)
			{
				ac *= betweenRevision_;
			}

			if(learningRevision_ > 0.1f)
			{
				ac *= learningRevision_;
			}

			ac *= GetCompeteSlowRevision();

			// A fifth of the side-by-side bonus is added after all the multipliers.
			ac += GetSideBySideBonus() / 5;

			return ac;
		}
	}
}
