/*
 * Draws the popup that announces a gift, reward, rank-up, race result or owner skill, with the
 * scene chosen by type_. Each call draws the window title and the event banner, then a
 * type-specific scene clipped to a 177x78 area. Below that it draws a message whose clip height
 * grows with frame_, so the text is revealed a few pixels per draw, and finally a continue marker.
 * The method also changes state while drawing: frame_, the per-staff counters in qlist1_, frame3_
 * and the owner's skillGauge_, so how often it is called sets the animation speed.
 */
using System;
using java;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		private void TYPE_GIFT_Draw(bririlin.unity.ui.Graphics g) {
			// Nothing is drawn and frame_ does not advance while another form is on top, so the
			// reveal animation pauses until this form is frontmost again.
			if (!apdat_.IsTopForm(this)) {
				return;
			}
			// Types not matched below keep an empty title; the two race-result types share one
			// title string.
			string title = string.Empty;
			if (type_ == TYPE_GIFT || type_ == TYPE_FRIEND_GIFT) {
				title = MyFormBase.LT("贈り物");
			}
			if (type_ == TYPE_WAIRO_GIFT) {
				title = MyFormBase.LT("ワイロ商会");
			}
			if (type_ == TYPE_RANKUP) {
				title = MyFormBase.LT("ランクアップ!!");
			}
			if (type_ == TYPE_MATCHRACE_RESULT) {
				title = MyFormBase.LT("対戦結果");
			}
			if (type_ == TYPE_RIVALRACE_RESULT) {
				title = MyFormBase.LT("対戦結果");
			}
			if (type_ == TYPE_OWNER_SKILL) {
				title = skill_.name_;
			}
			if (type_ == TYPE_SPONSOR_REWARDS) {
				title = MyFormBase.LT("報奨品の贈呈");
			}
			if (type_ == TYPE_MATCH_GIFT) {
				title = MyFormBase.LT("戦利品");
			}
			apdat_.DrawWindow(g, 200, 170, 0, title, 0, 0);
			apdat_.DrawBox(g, 25, 54, 212, 199);
			// page_ selects which event resource supplies the banner frame and the sprites used
			// below; every later resEvents_ access goes through this index.
			int eventIndex = eventIds_[page_];
			int baseY = 56;
			resEvents_[eventIndex].seb[0].DrawFrame(g, 29f, baseY + 2, resEvents_[eventIndex].img, 0, -1);
			int clipX = 30;
			int clipY = baseY + 2 + 1;
			int clipW = 177;
			int clipH = 78;
			// Race results also draw two half-scale anchors at the clip corners and both team
			// names, 76 px wide: the player's team on the left and the rival on the right. The
			// rival is the online team's name when onlineTeam_ is set, otherwise chara_'s name.
			if (type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT) {
				g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				resEvents_[eventIndex].DrawSebAnchor(g, clipX - 4, clipY - 4, 1, 0, 1);
				resEvents_[eventIndex].DrawSebAnchor(g, clipX + clipW + 4, clipY - 4, 1, 0, 4);
				g.PopMatrix();
				int nameWidth = 76;
				g.PushFont(10);
				g.SetColor(100, 255, 255);
				main.Util.DrawTextShadow(g, apdat_.GetTeamName(), clipX - 4, clipY + 1, nameWidth, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
				string rivalName = string.Empty;
				if (onlineTeam_ != null) {
					rivalName = onlineTeam_.name_;
				} else {
					rivalName = chara_.name_;
				}
				g.SetColor(255, 100, 200);
				main.Util.DrawTextShadow(g, rivalName, clipX + clipW + 4 - nameWidth, clipY + 1, nameWidth, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
				g.PopFont();
			}
			// Every scene drawn between here and ClearClip is limited to the 177x78 area under the
			// banner.
			g.SetClip(clipX, clipY, clipW, clipH);
			// The owner-skill scene does not advance frame_ here; all other types advance it once
			// per draw.
			if (type_ != TYPE_OWNER_SKILL) {
				this.frame_++;
			}
			// The text reveal grows 3 px per frame and is capped at 49. For example, frame_ 10
			// gives 30, and frame_ 17 gives 51, clamped to 49, the same frame at which the
			// continue marker appears.
			int textClipH = this.frame_ * 3;
			if (textClipH >= 49) {
				textClipH = 49;
			}
			int drawY = baseY + 42;
			// All four gift types share this scene: the gift sprite at (120, baseY+42), the giver
			// 24 px lower, and the gift icons.
			if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT) {
				drawY = baseY + 42;
				int x = 120;
				int y = drawY;
				resEvents_[eventIndex].DrawSeb(g, x, y, 1);
				drawY += 24;
				int charaX = 129;
				int charaY = drawY + 1;
				int giftCount = 1;
				if (type_ == TYPE_MATCH_GIFT) {
					// Only match gifts show several gifts, one per element of ary1_; the other
					// gift types draw data_ once.
					giftCount = this.ary1_.Size();
				}
				// An item of category 12 is shown as a chip model inside the gift sprite's
				// bounding rect, inset by 3 px on each side. The giver moves 38 px right and 12 px
				// down to make room.
				if (data_ != null && data_.type_ == 4 && data_.Get<data.ItemData>().category_ == 12) {
					data.ItemData itemData = data_.Get<data.ItemData>();
					data.ChipModel model = apdat_.chipModels_[itemData.execsScript_[0][1]];
					short[] boundingRect = resEvents_[eventIndex].seb[1].GetBoundingRect();
					g.PushClip(x + boundingRect[0] + 3, y + boundingRect[1] + 3, boundingRect[2] - 6, boundingRect[3] - 6);
					int widthNum = model.GetWidthNum() - 1;
					int heightNum = model.GetHeightNum() - 1;
					// widthNum and heightNum are zero-based. For a 3x1 model they are 2 and 0,
					// giving modelX = x + 30 - 30 = x and modelY = y - (-30/4) + 5 = y + 12, since
					// -30/4 truncates to -7.
					int modelX = x - (-widthNum + heightNum) * 30 / 2 - 30;
					int modelY = y - (-widthNum - heightNum) * 15 / 4 + 5;
					apdat_.DrawChipModel(g, model, modelX, modelY, false, false);
					g.PopClip();
					charaX += 38;
					charaY += 12;
				}
				// With two or more match gifts the giver moves further right, to x 144, to clear
				// the two icons.
				if (type_ == TYPE_MATCH_GIFT && this.ary1_.Size() >= 2) {
					charaX = 144;
				}
				if (this.chara_ != null) {
					// A giver with flag 2048 is replaced by characters_[30], drawn 10 px to the
					// right with balloon 59.
					if (this.chara_.Check(2048L)) {
						apdat_.DrawResident(g, charaX + 10, charaY, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[30]);
						apdat_.DrawFukidashi(g, charaX + 10, charaY - 31, 59, 0, 1f);
					} else {
						// Givers whose talk_ is set are drawn as residents; the others use the
						// plain character sprite with the body frame for pose 1.
						if (this.chara_.talk_ != -1) {
							apdat_.DrawResident(g, charaX, charaY, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), this.chara_);
						} else {
							apdat_.DrawChara(g, charaX, charaY, 1, apdat_.GetBodyFrame(1, loopCounter_), this.chara_, 0, -1);
						}
						if (type_ == TYPE_WAIRO_GIFT) {
							apdat_.DrawFukidashi(g, charaX, charaY - 31, 29, 0, 1f);
						} else if (type_ == TYPE_MATCH_GIFT) {
							apdat_.DrawFukidashi(g, charaX, charaY - 31, 55, 0, 1f);
						} else {
							apdat_.DrawFukidashi(g, charaX, charaY - 31, 28, 0, 1f);
						}
					}
				}
				// For match gifts with two or more entries, entry 0 sits at x 122 and entry 1 at x
				// 100. Any later entries keep the default of 110 and overlap.
				for (int i = 0; i < giftCount; i++) {
					game.DataPack dataPack = this.data_;
					int iconBaseX = 110;
					if (type_ == TYPE_MATCH_GIFT) {
						dataPack = (game.DataPack)this.ary1_.ElementAt(i);
						if (this.ary1_.Size() >= 2) {
							if (i == 0) {
								iconBaseX = 122;
							}
							if (i == 1) {
								iconBaseX = 100;
							}
						}
					}
					if (dataPack.type_ == 4) {
						data.ItemData giftItem = dataPack.Get<data.ItemData>();
						int itemX = iconBaseX - 8 + 1;
						int itemY = drawY - 15;
						if (giftItem.category_ != 12) {
							// Item ids 3, 4 and 5 are drawn as a small pile of three icons: two
							// raised 2 px and spread ±4.5 px, and one lowered 2 px. Category 12
							// items get no icon because the chip model stands in for it.
							if (giftItem.id_ == 3 || giftItem.id_ == 4 || giftItem.id_ == 5) {
								apdat_.DrawIcon(g, itemX - 4.5f, itemY - 2, giftItem, false, false);
								apdat_.DrawIcon(g, itemX + 4.5f, itemY - 2, giftItem, false, false);
								apdat_.DrawIcon(g, itemX, itemY + 2, giftItem, false, false);
							} else {
								apdat_.DrawIcon(g, itemX, itemY, giftItem, false, false);
							}
						}
					} else if (dataPack.type_ == 1) {
						apdat_.DrawIcon(g, iconBaseX - 8, drawY - 16, dataPack.Get<game.Parts>(), true, true, 50);
					} else if (dataPack.type_ == 9) {
						apdat_.DrawIcon(g, iconBaseX - 8, drawY - 16, dataPack.Get<game.CarKit>(), true);
					}
					// A count is drawn only when opt_[0] exceeds 1. It is prefixed with "<" except
					// for item ids 1 and 2, and hidden for item id 0 and the piled ids 3 to 5.
					if (dataPack.opt_ != null && 0 < dataPack.opt_.Length && dataPack.opt_[0] > 1) {
						bool showNum = true;
						string numPrefix = "<";
						if (dataPack.type_ == 4) {
							data.ItemData countItem = dataPack.Get<data.ItemData>();
							if (countItem.id_ == 0) {
								showNum = false;
							}
							if (countItem.id_ == 3 || countItem.id_ == 4 || countItem.id_ == 5) {
								showNum = false;
							}
							if (countItem.id_ == 1 || countItem.id_ == 2) {
								numPrefix = string.Empty;
							}
						}
						if (showNum) {
							apdat_.DrawNumImage(g, 24, numPrefix, dataPack.opt_[0], string.Empty, iconBaseX - 8 + 8, drawY - 15 - 3, 0f, 66);
						}
					}
				}
				// Each friend's owner is placed alternately left and right of x 120. For example,
				// j 0 gives 72, j 1 gives 168, j 2 gives 55 and j 3 gives 185. From j 6 the gap
				// starts at 58 and the row drops 7 px, so j 6 gives 62 and j 7 gives 178.
				if (type_ == TYPE_FRIEND_GIFT) {
					system.friend.MyFriend myFriend = system.friend.MyFriend.GetInstance();
					game.friend.GameFriendManager friendManager = game.friend.GameFriendManager.GetInstance();
					for (int j = 0; j < myFriend.friendList_.Size(); j++) {
						system.friend.ui.Friend friend = (system.friend.ui.Friend)myFriend.friendList_.ElementAt(j);
						// friendId_ holds the id as text; int.Parse throws FormatException if it
						// is not numeric.
						game.friend.GameFriend gameFriend = friendManager.Get(int.Parse(friend.friendId_.Get()));
						int ownerX = 120;
						drawY = clipY + clipH - 8;
						if (j >= 6) {
							if (j % 2 == 0) {
								ownerX -= 58 + 17 * ((j - 6) / 2);
							} else {
								ownerX += 58 + 17 * ((j - 6) / 2);
							}
							drawY += 7;
						} else if (j % 2 == 0) {
							ownerX -= 48 + 17 * (j / 2);
						} else {
							ownerX += 48 + 17 * (j / 2);
						}
						apdat_.DrawOwner(g, ownerX, drawY, 28, apdat_.GetBodyFrame(28, loopCounter_), gameFriend.owner_);
					}
				}
			} else if (type_ == TYPE_SPONSOR_REWARDS) {
				// The sponsor scene shows the sponsor resident and balloon on the right, the
				// player's owner on the left, an animated sprite and the reward icon.
				drawY = baseY + 75;
				int rewardX = 130;
				if (this.chara_ != null) {
					int residentX = rewardX + 15;
					apdat_.DrawResident(g, residentX, drawY + 1, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), this.chara_);
					apdat_.DrawFukidashi(g, residentX, drawY - 30, 28, 0, 1f);
				}
				apdat_.DrawOwner(g, rewardX - 35, drawY + 1, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
				// loopCounter_ / 4 % 2 switches sprite 126 between frames 0 and 1 every 4 ticks.
				apdat_.resGame_.DrawSeb(g, rewardX - 60, drawY + 1, 126, loopCounter_ / 4 % 2);
				if (data_.type_ == 4) {
					apdat_.DrawIcon(g, rewardX - 8 - 9, drawY - 15, data_.Get<data.ItemData>(), false, false);
				} else if (data_.type_ == 1) {
					apdat_.DrawIcon(g, rewardX - 8 - 10, drawY - 16, data_.Get<game.Parts>(), true, true, 50);
				} else if (data_.type_ == 9) {
					apdat_.DrawIcon(g, rewardX - 8 - 10, drawY - 16, data_.Get<game.CarKit>(), true);
				}
				// The reward count is shown when above 1, except for item id 0; unlike gifts, no
				// item id drops the "<" prefix here.
				if (data_.opt_ != null && 0 < data_.opt_.Length && data_.opt_[0] > 1) {
					bool showRewardNum = true;
					if (data_.type_ == 4 && data_.Get<data.ItemData>().id_ == 0) {
						showRewardNum = false;
					}
					if (showRewardNum) {
						apdat_.DrawNumImage(g, 24, "<", data_.opt_[0], string.Empty, rewardX - 8 - 9 + 7, drawY - 15 - 3, 0f, 66);
					}
				}
			} else if (type_ == TYPE_RANKUP) {
				// drawY is still baseY + 42 here, so the rank-up scene sits at baseY + 72.
				drawY += 30;
				int centerX = 120;
				apdat_.resGame_.DrawSeb(g, 40f, drawY + 2 - 12, 126, loopCounter_ / 4 % 2);
				if (mode_ == 0) {
					// Mode 0 spreads list1_'s team members alternately around x 120 in 25 px
					// steps. For example, k 0 gives 95, k 1 gives 145, k 2 gives 70 and k 3 gives
					// 170.
					for (int k = 0; k < list1_.Length; k++) {
						int memberX = centerX;
						if (k % 2 == 0) {
							memberX -= 25 * (k / 2 + 1);
						} else {
							memberX += 25 * (k / 2 + 1);
						}
						data.Character character = apdat_.characters_[list1_[k]];
						// Characters with flag 8 use pose 10; all others use pose 3.
						int pose = (!character.Check(8L)) ? 3 : 10;
						apdat_.DrawChara(g, memberX, drawY + 2 - 2, pose, apdat_.GetBodyFrame(pose, loopCounter_), character, 0, -1);
					}
					apdat_.DrawOwner(g, centerX, drawY + 2, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
					apdat_.DrawFukidashi(g, centerX, drawY - 32, 0, loopCounter_, 1f);
				} else {
					// In other modes the owner stands left and the national president right, with
					// a pile of three itemData_[3] icons between them.
					int ownerY = drawY + 2;
					apdat_.DrawOwner(g, centerX - 30, ownerY, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
					apdat_.DrawResident(g, centerX + 30, ownerY, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[apdat_.charaNationalPresident_]);
					apdat_.DrawFukidashi(g, centerX + 30, ownerY - 31, 28, 0, 1f);
					data.ItemData rankupItem = apdat_.itemData_[3];
					apdat_.DrawIcon(g, (float)centerX - 8 - 4.5f, drawY - 10 - 2, rankupItem, false, false);
					apdat_.DrawIcon(g, (float)centerX - 8 + 4.5f, drawY - 10 - 2, rankupItem, false, false);
					apdat_.DrawIcon(g, centerX - 8, drawY - 10 + 2, rankupItem, false, false);
				}
			} else if (type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT) {
				// Side 0, the player, stands at x 60 and side 1, the rival, at x 180. value1_
				// selects opposite poses for the two sides.
				int resultY = baseY + 80;
				int speakerX = 0;
				for (int side = 0; side < 2; side++) {
					int sideX = 120 + 60 * ((side != 0) ? 1 : -1);
					int pose;
					// Without an online team the rival is chara_, drawn with pose 3 when value1_
					// is 0 and pose 4 otherwise.
					if (this.onlineTeam_ == null && side == 1) {
						if (this.value1_ == 0) {
							pose = 3;
						} else {
							pose = 4;
						}
						apdat_.DrawChara(g, sideX, resultY, pose, apdat_.GetBodyFrame(pose, loopCounter_), this.chara_, 0, -1);
					} else {
						game.Owner owner = (side != 0) ? this.onlineTeam_.owner_ : apdat_.owner_;
						if (side == 0) {
							if (this.value1_ == 0) {
								pose = 29;
							} else {
								pose = 28;
							}
						} else if (this.value1_ == 0) {
							pose = 28;
						} else {
							pose = 29;
						}
						apdat_.DrawOwner(g, sideX, resultY, pose, apdat_.GetBodyFrame(pose, loopCounter_), owner);
					}
					if (side == 0) {
						speakerX = sideX;
					}
				}
				// The balloon sits over the player's side: balloon 41 when value1_ is 0, otherwise
				// balloon 0 drawn 5 px higher.
				if (this.value1_ == 0) {
					apdat_.DrawFukidashi(g, speakerX, resultY - 30, 41, loopCounter_, 1f);
				} else {
					apdat_.DrawFukidashi(g, speakerX, resultY - 35, 0, loopCounter_, 1f);
				}
				g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				// Frame value1_ of event sprite 2 is drawn at half scale, centred in the clip
				// area.
				resEvents_[eventIndex].DrawSeb(g, clipX + clipW / 2, clipY + 45, 2, this.value1_);
				g.PopMatrix();
			} else if (type_ == TYPE_OWNER_SKILL) {
				drawY = baseY + 80;
				// qlist1_ is walked from last to first, so earlier rows are painted over later
				// ones. Each row holds a character index, column, row, an animation counter
				// advanced once per draw, a flag at [5], a frame at [6] and a flag at [7].
				for (int qi = this.qlist1_.Length - 1; qi >= 0; qi--) {
					int column = this.qlist1_[qi][1];
					int row = this.qlist1_[qi][2];
					// Columns are 22 px apart around x 120, and row 1 is pulled 11 px toward the
					// centre. For example, column -2 in row 1 gives 120 - 44 + 11 = 87.
					int staffX = 120 + column * 22;
					int staffY = drawY - 8 - row * 5;
					if (row == 1) {
						if (staffX < 120) {
							staffX += 11;
						} else {
							staffX -= 11;
						}
					}
					// The vertical offset comes from Graph.Easing of the distance from x 120 minus
					// 20, so the y position depends on how far each staff member stands from the
					// centre.
					staffY += bririlin.unity.graph.Graph.Easing(0, 8, 60, Math.Abs(120 - staffX) - 20, -80);
					data.Character staff = apdat_.characters_[this.qlist1_[qi][0]];
					int pose = 0;
					if (staff.Check(4L)) {
						if (staffX < 120) {
							pose = 52;
						} else {
							pose = 1;
						}
					} else if (staffX < 120) {
						pose = 7;
					} else {
						pose = 9;
					}
					// When flag [5] is 1, the facing pose is replaced by pose 3 or pose 10.
					if (this.qlist1_[qi][5] == 1) {
						if (staff.Check(4L)) {
							pose = 3;
						} else {
							pose = 10;
						}
					}
					int bodyFrame = apdat_.GetBodyFrame(pose, this.qlist1_[qi][3]);
					// In mode 1 with skill 6, staff switch to pose 14 and alternate frames every 8
					// counts: 2 and 3 on the left, 4 and 5 on the right. For example, count 8 on
					// the left gives frame 3.
					if (this.mode_ == 1 && this.skill_.id_ == 6) {
						pose = 14;
						if (staffX < 120) {
							bodyFrame = 2 + this.qlist1_[qi][3] / 8 % 2;
						} else {
							bodyFrame = 4 + this.qlist1_[qi][3] / 8 % 2;
						}
					}
					apdat_.DrawChara(g, staffX, staffY, pose, bodyFrame, staff, 0, -1);
					// Effect sprite 108 plays frame [6] only while [6] is still inside its frame
					// range.
					if (this.qlist1_[qi][5] == 1 && this.qlist1_[qi][6] < apdat_.resGame_.seb[108].GetMaxFrame()) {
						apdat_.resGame_.DrawSeb(g, staffX, staffY, 108, this.qlist1_[qi][6]);
					}
					if (this.qlist1_[qi][5] == 1) {
						if (this.skill_.id_ == 3 && this.qlist1_[qi][7] == 1) {
							apdat_.DrawFukidashi(g, staffX, staffY - 30, 48, this.qlist1_[qi][6], 1f);
						}
						if (this.skill_.id_ == 4 && this.qlist1_[qi][7] == 1) {
							apdat_.DrawFukidashi(g, staffX, staffY - 30, 49, this.qlist1_[qi][6], 1f);
						}
					}
					this.qlist1_[qi][3]++;
				}
				// The owner's frame follows frame_: 0 below 10, 1 from 10 to 14, 2 from 15 to 24,
				// and back to 0 from 25 onward.
				int ownerFrame = 0;
				int ownerPose = 53;
				if (this.frame_ < 10) {
					ownerFrame = 0;
				} else if (this.frame_ < 15) {
					ownerFrame = 1;
				} else if (this.frame_ < 25) {
					ownerFrame = 2;
				} else {
					ownerFrame = 0;
				}
				if (this.mode_ == 1) {
					ownerPose = 28;
					ownerFrame = apdat_.GetBodyFrame(ownerPose, 4 + this.frame2_);
				}
				apdat_.DrawOwner(g, 120f, drawY, ownerPose, ownerFrame, apdat_.owner_);
				// From frame_ 15 to 26 a 0.75-scale popup rises by easing over offsets 0 to 11,
				// and the owner's skill gauge is wrapped to below 100 on each of those draws.
				ownerFrame = this.frame_ - 15;
				if (0 <= ownerFrame && this.frame_ < 27) {
					apdat_.owner_.skillGauge_ %= 100f;
					int popupY = bririlin.unity.graph.Graph.Easing(drawY - 30, drawY - 50, 10, ownerFrame, 80);
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.75f, 0.75f, 0f, 0f));
					apdat_.resGame_.DrawSebAnchor(g, 120f, popupY, 122, this.value1_ - 1, 34);
					g.PopMatrix();
				}
				// Rewards appear from mode 1 onward. Their icons sit 50 px above the owner, and
				// ary1_ must hold at least one pack.
				if (this.mode_ >= 1) {
					int rewardY = drawY - 50;
					game.DataPack reward = (game.DataPack)this.ary1_.ElementAt(0);
					data.ItemData rewardItem = reward.Get<data.ItemData>();
					if (this.skill_.id_ == 5) {
						for (int n = 0; n < this.ary1_.Size(); n++) {
							reward = (game.DataPack)this.ary1_.ElementAt(n);
							rewardItem = reward.Get<data.ItemData>();
							// For skill 5 the icons fan out 20 px apart, centred on 120, easing
							// out from the centre as frame3_ advances. For example, three items
							// end at x 100, 120 and 140.
							int iconX = 120 - (this.ary1_.Size() - 1) * 20 / 2 + n * 20;
							iconX = bririlin.unity.graph.Graph.Easing(120, iconX, 5, this.frame3_, 80);
							apdat_.DrawIcon(g, iconX - 8f, rewardY - 8, rewardItem, false, false);
						}
						this.frame3_++;
					} else if (reward.type_ == 6) {
						int iconFrame = -1;
						if (this.skill_.id_ == 0) {
							iconFrame = 62;
						}
						if (this.skill_.id_ == 3) {
							iconFrame = 170;
						}
						if (this.skill_.id_ == 4) {
							iconFrame = 171;
						}
						if (this.skill_.id_ == 6) {
							iconFrame = 20;
						}
						// The width is the digit width times the digit count plus the icon gap,
						// and is used to centre the icon and number on x 120. For example, 6 px
						// digits and value 250 with a 15 px gap give 33, so drawing starts at x
						// 104.
						int totalWidth = apdat_.resCom_.seb[24].GetBoundingRect(0)[2] * main.Util.GetNumFigures(reward.opt_[0]);
						if (this.skill_.id_ == 6) {
							totalWidth += 20;
						} else {
							totalWidth += 15;
						}
						int drawX = 120 - totalWidth / 2;
						if (this.skill_.id_ == 6) {
							apdat_.resCom_.DrawSeb(g, drawX, rewardY - 2 - 7, 8, iconFrame);
							drawX += 20;
						} else {
							apdat_.resCom_.DrawSeb(g, drawX, rewardY - 7, 8, iconFrame);
							drawX += 15;
						}
						apdat_.DrawNumImage(g, 24, reward.opt_[0], drawX, rewardY, 0, 32);
					} else if (rewardItem.id_ == 0) {
						apdat_.DrawMoney(g, 120, rewardY, reward.opt_[0], 34, 125, false);
					} else if (rewardItem.id_ == 1) {
						// Item id 1 is centred the same way: a 16 px icon plus the digit widths of
						// sprite 139.
						int moneyWidth = 16 + apdat_.resCom_.seb[139].GetBoundingRect()[2] * main.Util.GetNumFigures(reward.opt_[0]);
						int moneyX = 120 - moneyWidth / 2;
						apdat_.DrawIcon(g, moneyX, rewardY - 8, rewardItem, false, false);
						apdat_.DrawNumImage(g, 139, reward.opt_[0], moneyX + 16, rewardY, 0, 32);
					}
				}
				// Sprite 83 plays once, starting at frame_ 24 and ending after its last frame.
				ownerFrame = this.frame_ - 24;
				if (0 <= ownerFrame && ownerFrame < apdat_.resCom_.seb[83].GetMaxFrame()) {
					apdat_.resCom_.DrawSeb(g, 120f, drawY - 50, 83, ownerFrame);
				}
			}
			g.ClearClip();
			// The text clip starts 90 px below the top and is textClipH tall, so the message
			// appears line by line as frame_ grows.
			g.SetClip(28f, baseY + 90, 182f, textClipH);
			bririlin.unity.ui.Font.PushLocalizeSetting(false);
			int textY = baseY + 90;
			int textHeight = 44;
			string message = null;
			int layoutFlags = 2;
			// Templates take tab-separated arguments for their <0> and <1> placeholders: the name
			// and the count text.
			if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS) {
				string name = data_.GetName();
				int count = 1;
				if (data_.opt_ != null && 0 < data_.opt_.Length && data_.opt_[0] > 1) {
					count = data_.opt_[0];
				}
				string itemText = string.Empty;
				if (name.Length > 0) {
					if (type_ == TYPE_SPONSOR_REWARDS) {
						if (count > 1) {
							itemText = MyFormBase.LT("<co=3c64c8><0></co>が<co=3c64c8><1></co>");
						} else {
							itemText = MyFormBase.LT("<co=3c64c8><0></co>が");
						}
					} else if (count > 1) {
						itemText = MyFormBase.LT("<co=3c64c8><0></co>を<co=3c64c8><1></co>");
					} else {
						itemText = MyFormBase.LT("<co=3c64c8><0></co>を");
					}
				} else {
					itemText = "<co=3c64c8><1></co>";
				}
				string numText = string.Empty;
				if (data_.opt_ != null && data_.opt_[0] > 1) {
					if (data_.type_ == 4) {
						numText = data_.Get<data.ItemData>().GetNumText(data_.opt_[0]);
					} else {
						numText = MyFormBase.LT("<0>個", MyFormBase.Comma(data_.opt_[0]));
					}
				}
				itemText = MyFormBase.LT(itemText, name + "\t" + numText);
				if (type_ == TYPE_WAIRO_GIFT) {
					message = MyFormBase.LT(string.Empty, itemText);
				} else if (type_ == TYPE_SPONSOR_REWARDS) {
					message = MyFormBase.LT("<0>から\n<1>\n贈呈されました!!", this.sponsor_.name_ + "\t" + itemText);
				} else if (this.chara_ == null || this.chara_.id_ == 0) {
					message = MyFormBase.LT(string.Empty, itemText);
				} else {
					message = MyFormBase.LT("<0>さんから\n<1>\n貰いました!!", this.chara_.GetOrganization() + "\t" + itemText);
				}
				layoutFlags |= 32;
			} else if (type_ == TYPE_FRIEND_GIFT) {
				data.ItemData friendItem = apdat_.itemData_[2];
				message = MyFormBase.LT("<co=3c64c8><0></co>を<co=3c64c8><1></co>貰いました!!\nﾌﾚﾝﾄﾞにも<2>贈られます", friendItem.name_ + "\t" + friendItem.GetNumText(this.data_.opt_[0]) + "\t" + friendItem.GetNumText(this.value1_));
				layoutFlags |= 32;
			} else if (type_ == TYPE_MATCH_GIFT) {
				message = string.Empty;
				for (int gi = 0; gi < this.ary1_.Size(); gi++) {
					game.DataPack pack = (game.DataPack)this.ary1_.ElementAt(gi);
					string packNum = string.Empty;
					if (pack.type_ == 4) {
						packNum = pack.Get<data.ItemData>().GetNumText(pack.opt_[0]);
					} else {
						packNum = MyFormBase.LT("<0>個", MyFormBase.Comma(pack.opt_[0]));
					}
					message += MyFormBase.LT("<co=3c64c8><0></co> <co=3c64c8><1></co>", pack.GetName() + "\t" + packNum);
					message += "\n";
				}
				message += MyFormBase.LT("を獲得しました!!");
				layoutFlags |= 32;
			} else if (type_ == TYPE_RANKUP) {
				// Mode 0 lays out its message directly and draws the old rank value1_, three arrow
				// sprites and the new rank value2_ on the line below.
				if (mode_ == 0) {
					message = MyFormBase.LT("ﾁｰﾑのﾗﾝｸが上がりました!!");
					bririlin.unity.ui.TextLayout.Draw(g, message, 28f, baseY + 90, 182f, 44f, bririlin.unity.ui.Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
					drawY = baseY + 90 + 24;
					apdat_.resCom_.DrawSeb(g, 60f, drawY, 163);
					apdat_.DrawNumImage(g, 90, value1_, 110f, drawY - 1, 0, 4);
					for (int arrowIndex = 0; arrowIndex < 3; arrowIndex++) {
						apdat_.resCom_.DrawSeb(g, 120 + arrowIndex * 8, drawY + 4, 17, 1);
					}
					apdat_.DrawNumImage(g, 90, value2_, 152f, drawY - 1, 0, 0);
				} else {
					data.ItemData staffItem = apdat_.itemData_[3];
					message = MyFormBase.LT("<0>から\n<co=3c64c8><1></co> <co=3c64c8><2></co>が\n贈られて来ました!!", apdat_.characters_[apdat_.charaNationalStaff_].GetOrganization() + "\t" + staffItem.name_ + "\t" + staffItem.GetNumText(this.value3_));
					layoutFlags |= 32;
				}
			} else if (type_ == TYPE_MATCHRACE_RESULT) {
				if (value1_ == 0) {
					message = MyFormBase.LT("<co=3c64c8><0></co>に\n敗北しました…", this.onlineTeam_.name_);
				} else {
					message = MyFormBase.LT("<co=3c64c8><0></co>に\n勝利しました!!", this.onlineTeam_.name_);
				}
				// A non-negative value2_ uses number sheet 24; a negative one is shown as its
				// absolute value using sheet 25.
				apdat_.resCom_.DrawSebAnchor(g, 117f, textY + 35 - 1, 135, 4);
				if (value2_ >= 0) {
					apdat_.DrawNumImage(g, 24, ";", value2_, string.Empty, 120f, textY + 35, 0f, 0);
				} else {
					apdat_.DrawNumImage(g, 25, ";", Math.Abs(value2_), string.Empty, 120f, textY + 35, 0f, 0);
				}
			} else if (type_ == TYPE_RIVALRACE_RESULT) {
				if (this.value1_ == 0) {
					message = MyFormBase.LT("<co=3c64c8><0></co>に\n敗北しました…", this.chara_.name_);
				} else {
					message = MyFormBase.LT("<co=3c64c8><0></co>に\n勝利しました!!", this.chara_.name_);
				}
				layoutFlags |= 32;
			} else if (type_ == TYPE_OWNER_SKILL) {
				message = text_;
				layoutFlags |= 32;
			}
			if (message != null) {
				bririlin.unity.ui.TextLayout.Draw(g, message, 28f, textY, 182f, textHeight, bririlin.unity.ui.Graphics.GetColorOfRGB(37, 35, 54), 4, layoutFlags);
			}
			bririlin.unity.ui.Font.PopLocalizeSetting();
			g.ClearClip();
			// The owner-skill marker depends on switch1_; every other type shows it once frame_
			// reaches 17, which is when the text is fully revealed.
			if (type_ == TYPE_OWNER_SKILL) {
				if (this.switch1_) {
					apdat_.resCom_.seb[4].Draw(g, 203f, baseY + 145, apdat_.resCom_.img, -1);
				}
			} else if (this.frame_ >= 17) {
				apdat_.resCom_.seb[4].Draw(g, 203f, baseY + 145, apdat_.resCom_.img, -1);
			}
			surface.GameView.AddTouch(2);
		}
	}
}
