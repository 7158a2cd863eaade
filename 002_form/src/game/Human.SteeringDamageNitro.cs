/*
 * Works out this racer's handling values from its stats: acceleration and steering curves that
 * shrink large stats in halving steps, scaled by a road ratio taken from the terrain under a
 * point. It also turns wall, car and per-frame impacts into damage and analyze points, looks up
 * gears in GEARTABLE, smooths a route of points, and runs nitro frame by frame. Most methods read
 * the shared speck_, car_ and apdat_.mapRace_ state. NitroBoost(true) fills the nitro fields that
 * NitroUpdate uses each frame, and NitroBoost(false) sets the fade length that NitroUpdate then
 * plays out.
 */
using System;
using java.lang;
using main;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using dalviren.bsp;
using data;
using form;
using game.map;

namespace game {
	public partial class Human : IBspObject {

		/// <summary>
		/// Example: accel 80 gives (80-30)*4 = 200, compressed to 150, minus 50 = 100, so
		/// 100/100*ratio/100 plus 0.2 gives 1.2 at ratio 100. An accel of 30 or less always gives
		/// the 0.2 base.
		/// </summary>
		public static float GetAccel(int accel, float ratio) {
			// Each threshold halves the excess above it, so high stats add less and less.
			accel = AppData.ClampMin(accel - 30, 0) * 4;
			if ( accel > 100 ) accel = 100 + (accel - 100) / 2;
			if ( accel > 300 ) accel = 300 + (accel - 300) / 2;
			if ( accel > 600 ) accel = 600 + (accel - 600) / 2;
			// Ratio is floored at 1, so a ratio of zero or below acts as 1.
			ratio = AppData.ClampMin(ratio, 1);
			accel = AppData.ClampMin(accel - 50, 0);
			float result = (float)accel;
			result = ((float)result / 100.0F * ratio) / 100.0F;
			return 0.2F + result;
		}

		public float GetSteering() {
			// Aura or any boost counts as aura, nitro or drift_ counts as nitro, and a height of 1
			// or more counts as flying.
			return GetSteering(CheckAura() || CheckAdrenerigicBoost()
				, CheckNitro() || drift_
				, GetH() >= 1.0F
				, corneringRevision_
				, GetAeroLevel()
				, GetRoadType()
			);
		}
		
		public float GetSteering(bool aura, bool nitro, bool fly, int cornering, int aero, int roadType) {
			int curve = speck_[3] + car_.driveBonus_[3];
			// Racers with a nonzero team_ have their curve scaled by the map's speckRatio_[2]
			// percent.
			if (team_ != 0) curve = curve * apdat_.mapRace_.speckRatio_[2] / 100;
			if ( cornering == 4 ) {
				// Adds 50 plus 100 for each step of entries_ - dataRank_ - 1. With 8 entries and
				// dataRank_ 0 that is 750.
				curve += 50 + (apdat_.mapRace_.entry_.entries_ - dataRank_ - 1) * 100;
			}
			if ( apdat_.mapRace_.topRacer_ != null ) {
				// Modes 1 to 3 scale a per-step bonus from the top racer's own curve stat. With
				// topCurve 300, revise is 15, and mode 3 makes it 45. With 6 entries and dataRank_
				// 2 that adds 135.
				if ( cornering == 1 || cornering == 2 || cornering == 3 ) {
					Human topRacer = apdat_.mapRace_.topRacer_;
					int topCurve = topRacer.speck_[3];
					if (topRacer.car_ != null && topRacer.car_.driveBonus_ != null) topCurve += topRacer.car_.driveBonus_[3];
					int revise = 5 + topCurve / 30;
					if ( cornering == 2 ) revise *= 2;
					if ( cornering == 3 ) revise *= 3;
					curve += (apdat_.mapRace_.entry_.entries_ - dataRank_ - 1) * revise;
				}
			}
			if ( aura ) curve += 500;
			if ( nitro ) curve += GetNitroSteering();
			// A positive aero only switches the bonus on. It is replaced by speck_[18] on the
			// ground and by 0 in the air.
			if ( aero > 0 ) {
				if ( fly ) aero = 0;
				else aero = speck_[18];
			}
			// Road type -1 makes GetRoadRatio return a neutral 100.
			if ( fly ) roadType = -1;

			float result = GetSteering(curve, aero, GetRoadRatio(roadType));
			// learningRevision_ scales the result only when it is above 0.1, so 0 or tiny values
			// leave steering unchanged.
			if ( learningRevision_ > 0.1F ) result *= learningRevision_;
			return result;
		}

		public static float GetSteering(int curve, int aero, float ratio) {
			// Example: curve 100 gives 70*4 = 280, compressed to 215 above 150. At ratio 100 the
			// result is (2 + 215/30) + 0.5, about 9.67.
			curve = AppData.ClampMin(curve - 30, 0) * 4;
			if ( curve > 150 ) curve = 150 + (curve - 150) / 2;
			if ( curve > 500 ) curve = 500 + (curve - 500) / 2;
			ratio = AppData.ClampMin(ratio, 1);
			float result = curve;
			result = (2.0F + result / 30.0F) * ratio / 100.0F;
			result = 0.5F + result;
			// Aero is compressed by halving above 50, 100, 150 and 200, then adds that percent of
			// the result. Aero 120 becomes 85, so the result is multiplied by 1.85.
			if ( aero > 0 ) {
				if ( aero > 50 ) aero = 50 + (aero - 50) / 2;
				if ( aero > 100 ) aero = 100 + (aero - 100) / 2;
				if ( aero > 150 ) aero = 150 + (aero - 150) / 2;
				if ( aero > 200 ) aero = 200 + (aero - 200) / 2;
				result += (result * aero / 100.0F);
			}
			return result;
		}

