/*
 * Draws the loading screen and keeps time-limited game content in step with the clock. On the
 * first frame, or while no hint is chosen, the loading screen picks a hint by weighted random
 * choice. Shop items, race entries and lotteries take their windows from day values packed as
 * year*10000+month*100+day, where a year part of 0 means the window repeats every year; each
 * window is reopened or closed against GetTimeMillis. The collaboration helpers share
 * save_.ints[151], which holds the active collaboration or -1. Also computes house play points by
 * category, and rewrites metric units in text when Language.IsUSA() is true.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using data;
using game;
using game.map;
using java.lang;
using java.util;
using form;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.system;
using bririlin.unity.util;
using bririlin.unity.math;
using system.form;
using system.billing;

namespace main
{
    /// <summary>
    /// ゲームのデータ
    /// </summary>
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// deltaTime serves as an animation clock, where animCnt advances once per 50 ms. A value
        /// of 0 also acts as the signal to choose a fresh hint for this loading screen.
        /// </summary>
        public void DrawLoadingScreen(Graphics g, long deltaTime)
        {
            // The flag is cleared before the thread starts, so later frames of the same loading
            // screen do not start a second ConnectMatchRaceUpdate_Thread.
            if (GameDefines.IsMatchResult && GameDefines.IsRefreshInResult)
            {
                GameDefines.IsMatchResult = false;
                JThread threadMatch = new JThread(new ThreadStart(this.ConnectMatchRaceUpdate_Thread));
                threadMatch.Start();
            }

            // While any open form is an InstallForm, only a spinning sprite is drawn, and no hint
            // is selected or shown.
            bool installofmfirstTime = false;
            FormManager fmgr = FormManager.GetInstance();
            for (int i = 0; i < fmgr.GetFormsNum(); i++)
            {
                FormBase currForm = fmgr.GetForm(i);
                if (currForm != null)
                {
                    if (currForm is InstallForm)
                    {
                        installofmfirstTime = true;
                        break;
                    }

                }
            }
            if (installofmfirstTime)
            {
                // The rotation value is animCnt / 2 * 30, so it steps by 30 every 100 ms. For
                // example, deltaTime 250 gives animCnt 5, then 5 / 2 = 2, then 60.
                int animCnt = (int)(deltaTime / 50);

                surface.GameView gv = surface.GameView.GetInstance();
                ResourceManager res = IApplication.GetCurrentApp().GetResource() as ResourceManager;
                // The scale is pushed before the rotation, and both are popped after DrawSeb. The
                // pushes and pops must stay balanced, or later drawing would inherit the
                // transform.
                g.PushMatrix(Matrix.ScaleTemporary(0.13f, 0.13f, 0f, 0f));
                g.PushMatrix(Matrix.RotateTemporary(animCnt / 2 * 30, 0, 0));

                res.DrawSeb(g, gv.GetGameWidth() / 2, gv.GetGameHeight() / 2, 2);

                g.PopMatrix();
                g.PopMatrix();
            }
            else
            {
                // Selection runs on the first frame, or on any frame where no hint was picked yet.
                // If the try block throws, loadingHint_ stays null, so the next frame tries again.
                if (deltaTime == 0 || this.loadingHint_ == null)
                {
                    if (this.save_ != null)
                    {
                        try
                        {
                            this.loadingHint_ = null;

                            if (deltaTime == 0)
                            {
                                // The counter grows only on the first frame, so each loading
                                // screen counts once. Each hint's force_ is compared against this
                                // counter below.
                                this.save_.ints[140]++;
                            }

                            // Weights are stored by hint id_, so every non-null hint's id_ must be
                            // below hintData_.Length.
                            int[] ratio = new int[this.hintData_.Length];

                            int maxRatio = 0;
                            foreach (HintData hintData in this.hintData_)
                            {
                                if (hintData == null)
                                    continue;

                                // A hint still in state 0 is unlocked here once its term script
                                // passes. Hints that stay in state 0 keep weight 0 and are never
                                // chosen.
                                if (hintData.state_ == 0 && hintData.termScript_.Length > 0 && this.CheckTermScript(hintData.termScript_))
                                    hintData.ChangeState(1);
                                if (hintData.state_ == 0)
                                    continue;

                                int v = 0;
                                // There are three weight tiers. An unseen hint whose force_ equals
                                // the counter gets 100000, and an unseen hint with flag 1 gets
                                // 10000. Any other hint gets (100 + notCount_*10) * ratio_ / 100;
                                // for example, ratio_ 100 with notCount_ 3 gives 130.
                                if (hintData.count_ == 0 && hintData.force_ == this.save_.ints[140])
                                {
                                    v = 100000;
                                }
                                else if (hintData.count_ == 0 && hintData.Check(1L))
                                {
                                    v = 10000;
                                }
                                else
                                {
                                    v = (100 + hintData.notCount_ * 10) * hintData.ratio_ / 100;
                                    // An unseen hint with any force_ other than -1 gets weight 0
                                    // here, so it can only appear through the forced tier above.
                                    if (hintData.count_ == 0 && hintData.force_ != -1)
                                    {
                                        v = 0; // Ver1.50 通常プレイ時、未発見ヒントが単独出現しないように。
                                    }
                                }
                                ratio[hintData.id_] = v;
                                if (maxRatio < v)
                                    maxRatio = v;
                            }
                            // If a forced or flagged hint exists, every weight below the top one
                            // is zeroed. For example, weights {130, 10000, 100000} become {0, 0,
                            // 100000}, so only top-tier hints can be drawn.
                            if (maxRatio >= 10000)
                            {
                                for (int k = 0; k < ratio.Length; k++)
                                {
                                    if (ratio[k] < maxRatio)
                                        ratio[k] = 0;
                                }
                            }
                            // A result of -1 means nothing was picked, and loadingHint_ stays
                            // null.
                            int chosenId = Util.RandomChoice(ratio);
                            if (chosenId != -1)
                            {
                                this.loadingHint_ = this.hintData_[chosenId];
                                // The chosen hint's count_ rises and its notCount_ resets to 0.
                                // Every other unlocked hint's notCount_ grows by one, which raises
                                // its weight at the next selection.
                                this.loadingHint_.count_++;
                                this.loadingHint_.notCount_ = 0;
                                foreach (HintData hintData in this.hintData_)
                                {
                                    if (hintData == null || hintData.state_ == 0)
                                        continue;

                                    if (hintData != this.loadingHint_)
                                        hintData.notCount_++;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                int[] clip = g.GetClip();
                SurfaceBase sb = SurfaceManagerBase.CurrentSurface;

                // 背景描画
                g.SetColor(0, 0, 0);
                // The whole game area is cleared to black before the panel and the label are
                // drawn.
                g.FillRect(0, 0, sb.GetGameWidth(), sb.GetGameHeight());

                if (this.loadingHint_ != null)
                {
                    const int HINT_WIDTH = 220;
                    const int HINT_HEIGHT = 107;
                    // The 220x107 panel is centred. For example, a game width of 480 gives hintX =
                    // 240 - 110 = 130.
                    int hintX = sb.GetGameWidth() / 2 - HINT_WIDTH / 2;
                    int hintY = sb.GetGameHeight() / 2 - HINT_HEIGHT / 2;

                    // The panel frame comes from sprite 185 in three pieces. Frame 0 is the left
                    // cap at hintX, frame 1 is repeated across HINT_WIDTH - 20 from hintX + 10,
                    // and frame 2 is the right cap at hintX + 210.
                    this.resCom_.DrawSeb(g, hintX, hintY, 185, 0);
                    DrawSebRepeat(g, this.resCom_, hintX + 10, hintY, 185, 1, HINT_WIDTH - 20);
                    this.resCom_.DrawSeb(g, hintX + HINT_WIDTH - 10, hintY, 185, 2);

                    // This push pairs with PopLocalizeSetting after the body text; both must stay
                    // together.
                    Font.PushLocalizeSetting(false);

                    // The height is measured before PushFont(14), so the body box height equals
                    // two lines of the default font plus LINE_SPACE.
                    int standardHeight = g.GetFont(null).GetHeight();

                    const int TEXT_Y_OFS = 19;
                    const int LINE_SPACE = 16;

                    int textY = hintY + TEXT_Y_OFS;

                    g.PushFont(14);

                    g.SetColor(0xFF, 0xF1, 0x00);
                    g.DrawString(Language.LT("ヒント"), hintX + HINT_WIDTH / 2, textY, 2);

                    g.PopFont();

                    // The body text starts at hintY + 19 + 26, below the title line.
                    textY += 26;

                    g.SetColor(0xEE, 0xEE, 0xEE);
                    TextLayout.Draw(
                        g,
                        this.loadingHint_.text_,
                        hintX + 5,
                        textY,
                        HINT_WIDTH - 10,
                        standardHeight + LINE_SPACE + standardHeight,
                        Graphics.GetColorOfRGB(0xFF, 0xFF, 0xFF),
                        LINE_SPACE,
                        2);

                    Font.PopLocalizeSetting();
                }

                // The GetLanguageCode() == null test must stay before StartsWith, because calling
                // StartsWith on a null code would throw.
                if (Language.Japanese() || Language.GetLanguageCode() == null || Language.GetLanguageCode() == "en-US" || Language.GetLanguageCode().StartsWith("*"))
                {
                    g.PushFont(8);
                    int animCnt = (int)(deltaTime / 50);

                    string text = "Loading";
                    int width = g.StringWidth(text);
                    // The sprite frame advances every 100 ms, wrapping at sprite 182's frame
                    // count. The sprite is centred over the label, 10 pixels above the label's
                    // baseline y.
                    this.resCom_.DrawSeb(g, sb.GetGameWidth() - 4 - width / 2, sb.GetGameHeight() - 4 - 10, 182, animCnt / 2 % this.resCom_.seb[182].GetMaxFrame());
                    g.SetColor(0xFF, 0xFF, 0xFF);
                    // The label's left edge is placed at GameWidth - 4 - width, so its right edge
                    // sits 4 pixels from the screen edge.
                    g.DrawString(text, sb.GetGameWidth() - 4 - width, sb.GetGameHeight() - 4, 64);

                    g.PopFont();
                }
            }
        }

        /// <summary>
        /// A main grand prix in state 4 with levelupCount_ below 2 is promoted once every entry in
        /// promoGpTerms_ is in state 4 and has reached the target level. The target is its own
        /// levelupCount_ for id 0, and one higher for other ids. For example, id 3 at level 1 needs
        /// every term entry at level 2 or higher.
        /// </summary>
        public void UpdatePromoGrandprix()
        {
            foreach (EntryData go in this.mainGrandprix_)
            {
                if (go.state_ == 4 && go.levelupCount_ < 2)
                {
                    int lc = go.levelupCount_;
                    if (go.id_ != 0)
                        lc++;
                    bool b = true;
                    for (int i = 0; i < go.promoGpTerms_.Length; i++)
                    {
                        // promoGpTerms_ holds indexes into entryData_, not ids of mainGrandprix_.
                        EntryData data = this.entryData_[go.promoGpTerms_[i]];
                        if (data.levelupCount_ >= lc && data.state_ == 4)
                            continue;
                        b = false;
                    }
                    if (b)
                    {
                        if (go.id_ == 0)
                        {
                            // Grand prix id 0 does not level up directly. Instead it fires a start
                            // event chosen by its current level, and only if that event has not
                            // run yet.
                            int ev = EVENT_START_SUPER_GP;
                            if (go.levelupCount_ == 1)
                                ev = EVENT_START_ULTRA_GP;
                            if (go.levelupCount_ == 2)
                                ev = EVENT_START_ONI_GP;
                            if (!this.CheckAlreadyEvent(ev))
                                this.ExecEvent(ev, null, null);
                        }
                        else
                        {
                            go.LevelUp(true);
                        }
                    }
                }
            }
        }

        // ハウス獲得ポイント計算
        public long GetPlayPoint()
        {
            // The 8x2 buffer is cached and reused, so each call allocates nothing. It is
            // overwritten on every call.
            if (getPlayPointDetails_tmp == null)
                getPlayPointDetails_tmp = JTool.MakeArray<long[][]>(8, 2);

            long[][] details = GetPlayPointDetails(getPlayPointDetails_tmp);
            long playPoint = 0;
            // Only column 1, the points, is summed; column 0 holds the raw counts.
            for (int i = 0; i < details.Length; i++)
            {
                playPoint += details[i][1];
            }
            return playPoint;
        }

        public long[][] GetPlayPointDetails()
        {
            // Passing null makes the private overload allocate a new array, so the caller may keep
            // the result.
            return GetPlayPointDetails(null);
        }
        /// <summary>
        /// Each row i from 0 to 7 is one category. Column 0 receives the count and column 1 the
        /// points derived from it.
        /// </summary>
        private long[][] GetPlayPointDetails(long[][] details)
        {
            if (details == null)
                details = JTool.MakeArray<long[][]>(8, 2);

            // Clearing first matters when a reused buffer is passed in; a row left unfilled would
            // otherwise keep stale values.
            Util.ArrayInit(details, 0L);
            for (int i = 0; i < details.Length; i++)
            {
                long count = 0;
                long point = 0;
                if (i == 0)
                {
                    // 最高人気
                    count = this.save_.ints[53];
                    // The first count earns nothing and each further one earns 150. For example, a
                    // count of 4 gives 450.
                    point = (count - 1) * 150;
                }
                else if (i == 1)
                {
                    // イベントポイント  1000P→半分→半分・・・
                    count = this.save_.lngs[0];
                    // Every 1000 recorded points is worth 1. Above each border of 1000, 2000, and
                    // so on, the excess is halved again. For example, 3,500,000 gives 3500, then
                    // 1000 + 2500/2 = 2250 at border 1000, then 2000 + 250/2 = 2125 at border
                    // 2000, and 2125 is kept at border 3000.
                    point = ClampMin(count / 1000, 0);
                    long border = 1000;
                    while (true)
                    {
                        if (point > border)
                            point = border + (point - border) / 2;
                        else
                            break;
                        border += 1000;
                    }
                }
                else if (i == 2)
                {
                    // 車種(1種類 500P)
                    for (int j = 0; j < this.carData_.Length; j++)
                    {
                        // Each car that has been acquired is worth 500, and null slots are
                        // skipped.
                        if (this.carData_[j] != null && this.carData_[j].acquired_)
                            count++;
                    }
                    point = count * 500;
                }
                else if (i == 3)
                {
                    // カーパーツ(1種類 150P)
                    for (int j = 0; j < this.partsData_.Length; j++)
                    {
                        if (this.partsData_[j] != null && this.partsData_[j].acquired_)
                            count++;
                    }
                    point = count * 150;
                }
                else if (i == 4)
                {
                    // Tuning counts are summed over all slots of every car with tunePossible_ set,
                    // at 15 points each.
                    for (int j = 0; j < this.carData_.Length; j++)
                    {
                        if (this.carData_[j] != null && this.carData_[j].tunePossible_)
                        {
                            for (int k = 0; k < this.carData_[j].tuneCount_.Length; k++)
                            {
                                count += this.carData_[j].tuneCount_[k];
                            }
                        }
                    }
                    point = count * 15;
                }
                else if (i == 5)
                {
                    foreach (Character c in this.characters_)
                    {
                        if (c == null)
                            continue;
                        // Only characters with flag 128 count. Each contributes its fans capped at
                        // GetFansMax(), at 3 points per fan.
                        if (c.Check(128L))
                            count += ClampMax(c.fans_, c.GetFansMax());
                    }
                    point = count * 3;
                }
                else if (i == 6)
                {
                    // グランプリレベルアップ
                    foreach (EntryData d in this.mainGrandprix_)
                    {
                        if (d == null)
                            continue;
                        // Each main grand prix counts its level-ups, plus one if it is in state 4.
                        // For example, levelupCount_ 2 in state 4 counts 3, which gives 6000.
                        int v = d.levelupCount_;
                        if (d.state_ == 4)
                            v++;
                        count += v;
                    }
                    point = count * 2000;
                }
                else if (i == 7)
                {
                    // 車の記念品
                    for (int j = 0; j < this.carData_.Length; j++)
                    {
                        // Each car with a non-null fameRecord_ is worth 1000.
                        if (this.carData_[j] != null && this.carData_[j].fameRecord_ != null)
                            count++;
                    }
                    point = count * 1000;
                }

                details[i][0] = count;
                details[i][1] = point;
            }

            return details;
        }

        public static void DrawInfoBar(Graphics g, int x, int y, int w, int h, int colorType)
        {
            // colorType must index the start, end and border colour tables alike.
            DrawGradationBox(g, x, y, w, h, colorType, DEF_GRADATION_START_COLORS[colorType], DEF_GRADATION_END_COLORS[colorType]);
        }

        public static void DrawGradationBox(Graphics g, int x, int y, int w, int h, int colorType, int[] topColor, int[] bottomColor)
        {
            // The gradient fills the interior inset by 2 pixels. The outer border is drawn next,
            // then a light inner border inset by 1. For w 100 and h 20, this gives a 96x16 fill, a
            // 99x19 border and a 97x17 inner border. ClampMin keeps tiny boxes from producing
            // negative sizes.
            int width = ClampMin(w - 4, 0);
            int height = ClampMin(h - 4, 0);
            FillRect(g, x + 2, y + 2, width, height, topColor, bottomColor, 2);
            width = ClampMin(w - 1, 0);
            height = ClampMin(h - 1, 0);
            g.SetColor(DEF_INFO_BAR_BORDER_COLORS[colorType]);
            g.DrawRect(x, y, width, height);

            width = ClampMin(w - 1 - 2, 0);
            height = ClampMin(h - 1 - 2, 0);
            g.SetColor(0xDF, 0xF5, 0xFF);
            g.DrawRect(x + 1, y + 1, width, height);
        }

        /// <summary>
        /// Items with saleStartDate_ of -1 have no window and are skipped. An item whose window has
        /// ended loses its sale and stock, and a yearly window is moved to its next occurrence. The
        /// expiry check runs before the start check, so an item whose recomputed window already
        /// covers the current time restarts in the same pass.
        /// </summary>
        public void UpdateLimitedItems()
        {
            foreach (ItemData itemData in this.itemData_)
            {
                if (itemData == null)
                    continue;

                if (itemData.saleStartDate_ == -1)
                    continue;

                if (itemData.saleLastDate_ < GetTimeMillis())
                {
                    if (itemData.shopSale_)
                    {
                        itemData.shopSale_ = false;
                        itemData.saleNum_ = 0;
                    }
                    if (this.IsEveryYear(itemData.saleStart_, itemData.saleLast_))
                        GetTimePeriod(itemData.saleStart_, itemData.saleLast_, out itemData.saleStartDate_, out itemData.saleLastDate_);
                }

                if (itemData.CheckSalesPeriod() && !itemData.shopSale_)
                {
                    // A sale that opens always starts with saleNum_ set to 1.
                    itemData.StartShopSale(false);
                    itemData.saleNum_ = 1;
                }

                // Product 32 is restocked to 1 while the new-month flag is set. The flag is then
                // cleared, so only the first matching item in the loop is restocked.
                if (itemData.productId_ == 32 && itemData.CheckSalesPeriod() && GameDefines.IsNewMonth)
                {
                    itemData.saleNum_ = 1;
                    GameDefines.IsNewMonth = false;
                }
            }
        }

        public void UpdateLimitedEntry()
        {
            // Entries follow the same expire-then-reopen pattern as items.
            foreach (EntryData entryData in this.entryData_)
            {
                if (entryData == null)
                    continue;

                if (entryData.entryStartDate_ == -1)
                    continue;

                // An entry whose id_ matches save_.ints[22] or save_.ints[23] is not closed, even
                // after its end time has passed.
                if (entryData.entryLastDate_ < GetTimeMillis() && save_.ints[23] != entryData.id_ && save_.ints[22] != entryData.id_)
                {
                    if (entryData.state_ != 0)
                        entryData.ChangeState(0);
                    if (this.IsEveryYear(entryData.entryStart_, entryData.entryLast_))
                    {
                        GetTimePeriod(entryData.entryStart_, entryData.entryLast_, out entryData.entryStartDate_, out entryData.entryLastDate_);
                    }
                }
                // When the window is open and the entry is closed, its level, rank, champion
                // count, weather and prize flags are reset. Its prizes_ come from prizeItemFirst_,
                // and Find(true) runs afterwards.
                if (entryData.CheckEntryPeriod() && entryData.state_ == 0)
                {
                    entryData.levelupCount_ = 0;
                    entryData.highRank_ = -1;
                    entryData.rankPointDown_ = false;
                    entryData.championCount_ = 0;
                    entryData.ResetWeather();
                    entryData.prizes_ = Util.ArrayCopy(entryData.prizeItemFirst_);
                    entryData.acquireParticPrize_ = false;
                    entryData.acquireWinningPrize_ = false;

                    entryData.Find(true);
                }
            }
        }

        public void UpdateLimitedLottery()
        {
            long currentDate = GetTimeMillis();
            // The current time and calendar are read once, so every lottery in this pass is judged
            // against the same instant.
            int[] date = Util.ArrayCopy(GetCalendar(currentDate, false));
            foreach (LimitedLotteryData lotto in this.limitedLotData_)
            {
                if (lotto == null)
                    continue;

                if (!lotto.IsEnable())
                {
                    lotto.shown_ = false;
                    continue;
                }

                // An expired window is cleared to -1, so the next block rebuilds it for the
                // following year in the same pass. shown_ and new_ are reset along with it.
                if (lotto.lastDate_ != -1 && lotto.lastDate_ < currentDate)
                {
                    lotto.shown_ = false;
                    lotto.new_ = false;
                    lotto.startDate_ = -1;
                    lotto.lastDate_ = -1;
                }

                if (lotto.startDate_ == -1 && lotto.startDay_ != -1)
                {
                    long lastDate = 0;
                    long startDate = 0;

                    // lastDay is unpacked as year, month and day. A year of 0 means the date
                    // repeats every year.
                    int y = lotto.lastDay_ / 10000;
                    int m = (lotto.lastDay_ % 10000) / 100;
                    int d = (lotto.lastDay_ % 100);
                    if (y == 0)
                    {
                        y = date[0];
                        // The end instant is the last millisecond of the end day, which is
                        // midnight plus 86400000 - 1. If this year's end has already passed, the
                        // next year is used.
                        lastDate = GetCalendarTime(y, m, d, 0, 0, 0, 0, false) + 86400000L - 1;
                        if (lastDate < currentDate)
                            y++;
                    }
                    lastDate = GetCalendarTime(y, m, d, 0, 0, 0, 0, false) + 86400000L - 1;
                    y = lotto.startDay_ / 10000;
                    m = (lotto.startDay_ % 10000) / 100;
                    d = (lotto.startDay_ % 100);
                    if (y == 0)
                    {
                        y = date[0];
                        // A start month later than the end month means the window crosses a year
                        // boundary, so the start year steps back by one. The loop then moves the
                        // start forward while the next year's start still falls before the end.
                        // This places the start in the latest year before the end.
                        if ((lotto.lastDay_ % 10000) / 100 < m)
                            y--;
                        while (GetCalendarTime(y + 1, m, d, 0, 0, 0, 0, false) < lastDate)
                        {
                            y++;
                        }
                    }
                    startDate = GetCalendarTime(y, m, d, 0, 0, 0, 0, false);

                    lotto.startDate_ = startDate;
                    lotto.lastDate_ = lastDate;
                }

                // The lottery becomes visible, and is marked new, only once, when the current time
                // first falls inside [startDate_, lastDate_).
                if (!lotto.shown_ && lotto.startDate_ != -1 && lotto.startDate_ <= currentDate && currentDate < lotto.lastDate_)
                {
                    lotto.shown_ = true;
                    lotto.new_ = true;
                }
            }
        }
        /// <summary>
        /// 製品IDからアイテムデータの製品を探す
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public ItemData SearchProductItem(string productId)
        {
            // Matching uses the billing product id string. An item currently on shop sale is
            // preferred over one that is not, and if several match in either group, the last one
            // wins. The result is null when nothing matches.
            MyBilling mb = MyBilling.GetInstance();
            ItemData item = null;
            ItemData item2 = null;
            foreach (ItemData itemData in this.itemData_)
            {
                if (itemData == null || itemData.productId_ == -1)
                    continue;

                if ((string)mb.GetItem(itemData.productId_).productId_ == productId)
                {
                    if (itemData.shopSale_)
                        item = itemData;
                    else
                        item2 = itemData;
                }
            }
            if (item != null)
                return item;

            return item2;
        }

        /// <summary>
        /// 振動
        /// </summary>
        /// <param name="ms"></param>
        public static void Vibrator(long ms)
        {
            // The device vibrates only when system save setting 18 is nonzero.
            if (GetInstance().sysSave_.ints[18] == 0)
                return;
            Canvas.Vibrator(ms);
        }

        #region 駐車中の車関係
        /// <summary>
        /// 駐車中の車リストを取得する
        /// </summary>
        /// <param name="parking"></param>
        /// <returns></returns>
        public List<Car> GetParkingCarList(Building parking = null)
        {
            // The list holds garage cars whose state_ is not 1. Cars already held by any building
            // of model 254 are then removed, except the car held by the given parking building.
            // Passing a building therefore keeps that building's own car in the list.
            List<Car> parkingCarList = new List<Car>();
            for (int i = 0; i < garage_.Count; i++)
            {
                Car car = garage_[i];
                if (car.state_ != 1)
                {
                    parkingCarList.Add(car);
                }
            }
            foreach (Building eb in mapFactory_.modelBuildings_[254])
            {
                if (parking != eb && eb.car_ != null)
                    parkingCarList.Remove(eb.car_);
            }
            return parkingCarList;
        }
        #endregion

        public void DrawActivityButton(Graphics g, int x, int y)
        {
            // Image 187 is drawn, and touch id 61 is registered over its full size with the
            // FLAG_LICENSE option.
            Image img = resGame_.img[187];
            g.DrawImage(img, x, y);
            int messageX = x + 48;
            g.SetColor(0, 0, 0);
            TouchOption touchOption = TouchOption.Create(FLAG_LICENSE);
            surface.GameView.AddTouch(g, 61, x, y, img.GetWidth(), img.GetHeight(), 0, touchOption);
        }

        /// <summary>
        /// ログインレース結果からのメダル獲得
        /// </summary>
        /// <returns>獲得したメダル数</returns>
        public int GetShareMedals()
        {
            // 前回のレース結果取得
            int[] raceTimeArray = GetCalendar(this.save_.lngs[24], false);
            // Both dates are packed as year*10000 + month*100 + day, so a single integer
            // comparison orders calendar days. Five medals are returned whenever the last race
            // fell on an earlier day, however long ago.
            int raceTimeInt = raceTimeArray[0] * 10000 + raceTimeArray[1] * 100 + raceTimeArray[2];
            // 現在の日付
            int[] nowTimeArray = GetCalendar(null, false);
            int nowTimeInt = nowTimeArray[0] * 10000 + nowTimeArray[1] * 100 + nowTimeArray[2];
            // 前回の日付と今日の日付を比較
            if (raceTimeInt < nowTimeInt)
            {
                return 5;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 開催期間を取得する(startDay,lastDayから)
        /// </summary>
        /// <param name="startDay">開始日</param>
        /// <param name="lastDay">終了日</param>
        /// <param name="startDate">取得した開始日時間</param>
        /// <param name="lastDate">取得した終了日時間</param>
        public void GetTimePeriod(int startDay, int lastDay, out long startDate, out long lastDate)
        {
            // A startDay of -1 means no period. Both outputs become -1, which the Update methods
            // treat as "no window" and skip.
            if (startDay == -1)
            {
                startDate = -1;
                lastDate = -1;
                return;
            }

            long currentSystemTime = JSystem.CurrentTimeMillis();
            long currentDate = GetTimeMillis();
            int[] date = Util.ArrayCopy(GetCalendar(currentDate, false));

            long lastDate_ = 0;
            long startDate_ = 0;
            int y = lastDay / 10000;
            int m = (lastDay % 10000) / 100;
            // The end month is saved here because m is reused for the start month, and the
            // year-crossing test below still needs the end month.
            int mLastDay = m;
            int d = (lastDay % 100);
            if (y == 0)
            {
                y = date[0];
                // The end is the last millisecond of the end day. If a yearly end has already
                // passed this year, the next year's end is used.
                lastDate_ = GetCalendarTime(y, m, d, 0, 0, 0, 0, false) + 86400000L - 1;
                if (lastDate_ < currentDate)
                    y++;
            }
            lastDate_ = GetCalendarTime(y, m, d, 0, 0, 0, 0, false) + 86400000L - 1;
            y = startDay / 10000;
            m = (startDay % 10000) / 100;
            d = (startDay % 100);
            if (y == 0)
            {
                y = date[0];
                // A start month after the end month means the period spans a year boundary. The
                // loop then advances the start year while the following year's start is still
                // before the end, so the start lands in the latest year before the end.
                if (mLastDay < m)
                    y--;
                while (GetCalendarTime(y + 1, m, d, 0, 0, 0, 0, false) < lastDate_)
                {
                    y++;
                }
            }
            startDate_ = GetCalendarTime(y, m, d, 0, 0, 0, 0, false);

            startDate = startDate_;
            lastDate = lastDate_;
        }

        /// <summary>
        /// startDayの年指定部分に0が入っている場合即ち毎年開催かを判定する
        /// </summary>
        /// <param name="startDay"></param>
        /// <returns></returns>
        public bool IsEveryYear(int startDay, int lastDay)
        {
            // Returns true when the year part of startDay is 0, that is, when startDay is below
            // 10000.
            return startDay / 10000 == 0;
        }

        /// <summary>
        /// These per-body-style and per-parts-type records only ever increase. They collect the
        /// highest level seen across garage cars, their parts, and store stock of type 9 (car kits)
        /// and type 1 (parts).
        /// </summary>
        public void UpdateLevelHigh()
        {
            foreach (Car car in garage_)
            {
                if (car == null)
                    continue;
                BodyStyleData bodyStyle = car.GetBodyStyle();
                if (bodyStyle.levelHigh_ < car.level_)
                    bodyStyle.levelHigh_ = car.level_;
                foreach (Parts parts in car.parts_)
                {
                    if (parts == null)
                        continue;
                    PartsTypeData pdata = parts.GetPartsType();
                    if (pdata.levelHigh_ < parts.level_)
                        pdata.levelHigh_ = parts.level_;
                }
            }
            foreach (DataPack dataPack in store_.stock_)
            {
                if (dataPack == null)
                    continue;
                if (dataPack.type_ == 9)
                {
                    CarKit carKit = dataPack.Get<CarKit>();
                    BodyStyleData bodyStyle = carKit.GetBodyStyle();
                    if (bodyStyle.levelHigh_ < carKit.level_)
                        bodyStyle.levelHigh_ = carKit.level_;
                }
                if (dataPack.type_ == 1)
                {
                    Parts parts = dataPack.Get<Parts>();
                    PartsTypeData pdata = parts.GetPartsType();
                    if (pdata.levelHigh_ < parts.level_)
                        pdata.levelHigh_ = parts.level_;
                }
            }
        }

        public string GetTemperature(string s, int temperature)
        {
            // If the localised format contains "F", the value is converted from Celsius to
            // Fahrenheit. For example, 25 becomes 77, and 21 becomes 69.8, which truncates to 69.
            if (Language.LT(s).Contains("F"))
            {
                temperature = (int)(temperature * 1.8f + 32);
            }
            return Language.LT(s, "" + temperature);
        }

        #region MeasurementSystem
        public static long ChangeMeasurementSystem(long value, string unit)
        {
            // Adding 0.0001 before truncating keeps a float product such as 2.9999998 from
            // becoming 2. In this overload the unit is a copy, so the converted unit text is
            // discarded.
            return (long)(ChangeMeasurementSystemF(value, ref unit) + 0.0001f);
        }

        public static long ChangeMeasurementSystem(long value, ref string unit)
        {
            return (long)(ChangeMeasurementSystemF(value, ref unit) + 0.0001f);
        }

        public static float ChangeMeasurementSystemF(long value, string unit)
        {
            // Each of these overloads forwards to the ref float version below. The ones taking
            // unit by value drop the rewritten unit.
            return ChangeMeasurementSystemF(value, ref unit);
        }

        public static float ChangeMeasurementSystemF(long value, ref string unit)
        {
            return ChangeMeasurementSystemF((float)value, ref unit);
        }

        public static float ChangeMeasurementSystemF(float value, string unit)
        {
            return ChangeMeasurementSystemF(value, ref unit);
        }

        public static float ChangeMeasurementSystemF(float value, ref string unit)
        {
            ChangeMeasurementSystemF(ref value, ref unit);
            return value;
        }

        /// <summary>
        /// Outside the USA language setting, nothing changes and the method returns false.
        /// Otherwise the first table row whose From unit ends the string, as a whole word with an
        /// optional dot, is replaced by its To unit and the value is multiplied. For example, 5 km
        /// becomes 3.125 mi. A unit that already matches To is only multiplied.
        /// </summary>
        public static bool ChangeMeasurementSystemF(ref float value, ref string unit)
        {
            if (!Language.IsUSA())
                return false;

            foreach (MeasurementSystem ms in GetMeasurementSystem())
            {
                if (Regex.IsMatch(unit, @"\b" + ms.From + @"\.?$"))
                {
                    unit = unit.Substring(0, unit.Length - ms.From.Length) + ms.To;
                    value = value * ms.Mul;
                    return true;
                }
                else if (Regex.IsMatch(unit, @"\b" + ms.To + @"\.?$"))
                {
                    value = value * ms.Mul;
                    return true;
                }
            }
            return false;
        }

        public static string ChangeMeasurementSystem(string text, string unit = null)
        {
            string to = null;
            // Returns the converted text, or the original text when nothing was converted.
            ChangeMeasurementSystem(text, out to, unit);
            return to;
        }

        public static bool ChangeMeasurementSystem(string text, out string to, string unit = null)
        {
            to = text;

            if (!Language.IsUSA())
                return false;

            if (unit == null)
            {
                // Without a unit argument, a number followed by a unit at the end of the text is
                // converted. For example, "1,200 g" gives 1200 * 0.035274 = 42.3288, which formats
                // with one decimal as "42.3 oz.". Commas are stripped before parsing.
                Match m = Regex.Match(text, @"([0-9,.]+)(\s*)(g|kg|ml|l|km|oz|lb|gal|mi)(\.?)$", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    float value = float.Parse(m.Groups[1].Value.Replace(",", string.Empty));
                    unit = m.Groups[3].Value;

                    if (!ChangeMeasurementSystemF(ref value, ref unit))
                        return false;

                    // The small addition keeps a value such as 42.29999 from losing its last digit
                    // when GetMeasurementSystemString truncates it.
                    value += 0.0001f;

                    string valueString = string.Empty;
                    // Ounce results keep one decimal place, and all other units are formatted as
                    // whole numbers.
                    if (unit.StartsWith("oz", StringComparison.CurrentCultureIgnoreCase))
                        valueString = GetMeasurementSystemString(value, 1);
                    else
                        valueString = GetMeasurementSystemString(value);

                    to = text.Substring(0, m.Groups[1].Index)
                        + valueString
                        + m.Groups[2].Value
                        + unit
                        + m.Groups[4].Value;
                    return true;
                }
                else
                {
                    // When the text ends in a unit word with no number, only the unit is replaced,
                    // for example "km" becomes "mi". The text before the unit is kept.
                    m = Regex.Match(text, @"\b(g|kg|ml|l|km|oz|lb|gal|mi)(\.?)$", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        unit = m.Groups[1].Value;
                        ChangeMeasurementSystem(0, ref unit);
                        to = text.Substring(0, m.Groups[1].Index)
                            + unit
                            + m.Groups[2].Value;
                        return true;
                    }
                    else
                        return false;
                }
            }

            // With an explicit unit, the first number in the text is converted and every other
            // character is kept. The unit is used only to pick the conversion and is not written
            // into the text.
            Match m2 = Regex.Match(text, @"([0-9,.]+)", RegexOptions.IgnoreCase);
            if (!m2.Success)
                return false;

            float value4 = float.Parse(m2.Groups[1].Value.Replace(",", string.Empty));
            if (!ChangeMeasurementSystemF(ref value4, ref unit))
                return false;

            value4 += 0.0001f;

            string valueString2 = string.Empty;
            if (unit.StartsWith("oz", StringComparison.CurrentCultureIgnoreCase))
                valueString2 = GetMeasurementSystemString(value4, 1);
            else
                valueString2 = GetMeasurementSystemString(value4);

            to = text.Substring(0, m2.Groups[1].Index)
                + valueString2
                + text.Substring(m2.Groups[1].Index + m2.Groups[1].Length);
            return true;
        }

        /// <summary>
        /// Formats v with decimalFig decimals. If that would show zero, up to three more decimal
        /// places are tried to reach a nonzero digit. For example, 0.0353 with decimalFig 0 gives d
        /// 0 at one place, d 0 at two, and d 3 at three, which returns "0.03".
        /// </summary>
        private static string GetMeasurementSystemString(float v, int decimalFig = 0)
        {
            string s = string.Empty;

            int i = (int)v;
            int n = BririlinMath.Pow(10, decimalFig);
            int f = decimalFig;

            for (int index = 0; index < 3; index++)
            {
                int d = 0;
                if (n > 1)
                    d = (int)(v * n) % n;

                if (i > 0 || d > 0)
                {
                    if (f > 0)
                        return CommaSeparate(i) + "." + Format(d, f, '0');
                    else
                        return CommaSeparate(i);
                }

                f++;
                n *= 10;
            }

            // If no nonzero digit appears within the extra places, the value is printed with the
            // requested number of decimals.
            if (decimalFig > 0)
            {
                n = BririlinMath.Pow(10, decimalFig);
                return CommaSeparate(i) + "." + Format(((int)(v * n)) % n, decimalFig, '0');
            }

            return CommaSeparate(i);
        }

        private static List<MeasurementSystem> GetMeasurementSystem()
        {
            // The table is built once and cached in a static field. Rows are searched in order, so
            // for "ml" the first row always wins and maps it to "oz.".
            if (neasurementSystemTable_ == null)
            {
                neasurementSystemTable_ = new List<MeasurementSystem>();
                neasurementSystemTable_.Add(new MeasurementSystem("g", "oz.", 0.035274f));
                neasurementSystemTable_.Add(new MeasurementSystem("kg", "lb.", 2.202643f));
                neasurementSystemTable_.Add(new MeasurementSystem("ml", "oz.", 0.033818f));
                neasurementSystemTable_.Add(new MeasurementSystem("ml", "fl oz.", 0.033818f));
                neasurementSystemTable_.Add(new MeasurementSystem("ml", "MPG", 0.033818f));
                neasurementSystemTable_.Add(new MeasurementSystem("l", "gal", 0.26455f));
                neasurementSystemTable_.Add(new MeasurementSystem("km", "mi", 0.625f));
            }
            return neasurementSystemTable_;
        }
        #endregion

        /// <summary>
        /// 同期を取りたい処理（アプリ外から数値が入るようなもの。カンストしてある数値に余分に変化を入れるというのは禁止）
        /// </summary>
        public void SynchronizeCheat(long interval = 30 * 1000)
        {
            // The server check runs at most once per interval, 30 s by default. A negative elapsed
            // time, as after a clock change, also triggers a check.
            BririlinBase bririlin = BririlinBase.GetInstance();
            long time = JSystem.CurrentTimeMillis() - lastSynchronizedCheatTime_;
            if (time < 0 || interval <= time)
            {
                try
                {
                    GameDataRecord r = new GameDataRecord(bririlin.GetFriendIdInt(), 0, true);
                    r.Add("ban");
                    r = bririlin.ConnectGameData(r);
                    // Action is taken only when the local flag and the server's "ban" value
                    // disagree. If the local flag is unset, it is set and saved; if it is set but
                    // the server's value is not, 1 is written back to the server. Any exception is
                    // ignored.
                    if (r != null && r.Exist() && bririlin.IsCheater() != (r.GetValue("ban") == 1))
                    {
                        if (bririlin.IsCheater() == false)
                        {
                            bririlin.SetCheater(true);
                            bririlin.Save();
                        }
                        else
                        {
                            // BANの解除は行わない。サーバ側の値が外れていたら付け直す
                            r = new GameDataRecord(bririlin.GetFriendIdInt(), 0, true);
                            r.Add("ban", 1);
                            bririlin.ConnectGameData(r);
                        }
                    }
                }
                catch
                {
                }
                // The timestamp is updated even after a failure, so a failed request
                // waits a full interval before it is tried again.
                lastSynchronizedCheatTime_ = JSystem.CurrentTimeMillis();
            }
        }

        /// <summary>
        /// save_.ints[151] holds the active collaboration, or -1. A collaboration whose start
        /// equals its end is skipped. When none is active and one is inside its period, that one is
        /// recorded if its appear event has not run, and event 500 fires. When the active one's
        /// period ends, event 500 is ended. Each of these paths breaks out of the loop, so at most
        /// one change happens per call.
        /// </summary>
        public void UpdateCollabo()
        {
            foreach (Collabos c in CollaboList)
            {
                long start, last;
                GetCollaboDate(c, out start, out last);
                if (start == last) continue;
                bool collabating = start <= GetTimeMillis() && GetTimeMillis() < last;

                int targetStartEvent = -1, targetLastEvent = -1;
                if (c == Collabos.Funya) { targetStartEvent = EVENT_FUNYA_APPEAR; targetLastEvent = EVENT_FUNYA_TIMELIMIT1; }
                if (c == Collabos.Gumball) { targetStartEvent = EVENT_GUMBALL_APPEAR; targetLastEvent = EVENT_GUMBALL_TIMELIMIT1; }

                if (save_.ints[151] == -1)
                {
                    // まだコラボしてない
                    if (collabating)
                    {
                        // このタイミングでコラボ開始
                        if (collabating && !CheckAlreadyEvent(targetStartEvent))
                        {
                            // 初出なら
                            save_.ints[151] = (int)c;
                        }
                        // Event 500 fires only when a collaboration was recorded. The loop still
                        // stops for any collaboration inside its period, even when nothing was
                        // recorded.
                        if (save_.ints[151] != -1)
                        {
                            ExecEvent(500, null, null);
                        }
                        break;// ※早期リターン
                    }
                }
                else if (save_.ints[151] == (int)c)
                {
                    // このキャラが来てる
                    if (!collabating)
                    {
                        // If the appear event never ran, the slot is simply freed. Otherwise the
                        // time-limit event runs once, guarded by CheckAlreadyEvent.
                        if (!CheckAlreadyEvent(targetStartEvent))
                        {
                            save_.ints[151] = -1;
                        }
                        else if (!CheckAlreadyEvent(targetLastEvent))
                        {
                            ExecEvent(targetLastEvent, null, null);
                        }
                        EndEvent(500);
                        break;// ※早期リターン
                    }
                }
            }
        }

        /// <summary>
        /// コラボの残ポイント
        /// </summary>
        /// <returns></returns>
        public int GetRemainCollaboPoint()
        {
            // For the active collaboration, the firstResearchData_ values of its three items not
            // yet bought are added up, and the points held in save slot 150 or 153 are subtracted.
            // For example, unbought items worth 300 and 500 with 200 held give 600. With no
            // collaboration active, the result is 0.
            if (save_.ints[151] == (int)Collabos.Funya)
            {
                int sum = 0;
                if (itemData_[AppData.EVENT_TECHNOLOGY_LEVELUP_SKIP].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_TECHNOLOGY_LEVELUP_SKIP].firstResearchData_;
                if (itemData_[AppData.EVENT_TECHNOLOGY_LEVEL_MAX].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_TECHNOLOGY_LEVEL_MAX].firstResearchData_;
                if (itemData_[AppData.EVENT_TECHNOLOGY_LEVELUP].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_TECHNOLOGY_LEVELUP].firstResearchData_;
                return sum - save_.ints[150];
            }
            if (save_.ints[151] == (int)Collabos.Gumball)
            {
                int sum = 0;
                if (itemData_[AppData.EVENT_PRESENT_FIRST].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_PRESENT_FIRST].firstResearchData_;
                if (itemData_[AppData.EVENT_PRESENT].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_PRESENT].firstResearchData_;
                if (itemData_[AppData.EVENT_TRANSPORTER_FIRST].buyNum_ == 0)
                    sum += itemData_[AppData.EVENT_TRANSPORTER_FIRST].firstResearchData_;
                return sum - save_.ints[153];
            }
            return 0;
        }

        public Collabos GetCollabo()
        {
            // The raw save value is cast directly, so the result is -1 when no collaboration is
            // active.
            return (Collabos)save_.ints[151];
        }

        public Character GetCollaboChara()
        {
            // Each collaboration maps to a fixed character slot, 37 or 44. Null is returned when
            // none is active.
            Collabos c = GetCollabo();
            if (c == Collabos.Funya) { return characters_[37]; }
            if (c == Collabos.Gumball) { return characters_[44]; }
            return null;
        }

        /// <summary>
        /// コラボ先webページのオープン
        /// </summary>
        /// <param name="collabo"></param>
        public void OpenCollaboWeb(Collabos collabo)
        {
            // Opens the collaboration's external page in the browser and records a page view for
            // it with the analytics tracker.
            if (collabo == Collabos.Funya)
            {
                Canvas.OpenBrowser("http://www.funyage.com/#/gamelist");
                analytics.AnalyticsTracker.TrackPageView(true, new string[] { "funyamora.com" });
            }
            if(collabo == Collabos.Gumball)
            {
                string url;
                // APPLI_TYPE 2 selects one store link, and every other value selects the other.
                if(Config.APPLI_TYPE == 2)
                {
                    url = "https://play.google.com/store/apps/details?id=com.qcplay.slimegogogo";//GP
                }
                else
                {
                    url = "https://itunes.apple.com/app/id1044966398?mt=8";//AP
                }
                Canvas.OpenBrowser(url);
                analytics.AnalyticsTracker.TrackPageView(true, new string[] { "gumball.com" });
            }

        }
    }
}
