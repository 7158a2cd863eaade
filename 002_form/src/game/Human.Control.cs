/*
 * Plans and runs one frame of movement for a Human. Outside a race it does nothing while script_
 * still holds commands; otherwise type 0 (with character flag 64) queues a trip to a building or
 * to a chip from modelTable_[51], and type 4 queues a chindon walk, or, for chindonNumber_ other
 * than 0, follows the track Human. In a race, type 1 works out the speed: it starts from a cap and
 * an acceleration, limits them by damage, route nodes and corners, adds slipstream, turbo and
 * start-dash bonuses, then picks line changes, steers and sets vx_/vy_. After a return-free
 * branch, lateral line-change motion and a decaying external push are added for every type.
 */
namespace game {
	using System;
	using System.Collections.Generic;
	using bririlin.unity.graph;
	using bririlin.unity.m3d4.util3d;
	using bririlin.unity.math;
	using bririlin.unity.util;
	using main;
	using form;
	using game.map;
	using java.lang;

	public partial class Human : dalviren.bsp.IBspObject {

		/// <summary>
		/// 移動ルーチン
		/// </summary>
		public void  Control(int index, float mul)
		{
			// Queued script commands block new planning, so each trip below is queued as a whole
			// sequence and only re-planned once the queue has drained.
			if (script_.Size() > 0)
			{
				return ;
			}
			// The else-if further down belongs to this test, so the race branch runs only when
			// mapRace_ is set and type_ is 1; other combinations fall through to the shared
			// velocity code at the end.
			if (apdat_.mapRace_ == null)
			{
				if (type_ == 0)
				{
					if (GetCharacter().Check(64))
					{
						List<Building> bldlist = apdat_.mapFactory_.GetLinkedBuildings(this);
						MapChip targetMapChip = null;
						if (bldlist.Count > 0)
						{
							// Picks one linked building at random; a roll of Util.Random(8) equal
							// to 1 then drops it, so the walker sometimes ignores its buildings.
							Building bld = (Building) bldlist[Util.Random(bldlist.Count)];
							targetMapChip = bld.mapchip_;
							int rnd = Util.Random(8);
							if (rnd == 1)
							{
								targetMapChip = null;
							}
						}
						
						// Fallback when no building was linked or the roll dropped it; indexing
						// the list requires modelTable_[51] to hold at least one chip.
						if (targetMapChip == null)
						{
							targetMapChip = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
						}
						
						// The pixel position is turned into a cell, a route map is built from that
						// cell, and the lowest chip around the target is looked up in it.
						int[] cell = apdat_.mapFactory_.GetCellLocation((int) x_, (int) y_);
						RouteMap rm = apdat_.mapFactory_.GetRouteMapDFS(false, cell[0], cell[1]);
						MapChipF targetCell = apdat_.GetLowestMapChip(rm, targetMapChip.GetXi(), targetMapChip.GetYi());
						RouteNode nearNeighborNode = null;
						if (targetCell != null)
						{
							nearNeighborNode = apdat_.GetNearNeighborNode(rm, targetCell.GetXi(), targetCell.GetYi(), - 1);
						}
						
						// backLen is passed as the last argument of the final move leg: -5
						// normally, 0 when the target chip has flag 16777216.
						int backLen = - 5;
						if (targetMapChip.Check(16777216))
						{
							backLen = 0;
						}
						
						// With a neighbour node there are four commands: walk to the neighbour
						// cell's centre, prepare the visit at the target cell, move into it, then
						// visit. Without one, the walker moves straight to the target chip and
						// visits.
						if (nearNeighborNode != null)
						{
							// mapchips_ is indexed [y][x][layer], so the node's y_ comes first;
							// both are truncated to int.
							MapChipF chip2 = (MapChipF) apdat_.mapFactory_.mapchips_[(int) nearNeighborNode.y_][(int) nearNeighborNode.x_][0];
							AddCommandMoveRoute(chip2.GetCenter()[0], chip2.GetCenter()[1]);
							
							AddCommandVisitReady(targetCell.GetXi(), targetCell.GetYi());
							AddCommandMoveRoute(targetCell.GetCenter()[0], targetCell.GetCenter()[1], 0, backLen);
							AddCommandVisit();
						}
						else
						{
							AddCommandMoveRoute(targetMapChip.GetCenter()[0], targetMapChip.GetCenter()[1], 0, backLen);
							AddCommandVisit();
						}
					}
				}
				if (type_ == 4)
				{
					// Only the Human with chindonNumber_ 0 plans routes; the others follow it
					// through GetChindonTrack in the else branch.
					if (chindonNumber_ == 0)
					{
						bool chindonEnd = false;
						if (chindonCmEnd_)
						{
							chindonEnd = true;
						}
						// The threshold 2 + Util.Random(3) is rolled again on each planning call,
						// so the number of plays before leaving varies from one decision to the
						// next.
						if (chindonPlayCnt_ >= 2 + Util.Random(3))
						{
							chindonEnd = true;
						}
						
						if (!chindonEnd)
						{
							// lot_ supplies the start cell X, start cell Y and width of the plot.
							// Its height runs from startCellY to two rows above the factory chip's
							// first chip; for example, startCellY 10 and a factory Yi of 20 give
							// plotH 8, so rows 10 to 17 are scanned.
							int startCellX = apdat_.mapFactory_.lot_[0];
							int startCellY = apdat_.mapFactory_.lot_[1];
							
							int plotW = apdat_.mapFactory_.lot_[2];
							
							int plotH = apdat_.mapFactory_.GetFactoryChip().mapchips_[0][0].GetYi() - 2 - startCellY;
							
							int[] cell = apdat_.mapFactory_.GetCellLocation((int) x_, (int) y_);
							List<MapChip> chips = new List<MapChip>();
							for (int yI = 0; yI < plotH; yI++)
							{
								for (int xI = 0; xI < plotW; xI++)
								{
									int xC = startCellX + xI;
									int yC = startCellY + yI;
									
									// The current cell is skipped, so the next stop is always a
									// different chip.
									if (xC == cell[0] && yC == cell[1])
									{
										continue;
									}
									
									MapChip chip = apdat_.mapFactory_.mapchips_[yC][xC][0];
									
									if (chip.Check(4))
									{
										chips.Add(chip);
									}
								}
							}
							
							// With no chip carrying flag 4 left in the plot, the walk ends instead
							// of stalling.
							if (chips.Count == 0)
							{
								chindonEnd = true;
							}
							else
							{
								// One candidate is chosen at random; the walker moves to its
								// centre and then runs a chindon command there with the value 600.
								index = Util.Random(chips.Count);
								MapChip chip = chips[index];
								
								AddCommandMoveRoute(chip.GetCenter()[0], chip.GetCenter()[1]);
								AddCommandChindon(chip.GetXi(), chip.GetYi(), 600);
							}
						}
						
						
						// Leaving means walking to a random chip from modelTable_[51] and then
						// being removed.
						if (chindonEnd)
						{
							MapChip chip = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
							AddCommandMoveRoute(chip.GetCenter()[0], chip.GetCenter()[1]);
							AddCommandRemove();
						}
					}
					else
					{
						Human track = GetChindonTrack();
						if (track != null)
						{
							// While the track stands still, the follower takes a fixed slot behind
							// it: dir is the entry two steps round DIRECT4 from the track's dir_,
							// and dir2 is one step either way. Follower 1 uses +1 and every other
							// number uses -1, so two followers stand on opposite sides.
							if (track.vx_ == 0 && track.vy_ == 0)
							{
								int[] dir = AppData.DIRECT4[(track.dir_ + 2) % AppData.DIRECT4.Length];
								int[] dir2 = null;
								if (chindonNumber_ == 1)
								{
									dir2 = AppData.DIRECT4[(track.dir_ + 1 + AppData.DIRECT4.Length) % AppData.DIRECT4.Length];
								}
								else
								{
									dir2 = AppData.DIRECT4[(track.dir_ - 1 + AppData.DIRECT4.Length) % AppData.DIRECT4.Length];
								}
								
								
								// The slot is SCR_STUDY pixels back along dir horizontally and 8
								// vertically, plus 6 and 4 sideways along dir2.
								float xxx = track.x_ + dir[0] * SCR_STUDY + dir2[0] * 6;
								float yyy = track.y_ + dir[1] * 8 + dir2[1] * 4;
								
								// The track's facing is copied only once Move reports true.
								bool f = Move(xxx, yyy, GetMoveSpeed());
								
								if (f)
								{
									dir_ = track.dir_;
								}
							}
							else
							{
								// While the track moves, the follower steps towards the footprint
								// at trackOffset_; once the offset is past the end of the list it
								// does not move this frame.
								if (trackOffset_ < track.chindonFootPrint_.Count)
								{
									Move((float) track.chindonFootPrint_[trackOffset_][0], (float) track.chindonFootPrint_[trackOffset_][1], GetMoveSpeed());
								}
							}
						}
						else
						{
							// The return skips the shared velocity code below for a follower whose
							// track has gone.
							AddCommandRemove();
							return ;
						}
					}
				}
			}
			else if (type_ == 1)
			{
				// A positive blow_ returns before anything else, including the lateral and
				// external velocity code at the end.
				if (blow_ > 0)
				{
					return ;
				}
				
				// maxRapid and accel are only starting values; each stage below may lower or raise
				// them before they are applied.
				float maxRapid = GetMaxRapid();
				// マックス速度
				float accel = GetAccel();
				
				bool brakeSmoke = false;
				
				if (userBrake_)
				{
					accel = 0;
				}
				// changeLineWait_ drops by one every frame and gates the automatic return to the
				// preferred line further down.
				changeLineWait_ -= 1;
				
				// RaceForm.errLine_ takes increasing values between stages, so its last value
				// shows which stage this frame reached.
				RaceForm.errLine_ = 1000;
				if (team_ == 0)
				{
					if (!CheckAura() && !CheckAdrenerigicBoost())
					{
						// durability is a percentage of the spec value; for example, durability_
						// 30 against a spec of 100 gives 30. Below BSMOKE_RATIO, the cap is eased
						// between min(7, maxRapid) and the normal cap over a span of 30, and
						// brakeSmoke later blocks the slipstream bonus.
						int durability = car_.durability_ * 100 / car_.GetSpeck(0, true, true);
						if (durability < BSMOKE_RATIO)
						{
							float peakSpeed = AppData.ClampMax(7f, maxRapid);
							maxRapid = Graph.Easing(peakSpeed, maxRapid, 30f, (float) durability, - 80f);
							brakeSmoke = true;
						}
					}
				}
				RaceForm.errLine_ = 1001;
				
				RaceForm.errLine_ = 1002;
				
				// More than 20 frames after the goal, the cap is held at 8.
				if (goal_ && goalFrame_ > 20)
				{
					if (maxRapid > 8f)
					{
						maxRapid = 8f;
					}
				}
				
				int nowSec = GetThisSection();
				int contRot;
				// contRot is the direction index of the current section, taken from rotate_ on a
				// straight and inAngle_ on a corner; it indexes ROTATE8VECTOR as the fallback
				// heading.
				if (apdat_.mapRace_.course_[nowSec].GetNodeType() == 0)
				{
					StraightNode node = (StraightNode) apdat_.mapRace_.course_[nowSec];
					contRot = node.rotate_;
				}
				else
				{
					CornerNode node = (CornerNode) apdat_.mapRace_.course_[nowSec];
					contRot = node.inAngle_;
				}
				
				RaceForm.errLine_ = 1003;
				
				RaceRouteNode node1 = null;
				RaceRouteNode node2 = null;
				RaceRouteNode node3 = null;
				
				// Each flag keeps the first matching route node in route_ order: flag 1 gives
				// node2 (the steering target), flag 2 gives node1 (a speed limit) and flag 128
				// gives node3 (a speed limit with distance-based braking).
				for (int r = 0; r < route_.Size(); r++)
				{
					RaceRouteNode node = (RaceRouteNode) route_.ElementAt(r);
					
					if (node2 == null)
					{
						if (node.Check(1) == true)
						{
							node2 = node;
						}
					}
					
					if (node1 == null)
					{
						if (node.Check(2) == true)
						{
							node1 = node;
						}
					}
					
					if (node3 == null)
					{
						if (node.Check(128) == true)
						{
							node3 = node;
						}
					}
				}
				
				if (node1 != null)
				{
					if (node1.cornerSection_ != - 1)
					{
						// node1's speed is recomputed every frame from the current steering as
						// min(CalcSpeed(radius, steering), the corner's maximum), then passed
						// through AdjustLeaveSpeed.
						node1.cornerSteering_ = GetSteering();
						node1.speed_ = AppData.ClampMax(CalcSpeed(node1.cornerRadius_, node1.cornerSteering_), GetCornerNodeMaxSpeed(node1.cornerSection_));
						node1.speed_ = AdjustLeaveSpeed(node1.speed_);
					}
				}
				
				if (node3 != null)
				{
					if (node3.cornerSection_ != - 1)
					{
						node3.cornerSteering_ = GetSteering();
						node3.speed_ = GetCornerNodeMaxSpeed(node3.cornerSection_);
						node3.speed_ = AdjustLeaveSpeed(node3.speed_);
					}
				}
				
				bool remakeRoute = false;
				
				if (node2 != null)
				{
					// remakeRouteWait_ counts down and requests a remake only on the frame it
					// reaches zero; the remake itself runs last, after the velocity is set.
					if (node2.remakeRouteWait_ > 0)
					{
						node2.remakeRouteWait_ -= 1;
						if (node2.remakeRouteWait_ == 0)
						{
							remakeRoute = true;
						}
					}
				}
				
				RaceForm.errLine_ = 1004;
				
				// The casts require the sections to alternate: the section before this corner and
				// the one at targetSection_ must be straights, and the section after
				// targetSection_ a corner.
				if (node2 != null && node2.Check(8) && apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1)
				{
					
					StraightNode bsNode = (StraightNode) apdat_.mapRace_.course_[(GetThisSection() - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length];
					CornerNode crNode = (CornerNode) apdat_.mapRace_.course_[GetThisSection()];
					StraightNode baNode = (StraightNode) apdat_.mapRace_.course_[targetSection_];
					CornerNode caNode = (CornerNode) apdat_.mapRace_.course_[(targetSection_ + 1) % apdat_.mapRace_.course_.Length];
					
					RaceForm.errLine_ = 1005;
					if (baNode.length_ < 400)
					{
						// Only short straights (under 400) between corners turning in opposite
						// directions, such as an S-bend, get this early exit.
						if (caNode.rotate_ < 0 && crNode.rotate_ >= 0 || crNode.rotate_ < 0 && caNode.rotate_ >= 0)
						{
							Vector3D v2 = crNode.innerPoint_;
							Vector3D normal = baNode.normal_;
							
							if (crNode.CheckReverse())
							{
								v2 = crNode.outerPoint_;
								normal = bsNode.normal_;
							}
							
							RaceForm.errLine_ = 1006;
							
							float cx = v2.GetX();
							float cy = v2.GetZ();
							// The sign of the dot product tells which side of the line through the
							// corner point, along the normal, the car is on. Zero or more counts
							// as past it: node2 switches from flag 8 to flag 16, is held at the
							// straight's rotate_ times 45, drops its circle, awards cornering
							// experience for the radius and resets the cornering state.
							float dot = (bririlin.unity.math.BririlinMath.DotProduct(cx, cy, x_, y_, cx + normal.GetX(), cy + normal.GetZ()));
							if (dot >= 0)
							{
								node2.flag_ = BitUtil.Off(node2.flag_, 8);
								node2.flag_ = node2.flag_ | 16;
								node2.targetRot_ = baNode.rotate_ * 45;
								node2.circleCenter_ = null;
								
								triangle_[0] = null;
								
								AddAcquireExpValue(AcquireExpType.Cornering, new int[] { (int) node2.cornerRadius_ });
								
								corneringRevision_ = 0;
								startCornering_ = false;
								startStriaght_ = false;
							}
							
							RaceForm.errLine_ = 1007;
						}
					}
				}
				
				RaceForm.errLine_ = 1008;
				// A VIP is a car on a non-zero team whose type is 0; only team 0, team type 1 and
				// VIPs can pick up the slipstream.
				bool isVip = team_ != 0 && apdat_.teamData_[team_].type_ == 0;
				
				bool exSlip = false;
				int skillACT = GetSkillValue(apdat_.skillData_[120]);
				if (team_ == 0 || apdat_.teamData_[team_].type_ == 1 || isVip)
				{
					for (int n = 0; n < apdat_.humans_[1].Size(); n++)
					{
						Human other = (Human) apdat_.humans_[1].ElementAt(n);
						if (other == this || other.destroy_)
						{
							continue;
						}
						if (IsSkyCollision() != other.IsSkyCollision())
						{
							continue;
						}
						
						if (isVip)
						{
							bool frontCar = false;
							for (int n2 = 0; n2 < apdat_.humans_[1].Size(); n2++)
							{
								Human f = (Human) apdat_.humans_[1].ElementAt(n2);
								if (f.team_ == 0 && f.rank_ == rank_ - 1)
								{
									frontCar = true;
								}
							}
							
							// Unless lastSpurt_ is set, a VIP with non-zero dataRank_ and no skill
							// 120 gets no slipstream until it has covered len percent of the total
							// lap distance. With 10000 and len 80, that is 8000.
							if (dataRank_ != 0 && skillACT <= 0)
							{
								int len = 80;
								if (dataRank_ == 1 || frontCar)
								{
									len = STARTDASH_LENGTH;
								}
								if (!lastSpurt_ && movingTotalPosition_ < (apdat_.mapRace_.GetTotalLapsDistance() * len / 100f))
								{
									continue;
								}
							}
							
							// A car with dataRank_ -1 is ignored once it is two or more places
							// ahead; otherwise, cars with a lower dataRank_ than this one are
							// ignored.
							if (other.dataRank_ == - 1)
							{
								if (other.rank_ + 2 <= rank_)
								{
									continue;
								}
							}
							else
							{
								if (dataRank_ > other.dataRank_)
								{
									continue;
								}
							}
						}
						
						float d1 = JMath.Abs((movingLine_ - other.movingLine_));
						if (d1 >= 20)
						{
							continue;
						}
						
						float dif = GetDistDifference(other);
						
						// The reach grows by 25 for each unit of the other car's speed above 4,
						// clamped to 0 to 9 units; past 140 it grows at half rate. At rapid_ 10
						// that gives 150, reduced to 145.
						float maxLen = 25 * AppData.Clamp(other.rapid_ - 4, 0, 9);
						
						if (maxLen > 140)
						{
							maxLen = 140 + (maxLen - 140) / 2;
						}
						
						if (maxLen > 200)
						{
							maxLen = 200;
						}
						
						// minLen works out to 10, so a car counts when GetDistDifference lies
						// between 10 and the reach.
						float minLen = (- 40 + 50);
						if (minLen <= dif && dif < maxLen)
						{
							exSlip = true;
							break;
						}
					}
				}
				
				RaceForm.errLine_ = 1009;
				
				float upMaxLen = 60;
				
				// exSlipstream_ builds by 1 per frame up to 100 and fades by 2 per frame down to
				// 0, so the bonus lingers after leaving the draft.
				if (exSlip)
				{
					exSlipstream_ = AppData.ClampMax(exSlipstream_ + 1, upMaxLen + 40);
				}
				else
				{
					exSlipstream_ = AppData.ClampMin(exSlipstream_ - 2, 0);
				}
				
				if (exSlipstream_ > 0 && !brakeSmoke)
				{
					
					// slipPower is 1 plus skillACT percent of it. The eased bonus grows with
					// exSlipstream_ over 60 frames and is added to both accel and the cap, except
					// while brakeSmoke is set.
					float slipPower = 1E+0f;
					
					slipPower += slipPower * skillACT / 100;
					
					accel += Graph.Easing(0, slipPower, upMaxLen, exSlipstream_, 0);
					maxRapid += Graph.Easing(0, slipPower, upMaxLen, exSlipstream_, 0);
					
					if (GetSkillValue(apdat_.skillData_[120]) > 0)
					{
						isWind_ = true;
					}
				}
				
				if (node1 != null)
				{
					// The node1 limit is applied after the slipstream, so the bonus cannot push
					// the cap past that node's speed.
					if (maxRapid > node1.speed_)
					{
						maxRapid = node1.speed_;
					}
				}
				
				bool addTurbo = false;
				// The test below only passes for SCR_HEAP_UP or SCR_HEAL, so indices in between
				// add nothing even if they have a performance value.
				for (int n = SCR_HEAP_UP; n <= SCR_HEAL; n++)
				{
					if (0 < partsPerformances_[n])
					{
						if (rapid_ != 0 && rapid_ < maxRapid)
						{
							int ratio1 = 0;
							int ratio2 = 0;
							
							int value1 = 0;
							int value2 = 0;
							int easing = 0;
							
							if (n == SCR_HEAP_UP)
							{
								ratio1 = 70;
								value1 = 50;
								ratio2 = 100;
								value2 = partsPerformances_[SCR_HEAP_UP];
								easing = 0;
							}
							else
							{
								ratio1 = 0;
								value1 = partsPerformances_[SCR_HEAL];
								ratio2 = 80;
								value2 = 50;
								easing = - 50;
							}
							
							// Each part works in a speed band set as a percentage of
							// baseMaxRapid_, capped at STEERING_ANGLE_MAX: 70 to 100 percent with
							// a bonus eased from 50 to the part value, or 0 to 80 percent eased
							// from the part value to 50. With a basis of 10 and rapid_ 8.5, the
							// first band gives addRatio 50.
							float basisSpeed = baseMaxRapid_;
							if (basisSpeed > STEERING_ANGLE_MAX)
							{
								basisSpeed = STEERING_ANGLE_MAX;
							}
							
							float s1 = basisSpeed * ratio1 / 100;
							float s2 = basisSpeed * ratio2 / 100;
							
							if (s2 != s1)
							{
								if (n == SCR_HEAP_UP && s1 <= rapid_ || n == SCR_HEAL && rapid_ <= s2)
								{
									// 追加可能割合 0-100
									float addRatio = AppData.Clamp((rapid_ - s1) * 100 / (s2 - s1), 0, 100);
									
									// ターボ倍率
									float re = Graph.Easing((float) value1, (float) value2, 100f, addRatio, (float) easing);
									
									// 加速処理
									accel += 1E+0f * re / 100;
									
									// turboRatio_ tracks how far through the band the car is,
									// counted in the direction in which the bonus grows.
									if (value1 < value2)
									{
										// ターボ値で使用
										turboRatio_ = (int) addRatio;
									}
									else
									{
										// ターボ値で使用
										turboRatio_ = 100 - (int) addRatio;
									}
									
									// turboFrame_ counts consecutive turbo frames and is reset
									// below when no turbo was added or ga ends at zero.
									turboFrame_ = (turboFrame_ + 1) % int.MaxValue;
									addTurbo = true;
								}
							}
						}
					}
				}
				
				if (startDashFrame_ < STARTDASH_LENGTH)
				{
					// During the first STARTDASH_LENGTH frames, accel is scaled by adjustAccel
					// percent, eased from the gear-change spec to 100. Spec values above 100 count
					// twice, so 120 becomes 140.
					int gearChange = speck_[17];
					if (gearChange > 100)
					{
						gearChange = 100 + (gearChange - 100) * 2;
					}
					int adjustAccel = Graph.Easing(gearChange, 100, STARTDASH_LENGTH, startDashFrame_, - 80);
					
					if (GetSkillValue(data.SkillData.Script.RocketStart) > 0)
					{
						rocketFrame_ = (rocketFrame_ + 1) % int.MaxValue;
						// The rocket ratio eases from 100 to 0; at 100 with adjustAccel 140, the
						// two additions give 280 + 5000 = 5280, so accel is multiplied by 52.8.
						rocketRatio_ = Graph.Easing(100, 0, STARTDASH_LENGTH, startDashFrame_, - 80);
						
						adjustAccel += adjustAccel * rocketRatio_ / 100;
						adjustAccel += 5000 * rocketRatio_ / 100;
					}
					
					if (startDashFrame_ == 0 && GetSkillValue(apdat_.skillData_[119]) > 0)
					{
						SetFukidashi(45, 20, 0, 119);
					}
					
					accel = accel * adjustAccel / 100;
					
					startDashFrame_ += 1;
				}
				else
				{
					rocketFrame_ = 0;
					rocketRatio_ = 0;
				}
				
				if (CheckAura())
				{
					auraFrame_ += 1;
					int time = GetAuraTime();
					// When auraFrame_ passes GetAuraTime, the driver's aura is cleared and the
					// game is autosaved.
					if (auraFrame_ > time)
					{
						driver_.useAuraType_ = - 1;
						apdat_.AutoSave();
					}
				}
				
				RaceForm.errLine_ = 1010;
				if (node2 != null)
				{
					if (node2.Check(64))
					{
						// A flag-64 node supplies a lane on the 0 to 100 scale, mirrored to 100 -
						// c on reversed lines; it is applied only when no change is pending.
						if (changeLine_ == - 1)
						{
							int c = (int) node2.line_;
							if (CheckLineReverse())
							{
								c = 100 - c;
							}
							ChangeLine(c);
						}
					}
				}
				
				// 左右に切り替え
				RaceForm.errLine_ = 1011;
				if (changeLine_ == - 1)
				{
					int c = - 1;
					// Cars drifting below 10 or above 90 are pulled back to 15 or 85, but only
					// when CheckDart(true) holds or in the first two or last two sections.
					if (movingLine_ < 10E+0f)
					{
						c = 15;
					}
					else if (movingLine_ > 90E+0f)
					{
						c = 85;
					}
					
					if (c != - 1)
					{
						if (CheckDart(true) || nowSec == 0 || nowSec == 1 || nowSec == apdat_.mapRace_.course_.Length - 1 || nowSec == apdat_.mapRace_.course_.Length - 2)
						{
							ChangeLine(c);
						}
					}
				}
				
				// absRapid is at least 1 and is used only as the speed threshold in the tackle
				// search.
				float absRapid = rapid_;
				if (absRapid < 1E+0f)
				{
					absRapid = 1E+0f;
				}
				
				
				// そのギアの連加表
				float ga = 0;
				ga = GetGearRevise();
				
				RaceForm.errLine_ = 1012;
				
				float apply = ga * accel;
				int ratio = 1;
				if (partsPerformances_[SCR_HEAL] > 0)
				{
					ratio = 3;
				}
				
				if (CheckAura() || CheckAdrenerigicBoost())
				{
					ratio = 15;
				}
				
				
				// Soft cap on ga*accel: each pass halves the excess over ratio*0.05 and raises the
				// threshold by 0.05. With ratio 1 and apply 0.2: 0.125, then 0.1125, then a stop
				// at 0.15. ga is then rescaled so ga*accel equals the capped value.
				while (true)
				{
					float maxg = ratio * 5E-2f;
					if (apply > maxg)
					{
						apply = maxg + (apply - maxg) / 2;
					}
					else
					{
						break;
					}
					ratio += 1;
				}
				
				if (accel > 0)
				{
					ga = apply / accel;
				}
				
				
				
				// A node2 with flag 16 stops all acceleration for the frame.
				if (node2 != null)
				{
					if (node2.Check(16))
					{
						ga = 0;
					}
				}
				
				// ユーザーブレーキ中
				if (userBrake_)
				{
					// The user brake takes GetBrake per mul off the speed, never going below 0,
					// and spawns smoke every wait frames, where wait is eased from SCR_HEAP_UP
					// down to 3 with speed.
					float userBrake = GetBrake();
					rapid_ = AppData.ClampMin(rapid_ - userBrake * mul, 0);
					
					breakFrame_++;
					int wait = Graph.Easing(SCR_HEAP_UP, 3, SCR_HEAP_UP, (int) rapid_, 0);
					if (breakFrame_ % wait == 0)
					{
						apdat_.AddEffectSmoke((int) x_, (int) y_, 0, vx_, vy_, 0);
					}
					
					checkBrake_ = true;
				}
				else
				{
					breakFrame_ = 0;
				}
				
				// If kersBrake_ is not incremented below, it returns to 0, so the
				// every-fifth-frame smoke counts only consecutive braking frames.
				int kersBrakeTmp = kersBrake_;
				
				// コーナリング経路（コーナーが終わった後使うルート）の場合、その速さ以下になるよう調整
				if (node3 != null)
				{
					// The projected speed rapid_ + ga*accel is checked against node3. The time to
					// reach the node is distance / rapid_; if three-quarter braking over that time
					// cannot remove the excess, braking starts now. For example, with distance
					// 100, rapid_ 10 and brake 0.375, 10 frames remove 3.75, which is less than an
					// excess of 5, so the car brakes.
					if ((rapid_ + ga * accel) > node3.speed_ && rapid_ > 0)
					{
						float brake = GetBrake() * 0.75f;
						float target = node3.speed_;
						
						float a = node3.pos_[0] - x_;
						float b = node3.pos_[1] - y_;
						float second = FastMath.Sqrt(a * a + b * b) / rapid_;
						if (second * brake < (rapid_ + ga * accel) - target)
						{
							ga = 0;
							
							if (target < rapid_)
							{
								// Full braking replaces the three-quarter rate when fewer than 10
								// frames remain.
								if (second < 10f)
								{
									brake = GetBrake();
								}
								
								rapid_ = AppData.ClampMin(rapid_ - brake * mul, target);
								
								if (! CheckAura() && ! CheckNitro() && CheckKers() && GetH() < 1E+0f)
								{
									if (kersBrake_ % 5 == 0)
									{
										apdat_.AddEffectSmoke((int) x_, (int) y_, 0, vx_, vy_, 0);
									}
									kersBrake_ += 1;
									checkBrake_ = true;
								}
							}
						}
					}
				}
				
				if (kersBrake_ == kersBrakeTmp)
				{
					kersBrake_ = 0;
				}
				
				RaceForm.errLine_ = 1013;
				
				if (apdat_.mapRace_.course_[nowSec].GetNodeType() == 1)
				{
					
					// 目標とする中間点のコーナー
					int tar1 = (nowSec + 2) % apdat_.mapRace_.course_.Length;
					
					CornerNode nodeCorner = (CornerNode) apdat_.mapRace_.course_[tar1];
					StraightNode nodeS = (StraightNode) apdat_.mapRace_.course_[targetSection_];
					
					float x = nodeCorner.bestCircleX_ + nodeS.normal_.GetX() * nodeCorner.bestCircleRad_;
					float y = nodeCorner.bestCircleY_ + nodeS.normal_.GetZ() * nodeCorner.bestCircleRad_;
					
					float maxSpeed2 = GetCornerNodeMaxSpeed(tar1);
					if ((rapid_ + ga * accel) > maxSpeed2)
					{
						float brake = GetBrake() * 0.75f;
						float target = maxSpeed2;
						
						float a = x - x_;
						float b = y - y_;
						
						float speed = rapid_ + ga * accel;
						if (speed > 0)
						{
							float second = FastMath.Sqrt(a * a + b * b) / speed;
							if (second * brake < (rapid_ + ga * accel) - target)
							{
								ga = 0;
								
								if (target < rapid_)
								{
									if (second < 10f)
									{
										brake = GetBrake();
									}
									
									rapid_ = AppData.ClampMin(rapid_ - brake * mul, target);
								}
							}
						}
					}
					
				}
				
				RaceForm.errLine_ = 1014;
				// 遅く走らせる経路を使っていたら
				if (node1 != null)
				{
					if (rapid_ > node1.speed_ && rapid_ > 0)
					{
						// node1 brakes at 1.2 times the rate. A flag-8 node1 brakes
						// unconditionally; otherwise the same time-to-node test is used, and smoke
						// appears when one frame's drop exceeds GetBrake on or near the ground
						// (GetH at most 1).
						float brake = GetBrake() * 1.2f;
						float next = node1.speed_;
						
						// 制約
						if (node1.Check(8))
						{
							rapid_ = AppData.ClampMin(rapid_ - brake * mul, next);
							ga = 0;
						}
						else
						{
							
							float a = node1.pos_[0] - x_;
							float b = node1.pos_[1] - y_;
							float second = FastMath.Sqrt(a * a + b * b) / rapid_;
							if (second * brake < rapid_ - node1.speed_)
							{
								float last = rapid_;
								
								rapid_ = AppData.ClampMin(rapid_ - brake * mul, next);
								ga = 0;
								
								if (last - rapid_ > GetBrake() && GetH() <= 1E+0f)
								{
									apdat_.AddEffectSmoke((int) x_, (int) y_, 0, vx_, vy_, 0);
									checkBrake_ = true;
								}
							}
						}
					}
				}
				
				RaceForm.errLine_ = 1015;
				
				if (node1 != null)
				{
					if (node1.Check(8))
					{
						float cult = node1.speed_;
						if (cult < rapid_)
						{
							ga = 0;
						}
					}
				}
				
				// 同じライン(d1)でかつ、後ろ(dif)にいたら速度を下げる
				Human conditionedCar = null;
				// Finds the nearest car in a lane band of GetLineWidth of the combined hit radii
				// that is more than the combined radii minus 10 away along the course; the
				// smallest distance wins.
				float d2_min = 2147483647;
				
				bool end = apdat_.allHumans_.IndexOf(this) == (apdat_.allHumans_.Size() - 1);
				for (int n = 0; n < apdat_.humans_[1].Size(); n++)
				{
					Human other = (Human) apdat_.humans_[1].ElementAt(n);
					if (other == this || other.destroy_)
					{
						continue;
					}
					
					if (IsSkyCollision() != other.IsSkyCollision())
					{
						continue;
					}
					
					float maxLen = GetLineWidth(GetHitRadius() + other.GetHitRadius());
					float checkLine = JMath.Abs((movingLine_ - other.movingLine_));
					
					if (maxLen < checkLine)
					{
						continue;
					}
					
					float len = GetDistDifference(other);
					if (len <= (GetHitRadius() + other.GetHitRadius() - 1E+1f))
					{
						continue;
					}
					
					if (conditionedCar == null || len < d2_min)
					{
						conditionedCar = other;
						d2_min = len;
					}
				}
				
				RaceForm.errLine_ = 1016;
				
				if (passCar_ != null)
				{
					float len = 0;
					if (conditionedCar == passCar_)
					{
						len = d2_min;
					}
					else
					{
						len = GetDistDifference(passCar_);
					}
					// passCar_ is released once it has been passed (clearing the pending line
					// change), once it is more than 200 away, or when within the hit radius
					// without being at least 0.2 faster.
					if (len <= - (GetHitRadius() + passCar_.GetHitRadius()))
					{
						passCar_ = null;
						changeLine_ = - 1;
					}
					else if (len > 200)
					{
						passCar_ = null;
					}
					
					if (passCar_ != null)
					{
						if (len <= GetHitRadius())
						{
							float dif2 = rapid_ - passCar_.rapid_;
							
							if (dif2 < 2E-1f)
							{
								passCar_ = null;
							}
						}
					}
				}
				
				// 同じライン(d1)でかつ、後ろ(dif)にいたら速度を下げる
				RaceForm.errLine_ = 1017;
				
				// The tackle target is excluded so that tackling it is not turned into overtaking
				// it.
				if (conditionedCar != null && conditionedCar != tackleCar_)
				{
					
					Human front = conditionedCar;
					float spedDiff = rapid_ - front.rapid_;
					float conditionedCar_len_tmp = AppData.ClampMin(d2_min - (GetHitRadius() + front.GetHitRadius()), 0);
					
					if (passCar_ != null)
					{
						if (passCar_ != front && (conditionedCar_len_tmp) < GetHitRadius() + passCar_.GetHitRadius())
						{
							passCar_ = null;
						}
					}
					
					RaceForm.errLine_ = 1018;
					if (spedDiff >= 2E-1f && spedDiff != 0)
					{
						// ある程度（キロ）離れていたら追い越しを行う
						float second = conditionedCar_len_tmp / spedDiff;
						// second is the number of frames to contact at the current closing speed.
						// Passing is tried when it is at least 2, and either under 20 or the gap
						// is under 20. The first candidate lies on the far side of the front car;
						// for example, with ours at 50, its at 40 and a reach of 30, the candidate
						// is 10. It must lie within SCR_CHINDON to 86 and pass CheckLineChange, or
						// the mirrored side is tried.
						if (2E+0f <= second)
						{
							if (second < 20f || conditionedCar_len_tmp < 20f)
							{
								float maxLen = GetLineWidth(GetHitRadius() + front.GetHitRadius());
								float lineMoveLen = float.NaN;
								float lineMoveLenAdd = maxLen + 10f;
								int addDir = 1;
								if (movingLine_ > front.movingLine_)
								{
									addDir = - 1;
								}
								
								int checkLine = (int) (front.movingLine_ + lineMoveLenAdd * addDir);
								if (SCR_CHINDON <= checkLine && checkLine <= 86 && CheckLineChange(checkLine))
								{
									lineMoveLen = checkLine;
								}
								else
								{
									checkLine = (int) (front.movingLine_ + lineMoveLenAdd * (- addDir));
									if (SCR_CHINDON <= checkLine && checkLine <= 86 && CheckLineChange(checkLine))
									{
										lineMoveLen = checkLine;
									}
								}
								
								if (! float.IsNaN(lineMoveLen))
								{
									ChangeLine(AppData.RoundFloat(lineMoveLen), front, null);
								}
							}
						}
					}
					
					
					RaceForm.errLine_ = 1019;
					if (passCar_ == null)
					{
						// The car marks the front car as passCar_ while closing, with a gap of at
						// least 10 and at most min(5 + 3*rapid_, 30) + 40.
						float second = AppData.ClampMax(5f + rapid_ * 3f, 30);
						if (second + 40f >= conditionedCar_len_tmp && conditionedCar_len_tmp >= 1E+1f && 0 < spedDiff)
						{
							passCar_ = front;
						}
					}
				}
				
				{
					RaceForm.errLine_ = 1020;
					// When idle on a straight, the car returns towards targetSectionInLine_
					// (mirrored on reversed lines) if it is 5 or more off. It steps by
					// min(STARTDASH_LENGTH, the offset), then by half and by a quarter if
					// ChangeLine refuses.
					if (passCar_ == null && tackleCar_ == null && changeLine_ == - 1 && changeLineWait_ <= 0 && tackleFinWait_ <= 0)
					{
						int nowSection = GetThisSection();
						CourseNode node = apdat_.mapRace_.course_[nowSection];
						if (node.GetNodeType() == 0)
						{
							int end1 = targetSectionInLine_;
							if (CheckLineReverse())
							{
								end1 = 100 - end1;
							}
							
							float hit3 = JMath.Abs(movingLine_ - end1);
							if (hit3 >= 5f)
							{
								int left = movingLine_ < end1?1:- 1;
								int len5 = AppData.ClampMax(STARTDASH_LENGTH, (int) hit3);
								bool f1 = ChangeLine((int) movingLine_ + len5 * left);
								
								if (! f1)
								{
									f1 = ChangeLine((int) movingLine_ + len5 / 2 * left);
								}
								if (! f1)
								{
									f1 = ChangeLine((int) movingLine_ + len5 / 4 * left);
								}
							}
						}
					}
				}
				
				{
					float higest = - 1000;
					Human tar = null;
					RaceForm.errLine_ = 1021;
					
					if (!apdat_.mapRace_.checkPoints_[checkPoint_].IsCorner())
					{
						for (int n = 0; n < apdat_.humans_[1].Size(); n++)
						{
							Human other = (Human) apdat_.humans_[1].ElementAt(n);
							if (other == this || apdat_.mapRace_.checkPoints_[other.checkPoint_].IsCorner())
							{
								continue;
							}
							
							if (other.nitroSwitch_)
							{
								if (other.car_.GetData().boostType_ == 1 || other.car_.GetData().boostType_ == 2)
								{
									float line2 = other.movingLine_;
									float dif2 = GetDistDifference(other);
									
									// Only cars with a type 1 or 2 boost and nitro on, lying
									// between 10 and 300 behind, count; the highest dif2, the
									// nearest one, becomes tar.
									if (dif2 >= - 1E+1f)
									{
										continue;
									}
									if (- 300f >= dif2)
									{
										continue;
									}
									
									if (dif2 > higest)
									{
										higest = dif2;
										tar = other;
									}
								}
							}
							
							// This test sits inside the loop, so once a target is found,
							// ChangeLine runs on each later iteration with the nearest target so
							// far. The car moves to 85 if that car is at or below 30, to 15 if it
							// is at or above 70, and otherwise to whichever of 15 or 85 is on its
							// own side of 50.
							if (tar != null)
							{
								int targetLine = 0;
								if (tar.movingLine_ <= 30f)
								{
									targetLine = 85;
								}
								else if (tar.movingLine_ >= 70E+0f)
								{
									targetLine = 15;
								}
								else
								{
									if (movingLine_ < 50E+0f)
									{
										targetLine = 15; 
									}
									else
									{
										targetLine = 85;
									}
								}
								ChangeLine(targetLine);
							}
						}
					}
				}
				
				if (tackleCar_ == null)
				{
					
					if (tackleWait_ <= 0)
					{
						// Tackles need skill 125, no current tackle target, tackleWait_ at or
						// below zero, a straight checkpoint, no pending line change, and a
						// position more than 50 inside each end of the checkpoint's stretch.
						if (GetSkillValue(apdat_.skillData_[125]) > 0)
						{
							
							float higest = - 1000;
							Human tar = null;
							
							if (!apdat_.mapRace_.checkPoints_[checkPoint_].IsCorner() && changeLine_ == - 1)
							{
								
								// 渡す地点(手前）
								float s1 = movingPosition_ - apdat_.mapRace_.checkPoints_[checkPoint_].untilDist_;
								// 渡す距離
								float check = apdat_.mapRace_.checkPoints_[checkPoint_].dist_;
								
								// 四角の区間内
								if (50E+0f < s1 && s1 < check - 50E+0f)
								{
									//しかも蹴る確率を満たしていたら
									int tackleRatio = GetSkillValue(apdat_.skillData_[125]);
									// The chance is the skill value scaled by a factor eased from
									// 100 down to 50 over the first 4 tackles. A failed roll sets
									// tackleWait_, which this method never decreases.
									tackleRatio = tackleRatio * Graph.Easing(100, 50, 4, tacklePutCount_, 0) / 100;
									if (Util.Random(100) < tackleRatio)
									{
										
										for (int n = 0; n < apdat_.humans_[1].Size(); n++)
										{
											Human other = (Human) apdat_.humans_[1].ElementAt(n);
											
											// 自分以外ならば
											if (other == this || apdat_.mapRace_.checkPoints_[other.checkPoint_].IsCorner() || other.team_ == team_)
											{
												continue;
											}
											
											// Targets come from other teams, are at least absRapid
											// fast and are within 50 lanes, with check + hit/4
											// between -10 and 10; the largest check wins.
											if (other.rapid_ < absRapid)
											{
												continue;
											}
											
											// 相手の位置
											float line2 = other.movingLine_;
											// 相手との差
											float hit = JMath.Abs(line2 - movingLine_);
											if (hit > 50	)
											{
												continue;
											}
											
											check = GetDistDifference(other);
											
											float tmp = check + hit / 4;
											
											if (tmp < - 1E+1f || 1E+1f < tmp)
											{
												continue;
											}
											
											if (check > higest)
											{
												higest = check;
												tar = other;
											}
										}
										
										if (tar != null)
										{
											float targetLine = tar.movingLine_;
											ChangeLine((int) targetLine, null, tar);
											
											SetFukidashi(45, 20, 0, 125);
											tacklePutCount_ += 1;
										}
									}
									else
									{
										tackleWait_ = STARTDASH_LENGTH;
									}
								}
							}
						}
					}
				}
				
				// Turbo counts only if acceleration was actually applied this frame.
				if (ga <= 0)
				{
					addTurbo = false;
				}
				
				if (! addTurbo)
				{
					turboFrame_ = 0;
				}
				
				// 速度調整
				accel = accel * ga;
				
				if (rapid_ < maxRapid)
				{
					// 速度の加速している場合（最大速度を超えてないか）
					float apl = accel * mul;
					
					if (rapid_ == 0 && apl > 0 && GetH() <= 1E+0f)
					{
						apdat_.AddEffectSmoke((int) (x_ - AppData.ROTATE8VECTOR[GetDirect()][0] * 8E+0f), (int) (y_ - AppData.ROTATE8VECTOR[GetDirect()][1] * 8E+0f), 2, - AppData.ROTATE8VECTOR[GetDirect()][0] * 2E+0f, - AppData.ROTATE8VECTOR[GetDirect()][1] * 2E+0f, 0);
						checkBrake_ = true;
					}
					
					// 連加表ぶんを最大速度に代入	
					int g1 = GetGear();
					// The acceleration is spent gear by gear: within the current gear the speed
					// rises only up to GetGearChangeRapid (NaN means no limit). The remainder is
					// converted by the ratio of the next gear's revise value to the current one,
					// and the loop moves to that gear until nothing is left.
					while (apl > 0)
					{
						float ch = GetGearChangeRapid(g1);
						
						ga = apl;
						if (! float.IsNaN(ch))
						{
							ga = AppData.ClampMax(ga, ch - rapid_);
						}
						
						if (ga > 0)
						{
							rapid_ = AppData.ClampMax(rapid_ + ga, maxRapid);
							apl -= ga;
						}
						if (apl > 0)
						{
							apl = apl / GetGearRevise(g1) * GetGearRevise(g1 + 1);
							g1 += 1;
						}
					}
				}
				else if (rapid_ > maxRapid)
				{
					// Over the cap, the car closes a tenth of the gap per unit of mul; for
					// example, rapid_ 12 against a cap of 10 gives 11.8.
					float dif = (maxRapid - rapid_) / 10 * mul;
					float era1 = rapid_;
					if (dif > GetBrake() && GetH() <= 1E+0f)
					{
						apdat_.AddEffectSmoke((int) x_, (int) y_, 0, vx_, vy_, 0);
						checkBrake_ = true;
					}
					rapid_ = rapid_ + dif;
				}
				RaceForm.errLine_ = 1022;
				
				
				Vector3D idealNormal2 = new Vector3D();
				
				try
				{
					// The ideal heading is the contRot direction for a missing or flag-64 node2, a
					// point on node2's circle for flag 8, and otherwise a straight line to
					// node2.pos_. Any exception falls back to the contRot direction.
					if (node2 == null || node2.Check(64))
					{
						idealNormal2.Set(AppData.ROTATE8VECTOR[contRot][0], 0, AppData.ROTATE8VECTOR[contRot][1]);
					}
					else
					{
						
						if (node2.Check(8))
						{
							float xx = x_ - node2.circleCenter_[0];
							float yy = y_ - node2.circleCenter_[1];
							
							// The offsets are divided by 10 before squaring and the root is
							// multiplied by 10 again, giving the distance to the circle centre.
							float du = (xx / 1E+1f) * (xx / 1E+1f) + (yy / 1E+1f) * (yy / 1E+1f);
							
							if (du > 0)
							{
								
								float cenDist = FastMath.Sqrt(du) * 1E+1f;
								
								float range = JMath.Abs(cenDist - node2.circleRadius_);
								// Drifting 4 or more off the circle's radius requests a route
								// remake.
								if (4f <= range)
								{
									remakeRoute = true;
								}
								if (cenDist > node2.circleRadius_)
								{
									cenDist = node2.circleRadius_;
								}
								
								// The position on the circle becomes an arc length, is advanced by
								// this frame's travel in circleDirect_'s sense, and is turned back
								// into an angle. With radius 100 (circumference about 628.3), 90
								// degrees is 157.1; adding 10 gives about 95.7 degrees.
								float ro2 = BririlinMath.VecToAngle(xx / 10, - yy / 10);
								float sXX = node2.circleCenter_[0] + AppData.RoundFloat(FastMath.Sin(ro2) * cenDist);
								float sYY = node2.circleCenter_[1] + AppData.RoundFloat(- FastMath.Cos(ro2) * cenDist);
								
								float circumference = 2 * (float) System.Math.PI * cenDist;
								
								float sx = ro2 * circumference / 360;
								
								float add = rapid_ * mul * node2.circleDirect_;
								
								sx = sx + add;
								
								if (! float.IsNaN(circumference))
								{
									ro2 = sx * 360 / circumference;
									sXX = node2.circleCenter_[0] + AppData.RoundFloat(FastMath.Sin(ro2) * cenDist);
									sYY = node2.circleCenter_[1] + AppData.RoundFloat(- FastMath.Cos(ro2) * cenDist);
									
									idealNormal2.Set(sXX - x_, 0, sYY - y_);
								}
							}
						}
						else
						{
							idealNormal2.Set(node2.pos_[0] - x_, 0, node2.pos_[1] - y_);
						}
						
						
						idealNormal2.Normalize();
					}
				}
				catch (System.Exception)
				{
					idealNormal2.Set(AppData.ROTATE8VECTOR[contRot][0], 0, AppData.ROTATE8VECTOR[contRot][1]);
				}
				
				
				
				
				// ハンドル角度調整
				RaceForm.errLine_ = 1023;
				float hand = GetSteeringAngle();
				
				// 現在の座標と比較して目標とする方角を計算する
				float ro = 0;
				// ターゲットのロテーション
				if (node2 != null && node2.Check(16))
				{
					ro = node2.targetRot_;
				}
				else
				{
					// The target angle is taken from the ideal vector minus 45 and wrapped to 0 to
					// 360; the +45 in the heading vector below undoes this offset.
					ro = (360 + (BririlinMath.VecToAngle((idealNormal2.GetX()), (- idealNormal2.GetZ())) - 45)) % 360;
				}
				
				
				if (node2 != null)
				{
					if (node2.Check(8))
					{
						// Flag-8 nodes allow 2 more degrees of turn per frame.
						hand += 2E+0f;
					}
				}
				
				// 向きたい方向に進める
				float r1 = JMath.Abs((rotate_ - ro));
				// The shorter way round is chosen: with rotate_ 350 and ro 10, ro becomes 370, so
				// the car turns 20 degrees upward instead of 340 down.
				if (r1 > 180E+0f)
				{
					if (rotate_ < ro)
					{
						ro -= 360;
					}
					else
					{
						ro += 360;
					}
					r1 = JMath.Abs((rotate_ - ro));
				}
				
				
				// The turn per frame is capped at the steering angle, then scaled by mul.
				if (r1 > hand)
				{
					r1 = hand;
				}
				if (rotate_ < ro)
				{
					rotate_ += r1 * mul;
				}
				else
				{
					rotate_ -= r1 * mul;
				}
				
				if (rotate_ < 0)
				{
					// Negative angles get enough whole turns added, so -30 becomes 330 before the
					// modulo.
					rotate_ += ((int) rotate_ / - 360 + 1) * 360;
				}
				
				
				rotate_ = rotate_ % 360;
				
				RaceForm.errLine_ = 1024;
				
				// 移動ベクトル計算
				nvx_ = FastMath.Sin(rotate_ + 45E+0f);
				nvy_ = - FastMath.Cos(rotate_ + 45E+0f);
				
				RaceForm.errLine_ = 1025;
				// The velocity is the unit heading times the speed; lateral and external parts are
				// added after the snapshot below.
				vx_ = nvx_ * rapid_;
				vy_ = nvy_ * rapid_;
				
				if (remakeRoute)
				{
					// The remake runs only after this frame's velocity is fixed, so it affects the
					// next frame.
					RemakeRouteInCorner();
				}
			}
			
			// frameVecX_/frameVecY_ keep the velocity before the lateral and external additions.
			frameVecX_ = vx_;
			frameVecY_ = vy_;
			
			RaceForm.errLine_ = 1026;
			if (changeLine_ != - 1)
			{
				if (apdat_.mapRace_ != null)
				{
					float ch = 0;
					
					float abs = JMath.Abs((movingLine_ - changeLine_));
					
					// The lateral speed is 2 when more than 30 lanes away, 1.5 above 20, 1 above
					// 10 and 0.5 otherwise, then adjusted by AdjustLineMoveSpeed.
					if (abs > 3E+1f)
					{
						ch = 2E+0f;
					}
					else if (abs > 2E+1f)
					{
						ch = 1.5E+0f;
					}
					else if (abs > 1E+1f)
					{
						ch = 1E+0f;
					}
					else
					{
						ch = 5E-1f;
					}
					
					ch = AdjustLineMoveSpeed(ch);
					
					Vector3D n = courseNormal_;
					
					// (nvy_, -nvx_) is perpendicular to the heading. moveX projects the course
					// normal, scaled by ch and signed by which way the lane lies, onto that
					// perpendicular, so the sideways push follows the course even while the car is
					// turned.
					float nvxTmop = nvy_;
					float nvyTmop = - nvx_;
					
					float moveX = 0;
					if (movingLine_ < changeLine_)
					{
						moveX = BririlinMath.DotProduct(nvxTmop, nvyTmop, n.GetX() * ch, n.GetZ() * ch);
					}
					else if (changeLine_ < movingLine_)
					{
						moveX = BririlinMath.DotProduct(nvxTmop, nvyTmop, - n.GetX() * ch, - n.GetZ() * ch);
					}
					
					
					vx_ = vx_ + nvxTmop * moveX;
					vy_ = vy_ + nvyTmop * moveX;
				}
			}
			
			RaceForm.errLine_ = 1027;
			// The external push is added whole and then decays by 25 percent per unit of mul, or
			// by 10 percent on road type 3. For example, 4 becomes 3, and the push is zeroed once
			// its squared size drops below about 0.01.
			vx_ = vx_ + exVX_;
			vy_ = vy_ + exVY_;
			
			if (apdat_.mapRace_ != null)
			{
				float stop = 2.5E-1f;
				
				int type = GetRoadType();
				if (type == 3)
				{
					stop = 1E-1f;
				}
				
				exVX_ = exVX_ + ((- exVX_)) * stop * mul;
				exVY_ = exVY_ + ((- exVY_)) * stop * mul;
				
				if (exVX_ * exVX_ + exVY_ * exVY_ < 1.0000001E-2f)
				{
					exVX_ = exVY_ = 0;
				}
			}
		}
	}
}
