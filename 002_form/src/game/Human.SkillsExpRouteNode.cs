/*
 * Part of the racer class that covers several jobs. It turns a facing angle into one of eight
 * direction indices. It adds up skill bonuses from the driver and the car. It spawns terrain
 * splash effects behind a moving racer and buffers fractional energy into the car's stored amount.
 * It awards race experience in steps as events happen. It keeps a short ring buffer of recent
 * positions to spot a racer that keeps circling in place. Height comes from GetH, which adds h_
 * and jump_, and the height thresholds used here (1 and 20) are compared against that sum.
 */
namespace game
{
	using System;
	using bririlin.unity;
	using java.util;
	using java.io;

	using bririlin.unity.ui;
	using bririlin.unity.graph;
	
	public partial class Human : dalviren.bsp.IBspObject
	{
		/// <summary>
		/// Only stores the value; the equality check makes a repeated call a no-op.
		/// </summary>
		public void ChangeCorneringRevision(int cornering)
		{
			if (corneringRevision_ == cornering)
			{
				return;
			}
			corneringRevision_ = cornering;
		}

		public int GetDirect()
		{
			// NaN means "no angle override", so the stored dir_ is used unless one of the cases
			// below sets r.
			float r = float.NaN;
			
			if (drift_ && GetH() <= 1f)
			{
				// On a section whose node type is 1 (read as a corner), the drift angle is rebuilt
				// from rotate_ and pushed STARTDASH_LENGTH further in the turn direction of the
				// corner's rotate_ sign; elsewhere the last driftRotate_ is kept.
				if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1)
				{
					game.map.CornerNode cnr = (game.map.CornerNode) apdat_.mapRace_.course_[GetThisSection()];

					int rotDelay = 0;

					if (cnr.rotate_ > 0) //時計回り
					{
						rotDelay = STARTDASH_LENGTH; //回りきれない分回ってる
					}
					else
					{
						rotDelay = -STARTDASH_LENGTH;
					}

					driftRotate_ = (int)rotate_ + rotDelay;

					r = driftRotate_;
				}
				else
				{
					r = driftRotate_;
				}
			}

			// Shooting drops any drift angle, but a pending driftDelay_ below still sets one.
			if (shooting_)
			{
				r = float.NaN;
			}

			if (driftDelay_ > 0)
			{
				// Once driftDelay_ falls under 3, driftRotate_ eases a tenth of the way toward
				// rotate_ on each call (rotate_ 50, driftRotate_ 30 gives 32), after first
				// snapping to rotate_ if the gap is 90 or more.
				if (driftDelay_ < 3)
				{
					if (Math.Abs(rotate_ - driftRotate_) >= 90)
					{
						driftRotate_ = rotate_;
					}
					driftRotate_ += ((rotate_ - driftRotate_))/10f;
				}

				r = driftRotate_;
			}

			int direct = dir_;

			if (float.IsNaN(r) == false)
			{
				// Normalises r into 0..360 and rounds to the nearest 45-degree sector: 100 gives
				// (122/45)%8 = 2, -30 becomes 330 and gives 7, 340 gives 362/45 = 8, which wraps
				// to 0.
				for(; r < 0; r += 360){}
				r %= 360;
				direct = ((int)(r + 22f) / 45) % 8;
			}
			
			// めくれた
			if (blow_ > 0 && blowSpin_) direct = (direct + blow_) % 8;
			
			// When the racer is blown and spinning, blow_ steps were added around the eight
			// directions before this return, so direct 6 with blow_ 3 gives 1.
			return direct;
		}

		// カーリザルト用
		public int GetSkillValue(data.SkillData skill)
		{
			// Car-result view: 0 without a driver, otherwise the driver's own value with the flag
			// false.
			data.Character d = GetDriver();
			
			if (d == null)
			{
				return 0;
			}
			
			return d.GetSkillValue(skill, false);
		}

		// パーツ用
		public int GetSkillValue(data.SkillData.Script script)
		{
			// Starts from a base of 100 and folds in the driver value (flag true) and the car
			// value through SkillData.AddValue, then returns only the part above the base, so no
			// driver and no car gives 0.
			if (script == data.SkillData.Script.None) return 0;
			
			data.Character d = GetDriver();
			int value = 100;
			
			if (d != null)
			{
				value = data.SkillData.AddValue(script, value, d.GetSkillValue(script, true));
			}
			
			if (car_ != null)
			{
				value = data.SkillData.AddValue(script, value, car_.GetSkillValue(script));
			}
			
			return value - 100;
		}
		
