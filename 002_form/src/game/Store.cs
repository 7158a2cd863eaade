/*
 * Tracks the player's inventory in two lists: stock_ holds packs for parts, per-unit items and
 * other pack types, and kits_ holds car kit packs. The Add and Sub overloads send currency item
 * ids to AppData counters, set acquisition flags on the underlying data and re-sort through Sort
 * unless adjustEnable_ is off. Capacity comes from GetMax. While stock_ holds more packs than
 * that, Update accumulates elapsed time, and after COLLECT_TIME it discards the lowest-priority
 * packs chosen by GetGarbageStocks. Serialize and Deserialize persist the timer fields and both
 * lists in the same order.
 */
using data;

namespace game {
    using System;
    using System.Collections.Generic;

    using bririlin.unity.graph;
    using bririlin.unity.util;

    using main;
    using game.map;

    using system.billing;

    using ArrayUtil = bririlin.unity.util.ArrayUtil;

    public class Store {
        private static Store instance_;
        private static AppData apdat_;

        /// <summary>
        /// Milliseconds a stock must stay over capacity before Update discards packs: 24 × 3600 ×
        /// 1000 = 86,400,000.
        /// </summary>
        public const long COLLECT_TIME = 24L * 3600 * 1000;

        /// <summary>
        /// Car kit packs, kept apart from stock_ so they do not count toward GetTotal and the
        /// capacity check.
        /// </summary>
        public List<DataPack> kits_ = new List<DataPack>();
        public List<DataPack> stock_ = new List<DataPack>();
        /// <summary>
        /// Scratch list reused by every GetStocks call, so a list a caller got earlier is
        /// overwritten by the next call.
        /// </summary>
        public List<DataPack> totalStocks_ = new List<DataPack>();

        private bool adjustEnable_;
        /// <summary>
        /// Sort-key buffer shared by the stock pass and the kit pass of Sort; it only grows, and
        /// entries past the current list length are ignored.
        /// </summary>
        private long[] sort_;

        /// <summary>
        /// Time accumulated while over capacity; it is reset to 0 whenever stock_ fits in GetMax or
        /// a discard runs.
        /// </summary>
        private long collectProgTime_;
        /// <summary>
        /// Timestamp of the last Update (or Init, or loaded value), used to measure the elapsed
        /// time added to collectProgTime_.
        /// </summary>
        private long collectLastTime_;

        private Store() {
            apdat_ = AppData.GetInstance();

            this.Init();
        }

        public static Store GetInstance() {
            if (instance_ == null) {
                instance_ = new Store();
            }

            return instance_;
        }

        public void Init() {
            this.stock_ = new List<DataPack>();
            this.kits_ = new List<DataPack>();
            this.adjustEnable_ = true;
            this.collectProgTime_ = 0;
            // Starting from now keeps the first Update from counting time that passed before Init.
            this.collectLastTime_ = main.AppData.GetTimeMillis();
        }

        public void Add(Parts parts, bool acquire = true) {
            var data = parts.GetData();
            data.acquired_ = true;
            data.UpdateAcquireDate(parts.grade_);
            this.stock_.Add(new DataPack(parts));
            // SetAdjustEnable(false) lets callers add many packs without re-sorting each time;
            // re-enabling sorts once.
            if (this.adjustEnable_) {
                this.Sort();
            }
        }

        /// <summary>
        /// Removes every pack that wraps this exact Parts reference, not just one.
        /// </summary>
        public void Sub(Parts parts) {
            for (var i = this.stock_.Count - 1; i >= 0; --i) {
                if (this.stock_[i].data_ == parts) {
                    this.stock_.RemoveAt(i);
                }
            }

            if (this.adjustEnable_) {
                this.Sort();
            }

            // Dropping back to capacity cancels the pending discard countdown entirely instead of
            // pausing it.
            if (this.GetTotal() <= this.GetMax()) {
                this.collectProgTime_ = 0;
            }
        }

