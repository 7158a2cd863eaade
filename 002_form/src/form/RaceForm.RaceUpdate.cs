/*
 * Advances the race by one frame. It marks map cells under grounded humans and runs a fixed
 * sequence of per-human passes over apdat_.allHumans_: spacing and cornering adjustment, Control,
 * brake and KERS checks, CollisionCar, Rejected, CollisionWall, Move and finally Update. Each pass
 * finishes for every human before the next one starts. It then moves bullets and tests their hits,
 * runs the restart-board state machine, re-sorts ranks and awards overtake and experience ticks,
 * and commits goals reserved during Move. The steps share state through RaceForm fields and
 * apdat_, so their order matters: ranks, goal flags and oldRapid_ are read by later steps in the
 * same frame.
 */
using System.Collections.Generic;
using bririlin.unity.io;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.graph;
using data;
using game;
using game.map;
using java.util;
using main;
using System;
using bririlin.unity.m3d4;

namespace form
{
	///	<summary>レース画面</summary>
	public partial class RaceForm : MyFormBase
	{
		///	<summary>レースの進行</summary>
		private void RaceUpdate()
		{
			// errLine_ is overwritten with a different constant before several stages, so after a
			// frame its value shows the last stage entered.
			errLine_ = 10;
			Script();

			errLine_ = 13;
			apdat_.resCom_.seb[0].Frame();
			apdat_.resCom_.seb[1].Frame();

			errLine_ = 133;

			//物体積載判定
			Map mapRace = apdat_.mapRace_;
			// Occupancy is rebuilt from scratch each frame; only humans whose GetH() is 0 or below
			// mark the chip under them, indexed [y][x].
			Util.ArrayInit(mapRace.onMap_, false);
			for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
				Human human = (Human)apdat_.allHumans_.ElementAt(i);
				if (human.GetH() > 0) {
					continue;
				}
				MapChip mc = mapRace.GetMapChip(human.x_, human.y_, true);
				if (mc == null) {
					continue;
				}
				mapRace.onMap_[mc.GetYi()][mc.GetXi()] = true;
			}
			// The per-cell timer rises by 6 (capped at 10) while occupied and falls by 2 (floored
			// at 0) while free. For example, it goes 0 to 6 to 10 over two occupied frames, then
			// needs five free frames to return to 0.
			for (int i = 0; i < mapRace.onMap_.Length; i++) {
				for (int j = 0; j < mapRace.onMap_[i].Length; j++) {
					if (mapRace.onMap_[i][j]) {
						mapRace.onMapTime_[i][j] = AppData.ClampMax(mapRace.onMapTime_[i][j] + 6, 10);
					} else {
						mapRace.onMapTime_[i][j] = AppData.ClampMin(mapRace.onMapTime_[i][j] - 2, 0);
					}
				}
			}

			//追従処理
			if (focusGoal_) {
				// Counts frames since the focused player reached the goal. Past 80 it tries the
				// next player every frame, because the counter is not reset here. It switches only
				// to a player who has neither finished nor been destroyed, then recentres the
				// cursor.
				focusGoalWait_++;
				if (focusGoalWait_ > 80 && players_.Length >= 2) {
					Human player = players_[(focusIndex_ + 1) % players_.Length];
					if (!player.goal_ && !player.destroy_) {
						focusIndex_ = (focusIndex_ + 1) % players_.Length;

						int[] camPos = GetCameraPos();
						SetCursor(camPos[0], camPos[1]);
					}
				}
			}

			// The loop body runs exactly once per frame, and revise stays at 1.0 for every
			// Control, collision and Move call inside it.
			float revise = 1.0f;
			for (int count = 0; count < 1; count++) {
				errLine_ = 134;
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					// Requires each human's rank_ to be a valid index into rankCars_, since the
					// array is filled by last frame's rank. betweenRevision_ is reset to 1 here
					// because the next loop only multiplies or divides it.
					rankCars_[human.rank_] = human;
					human.betweenRevision_ = 1.0f;
					// The preferred gap is re-rolled as 40 plus Util.Random(41) when it is unset
					// or non-positive, and also whenever Util.Random(50) returns 0.
					if (human.betweenDistance_ <= 0 || Util.Random(50) == 0) {
						human.betweenDistance_ = 40 + Util.Random(41);
					}
				}
				// Links each ranked car to its neighbours. Rank 0 has no frontCar_ and the last
				// rank has no backCar_.
				for (int rankNo = 0; rankNo < rankCars_.Length; rankNo++) {
					rankCars_[rankNo].frontCar_ = (rankNo == 0) ? null : rankCars_[rankNo - 1];
					rankCars_[rankNo].backCar_ = (rankNo == rankCars_.Length - 1) ? null : rankCars_[rankNo + 1];
				}

