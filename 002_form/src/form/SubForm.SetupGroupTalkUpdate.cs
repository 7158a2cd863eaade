/*
 * Per-frame update handlers for several SubForm screen types, each returning true to keep running
 * or the result of Push, Pop or a form-manager call. Most follow one order: if a child form kept
 * in dialog_ has come back, read its type_, dialogId_ or result_ and clear dialog_; then poll
 * canvas keys and soft labels; then push a new form, pop, or stay. The shared fields page_,
 * frame_, select_, list1_, qlist1_ to qlist3_ and carSetup_ mean different things per screen, so
 * each must be read under the meaning of the form's own type_. Save int 8, written by the member
 * menu after a layoff, is read by the talk handler as its fallback speaker.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.util;

using java.lang;
using bririlin.common.cfg;

using java.util;
using data;
using game;
using main;
using form;
using system.friend.ui;
namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
		/// <summary>
		/// Drives the setup screen, where pages 0 to 3 stop one reel each and page 4 shows the
		/// result. carSetup_ slots used here are [1] the current eased value, [5] the tick within
		/// the running ease (0 means idle), [6] and [7] the ease start and end, [8] the ease
		/// length, [3] the total tick count and [9] a snapshot of [1] taken on the result page.
		/// </summary>
		private bool TYPE_SETUP_Update()
		{
            
			data.Character character = this.human_.driver_;
			// [2] mirrors [4] each tick, [0] drops by [2] and [10] drops by [11], so [11] acts as
			// a rate that chases [2] whenever [0] falls more than 40 below [10].
			this.carSetup_[2] = this.carSetup_[4];
			this.carSetup_[0] -= this.carSetup_[2];
			this.carSetup_[10] -= this.carSetup_[11];
			this.carSetup_[3]++;
			if (this.page_ == 4 && this.frame_ >= 20)
			{
				// From tick 20 of the result page, [11] is scaled each tick by TYPE_GIFT percent
				// instead of chasing [2].
				this.carSetup_[11] = this.carSetup_[11] * TYPE_GIFT / 100;
			}
			else if (this.carSetup_[0] - this.carSetup_[10] < -40 && this.carSetup_[11] < this.carSetup_[2])
			{
				// Closes half the remaining gap per tick, with ClampMin keeping the step at least
				// 1: with [2]=10 and [11]=3, [11] goes 3, 6, 8, 9, 10.
				this.carSetup_[11] += AppData.ClampMin((this.carSetup_[2] - this.carSetup_[11]) / 2, 1);
			}
			if (this.carSetup_[5] > 0)
			{
				// The ease length splits into two halves: the first eases from [6] to the midpoint
				// num2, the second from num2 to [7]. With [6]=0, [7]=20 and [8]=15, num=7 and
				// num2=10, so ticks 1 to 6 cover 0 to 10 and ticks 7 to 15 cover 10 to 20.
				int num = this.carSetup_[8] / 2;
				int num2 = this.carSetup_[6] + (this.carSetup_[7] - this.carSetup_[6]) / 2;
				if (this.carSetup_[5] < num)
				{
					this.carSetup_[1] = Graph.Easing(this.carSetup_[6], num2, num, this.carSetup_[5], -80);
				}
				else if (this.carSetup_[5] >= num)
				{
					this.carSetup_[1] = Graph.Easing(num2, this.carSetup_[7], this.carSetup_[8] - num, this.carSetup_[5] - num, TYPE_COMPOSE_EXECUTE);
				}
				this.carSetup_[5]++;
				// Once the tick passes the length, [5]=0 ends the ease and lets the idle branch
				// start another.
				if (this.carSetup_[5] > this.carSetup_[8])
				{
					this.carSetup_[5] = 0;
				}
			}
			else if (this.carSetup_[3] > 10 && main.Util.Random(20) == 0)
			{
				// When idle and past the first 10 ticks, a 1-in-20 roll per tick starts a new ease
				// toward Random(50) minus 25. The loop redraws until that target is at least 10
				// away from the current [1], so every move is visible.
				int num3;
				while (true)
				{
					num3 = main.Util.Random(50) - 25;
					if (System.Math.Abs(num3 - this.carSetup_[1]) >= 10)
					{
						break;
					}
				}
				this.carSetup_[6] = this.carSetup_[1];
				this.carSetup_[7] = num3;
				this.carSetup_[5] = 1;
				// The length grows with the distance: going from 3 to -15 takes 5 + 18/2 = 14
				// ticks.
				this.carSetup_[8] = 5 + System.Math.Abs(this.carSetup_[7] - this.carSetup_[6]) / 2;
			}
			this.frame_++;
			// This is the number of ticks a page lasts before it advances on its own; page 0 waits
			// TYPE_OFFER ticks longer.
			int num4 = 10;
			if (this.page_ == 0)
			{
				num4 += TYPE_OFFER;
			}
			if (this.page_ < 4 && this.frame_ > num4)
			{
				// Auto-advance asks the current reel to stop (state 1); pages beyond the reel
				// count have no reel to stop.
				if (this.page_ < this.qlist3_.Length)
				{
					this.qlist3_[this.page_][1] = 1;
				}
				bool flag = true;
				// qlist3_[i] is {phase, state}: state 0 spins, 1 waits to place its target, 2
				// scrolls the placed target in, and 3 has stopped. Page 3 holds until no reel is
				// in state 0 or 1.
				if (this.page_ == 3)
				{
					for (int i = 0; i < this.qlist3_.Length; i++)
					{
						if (this.qlist3_[i][1] <= 1)
						{
							flag = false;
						}
					}
				}
				if (flag)
				{
					this.page_++;
					this.frame_ = 0;
				}
			}
			// The aura branch below sets frame_ to 13, so this runs on the second tick after it.
			// It adds the rolled bonus list5_ to each target and to both ends of that reel's
			// filler range qlist1_[k], so the filler values shift along with the target.
			if (character.useAuraType_ == 2 && this.page_ == 0 && this.frame_ == 15)
			{
				for (int k = 0; k < this.list1_.Length; k++)
				{
					int[] array = this.list1_;
					int num6 = k;
					array[num6] += this.list5_[k];
					int[] array2 = this.qlist1_[k];
					int num7 = 0;
					array2[num7] += this.list5_[k];
					int[] array3 = this.qlist1_[k];
					int num8 = 1;
					array3[num8] += this.list5_[k];
				}
			}
			// The aura key counts only while an aura level is set and the result is not near: any
			// page below 3, or page 3 within its first 10 ticks. It sends every reel back to state
			// 0 and restarts from page 0.
			if (character.auraLevel_ != -1 && (this.page_ < 3 || (this.page_ == 3 && this.frame_ < 10)) && base.canvas_.CheckKeyPulse(33554432))
			{
				apdat_.PlaySe(TYPE_RESEARCH_GROUP);
                AppData.Vibrator((long)50);
				this.page_ = 0;
				this.frame_ = 13;
				character.UseAura(2);
				for (int l = 0; l < this.qlist3_.Length; l++)
				{
					this.qlist3_[l][1] = 0;
				}
				int[] array4 = this.carSetup_;
				int num9 = 4;
				// [4] rises by 5 per use, and [2] follows it from the next tick.
				array4[num9] += 5;
				data.EntryData entryData = apdat_.entryData_[apdat_.save_.ints[24]];
				data.Character driver_ = this.human_.driver_;
				game.Car car_ = this.human_.car_;
				int[] array5 = new int[]
				{
					0,
					1,
					2
				};
				// num10 is the aura's total bonus. The array6 row for the aura level gives one
				// percentage per slot, and each share lands in a random empty slot of array7:
				// num10=40 with percentages 100 and 25 gives 40 and 10 in shuffled positions.
				int num10 = data.Character.AURAPARAM[(int)driver_.useAuraLevel_][4];
				int[][] array6 = new int[][]
				{
					new int[]
					{
						100,
						TYPE_SALE_CAR,
						25
					},
					new int[]
					{
						100,
						TYPE_OFFER,
						30
					},
					new int[]
					{
						100,
						TYPE_SPONSOR_PAY,
						35
					},
					new int[]
					{
						100,
						TYPE_TUNEUPD_MACHINE,
						TYPE_TRAINING
					},
					new int[]
					{
						100,
						TYPE_DUMMY5,
						TYPE_RESEARCH_GROUP
					}
				};
				int[] array7 = new int[this.list1_.Length];
				for (int m = 0; m < array7.Length; m++)
				{
					int num11;
					// Redraws until it finds a slot that is still 0; a slot that was given 0 stays
					// free for a later draw.
					for (num11 = main.Util.Random(array7.Length); array7[num11] != 0; num11 = main.Util.Random(array7.Length))
					{
					}
					array7[num11] = num10 * array6[(int)driver_.useAuraLevel_][m] / 100;
				}
				for (int n = 0; n < this.list1_.Length; n++)
				{
					this.list5_[n] = array7[n];
				}
				// DecideSetupSpeck runs first, and the drive bonuses 1 to 3 are then rewritten
				// from the list1_ it leaves plus the new bonus. The max rapid and the preliminary
				// time are recomputed so the shown result matches the new roll.
				this.DecideSetupSpeck();
				car_.driveBonus_[1] = this.list1_[0] + this.list5_[0];
				car_.driveBonus_[2] = this.list1_[1] + this.list5_[1];
				car_.driveBonus_[3] = this.list1_[2] + this.list5_[2];
				this.human_.baseMaxRapid_ = this.human_.GetMaxRapid(false);
				this.result_ = apdat_.circuitData_[(int)this.arg1_].GetPreliminary(entryData, 0, car_, true, this.human_);
				this.result_ = this.RevisePreliminaryTime(entryData, this.result_);
				for (int num12 = 0; num12 < this.list4_.Length; num12++)
				{
					this.list4_[num12] = 0;
				}
			}
			// On pages 0 to 2, the confirm key requests the current reel's stop and advances at
			// once, without waiting for the tick threshold.
			if (this.page_ < 3 && base.canvas_.CheckKeyPulse(1048576))
			{
				this.qlist3_[this.page_][1] = 1;
				this.page_++;
				this.frame_ = 0;
			}
			for (int num13 = 0; num13 < this.qlist2_.Length; num13++)
			{
				// Reel speed eases from 0 to 50 phase units per tick over the first 20 ticks of
				// [3]; one symbol scrolls each time the phase reaches 100.
				int period = Graph.Easing(0, 50, 20, this.carSetup_[3], 0);
				if (this.qlist3_[num13][1] < 3)
				{
					int[] array8 = this.qlist3_[num13];
					int num14 = 0;
					array8[num14] += period;
					if (this.qlist3_[num13][0] >= 100)
					{
						// The overflow is kept so no speed is lost; the visible symbols then shift
						// left and a free slot (-1) opens at the end.
						this.qlist3_[num13][0] %= 100;
						for (int num15 = 0; num15 < this.qlist2_[num13].Length - 1; num15++)
						{
							this.qlist2_[num13][num15] = this.qlist2_[num13][num15 + 1];
						}
						this.qlist2_[num13][this.qlist2_[num13].Length - 1] = -1;
						// A reel in state 2 stops once its placed target has scrolled into slot 1.
						if (this.qlist3_[num13][1] == 2 && this.qlist2_[num13][1] == this.list1_[num13])
						{
							this.qlist3_[num13][0] = 0;
							this.qlist3_[num13][1] = 3;
							apdat_.PlaySe(TYPE_RACE_MACHINE);
						}
					}
					for (int num16 = 0; num16 < this.qlist2_[num13].Length; num16++)
					{
						if (this.qlist2_[num13][num16] == -1)
						{
							// Free slots are filled here: a reel asked to stop gets its target and
							// moves to state 2, and every other reel gets a random filler.
							if (this.qlist3_[num13][1] == 1)
							{
								this.qlist2_[num13][num16] = this.list1_[num13];
								this.qlist3_[num13][1] = 2;
							}
							else
							{
								int num17 = this.qlist1_[num13][0];
								int num18 = this.qlist1_[num13][1] - this.qlist1_[num13][0];
								// If the range is under 5, fillers are drawn from target-2 plus
								// Random(3). Otherwise the range is widened downward by a fifth of
								// itself, at least 10, capped by num17 so the low end stops at 0.
								// For qlist1_=[30,80], num19=10, so fillers are 20 plus
								// Random(60).
								if (num18 < 5)
								{
									num17 = this.list1_[num13] - 2 + main.Util.Random(3);
									num18 = 5;
								}
								else
								{
									int num19 = AppData.ClampMin(num18 / 5, 10);
									if (num17 < num19)
									{
										num19 = num17;
									}
									num17 -= num19;
									num18 += num19;
								}
								int num20 = num17 + main.Util.Random(num18);
								// A filler below half the target is raised by half the target:
								// with target 60, a 25 becomes 55.
								if (num20 < this.list1_[num13] / 2)
								{
									num20 += this.list1_[num13] / 2;
								}
								this.qlist2_[num13][num16] = num20;
							}
						}
					}
				}
			}
			// On tick 20 of the result page, the aura type is cleared, [1] is saved to [9] and [4]
			// is scaled by a mode-dependent percentage. Mode 0 uses 100 and leaves [4] unchanged;
			// mode 3 and any unlisted mode use 200.
			if (this.page_ == 4 && this.frame_ == 20)
			{
				character.useAuraType_ = -1;
				this.carSetup_[9] = this.carSetup_[1];
				int num21 = 200;
                if (this.mode_ == 0)
                {
                    num21 = 100;
                }
                else if (this.mode_ == 1)
                {
                    num21 = TYPE_RIVALRACE_RESULT;
                }
                else if (this.mode_ == 2)
                {
                    num21 = TYPE_LT_001;
                }
                else if (this.mode_ == 3)
                {
                    num21 = 200;
                }
				this.carSetup_[4] = this.carSetup_[4] * num21 / 100;
			}
			// When leaving the result, each save int from TYPE_LEVELUP onward keeps the highest
			// list1_ value seen for its index. The driver is then sent back to section 1 before
			// the form pops.
			if (this.page_ == 4 && this.frame_ > 20 && base.canvas_.CheckKeyPulse(1048576))
			{
                for (int o = 0; o < list1_.Length; o++)
                {
                    if (apdat_.save_.ints[TYPE_LEVELUP + o] < list1_[o]) {
                        apdat_.save_.ints[TYPE_LEVELUP + o] = list1_[o];
                    }
                }
                this.human_.ResetCornerSpeed();
                this.human_.SetTargetSection(1);
				return base.Pop();
			}
			return true;
		}
		/// <summary>
		/// On the group screen, row 0 of the selection is a header with action buttons. Rows 1 and
		/// up are the entries of list1_: the driver id (or -1), each mechanic, then -2 if more
		/// mechanics fit. scrollValue_ records which of the two areas holds the cursor.
		/// </summary>
		private bool TYPE_GROUPINFO_Update()
		{
			game.Group group = apdat_.groups_[this.value1_];
			if (this.dialog_ != null)
			{
				// A training or repair dialog that returns result 0 closes this screen too; the
				// skip and cancel confirmations (ids 104 and 109) act on the current group.
				if (this.dialog_.type_ == TYPE_TRAINING)
				{
					if (this.dialog_.result_ == 0)
					{
						return base.Pop();
					}
				}
				else if (this.dialog_.type_ == TYPE_REPAIR_CAR)
				{
					if (this.dialog_.result_ == 0)
					{
						return base.Pop();
					}
				}
				else if (this.dialog_.dialogId_ == 104)
				{
					if (this.dialog_.result_ == 0)
					{
						this.GroupWorkDecideSkip(group);
					}
				}
				else if (this.dialog_.dialogId_ == 109)
				{
					if (this.dialog_.result_ == 0)
					{
						this.GroupWorkDecideCancel(group);
					}
				}
				else
				{
					// Any other returning child may have changed membership, so list1_ is rebuilt
					// exactly as on a group change below and select_ is clamped to the last row,
					// list1_.Length.
					Vector vector = new Vector();
					if (group.driver_ == -1)
					{
						vector.AddElement(new java.lang.JInteger(-1));
					}
					else
					{
						vector.AddElement(new java.lang.JInteger(group.driver_));
					}
					for (int i = 0; i < group.mechanic_.Size(); i++)
					{
						vector.AddElement(group.mechanic_.ElementAt(i));
					}
					if (group.mechanic_.Size() < apdat_.GetMechanicMax())
					{
						vector.AddElement(new java.lang.JInteger(-2));
					}
					this.list1_ = apdat_.IntegerVectorToIntAry(vector);
					this.select_ = AppData.ClampMax(this.select_, 1 + this.list1_.Length - 1);
				}
				this.dialog_ = null;
			}
			// The row count includes the header. A group with a driver, two mechanics and room for
			// more has a list1_ of 4 and num 5, so pressing up from row 0 wraps to row 4.
			int num = 1 + this.list1_.Length;
			this.frame_++;
			bool flag = false;
			if (base.canvas_.CheckKeyRepeat(131072))
			{
				this.select_ = (this.select_ - 1 + num) % num;
				flag = true;
			}
			else if (base.canvas_.CheckKeyRepeat(524288))
			{
				this.select_ = (this.select_ + 1 + num) % num;
				flag = true;
			}
			if (flag)
			{
				if (this.select_ == 0)
				{
					this.scrollValue_ = 0;
				}
				else
				{
					this.scrollValue_ = 1;
				}
			}
			int num2;
			int num3;
			// Left and right cycle a different index per type: the group itself for
			// TYPE_GROUPINFO, page_ over list1_ for type 50, and page_ over all groups otherwise.
			if (this.type_ == TYPE_GROUPINFO)
			{
				num2 = apdat_.groups_.Length;
				num3 = this.value1_;
			}
			else if (this.type_ == 50)
			{
				num2 = this.list1_.Length;
				num3 = this.page_;
			}
			else
			{
				num2 = apdat_.groups_.Length;
				num3 = this.page_;
			}
			if (base.canvas_.CheckKeyRepeat(65536))
			{
				num3 = (num3 - 1 + num2) % num2;
			}
			if (base.canvas_.CheckKeyRepeat(262144))
			{
				num3 = (num3 + 1 + num2) % num2;
			}
			if (this.type_ == TYPE_GROUPINFO)
			{
				// Switching group rebuilds list1_ and puts the cursor on the first member row.
				if (this.value1_ != num3)
				{
					this.value1_ = num3;
					group = apdat_.groups_[this.value1_];
					Vector vector2 = new Vector();
					if (group.driver_ == -1)
					{
						vector2.AddElement(new java.lang.JInteger(-1));
					}
					else
					{
						vector2.AddElement(new java.lang.JInteger(group.driver_));
					}
					for (int j = 0; j < group.mechanic_.Size(); j++)
					{
						vector2.AddElement(group.mechanic_.ElementAt(j));
					}
					if (group.mechanic_.Size() < apdat_.GetMechanicMax())
					{
						vector2.AddElement(new java.lang.JInteger(-2));
					}
					this.list1_ = apdat_.IntegerVectorToIntAry(vector2);
					this.select_ = 1;
				}
			}
			else
			{
				this.page_ = num3;
			}
			if (this.scrollValue_ == 0)
			{
				if (base.canvas_.CheckKeyPulse(1048576))
				{
					// On the header row, while the group's mecWork_ is 2, 4, 6 or 7 the two
					// buttons mean skip and cancel. Otherwise they mean training and repair, and
					// each is blocked with a message dialog when its precondition fails.
					if (group.mecWork_ == 2 || group.mecWork_ == 4 || group.mecWork_ == 6 || group.mecWork_ == 7)
					{
						if (this.value3_ == 0)
						{
							return this.GroupWorkSelectSkip(group);
						}
						if (this.value3_ == 1)
						{
							return this.GroupWorkSelectCancel(group);
						}
					}
					else
					{
						if (this.value3_ == 0)
						{
							if (group.driver_ == -1)
							{
								return base.Push(MakeDialog(MyFormBase.LT("訓練可能なメンバーがいません")));
							}
							// Training starts with the first member, and value1_ passes the group
							// id to the child.
							this.dialog_ = new SubForm(TYPE_TRAINING);
							this.dialog_.chara_ = group.GetMembers()[0];
							this.dialog_.value1_ = group.id_;
							return base.Push(this.dialog_);
						}
						else if (this.value3_ == 1)
						{
							if (group.GetMemberNum() == 0)
							{
								return base.Push(MakeDialog(MyFormBase.LT("所属している人がいません")));
							}
							if (apdat_.GetRepairCars() == 0)
							{
								return base.Push(MakeDialog(MyFormBase.LT("修理可能な車がありません")));
							}
							if (group.CheckWorkOccupy())
							{
								return base.Push(MakeDialog(MyFormBase.LT("他の作業を行っています")));
							}
							this.dialog_ = new SubForm(TYPE_REPAIR_CAR);
							this.dialog_.arg1_ = group.id_;
							return base.Push(this.dialog_);
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
                else if (base.canvas_.CheckKeyPulse(33554432))
				{
					// select3_ picks the slot: 0 is the driver and n is mechanic n-1. A filled
					// slot opens the member view of this group's members, positioned on that
					// person. An empty one opens the offer list for a driver (arg1_ 1) or a
					// mechanic (arg1_ 2).
					int num4 = -1;
					if (this.select3_ == 0)
					{
						num4 = group.driver_;
					}
					else if (this.select3_ - 1 < group.mechanic_.Size())
					{
						num4 = ((JInteger)group.mechanic_.ElementAt(this.select3_ - 1)).IntValue();
					}
					if (num4 != -1)
					{
						System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
						if (group.driver_ != -1)
						{
							list.Add(group.driver_);
						}
						for (int k = 0; k < group.mechanic_.Size(); k++)
						{
							int num5 = ((JInteger)group.mechanic_.ElementAt(k)).IntValue();
							if (num5 != -1)
							{
								list.Add(num5);
							}
						}
						SubForm subForm = new SubForm(TYPE_MEMBER);
						subForm.list1_ = list.ToArray();
						for (int l = 0; l < subForm.list1_.Length; l++)
						{
							if (subForm.list1_[l] == num4)
							{
								subForm.page_ = l;
								break;
							}
						}
						return base.Push(subForm);
					}
					this.dialog_ = new SubForm(TYPE_OFFERLIST);
					this.dialog_.value1_ = this.value1_;
					if (this.select3_ == 0)
					{
						this.dialog_.arg1_ = 1;
					}
					else
					{
						this.dialog_.arg1_ = 2;
					}
					this.dialog_.arg3_ = 1;
					return base.Push(this.dialog_);
				}
			}
			else
			{
				if (base.canvas_.CheckKeyPulse(1048576))
				{
					// On a member row, select_ is 1-based over list1_. The -1 and -2 placeholders
					// open the offer list for a driver or a mechanic; a real id opens the member
					// view over the non-negative entries, starting on that id.
					int num6 = this.select_ - 1;
					int num7 = this.list1_[num6];
					if (num7 == -1 || num7 == -2)
					{
						this.dialog_ = new SubForm(TYPE_OFFERLIST);
						this.dialog_.value1_ = this.value1_;
						if (num7 == -1)
						{
							this.dialog_.arg1_ = 1;
						}
						else
						{
							this.dialog_.arg1_ = 2;
						}
						this.dialog_.arg3_ = 1;
						return base.Push(this.dialog_);
					}
					Vector vector3 = new Vector();
					for (int n = 0; n < this.list1_.Length; n++)
					{
						if (this.list1_[n] >= 0)
						{
							vector3.AddElement(new java.lang.JInteger(this.list1_[n]));
						}
					}
					SubForm subForm2 = new SubForm(TYPE_MEMBER);
					subForm2.list1_ = apdat_.IntegerVectorToIntAry(vector3);
					for (int num8 = 0; num8 < subForm2.list1_.Length; num8++)
					{
						if (subForm2.list1_[num8] == num7)
						{
							subForm2.page_ = num8;
						}
					}
					return base.Push(subForm2);
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
			}
			return true;
		}
		/// <summary>
		/// A pick-a-person screen over list1_, paged with left and right. With chara_ null, a
		/// confirmed person is laid off and dropped from the list, and the form pops once none
		/// remain. With chara_ set, the confirmed pick is returned in result_ and the form pops.
		/// </summary>
		private bool TYPE_LAYOFF_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
					if (this.chara_ == null)
					{
						int num = this.list1_[this.page_];
						this.Layoff(apdat_.characters_[num]);
						// Every copy of the laid-off id is removed and page_ is clamped to the new
						// last index; removing index 2 of 3 leaves page_ at 1.
						Vector vector = new Vector();
						for (int i = 0; i < this.list1_.Length; i++)
						{
							if (this.list1_[i] != num)
							{
								vector.AddElement(new java.lang.JInteger(this.list1_[i]));
							}
						}
						this.list1_ = apdat_.IntegerVectorToIntAry(vector);
						this.page_ = AppData.ClampMax(this.page_, this.list1_.Length - 1);
						if (this.list1_.Length == 0)
						{
							return base.Pop();
						}
					}
					else
					{
						this.result_ = this.list1_[this.page_];
						return base.Pop();
					}
				}
				this.dialog_ = null;
			}
			if (base.canvas_.CheckKeyRepeat(65536))
			{
				this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
			}
			else if (base.canvas_.CheckKeyRepeat(262144))
			{
				this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			if (base.canvas_.CheckKeyPulse(1048576))
			{
				data.Character character = apdat_.characters_[this.list1_[this.page_]];
				game.Group group = apdat_.groups_[character.GetGroup()];
				// With arg1_ 0, the only member of a busy group cannot be let go. Instead of a
				// confirmation, an event is fired with the person's name and the current work's
				// label, separated by a tab.
				if (group.GetMemberNum() == 1 && group.CheckWorkOccupy() && this.arg1_ == 0)
				{
					string text = string.Empty;
					if (group.mecWork_ == 1)
					{
						text = MyFormBase.LT("マシンの開発");
					}
					else if (group.mecWork_ == 2)
					{
						text = MyFormBase.LT("研究");
					}
					else if (group.mecWork_ == 4)
					{
						text = MyFormBase.LT("車種の改良");
					}
					else if (group.mecWork_ == 5)
					{
						text = MyFormBase.LT("パーツの改良");
					}
					else if (group.mecWork_ == 6)
					{
						text = MyFormBase.LT("マシンの解析");
					}
					else if (group.mecWork_ == 7)
					{
						text = MyFormBase.LT("進化");
					}
					apdat_.ExecEvent(264, character.name_ + "\t" + text, null);
				}
				else
				{
					// The yes/no answer is read at the top of a later frame through dialog_.
					this.dialog_ = MakeDialog(MyFormBase.LT("<0>さんを\n解雇しますか", new string[]
					{
						character.name_
					}), BUTTONSTR_HAI_IIE, 1);
					return base.Push(this.dialog_);
				}
			}
			else
			{
				if (apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
				if (base.canvas_.CheckKeyPulse(33554432))
				{
					SubForm subForm = new SubForm(TYPE_SKILL_INFO);
					subForm.chara_ = apdat_.characters_[this.list1_[this.page_]];
					return base.Push(subForm);
				}
			}
			return true;
		}

		/// <summary>
		/// Plays the events in eventIds_, taking input only once frame_ reaches 17; the debug key
		/// jumps straight there. Each confirm loads the next event, and running past the end or a
		/// failing SetEvent pops the form.
		/// </summary>
		private bool TYPE_EVENT_Update()
		{
			if (Config.DEBUG_CMD && base.canvas_.CheckKeyState(64))
			{
				this.frame_ = 17;
			}
			if (this.frame_ >= 17)
			{
				apdat_.resCom_.seb[4].Frame();
                if (base.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && base.canvas_.CheckKeyState(64)))
				{
					this.page_++;
					if (this.page_ < this.eventIds_.Length)
					{
						try
						{
							this.SetEvent(this.page_);
							return true;
						}
						catch (System.Exception ex)
						{
							// The failure is logged only when Config.PRINT is on; the form closes
							// either way.
							if (Config.PRINT)
							{
                                Log.Info(ex);
							}
							return base.Pop();
						}
					}
					return base.Pop();
				}
			}
			return true;
		}
		/// <summary>
		/// A two-step car development picker: mode_ 0 chooses from dataTable_[0] and mode_ 1 from
		/// dataTable_[1], with list1_[mode_] holding each step's index. Two swipe boxes are swapped
		/// through object_ when the step changes. switch1_ marks the first frame of a step so its
		/// guide event fires before any input is read.
		/// </summary>
		private bool TYPE_CREATE_CAR_Update()
		{
			game.CarKit kit = this.dataTable_[0].List[this.list1_[0]].Get<game.CarKit>();
			data.CarData carData = this.dataTable_[0].List[this.list1_[0]].Get<data.CarData>();
			data.DriveData drive = this.dataTable_[1].List[this.list1_[1]].Get<data.DriveData>();
			if (this.dialog_ != null)
			{
				// If the development group or designer dialog returns anything but -1, its group_
				// is stored and the form pops with 0. A cancel also pops when the screen was
				// opened with arg1_ 1 in step 0.
				if (this.dialog_.type_ == TYPE_DEVCAR_GROUP || this.dialog_.type_ == TYPE_DESIGNER_SELECT)
				{
					if (this.dialog_.result_ != -1)
					{
						this.group_ = this.dialog_.group_;
						if (!apdat_.CheckAlreadyEvent(198))
						{
							apdat_.ExecEvent(198, null, null);
						}
						return base.Pop(0);
					}
					if (this.arg1_ == 1 && this.mode_ == 0)
					{
						return base.Pop();
					}
				}
				this.dialog_ = null;
			}
			System.Collections.Generic.List<game.DataPack> list = this.dataTable_[this.mode_].List;
			int num = -1;
			// With arg1_ 1, step 0 is decided at once (num 0), using the index already in
			// list1_[0].
			if (this.mode_ == 0 && arg1_ == 1)
			{
				num = 0;
			}
			else if (switch1_ == false)
			{
				// num keeps the decided index before CancelDecide clears it, so each decide is
				// acted on once. A plain selection or a key repeat only moves list1_[mode_].
				num = this.swipeBox_.GetDecide();
				if (this.swipeBox_.GetDecide() != -1)
				{
					this.list1_[this.mode_] = this.swipeBox_.GetDecide();
					this.swipeBox_.CancelDecide();
				}
				else if (this.swipeBox_.GetSelect() != -1)
				{
					this.list1_[this.mode_] = this.swipeBox_.GetSelect();
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.list1_[this.mode_] = (this.list1_[this.mode_] - 1 + list.Count) % list.Count;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.list1_[this.mode_] = (this.list1_[this.mode_] + 1 + list.Count) % list.Count;
				}
			}
			bool flag = false;
			if (this.mode_ == 0)
			{
				if (switch1_)
				{
					switch1_ = false;
					if (!apdat_.CheckAlreadyEvent(195) && !apdat_.CheckAlreadyEvent(209))
					{
						if (dataTable_[0].List.Count == 1)
						{
                            apdat_.ExecEvent(195, MyFormBase.LT(dataTable_[0].List[list1_[0]].GetName()), null);
						}
						else
						{
							apdat_.ExecEvent(209, null, null);
						}
					}
                    else
                    {
                        apdat_.ExecEvent(TYPE_SKILL_INFO, null, null);
                    }
				}
				else if (num != -1)
				{
					// The kit's cost alone (drive id -1) must be affordable to continue; with a
					// single drive option, step 1 is skipped.
					long developCarCost = apdat_.GetDevelopCarCost(this.dataTable_[0].List[this.list1_[0]], -1);
					if (!apdat_.CheckMoney(developCarCost))
					{
                        return Push(MyFormBase.LT("お金が足りません"), 0, developCarCost);
					}
					if (dataTable_[1].List.Count == 1)
					{
						flag = true;
					}
					else
					{
						swipeBox_.ResetMarker();
						// Swaps the boxes and enters step 1. Because mode_ is tested again right
						// below, step 1's guide events fire in this same frame.
						game.ui.SwipeBox swipeBox = (game.ui.SwipeBox)object_;
						object_ = swipeBox_;
						swipeBox_ = swipeBox;
						this.mode_ = 1;
						switch1_ = true;
						this.swipeBox_.SetSelect(this.list1_[this.mode_]);
						this.swipeBox_.SetMarker(this.list1_[this.mode_]);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
			}
			if (this.mode_ == 1)
			{
				if (switch1_)
				{
					switch1_ = false;
					if (!apdat_.CheckAlreadyEvent(196))
					{
						apdat_.ExecEvent(196, null, null);
					}
					else if (dataTable_[0].List[list1_[0]].Get<data.CarData>().devcnt_ == 0)
					{
                        apdat_.ExecEvent(270, MyFormBase.LT(dataTable_[0].List[list1_[0]].GetName()), null);
					}
					else
					{
						apdat_.ExecEvent(TYPE_PARTS_INFO, null, null);
					}
				}
				else if (num != -1)
				{
					// Step 1 checks the cost again, this time with the chosen drive id.
					long developCarCost2 = apdat_.GetDevelopCarCost(this.dataTable_[0].List[this.list1_[0]], this.dataTable_[1].List[this.list1_[1]].Get<data.DriveData>().id_);
					if (!apdat_.CheckMoney(developCarCost2))
					{
                        return Push(MyFormBase.LT("お金が足りません"), 0, developCarCost2);
					}
					flag = true;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// Backing out of step 1 returns to step 0 with its own box and marker. When
					// arg1_ 1 skipped step 0, the form pops instead.
					if (this.arg1_ == 1)
					{
						return base.Pop();
					}
					swipeBox_.ResetMarker();
					game.ui.SwipeBox swipeBox2 = (game.ui.SwipeBox)this.object_;
					this.object_ = swipeBox_;
					this.swipeBox_ = swipeBox2;
					this.mode_ = 0;
					swipeBox_.SetSelect(list1_[mode_]);
					swipeBox_.SetMarker(list1_[mode_]);
				}
			}
			if (flag)
			{
				if (!apdat_.CheckAlreadyEvent(197))
				{
					apdat_.ExecEvent(197, null, null);
				}
				else
				{
                    apdat_.ExecEvent(TYPE_MODELCAR_INFO, MyFormBase.LT(dataTable_[0].List[list1_[0]].GetName()), null);
				}
				if (!apdat_.CheckAlreadyEvent(271))
				{
					// A one-time event names the first group's main talk character, if it has one.
					int mainTalkChara = apdat_.groups_[0].GetMainTalkChara();
					if (mainTalkChara != -1)
					{
                        apdat_.ExecEvent(271, MyFormBase.LT(apdat_.characters_[mainTalkChara].name_), null);
					}
				}
                // The chosen kit, car data, drive and data pack go to the group picker, whose
                // answer is handled at the top of a later frame.
                this.dialog_ = new SubForm(TYPE_DEVCAR_GROUP);
                this.dialog_.kit_ = kit;
                this.dialog_.carData_ = carData;
                this.dialog_.drive_ = drive;
                this.dialog_.data_ = this.dataTable_[0].List[this.list1_[0]];
                return base.Push(this.dialog_);
			}
			if (apdat_.IsPushSoftLabel(26))
			{
				// Soft label 26 toggles value1_ between 0 and 1.
				this.value1_ = (this.value1_ + 1) % 2;
			}
			return true;
		}
		/// <summary>
		/// Confirm either finishes the current line with Flush or, once the line is done, shows the
		/// next entry of textAry_. After the last line, the talk chains to
		/// AppData.talks_[nextIndex_], or pops when nextIndex_ is -1.
		/// </summary>
		private bool TYPE_TALK_Update()
		{
			data.Character character = apdat_.characters_[this.humanCharaIndex_];
			this.textLay_.Frame();
			apdat_.resCom_.seb[4].Frame();
            if (base.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && base.canvas_.CheckKeyState(64)))
			{
				if (this.textLay_.IsEnd())
				{
					this.textIdx_++;
					if (this.textIdx_ < this.textAry_.Length)
					{
						this.textLay_.SetText(this.textAry_[this.textIdx_]);
					}
					else
					{
                        if (nextIndex_ == -1)
                        {
                            return base.Pop();
                        }
                        string text = AppData.talks_[this.nextIndex_];
                        
                        if (this.talkArg_ != null)
                        {
                            text = apdat_.Replace(text, this.talkArg_);
                        }
                        // Each talk entry is tab-separated: speaker index, next index, then the
                        // lines. The fields 3, -1, A, B joined by tabs show speaker 3 saying A and
                        // then B, then pop.
                        string[] array = StringUtil.Split(text, "\t");
                        int num = JInteger.ParseInt(array[0]);
                        int num2 = 0;
                        // A speaker of -1 falls back to save int 8, which the member menu sets to
                        // a laid-off person's index, and then to 0 if that is also -1.
                        if (num == -1)
                        {
                            num = apdat_.save_.ints[8];
                        }
                        if (num == -1)
                        {
                            num = 0;
                            num2 = 0;
                        }
                        character = apdat_.characters_[num];
                        this.humanCharaIndex_ = num;
                        this.nextIndex_ = JInteger.ParseInt(array[1]);
                        this.textAry_ = new string[array.Length - 2];
                        java.lang.JSystem.Arraycopy(array, 2, this.textAry_, 0, array.Length - 2);
                        this.textIdx_ = 0;
                        this.textLay_.SetText(this.textAry_[this.textIdx_]);
                    }
				}
				else
				{
					this.textLay_.Flush();
				}
			}
			return true;
		}
        #region SaveMenu

        /// <summary>
        /// Item 6 pops with result_ 0, while items 7 and 8 set result_ to 1 or 2 and ask for
        /// confirmation. A yes (result 0) pops with that result_ kept; any other answer just closes
        /// the dialog.
        /// </summary>
        private bool TYPE_SAVE_MENU_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
					return base.Pop();
				}
				this.dialog_ = null;
			}
			int[] array = this.FrameMenu();
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				if (num == 6)
				{
					this.result_ = 0;
					return base.Pop();
				}
				if (num == 7)
				{
					this.result_ = 1;
					this.dialog_ = MakeDialog(MyFormBase.LT("今のセーブデータに\n上書きされます"), BUTTONSTR_HAI_IIE, 1);
					return base.Push(this.dialog_);
				}
				if (num == 8)
				{
					this.result_ = 2;
					this.dialog_ = MakeDialog(MyFormBase.LT("今のセーブデータは\n消えてしまいます"), BUTTONSTR_HAI_IIE, 1);
					return base.Push(this.dialog_);
				}
			}
			return true;
		}
        #endregion
        /// <summary>
        /// Four pages are cycled with left and right, and a page change resets the cursor and
        /// scroll. Page 1 is a grid of car ids in qlist1_ (-1 for empty), addressed by selects_ as
        /// {row, column}.
        /// </summary>
        private bool TYPE_TEAMINFO_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.type_ == TYPE_MODELCAR_INFO)
				{
					// Back from the car viewer, the cursor follows the car the viewer ended on:
					// its id is found in the grid and the scroll moves to that row.
					int num = this.dialog_.list1_[this.dialog_.page_];
					for (int i = 0; i < this.qlist1_.Length; i++)
					{
						for (int j = 0; j < this.qlist1_[i].Length; j++)
						{
							if (num == this.qlist1_[i][j])
							{
								this.selects_[0] = i;
								this.selects_[1] = j;
								this.select_ = i;
								break;
							}
						}
					}
					this.ScrollUpdate(this.qlist1_.Length, 3);
				}
				this.dialog_ = null;
			}
			int num2 = 4;
			if (base.canvas_.CheckKeyRepeat(65536))
			{
				this.page_ = (this.page_ - 1 + num2) % num2;
			}
			if (base.canvas_.CheckKeyRepeat(262144))
			{
				this.page_ = (this.page_ + 1 + num2) % num2;
			}
			if (this.oldPage_ != this.page_)
			{
				this.oldPage_ = this.page_;
				this.select_ = 0;
				this.scrollValue_ = 0;
			}
			if (this.page_ == 0)
			{
			}
			else if (this.page_ == 1)
			{
				if (base.canvas_.CheckKeyPulse(1048576))
				{
					int num3 = this.qlist1_[this.selects_[0]][this.selects_[1]];
					if (num3 != -1 && apdat_.carData_[num3].acquired_)
					{
						// The viewer receives only acquired cars, flattened row by row, and starts
						// on the chosen one: with acquired ids 4, 7 and 9 and 7 chosen, page_ is
						// 1.
						System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
						int num4 = -1;
						for (int k = 0; k < this.qlist1_.Length; k++)
						{
							for (int l = 0; l < this.qlist1_[k].Length; l++)
							{
								if (this.qlist1_[k][l] != -1)
								{
									data.CarData carData = apdat_.carData_[this.qlist1_[k][l]];
									if (carData.acquired_)
									{
										list.Add(carData.id_);
										if (num3 == carData.id_)
										{
											num4 = list.Count - 1;
										}
									}
								}
							}
						}
						this.dialog_ = new SubForm(TYPE_MODELCAR_INFO);
						this.dialog_.list1_ = list.ToArray();
						this.dialog_.page_ = num4;
						return base.Push(this.dialog_);
					}
				}
			}
			else if (this.page_ == 2)
			{
				this.ScrollControl(this.list2_.Length, 7);
			}
			else if (this.page_ == 3)
			{
				this.ScrollControl(this.ary2_.Size(), 7);
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return base.Pop();
			}
			return true;
		}
		/// <summary>
		/// Any menu pick closes all menu forms.
		/// </summary>
		private bool TYPE_TALENT_MENU_Update()
		{
			int[] array = this.FrameMenu();
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		/// <summary>
		/// As with the talent menu, any pick closes all menu forms.
		/// </summary>
		private bool TYPE_MACINE_MENU_Update()
		{
			int[] array = this.FrameMenu();
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		/// <summary>
		/// A returning confirmation always closes the form. On yes, character value1_ leaves its
		/// group if it has one, and its index goes to save int 8, which the talk handler reads when
		/// an entry's speaker is -1. The event TYPE_LICENSE then fires and that group's room
		/// objects are reset.
		/// </summary>
		private bool TYPE_MEMBER_MENU_Update()
		{
            
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
					int group = apdat_.characters_[this.value1_].GetGroup();
					if (group != -1)
					{
						apdat_.groups_[group].Layoff(apdat_.characters_[this.value1_]);
						apdat_.save_.ints[8] = this.value1_;
						apdat_.ExecEvent(TYPE_LICENSE, null, null);
						apdat_.ResetRoomObjects(group);
					}
					this.result_ = 0;
				}
				return base.Pop();
			}
			int[] array = this.FrameMenu();
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		/// <summary>
		/// A yes on a dialog whose dialogId_ is TYPE_DESIGNER_SELECT opens the site page. Any other
		/// dialog answered yes, such as item 5's quit dialog, calls DoGameOver and removes all
		/// forms. After most menu items, the return value comes from RemoveAllMenuForms.
		/// </summary>
		private bool TYPE_SYSTEM_MENU_Update()
		{
			if (this.dialog_ != null)
			{
				if (this.dialog_.result_ == 0)
				{
                    if (dialog_.dialogId_ == TYPE_DESIGNER_SELECT)
                    {
                        dialog_ = null;
                        Canvas.OpenBrowser(Config.URL_SITE);
                    }
                    else {
					TalkingDataGA.DoGameOver();
					base.formMan_.RemoveAllForms(); return true;
                    }
				}
				this.dialog_ = null;
			}
			int[] array = this.FrameMenu();
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				if (num == 1)
				{
					base.Push(new SubForm(11));
				}
				else if (num == 2)
				{
					base.Push(new SubForm(9));
				}
				else if (num == 3)
				{
					Main.GetInstance().OpenImg(OpenUGUIType.GameExplain);
				}
				else
				{
					if (num == 5)
					{
						// When GameDefines.B_NeedCallSDKQuit is set, the SDK's own quit call
						// replaces the confirmation dialog.
						if (GameDefines.B_NeedCallSDKQuit)
						{
							TalkingDataGA.DoSDKCallQuit();
							return true;
						}
						this.dialog_ = MakeDialog(MyFormBase.LT("ゲームを終了します"), BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
					else if (num == 30)
					{
						base.Push(FriendData.GetInstance().GetCurrentForm());
					}
					else if (num == 33)
					{
						base.Push(new SpForm());
					}
					else if (num == 34)
					{
						Canvas.OpenBrowser("https://social.example/studio");
						apdat_.SaveGame(false, true);
					}
					else if (num == 9)
					{
						// Item 9 returns straight to the title form without going through
						// RemoveAllMenuForms.
						return this.formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
					}
				}
				return apdat_.RemoveAllMenuForms();
			}
			// Soft label 11 opens the site page and leaves the menu open.
			if (apdat_.IsPushSoftLabel(11))
			{
				Canvas.OpenBrowser(Config.URL_SITE);
				return true;
			}
			return true;
		}
	}
}
