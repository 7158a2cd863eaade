/*
 * Runs the per-frame update for several SubForm screens: hiring and renewing staff, market history
 * and notes, receiving and buying billing items, compensation scripts, box opening, bonus
 * toggling, license awards, technology and building upgrade previews, and owner skill effects. The
 * handlers read keys through canvas_, read and change the shared app data apdat_, and return true
 * to stay on the screen or the result of Push/Pop to open a child form or close this one. A
 * handler that opens a confirmation child keeps it in dialog_, and on a later call reads its type_
 * and result_ to act on the answer. Fields such as page_, select_, frame_, list1_, ary1_ and
 * value1_ are shared by all screen types, so each handler gives them its own meaning.
 */
using System;
using java.lang;
using bririlin.unity.ui;
using main;

//------------------------------------------
// サブフレーム
//------------------------------------------
namespace form {
	public partial class SubForm : MyFormBase, JRunnable {

		//----------------------------
		// 更新処理(採用)
		//----------------------------
		bool TYPE_OFFER_Update() {
			// sel will hold the id of a character hired during this call, and entry the index of
			// the group to hire into; -1 in both means nothing has happened yet.
			int sel = -1;
			int entry = -1;
			// ダイアログの結果処理
			if (dialog_ != null) {
				// メカニククルー選択ウィンドウ
				if (dialog_.type_ == TYPE_EMPROY_GROUP) {
					// A result of -1 means the group picker was cancelled, so nobody is hired.
					if (dialog_.result_ != -1) {
						entry = dialog_.result_;
					}
				}
				// 解雇確認ウィンドウ
				else if (dialog_.type_ == TYPE_LAYOFF) {
					if (dialog_.result_ != -1) {
						// The candidate still on screen is hired into group value1_, which was
						// stored before the layoff dialog opened. The dialog's result is used as a
						// character index, because its list1_ holds character ids.
						data.Character newChara = apdat_.characters_[list1_[page_]];
						Layoff(apdat_.characters_[dialog_.result_]);
						Employ(value1_, newChara);
						sel = newChara.id_;
					}
				}
				// Clearing dialog_ keeps the same answer from being handled again on the next
				// frame.
				dialog_ = null;
			}
			// 選択処理
			if (entry == -1 && sel == -1) {
				if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
					// The cursor wraps: with 3 candidates, moving up from 0 gives (0 - 1 + 3) % 3
					// = 2.
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}
				data.Character chara = apdat_.characters_[list1_[page_]];
				// Event 205 runs once per save, when the shown candidate's contract cost is
				// negative. It gets the name and the negated cost joined by a tab, and the handler
				// returns at once, without reading any more keys.
				if (apdat_.CheckAlreadyEvent(205) == false) {
					if (chara.GetContractCost() < 0) {
						apdat_.ExecEvent(205, 
							LT(chara.name_) + "\t" + YEN(-chara.GetContractCost()), null);
						return true;
					}
				}
				if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
					// Only a positive cost is checked against save_.lngs[0], so a zero or negative
					// cost never blocks hiring.
					if (chara.GetContractCost() > 0 && apdat_.save_.lngs[0]
						< chara.GetContractCost()) {
						return Push(LT("お金が足りません"), 0, chara.GetContractCost());
					}
					// With arg1_ 0 the target group is chosen here. Any other value means value1_
					// already names it.
					if (arg1_ == 0) {
						// シーズン外で、チームが２つ以上ある場合は、メカニクルーの追加処理に行く
						if (apdat_.groups_.Length >= 2) {
							apdat_.ExecEvent(TYPE_LICENSE_ACQUIRE, LT(chara.name_), null);
							// The picker starts on the current group_ when there is one. Its
							// answer comes back through the TYPE_EMPROY_GROUP branch at the top.
							dialog_ = new SubForm(TYPE_EMPROY_GROUP);
							if (group_ != null) {
								dialog_.page_ = group_.id_;
							}
							return Push(dialog_);
						}
						// それ以外の場合は、自分のグループに入れる
						entry = 0;
					}
					else {
						entry = value1_;
					}
				}
				else if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
				else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1)) {
					apdat_.save_.ints[87] = 1;
					SubForm sub = new SubForm(TYPE_SKILL_INFO);
					sub.chara_ = chara;
					return Push(sub);
				}
			}
			if (entry != -1) {
				// value1_ remembers the group so that the layoff branch can hire into the same
				// group later.
				value1_ = entry;
				game.Group group = apdat_.groups_[entry];
				data.Character chara = apdat_.characters_[list1_[page_]];
				// 空きがあれば、削除・追加を行う
				if (chara.Check(4L)) {
					if (group.driver_ == -1) {
						Employ(value1_, chara);
						sel = chara.id_;
					}
					else {
						// When the slot is taken, a layoff dialog lists the current driver. Its
						// answer is handled in the TYPE_LAYOFF branch.
						apdat_.ExecEvent(TYPE_RIVALRACE_ENTRY,
							LT(chara.name_) + "\t" + LT(apdat_.characters_[group.driver_].name_), null);
						dialog_ = new SubForm(TYPE_LAYOFF);
						dialog_.arg1_ = 1;
						dialog_.list1_ = new int[]{group.driver_};
						dialog_.chara_ = chara;
						return Push(dialog_);
					}
				}
				else {
					if (group.mechanic_.Size() < apdat_.GetMechanicMax()) {
						Employ(value1_, chara);
						sel = chara.id_;
					}
					else {
						apdat_.ExecEvent(TYPE_RIVALRACE_RESULT,
							LT(chara.name_), null);
						dialog_ = new SubForm(TYPE_LAYOFF);
						dialog_.arg1_ = 1;
						// When the mechanic list is full, every current mechanic is offered for
						// layoff.
						dialog_.list1_ = apdat_.IntegerVectorToIntAry(group.mechanic_);
						dialog_.chara_ = chara;
						return Push(dialog_);
					}
				}
			}
			// 使わなくなった人を削除する
			if (sel != -1) {
				// list1_ is rebuilt without the hired character, so that character can't be
				// offered again.
				java.util.Vector v = new java.util.Vector();
				for (int i = 0; i < list1_.Length; i++) {
					if (list1_[i] != sel) {
						v.AddElement(new java.lang.JInteger(list1_[i]));
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				// page_ is kept inside the shorter list: with 3 entries and page 2, removing one
				// entry moves the page to 1.
				page_ = AppData.ClampMax(page_, list1_.Length - 1);
				bool bl = false;
				// The screen closes with result_ 0 when no candidates are left, when arg3_ is 1,
				// or when a Check(4L) character was hired with arg1_ 1. Otherwise event
				// TYPE_LT_004 runs and hiring goes on.
				if (list1_.Length == 0 || arg3_ == 1) {
					bl = true;
				}
                else if (apdat_.characters_[sel].Check(4L) && arg1_ == 1) {
					bl = true;
				}
				if (bl) {
					result_ = 0;
					return Pop();
				}
				else {
					apdat_.ExecEvent(TYPE_LT_004, null, null);
				}
			}
			return true;
		}

		//----------------------------
		// 更新処理(再契約)
		//----------------------------
		bool TYPE_RECONTRACT_Update() {
			// The character whose contract is being renewed is always list1_[0].
			data.Character chara = apdat_.characters_[list1_[0]];
			// ダイアログの結果処理
			if (dialog_ != null) {
				// 確認ウィンドウ
				if (dialog_.result_ == 0) {
					if (select_ == 0) {
						game.Group group = apdat_.groups_[chara.GetGroup()];
                        int reContractCost = chara.GetReContractCost();
                        // The renewal cost is charged only when it is positive, and it is reported
                        // through AddReport before SubMoney takes it.
                        if (reContractCost > 0) {
                            apdat_.AddReport(1, 2, reContractCost);
						    apdat_.SubMoney(reContractCost, true);
                        }
						// メカニックを取り除き、新たに人事担当部に入れる
						group.Emproy(chara);
						// 人事部に入った演出を出すための情報
						apdat_.save_.ints[8] = chara.id_;
						// save_.ints[8] is written before event 186 runs, so the event can read
						// which character joined.
						apdat_.ExecEvent(186, null, null);
					}
					else {
						Layoff(chara);
					}
					// リザルトウィンドウでOKが押されたら、戻る
					return Pop();
				}
				dialog_ = null;
			}
			// 選択処理
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				// There are two options, and the cursor wraps: (0 - 1 + 2) % 2 = 1.
				select_ = (select_ - 1 + 2) % 2;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				select_ = (select_ + 1 + 2) % 2;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				if (select_ == 0) {
					int cost = chara.GetReContractCost();
					// The same funds rule as hiring applies: a zero or negative cost never blocks
					// renewal, and the text shown depends on whether a fee is due.
					if (cost > 0 && apdat_.save_.lngs[0] < cost) {
						return Push(LT("お金が足りません"), 0, cost);
					}
					if (cost <= 0) {
						dialog_ = MakeDialog(LT("契約を更新します"), BUTTONSTR_HAI_IIE);
					}
					else {
						dialog_ = MakeDialog(LT("更新料 <0>を支払い\n契約を更新します", YEN(cost)), BUTTONSTR_HAI_IIE);
					}
					return Push(dialog_);
				}
				else {
					dialog_ = MakeDialog(LT("契約を解除します"), BUTTONSTR_HAI_IIE, 1);
					return Push(dialog_);
				}
			}
			else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1)) {
				SubForm sub = new SubForm(TYPE_SKILL_INFO);
				sub.chara_ = chara;
				return Push(sub);
			}
			return true;
		}

		//----------------------------
		// 更新処理(チンドン)
		//----------------------------
		bool TYPE_CHINDON_Update() {
			// The whole update is handed to process_.update_ when one is set. Otherwise the screen
			// just stays open.
			if (process_ != null && process_.update_ != null) {
				return process_.update_();
			}
			return true;
		}

		//----------------------------
		// 更新処理(マーケット履歴)
		//----------------------------
		bool TYPE_MARKET_RIREKI_Update() {
			// The old page is kept so that a tab change can be detected below.
			int page = page_;
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				page_ = (page_ - 1 + 2) % 2;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				page_ = (page_ + 1 + 2) % 2;
			}
			if (page != page_) {
				// Changing tabs resets the cursor and the scroll, so neither can point past the
				// end of the other list.
				select_ = scrollValue_ = 0;
			}
			if (page_ == 0) {
				// Page 0 scrolls over ary1_ and page 1 over the coin log, with 7 passed as the
				// second argument in both cases.
				ScrollControl(ary1_.Size(), 7);
			}
			else {
				ScrollControl(system.coin.MyCoin.GetInstance().GetLog().Count, 7);
			}
			// 戻る
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			// マーケット注意事項
			if (apdat_.IsPushSoftLabel(38)) {
				return Push(new SubForm(SubForm.TYPE_MARKET_NOTES));
			}
			return true;
		}

		//----------------------------
		// 更新処理(規約)
		//----------------------------
		bool TYPE_KIYAKU_Update() {
			// The counter goes back to 0 after int.MaxValue - 1 instead of overflowing.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// Select closes the screen only when select_ is 101. It then writes
				// sysSave_.ints[23] = 1 and saves the system data before popping.
				if (select_ == 101) {
					apdat_.sysSave_.ints[23] = 1;
					apdat_.SaveSystem();
					return Pop();
				}
			}
			return true;
		}

		//----------------------------
		// 更新処理(入荷品)
		//----------------------------
		bool TYPE_RECEIVED_MARKET_Update() {
				// The sound plays only on the first frame.
				if (frame_ == 0) {
					apdat_.PlaySe(16);
				}
				frame_ = (frame_ + 1) % int.MaxValue;
				// frame is an extra delay. For a "pack" provisioning with a billing gift, the
				// reveal threshold becomes 50 + 14 = 64 frames instead of 50.
				int frame = 0;
				if (applyTask_ != null && applyTask_.item_ != null) {
					string provType = bririlin.unity.util.SecureString.ToString(applyTask_.provisionType_);
					// 開封制課金 && ギフトがある場合
					if (provType.Equals("pack")) {
						data.ItemData itemData = apdat_.SearchProductItem((string)applyTask_.item_.productId_);
						if (itemData.GetBillingGift().Length > 0) {
							frame = 14;
						}
					}
				}
				// Animation seb[4] advances only once the threshold is reached.
				if (frame_ >= 50 + frame) {
					apdat_.resCom_.seb[4].Frame();
				}
			if (apdat_.IsPushSoftLabel(3, Canvas.KEY_SELECT)) {
				// A press before the threshold only skips ahead to it. A press after it applies
				// the delivery and closes the screen.
				if (frame_ < 50 + frame) {
					frame_ = 50 + frame;
				}
				else {
					if (type_ == TYPE_RECEIVED_MARKET) {
						// With data_ set, the item goes into the Store by its type: 4 with count
						// opt_[0], 1 as parts, 9 as a car kit. Without data_, the billing task is
						// provisioned instead. Both happen only when type_ is
						// TYPE_RECEIVED_MARKET.
						if (data_ != null) {
							// アイテムを用いて、庫内処理を行う
							game.Store store = game.Store.GetInstance();
							if (data_.type_ == 4) {
								store.Add(data_.Get<data.ItemData>(), data_.opt_[0]);
							}
							else if (data_.type_ == 1) {
								store.Add(data_.Get<game.Parts>(), true);
							}
							else if (data_.type_ == 9) {
								store.Add(data_.Get<game.CarKit>());
							}
						} else {
							system.billing.MyBilling manager = system.billing.MyBilling.GetInstance();
							manager.Provisioning(applyTask_);
						}
					}
					return Pop();
				}
			}
			return true;
		}

		//----------------------------
		// 更新処理(課金アイテム購入)
		//----------------------------
		bool TYPE_BUY_BILLING_ITEM_Update() {
			frame_++;
			// The start-up check runs only on frame 1. If billing isn't initialized, a message
			// dialog with wait_ 10 is pushed and this form is popped.
			if (frame_ == 1) {
				// 通信開始
				if (system.billing.MyBilling.GetInstance().IsInitialized() == false) {
					SubForm msg = MakeDialog("支付初始化没有成功，请重试");
					msg.wait_ = 10;
					Push(msg);
					return Pop();
				}
				// ThreadStart(9) starts the purchase on the first frame, and choosing button 1
				// starts it again.
				ThreadStart(9, null);
				SetSoftLabel();
				return true;
			}
			// Left and right switch between the two buttons, wrapping around.
			if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
				select_ = (select_ - 1 + 2) % 2;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
				select_ = (select_ + 1 + 2) % 2;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				if (select_ == 0) {
					return Push(new SubForm(SubForm.TYPE_MARKET_NOTES));
				}
				else if (select_ == 1) {
					ThreadStart(9, null);
					return true;
				}
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(課金エラー)
		//----------------------------
		bool TYPE_BILLING_ERR_Update() {
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) || apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(マーケット注意事項)
		//----------------------------
		bool TYPE_MARKET_NOTES_Update() {
			frame_ = (frame_ + 1) % int.MaxValue;
			int page = page_;
			// Select or down moves forward and wraps around: with 4 notes, page 3 goes to 0.
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) || canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				page_ = (page_ + 1) % marketNotes_.Length;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				page_ = (page_ - 1 + marketNotes_.Length) % marketNotes_.Length;
			}
			// The text layout is refilled only when the page actually changed.
			if (page != page_) {
				textLay_.SetText(marketNotes_[page_]);
				textLay_.Flush();
			}
			if (apdat_.IsPushSoftLabel(3, Canvas.KEY_SELECT)) {
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(補填)
		//----------------------------
		bool TYPE_COMPENSATION_Update() {
			// Each call takes one queued compensation entry. Once the queue is empty, the game
			// autosaves and the screen closes.
			if (apdat_.compensations_.Count == 0) {
				apdat_.AutoSave();
				return Pop();
			}
			string w = apdat_.compensations_[0];
			apdat_.compensations_.RemoveAt(0);
			// An entry has the form "ids|comment parts|venues". For example, "3, 5|A, B|2" gives
			// idElems {3,5}, comment "A\tB" and venues {2}. A missing section stays null, sections
			// after the third are ignored, and int.Parse throws on text that isn't a number.
			string[] elems = w.Split('|');
			int[] idElems = null;
			string comment = null;
			int[] venues = null;
			for (int i = 0; i < elems.Length; i++) {
				string[] names = elems[i].Split(',');
				if (i == 0) {
					idElems = new int[names.Length];
				}
				if (i == 1) {
					comment = string.Empty;
				}
				if (i == 2) {
					venues = new int[names.Length];
				}
				for (int j = 0; j < names.Length; j++) {
					names[j] = names[j].Trim();
					if (i == 0) {
						idElems[j] = int.Parse(names[j]);
					}
					if (i == 1) {
						if (comment.Length > 0) {
							comment += "\t";
						}
						comment += names[j];
					}
					if (i == 2) {
						venues[j] = int.Parse(names[j]);
					}
				}
			}
			// The handler returns true, so the next frame handles the next queued entry.
			apdat_.ExecuteScript(idElems, true, comment, venues, null);
			return true;
		}

		//----------------------------
		// 更新処理(開封)
		//----------------------------
		bool TYPE_BOX_OPEN_Update() {
			frame_++;
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// 各アイテムを用いて、庫内処理を行う
				game.Store store = game.Store.GetInstance();
				// Each ary1_ element is an object[] whose index 1 is a DataPack. All of them are
				// stored by type at once on select, and then the screen closes.
				for (int i = 0; i < ary1_.Size(); i++) {
					object[] tmp = (object[])ary1_.ElementAt(i);
					game.DataPack pack = (game.DataPack)tmp[1];
					if (pack.type_ == 4) {
						store.Add(pack.Get<data.ItemData>(), pack.opt_[0]);
					}
					else if (pack.type_ == 1) {
						store.Add(pack.Get<game.Parts>(), true);
					}
					else if (pack.type_ == 9) {
						store.Add(pack.Get<game.CarKit>());
					}
				}
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(友達AUB図鑑)
		//----------------------------
		bool TYPE_FRIENDAUB_EDIT_Update() {
			// The loop runs backwards so that RemoveElementAt doesn't skip entries. Each entry is
			// {bonus id, slot, seb index, frame count}, and it is dropped once its frame count
			// reaches that seb entry's GetMaxFrame().
			for (int i = ary1_.Size() - 1; i >= 0; i--) {
				int[] selects = (int[])ary1_.ElementAt(i);
				selects[3]++;
				if (selects[3] >= apdat_.resCom_.seb[selects[2]].GetMaxFrame()) {
					ary1_.RemoveElementAt(i);
				}
			}

			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// selects_[0] picks the bonus and selects_[1] the slot inside it.
				data.AubBonusData aubBonusData = apdat_.aubBonusData_[selects_[0]];
				int idx = selects_[1];
				// Each slot's counter lives at save_.ints[101 + aub id]; for aub id 2 that is
				// save_.ints[103]. Removing a set slot refunds 10, and setting one costs 10 and
				// needs at least 10.
				int value = 101 + aubBonusData.aubs_[idx];
				if (aubBonusData.setup_[idx]) {
					aubBonusData.SetAub(idx, false);
					apdat_.save_.ints[value] += 10;
					ary1_.Add(new int[]{aubBonusData.id_, idx, SubForm.TYPE_BUILD_INFO, 0});
					apdat_.PlaySe(56);
				}
				else {
					if (apdat_.save_.ints[value] >= 10) {
						aubBonusData.SetAub(idx, true);
						apdat_.save_.ints[value] -= 10;
						ary1_.Add(new int[]{aubBonusData.id_, idx, SubForm.TYPE_HEAD_SELECT, 0});
						apdat_.PlaySe(7);
					}
					else {
						game.ui.Toast.Add(LT("<0>がありません", apdat_.aubItemData_[aubBonusData.aubs_[idx]].name_));
					}
				}
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				// 友達用AUBボーナスの場合は、レースつぶやきに反映させるために、経過を更新する
				if (flist1_[6] != apdat_.aubBonusData_[6].GetValue()) {
					apdat_.mapFactory_.UpdateEnviroments(true);
				}
				return Pop();
			}
			return true;
		}
		
		//----------------------------
		// 更新処理(友達AUB図鑑)
		//----------------------------
		bool TYPE_FRIENDAUB_GET_Update() {
			++frame_;
			// switch1_ stays true once frame_ reaches 15, so select is ignored before then.
			if (frame_ >= 15) {
				switch1_ = true; 
			}
			
			if (switch1_ && canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// Event 417 runs only the first time this screen is closed.
				if (apdat_.CheckAlreadyEvent(417) == false) {
					apdat_.ExecEvent(417, null, null);
				}
				return Pop();
			}
			else if (apdat_.IsPushSoftLabel(35)) {
				return Push(new SubForm(TYPE_FRIENDAUB_EDIT));
			}
			return true;
		}

		//----------------------------
		// 更新処理(免許取得)
		//----------------------------
		bool TYPE_LICENSE_ACQUIRE_Update() {
			// Confetti is created on frame 3 and updated on every frame.
			if (frame_ == 3) {
				CreateConfetti();
			}
			UpdateConfetti();
			frame_++;
			// Select is accepted from frame 10 on. It sets the license state to 2 and saves its id
			// in save_.ints[122].
			if (frame_ >= 10 && canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// ライセンスの状態を変更
				license_.ChangeState(2);
				// 新たに獲得したライセンス情報
				apdat_.save_.ints[122] = license_.id_;
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(技術アップグレード)
		//----------------------------
		bool TYPE_TECH_UPGRADE_Update() {
			if (ary1_ != null && ary1_.Size() > 0) {
				ScrollControl(ary1_.Size(), 3);
			}
			// The stock of itemData_[200] is what the level-up cost is checked against when select
			// is pressed.
			data.ItemData itemData = apdat_.itemData_[200];
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				page_ = (page_ + 1 + list1_.Length) % list1_.Length;
			}

			// The preview is rebuilt only on the first frame or when the selected technology
			// changes.
			if (ary1_ == null || technology_ != apdat_.technologyData_[list1_[page_]]) {
				technology_ = apdat_.technologyData_[list1_[page_]];
				// The level is raised only for the time it takes to build the next-level preview,
				// and the finally block puts it back even if building the preview throws.
				int before = technology_.level_;
				try {
					technology_.level_++;
					ary1_ = new java.util.Vector();
					//------------------
					// Upgrade効果
					//------------------
					if (technology_.reinforceType_ != -1) {
						// The preview shows the gain between levels: if GetReinforceValue gives 10
						// at level 3 and 15 at level 4, it shows 5%.
						int value = technology_.GetReinforceValue(technology_.level_)
								- technology_.GetReinforceValue(technology_.level_ - 1);
						game.DataPack pack;
						// Below 100, reinforceType_ indexes bodyStyleData_. From 100 up, it
						// indexes partsTypeData_ by its remainder, so 103 gives partsTypeData_[3].
						if(technology_.reinforceType_ < 100){
							pack = new game.DataPack(apdat_.bodyStyleData_[technology_.reinforceType_]);
						}
						else{
							pack = new game.DataPack(apdat_.partsTypeData_[technology_.reinforceType_ % 100]);
						}
						ary1_.Add(new object[]{1, pack, LT("<co=60,100,200><0></co>の性能が<co=60,100,200><1>%</co>向上", pack.GetName() + "\t" + value)});
					}
					//------------------
					// 研究可能になるアイテム
					//------------------
					foreach(data.ItemData item in apdat_.itemData_) {
						// An item with state 0 is listed when its requirement for this technology
						// equals the new level and every other non-negative requirement is already
						// met by the current levels.
						if (item == null || item.state_ != 0) {
							continue;
						}
						if (item.appearTechnology_[technology_.id_] != technology_.level_) {
							continue;
						}
						bool bl = true;
						for (int k = 0; k < item.appearTechnology_.Length; k++) {
							if (k == technology_.id_) {
								continue;
							}
							if (item.appearTechnology_[k] >= 0 && item.appearTechnology_[k] > apdat_.technologyData_[k].level_) {
								bl = false;
							}
						}
						if (bl) {
							ary1_.Add(new object[]{0, new game.DataPack(item), LT("<co=60,100,200><0></co>が研究可能", item.name_)});
						}
					}
					//------------------
					// 入荷
					//------------------
					foreach(data.RankBonusData rankBonusData in apdat_.rankBonusTable_) {
						// Rank bonuses with state 1 that are keyed to this technology level and
						// pass CheckPass list their sales. Items with state 2 are listed as
						// researchable, and other items as stock. Pack types other than 3, 1 and 4
						// leave name null and aren't listed.
						if (rankBonusData == null || rankBonusData.state_ != 1) {
							continue;
						}
						if (rankBonusData.technology_[technology_.id_] == technology_.level_) {
							if (rankBonusData.CheckPass() == false) {
								continue;
							}
							foreach(int[] receive in rankBonusData.sales_) {
								game.DataPack obj = apdat_.UnpackElements(receive[0]);
								string name = null;
								if (obj.type_ == 3) {
									name = obj.Get<data.CarData>().name_;
								}
								else if (obj.type_ == 1) {
									name = obj.Get<game.Parts>().GetName();
								}
								else if (obj.type_ == 4) {
									data.ItemData item = obj.Get<data.ItemData>();
									if (item.state_ == 2) {
										ary1_.Add(new object[]{0, obj, LT("<co=60,100,200><0></co>が研究可能", item.name_)});
									}
									else {
										name = item.name_;
									}
								}
								if (name != null) {
									ary1_.Add(new object[]{0, obj, LT("<co=60,100,200><0></co>を入荷", obj.GetName())});
								}
							}
						}
					}
				}
				finally {
					technology_.level_ = before;
				}
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// Without a building_, or with too little of item 200, a message is pushed.
				// Otherwise Pop(0) closes the screen with result 0.
				if (building_ == null) {
					return Push(MyFormBase.LT("作業可能な研究所がありません"));
				}
				int minus = technology_.GetLevelUpCost();
				if (itemData.GetStock() < minus) {
					return Push(LT("<0>が不足しています", itemData.name_));
				}
				return Pop(0);
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(建物アップグレード)
		//----------------------------
		bool TYPE_BUILD_UPGRADE_Update() {
			if (ary1_.Size() > 0) {
				ScrollControl(ary1_.Size(),  3);
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				// Select closes with result 0 only when the upgrade cost can be paid.
				if (!apdat_.CheckMoney(building_.GetUpgradeCost(-1))) {
					return Push(LT("お金が足りません"), 0, building_.GetUpgradeCost(-1));
				}
				return Pop(0);
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		//----------------------------
		// 更新処理(オーナースキル)
		//----------------------------
		bool TYPE_OWNER_SKILL_Update() {
			frame_++;
			if (mode_ == 0) {
				// The sound plays on frame 25, and on frame 27 the effect is worked out once,
				// after which mode_ becomes 1.
				if (frame_ == 25) {
					apdat_.PlaySe(7);
				}
				if (frame_ == 27) {
					ary1_ = new java.util.Vector();
					apdat_.PlayJingle(5, 20);
					game.DataPack addData = null;
					int base_ = 30;
					if (value1_ == 1) {
						base_ = 50;
					}
					else if (value1_ == 2) {
						base_ = 110;
					}
					else if (value1_ == 3) {
						base_ = TYPE_CAREER_CHANGE;
					}
					// base_ is a percentage set by value1_ and then raised by Util.Random(20)
					// percent of itself: 50 with a roll of 10 gives 55.
					base_ = base_ + base_ * Util.Random(20) / 100;
					// page comes from save_.ints[TYPE_GARAGE] minus 1 and is capped at 99.
					int page = apdat_.save_.ints[SubForm.TYPE_GARAGE] - 1;
					page = AppData.ClampMax(page, 99);
					if (skill_.id_ == 1) {
						// For page 2 this gives 10000 + 2000 + 200 = 12200, and with base_ 55 that
						// is 6710 before GetRoundValue.
						int rnd = (10000 + page * 1000 + page * page * 50);
						rnd = Util.GetRoundValue(rnd * base_ / 100);
						addData = new game.DataPack(apdat_.itemData_[0]);
						addData.SetOption(rnd);
						text_ = LT("資産を運用して\n<co=60,100,200><0></co>儲かりました!!", YEN(addData.opt_[0]));
					}
					if (skill_.id_ == 2) {
						int rnd = 50 + page * 2;
						rnd = Util.GetRoundValue(rnd * base_ / 100);
						addData = new game.DataPack(apdat_.itemData_[1]);
						addData.SetOption(rnd);
						text_ = LT("自由研究に励み\n<pic=pt>研究データを<co=60,100,200><0>P</co>\n発見しました!!", (long)addData.opt_[0]);
					}
					if (skill_.id_ == 0) {
						// For page 10 the experience is 100 + 20 + 1500 / 100 = 135. The while
						// loop carries leftover experience across levels and stops when
						// GetNextExp() returns -1, and column 7 records how many levels were
						// gained.
						int value = 100 + page * 2 + page * page * 15 / 100;
						addData = new game.DataPack(0);
						addData.SetOption(value);
						int count = 0;
						for (int i = 0; i < qlist1_.Length; i++) {
							data.Character chara = apdat_.characters_[qlist1_[i][0]];
							chara.exp_ += value;
							int levelUp = 0;
							while (chara.GetNextExp() != -1 && chara.exp_ >= chara.GetNextExp()) {
								chara.exp_ -= chara.GetNextExp();
								levelUp++;
								chara.level_++;
							}
							// Column 5 flags a character as affected, and column 6 is an animation
							// counter that is reset here and counts up in mode 1.
							qlist1_[i][5] = 1;
							qlist1_[i][6] = 0;
							qlist1_[i][7] = levelUp;
							count++;
						}
						text_ = LT("<0>人への指導が成功し、\n<co=60,100,200><1>P</co>の経験が積めました!!", count + "\t" + addData.opt_[0]);
					}
					if (skill_.id_ == 3) {
						// Skill 3 replaces base_ with a fixed percentage. Energy goes up by that
						// share of the maximum and is capped at the maximum.
						if (value1_ == 1) {
							base_ = 30;
						}
						if (value1_ == 2) {
							base_ = TYPE_SPONSOR_PAY;
						}
						if (value1_ == 3) {
							base_ = 100;
						}
						addData = new game.DataPack(0);
						addData.SetOption(base_);
						int count = 0;
						for (int i = 0; i < qlist1_.Length; i++) {
							data.Character chara = apdat_.characters_[qlist1_[i][0]];
							chara.energy_ = AppData.ClampMax(chara.energy_ + chara.GetEnergyMax() * base_ / 100,
								chara.GetEnergyMax());
							qlist1_[i][5] = 1;
							qlist1_[i][6] = 0;
							count++;
						}
						text_ = LT("美味しい料理を食べて\n気力が<co=60,100,200><0>%</co>回復しました!!", (long)addData.opt_[0]);
					}
					if (skill_.id_ == 4) {
						// 飲み会（気分スキル付与）
						int revise = 1;
						// use is the number of characters who benefit, at least 1. The indices are
						// shuffled, then bubble-sorted so that Check(4L) characters come first and
						// are chosen before the others.
						int use = 1;
						if (value1_ == 1) {
							revise = 1;
							use = AppData.ClampMin(qlist1_.Length * 30 / 100, 1);
						}
						else if (value1_ == 2) {
							revise = 2;
							use = AppData.ClampMin(qlist1_.Length * TYPE_RESEARCH_GROUP / 100, 1);
						}
						else if (value1_ == 3) {
							revise = 3;
							use = AppData.ClampMin(qlist1_.Length * TYPE_OFFER / 100, 1);
						}
						addData = new game.DataPack(0);
						addData.SetOption(revise);
						int[] idxs = new int[qlist1_.Length];
						for (int i = 0; i < idxs.Length; i++) {
							idxs[i] = i;
						}
						for (int i = 0; i < idxs.Length; i++) {
							Util.ArrayChange(idxs, i, Util.Random(idxs.Length));
						}
						for (int i = 0; i < idxs.Length - 1; i++) {
							for (int j = idxs.Length - 1; j > i; j--) {
								if (!apdat_.characters_[qlist1_[idxs[j - 1]][0]].Check(4L)
									&& apdat_.characters_[qlist1_[idxs[j]][0]].Check(4L)) {
									Util.ArrayChange(idxs, j - 1, j);
								}
							}
						}
						for (int i = 0; i < use; i++) {
							int idx = idxs[i];
							data.Character chara = apdat_.characters_[qlist1_[idx][0]];
							chara.AddTensionRevise(revise);
							qlist1_[idx][5] = 1;
							qlist1_[idx][6] = 0;
						}
						// At least 1 and up to use / 3 + 1 random picks among the first use
						// indices set column 7 to 1. The same index can be picked twice.
						int bad = AppData.ClampMin(Util.Random(use / 3 + 1), 1);
						for (int i = 0; i < bad; i++) {
							int idx = idxs[Util.Random(use)];
							qlist1_[idx][7] = 1;
						}
						if (value1_ == 0) {
							text_ = LT("演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!", use + "\t" + addData.opt_[0]);
						}
						else if (value1_ == 1) {
							text_ = LT("中規模な演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!", use + "\t" + addData.opt_[0]);
						}
						else if (value1_ >= 2) {
							text_ = LT("大規模な演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!", use + "\t" + addData.opt_[0]);
						}
					}
					if (skill_.id_ == 6) {
						// Cars in state 5 or 1 are skipped. The others regain value percent of
						// GetSpeck(0, true, true), capped at that value.
						int value = 25;
						if (value1_ == 2) {
							value = 50;
						}
						else if (value1_ == 3) {
							value = 100;
						}
						addData = new game.DataPack(0);
						addData.SetOption(value);
						foreach (game.Car car in apdat_.garage_) {
							if (car.state_ == 5 || car.state_ == 1) {
								continue;
							}
							car.durability_ = AppData.ClampMax(car.durability_ + car.GetSpeck(0, true, true) * value / 100, car.GetSpeck(0, true, true));
						}
						text_ = LT("全ての車の耐久度が\n<co=60,100,200><0>%</co>回復しました!!", (long)addData.opt_[0]);
					}
					if (skill_.id_ == 5) {
						// Each draw picks an egg, a seed or a book, with one chance in three each.
						// Every drawn item is added to ary1_ here.
						int count = 1;
						if (value1_ == 2) {
							count = 2;
						}
						else if (value1_ == 3) {
							count = 4;
						}
						text_ = "";
						for (int i = 0; i < count; i++) {
							data.ItemData dropItem = null;
							int rnd = Util.Random(3);
							if (rnd == 0) {
								dropItem = apdat_.RandomChoiceEgg(false, false, false, false);
							}
							else if (rnd == 1) {
								dropItem = apdat_.RandomChoiceSeed(false, false);
							}
							else {
								dropItem = apdat_.RandomChoiceBook(false, false, false);
							}
							addData = new game.DataPack(dropItem);
							addData.SetOption(1);
							ary1_.Add(addData);
							if (i % 2 == 1) {
								text_ += " ";
							}
							if (i == 2) {
								text_ += "\n";
							}
							text_ += "<co=60,100,200>" + addData.GetName() + "</co>";
						}
						text_ += "\n" + LT("を手に入れました!!");
					}
					// The single result pack is added unless it is already in the list.
					if (addData != null && !ary1_.Contains(addData)) {
						ary1_.Add(addData);
					}
					mode_ = 1;
					frame2_ = 0;
				}
			}
			if (mode_ == 1) {
				// 飲み会の友好下降表示アニメ
				for (int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i][6]++;
				}
				// switch1_ becomes true after 10 frames in mode 1, and stays true.
				if (frame2_ >= 10) {
					switch1_ = true;
				}
				frame2_++;
			}
			if (switch1_) {
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
					// スキル発動でレベルアップがある場合は処理
					if (skill_.id_ == 0) {
						for (int i = 0; i < qlist1_.Length; i++) {
							if (qlist1_[i][7] > 0) {
								SubForm sub = new SubForm(SubForm.TYPE_LEVELUP);
								sub.ary1_ = new java.util.Vector();
								sub.ary1_.AddElement(new int[]{qlist1_[i][0], qlist1_[i][7]
								});
								Push(sub);
							}
						}
					}
					// アイテム庫に入れる等の処理
					for (int i = 0; i < ary1_.Size(); i++) {
						game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
						if (pack.type_ == 4) {
							pack.Get<data.ItemData>().AddStock(pack.opt_[0]);
						}
					}
					apdat_.AutoSave();
					return Pop();
				}
			}
			return true;
		}
	}
}
