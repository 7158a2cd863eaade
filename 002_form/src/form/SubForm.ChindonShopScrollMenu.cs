/*
 * Runs several SubForm behaviours that share one set of fields: a garage car picker, a multi-step
 * advertisement offer, shop buying and selling, list scrolling, popup menus, soft-key labels, a
 * segment gauge, hiring and dismissal, and touch input. Most of them use select_, scrollValue_,
 * page_, list1_ and dataTable_, so a change made by one method is seen by the others on the next
 * frame. Update methods such as ProChindon and FrameMenu run once per frame and return true to
 * keep the form open, or the result of Pop to close it. Touch regions are registered with a type
 * code while drawing, and SetTouchValue later routes a tap back to the field that code names.
 * AddMenu must fill menus_ before DrawMenu, GetMenuRect or FrameMenu index it. ScrollUpdate must
 * run after any list change so that scrollValue_ still frames select_.
 */
namespace form
{
    using analytics;
    using data;
    using game;
    using bririlin.unity.form;
    using bririlin.unity.io;
    using bririlin.unity.surface;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using surface;
    using system;
    using system.form;
    using system.tapjoy;
    using system.tapjoy.ui;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Per-frame update for picking a car. Two repeating keys step page_ through list1_ with
        /// wrap-around, confirm stores the car and closes the form, and soft label 3 closes it
        /// without storing anything. The method returns true while the picker stays open.
        /// </summary>
        private bool TYPE_PARKING_SELECT_Update()
        {
            if (this.canvas_.CheckKeyRepeat(0x10000))
            {
                // Adding Length before the modulo keeps the result non-negative. With Length 3 and
                // page_ 0, (0 - 1 + 3) % 3 = 2, so the picker wraps to the last page.
                this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
            }
            else if (this.canvas_.CheckKeyRepeat(0x40000))
            {
                // Forward step wraps the same way: with Length 3 and page_ 2, (2 + 1 + 3) % 3 = 0.
                this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
            }
            if (this.canvas_.CheckKeyPulse(0x100000))
            {
                // A building whose model id is 0xf1 turns the chosen car into an entry record in
                // entryData_[9]. Any other building simply gets the car assigned to it.
                if (this.building_.model_.id_ == 0xf1)
                {
                    Character driver = null;
                    // Groups are searched in order and the first non-null GetDriver result wins.
                    // If no group has a driver, the record is built with a null driver.
                    foreach (game.Group group in this.apdat_.groups_)
                    {
                        driver = group.GetDriver();
                        if (driver != null)
                        {
                            break;
                        }
                    }
                    // list1_ maps each page index to an index into garage_, so page_ selects a car
                    // indirectly.
                    this.apdat_.entryData_[9].winningRecord_ = new CarRecord(CarRecord.Type.Entry, this.apdat_.garage_[this.list1_[this.page_]], driver);
                }
                else
                {
                    this.building_.car_ = this.apdat_.garage_[this.list1_[this.page_]];
                }
                // The confirm path closes with Pop(1), while the back path below uses Pop() and
                // leaves both the building and the entry untouched.
                return this.Pop(1);
            }
            if (this.apdat_.IsPushSoftLabel(3))
            {
                return this.Pop();
            }
            return true;
        }

        public static SubForm CreateChindon()
        {
            SubForm form = new SubForm(TYPE_CHINDON);
            return form;
        }

        private void InitChindon()
        {
        }

