/*
 * Runs the game's periodic bookkeeping for this form: shop restocking, per-tick progress of each
 * group's work, and the daily checks done when the game starts on a new day. UpdateArrivalItem and
 * UpdateBootDays use real wall-clock times kept in the save arrays (lngs[5], lngs[8], lngs[17])
 * and do nothing until a boundary has passed. UpdateGroupWork walks every group. Work type 1
 * advances by one step per call, and every other type goes through ProgressGroupWork, which turns
 * the real milliseconds since mecLastTime_ into progress. Results reach the player through popups,
 * events and SubForms pushed onto this form.
 */
using System.Collections.Generic;

using game;
using game.map;

using data;

using main;

using JString = java.lang.JString;
using Integer = java.lang.JInteger;
using Runnable = java.lang.JRunnable;
using Vector = java.util.Vector;
using Calendar = java.util.JCalendar;
using TimeZone = java.util.JTimeZone;
using Date = java.util.JDate;

namespace form
{

public partial class GameForm : MyFormBase , Runnable
{
    /// <summary>
    /// Restocks shop items at most once per restock slot at hours 6 and 18, using lngs[5] as the
    /// time of the last restock. A value of 0 means no restock has happened yet, so it restocks at
    /// once.
    /// </summary>
    public void UpdateArrivalItem()
    {
        // 商品入荷処理
        long curTime = AppData.GetTimeMillis();
        if (apdat_.save_.lngs[5] != 0)
        {
            int[] arrivalTime = new int[]{ 6,18 };    //! <入荷時刻(時)
            // Breaks the last restock time into calendar fields. Element 4 is the hour compared
            // below, and elements 0–2 are passed to GetCalendarTime as the date parts.
            int[] cal = apdat_.GetCalendar(new int[8], apdat_.save_.lngs[5], false);
            // Picks the first slot after the last restock. For example, a restock at 05:00 waits
            // for 06:00 that day, one at 10:00 waits for 18:00, and one at 19:00 waits for 06:00
            // the next day.
            if (cal[4] < arrivalTime[0])
            {   //! <入荷時刻未到なら --> 入荷時刻のままで更新時なし。
                cal[4] = arrivalTime[0];
            }
            else if (cal[4] < arrivalTime[1])
            {   //! <入荷時刻未到なら --> 入荷時刻のままで更新時なし。
                cal[4] = arrivalTime[1];
            }
            else
            {   //! <入荷済みなら 翌日 --> 入荷時刻で更新
                cal[2]++;
                cal[4] = arrivalTime[0];
            }
            long nextTime = apdat_.GetCalendarTime(cal[0], cal[1], cal[2], cal[4], 0, 0, 0, false);
            if (AppData.GetTimeMillis() < nextTime)
            {
                return;
            }
        }
        // Only non-null items that pass Check(128) and are marked shopSale_ can be restocked.
        List<ItemData> arrivals = new List<ItemData>();
        foreach (ItemData idat in apdat_.itemData_)
        {
            if (idat != null && idat.Check(128) && idat.shopSale_)
            {
                arrivals.Add(idat);
            }
        }
        // Every eligible item's stock is cleared before new stock is dealt out, so stock left over
        // from the last slot is lost.
        foreach (ItemData arrival in arrivals)
        {
            arrival.saleNum_ = 0;
        }
        // The base amount is 1, plus 1 for each threshold of ints[53] reached (3, 6, 10, 20, 30,
        // 40), so it ranges from 1 to 7.
        int arrivalNum = 1;
        if (apdat_.save_.ints[53] >= 3)
        {
            arrivalNum++;
        }
        if (apdat_.save_.ints[53] >= 6)
        {
            arrivalNum++;
        }
        if (apdat_.save_.ints[53] >= 10)
        {
            arrivalNum++;
        }
        if (apdat_.save_.ints[53] >= 20)
        {
            arrivalNum++;
        }
        if (apdat_.save_.ints[53] >= 30)
        {
            arrivalNum++;
        }
        if (apdat_.save_.ints[53] >= 40)
        {
            arrivalNum++;
        }
        int arrivalCount = 0;
        // This test always passes because arrivalNum starts at 1.
        if (arrivalNum > 0)
        {
            // Half the base amount, at least 1, is guaranteed, and a random extra is added from
            // Util.Random(rest + 1). For example, ints[53]=12 gives arrivalNum 4, a guaranteed 2
            // and Util.Random(3) on top. The result is capped at the number of eligible items,
            // which gives 0 when there are none.
            arrivalCount = AppData.ClampMin(arrivalNum / 2, 1);
            int rndNum = arrivalNum - arrivalCount;
            if (rndNum > 0)
            {
                arrivalCount += Util.Random(rndNum + 1);
            }
            arrivalCount = AppData.ClampMax(arrivalCount, arrivals.Count);
            // Each unit goes to a randomly chosen item, so one item can receive several units
            // while others get none.
            for (int i = 0; i < arrivalCount; i++)
            {
                int idx = Util.Random(arrivals.Count);
                arrivals[idx].saleNum_++;
            }
        }
        // The restock time is recorded even when nothing was stocked, so the next restock waits
        // for the following slot.
        apdat_.save_.lngs[5] = curTime;
        if (apdat_.Check(512) && arrivalCount > 0)
        {
            // Any earlier restock popup with id 10005 is removed first, so only one such notice is
            // queued.
            apdat_.RemovePopupMessages(10005);
            apdat_.AddPopupScriptBuffer(null, 0, LT("商品を入荷しました"), apdat_.characters_[7], 10005, 44, 0);
        }
    }

