/*
 * Scrolls a row or column of equally sized items by drag and flick, draws them through an
 * ItemRender callback, and turns taps into a selected and a decided item index. Init builds
 * items_, SetSelect picks the item to center on, and SetRender supplies the drawing callback. Each
 * Draw then advances inertial scrolling, lays out and renders the visible items, and registers a
 * touch area with the game view. OnTouchEvent reads the scale and origin that the last Draw stored
 * and hit-tests the item positions Draw wrote. It changes the scroll, focus, marker and decision
 * state that later Draws and GetDecide read. Init must run before Draw and OnTouchEvent.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.surface;
using Math = System.Math;
namespace game.ui {

/**
 * スクロールボックス
 *
 */
public class SwipeBox
{
	/// <summary>
	/// Copied from scrollValue_ on press; a drag sets the scroll to this value minus the drag
	/// distance, so the distance counts from the press.
	/// </summary>
	private int scrollBegin_;        // スクロール値(タッチした時点のスクロール値)
	private int scrollValue_;        // スクロール値
	/// <summary>
	/// Visible length along the scroll axis (width or height), rewritten by every Draw.
	/// </summary>
	private int scrollLargeChange_;  // ひとまとまり
	/// <summary>
	/// Content length minus scrollLargeChange_, never below 0. scrollValue_ may pass 0 or this
	/// value during drags and flicks, and Draw pulls it back.
	/// </summary>
	private int scrollMaximum_;      // 最大値
	private bool isTouch_;           // タッチ中
	private bool isFlick_;           // フリック中
	/// <summary>
	/// Set when a flick step crosses 0 or scrollMaximum_; after that each Draw pulls any overshoot
	/// back by a third.
	/// </summary>
	private bool brake_;             // フリック減速中
	/// <summary>
	/// Pixels removed from scrollValue_ per Draw while no finger is down; set from the last drag
	/// samples on release and divided by 1.75 every frame.
	/// </summary>
	private float scrollSpeed_;      // スクロールスピード

	/// <summary>
	/// True from a press until a drag moves more than 4 pixels on the scroll axis; while true,
	/// drags do not scroll and the release yields no flick speed.
	/// </summary>
	private bool isLock_;

	/// <summary>
	/// Applied only when registering the touch rectangle in Draw, widening it beyond the drawn area
	/// on each side.
	/// </summary>
	private int spaceLeft_   = 0;    // 選択領域判定の余白
	private int spaceTop_    = 0;
	private int spaceRight_  = 0;
	private int spaceBottom_ = 0;

	/// <summary>
	/// Widen each item's hit rectangle in OnTouchEvent; they do not change where items are drawn.
	/// </summary>
	private int itemSpaceLeft_   = 0;    // 選択領域判定の余白
	private int itemSpaceTop_    = 0;
	private int itemSpaceRight_  = 0;
	private int itemSpaceBottom_ = 0;

	/// <summary>
	/// Negated graphics origin from the last Draw, added to touch coordinates so they match the
	/// item positions x_ and y_.
	/// </summary>
	private int offsetX_ = 0;    // 描画オフセット
	private int offsetY_ = 0;

	private SwipeItem focusItem_; // フォーカスがあたっているアイテム
	/// <summary>
	/// Counts 0 to 2: rises by one per Draw while an undecided item has focus and falls otherwise,
	/// and drives the press-scale easing.
	/// </summary>
	private int focusFrame_;      // フォーカスフレーム数

	private ItemRender render_;

	/// <summary>
	/// Built by Init with ItemNum entries; Draw loops up to ItemNum and indexes this array, so
	/// ItemNum must not exceed its length.
	/// </summary>
	public SwipeItem[] items_;  // アイテムを増やす場合は要注意

	/// <summary>
	/// Shared by every box; events are matched on both this id and componentKey_.
	/// </summary>
	private const int ID_SWIPEBOX = 20160204;
	/// <summary>
	/// Counts down once per Draw; while above 0, GetDecide reports -1 even though decide_ is set.
	/// </summary>
	private int decideDelay_;   // 決定遅延フレーム数
	/// <summary>
	/// Zero until a Draw completes; the first-select centering runs only while it is 0, and a Draw
	/// that returns early leaves it unchanged.
	/// </summary>
	private int drawFrame_;	    // 描画フレーム数

	private int firstSelect_;      // 最初のセレクト位置

	private bool selectEnable_ = true;
	/// <summary>
	/// select_ and decide_ hold item Index values, -1 for none; while decide_ is set, OnTouchEvent
	/// skips its press and drag handling until CancelDecide.
	/// </summary>
	private int select_ = -1;
	private int decide_ = -1;

