/*
 * Advances one Human by one frame. The Human acts as a walker, a race car, a carpenter or a
 * chindon member according to type_, and all of them share the static Human.apdat_ for map, race
 * and effect state. Update ticks the timers, runs Script(), and in a race it drives a type 1 racer
 * through UpdateMove, then through the boost, wind and side-by-side logic. It returns false on
 * several early exits. UpdateMove applies vx_/vy_, picks one of 8 directions, spawns smoke and
 * then clears the velocity, so velocity has to be set again before each call. UpdateBreak slows a
 * car outside a race when a moving human lies ahead, and CheckNode tests which side of a race
 * route node a point is on.
 */
using System;
using UnityEngine;
using java.util;
using java.lang;
using dalviren;
using dalviren.bsp;
using game.map;
using form;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using main;
using game;
using data;

namespace game {
	public partial class Human : IBspObject {
		public bool Update(int index) {
			
			//=====create,local
			this.overwriteSeb_ = -1;
			
			// Post-decrement means the check sees the old delay. With fukidashiDelay_ at 2 the
			// speech timer starts on the third frame, and it clears fukidashiNo_ after
			// fukidashiTimeMax_ ticks.
			if(this.GetFukidashi() != -1) {
				if(this.fukidashiDelay_-- <= 0) {
					if(++this.fukidashiTime_ >= this.fukidashiTimeMax_) {
						this.fukidashiNo_ = -1;
					}
				}
			}
			if(this.aubFrame_ > 0) {
				// The counter runs 1..length-1 and then wraps to 0, which stops it because the
				// guard needs a positive value. With length 4 it goes 1, 2, 3, 0.
				this.aubFrame_ = (this.aubFrame_+1)%this.aubFrameLength_;
			}

			if(this.acquireCasketFrame_ > 0) {
				this.acquireCasketFrame_++;
			}

			if(this.type_ == 4) {
				if(this.chindonNumber_ == 0) { //chindon
					int[] cell = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
					int width = cell[0];
					int height = cell[1];

					int[] lot = Human.apdat_.mapFactory_.lot_;
					// The lot is [x, y, width, height] in cells with half-open bounds, so a cell
					// at lot[0]+lot[2] is outside.
					bool contains = lot[0] <= width && width < lot[0]+lot[2] &&  lot[1] <= height && height < lot[1]+lot[3];

					// chindonEnter_ latches and is never cleared here.
					if(!this.chindonEnter_) {
						if(contains || this.chindonCmEnd_) {
							this.chindonEnter_ = true;
						}
					}

					if(this.chindonEnter_) {
						// Once it has entered and then left the lot, the lead stops updating when
						// it is more than 60 units outside the camera view.
						if(!contains) {
							//camera kara tooku narattara nigashitayo
							float viewSize = 60;
							float x = this.x_-Human.apdat_.frmGame_.camX_;
							float y = this.y_-Human.apdat_.frmGame_.camY_;
							if(x < -viewSize || y < -viewSize || Human.apdat_.frmGame_.GetGameWidth()+viewSize < x || Human.apdat_.frmGame_.GetGameHeight()+viewSize < y) {
								return false;
							}
						}
					}

					if(this.script_.Size() > 0) {
						for(int i = 0; i < this.script_.Size(); i++) {
							int[] commands = (int[])this.script_.ElementAt(i);
							// For a chindon command, commands[3] and commands[4] give the column
							// and row of the target map chip. If that chip fails Check(4), the
							// whole script is dropped.
							if(commands[0] == SCR_CHINDON) {
								MapChip mapchip = Human.apdat_.mapFactory_.mapchips_[ commands[4] ][ commands[3] ][0];
								if(!mapchip.Check(4)) {
									this.ClearScript();
									break;
								}
							}
						}
					}
				}
			}

			// Everything below runs only when the script step succeeds.
			bool result = this.Script();

			if(!result) {
				return false;
			}

			if(this.GetChindonTrack() != null && this.GetChindonTrack().state_ == 4) {
				return false;
			}
			
			// A destroyed human waits 60 frames before ChangeState(4). After that, state 4 returns
			// true at once and skips all further processing.
			if(this.destroy_) {
				if(this.state_ == 4) {
					return true;
				}
				this.destroyFrame_++;
				if(this.destroyFrame_ >= 60) {
					this.ChangeState(4);
				}
				return true;
			}

			if(this.checkBrake_ || this.drift_) {
				this.checkBrakeFrame_++;
			}
			else if(this.checkBrakeFrame_ > 0) { 
				// After braking or drifting stops, the counter keeps running until it wraps at
				// SCR_HEAP_UP back to 0.
				this.checkBrakeFrame_ = (this.checkBrakeFrame_+1)%SCR_HEAP_UP;
			}

			if(this.hitSeFrame_ > 0) {
				this.hitSeFrame_ = (this.hitSeFrame_+1)%20;
			}

			//=====animation
			if(Human.apdat_.mapRace_ == null) {
				// Outside a race, types 0, 2 and 4 animate every frame, while other types animate
				// only while moving and reset to frame 0 when still.
				if(this.type_ == 0 || this.type_ == 2 || this.type_ == 4) {
					this.frame_ = (this.frame_+1)%int.MaxValue;
				}
				else {
					if(this.vx_ != 0 || this.vy_ != 0) {
						this.frame_ = (this.frame_+1)%int.MaxValue;
					}
					else {
						this.frame_ = 0;
					}
				}
			}
			else {
				// In a race the frame advances only in state 0 with a nonzero frame vector. Any
				// other state resets it.
				int ratio = 1;
				if(this.state_ == 0) {
					if(frameVecX_ != 0 || frameVecY_ != 0) {
						this.frame_ = (this.frame_+ratio)%1073741823;
					}
				}
				else {
					this.frame_ = 0;
				}
			}

			// A carpenter with no script and no office ends its update with false.
			if(this.type_ == 2 && this.script_.Size() <= 0 && this.carpenterOffice_ == null) {
				return false;
			}

			// An idle carpenter heads for its office, or for the office's construction site if one
			// exists. When it is not already on that cell, it moves to the lowest route-map chip
			// near the target, falling back to the target chip itself. The construction command is
			// queued after the move.
			if(this.type_ == 2 && this.script_.Size() <= 0) {
				game.map.Building b = this.carpenterOffice_;
				if(this.carpenterOffice_.constructionSite_ != null) {
					b = this.carpenterOffice_.constructionSite_;
				}

				int[] cell = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
				if(b.mapchip_.GetXi() != cell[0] || b.mapchip_.GetYi() != cell[1]) {
					RouteMap routemap = Human.apdat_.mapFactory_.GetRouteMapDFS(false, cell[0], cell[1]);
					MapChipF mapchip = Human.apdat_.GetLowestMapChip(routemap, b.mapchip_.GetXi(), b.mapchip_.GetYi());
					if(mapchip == null) {
						mapchip = b.mapchip_;
					}
					// The last argument of AddCommandMoveRoute is -5 when going to a construction
					// site and -1 when returning to the office.
					int skill = -5;
					if(this.carpenterOffice_.constructionSite_ == null) {
						skill = -1;
					}
					this.AddCommandMoveRoute(mapchip.GetCenter()[0], mapchip.GetCenter()[1], 0, skill);
				}
				if(this.carpenterOffice_.constructionSite_ != null) {
					AddCommandConstruction(this.carpenterOffice_.constructionSite_);
				}
			}
			
			if(this.type_ == 1 && Human.apdat_.mapRace_ != null) {

				// Each active shot counts 0..19 and then turns back into -1, the inactive marker.
				if(shots_ != null) {
					for(int i=0; i < shots_.Length; i++) {
						if(shots_[i] == -1) continue;
						shots_[i]++;
						if(shots_[i] >= 20) {
							shots_[i] = -1;
						}
					}
				}

				NitroUpdate();

				// UpdateMove consumes and clears vx_/vy_, so the velocity set by NitroUpdate or by
				// scripts has to be in place before this call.
				this.UpdateMove(index);

				if(driftDelay_ > 0) driftDelay_--;
				if(tackleWait_ > 0 && tackleCar_ == null) tackleWait_--;
				if(tackleFinWait_ > 0) tackleFinWait_--;

				startRevision_ = GetStartRevision();

				if(adrenergicWait_ > 0) {
					adrenergicWait_--;
				}
				// Each boost lasts 15 frames and then forces a 100-frame wait, and the escape
				// boost below uses the same timing.
				if(adrenergicBoost_ > 0) {
					adrenergicBoost_++;
					if(adrenergicBoost_ >= 15) {
						adrenergicBoost_ = 0;
						adrenergicWait_ = 100;
					}
				}

				if(escapeWait_ > 0) {
					escapeWait_--;
				}
				if(escapeBoost_ > 0) {
					escapeBoost_++;
					if(escapeBoost_ >= 15) {
						escapeBoost_ = 0;
						escapeWait_ = 100;
					}
				}

				//skill check
				if(lastSpurt_ && GetSkillValue(Human.apdat_.skillData_[131]) > 0) {
					isWind_ = true;
				}
		  		// This block only ever sets isWind_ to true; this method never clears it.
		  		if(startDashFrame_ < STARTDASH_LENGTH && GetSkillValue(Human.apdat_.skillData_[119]) > 0) {
		  			isWind_ = true;
		  		}
	  			if(GetSkillValue(Human.apdat_.skillData_[121]) > 0) {
	  				if(CheckAura() || CheckNitro() || CheckAdrenerigicBoost()) {
		  				isWind_ = true;
	  				}
	  			}
	  			if(this.useKers_) {
	  				isWind_ = true;
	  			}

				if(this.car_.GetData().id_ == 51 && IsRocketHeadButt()) isWind_ = true;
				//aero
				if(this.GetAeroLevel() > 0) {
					// Down force ramps by 1 per frame up to 20 while the car has aero, and drains
					// by 1 down to 0 without it.
					this.downForce_ = AppData.ClampMax(this.downForce_+1, 20);
				}
				else {
					this.downForce_ = AppData.ClampMin(this.downForce_-1, 0);
				}
				//wind
				if(this.isWind_ && this.startFrames_ > 0) {
			  		this.windFrame_++;
			  		this.windEndFrame_ = 0;
			  		this.windLoopFrame_ = this.windFrame_;
		  		}
		  		else {
		  			this.windFrame_ = -1;
		  			if(windEndFrame_ != -1) {
				  		this.windEndFrame_++;
				  		this.windLoopFrame_++;
				  		if(this.windEndFrame_ > SCR_HEAP_UP) {
				  			this.windEndFrame_ = -1;
				  			this.windLoopFrame_ = -1;
				  		}
		  			}
		  		}

		  		if(this.car_.GetData().id_ == 53) {
		  			// Car 53 picks up the first cow within 30 units, scanning from the end so that
		  			// RemoveAt(i) is done on the index just found. The cow's position becomes
		  			// relative to this human.
		  			if(this.CheckNitro() || this.cattleMutilation_ > 0) {
		  				if(this.cattleMutilation_ == 0) {
		  					for(int i = Human.apdat_.frmRace_.cows_.Count-1; i >= 0; i--) {
		  						RaceForm.Cow c = Human.apdat_.frmRace_.cows_[i];
		  						float dx = this.x_ - c.x_;
		  						float dy = this.y_ - c.y_;
		  						float range = 30;
		  						if((dx*dx)+(dy*dy) < range*range) {
		  							this.cow_ = Human.apdat_.frmRace_.cows_[i];
		  							this.cow_.x_ -= this.x_;
		  							this.cow_.y_ -= this.y_;
		  							this.cow_.h_ = 0;
		  							Human.apdat_.frmRace_.cows_.RemoveAt(i);
		  							this.cattleMutilation_ = 1;
		  							break;
		  						}
		  					}
		  				}
		  				else if(this.cattleMutilation_ > 0) {
		  					this.cattleMutilation_++;

		  					if(this.cow_ != null) {
		  						// Dividing the offset by 1.5 each frame pulls the cow toward the
		  						// car. An offset of 30 becomes 20, then 13.3.
		  						this.cow_.x_ /= 1.5f;
		  						this.cow_.y_ /= 1.5f;
		  						this.cow_.h_ = Graph.Easing(0f, this.h_-5, 30f, this.cattleMutilation_-5, 0f);
		  					}

		  					// At frame 35 the sound plays and the cow is released. At
		  					// STARTDASH_LENGTH, half of a RandomChoicePoint(50) draw is shown in a
		  					// speech bubble and added to research.
		  					if(this.cattleMutilation_ == 30+5) {
		  						Human.apdat_.PlaySe(7);
		  						this.cow_ = null;
		  					}
		  					if(this.cattleMutilation_ >= STARTDASH_LENGTH) {
		  						int point = Human.apdat_.RandomChoicePoint(50)/2;
		  						this.SetFukidashi(6, 60, 0, point);
		  						Human.apdat_.AddResearch(point);
		  						this.cattleMutilation_ = 0;
		  					}
		  				}
		  			}
		  		}

	  		  	//second smoke
		  		if(this.car_.GetData().Check(4096L) && this.startFrames_ % 16 == 7) {
		  			// On frames where startFrames_ % 16 is 7, the first sprite with id 35 in the
		  			// current direction sets the smoke position: its horizontal centre, and a
		  			// height above its top.
		  			Seb seb = this.car_.GetData().GetSeb();
		  			int direct = this.GetDirect();
		  			foreach(int[] sp in seb.GetSprites(direct)) {
		  				if(sp[1] == 35) {
							int x = (int)this.x_+sp[6]+sp[4]/2;
							int y = (int)this.y_;
							int h = -(sp[7]+sp[5])+20;
							Human.apdat_.AddEffectSLSmoke(x, y, h, this.oldVX_, this.oldVY_);
							break;
		  				}
		  			}
		  		}

		  		if(this.car_.GetData().id_ == 51) {
		  			if(!this.CheckNitro()) {
		  				this.h_ = 0;
		  			}
		  			else {
		  				// Car 51 rides 3 units up while nitro is active and sits at 0 otherwise.
		  				this.h_ = 3;
		  			}
		  		}

				if(this.blow_ > 0) {
					// blow_ runs 1..blowTime_-1 and then returns to 0, which ends the blow. jump_
					// is eased over that span toward blowScale_.
					this.blow_ = (this.blow_+1) % this.blowTime_;
					this.jump_ = Util.Easing2(0, this.blowScale_, this.blowTime_, this.blow_, 80);
				}

				//side by side
				Human tg = null;
				float dist = float.NaN;
				float tdif = float.NaN;
				bool enable = false;
				if(this.lastSpurt_) {
					enable = true;
				}
				// Side-by-side targets are sought only during the last spurt and while no compete
				// slowdown is active.
				if(enable && this.competeSlow_ <= 0) {
					for(int i = 0; i < Human.apdat_.mapRace_.racers_.Count; i++) {
						Human racer = Human.apdat_.mapRace_.racers_[i];
						if(racer == this) continue;
						// Two racers that both have a nonzero team are never paired, so at least
						// one of them must be team 0.
						if(team_ != 0 && racer.team_ != 0) continue;
						if(Math.Abs(this.rapid_ - racer.rapid_) >= 3) continue;
						float dh = java.lang.JMath.Abs(this.movingLine_ - racer.movingLine_);
						float dl = this.GetDistDifference(racer);
						float dld = dl;
						// A rival behind never becomes the target. Only rivals ahead, within the
						// lateral and distance limits below, can be chosen.
						if(dl < 0) {
							dl += (int)((racer.rapid_ - this.rapid_)*5);
							if(dl < 0) {
								continue;
							}
							dl = 0;
						}
						else {
							float ad = Math.Abs(dl);
							// A rival ahead is taken only when its lateral gap is at most 100 and
							// it is no more than 50 units ahead. The closest such rival wins.
							if(dh > 100 || ad > 50) continue;
							if(float.IsNaN(tdif) || tdif > ad) {
								tg = racer;
								tdif = ad;
								dist = dld;
							}
						}
					}
				}

				// With no target, the frame resets and the bonus decays by 2 per frame down to 0.
				if(float.IsNaN(tdif)) {
					this.sideBySideFrame_ = 0;
					this.sideBySideBonus_ = AppData.ClampMin(this.sideBySideBonus_-2, 0);
					this.sideBySideTarget_ = null;
				}
				else {
					float before = this.sideBySideFrame_;
					// The frame grows by an eased step between 0.3 and 0.05 that depends on the
					// gap. Each time its integer part changes, the bonus gains a random amount,
					// capped at 100, and the target is recorded.
					this.sideBySideFrame_ += Graph.Easing(0.3f, 0.05f, 50, (int)tdif, 0);
					if((int)before != (int)this.sideBySideFrame_) {
						this.sideBySideBonus_ = AppData.ClampMax(this.sideBySideBonus_ + Util.Random(50), 100);
						this.sideBySideTarget_ = tg;
					}
				}

				float addPower = 0;
				if(tg != null) {
					float mm = 3;
					// The extra power is the target's rapid_ plus an eased term, minus our own
					// rapid_, clamped to 0..3.
					addPower = AppData.Clamp(tg.rapid_ + Graph.Easing(1, mm, 50, dist, 0) - this.rapid_, 0, mm);
				}
				// Power moves one fifth of the way toward addPower each frame. Going from 0 toward
				// 3 it reads 0.6, then 1.08.
				this.sideBySidePower_ += (addPower-this.sideBySidePower_)/5;

				//around side by side
				if(this.team_ != 0) {
					Human prev = null;
					Human next = null;
					for(int i = 0; i < Human.apdat_.mapRace_.racers_.Count; i++) {
						Human racer = Human.apdat_.mapRace_.racers_[i];
						if(racer.team_ != 0) continue;
						if(racer.sideBySideTarget_ == this) continue;

						if(racer.rank_ < this.rank_) {
							if(prev == null || prev.rank_ < racer.rank_) {
								prev = racer;
							}
						}
						if(racer.rank_ > this.rank_) {
							if(next == null || next.rank_ > racer.rank_) {
								next = racer;
							}
						}
					}

					this.aroundSideBySideBonus_ = 0;

					if(prev != null && prev.team_ == 0) {
						float value = prev.GetSideBySideBonus();
						if(value > this.aroundSideBySideBonus_) {
							this.aroundSideBySideBonus_ = value;
						}
					}
					if(next != null && next.team_ == 0) {
						float value = next.GetSideBySideBonus();
						if(value > this.aroundSideBySideBonus_) {
							this.aroundSideBySideBonus_ = value;
						}
					}

					if(this.aroundSideBySideBonus_ != 0) {
						// The frame ramps toward STARTDASH_LENGTH while a neighbour's bonus
						// applies and decays toward 0 otherwise.
						this.aroundSideBySideFrame_ = AppData.ClampMax(this.aroundSideBySideFrame_+1, STARTDASH_LENGTH);
					}
					else {
						this.aroundSideBySideFrame_ = AppData.ClampMin(this.aroundSideBySideFrame_-1, 0);
					}
				}

				// For a team of type 0, 140 frames spent within 60 units of a team-0 human
				// (counted down while apart) trigger a 200-frame slowdown. This does not happen
				// when dataRank_ is 0 or during the last spurt, and a last spurt cancels a running
				// slowdown.
				if(this.team_ != 0 && Human.apdat_.teamData_[this.team_].type_ == 0) {
					if(this.competeSlow_ > 0) {
						this.competeSlow_--;

						if(this.lastSpurt_) {
							this.competeSlow_ = 0;
						}
					}
					else {
						bool hit = false;
						for(int i = 0; i < Human.apdat_.allHumans_.Size(); i++) {
							Human allhuman = (Human)Human.apdat_.allHumans_.ElementAt(i);
							if(allhuman.team_ != 0) continue;
							float dx = x_ - allhuman.x_;
							float dy = y_ - allhuman.y_;
							float r2 = dx*dx+dy*dy;
							if(r2 < 60*60) {
								hit = true;
								break;
							}
						}

						if(hit) {
							this.competeFrame_++;
							if(this.competeFrame_ >= 140 && this.dataRank_ != 0 && !this.lastSpurt_) {
								this.competeSlow_ = 200;
								this.competeFrame_ = 0;
							}
						}
						else {
							this.competeFrame_ = AppData.ClampMin(this.competeFrame_-1, 0);
						}
					}
				}

				// These are cooldowns before experience can be gained again for hitting cars or
				// objects.
				if(this.acquireExpHitCarWait_ > 0) {
					this.acquireExpHitCarWait_--;
				}
				if(this.acquireExpHitObjWait_ > 0) {
					this.acquireExpHitObjWait_--;
				}
			}
			return true;
		}