		/// <summary>
		/// Returns -1 when airborne and 0 when no chip yields a geology. Otherwise it returns
		/// column 0 of the geology's parameter row.
		/// </summary>
		public static int GetRoadType(float x, float y, float h) {
			if ( h >= 1.0F ) return -1;
			int geology = GetGeology(x, y, h);
			if ( geology == -1 ) return 0;
			return ChipModel.GEOLOGYPARAMS[geology][0];
		}

		/// <summary>
		/// Walks the chips at (x, y) in array order and returns the first geology that applies to
		/// the point, or -1 if none does. Chips whose model passes Check(524288L) use the road
		/// table and its collision line. The other chips use their terrain table, and a chip is
		/// skipped when its geology_ is -1.
		/// </summary>
		public static int GetGeology(float x, float y, float h, bool ignoreRoad = false) {
			if ( h >= 1.0F || apdat_.mapRace_ == null ) return -1;
			MapChip[] chips = apdat_.mapRace_.GetMapChips(x, y);
			if ( chips == null ) return -1;
			for ( int i = 0; i < chips.Length; i++ ) {
				MapChip chip = chips[i];
				ChipModel chipModel = chip.GetModel();
				int geology = chipModel.geology_;
				if ( chipModel.Check(524288L) ) {
					// With ignoreRoad set, the first such chip ends the search with -1, even if a
					// later chip would match.
					if ( ignoreRoad ) return -1;
					int road = apdat_.mapRace_.GetRoad(chipModel.GetSebId(1) % 1000);
					// Roads whose table geology is -1 never match, so the loop moves on to the
					// next chip.
					if ( Map.ROAD_GEOLOGY[road] == -1 ) continue;
					int[] xy = apdat_.GetIsometric(chip.GetXi(), chip.GetYi());
					int[] col = AppData.ROAD_COLLISION[chip.GetFrame() % AppData.ROAD_COLLISION.Length];
					// A null collision row means the whole chip counts. Otherwise the point must
					// lie on the negative side of the row's segment, which is placed at the chip's
					// isometric origin.
					if ( col == null ) {
						geology = Map.ROAD_GEOLOGY[road];
					} else {
						int side = BririlinMath.GetLineSide((int)x, (int)y, xy[0] + col[0], xy[1] + col[1], xy[0] + col[2], xy[1] + col[3]);
						if ( side < 0 ) {
							geology = Map.ROAD_GEOLOGY[road];
						} else continue;
					}
					// Geology 0 is replaced by SCR_HEAP_UP while the entry's weather is 1.
					if ( geology == 0 ) {
						if ( apdat_.mapRace_.entry_ != null && apdat_.mapRace_.entry_.GetWeather() == 1 ) {
							geology = SCR_HEAP_UP;
						}
					}
				} else {
					if ( chipModel.terrainTable_ != null ) {
						int[] xy = apdat_.GetIsometric(chip.GetXi(), chip.GetYi());
						int[] col = AppData.TERRAIN_COLLISION[chipModel.terrainTable_[chip.GetFrame()]];
						if (col != null) {
							int side = BririlinMath.GetLineSide((int)x, (int)y, xy[0] + col[0], xy[1] + col[1], xy[0] + col[2], xy[1] + col[3]);
							// A point on the positive side of the terrain line falls outside this
							// chip.
							if ( side > 0 ) continue;
						}
					}
					
					if ( chipModel.geology_ == -1 ) continue;
				}
				return geology;
			}
			return -1;
		}
		
		public bool CheckDart(bool ignoreRoad = false) {
			// True when the racer's own geology has a nonzero road type but the center line point,
			// taken at height 0, has none (-1 or type 0).
			int geology = GetGeology(ignoreRoad);
			if ( geology != -1 && ChipModel.GEOLOGYPARAMS[geology][0] != 0 ) {
				geology = GetGeology(centerLinePosition_[0], centerLinePosition_[1], 0, ignoreRoad);
				if ( geology == -1 || ChipModel.GEOLOGYPARAMS[geology][0] == 0 ) return true;
			}
			return false;
		}

		public float GetRoadRatio() {
			return GetRoadRatio(x_, y_, GetH());
		}

		public float GetRoadRatio(float x, float y, float h) {
			return GetRoadRatio(GetRoadType(x, y, h));
		}

		public float GetRoadRatio(int roadType) {
			// Road type 0 and above read car stat 22 + roadType, floored at 50 and halved above
			// 100. So 140 gives 120, and 30 gives 50.
			if ( roadType == -1 ) return 100;
			int result = car_.GetSpeck(22 + roadType, true, true);
			if ( result < 50 ) result = 50;
			if ( result > 100 ) result = 100 + (result - 100) / 2;
			result = AppData.ClampMin(result, 1);
			return result;
		}

		public int GetRoadType() {
			return GetRoadType(x_, y_, GetH());
		}