	public int componentKey_;
	/// <summary>
	/// Ring buffer of the last 4 touch samples (x, y); dragCount_ counts every sample, so slot
	/// dragCount_ % 4 is the next one written.
	/// </summary>
	private float[][] dragPoints_;
	private int dragCount_;

	/**
	 * シングルタッチ時動作
	 * trueの場合
	 *   押した時に選択、上げた時に決定
	 * falseの場合
	 *   押した時に選択、もしくは上げて移動していない時に選択
	 */
	public bool singleTouch_ = false;

	// マーカー使用
	public bool markerEnable_ = false;
	/// <summary>
	/// Copied to decideDelay_ when an item is decided.
	/// </summary>
	public int decideDelayFrame_ = 0;
	/// <summary>
	/// With markerEnable_, a first tap on an item marks it here and a second tap on the same item
	/// decides it; the horizontal Draw outlines it when no touch is active.
	/// </summary>
	public SwipeItem markItem_;
	/// <summary>
	/// markItem_ as it was at the last press, compared on release to tell a second tap from a first
	/// one.
	/// </summary>
	public SwipeItem markDownItem_;

	/// <summary>
	/// Replaces the additive second pass for the focused item, in horizontal layout only.
	/// </summary>
	public ItemRender lightRender_ = null;

	/// <summary>
	/// frameイベントでのスケール(スクロール座標用)
	/// </summary>
	public float scale_;
	
	/**
	 * 値設定
	 */
	public int ItemWidth { get; set; }               // アイテム幅
	public int ItemHeight { get; set; }              // アイテム高さ
	public int ItemNum { get; set; }                 // アイテム数
	/// <summary>
	/// Gap before the first item, after the last, and between items; content length is ItemSpace +
	/// ItemNum * (item size + ItemSpace).
	/// </summary>
	public int ItemSpace { get; set; }               // アイテム間隔(両端に対する間隔)
	public bool Horizontal { get; set; }             // 横要素
	public bool focusLight_ = true;
	public bool focusScale_ = true;
	/// <summary>
	/// When false, drags and clicks are handled like presses and releases, so the focus follows the
	/// finger and no flick starts.
	/// </summary>
	public bool scrollEnable_ = true;		         // スクロール可能(アイテムがTouchコンポーネントに含まれない場合は、スクロール不可になってしまう)
	public bool SelectEnable { get { return selectEnable_; }  // 選択可能時のみ、いくつか処理を実行する
							   set { selectEnable_ = value; } }


	/**
	 * 最大・最小
	 */
	public int	Min( int v, int min ){ return ( min < v )? v: min;	}
	/// <summary>
	/// Min keeps v at or above min and Max keeps v at or below max; Draw uses them to force at
	/// least one pixel of pull-back per frame.
	/// </summary>
	public int	Max( int v, int max ){ return ( v < max )? v: max;	}
		
	public void SetSpace(int left, int top, int right, int bottom)
	{
		this.spaceLeft_   = left;
		this.spaceTop_    = top;
		this.spaceRight_  = right;
		this.spaceBottom_ = bottom;
	}
	public void SetItemSpace(int left, int top, int right, int bottom)
	{
		this.itemSpaceLeft_   = left;
		this.itemSpaceTop_    = top;
		this.itemSpaceRight_  = right;
		this.itemSpaceBottom_ = bottom;
	}

	/// <summary>
	/// Centers the content at the middle of the given area.
	/// </summary>
	public void Draw(Graphics g, int x, int y, int width, int height, ItemRender render = null)
	{
		Draw(g, x, y, width, height, x+width/2, render);
	}
	
