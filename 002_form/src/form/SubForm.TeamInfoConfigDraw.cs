/*
 * Draws two sub-form screens: a four-page team information window and a settings window. The team
 * window has a summary, a scrolling grid of car types, a license list and a dated history log, and
 * page_ picks which one is drawn. Both screens read layout from the int[] that DrawWindow returns
 * (index 6 as content top, 7 as right edge, 9 as left edge). They take cursor and scroll state
 * from select_, selects_ and scrollValue_, and read their rows from qlist1_, list2_, ary1_ and
 * ary2_. Every drawing pass also registers touch regions through GameView.AddTouch, so hit areas
 * exist only for what was drawn. Each font, clip, matrix, blend and render push is popped before
 * its page finishes.
 */
using System;
using System.Linq;
using bririlin.unity.ui;
using bririlin.unity;
using surface;
using game;
using data;
using bririlin.unity.util;
using bririlin.common;
using main;
using game.race;
	
namespace form
{
  public partial class SubForm:MyFormBase, java.lang.JRunnable
  {
		#region チーム情報
    private void TYPE_TEAMINFO_Draw(bririlin.unity.ui.Graphics g)
    {
			// Passed to DrawWindow together with page_; four matches the four cases of the page
			// switch below.
			int numButtons = 4;	//ボタンの総数
			int[] window;				//ウィンドウ

			//-----背景
			//レース情報
			window = DrawWindow(g, 218, 186, MyFormBase.LT(" ﾁｰﾑ情報"), 8, 24, 8, 4, page_, numButtons);

			//ﾃﾞｰﾀ準備
			TeamData team = apdat_.teamData_[0];
			// Left column for labels and icons on every page, 10 px inside the window's left edge.
			int imgX = window[9] + 10;
			int y    = GetBoxHeaderY(window[6]);

			//------ページ
			switch(page_)
			{
				case 0:
					//名前
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// x 120 is the centre used for the title line on every page.
					g.DrawString(team.GetName(), 120,  y, Graphics.ANCHOR_CENTER);
					
					// Moves below the title (header top + 42) as the base for the member sprites.
					y = window[6]+12+30;
					
					// Centres the member group: half the span list1_[1]-list1_[0] is subtracted,
					// so a span of 60 shifts everything 30 px left of TYPE_PARTS_INFO.
					int offsetX = TYPE_PARTS_INFO - (list1_[1] - list1_[0])/2;
					for (int i = 0; i < ary1_.Size(); i++)
					{
						// Each ary1_ entry is an int[] of {character index, x offset, y offset}.
						int[] address = (int[])ary1_.ElementAt(i);
						int memberNo = address[0];
						int rildeX   = offsetX+address[1];
						int rideY    = y+30+address[2];
						int ridePara;
						
						// The result of Check(4L) selects the third DrawChara argument, 3 or 12,
						// for this member.
						if (apdat_.characters_[memberNo].Check(4L))
						{
							ridePara = 3;
						} else {
							ridePara = 12;
						}
						apdat_.DrawChara(g, rildeX, rideY, ridePara, 0, apdat_.characters_[memberNo]);
					}
					
					//-----中部
					y += 37;
					//文字が大きくなるので途中で変えている
					if(MyFormBase.En())
					{
						// Only for English; the matching PopFont further down uses the same En()
						// test, keeping the font stack balanced.
						g.PushFont(10);			//S
					}
					
					//-----総勢表示
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("総勢"), imgX, y);
					
					// One counter reused for members, then cars, then parts, and reset before each
					// count.
					int total = 0;
					for (int i = 0; i < apdat_.groups_.Length; i++)
					{
						// Team size is the sum of GetMemberNum over every group.
						total += apdat_.groups_[i].GetMemberNum();
					}
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Right-anchored at x 115, so the number ends at the same place whatever its
					// digit count.
					g.DrawString(MyFormBase.LT("<0>", total), 115, y, Graphics.ANCHOR_RIGHT);
					
					y += 22;
					
					//-----所持金表示
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					// Trim strips the trailing space in the localized label.
					g.DrawString(MyFormBase.LT("賞金 ").Trim(), imgX, y);
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Money comes from save_.lngs[2], formatted by YEN and drawn into a 60 px area
					// at x 55.
					g.DrawText(MyFormBase.YEN(apdat_.save_.lngs[2]), 55, y, 60, Graphics.ANCHOR_RIGHT);
					
					//-----成績表示
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("成績 ").Trim(), 125, y);
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Multi-argument LT calls take one tab-separated string; ints[50] fills <0>
					// and ints[51] fills <1>.
					g.DrawString(MyFormBase.LT("<0>戦<1>勝", (apdat_.save_.ints[50]).ToString() + "\t" + (apdat_.save_.ints[51])), window[7] - 10,  y, Graphics.ANCHOR_RIGHT);
					
