/*
 * Draws the contents of several dialog states: a paged notes window, an item-get window, an orb
 * bonus editor, an orb reward animation, a license card, and technology and building upgrade
 * confirmations. Most methods first call DrawWindow and then position everything from the int
 * array it returns. They read form fields such as page_, frame_, loopCounter_, scrollValue_,
 * list1_, ary1_ and qlist1_, which are filled elsewhere. frame_ times one-off easing and delays,
 * while loopCounter_ drives repeating blinks. Touch areas are registered through GameView.AddTouch
 * while drawing, so hit regions match what was drawn in the same frame.
 */
namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		private void TYPE_MARKET_NOTES_Draw(bririlin.unity.ui.Graphics g) { // 購入の注意書き
			int n = 3;
			// The title shows a 1-based page counter, e.g. page_ 0 with three entries in
			// marketNotes_ gives "1/3".
			DrawWindow(g, TYPE_CAREER_CHANGE, TYPE_CAREER_CHANGE, system.BririlinText.LT("購入の注意点") + " " + (page_ + 1) + "/" + marketNotes_.Length, 7, 25, 9, n);
			apdat_.DrawBox(g, TYPE_TUNE_MACHINE, TYPE_SALE_CAR, 203, 202);
			// textLay_ is only drawn here, so it must already hold the layout for the current
			// page.
			textLay_.Draw(g, 48, 70);
		}
		private void TYPE_BOX_OPEN_Draw(bririlin.unity.ui.Graphics g) { // 箱のオープン
			// frame_ and ary1_ are passed straight through, so the item window animates and lists
			// whatever ary1_ holds.
			DrawGetItemWindow(g, 0, 0, 240, 240, frame_, ary1_, false);
		}
		private void TYPE_FRIENDAUB_EDIT_Draw(bririlin.unity.ui.Graphics g) { // オーブ編集
			// The returned array is used for coordinates below: t[9] is the left inner x, t[7] the
			// right edge, t[6] the content top and t[8] the footer base.
			int[] t = DrawWindow(g, 223, 209, LT("オーブの使用"), 8, 25, 8, 4);

			int textX = t[9] + 10;
			int textY = GetBoxHeaderY(t[6]);

			int n = t[9];
			for(int i = 0; i < apdat_.aubItemData_.Length; i++){
				// The stock for orb type i is read from save_.ints starting at index 101, e.g. the
				// third type reads index 103.
				int itemValue = apdat_.save_.ints[101 + i];
				// Counts below 10 are drawn under blend mode 3, and the matching PopBlendMode
				// below uses the same condition.
				bool isNotEnoughItem = itemValue < 10;
				
				if(isNotEnoughItem) g.PushBlendMode(3, 0);

				apdat_.DrawAubPoint(g, n, textY - 5, i, itemValue, 0);

				if(isNotEnoughItem) g.PopBlendMode();

				// Counters sit 25 px apart, so n ends just past the last one and the prompt text
				// starts there, e.g. three types put it at t[9] + 75.
				n += 25;
			}
			
			g.SetColor(60, 100, 200);
			// The prompt width t[7] - n fills whatever space the counters leave.
			g.DrawText(LT("穴をタッチ!!"), n, textY, t[7] - n, 2);
			
			// The scroll bar covers all of list1_, with two rows visible at a time.
			DrawScroll(g, t, list1_.Length, 2, 0, 131072);
			
			// drawクエスト穴表示ー
			textY = t[6] + 10;
			int b3 = textY;
			int boxHeight = 64;
			int c7 = boxHeight + 11;
			// The holes per row come from the first bonus entry and apply to every row, e.g.
			// levelMax_ 8 gives 4 per row, so hole 5 lands in row 1, column 1.
			int itemSquareCount = apdat_.aubBonusData_[0].levelMax_ / 2;
			int min = int.MaxValue;
			int max = int.MaxValue;
			// Only two bonus rows from scrollValue_ are drawn, and the loop stops early at the end
			// of list1_.
			int dataMax = scrollValue_ + 2;

			// 穴が開いてるか開いてないか等の是非を表示
			for(int i = scrollValue_; i < dataMax; i++){
				if(i >= list1_.Length) break;
				// クエスト用の箱
				int x = textX - 4;
				int y = textY - 4;
				int w = t[7] - 10 + 4 - x;
				int h = textY + boxHeight + 4 - y;
				// list1_ holds indexes into aubBonusData_ in display order.
				data.AubBonusData bonus = apdat_.aubBonusData_[list1_[i]];
				g.SetColor(128, 128, 128);
				g.DrawRect2(x, y, w, h);

				g.SetColor(64, 64, 64);
				g.DrawRect2(x + 1, y + 1, w - 1, h - 1);
				
				g.SetColor(0, 73, 134);
				g.FillRect(x + 1, y + 1, w - 2, h - 2);
				
				g.SetColor(202, 243, 103);
				g.FillRect(x + 1, y + 1, w - 2, 17);
				
				g.SetColor(202, 243, 103, 128);
				g.FillRect(x + 1, y + 1 + 17, w - 2, 1);
				
				int ny = textY;
				apdat_.resCom_.DrawSeb(g, textX, ny - 1, 8, bonus.icon_);
				float bonusValue = bonus.GetValue();
				g.SetColor(30, 30, 30);
				// The percentage shows the integer part and one truncated decimal, e.g. 12.37 is
				// printed as "12.3%".
				g.DrawString("<co=60,100,200>" + bonus.name_ + "</co> + " + (int)bonusValue + "." + (int)(bonusValue * 10) % 10 + "%", textX + 18, ny);
				ny += 16;
				g.BeginGLRender(true);
				
				for(int j = 0; j < bonus.levelMax_; j++){
					// Holes are spaced 23 px across and 24 px down, wrapping after itemSquareCount
					// holes.
					int aubX = textX + 1 + j % itemSquareCount * 23;
					int aubY = ny + 3 + j / itemSquareCount * 24;

					// The second half of each row is pushed 2 px right, e.g. with 4 per row
					// columns 2 and 3 move.
					if(j % itemSquareCount >= itemSquareCount / 2) aubX += 2;

					// An empty hole is drawn under blend mode 3 using frame aubs_[j] + 3 instead
					// of aubs_[j].
					if(!bonus.setup_[j]) g.PushBlendMode(3, 0);

					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f));

					if(bonus.setup_[j])
						apdat_.resCom_.DrawSeb(g, aubX, aubY, TYPE_PARKING_SELECT, bonus.aubs_[j]);
					else
						apdat_.resCom_.DrawSeb(g, aubX, aubY, TYPE_PARKING_SELECT, bonus.aubs_[j] + 3);

					g.PopMatrix();

					// The first row's hit area reaches 12 px upward and the second row's 12 px
					// downward, while each keeps only 2 px toward the other row.
					var topSpace = j / itemSquareCount == 0 ? 12 : 2;
					var bottomSpace = j / itemSquareCount == 0 ? 2 : 12;

					// The touch id ORs 0x1d0000 with the row index i and hole index j, each packed
					// as a byte, so the handler can tell which bonus and which hole was touched.
					surface.GameView.AddTouch(g, 3, aubX, aubY, 22, 20,
						0x1d0000 | bririlin.unity.util.BitUtil.Join((byte)i, (byte)j),
						bririlin.unity.surface.TouchOption.Create().Margin(1, 1, topSpace, bottomSpace)
					);

					// This pop pairs with the push above, since setup_[j] is tested the same way
					// both times.
					if(!bonus.setup_[j]) g.PopBlendMode(); // 穴だけ空いてたら
				}
				g.EndGLRender(false);
				textY += c7;
			}

			// A second pass draws the ary1_ overlays on top of the holes and restarts from b3 so
			// rows line up with the first pass.
			textY = b3;
			
			for(int i = scrollValue_; i < dataMax; i++){
				if(i >= list1_.Length) break;
				
				data.AubBonusData bonus = apdat_.aubBonusData_[list1_[i]];
				
				for(int j = 0; j < ary1_.Size(); j++){
					// Each ary1_ entry is an int array: [0] is a bonus id_, [1] is a hole index,
					// and [2] and [3] are the sprite group and frame to draw there.
					int[] data4 = (int [])ary1_.ElementAt(j);
					if(data4[0] != bonus.id_) continue;
					int aubX = textX + 1 + data4[1] % itemSquareCount * 23;
					// The extra 16 matches the ny += 16 header offset that the first pass applies
					// before drawing holes.
					int aubY = textY + 3 + data4[1] / itemSquareCount * 24 + 16;

					if(data4[1] % itemSquareCount >= itemSquareCount / 2) aubX += 2;

					// The TYPE_HEAD_SELECT group is placed 4 px higher and half a pixel left
					// compared with other groups.
					if(data4[2] == TYPE_HEAD_SELECT){
						apdat_.resCom_.DrawSeb(g, aubX + 11 - 0.5f, aubY + 10 - 1, data4[2], data4[3]);
					}
					else{
						apdat_.resCom_.DrawSeb(g, aubX + 11, aubY + 10 + 3, data4[2], data4[3]);
					}
				}
				textY += c7;
			}
			textY = GetBoxFooterY(t[8]);
		}
		private void TYPE_FRIENDAUB_GET_Draw(bririlin.unity.ui.Graphics g) { // オーブ獲得
			int[] t = DrawWindow(g, 203, TYPE_COMPENSATION, LT("オーブの獲得"), 8, 8, 8, 4);
			// page_ selects the event whose resource image heads the window.
			int id = eventIds_[page_];
			resEvents_[id].DrawSeb(g, t[9] + 4, t[6] + 4, 0);
			int ny = t[6] + 4 + TYPE_COMPOSE_CAR_SELECT;
			int frm;
			// なかま
			g.PushClip(t[9] + 1, t[6], t[10] - 2, t[11]);
			system.friend.MyFriend myFriend = system.friend.MyFriend.GetInstance();
			game.friend.GameFriendManager friendMng = game.friend.GameFriendManager.GetInstance();
			// At most 15 friends are drawn, alternating left and right of x 120 and moving out 15
			// px per pair: i 0 at 102, 1 at 138, 2 at 87, 3 at 153.
			for(int i = 0; i < myFriend.friendList_.Size() && i < 15; i++){
				system.friend.ui.Friend friend2 = (system.friend.ui.Friend)myFriend.friendList_.ElementAt(i);
				// friendId_ is parsed with int.Parse, which throws if the id is not numeric.
				game.friend.GameFriend gFriend = friendMng.Get(int.Parse(friend2.friendId_.Get()));
				// Friends animate from frame_ - 6 while the player's owner uses frame_ + 6, so
				// friends run 12 frames behind.
				frm = main.AppData.ClampMin(frame_ + 6 - 12, 0);
				int x = 120;
				if(i % 2 == 0){
					x -= 18 + 15 * (i / 2);
				}
				else{
					x += 18 + 15 * (i / 2);
				}
				apdat_.DrawOwner(g, x, ny - 8, 28, apdat_.GetBodyFrame(28, frm), gFriend.owner_);
			}
			g.PopClip();
			frm = main.AppData.ClampMin(frame_ + 6, 0);
			apdat_.DrawOwner(g, 120, ny, 28, apdat_.GetBodyFrame(28, frm), apdat_.owner_);
			
			for(int i = 0; i < qlist1_.Length; i++){
				frm = frame_ - 6;
				// Orbs ease out from the center to slots 30 px apart around 120, e.g. three orbs
				// end at 90, 120 and 150, and two at 105 and 135.
				float x = 120 + bririlin.unity.graph.Graph.Easing(0, -30 * (qlist1_.Length - 1) / 2 + i * 30, 10, frm, TYPE_COMPOSE_EXECUTE);
				float y = t[6] + 25 + bririlin.unity.graph.Graph.Easing(25, 0, 10, frm, TYPE_COMPOSE_EXECUTE);
				// Easing is evaluated before this check, but orbs are not drawn until frame_
				// reaches 6.
				if(frm < 0) continue;
				// qlist1_[i] holds the orb index and a count, and the count is multiplied by 10
				// for display.
				apdat_.DrawAubPoint(g, x, y, qlist1_[i][0], qlist1_[i][1] * 10, 34);
				frm -= 10;
				// A burst effect starts 10 frames after its orb appears and is drawn only while
				// within that sprite's frame count.
				if(frm >= 0 && frm < apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame()){
					apdat_.resCom_.DrawSebAnchor(g, x, y, TYPE_HEAD_SELECT, frm, 34);
				}
			}
			ny = t[6] + TYPE_GIFT;
			int th = TYPE_TALENT_MENU;
			frm = main.AppData.ClampMin(frame_ - 15, 0);
			// After 15 frames, the clip height grows 3 px per frame up to th + 20, revealing the
			// message from the top down.
			g.SetClip(t[9], ny - 10, t[10], main.AppData.ClampMax((int)frm * 3, th + 20));
			string str;
			// value1_ replaces the <0> placeholder, and drawing is skipped if LT returns null.
			if((str = LT("オーブを<co=60,100,200><0>個</co>\n獲得しました!!", "" + value1_)) != null){
				bririlin.unity.ui.TextLayout.Draw(g, str, t[9] + 5, ny, t[10] - 10, th, bririlin.unity.ui.Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
			}
			g.ClearClip();
			// switch1_ controls whether the close button and its touch id 2 are shown.
			if(switch1_){
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, t[7] - 5, t[2] - 5, apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
		}
		private void TYPE_LICENSE_ACQUIRE_Draw(bririlin.unity.ui.Graphics g) { // License acquisition
			int[] t = DrawWindow(g, 212, TYPE_CHINDON, LT("ライセンスの確認"), 8, 8, 8, 4);
			int length = apdat_.resSociety_.seb[0].GetBoundingRect()[2];
			int width = apdat_.resSociety_.seb[0].GetBoundingRect()[3];
			int x = 120 - length / 2;
			int y = t[6] + 7;
			g.SetColor(153, 153, 153);
			g.FillRect(x - 1, y - 1, length + 2, width + 2);
			
			// license_.Check(2L) selects one of two card layouts, which draw the same kinds of
			// elements with different offsets and frames.
			if(license_.Check(2L)){
				apdat_.resSociety_.DrawSeb(g, x, y, 0, 0);
				for(int i = 0; i < 3; i++){
					// Each of the three sprites toggles every 4 ticks of loopCounter_, staggered
					// by one tick per index.
					apdat_.resSociety_.DrawSeb(g, x + TYPE_SHOP_SELECT + 20 * i, y + TYPE_LOTTERY, 6, i * 2 + (loopCounter_ + i) / 4 % 2);
				}
				apdat_.resSociety_.DrawSeb(g, x + TYPE_MATCHRACE_RESULT, y + TYPE_DUMMY3, 2, 0);
				apdat_.DrawResident(g, x + 105, y + TYPE_MEC_TRAINING_SELECT, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), license_.charaPresident_); // 人
				apdat_.resSociety_.DrawSeb(g, x + TYPE_GRANDPRIX_LIST, y + TYPE_SKILL_INFO, 6, 12 + (loopCounter_ + 4) / 11 % 2);
				apdat_.resGame_.DrawSeb(g, x + TYPE_DEVCAR_GROUP, y + TYPE_MEC_TRAINING_MEMBER, TYPE_LOGIN_NEWS, loopCounter_ / 4 % 2);
				int nx = x + TYPE_LEVELUP_MACHINE_PARTS;
				int ny = y + TYPE_MEC_TRAINING_MEMBER;
				// After a 5-frame delay, frm2 alternates between 0 and 1 every 11 frames, and the
				// icon offset follows it: (3, -8) or (4, -16).
				int frm2 = main.AppData.ClampMin(frame_ - 5, 0) / 11 % 2;
				apdat_.DrawOwner(g, nx, ny, 28, frm2, apdat_.owner_);
				if(frm2 == 0){
					nx += 3;
					ny -= 8;
				}
				else{
					nx += 4;
					ny -= 16;
				}
				apdat_.resCom_.DrawSebAnchor(g, nx, ny, TYPE_BUILD_UPGRADE, license_.icon_, 64);
			}
			else{
				apdat_.resSociety_.DrawSeb(g, x, y, 1, 0);
				for(int i = 0; i < 3; i++){
					apdat_.resSociety_.DrawSeb(g, x + TYPE_PAWN_SHOP + 20 * i, y + TYPE_DESIGNER_SELECT, 6, 6 + i * 2 + (loopCounter_ + i) / 4 % 2);
				}
				apdat_.resSociety_.DrawSeb(g, x + TYPE_LOGIN_BONUS, y + TYPE_DUMMY3, 3, 0);
				apdat_.DrawResident(g, x + 102, y + TYPE_MEC_TRAINING_MEMBER, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[license_.charaPresident_]); // 人
				apdat_.resSociety_.DrawSeb(g, x + TYPE_LICENSE, y + TYPE_SKILL_INFO, 6, 14 + (loopCounter_ + 4) / 11 % 2);
				apdat_.resGame_.DrawSeb(g, x + 50, y + TYPE_MEC_TRAINING_SELECT, TYPE_LOGIN_NEWS, loopCounter_ / 4 % 2);
				int nx = x + TYPE_TUNEUPD_PARTS;
				int ny = y + TYPE_MEC_TRAINING_MEMBER;
				int frm2 = main.AppData.ClampMin(frame_ - 5, 0) / 11 % 2;
				apdat_.DrawOwner(g, nx, ny, 28, frm2, apdat_.owner_);
				if(frm2 == 0){
					nx += 3;
					ny -= 8;
				}
				else{
					nx += 4;
					ny -= 16;
				}
				apdat_.resCom_.DrawSebAnchor(g, nx, ny, TYPE_BUILD_UPGRADE, license_.icon_, 64);
			}
			DrawConffetti(g, x, y, length, width);
			int frm = frame_ - 5;
			if(frm >= 0){
				// From frame_ 5, a white blend fades from 255 to 0 over 5 frames while the title
				// scale eases from 0.6 to 0.5 over 2 frames.
				int ap = bririlin.unity.graph.Graph.Easing(255, 0, 5, frm, -80);
				if(ap != 0) g.PushBlendMode(1, 255, 255, 255, ap);
				float scale = bririlin.unity.graph.Graph.Easing(0.6f, 0.5f, 2, frm, 80);
				g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(scale, scale, 0));
				apdat_.resSociety_.DrawSebAnchor(g, 120, y + 17, 4, license_.id_, 34);
				apdat_.resSociety_.DrawSebAnchor(g, 120, y + 32 + 17, 5, license_.id_, 34);
				g.PopMatrix();
				if(ap != 0) g.PopBlendMode();
			}
			// The close button and touch id 2 appear from frame_ 10 onward.
			if(frame_ >= 10){
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, t[1] - 16, t[2] - 5, apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
		}
		private void TYPE_TECH_UPGRADE_Draw(bririlin.unity.ui.Graphics g) { // アップグレード時の確認
			// Item 200 is the material whose stock is compared with GetLevelUpCost below.
			data.ItemData itemData = apdat_.itemData_[200];
			
			int[] t = DrawWindow(g, 218, 188, LT("進化内容の確認"), 8, 24, 32, 4, page_, list1_.Length, 0, 0);
			if(ary1_.Size() > 0) DrawScroll(g, t, ary1_.Size(), 3, 0, 131072);

			int textX = t[9] + 10;
			int textY = GetBoxHeaderY(t[6]);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("<0>のﾃｸﾉﾛｼﾞｰ", technology_.name_), 120, textY, 2);
			
			int xx = t[6] + 14;
			int ny = xx;
			int iy = ny + 21;
			
			int x = t[9] + 25;
			g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(2f, 2f, 0));
			apdat_.DrawIcon(g, x, ny - 2, technology_);
			g.PopMatrix();
			
			int ix = x + TYPE_UPGRADE_FINISH; x = ix + TYPE_RESEARCH_GROUP;
			apdat_.resCom_.DrawSeb(g, ix, ny + 1, 50, 0);
			apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, technology_.level_, x - 8, ny + 1, 0, 4);
			apdat_.resCom_.DrawSeb(g, x - 2.5f + loopCounter_ / 5 % 2, ny + 6, 5, 5);
			apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, technology_.level_ + 1, x + 8, ny + 1, 0);
			apdat_.DrawIcon(g, ix - 1, iy - 2, itemData, false, false);
			g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(1.14f, 1.14f, 0));
			// k picks a different sprite group depending on whether the stock covers the level-up
			// cost, and the same group is used for the cost and stock numbers.
			int k = itemData.GetStock() >= technology_.GetLevelUpCost() ? TYPE_PAWN_SHOP : TYPE_FRIEND_INVITE;
			apdat_.resCom_.DrawSebAnchor(g, x, iy + 1, k, 10, 2);
			apdat_.DrawNumImage(g, k, technology_.GetLevelUpCost(), x - 8, iy + 1, 0, 4);
			apdat_.DrawNumImage(g, k, itemData.GetStock(), x + 8, iy + 1, 0);
			g.PopMatrix();
			xx += TYPE_MACINE_MENU;
			// ary1_ entries are object arrays {int flag, DataPack, string}. Three rows from
			// scrollValue_ are drawn 19 px apart, and the first separator uses the ruled-line
			// color.
			if(ary1_.Size() > 0){
				g.PushFont(10);
				for(int i = 0; i < 3; i++){
					if(i == 0) g.SetColor(main.AppData.COLOR_RULED_LINE);
					else g.SetColor(200, 200, 200);
					g.DrawLine(t[9] + 2, xx, t[7] - 2, xx, 1);
					int idx5 = scrollValue_ + i;
					if(idx5 < ary1_.Size()){
						object[] array = (object[])ary1_.ElementAt(idx5);
						game.DataPack data6 = (game.DataPack)array[1];
						// Packs of type 14 show the skill icon looked up through
						// BodyStyleData.masterly_ instead of the pack's own icon.
						if(data6.type_ == 14) apdat_.DrawIcon(g, t[9] + 10 + 0, xx + 5 + -2, apdat_.skillData_[data6.Get<data.BodyStyleData>().masterly_]);
						else apdat_.DrawIcon(g, t[9] + 10 + 0, xx + 5 + -3, data6, 0);
						// An extra marker is drawn over the icon when the entry's flag equals 1.
						if((int)array[0] == 1) apdat_.resCom_.DrawSebAnchor(g, t[9] + 10 + 19, xx + 5 + -3 + 16, TYPE_RACE_READY_RETRY, 0, TYPE_DEVELOPED_PARTS);
						string str2 = (string)array[2];
						g.SetColor(30, 30, 30);
						g.DrawText(str2, t[9] + 10 + 20, xx + 5, 168, 0);
					}
					xx += 19;
				}
				g.PopFont();
			}
			textY = GetBoxFooterY(t[8]);
			int n = 1;
			// DrawButton receives 3 instead of 1 when there is no building_ or the stock is short
			// of the cost, but the touch below is registered either way.
			if(building_ == null || itemData.GetStock() < technology_.GetLevelUpCost()) n = 3;
			int[] buttonRect = DrawButton(g, delegate(bririlin.unity.ui.Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
				btnG.PushFont(9);
				string str3 = LT("スタート");
				btnG.SetColor(255, 255, 255);
				btnG.DrawStringBold(str3, btnX + btnW / 2, btnY + 8, bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 2);
				btnG.PopFont();
			}, TYPE_PARTS_INFO, textY, apdat_.resGame_.seb[TYPE_ENTRY_RACE], n, TYPE_TUNEUPD_MACHINE, view_.CheckTouch(3, 131072), 2);
			surface.GameView.AddTouch(g, 2, buttonRect[0], buttonRect[1], buttonRect[2], buttonRect[3], 1310720);
		}
		private void TYPE_BUILD_UPGRADE_Draw(bririlin.unity.ui.Graphics g) {
			int num = 189;
			// The window is shorter when ary1_ has no rows to list.
			if(ary1_.Size() <= 0) num -= TYPE_MEMBER;
			int[] array = DrawWindow(g, 218, num, LT("アップグレードしますか？"), 8, 8, 32, 4);
			// building_ is dereferenced without a null check here, unlike in
			// TYPE_TECH_UPGRADE_Draw.
			data.ChipModel model = building_.model_;
			if(ary1_.Size() > 0) DrawScroll(g, array, ary1_.Size(), 3, 0, 131072);
			int num2 = array[9] + 10;
			int num3 = GetBoxHeaderY(array[6]);
			int num4 = array[9] + 2;
			int num5 = array[6] + 2;
			int num6 = TYPE_COMPOSE_EXECUTE;
			int num7 = TYPE_LEVELUP_MACHINE_PARTS;
			int num8 = (num5 + num7) - 29 - 8;
			// Models covering at least 4 tiles, e.g. 2 by 2, are drawn 10 px lower.
			if(model.sizeHeight_ * model.sizeWidth_ >= 4) num8 += 10;
			// The model preview is clipped to a num6 by num7 box in the top-left corner of the
			// content area.
			g.SetClip(num4, num5, num6, num7);
			apdat_.DrawChipModel(g, building_, num4 + num6 / 2, num8, true);
			g.ClearClip();
			int num9 = num4 + num6 + 10;
			int num10 = num9;
			int num11 = array[6] + 8;
			int num12 = num10 + 50;
			int num13 = num12 + 5 + 5;
			int num14 = num13 + 8 + 5;
			g.PushFont(10);
			g.SetColor(60, 100, 200);
			g.DrawString(building_.GetName(), num10, num11 + 1);
			num11 += 16;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("ﾚﾍﾞﾙ"), num10, num11 + 1);
			apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, building_.level_, num12, num11 + 1, 0, 4);
			apdat_.resCom_.DrawSeb(g, num13 + loopCounter_ / 5 % 2, num11 + 5, 5, 5);
			apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, building_.level_ + 1, num14, num11 + 1, 0);
			num10 = num9;
			num11 += 16;
			// The effect row shows either the effOmit_ value before and after the upgrade or, when
			// flag 1048576 is set, the environment text. Row spacing advances below even when
			// neither applies.
			if(model.effOmit_ != null && model.effOmit_.Length > 0) {
				g.SetColor(60, 100, 200);
				g.DrawText(model.effOmit_, num10, num11 + 1, 20, 0);
				string text = model.effUnit_;
				// A crop item's unit takes the place of the model's effUnit_.
				if(model.GetCropItem() != null) text = model.GetCropItem().unit_;
				g.SetColor(30, 30, 30);
				g.DrawText("" + main.AppData.ChangeMeasurementSystem(building_.GetValue(false, building_.level_), text), num12 - 28, num11 + 1, 28, 4);
				apdat_.resCom_.DrawSeb(g, num13 + loopCounter_ / 5 % 2, num11 + 5, 5, 5);
				g.DrawText("" + main.AppData.ChangeMeasurementSystem(building_.GetValue(false, building_.level_ + 1), text), num14, num11 + 1, 28, 0);
			}
			else if(model.Check(1048576L)) {
				g.SetColor(60, 100, 200);
				g.DrawString(LT("環境"), num10, num11 + 1);
				g.SetColor(30, 30, 30);
				g.DrawString(model.GetFacilEnvironment(building_.level_), num12, num11 + 1, 4);
				apdat_.resCom_.DrawSeb(g, num13 + loopCounter_ / 5 % 2, num11 + 5, 5, 5);
				g.DrawString(model.GetFacilEnvironment(building_.level_ + 1), num14, num11 + 1);
			}
			num10 = num9;
			num11 += 16;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("費用"), num10, num11 + 1);
			g.SetColor(30, 30, 30);
			// The cost turns red when CheckMoney reports the upgrade cost cannot be paid.
			if(!apdat_.CheckMoney(building_.GetUpgradeCost(-1))) g.SetColor(255, 0, 0);
			g.DrawString(YEN(building_.GetUpgradeCost(-1)), num13, num11 + 1, 2);
			g.PopFont();
			if(ary1_.Size() > 0) {
				g.PushFont(10);
				// The list starts directly below the preview box, at num5 + num7.
				num11 = num5 + num7;
				for(int i = 0; i < 3; i++) {
					if(i == 0) g.SetColor(main.AppData.COLOR_RULED_LINE);
					else g.SetColor(200, 200, 200);
					g.DrawLine(array[9] + 2, num11, array[7] - 2, num11, 1);
					int num15 = scrollValue_ + i;
					if(num15 < ary1_.Size()) {
						object[] array2 = (object[])ary1_.ElementAt(num15);
						game.DataPack dataPack = (game.DataPack)array2[1];
						apdat_.DrawIcon(g, array[9] + 10 + 0, num11 + 5 + -3, dataPack, 0);
						string text = (string)array2[2];
						g.SetColor(30, 30, 30);
						g.DrawString(text, array[9] + 10 + 20, num11 + 5);
					}
					num11 += 19;
				}
				g.PopFont();
			}
			num3 = GetBoxFooterY(array[8]);
			int[] buttonRect = DrawButton(g, delegate(bririlin.unity.ui.Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
				btnG.PushFont(9);
				string text = LT("スタート");
				btnG.SetColor(255, 255, 255);
				btnG.DrawStringBold(text, btnX + btnW / 2, btnY + 8, bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 2);
				btnG.PopFont();
			}, TYPE_PARTS_INFO, num3, apdat_.resGame_.seb[TYPE_ENTRY_RACE], 1, TYPE_TUNEUPD_MACHINE, view_.CheckTouch(3, 131072), 2);
			surface.GameView.AddTouch(g, 2, buttonRect[0], buttonRect[1], buttonRect[2], buttonRect[3], 1310720);
		}
	}
}
