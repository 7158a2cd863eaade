/*
 * Shared helpers for the game's AppData: wiping a record store, linear searches over humans and
 * the garage, drawing highlighted command and select labels with an animated cursor, drawing
 * speech balloons and choosing which balloon wins, splitting a range evenly, sorting, and filling
 * the z-sort object buffer. The drawing and layout helpers return shared arrays (drawCommand_tmp,
 * drawSelect_tmp, drawFukidashiWindow_result, getEvenlyDivisionArea_tmp_), so each call overwrites
 * the previous result and callers must copy any values they keep. The z-sort buffer is used in two
 * steps: ClearZSortObjects resets the counts, then InsertGameObject fills the rows already
 * allocated and grows the tables only when they run out.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.io;
using game;
using ResCom = resource.ResCommon;
using bririlin.unity.util;
using Vector = java.util.Vector;
using java.util;
using Locale = resource.Locale;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using main;
using bririlin.common.cfg;
using bririlin.unity;

namespace main
{
	public partial class AppData 
		: SaveRecorder
	{
		/// <summary>
		/// リソース再ダウンロードの処理(test.cs)
		/// </summary>
		public void ResourceReDownload()
		{
			// When Config.APPLI_TYPE is 1 nothing is wiped and nothing is saved.
			if( Config.APPLI_TYPE == 1 )
				return;
			// The flag word sysSave_.ints[1] is rewritten in memory through BitUtil.Off with 1,
			// and it reaches storage only through SaveSystem in the finally block.
			sysSave_.ints[1] = BitUtil.Off( sysSave_.ints[1], 1 );
			RecordStore rs = null;
			try
			{
				rs = RecordStore.OpenRecordStore( 1 );
				rs.RemoveAllRecord();
			}
			finally
			{
				// rs stays null if OpenRecordStore throws, and errors from closing are swallowed,
				// so SaveSystem still runs; an exception from opening or clearing the store still
				// propagates after the finally block.
				if( rs != null )
				{
					try
					{
						rs.CloseRecordStore();
					}
					catch( Exception ) { }
				}
				rs = null;
				SaveSystem();
			}
		}

		/// <summary>
		/// Returns the first index whose value equals key, or -1 for a null array or no match; for
		/// example {4,7,7} with key 7 gives 1.
		/// </summary>
		public static int SearchInteger( int[] array, int key )
		{
			if( null == array )
				return -1;
			for( int i = 0; i < array.Length; i++ )
			{
				if( array[ i ] == key )
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// 人を検索します。
		/// </summary>
		/// <returns>Human.</returns>
		/// <param name="chara">CharacterIndex(0..25).</param>
		public Human SearchHuman( int chara )
		{
			return SearchHuman( chara, allHumans_ );
		}
		
		public Human SearchHuman( int chara, Vector humans )
		{
			int i = SearchHumanIndex( chara, humans );
			if( -1 == i )
				return null;
			return (Human)humans.ElementAt( i );
		}
		
		/// <summary>
		/// Search humanIndex. chara = CharacterIndex(0-25)
		/// </summary>
		public int SearchHumanIndex( int chara )
		{
			return SearchHumanIndex( chara, allHumans_ );
		}
		
		/// <summary>
		/// Only elements with type_ 0 can match, so a Human of another type is skipped even when
		/// its characterIndex_ equals chara; every element is cast to Human.
		/// </summary>
		public int SearchHumanIndex( int chara, Vector humans )
		{
			for( int i = 0; i < humans.Size(); ++i )
			{
				Human vh = (Human)humans.ElementAt( i );
				if( 0 == vh.type_
					&& vh.characterIndex_ == chara )
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// carからHumanを検索する
		/// </summary>
		/// <returns>The car.</returns>
		/// <param name="car">Car.</param>
		public Human SearchCar( Car car )
		{
			// Scans humans_[1] only and matches by reference, returning the first Human whose car_
			// is this exact Car object, or null.
			for( int i = 0; i < humans_[ 1 ].Size(); i++ )
			{
				Human vh = (Human)humans_[ 1 ].ElementAt( i );
				if( vh.car_ == car )
				{
					return vh;
				}
			}
			return null;
		}
		
		public int SearchGarage( Car car )
		{
			if( null == car )
				return -1;
			for( int i = 0; i < garage_.Count; ++i )
			{
				if( garage_[ i ] == car )
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// -1 means no car and returns null without scanning; null garage slots are skipped and the
		/// first matching id_ wins.
		/// </summary>
		public Car SearchGarage( int carId )
		{
			if( carId == -1 )
				return null;
			for( int i = 0; i < garage_.Count; ++i )
			{
				if( garage_[ i ] == null )
					continue;
				if( garage_[ i ].id_ == carId )
					return (Car)garage_[ i ];
			}
			return null;
		}
		
		/**
		 * コマンド描画.
		 * 開始Ｘ座標。開始Ｙ座標。開始Ｗ幅。開始Ｈ高さ
		 * Y　は文字のＹを指す。
		 */
		public int[] DrawCommand( Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame )
		{
			return DrawCommand( g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT );
		}
		
		/// <summary>
		/// The text box comes from Graphics.GetAnchorPosition on the measured string; the highlight
		/// is drawn only when active and form is the top form, then the text, then the cursor
		/// sprite.
		/// </summary>
		public int[] DrawCommand( Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor )
		{
			Font f = g.GetFont( null );
			int w = f.StringWidth( str );
			int h = f.GetHeight();
			
			int[] r = Graphics.GetAnchorPosition(
				x, y, w, h, anchor );
			// The current color becomes the text color, and on a highlight it is replaced by
			// selectTextColor unless it is gray (128,128,128), so grayed-out commands stay gray.
			int col = g.GetColor();
			if( active )
			{
				if( IsTopForm( form ) )
				{
					g.SetColor( COLOR_COMMAND_BG );
					g.FillRect(
						r[ 0 ] - margin, r[ 1 ] - 1,
						w + margin * 2, h + 2 );
					if( col != Graphics.GetColorOfRGB( 128, 128, 128 ) )
					{
						col = selectTextColor;
					}
				}
			}
			g.SetColor( col );
			g.DrawString( str, r[ 0 ], r[ 1 ] );
			if( cursor && IsTopForm( form ) )
			{
				// The cursor sits 7px past the right padding and 6px below the text top; frame
				// modulo the sprite's frame count loops it, so frame 25 on an 8-frame sprite shows
				// frame 1.
				resCom_.DrawSeb(
					g, r[ 0 ] + w + margin + 7, r[ 1 ] + 6, 0, frame % resCom_.seb[ 0 ].GetMaxFrame() );
			}
			// The returned box is the text widened by margin on each side plus one pixel above and
			// below; r=(50,20), w=40, h=12, margin 4 gives {46,19,48,14}.
			drawCommand_tmp[ 0 ] = r[ 0 ] - margin;
			drawCommand_tmp[ 1 ] = r[ 1 ] - 1;
			drawCommand_tmp[ 2 ] = w + margin * 2;
			drawCommand_tmp[ 3 ] = h + 2;
			return drawCommand_tmp;
		}
		
		/// <summary>
		/// Fixed-width variant: x,y is the top-left of a box of width w, the anchor only moves the
		/// text's draw point inside it, and the highlight here does not depend on IsTopForm.
		/// </summary>
		public int[] DrawCommand( Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame )
		{
			Font f = g.GetFont( null );
			
			int h = f.GetHeight(); // 文字の上下の間が仕様上あるので
								   // 文字の高さを求める関数を使っても
								   // その値を使っても合わない。
								   // この値で正解。

			int wx = x;
			int wy = y;
			// Bit 2 centers and bit 4 right-aligns horizontally, and bits 32 and 64 move down by
			// half or full height; x=10, w=100, anchor 2 gives wx=60.
			if( ( anchor & 2 ) != 0 )
			{
				wx += w / 2;
			}
			else if( ( anchor & 4 ) != 0 )
			{
				wx += w;
			}
			if( ( anchor & 32 ) != 0 )
			{
				wy += h / 2;
			}
			else if( ( anchor & 64 ) != 0 )
			{
				wy += h;
			}
			int col = g.GetColor();
			if( active )
			{
				g.SetColor(
					COLOR_COMMAND_BG );
				g.FillRect(
					x, y - 1, w, h + 2 );
				if( col != Graphics.GetColorOfRGB( 128, 128, 128 ) )
				{
					col = COLOR_COMMAND_TEXT;
				}
			}
			g.SetColor( col );
			g.DrawString( str, wx, wy, anchor );
			if( cursor && IsTopForm( form ) )
			{
				// The cursor goes right of the box unless that lands left of x=120, then it moves
				// 7px left of the box and uses sprite set 1; x=20, w=80 gives cx 107, so cx
				// becomes 13.
				int cx = x + w + 7;
				int fr = 0;
				if( cx < 120 )
				{
					cx = x - 7;
					fr = 1;
				}
				resCom_.DrawSeb(
					g, cx, y + 6, fr, frame % resCom_.seb[ fr ].GetMaxFrame() );
			}
			drawCommand_tmp[ 0 ] = x;
			// The returned top is wy - 1, which includes any vertical anchor shift, and the width
			// is w with no margin.
			drawCommand_tmp[ 1 ] = wy - 1;
			drawCommand_tmp[ 2 ] = w;
			drawCommand_tmp[ 3 ] = h + 2;
			return drawCommand_tmp;
		}
		
		// ラジオ操作風に
		public int[] DrawSelect( Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame )
		{
			// Same layout as DrawCommand but with COLOR_SELECT_BG, COLOR_SELECT_TEXT and the
			// separate drawSelect_tmp result array.
			return DrawSelect( g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT );
		}

		public int[] DrawSelect( Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor )
		{
			Font f = g.GetFont( null );
			int w = f.StringWidth( str );
			int h = f.GetHeight();
			
			int[] r = Graphics.GetAnchorPosition(
				x, y, w, h, anchor );
			
			int col = g.GetColor();
			if( active )
			{
				if( IsTopForm( form ) )
				{
					g.SetColor( COLOR_SELECT_BG );
					g.FillRect(
						r[ 0 ] - margin, r[ 1 ] - 1,
						w + margin * 2, h + 2 );
					if( col != Graphics.GetColorOfRGB( 128, 128, 128 ) )
					{
						col = selectTextColor;
					}
				}
			}

			g.SetColor( col );
			g.DrawString( str, r[ 0 ], r[ 1 ] );
			if( cursor && IsTopForm( form ) )
			{
				resCom_.DrawSeb(
					g, r[ 0 ] + w + margin + 7, r[ 1 ] + 6, 0, frame % resCom_.seb[ 0 ].GetMaxFrame() );
			}
			drawSelect_tmp[ 0 ] = r[ 0 ] - margin;
			drawSelect_tmp[ 1 ] = r[ 1 ] - 1;
			drawSelect_tmp[ 2 ] = w + margin * 2;
			drawSelect_tmp[ 3 ] = h + 2;
			return drawSelect_tmp;
		}
		
		/// <summary>
		/// Fixed-width select: text is laid out by DrawText within width w from x,y, and the cursor
		/// always uses sprite set 0 to the right with no edge check.
		/// </summary>
		public int[] DrawSelect( Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame )
		{
			Font f = g.GetFont( null );
			
			int h = f.GetHeight( );
			
			int wx = x;
			int wy = y;
			if( ( anchor & 2 ) != 0 )
			{
				wx += w / 2;
			}
			else if( ( anchor & 4 ) != 0 )
			{
				wx += w;
			}
			if( ( anchor & 32 ) != 0 )
			{
				wy += h / 2;
			}
			else if( ( anchor & 64 ) != 0 )
			{
				wy += h;
			}
			
			int col = g.GetColor();
			if( active )
			{
				g.SetColor(
					COLOR_SELECT_BG );
				g.FillRect(
					x, y - 1, w, h + 2 );
				if( col != Graphics.GetColorOfRGB( 128, 128, 128 ) )
				{
					col = COLOR_SELECT_TEXT;
				}
			}
			g.SetColor( col );
			g.DrawText( str, x, y, w, anchor );
			if( cursor && IsTopForm( form ) )
			{
				resCom_.DrawSeb(
					g, x + w + 7, y + 6, 0, frame % resCom_.seb[ 0 ].GetMaxFrame() );
			}
			drawSelect_tmp[ 0 ] = x;
			drawSelect_tmp[ 1 ] = wy - 1;
			drawSelect_tmp[ 2 ] = w;
			drawSelect_tmp[ 3 ] = h + 2;
			return drawSelect_tmp;
		}
		
		/// <summary>
		/// Adds add to the same [type][index] counter in every table of recordReports_, so all
		/// tables accumulate this event equally.
		/// </summary>
		public void AddReport( int type, int index, long add )
		{
			for( int i = 0; i < recordReports_.Length; i++ )
			{
				recordReports_[ i ][ type ][ index ] += add;
			}
		}
		
		public static void Gc()
		{
			java.lang.JSystem.Gc( );
		}
		
		/// <summary>
		/// Ascending bubble sort in place: each pass carries the smallest remaining value from the
		/// end down to position i; {3,1,2} becomes {1,3,2}, then {1,2,3}.
		/// </summary>
		public static void Sort( int[] list )
		{
			// There are level items, sort them in increasing order		
			for( int i = 0; i < list.Length - 1; ++i )
			{
				for( int j = list.Length - 1; j > i; --j )
				{
					if( list[ j - 1 ] > list[ j ] )
					{
						// Swap the j'th and j-1'th elements
						int temp = list[ j ];
						list[ j ] = list[ j - 1 ];
						list[ j - 1 ] = temp;
					}
				}
			}
		}
		
		/// <summary>
		/// 夜か調べる
		/// </summary>
		public bool CheckNightTime()
		{
			//モードの設定はここで調べる
			//次回開始時に時刻が変わるように変えた
			return CheckNightTime( this.save_.ints[3] );
		}
		
		/// <summary>
		/// The hour is time / TIME_HOUR by integer division, and hours 0 to 4 and 21 upward are
		/// night; with no wrap, hours past 23 also count as night.
		/// </summary>
		public bool CheckNightTime( int time )
		{
			//モードの設定はここで調べる
			//次回開始時に時刻が変わるように変えた
			int ch = time / TIME_HOUR;
			return ch < 5 || 21 <= ch;
		}
		
		/**
		 * 指定された点がポリゴンの中にあるか調べます。
		 * @param x	調べたい座標x
		 * @param y	調べたい座標y
		 * @param aPoint	ポリゴンを構成する点を格納した配列
		 * @return	ポリゴンの中にあればtrueが、無ければfalseが返ります。
		 */
		internal bool CheckPointInPolygon( int x, int y, int[][] aPoint )
		{
			// Winding count for a ray from the point toward larger x: each edge crossing the
			// point's height adds -1 or +1 by its vertical direction.
			int ret = 0;
			int[] point1 = aPoint[ 0 ];
			bool sameX1 = x <= point1[ 0 ];
			bool sameY1 = y <= point1[ 1 ];
			// Runs Length times, and i % Length closes the polygon back to the first vertex; at
			// least one point with two coordinates is required.
			for( int i = 1; i < aPoint.Length + 1; ++i )
			{
				int[] point2 = aPoint[ i % aPoint.Length ];
				bool sameX2 = x <= point2[ 0 ];
				bool sameY2 = y <= point2[ 1 ];

				// Only edges whose ends lie on opposite sides of height y count, which also keeps
				// the divisor below nonzero.
				if( sameY1 != sameY2 )
				{
					// With both ends on the same side in x, the edge counts only when both lie at
					// or right of the point, and no interpolation is needed.
					if( sameX1 == sameX2 )
					{
						if( sameX1)
						{
							ret += sameY1 ? -1 : +1;
						}
					}
					else
					{
						// Integer interpolation of the edge's x at height y; edge (0,0)-(10,10)
						// and point (3,5) give 0+10*5/10=5, and 3<=5 counts.
						if( x <= point1[ 0 ] + ( point2[ 0 ] - point1[ 0 ] ) * ( y - point1[ 1 ] ) / ( point2[ 1 ] - point1[ 1 ] ) )
						{
							ret += sameY1 ? -1 : +1;
						}
					}
				}

				point1 = point2;
				sameX1 = sameX2;
				sameY1 = sameY2;
			}
			// A square wound once gives +1 or -1, and any nonzero count is inside.
			return ret != 0;
		}
		
		//////////////////////////////////////////////////////////////////////
		//
		//   吹き出し
		//
		//////////////////////////////////////////////////////////////////////
		// 吹き出しウィンドウを描画
		// [좌표계] 주로 기체의 바닥이 y의 기준 위치가 됨. 폭은 짝수지만 tail 있으면 안됨. width는 토탈 12px 추가 된다
		public int[] DrawFukidashiWindow( Graphics g, float x, float y, int width )
		{
			return DrawFukidashiWindow( g, x, y, width, true );
		}
		
		public int[] DrawFukidashiWindow( Graphics g, float x, float y, int width, bool tail )
		{
			return DrawFukidashiWindow( g, x, y, width, tail, 0, 0 );
		}
		
		public int[] DrawFukidashiWindow( Graphics g, float x, float y, int width, bool tail, float vx, int vw )
		{
			// fukiX defaults to the caller's x, taken before any clamping below moves the window,
			// so the tail stays where the caller asked.
			return DrawFukidashiWindow( g, x, y, width, tail, vx, vw, x );
		}

		/// <summary>
		/// With a local matrix the window is drawn around a translated origin; the width is made
		/// even and 4 is added, so 31 becomes 36 and 30 becomes 34.
		/// </summary>
		public int[] DrawFukidashiWindow( Graphics g, float x, float y, int width, bool tail, float vx, int vw, float fukiX )
		{
			if( g.CheckLocalMatrix() )
			{
				g.PushMatrix( Matrix.Translate( x, y ) );
				x = y = 0;
			}
			
			int w = width;
			w += (w % 2) + 4;
			
			// [좌표계] 예상 좌/우에 표시 되도록 강제 변경
			if( vw != 0 )
			{
				vx += 6;
				vw -= 12;					// [좌표계] 좌우 6 px 간을 둠
				if( x - w/2 < vx ) x = vx + w/2;
				if( x + w/2 > vx + vw ) x = vx + vw - w/2;
			}

			{
				// The reported area is always 12px high, starts 15px above y and is centered on
				// the possibly clamped x.
				int[] area = drawFukidashiWindow_result;
				area[ 0 ] = (int)(x - w/2);
				area[ 1 ] = (int)(y - 15);			// [좌표계] 3.4 upper_margin으로부터
				area[ 2 ] = w;
				area[ 3 ] = 12;
			}
			// Sprite set 31 supplies the frames: 0 and 1 for the left and right caps, 2 for the
			// middle strip, 3 for the tail.
			resCom_.DrawSeb( g, x - w / 2, y, 31, 0 );
			resCom_.DrawSeb( g, x + w / 2, y, 31, 1 );
            
			
			// 線分を描画する
			// 端数リセットして1ドット単位で抜き出して描画
			int[] image = resCom_.seb[ 31 ].GetSprite( 2, 0 );
			int dw = 0;
			// The strip is tiled with image[4] as the step and the last piece is cut to what
			// remains; w=36 with step 16 draws 16, 16 and 4.
			while( dw < w )
			{
				int sw = image[ 4 ];
				if( dw + sw > w )
				{
					sw = w - dw;
				}
				g.DrawImage(
					resCom_.img[ image[ 1 ] ], x - w / 2 + dw + image[ 6 ], y + image[ 7 ], image[ 2 ], image[ 3 ], sw, image[ 5 ] );
				dw += sw;
			}
			
			if( tail )
			{
				resCom_.DrawSeb( g, fukiX, y, 31, 3 );
			}

			if( g.CheckLocalMatrix() )
				g.PopMatrix();

			return drawFukidashiWindow_result;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//   吹き出し２
		//
		//////////////////////////////////////////////////////////////////////
		// 吹き出しウィンドウを描画
		// [좌표계] 주로 기체의 바닥이 y의 기준 위치가 됨. 폭은 짝수지만 tail 있으면 안됨. width는 토탈 12px 추가 된다
		public void DrawFukidashiWindow2( Graphics g, int x, int y, int width, bool tail, int fukiX, string str, bool warn )
		{
			// Draws the frame, then the string centered twice: first one pixel lower in a light
			// color, then on top in a warning or normal color.
			DrawFukidashiWindow2( g, x, y, width, tail, fukiX );
		
			g.SetColor( Graphics.GetColorOfRGB( 208, 214, 192 ) );
			g.DrawString( str, x + width / 2, y - 15 + 1, 2 );
			if( warn )
			{
				g.SetColor( Graphics.GetColorOfRGB( CHIP_DESIGN_OFFICE, 55, 75 ) );
			}
			else
			{
				g.SetColor( Graphics.GetColorOfRGB( 55, 164, 75 ) );
			}
			g.DrawString( str, x + width / 2, y - 15, 2 );
		}
		
		/// <summary>
		/// Integer variant with x as the left edge: no width rounding, no centering, no clamping
		/// and no matrix handling, with caps at x and x+width.
		/// </summary>
		public void DrawFukidashiWindow2( Graphics g, int x, int y, int width, bool tail, int fukiX )
		{
			int w = width;

			resCom_.DrawSeb( g, x, y, 31, 0 );
			resCom_.DrawSeb( g, x + w, y, 31, 1 );

			// 線分を描画する
			// 端数リセットして1ドット単位で抜き出して描画
			int[] image = resCom_.seb[ 31 ].GetSprite( 2, 0 );
			int dw = 0;
			while( dw < w )
			{
				int sw = image[ 4 ];
				if( dw + sw > w )
				{
					sw = w - dw;
				}
				g.DrawImage(
					resCom_.img[ image[ 1 ] ], x + dw + image[ 6 ], y + image[ 7 ], image[ 2 ], image[ 3 ], sw, image[ 5 ] );
				dw += sw;
			}

			if( tail )
			{
				resCom_.DrawSeb( g, fukiX, y, 31, 3 );
			}
		}
		
		/// <summary>
		/// Ids at or past FUKIDASHITEXT.Length keep y; effect 1 bobs only while time&lt;16, effect
		/// 4 bobs without limit, and effects 2 and 3 move up or down by Graph.Easing.
		/// </summary>
		public int GetFukidashiY(int y, int fukidashiId, int time)
		{
			if (fukidashiId >= FUKIDASHITEXT.Length)
				return y;
			
			int effect = FUKIDASHIPARAM[fukidashiId][0];
			int drawY = y;
			if (effect == 1)
			{
				// 200msごとに1px上下する。
				if (time < 16)
				{
					// (time/4)%2 lifts one pixel during times 4-7 and 12-15; time 5 gives y-1,
					// time 9 gives y.
					drawY = y - (time / 4) % 2;// 1と3のとき
				}
			}
			else if (effect == 2)
			{
				drawY = y - Graph.Easing(0, 3, 3, time, 0);
			}
			else if (effect == 3)
			{
				drawY = y + Graph.Easing(0, 3, 3, time, 0);
			}
			else if (effect == 4)
			{
				drawY = y - (time / 4) % 2;// 1と3のときu「おまかせ」はふわふわ（上下１ｐｘ）
			}
			return drawY;
		}

		/// <summary>
		/// Three paths: id 32 draws a text-less balloon around an icon, a null text draws sprite
		/// set 30 frame id directly, and any other id draws a text balloon.
		/// </summary>
		public void DrawFukidashi( Graphics g, int x, int y, int fukidashiId, int time, float scale = 1 )
		{
			if( fukidashiId >= FUKIDASHITEXT.Length )
				return;
			
			// x and y are passed by ref and used after this call; the early return above keeps
			// begin and end paired.
			g.BeginLocalCoordination(ref x, ref y);

			int effect = FUKIDASHIPARAM[ fukidashiId][ 0 ];
			int drawY = GetFukidashiY( y, fukidashiId, time ); 
		
			if (fukidashiId == 32) {
				var rect = resCom_.seb [56].GetBoundingRect ();
				// The space reserved is 80% of the seb 56 bounding width, matching the 0.8 scale
				// in the delegate so the icon fits.
				float textMaxWidth = rect [2] * 0.8f;

				Balloon fukidashi = new Balloon (String.Empty, -15972869);
				fukidashi.SetSpace ((int)textMaxWidth, 0, 0, 0, delegate(Graphics bg, float by, RectangleF bleft, RectangleF bright) {
					bg.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
					resCom_.DrawSeb (bg, bleft.left + bleft.Width() / 2f, by+1, 56);
					bg.PopMatrix();
				});
				fukidashi.Draw (g, x, drawY);
			} else {
				String fukidashiText = FUKIDASHITEXT [fukidashiId];

				if (fukidashiText == null) {
					if (fukidashiId == 39)
					{
						//余白のオーラを点滅で表示
						int i = Util.Easing2(0, 128, 20, IApplication.GetCurrentApp().GetTotalFrames() % 20, 0);
						g.PushBlendMode(1, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, i);
						resCom_.DrawSeb (g, x, drawY, 30, fukidashiId);
						g.PopBlendMode();
					}
					else
					{
						resCom_.DrawSeb (g, x, drawY, 30, fukidashiId);
					}
				} else {
					Balloon fukidashi = new Balloon (fukidashiText, -15972869);
					fukidashi.Scale = scale;
					// A second parameter of 1 switches the text color, and ids 33 and 34 add sway
					// driven by sprite set 51 in modes 0 and 1.
					if (FUKIDASHIPARAM [fukidashiId] [1] == 1) {
						// 色反転
						fukidashi.TextColor = -51144;
					}
					if (fukidashiId == 33) {
						// 揺れる吹き出し
						fukidashi.SetSpace (null, 0, resCom_.seb [51], 0);
					}
					if (fukidashiId == 34) {
						// ぴこぴこ揺れる吹き出し
						fukidashi.SetSpace (null, 0, resCom_.seb [51], 1);
					}
					fukidashi.Draw (g, x, drawY);
				}
			}

			g.EndLocalCoordination();
		}

		/// <summary>吹き出し表示優先度判定</summary>
		/// <param name="src">表示しようと思う吹き出し</param>
		/// <param name="dest">表示中の吹き出し</param>
		public bool CheckFukidashiPriority(int src, int dest)
		{
			return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
		}
		
		/// <summary>
		/// Three tiers: 100 and 1 for the listed ids, 0 for the rest, and -1 for no balloon, so
		/// anything can replace an empty slot.
		/// </summary>
		public int GetFukidashiPriority(int fukidashi)
		{
			if (fukidashi == -1)
				return -1;
			if (fukidashi == 6) return 100;//コンテニューの次回の吹き出し表示中は他を表示しない
			if (fukidashi == 14) return 100;//覚悟残り少ない
			if (fukidashi == 15) return 100;//コンテニュー
			if (fukidashi == 16) return 100;//クリア
			if (fukidashi == 17) return 100;//敗北
			if (fukidashi == 18) return 100;//失格
			if (fukidashi == 19) return 100;//打ち切れない（チーム戦）
			if (fukidashi == 36) return 100;//リタイア
			if (fukidashi == 37) return 100;//ちょっとつかれた
			if (fukidashi == 38) return 100;//もうムリ
			if (fukidashi == 23) return 1;//チームコネクト中
			if (fukidashi == 46) return 1;
			if (fukidashi == 33 || fukidashi == 34) return 1;//メガの出現、報酬見送り
			if (fukidashi == 57 || fukidashi == 58) return 1;//ホットショット予約

			return 0;
		}

		//////////////////////////////////////////////////////////////////////
		//
		//   吹き出し
		//
		//////////////////////////////////////////////////////////////////////

		public void DrawZSortObjects( Graphics gr, int zlist )
		{
			DrawZSortObjects( gr, zlist, -1 );
		}
		
		/// <summary>
		/// 均等割の座標を取得
		/// </summary>
		/// <param name="left">割りたい範囲の左端</param>
		/// <param name="right">割りたい範囲の右端</param>
		/// <param name="padding">項目間の余白</param>
		/// <param name="index">何番目か</param>
		/// <param name="max">何項目あるか</param>
		/// <returns>int[3]{ start, end, center } で返す</returns>
		public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max, bool center = true )
		{
			// A single centered item gets a half-width box in the middle; 0..200 gives
			// {50,150,100}, and padding and index are ignored.
			if (max == 1 && center)
			{
				int width = right - left;
				int middle = left + width / 2;
				getEvenlyDivisionArea_tmp_[0] = middle - width / 4;
				getEvenlyDivisionArea_tmp_[1] = middle + width / 4;
				getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
				return getEvenlyDivisionArea_tmp_;
			}
			// Equal integer widths after max-1 gaps; 0..200, padding 10, max 3 gives w=60, index 1
			// gives {70,130,100}, and leftover pixels fall after the last item.
			int w = (right - left - padding * (max - 1)) / max;
			getEvenlyDivisionArea_tmp_[0] = left + index * (w + padding);
			getEvenlyDivisionArea_tmp_[1] = left + index * (w + padding) + w;
			getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
			return getEvenlyDivisionArea_tmp_;
		}

		/// <summary>
		/// Matches id_ on any Human in allHumans_, of any type_, and returns the first.
		/// </summary>
		public Human SearchHumanId( int id ) 
		{
			for( int i = 0; i < allHumans_.Size(); ++i )
			{
				Human vh = (Human)allHumans_.ElementAt( i );
				if( vh.id_ == id )
				{
					return vh;
				}
			}
			return null;
		}

		/// <summary>
		/// Descending form of Sort: the comparison is reversed, so the largest values bubble to the
		/// front.
		/// </summary>
		public void BubbleSort(int[] list)
		{
			// There are level items, sort them in decreasing order		
			for( int i = 0; i < list.Length - 1; ++i )
			{
				for( int j = list.Length - 1; j > i; --j )
				{
					if( list[ j - 1 ] < list[ j ] )
					{
						// Swap the j'th and j-1'th elements
						int temp = list[ j ];
						list[ j ] = list[ j - 1 ];
						list[ j - 1 ] = temp;
					}
				}
			}
		}

		/// <summary>
		/// Resets only the counts of z-lists 0 and 1; the rows and color arrays stay allocated and
		/// are overwritten by later inserts.
		/// </summary>
		public void ClearZSortObjects()
		{
			for (int zlist = 0; zlist < 2; zlist++)
			{
				gameObjectSize_[zlist] = 0;
				gameObjectColorSize_[zlist] = 0;
			}
		}
		/// <summary>
		/// Appends a 12-slot row to the z-list and returns that row itself, which a later insert
		/// after a clear will overwrite.
		/// </summary>
		public int[] InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag = 0, int layer = -1, int alpha = -1, int[] vertexColos = null)
		{
			int[][] objects = gameObjects_[zlist];
			int i = gameObjectSize_[zlist];
			// When full, the table grows by 100 fresh rows and keeps the existing row references,
			// so rows already returned stay valid.
			if (objects.Length <= i)
			{
				var newObjects = new int[objects.Length + 100][];
				for (int j = 0; j < objects.Length; j++)
					newObjects[j] = objects[j];

				for (int j = objects.Length; j < newObjects.Length; j++)
					newObjects[j] = new int[12];

				this.gameObjects_[zlist] = objects = newObjects;
			}

			var obj = objects[i];
			obj[0] = type;
			obj[1] = id;
			obj[2] = depth;
			obj[3] = seb;
			obj[4] = frame;
			obj[5] = x;
			obj[6] = y;
			obj[7] = flag;
			obj[8] = layer;
			obj[9] = alpha;
			// Slots 10 and 11 are reset to -1 on insert; slot 10 then takes the color row index
			// when vertex colors are given.
			obj[10] = -1;
			obj[11] = -1;

			if (vertexColos != null)
			{
				// Color rows are pooled: a new int[4] is added only when the pool is used up, and
				// Array.Copy takes as many values as the row holds, so vertexColos needs at least
				// that many.
				if (this.gameObjectColorSize_[zlist] >= this.gameObjectColors_[zlist].Count)
					this.gameObjectColors_[zlist].Add(new int[4]);
				
				var colorList = this.gameObjectColors_[zlist][this.gameObjectColorSize_[zlist]];
				Array.Copy(vertexColos, colorList, colorList.Length);
				obj[10] = this.gameObjectColorSize_[zlist];
				this.gameObjectColorSize_[zlist]++;
			}
			
			// The count rises only after the row is filled, so the returned row is the last entry
			// of this z-list.
			gameObjectSize_[zlist]++;
			return obj;
		}
	}
}
