/*
 * Runs the per-frame update for several SubForm screens: rank-up, part info, skill level-up,
 * mechanic training results, presents, technology, nitro charge, car design, designer selection
 * and the garage list. Each handler returns true to stay open, or the result of Push or Pop when
 * it opens a child form or closes itself. A child form opened as a dialog is kept in dialog_, and
 * on the next update the handler reads that child's type_ and result_, acts on them and then
 * clears dialog_. The shared arrays list1_, list2_, qlist1_, ary1_ and ary2_ hold per-screen state
 * whose meaning differs by form type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.common.cfg;
using bririlin.unity.graph;
using main;
using data;
using game;
using surface;
using java.util;
using game.ui;
using game.map;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
    /// <summary>
    /// Rank-up screen. Once frame_ reaches 17, a 1048576 key pulse applies the rank or technology
    /// update. If value3_ is positive, it either pushes a one-time gift form or switches to mode_
    /// 1, where a second pulse adds value3_ as fuel instead.
    /// </summary>
    private bool TYPE_RANKUP_Update()
    {
        if (Config.DEBUG_CMD)
        {
            // In debug builds, holding key state 64 jumps straight past the 17-frame wait. The
            // same key state also satisfies the pulse checks below, so the screen can be passed
            // through without a pulse.
            if (canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
        }

        if (mode_ == 0)
        {
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    apdat_.StartUpdateRankOrTechnology();
                    // A positive value3_ is the reward amount. The first time, while event 412 has
                    // not run yet, it is delivered as a TYPE_GIFT form built from itemData_[3]
                    // with value3_ as its option. Every later time it is deferred to mode_ 1.
                    if (value3_ > 0)
                    {
                        if (!apdat_.CheckAlreadyEvent(412))
                        {
                            apdat_.ExecEvent(412, null, null);
                            var form = new SubForm(TYPE_GIFT);
                            form.data_ = new DataPack(apdat_.itemData_[3]).SetOption(value3_);
                            form.chara_ = apdat_.characters_[apdat_.charaNationalStaff_];
                            // The return value of Push is ignored here. Execution goes on to the
                            // rank-up bonus and, because mode_ is still 0, this form pops in the
                            // same frame while the gift form stays pushed.
                            Push(form);
                        }
                        else
                        {
                            // Mode 1 keeps this form open. The bonus and event 413 still run now,
                            // and the next pulse goes to the else branch below to add the fuel.
                            mode_ = 1;
                        }
                    }
                    apdat_.ExecuteRankupBonus(true);
                    if (!apdat_.CheckAlreadyEvent(413))
                    {
                        apdat_.ExecEvent(413, null, null);
                    }
                    // Only mode 0 closes here. All forms are redrawn before the offer list is
                    // refreshed and the form pops.
                    if (mode_ == 0)
                    {
                        formMan_.DrawAllForms();
                        apdat_.UpdateOfferList(1);
                        return Pop();
                    }
                }
            }
        }
        else
        {
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    // Second step of the mode 1 path: the value3_ that was not given as a gift is
                    // added as fuel, and then the screen closes.
                    apdat_.AddFuel(value3_);
                    apdat_.UpdateOfferList(1);
                    return Pop();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Part info screen, paging through the Parts objects in ary1_ by page_. The swipe box offers
    /// commands 2, 6, 7, 8 and 9, which compose, equip, unequip, sell or evolve the part. Results
    /// of the child forms are handled at the start of the next update.
    /// </summary>
    private bool TYPE_PARTS_INFO_Update()
    {
        if (dialog_ != null)
        {
            if (dialog_.type_ == TYPE_COMPOSE_MATERIAL)
            {
                // A result_ of -1 means the child produced no outcome, so this screen stays open.
                // Otherwise a compose child closes this screen with result 1, and an evolution
                // child passes its own result upward.
                if (dialog_.result_ != -1)
                {
                    return Pop(1);
                }
            }
            else if (dialog_.type_ == TYPE_EVOLUTION_WINDOW)
            {
                if (dialog_.result_ != -1)
                {
                    return Pop(dialog_.result_);
                }
            }
            else if (dialog_.dialogId_ == 100 && dialog_.result_ == 0)
            {
                Parts parts = (Parts)ary1_.ElementAt(page_);
                var price = parts.GetPurchasePrice();
                apdat_.AddMoney(price, true);
                apdat_.ExecEvent(TYPE_TECH_UPGRADE, LT(parts.GetName()) + "\t" + YEN(price), null);
                // The sold part is cleared from every slot of the car that holds it before it
                // leaves the Store, so no car slot keeps a reference to it.
                Car car = parts.GetEquipCar();
                if (car != null)
                {
                    for (int i = 0; i < car.parts_.Length; i++)
                    {
                        if (car.parts_[i] == parts)
                        {
                            car.SetEquip(i, null);
                        }
                    }
                }
                Store.GetInstance().Sub(parts);

                // Drops the sold page and clamps page_ to the new last index. With 3 parts and
                // page_ 2, the list shrinks to 2 and page_ becomes 1. Selling the last part closes
                // the screen.
                ary1_.RemoveElementAt(page_);
                page_ = AppData.ClampMax(page_, ary1_.Size() - 1);
                if (ary1_.Size() == 0)
                {
                    return Pop();
                }
                UpdatePartsInfoCommand();
            }

            // Cleared for every dialog kind that did not return above, so each child result is
            // handled only once.
            dialog_ = null;
        }

        int preSelect = page_;
        if (canvas_.CheckKeyRepeat(65536))
        {
            // The wrap-around uses the list size. With 4 parts, moving left from page 0 gives (0 -
            // 1 + 4) % 4 = 3, and moving right from page 3 gives (3 + 1 + 4) % 4 = 0.
            page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
        }
        if (canvas_.CheckKeyRepeat(262144))
        {
            page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
        }
        Parts parts2 = (Parts)ary1_.ElementAt(page_);
        // The command set is rebuilt only when the page actually changed.
        if (preSelect != page_)
        {
            UpdatePartsInfoCommand();
        }
        // Each swipe item is enabled only while GetCommandInfo returns a positive value for its
        // command on the current part. The out flag is discarded.
        SwipeBox.SwipeItem[] swipeItems = swipeBox_.GetItems();
        for (int i = 0; i < swipeItems.Length; i++)
        {
            bool dummy;
            swipeItems[i].Enable = GetCommandInfo(parts2, commands_[swipeItems[i].Index], out dummy) > 0;
        }
        if (swipeBox_.GetDecide() != -1)
        {
            // The finally block cancels the swipe decision even when a branch returns through Push
            // or Pop, so the same decision is not handled again on the next update.
            try
            {
                int which = swipeBox_.GetDecide();
                if (swipeItems[which].Enable)
                {
                    int type = commands_[which];
                    // Command 2 opens the compose child. When that child returns with a result,
                    // this screen closes with result 1.
                    if (type == 2)
                    {
                        dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                        dialog_.parts_ = parts2;
                        return Push(dialog_);
                    }
                    else if (type == 6)
                    {
                        // Command 6 equips the shown part into slot arg1_ of car_, unless it is
                        // already the part in parts_. In both cases the screen then closes.
                        if (parts2 != parts_)
                        {
                            car_.SetEquip(arg1_, parts2);
                            apdat_.ClearTouchGuide(16);
                        }
                        UpdatePartsInfoCommand();
                        return Pop();
                    }
                    else if (type == 7)
                    {
                        // Command 7 clears every slot of the part's car that holds this part, then
                        // closes.
                        Car car = parts2.GetEquipCar();
                        if (car != null)
                        {
                            for (int i = 0; i < car.parts_.Length; i++)
                            {
                                if (car.parts_[i] == parts2)
                                {
                                    car.SetEquip(i, null);
                                }
                            }
                        }
                        UpdatePartsInfoCommand();
                        return Pop();
                    }
                    else if (type == 9)
                    {
                        // Command 9 opens the evolution child for the part. Its result is passed
                        // upward when the child returns.
                        dialog_ = new SubForm(TYPE_EVOLUTION_WINDOW);
                        dialog_.data_ = new DataPack(parts2);
                        return Push(dialog_);
                    }
                    else if (type == 8)
                    {
                        // Command 8 asks for confirmation with the name and price. dialogId_ 100
                        // links the answer to the sale branch at the top of this method.
                        dialog_ = MakeDialog(LT("<0>を<1>で\n売却します", LT(parts2.GetName()) + "\t" + YEN(parts2.GetPurchasePrice())), BUTTONSTR_HAI_IIE);
                        dialog_.dialogId_ = 100;
                        return Push(dialog_);
                    }
                }
            }
            finally
            {
                swipeBox_.CancelDecide();
            }
        }
        else if (apdat_.IsPushSoftLabel(3))
        {
            return Pop();
        }

        return true;
    }

    /// <summary>
    /// Skill level-up effect. frame_ drives a sound effect at frame 1 and a jingle at frame 10.
    /// Once switch1_ is set, a pulse ends event 453, runs reserved tasks, autosaves and closes with
    /// value1_.
    /// </summary>
    private bool TYPE_LVUP_SKILL_Update()
    {
        frame_++;
        // A value2_ of 1 set on one update is moved on to 2 at the start of the next update.
        if (value2_ == 1)
            value2_ = 2;
        if (frame_ == 1)
        {
            apdat_.PlaySe(7);
        }
        if (frame_ == 10)
        {
            apdat_.PlayJingle(5, 20);
        }
        if (switch1_)
        {
            apdat_.resCom_.seb[4].Frame();
            if (canvas_.CheckKeyPulse(1048576))
            {
                value2_ = 1;
                switch1_ = true;
                apdat_.EndEvent(453);
                apdat_.ProcessReserveTask();
                apdat_.AutoSave();
                return Pop(value1_);
            }
        }
        return true;
    }

    /// <summary>
    /// Skill selection list. The handler clears dialog_ without reading its result. For
    /// TYPE_LVUP_SKILL_SELECT, a pulse on a valid entry pays research points and opens the level-up
    /// effect. Other form types that share this handler simply close on a pulse.
    /// </summary>
    private bool TYPE_LVUP_SKILL_SELECT_Update()
    {
        if (dialog_ != null)
        {
            dialog_ = null;
        }

        if (canvas_.CheckKeyPulse(1048576))
        {
            // Entries of -1 in list1_ are empty rows, and select_ must be inside list1_ before it
            // is used as an index.
            if (select_ < list1_.Length && list1_[select_] != -1)
            {
                if (type_ == TYPE_LVUP_SKILL_SELECT)
                {
                    SkillData data = apdat_.skillData_[list1_[select_]];
                    // The cost is looked up for the next skill level. A cost of -1 means no
                    // further level is defined, so the pulse does nothing.
                    int needPoint = data.GetLevelupData(chara_, chara_.skillLevels_[data.id_] + 1);
                    if (needPoint != -1)
                    {
                        // Points are checked against save_.ints[21] before anything is deducted.
                        // If a level needs 30 and 20 are held, only the message form is pushed.
                        if (needPoint > apdat_.save_.ints[21])
                        {
                            return Push(LT("<pic=pt>研究データが足りません"), 1, needPoint);
                        }
                        apdat_.SubPoint(needPoint);
                        var form = new SubForm(TYPE_LVUP_SKILL);
                        form.skill_ = data;
                        form.chara_ = chara_;
                        return Push(form);
                    }
                }
                else
                {
                    return Pop();
                }
            }
        }
        else if (apdat_.IsPushSoftLabel(3))
        {
            return Pop();
        }

        return true;
    }

    /// <summary>
    /// Mechanic training result. Mode 0 and mode 1 each wait 10 frames. Mode 2 moves pending
    /// experience into characters a little per frame, and mode 3 waits for a pulse. Each qlist1_
    /// row holds the character index, the experience still to give, the levels gained and a
    /// levelled flag.
    /// </summary>
    private bool TYPE_MEC_TRAINING_RESULT_Update()
    {
        frame_++;
        if (mode_ == 0 && frame_ >= 10)
        {
            mode_ = 1;
            frame_ = 0;
        }
        if (mode_ == 1 && frame_ >= 10)
        {
            mode_ = 2;
            frame_ = 0;
        }
        if (mode_ == 2)
        {
            bool end = true;
            for (int i = 0; i < qlist1_.Length; i++)
            {
                int[] data = qlist1_[i];
                int lostExp = data[1];
                if (lostExp <= 0)
                {
                    continue;
                }
                end = false;
                Character character = apdat_.characters_[data[0]];
                // The step per frame is lostExp / 20, with ClampMin at 4 and ClampMax at the
                // remaining amount. For example, 100 remaining gives 5, 30 gives 4 and 3 gives 3,
                // so small amounts still finish quickly.
                int addExp = AppData.ClampMin(lostExp / 20, 4);
                int needExp = character.GetNextExp();
                // A next-exp of -1 means no further level. The whole remainder is consumed at once
                // and is not added to the character.
                if (needExp == -1)
                {
                    addExp = lostExp;
                }
                addExp = AppData.ClampMax(addExp, lostExp);
                data[1] -= addExp;
                if (needExp != -1)
                {
                    character.exp_ += addExp;
                    // The loop allows several level-ups from one step, and the surplus carries
                    // over. For example, exp 90 with a need of 100 plus a step of 20 becomes level
                    // + 1 with exp 10.
                    while (needExp <= character.exp_ && needExp != -1)
                    {
                        character.exp_ -= needExp;
                        character.level_++;
                        needExp = character.GetNextExp();
                        apdat_.PlaySe(7);
                        data[2]++;
                        data[3] = 1;
                    }
                }
            }
            // The mode advances only when every row has no experience left.
            if (end)
            {
                mode_ = 3;
                frame_ = 0;
            }
        }
        if (mode_ == 3)
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                // Only characters that gained at least one level are listed, as pairs of id and
                // levels gained. The TYPE_LEVELUP form is pushed through apdat_ before this form
                // pops.
                Vector ary = new Vector();
                for (int i = 0; i < qlist1_.Length; i++)
                {
                    if (qlist1_[i][2] <= 0)
                    {
                        continue;
                    }
                    Character character = apdat_.characters_[qlist1_[i][0]];
                    ary.Add(new int[] {
                        character.id_,
                        qlist1_[i][2],
                    });
                }
                if (ary.Size() > 0)
                {
                    var form = new SubForm(TYPE_LEVELUP);
                    form.ary1_ = ary;
                    apdat_.Push(form);
                }
                return Pop();
            }
        }
        return true;
    }

    /// <summary>
    /// Read-only screen: soft label 3 is the only way to close it.
    /// </summary>
    private bool TYPE_MEC_TRAINING_PLAN_Update()
    {
        if (apdat_.IsPushSoftLabel(3))
        {
            return Pop();
        }
        return true;
    }

    /// <summary>
    /// Present screen. list1_[1] and list1_[2] are the frames for the sound effect and the jingle.
    /// A pulse either skips the animation ahead to the jingle frame or, once switch1_ is set, moves
    /// every audience gift into the Store.
    /// </summary>
    private bool TYPE_PRESENT_Update()
    {
        frame_++;

        int waitCount = list1_[0];
        int seFrame1 = list1_[1];
        int seFrame2 = list1_[2];
        if (frame_ == seFrame1)
        {
            apdat_.PlaySe(7);
        }
        if (frame_ == seFrame2)
        {
            apdat_.PlayJingle(5, 20);
        }

        if (canvas_.CheckKeyPulse(1048576))
        {
            if (switch1_)
            {
                var store = Store.GetInstance();
                for (int i = 0; i < apdat_.audienceGifts_.Count; i++)
                {
                    // Each gift entry holds a DataPack in slot 1. opt_[0] is the quantity added to
                    // the Store. Items carrying flag 256 that are not yet on shop sale start their
                    // sale.
                    var object1 = (DataPack)apdat_.audienceGifts_[i][1];
                    var item = object1.Get<ItemData>();
                    store.Add(item, object1.opt_[0]);
                    if (item.Check(256L) && !item.shopSale_)
                    {
                        item.StartShopSale(false);
                    }
                }
                // The list is cleared after the loop so the gifts cannot be added twice, and the
                // save happens after the Store change.
                apdat_.audienceGifts_.Clear();
                apdat_.AutoSave();
                return Pop();
            }
            else if (frame_ > 5 && frame_ < seFrame2)
            {
                apdat_.PlayJingle(5, 20);
                frame_ = seFrame2;
            }
        }
        return true;
    }

    /// <summary>
    /// Technology level-up effect: a jingle at frame 20, confetti created at frame 25 and updated
    /// every frame. switch1_ latches once frame_ reaches the TYPE_TRAINING constant.
    /// </summary>
    private bool TYPE_TECHNOLOGY_LVUP_Update()
    {
        frame_++;
        if (frame_ == 25)
        {
            CreateConfetti();
        }
        if (frame_ == 20)
        {
            apdat_.PlayJingle(5, 20);
        }
        UpdateConfetti();

        if (frame_ >= TYPE_TRAINING)
        {
            switch1_ = true;
        }
        if (switch1_)
        {
            apdat_.resCom_.seb[4].Frame();
            if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
            {
                // Reaching levelMax_ also fires event 312 with the technology name before the
                // rank-up bonus is applied.
                if (technology_.level_ >= technology_.levelMax_)
                {
                    apdat_.ExecEvent(312, technology_.name_, null);
                }
                apdat_.ExecuteRankupBonus(true);
                return Pop();
            }
        }

        return true;
    }

    /// <summary>
    /// Technology list. Returning from the TECH_UPGRADE child moves the selection to the option
    /// that the child was showing. A result of 0 then starts a lab task for that technology and
    /// closes this screen.
    /// </summary>
    private bool TYPE_TECHNOLOGY_Update()
    {
        if (dialog_ != null)
        {
            if (dialog_.type_ == TYPE_TECH_UPGRADE)
            {
                // The child's list1_[page_] is an option id. select_ moves to the matching entry
                // here, and if no entry matches, select_ keeps its old value.
                int techOptionId = dialog_.list1_[dialog_.page_];
                for (int i = 0; i < list1_.Length; i++)
                {
                    if (list1_[i] == techOptionId)
                    {
                        select_ = i;
                    }
                }
                ScrollUpdate(list1_.Length, 6);

                if (dialog_.result_ == 0)
                {
                    // The task uses list1_[select_] after the sync above, so it targets the
                    // technology last shown in the child. Init, adding the work time and Start run
                    // in that order on the building's laboTask_.
                    TechnologyData technology = apdat_.technologyData_[list1_[select_]];
                    LaboTask labo = building_.laboTask_;
                    labo.Init(0, new DataPack(technology));
                    labo.AddWorkTaskTechnology(LaboTask.GetWorkTimeTechnology(technology));
                    labo.Start();
                    apdat_.PlaySe(45);
                    return Pop(dialog_.result_);
                }
            }
            dialog_ = null;
        }

        Store store = Store.GetInstance();

        ScrollControl(list1_.Length, 6);

        ItemData panel = apdat_.itemData_[200];

        if (canvas_.CheckKeyPulse(1048576))
        {
            int id = list1_[select_];
            if (id != -1)
            {
                TechnologyData technology = apdat_.technologyData_[id];
                // The upgrade child opens only while the level is below the limit from
                // GetLevelLimit(null).
                if (technology.level_ < technology.GetLevelLimit(null))
                {
                    dialog_ = new SubForm(TYPE_TECH_UPGRADE);
                    dialog_.building_ = building_;
                    dialog_.technology_ = technology;
                    return Push(dialog_);
                }
            }
        }
        else if (apdat_.IsPushSoftLabel(3))
        {
            return Pop();
        }

        return true;
    }

    /// <summary>
    /// Nitro amount picker. Row 0 changes value1_ in steps of a tenth of the nitro maximum, clamped
    /// to list1_[0]..list1_[1]. Row 1 confirms, and soft label 3 cancels from either row with 0.
    /// </summary>
    private bool TYPE_NITRO_CHARGE_Update()
    {
        if (select_ == 0)
        {
            int max = car_.GetNitroMax();
            // For example, a max of 250 gives steps of 25, and a max below 10 gives a step of 0,
            // so the value cannot change. If both directions repeat in one frame, the right
            // direction wins because it is assigned last.
            int add = max / 10;
            int value = 0;
            if (canvas_.CheckKeyRepeat(65536))
            {
                value = -add;
            }
            if (canvas_.CheckKeyRepeat(262144))
            {
                value = add;
            }
            this.value1_ = AppData.Clamp(this.value1_ + value, this.list1_[0], this.list1_[1]);
        }
        else if (select_ == 1)
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                // Returns the difference from the current charge, not the chosen total. For
                // example, choosing 200 with nitro_ at 120 returns 80.
                return Pop(value1_ - car_.nitro_);
            }
        }
        if (apdat_.IsPushSoftLabel(3))
        {
            return Pop(0);
        }
        return true;
    }

    /// <summary>
    /// Car design session for form types 100, 102 and 104. Phases are rolled with random texts, and
    /// each phase sets a count and an interval of launched items. When an item lands, it bumps one
    /// qlist1_ row. When the last phase is done and every animation has finished, a pulse adds the
    /// totals to the car.
    /// </summary>
    private bool TYPE_DESIGN_Update()
    {
        bool next = type_ == 100;
        bool design2 = type_ == 104;

        int loop = 1;
        // Holding key state 1048576 runs the whole step up to 5 times per frame to fast-forward.
        if (canvas_.CheckKeyState(1048576))
            loop = 5;
        for (int i = 0; i < loop; i++)
        {
            int se = -1;
            if (switch1_)
            {
                se = 1;
            }
            else
            {
                se = SubForm.TYPE_GARAGE;
            }
            apdat_.PlayBgm(se);

            // A negative frame_ is a start delay. The return exits the whole method, so even
            // during fast-forward only one delay tick passes per frame.
            if (frame_ < 0)
            {
                frame_++;
                return true;
            }

            bool begin = false;
            // list2_[0] is a small state machine, with list2_[1] as its tick count. State 0 waits
            // 10 ticks and then becomes state 1, where the next phase may be chosen. A launch sets
            // state 2, which returns to 1 after half the launch interval and raises begin. The
            // TYPE_DESIGNER_SELECT value marks the finished session.
            list2_[1]++;
            if (list2_[0] == 0)
            {
                if (list2_[1] >= 10)
                {
                    list2_[0] = 1;
                    list2_[1] = 0;
                }
            }
            else if (list2_[0] == 2 && list2_[1] >= list1_[6] / 2)
            {
                list2_[0] = 1;
                list2_[1] = 0;
                begin = true;
            }

            // Extra motion used only by type 104. list1_[12] is a per-tick speed subtracted from
            // list1_[10], list1_[11] is eased through list1_[13]..list1_[16], and ary2_ holds
            // short-lived entries of x, y, speed and age.
            if (type_ == 104)
            {
                var state = list2_[0];
                var count = list2_[1];
                if (state != TYPE_DESIGNER_SELECT)
                {
                    // While running, the speed starts at 5 and grows by 1 per tick up to 6 +
                    // max(list1_[0] - 1, 0). From phase 4 on, 3 is added after the cap. For
                    // example, at phase 4 the cap is 9, and each tick the speed is re-capped to 9
                    // and then becomes 12.
                    if (list1_[12] == 0)
                    {
                        list1_[12] = 5;
                    }
                    list1_[12] = AppData.ClampMax(list1_[12] + 1, 6 + AppData.ClampMin(list1_[0] - 1, 0));
                    if (list1_[0] >= 4)
                    {
                        list1_[12] += 3;
                    }
                }
                else
                {
                    // After the session finishes, the speed decays to 95 percent per tick with
                    // integer division. For example, 12 becomes 11, and 1 becomes 0.
                    list1_[12] = list1_[12] * 95 / 100;
                }
                list1_[10] -= list1_[12];
                // list1_[13] steps from 1 up to list1_[16] and then resets to 0, which allows a
                // new ease to start.
                if (list1_[13] > 0)
                {
                    list1_[13]++;
                    if (list1_[13] > list1_[16])
                    {
                        list1_[13] = 0;
                    }
                }
                // Each entry's speed drops to 30 percent per tick, and its x moves by that speed.
                // The entry is removed at age 10. The loop runs backward so removals do not skip
                // entries.
                for (int index = ary2_.Size() - 1; index >= 0; index--)
                {
                    var dat = (int[])ary2_.ElementAt(index);
                    dat[2] = dat[2] * 30 / 100;
                    dat[0] -= dat[2];
                    dat[3]++;
                    if (dat[3] >= 10)
                    {
                        ary2_.RemoveElementAt(index);
                    }
                }

                // A new ease starts only on a begin tick with no ease running. Its length is 10 -
                // list1_[0], halved when starting from 0, and its change is 7 pointing away from
                // the current sign. For example, phase 2 from 0 gives 4 steps of +7, and phase 2
                // from 3 gives 8 steps of -7.
                if (list1_[13] <= 0 && begin)
                {
                    list1_[13] = 1;
                    list1_[14] = list1_[11];
                    list1_[16] = 10 - list1_[0];
                    if (list1_[14] == 0)
                    {
                        list1_[16] /= 2;
                    }
                    list1_[15] = 7;
                    if (list1_[14] > 0)
                    {
                        list1_[15] = -list1_[15];
                    }
                    // The new entry's y is the start value moved 2 down when it is zero or
                    // positive, and 2 up otherwise. Its x sits 10 behind the current list1_[10].
                    int y = list1_[14];
                    if (list1_[14] >= 0)
                    {
                        y -= 2;
                    }
                    else
                    {
                        y += 2;
                    }
                    ary2_.Add(new int[] { list1_[10] - 10, y, list1_[12], 0 });

                    // This bubble sort keeps ary2_ ordered by ascending y, swapping neighbours
                    // through Util.ArrayChange.
                    for (int i1 = 0; i1 < ary2_.Size() - 1; i1++)
                    {
                        for (int i2 = ary2_.Size() - 1; i2 > i1; i2--)
                        {
                            var value1 = (int[])ary2_.ElementAt(i2 - 1);
                            var value2 = (int[])ary2_.ElementAt(i2);
                            if (value1[1] > value2[1])
                            {
                                Util.ArrayChange(ary2_, i2 - 1, i2);
                            }
                            
                        }
                    }
                    
                }
                if (list1_[13] > 0)
                {
                    list1_[11] = Graph.Easing(list1_[14], list1_[15], list1_[16], list1_[13], TYPE_TRAINING);
                }
            }

            // The text is cleared when the countdown is 10 ticks from the next phase and the final
            // phase has not been chosen.
            if (list1_[3] == 10 && list1_[1] == 0)
            {
                text_ = string.Empty;
            }
            // A new phase is chosen only when the countdown list1_[3] has reached 0 and the state
            // machine is in state 1.
            if (list1_[3] == 0 && list2_[0] == 1)
            {
                int point = list1_[2];
                string carName = car_.GetData().name_;
                string driveName = car_.GetDrive().name_;
                bool waitAll = false;
                // A positive list1_[17] turns phase 2 into a shortcut. point and the tier
                // list1_[4] come from Graph.Easing over list1_[17] - 1, and the text index is 18
                // plus tier minus 1.
                if (list1_[0] == 2 && list1_[17] > 0)
                {
                    list1_[0]++;

                    point = Graph.Easing(40, 300, 8, list1_[17] - 1, 0);
                    list1_[4] = Graph.Easing(1, 3, 7, list1_[17] - 1, 0);
                    text_ = GetPhaseText(18 + list1_[4] - 1);
                }
                else if (list1_[1] == 1)
                {
                    waitAll = true;
                }
                else
                {
                    list1_[0]++;
                    int phase = list1_[0];
                    if (phase == 1)
                    {
                        text_ = GetPhaseText(0);
                        list1_[4] = 1;
                    }
                    if (phase == 2)
                    {
                        // Phase 2 can end the session early when point is at most 50 and
                        // Util.Random(2) gives 0 or less, and it always ends when save_.ints[19]
                        // is 1.
                        if ((point <= 50 && Util.Random(2) <= 0) || apdat_.save_.ints[19] == 1)
                        {
                            if (Util.Random(2) == 0)
                            {
                                text_ = GetPhaseText(1);
                                list1_[4] = 1;
                            }
                            else
                            {
                                text_ = GetPhaseText(2);
                                list1_[4] = 2;
                            }
                            list1_[1] = 1;
                        }
                        else
                        {
                            if (Util.Random(2) == 0)
                            {
                                text_ = GetPhaseText(3);
                                list1_[4] = 1;
                            }
                            else
                            {
                                text_ = GetPhaseText(4);
                                list1_[4] = 2;
                            }
                        }
                    }
                    // With the shortcut in use, the counter runs one ahead. A counter of 4 runs
                    // the phase 3 rules, and 5 runs the phase 4 rules.
                    if (list1_[17] > 0)
                    {
                        phase--;
                    }
                    if (phase >= 3)
                    {
                        if (phase == 3)
                        {
                            // Phase 3 ends the session on a low-point roll or a Random(9) of 0,
                            // choosing tier 1 or 2. Otherwise it continues with tier 2 or 3.
                            if ((point <= 100 && Util.Random(3) <= 1) || Util.Random(9) == 0)
                            {
                                if (Util.Random(2) == 0)
                                {
                                    text_ = GetPhaseText(5);
                                    list1_[1] = 1;
                                    list1_[4] = 1;
                                }
                                else
                                {
                                    text_ = GetPhaseText(6);
                                    list1_[1] = 1;
                                    list1_[4] = 2;
                                }
                            }
                            else
                            {
                                if (Util.Random(2) == 0)
                                {
                                    text_ = GetPhaseText(7);
                                    list1_[4] = 2;
                                }
                                else
                                {
                                    text_ = GetPhaseText(8);
                                    list1_[4] = 3;
                                }
                            }
                        }
                        else if (phase == 4)
                        {
                            // Phase 4 ends with text 9 when point is at or below the
                            // TYPE_RIVALRACE_RESULT constant or Random(12) gives 0. Otherwise it
                            // continues with tier 2 or 3.
                            if (point <= TYPE_RIVALRACE_RESULT || Util.Random(12) == 0)
                            {
                                text_ = GetPhaseText(9);
                                list1_[1] = 1;
                                list1_[4] = 2;
                            }
                            else
                            {
                                if (Util.Random(2) == 0)
                                {
                                    text_ = GetPhaseText(9);
                                    list1_[4] = 2;
                                }
                                else
                                {
                                    text_ = GetPhaseText(10);
                                    list1_[4] = 3;
                                }
                            }
                        }
                        else if (phase == 5)
                        {
                            // Phase 5 always ends the session, with tier 2 or 3.
                            if (Util.Random(2) == 0)
                            {
                                text_ = GetPhaseText(11);
                                list1_[4] = 2;
                                list1_[1] = 1;
                            }
                            else
                            {
                                text_ = GetPhaseText(12);
                                list1_[4] = 3;
                                list1_[1] = 1;
                            }
                        }
                    }
                    
                }
                if (!waitAll)
                {
                    // The tier sets the launch interval list1_[6] and the count list1_[5]. Tier 1
                    // uses an interval of 6 or 5 with 3 to 5 items. Tier 2 uses 4 or 3 with larger
                    // counts. Tier 3 always uses 3, and its count grows with point.
                    if (list1_[4] == 1)
                    {
                        if (point <= 50 || Util.Random(3) <= 1)
                        {
                            list1_[6] = 6;
                            list1_[5] = 3 + Util.Random(2);
                        }
                        else
                        {
                            list1_[6] = 5;
                            list1_[5] = 4 + Util.Random(2);
                        }
                    }
                    if (list1_[4] == 2)
                    {
                        if (point <= 100 || Util.Random(3) <= 1)
                        {
                            list1_[6] = 4;
                            list1_[5] = 5 + Util.Random(3);
                        }
                        else
                        {
                            if (point > TYPE_RIVALRACE_RESULT)
                            {
                                list1_[6] = 4;
                                list1_[5] = 6 + Util.Random(4);
                            }
                            else
                            {
                                list1_[6] = 3;
                                list1_[5] = 8 + Util.Random(8);
                            }
                        }
                    }
                    if (list1_[4] == 3)
                    {
                        if (point < TYPE_RIVALRACE_RESULT)
                        {
                            list1_[6] = 3;
                            list1_[5] = 9 + Util.Random(6);
                        }
                        else
                        {
                            list1_[6] = 3;
                            if (point < 230)
                            {
                                // For a point under 230 the count is 10 + Random(6) + point / 25,
                                // so point 200 adds 8. At 230 or more it is 22 + Random(6) +
                                // (point - 230) * 25 / 600, so point 830 adds 25.
                                list1_[5] = 10 + Util.Random(6) + point / 25;
                            }
                            else
                            {
                                list1_[5] = 22 + Util.Random(6) + (point - 230) * 25 / 600;
                            }
                        }
                    }
                    // Countdown to the next phase: count times interval, plus 20, plus 5 per
                    // phase. For example, 5 items every 4 ticks in phase 2 gives 20 + 20 + 10 =
                    // 50.
                    list1_[3] = list1_[5] * list1_[6] + 20 + list1_[0] * 5;
                }
            }
            else
            {
                if (list1_[3] > 0)
                {
                    list1_[3]--;
                }
            }

            if (list1_[5] > 0)
            {
                // An item launches when the interval countdown list1_[7] is 0. tireId is picked
                // from Random(7) with thresholds that depend on the form type, and it stays 0 when
                // no threshold matches. It later selects the qlist1_ row that the item credits.
                if (list1_[7] == 0)
                {
                    int tireId = 0;
                    int random = Util.Random(7);
                    if (type_ == 100)
                    {
                        if (random <= 2)
                        {
                            tireId = 1;
                        }
                        else if (random <= 5)
                        {
                            tireId = 2;
                        }
                        else if (random <= 6)
                        {
                            tireId = 3;
                        }
                    }
                    else if (type_ == 102)
                    {
                        if (random <= 4)
                        {
                            tireId = 3;
                        }
                        else if (random <= 6)
                        {
                            tireId = 1;
                        }
                    }
                    else if (type_ == 104)
                    {
                        if (random <= 4)
                        {
                            tireId = 2;
                        }
                        else if (random <= 6)
                        {
                            tireId = 3;
                        }
                    }

                    // The interval reloads only while items remain, so the countdown stays 0 after
                    // the last launch.
                    list1_[5]--;
                    if (list1_[5] > 0)
                    {
                        list1_[7] = list1_[6];
                    }

                    // Item layout: row id, vertical offset, tick counter, and direction state 1
                    // for rising.
                    var item = new int[] {
                        tireId,
                        0,
                        0,
                        1,
                    };
                    ary1_.AddElement(item);
                    if (list2_[0] == 1)
                    {
                        list2_[0] = 2;
                        list2_[1] = 0;
                    }
                }
                else
                {
                    list1_[7]--;
                }
            }

            // A rising item moves 3 per tick. Once below -55 (after 19 ticks, at -57) it turns to
            // state 2 and falls back. It is removed when the offset passes above 0.
            for (int index = ary1_.Size() - 1; index >= 0; index--)
            {
                var dat = (int[])ary1_.ElementAt(index);
                if (dat[3] == 1)
                {
                    dat[2]++;
                    dat[1] -= 3;
                }
                else
                {
                    dat[2]--;
                    dat[1] += 3;
                }
                if (dat[3] == 1 && dat[1] < -55)
                {
                    dat[3] = 2;
                }
                if (dat[3] == 2 && dat[1] > 0)
                {
                    ary1_.RemoveElementAt(index);
                    int id = dat[0];
                    // Each landed item adds one point to its row. If the row's animation is at
                    // step 1 to 3, the point is added now, because restarting the animation would
                    // skip its step-4 credit. Otherwise step 4 of the new animation adds the
                    // point.
                    if (qlist1_[id][1] >= 1 && qlist1_[id][1] <= 3)
                    {
                        qlist1_[id][0]++;
                    }
                    qlist1_[id][1] = 1;
                }
            }
            // The session finishes once the final phase is chosen, no item is in flight and every
            // row animation is idle. switch1_ makes the closing text and the state change happen
            // only once.
            if (list1_[1] == 1)
            {
                bool isAllOk = true;
                if (ary1_.Size() > 0)
                {
                    isAllOk = false;
                }
                for (int i1 = 0; i1 < qlist1_.Length; i1++)
                {
                    if (qlist1_[i1][1] > 0)
                    {
                        isAllOk = false;
                    }
                }
                if (isAllOk && !switch1_)
                {
                    switch1_ = true;
                    if (list1_[0] <= 3)
                    {
                        if (Util.Random(2) == 0)
                        {
                            text_ = GetPhaseText(13);
                        }
                        else
                        {
                            text_ = GetPhaseText(14);
                        }
                    }
                    else if (list1_[0] == 4)
                    {
                        if (Util.Random(2) == 0)
                        {
                            text_ = GetPhaseText(15);
                        }
                        else
                        {
                            text_ = GetPhaseText(16);
                        }
                    }
                    else if (list1_[0] >= 5)
                    {
                        text_ = GetPhaseText(17);
                    }
                    // Setting the finished state also stops the type 104 speed growth and starts
                    // its decay.
                    list2_[0] = TYPE_DESIGNER_SELECT;
                    list2_[1] = 0;
                    list2_[2] = 0;
                }
            }
            for (int index = 0; index < qlist1_.Length; index++)
            {
                if (qlist1_[index][1] == 0)
                {
                    continue;
                }
                // Row animations count up from 1 and add their point at step 4. They reset to idle
                // after DESIGN_PARAM_ANIM.Length steps.
                qlist1_[index][1]++;
                if (qlist1_[index][1] == 4)
                {
                    qlist1_[index][0]++;
                }
                if (qlist1_[index][1] > DESIGN_PARAM_ANIM.Length)
                {
                    qlist1_[index][1] = 0;
                }
            }

            if (switch1_)
            {
                if (canvas_.CheckKeyPulse(1048576))
                {
                    // On the closing pulse, every row total goes into car_.speck_. Rows 1 to 3
                    // also go into columns 0 to 2 of showCarStatus_ for each group driving this
                    // car.
                    for (int i1 = 0; i1 < qlist1_.Length; i1++)
                    {
                        car_.speck_[i1] += qlist1_[i1][0];
                    }
                    for (int i1 = 0; i1 < apdat_.groups_.Length; i1++)
                    {
                        if (apdat_.groups_[i1].car_ != car_)
                        {
                            continue;
                        }
                        apdat_.frmGame_.showCarStatus_[i1][0] += qlist1_[1][0];
                        apdat_.frmGame_.showCarStatus_[i1][1] += qlist1_[2][0];
                        apdat_.frmGame_.showCarStatus_[i1][2] += qlist1_[3][0];
                    }
                    return Pop();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Designer picker cycling through character indexes in list1_. A pulse opens the matching
    /// design form: TYPE_DESIGNER_SELECT opens 100, 101 opens 102 and 103 opens 104. When that form
    /// returns, in any way, this picker takes the child's car_ and closes with 0.
    /// </summary>
    private bool TYPE_DESIGNER_SELECT_Update()
    {
        if (dialog_ != null)
        {
            car_ = dialog_.car_;
            return Pop(0);
        }

        if (canvas_.CheckKeyRepeat(65536))
        {
            // The wrap-around works as in the part list. With 3 designers, left from 0 gives 2.
            // Left takes precedence when both directions repeat.
            page_ = (page_ - 1 + list1_.Length) % list1_.Length;
        }
        else if (canvas_.CheckKeyRepeat(262144))
        {
            page_ = (page_ + 1 + list1_.Length) % list1_.Length;
        }
        if (canvas_.CheckKeyPulse(1048576))
        {
            if (type_ == TYPE_DESIGNER_SELECT)
            {
                dialog_ = new SubForm(100);
            }
            if (type_ == 101)
            {
                dialog_ = new SubForm(102);
            }
            if (type_ == 103)
            {
                dialog_ = new SubForm(104);
            }
            // The child receives the car, kit, drive, data and group, along with the designer
            // currently shown.
            dialog_.car_ = car_;
            dialog_.carData_ = carData_;
            dialog_.kit_ = kit_;
            dialog_.drive_ = drive_;
            dialog_.data_ = data_;
            dialog_.chara_ = apdat_.characters_[list1_[page_]];
            dialog_.group_ = group_;
            return Push(dialog_);
        }
        else if (apdat_.IsPushSoftLabel(3))
        {
            return Pop();
        }
        // Key pulse 33554432 opens skill info for the shown character without leaving the picker.
        if (canvas_.CheckKeyPulse(33554432))
        {
            var form = new SubForm(TYPE_SKILL_INFO);
            form.chara_ = apdat_.characters_[list1_[page_]];
            return Push(form);
        }
        return true;
    }

    /// <summary>
    /// Garage tabs chosen by page_. Tab 0 lists car indexes plus a -1 entry for a new car, tab 1
    /// lists car kits to develop, and later tabs list parts from dataTable_[page_ - 1]. The first
    /// two tabs show 3 rows per screen, and the others show 6.
    /// </summary>
    private bool TYPE_GARAGE_LIST_Update()
    {
        frame_++;
        int lineMax = (page_ == 0 || page_ == 1) ? 3 : 6;
        List<DataPack> dataList = null;
        if (page_ > 0)
        {
            dataList = dataTable_[page_ - 1].List;
        }
        if (dialog_ != null)
        {
            if (dialog_.type_ == TYPE_PARTS_INFO)
            {
                if (dialog_.result_ != -1)
                {
                    return Pop(dialog_.result_);
                }
                // After the part info child returns -1, the tab is pruned to parts still equipped
                // on some garage car or held as type 1 Store stock, so sold parts disappear. The
                // part the child was last showing is then reselected, or row 0 if it is gone.
                Parts preDecidedParts = null;
                if (dialog_.ary1_.Size() > 0 && 0 <= dialog_.page_ && dialog_.page_ < dialog_.ary1_.Size())
                {
                    preDecidedParts = (Parts)dialog_.ary1_.ElementAt(dialog_.page_);
                }

                List<Parts> equipList = new List<Parts>();
                foreach (var car in apdat_.garage_)
                {
                    foreach (var parts in car.parts_)
                    {
                        if (parts != null)
                        {
                            equipList.Add(parts);
                        }
                    }
                }
                foreach (var data in store_.stock_)
                {
                    if (data != null && data.type_ == 1)
                    {
                        equipList.Add(data.Get<Parts>());
                    }
                }
                // Removal runs backward so indexes of unchecked rows stay valid.
                for (int index = dataList.Count - 1; index >= 0; index--)
                {
                    if (!equipList.Contains(dataList[index].Get<Parts>()))
                    {
                        dataList.RemoveAt(index);
                    }
                }

                int value = 0;
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (dataList[i].Get<Parts>() == preDecidedParts)
                    {
                        value = i;
                        break;
                    }
                }

                select_ = AppData.ClampMin(value, 0);
                ScrollUpdate(dataList.Count, lineMax);
            }
            else if (dialog_.type_ == TYPE_GARAGE)
            {
                if (dialog_.result_ != -1)
                {
                    return Pop(dialog_.result_);
                }
                // After the car child returns -1, list1_ is rebuilt as 0..count-1 with -1 at the
                // end, which keeps the new-car entry last. select_ follows the child's page_.
                Vector ary = new Vector();
                for (int i = 0; i < apdat_.garage_.Count; i++)
                {
                    ary.Add(new java.lang.JInteger(i));
                }
                ary.Add(new java.lang.JInteger(-1));
                list1_ = apdat_.IntegerVectorToIntAry(ary);
                select_ = AppData.ClampMin(dialog_.page_, 0);
                ScrollUpdate(list1_.Length, lineMax);
            }
            else
            {
                if (dialog_.type_ == 30 && dialog_.result_ != -1)
                {
                    return Pop(dialog_.result_);
                }
            }
            dialog_ = null;
        }
        // A tab change resets the scroll and the selection and clears the map marker.
        if (swipeBox_ != null && swipeBox_.GetDecide() != -1)
        {
            page_ = swipeBox_.GetDecide();
            scrollValue_ = 0;
            select_ = 0;
            swipeBox_.CancelDecide();
            GameView.ClearMarker();
        }
        // Recomputed because page_ may have just changed, which alters the row count and the data
        // source.
        lineMax = (page_ == 0 || page_ == 1) ? 3 : 6;
        if (page_ > 0)
        {
            dataList = dataTable_[page_ - 1].List;
        }

        int max = page_ == 0 ? list1_.Length : dataList.Count;
        ScrollControl(max, lineMax);

        if (canvas_.CheckKeyPulse(1048576))
        {
            if (max > 0)
            {
                if (page_ == 0)
                {
                    // The -1 entry creates a new car only while GetCarTotal is below GetCarMax.
                    // Otherwise a message is pushed.
                    if (list1_[select_] == -1)
                    {
                        if (apdat_.GetCarMax() <= apdat_.GetCarTotal())
                        {
                            return Push(LT("車庫に空きがありません"));
                        }
                        return Push(dialog_ = new SubForm(30));
                    }
                    else
                    {
                        dialog_ = new SubForm(TYPE_GARAGE);
                        dialog_.page_ = select_;
                        return Push(dialog_);
                    }
                }
                else if (page_ == 1)
                {
                    // Developing a kit checks the money for GetDevelopCarCost(-1) before garage
                    // space. Form 30 then gets the kit and arg1_ 1.
                    long price = apdat_.GetDevelopCarCost(dataList[select_], -1);
                    if (!apdat_.CheckMoney(price))
                    {
                        return Push(LT("お金が足りません"));
                    }
                    else if (apdat_.GetCarMax() <= apdat_.GetCarTotal())
                    {
                        return Push(LT("車庫に空きがありません"));
                    }
                    else
                    {
                        CarKit carKit = dataList[select_].Get<CarKit>();
                        dialog_ = new SubForm(30);
                        dialog_.kit_ = carKit;
                        dialog_.arg1_ = 1;
                        return Push(dialog_);
                    }
                }
                else
                {
                    // The whole tab is passed so the info screen can page through it, with parts_
                    // set to the selected part.
                    Vector ary = new Vector();
                    foreach (DataPack dat in dataList)
                    {
                        ary.Add(dat.Get<Parts>());
                    }
                    dialog_ = new SubForm(TYPE_PARTS_INFO);
                    dialog_.ary1_ = ary;
                    dialog_.parts_ = dataList[select_].Get<Parts>();
                    return Push(dialog_);
                }
            }
        }
        else
        {
            if (apdat_.IsPushSoftLabel(3))
            {
                // Backing out reports -99 to the parent.
                result_ = -99;
                return Pop();
            }
            // Soft label 40 moves the selected car one place up. It requires an index above 0, so
            // neither the first car nor the -1 entry moves. Because list1_ stores positions, [A,
            // B, C] with C selected becomes [A, C, B] with select_ 1, and list1_ needs no rebuild.
            if (apdat_.IsPushSoftLabel(40) && list1_[select_] > 0)
            {
                int select = list1_[select_];
                Car selectCar = apdat_.garage_[select];
                apdat_.garage_.RemoveAt(select);
                apdat_.garage_.Insert(select - 1, selectCar);
                select_--;
                ScrollUpdate(max, lineMax);
                apdat_.PlaySe(49);
            }
        }

        return true;
    }
    }
}
