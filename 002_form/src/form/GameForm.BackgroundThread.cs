/*
 * Part of the main game form that does work outside drawing. It catches up car repairs for the
 * time since the stamp in save_.lngs[18], turns pending notification values into billing tasks or
 * ad screens, runs network connects on a JThread, and opens the shop purchase dialog. ThreadStart
 * and Run share thMode_, thState_, thExp_ and th_. thState_ is 1 while the thread runs, 2 on
 * success, and 3 on failure, with the exception kept in thExp_.
 */
using System;
using System.Collections.Generic;

using bririlin.unity.ui;
using bririlin.unity.util;

using main;
using game;

using system;
using system.billing;
using system.billing.ui;
using system.form;
using system.notification;

using cfg;

using UnityEngine;

using java.io;
using java.lang;
using java.net;


using bririlin.unity.surface;
using bririlin.unity.form;

using Regex = System.Text.RegularExpressions.Regex;
using Match = System.Text.RegularExpressions.Match;

namespace form {
	public partial class GameForm : MyFormBase, JRunnable {
		//	クラス変数.

		private static readonly int[][] softLabels_ = new int[][]{
			new int[] {0,0},
			new int[] {34,8},
			new int[] {0,3},
			new int[] {0,0},
			new int[] {0,0},
			new int[] {0,0},
			new int[] {0,3},
			new int[] {0,3},
			new int[] {0,3},
			new int[] {0,3},
			new int[] {0,0},
			new int[] {0,0}
		};

		/// <summary>
		/// The game view starts 20 pixels down, and VIEW_H is cut by the same 20, so the view
		/// reaches the bottom of the screen.
		/// </summary>
		public static int 
		VIEW_X = 0, 
		VIEW_Y = 20, 
   		VIEW_W = MyConfig.GAMESCREEN_WIDTH, 
   		VIEW_H = MyConfig.GAMESCREEN_HEIGHT - VIEW_Y;

		public static int FCMdtForLimit = 0;

