/*
 * Runs the per-frame update for several SubForm screens: a store list, a building info panel, a
 * head selector, a parts equip list and an animated compose sequence. Each handler returns true to
 * stay open and returns Pop to close, optionally handing a result to the parent. Child forms are
 * opened with Push and kept in dialog_. On later frames the handler reads the child's type_,
 * dialogId_ and result_, acts on them and clears dialog_. The handlers share select_, page_,
 * mode_, frame_, list1_, ary1_ and qlist1_, and the compose handler also drives objMan_.
 */
using System;
using java.lang;
using Microsoft.Win32;
using bririlin.unity.ui;
using java.util;
using form;
using bririlin.unity.graph;
using game;
using game.factory;
using game.ui;
using System.Collections.Generic;
using main;
using game.map;
using data;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{		
		/// <summary>
		/// Each frame, first settles any returned child, which means refreshing counts, rebuilding
		/// tables and clamping the cursor. It then reads input on the current page of dataTable_.
		/// </summary>
		bool TYPE_STORE_Update()
		{
			if (dialog_ != null){
				if (dialog_.type_ == TYPE_USE_TOOL_CHARA || dialog_.type_ == TYPE_USE_TOOL || dialog_.type_ == TYPE_EVOLUTION_WINDOW || dialog_.type_ == TYPE_PARTS_INFO || dialog_.type_ == TYPE_LVUP_RACE_LIST){
					// The evolution window always copies its page back into select_, so the cursor
					// follows wherever the user browsed. A result of 1 closes the store with 1.
					if (dialog_.type_ == TYPE_EVOLUTION_WINDOW){
						select_ = dialog_.page_;
						if (dialog_.result_ == 1) return Pop(1);
					}
					else if (dialog_.result_ != -1) {
						return Pop(dialog_.result_);
					}

					// Rows of type 4 hold ItemData, and their num_ is refreshed from the live
					// stock because the child may have used items.
					foreach(DataTable obj in dataTable_){
						for (int j = obj.List.Count-1; j >= 0; j--){
							if (obj.List[j].type_ == 4){
								obj.List[j].num_ = obj.List[j].Get<ItemData>().GetStock();
							}
						}
					}


					if (dialog_.type_ == TYPE_USE_TOOL){
						// ResetStoreWindow replaces dataTable_. The swap keeps the old table
						// objects as dataTable_, which preserves their state, and keeps the
						// rebuilt ones in oldList. Each old table is then merged with the rebuilt
						// table of the same Id. If no Id matches, Merge receives null.
						List<DataTable> del = dataTable_;
						ResetStoreWindow();
						List<DataTable> oldList = dataTable_;
						dataTable_ = del;
						for (int j = 0; j < dataTable_.Count; ++j){
							DataTable target = null;
							foreach(DataTable obj in oldList){
								if (obj.Id == dataTable_[j].Id){
									target = obj;
									break;
								}
							}
							dataTable_[j].Merge(target);
						}
					}

					// Drops rows for parts that no longer exist anywhere, meaning neither as type
					// 1 entries in store_.stock_ nor as parts fitted to any garage car.
					if (dialog_.type_ == TYPE_PARTS_INFO){
						if (dialog_.result_ != -1) return Pop(dialog_.result_);
						List<Parts> partsList = new List<Parts>();
						foreach(DataPack obj in store_.stock_){
							if (obj != null && obj.type_ == 1){
								partsList.Add(obj.Get<Parts>());
							}
						}
						foreach(Car car in apdat_.garage_){
							foreach(Parts p in car.parts_){
								if (p != null) partsList.Add(p);
							}
						}

						// Table 0 is walked backwards as the master list. For each vanished part,
						// only the first matching row is removed from every table, because of the
						// break.
						for (int i = dataTable_[0].List.Count-1; i >= 0; i--){
							Parts parts = dataTable_[0].List[i].Get<Parts>();
							if (parts == null) continue;
							bool b = !partsList.Contains(parts);

							if (b){
								for (int j = 0; j < dataTable_.Count; ++j){
									for (int k = dataTable_[j].List.Count-1; k >= 0; k--){
										if (dataTable_[j].List[k].Get<Parts>() == parts){
											dataTable_[j].List.RemoveAt(k);
											break;
										}
									}
								}
							}
						}

						// Moves the cursor onto the part last viewed in the info dialog, found by
						// reference on the current page.
						if (0 <= dialog_.page_ && dialog_.page_ < dialog_.ary1_.Size()){
							Parts parts = (Parts)dialog_.ary1_.ElementAt(dialog_.page_);
							for (int i = 0; i < dataTable_[page_].List.Count; i++){
								if (dataTable_[page_].List[i] != null && parts == dataTable_[page_].List[i].Get<Parts>()){
									select_ = i;
									break;
								}
							}
						}
					}

					// The clamp order matters for an empty list. ClampMax gives -1, then ClampMin
					// gives 0, so select_ is 0 while p2 below stays null because 0 < 0 fails.
					select_ = AppData.ClampMax(select_, dataTable_[page_].List.Count - 1);
					select_ = AppData.ClampMin(select_, 0);
					ScrollUpdate(dataTable_[page_].List.Count, 6);

					// Keeping the chosen character lets the next character-targeted item preselect
					// it (see the loop near the end of this handler).
					if (dialog_.type_ == TYPE_USE_TOOL_CHARA) chara_ = dialog_.chara_;

					dialog_ = null;
				}
			}
			// Once started, frame2_ runs 1→2→3→4→0 and then rests at 0. It is started by a page
			// swipe.
			if (frame2_ > 0) frame2_ = (frame2_+1)%5;
			frame_++;
			// A decided swipe switches the page and resets scroll and selection, then cancels the
			// decision so it fires once.
			if (swipeBox_ != null && swipeBox_.GetDecide() != -1){
				page_ = swipeBox_.GetDecide();
				frame2_ = 1;
				scrollValue_ = 0;
				select_ = 0;
				swipeBox_.CancelDecide();
				surface.GameView.ClearMarker();
			}
			List<DataPack> list = dataTable_[page_].List;

			// p2 is null whenever the cursor is outside the list, and that disables the select and
			// use actions.
			DataPack p2 = null;
			if (0 <= select_ && select_ < list.Count){
				p2 = list[select_];
			}

			ScrollControl(dataTable_[page_].List.Count, 6);
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) && p2 != null){
				// The evolution window receives every row of the page plus the current index, so
				// it can page through them.
				if (type_ == TYPE_EVOLUTION_SELECT){
					dialog_ = new SubForm(TYPE_EVOLUTION_WINDOW);
					dialog_.data_ = p2;
					dialog_.ary1_ = new Vector();
					foreach(DataPack obj in list){
						dialog_.ary1_.Add(obj);
					}
					dialog_.page_ = select_;
					return Push(dialog_);
				}
				else if (p2.type_ == 1){
					// The info dialog only sees parts, so p is the selected row's index within the
					// filtered vector. For example, with rows [item, A, item, B] and select_ = 3,
					// v becomes [A, B] and p is 1.
					int p = 0;
					Vector v = new Vector();
					foreach(DataPack obj in list){
						if (obj.type_ != 1) continue;
						v.Add(obj.Get<Parts>());
						if (list[select_] == obj) p = v.Size()-1;
					}
					dialog_ = new SubForm(TYPE_PARTS_INFO);
					dialog_.ary1_ = v;
					dialog_.page_ = p;
					return Push(dialog_);
				}
			}
			else if (apdat_.IsPushSoftLabel(30)){
				// Toggles mode_ between 0 and 1.
				mode_ = (mode_+1)%2;

			}
			else if (apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1) && p2 != null && p2.type_ == 4){
				ItemData item = p2.Get<ItemData>();
				if (item.GetStock() > 0 && item.IsUsable()){
					long t = item.useTime_;
					if (item.id_ == TYPE_RIVALRACE_RESULT){
						apdat_.ClearTouchGuide(19);
						// Lists non-negative normal entries flagged levelupPossible_. With none, a
						// message is shown instead of the race list.
						List<int> clist = new List<int>();
						foreach(int group in apdat_.GetNormalEntries()){
							if (group >= 0 && apdat_.entryData_[group].levelupPossible_) clist.Add(group);
						}
						if (clist.Count <= 0){
							return Push(LT("優勝済みのレースがありません"));
						}
						dialog_ = new SubForm(TYPE_LVUP_RACE_LIST);
						dialog_.list1_ = clist.ToArray();
						return Push(dialog_);

					}
					else if (item.Check(16384)){
						// The lottery requires apdat_ flag 1024. If it is set, the lottery form is
						// pushed and this form's Pop result is returned.
						if (!apdat_.Check(1024)){
							return Push(LT("ゲームを進めると\nくじが引けるようになります"));
						}
						else {
							SubForm sf = new SubForm(TYPE_LOTTERY);
							sf.itemData_ = item;
							Push(sf);
							return Pop();
						}
					}
					else if (item.id_ == 316){
						SubForm sf = new SubForm(TYPE_CAREER_CHANGE);
						Push(sf);
						return Pop();
					}
					else if ((item.useType_ == 0 || item.useType_ == 2)){
						List<int> list2 = new List<int>();
						if (item.useType_ == 0){
							foreach(Group group in apdat_.groups_){
								foreach(data.Character person in group.GetMembers()){
									list2.Add(person.id_);
								}
							}
						}
						else if (item.useType_ == 2){
							foreach(Group group in apdat_.groups_){
								if (group.driver_ != -1){
									list2.Add(group.driver_);
								}
							}
						}

						dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
						dialog_.list1_ = list2.ToArray();
						dialog_.itemData_ = item;
						dialog_.chara_ = chara_;
						// Preselects the previously chosen character. Without a break, the last
						// matching index wins.
						if (chara_ != null){
							for (int i = 0; i < dialog_.list1_.Length; ++i){
								if (dialog_.list1_[i] == chara_.id_){
									dialog_.page_ = i;
								}
							}
						}
						return Push(dialog_);
					}
					else {
						dialog_ = new SubForm(TYPE_USE_TOOL);
						dialog_.itemData_ = item;
						return Push(dialog_);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Settles child results, then handles input in one of two ways. With building_ null, it
		/// browses the chip models listed in list1_. Otherwise it operates the existing building.
		/// </summary>
		bool TYPE_BUILD_INFO_Update()
		{
			if (dialog_ != null){
				if (dialog_.type_ == TYPE_BUILD_UPGRADE && dialog_.result_ == 0){
					// A confirmed upgrade (result 0) charges the cost, starts the upgrade and
					// closes the panel.
					long cost = building_.GetUpgradeCost(-1);
					apdat_.SubMoney(cost, true);
					apdat_.PlaySe(TYPE_RECONTRACT);
					building_.StartUpgrade();
					apdat_.AddPopupMessage(0, LT("<co=60,100,200><0></co>のｱｯﾌﾟｸﾞﾚｰﾄﾞを開始", building_.GetName()));
					return Pop();
				}
				else if (dialog_.dialogId_ == 104 && dialog_.result_ == 0){
					dialog_ = null;
					if (building_.IsConstructing()){
						int medal = TimeManager.GetSkipTimeMedal(building_.model_.GetBuildTime() - building_.progressConstructTime_);
						apdat_.SubMedal(medal, 7, 4);
						value1_ = 1;
						apdat_.PlaySe(7);
						building_.BuildEnd(false);
						Toast.Add(LT("<0>が完成しました", building_.GetName()), Graphics.GetColorOfRGB(0, 255, 255));
					}
					else if (building_.laboTask_ != null && building_.laboTask_.type_ != -1){

						int medal = TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
						apdat_.SubMedal(medal, 8, 4);
						LaboTaskFinish(building_);
					}
					else {
						int medal = TimeManager.GetSkipTimeMedal(building_.GetUpgradeTime(-1) - building_.progressUpgradeTime_);
						apdat_.SubMedal(medal, 9, 4);
						building_.UpgradeEnd();
					}
					return true;
				}
				else if (dialog_.dialogId_ == DLGID_SPEEDUP && dialog_.result_ == 0){
					dialog_ = null;
					SubForm parent = apdat_.GetSubForm(TYPE_BUILD_INFO);
					if (parent.building_ != null){
						apdat_.SubMedal(parent.building_.GetSpeedUpCost(), 14, 4);
						parent.building_.speedUp_ = true;
						parent.building_.speedUpTime_ = parent.building_.GetSpeedUpHour()*60L*60L*1000L;
						parent.building_.speedUpLastTime_ = main.AppData.GetTimeMillis();
						apdat_.PlaySe(TYPE_RESEARCH_GROUP);
						Toast.Add(LT("<0>のスピードがアップ!!", parent.building_.GetName()), Toast.COLOR_AQUA);

						apdat_.AutoSave();
						return Pop();
					}
					else {
						return true;
					}
				}
				else if (dialog_.type_ == TYPE_MEC_TRAINING_MEMBER && dialog_.result_ != -1){
					// list2_ holds character indices, with -1 for an empty slot. Cost is one
					// training cost per filled slot, so [3, -1, 5] charges twice. Money is taken
					// after task.Start().
					int[] results = dialog_.list2_;
					LaboTask task = building_.laboTask_;
					task.Init(1, new DataPack());
					long cost = 0;
					for (int i = 0; i < results.Length; ++i){
						if (results[i] != -1){
							task.AddWorkTaskTraining(apdat_.characters_[results[i]]);
							cost += building_.GetTrainingCost();
						}
					}
					task.Start();
					apdat_.SubMoney(cost, true);
					apdat_.PlaySe(TYPE_RESEARCH_GROUP);
					apdat_.AddPopupMessage(0, LT("ﾒｶﾆｯｸの教育を開始します"));
					return Pop(1);
				}
				else if (dialog_.type_ == 27 && dialog_.result_ != -1){
					// Type 27 is the sponsor dialog opened below, and its result is forwarded to
					// the parent.
					return Pop(dialog_.result_);
				}
				else if (dialog_.type_ == TYPE_PARKING_SELECT){
					if (dialog_.result_ == 1){
						apdat_.PlaySe(TYPE_EVOLUTION_GROUP);
						return Pop();
					}
				}
				else if (dialog_.type_ == 1){
					// Result 0 spends points. When select2_ is 0 it toggles this lab on. Otherwise
					// it toggles on every power-up lab that is not already toggled, constructing
					// or upgrading, charging GetAllPowerLaboCost.
					if (dialog_.result_ == 0){
						if (building_ != null && building_.Check(33554432)){
							if (select2_ == 0){
								apdat_.SubPoint(building_.GetPowerUpLaboCost());
								building_.SetToggle(true);
							}
							else {
								apdat_.SubPoint(GetAllPowerLaboCost());
								for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++){
									Building b = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
									if (b != null && b.IsPowerUpLabo() && !b.isToggle_ && !b.IsConstructing() && !b.isUpgrade_){
										b.SetToggle(true);
									}
								}
							}
							apdat_.PlaySe(TYPE_RESEARCH_GROUP);
						}
					}
				}

				// Every child case that did not return ends here, so a stale dialog_ is never
				// re-read.
				dialog_ = null;
			}

			ChipModel chipModel = chipModel_;
			// Browsing wraps in both directions. With length 4, left from 0 gives (0-1+4)%4 = 3,
			// and right from 3 gives (3+1+4)%4 = 0.
			if (building_ == null){
				if (!Active()) return true;

				if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)){
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)){
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}

				chipModel_ = apdat_.chipModels_[list1_[page_]];
				if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
					if (arg1_ == 0){
						// Building is blocked only when no carpenter is idle and the model has a
						// non-zero build time.
						if (apdat_.GetIdleCarpenters() <= 0 && chipModel.GetBuildTime() > 0){
							return Push(LT("全ての<co=60,100,200><0></co>が作業中です", apdat_.chipModels_[246].name_));
						}
						DecideBuild(chipModel);
						return true;
					}
				}
				else if (apdat_.IsPushSoftLabel(3)){
					return Pop();
				}
			}
			else {
				// Update and UpdateCrop run before the Active check, so the building advances on
				// every call of this handler.
				chipModel = building_.model_;
				building_.Update(true);
				building_.UpdateCrop();
				if (!Active()) return true;

				// pushable is false only when the building has flag 8388608 and linkedGate_ is
				// false.
				bool pushable = (building_ == null || !building_.Check(8388608) || building_.linkedGate_);
				if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
					if (building_.IsConstructing() || (building_.laboTask_ != null && building_.laboTask_.type_ != -1)){
						// A running labo task overrides the construction-based medal cost. A
						// shortage pushes a form of kind 2 carrying the needed amount.
						int medal = TimeManager.GetSkipTimeMedal(building_.model_.GetBuildTime() - building_.progressConstructTime_);

						if (building_.laboTask_ != null && building_.laboTask_.type_ != -1){
							medal = TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
						}
						if (!apdat_.CheckMedal(medal)){
							return Push("null", 2, medal);
						}
						dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT(BUTTONSTR_HAI_IIE));
						dialog_.dialogId_ = 104;
						return Push(dialog_);
					}
					else if (pushable){

						// Select dispatches on the model id. Most facility screens are refused
						// while the building is upgrading.
						if (chipModel.id_ == 204 && !building_.isUpgrade_){
							SubForm sf = new SubForm(107);
							sf.building_ = building_;
							Push(sf);
						}
						else if (chipModel.id_ == 208 && !building_.isUpgrade_){
							//メカニックの教育
							int totalMechanicCount = 0;
							foreach(Group group in apdat_.groups_){
								totalMechanicCount += group.mechanic_.Size();
							}
							if (totalMechanicCount <= 0){
								return Push(LT("メカニックがいません"));
							}
							dialog_ = new SubForm(TYPE_MEC_TRAINING_MEMBER);
							dialog_.building_ = building_;
							return Push(dialog_);
						}
						else if (chipModel.id_ == 221 && !building_.isUpgrade_){
							SponsorData sponsor = building_.GetSponsor();
							apdat_.EndEvent(426);
							// The current sponsor is listed first, then each enabled sponsor with
							// state_ 1 and officeLevel_ no higher than the building's level. An
							// empty list runs an event and keeps the panel.
							List<int> clist = new List<int>();
							if (sponsor != null) clist.Add(sponsor.id_);
							foreach(SponsorData sp in apdat_.sponsorData_){
								if (sp != null && sp.CheckEnable() && sp.state_ == 1 && sp.officeLevel_ <= building_.level_){
									clist.Add(sp.id_);
								}
							}
							if (clist.Count == 0){
								apdat_.ExecEvent(TYPE_COMPENSATION, null, null);
								return true;
							}
							if (sponsor == null){
								apdat_.ExecEvent(TYPE_MEC_TRAINING_MEMBER, java.lang.JString.ValueOf(clist.Count), null);
							}

							dialog_ = new SubForm(27);
							dialog_.list1_ = clist.ToArray();
							dialog_.building_ = building_;
							return Push(dialog_);
						}
						else if (chipModel.IsProduct() && !building_.isUpgrade_){
							building_.Crop();
						}
						else if (chipModel.Check(33554432L) && !building_.isUpgrade_){
							// The point cost depends on select2_: 0 means this lab, and any other
							// value means all labs.
							int needPoint = 0;
							if (select2_ == 0){
								needPoint = building_.GetPowerUpLaboCost();
							}
							else {
								needPoint = GetAllPowerLaboCost();
							}
							if (!apdat_.CheckPoint(needPoint)){
								return Push(LT("<pic=pt>研究データが不足しています"), 1, needPoint);
							}
							if (select2_ == 0){
								return Push(LT("<pic=pt>研究データを使い、\nこのラボを起動します"), LT(BUTTONSTR_HAI_IIE));
							}
							else if (select2_ == 1){
								return Push(LT("<pic=pt>研究データを使い、\n全てのラボを起動します"), LT(BUTTONSTR_HAI_IIE));
							}
						}
						else if (chipModel.id_ == 214){
							// Opens the store in place of this panel by pushing it, then popping.
							Push(new SubForm(TYPE_STORE));
							return Pop();
						}
						else if (chipModel.id_ == 215){
							if (apdat_.garage_.Count > 0){
								Push(new SubForm(TYPE_GARAGE));
								return Pop();
							}
						}
						else if (chipModel.id_ == 249 && !building_.isUpgrade_ && apdat_.GetGrain() < apdat_.GetGrainMax()){
							if (select_ == 0){
								SubForm sf = new SubForm(TYPE_ITEM_SHOP);
								sf.arg1_ = 3;
								Push(sf);
							}
							else {
								SubForm sf = new SubForm(TYPE_ENTRY_LIST);
								sf.arg1_ = 1;
								Push(sf);
							}
							return Pop();
						}
						else if (chipModel.id_ == 254){
							if (select_ == 0){
								// select_ 0 offers parking when any car is available, and select_
								// 1 removes the parked car.
								List<Car> list = apdat_.GetParkingCarList(null);
								if (list.Count > 0){
									dialog_ = new SubForm(TYPE_PARKING_SELECT);
									dialog_.building_ = building_;
									return Push(dialog_);
								}
							}
							else if (select_ == 1){
								building_.car_ = null;
							}
						}
						else if (chipModel.id_ == 241){
							// Cars whose state_ is not 1 are candidates. The dialog also needs
							// entry 9 to have no winningRecord_.
							List<Car> list = new List<Car>();
							for (int i = 0; i < apdat_.garage_.Count; ++i){
								Car car = apdat_.garage_[i];
								if (car.state_ != 1){
									list.Add(car);
								}
							}
							if (list.Count > 0 && apdat_.entryData_[9].winningRecord_ == null){
								dialog_ = new SubForm(TYPE_PARKING_SELECT);
								dialog_.building_ = building_;
								return Push(dialog_);
							}
						}
						else if (chipModel.id_ == 351 || chipModel.id_ == 352){
							apdat_.OpenCollaboWeb(AppData.Collabos.Funya);
						}
						else if (chipModel.id_ == 353 || chipModel.id_ == 354){
							apdat_.OpenCollaboWeb(AppData.Collabos.Gumball);
						}
						else {
							// Any model without a specific action closes the panel on select.
							return Pop();
						}
					}
				}
				else {
					if (canvas_.CheckKeyPulse(Canvas.KEY_USER1)){
						// While upgrading, KEY_USER1 offers a medal skip based on upgrade time.
						// Otherwise it opens the upgrade dialog, unless the building is at max
						// level or money falls short.
						if (building_.isUpgrade_){
							int medal = TimeManager.GetSkipTimeMedal(building_.GetUpgradeTime(-1) - building_.progressUpgradeTime_);
							if (!apdat_.CheckMedal(medal)){
								return Push("null", 2, medal);
							}
							dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT(BUTTONSTR_HAI_IIE));
							dialog_.dialogId_ = 104;
							return Push(dialog_);
						}
						else {
							if (building_.level_ >= building_.model_.GetLevelMax()){
								return true;
							}
							long cost = building_.GetUpgradeCost(-1);
							if (!apdat_.CheckMoney(cost)){
								return Push(LT("お金が足りません"), 0, cost);
							}
							dialog_ = new SubForm(TYPE_BUILD_UPGRADE);
							dialog_.building_ = building_;
							return Push(dialog_);
						}
					}
					else if (apdat_.IsPushSoftLabel(3)){
						return Pop();
					}
					else if (apdat_.IsPushSoftLabel(36) && apdat_.frmGame_.ReplaceMode(building_.mapchip_)){
						return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
				}
			}

			return true;
		}

		bool TYPE_HEAD_SELECT_Update()
		{
			// value1_ restarts at 1 on each touch and then counts frames.
			if (value1_ > 0) value1_++;
			if (swipeBox_.IsTouch()) value1_ = 1;
			if (swipeBox_.GetDecide() != -1){
				return Pop(swipeBox_.GetDecide());
			}
			if (apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		}
		bool TYPE_EQUIP_PARTS_Update()
		{
			if (dialog_ != null){
				// Returning from the parts info view does nothing beyond clearing dialog_.
				if (dialog_.type_ == TYPE_PARTS_INFO){
				}
				else if (dialog_.type_ == TYPE_COMPOSE_MATERIAL && dialog_.result_ != -1){
					return Pop(1);
				}
				dialog_ = null;
			}

			// Input is read only when there are rows, so ElementAt(select_) has something to
			// index.
			if (ary1_.Size() > 0){
				ScrollControl(ary1_.Size(), 5);
				if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
					DataPack data = (DataPack)ary1_.ElementAt(select_);
					Parts c = null;
					if (data != null) {
						c = data.Get<Parts>();
					}
					// opt_[0] == 0 marks a row that cannot be equipped. The message names the part
					// itself when its type id is 10, and otherwise names the part type.
					if (data != null && data.opt_ != null && data.opt_[0] == 0){
						if (c.GetPartsType().id_ == 10){
							return Push(LT("<0>は既に装着されてます", c.GetData().name_));
						}
						return Push(LT("<0>ﾊﾟｰﾂが装着済みです", c.GetPartsType().name_));
					}
					else {
						// Nothing changes when the row is the current part. A null row equips
						// null, which empties slot arg1_ and plays a different sound.
						if (c != parts_){
							car_.SetEquip(arg1_, c);
							if (c != null){
								apdat_.PlaySe(TYPE_RACE_MACHINE);		
							}
							else {
								apdat_.PlaySe(TYPE_MEMBERLIST);
							}
							AppData.Vibrator(10);					
							apdat_.ClearTouchGuide(16);
						}
						return Pop();
					}
				}
				else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1)){
					DataPack data = (DataPack)ary1_.ElementAt(select_);
					dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
					dialog_.parts_ = data.Get<Parts>();
					return Push(dialog_);
				}
			}

			if (apdat_.IsPushSoftLabel(30)){
				// Toggles mode_ between 0 and 1.
				mode_ = (mode_+1)%2;
			}
			if (apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		}
		/// <summary>
		/// Drives the compose animation with mode_ as a state machine. In state 0 it waits 15
		/// frames. State 1 waits for all type 1 objects to reach count 10. State 2 spawns effects
		/// as each object is removed. State 3 consumes materials and saves the result. State 4
		/// drains experience step by step. State 5 waits for select.
		/// </summary>
		bool TYPE_COMPOSE_EXECUTE_Update()
		{
			frame_++;
			// The list is walked backwards while flagging kills, and CheckAndKill then removes
			// them. Type 4 objects are flagged once count reaches 20.
			for (int i = objMan_.list_.Count-1; i >= 0; i--){
				
				MyObject obj = objMan_.list_[i];
				obj.Update();
				if (obj.type == 4 && obj.count >= 20){
					obj.kill = true;
				}
			}
			objMan_.CheckAndKill();

			if (mode_ == 0){
				if (frame_ >= 15){
					frame_ = 0;
					mode_ = 1;
					MyObject[] x = objMan_.SearchAll(1);
					for (int i = 0; i < x.Length; i++){
						x[i].state = 1;
						// Counts start at 0, -2, -4 and so on, so each later object lags its
						// predecessor by 2 steps.
						x[i].count = 0 - i*2;
					}
				}

			}
			else if (mode_ == 1){
				//出現待ち
				bool b = true;
				MyObject[] x = objMan_.SearchAll(1);
				for (int i = 0; i < x.Length; i++){
					if (x[i].count < 10){
						b = false;
					}
				}
				if (b){
					frame_ = 0;
					mode_ = 2;
					for (int i = 0; i < x.Length; i++){
						x[i].state = 2;
						x[i].count = 0;
					}
				}
			}
			else if (mode_ == 2){
				//待ち
				MyObject[] x = objMan_.SearchAll(1);
				for (int i = 0; i < x.Length; i++){
					if (x[i].state == 2 && x[i].count >= 8){
						x[i].kill = true;
					}
					if (x[i].state == 2 && x[i].count == 7){
						// qlist3_ marks occupied cells of a 3×3 grid. The centre and four corners
						// are pre-filled, so random picks land on the four edge cells.
						if (qlist3_ == null){
							qlist3_ = java.util.JTool.MakeArray<int[][]>(new int[]{3, 3});
							qlist3_[1][1] = 1;
							qlist3_[0][0] = 1;
							qlist3_[0][2] = 1;
							qlist3_[2][0] = 1;
							qlist3_[2][2] = 1;
						}
						MyObject o = objMan_.Search(0);
						
						// Id 0 is placed straight above object 0. Other ids are offset by
						// (col-1)*8 and (row-1)*8, giving -8, 0 or +8 on each axis.
						if (x[i].id == 0){
							o = objMan_.Add(-1, x[i].id, o.x, o.y, o.h+16, 20, 0, apdat_.resCom_.seb[TYPE_STORE], 0, 1);
						}
						else {
							int col;
							int row;
							
							while (true) {
								col = main.Util.Random(3);
								row = main.Util.Random(3);
								if (qlist3_[row][col] != 1) {
									qlist3_[row][col] = 1;
									break;
								}
							}
							o = objMan_.Add(-1, x[i].id, o.x+(col-1)*8, o.y, o.h+16+(row-1)*8, 20, 0, apdat_.resCom_.seb[TYPE_STORE+x[i].id], 0, 1);
						}
						// Staggers the spawned effect by its id: id 2 starts at -6.
						o.count = o.id * -3;

						apdat_.PlaySe(TYPE_RESEARCH_GROUP);

					}
				}
				// Advances once no type 1 object and no type -1 effect remains.
				if (x.Length == 0 && objMan_.Search(-1) == null) {
					mode_ = 3;
					frame_ = 0;
				}
			}
			else if (mode_ == 3){
				if (frame_ == 5){
					MyObject oldObj = objMan_.Search(0);
					// value1_ picks between two effects and sounds: a sound effect when 0, a
					// jingle otherwise.
					if (value1_ == 0){
						objMan_.Add(-2, 0, oldObj.x, oldObj.y, oldObj.h+16, 30, 0, apdat_.resCom_.seb[TYPE_HEAD_SELECT], 0, 0);
						apdat_.PlaySe(7);
					}
					else {
						objMan_.Add(-2, 0, oldObj.x, oldObj.y, oldObj.h+16, 30, 0, apdat_.resCom_.seb[TYPE_UPGRADE_FINISH], 0, 1);
						apdat_.PlayJingle(TYPE_EMPROY_GROUP, 5);
					}
					MyObject obj = objMan_.Add(2, 0, oldObj.x, oldObj.y, oldObj.h+16, TYPE_TRAINING, 0, (Seb)null, 0, -1);
					obj.count = -1;
					oldObj.state = 1;
					oldObj.count = 0;
					mode_ = 4;
					frame_ = 0;

					// Consumes every material. Cars are stripped of their equipped parts and
					// removed from the garage, and kits, parts and one unit of an item are
					// subtracted from store_.
					for (int i = 0; i < ary1_.Size(); i++){
						DataPack p = (DataPack)ary1_.ElementAt(i);
						if (p.type_ == 3){
							Car car = p.Get<Car>();
							for (int i2 = 0; i2 < car.parts_.Length; i2++){
								if (car.parts_[i2] != null){
									car.SetEquip(i2, null);
								}
							}
							apdat_.RemoveGarageCar(car);
						}
						else if (p.type_ == 9) {
							store_.Sub(p.Get<CarKit>());
						}
						else if (p.type_ == 1) {
							store_.Sub(p.Get<Parts>());
						}
						else if (p.type_ == 4) {
							store_.Sub(p.Get<ItemData>(), 1);
						}
					}

					int level = 0;
					int exp = 0;
					int durability = 0;
					int originalPerform = 0;
					// The final level and exp are applied, saved, then restored to the old values.
					// The save therefore holds the result while mode 4 animates from the starting
					// state.
					if (car_ != null){
						level = car_.level_;
						exp = car_.exp_;
						durability = car_.durability_;
						originalPerform = car_.GetSpeck(0, true, true);
						int[] info = car_.GetLevelUpInfo(list1_[0]);
						car_.level_ += info[0];
						car_.exp_ = info[1];
					}
					else {
						level = parts_.level_;
						exp = parts_.exp_;
						int[] info = parts_.GetLevelUpInfo(list1_[0]);
						parts_.level_ += info[0];
						parts_.exp_ = info[1];
					}
					apdat_.AutoSave();

					if (car_ != null){
						car_.level_ = level;
						car_.exp_ = exp;
					}
					else {
						parts_.level_ = level;
						parts_.exp_ = exp;
					}
					
				}
			}
			else if (mode_ == 4){
				if (frame_ > 20){
					
					int addExp = 0;
					// Below max level, each step is eased from a third of the next requirement,
					// with a minimum of 1. At max level (-1), all remaining exp goes at once.
					// Either way the step is capped by list1_[0].
					int nextExp = (car_ != null)?(car_.GetNextExp()):(parts_.GetNextExp());
					if (nextExp != -1){
						addExp = nextExp/3;
						addExp = Graph.Easing(addExp/20, addExp, addExp*20, list1_[0], 0);
						if (addExp <= 0) addExp = 1;
					}
					else {
						addExp = list1_[0];
					}
					addExp = AppData.ClampMax(addExp, list1_[0]);
					bool flag = false;
					if (car_ != null){
						car_.exp_ += addExp;
						// The loop lets a single step cross several levels. qlist1_[i][1] records
						// each stat's gain over the baseline in qlist1_[i][0].
						while (car_.GetNextExp() != -1 && car_.exp_ >= car_.GetNextExp()){
							car_.exp_ -= car_.GetNextExp();
							car_.LevelUp();
							flag = true;
							for (int i = 0; i < 28; i++){
								int spec = car_.GetSpeck(i, true, true) - qlist1_[i][0];
								qlist1_[i][1] = spec;
							}
						}
						// Exp is zeroed once no next level exists.
						if (car_.GetNextExp() == -1){
							car_.exp_ = 0;
						}
					}
					else {
						parts_.exp_ += addExp;
						while (parts_.GetNextExp() != -1 && parts_.exp_ >= parts_.GetNextExp()){
							parts_.exp_ -= parts_.GetNextExp();
							parts_.LevelUp();
							flag = true;
							for (int i = 0; i < 27; i++){
								int perform = parts_.GetPerformance(i) - qlist1_[i][0];
								qlist1_[i][1] = perform;
							}
						}
						if (parts_.GetNextExp() == -1){
							parts_.exp_ = 0;
						}
					}
					if (flag){
						objMan_.Add(4, 0, 0, 0, 0, 35, 0, (Seb)null, 0, -1);
						apdat_.PlaySe(7);
					}
					list1_[0] -= addExp;
					// list1_[0] is the remaining exp. The result text shows the level gain over
					// list1_[2] if any, otherwise the exp total in list1_[1].
					if (list1_[0] <= 0 && list1_[3] <= 0){
						
						mode_ = 5;
						frame_ = 0;
						int perform = (car_ != null)?car_.level_:parts_.level_;
						if (list1_[2] != perform){
							text_ = LT("レベルが <co=0,0,255> <0> </co>アップしました!!", (long)(perform - list1_[2]));
						}
						else {
							text_ = LT("経験値を <0> 獲得しました", (long)list1_[1]);
						}
					}
				}
			}
			else if (mode_ == 5){
				// The result closes on select only once switch1_ is set.
				if (switch1_ && canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) return Pop();
			}
			// qlist1_[i][2] counts frames since that stat's gain became non-zero.
			for (int i = 0; i < qlist1_.Length; i++){
				if (qlist1_[i][1] != 0){
					qlist1_[i][2]++;
				}
			}
			return true;
		}
		
	}

}