		public int GetGeology(bool ignoreRoad = false) {
			int geology = GetGeology(x_, y_, GetH(), ignoreRoad);
			// With ignoreRoad set, a geology equal to the one at the center line point is reported
			// as -1, so only a geology that differs from the line's shows through.
			if ( ignoreRoad ) {
				int currentGeology = GetGeology(centerLinePosition_[0], centerLinePosition_[1], GetH(), true);
				if ( currentGeology != -1 ) {
					if ( currentGeology == geology ) geology = -1;
				}
			}
			return geology;
		}
		
		public float GetSteeringAngle() {
			return GetSteeringAngle(rapid_);
		}

		public float GetSteeringAngle(float rapid) {
			// Speeds below 1 are raised to 1 so the divide by speed squared cannot blow up the
			// angle.
			if ( rapid < 1.0F ) rapid = 1.0F;
			float steering = GetSteering();
			return GetSteeringAngle(steering, rapid);
		}

		/// <summary>
		/// The angle falls with the square of the speed and is capped at STEERING_ANGLE_MAX.
		/// Steering 9.67 at rapid 5 gives 9.67/25, about 0.39 of the maximum.
		/// </summary>
		public static float GetSteeringAngle(float stairing, float rapid) {
			float st = stairing;
			float speed2 = rapid * rapid;
			if ( speed2 <= 0 ) return STEERING_ANGLE_MAX;
			float answer = (st * STEERING_ANGLE_MAX) / speed2;
			return AppData.ClampMax(answer, STEERING_ANGLE_MAX);
		}

		public float GetBrake() {
			// Base brake is 0.2 at a stat of 100, then scaled by the road ratio percent for the
			// road id reported by the race entry.
			float brake = 0.2F * speck_[SCR_CHINDON] / 100.0F;
			if ( apdat_.mapRace_ != null ) {
				int road = apdat_.mapRace_.entry_.GetRoad();
				float ratio = GetRoadRatio(road);
				brake = (brake * ratio) / 100.0F;
			}
			return brake;
		}
		
		public void ResetCurve() {
			changeLine_ = -1;
		}
		
		public static float CalcRadius(float speed, float stairing) {
			// Turn radius is 57 times the speed divided by the steering angle.
			return 57.0F * speed / GetSteeringAngle(stairing, speed);
		}
		
		/// <summary>
		/// Inverts CalcRadius: the radius is 57*v³/(stairing*MAX), so v is the cube root of
		/// stairing*MAX/a. An infinite or NaN inverse radius returns 100.
		/// </summary>
		public static float CalcSpeed(float radius, float stairing) {
			float a = 57.0F / radius;
			if ( a == 0.0F || JFloat.IsNaN(a) ) return 100;
			return (float) BririlinMath.Cbrt((STEERING_ANGLE_MAX * stairing) / a);
		}
		
