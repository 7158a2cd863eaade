/*
 * Places Cow and AubPoint objects along the race course, and sets up and runs the ceremony shown
 * after a race. MakeCow and MakeAub both turn a course distance into a checkpoint index plus an
 * offset inside it. They then turn that into an x/y point at a given percent between the inside
 * and outside edges of that course node. InitCelemony loads the ceremony resources and picks the
 * audience, and ChampionshipCelemony builds the characters and cars to show and switches to
 * celemonyMode_ 2. _celemonyUpdate advances the ceremony once per frame, including the fade that
 * calls ChampionshipCelemony and the falling confetti that Createconfettis fills. The ceremony
 * methods share celemonyFrame_, celemonyMode_, celemonyProcess_, confettis_ and modeStack_ with
 * the rest of the form.
 */
using System;
using System.Collections.Generic;
using game;
using game.map;
using java.lang;
using java.util;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form {
	public partial class RaceForm : MyFormBase {
		/// <summary>
		/// Adds one Cow to cows_. With a car, the spot is 120 units ahead of its movingPosition_
		/// plus ten per GetMaxRapid point. Without one it is random, from 300 into the race onward,
		/// over a range drawn from totalDistance_ - 1000.
		/// </summary>
		public void MakeCow(Human car = null) {
			float num = (car != null) ? car.movingPosition_ + 120f + (float)(car.GetMaxRapid() * 10) : (float)(300 + Util.Random((int)this.apdat_.mapRace_.totalDistance_ - 1000));
			if ((double)num < 0.0) {
				num = 0f;
			}
			int i = 0;
			// Only even-indexed checkpoints are tested, so the search jumps to the segment pair
			// holding the distance and makes num relative to its untilDist_. If none matches, i
			// stays 0 and num stays absolute, and the walk below reduces it.
			for (int j = 0; j < this.apdat_.mapRace_.checkPoints_.Length; j += 2) {
				CheckPoint checkPoint = this.apdat_.mapRace_.checkPoints_[j];
				if ((double)num < (double)(checkPoint.untilDist_ + checkPoint.dist_)) {
					i = j;
					num -= (float)checkPoint.untilDist_;
					if ((double)num < 0.0) {
						num = 0f;
					}
					break;
				}
			}
			Vector3D crossLine = null;
			Vector3D crossLine2 = null;
			Vector3D crossLine3 = null;
			Vector3D crossLine4 = null;
			CheckPoint checkPoint2;
			CheckPoint checkPoint3;
			CheckPoint checkPoint4;
			int num2 = -1;
			// Walks forward one checkpoint at a time, subtracting each dist_ and wrapping past the
			// last index, until num lies inside checkpoint i; it then places one cow and breaks.
			for (;;) {
				if ((double)this.apdat_.mapRace_.checkPoints_[i].dist_ < (double)num) {
					num -= (float)this.apdat_.mapRace_.checkPoints_[i].dist_;
					i = (i + 1) % this.apdat_.mapRace_.checkPoints_.Length;
					continue;
				}
				// The four crossing points are only recomputed when the segment changes; num2
				// remembers the segment they were built for.
				if (i != num2) {
					if (this.apdat_.mapRace_.course_[i].GetNodeType() == 0) {
						StraightNode straightNode = (StraightNode)this.apdat_.mapRace_.course_[i];
						checkPoint2 = this.apdat_.mapRace_.checkPoints_[(i - 1 + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
						checkPoint3 = this.apdat_.mapRace_.checkPoints_[i];
						checkPoint4 = this.apdat_.mapRace_.checkPoints_[(i + 1) % this.apdat_.mapRace_.checkPoints_.Length];
						// On a straight, the segment's ends are the lines from the previous
						// checkpoint along arcVec2_ and from the next along arcVec1_. Crossing
						// them with the inside and outside edges gives the four corners of the
						// strip.
						crossLine = BririlinMath.GetCrossLine(checkPoint2.arcPos_, checkPoint2.arcPos_ + checkPoint2.arcVec2_, straightNode.inside_[0], straightNode.inside_[1]);
						crossLine2 = BririlinMath.GetCrossLine(checkPoint4.arcPos_, checkPoint4.arcPos_ + checkPoint4.arcVec1_, straightNode.inside_[0], straightNode.inside_[1]);
						crossLine3 = BririlinMath.GetCrossLine(checkPoint2.arcPos_, checkPoint2.arcPos_ + checkPoint2.arcVec2_, straightNode.outside_[0], straightNode.outside_[1]);
						crossLine4 = BririlinMath.GetCrossLine(checkPoint4.arcPos_, checkPoint4.arcPos_ + checkPoint4.arcVec1_, straightNode.outside_[0], straightNode.outside_[1]);
					}
					num2 = i;
				}
				float x_ = 0f;
				float y_ = 0f;
				float num3 = 1f;
				checkPoint2 = this.apdat_.mapRace_.checkPoints_[(i - 1 + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
				checkPoint3 = this.apdat_.mapRace_.checkPoints_[i];
				checkPoint4 = this.apdat_.mapRace_.checkPoints_[(i + 1) % this.apdat_.mapRace_.checkPoints_.Length];
				// line_ is a percent across the track from the inside edge (0) to the outside edge
				// (100); cows always sit at 50, the middle.
				int line_ = 50;
				if (this.apdat_.mapRace_.course_[i].GetNodeType() == 0) {
					StraightNode straightNode = (StraightNode)this.apdat_.mapRace_.course_[i];
					// t is the fraction along the straight. Both edges are interpolated by it,
					// then the point is taken line_ percent between them; the 3D z coordinate
					// becomes the 2D y.
					float t = Graph.Easing(0f, 1f, checkPoint3.dist_, num);
					float x = crossLine.GetX() + (crossLine2.GetX() - crossLine.GetX()) * t;
					float z = crossLine.GetZ() + (crossLine2.GetZ() - crossLine.GetZ()) * t;
					float x2 = crossLine3.GetX() + (crossLine4.GetX() - crossLine3.GetX()) * t;
					float z2 = crossLine3.GetZ() + (crossLine4.GetZ() - crossLine3.GetZ()) * t;
					x_ = x + (x2 - x) * (float)line_ / 100f;
					y_ = z + (z2 - z) * (float)line_ / 100f;
				} else {
					CornerNode cornerNode = (CornerNode)this.apdat_.mapRace_.course_[i];
					// A corner takes its widths from the StraightNodes on either side, so the
					// nodes before and after a corner must be StraightNodes or these casts throw.
					float num4 = ((StraightNode)this.apdat_.mapRace_.course_[(i - 1 + this.apdat_.mapRace_.course_.Length) % this.apdat_.mapRace_.course_.Length]).width_;
					float num5 = ((StraightNode)this.apdat_.mapRace_.course_[(i + 1 + this.apdat_.mapRace_.course_.Length) % this.apdat_.mapRace_.course_.Length]).width_;
					float num6 = System.Math.Abs(((num4 * 2f + num5 * 2f) * 3.14f * checkPoint3.arcAngle_ / 360f) / 2f);
					num3 = num6 / checkPoint3.dist_;
					// Rotates arcVec1_ about arcPos_ by the angle eased from 0 to arcAngle_, and
					// scales it by the width eased between the two neighbours, times line_
					// percent.
					float anglez = Graph.Easing(0f, checkPoint3.arcAngle_, checkPoint3.dist_, num);
					Matrix matrix = Matrix.RotateTemporary(anglez, 0f, 0f);
					float b = checkPoint3.arcVec1_.GetX();
					float b2 = checkPoint3.arcVec1_.GetZ();
					matrix.MapPoints(ref b, ref b2);
					float num7 = Graph.Easing(num4, num5, checkPoint3.dist_, num) * (float)line_ / 100f;
					x_ = checkPoint3.arcPos_.GetX() + b * num7;
					y_ = checkPoint3.arcPos_.GetZ() + b2 * num7;
				}
				Cow cow = new Cow();
				cow.x_ = x_;
				cow.y_ = y_;
				// pos_ is the absolute course distance: segment start plus the offset inside it.
				cow.pos_ = (float)checkPoint3.untilDist_ + num;
				cow.line_ = line_;
				this.cows_.Add(cow);
				break;
			}
		}
		/// <summary>
		/// Places num AubPoints. With a car they start 200 units ahead plus 60 per GetMaxRapid
		/// point, and the default count comes from the nitro tank, which is drained afterwards.
		/// Without a car a single point with no motion goes at a random spot.
		/// </summary>
		public void MakeAub(Human car = null, int num = -1) {
			float num2 = 0f;
			if (car != null) {
				num2 = car.movingPosition_ + 200f + (float)(car.GetMaxRapid() * 60);
			} else {
				num2 = (float)(300 + Util.Random((int)this.apdat_.mapRace_.totalDistance_ - 1000));
			}
			if ((double)num2 < 0.0) {
				num2 = 0f;
			}
			if (num == -1) {
				if (car == null) {
					num = 1;
				} else {
					// Default count is tank capacity / 5, e.g. capacity 50 gives 10 points.
					num = car.car_.GetNitroTankCapacity() / 5;
				}
			}
			int num3 = 0;
			for (int j = 0; j < this.apdat_.mapRace_.checkPoints_.Length; j += 2) {
				CheckPoint checkPoint = this.apdat_.mapRace_.checkPoints_[j];
				if ((double)num2 < (double)(checkPoint.untilDist_ + checkPoint.dist_)) {
					num3 = j;
					num2 -= (float)checkPoint.untilDist_;
					if ((double)num2 < 0.0) {
						num2 = 0f;
					}
					break;
				}
			}
			Vector3D crossLine = null;
			Vector3D crossLine2 = null;
			Vector3D crossLine3 = null;
			Vector3D crossLine4 = null;
			int num4 = 0;
			int num5 = 0;
			int num6 = -1;
			int num7 = 0;
			int num8 = 0;
			// num only drops when a point is actually added, so the loop keeps stepping along the
			// course until every requested point has been placed.
			while (num > 0) {
				CheckPoint checkPoint = this.apdat_.mapRace_.checkPoints_[num3];
				if ((double)checkPoint.dist_ >= (double)num2) {
					if (num3 != num6) {
						if (this.apdat_.mapRace_.course_[num3].GetNodeType() == 0) {
							StraightNode straightNode = (StraightNode)this.apdat_.mapRace_.course_[num3];
							CheckPoint checkPoint2 = this.apdat_.mapRace_.checkPoints_[(num3 - 1 + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
							CheckPoint checkPoint3 = this.apdat_.mapRace_.checkPoints_[num3];
							CheckPoint checkPoint4 = this.apdat_.mapRace_.checkPoints_[(num3 + 1) % this.apdat_.mapRace_.checkPoints_.Length];
							crossLine = BririlinMath.GetCrossLine(checkPoint2.arcPos_, checkPoint2.arcPos_ + checkPoint2.arcVec2_, straightNode.inside_[0], straightNode.inside_[1]);
							crossLine2 = BririlinMath.GetCrossLine(checkPoint4.arcPos_, checkPoint4.arcPos_ + checkPoint4.arcVec1_, straightNode.inside_[0], straightNode.inside_[1]);
							crossLine3 = BririlinMath.GetCrossLine(checkPoint2.arcPos_, checkPoint2.arcPos_ + checkPoint2.arcVec2_, straightNode.outside_[0], straightNode.outside_[1]);
							crossLine4 = BririlinMath.GetCrossLine(checkPoint4.arcPos_, checkPoint4.arcPos_ + checkPoint4.arcVec1_, straightNode.outside_[0], straightNode.outside_[1]);
						}
						num6 = num3;
					}
					// num5 is the held lane percent, kept for a random count of steps in num4.
					// Each new lane is redrawn until it differs from the last by at least 20; e.g.
					// after 40 a draw of 55 is rejected and 65 accepted.
					if (num4 <= 0) {
						int previousLine = num5;
						num5 = Util.Random(100);
						while (System.Math.Abs(num5 - previousLine) < 20) {
							num5 = Util.Random(100);
						}
						num4 = Util.Random(5);
					} else {
						num4--;
					}
					// About 30 percent of steps place a small cluster instead of one point; only
					// the first uses the held lane, the rest get random lanes.
					int num9 = 1;
					if (Util.Random(100) < 30) {
						num9 = 1 + Util.Random(3);
					}
					float x_ = 0f;
					float y_ = 0f;
					float num10 = 1f;
					for (int i = 0; i < num9 && num > 0; i++) {
						CheckPoint checkPoint2 = this.apdat_.mapRace_.checkPoints_[(num3 - 1 + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
						CheckPoint checkPoint3 = this.apdat_.mapRace_.checkPoints_[num3];
						CheckPoint checkPoint4 = this.apdat_.mapRace_.checkPoints_[(num3 + 1) % this.apdat_.mapRace_.checkPoints_.Length];
						int num11 = num5;
						if (i != 0) {
							num11 = Util.Random(100);
						}
						if (this.apdat_.mapRace_.course_[num3].GetNodeType() == 0) {
							StraightNode straightNode = (StraightNode)this.apdat_.mapRace_.course_[num3];
							float t = Graph.Easing(0f, 1f, checkPoint3.dist_, num2);
							float x = crossLine.GetX() + (crossLine2.GetX() - crossLine.GetX()) * t;
							float z = crossLine.GetZ() + (crossLine2.GetZ() - crossLine.GetZ()) * t;
							float x2 = crossLine3.GetX() + (crossLine4.GetX() - crossLine3.GetX()) * t;
							float z2 = crossLine3.GetZ() + (crossLine4.GetZ() - crossLine3.GetZ()) * t;
							x_ = x + (x2 - x) * (float)num11 / 100f;
							y_ = z + (z2 - z) * (float)num11 / 100f;
						} else {
							CornerNode cornerNode = (CornerNode)this.apdat_.mapRace_.course_[num3];
							float num12 = ((StraightNode)this.apdat_.mapRace_.course_[(num3 - 1 + this.apdat_.mapRace_.course_.Length) % this.apdat_.mapRace_.course_.Length]).width_;
							float num13 = ((StraightNode)this.apdat_.mapRace_.course_[(num3 + 1 + this.apdat_.mapRace_.course_.Length) % this.apdat_.mapRace_.course_.Length]).width_;
							// num14 is the arc length at the mean of the two neighbouring widths.
							// E.g. widths 100 and 100 with arcAngle_ 90 give (400 × 3.14 × 90 /
							// 360) / 2 = 157; over a dist_ of 200, num10 = 0.785, so the step
							// below becomes 31.4.
							float num14 = System.Math.Abs(((num12 * 2f + num13 * 2f) * 3.14f * checkPoint3.arcAngle_ / 360f) / 2f);
							num10 = num14 / checkPoint3.dist_;
							float anglez = Graph.Easing(0f, checkPoint3.arcAngle_, checkPoint3.dist_, num2);
							Matrix matrix = Matrix.RotateTemporary(anglez, 0f, 0f);
							float b = checkPoint3.arcVec1_.GetX();
							float b2 = checkPoint3.arcVec1_.GetZ();
							matrix.MapPoints(ref b, ref b2);
							float num15 = Graph.Easing(num12, num13, checkPoint3.dist_, num2) * (float)num11 / 100f;
							x_ = checkPoint3.arcPos_.GetX() + b * num15;
							y_ = checkPoint3.arcPos_.GetZ() + b2 * num15;
						}
						// A candidate closer than 15 units (squared distance under 225) to any
						// AubPoint already in aubPoints_, including ones from earlier calls, is
						// dropped and not counted.
						bool flag = false;
						using (List<AubPoint>.Enumerator enumerator = this.aubPoints_.GetEnumerator()) {
							while (enumerator.MoveNext()) {
								AubPoint current = enumerator.Current;
								float num16 = (float)current.x_ - x_;
								float num17 = (float)current.y_ - y_;
								if (num16 * num16 + num17 * num17 < 15f * 15f) {
									flag = true;
									break;
								}
							}
						}
						if (!flag) {
							AubPoint aubPoint = new AubPoint();
							aubPoint.x_ = (int)x_;
							aubPoint.y_ = (int)y_;
							aubPoint.pos_ = (float)checkPoint3.untilDist_ + num2;
							if (car != null) {
								aubPoint.player_ = car;
								// Spawned points get staggered negative frames, one frame earlier
								// per two points: points 0 and 1 get -7, points 2 and 3 get -8.
								// num8 keeps the lowest for the car's timer.
								aubPoint.frame_ = -7 - num7 / 2;
								aubPoint.state_ = 0;
								aubPoint.toX_ = aubPoint.x_;
								aubPoint.toY_ = aubPoint.y_;
								if (aubPoint.frame_ < num8) {
									num8 = aubPoint.frame_;
								}
								// Each point starts from the car's previous velocity plus a random
								// kick. The angle num18 is offset by -20 so it spreads around
								// zero, with sine feeding vx_ and cosine feeding vh_; the speed
								// num19 starts from 10.
								float num18 = (float)(-20 + Util.Random(40));
								float num19 = (float)(10 + Util.Random(20));
								aubPoint.vx_ = FastMath.Sin(num18) * num19 + car.oldVX_;
								aubPoint.vy_ = car.oldVY_;
								aubPoint.vh_ = FastMath.Cos(num18) * num19;
							} else {
								aubPoint.state_ = 1;
							}
							this.aubPoints_.Add(aubPoint);
							num7++;
							num--;
						}
					}
					// Advance 40 distance units per step, scaled on corners by num10; on straights
					// num10 stays 1.
					num2 += 40f * num10;
				} else {
					num2 -= (float)checkPoint.dist_;
					num3 = (num3 + 1) % this.apdat_.mapRace_.checkPoints_.Length;
				}
			}
			// aubFrameLength_ covers the earliest frame plus 10; e.g. 10 points reach -7 - 9/2 =
			// -11, giving 21.
			if (car != null) {
				car.car_.nitro_ = AppData.ClampMin(car.car_.nitro_ - car.car_.GetNitroTankCapacity(), 0);
				car.aubFrame_ = 1;
				car.aubFrameLength_ = System.Math.Abs(num8) + 10;
			}
		}
		public void InitCelemony() {
			this.apdat_.PlaySe(-1);
			// Time zone 3 selects img1.inf and any other selects img0.inf; both resource managers
			// use the same name.
			int timeZone = this.entry_.GetTimeZone(-1);
			string text = "img" + ((timeZone == 3) ? 1 : 0) + ".inf";
			// Old ceremony and prize resources are disposed before being replaced, so a repeated
			// call does not keep both loaded.
			if (this.apdat_.resCeremony_ != null) {
				this.apdat_.resCeremony_.Dispose();
			}
			this.apdat_.resCeremony_ = new ResourceManager(text, null, null, null, null, null, null);
			this.apdat_.resCeremony_.Load(RecordStore.ReadRecord(1, 8 + this.entry_.GetCeremony()), 3);
			if (this.apdat_.resPrize_ != null) {
				this.apdat_.resPrize_.Dispose();
			}
			this.apdat_.resPrize_ = new ResourceManager(text, null, null, null, null, null, null);
			this.apdat_.resPrize_.Load(RecordStore.ReadRecord(1, 6), 3);
			this.celemonyCamX_ = 0;
			// celemonyCamY_ starts at -40, and mode 0 of _celemonyUpdate scrolls it up to 0.
			this.celemonyCamY_ = -40;
			this.celemonyFrame_ = 0;
			this.confettis_ = null;
			this.celemonyMode_ = 0;
			this.celemonyAudience_ = new List<int[]>();
			// Builds candidates as [id, weight]. Each frame of seb[1] gets weight 100; when
			// GetCeremony() is 2 or more, each frame of seb[2] is added with id 100 + frame and
			// weight 200, making those twice as likely.
			List<int[]> list = new List<int[]>();
			for (int i = 0; i < this.apdat_.resCeremony_.seb[1].GetMaxFrame(); i++) {
				list.Add(new int[] {
					i,
					100
				});
			}
			if (this.entry_.GetCeremony() >= 2) {
				for (int j = 0; j < this.apdat_.resCeremony_.seb[2].GetMaxFrame(); j++) {
					list.Add(new int[] {
						100 + j,
						200
					});
				}
			}
			// num is the index of the first winners_ row whose first value is 0, or 0 for a
			// championship ceremony; it decides how many candidates are kept.
			int num = 0;
			if (this.championshipCelemony_) {
				num = 0;
			} else {
				for (int k = 0; k < this.winners_.Length; k++) {
					if (this.winners_[k][0] == 0) {
						num = k;
						break;
					}
				}
			}
			// Seeding from the clock makes the audience differ between calls.
			Util.Randomize(JSystem.CurrentTimeMillis());
			// Keeps all candidates for index 0, 75 percent for 1 and 50 percent for 2, e.g. 40
			// candidates and index 1 give 30; any other index keeps all.
			int num2 = list.Count;
			if (num == 1) {
				num2 = list.Count * 75 / 100;
			}
			if (num == 2) {
				num2 = list.Count * 50 / 100;
			}
			while (this.celemonyAudience_.Count < num2) {
				if (ov == null) {
					ov = new Util.RandomWeightMeyhod<int[]>(pa);
				}
				// After each weighted pick, the two neighbours' weights are halved, never below 1,
				// so picks spread out. The pick is then removed so it can't be chosen twice; each
				// kept entry pairs its id with a value from Util.Random(24).
				int num3 = Util.RandomChoice(list, ov);
				if (0 <= num3 - 1) {
					list[num3 - 1][1] = AppData.ClampMin(list[num3 - 1][1] / 2, 1);
				}
				if (num3 + 1 < list.Count) {
					list[num3 + 1][1] = AppData.ClampMin(list[num3 + 1][1] / 2, 1);
				}
				this.celemonyAudience_.Add(new int[] {
					list[num3][0],
					Util.Random(24)
				});
				list.RemoveAt(num3);
			}
			List<int[]> audience = this.celemonyAudience_;
			if (ow == null) {
				ow = new ArrayUtil.CompareMethod<int[]>(SecondValueDescending.Compare);
			}
			// The audience is sorted after picking, largest second value first.
			ArrayUtil.Sort(audience, ow, null);
			this.apdat_.PlayBgm(-1);
			// Sound 13 started here is stopped again by ChampionshipCelemony.
			this.apdat_.PlaySe(13);
		}
		public void ChampionshipCelemony() {
			this.championshipCelemony_ = true;
			// Rows of championCharas_ are [character id, two layout values].
			Vector vector = new Vector();
			// With entry flag 128 only the first player group's driver is shown. Otherwise every
			// group with a driver is shown: with none, a -1 placeholder is used, which later gets
			// no Human; with exactly two, their second values become 0 and 2.
			if (this.entry_.Check(128L) && this.playerGroups_ != null && 0 < this.playerGroups_.Count) {
				vector.AddElement(new int[] {
					this.playerGroups_[0].GetDriverId(),
					1,
					0
				});
			} else {
				for (int i = 0; i < this.apdat_.groups_.Length; i++) {
					Group group = this.apdat_.groups_[i];
					if (group.driver_ != -1) {
						vector.AddElement(new int[] {
							group.driver_,
							1,
							0
						});
					}
				}
				if (vector.Size() == 0) {
					vector.AddElement(new int[] {
						-1,
						1,
						0
					});
				} else if (vector.Size() == 2) {
					((int[])vector.ElementAt(0))[1] = 0;
					((int[])vector.ElementAt(1))[1] = 2;
				}
			}
			Vector vector2 = new Vector();
			for (int j = 0; j < this.apdat_.groups_.Length; j++) {
				Group group = this.apdat_.groups_[j];
				for (int k = 0; k < group.mechanic_.Size(); k++) {
					vector2.AddElement(group.mechanic_.ElementAt(k));
				}
			}
			// Mechanics from all groups, in group order, take rows of this table in turn; at most
			// twelve are shown and extras are dropped.
			int[][] array = new int[][] {
				new int[] {
					1,
					1
				},
				new int[] {
					2,
					1
				},
				new int[] {
					0,
					1
				},
				new int[] {
					3,
					1
				},
				new int[] {
					3,
					2
				},
				new int[] {
					4,
					2
				},
				new int[] {
					2,
					2
				},
				new int[] {
					5,
					2
				},
				new int[] {
					1,
					2
				},
				new int[] {
					6,
					2
				},
				new int[] {
					0,
					2
				},
				new int[] {
					7,
					2
				}
			};
			for (int l = 0; l < vector2.Size() && l < array.Length; l++) {
				int intValue = ((JInteger)vector2.ElementAt(l)).IntValue();
				vector.AddElement(new int[] {
					intValue,
					array[l][0],
					array[l][1]
				});
			}
			this.championCharas_ = new int[vector.Size()][];
			for (int m = 0; m < vector.Size(); m++) {
				this.championCharas_[m] = (int[])vector.ElementAt(m);
			}
			vector = new Vector();
			// Cars are every player car not destroyed; unless flag 128 is set, the garage tops the
			// list up to two, skipping cars already listed.
			if (this.players_ != null) {
				for (int n = 0; n < this.players_.Length; n++) {
					if (!this.players_[n].destroy_) {
						vector.AddElement(this.players_[n].car_);
					}
				}
			}
			if (!this.entry_.Check(128L)) {
				for (int num = 0; num < this.apdat_.garage_.Count && vector.Size() < 2; num++) {
					Car car = this.apdat_.garage_[num];
					if (vector.IndexOf(car) == -1) {
						vector.AddElement(car);
					}
				}
			}
			this.championCars_ = new Car[vector.Size()];
			for (int num2 = 0; num2 < this.championCars_.Length; num2++) {
				this.championCars_[num2] = (Car)vector.ElementAt(num2);
			}
			// A Human is queued for each shown character (type 0, team colour) and each car (type
			// 1, its base_ and colour) so one UpdateResource call loads them together.
			for (int num2 = 0; num2 < this.championCharas_.Length; num2++) {
				if (this.championCharas_[num2][0] != -1) {
					Human human = new Human(0, this.championCharas_[num2][0]);
					human.team_ = 0;
					human.color_ = this.apdat_.teamData_[0].color_;
					this.apdat_.updateResourceHumans_.AddElement(human);
				}
			}
			for (int num2 = 0; num2 < this.championCars_.Length; num2++) {
				Human human = new Human(1, this.championCars_[num2].base_);
				human.team_ = 0;
				human.color_ = this.championCars_[num2].color_;
				this.apdat_.updateResourceHumans_.AddElement(human);
			}
			this.apdat_.UpdateResource(this.apdat_.updateResourceHumans_);
			// Sets celemonyMode_ 2 with process 0; mode_ -1 routes _celemonyUpdate into its
			// ceremony branch.
			this.ChangeState(4);
			this.celemonyMsgFrame_ = 0;
			this.mode_ = -1;
			this.celemonyFrame_ = 0;
			this.confettis_ = null;
			this.celemonyProcess_ = 0;
			this.celemonyMode_ = 2;
			this.celemonyCamX_ = 0;
			this.celemonyCamY_ = 0;
			// Only when the camera is still at the origin is the cursor moved near the control
			// tower, with an offset chosen by courseDirection_ 0 to 3.
			if (this.apdat_.mapRace_ != null && this.camX_ == 0 && this.camY_ == 0) {
				int[] cellCenter = this.apdat_.GetCellCenter(this.apdat_.mapRace_.controlTower_[0], this.apdat_.mapRace_.controlTower_[1]);
				if (this.apdat_.mapRace_.courseDirection_ == 3) {
					this.SetCursor(cellCenter[0] - 40, cellCenter[1] - 10);
				} else if (this.apdat_.mapRace_.courseDirection_ == 1) {
					this.SetCursor(cellCenter[0] - 80, cellCenter[1] - 50);
				} else if (this.apdat_.mapRace_.courseDirection_ == 0) {
					this.SetCursor(cellCenter[0] + 45, cellCenter[1]);
				} else if (this.apdat_.mapRace_.courseDirection_ == 2) {
					this.SetCursor(cellCenter[0] + 70, cellCenter[1] - 50);
				}
			}
			this.apdat_.resSound_.sound[13].Stop();
			this.apdat_.PlaySe(10);
			// Each audience character with flag 1024 whose fans are not complete is reset to one
			// fan and may add an [id, pack] gift pair to audienceGifts_. It is then marked
			// complete so this never repeats, and runs its fan script if it has one.
			for (int num = 0; num < this.entry_.audiences_.Length; num++) {
				data.Character character = this.apdat_.characters_[this.entry_.audiences_[num]];
				if (character.Check(1024L) && !character.fansComplete_) {
					character.fans_ = 1;
					character.fanGauge_ = 0;
					DataPack dataPack = character.RandomGift();
					if (dataPack != null) {
						this.apdat_.audienceGifts_.Add(new object[] {
							character.id_,
							dataPack
						});
					}
					character.fansComplete_ = true;
					if (character.fanScript_.Length > 0) {
						this.apdat_.ExecuteScript(character.fanScript_, true, this.entry_.GetName(false, -1), null, 0);
					}
				}
			}
		}
		/// <summary>
		/// Every path returns true.
		/// </summary>
		public bool _celemonyUpdate(int frameCount) {
			// Outside mode -1 only modes 1 and 16 are handled here; any other mode_ falls through
			// to the confetti and frame updates.
			if (this.mode_ != -1) {
				if (this.mode_ == 1) {
					this.modeFrame_++;
					if (this.modeFrame_ > 5) {
						this.NextMode();
					}
					return true;
				}
				if (this.mode_ == 16) {
					this.NextMode();
					return true;
				}
			} else {
				// Ending pushes modes 16, 1 and 17 onto modeStack_ and starts the first with
				// NextMode.
				if (this.celemonyEnd_) {
					this.modeStack_ = new Vector();
					this.modeStack_.AddElement(new JInteger(16));
					this.modeStack_.AddElement(new JInteger(1));
					this.modeStack_.AddElement(new JInteger(17));
					this.NextMode();
					return true;
				}
				// Fade 1 runs ten frames, then builds the championship ceremony and starts fade 2.
				// Fade 2 runs eleven more frames before event 161 with the entry name, circuit
				// count and teamInfo_[0][6].
				if (this.fadeType_ == 1) {
					this.fadeFrame_++;
					if (this.fadeFrame_ >= 10) {
						this.fadeType_ = 2;
						this.fadeFrame_ = 0;
						this.ChampionshipCelemony();
					}
					return true;
				}
				if (this.fadeType_ == 2) {
					this.fadeFrame_++;
					if (this.fadeFrame_ > 10) {
						this.fadeType_ = 0;
						this.fadeFrame_ = 0;
						this.apdat_.save_.ints[8] = this.entry_.GetPresident();
						this.apdat_.ExecEvent(161, MyFormBase.LT(this.entry_.GetName(false, -1)) + "\t" + this.entry_.circuits_.Length + "\t" + this.teamInfo_[0][6], null);
					}
					return true;
				}
				// After ten frames the camera climbs 2 per update while celemonyFrame_ is held at
				// 10. From -40 that takes 20 updates, then eleven more reach mode 1, 41 updates in
				// all.
				if (this.celemonyMode_ == 0) {
					this.celemonyFrame_++;
					if (this.celemonyFrame_ > 10 && this.celemonyCamY_ != 0) {
						this.celemonyCamY_ = AppData.ClampMax(this.celemonyCamY_ + 2, 0);
						this.celemonyFrame_ = 10;
					}
					if (this.celemonyFrame_ > 20) {
						this.celemonyMode_ = 1;
						this.celemonyFrame_ = 0;
					}
				} else if (this.celemonyMode_ == 1) {
					// Confetti falls at frame 80 only when bestPlayer_ is 0.
					if (this.bestPlayer_ == 0 && this.celemonyFrame_ == 80) {
						this.Createconfettis();
					}
					this.celemonyFrame_++;
					if (this.canvas_.CheckKeyPulse(1048576)) {
						// The key press leads to the championship fade only for entry type 1 or 7
						// at its last circuit when record_.temas_[0][0] is 0; otherwise the
						// ceremony ends through the mode stack.
						if ((this.entry_.type_ == 1 || this.entry_.type_ == 7) && this.entry_.nextCircuit_ + 1 >= this.entry_.circuits_.Length && this.entry_.record_.temas_[0][0] == 0) {
							this.fadeType_ = 1;
							this.fadeFrame_ = 0;
						} else {
							this.modeStack_ = new Vector();
							this.modeStack_.AddElement(new JInteger(16));
							this.modeStack_.AddElement(new JInteger(1));
							this.modeStack_.AddElement(new JInteger(17));
							this.NextMode();
						}
					}
				} else if (this.celemonyMode_ == 2) {
					this.celemonyFrame_++;
					if (this.celemonyFrame_ == 15 && !this.entry_.Check(128L)) {
						this.Createconfettis(2);
					}
					bool flag = false;
					// celemonyProcess_ is a step machine: step 0 waits past frame 20 for the key,
					// runs the prize event and adds the prize to save_.lngs[2].
					if (this.celemonyProcess_ == 0) {
						if (this.celemonyFrame_ > 20 && this.canvas_.CheckKeyPulse(1048576)) {
							int prize = this.entry_.GetPrize(0);
							this.apdat_.save_.ints[8] = this.entry_.GetPresident();
							this.apdat_.ExecEvent(162, MyFormBase.YEN((long)prize), new int[] {
								prize
							});
							this.apdat_.save_.lngs[2] += (long)prize;
							this.celemonyProcess_ = 1;
						}
					} else if (this.celemonyProcess_ == 1) {
						// With flag 32 and save_.ints[139] at 0, event 470 runs and the step stays
						// 1. With flag 128, event 490 leads to the SubForm at step 5 and event 491
						// at step 6; otherwise the closing event 473 runs.
						if (this.entry_.Check(32L) && this.apdat_.save_.ints[139] == 0) {
							this.apdat_.ExecEvent(470, null, null);
						} else if (this.entry_.Check(128L)) {
							this.apdat_.save_.ints[8] = this.entry_.GetPresident();
							this.apdat_.ExecEvent(490, this.playerCars_[0].name_, null);
							this.celemonyProcess_ = 5;
						} else {
							flag = true;
						}
					} else if (this.celemonyProcess_ == 2) {
						// Steps 2 and 3 store 2 or 0 in save_.ints[139] and run event 471 or 472,
						// then step 4 closes through event 473.
						this.apdat_.save_.ints[139] = 2;
						this.apdat_.ExecEvent(471, null, null);
						this.celemonyProcess_ = 4;
					} else if (this.celemonyProcess_ == 3) {
						this.apdat_.save_.ints[139] = 0;
						this.apdat_.ExecEvent(472, null, null);
						this.celemonyProcess_ = 4;
					} else if (this.celemonyProcess_ == 4) {
						flag = true;
					} else if (this.celemonyProcess_ == 5) {
						SubForm subForm = new SubForm(172);
						subForm.entry_ = this.entry_;
						subForm.car_ = this.playerCars_[0];
						subForm.chara_ = this.playerGroups_[0].GetDriver();
						this.Push(subForm);
						this.celemonyProcess_ = 6;
					} else if (this.celemonyProcess_ == 6) {
						this.apdat_.save_.ints[8] = this.entry_.GetPresident();
						this.apdat_.ExecEvent(491, null, null);
						this.celemonyEnd_ = true;
					}
					if (flag) {
						this.apdat_.save_.ints[8] = this.entry_.GetPresident();
						this.apdat_.ExecEvent(473, null, null);
						this.celemonyEnd_ = true;
					}
				}
			}
			// Iterates backwards so RemoveElementAt does not skip the next piece; each piece is
			// [x, y, frame, phase].
			if (this.confettis_ != null) {
				for (int i = this.confettis_.Size() - 1; i >= 0; i--) {
					int[] array = (int[])this.confettis_.ElementAt(i);
					// y grows by 1 plus Util.Random(2), one less near phase 0 or 30, and the phase
					// advances by a random step mod 60. The frame's low bit is 0 in the first half
					// of the phase and 1 in the second; x drifts right for phases 11–19 and left
					// for 31–49. Pieces past y 222 are removed.
					array[1] += 1 + Util.Random(2);
					if (array[3] % 30 < 4 || 26 < array[3] % 30) {
						array[1]--;
					}
					array[3] = (array[3] + 1 + Util.Random(5)) % 60;
					if (array[3] < 30) {
						array[2] = array[2] / 2 * 2;
					}
					if (array[3] >= 30) {
						array[2] = array[2] / 2 * 2 + 1;
					}
					if (10 < array[3] && array[3] < 20) {
						array[0]++;
					}
					if (30 < array[3] && array[3] < 50) {
						array[0]--;
					}
					if (array[1] > 222) {
						this.confettis_.RemoveElementAt(i);
					}
				}
			}
			// frame_ wraps to 0 before reaching int.MaxValue.
			this.frame_ = (this.frame_ + 1) % 2147483647;
			return true;
		}
		/// <summary>
		/// Uses scale 1.
		/// </summary>
		public void Createconfettis() {
			this.Createconfettis(1);
		}
		/// <summary>
		/// Replaces confettis_ with rows above the screen from y -14 to -180: 6 apart for scale 1
		/// (28 rows), or 3 apart with half the starting spacing for scale 2 (56 rows). Each row's
		/// spacing grows by 3 and its offset cycles 0, 8, 16, 4, 12 so rows don't line up. Every
		/// position jitters by Util.Random(6) - 3.
		/// </summary>
		public void Createconfettis(int scale) {
			this.confettis_ = new Vector();
			int num = 0;
			int num2 = 4;
			int num3 = -6;
			if (scale == 2) {
				num2 = 2;
				num3 = -3;
			}
			for (int i = -14; i >= -180; i += num3) {
				for (int j = 10; j < this.view_.GetGameWidth(); j += num2) {
					int x = j + num + Util.Random(6) - 3;
					int y = i + Util.Random(6) - 3;
					this.confettis_.AddElement(new int[] {
						x,
						y,
						Util.Random(9),
						Util.Random(20)
					});
				}
				num = (num + 8) % 20;
				num2 += 3;
			}
		}
	}
}