		public void UpdateBreak(int index) {
			// The look-ahead box spans the cells from the car's position to 60 units along its
			// heading, with its corners swapped into min/max order.
			if(this.type_ == 1 && Human.apdat_.mapRace_ == null) {
				float len = FastMath.Sqrt(this.vx_*this.vx_ + this.vy_*this.vy_);
				float vx = this.vx_/len;
				float vy = this.vy_/len;

				int[] p1 = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
				int px_min = p1[0];
				int py_min = p1[1];

				p1 = Human.apdat_.mapFactory_.GetCellLocation((int)(this.x_+vx*60), (int)(this.y_+vy*60));
				int px_max = p1[0];
				int py_max = p1[1];
				if(px_min > px_max) {
					int temp = px_max;
					px_max = px_min;
					px_min = temp;
				}
				if(py_min > py_max) {
					int temp = py_max;
					py_max = py_min;
					py_min = temp;
				}

				Human[] humans;
				// Candidates come from the BSP query over a 200×200 square centred on the car.
				int hit_num = Human.apdat_.frmGame_.bspHuman_.GetRange(this.x_-100, this.y_-100, 200, 200, out humans);
				bool hit = false;
				float dist = 0;
				for(int i = 0; i < hit_num; i++) {
					Human human = humans[i];

					if(this == human || human.vx_*human.vx_+human.vy_*human.vy_ <= 0) continue;

					p1 = Human.apdat_.mapFactory_.GetCellLocation((int)human.x_, (int)human.y_);
					if(px_min <= p1[0] && p1[0] <= px_max && py_min <= p1[1] && p1[1] <= py_max) {
						float dx1 = human.x_ - this.x_;
						float dy1 = human.y_ - this.y_;
						float d1 = dx1*dx1 + dy1*dy1;

						float dx2 = human.x_ - (this.x_+this.vx_);
						float dy2 = human.y_ - (this.y_+this.vy_);
						float d2 = dx2*dx2 + dy2*dy2;
						// A human counts as ahead only if one step of our velocity brings us
						// closer to it. The first such human found is used.
						if(d1 > d2) {
							dist = FastMath.Sqrt(d2);

							hit = true;
							break;
						}
					}
				}
				// The brake counter rises by 1, by 2 within 30 units, and by 12 within 15 units.
				// accel_ follows the eased curve down toward 0 and is never raised while blocked.
				// When clear it recovers by 0.1 per frame to 1.
				if(hit) {
					this.breakFrame_++;
					if(dist < 30) this.breakFrame_ += 1;
					if(dist < 15) this.breakFrame_ += 10;
					float ease = Graph.Easing(1, 0, 10, this.breakFrame_, 0);
					if(this.accel_ < ease) {
						ease = accel_;
					}
					this.accel_ = ease;
				}
				else {
					this.breakFrame_ = 0;
					this.accel_ = AppData.ClampMax(this.accel_+0.1f, 1);
				}
				// The scaling matters only if UpdateBreak runs before UpdateMove, which uses and
				// then zeroes vx_/vy_.
				this.vx_ *= this.accel_;
				this.vy_ *= this.accel_;
			}
		}

