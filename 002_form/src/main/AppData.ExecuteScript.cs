/*
 * Runs the game's event scripts, which are jagged int arrays whose rows hold a command id followed
 * by operands, and evaluates condition rows that decide whether scripts may fire. The array-level
 * ExecuteScript walks rows in order and hands each to the row-level overload, which resolves
 * references into the integer argument array and then applies one command. A wait row (5 or 28),
 * or a row that opens a subform, suspends the walk: the remaining rows are stored as a DelayEvent
 * in delayEvents_, or on that subform, and execution resumes later at the stored row. The
 * AdjustDelayEvents overloads keep queued events spaced apart. GetScriptChara picks a speaking
 * character for a row, and CheckTermScript tests save values against ranges.
 */
using game;
using System;
using System.Collections.Generic;
using System.Linq;
using java.lang;
using java.util;

using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;
using system;

using game.map;
using data;
using form;

namespace main {
	public partial class AppData : SaveRecorder {

		/// <summary>
		/// Drops queued events whose delayId_ encodes plain event id; a delayId_ of 1042 gives data
		/// 1 and is kept, while 42 gives data 0 and index 42 and is removed when id is 42.
		/// </summary>
		public void RemoveDelayEvent(int id) {
			if (id < 0 || eventData_.Length <= id) return;
			// Walks backwards so that RemoveAt does not shift an unvisited element into the slot
			// just checked.
			for(int i = delayEvents_.Count - 1; 0 <= i; i--) {
				DelayEvent o = delayEvents_.ElementAt(i);
				if (o.delayId_ == -1) continue;
				int data = o.delayId_ / 1000;
				int index = o.delayId_ % 1000;
				if(data == 0 && index == id) {
					delayEvents_.RemoveAt(i);
				}
			}
		}
		
		/// <summary>
		/// Queues a whole script to start at row 0 after wait; unlike the wait commands it does not
		/// go through AdjustDelayEvents, so no spacing is applied to it or to the events already
		/// queued.
		/// </summary>
		public void AddDelayScript(int[][] script, String args, int[] argi = null, int wait = 0) {
			DelayEvent evt = new DelayEvent(
				GetDelayId(script),
				0, wait, -1, save_.ints[8],
				args, argi, 20);
			delayEvents_.Add(evt);
		}
		

		/// <summary>
		/// Returns the last subform produced before the walk stopped, or null on cancel, on an
		/// empty script, or when no row made a form.
		/// </summary>
		public SubForm ExecuteScript(int[][] script, bool popup = true, String args = null, int[] argi = null, int line = 0) {
			if(script == null || script.Length <= 0) return null;
			// A null string argument falls back to save_.strs[0].
			if(args == null) args = save_.strs[0];
			// The arguments are kept in fields and read again for every row below, so each row and
			// any continuation receive whatever the fields hold at that moment.
			scriptArgStrings_ = args;
			scriptArgInts_ = argi;

			SubForm sub = null;
			DelayEvent evt = null;
			for(int i = line; i < script.Length; i++) {
				int[] arg = script[i];
				switch(arg[0]) {
				// Wait command: arg[1] is the delay and the continuation resumes at the next row;
				// arg[2], if present, sets the event's hour.
				case 5:
					evt = new DelayEvent(GetDelayId(script), i + 1, arg[1], -1, save_.ints[8],
						scriptArgStrings_, scriptArgInts_, 20);
    				if (2 < arg.Length) evt.hour_ = arg[2];
					// Passing i lets AdjustDelayEvents treat a wait on the first row (i is 0)
					// differently from one found later in the script.
					AdjustDelayEvents(evt, i);
					return sub;
				// Same as the wait above, except that the optional arg[2] sets the repeat interval
				// instead of the hour.
				case 28:
					evt = new DelayEvent(GetDelayId(script), i + 1, arg[1], -1, save_.ints[8],
						scriptArgStrings_, scriptArgInts_, 20);
					if (2 < arg.Length) evt.interval_ = arg[2];
					AdjustDelayEvents(evt, i);
					return sub;
				default:
					bool cancelBool;
					// A cancel from the row (only command 44 with sub-command 7 or 8 sets it)
					// abandons the rest of the script without queuing anything.
					sub = ExecuteScript(arg, popup, scriptArgStrings_, scriptArgInts_, script, out cancelBool);
					if(cancelBool) {
						return null;
					}
					// When a row opens a subform, the remaining rows ride on that subform with
					// zero wait instead of the queue; the last row needs no continuation.
					if(sub != null && i + 1 < script.Length) {
						sub.delayEvent_ = new DelayEvent(GetDelayId(script), i + 1, 0, -1, save_.ints[8], scriptArgStrings_, scriptArgInts_, 20);
						// Makes room after the subform by shifting every queued wait up so the
						// nearest one is at least interval away.
						AdjustDelayEvents();
						return sub;
					}
					break;
				}
			}
			return sub;
		}
		