	/*
	 * 描画
	 */
	public void Draw(Graphics g, int x, int y, int width, int height, int center, ItemRender render = null)
	{
		var gameView = surface.GameView.GetInstance();

		// OnTouchEvent multiplies event coordinates by this ratio of view scale to graphics scale
		// to get drawing coordinates.
		scale_ = gameView.GetScaleRatio() / g.GetScale();

		var registTouch = true;
		// Skips registering the touch area when the view reports a touch that CheckTouch does not
		// attribute to this box; a box with scrolling disabled is not held back by this check.
		if (gameView.IsTouch() && !gameView.CheckTouch(ID_SWIPEBOX, this.componentKey_) && this.scrollEnable_)
		{
			registTouch = false;
		}

		if (render == null)
		{
			render = render_;
		}

		offsetX_ = -g.GetOriginX();
		offsetY_ = -g.GetOriginY();


		// Inertia and pull-back run only while no finger is down; during a touch, OnTouchEvent
		// sets scrollValue_ directly.
		if( !isTouch_ )
		{
			if( isFlick_ )
			{
				if( !brake_ )
				{
					var sec = float.NaN;
					
					// Finds which fraction of this frame's step lands on a bound. Example:
					// scrollValue_ 25 and scrollSpeed_ 50 give sec 0.5, so the value moves 25 to
					// 0, the speed drops to 10, the remaining half moves 5 more to -5, and braking
					// begins.
					if( scrollValue_ - scrollSpeed_ < 0 )
					{
						sec = scrollValue_ / Math.Abs(scrollSpeed_);
					}
					if( scrollValue_ - scrollSpeed_ > scrollMaximum_ )
					{
						sec = (scrollMaximum_ - scrollValue_) / Math.Abs(scrollSpeed_);
					}
					
					if( float.IsNaN(sec) )
					{
						// range内
						scrollValue_ -= (int)scrollSpeed_;
						scrollSpeed_ /= 1.75f;
					}else{
						// A value already outside the range gives a negative fraction; 0 applies
						// the whole reduced step.
						if( sec < 0 ) sec = 0;
						
						// 上限下限越え
						scrollValue_ -= (int)(scrollSpeed_ * sec);
						scrollSpeed_ = scrollSpeed_ / 5.0f;
						
						scrollValue_ -= (int)(scrollSpeed_ * (1-sec));
						brake_ = true;
					}
				}else{
					// 減速中は補間あんまりなしで移動距離短く
					scrollValue_ -= (int)scrollSpeed_;
					scrollSpeed_ /= 1.75f;
					
					// Braking pulls back a third of the overshoot each frame, at least 1 pixel.
					if( scrollValue_ < 0 )
						scrollValue_ +=  Min( -scrollValue_ / 3,  1 );
					if( scrollValue_ > scrollMaximum_ )
						scrollValue_ +=  Max(  (scrollMaximum_ - scrollValue_) / 3,  -1 );
				}
			}else{
				// Not flicking: leftover speed still decays, and an overshoot from a drag closes
				// by half per frame, at least 1 pixel. Example: -10 becomes -5, -3, -2, -1, 0.
				scrollValue_ -= (int)scrollSpeed_;
				scrollSpeed_ /= 1.75f;
				
				// 補間
				if( scrollValue_ < 0 )
					scrollValue_ +=  Min( -scrollValue_ / 2,  1 );
				if( scrollValue_ > scrollMaximum_ )
					scrollValue_ +=  Max(  (scrollMaximum_ - scrollValue_) / 2,  -1 );
			}
		}
		
		// フォーカスを当てているアイテム
		if( focusItem_ != null && decide_ == -1)
		{
			focusFrame_ ++;
			if( focusFrame_ > 2 )
				focusFrame_ = 2;
		}else{
			focusFrame_ --;
			if( focusFrame_ < 0 )
				focusFrame_ = 0;
		}

		if( decideDelay_ > 0 )
		{
			decideDelay_  --;
		}

		// 横
		if( Horizontal )
		{
			// Content length along x. Example: ItemNum 3, ItemWidth 80, ItemSpace 10 gives 280; in
			// a 300 wide area scrollMaximum_ is clamped to 0.
			int     row_con_width = ItemSpace + ItemNum * (ItemWidth  + ItemSpace);
			
			scrollLargeChange_ = width;
			scrollMaximum_ = row_con_width - scrollLargeChange_;
			if( scrollMaximum_ < 0 ) scrollMaximum_ = 0;
			

			// アイテム全体が指定領域に収まる場合
			int    offsetX = center-  row_con_width/2 - x;
			// Places the content so its middle sits at center, then limits it to the area. With
			// the example above and center at x + 150 it is 10, leaving 10 pixels on the right.
			// Content wider than the area ends at 0 and scrolls instead.
			if( offsetX + row_con_width > width )
				offsetX = width-row_con_width;
			if( offsetX < 0 )
				offsetX = 0;
			
			// 初期化
			if( drawFrame_ == 0 )
			{
				// On the first completed frame, scrolls so item firstSelect_ is centered, clamped
				// to the range. Example: 10 items of width 80 with gap 10 in a 300 area give
				// content 910, maximum 610 and offsetX 0; firstSelect_ 5 gives 10 + 450 + 40 - 150
				// = 350.
				scrollValue_ = offsetX+ ItemSpace
					+ firstSelect_ * (ItemWidth  + ItemSpace) + ItemWidth/2
						- width / 2;
				if( scrollValue_ < 0 )
					scrollValue_ = 0;
				if( scrollValue_ > scrollMaximum_ )
					scrollValue_ = scrollMaximum_;
			}
			
			// 描画
			int    bx = x + offsetX+ ItemSpace - scrollValue_;
			// Items are centered across the row; bx advances by ItemWidth + ItemSpace per item.
			int    by = y + height/2-ItemHeight/2;
			for( int i = 0; i < ItemNum; i++, bx += ItemWidth  + ItemSpace )
			{
				SwipeItem item = items_[i];
				// Positions are stored even for items skipped below, because OnTouchEvent
				// hit-tests x_ and y_ of every enabled item.
				item.x_ = bx+item.OffsetX;
				item.y_ = by+item.OffsetY;
				
				// ビューにないものは省略
				if( bx + ItemWidth+60 < x ) continue;
				// Items more than 60 pixels outside the area are not drawn.
				if( x+width < bx-60 ) continue;
				
				// Hidden items keep their position but are not drawn.
				if( ! item.Visible )
				{
					continue;
				}
				
				bool focus = (items_[i] == focusItem_);
				// focus_ is true only while this item's render calls run and is cleared after
				// them, so a render callback can read Focus; a decided item is drawn without
				// highlight.
				item.focus_ = focus && decide_ == -1;
				
				try
				{
					int preX = bx + item.OffsetX;
					int preY = by + item.OffsetY;

					// A pressed item is scaled about its own center by Graph.Easing between 1 and
					// 0.95, stepped by focusFrame_. preX and preY go by reference to
					// BeginLocalCoordination, which can rewrite them for the pushed matrix.
					if(focus && this.focusScale_)
					{
						var scale = Graph.Easing(1f, 0.95f,2,focusFrame_);
					
						g.PushMatrix(Matrix.ScaleTemporary(scale, scale, item.Width/2, item.Height/2));
						g.BeginLocalCoordination(ref preX, ref preY);
					}

					render( g, preX, preY, item.Width, item.Height, item );
									
					// The highlight draws the item a second time with OP_ADD blending unless
					// lightRender_ is set.
					if( items_[i].focus_ && this.focusLight_ )
					{
						if( lightRender_ != null)
						{
							lightRender_( g, preX, preY, item.Width, item.Height, item );
						}else{
							g.PushRenderMode(Graphics.OP_ADD, 128, 255);
							render( g, preX, preY, item.Width, item.Height, item );
							g.PopRenderMode();
						}
					}
					// Pops in reverse order of the pushes above.
					if(focus && this.focusScale_)
					{
						g.EndLocalCoordination();
						g.PopMatrix();
					}

					// The marker rectangle is queued in screen coordinates (origin added back),
					// grown by 4 pixels on each side horizontally and 2 vertically.
					if(markerEnable_ && markItem_ == items_[i] && !gameView.IsTouch())
					{
						gameView.AddDelayPaintBuffer(g, new int[]{1, preX + g.GetOriginX()-4, preY + g.GetOriginY()-2,
							item.Width+8, item.Height+4});
					}
					item.focus_ = false;
				}catch(Exception e)
				{
					// An exception in one item is logged and the loop goes on with the next item.
					bririlin.unity.util.Log.Info(e);
				}
			}

			// 古いフォームによるタッチ判定登録は無視
			var formManager = IApplication.GetCurrentApp().GetFormManager();
			// Only the top form registers touch; returning here also skips the drawFrame_
			// increment, so the first-select centering repeats on the next Draw.
			if( formManager.GetCurrentForm() != formManager.GetTopForm() )
			{
				return;
			}

			int    origin_x = 0;
			int    origin_y = 0;

			// Converts x and y to screen coordinates and clears the origin while registering; the
			// finally block below restores it.
			if( g != null ){
				origin_x = g.GetOriginX();
				origin_y = g.GetOriginY();
				
				x += origin_x;
				y += origin_y;
				
				// タッチ登録する前に一時的に戻す
				g.SetOrigin(0,0);
			}


			// 描画位置
			int orig_x = x;
			int orig_y = y;
			try{
				// 一部のみ表示とかでタッチ受け取った時にまずいことになる…
				// タッチスクロールの場合だけのはずだけど、他のも？ FormManagerで制御するか
				if( !gameView.registTouch )
				{
					// The finally block still restores the origin, and drawFrame_ is not
					// incremented.
					return;
				}
				
				// ※タッチコンポーネントの位置を間違えていたので、直打ち ver1.10.0
				int    pos_x = x;
				int    pos_y = y;
				x      = pos_x;
				y      = pos_y;
				width  = pos_x + width  - pos_x ;
				height = pos_y + height - pos_y ;
				
				// スケール
				// 拡大/縮小の場合がある
				// ※退治ツクールUI_ペペロンチーノの場合、前画面から動作していた
				// ※退治ツクールUI_フレンド画面にてお手紙箱を開く　スクロールバッファ0部分にタッチ登録がいかない
				if( g != null ){
					// When the graphics scale differs from the view's, scales the rectangle about
					// the origin. Example: graphics scale 2 over view scale 1 with origin 100 maps
					// x 150 to 200 and doubles width and height.
					if( g.GetScale() != gameView.GetScaleRatio() ){
						
						double rate = g.GetScale()/(double)gameView.GetScaleRatio();

						x      = origin_x+(int)((x-origin_x)        *rate);
						y      = origin_y+(int)((y-origin_y)        *rate);
						width  =          (int)((width )            *rate);
						height =          (int)((height)            *rate);
					}
				}

				// ここでタッチ原点補正も行う
				if( registTouch )
				{
					// Registers the rectangle widened by the SetSpace margins, keyed by
					// ID_SWIPEBOX and componentKey_ so OnTouchEvent can recognize its events;
					// SetPaint gets the unscaled position.
					var tc = gameView.AddTouchComponent(ID_SWIPEBOX, x-this.spaceLeft_, y-this.spaceTop_,
					                                    width+this.spaceLeft_+this.spaceRight_,
					                                    height+this.spaceTop_+this.spaceBottom_,
					                                    this.componentKey_,
					                                    TouchOption.Create(TouchOption.CALC_SCROLL));
					tc.SetPaint(orig_x, orig_y);
				}
			}finally{
				if(g != null)
				{
					g.SetOrigin(origin_x,origin_y);
				}
			}
		}else{		// 縦
						
			// Mirrors the horizontal layout with ItemHeight and height; items are centered across
			// the column and the center argument is not used.
			int     row_con_width = ItemSpace + ItemNum * (ItemHeight + ItemSpace);
			
			scrollLargeChange_ = height;
			scrollMaximum_ = row_con_width - scrollLargeChange_;
			if( scrollMaximum_ < 0 ) scrollMaximum_ = 0;
			
			// Content shorter than the area is centered vertically; longer content starts at 0.
			int    offsetX = height/2 - row_con_width/2;
			if( offsetX < 0 )
				offsetX = 0;

			// 初期選択位置
			if( drawFrame_ == 0 )
			{
				scrollValue_ =  offsetX + ItemSpace
					+firstSelect_*(ItemHeight+ItemSpace)+ItemHeight/2 - height/2;
				if( scrollValue_ < 0 )
					scrollValue_ = 0;
				if( scrollValue_ > scrollMaximum_ )
					scrollValue_ = scrollMaximum_;
			}
			
			// 描画
			int    bx = x + width /2 - ItemWidth/2;
			int    by = y + offsetX + ItemSpace - scrollValue_;
			for( int i = 0; i < ItemNum; i++, by += ItemHeight  + ItemSpace )
			{
				SwipeItem item = items_[i];
				item.x_ = bx+item.OffsetX;
				item.y_ = by+item.OffsetY;
				
				// ビューにないものは省略
				if( by + ItemHeight+60 < y ) continue;
				if( y+height < by-60 ) continue;
				
				if( ! item.Visible )
				{
					continue;
				}
				
				bool focus = (items_[i] == focusItem_);
				item.focus_ = focus && decide_ == -1;
				
				try
				{
					int preX = bx + item.OffsetX;
					int preY = by + item.OffsetY;

					if(focus && this.focusScale_)
					{
						var scale = Graph.Easing(1f, 0.95f,2,focusFrame_);
						
						g.PushMatrix(Matrix.ScaleTemporary(scale, scale, item.Width/2, item.Height/2));
						g.BeginLocalCoordination(ref preX, ref preY);
					}

					render( g, preX, preY, item.Width, item.Height, item );
					// The vertical layout always uses the additive redraw for the highlight,
					// ignoring lightRender_, and draws no marker.
					if( items_[i].focus_ && this.focusLight_  )
					{
						g.PushRenderMode(Graphics.OP_ADD, 128, 255);
						render( g, preX, preY, item.Width, item.Height, item );
						g.PopRenderMode();
					}
					if(focus && this.focusScale_)
					{
						g.EndLocalCoordination();
						g.PopMatrix();
					}

					item.focus_ = false;
				}catch(Exception e)
				{
					bririlin.unity.util.Log.Info(e);
				}
			}

			// Same top-form check, origin handling and touch registration as the horizontal
			// branch.
			var formManager = IApplication.GetCurrentApp().GetFormManager();
			if( formManager.GetCurrentForm() != formManager.GetTopForm() )
			{
				return;
			}
			
			int    origin_x = 0;
			int    origin_y = 0;
			
			if( g != null ){
				origin_x = g.GetOriginX();
				origin_y = g.GetOriginY();
				
				x += origin_x;
				y += origin_y;
				
				// タッチ登録する前に一時的に戻す
				g.SetOrigin(0,0);
			}
			
			
			// 描画位置
			int orig_x = x;
			int orig_y = y;
			try{

				// 一部のみ表示とかでタッチ受け取った時にまずいことになる…
				// タッチスクロールの場合だけのはずだけど、他のも？ FormManagerで制御するか
				if( !gameView.registTouch )
				{
					return;
				}

				// ※タッチコンポーネントの位置を間違えていたので、直打ち ver1.10.0
				int    pos_x = x;
				int    pos_y = y;
				x      = pos_x;
				y      = pos_y;
				width  = pos_x + width  - pos_x ;
				height = pos_y + height - pos_y ;
				
				// スケール
				// 拡大/縮小の場合がある
				// ※退治ツクールUI_ペペロンチーノの場合、前画面から動作していた
				// ※退治ツクールUI_フレンド画面にてお手紙箱を開く　スクロールバッファ0部分にタッチ登録がいかない
				if( g != null ){
					if( g.GetScale() != gameView.GetScaleRatio() ){
						
						double rate = g.GetScale()/(double)gameView.GetScaleRatio();
						
						x      = origin_x+(int)((x-origin_x)        *rate);
						y      = origin_y+(int)((y-origin_y)        *rate);
						width  =          (int)((width )            *rate);
						height =          (int)((height)            *rate);
					}
				}
				
				// ここでタッチ原点補正も行う
				if( registTouch )
				{
					var tc = gameView.AddTouchComponent(ID_SWIPEBOX, x-this.spaceLeft_, y-this.spaceTop_,
					                                    width+this.spaceLeft_+this.spaceRight_,
					                                    height+this.spaceTop_+this.spaceBottom_,
					                                    componentKey_,
					                                    TouchOption.Create(TouchOption.CALC_SCROLL));
					tc.SetPaint(orig_x, orig_y);
				}
			}finally{
				if(g != null)
				{
					g.SetOrigin(origin_x,origin_y);
				}
			}
		}
		
		// Reached only when neither early return above was taken.
		drawFrame_ ++;
	}
	 