		public void UpdateMove(int index) {
			
			if(this.type_ == 0 || this.type_ == 2 || this.type_ == 4) {

				Human track = this.GetChindonTrack();
				// On frames that are not multiples of 8, a type 4 human moves only if its track
				// exists and is standing still. The early return also skips the velocity reset
				// below, so vx_/vy_ carry over to the next frame.
				if(this.type_ == 4 && this.frame_ % 8 != 0) {
					if(track == null || track.vx_ != 0 || track.vy_ != 0) {
						return;
					}
				}

				if(this.vx_ != 0 || this.vy_ != 0) {
					this.dir_ = this.GetHumanDirect(this.vx_, this.vy_);
				}


				if(this.type_ == 4) {
					if(this.vx_ != 0 || this.vy_ != 0) {
						// The footprint list holds up to 30 entries, newest first. At capacity the
						// oldest array is overwritten and moved to the front.
						if(this.chindonFootPrint_.Count < 30) {
							this.chindonFootPrint_.Insert(0, new int[]{(int)this.x_, (int)this.y_, this.dir_});
						}
						else {
							int[] temp = this.chindonFootPrint_[this.chindonFootPrint_.Count-1];
							temp[0] = (int)this.x_;
							temp[1] = (int)this.y_;
							temp[2] = this.dir_;

							this.chindonFootPrint_.Insert(0, temp);
							this.chindonFootPrint_.RemoveAt(this.chindonFootPrint_.Count-1);
						}
					}
				}

				this.x_ += this.vx_;
				this.y_ += this.vy_;
			}
			else if(this.type_ == 1 && Human.apdat_.mapRace_ == null) {
				float ms = this.GetMoveSpeed();
				// The direction changes only at half the move speed or more, since ms*ms/4 is
				// (ms/2) squared.
				if(this.vx_*this.vx_ + this.vy_*this.vy_ >= ms*ms/4) {

					//rot delimiter
					float velx2 = this.vx_ + this.vy_ * 30 / 15;
					float vely2 = this.vy_ - this.vx_ * 15 / 30;
					float absX = velx2 < 0 ? -velx2 : velx2;
					float absY = vely2 < 0 ? -vely2 : vely2;
					if(absX > absY) {
						if(velx2 < 0) {
							dir_ = 6;
						}
						else {
							dir_ = 2;
						}
					}
					else if(absX < absY){
						if(vely2 < 0) {
							dir_ = 0;
						}
						else {
							dir_ = 4;
						}
					}
				}

				this.x_ += this.vx_;
				this.y_ += this.vy_;
			}

			else if(Human.apdat_.mapRace_ != null) {
				
				// Damage builds up in units of 1000, and each full 1000 takes 1 durability. A
				// value of 2500 removes 2 and leaves 500.
				if(this.damage_ >= 1000) {
					int val = (int)(this.damage_/1000);
					this.damage_ -= val*1000;
					this.car_.durability_ = AppData.ClampMin(this.car_.durability_-val, 0);

					//side crash durability
					if(this.car_.durability_ <= 0) {
						// In restart modes 0 and 2 a car with no durability is destroyed at once,
						// and the return skips the velocity reset and smoke.
						if(Human.apdat_.frmRace_.restartMode_ == 0 || Human.apdat_.frmRace_.restartMode_ == 2) {
							Destroy();
							return;
						}
					}
				}

				//anime
				float xxx = this.rapid_;
				// rapid_ is floored at 0.1 so the stored vectors never have zero length.
				if(xxx <= 0.1f) {
					xxx = 0.1f;
				}

				//add
				rotateList_[this.rotateIndex_][0] = FastMath.Sin(this.rotate_)*xxx;
				// rotateList_ is a ring buffer of heading vectors scaled by speed, and
				// rotateListNum_ counts its filled slots up to the buffer length.
				rotateList_[this.rotateIndex_][1] = FastMath.Cos(this.rotate_)*xxx;
				rotateListNum_++;
				if(rotateListNum_ > rotateList_.Length) {
					rotateListNum_ = rotateList_.Length;
				}
				rotateIndex_ = (rotateIndex_+1)%rotateList_.Length;
				int vec = (int)this.rotate_;
				if(rotateListNum_ > 0) {
					float x = 0, y = 0;
					for(int i = 0; i < this.rotateListNum_; i++) {
						// Entries are read newest first with weight (L-i)/L, so the newest counts
						// fully and older headings fade.
						float[] vvv = rotateList_[(rotateIndex_+rotateList_.Length-1-i)%rotateList_.Length];
						x += vvv[0]*(rotateList_.Length-i)/rotateList_.Length;
						y += vvv[1]*(rotateList_.Length-i)/rotateList_.Length;
					}
					if(rotateListNum_ > 0) {
						x /= rotateListNum_;
						y /= rotateListNum_;
					}
					// If VecToAngle throws, vec keeps the truncated rotate_.
					try {
						vec = (int)BririlinMath.VecToAngle(x, y);
					} catch (System.Exception) {
					}
				}
				while(vec < 0) {vec += 360;}
				vec %= 360;

				// The 360 degrees are split into 8 sectors of 45, offset by 22 so sector 0 covers
				// about 338..22. For vec 100, retVal is 122/45=2 and retVar is 122%45=32, the
				// position within the sector.
				int retVal = (vec+22)/45%8;
				int retVar = (vec+22)%45;

				if(this.dir_ == -1) {
					this.dir_ = retVal;
					this.delayDir_ = this.dir_;
					this.delayDirCount_ = 0;
				}
				else {
					CheckPoint cp = Human.apdat_.mapRace_.checkPoints_[this.checkPoint_];
					// On a non-corner checkpoint, a direction one sector off snaps to the
					// checkpoint's rotate_ when it lies near that side of its sector. turn is
					// first normalised to -3..3.
					if(!cp.IsCorner()) {
						int turn = cp.rotate_ - retVal;

						if(turn >= 4) {
							turn -= 8;
						}
						else if(turn <= -4) {
							turn += 8;
						}

						int temp = JMath.Abs(retVar);
						if(turn == 0 || (turn == -1 && temp <= 20 || turn == 1 && 25 <= temp)) {
							retVal = cp.rotate_;
						}
					}

					// delayDirCount_ counts how many frames in a row the same direction has been
					// held.
					if(this.delayDir_ == retVal) {
						this.delayDirCount_++;
					}
					else {
						this.delayDir_ = retVal;
						this.delayDirCount_ = 0;
					}

					this.dir_ = retVal;
				}
				this.dir_ = (this.dir_+8)%8;
			}

			this.smokeFrame_ = (this.smokeFrame_+1)%int.MaxValue;
			//smoke
			if(this.car_ != null && ((this.team_ == 0 && !this.car_.IsDevelop() && this.car_.state_ != 5) || this.GetGeology(false) == 7)) {
				//bsmoke
				int per = 0;
				// per is durability as a percentage of spec 0. Black smoke starts at BSMOKE_RATIO
				// or below, and a smaller value means smoke every fewer frames.
				if(this.car_.GetSpeck(0, true, true) > 0) {
					per = this.car_.durability_*100/this.car_.GetSpeck(0, true, true);
				}
				int smoke = 0;
				if(per <= BSMOKE_RATIO) {
					smoke = Graph.Easing(1, 20, 20, per-5, 0);
				}
				// Geology 7 always smokes, at an interval of at most 3 frames.
				if(this.GetGeology(false) == 7) {
					if(smoke == 0) {
						smoke = 3;
					}
					else smoke = AppData.ClampMax(3, smoke);
				}
				if(smoke > 0 && this.smokeFrame_ % smoke == 0) {
					int plusY = Util.Random(SCR_STUDY)-6;
					int plusX = Util.Random(SCR_STUDY)-6;

						int ix = (int)(AppData.ROTATE8VECTOR[this.GetDirect()][0]*6);
						int iy = (int)(AppData.ROTATE8VECTOR[this.GetDirect()][1]*6);
						// Smoke is pushed 6 units to a random side of the facing vector, on top of
						// the random jitter.
						if(Util.Random(2) == 0) {
							plusY += ix;
							plusX += iy;
						}
						else {
							plusY -= ix;
							plusX -= iy;
						}
						
						Human.apdat_.AddEffectBlackSmoke((int)this.x_+plusY, (int)this.y_+plusX, (int)this.GetH(), this.vx_, this.vy_, 2);
				}
			}

			// Velocity is stored as the previous velocity and then cleared, so movement happens
			// only when velocity is set again before the next call.
			this.oldVX_ = this.vx_;
			this.oldVY_ = this.vy_;
			this.vx_ = 0f;
			this.vy_ = 0f;
			this.frameVecX_ = 0f;
			this.frameVecY_ = 0f;

			if(Human.apdat_.mapRace_ == null) {
				return;
			}

			this.oldX_ = this.x_;
			this.oldY_ = this.y_;

			//analysis
			if(!this.goal_ && !this.destroy_ && this.analysisPoints_ != null && this.analysisPoints_.Size() > 0) {
				// Only the first pending point is checked, so at most one analysis record is added
				// per frame.
				long nextPoint = ((JLong)analysisPoints_.FirstElement()).LongValue();
				if(nextPoint <= this.movingTotalPosition_) {
					analysisPoints_.RemoveElementAt(0);
					AddAnalyzeData(0, 100);
				}
			}

			if(this.useKers_) {
				// KERS drains 0.3 per frame and switches itself off when the car's store is empty.
				// kersFrame_ rises toward SCR_HEAP_UP while in use and falls back toward 0
				// otherwise.
				this.kersFrame_ = AppData.ClampMax(this.kersFrame_+1, SCR_HEAP_UP);
				this.SubKers(0.3f);
				if(this.car_.kers_ <= 0) {
					this.UseKers(false);
				}
			}
			else {
				this.kersFrame_ = AppData.ClampMin(this.kersFrame_-1, 0);
			}
		}