    /// <summary>
    /// Advances every group's work by one tick. With timeOnly set, only the real-time work types 2,
    /// 3, 4, 6 and 7 are processed, and all other groups are skipped without touching their
    /// counters.
    /// </summary>
    public void UpdateGroupWork(bool timeOnly=false)
    {
        for (int gi = 0; gi < apdat_.groups_.Length; gi++)
        {
            Group group = apdat_.groups_[gi];
            int mecWork = group.mecWork_;
            if (timeOnly)
            {
                if (mecWork != 3 && mecWork != 2 && mecWork != 4 && mecWork != 6 && mecWork != 7)
                {
                    continue;
                }
            }
            // carFrame_ stops at 100. mecLoopCount_ wraps back to 0 on reaching int.MaxValue
            // instead of overflowing.
            group.carFrame_ = AppData.ClampMax(group.carFrame_ + 1, 100);
            group.mecLoopCount_ = (group.mecLoopCount_ + 1) % int.MaxValue;
            // Work type 1 is counted in ticks rather than real time. mecTime_ climbs to
            // mecMaxTime_, after which mecFrame_ plays the completion animation for seb[15]'s
            // frame count before CompleteWork is called.
            if (mecWork == 1)
            {
                if (group.GetMemberNum() == 0)
                {
                    continue;
                }
                Car car = group.car_;
                group.mecTime_ = AppData.ClampMax(group.mecTime_ + 1, group.mecMaxTime_);
                if (group.mecTime_ >= group.mecMaxTime_)
                {
                    group.mecFrame_++;
                    if (group.mecFrame_ > apdat_.resBody_.seb[15].GetMaxFrame())
                    {
                        group.CompleteWork();
                    }
                }
                else
                {
                    int syoritime;
                    SubForm subForm2 = null;
                    // The halfway point uses integer math. This test is true only on the tick that
                    // crosses it; for example, with mecMaxTime_ 101 the point is 50 and the test
                    // fires only when mecTime_ becomes 50.
                    syoritime = group.mecMaxTime_ * 50 / 100;  //設計変更180304 パワパラ完成は5割完成後にする。
                    if (group.mecTime_ - 1 < syoritime
                    && syoritime <= group.mecTime_)
                    {
                        bool build226Exist = false;
                        // The prompt is shown only if at least one building of model 226 is
                        // neither under construction nor being upgraded.
                        foreach (Building b in apdat_.mapFactory_.modelBuildings_[226])
                        {
                            if (!b.isConstruct_ && !b.isUpgrade_)
                            {
                                build226Exist = true;
                                break;
                            }
                        }
                        if (build226Exist)
                        {
                            subForm2 = new SubForm(101); //パワー向上パラメータを適用するかの問い合わせ
                        }
                    }
                    if (subForm2 != null)
                    {
                        subForm2.carData_ = car.GetData();
                        subForm2.drive_ = car.GetDrive();
                        subForm2.car_ = car;
                        subForm2.group_ = group;
                        this.Push(subForm2);
                    }
                    // The driver is the reference human if one is set, otherwise the first
                    // mechanic. With neither, human stays null and due tasks apply at once.
                    Human human = null;
                    if (group.driver_ != -1)
                    {
                        human = apdat_.SearchHuman(group.driver_);
                    }
                    else if (group.mechanic_.Size() > 0)
                    {
                        human = apdat_.SearchHuman(((Integer)group.mechanic_.FirstElement()).IntValue());
                    }
                    // Runs backwards so that RemoveElementAt does not skip the next task. Each
                    // task is [countdown, speck index, amount, bonus id], and its countdown is
                    // lowered on every tick.
                    for (int ti = group.developTask_.Size() - 1; ti >= 0; ti--)
                    {
                        int[] task = (int[])group.developTask_.ElementAt(ti);
                        task[0]--;
                        if (task[0] > 0)
                        {
                            continue;
                        }
                        int developHour = AppData.BODY_PARAMS[14][1];
                        // A task that is due, while more than 10 ticks remain and a human exists,
                        // waits for a frame that is an odd multiple of developHour. With
                        // developHour 10, frame 10 applies, while frames 15 and 20 keep waiting.
                        // In the last 10 ticks, due tasks apply at once.
                        if (group.mecTime_ < group.mecMaxTime_ - 10 && human != null && ((human.frame_ / developHour) % 2 == 0 || (human.frame_ % developHour) != 0))
                        {
                            continue;
                        }
                        car.speck_[task[1]] += task[2];
                        group.developTask_.RemoveElementAt(ti);
                        // Picks the status display slot: speck 2 goes to slot 1, speck 3 to slot
                        // 2, and any other speck to slot 0. Resetting the frame to 0 restarts that
                        // slot's display for this group.
                        int si = 0;
                        if (task[1] == 2)
                        {
                            si = 1;
                        }
                        else if (task[1] == 3)
                        {
                            si = 2;
                        }
                        this.showCarStatusAdd_[gi][si] = task[2];
                        this.showCarStatusFrame_[gi][si] = 0;
                        if (task[3] != 0)
                        {
                            DevelopBonus(group, task[3]);
                        }
                    }
                    // A driver's aura of type 1 is switched off (set to -1) once this group has
                    // run at least 45 ticks.
                    if (group.driver_ != -1 && apdat_.characters_[group.driver_].useAuraType_ == 1 
                    && 45 <= group.mecLoopCount_) 
                    {
                        apdat_.characters_[group.driver_].useAuraType_ = -1;
                    }
                    // Ten ticks before the end, the car is put into state 3.
                    if (group.mecTime_ == group.mecMaxTime_ - 10)
                    {
                        car.ChangeState(3);
                    }
                    // On the last tick before completion, the SubForm 103 query appears only if a
                    // building of model 227 is neither under construction nor being upgraded.
                    if (group.mecTime_ == group.mecMaxTime_ - 1)
                    {
                        bool build227Exist = false;
                        foreach (Building b in apdat_.mapFactory_.modelBuildings_[227])
                        {
                            if (!b.isConstruct_ && !b.isUpgrade_)
                            {
                                build227Exist = true;
                                break;
                            }
                        }
                        if (build227Exist)
                        {
                            car.ChangeState(3);
                            SubForm subForm3 = new SubForm(103);
                            subForm3.carData_ = car.GetData();
                            subForm3.drive_ = car.GetDrive();
                            subForm3.car_ = car;
                            subForm3.group_ = group;
                            Push(subForm3);
                        }
                    }
                    if (group.mecTime_ >= group.mecMaxTime_)
                    {
                        group.mecFrame_ = 0;
                    }
                }
            }
            else
            {
                // Every work type other than 1 is handled by ProgressGroupWork, with completion
                // allowed.
                ProgressGroupWork(group, true);
            }
        }
    }