	/// <summary>
	/// Resets focus and decision, allocates the 4-slot drag buffer, and creates ItemNum items with
	/// indexes 0 to ItemNum-1 and the given size; earlier items and their settings are discarded.
	/// </summary>
	public void Init(int itemWidth, int itemHeight, int itemNum, int itemSpace, bool horizontal = true)
	{
		ItemWidth = itemWidth;
		ItemHeight = itemHeight;
		ItemNum = itemNum;
		ItemSpace = itemSpace;
		Horizontal = horizontal;
		
		focusItem_ = null;
		decide_ = -1;
		
		dragPoints_ = new float[4][];
		for( int i = 0; i < dragPoints_.Length; i++ )
		{
			dragPoints_[i] = new float[2];
		}
		dragCount_ = 0;
		
		items_ = new SwipeItem[ItemNum];
		for( int i = 0; i < items_.Length; i++ )
		{
			items_[i] = new SwipeItem();
			items_[i].index_ = i;
			items_[i].width_ = ItemWidth;
			items_[i].height_ = ItemHeight;
			items_[i].focus_ = false;
		}
	}

	/**
	 * アイテム一覧取得
	 */
	public SwipeItem[] GetItems() { return items_; }

	/*
	 * 初期表示アイテム
	 */
	public void SetSelect(int index)
	{
		// Read only by the first completed Draw, so it must be set before that.
		firstSelect_ = index;
	}

