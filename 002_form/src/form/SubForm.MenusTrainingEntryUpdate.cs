/*
 * Handles per-frame input for several kinds of SubForm popup, from menus and dialogs to the
 * training, repair and race entry screens. Each method reads menu choices, keys or soft labels,
 * then pushes child forms, raises events through apdat_, or pops itself. Menu handlers follow one
 * pattern: FrameMenu returns null until something is chosen, and most chosen items end with
 * RemoveAllMenuForms. A handler that opens a confirmation keeps it in dialog_ and reads its
 * result_ on a later frame, then clears dialog_. The training and match race screens run small
 * state machines counted in mode_ and frame_.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Image = bririlin.unity.ui.Image;
using common = bririlin.common;

namespace form
{
	/// <summary>
	/// ポップアップウィンドウのフォームです
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//スタートメニューが表示された場合の入力処理を行います
		private bool TYPE_GRANDPRIX_MENU_Update()
		{
			// FrameMenu yields null until an item is picked; otherwise element 0 is the item's
			// type code and element 1 a selection value that some handlers treat as 0 meaning
			// unavailable.
			int[] rtn = FrameMenu();
			if(rtn != null)
			{
				int type = rtn[0];
				int sel = rtn[1];

				if(type == 14)	//終了
				{
					apdat_.frmGame_.ProgramMode();
				}
				else if(type == 15)	//リーグスピードリリース
				{
					SubForm dialog = new SubForm(21);
					Push(dialog);
				}

				// Any chosen item, including a type with no branch here, closes every menu form,
				// and that call's result becomes this frame's return value.
				return apdat_.RemoveAllMenuForms();
			}
			// Returning true keeps the menu alive while nothing is chosen.
			return true;
		}
		
		//スタートメニューが表示された場合の入力処理を行います
		private bool TYPE_OFFICE_MENU_Update()
		{
			int[] rtn = FrameMenu();
			
			if(rtn != null)
			{
				int type = rtn[0];
				int sel = rtn[1];

				if(type == 19)	//新しいメンバー
				{
					SubForm sfm = new SubForm(TYPE_MEMBERLIST);
					sfm.arg1_ = -1;
					Push(sfm);
				}
				else if(type == 29)	//研究捜索
				{
					SubForm cfm = new SubForm(TYPE_BUILD_LIST);
					Push(cfm);
				}
				else if(type == 22)	//新着情報
				{
					Push(new SubForm(22));
				}
				else if(type == 28)	//チーム名設定
				{
					Push(new SubForm(107));
				}
				else if(type == 31)	//フレンド募集
				{
					Push(new SubForm(TYPE_FRIENDAUB_EDIT));
				}
				else if(type == 4)	//設定
				{
					Push(new SubForm(14));
				}
				else if(type == 35)	//兑换码
				{
					// The input panel opens only while DuihuanmaGet is 0, and the callback sets it
					// to -1 before sending, so no second request starts from here while it stays
					// -1.
					if(Assets.MonkeyScript.MonkeyGameLog.DuihuanmaGet == 0)
					{
						panel.MainPanel mainPanel = new panel.MainPanel("输入兑换码", string.Empty, 16);
						mainPanel.Show(
							canvas_,
							(string duihuanma) =>
							{
								if(duihuanma != null)
								{
									data.StreamingData streamingData = data.StreamingData.GetInstance();
									// Input with a banned word is rejected with a dialog pushed
									// through the global FormManager, and the callback returns
									// without sending.
									if (streamingData.CheckIfHaveBanWord(duihuanma))
									{
										FormManager.GetInstance().Push(
											MakeDialog("不可使用禁用词，请重试")
										);
										return;
									}
									// Backspace characters are stripped first, so input made only
									// of them counts as empty and nothing is sent.
									duihuanma = duihuanma.Replace("\b", "");
									if(duihuanma.Length > 0)
									{
										Assets.MonkeyScript.MonkeyGameLog.DuihuanmaGet = -1;
										NetSender.Instance.SendDuihuanma(duihuanma);
									}
								}
							}
						);
					}
					// Returns true without RemoveAllMenuForms, so the menus stay open behind the
					// input panel.
					return true;
				}
				else if (type == 36) {
					Push (new SubForm (TYPE_MAIL));
					select_ = 999;
				}
			
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		
		//レース中のスタートメニューが表示された場合の入力処理を行います
		private bool TYPE_RACE_MENU_Update()
		{
			// dialog_ holds the withdraw confirmation built below; result 0 ends the race through
			// Goal(true) and pops this menu, while any other result only drops the dialog so the
			// menu resumes.
			if(dialog_ != null)
			{
				if(dialog_.result_ == 0)
				{
					apdat_.frmRace_.Goal(true);
					return Pop();
				}
				else{
					dialog_ = null;
				}
			}
			
			int[] rtn = FrameMenu();
			
			if(rtn != null)
			{
				int type = rtn[0];
				int sel = rtn[1];
				
				if(type == 2)	//操作説明
				{
					Push(new SubForm(9));
				}
				else if(type == 3)	//ゲームの説明
				{
					main.Main.GetInstance().OpenImg (main.OpenUGUIType.GameExplain);
				}
				else if(type == 21)	//レースの棄権
				{
					dialog_ = MakeDialog(LT("レースを棄権します"), BUTTONSTR_HAI_IIE, 1);
					// Returning here skips RemoveAllMenuForms, so the menu survives and can read
					// the confirmation result on a later frame.
					return Push(dialog_);
				}
				else if(type == 32)	//レースのスキップ
				{
					// A sel of 0 shows a notice instead of turning on skip mode.
					if(sel == 0)
					{
						return Push(LT("優勝済みのレースだけ\n早送り出来ます"));
					}
					else{
						apdat_.frmRace_.SetSkipMode(true);
					}
				}
				
				return apdat_.RemoveAllMenuForms();
			}
			else if(canvas_.CheckKeyPulse(1))
			{
				return Push(new DebugForm());
			}

			return true;
		}
		
		//Puch MAINメニューが表示された場合の入力処理を行います
		private bool TYPE_MAIN_MENU_Update()
		{
			// A returned dialog with result -1 closes all menus; any other result only clears
			// dialog_ and normal menu handling goes on.
			if(dialog_ != null)
			{
				int result = dialog_.result_;
				
				dialog_ = null;
				
				if(result == -1)
				{
					return apdat_.RemoveAllMenuForms();
				}
			}
			
			int[] rtn = FrameMenu();
			
			if(rtn != null)
			{
				int type = rtn[0];
				int sel = rtn[1];

				if(type == 26)	//ビルド
				{
					Push(new SubForm(TYPE_BUILD));
				}
				else if(type == 14)	//終了
				{
					return Pop();
				}
				else if(type == 15)	//リーグスピードリリース
				{
					SubForm dialog = new SubForm(21);
					Push(dialog);
				}
				else if(type == 11)	//チーム
				{
					// The child menu opens to the right at x_ + TYPE_DUMMY2 and 28 units down per
					// row, so select_ 3 places it at y_ + 84.
					return Push(new SubForm(6, x_ + TYPE_DUMMY2, y_ + 28 * select_));
				}
				else if(type == 16)	//エントリー
				{
					if(sel == 0)
					{
						return Push(MakeDialog(LT("開催予定のレースが\nありません")));
					}
					else
					{
						// Sums entryCount_ over every non-null entry; the garage checks below run
						// only when that sum is 0.
						int rest = 0;
						for(int i = 0; i < apdat_.entryData_.Length; i++)
						{
							if(apdat_.entryData_[i] != null)
							{
								rest += apdat_.entryData_[i].entryCount_;
							}
						}
						
						if(rest == 0)
						{
							int garageCount = 0;
							int garageRemains = 0;
							
							// garageRemains counts cars whose state_ is 0; e.g. three cars all in
							// another state give 3 and 0, which raises event 222 and leaves the
							// menus open.
							for(int i = 0; i < apdat_.garage_.Count; i++)
							{
								if(apdat_.garage_[i].state_ == 0)
								{
									garageRemains++;
								}
								garageCount++;
							}
							
							if(garageCount == 0)
							{
								apdat_.ExecEvent(221, null, null);
								return apdat_.RemoveAllMenuForms();
							}
							else if(garageRemains == 0)
							{
								apdat_.ExecEvent(222, null, null);
								return true;
							}
						}
						
						// A value of -1 in save slot 22 shows the entry list; any other value
						// switches the game form to program mode.
						if(apdat_.save_.ints[22] == -1)
						{
							Push(new SubForm(TYPE_ENTRY_LIST));
						}
						else
						{
							apdat_.frmGame_.ProgramMode();
						}
					}
				}
				else if(type == 10)	//ビルドメニュー
				{
					if(sel == 0)
					{
						return Push(MakeDialog(LT("研究出来る物がありません")));
					}
					else
					{
						SubForm dialog = new SubForm(29);
						Push(dialog);
					}
				}
				else if(type == 17)	//ガレージ
				{
					SubForm dialog = new SubForm(TYPE_GARAGE_LIST);
					Push(dialog);
				}
				else if(type == 18)	//スカウト
				{
					return Push(new SubForm(TYPE_TALENT_MENU, x_ + TYPE_DUMMY2, y_ + 28 * select_));
				}
				else if(type == 0)	//セーブ
				{
					return Push(new SubForm(4, x_ + TYPE_DUMMY2, y_ + 28 * select_));
				}
					
				return apdat_.RemoveAllMenuForms();
			}
			else if(apdat_.IsPushSoftLabel(7))	//チーム別
			{
				Push(new SubForm(11));
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}

		//ダイアログが表示された場合の入力処理を行います
		private bool TYPE_DIALOG_Update()
		{
			// frame_ counts every update of this dialog.
			frame_++;
			
			// A dialogExtension_ selects the two-button item purchase variant, whose first element
			// is the item index; otherwise this is a generic dialog over selectButtons_.
			if(dialogExtension_ != null)
			{
				if(dialog_ != null)
				{
					// A child dialog answered with -1 pops this form too; any other answer sets
					// switch1_ and drops the child.
					if(dialog_.result_ == -1)
					{
						return Pop();
					}
					else
					{
						switch1_ = true;
						dialog_ = null;
					}
				}
				
				// Once switch1_ is set, each frame where AcquireBalance returns true ends here and
				// no input is read.
				if(switch1_ && system.form.TapjoyForm.AcquireBalance())
				{
					return true;
				}

				int key = dialogExtension_[0];
				
				if(textLay_ != null)
				{
					textLay_.Frame();
				}
				
				//現在の在庫会員券
				data.ItemData membershipCard = apdat_.itemData_[2];
				data.ItemData itemData = apdat_.itemData_[key];
				
				if(canvas_.CheckKeyRepeat(1 << 18))//CHECK_LEFT
				{
					// With two buttons, (select_ + 1) % 2 and (select_ + 2 - 1) % 2 give the same
					// value, so both keys toggle between 0 and 1.
					select_ = (select_ + 1) % 2;
				}
				else if(canvas_.CheckKeyRepeat(1 << 16))//CHECK_RIGHT
				{
					select_ = (select_ + 2 - 1) % 2;
				}
				else if(canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					if(value2_ == 0)	//会員券以外
					{
						if(select_ == 0)
						{
							SubForm sfm = new SubForm(TYPE_TREASURE_SHOP);
							sfm.arg1_ = 1;
							Push(sfm);
						}
						else if(select_ == 1)
						{
							main.AppData.GetInstance().ShowJifen(false);
						}

						// Pop(0) closes this dialog with result 0 after the chosen action has run.
						return Pop(0);
					}
					else
					{
						// select_ 1 cancels; otherwise value2_ is the medal price, and a shortage
						// dialog is kept in dialog_ so its answer is handled at the top on a later
						// frame.
						if(select_ == 1)
						{
							return Pop();
						}
						else if(!apdat_.CheckMedal(value2_))
						{
							dialog_ = MakeDialog(LT("GPメダルが不足しています"), 2, value2_);
							return Push(dialog_);
						}
						else
						{
							// Medals are deducted before the gift form is pushed; value1_ travels
							// as the option of the DataPack wrapping the chosen item.
							apdat_.SubMedal(value2_, 19, 4);
							SubForm sfm = new SubForm(TYPE_WAIRO_GIFT);
							sfm.data_ = new game.DataPack(
								apdat_.itemData_[key]
							).SetOption(value1_);
							Push(sfm);
							
							return Pop(0);
						}
					}
				}
				else if(apdat_.IsPushSoftLabel(3))	//RET
				{
					return Pop();
				}
			}
			else
			{
				if(canvas_.CheckKeyRepeat(1 << 18))//CHECK_LEFT
				{
					// Wraps over the button count, e.g. with 3 buttons select_ 0 moving right
					// gives (0 + 3 - 1) % 3 = 2.
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if(canvas_.CheckKeyRepeat(1 << 16))//CHECK_RIGHT
				{
					select_ = (select_ + selectButtons_.Length - 1) % selectButtons_.Length;
				}
				else if(canvas_.CheckKeyPulse(1 << 20) || (common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(1 << 6)))
				{
					// result_ is set before popping so the opener can read which button was
					// chosen.
					result_ = select_;
					formMan_.Pop();

					// For dialog type 16 the first button also opens the configured site URL after
					// the pop.
					if (this.type_ == 16) {
						if (this.result_ == 0) {
							bririlin.unity.ui.Canvas.OpenBrowser (common.cfg.Config.URL_SITE);
						}
					}
				}
				else if(apdat_.IsPushSoftLabel(3))	//RET
				{
					// The return label pops without writing result_, so the opener sees whatever
					// result_ held before.
					formMan_.Pop();
				}
			}
			return true;
		}

		//トレーニング画面が表示された場合の入力処理を行います
		private bool TYPE_TRAINING_Update()
		{			
			//トレーニング回復完成
			if(dialog_ != null)
			{
				// Dialog 112 is the energy refill confirmation built below; on result 0 the medal
				// count saved in its arg1_ is charged, energy is filled to max and event 434 names
				// the character. dialog_ is cleared either way.
				if(dialog_.dialogId_ == 112 && dialog_.result_ == 0)
				{
					apdat_.SubMedal(dialog_.arg1_, 15, 4);
					chara_.energy_ = chara_.GetEnergyMax();
					
					apdat_.ExecEvent(434, chara_.name_, null);
				}
				dialog_ = null;
			}
		
			int oldMode = mode_;
			
			// Energy is refreshed on every frame, in every mode.
			chara_.UpdateEnergy();
			
			//mode 0 :操作受付
			//mode 1 :トレーニング画面表示
			//mode 2 :レベルアップ画面表示
			if(mode_ == 0)
			{
				if(type_ == TYPE_TRAINING)
				{					
					ScrollControl(list1_.Length, 5);
					
					if(canvas_.CheckKeyRepeat(1 << 16))//CHECK_RIGHT
					{
						// page_ cycles through list3_, which holds character indexes; e.g. with 4
						// entries page 0 moving right becomes 3.
						page_ = (page_ - 1 + list3_.Length) % list3_.Length;
					}
					else if(canvas_.CheckKeyRepeat(1 << 18))//CHECK_LEFT
					{
						page_ = (page_ + 1 + list3_.Length) % list3_.Length;
					}
					
					// On a character change the new character's energy is copied into value4_
					// before it is refreshed.
					if(chara_ != apdat_.characters_[list3_[page_]])
					{
						chara_ = apdat_.characters_[list3_[page_]];
						value4_ = chara_.energy_;
						chara_.UpdateEnergy();
					}
					
					// Event 361 fires once when the character passes Check(4L); otherwise event
					// 442 fires once when entry 22 has state 1 and a non-zero highRank_.
					if(!apdat_.CheckAlreadyEvent(361) && chara_.Check(4L))
					{
						apdat_.ExecEvent(361, null, null);
					}
					else if(!apdat_.CheckAlreadyEvent(442))
					{
						data.EntryData gp = apdat_.entryData_[22];
						
						if(gp.state_ == 1 && gp.highRank_ != 0)
						{
							apdat_.ExecEvent(442, gp.GetName(false, -1), null);
						}
					}
					
					if(canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
					{
						// select_ must fall inside list1_ and not land on a -1 placeholder slot.
						if(select_ < list1_.Length && list1_[select_] != -1)
						{
							data.TrainingData trainingData = apdat_.trainingData_[list1_[select_]];
							
							//資金チェック
							if(! apdat_.CheckMoney(trainingData.GetCost(chara_)))
							{
								// Checks run in order: money, then negative-cost training on a
								// character passing Check(8L) (event 435), then energy below the
								// training's stamina; the last two store the character id in save
								// slot 8 for the event.
								return Push(LT("お金が足りません"), 0, trainingData.GetCost(chara_));
							}
							else if(trainingData.cost_ < 0 && chara_.Check(8L))
							{
								apdat_.save_.ints[8] = chara_.id_;
								apdat_.ExecEvent(435, null, null);
								return true;
							}
							else if(chara_.energy_ < trainingData.stamina_)
							{
								//体力不足のイベント
								apdat_.save_.ints[8] = chara_.id_;
								apdat_.ExecEvent(TYPE_EVOLUTION_WINDOW, null, null);
								return true;
							}
							else if(0 < trainingData.cost_)
							{
								// Only positive-cost trainings are charged and reported; negative
								// costs are income handled below.
								apdat_.AddReport(1, 2, trainingData.GetCost(chara_));
								apdat_.SubMoney(trainingData.GetCost(chara_), true);
								
								// All forms are redrawn right after the money change.
								formMan_.DrawAllForms();
							}
							
							//Training開始
							mode_ = 1;
							// Entering mode 1 starts the training animation counted by frame_.
							frame_ = 0;
							
							bool bigBonus = false;
							// Big bonus applies only to positive-cost training: it is forced when
							// the tutorial counter equals 2, else rolled from a chance set by the
							// count in save slot TYPE_ENTRY_RACE and scaled by tension_.
							if(trainingData.cost_ > 0)
							{
								if(apdat_.save_.ints[TYPE_TUNE_MACHINE] == 2)
								{
									bigBonus = true;
								}
								
								int cnt = apdat_.save_.ints[TYPE_ENTRY_RACE];
								int ignore = 0;
								
								if(cnt >= 5)
								{
									ignore = 50;
								}
								else if(cnt >= 4)
								{
									ignore = TYPE_TRAINING;
								}
								else if(cnt >= 3)
								{
									ignore = 30;
								}
								else if(cnt >= 2)
								{
									ignore = 20;
								}
								
								// Example: count 3 gives 30; tension 1 halves it to 15, so only
								// draws below 15 grant the bonus; tension 0 removes the chance,
								// and tension 2 keeps 30.
								if(chara_.tension_ == 0)
								{
									ignore = 0;
								}
								else if(chara_.tension_ == 1)
								{
									ignore = ignore * 50 / 100;
								}
								else if(chara_.tension_ == 3)
								{
									ignore = ignore * TYPE_PARTS_INFO / 100;
								}
								else if(chara_.tension_ == 4)
								{
									ignore = ignore * TYPE_RIVALRACE_RESULT / 100;
								}
								
								if(main.Util.Random(100) < ignore)
								{
									bigBonus = true;
								}
							}
							
							// An active aura cancels the big bonus and is used up.
							if(chara_.auraLevel_ != -1)
							{
								bigBonus = false;
								chara_.UseAura(0);
							}
							
							// With aura use on, the other group members are offered the cheer
							// skill; a non-null trigger also cancels the big bonus.
							if(chara_.useAuraType_ != 0) //Aura
							{
								game.Group group = apdat_.groups_[chara_.GetGroup()];
								data.SkillData cs = apdat_.skillData_[TYPE_MEC_TRAINING_RESULT];	//キアイで応援
								List<data.Character> members = new List<data.Character>();
								foreach(data.Character character in group.GetMembers())
								{
									if(character != chara_)
									{
										members.Add(character);
									}
								}
								trainingCheer_ = apdat_.SetPutSkillTrigger(group, members.ToArray(), new int[]{TYPE_MEC_TRAINING_RESULT});
								
								if(trainingCheer_ != null)
								{
									bigBonus = false;
								}
							}
							
							// list2_ receives the per-status gains, and trainingBigBonus_ the
							// bonus outcome reported by that call.
							list2_ = apdat_.GetTrainingUpStatus(trainingData, chara_, bigBonus, trainingCheer_, out trainingBigBonus_);
							
							value3_ = 0;
							// For negative-cost training value3_ is the income, -GetCost scaled by
							// AURAPARAM[level][2] percent when no aura is in use or a cheer fired,
							// and a cheer forces row 0; e.g. 1000 at 120 gives 1200.
							if(trainingData.cost_ < 0)
							{
								value3_ = -trainingData.GetCost(chara_);
								if(chara_.useAuraType_ == 0 || trainingCheer_ != null)
								{
									int lvForIncome = chara_.useAuraLevel_;
									if(trainingCheer_ != null) { lvForIncome = 0; }
									
									value3_ = value3_ * data.Character.AURAPARAM[lvForIncome][2] / 100;
								}
							}
							
							value2_ = 0;
							
							// value2_ counts the non-zero gains; at 0 the mode 2 animation later
							// starts at TYPE_GETITEM.
							for(int i = 0; i < list2_.Length; i++)
							{
								if(list2_[i] != 0)
								{
									value2_++;
								}
							}
							
							//チュートリアル
							if(trainingData.cost_ > 0)
							{
								// The tutorial counter is capped at int.MaxValue - 1, so
								// incrementing it never overflows.
								apdat_.save_.ints[TYPE_TUNE_MACHINE] = 
									main.AppData.ClampMax(
										apdat_.save_.ints[TYPE_TUNE_MACHINE] + 1,
										int.MaxValue - 1
									);
								apdat_.ClearTouchGuide(11);
							}

							//トレーニング結果計算リザーブする
							game.ReserveTask rsv = new game.ReserveTask(game.ReserveTask.Type.Training, null);
							rsv.AddData(new game.DataPack(chara_), new game.DataPack(trainingData));
							rsv.AddArgs(this.list2_);
							rsv.AddArgs(new int[]{value3_});
							apdat_.PushReserveTask(rsv);
							
							apdat_.AutoSave();
						}
						
					}
					else if(apdat_.IsPushSoftLabel(3))	//RET
					{
						// Leaving clears the new_ flag of every listed training.
						for(int i = 0; i < list1_.Length; i++)
						{
							if(list1_[i] != -1)
							{
								apdat_.trainingData_[list1_[i]].new_ = false;
							}
						}
						return Pop();
					}
					else if(apdat_.IsPushSoftLabel(32))	//i STATUS_HINT
					{
						return Push(new SubForm(TYPE_STATUS_HINT));
					}
					else if(canvas_.CheckKeyPulse(1 << 25))//ENERGY回復
					{
						// Missing energy times heal time per point, computed as long to avoid int
						// overflow; e.g. max 100, energy 40 and 300 per point give 18000.
						long time = ((long)chara_.GetEnergyMax() - chara_.energy_) * chara_.GetEnergyHealTime();
						if(time > 0)
						{
							// The medal price is raised to at least 1.
							int medal = main.AppData.ClampMin(
								game.factory.TimeManager.GetSkipTimeMedal(
									time
								), 1
							);

							if(!apdat_.CheckMedal(medal))
							{
								return Push("", 2, medal);
								
							}else{
								// The confirmation carries id 112 and the price in arg1_, which
								// the check at the top of this method consumes.
								dialog_ = MakeDialog(LT("", medal), LT(BUTTONSTR_HAI_IIE));
								dialog_.dialogId_ = 112;
								dialog_.arg1_ = medal;
								
								return Push(dialog_);
							}
						}
					}
				}
				else if(type_ == TYPE_LEVELUP)
				{
					// A level-up screen starts its animation at once, with no input stage.
					mode_ = 1;
					frame_ = 0;
				}
				
			}
			else
			{
				//Frame++
				frame_++;
				
				// The decide key jumps ahead: mode 1 to frame 50, mode 2 to frame
				// TYPE_TUNEUPD_PARTS.
				if(mode_ == 1 && frame_ < 50 && canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					frame_ = 50;
				}
				if(mode_ == 2 && frame_ < TYPE_TUNEUPD_PARTS && canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					frame_ = TYPE_TUNEUPD_PARTS;
				}
				
				//mode:訓練中にOffにしたAURの持続状態に戻す
				if(mode_ == 1 && frame_ >= 34)
				{
					// From frame 34 of mode 1 on, a useAuraType_ of 0 becomes -1.
					if(chara_.useAuraType_ == 0)
					{
						chara_.useAuraType_ = -1;
					}
				}
					
				// Mode 1 moves to mode 2 at frame TYPE_MEMBER_MENU, restarting at 5, or at
				// TYPE_GETITEM when no status rose.
				if(mode_ == 1 && frame_ >= TYPE_MEMBER_MENU)
				{
					mode_ = 2;
					frame_ = 5;
					
					if(value2_ == 0)
					{
						frame_ = TYPE_GETITEM;
					}
					
					//SE
					if(type_ == TYPE_TRAINING && apdat_.trainingData_[list1_[select_]].cost_ < 0)
					{
						apdat_.PlaySe(7);
					}
					
					if(chara_.useAuraType_ == 0)
					{
						chara_.useAuraType_ = -1;
					}
				}
				
				//SE
				if(mode_ == 2 && frame_ == 13)
				{
					if(type_ == TYPE_LEVELUP)
					{
						apdat_.PlaySe(7);
					}
					else
					{
						data.TrainingData trainingData = apdat_.trainingData_[list1_[select_]];
						
						if(value2_ > 0 || trainingData.cost_ < 0)
						{
							apdat_.PlaySe(7);
						}
					}
				}
				
				//mode 2 キー解除
				if(mode_ == 2 && frame_ > TYPE_TUNEUPD_PARTS && canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					// Confirming training results applies the reserved task, saves, returns to
					// mode 0 and clears the bonus and cheer state.
					if(type_ == TYPE_TRAINING)
					{
						data.TrainingData trainingData = apdat_.trainingData_[list1_[select_]];
							
						//リザーブ
						apdat_.ProcessReserveTask();
						
						//オートセーブ
						apdat_.AutoSave();
						
						mode_ = 0;
						frame_ = 0;
						
						trainingBigBonus_ = false;
						trainingCheer_ = null;
					}
					else
					{
						// For level-up, element 1 of the array at page_ in ary1_ is added to the
						// level, energy is refilled and list2_ gains are added; the form pops when
						// NextLevelUp returns false.
						int[] list = (int[]) ary1_.ElementAt(page_);

						chara_.level_ += list[1];
						
						if(chara_.energy_ < chara_.GetEnergyMax())
						{
							chara_.energy_ = chara_.GetEnergyMax();
						}
						
						for(int i = 0; i < list2_.Length; i++)
						{
							chara_.status_[i] += list2_[i];
						}
						if(!NextLevelUp())
						{
							return Pop();
						}
					}
				}
			}
			
			
			return true;
		}
		
		//修理指示画面が表示された場合の入力処理を行います
		private bool TYPE_REPAIR_CAR_Update()
		{
			// arg1_ selects the group that receives the repair order.
			game.Group group = apdat_.groups_[arg1_];
			
			if(canvas_.CheckKeyRepeat(1 << 16))//CHECK_RIGHT
			{
				// page_ cycles over list1_, which holds garage indexes.
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			else if(canvas_.CheckKeyRepeat(1 << 18))//CHECK_LEFT
			{
				page_ = (page_ + 1 + list1_.Length) % list1_.Length;
			}
			
			if(apdat_.IsPushSoftLabel(13))	//RET1
			{
				// Return label 13 cancels any repair set on the group and reports -99 to the
				// opener.
				result_ = -99;
				group.repair_ = null;
				return Pop();
			}
			else if(canvas_.CheckKeyPulse(1 << 20)) //CHECK_DECIDE
			{
				game.Car t = apdat_.garage_[list1_[page_]];
				//先にRepairにアクセスして、もしセットされていたら、消去をする
				for(int i = 0; i < apdat_.groups_.Length; i++)
				{
					if(apdat_.groups_[i].repair_ == t)
					{
						apdat_.groups_[i].repair_ = null;
					}
				}
				
				group.repair_ = t;
				
				// If the group is already on mechanic work 3, mecTime_ is reset so the work starts
				// over for the new car.
				if(group.mecWork_ == 3){
					group.mecTime_ = 0;
				}
				
				group.SetCar(t);
				group.SetMechanicWork(3, 0, true);
				
				data.Character driver = null;
				
				if(group.driver_ != -1){ driver = apdat_.characters_[group.driver_]; }
				
				apdat_.ResetRoomObjects(group.id_);
				
				result_ = 0;
				
				//重複防止
				apdat_.RemovePopupMessages(100);
				
				// Earlier popups with id 100 are removed first, so only one repair notice is
				// shown.
				apdat_.AddPopupMessage(0, LT("<co=000080><0></co>の修理を指示しました", t.name_), 100, 3, TYPE_TALENT_MENU, 0);
				
				return Pop();
				
			}
			else if(apdat_.IsPushSoftLabel(3))	//RET
			{
				return Pop();
			}
			
			return true;
		}

		//レースをエントリーする場面で表示された場合の入力処理を行います
		private bool TYPE_ENTRY_RACE_Update()
		{
			// switch1_ is set after an online entry; the switch to transport mode and the pop wait
			// until the next frame, after the event has been raised.
			if(switch1_)
			{
				apdat_.frmGame_.TransportMode();
				return Pop(0);
			}

			if(dialog_ != null)
			{
				// Dialog type 111 is the entry confirmation; any result other than -1 means the
				// entry was accepted.
				if(dialog_.type_ == 111)
				{
					if(dialog_.result_ != -1)
					{
						data.EntryData entry = dialog_.entry_;
						
						// Entry type 2 registers the online team, entry and driver, then links
						// them: racers_[0][0] takes the team id and racers_[0][2] the driver id.
						if(entry.type_ == 2)
						{
							data.TeamData teamData = dialog_.team_;
							data.Character driver = teamData.onlineTeam_.driver_;
							
							//オンラインドライバー
							apdat_.AddTeam(teamData, true);
							apdat_.AddEntry(entry, true);
							apdat_.AddCharacter(driver, true);
							
							entry.racers_[0][0] = teamData.id_;
							entry.racers_[0][2] = driver.id_;
							entry.Entry();
							driver.team_ = teamData;
							teamData.driver_ = driver.id_;
							
							int rate = apdat_.GetLeaguePoint() * 100 / main.AppData.ClampMin(teamData.onlineTeam_.leaguePoint_, 1);

							// The message depends on league points against the opponent's; e.g.
							// opponent 2000 gives 349 below 1800 (2000 × 0.95 - 100) and 347 above
							// 2200 (2000 × 1.05 + 100).
							int msg = 348;

							//枠外のイベントがある
							if(apdat_.GetLeaguePoint() < teamData.onlineTeam_.leaguePoint_ * 0.95 - 100)
							{
								msg = 349;
							}
							
							if(apdat_.GetLeaguePoint() > teamData.onlineTeam_.leaguePoint_ * 1.05 + 100)
							{
								msg = 347;
							}

							apdat_.save_.ints[8] = driver.id_;
							apdat_.ExecEvent(msg, teamData.GetName(), null);
							
							apdat_.save_.ints[24] = entry.id_;
							apdat_.save_.ints[TYPE_DUMMY3] = 0;
							apdat_.save_.ints[TYPE_STORE] = 0;
							
							apdat_.battleMatchLog_ = battleLog_;
							apdat_.AutoSave();
							
							// Returns without popping so the event shows first; the next frame
							// finishes through switch1_.
							switch1_ = true;
							return true;
						}
						else
						{
							entry.Entry();
							
							// Every entry index with a positive list2_ value loses its new_ flag.
							for(int i = 0; i < list2_.Length; i++)
							{
								if(list2_[i] > 0)
								{
									apdat_.entryData_[i].new_ = false;
								}
							}
							
							//エントリーしたレースに行くためはタクシーが必要の場合
							if(entry.type_ != 1 && entry.type_ != 7)
							{
								apdat_.save_.ints[24] = entry.id_;
								apdat_.frmGame_.TransportMode();
							}
							else
							{
								string val = main.AppData.GetTimeTextUnit(entry.circuits_[0][4], true, 1, false, ' ') + "\t"
									+ LT(apdat_.circuitData_[entry.circuits_[0][0]].name_);
								
								if(entry.type_ == 0 || entry.type_ == 3 || entry.type_ == 5 || entry.type_ == 8)
								{
									apdat_.ExecEvent(TYPE_BUILD_LIST, LT(entry.GetName(false, -1)) + "\t" + val, null);
								}
								else
								{
									apdat_.ExecEvent(TYPE_USE_TOOL_CHARA, LT(entry.GetName(false, -1)) + "\t" + val, null);
								}
							}
							result_ = 0;
							return Pop();
						}
					}
				}
				else if(dialog_.type_ == TYPE_FAME_CAR_SELECT)
				{
					// result_ of the car selection is a garage index; -1 means no car, and the
					// dialog is dropped.
					data.EntryData entry = apdat_.entryData_[list1_[page_]];
					
					if(dialog_.result_ != -1)
					{
						game.Car car = apdat_.garage_[dialog_.result_];
						
						string val = main.AppData.GetTimeTextUnit(entry.circuits_[0][4], true, 1, false, ' ') + "\t"
							+ LT(apdat_.circuitData_[entry.circuits_[0][0]].name_);
						apdat_.ExecEvent(TYPE_USE_TOOL_CHARA, LT(entry.name_) + "\t" + val, null);
						
						entry.Entry();
						entry.fameCar_ = car;
						
						for(int i = 0; i < list2_.Length; i++)
						{
							if(list2_[i] > 0)
							{
								apdat_.entryData_[i].new_ = false;
							}
						}
						apdat_.AutoSave();
						
						result_ = 0;
						return Pop();
					}
				}
				else if(dialog_.result_ == 0)	//はい
				{
					data.EntryData entry = apdat_.entryData_[list1_[page_]];
					
					// Dialog 110 upgrades the race using one stocked item; the event shows the
					// prize before and after LevelUp.
					if(dialog_.dialogId_ == 110)
					{
						int rivalryPrize = entry.GetPrize(0);
						
						entry.LevelUp(true);
						apdat_.ExecEvent(357, entry.GetName(false, -1) + "\t" + YEN(rivalryPrize) + "\t" + YEN(entry.GetPrize(0)), null);
						apdat_.itemData_[TYPE_RIVALRACE_RESULT].SubStock(1);
						return Pop(0);
					}
					
					string val = main.AppData.GetTimeTextUnit(entry.circuits_[0][4], true, 1, false, ' ') + "\t"
						+ LT(apdat_.circuitData_[entry.circuits_[0][0]].name_);
					
					if(entry.type_ == 0)
					{
						apdat_.ExecEvent(TYPE_BUILD_LIST, LT(entry.name_) + "\t" + val, null);
					}
					else
					{
						apdat_.ExecEvent(TYPE_USE_TOOL_CHARA, LT(entry.name_) + "\t" + val, null);
					}
					
					entry.Entry();
					
					for(int i = 0; i < list2_.Length; i++)
					{
						if(list2_[i] > 0)
						{
							apdat_.entryData_[i].new_ = false;
						}
					}
					apdat_.AutoSave();
					
					result_ = 0;
					return Pop();
				}
				// A dialog not consumed above is dropped here, so it is read only once.
				dialog_ = null;
			}
			
			// Match race screens need matchRaceTeams_; mode 1 turns into mode 2 at frame 8,
			// charging 500 and saving, and mode 2 returns to mode 0 at frame 3.
			if(type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE)
			{
				if(matchRaceTeams_ == null){
					return Pop();
				}
				
				frame_++;
				
				//mode0 1Frame未満
				//mode1 7Frame未満
				//mode2 2Frame未満
				if(mode_ == 1 && frame_ >= 8)
				{
					mode_ = 2;
					frame_ = 2;
					
					apdat_.SubMoney(500, true);
					apdat_.AutoSave();
				}
				if(mode_ == 2 && frame_ >= 3)
				{
					mode_ = 0;
					frame_ = 0;
				}
				
				if(canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					// Choosing select_ 1 on an entry screen moves to the next team after a 500
					// money check, with the charge made later at the mode change; once the list is
					// exhausted, thread task 3 starts.
					if(type_ == TYPE_MATCHRACE_ENTRY && select_ == 1)
					{
						if(!apdat_.CheckMoney(500))
						{
							return Push(LT("お金が足りません"), 0, 500);
						}
						
						if(page_ + 1 < matchRaceTeams_.Count)
						{
							page_++;
							mode_ = 1;
							frame_ = 5;
							value1_ = -1;
						}
						else
						{
							ThreadStart(3, null);
						}
					}
					else{
						// Otherwise a confirmation is built from the parallel match race arrays at
						// page_ and handled as type 111 above.
						dialog_ = new SubForm(111);
						dialog_.team_ = new data.TeamData(apdat_.teamData_.Length, matchRaceTeams_[page_]);
						dialog_.entry_ = new data.EntryData(dialog_.team_, matchRaceCircuits_[page_], matchRaceMonies_[page_], matchRacePrizes_[page_], null);
						
						dialog_.battleLog_ = battleLog_;
						
						return Push(dialog_);
					}
					
				}
				else if(apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
				
				
			}
			else
			{
				if(canvas_.CheckKeyRepeat(1 << 16))//CHECK_RIGHT
				{
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if(canvas_.CheckKeyRepeat(1 << 18))//CHECK_LEFT
				{
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}
				
				data.EntryData entry = null;
				
				// Negative list1_ values have no entry data, so entry stays null for them.
				if(list1_[page_] >= 0)
				{
					entry = apdat_.entryData_[list1_[page_]];
				}
				
				// Changing page resets value1_.
				if(oldPage_ != page_)
				{
					value1_ = -1;
					oldPage_ = page_;
				}
				
				//EntryDataの後片付け(EntryとFameの回路を同時に表示しないようにする為に、前の回路を片付ける)
				if(entry != entry_)
				{
					value1_ = -1;
					
					entry_ = entry;
					
					// For grand prix entries, old circuit images are disposed, row 0 is rebuilt
					// with one chart per circuit, and the swipe box spacing is 20 for up to 4
					// circuits, else 10.
					if(type_ == TYPE_ENTRY_GRANDPRIX)
					{
						for(int i = imgCircuits_.Length - 1; i >= 0; i--)
						{
							for(int j = imgCircuits_[i].Length - 1; j >= 0; j--)
							{
								if(imgCircuits_[i][j] != null)
								{
									imgCircuits_[i][j].Dispose();
								}
							}
						}
						imgCircuits_[0] = new Image[entry.circuits_.Length];
						
						for(int i = 0; i < entry.circuits_.Length; i++)
						{
							data.CircuitData circuitData = apdat_.circuitData_[entry.circuits_[i][0]];
							imgCircuits_[0][i] = circuitData.GetChart(true);
						}

						swipeBox_.Init(
							swipeBox_.ItemWidth, 
							swipeBox_.ItemHeight, 
							entry.circuits_.Length, 
							entry.circuits_.Length <= 4 ? 20 : 10,
							true
						);
						
						textLay_ = null;
					}
				}
				
				
				//エントリーした回路のでき事
				if(type_ != TYPE_LVUP_RACE && entry != null && entry.caskets_ > 0 && !apdat_.CheckAlreadyEvent(376))
				{
					// Event 376 fires once for an entry with caskets, except on level-up race
					// screens.
					apdat_.ExecEvent(376, null, null);
				}
				
				//回路選択&エントリー
				if(type_ == TYPE_ENTRY_GRANDPRIX && swipeBox_.GetDecide() != -1)
				{
					// Tapping a circuit opens form 19 listing every circuit index, starting at the
					// tapped one; CancelDecide stops it reopening on the next frame.
					data.CircuitData circuitData = apdat_.circuitData_[entry.circuits_[swipeBox_.GetDecide()][0]];
					
					SubForm sfm = new SubForm(19);
					sfm.arg1_ = entry.id_;
					sfm.list1_ = new int[entry.circuits_.Length];
					
					for(int i = 0; i < entry.circuits_.Length; i++)
					{
						sfm.list1_[i] = i;
					}
					
					sfm.page_ = swipeBox_.GetDecide();
					
					Push(sfm);
					swipeBox_.CancelDecide();
					return true;
				}
				
				//グランプリに挑戦する
				else if(canvas_.CheckKeyPulse(1 << 20))//CHECK_DECIDE
				{
					// With no list entries, the decide key just closes the form.
					if(list1_.Length == 0)
					{
						return Pop();
					}
					
					if(type_ == TYPE_ENTRY_GRANDPRIX)
					{
						//挑戦権限チェック
						if(entry.Check(128))
						{
							// Event 488 fires the first time the car option is chosen on an entry
							// passing Check(128).
							if(select_ == 0 && !apdat_.CheckAlreadyEvent(488))
							{
								apdat_.ExecEvent(488, null, null);
							}
							
							//挑戦車両選択
							if(select_ == 0)
							{
								// A car choice needs at least one car in the garage.
								if(apdat_.garage_.Count <= 0)
								{
									return Push(LT("車がありません"));
								}
								
								dialog_ = new SubForm(TYPE_FAME_CAR_SELECT);
								dialog_.entry_ = entry;
								return Push(dialog_);
							}
							
							//挑戦チーム選択
							else if(select_ == 1)
							{
								SubForm sfm = new SubForm(TYPE_FAME_LIST);
								return Push(sfm);
							}
							return true;
						}
						else 
						{
							// Entries failing Check(128) get a yes/no confirmation, pushed at the
							// end of this branch.
							dialog_ = MakeDialog(LT("<0>に\nｴﾝﾄﾘｰします", entry.name_), BUTTONSTR_HAI_IIE);
						}
					}
					//ライバルの場合
					else if(type_ == TYPE_LVUP_RACE)
					{
						data.ItemData tubakuro = apdat_.itemData_[TYPE_RIVALRACE_RESULT];

						// Upgrading is offered only when the entry allows it and the item is in
						// stock.
						if(entry.levelupPossible_ && tubakuro.GetStock() > 0)
						{
							dialog_ = MakeDialog(LT("<0>を使い、\n上位ﾚｰｽへ挑戦します", tubakuro.name_), LT(BUTTONSTR_HAI_IIE));
							dialog_.dialogId_ = 110;
							
							return Push(dialog_);
						}
					}
					else if(list1_[page_] >= 0)
					{
						dialog_ = new SubForm(111);
						dialog_.entry_ = entry;
					}
					else if(list1_[page_] <= -100)
					{
						// Values of -100 and below encode a match race index, e.g. -103 gives
						// index 3.
						int index = System.Math.Abs(list1_[page_]) - 100;
						dialog_ = new SubForm(111);
						dialog_.team_ = new data.TeamData(apdat_.teamData_.Length, matchRaceTeams_[index]);
						dialog_.entry_ = new data.EntryData(dialog_.team_, matchRaceCircuits_[index], matchRaceMonies_[index], matchRacePrizes_[index], null);
						
						dialog_.battleLog_ = battleLog_;
					}
					return Push(dialog_);
				}
				else if(apdat_.IsPushSoftLabel(3))	//RET
				{
					// Leaving clears the new_ flag of every entry marked positive in list2_.
					for(int i = 0; i < list2_.Length; i++)
					{
						if(list2_[i] > 0)
						{
							apdat_.entryData_[i].new_ = false;
						}
					}
					return Pop();
				}
					
				else if(apdat_.IsPushSoftLabel(14))	//回路詳細
				{
					// The circuit detail label opens form 19 at the first circuit of the current
					// entry.
					SubForm sfm = new SubForm(19);
					sfm.arg1_ = entry.id_;
					sfm.page_ = 0;
					sfm.list1_ = new int[entry.circuits_.Length];
					
					for(int i = 0; i < sfm.list1_.Length; i++)
					{
						sfm.list1_[i] = i;
					}
					
					return Push(sfm);
				}
			}
			return true;
		}
	}
}
