/*
 * Per-frame update handlers for several SubForm screen types: race entry setup, team creation, the
 * garage car browser, clear-point submission, a countdown wait, news paging and race group
 * selection. Each reads key input from canvas_ and moves cursor fields such as select_, page_ or
 * list1_ with wraparound modulo arithmetic. On a confirm key it either pushes a child SubForm,
 * usually stored in dialog_, or pops itself. A child's outcome is read on a later call: the
 * handler first inspects dialog_'s type_ or dialogId_ and result_, applies it, and clears dialog_
 * before taking new input. A child must therefore be stored in dialog_ before Push for its result
 * to be handled.
 */
namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		/// <summary>
		/// qlist1_ holds one pair per slot, [group index, car id], with -1 for unset. The cursor is
		/// list1_[1] = row and list1_[0] = column. There are two rows per slot and one final
		/// confirm row; row / 2 is the slot and row % 2 is the column, where 0 picks a group and 1
		/// picks a car.
		/// </summary>
		private bool TYPE_RACE_READY_Update() {
			data.EntryData entryData_ = this.entry_;
			data.CircuitData circuitData_ = this.circuit_;
			// Event 257 fires once, when the garage holds at least two non-null cars whose
			// IsDevelop() is false. The frame then ends without reading input.
			if (!this.apdat_.CheckAlreadyEvent(257)) {
				int carCount = 0;
				for (int i = 0; i < this.apdat_.garage_.Count; i++) {
					if (this.apdat_.garage_[i] != null && !this.apdat_.garage_[i].IsDevelop()) {
						carCount++;
					}
				}
				if (carCount >= 2) {
					this.apdat_.ExecEvent(257, java.lang.JString.ValueOf(carCount), null);
					return true;
				}
			}
			if (this.dialog_ != null) {
				// Dialog 108 is the low-fuel confirmation pushed below. Result 0 commits the
				// entry. If DecideRaceEntry returns false, this form stays open instead of
				// popping.
				if (this.dialog_.dialogId_ == 108) {
					if (this.dialog_.result_ == 0) {
						if (!this.DecideRaceEntry(false)) {
							return true;
						}
						return this.Pop();
					}
				} else if (this.dialog_.dialogId_ == 8006) {
					if (this.dialog_.result_ == 0) {
						this.dialog_ = null;
						SubForm subForm = new SubForm(93);
						subForm.arg1_ = 1;
						return this.Push(subForm);
					}
				} else {
					// Type 51 is the car picker pushed at the end of this method, and arg1_
					// carries the slot. When TYPE_GARAGE_Update runs as type 51, it pops -99
					// (command 7), which clears the slot's car and sets save flag 95 + slot. Any
					// other non -1 result is a garage index, which is turned into a car id here.
					if (this.dialog_.type_ == 51) {
						if (this.dialog_.result_ == -99) {
							this.qlist1_[this.dialog_.arg1_][1] = -1;
							this.apdat_.save_.ints[95 + this.dialog_.arg1_] = 1;
						} else if (this.dialog_.result_ != -1) {
							this.qlist1_[this.dialog_.arg1_][1] = this.apdat_.garage_[this.dialog_.result_].id_;
							this.apdat_.save_.ints[95 + this.dialog_.arg1_] = 0;
						}
					} else if (this.dialog_.type_ == 50) {
						if (this.dialog_.result_ != -1) {
							this.qlist1_[this.dialog_.arg1_][0] = this.dialog_.result_;
						}
					} else if (this.dialog_.result_ == 0) {
						if (this.type_ == 132) {
							return this.Pop(0);
						}
						if (entryData_.type_ == 1 || entryData_.type_ == 7) {
							this.apdat_.ExecEvent(139, MyFormBase.LT(entryData_.GetName(false, -1)), null);
						} else {
							this.apdat_.ExecEvent(138, MyFormBase.LT(entryData_.GetName(false, -1)), null);
						}
						entryData_.Retire();
						this.apdat_.save_.ints[127] = 1;
						return this.Pop();
					}
				}
				// Reached for every unmatched or non-accepting result, so each dialog result is
				// handled exactly once.
				this.dialog_ = null;
			}
			// Slots whose car is no longer in the garage, for example after it was sold, revert to
			// -1 so a stale id cannot be entered.
			for (int j = 0; j < this.qlist1_.Length; j++) {
				if (this.qlist1_[j][1] != -1 && this.apdat_.SearchGarage(this.qlist1_[j][1]) == null) {
					this.qlist1_[j][1] = -1;
				}
			}
			int prevRow = this.list1_[1];
			int rowNum = this.qlist1_.Length * 2 + 1;
			// The row wraps around. With 2 slots, rowNum is 5, so UP from row 0 gives (0 - 1 + 5)
			// % 5 = 4, the confirm row.
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP)) {
				this.list1_[1] = (this.list1_[1] - 1 + rowNum) % rowNum;
			} else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN)) {
				this.list1_[1] = (this.list1_[1] + 1 + rowNum) % rowNum;
			}
			if (prevRow != this.list1_[1]) {
				// Entering the confirm row sets the column to 1, and leaving it resets the column
				// to 0. On the confirm row columnNum is 1, so any LEFT or RIGHT press yields (c ±
				// 1 + 1) % 1 = 0.
				if (prevRow < this.qlist1_.Length * 2 && this.list1_[1] == this.qlist1_.Length * 2) {
					this.list1_[0] = 1;
				}
				if (this.list1_[1] < this.qlist1_.Length * 2 && prevRow == this.qlist1_.Length * 2) {
					this.list1_[0] = 0;
				}
			}
			int columnNum = 1;
			if (this.list1_[1] < this.qlist1_.Length * 2) {
				columnNum = 2;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
				this.list1_[0] = (this.list1_[0] - 1 + columnNum) % columnNum;
			} else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
				this.list1_[0] = (this.list1_[0] + 1 + columnNum) % columnNum;
			}
			// machineSlot is set by SELECT on a car column or by USER2, which uses select2_. It
			// opens the car picker after the input checks.
			int machineSlot = -1;
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
				int row = this.list1_[1];
				if (row < this.qlist1_.Length * 2) {
					// Example: row 3 gives slot 1, column 1, the car picker for the second slot.
					int slot = row / 2;
					int column = row % 2;
					int[] slotData = this.qlist1_[slot];
					if (column == 1) {
						machineSlot = slot;
					} else {
						// The list holds only groups whose driver_ is not -1. When there are two
						// slots, the group already chosen in the other slot is skipped; (slot + 1)
						// % 2 names that other slot. selected keeps the slot's current group
						// highlighted.
						int selected = 0;
						java.util.Vector vector = new java.util.Vector();
						for (int k = 0; k < this.apdat_.groups_.Length; k++) {
							game.Group group = this.apdat_.groups_[k];
							if (group != null && group.driver_ != -1) {
								if (this.qlist1_.Length >= 2 && this.qlist1_[(slot + 1) % 2][column] == k) {
									continue;
								}
								vector.AddElement(new java.lang.JInteger(k));
								if (this.qlist1_[slot][column] == k) {
									selected = vector.Size() - 1;
								}
							}
						}
						if (vector.Size() == 0) {
							return this.Push(MakeDialog(MyFormBase.LT("ドライバーがいません")));
						}
						// list1_ carries group indices, page_ the initial highlight and arg1_ the
						// slot, which the type 50 result handler uses.
						this.dialog_ = new SubForm(50);
						this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
						this.dialog_.page_ = selected;
						this.dialog_.arg1_ = slot;
						this.dialog_.entry_ = entryData_;
						this.dialog_.car_ = this.apdat_.SearchGarage(slotData[1]);
						this.dialog_.team_ = this.team_;
						return this.Push(this.dialog_);
					}
				} else {
					// On the confirm row, bit 1 of missing marks a slot with a group but no car,
					// and bit 2 a slot with a car but no group. car becomes the car of the first
					// slot that has both.
					int missing = 0;
					game.Car car = null;
					for (int n = 0; n < this.qlist1_.Length; n++) {
						int groupIndex = this.qlist1_[n][0];
						int carId = this.qlist1_[n][1];
						if (carId == -1 && groupIndex != -1) {
							missing |= 1;
						}
						if (carId != -1 && groupIndex == -1) {
							missing |= 2;
						}
						if (carId != -1 && groupIndex != -1) {
							if (car == null) {
								car = this.apdat_.SearchGarage(carId);
							}
						}
					}
					// A specific message appears only when all incomplete slots lack the same
					// thing. For example, one slot with a group but no car and another with a car
					// but no group gives missing = 3, which falls through to the generic message,
					// as does missing = 0.
					if (car == null) {
						if (missing == 1) {
							return this.Push(MakeDialog(MyFormBase.LT("出場するマシンが\n設定されていません")));
						}
						if (missing == 2) {
							return this.Push(MakeDialog(MyFormBase.LT("出場するレーサーが\n設定されていません")));
						}
						return this.Push(MakeDialog(MyFormBase.LT("出場するﾏｼﾝとﾚｰｻｰを\n設定してください")));
					} else {
						// For entries flagged 128, a car that fails CanEntry blocks the entry with
						// a message naming it.
						if (entryData_.Check(128L) && !car.CanEntry(null)) {
							return this.Push(MyFormBase.LT("<0>は壊れてます\n修理しましょう", new object[]
							{
								car.name_
							}));
						}
						// Event 444 fires only while not yet recorded, and only if the car's spec
						// at index 22 + road is below 100. The frame returns without entering the
						// race.
						if (!this.apdat_.CheckAlreadyEvent(444) && car.GetSpeck(22 + entryData_.GetRoad(-1), true, true) < 100) {
							this.apdat_.ExecEvent(444, entryData_.GetCircuit(-1).name_ + "\t" + main.AppData.ROADNAMES[entryData_.GetRoad(-1)] + "\t" + car.name_, null);
							return true;
						}
						// With zero fuel, a message is pushed along with the cost. With some fuel
						// but less than the cost, confirmation 108 is shown. With enough fuel, the
						// entry is committed immediately.
						int entryFuelCost = this.GetEntryFuelCost();
						if (this.apdat_.GetFuel() < entryFuelCost) {
							if (this.apdat_.GetFuel() <= 0) {
								return this.Push(MyFormBase.LT("燃料がありません"), 3, entryFuelCost);
							}
							this.dialog_ = MakeDialog(MyFormBase.LT("燃料不足の影響で、\n最高速度が下がります"), MyFormBase.LT("出走する\t戻る"), 1);
							this.dialog_.dialogId_ = 108;
							return this.Push(this.dialog_);
						} else {
							if (!this.DecideRaceEntry(false)) {
								return true;
							}
							return this.Pop();
						}
					}
				}
			} else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER1)) {
				// USER1 fires one of four events, chosen by whether type_ is 20 or 132 and by
				// whether fuel is empty. It then offers the purchase dialog 8006 only while fuel
				// is below its maximum.
				if (this.type_ == 20 || this.type_ == 132) {
					if (this.apdat_.GetFuel() <= 0) {
						this.apdat_.ExecEvent(318, null, null);
					} else {
						this.apdat_.ExecEvent(316, null, null);
					}
				} else if (this.apdat_.GetFuel() <= 0) {
					this.apdat_.ExecEvent(319, null, null);
				} else {
					this.apdat_.ExecEvent(317, null, null);
				}
				if (this.apdat_.GetFuel() < this.apdat_.GetFuelMax()) {
					this.dialog_ = MakeDialog(MyFormBase.LT("燃料を購入しに行きますか？"), MyFormBase.LT("はい\tいいえ"));
					this.dialog_.dialogId_ = 8006;
					return this.Push(this.dialog_);
				}
			} else if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER2)) {
				machineSlot = this.select2_;
			} else {
				// Soft label 17 opens SubForm(19) for this entry and circuit. Label 18 asks to
				// withdraw, and its answer is handled by the final dialog branch above. Label 3
				// pops.
				if (this.apdat_.IsPushSoftLabel(17)) {
					SubForm subForm2 = new SubForm(19);
					subForm2.entry_ = entryData_;
					subForm2.circuit_ = this.circuit_;
					return this.Push(subForm2);
				}
				if (this.apdat_.IsPushSoftLabel(18)) {
					if (this.entry_.type_ == 1 || this.entry_.type_ == 7) {
						this.dialog_ = MakeDialog(MyFormBase.LT("<0>の途中ですが、\n参加を中止しますか？", new object[]
						{
							this.entry_.GetName(false, -1)
						}), "はい\tいいえ", 1);
					} else {
						this.dialog_ = MakeDialog(MyFormBase.LT("<0>への出場\nを棄権しますか？", new object[]
						{
							circuitData_.name_
						}), "はい\tいいえ", 1);
					}
					return this.Push(this.dialog_);
				}
				if (this.apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				}
			}
			// For entries flagged 128, the only candidate is fameCar_, and only while it is still
			// in the garage. Otherwise every non-null car is listed except the one used by the
			// other slot, cars failing CanEntry and, for type 132, cars in state 4. The list
			// stores garage positions, not car ids.
			if (machineSlot != -1) {
				int selectedCar = 0;
				java.util.Vector carVector = new java.util.Vector();
				if (entryData_.Check(128L)) {
					if (entryData_.fameCar_ != null && this.apdat_.garage_.Contains(entryData_.fameCar_)) {
						carVector.Add(new java.lang.JInteger(this.apdat_.garage_.IndexOf(entryData_.fameCar_)));
					}
				} else {
					for (int l = 0; l < this.apdat_.garage_.Count; l++) {
						game.Car garageCar = this.apdat_.garage_[l];
						if (garageCar != null) {
							if (this.qlist1_.Length >= 2 && this.qlist1_[(machineSlot + 1) % 2][1] == garageCar.id_) {
								continue;
							}
							if (!garageCar.CanEntry(null)) {
								continue;
							}
							if (this.type_ == 132 && garageCar.state_ == 4) {
								continue;
							}
							carVector.AddElement(new java.lang.JInteger(l));
							if (this.qlist1_[machineSlot][1] == garageCar.id_) {
								selectedCar = carVector.Size() - 1;
							}
						}
					}
				}
				if (carVector.Size() == 0) {
					return this.Push(MakeDialog(MyFormBase.LT("出走可能なマシンがありません")));
				}
				int slotGroup = this.qlist1_[machineSlot][0];
				this.dialog_ = new SubForm(51);
				this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(carVector);
				this.dialog_.page_ = selectedCar;
				this.dialog_.entry_ = entryData_;
				this.dialog_.circuit_ = circuitData_;
				this.dialog_.car_ = this.apdat_.SearchGarage(this.qlist1_[machineSlot][1]);
				this.dialog_.arg1_ = machineSlot;
				// A slot without a group passes a null group_ to the picker.
				this.dialog_.group_ = ((slotGroup == -1) ? null : this.apdat_.groups_[slotGroup]);
				this.dialog_.team_ = this.team_;
				return this.Push(this.dialog_);
			}
			return true;
		}

		/// <summary>
		/// Mode 0 edits the team name and colour and mode 1 edits the owner. value1_ indexes ary1_,
		/// which holds Human entries, and list2_ keeps a separate head index for each gender, so
		/// switching gender restores that gender's last head choice.
		/// </summary>
		private bool TYPE_MAKE_TEAM_Update() {
			if (this.dialog_ != null) {
				// Type 83 is the head picker, and its result replaces the head index for the
				// current gender. Type 133 is the colour view, and its result sets value1_.
				if (this.dialog_.type_ == 83) {
					if (this.dialog_.result_ != -1) {
						this.list2_[this.owner_.gender_] = this.dialog_.result_;
					}
				} else if (this.dialog_.type_ == 133 && this.dialog_.result_ != -1) {
					this.value1_ = this.dialog_.result_;
				}
				this.dialog_ = null;
			}
			// frame_ cycles through 0 to 19.
			this.frame_ = (this.frame_ + 1) % 20;
			if (this.mode_ == 0) {
				int nameItem = 0;
				int colorItem = 1;
				int decideItem = 2;
				int itemNum = 3;
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP)) {
					this.select_ = (this.select_ - 1 + itemNum) % itemNum;
				}
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN)) {
					this.select_ = (this.select_ + 1 + itemNum) % itemNum;
				}
				if (this.select_ == colorItem) {
					if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
						this.value1_ = (this.value1_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
					}
					if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
						this.value1_ = (this.value1_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
					}
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
					if (this.select_ == nameItem) {
						// The name panel reports through a callback. A null name leaves text_
						// unchanged, and a name that fails the ban-word check shows a dialog and
						// also leaves text_ unchanged.
						new panel.MainPanel(MyFormBase.LT("チームの名前"), this.text_).Show(this.canvas_, delegate (string name) {
							if (name != null) {
								data.StreamingData streamingData = data.StreamingData.GetInstance();
								if (streamingData.CheckIfHaveBanWord(name)) {
									FormManager.GetInstance().Push(MakeDialog("不可使用禁用词，请重试"));
									return;
								}
								this.text_ = name;
							}
						});
					} else if (this.select_ == colorItem) {
						game.Human human = (game.Human)this.ary1_.ElementAt(this.value1_);
						this.dialog_ = new SubForm(133);
						this.dialog_.car_ = new game.Car(-1, -1, human.GetCarData().id_);
						this.dialog_.select_ = this.value1_;
						return this.Push(this.dialog_);
					} else if (this.select_ == decideItem) {
						// A name made only of whitespace reopens name entry instead of advancing
						// to mode 1.
						if (this.text_.Trim().Length == 0) {
							new panel.MainPanel(MyFormBase.LT("チームの名前"), this.text_).Show(this.canvas_, delegate (string name) {
								if (name != null) {
									data.StreamingData streamingData = data.StreamingData.GetInstance();
									if (streamingData.CheckIfHaveBanWord(name)) {
										FormManager.GetInstance().Push(MakeDialog("不可使用禁用词，请重试"));
										return;
									}
									this.text_ = name;
								}
							});
						} else {
							this.mode_ = 1;
							this.select_ = 0;
						}
					}
				} else if (this.apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				}
			} else if (this.mode_ == 1) {
				// Mode 1 items are gender, head, career and decide. Career cycles through
				// careerData_ with LEFT and RIGHT.
				int genderItem = 0;
				int headItem = 1;
				int careerItem = 2;
				int decideItem = 3;
				int itemNum = 4;
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP)) {
					this.select_ = (this.select_ - 1 + itemNum) % itemNum;
				}
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN)) {
					this.select_ = (this.select_ + 1 + itemNum) % itemNum;
				}
				if (this.select_ == careerItem) {
					if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
						this.owner_.career_ = (this.owner_.career_ - 1 + this.apdat_.careerData_.Length) % this.apdat_.careerData_.Length;
					}
					if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
						this.owner_.career_ = (this.owner_.career_ + 1 + this.apdat_.careerData_.Length) % this.apdat_.careerData_.Length;
					}
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
					if (this.select_ == headItem) {
						this.dialog_ = new SubForm(83);
						// The head picker receives the head list for the current gender and the
						// current index into it.
						this.dialog_.list1_ = SubForm.OWNER_HEADS[this.owner_.gender_];
						this.dialog_.select_ = this.list2_[this.owner_.gender_];
						this.dialog_.owner_ = this.owner_;
						return this.Push(this.dialog_);
					} else if (this.select_ == decideItem) {
						// On decide, the stored index is turned into the actual head value before
						// ThreadStart(0) runs.
						this.owner_.head_ = SubForm.OWNER_HEADS[this.owner_.gender_][this.list2_[this.owner_.gender_]];
						this.ThreadStart(0, null);
					} else if (this.select_ == genderItem) {
						// Gender toggles between 0 and 1; for example (1 + 1 + 2) % 2 = 0.
						this.owner_.gender_ = (this.owner_.gender_ + 1 + 2) % 2;
					}
				} else if (this.apdat_.IsPushSoftLabel(3)) {
					this.mode_ = 0;
					this.select_ = 0;
				}
			}
			return true;
		}

		/// <summary>
		/// list1_ holds the garage indices of the cars being browsed, and page_ selects one. The
		/// same handler serves type 51, where it acts as the race car picker.
		/// </summary>
		private bool TYPE_GARAGE_Update() {
			game.Car car = null;
			// The bounds check covers a list1_ entry that points past the garage's current size.
			if (this.list1_[this.page_] < this.apdat_.garage_.Count) {
				car = this.apdat_.garage_[this.list1_[this.page_]];
			}
			if (this.dialog_ != null) {
				// The finally block clears dialog_ only if it is still the dialog being handled,
				// so a dialog_ replaced during handling survives.
				SubForm shownDialog = this.dialog_;
				try {
					// Type 131 assigns the car to the chosen group: the car enters state 4 and the
					// group gets mechanic work 6. Save counter 135 makes the first three
					// assignments fire events 460, 461 and 462 in that order. After that, event
					// 469 fires at most once per calendar day, compared against the timestamp in
					// lngs[22].
					if (this.dialog_.type_ == 131) {
						if (this.dialog_.result_ != -1) {
							game.Group group = this.apdat_.groups_[this.dialog_.result_];
							car.ChangeState(4);
							group.SetMechanicWork(6, 0, true);
							group.SetCar(car);
							this.apdat_.ResetRoomObjects(group.id_);
							this.apdat_.save_.ints[8] = group.GetMainTalkChara();
							this.apdat_.ExecEvent(352, car.name_, null);
							if (this.apdat_.save_.ints[135] < 3) {
								if (this.apdat_.save_.ints[135] == 0) {
									this.apdat_.ExecEvent(460, null, null);
								} else if (this.apdat_.save_.ints[135] == 2) {
									this.apdat_.ExecEvent(462, null, null);
								} else {
									this.apdat_.ExecEvent(461, null, null);
								}
								this.apdat_.save_.ints[135]++;
								this.apdat_.save_.lngs[22] = main.AppData.GetTimeMillis();
							} else {
								// Only the first three calendar fields of the stored time and of
								// the current time are compared.
								int[] lastDate = main.Util.ArrayCopy(this.apdat_.GetCalendar(this.apdat_.save_.lngs[22], false));
								int[] today = main.Util.ArrayCopy(this.apdat_.GetCalendar(null, false));
								if (lastDate[0] != today[0] || lastDate[1] != today[1] || lastDate[2] != today[2]) {
									this.apdat_.ExecEvent(469, null, null);
									this.apdat_.save_.lngs[22] = main.AppData.GetTimeMillis();
								}
							}
							this.apdat_.EndEvent(219);
							return this.Pop();
						}
					} else if (this.dialog_.type_ == 105) {
						// A positive result moves that much nitro from stock into the car, and a
						// negative result moves it back. Example: car nitro 10 with result -4
						// leaves 6 in the car and calls AddNitro(4). value2_ keeps the previous
						// amount.
						if (this.dialog_.result_ != 0) {
							int nitroAmount = this.dialog_.result_;
							this.value1_ = 1;
							this.value2_ = car.nitro_;
							car.nitro_ += nitroAmount;
							if (nitroAmount > 0) {
								this.apdat_.SubNitro(nitroAmount);
								game.ui.Toast.Add(MyFormBase.LT("ナイトロを補充しました"), bririlin.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
								this.apdat_.PlaySe(54);
							} else {
								this.apdat_.AddNitro(-nitroAmount, true);
								game.ui.Toast.Add(MyFormBase.LT("ナイトロを回収しました"), bririlin.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
								this.apdat_.PlaySe(71);
							}
						}
					} else if (this.dialog_.type_ == 79) {
						// A non -1 result pops 1. Otherwise the browser is rebuilt from the car
						// snapshot in object_, taken when command 2 opened this dialog. Cars that
						// left the garage are dropped, and indices are recomputed because removals
						// shift garage positions.
						if (this.dialog_.result_ != -1) {
							return this.Pop(1);
						}
						this.dialog_.car_.UpdateEquipDurabilityRecord();
						System.Collections.Generic.List<game.Car> list = (System.Collections.Generic.List<game.Car>)this.object_;
						for (int i = list.Count - 1; i >= 0; i--) {
							if (!this.apdat_.garage_.Contains(list[i])) {
								list.RemoveAt(i);
							}
						}
						this.list1_ = new int[list.Count];
						for (int j = 0; j < list.Count; j++) {
							this.list1_[j] = this.apdat_.garage_.IndexOf(list[j]);
							if (list[j] == this.dialog_.car_) {
								this.page_ = j;
							}
						}
						this.object_ = null;
					} else if (this.dialog_.type_ == 82) {
						if (this.dialog_.result_ != -1) {
							return this.Pop(1);
						}
					} else if (this.dialog_.dialogId_ == 104) {
						if (this.dialog_.result_ == 0) {
							// Skipping work on a car in state 4 removes it from this list. An
							// empty list closes the form.
							bool analyzing = car.state_ == 4;
							this.GroupWorkDecideSkip(this.apdat_.groups_[this.apdat_.GetWorkCarGroup(car)]);
							if (analyzing) {
								this.list1_ = this.RemoveGarageList(this.list1_, this.page_);
								// Example: with 3 cars on page 2, removing one leaves 2, and the
								// page is clamped to 1.
								this.page_ = main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
								if (this.list1_.Length == 0) {
									return this.Pop();
								}
							}
							return true;
						}
					} else if (this.dialog_.dialogId_ == 109) {
						if (this.dialog_.result_ == 0) {
							int groupIndex = -1;
							// Only cars in state 4 or 6 are looked up for a working group to
							// cancel.
							if (car.state_ == 4 || car.state_ == 6) {
								groupIndex = this.apdat_.GetWorkCarGroup(car);
							}
							if (groupIndex != -1) {
								this.GroupWorkDecideCancel(this.apdat_.groups_[groupIndex]);
							}
							return true;
						}
					} else if (this.dialog_.result_ == 0) {
						// Dialog 100 is the sale confirmation. It adds the price to the report and
						// to money, strips the parts, fires event 146, removes the car from the
						// garage and shrinks list1_ to match.
						if (this.dialog_.dialogId_ == 100) {
							int salePrice = car.GetSalePrice();
							this.apdat_.AddReport(0, 5, salePrice);
							this.apdat_.AddMoney(salePrice, true);
							car.RemoveAllParts();
							this.apdat_.ExecEvent(146, MyFormBase.LT(car.name_) + "\t" + MyFormBase.YEN((long)salePrice), null);
							this.apdat_.RemoveGarageCar(this.list1_[this.page_]);
							this.list1_ = this.RemoveGarageList(this.list1_, this.page_);
							this.page_ = main.AppData.ClampMax(this.page_, this.list1_.Length - 1);
							if (this.list1_.Length == 0) {
								return this.Pop();
							}
							return true;
						} else {
							if (this.dialog_.dialogId_ == 102) {
								return true;
							}
							// Dialog 105 is the repair confirmation. A state 5 car costs medals
							// and any other car costs points. Durability is then restored to spec
							// 0, the state is reset to 0 and the game is saved.
							if (this.dialog_.dialogId_ == 105) {
								if (car.state_ == 5) {
									this.apdat_.SubMedal(car.GetRepairCoin(), 16, 4, new int[0]);
								} else {
									this.apdat_.SubPoint(car.GetRepairPoint());
								}
								car.durability_ = car.GetSpeck(0, true, true);
								car.ChangeState(0);
								car.UpdateEquipDurabilityRecord();
								this.apdat_.AutoSave();
								this.apdat_.ExecEvent(309, car.name_, null);
								return true;
							}
							// Other accepted dialogs without their own branch, such as 106, only
							// pop.
							return this.Pop();
						}
					}
				}
				finally {
					if (this.dialog_ == shownDialog) {
						this.dialog_ = null;
					}
				}
			}
			// Changing the page resets value1_.
			int prevPage = this.page_;
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			} else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (prevPage != this.page_) {
				this.value1_ = 0;
			}
			car = this.apdat_.garage_[this.list1_[this.page_]];
			// In picker mode, command slot 0 becomes 7 when the viewed car is already the slot's
			// car_, which pops -99 to clear it, and 5 otherwise, which pops the garage index.
			// Entries flagged 128 always get 5.
			if (this.type_ == 51) {
				if (this.entry_.Check(128L)) {
					this.commands_[0] = 5;
				} else if (this.car_ == car) {
					this.commands_[0] = 7;
				} else {
					this.commands_[0] = 5;
				}
			}
			// A swipe item is enabled only when GetCommandInfo returns a positive value for this
			// car and command.
			game.ui.SwipeBox.SwipeItem[] items = this.swipeBox_.GetItems();
			for (int k = 0; k < items.Length; k++) {
				bool commandInfo;
				items[k].Enable = (this.GetCommandInfo(car, this.commands_[items[k].Index], out commandInfo) > 0);
			}
			// The finally block runs CancelDecide on every path, including early returns, so one
			// swipe decision triggers at most one command.
			if (this.swipeBox_.GetDecide() != -1) {
				try {
					int decide = this.swipeBox_.GetDecide();
					if (items[decide].Enable) {
						int command = this.commands_[decide];
						if (command == 0) {
							this.dialog_ = new SubForm(105);
							this.dialog_.car_ = car;
							return this.Push(this.dialog_);
						}
						if (command == 1) {
							// The balance is checked before the confirmation is shown. A shortfall
							// shows a message with the needed amount instead.
							if (car.state_ == 5) {
								int repairCoin = car.GetRepairCoin();
								if (!this.apdat_.CheckMedal(repairCoin)) {
									return this.Push(MyFormBase.LT("GPメダルが足りません"), 2, repairCoin);
								}
								this.dialog_ = MakeDialog(MyFormBase.LT("<ico=0><12><0>GP消費して修理しますか？", (long)repairCoin), MyFormBase.LT("はい\tいいえ"));
							} else {
								int repairPoint = car.GetRepairPoint();
								if (!this.apdat_.CheckPoint(repairPoint)) {
									return this.Push(MyFormBase.LT("<pic=pt>研究データが不足しています"), 1, repairPoint);
								}
								this.dialog_ = MakeDialog(MyFormBase.LT("<pic=pt><0>pt.消費して修理しますか？", (long)repairPoint), MyFormBase.LT("はい\tいいえ"));
							}
							this.dialog_.dialogId_ = 105;
							return this.Push(this.dialog_);
						}
						if (command == 2) {
							// The shown cars are saved in object_ so that the type 79 result
							// handler can rebuild list1_ after garage changes.
							System.Collections.Generic.List<game.Car> cars = new System.Collections.Generic.List<game.Car>();
							for (int l = 0; l < this.list1_.Length; l++) {
								cars.Add(this.apdat_.garage_[this.list1_[l]]);
							}
							this.object_ = cars;
							this.dialog_ = new SubForm(79);
							this.dialog_.car_ = car;
							return this.Push(this.dialog_);
						}
						if (command == 3) {
							this.apdat_.ClearTouchGuide(18);
							// Kit storage is capped at 500, checked before the group picker opens.
							// The first time, event 350 fires, and event 353 fires afterwards.
							if (this.store_.kits_.Count >= 500) {
								return this.Push(MyFormBase.LT("ｷｯﾄはこれ以上保管出来ません"));
							}
							if (!this.apdat_.CheckAlreadyEvent(350)) {
								this.apdat_.ExecEvent(350, MyFormBase.LT(car.name_), null);
							} else {
								this.apdat_.ExecEvent(353, MyFormBase.LT(car.name_), null);
							}
							this.dialog_ = new SubForm(131);
							this.dialog_.car_ = car;
							return this.Push(this.dialog_);
						} else if (command == 4) {
							this.dialog_ = MakeDialog(MyFormBase.LT("<0>を分解して\nキットに戻します", new object[]
							{
								MyFormBase.LT(car.name_)
							}), "はい\tいいえ");
							this.dialog_.dialogId_ = 106;
							return this.Push(this.dialog_);
						} else if (command == 5) {
							return this.Pop(this.list1_[this.page_]);
						} else if (command == 8) {
							// Locked cars and cars for which IsFameEntry() is true cannot be sold.
							// The confirmation text differs depending on whether any parts are
							// equipped.
							if (car.lock_ || car.IsFameEntry()) {
								return true;
							}
							int partsNum = 0;
							for (int m = 0; m < car.parts_.Length; m++) {
								if (car.parts_[m] != null) {
									partsNum++;
								}
							}
							if (partsNum > 0) {
								this.dialog_ = MakeDialog(MyFormBase.LT("パーツを倉庫に戻して、\n<1>で売却します\n<co=255,0,0>※データから削除されます</co>", new object[]
								{
									MyFormBase.LT(car.name_) + "\t" + MyFormBase.YEN((long)car.GetSalePrice())
								}), "はい\tいいえ");
							} else {
								this.dialog_ = MakeDialog(MyFormBase.LT("<0>を<1>で\n売却します\n<co=255,0,0>※データから削除されます</co>", new object[]
								{
									MyFormBase.LT(car.name_) + "\t" + MyFormBase.YEN((long)car.GetSalePrice())
								}), "はい\tいいえ");
							}
							this.dialog_.dialogId_ = 100;
							return this.Push(this.dialog_);
						} else if (command == 7) {
							return this.Pop(-99);
						}
					}
				}
				finally {
					this.swipeBox_.CancelDecide();
				}
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER2) && car != null) {
				// Renaming uses the same callback rules as the team name: null keeps the old name,
				// and a banned word shows a dialog.
				new panel.MainPanel(MyFormBase.LT("マシンの名前"), car.name_).Show(this.canvas_, delegate (string name) {
					if (name != null) {
						data.StreamingData streamingData = data.StreamingData.GetInstance();
						if (streamingData.CheckIfHaveBanWord(name)) {
							FormManager.GetInstance().Push(MakeDialog("不可使用禁用词，请重试"));
							return;
						}
						car.name_ = name;
					}
				});
				return true;
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
				// SELECT acts only on a car held by a group's work. value3_ 0 asks to skip the
				// work and 1 asks to cancel it.
				int workCarGroup = this.apdat_.GetWorkCarGroup(car);
				if (workCarGroup != -1) {
					game.Group workGroup = this.apdat_.groups_[workCarGroup];
					if (this.value3_ == 0) {
						return this.GroupWorkSelectSkip(workGroup);
					}
					if (this.value3_ == 1) {
						return this.GroupWorkSelectCancel(workGroup);
					}
				}
			} else {
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER1)) {
					// The parts dialog opens for slot select2_ unless that slot is empty and no
					// part can be fitted there.
					game.Parts parts = car.parts_[this.select2_];
					if (parts == null && !car.IsPartsChangePossible(this.select2_)) {
						game.ui.Toast.Add(MyFormBase.LT("その箇所に装備出来るパーツを持っていません"));
						return true;
					}
					this.dialog_ = new SubForm(82);
					this.dialog_.car_ = car;
					this.dialog_.parts_ = parts;
					this.dialog_.arg1_ = this.select2_;
					return this.Push(this.dialog_);
				}
				if (this.apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// Two options are chosen with LEFT and RIGHT. Option 0 submits sysSave_.lngs[0] through
		/// ThreadStart(11), but only when it is positive. Option 1 opens RankForm with argument 1.
		/// </summary>
		private bool TYPE_CLEARPOINT_Update() {
			this.frame_++;
			int itemNum = 2;
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
				this.select_ = (this.select_ - 1 + itemNum) % itemNum;
			} else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
				this.select_ = (this.select_ + 1 + itemNum) % itemNum;
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
				if (this.select_ == 0) {
					if (this.apdat_.sysSave_.lngs[0] <= 0L) {
						return this.Push(MyFormBase.LT("0Pは登録できません。"));
					}
					this.ThreadStart(11, null);
				} else {
					RankForm rankForm = new RankForm();
					rankForm.arg_ = new object[]
					{
						new java.lang.JInteger(1)
					};
					return this.Push(rankForm);
				}
			} else if (this.apdat_.IsPushSoftLabel(3)) {
				return this.Pop();
			}
			return true;
		}

		/// <summary>
		/// value1_ counts down one step per call. A starting value of 3 pops on the third call, and
		/// a value of 0 or less pops on the first call.
		/// </summary>
		private bool TYPE_WAIT_Update() {
			this.value1_--;
			if (this.value1_ <= 0) {
				return this.Pop();
			}
			return true;
		}

		private bool TYPE_NEWS_Update() {
			this.frame_ = (this.frame_ + 1) % 20;
			bool close = false;
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
				this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
				this.page_ = (this.page_ + 1 + this.pagesNum_) % this.pagesNum_;
			}
			// SELECT advances the page, and moving past the last page closes the view. With
			// DEBUG_CMD, holding key state 64 advances the page every call.
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT) || (bririlin.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))) {
				this.page_++;
				if (this.page_ >= this.pagesNum_) {
					close = true;
				}
			}
			if (this.apdat_.IsPushSoftLabel(3)) {
				close = true;
			}
			if (close) {
				// Save counter 126 increases whether the view is closed by paging past the end or
				// by the back label.
				this.apdat_.save_.ints[126]++;
				return this.Pop();
			}
			return true;
		}

		/// <summary>
		/// list1_ holds group indices, and page_ picks one with LEFT and RIGHT.
		/// </summary>
		private bool TYPE_RACE_GROUP_Update() {
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT)) {
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			} else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT)) {
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			game.Group group = this.apdat_.groups_[this.list1_[this.page_]];
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT)) {
				if (group.GetMemberNum() == 0) {
					return this.Push(MakeDialog(MyFormBase.LT("メンバーがいません")));
				}
				// result_ is set to the group index only on a valid pick. A group with no members
				// shows a message, and backing out pops without setting result_.
				this.result_ = this.list1_[this.page_];
				return this.Pop();
			} else if (this.apdat_.IsPushSoftLabel(3)) {
				return this.Pop();
			}
			return true;
		}
	}
}
