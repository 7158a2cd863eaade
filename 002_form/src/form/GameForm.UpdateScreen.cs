/*
 * One pass of the game screen's per-frame update: it returns true to keep the form running, or the
 * result of pushing another form. Each call first handles any dialog that has just closed, then
 * the background worker's state, and then a short boot sequence counted in `frame_`. After that it
 * runs shared upkeep and the input handling for the current `state_` (normal view, build, replace,
 * road building, destruction). It ends with car-development, tutorial-event and garage
 * bookkeeping, and then runs the per-step `_update(int)` overload one or more times. Most game
 * progress is read from and written to numbered slots of `apdat_.save_`, and many branches return
 * early, so later sections only run on frames where earlier ones did not exit.
 */
using System;
using game;
using game.ui;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using game.map;
using cfg;
using main;
using bririlin.common.cfg;
using system.billing;
using system.billing.ui;
using system.tapjoy;
using system.form;
using data;

namespace form
{

	public partial class GameForm : MyFormBase, JRunnable
	{

		/// <summary>
		/// `errFunc_` is 1 while this method runs and set to -1 before several exits, and
		/// `errLine_` records the last section reached. Dialog results are read from `dialog_`,
		/// which an earlier call stored when it pushed the dialog.
		/// </summary>
		private bool _update()
		{
			// The view height is recomputed on every call from the configured screen height, so a
			// later change to `VIEW_Y` takes effect on the next frame.
			VIEW_H = MyConfig.GAMESCREEN_HEIGHT - VIEW_Y - 20;
			errFunc_ = 1;
			errLine_ = 0;
			// This one-shot flag is cleared before the purchase starts, so the billing item is
			// bought once per time the flag is raised.
			if (GameDefines.IsBuyVipForUGUI) {
				GameDefines.IsBuyVipForUGUI = false;
				BillingItem billingItem = BillingManager.GetInstance ().GetItem (1);
				BuyBillingItem (billingItem);
			}

			
			if (Config.DEBUG && canvas_.CheckKeyPulse (1))
			{
				errFunc_ = -1;
				return formMan_.Push (new DebugForm ());
			}
			
			// While save slot 118 is 1, every call returns here, so no dialog, worker, state or
			// input handling runs.
			if (apdat_.save_.ints [118] == 1) {
				return true;
			}
			errLine_ = 2000;
			// A dialog that has closed is handled once here and then cleared at the end of this
			// block. The 105 branch and the insufficient-money exits of 8004 and 8005 return
			// before reaching the clear.
			if (dialog_ != null) {
				if (dialog_.dialogId_ == 100) {
					if (dialog_.result_ == 1) {
						TransportMode ();
					}
				}  else if (dialog_.dialogId_ == 105) {
					formMan_.RemoveAllForms ();
					string packageName = IApplication.GetCurrentApp ().GetPackageName ();
					// Drops the last character of the package name before building the market URI.
					// For a name of length n, `SubstringJ(0, n - 1)` keeps the first n-1
					// characters.
					packageName = packageName.SubstringJ (0, StringEx.Length (packageName) - 1);
					Canvas.OpenBrowser ("market://details?id=" + packageName);
					return true;
				}else if (dialog_.dialogId_ == 106) {
					if (dialog_.result_ == 0) {
						BuildRun ();
					}
				} else if (dialog_.dialogId_ == 8002) {
					if (dialog_.result_ == 0) {
						apdat_.save_.ints [75] = 2;
					} else {
						apdat_.save_.ints [75] = 0;
						apdat_.save_.ints [74] = 21;
						apdat_.ExecEvent (343, null, null);
					}
					apdat_.AutoSave ();
					if (dialog_.result_ == 0) {
						string packageName = IApplication.GetCurrentApp ().GetPackageName ();
						Canvas.OpenBrowser ("market://details?id=" + packageName);
					}
				} else if (dialog_.dialogId_ == 8004) {
					// `value1_` of dialog 8004 carries the amount to pay. If money is short, the
					// shortage dialog and the promoter dialog are pushed again and nothing is
					// deducted.
					int httpNo = dialog_.value1_;
					if (dialog_.result_ == 0) {
						if (!apdat_.CheckMoney (httpNo)) {
							Push (SubForm.MakeDialog (LT ("契約金が不足しています"), 0, (long)httpNo));
							Push (apdat_.PushPromoterDialog ());
							return true;
						}
						apdat_.SubMoney (httpNo, true);
						apdat_.itemData_ [83].SubStock (1);
						apdat_.ExecEvent (384, null, null);
					} else {
						if (!apdat_.CheckAlreadyEvent (385)) {
							apdat_.ExecEvent (385, null, null);
						} else {
							apdat_.ExecEvent (448, null, null);
						}
						apdat_.save_.lngs [13] = AppData.GetTimeMillis ();
					}
					apdat_.AutoSave ();
				} else if (dialog_.dialogId_ == 8005) {
					// Save slot 16 picks between two variants: 0 uses item 84 and events
					// 395/396/449, and any other value uses item 85 and events 400/401/450.
					int num = apdat_.save_.ints [16];
					int httpNo = dialog_.value1_;
					if (dialog_.result_ == 0) {
						if (!apdat_.CheckMoney (httpNo)) {
							Push (SubForm.MakeDialog (LT ("費用が不足しています"), 0, (long)httpNo));
							Push (apdat_.PushMovingDialog ());
							return true;
						}
						apdat_.SubMoney (httpNo, true);
						apdat_.itemData_ [(num == 0) ? 84 : 85].SubStock (1);
						apdat_.ExecEvent ((num == 0) ? 395 : 400, null, null);
					} else {
						int eventNo = (num == 0) ? 396 : 401;
						if (apdat_.CheckAlreadyEvent (eventNo)) {
							eventNo = ((num == 0) ? 449 : 450);
						}
						apdat_.ExecEvent (eventNo, null, null);
						apdat_.save_.lngs [14] = AppData.GetTimeMillis ();
					}
				} else if (dialog_.dialogId_ == 8010) {
					SubForm subForm;
					if (dialog_.result_ == 0) {
						subForm = new SubForm (179);
						subForm.chara_ = apdat_.GetCollaboChara ();
						Push (subForm);
					} else if (apdat_.GetCollabo () == AppData.Collabos.CookieRun) {
						apdat_.ExecEvent (499, null, null);
					} else {
						apdat_.ExecEvent (506, null, null);
					}
				}
				dialog_ = null;
			}// end dialog_ != null
			// Worker handshake: `thState_` 1 means the worker is still running, so the frame stops
			// here. 2 means it finished, and an autosave follows in mode 2. 3 means it failed, and
			// in mode 0 the stored exception is rethrown.
			if (thState_ != 0) {
				if (thState_ == 1) {
					return true;
				}
				try {
					if (thState_ == 2) {
						if (thMode_ == 2) {
							apdat_.AutoSave ();
						}
					} else if (thState_ == 3 && thMode_ == 0) {
						if (thExp_ != null) {
							throw thExp_;
						}
						throw new System.Exception (thExp_.ToString ());
					}
				} finally {
					thResult_ = null;
					thState_ = 0;
				}
			}
			// state_ = 5
			errLine_ = 2001;
			// State 5 waits out five frames: calls with `frame_` 1 to 5 return at once, and the
			// sixth switches to state 1.
			if (state_ == 5) {
				frame_++;
				if (frame_ > 5) {
					ChangeState (1);
				} else {
					errFunc_ = -1;
					return true;
				}
			}
			// state_ = 0
			if (state_ == 0) {
				// Each pass of this loop either returns or breaks, so it runs once per call, and
				// `frame_` moves the boot sequence forward one step per frame.
				while (true) {
					// `i` restarts at 3 and each post-increment moves to the next step. `frame_` 3
					// checks the daily login news, 4 updates the match log, 5 updates boot days,
					// and 6 or more finishes the boot once `startFrame_` is at least 6.
					int i = 3;
					frame_++;
					if (frame_ == i++) {
						bool flag = false;
						long timeMillis = AppData.GetTimeMillis ();
						// News is due when none has been shown yet or when the first three
						// calendar fields of the last shown time and of now differ. Sub-form 126
						// is pushed only when counter slot 93 is already above 0, but the counter
						// rises on every due day, so the very first due day shows nothing.
						if (this.loginNewsDate_ == 0L) {
							flag = true;
						} else {
							int[] calendar = Util.ArrayCopy (apdat_.GetCalendar (this.loginNewsDate_, false));
							int[] calendar2 = Util.ArrayCopy (apdat_.GetCalendar (timeMillis, false));
							if (calendar [0] != calendar2 [0] || calendar [1] != calendar2 [1] || calendar [2] != calendar2 [2]) {
								flag = true;
							}
						}
						if (flag) {
							int[] calendar3 = apdat_.GetCalendar (timeMillis, false);
							this.loginNewsDate_ = timeMillis;
							if (apdat_.save_.ints [93] > 0) {
								SubForm subForm = new SubForm (126);
								subForm.list1_ = Util.ArrayCopy (calendar3);
								Push (subForm);
							}
							apdat_.save_.ints[93]++;
						}
						if (!apdat_.IsTopForm (this)) {
							return true;
						}
					}
					// Runs only when save slot 83 is 1. The worker is started in mode 2 when a
					// match needs sending or the first update has not happened yet, and the
					// `thState_` block above then handles its completion.
					if (frame_ == i++ && apdat_.save_.ints [83] == 1) {
						apdat_.UpdateMatchLog ();
						if (apdat_.IsSendMatch () || !initialMatchUpdate_) {
							ThreadStart (2);
							return true;
						}
					}
					if (frame_ == i++) {
						UpdateBootDays ();
						if (!apdat_.IsTopForm (this)) {
							return true;
						}
					}
					// Final boot step: it marks slot 106, sets a wait of 10 for `eventWait_`, and
					// fires the one-off events that are pending in slots 137, 139 and 145. Then it
					// moves to state 1 and leaves the loop.
					if (frame_ >= (i++) && startFrame_ >= 6) {

						apdat_.save_.ints [106] = 1;
						eventWait_ = 10;
						if (apdat_.save_.ints [137] == 1) {
							AppearChindon ();
						}
						if (apdat_.save_.ints [139] == 1) {
							apdat_.ExecEvent (471, null, null);
							apdat_.save_.ints[139]++;
						}
						if (apdat_.save_.ints[145] > 0) {
							// Slot 145 holds a count that is passed to event 480 both as text and
							// as a one-element array, and it is cleared afterwards so the event
							// fires once.
							apdat_.ExecEvent (480, string.Empty + apdat_.save_.ints[145], new int[]{apdat_.save_.ints[145]});
							apdat_.save_.ints[145] = 0;
						}
						// When model 241 has two or more copies in stock and on the map together,
						// one copy is removed: the newest stock entry first, otherwise the last
						// placed building is destroyed. Model 286 then gains one stock, and
						// sub-form 52 is shown with the list {4, id of 286}.
						if ((apdat_.chipModels_[241].stocks_.Count + apdat_.mapFactory_.modelBuildings_[apdat_.chipModels_[241].id_].Count) >= 2) {
							if (apdat_.chipModels_[241].stocks_.Count > 0) {
								apdat_.chipModels_[241].stocks_.RemoveAt (apdat_.chipModels_[241].stocks_.Count - 1);
							} else if (apdat_.mapFactory_.modelBuildings_[apdat_.chipModels_[241].id_].Count > 0) {
								Building building = apdat_.mapFactory_.modelBuildings_[apdat_.chipModels_[241].id_] [apdat_.mapFactory_.modelBuildings_[apdat_.chipModels_[241].id_].Count - 1];
								apdat_.mapFactory_.Destruct (building.mapchip_, true, true, false);
							}
							apdat_.chipModels_ [286].PushStock (1, 0L, string.Empty);
							apdat_.chipModels_ [286].ChangeState (1);
							SubForm subForm = new SubForm (52);
							subForm = new SubForm (52);
							subForm.list1_ = new int[]{ 4, apdat_.chipModels_[286].id_ };
							Push (subForm);
						}
							
						ChangeState (1);
						break;
					}
					errFunc_ = -1;
					return true;
				}
			}
			// 60秒以上进入背景，需要修理背景
			if (AppData.GetTimeMillis () - apdat_.save_.lngs [18] > 60000L) {
				BackgroundRepair ();
			}
			if (state_ == 1 && apdat_.save_.ints [85] == 1) {
				apdat_.save_.ints [85] = 0;
				apdat_.AutoSave ();
			}
			apdat_.save_.lngs[18] = AppData.GetTimeMillis ();//记录背景
			errLine_ = 2002;
			PlayBGM ();// 播放背景音乐
			errLine_ = 2003;
			errLine_ = 2004;
			// Key 4 toggles slot 10 between 0 and 1 (1 becomes 0, 0 becomes 1), but only while
			// system slot 7 is 1.
			if (canvas_.CheckKeyPulse (4) && apdat_.sysSave_.ints [7] == 1) {
				apdat_.save_.ints [10] = (apdat_.save_.ints [10] + 1) % 2;
			}
			errLine_ = 2005;
			// 画面刷新频率
			int num2 = 1;
			if (apdat_.save_.ints [10] == 1) {
				num2 = 2;
			}
			if (state_ != 1) {
				num2 = 1;
			}
			if (Config.DEBUG && canvas_.CheckKeyState (16)) {
				num2 = 20;
				if (canvas_ .CheckKeyState (32)) {
					num2 = 400;
				}
			}
			errLine_ = 2006;
			if (state_ != 3) {
				RaceResult ();
			}
			// Slot 75 drives the review prompt: 1 pushes dialog 8002, 2 runs event 342 once and
			// sets the slot to -1. Both cases end the frame.
			if (apdat_.save_.ints [75] == 1) {
				apdat_.ExecEvent (341, null, null);
				dialog_ = SubForm.MakeDialog (LT ("レビューしますか？\n今なら研究ﾃﾞｰﾀ100PGET!!"), LT ("はい\tあとで"));
				dialog_.dialogId_ = 8002;
				Push (dialog_);
				return true;
			}
			if (apdat_.save_.ints [75] == 2) {
				apdat_.save_.ints [75] = -1;
				apdat_.ExecEvent (342, null, null);
				return true;
			}
			errLine_ = 2017;
			if (apdat_.IsPushSoftLabel (8)) {// 首页
				shopPanel_.Open (false);
				popupPanel_.Close (false);
				errFunc_ = -1;
				return Push (menu_);
			} else {
				if (apdat_.IsPushSoftLabel (3)) {
					errLine_ = 2018;
					DisposeChart ();
					ChangeState (1);
					errLine_ = 2019;
				} else if (apdat_.IsPushSoftLabel (25)) {
					shopPanel_.Close (false);
					popupPanel_.Close (false);
				} else if (apdat_.IsPushSoftLabel (34)) {
					// 开始比赛
					int num3 = 0;
					// Race start: the entry counts of all non-null entries are summed. Only when
					// that sum is 0 is the garage checked: with no cars, event 221 runs and the
					// menus close; with no car in state 0, event 222 runs.
					for (int j = 0; j < apdat_.entryData_.Length; j++) {
						if (apdat_.entryData_ [j] != null) {
							num3 += apdat_.entryData_ [j].entryCount_;
						}
					}
					if (num3 == 0) {
						int num4 = 0;
						int num5 = 0;
						for (int k = 0; k < apdat_.garage_.Count; k++) {
							if (apdat_.garage_ [k].state_ == 0) {
								num5++;
							}
							num4++;
						}
						if (num4 == 0) {
							apdat_.ExecEvent (221, null, null);
							return apdat_.RemoveAllMenuForms ();
						}
						if (num5 == 0) {
							apdat_.ExecEvent (222, null, null);
							return true;
						}
					}
					// Slot 22 equal to -1 opens sub-form 122 instead of going straight to
					// `ProgramMode`.
					if (apdat_.save_.ints [22] == -1) {
						Push (new SubForm (122));
					} else {
						apdat_.frmGame_.ProgramMode ();
					}
					return true;
				}
			}
			// Only the first queued gift is handled. Its character index goes into slot 8 and the
			// character's name is passed to event 313, and this stops once event 313 counts as
			// already run.
			if (apdat_.audienceGifts_.Count > 0 && !apdat_.CheckAlreadyEvent (313)) {
				apdat_.save_.ints [8] = (int)apdat_.audienceGifts_ [0] [0];
				apdat_.ExecEvent (313, apdat_.characters_ [(int)apdat_.audienceGifts_ [0] [0]].name_, null);
			}

			UpdateFactoryObjects ();
			errLine_ = 2020;
			// Every 200th call, each building that has flag 8388608 set and no `linkedGate_` gets
			// balloon 35.
			this.wayCheckTime_++;
			if (this.wayCheckTime_ % 200 == 0) {
				for (int i = 0; i < apdat_.mapFactory_.buildings_.Size (); i++) {
					Building building2 = (Building)apdat_.mapFactory_.buildings_.ElementAt (i);
					if (building2.Check (8388608) && !building2.linkedGate_) {
						building2.SetFukidashi (35, 40);
					}
				}
			}

			// 游戏界面
			if (state_ == 1) {
				// Divisor that turns milliseconds into seconds for the ad timer.
				long num6 = 1000;
				// Ad result codes: 3 shows a load-failure dialog, and 2 restarts the cooldown by
				// storing the current second in system slot 25 and credits the reward coins.
				// Either code is reset to 0 after it is handled.
				if (ThirdPartyPlatform.JifenADShow == 3) {
					ThirdPartyPlatform.JifenADShow = 0;
					Log.Info ("ShowOffer[FAILED]");
					Push (SubForm.MakeDialog ("加载视频广告失败\n请等待两秒再尝试点击"));
				} else if (ThirdPartyPlatform.JifenADShow == 2) {
					ThirdPartyPlatform.JifenADShow = 0;
					apdat_.sysSave_.ints [25] = GameDefines.AD_TIME;
					MyTapjoy instance = MyTapjoy.GetInstance ();
					instance.AddBalance (ThirdPartyPlatform.JifenADShowCoin);
				}
				GameDefines.AD_TIME = (int)(AppData.GetTimeMillis () / num6);
				// Remaining time is the maximum minus the seconds since the stored start. For
				// example, with the start stored 100 seconds ago, the remaining time is
				// `AD_MAXTIME` - 100.
				GameDefines.AD_REMAINTIME = GameDefines.AD_MAXTIME - (GameDefines.AD_TIME - apdat_.sysSave_.ints [25]);
				// 如果时间到达小于0，则不能观看视频
				if (GameDefines.AD_TIME < -10L) {
					GameDefines.AD_REMAINTIME = 0;
				}
				if (TapjoyForm.AcquireBalance ()) {
					return true;
				}
				// `playChime_` remembers the previous frame, so sound 55 plays only on the frame
				// when room object 8 appears, not on every frame it stays.
				if (GetRoomObject (8) != null) {
					if (!playChime_) {
						apdat_.PlaySe (55);
					}
					playChime_ = true;
				} else {
					playChime_ = false;
				}
				if (frame_ > 15) {
					// Pending points in slot 62 move into the current points in slot 61 a little
					// each frame: about 1/30 of the next threshold, at least 1, and at most what
					// is still needed. For example, a threshold of 300 with 250 points held moves
					// 10. With no next rank (-1), all pending points move and slot 61 is reset to
					// 0.
					if (apdat_.save_.ints [62] > 0) {
						int nextRankPoint = apdat_.GetNextRankPoint (-1);
						int num7 = apdat_.save_.ints [62];
						if (nextRankPoint != -1) {
							num7 = main.AppData.Clamp (nextRankPoint / 30, 1, nextRankPoint - apdat_.save_.ints [61]);
						}
						apdat_.save_.ints [61] += num7;
						apdat_.save_.ints [62] -= num7;
						if (nextRankPoint == -1) {
							apdat_.save_.ints [61] = 0;
						}
					}
					// Every threshold that fits is consumed, raising rank slot 53 once per
					// threshold. The rank is then put back to its old value and the difference is
					// passed to `RankUp`, which ends the frame.
					int num = apdat_.save_.ints [53];
					while (true) {
						int nextRankPoint2 = apdat_.GetNextRankPoint (-1);
						if (nextRankPoint2 == -1) {
							break;
						}
						// 如果需要升级
						if (nextRankPoint2 <= apdat_.save_.ints [61]) {
							apdat_.save_.ints [61] -= nextRankPoint2;
							apdat_.save_.ints [53]++;
						} else {
							break;
						}
					}
					if (num < apdat_.save_.ints [53]) {
						int ranks = apdat_.save_.ints [53] - num;
						apdat_.save_.ints [53] = num;
						apdat_.RankUp (ranks);
						return true;
					}
				}// end frame > 15
				bool flag2 = false;
				// Cached rank and technology levels are compared each frame. Any change restarts
				// the rank or technology update, and the incremental update runs on every frame.
				// The cache is sized lazily to the technology array.
				if (lastCheckTechnology_ == null) {
					lastCheckTechnology_ = new int[apdat_.technologyData_.Length];
				}
				if (lastCheckRank_ != apdat_.save_.ints [53]) {
					lastCheckRank_ = apdat_.save_.ints [53];
					flag2 = true;
				}
				for (int j = 0; j < apdat_.technologyData_.Length; j++) {
					if (apdat_.technologyData_ [j].level_ != lastCheckTechnology_ [j]) {
						lastCheckTechnology_ [j] = apdat_.technologyData_ [j].level_;
						flag2 = true;
					}
				}
				if (flag2) {
					apdat_.StartUpdateRankOrTechnology ();
				}
				apdat_.UpdateRankOrTechnology (true);
				// From frame 90 on, every 60 frames (90, 150, ...) the active collaboration race
				// event is fired if it exists and has not run yet.
				if (frame_ > 60 && frame_ % 60 == 30) {
					int collaboRaceEvent = apdat_.GetCollaboRaceEvent ();
					if (collaboRaceEvent != -1 && !apdat_.CheckAlreadyEvent (collaboRaceEvent)) {
						apdat_.ExecEvent (collaboRaceEvent, null, null);
					}
				}
				MoveCursor ();
				// Every 20 frames, the first building of model 204 gets an upgrade balloon. This
				// needs the building to be idle and upgradable, an idle carpenter to exist, and
				// more than 21600000 ms (six hours) since the last balloon.
				if (apdat_.mapFactory_.modelBuildings_ [204].Count > 0 && frame_ % 20 == 15) {
					Building building3 = apdat_.mapFactory_.modelBuildings_ [204] [0];
					if (!building3.isConstruct_ && !building3.isUpgrade_ && AppData.GetTimeMillis () - lastLaboUpgradePopup_ > 21600000L
					    && apdat_.GetIdleCarpenters () > 0 && building3.IsUpgradePossible ()) {
						Seb seb = building3.GetSeb (-1);
						short[] boundingRect = seb.GetBoundingRect (building3.frame_);
						int drawX = building3.mapchip_.GetDrawX ();
						int drawY2 = building3.mapchip_.GetDrawY ();
						int width = (int)boundingRect [2];
						int height = (int)boundingRect [3];
						// These offsets and the scaled view size (`VIEW_W` and `VIEW_H` times 100
						// / `scale_`) test whether the building's bounding rectangle lies inside
						// the visible view, with 20-unit margins and a bottom band of 3000 /
						// `scale_` left out.
						int num8 = (VIEW_X - camX_);
						int num9 = VIEW_Y - camY_; 
						int num10 = VIEW_W * 100 / scale_; //总宽度
						int num11 = VIEW_H * 100 / scale_; // 总高度
						if ((0 < drawX + boundingRect [0] + num8 + 20) &&
						    (drawX + width + boundingRect [0] + num8 - 20 < num10) &&
						    (0 < drawY2 + boundingRect [1] + num9 - 20) &&
						    (drawY2 + boundingRect [1] + num9 - 20 < num11 - 3000 / this.scale_)) {
							building3.SetFukidashi (60, 60);
							this.lastLaboUpgradePopup_ = main.AppData.GetTimeMillis ();
						}
					}
				}// end 20 == 15
			} else {
				if (state_ == 6) {
					MoveCursor ();
					AutoRotateBuilde ();
					MapChip cursorChip = GetCursorChip ();
					// The build effect is cancelled when the cursor leaves the map or moves off
					// the cell where the effect started.
					if (cursorChip == null || (buildEffectWait_ > 0 &&
					    (cursorChip.GetXi () != buildEffectX_ || cursorChip.GetYi () != buildEffectY_))) {
						buildEffectWait_ = 0;
					}
					if (canvas_.CheckKeyPulse (1048576) && cursorChip != null) {

						ChipModel chipModel = apdat_.chipModels_ [buildNo_];
						if (IsBuildPossible (buildNo_, cursorChip.GetXi (), cursorChip.GetYi ())) {
							if (chipModel.buildCost_ > apdat_.save_.lngs [0]) {
								return Push (LT ("資金が足りません"), 0, chipModel.buildCost_);
							}
							// Models with flag 8388608 need a link check. If the link is missing,
							// event 427 runs the first time and building still goes ahead; later,
							// a yes/no dialog 106 is pushed instead, and `BuildRun` happens when
							// that dialog returns result 0.
							if (chipModel.Check (8388608L)) {
								bool flag3 = CheckLink (cursorChip, chipModel);
								if (!flag3) {
									if (!apdat_.CheckAlreadyEvent (427)) {
										apdat_.ExecEvent (427, chipModel.name_, null);
									} else {
										dialog_ = SubForm.MakeDialog (LT ("道がありませんが、\n建築しますか？"), LT ("はい\tいいえ"));
										dialog_.dialogId_ = 106;
										return Push (dialog_);
									}
								}
							}
							BuildRun ();
						} else {
							// The reason code from `GetBuildPossible` is turned into the
							// explanation text of the dialog.
							int buildPossible = GetBuildPossible (buildNo_, cursorChip.GetXi (), cursorChip.GetYi ());
							return Push (SubForm.MakeDialog (GetBuildImpossibleExplain (buildPossible)));
						}
					} else if (apdat_.IsPushSoftLabel (3)) {
						apdat_.RemovePopupMessages (100);
						ChangeState (1);
					} else if (apdat_.IsPushSoftLabel (28)) {
						buildRotate_ = true;
						RotateBuildModel ();
					}
				} else {
					if (state_ == 9) {
						MoveCursor ();
						if (buildNo_ != -1) {
							AutoRotateBuilde ();
						}
						// Replace mode: with no building picked (`buildNo_` -1), a tap on a valid
						// cell picks it up through `ReplaceMode(chip)`. With one picked, tapping
						// the original cell in the original frame cancels through
						// `ReplaceMode(null)`.
						MapChipF mapChipF = GetCursorChip () as MapChipF;
						if (canvas_.CheckKeyPulse (1048576) && mapChipF != null) {
							bool flag4 = false;
							if (buildNo_ != -1) {
								if (mapChipF.GetXi () == replaceFromX_ && mapChipF.GetYi () == replaceFromY_ && mapChipF.GetFrame () == buildFrame_) {
									ReplaceMode (null);
								} else {
									ChipModel chipModel2 = apdat_.chipModels_ [buildNo_];
									// The chip the building came from is passed to the placement
									// check, so the placement is judged with that source cell
									// taken into account.
									MapChipF toMapChip = (MapChipF)apdat_.mapFactory_.mapchips_ [replaceFromY_] [replaceFromX_] [0];
									if (IsBuildPossible (buildNo_, mapChipF.GetXi (), mapChipF.GetYi (), toMapChip)) {
										if (0u > apdat_.save_.lngs [0]) {
											return Push (LT ("資金が足りません"), 0, 0L);
										}
										if (chipModel2.Check (8388608L)) {
											bool flag5 = CheckLink (mapChipF, chipModel2);
											if (!flag5) {
												if (!apdat_.CheckAlreadyEvent (427)) {
													apdat_.ExecEvent (427, chipModel2.name_, null);
												} else {
													dialog_ = SubForm.MakeDialog (LT ("道がありませんが、\n建築しますか？"), LT ("はい\tいいえ"));
													dialog_.dialogId_ = 106;
													return Push (dialog_);
												}
											}
										}
										BuildRun ();
									} else {
										int buildPossible2 = GetBuildPossible (buildNo_, mapChipF.GetXi (), mapChipF.GetYi ());
										return Push (SubForm.MakeDialog (GetBuildImpossibleExplain (buildPossible2)));
									}
								}
							} else if (IsBuildPossible (buildNo_, mapChipF.GetXi (), mapChipF.GetYi ())) {
								ReplaceMode (mapChipF);
							}
						} else if (apdat_.IsPushSoftLabel (3)) {
							apdat_.RemovePopupMessages (100);
							ChangeState (1);
						} else if (apdat_.IsPushSoftLabel (28)) {
							buildRotate_ = true;
							RotateBuildModel ();
						}
					} else if (state_ == 7) {
						MoveCursor ();
						// Road building takes two taps. The first stores the start cell, but only
						// if it lies inside the map. The second charges the price of the whole
						// route and builds every cell of the route that still passes the build
						// check.
						int[] curCellLocation = GetCurCellLocation ();
						if (canvas_.CheckKeyPulse (1048576)) {
							string name_ = apdat_.chipModels_ [buildNo_].name_;
							bool flag6 = curCellLocation [1] < 0 || apdat_.mapFactory_.GetHeightNum () <= curCellLocation [1] || curCellLocation [0] < 0 || apdat_.mapFactory_.GetWidthNum () <= curCellLocation [0];
							// -1代表不存在索引
							if (buildRoadStartX_ == -1) {
								if (!flag6) { // 坐标均大于0
									buildRoadStartX_ = curCellLocation [0];
									buildRoadStartY_ = curCellLocation [1];
								}
							} else {
								// 如果不等于-1代表起点坐标修建完毕,最终控制道路的修建
								int buildRoadPrice = GetBuildRoadPrice (buildNo_);
								if (buildRoadPrice > apdat_.save_.lngs [0]) {
									return Push (LT ("資金が足りません"), 0, buildRoadPrice);
								}
								apdat_.SubMoney (buildRoadPrice, true);
								BuildBefore ();
								// Map updates are paused while the cells are built and turned back
								// on before the offscreen buffer is rebuilt, so the buffer is
								// redrawn once after all cells are placed.
								apdat_.mapFactory_.update_ = false;
								Vector buildRoadList = GetBuildRoadList ();
								for (int j = 0; j < buildRoadList.Size (); j++) {
									int[] array2 = (int[])buildRoadList.ElementAt (j);
									MapChip mapChip = apdat_.mapFactory_.mapchips_ [array2 [1]] [array2 [0]] [0];
									if (IsBuildPossible (apdat_.chipModels_ [buildNo_].id_, mapChip.GetXi (), mapChip.GetYi ())) {
										mapChip = apdat_.mapFactory_.Build (buildNo_, array2 [0], array2 [1], null, false);
									}
								}
								apdat_.mapFactory_.update_ = true;
								ResetOffscreen ();
								BuildMode (buildNo_, false);
								BuildAfter ();
							}
						} else if (apdat_.IsPushSoftLabel (3)) {
							apdat_.RemovePopupMessages (100);
							ChangeState (1); // 返回游戏首页
						} else if (apdat_.IsPushSoftLabel (24)) {
							// Label 24 discards the stored start cell, so the next tap picks a new
							// start.
							apdat_.RemovePopupMessages (100);
							buildRoadStartX_ = -1;
							buildRoadStartY_ = -1;
						}
					} else if (state_ == 8) {
						MoveCursor ();
						MapChip mapChip2 = GetCursorChip ();
						if (mapChip2 == null || (buildEffectWait_ > 0 &&
						    (mapChip2.GetXi () != buildEffectX_ || mapChip2.GetYi () != buildEffectY_))) {
							buildEffectWait_ = 0;
						}
						if (canvas_.CheckKeyPulse (1048576) && mapChip2 != null) {
							bool flag7 = false;
							int num12 = 0;
							// Destruction only reacts to chips with flag 256. A cell with flag
							// 2097152 starts a range removal and remembers its model; any other
							// cell is removed on its own for its model's `removalCost_`.
							if (mapChip2.Check (256)) {
								int[] curCellLocation2 = GetCurCellLocation ();
								if (buildRoadStartX_ != -1) {
									// Second tap of a range removal: it pays
									// `GetDestructRoadPrice` and removes only the route cells
									// whose model matches the remembered one. Cells from one row
									// above the factory chip's first row downward are skipped.
									num12 = GetDestructRoadPrice (destructRoadModel_);
									if (num12 > 0 && num12 > apdat_.save_.lngs [0]) {
										flag7 = true;
									} else {
										BuildBefore ();
										apdat_.mapFactory_.update_ = false;
										apdat_.SubMoney (num12, true);
										Vector roadList = GetBuildRoadList ();
										for (int k = 0; k < roadList.Size (); k++) {
											int[] array3 = (int[])roadList.ElementAt (k);
											MapChip mapChip3 = apdat_.mapFactory_.mapchips_ [array3 [1]] [array3 [0]] [0];
											ChipModel model = mapChip3.GetModel ();
											int yi = apdat_.mapFactory_.GetFactoryChip ().mapchips_ [0] [0].GetYi ();
											bool flag8 = yi - 1 <= mapChip3.GetYi ();
											if (flag8) {
												continue;
											}
											if (model != null) {
												if (model.id_ == destructRoadModel_) {
													apdat_.mapFactory_.Destruct (mapChip3, false, true, false);
												}
											}
										}
										apdat_.mapFactory_.update_ = true;
										ResetOffscreen ();
										DestructMode (false);
										BuildAfter ();
									}
								} else {
									bool flag9 = curCellLocation2 [1] < 0 || apdat_.mapFactory_.GetHeightNum () <= curCellLocation2 [1] || curCellLocation2 [0] < 0 || apdat_.mapFactory_.GetWidthNum () <= curCellLocation2 [0];
									if (!flag9) {
										MapChip mapChip4 = apdat_.mapFactory_.mapchips_ [curCellLocation2 [1]] [curCellLocation2 [0]] [0];
										if (mapChip4.Check (2097152)) {
											destructRoadModel_ = mapChip4.GetModelId ();
											buildRoadStartX_ = curCellLocation2 [0];
											buildRoadStartY_ = curCellLocation2 [1];
										} else {
											num12 = mapChip4.GetModel ().removalCost_;
											if (!apdat_.CheckMoney (num12)) {
												flag7 = true;
											} else {
												BuildBefore ();
												apdat_.PlaySe (50);
												apdat_.SubMoney (num12, true);
												// A removed building is returned to its model's
												// stock with its level, date and name, so it can be
												// placed again later.
												if (mapChip2.Check (64)) {
													Building building4 = ((MapChipF)mapChip2).GetBuilding ();
													if (building4 != null) {
														int modelId = mapChip2.GetModelId ();
														apdat_.chipModels_ [modelId].PushStock (building4.level_, building4.date_, building4.name_);
													}
												}
												apdat_.mapFactory_.Destruct (mapChip4, true, true, false);
												DestructMode (false);
												BuildAfter ();
											}
										}
									}
								}
								// Both removal paths set `flag7` when money is short, and the same
								// shortage dialog then shows the price.
								if (flag7) {
									return Push (LT ("資金が足りません"), 0, num12);
								}
							}
						} else if (apdat_.IsPushSoftLabel (3)) {
							apdat_.RemovePopupMessages (100);
							ChangeState (1);
						}
					}
				}
			}
			errLine_ = 2021;
			// For each group that is developing a car, non-zero part counters rise by one per
			// frame. Parts up to `mecTime_` * part count / `mecMaxTime_` (capped at the last
			// index) are started at 1. For example, 5 parts with time 30 of 100 gives 150 / 100 =
			// 1, so parts 0 and 1 are started.
			for (int j = 0; j < apdat_.groups_.Length; j++) {
				Group group = apdat_.groups_[j];
				if (group.car_ != null && group.car_.IsDevelop ()) {
					for (int k = 0; k < group.devCarParts_.Length; k++) {
						if (group.devCarParts_ [k] != 0) {
							group.devCarParts_ [k]++;
						}
					}
					if (group.mecMaxTime_ > 0) {
						int num13 = AppData.ClampMax (group.mecTime_ * group.devCarParts_.Length / group.mecMaxTime_, group.devCarParts_.Length - 1);
						for (int l = 0; l <= num13 && l < group.devCarParts_.Length; l++) {
							if (group.devCarParts_ [l] == 0) {
								group.devCarParts_ [l] = 1;
							}
						}
					}
				}
			}
			errLine_ = 2022;
			// One-time tutorial events: 213 fires when `apdat_.store_` holds a type-1 pack, and
			// 326 when the `Store` instance holds a type-4 item with flag 4.
			if (!apdat_.CheckAlreadyEvent (213)) {
				bool flag10 = false;
				foreach (DataPack current in apdat_.store_.stock_) {
					if (current.type_ == 1) {
						flag10 = true;
						break;
					}
				}
				if (flag10) {
					apdat_.ExecEvent (213, null, null);
				}
			}
			if (!apdat_.CheckAlreadyEvent (326)) {
				Store store = Store.GetInstance ();
				foreach (DataPack current2 in store.stock_) {
					if (current2.type_ == 4 && current2.Get<ItemData> ().Check (4L)) {
						apdat_.ExecEvent (326, null, null);
						break;
					}
				}
			}
			// Checked every 20 frames: event 327 fires when three times the highest fuel cost
			// among cars in state 0 reaches the current fuel and the held plus pending points are
			// still short of the next rank. For example, a cost of 40 against 100 fuel gives 120 ≥
			// 100.
			if (!apdat_.CheckAlreadyEvent (327) && frame_ % 20 == 5) {
				int num14 = 0;
				for (int k = 0; k < apdat_.garage_.Count; k++) {
					Car car = apdat_.garage_ [k];
					if (car.state_ == 0 && num14 < car.GetFuelCost (true)) {
						num14 = car.GetFuelCost (true);
					}
				}
				if (num14 * 3 >= apdat_.GetFuel ()) {
					int num15 = apdat_.save_.ints [61] + apdat_.save_.ints [62];
					int nextRankPoint3 = apdat_.GetNextRankPoint (-1);
					if (nextRankPoint3 == -1 || num15 < nextRankPoint3) {
						apdat_.ExecEvent (327, null, null);
					}
				}
			}
			errLine_ = 2023;
			errLine_ = 2024;
			if (!apdat_.CheckAlreadyEvent (218) && BitUtil.Check (apdat_.save_.ints [6], 1)) {
				apdat_.ExecEvent (218, null, null);
			}
			errLine_ = 2025;
			// A car that is developing or in state 2 or 4 but belongs to no group is put back to
			// state 0.
			for (int j = 0; j < apdat_.garage_.Count; j++) {
				Car car2 = apdat_.garage_ [j];
				if (car2.IsDevelop () || car2.state_ == 2 || car2.state_ == 4) {
					int carGroup = apdat_.GetCarGroup (car2);
					if (carGroup == -1) {
						car2.ChangeState (0);
					}
				}
			}
			apdat_.UpdateUsingItems (true);
			// The per-step update runs `num2` times and stops early once another form is on top.
			for (int j = 0; j < num2; j++) {
				if (!apdat_.IsTopForm (this)) {
					break;
				}
				_update (j);
			}
			errFunc_ = -1;
			// The modulo by `int.MaxValue` keeps the counter from overflowing: it goes back to 0
			// instead of turning negative.
			loopCounter_ = (loopCounter_ + 1) % 2147483647;
			return true;
		}
	}
}