        public void Add(data.ItemData item, int num = 1) {
            if (num <= 0) {
                return;
            }

            // storeNew_ is raised only on the first acquisition, and only when IsNeedStoreNew
            // agrees.
            if (!item.acquired_ && item.IsNeedStoreNew()) {
                item.storeNew_ = true;
            }

            item.acquired_ = true;

            // Ids 0 to 5 are mirrored into AppData counters; the item still continues below into
            // stock handling.
            if (item.id_ == 0) {
                apdat_.AddMoney(num);
            }

            if (item.id_ == 1) {
                apdat_.AddPoint(num);
            }

            if (item.id_ == 3) {
                apdat_.AddFuel(num);
            }

            if (item.id_ == 4) {
                apdat_.AddNitro(num);
            }

            if (item.id_ == 5) {
                apdat_.AddGrain(num);
            }

            if (item.id_ == 2) {
                apdat_.AddMedal(num);
            }

            if (item.id_ == 150) {
                apdat_.save_.lngs[12] = main.AppData.GetTimeMillis();
            }

            if (item.id_ == 200) {
                if (!apdat_.CheckAlreadyEvent(433))
                    apdat_.ExecEvent(433);
            }

            // Items passing Check(2) get one pack per unit in stock_, so num 3 adds three packs;
            // others only bump the item's own stock_ counter.
            if (item.Check(2)) {
                for (var i = 0; i < num; i++) {
                    this.stock_.Add(new DataPack(item));
                }

                if (this.adjustEnable_) {
                    this.Sort();
                }
            } else {
                item.stock_ += num;
            }

            if (item.category_ == 14) {
                // アイテムを入手した時のフレンド功績更新処理.
                apdat_.UpdateFriendAub();
            }
        }

        public void Sub(data.ItemData item, int num = 1) {
            if (num <= 0) {
                return;
            }

            if (item.id_ == 0) {
                apdat_.SubMoney(num);
            }

            if (item.id_ == 1) {
                apdat_.SubPoint(num);
            }

            if (item.id_ == 3) {
                apdat_.SubFuel(num);
            }

            if (item.id_ == 4) {
                apdat_.SubNitro(num);
            }

            if (item.id_ == 5) {
                apdat_.SubGrain(num);
            }

            if (item.id_ == 2) {
                apdat_.SubMedal(num, main.AppData.TRACKEVENT_USEMEDAL_BUY_ETC);
            }

            if (item.id_ == 150) {
                apdat_.save_.lngs[12] = main.AppData.GetTimeMillis();
            }

            // Removes up to num matching packs scanning from the end; if fewer exist, the loop
            // stops when the list runs out and the remainder is ignored.
            if (item.Check(2)) {
                for (var i = this.stock_.Count - 1; i >= 0 && num > 0; --i) {
                    if (this.stock_[i].Get<ItemData>() == item) {
                        this.stock_.RemoveAt(i);
                        --num;
                    }
                }

                if (this.adjustEnable_) {
                    this.Sort();
                }

                if (this.GetTotal() <= this.GetMax()) {
                    this.collectProgTime_ = 0;
                }
            } else {
                // Non-pack items just lower their counter; no capacity check runs here because
                // they do not occupy stock_.
                item.stock_ -= num;
            }

            if (item.category_ == 14) {
                // アイテムを消費した時のフレンド功績更新処理.
                apdat_.UpdateFriendAub();
            }
        }

        /// <summary>
        /// Marks the kit's car as acquired and, the first time, makes it tunable with the tuneNew_
        /// flag set.
        /// </summary>
        public void Add(CarKit kit) {
            kit.GetData().UpdateAcquireDate(kit.grade_);
            kit.car_.acquired_ = true;
            if (!kit.car_.tunePossible_) {
                kit.car_.tunePossible_ = true;
                kit.car_.tuneNew_ = true;
            }

            this.kits_.Add(new DataPack(kit));
            // Event 440 fires once, on the first kit ever added, with that kit's name.
            if (!apdat_.CheckAlreadyEvent(440)) {
                apdat_.ExecEvent(440, kit.GetName());
            }

            if (this.adjustEnable_) {
                this.Sort();
            }
        }

        /// <summary>
        /// Removes every kits_ entry wrapping this exact kit; kits do not affect capacity, so the
        /// collect timer is untouched.
        /// </summary>
        public void Sub(CarKit kit) {
            for (var i = this.kits_.Count - 1; i >= 0; --i) {
                if (this.kits_[i].data_ == kit) {
                    this.kits_.RemoveAt(i);
                }
            }

            if (this.adjustEnable_) {
                this.Sort();
            }
        }