		public int GetSkillValue(data.PartsData parts)
		{
			// Looks up the skill script for the part's type in PARTS_SCRIPT.
			return GetSkillValue(data.PartsTypeData.PARTS_SCRIPT[parts.type_]);
		}
		
		public bool IsSkyCollision()
		{
			return GetH() >= 20f;
		}
		
		public void AddGeologySplash(int geology)
		{
			// Faster racers use a shorter splash period cnt. Splashes alternate sides: the left
			// side at frames where geoFrame_ % cnt is 0, the right side where it equals w. For
			// example, rapid_ 5 gives cnt 6 and w 2, so splashes come at frames 0, 2, 6, 8 and so
			// on. A rapid_ of exactly 1 passes this check but fails the rapid_ > 1 test below, so
			// it spawns nothing.
			if (rapid_ < 1)
			{
				return;
			}

			// たて範囲
			int cnt = 8;
			if (rapid_ > 12)
			{
				cnt = 2;
			}
			else if (rapid_ > 9)
			{
				cnt = 3;
			}
			else if (rapid_ > 6)
			{
				cnt = 4;
			}
			else if (rapid_ > 3)
			{
				cnt = 6;
			}

			int w = main.AppData.ClampMin((cnt-1)/2, 1);

			if (rapid_ > 1)
			{
				if (geoFrame_ == 0 || geoFrame_ % cnt == 0 || geoFrame_ % cnt == w)
				{
					// The splash point sits 13 units opposite the facing vector and 6 units to
					// either side along the vector two entries on from dir_.
					float fx = -main.AppData.ROTATE8VECTOR[dir_][0];
					float fy = -main.AppData.ROTATE8VECTOR[dir_][1];
					
					float rx = main.AppData.ROTATE8VECTOR[(dir_ + 2) % main.AppData.ROTATE8VECTOR.Length][0];
					float ry = main.AppData.ROTATE8VECTOR[(dir_ + 2) % main.AppData.ROTATE8VECTOR.Length][1];
					
					int right = 0;
					if (geoFrame_ % cnt == w) right = 1;
					
					float px = x_;
					float py = y_;
					
					float pushHead = 13;
					float pushSide = 6;
					
					px += (right * 2 - 1) * rx * pushSide;
					py += (right * 2 - 1) * ry * pushSide;
					
					AddGeologySplash(geology, px + fx * pushHead, py + fy * pushHead);
				}
			}
		}

		public void AddGeologySplash(int geology,float x, float y)
		{
			// Each geology code picks one effect. Codes 6 and 10 both give water, with different
			// last arguments. Codes 1 and 2 share the earth effect. Any other code spawns nothing.
			// Coordinates are truncated to int.
			if (geology == 6)
			{
				apdat_.AddEffectSplashWater((int) x, (int) y, 0);
			}
			else if (geology == 10)
			{
				apdat_.AddEffectSplashWater((int)x, (int)y, 3);
			} else if (geology == 7)
			{
				apdat_.AddEffectSplashMagam((int) x, (int) y);
			}
			else if (geology == 1
				||geology == 2)
			{
				apdat_.AddEffectSplashEarth((int) x, (int) y);
			}
			else if (geology == 3)
			{
				apdat_.AddEffectSplashSand((int) x, (int) y);
			}
			else if (geology == 5)
			{
				apdat_.AddEffectSplashIce((int) x, (int) y);
			}
			else if (geology == 4)
			{
				apdat_.AddEffectSplashSnow((int) x, (int) y);
			}
			else if (geology == 8)
			{
				apdat_.AddEffectSplashRanch((int) x, (int) y);
			}
			else if (geology == 9)
			{
				apdat_.AddEffectSplashSandGrain((int) x, (int) y);
			}
		}
		
		public void SetBrakeLamp()
		{
			// Restarting brakeLampFrame_ lets a repeated brake restart the lamp timing.
			brakeLamp_ = true;
			brakeLampFrame_ = 0;
		}
		
