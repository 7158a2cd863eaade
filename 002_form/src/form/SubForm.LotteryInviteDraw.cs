/*
 * Renders two sub-form screens each frame: the lottery machine scene and the friend-invite bonus
 * window. TYPE_LOTTERY_Draw only reads state that the matching Update method advances. That state
 * is mode_, frame_, the per-box LotObject modes and frames, the rope and scissor lists in lotMan_,
 * and the effect arrays. It paints the scene back to front inside one clip: background, ropes and
 * scissors, machine, boxes and effects. It then adds mode-specific UI and touch regions outside
 * the clip, and finishes with fade overlays. TYPE_FRIEND_INVITE_Draw lays out the invite table
 * from save_ counters and registers the touch ids that TYPE_FRIEND_INVITE_Update reacts to.
 */
using System.IO;
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;
using bririlin;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.graph;
using main;
using data;
using game;
using game.ui;
using surface;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		#region lotery
		/// <summary>
		/// Draws the lottery scene for the current mode_. Mode 0 is the fade-in, 1 is category
		/// choice, 2 is the lottery list, 3 and 4 show scissors and the start button, 5 runs the
		/// box drop and open, 6 shows results, and 7 closes back to mode 2.
		/// </summary>
		void TYPE_LOTTERY_Draw(Graphics g) {
			LotData lot = lot_;
			// During the first 10 frames of mode 0 only the underlying dialog and a black
			// rectangle are drawn; alpha eases 0→255, so the previous screen fades to black before
			// the scene appears.
			if (mode_ == 0 && frame_ < 10) {
				if (dialog_ != null) {
					dialog_.forceDraw_ = true;
					dialog_.Draw(g);
					dialog_.forceDraw_ = false;
				}
				g.SetColor(0, 0, 0, Graph.Easing(0, 255, 10, frame_));
				g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
				return;
			}
			// A mode_ equal to TYPE_DESIGNER_SELECT past frame 10 is a plain black-to-clear fade
			// over 5 frames; nothing else is drawn.
			if (mode_ == TYPE_DESIGNER_SELECT && frame_ >= 10) {
				g.SetColor(0, 0, 0, Graph.Easing(255, 0, 5, frame_ - 10));
				g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
				return;
			}
			bool active = Active();
			// Mode 0 past frame 10 shows the scene under a fading overlay but must not accept
			// touches, so touch registration is disabled and active is forced false.
			if (mode_ == 0) {
				view_.SetTouchRegistEnable(false);
				active = false;
			}
			const int S_BACKGROUND = 0;
			const int I_ROPE = 13;
			const int S_SCISSOR = 9;
			const int I_SCISSOR = 2;
			const int I_GACHAPON_MAIN = 1;
			const int S_GACHA_ROPE = 15;
			const int S_SHINE = 19;
			const int S_SELECT = 11;
			const int I_START = 18;
			const int S_SCENE = 2;
			const int I_COMPLETE = 3;

			Seb seb = apdat_.resLottery_.seb[S_BACKGROUND];
			int sx = 0, sy = 0;
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight() - sy;
			// ty is the top edge of the machine sprite, placed so that its bounding-rect height
			// (index 3) ends exactly at the screen bottom; every later y coordinate in the scene
			// is derived from it.
			int ty = view_.GetGameHeight() - seb.GetBoundingRect(I_GACHAPON_MAIN)[3];
			g.PushClip(sx, sy, w, h);

			///背景
			{
				int y = ty;
				apdat_.resLottery_.DrawSeb(g, 0, y, S_BACKGROUND, I_GACHAPON_MAIN);

				int[] p = seb.GetSprite(S_BACKGROUND, 0);
				// The background strip is stretched to fill from 0 to y+3 and takes the bottom
				// rows of the source. For example, with source height p[5]=100 and y+3=60, height
				// is 60 and the source starts 40 rows down.
				int height = AppData.ClampMax(y + 3, p[5]);
				g.DrawScaledImage(apdat_.resLottery_.img[p[1]], 0, 0, view_.GetGameWidth(), y + 3, p[2], p[3] + (p[5] - height), p[4], height);
			}
			// ひっぱる部分
			int sumw = (int)lotMan_.lotRopes_[lotMan_.lotRopes_.Count - 1].x_ + 1;
			// sumw is the span of all ropes, taken from the last rope's x (the ropes are assumed
			// ordered by x). ix shifts them so the group is centred horizontally in the clip
			// width.
			int ix = sx + w / 2 - sumw / 2;
			int iy = ty + 6;
			///背面のひもの描画
			for (int i = 0; i < lotMan_.lotRopes_.Count; i++) {
				LotObject r = lotMan_.lotRopes_[i];
				int ax = ix + (int)r.x_;
				apdat_.resLottery_.DrawSeb(g, ax, iy, S_GACHA_ROPE);
			}
			// Front ropes sit 3 px above the back-rope layer drawn in the loop just before.
			iy -= 3;
			// ひもの描画
			if (mode_ >= 3) {
				for (int i = 0; i < lotMan_.lotRopes_.Count; i++) {
					LotObject r = lotMan_.lotRopes_[i];
					int ax = ix + (int)r.x_;
					// In mode 3 each rope fades in additively over 5 frames; the render mode is
					// reset at the end of the same iteration.
					if (mode_ == 3) {
						int alpha = Graph.Easing(0, 255, 5, frame_);
						g.SetRenderMode(Graphics.OP_ADD, alpha, 255 - alpha);
					}
					// A rope counts as cut once its own frame_ passes 5. From then on the base
					// sprite switches to the next index and the upper piece eases away.
					int f2 = r.frame_ - 5;
					bool premium = r.premium_ == 1;
					int kind = I_ROPE;
					// Sprite indices come in groups of three per premium_ value: base, cut, and
					// upper piece. premium_ 0 uses 0–2 and premium_ 1 uses 3–5.
					int countKind = r.premium_ * 3;

					apdat_.resLottery_.DrawSeb(g, ax, iy, kind, countKind + (f2 <= 0 ? 0 : 1));
					if (premium) {
						g.PushRenderMode(Graphics.OP_ADD, 128, 255);
						apdat_.resLottery_.DrawSeb(g, ax, iy, kind, countKind + (f2 <= 0 ? 0 : 1));
						g.PopRenderMode();
					}
					int y = iy - 16;
					int old_y = y;
					if (f2 > 0) {
						// Once cut, the upper piece starts 16 px above iy and eases 5 px further
						// up over 3 frames of f2.
						y = Graph.Easing(y, y - old_y - 5, 3, f2, -80);
					}
					int[] p = apdat_.resLottery_.seb[kind].GetSprite(countKind + 2, 0);
					int ay = y - old_y;
					int dy = AppData.ClampMax(old_y, p[5]);
					// The upper piece's image is stretched to height old_y, so it reaches from ay
					// to the top of the clip; dy caps the source rows at the sprite height p[5].
					g.DrawScaledImage(apdat_.resLottery_.img[p[1]], ax + p[6], ay, p[4], old_y, p[2], p[3], p[4], dy);
					if (premium) {
						g.PushRenderMode(Graphics.OP_ADD, 128, 255);
						g.DrawScaledImage(apdat_.resLottery_.img[p[1]], ax + p[6], ay, p[4], old_y, p[2], p[3], p[4], dy);
						g.PopRenderMode();
					}
					//内側のひもの描画
					int ry = old_y;
					// An uncut rope's inner part is 16 px lower; that y is passed to the shine
					// effect for ropes marked shine_.
					if (f2 <= 0) {
						ry += 16;
					}
					if (r.shine_) {
						AddShineRopeEffect(ax, ay, ry);
					}
					if (mode_ == 3) {
						g.SetRenderMode();
					}

					//ハサミの描画
					if (mode_ >= 3 && Util.Search(lotMan_.scissors_, i, 0, -1) != -1) {
						// Scissors are drawn only on ropes whose index appears in
						// lotMan_.scissors_, which TYPE_LOTTERY_Update rerolls every frame of mode
						// 4.
						int scissorDrawX = ax + 1;
						int scissorDrawY = iy - 16 - 3;

						float scissorX = 0.67f;
						int scissorFrame = 1;
						const int SCISSOR_INWARD_TIME = 5;
						// Sprite I_SCISSOR+1 is used until scissorFrame_ reaches 5, then
						// I_SCISSOR. scissorFrame_ only advances in mode 5.
						if (lotMan_.scissorFrame_ >= SCISSOR_INWARD_TIME) {
							scissorFrame = 0;
						}
						int scissorAlpha = 255;
						// Scissors fade out in mode 5 starting when scissorFrame_ reaches 20 and
						// are hidden in later modes; a zero alpha skips the draw entirely.
						if (mode_ > 5) {
							scissorAlpha = 0;
						}
						else if (mode_ == 5) {
							scissorAlpha = Graph.Easing(255, 0, 5, lotMan_.scissorFrame_ - 20);
						}
						if (scissorAlpha > 0) {
							if (scissorAlpha != 255) {
								g.SetRenderMode(Graphics.OP_ADD, scissorAlpha, 255 - scissorAlpha);
							}

							if (mode_ == 3) {
								scissorX = Graph.Easing(2f, scissorX, 8f, frame_, 5 * 16);
							}
							// Scissors are drawn at 0.67 scale. In mode 3 both scale and position
							// ease in from 2× at (120, just below the screen) onto the rope over 8
							// frames, with an additive white flash that fades out.
							g.PushMatrix(Matrix.Scale(scissorX, scissorX, 0f, 0f));
							if (mode_ == 3) {
								scissorDrawX = Graph.Easing(120, scissorDrawX, 8, frame_, 5 * 16);
								scissorDrawY = Graph.Easing(view_.GetGameHeight() + 5, scissorDrawY, 8, frame_, 5 * 16);
								g.PushBlendMode(Graphics.OP_ADD, 255, 255, 255, Graph.Easing(255, 0, 8, frame_, 5 * 16));
							}
							apdat_.resLottery_.DrawSeb(g, scissorDrawX, scissorDrawY, S_SCISSOR, I_SCISSOR + scissorFrame);
							g.PopMatrix();
							if (mode_ == 3) {
								g.PopBlendMode();
							}
							if (scissorAlpha != 255) {
								g.SetRenderMode();
							}
						}
					}
				}
			}

			//頭部分の描画
			apdat_.DrawResident(g, 12, iy + 5, 2, (loopCounter_ % apdat_.resResident_.seb[2].GetMaxFrame()), apdat_.characters_[9]);

			///ガチャポン、球体背景の描画
			{
				// The machine foreground is stretched over the whole screen and drawn after the
				// ropes and head, so it covers their lower parts.
				int[] p = seb.GetSprite(S_SCENE, 0);
				int height = AppData.ClampMax(view_.GetGameHeight(), p[5]);
				g.DrawScaledImage(apdat_.resLottery_.img[p[1]], 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), p[2], p[3], p[4], height);
			}


			int objScreenY = ty + TYPE_TRAINING;

			// Each effect is an int[]: [0] kind, [1] age, [2] x, [3] y, [4] lift subtracted from
			// y, [5..7] velocities ×100. Kind 1 is drawn here behind the boxes, and kinds 0 and 2
			// are drawn after them.
			if (lotMan_.effects_ != null) {
				for (int i = 0; i < lotMan_.effects_.Size(); i++) {
					int[] e = (int[])lotMan_.effects_.ElementAt(i);
					if (e[0] == 1) {
						int f = e[1];
						int x = e[2];
						int y = e[3] - e[4];
						float fx = Util.Easing2(0f, 1f, 8f, f, 40f);
						int alpha = Util.Easing2(0, 255, 8, f, TYPE_TRAINING);
						g.PushMatrix(Matrix.Scale(fx, fx, 0, 0));
						g.SetRenderMode(Graphics.OP_ADD, alpha, 255);
						apdat_.resLottery_.DrawSeb(g, x, y, 6, 0);
						g.SetRenderMode();
						g.PopMatrix();
					}
				}
			}
			///商品、選択肢、抽選結果表示


			if (lotMan_.boxes_ != null) {
				int dx = 0, dy = 0;
				int fFrame = -1;
				for (int i = 0; i < lotMan_.boxes_.Size(); i++) {
					LotObject r = (LotObject)lotMan_.boxes_.ElementAt(i);
					// Box mode 0 means it has not started dropping yet, so nothing is drawn for
					// it.
					if (r.mode_ == 0) {
						continue;
					}

					float x = r.x_;
					float kH = r.h_;


					//フラッシュの描画
					int alpha = Graph.Easing(200, 0, 150, (int)kH, 0);
					float y = objScreenY + 20 + r.y_;
					g.SetRenderMode(Graphics.OP_ADD, alpha, 255 - alpha);
					apdat_.resLottery_.DrawSeb(g, x, y, S_SELECT);
					g.SetRenderMode();

					//表示物
					int itemMType = 0; //表示に使うmenber型
					int itemMTime = 50; //期間
					// itemMType is the lid lift in pixels. It eases 0→50 while opening (box mode 2
					// after frame 10, mode 5 after frame 20). In mode 3 or later it becomes
					// int.MaxValue, which marks "fully open": the lid and clip are skipped below.
					if (r.mode_ == 2 && r.frame_ > 10) {
						itemMType = Graph.Easing(0, itemMTime, 8, r.frame_ - 10, 5 * 16);
					}
					else if (r.mode_ == 5) {
						itemMType = Graph.Easing(0, itemMTime, 25, r.frame_ - 20);
					}
					else if (r.mode_ >= 3) {
						itemMType = int.MaxValue;
					}

					// The box sprite pair is chosen by premium_ (0 or 2). Index 4 is used when the
					// prize is listed in any limited lottery's contents, counting kits only for
					// banner type 0 and items only for banner type 3.
					int detailSeb = (int)r.premium_ * 2;
					if (r.data_.type_ == 9) {
						bool isSv = false;
						for (int t = 0; t < apdat_.limitedLotData_.Length; t++) {
							var limited = apdat_.limitedLotData_[t];
							if (limited == null) {
								continue;
							}
							for (int j = 0; j < limited.contents_.Length; j++) {
								if (limited.banner_[0].type_ == 0 && limited.contents_[j][0] == r.data_.Get<CarKit>().GetData().id_) {
									isSv = true;
									break;
								}
							}
						}
						if (isSv) {
							detailSeb = 4;
						}
					}
					else if (r.data_.type_ == 4) {
						bool isSv = false;
						for (int t = 0; t < apdat_.limitedLotData_.Length; t++) {
							var limited = apdat_.limitedLotData_[t];
							if (limited == null) {
								continue;
							}
							for (int j = 0; j < limited.contents_.Length; j++) {
								if (limited.banner_[0].type_ == 3 && limited.contents_[j][0] == r.data_.Get<ItemData>().id_) {
									isSv = true;
									break;
								}
							}
						}
						if (isSv) {
							detailSeb = 4;
						}
					}
					// Draws the box body raised by its drop height; the lid is drawn separately at
					// detailSeb+1.
					apdat_.resLottery_.DrawSeb(g, x, y - kH, r.seb_, detailSeb);

					//フラッシュの表示

					float fx = 0, fy = 0;
					int flashFrame = -1;
					// The prize is shown from box mode 2 once frame_ passes 10. Mode 3 uses a
					// fixed f of 100 so an already opened box still shows its prize.
					if (r.mode_ >= 2) {
						int f = r.frame_ - 10;
						if (r.mode_ == 3) {
							f = 100;//久々表示時
						}
						if (f > 0) {
							float px = x + 8, py = y - kH + 3;
							int header = 8;
							if (itemMType != int.MaxValue) {
								int[] np = apdat_.resLottery_.seb[r.seb_].GetSprite(detailSeb + 1, 0);
								apdat_.resLottery_.DrawSeb(g, x, y - kH - itemMType, r.seb_, detailSeb + 1);

								// While the lid is still moving, the prize is clipped to start at
								// the lid's lower edge (np[7]+np[5] below the lid top). This makes
								// it look as if it rises out of the box.
								g.PushClip(0, y - kH - itemMType + np[7] + np[5] - 2, view_.GetGameWidth(), view_.GetGameHeight());
							}

							int bwOff = 0, bhOff = 0;
							if (r.data_.type_ == 4) {
								bwOff = 14;
								apdat_.DrawIcon(g, px - bwOff, py - header - bwOff, r.data_.Get<ItemData>(), false, true);
							}
							else if (r.data_.type_ == 1) {
								bwOff = 16; bhOff = 3; header += bhOff;
								Parts parts = r.data_.Get<Parts>();
								if (parts.GetData().shadowClip_) {
									g.SetFigureClipBegin(true);
									apdat_.resLottery_.DrawSeb(g, x, y - kH, r.seb_, detailSeb);
									g.SetFigureClipEnd();
									apdat_.DrawParts(g, px - bwOff / 2, py - header, parts, 100, apdat_.GetDrawParts(false, true, false, true, true), true, false);
									g.ClearFigureClip();
									apdat_.DrawParts(g, px - bwOff / 2, py - header, parts, 100, apdat_.GetDrawParts(false, false, true, true, true), true, false);
								}
								else {
									apdat_.DrawParts(g, px - bwOff / 2, py - header, parts, 100, apdat_.GetDrawParts(false, true, true, true, true), true, false);
								}
							}
							else if (r.data_.type_ == 9) {
								apdat_.DrawKit(g, (int)px - 10, (int)py - 9, r.data_.Get<CarKit>(), 1, false, false);
							}

							if (itemMType != int.MaxValue) {
								g.PopClip();
							}
							// A mode-5 box past frame 20 records its prize position and age for
							// the burst drawn after the loop. Type 9 prizes skip the 3 px shift.
							if (r.mode_ == 5 && r.frame_ > 20) {
								fFrame = r.frame_ - 20;
								dx = (int)px - 10;
								dy = (int)py - 9;
								if (r.data_.type_ != 9) {
									dx += 3;
								}
								if (r.frame_ == 21) {
									apdat_.PlaySe(14);
								}
								if (r.frame_ == 65) {
									apdat_.PlaySe(31);
								}
							}
							// A short flash (common sprite 83) plays once f reaches 12 in mode 2,
							// for as many frames as that sprite has. The offsets re-centre it per
							// prize type.
							if (f > 0 && r.mode_ == 2) {
								if (f >= 12) {
									int ef = f - 12;
									if (ef < apdat_.resCom_.seb[83].GetMaxFrame()) {
										fx = px;
										fy = py - header;
										flashFrame = ef;
										if (r.data_.type_ == 4) {
											fx -= 6;
											fy -= 6;
										}
										else if (r.data_.type_ == 1) {
											fx -= 8;
											fy -= 12;
										}
										else if (r.data_.type_ == 9) {
											fx -= 13;
											fy -= 15;
										}
									}
								}
							}

						}
					}

					// The lid is drawn again after the prize so that it overlaps the clipped
					// prize.
					if (itemMType != int.MaxValue) {
						apdat_.resLottery_.DrawSeb(g, x, y - kH - itemMType, r.seb_, detailSeb + 1);
					}
					if (flashFrame != -1) {
						apdat_.resCom_.DrawSeb(g, fx, fy, 83, flashFrame);
					}
				}
				//表示物演出パターンの後面演出
				if (fFrame != -1) {
					// The burst behind a long-open prize rotates 4° per frame. It grows over the
					// first 36 frames and shrinks afterwards. Only the last mode-5 box in the list
					// sets dx, dy and fFrame.
					float aRot = fFrame * 4;
					float aSca = 0;
					float mSca = 2f;
					int aAlp = 0;
					if (fFrame < 36) {
						aSca = Graph.Easing(0f, mSca, 16f, fFrame, 5 * 16);
						aAlp = Graph.Easing(0, 255, 8, fFrame, 5 * 16);
					}
					else {
						aSca = Graph.Easing(mSca, 0f, 8f, fFrame - 36, -80);
						aAlp = Graph.Easing(255, 0, 8, fFrame - 36, -80);
					}
					float bSca = 0;
					float mbSca = 3.2f;
					int bAlp = 0;
					if (fFrame < 36) {
						bSca = Graph.Easing(0f, mbSca, 30f, fFrame, 5 * 16);
						bAlp = Graph.Easing(0, 255, 8, fFrame, 5 * 16);
					}
					else {
						bSca = Graph.Easing(mbSca, 0f, 8f, fFrame - 36, -80);
						bAlp = Graph.Easing(255, 0, 8, fFrame - 36, -80);
					}

					Matrix mat = Matrix.Scale(aSca, aSca, 0f, 0f);
					mat.PreRotate(aRot, 0f, 0f);
					g.PushMatrix(mat);
					g.SetRenderMode(Graphics.OP_ADD, bAlp, 255);
					apdat_.resLottery_.DrawSeb(g, dx, dy, I_COMPLETE, 0);
					g.SetRenderMode();
					g.PopMatrix();

					g.PushMatrix(Matrix.Scale(bSca, bSca, 0f, 0f));
					g.SetRenderMode(Graphics.OP_ADD, bAlp, 255);
					apdat_.resLottery_.DrawSeb(g, dx, dy, I_COMPLETE, 1);
					g.SetRenderMode();
					g.PopMatrix();
				}

			}

			// ガチャポンの球体の前面演出
			if (lotMan_.effects_ != null) {
				// Kind 0 effects are landing dust played at half speed from common sprite 108 and
				// disappear once past its last frame. Kind 2 shrinks from scale 1 over its life.
				for (int i = 0; i < lotMan_.effects_.Size(); i++) {
					int[] e = (int[])lotMan_.effects_.ElementAt(i);
					if (e[0] == 0) {
						int f = e[1] / 2;
						if (f < apdat_.resCom_.seb[108].GetMaxFrame()) {
							int xOff = -8;
							int yOff = objScreenY + 22;
							int dx = xOff + e[2];
							int dy = yOff + e[3] - e[4];
							apdat_.resCom_.DrawSeb(g, dx, dy, 108, f);
						}
					}
					else if (e[0] == 2) {
						int f = e[1];
						int x = e[2];
						int y = e[3] - e[4];
						float fx = Graph.Easing(1f, 0f, 5f, f, -40f);
						int alpha = Util.Easing2(255, 0, 5, f, -40);
						g.PushMatrix(Matrix.Scale(fx, fx, 0, 0));
						apdat_.resLottery_.DrawSeb(g, x, y, 5, 0);
						g.PopMatrix();
					}
				}
			}
			g.PopClip();
			// Overlays and touch regions are drawn only while thState_ is 0, which is the same
			// condition TYPE_LOTTERY_Update requires before handling input.
			if (thState_ == 0) {
				switch (mode_) {
					case 1:
					case 2:
					//table表示
						if (active) {
							apdat_.DrawTopBar(g, Active(), -1, 1);
							// The flier is drawn for the selected limited lottery, and frame2_
							// advances once per draw as its animation counter.
							int mh = view_.GetGameHeight() / 2 - 60;
							if (lotMan_.limitedLottery_ != null) {
								DrawFlier(g, view_.GetGameHeight() - 85, lotMan_.limitedLottery_, frame2_++, lotMan_.limitedLotteries_);

								if (lotMan_.limitedLottery_.Get<LimitedLotteryData>().banner_[0].type_ == 0) {
									g.PushFont(8);
									g.SetColor(255, 255, 255);
									g.DrawStringBold(LT("※複数当てると進化できるよ"), 160, view_.GetGameHeight() - 85,
										Graphics.GetColorOfRGB(60, 100, 200), 66);
									g.PopFont();

								}
							}

							// In mode 2 the lottery list slides up 20 px and fades in over the
							// first 5 frames.
							if (mode_ == 2) {
								int sih = swipeBox_.ItemHeight + 25;
								int siy = mh + 49;
								siy -= Graph.Easing(20, 0, 5, frame_, 5 * 16);
								int al = Graph.Easing(0, 255, 5, frame_);
								g.PushRenderMode(Graphics.OP_ADD, al, 255 - al);
								swipeBox_.Draw(g, 0, siy, view_.GetGameWidth(), sih, LotterySelectRender);
								g.PopRenderMode();
							}

							// Categories are spaced 80 px apart and centred on x 120. For example,
							// 3 categories are placed at 40, 120 and 200. In mode 2, categories
							// other than the chosen one are drawn unselected.
							for (int i = 0; i < lotMan_.categories_.Length; i++) {
								bool unselect = mode_ == 2 ? lotMan_.category_ != lotMan_.categories_[i].category_ : false;
								int a = 0;
								// ガチャポン
								int[] r = lotMan_.DrawCategory(g, 120 - (lotMan_.categories_.Length - 1) * 80 / 2
									+ i * 80, mh, lotMan_.categories_[i], a, unselect, view_.CheckTouch(TYPE_EVOLUTION_GROUP, i), mode_ == 1);
								// Each category's rectangle from DrawCategory becomes a touch
								// region tagged with its index i.
								GameView.AddTouch(g, TYPE_EVOLUTION_GROUP, r[0], r[1], r[2], r[3], i);
							}
							lotMan_.scroll_++;

							g.PopOrigin();
						}
						break;
					case 5:
					case 6:
					case 7:
					//アイテム入手演出
						if (mode_ == 5) {
							if (lotMan_.boxes_ != null) {
								for (int i = 0; i < lotMan_.boxes_.Size(); i++) {
									LotObject r = (LotObject)lotMan_.boxes_.ElementAt(i);
									int etf = -1;
									int hf = 25;
									// For mode 5 the item-get popup belongs to the first box whose
									// timer passed its threshold. A mode-2 box uses frame 20 and a
									// 25-frame hold; a mode-5 box uses frame 65 and a 45-frame
									// hold. Only that one popup is drawn.
									if (r.mode_ == 2) {
										etf = r.frame_ - 20;
									}
									if (r.mode_ == 5) {
										etf = r.frame_ - 65;
										hf += 20;
									}
									// The popup fades in over its first 10 frames and fades out
									// after hf frames; a box whose alpha reaches 0 is skipped so
									// the next box can show.
									if (etf >= 0) {
										int alpha = 255;
										if (etf < 10) {
											alpha = Graph.Easing(0, 255, 3, etf);
										}
										else {
											alpha = Graph.Easing(255, 0, 3, etf - hf);
										}
										if (alpha == 0) {
											continue;
										}

										int boxY = ty - 40 + 14 + 86;
										g.SetRenderMode(Graphics.OP_ADD, alpha, 255 - alpha);
										// The popup x is the box's offset from screen centre
										// compressed to one third and added to 120.
										DrawGetItemBox(g, 120 + (int)(r.x_ - view_.GetGameWidth() / 2) / 3, boxY + (int)r.y_, r, true, 2);
										g.SetRenderMode();
										break;
									}
								}
							}
							GameView.AddTouch(5);
						}
						else if (mode_ == 6) {
							DrawGetItemWindow(g, sx, sy, w, h, frame_, lotMan_.boxes_, true);
						}
						else {
							// Mode 7 plays the result window backwards from frame 5 to 0 and stops
							// drawing it after that.
							int ff = 5 - frame_;
							if (0 <= ff) {
								DrawGetItemWindow(g, sx, sy, w, h, ff, lotMan_.boxes_, true);
							}
						}
						break;

				}
				if (mode_ == 3 || mode_ == 4) {
					bool st = view_.CheckTouch(TYPE_ENTRY_RACE);
					int starBtnImageY = 120;
					int starBtnY = view_.GetGameHeight();

					if (mode_ == 3) {
						// The start button slides up 80 px into place, starting 3 frames into mode
						// 3.
						starBtnY = Graph.Easing(starBtnY + 80, starBtnY, 5, frame_ - 3, 5 * 16);
					}
					apdat_.resLottery_.DrawSeb(g, 120, starBtnY, I_START, st ? 1 : 0);
					//光表示
					if (mode_ == 4 && !st) {
						// In mode 4 an untouched button shows a shine that bobs 2 px every 4 loop
						// frames.
						int al = Graph.Easing(0, 255, 2, frame_);
						g.SetRenderMode(Graphics.OP_ADD, al, 255 - al);
						apdat_.resLottery_.DrawSeb(g, starBtnImageY, starBtnY - 75 + loopCounter_ / 4 % 2 * 2, S_SHINE);
						g.SetRenderMode();
					}

					// The start button becomes touchable only in mode 4, which is the mode in
					// which the update method starts the draw.
					if (mode_ == 4) {
						GameView.AddTouch(g, TYPE_ENTRY_RACE, starBtnImageY - 40, starBtnY - 50 - 20, 80, 40, 0,
						TouchOption.Create().Margin(0, 0, 0, 0).Arg(new int[] { starBtnImageY, starBtnY }));
					}
				}
			}

			{
				// Final fades are drawn last so they cover everything, including UI: mode 0 clears
				// from black after frame 10, and the TYPE_DESIGNER_SELECT mode darkens to black
				// within its first 10 frames.
				int alpha = 255;
				switch (mode_) {
					case 0:
						if (frame_ >= 10) {
							alpha = Graph.Easing(255, 0, 5, frame_ - 10);
							g.SetColor(0, 0, 0, alpha);
							g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
						}
						break;

					case TYPE_DESIGNER_SELECT:
						if (frame_ < 10) {
							alpha = Graph.Easing(0, 255, 5, frame_);
							g.SetColor(0, 0, 0, alpha);
							g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
						}
						break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Draws the invite bonus window. top holds the window's layout edges, and rows below are
		/// laid out from top[6], top[7], top[8] and top[9].
		/// </summary>
		void TYPE_FRIEND_INVITE_Draw(Graphics g) {
			int[] top = DrawWindow(g, 218, 186, LT("紹介ﾎﾞｰﾅｽｷｬﾝﾍﾟｰﾝ"), 8, 24, 21, 4);
			int indentX = top[9] + 10;
			int y = GetBoxHeaderY(top[6]);

			int dx = top[9] + 15;
			int dy = y + 16;
			// The character tap uses touch id 20·65536 and key 33554432. TYPE_FRIEND_INVITE_Update
			// treats a pulse of that key as a tap on the character.
			const int touchId = 20 * 65536 + 0;
			bool tap = view_.CheckTouch(3, touchId);
			// While touched, the character is brightened by additive white blending.
			if (tap) {
				g.PushBlendMode(Graphics.OP_ADD, 255, 255, 255, 128);
			}
			apdat_.DrawResident(g, dx, dy, 1, 1, chara_);
			if (tap) {
				g.PopBlendMode();
			}
			GameView.AddTouch(g, 3, dx - 10, dy - 20, 20, 20, touchId,
				TouchOption.Create().Keys(33554432).Margin(15, 15, 15, 15));

			g.SetColor(60, 100, 200);
			g.DrawString(LT("起動された人数"), top[7] - 50, y + 2, 4);
			g.SetColor(30, 30, 30);
			g.DrawString(LT("<0>人", apdat_.save_.ints[55]), top[7] - 10, y + 2, 4);
			if (!tap) {
				// When the character is not touched, a hint balloon at 0.67 scale bobs 1 px every
				// 10 loop frames above it.
				int tx = dx, ty = dy - 16 - loopCounter_ / 10 % 2;
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
				g.BeginLocalCoordination(ref tx, ref ty);
				string fs = LT("私をタッチ");
				int sw = g.StringWidth(fs);
				apdat_.DrawFukidashiWindow(g, tx, ty, sw - 2, true);
				tx -= sw / 2;
				ty -= 15;
				g.SetColor(0xd0, 0xd6, 0xc0);
				g.DrawString(fs, tx, ty + 1);
				g.SetColor(55, 75, 255);
				g.DrawString(fs, tx, ty);
				g.EndLocalCoordination();
				g.PopMatrix();
			}

			// One row is drawn for the first invite issue plus one row per invite up to
			// GetFriendInviteMax.
			int row = 1 + apdat_.GetFriendInviteMax();
			int linex = top[7] - 49;
			y = top[6] + 5;
			for (int i = 0; i < row; i++) {
				string n;
				bool perfect = false;
				// Row 0 is marked done when save_.ints[58] is 1, which the update sets after the
				// first-issue dialog. Row i is done when i-1 < save_.ints[57]; for example, with
				// ints[57]=2 rows 1 and 2 are marked.
				if (i == 0) {
					n = LT("初の紹介ｱﾄﾞﾚｽ発行で…");
					perfect = apdat_.save_.ints[58] == 1;
				}
				else {
					n = LT("", i);

					perfect = i - 1 < apdat_.save_.ints[57];
				}
				g.SetColor(30, 30, 30);
				g.DrawString(n, indentX, y);
				// Done rows show a half-scale stamp; pending rows show the bonus icon and
				// GetFriendInviteBonus amount.
				if (perfect) {
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					apdat_.resGame_.DrawSeb(g, linex + (top[7] - linex) / 2 - 6, y - 1, 81);
					g.PopMatrix();
				}
				else {
					int b = apdat_.GetFriendInviteBonus();
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					apdat_.resCom_.DrawSeb(g, top[7] - 10 - 32, y, 91, 1);
					g.PopMatrix();
					apdat_.DrawNumImage(g, 92, b, top[7] - 10, y, 0, 4);
				}
				y += 16;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(top[9] + 2, y - 1, top[7] - 2, y - 1, 1);
				// The vertical column divider is drawn once, after the last row, so it spans every
				// row.
				if (i == row - 1) {
					g.DrawLine(linex, top[6] + 2, linex, y - 1, 1);
				}
			}
			//警告
			y = top[8] - 20;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("このｷｬﾝﾍﾟｰﾝはあと<0>日で終了します", apdat_.GetFriendInviteRemainDays()), 120, y, 2);

			y = GetBoxFooterY(top[8]);
			g.SetColor(0, 0, 0);
			// The command button registers touch 2 with id 0.
			int[] c = DrawCommand(g, LT("紹介アドレスを発行する"), 120, y, 2, true, 10, true);
			GameView.AddTouch(g, 2, c[0], c[1], c[2], c[3], 0);
		}
	}
}