        /// <summary>
        /// Ids 0 to 5 read AppData counters; other items are counted according to how they are
        /// stored.
        /// </summary>
        public int GetStock(data.ItemData item) {
            if (item.id_ == 0) {
                return (int)apdat_.save_.lngs[0];
            }

            if (item.id_ == 1) {
                return apdat_.GetPoint();
            }

            if (item.id_ == 3) {
                return apdat_.GetFuel();
            }

            if (item.id_ == 4) {
                return apdat_.GetNitro();
            }

            if (item.id_ == 5) {
                return apdat_.GetGrain();
            }

            if (item.id_ == 2) {
                return apdat_.GetMedal();
            }

            // Items tied to a billing product report 1 when the billing item's state is 1 and 0
            // otherwise, regardless of stock.
            if (item.productId_ != -1) {
                var billing = MyBilling.GetInstance();
                if (billing.GetItem(item.productId_).GetState()
                    == 1) {
                    return 1;
                }

                return 0;
            }

            // Items not passing Check(2) keep a counter; the others are counted by scanning stock_
            // for packs referencing the same ItemData.
            if (!item.Check(2)) {
                return item.stock_;
            }

            var num = 0;
            foreach (var pack in this.stock_) {
                if (pack.Get<ItemData>() == item) {
                    ++num;
                }
            }

            return num;
        }

        /// <summary>
        /// With no argument it sorts stock_ and then kits_; with another list only that list is
        /// sorted.
        /// </summary>
        public void Sort(List<DataPack> list = null) {
            if (list == null) {
                list = this.stock_;
            }

            if (this.sort_ == null || this.sort_.Length < list.Count) {
                this.sort_ = new long[list.Count];
            }

            // Keys band by pack type so items (type 4) come first, then cars (3), kits (9), parts
            // (1). Example: parts with data sort_ 3, grade 2, level 5 give 40,000,000,000 +
            // 30,000,000 + 200,000 + 5 = 40,030,200,005.
            for (var i = 0; i < list.Count; ++i) {
                var pack = list[i];
                if (pack.type_ == 4) {
                    var item = pack.Get<ItemData>();
                    this.sort_[i] = 10000000000L + item.sort_ * 10000000L;
                } else if (pack.type_ == 1) {
                    var parts = pack.Get<Parts>();
                    this.sort_[i] = 40000000000L + parts.GetData().sort_ * 10000000L
                                    + (parts.grade_ * 100000L) + parts.level_;
                } else if (pack.type_ == 9) {
                    var kit = pack.Get<CarKit>();
                    this.sort_[i] = 30000000000L + kit.GetData().sort_ * 10000000L
                                    + (kit.GetPrice()) + kit.grade_ * 100000L + kit.level_;
                } else if (pack.type_ == 3) {
                    var car = pack.Get<Car>();
                    this.sort_[i] = 20000000000L + car.GetData().sort_ * 10000000L
                                    + car.GetPrice() + car.grade_ * 100000L + car.level_;
                }
            }

            // Bubble sort that swaps key and pack together so they stay aligned; equal keys never
            // swap, so their relative order is kept.
            for (var i = 0; i < list.Count - 1; ++i) {
                for (var j = list.Count - 1; j > i; --j) {
                    if (this.sort_[j - 1] > this.sort_[j]) {
                        Util.ArrayChange(this.sort_, j - 1, j);
                        Util.ArrayChange(list, j - 1, j);
                    }
                }
            }

            // Kits are re-sorted only on the stock_ pass, reusing the same key buffer.
            if (list == this.stock_) {
                if (this.sort_ == null || this.sort_.Length < this.kits_.Count) {
                    this.sort_ = new long[this.kits_.Count];
                }

                for (var i = 0; i < this.kits_.Count; ++i) {
                    var kit = this.kits_[i].Get<CarKit>();
                    // Kit key: value 3, data sort_ 12, grade 2, level 4 give 300,000,000 +
                    // 12,000,000 + 200,000 + 4 = 312,200,004.
                    this.sort_[i] = kit.GetValue() * 100000000L
                                    + kit.GetData().sort_ * 1000000L
                                    + kit.grade_ * 100000L + kit.level_;
                }

                // The swap callback exchanges entries in both sort_ and kits_, so keys and packs
                // stay paired while ArrayUtil.Sort orders the first kits_.Count keys with the x -
                // y comparator.
                ArrayUtil.Sort(
                    this.sort_,
                    0,
                    this.kits_.Count,
                    (x, y) => x - y,
                    (x, y) => {
                        ArrayUtil.Change(this.sort_, x, y);
                        ArrayUtil.Change(this.kits_, x, y);
                    });
            }
        }