	/**
	 * 決定
	 */
	public int GetDecide(){
		// Returns -1 during the decide delay; the decision stays set until CancelDecide.
		if( decideDelay_ > 0 ) return -1;
		return decide_;
	}

	/**
	 * 選択
	 */
	public int GetSelect(){
		return select_;
	}

	/**
	 * 決定をキャンセルする
	 */
	public void CancelDecide()
	{
		// Clearing the decision lets OnTouchEvent handle presses and drags again.
		decide_ = -1;
		focusItem_ = null;
	}
	
	// ---
	
	public int  GetScrollValue     () { return scrollValue_;      }
	public int  GetScrollLargeChange() {return scrollLargeChange_;}
	public int  GetScrollMaximum    () {return scrollMaximum_;    }
	
	public void SetRender( ItemRender render ) { render_ = render; }

	/*
	 * タッチ
	 */
	public bool OnTouchEvent(TouchEvent e)
	{
		// 表示offsetオフセット
		int     x = (int)(e.x * scale_) + offsetX_;
		// Scaled and shifted by values from the last Draw to match the item positions stored
		// there.
		int     y = (int)(e.y * scale_) + offsetY_;
		
		// Handles only events for this box's touch area and returns false for them; all other
		// events return true.
		if( e.component.id == ID_SWIPEBOX && e.component.value == componentKey_ )
		{
			
			// 操作中
			if( decide_ == -1 )
			{
				// A click (sent between the press and the release) starts a touch again only in a
				// box that does not scroll, as at the touch's end below; in a scrolling box it would
				// clear the marked item the press remembered, so a tap never decided it.
				if( e.type == TouchEvent.TYPE_PRESSED || 
				   (!this.scrollEnable_ && (e.type == TouchEvent.TYPE_DRAGGED || e.type == TouchEvent.TYPE_CLICK))
				   )
				{
					// Remembers the marked item as of the press and clears the marker while
					// touching; the release compares against markDownItem_.
					markDownItem_ = markItem_;
					markItem_ = null;

					scrollBegin_ = scrollValue_;
					isTouch_ = true;
					 
					 // 押下時はアイテムリセット
					focusItem_ = null;
					
					// Locks scrolling until the drag passes the threshold, stops any flick, and
					// starts a new sample buffer with this point.
					isLock_ = true;
					
					isFlick_ = false;
					brake_   = false;
					
					
					dragCount_ = 0;
					scrollSpeed_ = 0;
					int   p = dragCount_%dragPoints_.Length;
					dragPoints_[p][0] = x;
					dragPoints_[p][1] = y;
					dragCount_++;
					
					// The first enabled item whose margin-widened rectangle contains the point
					// gets focus; focusFrame_ restarts the press scale.
					if(SelectEnable)
					{
						foreach( SwipeItem item in items_ )
						{
							if( item.Enable )
							{
								// Hit test is item rect plus SetItemSpace margins. x_/y_ already
								// include OffsetX/OffsetY.
								if( item.x_-itemSpaceLeft_ <= x && x <= item.x_ + itemSpaceRight_ + item.Width &&
								   item.y_-itemSpaceTop_ <= y && y <= item.y_ + itemSpaceBottom_ + item.height_ )
								{
									 focusItem_ = item;
								     focusFrame_ = 0;
									 break;
								}
							}
						}
					}
				}
				 
				// Events of type 13 add a sample to the ring buffer used for the flick speed.
				if( e.type == 13 )
				{
					int   p = dragCount_%dragPoints_.Length;
					dragPoints_[p][0] = x;
					dragPoints_[p][1] = y;
					dragCount_++;
				}
				 
				 
				// スクロール
				if( e.type == TouchEvent.TYPE_DRAGGED && this.scrollEnable_  )
				{
					// The event's drag offset on the scroll axis, applied against scrollBegin_.
					int d = e.dx;
					if( ! Horizontal )
						d = e.dy;
					
					// The first movement over 4 pixels unlocks; after that every drag scrolls and
					// drops the focus, so the release will not select or decide.
					if( Math.Abs(d) > 4 || !isLock_ )
					{
						isLock_ = false;
						
						if( this.scrollEnable_ )
						{
							scrollValue_ = scrollBegin_ - d;
							 
							// Beyond either bound only half of the extra distance is applied.
							// Example: scrollBegin_ 10 and d 30 give -20, shown as -10.
							if( scrollValue_ < 0 )
								scrollValue_ /= 2;
							if( scrollValue_ > scrollMaximum_ )
								scrollValue_ = scrollMaximum_ + (scrollValue_-scrollMaximum_)/2;
						}
						focusItem_ = null;
					}
				}
			}
			
			// タッチ or ドラッグ終了時の処理
			if( e.type == TouchEvent.TYPE_CLOSED  ||
				 e.type == TouchEvent.TYPE_RELEASED ||
				 e.type == TouchEvent.TYPE_PRESSED  ||
				(!this.scrollEnable_ && (e.type == TouchEvent.TYPE_DRAGGED || e.type == TouchEvent.TYPE_CLICK)) )
			{
				// PRESSED also reaches this block, so select_ follows the pressed item at once.
				if( e.type == TouchEvent.TYPE_CLOSED  ||
					e.type == TouchEvent.TYPE_RELEASED )
				{
					isTouch_ = false;
				}

				 // 選択
				if(SelectEnable)
				{
					// 終了時はアイテムリセット
					if( e.type == TouchEvent.TYPE_CLOSED )	 focusItem_ = null;
					// On close the focus is dropped; with singleTouch_ the decision already
					// happened on press, so the release drops it as well.
					if( singleTouch_  && e.type == TouchEvent.TYPE_RELEASED  )	focusItem_ = null;
					
					if( focusItem_ != null )
					{
						select_ = focusItem_.Index;
					}

					if( e.type == TouchEvent.TYPE_RELEASED  ||
					   (singleTouch_ &&   e.type == TouchEvent.TYPE_PRESSED ))
					{
						if( focusItem_ != null )
						{
							// Marker mode: releasing on an item other than the one marked at press
							// marks and selects it, and releasing on the item already marked
							// decides it. Without marker mode the release decides directly.
							if( markerEnable_ && this.markDownItem_ != focusItem_ )
							{
								this.markItem_ = focusItem_;
								this.select_ = focusItem_.Index;
							}else{
								decide_ = focusItem_.Index;
								decideDelay_ = this.decideDelayFrame_;
							}
						}
					}
				}
				 
				// フリック判定
				if( e.type == TouchEvent.TYPE_RELEASED && this.scrollEnable_)
				{
					// Speed per axis is the largest single step between consecutive samples among
					// the last up to three pairs, sign kept; a locked touch gives 0.
					float dx = 0;
					float dy = 0;
					
					if( dragCount_ >= 2 && ! isLock_ )
					{
						for(int i = 0; i < 3 && i < dragCount_-1; i++ )
						{
							// Slots of each pair, newest first. Example: with dragCount_ 5, i 0
							// compares slot 3 with slot 0, where the fifth sample was written.
							int   b = (dragCount_-i-2+dragPoints_.Length)%dragPoints_.Length;
							int   e2 = (dragCount_-i-1+dragPoints_.Length)%dragPoints_.Length;
							
							float x2 = dragPoints_[e2][0] - dragPoints_[b][0];
							float y2 = dragPoints_[e2][1] - dragPoints_[b][1];
							
							if( Math.Abs(dx) < Math.Abs(x2))
								dx = x2;
							
							if( Math.Abs(dy) < Math.Abs(y2))
								dy = y2;
						}
					}
					
					// A positive speed (finger moving right or down) lowers scrollValue_ in Draw.
					scrollSpeed_ = dx;
					if( ! Horizontal )
						scrollSpeed_ = dy;
					
					// フリック閾値
					if( Math.Abs(scrollSpeed_) >= 1.0f )
					{
						// A speed of at least 1 pixel starts a flick; smaller values still decay
						// in the non-flick branch.
						isFlick_ = true;
					}
				}
			}
			
			return false;
		}
		return true;
	}

	
	/**
	 * マーカーリセット
	 */
	public void ResetMarker()
	{
		markItem_ = null;
	}
	