		private float AdjustLineMoveSpeed(float speed)
		{
			
			// Only the first matching case applies. Aura or a tackle target multiplies by 4, and a
			// dart multiplies by 2. Otherwise low rapid_ slows the move: below 4 divides by 4,
			// below 6 by 3, below 8 by 2, and 8 or more leaves it unchanged. For example, speed 12
			// with rapid_ 5 gives 4.
			if (CheckAura())
			{
				speed *= 4;
			}
    		else if (tackleCar_ != null)
    		{
				speed *= 4;
			} else if (CheckDart(true))
			{
				speed *= 2;
			}
			else if (rapid_ < 4)
			{
				speed /= 4;
			}
			else if (rapid_ < 6)
			{
				speed /= 3;
			}
			else if (rapid_ < 8)
			{
				speed /= 2;
			}
			
			return speed;
		}
		
		public game.map.Building GetConstructionSite()
		{
			// Returns the building for the first script entry with code SCR_CONSTRUCTION, reading
			// the chip at row script[2] and column script[1]; null when no entry has that code.
			for (int i = 0; i < script_.Size(); i++)
			{
				int[] script = (int[]) script_.ElementAt(i);

				if (script[0] == SCR_CONSTRUCTION)
				{
					return ((game.map.MapChipF) apdat_.mapFactory_.mapchips_[script[2]][script[1]][0]).GetBuilding();
				}
			}
			return null;
		}
		
		public void AddKers(float v)
		{
			// Fractions build up in kersBuffer_ and only whole units move into car_.kers_, capped
			// at the car's capacity. For example, buffer 0.4 plus 0.9 is 1.3, so 1 unit moves and
			// 0.3 stays. Units cut off by the cap are still taken from the buffer.
			kersBuffer_ += v;
			int kers = (int) kersBuffer_;
			
			if (kers > 0)
			{
				car_.kers_ = main.AppData.ClampMax(car_.kers_ + kers, car_.GetKersCapacity());
				kersBuffer_ -= kers;
			}
		}
		
		public void SubKers(float v)
		{
			// Mirror of AddKers. The int cast truncates toward zero, so buffer 0.3 minus 0.8 gives
			// -0.5 and nothing is taken. A further 0.7 reaches -1.2, which removes one unit (kept
			// at or above 0) and leaves -0.2.
			kersBuffer_ -= v;
			int kers = (int) kersBuffer_;
			
			if (kers < 0)
			{
				car_.kers_ = main.AppData.ClampMin(car_.kers_ + kers, 0);
				kersBuffer_ -= kers;
			}
		}

		public int GetPopHeadOffset()
		{
			// Type 4 uses a fixed -24. Type 0 lifts by 4 only while its character's energy is
			// below the maximum. Other types use the car data's fukiHeight_, or 0 without a car.
			if (type_ == 4)
			{
				return -24;
			}
			else if (type_ == 0)
			{
				data.Character c = GetCharacter();
				if (c != null && c.energy_ < c.GetEnergyMax())
				{
					return -4;
				}
				return 0;
			}
			else
			{
				if (car_ != null)
				{
					return -car_.GetData().fukiHeight_;
				}
				return 0;
			}
		}
		
		public void AddAttention(int up)
		{
			attentionAdd_ += up;
			// Starts the counter only when it is idle, so extra points join a count already
			// running instead of restarting it.
			if (attentionFrame_ <= 0) attentionFrame_ = 1;
		}

		public enum AcquireExpType
		{
			Overtake,
			Cornering,
			HitCar,
			HitObject,
			LastSpurt,
		}
		