					// Shorter 16 px step after the 22 px one above.
					y += 16;
					
					//-----車の数表引
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("車種 ").Trim(), imgX, y);
					
					total = 0;
					for(int i = 0; i < apdat_.carData_.Length; i++ )
					{
						// Null slots are skipped and only acquired cars are counted; parts are
						// counted the same way below.
						if(apdat_.carData_[i] != null && apdat_.carData_[i].acquired_)
						{
							total++;
						}
					}
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("<0>", total), 115, y, Graphics.ANCHOR_RIGHT);
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("ﾊﾟｰﾂ"), 125, y);
					
					total = 0;
					for(int i = 0; i < apdat_.partsData_.Length; i++ )
					{
						if(apdat_.partsData_[i] != null && apdat_.partsData_[i].acquired_)
						{
							total++;
						}
					}
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Right-anchored 10 px inside the right edge, level with the record value in
					// the row above.
					g.DrawString(MyFormBase.LT("<0>", total), window[7] - 10,  y, Graphics.ANCHOR_RIGHT);

					//文字が大きくなるので途中で変えている
					if(MyFormBase.En())
					{
						g.PopFont();		//E
					}

					break;
					//------車種リスト
				case 1:
					//名前
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("手に入れた車種の一覧"), 120,  y, Graphics.ANCHOR_CENTER);
					
					//------スクロールバー
					DrawScroll(g, window, qlist1_.Length, 3, 0, 0x20000);
					
					// Page 1 shows three rows from scrollValue_; DrawScroll above gets the row
					// count and a visible count of 3.
					y = window[6]+12;

					//-----リスト
					for(int i = 0; i < 3; i++ )
					{
						//配列数が超えていないか
						int xi = scrollValue_+i;
						// Near the end of the list fewer than three rows are drawn.
						if(xi >= qlist1_.Length)
						{
							break;
						}

						// Each row is an int[] of car indices; a -1 slot draws nothing but still
						// gets a touch region.
						int[] list  = qlist1_[xi];
						// Rows are 43 px apart, so row 2 sits at y+112.
						int   drawY = y+26+i*43;
						for (int j = 0; j < list.Length; j++)
						{
							//描画先
							int[] drawAngle = apdat_.GetEvenlyDivisionArea(window[9]+5, window[7]-5, 0, j, list.Length, true);
							
							//カーソルが合っていたら
							if(selects_[0] == xi && selects_[1] == j)
							{
								g.SetColor(AppData.COLOR_SELECT_BG);
								// Cursor background for the cell whose row and column match
								// selects_.
								g.FillRect(drawAngle[0], drawY-29, drawAngle[1]-drawAngle[0], 40 );
							}
							// Touch ID packs the row and column, each cast to a byte, into the low
							// bits under 0x1d0000.
							int touchID = 0x1d0000 | BitUtil.Join((byte)xi, (byte)j);
							
							if(list[j] != -1)
							{
								CarData carData = apdat_.carData_[list[j]];
								
								//未取得の車は影にする
								if(!carData.acquired_)
								{
									// Unacquired cars use the extra 0, 1 arguments and no loop
									// frame.
									apdat_.DrawCar(g, drawAngle[0]+(drawAngle[1]-drawAngle[0])/2, drawY 
									               ,new game.paint.PaintCar(carData, 4), 0, 1);
								}else{
									// Acquired cars animate with loopCounter_ as their frame.
									apdat_.DrawCar(g, drawAngle[0]+(drawAngle[1]-drawAngle[0])/2, drawY 
									               ,new game.paint.PaintCar(carData, 4).SetLoop(loopCounter_));
									
									//取得時期
									if(carData.fameRecord_ != null)
									{
										// A temporary 0.34 scale for the stamp drawn when the car
										// has a fameRecord_.
										g.PushMatrix(Matrix.ScaleTemporary(0.34f, 0.34f, 0f, 0f));
										apdat_.resCom_.DrawSebAnchor(g, drawAngle[1]-30, drawY+11-0.1f, 188, 64);
										g.PopMatrix();
									}
									
									//ランク
									apdat_.resCom_.DrawSebAnchor(g, drawAngle[1]-1, drawY+11-1, 34, carData.GetRank(), 68);

									//カーソルが合っていたら光らせる
									if (view_.CheckTouch(11, touchID))
									{
										// While this cell is touched, the car is drawn a second
										// time under pushed blend and render modes, popped in
										// reverse order.
										g.PushBlendMode(1, 255, 255, 255, 255);
										g.PushRenderMode(1, 128, 128);
										apdat_.DrawCar(g, drawAngle[0]+(drawAngle[1]-drawAngle[0])/2, drawY 
										               , new game.paint.PaintCar(carData, 4).SetLoop(loopCounter_), 1);
										g.PopRenderMode();
										g.PopBlendMode();
									}
								}
							}
							// The region is 43 px high, the same as the row pitch, so the rows'
							// hit areas meet with no gap.
							surface.GameView.AddTouch(g, 11, drawAngle[0], drawY-32, drawAngle[1]-drawAngle[0], 43, touchID, bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
						}
						//ボディスタイル名
						if(1 <= list.Length )
						{
							//描画不要判定
							bool canDraw = true;
							// The body-style heading uses the row's first car.
							CarData carData = apdat_.carData_[list[0]];
							// The heading is suppressed if any earlier row, even one scrolled off,
							// begins with the same body style. So of rows 0 and 1 with equal
							// styles, only row 0 is labelled.
							for(int j = 0; j < xi; j++ )
							{
								if(1<=qlist1_[j].Length)
								{
									if(apdat_.carData_[qlist1_[j][0]].bodyStyle_ == carData.bodyStyle_)
									{
										canDraw = false;
										break;
									}
								}
							}
							
							if(canDraw)
							{
								int index = carData.bodyStyle_;
								string text = apdat_.bodyStyleData_[index].name_;
								int rowY = drawY-31;
								//名前
								
								if(xi != 0)
								{
									// A separator line is drawn above every heading except one on
									// the first list row.
									g.SetColor(AppData.COLOR_RULED_LINE);
									g.DrawLine(window[9]+2, rowY, window[7]-2, rowY, 1.0f);
								}

								g.PushFont(8);
								g.SetColor(100, 255, 255);
								// Shadowed text in the colour set just above.
								Util.DrawStringShadow(g, text, window[9]+6, rowY+2, Graphics.GetColorOfRGB(0, 0, 0));
								g.PopFont();
							}
						}
					}
					break;

					//ライセンス
				case 2:
					//名前
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("モータースポーツ ライセンス"), 120,  y, Graphics.ANCHOR_CENTER);
					
					//------スクロールバー
					DrawScroll(g, window, list2_.Length, 7, 0, 0x20000);
					
					// Page 2 shows seven rows of 18 px from scrollValue_.
					y = window[6]+10;
					
					// Popped after the loop and the empty-list message.
					g.PushFont(10);
					for(int i = scrollValue_; i < scrollValue_+7; i++ )
					{
						//配列数が超えていないか
						if(i >= list2_.Length)
						{
							break;
						}
						
						// list2_ holds license indices, and each license names its entry through
						// entry_.
						LicenseData licenseData = apdat_.licenseData_[list2_[i]];
						EntryData entryData = apdat_.entryData_[licenseData.entry_];
						g.SetColor(30, 30, 30);
						// Date text colour, switched to the selection colour on the cursor row.
						int c = Graphics.GetColorOfRGB(30, 30, 30);
						//カーソルが合っていたら光らせる
						if(select_ == i)
						{
							g.SetColor(AppData.COLOR_SELECT_BG);
							// The highlight spans from just left of the name column to 10 px
							// inside the right edge.
							g.FillRect(imgX+20-1, y-1, window[7]-10-(imgX+20)+1, 14);
							c = AppData.COLOR_SELECT_TEXT;
						}
						// The touch ID uses the absolute list index i, not the visible row.
						surface.GameView.AddTouch(g, 11, imgX+20-1, y-1, window[7]-10-(imgX+20)+1, 14, 0x20000 | i);
						
						
						
						apdat_.resCom_.DrawSeb(g, imgX, y, 145, licenseData.icon_);
						//名前
						g.SetColor(60, 100, 200);
						g.DrawString(licenseData.name_, imgX+20, y+1);
						
						//未取得だったら取得してない旨を記載
						if(licenseData.state_ == 1)
						{
							// state_ 1 gets a grey label; any other state shows a date only when
							// the entry has a winningRecord_.
							g.SetColor(128, 128, 128);
							g.DrawString(MyFormBase.LT("未取得"), window[7]-10, y+1, Graphics.ANCHOR_RIGHT);
						}else if(entryData.winningRecord_ != null){
							//取得日当たりの記載
							int[] calendar = apdat_.GetCalendar(entryData.winningRecord_.date_, false);
							
							//顔グラ
							apdat_.DrawChara(g, window[7]-70, y+12, 0, 2, apdat_.characters_[entryData.winningRecord_.driver_]);
							
							//取得日
							g.SetColor(c);
							// Month and day are zero-padded to two digits, so 3 and 7 give "03"
							// and "07".
							g.DrawString(MyFormBase.LT("<0>/<1>/<2>", (calendar[0]).ToString() + "\t" + MyFormBase.Format(calendar[1], 2, '0') + "\t" + MyFormBase.Format(calendar[2], 2, '0')), 
							             window[7]-10, y+1, Graphics.ANCHOR_RIGHT);
						}
						
						//カーソルが合っていたら光らせる
						if(select_ == i)
						{
							// The cursor marker is drawn last, over the row.
							apdat_.resCom_.seb[1].Draw(g, imgX-10, y+6, apdat_.resCom_.img, -1);
						}
						
						y += 18;
					}
					
					//読み込めるライセンスが一つもない場合
					if(list2_.Length == 0)
					{
						g.SetColor(30, 30, 30);
						// Centred vertically using half of window[11].
						g.DrawString(MyFormBase.LT("取得したライセンスはありません"),  120, window[6]+window[11]/2, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
					}

					g.PopFont();
					break;

					//履歴
				case 3:
					//名前
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("チームの歴史"), 120,  y, Graphics.ANCHOR_CENTER);
					
					
					//-----ｵｰﾅｰ
					
					g.PushClip(window[3], y-20, window[4], 48-12);
					// オーナー
					apdat_.DrawOwner(g, window[9]+32, y+24, 27, 0, apdat_.owner_);
					
					// ネーム
					apdat_.resGame_.DrawSeb(g, window[9]+15, y+26, 126, 0);
					
					// Ends the 36 px clip around the owner picture and name image.
					g.PopClip();
					
					//------スクロールバー
					DrawScroll(g, window, ary2_.Size(), 7, 0, 0x20000);
					
					y = window[6]+10;
					
					g.PushFont(10);
					// Seven history rows from scrollValue_, each 18 px.
					for(int i = scrollValue_; i < scrollValue_+7; i++ )
					{
						//配列数が超えていないか
						if(i >= ary2_.Size())
						{
							break;
						}
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						// ary2_ mixes History.Record items with boxed long timestamps; anything
						// not a Record is drawn as a date heading.
						if(ary2_.ElementAt(i) is History.Record)
						{
							History.Record record = (History.Record)ary2_.ElementAt(i);
							// tx is the text column, while x and py place the icon left of it.
							int tx = imgX+20;
							int x  = imgX+8;
							int py = y+12;
							// Clips the icon to the strip left of the text column; PopClip after
							// the switch runs for every record type.
							g.PushClip(window[9], y-4, tx-window[9]-2, 17);
							
							EntryData entryData = null;
							string desc = string.Empty;
							// desc stays empty for unmatched types or argument values, so the row
							// shows only its icon.
							switch(record.type_)
							{
								//ランク上昇
							case History.RecordType.Rank:
								{
									desc = MyFormBase.LT("ランク<0>に到達する。", record.args_[0]);
									apdat_.DrawNumImage(g, 90, record.args_[0], x, y, 0, 2);
								}break;
								//拠点移動
							case History.RecordType.Moving:
								{
									// Only the values 1 and 2 produce text.
									switch(record.args_[0])
									{
									case 1:	desc = MyFormBase.LT("とみた市にお引っ越し。");break;
									case 2:	desc = MyFormBase.LT("モナポ公国に拠点を移す。") ;	break;
									}
								}break;
								//新たに従業員を雇用する
							case History.RecordType.Employ:
								{
									desc = MyFormBase.LT("<0>さんが加入。", apdat_.characters_[record.args_[0]].name_);
									// Faces are shrunk to 0.8 to fit the 18 px rows.
									g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
									apdat_.DrawChara(g, x, py, 0, 2, apdat_.characters_[record.args_[0]]);
									g.PopMatrix();
								}break;
								//従業員が解雇される
							case History.RecordType.LayOff:
							{
								desc = MyFormBase.LT("<0>さんと涙のお別れ。", apdat_.characters_[record.args_[0]].name_);
								g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
								apdat_.DrawChara(g, x, py, 0, 2, apdat_.characters_[record.args_[0]]);
								g.PopMatrix();
							}break;
								//開発成功
							case History.RecordType.MakeCar:
								{
									desc = MyFormBase.LT("<0>の開発に成功する。", apdat_.carData_[record.args_[0]].name_);
									apdat_.DrawIcon(g, imgX-2, y-2, apdat_.carData_[record.args_[0]], false);
								}break;
								//建設成功
							case History.RecordType.Build:
								{
									desc = MyFormBase.LT("敷地内に<0>が完成する。", apdat_.chipModels_[record.args_[0]].name_);
									//地図の描画
									ChipModel drawChipModel = apdat_.chipModels_[record.args_[0]];
									// Chips covering at least 4 cells, such as 2×2, are drawn at
									// 0.125 instead of 0.25 and moved down 5 px.
									float scale    = 0.25f;
									int alignX = x-1;
									int alignY = py-7;
									if(drawChipModel.sizeWidth_*drawChipModel.sizeHeight_ >= 4)
									{
										scale /= 2;
										alignY += 5;
									}
									g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
									// The coordinates go in by ref, so DrawChipModel gets whatever
									// values BeginLocalCoordination leaves in alignX and alignY.
									g.BeginLocalCoordination(ref alignX, ref alignY);
									apdat_.DrawChipModel(g, apdat_.chipModels_[record.args_[0]], alignX, alignY, false, true);
									g.EndLocalCoordination();
									g.PopMatrix();
								}break;
								//エントリー
							case History.RecordType.Entry:
								{
									entryData = apdat_.entryData_[record.args_[0]];
									// For entry type 6 the rival is characters_[racers_[0][2]],
									// and text appears only when args_[1] is 0.
									if(entryData.type_ == 6)
									{
										Character driver = apdat_.characters_[entryData.racers_[0][2]];
										if(record.args_[1] == 0)
										{
											desc = MyFormBase.LT("<0>に勝利!!",driver.name_);
										}
									}else{
										// args_[1] encodes the result: -1 means took part, -2
										// retired, 0 won, 1–2 placed, and higher values print
										// args_[1]+1, so 4 shows as 5th.
										if(record.args_[1] == -1)
										{
											desc = MyFormBase.LT("<0>に初めて参加する。", entryData.name_);
										}else if(record.args_[1] == -2){
											desc = MyFormBase.LT("初の<0>、しかし無念のﾘﾀｲｱ。", entryData.name_);
										}else if(record.args_[1] == 0){
											desc = MyFormBase.LT("<0>に初挑戦で初優勝を果たす!!", entryData.name_);
										}else if(record.args_[1] <= 2){
											desc = MyFormBase.LT("<0>に挑戦し、入賞を果たす。", entryData.name_);
										}else{
											desc = MyFormBase.LT("<0>に挑戦し、<1>位に終わる。", entryData.name_ + "\t" + (record.args_[1]+1));
										}
									}
									
									//マーク
									if(record.args_[1] >= 0 && record.args_[1] < 3)
									{
										// A mark is drawn only for results 0 to 2.
										apdat_.resCom_.DrawSeb(g, x, py, 40, record.args_[1]);
									}
								}break;
								//勝利
							case History.RecordType.Victory:
								{
									entryData = apdat_.entryData_[record.args_[0]];
									// The wording depends on entry type: 6 names the rival driver,
									// 1 or 7 uses the champion text, and any other type uses the
									// plain win text.
									if(entryData.type_ == 6)
									{
										Character driver = apdat_.characters_[entryData.racers_[0][2]];
										desc = MyFormBase.LT("<0>に勝利!!",driver.name_);
									}else if(entryData.type_ == 1 || entryData.type_ == 7){
										desc = MyFormBase.LT("<0>のﾁｬﾝﾋﾟｵﾝに輝く!!",entryData.name_);
									}else{
										desc = MyFormBase.LT("<0>で優勝!!", entryData.name_);
									}
									apdat_.resCom_.DrawSeb(g, x, y+11, 40, 0);
								}break;

								//マシン爆破
							case History.RecordType.Destroy:
								// This type draws text only, with no icon.
								desc = MyFormBase.LT("<0>が爆発した…", apdat_.carData_[record.args_[0]].name_);
								break;

								//スポンサー契約
							case History.RecordType.Sponsor:
								desc = MyFormBase.LT("<0>と契約を結ぶ。", apdat_.sponsorData_[record.args_[0]].name_);
								apdat_.DrawIcon(g, imgX, y-2, apdat_.sponsorData_[record.args_[0]]);
								break;

								//ライセンス取得
							case History.RecordType.License:
								desc = MyFormBase.LT("<0>に合格!!", apdat_.licenseData_[record.args_[0]].name_);
								apdat_.resCom_.DrawSeb(g, imgX, y, 145, apdat_.licenseData_[record.args_[0]].icon_);
								break;

								//研究成功
							case History.RecordType.Research:
								desc = MyFormBase.LT("<0>の研究に成功する。", apdat_.itemData_[record.args_[0]].name_);
								apdat_.DrawIcon(g, imgX, y-2, apdat_.itemData_[record.args_[0]], false, false);
								break;

								//設立記念
								case History.RecordType.Start:
								// The founding text uses save_.strs[0] as its argument.
								desc = MyFormBase.LT("<0>が設立!!", apdat_.save_.strs[0]);
								g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
								// x and py change through ref, but both are redeclared for each
								// row, so the change stays in this row.
								g.BeginLocalCoordination(ref x, ref py);
								apdat_.DrawOwner(g, x, py, 54, 2, apdat_.owner_);
								g.EndLocalCoordination();
								g.PopMatrix();
								break;

								//フレンド
								case History.RecordType.Friend:
								desc = MyFormBase.LT("<0>さんとﾌﾚﾝﾄﾞになった。", record.str_);
								// If the friend lookup returns null, the picture is skipped but
								// the text from record.str_ is still shown.
								game.friend.GameFriend friend = game.friend.GameFriendManager.GetInstance().Get(record.args_[0]);
								if(friend != null)
								{
									g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
									g.BeginLocalCoordination(ref x, ref py);
									apdat_.DrawOwner(g, x, py, 54, 2, friend.owner_);
									g.EndLocalCoordination();
									g.PopMatrix();
								}
								break;
							}

							g.PopClip();

							g.SetColor(30, 30, 30);
							// The description wraps within the width from tx to 5 px inside the
							// right edge.
							g.DrawText(desc, tx, y+1, window[7]-5-tx);
						}else{
							// The date heading takes the long and converts it with GetCalendar;
							// these parts are not zero-padded.
							long time = (long)ary2_.ElementAt(i);
							int[] conv = apdat_.GetCalendar(time, false);
							
							g.SetColor(60, 100, 200);
							g.DrawString(MyFormBase.LT("<0>年 <1>月 <2>日", conv[0] + "\t" + conv[1] + "\t" + conv[2]), imgX, y+1);
						}

						y += 18;
					}
							
							
					g.PopFont();
					break;
			}
    }
		#endregion

		#region ｺﾝﾌｨｸﾞ
    private void TYPE_CONFIG_Draw(bririlin.unity.ui.Graphics g)
		{
			// The window height starts at 210-35+11 = 186.
			int seb = -35;
			int height = 210 + seb + 11;
			// Each settings item beyond five adds 24 px, so 8 items give 186+72 = 258; fewer than
			// five make the window shorter.
			if((CONFIG_NAMES.Length - 5) != 0)
			{
				height += (CONFIG_NAMES.Length - 5) * 24;
			}
			
			//背景
			int[] window = DrawWindow(g, 210, height, MyFormBase.LT("設定"), 4, 4, 39, 4);
			
			int x = window[9]+10;
			int y = window[6]+10;
			// Values sit between drawX and drawMax, to the right of the item names.
			int drawX  = x + 65;
			int drawMax= window[7] - 15;
			
			//-----設定項目の表記
			for(int i = 0; i < CONFIG_NAMES.Length; i++ )
			{
				//ｶｰｿﾙ
				int width = 36;
				// Cursor width for Japanese text depends on the item; other languages use a fixed
				// 56 px.
				if (i == CONFIG_BGM || i == CONFIG_SE)
				{
					width = 54;
				} else if (i == CONFIG_CURRENCY || i == CONFIG_ORIENTATION) {
					width = 48;
				}
				
				if(select_ == i)
				{
					g.SetColor(159, 189, 255);
					if(MyFormBase.Jp())
					{
						g.FillRect( x-1, y-1, width+2, 14);
					}else{
						g.FillRect( x-1, y-1, 14*4, 14);
					}
				}
				
				//選択項目へのﾀﾞｲﾚｸﾄﾀｯﾁ
				int eachX = x+30;
				// The touch region starts at x -120 and reaches eachX, so the area left of the
				// window also selects the row.
				surface.GameView.AddTouch(g, 6, -120, y-6, 120+eachX, 24, 0x20000 | i);
				
				//表記
				g.SetColor(30, 30, 30);
				g.DrawString(CONFIG_NAMES[i], x, y);
				
				// Current value of the item, read through its CONFIG_VALUES id.
				int val = GetTouchValue(CONFIG_VALUES[i], 0);
				
				if(CONFIG_VALUE_REVERSE[i])
				{
					// Reversed items swap 0 and 1 for display; (val+1)%2 maps 1 to 0 and 0 to 1.
					val = (val+1)%2;
				}
				
				//デフォルトタイプ
				if(i == CONFIG_BGM || i == CONFIG_SE)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// BGM and SE show their numeric level instead of option labels.
					g.DrawString((long)val, drawX-12, y, Graphics.ANCHOR_RIGHT);
					
					// Regions left of and right of the level carry different ExtendValues
					// constants; between them is a drag slider keyed on CONFIG_VALUES[i].
					surface.GameView.AddTouch(g, 21, eachX, y-6, drawX+20-eachX, 24, 0x20000 | i, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00010010));
					surface.GameView.AddTouch(g, 20, drawMax-20, y-6, 30*8, 24, 0x20000 | i, bririlin.unity.surface.TouchOption.Create().ExtendValues(0x00010012));
					// The drag origin adds g's origin to drawX+25, so the slider uses screen
					// coordinates; 4*3/2 evaluates to 6 in integer arithmetic.
					surface.GameView.AddTouch(g, 19, drawX+25, y-6, drawMax-drawX-50, 24, CONFIG_VALUES[i]
					                          , bririlin.unity.surface.TouchOption.Drag(g.GetOriginX()+drawX+25, g.GetOriginY(), drawMax-drawX-50, 0, 4*3/2, 0).Flag(4).ExtendValues
					                          (0x20000 | i));
				}else{
					//-----選択肢の表記
					for(int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++ )
					{
						//文字の表示エリア
						int[] drawAngle = apdat_.GetEvenlyDivisionArea(drawX, drawMax, 2, j, 2, true);
						
						//選択色
						bool canColor = false;
						// For orientation, -1 marks the first option and any other stored value
						// marks the second.
						if(i == CONFIG_ORIENTATION)
						{
							if(j == 0 && val == -1)
							{
								canColor = true;
							}else if(j == 1 && val != -1){
								canColor = true;
							}
						}else{
							if(val == j)
							{
								canColor = true;
							}
						}
						
						if(canColor)
						{
							g.SetColor(159, 189, 255);
							// The 54 px highlight is centred on the option column.
							g.FillRect(drawAngle[0]+(drawAngle[1]-drawAngle[0])/2-26-1, y-1, 54, 14);
						}
						
						//設定文字
						g.SetColor(30, 30, 30);
						// The first speed option is greyed while sysSave_.ints[7] is 0, and the
						// continue below gives it no touch region.
						if(i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[7] == 0)
						{
							g.SetColor(128, 128, 128);
						}
						// This option is only greyed; it still gets its touch region further down.
						if(i == CONFIG_ORIENTATION && j == 0 && bririlin.common.cfg.Config.ADMOB_ENABLE &&  bririlin.common.cfg.Config.TRIAL_VERSION)
						{
							g.SetColor(128, 128, 128);
						}
						g.DrawString(CONFIG_VALUE_NAMES[i][j], drawAngle[0]+(drawAngle[1]-drawAngle[0])/2, y, Graphics.ANCHOR_CENTER);
						
						//クリック判定を調えられていないので勝手にskip
						if(i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[7] == 0)
						{
							continue;
						}
						
						int setValue;
						
						if(i == CONFIG_ORIENTATION)
						{
							if(j == 0)
							{
								setValue = -1;
							}else{
								// The second orientation option stores the app's current
								// orientation, not a fixed number.
								setValue = app_.GetOrientation();
							}
							
						}else{
							//逆値
							setValue = j;
							if(CONFIG_VALUE_REVERSE[i])
							{
								// Reversed items store the swapped value, so the stored value
								// matches the value read above.
								setValue = (setValue+1)%2;
							}
						}
						
						//クリック判定
						if(j == 0)
						{
							// The first option's region runs from eachX to just past its column;
							// later options start 2 px left of their column and are 240 px wide.
							surface.GameView.AddTouch(g, 6, eachX, y-6, drawAngle[1]+2-eachX, 24, Tv(CONFIG_VALUES[i], setValue), 
							                          bririlin.unity.surface.TouchOption.Create().ExtendValues(0x20000 | i));
						}else{
							surface.GameView.AddTouch(g, 6, drawAngle[0]-2, y-6, 30*8, 24, Tv(CONFIG_VALUES[i], setValue), 
							                          bririlin.unity.surface.TouchOption.Create().ExtendValues(0x20000 | i));
						}
					}
					//左右矢印
					apdat_.resCom_.DrawSeb(g, drawX-7-loopCounter_%20/5, y+4, 5, 3);
					// loopCounter_%20/5 cycles through 0–3, moving the two arrows outward and
					// back.
					apdat_.resCom_.DrawSeb(g, drawMax+loopCounter_%20/5, y+4, 5, 1);
				}
				y += 24;
			}
			
			//-----説明文
			y = GetBoxFooterY(window[8]);
			// Help text for the item under the cursor, drawn in the window footer.
			if(select_ == CONFIG_QUALITY)
			{
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT("速度優先にすると一部の演出や"), window[9]+15, y, 17);
				// The second help line sits 18 px (24/2+6) below the first.
				g.DrawString(MyFormBase.LT("表示が削除されます"), window[9]+15, y+24/2+6, 17);
			}else if(select_ == CONFIG_SPEED){
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT("ゲームの動作速度を変更します"), window[9]+15, y, 17);
				//クリア状況
				g.SetColor(200, 0, 0);
				// The red notice is drawn without the 17 anchor value used by the other help
				// lines.
				g.DrawString(MyFormBase.LT("ｹﾞｰﾑをｸﾘｱすると変更できます"), window[9]+15, y+24/2+6);
			}else if(select_ == CONFIG_BGM || select_ == CONFIG_SE){
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT("ゲーム中のボリュームを"), window[9]+15, y, 17);
				g.DrawString(MyFormBase.LT("設定します"), window[9]+15, y+24/2+6, 17);
			}else if(select_ == CONFIG_CURRENCY){
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT("お金の表記を変更できます"), window[9]+15, y, 17);
				g.DrawString(MyFormBase.LT("\\100 = $1というレートです"), window[9]+15, y+24/2+6, 17);
			}else if(select_ == CONFIG_ORIENTATION){
				if(bririlin.common.cfg.Config.ADMOB_ENABLE && bririlin.common.cfg.Config.TRIAL_VERSION)
				{
					
					g.SetColor(200, 0, 0);
					// In English this uses fixed literals instead of LT lookups.
					g.DrawString(MyFormBase.En() ? "Landscape mode available" : MyFormBase.LT("横画面モードは"), window[9]+15, y, 17);
					g.DrawString(MyFormBase.En() ? "in the Full Version!" : MyFormBase.LT("正式版でご利用頂けます!!"), window[9]+15, y+24/2+6, 17);
				}else{
					g.SetColor(30, 30, 30);
					g.DrawString(MyFormBase.LT("本体の向きに合わせて"), window[9]+15, y, 17);
					g.DrawString(MyFormBase.LT("画面を回転するか設定します"), window[9]+15, y+24/2+6, 17);
				}
			}else if(select_ == CONFIG_CHANGE_SPEED){
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT("レース中の速度表記を"), window[9]+15, y, 17);
				g.DrawString(MyFormBase.LT("mph、km/hに変更します"), window[9]+15, y+24/2+6, 17);
			}else if(select_ == CONFIG_VIB){
				g.DrawString(MyFormBase.LT("端末の振動機能を"), window[9]+5, y  );
				g.DrawString(MyFormBase.LT("使用するか設定します"), window[9]+5, y+24/2+6);
				
			}
		}
		#endregion

  }
}
