/*
 * Draws two sub-form screens: a laboratory list of research items, and a sponsor contract page.
 * Each drawing method starts with DrawWindow, whose returned int array p positions everything
 * after it: p[9] and p[7] act as left and right x bounds, and p[6] and p[8] as top and bottom y
 * bounds. Both methods read the shared selection state (list1_, select_, scrollValue_, page_,
 * type_). They register touch rectangles through GameView.AddTouch so input can map back to rows
 * and buttons. They bump list2_ counters for entries flagged new_ each time those entries are
 * drawn.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.surface;

using game;
using data;
using java.lang;
using main;
using surface;




namespace form

{
	public partial class SubForm : MyFormBase, JRunnable
	{

		void TYPE_LABORATORY_Draw(Graphics g)
		{
			// The returned layout array p is used by every later coordinate in this method, so
			// DrawWindow must run first.
			int[] p = DrawWindow(g, 218, 186, LT("新しい技術を研究出来ます"), 8, 24, 21, 4);
			int usableSizeX = p[9] + 10;
			int actY = GetBoxHeaderY(p[6]);


			// Scroll bar over the whole list1_ with 4 visible rows; the 1 << 17 flag matches the
			// high bit in each row's touch id below.
			DrawScroll(g, p, list1_.Length, 4, 0, (1 << 17));
			int y = GetBoxHeaderY(p[6]);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT("ﾗﾝｸ"), 
				p[7] - 58 + (En() ? -10 : 0), 
				y, 
				4);

			Font fo = g.GetFont(null);
			int fois = fo.GetSize();
			g.DrawString(LT("研究ﾃﾞｰﾀ"), 
				p[7] - 5 + (En() ? 10 : 0), 
				y, 
				4);

			y = p[6] + 10;
			// Draws at most 4 rows starting at scrollValue_, stopping early when the list ends.
			// Each row is 18 px below the previous one.
			for (int l = scrollValue_; l < scrollValue_ + 4; l++) {
				if (l >= list1_.Length) {
					break;
				}

				g.SetColor((30 << 16) | (30 << 8) | 30);
				if (select_ == l) {
					g.SetColor(AppData.COLOR_SELECT_BG);
					// The highlight runs from just left of the row text (usableSizeX + 19) to p[7]
					// - 10 and is 14 px tall, leaving a 4 px gap to the next row.
					g.FillRect(
						usableSizeX + 20 - 1, 
						y - 1, 
						p[7] - 10 - (usableSizeX + 20) + 1, 
						14 - 0);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				}
				// The touch id packs the row index into the low bits under the 1 << 17 flag, so
				// row 3 registers as 131075.
				GameView.AddTouch(g, 
					11, 
					usableSizeX + 20 - 1, 
					y - 1, 
					p[7] - 10 - (usableSizeX + 20) + 1, 
					14 - 0, 
					(1 << 17) | l, 
					TouchOption.Create((1 << 4)));

				// A list1_ value of -1 is the car-improvement entry. Any other value is an index
				// into apdat_.itemData_.
				if (list1_[l] == -1) {
					apdat_.resCom_.DrawSeb(g, usableSizeX, y - 2, 8, 20);
					g.DrawString(LT("車種の改良をする"), usableSizeX + 20, y);
				} else {
					ItemData itd = apdat_.itemData_[list1_[l]];
					apdat_.resCom_.DrawSeb(g, usableSizeX, y - 2, 8, itd.GetIcon());

					int k = itd.GetRank();
					// A rank of -1 means the item has no rank badge.
					if (k != -1)
						apdat_.resCom_.DrawSeb(g, 
							p[7] - 70 + (En() ? -10 : 0), 
							y, 
							34, 
							k);
					g.DrawString(itd.name_, usableSizeX + 20, y);

					// Colour layer 139 when CheckPoint accepts the item's devPoint_, otherwise 63.
					int lay = 139;
					if (!apdat_.CheckPoint(itd.devPoint_))
						lay = 63;

					apdat_.DrawNumImage(g, lay, itd.devPoint_, p[7] - 10, y, 0, 4);
					// The list2_ counter for a new item grows once per frame the row is visible.
					if (itd.new_)
					{
						apdat_.resCom_.DrawSeb(g, usableSizeX - 6, y - 2, 16);
						list2_[itd.id_]++;
					}
				}

				// The selection cursor sprite is drawn last, so it sits on top of the row.
				if (select_ == l)
				{
					apdat_.resCom_.seb[1].Draw(g, 
						usableSizeX - 10, 
						y + 6, 
						apdat_.resCom_.img, 
						-1);
				}
				y += 18;
			}

			// 選んだものの説明
			y = p[8] - 32 - 6;
			// Grey divider 38 px above p[8], separating the list from the description of the
			// selected entry.
			g.SetColor(((((153) << 8) | 153) << 8) | 153);
			g.DrawLine(p[9] + 2, y, p[7] - 3, y, 1 - 0);
			y += 6;

			// Guards against select_ pointing past the end of list1_, for example when the list is
			// empty.
			if (select_ < list1_.Length)
			{
				// 改良
				if (list1_[select_] == -1)
				{
					int tuneCount = 0;
					int c = 0;
					// Sums the used improvement counts and adds GetTuneMax once per tuneCount_
					// slot, over cars that are non-null and tunePossible_. One car with tuneCount_
					// {1,2,0} and GetTuneMax 5 gives c = 3 and tuneCount = 15.
					for (int i = 0; i < apdat_.carData_.Length; i++)
					{
						if (apdat_.carData_[i] != null && apdat_.carData_[i].tunePossible_)
						{
							for (int j = 0; j < apdat_.carData_[i].tuneCount_.Length; j++)
							{
								c += apdat_.carData_[i].tuneCount_[j];
								tuneCount += apdat_.carData_[i].GetTuneMax();
							}
						}
					}


					g.PushFont(10);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("改良回数"), 
						p[9] + 10, y);

					g.SetColor((30 << 16) | (30 << 8) | 30);
					g.DrawString(LT("<0>/<1>回", c + "\t" + tuneCount), 
						p[9] + 10, y + 16);

					g.PopFont();
				}
				// 研究
				else
				{
					ItemData itd = apdat_.itemData_[list1_[select_]];

					// When the item's first script command has opcode 9, its second element is
					// unpacked as Parts and shown as a parts panel. Otherwise the plain
					// explanation text is laid out.
					if (itd.execsScript_.Length > 0 && itd.execsScript_[0][0] == 9)
					{
						game.Parts p2 = apdat_.UnpackElements(itd.execsScript_[0][1]).Get<game.Parts>();

						DrawPartsInfo(g, 
							p[9] + 5, 
							y, 
							p[10] - 10, 
							p2, 
							p2.GetData(), 
							true, 
							10);
					}
					else
					{
						g.PushFont(10);
						TextLayout.Draw(g, 
							itd.GetExplain(),
							(p[9] + 5), 
							y, 
							(p[7] - 5 - (p[9] + 5)), 
							26, 
							Graphics.GetColorOfRGB(30, 30, 30), 
							6,
							0);
						g.PopFont();
					}
				}
			}

			// footer

			y = GetBoxFooterY(p[8]);

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			// The footer hint follows the same -1 test as the description, so it prompts for a car
			// when the improvement entry is selected.
			if (select_ < list1_.Length && list1_[select_] == -1)
			{
				g.DrawString(LT("タッチで改良する車種を選びます"),
					120, y, 
					2);
			}
			else
			{
				g.DrawString(LT("タッチで研究を開始します"), 
					120, 
					y,
					2);
			}
		}

		void TYPE_SPONSOR_CONTRACT_Draw(Graphics g)
		{
			string limited = string.Empty;
			// type_ 27 is the sponsor contract screen and 28 the current-sponsor screen. Any other
			// value leaves the title empty.
			if (type_ == 27) 
				limited = LT("ｽﾎﾟﾝｻｰ契約");
			else if (type_ == 28)
				limited = LT("現在のｽﾎﾟﾝｻｰ");

			// page_ selects which sponsor in list1_ is shown; list1_.Length is passed as the page
			// count.
			int[] p = DrawWindow(g, 198, 190, limited, 8, 
				24, 21, 
				4, page_, list1_.Length, 0, 0);

			int usableSizeX = p[9] + 10;
			int y = GetBoxHeaderY(p[6]);

			data.SponsorData sd;
			int i;


			// ヘッダー ------------------------------------------------------

			// 丸ボタン
			DrawScroll(g, p, 2, 1, 0, -1);

			// ｱｲｺﾝ
			sd = apdat_.sponsorData_[list1_[page_]];
			// The sponsor is taken from list1_[page_], so page_ must be a valid index into list1_.
			apdat_.resCom_.DrawSeb(g, 
				p[9] + 4, y - 2, 8, sd.icon_);

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(data.SponsorData.BUSINESS_CATEGORY[sd.business_], 
				p[9] + 30, y);
			g.SetColor((30 << 16) | (30 << 8) | 30);
			g.DrawString(sd.name_,
				150, y, 
				2);

			if (sd.new_) {
				apdat_.resCom_.DrawSeb(g, p[9], p[6] - 1, 16);
			}

			int FColor = 0;

			int rightBaseX = p[6] + 10;

			g.PushFont(10);
			// Two scroll positions: 0 shows the reward icons, and any other value shows the
			// sponsor's explanation text.
			if (scrollValue_ == 0) {

				int ycurrent = p[6] + 14;


				int rewardX;
				int rewardY;
				int w;

				y = ycurrent + 10;
				int sizeX;

				rewardY = y + 16;

				rewardX = p[9] + 10;
				sizeX = p[7] - 10 - rewardX;

				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				apdat_.resGame_.DrawSebAnchor(g, 
					(120), 
					ycurrent - 7, 
					SubForm.TYPE_MATCHRACE_ENTRY, 
					0, 
					2);
				g.PopMatrix();

				// 特典アイテム

				for (i = 0; i < sd.rewards_.Length; i++) {
					// Centres the rewards on the reward area, spaced TYPE_TUNE_MACHINE apart. With
					// 3 rewards and spacing S, the offsets from the centre are -S, 0 and +S.
					FColor = (rewardX + sizeX / 2) - (((sd.rewards_.Length - 1) * SubForm.TYPE_TUNE_MACHINE) / 2) + (i * SubForm.TYPE_TUNE_MACHINE);
					w = rewardY + 19;

					int id = sd.rewards_[i][0];
					int count = sd.rewards_[i][1];
					data.ItemData itd = apdat_.itemData_[id];

					g.PushMatrix(Matrix.ScaleTemporary(1.5f, 1.5f, 0, 0));
					apdat_.DrawIcon(g, 
					                FColor - 12,
					                rewardY - 5, 
					                itd, 
					                false, 
					                false);
					g.PopMatrix();

					// The first rewardsGet_ rewards count as already obtained and show a mark
					// instead of their count.
					if (i < sd.rewardsGet_)
					{
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
						apdat_.resGame_.DrawSebAnchor(g, 
							FColor, 
							w - 2, 
							SubForm.TYPE_DUMMY3, 
							0, 
							2);
						g.PopMatrix();
					}
					else
					{
						apdat_.DrawNumImage(g, 
							24, 
							count,  
							FColor,  
							w - 0, 
							0, 
							2);
					}
				}
			}
			else
			{
				g.PushFont(12);
				TextLayout.Draw(g, 
					sd.explain_, 
					p[9] + 5,
					p[6] + 27, 
					(p[7] - p[9] - 10), 
					36, 
					Graphics.GetColorOfRGB(30, 30, 30), 
					6,
					0);
				g.PopFont();
			}

			y = p[8] - 4 - SubForm.TYPE_GROUPINFO;

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawText(LT("ｽﾎﾟﾝｻｰ料"), usableSizeX, 
				y, 
				45, 
				0);
			// Value column for fee and benefit, a fixed distance right of the labels.
			int x = p[9] + 10 + SubForm.TYPE_TRAINING + 10;

			g.SetColor((30 << 16) | (30 << 8) | 30);
			g.DrawText(YEN(sd.GetBasePay()), 
				x, 
				y, 
				(p[7] - x), 
				0);

			y += 14;

			// 契約特典
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT("契約特典"), usableSizeX, y);

			string s = sd.GetBenefitExplain();
			if (s != null) {
				g.SetColor((30 << 16) | (30 << 8) | 30);
				g.DrawText(sd.GetBenefitExplain(), 
					x, 
					y, 
					(p[7] - x), 
					0);
			}

			y += 14;

			//活動評価
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT("活動評価"), usableSizeX, y);

			g.SetColor((30 << 16) | (30 << 8) | 30);
			g.DrawString(JString.ValueOf(sd.satisfaction_), 
				p[7] - 10, 
				y, 
				4);
			// FColor is reused here as the gauge's left x, so the gauge spans to 30 px short of
			// the satisfaction number.
			FColor = x;
			apdat_.DrawSebGauge(g, 
				FColor,
				y, 
				(p[7] - 10 - 30 - FColor),  
				66,
				sd.satisfaction_, 
				sd.GetSatisfactionMax(), 
				4, 
				3);


			// フッターレンジ
			// 契約・解約ボタン
			g.PopFont();

			// ボタン
			y = GetBoxFooterY(p[8]);
			// When the current sponsor has cancelLock_ set, the button is replaced by a note
			// naming the next weekday listed in SponsorData.SPONSOR_DAY.
			if (type_ == 27 && building_.GetSponsor() != null && building_.GetSponsor().cancelLock_)
			{
				int[] wdwp = apdat_.GetCalendar(null, false);
				int dw = -1;
				while (dw==-1)
				{
					// Steps forward one weekday before testing, so today is never chosen.
					// SPONSOR_DAY values are compared 1-based, so an entry of 1 matches weekday
					// index 0. The loop ends only if SPONSOR_DAY holds a value from 1 to 7.
					wdwp[3] = (wdwp[3] + 1) % 7;
					for (i = 0; i < SponsorData.SPONSOR_DAY.Length; i++)
					{
						if (SponsorData.SPONSOR_DAY[i] - 1 == wdwp[3])
						{
							dw = wdwp[3];
							break;
						}
					}
				}
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LT("次回 <0>曜日まで変更不可能", LT(AppData.WEEKS[dw]).Trim()), 
					120, 
					y, 
					2);
			}
			else if (type_ == 27) {
				int[] windowPosition;
				// Shows an apply button unless the displayed sponsor is already the building's
				// sponsor, in which case a red cancel button is shown instead.
				if (building_.GetSponsor() != sd) {
					g.SetColor((30 << 16) | (30 << 8) | 30);
					windowPosition = DrawCommand(g, 
						LT("契約を申請する"), 
						SubForm.TYPE_PARTS_INFO, 
						y, 
						2, 
						true, 
						10, 
						true);
				} else {
					g.SetColor(255,0,0);
					windowPosition = DrawCommand(g, 
						LT("契約を解除する"), 
						SubForm.TYPE_PARTS_INFO, 
						y, 
						2, 
						true, 
						10, 
						true,
						Graphics.GetColorOfRGB(255, 0, 0));
				}
				// Touch id 2 is registered for whichever command was drawn, so the handler must
				// tell apply from cancel by the sponsor state.
				GameView.AddTouch(g, 
					2, 
					windowPosition[0], 
					windowPosition[1], 
					windowPosition[2], 
					windowPosition[3]
				);
			}
			else
			{
				// The current-sponsor screen (type 28) only offers cancellation.
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				int[] wdwp = DrawCommand(g, 
					LT("契約を解除する"), 
					SubForm.TYPE_PARTS_INFO, 
					y, 
					2, 
					true, 
					10, 
					true);
				GameView.AddTouch(g, 
					2, 
					wdwp[0], 
					wdwp[1], 
					wdwp[2], 
					wdwp[3]
				);
			}

			// ｷｬﾗｸﾀｰ
			apdat_.DrawResident(g, 
				(p[9] + 3), 
				(p[2] - 3), 
				2, 
				loopCounter_ % apdat_.resResident_.seb[2].GetMaxFrame(), 
				apdat_.characters_[sd.character_]);

			// リストを追加
			if (list2_ != null) {
				// list2_ may be null here, unlike in the laboratory method, which indexes it
				// without a check.
				list2_[sd.id_]++;
			}
		}
	}
}