		public void AddAcquireExpValue(AcquireExpType type, params int[] args)
		{
			// Only team 0 racers that have neither finished nor been destroyed earn experience.
			if (team_ != 0 || goal_ || destroy_)
			{
				return;
			}

			bool addExp = true;
			int v = 0;

			if (type == Human.AcquireExpType.Cornering)
			{
				int rot = args[0];
				
				// The chance of a 4 + Random(3) reward comes from easing the turn amount. A random
				// third of calls are then held back, but at most 3 in a row, since the fail
				// counter resets once a call goes through.
				int rate = Graph.Easing(100, 0, 150, rot-100, 30);
				if (main.Util.Random(100) < rate)
				{
					v = 4 + main.Util.Random(3);
				}
				if (acquireCornerFailed_ < 3 && main.Util.Random(3) == 0)
				{
					addExp = false;
					
					acquireCornerFailed_++;
				}
				else
				{
					acquireCornerFailed_ = 0;
				}
			}
			else if (type == AcquireExpType.Overtake)
			{
				int target = args[0];
				Human t = apdat_.mapRace_.racers_[target];
				
				// The base value eases with the overtaken racer's rank and halves for every
				// earlier overtake of the same racer, for example 8, 4, 2. Only repeats can be
				// randomly held back.
				v = Graph.Easing(10, 5, apdat_.mapRace_.racers_.Count-2, t.rank_, 0);
				
				for (int i = 0; i < acquireExpCount_[target][0]; i++)
				{
					v = v * 100 / 200;
				}
				acquireExpCount_[target][0]++;
				
				if (main.Util.Random(3) == 0 && acquireExpCount_[target][0] > 1)
				{
					addExp = false;
				}
			}
			else if (type == AcquireExpType.HitCar)
			{
				// Each earlier hit cuts 500 by 25% before dividing by 100, so successive hits give
				// 5, 3, 2, 2, 1, 1, 0.
				v = 500;
				for (int i = 0; i < acquireExpHitCarCount_; i++)
				{
					v = v * (100 - 25) / 100;
				}
				acquireExpHitCarCount_++;
				acquireExpHitCarWait_ = 200;
				v /= 100;
			}
			else if (type == AcquireExpType.HitObject)
			{
				v = 500;
				for (int i = 0; i < acquireExpHitObjCount_; i++)
				{
					v = v * (100 - 25) / 100;
				}
				acquireExpHitObjCount_++;
				acquireExpHitObjWait_ = 200;
				v /= 100;
			}
			else if (type == AcquireExpType.LastSpurt)
			{
				// Last spurt earns half the rank ratio and skips the per-lap damping below.
				int max = data.EntryData.GetRankExpRatio(rank_);
				v = max / 2;
			}
			
			if (type != AcquireExpType.LastSpurt)
			{
				// Each lap beyond the first cuts 25%, so with 3 laps a value of 5 becomes 3 and
				// then 2.
				for (int i = 1; i < apdat_.mapRace_.laps_; i++)
				{
					v = v * (100 - 25) / 100;
				}
			}
			// The raw value is banked even when this call is held back, so a later call awards it.
			acquireExpValue_ += v;
			
			if (!addExp)
			{
				return;
			}
			
			// Converts the whole banked value and awards only the rise since acquireExpLast_, so
			// each point is awarded once however the calls split.
			v = GetAcquireExpFromValue(acquireExpValue_) - acquireExpLast_;
			
			if (v > 0)
			{
				acquireExpAdd_ += v;
				acquireExpLast_ += v;
				// A fresh display cycle is started only when none is running; otherwise the gain
				// joins the running one.
				if (acquireExpFrame_ <= 0)
				{
					acquireExp_ = 0;
					acquireExpFrame_ = 1;
				}

				PlaySe(68);
			}
		}
		
		/// <summary>
		/// Above 100 the ratio counts at half rate, and above 200 at half of that again: 300
		/// becomes 200, and 500 becomes 300 and then 250. The base comes from the entry chosen by
		/// save_.ints[24] plus the character's GetExpInt, then the Experience skill percent, then a
		/// compounding bonus for each part with feature_ 2. A mechanic gets half.
		/// </summary>
		public int GetAcquireExpFromValue(int ratio, data.Character mechanic = null)
		{
			data.EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
			
			if (ratio > 100)
			{
				ratio = 100 + (ratio - 100) / 2;
			}

			if (ratio > 200)
			{
				ratio = 200 + (ratio - 200) / 2;
			}

			data.Character target = (mechanic != null) ? mechanic : driver_;
			int nextExp = entry.GetExperience();
			int output = nextExp + target.GetExpInt(nextExp);
			
			if (mechanic != null)
			{
				// GetSkillValue(script) reads driver_, so the mechanic is swapped in and driver_
				// is restored at once; the car's share is still added.
				data.Character temp = driver_;
				driver_ = mechanic;
				output += output * GetSkillValue(data.SkillData.Script.Experience) / 100;
				driver_ = temp;
			}
			else
			{
				output += output * GetSkillValue(data.SkillData.Script.Experience) / 100;
			}
			
			for (int i = 0; i < car_.parts_.Length; i++)
			{
				Parts parts = car_.parts_[i];
				if (parts != null && parts.feature_ == 2)
				{
					output += output * apdat_.partsFeatureData_[2].value_ / 100; //経験増加量Up
				}
			}
			
			if (mechanic != null) output /= 2;
			
			return output * ratio / 100;
		}
		
		public void SetBspKey(dalviren.bsp.BspKey key)
		{
			bspKey_ = key;
		}
		
		public dalviren.bsp.BspKey GetBspKey()
		{
			return bspKey_;
		}

