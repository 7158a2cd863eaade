/*
 * Draws the bottom info bar of three touchable panels, opens a sub-form when a panel is tapped,
 * and renders the factory map into an offscreen target, both as a static pass and as a per-frame
 * dynamic pass. The dynamic pass builds a depth-sorted object list and adds cursor,
 * placement-grid, road and preview overlays according to state_. MoveCursor moves the cursor in
 * save_.ints[4]/[5] or the camera from keys, edge drags or touch inertia. RenderGameScreen reads
 * that cursor position and needs cursorHideWait_, which MoveCursor keeps, above zero for most
 * cursor overlays. Appear rolls random spawns and times them.
 */
using System;
using java.lang;
using game;
using game.ui;
using game.map;
using main;
using surface;
using bririlin.common.cfg;
using bririlin.unity.graph;
using BitUtil  = bririlin.unity.util.BitUtil;
using _Log     = bririlin.unity.util.Log;
using _Math    = bririlin.unity.math.BririlinMath;

namespace form
{
	public partial class GameForm : MyFormBase, JRunnable
	{
		public void  DrawFactoryInfo(bririlin.unity.ui.Graphics g, bool active)
		{
			// pullFactoryInfoFrame_ climbs by one per frame up to 3 while a menu is open and falls
			// back to 0 after it closes. The highlight effect below shows while it is above zero,
			// so it lingers up to three frames after closing.
			bool menuOpen=apdat_.IsContainsMenu();
			if(menuOpen)
			{
				pullFactoryInfoFrame_=AppData.ClampMax(pullFactoryInfoFrame_ + 1, 3);
			}
			else
			{
				pullFactoryInfoFrame_=AppData.ClampMin(pullFactoryInfoFrame_ - 1, 0);
			}
			int x=0;
			// The bar sits at the bottom of the view. bw is the height from its top edge to the
			// bottom of the game area, and the touch areas below use it.
			int y=VIEW_Y + VIEW_H - GetFactoryInfoHeight();
			int h=y;
			int bw=view_.GetGameHeight() - h;
			int cursorBar=-1;
			// A panel is highlighted only when the frame is active and its touch area (id 47,
			// value = panel index) is hit. cursorBar stays -1 otherwise, so the background frame 1
			// + cursorBar becomes 0.
			for(int i=0; i < 3; i++)
			{
				if(active && view_.CheckTouch(47, i))
				{
					cursorBar=i;
				}
			}
			apdat_.resGame_.DrawSeb(g, x, y, 73, 1 + cursorBar);
			for(int i=0; i < 3; i++)
			{
				// A selected panel uses the frame three slots later and drops its numbers by one
				// pixel. Each panel's width comes from its frame's bounding rect, and x advances
				// by that width at the end of the loop.
				int imgi=i;
				bool select=cursorBar == i;
				if(select)
				{
					imgi += 3;
				}
				apdat_.resGame_.DrawSeb(g, x, y, 72, imgi);
				int width=apdat_.resGame_.seb[72].GetBoundingRect(imgi)[2];
				float valueX=x + width - 8;
				float valueY=y + 6;
				float figureW=7f;
				if(select)
				{
					valueY++;
				}
				int valueOffsetX=2;
				bool isNew=false;
				if(i == 0)
				{
					Store store=Store.GetInstance();
					// The loop condition stops the scan as soon as one stock entry of type 4 with
					// storeNew_ or type 1 with new_ is found.
					for(int j=0; j < store.stock_.Count && !isNew; j++)
					{
						DataPack d=store.stock_[j];
						if(d.type_ == 4 && d.Get<data.ItemData>().storeNew_)
						{
							isNew=true;
						}
						if(d.type_ == 1 && d.Get<Parts>().new_)
						{
							isNew=true;
						}
					}
					// The numbers are drawn right to left from valueX. A maximum of 100 or more
					// has three digits, so the start moves three pixels right and the gaps shrink
					// to 1.
					if(store_.GetMax() >= 100)
					{
						valueOffsetX=1;
						valueX=x + width - 5;
					}
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.64f, 0.64f, 0f, 0f));
					apdat_.DrawNumImage(g, 95, store_.GetMax(), valueX, valueY + 3f, 0, 4);
					// After drawing the maximum at 0.64 scale, valueX moves left by its digit
					// count × 7 × 0.64 plus the gap. For a maximum of 12 that is 2 × 4.48 + 2 =
					// 10.96. The separator glyph is then drawn there.
					valueX-=Util.GetNumFigures(store_.GetMax()) * figureW * 0.64f + valueOffsetX;
					apdat_.resCom_.DrawSebAnchor(g, (float)valueX, valueY + 3f, 95, 10, 4);
					g.PopMatrix();
					valueX-=figureW * 0.64f + valueOffsetX;
					// The total is drawn at full scale left of the separator. Number image 96
					// replaces 95 when the total exceeds the maximum.
					apdat_.DrawNumImage(g, store_.GetTotal() <= store_.GetMax() ? 95 : 96, store_.GetTotal(), valueX, valueY - 0.5f, 0, 4);
				}
				else if(i == 1)
				{
					if(apdat_.GetCarMax() >= 100)
					{
						valueOffsetX=1;
						valueX=x + width - 5;
					}
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					apdat_.resGame_.DrawSebAnchor(g, x + 22, valueY + 12f, 106, 1, 66);
					g.PopMatrix();
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(0.64f, 0.64f, 0f, 0f));
					apdat_.DrawNumImage(g, 95, apdat_.GetCarMax(), valueX, valueY + 3f, 0, 4);
					valueX-=Util.GetNumFigures(apdat_.GetCarMax()) * figureW * 0.64f + valueOffsetX;
					apdat_.resCom_.DrawSebAnchor(g, (float)valueX, valueY + 3f, 95, 10, 4);
					g.PopMatrix();
					valueX-=figureW * 0.64f + valueOffsetX;
					apdat_.DrawNumImage(g, apdat_.GetCarTotal() <= apdat_.GetCarMax() ? 95 : 96, apdat_.GetCarTotal(), valueX, valueY - 0.5f, 0, 4);
					// The tuning marker is checked only when apdat_.Check(8192) passes. It is set
					// by the first non-null car that has both tunePossible_ and tuneNew_.
					if(apdat_.Check(8192))
					{
						for(int j=0; j < apdat_.carData_.Length; j++)
						{
							if(apdat_.carData_[j] != null && apdat_.carData_[j].tunePossible_ && apdat_.carData_[j].tuneNew_)
							{
								isNew=true;
								break;
							}
						}
					}
				}
				else
				{
					// w0 takes the driver of the first group that has one. w1 takes the first
					// mechanic found across all groups. The mechanic is the fallback when no group
					// has a driver, and no portrait is drawn if both stay -1.
					int w0=-1;
					int w1=-1;
					foreach(Group g0 in apdat_.groups_)
					{
						if(w0 == -1 && g0.driver_ != -1)
						{
							w0=g0.driver_;
						}
						for(int j=0; j < g0.mechanic_.Size(); j++)
						{
							int charaI=((JInteger)g0.mechanic_.ElementAt(j)).IntValue();
							if(w1 == -1 && charaI != -1)
							{
								w1=charaI;
							}
						}
					}
					if(w0 == -1)
					{
						w0=w1;
					}
					if(w0 != -1)
					{
						apdat_.DrawChara(g, valueX + figureW - 18, (float)valueY + 12, 0, 2, apdat_.characters_[w0], 0, -1);
					}
					for(int j=0; j < apdat_.characters_.Length; j++)
					{
						if(apdat_.characters_[j] != null && apdat_.characters_[j].CheckOfferList() && apdat_.characters_[j].new_)
						{
							isNew=true;
							break;
						}
					}
				}
				if(active && pullFactoryInfoFrame_ > 0)
				{
					// The effect positions are fixed per panel (31, 110, 189), not taken from x.
					// They animate one frame every five draw_ ticks, wrapping at the resource's
					// frame count.
					int effX=31;
					int effY=h + 17;
					if(i == 1)
					{
						effX=110;
					}
					if(i == 2)
					{
						effX=189;
					}
					apdat_.resGame_.DrawSeb(g, effX, effY, 112, draw_ / 5 % apdat_.resGame_.seb[112].GetMaxFrame());
				}
				if(active && isNew)
				{
					apdat_.resCom_.DrawSeb(g, x + 6, (float)valueY - 6, 16);
				}
				// The touch rectangle starts 10 pixels above the panel and reaches the bottom of
				// the game area.
				GameView.AddTouch(g, 47, x, y - 10, width, bw + 10, i);
				if(active && !popupPanel_.IsOpen() && !shopPanel_.IsOpen() && PopupPanel.IsShowTouchGuide(i))
				{
					// While the guide is shown, the panel is drawn again in a blend mode whose
					// weight pulses over a 30-frame loop. A marker above it bobs one pixel,
					// switching every 10 frames.
					int guideFrame=Util.Easing2(0, 64, 30, loopCounter_ % 30, 0);
					g.PushBlendMode(1, 255, 255, 255, 255);
					g.PushRenderMode(1, guideFrame, 255 - guideFrame);
					apdat_.resGame_.DrawSeb(g, x, y, 72, imgi);
					g.PopRenderMode();
					g.PopBlendMode();
					apdat_.resCom_.DrawSeb(g, x + (width / 2), y + 5 + (frame_ / 10 % 2), 113, 2);
				}
				x += width;
			}
		}

		public bool OnTouchFactoryInfo(bririlin.unity.surface.TouchEvent e)
		{
			// An open popup gets the event first, and processing stops when the popup's handler
			// returns false.
			if(popupPanel_.IsOpen() && !popupPanel_.OnTouchEvent(e))
			{
				return false;
			}
			if(e.component.id == 47 && e.type == 5)
			{
				// Panel values 0, 1 and 2 each push a different SubForm and return false. Any
				// other event falls through to true.
				if(e.component.value == 0)
				{
					SubForm form=new SubForm(86);
					formMan_.Push(form);
					return false;
				}
				if(e.component.value == 1)
				{
					SubForm form=new SubForm(98);
					formMan_.Push(form);
					return false;
				}
				if(e.component.value == 2)
				{
					SubForm form=new SubForm(42);
					formMan_.Push(form);
					return false;
				}
			}
			return true;
		}

		public bool OnTouchShopPanel(bririlin.unity.surface.TouchEvent e)
		{
			if(!shopPanel_.OnTouchEvent(e))
			{
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public void GameScreenLayout(out int width, out int height, out bririlin.unity.ui.Image.Format format, out bririlin.unity.ui.Image.Filter filterMode)
		{
			// Mode 0 makes the target 100/60 of the game size plus one. For example, a 480-wide
			// game gives 480 × 100 / 60 + 1 = 801. Mode 1 uses game size plus one. Any other mode
			// matches mode 1 but uses RGB24 instead of ARGB32.
			if(DebugForm.offscreenMode_ == 0)
			{
				width=view_.GetGameWidth() * 100 / 60 + 1;
				height=view_.GetGameHeight() * 100 / 60 + 1;
				format=bririlin.unity.ui.Image.Format.ARGB32;
				filterMode=bririlin.unity.ui.Image.Filter.Point;
			}
			else if(DebugForm.offscreenMode_ == 1)
			{
				width=view_.GetGameWidth() + 1;
				height=view_.GetGameHeight() + 1;
				format=bririlin.unity.ui.Image.Format.ARGB32;
				filterMode=bririlin.unity.ui.Image.Filter.Point;
			}
			else
			{
				width=view_.GetGameWidth() + 1;
				height=view_.GetGameHeight() + 1;
				format=bririlin.unity.ui.Image.Format.RGB24;
				filterMode=bririlin.unity.ui.Image.Filter.Point;
			}
		}

		public bool StaticRender(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
		{
			// The object list is rebuilt from the factory map with no humans, count 0 and no view
			// rectangle, then drawn with layer 1.
			apdat_.ClearZSortObjects();
			MakeZObjects(apdat_.mapFactory_, null, 0, null);
			apdat_.DrawZSortObjects(g, 1, -1);
			// Clearing resetOffscreen_ matters because RenderGameScreen calls
			// offscreen.RenderStatics() only while the flag is set.
			resetOffscreen_=false;
			log_[1]=apdat_.gameObjectSize_[1];
			return true;
		}

		public bool RenderGameScreen(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
		{
			bool showDebug=apdat_.save_.ints[9] == 1;
			bool triggerActionMode=apdat_.save_.ints[119] == 1;
			// Save flag 119 skips rendering entirely. A filled offscreen also keeps its contents
			// when this form is not on top.
			if(triggerActionMode)
			{
				return false;
			}
			if(!offscreen.IsEmpty && !apdat_.IsTopForm(this))
			{
				return false;
			}
			bool showCursor=true;
			if(state_ == 11)
			{
				showCursor=false;
			}
			VIEW_W=view_.GetGameWidth() - VIEW_X;
			VIEW_H=view_.GetGameHeight() - VIEW_Y;
			// scale_ is kept within GetScaleMin() to GetScaleMax() + 40. SetScale runs only when
			// the clamp changed the value.
			int oldScale=AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
			if(oldScale != scale_)
			{
				SetScale(oldScale);
			}
			// With a filled offscreen and state_ 2, the first frame renders and sets
			// deactiveRenderGameScreen_. Later frames return false until the condition clears, so
			// the screen is rendered once and then frozen.
			if(!offscreen.IsEmpty && (!apdat_.IsTopForm(this) || state_ == 2))
			{
				if(deactiveRenderGameScreen_)
				{
					return false;
				}
				deactiveRenderGameScreen_=true;
			}
			else
			{
				deactiveRenderGameScreen_=false;
			}
			offscreen.Clear(0, 0, 0, 0);
			// VIEW_W/VIEW_H are swapped for the game size during rendering. The finally block
			// restores the values computed just above, even when drawing throws.
			int oldViewW=VIEW_W;
			int oldViewH=VIEW_H;
			try
			{
				VIEW_W=GetGameWidth();
				VIEW_H=GetGameHeight();
				Human[] newArray;
				// rangeN is the number of humans the spatial index places inside the camera
				// rectangle. Only those first rangeN entries of newArray are marked for drawing
				// and updated.
				int rangeN=bspHuman_.GetRange(camX_, camY_, VIEW_W, VIEW_H, out newArray);
				try
				{
					for(int i=0; i < apdat_.allHumans_.Size(); i++)
					{
						// Head positions are cached for every human from its last draw position,
						// including humans outside the view.
						Human human=(Human)apdat_.allHumans_.ElementAt(i);
						human.headCenterX_=human.drawX_;
						human.headTopY_=human.drawY_ - human.GetHeight();
					}
					for(int i=0; i < rangeN; i++)
					{
						newArray[i].draw_=true;
						newArray[i].UpdatePaintInfo(0, 0);
					}
				}
				catch(System.Exception e)
				{
					if(Config.PRINT)
					{
						_Log.Info(e);
					}
				}
				// changePlus converts map coordinates to screen coordinates by adding the view
				// origin and subtracting the camera. The same offset is used for the static and
				// dynamic layers and for culling road tiles below.
				int changePlusX=VIEW_X - camX_;
				int changePlusY=VIEW_Y - camY_;
				offscreen.SetStaticsTransform(changePlusX, changePlusY, 0, 1, 1);
				offscreen.SetDynamicsTransform(changePlusX, changePlusY, 0, 1, 1);
				// Camera depth uses the same ×500 scale as the depth values passed to
				// InsertGameObject below.
				g.SetCameraDepth(camY_ * 500);
				if(resetOffscreen_)
				{
					offscreen.RenderStatics();
				}
				apdat_.ClearZSortObjects();
				MakeZObjects(apdat_.mapFactory_, newArray, rangeN, new int[]{camX_, camY_, VIEW_W, VIEW_H});
				int[] nowCursor=apdat_.mapFactory_.GetCellLocation(apdat_.save_.ints[4], apdat_.save_.ints[5]);
				// isOut marks a cursor cell outside the lot. The cursor sprite at the end then
				// switches to frame 1 in states 6–8.
				bool isOut=!apdat_.mapFactory_.CheckLot(nowCursor[0], nowCursor[1]);
				if(selectTouchObject_ != null)
				{
					selectTouchFrame_++;
				}
				MapChipF chipCursor=GetCursorChip();
				data.ChipModel model=null;
				if(chipCursor != null)
				{
					model=chipCursor.GetModel();
				}
				// The chip cursor starts visible when a chip lies under the cursor. States 6–9
				// force it on and states 10–11 force it off. In state 1 it is hidden for a model
				// without flag 16384.
				bool drawChipCursor=!(chipCursor == null);
				if(state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
				{
					drawChipCursor=true;
				}
				if(state_ == 10 || state_ == 11)
				{
					drawChipCursor=false;
				}
				if(drawChipCursor)
				{
					if(state_ == 1 || state_ == 10)
					{
						if(model != null && !model.Check(16384L))
						{
							drawChipCursor=false;
						}
					}
					else if(state_ == 6 || state_ == 7)
					{
						// Both blink counters cycle 0–19. constructBlinkWait_ splits each cycle in
						// half between drawing the cursor frame (≥10) and the building preview
						// (<10).
						constructBlinkWait_=(constructBlinkWait_ + 1) % 20;
						buildTouchFrame_=(buildTouchFrame_ + 1) % 20;
					}
					else if(state_ == 8)
					{
						buildTouchFrame_=(buildTouchFrame_ + 1) % 20;
					}
					else if(state_ == 9)
					{
						constructBlinkWait_=(constructBlinkWait_ + 1) % 20;
						buildTouchFrame_=(buildTouchFrame_ + 1) % 20;
					}
				}
				errLine_=16;
				errLine_=17;
				if(state_ == 6 || state_ == 8 || state_ == 9 || state_ == 7)
				{
					// Because && binds tighter, state 6 always draws the placement grid, while
					// state 9 draws it only when replaceFromX_ is set.
					if(state_ == 6 || state_ == 9 && replaceFromX_ != -1)
					{
						for(int i=0; i < buildPermissions_.Length; i++)
						{
							for(int j=0; j < buildPermissions_[i].Length; j++)
							{
								if(buildPermissions_[i][j] == 0)
								{
									continue;
								}
								MapChipF mapChip=(MapChipF)(object)apdat_.mapFactory_.mapchips_[i][j][0];
								// Cells are culled against the view with a 20-pixel margin around
								// the sprite's bounding rect. Permission 1 uses frame 0 and any
								// other non-zero permission uses frame 3.
								int[] brect=apdat_.GetBRectSeb(apdat_.resGame_.seb[51], mapChip.GetDrawX() - camX_, mapChip.GetDrawY() - camY_, 2);
								if(VIEW_X <= brect[0] + brect[2] + 20 && VIEW_Y <= brect[1] + brect[3] + 20 && VIEW_X + VIEW_W >= brect[0] - 20 && VIEW_Y + VIEW_H >= brect[1] - 20)
								{
									int buildingResourceI=51;
									int sebi=buildPermissions_[i][j] == 1 ? 0 : 3;
									int drawY=mapChip.GetDepth(0);
									int depth2=drawY + 12500;
									int clipY=mapChip.GetDrawY();
									// Each cell adds two frames, the second 12500 deeper. Each
									// frame is inserted twice, once plainly and once with flag
									// 0x80 at +50000 depth. Ids pack row and column as i × 100 +
									// j, which stay distinct only while columns stay below 100.
									apdat_.InsertGameObject(0, 5, i * 100 + j, drawY, buildingResourceI, sebi, mapChip.GetDrawX(), clipY, 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, drawY + 50000, buildingResourceI, sebi, mapChip.GetDrawX(), clipY, 0, -1, 0x80, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth2, buildingResourceI, sebi + 1, mapChip.GetDrawX(), clipY, 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth2 + 50000, buildingResourceI, sebi + 1, mapChip.GetDrawX(), clipY, 0, -1, 0x80, null);
								}
							}
						}
					}
				}
				if((state_ == 6 || state_ == 9) && buildNo_ != -1 && apdat_.chipModels_[buildNo_].Check(1048576L) && chipCursor != null)
				{
					int margin=2;
					// The environment ring is computed around the cursor for models with flag
					// 1048576, using a margin of 2.
					int[] aroundRect=Building.GetAroundRect(apdat_.chipModels_[buildNo_], chipCursor.GetXi(), chipCursor.GetYi(), buildFrame_, margin);
					for(int i=0; i < aroundRect[3]; i++)
					{
						for(int j=0; j < aroundRect[2]; j++)
						{
							// Only the border band is kept. With margin 2 and a height of 8, rows
							// 2–5 are skipped and rows 0, 1, 6 and 7 are drawn, and columns follow
							// the same rule.
							if(margin / 2 < i && i < aroundRect[3] - margin && margin / 2 < j && j < aroundRect[2] - margin)
							{
								continue;
							}
							// Subtracting half the rect size centres the rect on the cursor cell.
							// Cells outside the lot bounds or off the lot map are skipped.
							int envX=chipCursor.GetXi() + j - aroundRect[2] / 2;
							int envY=chipCursor.GetYi() + i - aroundRect[3] / 2;
							//見えてなくてもやる
							if(envY < apdat_.mapFactory_.lot_[1] || apdat_.mapFactory_.lot_[1] + apdat_.mapFactory_.lot_[3] - 1 < envY || envX < apdat_.mapFactory_.lot_[0] || apdat_.mapFactory_.lot_[0] + apdat_.mapFactory_.lot_[2] - 1 < envX)
							{
								continue;
							}
							MapChip mapChip=apdat_.mapFactory_.mapchips_[envY][envX][0];
							if(!apdat_.mapFactory_.lotMap_[envY][envX])
							{
								continue;
							}
							int effBit=Building.GetEnvironmentEffectPower(j, i, aroundRect[2], aroundRect[3]);
							apdat_.InsertGameObject(0, 5, mapChip.GetYi() * 100 + mapChip.GetXi(), (mapChip.GetDrawY() + 15 + 1) * 500, 53, effBit, mapChip.GetDrawX(), mapChip.GetDrawY(), 0, -1, -1, null);
						}
					}
				}
				if(drawChipCursor)
				{
					// This reads as (cursorHideWait_ > 0 && showCursor) or any of states 6–9, so
					// those states show the cursor even after it times out.
					if(cursorHideWait_ > 0 && showCursor || (state_ == 8 || state_ == 6 || state_ == 7 || state_ == 9))
					{
						if(chipCursor != null)
						{
							if(state_ != 6 || constructBlinkWait_ >= 10)
							{
								MapChipF mapChip=(MapChipF)(object)apdat_.mapFactory_.mapchips_[nowCursor[1]][nowCursor[0]][0];
								if(state_ == 8)
								{
									apdat_.InsertGameObject(0, 5, mapChip.GetYi() * 100 + mapChip.GetXi(), chipCursor.GetDepth(0) + 8000, 54, 0, mapChip.GetDrawX(), mapChip.GetDrawY() - mapChip.GetHeight(), 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, mapChip.GetYi() * 100 + mapChip.GetXi(), chipCursor.GetDepth(0) + 8000 + 49500, 54, 0, mapChip.GetDrawX(), mapChip.GetDrawY() - mapChip.GetHeight(), 0, -1, 0x80, null);
								}
								else
								{
									// The cursor is framed on the parent chip's whole footprint.
									// Corners 0, 1 and 3 step back by width − 1 and/or height − 1
									// cells, and corner 2 is the parent itself. For a 2×3 parent
									// at (10, 20), corner 0 is row 18 column 9, corner 1 is row 18
									// column 10, and corner 3 is row 20 column 9.
									mapChip=mapChip.GetParent();
									data.ChipModel mCursor=mapChip.GetModel();
									int cursorWidthNum=mCursor.GetWidthNum();
									int cursorHeightNum=mCursor.GetHeightNum();
									int blink0=selectTouchFrame_;
									int blink1=selectTouchFrame_;
									// Only state 1 animates from selectTouchFrame_. Other states
									// use fixed frame 1 and easing step 10.
									if(state_ != 1)
									{
										blink0=1;
										blink1=10;
									}
									for(int i=0; i < 4; i++)
									{
										int cursorX=mapChip.GetXi();
										int cursorY=mapChip.GetYi();
										MapChip mapChip0=mapChip;
										if(i == 0)
										{
											mapChip0=apdat_.mapFactory_.mapchips_[cursorY - cursorHeightNum + 1][cursorX - cursorWidthNum + 1][0];
										}
										if(i == 1)
										{
											mapChip0=apdat_.mapFactory_.mapchips_[cursorY - cursorHeightNum + 1][cursorX][0];
										}
										if(i == 3)
										{
											mapChip0=apdat_.mapFactory_.mapchips_[cursorY][cursorX - cursorWidthNum + 1][0];
										}
										int x=mapChip0.GetDrawX();
										int y=mapChip0.GetDrawY() - mapChip0.GetHeight();
										// Each corner is pushed along its AppData.DIRECT1
										// direction by an eased amount, so the brackets sit apart
										// from the footprint.
										x+=AppData.DIRECT1[i][0] * Graph.Easing(6, 0, 2, blink1 - 1, 0);
										y+=AppData.DIRECT1[i][1] * Graph.Easing(6, 0, 2, blink1 - 1, 0);
										int depthOffset=0;
										if(i == 0)
										{
											depthOffset=0;
										}
										else if(i == 2)
										{
											depthOffset=25;
										}
										else
										{
											depthOffset=20;
										}
										// The depth offsets become 100, 120, 125 and 120 for
										// corners 0–3, multiplied by 500. The 0x80 copy lies
										// another 100 × 500 deeper.
										depthOffset+=100;
										apdat_.InsertGameObject(0, 5, mapChip.GetYi() * 100 + mapChip.GetXi(), chipCursor.GetDepth(0) + depthOffset * 500, 52, blink0, x, y, 0, BitUtil.Join((short)i, (short)1), -1, null);
										apdat_.InsertGameObject(0, 5, mapChip.GetYi() * 100 + mapChip.GetXi(), chipCursor.GetDepth(0) + (depthOffset + 100) * 500, 52, blink0, x, y, 0, BitUtil.Join((short)i, (short)1), 0x80, null);
									}
								}
							}
						}
					}
				}
				errLine_=19;
				log_[0]=apdat_.gameObjectSize_[0];
				// The first depth-sorted pass draws with the mask from BitUtil.Off(-1, 1). The
				// pulse and preview follow, and in states 1 and 6–9 a second pass with argument 1
				// draws over them.
				apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1));
				bririlin.unity.graphics.MeshManager meshManager=g.GetMeshManager();
				meshManager.SetDepthLayer(1);
				if(state_ == 6 || state_ == 7 || (state_ == 8 && buildRoadStartX_ != -1))
				{
					// The pulse runs 14 frames ahead of buildTouchFrame_. Scale grows from 1.1 to
					// 1.48 around pivot (30, 15) while alpha eases from 128 toward 0 across the
					// 20-frame cycle.
					int frame=(buildTouchFrame_ + 14) % 20;
					int sebi=52;
					int spriteFi=1;
					if(state_ == 8)
					{
						sebi=54;
						spriteFi=1;
						// Frame 1 is clamped to the last frame when the resource has fewer frames.
						if(spriteFi >= apdat_.resGame_.seb[sebi].GetMaxFrame())
						{
							spriteFi=apdat_.resGame_.seb[sebi].GetMaxFrame() - 1;
						}
					}
					float scaleRate=1.1f + frame * 0.02f;
					int alpha=Graph.Easing(128, 0, 20, frame, 0);
					g.SetRenderMode(1, alpha);
					MapChip mapChip=apdat_.mapFactory_.mapchips_[nowCursor[1]][nowCursor[0]][0];
					//道路を作る直前だけ変える
					if(state_ == 7 || (state_ == 8 && buildRoadStartX_ != -1))
					{
						mapChip=GetBuildRoadLast();
					}
					int[] iso=apdat_.GetIsometric(nowCursor[0], nowCursor[1]);
					g.PushMatrix(bririlin.unity.ui.Matrix.ScaleTemporary(scaleRate, scaleRate, 30, 15));
					apdat_.resGame_.DrawSeb(g, mapChip.GetDrawX(), mapChip.GetDrawY(), sebi, spriteFi);
					g.PopMatrix();
					g.SetRenderMode();
				}
				if(drawChipCursor && buildNo_ != -1)
				{
					// Here too && binds first, so state 6 alone passes, and state 9 needs buildNo_
					// set, which the outer check already requires.
					if(state_ == 6 || state_ == 9 && buildNo_ != -1)
					{
						if(constructBlinkWait_ < 10 && chipCursor != null)
						{
							if(state_ == 9)
							{
								// The source building's frame_ is temporarily shifted by
								// buildFrame_ while keeping its offset from the base frame. It is
								// drawn at the cursor and then restored, so the original
								// building's animation is not altered.
								Building b=((MapChipF)(object)apdat_.mapFactory_.mapchips_[replaceFromY_][replaceFromX_][0]).GetBuilding();
								int f=b.frame_;
								b.frame_=buildFrame_ + (b.frame_ - b.GetBaseFrame());
								apdat_.DrawChipModel(g, b, chipCursor.GetDrawX(), chipCursor.GetDrawY(), false);
								b.frame_=f;
							}
							else
							{
								data.ChipModel model2=apdat_.chipModels_[buildNo_];
								apdat_.DrawChipModel(g, model2, chipCursor.GetDrawX(), chipCursor.GetDrawY(), false, buildFrame_, false, true);
							}
						}
					}
				}
				if(state_ == 1 || state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
				{
					apdat_.DrawZSortObjects(g, 0, 1);
				}
				//建設中
				if(state_ == 6)
				{
					// This is the isometric projection of the cursor cell: 30 pixels per step
					// across, 15 down. Cell (3, 2) gives px = 30 and py = 75. The stock count is
					// drawn 71 pixels right and 14 up when the model has flag 64.
					int px=nowCursor[0] * 30 - nowCursor[1] * 30;
					int py=nowCursor[1] * 15 + nowCursor[0] * 15;
					int pwidth=px;
					int pheight=py;
					data.ChipModel mBuild=apdat_.chipModels_[buildNo_];
					int stockNum=mBuild.GetStockNum();
					if(mBuild.Check(64L))
					{
						apdat_.DrawNumImage(g, 26, ":", stockNum, "", pwidth + 60 + 11, pheight - 14, 2, 4);
					}
				}
				errLine_=24;
				if(drawChipCursor && cursorHideWait_ > 0 && focus_ == null && showCursor)
				{
					int cursorX=nowCursor[0];
					int cursorY=nowCursor[1];
					if(apdat_.mapFactory_.CheckSpace(cursorX, cursorY))
					{
						MapChipF mc=(MapChipF)(object)apdat_.mapFactory_.mapchips_[cursorY][cursorX][0];
						Building b=chipCursor.GetBuilding();
						model=mc.GetModel();
						data.ChipModel mc1=model;
						int x=chipCursor.GetDrawX();
						int y=chipCursor.GetDrawY();
						int frame=0;
						bririlin.unity.ui.Seb s0=null;
						bririlin.unity.ui.ResourceManager rm0=null;
						if(chipCursor.IsConstructing())
						{
							model=apdat_.chipModels_[213];
							rm0=model.GetResource();
							s0=model.GetSeb();
							frame=chipCursor.GetBuildFrame();
						}
						else if(model != null)
						{
							rm0=model.GetResource();
							s0=model.GetSeb();
							frame=chipCursor.GetFrame();
						}
					}
				}
				errLine_=25;
				// Each road tile in the pending list is drawn only if its frame-4 bounding rect,
				// shifted to screen space, intersects the view.
				if(state_ == 7 || (state_ == 8 && buildRoadStartX_ != -1))
				{
					java.util.Vector roadBuild=GetBuildRoadList();
					for(int i=0; i < roadBuild.Size(); i++)
					{
						int[] roadAddress=(int[])roadBuild.ElementAt(i);
						MapChip mapChip=apdat_.mapFactory_.mapchips_[roadAddress[1]][roadAddress[0]][0];
						int roadX=mapChip.GetDrawX();
						int roadY=mapChip.GetDrawY() - mapChip.GetHeight();
						int[] brect=apdat_.GetBRectSeb(apdat_.resGame_.seb[53], roadX, roadY, 4);
						if(_Math.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, changePlusX + brect[0], changePlusY + brect[1], brect[2], brect[3]))
						{
							apdat_.resGame_.seb[53].DrawFrame(g, roadX, roadY, apdat_.resGame_.img, 4, -1);
						}
					}
				}
				errLine_=31;
				// The focus marker floats 32 pixels above the top of the focused object's height.
				if(apdat_.IsTopForm(this) && !trackingFocus_ && showCursor && focus_ != null)
				{
					apdat_.resCom_.DrawSeb(g, (int)focus_.x_, (int)(focus_.y_ - 32 - focus_.GetH()), 14);
				}
				if(apdat_.IsTopForm(this) && cursorHideWait_ > 0 && !trackingFocus_ && showCursor)
				{
					int cursorX=nowCursor[0];
					int cursorY=nowCursor[1];
					// The cursor sprite uses frame 1 for an out-of-lot cell in states 6–8. It goes
					// back to frame 0 while buildEffectWait_ runs in state 6, and it is drawn only
					// in states 6–9.
					int cursorI=0;
					if(state_ == 6 || state_ == 7 || state_ == 8)
					{
						if(isOut)
						{
							cursorI=1;
						}
					}
					if(state_ == 6 && buildEffectWait_ > 0)
					{
						cursorI=0;
					}
					if(state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
					{
						apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[4], apdat_.save_.ints[5], 13, cursorI);
					}
				}
			}
			finally 
			{
				VIEW_W=oldViewW;
				VIEW_H=oldViewH;
			}
			return true;
		}

		public bririlin.unity.ui.Seb GetChipSeb(MapChip mc)
		{
			return mc.GetSeb();
		}

		public bririlin.unity.ui.ResourceManager GetChipResource(MapChip mc)
		{
			return mc.GetResource();
		}

		public bool MoveCursor()
		{
			return MoveCursor(true);
		}
		
		public bool MoveCursor(bool key)
		{
			int cx=0;
			int cy=0;
			int cursorPlusX;
			int cursorPlusY;
			// Speed depends on how long input is held. Up to 3 frames it is 3/4, up to 20 it is
			// 6/8, and after that 12/10.
			if(cursorPressCnt_ <= 3)
			{
				cursorPlusX=3;
				cursorPlusY=4;
			}
			else if(cursorPressCnt_ <= 20)
			{
				cursorPlusX=6;
				cursorPlusY=8;
			}
			else
			{
				cursorPlusX=12;
				cursorPlusY=10;
			}
			bool touchLeft=key && canvas_.CheckKeyState(65536);
			bool touchRight=key && canvas_.CheckKeyState(262144);
			bool touchUp=key && canvas_.CheckKeyState(131072);
			bool touchDown=key && canvas_.CheckKeyState(524288);
			bool cameraMove=false;
			// In states 6–9 with no keys pressed, holding a build drag within 24 pixels of an edge
			// acts as a direction. The bottom band is measured 22 pixels higher. That input moves
			// the camera and cursor together.
			if(!touchLeft && !touchRight && !touchUp && !touchDown)
			{
				if(state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
				{
					if(view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
					{
						int px=view_.lastTouchX;
						int py=view_.lastTouchY;
						int width=view_.GetGameWidth();
						int pheight=view_.GetGameHeight() - 22;
						if(py < VIEW_Y + 24)
						{
							touchUp=true;
						}
						if(px > VIEW_X + width - 24)
						{
							touchRight=true;
						}
						if(py > VIEW_Y + pheight - 24)
						{
							touchDown=true;
						}
						if(px < VIEW_X + 24)
						{
							touchLeft=true;
						}
						cameraMove=touchUp || touchRight || touchDown || touchLeft;
					}
				}
			}
			// Diagonals move cursorPlusY across and half of it vertically to follow the 2:1 grid.
			// With a hold count of 10, right+up gives cx = 8 and cy = −4.
			if(touchRight && touchUp)
			{
				cx=cursorPlusY;
				cy=-cursorPlusY / 2;
			}
			else if(touchRight && touchDown)
			{
				cx=cursorPlusY;
				cy=cursorPlusY / 2;
			}
			else if(touchLeft && touchUp)
			{
				cx=-cursorPlusY;
				cy=-cursorPlusY / 2;
			}
			else if(touchLeft && touchDown)
			{
				cx=-cursorPlusY;
				cy=cursorPlusY / 2;
			}
			else if(touchUp)
			{
				cy=-cursorPlusX;
			}
			else if(touchDown)
			{
				cy=cursorPlusX;
			}
			else if(touchRight)
			{
				cx=cursorPlusX;
			}
			else if(touchLeft)
			{
				cx=-cursorPlusX;
			}
			int oldCursorX=apdat_.save_.ints[4];
			int oldCursorY=apdat_.save_.ints[5];
			int mapMinX;
			int mapMinY;
			int mapMaxX;
			int mapMaxY;
			if(cx == 0 && cy == 0)
			{
				cursorPressCnt_=0;
				if(touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0)
				{
					// With no input, touch inertia decays. The speed is added to a fractional
					// accumulator and then divided by 1.5, and each axis snaps to 0 below 0.5. The
					// whole part of the accumulator moves the cursor in states 6–9 and the camera
					// otherwise. The early return skips the hide-wait countdown below.
					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.5f, touchCameraSpeed_.GetY() / 1.5f, touchCameraSpeed_.GetZ() / 1.5f);
					if(JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f)
					{
						touchCameraSpeed_.SetX(0.0f);
					}
					if(JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
					{
						touchCameraSpeed_.SetZ(0.0f);
					}
					cx=(int)(touchCameraDecimal_.GetX());
					cy=(int)(touchCameraDecimal_.GetZ());
					touchCameraDecimal_.Add(-cx, 0.0f, -cy);
					if(state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
					{
						SetCursor(apdat_.save_.ints[4] + cx, apdat_.save_.ints[5] + cy);
					}
					else
					{
						SetCameraPosition(camX_ + cx, camY_ + cy);
					}
					if(touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0)
					{
						cursorHideWait_=40;
					}
					else if(state_ == 1 || state_ == 10)
					{
						//移動中はカーソルを隠す
						cursorHideWait_=0;
					}
					return true;
				}
			}
			else
			{
				cursorPressCnt_++;
				if(cameraMove)
				{
					mapMinX=apdat_.mapFactory_.viewX_;
					mapMinY=apdat_.mapFactory_.viewY_;
					mapMaxX=apdat_.mapFactory_.viewX_ + apdat_.mapFactory_.viewW_;
					mapMaxY=apdat_.mapFactory_.viewY_ + apdat_.mapFactory_.viewH_;
					// Edge scrolling clamps the cursor to the map view less 6. The camera is
					// clamped so the screen stays inside the view. For Y the maximum is applied
					// last, so it wins on a map shorter than the screen.
					apdat_.save_.ints[4]=AppData.Clamp(apdat_.save_.ints[4] + cx, mapMinX, mapMaxX - 6);
					apdat_.save_.ints[5]=AppData.Clamp(apdat_.save_.ints[5] + cy, mapMinY, mapMaxY - 6);
					camX_=AppData.Clamp(camX_ + cx, mapMinX, mapMaxX - GetGameWidth());
					camY_=AppData.ClampMin(camY_ + cy, mapMinY);
					camY_=AppData.ClampMax(camY_, mapMaxY - GetGameHeight());
				}
				else
				{
					// touchCursorRevision_ snaps the cursor to the screen centre once before the
					// first key move.
					if(touchCursorRevision_)
					{
						apdat_.save_.ints[4]=camX_ + GetGameWidth() / 2;
						apdat_.save_.ints[5]=camY_ + GetGameHeight() / 2;
						touchCursorRevision_=false;
					}
					SetCursor(apdat_.save_.ints[4] + cx, apdat_.save_.ints[5] + cy);
				}
				// Direct input cancels any leftover touch inertia.
				touchCameraSpeed_.Set(0.0f, 0.0f, 0.0f);
			}
			//移動しているかどうか
			bool printCursor=oldCursorX != apdat_.save_.ints[4] || oldCursorY != apdat_.save_.ints[5];
			// A moved cursor resets cursorHideWait_ to 40. Otherwise it counts down to 0, and
			// RenderGameScreen needs it above zero to draw most cursor overlays.
			if(printCursor)
			{
				cursorHideWait_=40;
			}
			else
			{
				cursorHideWait_=AppData.ClampMin(cursorHideWait_ - 1, 0);
			}
			return printCursor;
		}

		public void Appear()
		{
			// Once per second the value of appearTimeCount_ is copied into appearTime_. Every call
			// then adds the milliseconds spent in the spawn rolls.
			if(JSystem.CurrentTimeMillis() - appearTimeBegin_ >= 1000)
			{
				appearTimeBegin_=JSystem.CurrentTimeMillis();
				appearTime_=appearTimeCount_;
			}
			long timeBegin=JSystem.CurrentTimeMillis();
			// Each call rolls independently for cars, passers-by and workers, spawning on a result
			// of 0 from Util.Random with 40, 60 and 80.
			if(Util.Random(40) == 0)
			{
				AppearCar();
			}
			if(Util.Random(60) == 0)
			{
				AppearPasser();
			}
			if(Util.Random(80) == 0)
			{
				AppearWorker();
			}
			appearTime_+=JSystem.CurrentTimeMillis() - timeBegin;
		}
	}
}