		/// <summary>
		/// Example: queued waits 5 and 30 give min 5 and a shift of 15, producing 20 and 45; with
		/// waits 25 and 60 the shift is clamped to 0. An empty queue leaves min at int.MaxValue,
		/// and 20 - int.MaxValue does not overflow, so the shift clamps to 0.
		/// </summary>
		public void AdjustDelayEvents(int interval = 20) {
			int min = int.MaxValue;
			for(int i = 0; i < delayEvents_.Count; i++) {
				DelayEvent o = delayEvents_.ElementAt(i);
				if(o.wait_ < min) min = o.wait_;
			}
			int add = ClampMin(interval - min, 0);
			for(int i = 0; i < delayEvents_.Count; i++) {
				DelayEvent o = delayEvents_.ElementAt(i);
				o.wait_ += add;
			}
		}
		
		/// <summary>
		/// Inserts a new event while keeping at least 40 wait units between events.
		/// </summary>
		public void AdjustDelayEvents(DelayEvent evt, int line = 0) {
			// With nothing queued there is nothing to space, so the event goes in as given.
			if(delayEvents_.Count == 0) {
				delayEvents_.Add(evt);
				return;
			}
			
			// A short wait reached after the first row fires first: everything already queued
			// moves so that its earliest wait is evt.wait_ + 40. Example: evt wait 10 and earliest
			// queued 30 give a shift of 20, so the earliest becomes 50.
			if(0 < line && evt != null && evt.wait_ < 20) {
				int min = int.MaxValue;
				for(int i = 0; i < delayEvents_.Count; i++) {
					DelayEvent o = delayEvents_.ElementAt(i);
					if(o.wait_ < min) min = o.wait_;
				}
				int add = ClampMin(evt.wait_ + 40 - min, 0);
				for(int i = 0; i < delayEvents_.Count; i++) {
					DelayEvent o = delayEvents_.ElementAt(i);
					o.wait_ += add;
				}
				delayEvents_.Add(evt);
				
			} else {
				// Otherwise the new event is sorted in with SortDelayEvents, and each event is
				// pushed to at least 40 past the one before it in that order. Example: waits 0,
				// 10, 100 become 0, 40, 100, because 40 + 40 - 100 clamps to 0.
				delayEvents_.Add(evt);
				ArrayUtil.Sort(delayEvents_, SortDelayEvents, null);
				
				for(int i = 1; i < delayEvents_.Count; i++) {
					DelayEvent o0 = delayEvents_[i - 1];
					DelayEvent o1 = delayEvents_[i];
					int add = ClampMin(o0.wait_ + 40 - o1.wait_, 0);
					o1.wait_ += add;
				}
			}
		}
		
		/// <summary>
		/// Convenience overload for callers that do not need the cancel flag.
		/// </summary>
		public SubForm ExecuteScript(int[] scr, bool popup, String args, int[] argi, int[][] script = null) {
			bool cancel = false;
			return ExecuteScript(scr, popup, args, argi, script, out cancel);
		}
		
