/*
 * Per-frame input handlers for several SubForm modes: research and laboratory picks, tuning lists,
 * circuit and sponsor pages, member lists, item use on a character, and an activity image viewer.
 * Each handler reads keys from canvas_, moves page_ or select_ with wrap-around, and then pushes a
 * child SubForm, pushes a message, or pops itself, often setting result_ first. A child kept in
 * dialog_ is checked on later calls: its result_ is read, acted on, and dialog_ is cleared before
 * normal input runs again. The handlers share the list and cursor fields (list1_ to list4_,
 * qlist1_, page_, select_) and act on game state through apdat_.
 */
using main;
using system.billing.ui;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		
		/// <summary>
		/// Lets the user page through apdat_.groups_ and pick one. type_ decides what a pick does:
		/// return the index, open a designer select, ask to confirm an evolution, or return the
		/// index for tune-up and analysis. At the top, a finished child either ends this form or is
		/// dropped. When it is dropped, input is still handled in the same frame.
		/// </summary>
		private bool TYPE_RESEARCH_GROUP_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.type_ == SubForm.TYPE_EVOLUTION_GROUP)
				{
					if (this.dialog_.result_ == 0)
					{
						return this.Pop(this.page_);
					}
				}
				else if (this.dialog_.type_ == SubForm.TYPE_DESIGNER_SELECT)
				{
					if (this.dialog_.result_ != -1)
					{
						return this.Pop(0);
					}
				}
				else if (this.dialog_.result_ == 0)
				{
					this.result_ = this.page_;
					return this.Pop();
				}
				this.dialog_ = null;
			}
			// value is read before page_ moves below. If left/right and select land in the same
			// frame, the member and work checks use the earlier group, while result_ takes the new
			// page_.
			game.Group value = this.apdat_.groups_[this.page_];
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
			{
				// Adding Length keeps the left operand of % non-negative, because C# % keeps the
				// sign of the dividend. With 3 groups, page 0 and left gives (0-1+3)%3 = 2.
				this.page_ = (this.page_ - 1 + this.apdat_.groups_.Length) % this.apdat_.groups_.Length;
			}
			else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
			{
				this.page_ = (this.page_ + 1 + this.apdat_.groups_.Length) % this.apdat_.groups_.Length;
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				if (value.GetMemberNum() == 0)
				{
					return this.Push(MakeDialog(MyFormBase.LT("メンバーがいません")));
				}
				// When the group's work is occupied, an event runs and no type branch is taken, so
				// the form stays open and returns true.
				if (value.CheckWorkOccupy())
				{
					this.apdat_.ExecEvent(SubForm.TYPE_OWNER_SKILL, null, null);
				}
				else
				{
					if (this.type_ == SubForm.TYPE_RESEARCH_GROUP)
					{
						this.result_ = this.page_;
						return this.Pop();
					}
					if (this.type_ == SubForm.TYPE_DEVCAR_GROUP)
					{
						// group_ is set on this form and on the child. When the designer-select
						// child finishes with any result other than -1, the branch at the top pops
						// with 0.
						this.dialog_ = new SubForm(SubForm.TYPE_DESIGNER_SELECT);
						this.dialog_.carData_ = this.carData_;
						this.dialog_.kit_ = this.kit_;
						this.dialog_.group_ = (this.group_ = this.apdat_.groups_[this.page_]);
						this.dialog_.data_ = this.data_;
						this.dialog_.drive_ = this.drive_;
						return this.Push(this.dialog_);
					}
					if (this.type_ == SubForm.TYPE_EVOLUTION_GROUP)
					{
						// The evolution case at the top answers a dialog result_ of 0 by popping
						// with page_.
						return this.Push(MyFormBase.LT("進化を開始しますか？\n※<0>は消費されます", ((game.DataPack)this.@object_).GetName()), MyFormBase.LT("はい\tいいえ"));
					}
					if (this.type_ == SubForm.TYPE_TUNEUP_GROUP)
					{
						this.result_ = this.page_;
						return this.Pop();
					}
					if (this.type_ == SubForm.TYPE_ANALYSIS_GROUP)
					{
						this.result_ = this.page_;
						return this.Pop();
					}
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Scrollable list over list1_ with 6 rows. Select opens a TYPE_TUNE_MACHINE child that
		/// gets the whole list, starting at select_. A child result of -1 closes this form with
		/// result 0. Any other result keeps the list open. Soft label 3 closes it with -99. An
		/// empty list ignores select.
		/// </summary>
		private bool TYPE_TUNE_MACHINE_LIST_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == -1)
				{
					this.result_ = 0;
					return this.Pop();
				}
				// Re-aligns the scroll window around select_ after the child returns. dialog_ is
				// then cleared and this frame's input is skipped.
				this.ScrollUpdate(this.list1_.Length, 6, this.select_);
				this.dialog_ = null;
				return true;
			}
			this.ScrollControl(this.list1_.Length, 6);
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				if (this.list1_.Length > 0)
				{
					this.dialog_ = new SubForm(SubForm.TYPE_TUNE_MACHINE);
					this.dialog_.list1_ = this.list1_;
					this.dialog_.page_ = this.select_;
					this.dialog_.value1_ = this.value1_;
					return this.Push(this.dialog_);
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				this.result_ = -99;
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Tabbed variant. qlist1_ holds one id array per tab (page_), list3_ holds the cursor row
		/// for each tab, and list4_ holds the scroll offset for each tab. The child SubForm(35)
		/// gets the current tab's ids and returns an id, not a row.
		/// </summary>
		private bool TYPE_TUNE_PARTS_LIST_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == -1)
				{
					this.result_ = 0;
					return this.Pop();
				}
				int result_ = this.dialog_.result_;
				// Turns the returned id back into a row. Example: tab ids {12, 7, 30} and a result
				// of 30 set list3_[page_] = 2. If the id is not in the tab, dialog_ is cleared and
				// normal input runs this frame.
				for (int i = 0; i < this.qlist1_[this.page_].Length; i++)
				{
					if (this.qlist1_[this.page_][i] == result_)
					{
						this.list3_[this.page_] = i;
						this.ScrollUpdate(this.qlist1_[this.page_].Length, 6, this.list3_[this.page_]);
						this.dialog_ = null;
						return true;
					}
				}
				this.dialog_ = null;
			}
			// This ScrollControl overload returns the moved cursor, which is written back into the
			// tab's own slot.
			this.list3_[this.page_] = this.ScrollControl(this.qlist1_[this.page_].Length, 6, this.list3_[this.page_]);
			// The old tab index is kept so the scroll offsets can be swapped if the tab changes
			// below.
			int page_ = this.page_;
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
			{
				this.page_ = (this.page_ - 1 + this.qlist1_.Length) % this.qlist1_.Length;
			}
			else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
			{
				this.page_ = (this.page_ + 1 + this.qlist1_.Length) % this.qlist1_.Length;
			}
			// On a tab change, the outgoing tab keeps its offset and the incoming tab's offset is
			// restored. Example: tab 0 scrolled to 4 and right pressed gives list4_[0] = 4, and
			// scrollValue_ becomes list4_[1].
			if (this.page_ != page_)
			{
				this.list4_[page_] = this.scrollValue_;
				this.scrollValue_ = this.list4_[this.page_];
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				if (this.qlist1_[this.page_].Length > 0)
				{
					this.dialog_ = new SubForm(35);
					this.dialog_.list1_ = this.qlist1_[this.page_];
					this.dialog_.page_ = this.list3_[this.page_];
					this.dialog_.value1_ = this.value1_;
					return this.Push(this.dialog_);
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				this.result_ = -99;
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Research item list. list1_ holds itemData_ indices, and a -1 entry is a special row.
		/// Picking an item checks research points, runs an event, and pushes a TYPE_RESEARCH_GROUP
		/// picker. That picker's result_ is a groups_ index. The research itself is only committed
		/// when it returns.
		/// </summary>
		private bool TYPE_LABORATORY_Update()
		{
			if (this.dialog_ != null)
			{
				// Any result other than -1 is the chosen group index (the picker stores page_ into
				// result_). A result of -1 clears dialog_, and list input resumes.
				if (this.dialog_.result_ != -1)
				{
					int result_ = this.dialog_.result_;
					game.Group group = this.apdat_.groups_[result_];
					data.ItemData itemData = this.apdat_.itemData_[this.list1_[this.select_]];
					itemData.ChangeState(2);
					// Slot 8 of save_.ints gets the group's main talk character before either
					// event call. The sponsor contract path writes a character into the same slot
					// before its event.
					this.apdat_.save_.ints[8] = group.GetMainTalkChara();
					// Event 334 runs only while it has not yet occurred. After that, later
					// research runs the other event id.
					if (!this.apdat_.CheckAlreadyEvent(334))
					{
						this.apdat_.ExecEvent(334, MyFormBase.LT(itemData.name_), null);
					}
					else
					{
						this.apdat_.ExecEvent(SubForm.TYPE_BUILD_UPGRADE, MyFormBase.LT(itemData.name_), null);
					}
					// Starts mechanic work 2 on the group, records the item and its cost,
					// subtracts devPoint_ from research points, resets the item's researchData_,
					// and refreshes that group's room objects.
					group.SetMechanicWork(2, 0, true);
					group.mecResearchItem_ = itemData.id_;
					group.mecCostPoint_ = itemData.devPoint_;
					this.apdat_.SubResearch(itemData.devPoint_);
					itemData.researchData_ = 0;
					this.apdat_.ResetRoomObjects(result_);
					// A positive list2_[i] marks itemData_[i] for clearing its new_ flag when this
					// form closes. The cancel path below does the same.
					for (int i = 0; i < this.list2_.Length; i++)
					{
						if (this.list2_[i] > 0)
						{
							this.apdat_.itemData_[i].new_ = false;
						}
					}
					return this.Pop();
				}
				this.dialog_ = null;
			}
			// Four visible rows.
			this.ScrollControl(this.list1_.Length, 4);
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				// The -1 row pushes SubForm(36) and then pops this form. No item is looked up for
				// it.
				if (this.list1_[this.select_] == -1)
				{
					this.Push(new SubForm(36));
					return this.Pop();
				}
				data.ItemData itemData2 = this.apdat_.itemData_[this.list1_[this.select_]];
				if (!this.apdat_.CheckPoint(itemData2.devPoint_))
				{
					// Not enough points shows a message that carries the item's devPoint_ cost,
					// and no picker opens.
					return this.Push(MyFormBase.LT("<pic=pt>研究データが不足しています"), 1, itemData2.devPoint_);
				}
				this.apdat_.ExecEvent(SubForm.TYPE_EVOLUTION, MyFormBase.LT(itemData2.name_), null);
				this.dialog_ = new SubForm(SubForm.TYPE_RESEARCH_GROUP);
				this.dialog_.itemData_ = itemData2;
				return this.Push(this.dialog_);
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				for (int j = 0; j < this.list2_.Length; j++)
				{
					if (this.list2_[j] > 0)
					{
						this.apdat_.itemData_[j].new_ = false;
					}
				}
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Paging is active only while ltCheck_ is set. oldPage_ makes the circuit reload once per
		/// page change: it sets circuit_ and writes its id into entry_.circuits_[0][0]. Select or
		/// soft label 3 closes the form.
		/// </summary>
		private bool TYPE_CIRCUIT_INFO_Update()
		{
			if (this.ltCheck_)
			{
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
				{
					this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
				{
					this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				if (this.oldPage_ != this.page_)
				{
					this.circuit_ = this.apdat_.circuitData_[this.list1_[this.page_]];
					this.entry_.circuits_[0][0] = this.circuit_.id_;
					this.oldPage_ = this.page_;
				}
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT) || this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Pages through sponsors; list1_ holds sponsorData_ indices. Select offers to cancel the
		/// shown sponsor's contract, and a dialog result of 0 cancels it, runs an event, and pops.
		/// Any other answer clears dialog_.
		/// </summary>
		private bool TYPE_SPONSOR_INFO_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
					data.SponsorData sponsorData = this.apdat_.sponsorData_[this.list1_[this.page_]];
					this.apdat_.SponsorCancel(sponsorData);
					this.apdat_.ExecEvent(SubForm.TYPE_MEC_TRAINING_SELECT, null, null);
					return this.Pop();
				}
				this.dialog_ = null;
			}
			// Left and right are separate ifs, so both in one frame cancel out. Example: page 1 of
			// 3 goes left to 0, then right back to 1.
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
			{
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
			{
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				data.SponsorData sponsorData2 = this.apdat_.sponsorData_[this.list1_[this.page_]];
				// The prompt is skipped only when building_ has a sponsor whose cancelLock_ is
				// set. A null building_ or no sponsor lets it through.
				if (!(this.building_ != null) || this.building_.GetSponsor() == null || !this.building_.GetSponsor().cancelLock_)
				{
					this.dialog_ = MakeDialog(MyFormBase.LT("<0>との\nｽﾎﾟﾝｻｰ契約を解除します", sponsorData2.name_), "はい\tいいえ");
					return this.Push(this.dialog_);
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Contract screen. Select asks to sign with the shown sponsor, or to cancel if it is
		/// already the building's sponsor. On a result of 0, the same comparison is made again to
		/// choose between contract and cancel. building_ is dereferenced without a null test, so
		/// this mode needs it set.
		/// </summary>
		private bool TYPE_SPONSOR_CONTRACT_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
					data.SponsorData sponsorData = this.apdat_.sponsorData_[this.list1_[this.page_]];
					if (this.building_.GetSponsor() != sponsorData)
					{
						this.apdat_.SponsorContract(sponsorData, this.building_);
						this.apdat_.save_.ints[8] = sponsorData.character_;
						this.apdat_.ExecEvent(SubForm.TYPE_RACE_READY_RETRY, MyFormBase.LT(sponsorData.name_) + "\t" + MyFormBase.LT(sponsorData.post_), null);
					}
					else
					{
						this.apdat_.SponsorCancel(sponsorData);
						this.apdat_.ExecEvent(SubForm.TYPE_MEC_TRAINING_SELECT, null, null);
					}
					// The loop runs to sponsorData_.Length but indexes list2_, so list2_ must be
					// at least that long.
					for (int i = 0; i < this.apdat_.sponsorData_.Length; i++)
					{
						if (this.list2_[i] > 0)
						{
							this.apdat_.sponsorData_[i].new_ = false;
						}
					}
					// Pop(0) after either a contract or a cancellation. Soft label 3 closes
					// through plain Pop() after the same new_ clearing.
					return this.Pop(0);
				}
				this.dialog_ = null;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
			{
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
			{
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				data.SponsorData sponsorData2 = this.apdat_.sponsorData_[this.list1_[this.page_]];
				if (this.building_.GetSponsor() != sponsorData2)
				{
					return this.Push(MyFormBase.LT("<0>と\nｽﾎﾟﾝｻｰ契約を結びます", sponsorData2.name_), "はい\tいいえ");
				}
				return this.Push(MyFormBase.LT("<0>との\nｽﾎﾟﾝｻｰ契約を解除します", sponsorData2.name_), "はい\tいいえ");
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				for (int j = 0; j < this.apdat_.sponsorData_.Length; j++)
				{
					if (this.list2_[j] > 0)
					{
						this.apdat_.sponsorData_[j].new_ = false;
					}
				}
				return this.Pop();
			}
			return true;
		}

		
		/// <summary>
		/// Shared list handler. TYPE_MEC_TRAINING_MEMBER fills training slots, TYPE_OFFERLIST opens
		/// offers, and the remaining types (including TYPE_ASSIGN_CHANGE) open member details or
		/// confirm a reassignment. num is the visible row count used for scrolling.
		/// </summary>
		private bool TYPE_MEMBERLIST_Update()
		{
			int num = 7;
			if (this.dialog_ == null)
			{
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
				{
					this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				int num2 = 0;
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_UP))
				{
					num2 = -1;
				}
				else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_DOWN))
				{
					num2 = 1;
				}
				if (num2 != 0)
				{
					// Steps select_ in the pressed direction until it lands on an entry above -10,
					// at most Length steps. Example: {-10, 5, -10, 8}, cursor 1 and down skips
					// index 2 and stops at 3. If every entry is -10 or less, the cursor ends where
					// it started.
					for (int i = 0; i < this.list1_.Length; i++)
					{
						this.select_ = (this.select_ + num2 + this.list1_.Length) % this.list1_.Length;
						if (this.list1_[this.select_] > -10)
						{
							break;
						}
					}
					this.ScrollUpdate(this.list1_.Length, num);
					// After the scroll update, an offset of 1 with the cursor on row 1 is pulled
					// back to 0, so row 0 stays in view.
					if (this.scrollValue_ == 1 && this.select_ == 1)
					{
						this.scrollValue_ = 0;
					}
				}
			}
			if (this.type_ == SubForm.TYPE_MEC_TRAINING_MEMBER)
			{
				// Runs backwards so RemoveElementAt does not shift entries still to be visited.
				// Entries whose first value is -1 or 1 count [3] up and are removed once it
				// reaches [4]. The {100, ...} entries added below do not match and are left alone.
				for (int j = this.ary3_.Size() - 1; j >= 0; j--)
				{
					int[] array = (int[])this.ary3_.ElementAt(j);
					if (array[0] == -1 || array[0] == 1)
					{
						int num3 = j;
						array[3]++;
						if (array[3] >= array[4])
						{
							this.ary3_.RemoveElementAt(num3);
						}
					}
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
				{
					if (this.select2_ == 0)
					{
						// Only non-negative entries can be added; negative rows do nothing on
						// select.
						int num4 = this.list1_[this.select_];
						if (num4 >= 0)
						{
							// Uses the first free (-1) slot in list2_. If none is free, the last
							// slot is overwritten. Example: {3, -1, -1} fills slot 1, and {3, 4,
							// 5} replaces slot 2.
							int num5 = this.list2_.Length - 1;
							for (int k = 0; k < this.list2_.Length; k++)
							{
								if (this.list2_[k] == -1)
								{
									num5 = k;
									break;
								}
							}
							this.list2_[num5] = this.list1_[this.select_];
							this.apdat_.PlaySe(SubForm.TYPE_TUNEUP_GROUP);
							// Records {100, slot, row, 1} in ary3_ for the slot just filled.
							this.ary3_.Add(new int[]
							{
								100,
								num5,
								this.select_,
								1
							});
							return true;
						}
					}
					else
					{
						// Cost is the building's training cost times the number of filled slots.
						// Example: 2 slots at 300 gives 600. Money is checked before the zero
						// test, and a cost of 0 shows a prompt to register instead of closing.
						int num6 = 0;
						for (int l = 0; l < this.list2_.Length; l++)
						{
							if (this.list2_[l] != -1)
							{
								num6 += this.building_.GetTrainingCost();
							}
						}
						if (!this.apdat_.CheckMoney(num6))
						{
							return this.Push(MyFormBase.LT("お金が足りません"), 0, num6);
						}
						if (num6 == 0)
						{
							return this.Push(MyFormBase.LT("メカニックをタッチして\n登録しましょう"));
						}
						// Pop(1) reports a confirmed training with at least one slot filled.
						return this.Pop(1);
					}
				}
				else
				{
					if (this.apdat_.IsPushSoftLabel(3))
					{
						return this.Pop();
					}
					if (this.apdat_.IsPushSoftLabel(27))
					{
						// Soft label 27 empties every slot back to -1.
						Util.ArrayInit(this.list2_, -1);
						this.apdat_.PlaySe(SubForm.TYPE_DEVCAR_GROUP);
						return true;
					}
				}
			}
			else if (this.type_ == SubForm.TYPE_OFFERLIST)
			{
				// Returning from an offer child. A result of 0 clears new_ on characters marked in
				// list3_, runs event 204 if it has not run yet, and closes. Any other result
				// rebuilds list1_, keeping negative entries and characters whose GetTeamId() is
				// not 0, and drops the rest.
				if (this.dialog_ != null)
				{
					if (this.dialog_.result_ == 0)
					{
						for (int m = 0; m < this.list3_.Length; m++)
						{
							if (this.list3_[m] > 0)
							{
								this.apdat_.characters_[m].new_ = false;
							}
						}
						if (!this.apdat_.CheckAlreadyEvent(204))
						{
							this.apdat_.ExecEvent(204, null, null);
						}
						return this.Pop();
					}
					java.util.Vector vector = new java.util.Vector();
					for (int n = 0; n < this.list1_.Length; n++)
					{
						if (this.list1_[n] < 0 || this.apdat_.characters_[this.list1_[n]].GetTeamId() != 0)
						{
							vector.AddElement(new java.lang.JInteger(this.list1_[n]));
						}
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					// The cursor follows the id the child last showed. If that id was dropped, the
					// Clamp keeps select_ inside the shorter list. Example: 3 entries left and
					// select_ 5 gives 2.
					int num7 = this.dialog_.list1_[this.dialog_.page_];
					for (int num8 = 0; num8 < this.list1_.Length; num8++)
					{
						if (num7 == this.list1_[num8])
						{
							this.select_ = num8;
							break;
						}
					}
					this.select_ = AppData.Clamp(this.select_, 0, this.list1_.Length - 1);
					this.ScrollUpdate(this.list1_.Length, num);
					this.dialog_ = null;
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
				{
					// The child only gets non-negative ids. num10 is the cursor's position among
					// them, and stays 0 when the cursor sits on a negative entry. Example: {-1, 4,
					// 9} with select 2 gives array2 {4, 9} and page 1.
					java.util.Vector vector2 = new java.util.Vector();
					for (int num9 = 0; num9 < this.list1_.Length; num9++)
					{
						if (this.list1_[num9] >= 0)
						{
							vector2.AddElement(new java.lang.JInteger(this.list1_[num9]));
						}
					}
					if (vector2.Size() > 0)
					{
						int num10 = 0;
						int[] array2 = this.apdat_.IntegerVectorToIntAry(vector2);
						for (int num11 = 0; num11 < array2.Length; num11++)
						{
							if (array2[num11] == this.list1_[this.select_])
							{
								num10 = num11;
								break;
							}
						}
						this.dialog_ = new SubForm(SubForm.TYPE_OFFER);
						this.dialog_.value1_ = this.value1_;
						this.dialog_.list1_ = array2;
						// list3_ is handed over as the child's list2_. Arrays are references in
						// C#, so both forms use the same new-marker array.
						this.dialog_.list2_ = this.list3_;
						this.dialog_.page_ = num10;
						this.dialog_.arg1_ = this.arg1_;
						this.dialog_.arg3_ = this.arg3_;
						this.dialog_.group_ = this.group_;
						return this.Push(this.dialog_);
					}
				}
				else if (this.apdat_.IsPushSoftLabel(3))
				{
					for (int num12 = 0; num12 < this.list3_.Length; num12++)
					{
						if (this.list3_[num12] > 0)
						{
							this.apdat_.characters_[num12].new_ = false;
						}
					}
					if (!this.apdat_.CheckAlreadyEvent(204))
					{
						this.apdat_.ExecEvent(204, null, null);
					}
					return this.Pop();
				}
			}
			else
			{
				if (this.type_ == SubForm.TYPE_ASSIGN_CHANGE && this.dialog_ != null)
				{
					// After a member-detail child returns, the cursor moves to the member id the
					// child ended on, using 7 rows.
					if (this.dialog_.type_ == SubForm.TYPE_MEMBER)
					{
						int num13 = this.dialog_.list1_[this.dialog_.page_];
						for (int num14 = 0; num14 < this.list1_.Length; num14++)
						{
							if (this.list1_[num14] == num13)
							{
								this.select_ = num14;
								this.ScrollUpdate(this.list1_.Length, 7);
								break;
							}
						}
					}
					else if (this.dialog_.result_ == 0)
					{
						// Confirmed reassignment clears every group's driver and mechanics, then
						// rebuilds them from list2_. list2_[i] is the target group of list1_[i],
						// and -1 leaves that member out. A member passing Check(4L) becomes
						// driver, and a later one in the same group replaces an earlier one.
						// Everyone else is added as a mechanic.
						foreach (game.Group group in this.apdat_.groups_)
						{
							group.driver_ = -1;
							group.mechanic_.RemoveAllElements();
						}
						for (int num15 = 0; num15 < this.list2_.Length; num15++)
						{
							if (this.list2_[num15] != -1)
							{
								game.Group group2 = this.apdat_.groups_[this.list2_[num15]];
								data.Character character = this.apdat_.characters_[this.list1_[num15]];
								if (character.Check(4L))
								{
									group2.driver_ = character.id_;
								}
								else
								{
									group2.mechanic_.Add(new java.lang.JInteger(character.id_));
								}
							}
						}
						// Groups left without members but still holding work have that work
						// cancelled before Pop(1).
						foreach (game.Group group3 in this.apdat_.groups_)
						{
							if (group3.GetMemberNum() <= 0 && group3.mecWork_ != 0)
							{
								group3.CancelWork();
							}
						}
						return this.Pop(1);
					}
					this.dialog_ = null;
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
				{
					int num16 = this.list1_[this.select_];
					// A -1 or -2 row opens an offer list with arg1_ set to 1 or 2 and value1_
					// taken from this form's arg1_. This form pops after pushing it.
					if ((long)num16 == -1L || (long)num16 == -2L)
					{
						SubForm subForm = new SubForm(SubForm.TYPE_OFFERLIST);
						subForm.value1_ = this.arg1_;
						if ((long)num16 == -1L)
						{
							subForm.arg1_ = 1;
						}
						else
						{
							subForm.arg1_ = 2;
						}
						this.Push(subForm);
						return this.Pop();
					}
					// The detail child gets only non-negative ids, with page_ set to the picked
					// id's index. When arg2_ is 2 the child is TYPE_LAYOFF. TYPE_ASSIGN_CHANGE
					// keeps the child in dialog_ and stays open; other types push the child and
					// pop themselves.
					java.util.Vector vector3 = new java.util.Vector();
					for (int num17 = 0; num17 < this.list1_.Length; num17++)
					{
						if (this.list1_[num17] >= 0)
						{
							vector3.AddElement(new java.lang.JInteger(this.list1_[num17]));
						}
					}
					SubForm subForm2 = null;
					if (this.arg2_ == 2)
					{
						subForm2 = new SubForm(SubForm.TYPE_LAYOFF);
					}
					else
					{
						subForm2 = new SubForm(SubForm.TYPE_MEMBER);
					}
					subForm2.list1_ = this.apdat_.IntegerVectorToIntAry(vector3);
					for (int num18 = 0; num18 < subForm2.list1_.Length; num18++)
					{
						if (subForm2.list1_[num18] == num16)
						{
							subForm2.page_ = num18;
						}
					}
					if (this.type_ == SubForm.TYPE_ASSIGN_CHANGE)
					{
						this.dialog_ = subForm2;
					}
					this.Push(subForm2);
					if (this.type_ != SubForm.TYPE_ASSIGN_CHANGE)
					{
						return this.Pop();
					}
				}
				else if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
				if (this.type_ == SubForm.TYPE_ASSIGN_CHANGE)
				{
					if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER1))
					{
						// The move is rejected, with the form left open, if any group's column 0
						// is above 1 or its column 1 is above GetMechanicMax().
						int[][] groupAssignInfo = this.GetGroupAssignInfo();
						bool flag = false;
						for (int num19 = 0; num19 < groupAssignInfo.Length; num19++)
						{
							if (groupAssignInfo[num19][0] > 1)
							{
								flag = true;
							}
							if (groupAssignInfo[num19][1] > this.apdat_.GetMechanicMax())
							{
								flag = true;
							}
						}
						if (flag)
						{
							return true;
						}
						// Counts members whose planned group differs from their current one; -1
						// slots are not counted. Example: plan {0, 1, -1}, current {0, 0, 2} gives
						// 1, which asks for confirmation. A count of 0 just closes.
						int num20 = 0;
						for (int num21 = 0; num21 < this.list2_.Length; num21++)
						{
							if (this.list2_[num21] != -1)
							{
								if (this.apdat_.characters_[this.list1_[num21]].GetGroup() != this.list2_[num21])
								{
									num20++;
								}
							}
						}
						if (num20 <= 0)
						{
							return this.Pop();
						}
						return this.Push(MyFormBase.LT("人事異動を実施します"), MyFormBase.LT("はい\tいいえ"));
					}
					else if (this.apdat_.IsPushSoftLabel(24))
					{
						return this.Pop();
					}
				}
			}
			return true;
		}

		
		/// <summary>
		/// Item use on a character. In mode 0 the user pages through list1_, picking chara_
		/// (TYPE_USE_TOOL_CHARA) or itemData_ (other types, where chara_ is kept as given). Select
		/// spends one stock and builds qlist1_ as {kind, remaining, total} entries. In mode 1,
		/// after a 15-frame delay, each frame applies part of each entry until the select key
		/// closes the form.
		/// </summary>
		private bool TYPE_USE_TOOL_CHARA_Update()
		{
			if (this.mode_ == 1)
			{
				this.frame3_++;
				int num = this.frame3_ - 15;
				if (num >= 0)
				{
					// On the first frame after the delay, one of two sounds plays depending on
					// whether any effect was queued.
					if (num == 0)
					{
						if (this.qlist1_.Length > 0)
						{
							this.apdat_.PlaySe(7);
						}
						else
						{
							this.apdat_.PlaySe(SubForm.TYPE_MEMBERLIST);
						}
					}
					// switch1_ turns on once every entry's remaining value is 0, which is
					// immediately true for an empty queue. Nothing here turns it off.
					bool flag = true;
					for (int i = 0; i < this.qlist1_.Length; i++)
					{
						if (this.qlist1_[i][1] != 0)
						{
							flag = false;
						}
					}
					if (flag)
					{
						this.switch1_ = true;
					}
					for (int j = 0; j < this.qlist1_.Length; j++)
					{
						int[] array = this.qlist1_[j];
						if (array[0] == -1)
						{
							// Energy step is total/10, at least 1, and no more than what remains.
							// Example: total 45 and remaining 3 give steps of 4, then 3. remaining
							// is reduced even when energy is already at max.
							int num2 = AppData.ClampMin(array[2] / 10, 1);
							num2 = AppData.ClampMax(num2, array[1]);
							if (this.chara_.energy_ < this.chara_.GetEnergyMax())
							{
								this.chara_.energy_ = AppData.ClampMax(this.chara_.energy_ + num2, this.chara_.GetEnergyMax());
							}
							array[1] -= num2;
						}
						else if (array[0] == -2)
						{
							// Aura is applied one step every 5th frame.
							if (num % 5 == 0)
							{
								int num3 = AppData.ClampMax(array[1], 1);
								if (num3 > 0)
								{
									this.chara_.PutAura(false, -1);
								}
								array[1] -= num3;
							}
						}
						else if (array[0] == -3)
						{
							if (array[1] > 0)
							{
								// The experience step is a tenth of what remains, so it shrinks as
								// it drains. Example: 200 remaining gives 20, capped at a fifth of
								// GetNextExp(). When GetNextExp() is -1, all of it is added at
								// once, and at most one level is gained per frame.
								int num4 = AppData.ClampMin(array[1] / 10, 1);
								if (this.chara_.GetNextExp() == -1)
								{
									num4 = array[1];
								}
								else
								{
									num4 = AppData.ClampMax(num4, this.chara_.GetNextExp() / 5);
								}
								this.chara_.exp_ += num4;
								if (this.chara_.exp_ > this.chara_.GetNextExp() && this.chara_.GetNextExp() != -1)
								{
									this.chara_.exp_ -= this.chara_.GetNextExp();
									this.chara_.LevelUp();
									this.apdat_.PlaySe(7);
									this.list3_[1] = 1;
								}
								array[1] -= num4;
								// When the queue is drained and the level rose above the level
								// stored at use time, event 387 gets the level gain. Example: 5 to
								// 7 passes "\t2" after omit_. The game then autosaves and closes.
								if (array[1] <= 0 && this.list3_[0] < (int)this.chara_.level_)
								{
									this.apdat_.ExecEvent(387, this.chara_.omit_ + "\t" + ((int)this.chara_.level_ - this.list3_[0]), null);
									this.apdat_.AutoSave();
									if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA)
									{
										return this.Pop();
									}
									return this.UseAfter();
								}
							}
						}
						else if (array[0] == -4)
						{
							// Tension rises 1 every 5th frame.
							if (array[1] > 0 && num % 5 == 0)
							{
								this.chara_.TensionUp(1);
								array[1]--;
							}
						}
						else if (num % 2 == 0)
						{
							// Status kinds (entry 0 is a status index) add 1 every 2nd frame.
							int num5 = AppData.ClampMax(array[1], 1);
							this.chara_.status_[array[0]] += (short)num5;
							array[1] -= num5;
						}
					}
				}
				if (this.switch1_ && this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
				{
					// Autosave, then close: Pop for TYPE_USE_TOOL_CHARA, UseAfter for the other
					// types.
					this.apdat_.AutoSave();
					if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA)
					{
						return this.Pop();
					}
					return this.UseAfter();
				}
			}
			else
			{
				if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
				{
					this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
				{
					this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				if (this.type_ == SubForm.TYPE_USE_TOOL_CHARA)
				{
					this.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
				}
				else
				{
					this.itemData_ = this.apdat_.itemData_[this.list1_[this.page_]];
				}
				// Runs every frame, so chara_ must be set even when paging items.
				this.chara_.UpdateEnergy();
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
				{
					// No stock means select does nothing.
					if (this.itemData_.GetStock() <= 0)
					{
						return true;
					}
					this.mode_ = 1;
					this.frame3_ = 0;
					// Stock is taken before the effects are built. An item with useAfter_ set adds
					// one stock to that item.
					this.itemData_.SubStock(1);
					if (this.itemData_.useAfter_ != -1)
					{
						this.apdat_.itemData_[this.itemData_.useAfter_].AddStock(1);
					}
					int[] array2 = this.itemData_.useScript_[0];
					int num6 = array2[0];
					List<int[]> list = new List<int[]>();
					if (0 <= num6 && num6 <= 5)
					{
						int num7 = data.ItemData.USEEFF_TO_STATUS[num6];
						// Kinds 0 to 5 map to a status through USEEFF_TO_STATUS. The amount is
						// array2[1] plus Util.Random(array2[2] - array2[1] + 1).
						int num8 = array2[1] + Util.Random(array2[2] - array2[1] + 1);
						list.Add(new int[]
						{
							num7,
							num8,
							num8
						});
					}
					else if (num6 == 6)
					{
						// Percentage of max energy. Example: max 80 and 25 give 20. A result of 0
						// queues nothing.
						int num9 = this.chara_.GetEnergyMax() * array2[1] / 100;
						if (num9 > 0)
						{
							list.Add(new int[]
							{
								-1,
								num9,
								num9
							});
						}
					}
					else if (num6 == 7)
					{
						// Adds 1 aura step while auraLevel_ is below 4. At 4, 4 - 4 = 0, so
						// nothing is queued.
						int num10 = AppData.ClampMax(1, 4 - (int)this.chara_.auraLevel_);
						if (num10 > 0)
						{
							list.Add(new int[]
							{
								-2,
								num10,
								num10
							});
						}
					}
					else if (num6 == 8)
					{
						list.Add(new int[]
						{
							-3,
							array2[1],
							array2[1]
						});
						// list3_ holds the level at use time and a flag set on level-up, for the
						// completion event.
						this.list3_ = new int[2];
						this.list3_[0] = (int)this.chara_.level_;
						this.list3_[1] = 0;
					}
					else if (num6 == 9)
					{
						list.Add(new int[]
						{
							-4,
							array2[1],
							array2[1]
						});
					}
					this.qlist1_ = list.ToArray();
					// Records the six status values from before any effect is applied.
					this.list2_ = new int[6];
					for (int k = 0; k < this.list2_.Length; k++)
					{
						this.list2_[k] = (int)this.chara_.GetStatus(k);
					}
					return true;
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER1))
				{
					SubForm subForm3 = new SubForm(SubForm.TYPE_LVUP_SKILL_SELECT);
					subForm3.chara_ = this.chara_;
					return this.Push(subForm3);
				}
				if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// Pages through members. Select opens training (select_ 0, carrying the member's group) or
		/// skill select (any other select_). USER2 skips work when select3_ is 0 and cancels it
		/// when select3_ is 1; other values fall through and return true. A returning dialog with
		/// dialogId_ 104 or 109 and a result of 0 applies the matching skip or cancel to the shown
		/// member's group.
		/// </summary>
		private bool TYPE_MEMBER_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.dialogId_ == 104)
				{
					if (this.dialog_.result_ == 0)
					{
						this.GroupWorkDecideSkip(this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()]);
					}
				}
				else if (this.dialog_.dialogId_ == 109 && this.dialog_.result_ == 0)
				{
					this.GroupWorkDecideCancel(this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()]);
				}
				this.dialog_ = null;
			}
			if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_LEFT))
			{
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			}
			else if (this.canvas_.CheckKeyRepeat(bririlin.unity.ui.Canvas.KEY_RIGHT))
			{
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			data.Character character = this.apdat_.characters_[this.list1_[this.page_]];
			// Checked every frame for the shown member. Event 403 runs once, for a member passing
			// Check(4L) with contract_ of 3 or less.
			if (character.Check(4L) && !this.apdat_.CheckAlreadyEvent(403) && (int)character.contract_ <= 3)
			{
				this.apdat_.ExecEvent(403, character.name_, null);
			}
			character.UpdateEnergy();
			if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_SELECT))
			{
				if (this.select_ != 0)
				{
					SubForm subForm = new SubForm(SubForm.TYPE_LVUP_SKILL_SELECT);
					subForm.chara_ = character;
					return this.Push(subForm);
				}
				SubForm subForm2 = new SubForm(SubForm.TYPE_TRAINING);
				subForm2.chara_ = character;
				subForm2.value1_ = character.GetGroup();
				return this.Push(subForm2);
			}
			else
			{
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER1))
				{
					SubForm subForm3 = new SubForm(SubForm.TYPE_LVUP_SKILL_SELECT);
					subForm3.chara_ = this.apdat_.characters_[this.list1_[this.page_]];
					return this.Push(subForm3);
				}
				if (this.canvas_.CheckKeyPulse(bririlin.unity.ui.Canvas.KEY_USER2))
				{
					game.Group group = this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()];
					if (this.select3_ == 0)
					{
						return this.GroupWorkSelectSkip(group);
					}
					if (this.select3_ == 1)
					{
						return this.GroupWorkSelectCancel(group);
					}
				}
				else
				{
					if (this.apdat_.IsPushSoftLabel(3))
					{
						return this.Pop();
					}
					if (this.apdat_.IsPushSoftLabel(33))
					{
						SubForm subForm4 = new SubForm(SubForm.TYPE_USE_CHARA_TOOL);
						subForm4.chara_ = character;
						return this.Push(subForm4);
					}
				}
				return true;
			}
		}

		private bool TYPE_ACTIVITY_Update()
		{
			// A pending VIP flag is consumed once, and a purchase of item 1 starts only if
			// FCMisCanBuying(38) allows it.
			if (GameDefines.IsBuyVipForUGUI)
			{
				GameDefines.IsBuyVipForUGUI = false;
				if (AppData.FCMisCanBuying(38))
				{
					BillingItem item = BillingManager.GetInstance().GetItem(1);
					this.BuyBillingItem(item);
				}
			}
			// Counts every frame. A step is allowed only when the count is above 5, and it resets
			// the count, so holding a key moves at most one image every 6 frames.
			this.activity_frame++;
			if (this.canvas_.CheckKeyRepeat(65536) || this.canvas_.CheckKeyRepeat(67108864))
			{
				if (this.activity_frame > 5)
				{
					// Moving left from index 0 wraps to the last image.
					this.activity_Index = ((this.activity_Index - 1 >= 0) ? (this.activity_Index - 1) : (this.activity_Imgs.Length - 1));
					this.activity_frame = 0;
				}
			}
			else if ((this.canvas_.CheckKeyRepeat(262144) || this.canvas_.CheckKeyRepeat(134217728)) && this.activity_frame > 5)
			{
				this.activity_Index = ((this.activity_Index + 1 != this.activity_Imgs.Length) ? (this.activity_Index + 1) : 0);
				this.activity_frame = 0;
			}
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				// Both close paths drop the image arrays before popping.
				this.ImgIndexs = null;
				this.activity_Imgs = null;
				return this.Pop();
			}
			if (this.apdat_.IsPushSoftLabel(3))
			{
				this.ImgIndexs = null;
				this.activity_Imgs = null;
				return this.Pop();
			}
			return true;
		}
	}
}
