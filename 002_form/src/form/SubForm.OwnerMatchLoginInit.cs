/*
 * Holds the set-up routines for many kinds of SubForm screen. Each one reads game data from apdat_
 * (characters, groups, entries, items, save values) and leaves its result in SubForm fields such
 * as qlist1_, qlist2_, list1_, ary1_, text_, value1_ and value2_. Several begin the same way: they
 * allocate a six-slot resEvents_ array, set a single event id and call SetEvent(0). Ordering is
 * mostly done with in-place adjacent-swap passes. These keep equal items in their existing order,
 * and some routines rely on that to stack two sort keys. A few routines also write back to shared
 * state, such as tune counts, win percentages and run-once events.
 */
using bririlin;
using bririlin.unity.ui;
using bririlin.unity.util;
using game.map;
using game;
using data;
using form;
using java.lang;
using main;
using system.coin.ui;
using UnityEngine;
using system;
using game.multiplay;
using java.util;
using record;
using system.friend;
using system.friend.ui;
using game.friend;
using System.Collections.Generic;
using static main.AppData;

/**
* サブ画面(汎用)
*/
namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        //---------------------------------------------------
        // FMオーナースキル合成
        // (初期化)
        void TYPE_OWNER_SKILL_Init()
        {
            // Shared preamble: resEvents_ and eventIds_ are both assigned before SetEvent(0) is
            // called, so the call runs with event id 2 already in place.
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);
            // Null character slots are skipped before Check(8) is called, so a null entry never
            // reaches Check.
            List<int> baseList = new List<int>();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                if (apdat_.characters_[i] == null) continue;
                if (apdat_.characters_[i].Check(8))
                {
                    baseList.Add(i);
                }
            }
            // Drivers of every group are collected first (a driver of -1 means none), and the
            // mechanics of every group follow in a second pass. Every driver therefore comes
            // before every mechanic in the final order.
            List<int> list = new List<int>();
            foreach (Group group in apdat_.groups_)
            {
                if (group.driver_ != -1)
                {
                    list.Add(group.driver_);
                }
            }
            foreach (Group group2 in apdat_.groups_)
            {
                for (int k = 0; k < group2.mechanic_.Size(); k++)
                {
                    // mechanic_ holds boxed JInteger values, so each element is cast and unwrapped
                    // with IntValue().
                    list.Add(((JInteger)group2.mechanic_.ElementAt(k)).IntValue());
                }
            }
            // Holds 28 (offset, row) pairs. Rows 0 and 2 hold six offsets (±1, ±2, ±3) and rows 1
            // and 3 hold eight (±1 to ±4). Each row alternates left and right, moving outward from
            // the centre.
            int[][] array = new int[][]
            {
                new int[]
                {
                    -1,
                    0
                },
                new int[]
                {
                    1,
                    0
                },
                new int[]
                {
                    -2,
                    0
                },
                new int[]
                {
                    2,
                    0
                },
                new int[]
                {
                    -3,
                    0
                },
                new int[]
                {
                    3,
                    0
                },
                new int[]
                {
                    -1,
                    1
                },
                new int[]
                {
                    1,
                    1
                },
                new int[]
                {
                    -2,
                    1
                },
                new int[]
                {
                    2,
                    1
                },
                new int[]
                {
                    -3,
                    1
                },
                new int[]
                {
                    3,
                    1
                },
                new int[]
                {
                    -4,
                    1
                },
                new int[]
                {
                    4,
                    1
                },
                new int[]
                {
                    -1,
                    2
                },
                new int[]
                {
                    1,
                    2
                },
                new int[]
                {
                    -2,
                    2
                },
                new int[]
                {
                    2,
                    2
                },
                new int[]
                {
                    -3,
                    2
                },
                new int[]
                {
                    3,
                    2
                },
                new int[]
                {
                    -1,
                    3
                },
                new int[]
                {
                    1,
                    3
                },
                new int[]
                {
                    -2,
                    3
                },
                new int[]
                {
                    2,
                    3
                },
                new int[]
                {
                    -3,
                    3
                },
                new int[]
                {
                    3,
                    3
                },
                new int[]
                {
                    -4,
                    3
                },
                new int[]
                {
                    4,
                    3
                }
            };
            // Each row has ten ints: [0] is the character index, [1] and [2] are the offset and
            // row taken from array[l], and [3] is a value from Util.Random(100); slots 4 to 9 stay
            // zero. For example, the third collected character (l = 2) gets offset -2 in row 0.
            qlist1_ = new int[list.Count][];
            for (int l = 0; l < list.Count; l++)
            {
                qlist1_[l] = new int[10];
                qlist1_[l][0] = list[l];
                qlist1_[l][1] = array[l][0];
                qlist1_[l][2] = array[l][1];
                qlist1_[l][3] = Util.Random(100);
            }
            // value1_ holds the owner's skill level as it stands when the screen opens.
            value1_ = apdat_.owner_.GetSkillLevel();
        }

        void TYPE_OWNER_INFO_Init()
        {
            // The owner is cached, and its skill gauge is refreshed before the screen reads it.
            owner_ = apdat_.owner_;
            apdat_.owner_.UpdateSkillGague();
            // For each friend, friendId_ is parsed with int.Parse, which throws on non-numeric
            // text, and the result is looked up in GameFriendManager. Friends with no GameFriend
            // record are left out, so the list can be shorter than friendList_.
            List<Owner> list = new List<Owner>();
            MyFriend instance = MyFriend.GetInstance();
            GameFriendManager instance2 = GameFriendManager.GetInstance();
            for (int i = 0; i < instance.friendList_.Size(); i++)
            {
                Friend friend = (Friend)instance.friendList_.ElementAt(i);
                GameFriend gameFriend = instance2.Get(int.Parse(friend.friendId_.Get()));
                if (gameFriend != null)
                {
                    list.Add(gameFriend.owner_);
                }
            }
            // Builds a staggered grid of slots. num is the row, 18 is the horizontal step, 10 is
            // the vertical step, and even rows hold 10 slots while odd rows hold 9. count = 10*3 +
            // 9*2 = 48, so the loop makes exactly five rows (10, 9, 10, 9, 10).
            int num = 0;
            int num2 = 18;
            int num3 = 10;
            int num4 = 10;
            List<int[]> list2 = new List<int[]>();
            int count = num4 * 3 + (num4 - 1) * 2;
            while (count > 0)
            {
                int num5 = num4 - num % 2;
                for (int j = 0; j < num5; j++)
                {
                    // Centres each row on x = 0. A 10-slot row runs from -18*9/2 = -81 to 81 in
                    // steps of 18; a 9-slot row runs from -72 to 72.
                    int num6 = -num2 * (num5 - 1) / 2 + j * num2;
                    // y steps down 0, -10, -20 and so on. num8 is y shifted up by 10, and it is
                    // used only in the key x² + num8²·TYPE_TRAINING. That key is smallest near (0,
                    // -10), with vertical distance weighted by TYPE_TRAINING.
                    int num7 = -num * num3;
                    int num8 = num7 + num3;
                    list2.Add(new int[]
                    {
                        num6,
                        num7,
                        num6 * num6 + num8 * num8 * TYPE_TRAINING
                    });
                    count--;
                }
                num++;
            }
            List<int[]> sortable = list2;
            // The comparator is created once and kept in the static pm, then reused on later
            // opens. Subtracting keys gives ascending order, so the slots nearest (0, -10) come
            // first.
            if (SubForm.pm == null)
            {
                SubForm.pm = delegate (int[] a, int[] b)
                {
                    return a[2] - b[2];
                };
            }
            ArrayUtil.Sort<int[]>(sortable, SubForm.pm, null);
            List<object[]> list3 = new List<object[]>();
            // The k-th friend owner gets the k-th nearest slot, stored as [owner, x, y, random].
            // Friends beyond the 48 slots are dropped.
            for (int k = 0; k < list.Count; k++)
            {
                if (k < list2.Count)
                {
                    list3.Add(new object[]
                    {
                        list[k],
                        list2[k][0],
                        list2[k][1],
                        Util.Random(100)
                    });
                }
            }
            List<object[]> sortable2 = list3;
            // A second comparator, cached in po, sorts by the random value. Each owner keeps the
            // slot assigned by nearness, but the order of ary1_ becomes random.
            if (SubForm.po == null)
            {
                SubForm.po = delegate (object[] a, object[] b)
                {
                    return (int)a[3] - (int)b[3];
                };
            }
            ArrayUtil.Sort<object[]>(sortable2, SubForm.po, null);
            ary1_ = new java.util.Vector();
            for (int l = 0; l < list3.Count; l++)
            {
                ary1_.Add(list3[l]);
            }
        }

        void TYPE_DIALOG_Init()
        {
            // dialogExtension_[0] selects a resource kind and [1] gives the amount wanted; kind 2
            // is left untouched. For kinds 0, 1, 3, 4 and 5, the current holding (save lngs[0],
            // points, fuel, nitro or grain) is subtracted, which turns the amount into a
            // shortfall.
            if (dialogExtension_ != null)
            {
                int num = dialogExtension_[0];
                int num2 = dialogExtension_[1];
                if (num != 2)
                {
                    int num3 = 0;
                    if (num == 0)
                    {
                        num2 -= (int)apdat_.save_.lngs[0];
                    }
                    if (num == 1)
                    {
                        num2 -= apdat_.GetPoint();
                    }
                    if (num == 3)
                    {
                        num2 -= apdat_.GetFuel();
                    }
                    if (num == 4)
                    {
                        num2 -= apdat_.GetNitro();
                    }
                    if (num == 5)
                    {
                        num2 -= apdat_.GetGrain();
                    }
                    // num3 is the medal cost of the shortfall. The loop then raises num2 as far as
                    // it can while GetMedalOfItem still returns that same cost.
                    num3 = apdat_.GetMedalOfItem(num, num2);
                    int num4 = 100;
                    // Each step that keeps the cost is accepted; a step that changes it is
                    // rejected and the step shrinks. Kind 0 tries 100, then 50, and stops when 50
                    // fails; other kinds go 100, 10, 1 and stop. For example, if the cost holds up
                    // to 299 and the shortfall is 230: 330 fails, 240 to 290 pass, 300 fails, 291
                    // to 299 pass, 300 fails, and the result is 299.
                    for (; ; )
                    {
                        int num5 = num2 + num4;
                        int medalOfItem = apdat_.GetMedalOfItem(num, num5);
                        if (medalOfItem == num3)
                        {
                            num2 = num5;
                        }
                        else if (num == 0)
                        {
                            if (num4 == 100)
                            {
                                num4 = 50;
                            }
                            else
                            {
                                num4 /= 10;
                                if (num4 <= 10)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            num4 /= 10;
                            if (num4 <= 0)
                            {
                                break;
                            }
                        }
                    }
                    // value1_ holds the widened amount and value2_ the medal count it costs.
                    value1_ = num2;
                    value2_ = num3;
                }
            }
        }

        void TYPE_EVOLUTION_Init()
        {
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);
            
            // num is the id of the group being viewed, or -1 when group_ is null.
            int num = -1;
            if (group_ != null)
            {
                num = group_.id_;
            }
            // Gathers every group's driver, boxed so it matches the JInteger elements of
            // mechanic_, followed by that group's mechanics. The result is then converted to the
            // int array list1_.
            java.util.Vector vector = new java.util.Vector();
            for (int i = 0; i < apdat_.groups_.Length; i++)
            {
                Group group = apdat_.groups_[i];
                if (group.driver_ != -1)
                {
                    vector.AddElement(new JInteger(group.driver_));
                }
                for (int j = 0; j < group.mechanic_.Size(); j++)
                {
                    vector.AddElement(group.mechanic_.ElementAt(j));
                }
            }
            list1_ = apdat_.IntegerVectorToIntAry(vector);
            
            // Sorts in descending order of GetStatus(3), with 100000 added for characters in group
            // num so they lead the list. For example, a member with 500 scores 100500 and stays
            // ahead of an outsider with 900. When num is -1, the bonus goes to characters whose
            // GetGroup() is -1.
            for (int k = 0; k < list1_.Length - 1; k++)
            {
                for (int l = list1_.Length - 1; l > k; l--)
                {
                    Character character = apdat_.characters_[list1_[l - 1]];
                    Character character2 = apdat_.characters_[list1_[l]];
                    int @int = character.GetStatus(3);
                    if (num == character.GetGroup())
                    {
                        @int += 100000;
                    }
                    int int2 = character2.GetStatus(3);
                    if (num == character2.GetGroup())
                    {
                        int2 += 100000;
                    }
                    if (@int < int2)
                    {
                        int num2 = list1_[l];
                        list1_[l] = list1_[l - 1];
                        list1_[l - 1] = num2;
                    }
                }
            }
            // data_.type_ selects what is evolving: 3 is a Car, whose state is also set to 0; 9 is
            // a CarKit; 1 is Parts. text_ gets the name and value1_ the grade. Any other type
            // leaves both unchanged.
            if (data_.type_ == 3)
            {
                text_ = data_.Get<Car>().name_;
                value1_ = data_.Get<Car>().grade_;
                data_.Get<Car>().ChangeState(0);
            }
            if (data_.type_ == 9)
            {
                text_ = data_.Get<CarKit>().GetName(true);
                value1_ = data_.Get<CarKit>().grade_;
            }
            if (data_.type_ == 1)
            {
                text_ = data_.Get<Parts>().GetName();
                value1_ = data_.Get<Parts>().grade_;
                
            }
        }

        void TYPE_EVOLUTION_WINDOW_Init()
        {
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);
            // With no list supplied, ary1_ becomes a one-item list holding data_. That way
            // ResetEvolutionWindow always has at least one item to work from.
            if (ary1_ == null)
            {
                ary1_ = new java.util.Vector();
                ary1_.Add(data_);
            }
            ResetEvolutionWindow();
            apdat_.ClearTouchGuide(22);
        }

        void TYPE_USE_TOOL_Init()
        {
            // This screen needs only the shared event preamble.
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);
        }

        void TYPE_BUILD_LIST_Init()
        {
            // Keeps the buildings that pass Check(TYPE_MATCHRACE_RESULT). A parallel list stores
            // each one's key, model_.sort_ × 10000.
            ary1_ = new java.util.Vector();
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++)
            {
                Building building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
                if (!building.Check(TYPE_MATCHRACE_RESULT))
                {
                    continue;
                }
                ary1_.Add(building);
                list.Add(building.model_.sort_ * 10000);
            }
            // Ascending sort by key, with ties broken by string.CompareTo on GetName(). list and
            // ary1_ are swapped in step so each key stays beside its building. For example, keys
            // 20000 then 10000 get swapped.
            for (int j = 0; j < ary1_.Size() - 1; j++)
            {
                for (int k = ary1_.Size() - 1; k > j; k--)
                {
                    Building building2 = (Building)ary1_.ElementAt(k - 1);
                    Building building3 = (Building)ary1_.ElementAt(k);
                    if (list[k - 1] > list[k] || (list[k - 1] == list[k] && building2.GetName().CompareTo(building3.GetName()) > 0))
                    {
                        Util.ArrayChange(list, k - 1, k);
                        Util.ArrayChange(ary1_, k - 1, k);
                    }
                }
            }
        }

        void TYPE_OFFER_Init()
        {
            apdat_.ClearTouchGuide(17);
        }
        
        void TYPE_CAR_COLOR_SELECT_Init()
        {
            // The colour choices are the identity indexes 0 to 8. The cursor starts on car_'s
            // current colour, so car_ must already be set.
            list1_ = new int[9];
            for (int i = 0; i < list1_.Length; i++)
            {
                list1_[i] = i;
            }
            select_ = car_.color_;
        }

        void TYPE_TUNEUPD_MACHINE_Init()
        {
            // arg2_ selects the car data and arg3_ the tune slot.
            CarData carData = apdat_.carData_[arg2_];
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);
            // Builds a 28×3 table with [0] the stat index, [1] the spec value now and [2] the
            // value after one more tune.
            qlist1_ = JTool.MakeArray<int[][]>(new int[] { 28, 3 });
            for (int i = 0; i < 28; i++)
            {
                qlist1_[i][0] = i;
                qlist1_[i][1] = carData.GetSpeck(i, null, true, true);
            }
            // tuneCount_[arg3_] is raised by one only while the after-values are read, then
            // lowered again. The decrement has to follow every read, or the car would keep a tune
            // it never received.
            int num = CarData.TUNESTATUS[arg3_];
            carData.tuneCount_[arg3_]++;
            int[] inc = new int[28];
            for (int j = 0; j < 28; j++)
            {
                inc[j] = carData.GetSpeck(j, null, true, true) - qlist1_[j][1];
            }
            for (int k = 0; k < 28; k++)
            {
                qlist1_[k][2] = carData.GetSpeck(k, null, true, true);
            }
            carData.tuneCount_[arg3_]--;

            // Only the four rows named by the first four entries of CarData.TUNESTATUS are kept,
            // in that order. The kept rows are the same arrays built above.
            java.util.Vector vector = new java.util.Vector();
            for (int l = 0; l < 4; l++)
            {
                vector.AddElement(qlist1_[CarData.TUNESTATUS[l]]);
            }
            qlist1_ = new int[vector.Size()][];
            for (int m = 0; m < qlist1_.Length; m++)
            {
                qlist1_[m] = (int[])vector.ElementAt(m);
            }
        }

        void TYPE_MATCHRACE_LOG_Init()
        {
            // Flattens every matchLog_ group into one list.
            List<BattleLog> list = new List<BattleLog>();
            for (int i = 0; i < apdat_.matchLog_.Length; i++)
            {
                for (int j = 0; j < apdat_.matchLog_[i].Count; j++)
                {
                    list.Add(apdat_.matchLog_[i][j]);
                }
            }
            // Adjacent-swap pass that puts the newest timestamp first.
            for (int k = 0; k < list.Count - 1; k++)
            {
                for (int l = list.Count - 1; l > k; l--)
                {
                    if (list[l - 1].timestamp_ < list[l].timestamp_)
                    {
                        BattleLog value = list[l];
                        list[l] = list[l - 1];
                        list[l - 1] = value;
                    }
                }
            }
            // A second pass moves entries whose decision_ is false ahead of those whose decision_
            // is true. It swaps only on a strict mismatch, so the newest-first order holds within
            // each group.
            for (int m = 0; m < list.Count - 1; m++)
            {
                for (int n = list.Count - 1; n > m; n--)
                {
                    if (list[n - 1].decision_ && !list[n].decision_)
                    {
                        BattleLog value2 = list[n];
                        list[n] = list[n - 1];
                        list[n - 1] = value2;
                    }
                }
            }
            ary1_ = new java.util.Vector();
            for (int num = 0; num < list.Count; num++)
            {
                ary1_.Add(list[num]);
            }
            
            // Both ranking tables start as two empty arrays, so they can be read safely before any
            // ranking arrives. requestMatchRanking_ is then raised.
            matchRanking_ = new MatchRankingRecord[2][];
            matchRankingNew_ = new MatchRankingRecord[2][];

            for (int i = 0; i < matchRanking_.Length; i++)
            {
                matchRanking_[i] = new MatchRankingRecord[0];
                matchRankingNew_[i] = new MatchRankingRecord[0];
            }

            requestMatchRanking_ = true;
        }

        void TYPE_MATCHRACE_RESULT_Init()
        {
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            // Event id 4 is used when entry_ exists and GetTimeZone(-1) returns 3; otherwise id 3
            // is used.
            if (entry_ != null && entry_.GetTimeZone(-1) == 3)
            {
                eventIds_ = new int[] { 4 };
            }
            else
            {
                eventIds_ = new int[] { 3 };
            }
            SetEvent(0);
            // battleLog_ is read only for TYPE_MATCHRACE_RESULT. For a revenge match, the revenge
            // score is shown instead of myScore_. Other types keep the value1_ and value2_ they
            // already had.
            if (type_ == TYPE_MATCHRACE_RESULT)
            {
                value1_ = battleLog_.result_;
                value2_ = (battleLog_.isRevenge_ ? battleLog_.revengeScore_ : battleLog_.myScore_);
            }
            // Jingle 5 plays when value1_ is 1, and jingle 6 plays for any other result.
            if (value1_ == 1)
            {
                jingle_ = 5;
            }
            else
            {
                jingle_ = 6;
            }
        }

        void TYPE_MATCHRACE_ENTRY_Init()
        {
            // The selection resets to 0 and task 3 starts via ThreadStart(3, null).
            select_ = 0;
            ThreadStart(3, null);
        }
        
        void TYPE_LOGIN_NEWS_Init()
        {
            // list1_ must hold at least four ints, or these reads throw. The calendar bonus is
            // cleared and text_ starts empty.
            int num = list1_[0];
            int num2 = list1_[1];
            int num3 = list1_[2];
            int dayOfWeek = list1_[3];
            text_ = string.Empty;
            apdat_.calendarBonus_ = 0;

            // Entries join the list in two ways: open entries whose period is running, and entries
            // of type 3 or 5 with GetRemainingTime() of at least 1000.
            List<EntryData> list = new List<EntryData>();
            foreach (EntryData entryData in apdat_.entryData_)
            {
                if (!(entryData == null))
                {
                    if (entryData.entryStart_ != -1 && entryData.CheckEntryPeriod())
                    {
                        list.Add(entryData);
                    }
                }
            }
            foreach (EntryData entryData2 in apdat_.entryData_)
            {
                if (!(entryData2 == null) && (entryData2.type_ == 3 || entryData2.type_ == 5))
                {
                    if (entryData2.GetRemainingTime() >= 1000L)
                    {
                        list.Add(entryData2);
                    }
                }
            }

            List<string> list3 = new List<string>();

            // The single news line is added only when the save int at index TYPE_USE_CHARA_TOOL
            // equals 1.
            if (apdat_.save_.ints[TYPE_USE_CHARA_TOOL] == 1)
            {
                list3.Add("ﾁﾝﾄﾞﾝ屋の通信障害が復旧完了\n話しかけてﾎﾞｰﾅｽを受け取ってね");
            }
            if (list3.Count > 0)
            {
                text_ += MyFormBase.LT("\n<co=60,100,200>〜 最新情報 〜</co>");
                for (int j = 0; j < list3.Count; j++)
                {
                    text_ = text_ + "\n" + list3[j] + "\n";
                }
            }

            // Picks the first collabo in CollaboList whose [start, end) window contains the
            // current time. A window with start equal to end is skipped. The FUNYAMORA collabo is
            // skipped once event 497 has run, and Gumball once event 504 has run.
            Collabos enableCollabo = Collabos.None;
            foreach (Collabos collabos in main.AppData.CollaboList)
            {
                long value;
                long value2;
                apdat_.GetCollaboDate(collabos, out value, out value2);
                if (value == value2)
                {
                    continue;
                }
                if ((int)collabos == (int)Collabos.FUNYAMORA && apdat_.CheckAlreadyEvent(497))
                {
                    continue;
                }
                if (collabos == Collabos.Gumball && apdat_.CheckAlreadyEvent(504))
                {
                    continue;
                }
                long timeMillis = main.AppData.GetTimeMillis();
                if (value <= timeMillis && timeMillis < value2)
                {
                    enableCollabo = collabos;
                    break;
                }
            }
            if (enableCollabo != Collabos.None)
            {
                // The end date is taken from t - 1, so the last moment inside the window is shown
                // rather than the exclusive end. The label and the two calendar fields [1] and [2]
                // are passed to LT as one tab-separated string, one field for each placeholder.
                text_ = text_ + "<co=60,100,200>" + MyFormBase.LT("<br>～ イベント開催中！ ～\t<br>") + "</co>";
                string text9 = string.Empty;
                if ((int)enableCollabo == (int)Collabos.FUNYAMORA)
                {
                    text9 = MyFormBase.LT("<pic=icon,210>ふにゃもらけｺﾗﾎﾞ");
                }
                if (enableCollabo == Collabos.Gumball)
                {
                    text9 = MyFormBase.LT("<pic=icon,212>ｶﾞﾝﾎﾞﾙｺﾗﾎﾞ");
                }
                long num5;
                long t;
                apdat_.GetCollaboDate(enableCollabo, out num5, out t);
                int[] calendar12 = apdat_.GetCalendar(t - 1L, false);
                text_ = text_ + "\n" + MyFormBase.LT("<0> <1>/<2>まで", string.Concat(new object[]
                {
                    text9,
                    "\t",
                    calendar12[1],
                    "\t",
                    calendar12[2]
                })) + "\n";
            }
            List<string> list4 = new List<string>();
            // Limited lotteries are listed only when apdat_.Check(1024) passes, and only those
            // marked shown_. The icon defaults to 188. A capped lottery whose first banner is type
            // 3 uses icon 187, and it is skipped once its item's stock_ has reached max_.
            if (apdat_.Check(1024))
            {
                foreach (LimitedLotteryData limitedLotteryData in apdat_.limitedLotData_)
                {
                    if (limitedLotteryData != null && limitedLotteryData.shown_)
                    {
                        int num7 = 188;
                        if (limitedLotteryData.max_ != -1 && limitedLotteryData.banner_[0].type_ == 3)
                        {
                            ItemData itemData = this.apdat_.itemData_[(int)limitedLotteryData.banner_[0].contents_];
                            if (itemData.stock_ >= limitedLotteryData.max_)
                            {
                                continue;
                            }
                            num7 = 187;
                        }
                        int[] calendar3 = this.apdat_.GetCalendar(limitedLotteryData.lastDate_, false);
                        list4.Add("<pic=icon," + num7 + ">" + MyFormBase.LT("<0> <1>/<2>まで", string.Concat(new object[]
                        {
                            limitedLotteryData.name_,
                            "\t",
                            calendar3[1],
                            "\t",
                            calendar3[2]
                        })));
                    }
                }
            }
            foreach (ItemData itemData2 in apdat_.itemData_)
            {
                if (itemData2 != null)
                {
                    // Lists items that are on shop sale, within their sales period and have
                    // saleNum_ above 0. Items with productId_ 32 appear without an end date.
                    if (itemData2.saleStartDate_ != -1L && itemData2.shopSale_ && itemData2.CheckSalesPeriod() && itemData2.saleNum_ > 0)
                    {
                        if (itemData2.productId_ == 32)
                        {
                            list4.Add("<pic=icon," + itemData2.GetIcon() + ">" + itemData2.name_);
                        }
                        else
                        {
                            int[] calendar4 = this.apdat_.GetCalendar(itemData2.saleLastDate_, false);
                            list4.Add("<pic=icon," + itemData2.GetIcon() + ">" + MyFormBase.LT("<0> <1>/<2>まで", string.Concat(new object[]
                            {
                                itemData2.name_,
                                "\t",
                                calendar4[1],
                                "\t",
                                calendar4[2]
                            })));
                        }
                    }
                }
            }
            if (list4.Count > 0)
            {
                text_ += MyFormBase.LT("\n<co=60,100,200>〜 今だけ登場！ 〜</co>");
                for (int j = 0; j < list4.Count; j++)
                {
                    text_ = text_ + "\n" + list4[j];
                }
                text_ += "\n";
            }
            // Each entry's icon comes from its first prize item, or 62 when it has none, and a set
            // icon_ overrides both. Entries with an entryStart_ show their last date; the rest
            // show the remaining time and the first prize formatted by YEN.
            if (list.Count > 0)
            {
                text_ += MyFormBase.LT("\n<co=60,100,200>〜 ｴﾝﾄﾘｰ受付中 〜</co>");
                foreach (EntryData entryData3 in list)
                {
                    string text7 = string.Empty;
                    CircuitData circuit2 = entryData3.GetCircuit(-1);
                    DataPack prizeItem = entryData3.GetPrizeItem(0);
                    int icon;
                    if (prizeItem == null)
                    {
                        icon = 62;
                    }
                    else
                    {
                        ItemData itemData = prizeItem.Get<ItemData>();
                        icon = itemData.GetIcon();
                    }
                    if (entryData3.icon_ != -1)
                    {
                        icon = entryData3.icon_;
                    }
                    text7 = "<pic=icon," + icon + ">";
                    if (entryData3.entryStart_ != -1)
                    {
                        int[] calendar12 = apdat_.GetCalendar(entryData3.entryLastDate_, false);
                        text_ += MyFormBase.LT("\n" + text7 + "<0> <1>/<2>まで", string.Concat(new object[]
                        {
                            entryData3.GetName(false, -1),
                            "\t",
                            calendar12[1],
                            "\t",
                            calendar12[2]
                        }));
                    }
                    else
                    {
                        text_ += MyFormBase.LT("\n" + text7 + "<0> / <1>", string.Concat(new object[]
                        {
                            entryData3.GetName(false, -1),
                            "\t",
                            main.AppData.GetTimeTextUnit(entryData3.GetRemainingTime(), true, 1, false, ' '),
                            "\t",
                            MyFormBase.YEN((long)entryData3.GetPrize(0))
                        }));
                    }
                }
            }
            // With nothing to show, Pop() is called. The text is checked again after the <po=m>
            // tags and leading newlines are stripped, because it can be left empty.
            if (text_.Length <= 0)
            {
                Pop();
            }
            else
            {
                text_ = StringUtil.Replace(text_, "<po=m>", string.Empty);
                text_ = StringUtil.Replace(text_, "</po>", string.Empty);
                text_ = text_.TrimStart(new char[] { '\n' });
                if (StringEx.Length(text_) == 0)
                {
                    Pop();
                }
                else
                {
                    // After the footer line, the rest of the method picks one banner by weighted
                    // random.
                    text_ += MyFormBase.LT("\n・・・・・・・・・・");
                    // NeedCoinReel becomes true when any coin set has an ItemId other than -1. In
                    // that case sale items are weighted 30 instead of 100.
                    bool NeedCoinReel = false;
                    CoinManager coinManager = CoinManager.GetInstance();
                    foreach (CoinSet coinSet in coinManager.GetCoinList())
                    {
                        if ((int)coinSet.ItemId != -1)
                        {
                            NeedCoinReel = true;
                            break;
                        }
                    }
                    List<DataPack> dataList = new List<DataPack>();
                    if (apdat_.Check(1024))
                    {
                        // num6 counts the shown lotteries whose first banner is type 0, and num7
                        // those whose first banner is type 3.
                        int num6 = 0;
                        int num7 = 0;
                        foreach (LimitedLotteryData limitedLotteryData2 in apdat_.limitedLotData_)
                        {
                            if (limitedLotteryData2 != null && limitedLotteryData2.shown_)
                            {
                                if (limitedLotteryData2.banner_[0].type_ == 3)
                                {
                                    num7++;
                                }
                                if (limitedLotteryData2.banner_[0].type_ == 0)
                                {
                                    num6++;
                                }
                            }
                        }
                        foreach (LimitedLotteryData limitedLotteryData3 in apdat_.limitedLotData_)
                        {
                            if (limitedLotteryData3 != null && limitedLotteryData3.shown_)
                            {
                                // New type-3 lotteries get weight 100000. Older ones get 15 when
                                // there are no type-0 lotteries, and otherwise
                                // 15·num6·100/100/num7 with integer division; for example, num6 =
                                // 2 and num7 = 3 gives 3000/100/3 = 10. num7 is at least 1 here,
                                // because the current lottery itself has a type-3 banner.
                                if (limitedLotteryData3.banner_[0].type_ == 3)
                                {
                                    if (limitedLotteryData3.new_)
                                    {
                                        dataList.Add(new DataPack(limitedLotteryData3).SetOption(100000));
                                    }
                                    else
                                    {
                                        int num8 = num6 * 100;
                                        if (num8 <= 0)
                                        {
                                            dataList.Add(new DataPack(limitedLotteryData3).SetOption(15));
                                        }
                                        else
                                        {
                                            dataList.Add(new DataPack(limitedLotteryData3).SetOption(15 * num8 / 100 / num7));
                                        }
                                    }
                                }
                                else if (limitedLotteryData3.new_)
                                {
                                    // Other new lotteries start at 1,000,000. That is multiplied
                                    // by 10 when the banner is type 0 with contents equal to
                                    // TYPE_GARAGE, and by 10 again when Check(2L) passes, reaching
                                    // at most 100,000,000. Other lotteries that are not new weigh
                                    // 100.
                                    int num8 = 1000000;
                                    if (limitedLotteryData3.banner_[0].type_ == 0 && (int)limitedLotteryData3.banner_[0].contents_ == TYPE_GARAGE)
                                    {
                                        num8 *= 10;
                                    }
                                    if (limitedLotteryData3.Check(2L))
                                    {
                                        num8 *= 10;
                                    }
                                    dataList.Add(new DataPack(limitedLotteryData3).SetOption(num8));
                                }
                                else
                                {
                                    dataList.Add(new DataPack(limitedLotteryData3).SetOption(100));
                                }
                            }
                        }
                    }
                    foreach (ItemData itemData3 in apdat_.itemData_)
                    {
                        if (itemData3 != null)
                        {
                            // Unlike the text list above, this test does not check
                            // CheckSalesPeriod.
                            if (itemData3.saleStartDate_ != -1L && itemData3.shopSale_ && itemData3.saleNum_ > 0)
                            {
                                int num8 = 100;
                                if (NeedCoinReel)
                                {
                                    num8 = 30;
                                }
                                dataList.Add(new DataPack(itemData3).SetOption(num8));
                            }
                            // Item 103 is added once more with weight 9. The weight is 0 when
                            // items 103, 104 and 105 have been bought three or more times in
                            // total, and a zero-weight candidate can never be picked.
                            if (itemData3.id_ == 103)
                            {
                                int addWeight = 9;
                                int num7 = apdat_.itemData_[103].buyNum_ + apdat_.itemData_[104].buyNum_ + apdat_.itemData_[105].buyNum_;
                                if (num7 >= 3)
                                {
                                    addWeight = 0;
                                }
                                dataList.Add(new DataPack(itemData3).SetOption(addWeight));
                            }
                        }
                    }
                    // dataList_ keeps every candidate. The roll is compared with running totals,
                    // and the first candidate whose total exceeds it is chosen. For example,
                    // weights 100, 30 and 9 sum to 139, and a roll of 120 passes 100 and lands
                    // below 130, so the second candidate is chosen.
                    if (dataList.Count > 0)
                    {
                        dataList_ = dataList;
                        int weightSum = 0;
                        foreach (DataPack dataPack2 in dataList)
                        {
                            weightSum += dataPack2.opt_[0];
                        }
                        int roll = Util.Random(weightSum);
                        weightSum = 0;
                        foreach (DataPack dataPack3 in dataList)
                        {
                            weightSum += dataPack3.opt_[0];
                            if (roll < weightSum)
                            {
                                data_ = dataPack3;
                                break;
                            }
                        }
                    }
                }
            }
        }

        void TYPE_LOGIN_BONUS_Init()
        {
            // Resets both frame counters and starts a new reward list.
            frame2_ = 0;
            frame3_ = 0;
            ary2_ = new java.util.Vector();
            int num = 0;
            int num2 = 0;
            // Rewards are given only when the save int at index TYPE_COMPOSE_CAR_SELECT is at
            // least 2. They are 20 of item 2 plus ClampMax(v, 10) of item 1, because 1 + (v - 1)
            // is just v; for example, v = 4 passes 4.
            if (apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT] >= 2)
            {
                num = 20;
                num2 = main.AppData.ClampMax(1 + (apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT] - 1), 10);
            }
            if (num > 0)
            {
                ary2_.Add(new DataPack(apdat_.itemData_[2]).SetOption(0, num));
            }
            if (num2 > 0)
            {
                ary2_.Add(new DataPack(apdat_.itemData_[1]).SetOption(0, num2));
            }
            // value1_ is only ever raised here, never reset, and it ends at the largest reward
            // count or at its earlier value if that was larger.
            for (int i = 0; i < ary2_.Size(); i++)
            {
                DataPack dataPack = (DataPack)ary2_.ElementAt(i);
                if (dataPack.opt_[1] > value1_)
                {
                    value1_ = dataPack.opt_[1];
                }
            }
            value2_ = 0;
            value3_ = 0;
            value4_ = 0;
            
            // Event 344 runs the first time the condition holds, and never again after that.
            if (apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT] >= 2 && !apdat_.CheckAlreadyEvent(344))
            {
                apdat_.ExecEvent(344, null, null);
            }
        }

        void TYPE_LICENSE_Init()
        {
            // Collects the ids of licences in state 1. Later lookups use those ids as indexes into
            // licenseData_, so they rely on id_ matching each licence's position.
            java.util.Vector vector = new java.util.Vector();

            foreach (LicenseData licenseData in apdat_.licenseData_)
            {
                if (!(licenseData == null))
                {
                    if (licenseData.state_ == 1)
                    {
                        vector.AddElement(new JInteger(licenseData.id_));
                    }
                }
            }
            list1_ = apdat_.IntegerVectorToIntAry(vector);
            // Moves licences marked new_ ahead of the others, and keeps the existing order within
            // each group.
            for (int i = 0; i < list1_.Length - 1; i++)
            {
                for (int j = list1_.Length - 1; j > i; j--)
                {
                    if (!apdat_.licenseData_[list1_[j - 1]].new_ && apdat_.licenseData_[list1_[j]].new_)
                    {
                        Util.ArrayChange(list1_, j - 1, j);
                    }
                }
            }
        }

        void TYPE_ENTRY_LIST_Init()
        {
            bool flag = apdat_.save_.ints[23] != -1 || apdat_.GetGrandPrixEntries().Length > 0;
            // qlist1_[0] is the same array as list1_, so swapping list1_ reorders the tab in
            // place. The pass sorts by descending sort_ and never swaps a pair that involves -1,
            // so a -1 stays where it is and items never cross it.
            if (type_ == TYPE_LVUP_RACE_LIST)
            {
                tabs_ = new int[1];
                qlist1_ = new int[this.tabs_.Length][];
                qlist1_[0] = list1_;
                for (int i = 0; i < qlist1_[0].Length - 1; i++)
                {
                    for (int j = qlist1_[0].Length - 1; j > i; j--)
                    {
                        if (qlist1_[0][j - 1] != -1 && qlist1_[0][j] != -1)
                        {
                            if (apdat_.entryData_[qlist1_[0][j - 1]].sort_ < apdat_.entryData_[qlist1_[0][j]].sort_)
                            {
                                Util.ArrayChange(list1_, j - 1, j);
                            }
                        }
                    }
                }
            }
            else
            {
                // Tab 0 is always present. Check(1) adds tab 1 when no entry is recorded in save
                // int 23, and tab 3 when one is. Check(4096) or Check(33554432) adds tab 2.
                List<int> list = new List<int>();
                list.Add(0);
                if (apdat_.Check(1))
                {
                    if (apdat_.save_.ints[23] == -1)
                    {
                        list.Add(1);
                    }
                    else
                    {
                        list.Add(3);
                    }
                }
                if (apdat_.Check(4096) || apdat_.Check(33554432))
                {
                    list.Add(2);
                }
                tabs_ = list.ToArray();
                qlist1_ = new int[tabs_.Length][];
                for (int k = 0; k < tabs_.Length; k++)
                {
                    int num = tabs_[k];
                    if (num == 3)
                    {
                        // Tab 3 lists the recorded entry's record: a leading -1 followed by
                        // indexes 0 to temas_.Length - 1.
                        EntryData entryData = apdat_.entryData_[apdat_.save_.ints[23]];
                        EntryRecord record_ = entryData.record_;
                        List<int> list2 = new List<int>();
                        list2.Add(-1);
                        for (int l = 0; l < record_.temas_.Length; l++)
                        {
                            list2.Add(l);
                        }
                        qlist1_[k] = list2.ToArray();
                    }
                    else
                    {
                        if (num == 0)
                        {
                            qlist1_[k] = apdat_.GetNormalEntries();
                        }
                        if (num == 1)
                        {
                            qlist1_[k] = apdat_.GetGrandPrixEntries();
                        }
                        if (num == 2)
                        {
                            qlist1_[k] = apdat_.GetMatchEntries();
                        }
                        // arg1_ = 1 makes the screen open on the tab-2 page.
                        if (arg1_ == 1 && num == 2)
                        {
                            page_ = k;
                        }
                        for (int m = 0; m < qlist1_[k].Length - 1; m++)
                        {
                            for (int i = qlist1_[k].Length - 1; i > m; i--)
                            {
                                if (qlist1_[k][i - 1] != -1 && qlist1_[k][i] != -1)
                                {
                                    if (apdat_.entryData_[qlist1_[k][i - 1]].sort_ < apdat_.entryData_[qlist1_[k][i]].sort_)
                                    {
                                        Util.ArrayChange(qlist1_[k], i - 1, i);
                                    }
                                }
                            }
                        }
                        // Prepends items to the normal tab in stages. The final order is -2 when
                        // any licence is active, then special entries, then open type-8 entries,
                        // then the sorted normal entries. None of the prepended items are sorted.
                        if (num == 0)
                        {
                            List<int> list3 = new List<int>();
                            foreach (EntryData entryData3 in apdat_.entryData_)
                            {
                                if (entryData3 != null && entryData3.state_ == 1 && entryData3.type_ == 8)
                                {
                                    list3.Add(entryData3.id_);
                                }
                            }
                            if (list3.Count > 0)
                            {
                                int[] array = new int[qlist1_[k].Length + list3.Count];
                                System.Array.Copy(list3.ToArray(), 0, array, 0, list3.Count);
                                System.Array.Copy(qlist1_[k], 0, array, list3.Count, qlist1_[k].Length);
                                qlist1_[k] = array;
                            }
                            
                            int[] array2 = apdat_.GetSpecialEntries();
                            if (array2.Length > 0)
                            {
                                int[] array3 = new int[qlist1_[k].Length + array2.Length];
                                System.Array.Copy(array2, 0, array3, 0, array2.Length);
                                System.Array.Copy(qlist1_[k], 0, array3, array2.Length, qlist1_[k].Length);
                                qlist1_[k] = array3;
                            }
                            int num2 = 0;
                            foreach (LicenseData licenseData in apdat_.licenseData_)
                            {
                                if (licenseData != null && licenseData.state_ == 1)
                                {
                                    num2++;
                                }
                            }
                            if (num2 > 0)
                            {
                                int[] array4 = new int[qlist1_[k].Length + 1];
                                System.Array.Copy(qlist1_[k], 0, array4, 1, qlist1_[k].Length);
                                qlist1_[k] = array4;
                                qlist1_[k][0] = -2;
                            }
                        }
                    }
                }
                // qlist2_ runs parallel to qlist1_ and sums, for each row, the fuel cost of the
                // auto-entry racers who have a car. Tab 3 rows stay 0.
                this.qlist2_ = new int[this.qlist1_.Length][];
                for (int n = 0; n < this.qlist2_.Length; n++)
                {
                    this.qlist2_[n] = new int[this.qlist1_[n].Length];
                    int num3 = this.tabs_[n];
                    if (num3 != 3)
                    {
                        for (int i = 0; i < this.qlist2_[n].Length; i++)
                        {
                            int num4 = this.qlist1_[n][i];
                            int[][] array5 = null;
                            // For a -2 row, the loop overwrites array5, so the last active licence
                            // wins. Cost is added only when num4 >= 0, so -2 and -1 rows stay at
                            // 0.
                            if (num4 == -2)
                            {
                                foreach (LicenseData licenseData2 in this.apdat_.licenseData_)
                                {
                                    if (licenseData2 != null && licenseData2.state_ == 1)
                                    {
                                        array5 = this.GetAutoEntryRacers(this.apdat_.entryData_[licenseData2.entry_]);
                                    }
                                }
                            }
                            if (num4 >= 0)
                            {
                                array5 = this.GetAutoEntryRacers(this.apdat_.entryData_[num4]);
                            }
                            if (array5 != null)
                            {
                                for (int i2 = 0; i2 < array5.Length; i2++)
                                {
                                    // A car id of -1 means no car, and such racers add no cost.
                                    if (array5[i2][1] != -1)
                                    {
                                        Car car = this.apdat_.SearchGarage(array5[i2][1]);
                                        int num5 = 0;
                                        if (num4 >= 0)
                                        {
                                            num5 = this.apdat_.entryData_[num4].GetFuelCost(0, car);
                                        }
                                        this.qlist2_[n][i] += num5;
                                    }
                                }
                            }
                        }
                        // For type-6 entries, the win percentage is recomputed. The first time, a
                        // zero highWinningPercent_ is seeded from it, so nothing fires on first
                        // view. Crossing 50 sets event 438 and crossing 90 sets 439. For example,
                        // rising from 40 to 95 meets both tests and 439 wins. The high mark is
                        // then updated, so each rise fires only once.
                        int num7 = -1;
                        string text = null;
                        for (int i = 0; i < this.qlist2_[n].Length; i++)
                        {
                            int num8 = this.qlist1_[n][i];
                            if (num8 >= 0)
                            {
                                EntryData entryData4 = this.apdat_.entryData_[num8];
                                if (entryData4.type_ == 6)
                                {
                                    entryData4.winningPercent_ = this.apdat_.GetWinningPercentage(entryData4, null, null);
                                    if (entryData4.highWinningPercent_ == 0)
                                    {
                                        entryData4.highWinningPercent_ = entryData4.winningPercent_;
                                    }
                                    if (entryData4.highWinningPercent_ < 50 && 50 <= entryData4.winningPercent_)
                                    {
                                        num7 = 438;
                                        text = this.apdat_.characters_[entryData4.racers_[0][2]].name_;
                                    }
                                    if (entryData4.highWinningPercent_ < 90 && 90 <= entryData4.winningPercent_)
                                    {
                                        num7 = 439;
                                        text = this.apdat_.characters_[entryData4.racers_[0][2]].name_;
                                    }
                                    entryData4.highWinningPercent_ = entryData4.winningPercent_;
                                }
                            }
                        }
                        // Only the last crossing found in this tab runs, named after the character
                        // in racers_[0][2] of that entry.
                        if (num7 != -1)
                        {
                            this.apdat_.ExecEvent(num7, text, null);
                        }
                    }
                }
                // Event 207 runs once, the first time a full entry list is built.
                if (!this.apdat_.CheckAlreadyEvent(207))
                {
                    this.apdat_.ExecEvent(207, null, null);
                }
            }
        }
    }
}
