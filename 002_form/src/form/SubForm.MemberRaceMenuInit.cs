/*
 * Sets up the state of each SubForm screen type before it is shown, and starts or stops the form's
 * worker thread. Each init method reads game data from apdat_ and fills shared fields such as
 * list1_, list2_, qlist1_, tabs_, select_, page_ and the valueN_ fields, which the same form reads
 * later. Row lists mix character, car or entry indexes (zero or more) with negative marker values
 * such as -10 and -15 for section headers and -100 minus a group index for group headers. Several
 * methods also trigger a one-time event through CheckAlreadyEvent and ExecEvent. ThreadStart
 * always stops and waits for any earlier thread through ThreadInterrupt before it launches a new
 * one.
 */
using System;
using System.Collections.Generic;
using data;
using game;
using game.map;
using game.ui;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using java.lang;
using java.util;

namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Builds the offer list of candidate characters. It filters and sorts them, decides a
        /// level and tension once for each, regroups them under driver and mechanic headers when
        /// arg1_ is 0, and fills tabs_ and the intro event message from the counts it gathers.
        /// </summary>
        private void TYPE_OFFERLIST_Init()
        {
            Vector vector;
            int num;
            int num2;
            int num3;
            int num4;
            int num5;
            int num6;
            // A list1_ left from an earlier call is reused as it is and only re-sorted below, so
            // the candidate filter runs only when the list is first built.
            if (this.list1_ == null)
            {
                vector = new Vector();
                for (num = 0; num < this.apdat_.characters_.Length; num = num + 1)
                {
                    Character chara = this.apdat_.characters_[num];
                    // Keeps characters that pass CheckOfferList. arg1_ 1 also requires Check(4),
                    // arg1_ 2 requires Check(8), and any other arg1_ adds no extra flag test.
                    if (chara != null && chara.CheckOfferList() && (((this.arg1_ != 1) || chara.Check(4L)) && ((this.arg1_ != 2) || chara.Check(8L))))
                    {
                        vector.AddElement(new JInteger(num));
                    }
                    chara = null;
                }
                this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
            }
            // Bubble sort into descending order of a key: contract cost, plus 1,000,000 for
            // Check(4), plus 100,000,000 for new_. A new character with cost 500 scores
            // 100,000,500 and sorts ahead of a Check(4) character with cost 2,000, which scores
            // 1,002,000. Adjacent entries swap when the earlier key is smaller.
            for (num2 = 0; num2 < (this.list1_.Length - 1); num2 = num2 + 1)
            {
                for (num6 = this.list1_.Length - 1; num6 > num2; num6 = num6 - 1)
                {
                    num3 = this.apdat_.characters_[this.list1_[num6 - 1]].GetContractCost();
                    if (this.apdat_.characters_[this.list1_[num6 - 1]].Check(4L))
                    {
                        num3 += 0xf4240;
                    }
                    if (this.apdat_.characters_[this.list1_[num6 - 1]].new_)
                    {
                        num3 += 0x5f5e100;
                    }
                    num4 = this.apdat_.characters_[this.list1_[num6]].GetContractCost();
                    if (this.apdat_.characters_[this.list1_[num6]].Check(4L))
                    {
                        num4 += 0xf4240;
                    }
                    if (this.apdat_.characters_[this.list1_[num6]].new_)
                    {
                        num4 += 0x5f5e100;
                    }
                    if (num3 < num4)
                    {
                        num5 = this.list1_[num6];
                        this.list1_[num6] = this.list1_[num6 - 1];
                        this.list1_[num6 - 1] = num5;
                    }
                }
            }
            // num and num2 are reused here as counters: num counts Check(4) characters and num2
            // counts all others. Both counts feed the section headers, the tab check, the events
            // and the message below.
            num = 0;
            num2 = 0;
            for (num5 = 0; num5 < this.list1_.Length; num5 = num5 + 1)
            {
                // Negative values are header markers, not character indexes, so they are skipped.
                if (this.list1_[num5] >= 0)
                {
                    Character chara2 = this.apdat_.characters_[this.list1_[num5]];
                    if (chara2.Check(4L))
                    {
                        num = num + 1;
                    }
                    else
                    {
                        num2 = num2 + 1;
                    }
                    // decideLevel_ is set before the level is raised, so a character's level is
                    // decided only the first time it appears in any offer list.
                    if (!chara2.decideLevel_)
                    {
                        chara2.decideLevel_ = true;
                        int num7 = 0;
                        if (chara2.Check(4L))
                        {
                            // The base level comes from one of two save slots, chosen by Check(4).
                            num7 = this.apdat_.save_.ints[0x61];
                        }
                        else
                        {
                            num7 = this.apdat_.save_.ints[0x62];
                        }
                        // The level window runs from 80% minus 3 to 90% plus 3 of the base, each
                        // end at least 1. With a base of 50 the window is 37 to 48, and
                        // Util.Random is called with 12.
                        int num8 = AppData.ClampMin(((num7 * 80) / 100) - 3, 1);
                        int num9 = AppData.ClampMin(((num7 * 90) / 100) + 3, 1);
                        // firstLevel_ is added to the random pick, and the target is capped at 99.
                        // LevelUp then repeats until level_ reaches the target, so a character
                        // already at or above it is left unchanged.
                        int num10 = AppData.ClampMax((num8 + (Util.Random(((num9 - num8) + 1)) - 1)) + chara2.firstLevel_, 0x63);
                        while (chara2.level_ < num10)
                        {
                            chara2.LevelUp();
                        }
                    }
                    // A tension of exactly zero is treated as not yet set, and a random amount
                    // from Util.Random(360) is added.
                    if (chara2.tension_ == 0)
                    {
                        chara2.AddTensionR(Util.Random(360));
                    }
                    chara2 = null;
                }
            }
            this.list3_ = new int[this.apdat_.characters_.Length];
            vector = new Vector();
            // With arg1_ 0, the flat list is rebuilt as a -10 header followed by the Check(4)
            // characters, then a -15 header followed by the Check(8) characters. Each header
            // appears only when its count is above zero, and each group keeps the sorted order.
            if (this.arg1_ == 0)
            {
                if (num > 0)
                {
                    vector.AddElement(new JInteger(-10));
                    for (num6 = 0; num6 < this.list1_.Length; num6 = num6 + 1)
                    {
                        if (this.apdat_.characters_[this.list1_[num6]].Check(4L))
                        {
                            vector.AddElement(new JInteger(this.list1_[num6]));
                        }
                    }
                }
                if (num2 > 0)
                {
                    vector.AddElement(new JInteger(-15));
                    for (num6 = 0; num6 < this.list1_.Length; num6 = num6 + 1)
                    {
                        if (this.apdat_.characters_[this.list1_[num6]].Check(8L))
                        {
                            vector.AddElement(new JInteger(this.list1_[num6]));
                        }
                    }
                }
                this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
                // Index 1 is the first row after the leading header.
                this.select_ = 1;
            }
            // The tab ids 3, 1 and 5 are always present. Tab 6 is added once if any listed
            // character has more than one skill slot.
            vector = new Vector();
            vector.AddElement(new JInteger(3));
            vector.AddElement(new JInteger(1));
            vector.AddElement(new JInteger(5));
            for (num6 = 0; num6 < this.list1_.Length; num6 = num6 + 1)
            {
                if ((this.list1_[num6] >= 0) && (this.apdat_.characters_[this.list1_[num6]].GetSkillSlots().Length > 1))
                {
                    vector.AddElement(new JInteger(6));
                    break;
                }
            }
            this.tabs_ = this.apdat_.IntegerVectorToIntAry(vector);
            // Event 0xce runs once, the first time the list shows any non-Check(4) candidate, and
            // it is passed the mechanic maximum as text.
            if (!this.apdat_.CheckAlreadyEvent(0xce) && (num2 > 0))
            {
                this.apdat_.ExecEvent(0xce, JString.ValueOf(this.apdat_.GetMechanicMax()), null);
            }
            // Builds the candidate-count message from the two counts, joining them with a
            // connector when both are non-zero. The message stays empty when both counts are zero.
            if (!this.apdat_.CheckAlreadyEvent(0xcb) && !this.apdat_.CheckAlreadyEvent(0x100))
            {
                string str = string.Empty;
                if (num > 0)
                {
                    str = str + LT("お手伝い（オフィスの仕事を手伝ってくれる）候補が {0} 人見つかった！", (long) num);
                }
                if (num2 > 0)
                {
                    if (num > 0)
                    {
                        str = str + LT("と、");
                    }
                    str = str + LT("メカニック（マシンの細かい調整をしてくれる）候補が {0} 人見つかった！", (long) num2);
                }
                // Only one of events 0x100 and 0xcb is run. 0x100 is chosen when arg1_ is 2 and no
                // non-Check(4) candidate was counted. Once either event has run, the message is no
                // longer shown.
                if ((this.arg1_ == 2) && (num2 == 0))
                {
                    this.apdat_.ExecEvent(0x100, str, null);
                }
                else
                {
                    this.apdat_.ExecEvent(0xcb, str, null);
                }
            }
            vector = null;
            this.apdat_.ClearTouchGuide(0x11);
        }

        /// <summary>
        /// Builds the member list in one of three shapes: every driver and mechanic under -10 and
        /// -15 headers (type 0xae), one group's slots (arg1_ is a group index), or all non-empty
        /// groups with group headers. It then picks the initial selection and the tabs.
        /// </summary>
        private void TYPE_MEMBERLIST_Init()
        {
            int num;
            int num3;
            Vector vector = new Vector();
            // In the 0xae layout, drivers come first under -10 and all mechanics follow under -15,
            // with groups that have no driver skipped in the driver section.
            if (this.type_ == 0xae)
            {
                vector.AddElement(new JInteger(-10));
                foreach (Group group in this.apdat_.groups_)
                {
                    if (group.driver_ != -1)
                    {
                        vector.AddElement(new JInteger(group.driver_));
                    }
                }
                vector.AddElement(new JInteger(-15));
                foreach (Group group2 in this.apdat_.groups_)
                {
                    for (num3 = 0; num3 < group2.mechanic_.Size(); num3 = num3 + 1)
                    {
                        num = ((JInteger) group2.mechanic_.ElementAt(num3)).IntValue();
                        vector.Add(new JInteger(num));
                    }
                }
                // list2_ runs parallel to the rows and holds each character's group, or -1 on
                // header rows.
                this.list2_ = new int[vector.Size()];
                for (num3 = 0; num3 < vector.Size(); num3 = num3 + 1)
                {
                    num = ((JInteger) vector.ElementAt(num3)).IntValue();
                    if (num >= 0)
                    {
                        this.list2_[num3] = this.apdat_.characters_[num].GetGroup();
                    }
                    else
                    {
                        this.list2_[num3] = -1;
                    }
                }
            }
            else
            {
                Group group3 = null;
                if (this.arg1_ != -1)
                {
                    group3 = this.apdat_.groups_[this.arg1_];
                }
                if (group3 != null)
                {
                    vector.AddElement(new JInteger(-10));
                    // An empty driver slot is still listed as -1, so the driver row always exists
                    // for the chosen group.
                    if (group3.driver_ == -1)
                    {
                        vector.AddElement(new JInteger(-1));
                    }
                    else
                    {
                        vector.AddElement(new JInteger(group3.driver_));
                    }
                    vector.AddElement(new JInteger(-15));
                    for (num3 = 0; num3 < group3.mechanic_.Size(); num3 = num3 + 1)
                    {
                        vector.AddElement(group3.mechanic_.ElementAt(num3));
                    }
                    // A -2 row is appended while the group has fewer mechanics than
                    // GetMechanicMax, giving room for one more mechanic.
                    if (group3.mechanic_.Size() < this.apdat_.GetMechanicMax())
                    {
                        vector.AddElement(new JInteger(-2));
                    }
                }
                else
                {
                    // Lists every group with at least one member. Groups with no members get
                    // neither a header nor rows.
                    int num4 = 0;
                    while (num4 < this.apdat_.groups_.Length)
                    {
                        Group group4 = this.apdat_.groups_[num4];
                        if (this.apdat_.groups_[num4].GetMemberNum() != 0)
                        {
                            // A group header, -100 minus the group index, is added only when there
                            // is more than one group. Group 2 gives -102.
                            if (this.apdat_.groups_.Length > 1)
                            {
                                vector.AddElement(new JInteger(-100 - num4));
                            }
                            // When arg2_ is 1, drivers are left out and only mechanics are listed.
                            if ((this.arg2_ != 1) && (group4.driver_ != -1))
                            {
                                // select_ takes the index the next row will occupy, which is the
                                // first row of group_. It is set only while select_ is still 0, so
                                // only the first row of that group is taken.
                                if ((this.group_ != null) && (this.group_ == group4))
                                {
                                    if (this.select_ == 0)
                                    {
                                        this.select_ = vector.Size();
                                    }
                                }
                                vector.AddElement(new JInteger(group4.driver_));
                            }
                            for (num3 = 0; num3 < group4.mechanic_.Size(); num3 = num3 + 1)
                            {
                                if ((this.group_ != null) && (this.group_ == group4))
                                {
                                    if (this.select_ == 0)
                                    {
                                        this.select_ = vector.Size();
                                    }
                                }
                                vector.AddElement(group4.mechanic_.ElementAt(num3));
                            }
                        }
                        num4++;
                    }
                }
            }
            this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
            // Fallback selection: the first row whose value is above -10. This can be a character,
            // -1 or -2, but never the -10 or -15 headers or a group header. A list of one row or
            // none resets select_ to 0.
            if (this.select_ == 0)
            {
                for (num = 0; num < this.list1_.Length; num = num + 1)
                {
                    if (this.list1_[num] > -10)
                    {
                        this.select_ = num;
                        break;
                    }
                }
                if (this.list1_.Length <= 1)
                {
                    this.select_ = 0;
                }
            }
            // The first tab depends on the layout: 7 for type 0xae, otherwise 0. Tabs 1 and 5
            // always follow, and tab 6 is added as in the offer list.
            vector = new Vector();
            if (this.type_ == 0xae)
            {
                vector.AddElement(new JInteger(7));
                vector.AddElement(new JInteger(1));
                vector.AddElement(new JInteger(5));
            }
            else if (this.arg2_ == 1)
            {
                vector.AddElement(new JInteger(0));
                vector.AddElement(new JInteger(1));
                vector.AddElement(new JInteger(5));
            }
            else
            {
                vector.AddElement(new JInteger(0));
                vector.AddElement(new JInteger(1));
                vector.AddElement(new JInteger(5));
            }
            for (num3 = 0; num3 < this.list1_.Length; num3 = num3 + 1)
            {
                if ((this.list1_[num3] >= 0) && (this.apdat_.characters_[this.list1_[num3]].GetSkillSlots().Length > 1))
                {
                    vector.AddElement(new JInteger(6));
                    break;
                }
            }
            this.tabs_ = this.apdat_.IntegerVectorToIntAry(vector);
        }

        /// <summary>
        /// Prepares a race-ready screen. It picks the entry and circuit, and gets the racers
        /// GetAutoEntryRacers returns for that entry.
        /// </summary>
        private void TYPE_RACE_READY_Init()
        {
            // Types 20 and 0x84 take the entry from the index kept in save slot 0x18. Other types
            // keep the entry_ already set on the form.
            if ((this.type_ == 20) || (this.type_ == 0x84))
            {
                this.entry_ = this.apdat_.entryData_[this.apdat_.save_.ints[0x18]];
            }
            this.qlist1_ = this.GetAutoEntryRacers(this.entry_);
            // Type 0x6f passes 0 to GetCircuit, and every other type passes -1.
            if (this.type_ == 0x6f)
            {
                this.circuit_ = this.entry_.GetCircuit(0);
            }
            else
            {
                this.circuit_ = this.entry_.GetCircuit(-1);
            }
            // list1_ holds the two values 1 and twice the racer count. With 10 racers it is {1,
            // 20}.
            this.list1_ = new int[2];
            this.list1_[0] = 1;
            this.list1_[1] = this.qlist1_.Length * 2;
        }

        /// <summary>
        /// Lists the garage indexes of cars whose state_ is 0 and whose durability is below the
        /// value GetSpeck(0, true, true) returns.
        /// </summary>
        private void TYPE_REPAIR_CAR_Init()
        {
            Vector vector = new Vector();
            for (int i = 0; i < this.apdat_.garage_.Count; i++)
            {
                global::game.Car car = this.apdat_.garage_[i];
                if ((car.state_ == 0) && (car.durability_ < car.GetSpeck(0, true, true)))
                {
                    vector.AddElement(new JInteger(i));
                }
            }
            this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
        }

        /// <summary>
        /// Prepares team creation. It looks for items flagged in the take lists, then rolls random
        /// values for a new Owner.
        /// </summary>
        private void TYPE_MAKE_TEAM_Init()
        {
            int index;
            bool flag = false;
            // Only the first column of each takeCars_ row is tested, and the value 1 marks an
            // entry.
            for (index = 0; index < this.apdat_.takeCars_.Length; index++)
            {
                if (this.apdat_.takeCars_[index][0] == 1)
                {
                    flag = true;
                    break;
                }
            }
            // When any car is flagged, mode_ becomes 1. list1_ then holds the first flagged car
            // index and the first flagged parts index, with -1 where no part is flagged.
            if (flag)
            {
                this.mode_ = 1;
                this.list1_ = new int[2];
                this.list1_[0] = -1;
                for (index = 0; index < this.apdat_.takeCars_.Length; index++)
                {
                    if (this.apdat_.takeCars_[index][0] == 1)
                    {
                        this.list1_[0] = index;
                        break;
                    }
                }
                this.list1_[1] = -1;
                for (index = 0; index < this.apdat_.takeParts_.Length; index++)
                {
                    if (this.apdat_.takeParts_[index][0] == 1)
                    {
                        this.list1_[1] = index;
                        break;
                    }
                }
            }
            // value1_ is a random pick sized by ary1_, and the owner's career and gender are
            // random picks sized by careerData_ and by 2.
            this.value1_ = Util.Random(this.ary1_.Size());
            this.owner_ = new Owner();
            this.list2_ = new int[2];
            this.owner_.career_ = Util.Random(this.apdat_.careerData_.Length);
            this.owner_.gender_ = Util.Random(2);
            // Each of the two list2_ slots gets a random index into the OWNER_HEADS row with the
            // same number.
            for (index = 0; index < this.list2_.Length; index++)
            {
                this.list2_[index] = Util.Random(OWNER_HEADS[index].Length);
            }
        }

        private void TYPE_SAVE_MENU_Init()
        {
            this.AddMenu(6, 1);
            this.AddMenu(7, 1);
            this.AddMenu(8, 1);
        }

        private void TYPE_EVENT_Init()
        {
            // Six resource slots are made before SetEvent(0) runs, because SetEvent can use them.
            this.resEvents_ = new ResourceManager[6];
            this.SetEvent(0);
        }

        /// <summary>
        /// Computes the play point and records it in four places: the system save, ServerData, the
        /// high score and the last-play fields. It also copies the score breakdown for display.
        /// </summary>
        private void TYPE_CLEARPOINT_Init()
        {
            long[][] playPointDetails = this.apdat_.GetPlayPointDetails();
            this.valueL1_ = this.apdat_.GetPlayPoint();
            // The score and save string 0 are written to the system save and saved at once, before
            // any display work.
            this.apdat_.sysSave_.lngs[0] = this.valueL1_;
            this.apdat_.sysSave_.strs[0] = this.apdat_.save_.strs[0];
            this.apdat_.SaveSystem();
            ServerData instance = ServerData.GetInstance();
            instance.playPoint_ = this.valueL1_;
            this.mode_ = 0;
            this.valueL2_ = 0L;
            // qlistL1_ gets one row per detail line, and only the first two values of each detail
            // row are copied into it.
            this.qlistL1_ = JTool.MakeArray<long[][]>(new int[] { playPointDetails.Length, 2 });
            for (int i = 0; i < playPointDetails.Length; i++)
            {
                this.qlistL1_[i][0] = playPointDetails[i][0];
                this.qlistL1_[i][1] = playPointDetails[i][1];
            }
            this.value4_ = 0;
            // value4_ becomes 1 only when the new score is strictly above the stored high score.
            // An equal score leaves the high score as it is and value4_ at 0.
            if (this.apdat_.playPointHighScore_ < this.valueL1_)
            {
                this.apdat_.playPointHighScore_ = this.valueL1_;
                this.value4_ = 1;
            }
            this.apdat_.lastPlayPoint_ = this.valueL1_;
            for (int j = 0; j < this.qlistL1_.Length; j++)
            {
                // Each whole detail row is copied into lastPlayPointDetails_, so its rows must be
                // at least as long as the detail rows.
                JSystem.Arraycopy(playPointDetails[j], 0, this.apdat_.lastPlayPointDetails_[j], 0, playPointDetails[j].Length);
            }
        }

        /// <summary>
        /// Prepares the car setup screen. It fills carSetup_, builds the list of temperature, skill
        /// and time-zone adjustments in ary4_, computes the setup status range, sets the car's
        /// drive bonuses and works out a preliminary time.
        /// </summary>
        private void TYPE_SETUP_Init()
        {
            Character driver = this.human_.driver_;
            Car car = this.human_.car_;
            // carSetup_ has 14 slots. Slots 2 and 4 start at the car's max rapid and slot 0 starts
            // at 30. Slots 12 and 13 start equal to the setup bonus computed for the race map's
            // weather, temperature and time zone.
            this.carSetup_ = new int[14];
            this.carSetup_[4] = (int) this.human_.GetMaxRapid();
            this.carSetup_[2] = this.carSetup_[4];
            this.carSetup_[11] = 0;
            this.carSetup_[0] = 30;
            EntryData entryData = this.apdat_.entryData_[this.apdat_.save_.ints[0x18]];
            CircuitData circuit = entryData.GetCircuit(-1);
            Map mapRace = this.apdat_.mapRace_;
            this.carSetup_[12] = this.carSetup_[13] = this.apdat_.GetSetupBonus(car, driver, mapRace.weather_, mapRace.temperature_, mapRace.timezone_);
            if (entryData.type_ != 2)
            {
                // Slot 12 is scaled as a percentage by the easing value from driver learning on
                // this circuit, for entries whose type_ is not 2. A bonus of 50 with an easing
                // value of 120 becomes 60, and with 80 it becomes 40.
                this.carSetup_[12] = (this.carSetup_[12] * Graph.Easing(80, 120, 5, driver.circuitLearning_[circuit.id_], 0)) / 100;
            }
            int temperature = this.entry_.GetTemperature(-1);
            // A temperature level of -1 or 1 adds at most one temperature row. The other levels
            // add none here.
            int temperaturesLevel = EntryData.GetTemperaturesLevel(temperature);
            SkillData info = this.apdat_.skillData_[0x7e];
            SkillData data4 = this.apdat_.skillData_[0x7f];
            SkillData data5 = this.apdat_.skillData_[0x7a];
            SkillData data6 = this.apdat_.skillData_[130];
            this.ary4_ = new Vector();
            // Each row in ary4_ is {skill or null, label, adjustment}. In the cold case, skill
            // 0x7e gives a fixed -30 and skill 0x7f gives its own value. With neither skill, a
            // plain label with -20 is used, and 0x7e wins when both skills are present.
            if (temperaturesLevel == -1)
            {
                if (driver.GetSkillValue(info, true) > 0)
                {
                    this.ary4_.Add(new object[] { info, info.name_, -30 });
                }
                else if (driver.GetSkillValue(data4, true) > 0)
                {
                    this.ary4_.Add(new object[] { data4, data4.name_, driver.GetSkillValue(data4, true) });
                }
                else
                {
                    this.ary4_.Add(new object[] { null, LT("気温が低い"), -20 });
                }
            }
            else if (temperaturesLevel == 1)
            {
                // The hot case is the mirror of the cold one: skill 0x7e gives its own value,
                // skill 0x7f gives a fixed -30, and with neither skill the row is -20.
                if (driver.GetSkillValue(info, true) > 0)
                {
                    this.ary4_.Add(new object[] { info, info.name_, driver.GetSkillValue(info, true) });
                }
                else if (driver.GetSkillValue(data4, true) > 0)
                {
                    this.ary4_.Add(new object[] { data4, data4.name_, -30 });
                }
                else
                {
                    this.ary4_.Add(new object[] { null, LT("気温が高い"), -20 });
                }
            }
            if (driver.GetSkillValue(data5, true) > 0)
            {
                // Skill 0x7a adds a row only for entry types 1 and 7. Skill 130 adds a row only
                // when the entry's time zone is 3.
                if ((this.entry_.type_ == 1) || (this.entry_.type_ == 7))
                {
                    this.ary4_.Add(new object[] { data5, data5.name_, driver.GetSkillValue(data5, true) });
                }
            }
            if ((driver.GetSkillValue(data6, true) > 0) && (this.entry_.GetTimeZone(-1) == 3))
            {
                this.ary4_.Add(new object[] { data6, data6.name_, driver.GetSkillValue(data6, true) });
            }
            // Every row's adjustment is added to slots 12 and 13 and to value4_, which starts at
            // 100. A bonus of 40 on a cold day with neither skill ends with slot 12 at 20 and
            // value4_ at 80.
            this.value4_ = 100;
            for (int i = 0; i < this.ary4_.Size(); i++)
            {
                object[] objArray = (object[]) this.ary4_.ElementAt(i);
                this.carSetup_[12] += (int) objArray[2];
                this.carSetup_[13] += (int) objArray[2];
                this.value4_ += (int) objArray[2];
            }
            // Slot 12 and value4_ are kept at 1 or more, and slot 13 is not clamped, so slot 13
            // can hold the unclamped total.
            this.carSetup_[12] = AppData.ClampMin(this.carSetup_[12], 1);
            this.value4_ = AppData.ClampMin(this.value4_, 1);
            this.arg2_ = 0x28;
            this.page_ = 0;
            if (driver.auraLevel_ != -1)
            {
                this.value3_ = 1;
            }
            int[] numArray = new int[] { 0, 1, 2 };
            // The status range uses the clamped slot 12 together with the simulator power of this
            // entry.
            this.qlist1_ = this.apdat_.GetSetupStatusRange(car, driver, this.carSetup_[12], this.apdat_.GetSimulatorPower(this.entry_, this.apdat_.GetSimulatorPowers()));
            this.list1_ = new int[3];
            this.list5_ = new int[3];
            this.DecideSetupSpeck();
            this.qlist2_ = JTool.MakeArray<int[][]>(new int[] { 3, 3 });
            Util.ArrayInit(this.qlist2_, -1);
            this.qlist3_ = JTool.MakeArray<int[][]>(new int[] { 3, 3 });
            Util.ArrayInit(this.qlist3_, 0);
            // The three values in list1_, read after DecideSetupSpeck runs, become drive bonuses 1
            // to 3 of the car. baseMaxRapid_ is recorded only after they are set.
            car.driveBonus_[1] = this.list1_[0];
            car.driveBonus_[2] = this.list1_[1];
            car.driveBonus_[3] = this.list1_[2];
            this.human_.baseMaxRapid_ = this.human_.GetMaxRapid(false);
            // The preliminary time is computed on the circuit with index arg1_ and then passed
            // through RevisePreliminaryTime.
            this.result_ = this.apdat_.circuitData_[this.arg1_].GetPreliminary(this.entry_, 0, car, true, this.human_);
            this.result_ = this.RevisePreliminaryTime(this.entry_, this.result_);
            this.arg2_ = 40;
            this.page_ = 0;
            this.list4_ = new int[3];
            if (driver.auraLevel_ != -1)
            {
                this.value3_ = 1;
            }
            // Event 0xd0 runs once, with the driver's name.
            if (!this.apdat_.CheckAlreadyEvent(0xd0))
            {
                this.apdat_.ExecEvent(0xd0, LT(driver.name_), null);
            }
            this.SetFrameRate(true);
        }

        private void TYPE_SAVE_Init()
        {
            this.InitDialog(LT("ゲームセーブ中"), string.Empty);
        }

        /// <summary>
        /// Sets the four config rows used on the config screen: screen quality, BGM, sound effects
        /// and vibration. CONFIG_NAMES, CONFIG_VALUE_NAMES, CONFIG_VALUES, CONFIG_VALUE_REVERSE and
        /// CONFIG_VALUE_MAX are index-aligned by row, and both language branches assign the same
        /// values.
        /// </summary>
        private void TYPE_CONFIG_Init()
        {
            if (Language.English())
            {
                CONFIG_QUALITY = 0;
                CONFIG_BGM = 1;
                CONFIG_SE = 2;
                CONFIG_VIB = 3;
                CONFIG_NAMES = new string[] { LT("画面"), "BGM", LT("効果音"), LT("振動") };
                // BGM and sound effects have empty value-name arrays, while the quality and
                // vibration rows each name their two choices.
                CONFIG_VALUE_NAMES = new string[][] { 
                    new string[] { LT("描画優先"), LT("速度優先") },
                    new string[0], new string[0],
                    new string[] { LT("有効"), LT("無効") }
                 };
                CONFIG_VALUES = new int[] { 0x60000, 0x80000, 0x90000, 0x190000 };
                CONFIG_VALUE_REVERSE = new bool[] { true, false, false, true };
                // Each value in CONFIG_VALUE_MAX matches its row: the two-choice rows get 2 and
                // the BGM and sound effect rows get 6.
                CONFIG_VALUE_MAX = new int[] { 2, 6, 6, 2 };
            }
            else
            {
                CONFIG_QUALITY = 0;
                CONFIG_BGM = 1;
                CONFIG_SE = 2;
                CONFIG_VIB = 3;
                CONFIG_NAMES = new string[] { LT("画面"), "BGM", LT("効果音"), LT("振動") };
                CONFIG_VALUE_NAMES = new string[][] { 
                    new string[] { LT("描画優先"), LT("速度優先") },
                    new string[0], new string[0],
                    new string[] { LT("有効"), LT("無効") }
                 };
                CONFIG_VALUES = new int[] { 0x60000, 0x80000, 0x90000, 0x190000 };
                CONFIG_VALUE_REVERSE = new bool[] { true, false, false, true };
                CONFIG_VALUE_MAX = new int[] { 2, 6, 6, 2 };
            }
            // The current settings are read from save slots 9 and 15 into value1_ and value2_.
            this.value1_ = this.apdat_.save_.ints[9];
            this.value2_ = this.apdat_.save_.ints[0xf];
        }

        /// <summary>
        /// Prepares the analysis screen. It loads event 2, computes the research amount and ranks
        /// every group member for selection.
        /// </summary>
        private void TYPE_ANALYSIS_Init()
        {
            this.resEvents_ = new ResourceManager[6];
            this.eventIds_ = new int[] { 2 };
            this.SetEvent(0);
            this.value1_ = this.car_.GetResearchFromAnalyze(this.group_);
            // The research amount is never below 1, even when the analysis gives zero or less.
            if (this.value1_ <= 0)
            {
                this.value1_ = 1;
            }
            int group = this.car_.GetGroup();
            Vector vector = new Vector();
            // Collects each group's driver, where present, and its mechanics, in group order.
            for (int i = 0; i < this.apdat_.groups_.Length; i++)
            {
                Group group2 = this.apdat_.groups_[i];
                if (group2.driver_ != -1)
                {
                    vector.AddElement(new JInteger(group2.driver_));
                }
                for (int k = 0; k < group2.mechanic_.Size(); k++)
                {
                    vector.AddElement(group2.mechanic_.ElementAt(k));
                }
            }
            this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
            // Bubble sort into descending order of status 4, with 100,000 added for members of the
            // car's group. A same-group member with 40 scores 100,040 and comes before an outside
            // member with 900.
            for (int j = 0; j < (this.list1_.Length - 1); j++)
            {
                for (int m = this.list1_.Length - 1; m > j; m--)
                {
                    Character character = this.apdat_.characters_[this.list1_[m - 1]];
                    Character character2 = this.apdat_.characters_[this.list1_[m]];
                    int num5 = character.GetStatus(4);
                    if (group == character.GetGroup())
                    {
                        num5 += 0x186a0;
                    }
                    int num6 = character2.GetStatus(4);
                    if (group == character2.GetGroup())
                    {
                        num6 += 0x186a0;
                    }
                    if (num5 < num6)
                    {
                        int num7 = this.list1_[m];
                        this.list1_[m] = this.list1_[m - 1];
                        this.list1_[m - 1] = num7;
                    }
                }
            }
            // The kit is built from car_ and keeps the car's own name in realName_.
            this.kit_ = new CarKit(this.car_) {
                realName_ = this.car_.name_
            };
        }

        /// <summary>
        /// Prepares the race entry screen. It filters the entry list, keeps the current selection,
        /// resets each entry's circuit cursor and sets up the parts for types 0x27 and 0x95.
        /// </summary>
        private void TYPE_ENTRY_RACE_Init()
        {
            this.list2_ = new int[this.apdat_.entryData_.Length];
            if (this.list1_ != null)
            {
                // The value under page_ is saved first, so the same entry can be found again after
                // filtering shifts the indexes.
                int num = this.list1_[this.page_];
                List<int> list = new List<int>();
                for (int i = 0; i < this.list1_.Length; i++)
                {
                    // Keeps entry indexes (0 or more) and group-style markers of -100 or lower.
                    // Values from -99 to -1 are dropped.
                    if (this.list1_[i] >= 0 || this.list1_[i] <= -100)
                    {
                        list.Add(this.list1_[i]);
                    }
                }
                this.list1_ = list.ToArray();
                // page_ moves to the new position of the saved value. When that value was dropped,
                // page_ keeps its old number.
                for (int j = 0; j < this.list1_.Length; j++)
                {
                    if (this.list1_[j] == num)
                    {
                        this.page_ = j;
                    }
                }
            }
            for (int k = 0; k < this.list1_.Length; k++)
            {
                if (this.list1_[k] >= 0)
                {
                    // nextCircuit_ is reset to 0 for every listed entry.
                    this.apdat_.entryData_[this.list1_[k]].nextCircuit_ = 0;
                }
            }
            if (this.type_ == 0x27)
            {
                int num4 = this.list1_[this.page_];
                EntryData data = this.apdat_.entryData_[num4];
                this.swipeBox_ = new SwipeBox();
                // For type 0x27, the swipe box has one cell per circuit of the selected entry and
                // selection turned off. imgCircuits_ starts as one empty row.
                this.swipeBox_.Init(30, 60, data.circuits_.Length, 10, true);
                this.swipeBox_.SelectEnable = false;
                this.imgCircuits_ = new Image[1][];
                this.imgCircuits_[0] = new Image[0];
            }
            if (this.type_ == 0x95)
            {
                this.value1_ = -1;
            }
        }

        /// <summary>
        /// Prepares the sponsor payment screen. It allocates one row per contracted sponsor plus
        /// one extra row, totals their pay and clears the cancel lock of every loaded sponsor.
        /// </summary>
        private void TYPE_SPONSOR_PAY_Init()
        {
            SponsorData[] contractSponsors = this.apdat_.GetContractSponsors();
            // qlistL1_ has rows of 3 longs, all set to -1. qlist2_ has the same shape and keeps
            // C#'s zero defaults.
            this.qlistL1_ = JTool.MakeArray<long[][]>(new int[] { contractSponsors.Length + 1, 3 });
            for (int i = 0; i < this.qlistL1_.Length; i++)
            {
                for (int j = 0; j < this.qlistL1_[i].Length; j++)
                {
                    this.qlistL1_[i][j] = -1L;
                }
            }
            this.qlist2_ = JTool.MakeArray<int[][]>(new int[] { contractSponsors.Length + 1, 3 });
            this.select_ = -1;
            this.valueL1_ = 0L;
            for (int k = 0; k < contractSponsors.Length; k++)
            {
                // valueL1_ is the sum of GetTotalPay over the contracted sponsors, and it is 0
                // when there are none.
                this.valueL1_ += contractSponsors[k].GetTotalPay();
            }
            foreach (SponsorData data in this.apdat_.sponsorData_)
            {
                if (data != null)
                {
                    data.cancelLock_ = false;
                }
            }
        }

        /// <summary>
        /// Prepares the training screen. It lists the training entries whose state_ is 1, sorted by
        /// the qp comparer, and the member ids of the group at index value1_.
        /// </summary>
        private void TYPE_TRAINING_Init()
        {
            Vector vector = new Vector();
            for (int i = 0; i < this.apdat_.trainingData_.Length; i++)
            {
                TrainingData data = this.apdat_.trainingData_[i];
                if ((data != null) && (data.state_ == 1))
                {
                    vector.AddElement(new JInteger(i));
                }
            }
            this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
            ArrayUtil.Sort<int>(this.list1_, new ArrayUtil.CompareMethod<int>(this.qp), null);
            this.group_ = this.apdat_.groups_[this.value1_];
            Character[] members = this.group_.GetMembers();
            this.list3_ = new int[members.Length];
            for (int j = 0; j < members.Length; j++)
            {
                this.list3_[j] = members[j].id_;
            }
            // page_ becomes the position of chara_ among the member ids, taking the last match.
            // When chara_ is not found, page_ keeps its earlier value.
            for (int k = 0; k < this.list3_.Length; k++)
            {
                if (this.chara_.id_ == this.list3_[k])
                {
                    this.page_ = k;
                }
            }
            // value4_ holds a copy of the character's energy.
            this.value4_ = this.chara_.energy_;
        }

        /// <summary>
        /// Lists the tunable car models, highest rank first, and clears touch guide 20.
        /// </summary>
        private void TYPE_TUNE_MACHINE_LIST_Init()
        {
            global::data.CarData[] carData = this.apdat_.carData_;
            Vector vector = new Vector();
            for (int i = 0; i < carData.Length; i++)
            {
                if ((carData[i] != null) && carData[i].tunePossible_)
                {
                    vector.AddElement(new JInteger(i));
                }
            }
            this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
            // Sorting on minus the rank in ascending order puts higher ranks first. Ranks 3 and 7
            // give keys -3 and -7, so the rank-7 car leads.
            for (int j = 0; j < (this.list1_.Length - 1); j++)
            {
                for (int k = this.list1_.Length - 1; k > j; k--)
                {
                    int num3 = -carData[this.list1_[k - 1]].GetRank();
                    int num4 = -carData[this.list1_[k]].GetRank();
                    if (num3 > num4)
                    {
                        int num5 = this.list1_[k];
                        this.list1_[k] = this.list1_[k - 1];
                        this.list1_[k - 1] = num5;
                    }
                }
            }
            this.apdat_.ClearTouchGuide(20);
        }

        /// <summary>
        /// Builds the parts tuning lists: one row per part type that has parts in state 1, plus row
        /// 0, which holds them all.
        /// </summary>
        private void TYPE_TUNE_PARTS_LIST_Init()
        {
            Vector vector = new Vector();
            for (int i = 0; i < this.apdat_.partsData_.Length; i++)
            {
                if (this.apdat_.partsData_[i].state_ == 1)
                {
                    vector.AddElement(new JInteger(i));
                }
            }
            int[] list = this.apdat_.IntegerVectorToIntAry(vector);
            // Sorts ascending by type times 1000 minus rank, so types come in order and the higher
            // rank comes first within a type. Type 1 rank 10 gives 990, ahead of type 2 rank 5 at
            // 1995.
            for (int j = 0; j < (list.Length - 1); j++)
            {
                for (int k = list.Length - 1; k > j; k--)
                {
                    int num3 = (this.apdat_.partsData_[list[k - 1]].type_ * 0x3e8) - this.apdat_.partsData_[list[k - 1]].GetRank(0);
                    int num4 = (this.apdat_.partsData_[list[k]].type_ * 0x3e8) - this.apdat_.partsData_[list[k]].GetRank(0);
                    if (num3 > num4)
                    {
                        int num5 = list[k];
                        list[k] = list[k - 1];
                        list[k - 1] = num5;
                    }
                }
            }
            Vector vector3 = new Vector();
            Vector vector4 = new Vector();
            // Splits the sorted indexes by type. Only types with at least one part get a row, and
            // each row keeps the sorted order.
            for (int m = 0; m < this.apdat_.partsTypeData_.Length; m++)
            {
                vector = new Vector();
                for (int n = 0; n < list.Length; n++)
                {
                    PartsData data = this.apdat_.partsData_[list[n]];
                    if (data.type_ == m)
                    {
                        vector.AddElement(new JInteger(list[n]));
                    }
                }
                if (vector.Size() > 0)
                {
                    vector4.AddElement(new JInteger(m));
                    vector3.AddElement(this.apdat_.IntegerVectorToIntAry(vector));
                }
            }
            // Index 0 of list1_ is -1, the all-types row, and index i+1 holds the type id for
            // qlist1_ row i+1.
            this.qlist1_ = new int[vector3.Size() + 1][];
            this.list1_ = new int[vector3.Size() + 1];
            this.list1_[0] = -1;
            for (int i2 = 0; i2 < vector3.Size(); i2++)
            {
                this.list1_[i2 + 1] = ((JInteger) vector4.ElementAt(i2)).IntValue();
                this.qlist1_[i2 + 1] = (int[]) vector3.ElementAt(i2);
            }
            // Row 0 of qlist1_ joins every type row in order, giving the full list.
            vector = new Vector();
            for (int i3 = 1; i3 < this.qlist1_.Length; i3++)
            {
                for (int i4 = 0; i4 < this.qlist1_[i3].Length; i4++)
                {
                    vector.AddElement(new JInteger(this.qlist1_[i3][i4]));
                }
            }
            this.qlist1_[0] = this.apdat_.IntegerVectorToIntAry(vector);
            // list3_ and list4_ have one zeroed slot per row, the all-types row included.
            this.list3_ = new int[vector3.Size() + 1];
            this.list4_ = new int[vector3.Size() + 1];
        }

        private void TYPE_SYSTEM_MENU_Init()
        {
            // Menu item 0x21 is added only when Config.PTW is set. The other items are always
            // added, in this order.
            this.AddMenu(1, 1);
            this.AddMenu(2, 1);
            this.AddMenu(3, 1);
            this.AddMenu(30, 1);
            if (bririlin.common.cfg.Config.PTW)
            {
                this.AddMenu(0x21, 1);
            }
            this.AddMenu(5, 1);
        }

        private void TYPE_MEMBER_MENU_Init()
        {
            // The second argument is 0 when there is at most one group and 1 otherwise.
            this.AddMenu(20, (this.apdat_.groups_.Length <= 1) ? 0 : 1);
        }

        private void TYPE_GRANDPRIX_MENU_Init()
        {
            this.AddMenu(14, 1);
            this.AddMenu(15, 1);
        }

        private void TYPE_OFFICE_MENU_Init()
        {
            this.AddMenu(0x13, 1);
            this.AddMenu(0x1d, 1);
            this.AddMenu(0x16, 1);
            this.AddMenu(0x1c, 1);
            this.AddMenu(0x1f, 1);
            this.AddMenu(4, 1);
            this.AddMenu(0x23, 1);
            this.AddMenu(0x24, 1);
        }

        private void TYPE_RACE_MENU_Init()
        {
            // menus_ is cleared first so that calling this method again does not add the items
            // twice.
            this.menus_ = null;
            this.AddMenu(2, 1);
            this.AddMenu(3, 1);
            this.AddMenu(0x15, 1);
            // When race skip is enabled, item 0x20 is added with 1 when the entry's highRank_ is
            // 0, and with 0 otherwise.
            if (cfg.MyConfig.RACESKIP_ENABLE)
            {
                int num;
                if (this.entry_.highRank_ == 0)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }
                this.AddMenu(0x20, num);
            }
        }

        private void TYPE_MAIN_MENU_Init()
        {
            // menus_ is cleared before the items are added. flag is true here, so item 0x10 gets
            // 1, and item 10 is added only when apdat_.Check(8) holds.
            this.menus_ = null;
            bool flag = true;
            this.AddMenu(0x1a, 1);
            this.AddMenu(0x10, flag ? 1 : 0);
            if (this.apdat_.Check(8))
            {
                this.AddMenu(10, 1);
            }
            this.AddMenu(11, 1);
            this.AddMenu(0, 1);
            this.value1_ = 0;
        }

        /// <summary>
        /// Starts a worker thread that runs this form as its JRunnable. The soft labels are reset
        /// and any running thread is stopped first, so only one worker is running when the new one
        /// starts.
        /// </summary>
        public void ThreadStart(int thMode, object arg = null)
        {
            this.SetSoftLabel(0, 0, -1, -1);
            // Blocks until the earlier thread is gone, before th_ is replaced below.
            this.ThreadInterrupt();
            this.apdat_.CheckStatus();
            this.thExp_ = null;
            this.thArgument_ = arg;
            this.thMode_ = thMode;
            // The state, mode, argument and cleared error are set before Start, so the new thread
            // sees them when it begins.
            this.thState_ = 1;
            this.thInterrupt_ = false;
            this.th_ = new JThread(this);
            this.th_.Start();
        }

        /// <summary>
        /// Interrupts the current worker thread and ignores any exception from the interrupt. It
        /// then waits, polling every 100 ms, until th_ becomes null.
        /// </summary>
        public void ThreadInterrupt()
        {
            try
            {
                if (this.th_ != null)
                {
                    this.th_.Interrupt();
                }
            }
            catch (Exception)
            {
            }
            // The loop only ends once th_ has been set to null, so a caller stays blocked until
            // that happens. When th_ is already null, the method returns at once.
            while (this.th_ != null)
            {
                try
                {
                    JThread.Sleep(100L);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