		/// <summary>
		/// Applies one command row: scr[0] selects the command and later elements are its operands.
		/// It returns the subform it opened, if any.
		/// </summary>
		public SubForm ExecuteScript(
			int[] scr, bool popup, String args,
			int[] argi, int[][] script,
			out bool cancel) {
			
			cancel = false;
			
			if(scr == null || scr.Length == 0) return null;
			
			SubForm sub = null;
			
			int scriptId = scr[0];
			// Works on a copy so that resolving argument references never changes the stored
			// script.
			int[] argsCopy = new int[scr.Length];
			JSystem.Arraycopy(scr, 0, argsCopy, 0, argsCopy.Length);
			for(int i = 1; i < argsCopy.Length; i++) {
				// Operands below int.MinValue + 100 are references into argi; for example
				// int.MinValue + 3 resolves to argi[3]. Debug builds show an error dialog first
				// when argi is null or the reference is out of range.
				if(argsCopy[i] < int.MinValue + 100) {
					int p = argsCopy[i] - int.MinValue;
					if (Config.DEBUG) {
						if (argi == null) {
    						bririlin.unity.ui.Dialog error = new bririlin.unity.ui.Dialog(0, Language.LT("ｴﾗｰ"));
							error.SetText("スクリプトの実行に失敗しました。整数引数への参照が null です。");
							error.Show();
						} else if (argi.Length <= p) {
    						bririlin.unity.ui.Dialog error = new bririlin.unity.ui.Dialog(0, Language.LT("ｴﾗｰ"));
							error.SetText("スクリプトの実行に失敗しました。整数引数への参照番号が範囲外です。" + p + "/" + argi.Length);
							error.Show();
						}
					}
					argsCopy[i] = argi[p];
				}
			}
			// The original row is kept because the command 39 scan compares rows by reference,
			// which the resolved copy would never match.
			int[] scrOrig = scr;
			scr = argsCopy;			
			switch(scriptId) {
			case 0: {
				int type = 5;
				if(2 < scr.Length) type = scr[2];
				
				// A negative amount is recorded in the report as kind 1 and subtracted by its
				// magnitude; zero or more is recorded as kind 0 and added.
				if(scr[1] < 0) {
					AddReport(1, 5, -scr[1]);
				} else {
					AddReport(0, 5, scr[1]);
				}
				
				if(scr[1] < 0) {
					SubMoney(-scr[1], true);
				} else {
					AddMoney(scr[1], true);
				}
				break;
				}
			case 1:
				sub = ExecEvent(scr[1], args, argi);
				break;
			case 2:
				// Operands from index 2 onward are string-table indices whose texts are filled in
				// from the current args and joined with tabs. Example: {2, 7, 3, 5} yields
				// stringTable_[3] and stringTable_[5] separated by a tab, and that string replaces
				// args for the talk form.
				if (2 < scr.Length) {
					String argFin = string.Empty;
					for (int i = 2; i < scr.Length; i++) {
						if (i != 2) argFin += "\t";
						String arg1 = data.EventData.stringTable_[scr[i]];
						argFin += StringUtil.Replace(arg1, args);
					}
					args = argFin;
				}
				sub = SubForm.MakeTalkForm(scr[1], args);
				Push(sub);
				break;
			case 3:
				// Operand 2 equal to 1 shows the stored news text directly in form 170; otherwise
				// an announcement dialog is pushed ahead of the news form.
				if(2 < scr.Length && scr[2] == 1) {
					sub = new SubForm(170);
					sub.text_ = newsTexts_[scr[1]];
					Push(sub);

				} else {
					Push(SubForm.MakeDialog(LT(NEWS_NAME) + LT("最新号\nが発行されました")));
					sub = SubForm.MakeNews(scr[1], args);
					Push(sub);
				}
				break;
			case 4:
				if (2 < scr.Length) {
					String argFin = string.Empty;
					for (int i = 2; i < scr.Length; i++) {
						if (i != 2) argFin += "\t";
						String arg1 = data.EventData.stringTable_[scr[i]];
						argFin += StringUtil.Replace(arg1, args);
					}
					args = argFin;
				}
				sub = SubForm.MakeEvent(eventMsgs_[scr[1]], args);
				Push(sub);
				break;
			case 46:
				// The message argument becomes the converted measurement of amount scr[2] in item
				// scr[3]'s unit, replacing any incoming args.
				args = string.Empty + ChangeMeasurementSystem(scr[2], itemData_[scr[3]].unit_);
				sub = SubForm.MakeEvent(eventMsgs_[scr[1]], args);
				Push(sub);
				break;
			case 6:
				sub = SubForm.MakeWait(scr[1]);
				if(2 < scr.Length && scr[2] == 1) {
					sub.waitArg_ = 1;
				}
				Push(sub);
				break;
			case 7:
				On(scr[1]);
				break;
			case 8:
				save_.ints[6] = BitUtil.Off(save_.ints[6], scr[1]);
				break;
			case 9: {
				// The first element of list1_ on form 52 selects the category, and this file uses
				// 0 for cars, 2 for parts and 4 for chips. scr[2] == 1 replaces the form returned
				// by Find with that form, and scr[3] == 1 also starts a shop sale.
				Parts parts = UnpackElements(scr[1]).Get<Parts>();
				sub = parts.GetData().Find(true);
				if(2 < scr.Length && scr[2] == 1) {
					sub = new SubForm(52);
					sub.list1_ = new int[] { 2, scr[1] };
					Push(sub);
				}
				if(3 < scr.Length && scr[3] == 1) {
					parts.GetData().StartShopSale(true, parts.grade_);
				}
				break;
				}
			case 10:
				sub = sponsorData_[scr[1]].Find();
				break;
			case 11:
				itemData_[scr[1]].Find(true);
				break;
			case 12: {
				sub = carData_[scr[1]].Find(true);
				if(2 < scr.Length && scr[2] == 1) {
					sub = new SubForm(52);
					sub.list1_ = new int[] {0, scr[1]};
					Push(sub);
				}
				break;
				}
			case 13:
				sub = driveData_[scr[1]].Find();
				break;
			case 14:
				// The sign selects the direction, as with money in command 0.
				if(scr[1] < 0) {
					SubResearch(-scr[1]);
				} else {
					AddResearch(scr[1]);
				}
				break;
			case 15:
				// scr[2] == 1 opens a form showing the entry; otherwise the entry is only found.
				if(2 < scr.Length && scr[2] == 1) {
					sub = new SubForm(RESCOM_NUM_WINPER_R);
					sub.entry_ = entryData_[scr[1]];
					Push(sub);
				} else {
					entryData_[scr[1]].Find(true);
				}
				break;
			case 16:
				trainingData_[scr[1]].Find();
				break;
			case 17:
				break;
			case 18:
				characters_[scr[1]].ChangeState(1);
				break;
			case 19:
			case 20:
				int itemId = scr[1];
				DataPack pack = UnpackElements(itemId);
				SubForm subform = null;
				// Command 19 uses form 90 and command 20 uses form 91. scr[2] sets the pack
				// option, and scr[3] picks the character; without scr[3] the speaker is worked out
				// from the script.
				if(scriptId == 19) subform = new SubForm(90);
				else if(scriptId == 20) subform = new SubForm(91);
				subform.data_ = pack;
				if(2 < scr.Length) subform.data_.SetOption(scr[2]);
				if(3 < scr.Length) subform.chara_ = characters_[scr[3]];
				else subform.chara_ = GetScriptChara(scr, script);

				sub = subform;
				Push(sub);
				break;
			case 34:
				data.SponsorData sponsor = sponsorData_[scr[1]];
 
				// Reward row scr[2] of the sponsor holds an item index at [0] and that item's
				// option value at [1].
				DataPack dataPack = new DataPack(itemData_[sponsor.rewards_[scr[2]][0]]);
				SubForm subformm = new SubForm(147);
				subformm.data_ = dataPack;

				subformm.data_.SetOption(sponsor.rewards_[scr[2]][1]);
				subformm.sponsor_ = sponsor;
				sub = subformm;
				Push(sub);
				break;
			case 35:
				data.Character character = characters_[scr[1]];
				bool found = false;
				// Only the first pending (state 0) entry of type 6 whose first racer's third field
				// equals the character's id is found.
				foreach (data.EntryData evt in entryData_) {
					if (evt == null || evt.type_ != 6) continue;
					if (evt.state_ != 0) continue;
					if (evt.racers_ == null) continue;
					
					if (evt.racers_[0][2] == character.id_) {
						evt.Find(true);
						found = true;
						break;
					}
				}
				break;
			case 21:{
				DataPack itemPack = UnpackElements(scr[1]);
				
				int value = 1;
				if(2 < scr.Length) value = scr[2];
				
				// Pack type 4 is an item and gets value copies; types 1 (parts) and 3 (car) start
				// a sale instead, and value is unused for them.
				if(itemPack.type_ == 4){
					itemPack.Get<ItemData>().AddShopSale(popup, value);
				}else if(itemPack.type_ == 1){
					itemPack.Get<Parts>().GetData().StartShopSale(popup, itemPack.Get<Parts>().grade_);
				}else if(itemPack.type_ == 3){
					itemPack.Get<Car>().GetData().StartShopSale(popup);
				}
				break;
				}
			case 22:
				AddFuel(scr[1]);
				break;
			case 23:
				AddNitro(scr[1], true);
				break;
			case 40:
				AddGrain(scr[1], true);
				break;
			case 24:
				// With scr[2] == 1 the guide is skipped if it has already been marked in
				// touchGuide_.
				if(2 < scr.Length && scr[2] == 1) {
					if(touchGuide_[scr[1]][1] != 0) break;
				}
				SetTouchGuide(scr[1]);
				break;
			case 25:
				TechnologyData technology = technologyData_[scr[1]];
				// The level is raised before form 109 shows the technology, so the form sees the
				// new level.
				technology.level_++;
				sub = new SubForm(109);
				sub.technology_ = technology;
				Push(sub);
				break;
			case 26:
				SubForm technologyList = new SubForm(110);
				sub = technologyList;
				Push(sub);
				break;
			case 27:
				data.ChipModel chipModel = chipModels_[scr[1]];
				int numChip = 1;
				if(2 < scr.Length) numChip = scr[2];
				// Adds numChip units of stock one at a time; the count defaults to 1 and scr[3] ==
				// 0 suppresses the chip form.
				for(int i = 0; i < numChip; i++) {
					chipModel.PushStock(1, 0, string.Empty);
				}
				bool chipFind = true;
				if(3 < scr.Length) chipFind = (scr[3] == 1);
				// The first acquisition (state 0) shows the chip and moves it to state 1; later
				// acquisitions show it only when Check(64) holds, and arg1_ set to 1 marks that
				// repeat display.
				if(chipModel.state_ == 0) {
					if(chipFind) {
						sub = new SubForm(52);
						sub.list1_ = new int[] { 4, chipModel.id_ };
						Push(sub);
					}
					chipModel.ChangeState(1);
				} else {
					if(chipModel.Check(64) && chipFind) {
						sub = new SubForm(52);
						sub.list1_ = new int[] { 4, chipModel.id_ };
						sub.arg1_ = 1;
						Push(sub);
					}
				}
				break;
			case 29:
				itemData_[scr[1]].Find(true);
				break;
			case 30: {
				int value = 1;
				if(2 < scr.Length) value = scr[2];
				store_.Add(itemData_[scr[1]], value);
				break;
				}
			case 31:{
				int value = 1;
				if(1 < scr.Length) value = scr[1];
				frmGame_.ExtentionMode(value);
				break;
				}
			case 32:
				save_.ints[92] += scr[1];
				break;
			case 33: {
				string name = string.Empty;
				string grade = string.Empty;
				int eventAlertId = -1;
				// Ids below 100 are parts types; 100 and above are body styles offset by 100, so
				// 103 is body style 3.
				if(scr[1] < 100) {
					partsTypeData_[scr[1]].gradeLimit_++;
					name = partsTypeData_[scr[1]].name_;
					grade = "+" + partsTypeData_[scr[1]].gradeLimit_;
					eventAlertId = EVENT_EVOLUTION_EXPL_PARTS;
				} else {
					data.BodyStyleData body = bodyStyleData_[scr[1] - 100];
					body.gradeLimit_++;
					name = body.name_;
					grade = CAR_GRADE_FOOTER[body.gradeLimit_];
					eventAlertId = EVENT_EVOLUTION_EXPL_CAR;
				}
				
				ExecEvent(EVENT_EVOLUTION_UP, name + "\t" + grade, null);
				// The explanation event runs only while neither explanation event has run yet, and
				// it then sets save_.ints[94] and refreshes the evolution guide.
				if(!CheckAlreadyEvent(EVENT_EVOLUTION_EXPL_CAR) &&
				   !CheckAlreadyEvent(EVENT_EVOLUTION_EXPL_PARTS)) {
					ExecEvent(eventAlertId, name + "\t" + grade, null);
					save_.ints[94] = 1;
					UpdateEvolutionTouchGuide();
				}
				break;
				}
			case 36:
				save_.ints[100] = scr[1];
				break;
			case 37:
				itemData_[scr[1]].Find(true);
				break;
			case 39:{
				List<int[]> list = new List<int[]>();
				// Collects every command 38 row above this one; rows after this command are
				// ignored. The comparison is by reference, so it uses the original row taken from
				// script itself rather than the resolved copy.
				for(int i = 0; i < script.Length; i++) {
					if(script[i] == scrOrig) break;
					if(script[i][0] == 38) list.Add(script[i]);
				}
				
				sub = new SubForm(158);
				sub.ary1_ = new Vector();
				foreach(int[] arg in list) {
    				DataPack rewardPack = UnpackElements(arg[1]);
					if (2 < arg.Length) rewardPack.SetOption(arg[2]);
					else rewardPack.SetOption(1);
					
					sub.ary1_.Add(new object[] { -1, rewardPack });
				}
				Push(sub);
				break;
				}
			case 41:{
				// Limits rise one tier per call, 99 or less to 120, up to 120 to 150, and up to
				// 150 to RANK_MAX; a limit above 150 is left unchanged and no event runs. Ids from
				// 100 up address body styles, as in command 33.
				if(scr[1] < 100) {
					PartsTypeData type = partsTypeData_[scr[1]];
					if(type.levelLimit_ <= 99) {
						type.levelLimit_ = 120;
						ExecEvent(EVENT_LEVELLIMIT_UP, type.name_ + "\t120", null);
					} else if(type.levelLimit_ <= 120) {
						type.levelLimit_ = 150;
						ExecEvent(EVENT_LEVELLIMIT_UP, type.name_ + "\t150", null);
					} else if(type.levelLimit_ <= 150) {
						type.levelLimit_ = RANK_MAX;
						ExecEvent(EVENT_LEVELLIMIT_UP, type.name_ + "\t200", null);
					}
				} else {
					data.BodyStyleData body = bodyStyleData_[scr[1] - 100];
					if(body.levelLimit_ <= 99) {
						body.levelLimit_ = 120;
						ExecEvent(EVENT_LEVELLIMIT_UP, body.name_ + "\t120", null);
					} else if(body.levelLimit_ <= 120) {
						body.levelLimit_ = 150;
						ExecEvent(EVENT_LEVELLIMIT_UP, body.name_ + "\t150", null);
					} else if(body.levelLimit_ <= 150) {
						body.levelLimit_ = RANK_MAX;
						ExecEvent(EVENT_LEVELLIMIT_UP, body.name_ + "\t200", null);
					}
				}
				break;
        		}
			case 42:
				break;
			case 43:
				// The gain adds to the chip's level cap, and the message reports the resulting cap
				// from GetLevelMax.
				chipModels_[scr[1]].levelMaxGain_ += scr[2];
				ExecEvent(EVENT_LEVELLIMIT_UP, chipModels_[scr[1]].name_ + "\t" + chipModels_[scr[1]].GetLevelMax(), null);
				break;
			case 45:
				int itemIdMovie = scr[1];
				DataPack packMovie = UnpackElements(itemIdMovie);
				SubForm subformMovie = new SubForm(163);
				subformMovie.mode_ = 1;
				subformMovie.data_ = packMovie;
				if(2 < scr.Length) subformMovie.data_.SetOption(scr[2]);

				sub = subformMovie;
				Push(sub);
				break;
			case 47:
				save_.ints[151] = -1;
				frmGame_.RemoveRoomObject(11);
				break;
			case 44:{
				// scr[1] picks a sub-command, and each if below tests it independently.
				if(scr[1] == 1) {
					FormManager fm = FormManager.GetInstance();
					frmRace_.championshipCelemony_ = true;
					fm.ChangeCurrentForm(frmRace_, true);
				}
				if(scr[1] == 2) {
					FormManager fm = FormManager.GetInstance();
					fm.ChangeCurrentForm(frmGame_, false);
				}
				if(scr[1] == 3) {
					sub = PushMovingDialog();
				}
				if(scr[1] == 4) {
					frmGame_.MovingMode();
				}
				if(scr[1] == 5) {
					for(int i = 0; i < mapFactory_.modelBuildings_[216].Count; i++) {
						Building building = mapFactory_.modelBuildings_[216].ElementAt(i);
						if(!building.isConstruct_ && !building.isUpgrade_) {
							building.stock_ = building.GetValue(true);
							save_.ints[66] = 1;
							break;
						}
					}
				}
				if(scr[1] == 6) {
					sub = PushPromoterDialog();
				}
				if(scr[1] == 7) {
					// Cancels the event when the car whose id is in save_.ints[90] is still in
					// development or yields 10 or less research from analysis; cancel stops the
					// calling script after this row.
					bool find = false;
					foreach (Car car in garage_) {
						if(car.id_ == save_.ints[90]) {
							if(car.IsDevelop()) {
								continue;
							}
							
							int max = car.GetData().GetAnalyzeResearchDataMax();
							
							int all = car.GetResearchFromAnalyze(null);
							
							if(all > 10) {
								find = true;
								break;
							}
						}
					}
					if(!find) {
						cancel = true;
						EndEvent(219);
						eventNum_[219] = 0;
						return null;
					}
				}
				if(scr[1] == 8) {
					Car analyzeCar = null;
					// Looks for a staffed group doing work 6 on a car in state 4; with none found,
					// the event is cancelled, the counter in save_.ints[135] is decremented and
					// save_.lngs[22] is cleared.
					foreach (Group group in groups_) {
						if(group.driver_ == -1 && group.mechanic_.Size() <= 0) {
							continue;
						}
						if(group.mecWork_ == 6 && group.car_ != null && group.car_.state_ == 4) {
							analyzeCar = group.car_;
						}
					}
					if(analyzeCar == null) {
						cancel = true;
						save_.ints[135]--;
						EndEvent(GetDelayId(script));
						save_.lngs[22] = 0;
						return null;
					}
				}
				if(scr[1] == 9) {
					foreach (Group group in groups_) {
						if(group.driver_ == -1 && group.mechanic_.Size() <= 0) {
							continue;
						}
						if(group.mecWork_ == 6 && group.car_ != null && group.car_.state_ == 4) {
							group.CompleteWork();
							break;
						}
					}
				}
    			if(scr[1] == 10) {
    				sub = SubForm.MakeDialog("谢谢你玩我们的游戏,\n准备好接下来的征程了么", "确定");
    				sub.dialogId_ = 8002;
    				Push(sub);
    				frmRace_.dialog_ = sub;
				}
    			if(scr[1] == 11) {
    				entryData_[0].LevelUp(true);
				}
    			if(scr[1] == 12) {
    				sub = SubForm.MakeDialog(LT("写真を撮りますか？\n1日1回 メダル配布中!!"), LT("はい\tいいえ"));
    				sub.dialogId_ = 8009;
    				Push(sub);
    				FormManager mgr = FormManager.GetInstance();
    				// The dialog is attached only to the first form with id 5, and only if that
    				// form is a menu; the search stops at that first form either way.
    				for(int i = 0; i < mgr.GetFormsNum(); i++) {
    					FormBase form = mgr.GetForm(i);
    					if(form.GetId() == 5) {
							SubForm frm = (SubForm)form;
    						if(frm.IsMenu()) {
								frm.dialog_ = sub;
    						}
    						break;
    					}
    				}
				}
    			if(scr[1] == 13) {
    				entryData_[scr[2]].LevelUp(true);
				}
    			if(scr[1] == 14) {
					frmGame_.dialog_ = SubForm.MakeDialog(LT("最後に宝物を交換しますか？"), LT("はい\tいいえ"));
    				frmGame_.dialog_.dialogId_ = 8010;
    				Push(frmGame_.dialog_);
				}
    			if(scr[1] == 15) {
    				GameObject exchange = frmGame_.GetRoomObject(11);
    				if(exchange != null) {
    					frmGame_.SetCursor((int)exchange.X, (int)exchange.Y);
    				}
				}
    			if(scr[1] == 16) {
					sub = SubForm.MakeDialog(LT("手伝って欲しいにゃあ…"), LT("いいけど\t任せて！"));
    				sub.arg1_ = 99;
    				sub.chara_ = characters_[37];
    				Push(sub);
				}
				break;
			}
			}
			return sub;
		}

