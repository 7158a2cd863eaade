/*
 * Per-frame update handlers for a set of SubForm screens: owner skill use, model car and evolution
 * screens, item use, building and hint lists, car colour and tuning, race results and logs, login
 * news and bonus, licences and the race entry list. Each handler returns true to keep the form
 * running, or returns the result of Push or Pop to open a child form or close this one. Several
 * handlers push a child SubForm into dialog_ and read its result_ on a later update, then set
 * dialog_ to null so the result is acted on once. Paging and selection use the wrap-around form (i
 * ± 1 + n) % n, so n must be non-zero. The key masks 1048576 and 0x100000 are the same value.
 */
using java.lang;
using System;
using System.Collections.Generic;

using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.graph;

using main;
using data;
using form;
using system;
using game;
using game.map;
using game.multiplay;

namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// The dialog_ branch acts only when a returned dialog reports result 0; it then pushes the
        /// owner skill form with the career skill and pops this form. Any other result just clears
        /// dialog_. On the 1048576 key with select_ 0, the skill must pass its checks before the
        /// gauge prompt is pushed: the gauge must be above zero, and some skill ids need a target
        /// to exist.
        /// </summary>
        private bool TYPE_OWNER_INFO_Update() {
            if (dialog_ != null) {
                if (dialog_.result_ == 0)
                {
                    SubForm form = new SubForm(TYPE_OWNER_SKILL);
                    form.skill_ = apdat_.owner_.GetCareer().GetSKill();
                    Push(form);
                    dialog_ = null;
                    return Pop();
                }

                dialog_ = null;
            }
            // The skill gauge is refreshed on every update, before any input is read, so the
            // checks below see the current level.
            owner_.UpdateSkillGague();

            if (this.canvas_.CheckKeyPulse(1048576))
            {
                if (this.select_ == 0)
                {
                    CareerData cData = apdat_.owner_.GetCareer();
                    int skill_id = cData.GetSKill().id_;
                    int skillGague = apdat_.owner_.GetSkillLevel();
                    if (skillGague <= 0)
                    {
                        return Push(MyFormBase.LT("ゲージが溜まってない為、\n特技は使用出来ません"));
                    }
                    // Skill ids 0 and 4 need at least one member. A non-null group adds 1 if
                    // driver_ is not -1, plus its mechanic count. For example, one group with a
                    // driver and 2 mechanics plus one empty group gives 3.
                    if (skill_id == 0 || skill_id == 4) {
                        int num3 = 0;
                        foreach (Group group in apdat_.groups_) {
                            if (group == null) {
                                continue;
                            }
                            if (group.driver_ != -1) {
                                num3++;
                            }
                            num3 += group.mechanic_.Size();
                        }
                        if (num3 <= 0) {
                            return Push(MyFormBase.LT("メンバーがいません"));
                        }
                    }
                    // Skill id 3 counts only groups whose driver_ is not -1, so mechanics alone do
                    // not allow it.
                    if (skill_id == 3)
                    {
                        int num4 = 0;
                        foreach (Group group2 in apdat_.groups_) {
                            if (group2 == null) {
                                continue;
                            }
                            if (group2.driver_ != -1) {
                                num4++;
                            }
                        }
                        if (num4 <= 0) {
                            return Push(MyFormBase.LT("ドライバーがいません"));
                        }
                    }
                    // Skill id 6 needs a garage car whose state_ is neither 5 nor 1. Null garage
                    // slots are skipped.
                    if (skill_id == 6)
                    {
                        int num5 = 0;
                        foreach (Car car in apdat_.garage_) {
                            if (car == null) {
                                continue;
                            }
                            if (car.state_ != 5 && car.state_ != 1) {
                                num5++;
                            }
                        }
                        if (num5 <= 0) {
                            return Push(MyFormBase.LT("修理可能な車がありません"));
                        }
                    }
                    // The gauge count and the skill name go to LT as one tab-joined argument
                    // string, with BUTTONSTR_HAI_IIE as the button text. The dialog_ branch at the
                    // top reads the result on a later update.
                    Push(MyFormBase.LT("ゲージを<0>本消費し、\n特技を使用します", (skillGague + "\t" + cData.GetSKill().name_)), MyFormBase.LT(BUTTONSTR_HAI_IIE));
                }
                else
                {
                    // Any selection other than 0 replaces this form with whatever form FriendData
                    // currently reports.
                    Push(system.friend.ui.FriendData.GetInstance().GetCurrentForm());
                    return Pop();
                }
            }
            else
            {
                // These keys and soft labels are tested in order, and only the first match acts.
                // The 0x4000000 key leads to the career change form. If item 316 has no stock, it
                // opens the treasure shop for that item instead.
                if (this.canvas_.CheckKeyPulse(33554432))
                {
                    return Push(new SubForm(TYPE_FRIENDAUB_EDIT));
                }
                else if (this.canvas_.CheckKeyPulse(0x4000000))
                {
                    if (apdat_.itemData_[316].GetStock() <= 0)
                    {
                        SubForm form = new SubForm(TYPE_TREASURE_SHOP);
                        form.itemData_ = apdat_.itemData_[316];
                        Push(form);
                        return Pop();
                    }
                    Push(new SubForm(TYPE_CAREER_CHANGE));
                    return Pop();
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
                else if (apdat_.IsPushSoftLabel(TYPE_TUNE_MACHINE))
                {
                    // Soft label TYPE_TUNE_MACHINE pushes form type 22 and pops this one.
                    Push(new SubForm(22));
                    return Pop();
                }
            }
            return true;
        }
#region form.SubForm
        /// <summary>
        /// page_ wraps over list1_. With a length of 3, stepping back from 0 gives (0 - 1 + 3) % 3
        /// = 2.
        /// </summary>
        private bool TYPE_MODELCAR_INFO_Update()
        {
            if (this.canvas_.CheckKeyRepeat(0x10000))
            {
                this.page_ = ((this.page_ - 1) + this.list1_.Length) % this.list1_.Length;
            }
            else if (this.canvas_.CheckKeyRepeat(0x40000))
            {
                this.page_ = ((this.page_ + 1) + this.list1_.Length) % this.list1_.Length;
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// frame_ is raised before any test, so the first update sees frame 1. The grade change,
        /// the sound 7 and the other effects each sit on an exact frame value, so each fires once
        /// per form. After frame TYPE_GIFT the form switches to mode 1 and the 1048576 key
        /// autosaves, then pops.
        /// </summary>
        private bool TYPE_EVOLUTION_Update()
        {
            frame_++;
            if (this.frame_ == TYPE_ENTRY_MENU) {
                // data_.type_ chooses what is evolved: 3 is a Car, 1 is Parts and 9 is a CarKit.
                // Each gets grade + 1 and a level scaled by TYPE_GIFT / 100 in integer arithmetic,
                // passed through ClampMin with 1. Car and CarKit also take a new evolution name
                // built from the new grade.
                if (this.data_.type_ == 3)
                {
                    Car car = data_.Get<Car>();
                    car.SetGrade(car.grade_ + 1);
                    car.SetLevel(AppData.ClampMin((car.level_ * TYPE_GIFT) / 100, 1));
                    car.name_ = Car.GetEvolutionName(car.GetData(), car.name_, car.grade_);
                    car.GetData().UpdateAcquireDate(car.grade_);
                }
                if (this.data_.type_ == 1)
                {
                    Parts parts = data_.Get<Parts>();
                    parts.SetGrade(parts.grade_ + 1);
                    parts.level_ = AppData.ClampMin((parts.level_ * TYPE_GIFT) / 100, 1);
                    parts.GetData().UpdateAcquireDate(parts.grade_);
                }
                if (this.data_.type_ == 9)
                {
                    CarKit carKit = data_.Get<CarKit>();
                    carKit.grade_++;
                    carKit.level_ = AppData.ClampMin((carKit.level_ * TYPE_GIFT) / 100, 1);
                    carKit.name_ = Car.GetEvolutionName(carKit.GetData(), carKit.name_, carKit.grade_);
                    carKit.GetData().UpdateAcquireDate(carKit.grade_);
                }
            }
            if (this.frame_ == 1)
            {
                this.apdat_.PlaySe(TYPE_REPAIR_CAR);
            }
            if (this.frame_ == 50)
            {
                this.apdat_.PlaySe(TYPE_RESEARCH_GROUP);
            }
            if (this.frame_ == TYPE_ENTRY_MENU)
            {
                this.apdat_.PlaySe(7);
            }
            // Confetti is created once at frame TYPE_COMPOSE_EXECUTE, but UpdateConfetti runs on
            // every update.
            if (this.frame_ == TYPE_COMPOSE_EXECUTE)
            {
                this.apdat_.PlayJingle(5, 20);
                CreateConfetti();
            }
            UpdateConfetti();
            if (this.frame_ > TYPE_GIFT)
            {
                this.mode_ = 1;
                this.apdat_.resCom_.seb[4].Frame();
                if (this.canvas_.CheckKeyPulse(1048576))
                {
                    this.apdat_.AutoSave();
                    return Pop();
                }
            }
            return true;
        }
        /// <summary>
        /// This handler lets the player pick a material from dataList_ for the item in data_, check
        /// limits and cost, and open the group dialog. When that dialog returns a group index, the
        /// evolution job is assigned to the group, the material is consumed and research points are
        /// paid.
        /// </summary>
        private bool TYPE_EVOLUTION_WINDOW_Update()
        {
            if (this.dialog_ != null)
            {
                // The dialog result_ is an index into apdat_.groups_. A result of -1 only clears
                // dialog_.
                if ((this.dialog_.type_ == TYPE_EVOLUTION_GROUP) && (this.dialog_.result_ != -1))
                {
                    int result = this.dialog_.result_;
                    Group group = this.apdat_.groups_[result];
                    this.apdat_.save_.ints[8] = group.GetMainTalkChara();
                    this.apdat_.ExecEvent(0x188, form.MyFormBase.LT(this.data_.GetName()));
                    int evolutionCost = this.apdat_.GetEvolutionCost(this.data_);
                    // The group takes mechanic work 7 with data_ as the target and the selected
                    // dataList_ entry as the material. A target car is also moved to state 6 and
                    // attached to the group.
                    group.SetMechanicWork(7, 0, false);
                    group.mecData_ = this.data_;
                    group.evolMaterial_ = this.dataList_[this.select_];
                    group.mecCostPoint_ = this.apdat_.GetEvolutionCost(this.data_);
                    if (this.data_.type_ == 3)
                    {
                        Car car = data_.Get<Car>();
                        car.ChangeState(6);
                        group.SetCar(car);
                    }
                    Store store = Store.GetInstance();
                    DataPack pack = this.dataList_[this.select_];
                    // The material is removed by kind. A car loses all its parts and leaves the
                    // garage. A kit or a part is subtracted from Store.
                    if (pack.type_ == 3)
                    {
                        Car car2 = pack.Get<Car>();
                        car2.RemoveAllParts();
                        this.apdat_.RemoveGarageCar(car2);
                    }
                    else if (pack.type_ == 9)
                    {
                        store.Sub(pack.Get<CarKit>());
                    }
                    else if (pack.type_ == 1)
                    {
                        Parts parts = pack.Get<Parts>();
                        Car equipCar = parts.GetEquipCar();
                        if (equipCar != null)
                        {
                            // Every slot of the equipped car that holds this same Parts object is
                            // cleared before the part leaves the store, so the car keeps no
                            // reference to it.
                            for (int i = 0; i < equipCar.parts_.Length; i++)
                            {
                                if (equipCar.parts_[i] == parts)
                                {
                                    equipCar.parts_[i] = null;
                                }
                            }
                        }
                        store.Sub(parts);
                    }
                    this.apdat_.SubResearch(evolutionCost);
                    this.apdat_.ResetRoomObjects(group.id_);
                    return Pop(1);
                }
                this.dialog_ = null;
            }
            // The previous page is kept so a change can be detected. On a change, data_ becomes
            // the new ary1_ element, the window is rebuilt, and select_ returns to 0.
            int page = this.page_;
            if (this.canvas_.CheckKeyRepeat(0x10000))
            {
                this.page_ = ((this.page_ - 1) + this.ary1_.Size()) % this.ary1_.Size();
            }
            if (this.canvas_.CheckKeyRepeat(0x40000))
            {
                this.page_ = ((this.page_ + 1) + this.ary1_.Size()) % this.ary1_.Size();
            }
            if (page != this.page_)
            {
                this.data_ = (DataPack) this.ary1_.ElementAt(this.page_);
                this.ResetEvolutionWindow();
                this.select_ = 0;
            }
            // Material selection moves only when dataList_ is non-empty, which keeps the modulo
            // away from a zero count.
            if (this.dataList_.Count > 0 && this.canvas_.CheckKeyRepeat(0x4000000))
            {
                this.select_ = ((this.select_ - 1) + this.dataList_.Count) % this.dataList_.Count;
            }
            if (this.dataList_.Count > 0 && this.canvas_.CheckKeyRepeat(0x8000000))
            {
                this.select_ = ((this.select_ + 1) + this.dataList_.Count) % this.dataList_.Count;
            }
            // The checks run in a fixed order: the hard grade cap first, then the technology
            // limit, then material availability, then research cost. Only one message is shown.
            // The hard cap is grade 3 for cars and kits and grade 5 for parts. The technology
            // limit compares data_'s grade with GetGradeLimit of the car_, kit_ or parts_ field.
            if (this.canvas_.CheckKeyPulse(1048576))
            {
                bool flag = false;
                bool flag2 = false;
                if (this.data_.type_ == 3)
                {
                    flag = data_.Get<Car>().grade_ >= this.car_.GetGradeLimit();
                    flag2 = data_.Get<Car>().grade_ >= 3;
                }
                else if (this.data_.type_ == 9)
                {
                    flag = data_.Get<CarKit>().grade_ >= this.kit_.GetGradeLimit();
                    flag2 = data_.Get<CarKit>().grade_ >= 3;
                }
                else if (this.data_.type_ == 1)
                {
                    flag = data_.Get<Parts>().grade_ >= this.parts_.GetGradeLimit();
                    flag2 = data_.Get<Parts>().grade_ >= 5;
                }
                if (flag2)
                {
                    return Push(MyFormBase.LT("これ以上進化出来ません"));
                }
                if (flag)
                {
                    return Push(MyFormBase.LT("進化させる為の\n技術がありません"));
                }
                if (this.dataList_.Count <= 0)
                {
                    // With no material, the message argument is the name at grade_ - 1 of car_,
                    // kit_ or parts_. They are checked in that order, so the last non-null one
                    // sets str.
                    string str = string.Empty;
                    if (car_ != null)
                    {
                        str = car_.GetData().GetName(car_.grade_ - 1);
                    }
                    if (kit_ != null)
                    {
                        str = kit_.GetData().GetName(kit_.grade_ - 1);
                    }
                    if (parts_ != null)
                    {
                        str = parts_.GetData().GetName(parts_.grade_ - 1);
                    }
                    return Push(MyFormBase.LT(string.Empty, str));
                }
                int cost = this.apdat_.GetEvolutionCost(this.data_);
                if (!this.apdat_.CheckPoint(cost))
                {
                    return Push(MyFormBase.LT("<pic=pt>研究データが足りません"), 1, cost);
                }
                // The dialog carries the evolution target in data_ and the chosen material in
                // object_. Its result is handled at the top of this method.
                this.dialog_ = new SubForm(TYPE_EVOLUTION_GROUP);
                this.dialog_.data_ = this.data_;
                this.dialog_.object_ = this.dataList_[this.select_];
                return Push(this.dialog_);
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// mode_ drives item use as a state machine. Mode 0 waits for input. Mode 1 applies the
        /// item at frame 10. Mode 2 plays a sound and builds the staff lists. Mode 3 shows them and
        /// can push the assignment dialog. Mode 4 plays a jingle sequence and then fires an
        /// item-specific event. frame_ is reset whenever the mode changes.
        /// </summary>
        private bool TYPE_USE_TOOL_Update()
        {
            if (this.dialog_ != null)
            {
                // The assignment dialog consumes one TYPE_BOX_OPEN item and runs event 494 only
                // when result_ is not -1. The room objects of every group index are then reset.
                // The form pops whatever the result.
                if (this.dialog_.type_ == TYPE_ASSIGN_CHANGE) {
                    data.ItemData itemData = apdat_.itemData_[TYPE_BOX_OPEN];
                    if (this.dialog_.result_ != -1) {
                        itemData.SubStock(1);
                        apdat_.ExecEvent(494, null);
                        for (int i = 0; i < apdat_.groups_.Length; i++) {
                            this.apdat_.ResetRoomObjects(i);
                        }
                    }
                    return Pop();
                }
                // A type 1 dialog with result 0 restarts mode 2 at frame 0. Other results only
                // clear dialog_.
                if (this.dialog_.type_ == 1)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        this.frame_ = 0;
                        this.mode_ = 2;
                    }
                    this.dialog_ = null;
                }
            }
            if (this.mode_ == 0)
            {
                if (this.canvas_.CheckKeyPulse(1048576))
                {
                    this.frame_ = 0;
                    this.mode_ = 1;
                    // The default is mode 1. The TYPE_BOX_OPEN item goes to mode 2 with list1_
                    // cleared, so mode 2 rebuilds the staff lists. Flag 0x400 is tested last and
                    // overrides both with mode 4.
                    if (this.itemData_.id_ == TYPE_BOX_OPEN)
                    {
                        this.mode_ = 2;
                        this.list1_ = null;
                    }
                    if (this.itemData_.Check(0x400L))
                    {
                        this.mode_ = 4;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (this.mode_ == 1)
            {
                // At frame 10 the item takes effect once. Stock drops by one unless flag 0x400 is
                // set, and a useAfter_ item gains one. An item with a useTime_ is registered as in
                // use. A scripted item runs its script and pops at once, skipping the rest of this
                // mode.
                if (this.frame_ == 10)
                {
                    this.apdat_.PlaySe(7);
                    if (!this.itemData_.Check(0x400L))
                    {
                        this.itemData_.SubStock(1);
                    }
                    if (itemData_.useAfter_ != -1)
                    {
                        this.apdat_.itemData_[this.itemData_.useAfter_].AddStock(1);
                    }
                    if (itemData_.useTime_ != -1L)
                    {
                        this.apdat_.AddUsingItem(this.itemData_.id_);
                    }
                    if (itemData_.isUseScript_)
                    {
                        this.apdat_.ExecuteScript(this.itemData_.useScript_, true);
                        return Pop();
                    }
                }
                // The form can be closed only while switch1_ is set, and frame_ keeps counting
                // until then.
                if (this.switch1_ && this.canvas_.CheckKeyPulse(0x100000))
                {
                    return Pop();
                }
                this.frame_++;
            }
            else if (this.mode_ == 2)
            {
                if (this.frame_ == 0)
                {
                    this.apdat_.PlaySe(TYPE_COMPOSE_PARTS_SELECT);
                }
                // The staff lists are built after frame 0, once the sound has left state 2 or
                // TYPE_OFFER frames have passed, whichever comes first. list1_ and list2_ are
                // filled with the same staff ids as separate arrays.
                if ((this.list1_ == null) && (this.frame_ > 0) && ((this.frame_ >= TYPE_OFFER) || (this.apdat_.resSound_.sound[TYPE_COMPOSE_PARTS_SELECT].GetState() != 2)))
                {
                    List<Character> staffs = this.apdat_.GetStaffs(-1);
                    this.list1_ = new int[staffs.Count];
                    for (int i = 0; i < this.list1_.Length; i++)
                    {
                        this.list1_[i] = staffs[i].id_;
                    }
                    this.list2_ = new int[staffs.Count];
                    for (int j = 0; j < staffs.Count; j++)
                    {
                        this.list2_[j] = staffs[j].id_;
                    }
                    this.mode_ = 3;
                    this.frame_ = 0;
                }
                // frame_ advances only while still in mode 2, so mode 3 starts at frame 0.
                if (this.mode_ == 2)
                {
                    this.frame_++;
                }
            }
            else if (this.mode_ == 3)
            {
                // The opening sound of mode 3 depends on whether any staff exist. The 0x100000 key
                // pops when the list is empty, and otherwise pushes the assignment dialog handled
                // at the top.
                if ((this.frame_ == 0) && (this.list1_.Length == 0))
                {
                    this.apdat_.PlaySe(TYPE_MEMBERLIST);
                }
                if ((this.frame_ == 0) && (this.list1_.Length > 0))
                {
                    this.apdat_.PlaySe(7);
                }
                if (this.canvas_.CheckKeyPulse(0x100000))
                {
                    if (this.list1_.Length == 0)
                    {
                        return Pop();
                    }
                    this.dialog_ = new SubForm(TYPE_ASSIGN_CHANGE);
                    return Push(this.dialog_);
                }
                this.frame_++;
            }
            else if (this.mode_ == 4)
            {
                // Mode 4 calls PlayJingle with TYPE_MACINE_MENU at frame 0. At frame TYPE_TRAINING
                // it calls PlayJingle with -1 and plays a sound. From frame 50 it runs the event
                // tied to the item id, if any, and pops with 1.
                if (this.frame_ == 0)
                {
                    this.apdat_.PlayJingle(TYPE_MACINE_MENU, 20);
                }
                if (this.frame_ == TYPE_TRAINING)
                {
                    this.apdat_.PlayJingle(-1, 20);
                    this.apdat_.PlaySe(TYPE_RACE_MACHINE);
                }
                if (this.frame_ >= 50)
                {
                    if (this.itemData_.id_ == TYPE_HEAD_SELECT)
                    {
                        this.apdat_.ExecEvent(0x182);
                    }
                    if (this.itemData_.id_ == TYPE_BUILD_INFO)
                    {
                        this.apdat_.ExecEvent(0x18a);
                    }
                    if (this.itemData_.id_ == TYPE_UPGRADE_FINISH)
                    {
                        this.apdat_.ExecEvent(0x18f);
                    }
                    return Pop(1);
                }
                this.frame_++;
            }
            return true;
        }
        private bool TYPE_BUILD_LIST_Update()
        {
            // The list scrolls over ary1_ with 7 visible lines. The selected Building opens its
            // info form, which replaces this list.
            this.ScrollControl(this.ary1_.Size(), 7);
            if (this.canvas_.CheckKeyPulse(0x100000))
            {
                SubForm form = new SubForm(TYPE_BUILD_INFO);
                form.building_ = (Building) this.ary1_.ElementAt(this.select_);
                Push(form);
                return Pop();
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
        private bool TYPE_STATUS_HINT_Update()
        {
            if (this.canvas_.CheckKeyPulse(0x100000))
            {
                // Each row maps to consecutive event ids starting at 0x16a. For example, select_ 2
                // runs event 0x16c.
                this.apdat_.ExecEvent(0x16a + this.select_);
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// With arg1_ equal to 1, the colour index is written straight to car_. In every case Pop
        /// passes select_ back to the caller.
        /// </summary>
        private bool TYPE_CAR_COLOR_SELECT_Update() {
            if (canvas_.CheckKeyPulse(0x100000)) {
                if (arg1_ == 1) {
                    car_.color_ = select_;
                }
                return Pop(select_);
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// This tuning screen pages through car ids in list1_ and four tune slots in select_. Once
        /// the group dialog returns, it assigns mechanic work 4 on that car and slot and charges
        /// research. The caller sees result_ -1 after a completed tuning, or the shown car id after
        /// cancelling.
        /// </summary>
        private bool TYPE_TUNE_MACHINE_Update() {
            if (dialog_ != null) {
                if (dialog_.result_ != -1) {
                    // result_ is a group index. The group records the car id, the tune slot and
                    // the cost before research is subtracted and the event runs with the car name.
                    Group group = apdat_.groups_[dialog_.result_];
                    CarData data = apdat_.carData_[list1_[page_]];
                    int cost = data.GetTuneResearch(select_);
                    group.SetMechanicWork(4, 0, true);
                    group.mecCar_ = data.id_;
                    group.mecCarTune_ = select_;
                    group.mecCostPoint_ = cost;
                    apdat_.ResetRoomObjects(group.id_);
                    apdat_.SubResearch(cost);
                    apdat_.save_.ints[8] = group.GetMainTalkChara();
                    apdat_.ExecEvent(TYPE_CAR_COLOR_SELECT, MyFormBase.LT(data.name_));
                    result_ = -1;
                    return Pop();
                } else {
                    dialog_ = null;
                }
            }
            // Event 0xd3 runs the first time this screen updates, and that update returns before
            // any input is read.
            if (!apdat_.CheckAlreadyEvent(0xd3)) {
                apdat_.ExecEvent(0xd3, null);
                return true;
            }
            if (canvas_.CheckKeyRepeat(65536)) {
                page_ = (page_ - 1 + list1_.Length) % list1_.Length;
            } else if (canvas_.CheckKeyRepeat(262144)) {
                page_ = (page_ + 1 + list1_.Length) % list1_.Length;
            }
            // select_ wraps over four tune slots. Stepping back from 0 gives (0 - 1 + 4) % 4 = 3.
            if (canvas_.CheckKeyRepeat(131072)) {
                select_ = (select_ - 1 + 4) % 4;
            } else if (canvas_.CheckKeyRepeat(524288)) {
                select_ = (select_ + 1 + 4) % 4;
            }
            if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(1)) {
                bool enabled = false;
                CarData data = apdat_.carData_[list1_[page_]];
                // Tuning is offered only while the slot's tune count is below GetTuneMax and no
                // group is already tuning this car, which GetTuneCarGroup reports as -1.
                if (data.tuneCount_[select_] < data.GetTuneMax() && apdat_.GetTuneCarGroup(data.id_) == -1) {
                    enabled = true;
                }
                if (enabled) {
                    int cost = data.GetTuneResearch(select_);
                    // Research is compared directly with save_.ints[21], and only when the cost is
                    // above zero.
                    if (cost > 0 && apdat_.save_.ints[21] < cost) {
                        return Push(MyFormBase.LT("<pic=pt>研究データが不足しています"), 1, cost);
                    }
                    apdat_.ExecEvent(TYPE_OWNER_INFO, MyFormBase.LT(data.name_), null);
                    dialog_ = new SubForm(TYPE_TUNEUP_GROUP);
                    dialog_.carData_ = data;
                    dialog_.arg1_ = select_;
                    return Push(dialog_);
                }
            } else if (apdat_.IsPushSoftLabel(3)) {
                // On cancel, result_ carries the car id now shown, so the caller can see which car
                // was being viewed.
                result_ = list1_[page_];
                return Pop();
            }
            return true;
        }
        private bool TYPE_RIVALRACE_RESULT_Update() {
            // In debug builds, holding key 0x40 jumps to frame 17, which also lets the close test
            // below pass on the same update.
            if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(0x40)) {
                this.frame_ = 17;
            }
            // This handler does not advance frame_. From frame 17 the result animation runs and
            // input is accepted.
            if (this.frame_ >= 17) {
                this.apdat_.resCom_.seb[4].Frame();
                if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(0x40))) {
                    // A type 6 entry with value1_ equal to 1 moves to state 4. A gift form is
                    // pushed holding one DataPack per prize item before this form pops.
                    if ((this.entry_.type_ == 6) && (this.value1_ == 1)) {
                        this.entry_.ChangeState(4);
                        SubForm form = new SubForm(TYPE_MATCH_GIFT);
                        form.chara_ = this.chara_;
                        form.ary1_ = new java.util.Vector();
                        for (int i = 0; i < this.entry_.GetPrizeItemNum(); i++) {
                            form.ary1_.Add(new DataPack(this.entry_.GetPrizeItem(i)));
                        }
                        Push(form);
                    }
                    return Pop();
                }
            }
            return true;
        }
        private bool TYPE_MATCHRACE_RESULT_Update() {
            if ((Config.DEBUG_CMD && this.canvas_.CheckKeyState(0x40))) {
                frame_ = 17;
            }
            if (frame_ >= 17) {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(0x40))) {
                    // Closing the match result sets save_.ints[TYPE_STORE] to 1.
                    apdat_.save_.ints[TYPE_STORE] = 1;
                    return Pop();
                }
            }
            return true;
        }
        /// <summary>
        /// Page 0 lists battle logs and can open a revenge dialog. Page 1 shows the match ranking,
        /// which is fetched on a worker thread. Any revenge dialog that returns a result other than
        /// -1 closes this form with 0.
        /// </summary>
        private bool TYPE_MATCHRACE_LOG_Update() {
            if (((this.dialog_ != null) && (this.dialog_.type_ == TYPE_MATCHRACE_REVANGE)) && (this.dialog_.result_ != -1)) {
                return Pop(0);
            }
            if (this.canvas_.CheckKeyRepeat(0x10000)) {
                this.page_ = ((this.page_ - 1) + 2) % 2;
            } else if (this.canvas_.CheckKeyRepeat(0x40000)) {
                this.page_ = ((this.page_ + 1) + 2) % 2;
            }
            // oldPage_ detects a tab switch, so the selection and scroll reset only once per
            // switch.
            if (this.oldPage_ != this.page_) {
                this.select_ = this.scrollValue_ = 0;
                this.oldPage_ = this.page_;
            }
            if (this.page_ == 0) {
                // requestMatchRanking_ is only raised here, and the fetch itself starts on page 1.
                // So a ranking not yet loaded is fetched when the player moves to that page.
                if (!this.matchRankingSucceed_) {
                    this.requestMatchRanking_ = true;
                }
                this.ScrollControl(this.ary1_.Size(), 4);
                // The revenge dialog uses select2_ to pick the log, and is offered only when that
                // log's decision_ is false. Soft label 30 toggles mode_ between 0 and 1.
                if ((this.ary1_.Size() > 0) && this.canvas_.CheckKeyPulse(0x2000000)) {
                    BattleLog battleLog = (BattleLog) this.ary1_.ElementAt(this.select2_);
                    if (!battleLog.decision_) {
                        this.dialog_ = new SubForm(TYPE_MATCHRACE_REVANGE);
                        this.dialog_.battleLog_ = battleLog;
                        return Push(this.dialog_);
                    }
                } else if (this.apdat_.IsPushSoftLabel(30)) {
                    this.mode_ = (this.mode_ + 1) % 2;
                }
            } else if (this.page_ == 1) {
                if (this.apdat_.IsPushSoftLabel(0x1f)) {
                    this.requestMatchRanking_ = true;
                }
                // A request starts worker mode 4 once and clears the flag, so each request begins
                // a single fetch. Soft label 0x1f raises a new request.
                if (this.requestMatchRanking_) {
                    this.ThreadStart(4, null);
                    this.requestMatchRanking_ = false;
                } else if (this.matchRanking_[0].Length > 0) {
                    this.ScrollControl(this.matchRanking_[0].Length, 7);
                }
            }
            if (this.apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        private bool TYPE_LOGIN_NEWS_Update() {
            if (this.textLay_ != null) {
                // The scroll range is the text height minus the visible height, stepped by 0x12.
                // For example, 300 - 200 gives 100, and stepping +18 from 90 is clamped to 100.
                // Text that fits does not scroll.
                int num = this.textLay_.GetHeight() - this.textLay_.GetRenderingHeight();
                if (num > 0) {
                    int num2 = 0x12;
                    int y = 0;
                    if (this.canvas_.CheckKeyRepeat(0x20000)) {
                        y = -num2;
                    } else if (this.canvas_.CheckKeyRepeat(0x80000)) {
                        y = num2;
                    }
                    this.scrollValue_ = AppData.Clamp(this.scrollValue_ + y, 0, num);
                }
            }
            this.frame_++;
            // Input is ignored for the first 8 frames while in mode 0.
            if ((this.mode_ == 0) && (this.frame_ >= 8)) {
                this.mode_ = 1;
            }
            if (this.mode_ == 1) {
                // Paging runs only when data_ is found in dataList_ and the list has more than one
                // entry. data_ is replaced only when the index actually changed.
                if ((this.dataList_ != null) && (this.data_ != null)) {
                    int num3 = this.dataList_.IndexOf(data_);
                    if ((num3 != -1) && (this.dataList_.Count > 1)) {
                        int num4 = num3;
                        if (this.canvas_.CheckKeyRepeat(0x4000000)) {
                            num3 = ((num3 - 1) + this.dataList_.Count) % this.dataList_.Count;
                        }
                        if (this.canvas_.CheckKeyRepeat(0x8000000)) {
                            num3 = ((num3 + 1) + this.dataList_.Count) % this.dataList_.Count;
                        }
                        if (num4 != num3) {
                            this.data_ = dataList_[num3];
                        }
                    }
                }
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    return Pop();
                }
                if (this.apdat_.IsPushSoftLabel(3)) {
                    return Pop();
                }
            }
            return true;
        }
        /// <summary>
        /// Login bonus flow. Mode 0 fades in, mode 1 counts the reward amounts up, and mode 2
        /// grants them on input. ary1_ holds int[] effect entries whose element 2 is a frame
        /// counter.
        /// </summary>
        private bool TYPE_LOGIN_BONUS_Update() {
            if (this.ary1_ != null) {
                // The loop runs backwards so RemoveElementAt does not skip the entry that shifts
                // into the removed slot. An entry is dropped once its counter reaches the
                // animation's max frame.
                for (int i = this.ary1_.Size() - 1; i >= 0; i--) {
                    int[] numArray = (int[]) this.ary1_.ElementAt(i);
                    numArray[2]++;
                    if (numArray[2] >= this.apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame()) {
                        this.ary1_.RemoveElementAt(i);
                    }
                }
            }
            if (this.mode_ == 0) {
                // Setting frame2_ to 0x15 skips the fade. The next test sees 21 > 20 and moves to
                // mode 1 on the same update.
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    this.frame2_ = 0x15;
                }
                // value2_ eases from 0 to 0xff and value3_ from 0 to 100 over 20 frames.
                this.value2_ = Graph.Easing(0, 0xff, 20, this.frame2_, TYPE_COMPOSE_EXECUTE);
                this.value3_ = Graph.Easing(0, 100, 20, this.frame2_, TYPE_COMPOSE_EXECUTE);
                if (this.frame2_ > 20) {
                    this.frame2_ = 0;
                    this.mode_ = 1;
                }
                this.frame2_ = (this.frame2_ + 1) % 0x7fffffff;
            } else if (this.mode_ == 1) {
                int num2 = 10;
                // The key skips the count-up. With frame2_ 11 and frame3_ 14, the tests below set
                // every opt_[0] to its final opt_[1]. Because 14 > 13, mode 2 starts on the same
                // update.
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    this.value2_ = 0;
                    this.frame2_ = 11;
                    this.frame3_ = num2 + 4;
                }
                // Counting starts after frame2_ passes 10. frame3_ advances only on even frame2_
                // values, and while it is below 10 each reward's opt_[0] eases toward opt_[1].
                if (this.frame2_ > 10) {
                    if (this.frame3_ < num2) {
                        for (int j = 0; j < this.ary2_.Size(); j++) {
                            DataPack pack = (DataPack) this.ary2_.ElementAt(j);
                            pack.opt_[0] = Graph.Easing(0, pack.opt_[1], num2, this.frame3_, TYPE_COMPOSE_EXECUTE);
                        }
                    } else {
                        for (int k = 0; k < this.ary2_.Size(); k++) {
                            DataPack pack2 = (DataPack) this.ary2_.ElementAt(k);
                            pack2.opt_[0] = pack2.opt_[1];
                        }
                        // Once frame3_ passes 13, ary1_ is replaced by a single effect entry whose
                        // counter starts at 0, and input for mode 2 is accepted.
                        if (this.frame3_ > (num2 + 3)) {
                            int num4 = 0;
                            this.ary1_ = new java.util.Vector();
                            this.ary1_.AddElement(new int[] { TYPE_CAR_SHOP, num4 + TYPE_EMPROY_GROUP, 0 });
                            this.mode_ = 2;
                            this.apdat_.PlaySe(7);
                        }
                    }
                    if (this.frame2_ % 2 == 0) {
                        this.frame3_ = (this.frame3_ + 1) % 0x7fffffff;
                    }
                }
                // value2_ drops by 20 per update and is held at 0. frame2_ advances only while it
                // is 0.
                this.value2_ -= 20;
                if (this.value2_ <= 0) {
                    this.value2_ = 0;
                    this.frame2_ = (this.frame2_ + 1) % 0x7fffffff;
                }
            } else if (this.mode_ == 2) {
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    Store instance = Store.GetInstance();
                    for (int i = 0; i < this.ary2_.Size(); i++) {
                        DataPack pack3 = (DataPack) this.ary2_.ElementAt(i);
                        ItemData data = pack3.Get<ItemData>();
                        // A reward with item id 2 is granted through AddMedal. All others are
                        // added to Store, each with its opt_[1] amount.
                        if (data.id_ == 2) {
                            this.apdat_.AddMedal(pack3.opt_[1], 1, new int[0]);
                        } else {
                            instance.Add(pack3.Get<ItemData>(), pack3.opt_[1]);
                        }
                    }
                    return Pop();
                }
            }
            return true;
        }
        private bool TYPE_LICENSE_Update() {
            // Only the 0x6f entry dialog with a result other than -1 completes the licence. It
            // enters the race, stores the entry id in save_.ints[24], switches the game to
            // transport mode, subtracts the cost and pops with 0. Money is checked before that
            // dialog is pushed.
            if (dialog_ != null) {
                if (this.dialog_.type_ == 0x6f && this.dialog_.result_ != -1) {
                    LicenseData licenseData = apdat_.licenseData_[list1_[page_]];
                    EntryData entryData = dialog_.entry_;
                    entryData.Entry();
                    apdat_.save_.ints[24] = entryData.id_;
                    this.apdat_.frmGame_.TransportMode();
                    apdat_.SubMoney(licenseData.cost_, true);
                    return Pop(0);
                }

                dialog_ = null;
            }
            if (canvas_.CheckKeyRepeat(65536)) {
                this.page_ = ((this.page_ - 1) + this.list1_.Length) % this.list1_.Length;
            } else if (canvas_.CheckKeyRepeat(262144)) {
                this.page_ = ((this.page_ + 1) + this.list1_.Length) % this.list1_.Length;
            }
            if (canvas_.CheckKeyPulse(1048576))
            {
                LicenseData licenseData = this.apdat_.licenseData_[this.list1_[this.page_]];
                // Only licences whose state_ is 1 respond to the key.
                if (licenseData.state_ == 1)
                {
                    if (!this.apdat_.CheckMoney(licenseData.cost_))
                    {
                        return Push(MyFormBase.LT("お金が足りません"), 0, licenseData.cost_);
                    }
                    this.dialog_ = new SubForm(0x6f);
                    this.dialog_.entry_ = this.apdat_.entryData_[licenseData.entry_];
                    return Push(this.dialog_);
                }
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// Race entry list with tabs. qlist1_ holds one id list per tab, and tabs_ gives each tab's
        /// kind. Negative ids stand for special rows: -1 starts a fetch, -2 opens licences, and
        /// -100 or below are match race rows.
        /// </summary>
        private bool TYPE_ENTRY_LIST_Update() {
            if (dialog_ != null) {
                // Any dialog returning 0 closes this list with 0. For race dialogs, the id the
                // dialog last showed is found in list1_, and the selection and scroll move to it.
                // The view uses 6 lines, or 3 for grand prix.
                if (dialog_.result_ == 0) {
                    return Pop(0);
                }
                if (dialog_.type_ == TYPE_ENTRY_RACE || dialog_.type_ == TYPE_ENTRY_GRANDPRIX || dialog_.type_ == TYPE_RIVALRACE_ENTRY || dialog_.type_ == TYPE_LVUP_RACE) {
                    int lines = 6;
                    if (dialog_.type_ == TYPE_ENTRY_GRANDPRIX) {
                        lines /= 2;
                    }
                    int num2 = dialog_.list1_[dialog_.page_];
                    for (int i = 0; i < list1_.Length; i++) {
                        if (list1_[i] == num2) {
                            select_ = i;
                            ScrollUpdate(list1_.Length, lines);
                            break;
                        }
                    }
                }
                dialog_ = null;
            }
            if (canvas_.CheckKeyRepeat(0x10000)) {
                this.page_ = ((this.page_ - 1) + this.tabs_.Length) % this.tabs_.Length;
            } else if (canvas_.CheckKeyRepeat(0x40000)) {
                this.page_ = ((this.page_ + 1) + this.tabs_.Length) % this.tabs_.Length;
            }
            if (this.oldPage_ != this.page_) {
                // Entering a kind 2 tab before circuits are loaded starts worker mode 2.
                if ((this.tabs_[this.page_] == 2) && (this.matchRaceCircuits_ == null)) {
                    this.ThreadStart(2);
                    apdat_.ClearTouchGuide(21);
                }
                this.oldPage_ = this.page_;
            }
            // The comparison is by reference. The selection and scroll reset only when a different
            // tab array is swapped in.
            if (this.list1_ != this.qlist1_[this.page_]) {
                this.list1_ = this.qlist1_[this.page_];
                this.select_ = this.scrollValue_ = 0;
            }
            int num = this.tabs_[this.page_];
            int maxLine = 6;
            if (num == 1) {
                maxLine = maxLine / 2;
            }
            if (num == 2) {
                maxLine = maxLine / 2;
            }
            // A kind 3 tab has no list. Its key switches the game to program mode and pops.
            if (num == 3) {
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    this.apdat_.frmGame_.ProgramMode();
                    return Pop();
                }
                if (apdat_.IsPushSoftLabel(3)) {
                    return Pop();
                }
            } else {
                if (num == 2) {
                    apdat_.ClearTouchGuide(0x15);
                }
                this.ScrollControl(this.list1_.Length, maxLine);
                if (this.canvas_.CheckKeyPulse(0x100000)) {
                    if (this.select_ < this.list1_.Length) {
                        EntryData entryData;
                        // The -1 row starts worker mode 2 only while no thread runs. Once teams
                        // are loaded, it first needs 500 money.
                        if (this.list1_[this.select_] == -1) {
                            if (this.thState_ == 0) {
                                if ((this.matchRaceTeams_ != null) && !apdat_.CheckMoney(500L)) {
                                    return Push(MyFormBase.LT("お金が足りません"), 0, 500L);
                                }
                                this.ThreadStart(2);
                            }
                        } else {
                            if (this.list1_[this.select_] == -2) {
                                this.dialog_ = new SubForm(TYPE_LICENSE);
                                return Push(this.dialog_);
                            }
                            // Match race ids of -100 or below act only while the thread is idle.
                            // Type 6 entries act at any time. A running mode 2 request is
                            // interrupted before the rival dialog opens.
                            if ((this.list1_[this.select_] <= -100) || (this.apdat_.entryData_[this.list1_[this.select_]].type_ == 6)) {
                                if (((this.list1_[this.select_] <= -100) && (this.thState_ == 0)) || ((this.list1_[this.select_] >= 0) && (this.apdat_.entryData_[this.list1_[this.select_]].type_ == 6))) {
                                    if ((this.thMode_ == 2) && (this.thState_ == 1)) {
                                        try {
                                            Http.Interrupt();
                                        } catch {
                                        }
                                    }
                                    this.dialog_ = new SubForm(TYPE_RIVALRACE_ENTRY);
                                    List<int> list = new List<int>();
                                    int page = 0;
                                    // The dialog gets only the rival-type ids, and page is the
                                    // selected row's position among them. For list1_ [5, -100, 8,
                                    // -101] where only 5 is type 6, select_ 3 gives [5, -100,
                                    // -101] and page 2.
                                    for (int i = 0; i < this.list1_.Length; i++) {
                                        if ((this.list1_[i] <= -100) || ((this.list1_[i] >= 0) && (this.apdat_.entryData_[this.list1_[i]].type_ == 6))) {
                                            list.Add(this.list1_[i]);
                                            if (this.select_ == i) {
                                                page = list.Count - 1;
                                            }
                                        }
                                    }
                                    this.dialog_.list1_ = list.ToArray();
                                    this.dialog_.page_ = page;
                                    if (this.list1_[this.select_] >= 0) {
                                        this.dialog_.entry_ = this.apdat_.entryData_[this.list1_[this.select_]];
                                    }
                                    this.dialog_.matchRaceTeams_ = this.matchRaceTeams_;
                                    this.dialog_.matchRaceCircuits_ = this.matchRaceCircuits_;
                                    this.dialog_.matchRacePrizes_ = this.matchRacePrizes_;
                                    this.dialog_.matchRaceMonies_ = this.matchRaceMonies_;
                                    return Push(this.dialog_);
                                }
                            } else if ((entryData = this.apdat_.entryData_[this.list1_[this.select_]]).type_ == 1 || entryData.type_ == 7) {
                                this.dialog_ = new SubForm(TYPE_ENTRY_GRANDPRIX);
                                this.dialog_.list1_ = this.list1_;
                                this.dialog_.page_ = this.select_;
                                return Push(this.dialog_);
                            } else if (this.type_ == TYPE_LVUP_RACE_LIST) {
                                this.dialog_ = new SubForm(TYPE_LVUP_RACE);
                                this.dialog_.list1_ = this.list1_;
                                this.dialog_.page_ = this.select_;
                                return Push(this.dialog_);
                            } else {
                                this.dialog_ = new SubForm(TYPE_ENTRY_RACE);
                                this.dialog_.list1_ = this.list1_;
                                this.dialog_.page_ = this.select_;
                                return Push(this.dialog_);
                            }
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    // Leaving while a mode 2 request runs interrupts the HTTP call first. Any
                    // exception from the interrupt is ignored.
                    if ((this.thMode_ == 2) && (this.thState_ == 1)) {
                        try {
                            Http.Interrupt();
                        } catch {
                        }
                    }
                    return Pop();
                }
            }
            return true;
        }
#endregion

    }
}
