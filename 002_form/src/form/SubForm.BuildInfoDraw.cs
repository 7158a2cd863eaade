/*
 * Draws the facility-information panel of a sub-form for one frame, either for a placed building
 * (building_) or for a catalog model (chipModel_) when building_ is null. It sizes the window
 * first. Then it picks between a wide scene layout and a compact stage box, and fills in level,
 * environment, production timers, explanation text and footer commands. An upgrade bar and a build
 * button are drawn afterwards when they apply. Every interactive element is drawn first and then
 * registered with GameView.AddTouch, so the touch areas follow the drawn rectangles. Across frames
 * it reads value1_ and loopCounter_ as animation counters, and select_ and select2_ for which
 * button is highlighted.
 */
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;
using System;
using System.IO;

using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;

using main;
using data;
using game;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Renders the whole panel. Most branches key off chipModel_ flags and ids, and off whether
		/// building_ is set, so one model can take several of the independent blocks below in the
		/// same frame.
		/// </summary>
		private void TYPE_BUILD_INFO_Draw(Graphics g)
		{
			/*******************************************
			 * 施設建築の情報
			 * 
			 * value1_:
			 * 
			 * in   buildIndex
			 * out  アニメーション用(0～)
			 * 
			 * arg1_:
			 * 
			 * in   tileType
			 * out  建築完了
			 */
			
			int topDrawY = 0;
			// Placed buildings whose model has flag 1048576 and levels get 20 extra pixels of
			// window height, to make room for the level row in the scene layout.
			if(building_ != null && chipModel_.Check(1048576L)) {
				if(chipModel_.HasLevel()) {
					topDrawY = 20;
				}
			}
			string title = LT("施設の情報");
			
			// DrawWindow returns an array of layout metrics; this method relies on index 6 (top),
			// 7 (right), 8 (bottom), 9 (left) and 10 (inner width).
			int[] window;
			// Only the catalog view (no building) passes page_ and list1_.Length, so paging is
			// offered only when browsing models.
			if(building_ == null) {
				window = DrawWindow(g,218,186+topDrawY,title,8,24,21+topDrawY,4,page_,list1_.Length,0,0);
			} else {
				window = DrawWindow(g,218,186+topDrawY,title,8,24,21+topDrawY,4);
			}
			
			// boxTopY is the left edge plus a 10-pixel margin; further down it is passed as an x
			// position for the benefit label.
			int boxTopY = window[9]+10;
			int boxHeaderY = GetBoxHeaderY(window[6]);
			
			int drawX,drawY;
			// lavelUpText stays null unless a construction or lab task is running; later it both
			// triggers the progress bar and replaces the normal footer with the instant-finish
			// button.
			string lavelUpText = null;
			long restTime = 0;
			int timeMedal = 0;
			
			string tileName = chipModel_.name_;
			if(building_ != null) {
				tileName = building_.GetName();
			}
			
			// linkGate is false only when a building exists, has flag 8388608 and is not linked;
			// that case replaces the footer commands with a red warning.
			bool linkGate = (building_ == null || !building_.Check(8388608) || building_.linkedGate_);
			bool entryTabIgnore = false;
			
			//stage
			int stageX = window[9]+10;
			// The default stage is a 60x67 box to the left of the detail column, and drawX starts
			// 10 pixels to its right; the scene layout recomputes stageX and stageY.
			int stageW = 60;
			int stageY = window[6]+12;
			int stageH = 67;
			drawX = stageX+stageW+10;
			
			int level = 1;
			int itemValue = 0;
			int itemValue2 = 0;
			// A placed building reports its own level and two values (GetValue with false and with
			// true). The catalog view uses the model's value at the chosen level for both.
			if(building_ != null) {
				level = building_.level_;
				itemValue = building_.GetValue(false,-1);
				itemValue2 = building_.GetValue(true,-1);
			} else {
				// The highest stock level is shown, never below 1; with no stocks the level stays
				// 1.
				foreach(ChipModel.Stock stock in chipModel_.stocks_) {
					if(stock.Level > level) {
						level = stock.Level;
					}
				}
				itemValue = chipModel_.GetValue(level);
				itemValue2 = itemValue;
			}

			// Models with flag 1048576, or ids 246 or 254, use the wide scene layout; every other
			// model goes to the compact stage box in the else branch.
			if(chipModel_.Check(1048576L) || chipModel_.id_ == 246 || chipModel_.id_ == 254)
			{
				g.PushFont(10);
				
				//マップの状態
				int areaX = window[9];
				int areaY = window[6]+2;
				int areaW = window[10];
				int areaH = 60;
				// Model 246 gets a 76-pixel scene area instead of 60.
				if(chipModel_.id_ == 246) {
					areaH = areaH + 16;
				}
				int pieceWidthNum = chipModel_.GetWidthNum() - 1;
				int pieceHeightNum = chipModel_.GetHeightNum() - 1;
				// Centers the piece in the area and shifts it by half the width/height difference.
				// Example: area width 220, a 3x2 piece gives (2-1)*30/2 = 15, so stageX =
				// areaX+110-30+15 = areaX+95.
				stageX = areaX+areaW/2-30+(pieceWidthNum-pieceHeightNum)*30/2;
				stageY = areaY+areaH-29;
				// Models 241, 286 and 287 sit 26 pixels lower and drop the clip so the scene can
				// spill outside the window.
				if(chipModel_.id_ == 241 || chipModel_.id_ == 286 || chipModel_.id_ == 287) {
					stageY += 26;
					g.ClearClip();
				}
				if(chipModel_.Check(2147483648L)) {
					stageY += 16;
					g.ClearClip();
				}
				
				// The frame of the placed building wins over the model's default frame; it also
				// decides which way the car faces below.
				int chipFrame = chipModel_.frame_;
				if(building_ != null) {
					chipFrame = building_.frame_;
				}
				
				if(building_ != null) {
					apdat_.DrawChipModel(g,building_,stageX,stageY,false);
				} else {
					apdat_.DrawChipModel(g,chipModel_,stageX,stageY,true,chipFrame,false,true);
				}
				
				if(chipModel_.id_ == 241 || chipModel_.id_ == 286 || chipModel_.id_ == 287) {
					game.paint.PaintCar pc;
					pc = new game.paint.PaintCar();
					if(chipModel_.GetWinningRecord() != null) {
						CarRecord cr = chipModel_.GetWinningRecord();
						// Rotation direction 1 uses car pose 4 at stageX+54, and any other
						// direction uses pose 2 at stageX+6, so the car mirrors with the building.
						int carRotate = chipModel_.GetRotateDirect(chipFrame) == 1 ? 4: 2;
						pc = new game.paint.PaintCar(cr.GetData(),carRotate,cr.color_,cr.grade_,false,0,0,0,0);
						
						if(chipModel_.GetRotateDirect(chipFrame) == 1) {
							apdat_.DrawCar(g,stageX+60-6,stageY-21,pc,
									new game.paint.PaintChara(apdat_.characters_[10],5,-1,0,-1),1);
						} else {
							apdat_.DrawCar(g,stageX+6,stageY-21,pc,
									new game.paint.PaintChara(apdat_.characters_[10],5,-1,0,-1),1);
						}
					}
				}
				// Clears any clip left by the branches above before the level and text rows are
				// drawn.
				g.ClearClip();
				
				//レベル
				drawY = window[8]-54;
				// Leveled models show the level badge and, when the environment is positive, the
				// facility environment at x 139. Unleveled ones show only the environment, shifted
				// left to x 125.
				if(chipModel_.HasLevel()) {
					apdat_.resCom_.DrawSeb(g,70,drawY,50);
					apdat_.DrawNumImage(g,80,level,88,drawY,0,0);
					if(chipModel_.Check(1048576L) && chipModel_.environment_ > 0) {
						g.SetColor(Graphics.GetColorOfRGB(60,100,200));
						g.DrawText(LT("環境"),115,drawY+1,20,0);
						apdat_.DrawNumImage(g,121,":",chipModel_.GetFacilEnvironment(level),string.Empty,139f,drawY,0f,0);
					}
				} else if(chipModel_.Check(1048576L) && chipModel_.environment_ > 0) {
					g.SetColor(Graphics.GetColorOfRGB(60,100,200));
					g.DrawString(LT("環境"),115,drawY+1,4);
					apdat_.DrawNumImage(g,121,":",chipModel_.GetFacilEnvironment(level),string.Empty,125f,drawY,0f,0);
				}
				
				//説明文
				int textH = 28;
				// The explanation box is 28 pixels tall and ends 7 pixels above the window bottom.
				int textY = window[8]-5-textH-2;
				string explain = chipModel_.explain_;
				if(chipModel_.id_ == 241 || chipModel_.id_ == 286 || chipModel_.id_ == 287) {
					// For models 241, 286 and 287 the explanation is formatted with the team name.
					// If a winning record exists, its date is appended, with the LT placeholders
					// filled from the tab-separated year, month and day.
					explain = LT(explain,apdat_.GetTeamName());
					CarRecord record = chipModel_.GetWinningRecord();
					if(record != null) {
						int[] cal = apdat_.GetCalendar(record.date_,false);
						explain += "\n"+LT("～ <0>年 <1>月 <2>日 ～",cal[0] + "\t" + cal[1] + "\t" + cal[2]);
					}
				}
				// The date comes from the building, or else from the first stock. A date of 0
				// leaves any "<date>" token in the text untouched.
				long date = 0;
				if(building_ != null) {
					date = building_.date_;
				} else if(chipModel_.stocks_.Count > 0) {
					date = chipModel_.stocks_[0].Date;
				}
				if(date > 0) {
					int[] cal = apdat_.GetCalendar(date,false);
					explain = explain.Replace("<date>",LT("<0>年 <1>月 <2>日",cal[0] + "\t" + cal[1] + "\t" + cal[2]));
				}
				
				TextLayout.Draw(g,explain,window[9]+8,textY,window[7]-window[9]-16,textH,Graphics.GetColorOfRGB(30,30,30),4,34); 
				
				g.PopFont();
				// Model 254 gets two evenly divided buttons. Button 0 needs at least one car from
				// GetParkingCarList, and button 1 needs building_.car_ to be set. A disabled
				// button is drawn grey and gets no touch area.
				if(building_ != null && building_.model_.id_ == 254) {
					boxHeaderY = GetBoxFooterY(window[8]);
					
					for(int i = 0; i < 2; i++) {
						int[] commandRect = apdat_.GetEvenlyDivisionArea(window[9]+10,window[7]-10,0,i,2,true);
						string comText = i == 0 ? LT("車を選ぶ") : LT("外す");
						bool flag = true;
						if(i == 0 && apdat_.GetParkingCarList(null).Count <= 0) {
							flag = false;
						}
						if(i == 1 && building_.car_ == null) {
							flag = false;
						}
						if(flag) {
							g.SetColor(30,30,30);
						} else {
							g.SetColor(128,128,128);
						}
						int[] rect = DrawCommand(g,comText,commandRect[2],boxHeaderY,2,select_ == i,5,false);
						if(flag) {
							// The button index is ORed into 131072 so that one touch value covers
							// both buttons and still tells them apart.
							GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3],131072 | i);
						}
					}
				}
				if(building_ != null) {
					// Buildings of models 351-354 get a single centered command in the footer.
					if(building_.model_.id_ == 351 || building_.model_.id_ == 352
					   || building_.model_.id_ == 353 || building_.model_.id_ == 354) {
						boxHeaderY = GetBoxFooterY(window[8]);
						
						g.SetColor(0,0,0);
						int[] commandRect = DrawCommand(g,LT("遊びに行く"),120,boxHeaderY,2,true,10,false);
						GameView.AddTouch(g,2,commandRect[0],commandRect[1],commandRect[2],commandRect[3]);
					}
				}
				
				// Building 241 offers its one-time car choice only while entryData_[9] has no
				// winning record. Setting entryTabIgnore keeps the tab-blocking touch at the end
				// from being added.
				if(building_ != null && building_.model_.id_ == 241
				   && apdat_.entryData_[9].winningRecord_ == null) {
					boxHeaderY = GetBoxFooterY(window[8]);
					
					string comText = LT("車を選ぶ(1回だけ可能)");
					g.SetColor(30,30,30);
					int[] commandRect = DrawCommand(g,comText,120,boxHeaderY,2,true,10,false);
					GameView.AddTouch(g,2,commandRect[0],commandRect[1],commandRect[2],commandRect[3],131072);
					entryTabIgnore = true;
				}
			} else {
				//明細下枠
				g.SetColor(30,30,30);
				// A 1-pixel dark border is filled first, and the vertical gradient is drawn inside
				// it, so the border shows only at the edges.
				g.FillRect(stageX-1,stageY-1,stageW+2,stageH+2);
				Util.FillVerticalRect(g,stageX,stageY,stageW,stageH,Graphics.GetColorOfRGB(2,53,255),Graphics.GetColorOfRGB(125,151,255));
				// The clip keeps the chip sprite inside the stage box; PushClip and PopClip must
				// stay paired.
				g.PushClip(stageX,stageY,stageW,stageH);
				if(building_ == null) {
					apdat_.DrawChipModel(g,chipModel_,stageX+stageW/2,stageY+stageH-29-6,false,chipModel_.frame_,true,true);
				} else {
					apdat_.DrawChipModel(g,building_,stageX+stageW/2,stageY+stageH-29-6,true);
				}
				g.PopClip();
				
				//production
				if(chipModel_.IsProduct() || chipModel_.id_ == 249) {
					// The production gauge appears only for a finished building that is not
					// upgrading. Model 249 measures grain eaten against five times its capacity;
					// other producers measure stock_ against GetValue(true).
					if(building_ != null && !building_.IsConstructing() && !building_.isUpgrade_) {
						long total;
						int max;
						int value;
						if(chipModel_.id_ == 249) {
							max = building_.GetHenEatGrain() * 5;
							value = building_.hen_.eatGrain_;
							total = building_.GetHenEggTime() * 5;
						} else {
							total = chipModel_.GetProductTime(1);
							max = building_.GetValue(true, -1);
							value = building_.stock_;
						}
						// Remaining time is the unfilled fraction of one cycle minus the time
						// since the last update. Example: max 10, value 4, cycle 60000 ms gives
						// 6*60000/10 = 36000, and 6000 ms elapsed leaves 30000.
						total = (max - value) * total / max - (AppData.GetTimeMillis() - building_.lastUpdateTime_);
						if(building_.speedUp_) {
							// With speed-up active, speedUpTime_ is taken off, clamped by
							// AppData.ClampMax against half of the remaining time.
							total -= AppData.ClampMax(building_.speedUpTime_,total/2);
						}
						
						int itemX = stageX;
						int itemY = stageY-1;
						if(chipModel_.id_ == 249) {//backyard hen house
							// Matrix scaling is pushed around each icon draw and popped right
							// after, so the gauge and timer that follow draw at normal scale.
							g.PushMatrix(Matrix.ScaleTemporary(0.75f,0.75f,0,0));
							apdat_.DrawIcon(g,itemX-1,itemY-1,apdat_.eggItemData_[0],false,false);
							g.PopMatrix();
						} else {
							g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
							apdat_.resGame_.DrawSebAnchor(g,itemX+5,itemY+3,131,
											chipModel_.productType_,2);
							g.PopMatrix();
						}
						itemX += 10;
						apdat_.DrawGauge(g,itemX,itemY,stageX+stageW-itemX,value,max,0);
						if(total > 0) {
							g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
							// The timer is drawn only while time remains; a zero or negative total
							// shows just the gauge.
							apdat_.DrawTimeDigital(g,stageX+stageW-3,(itemY+4.5f),total,4);
							g.PopMatrix();
						}
					}
				}
				
				if(chipModel_.id_ == 221 && building_ != null
				   && !building_.IsConstructing() && !building_.isUpgrade_) {
					// Starting from tomorrow, the weekday index cal[3] moves forward modulo 7
					// until it equals a SPONSOR_DAY entry minus one, so SPONSOR_DAY holds 1-based
					// weekdays. Example: today 5 and SPONSOR_DAY {1} check 6, then 0, giving
					// addDay 0.
					int[] cal = apdat_.GetCalendar((int[])null,false);
					int addDay = -1;
					while(addDay == -1) {
						cal[3] = (cal[3]+1)%7;
						
						for(int i = 0; i < SponsorData.SPONSOR_DAY.Length; i++) {
							if(SponsorData.SPONSOR_DAY[i]-1 == cal[3]) {
								addDay = cal[3];
								break;
							}
						}
					}
					// The balloon names the next matching weekday through AppData.WEEKS[addDay].
					Balloon b = new Balloon(LT("次回 <0>曜日",LT(AppData.WEEKS[addDay]).Trim()),-15972869);
					b.Draw(g,stageX+stageW/2,stageY+5);
				}
				
				// A positive value1_ plays effect sprite 83 one frame per draw, starting at frame
				// 0. value1_ keeps growing after the last frame but nothing more is drawn.
				if(value1_ > 0) {
					int effFrame = value1_ - 1;
					if(effFrame < apdat_.resCom_.seb[83].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g,stageX+stageW/2,stageY+stageH-29-6,83,effFrame);
					}
					value1_++;
				}
				
				//レベル
				apdat_.resCom_.DrawSeb(g,stageX+2,stageY+stageH-13+1,50);
				// The level badge sits in the bottom-left corner of the stage box, with the number
				// 18 pixels to the right of the icon.
				apdat_.DrawNumImage(g,80,level,stageX+2+18,(stageY+stageH+1)-13,0,0);
				
				//詳細説明
				boxHeaderY = window[6]+13;
				// textLine counts the workTask_ entries of model 208's lab task. When it is above
				// zero, the effect/bonus rows are skipped and the training panels are drawn
				// instead.
				int textLine = 0;
				if(chipModel_.id_ == 208 && building_ != null && building_.laboTask_ != null) {
					textLine = building_.laboTask_.workTask_.Size();
				}
				
				g.PushFont(10);
				
				drawY = boxHeaderY;
				if(building_ == null) {
					drawY += 4;
				}
				
				// If both construction and a lab task are active, the lab task's remaining time
				// and label overwrite the construction ones. timeMedal is computed only for a
				// positive remaining time.
				if(building_ != null) {
					if( building_.IsConstructing() ) {
						restTime = building_.model_.GetBuildTime() - building_.progressConstructTime_;
						lavelUpText = LT("<0> 完成まで",building_.model_.name_);
					}
					if(building_.laboTask_ != null && building_.laboTask_.type_ != -1) {
						int type = building_.laboTask_.type_;
						restTime = building_.laboTask_.GetRemainingTime();
						if(type == 0) {
							lavelUpText = LT("<0>進化 完了まで",building_.laboTask_.target_.Get<TechnologyData>().name_);
						} else if(type == 1) {
							lavelUpText = LT("教育 完了まで");
						}
						
					}
					if(restTime > 0) {
						timeMedal = game.factory.TimeManager.GetSkipTimeMedal(restTime);
					}
				}
				
				// The detail column runs from drawX to 10 pixels inside the right edge; rowX
				// starts 2 pixels further left so the frames enclose the text.
				int drawW = window[7]-10-drawX;
				
				int rowX = drawX-2;
				int rowW = drawX+drawW-rowX;
				
				int rowY = drawY-4;
				int rowH = 17;
				
				// Two stacked 17-pixel rows share one outline. The 1-pixel line at tabW-1 splits a
				// 42-pixel label column from the values, and spans both rows (rowH*2-1).
				if(chipModel_.environment_ != -1 && textLine <= 0) {
					int tabW = 42;
					g.SetColor(206,187,153);
					g.DrawRect2(rowX,rowY,rowW,rowH);
					g.DrawRect2(rowX,rowY+rowH-1,rowW,rowH);
					g.FillRect(rowX+tabW-1,rowY,1,rowH*2-1);
					
					g.SetColor(60,100,200);
					g.DrawText(chipModel_.effName_,rowX+2,drawY,tabW-4,2);
					g.DrawText(LT("ﾎﾞｰﾅｽ"),rowX+2,drawY+16,tabW-4,2);
					int textX = rowX+tabW+2;
					int textX2 = drawX+drawW-4;
					// The crop item is used for producers; otherwise the stock item. If neither
					// exists, the value is shown as a number with effUnit_.
					data.ItemData itemData = chipModel_.IsProduct() ? chipModel_.GetCropItem() : null;
					if(itemData == null) {
						itemData = chipModel_.GetStockItem();
					}
					
					// Item id 0 is formatted by its own GetNumText and shown without an icon;
					// other items are shown with a 0.75-scale icon before the number.
					if(itemData != null && itemData.id_ == 0) {//お金
						g.SetColor(30,30,30);
						g.DrawText(itemData.GetNumText(itemValue),textX,drawY,textX2-textX,4);
					} else {
						string num = string.Empty;
						if(itemData != null) {
							num = itemData.GetNumText(itemValue);
						} else {
							num = Comma(itemValue) + chipModel_.effUnit_;
						}
						
						if(itemData != null) {
							g.PushMatrix(Matrix.ScaleTemporary(0.75f,0.75f,0,0));
							apdat_.DrawIcon(g,textX,drawY-2,itemData,false,false);
							g.PopMatrix();
						}
						
						g.SetColor(30,30,30);
						g.DrawText(num,textX,drawY,textX2-textX,4);
					}
					
					// The bonus row is filled only for a placed building with a positive
					// environment bonus, using the same item formatting as the value above.
					if(building_ != null) {
						int bonus = building_.GetEnvironmentBonus();
						if(bonus > 0) {
							string bonusNum = string.Empty;
							if(itemData != null) {
								bonusNum = itemData.GetNumText(bonus);
							} else {
								bonusNum = Comma(bonus)+building_.model_.effUnit_;
							}
							g.SetColor(0,0,255);
							g.DrawText("+"+bonusNum,textX,drawY+16,textX2-textX,4);
						}
					}
				}
				
				// Models 206, 207, 250 and 214 intentionally draw nothing in this detail slot.
				if(chipModel_.id_ == 206 || chipModel_.id_ == 207 || chipModel_.id_ == 250) {

				} else if(chipModel_.id_ == 215) {

					// Model 215 shows its own value, then the overall car count against the
					// maximum, as text and as a gauge between drawX+25 and 60 pixels from the
					// right edge.
					g.SetColor(60,100,200);
					g.DrawString(chipModel_.effName_,drawX,drawY);
					g.SetColor(30,30,30);
					g.DrawString(Comma(itemValue2),window[7]-10,drawY,4);
					
					drawY += 16;
					g.SetColor(60,100,200);
					g.DrawString(LT("全体"),drawX,drawY);
					g.SetColor(30,30,30);
					g.DrawString(LT("<0>/<1>台",apdat_.GetCarTotal()+"\t"+apdat_.GetCarMax()),window[7]-10,drawY,4);
					
					int gaugeX = drawX+25;
					int gaugeW = window[7]-60-gaugeX;
					apdat_.DrawGauge(g,gaugeX,drawY-1,gaugeW,apdat_.GetCarTotal(),apdat_.GetCarMax(),0);
					
				} else if(chipModel_.id_ == 214) {
				} else if(chipModel_.id_ == 204) {
					ItemData banana = apdat_.itemData_[200];
					apdat_.DrawIcon(g,drawX,drawY-4,banana,false,false);
					string bananaText = "ﾊﾞﾅﾅ ";
					// If LT returns the label unchanged, no translation exists and the banana
					// item's own name is shown; otherwise the translated label is used.
					if(bananaText == LT(bananaText)) {
						bananaText = banana.name_;
					} else {
						bananaText = LT(bananaText);
					}
					g.SetColor(60,100,200);
					g.DrawString(bananaText,drawX+20,drawY);
					g.SetColor(30,30,30);
					g.DrawString(banana.GetNumText(banana.GetStock()),window[7]-10,drawY,4);
					
					drawY += 16;
					g.SetColor(60,100,200);
					g.DrawString(LT("進化可能"),drawX,drawY);
					int count = 0;
					// Counts non-null technologies whose level is still below GetLevelLimit(null).
					for(int i = 0; i < apdat_.technologyData_.Length; i++) {
						TechnologyData techData = apdat_.technologyData_[i];
						if(techData != null) {
							if(techData.level_ < techData.GetLevelLimit(null)) {
								count++;
							}
						}
					}

					g.SetColor(30,30,30);
					g.DrawString(LT("<0>件",count),window[7]-10,drawY,4);
				} else if(chipModel_.id_ == 208 && textLine > 0) {//ジム
					g.SetColor(60,100,200);
					g.DrawString(LT("訓練中のﾒｶﾆｯｸ"),drawX,drawY);
					drawY += 16;
					
					LaboTask task = null;
					if(building_ != null) {
						task = building_.laboTask_;
					}
					for(int i = 0, mechaNum = chipModel_.GetMecTrainings(); i < mechaNum; i++) {
						int[] work = null;
						if(task != null && i < task.workTask_.Size()) {
							work = (int[])task.workTask_.ElementAt(i);
						}
						
						int panelX = drawX+i*19+1;
						apdat_.resCom_.DrawSeb(g,panelX,drawY-2,97, ((work != null && work[8] != -1) ? 1 : 0));
						if(work != null && work[8] != -1) {
							g.PushClip(panelX,drawY-2,16,16);
							apdat_.DrawChara(g,panelX+8,drawY-2+15,0,2,apdat_.characters_[work[8]],0,-1);
							g.PopClip();
						}
					}
				}
				
				// The task progress bar sits near the bottom of the stage box. The width of bar
				// sprite 91 centers the label and time. The time is laid out as a 10-pixel icon
				// plus its text, centered on the bar.
				if(lavelUpText != null) {
					drawY = stageY+stageH-31;
					
					g.PushFont(8);
					int barW = apdat_.resGame_.seb[91].GetBoundingRect()[2];
					
					int iconX = drawX;
					int iconY = drawY;
					apdat_.resGame_.DrawSebAnchor(g,iconX+barW/2,iconY,91,0,2);
					g.SetColor(60,100,200);
					g.DrawString(lavelUpText,iconX+barW/2,iconY+7,2);
					
					string timeText = AppData.GetTimeTextUnit(restTime,true,4,true,' ');
					int unitTextWidth = 10 + g.StringWidth(timeText);
					int unitX = iconX+barW/2-unitTextWidth/2;
					
					g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
					apdat_.resCom_.DrawSeb(g,unitX,iconY+7+14.5f,94);
					g.PopMatrix();
					unitX += 10;
					g.SetColor(30,30,30);
					g.DrawString(timeText,unitX,iconY+7+14);
					
					g.PopFont();
				}

				// The catalog view shows stock count (only for models with flag 64), build time,
				// and cost. The cost turns red when CheckMoney fails.
				if(building_ == null) {
					//明細下枠
					drawY = stageY+stageH-31+4;
					int textRight = window[7]-55;
					int textY = drawY;
					g.SetColor(60,100,200);
					g.DrawText(LT("施設在庫"),drawX,textY,50,0);
					g.SetColor(30,30,30);
					if(chipModel_.Check(64L)) {
						g.DrawString(LT("<0>個",chipModel_.GetStockNum()),textRight,textY,4);
					} else {
						g.DrawString("-",textRight,textY,4);
					}
					
					g.SetColor(60,100,200);
					g.DrawText(LT("建築時間"),drawX,drawY+16,34,0);
					g.SetColor(30,30,30);
					if(chipModel_.GetBuildTime() > 0) {
						g.DrawString(AppData.GetTimeTextUnit(chipModel_.GetBuildTime(),false,1,false,' '),textRight,drawY+16,4);
					} else {
						g.DrawString("-",textRight,drawY+16,4);
					}
					
					textRight += 5;
					// The cost column is centered between textRight+5 and 5 pixels inside the
					// right edge.
					int textX = textRight+(window[7]-5-textRight)/2;
					g.SetColor(60,100,200);
					g.DrawString(LT("費用"),textX,textY,2);
					g.SetColor(30,30,30);
					if(!apdat_.CheckMoney(chipModel_.buildCost_)) {
						g.SetColor(255,0,0);
					}
					g.DrawString(YEN(chipModel_.buildCost_),textX,drawY+16,2);
					
				}
				
				// The lower explanation area starts 35 pixels above the window bottom; a model 221
				// building with a sponsor shows the sponsor summary here instead.
				boxHeaderY = window[8]-35;
				if(chipModel_.id_ == 221 && building_ != null && building_.GetSponsor() != null) {
					SponsorData data = building_.GetSponsor();
					
					int textX = window[9]+10+40+10;
					g.SetColor(Graphics.GetColorOfRGB(60,100,200));
					g.DrawText(LT("ｽﾎﾟﾝｻｰ料"),window[9]+10,boxHeaderY,45,0);
					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					g.DrawString(YEN(data.GetBasePay()),textX,boxHeaderY);
					
					drawX = textX+70;
					// The next reward icon is shown only while rewardsGet_ is less than the number
					// of rewards; once all are collected, the gauge is drawn alone.
					if(data.rewardsGet_ < data.rewards_.Length) {
						ItemData item = apdat_.itemData_[data.rewards_[data.rewardsGet_][0]];
						apdat_.DrawIcon(g,drawX,boxHeaderY-4,item,false,false);
					}
					
					drawX = drawX+18;
					apdat_.DrawSebGauge(g,drawX,boxHeaderY,window[7]-10-drawX,66,
						data.satisfaction_,data.GetSatisfactionMax(),4,3);
					
					boxHeaderY += 14;
					g.SetColor(Graphics.GetColorOfRGB(60,100,200));
					g.DrawString(LT("契約特典"),boxTopY,boxHeaderY);
					string benefit = data.GetBenefitExplain();
					g.SetColor(30,30,30);
					if(benefit != null) {
						g.DrawText(data.GetBenefitExplain(),textX,boxHeaderY,window[7]-textX,0);
					}
				} else {
					TextLayout.Draw(g,chipModel_.explain_,window[9]+5,boxHeaderY,window[10]-10,28,Graphics.GetColorOfRGB(30,30,30),4,34); 
				}
				
				g.PopFont();
				
				boxHeaderY = GetBoxFooterY(window[8]);
				// Footer commands for a placed building. A running task always takes priority and
				// shows the instant-finish button with the medal cost.
				if(building_ != null) {
					if(lavelUpText != null) {
						string comText = LT("いますぐ完了");
						int itemIconW = 15;
						// The medal number width is its digit count times the width of digit
						// sprite 92, plus 2. The group is centered on x 120, the center used by
						// the other single footer commands.
						int itemNumW = Util.GetNumFigures(timeMedal)*(apdat_.resCom_.seb[92].GetBoundingRect()[2])+2;
						int totalW = itemIconW+itemNumW+g.StringWidth(comText);
						
						int commandX = 120-totalW/2;
						int[] rect = DrawCommand(g,"",commandX-5,boxHeaderY,totalW+10,2,true,false);
						GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
						
						g.PushMatrix(Matrix.ScaleTemporary(0.88f,0.88f,0,0));
						apdat_.DrawMedal(g,commandX,boxHeaderY-1,0.5f);
						g.PopMatrix();
						commandX += itemIconW;
						apdat_.DrawNumImage(g,92,timeMedal,(float)commandX,(float)boxHeaderY,0,0);
						commandX += itemNumW;
	
						g.SetColor(0,0,0);
						g.DrawString(comText,commandX,boxHeaderY);
					} else {
						//明細ボタン
						bool upgradeFlag = building_.isUpgrade_;
						// Each branch below draws one footer command. Grey text marks an empty
						// list, but its touch area is still registered.
						if(!linkGate) {
							g.SetColor(255,0,0);
							g.DrawString(LT("入り口から辿りつけません"),120,boxHeaderY,2);
						} else if(building_.model_.id_ == 215) {
							g.SetColor(0,0,0);
							if(apdat_.GetCarTotal() <= 0) {
								g.SetColor(128,128,128);
							}
							int[] rect = DrawCommand(g,LT("車の一覧"),120,boxHeaderY,2,true,10,false);
							GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
							// Models 215 and 214 clear upgradeFlag so that the upgrading notice is
							// not drawn over their list buttons.
							upgradeFlag = false;
						} else if(building_.model_.id_ == 214) {
							g.SetColor(0,0,0);
							if(store_.GetTotal() <= 0) {
								g.SetColor(128,128,128);
							}
							int[] rect = DrawCommand(g,LT("持ち物の一覧"),120,boxHeaderY,2,true,10,false);
							GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
							upgradeFlag = false;
						} else if(building_.model_.id_ == 221 && !building_.isUpgrade_) {
							SponsorData data = building_.GetSponsor();
							if(data == null) {
								g.SetColor(0,0,0);
								int[] rect = DrawCommand(g,LT("スポンサーを探す"),120,boxHeaderY,2,true,10,false);
								GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
							} else {
								// The category is wrapped in a colour markup tag, so only the
								// category part is tinted and the sponsor name keeps the selection
								// text colour.
								string text = "<co=60,100,200>"+LT(SponsorData.BUSINESS_CATEGORY[data.business_])+"</co> "+data.name_;
								int itemWidth = g.StringWidth(text)+15;
								int itemX = 120-itemWidth/2;
								int itemY = boxHeaderY;
								g.SetColor(AppData.COLOR_SELECT_BG);
								g.FillRect(itemX-1,itemY-1,itemWidth+2,14);
								g.PushMatrix(Matrix.ScaleTemporary(0.75f,0.75f,0,0));
								apdat_.DrawIcon(g,itemX,itemY,data);
								g.PopMatrix();
								g.SetColor(AppData.COLOR_SELECT_TEXT);
								g.DrawString(text,itemX+15,itemY);
								GameView.AddTouch(g,2,itemX-1,itemY-1,itemWidth+2,14);
							}
						} else if(building_.model_.id_ == 208 && !building_.isUpgrade_) {//ジム
							int chMec = 0;
							string text = LT("ﾒｶﾆｯｸを教育する");
							foreach(Group group in apdat_.groups_) {
								chMec += group.mechanic_.Size();
							}
							g.SetColor(0,0,0);
							if(chMec <= 0) {
								g.SetColor(128,128,128);
							}
							int[] rect = DrawCommand(g,text,120,boxHeaderY,2,true,10,false);
							GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
						} else if(building_.model_.id_ == 204 && !building_.isUpgrade_) {
							// An idle lab (type -1) offers the evolve command; a busy one offers
							// finishing it now for the medal cost of its remaining time.
							if(building_.laboTask_.type_ == -1) {
								g.SetColor(0,0,0);
								int[] rect = DrawCommand(g,LT("ﾃｸﾉﾛｼﾞｰを進化"),120,boxHeaderY,2,true,10,false);
								GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
							} else {
								string text = LT("で完了");
								int totalMedal = game.factory.TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
								int itemIconW = 18;
								int itemNumW = Util.GetNumFigures(totalMedal)*(apdat_.resCom_.seb[92].GetBoundingRect()[2])+1;
								int totalW = itemIconW+itemNumW+g.StringWidth(text);
								
								int commandX = 120-totalW/2;
								int[] commandRect = DrawCommand(g,"",commandX-10,boxHeaderY,totalW+10*2,2,true,true);
								apdat_.DrawMedal(g,commandX,boxHeaderY-2,0.5f);
								commandX += itemIconW;
								apdat_.DrawNumImage(g,92,totalMedal,(float)commandX,(float)boxHeaderY,0,0);
								commandX += itemNumW+2;
								g.SetColor(AppData.COLOR_COMMAND_TEXT);
								g.DrawString(text,commandX,boxHeaderY);
								GameView.AddTouch(g,2,commandRect[0],commandRect[1],commandRect[2],commandRect[3]);
							}
						} else if(building_.model_.Check(33554432L) && !building_.isUpgrade_) {
							if(building_.isToggle_) {
								string toggleText = LT("起動中");
								// Appends 0 to 3 dots, one more every 4 loop ticks, for a simple
								// animated indicator.
								for(int i = 0; i < (loopCounter_/4)%4; i++) {
									toggleText += ".";
								}
								g.SetColor(60,100,200);
								g.DrawString(toggleText,window[9]+10,boxHeaderY);
								
								long restTime2 = building_.GetPowerUpLaboTime() - building_.toggleProgTime_;
								g.SetColor(30,30,30);
								g.DrawString(AppData.GetTimeText(restTime2),window[7]-10,boxHeaderY,4);
							} else {
								// Two split buttons show their costs: one for this building, one
								// for all through GetAllPowerLaboCost. The index is ORed into
								// 1376256, and select2_ chooses the highlighted one.
								for(int i = 0; i < 2; i++) {
									int[] commandRect = apdat_.GetEvenlyDivisionArea(window[9],window[7],0,i,2,true);
									string comText = string.Empty;
									int cost = 0;
									if(i == 0) {
										comText = LT("起動する");
										cost = building_.GetPowerUpLaboCost();
									} else {
										comText = LT("全て起動");
										cost = GetAllPowerLaboCost();
									}
									g.SetColor(0,0,0);
									int[] rect = DrawCommandPoint(g,commandRect[2],boxHeaderY,cost,comText,1,2,select2_ == i);
									GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3],1376256 | i);
								}
							}
						} else if(building_.IsProduct() && !building_.isUpgrade_) {
							ItemData item = building_.model_.GetCropItem();
							if(item != null) {
								apdat_.DrawIcon(g,window[9]+5,boxHeaderY-2,item,false,false);
								g.SetColor(30,30,30);
								g.DrawString(item.GetNumText(building_.stock_),window[9]+5+20,boxHeaderY);
							}
							g.SetColor(0,0,0);
							if(building_.stock_ <= 0) {
								g.SetColor(128,128,128);
							}
							int[] rect = DrawCommand(g,LT("回収する"),150,boxHeaderY,2,true,10,false);
							GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
						} else if(!building_.isUpgrade_) {
							g.SetColor(0,0,0);
							// Model 249 with grain below its maximum offers two split buttons;
							// otherwise a single close command is shown.
							if(building_.model_.id_ == 249 && apdat_.GetGrain() < apdat_.GetGrainMax()) {
								for(int i = 0; i < 2; i++) {
									string comText = i == 0 ? LT("<pic=icon,199>お店で買う") : LT("<pic=flag>対戦でｹﾞｯﾄ!!");
									int[] commandRect = apdat_.GetEvenlyDivisionArea(window[9],window[7],0,i,2,true);
									int[] rect = DrawCommand(g,comText,commandRect[2],boxHeaderY,2,select_ == i,5,false);
									GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3],131072 | i);
								}
							} else {
								int[] rect = DrawCommand(g,LT("閉じる"),120,boxHeaderY,2,true,10,false);
								GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
							}
						}
						
						// Drawn after the command, so the upgrading notice sits on top of the
						// footer.
						if(upgradeFlag) {
							g.SetColor(60,100,200);
							g.DrawString(LT("アップグレード中です"),120,boxHeaderY,2);
						}
					}
				}
			}
			// The name band is reset to the header row. Leveled non-scene buildings with an
			// environment value get the name centered at 80 and the environment at the right;
			// everything else centers the name at 120.
			boxHeaderY = GetBoxHeaderY(window[6]);
			if(!chipModel_.Check(1048576L) && chipModel_.environment_ != -1 && building_ != null) {
				int stringW1 = g.StringWidth(tileName);
				g.SetColor(245,245,245,128);
				g.FillRect(80-stringW1/2-1,boxHeaderY-1,stringW1+2,14);
				g.SetColor(30,30,30);
				g.DrawString(tileName,80,boxHeaderY,2);
				g.SetColor(60,100,200);
				g.DrawString(LT("環境"),window[7]-40,boxHeaderY,4);
				apdat_.DrawNumImage(g,121,building_.environment_,window[7]-5,boxHeaderY,0,4);
			} else {
				int stringW1 = g.StringWidth(tileName);
				g.SetColor(245,245,245,128);
				g.FillRect(120-stringW1/2-1,boxHeaderY-1,stringW1+2,14);
				g.SetColor(30,30,30);
				g.DrawString(tileName,120,boxHeaderY,2);
			}
			
			//アップグレード
			if(lavelUpText == null && building_ != null
			   && !building_.IsConstructing() && building_.model_.HasLevel()) {
				// The highlight reads touch id 33, the same id the upgrade area registers below,
				// so it reflects the area registered on an earlier draw.
				bool touch = view_.CheckTouch(33,0);
				bool upgrade = apdat_.Check(65536);
				
				// At or above the level maximum the upgrade is treated as unavailable, and
				// IsUpgradePossible is never asked.
				if(upgrade && building_.level_ >= building_.model_.GetLevelMax()) {
					upgrade = false;
				}
				bool upgradePossible = false;
				if(upgrade) {
					upgradePossible = building_.IsUpgradePossible();
				}
				// Bar frame: 0 or 1 by upgradePossible, 2 while upgrading, 3 when the upgrade
				// condition fails or no carpenter is idle; the later checks override the first
				// choice.
				int baseFrame = upgradePossible ? 1 : 0;
				if(building_.isUpgrade_) {
					baseFrame = 2;
				} else if(!building_.CheckUpgradeCondition()) {
					baseFrame = 3;
				} else if(apdat_.GetIdleCarpenters() <= 0) {
					baseFrame = 3;
				}
				short[] rect = apdat_.resGame_.seb[38].GetBoundingRect();
				drawX = stageX+stageW+10;
				drawY = stageY+stageH-31;
				
				int upgY = drawY;
				
				int cursolX = drawX+(window[7]-10-drawX)/2;
				// Buildings with flag 1048576 have no stage column, so the bar moves to the
				// footer, centered at x 120.
				if(building_.Check(1048576)) {
					cursolX = 120;
					upgY = GetBoxFooterY(window[8]);
				}
				
				// The bar's inner text span is its bounding rect around cursolX, inset 10 pixels
				// per side. Example: rect x 0, width 100 and cursolX 150 give 110 to 190.
				int barLeftX = (cursolX)+(rect[0]-rect[2]/2)+10;
				int barRightX = (cursolX)+(rect[0]+rect[2]/2)-10;
				
				apdat_.resGame_.DrawSebAnchor(g,cursolX,upgY+rect[3]/2,38,baseFrame,34);

				g.PushFont(9);
				
				int drawY2 = upgY+7;
				int drawY3 = upgY+18;
				
				if(building_.isUpgrade_) {
					string text = LT("アップグレード中");
					// Always adds exactly three characters, with dots padded by spaces, so the
					// centered text keeps the same width while the dots animate.
					for(int i = 0; i < 3; i++) {
						if(i < (loopCounter_/4)%4) {
							text += ".";
						} else {
							text += " ";
						}
					}
					// Progress as a whole percent: 30000 of 120000 ms shows 25%.
					text = text+(int)(building_.progressUpgradeTime_*100/building_.GetUpgradeTime(-1))+"%";
					
					g.SetColor(255,255,255);
					g.DrawStringBold(text,cursolX,drawY2,Graphics.GetColorOfRGB(60,100,200),2);
					
					long restTime2 = building_.GetUpgradeTime(-1)-building_.progressUpgradeTime_;
					string restTimeText = AppData.GetTimeTextUnit(restTime2,true,2,false,' ');
					
					int iconSpace = 2;
					drawX = barLeftX;
					
					g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
					apdat_.resCom_.DrawSeb(g,drawX,drawY3+1,94);
					g.PopMatrix();
					drawX += 7+iconSpace;
					g.SetColor(30,30,30);
					g.DrawString(restTimeText,drawX,drawY3);
					
					drawX = barRightX+13;
					int[] rect2 = apdat_.resGame_.seb[38].GetSprite(1,0);
					int[] rect2Location = Graphics.GetAnchorPosition(drawX,drawY3,rect2[4]/2,rect2[5]/2,4);
					
					if(upgradePossible) {
						// The instant-finish touch is registered only when the upgrade is
						// possible, using half the bar rect to match the 0.5-scaled sprite.
						GameView.AddTouch(g,33,rect2Location[0]+rect[0],rect2Location[1]+rect[1],rect[2]/2,rect[3]/2,0
							,TouchOption.Create(1024).Keys(33554432));
					}
					
					// The local coordinate block must end with EndLocalCoordination after the
					// nested matrix, font and render-mode pops.
					g.BeginLocalCoordination(ref rect2Location[0],ref rect2Location[1]);
					g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
					apdat_.resGame_.DrawSeb(g,rect2Location[0],rect2Location[1],38,1);
					g.PopMatrix();
					
					g.PushFont(6);
					text = LT("で完了");
					int totalMedal = game.factory.TimeManager.GetSkipTimeMedal(restTime2);
					// Digit scale fits the number into about 19.2 pixels at 8 per digit, capped at
					// 0.8: one to three digits stay 0.8, and four digits give 0.6.
					float scaleMedal = AppData.ClampMax(19.2f/(Util.GetNumFigures(totalMedal)*8),0.8f);
					int itemIconW = 11;
					int itemNumW = (int)(Util.GetNumFigures(totalMedal)*(apdat_.resCom_.seb[92].GetBoundingRect()[2])*scaleMedal);
					int totalW = itemIconW+itemNumW+g.StringWidth(text);
					int totalX = rect2Location[0]+rect2[4]/4-totalW/2;
					
					g.PushMatrix(Matrix.ScaleTemporary(0.3f,0.3f,0,0));
					apdat_.resCom_.DrawSeb(g,totalX,rect2Location[1]+3,91,1);
					g.PopMatrix();
					
					totalX += itemIconW;
					g.PushMatrix(Matrix.ScaleTemporary(scaleMedal,scaleMedal,0,0));
					// Shifts smaller digits down to keep them vertically centered: scale 0.8 adds
					// 0, and scale 0.6 adds (9.6-7.2)/2 = 1.2.
					apdat_.DrawNumImage(g,92,totalMedal,totalX,rect2Location[1]+3+(9.6f-12*scaleMedal)/2,0,0);
					g.PopMatrix();

					totalX += itemNumW;
					g.SetColor(0,0,0);
					g.DrawString(text,totalX,rect2Location[1]+3+3);

					g.PopFont();
					if(touch) {
						// The touched highlight redraws the sprite with pushed render and blend
						// modes; they are popped in reverse order.
						g.PushRenderMode(1,128,128);
						g.PushBlendMode(1,0xff,0xff,0xff,0xff);
						g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
						apdat_.resGame_.DrawSeb(g,rect2Location[0],rect2Location[1],38,1);
						g.PopMatrix();
						g.PopBlendMode();
						g.PopRenderMode();
					}
					g.EndLocalCoordination();
				} else {
					EntryData data = null;
					bool condition = building_.CheckUpgradeCondition(out data);
					bool carpenter = apdat_.GetIdleCarpenters() > 0;
					
					g.SetColor(255,255,255);
					int upgradeTextColor = upgradePossible ? Graphics.GetColorOfRGB(60,100,200) :
										Graphics.GetColorOfRGB(128,128,128);
					// The label shifts 5 pixels right when no carpenter is free, to make room for
					// the carpenter icon drawn at the left of the warning.
					g.DrawStringBold(LT("アップグレード！"),cursolX+(carpenter ? 0: 5),drawY2,upgradeTextColor,2);
					g.PushFont(8);
					// Reasons are checked in order: upgrade unavailable (nothing more), no idle
					// carpenter, an unmet conquest condition, and finally the time and cost line.
					if(!upgrade) {
					} else if(!carpenter) {
						barLeftX += 10;
						g.SetColor(30,30,30);
						g.DrawText(LT("全ての<0>が作業中",apdat_.chipModels_[246].name_),barLeftX,drawY3,(barRightX-barLeftX),2);
						
						apdat_.resCom_.DrawSebAnchor(g,barLeftX-1,drawY3+5,149,0,68);
					} else if(!condition) {
						g.SetColor(30,30,30);
						g.DrawText(LT("<0>制覇が必要",data.GetName(false,-1)),barLeftX,drawY3,(barRightX-barLeftX),2);
					} else {
						string costText = YEN(building_.GetUpgradeCost(-1));
						string timeText = AppData.GetTimeTextUnit(building_.GetUpgradeTime(-1),true,2,false,' ');
						int iconSpace = 2;
						int spaceW = 10;
						// Width of two icon-plus-text groups (7-pixel icon, 2-pixel gap) separated
						// by 10 pixels, so the pair can be centered on cursolX.
						int totalW = 7+iconSpace+g.StringWidth(timeText)+spaceW+(7+iconSpace+g.StringWidth(costText));
						drawX = cursolX-totalW/2;
						
						//建築時間
						g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
						apdat_.resCom_.DrawSeb(g,drawX,drawY3+1,94);
						g.PopMatrix();
						drawX += 7+iconSpace;
						g.SetColor(30,30,30);
						g.DrawString(timeText,drawX,drawY3);
						//費用
						drawX += g.StringWidth(timeText)+spaceW;
						g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0,0));
						apdat_.resCom_.DrawSeb(g,drawX,drawY3+1,93);
						g.PopMatrix();
						drawX += 7+iconSpace;
						g.SetColor(30,30,30);
						// The cost turns red when CheckMoney fails, but the touch area below still
						// depends only on upgradePossible.
						if(!apdat_.CheckMoney(building_.GetUpgradeCost(-1))) {
							g.SetColor(255,0,0);
						}
						g.DrawString(costText,drawX,drawY3);
						drawX += g.StringWidth(costText)+spaceW;
						
						if(upgradePossible) {
							GameView.AddTouch(g,33,cursolX+(rect[0]-rect[2]/2),upgY+rect[1],rect[2],rect[3],0
								,TouchOption.Create(1024).Keys(33554432));
						}
						
						if(touch) {
							g.PushRenderMode(1,128,128);
							g.PushBlendMode(1,0xff,0xff,0xff,0xff);
							apdat_.resGame_.DrawSebAnchor(g,cursolX,upgY,38,baseFrame,2);
							g.PopBlendMode();
							g.PopRenderMode();
						}
					}
					g.PopFont();
				}
				// Closes the font pushed at 9 before the upgrade text; the inner font pushes are
				// popped inside each branch.
				g.PopFont();
			}
		
			// The build button appears only in the catalog view and only while arg1_ is 0. Greying
			// for no stock or no idle carpenter changes only the colour; the touch is registered
			// either way.
			if(building_ == null && arg1_ == 0) {
				boxHeaderY = GetBoxFooterY(window[8]);
				g.SetColor(0,0,0);
				if(chipModel_.Check(64L) && chipModel_.GetStockNum() <= 0) {
					g.SetColor(128,128,128);
				}
				if(apdat_.GetIdleCarpenters() <= 0 && chipModel_.GetBuildTime() > 0) {
					g.SetColor(128,128,128);
				}
				int[] rect = DrawCommand(g,LT("建築する"),120,boxHeaderY,2,true,10,false);
				GameView.AddTouch(g,2,rect[0],rect[1],rect[2],rect[3]);
			}
			
			//タブ以下の操作無効
			if(building_ != null && chipModel_.Check(8589934592L) && entryTabIgnore == false) {
				// Registered without a rectangle, it adds a tab-blocking touch for models with
				// flag 8589934592, unless the one-time car choice above is shown.
				GameView.AddTouch(3,0,TouchOption.Create().Keys(4194304));
			}
			
			// Only model 272, and only when MyFormBase.Jp() is true, gets an extra 38x38 image at
			// the window's left-bottom corner, which opens TYPE_OFFERLIST.
			if(chipModel_.id_ == 272) {
				if(MyFormBase.Jp()) {
					int[] imageData = apdat_.resGame_.seb[153].GetSprite(0,0);
					int ax = window[3]+1;
					int ay = window[8]+1;
					g.DrawScaledImage(apdat_.resGame_.img[imageData[1]],ax,ay,38,38,imageData[2],imageData[3],imageData[4],imageData[5]);
					
					GameView.AddTouch(g,TYPE_OFFERLIST,ax,ay,38,38,1000,TouchOption.Create(3072));
				}
			}
		}
	}
}