		/// <summary>
		/// Asks the player to sign a promoter; dialog id 8004 identifies the answer, and value1_
		/// carries the fee for whoever handles it.
		/// </summary>
		public SubForm PushPromoterDialog() {
			SubForm dialog = SubForm.MakeDialog(
				Language.LT("ﾌﾟﾛﾓｰﾀｰと契約しますか？\n契約金:<0>", MyFormBase.YEN(PROMOTER_COST)),
				Language.LT("はい\tいいえ")
			);
			dialog.dialogId_ = 8004;
			dialog.value1_ = PROMOTER_COST;
			Push(dialog);
			frmGame_.dialog_ = dialog;
			return dialog;
		}

		public SubForm PushMovingDialog() {
			// The moving fee is MOVING_COST1 while save_.ints[16] is 0 and MOVING_COST2 otherwise.
			int cost = save_.ints[16] == 0 ? MOVING_COST1 : MOVING_COST2;
			SubForm dialog = SubForm.MakeDialog(
				Language.LT("誘いを受けますか？\n費用:<0>", MyFormBase.YEN(cost)),
				Language.LT("はい\tいいえ")
			);
			dialog.dialogId_ = 8005;
			dialog.value1_ = cost;
			Push(dialog);
			frmGame_.dialog_ = dialog;
			return dialog;		
		}

