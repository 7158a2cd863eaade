/*
 * Closes and drives a sub-screen that shows many kinds of content, chosen by `type_`. `Finish`
 * runs once on close. It releases the resources this type loaded, may give the garage car on view
 * to a group, runs any delayed script, and clears the "new" flag on every entry the player has
 * read. `Update` runs every frame. It first handles the wait counter and any dialog answer, then
 * the result of the background job. That job's result is read through `thState_`, `thMode_`,
 * `thResult_` and `thExp_`. Last, it calls `_update`, once or, in debug builds, many times.
 */
using bririlin;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;
using System;
using System.Collections.Generic;
using game;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		public override bool Finish()
		{
			// The base class is finished first, and then the resources specific to this form's
			// type are released.
			base.Finish();
			if (movie_ != null)
			{
				movie_.Dispose();
			}
			movie_ = null;

			if (type_ == TYPE_BUILD_INFO && building_ != null)
			{
				// For these three building models, sound 34 is stopped when the build-info screen
				// closes.
				if (building_.model_.id_ == 241 ||
					building_.model_.id_ == 286 ||
					building_.model_.id_ == 287)
				{
					apdat_.resSound_.sound[34].Stop();
				}
			}

			if (type_ == TYPE_GARAGE ||
				type_ == TYPE_RACE_MACHINE ||
				type_ == TYPE_PARKING_SELECT ||
				type_ == TYPE_FAME_CAR_SELECT)
			{
				// Every car in the garage leaves equip mode, not just the car on view.
				for (int i = 0; i < apdat_.garage_.Count; i++)
				{
					apdat_.garage_[i].EndEquip();
				}
			}

			if (type_ == 2)
			{
				apdat_.frmGame_.shopPanel_.Close(false);
			}

			if (type_ == TYPE_LICENSE_ACQUIRE)
			{
				if (apdat_.resSociety_ != null)
				{
					apdat_.resSociety_.Dispose();
				}
				apdat_.resSociety_ = null;
			}

			if (type_ == TYPE_LOTTERY)
			{
				if (lotMan_ != null)
				{
					lotMan_.Dispose();
				}
				lotMan_ = null;
				if (apdat_.resLottery_ != null)
				{
					apdat_.resLottery_.Dispose();
				}
				apdat_.resLottery_ = null;
				// In the lottery, only entries that are both present and marked read lose their
				// `new_` flag; unread ones keep it.
				for (int i = 0; i < apdat_.limitedLotData_.Length; i++)
				{
					if (apdat_.limitedLotData_[i] != null && apdat_.limitedLotData_[i].read_)
					{
						apdat_.limitedLotData_[i].new_ = false;
					}
				}
			}

			//お知らせ
			if (type_ == TYPE_LOGIN_NEWS)
			{
				for (int i = 0; i < apdat_.limitedLotData_.Length; i++)
				{
					if (apdat_.limitedLotData_[i] != null && apdat_.limitedLotData_[i].read_)
					{
						apdat_.limitedLotData_[i].new_ = false;
					}
				}
			}

			if (type_ == TYPE_CAREER_CHANGE)
			{
				if (apdat_.resTitle_ != null)
				{
					apdat_.resTitle_.Dispose();
				}
				apdat_.resTitle_ = null;
			}

			if (imgHeadBack_ != null)
			{
				imgHeadBack_.Dispose();
				imgHeadBack_ = null;
			}

			// Training that ends with the character's energy below `value4_` sets a skill trigger
			// on that character's group.
			if (type_ == TYPE_TRAINING && chara_.energy_ < value4_)
			{
				apdat_.SetPutSkillTrigger(apdat_.groups_[chara_.GetGroup()], new int[] { TYPE_MEC_TRAINING_MEMBER });
			}

			// The bounds checks make sure `page_` indexes `list1_` and that the chosen entry is a
			// valid garage slot before the car is read.
			if (type_ == TYPE_GARAGE && building_ == null && list1_.Length > 0 &&
				0 <= page_ && page_ < list1_.Length && list1_[page_] < apdat_.garage_.Count)
			{
				Car car = apdat_.garage_[list1_[page_]];
				bool flag1 = false;
				// The car is handed over only when no group already holds it.
				foreach (Group group in apdat_.groups_)
				{
					if (group.car_ == car)
					{
						flag1 = true;
					}
				}
				if (!flag1)
				{
					Group group1 = null;
					Group group2 = null;
					// Both loops keep the last match. The target is the last group without a car,
					// or failing that, the last group whose `mecWork_` matches. A target whose
					// `CheckWorkCar` is true gets nothing.
					foreach (Group group in apdat_.groups_)
					{
						if (group.car_ == null)
						{
							group1 = group;
						}
						if (group.mecWork_ == 0 || group.mecWork_ == 2 || group.mecWork_ == 4 ||
							group.mecWork_ == 7 && group.mecData_.type_ == 1)
						{
							group2 = group;
						}
					}
					Group toCar = group1 != null ? group1 : group2;
					if (toCar != null && !toCar.CheckWorkCar())
					{
						toCar.SetCar(car);
						apdat_.ResetRoomObjects(toCar.id_);
					}
				}
			}

			if (type_ == TYPE_BUILD_INFO && lineup_ != null)
			{
				lineup_.UnloadImage();
				lineup_ = null;
			}

			if (resEvents_ != null)
			{
				// Each slot is disposed in reverse order and then cleared, so no disposed handle
				// is left in the array.
				for (int i = resEvents_.Length - 1; i >= 0; i--)
				{
					if (resEvents_[i] != null)
					{
						resEvents_[i].Dispose();
					}
					resEvents_[i] = null;
				}
				resEvents_ = null;
			}

			if (imgCircuits_ != null)
			{
				// When `refImgCircuits_` is set, the images are only referenced from elsewhere.
				// The array is then dropped without disposing them.
				if (!refImgCircuits_)
				{
					for (int i = imgCircuits_.Length - 1; i >= 0; i--)
					{
						for (int j = imgCircuits_[i].Length - 1; j >= 0; j--)
						{
							if (imgCircuits_[i][j] != null)
							{
								imgCircuits_[i][j].Dispose();
							}
							imgCircuits_[i][j] = null;
						}
						imgCircuits_[i] = null;
					}
				}
				imgCircuits_ = null;
			}

			if (type_ == 10 && ary3_ != null)
			{
				apdat_.UpdateResource(ary3_);
			}

			if (type_ == TYPE_ENTRY_GRANDPRIX && imgCircuits_ != null)
			{
				for (int i = imgCircuits_.Length - 1; i >= 0; i--)
				{
					if (imgCircuits_[i] != null)
					{
						for (int j = imgCircuits_[i].Length - 1; j >= 0; j--)
						{
							if (imgCircuits_[i][j] != null)
							{
								imgCircuits_[i][j].Dispose();
							}
							imgCircuits_[i][j] = null;
						}
					}
				}
			}

			// The rider is written to save slot 8 before the delayed script runs, so the script
			// sees the right value.
			if (delayEvent_ != null)
			{
				apdat_.save_.ints[8] = delayEvent_.rideChara_;
				apdat_.ExecuteScript(apdat_.GetDelayScript(delayEvent_.delayId_), true, delayEvent_.args_, delayEvent_.argi_, delayEvent_.line_);
			}

			if (type_ == TYPE_MATCHRACE_LOG)
			{
				for (int i = 0; i < apdat_.matchLog_.Length; i++)
				{
					for (int j = 0; j < apdat_.matchLog_[i].Count; j++)
					{
						if (apdat_.matchLog_[i][j].read_)
						{
							apdat_.matchLog_[i][j].new_ = false;
						}
					}
				}
			}

			if (type_ == TYPE_SHARE && apdat_.resShare_ != null)
			{
				try
				{
					apdat_.resShare_.Dispose();
				}
				catch (Exception e)
				{
				}
				apdat_.resShare_ = null;
			}

			// An exception anywhere in this block stops the flag clearing part way, but `Finish`
			// still returns true.
			try
			{
				// For these types, clearing a read entry also clears its shop-specific "new" flag.
				bool shop = (
					type_ == TYPE_CAR_SHOP ||
					type_ == TYPE_ITEM_SHOP ||
					type_ == TYPE_TREASURE_SHOP ||
					type_ == TYPE_LOGIN_NEWS);

				FormManager fm = FormManager.GetInstance();
				int idx = fm.GetFormIndex(this);
				// When this form is at the bottom of the stack (index 0), no flags are cleared.
				if (idx - 1 >= 0 && fm.GetForm(idx - 1).GetId() != 5) //ゲーム画面に戻る直接の場合のみ残す
				{
					foreach (data.ItemData itemData in apdat_.itemData_)
					{
						if (itemData != null && itemData.read_)
						{
							itemData.read_ = false;
							// The store screen clears only the store flag, so items stay marked
							// new elsewhere.
							if (type_ == TYPE_STORE)
							{
								itemData.storeNew_ = false;
							}
							else
							{
								itemData.new_ = false;
								if (shop)
								{
									itemData.shopNew_ = false;
								}
							}
						}
					}
					foreach (data.CarData carData in apdat_.carData_)
					{
						if (carData != null && carData.read_)
						{
							carData.read_ = false;
							// Type 36 clears only `tuneNew_`, so the general and shop flags stay
							// as they are.
							if (type_ == 36)
							{
								carData.tuneNew_ = false;
							}
							else
							{
								carData.new_ = false;
								if (shop)
								{
									carData.shopNew_ = false;
								}
							}
						}
					}
					foreach (data.PartsData partsData in apdat_.partsData_)
					{
						if (partsData != null && partsData.read_)
						{
							partsData.new_ = false;
							partsData.read_ = false;
							if (shop)
							{
								partsData.shopNew_ = false;
							}
						}
					}
					foreach (data.LicenseData licenseData in apdat_.licenseData_)
					{
						if (licenseData != null && licenseData.read_)
						{
							licenseData.new_ = false;
							licenseData.read_ = false;
						}
					}
					if (apdat_.salePartsList_ != null)
					{
						foreach (game.Parts parts in apdat_.salePartsList_)
						{
							if (parts != null && parts.read_)
							{
								parts.new_ = false;
								parts.read_ = false;
							}
						}
					}
					foreach (data.EntryData entryData in apdat_.entryData_)
					{
						if (entryData != null && entryData.read_)
						{
							entryData.new_ = false;
							entryData.read_ = false;
						}
					}
				}
			}
			catch (System.Exception)
			{
			}

			return true;
		}

		public override bool Resume()
		{
			return base.Resume();
		}

		public override bool Update()
		{
			base.Update();
			main.AppData.CheckMyData();

			FormManager fm = FormManager.GetInstance();
			untilActiveHide_ = false;

			// With `wait_` at 2, the first frame draws all forms and returns. The second frame
			// draws, reaches 0, and goes on with the normal update in that same frame.
			if (wait_ > 0)
			{
				formMan_.DrawAllForms();
				wait_--;
				if (wait_ > 0)
				{
					return true;
				}
			}

			if (dialog_ != null && dialog_.dialogId_ == DLGID_VERSION)
			{
				int result = dialog_.result_;
				// The dialog is dropped before its result is used, so the answer is handled once.
				dialog_ = null;

				// Result 0 saves the game, opens the store page for this app's package, and
				// removes every form.
				if (result == 0)
				{
					apdat_.SaveGame(false, true);
					string appId = bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName();
					Canvas.OpenBrowser("market://details?id=" + appId);
					formMan_.RemoveAllForms();
					return true;
				}
				else
				{
					return Pop();
				}
			}

			if (dialog_ != null && dialog_.dialogId_ == DLGID_SHARE)
			{
				int result = dialog_.result_;
				dialog_ = null;

				if (result == 0)
				{
					// On a yes, the share screen is pushed and this form is popped.
					Push(new SubForm(TYPE_SHARE));
					return Pop();
				}
			}

			apdat_.UpdatePlayTime();

			// If more than one of these four key states is held at the same time, the key buffer
			// is cleared.
			int arrowCnt = 0;
			if (canvas_.CheckKeyState(131072))
			{
				arrowCnt++;
			}
			if (canvas_.CheckKeyState(524288))
			{
				arrowCnt++;
			}
			if (canvas_.CheckKeyState(65536))
			{
				arrowCnt++;
			}
			if (canvas_.CheckKeyState(262144))
			{
				arrowCnt++;
			}
			if (arrowCnt > 1)
			{
				canvas_.ClearKeyBuffer();
			}

			// The modulo keeps the counter from overflowing. From `int.MaxValue - 1` it becomes
			// `int.MaxValue % int.MaxValue`, which is 0.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			// While the job runs (state 1), soft label 23 asks `Http` to interrupt it.
			if (thState_ == 1 && apdat_.IsPushSoftLabel(23))
			{
				try
				{
					Http.Interrupt();
				}
				catch (Exception e)
				{
				}
			}

			bool thInterrupted = false;
			// Any non-zero state blocks the normal update. The exceptions are lottery mode 0 and a
			// running mode-2 search, which fall through to normal frame processing.
			if (thState_ != 0)
			{
				thInterrupted = true;
				if (type_ == TYPE_LOTTERY && mode_ == 0)
				{
					thInterrupted = false;
				}
				if (thMode_ == 2 && thState_ == 1)
				{
					thInterrupted = false;
				}
			}
			if (thInterrupted)
			{
				// While the job is still running, each frame returns here; in mode 0 it also ticks
				// the title form.
				if (thState_ == 1)
				{
					if (thMode_ == 0)
					{
						apdat_.frmTitle_.Frame();
					}
					return true;
				}

				system.BririlinService service = system.BririlinService.GetInstance();
				try
				{
					if (thState_ == 2)
					{
						if (thMode_ == 0)
						{
							apdat_.history_.Start(owner_);
							return Pop(1);
						}
						else if (thMode_ == 1)
						{
							system.billing.ui.BillingManager bmgr = system.billing.ui.BillingManager.GetInstance();

							// Compensations are queued in reverse order, and only those whose task
							// reports `Enable`. Everything is saved before the queued tasks are
							// updated.
							for (int i = compensation_.Length - 1; i >= 0; i--)
							{
								system.billing.ui.ApplyTask task = new system.billing.ui.ApplyTask(compensation_[i]);

								if (task.Enable())
								{
									bmgr.AddApplyTask(task, false);
								}
							}

							service.SaveAll();

							bmgr.UpdateApplyTask(true);

							return true;
						}
						else if (thMode_ == 2 || thMode_ == 3)
						{
							// A non-null team list means this is a repeat search. Its cost of 500
							// money is taken and auto-saved before the old results are replaced.
							if (matchRaceTeams_ != null)
							{
								apdat_.SubMoney(500, true);
								apdat_.AutoSave();
							}

							// The result must be an array in the order teams, circuits, prizes,
							// monies. Each circuit row holds the circuit index, the laps, the
							// climate type and the climate degree.
							object[] result = (object[])thResult_;
							matchRaceTeams_ = (List<game.multiplay.OnlineTeam>)result[0];
							matchRaceCircuits_ = (List<int[]>)result[1];
							matchRacePrizes_ = (List<DataPack[]>)result[2];
							matchRaceMonies_ = (List<int>)result[3];

							matchWinningPer_ = new List<int>();
							matchFuels_ = new List<int>();

							// One winning percentage is computed per team, so `matchWinningPer_`
							// lines up index by index with `matchRaceTeams_`.
							for (int i = 0; i < matchRaceTeams_.Count; i++)
							{
								data.CircuitData circuit = apdat_.circuitData_[matchRaceCircuits_[i][0]];
								int climateType = matchRaceCircuits_[i][2];
								int climateDegree = matchRaceCircuits_[i][3];
								int laps = matchRaceCircuits_[i][1];
								int w = apdat_.GetWinningPercentage(null, matchRaceTeams_[i], circuit.GetRoad(climateType),
									climateType, climateDegree, laps, null, null);
								matchWinningPer_.Add(w);
							}

							if (thMode_ == 3)
							{
								// Mode 3 shows just the first team, encoded as -100, and moves to
								// mode 2.
								list1_ = new int[] { -100 };
								mode_ = 2;
								frame_ = 1;
								page_ = 0;
								value1_ = -1;
							}
							else
							{
								for (int i = 0; i < tabs_.Length; i++)
								{
									if (tabs_[i] == 2)
									{
										List<int> list = new List<int>();
										for (int j = 0; j < qlist1_[i].Length; j++)
										{
											if (qlist1_[i][j] >= 0)
											{
												list.Add(qlist1_[i][j]);
											}
										}

										// Teams 0, 1 and 2 become -100, -101 and -102, and -1
										// closes the list. Only the first tab whose value is 2 is
										// rebuilt.
										for (int j = 0; j < matchRaceTeams_.Count; j++)
										{
											//- 100はアプリが内部的に用いていて-1は範囲外の数字なのでチームIDの補正
											list.Add(-100 - j);
										}
										list.Add(-1);
										qlist1_[i] = list.ToArray();

										if (page_ == i)
										{
											list1_ = qlist1_[page_];
											// The selection is clamped to the new length; with 5
											// entries, `select_` is at most 4.
											select_ = main.AppData.ClampMax(select_, list1_.Length - 1);
											ScrollUpdate(list1_.Length, 3);
										}
										break;
									}
								}
							}
						}
						else if (thMode_ == 4) //Ranking
						{
							matchRanking_ = matchRankingNew_;
							matchRankingSucceed_ = true;
						}
						else if (thMode_ == 5) //Entry
						{
							// The entry flag and the racer count are written to the save before
							// `DecideRaceEntry` reads them.
							apdat_.save_.ints[84] = 1;
							apdat_.save_.ints[17] = entry_.racers_.Length;

							DecideRaceEntry(true);

							return Pop();
						}
						else if (thMode_ == 6) //Item Sale
						{
							apdat_.AutoSave();
							return Pop();
						}
						else if (thMode_ == THMODE_SERVER_UPDATE)
						{
							apdat_.AutoSave();
							DecideRaceEntry(true);
							return Pop();
						}
						else if (thMode_ == 8) //NpcActList
						{
							if (type_ == TYPE_TREASURE_SHOP)
							{
								UpdateSaleList();

								mode_ = 2;
								frame_ = 0;
							}
						}
						else if (thMode_ == 9) //Database
						{
							return Pop();
						}
						else if (thMode_ == 10) //Version
						{
							// The update prompt appears only when the service reports a latest
							// version above 100.
							if (service.GetLatestVersion() > 100)
							{
								dialog_ = MakeDialog(LT("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"), LT(BUTTONSTR_HAI_IIE));
								dialog_.dialogId_ = DLGID_VERSION;
								return Push(dialog_);
							}
						}
						else if (thMode_ == 11)
						{
							RankForm rf = new RankForm();
							rf.arg_ = new object[] { new java.lang.JInteger(0), (byte[])thResult_ };
							return Push(rf);
						}
						else if (thMode_ == 12)
						{
							// Only the first line is read, and the fourth comma-separated field is
							// split on '|'. A field of "12|50" stores "12/50" and sets `value1_`
							// to 12.
							string[] lines = bririlin.unity.util.StringUtil.Split(java.lang.JString.New((byte[])thResult_), "\n");
							string[] sp = bririlin.unity.util.StringUtil.Split(lines[0], ",");
							string[] usercount = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(sp[3]), "|");
							apdat_.sysSave_.strs[7] = usercount[0] + "/" + usercount[1];
							value1_ = int.Parse(usercount[0]);
							apdat_.SaveSystem();
						}
					}
					else if (thState_ == 3)
					{
						// Service flag 65536 makes this four-message talk sequence show once.
						// After that, failures fall through to the general error handling.
						if (thMode_ == 8 && type_ == TYPE_TREASURE_SHOP && !service.Check(65536))
						{
							Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("おっと…<br>本部との<co=60,100,200>通信に失敗</co>してしまいました。"), string.Empty));
							Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("電波や通信の状態を確認して<br>もう一回お店に来ると…"), string.Empty));
							Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("本来のステキな商品が陳列されますよ。"), string.Empty));
							Push(MakeTalkForm(chara_.id_, system.BririlinText.LT("というわけで…<br>またお待ちしています。"), string.Empty));
							service.On(65536);

							if (type_ != TYPE_TREASURE_SHOP)
							{
								return Pop();
							}
							return true;
						}
						else if (thMode_ == 1 && Http.PopErrorCode() == 210)
						{
							return Push(MakeDialog(Http.PopErrorText()));
						}
						else if (thMode_ == 8 && type_ != TYPE_TREASURE_SHOP)
						{
							return Pop();
						}
						else if (thMode_ == 9)
						{
							return Pop();
						}
						else if (thMode_ == 2)
						{
							// A search ended by `ThreadInterruptedException` shows no toast. Other
							// search failures show a red toast. Either way the form stays open.
							if (!(thExp_ is System.Threading.ThreadInterruptedException))
							{
								game.ui.Toast.Add(LT("検索に失敗しました"), game.ui.Toast.COLOR_RED);
							}
							return true;
						}
						else if (thExp_ != null && thExp_ is UserException)
						{
							Push(thExp_.Message);
						}
						else if (Http.GetErrorCode() == 0)
						{
							Push(LT("エラーが発生しました"));
						}
						else if (Http.GetErrorCode() == 2)
						{
							Push(Http.GetErrorText());
						}
						else
						{
							Push(LT("通信エラーが発生しました"));
						}

						if (thMode_ == 10)
						{
							return Pop();
						}
						else if (thMode_ == 12)
						{
							return Pop();
						}
						return true;
					}
				}
				finally
				{
					// This `finally` runs even when a branch above returns. It resets every
					// finished or failed job to state 0 and drops the result, so each is handled
					// once.
					if (thState_ != 1)
					{
						thResult_ = null;
						thState_ = 0;
					}
				}
			}

			// A pending jingle is played once, and `jingle_` goes back to -1.
			if (jingle_ != -1)
			{
				apdat_.PlayJingle(jingle_, 20);
			}
			jingle_ = -1;

			try
			{
				// An exception from either sound object is ignored, so the frame carries on.
				apdat_.resCom_.seb[0].Frame();
				apdat_.resCom_.seb[1].Frame();
			}
			catch { }

			int cnt = 1;
			// In debug builds, holding key state 16 runs 20 updates per frame, and adding key
			// state 32 runs 400.
			if (bririlin.common.cfg.Config.DEBUG && canvas_.CheckKeyState(16))
			{
				cnt = 20;
				if (canvas_.CheckKeyState(32))
				{
					cnt = 400;
				}
			}

			bool ret = true;
			for (int i = 0; i < cnt; i++)
			{
				// A false result returns at once, skipping `SetSoftLabel`. The loop also stops as
				// soon as another form is on top.
				ret = _update();
				if (!ret)
				{
					return ret;
				}

				if (!apdat_.IsTopForm(this))
				{
					break;
				}
			}

			SetSoftLabel();

			return ret;
		}
	}
}