        /// <summary>
        /// Scans humans_[4] in list order and returns the first Human whose chindonNumber_ is 0. It
        /// returns null when the list is empty or no human matches, and ProChindon closes its form
        /// in that case.
        /// </summary>
        public Human GetChindonTrack()
        {
            for (int i = 0; i < this.apdat_.humans_[4].Size(); i++)
            {
                Human human = (Human) this.apdat_.humans_[4].ElementAt(i);
                if (human.chindonNumber_ == 0)
                {
                    return human;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the advertisement flow as a state machine on processStep_. Step 0 picks an event
        /// from the human's counters, step 1 asks a yes/no question, and step 2 polls the offer
        /// state every frame until it fails or succeeds. The human is looked up again on every
        /// call, so the form closes as soon as none is found, whatever the step.
        /// </summary>
        private bool ProChindon()
        {
            // i is only used by the loop that ends the campaign for every human.
            int i = 0;
            Human chindonTrack = this.GetChindonTrack();
            if (chindonTrack == null)
            {
                return this.Pop();
            }
            if (this.processStep_ == 0)
            {
                // The talk counter goes up once each time step 0 runs, before any branch is taken.
                chindonTrack.chindonTalkCnt_++;
                // Save flag TYPE_USE_CHARA_TOOL is consumed here: it is reset to 0, so its event
                // fires only once, and the form closes without offering the ad.
                if (this.apdat_.save_.ints[TYPE_USE_CHARA_TOOL] == 1)
                {
                    this.apdat_.save_.ints[TYPE_USE_CHARA_TOOL] = 0;
                    this.apdat_.ExecEvent(0x1d4, null, null);
                    return this.Pop();
                }
                // A human with a read count of 0 gets one event and goes on to the offer. A human
                // whose campaign has ended gets a different event and the form closes. Any other
                // human gets a third event and is offered the ad again.
                if (chindonTrack.chindonReadCnt_ == 0)
                {
                    this.apdat_.ExecEvent(0x1cf, null, null);
                    this.processStep_ = 1;
                    return true;
                }
                if (chindonTrack.chindonCmEnd_)
                {
                    this.apdat_.ExecEvent(0x1d1, null, null);
                    return this.Pop();
                }
                this.apdat_.ExecEvent(0x1d0, null, null);
                this.processStep_ = 1;
                return true;
            }
            if (this.processStep_ == 1)
            {
                // dialog_ also serves as the sub-state. While it is null, a dialog is created and
                // pushed. On a later call, after the dialog has closed, its result_ is read and
                // dialog_ is cleared, so the next pass through step 1 builds a fresh dialog.
                if (this.dialog_ == null)
                {
                    this.dialog_ = MakeDialog(LT("広告を見てメダルをGET!!"), BUTTONSTR_HAI_IIE);
                    return base.Push(this.dialog_);
                }
                int result_ = this.dialog_.result_;
                this.dialog_ = null;
                // "Yes" (result 0) logs the movie-ad show, starts the movie offer and moves on to
                // poll it; "no" closes the form.
                if (result_ == 0)
                {
                    TalkingDataGA.AndroidMovieAdShow(ThirdPartyPlatform.MovieStr);
                    MyTapjoy.GetInstance().ShowMovie();
                    this.processStep_ = 2;
                    return true;
                }
                return this.Pop();
            }
            // An unknown step keeps the form alive and does nothing.
            if (this.processStep_ != 2)
            {
                return true;
            }

            // Step 2 polls once per frame. Any state other than Failed or Success returns true and
            // the form waits.
            MyTapjoy instance = MyTapjoy.GetInstance();
            system.tapjoy.ui.Tapjoy.OfferState offerState = instance.GetOfferState();
            if (offerState == system.tapjoy.ui.Tapjoy.OfferState.Failed)
            {
                // This form is popped first and its result is discarded. The error dialog is then
                // pushed, and the result of that Push is what the method returns.
                this.Pop();
                return this.Push(MakeDialog(LT("通信に失敗しました")));
            }
            if (offerState != system.tapjoy.ui.Tapjoy.OfferState.Success)
            {
                return true;
            }
            // Each successful view raises this human's read count before the campaign-end roll.
            chindonTrack.chindonReadCnt_++;
            // When main.Util.Random(2) returns 0, every human in humans_[4] gets chindonCmEnd_ set
            // and its script cleared. Later visits to step 0 then take the campaign-ended branch.
            if ((chindonTrack.chindonReadCnt_ >= 1) && (main.Util.Random(2) == 0))
            {
                for (i = 0; i < this.apdat_.humans_[4].Size(); i++)
                {
                    Human other = (Human) this.apdat_.humans_[4].ElementAt(i);
                    other.chindonCmEnd_ = true;
                    other.ClearScript();
                }
            }
            // chindonTrack belongs to the same list, so this test shows whether the roll just
            // above ended the campaign.
            if (chindonTrack.chindonCmEnd_)
            {
                this.apdat_.ExecEvent(0x1d3, null, null);
            }
            else
            {
                this.apdat_.ExecEvent(0x1d2, null, null);
            }
            // Saves the updated counters and flags before the form closes.
            this.apdat_.AutoSave();
            return this.Pop();
        }

        /// <summary>
        /// Draws the connection indicator only during step 2, while ProChindon is polling the offer
        /// state.
        /// </summary>
        private void DrawChindon(Graphics g)
        {
            if (this.processStep_ == 2)
            {
                ConnectForm.DrawConnect(g);
            }
        }

        /// <summary>
        /// Charges for one unit of goods and adds a new object of matching kind to the store. It
        /// then lowers the shop stock, removes entries that sell out, clamps select_ and scroll to
        /// the current page, plays a sound and counts the purchase. It returns a DataPack around
        /// the added object, or null when goods.type_ is none of 4, 1, 0 or 9.
        /// </summary>
        public DataPack ShopBuyGoods(DataPack goods, bool free = false)
        {
            DataPack pack = null;
            int study;
            int medal;
            long price = this.GetPrice(goods, out study, out medal);
            // code is passed only to SubMedal. It defaults to 6 and is replaced for type-4 goods
            // by item category first and item id second; any other item gets 5.
            int code = 6;
            if (goods.type_ == 4)
            {
                ItemData data = goods.Get<ItemData>();
                if (data.category_ == 6)
                {
                    code = 3;
                }
                else if (data.category_ == 7)
                {
                    code = 4;
                }
                else if (data.id_ == 0x67)
                {
                    code = 20;
                }
                else if (data.id_ == 0x68)
                {
                    code = 0x15;
                }
                else if (data.id_ == 0x69)
                {
                    code = 0x16;
                }
                else if (data.id_ == 0x6b)
                {
                    code = 0x17;
                }
                else if (data.id_ == 0x6a)
                {
                    code = 0x18;
                }
                else if (data.id_ == TYPE_COMPOSE_MATERIAL)
                {
                    code = 0x19;
                }
                else if (data.id_ == 0x6f)
                {
                    code = 0x1a;
                }
                else
                {
                    code = 5;
                }
                // A page view is tracked only when the item has a non-empty analytics_ string and
                // a BririlinService instance exists that does not report IsCheater.
                if ((data.analytics_ != null) && (data.analytics_.Length > 0))
                {
                    BririlinService instance = BririlinService.GetInstance();
                    if ((instance != null) && !instance.IsCheater())
                    {
                        AnalyticsTracker.TrackPageView(true, new string[] { LT("購入"), data.analytics_ });
                    }
                }
            }
            // Only one currency is charged, in order of priority. For example, study 0, medal 5
            // and price 1000 charge 5 medals and no money.
            if (study > 0)
            {
                this.apdat_.SubPoint(study);
            }
            else if (medal > 0)
            {
                this.apdat_.SubMedal(medal, code, 4, new int[0]);
            }
            else if (price > 0L)
            {
                this.apdat_.SubMoney(price, true);
            }
            bool flag = false;
            if (goods.type_ == 4)
            {
                ItemData item = goods.Get<ItemData>();
                ItemData data = null;
                int importance = 0;
                // The amount is item.data_[0][0] percent of the maximum, passed through ClampMax
                // with the room left. For example, a value of 30 with a maximum of 200 gives 30 *
                // 200 / 100 = 60, clamped against 200 - 150 = 50 when the current amount is 150.
                if (item.category_ == 6)
                {
                    importance = AppData.ClampMax(((item.data_[0][0] * this.apdat_.GetFuelMax()) / 100), this.apdat_.GetFuelMax() - this.apdat_.GetFuel());
                    // data is kept only so its unit_ can format the amount given to the script.
                    // Categories other than 6, 7 and 15 leave data null and importance 0.
                    data = this.apdat_.itemData_[3];
                }
                if (item.category_ == 7)
                {
                    importance = AppData.ClampMax(((item.data_[0][0] * this.apdat_.GetNitroMax()) / 100), this.apdat_.GetNitroMax() - this.apdat_.GetNitro());
                    data = this.apdat_.itemData_[4];
                }
                if (item.category_ == 15)
                {
                    importance = AppData.ClampMax(((item.data_[0][0] * this.apdat_.GetGrainMax()) / 100), this.apdat_.GetGrainMax() - this.apdat_.GetGrain());
                    data = this.apdat_.itemData_[5];
                }
                // saleNum_ drops only for items with flag 0x100, a positive count and no flag
                // 0x1000. Items with flag 0x1000 also set flag, which stops goods.num_ from
                // dropping further down.
                if (item.Check(0x100L) && ((item.saleNum_ > 0) && !item.Check(0x1000L)))
                {
                    item.saleNum_--;
                }
                if (item.Check(0x1000L))
                {
                    flag = true;
                }
                // Any exception from formatting or from running the script is swallowed, so the
                // item is still added to the store and counted.
                try
                {
                    // The script receives the amount twice: as text (comma-formatted, or
                    // unit-converted when data is known) and as the raw number in the int array.
                    string str = Comma(importance);
                    if (data != null)
                    {
                        str = Comma(AppData.ChangeMeasurementSystem((long) importance, data.unit_));
                    }
                    this.apdat_.ExecuteScript(item.execsScript_, true, str, new int[] { importance }, 0);
                }
                catch (System.Exception)
                {
                }
                // One unit goes into the store, and buyNum_ counts how many times this ItemData
                // has been bought.
                this.apdat_.store_.Add(item, 1);
                item.buyNum_++;
                pack = new DataPack(item);
            }
            else if ((goods.type_ == 1) || (goods.type_ == 0))
            {
                // Type 1 goods carry a Parts, and a new Parts is built from it. Type 0 goods carry
                // a PartsData, and a fresh Parts is initialised from that data with a null team.
                Parts parts = (goods.type_ == 1) ? goods.Get<Parts>() : null;
                if (parts == null)
                {
                    PartsData partsData = goods.Get<PartsData>();
                    parts = new Parts((TeamData) null);
                    parts.Init(partsData);
                }
                else
                {
                    parts = new Parts(parts);
                }
                this.apdat_.store_.Add(parts, true);
                pack = new DataPack(parts);
            }
            else if (goods.type_ == 9)
            {
                // Type 9 goods carry a CarKit, and a new CarKit built from it is what gets stored.
                CarKit kit = new CarKit(goods.Get<CarKit>());
                this.apdat_.store_.Add(kit);
                pack = new DataPack(kit);
            }
            // A num_ of -1 is never decremented, so such goods never sell out. Other goods are
            // removed once num_ reaches 0 or below.
            bool popData = false;
            if ((goods.num_ != -1) && !flag)
            {
                goods.num_--;
                if (goods.num_ <= 0)
                {
                    popData = true;
                }
            }
            if (popData)
            {
                // The sold-out DataPack is removed from every page's list, not only the current
                // one, so it disappears from every tab it appears in.
                for (int i = 0; i < this.dataTable_.Count; i++)
                {
                    this.dataTable_[i].List.Remove(goods);
                }
            }
            // Pulls select_ back inside the current page. With 3 entries and select_ 3 it becomes
            // 2. With an empty page, ClampMax gives -1 and ClampMin raises it to 0.
            this.select_ = AppData.ClampMin(AppData.ClampMax(this.select_, this.dataTable_[this.page_].List.Count - 1), 0);
            // Re-frames scrollValue_ around the clamped select_, since the list may have shrunk.
            this.ScrollUpdate(this.dataTable_[this.page_].List.Count, this.scrollMax_);
            this.apdat_.PlaySe(TYPE_OFFER);
            this.shopBuyCount_++;
            return pack;
        }

        /// <summary>
        /// Sells goods back. The full GetPrice amount is added as money with no study or medal
        /// branch, and one unit is taken out of the store for types 4, 1 and 9. Stock and selection
        /// are then updated the same way ShopBuyGoods does, but only when an entry sells out, and
        /// the sale is counted in shopBuyCount_.
        /// </summary>
        public void ShopPurchaseGoods(DataPack goods)
        {
            long num = this.GetPrice(goods);
            this.apdat_.AddMoney(num, true);
            if (goods.type_ == 4)
            {
                ItemData item = goods.Get<ItemData>();
                this.apdat_.store_.Sub(item, 1);
            }
            else if (goods.type_ == 1)
            {
                Parts parts = goods.Get<Parts>();
                this.apdat_.store_.Sub(parts);
            }
            else if (goods.type_ == 9)
            {
                CarKit kit = goods.Get<CarKit>();
                this.apdat_.store_.Sub(kit);
            }
            if (goods.num_ != -1)
            {
                goods.num_--;
                if (goods.num_ <= 0)
                {
                    for (int i = 0; i < this.dataTable_.Count; i++)
                    {
                        this.dataTable_[i].List.Remove(goods);
                    }
                    this.select_ = AppData.ClampMin(AppData.ClampMax(this.select_, this.dataTable_[this.page_].List.Count - 1), 0);
                    this.ScrollUpdate(this.dataTable_[this.page_].List.Count, this.scrollMax_);
                }
            }
            this.shopBuyCount_++;
        }

        /// <summary>
        /// Applies key input to select_ itself by passing the current value through the
        /// three-argument overload and storing the result.
        /// </summary>
        private void ScrollControl(int num, int showMax)
        {
            this.select_ = this.ScrollControl(num, showMax, this.select_);
        }

        /// <summary>
        /// Moves value by one with wrap-around on two repeating keys, then scrolls to keep it
        /// visible. With num 5, value 0 steps back to 4, and value 4 steps forward to 0. A num of 0
        /// or less returns 0 and leaves scrollValue_ unchanged.
        /// </summary>
        private int ScrollControl(int num, int showMax, int value)
        {
            if (num <= 0)
            {
                return 0;
            }
            if (this.canvas_.CheckKeyRepeat(0x20000))
            {
                value = ((value - 1) + num) % num;
            }
            else if (this.canvas_.CheckKeyRepeat(0x80000))
            {
                value = (value + 1) % num;
            }
            this.ScrollUpdate(num, showMax, value);
            return value;
        }

        public void ScrollUpdate(int num, int showMax)
        {
            this.ScrollUpdate(num, showMax, this.select_);
        }

        /// <summary>
        /// Keeps a window of showMax rows starting at scrollValue_ so that value is inside it and
        /// the window does not run past num. For example, with num 10, showMax 6, scrollValue_ 0
        /// and value 7, scrollValue_ becomes 7 - 5 = 2 and rows 2 to 7 are shown.
        /// </summary>
        public void ScrollUpdate(int num, int showMax, int value)
        {
            if (num > 0)
            {
                if (value >= (this.scrollValue_ + showMax))
                {
                    this.scrollValue_ = value - (showMax - 1);
                }
                if (value < this.scrollValue_)
                {
                    this.scrollValue_ = value;
                }
                // Pulls the window back when the list is shorter than its end. With num 8, showMax
                // 6 and scrollValue_ 4, the loop stops at 2; with num smaller than showMax it ends
                // at 0.
                while ((this.scrollValue_ > 0) && (num < (this.scrollValue_ + showMax)))
                {
                    this.scrollValue_--;
                }
            }
        }

        /// <summary>
        /// A scroll bar over the list of select_ (value type 0x20000), not widened.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax)
        {
            DrawScroll(g, wnd, num, showMax, 0, 0x20000);
        }

        /// <summary>
        /// Registers a touch strip 3 pixels wide just right of wnd[7], spanning wnd[6] to wnd[8].
        /// Its value code is 0x40000, which SetTouchValue writes into scrollValue_, and num,
        /// showMax and selectValueType go along as arguments. TYPE_GROUPINFO forms lengthen the
        /// strip by 30 at the top of the list, or by 15 and move it up 15 once scrolled.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
        {
            int offsetY = 0;
            int extraHeight = 0;
            if ((this.type_ == TYPE_GROUPINFO) && (this.scrollValue_ == 0))
            {
                offsetY = 0;
                extraHeight = 30;
            }
            else if (this.type_ == TYPE_GROUPINFO)
            {
                offsetY = -15;
                extraHeight = 15;
            }
            // With wnd[6] 20, wnd[8] 120 and expand 0, the strip runs from y 21 and is 98 pixels
            // tall, before the group-info adjustment.
            GameView.AddTouch(g, 0xc, wnd[7] + 2, (wnd[6] + 1) + offsetY, 3, ((wnd[8] - wnd[6]) - 2) + expand + extraHeight, 0x40000, TouchOption.Create().Arg(new int[] { num, showMax, selectValueType }));
        }

        /// <summary>
        /// Same touch strip as the overload above, without the TYPE_GROUPINFO offset or extra
        /// height.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int value, int selectValueType)
        {
            GameView.AddTouch(g, 0xc, wnd[7] + 2, wnd[6] + 1, 3, ((wnd[8] - wnd[6]) - 2) + expand, 0x40000, TouchOption.Create().Arg(new int[] { num, showMax, selectValueType }));
        }

        /// <summary>
        /// The horizontal bar spans from wnd[9] + 3 to wnd[7] - 3 and is positioned with
        /// scrollValue_ against the last index, num - 1.
        /// </summary>
        private void DrawHorizontalScroll(Graphics g, int[] wnd, int y, int num, int showMax)
        {
            this.apdat_.DrawHorizontallScroll(g, wnd[9] + 3, y, ((wnd[7] - 3) - (wnd[9] + 3)), 3, this.scrollValue_, num - 1, showMax);
        }

        /// <summary>
        /// Appends one {menuId, state} row by allocating an array one longer and copying the old
        /// rows, so each add costs time in proportion to the current length. A null menus_ starts
        /// as empty. A state of 0 makes DrawMenu grey the row out.
        /// </summary>
        private void AddMenu(int menuId, int state)
        {
            if (this.menus_ == null)
            {
                this.menus_ = new int[0][];
            }
            int[][] destinationArray = new int[this.menus_.Length + 1][];
            if (this.menus_.Length > 0)
            {
                java.lang.JSystem.Arraycopy(this.menus_, 0, destinationArray, 0, this.menus_.Length);
            }
            destinationArray[destinationArray.Length - 1] = new int[] { menuId, state };
            this.menus_ = destinationArray;
        }

        private UnityEngine.Rect DrawMenu(Graphics g, int type)
        {
            return this.DrawMenu(g, type, true);
        }

        /// <summary>
        /// Draws the popup menu at the spot GetMenuRect picks, with 28-pixel rows and a height of
        /// 28 × rows + 3. The frame and row sprites grow with frame_ (0 to 3, counted in thirds),
        /// which FrameMenu advances. Each row registers a touch of 0x20000 | i, which SetTouchValue
        /// turns into select_.
        /// </summary>
        private UnityEngine.Rect DrawMenu(Graphics g, int type, bool cursor)
        {
            int rowHeight = 0x1c;
            UnityEngine.Rect rect = this.GetMenuRect(g, type);
            int height = (rowHeight * this.menus_.Length) + 3;
            // Width is looked up by type, so type must be 0, 1 or 2.
            int[] widths = new int[] { TYPE_DUMMY2, TYPE_COMPOSE_EXECUTE, TYPE_RESEARCH_GROUP };
            int width = widths[type];
            int x = (int) rect.x;
            int y = (int) rect.y;
            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            // Scaling by frame_ / 3 gives one third of the width at frame_ 1 and the full width at
            // frame_ 3.
            g.DrawRect((float) x, (float) y, (float) (((width * this.frame_) / 3) + 0), (float) (((height * this.frame_) / 3) + 0));
            g.SetColor(Graphics.GetColorOfRGB(174, 175, 177));
            g.DrawRect((float) x, (float) y, (float) (((width - 1) * this.frame_) / 3), (float) (((height - 1) * this.frame_) / 3));
            g.SetColor(Graphics.GetColorOfRGB(77, 84, 85));
            g.DrawRect((float) x, (float) y, (float) (((width - 1) * this.frame_) / 3), (float) (0 + 0));
            for (int i = 0; i < this.menus_.Length; i++)
            {
                int[] menu = this.menus_[i];
                // Row sprite scale runs 0, 333, 666 and 1000 as frame_ goes from 0 to 3.
                int scale = (0x3e8 * this.frame_) / 3;
                // Each menu type has two sprite states, and the selected row uses the odd one.
                int state = type * 2;
                if (i == this.select_)
                {
                    state++;
                }
                this.apdat_.DrawSeb(g, (float) (x + 1), (float) ((y + 1) + (rowHeight * i)), this.apdat_.resCom_.seb[12], this.apdat_.resCom_.img, state, scale, scale);
                int left = x + 10;
                if (type == 0)
                {
                    left += 10;
                }
                int top = (y + 5) + (rowHeight * i);
                int textX = left;
                int textY = top + 5;
                // Forms of type 2 draw an icon chosen by menu id, with later matches overriding
                // earlier ones; an id not listed keeps icon 0. Their text is centred to the right
                // of the icon.
                if (this.type_ == 2)
                {
                    int icon = 0;
                    int menuId = menu[0];
                    if (menuId == 10)
                    {
                        icon = 3;
                    }
                    if (menuId == 13)
                    {
                        icon = 4;
                    }
                    if (menuId == 0)
                    {
                        icon = 5;
                    }
                    if (menuId == 0x10)
                    {
                        icon = 0;
                    }
                    if (menuId == 0x1a)
                    {
                        icon = 0x15;
                    }
                    if (menuId == 0x11)
                    {
                        icon = 2;
                    }
                    if (menuId == 10)
                    {
                        icon = 3;
                    }
                    if (menuId == 0x19)
                    {
                        icon = 0x15;
                    }
                    if (menuId == 0x12)
                    {
                        icon = 1;
                    }
                    if (menuId == 11)
                    {
                        icon = 4;
                    }
                    int[] sprite = this.apdat_.resCom_.seb[8].GetSprite(icon, 0);
                    // The icon height is fixed at MENU_ICON_SIZE and its width is scaled by the
                    // sprite's width over its height, so its proportions are kept.
                    this.apdat_.DrawSebScale(g, (float) ((left - 0x10) - 1), (float) (top - 1), this.apdat_.resCom_.seb[8], icon, (sprite[4] * MENU_ICON_SIZE) / sprite[5], MENU_ICON_SIZE);
                    textX = (x + (width / 2)) + 11;
                    // Type 2 rows register touch id 8 and other rows id 9. Both carry the row
                    // index in the low bits.
                    GameView.AddTouch(g, 8, x, y + (rowHeight * i), width, (rowHeight + 1) + 1, 0x20000 | i);
                }
                else
                {
                    if (this.type_ == 0x11)
                    {
                        textX = left - 4;
                    }
                    else
                    {
                        textX = left;
                    }
                    GameView.AddTouch(g, 9, x, y + (rowHeight * i), width, (rowHeight + 1) + 1, 0x20000 | i);
                }
                // The selected row's text is raised one pixel.
                if (i == this.select_)
                {
                    textY--;
                }
                // A state of 0 greys the text whether or not the row is selected. Enabled rows are
                // white when selected and black otherwise.
                if (menu[1] == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                }
                else if (i != this.select_)
                {
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
                }
                if (this.type_ == 2)
                {
                    int textWidth = TYPE_TRAINING;
                    g.DrawText(MENU_STR[menu[0]], (float) (textX - (textWidth / 2)), (float) textY, (float) textWidth, 2);
                }
                else
                {
                    g.DrawText(MENU_STR[menu[0]], (float) textX, (float) textY, (float) ((((x + width) - 4) - textX) + 0), 0);
                }
                bool isNew = CheckNewMenu(menu[0]);
                if (isNew)
                {
                    this.apdat_.resCom_.DrawSeb(g, (float) (left - 20), (float) (top - 3), 0x10);
                }
                // The guide marker shifts one pixel back and forth, toggling every 10 counts of
                // loopCounter_. It is drawn only when cursor is set and this form is on top.
                if (this.CheckConnectMenuGuide(menu[0]) && (cursor && this.apdat_.IsTopForm(this)))
                {
                    this.apdat_.resCom_.DrawSeb(g, (float) (((x + width) - 5) - ((this.loopCounter_ / 10) % 2)), (float) (top + 7), TYPE_MEC_TRAINING_PLAN, 3);
                }
                if ((i == this.select_) && (cursor && this.apdat_.IsTopForm(this)))
                {
                    int offset = 0;
                    if (type == 2)
                    {
                        offset = 3;
                    }
                    // The cursor goes to the right of the menu when x is below TYPE_PARTS_INFO and
                    // to its left otherwise.
                    if (x < TYPE_PARTS_INFO)
                    {
                        this.apdat_.resCom_.seb[0].Draw(g, (float) ((((x + 1) + width) + 1) + offset), (float) ((((y + 5) + (rowHeight * i)) + 8) + 0), this.apdat_.resCom_.img, -1);
                    }
                    else
                    {
                        this.apdat_.resCom_.seb[1].Draw(g, (float) (x - 2), (float) ((((y + 5) + (rowHeight * i)) + 8) + 0), this.apdat_.resCom_.img, -1);
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// Places the menu at the graphics origin and shifts it left or up only when it would
        /// extend past the game area. For example, with origin x 300, width 100 and game width 360,
        /// x becomes 360 - 100 - 300 = -40.
        /// </summary>
        private UnityEngine.Rect GetMenuRect(Graphics g, int type)
        {
            int rowHeight = 0x1c;
            int height = (rowHeight * this.menus_.Length) + 3;
            int[] widths = new int[] { TYPE_DUMMY2, TYPE_COMPOSE_EXECUTE, TYPE_RESEARCH_GROUP };
            int width = widths[type];
            int x = 0;
            int y = 0;
            int gameWidth = this.view_.GetGameWidth();
            int gameHeight = this.view_.GetGameHeight();
            if ((g.GetOriginX() + width) > gameWidth)
            {
                x = (gameWidth - width) - g.GetOriginX();
            }
            if ((g.GetOriginY() + height) > gameHeight)
            {
                y = (gameHeight - height) - g.GetOriginY();
            }
            return new UnityEngine.Rect((float) x, (float) y, (float) width, (float) height);
        }

        private int[] FrameMenu()
        {
            return this.FrameMenu(-1);
        }

        /// <summary>
        /// Per-frame input for a popup menu. It grows frame_ up to 3, redraws every form, wraps
        /// select_ on two repeating keys and returns the chosen row on confirm. Back closes an open
        /// popupPanel_ first; otherwise it stores backResult in result_ and pops. In both cases,
        /// and when nothing is pressed, it returns null.
        /// </summary>
        private int[] FrameMenu(int backResult)
        {
            this.frame_++;
            if (this.frame_ > 3)
            {
                this.frame_ = 3;
            }
            this.formMan_.DrawAllForms();
            if (this.canvas_.CheckKeyRepeat(0x20000))
            {
                this.select_ = ((this.select_ + this.menus_.Length) - 1) % this.menus_.Length;
            }
            if (this.canvas_.CheckKeyRepeat(0x80000))
            {
                this.select_ = (this.select_ + 1) % this.menus_.Length;
            }
            bool flag = false;
            // When this form has type 2, or sits directly above a SubForm with id 5 and type 2,
            // keys 0x40000 and 0x10000 also act as confirm and back.
            if (this.type_ == 2)
            {
                flag = true;
            }
            else
            {
                int formIndex = this.formMan_.GetFormIndex(this);
                if (formIndex > 0)
                {
                    FormBase form = this.formMan_.GetForm(formIndex - 1);
                    if ((form.GetId() == 5) && (((SubForm) form).type_ == 2))
                    {
                        flag = true;
                    }
                }
            }
            if (this.canvas_.CheckKeyPulse(0x100000) || (flag && this.canvas_.CheckKeyPulse(0x40000)))
            {
                // frame_ is forced to 3 and all forms are redrawn, so the menu appears at full
                // size on the frame a row is chosen.
                this.frame_ = 3;
                this.formMan_.DrawAllForms();
                // The {menuId, state} row is returned even when its state is 0. This method does
                // not check the state.
                return this.menus_[this.select_];
            }
            if (this.apdat_.IsPushSoftLabel(3) || (flag && this.canvas_.CheckKeyPulse(0x10000)))
            {
                if (this.apdat_.frmGame_.popupPanel_.IsOpen())
                {
                    this.apdat_.frmGame_.popupPanel_.Close(false);
                    return null;
                }
                this.result_ = backResult;
                this.Pop();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Keeps resources for one event at a time. If eventIds_[index] is already loaded, nothing
        /// changes. Otherwise every loaded entry is disposed and cleared, the new one is loaded,
        /// frame_ and eventAnim_ are reset, and type-8 forms pick a jingle_ for event ids 0 and 1.
        /// </summary>
        private void SetEvent(int index)
        {
            int eventId = this.eventIds_[index];
            if (this.resEvents_[eventId] == null)
            {
                for (int i = 0; i < this.resEvents_.Length; i++)
                {
                    if (this.resEvents_[i] != null)
                    {
                        this.resEvents_[i].Dispose();
                    }
                    this.resEvents_[i] = null;
                }
                // File names are built from the id, so id 2 loads "img2.inf" and "seb2.inf".
                this.resEvents_[eventId] = new ResourceManager("img" + eventId + ".inf", "seb" + eventId + ".inf", null, null, null, null, null);
                this.resEvents_[eventId].Load(RecordStore.ReadRecord(1, 3), 3);
                this.frame_ = 0;
                if (this.eventAnim_ != null)
                {
                    for (int j = 0; j < this.eventAnim_.Length; j++)
                    {
                        this.eventAnim_[j] = 0;
                    }
                }
                if (this.type_ == 8)
                {
                    if (eventId == 0)
                    {
                        this.jingle_ = 5;
                    }
                    if (eventId == 1)
                    {
                        this.jingle_ = 6;
                    }
                }
            }
        }

        /// <summary>
        /// Draws value with a highlight. The box is 6 pixels per digit plus 2, so fig 3 gives 20.
        /// Outside input mode, an active field fills the whole box. In input mode only the cell of
        /// digit inputFig_, counted from right, is filled, and four frame sprites are drawn around
        /// it when this form is on top.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int color, int fig)
        {
            g.SetColor(AppData.COLOR_SELECT_BG);
            int width = (6 * fig) + 2;
            if (active)
            {
                if (!inputMode)
                {
                    g.FillRect((float) ((right - width) - 1), (float) (top - 1), (float) (width + 2), 14f);
                }
                else
                {
                    g.SetColor(AppData.COLOR_SELECT_BG);
                    // The cell x is right - 6 - inputFig_ × 6 - 1. With right 100 and inputFig_ 2
                    // it is 81.
                    g.FillRect((float) (((right - 6) - (this.inputFig_ * 6)) - 1), (float) top, 6f, 12f);
                    if (this.apdat_.IsTopForm(this))
                    {
                        this.apdat_.resCom_.seb[11].DrawFrame(g, (float) (((right - (width + 10)) + 5) + 0), (float) (((top + 4) - 1) + 0), this.apdat_.resCom_.img, 0, -1);
                        this.apdat_.resCom_.seb[11].DrawFrame(g, (float) ((right + 1) + 0), (float) (((top + 4) - 1) + 0), this.apdat_.resCom_.img, 1, -1);
                        this.apdat_.resCom_.seb[11].DrawFrame(g, (float) (((right - 7) - (this.inputFig_ * 6)) + 0), (float) (((top - 4) - 1) + 0), this.apdat_.resCom_.img, 2, -1);
                        this.apdat_.resCom_.seb[11].DrawFrame(g, (float) (((right - 7) - (this.inputFig_ * 6)) + 0), (float) (((((top + 12) + 3) - 1) + 0) + 0), this.apdat_.resCom_.img, 3, -1);
                    }
                }
            }
            g.SetColor(color);
            g.DrawString(java.lang.JString.ValueOf(value), (float) right, (float) top, 4);
        }

        /// <summary>
        /// True when column 3 of this type's configData_ row equals 1.
        /// </summary>
        public bool IsMenu()
        {
            return (configData_[this.type_][3] == 1);
        }

        /// <summary>
        /// Header sits 16 pixels above the box top; GetBoxFooterY places the footer 4 pixels below
        /// the bottom.
        /// </summary>
        public static int GetBoxHeaderY(int boxTop)
        {
            return (boxTop - 0x10);
        }

        public static int GetBoxFooterY(int boxBottom)
        {
            return (boxBottom + 4);
        }

        /// <summary>
        /// Only TYPE_LOTTERY forms answer true.
        /// </summary>
        public override bool CheckMainWindow()
        {
            if (this.type_ == TYPE_LOTTERY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from configData_ columns 0 and 1 as indices into AppData.softLabels_, overrides
        /// them by form type, mode_, page_ or selection, and then applies both labels. Setting an
        /// index to 0 picks softLabels_[0].
        /// </summary>
        public void SetSoftLabel()
        {
            int left = configData_[this.type_][0];
            int right = configData_[this.type_][1];
            if (this.type_ == TYPE_TRAINING)
            {
                if (this.mode_ != 0)
                {
                    left = 0;
                    right = 0;
                }
                else
                {
                    left = 0x20;
                }
            }
            else if (this.type_ == 0x40)
            {
                if (this.page_ == 4)
                {
                    right = 0;
                }
            }
            else if (this.type_ == TYPE_LOTTERY)
            {
                // Lottery keeps its right label only in modes 1 to 4. A non-zero thState_ sets
                // both indices to 0 whatever the mode.
                if (((this.mode_ != 1) && (this.mode_ != 2)) && ((this.mode_ != 3) && (this.mode_ != 4)))
                {
                    right = 0;
                }
                if (this.thState_ != 0)
                {
                    left = right = 0;
                }
            }
            else if (this.type_ == 30)
            {
                if (this.mode_ == 0)
                {
                    left = 0x1a;
                }
            }
            else if (this.type_ == TYPE_LOGIN_NEWS)
            {
                if (this.mode_ == 0)
                {
                    right = 0;
                }
            }
            else if (this.type_ == TYPE_MATCHRACE_LOG)
            {
                if (this.page_ == 0)
                {
                    left = 30;
                }
                if (this.page_ == 1)
                {
                    left = 0x1f;
                }
            }
            else if (this.type_ == TYPE_BUILD)
            {
                bool canBuild = false;
                // Build keeps its left label only when the selected entry exists, its first field
                // is non-negative and its chip model id is not 0xde.
                if ((this.buildList_ != null) && (this.select_ < this.buildList_[this.buildCategory_].Length))
                {
                    int[] buildType = this.buildList_[this.buildCategory_][this.select_];
                    if (buildType[0] >= 0)
                    {
                        ChipModel model = this.apdat_.chipModels_[buildType[1]];
                        if (model.id_ != 0xde)
                        {
                            canBuild = true;
                        }
                    }
                }
                if (!canBuild)
                {
                    left = 0;
                }
            }
            else
            {
                if (((this.type_ == TYPE_USE_TOOL_CHARA) || (this.type_ == TYPE_USE_CHARA_TOOL)) && (this.mode_ != 0))
                {
                    right = 0;
                }
                else if (this.type_ == TYPE_USE_TOOL)
                {
                    if (this.mode_ != 0)
                    {
                        right = 0;
                    }
                }
                else if ((this.type_ == TYPE_MEMBER) || (this.type_ == TYPE_DESIGNER_SELECT) || (this.type_ == 0x65) || (this.type_ == 0x67))
                {
                    // Every stock entry is scanned. The left label becomes 0x21 when any item has
                    // useType_ 0, or has useType_ 2 while the character on this page has flag 4.
                    for (int i = 0; i < this.apdat_.store_.stock_.Count; i++)
                    {
                        DataPack pack = this.apdat_.store_.stock_[i];
                        bool usable = false;
                        if (pack.type_ == 4)
                        {
                            ItemData item = pack.Get<ItemData>();
                            if (item.useType_ == 0)
                            {
                                usable = true;
                            }
                            if (item.useType_ == 2)
                            {
                                Character chara = this.apdat_.characters_[this.list1_[this.page_]];
                                if (chara.Check(4L))
                                {
                                    usable = true;
                                }
                            }
                        }
                        if (usable)
                        {
                            left = 0x21;
                        }
                    }
                }
                else if ((this.type_ == TYPE_STORE) || (this.type_ == TYPE_GARBAGE) || (this.type_ == TYPE_EVOLUTION_SELECT))
                {
                    // The page is checked for entries first, so an empty page never indexes
                    // select_. Left becomes 30 only when the selected entry is of type 1.
                    if ((this.page_ < this.dataTable_.Count) && (this.dataTable_[this.page_].List.Count > 0))
                    {
                        DataPack selected = this.dataTable_[this.page_].List[this.select_];
                        if ((selected != null) && (selected.type_ == 1))
                        {
                            left = 30;
                        }
                    }
                }
                else if (this.type_ == TYPE_BUILD_INFO)
                {
                    if (this.building_ != null)
                    {
                        left = 0x24;
                    }
                }
                else if ((this.type_ == TYPE_GARAGE_LIST) && ((this.page_ == 0) && ((this.list1_.Length > 0) && (this.list1_[this.select_] != -1))))
                {
                    left = TYPE_TRAINING;
                }
            }
            base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
        }

        /// <summary>
        /// Each argument of -1 becomes a null label; any other value is looked up in
        /// AppData.softLabels_.
        /// </summary>
        public void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1)
        {
            string str = (left == -1) ? null : AppData.softLabels_[left];
            string str2 = (right == -1) ? null : AppData.softLabels_[right];
            string str3 = (soft3 == -1) ? null : AppData.softLabels_[soft3];
            string str4 = (soft4 == -1) ? null : AppData.softLabels_[soft4];
            base.SetSoftLabel(str, str2, str3, str4);
        }

        /// <summary>
        /// Divides left to right into max segments and fills the first count of them. When actibe
        /// is true, the segment at index count is also highlighted. Each segment is stretched from
        /// one sprite by drawing its left half and its right half, then repeating the middle column
        /// of pixels to fill the gap.
        /// </summary>
        public void DrawTuneGauge(Graphics g, int left, int right, int y, int count, int max, bool actibe)
        {
            if (max > 0)
            {
                Seb seb = this.apdat_.resGame_.seb[0x17];
                for (int i = 0; i < max; i++)
                {
                    int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(left, right, 1, i, max, true);
                    if (i == (max - 1))
                    {
                        // The last segment is forced to end exactly at right, so rounding in the
                        // division cannot leave a gap.
                        evenlyDivisionArea[1] = right;
                    }
                    int width = (evenlyDivisionArea[1] - evenlyDivisionArea[0]) + 1;
                    int index = 0;
                    if (i < count)
                    {
                        index = 1;
                    }
                    if (actibe && ((index == 0) && (i == count)))
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0xff, 128, 0));
                        g.FillRect((float) (evenlyDivisionArea[0] - 1), (float) (y - 1), (float) width, 12f);
                    }
                    int[] sprite = seb.GetSprite(index, 0);
                    Image image = this.apdat_.resGame_.img[sprite[1]];
                    int leftWidth = sprite[4] / 2;
                    int rightWidth = sprite[4] / 2;
                    int rest = width - ((leftWidth + rightWidth) + 0);
                    // Narrow segments shrink the halves alternately. With a 10-pixel sprite and
                    // width 7, the halves 5 and 5 become 4 and 4, then 3 and 4, which add up to 7
                    // with rest 0.
                    while (rest < 0)
                    {
                        leftWidth--;
                        rest++;
                        if (rest < 0)
                        {
                            rightWidth--;
                            rest++;
                        }
                    }
                    g.DrawImage(image, (float) (evenlyDivisionArea[0] + 0), (float) y, sprite[2], sprite[3], leftWidth, sprite[5]);
                    // The right half's source starts rightWidth pixels before the sprite's right
                    // edge, so the edge pixels are kept.
                    g.DrawImage(image, (float) ((evenlyDivisionArea[1] - rightWidth) + 0), (float) y, sprite[2] + (sprite[4] - rightWidth), sprite[3], rightWidth, sprite[5]);
                    for (int k = 0; k < rest; k++)
                    {
                        // The gap is filled one pixel at a time from the sprite column just after
                        // the left half.
                        g.DrawImage(image, (float) (((evenlyDivisionArea[0] + leftWidth) + 0) + k), (float) y, (sprite[2] + leftWidth) + 0, sprite[3], 1, sprite[5]);
                    }
                    if (actibe && ((index == 0) && (i == count)))
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0xff, 128, 0));
                        g.DrawRect((float) ((evenlyDivisionArea[0] - 1) + 0), (float) ((y - 1) + 0), (float) ((width - 1) + 0), 11f);
                    }
                }
            }
        }

        /// <summary>
        /// Hires chara into group. It records the id in save_.ints[8] and charges a positive
        /// contract cost, reporting kind 2 or 3 depending on flag 4. It then runs employScript_ or
        /// a fallback event, and finally adds chara to the group, rebuilds the room objects and
        /// updates the average level.
        /// </summary>
        public void Employ(int group, Character chara)
        {
            this.apdat_.save_.ints[8] = chara.id_;
            if (chara.GetContractCost() > 0)
            {
                this.apdat_.SubMoney((long) chara.GetContractCost(), true);
                if (chara.Check(4L))
                {
                    this.apdat_.AddReport(1, 2, chara.GetContractCost());
                }
                else
                {
                    this.apdat_.AddReport(1, 3, chara.GetContractCost());
                }
            }
            if (chara.employScript_.Length > 0)
            {
                this.apdat_.ExecuteScript(chara.employScript_, true, null, null, 0);
            }
            else if (chara.Check(8L))
            {
                // With flag 8, costs up to 300, up to 600 and above pick three events; for
                // example, a cost of 500 picks TYPE_ACTIVITY. Without flag 8, a negative cost,
                // costs up to 1200 (0x4b0), up to 2500 (0x9c4) and above pick the other events.
                if (chara.GetContractCost() <= 300)
                {
                    this.apdat_.ExecEvent(TYPE_MAIL, null, null);
                }
                else if (chara.GetContractCost() <= 600)
                {
                    this.apdat_.ExecEvent(TYPE_ACTIVITY, null, null);
                }
                else
                {
                    this.apdat_.ExecEvent(TYPE_CONECTERROR, null, null);
                }
            }
            else if (chara.GetContractCost() < 0)
            {
                this.apdat_.ExecEvent(TYPE_COLLABO_SHOP, null, null);
            }
            else if (chara.GetContractCost() <= 0x4b0)
            {
                this.apdat_.ExecEvent(TYPE_CAREER_CHANGE, null, null);
            }
            else if (chara.GetContractCost() <= 0x9c4)
            {
                this.apdat_.ExecEvent(TYPE_CAREER_EXEC, null, null);
            }
            else
            {
                this.apdat_.ExecEvent(TYPE_END, null, null);
            }
            this.apdat_.groups_[group].Emproy(chara);
            this.apdat_.ResetRoomObjects(group);
            this.apdat_.UpdateAvgLevel();
        }

        /// <summary>
        /// Does nothing when chara has no group (-1). Otherwise chara is removed from the group
        /// before layoffScript_ or the fallback event runs, and its id is written to the same save
        /// slot Employ uses.
        /// </summary>
        public void Layoff(Character chara)
        {
            int group = chara.GetGroup();
            if (group != -1)
            {
                this.apdat_.groups_[group].Layoff(chara);
                this.apdat_.save_.ints[8] = chara.id_;
                if (chara.layoffScript_.Length > 0)
                {
                    this.apdat_.ExecuteScript(chara.layoffScript_, true, null, null, 0);
                }
                else
                {
                    this.apdat_.ExecEvent(TYPE_LICENSE, null, null);
                }
                this.apdat_.ResetRoomObjects(group);
            }
        }

        /// <summary>
        /// Drops the low 16 bits of type before dispatch, so a code such as 0x20000 | i from
        /// DrawMenu matches case 0x20000. value is then written to the field that code names.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            type = (int) (((long) type) & 0xffff0000L);
            switch (type)
            {
                case 0x20000:
                {
                    this.select_ = value;
                    if ((this.type_ == TYPE_MEMBERLIST) || (this.type_ == TYPE_OFFERLIST) || (this.type_ == TYPE_ASSIGN_CHANGE))
                    {
                        // In member lists whose first entry is -10 or less, index 0 cannot be
                        // selected. The selection moves to 1, and scrolling is reset to 0 when it
                        // lands there, so the first row stays in view.
                        if ((1 < this.list1_.Length) && (this.list1_[0] <= -10) && (this.select_ == 0))
                        {
                            this.select_ = 1;
                            this.ScrollUpdate(this.list1_.Length, 7);
                            if ((this.scrollValue_ == 1) && (this.select_ == 1))
                            {
                                this.scrollValue_ = 0;
                            }
                        }
                    }
                    return;
                }
                case 0x50000:
                    {
                        this.buildCategory_ = value;
                        this.scrollValue_ = 0;
                        // A new category restarts scrolling at the top and keeps only the parity
                        // of select_, so select_ 3 becomes 1.
                        this.select_ = this.select_ % 2;
                        return;
                    }
                case 0x40000:
                    this.scrollValue_ = value;
                    return;

                case 0xc0000:
                    if ((this.type_ == 20) || (this.type_ == TYPE_RACE_READY_RETRY) || (this.type_ == 0x6f))
                    {
                        // For these types, value packs two bytes: 0x0305 gives list1_[0] = 3 and
                        // list1_[1] = 5.
                        this.list1_[0] = (value & 0xff00) >> 8;
                        this.list1_[1] = value & 0xff;
                        return;
                    }
                    this.list1_[0] = value;
                    break;
                case 0xd0000:
                    this.list1_[1] = value;
                    break;
                case 0xe0000:
                    this.value3_ = value;
                    break;
                case 0xf0000:
                    {
                        // The high byte is the index and the low byte the value, so 0x0207 sets
                        // list1_[2] = 7.
                        int index = (value & 0xff00) >> 8;
                        int item = value & 0xff;
                        this.list1_[index] = item;
                        break;
                    }
                case 0x110000:
                    this.list3_[this.page_] = value;
                    if (this.type_ == 0x22)
                    {
                        // Type 0x22 runs the stored row through ScrollControl with 6 visible rows,
                        // so key repeats and scrollValue_ also apply to it.
                        this.list3_[this.page_] = this.ScrollControl(this.qlist1_[this.page_].Length, 6, this.list3_[this.page_]);
                    }
                    break;

                case 0x150000:
                    this.select2_ = value;
                    break;

                case 0x1b0000:
                    this.select3_ = value;
                    break;

                case 0x160000:
                    this.focus_ = value;
                    break;

                case 0x1a0000:
                    // value1_ is kept inside the range given by list1_[0] and list1_[1].
                    this.value1_ = AppData.Clamp(value, this.list1_[0], this.list1_[1]);
                    break;

                case 0x1c0000:
                    this.page_ = value;
                    break;

                case 0x1d0000:
                    {
                        // value is cut to a short and split into two sbytes, which go into
                        // selects_[0] and selects_[1].
                        sbyte[] bytes = BitUtil.Split((short) value);
                        this.selects_[0] = bytes[0];
                        this.selects_[1] = bytes[1];
                        break;
                    }
                default:
                    // Codes not handled here go to the base form.
                    base.SetTouchValue(type, value);
                    break;
            }
        }
    }
}
