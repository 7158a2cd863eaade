/*
 * Draws one SubForm window for the current frame, choosing what to paint from its type_ field.
 * Unless forceDraw_ is set, it may first paint the form stacked beneath it in formMan_. It then
 * returns early when this form is hidden, waiting, or covered by a non-matching form. A running
 * thread can replace the window with, or lay over it, a connecting screen. Drawing then passes
 * through two independent if-chains over type_, where most types hand off to a TYPE_*_Draw helper
 * and the rest are drawn inline; the second chain ends with a process_.draw_ fallback.
 */
using System;
using main;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using game.paint;
using data;
using system.form;
using system;
using surface;

namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable {
    // Window types that only this draw chain names; no caller opens them, and their codes
    // follow TYPE_CONECTERROR so that they stay apart from the others.
    public const int TYPE_ERROR = 186;
    public const int TYPE_ADD_SUBSPECK = 187;
    public const int TYPE_CREDIT = 188;
    public const int TYPE_HELP = 189;
    public const int TYPE_MAKE_COMPANY = 190;
    public const int TYPE_SCRAPPING_GROUP = 191;
    public const int TYPE_SPONSORSHOP = 192;
    /// <summary>
    /// Per-frame paint entry for this window. Callers that set forceDraw_ skip every visibility and
    /// wait check and go straight to the connecting-screen tests and the type dispatch.
    /// </summary>
    void _draw(Graphics g) {
        if(!forceDraw_) {
            // Any exception thrown while finding or drawing the background form is swallowed, so
            // this form still goes on to its own checks.
            try {
                // A form that is waiting with waitArg_ 1 paints the form directly below it in
                // formMan_'s stack first. An index of 0 means there is nothing below, so nothing
                // is painted here.
                if(wait_ > 0 && waitArg_ == 1) {
                    var activeIndex = formMan_.GetFormIndex(this);
                    if(activeIndex > 0) {
                        var bgForm = formMan_.GetForm(activeIndex - 1);
                        SubForm bgForm_Sub = null;
                        // Only forms whose id is FORMID_SUB are cast to SubForm. Any other form
                        // below is still drawn, but its wait flag is not touched.
                        if(bgForm.GetId() == main.AppData.FORMID_SUB) {
                            bgForm_Sub = (SubForm)bgForm;
                        }
                        if(bgForm_Sub != null) {
                            // While the form below draws, its waitArg_ is 1. In this method that
                            // value skips the top-form test further down, so a covered SubForm
                            // still paints itself as background.
                            bgForm_Sub.waitArg_ = 1;
                        }
                        bgForm.Draw(g);
                        if(bgForm_Sub != null) {
                            // The flag goes back to 0 afterwards, not to whatever value it held
                            // before the call.
                            bgForm_Sub.waitArg_ = 0;
                        }
                    }
                }
            } catch(Exception) {
            }
            // After the optional background pass, a form that is still waiting or marked
            // untilActiveHide_ draws nothing of its own. While wait_ > 0 only the form beneath is
            // visible.
            if(untilActiveHide_ || wait_ > 0) {
                return;
            }
            if(waitArg_ == 0) {
                // Menus, the top form and TYPE_LOTTERY always draw. Any other form draws only when
                // the top form is a SubForm that is either a menu or of the same type_. For
                // example, a TYPE_TALK form under a TYPE_MAIN_MENU top form keeps painting, but
                // under a top form of another non-menu type it is skipped.
                if(!IsMenu() && !apdat_.IsTopForm(this) && type_ != TYPE_LOTTERY) {
                    var topForm = formMan_.GetTopForm();
                    if(topForm.GetId() != main.AppData.FORMID_SUB) {
                        return;
                    }
                    var topForm_Sub = (SubForm)topForm;
                    if(!topForm_Sub.IsMenu() && topForm_Sub.type_ != type_) {
                        return;
                    }
                }
            }
        }

        // The font is read before any branch pushes its own. Only the dialog drawer receives it.
        var font = g.GetFont();
        // While a thread is running (thState_ non-zero), the whole window is replaced by the
        // connecting screen in two cases, and nothing else is drawn. The first is when the mode's
        // first THMODEPARAMS entry is 1. The second is any type other than TYPE_LOTTERY, unless
        // thMode_ is 2.
        if(thState_ != 0 && THMODEPARAMS[thMode_][0] == 1) {
            //通信中の画面にしておく
            apdat_.DrawConnecting(g, 200, view_.IsWindowMode() ? 200 : view_.GetGameHeight() / 2);
            return;
        }else if(thState_ != 0 && type_ != TYPE_LOTTERY && thMode_ != 2) {
            //通信中の画面にしておく
            apdat_.DrawConnecting(g, 200, view_.IsWindowMode() ? 200 : view_.GetGameHeight() / 2);
            return;
        }else if(type_ == TYPE_CONECTERROR) {
            // Error-state handling for TYPE_CONECTERROR. State 1 draws the connect screen. State 2
            // runs exactly once because it moves the state to 3 before popping this form, so later
            // frames do not call Pop again.
            if(main.AppData.ConnectErrorState == 1) {
                ConnectForm.DrawConnect(g);
            } else if(main.AppData.ConnectErrorState == 2) {
                main.AppData.ConnectErrorState = 3;
                // The network manager is tested before the heartbeat call, so a missing manager
                // only skips the heartbeat; the form is still popped.
                if(Singleton<Globals>.Instance.MGSNetManager) {
                    Singleton<Globals>.Instance.MGSNetManager.ReceiveHeartBeat();
                }
                Pop();
            }
        }
        // First dispatch chain. Several types share one drawer, such as the dialog drawer for
        // TYPE_ERROR and TYPE_ADD_SUBSPECK. TYPE_CREDIT, TYPE_HELP and TYPE_MAKE_COMPANY have
        // empty branches here. Both chains run for every type, so a type handled in this chain
        // that matches nothing in the second chain still reaches its final process_.draw_
        // fallback.
        if(type_ == TYPE_DIALOG || type_ == TYPE_ERROR || type_ == TYPE_ADD_SUBSPECK) {
            TYPE_DIALOG_Draw(g, font);
        }else if(type_ == TYPE_MAIN_MENU) {
            TYPE_MAIN_MENU_Draw(g);
        }else if(type_ == TYPE_RACE_MENU) {
            TYPE_RACE_MENU_Draw(g);
        }else if(type_ == TYPE_OFFICE_MENU) {
            TYPE_OFFICE_MENU_Draw(g);
        }else if(type_ == TYPE_GRANDPRIX_MENU) {
            TYPE_GRANDPRIX_MENU_Draw(g);
        }else if(type_ == TYPE_MEMBER_MENU) {
            TYPE_MEMBER_MENU_Draw(g);
        }else if(type_ == TYPE_INFO_MENU) {
            TYPE_INFO_MENU_Draw(g);
        }else if(type_ == TYPE_SYSTEM_MENU) {
            TYPE_SYSTEM_MENU_Draw(g);
        }else if(type_ == TYPE_MACINE_MENU) {
            TYPE_MACINE_MENU_Draw(g);
        }else if(type_ == TYPE_TALENT_MENU) {
            TYPE_TALENT_MENU_Draw(g); 
        }else if(type_ == TYPE_SAVE_MENU) {
            TYPE_SAVE_MENU_Draw(g);  
        }else if(type_ == TYPE_TALK) {
            TYPE_TALK_Draw(g);
        }else if(type_ == TYPE_EVENT) {
            TYPE_EVENT_Draw(g);
        }else if(type_ == TYPE_GETITEM || type_ == TYPE_NEW_ENTRY) {
            TYPE_GETITEM_Draw(g);
        }else if(type_ == TYPE_CONFIG) {
            TYPE_CONFIG_Draw(g);
        }else if(type_ == TYPE_CREDIT) {
        }else if(type_ == TYPE_NEWS) {
            TYPE_NEWS_Draw(g);
        }else if(type_ == TYPE_HELP) {
        }else if(type_ == TYPE_CLEARPOINT) {
            TYPE_CLEARPOINT_Draw(g);
        }else if(type_ == TYPE_MAIL) {
            DrawMail(g);
        }else if(type_ == TYPE_MAKE_COMPANY) {
        }else if(type_ == TYPE_MAKE_TEAM) {
            TYPE_MAKE_TEAM_Draw(g);
        }else if(type_ == TYPE_CIRCUIT_INFO) {
            TYPE_CIRCUIT_INFO_Draw(g);
        }else if(type_ == TYPE_RACE_READY || type_ == TYPE_ENTRY_MACHINE || type_ == TYPE_RACE_READY_RETRY) {
            TYPE_RACE_READY_Draw(g);
        }else if(type_ == TYPE_ENTRY_GRANDPRIX) {
            TYPE_ENTRY_GRANDPRIX_Draw(g);
        }else if(type_ == TYPE_ENTRY_RACE || type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE || type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE) {
            TYPE_ENTRY_RACE_Draw(g);
        }else if(type_ == TYPE_CREATE_CAR) {
            TYPE_CREATE_CAR_Draw(g);
        }else if(type_ == TYPE_GROUPINFO && scrollValue_ == 0 || 
                 type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_DEVCAR_GROUP || 
                 type_ == TYPE_TUNEUP_GROUP || type_ == TYPE_SCRAPPING_GROUP || 
                 type_ == TYPE_EMPROY_GROUP || type_ == TYPE_EVOLUTION_GROUP || 
                 type_ == TYPE_ANALYSIS_GROUP) {
            // Because && binds tighter than ||, TYPE_GROUPINFO gets here only when scrollValue_ is
            // 0. With 1 it goes to the member-list drawer below, and with any other value it
            // matches neither branch.
            TYPE_GROUPINFO_Draw(g);
        }else if(type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE ||
                 type_ == TYPE_REPAIR_CAR || type_ == TYPE_MODELCAR_INFO ||
                 type_ == TYPE_PARKING_SELECT || type_ == TYPE_FAME_CAR_SELECT) {
            TYPE_GARAGE_Draw(g);
        }else if(type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST ||
                 type_ == TYPE_GROUPINFO && scrollValue_ == 1 ||
                 type_ == TYPE_MEC_TRAINING_MEMBER || type_ == TYPE_ASSIGN_CHANGE) {
            // This is the scrollValue_ 1 half of the TYPE_GROUPINFO split.
            TYPE_MEMBERLIST_Draw(g);
        }else if(type_ == TYPE_OFFER || type_ == TYPE_LAYOFF || type_ == TYPE_MEMBER || 
                 type_ == TYPE_RECONTRACT || type_ == TYPE_DESIGNER_SELECT || 
                 type_ == TYPE_EXPERIMENTER_SELECT || type_ == TYPE_TESTER_SELECT ||
                 type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) {
            TYPE_OFFER_Draw(g);
        }else if(type_ == TYPE_SETUP) {
            TYPE_SETUP_Draw(g);
        }else if(type_ == TYPE_SPONSOR_PAY) {
            TYPE_SPONSOR_PAY_Draw(g);
        }else if(type_ == TYPE_DEVELOPED_MACHINE) {
            TYPE_DEVELOPED_MACHINE_Draw(g);
        }else if(type_ == TYPE_UPGRADE_FINISH) {
            TYPE_UPGRADE_FINISH_Draw(g);
        }else if(type_ == TYPE_ACTIVITY) {
            // The activity list is drawn with the vertical origin reset to 0 while the current X
            // origin is kept, and its height is the game height minus 30. The Push and Pop must
            // stay paired.
            g.PushOrigin(g.GetOriginX(), 0);
            DrawActivity(g, view_.GetGameHeight() - 30);
            g.PopOrigin();
        }else if(type_ == TYPE_ANALYSIS) {
            TYPE_ANALYSIS_Draw(g);
        }else if(type_ == TYPE_TEAMINFO) {
            TYPE_TEAMINFO_Draw(g);
        }else if(type_ == TYPE_SPONSOR_CONTRACT || type_ == TYPE_SPONSORSHOP) {
            TYPE_SPONSOR_CONTRACT_Draw(g);
        }else if(type_ == TYPE_LABORATORY) {
            TYPE_LABORATORY_Draw(g);
        }else if(type_ == TYPE_TRAINING || type_ == TYPE_LEVELUP) {
            TYPE_TRAINING_Draw(g);
        }else if(type_ == TYPE_COMPOSE_PARTS_SELECT) {
            TYPE_COMPOSE_PARTS_SELECT_Draw(g);
        }else if(type_ == TYPE_COMPOSE_MATERIAL) {
            TYPE_COMPOSE_MATERIAL_Draw(g);
        }else if(type_ == TYPE_COMPOSE_EXECUTE) {
            TYPE_COMPOSE_EXECUTE_Draw(g);
        }else if(type_ == TYPE_EQUIP_PARTS) {
            TYPE_EQUIP_PARTS_Draw(g);
        }else if(type_ == TYPE_HEAD_SELECT) {
            TYPE_HEAD_SELECT_Draw(g);
        }else if(type_ == TYPE_BUILD_INFO) {
            TYPE_BUILD_INFO_Draw(g);
        }else if(type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT) {
            TYPE_STORE_Draw(g);
        }else if(type_ == TYPE_BUILD) {
            TYPE_BUILD_Draw(g);
        }

        // Second dispatch chain. It is a separate if, not an else of the first, so the types it
        // handles are drawn even if the first chain also drew something.
        if(type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_RANKUP || type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT || type_ == TYPE_OWNER_SKILL || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT) {
            TYPE_GIFT_Draw(g);
        }else if(type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP) {
            TYPE_CAR_SHOP_Draw(g);
        }else if(type_ == TYPE_COLLABO_SHOP) {
            // Collaboration shop, drawn inline. The text, the counter read from save_.ints and the
            // sprite index all depend on chara_.id_. If chara_.id_ matches neither constant, the
            // defaults set here remain.
            var title = "";
            var num = 0;
            var shopName = "";
            var shopExplain = "";
            var image = -1;
            if(chara_.id_ == TYPE_TUNE_MACHINE) {
                title = LT("ふにゃもらけ");
                // num is the player's collected amount. Each row compares it with the item's
                // firstResearchData_ to decide the price colour.
                num = apdat_.save_.ints[TYPE_RIVALRACE_RESULT];
                shopName = "あつめたピース";
                shopExplain = "ふにゃの宝物と交換してほしいのにゃ";
                image = 189;
            }else if(chara_.id_ == TYPE_TALENT_MENU) {
                title = chara_.name_;
                num = apdat_.save_.ints[TYPE_FRIENDAUB_EDIT];
                shopName = LT("あつめた職人ガンボル");
                shopExplain = LT("職人ガンボルくん達を連れ戻して！");
                image = 191;
            }
            // DrawWindow returns an area array. As used in this method, [9] and [7] are the left
            // and right of the content box, [6] and [8] its top and bottom, [10] and [11] its
            // width and height, and [1], [2], [3] and [4] are outer-window edges and width used
            // for arrows and footers.
            int[] winArea = DrawWindow(g, 228, 186, title, 8, 24, 21, 4);
            int winX = winArea[9] + 10;
            int posY = GetBoxHeaderY(winArea[6]);
            g.SetColor(255, 100, 200);
            g.DrawString(LT(shopName), winX, posY);
            g.PushMatrix(Matrix.ScaleTemporary(0.64f));
            // The header sprite frame is loopCounter_ / 2 modulo its frame count, so it animates
            // at half the loop rate and wraps. For example, with loopCounter_ 25 and 6 frames, 12
            // % 6 gives frame 0.
            apdat_.resCom_.DrawSeb(g, winArea[7] - 15 - 20, posY - 1, image, (loopCounter_ / 2) % apdat_.resCom_.seb[image].GetMaxFrame());
            g.PopMatrix();
            apdat_.DrawNumImage(g, 24, num, winArea[7] - 15, posY, 0, 4);
            posY = winArea[6] + 6;
            // Rows are laid out from the top of the content area with no scroll offset, 38 pixels
            // apart (a 36-pixel box plus a 2-pixel gap).
            for(int i = 0;i < dataList_.Count;i++) {
                if(i >= dataList_.Count) {
                    break;
                }
                var pack = dataList_[i];
                var buyData = pack.Get<data.ItemData>();
                var select = select_ == i;
                int charaX = winX;
                int charaY = posY;
                int charaW = 36;
                int charaH = 36;
                g.SetColor(192, 192, 192);
                // Each row is built from a light outer border, a dark inner border, a pale fill
                // and then an orange square for the icon cell, in that order so each layer covers
                // the last.
                g.DrawRect2(charaX, charaY, winArea[7] - 10 - charaX, charaH);
                g.SetColor(64, 64, 64);
                g.DrawRect2(charaX + 1, charaY + 1, winArea[7] - 10 - charaX - 1, charaH - 1);
                g.SetColor(250, 250, 240);
                g.FillRect(charaX + 1, charaY + 1, winArea[7] - 10 - charaX - 2, charaH - 2);
                g.SetColor(255, 200, 100);
                g.FillRect(charaX + 1, charaY + 1, charaW - 2, charaH - 2);

                int right = charaX + charaW + 5;
                int rightX = winArea[7] - 10 - 5;
                int color = select_ == i ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
                // Touch id 10 covers the icon cell. The row index is ORed into the low bits, so
                // row 3 reports 0x20003.
                GameView.AddTouch(g, 10, (charaX - 1), (charaY - 1), (charaW + 2), (charaH + 2), 0x20000 | i);
                g.PushClip(charaX + 1, charaY + 1, charaW - 2, charaH - 2);
                // The icon depends on category. Items use their icon sprite. Special items unpack
                // the first exec script's second value and use element 3 as the car index. Build
                // items look up a chip model by that same script value. The clip keeps every kind
                // inside the 34×34 cell.
                if(buyData.category_ == ItemData.CATEGORY_ITEM) {
                    apdat_.resCom_.DrawSebAnchor(g, charaX + (charaW / 2), charaY + (charaH / 2), 8, buyData.GetIcon(), 34);
                }else if(buyData.category_ == ItemData.CATEGORY_SPECIAL) {
                    var modelCar = apdat_.UnpackElementsInfo(buyData.execsScript_[0][1]);
                    var carData = apdat_.carData_[modelCar[3]];
                    apdat_.DrawCar(g, charaX + (charaW / 2), charaY + (charaH * 55 / 100), new PaintCar(carData, 4), 0, -1);
                }else if(buyData.category_ == ItemData.CATEGORY_BUILD) {
                    var info = apdat_.chipModels_[buyData.execsScript_[0][1]];
                    apdat_.DrawChipModel(g, info, charaX + (charaW / 2) - 30, charaY + (charaH * 55 / 100) - 15);
                }
                g.PopClip();
                int textX = charaX + charaW + 5;
                int textY = posY + 5;
                g.PushFont(10);
                if(select_ == i) {
                    g.SetColor(AppData.COLOR_SELECT_BG);
                    g.FillRect(textX - 1, textY - 2, rightX - textX + 2, 14);
                }
                g.SetColor(color);
                g.DrawString(buyData.name_, textX, textY);
                // Items not yet bought show their price. Number style 24 is used when num covers
                // it and 25 otherwise, so a price of 5 with num 3 uses 25. Bought items show a
                // stamp instead of a price.
                if(buyData.buyNum_ == 0) {
                    g.PushMatrix(Matrix.ScaleTemporary(0.64f));
                    apdat_.resCom_.DrawSeb(g, rightX - 20, textY - 1, image, 0);
                    g.PopMatrix();
                    apdat_.DrawNumImage(g, buyData.firstResearchData_ <= num ? 24 : 25, buyData.firstResearchData_, rightX, textY, 0, 4);
                }else {
                    g.PushMatrix(Matrix.ScaleTemporary(0.5f));
                    apdat_.resGame_.DrawSebAnchor(g, rightX, textY + 5, 36, 0, 36);//指定数の購入済
                    g.PopMatrix();
                }
                textY += 16;
                g.SetColor(255, 100, 200);
                g.DrawText(TextLayout.RemovePositionTag(buyData.GetExplain()), textX, textY, rightX - textX);
                g.PopFont();
                posY += 38;
            }
            posY = GetBoxFooterY(winArea[8]);
            // The resident character's frame is loopCounter_ modulo that sprite's frame count, and
            // its speech balloon spans the width from winX + 13 to the window's edge.
            apdat_.DrawResident(g, winX, posY + 14, 2, loopCounter_ % apdat_.resResident_.seb[2].GetMaxFrame(), chara_);
            g.PushFont(10);
            apdat_.DrawSideFukidashi(g, winX + 13, posY - 3, winArea[1] - 2 - (winX + 13));
            g.SetColor(255, 100, 200);
            g.DrawText(LT(shopExplain), winX + 23, posY + 1, winArea[1] - 5 - (winX + 25));
            g.PopFont();
        }else if(type_ == TYPE_FRIEND_INVITE) {
            TYPE_FRIEND_INVITE_Draw(g);
        }else if(type_ == TYPE_LOTTERY) {
            TYPE_LOTTERY_Draw(g);
        }else if(type_ == TYPE_GARAGE_LIST) {
            TYPE_GARAGE_LIST_Draw(g);
        }else if(type_ == TYPE_DESIGN || type_ == TYPE_EXPERIMENT || type_ == TYPE_TEST) {
            TYPE_DESIGN_Draw(g);
        }else if(type_ == TYPE_NITRO_CHARGE) {
            TYPE_NITRO_CHARGE_Draw(g);
        }else if(type_ == TYPE_TECHNOLOGY) {
            TYPE_TECHNOLOGY_Draw(g);
        }else if(type_ == TYPE_TECHNOLOGY_LVUP) {
            TYPE_TECHNOLOGY_LVUP_Draw(g);
        }else if(type_ == TYPE_PRESENT) {
            TYPE_PRESENT_Draw(g);
        }else if(type_ == TYPE_MEC_TRAINING_PLAN) {
            TYPE_MEC_TRAINING_PLAN_Draw(g);
        }else if(type_ == TYPE_MEC_TRAINING_SELECT) {
        }else if(type_ == TYPE_MEC_TRAINING_RESULT) {
            TYPE_MEC_TRAINING_RESULT_Draw(g);
        }else if(type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO) {
            TYPE_LVUP_SKILL_SELECT_Draw(g);
        }else if(type_ == TYPE_LVUP_SKILL) {
            TYPE_LVUP_SKILL_Draw(g);
        }else if(type_ == TYPE_PARTS_INFO) {
            TYPE_PARTS_INFO_Draw(g);
        }else if(type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST) {
            TYPE_ENTRY_LIST_Draw(g);
        }else if(type_ == TYPE_LICENSE) {
            TYPE_LICENSE_Draw(g);
        }else if(type_ == TYPE_LOGIN_BONUS) {
            TYPE_LOGIN_BONUS_Draw(g);
        }else if(type_ == TYPE_LOGIN_NEWS) {
            TYPE_LOGIN_NEWS_Draw(g);
        }else if(type_ == TYPE_MATCHRACE_LOG) {
            TYPE_MATCHRACE_LOG_Draw(g);
        }else if(type_ == TYPE_TUNE_MACHINE_LIST) {
            TYPE_TUNE_MACHINE_LIST_Draw(g);
        }else if(type_ == TYPE_TUNE_MACHINE) {
            TYPE_TUNE_MACHINE_Draw(g);
        }else if(type_ == TYPE_TUNEUPD_MACHINE) {
            TYPE_TUNEUPD_MACHINE_Draw(g);
        }else if(type_ == TYPE_CAR_COLOR_SELECT) {
            TYPE_CAR_COLOR_SELECT_Draw(g);
        }else if(type_ == TYPE_STATUS_HINT) {
            TYPE_STATUS_HINT_Draw(g);
        }else if(type_ == TYPE_BUILD_LIST) {
            TYPE_BUILD_LIST_Draw(g);
        }else if(type_ == TYPE_USE_TOOL) {
            TYPE_USE_TOOL_Draw(g);
        }else if(type_ == TYPE_EVOLUTION_WINDOW) {
            TYPE_EVOLUTION_WINDOW_Draw(g);
        }else if(type_ == TYPE_EVOLUTION) {
            TYPE_EVOLUTION_Draw(g);
        }else if(type_ == TYPE_OWNER_INFO) {
            TYPE_OWNER_INFO_Draw(g);
        }else if(type_ == TYPE_BUILD_UPGRADE) {
            TYPE_BUILD_UPGRADE_Draw(g);
        }else if(type_ == TYPE_TECH_UPGRADE) {
            TYPE_TECH_UPGRADE_Draw(g);
        }else if(type_ == TYPE_LICENSE_ACQUIRE) {
            TYPE_LICENSE_ACQUIRE_Draw(g);
        }else if(type_ == TYPE_FRIENDAUB_GET) {
            TYPE_FRIENDAUB_GET_Draw(g);
        }else if(type_ == TYPE_FRIENDAUB_EDIT) {
            TYPE_FRIENDAUB_EDIT_Draw(g);
        }else if(type_ == TYPE_BOX_OPEN) {
            TYPE_BOX_OPEN_Draw(g);
        }else if(type_ == TYPE_MARKET_NOTES) {
            TYPE_MARKET_NOTES_Draw(g);
        }else if(type_ == TYPE_BILLING_ERR) {
            TYPE_BILLING_ERR_Draw(g);
        } else if(type_ == TYPE_BUY_BILLING_ITEM) {
            TYPE_BUY_BILLING_ITEM_Draw(g);
        } else if(type_ == TYPE_RECEIVED_MARKET || type_ == TYPE_RECEIVED_INSTALLBONUS) {
            TYPE_RECEIVED_MARKET_Draw(g);
        } else if(type_ == TYPE_KIYAKU) {
            TYPE_KIYAKU_Draw(g);
        } else if(type_ == TYPE_MARKET_RIREKI) {
            TYPE_MARKET_RIREKI_Draw(g);
        }else if(type_ == TYPE_SHARE) {
            //シェア画像作成処理
            if(frame_ <= 5) {
                var ditheringSize = Graph.Easing(20, 0, 5, frame_);
                g.SetFigureClipBegin();
                g.SetColor(0, 0, 0);
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetFigureClipMode();
                if(ditheringSize > 0) {
                    g.FillArc(view_.GetGameWidth() / 2 - ditheringSize, view_.GetGameHeight() / 2 - ditheringSize, ditheringSize * 2, ditheringSize * 2, 0, 360);
                }
                g.SetFigureClipEnd();
                var bg = Graph.Easing(30, 200, 20, ditheringSize, -80);
                g.SetColor(bg, bg, bg);
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                return;
            }
            // The photo band spans from y 60 down to 80 pixels above the bottom; the frame sprites
            // drawn below are scaled to that same band.
            var TopY = 60;
            var BottomY = 80;
            var seb = apdat_.resShare_.seb[0];
            g.SetFigureClipBegin();
            g.SetColor(0, 0, 0);
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            g.SetFigureClipMode();
            // GetSprite returns a sprite record. Entry [1] selects the image, and [4] and [5] give
            // the source width and height passed to DrawScaledImage.
            var temp = seb.GetSprite(8, 0);
            g.DrawScaledImage(apdat_.resShare_.img[temp[1]], 0, (int)TopY, (int)view_.GetGameWidth(), (int)(view_.GetGameHeight() - TopY - BottomY), 0, 0, temp[4], temp[5]);
            g.SetFigureClipEnd();
            //背景
            temp = seb.GetSprite(6, 0);
            g.DrawScaledImage(apdat_.resShare_.img[temp[1]], 0, 0, (int)view_.GetGameWidth(), (int)view_.GetGameHeight(), 0, 0, temp[4], temp[5]);
            // The figure clip is cleared only after the background, so the header, counters and
            // driver are not masked.
            g.ClearFigureClip();
            g.PushMatrix(Matrix.ScaleTemporary(0.334f));
            apdat_.resShare_.DrawSeb(g, 10, 0, 0, 3);
            apdat_.resShare_.DrawSebAnchor(g, view_.GetGameWidth() - 5, -1, 0, 4, 4);
            g.PopMatrix();
            g.PushFont(16);
            g.SetColor(255, 255, 255);
            g.DrawStringBold(apdat_.GetTeamName(), 25, 10, Graphics.GetColorOfRGB(0, 64, 255));
            g.PopFont();
            g.PushFont(10);
            g.SetColor(0, 0, 0);
            var InfoX = 25;
            var FirstInfoY = 30;
            g.DrawString(LT("ﾗﾝｸ"),InfoX,FirstInfoY);
            // Rank comes from save_.ints at index TYPE_GARAGE and is drawn with number style 19
            // beside the label.
            apdat_.DrawNumImage(g, 19, apdat_.save_.ints[TYPE_GARAGE], InfoX + 20, FirstInfoY - 0.5f,0,0);
            g.DrawString("ID " + Comma(system.BririlinService.GetInstance().GetFriendIdInt()), 80, FirstInfoY);
            g.PopFont();
            temp = seb.GetSprite(7, 0);
            g.DrawScaledImage(apdat_.resShare_.img[temp[1]], 0, (int)TopY, (int)view_.GetGameWidth(), (int)(view_.GetGameHeight() - TopY - BottomY), 0, 0, temp[4], temp[5]);
            g.PushMatrix(Matrix.ScaleTemporary(0.334f));
            var tempx = view_.GetGameHeight() - BottomY;
            apdat_.resShare_.DrawSebAnchor(g, 120, TopY - 3, 0, 5, 2);
            apdat_.resShare_.DrawSebAnchor(g, 120, view_.GetGameHeight() - 5, 0, 0, 25);
            apdat_.resShare_.DrawSebAnchor(g, 120, tempx + 60, 0, 10, 2);
            // value1_ is drawn with the share-number sprite set. When Jp() is true, an extra
            // character is appended and drawn through the same sprite set.
            apdat_.DrawNumImage(g, apdat_.resShare_.seb[2], value1_ + ((Jp()) ? ":" : ""), 120, tempx + 60 + 20, -6, 2);
            var sharedata = 0;
            var sharehave = 0;
            // This counts cars for the collection ratio. Nulls are skipped, and so are hidden cars
            // that are neither acquired nor in a special lottery term. For example, with 10 cars
            // of which 2 are hidden this way and 3 are acquired, the label reads "3:8".
            for(int i = 0; i < apdat_.carData_.Length; i++) {
                data.CarData cardata = apdat_.carData_[i];
                if(cardata == null)continue;
                if(cardata.Check(data.CarData.FLAG_HIDE) && !cardata.acquired_ && !cardata.CheckSpecialLotteryTerm())continue;
                if(cardata.acquired_)sharehave++;
                sharedata++;
            }
            apdat_.resShare_.DrawSebAnchor(g, 55, tempx, 0, 1, 2);
            apdat_.DrawNumImage(g, apdat_.resShare_.seb[1], sharehave + ":" + sharedata, 55, tempx + 19, -6, 2);
            // sharedata is reused here to count acquired cars that have a fame record.
            sharedata = 0;
            for(int i = 0; i < apdat_.carData_.Length; i++) {
                data.CarData cardata = apdat_.carData_[i];
                if(cardata == null)continue;
                if(cardata.acquired_ && cardata.fameRecord_ != null)sharedata++;
            }
            apdat_.resShare_.DrawSebAnchor(g, 185, tempx, 0, 2, 2);
            apdat_.DrawNumImage(g, apdat_.resShare_.seb[1], sharedata + ((Jp()) ? ";" : ""), 185, tempx + 19, -6, 2);
            apdat_.resShare_.DrawSebAnchor(g, view_.GetGameWidth() + 9, tempx + 20, 0, 9, 4);
            g.PopMatrix();
            // A driver is drawn only when the garage has at least one car and some character has
            // both the lineup and remain flags and the owner's gender. The first such character
            // supplies the body, and the owner supplies gender and head.
            if(apdat_.garage_.Count > 0) {
                Character Samplecarp = null;
                foreach(Character Samplecha in apdat_.characters_) {
                    if(Samplecha == null)continue;
                    if(!Samplecha.Check(Character.FLAG_RM_LINEUP))continue;
                    if(!Samplecha.Check(Character.FLAG_REMAIN))continue;
                    if(Samplecha.gender_ != apdat_.owner_.gender_)continue;
                    Samplecarp = Samplecha;
                    break;
                }
                if(Samplecarp != null) {
                Character armd = new Character();
                armd.gender_ = apdat_.owner_.gender_;
                armd.head_ = apdat_.owner_.head_;
                armd.body_ = main.Util.ArrayCopy(Samplecarp.body_);
                armd.talk_ = -1;
                // Female drivers get headHeight_ -1. NewGame is called on the built character
                // before it is handed to PaintChara.
                if(armd.gender_ == Character.GENDER_FEMALE) {
                    armd.headHeight_ = -1;
                }
                armd.NewGame();
                //ドライバーの表示
                g.PushMatrix(Matrix.ScaleTemporary(2));
                var armhx = 33;
                var armhy = view_.GetGameHeight() - 5;
                // The car is drawn at double scale in a local coordinate space set up from armhx
                // and armhy by reference. EndLocalCoordination and PopMatrix must follow in this
                // order.
                g.BeginLocalCoordination(ref armhx, ref armhy);
                apdat_.DrawCar(g, armhx, armhy, new PaintCar(apdat_.garage_[0], 2, 0, 0, 0), new PaintChara(armd, 5, -1, 0, -1), 1, -1);
                g.EndLocalCoordination();
                g.PopMatrix();
                }
            }
            // For frames 5 to 9, the closing half of the transition is drawn over the finished
            // card. ditheringSize eases from frame_ - 5, so the first card frame continues where
            // the opening pass stopped.
            if(frame_ < 10) {
                var ditheringSize = Graph.Easing(0, 20, 5, frame_ - 5, -80);
                g.SetFigureClipBegin();
                g.SetColor(0, 0, 0);
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetFigureClipMode();
                if(ditheringSize > 0) {
                    g.FillArc(view_.GetGameWidth() / 2 - ditheringSize, view_.GetGameHeight() / 2 - ditheringSize, ditheringSize * 2, ditheringSize * 2, 0, 360);
                }
                g.SetFigureClipEnd();
                var bg = Graph.Easing(30, 200, 20, ditheringSize, -80);
                g.SetColor(bg, bg, bg);
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            }
        }else if(type_ == TYPE_FAME_EXPLAIN) {
            int[] winArea;
            // The text layout is built only on the first draw and reused afterwards. This first
            // DrawWindow call only measures the content box. Its height is then cut to whole
            // 14-pixel lines plus 10 without exceeding the box: for a height of 100, 7 × 14 + 10 =
            // 108 is too tall, so it drops to 94.
            if(textLay_ == null) {
                winArea = DrawWindow(g, 188, 186, "", 8, 24, 21, 16);
                var lw = winArea[10] - 20;
                var lh = winArea[11] - 16;
                var warp = lh / (14) * 14 + 10;
                if(warp > lh) {
                    warp -= 14;
                }
                lh = warp;
                textLay_ = new TextLayout();
                textLay_.SetSize(lw, lh);
                textLay_.SetColor(Graphics.GetColorOfRGB(200, 35, 45));
                textLay_.SetFontSize(10);
                textLay_.SetLineSpace(4);
                textLay_.SetAnchor(2);
                textLay_.SetText(text_);
                textLay_.Flush();
            }
            winArea = DrawWindow(g, 188, 186, LT("殿堂ｸﾞﾗﾝﾌﾟﾘのご案内"), 8, 24, 21, 4);
            int posX = winArea[9] + 10;
            int posY = GetBoxHeaderY(winArea[6]);
            for(int i = 0;i < 3;i++) {
                g.PushMatrix(Matrix.ScaleTemporary(0.5f));
                apdat_.resCom_.DrawSebAnchor(g, 60 + i * 30, posY + 14, 188, 0, 36);
                g.PopMatrix();
            }
            // The scroll bar compares the layout's full height with its rendered height, and
            // scrollValue_ is passed as the text offset.
            DrawScroll(g, winArea, textLay_.GetHeight(), textLay_.GetRenderingHeight());
            posY = winArea[6] + 10;
            textLay_.Draw(g, winArea[9] + 10, winArea[6] + 8, scrollValue_);
            posY = GetBoxFooterY(winArea[8]);
            g.SetColor(30, 30, 30);
            // DrawCommand returns the button rectangle, and that exact rectangle becomes touch id
            // 2.
            var currentArea = DrawCommand(g, LT("了解"), TYPE_PARTS_INFO, posY, 2, true);
            GameView.AddTouch(g, 2, currentArea[0], currentArea[1], currentArea[2], currentArea[3]);
        }else if(type_ == TYPE_FAME_EVENT) {
            // The fame event animation draws only while this form is on top, so it is never
            // painted as a background.
            if(!apdat_.IsTopForm(this)) {
                return;
            }
            var winArea = DrawWindow(g, 206, 196, LT("イベント"));
            var posY = GetBoxHeaderY(winArea[6]);
            // page_ selects the event id, and the id selects the resource set whose first sprite
            // is the backdrop.
            var eventId = eventIds_[page_];
            var res = resEvents_[eventId];
            var dx = winArea[9] + 4;
            var dy = winArea[6] + 4;
            var dh = res.seb[0].GetBoundingRect()[3];
            var dw = res.seb[0].GetBoundingRect()[2];
            res.seb[0].DrawFrame(g, winArea[9] + 4, dy, res.img, 0, -1);
            apdat_.DrawCar(g, 120 + 0, dy + dh - 15, new PaintCar(car_, 4, 0, 0, 0).SetLoop(frame_), new PaintChara(chara_, 5, -1, 0, -1), 0, -1);
            g.PushClip(dx, dy, dw, dh);
            // Each ary2_ entry holds x, y and a counter. The counter is halved to get the frame,
            // so each frame shows for two counts. Confetti is clipped to the backdrop rectangle.
            for(int i = 0;i < ary2_.Size();i++) {
                int[] data = (int[])ary2_.ElementAt(i);
                res.seb[1].DrawFrame(g, dx + data[0], dy + data[1], res.img, data[2] / 2, -1);
            }
            DrawConffetti(g, dx, dy, dw, dh);
            g.PopClip();
            // The headline appears 3 frames after frame_ 0 and eases in alpha and scale. Blend and
            // matrix are pushed only while they differ from neutral, and they are popped in
            // reverse order of pushing.
            var textFrame = frame_ - 3;
            if(textFrame >= 0) {
                var alpha = Graph.Easing(255, 0, 3, textFrame, -80);
                var scale = Graph.Easing(2.0f, 1.0f, 3, textFrame, 80);
                if(alpha > 0) {
                    g.PushBlendMode(Graphics.BLEND_ADD, 255, 255, 255, alpha);
                }
                if(scale > 1.0f) {
                    g.PushMatrix(Matrix.ScaleTemporary(scale));
                }
                if(Jp()) {
                    res.seb[2].DrawFrame(g, 120, dy + 25, res.img, 0, -1);
                }else {
                    res.seb[2].DrawFrame(g, 120, dy + 25, res.img, 1, -1);
                }
                if(scale > 1.0f) {
                    g.PopMatrix();
                }
                if(alpha > 0) {
                    g.PopBlendMode();
                }
            }
            posY = GetBoxFooterY(winArea[8]);
            // When switch1_ is set, the registration message, the advance arrow and touch id 4
            // appear; until then the event cannot be dismissed by this touch.
            if(switch1_) {
                g.SetColor(0, 0, 0);
                g.DrawText(LT("<0>が登録されました!!", car_.GetData().name_), winArea[3] + 5, posY, winArea[4] - 10, 2);

                apdat_.resCom_.seb[4].Frame();
                apdat_.resCom_.seb[4].Draw(g, winArea[1] - 5, winArea[2] - 8, apdat_.resCom_.img, -1);

                GameView.AddTouch(4);
            }
        }else if(type_ == TYPE_FAME_LIST) {
            int[] listarea = DrawWindow(g, 218, 186, LT("殿堂入りした車"), 8, 24, 8, 4);
            if(list1_.Length > 0) {
                // The scroll bar is drawn only when the list has entries. It shows 7 visible rows
                // out of list1_.Length.
                DrawScroll(g, listarea, list1_.Length, 7);
            }
            int posX = listarea[9] + 10;
            int posY = GetBoxHeaderY(listarea[6]);
            g.SetColor(255, 100, 200);
            g.DrawString(LT("車種"), listarea[9] + 10, posY);
            g.DrawString(LT("達成日"), listarea[7] - 10, posY, Graphics.ANCHOR_RIGHT);
            g.PushFont(10);
            posY = listarea[6] + 10;
            // Seven row slots are always advanced, 18 pixels apart, so slots past the end of the
            // list stay blank rather than moving later rows up.
            for(int i = 0;i < 7;i++) {
                var selectNum = scrollValue_ + i;
                if(selectNum < list1_.Length) {
                    CarData train = apdat_.carData_[list1_[selectNum]];
                    // Cars in the hall of fame show the icon built from the recorded data, colour
                    // and grade, plus the record's date with month and day padded to two digits.
                    // Other cars show their plain icon and a grey pending label.
                    if(train.fameRecord_ != null) {
                        apdat_.DrawIcon(g, posX, posY - 3, new PaintCar(train.fameRecord_.GetData(), 1, train.fameRecord_.color_, train.fameRecord_.grade_, false, 0, 0, 0, 0));
                    }else {
                        apdat_.DrawIcon(g, posX, posY - 3, train);
                    }
                    g.SetColor(30, 30, 30);
                    g.DrawString(train.GetName(0), posX + 25, posY);
                    if(train.fameRecord_ != null) {
                        var info = apdat_.GetCalendar(train.fameRecord_.date_, false);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LT("<0>年<1>月<2>日",info[0]+"\t"+Format(info[1], 2)+"\t"+Format(info[2], 2) ), listarea[7] - 10, posY, Graphics.ANCHOR_RIGHT);
                        g.PushMatrix(Matrix.ScaleTemporary(0.34f));
                        apdat_.resCom_.DrawSebAnchor(g, listarea[7] - 30, posY - 3, 188, 0, 4);
                        g.PopMatrix();
                    }else {
                        g.SetColor(192, 192, 192);
                        g.DrawString(LT("未達成"), listarea[7] - 28, posY, Graphics.ANCHOR_CENTER);
                    }
                }
                posY += 18;
            }
            g.PopFont();
            posY = GetBoxFooterY(listarea[8]);
        }else if(type_ == TYPE_LT_001) {
            // Eight character rows start at scrollValue_. Indexes past list1_ are skipped and do
            // not advance posY.
            int[] listarea = DrawWindow(g, 203, 186, "", 8, 8, 13, 4);
            int posX = listarea[9] + 10;
            int posY = GetBoxHeaderY(listarea[6]);
            DrawScroll(g, listarea, list1_.Length, 8, 0, 0x020000);
            g.PushFont(10);
            posY = listarea[6] + 11;
            int tposY = posY;
            for(int i = 0;i < 8;i++) {
                var selectNum = scrollValue_ + i;
                if(selectNum >= list1_.Length)
                    continue;
                int c_id = list1_[selectNum];
                Character ai = apdat_.characters_[c_id];
                // A separator line is drawn above every row except the first. The outer frame
                // drawn after the loop spans from tposY - 4 to the last row's bottom.
                if(i != 0) {
                    g.SetColor(AppData.COLOR_LINE2);
                    g.DrawLine(listarea[9] + 5, posY - 4, listarea[7] - 5, posY - 4);
                }
                apdat_.DrawChara(g, posX + 7, posY + 13, 0, 2, ai, 0);
                var textX = posX + 20;
                var textW = 30;
                g.SetColor(0, 0, 0);
                g.DrawText(ai.omit_, textX, posY, textW);
                textX += textW + 5;
                g.PushMatrix(Matrix.ScaleTemporary(0.84f));
                apdat_.resCom_.DrawSeb(g, textX, posY - 0.5f + 1, 50);
                apdat_.DrawNumImage(g, 4, ai.level_, textX + 30, posY, 0, 4);
                g.PopMatrix();
                textX += 20;
                // The experience gauge takes the width left between the level number and 34 pixels
                // inside the right edge.
                textW = listarea[7] - 10 - 24 - textX;
                apdat_.DrawSebGauge(g, textX, posY + 1, textW, AppData.RESCOM_EXP_GAUGE, ai.exp_, ai.GetNextExp(), 0, 3);
                textX += textW;
                posY += 17;
            }
            g.PopFont();
            g.SetColor(AppData.COLOR_LINE);
            g.DrawRect2(listarea[9] + 5, tposY - 4, listarea[10] - 10, posY - (tposY - 4) - 3);
        }else if(type_ == TYPE_LT_002) {
            // Hint pages. page_ indexes hintData_, and the page and total count are passed to
            // DrawWindow. A null entry leaves the window empty.
            int[] listarea = DrawWindow(g, 235, 257, "",2, 8, 8, 4, page_, apdat_.hintData_.Length);
            var data = apdat_.hintData_[page_];
            if(data != null) {
                var w = 220;
                var h = 107;
                var dx = listarea[9] + listarea[10] / 2 - w / 2;
                var dy = listarea[6] + listarea[11] / 2 - h / 2;
                apdat_.resCom_.DrawSeb(g, dx, dy, 0);
                apdat_.DrawSebRepeat(g, apdat_.resCom_, dx + 10, dy, 0, 1, w - 20);
                apdat_.resCom_.DrawSeb(g, dx + w - 10, dy, 0, 2);
                Font.PushLocalizeSetting(false);
                // The font height is read before PushFont(14), so the text box height uses the
                // font current at that point, not the title size.
                var fh = g.GetFont().GetHeight();
                var textY = dy + 19;
                var textH = 16;
                g.PushFont(14);
                g.SetColor(255, 241, 0);
                g.DrawString(Language.LT("ヒント"), dx + w / 2, textY, Graphics.ANCHOR_CENTER);
                g.PopFont();
                textY += 26;
                g.SetColor(238, 238, 238);
                TextLayout.Draw(g, data.text_, dx + 5, textY, w - 10, fh + textH + fh, Graphics.GetColorOfRGB(255, 255, 255), textH, 2);
                Font.PopLocalizeSetting();
            }
        }else if(type_ == TYPE_LT_003) {
            // chara_ is overwritten with the first group's driver on every draw, and the value
            // stays after this branch.
            chara_ = apdat_.groups_[0].GetDriver();
            int[] winArea = DrawWindow(g, 218, 204, LT("<0>さん",chara_.name_), 8, 24, 21, 4, page_, ary1_.Size());
            int posX = winArea[9] + 10;
            int posY = GetBoxHeaderY(winArea[6]);
            posY = GetBoxHeaderY(winArea[6]);
            g.SetColor(255, 100, 200);
            g.DrawString(LT("車体設計中"), 120, posY, Graphics.ANCHOR_CENTER);
            posY = winArea[6] + 12;
            var imgSizeX = 166;
            var imgSizeY = 64;
            var teamdesignX = winArea[9] + 10;
            var teamdesignY = winArea[8] - 23 + 10 - imgSizeY;
            var innerImgX = 0;
            var innerImgY = 0;
            var BaseY = 0;
            var HeightY = 0;
            innerImgX = teamdesignX + (imgSizeY + 5);
            BaseY = teamdesignY + 40;
            HeightY = BaseY;
            var InterposeX = 40;
            var charaScale = 1;
            apdat_.resDevCar_.DrawSeb(g, teamdesignX, teamdesignY, 0, 0);
            apdat_.resDevCar_.DrawSeb(g, teamdesignX, teamdesignY, 4);
            apdat_.DrawChara(g, innerImgX, BaseY, 40, charaScale, chara_, 0);
            var nextarea = teamdesignX + imgSizeX + 10;
            var keyY = winArea[8] - 23 - 12;
            // One column per DESIGNSPECKS entry, laid out evenly between nextarea and the right
            // margin. Each column gets a zero value, an icon and the spec's name.
            for(int i = 0; i < CarData.DESIGNSPECKS.Length; i++) {
                int speckData = CarData.DESIGNSPECKS[i];
                int tempHeight = 0;
                int[] dresrect = apdat_.GetEvenlyDivisionArea(nextarea, winArea[7] - 10, 0, i, CarData.DESIGNSPECKS.Length, true);
                apdat_.DrawNumImage(g, 0, 0, dresrect[2], keyY, 0, 2);
                apdat_.resDevCar_.DrawSebAnchor(g, dresrect[2], keyY - 23 + tempHeight, 6, i, 2);
                g.PushFont(8);
                g.SetColor(255, 100, 200);
                g.DrawString(CarData.SPECKNAMES[speckData], dresrect[2], keyY + 14, Graphics.ANCHOR_CENTER);
                g.PopFont();
            }
            var name = LT("完了");
            g.SetColor(255, 100, 200);
            g.DrawString(name, nextarea + (winArea[7] - 10 - nextarea) / 2, keyY - 20 + 18 + 6, Graphics.ANCHOR_CENTER);
            posY = GetBoxFooterY(winArea[8]);
            g.SetColor(30, 30, 30);
            // The current page's string from ary1_ is formatted with the first car's name.
            g.DrawString(LT((string)ary1_.ElementAt(page_), apdat_.carData_[0].GetName(0)), 120, posY, Graphics.ANCHOR_CENTER);
            apdat_.resCom_.DrawSeb(g, winArea[7] - 5, winArea[2] - 3, 4);
            apdat_.resCom_.seb[4].Frame();
            GameView.AddTouch(2);
        }else if(type_ == TYPE_LT_004) {
            int[] winArea = DrawWindow(g, 202, 183, "", 8, 8, 8, 4, page_, 10);
            int posX = winArea[9] + 10;
            int posY = GetBoxHeaderY(winArea[6]);
            posY = GetBoxHeaderY(winArea[6]);
            posY = winArea[6] + 12;
            apdat_.DrawFukidashi(g, 200, winArea[8] - 18, page_, frame_);
        } else if(type_ == TYPE_CAREER_CHANGE) {
            int h = 202;
            int w = 220;
            int[] winArea = DrawWindow(g, h, w, LT("経歴の変更"), 8, 8, 21, 4);
            int posX = winArea[9] + 10;
            // Previews the career at list1_[value1_]. The owner's career is swapped in only for
            // the DrawOwner call and restored right after, so the preview never changes the saved
            // career.
            CareerData dmydata = apdat_.careerData_[list1_[value1_]];
            int posY = GetBoxHeaderY(winArea[6]);
            posY = winArea[6] + 14;
            apdat_.resTitle_.DrawSebAnchor(g, 120, winArea[6] + 5, 10, 1, 2);
            int[] charapos;
            int set = apdat_.owner_.career_;
            apdat_.owner_.career_ = dmydata.id_;
            apdat_.DrawOwner(g, winArea[9] + 30, winArea[6] + 20, 27, apdat_.GetBodyFrame(27, loopCounter_), apdat_.owner_);
            apdat_.owner_.career_ = set;
            int indent = 8;
            posX = winArea[9] + 10;
            int textX = 70;
            int textW = winArea[7] - 20 - textX;
            int textWl = textW - 20;
            // The start Y is chosen so that seven explanation lines of indent + 3 = 11 pixels,
            // plus the 21-pixel header row, end 4 pixels above the box bottom.
            posY = winArea[8] - 4 - 7 * (indent + 3) - 21;
            g.PushFont(10);
            for(int i = 0;i < 2;i++) {
                // There are two columns. The first has its right edge pushed 15 pixels right, and
                // the second has its left edge pushed 15 pixels right, which widens the career
                // name area.
                int[] drectcar = apdat_.GetEvenlyDivisionArea(winArea[9] + 10, winArea[7] - 10, 6, i, 2, true);
                if(i == 0) {
                    drectcar[1] = drectcar[1] + 15;
                } else {
                    drectcar[0] = drectcar[0] + 15;
                }
                if(i == 0) {
                    int textXx = 28;
                    g.SetColor(255, 100, 200);
                    g.DrawString(LT("経歴"), drectcar[0], posY);
                    g.SetColor(30, 30, 30);
                    g.DrawText(dmydata.name_, drectcar[1] - textXx + 10, posY, textXx - 20, 2);
                    // Touch ids 24 and 25 are the left and right arrows. Their x offsets follow
                    // loopCounter_ % 20 / 5 (0 to 3) in opposite directions, so they pulse outward
                    // and back.
                    GameView.AddTouch(g, 24, drectcar[1] + 5 - textXx - loopCounter_ % 20 / 5, posY + 4, apdat_.resCom_.seb[5], 3, 0x020000);
                    GameView.AddTouch(g, 25, drectcar[1] - 8 + loopCounter_ % 20 / 5, posY + 4, apdat_.resCom_.seb[5], 1, 0x020000);
                } else {
                    int textXx = 20;
                    g.SetColor(255, 100, 200);
                    g.DrawString(LT("特技"), drectcar[0], posY);
                    g.SetColor(30, 30, 30);
                    g.DrawString(dmydata.GetSKill().name_, drectcar[1] - textXx / 2, posY, Graphics.ANCHOR_CENTER);
                }
            }
            g.PopFont();
            posY += 21;
            Font.PushLocalizeSetting(false);
            g.PushFont(indent);
            for(int i = 0;i < 7;i++) {
                int dby = posY + i * (indent + 3) + indent + 1;
                g.SetColor(200, 200, 200);
                g.DrawLine(winArea[9] + 8, dby, winArea[7] - 8, dby);
            }
            int explainX = posX;
            int explainW = winArea[7] - 8 - explainX;
            // Outside Japanese, the explanation gets 4 extra pixels on each side.
            if(!Jp()) {
                explainX -= 4;
                explainW += 8;
            }
            TextLayout.Draw(g, dmydata.explain_, explainX, posY, explainW, (indent + 3) * 7, Graphics.GetColorOfRGB(30, 30, 30), 3, Graphics.ANCHOR_LEFT);
            g.PopFont();
            Font.PopLocalizeSetting();
            posY = GetBoxFooterY(winArea[8]);
            g.SetColor(30, 30, 30);
            // The confirm button is shown only when the previewed career differs from the owner's
            // career. Otherwise a "current career" note is shown.
            if(dmydata.id_ == apdat_.owner_.career_) {
                g.SetColor(255, 100, 200);
                g.DrawString(LT("現在の経歴です"), 120, posY, Graphics.ANCHOR_CENTER);
            } else {
                charapos = DrawCommand(g, LT("この経歴にする"), TYPE_PARTS_INFO, posY, 2, select_ == 1, 1, select_ == 1);
                // The confirm button reports touch id 2 with 0x20001 and carries its touch option.
                GameView.AddTouch(g, 2, charapos[0], charapos[1], charapos[2], charapos[3], 0x20001, TouchOption.Create(0x100));
            }
        }else if(type_ == TYPE_CAREER_EXEC) {
            int h = 199;
            int w = 191;
            // Career-change scene. value3_ picks the owner pose: 1 gives pose 29 with frame 1, 2
            // gives pose 28 with frame 1, and any other value gives pose 28 with frame 0.
            int[] winArea = DrawWindow(g, h, w, LT("朝礼"), 8, 8, 21, 4);
            int posX = winArea[9] + 10;
            int posY = GetBoxHeaderY(winArea[6]);
            ResourceManager res = resEvents_[0];
            int ofsY = 0;
            res.DrawSeb(g, winArea[9] + 2, winArea[6] + 2, 0, ofsY);
            posY = winArea[6] + 14;
            apdat_.resGame_.DrawSeb(g, 120, winArea[2] - 36, 91);
            int no = 28;
            int eno = 0;
            if(value3_ == 1) {
                no = 29;
                eno = 1;
            }
            if(value3_ == 2) {
                no = 28;
                eno = 1;
            }
            apdat_.DrawOwner(g, 120, winArea[2] - 36 - 10, no, eno, apdat_.owner_);
            // When text_ is set, it appears in a balloon above the owner, limited to the window
            // width minus 20.
            if(text_ != null) {
                Balloon ball = new Balloon("", -15972869);
                ball.WidthMax = winArea[4] - 20;
                ball.Text = text_;
                ball.Draw(g, 120, winArea[2] - 36 - 10 - 32);
            }
            g.PushClip(winArea[9] + 4, winArea[6], winArea[10] - 8, winArea[11] - 4);
            // Characters from list1_ are spaced evenly, and lineup members use a different pose.
            // list2_ holds a per-character counter kept in 0 to 19. It advances when
            // main.Util.Random(10) returns below 8.
            for(int i = 0;i < list1_.Length;i++) {
                Character chara = apdat_.characters_[list1_[i]];
                int[] dreschara = apdat_.GetEvenlyDivisionArea(winArea[9] + 20, winArea[7] - 20, 0, i, list1_.Length, true);
                var posXin = dreschara[0] + (dreschara[1] - dreschara[0]) / 2;
                if(chara.Check(Character.FLAG_RM_LINEUP)) {
                    apdat_.DrawChara(g, posXin, winArea[8] + 1 + (list2_[i] / 20), 2, 7, chara, 16);
                } else {
                    apdat_.DrawChara(g, posXin, winArea[8] + (list2_[i] / 20), 22, 1, chara, 0);
                }
                // qlist1_[i][0] of -1 means no reaction. Otherwise [1] counts frames, and a "!?"
                // balloon shows until the count reaches 20, when the reaction switches off.
                if(qlist1_[i][0] != -1) {
                    qlist1_[i][1]++;
                    if(qlist1_[i][1] >= 20) {
                        qlist1_[i][0] = -1;
                    } else {
                        string Exptext = "!?";
                        Balloon ball = new Balloon("", -15972869);
                        ball.Text = Exptext;
                        ball.Draw(g, posXin, winArea[8] - 15);
                    }
                }
                if(main.Util.Random(10) < 8) {
                    list2_[i] = (list2_[i] + 1) % 20;
                }
            }
            g.PopClip();
            // In mode_ 0 a black overlay with eased alpha fades the scene in over frame_. In mode_
            // 2 the completion message and the advance arrow are shown.
            if(mode_ == 0) {
                g.SetColor(0, 0, 0, Graph.Easing(255, 0, 10, frame_, 0));
                g.FillRect(winArea[9] + 3, winArea[6] + 3, winArea[10] - 6, winArea[11] - 6);
            }
            if(mode_ == 2) {
                posY = GetBoxFooterY(winArea[8]);
                g.SetColor(255, 100, 200);
                g.DrawString(LT("経歴が変更されました"), 120, posY, Graphics.ANCHOR_CENTER);
                apdat_.resCom_.seb[4].Frame();
                apdat_.resCom_.seb[4].Draw(g, winArea[1] - 5, winArea[2] - 3, apdat_.resCom_.img, -1);
            }
            // Touch id 4 is registered in every mode of this scene.
            GameView.AddTouch(4);
        } else if(process_ != null && process_.draw_ != null) {
            process_.draw_(g);
        }

        // After the window is drawn, a thread whose mode's first THMODEPARAMS entry is 0 gets the
        // connecting indicator on top at a fixed position.
        if(thState_ != 0 && THMODEPARAMS[thMode_][0] == 0) {
            //通信中の画面にしておく
            apdat_.DrawConnecting(g, 200, 200);
            return;
        }
        // In thMode_ 10, only a lottery window outside mode_ 0 shows the indicator.
        if(thState_ != 0 && thMode_ == 10) {
            if(type_ == TYPE_LOTTERY && mode_ != 0) {
                apdat_.DrawConnecting(g, 200, 200);
            }
            return;
        }
    }
}
}