		//	インスタンスメソッド.
		private void BackgroundRepair() {
			// A stamp of zero or less means none was stored, so no repair is simulated; the stamp
			// is still set to the current time at the end.
			if(apdat_.save_.lngs[18] > 0) {
				long now = AppData.GetTimeMillis();
				long time = now - apdat_.save_.lngs[18];
				// If the current time is not later than the stamp, the catch-up is skipped.
				if(time > 0) {
					List<Car> players = new List<Car>();
					// 修理が必要な車群を用意しておく
					foreach(Car car in apdat_.garage_) {
						// Only cars in state 0 or 6 whose durability is below GetSpeck(0, true,
						// true) become repair candidates.
						if (car.state_ == 0 || car.state_ == 6) {
							if (car.durability_ < car.GetSpeck(0, true, true)) {
								players.Add(car);
							}
						}
					}
					// お店が稼働した時間を計算する
					long[] groupTimes = new long[apdat_.groups_.Length];
					for (int i = 0; i < groupTimes.Length; i++) {
						Group group = apdat_.groups_[i];
						if (group.GetMemberNum() <= 0) {
							continue;
						}
						// The remaining work time is read before ProgressGroupWork runs. When that
						// call returns true, the group gets the elapsed time minus this remainder,
						// floored at 0: 600 ms elapsed with 200 ms remaining gives 400.
						long wt1 = group.GetMecWorkRemainTime();
						bool act = ProgressGroupWork(group, false);
						if (act) {
							groupTimes[i] = AppData.ClampMin(time - wt1, 0);
						} else if (group.mecWork_ == 1 || group.mecWork_ == 7 || group.mecWork_ == 3) {
							players.Remove(group.car_);
						}
					}
					// 全車の修理速度を計算する
					List<Car> tmp = new List<Car>();
					// j is set only once, outside the group loop, so each group continues the car
					// rotation where the previous group stopped, using j % players.Count.
					for (int i = 0, j = 0; i < groupTimes.Length; i++) {
						if (groupTimes[i] <= 0) {
							continue;
						}
						Group group = apdat_.groups_[i];
						// Each group tries every candidate at most once, with k counting the
						// tries. When there are no candidates the body never runs, so j % 0 is
						// never computed.
						for (int k = 0; k < players.Count; j++, k++) {
							Car car = players[j % players.Count];
							if (car.durability_ >= car.GetSpeck(0, true, true)) {
								// もし対象車の耐久値が既に上限値だったら
								continue;
							}
							if (tmp.Contains(car)) {
								// もし対象車が既に修理対象になっていたら
								continue;
							}
							long tz = group.GetRepairTime(car, car.GetSpeck(0, true, true) - car.durability_);
							// A repair that fits in the group's time fills the car and subtracts
							// its cost. Otherwise the time is spent in proportion: with 300 ms
							// left, a 1200 ms repair of 80 missing points passes 300 * 80 / 1200 =
							// 20 to Repair, and the car is queued in tmp.
							if (tz <= groupTimes[i]) {
								car.durability_ = car.GetSpeck(0, true, true);
								groupTimes[i] -= tz;
							} else {
								car.Repair(groupTimes[i] * (car.GetSpeck(0, true, true) - car.durability_) / tz, false);
								if (!tmp.Contains(car)) {
									tmp.Add(car);
								}
								groupTimes[i] = 0;
								break;
							}
						}
					}
					// The list is walked backwards so that removing an item keeps the other
					// indexes valid; cars already at full durability are dropped.
					for (int k = tmp.Count - 1; k >= 0; k--) {
						if (tmp[k].durability_ >= tmp[k].GetSpeck(0, true, true)) {
							tmp.RemoveAt(k);
						}
					}
					foreach(Group group in apdat_.groups_) {
						if(tmp.Count <= 0) {
							break;
						}
						// A group in work 3 whose car is now full is reset, and its repair_
						// cleared, before the idle check below.
						if (group.mecWork_ == 3 && group.car_ != null && group.car_.durability_ >= group.car_.GetSpeck(0, true, true)) {
							group.ResetWork(true);
							group.repair_ = null;
						}
						if (group.mecWork_ == 0) {
							for (int i = 0; i < tmp.Count; i++) {
								Car car = tmp[i];
								int groupId = car.GetGroup();
								// A car tied to another group (GetGroup not -1) is left for that
								// group, and each idle group takes at most one car.
								if (groupId != -1 && groupId != group.id_) {
									continue;
								}
								group.SetCar(car);
								group.SetMechanicWork(3, 0, true);
								apdat_.ResetRoomObjects(group.id_);
								tmp.RemoveAt(i);
								break;
							}
						}
					}
				}
			}
			// This runs on every path, so the next call measures the time from now.
			apdat_.save_.lngs[18] = AppData.GetTimeMillis();
		}

		public void UpdateNotifyValue() {
			bool execute = false;

			MyNotify notify = MyNotify.GetInstance();
			// The values are walked from last to first so that removing index i does not shift the
			// ones still to visit; every value is removed, whether it matched or not.
			for(int i = notify.GetValuesNum() - 1;i >= 0;i--) {
				string vl = notify.GetValue(i);
				// A medal_ value must end in digits only, as in medal_12. An enabled task is
				// queued, and the value is added to the comma-separated list in save_.strs[2].
				if(Regex.IsMatch(vl, "^medal_[0-9]+$")) {
					MyBilling mb = MyBilling.GetInstance();
					ApplyTask task = new ApplyTask(vl);
					if(task.Enable ()) {
						mb.AddApplyTask(task, true);
						if(apdat_.save_.strs[2].Length > 0) {
							apdat_.save_.strs[2] += ",";
						}
						apdat_.save_.strs[2] += vl;
						execute = true;
					}
				} else if(vl.StartsWith("currencysale")) {
					TapjoyForm.ShowCurrencySale(vl);
				} else if(Regex.IsMatch(vl, "^movie_[a-zA-Z]+$")) {
					TapjoyForm.ShowFreeMovie();
				} else {
					Match match = Regex.Match(vl, "^evt_([0-9_]+)$");
					if(match.Success) {
						MyBilling mb = MyBilling.GetInstance();
						// For evt_ values the underscores become commas after an "@": evt_3_15
						// gives the task text @3,15.
						ApplyTask task = new ApplyTask("@" + match.Groups[1].Value.Replace("_", ","));
						if(task.Enable ()) {
							mb.AddApplyTask(task, true);
							execute = true;
						}
					}
				}
				notify.RemoveValues(new int[] {i});
			}
			// The game is saved and the tasks updated once, after the loop, and only if some task
			// was queued.
			if(execute) {
				apdat_.SaveGame(false, true);
				MyBilling.GetInstance().UpdateApplyTask(true);
			}
			// compensations_ is checked even when no task was queued.
			if(apdat_.compensations_.Count > 0) {
				apdat_.Push(new SubForm(159));
			}
		}

