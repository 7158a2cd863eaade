/*
 * Runs one update step of a SubForm screen. Before looking at the screen type, it checks two
 * static result flags, in MonkeyGameLog and in MailManager. When either flag holds a result, it
 * grants the listed goods through apdat_ and the Store singleton, clears the list and saves. It
 * then picks a branch by type_. Most types return the result of their own TYPE_*_Update method.
 * The share, fame, hint-page, collaboration-shop, career-change and career-announcement screens
 * are handled inline, keeping their state across calls in frame_, mode_, page_, select_ and the
 * value fields.
 */
using System;
using UnityEngine;

using game;
using data;
using main;
using java.util;

using Color = UnityEngine.Color;

using bririlin.unity.util;
using bririlin.unity.system;

using Assets.MonkeyScript;


namespace form {
public partial class SubForm : MyFormBase, java.lang.JRunnable {
    /// <summary>
    /// Both reward checks run on every call, whatever type_ is. After them, at most one screen
    /// branch decides the return value, and a type that matches nothing falls through to the final
    /// return.
    /// </summary>
    private bool _update() {
        //アイテムコードの結果
        if(MonkeyGameLog.DuihuanmaGet > 0) {
            // A value of 1 means success, with the goods waiting in DuihuamaData. Any other
            // positive value goes to the else branch and reports an invalid code. Zero means
            // nothing is pending.
            if (MonkeyGameLog.DuihuanmaGet == 1) {
                // The flag is cleared before anything is granted, so the same result is not
                // processed again on the next frame. If DuihuamaData is empty, nothing is granted,
                // no message is shown and nothing is saved.
                MonkeyGameLog.DuihuanmaGet = 0;
                if (MonkeyGameLog.DuihuamaData.Count > 0) {
                    String Msg = "获得物品：";
                    foreach (MonkeyGameLog.PlayerDuihuanmaGoods tmp in MonkeyGameLog.DuihuamaData) {
                        // goodsID packs a category and an index: the thousands give the category
                        // and the remainder gives the index. Example: 103042 gives mLeixing 103
                        // and mindex 42, which is then looked up as a parts id.
                        int mLeixing = tmp.goodsID / 1000;
                        int mindex = tmp.goodsID - mLeixing * 1000;
                        int num = tmp.goodsNum;
                        // In category 100, index 0 adds medals, 1 adds research points and 2 adds
                        // money; any other index in this category grants nothing. Every category
                        // branch also requires a positive count.
                        if (mLeixing == 100 && num > 0) {
                            if (mindex == 0) {
                                apdat_.AddMedal(num, 9, new int[0]);
                                Msg = " 奖牌 " + num + "枚";
                            }
                            if (mindex == 1) {
                                apdat_.AddResearch(num);
                                Msg = " 获得 "+num+"研究点";
                            }
                            if (mindex == 2) {
                                apdat_.AddMoney(num, true);
                                Msg = " 获得 " + num + "金";
                            }
                        }
                        // Category 103 grants parts. The first PartsData whose id_ equals mindex
                        // is wrapped in one Parts object, and that same object is passed to
                        // Store.Add num times.
                        if (mLeixing == 103 && num > 0) {
                            foreach (PartsData data in apdat_.partsData_) {
                                if (data == null) continue;
                                if (data.id_ == mindex) {
                                    Parts parts = new Parts(data, null);
                                    for (int t = 0; t < num; t++) {
                                        Store.GetInstance().Add(parts, true);
                                    }
                                    Msg = " 获得" + num + "个" + parts.GetName();
                                    break;
                                }
                            }
                        }
                        // Category 104 builds a car kit from the CarData whose id_ matches mindex.
                        // If no entry matches, nothing is granted and Msg keeps its earlier text.
                        if (mLeixing == 104 && num > 0) {
                            for (int i = 0; i < apdat_.carData_.Length; i++) {
                                if (apdat_.carData_[i] == null) continue;
                                if (apdat_.carData_[i].id_ == mindex) {
                                    CarData cardata = apdat_.carData_[i];
                                    // The car takes save_.ints[19] as its second constructor
                                    // argument and is given the color of teamData_[0].
                                    Car car = new Car(0,
                                            apdat_.save_.ints[19],
                                            cardata.id_, 0);
                                    car.color_ = apdat_.teamData_[0].color_;
                                    // All 28 spec slots are filled from the CarData first, because
                                    // durability_ is read from spec 0 of the car itself.
                                    for (int s = 0; s < 28; s++) {
                                        car.speck_[s] = cardata.GetSpeck(s, null, false, true);
                                    }
                                    car.durability_ = car.GetSpeck(0, true, true);
                                    // The name joins the data's short name, the first driver's
                                    // name and the development count. Outside Japanese mode, a
                                    // space separates the short name from the driver name.
                                    if (MyFormBase.Jp() == true) {
                                        car.name_ = cardata.omitName_
                                                + apdat_.driveData_[0].name_
                                                + cardata.devcnt_;
                                    } else {
                                        car.name_ = cardata.omitName_
                                                + " "
                                                + apdat_.driveData_[0].name_
                                                + cardata.devcnt_;
                                    }
                                    car.ChangeState(0);
                                    for (int j = 0; j < num; j++) {
                                        // num CarKit objects are created, each wrapping the same
                                        // Car instance built above.
                                        Store.GetInstance().Add(new CarKit(car));
                                    }
                                    Msg = " 获得" + num + "个" + car.name_;
                                    break;
                                }
                            }
                        }
                        // Category 105 grants items. The scan does not stop at the first match, so
                        // every ItemData entry whose id_ equals mindex is processed, and each one
                        // overwrites Msg.
                        if (mLeixing == 105 && num > 0) {
                            for (int j = 0; j < apdat_.itemData_.Length; j++) {
                                ItemData data = apdat_.itemData_[j];
                                if (data == null) continue;
                                if (data.id_ == mindex) {
                                    // i picks how the item is delivered: 1 runs the item's script
                                    // once per unit, 0 adds one unit to Store per iteration, and
                                    // -1 (the TYPE_CAR_SHOP id) delivers nothing. Example: mindex
                                    // 220 lies in 214..232, so its execsScript_ runs num times.
                                    int i = -1;
                                    if (mindex == TYPE_CAR_SHOP) {
                                    } else if (mindex >= 50 && mindex <= TYPE_COMPOSE_MATERIAL) {
                                        i = 1;
                                    } else if (mindex >= TYPE_ITEM_SHOP && mindex <= TYPE_BUILD_UPGRADE) {
                                        i = 1;
                                    } else if (mindex >= 214 && mindex <= 232) {
                                        i = 1;
                                    } else if (mindex == 300) {
                                        i = 1;
                                    } else {
                                        i = 0;
                                    }
                                    for (int t = 0; t < num; t++) {
                                        if (i == 1) {
                                            apdat_.ExecuteScript(data.execsScript_, true, "0", new int[1], 0);
                                        } else if (i == 0) {
                                            Store.GetInstance().Add(data, 1);
                                        } else {
                                            break;
                                        }
                                    }
                                    Msg = " 获得" + num + "个" + data.name_;
                                }
                            }
                        }
                        // One message is pushed per goods entry, using whatever Msg holds at that
                        // point. The initial text appears only when the first entry matches no
                        // branch or its count is zero or less.
                        Push(Msg);
                    }
                    // The list is cleared only after every entry has been handled. Both the system
                    // save and the game save are then written, so the granted goods are stored.
                    MonkeyGameLog.DuihuamaData.Clear();
                    AppData.GetInstance().SaveSystem();
                    AppData.GetInstance().SaveGame(false, true);
                }
            }
            else {
                // Any positive value other than 1 is reset and reported as an invalid code; no
                // goods are touched.
                MonkeyGameLog.DuihuanmaGet = 0;
                Push("无效兑换码");
            }
        }

        //郵箱結果
        if (MailManager.MailsDataGet > 0) {
            // Mail attachments use the same flag rule: 1 means success with goods in MailsData,
            // and any other positive value reports a failure.
            if (MailManager.MailsDataGet == 1) {
                MailManager.MailsDataGet = 0;
                if (MailManager.MailsData.Count > 0) {
                    String Msg = "获得物品：";
                    foreach (MailManager.PlayerMailGoods tmp in MailManager.MailsData) {
                        // Only goodsID 100 is handled, granting that many medals with 0 as the
                        // second argument. Other goods ids in the list are cleared below without
                        // being granted.
                        if (tmp.goodsID == 100 && tmp.goodsNum > 0) {
                            apdat_.AddMedal(tmp.goodsNum, 0, new int[0]);
                            Msg = "成功获得奖牌 " + tmp.goodsNum + "枚";
                        }
                    }
                    MailManager.MailsData.Clear();
                    // The inbox mail named by MailManager.GetMailID is removed after the
                    // attachment list is cleared. The game then autosaves before the message is
                    // shown.
                    Singleton<Globals>.Instance.MMailManager.RemoveInBoxMail(MailManager.GetMailID);
                    apdat_.AutoSave();
                    Push(Msg);
                }
            }
            else {
              MailManager.MailsDataGet = 0;
              Push("领取附件失败！");
            }
        }
        // Dispatch on the screen type. The first matching check returns, and several types share
        // one handler. For example, the garage, race machine and fame car select screens all use
        // TYPE_GARAGE_Update.
        if (type_ == 1 || type_ == 16) return TYPE_DIALOG_Update();              // ダイアログ
        if (type_ == 2) return TYPE_MAIN_MENU_Update();      // メインメニュー
        if (type_ == 5) return TYPE_RACE_MENU_Update();      // レースメニュー
        if (type_ == 6) return TYPE_OFFICE_MENU_Update();    // オフィスメニュー
        if (type_ == 7) return TYPE_GRANDPRIX_MENU_Update();
        if (type_ == 4) return TYPE_SYSTEM_MENU_Update();    // システムメニュー
        if (type_ == TYPE_MEMBER_MENU) return TYPE_MEMBER_MENU_Update();
        if (type_ == TYPE_MACINE_MENU) return TYPE_MACINE_MENU_Update();     // マシンメニュー
        if (type_ == TYPE_TALENT_MENU) return TYPE_TALENT_MENU_Update();
        if (type_ == 22) return TYPE_TEAMINFO_Update();      // チーム情報
        if (type_ == 17) return TYPE_SAVE_MENU_Update();
        if (type_ == 0) return TYPE_TALK_Update();           // 会話
        if (type_ == 30) return TYPE_CREATE_CAR_Update();
        if (type_ == 8) return TYPE_EVENT_Update();
        if (type_ == TYPE_LAYOFF) return TYPE_LAYOFF_Update();
        if (type_ == TYPE_GROUPINFO) return TYPE_GROUPINFO_Update();
        if (type_ == 64) return TYPE_SETUP_Update();
        if (type_ == TYPE_GETITEM) return TYPE_GETITEM_Update();
        if (type_ == TYPE_NEW_ENTRY) return TYPE_GETITEM_Update();
        if (type_ == 9) return TYPE_CONFIG_Update();          // 設定
        // Type 10 has no update logic and reports true on every call.
        if (type_ == 10) return true;          // クレジット
        if (type_ == 11) return TYPE_SAVE_Update();        // セーブ画面
        if (type_ == 12) return TYPE_NEWS_Update();          // ニュース
        if (type_ == 13) return TYPE_WAIT_Update();          // ウエイト
        if (type_ == 14) return TYPE_CLEARPOINT_Update();    // クリアポイント表示
        if (type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT) return TYPE_GARAGE_Update();  //车库
        if (type_ == TYPE_PARKING_SELECT) return TYPE_PARKING_SELECT_Update();    // ガレージ
        if (type_ == 18) return TYPE_MAKE_TEAM_Update();     // チーム編成
        // Types 20, 111 and TYPE_RACE_READY_RETRY all go through the same race-ready handler.
        if (type_ == 20 || type_ == 111 || type_ == TYPE_RACE_READY_RETRY) return TYPE_RACE_READY_Update();     // レース準備
        // Six entry-related types, covering normal, grand prix, match, rematch, rival and level-up
        // races, share the entry-race handler.
        if (type_ == TYPE_ENTRY_RACE || type_ == TYPE_ENTRY_GRANDPRIX || type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE || type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE) return TYPE_ENTRY_RACE_Update();// エントリー
        if (type_ == TYPE_REPAIR_CAR) return TYPE_REPAIR_CAR_Update();   // 耐久度回復
        if (type_ == TYPE_TRAINING || type_ == TYPE_LEVELUP) return TYPE_TRAINING_Update();      // トレーニング
        if (type_ == TYPE_RECONTRACT) return TYPE_RECONTRACT_Update();     // 再契約
        if (type_ == TYPE_OFFER) return TYPE_OFFER_Update();   // スカウト
        if (type_ == TYPE_MEMBER) return TYPE_MEMBER_Update();   // メンバー
        if (type_ == TYPE_ACTIVITY) return TYPE_ACTIVITY_Update();   // 活動方針
        if (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) return TYPE_USE_TOOL_CHARA_Update();
        if (type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST || type_ == TYPE_MEC_TRAINING_MEMBER || type_ == TYPE_ASSIGN_CHANGE) return TYPE_MEMBERLIST_Update();
        if (type_ == 27) return TYPE_SPONSOR_CONTRACT_Update();
        if (type_ == 28) return TYPE_SPONSOR_INFO_Update();
        if (type_ == 19) return TYPE_CIRCUIT_INFO_Update();
        if (type_ == 29) return TYPE_LABORATORY_Update();
        if (type_ == 34) return TYPE_TUNE_PARTS_LIST_Update();
        if (type_ == 36) return TYPE_TUNE_MACHINE_LIST_Update();
        if (type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_DEVCAR_GROUP || type_ == TYPE_TUNEUP_GROUP || type_ == TYPE_EVOLUTION_GROUP || type_ == TYPE_ANALYSIS_GROUP) return TYPE_RESEARCH_GROUP_Update();
        if (type_ == 50) return TYPE_RACE_GROUP_Update();
        if (type_ == TYPE_EMPROY_GROUP) return TYPE_EMPROY_GROUP_Update();
        if (type_ == TYPE_SPONSOR_PAY) return TYPE_SPONSOR_PAY_Update();
        if (type_ == TYPE_DEVELOPED_MACHINE) return TYPE_DEVELOPED_MACHINE_Update();
        if (type_ == TYPE_TUNEUPD_PARTS || type_ == TYPE_TUNEUPD_MACHINE) return TYPE_TUNEUPD_PARTS_Update();
        if (type_ == TYPE_UPGRADE_FINISH) return TYPE_UPGRADE_FINISH_Update();
        if (type_ == TYPE_ANALYSIS) return TYPE_ANALYSIS_Update();
        if (type_ == TYPE_COMPOSE_PARTS_SELECT) return TYPE_COMPOSE_PARTS_SELECT_Update();
        if (type_ == TYPE_COMPOSE_MATERIAL) return TYPE_COMPOSE_MATERIAL_Update();
        if (type_ == TYPE_COMPOSE_EXECUTE) return TYPE_COMPOSE_EXECUTE_Update();
        if (type_ == TYPE_EQUIP_PARTS) return TYPE_EQUIP_PARTS_Update();
        if (type_ == TYPE_HEAD_SELECT) return TYPE_HEAD_SELECT_Update();
        if (type_ == TYPE_BUILD_INFO) return TYPE_BUILD_INFO_Update();
        if (type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT) return TYPE_STORE_Update();
        if (type_ == TYPE_BUILD) return TYPE_BUILD_Update();
        if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT) return TYPE_GIFT_Update();    // お年玉
        if (type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP) return TYPE_CAR_SHOP_Update();
        if (type_ == TYPE_FRIEND_INVITE) return TYPE_FRIEND_INVITE_Update();
        if (type_ == TYPE_LOTTERY) return TYPE_LOTTERY_Update();
        if (type_ == TYPE_GARAGE_LIST) return TYPE_GARAGE_LIST_Update();
        if (type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103) return TYPE_DESIGNER_SELECT_Update();
        if (type_ == 100 || type_ == 102 || type_ == 104) return TYPE_DESIGN_Update();
        if (type_ == 105) return TYPE_NITRO_CHARGE_Update();
        if (type_ == 107) return TYPE_TECHNOLOGY_Update();
        if (type_ == 109) return TYPE_TECHNOLOGY_LVUP_Update();
        if (type_ == 110) return TYPE_PRESENT_Update();
        if (type_ == TYPE_MEC_TRAINING_PLAN) return TYPE_MEC_TRAINING_PLAN_Update();
        // TYPE_MEC_TRAINING_SELECT also returns true without reading any input here.
        if (type_ == TYPE_MEC_TRAINING_SELECT) return true;
        if (type_ == TYPE_MEC_TRAINING_RESULT) return TYPE_MEC_TRAINING_RESULT_Update();
        if (type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO) return TYPE_LVUP_SKILL_SELECT_Update();
        if (type_ == TYPE_LVUP_SKILL) return TYPE_LVUP_SKILL_Update();
        if (type_ == TYPE_PARTS_INFO) return TYPE_PARTS_INFO_Update();
        if (type_ == TYPE_RANKUP) return TYPE_RANKUP_Update();
        if (type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST) return TYPE_ENTRY_LIST_Update();
        if (type_ == TYPE_LICENSE) return TYPE_LICENSE_Update();
        if (type_ == TYPE_LOGIN_BONUS) return TYPE_LOGIN_BONUS_Update();
        if (type_ == TYPE_LOGIN_NEWS) return TYPE_LOGIN_NEWS_Update();
        if (type_ == TYPE_MATCHRACE_LOG) return TYPE_MATCHRACE_LOG_Update();
        if (type_ == TYPE_MATCHRACE_RESULT) return TYPE_MATCHRACE_RESULT_Update();
        if (type_ == TYPE_RIVALRACE_RESULT) return TYPE_RIVALRACE_RESULT_Update();
        if (type_ == TYPE_TUNE_MACHINE) return TYPE_TUNE_MACHINE_Update();
        if (type_ == TYPE_CAR_COLOR_SELECT) return TYPE_CAR_COLOR_SELECT_Update();
        if (type_ == TYPE_STATUS_HINT) return TYPE_STATUS_HINT_Update();
        if (type_ == TYPE_BUILD_LIST) return TYPE_BUILD_LIST_Update();
        // The mail screen closes only on soft label 3. Otherwise it falls through the remaining
        // checks and ends at the final return true.
        if (type_ == TYPE_MAIL) {
          if (apdat_.IsPushSoftLabel(3)) return Pop();
        }
        if (type_ == TYPE_USE_TOOL) return TYPE_USE_TOOL_Update();
        if (type_ == TYPE_EVOLUTION_WINDOW) return TYPE_EVOLUTION_WINDOW_Update();
        if (type_ == TYPE_EVOLUTION) return TYPE_EVOLUTION_Update();
        if (type_ == TYPE_MODELCAR_INFO) return TYPE_MODELCAR_INFO_Update();
        if (type_ == TYPE_OWNER_INFO) return TYPE_OWNER_INFO_Update();
        if (type_ == TYPE_OWNER_SKILL) return TYPE_OWNER_SKILL_Update();
        if (type_ == TYPE_BUILD_UPGRADE) return TYPE_BUILD_UPGRADE_Update();
        if (type_ == TYPE_TECH_UPGRADE) return TYPE_TECH_UPGRADE_Update();
        if (type_ == TYPE_LICENSE_ACQUIRE) return TYPE_LICENSE_ACQUIRE_Update();
        if (type_ == TYPE_FRIENDAUB_GET) return TYPE_FRIENDAUB_GET_Update();
        if (type_ == TYPE_FRIENDAUB_EDIT) return TYPE_FRIENDAUB_EDIT_Update();
        if (type_ == TYPE_BOX_OPEN) return TYPE_BOX_OPEN_Update();
        if (type_ == TYPE_COMPENSATION) return TYPE_COMPENSATION_Update();
        if (type_ == TYPE_MARKET_NOTES) return TYPE_MARKET_NOTES_Update();
        if (type_ == TYPE_BILLING_ERR) return TYPE_BILLING_ERR_Update();
        if (type_ == TYPE_BUY_BILLING_ITEM) return TYPE_BUY_BILLING_ITEM_Update();
        if (type_ == TYPE_RECEIVED_MARKET || type_ == TYPE_RECEIVED_INSTALLBONUS) return TYPE_RECEIVED_MARKET_Update();
        if (type_ == TYPE_KIYAKU) return TYPE_KIYAKU_Update();
        if (type_ == TYPE_MARKET_RIREKI) return TYPE_MARKET_RIREKI_Update();
        if (type_ == TYPE_CHINDON) return TYPE_CHINDON_Update();
        // Share screen. frame_ advances only while thState_ is 0, and the share call is made on
        // any call where frame_ equals 10.
        if (type_ == TYPE_SHARE) {
            if (thState_ == 0) {
                frame_++;
            }
            if (frame_ == 10) {
                // The friend id fills the placeholder in the localized message. The delegate
                // passed last sets switch1_, and switch1_ is the only thing that lets this screen
                // close below.
                bririlin.unity.util.SNSShareUtil.ShareScreenshot(MyFormBase.LT("「開幕!!パドックGP2」\n" +
                        "https://games.example/?gid=132&r=share\n" +
                        "でレースチームを運営しているよ。一緒に参戦しませんか～\n" +
                        "フレンドID: <0>\n#ゲームスタジオ", (long)BririlinBase.GetInstance()
                        .GetFriendIdInt()), string.Empty,
                        delegate() { switch1_ = true; });
            }
            if (switch1_ == true) {
                // Medals are granted only when GetShareMedals returns a positive count. In that
                // case the time is also stored in save_.lngs[24] and the game autosaves. The
                // screen pops whether or not any medals were given.
                int medal = apdat_.GetShareMedals();
                if (medal > 0) {
                    apdat_.ExecEvent(479, null, new int[] { medal });
                    apdat_.save_.lngs[24] = AppData
                            .GetTimeMillis();
                    apdat_.AutoSave();
                }
                return Pop();
            }
        }
        if (type_ == TYPE_FAME_EXPLAIN) {
            // Scrolling applies only when the laid-out text is taller than its visible height.
            // Example: height 500 and rendering height 320 give maxValue 180; with scrollValue_ at
            // 170, a step of 18 gives 188, which is clamped to 180.
            if (textLay_ != null) {
                int maxValue = textLay_.GetHeight()
                        - textLay_.GetRenderingHeight();
                if (maxValue > 0) {
                    int pitch = 18;
                    int dx = 0;
                    // Key 131072 scrolls back by one pitch and key 524288 scrolls forward; the
                    // result always stays between 0 and maxValue.
                    if (canvas_.CheckKeyRepeat(131072)) {
                        dx = -pitch;
                    } else if (canvas_.CheckKeyRepeat(524288)) {
                        dx = pitch;
                    }
                    scrollValue_ = AppData.Clamp(scrollValue_ + dx, 0,
                            maxValue);
                }
            }
            if (canvas_.CheckKeyPulse(1048576) == true) {
                return Pop();
            }
            if (apdat_.IsPushSoftLabel(3) == true) {
              return Pop();
            }
        }
        // Fame event animation. switch1_ turns on at frame 20, so key 1048576 cannot dismiss the
        // screen before then.
        if (type_ == TYPE_FAME_EVENT) {
            frame_++;
            if (frame_ == 20) {
                switch1_ = true;
            }
            // Existing confetti is updated first, and new confetti is created only on the first
            // frame.
            UpdateConfetti();
            if (frame_ == 1)
                CreateConfetti();
            // ary2_ holds {x, y, age} sparkle entries, and age grows by one each update. The loop
            // runs backwards so that removing an entry does not skip the next one. An entry is
            // dropped once age/2 reaches the max frame of resEvents_[5].seb[1], so it lives about
            // twice that many updates.
            for (int i = ary2_.Size() - 1; i >= 0; i--) {
                int[] tmp = (int[]) ary2_.ElementAt(i);
                tmp[2]++;
                if (tmp[2] / 2 >= resEvents_[5].seb[1].GetMaxFrame()) {
                    ary2_.RemoveElementAt(i);
                }
            }
            // Every fifth frame, one sparkle is added at a random point in a TYPE_END by 107 area.
            // Points within 25 of (w/2, 82) are rejected and drawn again, since 625 is 25 squared.
            // For example, x = w/2 and y = 82 give distance 0 and are retried.
            if (frame_ % 5 == 0) {
                while (true) {
                    int w = TYPE_END;
                    int h = 107;
                    int x = main.Util.Random(w);
                    int y = main.Util.Random(h);
                    int wd = (w / 2 - x);
                    int hd = (h - 25 - y);
                    if (wd * wd + hd * hd < 625) {
                        continue;
                    }
                    ary2_.Add(new int[] { x, y, 0 });
                    break;
                }
            }
            if (switch1_
                    && canvas_.CheckKeyPulse(1048576) == true) {
                // On dismissal, the selected car's data gets a new Entry-type CarRecord built from
                // car_ and chara_, replacing any earlier fameRecord_.
                CarData cardata = car_.GetData();
                cardata.fameRecord_ = new CarRecord(CarRecord.Type.Entry,
                        car_, chara_);
                return Pop();
            }
        }
        if (type_ == TYPE_FAME_LIST) {
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        if (type_ == TYPE_LT_001) {
            if (canvas_.CheckKeyPulse(1048576) == true
                    || apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        // Hint pages wrap around hintData_. Example with 5 hints: page_ 0 with key 65536 gives (0
        // - 1 + 5) % 5 = 4, and page_ 4 with key 262144 gives (4 + 1 + 5) % 5 = 0. An empty array
        // would make the modulo throw DivideByZeroException.
        if (type_ == TYPE_LT_002) {
            if (canvas_.CheckKeyRepeat(65536)) {
                page_ = (page_ - 1 + apdat_.hintData_.Length) % apdat_.hintData_.Length;
            } else if (canvas_.CheckKeyRepeat(262144)) {
                page_ = (page_ + 1 + apdat_.hintData_.Length) % apdat_.hintData_.Length;
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        // The same wrapping page logic, over the entries of ary1_.
        if (type_ == TYPE_LT_003) {
            if (canvas_.CheckKeyRepeat(65536)) {
                page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
            } else if (canvas_.CheckKeyRepeat(262144)) {
                page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        // Here TYPE_LAYOFF serves as the page count for the wrap, not as a screen type.
        if (type_ == TYPE_LT_004) {
            if (canvas_.CheckKeyRepeat(65536)) {
                page_ = (page_ - 1 + TYPE_LAYOFF) % TYPE_LAYOFF;
            } else if (canvas_.CheckKeyRepeat(262144)) {
                page_ = (page_ + 1 + TYPE_LAYOFF) % TYPE_LAYOFF;
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        // Collaboration shop. value1_ works as a small state machine: 0 is browsing, 1 means a
        // purchase was accepted and must be delivered, and 2 means the sold-out check is pending.
        // Whether chara_.id_ equals TYPE_TUNE_MACHINE or TYPE_TALENT_MENU selects which save_.ints
        // counter, event ids and web page are used.
        if (type_ == TYPE_COLLABO_SHOP) {
            if (dialog_ != null) {
                // Result 0 counts as acceptance. The item is marked bought, its firstResearchData_
                // price is subtracted from the matching save_.ints counter, and that character's
                // event runs. Returning true here leaves delivery to the next update; any other
                // result only discards the dialog.
                if (dialog_.result_ == 0) {
                    DataPack dataPack = dataList_[select_];
                    ItemData item = (ItemData) dataPack.Get<ItemData>();
                    item.buyNum_++;
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        apdat_.save_.ints[TYPE_RIVALRACE_RESULT] -= item.firstResearchData_;
                        apdat_.ExecEvent(496, null, null);
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        apdat_.save_.ints[TYPE_FRIENDAUB_EDIT] -= item.firstResearchData_;
                        apdat_.ExecEvent(503, null, null);
                    }
                    value1_ = 1;
                    dialog_ = null;
                    return true;
                } else {
                    dialog_ = null;
                }
            }
            // Delivery. save_.ints[8] records the character id first. An item without a script
            // opens a TYPE_GIFT screen carrying the data pack and the character; an item with a
            // script runs it instead.
            if (value1_ == 1) {
                DataPack dataPack = dataList_[select_];
                ItemData item = (ItemData) dataPack.Get<ItemData>();
                apdat_.save_.ints[8] = chara_.id_;
                if (item.execsScript_.Length <= 0) {
                    SubForm sub = new SubForm(TYPE_GIFT);
                    sub.data_ = dataPack;
                    sub.chara_ = chara_;
                    Push(sub);
                } else {
                    apdat_.ExecuteScript(item.execsScript_, true, null, null, 0);
                }
                // A page view is tracked only when the item has a non-empty analytics_ tag, paired
                // with the localized character name, which is left empty for any other id.
                if (item.analytics_ != null && item.analytics_.Length > 0) {
                    string charaName = string.Empty;
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        charaName = MyFormBase.LT("ふにゃもらけ");
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        charaName = MyFormBase.LT("ガンボル");
                    }
                    analytics.AnalyticsTracker.TrackPageView(true,
                            new string[] { charaName, item.analytics_ });
                }
                value1_ = 2;
                return true;
            } else if (value1_ == 2) {
                bool end = true;
                for (int i = 0; i < dataList_.Count; i++) {
                    if (dataList_[i].Get<ItemData>().buyNum_ == 0) {
                        end = false;
                    }
                }
                value1_ = 0;
                if (end == true) {
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        apdat_.ExecEvent(497, null, null);
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        apdat_.ExecEvent(504, null, null);
                    }
                    return Pop();
                }
            }
            // Keys 131072 and 524288 move the selection with wraparound over dataList_; an empty
            // list would make the modulo throw.
            if (canvas_.CheckKeyRepeat(131072)) {
                select_ = (select_ - 1 + dataList_.Count) % dataList_.Count;
            } else if (canvas_.CheckKeyRepeat(524288)) {
                select_ = (select_ + 1 + dataList_.Count) % dataList_.Count;
            }
            // Only unbought items respond to key 1048576. If the character's counter is at least
            // the item's firstResearchData_, a yes/no confirmation is pushed; otherwise a hint
            // message is shown instead.
            if (canvas_.CheckKeyPulse(1048576)) {
                DataPack dataPack = dataList_[select_];
                ItemData item = (ItemData) dataPack.Get<ItemData>();
                if (item.buyNum_ == 0) {
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        if (item.firstResearchData_ <= apdat_.save_.ints[TYPE_RIVALRACE_RESULT]) {
                            return Push(MyFormBase.LT("<0>と\n交換しますか？", item.name_),
                                    MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }
                        return Push(MyFormBase.LT("ピースはサーキットで拾えます"));
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        if (item.firstResearchData_ <= apdat_.save_.ints[TYPE_FRIENDAUB_EDIT]) {
                            return Push(MyFormBase.LT("<0>と\n交換しますか？", item.name_),
                                    MyFormBase.LT(BUTTONSTR_HAI_IIE));
                        }
                        return Push(MyFormBase.LT("職人ガンボルくんは\nサーキットにいるようです"));
                    }
                }
            } else {
                // Leaving through soft label 3 runs the character's follow-up event, but only when
                // the matching earlier event has already happened.
                if (apdat_.IsPushSoftLabel(3)) {
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        if (apdat_.CheckAlreadyEvent(498)) {
                            apdat_.ExecEvent(499, null, null);
                        }
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        if (apdat_.CheckAlreadyEvent(505)) {
                            apdat_.ExecEvent(506, null, null);
                        }
                    }
                    return Pop();
                } else if (apdat_.IsPushSoftLabel(11)) {
                    if (chara_.id_ == TYPE_TUNE_MACHINE) {
                        if (chara_.id_ == TYPE_TUNE_MACHINE) {
                            apdat_.OpenCollaboWeb(AppData.Collabos.Funya);
                        }
                    } else if (chara_.id_ == TYPE_TALENT_MENU) {
                        if (chara_.id_ == TYPE_TALENT_MENU) {
                            apdat_.OpenCollaboWeb(AppData.Collabos.Gumball);
                        }
                    }
                }
            }
        }
        // Career change. Confirming in the dialog replaces this screen with the announcement
        // screen. The chosen career id goes with it in value1_; the career itself is not changed
        // here.
        if (type_ == TYPE_CAREER_CHANGE) {
            // Any dialog result other than 0 discards the dialog, and the picker stays open.
            if (dialog_ != null) {
                if (dialog_.result_ == 0) {
                    SubForm sub = new SubForm(TYPE_CAREER_EXEC);
                    // value1_ is an index into list1_ on this screen, so the list entry is passed
                    // on, not the index.
                    sub.value1_ = list1_[value1_];
                    Push(sub);
                    return Pop();
                } else {
                    dialog_ = null;
                }
            }
            // select_ 0 is the career picker row. Keys 65536 and 262144 cycle value1_ through
            // list1_ with wraparound, so 0 steps back to list1_.Length - 1.
            if (select_ == 0) {
                if (canvas_.CheckKeyRepeat(65536)) {
                    value1_ = (value1_ - 1 + list1_.Length)
                            % list1_.Length;
                } else if (canvas_.CheckKeyRepeat(262144)) {
                    value1_ = (value1_ + 1 + list1_.Length)
                            % list1_.Length;
                }
            } else if (select_ == 1) {
                if (canvas_.CheckKeyPulse(1048576) == true) {
                    // Choosing the career already held closes the screen with no dialog. A
                    // different choice asks for confirmation, naming both the current and the new
                    // career.
                    if (list1_[value1_] == apdat_.owner_.career_) {
                        return Pop();
                    } else {
                        return Push(MyFormBase.LT("経歴を<0>から\n<1>へ変更します",
                                apdat_.careerData_[apdat_.owner_.career_].name_
                                        + "\t"
                                        + apdat_.careerData_[list1_[value1_]].name_),
                                MyFormBase.LT(BUTTONSTR_HAI_IIE));
                    }
                }
            }
            if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
        }
        // Announcement sequence. mode_ 0 waits 10 frames and then loads the script, mode_ 1 plays
        // it one line at a time, and mode_ 2 waits for the final key press. Each script row is
        // {text, hold frames, effect}.
        if (type_ == TYPE_CAREER_EXEC) {
            frame_++;
            if (mode_ == 0) {
                if (frame_ >= 10) {
                    mode_ = 1;
                    frame_ = 0;
                    object_ = new string[][] {
                            new string[] {
                                    MyFormBase.LT("皆さん、おはようございます"), "60", "0" },
                            new string[] { MyFormBase.LT("今日は大切なお知らせがあります"), "60",
                                    "0" },
                            new string[] { MyFormBase.LT("私の経歴についてですが…"), "60", "0" },
                            new string[] { MyFormBase.LT("皆さんには<0>とお伝えしてきました"), "60",
                                    "0" },
                            new string[] { MyFormBase.LT("しかし、よくよく考えてみると…"), "60",
                                    "0" },
                            new string[] { MyFormBase.LT("どうやらそれは私の勘違いだったようです"),
                                    "60", "1" },
                            new string[] { MyFormBase.LT("私の本当の経歴は…"), "80", "0" },
                            new string[] { MyFormBase.LT("<1>なのです!!"), "80", "2" },
                            new string[] { MyFormBase.LT("どうしてこのような勘違いが起きたのか…"),
                                    "60", "0" },
                            new string[] { MyFormBase.LT("それは私にもｻｯﾊﾟﾘ分かりませんが、"),
                                    "60", "0" },
                            new string[] { MyFormBase.LT("今日からﾌﾚｯｼｭな気持ちで頑張りますので"),
                                    "60", "0" },
                            new string[] { MyFormBase.LT("これからもよろしく"), "60", "3" } };
                }
            } else if (mode_ == 1) {
                string[][] str = (string[][]) object_;
                // A key press skips ahead. Before frame 20 it jumps to 20 so the text shows at
                // once; after that it jumps to 100, which passes 20 plus every hold time here (60
                // or 80). Example: with hold 60, a key at frame 35 gives frame 100 >= 80, so the
                // next line starts.
                if (canvas_.CheckKeyPulse(1048576)) {
                    if (frame_ < 20) {
                        frame_ = 20;
                    } else {
                        frame_ = 100;
                    }
                }
                int value4 = Int32.Parse(str[page_][2]);
                // Effect 1: at frame 20, qlist1_.Length / 2 random entries have both fields set to
                // 0. Random indexes can repeat, so fewer distinct entries may be reset.
                if (value4 == 1) {
                    if (frame_ == 20) {
                        for (int i = qlist1_.Length / 2, ii = 0; ii < i; ii++) {
                            int index = main.Util.Random(qlist1_.Length);
                            qlist1_[index][0] = value4 - 1;
                            qlist1_[index][1] = 0;
                        }
                    }
                }
                // Effect 2 moves value3_ from 1 to 2 and back to 0. At frame 20 it also stores the
                // new career in owner_.career_ and plays a jingle.
                if (value4 == 2) {
                    if (frame_ == 1) {
                        value3_ = 1;
                    }
                    if (frame_ == 20) {
                        value3_ = 2;
                        apdat_.owner_.career_ = value1_;
                        apdat_.PlayJingle(TYPE_EMPROY_GROUP, 20);
                    }
                    if (frame_ == TYPE_TRAINING) {
                        value3_ = 0;
                    }
                } else {
                    value3_ = 0;
                }
                if (value4 == 3) {
                    // Effect 3 and mode_ 2 switch value3_ by position within each
                    // TYPE_TRAINING-long cycle: 0 for frames 0..20, and 2 for the rest of the
                    // cycle.
                    if (frame_ % TYPE_TRAINING <= 20) {
                        value3_ = 0;
                    } else {
                        value3_ = 2;
                    }
                }
                // Text appears at frame 20, with the names from careerData_[value2_] and
                // careerData_[value1_] passed for the <0> and <1> placeholders. Reaching the last
                // row switches to mode_ 2 before the page-advance check can fire, so page_ never
                // moves past the last row.
                if (frame_ == 20) {
                    text_ = MyFormBase.LT(str[page_][0],
                            apdat_.careerData_[value2_].name_ + "\t"
                                    + apdat_.careerData_[value1_].name_);
                    if (page_ == str.Length - 1) {
                        mode_ = 2;
                    }
                }
                if (frame_ >= 20 + Int32.Parse(str[page_][1])) {
                    page_++;
                    text_ = null;
                    frame_ = 0;
                }
            } else if (mode_ == 2) {
                if (frame_ % TYPE_TRAINING <= 20) {
                    value3_ = 0;
                } else {
                    value3_ = 2;
                }
                // Closing stores the career again, takes one unit of stock from itemData_[316] and
                // autosaves before popping.
                if (canvas_.CheckKeyPulse(1048576)) {
                    apdat_.owner_.career_ = value1_;
                    apdat_.itemData_[316]
                            .SubStock(1);
                    apdat_.AutoSave();
                    return Pop();
                }
            }
        }
        // Types with no matching branch, and inline screens that did not close on this call,
        // return true.
        return true;
    }
}
}
