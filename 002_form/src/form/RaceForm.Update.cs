/*
 * Per-frame update of the race form. It fades a looping crowd sound in and out, starts and stops
 * effect sounds for the car the camera follows, acts on the result of a closed dialog, and reads
 * keys for menus, a double-speed toggle and camera switching. It then advances the race once or
 * several times through _update or _celemonyUpdate, depending on state_. Most of this shares
 * state_, focusIndex_, players_ and the save slots in apdat_. SetCursor keeps the saved cursor
 * inside the map view and centres the camera on it.
 */
using System;

using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;

using surface;

using main;
using data;
using java.lang;
using java.util;

namespace form
{
	public partial class RaceForm : MyFormBase
	{
		public override bool Update()
		{
			// Once error_ is set, the whole frame is skipped, including sound handling, but the
			// form still reports success.
			if(error_) return true;

			// proTime_ holds the start time here; it is turned into the frame's elapsed
			// milliseconds near the end of Update.
			proTime_ = JSystem.CurrentTimeMillis();

			base.Update();

			apdat_.UpdatePlayTime();

			if(formMan_.IsFrameSkipped()) ++frameSkips_;

			// Only the first update sets this; after that it is refreshed at the end of each
			// successful frame.
			if(lastUpdateTime_ == 0L) lastUpdateTime_ = JSystem.CurrentTimeMillis();

			#region ｾﾚﾓﾆｰSE再生

			if(state_ != 4 && state_ != 0)
			{
				// Once raised, zawamekiInside_ steps 1 to 2 to 0 over two frames, so the sound
				// keeps fading in only while something keeps setting it again.
				if(this.zawamekiInside_ > 0) this.zawamekiInside_ = (this.zawamekiInside_ + 1) % 3;
				if(this.zawamekiInside_ > 0)
				{
					if(zawamekiFrame_ < 10) ++zawamekiFrame_;
					else --zawamekiFrame_;
				}
				else
				{
					if(zawamekiFrame_ < 10) --zawamekiFrame_;
					else ++zawamekiFrame_;
				}

				if(zawamekiFrame_ <= 0 || zawamekiFrame_ >= 30) zawamekiFrame_ = 0;

				if(zawamekiFrame_ > 0)
				{
					if(apdat_.resSound_.sound[MODE_CELEMONY].GetState() != 2)
					{
						PlaySe(MODE_CELEMONY);
					}

					int volume = 0;
					// Frames 1 to 9 take the volume from the 0-to-256 easing; from frame 10 the
					// end values are swapped and the frame is offset by 10. The result is then
					// scaled by the sound setting as a percentage: 256 at a setting of 50 gives
					// 128.
					if(zawamekiFrame_ < 10) volume = Graph.Easing(0, 256, 10, zawamekiFrame_, 40);
					else volume = Graph.Easing(256, 0, MODE_RESULT_RIVAL, zawamekiFrame_ - 10, 0);

					apdat_.resSound_.sound[MODE_CELEMONY].SetVolume(volume * GetSoundVolume() / 100);
				}
				else
				{
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[MODE_CELEMONY].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[MODE_CELEMONY]);
					}
				}
			}

			// Written every frame, whatever the race state.
			apdat_.save_.lngs[MODE_WAIT] = AppData.GetTimeMillis();

			#endregion