		/// <summary>
		/// The soft labels are cleared and the state set to 1 before the thread starts, so state 1
		/// already holds when Run begins.
		/// </summary>
		public void ThreadStart(int thMode) {
			SetSoftLabel(0,0,-1,-1);
			thExp_ = null;
			thMode_ = thMode;
			thState_ = 1;
			th_ = new JThread(this);
			th_.Start();
		}
		public void Run() {
			try {
				// Mode 0 runs neither the connects nor the match update and only sets state 2.
				if(thMode_ != 0) {
					bririlin.unity.system.BririlinBase.ExecuteAsyncConnects();
				}
				if(thMode_ == 2) {
					// The first match update passes true, and later ones pass false, through
					// initialMatchUpdate_.
					apdat_.ConnectMatchRaceUpdate(!initialMatchUpdate_);
					initialMatchUpdate_ = true;
				}
				thState_ = 2;
			} catch(System.Exception e) {
				if(MyConfig.DEBUG) {
					Log.Info(e);
				}
				thExp_ = e;
				thState_ = 3;
			} finally {
				th_ = null;
			}
		}
		

		public bool isSharing() {
			if(this.apdat_.IsContainsForm(169)) {
				return true;
			}
			return false;
		}
		private void BuyBillingItem(BillingItem bi) {
			// Only the two listed product ids, and only in state 1, count as sold out; every other
			// item goes to the purchase dialog.
			bool isOutOfStock = bi.GetState() == 1
				&& (bi.GetProductId() == "ad_off_case0" || bi.GetProductId() == "subscription_on_case0_00");
			if(isOutOfStock) {
				// The sold-out talk goes to formManager_ for this form when one exists, and in
				// every case also through Push.
				if(this.formManager_ != null) {
					this.formManager_.Push(this, SubForm.MakeTalkForm(MyBilling.SHOP_OWNER, BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(-1)));
				}
				Push(SubForm.MakeTalkForm(MyBilling.SHOP_OWNER, BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(-1)));
			} else {
				BririlinService uo = BririlinService.GetInstance();
				// Flag 524288 makes the three warning talks appear only once: it is set right
				// after them and saved, and a failed save is ignored.
				if(!uo.Check(524288)) {
					Push(SubForm.MakeTalkForm(MyBilling.SHOP_OWNER, BririlinText.LT("おや、お目が高いですね。"), string.Empty));
					Push(SubForm.MakeTalkForm(MyBilling.SHOP_OWNER, BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
					Push(SubForm.MakeTalkForm(MyBilling.SHOP_OWNER, BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
					uo.On(524288);
					try {
						uo.Save();
					} catch(System.Exception) {}
				}
				// dialog_ keeps the purchase dialog until ChangeState clears it.
				dialog_ = new SubForm(162);
				dialog_.billingItem_ = bi;
				dialog_.ChangeUpBiSale(true);
				Push(dialog_);
			}
		}
	}
}
