/*
 * Prepares the per-screen state for the form's garage, composition, shop, laboratory and team
 * screens. Each TYPE_..._Init method reads inputs already placed in fields (car_, parts_, kit_,
 * arg1_, value1_, select_, store_, apdat_) and leaves its results in shared fields such as ary1_,
 * ary2_, list1_, qlist1_, tabs_ and swipeBox_ rather than returning them. The same generic fields
 * change meaning per screen: ary1_ holds candidate parts in one screen and mechanic positions in
 * another. Lists are ordered with score arrays or small in-place bubble sorts whose swap steps
 * also swap a parallel collection, so keys and entries stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using game;
using static main.Util;
using game.ui;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Builds ary1_, the candidate list for the equipment slot arg1_ of car_. When a part is
        /// fitted (parts_ set), the list starts with a null entry and the fitted part, and the
        /// cursor goes to the fitted part. When the car's state_ is 5, the list stops at those two
        /// entries. Otherwise matching type-1 store packs are appended, flagged when already
        /// present on another slot, and then grouped by score.
        /// </summary>
        private void TYPE_EQUIP_PARTS_Init()
        {
            // When this stays false, the store is scanned. When true, only the removal and fitted
            // entries are left in ary1_.
            bool isEqued = false;
            ary1_ = new java.util.Vector();
            if (parts_ != null)
            {
                ary1_.Add(null);  // パーツ解除
                ary1_.Add(new DataPack(parts_));  // 装着中のパーツ
                // focus_ and select_ are set only on this path; with no fitted part they keep
                // whatever values they had.
                focus_ = 0;
                select_ = 1;
                if (car_.state_ == 5) { isEqued = true; } // KIt装着済みならパーツは選択不可
            }

            if (!isEqued)
            {
                // The category for the slot comes from the car's table indexed by arg1_. A value
                // of -1 means the slot takes any category, subject to the flag check further down.
                int[] equipCategory = car_.GetEquipCategory();
                store_.Sort(null);
                int category = equipCategory[arg1_];
                for (int i = 0, j = store_.stock_.Count; i < j; i++)
                {
                    data.PartsData pdata = null;
                    DataPack dp = null;
                    dp = store_.stock_[i];
                    // Only packs whose type_ is 1 are considered; every other stock entry is
                    // skipped.
                    if (dp.type_ != 1)
                        continue;
                    Parts parts = dp.Get<Parts>();
                    if (parts != null)
                    {
                        pdata = parts.GetData();
                    }

                    int category2 = pdata.GetPartsType().id_;
                    // A fixed category admits only parts whose type id equals it exactly.
                    if (category != -1 && category2 != category) // カテゴリ指定
                        continue;
                    // For an open slot the part's type must have flag 8 set and flag 16 clear in
                    // partsTypeData_.
                    if (category == -1)
                    {
                        // KITパーツでなくかつ未装着
                        if (!(apdat_.partsTypeData_[category2].Check(8) && !apdat_.partsTypeData_[category2].Check(16)))
                            continue;
                    }
                    // From here on dp is a new pack, so the SetOption below changes only the list
                    // entry and not store_.stock_[i].
                    dp = new DataPack(dp); // コピー
                    if (category == -1)
                    {
                        bool exist = false;
                        // Type 10 counts as a duplicate only when another slot holds a part with
                        // the same data. Other types count as duplicates when another slot holds
                        // any part of the same parts type. The slot being edited (arg1_) is left
                        // out of both checks.
                        if (category2 == 10)
                        {
                            for (int k = 0; k < car_.parts_.Length; k++)
                            {
                                if (k != arg1_ && car_.parts_[k] != null
                                    && car_.parts_[k].GetData() == parts.GetData())
                                {
                                    exist = true;
                                }
                            }
                        }
                        else
                        {
                            for (int k = 0; k < car_.parts_.Length; k++)
                            {
                                if (k != arg1_ && car_.parts_[k] != null
                                    && car_.parts_[k].GetPartsType() == parts.GetPartsType())
                                {
                                    exist = true;
                                }
                            }
                        }
                        if (exist == true)
                        {
                            // Option 0 marks a candidate that duplicates something already fitted
                            // elsewhere on the car, while the candidate stays in the list.
                            dp.SetOption(0);
                        }
                    }

                    ary1_.Add(dp);
                }

                // 種類別に分けたDataPackの配列をソートする
                if (parts_ != null)
                {
                    // Each entry's score is its index minus a group offset: 50000 for the removal
                    // entry, 40000 for the fitted part, 30000 for the same type and model, 20000
                    // for the same type with another model, and no offset for the rest. Example:
                    // five entries where index 3 shares the model give scores -50000, -39999, 2,
                    // -29997, 4. Because the index is kept in the score, entries within a group
                    // keep their scan order.
                    int[] score = new int[ary1_.Size()];
                    for (int i = 0; i < score.Length; i++)
                    {
                        DataPack dp = (DataPack)ary1_.ElementAt(i);

                        score[i] = i;

                        // Indexes 0 and 1 are the removal and fitted entries only because parts_
                        // is non-null; that is why the whole block is gated on parts_. The null
                        // entry at index 0 is handled here before the dp != null test is reached.
                        if (i == 0) { score[i] = score[i] - 50000; }
                        else if (i == 1) { score[i] = score[i] - 40000; }
                        else if (dp != null && dp.Get<Parts>().GetPartsType() == parts_.GetPartsType())
                        {
                            if (dp.Get<Parts>().modelId_ == parts_.modelId_)
                            {
                                score[i] = score[i] - 30000;
                            }
                            else
                            {
                                score[i] = score[i] - 20000;
                            }
                        }
                    }

                    // ArrayUtil.Sort compares the scores and uses the callback to perform each
                    // swap. The callback must swap score and ary1_ together, or scores would drift
                    // away from their entries.
                    ArrayUtil.Sort(score, null,
                        (int x, int y) =>
                        {
                            ArrayUtil.Change(score, x, y);
                            ArrayUtil.Change(ary1_, x, y);
                        });
                }

                // Event 213 is ended only after a list has been built from the store. The state-5
                // path never reaches this call.
                apdat_.EndEvent(213);
            }
        }

        /// <summary>
        /// Sets up a swipe box with one item per list1_ entry, so list1_ must be filled before this
        /// runs. The box opens on select_.
        /// </summary>
        private void TYPE_HEAD_SELECT_Init()
        {
            swipeBox_ = new SwipeBox();

            swipeBox_.Init
            ( TYPE_RESEARCH_GROUP, 50
            , list1_.Length, 15, true);

            swipeBox_.SetSelect(select_);

            swipeBox_.decideDelayFrame_ = 1;
        }

        /// <summary>
        /// Prepares the composition run. Null entries are dropped from the material list, and
        /// animated objects are created for the base and for each material. The experience total is
        /// summed, with a chance of doubling. The base's stats are recorded as a starting point for
        /// later comparison.
        /// </summary>
        private void TYPE_COMPOSE_EXECUTE_Init()
        {
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);

            // Compaction is needed because the material list can contain null slots. After the
            // assignment below, ary and ary1_ are the same vector.
            java.util.Vector ary = new java.util.Vector();
            for (int i = 0; i < ary1_.Size(); i++)
            {
                DataPack dp = (DataPack)ary1_.ElementAt(i);
                if (dp == null)
                    continue;
                ary.Add(dp);
            }
            ary1_ = ary;

            objMan_ = new MyObjectManager();

            // The object added with kind 0 represents the composition base: car_ when set,
            // otherwise parts_.
            MyObject obj = objMan_.Add(0, 0
                                      , 120, 0, 0, 0, 0, null, 0, -1);

            if (car_ != null)
            {
                obj.data = new DataPack(car_);
            }
            else
            {
                obj.data = new DataPack(parts_);
            }

            for (int i = 0; i < ary1_.Size(); i++)
            {
                obj = objMan_.Add(1, i
                                        , 0, 0, 0, 0x14, 0, null, 0, -1);

                obj.data = (DataPack)ary1_.ElementAt(i);
                // Materials fan out 33 units apart, centred on zero. With three materials the
                // angles are -33, 0 and 33. With two, integer division gives -33/2 = -16, so the
                // angles are -16 and 17.
                obj.angle = -(ary.Size() - 1) * 33 / 2 + i * 33;
                // count starts at -i, one lower for each later material, so each material's
                // counter begins further behind the previous one.
                obj.count = -i;

            }

            obj = objMan_.Add(3, 0
                                , 0, 0, 0, 5, 0, null, 0, -1);

            // value1_ becomes 1 when Random(8) returns 0, and the summed experience is then
            // doubled below.
            value1_ = (main.Util.Random(8) == 0) ? 1 : 0;

            list1_ = new int[4];
            for (int i = 0; i < ary1_.Size(); i++)
            {
                DataPack subBase = (DataPack)ary1_.ElementAt(i);

                // The experience of each material is added to list1_[0], using the same base for
                // every call: car_ and parts_.
                list1_[0] += apdat_.GetComposeExp(car_, parts_, subBase);
            }

            if (value1_ == 1) list1_[0] *= 2;

            // list1_[1] begins as a copy of the total and list1_[2] holds the base's current
            // level. list1_[3] keeps the zero from the array allocation.
            list1_[1] = list1_[0];
            list1_[2] = (car_ != null) ? car_.level_ : parts_.level_;

            if (car_ != null)
            {
                // Each row keeps the base's starting stat in column 0, with ten columns per row. A
                // car records 28 spec values and a part records 27 performance values.
                qlist1_ = new int[28][];
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    qlist1_[i] = new int[10];
                    qlist1_[i][0] = car_.GetSpeck(i, true, true);
                }
            }
            else
            {
                qlist1_ = new int[27][];
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    qlist1_[i] = new int[10];
                    qlist1_[i][0] = parts_.GetPerformance(i);
                }
            }

            if (list1_[3] > 0) value2_ = 1;
        }

        /// <summary>
        /// Sets the composition target to car_ or parts_. tabs_ becomes -1 for the target itself,
        /// followed by the slot index of every fitted part where IsCompose() is true. For a car it
        /// also builds the tab swipe box; for a lone part tabs_ stays { -1 } and no swipe box is
        /// created here.
        /// </summary>
        private void TYPE_COMPOSE_MATERIAL_Init()
        {
            store_.Sort(null);

            if (car_ != null)
                SetComposeTarget(new DataPack(car_));
            else
                SetComposeTarget(new DataPack(parts_));

            tabs_ = new int[] { -1 };
            if (car_ != null)
            {
                java.util.Vector tabs = new java.util.Vector();
                tabs.Add(new java.lang.JInteger(-1));
                for (int i = 0; i < car_.parts_.Length; i++)
                {
                    if (car_.parts_[i] != null && car_.parts_[i].IsCompose())
                    {
                        tabs.Add(new java.lang.JInteger(i));
                    }
                }
                tabs_ = IntegerVectorToIntAry(tabs);
            }

            if (car_ != null)
            {
                swipeBox_ = new SwipeBox();
                swipeBox_.Init(30, 16, tabs_.Length, 4, true);
                swipeBox_.singleTouch_ = true;
                swipeBox_.focusLight_ = false;
                swipeBox_.focusScale_ = false;
                swipeBox_.SetSpace(0, 30, 0, 0);
                swipeBox_.SetItemSpace(0, 30, 0, 0);
                // Each tab is drawn at its item's centre shifted 8 left and 8 up. The tab equal to
                // page_ gets an anchor graphic and is lifted 2 pixels when frame2_ is 1 and 1
                // pixel when it is 2. A -1 tab shows the car's icon; other tabs show the icon of
                // the fitted part in that slot.
                swipeBox_.SetRender((g, x, y, width, height, item) =>
                {
                    int x2 = x + item.Width / 2 - 8;
                    int y2 = y + item.Height / 2 - 8;
                    bool isPage = item.Index == page_;
                    if (isPage)
                    {
                        apdat_.resCom_.DrawSebAnchor(g, (x2 + 8), y2 - 2, 112
                                                    , isPage ? 1 : 0, 2);
                    }
                    int x3 = x2;
                    int y3 = y2;
                    if (isPage)
                    {
                        if (frame2_ == 1) y3 -= 2;
                        if (frame2_ == 2) y3 -= 1;
                    }

                    if (tabs_[item.Index] == -1)
                    {
                        apdat_.DrawIcon(g, x3 + 1, y3 + 1
                                        , car_, true);
                    }
                    else
                    {
                        apdat_.DrawIcon(g, x3 + 1, y3 + 1
                   , car_.parts_[tabs_[item.Index]], true, true, 50);
                    }
                });
            }
        }

        /// <summary>
        /// Lists every part that can be picked for composition. That covers every part in the
        /// store, with no owner, and every composable part fitted to a garage car, with that car as
        /// owner. GetPartsTable turns these pairs into ary1_, whose entries are object arrays with
        /// a vector of DataPacks at index 1. ary2_ is then built by splitting the first group's
        /// vector into runs that each begin at a car pack.
        /// </summary>
        private void TYPE_COMPOSE_PARTS_SELECT_Init()
        {
            ary1_ = new java.util.Vector();
            java.util.Vector ary = new java.util.Vector();
            // いったん今持っているコンポーネント全部出す
            for (int i = 0; i < store_.stock_.Count; i++)
            {
                Parts parts = store_.stock_[i].Get<Parts>();
                if (parts != null)
                {
                    // Each entry pairs a part with its owner car, or with null when the part comes
                    // from the store.
                    ary.AddElement(new object[] { parts, null });
                }
            }

            for (int i = 0; i < apdat_.garage_.Count; i++)
            {
                Car car = apdat_.garage_[i];
                if (car == null)
                    continue;
                for (int j = 0; j < car.parts_.Length; j++)
                {
                    Parts parts = car.parts_[j];
                    if (parts == null || !parts.IsCompose())
                        continue;

                    ary.AddElement(new object[] { parts, car });
                }
            }
            ary1_ = GetPartsTable(ary, false);

            tabs_ = new int[] { 0, 1 };
            tab_ = 0;
            // The cursor moves to index 1 only when the first group has more than one pack and its
            // first pack is a car.
            if (ary1_.Size() > 0)
            {
                Object[] o1 = (object[])ary1_.FirstElement();
                java.util.Vector ary0 = (java.util.Vector)o1[1];
                if (ary0.Size() > 1)
                {
                    DataPack dp = (DataPack)ary0.FirstElement();
                    Car car = dp.Get<Car>();
                    if (car != null)
                        select_ = 1;
                }
            }
            java.util.Vector ary2 = new java.util.Vector();
            if (ary1_.Size() > 0)
            {
                Object[] o1 = (object[])ary1_.FirstElement();
                java.util.Vector list = (java.util.Vector)o1[1];
                java.util.Vector ary3 = null;
                // A car pack opens a new run under key -1, and the packs that follow join that run
                // until the next car. Packs before the first car are skipped because ary3 is still
                // null.
                for (int i = 0; i < list.Size(); i++)
                {
                    DataPack dp = (DataPack)list.ElementAt(i);
                    Car car = dp.Get<Car>();
                    if (car != null)
                    {
                        ary3 = new java.util.Vector();
                        ary3.Add(dp);
                        ary2.Add(new Object[] { new java.lang.JInteger(-1), ary3 });
                    }
                    else if (ary3 != null)
                    {
                        ary3.Add(dp);
                    }
                }
            }
            // value4_ ends as -1 when no run was built and ary2_ is left untouched. Otherwise
            // value4_ is 0 and ary2_ holds the runs.
            value4_ = -1;
            if (ary2.Size() > 0)
            {
                this.ary2_ = ary2;
                value4_ = 0;
            }

        }

        /// <summary>
        /// Shows the machine developed by group arg1_. A sample car is built from the group car's
        /// data, devKit_ and drive, and its 28 spec values go into list5_. list3_ holds the sums of
        /// specs 1 to 3, old from list4_ (which must already be filled) and new from list5_. The
        /// kit is cleared last, because both the sample car and the event check read devKit_.
        /// </summary>
        private void TYPE_DEVELOPED_MACHINE_Init()
        {
            Group group = apdat_.groups_[arg1_];
            Car grCar = group.car_;

            data.CarData cdata = grCar.GetData();
            Car car = apdat_.MakeSampleCar(cdata, grCar.devKit_, grCar.GetDrive());

            list5_ = new int[28];
            for (int i = 0;i < list5_.Length;i++){
                list5_[i] = car.GetSpeck(i, false, true);
            }

            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);

            list1_ = new int[3];
            list2_ = new int[3];

            int newVal = list5_[1] + list5_[2] + list5_[3];
            int oldVal = list4_[1] + list4_[2] + list4_[3];

            list3_ = new int[] { oldVal, newVal };

            if (!apdat_.CheckAlreadyEvent(458) && grCar.devKit_ != null)
            {
                // Integer percentage of durability against spec 0. Example: durability 20 against
                // 80 gives 2000 / 80 = 25, which meets the 25 limit. Event 458 fires at most once,
                // since CheckAlreadyEvent gates it.
                if (grCar.durability_ * 100 / grCar.GetSpeck(0, true, true) <= 25)
                {
                    apdat_.ExecEvent(458, grCar.name_, null);
                }
            }

            grCar.devKit_ = null;
        }

        /// <summary>
        /// One zeroed counter per sponsor entry.
        /// </summary>
        private void TYPE_SPONSOR_CONTRACT_Init()
        {
            list2_ = new int[apdat_.sponsorData_.Length];
        }

        /// <summary>
        /// Builds list1_, the garage indexes to show, and the command row. A list1_ that is already
        /// set is kept, so the screen can be re-entered without rebuilding. Each car put into the
        /// list gets BeginEquip called.
        /// </summary>
        private void TYPE_GARAGE_Init()
        {
            if (list1_ == null)
            {
                java.util.Vector ary = new java.util.Vector();

                // When car_ is in the garage, only its index is listed. If it is not found, the
                // fallback below lists every garage car.
                if (car_ != null)
                {
                    for (int i = 0; i < apdat_.garage_.Count; i++)
                    {
                        if (car_ != apdat_.garage_[i])
                            continue;
                        ary.AddElement(new java.lang.JInteger(i));
                        apdat_.garage_[i].BeginEquip();
                    }
                }

                if (ary.Size() <= 0)
                {
                    for (int i = 0; i < apdat_.garage_.Count; i++)
                    {
                        ary.AddElement(new java.lang.JInteger(i));
                        apdat_.garage_[i].BeginEquip();
                    }

                }

                list1_ = apdat_.IntegerVectorToIntAry(ary);
            }

            if (type_ == TYPE_GARAGE)
            {
                commands_ = new int[]
                { 0
                    ,2
                    ,1
                    ,3
                    ,8  // チューン
                };
            }
            else
            {
                commands_ = new int[]
                { 5
                    ,0
                    ,2
                    ,1
                };
            }

            // In these two modes the first command is 7 when the car at the cursor is car_,
            // otherwise 5. This indexes list1_ with select_, so select_ must be within list1_.
            if (type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT)
            {
                if (car_ == apdat_.garage_[list1_[select_]])
                {
                    commands_[0] = 7;
                }
                else
                {
                    commands_[0] = 5;
                }
            }

            swipeBox_ = new SwipeBox();

            swipeBox_.Init
            ( TYPE_TRAINING, TYPE_TRAINING
            , commands_.Length, 2, true);
            // The command box does not scroll; all commands_ entries are laid out at once.
            swipeBox_.scrollEnable_ = false;
        }

        private void TYPE_GETITEM_Init()
        {
            resEvents_ = new bririlin.unity.ui.ResourceManager[6];
            eventIds_ = new int[] { 2 };
            SetEvent(0);

            // list1_[0] holds the kind of item received. For kind 2, list1_[1] is unpacked into
            // parts_; for kind 5, the default car and driver are loaded into car_ and chara_.
            jingle_ = 5;
            if (list1_[0] == 2)
            {
                parts_ = apdat_.UnpackElements(list1_[1]).Get<Parts>();
            }
            if (list1_[0] == 5)
            {
                GetDefaultCarDriver(out car_, out chara_);
            }
        }

        /// <summary>
        /// Collects the laboratory items, which are itemData_ indexes with category 1 and state 1.
        /// After sorting, a trailing -1 entry may be added. list2_ gets one zeroed counter per
        /// item.
        /// </summary>
        private void TYPE_LABORATORY_Init()
        {
            java.util.Vector ary = new java.util.Vector();
            for (int i = 0; i < apdat_.itemData_.Length; i++)
            {
                data.ItemData itemData = apdat_.itemData_[i];
                if (itemData == null || itemData.category_ != 1)
                    continue;

                if (itemData.state_ == 1)
                {
                    ary.AddElement(new java.lang.JInteger(i));
                }
            }
            list1_ = apdat_.IntegerVectorToIntAry(ary);

            // 購入分をソートの末尾にする
            for (int i = 0; i < list1_.Length - 1; i++)
            {
                for (int j = list1_.Length - 1; j > i; j--)
                {
                    int index1 = list1_[j - 1];
                    if (apdat_.itemData_[index1].state_ == 1)
                        index1 += 1000;

                    int index2 = list1_[j];
                    if (apdat_.itemData_[index2].state_ == 1)
                        index2 += 1000;

                    if (index1 > index2)
                    {
                        int z = list1_[j];
                        list1_[j] = list1_[j - 1];
                        list1_[j - 1] = z;
                    }
                }
            }

            // When flag 8192 is set, one -1 entry is appended if any car data allows tuning with a
            // tune ratio under 100. The break stops it from being added more than once.
            if (apdat_.Check(8192))
            {
                for (int i = 0; i < apdat_.carData_.Length; i++)
                {
                    if (apdat_.carData_[i] == null)
                        continue;
                    if (apdat_.carData_[i].tunePossible_ && apdat_.carData_[i].GetTuneRatio() < 100)
                    {
                        list1_ = ArrayExpand(list1_, list1_.Length + 1);
                        list1_[list1_.Length - 1] = -1;
                        break;
                    }
                }
            }

            list2_ = new int[apdat_.itemData_.Length];

            apdat_.ClearTouchGuide(main.AppData.TGUIDE_ITEM_SHOP);
        }

        // 画像表示テーブル
        private void TYPE_CREATE_CAR_Init()
        {
            // Builds two data tables and a swipe box for each. Table 0 holds the car kinds and
            // table 1 the found drive types. cars_ gets one sample car per table-0 entry, and a
            // header background image is pre-rendered for the items.
            apdat_.ClearTouchGuide(main.AppData.TGUIDE_CAR_SHOP);

            dataTable_ = new System.Collections.Generic.List<game.map.DataTable>();

            // データを取得
            // 車種MAP
            game.map.DataTable dtbl = new game.map.DataTable(0, null);
            // With kit_ set, table 0 holds only that kit. Otherwise owned kits are merged,
            // followed by the car data on shop sale.
            if (kit_ != null)
            {
                dtbl.List.Add(new DataPack(kit_));
            }
            else
            {
                // Kits that EqualsKit treats as the same share one entry. That entry starts with
                // option 1, opt_[0] is incremented for each further match, and the entry keeps the
                // kit with the highest exp_.
                foreach (DataPack p in store_.kits_)
                {
                    bool found = false;
                    CarKit kit = (CarKit)p.Get<CarKit>();
                    for (int j = 0; j < dtbl.List.Count; j++)
                    {
                        CarKit kit2 = dtbl.List[j].Get<CarKit>();
                        if (EqualsKit(kit2, kit))
                        {
                            dtbl.List[j].opt_[0]++;
                            if (kit2.exp_ < kit.exp_)
                                dtbl.List[j].data_ = kit;
                            found = true;
                            break;
                        }
                    }
                    if (found == true)
                        continue;

                    DataPack dp = new DataPack(kit).SetOption(1);
                    dtbl.List.Add(dp);
                }
                foreach (data.CarData p in apdat_.carData_)
                {
                    if (p == null || !p.shopSale_)
                        continue;

                    dtbl.List.Add(new DataPack(p));
                }
            }
            dataTable_.Add(dtbl);

            // ドライブタイプ
            dtbl = new game.map.DataTable(1, null);
            foreach (data.DriveData driveData in apdat_.driveData_)
            {
                if (driveData.state_ == data.DriveData.STATE_FINDED)
                {
                    dtbl.List.Add(new DataPack(driveData));
                }
            }
            dataTable_.Add(dtbl);

            foreach (game.map.DataTable dTbl in dataTable_)
            {
                // Sort keys put kits (type 9) first, then catalog cars (type 2), then drive types
                // (type 10). Example: a kit with sort_ 3 and grade_ 2 gets 32, a car with sort_ 3
                // gets 10030, and drive id 1 gets 20010. Any other pack type keeps key 0.
                int[] arr = new int[dTbl.List.Count];
                for (int i = 0; i < arr.Length; i++)
                {
                    DataPack dp = dTbl.List[i];
                    if (dp.type_ == 9)
                    {
                        CarKit kit = dp.Get<CarKit>();
                        arr[i] = kit.GetData().sort_ * 10 + kit.grade_;
                    }
                    else if (dp.type_ == 2)
                    {
                        data.CarData cData = dp.Get<data.CarData>();
                        arr[i] = 10000 + cData.sort_ * 10;
                    }
                    else if (dp.type_ == 10)
                    {
                        data.DriveData driveData = dp.Get<data.DriveData>();
                        arr[i] = 20000 + driveData.id_ * 10;
                    }

                }

                // Bubble sort that swaps the key array and the table list together, so each key
                // stays with its pack.
                for (int i = 0; i < arr.Length - 1; i++)
                {
                    for (int j = arr.Length - 1; j > i; j--)
                    {
                        if (arr[j - 1] > arr[j])
                        {
                            ArrayChange(arr, j - 1, j);
                            ArrayChange(dTbl.List, j - 1, j);
                        }
                    }
                }
            }

            cars_ = new Car[dataTable_[0].List.Count];
            for (int i = 0; i < cars_.Length; i++)
            {
                cars_[i] = apdat_.MakeSampleCar(dataTable_[0].List[i], null);
            }

            list1_ = new int[2];

            // Box 0 lists table 0 into swipeBox_ with first argument 50. Box 1 lists table 1 into
            // object_ with 36 and has scrolling turned off. Both open on select_ and share the
            // same white light overlay.
            for (int i = 0; i < 2; i++)
            {
                SwipeBox wgt = new SwipeBox();
                if (i == 0)
                    wgt.Init(50, TYPE_OFFER, dataTable_[i].List.Count, 2, true);
                else
                    wgt.Init(36, TYPE_OFFER, dataTable_[i].List.Count, 2, true);
                wgt.SetSelect(select_);
                wgt.focusScale_ = false;
                wgt.markerEnable_ = true;
                wgt.SetMarker(select_);
                wgt.SetLightRender((g, x, y, width, height, item) =>
                {
                    g.PushRenderMode(1, 64, 255);
                    g.SetColor(255, 255, 255);
                    g.FillRect(x, y, width, height);
                    g.PopRenderMode();
                });

                if (i == 1)
                    wgt.scrollEnable_ = false;

                if (i == 0)
                    swipeBox_ = wgt;
                else
                    object_ = wgt;
            }

            // The image is two pixels larger than an item so the offset shadow rectangle at (2,2)
            // fits inside it.
            imgHeadBack_ = Image.CreateImage(swipeBox_.ItemWidth + 2,
                                             swipeBox_.ItemHeight + 2, Image.Format.ARGB32, Image.Filter.Point);

            Offscreen.Render(imgHeadBack_, (g, ofs) =>
            {
                g.SetClipEnable(true);

                g.SetColor(26, 26, 74);
                apdat_.FillArcRect(g, 2, 2, swipeBox_.ItemWidth, swipeBox_.ItemHeight, 5);
                apdat_.FillArcRect(g, 0, 0, swipeBox_.ItemWidth, swipeBox_.ItemHeight, 5);

                g.SetColor(254, 254, 254);
                apdat_.FillArcRect(g, 1, 1, swipeBox_.ItemWidth - 2, swipeBox_.ItemHeight - 2, 4);

                g.SetFigureClipBegin(true);

                g.SetColor(2, 53, 255);
                apdat_.FillArcRect(g, 2, 2, swipeBox_.ItemWidth - 4, swipeBox_.ItemHeight - 4, 3);

                g.SetFigureClipEnd();

                // Four corners (x,y,z): top-left, top-right, bottom-right, bottom-left. The two
                // triangles 0-1-3 and 1-2-3 cover the whole item. The top corners take the first
                // colour and the bottom corners the lighter one, giving a vertical gradient.
                float[] pickX = new float[]
                { 0,0,0
                    ,swipeBox_.ItemWidth,0,0
                    ,swipeBox_.ItemWidth,swipeBox_.ItemHeight,0
                    ,0,swipeBox_.ItemHeight,0 };

                int[] colors = new int[4];
                colors[0] = Graphics.GetColorOfRGB(2, 53, 255);
                colors[1] = Graphics.GetColorOfRGB(2, 53, 255);
                colors[2] = Graphics.GetColorOfRGB(125, 151, 255);
                colors[3] = Graphics.GetColorOfRGB(125, 151, 255);

                g.DrawPolygons(null, pickX, null, colors, new int[]{0,1,3,
                                                                      1,2,3
                }, null);

                g.ClearFigureClip();

                return true;
            });


            // 試運転許可
            switch1_ = true;
            if (arg1_ == 1)  // プレイ選択画面に移るときは車選択が無いからチューニングできない
                switch1_ = false;

        }

        // チーム情報
        private void TYPE_GROUPINFO_Init()
        {
            // list1_ lists the members of group value1_: the driver id (or -1 when there is none),
            // each mechanic id, then -2 while there is still room under GetMechanicMax.
            Group group = apdat_.groups_[value1_];
            java.util.Vector ary = new java.util.Vector();
            if (group.driver_ == -1)
            {
                ary.AddElement(new java.lang.JInteger(-1));
            }
            else
            {
                ary.AddElement(new java.lang.JInteger((int)group.driver_));
            }
            for (int i = 0; i < group.mechanic_.Size(); i++)
            {
                ary.AddElement(group.mechanic_.ElementAt(i));
            }
            if (group.mechanic_.Size() < apdat_.GetMechanicMax())
            {
                ary.AddElement(new java.lang.JInteger(-2));
            }
            list1_ = apdat_.IntegerVectorToIntAry(ary);

            ary = new java.util.Vector();
            ary.AddElement(new java.lang.JInteger(0));
            ary.AddElement(new java.lang.JInteger(1));
            ary.AddElement(new java.lang.JInteger(5));
            // Tabs 0, 1 and 5 are always present. One tab 6 is added for each member with more
            // than one skill slot; placeholders below 0 are skipped.
            for (int i = 0; i < list1_.Length; i++)
            {
                if (list1_[i] >= 0
                    && apdat_.characters_[list1_[i]].GetSkillSlots().Length > 1)
                {
                    ary.AddElement(new java.lang.JInteger(6));
                }
            }

            tabs_ = apdat_.IntegerVectorToIntAry(ary);
            apdat_.ClearTouchGuide(main.AppData.TGUIDE_TEAM);

            popupPanel_ = new PopupPanel();
            // The panel is anchored at five sixths of the game width, for example 120 + 80 = 200
            // on a width of 240, and 3 pixels above the bottom. Group entries are added only for
            // the groups that exist.
            popupPanel_.Open(view_.GetGameWidth() / 2 + view_.GetGameWidth() / 3,
                             view_.GetGameHeight() - 3, false);
            popupPanel_.Add(PopupPanel.PopupType.Employ);
            popupPanel_.Add(PopupPanel.PopupType.Layoff);
            popupPanel_.Add(PopupPanel.PopupType.Group1);
            if (apdat_.groups_.Length >= 2)
                popupPanel_.Add(PopupPanel.PopupType.Group2);
            if (apdat_.groups_.Length >= 3)
                popupPanel_.Add(PopupPanel.PopupType.Group3);
        }

        // チーム右側(作業テーブル)の指定
        private void TYPE_TEAMINFO_Init()
        {
            // Places every mechanic of every group in a zigzag: x = 20*(n/2) + 12*(n%2), with y =
            // 0 for even n and -8 for odd n. Example: entries 0 to 3 land at (0,0), (12,-8),
            // (20,0) and (32,-8).
            ary1_ = new java.util.Vector();
            for (int i = 0; i < apdat_.groups_.Length; i++)
            {
                for (int j = 0; j < apdat_.groups_[i].mechanic_.Size(); j++)
                {
                    int id = ((java.lang.JInteger)apdat_.groups_[i].mechanic_.ElementAt(j)).IntValue();
                    int index = ary1_.Size();
                    int xx = 20 * (index / 2) + 12 * ((index % 2));
                    int yy = ((index % 2) == 0) ? 0 : -8;

                    ary1_.AddElement(new int[] { id, xx, yy });
                }
            }

            int add = 1;
            // Drivers follow after the mechanics, 20 apart. With four mechanics, index2 is 2, so
            // the first driver sits at x = 60 and the next at 80. Groups without a driver are
            // skipped.
            int index2 = (ary1_.Size() + 1) / 2;
            for (int i = 0; i < apdat_.groups_.Length; i++)
            {
                if (apdat_.groups_[i].driver_ == -1)
                    continue;
                int xx = 20 * (index2 + add);
                int yy = 0;
                ary1_.AddElement(new int[] { apdat_.groups_[i].driver_, xx, yy });

                add++;
            }
            // list1_ holds the horizontal span of the whole lineup, 8 units beyond the first and
            // last entries.
            int x1 = ((int[])ary1_.FirstElement())[1] - 8;
            int x2 = ((int[])ary1_.LastElement())[1] + 8;
            list1_ = new int[] { x1, x2 };

            System.Collections.Generic.List<System.Collections.Generic.List<data.CarData>> datalist =
                new System.Collections.Generic.List<System.Collections.Generic.List<data.CarData>>();

            System.Collections.Generic.List<data.CarData> temp =
                new System.Collections.Generic.List<data.CarData>();

            for (int i = 0; i < apdat_.carData_.Length; i++)
            {
                // 車のデータ
                data.CarData carData = apdat_.carData_[i];
                if (carData == null)
                    continue;
                // 福引き出現車かつ未入手だったら表示しない
                if (carData.Check(1024) && !carData.acquired_
                    && carData.CheckSpecialLotteryTerm() == false)
                    continue;

                temp.Add(carData);
            }

            // 所持車を並び替え
            for (int i = 0; i < temp.Count - 1; i++)
            {
                for (int j = temp.Count - 1; j > i; j--)
                {
                    if (temp[j - 1].sort_ > temp[j].sort_)
                        ArrayChange(temp, j - 1, j);
                }
            }

            data.CarData p = null;

            // Cars sorted by sort_ are split into rows of at most four. A new row starts whenever
            // the body style changes.
            foreach (data.CarData cdata in temp)
            {
                if (cdata == null)
                    continue;
                if (p == null || cdata.bodyStyle_ != p.bodyStyle_
                    || datalist.Last().Count >= 4)
                {
                    datalist.Add(new System.Collections.Generic.List<data.CarData>());
                }

                datalist.Last().Add(cdata);

                p = cdata;
            }

            // Each row becomes four car ids in qlist1_, with unused cells padded with -1.
            qlist1_ = new int[datalist.Count][];
            for (int i = 0; i < datalist.Count; i++)
            {
                qlist1_[i] = new int[4];
                ArrayInit(qlist1_[i], -1);
                for (int j = 0; j < datalist[i].Count; j++)
                {
                    qlist1_[i][j] = datalist[i][j].id_;
                }
            }

            // 個数調整
            selects_ = new int[2];

            // ライセンス一覧
            System.Collections.Generic.List<int> licenses = new System.Collections.Generic.List<int>();
            // The list stores license id_ values, and the comparator uses them as indexes into
            // licenseData_, so each id must equal its array position.
            foreach (data.LicenseData licenseData in apdat_.licenseData_)
            {
                if (licenseData == null || licenseData.state_ == 0)
                    continue;
                licenses.Add(licenseData.id_);
            }

            // If either id is 11 or more and neither is 8 or 10, the pair is ordered by whether y
            // is 11 or more. If both are below 11, they are compared by carCategory_[0], then by
            // carCategory_[1], returning y's value minus x's. Every other pair compares equal.
            ArrayUtil.Sort(licenses, (x, y) =>
            {
                data.LicenseData licenseData1 = apdat_.licenseData_[x];
                data.LicenseData licenseData2 = apdat_.licenseData_[y];
                if (x >= 11 || y >= 11)
                {
                    if (x != 8 && x != 10 && y != 8 && y != 10)
                        return (y >= 11) ? -1 : 1;
                }
                else if (licenseData1.carCategory_[0]
                     != licenseData2.carCategory_[0])
                    return licenseData2.carCategory_[0] - licenseData1.carCategory_[0];
                else if (licenseData1.carCategory_[1] != licenseData2.carCategory_[1])
                    return licenseData2.carCategory_[1] - licenseData1.carCategory_[1];
                return 0;
            }, null);

            list2_ = licenses.ToArray();

            // 履歴情報
            System.Collections.Generic.List<History.Record> rList = new System.Collections.Generic.List<History.Record>();
            for (int i = 0; i < apdat_.history_.records_.Length; i++)
            {
                System.Collections.Generic.List<History.Record> records = apdat_.history_.records_[i];
                if (i == (int)History.Type.Information) // イベントは一件のみ
                {
                    if (records.Count > 0)
                        rList.Add(records[0]);
                }
                else if (i == (int)History.Type.RaceEntry) // レースエントリーは10の倍数だけ
                {
                    foreach (History.Record r in records)
                    {
                        if (r.args_[0] % 10 == 0)
                            rList.Add(r);
                    }
                }
                else if
            (i == (int)History.Type.CourseEntry) // コースエントリーは走行テストならマスターのみ
                    {
                    foreach (History.Record r in records)
                    {
                        // ガレージでタイムチャレンジはここで見てしまうが......
                        if (r.args_[0] < 0 || apdat_.entryData_.Length <= r.args_[0])
                            continue;

                        if (apdat_.entryData_[r.args_[0]].type_ == 6
                            && r.args_[1] != 0)
                            continue;

                        rList.Add(r);
                    }
                }
                else if (i == (int)History.Type.Ranking) // ランキングイベントのみ
                {
                    foreach (History.Record r in records)
                    {
                        if (r.args_[0] < 0 || apdat_.entryData_.Length <= r.args_[0])
                            continue;

                        rList.Add(r);
                    }
                }
                else
                {
                    foreach (History.Record r in records)
                    {
                        rList.Add(r);
                    }
                }
            }

            // The comparator returns r2.date_ minus r1.date_, ordering records by date from newest
            // to oldest.
            ArrayUtil.Sort(rList, (r1, r2) =>
                {
                    return r2.date_ - r1.date_;
                }, null);

            ary2_ = new java.util.Vector();
            int d0 = -1;
            // ary2_ mixes date markers and records: a record's date_ is inserted before it
            // whenever its calendar day differs from the previous record's. The day key packs the
            // first three calendar fields, for example {3,4,5} gives 30405.
            for (int i = 0; i < rList.Count; i++)
            {
                int[] call = apdat_.GetCalendar(rList[i].date_, false);
                int d1 = call[0] * 10000 + call[1] * 100 + call[2];
                if (d1 != d0)
                {
                    ary2_.Add(rList[i].date_);
                    d0 = d1;
                }
                ary2_.Add(rList[i]);
            }
        }
    }
}