		/// <summary>
		/// Chooses the character speaking at row scr. Example: a delay id of 10042 gives index 42
		/// and type 10000.
		/// </summary>
		public Character GetScriptChara(int[] scr, int[][] script) {
			Character chara = null;
			
			int scriptId = GetDelayId(script);
			if(scriptId != -1) {
				int index = scriptId % 1000;
				int type = (scriptId / 10000) * 10000;
				
				if(script != null) {
					int position = script.Length;
					for(int i = 0; i < script.Length; i++) {
						if(script[i] == scr) {
							position = i;
							break;
						}
					}
					Character charaTemp = null;
					int length = 0;
					// Tracks the speaker of the latest talk row (command 2), whose talks_ entry
					// starts with a talker id; -1 there means the character in save_.ints[8].
					// Among rows as long as scr, the one sharing the longest prefix with it keeps
					// the speaker current at that row; the first such row wins ties, and rows
					// sharing no prefix are ignored.
					for(int i = 0; i < script.Length; i++) {
						if(script[i][0] == 2) {
							String[] texts = StringUtil.Split(talks_[script[i][1]], "\t");
							
							int talkerId = JInteger.ParseInt(texts[0]);
							
							if(talkerId == -1) {
								talkerId = save_.ints[8];
							}
							
							if(talkerId != -1) {
								chara = characters_[talkerId];
							}
						}
						if(script[i].Length == scr.Length) {
							int l = 0;
							for(int j = 0; j < scr.Length; j++) {
								if(script[i][j] != scr[j]) break;
								l++;
							}
							if(length < l) {
								length = l;
								charaTemp = chara;
							}
						}
					}
					chara = charaTemp;
				}
				
				// For these types the start is the character numbered by the index, which is then
				// replaced by talk rows up to the first row exactly equal to scr.
				if(type == 10000 ||
				   type == 11000 ||
				   type == 12000 ||
				   type == 13000 ) {
					chara = characters_[index];
					if(script != null) {
						for(int i = 0; i < script.Length; i++) {
							if(script[i][0] == 2) {
								String[] texts = StringUtil.Split(talks_[script[i][1]], "\t");
								
								int talkerId = JInteger.ParseInt(texts[0]);
								
								if(talkerId == -1) {
									talkerId = save_.ints[8];
								}
								
								if(talkerId != -1) {
									chara = characters_[talkerId];
								}
							}
							bool find = script[i].Length == scr.Length;
							if(find) {
								for(int n = 0; n < scr.Length; n++) {
									if(script[i][n] != scr[n]) {
										find = false;
									}
								}
							}
							if(find) {
								break;
							}
						}
					}
				}
			}
			
			// Falls back to the character in save_.ints[8] when nothing else was found.
			if(chara == null && save_.ints[8] != -1) {
				chara = characters_[save_.ints[8]];
			}
			
			return chara;
		}

