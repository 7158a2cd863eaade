/*
 * Runs the per-frame update logic for several SubForm screen types, each returning true to stay on
 * screen or the result of Push or Pop to change the form stack. The compose material handler moves
 * candidate packs into material slots. Each pack counts its selected copies in opt_[0] against its
 * available copies in opt_[1]. On confirmation the handler charges the cost, shows a
 * TYPE_COMPOSE_EXECUTE form and consumes the materials. Other handlers step frame-counted result
 * screens and commit their changes on key pulse 1048576, pay sponsors and schedule rewards, cycle
 * groups, open billing purchase dialogs and fill a lottery SwipeBox. A pushed dialog's result is
 * read through dialog_ on a later update, so most handlers check dialog_ first.
 */
using java.lang;
using java.util;
using game;
using bririlin.unity.form;
using bririlin.common.cfg;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// The compose target is the car itself when the current tab maps to -1, one of the car's
		/// parts otherwise, or parts_ when no car is set. ary1_ holds the material slots, where
		/// null marks a free slot, and ary2_ holds the candidate packs.
		/// </summary>
		private bool TYPE_COMPOSE_MATERIAL_Update()
		{
			DataPack pack = null;
			Car car = null;
			Parts parts = null;
			
			// At most one of car and parts ends up non-null, which the cost calls and the level
			// check below rely on.
			if (car_ != null) {
				if (tabs_[page_] == -1) {
					car = car_;
				} else {
					parts = car_.parts_[tabs_[page_]];
				}
			} else {
				parts = parts_;
			}


			if (dialog_ != null) {
				// The evolution window pops this form with 1 on any result other than -1. For
				// other dialogs, result 0 counts as a yes.
				if (dialog_.type_ == TYPE_EVOLUTION_WINDOW) {
					if (dialog_.result_ != -1) {
						return Pop(1);
					}
				} else if (dialog_.result_ == 0) {
					// Dialog 1 confirms using a car that has parts equipped. object_ holds the
					// record saved before that dialog: value[1] is the slot and value[2] the
					// candidate index. The slot is then filled exactly as the direct add path
					// would fill it.
					if (dialog_.dialogId_ == 1) {
						int[] value = (int[])object_;
						pack = (DataPack)ary2_.ElementAt(value[2]);
						ary1_.SetElementAt(pack, value[1]);
						pack.opt_[0]++;
						apdat_.PlaySe(TYPE_TUNEUP_GROUP);
						ary3_.Add(value);
					} else {
						// 合成しますか？確認
						int composeCost = 0;
						// The cost is summed over every slot, including free ones, in the same way
						// as the compose button check.
						for (int i = 0; i < ary1_.Size(); i++) {
							composeCost += apdat_.GetComposeCost(car, parts, (DataPack)ary1_.ElementAt(i));
						}
						apdat_.SubMoney(composeCost, true);
						
						// 合成見せる
						SubForm form = new SubForm(TYPE_COMPOSE_EXECUTE);
						// The execute form gets its own Vector copy of the slots, so clearing
						// ary1_ below leaves the form's list intact.
						form.car_ = car;
						form.parts_ = parts;
						form.ary1_ = new Vector();
						for (int i = 0; i < ary1_.Size(); i++) {
							form.ary1_.Add(ary1_.ElementAt(i));
						}
						Push(form);
						
						// 合成する
						for (int i = 0; i < ary2_.Size(); i++) {
							// A candidate's selected count is deducted from its available count.
							// For example, opt_ {2, 5} becomes {0, 3}.
							DataPack pack2 = (DataPack)ary2_.ElementAt(i);
							if (pack2.opt_[0] <= 0) {
								continue;
							}
							pack2.opt_[1] -= pack2.opt_[0];
							pack2.opt_[0] = 0;
						}
						dialog_ = null;
						// Slots are nulled in place rather than removed, so the number of slots
						// stays the same.
						for (int i = 0; i < ary1_.Size(); i++) {
							ary1_.SetElementAt(null, i);
						}
						
						return true;
					}
				}
				// Any other result, such as a no or an evolution result of -1, just closes the
				// dialog and continues this frame.
				dialog_ = null;
			}
			
			//-------------------------------------
			// タブ移動チェック
			int bak = page_;
			if (swipeBox_ != null && swipeBox_.GetDecide() != -1) {
				page_ = swipeBox_.GetDecide();
				swipeBox_.CancelDecide();
				surface.GameView.ClearMarker();
			}
			// タブ移動検知
			if (bak != page_ && car_ != null) {
				DataPack target;
				if (tabs_[page_] == -1) {
					target = new DataPack(car_);
				} else {
					target = new DataPack(car_.parts_[tabs_[page_]]);
				}
				SetComposeTarget(target);
				return true;
			}
			
			//-------------------------------------
			// パックリストの操作
			// レベルMAXチェック
			bool maxLevel = false;
			if (car != null) {
				maxLevel = car.level_ >= car.GetBodyStyle().levelLimit_;
			}
			if (parts != null) {
				maxLevel = parts.level_ >= parts.GetPartsType().levelLimit_;
			}
			// ほうりをアニメ
			for (int i = ary3_.Size() - 1; i >= 0; i--) {
				int[] value = (int[])ary3_.ElementAt(i);
				if (value[0] == -1 || value[0] == 1) {
					value[3]++;
					if (value[3] >= value[4]) {
						ary3_.RemoveElementAt(i);
					}
				}
			}
			ScrollControl(ary2_.Size(), 5);
			// value1_ remembers the last toggle direction (0 for add, 1 for remove). It resets
			// whenever the cursor moves to a different candidate.
			if (value2_ != select_) {
				value1_ = 0;
				value2_ = select_;
			}
			
			if (ary2_.Size() > 0 && !maxLevel) {
				// カーソルキー判定
				pack = (DataPack)ary2_.ElementAt(select_);
				bool sub = false;
				int dir = 0;
				// Key pulse 1048576 toggles. It adds while the pack has copies left, a slot is
				// free, and either none is selected or the last action was an add. Otherwise it
				// removes. For example, opt_ {0, 2} goes to {1, 2} and then {2, 2}. The next press
				// can no longer add, so it removes and sets value1_ to 1, and later presses keep
				// removing. A reversal is held back while ary3_ still has records.
				if (canvas_.CheckKeyPulse(1048576)) {
					sub = true;
					if (pack.opt_[0] < pack.opt_[1] && ary1_.Contains(null) && (pack.opt_[0] == 0 || value1_ == 0)) {
						if (!(value1_ == 1 && ary3_.Size() > 0)) {
							dir = 1;
							value1_ = 0;
						}
					} else if (pack.opt_[0] > 0) {
						if (!(value1_ == 0 && ary3_.Size() > 0)) {
							dir = -1;
							value1_ = 1;
						}
					}
				}
				// These two keys force an add or a remove regardless of the toggle state.
				if (canvas_.CheckKeyPulse(67108864)) {
					dir = 1;
					value1_ = 0;
				} else if (canvas_.CheckKeyPulse(134217728)) {
					dir = -1;
					value1_ = 0;
				}
				// 選択中は素材にできない車
				bool disable = false;
				// Locked parts, kits and cars, and cars with a fame entry, can neither be added
				// nor removed.
				if (pack.type_ == 1) {
					disable = pack.Get<Parts>().lock_;
				}
				if (pack.type_ == 3) {
					disable = pack.Get<Car>().lock_ || pack.Get<Car>().IsFameEntry();
				}
				if (pack.type_ == 9) {
					disable = pack.Get<CarKit>().lock_;
				}
				if (!disable) {
					int opentIndex = -1;
					if (dir > 0 && pack.opt_[0] < pack.opt_[1]) {
						opentIndex = ary1_.IndexOf(null);
						if (opentIndex != -1) {
							// A car with any equipped part needs confirmation first. The pending
							// record goes into object_ and is applied when dialog 1 returns 0.
							if (pack.type_ == 3) {
								Car car2 = pack.Get<Car>();
								bool hasParts = false;
								for (int i = 0; i < car2.parts_.Length; i++) {
									if (car2.parts_[i] != null) {
										hasParts = true;
									}
								}
								if (hasParts) {
									dialog_ = MakeDialog(LT("装備中のパーツを外して\n車を合成に使います"), LT(BUTTONSTR_HAI_IIE));
								}
							}
							// dialog_ can only be non-null here if it was just made above, because
							// any earlier dialog was cleared or returned on.
							if (dialog_ != null) {
								dialog_.dialogId_ = 1;
								object_ = new int[] { 100, opentIndex, select_, sub ? 1 : 0 };
								return Push(dialog_);
							}
							ary1_.SetElementAt(pack, opentIndex);
							pack.opt_[0]++;
							apdat_.PlaySe(TYPE_TUNEUP_GROUP);
							ary3_.Add(new int[] { 100, opentIndex, select_, sub ? 1 : 0 });
						}
					} else if (dir < 0 && 0 < pack.opt_[0]) {
						// The remove path searches the slots for the same underlying object, and
						// the last matching slot wins.
						for (int i = 0; i < ary1_.Size(); i++) {
							DataPack target = (DataPack)ary1_.ElementAt(i);
							if (target == null) {
								continue;
							}
							if (pack.type_ == 3 && pack.Get<Car>() == target.Get<Car>()) {
								opentIndex = i;
							}
							if (pack.type_ == 9 && pack.Get<CarKit>() == target.Get<CarKit>()) {
								opentIndex = i;
							}
							if (pack.type_ == 1 && pack.Get<Parts>() == target.Get<Parts>()) {
								opentIndex = i;
							}
							if (pack.type_ == 4 && pack.Get<data.ItemData>() == target.Get<data.ItemData>()) {
								opentIndex = i;
							}
						}
						if (opentIndex != -1) {
							ary1_.Set(null, opentIndex);
							pack.opt_[0]--;
							apdat_.PlaySe(TYPE_DEVCAR_GROUP);
							ary3_.Add(new int[] { -100, opentIndex, select_, sub ? 1 : 0 });
						}
					}
				}
			}
			// 合成ボタン
			if (canvas_.CheckKeyPulse(33554432) && !maxLevel) {
				// 合成エラーチェック
				int money = 0;
				int count = 0;
				for (int i = 0; i < ary1_.Size(); i++) {
					pack = (DataPack)ary1_.ElementAt(i);
					if (pack != null) {
						if (pack.type_ == 3 && pack.Get<Car>().GetRank() >= 8) {
							count++;
						} else if (pack.type_ == 9 && pack.Get<CarKit>().GetRank() >= 8) {
							count++;
						}
					}
					money += apdat_.GetComposeCost(car, parts, pack);
				}
				if (money > 0) {
					if (!apdat_.CheckMoney(money)) {
						return Push(LT("お金が足りません"), 0, money);
					}
					if (count > 0) {
						return Push(LT("Aﾗﾝｸ以上の素材がありますが、\n合成を開始しますか？"), LT(BUTTONSTR_HAI_IIE), 1);
					}
					return Push(LT("素材を消費して、\n合成を開始します"), LT(BUTTONSTR_HAI_IIE));
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} else if (apdat_.IsPushSoftLabel(30)) {
				// The soft label 30 flips mode_ between 0 and 1.
				mode_ = (mode_ + 1) % 2;
			}
			return true;
		}

		/// <summary>
		/// Opens the material screen as a dialog for the chosen part, if it has a level. Once that
		/// dialog reports a result other than -1, this form pops with the same result.
		/// </summary>
		private bool TYPE_COMPOSE_PARTS_SELECT_Update()
		{
			if (dialog_ != null) {
				if (dialog_.result_ != -1) {
					return Pop(dialog_.result_);
				}
				dialog_ = null;
			}
			
			Parts parts = ControlPartsTable();
			if (canvas_.CheckKeyPulse(1048576)) {
				if (parts != null && parts.HasLevel()) {
					dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
					dialog_.parts_ = parts;
					return Push(dialog_);
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			
			return true;
		}

		/// <summary>
		/// Sounds play at frames 1 and 50, and input opens after frame 90. The confirm key returns
		/// the car's parts to the store and credits nitro and value1_ as research. It then removes
		/// the car, stores kit_ and autosaves. The parts are read from car_ before the car is
		/// removed.
		/// </summary>
		private bool TYPE_ANALYSIS_Update()
		{
			frame_++;
			if (frame_ == 1) {
				apdat_.PlaySe(TYPE_REPAIR_CAR);
			}
			if (frame_ == 50) {
				apdat_.PlaySe(TYPE_DUMMY5);
			}
			if (frame_ > 90) {
				mode_ = 1;
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(1048576)) {
					foreach (Parts parts in car_.parts_) {
						if (parts == null) {
							continue;
						}
						store_.Add(parts, false);
					}
					apdat_.AddNitro(car_.nitro_, false);
					apdat_.AddResearch(value1_);
					apdat_.RemoveGarageCar(car_);
					Store store = Store.GetInstance();
					store.Add(kit_);
					apdat_.AutoSave();
					return Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// After frame TYPE_DUMMY5, the confirm key clears the tune bonus of car data arg2_, counts
		/// one tune of kind arg3_ and saves.
		/// </summary>
		private bool TYPE_TUNEUPD_PARTS_Update()
		{
			frame_++;
			if (frame_ > TYPE_DUMMY5) {
				mode_ = 1;
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(1048576)) {
					apdat_.carData_[arg2_].tuneBonus_ = 0;
					apdat_.carData_[arg2_].tuneCount_[arg3_]++;
					apdat_.AutoSave();
					return Pop();
				}
			}
			if (frame_ == 24) {
				apdat_.PlaySe(7);
			}
			return true;
		}

		private bool TYPE_UPGRADE_FINISH_Update()
		{
			// With DEBUG_CMD, holding key state 64 jumps to frame 17 and also dismisses. frame_ is
			// not advanced in this method.
			if (Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
				frame_ = 17;
			}
			if (frame_ >= 17) {
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64))) {
					return Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// After 10 frames of frame2_, each list1_ entry counts toward its target list4_[select_ +
		/// 1], one entry at a time. The step is (target - current) / 5 passed through ClampMin with
		/// 1. The cursor moves on when the entry reaches its target.
		/// </summary>
		private bool TYPE_DEVELOPED_MACHINE_Update()
		{
			Group group = apdat_.groups_[arg1_];
			Car car = group.car_;
			frame2_++;
			if (frame2_ < 10) {
				return true;
			}
			int[] rankAdd = new int[] { 1, 2, 3 };
			if (select_ < list1_.Length) {
				int t1 = list4_[rankAdd[select_]];
				int t2 = list1_[select_];
				if (t1 != t2) {
					list1_[select_] += AppData.ClampMin((t1 - t2) / 5, 1);
				} else {
					select_++;
				}
			}
			if (select_ >= list1_.Length) {
				frame_++;
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(1048576)) {
					data.CarData carData = car.GetData();
					for (int i = 0; i < list1_.Length; i++) {
						// A stored high record is only ever raised, never lowered.
						if (carData.highRecord_[i] < list1_[i]) {
							carData.highRecord_[i] = list1_[i];
						}
					}
					// x1 is list3_[0] as a percentage of list3_[1], and x2 is the same against
					// list3_[1] + 30. For example, 90 and 100 give x1 = 90, which plays jingle 6
					// and runs TYPE_ASSIGN_CHANGE. With 150 and 100, x1 = 150 and x2 = 115, which
					// plays jingle 5 and runs TYPE_FAME_LIST.
					int x1 = list3_[0] * 100 / list3_[1];
					int x2 = list3_[0] * 100 / (list3_[1] + 30);
					if (x1 >= 100) {
						jingle_ = 5;
					} else {
						jingle_ = 6;
					}
					if (x1 < 60) {
						apdat_.ExecEvent(TYPE_LT_001, null, null);
					} else if (x1 < 100) {
						apdat_.ExecEvent(TYPE_ASSIGN_CHANGE, null, null);
					} else {
						if (x2 < 120) {
							apdat_.ExecEvent(TYPE_FAME_LIST, null, null);
						} else if (x2 < 140) {
							apdat_.ExecEvent(TYPE_FAME_EVENT, null, null);
						} else {
							apdat_.ExecEvent(TYPE_FAME_CAR_SELECT, null, null);
						}
					}
					return Pop();
				}
			}
			return true;
		}

		private bool TYPE_SPONSOR_PAY_Update()
		{
			data.SponsorData[] cons = apdat_.GetContractSponsors();
			bool end = false;
			// Page 0 reveals one row per sponsor, starting after a 10-frame wait. Each row shows
			// three cells: 1, base pay and bonus pay, one per frame. After each row, frame_ = -10
			// pauses before the next sponsor begins. The row at cons.Length shows the total
			// valueL1_.
			if (page_ == 0) {
				frame_++;
				if (select_ == -1 && frame_ > 10) {
					select_++;
					frame_ = 0;
					value1_ = 0;
				}
				if (0 <= select_ && select_ < cons.Length) {
					data.SponsorData con = cons[select_];
					long[] member = qlistL1_[select_];
					if (frame_ > 0) {
						if (value1_ == 0) {
							member[value1_] = 1;
							value1_ ++;
							frame_ = 0;
						} else if (value1_ == 1) {
							member[value1_] = con.GetBasePay();
							value1_ ++;
							frame_ = 0;
						} else if (value1_ == 2) {
							member[value1_] = con.GetBonusPay();
							frame_ = -10;
							value1_ = 0;
							select_++;
							apdat_.PlaySe(TYPE_TUNEUPD_MACHINE);
						}
					}
				} else if (select_ == cons.Length) {
					if (frame_ == 2) {
						apdat_.PlaySe(TYPE_TUNEUPD_MACHINE);
					}
					if (frame_ > 1) {
						long[] member = qlistL1_[cons.Length];
						member[0] = valueL1_;
					}
					if (frame_ > 6) {
						frame_ = 0;
						select_++;
					}
				}
				// Payment happens once select_ has passed the total row and the confirm input
				// arrives.
				if (select_ == qlistL1_.Length && apdat_.IsPushSoftLabel(3, 1048576)) {
					apdat_.AddReport(0, 1, valueL1_);
					apdat_.AddMoney(valueL1_, true);
					int complFlag = 0;
					foreach (data.SponsorData con in apdat_.sponsorData_) {
						if (con == null) {
							continue;
						}
						con.attention_ = 0;
						// Satisfaction decays by 10% with integer division, so 55 becomes 49.
						con.satisfaction_ = con.satisfaction_ * 90 / 100;
						if (con.state_ == 2) {
							if (con.benefitType_ == 2) {
								// ブースト中
								complFlag ++;
							}	
						}
					}
					// If any contracted sponsor is in state 2 with benefit type 2, page 1 is shown
					// before the form finishes.
					if (complFlag > 0) {
						page_ = 1;
						frame_ = 0;
					} else {
						end = true;
					}
				}
			} else {
				if (apdat_.IsPushSoftLabel(3, 1048576)) {
					end = true;
				}
			}
		
			// A sponsor at maximum satisfaction resets to 0 and schedules its next unclaimed
			// reward. The reward script is event 409's script unless the sponsor has its own
			// bonusScript_. Each reward is delayed by a further TYPE_OFFER, so the delays are 20,
			// 20 + TYPE_OFFER, and so on.
			if (end) {
				int rewardIndex = 0;
				for (int i = 0; i < cons.Length; i++) {
					data.SponsorData con = cons[i];
					if (con.satisfaction_ >= con.GetSatisfactionMax()) {
						con.satisfaction_ = 0;
						if (con.rewardsGet_ < con.rewards_.Length) {
							apdat_.save_.ints[8] = con.character_;
							data.ItemData item = apdat_.itemData_[con.rewards_[con.rewardsGet_][0]];
							int num = con.rewards_[con.rewardsGet_][1];
							data.EventData eventData = apdat_.eventData_[409];
							int[][] script = eventData.execsScript_;
							if (con.bonusScript_ != null && con.bonusScript_.Length > 0) {
								script = con.bonusScript_;
							}
							string itemName = item.name_;
							if (num > 1) {
								if (itemName.Length > 0) {
									itemName += " ";
								}
								itemName += item.GetNumText(num);
							}
							// The script text carries the name, post and item name separated by
							// tabs. A count is appended to the item name when more than one is
							// given.
							apdat_.AddDelayScript(script, con.name_ + "\t" + con.post_ + "\t" + itemName, new int[]{con.id_, con.rewardsGet_}, 20 + rewardIndex * TYPE_OFFER);
							con.rewardsGet_++;
							rewardIndex++;
						}
					}
				}
				// For benefit type 2, the stock of the item that it1 becomes after use is cleared,
				// and it1 is topped up to benefitValue_. For example, a value of 3 with a stock of
				// 1 adds 2. Event 410 runs only if it has not already run.
				for (int i = 0; i < cons.Length; i++) {
					data.SponsorData con = cons[i];
					if (con.benefitType_ == 2) {
						data.ItemData it1 = apdat_.itemData_[con.benefitContents_];
						data.ItemData it2 = it1.useAfter_ == -1 ? null : apdat_.itemData_[it1.useAfter_];
						if (it2 != null) {
							it2.SubStock(it2.GetStock());	
						}
						int stock = con.benefitValue_ - it1.GetStock();
						if (stock > 0) {
							it1.AddStock(stock);	
						}
						if (!apdat_.CheckAlreadyEvent(410)) {
							apdat_.save_.ints[8] = con.character_;
							apdat_.ExecEvent(410, it1.name_, null);
						}
					}
				}
				return Pop();
			}
			return true;
		}

		private bool TYPE_EMPROY_GROUP_Update()
		{
			if (canvas_.CheckKeyRepeat(65536)) {
				// Adding groups_.Length keeps the modulo non-negative, so moving left from page 0
				// with 4 groups gives page 3.
				page_ = (page_ - 1 + apdat_.groups_.Length) % apdat_.groups_.Length;
			} else if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + apdat_.groups_.Length) % apdat_.groups_.Length;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				result_ = page_;
				return Pop();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		private void BuyBillingItem(data.ItemData item)
		{
			system.billing.MyBilling bill = system.billing.MyBilling.GetInstance();
			system.billing.ui.BillingItem bi = bill.GetItem(item.productId_);
			// The item counts as sold out when its billing state is 1 for these two product ids,
			// or when saleNum_ is 0.
			bool end = bi.GetState() == 1 && (bi.GetProductId() == "ad_off_case0" || bi.GetProductId() == "subscription_on_case0_00");
			if (item != null && item.saleNum_ == 0) {
				end = true;
			}
			if (end) {
				Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(-1)));
			} else {
				// 有料アイテム購入チュートリアル
				system.BririlinService serv = system.BririlinService.GetInstance();
				// The three shop-owner lines play only until flag 524288 is set. Save exceptions
				// are swallowed, so the flag still stays on in memory.
				if (!serv.Check(524288)) {
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("おや、お目が高いですね。"), string.Empty));
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
					serv.On(524288);
					try {
						serv.Save();
					} catch (System.Exception) {
					}
				}
				
				// For item ids 20 and 21, the current dialog_ is reused instead of a new purchase
				// form.
				if (!(item.id_ == 20 || item.id_ == 21)) {
					dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
				}
				dialog_.billingItem_ = bi;
				dialog_.skipUpdateBillingSales_ = true;
				
				Push(dialog_);
			}
		}

		/// <summary>
		/// This overload works from a billing item directly and applies only the product-id
		/// sold-out rule.
		/// </summary>
		private void BuyBillingItem(system.billing.ui.BillingItem bi)
		{
			bool end = bi.GetState() == 1 && (bi.GetProductId() == "ad_off_case0" || bi.GetProductId() == "subscription_on_case0_00");
			if (end) {
				if (formManager_ != null) {
					formManager_.Push(this, MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(-1)));
				}
				Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(-1)));
			} else {
				// 有料アイテム購入チュートリアル
				system.BririlinService serv = system.BririlinService.GetInstance();
				if (!serv.Check(524288)) {
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("おや、お目が高いですね。"), string.Empty));
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
					Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
					serv.On(524288);
					try {
						serv.Save();
					} catch (System.Exception) {
					}
				}
				
				dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
				dialog_.billingItem_ = bi;
				dialog_.skipUpdateBillingSales_ = true;
				
				Push(dialog_);
			}
		}
		
		/// <summary>
		/// Collects the lottery entries of the category, in table order and skipping nulls. A new
		/// SwipeBox is sized to their count.
		/// </summary>
		private void DecideLotteryCategory(int category)
		{
			lotMan_.category_ = category;
			System.Collections.Generic.List<data.LotData> lotteries = new System.Collections.Generic.List<data.LotData>();
			foreach (data.LotData lot in apdat_.lotData_) {
				if (lot == null) {
					continue;
				}
				if (lot.category_ == lotMan_.category_) {
					lotteries.Add(lot);
				}
			}
			lotMan_.lotteries_ = lotteries.ToArray();
			
			swipeBox_ = new game.ui.SwipeBox();
			swipeBox_.Init(TYPE_COMPOSE_MATERIAL, TYPE_LEVELUP_MACHINE_PARTS, lotMan_.lotteries_.Length, 0, true);
		}
	}
}
