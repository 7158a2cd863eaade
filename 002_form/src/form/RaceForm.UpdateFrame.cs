/*
 * Advances the race screen by one frame and returns false only when a later pass of the frame
 * finds another form on top. It clears the per-frame script arguments and ticks the frame counter.
 * It then updates effects, attention-point particles, the start-signal countdown, caskets, focus
 * switching and audience points. Next it runs the race simulation or the camera catch-up,
 * depending on state_. A retry sequence or one result-screen step chosen by mode_ follows, each
 * step calling NextMode when it finishes. Throughout, apdat_.save_.ints[4] and [5] act as the
 * shared camera cursor that SetCursor, the catch-up and the cursor-moving modes read and write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using main;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;

using JMath = java.lang.JMath;
using JInteger = java.lang.JInteger;
using game;
using data;
using game.map;
using game.race;

namespace form
{
	public partial class RaceForm:MyFormBase
	{
        /// <summary>
        /// frameCount of 0 is the only pass that reads the focus-switch keys; any later pass with
        /// frameCount above 0 is abandoned when this form is not the top form.
        /// </summary>
        private bool _update(int frameCount)
		{
			errLine_ = 1;
			// The script argument fields are reset to -1 or null at the start of every frame, so
			// values left by an earlier frame's event or script do not carry into this one.
			apdat_.scriptArgCharacter_ = -1;
			apdat_.scriptArgMapChip_ = null;
			apdat_.scriptArgVisitMoney_ = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;
            // PlayBgm is requested on every frame while state_ is 2, not just once when that state
            // is entered.
            if (state_ == 2)
            {
				apdat_.PlayBgm(bgm_);
            }
			errLine_ = 2;
            errLine_ = 3;
			// The modulo keeps frame_ in 0..int.MaxValue-1: when frame_ is int.MaxValue-1, the sum
			// is int.MaxValue and wraps to 0 without overflowing.
			frame_ = (this.frame_ + 1) % int.MaxValue;
			errLine_ = 4;
			errLine_ = 5;
            // Returning here skips every later update, so a covered form freezes on later passes,
            // while the frameCount 0 pass still runs.
            if(frameCount > 0 && formMan_.GetTopForm() != this)
            {
                return false;
            }
            // By C# precedence this reads as (frameCount == 0 && state_ == 2) || state_ == 1, so
            // in state 1 the bar is processed on every pass.
            if(frameCount == 0 && state_ == 2 || state_ == 1)
            {
                this.ProBottomBar();
            }
            this.apdat_.UpdateEffect();
            this.apdat_.UpdateEffect3D();
            // The focused car is looked up once per frame; attention effects for any other car are
            // not animated and are credited immediately below.
            Human focus = GetFocusCar();
            // The list is walked from the end because entries are removed inside the loop; going
            // backwards keeps the indices still to be visited valid.
            for(int n = this.attentionEffects_.Count - 1; n >= 0; n--)
            {
                AttentionEffect eff = this.attentionEffects_[n];
                if(eff.Car != focus)
                {
                    // This path adds the points straight to attention_ and drops the effect,
                    // unlike the animated path, which goes through AddAttention.
                    eff.Car.attention_ += eff.Points;
                    this.attentionEffects_.RemoveAt(n);
                    continue;
                }
                // The map position is converted to screen coordinates, with a sine wobble of
                // amplitude 4 on X and the height subtracted from Y so the particle appears
                // raised.
                float[] screenLoc = this.GetScreenLocation(eff.X + FastMath.Sin(eff.Frame * 10) * 4, eff.Y - eff.H);
                float aubX = screenLoc[0];
                float aubY = screenLoc[1];
                // In mode 1, X and Y already hold screen coordinates taken from the Bezier curve,
                // so the converted values are replaced by them.
                if(eff.Mode == 1)
                {
                    aubX = eff.X;
                    aubY = eff.Y;
                }
                // A negative Frame works as a start delay: the particle stays put until the
                // counter reaches 0. From then on Vh drops by 1 per frame. When it lands while
                // falling, the vertical speed is reversed and halved; for example, Vh -6 becomes
                // 3.
                if(eff.Frame >= 0 && eff.Mode == 0)
                {
                    eff.X += eff.Vx;
                    eff.Y += eff.Vy;
                    eff.H += eff.Vh;
                    eff.Vh--;
                    if(eff.H <= 0 && eff.Vh < 0)
                    {
                        eff.Vh = -eff.Vh / 2;
                    }
                }
                eff.Frame++;
                if(eff.Mode == 0)
                {
                    // At this frame the particle switches from bouncing to flying along a
                    // quadratic Bezier. The start point is its current screen position and the end
                    // point is fixed at (7,11).
                    if(eff.Frame == MODE_WCHAMPCELEMONY)
                    {
                        eff.Mode = 1;
                        eff.X1 = aubX;
                        eff.Y1 = aubY;
                        eff.X3 = 7f;
                        eff.Y3 = 11f;
                        float hlen = (eff.X3 - eff.X1);
                        float vlen = (eff.Y3 - eff.Y1);
                        float len = FastMath.Sqrt(hlen * hlen + vlen * vlen);
                        float x_ = hlen / len;
                        float y_ = vlen / len;
                        float vx = y_;
                        float vy = x_;
                        if(Util.Random(2) == 0)
                        {
                            vx = -vx;
                            vy = -vy;
                        }
                        float vr = (10 + Util.Random(5 * 6)) / 100.0f;
                        eff.X2 = eff.X1 + (eff.X3 - eff.X1) / 2 + vx * len * vr;
                        eff.Y2 = eff.Y1 + (eff.Y3 - eff.Y1) / 2 + vy * len * vr;
                        eff.X2 = 120;
                        eff.Y2 = 140;
                        // The flight length in frames grows with the start-to-end distance;
                        // (int)len is truncated before the integer division, and the base is 5
                        // frames.
                        eff.BLength = 5 + (int)len / MODE_RESULT_RIVAL;
                    }
                    // This check is still inside the mode 0 block, so it also applies on the frame
                    // the mode switch happens; a particle still in mode 0 at frame 30 disappears
                    // without being credited.
                    if(eff.Frame >= 30)
                    {
                        this.attentionEffects_.RemoveAt(n);
                        continue;
                    }
                }
                if(eff.Mode == 1)
                {
                    // Easing maps BFrame from 0..BLength onto 0..4096, and that value is passed to
                    // BezierF as the curve parameter.
                    int bi = Graph.Easing(0, 4096, eff.BLength, eff.BFrame, 0);
                    float[] pos = Graph.BezierF(eff.X1, eff.Y1, eff.X2, eff.Y2, eff.X3, eff.Y3, bi, null);
                    eff.X = pos[0];
                    eff.Y = pos[1];
                    eff.BFrame++;
                    // After the last flight step, the points are credited through AddAttention.
                    // The two indicator counters are started only if they are idle at 0, so an
                    // indicator already running is not restarted.
                    if(eff.BFrame > eff.BLength)
                    {
                        this.attentionEffects_.RemoveAt(n);
                        eff.Car.AddAttention(eff.Points);
                        //取得時は注目点UP!!を表示
                        if(this.attentionUpFrame_ == 0)
                        {
                            this.attentionUpFrame_ = 1;
                        }
                        if(this.attentionHopFrame_ == 0)
                        {
                            this.attentionHopFrame_ = 1;
                        }
                        PlaySe(7, null);
                    }
                }
            }
			//スタートシグナル
			if(signalMode_ != -1)
			{
				// The start signal runs in three phases: phase 0 waits 5 frames, phase 1 counts
				// signalTime_ up by 40 per frame, and phase 2 lingers before signalMode_ returns
				// to -1 (off).
				if(signalMode_ == 0)
				{
					signalFrame_ += 1;
					if(signalFrame_ >= 5)
					{
						signalMode_ = 1;
						signalFrame_ = 0;
						signalTime_ = 0;
					}
				}
				if(signalMode_ == 1)
				{
					// t0 and t1 are the whole thousands of signalTime_ before and after the step.
					// Whenever they differ, a tick sound plays: going from 960 to 1000 moves t1
					// from 0 to 1. Reaching 4000 takes 100 frames of phase 1.
					int t0 = signalTime_ / 1000;
					signalTime_ += 40;
					int t1 = signalTime_ / 1000;
					// Exactly at 960, on the 24th frame of phase 1, at most one of events 404,
					// 272, 380 and 456 is started. They are tried in that order, and doNextCaption
					// stops the rest once one has fired; events already marked as run are passed
					// over.
					if(signalTime_ == 960)
					{
						bool doNextCaption = false;
						if(!apdat_.CheckAlreadyEvent(404) && doNextCaption == false)
						{
							apdat_.ExecEvent(404,null,null);
							doNextCaption = true;
						}
						// Event 272 requires more than one player, event 380 requires at least one
						// player car with nitro_ above 0, and event 456 also needs RACESKIP_ENABLE
						// and highRank_ of 0.
						if(1 < players_.Length && !apdat_.CheckAlreadyEvent(272) && doNextCaption == false)
						{
							apdat_.ExecEvent(272,null,null);
							doNextCaption = true;
						}
						if(!apdat_.CheckAlreadyEvent(380) && doNextCaption == false)
						{
							foreach(Human human in players_)
							{
								if(human != null && human.car_.nitro_ > 0)
								{
									apdat_.ExecEvent(380,players_[0].car_.name_,null);
									doNextCaption = true;
									break;
								}
							}
						}
						if(cfg.MyConfig.RACESKIP_ENABLE && !apdat_.CheckAlreadyEvent(456) && doNextCaption == false)
						{
							if(entry_.highRank_ == 0)
							{
								apdat_.ExecEvent(456,entry_.GetName(false,-1),null);
							}
						}
					}
					// When t1 reaches 4 the race begins. The state changes to 2, every human in
					// humans_[1] starts measuring time, and a page view is tracked only for an
					// entry of type 8 on its first entry count.
					if(t1 == 4)
					{
						signalMode_ = 2;
						signalFrame_ = 0;
						ChangeState(2);
						for(int n = 0;n < apdat_.humans_[1].Size();n++)
						{
							Human human = (Human)apdat_.humans_[1].ElementAt(n);
							human.measureTime_ = true;
						}
						PlaySe(12, null);
						if(entry_.type_ == 8 && entry_.entryCount_ == 1)
						{
							analytics.AnalyticsTracker.TrackPageView(true,new string[]{entry_.name_+" entry"});
						}
					}
					else if(t0 != t1)
					{
						PlaySe(11, null);
					}
				}
				if(signalMode_ == 2)
				{
					// The increment sits inside the condition, so phase 2 ends after
					// MODE_RESULT_RIVAL frames.
					if((signalFrame_ += 1) >= MODE_RESULT_RIVAL)
					{
						signalMode_ = -1;
					}
				}
			}
            // Caskets are updated every frame, whatever the state or mode.
            for(int n = 0;n < this.caskets_.Count;n++)
			{
                CasketBox caskt = this.caskets_[n];
				caskt.Update();
			}

			if(state_ == 2 || state_ == 1)
            {
				int oldFocusIndex = this.focusIndex_;
				if(frameCount == 0)
				{
					if(this.barState_ == 2)
					{
                        if(canvas_.CheckKeyRepeat(65536))
                        {
                            // Adding Length before the modulo keeps the index non-negative: with 3
                            // players, index 0 steps back to (0-1+3)%3 = 2.
                            this.focusIndex_ = (this.focusIndex_ - 1 + this.players_.Length) % this.players_.Length;;
                        }
                        else if(canvas_.CheckKeyRepeat(262144))
                        {
                            // Stepping forward wraps the same way: with 3 players, index 2 goes to
                            // 0.
                            this.focusIndex_ = (this.focusIndex_ + 1) % this.players_.Length;
                        }
					}
                    // When the focus actually changes, a player who has already reached the goal
                    // gets its goal camera set to the start line point, using the point's X and Z.
                    // The cursor then jumps to the new camera position and the goal-focus wait is
                    // cleared.
                    if(oldFocusIndex != this.focusIndex_)
                    {
                        if(this.players_[this.focusIndex_].goal_)
                        {
                            this.players_[this.focusIndex_].goalCamX_ = this.apdat_.mapRace_.startLinePoint_.GetX();
                            this.players_[this.focusIndex_].goalCamY_ = this.apdat_.mapRace_.startLinePoint_.GetZ();
                        }
                        int [] cameraPos = this.GetCameraPos();
                        this.SetCursor(cameraPos[0],cameraPos[1]);
                        this.focusGoal_ = false;
                        this.focusGoalWait_ = 0;
                        // With several players, the bar is reset to state 0 and barMoveDir_ is
                        // toggled between 0 and 1.
                        if(1 < this.players_.Length)
                        {
                            this.barState_ = 0;
                            this.barMoveDir_ = this.barMoveDir_ == 1 ? 0 : 1;
                        }
                    }
                }
                this.carInfoFrame_ = AppData.ClampMax(this.carInfoFrame_ + 1,int.MaxValue);
			}
            // Walked backwards because finished points are removed in place.
            for(int n = this.aubPoints_.Count - 1;n >= 0;n--)
            {
                AubPoint aub = (AubPoint)this.aubPoints_[n];
                aub.frame_++;
                if(aub.state_ == 0)
                {
                    // On frame 0 the point spawns at the player's position. Its X is offset by
                    // Util.Random(16) - 8, and its height starts MODE_WCHAMPCELEMONY plus a small
                    // random amount above the player. Negative frames are a delay before spawning.
                    if(aub.frame_ == 0)
                    {
                        aub.x_ = ((int)aub.player_.x_) + Util.Random(16) - 8;
                        aub.y_ = (int)aub.player_.y_;
                        aub.h_ = ((int)aub.player_.h_) + MODE_WCHAMPCELEMONY + Util.Random(5);
                    }
                    if(aub.frame_ >= 0)
                    {
                        aub.x_ += (int)aub.vx_;
                        aub.y_ += (int)aub.vy_;
                        aub.h_ += (int)aub.vh_;
                        aub.vh_--;
                        // After MODE_WCHAMPCELEMONY frames of flight, the point snaps to its
                        // target (toX_, toY_) on the ground and enters state 1; state 1 points
                        // only count frames here.
                        if(aub.frame_ >= MODE_WCHAMPCELEMONY)
                        {
                            aub.x_ = aub.toX_;
                            aub.y_ = aub.toY_;
                            aub.h_ = 0;
                            aub.state_ = 1;
                        }
                    }
                }
                else if(aub.state_ == 2)
                {
                    // In state 2 the height eases from 0 toward 100 over max frames. The point is
                    // removed at three quarters of that span using integer division; a max of 40
                    // would remove it at frame 30.
                    int max = MODE_RESULT_RIVAL;
                    aub.h_ = Util.Easing2(0,100,max,aub.frame_ + 1,80);
                    if(aub.frame_ >= max * 75 / 100)
                    {
                        this.aubPoints_.RemoveAt(n);
                    }
                }
            }
			// States 2 and 3 run the race simulation. In state 1 the camera instead eases from the
			// catch start toward the focused player over MODE_RESULT_RIVAL frames, and mode 12
			// sets catchStartX_, catchStartY_ and catchFrame_ for this.
			if(state_ == 2 || state_ == 3)
            {
				RaceUpdate();
			}
            else if(state_ == 1)
            {
                Human human = null;
                human = players_[focusIndex_];
                this.catchFrame_++;
                // The eased position is written into save_.ints[4] and [5], the same cursor slots
                // that modes 2 and 12 compare against their camera targets.
                this.apdat_.save_.ints[4] = Graph.Easing(this.catchStartX_,(int)human.x_,MODE_RESULT_RIVAL,this.catchFrame_,80);
                this.apdat_.save_.ints[5] = Graph.Easing(this.catchStartY_,(int)human.y_,MODE_RESULT_RIVAL,this.catchFrame_,80);
                this.SetCursor(this.apdat_.save_.ints[4],this.apdat_.save_.ints[5]);
            }
            // While a retry is in progress, none of the mode_ steps below run, because they form
            // one else-if chain with this block.
            if(this.retryMode_ != 0)
            {
                this.retryFrame_++;
                if(this.retryMode_ == 1)
                {
                    // The retry animation length grows with the cost: a cost of 50 gives 16 + (5 -
                    // 1) * 2 = 24 frames. A sound plays at frame 19, the retry is applied at frame
                    // 29 and phase 2 begins at frame 39.
                    int frameMax = 16 + (this.apdat_.GetRetryCost() / 10 - 1) * 2;
                    if(this.retryFrame_ == frameMax - 5)
                    {
                        this.PlaySe(7, null);
                    }
                    if(this.retryFrame_ == frameMax + 5)
                    {
                        // Applying the retry restores the saved race and refills each player car's
                        // durability from GetSpeck(0,true,true). It then deducts the medals and
                        // autosaves before the result dialog opens.
                        restore();
                        for(int n = 0;n < this.players_.Length;n++)
                        {
                            this.players_[n].car_.durability_ = this.players_[n].car_.GetSpeck(0,true,true);
                        }
                        this.apdat_.SubMedal(this.apdat_.GetRetryCost(),MODE_SCENE_CHANGE,4,new int[0]);
                        this.apdat_.AutoSave();
                        apdat_.ExecEvent(356,null,null);
                        this.dialog_ = new SubForm(132);
                        this.dialog_.entry_ = this.entry_;
                        this.dialog_.circuit_ = this.circuit_;
                        // The dialog's team is looked up from teamData_ using column 0 of the
                        // entry's first racer row.
                        this.dialog_.team_ = this.apdat_.teamData_[this.entry_.racers_[0][0]];
                        this.Push(this.dialog_);
                        this.showRetryButton_ = false;
                    }
                    if(this.retryFrame_ >= frameMax + 5 + 10)
                    {
                        this.retryMode_ = 2;
                        this.retryFrame_ = 0;
                    }
                }
                else if(this.retryMode_ == 2)
                {
                    if(this.retryFrame_ >= 5)
                    {
                        // Returning right after Init skips the control-tower and soft-label
                        // updates for this frame.
                        this.isRetry_ = true;
                        this.Init();
                        return true;
                    }
                }
            }
            else if(this.mode_ == 2)
            {
                this.modeFrame_++;
                // Mode 2 moves the cursor toward camParam_[1] in steps bounded to 2 per axis by
                // ClampMin/ClampMax. Once both differences are 0, it waits a few frames and moves
                // on.
                int x0 = this.camParam_[1][0] - this.apdat_.save_.ints[4];
                int y0 = this.camParam_[1][1] - this.apdat_.save_.ints[5];
                if(x0 == 0 && y0 == 0)
                {
                    if((this.modeFrame_ += 1) >= 5)
                    {
                        this.NextMode();
                    }
                }
                else
                {
                    int x1 = 0;
                    int y1 = 0;
                    if(x0 < 0)
                    {
                        x1 = AppData.ClampMin(-2,x0);
                    }
                    else if(x0 > 0)
                    {
                        x1 = AppData.ClampMax(2,x0);
                    }
                    if(y0 < 0)
                    {
                        y1 = AppData.ClampMin(-2,y0);
                    }
                    else if(y0 > 0)
                    {
                        y1 = AppData.ClampMax(2,y0);
                    }
                    this.SetCursor(this.apdat_.save_.ints[4] + x1,this.apdat_.save_.ints[5] + y1);
                }
            }
            else if(this.mode_ == 0)
            {
                this.modeFrame_++;
                // Modes 0 and 1 each hold for 6 frames: NextMode runs when modeFrame_ first
                // exceeds 5.
                if(this.modeFrame_ > 5)
                {
                    this.NextMode();
                }
            }
            else if(this.mode_ == 1)
            {
                this.modeFrame_++;
                if(this.modeFrame_ > 5)
                {
                    this.NextMode();
                }
            }
            else if(this.mode_ == 16)
            {
				NextMode();
            }
			else if(mode_ == MODE_RESULT_MATCH)
			{
				modeFrame_++;
				// On frame 5 this finds the smallest column 6 value among rows whose column 0 is
				// 0, and the smallest among rows whose team has type_ 1. ints[81] becomes 1 only
				// if the first is strictly smaller. If either group is empty it stays
				// int.MaxValue, and the comparison gives 0 when the first group is empty.
				if(modeFrame_ == 5)
				{
					int numMaxLly = int.MaxValue;
					for(int n = 0; n < racerInfo_.Length; n++)
					{
						if(racerInfo_[n][0] == 0 && racerInfo_[n][6] < numMaxLly)
						{
							numMaxLly = racerInfo_[n][6];
						}
					}
					int numMinLly = int.MaxValue;
					foreach(int[] info in racerInfo_)
					{
						if(apdat_.teamData_[info[0]].type_ == 1 && info[6] < numMinLly)
						{
							numMinLly = info[6];
						}
					}
					apdat_.save_.ints[81] = numMaxLly < numMinLly ? 1 : 0;
					// The match result is processed once, on frame 5, and the screen advances on
					// frame 6.
					apdat_.ProcessMatchRaceResult(entry_);
					GameDefines.IsMatchResult = true;
				}
				if(modeFrame_ > 5)
				{
					NextMode();
				}
			}
			else if(mode_ == MODE_RESULT_RIVAL)
			{
				modeFrame_++;
				// This is the same comparison as the match step, but the rival group is the teams
				// passing Check(2L). Its outcome goes to dialog 150 as value1_, together with the
				// character at column 2 of the first racer row.
				if(modeFrame_ == 5)
				{
					int numMaxLly = int.MaxValue;
					for(int n = 0; n < racerInfo_.Length; n++)
					{
						if(racerInfo_[n][0] == 0 && racerInfo_[n][6] < numMaxLly)
						{
							numMaxLly = racerInfo_[n][6];
						}
					}
					int numMinLly = int.MaxValue;
					foreach(int[] info in racerInfo_)
					{
						if(apdat_.teamData_[info[0]].Check(2L) && info[6] < numMinLly)
						{
							numMinLly = info[6];
						}
					}
					SubForm dialog = new SubForm(150);
					dialog.entry_ = entry_;
					dialog.chara_ = apdat_.characters_[entry_.racers_[0][2]];
					dialog.value1_ = numMaxLly < numMinLly ? 1 : 0;
					Push(dialog);
				}
				if(modeFrame_ > 5)
				{
					NextMode();
				}
			}
            else if(this.mode_ == 3)
            {
                // A key pulse makes the loop run every remaining frame in one call: with
                // windowSize_ 10 it counts straight to 45, then advances. Without the key it steps
                // one frame per call.
                bool skipFrame = canvas_.CheckKeyPulse(1048576);
                do
                {
                    this.modeFrame_++;
                    if(this.modeFrame_ >= this.windowSize_ * 2 + 25)
                    {
                        skipFrame = false;
                        this.NextMode();
                    }
                }
                while(skipFrame == true);
            }
            else if(this.mode_ == MODE_WAIT)
            {
				modeFrame_++;
				// Pauses for 40 frames before advancing.
				if(modeFrame_ >= 40)
				{
					NextMode();
				}
            }
			else if(mode_ == 4)
			{
				// While dialog_ is still set on a later frame, its result_ is stored in column 3
				// of the most recently added row, and the dialog reference is dropped.
				if(dialog_ != null)
				{
					int[] racer = (int[])prelimRacers_.LastElement();
					racer[3] = dialog_.result_;
					dialog_ = null;
				}
				bool skipFrame = canvas_.CheckKeyPulse(1048576);
				do
				{
					modeFrame_++;
					// Each 20-frame cycle reveals one preliminary row. Frame 1 appends the next
					// racerInfo_ row with column 4 set to 1, frame 10 clears that flag and
					// re-sorts, and frame 20 restarts the cycle while rows remain.
					if(modeFrame_ == 1)
					{
						int[] racer = racerInfo_[prelimRacers_.Size()];
						racer[4] = 1;
						prelimRacers_.AddElement(racer);
					}
					if(modeFrame_ == 9)
					{
						int[] racer = (int[])prelimRacers_.LastElement();
						// On frame 9, a row whose column 0 is 0 opens dialog 64 for its human.
						// arg3_ carries column 3 of the first sorted row once there is more than
						// one row, and the method returns the Push result, so the key skip stops
						// here.
						if(racer[0] == 0)
						{
							Human human = (Human)apdat_.allHumans_.ElementAt(racer[2]);
							dialog_ = new SubForm(64);
							dialog_.entry_ = entry_;
							dialog_.circuit_ = circuit_;
							dialog_.human_ = human;
							dialog_.arg3_ = -1;
							if(prelimRacers_.Size() > 1)
							{
								racer = (int[])prelimRacers_.FirstElement();
								dialog_.arg3_ = racer[3];
							}
							skipFrame = false;
							return Push(dialog_);
						}
					}
					if(modeFrame_ == 10)
					{
						int[] racer = (int[])prelimRacers_.LastElement();
						racer[4] = 0;
					}
					if(modeFrame_ == 10)
					{
						// This is a bubble sort, ascending on column 3, that swaps adjacent rows:
						// values 5 then 2 become 2 then 5.
						for(int n = 0;n < prelimRacers_.Size() - 1;n++)
						{
							for(int m = prelimRacers_.Size() - 1;m > n;m--)
							{
								int[] racer1 = (int[])prelimRacers_.ElementAt(m - 1);
								int[] racer2 = (int[])prelimRacers_.ElementAt(m);
								if(racer1[3] > racer2[3])
								{
									prelimRacers_.SetElementAt(racer2,m - 1);
									prelimRacers_.SetElementAt(racer1,m);
								}
							}
						}
						if(prelimRacers_.Size() == racerInfo_.Length)
						{
							skipFrame = false;
							NextMode();
						}
					}
					if(modeFrame_ == 20 && prelimRacers_.Size() < racerInfo_.Length)
					{
						modeFrame_ = 0;
					}
				}
				while(skipFrame == true);
			}
			else if(mode_ == 5)
			{
				modeFrame_++;
				// Mode 5 only counts frames until a key pulse advances it.
				if(canvas_.CheckKeyPulse(1048576))
				{
					NextMode();
				}
			}
			else if(mode_ == 12)
			{
				// Mode 12 moves the cursor toward camParam_[2] in bounded steps. When it arrives,
				// the current cursor is recorded as the start of the state 1 catch-up and
				// catchFrame_ is reset.
				int x1 = camParam_[2][0] - apdat_.save_.ints[4];
				int y1 = camParam_[2][1] - apdat_.save_.ints[5];
				if(x1 == 0 && y1 == 0)
				{
					catchStartX_ = apdat_.save_.ints[4];
					catchStartY_ = apdat_.save_.ints[5];
					catchFrame_ = 0;
					NextMode();
				}
				else
				{
					int x2 = 0;
					int y2 = 0;
					if(x1 < 0)
					{
						x2 = AppData.ClampMin(-2,x1);
					}
					else if(x1 > 0)
					{
						x2 = AppData.ClampMax(2,x1);
					}
					if(y1 < 0)
					{
						y2 = AppData.ClampMin(-2,y1);
					}
					else if(y1 > 0)
					{
						y2 = AppData.ClampMax(2,y1);
					}
					SetCursor(apdat_.save_.ints[4] + x2,apdat_.save_.ints[5] + y2);
				}
				for(int n = 0;n < apdat_.humans_[1].Size();n++)
				{
					Human human = (Human)apdat_.humans_[1].ElementAt(n);
					int [] grid = apdat_.mapRace_.grids_[human.grid_];
					int [] cell = apdat_.GetCellCenter(grid[0],grid[1]);
					// Despite the names, vlen is the X difference and hlen is the Y difference
					// from each human to its grid cell centre.
					float vlen = cell[0] - human.x_;
					float hlen = cell[1] - human.y_;
					float hlen2 = JMath.Abs(vlen);
					float vlen2 = JMath.Abs(hlen);
					// The speed is a fifth of the distance, clamped to 1..2.5 on X and 0.5..1.25
					// on Y, and never more than the remaining distance. A gap of 20 gives 2.5, a
					// gap of 3 gives 1, and a gap of 0.4 gives 0.4, landing exactly on the centre.
					float vx = AppData.ClampMax(AppData.Clamp(hlen2 / 5.0f,1,2.5f),hlen2);
					float vy = AppData.ClampMax(AppData.Clamp(vlen2 / 5.0f,0.5f,1.25f),vlen2);
					if(vlen < 0)
					{
						human.vx_ = -vx;
					}
					else if(vlen > 0)
					{
						human.vx_ = vx;
					}
					if(hlen < 0)
					{
						human.vy_ = -vy;
					}
					else if(hlen > 0)
					{
						human.vy_ = vy;
					}
					human.Move(1.0f);
					human.Update(0);
					human.RecordPosition();
				}
			}
			else if(mode_ == 10)
			{
				// The key skip is offered only while some publicity remains to hand out.
				bool skipStop = true;
				for(int n = 0;n < publicity_.Length;n++)
				{
					if(publicity_[n] > 0)
					{
						skipStop = false;
					}
				}
				bool skipFrame = false;
				if(!skipStop)
				{
					skipFrame = canvas_.CheckKeyPulse(1048576);
				}
				do
				{
					modeFrame_++;
					if(modeFrame_ >= 10)
					{
						for(int n = 0;n < publicity_.Length;n++)
						{
							// After frame 10, each audience entry gets 1 point per frame, 2 if
							// more than 50 remain and 3 if more than 100 remain, capped at what is
							// left.
							int m = 1;
							if(publicity_[n] > 100)
							{
								m = 3;
							}
							else if(publicity_[n] > 50)
							{
								m = 2;
							}
							int team = ((JInteger)audiences_.ElementAt(n)).IntValue();
							// Values below 1000 index characters; larger ones are a sponsor index
							// plus 1000, and %= 1000 recovers that index.
							if(team < 1000)
							{
								Character chara = apdat_.characters_[team];
								m = AppData.ClampMax(m,publicity_[n]);
								publicity_[n] -= m;
								chara.fanGauge_ = (int)(chara.fanGauge_ + m);
								// The gauge wraps with a modulo and grants one FanUp per wrap.
								// With a maximum of 100, 98 plus 3 gives 101, which becomes 1
								// after one fan up. A gauge exactly at the maximum does not wrap.
								while(chara.fanGauge_ > chara.GetFanGaugeMax())
								{
									chara.fanGauge_ %= chara.GetFanGaugeMax();
									int iold = chara.fans_;
									chara.FanUp();
									DataPack gift = chara.RandomGift();
									// A character already marked complete that crosses its fan
									// maximum again on this wrap has its gift replaced by a random
									// egg.
									if(chara.fansComplete_ == true && iold < chara.GetFansMax() && chara.GetFansMax() <= chara.fans_)
									{
										gift = new DataPack(apdat_.RandomChoiceEgg(false,true,false,true)).SetOption(1,1);
									}
									if(gift != null)
									{
										audienceGifts_[n].Add(gift);
										apdat_.audienceGifts_.Add(new object[]{chara.id_,gift});
										PlaySe(7, null);
									}
									chara.totalGift_++;
									// The first time fans reach the maximum, the character is
									// marked complete and its fan script runs, if it has one.
									if(chara.fansComplete_ == false && chara.fans_ >= chara.GetFansMax())
									{
										chara.fansComplete_ = true;
										if(chara.fanScript_.Length > 0)
										{
											apdat_.ExecuteScript(chara.fanScript_,true,entry_.GetName(false,-1),null,0);
										}
									}
									// A character without flag 128 stops gaining as soon as it has
									// any fans, because its remaining publicity and its gauge are
									// zeroed.
									if(chara.Check(128L) == false && chara.fans_ > 0)
									{
										publicity_[n] = 0;
										chara.fanGauge_ = 0;
									}
								}
							}
							else
							{
								team %= 1000;
								SponsorData spo = apdat_.sponsorData_[team];
								// A sponsor already at full satisfaction takes 10 points per
								// frame, still capped by what remains. Reaching the maximum fires
								// event 241 once and ends the key skip so it can be seen.
								if(spo.satisfaction_ >= spo.GetSatisfactionMax())
								{
									m = 10;
								}
								m = AppData.ClampMax(m,publicity_[n]);
								publicity_[n] -= m;
								spo.attention_ = (int)(spo.attention_ + m);
								spo.satisfaction_ = (int)(spo.satisfaction_ + m);
								if(spo.satisfaction_ >= spo.GetSatisfactionMax())
								{
									if(!apdat_.CheckAlreadyEvent(241))
									{
										apdat_.ExecEvent(241,LT(spo.name_),null);
										skipFrame = false;
									}
								}
							}
						}
					}
					skipStop = true;
					for(int n = 0;n < publicity_.Length;n++)
					{
						if(publicity_[n] > 0)
						{
							skipStop = false;
						}
					}
					if(skipStop)
					{
						skipFrame = false;
					}
					// The mode advances only after every publicity pool is empty and a key pulse
					// arrives.
					if(skipStop == true && canvas_.CheckKeyPulse(1048576))
					{
						NextMode();
					}
				}
				while(skipFrame == true);
			}
			else if(mode_ == 11)
			{
				// If a dialog was left open by this mode, the next call clears it and advances at
				// once.
				if(dialog_ != null)
				{
					dialog_ = null;
					NextMode();
					return true;
				}
				bool skipStop = true;
				for(int n = 0;n < experience_.Length;n++)
				{
					if(experience_[n] > 0)
					{
						skipStop = false;
					}
				}
				// In the analysis phase, a key pulse before frame 32 jumps the animation to 32. A
				// later pulse ends the phase and fires event 368 once.
				if(expAnalyzeMode_ == 1)
				{
					expAnalyzeFrame_++;
					if(canvas_.CheckKeyPulse(1048576))
					{
						if(expAnalyzeFrame_ < 32)
						{
							expAnalyzeFrame_ = 32;
						}
						else
						{
							expAnalyzeMode_ = 0;
							if(!apdat_.CheckAlreadyEvent(368))
							{
								apdat_.ExecEvent(368,this.expAnalyzer_.omit_+"\t"+apdat_.skillData_[115].name_,null);
							}
						}
					}
				}
				else
				{
					bool skipFrame = false;
					if(!skipStop)
					{
						skipFrame = canvas_.CheckKeyPulse(1048576);
					}
					do
					{
						modeFrame_++;
						if(modeFrame_ >= 10)
						{
							for(int n = 0;n < experience_.Length;n++)
							{
								if(experience_[n] <= 0)
								{
									continue;
								}
								int m = 1;
								// Each pool drains by at least 1 and by about 1/MODE_RESULT_RIVAL
								// of its remainder per frame. Only rows whose column 0 is 0 are
								// given to characters here.
								m = AppData.ClampMin(experience_[n] / MODE_RESULT_RIVAL,1);
								int[] info = (int[])expList_.ElementAt(n);
								if(info[0] == 0)
								{
									Character chara = apdat_.characters_[info[1]];
									int nextExp = chara.GetNextExp();
									// A character at the level cap (GetNextExp of -1) takes the
									// whole remainder at once, and no experience is added.
									if(nextExp == -1)
									{
										m = experience_[n];
									}
									m = AppData.ClampMax(m,experience_[n]);
									experience_[n] -= m;
									if(nextExp != -1)
									{
										chara.exp_ = chara.exp_ + m;
										// For example, exp_ 90 with 100 needed and a gain of 25
										// gives 115, which becomes 15 at one level higher.
										// Reaching the cap zeroes exp_ and stops the loop.
										while(nextExp <= chara.exp_)
										{
											chara.exp_ -= nextExp;
											chara.level_++;
											nextExp = chara.GetNextExp();
											PlaySe(7, null);
											lvupList_[n]++;
											if(nextExp == -1)
											{
												chara.exp_ = 0;
												break;
											}
										}
									}
								}
							}
						}
						skipStop = true;
						for(int n = 0;n < experience_.Length;n++)
						{
							if(experience_[n] > 0)
							{
								skipStop = false;
							}
						}
						if(skipStop)
						{
							skipFrame = false;
							List<int[]> list = null;
							// Level-ups are gathered as pairs of character index and levels
							// gained, and the counters are zeroed so dialog 41 opens only once.
							// With no level-ups, a key pulse advances instead.
							for(int n = 0;n < lvupList_.Length;n++)
							{
								if(lvupList_[n] <= 0)
								{
									continue;
								}
								if(list == null)
								{
									list = new List<int[]>();
								}
								int[] info = (int[])expList_.ElementAt(n);
								list.Add(new int[]{info[1],lvupList_[n]});
								lvupList_[n] = 0;
							}
							if(list != null)
							{
								if(list.Count > 0)
								{
									SubForm dialog = new SubForm(41);
									dialog.ary1_ = new java.util.Vector();
									foreach(int[] lvup in list)
									{
										dialog.ary1_.Add(lvup);
									}
									Push(dialog);
								}
							}else if(canvas_.CheckKeyPulse(1048576))
							{
								NextMode();
							}
						}
					}while(skipFrame == true);
				}
			}
            else if( mode_ == 7 )
            {
				// On a key pulse, each row whose column 0 is 0 pays its column 8 prize to the
				// money, the report, the character's prize total and save_.lngs[2]. The payment
				// happens once because the mode advances in the same call.
				if(canvas_.CheckKeyPulse(1048576))
				{
					for(int n = 0;n < racerInfo_.Length;n++)
					{
						if(racerInfo_[n][0] == 0)
						{
							apdat_.AddReport(0,0,racerInfo_[n][8]);
							apdat_.AddMoney(racerInfo_[n][8],true);
							apdat_.characters_[racerInfo_[n][1]].prizeTotal_ += racerInfo_[n][8];
							apdat_.save_.lngs[2] += racerInfo_[n][8];
						}
					}
					NextMode();
				}
            }
			else if( mode_ == 6 )
			{
				bool skipFrame = false;
				// The key skip can be started only before all rows are out. It adds rows every 10
				// frames until all are listed, then waits for a key.
				if(modeFrame_ < 10)
				{
					skipFrame = canvas_.CheckKeyPulse(1048576);
				}
				do
				{
					modeFrame_++;
					if(modeFrame_ == 1)
					{
						int[] racer = racerInfo_[resultRacers_.Size()];
						resultRacers_.AddElement(racer);
					}
					if(modeFrame_ == 10 && resultRacers_.Size() < racerInfo_.Length)
					{
						modeFrame_ = 0;
					}
					if(modeFrame_ > 10)
					{
						skipFrame = false;
						if(canvas_.CheckKeyPulse(1048576))
						{
							NextMode();
						}
					}
				}while(skipFrame == true);
			}
			else if( mode_ == MODE_RESULT_LICENSE )
			{
				LicenseData license = entry_.GetLicense();
				bool passed = false;
				Human pass = null;
				for(int n = 0;n < players_.Length;n++)
				{
					// Any player with a positive goal time at or under the license pass time
					// passes; when several do, the last one in player order is recorded.
					int time = players_[n].goalTime_;
					if(0 < time && time <= license.passTime_)
					{
						pass = players_[n];
						passed = true;
					}
				}
				if(passed)
				{
					apdat_.history_.License(license,pass.car_,pass.driver_);
					SubForm dia = new SubForm(148);
					dia.license_ = license;
					Push(dia);
				}
				else
				{
					apdat_.ExecEvent(359,entry_.GetName(false,-1)+"\t"+license.name_,null);
				}
				// The license step always lasts one frame, whether the pass dialog or the failure
				// event was chosen.
				NextMode();
			}
            else if(mode_ == 8)
            {
                bool skipStop = true;
                for(int n = 0;n < resultTeams_.Size();n++)
                {
                    int[] numbers = (int[])resultTeams_.ElementAt(n);
                    if(numbers[3] > 0)
                    {
                        skipStop = false;
                    }
                }
                bool skipFrame = false;
                if(!skipStop)
                {
                    skipFrame = canvas_.CheckKeyPulse(1048576);
                }
                do
                {
                    modeFrame_++;
                    // After frame 10, every row with column 3 above 0 moves one unit into column 4
                    // per frame. Pinning modeFrame_ to 9 repeats this until all are 0; then the
                    // counter climbs to MODE_RESULT_RIVAL and the mode advances.
                    if(!skipStop && modeFrame_ >= 10)
                    {
                        for(int n = 0;n < resultTeams_.Size();n++)
                        {
                            int[] numbers = (int[])resultTeams_.ElementAt(n);
                            if(numbers[3] <= 0)
                            {
                                continue;
                            }
                            numbers[4]++;
                            numbers[3]--;
                        }
						modeFrame_ = 9;
                    }
                    if(modeFrame_ >= MODE_RESULT_RIVAL)
                    {
                        NextMode();
                        skipFrame = false;
                    }
                    // During a key skip, the remaining counts are rechecked each pass so the loop
                    // keeps transferring and then runs through to the advance.
                    if(skipFrame)
                    {
                        skipStop = true;
                        for(int n = 0;n < resultTeams_.Size();n++)
                        {
                            int[] numbers = (int[])resultTeams_.ElementAt(n);
                            if(numbers[3] > 0)
                            {
                                skipStop = false;
                            }
                        }
                    }
                }
                while(skipFrame == true);
            }
			else if( mode_ == 9 )
			{
				bool skipFrame = false;
				if(resultTeams_.Size() < teamInfo_.Length)
				{
					skipFrame = canvas_.CheckKeyPulse(1048576);
				}
				do
				{
					modeFrame_++;
					if(modeFrame_ < 100)
					{
						// Frame 1 removes one leftover row of resultTeams_ per frame until the
						// list is empty.
						if(modeFrame_ == 1)
						{
							if(resultTeams_.Size() > 0)
							{
								resultTeams_.RemoveElementAt(resultTeams_.Size() - 1);
								modeFrame_ = 0;
							}
						}
						// Frame 5 bubble-sorts teamInfo_ ascending on column 7, then jumps to 100,
						// where frame 101 lists one team per frame.
						if(modeFrame_ == 5)
						{
							for(int n = 0; n < teamInfo_.Length - 1; n++)
							{
								for (int m = teamInfo_.Length - 1; m > n; m--)
								{
									if (teamInfo_[m - 1][7] > teamInfo_[m][7])
									{
										int[] numbers = teamInfo_[m];
										teamInfo_[m] = teamInfo_[m - 1];
										teamInfo_[m - 1] = numbers;
									}
								}
							}
							modeFrame_ = 100;
						}
					}
					else
					{
						if(modeFrame_ == 101)
						{
							if(resultTeams_.Size() < teamInfo_.Length)
							{
								int[] numbers = teamInfo_[resultTeams_.Size()];
								resultTeams_.AddElement(numbers);
								modeFrame_ = 100;
							}
						}
						if(resultTeams_.Size() >= teamInfo_.Length)
						{
							skipFrame = false;
							if(canvas_.CheckKeyPulse(1048576))
							{
								if(!gpResultComment_)
								{
									// gpWinner is the position in the grand prix record of the
									// first team entry whose column 0 is 0.
									int gpWinner = -1;
									for(int n = 0;n < entry_.record_.temas_.Length;n++)
									{
										if(entry_.record_.temas_[n][0] == 0)
										{
											gpWinner = n;
											break;
										}
									}
									if(entry_.type_ == 1 || entry_.type_ == 7)
									{
										// On the last circuit of a type 1 or 7 entry, when that
										// position is not first, event 165 shows it as gpWinner+1
										// before the next key advances. Otherwise this first key
										// advances directly.
										if(entry_.nextCircuit_ == entry_.circuits_.Length - 1 && gpWinner != 0)
										{
											apdat_.ExecEvent(165,LT(entry_.GetName(false,-1))+"\t"+(gpWinner+1),null);
										}
										else
										{
											NextMode();
										}
									}
									else
									{
										NextMode();
									}
									gpResultComment_ = true;
								}
								else
								{
									NextMode();
								}
							}
						}
					}
				}
				while(skipFrame == true);
			}
			else if(this.mode_ == MODE_RETRY)
			{
				string title = entry_.GetCircuit(-1).name_;
				if(entry_.type_ == 1 || entry_.type_ == 7)
				{
					if(entry_.nextCircuit_ == entry_.circuits_.Length - 1)
					{
						title = LT("第<0>戦<1>",title);
					}
					else
					{
						title = LT("第<0>戦 <1>",(entry_.nextCircuit_+1)+"\t"+title);
					}
				}
				else
				{
					title = entry_.GetName(false,-1);
				}
                // This pushes the result dialog for the entry and advances in the same frame.
                dialog_ = new SubForm(MODE_RESULT_RIVAL);
                dialog_.entry_ = entry_;
                Push(dialog_);
				NextMode();
			}
            if(this.controlTower_.Size() > 0)
            {
                // Only the first control tower entry ages, and it is removed once its counter
                // passes 13; later entries wait their turn in queue order.
                int[] info = (int[])this.controlTower_.FirstElement();
                info[0]++;
                if(info[0] > 13)
                {
                    this.controlTower_.RemoveElementAt(0);
                }
            }
			if(state_ == 2)
            {
                // During the race, the soft labels come from the pair stored for the current
                // state, each used as an index into AppData.softLabels_.
                this.SetSoftLabel(AppData.softLabels_[this.softLabels_[this.state_][0]],AppData.softLabels_[this.softLabels_[this.state_][1]],null,null);
            }
			return true;
		}
	}
}