		/// <summary>
		/// All rows must pass; checking stops at the first failure, and an empty array passes.
		/// </summary>
		public bool CheckTermScript(int[][] terms) {
			bool flag = true;
			for(int i = 0; i < terms.Length; i++) {
				flag = CheckTermScript(terms[i]);
				if(!flag) {
					break;
				}
			}
			return flag;
		}
		
		/// <summary>
		/// terms[0] == 1 negates the result, terms[1] selects what is tested, and index moves past
		/// each operand consumed. Cases that set num are then checked against an inclusive range
		/// from the next operands, where the upper bound is optional. Example: {0, 3, 5, 10} passes
		/// when save_.ints[0] + 1 lies in 5..10.
		/// </summary>
		public bool CheckTermScript(int[] terms) {
			long num = 0;
			num = 0;
			data.Character chara;
			int index = 2;
			bool flag = true;
			switch(terms[1]) {
				case 0:
					// Always fails, so the negated form {1, 0} always passes.
					flag = false;
					break;
				case 1:
					num = save_.lngs[0];
					break;
				case 2:
					flag = CheckAlreadyEvent(terms[index++]);
					break;
				case 3:
					num = save_.ints[0] + 1;
					break;
				case 4:
					num = save_.ints[1] + 1;
					break;
				case 5:
					num = save_.ints[2] + 1;
					break;
				case 6:
					num = (save_.ints[3] / TIME_HOUR) + 1;
					break;
				case 7:
					flag = characters_[terms[index++]].state_ == 1;
					break;
				case 8:
					num = save_.ints[21];
					break;
				case 9:
					flag = entryData_[terms[index++]].state_ != 0;
					break;
				case 10:
					break;
				case 11:
					break;
				case 12:
					flag = partsData_[terms[index++]].state_ == 1;
					break;
				case 13:
					flag = carData_[terms[index++]].state_ == 1;
					break;
				case 14:
					EntryData evt = entryData_[terms[index++]];
					int highRank = evt.highRank_;
					if(highRank != -1) {
						// The optional operand is a one-based rank limit consumed here: {0, 14, e,
						// 3} passes for highRank_ 0 through 2, and without it only highRank_ 0
						// passes. A highRank_ of -1 fails.
						if(index < terms.Length) {
							flag = highRank <= terms[index++] - 1;
						} else {
							flag = highRank == 0;
						}
					} else {
						flag = false;
					}
					break;
				case 15:
					num = GetFuelMax();
					break;
				case 16:
					num = GetNitroMax();
					break;
				case 17:
					num = technologyData_[terms[index++]].level_;
					break;
				case 18:
					num = save_.ints[53];
					break;
				case 19:
					num = save_.ints[50];
					break;
				case 20:
					flag = Check(terms[index++]);
					break;
				case 21:
					flag = licenseData_[terms[index++]].state_ == 2;
					break;
				case 22:
					flag = itemData_[terms[index++]].state_ == 3;
					break;
				case 23:
					num = save_.ints[33];
					break;
				case 24:
					break;
				case 25:
					if(mapFactory_ != null && mapFactory_.modelBuildings_ != null) {
						// Counts only buildings of that model that are not under construction.
						foreach (Building building in mapFactory_.modelBuildings_[terms[index]]) {
							if(building != null && !building.IsConstructing()) {
								num++;
							}
						}
						index++;
					}
					break;
				case 26:
					if(terms[index] < 100) {
						PartsTypeData type = partsTypeData_[terms[index]];
						num = type.levelHigh_;
					} else {
						BodyStyleData body = bodyStyleData_[terms[index] - 100];
						num = body.levelHigh_;
					}
					index++;
					break;
				case 27:
					// Takes the highest level among buildings of the model.
					for(int i = 0; i < mapFactory_.modelBuildings_[terms[index]].Count; i++) {
						if(num < mapFactory_.modelBuildings_[terms[index]][i].level_) {
							num = mapFactory_.modelBuildings_[terms[index]][i].level_;
						}
					}
					index++;
					break;
				case 28:
					break;
				case 29:
					num = chipModels_[terms[index]].stocks_.Count;
					// This reads the same index from the building models and the chip models, and
					// then advances the index past that operand.
					if(mapFactory_ != null) num += mapFactory_.modelBuildings_[terms[index]].Count;
					index++;
					break;
				case 30:
					// Passes when the service argument equals "on".
					flag = BririlinService.GetInstance().GetArgument(terms[index++]) == "on";
					break;
			}

			// Flag cases that leave operands would also compare num, still 0 there, against them.
			if(flag && index < terms.Length) {
				flag = terms[index] <= num && (terms.Length <= index + 1 || num <= terms[index + 1]);
			}
			if(terms[0] == 1) {
				flag = !flag;
			}
			if(!flag) {
				return false;
			}
			return true;
		}
	}
}