			#region 集中線SE再生
			if(this.state_ != 1 && this.state_ != 0)
			{
				bool noStateNitro = false;
				bool noStateKers = false;
				bool noStateRapid = false;
				bool noStateRapid2 = false;
				bool nowKairyu = false;

				int brakeSePer = 256;

				// Every effect flag stays false when no car is followed, when the followed car is
				// destroyed or when its volume is 0, so all five sounds below are stopped.
				if(this.focusIndex_ != -1 && !this.players_[this.focusIndex_].destroy_)
				{
					var player = this.players_[this.focusIndex_];

					if(GetSoundVolume(player) > 0)
					{
						if(player.CheckNitro()) noStateNitro = true;

						if(player.CheckKers()) noStateKers = true;

						var geology = player.GetGeology(true);
						// Terrain sounds need a valid geology index and a rapid_ above 3.0. Column
						// 1 of the geology row selects sound 66 or 67.
						if(geology != -1 && player.rapid_ > 3.0f)
						{
							var type = ChipModel.GEOLOGYPARAMS[geology][1];
							if(type == 66) noStateRapid = true;
							if(type == 67) noStateRapid2 = true;
						}
									
						// When both boosts are active, only the nitro sound plays.
						if(noStateKers && noStateNitro) noStateKers = false;						

						// Brake frames 1 and 2, and drifting, keep the full 256. Frames 3 to 6
						// lower it to 200, 128, 64 and 32. Frame 4 at a player volume of 50
						// becomes 128*50/100 = 64.
						if((0 < player.checkBrakeFrame_ && player.checkBrakeFrame_ < 7) || player.drift_)
						{
							nowKairyu = true;
							if(!player.drift_)
							{
								if(player.checkBrakeFrame_ == 3) brakeSePer = 200;
								if(player.checkBrakeFrame_ == 4) brakeSePer = 128;
								if(player.checkBrakeFrame_ == 5) brakeSePer = 64;
								if(player.checkBrakeFrame_ == 6) brakeSePer = 32;
							}
						}

						brakeSePer = (brakeSePer * GetSoundVolume(player)) / 100;

					}
				}	//if this.focusIndex_ != -1

				//nitro
				if(noStateNitro)
				{
					// useJet_ lets the sound start only once per boost. It can start again only
					// after a frame without nitro clears the flag.
					if(apdat_.resSound_.sound[58].GetState() != 2 && !this.useJet_)
					{	PlaySe(58, this.players_[this.focusIndex_]);
						this.useJet_ = true;
					}
				}
				else
				{
					this.useJet_ = false;
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[58].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[58]);
					}
				}

				//kers
				if(noStateKers)
				{
					if(apdat_.resSound_.sound[77].GetState() != 2 && !this.useJet2_)
					{	PlaySe(77, this.players_[this.focusIndex_]);
						this.useJet2_ = true;
					}
				}
				else
				{
					this.useJet2_ = false;
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[77].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[77]);
					}
				}

				//空来流
				if(nowKairyu)
				{
					if(apdat_.resSound_.sound[65].GetState() != 2)
					{
						PlaySe(65, this.players_[this.focusIndex_]);
					}
					// The brake level is scaled a second time, by the overall sound setting.
					apdat_.resSound_.sound[65].SetVolume((brakeSePer * GetSoundVolume()) / 100);

				}
				else
				{
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[65].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[65]);
					}
				}

				//グラベル
				if(noStateRapid)
				{
					if(this.apdat_.resSound_.sound[66].GetState() != 2)
					{
						PlaySe(66, this.players_[this.focusIndex_]);
					}
				}
				else
				{
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[66].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[66]);
					}
				}

				//砂地
				if(noStateRapid2)
				{
					if(this.apdat_.resSound_.sound[67].GetState() != 2)
					{
						PlaySe(67, this.players_[this.focusIndex_]);
					}
				}
				else
				{
					SoundPlayer player = SoundPlayer.GetInstance();
					if(apdat_.resSound_.sound[67].GetState() == 2)
					{
						player.Stop(apdat_.resSound_.sound[67]);
					}
				}
			}	//if this.state_ != 1 & this.state_ != 0
			#endregion

			// A debug pause still lets the sounds update but stops input and simulation.
			if(Config.DEBUG && debugProStop_) return true;

			if(dialog_ != null)
			{
				if(dialog_.dialogId_ == 8003)
				{
					if(dialog_.result_ == 0)
					{
						// Choosing the first option in dialog 8003 starts retry mode at frame 0.
						retryMode_ = 1;
						retryFrame_ = 0;
						PlaySe(52);
					}
					dialog_ = null;
				}
				else if(dialog_.type_ == 132)
				{
					if(dialog_.result_ == 0)
					{
						retryMode_ = 0;
						retryFrame_ = 0;
						if(entry_.type_ == 1 || entry_.type_ == 7)
						{
							apdat_.ExecEvent(139, LT(entry_.GetName(false)));
						}
						else
						{
							apdat_.ExecEvent(138, LT(circuit_.name_));
						}

						// The name passed to the event depends on entry_.type_: types 1 and 7 use
						// the entry name, the others the circuit name.
						entry_.Retire();

						if(entry_.type_ == 1 || entry_.type_ == 7)
						{
							apdat_.save_.ints[127] = 1;

						}
						apdat_.AutoSave();
						modeStack_ = new Vector();	//popするために初期化
						// After this reset the stack holds only 1 and MODE_SCENE_CHANGE, so
						// NextMode works from that pair.
						modeStack_.AddElement(new JInteger(1));
						modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
						NextMode();
					}
					dialog_ = null;
				}
				else if(dialog_.dialogId_ == 8002)
				{
					dialog_ = null;
					// Closing dialog 8002 moves the ceremony to step 3 and saves the game.
					celemonyProcess_ = 3;
					apdat_.SaveGame(false,true);
				}
			}

			try
			{
				if(Config.DEBUG && !Config.PTW && canvas_.CheckKeyPulse(1))
				{
					return formMan_.Push(new DebugForm());
				}

				if(canvas_.CheckKeyPulse(4) && apdat_.sysSave_.ints[7] == 1)
				{
					// Switches save slot 10 between 0 and 1. The toggle works only while system
					// slot 7 is 1.
					apdat_.save_.ints[10] = (apdat_.save_.ints[10] + 1) % 2;
				}

				int repeat = 1;
				if(apdat_.save_.ints[10] == 1) repeat = 2;
				// The doubled speed applies only in state 2. The debug keys below can raise the
				// count further.
				if(state_ != 2) repeat = 1;

				if(Config.DEBUG && canvas_.CheckKeyState(16))
				{
					repeat = MODE_RESULT_RIVAL;
					if(canvas_.CheckKeyState(32))
					{
						repeat = 400;
					}
				}

				// errFunc_ keeps the value 1 if an exception escapes; it becomes -1 only after the
				// loop finishes.
				errFunc_ = 1;
				errLine_ = 0;
				if(apdat_.IsPushSoftLabel(8))
				{
					return Push(menu_);
				}
				if(apdat_.IsPushSoftLabel(7))
				{
					return Push(new SubForm(11));
				}
				if(canvas_.CheckKeyPulse(33554432))
				{
					if(selMenu_ == 0)
					{
						//カメラ追尾切り替え
						{
							int tmp_focus = -1;
							// Searches forward from the next index and wraps around. With 4
							// players and focus 3, it checks 0, 1 and 2 in turn; if all of them
							// are destroyed, the focus stays where it is.
							for(int i = 1 ; i < players_.Length ; i++)
							{
								if(!players_[(focusIndex_+i) % players_.Length].destroy_)
								{
									tmp_focus = (focusIndex_+i) % players_.Length;
									break;
								}
							}
							if(tmp_focus != -1)
							{
								focusIndex_ = tmp_focus;
								TouchEffect effect = view_.AddEffect(2, 0, 0, -1, null);
								effect.arg_ = players_[focusIndex_];
							}
						}
					}
					else if(selMenu_ == 1)
					{
						for(int i = 0 ; i < apdat_.humans_[1].Size() ; i++)
						{
							// Sets showRankWait_ to 40 on every entry in humans_[1] before the
							// menu is opened.
							var h2 = (game.Human)apdat_.humans_[1].ElementAt(i);
							h2.showRankWait_ = 40;
						}
						return Push(menu_);
					}
				}
				for(int loop = 0 ; loop < repeat ; loop++)
				{
					// Stops repeating once another form is on top, for example after _update
					// pushes one.
					if(!apdat_.IsTopForm(this)) break;
					if(state_ == 4)
					{
						_celemonyUpdate(loop);
					}
					else
					{
						if(skipMode_)
						{
							if(state_ == 1 || state_ == 2)
							{
								if(canvas_.CheckKeyPulse(1048576))
								{
									SetSkipMode(false);
								}
								long s = JSystem.CurrentTimeMillis();
								// Skip mode runs at least 3 steps and at most 10. Steps past the
								// third run only within 40 ms of the start, and the loop ends
								// early once state_ becomes 3. The outer repeat loop is then left.
								for(int i = 0, count = 10 ; (i < 3 || JSystem.CurrentTimeMillis() - s < 40L) && i < count && state_ != 3 ; i++)
								{
									_update(i);
								}
								break;
							}
						}
						_update(loop);
					}
				}
				errFunc_ = -1;
				// The modulo wraps the counter back to 0 at int.MaxValue, so it never becomes
				// negative.
				loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			}
			catch(System.Exception e)
			{
				// Logs the random seed and save slots 25 to 28, then rethrows the exception.
				apdat_.AddErrorLog(
					"sedd=" + randomSeed_ + "\n" +
					"entry1=" + apdat_.save_.ints[25] + "," + apdat_.save_.ints[26] + "\n" +
					"entry2=" + apdat_.save_.ints[27] + "," + apdat_.save_.ints[28] + "\n");
				throw e;
			}

			proTime_ = JSystem.CurrentTimeMillis() - proTime_;

			lastUpdateTime_ = JSystem.CurrentTimeMillis();

			return true;
		}

		/// <summary>
		/// Stores the cursor position in save slots 4 and 5, bounded by the map view. It then
		/// places the camera so the cursor sits at the centre of the screen where the view allows.
		/// </summary>
		public void SetCursor(int x, int y)
		{
			game.map.Map	map = apdat_.mapRace_;
			if(map == null) return;
			int w = map.viewX_ + map.viewW_;
			int h = map.viewY_ + map.viewH_;
			// The limits stop 6 pixels short of the right edge and 28 short of the bottom edge.
			// With viewX_ 0 and viewW_ 320, x is bounded by 0 and 314.
			apdat_.save_.ints[4] = AppData.Clamp(x, map.viewX_, w - 6);
			apdat_.save_.ints[5] = AppData.Clamp(y, map.viewY_, h - 6 - 22);
			// The camera's upper bound is the view's far edge minus the game size, so the screen
			// does not run past the map.
			camX_ = AppData.Clamp(apdat_.save_.ints[4] - GetGameWidth()/2, map.viewX_, w - GetGameWidth());
			camY_ = AppData.Clamp(apdat_.save_.ints[5] - GetGameHeight()/2, map.viewY_, h - GetGameHeight());
		}
	}
}
