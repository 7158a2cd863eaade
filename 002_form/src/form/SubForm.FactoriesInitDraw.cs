/*
 * Builds and runs this form's pop-up windows. Static factories turn tab-separated text into talk,
 * event and news windows, after filling placeholders through AppData.Replace, and set type_, x_,
 * y_ and the text layout. Init resets per-window state such as jingle_ and frame_, then branches
 * on type_ to the matching setup method or to inline setup. Draw uses the same type_ to choose
 * positioning, menu overlays and window framing around _draw. Setup for parking selection and
 * market receipts also sits here and is reached only through the Init branches.
 */
using System.Collections.Generic;
using System;
using data;
using game;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using UnityEngine;
using java.io;
using java.lang;
using java.util;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// The text is "characterIndex&lt;TAB&gt;nextIndex&lt;TAB&gt;page&lt;TAB&gt;page...". It
		/// needs at least three fields, because the first page is handed to the layout at once.
		/// </summary>
		public static SubForm MakeTalkForm(string text, string arg)
		{
			main.AppData apdat = main.AppData.GetInstance();
			// A null arg leaves the text as given, with no placeholder replacement.
			if (arg != null)
			{
				text = apdat.Replace(text, arg);
            }
            string[] ary = bririlin.unity.util.StringUtil.Split(text, "\t");
            int cIdx = java.lang.JInteger.ParseInt(ary[0]);
            // An index of -1 falls back to the value kept in save_.ints[8]. If that is also -1,
            // index 0 is used, so cIdx is never negative before the lookup.
            if (cIdx == -1)
            {
                cIdx = apdat.save_.ints[8];
            }
            if (cIdx == -1)
            {
                cIdx = 0;
            }
            // For characters with id 22 or 23 the speaker is picked at random from the group
            // members. Each member is scored by Check(4L): with id 22 a passing member scores 1
            // and the rest 2, and with id 23 this is reversed.
            if (apdat.characters_[cIdx].id_ == 22 || apdat.characters_[cIdx].id_ == 23)
            {
                System.Collections.Generic.List<int[]> temp1 = new System.Collections.Generic.List<int[]>();
                foreach (data.Character ch in apdat.GetGroupMembers())
                {
                    if (apdat.characters_[cIdx].id_ == 22)
                    {
                        if (ch.Check(4L)) { temp1.Add(new int[] { ch.id_, 1 }); }
                        else { temp1.Add(new int[] { ch.id_, 2 }); }
                    }
                    else
                    {
                        if (ch.Check(4L)) { temp1.Add(new int[] { ch.id_, 2 }); }
                        else { temp1.Add(new int[] { ch.id_, 1 }); }
                    }
                }
                // A {0, 0} sentinel is appended. Members always score 1 or 2, so the sentinel
                // survives the filter only when the group is empty, and then index 0 becomes the
                // speaker.
                temp1.Add(new int[2]);
                int max = 0;
                // Finds the highest score among the candidates.
                for (int i = 0; i < temp1.Count; i++)
                {
                    if (temp1[i][1] > max) { max = temp1[i][1]; }
                }
                // Keeps only the entries with the top score, walking backwards so RemoveAt does
                // not skip anything. Example: scores {1, 2, 2, 0} have max 2, so only the two
                // 2-entries are left and one of them is chosen.
                for (int i = temp1.Count - 1; i >= 0; i--)
                {
                    if (temp1[i][1] < max) temp1.RemoveAt(i);
                }
                int rnd = main.Util.Random(temp1.Count);
                // The chosen member's id_ becomes the index into characters_ that is used below.
                cIdx = temp1[rnd][0];
            }
            data.Character chr = apdat.characters_[cIdx];
            SubForm c = new SubForm();
            c.talkArg_ = arg;
            c.type_ = 0;
            c.x_ = 0;
            c.y_ = 0;
            c.select_ = 0;
            c.humanCharaIndex_ = cIdx;
            // The second field is kept as nextIndex_. The remaining fields are copied into
            // textAry_ as pages, which textIdx_ walks starting from 0.
            c.nextIndex_ = java.lang.JInteger.ParseInt(ary[1]);
            c.textAry_ = new string[ary.Length - 2];
            java.lang.JSystem.Arraycopy(ary, 2, c.textAry_, 0, ary.Length - 2);
            c.textIdx_ = 0;
            c.textLay_ = new bririlin.unity.ui.TextLayout(true, false);
            c.textLay_.SetSize(172f, 60f);
            c.textLay_.SetSpeed(3000);
            c.textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
            c.textLay_.SetLineSpace(4);
            c.textLay_.SetText(c.textAry_[c.textIdx_]);
            return c;
        }
		/// <summary>
		/// Same setup as the other overload, but the caller gives the character index. No next
		/// index is used (-1), and every tab field of the text counts as a page.
		/// </summary>
		public static SubForm MakeTalkForm(int characterIndex, string text, string arg)
		{

            main.AppData apdat = main.AppData.GetInstance();
            if (arg != null)
            {
                text = apdat.Replace(text, arg);
            }
            
            SubForm c = new SubForm();
            c.talkArg_ = arg;
            c.type_ = 0;
            c.x_ = 0;
            c.y_ = 0;
            c.select_ = 0;
            c.humanCharaIndex_ = characterIndex;
            c.nextIndex_ = -1;
            c.textAry_ = bririlin.unity.util.StringUtil.Split(text, "\t");
            c.textIdx_ = 0;
            c.textLay_ = new bririlin.unity.ui.TextLayout();
            c.textLay_.SetSize(172f, 60f);
            c.textLay_.SetSpeed(3000);
            c.textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
            c.textLay_.SetLineSpace(4);
            // The layout gets the whole replaced text here, not textAry_[0] as in the other
            // overload.
            c.textLay_.SetText(text);
            return c;
        }
		/// <summary>
		/// Each tab field must be "id&amp;text". The part before '&amp;' is parsed as an event id
		/// and the part after it becomes that event's text, so a field without '&amp;' cannot
		/// supply tmp[1].
		/// </summary>
		public static SubForm MakeEvent(string var_event, string arg)
		{
			main.AppData apdat = main.AppData.GetInstance();
			// Unlike MakeTalkForm, Replace is called without a null check on arg.
			var_event = apdat.Replace(var_event, arg);
			string[] ary = bririlin.unity.util.StringUtil.Split(var_event, "\t");
			SubForm c = new SubForm();
			c.eventIds_ = new int[ary.Length];
			c.eventTexts_ = new string[ary.Length];
			for (int i = 0; i < ary.Length; i++)
			{
				string[] tmp = bririlin.unity.util.StringUtil.Split(ary[i], "&", false, false, false);
				c.eventIds_[i] = java.lang.JInteger.ParseInt(tmp[0]);
				c.eventTexts_[i] = tmp[1];

            }
            c.type_ = 8;
            c.x_ = 0;
            c.y_ = 0;
            c.select_ = 0;
            // Three animation counters for the event window, all starting at zero.
            c.eventAnim_ = new int[3];
            return c;
        }

        /// <summary>
        /// Builds the news window (type 12) from newsTexts_[id], with the text laid out in a 146 by
        /// 106 box.
        /// </summary>
        public static SubForm MakeNews(int id, string arg)
        {
            main.AppData apdat = main.AppData.GetInstance();
            string text = apdat.Replace(apdat.newsTexts_[id], arg);
            SubForm c = new SubForm();
            c.type_ = 12;
            c.x_ = 0;
            c.y_ = 0;
            c.select_ = 0;
            c.text_ = text;
            c.textLay_ = new bririlin.unity.ui.TextLayout(false, false);
            c.textLay_.SetSize(146f, 106f);
            c.textLay_.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(37, 35, 54));
            c.textLay_.SetLineSpace(6);
            c.textLay_.SetText(text);
            // Flush lays out the text now, so GetHeight below reports the real laid-out height.
            c.textLay_.Flush();
            c.page_ = 0;
            // Counts 18-unit rows from height + 6, then divides by 6 rounding up. Example: height
            // 120 gives 126 / 18 = 7 rows and (7 + 5) / 6 = 2 pages; height 102 gives 6 rows and 1
            // page.
            c.pagesNum_ = ((c.textLay_.GetHeight() + 6) / 18 + 5) / 6;
            return c;
        }
		/// <summary>
		/// Runs after a factory or caller has set type_ and the type's inputs. After resetting
		/// shared state it runs exactly one setup branch for type_; several types have an empty
		/// branch and need no setup.
		/// </summary>
		public override bool Init()
		{
			base.Init();
            store_ = game.Store.GetInstance();
			// Refreshes the canvas key state before this window starts handling input.
			canvas_.DecideKeyState();
			jingle_ = -1;
			frame_ = 0;
			System.Collections.Generic.List<int> memberList = new System.Collections.Generic.List<int>();
			// Windows whose config row has flag 1 in column 4 ask the game form for an auto-save,
			// but only while form 0 reports id 3.
			if (configData_[type_][4] == 1 && formMan_.GetForm(0).GetId() ==  3)
			{
				apdat_.frmGame_.ReserveAutoSave = true;
			}
			if (type_ == 2)
			{
				TYPE_MAIN_MENU_Init();
			}
			else if (type_ == 5)
			{
				TYPE_RACE_MENU_Init();
			}
			else if (type_ == 6)
			{
				TYPE_OFFICE_MENU_Init();
			}
			else if (type_ == 7)
			{
				TYPE_GRANDPRIX_MENU_Init();
			}
			else if (type_ == TYPE_MEMBER_MENU)
			{
				TYPE_MEMBER_MENU_Init();
			}
			else if (type_ == 4)
			{
				TYPE_SYSTEM_MENU_Init();
			}
			else if (type_ == TYPE_TALENT_MENU)
			{
			}
			else if (type_ == 34)
			{
				TYPE_TUNE_PARTS_LIST_Init();
			}
			else if (type_ == 36)
			{
				TYPE_TUNE_MACHINE_LIST_Init();
			}
			else if (type_ == 19)
			{
			}
			else if (type_ == TYPE_TRAINING)
			{
				TYPE_TRAINING_Init();
			}
			else if (type_ == TYPE_SPONSOR_PAY)
			{
				TYPE_SPONSOR_PAY_Init();
			}
			else if (type_ == TYPE_ENTRY_RACE || type_ == TYPE_ENTRY_GRANDPRIX || type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE)
			{
				TYPE_ENTRY_RACE_Init();
			}
			else if (type_ == TYPE_ANALYSIS)
			{
				TYPE_ANALYSIS_Init();
			}
			else if (type_ == 10)
			{
			}
			else if (type_ == 9)
			{
				TYPE_CONFIG_Init();
			}
			else if (type_ == 11)
			{
				TYPE_SAVE_Init();
			}
			else if (type_ == 12)
			{
			}
			else if (type_ == 64)
			{
				TYPE_SETUP_Init();
			}
			else if (type_ == 14)
			{
				TYPE_CLEARPOINT_Init();
			}
			else if (type_ == 8)
			{
				TYPE_EVENT_Init();
			}
			else if (type_ == 17)
			{
				TYPE_SAVE_MENU_Init();
			}
			else if (type_ == 18)
			{
				TYPE_MAKE_TEAM_Init();
			}
			else if (type_ == TYPE_REPAIR_CAR)
			{
				TYPE_REPAIR_CAR_Init();
			}
			else if (type_ == 20 || type_ == 111 || type_ == TYPE_RACE_READY_RETRY)
			{
				TYPE_RACE_READY_Init();
			}
			else if (type_ == TYPE_MEMBERLIST || type_ == TYPE_ASSIGN_CHANGE)
			{
				TYPE_MEMBERLIST_Init();
			}
			else if (type_ == TYPE_OFFERLIST)
			{
				TYPE_OFFERLIST_Init();
			}
			else if (type_ == 22)
			{
				TYPE_TEAMINFO_Init();
			}
			else if (type_ == TYPE_GROUPINFO)
			{
				TYPE_GROUPINFO_Init();
			}
			else if (type_ == 30)
			{
				TYPE_CREATE_CAR_Init();
			}
			else if (type_ == 29)
			{
				TYPE_LABORATORY_Init();
			}
			else if (type_ == TYPE_GETITEM)
			{
				TYPE_GETITEM_Init();
			}
			else if (type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT)
			{
				TYPE_GARAGE_Init();
			}
			else if (type_ == TYPE_PARKING_SELECT)
			{
				TYPE_PARKING_SELECT_Init();
			}
			else if (type_ == 27)
			{
				TYPE_SPONSOR_CONTRACT_Init();
			}
			else if (type_ == TYPE_DEVELOPED_MACHINE)
			{
				TYPE_DEVELOPED_MACHINE_Init();
			}
			else if (type_ == TYPE_COMPOSE_PARTS_SELECT)
			{
				TYPE_COMPOSE_PARTS_SELECT_Init();
			}
			else if (type_ == TYPE_COMPOSE_MATERIAL)
			{
				TYPE_COMPOSE_MATERIAL_Init();
			}
			else if (type_ == TYPE_COMPOSE_EXECUTE)
			{
				TYPE_COMPOSE_EXECUTE_Init();
			}
			else if (type_ == TYPE_EQUIP_PARTS)
			{
				TYPE_EQUIP_PARTS_Init();
			}
			else if (type_ == TYPE_HEAD_SELECT)
			{
				TYPE_HEAD_SELECT_Init();
			}
			else if (type_ == TYPE_BUILD_INFO)
			{
				TYPE_BUILD_INFO_Init();
				// After its info setup, a building window with model 241, 286 or 287 plays sound
				// effect 34. A null building_ skips the sound.
				if ((building_ != null))
				{
					if ((building_.model_.id_ == 241 || building_.model_.id_ == 286 || building_.model_.id_ == 287))
					{
						apdat_.PlaySe(34);
					}
				}
			}
			else if (type_ == TYPE_UPGRADE_FINISH)
			{
				TYPE_UPGRADE_FINISH_Init();
			}
			else if (type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT)
			{
				TYPE_STORE_Init();
			}
			else if (type_ == TYPE_BUILD)
			{
				TYPE_BUILD_Init();
			}
			else if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT)
			{
				TYPE_GIFT_Init();
			}
			else if (type_ == TYPE_SHOP_SELECT)
			{
			}
			else if (type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP)
			{
				TYPE_CAR_SHOP_Init();
			}
			else if (type_ == TYPE_FRIEND_INVITE)
			{
				TYPE_FRIEND_INVITE_Init();
			}
			else if (type_ == TYPE_LOTTERY)
			{
				TYPE_LOTTERY_Init();
			}
			else if (type_ == TYPE_GARAGE_LIST)
			{
				TYPE_GARAGE_LIST_Init();
			}
			else if (type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103)
			{
				TYPE_DESIGNER_SELECT_Init();
			}
			else if (type_ == 100 || type_ == 102 || type_ == 104)
			{
				TYPE_DESIGN_Init();
			}
			else if (type_ == 105)
			{
				TYPE_NITRO_CHARGE_Init();
			}
			else if (type_ == 107)
			{
				TYPE_TECHNOLOGY_Init();
			}
			else if (type_ == 109)
			{
				TYPE_TECHNOLOGY_LVUP_Init();
			}
			else if (type_ == 110)
			{
				TYPE_PRESENT_Init();
			}
			else if (type_ == TYPE_LEVELUP)
			{
				TYPE_LEVELUP_Init();
			}
			else if (type_ == TYPE_MEC_TRAINING_PLAN)
			{
				TYPE_MEC_TRAINING_PLAN_Init();
			}
			else if (type_ == TYPE_MEC_TRAINING_SELECT)
			{
			}
			else if (type_ == TYPE_MEC_TRAINING_MEMBER)
			{
				// memberList is created empty and passed only to this setup.
				TYPE_MEC_TRAINING_MEMBER_Init(memberList);
			}
			else if (type_ == TYPE_MEC_TRAINING_RESULT)
			{
				TYPE_MEC_TRAINING_RESULT_Init();
			}
			else if (type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO)
			{
				TYPE_LVUP_SKILL_SELECT_Init();
			}
			else if (type_ == TYPE_LVUP_SKILL)
			{
				TYPE_LVUP_SKILL_Init();
			}
			else if (type_ == TYPE_PARTS_INFO)
			{
				TYPE_PARTS_INFO_Init();
			}
			else if (type_ == TYPE_RANKUP)
			{
				TYPE_RANKUP_Init();
			}
			else if (type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST)
			{
				TYPE_ENTRY_LIST_Init();
			}
			else if (type_ == TYPE_LICENSE)
			{
				TYPE_LICENSE_Init();
			}
			else if (type_ == TYPE_LOGIN_BONUS)
			{
				TYPE_LOGIN_BONUS_Init();
			}
			else if (type_ == TYPE_LOGIN_NEWS)
			{
				TYPE_LOGIN_NEWS_Init();
			}
			else if (type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE)
			{
				TYPE_MATCHRACE_ENTRY_Init();
			}
			else if (type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT)
			{
				TYPE_MATCHRACE_RESULT_Init();
			}
			else if (type_ == TYPE_MATCHRACE_LOG)
			{
				TYPE_MATCHRACE_LOG_Init();
			}
			else if (type_ == TYPE_TUNEUPD_MACHINE)
			{
				TYPE_TUNEUPD_MACHINE_Init();
			}
			else if (type_ == TYPE_CAR_COLOR_SELECT)
			{
				TYPE_CAR_COLOR_SELECT_Init();
			}
			else if (type_ == TYPE_OFFER)
			{
				TYPE_OFFER_Init();
			}
			else if (type_ == TYPE_BUILD_LIST)
			{
				TYPE_BUILD_LIST_Init();
			}
			else if (type_ == TYPE_USE_TOOL)
			{
				TYPE_USE_TOOL_Init();
			}
			else if (type_ == TYPE_EVOLUTION_WINDOW)
			{
				TYPE_EVOLUTION_WINDOW_Init();
			}
			else if (type_ == TYPE_EVOLUTION)
			{
				TYPE_EVOLUTION_Init();
			}
			else if (type_ == 1)
			{
				TYPE_DIALOG_Init();
			}
			else if (type_ == TYPE_OWNER_INFO)
			{
				TYPE_OWNER_INFO_Init();
			}
			else if (type_ == TYPE_OWNER_SKILL)
			{
				TYPE_OWNER_SKILL_Init();
			}
			else if (type_ == TYPE_BUILD_UPGRADE)
			{
				TYPE_BUILD_UPGRADE_Init();
			}
			else if (type_ == TYPE_TECH_UPGRADE)
			{
				TYPE_TECH_UPGRADE_Init();
			}
			else if (type_ == TYPE_USE_CHARA_TOOL)
			{
				TYPE_USE_CHARA_TOOL_Init();
			}
			else if (type_ == TYPE_LICENSE_ACQUIRE)
			{
				TYPE_LICENSE_ACQUIRE_Init();
			}
			else if (type_ == TYPE_FRIENDAUB_GET)
			{
				TYPE_FRIENDAUB_GET_Init();
			}
			else if (type_ == TYPE_FRIENDAUB_EDIT)
			{
				TYPE_FRIENDAUB_EDIT_Init();
			}
			else if (type_ == TYPE_NEW_ENTRY)
			{
				TYPE_NEW_ENTRY_Init();
			}
			else if (type_ == TYPE_BOX_OPEN)
			{
				TYPE_BOX_OPEN_Init();
			}
			else if (type_ == TYPE_MARKET_NOTES)
			{
				// This branch returns the setup's own result, so SetSoftLabel at the end is
				// skipped for this type.
				return TYPE_MARKET_NOTES_Init();
			}
			else if (type_ == TYPE_BILLING_ERR)
			{
				TYPE_BILLING_ERR_Init();
			}
			else if (type_ == TYPE_BUY_BILLING_ITEM)
			{
				TYPE_BUY_BILLING_ITEM_Init();
			}
			else if (type_ == TYPE_RECEIVED_MARKET)
			{
				TYPE_RECEIVED_MARKET_Init();
			}
			else if (type_ == TYPE_RECEIVED_INSTALLBONUS)
			{
			}
			else if (type_ == TYPE_MARKET_RIREKI)
			{
				TYPE_MARKET_RIREKI_Init();
			}
			else if (type_ == TYPE_CHINDON)
			{
				TYPE_CHINDON_Init();
			}
			else if (type_ == TYPE_ACTIVITY)
			{
				TYPE_ACTIVITY_Init();
			}
			else if (type_ == TYPE_SHARE)
			{
				// Starts this form as a JRunnable worker with task 12 and no argument, instead of
				// building window data.
				ThreadStart(12, null);
			}
			else if (type_ == TYPE_FAME_EVENT)
			{
				// Uses six event resource slots and a single event, id 5. SetEvent(0) selects it
				// and jingle 5 replaces the -1 set above.
				resEvents_ = new bririlin.unity.ui.ResourceManager[6];
				eventIds_ = new int[] { 5 };
				SetEvent(0);
				jingle_ = 5;
				ary2_ = new java.util.Vector();
			}
			else if (type_ == TYPE_FAME_LIST)
			{
				System.Collections.Generic.List<int> li = new System.Collections.Generic.List<int>();
				// Collects the ids of acquired cars, skipping empty slots, then sorts them with
				// the pv comparer.
				foreach (data.CarData tmp in apdat_.carData_)
				{
					if (tmp == null) { continue; }
					if (tmp.acquired_)
					{
						li.Add(tmp.id_);
					}
				}
				list1_ = li.ToArray();
				bririlin.unity.util.ArrayUtil.Sort<int>(list1_, new bririlin.unity.util.ArrayUtil.CompareMethod<int>(this.pv), null);
			}
			else if (type_ == TYPE_LT_003)
			{
				ary1_ = new java.util.Vector();
				// Flattens every string of every PHASE_STR group into ary1_, keeping their order.
				foreach (string[] lists in PHASE_STR)
				{
					foreach (string sd in lists)
					{
						ary1_.Add(sd);
					}
				}
			}
			else if (type_ == TYPE_COLLABO_SHOP)
			{
				System.Collections.Generic.List<data.ItemData> tmp = new System.Collections.Generic.List<data.ItemData>();
				// Items 310 to 312 or 313 to 315 are offered depending on which of these constants
				// the character id equals. If neither matches, dataList_ stays empty.
				if (chara_.id_ == TYPE_TUNE_MACHINE)
				{
					tmp.Add(apdat_.itemData_[310]);
					tmp.Add(apdat_.itemData_[311]);
					tmp.Add(apdat_.itemData_[312]);
				}
				if (chara_.id_ == TYPE_TALENT_MENU)
				{
					tmp.Add(apdat_.itemData_[313]);
					tmp.Add(apdat_.itemData_[314]);
					tmp.Add(apdat_.itemData_[315]);
				}
				dataList_ = new System.Collections.Generic.List<game.DataPack>();
				foreach (data.ItemData idata in tmp)
				{
					game.DataPack dp = new game.DataPack(idata);
					// An item with buyNum_ 0 gets count 1 and any other item gets 0.
					if (idata.buyNum_ == 0)
					{
						dp.SetNum(1);
					}
					else
					{
						dp.SetNum(0);
					}
					dataList_.Add(dp);
				}
				// One slot per column of the first SHOPEVENTTABLE row, each starting at -1.
				list5_ = new int[SHOPEVENTTABLE[0].Length];
				main.Util.ArrayInit(list5_, -1);
			}
			else if (type_ == TYPE_CAREER_CHANGE)
			{
				// The title resources are loaded once and then reused from apdat_.resTitle_.
				if (apdat_.resTitle_ == null)
				{
					apdat_.resTitle_ = new bririlin.unity.ui.ResourceManager("img2.inf", null, null, null, null, null, null);
					apdat_.resTitle_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 2), 3);
				}
				System.Collections.Generic.List<int> careerVec = new System.Collections.Generic.List<int>();
				foreach (data.CareerData cd in apdat_.careerData_)
				{
					if (cd != null)
					{
						careerVec.Add(cd.id_);
					}
				}
				list1_ = careerVec.ToArray();
				// value1_ is where Util.Search finds the owner's current career among the listed
				// career ids.
				value1_ = main.Util.Search(list1_, apdat_.owner_.career_, 0, -1);
			}
			else if (type_ == TYPE_CAREER_EXEC)
			{
				// Trims the staff list to at most 10 by removing random entries. A list of 10 or
				// fewer is left whole.
				System.Collections.Generic.List<data.Character> tmp = apdat_.GetStaffs(-1);
				while (tmp.Count > 10)
				{
					int rnd = main.Util.Random(tmp.Count);
					tmp.RemoveAt(rnd);
				}

				list1_ = new int[tmp.Count];
				for (int i = 0; i < tmp.Count; i++)
				{
					list1_[i] = tmp[i].id_;
				}
				list2_ = new int[list1_.Length];
				for (int i = 0; i < list2_.Length; i++)
				{
					// Each listed staff member gets an independent random value from Util.Random
					// with bound TYPE_TRAINING.
					list2_[i] = main.Util.Random(TYPE_TRAINING);
				}
				qlist1_ = new int[list1_.Length][];
				for (int i = 0; i < qlist1_.Length; i++)
				{
					// One {-1, 0} pair per staff member, in the same order as list1_.
					qlist1_[i] = new int[] { -1, 0 };
				}
				// Keeps the owner's career as it stands now, before the event selected below runs.
				value2_ = apdat_.owner_.career_;
				resEvents_ = new bririlin.unity.ui.ResourceManager[6];
				eventIds_ = new int[1];
				SetEvent(0);
			}

            // Soft-key labels are set only while this form is active.
            if (Active())
			{
				SetSoftLabel();
			}
			return true;
		}

		
		/// <summary>
		/// Lists the cars for the parking picker as indices into apdat_.garage_, and opens on the
		/// building's current car.
		/// </summary>
		private void TYPE_PARKING_SELECT_Init()
		{
			System.Collections.Generic.List<game.Car> vec = apdat_.GetParkingCarList(building_);
			//開発場所を出したら全部の車がしまえる
			if (building_.model_.id_ == 241)
			{
				vec.Clear();
				// For model 241 the building's own parking list is replaced by every garage car
				// whose state_ is not 1.
				for (int i = 0; i < apdat_.garage_.Count; i++)
				{
					game.Car car = apdat_.garage_[i];
					if (car.state_ !=  1)
					{
						vec.Add(car);
					}
				}
			}
			java.util.Vector carIndexes = new java.util.Vector();
			for (int i = 0; i < vec.Count; i++)
			{
				game.Car car = vec[i];
				// BeginEquip is called on every listed car before selection.
				car.BeginEquip();
				carIndexes.AddElement(new java.lang.JInteger(apdat_.garage_.IndexOf(car)));
				// page_ points at the building's current car. If that car is not in the list,
				// page_ keeps its previous value.
				if (building_.car_ ==  car)
				{
					page_ = carIndexes.Size() - 1;
				}
			}
			list1_ = apdat_.IntegerVectorToIntAry(carIndexes);
		}
		
		/// <summary>
		/// When the task is a gift, removes its id from the comma-separated list in save_.strs[2]
		/// and sets mode_ to 1. Nothing happens if data_ is already set.
		/// </summary>
		private void TYPE_RECEIVED_MARKET_Init()
		{
			if (data_ != null)
			{
				return;
			}
			if (applyTask_.IsGift())
			{
				if (apdat_.save_.strs[2].Length > 0)
				{
					System.Collections.Generic.List<string> areaList = new System.Collections.Generic.List<string>(apdat_.save_.strs[2].Split(','));
					string nextId = applyTask_.gift_.ToString();
					for (int i = 0; i < areaList.Count; i++)
					{
						// Only the first matching id is removed.
						if (areaList[i] ==  nextId)
						{
							mode_ = 1;	//ギフト受け取った
							areaList.RemoveAt(i);
							break;
						}
					}
					
					// Rebuilds the saved string from what is left. Example: "3,7,9" with gift 7
					// becomes "3,9"; with no match the same ids are written back.
					apdat_.save_.strs[2] = string.Empty;
					for (int i = 0; i < areaList.Count; i++)
					{
						if (i != 0)
						{
							apdat_.save_.strs[2] += ",";
						}
						apdat_.save_.strs[2] += areaList[i];
					}
				}
			}
		}

		/// <summary>
		/// Draws the window with its content offset by x_ and y_.
		/// </summary>
		public override void Draw(bririlin.unity.ui.Graphics g)
		{
			base.Draw(g);
			// While either the exchange-code state or the mail data reads -1, only the connection
			// indicator is drawn.
			if (Assets.MonkeyScript.MonkeyGameLog.DuihuanmaGet == -1)
			{
				system.form.ConnectForm.DrawConnect(g);
				return;
			}

            if (MailManager.MailsDataGet == -1)
            {
                system.form.ConnectForm.DrawConnect(g);
                return;
            }
            int px = x_;
            int py = y_;
            // The lottery and share types draw without the window frame. BeginWindow and EndWindow
            // stay paired through the outer finally.
            bool window_ = type_ != TYPE_LOTTERY && type_ != TYPE_SHARE;
			try
			{
                if (window_)
                {
                    view_.BeginWindow(g);
                }
				
                bririlin.unity.form.FormBase apf;
                apf = formMan_.GetForm(0);
                int num = apf.GetId();
                // Positions are left uncentred for a menu shown over form 2 or 3, and for the
                // lottery, 110 and share types.
                if ((( num == 2 ) ||( num == 3)) && IsMenu())
                {
                }
                else
                {
                    if (type_ == TYPE_LOTTERY || type_ == 110 || type_ == TYPE_SHARE)
                    {
                    }
                    else
                    {
                        if (type_ == TYPE_BUILD)
                        {
                            // Centres a 240 by 240 area. Example: a 320 by 480 game adds 40 to px
                            // and 120 to py.
                            px += (view_.GetGameWidth() - 240) / 2;
                            py += (view_.GetGameHeight() - 240) / 2;
                        }
                        else if (type_ == TYPE_LOGIN_NEWS)
                        {
                            px += (view_.GetGameWidth() - 240) / 2;
                            py += (view_.GetGameHeight() - 240) / 2;
                            if (data_ != null)
                            {
                                // With data_ set, login news is raised by TYPE_TRAINING minus half
                                // the height above 280, clamped by ClampMin at 0.
                                py -= main.AppData.ClampMin(TYPE_TRAINING - (view_.GetGameHeight() - 280) / 2, 0);
                            }
                        }
                        else
                        {
                            px += (view_.GetGameWidth() - 240) / 2;
                            py += (view_.GetGameHeight() - 240) / 2;
                        }
                    }
                }
                if (popupPanel_ != null)
                {
                    // Leaves 19 units of room for the popup panel drawn at the bottom.
                    py -= 19;
                }
                if (IsMenu() && ( !type_.Equals( 5 )))
                {
                    // shopPanel
                    apdat_.frmGame_.shopPanel_.Draw(g);

                    if ((type_.Equals( 2 )))
                    {
                        // The main menu (type 2) reveals its sprite with a clip whose width grows
                        // with frame_. Example: rect[4] = 90 gives widths 30, 60 and 90 for frames
                        // 1 to 3.
                        int[] rect = apdat_.resGame_.seb[2].GetSprite(0,0);
                        int w = (frame_ * rect[4]) / 3;
                        int h = rect[5] * 2;
                        if (w > 0 && h > 0)
                        {
                            bririlin.unity.ui.Image img = apdat_.resGame_.img[rect[1]];
                            int x = rect[6];
                            int y = GameForm.VIEW_Y + rect[7];
                            int cw = w;
                            int ch = h;
                            // The clip height is capped at VIEW_Y + VIEW_H - 20.
                            int vm = GameForm.VIEW_Y + GameForm.VIEW_H - 20;
                            if (ch > vm)
                            {
                                ch = vm;
                            }
                            bririlin.unity.ui.Seb.SetClip(x, y, cw, ch);
                            apdat_.resGame_.seb[2].Draw(g, (float)((float)(rect[6] - g.GetOriginX())), (float)((float)(GameForm.VIEW_Y + rect[7] - g.GetOriginY())), apdat_.resGame_.img, -1);
                            bririlin.unity.ui.Seb.ClearClip();
                        }
                    }

                    // Factory info and the game's popup panel are drawn only when this form is on
                    // top.
                    if (apdat_.IsTopForm(this))
                    {
                        //レベルアップは開いてないと思うので_factoryInfo表示
                        apdat_.frmGame_.DrawFactoryInfo(g, true);
                        //ステッチャーを最前面に
                        apdat_.frmGame_.popupPanel_.Draw(g);

                    }

                }
					
                // _draw works in window-relative coordinates, and the origin is popped even if it
                // throws.
                g.PushOrigin(px, py, false);
                try
                {
                    _draw(g);
                }
                finally
                {
                    g.PopOrigin();

                    // The popup panel is drawn after the origin is popped, so it uses screen
                    // coordinates, 3 units above the bottom. A touch area of height TYPE_TRAINING
                    // spans the full width at the bottom.
                    if (popupPanel_ != null && Active())
                    {
                        popupPanel_.SetBottom(view_.GetGameHeight()-3);
                        popupPanel_.Draw(g);
                        surface.GameView.AddTouch(g, 3, 0, view_.GetGameHeight() - TYPE_TRAINING, view_.GetGameWidth(), TYPE_TRAINING, 0, bririlin.unity.surface.TouchOption.Create(2).Keys(4194304));
                    }
                }
            }
            finally
            {
                if (window_)
                {
                    view_.EndWindow();
                }
            }
        }
	}
}