		/// <summary>
		/// The rect of the sprite drawn now (GetBoundingRect); false while nothing is drawn.
		/// </summary>
		public bool GetBspRect(out UnityEngine.Rect rect)
		{
			int[] r = GetBoundingRect();
			if (r == null)
			{
				rect = default(UnityEngine.Rect);
				return false;
			}
			// The bounding array is taken as x, y, width, height.
			rect = new UnityEngine.Rect(r[0], r[1], r[2], r[3]);
			return true;
		}

		public float GetTotalLapsDistance()
		{
			return apdat_.mapRace_.GetTotalLapsDistance();
		}
		
		const int ONESTEP_MOVE_FRAMES_POW = 1125;
		public static float ONESTEP_MOVE_FRAMES = bririlin.unity.m3d4.util3d.FastMath.Sqrt(ONESTEP_MOVE_FRAMES_POW) / 2.23f;
		
		public int GetAeroLevel()
		{
			// Car ids 60 and 85 always report 1, even in the air. Any other car needs speck_[18]
			// above 0, a height under 1 and rapid_ of at least 12.
			if (car_ != null)
			{
				if (car_.GetData().id_ == 60 || car_.GetData().id_ == 85)
				{
					return 1;
				}
			}
			
			if (speck_[18] <= 0 || GetH() >= 1f)
			{
				return 0;
			}
			
			if (rapid_ < 12f)
			{
				return 0;
			}
			
			return 1;
		}

		void PlaySe(int se)
		{
			apdat_.frmRace_.PlaySe(se, this);
		}
		
		void Vibrator(long ms)
		{
			apdat_.frmRace_.Vibrator(ms, this);
		}
		
		public Human GetChindonTrack()
		{
			// A racer whose chindonNumber_ is 0 has no track and gets null. Otherwise this returns
			// the first member of humans_[4] whose number is 0, or null if none.
			if (chindonNumber_ == 0) return null;
			
			for (int col = 0; col < apdat_.humans_[4].Size(); col++)
			{
				Human hum = (Human)apdat_.humans_[4].ElementAt(col);
				if (hum.chindonNumber_ == 0) return hum;
			}
			
			return null;
		}
		
		/// <summary>
		/// Copies only the listed fields. Each script entry is cloned, so changing the copy's
		/// script arrays leaves src untouched.
		/// </summary>
		public void Copy(Human src)
		{
			type_ = src.type_;
			characterIndex_ = src.characterIndex_;
			x_ = src.x_;
			y_ = src.y_;
			dir_ = src.dir_;
			state_ = src.state_;
			script_ = new Vector();
			for (int i = 0; i < src.script_.Size(); i++)
			{
				int[] org = (int[]) src.script_.ElementAt(i);
				int[] newOne = new int[org.Length];
				Array.Copy(org, newOne, org.Length);
				script_.Add(newOne);
			}
			chindonNumber_ = src.chindonNumber_;
			chindonFootPrint_ = src.chindonFootPrint_;
			trackOffset_ = src.trackOffset_;
			chindonReadCnt_ = src.chindonReadCnt_;
			chindonPlayCnt_ = src.chindonPlayCnt_;
			chindonTalkCnt_ = src.chindonTalkCnt_;
			chindonCmEnd_ = src.chindonCmEnd_;
			chindonEnter_ = src.chindonEnter_;
		}
		
		const int POSITION_CHECK_SIZE = 60;
		
		public void AddCheckPosition()
		{
			// The 60-slot buffer is allocated on first use. The index wraps around, and the count
			// stops growing at 60.
			if (positionCheckList_ == null)
			{
				positionCheckList_ = JTool.MakeArray<float[][]>(POSITION_CHECK_SIZE, 2);
				positionCheckIndex_ = 0;
				positionCheckListNum_ = 0;
			}
			
			positionCheckList_[positionCheckIndex_][0] = x_;
			positionCheckList_[positionCheckIndex_][1] = y_;
			if (positionCheckListNum_ < positionCheckList_.Length) positionCheckListNum_++;
			positionCheckIndex_ = (positionCheckIndex_ + 1) % positionCheckList_.Length;
		}
		
		public void ResetCheckPosition()
		{
			// Keeps the array and only restarts the count, so old samples are ignored until they
			// are overwritten.
			positionCheckIndex_ = 0;
			positionCheckListNum_ = 0;
		}
		
