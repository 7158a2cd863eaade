/*
 * Draws the race-list window for this form, choosing a row layout from the tab type of the current
 * page: single-line races, two-line grand prix entries, two-line head-to-head opponents, or a team
 * ranking table. The window height is set from the longest tab, then the tabs are drawn with NEW
 * markers and touch regions, then up to LINE rows of list1_ from scrollValue_, then a footer that
 * describes the row at select_. Row values carry their kind: values of zero or more index
 * entryData_, -1 is the team-match or search row, -2 is the license row, and values of -100 or
 * less pick an online rival. Entries drawn here get read_ set, and touch regions are registered
 * with surface.GameView.AddTouch.
 */
using bririlin.unity.ui;
using java.lang;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void TYPE_ENTRY_LIST_Draw(bririlin.unity.ui.Graphics g)
		{
			// The window starts 196 high and loses 19 pixels for each row below six that the
			// tallest tab needs.
			int h = 196;
			int max_lane = 0;

			// A tab's row count is doubled for tab types 1 and 2 because their rows take two lines
			// (38 or 40 pixels against 19). For example, a grand prix tab with 3 entries counts as
			// 6.
			for(int i = 0; i < qlist1_.Length ; ++i ){
				int laneCount = qlist1_[i].Length;
				if(tabs_[i] == 1 ){
					laneCount *=2;
				}
				if(tabs_[i] == 2 ){
					laneCount *=2;
				}

				if( max_lane < laneCount){
					max_lane = laneCount;
				}

			}
			// max_lane is clamped to 4..6 before it is subtracted from 6. A max_lane of 2 becomes
			// 4, so h = 196 - 19*2 = 158. A max_lane of 9 becomes 6, so h stays 196.
			h -= 19*(6-main.AppData.Clamp(max_lane,4,6) );


			string title = LT("レースの一覧");
			if(type_ == TYPE_LVUP_RACE_LIST){
				title = LT("昇格可能なレースの一覧");
			}


			// The returned array gives the layout used below: right[9] and right[7] are the left
			// and right x of the list area, right[6] is the top of the box, right[8] is the
			// footer, right[10] is the tab strip width and right[11] is the box height.
			int[] right = DrawWindow(g, 218, h, title , 8, 24, 31,4);


			if( type_ == TYPE_ENTRY_LIST) apdat_.DrawChatButton(g,right[3],right[0]-28);

			int listStart = right[9]+10;

			int baseY = GetBoxHeaderY(right[6]);


			int[] list = list1_;
			// lane is the tab type of the visible page, and it selects the row layout in the loop
			// and the footer.
			int lane = tabs_[page_];

			// Two-line layouts (types 1 and 2) show 3 rows instead of 6, so a page keeps the same
			// height.
			int LINE = 6;
			if( lane == 1 ) LINE = LINE/2;
			if( lane == 2 ) LINE = LINE/2;

			data.EntryData source = null;
			// source is set only when save slot 23 holds an entry index. It supplies the label of
			// a type-3 tab and the record for the ranking lane.
			if( apdat_.save_.ints[23] != -1) source = apdat_.entryData_[apdat_.save_.ints[23]];

			DrawScroll(g,right,list.Length,LINE,0,131072);
			baseY = GetBoxHeaderY(right[6]);
			if(type_ == TYPE_LVUP_RACE_LIST){
				g.SetColor(60, 100, 200);
				g.DrawString(LT("昇格するレースを選んでください"),120,baseY,2);
			}else{
				// Each tab is a third of the strip. It is stepped by width-1 so neighbouring tabs
				// share a one-pixel border: with a width of 60, tabs start at 0, 59 and 118 past
				// right[9].
				int width = right[10]/3;
				int width2 = width-1;
				for(int pageCnt = 0 ; pageCnt < tabs_.Length; pageCnt++ ){
					int el_tabType = tabs_[pageCnt];
					int t_tabStartX = right[9]+ pageCnt*width2;
					int t_tabStartY = baseY - 4;
					int t_tabWidth = width;
					int t_tabHeight = 19;
					string t_tabText = string.Empty;

					// Types 0 to 2 label the tab with its entry count from qlist1_. Type 3 uses
					// the name of the source entry.
					if( el_tabType == 0 ){
						t_tabText = LT("ﾚｰｽ(<0>)",(long)qlist1_[pageCnt].Length);
					}else if( el_tabType == 1 ){
						t_tabText = LT("ｸﾞﾗﾝﾌﾟﾘ(<0>)",(long)qlist1_[pageCnt].Length);
					}else if( el_tabType == 2 ){
						t_tabText = LT("対戦(<0>)",(long)qlist1_[pageCnt].Length);
					}else if( el_tabType == 3 ){
						t_tabText = source.name_;
					}

					g.SetColor(141, 142, 77);
					g.FillRect(t_tabStartX,t_tabStartY,t_tabWidth,t_tabHeight);
					// The current tab gets a gradient fill. Other tabs get three nested dark
					// rectangles that form a bevel.
					if( pageCnt == page_ ){
						main.AppData.FillGradientRect(g, t_tabStartX+1, t_tabStartY+1, 
						                              t_tabWidth-2, t_tabHeight-2, 
						                              251, 213, 104, 
						                              248, 246, 223,0);
					}else{
						g.SetColor(33, 38, 37);
						g.FillRect(t_tabStartX+1, t_tabStartY+1, t_tabWidth-2, t_tabHeight-2);
						g.SetColor(73, 69, 61);
						g.FillRect(t_tabStartX+2, t_tabStartY+2, t_tabWidth-3, t_tabHeight-3);
						g.SetColor(48, 54, 54);
						g.FillRect(t_tabStartX+3, t_tabStartY+3, t_tabWidth-5, t_tabHeight-4);
					}


					if( pageCnt == page_ ){
						g.SetColor(0,0,0);
					}else{
						g.SetColor(150, 150, 150);
					}
					g.DrawText(t_tabText,t_tabStartX+2,t_tabStartY+4,t_tabWidth-4,2);
					
					
					//NEWの表示
					bool isNew = false;
					// A tab is NEW if any entry is new, if it holds a -2 row while some state-1
					// license is new, or if it holds a -1 row while save slot 129 is 1. The scan
					// stops at the first hit.
					if(el_tabType != 3 ){
						foreach(int item in qlist1_[pageCnt] ){
							if(item >= 0 && apdat_.entryData_[item].new_){
								isNew = true;
							}
							if(item == -2){
								for (int ii = 0; ii < apdat_.licenseData_.Length; ii++) {
									data.LicenseData l = apdat_.licenseData_[ii];
									if (l != null && l.state_ == 1 && l.new_)
									{
										isNew = true;
										
									}
								}
							}
							if(item == -1 && apdat_.save_.ints[129] == 1){
								isNew = true;
							}
							if(isNew) break;
						}
					}
					if(isNew){
						apdat_.DrawNew(g,t_tabStartX,t_tabStartY-2,0,1f);
					}
					
					// Tab touches are added only when there is more than one tab and touch ids 11
					// and 13 are not active. The low bits of 1835008|pageCnt carry the tab index.
					if(tabs_.Length  > 1 && ! view_.CheckTouch(11) && ! view_.CheckTouch(13) ){
						surface.GameView.AddTouch(g,TYPE_TALENT_MENU,t_tabStartX,t_tabStartY,t_tabWidth,t_tabHeight,1835008|pageCnt,bririlin.unity.surface.TouchOption.Create(4));
					}
					
					if( el_tabType == 2
					   && apdat_.IsTouchGuide( 21 )){
						apdat_.DrawTouchGuide(g,t_tabStartX+t_tabWidth/2,t_tabStartY+5,2);
					}
				}
				
				int tabBaseX = right[9] + page_ * width2;
				// Two animated arrows flank the current tab when this form is on top. (draw_%20)/5
				// cycles 0..3, so the left arrow moves from tabBaseX+2 (draw_=0) to tabBaseX-1
				// (draw_=15..19), and the right arrow mirrors it.
				if(apdat_.IsTopForm(this)){
					if(tabs_.Length > 1){
						apdat_.resCom_.seb[17].DrawFrame(g, tabBaseX-1 -((draw_%20)/5)+3 , baseY+5, apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[17].DrawFrame(g, tabBaseX+width+1 +((draw_%20)/5)-3 , baseY+5, apdat_.resCom_.img, 1, -1);
					}
				}
			}


			g.PushFont(10);
			// List rows start 9 pixels below the box top, independent of the header position used
			// by the tabs.
			baseY = right[6]+9;


			// Only lanes 0, 1 and 2 have an empty-list message. For lane 3 the string stays empty.
			if( list.Length == 0){
				// リストが空のとき文字を出す
				string str= string.Empty;
				if( lane == 1 ){
					str = LT("参加出来るグランプリがありません");
				}
				if(lane == 0){
					str = LT("参加出来るレースがありません");
				}
				if(lane == 2){
					str = LT("対戦出来る出来る相手がいません");
				}
				
				g.SetColor(30,30,30);
				g.DrawString(str,120, right[6] + right[11]/2 ,34);
			}
			
			if(lane == 2 ) baseY -= 1;
			
			// tmpL counts online rival rows in the head-to-head lane. While any exist, the -1 row
			// does not show the searching animation.
			int tmpL = 0;
			if( lane == 2 ){
				for(int i = 0 ;i < list.Length ;i ++ ){
					if( list[i] <= -100 ) tmpL ++;
				}
			}
			
			
			// Rows are drawn from scrollValue_ for at most LINE rows, and the loop stops early at
			// the end of the list.
			for(int j = scrollValue_; j < scrollValue_+LINE; j++) {
				if(j >= list.Length) break;
				
				if( lane == 1 ){
					// レースエントリーの表示
					if( select_ == j ){
						g.SetColor( main.AppData.COLOR_SELECT_BG );
						int boxR = right[7]-10+1;
						int boxH = baseY+30+1;
						g.FillRectPoint(listStart-1
						                ,baseY-2
						                ,boxR
						                ,boxH
						                );
						
					}


					int lisLX = listStart;
					surface.GameView.AddTouch(g,11,lisLX-1,baseY-1,right[7]-10-lisLX+2,36,131072|j);

					int textCol = main.AppData.COLOR_FONT_BLACK;
					if( select_ == j ) textCol = main.AppData.COLOR_SELECT_TEXT;
					g.SetColor( textCol	);
					// The row text turns red when the row's qlist2_ value for this page is greater
					// than the current fuel.
					if( qlist2_[page_][j] > apdat_.GetFuel() ){
						g.SetColor(200,0,0);
					}

					data.EntryData entry = apdat_.entryData_[ list[j] ];
					int line = listStart;
					if(entry.icon_ != -1){
						apdat_.resCom_.DrawSeb(g,lisLX,baseY+2-2,8,entry.icon_);
						line += 18;
					}

					g.DrawText(entry.GetName(false,-1), line, baseY+2, listStart+102-line, 0);
					g.SetColor( textCol	);
					g.DrawString( YEN((long)entry.GetPrize(0)) , right[7]-10, baseY+2, 4);


					int starY = baseY+14;
					// Each star stands for two levels. A star at index i is full (2) when i*2 <
					// level_-1 and half (1) when i*2 == level_-1. At level 3, star 0 is full and
					// star 1 is half. At level 4, stars 0 and 1 are full.
					int maxPower = main.AppData.ClampMin((entry.level_+1)/2, 5);

					if( maxPower < 7 && entry.entryStart_ == -1){
						int mar = 17;
						for(int i = 0 ;i < maxPower ;i ++ ){
							int posX = listStart+i*mar;
							int tmpDraw = 0;

							if(i*2 == entry.level_-1){
								tmpDraw = 1;
							}else if(i*2 < entry.level_-1 ){
								tmpDraw = 2;
							}
							apdat_.resGame_.DrawSeb(g, posX, starY, 22, 0);
							apdat_.resGame_.DrawSeb(g, posX, starY, 22, tmpDraw);
						}
					}else{
						apdat_.resGame_.DrawSeb(g, listStart, starY, 22, 0);
						apdat_.resGame_.DrawSeb(g, listStart, starY, 22, 2);

						g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
						if(entry.level_ % 2 >  0) {
							apdat_.DrawNumImage(g,174,string.Empty+entry.level_/2+":5", listStart+18, starY+4, 0f, 0);
						}else{
							apdat_.DrawNumImage(g,174,(long)(entry.level_/2), listStart+18, starY+4, 0, 0);
						}
						g.PopMatrix();
					}

					// Entries with an entry window show their closing date as the month and day
					// from elements 1 and 2 of GetCalendar.
					if( entry.entryStart_ != -1){
						int[] entE = apdat_.GetCalendar(entry.entryLastDate_,false);
						g.SetColor( textCol );
						g.DrawString(LT("<0>月<1>日まで",entE[1]+"\t"+entE[2]),listStart+100,starY+3,4);
					}



					g.SetColor(60, 100, 200);
					g.DrawString(LT("賞金"),right[7]-67,baseY+1,4);
					// Entries with flag 128 show a hall count instead of a prize item: acquired
					// cars with a fameRecord_ over all acquired cars.
					if( entry.Check( 128L ) ){
						int hallNum = 0;int hallNum2 = 0;
						foreach( data.CarData dat in apdat_.carData_ ){
							if( dat != null && dat.acquired_ ){
								if(dat.fameRecord_ != null) hallNum ++;
								hallNum2 ++;
							}
						}
						g.SetColor(60, 100, 200);
						g.DrawString(LT("殿堂"),right[7]-67,starY+3,4);
						g.SetColor( 30, 30, 30 );
						g.DrawString(LT("<0>/<1>台",hallNum+"\t"+hallNum2),right[7]-10,starY+3,4);
					}else{
						// The first prize item's count is drawn right-aligned, and DrawItemNum
						// returns its width so the icon can be placed 16 pixels to its left.
						game.DataPack pack = entry.GetPrizeItem(0);
						if( pack != null){
							data.ItemData item = pack.Get<data.ItemData>();
							int lineN = apdat_.DrawItemNum(g,right[7]-10, starY+2, item, pack.opt_[0],4);
							apdat_.DrawIcon(g, right[7]-10-lineN-16,starY-1, item, false,false);
						}
						g.SetColor(60, 100, 200);
						g.DrawString(LT("賞品"),right[7]-67,starY+3,4);
					}

					if(entry.new_){
						apdat_.resCom_.DrawSeb(g,listStart-6,baseY-4,16);
					}
					
					// Drawing a row marks its entry as read.
					entry.read_ = true;
					
					if( apdat_.IsTopForm(this) && select_ == j){
						apdat_.resCom_.seb[1].Draw(g,listStart-12,baseY+6,apdat_.resCom_.img, -1);
					}
					// Grand prix rows advance by 38, which is why LINE is halved for
					// this lane.
					baseY += 38;
				}else if(lane == 3 ){
					//順位の表示
					record.EntryRecord record = source.record_;
					// In the ranking lane, -1 is the header row and values of zero or more are
					// ranks into record.temas_, whose element 0 is a team index and element 1 is
					// its points. Even ranks get a tinted band, and team 0 is drawn blue.
					int jj = list[j];
					if( jj >= 0 ){
						if( jj%2 == 0 ){
							g.SetColor( bririlin.unity.ui.Graphics.GetColorOfRGB(230,230,255) );
							
							g.FillRect(right[9]+2, baseY-3 , right[7]-right[9]-4, 18f);
						}
					}

					if(jj == -1){
						g.SetColor(60, 100, 200);
						g.DrawString(LT("ﾁｰﾑ名"), right[9]+40, baseY+2);
						g.DrawString(LT("今期ﾎﾟｲﾝﾄ"), right[7]-10, baseY+2, 4);
					}
					if(jj >= 0){
						int[] ar = record.temas_[jj];
						g.SetColor( bririlin.unity.ui.Graphics.GetColorOfRGB(30,30,30) );
						if( ar[0] == 0 ){
							g.SetColor( bririlin.unity.ui.Graphics.GetColorOfRGB(0,0,255) );
						}

						g.DrawString(java.lang.JString.ValueOf(jj+1), right[9]+10, baseY+2 );
						g.DrawString(apdat_.teamData_[ar[0]].GetName(), right[9]+25, baseY+2 );
						g.DrawString(java.lang.JString.ValueOf( ar[1] ), right[7]-30, baseY+2, 4);
					}
					baseY += 19;
				}else if(lane == 2 ){
					//対戦者の表示
					if( select_ == j){
						g.SetColor( main.AppData.COLOR_SELECT_BG );
						int boxR = right[7]-6+1;
						int boxH = baseY+30+1;
						g.FillRectPoint(right[9]+6
						                ,baseY-2
						                ,boxR
						                ,boxH
						                );
					}

					int listStart2 = right[9]+8;
					bririlin.unity.surface.TouchOption optMissed = null;
					if(list[j] == -1){
						optMissed = bririlin.unity.surface.TouchOption.Create(16);
					}
					surface.GameView.AddTouch(g,11,listStart2-1,baseY-1,right[7]-8-listStart2+2,30,131072|j,optMissed);

					int textCol = main.AppData.COLOR_FONT_BLACK;
					if( select_ == j ) textCol = main.AppData.COLOR_SELECT_TEXT;
					g.SetColor( textCol	);
					// This lane checks that qlist2_ exists and covers the row before comparing the
					// cost with fuel.
					if( qlist2_ != null && j < qlist2_[page_].Length){
						if( qlist2_[page_][j] > apdat_.GetFuel()){
							g.SetColor(200,0,0);
						}
					}


					int vHight = baseY+2;
					// A ruled line separates rows but is not drawn under the last visible slot.
					if(j< scrollValue_+LINE-1){
						g.SetColor( main.AppData.COLOR_RULED_LINE );
						g.DrawLine(right[9]+2,baseY+34,right[7]-3,baseY+34,1f);
					}
					g.SetColor(textCol);

					bool newCheck = false;

					// The && binds tighter, so this reads as ((row -1 with no rivals) or rival
					// row) and thState_ != 0. One to three dots are appended from
					// loopCounter_/4%4, cycling every 16 counts. strPos is taken before the dots
					// so the text does not shift.
					if( (list[j] == -1 &&  tmpL<=0 ||
					   list[j] <= -100) && thState_ != 0 ){
						string str = LT("検索中");
						int str_width = g.StringWidth(str);
						int strPos = 120-str_width / 2;
						for(int stop = 0 ;stop < loopCounter_/4%4 ;stop++ ){
							str += ".";
						}
						g.DrawString(str, strPos  ,vHight + 9);
						apdat_.resGame_.DrawSebAnchor(g, strPos-10, vHight + 9+5, 119, 0, 34);
					}else if( list[j] == -1){
						g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f) );
						// Drivers of teams 2..7 are spaced 12 apart around x 105: the first is at
						// 75 and the last at 135.
						for(int lanc = 6 , li = 2; li < 2+lanc; li++ ){
							data.Character dri = apdat_.characters_[apdat_.teamData_[li].driver_];
							apdat_.DrawChara(g, 105-(lanc-1)*12/2+(li-2)*12, vHight+15, 0, 2, dri, 0, -1);
						}
						g.PopMatrix();
						vHight += 15;


						// When idle (thState_ 0) the row offers a new search. Its 500 cost is
						// shown only once matchRaceTeams_ exists, in red when the money check
						// fails.
						if(thState_ == 0 ){
							g.DrawString(LT("他のチームを検索する"),105,vHight+1,2);
							if(matchRaceTeams_ != null ){
								g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f) );
								apdat_.resCom_.DrawSeb(g, right[7]-48, vHight+1, 93);
								g.PopMatrix();
								
								g.SetColor(textCol);
								if(! apdat_.CheckMoney(500L) ){
									g.SetColor(255,0,0);
								}
								g.DrawString(YEN(500L), right[7]-10, vHight+1, 4);
							}
						}else{
							g.DrawString(LT("しばらくお待ちください"),105,vHight+1,2);
						}
						
					}else if(list[j] >= 0 ){
						
						// CPU opponent rows show the rival car with the driver named by
						// racers_[0][2], and a rank gauge built from save slot 61, the next rank
						// threshold and the entry's rank points.
						data.EntryData entry = apdat_.entryData_[list[j]];
						data.Character driver = apdat_.characters_[ entry.racers_[0][2] ];
						game.Car car = entry.rivalCar_;

						apdat_.DrawCar(g, listStart+15, baseY+25, new game.paint.PaintCar(car,4,0,0,0).SetLoop(loopCounter_),
						               new game.paint.PaintChara(driver,-1,-1,0,-1),0,-1);
						g.SetColor( textCol );
						g.DrawText(driver.name_, listStart +40, vHight+1, 75, 0);


						
						int graphX = right[7]-10-29;
						
						
						g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f) );
						apdat_.resCom_.DrawSeb(g, graphX,vHight,163,0);
						g.PopMatrix();
						
						apdat_.DrawRankGauge(g, graphX, vHight+7, 29,apdat_.save_.ints[ 61 ],
						                     apdat_.GetNextRankPoint(-1),entry.GetRankPoint(0)	                     ) ;
						
						graphX = listStart+40;
						
						vHight += 14;
						g.SetColor(60, 100, 200);
						g.DrawString(LT("賞品"),graphX,vHight+1);
						
						graphX += 25;
						int limit = graphX+48;
						game.DataPack item = entry.GetPrizeItem(0);
						if( item != null){
							g.SetColor(textCol);
							g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.86f, 0.86f, 0f, 0f) );
							apdat_.DrawIcon(g, graphX, vHight-1, item, 0);
							g.PopMatrix();
							graphX += 16;
							string name = item.GetName();
							// A count is appended only for quantities above 1. For type-4 items
							// with id 2, 3, 4, 5 or 200 the item name is dropped and only the
							// number text is shown, so "name 3" becomes just the number text.
							if(item.opt_[0] > 1  ){
								if(item.type_ == 4 ){
									data.ItemData itemD = item.Get<data.ItemData>();
									if(itemD.id_ == 2 || itemD.id_ == 3 ||
									   itemD.id_ == 4 || itemD.id_ == 5 ||
									   itemD.id_ == 200 ) {
										name = string.Empty;
									}
								}
								if( name.Length > 0 ) name += " ";
								if(item.type_ == 4){
									name += item.Get<data.ItemData>().GetNumText(item.opt_[0]);	
								}else{
									name += LT("<0>個",(long)item.opt_[0]);
								}
							}
							g.DrawText(name , graphX, vHight+1, limit-graphX,0);
						}
						
						// 賞金部分
						graphX = limit+2;
						
						g.SetColor(60, 100, 200);
						g.DrawString(LT("賞金"),graphX,vHight+1);
						graphX += 25;
						g.SetColor(textCol);
						g.DrawText( YEN((long)entry.GetPrize(0)) , graphX, vHight+1, right[7]-10-graphX, 4);
						
						if(entry.new_){
							newCheck = true;
						}
						entry.read_ = true;
					}else{//		ライバルの場合
						
						// Rival rows map to the matchRace arrays by |value|-100: -100 is index 0
						// and -103 is index 3.
						int rivalIndx = System.Math.Abs(list[j])-100;
						game.multiplay.OnlineTeam rival = matchRaceTeams_[rivalIndx];
						game.Car player = rival.car_;
						data.Character master = rival.driver_;
						game.DataPack[] prizes = matchRacePrizes_[rivalIndx];
						int prizeM = matchRaceMonies_[rivalIndx];
						
						apdat_.DrawCar(g, listStart+15, baseY+25, new game.paint.PaintCar(player,4,0,0,0).SetLoop(loopCounter_),
						               new game.paint.PaintChara(master,-1,-1,0,-1),0,-1);
						g.SetColor( textCol );
						g.DrawText(master.name_, listStart +40, vHight+1, 75, 0);
						
						g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.77f, 0.77f, 0f, 0f) );
						apdat_.resCom_.DrawSebAnchor(g, right[7]-10-26, vHight+1, 135, 0, 4);
						g.PopMatrix();
						
						// チーム対抗戦ポイント
						apdat_.DrawNumImage(g, 136, (long)rival.leaguePoint_, right[7]-10, vHight+1, 0 ,4	);
						
						
						int graphX = listStart+40;
						
						vHight += 14;
						g.SetColor(60, 100, 200);
						g.DrawString(LT("賞品"),graphX,vHight+1);
						
						graphX += 25;
						int limit = graphX+48;
						// A rival with no prizes shows only the labels and the money.
						game.DataPack item = prizes.Length > 0 ? prizes[0] : null;
						if( item != null ){
							g.SetColor(textCol);
							g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.86f, 0.86f, 0f, 0f) );
							apdat_.DrawIcon(g, graphX, vHight-1, item, 0);
							g.PopMatrix();
							graphX += 16;
							string name = item.GetName();
							if(item.opt_[0] > 1  ){
								if(item.type_ == 4 ){
									data.ItemData itemD = item.Get<data.ItemData>();
									if(itemD.id_ == 2 || itemD.id_ == 3 || itemD.id_ == 4 || itemD.id_ == 5 || itemD.id_ == 200 ) {
										name = string.Empty;
									}
								}
								if( name.Length > 0 ) name += " ";
								if(item.type_ == 4){
									name += item.Get<data.ItemData>().GetNumText(item.opt_[0]);	
								}else{
									name += LT("<0>個",(long)item.opt_[0]);
								}
							}
							g.DrawText(name , graphX, vHight+1, limit-graphX,0);
						}
						
						// 賞金部分
						graphX = limit+2;
						
						g.SetColor(60, 100, 200);
						g.DrawString(LT("賞金"),graphX,vHight+1);
						graphX += 25;
						g.SetColor(textCol);
						g.DrawText( YEN((long)prizeM)
						           , graphX, vHight+1, right[7]-10-graphX, 4);
						
					}//	対戦者
					// newCheck can only be set by a CPU opponent row.
					if(newCheck){
						apdat_.resCom_.DrawSeb(g,listStart-6,baseY-2,16);
					}
					
					if( apdat_.IsTopForm(this) && select_ == j){
						apdat_.resCom_.seb[1].Draw(g,listStart-12,baseY+6,apdat_.resCom_.img, -1);
					}

					// Head-to-head rows advance by 40, again matching the halved LINE.
					baseY += 40;
				}else{
					// レースエントリーの表示
					if( select_ == j){
						g.SetColor( main.AppData.COLOR_SELECT_BG );
						int boxR = right[7]-10+1;
						int boxH = baseY+14+1;
						g.FillRectPoint(listStart-1
						                ,baseY-2
						                ,boxR
						                ,boxH
						                );
					}


					int lisLX = listStart;
					surface.GameView.AddTouch(g,11,lisLX-1,baseY-1,right[7]-10-lisLX+2,14,131072|j);

					int textCol = main.AppData.COLOR_FONT_BLACK;

					if( select_ == j ) textCol = main.AppData.COLOR_SELECT_TEXT;
					g.SetColor( textCol	);
					int tmpIcon = -1;
					bool doIcon = false;
					// The -1 row shows the drivers of teams 2..4 right to left, 15 pixels apart.
					// It carries the NEW mark when save slot 129 is 1.
					if( list[j] == -1 ){
						apdat_.resCom_.DrawSeb(g, listStart, baseY, 135, 0);
						g.DrawString(LT("他のチームと対戦する"),listStart+18,baseY+2);

						for(int lanc = 2 ; lanc < 5 ; lanc++ ){
							data.Character dri = apdat_.characters_[apdat_.teamData_[lanc].driver_];
							apdat_.DrawChara(g, right[7]-10-8-(lanc-2)*15, baseY+15, 0, 2, dri, 0, -1);
						}
						if(apdat_.save_.ints[129] == 1) doIcon = true;
					}else if(list[j] == -2 ){
						data.LicenseData license = null;
						// The first state-1 license is picked, and any later new one replaces it.
						// With A (old), B (new) and C (new), C is drawn. NEW shows if any state-1
						// license is new.
						for( int k = 0 ;k < apdat_.licenseData_.Length ; k++ ){
							if( apdat_.licenseData_[k] != null && apdat_.licenseData_[k].state_ == 1){
								if(license == null || apdat_.licenseData_[k].new_ ){
									license = apdat_.licenseData_[k];
								}
								if( apdat_.licenseData_[k].new_ ){
									doIcon = true;
								}
							}
						}

						apdat_.resCom_.DrawSeb(g, listStart, baseY, 145, license.icon_);
						g.DrawString(LT("新規ライセンスの取得"),listStart+18,baseY+2);
					}else{
						
						data.EntryData akuts = apdat_.entryData_[ list[j] ];
						
						apdat_.DrawIcon(g, listStart, baseY, akuts);
						
						int anaN = listStart+18;
						string tmpNam = akuts.GetName(false,-1);
						// Type-6 entries are labelled with their driver's name instead of the
						// entry name.
						if( akuts.type_ == 6 ){
							tmpNam = apdat_.characters_[ akuts.racers_[0][2] ].name_;
						}
						g.DrawText(tmpNam, anaN, baseY+1, 75, 0);

						
						g.SetColor(textCol);
						
						
						int graphX = right[7]-10-29;
						int graphY = baseY;
						
						g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f) );
						apdat_.resCom_.DrawSeb(g, graphX,graphY,163,0);
						g.PopMatrix();
						
						apdat_.DrawRankGauge(g, graphX, graphY+7, 29,apdat_.save_.ints[ 61 ],
						                     apdat_.GetNextRankPoint(-1),akuts.GetRankPoint(0)	                     ) ;
						
						graphX -= 3;
						
						// Types 3 and 5 show the remaining time in place of the prize money.
						if(akuts.type_ == 3 || akuts.type_ == 5  ){
							long byr = akuts.GetRemainingTime();
							apdat_.DrawTimeDigital(g, graphX, baseY+2.5f, byr, 4);
						}else{
							g.DrawText(YEN((long)akuts.GetPrize(0)),graphX-40
							           ,baseY+2,40,4);
						}
						
						if( akuts.new_ ){
							doIcon = true;
						}
						akuts.read_ = true;
						
						// A trophy image is drawn only when GetTrophyImage returns something other
						// than -1 for the best rank reached.
						tmpIcon = akuts.GetTrophyImage(akuts.highRank_);
						
						if( tmpIcon != -1 ){
							apdat_.resCom_.DrawSeb(g, graphX-47,baseY+11,40,tmpIcon,0);
						}
					}
					
					if( doIcon ){
						apdat_.resCom_.DrawSeb(g,listStart-6,baseY-2,16);
					}
					if( apdat_.IsTopForm(this) && select_ == j){
						apdat_.resCom_.seb[1].Draw(g,listStart-12,baseY+6,apdat_.resCom_.img, -1);
					}
					baseY += 19;
				}
				
			}//for
			
			g.PopFont();
			
			// The footer is chosen in order: empty list, ranking lane, searching, -1 row, -2 row,
			// rival or type-6 row, then any other entry.
			baseY = GetBoxFooterY(right[8]);
			

			g.SetColor(60, 100, 200);
			if( list.Length == 0 ) {
			}else if(lane == 3){
				
				baseY+=4;
				int tmR = 120;
				if( source.entryStart_ != -1){
					int[] entE = apdat_.GetCalendar(source.entryLastDate_,false);
					
					g.SetColor( 60, 100, 200 );
					g.DrawString(LT("<0>月<1>日まで",entE[1]+"\t"+entE[2]), right[9], baseY);
					tmR += 30;
				}
				
				g.SetColor( 0, 0, 0 );
				// DrawCommand returns the button rectangle, which becomes touch id 2 for the
				// schedule view. When a closing date is drawn, the button moves 30 pixels right.
				int[] ax = DrawCommand(g, LT("日程を見る"), tmR, baseY, 2, true, 10,true);
				surface.GameView.AddTouch(g, 2, ax[0], ax[1], ax[2], ax[3]);	
			}else if((list[select_] == -1 || list[select_] <= -100) && thState_ != 0 ){
			}else if( list[select_] == -1 ){
				baseY += 4;
				g.DrawString(LT("<0>で他を検索します",YEN(500L)),120,baseY,2);
			}else if(list[select_] == -2 ){
				baseY += 4;
				g.DrawString(LT("合格タイム目指して頑張りましょう"),120,baseY,2);
			}else if( list[select_] <= -100 ||
			   apdat_.entryData_[ list[select_] ].type_ == 6 ){
				baseY += 4;
				
				int matchRate;
				data.CircuitData circuit;
				int weather,distNo;
				// Rivals read win rate and course from the matchRace arrays. Element 0 is the
				// circuit, 2 the weather and 5 the distance, matching entry.GetCircuitParam for
				// CPU entries.
				if( list[select_]  <= -100 ){
					int rivalIndx_ = System.Math.Abs( list[select_] ) - 100 ;
					matchRate = matchWinningPer_[rivalIndx_];
					circuit = apdat_.circuitData_[ matchRaceCircuits_[rivalIndx_][0] ];
					weather = matchRaceCircuits_[rivalIndx_][2];
					distNo = matchRaceCircuits_[rivalIndx_][5];
				}else{
					data.EntryData entry = apdat_.entryData_[ list[select_] ];
					
					matchRate = entry.winningPercent_;
					circuit = entry.GetCircuit(0);
					weather = entry.GetWeather(0);
					int[] prm = entry.GetCircuitParam(0);
					distNo = prm[5];
				}
				
				// The road type for the weather picks the road icon, its color from ROADTYPECOLORS
				// and its name at SPECKNAMES offset 22.
				int roadType = circuit.GetRoad(weather);
				
				
				int baseX = right[9]+10;
				g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f) );
				apdat_.resCom_.DrawSeb(g, baseX,baseY,131,roadType);
				g.PopMatrix();

				// The stage-road number is only drawn in weather 0, and only when it does not
				// exceed 80.
				if( weather == 0 ){
					int pt = circuit.stageRoads_[roadType];
					if(pt <= 80){
						g.PushMatrix( bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f) );
						apdat_.DrawNumImage(g,127,string.Empty,(long)pt,";",baseX+5,baseY+9,0f,2);
						g.PopMatrix();
					}
				}

				
				
				g.SetColor(data.ChipModel.ROADTYPECOLORS[roadType]);
				g.DrawString(data.CarData.SPECKNAMES[22+roadType],baseX+15,baseY);
				
				g.DrawString(circuit.GetCourseKm(distNo,1),right[7]-100,baseY,4);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("勝率"),right[7]-10-28,baseY,4);
				g.SetColor( 30, 30, 30 );
				// Win rates of 30% or less are drawn red; rates of 70 and above
				// are drawn blue.
				if(matchRate <= 30){
					g.SetColor( 255, 0, 0 );
				}else if(matchRate >= 70 ){
					g.SetColor( 0, 0, 255 );
				}
				g.DrawString(matchRate+"%", right[7]-10, baseY, 4);
				
			}else{
				data.EntryData entry = apdat_.entryData_[ list[select_] ];
				// Types 1 and 7 show their starts and wins, or a first-attempt label, then one
				// circuit icon per circuit laid right to left, 16 pixels apart.
				if( entry.type_ == 1 || entry.type_ == 7  ){
					baseY += 4;
					
					g.SetColor( 60, 100, 200 );
					g.DrawText(LT("成績"),right[9]+5, baseY, 38, 0);
					
					string tmp = LT("<0>戦<1>勝");
					if( entry.entryCount_ == 0 ){
						tmp = LT("初挑戦");
					}
					g.SetColor( 30, 30, 30 );
					g.DrawString(LT(tmp,
					               entry.entryCount_+"\t"+entry.championCount_),100,baseY,4);
					
					int layZarow = right[7]-10;
					for( int im = entry.circuits_.Length-1 ;im >= 0  ;im--){
						data.CircuitData circuit = apdat_.circuitData_[ entry.circuits_[im][0] ];
						
						apdat_.DrawCircuitIcon(g, layZarow-15, baseY, entry,circuit,false);
						
						layZarow -= 16;
					}
				}
				else if( entry.entryCount_ == 0 ){
					baseY += 4;
					
					g.DrawString(LT("初挑戦のレースです"),120,baseY,2);
				}else{
					
					g.DrawString(LT("ﾌｧﾝ"),right[9],baseY);
					// ファンの表示
					int audCnt = entry.audiences_.Length;
					
					// Fans share the footer in evenly divided slots. The slot count comes from
					// ClampMin of the audience count with 3, and seatNo advances once per fan.
					int seatNo = 0;
					int bSeatNum = main.AppData.ClampMin(audCnt,3);
					int mrgin = 5;
					int baseX = right[9]+18+5;
					int limitX = right[7]+5;
					
					for(int i = 0 ; i < entry.audiences_.Length ; i++ ){
						data.Character fano = apdat_.characters_[ entry.audiences_[i] ];
						int[] _AREA = apdat_.GetEvenlyDivisionArea(baseX,limitX,mrgin,seatNo,bSeatNum,true);
						
						
						if(fano.talk_ != -1){
							apdat_.DrawResident(g,_AREA[0]+8,baseY+13,1,2,fano.talk_);
						}
						int fanPosX = _AREA[0]+16;
						int fanArea = _AREA[1]-fanPosX;
						
						
						
						apdat_.DrawFans(g	, fanPosX+fanArea/2, baseY+7, fano
						                , fano.fans_, 0.67f, 2	);

						// Names are clipped to the slot width and drawn twice, white 0.5 pixels
						// lower and then dark, to give a shadow.
						g.PushFont(8);
						int fanW = g.StringWidth(fano.name_);
						if(fanArea < fanW)	fanW = fanArea;
						int fanX = fanPosX+fanArea/2 - fanW/2;
						int fanY = baseY+6;
						g.SetColor( 255, 255, 255 );
						g.DrawText(fano.name_, fanX, fanY+0.5f, fanW, 66  );
						g.SetColor( 30, 30, 30 );
						g.DrawText(fano.name_, fanX, fanY, fanW, 66  );
						g.PopFont();
						
						
						// A fan with fansComplete_ gets item 200's icon at 0.67 scale plus a
						// sprite at a further 0.5 scale. Both matrices are popped.
						if(fano.fansComplete_){
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
							apdat_.DrawIcon(g,fanX+fanW/2-12,baseY+14,apdat_.itemData_[200],false,false);
							
							g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
							apdat_.resGame_.DrawSeb(g,fanX+fanW/2,baseY+14+1.2f,81 );
							g.PopMatrix();
							g.PopMatrix();
						}
						
						seatNo ++;
					}
				}
			}
		}
	}
}
