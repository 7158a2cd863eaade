/*
 * Runs one tick of the main game form as a state machine keyed on state_, and draws its top bar.
 * In state 1 the tick does the timed work: shop and limited-list refreshes, popup scripts, delay
 * events and check scripts. States 1, 6, 8 and 9 also step car-stat displays, repairs, car
 * assignment, humans, game objects, buildings and character offers. Other states handle map
 * extension, circuit choice, travel to the race form, and moving back. Much of the shared data
 * lives in apdat_.save_ slots, so the order of steps within the tick decides what later steps see.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;

using bririlin;
using data;
using form;
using game;
using game.map;
using game.friend;
using main;

using bririlin.common;
using surface;


using JInteger = java.lang.JInteger;
using JRunnable = java.lang.JRunnable;
using Vector = java.util.Vector;
using Config = bririlin.common.cfg.Config;

namespace form
{
    public partial class GameForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Advances the form by one tick. A frameCount above 0 marks a catch-up tick: it skips the
        /// whole tick while dialog_ is set, returns false unless this form is on top, and doesn't
        /// advance the seb frames. Most paths return true. Some paths return false or pass on the
        /// result of Push or ChangeCurrentForm instead.
        /// </summary>
        bool _update(int frameCount)
        {
            // errLine_ is set to a rising marker at checkpoints through the method, so the value
            // left in it shows the last checkpoint passed before an exception.
            this.errLine_ = 1;
            // The script argument fields go back to -1 or null at the start of every tick, so
            // events and scripts run later in this tick don't see values left from an earlier
            // tick.
            this.apdat_.scriptArgCharacter_ = -1;
            this.apdat_.scriptArgMapChip_ = null;
            this.apdat_.scriptArgVisitMoney_ = -1;
            this.apdat_.scriptArgVisitSatisfaction_ = -1;
            this.errLine_ = 2;
            // A dialog pushed on an earlier tick, such as the race ready page in state 2, is
            // cleared here on the next tick with frameCount 0. On catch-up ticks the whole tick is
            // skipped instead. The finally block clears dialog_ even if reading dialogId_ throws.
            if (null != this.dialog_)
            {
                if (0 < frameCount) return true;
                try
                {
                    int id = this.dialog_.dialogId_;
                }
                finally
                {
                    this.dialog_ = null;
                }
            }

            this.errLine_ = 3;

            // The modulo keeps frame_ from overflowing. When frame_ is int.MaxValue - 1, adding 1
            // gives int.MaxValue, which wraps to 0. The staggered checks further down (frame_ %
            // 20, % 100, % 200) then restart from 0.
            this.frame_ = (this.frame_ + 1) % int.MaxValue;

            // totalDays is save slot 3 divided by 3600 with integer division, so 7199 gives 1 and
            // 7200 gives 2. Delay events with an hour_ set are compared against this value.
            int totalDays = apdat_.save_.ints[3] / 3600;

            this.errLine_ = 4;

            this.errLine_ = 5;
            // On catch-up ticks, only the form at the top of formMan_ is updated.
            if (0 < frameCount)
            {
                if (this.formMan_.GetTopForm() != this)
                {
                    return false;
                }
            }

            if (state_ == 1)
            {
                apdat_.UpdateCollabo();
            }

            // Glides the cursor toward a point 30 and 15 pixels from the caught map chip's draw
            // position, eased over 5 steps of catchFrame_. cursorHideWait_ is set to 40 on every
            // such tick. The step that raises catchFrame_ to 6 ends the glide: state 10 returns to
            // state 1, or the build-track flag is cleared.
            if (state_ == 10 || isBuildTrack_)
            {
                int x = catchMapChip_.GetDrawX() + 30;
                int y = catchMapChip_.GetDrawY() + 15;
                x = Graph.Easing(catchStartCursorX_, x, 5, catchFrame_, 0);
                y = Graph.Easing(catchStartCursorY_, y, 5, catchFrame_, 0);
                SetCursor(x, y);
                cursorHideWait_ = 40;
                if (5 < ++catchFrame_)
                {
                    if (state_ == 10)
                    {
                        ChangeState(1);
                    }
                    else
                    {
                        isBuildTrack_ = false;
                    }
                }
            }

            // While a track is being built, nothing after the cursor glide runs for this tick.
            if (isBuildTrack_) return true;

            // Event 100 is run once, with save string 0 as its argument. The tick that starts it
            // returns false and skips the rest.
            if (false == apdat_.CheckAlreadyEvent(100))
            {
                this.apdat_.ExecEvent(100, this.apdat_.save_.strs[0], null);
                return false;
            }

            // Map extension runs as a timeline driven by catchFrame_. On frames 0 to 9 the cursor
            // eases over 8 steps to the middle chip of the range and history recording is stopped.
            // Frames 20, 23 and 28 run Extention phases 0, 1 and 2. From frame 40 on, phase 3 runs
            // and the form returns to state 1.
            if (this.state_ == 11)		// マップ拡張
            {
                Map map = apdat_.mapFactory_;
                // The chip is taken at the first index extentionRange_[1] and the second index
                // extentionRange_[0] + extentionRange_[2] / 2. For example, a range of {4, 2, 6}
                // reads mapchips_[2][7][0].
                MapChip catchSet = map.mapchips_[extentionRange_[1]][extentionRange_[0] + extentionRange_[2] / 2][0];
                int x = catchSet.GetDrawX();
                int y = catchSet.GetDrawY();
                if (catchFrame_ <= 9)
                {
                    x = Graph.Easing(catchStartCursorX_, x, 8, catchFrame_, 0);
                    y = Graph.Easing(catchStartCursorY_, y, 8, catchFrame_, 0);
                    SetCursor(x, y);
                    cursorHideWait_ = 40;
                    apdat_.history_.stop_ = true;	// 履歴取得中断
                }
                if (catchFrame_ == 20)
                {
                    apdat_.mapFactory_.Extention(1, 0);
                    apdat_.PlaySe(50);
                    ResetOffscreen();
                }
                if (catchFrame_ == 23)
                {
                    apdat_.mapFactory_.Extention(1, 1);
                    ResetOffscreen();
                }
                // Each pass through frame 28 uses up one line of extentionLines_. While lines
                // remain, catchFrame_ is set to 19, and the increment below makes it 20 so phases
                // 0 to 2 repeat. With extentionLines_ = 2, the first pass drops it to 1 and loops
                // back; the second drops it to 0 and goes on toward frame 40.
                if (catchFrame_ == 28)
                {
                    apdat_.mapFactory_.Extention(1, 2);
                    if (catchFrame_ == 28)
                    {
                        if (0 < --extentionLines_)
                        {
                            catchFrame_ = 19;
                        }
                    }
                }
                // Once the extension is done, the form returns to state 1, fires event 354 and is
                // moved down with MoveToDown, and history recording resumes.
                if (catchFrame_ >= 40)
                {
                    apdat_.mapFactory_.Extention(1, 3);
                    ChangeState(1);
                    apdat_.ExecEvent(354, null, null);
                    formMan_.MoveToDown(this);
                    apdat_.history_.stop_ = false;	// 履歴取得再開
                }
                // The effects keep animating through the whole extension, because the state-1
                // block below doesn't run in state 11.
                catchFrame_++;
                apdat_.UpdateEffect();
                apdat_.UpdateEffect3D();
            }


            // States 1, 6, 8 and 9 share the simulation that follows. update_ is true only in
            // state 1, so the timed parts run only there: shop sales, popup scripts, delay events,
            // check scripts, auras and reserve skills. Car stats, repairs, humans, buildings and
            // offers step in all four states.
            if (this.state_ == 1 || this.state_ == 6 || this.state_ == 8 || this.state_ == 9)
            {
                bool update_ = this.state_ == 1;
                if (update_)
                {
                    // Every 20 main frames, the limited-time shop, item, lottery and entry lists
                    // are refreshed, and licences whose term is met are found.
                    if (++shopSaleFrame_ % 20 == 0)
                    {
                        this.apdat_.UpdateShopSale(true);
                        this.apdat_.UpdateLimitedItems();
                        this.apdat_.UpdateLimitedLottery();
                        apdat_.UpdateLimitedEntry();
                        apdat_.UpdateLicense();
                    }
                    // mainFrame_ counts only state-1 ticks, unlike frame_, which counts every tick
                    // that gets this far.
                    this.mainFrame_++;
                }

                Appear();


                game.Store store_ = Store.GetInstance();
                store_.Update();
                apdat_.UpdateEffect();
                apdat_.UpdateEffect3D();
                this.errLine_ = 10;
                this.errLine_ = 11;
                this.errLine_ = 12;

                // The two seb entries in resCom_ are advanced only on ticks with frameCount 0, so
                // catch-up ticks don't step them twice.
                if (0 == frameCount)
                {
                    apdat_.resCom_.seb[0].Frame();
                    apdat_.resCom_.seb[1].Frame();
                }

                if (update_)
                {
                    // A buffered popup script is taken only when no popup message is queued, so at
                    // most one is started per tick. The buffer entry is an object array: [0] is
                    // the script data, [1] the message type argument, [2] the text, [3] to [5] are
                    // an optional character, image message and priority, and [6] is the rank.
                    if (apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() > 0)
                    {
                        /* スクリプト取得時新規スクリプトは無視されるので
                         * プリオリティ順が最適な1件だけ取得する*/
                        int fi = int.MinValue;
                        int rank = -1;
                        object[] os = null;
                        // Selects the entry with the highest os[6]. The comparison is strict, so
                        // on a tie the earliest entry wins. For ranks 3, 7, 7 the chosen index is
                        // 1.
                        for (int i = 0; i < apdat_.popupScriptBuffer_.Size(); i++)
                        {
                            os = (object[])apdat_.popupScriptBuffer_.ElementAt(i);
                            if (fi < ((JInteger)os[6]).IntValue())
                            {
                                fi = ((JInteger)os[6]).IntValue();
                                rank = i;
                            }
                        }
                        os = (object[])apdat_.popupScriptBuffer_.ElementAt(rank);
                        apdat_.popupScriptBuffer_.RemoveElementAt(rank);
                        string script = (string)os[2];
                        // The script is run first, with its second argument true only when the
                        // text is empty. A non-empty text is then also queued as a popup message.
                        // Missing trailing fields fall back to no character, no image (-1) and
                        // priority 44.
                        this.apdat_.ExecuteScript((int[])os[0], script.Length == 0, null, null, null);
                        if (script.Length > 0)
                        {
                            int c = -1;	// キャラ
                            int m = -1;	// 画像メッセージ
                            int priority = 44; //優先度
                            if (3 < os.Length) c = ((JInteger)os[3]).IntValue();
                            if (4 < os.Length) m = ((JInteger)os[4]).IntValue();
                            if (5 < os.Length) priority = ((JInteger)os[5]).IntValue();
                            Character chara = null;
                            if (c != -1) chara = apdat_.characters_[c];
                            this.apdat_.AddPopupMessage(((JInteger)os[1]).IntValue(), (string)os[2], chara, m, null, priority);
                        }
                    }

                    // Looks only at the first delay event found that is due within one tick (wait_
                    // at most 1). For it, the 25 touch-guide slots are scanned, and the check
                    // stops at the first visible guide.
                    bool isAnyTouchGuideVisible = false;
                    for (int i = 0; i < this.apdat_.delayEvents_.Count; i++)
                    {
                        if (this.apdat_.delayEvents_[i].wait_ <= 1)
                        {
                            for (int t = 0; t < 25; t++)
                            {
                                if (this.apdat_.IsTouchGuideVisible(t))
                                {
                                    isAnyTouchGuideVisible = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    // While a touch guide is visible, delay events are held back. Save slot 120
                    // counts these held ticks, and once it reaches 200 the events run anyway.
                    if (isAnyTouchGuideVisible)
                    {
                        apdat_.save_.ints[120]++;	//t.間違って操作不能で放置してる間のﾀｲﾑｼﾌﾄ
                        if (apdat_.save_.ints[120] >= 200)
                        {
                            isAnyTouchGuideVisible = false;	// 一定時間で強行
                        }
                    }


                    if (!isAnyTouchGuideVisible)
                    {
                        // Each delay event counts down once per tick. An event with hour_ set
                        // waits until totalDays equals hour_. It then sets hour_ to -1 and starts
                        // counting down on that same tick. Events on other days are skipped
                        // without counting down.
                        int count = this.apdat_.delayEvents_.Count;
                        for (int i = 0; i < count; i++)
                        {
                            DelayEvent de = this.apdat_.delayEvents_.ElementAt(i);
                            if (de.hour_ != -1)
                            {
                                if (totalDays == de.hour_)
                                {
                                    de.hour_ = -1;//今日起動して、起動を待っていたなら今日分を初期化して起動
                                }
                                else
                                {
                                    continue;//起動を待っていたが、チェック対象ではない(今日でない)なら除外
                                }
                            }

                            de.wait_--;
                            // When an event reaches zero it is removed, and i and count are
                            // stepped back so the next event, which slid into index i, isn't
                            // skipped. Every remaining event with a positive interval_ then has
                            // its wait_ passed through AppData.ClampMin, with interval_ as the
                            // minimum argument.
                            if (de.wait_ <= 0)
                            {
                                //カウントダウンが完了したイベントを消去
                                apdat_.delayEvents_.RemoveAt(i);
                                i--;
                                count--;
                                for (int j = 0; j < apdat_.delayEvents_.Count; j++)
                                {
                                    DelayEvent v = apdat_.delayEvents_.ElementAt(j);
                                    if (0 < v.interval_)
                                    {
                                        v.wait_ = AppData.ClampMin(v.wait_, v.interval_);
                                    }
                                }
                                // The event's rideChara_ is written to save slot 8 before its
                                // script runs. The aura event below receives its driver index
                                // through the same slot.
                                apdat_.save_.ints[8] = de.rideChara_;
                                apdat_.ExecuteScript(apdat_.GetDelayScript(de.delayId_), true, de.args_, de.argi_, de.line_);
                            }
                        }
                    }

                    this.errLine_ = 13;
                    // Category 1's scan position is reset to 0 on every tick, while the other
                    // categories keep their position between ticks. Category 0 is never scanned.
                    this.apdat_.checkScriptIndex_[1] = 0;
                    if (0 < this.apdat_.checkScriptWait_)
                    {
                        this.apdat_.checkScriptWait_--;
                    }
                    else
                    {
                        // When the wait has run out, categories are scanned from 1 upward. The
                        // scan stops at the first entry that passes both CheckNotFind and
                        // CheckTerm, and the next scan is then delayed by 40 plus Util.Random(40)
                        // ticks. The matching entry's index is not advanced, so a later scan
                        // starts at that same entry again.
                        bool found = false;
                        int[] index = apdat_.checkScriptIndex_;
                        for (int i = 1; i < this.apdat_.checkScriptData_.Length; i++)
                        {
                            BaseData[] datas = this.apdat_.checkScriptData_[i];
                            while (index[i] < datas.Length)
                            {
                                BaseData d = datas[index[i]];
                                if (d.CheckNotFind() && d.CheckTerm())
                                {
                                    this.apdat_.checkScriptWait_ = 40 + Util.Random(40);
                                    found = true;
                                    break;
                                }
                                index[i]++;
                            }
                            if (found) break;
                        }
                    }
                }

                // The shown car stats move toward the car's speck_ values, with columns 0, 1 and 2
                // reading speck_ 1, 2 and 3. A drop, or a shown value of 0, snaps straight to the
                // new value.
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    if (null == apdat_.groups_[i].car_)
                    {
                        continue;
                    }
                    Car car = apdat_.groups_[i].car_;
                    for (int j = 0; j < showCarStatus_[i].Length; j++)
                    {
                        int specIndex = 1;
                        if (j == 1)
                        {
                            specIndex = 2;
                        }
                        else if (j == 2)
                        {
                            specIndex = 3;
                        }
                        int newValue = car.speck_[specIndex];
                        if (newValue < showCarStatus_[i][j] || showCarStatus_[i][j] == 0)
                        {
                            showCarStatus_[i][j] = newValue;
                        }
                        else if (showCarStatus_[i][j] < newValue)
                        {
                            // A rise moves by a fifth of the gap, passed through ClampMin with 1
                            // as its minimum argument. A shown 100 against a new 150 becomes 110,
                            // then 118, and so on.
                            showCarStatus_[i][j] += AppData.ClampMin((newValue - showCarStatus_[i][j]) / 5, 1);
                        }
                        // A non-zero add marker is cleared once its frame counter goes past 20.
                        // The counter itself is not reset here.
                        if (showCarStatusAdd_[i][j] != 0)
                        {
                            if (20 < ++showCarStatusFrame_[i][j])
                            {
                                showCarStatusAdd_[i][j] = 0;
                            }
                        }
                    }
                }

                if (update_)
                {

                    for (int i = 0; i < apdat_.groups_.Length; i++)
                    {
                        this.apdat_.groups_[i].UpdateAura();
                    }

                    // Event 228 fires, until it has been marked as already run, for each group
                    // whose driver has an aura level other than -1. Each firing writes the driver
                    // into save slot 8 and passes the driver's name through LT. Several groups can
                    // fire it in the same tick.
                    const int AURA_EVENT_ID = 228;
                    if (false == this.apdat_.CheckAlreadyEvent(AURA_EVENT_ID))
                    {
                        for (int i = 0; i < apdat_.groups_.Length; i++)
                        {
                            int driver = apdat_.groups_[i].driver_;
                            if (-1 != driver && this.apdat_.characters_[driver].auraLevel_ != -1)
                            {
                                this.apdat_.save_.ints[8] = driver;
                                this.apdat_.ExecEvent(AURA_EVENT_ID, LT(apdat_.characters_[driver].name_), null);
                            }
                        }
                    }

                    for (int i = 0; i < apdat_.groups_.Length; i++)
                    {
                        this.apdat_.groups_[i].UpdateReserveSkill();
                    }
                }

                // Repair assignment skips a group that has no repair target, is occupied, or is
                // already working on a car. The target is dropped when it is no longer in the
                // garage, when the group has no members, or when its durability_ has reached
                // GetSpeck(0, true, true).
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    Group group = apdat_.groups_[i];
                    if (null == group.repair_) continue;
                    if (group.CheckWorkOccupy()) continue;
                    if (group.CheckWorkCar()) continue;
                    int garageIndex = apdat_.SearchGarage(group.repair_);
                    if (-1 == garageIndex || 0 == group.GetMemberNum() || group.repair_.durability_ >= group.repair_.GetSpeck(0, true, true))
                    {
                        group.repair_ = null;
                    }
                    if (null == group.repair_) continue;
                    if (0 != group.repair_.state_) continue;
                    // A repair target in state_ 0 that belongs to another group is taken from that
                    // group first. That group's mechanic work 3, if set, is reset, its car is
                    // cleared and its room objects are rebuilt. Then the car is set here with
                    // mechanic work 3.
                    if (group.repair_ != group.car_)
                    {
                        int carGroup = apdat_.GetCarGroup(group.repair_);
                        if (-1 != carGroup && carGroup != group.id_)
                        {
                            Group tmp = apdat_.groups_[carGroup];
                            if (3 == tmp.mecWork_)
                            {
                                tmp.ResetWork(true);
                            }
                            tmp.SetCar(null);
                            this.apdat_.ResetRoomObjects(tmp.id_);
                        }
                        group.SetCar(group.repair_);
                        group.SetMechanicWork(3, 0, true);
                        this.apdat_.ResetRoomObjects(group.id_);
                    }
                }

                // Auto repair starts at the group with the highest GetStatus(2, ...) value, with
                // ties going to the lowest index, and wraps around from there. With 4 groups and
                // the best at index 2, the order is 2, 3, 0, 1.
                int begin = 0;
                int probability = int.MinValue;
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    Group group = apdat_.groups_[i];
                    int value_ = group.GetStatus(2, -1, null, false);
                    if (value_ > probability)
                    {
                        probability = value_;
                        begin = i;
                    }
                }
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    Group group = apdat_.groups_[(begin + i) % apdat_.groups_.Length];
                    group.AutoRepair(true);
                }

                UpdateGroupWork(false);

                // A group with no car that isn't busy with a car, and has no planned auto repair,
                // gets the first garage car no group holds and whose state_ isn't 5. Failing that,
                // it gets the first free car in state_ 5. Ownership is checked again for every
                // group, so a car given to one group is no longer free for the next.
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    if (apdat_.groups_[i] != null && null == apdat_.groups_[i].car_)
                    {
                        if (apdat_.groups_[i].CheckWorkCar())
                        {
                            continue;
                        }

                        /* @j　リストにあれば自動修理予定　*/
                        if (apdat_.groups_[i].GetAutoRepaitCar() != null)
                        {
                            continue;
                        }
                        Car fpCar = null;
                        Car pbCar = null;
                        for (int j = 0; j < apdat_.garage_.Count; j++)
                        {
                            Car getCar = apdat_.garage_[j];
                            bool ok = true;
                            for (int k = 0; k < apdat_.groups_.Length; k++)
                            {
                                if (apdat_.groups_[k] != null && apdat_.groups_[k].car_ == getCar)
                                {
                                    ok = false;
                                }
                            }
                            if (ok)
                            {
                                if (fpCar == null && 5 != getCar.state_)
                                {
                                    fpCar = getCar;
                                }
                                if (pbCar == null && 5 == getCar.state_)
                                {
                                    pbCar = getCar;
                                }
                            }
                        }
                        if (fpCar == null)
                        {
                            fpCar = pbCar;
                        }
                        if (fpCar != null)
                        {
                            apdat_.groups_[i].SetCar(fpCar);
                            apdat_.ResetRoomObjects(i);
                        }
                    }
                }
                // Each group's flag plays sound effect 76 once, then the flag is cleared.
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    if (null != apdat_.groups_[i] && apdat_.groups_[i].playMecWorkSe_)
                    {
                        apdat_.PlaySe(76);
                        apdat_.groups_[i].playMecWorkSe_ = false;
                    }
                }
                // Boot days are checked every 20th tick of bootDayCheckFrame_, but only while
                // Active(). The counter advances whether or not the form is active. When
                // UpdateBootDays returns true, WakeUp runs and the rest of the tick is skipped.
                bool t2 = 0 == bootDayCheckFrame_ % 20 && Active();
                bootDayCheckFrame_++;
                if (t2 && UpdateBootDays())
                {
                    apdat_.WakeUp();
                    return true;
                }
                   
                ProgressTime(1, frameCount);

                this.errLine_ = 14;

                // Save slot 144 set to 1 fires event 477 once. The slot is then cleared.
                if (1 == apdat_.save_.ints[144])
                {
                    //app start check script
                    apdat_.ExecEvent(477, null, null);
                    apdat_.save_.ints[144] = 0;
                }


                // The friend work is spread over different ticks using frame_ % 20. The friend
                // update runs at 15, and the rank check runs at 16.
                if (15 == frame_ % 20)
                {

                    apdat_.UpdateFriendAub();
                }

                if (this.frame_ % 20 == 16)
                {
                    GameFriendManager gfm = GameFriendManager.GetInstance();

                    List<int> checked_ = null;
                    int result = gfm.UpdateFriendRank(out checked_);

                    // Any gained rank count is added to save slot 104, and the build-dialog slot
                    // is set to 1. The checked ids are merged with the ones stored as a comma list
                    // in save string 1, with duplicates dropped, and written back. For new ids [5,
                    // 7] and a stored "7,9", the result is "5,7,9". An empty stored string skips
                    // the parse.
                    if (0 < result)
                    {
                        apdat_.save_.ints[104] += result;

                        apdat_.save_.ints[DLGID_BUILD] = 1;

                        if (checked_ != null)
                        {
                            int[] old_checked_ = new int[0];
                            if (0 < apdat_.save_.strs[1].Length)
                            {
                                old_checked_ = Util.GetIntArray(apdat_.save_.strs[1]);
                            }

                            for (int i = 0; i < old_checked_.Length; i++)
                            {
                                if (checked_.Contains(old_checked_[i]) == false)
                                {
                                    checked_.Add(old_checked_[i]);
                                }
                            }

                            apdat_.save_.strs[1] = string.Empty;
                            for (int i = 0; i < checked_.Count; i++)
                            {
                                if (0 < apdat_.save_.strs[1].Length)
                                {
                                    apdat_.save_.strs[1] += ",";
                                }
                                apdat_.save_.strs[1] += checked_[i];
                            }
                        }
                    }

                    // The dialog flag is cleared whether or not anything is shown. The play-bonus
                    // friend form is pushed only when save slot 104 is positive, and the tick ends
                    // with the result of Push.
                    if (1 == apdat_.save_.ints[DLGID_BUILD])
                    {
                        apdat_.save_.ints[DLGID_BUILD] = 0;

                        if (0 < apdat_.save_.ints[104])
                        {

                            return Push(new system.form.FriendForm(system.form.FriendForm.TYPE_PLAY_BONUS1));
                        }
                    }
                }

                // Notify values refresh when frame_ % 100 is 40. The promo grand prix updates at
                // frames 100, 300, 500 and so on. The high-level check runs every 200 frames,
                // including frame 0.
                if (this.frame_ % 100 == 40) UpdateNotifyValue();
                if (this.frame_ >= 100 && (this.frame_ - 100) % 200 == 0) this.apdat_.UpdatePromoGrandprix();

                if (this.frame_ % 200 == 0) this.apdat_.UpdateLevelHigh();

                this.errLine_ = 133;

                // Humans are controlled from the last entry to the first. On an exception, the
                // failing index and character are logged when Config.PRINT is set, and the
                // exception is thrown again, ending the tick.
                Human human = null;
                int i1 = -1;	// for debug
                try
                {
                    for (i1 = apdat_.allHumans_.Size() - 1; i1 >= 0; i1--)
                    {
                        Human item = (Human)apdat_.allHumans_.ElementAt(i1);
                        human = item;
                        item.Control(-1, 1f);
                    }
                }
                catch (System.Exception e)
                {
                    if (Config.PRINT)
                    {
                        bririlin.unity.util.Log.Info(e);
                        bririlin.unity.util.Log.Info("human.control[" + i1 + "]でｴﾗｰが発生");
                        bririlin.unity.util.Log.Info("" + human.characterIndex_ + ":" + ((Character)human.GetCharacter()).name_);
                    }
                    throw e;
                }

                this.errLine_ = 134;
                // Humans whose Update returns false are collected in remove and only removed after
                // the loop, so the list isn't changed while it is being indexed.
                Vector remove = null;
                try
                {
                    for (i1 = apdat_.allHumans_.Size() - 1; i1 >= 0; i1--)
                    {
                        Human item = (Human)apdat_.allHumans_.ElementAt(i1);
                        human = item;
                        bool item2 = item.Update(-1);
                        if (false == item2)
                        {
                            if (null == remove)
                            {
                                remove = new Vector();
                            }
                            remove.AddElement(item);
                            continue;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (Config.PRINT)
                    {
                        bririlin.unity.util.Log.Info(e);
                        bririlin.unity.util.Log.Info("human.update[" + i1 + "]でｴﾗｰが発生");
                        bririlin.unity.util.Log.Info("" + human.characterIndex_ + ":" + ((Character)human.GetCharacter()).name_);
                    }
                    throw e;
                }
                this.errLine_ = 135;
                // Each removal is tried on its own, and an exception is ignored so the remaining
                // humans are still removed.
                if (null != remove)
                {
                    for (int i = 0; i < remove.Size(); i++)
                    {
                        try
                        {
                            this.RemoveHuman((Human)remove.ElementAt(i));
                        }
                        catch (System.Exception e)
                        {
                        }
                    }
                }
                // After updates and removals, every remaining human runs UpdateBreak. A separate
                // pass then runs UpdateMove and records its position.
                for (int i = apdat_.allHumans_.Size() - 1; i >= 0; i--)
                {
                    Human item = (Human)apdat_.allHumans_.ElementAt(i);
                    item.UpdateBreak(-1);
                }

                for (int i = apdat_.allHumans_.Size() - 1; i >= 0; i--)
                {
                    Human item = (Human)apdat_.allHumans_.ElementAt(i);
                    item.UpdateMove(-1);
                    item.RecordPosition();
                }
                this.errLine_ = 135;

                // The same remove list is passed to RemoveHuman again, after movement, and
                // exceptions are again ignored.
                if (null != remove)
                {
                    for (int i = 0; i < remove.Size(); i++)
                    {
                        try
                        {
                            this.RemoveHuman((Human)remove.ElementAt(i));
                        }
                        catch (System.Exception e)
                        {
                        }
                    }
                }


                this.errLine_ = 22;
                // Objects not yet in state 1 are updated. Any object in state 1, whether before or
                // after its update, is removed, and i is stepped back so the next object isn't
                // skipped.
                for (int i = 0; i < gameObjects_.Count; i++)
                {
                    GameObject obj = gameObjects_[i];
                    if (obj.state_ != 1)
                    {
                        obj.Update();
                    }

                    if (obj.state_ == 1)
                    {
                        gameObjects_.RemoveAt(i);
                        i--;
                    }
                }

                // mapFactory_.update_ stays false while buildings update, and goes back to true
                // once all of them are done.
                apdat_.mapFactory_.update_ = false;

                bool u2 = false;

                for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++)
                {
                    int sizeBefore = apdat_.mapFactory_.buildings_.Size();
                    try
                    {
                        Building building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);

                        bool isOldState = building.isConstruct_ || building.isUpgrade_;

                        // Buildings get true only when eventWait_ has counted down to 0. u2 is set
                        // when a building's Update returns true, or when a building that was under
                        // construction or upgrade finishes during this tick. Either case autosaves
                        // and rebuilds the offscreen image.
                        bool clear = building.Update(eventWait_ <= 0);
                        if (clear)
                        {
                            u2 = true;
                        }

                        if (isOldState)
                        {
                            if (false == building.isConstruct_ && false == building.isUpgrade_)
                            {
                                u2 = true;
                            }
                        }

                    }
                    catch (System.Exception e)
                    {
                       // A building that throws is retried at the same index only when the list
                       // has shrunk under it.
                       if (apdat_.mapFactory_.buildings_.Size() < sizeBefore)
                       {
                           i--;
                       }
                    }
                }

                if (true == u2)
                {
                    apdat_.AutoSave();
                    this.ResetOffscreen();
                }

                apdat_.mapFactory_.update_ = true;

                if (eventWait_ > 0) eventWait_--;

                try
                {
                    int ctr = 0;
                    // Invalid buildings are visited from last to first, and the ones flagged for
                    // it recompute their influence on the area around them. The list is emptied
                    // afterward, even if an exception cut the loop short.
                    for (int i = apdat_.mapFactory_.invalidBuildings_.Size() - 1; 0 <= i; i--)
                    {
                        Building building = (Building)apdat_.mapFactory_.invalidBuildings_.ElementAt(i);
                        if (building.invalidAroundInfluence_)
                        {
                            building.UpdateAroundInfluence(true);
                            ctr = ctr + 1;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(e);	// 配列操作中に崩されると不正になる＆参照カウント取るのも大変
                    }
                }
                if (apdat_.mapFactory_.invalidBuildings_.Size() > 0)
                {
                    apdat_.mapFactory_.invalidBuildings_.RemoveAllElements();
                }

                apdat_.UpdatePopupMessage();

                // The offer logic below runs only when no group has a driver.
                bool newCharacter = true;
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    if (-1 != apdat_.groups_[i].driver_)
                    {
                        newCharacter = false;
                    }
                }

                // A character counts as eligible when it is non-null, has a state_ other than 0,
                // has no team, passes Check(4L), and is affordable (a contract cost of 0 or less,
                // or no more than save long 0). If no eligible character is on offer yet, a random
                // eligible one that isn't on offer is added. The second block is then skipped.
                if (newCharacter)
                {
                    bool charaCon = true;
                    for (int i = 0; i < apdat_.characters_.Length; i++)
                    {
                        Character character = apdat_.characters_[i];
                        if (null != character && 0 != character.state_ && null == character.team_ && character.isOffer_ && character.Check(4L))
                        {
                            if (character.GetContractCost() <= 0 || character.GetContractCost() <= apdat_.save_.lngs[0])
                            {
                                charaCon = false;
                                break;
                            }
                        }
                    }
                    if (charaCon)
                    {
                        Vector add = new Vector();
                        for (int i = 0; i < apdat_.characters_.Length; i++)
                        {
                            Character character = apdat_.characters_[i];
                            if (null != character && 0 != character.state_ && null == character.team_ && !character.isOffer_ && character.Check(4L))
                            {
                                if (character.GetContractCost() <= 0 || character.GetContractCost() <= apdat_.save_.lngs[0])
                                {
                                    add.AddElement(new JInteger(i));
                                }
                            }
                        }
                        if (0 < add.Size())
                        {
                            int index = Util.Random(add.Size());
                            Character cha = apdat_.characters_[((JInteger)add.ElementAt(index)).IntValue()];
                            cha.AddOfferList();
                        }
                        newCharacter = false;
                    }
                }

                // Runs only when an eligible character was already on offer. Among characters that
                // pass CheckOfferPass, have no team and pass Check(4L), any one already on offer
                // stops the search. Otherwise the one with the smallest offerTime_ is added. For
                // offer times 300, 120 and 500 it picks 120, with ties going to the lowest index.
                if (newCharacter)
                {
                    long cOt = long.MaxValue;
                    Character selectCha = null;
                    for (int i = 0; i < apdat_.characters_.Length; i++)
                    {
                        Character character = apdat_.characters_[i];
                        if (null != character && character.CheckOfferPass() && null == character.team_ && character.Check(4L))
                        {
                            if (character.isOffer_)
                            {
                                newCharacter = false;
                                break;
                            }
                            else
                            {
                                long cOtc = character.offerTime_;
                                if (cOtc < cOt)
                                {
                                    cOt = cOtc;
                                    selectCha = character;
                                }
                            }
                        }
                    }
                    if (newCharacter)
                    {
                        if (null != selectCha)
                        {
                            selectCha.AddOfferList();
                        }
                    }
                }

            }
            else if (this.state_ == 6)
            {
                if (buildEffectWait_ > 0) buildEffectWait_--;
            }
            else if (this.state_ == 2)		//# 遠征チェック
            {
                // The entry comes from save slot 23 when it is set, and otherwise from slot 22.
                // Slot 23 being set is also what allows departure below.
                EntryData east = null;
                if (this.apdat_.save_.ints[23] != -1)
                {
                    east = this.apdat_.entryData_[this.apdat_.save_.ints[23]];	// 表裏モードから指定
                }
                else
                {
                    east = this.apdat_.entryData_[this.apdat_.save_.ints[22]];
                }
                int tmpCir = this.selectCircuit_;

                if (this.canvas_.CheckKeyRepeat(131072) ||
                    this.canvas_.CheckKeyRepeat(65536))
                {
                    // Adding the length before the modulo keeps the index non-negative. With 4
                    // circuits, stepping left from 0 gives 3, and stepping right from 3 gives 0.
                    this.selectCircuit_ = (this.selectCircuit_ - 1 + east.circuits_.Length) % east.circuits_.Length;
                }
                else if (
                          this.canvas_.CheckKeyRepeat(524288) ||
                          this.canvas_.CheckKeyRepeat(524288))
                {
                    this.selectCircuit_ = (this.selectCircuit_ + 1 + east.circuits_.Length) % east.circuits_.Length;
                }

                // Changing circuit rebuilds the map view instead of checking for departure on the
                // same tick. Departure also needs key pulse 1048576, and the time since
                // lastRaceTime_ must have reached the fifth column of the next circuit's row.
                if (tmpCir != this.selectCircuit_)
                {
                    this.InitMapView();
                }
                else if (this.apdat_.save_.ints[23] != -1 && this.canvas_.CheckKeyPulse(1048576)
                    && east.circuits_[east.nextCircuit_][4] <= AppData.GetTimeMillis() - east.lastRaceTime_)
                {
                    // The grand prix's next round, once due: its race ready page (the entry in
                    // slot 24), whose departure (dialog 100) starts the trip.
                    this.apdat_.save_.ints[24] = east.id_;
                    this.dialog_ = new SubForm(SubForm.TYPE_RACE_READY);
                    this.dialog_.dialogId_ = 100;
                    // The dialog is kept in dialog_, and the top of _update clears it on the next
                    // full tick.
                    return this.Push(this.dialog_);
                }

            }
            else if (this.state_ == 3)		//# 遠征中
            {
                // The entry is the one saved in slot 24 when the race was readied. Its sound
                // effect uses the circuit at selectCircuit_ and plays on transport frame 30, when
                // entrySE_ is non-negative.
                EntryData east = this.apdat_.entryData_[this.apdat_.save_.ints[24]];
                
                if (this.transportFrame_ == 30 && east != null)
                {
                    CircuitData cir = this.apdat_.circuitData_[east.circuits_[this.selectCircuit_][0]];
                    if (0 <= cir.entrySE_)
                    {
                        this.apdat_.PlaySe(cir.entrySE_);
                    }
                }
                this.transportFrame_++;

                if (0 != this.transportFade_)
                {
                    this.transportFade_++;
                }
                // The fade starts at transport frame 150, or earlier on key pulse 1048576. The
                // counter is then raised on every later tick. Set to 1 on tick T, it reaches 6 on
                // tick T+5, which matches the 5-step fade-out, and the chart is disposed before
                // switching to the race form.
                if (0 == this.transportFade_)
                {
                    if (150 <= this.transportFrame_ || this.canvas_.CheckKeyPulse(1048576))
                    {
                        this.transportFade_ = 1;
                        GameFront.GetInstance().SetFade(GameFront.Fade.Out, 5);
                    }
                }
                if (5 < this.transportFade_)
                {
                    this.DisposeChart();
                    this.formMan_.ChangeCurrentForm(this.apdat_.frmRace_, true);
                }
            }
            else if (this.state_ == 4)
            {
                // Both moving modes wait until movingFrame_ reaches 10. Normal mode then reloads
                // this form and returns that result. Slot mode fires event 397 when save slot 16
                // is 1, and event 402 otherwise. It then restarts the BGM, autosaves and returns
                // to state 1.
                if (0 == this.movingMode_)	// normal
                {
                    this.movingFrame_++;
                    if (10 <= this.movingFrame_)
                    {
                        return this.formMan_.ChangeCurrentForm(this, true);
                    }
                }
                else	// slot
                {
                    this.movingFrame_++;
                    if (10 <= this.movingFrame_)
                    {
                        if (1 == apdat_.save_.ints[16])
                        {
                            apdat_.ExecEvent(397, null, null);	// ショップを開閉する
                        }
                        else
                        {
                            apdat_.ExecEvent(402, null, null);	// 自動企業へ戻る
                        }
                        this.PlayBGM();
                        this.apdat_.AutoSave();
                        this.ChangeState(1);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the top bar unless VIEW_Y is 0. Outside state 0, while save slots 63 and 64 are
        /// both positive, it also draws the number in slot 63 with a vertical ease.
        /// </summary>
        public void DrawTopBar(bririlin.unity.ui.Graphics g)
        {
            if (VIEW_Y == 0) return;
            this.apdat_.DrawTopBar(g, Active(), displayValue_[0], 0);

            if (this.state_ != 0
                && apdat_.save_.ints[64] > 0
                && apdat_.save_.ints[63] > 0)
            {
                // Slot 64 is advanced during drawing and wraps to 0 after 59, which ends the
                // animation. The frame that wraps still draws, using 0 + 1 as the ease step, and
                // later frames stop until slot 64 is set positive again.
                apdat_.save_.ints[64] = (apdat_.save_.ints[64] + 1) % 60;

                // The number is drawn at x 31, at a y of 15 minus Util.Easing2(0, 6, 15, step,
                // 80), where step is slot 64 plus 1.
                float y = 15 - Util.Easing2(0, 6, 15, apdat_.save_.ints[64] + 1, 80);
                this.apdat_.DrawNumImage(g, 24, ";", apdat_.save_.ints[63], "", 31, y, 0f, 2);
            }
        }
    }
}
//end of namespace form