				// Walks from last place to first, so the car behind basis has already had its
				// cornering revision set this frame when basis reads it.
				for (int rankNo = rankCars_.Length - 1; rankNo >= 0; rankNo--) {
					Human basis = rankCars_[rankNo];
					if (basis == null || basis.team_ == 0 || basis.goal_ || basis.destroy_) {
						continue;
					}
					// Cornering starts at 4 while startCornering_ is set. The gap-based values
					// below are at most 3, so they can never override it.
					int maxRevision = 0;
					   if (basis.startCornering_) {
							maxRevision = 4;
						}
					// Skips team-0, finished and destroyed cars behind basis. Only the first
					// remaining car is compared, after which the loop breaks.
					Human battle = basis.backCar_;
					while (battle != null) {
						if (battle.team_ == 0 || battle.goal_ || battle.destroy_) {
							battle = battle.backCar_;
						} else {
							// When basis has a higher dataRank_ than the car behind, basis's
							// spacing factor is halved and the follower's is doubled. The
							// follower's cornering is then forced to at least 4, even though its
							// own pass already ran.
							if (basis.dataRank_ > battle.dataRank_) {
								basis.betweenRevision_ /= 2;
								battle.betweenRevision_ *= 2;
								if (battle.corneringRevision_ < 4) {
									battle.ChangeCorneringRevision(4);
								}
							} else {
								// Otherwise basis's spacing factor is scaled by a Graph.Easing
								// value built from the distance between the two cars and half of
								// the follower's preferred gap.
								float dis = battle.GetDistDifference(basis);
								float easing = Graph.Easing(3.0f, 3.0f, apdat_.mapRace_.entry_.entries_ + 1, basis.dataRank_, 0);
								float betweenRevision = Graph.Easing(easing, 1.0f, battle.betweenDistance_ / 2, dis - battle.betweenDistance_ / 2, 0);
								basis.betweenRevision_ *= betweenRevision;
								// Inside the follower's gap, basis takes the follower's cornering
								// plus one, capped at 3, or 1 when the follower is at 4. For
								// example, a follower at 2 gives 3, a follower at 3 also gives 3,
								// and a follower at 4 gives 1.
								if (dis < battle.betweenDistance_) {
									int value = battle.corneringRevision_;
									if (value == 4) {
										value = 1;
									} else {
										value = AppData.ClampMax(value + 1, 3);
									}
									if (maxRevision < value) {
										maxRevision = value;
									}
								}
							}
							break;
						}
					}
					// Always applied, so a car with no trigger this frame is set back to 0.
					basis.ChangeCorneringRevision(maxRevision);
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					// A lit brake lamp stays on while brakeLampFrame_ counts up, and turns off
					// once the count reaches 5.
					if (human.brakeLamp_) {
						human.brakeLampFrame_++;
						if (human.brakeLampFrame_ >= 5) {
							human.brakeLamp_ = false;
						}
					}
					// oldRapid_ is snapshotted before Control runs, so the brake-lamp and KERS
					// passes can compare it with the new speed.
					human.oldRapid_ = human.rapid_;
					human.isWind_ = false;
					human.checkBrake_ = false;

					float rankRev = human.GetRankDiffRevision();
					// A stored value of 0.1 or below is treated as unset and takes the new target
					// at once. A falling target is approached by a fifth of the gap each frame;
					// for example, 1.0 toward 0.5 gives 0.9, then 0.82.
					if (human.rankDiffRevision_ <= 0.1f) {
						human.rankDiffRevision_ = rankRev;
					} else if (rankRev == human.rankDiffRevision_) {
						human.rankDifRevChange_ = 0;
					} else {
						human.rankDifRevChange_++;
						if (rankRev < human.rankDiffRevision_) {
							human.rankDiffRevision_ += (rankRev - human.rankDiffRevision_) / 5.0f;
						} else if (rankRev > human.rankDiffRevision_ && human.rankDifRevChange_ > 40) {
							float easing = Graph.Easing(20.0f, 40.0f, 60.0f, human.rankDifRevChange_ - 40, 0.0f);
							human.rankDiffRevision_ += (rankRev - human.rankDiffRevision_) / easing;
						}
					}

					// Position before this frame's movement.
					human.oldPaintX_ = human.x_;
					human.oldPaintY_ = human.y_;
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.destroy_) {
						continue;
					}
					// An ArithmeticException from one human is discarded, and the pass continues
					// with the rest.
					try {
						human.Control(-1, revise);
					} catch (ArithmeticException ae) { }
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					float maxRapid = human.GetMaxRapid();
					// Lights the lamp only for a drop of more than 0.01 while both speeds are
					// below the maximum. For example, with a maximum of 10, going from 8 to 7.5
					// lights it, but going from 12 to 9 does not.
					if (human.rapid_ < human.oldRapid_ - 0.01f && human.rapid_ < maxRapid && human.oldRapid_ < maxRapid) {
						human.SetBrakeLamp();
					}
				}

				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					float maxRapid = human.GetMaxRapid();
					// Runs for every non-team-0 human, and for team-0 humans only when
					// apdat_.Check(1048576) holds. Destroyed humans are not skipped here.
					if (human.team_ != 0 || apdat_.Check(1048576)) {
						human.chargeKers_ = 0;
						if (human.rapid_ < human.oldRapid_) {
							if (human.userBrake_
								|| (human.rapid_ < maxRapid && human.oldRapid_ < maxRapid)) {
								// Charge is the speed lost times the old speed, divided by 10, and
								// doubled under userBrake_. For example, going from 20 to 18 gives
								// 2*20/10 = 4, or 8 while braking.
								float capacityKers = (human.oldRapid_ - human.rapid_) * human.oldRapid_ / 10.0f;
								if (human.userBrake_) {
									capacityKers *= 2.0f;
								}
								human.chargeKers_ = capacityKers;
								human.AddKers(capacityKers);
							}
						}
					}
				}
				// CollisionCar, Rejected, CollisionWall and Move each run as a full pass over all
				// humans, so each pass sees every human's results from the pass before.
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.destroy_) {
						continue;
					}
					try {
						human.CollisionCar(revise);
					} catch (ArithmeticException ae) { }
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.destroy_) {
						continue;
					}
					try {
						human.Rejected();
					} catch (ArithmeticException ae) { }
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.destroy_) {
						continue;
					}
					try {
						human.CollisionWall(revise);
					} catch (ArithmeticException ae) { }
				}
				for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.destroy_) {
						continue;
					}
					// Snapshotting goalReserve_ before Move lets the code react only on the frame
					// in which Move sets it.
					bool goalReserve_ = human.goalReserve_;
					try {
						human.Move(revise);
						// startFrames_ is counted only when Move returns without throwing.
						human.startFrames_++;
					} catch (ArithmeticException ae) { }
					if (human.goalReserve_ && !goalReserve_) {
						// Adds one entry to controlTower_ per newly reserved goal. When the
						// finisher is the focused player, the focus-switch wait starts from 0.
						controlTower_.AddElement(new int[]{0});
						if (human == players_[focusIndex_]) {
							focusGoal_ = true;
							focusGoalWait_ = 0;
						}
					}
				}
				errLine_ = 135;
			}

			//修正-------------
			Vector destroyers = null;
			for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
				Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
				try {
					// Humans whose Update returns false are collected and removed after the loop,
					// so allHumans_ is not changed while it is being iterated.
					bool result = human.Update(-1);
					if (result) {
						human.RecordPosition();
						if (human.team_ == 0) {
							// For team-0 humans the check position is added and then immediately
							// reset if the human has finished, been destroyed, or state_ is not 2.
							human.AddCheckPosition();
							if (human.goal_ || human.destroy_ || state_ != 2) {
								human.ResetCheckPosition();
							}
						}
					} else {
						if (destroyers == null) {
							destroyers = new Vector();
						}
						destroyers.AddElement(human);
					}
				} catch (ArithmeticException ae) { }
			}
			if (destroyers != null) {
				for (int count = 0; count < destroyers.Size(); count++) {
					// Any exception raised while removing one human is discarded, so the remaining
					// removals still happen.
					try {
						apdat_.RemoveHuman((Human)destroyers.ElementAt(count));
					} catch (Exception ex) { }
				}
			}

			//エアロ説明
			if (apdat_.save_.ints[121] == 0) {
				Human human = GetFocusCar();
				if (!human.goal_ && !human.destroy_ && human.GetAeroLevel() > 0) {
					human.SetFukidashi(56, 40, 0, 0);
					apdat_.save_.ints[121] = 1;
					dforceEvent_ = 1;
				}
			}
			//強制イベント
			if (dforceEvent_ > 0) {
				dforceEvent_ = (dforceEvent_ + 1) % 40;
				if (dforceEvent_ == 30) {
					apdat_.ExecEvent(443, GetFocusCar().driver_.name_, null);
				}
			}

			//クマ登場
			for (int i=cows_.Count-1;i >= 0;i--) {
				Cow cow = cows_[i];
				cow.frame_++;
				if (cow.frame_ >= 120) {
					cows_.RemoveAt(i);
				}
			}
			//弾移動
			for (int i = bulltes_.Count - 1; i >= 0; i--) {
				Bullet bullet = bulltes_[i];
				// dir_ picks one of eight 45-degree headings, starting at 45 for dir_ 0. The sine
				// is doubled before normalising, so screen x moves twice as fast as y. For dir_ 0,
				// (1.414, -0.707) normalises to about (0.894, -0.447).
				int degree = bullet.dir_ * 45 + 45;
				float sin = FastMath.Sin(degree) * 2;
				float cos = -FastMath.Cos(degree) / 1;
				float r = FastMath.Sqrt(sin * sin + cos * cos);
				sin /= r;
				cos /= r;
				float distanceX = sin * bullet.speed_;
				float distanceY = cos * bullet.speed_;
				float d = FastMath.Sqrt(distanceX * distanceX + distanceY * distanceY);
				// d equals speed_ because the direction is a unit vector. Wall checks sample the
				// path every 5 units with at least one sample; for example, a speed of 12 gives 2
				// samples.
				int count = AppData.ClampMin((int)(d / 5), 1);
				bool hit = false;
				float maxX = 0;
				float maxY = 0;
				Vector3D st = new Vector3D(bullet.x_, 0, bullet.y_);
				Vector3D ed = new Vector3D(bullet.x_ + distanceX, 0, bullet.y_ + distanceY);
				// On its first frame the start point is pulled 25 units back along the heading, so
				// targets right at the muzzle are still tested.
				if (bullet.frame_ == 0) {
					st.Set(st.GetX() - sin * 25, 0, st.GetZ() - cos * 25);
				}

				Human target = null;
				float targetDist = float.MaxValue;
				for (int humanNo = 0; humanNo < apdat_.allHumans_.Size(); humanNo++) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					// Only type 1 humans with a car, on another team and not already blown, can be
					// hit. They are tested as circles of radius 13 when the bullet's height lies
					// within 18 above theirs.
					if (human.type_ != 1 || human.car_ == null || bullet.team_ == human.team_ || human.blow_ > 0) {
						continue;
					}
					float r3 = 13;
					Vector3D p = new Vector3D(human.x_, 0, human.y_);
					if (human.h_ <= bullet.h_ && bullet.h_ <= human.h_ + 18) {
						Vector3D cross = new Vector3D();
						if (BririlinMath.CheckHitLineCircle(st, ed - st, p, r3, cross)) {
							float hitX = cross.GetX() - st.GetX();
							float hitY = cross.GetZ() - st.GetZ();
							float diff = hitX * hitX + hitY * hitY;
							// The nearest candidate wins, measured as the squared distance from
							// the segment start to the crossing point. If the segment only has an
							// endpoint inside a circle, that human's centre is used instead.
							if (targetDist > diff) {
								targetDist = diff;
								target = human;
							}
						} else if (BririlinMath.CheckHitPointCircle(p, ed, r3)
							|| BririlinMath.CheckHitPointCircle(p, st, r3)) {
							float hitX = human.x_ - st.GetX();
							float hitY = human.y_ - st.GetZ();
							float diff = hitX * hitX + hitY * hitY;
							if (targetDist > diff) {
								targetDist = diff;
								target = human;
							}
						}
					}
				}
				// A car hit leaves the bullet at the car's position, sets the blow parameters and
				// cuts the car's speed to a tenth.
				if (target != null) {
					apdat_.AddEffectBomb(target.x_, target.y_, bullet.h_);
					apdat_.PlaySe(75);
					maxX = target.x_;
					maxY = target.y_;
					target.blow_ = 1;
					target.blowScale_ = 40;
					target.blowTime_ = 20;
					target.blowSpin_ = true;
					target.rapid_ *= 0.1f;
					hit = true;
				}
				if (!hit) {
					int[] location = apdat_.mapRace_.GetCellLocation((int)ed.GetX(), (int)ed.GetZ());
					// A bullet whose end point leaves the map grid, or that has lived 100 frames,
					// explodes at the end point.
					if (location[0] < 0 || location[1] < 0
						|| location[0] >= apdat_.mapRace_.GetWidthNum()
						|| location[1] >= apdat_.mapRace_.GetHeightNum()
						|| bullet.frame_ >= 100) {
						hit = true;
						maxX = ed.GetX();
						maxY = ed.GetZ();
						apdat_.AddEffectBomb(ed.GetX(), ed.GetZ(), bullet.h_);
						apdat_.PlaySe(75);
					}
				}
				if (!hit) {
					List<MapChip> mapChipList = new List<MapChip>();
					// Each map chip is tested at most once per frame. Chips whose collisionType is
					// -1 never block. Any type other than 1 to 4 counts as a hit at the sample
					// point.
					for (int j = 0; j < count; j++) {
						float x = bullet.x_ + Graph.Easing(0, distanceX, count, j + 1, 0);
						float y = bullet.y_ + Graph.Easing(0, distanceY, count, j + 1, 0);
						MapChip mapChip = apdat_.mapRace_.GetMapChip(x, y, true);
						if (mapChip == null) {
							continue;
						}
						int collisionType = mapChip.GetModel().collisionType_;
						if (collisionType == -1 || mapChipList.Contains(mapChip)) {
							continue;
						}
						mapChipList.Add(mapChip);
						Vector3D p = new Vector3D(x, 0, y);
						int frame = mapChip.GetFrame();
						hit = true;
						maxX = mapChip.GetDrawX();
						maxY = mapChip.GetDrawY();
						if (collisionType == 1) {
							// Type 1 is a circle of radius 8 centred 30 right and 15 down from the
							// chip's draw position. p is passed in the same slot that cross takes
							// in the car test above.
							hit = BririlinMath.CheckHitLineCircle(st, ed - st, new Vector3D(maxX + 30, 0, maxY + 15), 8, p);
						} else if (collisionType == 2) {
							// Type 2 picks one edge segment by frame inside the 60 by 30 chip.
							// Frames 2 and 6, and any frame not listed, leave hit false.
							hit = false;
							float[] crossPoint = new float[2];
							if (frame == 0) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 30, maxY + 30, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (frame == 1) {
								hit = BririlinMath.CheckHitLine(maxX + 30, maxY + 30, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (frame == 3) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (frame == 4) {
								hit = BririlinMath.CheckHitLine(maxX + 30, maxY, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (frame == 5) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 30, maxY, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (frame == 7) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (hit) {
								p.Set(crossPoint[0], 0, crossPoint[1]);
							}
						} else if (collisionType == 3) {
							// Types 3 and 4 choose a segment by frame in bands of 50. A frame of
							// 150 or more is never hit.
							hit = false;
							float[] crossPoint = new float[2];
							if (frame < 50) {
								hit = BririlinMath.CheckHitLine(maxX + 30, maxY, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							} else if (frame < 100) {
								hit = BririlinMath.CheckHitLine(maxX + 30, maxY, maxX, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							} else if (frame < 150) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (hit) {
								p.Set(crossPoint[0], 0, crossPoint[1]);
							}
						} else if (collisionType == 4) {
							hit = false;
							float[] crossPoint = new float[2];
							if (frame < 50) {
								hit = BririlinMath.CheckHitLine(maxX + 15, maxY + 7, maxX + 45, maxY + 22, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							} else if (frame < 100) {
								hit = BririlinMath.CheckHitLine(maxX + 45, maxY + 7, maxX + 15, maxY + 22, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							} else if (frame < 150) {
								hit = BririlinMath.CheckHitLine(maxX, maxY + 15, maxX + 60, maxY + 15, st.GetX(), st.GetZ(), ed.GetX(), ed.GetZ(), crossPoint);
							}
							if (hit) {
								p.Set(crossPoint[0], 0, crossPoint[1]);
							}
						}
						if (hit) {
							// Chips with flag 256 set are destroyed by the hit. The first hitting
							// chip ends the scan.
							if (mapChip.Check(256)) {
								apdat_.mapRace_.Destruct(mapChip, true, true, false);
							}
							apdat_.AddEffectBomb(p.GetX(), p.GetZ(), bullet.h_);
							apdat_.PlaySe(75);
							maxX = p.GetX();
							maxY = p.GetZ();
							break;
						}
					}
				}

				if (hit) {
					// On a hit the bullet is advanced only by the projection of the hit point onto
					// its heading, so it stops level with the contact instead of passing through.
					// It is removed at the end of this iteration.
					float r2 = BririlinMath.DotProduct(sin, cos, maxX - bullet.x_, maxY - bullet.y_);
					bullet.x_ = bullet.x_ + sin * r2;
					bullet.y_ = bullet.y_ + cos * r2;
				} else {
					bullet.x_ = bullet.x_ + distanceX;
					bullet.y_ = bullet.y_ + distanceY;
				}

				// The trail anchor sits 30 units behind the bullet. Smoke is placed every 6 units
				// from the previous anchor to the new one, using the previous anchor's height.
				// When they coincide, d3 is 0 and the loop does not run.
				float locusX = bullet.x_ - sin * 30;
				float locusY = bullet.y_ - cos * 30;
				float locusH = bullet.h_;
				float lvx = locusX - bullet.locusX_;
				float lvy = locusY - bullet.locusY_;
				float d3 = FastMath.Sqrt(lvx * lvx + lvy * lvy);
				lvx /= d3;
				lvy /= d3;
				for (int j = 0; j < d3; j += 6) {
					apdat_.AddEffectLocusSmoke(bullet.locusX_ + lvx * j, bullet.locusY_ + lvy * j, bullet.locusH_, 0, 0);
				}
				bullet.locusX_ = locusX;
				bullet.locusY_ = locusY;
				bullet.locusH_ = locusH;

				bullet.frame_++;

				if (hit) {
					bulltes_.RemoveAt(i);
				}
			}

			//電飾ボード
			bool irregular = false;
			for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
				Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
				// Because && binds tighter than ||, this reads as (team 0 and irregularCount_ of
				// 40 or more) or any human failing CheckIrregularPosition.
				if (human.team_ == 0 && human.irregularCount_ >= 40
					|| human.CheckIrregularPosition()) {
					irregular = true;
				}
			}
			// Restart modes form a cycle: 0 idle, 1 sliding in, 3 held, 2 sliding out. An
			// irregular state starts or reverses the slide-in, and a cleared state from 1 or 3
			// starts the slide-out.
			if (irregular) {
				if (restartMode_ == 0 || restartMode_ == 2) {
					SetRestartMode(1);
				}
			}
			if (!irregular) {
				if (restartMode_ == 1 || restartMode_ == 3) {
					SetRestartMode(2);
				}
			}

			if (restartMode_ == 1) {
				float ampR = view_.GetGameWidth() / 2;
				if (ampR < restartX_) {
					// Moves left by a fifth of the remaining gap, clamped to between 0.2 and 5 per
					// frame. For example, with half the width at 200 and restartX_ at 260, the
					// step is -12, clamped to -5, giving 255.
					restartX_ += AppData.Clamp((ampR - restartX_) / 5, -5, -0.2f);
				} else {
					SetRestartMode(3);
				}
			}else if (restartMode_ == 2) {
				// Slides right by a Graph.Easing step driven by restartFrame_ until it is 30
				// beyond the game width, then returns to idle.
				restartX_ += Graph.Easing(0.0f, 10.0f, 10.0f, restartFrame_, 0.0f);
				if (restartX_ > view_.GetGameWidth() + 30) {
					SetRestartMode(0);
				}
			} else if (restartMode_ == 3 && restartFrame_ > 40) {
				// After more than 40 frames in mode 3 the race restarts: restore, mark a retry,
				// Init and AutoSave. The early return skips everything after this point in the
				// frame.
				restore();
				isRetry_ = true;
				Init();
				apdat_.AutoSave();
				restartMode_ = 0;
				return;
			}
			if(restartMode_ != 0) {
				restartFrame_++;
			}

			//観客
			audienceMan_.Update();
			// Only in states 2 and 3, the audience is pointed at each active team-0 human, with
			// the focused car flagged.
			if (state_ == 2 || state_ == 3) {
				for (int humanNo = 0; humanNo < apdat_.allHumans_.Size(); humanNo++) {
					Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
					if (human.team_ != 0 || human.destroy_ || human.goal_) {
						continue;
					}
					if (GetFocusCar() == human) {
						audienceMan_.Attention(human, true);
					} else {
						audienceMan_.Attention(human, false);
					}
				}
			}

			//順位算出
			if (state_ != 3) {
				for (int humanNo = 0; humanNo < calcRankBuf_.Length; humanNo++) {
					Human human = (Human)apdat_.humans_[1].ElementAt(humanNo);
					// Each row holds the index in humans_[1], goalTime_ (-1 while unfinished) and
					// movingTotalPosition_. calcRankBuf_ must not be longer than humans_[1].
					calcRankBuf_[humanNo][0] = humanNo;
					calcRankBuf_[humanNo][1] = human.goalTime_;
					calcRankBuf_[humanNo][2] = (long)AppData.ClampMax(human.movingTotalPosition_, long.MaxValue);
				}
				for (int i = 0; i < calcRankBuf_.Length - 1; i++) {
					for (int j = calcRankBuf_.Length - 1; j > i; j--) {
						long[] ck1 = calcRankBuf_[j - 1];
						long[] ck2 = calcRankBuf_[j];
						bool c = false;
						// Bubble sort order: finished before unfinished, finished by smaller
						// goalTime_, unfinished by larger distance. For example, A (unfinished,
						// 500), B (finished, 9000) and C (unfinished, 800) sort as B, C, A.
						if (ck1[1] == -1 && ck2[1] == -1) {
							if (ck1[2] < ck2[2]) {
								c = true;
							}
						}else if(ck1[1] == -1 && ck2[1] != -1) {
							c = true;
						}else if(ck1[1] != -1 && ck2[1] != -1) {
							if (ck1[1] > ck2[1]) {
								c = true;
							}
						}
						if (c) {
							long[] temp = calcRankBuf_[j];
							calcRankBuf_[j] = calcRankBuf_[j - 1];
							calcRankBuf_[j - 1] = temp;
						}
					}
				}
				//追い越しボーナス
				for (int rankNo = 0; rankNo < calcRankBuf_.Length; rankNo++) {
					Human human1 = (Human)apdat_.humans_[1].ElementAt((int)calcRankBuf_[rankNo][0]);
					// rank_ still holds last frame's place. A team-0 human who moved up from rank_
					// to rankNo gets one Overtake entry per human now in places rankNo+1 through
					// the old rank_. For example, going from 5 to 3 gives two entries.
					if(human1.rank_ != -1 && human1.rank_ > rankNo && human1.team_ == 0){
						for (int j = rankNo + 1; j <= human1.rank_; j++) {
							Human human2 = (Human)apdat_.humans_[1].ElementAt((int)calcRankBuf_[j][0]);
							int dataNo = -1;
							// dataNo is the last matching index in racers_, or -1 when the human
							// is not listed there.
							for (int k = 0; k < apdat_.mapRace_.racers_.Count; k++) {
								if (apdat_.mapRace_.racers_[k] == human2) {
									dataNo = k;
								}
							}
							human1.AddAcquireExpValue(Human.AcquireExpType.Overtake, new int[] { dataNo });
						}
					}
				}
				for (int rankNo = 0; rankNo < calcRankBuf_.Length; rankNo++) {
					Human human = (Human)apdat_.humans_[1].ElementAt((int)calcRankBuf_[rankNo][0]);
					if (human.rank_ != -1 && human.rank_ != rankNo) {
						// A rank change shows the rank for 30 frames, unless the show-all
						// countdown is running.
						if (showAllRankWait_ == 0) {
							human.showRankWait_ = 30;
						}
						if (!human.CheckNitro() && !human.CheckAura() && !human.CheckAdrenerigicBoost()) {
							// Losing places can trigger the skill 129 boost and gaining places the
							// skill 124 boost. Each is a Util.Random(100) roll against the skill
							// value, and only when no nitro, aura or adrenergic boost is active
							// and that boost's wait and value are not positive.
							if (human.rank_ < rankNo && human.escapeWait_ <= 0 && human.escapeBoost_ <= 0
								&& Util.Random(100) < human.GetSkillValue(apdat_.skillData_[129])){
								human.escapeBoost_ = 1; human.SetFukidashi(45, 20, 0, 129);
							}
							if (human.rank_ > rankNo && human.adrenergicWait_ <= 0 && human.adrenergicBoost_ <= 0
								&& Util.Random(100) < human.GetSkillValue(apdat_.skillData_[124])) {
								human.adrenergicBoost_ = 1; human.SetFukidashi(45, 20, 0, 124);
							}
						}
					}

					human.rank_ = rankNo;

				}

				//経験値取得、ライバル追尾
				for (int humanNo = 0; humanNo < apdat_.humans_[1].Size(); humanNo++) {
					Human human = (Human)apdat_.humans_[1].ElementAt(humanNo);
					if (human.team_ != 0) {
						continue;
					}
					if (human.acquireExpFrame_ > 0) {
						// Pending experience moves over a fifth at a time, at least 1, every 4
						// frames while any remains. After that the frame counts on to 40 and
						// stops. For example, 23 pending moves 4, then 3 of the remaining 19.
						if (human.acquireExpFrame_ == 1 && human.acquireExpAdd_ > 0) {
							int base_ = AppData.ClampMin(human.acquireExpAdd_ / 5, 1);
							human.acquireExpAdd_ -= base_;
							human.acquireExp_ += base_;
							human.acquireExpTotal_ += base_;
						}
						human.acquireExpFrame_++;
						if (human.acquireExpFrame_ > 4 && human.acquireExpAdd_ > 0) {
							human.acquireExpFrame_ = 1;
						}
						if (human.acquireExpFrame_ > 40) {
							human.acquireExpFrame_ = 0;
						}
					}
					if (state_ == 2) {
						bool discon = false;
						for (int j = 0; j < apdat_.humans_[1].Size(); j++) {
							Human ts = (Human)apdat_.humans_[1].ElementAt(j);
							if (ts.team_ == 0) {
								continue;
							}
							float ex = human.x_ - ts.x_;
							float ey = human.y_ - ts.y_;
							float length = FastMath.Sqrt(ex * ex + ey * ey);
							// Counts consecutive frames in which this team-0 human is within 80
							// units of a non-team-0 human ranked ahead with a speed difference
							// under 5. Any other frame resets the count.
							if (length < 80 && human.rank_ > ts.rank_ && System.Math.Abs(human.rapid_ - ts.rapid_) < 5) {
								discon = true;
							}
						}
						if (discon) {
							human.circleTime_++;
						} else {
							human.circleTime_ = 0;
						}
					}
				}

			}

			//触られた時の経験値取得
			for (int humanNo = 0; humanNo < apdat_.humans_[1].Size(); humanNo++) {
				Human human = (Human)apdat_.humans_[1].ElementAt(humanNo);
				if (human.team_ != 0) {
					continue;
				}
				if (human.attentionFrame_ > 0) {
					// Same tick as experience, but every 3 frames and without a running total.
					if (human.attentionFrame_ == 1 && human.attentionAdd_ > 0) {
						int base_ = AppData.ClampMin(human.attentionAdd_ / 5, 1);
						human.attentionAdd_ -= base_;
						human.attention_ += base_;
					}
					human.attentionFrame_++;
					if (human.attentionFrame_ > 3 && human.attentionAdd_ > 0) {
						human.attentionFrame_ = 1;
					}
					if (human.attentionFrame_ > 40) {
						human.attentionFrame_ = 0;
					}
				}
			}
			for (int humanNo = apdat_.allHumans_.Size() - 1; humanNo >= 0; humanNo--) {
				Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
				// Goals reserved during Move become goal_ only here, after this frame's rank sort
				// has run. Braking and KERS are cleared, the billboard's finish countdown
				// restarts, and nitro is switched off.
				if (human.goalReserve_) {
					human.goal_ = true;
					human.goalReserve_ = false;
					human.userBrake_ = false;
					human.useKers_ = false;
					if (electricBuillboard_ != null) {
						electricBuillboard_[4] = 2;
						electricBuillboard_[5] = 0;
					}
					if (human.nitroSwitch_) {
						human.NitroBoost(false);
					}
				}
			}

			// When the show-all countdown reaches 0, every human in humans_[1] shows its rank for
			// 40 frames.
			if (showAllRankWait_ > 0) {
				showAllRankWait_--;
				if (showAllRankWait_ == 0) {
					for (int humanNo = 0; humanNo < apdat_.humans_[1].Size(); humanNo++) {
						Human human = (Human)apdat_.humans_[1].ElementAt(humanNo);
						human.showRankWait_ = 40;
					}
				}
			}

			errLine_ = 136;
			//追尾対象が居なくなったらnull
			if (focus_ != null && apdat_.allHumans_.IndexOf(focus_) == -1) {
				focus_ = null;
			}

			errLine_ = 22;
			if (tracking_) {
				Human player = players_[focusIndex_];
				// The camera follows the focused player until it finishes, then holds that
				// player's goal camera position.
				if (!player.goal_) {
					int[] camPos = GetCameraPos();
					SetCursor(camPos[0], camPos[1]);
				} else {
					SetCursor((int)player.goalCamX_, (int)player.goalCamY_);
				}
				
			}

			//終了判定
			if (state_ == 2) {
				// The race ends once every player has either finished or been destroyed for at
				// least 24 frames.
				bool isExit = true;
				for (int i = 0; i < players_.Length; i++) {
					if (!players_[i].goal_) {
						if (!players_[i].destroy_ || players_[i].destroyFrame_ < 24) {
							isExit = false;
						}
					}
				}

				if (isExit) {
					Goal(false);
				} else {
					int destroyCount = 0;
					for (int i = 0; i < players_.Length; i++) {
						//ゴールインしてないが消滅した
						if (players_[i].destroy_ && players_[i].destroyFrame_ >= 24) {
							destroyCount++;
						}
					}
					if (destroyCount >= players_.Length) {
						Goal(false);
					}
				}
			}

			//電光掲示板
			if (electricBuillboard_ != null) {
				// Billboard slot 4 moves from 0 to 1 once any human is within 500 of
				// totalDistance_ or past it. After a goal sets it to 2, it returns to 1 after 15
				// frames.
				if (electricBuillboard_[4] == 0) {
					for (int humanNo = 0; humanNo < apdat_.allHumans_.Size(); humanNo++) {
						Human human = (Human)apdat_.allHumans_.ElementAt(humanNo);
						float dist = human.movingTotalPosition_ - apdat_.mapRace_.totalDistance_;
						float length = 500;
						if (-length <= dist) {
							electricBuillboard_[4] = 1;
						}
					}
				} else if (electricBuillboard_[4] == 2) {
					electricBuillboard_[5]++;
					if (electricBuillboard_[5] >= 15) {
						electricBuillboard_[4] = 1;
						electricBuillboard_[5] = 0;
					}
				}
			}
		}
	}
}