		public bool CheckLineReverse() {
			bool line = false;
			// On a corner node, the target section's rotation is used. Otherwise the previous node
			// is used, wrapping round, so target 0 on a 10-node course reads node 9.
			if ( apdat_.mapRace_.course_[targetSection_].GetNodeType() == 1 ) {
				CornerNode curve = (CornerNode) apdat_.mapRace_.course_[targetSection_];
				if ( curve.rotate_ < 0 ) line = true;
			} else {
				CornerNode curve = (CornerNode) apdat_.mapRace_.course_[(targetSection_ - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length];
				if ( curve.rotate_ < 0 ) line = true;
			}
			// A reverse course flips the answer.
			if ( apdat_.mapRace_.CheckReverseCourse() ) line = !line;
			return line;
		}

		public int GetKPH() {
			// rapid_ times 9.8, truncated toward zero.
			return (int) (rapid_ * 9.8F);
		}

		public int GetMaxKPH() {
			return (int) (baseMaxRapid_ * 9.8f);
		}

		public void Destroy() {
			// Stops all motion and freezes the goal and camera targets at the current position.
			// destroyRank_ keeps the rank at this moment.
			destroy_ = true;
			destroyFrame_ = 0;
			rapid_ = 0;
			exVX_ = 0;
			exVY_ = 0;
			vx_ = 0;
			vy_ = 0;
			frame_ = 0;
			changeLine_ = -1;
			destroyRank_ = rank_;
			goalX_ = goalCamX_ = x_;
			goalY_ = goalCamY_ = y_;
			goalFrame_ = 100;
			// Aura type 2 is cancelled by setting it to -1.
			if ( driver_.useAuraType_ == 2 ) driver_.useAuraType_ = -1;
			car_.ChangeState(5);
			apdat_.AddEffectTire((int)x_ - 6, (int)y_, 30 + (int)GetH(), 0, -9, 0, 27);
			apdat_.AddEffectTire((int)x_ + 22, (int)y_, 23 + (int)GetH(), 1, 13, 0, 18);
			apdat_.AddEffectTire((int)x_ - 23, (int)y_, 13 + (int)GetH(), 2, -9, 0, 8);
			apdat_.AddEffectTire((int)x_ + 5, (int)y_, 13 + (int)GetH(), 3, 20, 0, -16);
			// Event 258 fires only once, using the name of the entry picked by save slot 24.
			if ( ! apdat_.CheckAlreadyEvent(258) ) apdat_.ExecEvent(258, MyFormBase.LT(apdat_.entryData_[apdat_.save_.ints[24]].GetName(false)));
			apdat_.AutoSave();
		}

		public void DamageWall(float oldRapid, float newRapid) {
			// Only team 0 takes damage, and never after the goal, a reserved goal or destruction.
			if ( team_ != 0 ) return;
			if ( goal_ ) return;
			if ( goalReserve_ ) return;
			if ( destroy_ ) return;
			float oldSpeed = oldRapid * oldRapid;
			float newSpeed = newRapid * newRapid;
			// The loss is measured in squared speed. Going from 6 to 4 gives 36-16 = 20, so damage
			// is 4000, Damage gets 2000 and analysis gets the full 4000.
			float speedDiff = oldSpeed - newSpeed;
			if ( speedDiff > 0.0F ) {
				int damage = (int) (speedDiff / 5.0F * 1000);
				Damage(damage / 2);
				AddAnalyzeData(damage, 3);
				// hitSeFrame_ is set to 1, so the sound does not play again while it stays
				// nonzero.
				if ( hitSeFrame_ == 0 && speedDiff > 10.0F ) {
					hitSeFrame_ = 1;
					PlaySe(50);
				}
			}
		}

		public void DamageCar(float speedDiff) {
			if ( team_ != 0 ) return;
			if ( goal_ ) return;
			if ( goalReserve_ ) return;
			if ( destroy_ ) return;
			if ( speedDiff > 0.0F ) {
				// Unlike wall hits, this uses the speed loss directly. A loss of 0.5 gives 200
				// damage and passes 100 to Damage.
				int damage = (int) (speedDiff * 0.4F * 1000);
				Damage(damage / 2);
				AddAnalyzeData(damage, 1);
				if ( hitSeFrame_ == 0 && speedDiff > 0.1F ) {
					hitSeFrame_ = 1;
					PlaySe(50);
				}
			}
		}

		public void DamageFrame() {
			if ( team_ != 0 ) return;
			if ( goal_ ) return;
			if ( goalReserve_ ) return;
			if ( destroy_ ) return;
			if ( rapid_ <= 0 ) return;
			int geology = GetGeology();
			int damageRatio = 100;
			int shock = 0;
			if ( geology != -1 ) {
				damageRatio = ChipModel.GEOLOGYPARAMS[geology][3];
				// Column 4 of the geology row becomes the shock code, and a shock of 100 is the
				// only value that can trigger research in AddAnalyzeData.
				shock = ChipModel.GEOLOGYPARAMS[geology][4];
			}
			// Takes the larger of r²/2 and 5r, halves it below rapid 6, then doubles it. At rapid
			// 12 that is 72*2 = 144. At rapid 4 it is 20/2*2 = 20. The result is scaled by the
			// geology's column 3 percent.
			float frameDamage = (rapid_ * rapid_) / 2.0F;
			if ( frameDamage < rapid_ * 5 ) frameDamage = rapid_ * 5;
			if ( rapid_ < 6 ) frameDamage /= 2.0F;
			frameDamage *= 2;
			frameDamage = frameDamage * damageRatio / 100.0F;
			int damage = (int) frameDamage;
			Damage(damage / 2);
			AddAnalyzeData(damage, shock);
		}

		public void Damage(float damage) {
			// Safety races halve the damage. The result is then divided by 6 and taken as a
			// percent of stat 15, so 2000 at stat 100 adds about 333 to damage_.
			if ( apdat_.frmRace_.safetyRace_ ) damage /= 2.0F;
			damage /= 6.0F;
			damage_ += (damage * 100.0F) / speck_[15];
		}

		public void AddAnalyzeData(int damage, int shock) {
			if ( damage > 0 ) {
				// Analysis counts only when the durability left after this hit falls below the
				// lowest level already counted in oldAnalyzeDurability_. This stops one level of
				// wear from counting twice.
				int fixDurability = AppData.ClampMin(car_.durability_ - (damage / 1000), 0);
				if ( fixDurability < oldAnalyzeDurability_ ) {
					int analyzePower = oldAnalyzeDurability_ - fixDurability;
					// The durability drop is expressed per 10000 of car stat 0.
					analyzePower = (analyzePower * 10000) / car_.GetSpeck(0, true, true);
					int fatigue = driver_.GetStatus(4);
					int addRatio = 50;
					int allAdd = 0;
					// Each pass adds Graph.Easing over a window of addRatio fatigue, then removes
					// that window and widens the next by 25 (50, 75, 100...). Higher fatigue
					// therefore adds more in ever wider steps.
					while ( fatigue > 0 ) {
						allAdd += Graph.Easing(0, 100, addRatio, fatigue, 0);
						fatigue -= addRatio;
						addRatio += 25;
					}
					analyzePower += (analyzePower * allAdd) / 100;
					int repair = Graph.Easing(200, 100, car_.GetSpeck(0, true, true), fixDurability, 0);
					analyzePower = (analyzePower * repair) / 100;
					analyzePower = (analyzePower * speck_[SCR_HEAL]) / 100;
					// Both save slots 25 and 27 set cuts the power to 75 percent.
					if ( apdat_.save_.ints[25] != -1 && apdat_.save_.ints[27] != -1 ) {
						analyzePower = (analyzePower * 75) / 100;
					}
					analyzePower = (analyzePower * 350) / 100;
					analyzePower /= 3;
					// analyze_ receives three times the power and car_.analyzeData_ receives twice
					// it.
					analyze_ += (analyzePower * 300) / 100;
					car_.analyzeData_ += analyzePower * 2;
					oldAnalyzeDurability_ = fixDurability;
				}
			}
			
			int scr = GetSkillValue(SkillData.Script.ResearchPoint);
			// Research converts the racer's accumulated analyze_ only on a shock of 100 with a
			// positive ResearchPoint skill. analyze_ is cleared only when points were awarded.
			if ( shock == 100 && scr > 0 ) {
				CarData car = car_.GetData();
				int point = car.GetResearchFromAnalyze(analyze_) * scr / 100;
				if ( point > 0 ) {
					point += Util.Random(2);
					SetFukidashi(6, 60, 0, point);
					apdat_.save_.ints[35] += point;
					analyze_ = 0;
					apdat_.AddResearch(point);
				}
			}
		}

		public int GetGear() {
			// Climbs from gear 1 while rapid_ reaches the gear's change speed in column 1. It
			// stops at the first gear whose threshold is above rapid_, or when the lookup returns
			// NaN.
			int gear = 1;
			while ( true ) {
				float change = GetGearChangeRapid(gear);
				if ( float.IsNaN(change) || rapid_ < change ) return gear;
				gear++;
			}
		}

		public static float GetGearChangeRapid(int gear) {
			// Past the last row there is no threshold, so NaN is returned.
			if ( gear - 1 < GEARTABLE.Length ) return GEARTABLE[gear - 1][1];
			return float.NaN;
		}

		/// <summary>
		/// Indexes GEARTABLE[GetGear() - 1]; GetGear stops at the table's last row, whose change
		/// threshold is NaN.
		/// </summary>
		public float GetGearRevise() {
			return GEARTABLE[GetGear() - 1][0];
		}

		public static float GetGearRevise(int gear) {
			return GEARTABLE[gear - 1][0];
		}

		public data.Character GetDriver() {
			return driver_;
		}

		public bool CheckAura() {
			if ( driver_ != null && driver_.useAuraType_ == 3 ) return true;
			return false;
		}

		public bool CheckAdrenerigicBoost() {
			if ( escapeBoost_ > 0 || adrenergicBoost_ > 0 ) return true;
			return false;
		}

		public bool CheckNitro() {
			return nitroPower_ > 0;
		}

		public bool CheckKers() {
			return useKers_;
		}

		public bool CheckDrift() {
			if ( driftSection_ != -1 ) return true;
			return false;
		}

		public float GetCornerNodeMaxSpeed(int course) {
			// Aura counts only until 5 frames before it expires. Without it, a boost still counts
			// while its counter is between 1 and SCR_HEAP_UP - 1.
			bool aura = CheckAura() && auraFrame_ < GetAuraTime() - 5;
			if ( ! aura ) {
				if ( adrenergicBoost_ > 0 && adrenergicBoost_ < SCR_HEAP_UP ) aura = true;
				if ( escapeBoost_ > 0 && escapeBoost_ < SCR_HEAP_UP ) aura = true;
			}
			return GetCornerNodeMaxSpeed(course, aura, CheckNitro() || CheckDrift(), GetH() >= 1.0F, corneringRevision_, GetAeroLevel());
		}
		
		public float GetCornerNodeMaxSpeed(int course, bool aura, bool nitro, bool fly, int cornering, int aero) {
			float result = GetCornerNodeMaxSpeedList(aura, nitro, fly, cornering, aero)[course];
			// The per-course speed comes from the precomputed cornerNodeMaxSpeed_ table, indexed
			// by aura, nitro, fly, cornering and aero. A positive competeSlow_ scales it by
			// COMPETESLOW_REVISION.
			if ( competeSlow_ > 0 ) result = result * COMPETESLOW_REVISION;
			return result;
		}
		
		public float[] GetCornerNodeMaxSpeedList(bool aura, bool nitro, bool fly, int cornering, int aero) {
			return cornerNodeMaxSpeed_[aura ? 1 : 0][nitro ? 1 : 0][fly ? 1 : 0][cornering][aero];
		}

		public float GetHitRadius() {
			// 12.4 normally, or 10 in sections 0 and 1 or with skill 125. Aura halves it to 6.2 or
			// 5.
			float radius = 12.4F;
			if ( GetThisSection() == 0 ) {
				radius = 10;
			}
			if ( GetThisSection() == 1 ) {
				radius = 10;
			}
			if ( GetSkillValue(apdat_.skillData_[125]) > 0 ) {
				radius = 10;
			}
			if ( CheckAura() ) radius *= 0.5F;
			return radius;
		}

		public void Smooth(java.util.Vector lines) {
			// smooth is never cleared between passes, so after any change all three passes run.
			// The loop ends early only when the first pass changes nothing.
			bool smooth = false;
			for( int roop = 0; roop < 3; roop++ ) {
				// Moves every second point b, lying between a and c, onto one of the two cross
				// points for a and c. The array is edited in place, so the list sees the change.
				// It picks the cross point on b's side of line a–c, or failing that the one in b's
				// map cell, or else the second.
				for( int i = 0; i + 2 < lines.Size(); i += 2 ) {
					int[] a = (int[]) lines.ElementAt(i);
					int[] b = (int[]) lines.ElementAt(i + 1);
					int[] c = (int[]) lines.ElementAt(i + 2);
					int[][] cross = apdat_.GetCrossPoint(a[0], a[1], c[0], c[1]);
					int side = BririlinMath.GetLineSide(b[0], b[1], a[0], a[1], c[0], c[1]);
					if ( side == BririlinMath.GetLineSide(cross[0][0], cross[0][1], a[0], a[1], c[0], c[1]) ) {
						if ( b[0] != cross[0][0] || b[1] != cross[0][1] ) smooth = true;
						b[0] = cross[0][0];
						b[1] = cross[0][1];
					} else if ( side == BririlinMath.GetLineSide(cross[1][0], cross[1][1], a[0], a[1], c[0], c[1]) ) {
						if ( b[0] != cross[1][0] || b[1] != cross[1][1] ) smooth = true;
						b[0] = cross[1][0];
						b[1] = cross[1][1];
					} else {
						int[] baseCell = apdat_.mapFactory_.GetCellLocation(b[0], b[1]);
						int cx = baseCell[0];
						int cy = baseCell[1];
						
						int[] factor = apdat_.mapFactory_.GetCellLocation(cross[0][0], cross[0][1]);
						if ( cx == factor[0] && cy == factor[1] ) {
							if ( b[0] != cross[0][0] || b[1] != cross[0][1] ) smooth = true;
							b[0] = cross[0][0];
							b[1] = cross[0][1];
						} else {
							if ( b[0] != cross[1][0] || b[1] != cross[1][1] ) smooth = true;
							b[0] = cross[1][0];
							b[1] = cross[1][1];
						}
					}
				}
				// Same coordinate
				for( int i = 0; i < lines.Size() - 1; i++ ) {
					int[] a = (int[]) lines.ElementAt(i);
					int[] b = (int[]) lines.ElementAt(i + 1);
					// Removes repeated points, stepping i back so the new neighbour is checked
					// too.
					if ( a[0] == b[0] && a[1] == b[1] ) {
						lines.RemoveElementAt(i);
						i--;
						smooth = true;
					}
				}
				
				// Same direct set
				int[] first = null;
				int[] second = null;
				for( int i = 0; i < lines.Size(); i++ ) {
					int[] third = (int[]) lines.ElementAt(i);
					if ( first == null ) {
						first = third;
					} else if ( second == null ) {
						second = third;
					} else {
						// Drops the middle of three points with equal step vectors, so
						// (0,0),(2,1),(4,2) keeps only the ends. first stays put after a removal,
						// so longer runs collapse fully.
						if ( second[0] - first[0] == third[0] - second[0] && second[1] - first[1] == third[1] - second[1] ) {
							lines.RemoveElementAt(i - 1);
							i--;
							smooth = true;
						} else first = second;
						second = third;
					}
				}
				
				for( int i = 0; i < lines.Size() - 1; i++ ) {
					int[] a = (int[]) lines.ElementAt(i);
					int[] b = (int[]) lines.ElementAt(i + 1);
					int dx = b[0] - a[0];
					int dy = b[1] - a[1];
					// Points within a squared distance of 2 of the previous point are removed.
					if ( dx * dx + dy * dy <= 2 ) {
						lines.RemoveElementAt(i + 1);
						i--;
						smooth = true;
					}
				}
				
				int x = (int)x_;
				int y = (int)y_;
				for ( int i = 0; i < lines.Size(); i++ ) {
					int[] xy = (int[]) lines.ElementAt(i);
					int[] baseCell = apdat_.mapFactory_.GetCellLocation(x, y);
					// Starting from the racer's own position, a point is dropped when its cell has
					// no evade map, the dot product with the next point is negative, and the point
					// lies in the same cell as the current position.
					if ( i + 1 < lines.Size() && ((MapChipF) apdat_.mapFactory_.mapchips_[baseCell[1]][baseCell[0]][0]).GetEvadeMap() == null ) {
						int[] xy2 = (int[]) lines.ElementAt(i + 1);
						int dot = (int)BririlinMath.DotProduct(x, y, xy[0], xy[1], xy2[0], xy2[1]);
						if ( dot < 0 ) {
							int bx = baseCell[0];
							int by = baseCell[1];
							baseCell = apdat_.mapFactory_.GetCellLocation(xy[0], xy[1]);
							if ( bx == baseCell[0] && by == baseCell[1] ) {
								lines.RemoveElementAt(i);
								i--;
								smooth = true;
								continue;
							}
						}
					}
					x = xy[0];
					y = xy[1];
				}
				
				if(!smooth) break;
			}
			
			// A first point equal to the racer's integer position is removed.
			if ( lines.Size() > 0 ) {
				int[] xy = (int[]) lines.FirstElement();
				if ( xy[0] == (int)x_ && xy[1] == (int)y_ ) lines.RemoveElementAt(0);
			}
		}

		public int GetHumanDirect(float vx, float vy) {
			if ( vx != 0 || vy != 0 ) {
				// Skews the velocity by vx + 2vy and vy - vx/2, then picks the larger axis. (1, 0)
				// becomes (1, -0.5) and returns 1. Ties and zero velocity return 0.
				float vx2 = vx + vy * 30.0F / 15.0F;
				float vy2 = vy - vx * 15.0F / 30.0F;
				float ax = vx2 >= 0 ? vx2 : -vx2;
				float by = vy2 >= 0 ? vy2 : -vy2;
				if ( ax > by ) {
					if ( vx2 < 0 ) return 3;
					return 1;
				} else if ( ax < by ) {
					if ( vy2 < 0 ) return 0;
					return 2;
				}
			}
			return 0;
		}

		private void NitroUpdate() {
			// Three states: burning while the switch is on, fading while power is still above 0,
			// and idle otherwise.
			if ( nitroSwitch_ ) {
				int oldNitroAmount = (int)nitroBuffer_;
				// Only whole units crossed by the buffer are taken from the tank. At capacity 90
				// over 45 frames that is 2 per frame, so the boost ends after 45 frames or when
				// the tank runs dry.
				nitroBuffer_ += nitroConsume_;
				int nitroAmount = (int)nitroBuffer_ - oldNitroAmount;
				if ( nitroAmount > 0 ) {
					nitroAmount = AppData.ClampMax(nitroAmount, car_.GetNitroTankCapacity() - oldNitroAmount);
					car_.nitro_ = AppData.ClampMin(car_.nitro_ - nitroAmount, 0);
					if ( car_.nitro_ <= 0 || nitroBuffer_ >= car_.GetNitroTankCapacity() ) {
						NitroBoost(false);
						return;
					}
				}
				nitroFrame_ = (nitroFrame_ + 1) % int.MaxValue;
				nitroPower_ = 100;
				
				// Every fifth frame spawns an effect behind the car, pushed backward by 12 along
				// the car's direction.
				if ( nitroSwitch_ && nitroFrame_ % 5 == 1 ) {
					int frame = GetDirect();
					int[] head = Car.NITROBOOST[frame];
					int x = (int)(x_ + head[0] - AppData.ROTATE8VECTOR[frame][0] * 7);
					int y = (int)(y_ + head[1] - AppData.ROTATE8VECTOR[frame][1] * 7);
					float vx = vx_ + AppData.ROTATE8VECTOR[frame][0] * -12;
					float vy = vy_ + AppData.ROTATE8VECTOR[frame][1] * -12;
					apdat_.AddEffectNitroBoost(x, y, (int)GetH(), vx, vy, 0, GetDirect());
				}
				
				if ( car_.GetData().id_ == 35 ) {
					int pow = Graph.Easing(1, 2, 100, nitroIgnitionPower_, 0);
					int interval = 5;
					int index = -1;
					// index is frame/5 on every fifth frame and -1 on other frames. The shot goes
					// from the sprite marked -11 whose order matches index % pow.
					if ( nitroIgnitionFrame_ % interval == 0 ) index = nitroIgnitionFrame_ / interval;
					if ( index < pow ) {
						float vw = FastMath.Sqrt(oldVX_ * oldVX_ + oldVY_ * oldVY_);
						int angle = GetDirect() * 45 + 45;
						float vx = FastMath.Sin(angle) * 2.0F;
						float vy = -FastMath.Cos(angle) / 1.0F;
						float vh = FastMath.Sqrt(vx * vx + vy * vy);
						vx /= vh;
						vy /= vh;
						float vp = BririlinMath.DotProduct(vx, vy, oldVX_ / vw * rapid_, oldVY_ / vw * rapid_);
						int offset = BSMOKE_RATIO;
						int h = SCR_CONSTRUCTION;
						int x = 0;
						int y = 0;
						int nextIndex = 0;
						foreach ( int[] shot in car_.GetSeb().GetSprites(GetDirect()) ) {
							if ( shot[1] == -11 ) {
								if ( index % pow == nextIndex ) {
									if ( pow / 2 > 0 && index % (pow / 2) == 1 ) h = 7;
									x = shot[6];
									y = shot[7] + h;
									apdat_.frmRace_.ShotBullet(team_, x_ + x + vx * offset, y_ + y + vy * offset, h, GetDirect(), vp + 10);
									if ( shots_ == null || shots_.Length != pow ) {
										shots_ = new int[pow];
										Util.ArrayInit(shots_, -1);
									}
									shots_[nextIndex] = 0;
									PlaySe(75);
									// The final index clears shooting_.
									if ( index == pow - 1 ) shooting_ = false;
									break;
								}
								nextIndex++;
							}
						}
					}
				}
				nitroIgnitionFrame_++;
			} else if ( nitroPower_ > 0 ) {
				nitroFrame_ = (nitroFrame_ + 1) % int.MaxValue;
				// Power eases from 100 to 0 over the fade length. At 0, the line offsets return to
				// their base values and the straight route is rebuilt.
				nitroPower_ = Graph.Easing(100, 0, nitroResidualLength_, nitroResidualFrame_, 0);
				nitroResidualFrame_++;
				if ( nitroPower_ <= 0 ) {
					targetSectionInLine_ = targetSectionInLineBase_;
					targetSectionOutLine_ = targetSectionOutLineBase_;
					RemakeRouteInStraight();
				}
			} else {
				nitroFrame_ = 0;
				nitroPower_ = 0;
				nitroBoostRotate_ = 0;
				nitroBoostDir_ = -1;
			}
			if ( tackleSlowWait_ > 0 ) tackleSlowWait_--;
			
			if ( nitroPower_ > 0 ) {
				int dir = GetDirect();
				// On a direction change, the rotation snaps to the previous direction's angle.
				// While the direction holds, it is set to toAngle minus three quarters of the
				// circular difference, easing toward the target each frame.
				if ( nitroBoostDir_ != dir ) {
					if ( nitroBoostDir_ == -1 ) nitroBoostDir_ = dir;
					int toAngle = (int) BririlinMath.VecToAngle(AppData.ROTATE8VECTOR[nitroBoostDir_][0], -AppData.ROTATE8VECTOR[nitroBoostDir_][1]) - 180;
					nitroBoostRotate_ = toAngle;
				} else {
					int toAngle = (int) BririlinMath.VecToAngle(AppData.ROTATE8VECTOR[nitroBoostDir_][0], -AppData.ROTATE8VECTOR[nitroBoostDir_][1]) - 180;
					float diff = Util.GetCircularDifference(nitroBoostRotate_, toAngle, 360);
					nitroBoostRotate_ = toAngle - diff;
					nitroBoostRotate_ += diff / 4;
				}
				nitroBoostDir_ = dir;
			}
			if ( car_.GetData().Check(512L) ) {
				// For cars whose data passes Check(512L), height rises toward BSMOKE_RATIO by a
				// tenth of the gap, at most 0.5 per frame, at speed 10 on the ground or 8 when
				// raised. Otherwise it sinks by a twentieth, at most 0.25 per frame.
				if ( (rapid_ >= 10 && h_ <= 1) || (rapid_ >= 8 && h_ > 1) ) {
					int maxSmokeHeight = BSMOKE_RATIO;
					if ( h_ < maxSmokeHeight ) {
						h_ += AppData.ClampMax((maxSmokeHeight - h_) / 10, 0.5F);
					}
				} else {
					if ( h_ > 0 ) {
						h_ += AppData.ClampMin((0 - h_) / 20, -0.25F);
					}
				}
			} else if ( car_.GetData().boostType_ == 0 ) {
				if ( nitroSwitch_ ) {
					int maxSmokeHeight = BSMOKE_RATIO;
					if ( h_ < maxSmokeHeight ) {
						h_ += AppData.ClampMax((maxSmokeHeight - h_) / 5, 2);
					}
				} else {
					if ( h_ > 0 ) {
						h_ += AppData.ClampMin((0 - h_) / 5, -2);
					}
				}
			}
		}

		public void NitroBoost(bool on) {
			if ( on ) {
				// Does nothing with an empty tank or when already burning.
				if ( car_.nitro_ <= 0 ) return;
				if ( nitroSwitch_ ) return;
				float konsumeTime = 45.0F;
				// The 45-frame burn is lengthened by stat 19 percent, so a stat of 20 gives 54
				// frames.
				konsumeTime += konsumeTime * speck_[19] / 100.0F;
				nitroSwitch_ = true;
				nitroBuffer_ = 0;
				nitroConsume_ = car_.GetNitroTankCapacity() / konsumeTime;
				nitroFrame_ = 0;
				nitroPower_ = 100;
				nitroIgnitionFrame_ = 0;
				nitroIgnitionPower_ = Graph.Easing(0, 100, car_.GetNitroTankCapacity(), car_.nitro_, 0);
				nitroResidualLength_ = 0;
				nitroResidualFrame_ = 0;
				if ( car_.GetData().id_ == 35 ) shooting_ = true;
				// The line offsets move two thirds of the base's gap to 50. A base of 20 adds 20.
				targetSectionInLine_ += (50 - targetSectionInLineBase_) * 100 / 150;
				targetSectionOutLine_ += (50 - targetSectionOutLineBase_) * 100 / 150;
				if ( apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1 ) {
					drift_ = true;
					RemakeRouteInCorner();
				} else {
					RemakeRouteInStraight();
				}
				float nitroSpeedlimit = AppData.ClampMax(11.0F, GetMaxRapid());
				// A speed floor of min(11, max speed) is passed through Graph.Easing with the tank
				// capacity and the current nitro, and rapid_ is raised to it if lower.
				nitroSpeedlimit = Graph.Easing(0, nitroSpeedlimit, (float)car_.GetNitroTankCapacity(), (float)car_.nitro_, 0);
				if ( rapid_ < nitroSpeedlimit ) rapid_ = nitroSpeedlimit;
				PlaySe(57);
				Vibrator(100);
				if ( car_.GetData().id_ == 53 ) apdat_.frmRace_.MakeCow(this);
			} else {
				if ( ! nitroSwitch_ ) return;
				nitroSwitch_ = false;
				// The fade lasts a sixth of the frames burned, so 45 frames gives 7.
				nitroResidualLength_ = nitroIgnitionFrame_ / 6;
				nitroResidualFrame_ = 0;
				if ( team_ == 0 ) apdat_.AutoSave();
			}
		}

		public void UseUserBrake(bool on) {
			userBrake_ = on;
			if ( on ) {
				apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0);
				checkBrake_ = true;
			}
		}

		public void UseKers(bool on) {
			useKers_ = on;
		}

		public int GetNitroSteering() {
			int n = 500;
			return n;
		}

		public int GetAuraAccell() {
			int a = 1000;
			// The SubBoost skill adds its percent, so 20 turns 1000 into 1200.
			a += a * car_.GetSkillValue(SkillData.Script.SubBoost) / 100;
			return a;
		}

		public int GetAuraSpeed() {
			int a = 150;
			a += a * car_.GetSkillValue(SkillData.Script.SubBoost) / 100;
			return a;
		}

		public int GetAuraTime() {
			if ( driver_.useAuraLevel_ == -1 ) return 0;
			int t = data.Character.AURAPARAM[driver_.useAuraLevel_][5];
			// The aura table's column 5 is lengthened by the same stat 19 percent as the nitro
			// burn.
			t += t * speck_[19] / 100;
			return t;
		}

		public float GetNitroAccell() {
			float a = 4.0F;
			a += a * car_.GetSkillValue(SkillData.Script.SubBoost) / 100.0F;
			return a;
		}

		public float GetNitroSpeed() {
			float s = 2.5F;
			s += s * car_.GetSkillValue(SkillData.Script.SubBoost) / 100.0F;
			return s;
		}
	}
}