	/**
	 * マーカー
	 */
	public void SetMarker(int index)
	{
		// Marks the item whose Index matches, or leaves no mark when none does.
		markItem_ = null;
		foreach(var el in items_)
		{
			if(el.Index == index)
			{
				markItem_ = el;
				break;
			}
		}
	}

	public void SetLightRender(ItemRender render){ lightRender_ = render; }

	public bool IsTouch()
	{
		var gameView = surface.GameView.GetInstance();
		// True when the view attributes its current touch to this box's id and key.
		return gameView.CheckTouch(ID_SWIPEBOX, componentKey_);
	}
	
	/**
	 * アイテム
	 */
	public class SwipeItem
	{
		/// <summary>
		/// SwipeBox writes these fields; callers read them through the properties below.
		/// </summary>
		internal int index_;
		internal bool  focus_;
		/// <summary>
		/// Drawn position including OffsetX and OffsetY, in the drawing coordinates of the last
		/// Draw.
		/// </summary>
		internal int x_;
		internal int y_;
		/// <summary>
		/// Set once by Init from ItemWidth and ItemHeight.
		/// </summary>
		internal int width_;
		internal int height_;
		/// <summary>
		/// Disabled items are drawn but skipped by the hit test, so they cannot be focused,
		/// selected or decided.
		/// </summary>
		internal bool enable_ = true;
		internal bool visible_ = true;
		
		public int Index  { get { return index_; } }
		public bool Focus { get { return focus_; } }

		/// <summary>
		/// Shift the drawn position and hit rectangle of this item only.
		/// </summary>
		public int OffsetX { get; set; }
		public int OffsetY { get; set; }

		public int Width  { get { return width_; } }
		public int Height { get { return height_; }  }
		public bool Enable {
			get { return enable_; }
			set { enable_ = value; }
		}
		public bool Visible {
			get { return visible_; }
			set { visible_ = value; }
		}

	}


	/// <summary>
	/// Called once per visible item per Draw, twice when the additive highlight is drawn, with the
	/// item's top-left position and size.
	/// </summary>
	public delegate void ItemRender( Graphics g, int x, int y, int width, int height, SwipeItem item );
}
}