		//slant
		public bool CheckNode(RaceRouteNode node, float x, float y) {
			if(node.posture_ != null && (13 <= this.movingLine_ && this.movingLine_ <= 100-13)) {
				return BririlinMath.DotProduct(node.posture_[0], node.posture_[1], node.posture_[0]+node.vec_[0]/2, node.posture_[1]+node.vec_[1]*2, x, y) >= 0;
			}
			else {
				if(node != null && node.Check(8) && Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 1) {
					StraightNode prev = ((StraightNode)Human.apdat_.mapRace_.course_[(this.GetThisSection()-1+Human.apdat_.mapRace_.course_.Length)%Human.apdat_.mapRace_.course_.Length]);
					CornerNode node2 = ((CornerNode)Human.apdat_.mapRace_.course_[this.GetThisSection()]);
					StraightNode next = ((StraightNode)Human.apdat_.mapRace_.course_[this.targetSection_]);
					CornerNode node3 = ((CornerNode)Human.apdat_.mapRace_.course_[(this.targetSection_+1)%Human.apdat_.mapRace_.course_.Length]);
				
					// The angle change between the two corners is normalised to -3..4.
					int deltaAngle = node3.outAngle_-node2.inAngle_;
					if(deltaAngle <= -4) {
						deltaAngle = 8+deltaAngle;
					}
					else if(deltaAngle > 4) {
						deltaAngle -= 8;
					}
				
					// When consecutive corners differ by at most one sector, a point that has
					// passed the current corner's inner point (or its outer point if reversed) and
					// lies within 200 units of the next corner's point counts as passed.
					if(-1 <= deltaAngle && deltaAngle <= 1) {
						Vector3D p = node2.innerPoint_;
						Vector3D n = next.normal_;
						if(node2.CheckReverse()) {
							p = node2.outerPoint_;
							n = prev.normal_;
						}
						float d = BririlinMath.DotProduct(p.GetX(), p.GetZ(), x_, y_, p.GetX()+n.GetX(), p.GetZ()+n.GetZ());
						if(d >= 0) {
							p = node3.innerPoint_;
							if(node3.CheckReverse()) {
								p = node3.outerPoint_;
							}

							float dx = p.GetX()-x_;
							float dy = p.GetZ()-y_;
							if(dx*dx+dy*dy < 200*200) {
								return true;
							}
						}
					}
				}
				
				return BririlinMath.DotProduct(node.pos_[0], node.pos_[1], node.pos_[0]+node.vec_[0]/2, node.pos_[1]+node.vec_[1]*2, x, y) >= 0;
			}
		}
	}
}
