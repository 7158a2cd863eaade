/*
 * Draws two kinds of SubForm screens. The first is the grand prix entry page: it builds a text
 * layout for the entry's description once, draws the background, title and level stars, and adds
 * either two fame-hall buttons or one join button. The second is the car detail page shared by the
 * garage, race-machine, repair, model-info, parking and fame-select types. It picks the car, draws
 * one of two spec pages or a description page according to scrollValue_, draws the equipment
 * slots, and draws a bottom command area chosen by the car's state and the form type. Touch
 * regions are registered as the buttons are drawn, using codes such as (2 << 16) | i, (14 << 16) |
 * i and (21 << 16) | i.
 */
using System;
using System.IO;
using game;
using game.paint;
using main;
using data;
using game.ui;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.surface;
using UnityEngine;
using Store = game.Store;
using Graphics = bririlin.unity.ui.Graphics;
using Util = main.Util;
using Vector = System.Collections.ArrayList;

namespace form{
public partial class SubForm : MyFormBase, java.lang.JRunnable{

	/// <summary>
	/// The entry shown is list1_[page_]; the window's page indicator uses page_ out of
	/// list1_.Length.
	/// </summary>
	private void TYPE_ENTRY_GRANDPRIX_Draw( Graphics g ){
		EntryData entry = apdat_.entryData_[ list1_[ page_ ] ];
		string qualification = entry == null ? null : entry.GetQualification();
		// The returned array holds layout edges. This method reads [6] as the content top, [9] as
		// the left edge, [10] as the inner width, [7] and [8] as the right and bottom edges, and
		// [1] and [3] for the command row.
		int[] window = DrawWindow( g, 228, 186, LT("ｸﾞﾗﾝﾌﾟﾘ ｴﾝﾄﾘｰ"),
				4, 6, 21, 0, page_, list1_.Length, 0, 0 );
		// 本文
		if( textLay_ == null ){
			textLay_ = new TextLayout( true, true );
			textLay_.SetSize( window[10] - 6, 36 );
			textLay_.SetFontSize( Language.Japanese() ? 9 : 11 );
			textLay_.SetLineSpace( 3 );
			textLay_.SetAnchor( 34 );
			textLay_.SetSpeed( 1500 );
			String text = entry.explain_;
			if( qualification != null ){
				text += "<br>" + qualification;
			}
			textLay_.SetText( text );
		}
		int x = window[9] + 10;
		int y = GetBoxHeaderY( window[6] );
		y = GetBoxHeaderY( window[6] );
		y = window[6] + 14;
		// Two filled rects form a 2 px light border and a 1 px darker border, then drawing is
		// clipped to the 91 px high picture frame.
		int fw = window[9] + 2;
		int fh = window[6] + 2;
		int fwidth = window[10] - 5;
		int fheight = 91;
		g.SetColor( 0xCC, 0xCC, 0xCC );
		g.FillRect( fw - 2, fh - 2, fwidth + 4, fheight + 4 );
		g.SetColor( 153, 153, 153 );
		g.FillRect( fw - 1, fh - 1, fwidth + 2, fheight + 2 );
		g.PushClip( fw, fh, fwidth, fheight );
		// World entries use sprite frame 1 and the others frame 0. In the returned array, [1] is
		// the image index, [2] and [3] the source origin, and [4] and [5] the source size. The
		// height keeps the aspect ratio: a 200x100 source drawn 220 wide becomes 110 high, is
		// centred vertically, and the clip trims the overflow.
		int[] bg = apdat_.resChart_.seb[6].GetSprite( entry.IsWorld() ? 1 : 0, 0 );
		int width = fwidth;
		int height = (bg[5] * fwidth) / bg[4];
		g.DrawScaledImage( apdat_.resChart_.img[bg[1]], 
				fw + fwidth / 2 - width / 2, fh + fheight / 2 - height / 2, 
				width, height, bg[2], bg[3], bg[4], bg[5] );
		// A black overlay at alpha 96 dims the picture; the swipe box then draws below the 24 px
		// title band.
		g.SetColor( 0, 0, 0, 96 );
		g.FillRect( fw, fh, fwidth, fheight );
		swipeBox_.Draw( g, fw, fh + 24, fwidth, fheight - 24, GrandprixRender );
		g.PopClip();
		// タイトル
		g.SetColor( 255, 255, 160 );
		Util.DrawStringShadow( g, LT("『<0>』",entry.GetName(false, -1)), 
			120, window[6] + 5, Graphics.GetColorOfRGB( 30, 30, 30 ), 2 );
		// レベル星
		int starCount = AppData.ClampMin( (entry.level_ + 1) / 2, 5 );
		int starW = 8;
		g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
		for( int i=0; i<starCount; ++i ){
			int sx = 120 - starCount * starW / 2 + i * starW;
			int sy = window[6] + 17;
			int type = 0;
			if( i * 2 == entry.level_ - 1 ){
				type = 1; 
			}else if( i * 2 < entry.level_ - 1 ){
				type = 2; 
			}
			// Frame 0 is drawn as the empty star, then frame type on top of it.
			apdat_.resGame_.DrawSebAnchor( g, sx, sy, 22, 0, 2 );
			apdat_.resGame_.DrawSebAnchor( g, sx, sy, 22, type, 2 );
		}
		g.PopMatrix();
		// 出場条件など
		y = fh + fheight + 5;
		apdat_.DrawBox( g, window[9], y, window[7], window[8] );
		g.PushClip( window[9], y, window[7] - window[9], window[8] - y );
		textLay_.Draw( g, window[9] + 3, y + 5 );
		textLay_.Frame();
		g.PopClip();
		// New entries get a badge, and list2_[entry.id_] is incremented on every draw while the
		// entry is shown.
		if( entry.new_ ){
			apdat_.resCom_.DrawSeb( g, window[9], window[6] - 1, 16 );
			list2_[entry.id_]++;
		}
		// コマンド
		y = GetBoxFooterY( window[8] );
		// For fame entries, total counts acquired car models and fame counts those with a fame
		// record. possible counts garage cars that can enter and whose model has no record yet.
		if( entry.Check( EntryData.FLAG_FAME ) ){
			int total = 0;
			int fame = 0;
			int possible = 0;
			foreach( CarData carData in apdat_.carData_ ){
				if( carData == null ){
					continue;
				}
				if( !carData.acquired_ ){
					continue;
				}
				if( carData.fameRecord_ != null ){
					fame++;
				}
				total++;
			}
			foreach( Car car in apdat_.garage_ ){
				if( car == null ){
					continue;
				}
				if( car.CanEntry(null) 
						&& car.GetData().fameRecord_ == null ){
					possible++;
				}
			}
			for( int i=0; i<2; ++i ){
				// The two buttons split the row evenly. Touch code (2 << 16) | i tells them apart,
				// and select_ highlights the chosen one.
				int[] xys = apdat_.GetEvenlyDivisionArea( window[3]+5, window[1]-5, 0, i, 2, true );
				string text = string.Empty;
				if( i == 0 ){
					text = LT( "ｴﾝﾄﾘｰ済み(<0>/<1>台)", possible + "\t" + total );
				}else if( i == 1 ){
					text = LT( "殿堂(<0>/<1>台)", fame + "\t" + total );
				}
				g.SetColor( 0, 0, 0 );
				int[] area = DrawCommand( g, text, xys[2], y, BOX_6,
						select_ == i, 5, select_ == i );
				surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3],
						( 2 << 16 ) | i );
			}
		}else{
			// Other entries show a single join command with a plain touch region.
			g.SetColor( 0, 0, 0 );
			int[] area = DrawCommand( g, LT( "ｸﾞﾗﾝﾌﾟﾘに参加する" ), 
					120, y, BOX_6, true, NATIVEFONT, true );
			surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3] );
		}
	}

	private void TYPE_GARAGE_Draw( Graphics g ){
		// ウィンドウ
		String title = string.Empty;
		if( type_ == TYPE_GARAGE ){
			title = LT("ガレージ");
		}else if( type_ == TYPE_RACE_MACHINE ){
			title = LT("出場するマシン");
		}else if( type_ == TYPE_REPAIR_CAR ){
			title = LT("修理するマシン");
		}else if( type_ == TYPE_MODELCAR_INFO ){
			title = LT("車種情報");
		}else if( type_ == TYPE_PARKING_SELECT ){
			title = LT("展示車の選択");
		}else if( type_ == TYPE_FAME_CAR_SELECT ){
			title = LT("出場するマシン");
		}
		bool modelcal = type_ == TYPE_MODELCAR_INFO;
		// Model info uses a window 35 px shorter and 35 px higher than the other types.
		int window_height = 214;
		int window_y = 43;
		if( modelcal ){
			window_height -= 35;
			window_y -= 35;
		}
		int[] window = DrawWindow( g, 230, window_height, title,
				8, 24, window_y, 4, page_, list1_.Length, 0, 0 );
		//
		int x = window[9] + 10;
		int y = GetBoxHeaderY( window[6] );
		Car car = null;
		// Model info reuses a sample car in car_, rebuilt only when its base differs from
		// list1_[page_]. Every other type shows the garage car at that index.
		if( type_ == TYPE_MODELCAR_INFO ){
			if( car_ == null || car_.base_ != list1_[page_] ){
				car_ = new Car( 0, -1, list1_[page_], -1 );
				car_.sample_ = true;
			}
			car = car_;
		}else{
			car = apdat_.garage_[list1_[page_]];
		}
		y = GetBoxHeaderY( window[6] );
		apdat_.DrawGrade( g, window[9] - 5, y + 1, car.GetData(), car.grade_, TOP|LEFT );
		if( car.lock_ ){
			apdat_.DrawLock( g, window[9]+5-12, y+1+12, 0 );
		}
		// Fame entries show the fame grand prix icon at 0.67 scale under the lock position.
		if( car.IsFameEntry() ){
			g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
			apdat_.DrawIcon( g, window[9]+5-12, y+1+12+10, apdat_.entryData_[EntryData.ID_FAME_GP] );
			g.PopMatrix();
		}
		g.SetColor( Graphics.GetColorOfRGB( 60, 100, 200 ) );
		g.DrawString( car.GetBodyStyle().name_, window[9]+5, y );
		g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
		if( car != null ){
			int swidth = 74;
			int sx = 120 - swidth / 2;
			// Model info shows the model name and rank. Other types show the car's name as a
			// selector with touch code 0 and key Z, plus rarity, level and rank.
			if( modelcal ){
				CarData carData = car.GetData();
				g.DrawText( carData.name_, sx, y, swidth, BOX_6 );
				apdat_.resGame_.DrawSebAnchor( g, window[7] - 18, y+2, 74, RIGHT | TOP );
				apdat_.resCom_.DrawSebAnchor( g, window[7] - 5, y, 34, carData.GetRank(), RIGHT|TOP );
			}else{
				int[] charens = DrawSelect( g, car.name_, sx, y,
					    swidth, BOX_6, true, false );
				surface.GameView.AddTouch( g, NORMALLEFTARROW, charens[0], charens[1], charens[2],
						charens[3], 0, bririlin.unity.surface.TouchOption.Create(2048).Keys(InputKeyCode.Z) );
				apdat_.DrawSebLevel( g, window[7]-15-20, y+1, car.GetRare(), RIGHT|TOP );
				apdat_.DrawLevel( g, window[7]-15, y+1, car, -1, RIGHT|TOP );
				apdat_.resCom_.DrawSebAnchor( g, window[7], y+1, 34, car.GetRank(), RIGHT|TOP );
			}
		}
		// スペック
		int spec_scroll = scrollValue_;
		if( car == null )spec_scroll = 0;
		// scrollValue_ 0 and 1 are the two spec pages; any other value shows the description page.
		if( scrollValue_ == 0 || scrollValue_ == 1 ){
			y = window[6] + 14;
			g.PushFont( SPEC_FONTSIZE );
			//
			int font_height = window[6] + 9;
			int diff = 3;
			int line = font_height + diff + 45 + 1;
			int col = window[9] + 77;
			int y2 = font_height;
			int col4 = col + 55;
			//
			int col3 = col4 + 5;
			if( scrollValue_ == 0 ){
				// Page 0 lists five spec indices in rows 15 px apart, each with its value at 0.83
				// scale and a gauge. The fourth label is shifted 10 px left.
				int [] spec = new int [] { 
					1, 2, 3, 18, 19 
				};
				for( int i=0; i<spec.Length; ++i ){
					int sp = spec[i];
					g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
					if( i == 3 ){
						g.DrawString( CarData.SPECKNAMES[sp], col - 10, y2 );
					}else{
						g.DrawString( CarData.SPECKNAMES[sp], col, y2 );
					}
					if( car != null ){
						int value = car.GetSpeck( sp, true, true );
						int x1 = col3;
						int gaugeWidth = window[7] - 10 - x1;
						g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
						apdat_.DrawNumImage( g, 23, value, col4, y2 + 1, TOP|LEFT, 4 );
						g.PopMatrix();
						apdat_.DrawCarGauge( g, x1, y2, gaugeWidth, sp, value, TOP|LEFT );
					}
					y2 += 15;
				}
				g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
				g.DrawString( LT("ｸﾞﾘｯﾌﾟ"), col, y2 );
				// Grip icons are right-aligned 16 px apart. With three road specs, the first is at
				// right - 56 and the last at right - 24. A value of exactly 100 is drawn in soft
				// render mode with no rank badge.
				for( int i=0; i<CarData.ROADSPECKS.Length; ++i ){
					int sp = CarData.ROADSPECKS[i];
					int w = 14;
					int diameter = w + 2;
					int x1 = window[7] - 10 - w - (CarData.ROADSPECKS.Length - 1) * diameter + i * diameter;
					int value = 100;
					if( car != null ){
						value = car.GetSpeck( sp, true, true );
					}
					if( value == 100 ){
						g.PushRenderMode( RENDER_SOFT, 64, 191 );
					}
					g.PushMatrix(Matrix.ScaleTemporary(w / 14f, w / 14f));
					apdat_.resCom_.DrawSeb( g, x1, y2 - 1, 131, i );
					g.PopMatrix();
					if( value == 100 ){
						g.PopRenderMode();
					}
					if( car != null && value != 100 ){
						int rank = apdat_.GetCompatiRank( value );
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
						apdat_.resCom_.DrawSebAnchor( g, x1 + w, y2 - 1, 43, rank, RIGHT | TOP );
						g.PopMatrix();
					}
				}
			}else if( scrollValue_ == 1 ){
				// Page 1 arranges its 12 codes in two columns of six, using i / 6 for the column
				// and i % 6 for the row. Negative codes are computed rows: -1 feature, -2 style,
				// -3 tune ratio, -4 KERS fill and -5 grade. Code -9 is skipped.
				int col6 = window[7] - 10;
				int col7 = col4 - 9;
				int col8 = col3 - 3;
				int [] spec = new int [] { 
					22, 23, 24, 25,
					-4, -3, -5, -2, -1, 
					6, 7, 26
				};
				for( int i = 0; i < spec.Length; ++i ){
					int sp = spec[i];
					if( sp == -9 ){
						continue;
					}
					bool pickup = sp >= 0 && (CarData.SPECKPARAMS[ sp ][4] & 8) != 0;
					int index1 = i / 6;
					int index2 = i % 6;
					int scol;
					int ecol;
					if( index1 == 0 ){
						scol = col;
						ecol = col7;
					}else{
						scol = col8;
						ecol = col6;
					}
					y2 = font_height + index2 * 15;
					String sname = string.Empty;
					if( sp == -1 ){
						sname = LT("特性");
					}else if( sp == -2 ){
						sname = LT("ｽﾀｲﾙ");
					}else if( sp == -3 ){
						sname = LT("改良");
					}else if( sp == -4 ){
						sname = "KERS";
					}else if( sp == -5 ){
						sname = LT("ｸﾞﾚｰﾄﾞ");
					}else{
						sname = CarData.SPECKNAMES2[sp];
					}
					g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
					if( Jp() ){
						g.DrawString( sname, scol, y2 );
					}else{
						g.DrawText( sname, scol, y2, 24, 0 );
					}
					if( car == null ){
						continue;
					}
					//
					g.SetColor( 30, 30, 30 );
					sname = string.Empty;					
					if( sp == -1 ){
						sname = car.GetFeature().name_;
					}else if( sp == -2 ){
						sname = car.GetBodyStyle().name_;
					}else if( sp == -3 ){
						CarData carData = car.GetData();
						sname = carData.GetTuneRatio() + "%";
					}else if( sp == -4 ){
						sname = car.kers_ * 100 / car.GetKersCapacity() + "%";
					}else if( sp == -5 ){
						apdat_.DrawGrade( g, ecol, y2 - 1, car.GetData(), car.grade_, RIGHT|TOP );
						continue;
					}else{
						int value = car.GetSpeck2( sp, true, true );
						String unit = CarData.GetSpeckUnit( sp );
						// Specs whose parameter has bit 4 are coloured blue above 100 and red
						// below 100.
						if( (CarData.SPECKPARAMS[ sp ][4] & 4) != 0 ){
							if( value > 100 ){
								g.SetColor( 0, 0, 255 );
							}
							if( value < 100 ){
								g.SetColor( 255, 0, 0 );
							}
						}
						// When a spec has a unit, the unit is drawn at ecol - 10 and the value
						// right-aligned 4 px to its left, and the shared right-aligned draw is
						// skipped.
						if( unit.Length > 0 ){
							g.DrawString( AppData.ChangeMeasurementSystem(unit, null), ecol - 10, y2);
							g.DrawString( CarData.GetSpeckText( sp, value, false, false ), ecol - 10 - 4, y2, RIGHT | TOP);
							continue;
						}
						sname = CarData.GetSpeckText( sp, value, false, true );
					}
					g.DrawString( sname, ecol, y2, RIGHT | TOP );
				}
			}
			//
			y2 = font_height + 60;
			if( scrollValue_ == 0 ){
				g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
				g.DrawText( LT("耐久"), window[9]+7, y2, 24, 0 );
				if( car != null ){
					int durability = car.durability_;
					// A car in state 5 shows durability 0 whatever durability_ holds.
					if( car.state_ == 5 ){
						durability = 0;
					}
					g.SetColor( 30, 30, 30 );
					if( modelcal ){
						g.DrawString( car.GetSpeck(0, true, true), col - 10, y2, RIGHT | TOP );
					}else{
						g.DrawString( durability + "/" + 
								Format( car.GetSpeck(0, true, true),2 ), col - 10, y2, RIGHT|TOP );
					}
				}
				y2 += 15;
				// The race-machine screen shows this entry's fuel cost instead of the potential
				// score.
				if( type_ == TYPE_RACE_MACHINE ){
					ItemData itemData = apdat_.itemData_[3];
					g.PushMatrix(Matrix.ScaleTemporary(0.86f, 0.86f));
					apdat_.DrawIcon( g, window[9] + 7, y2 - 2, itemData, false, false );
					g.PopMatrix();
					int cost = entry_.GetFuelCost( arg1_, car );
					apdat_.DrawNumFuel( g, cost, col - 10, y2, itemData, RIGHT | TOP );
				}else{
					g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
					g.DrawString( LT("ﾎﾟﾃﾝｼｬﾙ"), window[9]+7, y2 );
					// Potential is the average of specs 1, 2 and half of spec 3 boosted by spec 18
					// percent. For example, specs 90 and 80, with spec 3 at 100 and spec 18 at 20,
					// give (90 + 80 + 60) / 3 = 76.
					int speed = ( car.speck_[1] + car.speck_[2] + ( car.speck_[3]+car.speck_[3]*car.speck_[18]/100)/2 )/3;
					g.SetColor( 30, 30, 30 );
					g.DrawString( speed, col - 10, y2, RIGHT | TOP );
				}
			}else{
				g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
				g.DrawString( LT("ﾅｲﾄﾛ"), window[9]+7, y2 );
				if( car != null ){
					g.SetColor( 30, 30, 30 );
					if( modelcal ){
						g.DrawString( Comma( car.GetNitroMax() ), col - 10, y2, RIGHT | TOP );
					}else{
						g.DrawString( (car.nitro_ * 100 / car.GetNitroMax()) + "%", col - 10, y2, RIGHT | TOP );
					}
				}
				y2 += 15;
				//
				g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
				g.DrawString( LT("修理"), window[9]+7, y2 );
				if( car != null ){
					// Repair time is the smallest time across groups, unless a group already holds
					// this car as car_ or repair_; that group's time is used and the search stops.
					// A car needing no repair keeps long.MaxValue and shows dashes.
					int repairRatio = car.GetSpeck( 0, true, true ) - car.durability_;
					long repairTime = long.MaxValue;
					//
					if( repairRatio > 0 ){
						for( int i=0; i<apdat_.groups_.Length; ++i ){
							Group group = apdat_.groups_[ i ];
							long time = group.GetRepairTime( car, repairRatio );
							if( repairTime > time ){
								repairTime = time;
							}
							if( group.car_ == car || group.repair_ == car ){
								repairTime = time;
								break;
							}
						}
					}
					if( repairTime == long.MaxValue || modelcal ){
						g.SetColor( 128, 128, 128 );
						g.DrawString( "------", col - 10, y2, RIGHT | TOP );
					}else{
						g.SetColor( 30, 30, 30 );
						g.DrawString( AppData.GetTimeTextUnit( repairTime, true, 1, false, ' ' ), 
									col - 10, y2, RIGHT | TOP );
					}
				}
			}
			if( car != null ){
				// A car matching save slot 30 or 32 takes the character id from slot 29 or 31. The
				// id is dropped when that character belongs to a team other than 0.
				int chara_id = -1;
				if( car.id_ == apdat_.save_.ints[30] ){
					chara_id = apdat_.save_.ints[29];
				}else if( car.id_ == apdat_.save_.ints[32] ){
					chara_id = apdat_.save_.ints[31];
				}
				if( chara_id != -1 ){
					if( apdat_.characters_[chara_id].GetTeamId() != 0 ){
						chara_id = -1;
					}
				}
				int car_x = window[9] + (col - window[9]) / 2 - 3;
				int car_y = y + 38 + 6 - 20 + 14;
				int stype = 4;
				// The durability circle is hidden for model info and for cars under development.
				if( !modelcal && !car.IsDevelop() ){
					apdat_.DrawDuraCircle( g, car_x, car_y, 
							car.state_ == 5 ? 0 : car.durability_, 
							car.GetSpeck( 0, true, true ), 1.0f );
				}
				apdat_.DrawCar( g, car_x, car_y, new PaintCar( car, stype, 0, 0, 0 ).SetLoop(loopCounter_), 0, -1 );
				if( !modelcal ){
					// ﾅｲﾄﾛ
					int btn_x = window[9] + 6;
					DrawNitroButton( g, btn_x + 1, window[6] + 5 + 1, car );
					// State 5 shows a red boxed label in place of the KERS gauge; the gauge is
					// drawn only when FLAG_KERS is set.
					if( car.state_ == 5 ){
						g.PushFont(TINY);
						string text = LT( "廃車" );
						int fy = font_height;
						int textWidth = g.StringWidth( text );
						int fx = col - 10 - textWidth;
						g.SetColor( 255, 0, 0 );
						g.DrawRect2( fx - 1.5f, fy - 1.5f, 
								textWidth + 3, 11 );												
						g.SetColor( 255, 0, 0 );
						g.DrawString( text, fx, fy );
						g.PopFont();
					}else if( apdat_.Check( AppData.FLAG_KERS ) ){
						apdat_.DrawCarKers( g, col - 20, window[6] + 7, car, car.kers_, 0.0f, TOP|LEFT, 0.5f, 0 );
					}
				}
				// 推定成績
				if( type_ == TYPE_RACE_MACHINE ){
					// The race-machine estimate is drawn only when the view is not being touched,
					// or when the touch check passes.
					if( view_.CheckTouch( LEFT | VERTICAL 
							) || !view_.IsTouch() ){
						DrawEntryEstimate( g, car_x, car_y - 25, 
							entry_, team_, group_, car, true, true );
					}
				}
			}
			//
			int maxEquip = 8;
			int offset = 75;
			int size = 32 * offset / 100;
			int space = size + 1;
			int width = size + space * ( maxEquip - 1 );
			int height = size;
			int ex = window[9] + window[10] / 2 - width / 2 - 1;
			int ey = window[8] - 6 - height;
			if( car != null ){
				int [] categories = car.GetEquipCategory();
				int volumeUpped = 0;
				// Scrapped cars (state 5) and developing cars are drawn with the luminance blend
				// and get no change arrows.
				bool normal = car.state_ != 5 && !car.IsDevelop();
				for( int i=0; i<maxEquip; ++i ){
					x = ex + i * space;
					y = ey;
					// Slots beyond GetPartsMax show sprite 69 frame 2 and take no further drawing
					// or touch.
					bool isEquip = i < car.GetPartsMax();
					if( isEquip ){
						if( !normal ){
							g.PushBlendMode( BLEND_LUM_TRANS, 0 );
						}
						apdat_.DrawIcon( g, x, y, car.parts_[i], true, false, offset );
						if( car.parts_[i] != null && car.parts_[i].HasLevel() ){
							float local = offset / 50f;
							g.PushMatrix(Matrix.Scale(0.67f, 0.67f));
							apdat_.DrawSebIconLevel( g, x, y + 16f * local - 6f - 1, car.parts_[i].GetRare(), TOP | LEFT );
							apdat_.DrawNumImage( g, 82, car.parts_[i].level_, x + 7, y + 16f * local - 6, LEFT | TOP, 0 );
							g.PopMatrix();
						}
						if( !normal ){
							g.PopBlendMode();
						}
					}else{
						g.PushMatrix(Matrix.ScaleTemporary(offset / 100f, offset / 100f));
						apdat_.resCom_.DrawSeb( g, x, y, 69, 2 );
						g.PopMatrix();
					}
					if( !isEquip ){
						continue;
					}
					// An empty slot with a category shows a placeholder: tire 0, outside 1, inside
					// 2, system 4, and -1 for any other category.
					if( categories[i] != -1 && car.parts_[i] == null ){
						int otype = -1;
						if( categories[i] == PARTS_CATE_TIRE ){
							otype = 0;
						}else if( categories[i] == PARTS_CATE_INSIDE ){
							otype = 2;
						}else if( categories[i] == PARTS_CATE_OUTSIDE ){
							otype = 1;
						}else if( categories[i] == PARTS_SYSTEM ){
							otype = 4;
						}
						apdat_.resGame_.DrawSeb( g, x, y, 87, otype );
					}
					if( modelcal ){
						continue;
					}
					// Empty slots that can take a part get an arrow that bobs 1 px every 20 ticks.
					// volumeUpped limits the touch guide to the first such slot.
					if( car.parts_[i] == null && normal ){
						bool possible = car.IsPartsChangePossible( i );
						// チュートリアル用矢印
						if( possible ){
							apdat_.resGame_.DrawSeb( g, x + 1, 
								y + 21 + loopCounter_ / 20 % 2, 88 );
							if( volumeUpped == 0 && apdat_.IsTouchGuideVisible(16) ){
								apdat_.DrawTouchGuide( g, x + size / 2, y + 5, 2 );
							}
							++volumeUpped;
						}
					}
					// Touch code (21 << 16) | i with key X opens slot i, for normal cars or for
					// slots that already hold a part.
					if( normal || car.parts_[i] != null ){
						surface.GameView.AddTouch( g, NORMALLEFTARROW, x, y, size, size, 
								( 21 << 16 ) | i, TouchOption
								.Create(2048).Keys(InputKeyCode.X) );
					}
				}
			}
			if( type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT ){
				// The qualification balloon blinks, shown for 20 frames and hidden for 20, while
				// the car fails this entry's qualification.
				if( !entry_.CheckQualification( car ) && frame_ / 20 % 2 == 0 ){
					string qualification = string.Empty;
					if( entry_.Check( EntryData.FLAG_FAME ) 
							&& car.GetData().fameRecord_ != null ){
						qualification = LT("この車種は殿堂入り済みです");
					}else{
						qualification = "出場資格を満たしていません";
					}
					Balloon balloon = new Balloon( qualification, Graphics.GetColorOfRGB( 255, 0, 0 ) );
					balloon.SetTail(false);
					balloon.Draw( g, 120, window[6] + 16 );
				}
			}
			g.PopFont();
		}else{
			// The description page shows the model name, body style, explanation and feature
			// skill. It draws the car with the driver of the first group that has one, or with an
			// empty PaintChara.
			int y2 = window[6] + 9 + 3;
			CarData carData = car.GetData();
			int xx = window[9] + 7;
			int ww = window[7] - 3 - xx;
			g.PushFont( SPEC_FONTSIZE );
			int space = 12;
			//
			y = y2;
			// 車種名
			g.SetColor( Graphics.GetColorOfRGB(60, 100, 200) );
			g.DrawString( LT("車種      : <0>", carData.name_), xx, y );
			y += space;
			g.DrawString( LT("ﾎﾞﾃﾞｨｽﾀｲﾙ : <0>", carData.GetBodyStyle().name_), xx, y );
			y += space * 2 - 5;
			TextLayout.Draw( g,
					carData.GetExplain(),
					xx, y, ww,
					window[8] - y, Graphics.GetColorOfRGB(60, 100, 200),
					3, CENTER|TOP );
			//
			PaintCar paintCar = new PaintCar( car, 4, 0, 0, 0 );
			PaintChara paintChara = new PaintChara();
			foreach( Group group in apdat_.groups_ ){
				int id = group.GetDriverId();
				if( id != -1 ){
					paintChara = new PaintChara( apdat_.characters_[id], -1, -1, 0, -1 );
					break;
				}
			}
			int xxx = window[9]+140;
			apdat_.DrawCar( g, xxx, 
					y2 + 20, paintCar.SetLoop(loopCounter_), paintChara, 0, -1 );
			SkillData skillData = apdat_.skillData_[car.GetData().feature_];
			y += space * 5 - 3;
			g.DrawString( LT("特性 : <0>", skillData.name_), xx, y );
			y += space;
			TextLayout.Draw( g,
					TextLayout.RemovePositionTag( skillData.explain_ ),
					xx, y, ww,
					window[8] - y, Graphics.GetColorOfRGB(60, 100, 200),
					3, CENTER|TOP );
			g.PopFont();
		}
		// ボタン類
		if( type_ == TYPE_GARAGE || type_ == TYPE_MODELCAR_INFO ){
			if( car != null ){
				DrawScroll( g, window, 3, 1, 0, scrollValue_, 2 << 16 );
			}
		}
		// ボタン類
		y = GetBoxFooterY( window[8] );
		g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
		// Development progress is mecTime_ * 100 / mecMaxTime_ for the group holding the car.
		if( car.IsDevelop() ){
			int index = apdat_.GetCarGroup( car );
			int progress = apdat_.groups_[index].mecTime_ * 100 / apdat_.groups_[index].mecMaxTime_;
			g.DrawString( LT( "開発進捗<0>%", progress ), 120, y + 10, BOX_6 );
		}else if( type_ == TYPE_PARKING_SELECT ){
			g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
			int[] area = DrawCommand( g, LT( "展示する" ), 
					120, y + 10, BOX_6, true, NATIVEFONT, true );
			surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3] );
		}else if( car.state_ == 4 || car.state_ == 6 ){
			Group group = apdat_.groups_[apdat_.GetWorkCarGroup( car )];
			long workMax = 0;
			int skipMedal = group.GetMecWorkSkipMedal();
			if( car.state_ == 4 ){
				workMax = car.GetAnalysisProgressMax();
			}else if( car.state_ == 6 ){
				workMax = car.GetEvolutionTime();
			}
			int progress = (int)(group.mecProgress_ * 100f / workMax);
			apdat_.DrawChara( g, 125, y + 35, 14, 4 + loopCounter_/8%2, apdat_.characters_[group.GetMainTalkChara()], 0, -1 );
			if( car.state_ == 4 ){
				Balloon balloon = new Balloon( LT("解析{0}%",progress), unchecked( (int)0xFF0C45FB ) );
				balloon.Draw( g, 120, y + 12 );
			}else if( car.state_ == 6 ){
				Balloon balloon = new Balloon( LT("進化{0}%",progress), unchecked( (int)0xFF0C45FB ) );
				balloon.Draw( g, 120, y + 12 );
			}
			y += 20;
			for( int i=0; i<2; ++i ){
				int[] xys = apdat_.GetEvenlyDivisionArea( window[9]+10, window[7]-10, 10, i, 2, true );
				if( i == 0 ){
					int[] area = DrawCommandMedal( g, xys[2], y, skipMedal, LT("で完了"), 1, BOX_6, i == value3_ );
					surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3],
							( 14 << 16 ) | i );
				}else{																										
					g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
					int[] area = DrawCommand( g, LT( "中止する" ), 
						xys[0] + ( xys[1] - xys[0] ) / 2, y, BOX_6, 
						i == value3_, 5, i == value3_ );
					surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3],
							( 14 << 16 ) | i );
				}
			}
		}else if( type_ == TYPE_GARAGE ){
			// Garage, race-machine and fame-select screens fill the area below window[8] with a
			// swipe box drawn by GarageCommandRender.
			y = window[8];
			swipeBox_.Draw( g, window[3], y, window[4], window[2] - y - 1, this.GarageCommandRender );
		}else if( type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT ){
			y = window[8];
			swipeBox_.Draw( g, window[3], y, window[4], window[2] - y - 1, this.GarageCommandRender );
		}else if( type_ == TYPE_REPAIR_CAR ){
			// Repair shows one repair command with a plain touch region.
			g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
			int[] area = DrawCommand( g, LT( "修理する" ), 
				120, y, BOX_6, true, NATIVEFONT, true );
			surface.GameView.AddTouch( g, BOX_6, area[0], area[1], area[2], area[3] );
		}
	}

}
}
