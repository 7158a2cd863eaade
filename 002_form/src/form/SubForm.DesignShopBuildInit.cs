/*
 * Sets up the working state for each SubForm screen type before that screen runs. Each Init method
 * fills shared fields such as list1_, ary1_, dataTable_, swipeBox_ and popupPanel_ from apdat_ and
 * the Store singleton, and later drawing and input code reads those fields. Several methods also
 * change the game: the design screen charges money and starts a car, and the skill level-up screen
 * queues a reserve task and autosaves. Orderings use in-place bubble passes that swap only on a
 * strict comparison, so entries with equal keys keep their original order.
 */
using data;
using game;
using game.map;
using game.ui;
using java.lang;
using java.util;
using bririlin.unity.io;
using bririlin.unity.system.lineup.ui;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using System;
using System.Collections.Generic;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Lists staff ids into list1_ in the order GetStaffs(-1) returns them, and stores the fuel
		/// maximum in value3_.
		/// </summary>
		private void TYPE_RANKUP_Init()
		{
			// Six event resource slots and a single event id of 2, then SetEvent(0) starts the
			// first entry; several screens below open with these same three steps.
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			jingle_ = 5;
			List<Character> staffs = apdat_.GetStaffs(-1);
			Vector vector = new Vector();
			for (int j = 0; j < staffs.Count; j++)
			{
				Character character = staffs[j];
				vector.AddElement(new JInteger(character.id_));
			}
			list1_ = Util.IntegerVectorToIntAry(vector);
			value3_ = apdat_.GetFuelMax();
		}

		/// <summary>
		/// ary1_ is built only when it is null, so a repeat call keeps the existing list and only
		/// recomputes page_, list1_ and the commands.
		/// </summary>
		private void TYPE_PARTS_INFO_Init()
		{
			if (ary1_ == null)
			{
				ary1_ = new Vector();
				if (parts_ != null)
				{
					// The current part goes in first, so page_ becomes 0 for it on a first build.
					ary1_.Add(parts_);
				}
				Store instance = Store.GetInstance();
				using (List<DataPack>.Enumerator enumerator = instance.stock_.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DataPack dataPack = enumerator.Current;
						if (dataPack.type_ == 1)
						{
							Parts parts = dataPack.Get<Parts>();
							// When car_ is null every stocked part (type_ 1) is listed; otherwise
							// only parts whose data type_ equals that of parts_ are listed.
							if (!(car_ != null) || parts_.GetData().type_ == parts.GetData().type_)
							{
								ary1_.Add(parts);
							}
						}
					}
				}
			}
			// page_ takes the last index holding the same reference as parts_; if none matches,
			// page_ keeps its earlier value.
			for (int i = 0; i < ary1_.Size(); i++)
			{
				Parts parts2 = (Parts)ary1_.ElementAt(i);
				if (parts2 == parts_)
				{
					page_ = i;
				}
			}
			if (parts_ != null)
			{
				list1_ = Util.ArrayCopy(parts_.GetPerformances());
			}
			// Commands are built in this order: 7 only when the part shown at page_ is on a car,
			// then 2 and 9 behind their flags, and 8 always last. For example, an unequipped part
			// with both flags set gives {2, 9, 8}.
			List<int> list = new List<int>();
			// The size check keeps ElementAt(page_) from running on an empty list.
			if (ary1_.Size() > 0 && ((Parts)ary1_.ElementAt(page_)).GetEquipCar() != null)
			{
				list.Add(7);
			}
			if (apdat_.Check(16777216))
			{
				list.Add(2);
			}
			if (apdat_.Check(262144))
			{
				list.Add(9);
			}
			list.Add(8);
			commands_ = list.ToArray();
			swipeBox_ = new SwipeBox();
			// The swipe box holds one item per command, with scrolling turned off.
			swipeBox_.Init(40, 40, commands_.Length, 2, true);
			swipeBox_.scrollEnable_ = false;
		}

		/// <summary>
		/// Besides the event setup, queues a SkillLvup reserve task carrying chara_ and skill_ and
		/// autosaves at once, so the queued task is saved when the screen opens.
		/// </summary>
		private void TYPE_LVUP_SKILL_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			list5_ = new int[10];
			ReserveTask reserveTask = new ReserveTask(ReserveTask.Type.SkillLvup, null);
			reserveTask.AddData(new DataPack[]
			{
				new DataPack(chara_),
				new DataPack(skill_)
			});
			apdat_.PushReserveTask(reserveTask);
			apdat_.AutoSave();
		}

		/// <summary>
		/// Lists the skills chara_ has and orders them by a sort key.
		/// </summary>
		private void TYPE_LVUP_SKILL_SELECT_Init()
		{
			Vector vector = new Vector();
			foreach (SkillData skillData in apdat_.skillData_)
			{
				if (skillData != null)
				{
					// Null entries in skillData_ are skipped; a skill is listed only when its
					// level, indexed by skill id, is 0 or more.
					if (chara_.skillLevels_[skillData.id_] >= 0)
					{
						vector.Add(new JInteger(skillData.id_));
					}
				}
			}
			list1_ = Util.IntegerVectorToIntAry(vector);
			int[] array = new int[list1_.Length];
			for (int j = 0; j < list1_.Length; j++)
			{
				SkillData skillData = apdat_.skillData_[list1_[j]];
				int num = skillData.sort_;
				// Type 1 skills get 1000 taken off their key, so one with sort_ 50 (key -950)
				// comes ahead of another skill with sort_ 10.
				if (skillData.type_ == 1)
				{
					num -= 1000;
				}
				array[j] = num;
			}
			// Bubble sort on the keys, keeping list1_ and array swapped in step so each id stays
			// with its key.
			for (int i = 0; i < list1_.Length - 1; i++)
			{
				for (int j = list1_.Length - 1; j > i; j--)
				{
					if (array[j - 1] > array[j])
					{
						Util.ArrayChange(list1_, j - 1, j);
						Util.ArrayChange(array, j - 1, j);
					}
				}
			}
		}

		/// <summary>
		/// Merges qlist1_ rows that share the same first value and sums their second values. Rows
		/// keep the order of first appearance, and each new row is int[10] with only [0] and [1]
		/// filled. For example {{3,5},{1,2},{3,4}} becomes {{3,9,…},{1,2,…}}.
		/// </summary>
		private void TYPE_MEC_TRAINING_RESULT_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			List<int[]> list = new List<int[]>();
			for (int i = 0; i < qlist1_.Length; i++)
			{
				int num = qlist1_[i][0];
				int num2 = qlist1_[i][1];
				int[] array = null;
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j][0] == num)
					{
						array = list[j];
					}
				}
				if (array == null)
				{
					array = new int[10];
					array[0] = num;
					list.Add(array);
				}
				array[1] += num2;
			}
			qlist1_ = list.ToArray();
		}

		/// <summary>
		/// Appends to the caller's list a header value -100 - group.id_ for each non-null group,
		/// followed by that group's mechanic ids. Group id 2 gives -102, so negative entries mark
		/// headers and values 0 or above are character ids.
		/// </summary>
		private void TYPE_MEC_TRAINING_MEMBER_Init(List<int> intAry)
		{
			for (int j = 0; j < apdat_.groups_.Length; j++)
			{
				Group group = apdat_.groups_[j];
				if (group != null)
				{
					intAry.Add(-100 - group.id_);
					for (int k = 0; k < group.mechanic_.Size(); k++)
					{
						int value = ((JInteger)group.mechanic_.ElementAt(k)).IntValue();
						intAry.Add(value);
					}
				}
			}
			this.list1_ = intAry.ToArray();
			// One slot per training the building allows, each set to -1 for empty.
			this.list2_ = new int[this.building_.GetMecTrainings()];
			Util.ArrayInit(this.list2_, -1);
			int[] array = new int[]
			{
				4,
				1,
				5
			};
			tabs_ = array;
			// Tabs start as {4, 1, 5}, and one extra 6 is appended per listed character with more
			// than one skill slot. Two such mechanics give {4, 1, 5, 6, 6}.
			for (int i = 0; i < this.list1_.Length; i++)
			{
				if (this.list1_[i] >= 0 && this.apdat_.characters_[this.list1_[i]].GetSkillSlots().Length > 1)
				{
					tabs_ = Util.ArrayExpand(this.tabs_, this.tabs_.Length + 1);
					this.tabs_[this.tabs_.Length - 1] = 6;
				}
			}
			this.ary3_ = new Vector();
			this.select_ = 1;
		}

		/// <summary>
		/// Uses the first training entry and five plan slots, all set to -1.
		/// </summary>
		private void TYPE_MEC_TRAINING_PLAN_Init()
		{
			this.training_ = this.apdat_.trainingData_[0];
			this.list1_ = new int[5];
			Util.ArrayInit(this.list1_, -1);
		}

		private void TYPE_LEVELUP_Init()
		{
			// page_ is set to -1 before NextLevelUp runs, so that call starts from this value.
			this.page_ = -1;
			this.NextLevelUp();
		}

		/// <summary>
		/// Builds ary1_ as {key, pack} pairs from audienceGifts_, merging a type 4 gift into an
		/// earlier entry with the same key and the same ItemData reference.
		/// </summary>
		private void TYPE_PRESENT_Init()
		{
			this.resEvents_ = new ResourceManager[6];
			int[] array = new int[]
			{
				2
			};
			this.eventIds_ = array;
			this.SetEvent(0);
			this.ary1_ = new Vector();
			for (int i = 0; i < this.apdat_.audienceGifts_.Count; i++)
			{
				int intValue = (int)this.apdat_.audienceGifts_[i][0];
				DataPack dataPack = (DataPack)this.apdat_.audienceGifts_[i][1];
				for (int j = 0; j < ary1_.Size(); j++)
				{
					object[] array2 = (object[])this.ary1_.ElementAt(j);
					DataPack dataPack2 = (DataPack)array2[1];
					if ((int)array2[0] == intValue && dataPack.type_ == 4 && dataPack.Get<ItemData>() == dataPack2.Get<ItemData>())
					{
						// The merged amount goes into opt_[0] of the pack already stored, and that
						// pack is the one held in audienceGifts_; the merged gift is then not
						// added as its own entry.
						dataPack2.opt_[0] += dataPack.opt_[0];
						dataPack = null;
						break;
					}
				}
				if (dataPack != null)
				{
					ary1_.AddElement(new object[]
					{
						intValue,
						dataPack
					});
				}
			}
			// list1_ becomes {40, 55, 65}, each value a fixed step past the previous one.
			int num = 40;
			int num2 = num + 15;
			int num3 = num2 + 10;
			list1_ = new int[]
			{
				num,
				num2,
				num3
			};
		}

		private void TYPE_TECHNOLOGY_LVUP_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			// frame_ starts at -5 after the usual event setup.
			frame_ = -5;
		}

		/// <summary>
		/// Lists the indices of technologies with state_ 1, moves those flagged new_ ahead of the
		/// rest, and otherwise keeps index order.
		/// </summary>
		private void TYPE_TECHNOLOGY_Init()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < apdat_.technologyData_.Length; i++)
			{
				if (apdat_.technologyData_[i].state_ == 1)
				{
					list.Add(i);
				}
			}
			list1_ = list.ToArray();
			for (int i = 0; i < list1_.Length - 1; i++)
			{
				for (int j = list1_.Length - 1; j > i; j--)
				{
					if (!apdat_.technologyData_[list1_[j - 1]].@new_ && apdat_.technologyData_[list1_[j]].@new_)
					{
						Util.ArrayChange(list1_, j - 1, j);
					}
				}
			}
			// With no building given, takes the first model-204 building whose laboTask_.type_ is
			// -1; if none matches, building_ stays null.
			if (building_ == null)
			{
				foreach (Building current in apdat_.mapFactory_.modelBuildings_[204])
				{
					if (current.laboTask_.type_ == -1)
					{
						building_ = current;
						break;
					}
				}
			}
		}

		/// <summary>
		/// list1_ holds the lowest and highest nitro the car can be set to. The car can hand back
		/// only as much as the pool has room for, and can take the whole pool up to its own
		/// maximum. For example, with pool max 100, pool 70, car 50 and car max 60: free room is
		/// 30, so low = 20 and high = min(120, 60) = 60.
		/// </summary>
		private void TYPE_NITRO_CHARGE_Init()
		{
			this.value1_ = this.car_.nitro_;
			int num = this.apdat_.GetNitroMax() - this.apdat_.GetNitro();
			int num2 = AppData.ClampMin(this.car_.nitro_ - num, 0);
			num = this.apdat_.GetNitro();
			int num3 = AppData.ClampMax(this.car_.nitro_ + num, this.car_.GetNitroMax());
			this.list1_ = new int[]
			{
				num2,
				num3
			};
		}

		private void TYPE_DESIGN_Init()
		{
			// Only on first entry, when no car exists yet: charge the cost (report and subtract,
			// and only when it is positive), start developing the car, and take the kit out of the
			// Store.
			if (this.car_ == null)
			{
				long developCarCost = this.apdat_.GetDevelopCarCost(this.data_, this.drive_.id_);
				if (developCarCost > 0L)
				{
					this.apdat_.AddReport(1, 4, developCarCost);
					this.apdat_.SubMoney(developCarCost, true);
				}
				this.car_ = this.apdat_.StartDevelopCar(this.group_.id_, this.carData_.id_, this.drive_.id_, this.kit_);
				if (this.kit_ != null)
				{
					Store instance = Store.GetInstance();
					instance.Sub(this.kit_);
				}
			}
			// Reads the group's log row for the current phase; the checks below look at positions
			// 1 and 2 of the row after ArrayShift has run with this character's id.
			int[] array = this.group_.phaseLog_[this.GetDevCarPhase()];
			Util.ArrayShift(array, true, this.chara_.id_);
			this.list1_ = new int[20];
			this.list2_ = new int[3];
			this.qlist1_ = JTool.MakeArray<int[][]>(new int[]
			{
				28,
				2
			});
			this.ary1_ = new Vector();
			this.ary2_ = new Vector();
			this.list1_[0] = 0;
			this.list1_[1] = 0;
			this.list1_[2] = 0;
			this.list1_[3] = 0;
			this.list1_[4] = 0;
			this.list1_[5] = 0;
			this.list1_[6] = 0;
			this.list1_[7] = 0;
			this.list1_[17] = 0;
			SkillData.Script script = SkillData.Script.None;
			// Types 100, 102 and 104 choose the skill script; any other type leaves list1_[17] at
			// 0.
			if (this.type_ == 100)
			{
				script = SkillData.Script.Design;
			}
			if (this.type_ == 102)
			{
				script = SkillData.Script.Experimenter;
			}
			if (this.type_ == 104)
			{
				script = SkillData.Script.TestDriver;
			}
			if (script != SkillData.Script.None)
			{
				this.list1_[17] = this.chara_.GetSkillValue(script, true);
			}
			// num2 is 1 when only position 1 matches, 2 when both match, 3 when only position 2
			// matches, and 0 when neither does.
			int num = 0;
			int num2 = 0;
			if (array[1] == this.chara_.id_)
			{
				num2 = 1;
			}
			if (array[1] == this.chara_.id_ && array[2] == this.chara_.id_)
			{
				num2 = 2;
			}
			if (array[1] != this.chara_.id_ && array[2] == this.chara_.id_)
			{
				num2 = 3;
			}
			int num3 = this.GetDevCarPhase();
			int i = 0;
			// PHASE_STATUS rows are (status id, percent) pairs. A pair with weight 50 on a status
			// of 80 adds 40, and integer division truncates per pair.
			while (i < Group.PHASE_STATUS[num3].Length)
			{
				num += this.chara_.GetStatus(Group.PHASE_STATUS[num3][i]) * Group.PHASE_STATUS[num3][i + 1] / 100;
				i += 2;
			}
			// Tension adds a percentage of the sum, looked up by tension_.
			num += num * Character.TENSIONVALUES[this.chara_.tension_] / 100;
			// Case 1 scales by 120% or 50%, otherwise 80%; case 2 by 70% or 100%, otherwise 50%;
			// case 3 by 120% or 150%, otherwise 130%. Which one applies depends on Util.Random;
			// case 0 is left unscaled.
			if (num2 == 1)
			{
				if (Util.Random(2) == 0)
				{
					num = num * 120 / 100;
				}
				else if (Util.Random(6) == 0)
				{
					num = num * 50 / 100;
				}
				else
				{
					num = num * 80 / 100;
				}
			}
			else if (num2 == 2)
			{
				if (Util.Random(2) == 0)
				{
					num = num * 70 / 100;
				}
				else if (Util.Random(6) == 0)
				{
					num = num * 100 / 100;
				}
				else
				{
					num = num * 50 / 100;
				}
			}
			else if (num2 == 3)
			{
				if (Util.Random(2) == 0)
				{
					num = num * 120 / 100;
				}
				else if (Util.Random(6) == 0)
				{
					num = num * 150 / 100;
				}
				else
				{
					num = num * 130 / 100;
				}
			}
			// Adds the character's skill bonus, as a percentage, for this car's data.
			num += num * this.chara_.GetSkillValue(this.car_.GetData(), false) / 100;
			ChipModel chipModel = null;
			if (this.type_ == 100)
			{
				chipModel = this.apdat_.chipModels_[225];
			}
			if (this.type_ == 102)
			{
				chipModel = this.apdat_.chipModels_[226];
			}
			if (this.type_ == 104)
			{
				chipModel = this.apdat_.chipModels_[227];
			}
			// Collects the value of every building of the chosen model and sorts the values with
			// the comparer qi, which is cached in pp.
			int[] array2 = new int[this.apdat_.mapFactory_.modelBuildings_[chipModel.id_].Count];
			for (int j = 0; j < array2.Length; j++)
			{
				array2[j] = this.apdat_.mapFactory_.modelBuildings_[chipModel.id_][j].GetValue(true, -1);
			}
			int[] array3 = array2;
			if (pp == null)
			{
				pp = new ArrayUtil.CompareMethod<int>(qi);
			}
			ArrayUtil.Sort<int>(array3, pp, null);
			int num4 = 0;
			int num5 = 100;
			// Sorted values are weighted 100%, 50%, 25% and so on, the weight halving by integer
			// division until it reaches 0 after 100, 50, 25, 12, 6, 3, 1. For example, {40, 20}
			// gives 40 + 10 = 50, so 250 is added.
			for (int j = 0; j < array2.Length; j++)
			{
				num4 += array2[j] * num5 / 100;
				num5 /= 2;
			}
			num += num4 * 5;
			this.list1_[2] = num;
			int num6 = 0;
			num6 = Util.Random(3);
			// The character id is stored in save slot 8 before the event runs. The event id is
			// 300, 303 or 306 by type, plus Util.Random(3), and its text is the car name and the
			// drive name joined by a tab.
			this.apdat_.save_.ints[8] = this.chara_.id_;
			if (this.type_ == 100)
			{
				this.apdat_.ExecEvent(300 + num6, this.car_.GetData().name_ + "\t" + this.apdat_.driveData_[this.car_.drive_].name_);
			}
			else if (this.type_ == 102)
			{
				this.apdat_.ExecEvent(303 + num6, this.car_.GetData().name_ + "\t" + this.apdat_.driveData_[this.car_.drive_].name_);
			}
			else if (this.type_ == 104)
			{
				this.apdat_.ExecEvent(306 + num6, this.car_.GetData().name_ + "\t" + this.apdat_.driveData_[this.car_.drive_].name_);
			}
			this.frame_ = -4;
		}

		/// <summary>
		/// Runs event 297, 298 or 299 for types 99, 101 and 103. It then lists the driver (when not
		/// -1) followed by the mechanics, and scores each with the same PHASE_STATUS weighting the
		/// design screen uses, without tension or random factors.
		/// </summary>
		private void TYPE_DESIGNER_SELECT_Init()
		{
			if (this.type_ == 99)
			{
				this.apdat_.ExecEvent(297);
			}
			else if (this.type_ == 101)
			{
				this.apdat_.ExecEvent(298);
			}
			else if (this.type_ == 103)
			{
				this.apdat_.ExecEvent(299);
			}
			Vector vector = new Vector();
			if (this.group_.driver_ != -1)
			{
				vector.Add(new JInteger(this.group_.driver_));
			}
			for (int i = 0; i < this.group_.mechanic_.Size(); i++)
			{
				vector.Add(this.group_.mechanic_.ElementAt(i));
			}
			this.list1_ = Util.IntegerVectorToIntAry(vector);
			int[] array = new int[this.list1_.Length];
			int devCarPhase = this.GetDevCarPhase();
			for (int j = 0; j < array.Length; j++)
			{
				Character character = this.apdat_.characters_[this.list1_[j]];
				int k = 0;
				while (k < Group.PHASE_STATUS[devCarPhase].Length)
				{
					array[j] += character.GetStatus(Group.PHASE_STATUS[devCarPhase][k]) * Group.PHASE_STATUS[devCarPhase][k + 1] / 100;
					k += 2;
				}
			}
			// page_ goes to the first candidate with the highest score; best starts at -1, so
			// all-zero scores still pick index 0, while an empty list leaves page_ unchanged.
			int num = -1;
			for (int j = 0; j < array.Length; j++)
			{
				if (num < array[j])
				{
					num = array[j];
					this.page_ = j;
				}
			}
		}

		private void TYPE_GARAGE_LIST_Init()
		{
			Vector vector = new Vector();
			for (int i = 0; i < this.apdat_.garage_.Count; i++)
			{
				vector.Add(new JInteger(i));
			}
			// list1_ holds every garage index followed by a trailing -1 entry.
			vector.Add(new JInteger(-1));
			this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
			this.store_.Sort(null);
			this.dataTable_ = new List<DataTable>();
			this.dataTable_.Add(new DataTable(0, null));
			this.dataTable_.Add(new DataTable(1, null));
			Store instance = Store.GetInstance();
			// Table 0 groups kits of type 9 that EqualsKit reports as equal. Each group keeps the
			// kit with the highest exp_, and every further match adds 1 to opt_[0].
			for (int j = 0; j < instance.kits_.Count; j++)
			{
				DataPack dataPack = instance.kits_[j];
				if (dataPack.type_ == 9)
				{
					CarKit carKit = dataPack.Get<CarKit>();
					bool flag = false;
					for (int k = 0; k < this.dataTable_[0].List.Count; k++)
					{
						CarKit carKit2 = this.dataTable_[0].List[k].Get<CarKit>();
						if (EqualsKit(carKit, carKit2))
						{
							if (carKit.exp_ > carKit2.exp_)
							{
								this.dataTable_[0].List[k].data_ = carKit;
							}
							this.dataTable_[0].List[k].opt_[0]++;
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						// A new group wraps the kit in a fresh DataPack with SetOption(1).
						this.dataTable_[0].List.Add(new DataPack(dataPack.Get<CarKit>()).SetOption(1));
					}
				}
			}
			// Table 1 lists the parts fitted to every garage car first, then the stocked parts.
			for (int l = 0; l < this.apdat_.garage_.Count; l++)
			{
				Car car = this.apdat_.garage_[l];
				for (int m = 0; m < car.parts_.Length; m++)
				{
					if (car.parts_[m] != null)
					{
						this.dataTable_[1].List.Add(new DataPack(car.parts_[m]));
					}
				}
			}
			for (int n = 0; n < instance.stock_.Count; n++)
			{
				DataPack dataPack2 = instance.stock_[n];
				if (dataPack2.type_ == 1)
				{
					this.dataTable_[1].List.Add(new DataPack(dataPack2.Get<Parts>()));
				}
			}
			// Paint is always offered, Tune and Evolution only when their flags are set, and Lock
			// always comes last.
			this.popupPanel_ = new PopupPanel();
			this.popupPanel_.Open(this.view_.GetGameWidth() / 2, this.view_.GetGameHeight() - 3, false);
			this.popupPanel_.Add(new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Paint
			});
			if (this.apdat_.Check(8192))
			{
				this.popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.Tune
				});
			}
			if (this.apdat_.Check(262144))
			{
				this.popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.Evolution
				});
			}
			this.popupPanel_.Add(new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Lock
			});
			// A three-item swipe box with a single touch and no focus light or scale.
			this.swipeBox_ = new SwipeBox();
			this.swipeBox_.Init(40, 16, 3, 5, true);
			this.swipeBox_.singleTouch_ = true;
			this.swipeBox_.focusLight_ = false;
			this.swipeBox_.focusScale_ = false;
			this.swipeBox_.SetSpace(0, 30, 0, 0);
			this.swipeBox_.SetItemSpace(0, 30, 0, 0);
			this.swipeBox_.SetRender(delegate(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
			{
				int num = x + item.Width / 2 - 8;
				int num2 = y + item.Height / 2 - 8;
				// The item at page_ gets an anchor marker and a lift of 2 pixels when frame2_ is
				// 1, or 1 pixel when it is 2.
				bool flag = item.Index == this.page_;
				if (flag)
				{
					this.apdat_.resCom_.DrawSebAnchor(g, num + 8, num2 - 2, 112, flag ? 1 : 0, 2);
				}
				int num3 = num;
				int num4 = num2;
				if (flag)
				{
					if (this.frame2_ == 1)
					{
						num4 -= 2;
					}
					if (this.frame2_ == 2)
					{
						num4--;
					}
				}
				// Item 0, item 1 and every later item each draw a different icon.
				if (item.Index == 0)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num3 + 1), (float)(num4 + 1), 8, 20);
				}
				else if (item.Index == 1)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num3 + 1), (float)(num4 + 1), 8, 64);
				}
				else
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num3 + 1), (float)(num4 + 1), 8, 23);
				}
			});
		}

		private void TYPE_LOTTERY_Init()
		{
			this.lotMan_ = new LotteryManager();
			// The lottery resources are loaded once and kept on apdat_, so later openings reuse
			// them.
			if (this.apdat_.resLottery_ == null)
			{
				this.apdat_.resLottery_ = new ResourceManager(null, null, null, null, null, null, null);
				this.apdat_.resLottery_.Load(RecordStore.ReadRecord(1, 24), 3);
			}
			// Starts the form's worker with code 10.
			this.ThreadStart(10, null);
		}

		private void TYPE_FRIEND_INVITE_Init()
		{
			this.chara_ = this.apdat_.characters_[0];
		}

		private void TYPE_CAR_SHOP_Init()
		{
			// Types 92, 93 and 94 fetch shop 0, 1 and 2 through GetShopItems, while type 95 builds
			// its list from the player's own store stock.
			int num = 0;
			if (this.type_ == 93)
			{
				num = 1;
			}
			if (this.type_ == 94)
			{
				num = 2;
			}
			this.dataList_ = new List<DataPack>();
			if (this.type_ == 95)
			{
				// Items are grouped by item id, and a repeat of the same id adds 1 to num_ on the
				// pack made for the first one; each part and kit gets its own entry.
				DataPack[] array = new DataPack[this.apdat_.itemData_.Length];
				List<int> list = new List<int>();
				List<DataPack> stocks = this.apdat_.store_.GetStocks();
				for (int i = 0; i < stocks.Count; i++)
				{
					DataPack dataPack = stocks[i];
					if (dataPack.type_ == 4)
					{
						ItemData itemData = dataPack.Get<ItemData>();
						if (array[itemData.id_] != null)
						{
							array[itemData.id_].num_++;
						}
						else
						{
							array[itemData.id_] = new DataPack(dataPack);
							this.dataList_.Add(array[itemData.id_]);
							// The sort key is sort_ for items and 1000 + sort_ for parts and kits,
							// minus 100000 when new_ is set. A new item with sort_ 5 (key -99995)
							// therefore comes before an old part with sort_ 20 (key 1020).
							list.Add(itemData.sort_ - ((!itemData.@new_) ? 0 : 100000));
						}
					}
					else if (dataPack.type_ == 1)
					{
						PartsData partsData = dataPack.Get<Parts>().GetData();
						this.dataList_.Add(new DataPack(dataPack.Get<Parts>()));
						list.Add(1000 + partsData.sort_ - ((!partsData.@new_) ? 0 : 100000));
					}
					else if (dataPack.type_ == 9)
					{
						CarData carData = dataPack.Get<CarKit>().GetData();
						this.dataList_.Add(new DataPack(dataPack.Get<CarKit>()));
						list.Add(1000 + carData.sort_ - ((!carData.@new_) ? 0 : 100000));
					}
				}
				for (int i = 0; i < this.dataList_.Count - 1; i++)
				{
					for (int j = this.dataList_.Count - 1; j > i; j--)
					{
						if (list[j - 1] > list[j])
						{
							int value = list[j];
							list[j] = list[j - 1];
							list[j - 1] = value;
							DataPack value2 = this.dataList_[j];
							this.dataList_[j] = this.dataList_[j - 1];
							this.dataList_[j - 1] = value2;
						}
					}
				}
			}
			else
			{
				bool flag;
				this.apdat_.GetShopItems(num, out flag, this.dataList_);
			}
			if (this.type_ == 92 || this.type_ == 93)
			{
				// Types 92 and 93 get an extra DataPack(0) at the front of the list.
				this.dataList_.Insert(0, new DataPack(0));
			}
			// Type 94 with arg1_ 1 keeps category 3 items, and type 93 with arg1_ 1, 2 or 3 keeps
			// category 6, 7 or 15. When a filter finds nothing, the full list is kept.
			List<DataPack> list2 = new List<DataPack>();
			if (this.type_ == 94 && this.arg1_ == 1)
			{
				using (List<DataPack>.Enumerator enumerator = this.dataList_.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DataPack dataPack2 = enumerator.Current;
						if (dataPack2 != null)
						{
							if (dataPack2.type_ == 4)
							{
								if (dataPack2.Get<ItemData>().category_ == 3)
								{
									list2.Add(dataPack2);
								}
							}
						}
					}
				}
			}
			if (this.type_ == 93 && this.arg1_ != 0)
			{
				using (List<DataPack>.Enumerator enumerator = this.dataList_.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DataPack dataPack3 = enumerator.Current;
						if (dataPack3 != null)
						{
							if (dataPack3.type_ == 4)
							{
								ItemData itemData2 = dataPack3.Get<ItemData>();
								if ((this.arg1_ == 1 && itemData2.category_ == 6) || (this.arg1_ == 2 && itemData2.category_ == 7) || (this.arg1_ == 3 && itemData2.category_ == 15))
								{
									list2.Add(dataPack3);
								}
							}
						}
					}
				}
			}
			if (list2.Count > 0)
			{
				this.dataList_ = list2;
			}
			this.dataTable_ = this.MakeDataTable(this.dataList_);
			this.MakeDataTableSwipe();
			// scrollMax_ is 6, or 7 for type 94; it limits scrollValue_ below.
			this.scrollMax_ = 6;
			if (this.type_ == 94)
			{
				this.scrollMax_++;
			}
			if (this.type_ == 92)
			{
				this.chara_ = this.apdat_.characters_[6];
				this.list5_ = form.SubForm.SHOPEVENTTABLE[0];
			}
			if (this.type_ == 93)
			{
				this.chara_ = this.apdat_.characters_[7];
				this.list5_ = form.SubForm.SHOPEVENTTABLE[1];
			}
			if (this.type_ == 94)
			{
				this.chara_ = this.apdat_.characters_[8];
				this.list5_ = form.SubForm.SHOPEVENTTABLE[2];
			}
			// Type 95 uses the chara_ already set, with a row of -1 values whose entries 1 and 3
			// are filled only for characters 6 and 7.
			if (this.type_ == 95)
			{
				this.list5_ = new int[form.SubForm.SHOPEVENTTABLE[0].Length];
				Util.ArrayInit(this.list5_, -1);
				if (this.chara_.id_ == 6)
				{
					this.list5_[1] = 282;
					this.list5_[3] = 283;
				}
				else if (this.chara_.id_ == 7)
				{
					this.list5_[1] = 289;
					this.list5_[3] = 290;
				}
			}
			// Entry 0 is an event that runs only if it has not run before; otherwise entry 1 runs,
			// and only when arg1_ is 0.
			if (this.list5_[0] != -1 && !this.apdat_.CheckAlreadyEvent(this.list5_[0]))
			{
				this.apdat_.ExecEvent(this.list5_[0]);
			}
			else if (this.list5_[1] != -1 && this.arg1_ == 0)
			{
				this.apdat_.ExecEvent(this.list5_[1]);
			}
			// Preselects itemData_ on the current page and scrolls so it shows without going past
			// the end. For example, with 20 entries, scrollMax_ 6 and a match at 18, scrollValue_
			// becomes min(18, 14) = 14.
			if (this.itemData_ != null)
			{
				List<DataPack> list3 = this.dataTable_[this.page_].List;
				for (int k = 0; k < list3.Count; k++)
				{
					if (list3[k] != null)
					{
						if (list3[k].type_ == 4)
						{
							if (list3[k].Get<ItemData>() == this.itemData_)
							{
								this.select_ = k;
								this.scrollValue_ = AppData.ClampMax(k, AppData.ClampMin(list3.Count - this.scrollMax_, 0));
								break;
							}
						}
					}
				}
			}
		}

		private void TYPE_GIFT_Init()
		{
			this.resEvents_ = new ResourceManager[6];
			int[] array = new int[]
			{
				2
			};
			this.eventIds_ = array;
			this.SetEvent(0);
			this.jingle_ = 5;
			// Type 91 uses character 8 and type 147 uses the sponsor's character; other types keep
			// chara_ as it is.
			if (this.type_ == 91)
			{
				this.chara_ = this.apdat_.characters_[8];
			}
			if (this.type_ == 147)
			{
				this.chara_ = this.apdat_.characters_[this.sponsor_.character_];
			}
		}

		/// <summary>
		/// Puts chip models with state_ 1 and flag 128 into three buckets by category_, where a
		/// negative category counts as 0, and orders each bucket by sort_.
		/// </summary>
		private void TYPE_BUILD_Init()
		{
			Vector[] array = new Vector[3];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = new Vector();
			}
			for (int j = 0; j < this.apdat_.chipModels_.Length; j++)
			{
				if (this.apdat_.chipModels_[j] != null)
				{
					if (this.apdat_.chipModels_[j].state_ == 1)
					{
						ChipModel chipModel = this.apdat_.chipModels_[j];
						if (chipModel.Check(128L))
						{
							int num = AppData.ClampMin(chipModel.category_, 0);
							array[num].AddElement(new JInteger(j));
						}
					}
				}
			}
			for (int k = 0; k < array.Length; k++)
			{
				Vector vector = array[k];
				for (int i = 0; i < vector.Size() - 1; i++)
				{
					for (int j = vector.Size() - 1; j > i; j--)
					{
						if (this.apdat_.chipModels_[((JInteger)vector.ElementAt(j - 1)).IntValue()].sort_ > this.apdat_.chipModels_[((JInteger)vector.ElementAt(j)).IntValue()].sort_)
						{
							object obj = vector.ElementAt(j);
							vector.SetElementAt(vector.ElementAt(j - 1), j);
							vector.SetElementAt(obj, j - 1);
						}
					}
				}
			}
			// Category 0 reserves leading rows, 2 with flag 64 and 1 without; every other row is
			// {stock count, model index}.
			bool hasRR = this.apdat_.Check(64);
			this.buildList_ = new int[3][][];
			for (int k = 0; k < array.Length; k++)
			{
				int num2 = 0;
				if (k == 0)
				{
					if (hasRR)
					{
						num2 = 2;
					}
					else
					{
						num2 = 1;
					}
				}
				this.buildList_[k] = new int[array[k].Size() + num2][];
				for (int j = 0; j < array[k].Size(); j++)
				{
					int num = ((JInteger)array[k].ElementAt(j)).IntValue();
					this.buildList_[k][j + num2] = new int[]
					{
						this.apdat_.chipModels_[num].GetStockNum(),
						num
					};
				}
			}
			// The rows are shuffled to put markers after models. With the flag, sorted A, B, C
			// goes from {_, _, A, B, C} to {A, -1, B, -2, C}; without it, {_, A, B} becomes {A,
			// -1, B}. Category 0 needs at least two models with the flag and one without.
			if (hasRR)
			{
				this.buildList_[0][0] = this.buildList_[0][2];
				this.buildList_[0][1] = new int[]
				{
					-1
				};
				this.buildList_[0][2] = this.buildList_[0][3];
				this.buildList_[0][3] = new int[]
				{
					-2
				};
			}
			else
			{
				this.buildList_[0][0] = this.buildList_[0][1];
				this.buildList_[0][1] = new int[]
				{
					-1
				};
			}
			this.buildCategory_ = 0;
		}

		private void TYPE_STORE_Init()
		{
			ResetStoreWindow();
			// Type 86 opens a four-tab popup shifted left by a third of the screen width; types 86
			// and 139 build the swipe table, and type 139 also clears touch guide 22.
			if (type_ == 86)
			{
				popupPanel_ = new PopupPanel();
				popupPanel_.Open(view_.GetGameWidth() / 2 - view_.GetGameWidth() / 3, view_.GetGameHeight() - 3, false);
				popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.Store,
					PopupPanel.PopupType.Item,
					PopupPanel.PopupType.Parts,
					PopupPanel.PopupType.Kit
				});
			}
			if (type_ == 86 || type_ == 139)
			{
				MakeDataTableSwipe();
			}
			if (type_ == 139)
			{
				apdat_.ClearTouchGuide(22);
			}
		}

		private void TYPE_UPGRADE_FINISH_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			jingle_ = 5;
		}

		private void TYPE_BUILD_INFO_Init()
		{
			// chipModel_ comes from building_, otherwise from mapchip_; with neither one set it
			// keeps its earlier value.
			if (building_ != null)
			{
				chipModel_ = building_.model_;
			}
			else
			{
				if (mapchip_ != null)
				{
					chipModel_ = mapchip_.GetModel();
				}
			}
			if (building_ != null && building_.model_.appliId_ != -1)
			{
				foreach (LineupData current in LineupManager.GetInstance().GetLineups())
				{
					if (current.GetGameId() == building_.model_.appliId_)
					{
						break;
					}
				}
			}
			// The SpeedUp popup appears only for a building with flag 1073741824 that is neither
			// under construction nor being upgraded.
			if (building_ != null && building_.Check(1073741824) && !building_.IsConstructing() && !building_.isUpgrade_)
			{
				popupPanel_ = new PopupPanel();
				popupPanel_.Open(view_.GetGameWidth() / 2, view_.GetGameHeight() - 3, false);
				popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.SpeedUp
				});
			}
		}
	}
}