        /// <summary>
        /// Call periodically; each call adds the time since the previous call to the countdown only
        /// while stock_ exceeds GetMax.
        /// </summary>
        public void Update() {
            var max = this.GetMax();
            if (this.GetTotal() <= max) {
                this.collectProgTime_ = 0;
            } else {
                var time = main.AppData.GetTimeMillis() - this.collectLastTime_;
                // A clock that moved backwards counts as zero elapsed time rather than shrinking
                // the countdown.
                if (time <= 0) {
                    time = 0;
                }

                this.collectProgTime_ += time;
                // Once the limit is reached, the overflow packs are removed in one step and the
                // countdown restarts from 0.
                if (this.collectProgTime_ >= COLLECT_TIME) {
                    var garbages = this.GetGarbageStocks();
                    foreach (var g in garbages) {
                        // Items passing Check(0x200) are never discarded even when chosen, so
                        // stock_ can remain over capacity after this pass.
                        if (g.type_ == 4 &&
                            g.Get<ItemData>().Check(0x200)) {
                            continue;
                        }

                        this.stock_.Remove(g);
                    }

                    apdat_.AddPopupMessage(0, Language.LT("倉庫外の持ち物が破棄されました…"));

                    this.collectProgTime_ = 0;
                }
            }

            // Updated on every call, both over and under capacity, so time spent within capacity
            // is never counted later.
            this.collectLastTime_ = main.AppData.GetTimeMillis();
        }

        /// <summary>
        /// Returns the packs to discard: exactly GetTotal minus GetMax of them, lowest priority
        /// first, or an empty list when within capacity.
        /// </summary>
        public List<DataPack> GetGarbageStocks() {
            var packs = new List<DataPack>();
            // Example: 12 packs with a maximum of 10 gives garbageNum 2, so the two
            // lowest-priority packs are returned.
            var garbageNum = this.GetTotal() - this.GetMax();
            if (garbageNum <= 0) {
                return packs;
            }

            var pris = new int[this.stock_.Count][];
            for (var i = 0; i < this.stock_.Count; ++i) {
                var pack = this.stock_[i];
                var pri = 0;

                // Priority bands are items at 10,000,000, parts at 20,000,000 and kits at
                // 30,000,000 plus value and rarity; other pack types stay at 0 and are picked
                // first.
                if (pack.type_ == 4) {
                    var item = pack.Get<ItemData>();
                    pri = 10000000 + item.GetValue() + (item.rare_ * 10);
                    if (item.Check(0x200)) { // ガレージの材料はプライオリティを一緒に
                        pri = 90000000;
                    }
                } else if (pack.type_ == 1) {
                    var parts = pack.Get<Parts>();
                    pri = 20000000 + parts.GetData().GetValue() + (parts.GetData().rare_ * 10) +
                          (parts.grade_ * 5);
                    // Locked parts and kits jump to 90,000,000, so they are chosen only after
                    // every unlocked pack.
                    if (parts.lock_) {
                        pri = 90000000;
                    }
                } else if (pack.type_ == 9) {
                    var kit = pack.Get<CarKit>();
                    pri = 30000000 + kit.GetData().GetValue() + (kit.GetData().rare_ * 10) +
                          (kit.grade_ * 5);
                    if (kit.lock_) {
                        pri = 90000000;
                    }
                }

                pris[i] = new[] {
                    i, pri
                };
            }

            // Stable bubble sort on priority; packs with equal priority keep their order in
            // stock_.
            for (var i = 0; i < pris.Length - 1; ++i) {
                for (var j = pris.Length - 1; j > i; --j) {
                    if (pris[j - 1][1] > pris[j][1]) {
                        Util.ArrayChange(pris, j - 1, j);
                    }
                }
            }

            // pris entries keep their original stock_ index in slot 0, so the sorted order maps
            // back to the right packs.
            for (var i = 0; i < garbageNum; ++i) {
                packs.Add(this.stock_[pris[i][0]]);
            }

            return packs;
        }

        /// <summary>
        /// Counts only stock_; kits_ are excluded from capacity.
        /// </summary>
        public int GetTotal() {
            return this.stock_.Count;
        }

        /// <summary>
        /// Base capacity 10, plus GetValue(true) from each building in modelBuildings_[214] that is
        /// finished and has linkedGate_ set.
        /// </summary>
        public int GetMax() {
            var apdat = AppData.GetInstance();
            var max = 10;

            var re = apdat.mapFactory_.modelBuildings_[214];
            foreach (Building b in re) {
                if (b.IsConstructing()) {
                    continue;
                }

                if (!b.linkedGate_) {
                    continue;
                }

                max += b.GetValue(true);
            }

            return max;
        }