    /// <summary>
    /// Adds the real time passed since mecLastTime_ to the group's progress for its work type. It
    /// returns true when the group has no members, or when the work is finished or cancelled, and
    /// false while work remains or for types it does not handle. When complete is false, finished
    /// work is reported but not completed.
    /// </summary>
    private bool ProgressGroupWork(Group group, bool complete)
    {
        if (group.GetMemberNum() == 0)
        {
            return true;
        }
        int mecWork = group.mecWork_;
        if (mecWork == 4)
        {
            CarData cdat = apdat_.carData_[group.mecCar_];
            long time = AppData.GetTimeMillis();
            // mecLastTime_ is reset on every call so that the next call counts only the time
            // passed since this one. Each type below repeats this step.
            long ptime = time - group.mecLastTime_;
            group.mecLastTime_ = AppData.GetTimeMillis();
            float progress = group.GetTuneProgress(cdat, group.mecCarTune_, ptime);
            if (progress > 0)
            {
                // Progress is capped at the tune's maximum, so reaching the cap is the completion
                // test.
                group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + progress, (float)cdat.GetTuneProgressMax(group.mecCarTune_));
            }
            if (group.mecProgress_ >= cdat.GetTuneProgressMax(group.mecCarTune_))
            {
                // Tuning, research and evolution play the seb[15] animation through mecFrame_
                // before CompleteWork. Analysis and repair complete at once.
                if (complete)
                {
                    group.mecFrame_++;
                    if (group.mecFrame_ > apdat_.resBody_.seb[15].GetMaxFrame())
                    {
                        group.CompleteWork();
                    }
                }
                return true;
            }
        }
        else if (mecWork == 2)
        {
            ItemData iData = apdat_.itemData_[group.mecResearchItem_];
            long time = AppData.GetTimeMillis();
            long ptime = time - group.mecLastTime_;
            group.mecLastTime_ = AppData.GetTimeMillis();
            float progress = group.GetResearchProgress(iData, ptime);
            if (progress > 0)
            {
                group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + progress, (float)iData.GetResearchProgressMax());
            }
            if (group.mecProgress_ >= iData.GetResearchProgressMax())
            {
                if (complete)
                {
                    group.mecFrame_++;
                    if (group.mecFrame_ > apdat_.resBody_.seb[15].GetMaxFrame())
                    {
                        group.CompleteWork();
                    }
                }
                return true;
            }
        }
        else if (mecWork == 6)
        {
            // Analysis needs the group's car to stay in state 4, and the work is cancelled as soon
            // as it is not.
            if (group.car_ == null || group.car_.state_ != 4)
            {
                group.CancelWork();
                return true;
            }
            Car car = group.car_;
            long time = AppData.GetTimeMillis();
            long ptime = time - group.mecLastTime_;
            group.mecLastTime_ = AppData.GetTimeMillis();
            float progress = group.GetAnalysisProgress(car, ptime);
            if (progress > 0)
            {
                group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + progress, (float)car.GetAnalysisProgressMax());
            }
            if (group.mecProgress_ >= car.GetAnalysisProgressMax())
            {
                if (complete)
                {
                    group.CompleteWork();
                }
                return true;
            }
        }
        else if (mecWork == 7)
        {
            DataPack dataPack = group.mecData_;
            bool evoStop = true;
            // A car being evolved (data type 3) must still be in the garage and in state 6. A kit
            // (type 9) or any other item keeps evolving while Store.Search finds it or it is
            // fitted, by reference, as a part on any car in the garage.
            if (dataPack.type_ == 3)
            {
                evoStop = !apdat_.garage_.Contains(dataPack.Get<Car>());
                // 以下180704分析で車が置き換わることがあるので対策
                if (!evoStop && dataPack.Get<Car>() != group.car_)
                {
                    group.SetCar(dataPack.Get<Car>());
                }
                if (group.car_ == null || group.car_.state_ != 6)
                {
                    evoStop = true;
                }
            }
            else
            {
                Store store = Store.GetInstance();
                if (dataPack.type_ == 9)
                {
                    if (store.Search(dataPack.Get<CarKit>()) != -1)
                    {
                        evoStop = false;
                    }
                }
                else if (store.Search(dataPack.data_) != -1)
                {
                    evoStop = false;
                }
                for (int i = 0; i < apdat_.garage_.Count; i++)
                {
                    for (int j = 0; j < apdat_.garage_[i].parts_.Length; j++)
                    {
                        if ((object)apdat_.garage_[i].parts_[j] == dataPack.data_)
                        {
                            evoStop = false;
                            break;
                        }
                    }
                }
            }
            if (evoStop)
            {
                apdat_.AddPopupMessage(0, LT("<co=60,100,200><0></co>の進化を中止しました", dataPack.GetName()));
                group.CancelWork();
            }
            else
            {
                long time = AppData.GetTimeMillis();
                long ptime = time - group.mecLastTime_;
                // The target is the full evolution time from AppData, and progress is capped at
                // it.
                long total = apdat_.GetEvolutionTime(dataPack);
                group.mecLastTime_ = AppData.GetTimeMillis();
                float progress = group.GetEvolutionProgress(dataPack, ptime);
                if (progress > 0)
                {
                    group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + progress, (float)total);
                }
                if (group.mecProgress_ >= total)
                {
                    if (complete)
                    {
                        group.mecFrame_++;
                        if (group.mecFrame_ > apdat_.resBody_.seb[15].GetMaxFrame())
                        {
                            group.CompleteWork();
                        }
                    }
                    return true;
                }
            }
        }
        else if (mecWork == 3)
        {
            // Repair is cancelled when the group has no car. Otherwise progress is applied
            // directly through car.Repair, and the work completes once durability reaches the
            // value from GetSpeck(0, true, true).
            Car car = group.car_;
            if (group.car_ == null)
            {
                group.CancelWork();
                return true;
            }
            if (group.GetMemberNum() == 0)
            {
                group.ResetWork(true);
                if (group.repair_ == group.car_)
                {
                    group.repair_ = null;
                }
            }
            else
            {
                long time = AppData.GetTimeMillis();
                long ptime = time - group.mecLastTime_;
                group.mecLastTime_ = AppData.GetTimeMillis();
                float progress = group.GetRepairProgress(car, ptime);
                car.Repair(progress, true);
                if (car.durability_ >= car.GetSpeck(0, true, true))
                {
                    if (complete)
                    {
                        group.CompleteWork();
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the once-per-day start-up checks. It returns false on the first ever start, when
    /// lngs[8] is -1, and when the last start was earlier on the same calendar day. Otherwise it
    /// updates the start-day counters and returns true. Days are calendar days in the time zone
    /// named in sysSave_.strs[5].
    /// </summary>
    public bool UpdateBootDays()
    {
        if (apdat_.save_.lngs[8] == -1)
        {
            // First ever start: the time is recorded and both the total start-day count (ints[76])
            // and the consecutive count (ints[77]) begin at 1.
            apdat_.save_.lngs[8] = AppData.GetTimeMillis();
            apdat_.save_.ints[76] = 1;
            apdat_.save_.ints[77] = 1;
            return false;
        }

        TimeZone tz = TimeZone.GetTimeZone(apdat_.sysSave_.strs[5]);
        Calendar c = Calendar.GetInstance(tz);
        c.SetTime(new Date(apdat_.save_.lngs[8]));
        int leftMonth = c.Get(Calendar.MONTH) + 1;
        int dayOfWeek = c.Get(Calendar.DAY_OF_WEEK) - 1;   //! <曜日。0:日 ～ 6:土
        // Despite its name, yesterday is midnight at the start of the day after the last start.
        // Any time from then on counts as a new day.
        c.Set(Calendar.DAY_OF_MONTH, c.Get(Calendar.DAY_OF_MONTH) + 1);
        c.Set(Calendar.HOUR_OF_DAY, 0);
        c.Set(Calendar.MINUTE, 0);
        c.Set(Calendar.SECOND, 0);
        c.Set(Calendar.MILLISECOND, 0);
        long yesterday = c.GetTime().GetTime();      //! <日付の境界日(存在しない場合。最終起動日の翌日)

        long curTime = AppData.GetTimeMillis();     //!< <今の時刻
        c.SetTime(new Date(curTime));
        int newYear = c.Get(Calendar.MONTH) + 1;
        if (curTime < yesterday)
        {
            return false;
        }

        // VIP rewards. The daily reward needs a time strictly after midnight.
        if (GameDefines.IsVIP)
        {
            if (curTime > yesterday)
            {
                apdat_.AddMedal(50, 7);
                GameDefines.VipShowInfo.Append("黄金会员奖励:\n每日获得50GP\n");
            }
            bool getLatter = false;
            if (dayOfWeek == 0)
            {
                getLatter = true;
            }
            else if (curTime > yesterday + (7 - dayOfWeek) * 24 * 60 * 60 * 1000)
            {
                getLatter = true;
            }
            if (getLatter)
            {
                apdat_.AddSlefItem(156);
                GameDefines.VipShowInfo.Append("每周获得宝物抽奖券\n");
            }
            // A change of month between the last start and now sets IsNewMonth. The monthly car
            // kit is then added to the Store while that flag is set, including when it was already
            // set before this call.
            if (newYear != leftMonth)
            {
                GameDefines.IsNewMonth = true;
            }
            if (GameDefines.IsNewMonth)
            {
                Car car = new Car(0, apdat_.save_.ints[19], 89, 0);
                game.Store.GetInstance().Add(new CarKit(car));
                GameDefines.VipShowInfo.Append("每月获得AE86");
            }
            GameDefines.IsShowGet = true;
        }
       
        // The streak continues only when this start falls within 24 hours after that midnight,
        // which means the next calendar day. For example, a start on Monday at 23:00 followed by
        // one on Tuesday at 15:00 gives 15 hours, so the streak grows; a start on Wednesday at
        // 01:00 gives 25 hours and resets it to 1.
        long bootMilliSec = curTime-yesterday;
        apdat_.save_.ints[76]++; //起動日数更新
        if (bootMilliSec < 60L * 60L * 24L * 1000L)
        {
            apdat_.save_.ints[77]++; //連続起動日数更新
        }
        else
        {
            apdat_.save_.ints[77] = 1;
        }
        apdat_.UpdateLimitedItems(); //設計変更180821 限定アイテム購入切り替え
        apdat_.UpdateLimitedLottery();
        apdat_.UpdateLimitedEntry();
        apdat_.UpdateLicense();
        apdat_.save_.ints[152] = 0; //設計変更200313 広告見たアイテム案内フラグリセット。アイテム案内ですでに使われている。
        // presentCoin is fixed at 0, so only a streak of two days or more shows SubForm 125.
        int presentCoin = 0;//こいんおくりもの2連続起動処理クローズ20200209
        if (apdat_.save_.ints[77] >= 2 || 0 < presentCoin)
        {
            SubForm s = new SubForm(125);  //連続起動日数のアイテム案内
            Push(s);
        }

        int[] sponsorDays = SponsorData.SPONSOR_DAY;
        // lngs[17] is the time of the last sponsor payout, and a 0 there starts the count from
        // now.
        if (apdat_.save_.lngs[17] == 0)
        {
            apdat_.save_.lngs[17] = curTime;
        }
        c.SetTime(new Date(apdat_.save_.lngs[17]));
        // Walks forward day by day from the weekday of the last payout (1 = Sunday to 7 =
        // Saturday) until it reaches a day listed in SPONSOR_DAY. At least one day is counted, so
        // the payout day itself is excluded. For example, from a Tuesday (3) with 6 listed,
        // daysAfter becomes 3, which gives Friday 00:00.
        int latterDayOfWeek = c.Get(Calendar.DAY_OF_WEEK);
        int daysAfter = 1;
        while (true)
        {
            latterDayOfWeek++;
            if (latterDayOfWeek > 7)
            {
                latterDayOfWeek = 1;
            }
            bool match = false;
            for (int i = 0; i < sponsorDays.Length; i++)
            {
                if (sponsorDays[i] == latterDayOfWeek)
                {
                    match = true;
                }
            }
            if (match)
            {
                break;
            }
            daysAfter++;
        }

        c.Set(Calendar.DAY_OF_MONTH, c.Get(Calendar.DAY_OF_MONTH) + daysAfter);
        c.Set(Calendar.HOUR_OF_DAY, 0);
        c.Set(Calendar.MINUTE, 0);
        c.Set(Calendar.SECOND, 0);
        c.Set(Calendar.MILLISECOND, 0);

        long myday = c.GetTime().GetTime();
        // When that midnight has passed, sponsors with a contract trigger the payout event.
        // Sponsors at full satisfaction are reported by name and fee increase when there are one
        // or two of them, and by count alone when there are three or more.
        if (myday < curTime)
        {
            SponsorData[] contractSponsors = apdat_.GetContractSponsors();
            if (contractSponsors.Length > 0)
            {
                apdat_.ExecEvent(160, JString.ValueOf(contractSponsors.Length));
                Vector upSponsor = new Vector();
                for (int i = 0; i < apdat_.sponsorData_.Length; i++)
                {
                    SponsorData sData = apdat_.sponsorData_[i];
                    if (sData.satisfaction_ >= sData.GetSatisfactionMax())
                    {
                        upSponsor.AddElement(sData);
                    }
                }
                if (upSponsor.Size() == 1)
                {
                    SponsorData ud = (SponsorData)upSponsor.FirstElement();
                    apdat_.ExecEvent(262, LT(ud.name_) + "\t" + YEN(ud.feeUp_));
                }
                else if (upSponsor.Size() == 2)
                {
                    SponsorData ud0 = (SponsorData)upSponsor.ElementAt(0);
                    SponsorData ud1 = (SponsorData)upSponsor.ElementAt(1);
                    apdat_.ExecEvent(263, LT(ud0.name_) + "\t" + LT(ud1.name_) + "\t" + YEN(ud0.feeUp_) + "\t" + YEN(ud1.feeUp_));
                }
                else if (upSponsor.Size() >= 3)
                {
                    apdat_.ExecEvent(345, string.Empty + upSponsor.Size());
                }
                SubForm subForm = new SubForm(65);
                Push(subForm);
            }
            // The payout time moves to now even when there are no contracted sponsors.
            apdat_.save_.lngs[17] = curTime;
        }

        // Each non-null entry gets new weather once per new day.
        foreach (EntryData entry in apdat_.entryData_)
        {
            if (entry != null)
            {
                entry.ResetWeather();
            }
        }
        // The start time is saved last, so the day checks above always compare against the
        // previous start.
        apdat_.save_.lngs[8] = curTime;
        return true;
    }

}
}
