/*
 * Draws one frame of the race screen onto g. It first copies the offscreen field image into the
 * view and adds weather. In editor debug builds it overlays course, wall, checkpoint and hit
 * geometry. It then draws attention effects, the start signal, the minimap with racer marks, lap
 * times, name labels, the attention counter, the control panel, the window and the restart
 * overlay. It also changes form state on every call: it steps attentionUpFrame_ and
 * attentionHopFrame_, records controlPanelTime_, and sets exErrLine_/errLine_ as drawing moves on.
 * GL batching runs from BeginGLRender to FlushGLRender and EndGLRender, so the control panel and
 * window are drawn after the batched sprites.
 */
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.surface;
using bririlin.unity.form;
using bririlin.unity.m3d4.util3d;
using java.lang;
using game;
using game.map;

namespace form{
	public partial class RaceForm : MyFormBase {

		public void _draw(Graphics g) {
			// vx and vy turn world x/z into screen coordinates: every debug overlay below adds
			// them to map positions. exErrLine_ is reset to 0 here and raised step by step at
			// later stages of the draw.
			int vx = VIEW_X - camX_, vy = VIEW_Y - camY_;
			exErrLine_ = 0;
			///////////////////// フィールド ///////////////////////
			if (state_ == 2) {
				// While state_ is 2, the first touch check registers a drag area running from
				// -1000,-1000 and 2000 wide and high, with flag 40. Later frames register only the
				// view rectangle.
				if (view_.CheckFirstTouch(MODE_SCENE_CHANGE)) {
					surface.GameView.AddTouch(g, MODE_SCENE_CHANGE, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				} else {
					surface.GameView.AddTouch(g, MODE_SCENE_CHANGE, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
				}
			}
			SetCamera();
			// Save slot ints[9] chooses the layout: 1 sets useNinebox, and 0 together with state 2
			// reserves the black bottom info bar.
			bool useNinebox = apdat_.save_.ints[9] == 1;
			bool debug = !sceneMode_;
		
			int controlPad = 0, buttonPad = 0;
			int bottomInfoBar = 0;
			if (apdat_.save_.ints[9] == 0 && state_ == 2)
				bottomInfoBar = BOTTOM_INFO_BAR;
			if (0 < bottomInfoBar) {
				g.SetColor(0, 0, 0);
				g.FillRect(0, view_.GetGameHeight() - bottomInfoBar, view_.GetGameWidth(), bottomInfoBar);
			}
			// The source height is cut by the bar height converted through scale_. For example, a
			// bar of 20 with scale_ 200 removes 10 source pixels, so the field image is not drawn
			// under the bar.
			g.DrawScaledImage(offScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H - bottomInfoBar, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight() - bottomInfoBar * 100 / scale_);
			g.BeginGLRender(true);
			apdat_.DrawWeather(g, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, entry_.GetWeather(-1), loopCounter_);
			// Geometry overlays are drawn only when SHOW_DEBUG and UNITY_EDITOR are both set. Each
			// line adds vx/vy to map coordinates.
			if (Config.SHOW_DEBUG && Config.UNITY_EDITOR) {
				// コース枠
				for (int i1 = 0; i1 < apdat_.mapRace_.courseLines_.Length; i1++) {
					// Line group 0 gets a brighter green than the other groups.
					if (i1 == 0)
						g.SetColor(Graphics.GetColorOfRGB(64, 255, 64));
					else
						g.SetColor(Graphics.GetColorOfRGB(0, 200, 0));
					for (int i2 = 0; i2 < apdat_.mapRace_.courseLines_[i1].Length; i2++) {
						int[] p1 = apdat_.mapRace_.courseLines_[i1][i2];
						// The modulo closes each course outline. With 4 points, point 3 is joined
						// back to point 0.
						int[] p2 = apdat_.mapRace_.courseLines_[i1][(i2 + 1) % apdat_.mapRace_.courseLines_[i1].Length];
						g.DrawLine(p1[0] + vx, p1[1] + vy, p2[0] + vx, p2[1] + vy);
					}
				}
				// 直線カーブ
				for (int i1 = 0; i1 < apdat_.mapRace_.course_.Length; i1++) {
					// Only nodes of type 0 are cast to StraightNode. For each one the inside and
					// outside edges are drawn, plus the node normal, 50 units long, from both
					// inside points.
					if (apdat_.mapRace_.course_[i1].GetNodeType() == 0) {
						StraightNode c = (StraightNode)apdat_.mapRace_.course_[i1];
						// エントリー位置
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
						g.DrawLine((int)c.inside_[0].GetX() + vx, (int)c.inside_[0].GetZ() + vy, (int)c.inside_[1].GetX() + vx, (int)c.inside_[1].GetZ() + vy);
						g.SetColor(Graphics.GetColorOfRGB(0, 128, 255));
						g.DrawLine((int)c.outside_[0].GetX() + vx, (int)c.outside_[0].GetZ() + vy, (int)c.outside_[1].GetX() + vx, (int)c.outside_[1].GetZ() + vy);
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
						g.DrawLine((int)c.inside_[0].GetX() + vx, (int)c.inside_[0].GetZ() + vy, (int)(c.inside_[0].GetX() + c.normal_.GetX() * 50) + vx, (int)(c.inside_[0].GetZ() + c.normal_.GetZ() * 50) + vy);
						g.DrawLine((int)c.inside_[1].GetX() + vx, (int)c.inside_[1].GetZ() + vy, (int)(c.inside_[1].GetX() + c.normal_.GetX() * 50) + vx, (int)(c.inside_[1].GetZ() + c.normal_.GetZ() * 50) + vy);
					}
				}
				// 壁
				for (int i1 = 0; i1 < apdat_.mapRace_.wallObjects_.Length; i1++) {
					// Wall group 0 is drawn in a lighter blue than the rest.
					if (i1 == 0)
						g.SetColor(Graphics.GetColorOfRGB(64, 64, 255));
					else
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 200));
					for (int i2 = 0; i2 < apdat_.mapRace_.wallObjects_[i1].Length; i2++) {
						Map.WallObject wall = apdat_.mapRace_.wallObjects_[i1][i2];
						g.DrawLine((int)wall.p1_.x_ + vx, (int)wall.p1_.z_ + vy, (int)wall.p2_.x_ + vx, (int)wall.p2_.z_ + vy);
					}
				}
				// チェックポイント
				for (int i1 = 0; i1 < apdat_.mapRace_.checkPoints_.Length; i1++) {
					CheckPoint cp = apdat_.mapRace_.checkPoints_[i1];
					g.PushFont(8);
					if (cp.IsCorner()) {
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						g.DrawLine((int)cp.targetPos_.GetX() + vx, (int)cp.targetPos_.GetZ() + vy, (int)(cp.targetPos_.GetX() + cp.targetVec_.GetX() * 30) + vx, (int)(cp.targetPos_.GetZ() + cp.targetVec_.GetZ() * 30) + vy);
						g.SetColor(255, 0, 0);
						g.DrawString("" + i1, (int)cp.targetPos_.GetX() + vx - 1, (int)cp.targetPos_.GetZ() + vy - 1 - 10, 68);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
						g.DrawLine((int)cp.targetPos_.GetX() + vx, (int)cp.targetPos_.GetZ() + vy, (int)(cp.targetPos_.GetX() + cp.targetVec_.GetX() * 30) + vx, (int)(cp.targetPos_.GetZ() + cp.targetVec_.GetZ() * 30) + vy);
						g.SetColor(0, 0, 255);
						g.DrawString("" + i1, (int)cp.targetPos_.GetX() + vx - 1, (int)cp.targetPos_.GetZ() + vy - 1, 68);
					}
					g.PopFont();
				}
				// ヒットサークル
				for (int i1 = 0; i1 < apdat_.humans_[1].Size(); i1++) {
					Human h = (Human)apdat_.humans_[1].ElementAt(i1);
					int cx = (int)h.GetBoundingCircleX() + vx;
					int cy = (int)h.GetBoundingCircleY() + vy;
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					// The hit circle is drawn with diameter 2r-1 around the bounding circle
					// centre, for every human in humans_[1].
					g.DrawArc(cx - (int)h.GetHitRadius(), cy - (int)h.GetHitRadius(), (int)(h.GetHitRadius() * 2) - 1, (int)(h.GetHitRadius() * 2) - 1, 0, 360);
					// hitLine_ is read as a float array: 0–3 is a segment, and 6–7 is an origin
					// for a 20-unit vector taken from 4–5.
					if (h.debug_ && h.hitLine_ != null) {
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
						g.DrawLine((int)h.hitLine_[0] + vx, (int)h.hitLine_[1] + vy, (int)h.hitLine_[2] + vx, (int)h.hitLine_[3] + vy);
						g.DrawLine((int)h.hitLine_[6] + vx, (int)h.hitLine_[7] + vy, (int)h.hitLine_[6] + (int)(h.hitLine_[4] * 20) + vx, (int)h.hitLine_[7] + (int)(h.hitLine_[5] * 20) + vy);
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
					g.DrawLine(cx, cy, cx + (int)(h.courseNormal_.GetX() * 50), cy + (int)(h.courseNormal_.GetZ() * 50));
				}
			}
			if (Config.SHOW_DEBUG && Config.UNITY_EDITOR) {
				Human target = players_[focusIndex_];
				{
					// The checkpoint index wraps both ways. With 10 checkpoints and checkPoint_ 0,
					// cp1 is index 9 and cp2 is index 0.
					CheckPoint cp1 = apdat_.mapRace_.checkPoints_[(target.checkPoint_ - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
					CheckPoint cp2 = apdat_.mapRace_.checkPoints_[(target.checkPoint_ + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
					// For a non-corner next checkpoint, a line of length cp2.dist_ is drawn along
					// cp1's direction. The target's position is then projected onto that line:
					// GetCrossLine meets it with a line through the target, DotProduct gives the
					// distance ld along targetVec_, and cl is rebuilt at that distance before the
					// connecting line is drawn.
					if (!cp2.IsCorner()) {
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
						g.DrawLine((int)cp1.targetPos_.GetX() + vx, (int)cp1.targetPos_.GetZ() + vy, (int)(cp1.targetPos_.GetX() + cp1.targetVec_.GetX() * cp2.dist_) + vx, (int)(cp1.targetPos_.GetZ() + cp1.targetVec_.GetZ() * cp2.dist_) + vy);
						float lnx = -cp1.targetVec_.GetZ() * 2, lny = cp1.targetVec_.GetX() / 2;
						Vector3D cl = BririlinMath.GetCrossLine(cp1.targetPos_.GetX(), cp1.targetPos_.GetZ(), cp1.targetPos_.GetX() + cp1.targetVec_.GetX(), cp1.targetPos_.GetZ() + cp1.targetVec_.GetZ(), target.x_, target.y_, target.x_ + lnx, target.y_ + lny);
						float ld = BririlinMath.DotProduct(cp1.targetPos_.GetX(), cp1.targetPos_.GetZ(), cp1.targetPos_.GetX() + cp1.targetVec_.GetX(), cp1.targetPos_.GetZ() + cp1.targetVec_.GetZ(), cl.GetX(), cl.GetZ());
						cl.SetX(cp1.targetPos_.GetX() + cp1.targetVec_.GetX() * ld);
						cl.SetZ(cp1.targetPos_.GetZ() + cp1.targetVec_.GetZ() * ld);
						g.DrawLine((int)target.x_ + vx, (int)target.y_ + vy, (int)cl.GetX() + vx, (int)cl.GetZ() + vy);
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
					g.DrawLine((int)(target.x_ - target.courseNormal_.GetX() * 30) + vx, (int)(target.y_ - target.courseNormal_.GetZ() * 30) + vy,
					           (int)(target.x_ + target.courseNormal_.GetX() * 30) + vx, (int)(target.y_ + target.courseNormal_.GetZ() * 30) + vy);
				}
			}
			// attentionUpFrame_ starts counting when the focused player gains attention. It then
			// runs 1..5 and wraps to 0, where it stops unless attentionAdd_ is still positive.
			if (players_[focusIndex_].attentionAdd_ > 0 || attentionUpFrame_ > 0) {
				attentionUpFrame_ = (attentionUpFrame_ + 1) % 6;
			}
			// attentionHopFrame_ only advances once something has made it non-zero, and after 5 it
			// wraps back to 0 and rests there.
			if (attentionHopFrame_ > 0) {
				attentionHopFrame_ = (attentionHopFrame_ + 1) % 6;
			}
			{
				if (attentionEffects_.Count > 0) {
					for (int i = 0; i < attentionEffects_.Count; i++) {
						AttentionEffect e = attentionEffects_[i];
						// Effects sway ±4 units sideways with the sine of their frame and are
						// raised by H. Mode 1 effects ignore this and use X/Y directly as screen
						// coordinates.
						float[] scr = GetScreenLocation(e.X + FastMath.Sin(e.Frame * 10) * 4, e.Y - e.H);
						float drawX = scr[0], drawY = scr[1];
						if (e.Mode == 1) {
							drawX = e.X;
							drawY = e.Y;
						}
						if (e.Frame >= 0) {
							int alp = Graph.Easing(255, 0, 10, e.Frame - MODE_RESULT_RIVAL, 0);
							int itemOffset = main.Util.Easing2(0, 160, 6, e.Frame % 6, 0);
							if (e.Mode == 1) alp = 255;
							// The effect size scale is combined with the form scale. For example,
							// SIZE_SCALE 100 with scale_ 200 gives sc 200, a 2.0 matrix; the
							// matrix is pushed and popped only when sc is not 100.
							int sc = AttentionEffect.SIZE_SCALE[e.Size] * scale_ / 100;
							if (sc != 100) g.PushMatrix(Matrix.ScaleTemporary(sc / 100f, sc / 100f, 0, 0));
							g.PushRenderMode(1, alp, 255 - alp);
							// Sprite 161 steps one frame every two effect frames and loops over
							// its frame count.
							apdat_.resCom_.DrawSebAnchor(g, drawX, drawY, 161, e.Frame / 2 % apdat_.resCom_.seb[161].GetMaxFrame(), 66);
							g.PopRenderMode();
							if (sc != 100) g.PopMatrix();
						}
					}
				}
				// シグナル
				if (signalMode_ != -1) {
					int cx = view_.GetGameWidth() / 2;
					int cy = 20;
					// In signal mode 1, the lamp frame is whole seconds of signalTime_: for
					// example, 2500 gives 2. Values of 4 or more, and all other modes, use frame
					// 0.
					int mode = 0;
					if (signalMode_ == 1)
						mode = signalTime_ / 1000;
					else if (signalMode_ > 1)
						mode = 0;
					if (mode >= 4)
						mode = 0;
					// Mode 0 eases the signal down from y 10 to 20. Mode 2 eases it from 20 up to
					// 0 starting at signalFrame_ 10.
					if (signalMode_ == 0) {
						cy = Graph.Easing(10, 20, 5, signalFrame_, 50);
					}
					if (signalMode_ == 2) {
						cy = Graph.Easing(20, 0, 10, signalFrame_ - 10, -50);
					}
					apdat_.resRace_.DrawSeb(g, cx, cy, 1, mode);
				}
			}
			errLine_ = 31;
			{
				errLine_ = 32;
				errLine_ = 33;
			}
			exErrLine_ = 1;
			// 通常情報
			int cx1 = 0;
			int w = view_.GetSideSoftWidth();
			int panelWidth = main.AppData.ClampMin(view_.GetGameWidth(), 240 + w * 2);
			if (pad_.GetMode() == 2) {
				cx1 += w;
			}
			int panelWidth1 = panelWidth - w * 2;
			exErrLine_ = 2;
			if (apdat_.IsTopForm(this) && debug) {
				int topOfs = view_.GetGameWidth() - BOTTOM_INFO_BAR;
				apdat_.DrawPopupMessage(g, topOfs);
				apdat_.DrawPopupMessage(g, topOfs, true);
			}
			exErrLine_ = 3;
			// && binds before ||, so this runs for every state except 0 and 3, and also for state
			// 3 when entry type is 4.
			if (state_ != 0 && state_ != 3 || (state_ == 3 && entry_.type_ == 4)) {
				if (apdat_.mapImage_ != null) {
					exErrLine_ = 4;
					int[] mapInfo = apdat_.mapInfo_[circuit_.course_][stage_];
					if (mapInfo != null) {
						
						// The minimap sits 5 pixels from the right edge and below the view top,
						// drawn at half the size of its source rectangle. mapInfo 1–2 are the
						// source origin and 3–4 its size.
						int mapX = (int)(view_.GetGameWidth() - mapInfo[3] / 2f - 5f), mapY = VIEW_Y + 5;
						g.DrawScaledImage(apdat_.mapImage_, mapX, mapY, mapInfo[3] / 2f, mapInfo[4] / 2f, mapInfo[1], mapInfo[2], mapInfo[3], mapInfo[4]);
						int zero = apdat_.GetIsometricX(0, apdat_.mapRace_.GetHeightNum() - 1);
						for (int h = 0; h < apdat_.allHumans_.Size(); h++) {
							// Index (1+h) mod count visits 1, 2, …, n-1 and then 0. Element 0 is
							// therefore drawn last, on top of the others.
							int index2 = (1 + h) % apdat_.allHumans_.Size();
							Human human = (Human)apdat_.allHumans_.ElementAt(index2);	//一番最初は自分
							// World x is shifted by the isometric x of the last map row, scaled by
							// mapInfo[0]/2 per 1000 units, and offset by half the source origin to
							// match the halved image.
							float x = mapX + (-zero + human.x_) * (mapInfo[0] / 2f) / 1000f - mapInfo[1] / 2f;
							float y = mapY + human.y_ * (mapInfo[0] / 2f) / 1000f - mapInfo[2] / 2f;
							// Mark 1 is for other teams and mark 2 for team 0. Mark 0 is used only
							// when the focused player is on team 0.
							int stageMarkMode = 1;
							if (human.team_ == 0) {
								stageMarkMode = 2;
								if (human == players_[focusIndex_]) {
									stageMarkMode = 0;
								}
							}
							g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
							apdat_.resRace_.DrawSeb(g, x, y - 0.5f, 16, stageMarkMode);	//自分はチーム色ではなく固定
							g.PopMatrix();
						}
					}
				}
				exErrLine_ = 5;
				int timeY = VIEW_Y + 1;
				// Lap times start below the minimap when one is drawn: half its source height plus
				// 5.
				if (apdat_.mapImage_ != null && apdat_.mapInfo_[circuit_.course_][stage_] != null) {
					timeY += apdat_.mapInfo_[circuit_.course_][stage_][4] / 2 + 5;
				}
				// 1行目
				Human me = null;
				me = players_[focusIndex_];
				int right1 = view_.GetGameWidth();
				// License entries (type 4) show the pass time first and push the lap rows down by
				// 10.
				if (entry_.type_ == 4) {
					data.LicenseData license = entry_.GetLicense();
					DrawTime(g, timeY, license.passTime_, 144);
					timeY += 10;
				}
				for (int i = 0; i < me.lapTime_.Length; i++) {
					int y1 = timeY + i * 10;
					long lapTime = -1;
					// Laps not yet reached pass -1. The current lap passes 0 while state_ is 1.
					if (i <= me.thisLap_) lapTime = me.lapTime_[i];
					if (state_ == 1 && i == me.thisLap_) lapTime = 0;
					DrawTime(g, y1, lapTime, 22);
				}
				exErrLine_ = 6;
				if (Config.SHOW_DEBUG && Config.UNITY_EDITOR) {
					Human first = players_[focusIndex_];
					g.SetColor(255, 0, 0); g.FillRect(vx - 210 - 1, vy + 1785 - 1, 3, 3);
					g.SetColor(0, 255, 255);
					g.DrawLine(vx - 393, vy + 1993, vx - 110, vy + 1710);
					g.DrawLine(vx - 411, vy + 1984, vx - 128, vy + 1701);
					g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
					// The orange bar under the selected item uses 20-pixel steps for indices 0–2
					// and 30-pixel steps from x 80 for indices 3 and up.
					if (select_ < 3)
						g.FillRect(select_ * 20, 34, 18, 2);
					else
						g.FillRect(80 + (select_ - 3) * 30, 34, 18, 2);
					// The triangle and the three circles are drawn only when triangle_[0] is set.
					// Each circle array holds centre x, centre y and radius, and RoundFloat is
					// applied to each edge and diameter.
					if (first.triangle_[0] != null) {
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
						g.DrawLine((int)first.triangle_[0].GetX() + vx, (int)first.triangle_[0].GetZ() + vy, (int)first.triangle_[1].GetX() +
						           vx, (int)first.triangle_[1].GetZ() + vy);
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
						g.DrawLine((int)first.triangle_[1].GetX() + vx, (int)first.triangle_[1].GetZ() + vy, (int)first.triangle_[2].GetX() +
						           vx, (int)first.triangle_[2].GetZ() + vy);
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
						g.DrawLine((int)first.triangle_[2].GetX() + vx, (int)first.triangle_[2].GetZ() + vy, (int)first.triangle_[0].GetX() +
						           vx, (int)first.triangle_[0].GetZ() + vy);
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						g.DrawArc(main.AppData.RoundFloat(first.minCircle_[0] - first.minCircle_[2]) + vx, main.AppData.RoundFloat(first.minCircle_[1] - first.minCircle_[2]) + vy, main.AppData.RoundFloat(first.minCircle_[2] * 2), main.AppData.RoundFloat(first.minCircle_[2] * 2), 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
						g.DrawArc(main.AppData.RoundFloat(first.maxCircle_[0] - first.maxCircle_[2]) + vx, main.AppData.RoundFloat(first.maxCircle_[1] - first.maxCircle_[2]) + vy, main.AppData.RoundFloat(first.maxCircle_[2] * 2), main.AppData.RoundFloat(first.maxCircle_[2] * 2), 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
						g.DrawArc(main.AppData.RoundFloat(first.thisCircle_[0] - first.thisCircle_[2]) + vx, main.AppData.RoundFloat(first.thisCircle_[1] - first.thisCircle_[2]) + vy, main.AppData.RoundFloat(first.thisCircle_[2] * 2), main.AppData.RoundFloat(first.thisCircle_[2] * 2), 0, 360);
					}
					for (int i = 0; i < first.route_.Size(); i++) {
						Human.RaceRouteNode n = (Human.RaceRouteNode)first.route_.ElementAt(i);
						// Only route nodes passing Check(1) are marked.
						if (n.Check(1)) {
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 255));
							g.FillArc((int)n.pos_[0] - 2 + vx, (int)n.pos_[1] - 2 + vy, 5, 5, 0, 360);
						}
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 60, 255));
					g.FillRect((int)first.x_ + vx - 2, (int)first.y_ + vy - 2, 5, 5);
					g.SetColor(Graphics.GetColorOfRGB(30, 128, 255));
					g.FillRect((int)first.x_ + vx - 1, (int)first.y_ + vy - 1, 3, 3);
					g.SetColor(Graphics.GetColorOfRGB(128, 255, 255));	//Blue
					g.FillRect((int)first.x_ + vx, (int)first.y_ + vy, 1, 1);
					g.SetColor(255, 255, 0);
					g.FillRect((int)first.centerLinePosition_[0] - 2 + vx, (int)first.centerLinePosition_[1] - 2 + vy, 5, 5);
					first = players_[focusIndex_];
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
					CheckPoint cp2 = apdat_.mapRace_.checkPoints_[first.checkPoint_];
					g.FillRect((int)cp2.targetPos_.GetX() + vx - 2, (int)cp2.targetPos_.GetZ() + vy - 2, 5, 5);
					g.DrawLine((int)cp2.targetPos_.GetX() + vx - 2, (int)cp2.targetPos_.GetZ() + vy - 2, (int)(cp2.targetPos_.GetX() + cp2.targetVec_.GetX() * 20) + vx, (int)(cp2.targetPos_.GetZ() + cp2.targetVec_.GetZ() * 20) + vy);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawStringBold("line=" + (int)first.movingLine_, 5, 40, Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawStringBold("pos=" + (int)first.attentionPosition_, 60, 40, Graphics.GetColorOfRGB(0, 0, 0));
				}
			}
			for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
				Human h = (Human)apdat_.allHumans_.ElementAt(i);
				string name = null;
				// A label is taken from the team name when the team's type is 1, or from the
				// driver name for rank-0 humans in entry type 6. Otherwise the human gets no
				// label.
				if (h.team_ != -1 && apdat_.teamData_[h.team_].type_ == 1) {
					name = apdat_.teamData_[h.team_].name_;
				} else if (entry_.type_ == 6 && h.dataRank_ == 0) {
					name = h.GetDriver().name_;
				}
				if (name == null) continue;
				// The label anchor is placed 31 units above the human's height and converted to
				// the screen.
				float[] scrLoc = GetScreenLocation(h.x_, h.y_ - h.GetH() - 31);
				float scrX = scrLoc[0], scrY = scrLoc[1];
				int font = 6;
				g.PushFont(font);
				int w1 = g.StringWidth(name) + 2;
				int[] metr = apdat_.resRace_.seb[70].GetSprite(0, 0);
				float dx =scrX + 10 - w1 / 2;
				float dRem = w1;
				// The label background is drawn in chunks of at most metr[4] source width, each
				// shown at half width. dRem drops by exactly what dx advances, so the chunks cover
				// w1 screen pixels in total. For example, with w1 30 and metr[4] 20, the steps
				// advance 10, 10, 5, 2.5, … until under 0.1 remains.
				while (dRem > 0.1f) {
					float drawW = main.AppData.ClampMax(dRem, metr[4]);
					g.DrawScaledImage(apdat_.resRace_.img[metr[1]], dx + metr[6], scrY + metr[7], drawW / 2, metr[5] / 2, metr[2], metr[3], (int)drawW, metr[5]);
					dRem -= drawW / 2;
					dx += drawW / 2;
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
				apdat_.resRace_.DrawSeb(g, scrX, scrY, 70, 1);
				g.PopMatrix();
				g.SetColor(255, 255, 255);
				main.Util.DrawStringShadow(g, name, scrX + 10, scrY, Graphics.GetColorOfRGB(30, 30, 30), 66);
				g.PopFont();
			}
			if (state_ == 1 || state_ == 2 || state_ == 3) {
				game.Human human1 = players_[focusIndex_];
				int x1 = 2, y1 = 2;
				// The attention icon hops up to 3 pixels over the hop frames. The icon frame is
				// half of attentionUpFrame_, reset to 0 if it passes the sprite's frame count.
				float yOff = y1 - main.Util.Easing2(0f, 3f, 6f, (float)attentionHopFrame_, 80f);
				int itemOffset = main.Util.Easing2(0, 160, 6, attentionHopFrame_ % 6, 0);
				int attentionUpForm = attentionUpFrame_ / 2;
				if (attentionUpForm >= apdat_.resCom_.seb[161].GetMaxFrame())
					attentionUpForm = 0;
				apdat_.resCom_.DrawSeb(g, x1, yOff, 161, attentionUpForm);
				apdat_.DrawNumImage(g, 171, human1.attention_, x1 + 18, yOff + 3, 0, 0);
			}
			// Batched sprites are flushed before the control panel is drawn, and the panel's draw
			// time in milliseconds is kept in controlPanelTime_.
			g.FlushGLRender(false);
			if (state_ != 0 && state_ != 3 && state_ != 4) {
				long st = JSystem.CurrentTimeMillis();
				DrawControlPanel(g);
				controlPanelTime_ = JSystem.CurrentTimeMillis() - st;
			}
			g.EndGLRender(false);
			DrawWindow(g);
			// In restart mode 3 the banner frame follows restartFrame_: 0 below 10, 1 up to 13, 2
			// up to 17, then 3. Other non-zero modes keep frame 0. Sprite 71 toggles every 10
			// loops.
			if (restartMode_ != 0) {
				int cy = view_.GetGameHeight() / 2;
				int mode = 0;
				if (restartMode_ == 3) {
					if (restartFrame_ < 10) mode = 0;
					else if (restartFrame_ < 14) mode = 1;
					else if (restartFrame_ < 18) mode = 2;
					else mode = 3;
				}
				apdat_.resRace_.DrawSeb(g, restartX_, cy, 72, mode);
				apdat_.resRace_.DrawSeb(g, restartX_, cy, 71, loopCounter_ / 10 % 2);
			}
			if (restartMode_ == 3) {
				// From restartFrame_ 35 the screen fades to black over 5 frames. The render mode
				// is reset afterwards so later drawing is not blended.
				int alp = Graph.Easing(0, 255, 5, restartFrame_ - 35, 0);
				g.SetRenderMode(1, alp, 255 - alp);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
		}
	}
}