		/// <summary>
		/// Needs all 60 samples, and every one must lie within 10 units (squared 100) of the
		/// current position.
		/// </summary>
		public bool CheckIrregularPosition()
		{
			if (positionCheckList_ == null || positionCheckListNum_ <= 0) return false;
			if (positionCheckListNum_ < positionCheckList_.Length) return false;
			
			if (goal_ || destroy_) return false;

			for (int j = positionCheckListNum_; j >= 1; j--)
			{
				int i = (positionCheckIndex_ - j + positionCheckList_.Length) % positionCheckList_.Length;
				
				float dx = x_ - positionCheckList_[i][0];
				float dy = y_ - positionCheckList_[i][1];
				
				float ds = dx * dx + dy * dy;
				if (ds > 100) return false;
			}
			
			float close = float.NaN;
			// Walks from the oldest sample in steps of 10. It returns true when any later sample
			// is farther from the current spot than the oldest one.
			for (int j = positionCheckListNum_; j >= 1; j -= 10)
			{
				int i = (positionCheckIndex_ - j + positionCheckList_.Length) % positionCheckList_.Length;
				
				float dx = x_ - positionCheckList_[i][0];
				float dy = y_ - positionCheckList_[i][1];
				float ds = dx * dx + dy * dy;
				
				if (float.IsNaN(close))
				{
					close = ds;
				}
				else
				{
					
					if (close < ds)
					{
						return true;
					}
				}
			}
			
			return false;
		}

		public bool IsRocketHeadButt()
		{
			if (car_ == null) return false;
			
			data.CarData carData = car_.GetData();
			// A feature_ of 78 always counts; car id 51 counts only while its nitro is active.
			if (carData.feature_ == 78) return true;
			
			if (carData.id_ == 51 && CheckNitro()) return true; //バルカム
			
			return false;
		}
		
		public static float[][] GEARTABLE = new float[][]
		{
			new float[]{0.6f, 3f},
			new float[]{0.3f, 5f},
			new float[]{0.08f, 7f},
			new float[]{0.015f, 10f},
			new float[]{0.01f, 13f},
			new float[]{0.008f, 16f},
			new float[]{0.006f, 19f},
			new float[]{0.004f, 22f},
			new float[]{0.002f, float.NaN},
		};
		
		static byte[] IGNRBGN = new byte[]{(byte)'I',(byte)'G',(byte)'N',(byte)'R',(byte)'B',(byte)'G',(byte)'N'};
		static byte[] IGNREND = new byte[]{(byte)'I',(byte)'G',(byte)'N',(byte)'R',(byte)'E',(byte)'N',(byte)'D'};
		
		public float GetH()
		{
			return h_ + jump_;
		}
		
		public bool IsTransform()
		{
			if (car_ == null) return false;
			
			data.CarData a = car_.GetData();
			
			// Needs both flag bit 8192 on the car data and active nitro.
			if (a.Check(8192L) && CheckNitro()) return true;
			
			return false;
		}
		
		/// <summary>
		/// One route point, with flag_ as a bitmask of the FLAG_ constants. Check is true if any
		/// bit of the mask is set, so Check(FLAG_MOVE | FLAG_SPEED) passes when either one is set.
		/// circleCenter_ and posture_ stay null until assigned.
		/// </summary>
		public class RaceRouteNode
		{
			public const int FLAG_MOVE = 0x0001;
			public const int FLAG_SPEED = 0x0002;
			public const int FLAG_SECTION = 0x0004;
			public const int FLAG_CIRCLE = 0x0008;
			public const int FLAG_ROTATE = 0x0010;
			public const int FLAG_CURVE = 0x0020;
			public const int FLAG_LINEMOVE = 0x0040;
			public const int FLAG_BRAKE = 0x0080;
			public const int FLAG_DRIFT = 0x100;
			
			public float[] pos_ = new float[2];
			public float[] vec_ = new float[2];
			public float speed_;
			public int flag_;
			public int cornerSection_ = -1;
			
			public float cornerRadius_;//角度
			public float cornerSteering_; //角度
			
			public float circleRadius_; //カーブ半径
			public float[] circleCenter_;//カーブ中心部座標
			public int circleDirect_; //カーブ回転方向
			
			public float targetRot_; //移動目標の角度。ドリフトとかで変わった角度目指すのに使う。
			
			public int remakeRouteWait_;
			
			public float[] posture_; //行き先の方向　接線
			public float line_; //目的地Node番目
			
			public bool Check(int bit)
			{
				return ((flag_ & bit) != 0);
			}
		}
	}
}