        /// <summary>
        /// Turning adjustment back on runs one full Sort to catch up on changes made while it was
        /// off.
        /// </summary>
        public void SetAdjustEnable(bool enable) {
            this.adjustEnable_ = enable;
            if (enable) {
                this.Sort();
            }
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them; the stock count is a short, matching
        /// WriteShort.
        /// </summary>
        public void Deserialize(java.io.InputStream stream) {
            this.collectProgTime_ = StreamUtil.ReadLong(stream);
            this.collectLastTime_ = StreamUtil.ReadLong(stream);

            this.stock_ = new List<DataPack>();

            var num = StreamUtil.ReadShort(stream);
            for (var i = 0; i < num; ++i) {
                var pack = new DataPack();
                pack.Deserialize(stream);
                this.stock_.Add(pack);
            }

            this.kits_ = new List<DataPack>();
            // When save_.ints[13] is below 11 no kit section is read; type 9 packs are moved out
            // of stock_ into kits_, and i is stepped back after each RemoveAt so the element
            // shifted into slot i is not skipped.
            if (apdat_.save_.ints[13] < 11) {
                for (var i = 0; i < this.stock_.Count; ++i) {
                    if (this.stock_[i].type_ == 9) {
                        this.kits_.Add(this.stock_[i]);
                        this.stock_.RemoveAt(i);
                        --i;
                    }
                }
            } else {
                // Otherwise kits follow as bare CarKit records, each wrapped in a new DataPack.
                num = StreamUtil.ReadShort(stream);
                for (var i = 0; i < num; ++i) {
                    var kit = new CarKit();
                    kit.Deserialize(stream);
                    this.kits_.Add(new DataPack(kit));
                }
            }
        }

        /// <summary>
        /// Both counts are written as shorts, so the field order and widths must stay in step with
        /// Deserialize.
        /// </summary>
        public void Serialize(java.io.OutputStream stream) {
            StreamUtil.WriteLong(stream, this.collectProgTime_);
            StreamUtil.WriteLong(stream, this.collectLastTime_);

            StreamUtil.WriteShort(stream, (short)this.stock_.Count);
            for (var i = 0; i < this.stock_.Count; ++i) {
                this.stock_[i].Serialize(stream, false);
            }

            StreamUtil.WriteShort(stream, (short)this.kits_.Count);
            for (var i = 0; i < this.kits_.Count; ++i) {
                // Kits are written as CarKit records rather than full packs, which is what the
                // ints[13] >= 11 branch of Deserialize expects.
                this.kits_[i].Get<CarKit>().Serialize(stream);
            }
        }

        /// <summary>
        /// Milliseconds left before overflow packs are discarded, clamped at 0; it stays at
        /// COLLECT_TIME while within capacity.
        /// </summary>
        public long GetCollectTime() {
            var time = COLLECT_TIME - this.collectProgTime_;
            if (time <= 0) {
                time = 0;
            }

            return time;
        }

        /// <summary>
        /// Accepts either a DataPack or a raw data object; a DataPack is unwrapped to its data_,
        /// and a slot matches when it is the same pack or wraps the same data reference. Returns
        /// the first matching index in stock_, or -1.
        /// </summary>
        public int Search(object data) {
            var d = data;
            if (data != null && data is DataPack) {
                d = ((DataPack)data).data_;
            }

            for (var i = 0; i < this.stock_.Count; ++i) {
                if (this.stock_[i] == data ||
                    (this.stock_[i] != null && this.stock_[i].data_ == d)) {
                    return i;
                }
            }

            return -1;
        }
		
		/// <summary>
		/// Searches kits_ by CarKit reference and returns the first index, or -1.
		/// </summary>
		public int Search(CarKit kit) {
            for (var i = 0; i < this.kits_.Count; ++i) {
                if (kit == this.kits_[i].Get<CarKit>()) {
                    return i;
                }
            }

            return -1;
        }

        public List<DataPack> GetStocks() {
            
            // Stock packs come first and kits follow, in their current sorted orders.
            this.totalStocks_.Clear();
            this.totalStocks_.AddRange(this.stock_);
            this.totalStocks_.AddRange(this.kits_);
            return this.totalStocks_;
        }
    }
}
