/*
 * Draws vehicles with their drivers or owners layer by layer from sprite-frame tables, draws
 * resident figures and scroll bars, and keeps the queue of on-screen popup messages and the
 * per-event run counters. DrawCar walks the layer records of one car frame and swaps in the
 * driver's head and body images. When the driver has its own animation, DrawCar hands off to
 * DrawOwner or DrawChara instead. Popup messages live in popupMessages_ as object arrays:
 * AddPopupMessage fills them, UpdatePopupMessage advances and expires them each tick, and
 * DrawPopupMessage stacks them upward from a bottom edge. Script-driven popups wait in
 * popupScriptBuffer_ and share keys with the message list, so the key lookups search both lists.
 * ExecEvent, CheckAlreadyEvent and EndEvent index eventData_ and eventNum_ behind the same bounds
 * check.
 */
namespace main
{
	using System;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using data;
	using form;
	using surface;
	using game;
	using game.paint;

	using bririlin.common.cfg;
	using bririlin.unity.math;

	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws one car at (x, y) from the resVehicle_ frame picked by car.Dir, limited to layers
		/// beginLayer up to beginLayer + layerLength, where -1 means all remaining layers. Each
		/// layer record r holds the layer kind in r[1] and the source offsets in r[2] and r[3].
		/// r[4] and r[5] are the size and r[6] and r[7] the draw offset. r[8] and r[9] are flip
		/// bits, r[10] is a render mode and r[11] a color whose top byte is alpha.
		/// </summary>
		public void DrawCar(Graphics g, float x, float y, PaintCar car, PaintChara driver, int beginLayer = 0, int layerLength = -1)
		{
			// Without flag bit 32768, a driver with animation 5 is reset to -1. The driver is then
			// drawn from the car's own head and body layers rather than from a separate animation.
			if (!car.Data.Check(32768L) && driver.Seb == 5)
			{
				driver.Seb = -1;
			}
			// A car whose state_ is 1 is drawn as a fixed sprite plus one overlay per filled part
			// slot of the group working on it. The method returns there, so none of the layer
			// drawing below runs.
			if (car.Car != null && car.Car.state_ == 1)
			{
				x -= 2f;
				y--;
				resGame_.DrawSeb(g, x, y, 20, 0);
				Group devGroup = null;
				// The loop does not stop at the first match, so the last group in groups_ with
				// mecWork_ 1 that references this same car object wins.
				for (int k = 0; k < groups_.Length; k++)
				{
					if (groups_[k].mecWork_ == 1 && (object)groups_[k].car_ == (object)car.Car)
					{
						devGroup = groups_[k];
					}
				}
				if (devGroup != null)
				{
					int[] devCarParts_ = devGroup.devCarParts_;
					for (int m = 0; m < devCarParts_.Length; m++)
					{
						int devCarPart = devCarParts_[m];
						// The parts array is read as zero-terminated: the first 0 ends the
						// overlays, so slot m is only drawn when every earlier slot is nonzero.
						if (devCarPart == 0)
						{
							break;
						}
						resGame_.DrawSeb(g, x, y, 21, m);
					}
				}
				return;
			}
			if (car.Data.id_ == 88 && driver.Chara == null)
			{
				car.Shake = 0;
			}
			// The matching PopBlendMode is at the very end of the method, so this push and that
			// pop must stay paired for id 86.
			if (car.Data.id_ == 86)
			{
				g.PushBlendMode(2, Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP));
			}
			// n and p become the negated draw offset of the driver's anchor layer inside the
			// driver's own animation frame: kind 10 for a character, kind 0 for an owner. Adding
			// them lines that animation up with the car's seat layers further down.
			int n = 0;
			int p = 0;
			if (!driver.IsEmpty() && driver.Seb != -1)
			{
				// A driver frame of -1 follows the car's facing direction.
				if (driver.Frame == -1)
				{
					driver.Frame = car.Dir;
				}
				int[][] sprites = resBody_.seb[driver.Seb].GetSprites(driver.Frame);
				for (int length = 0; length < sprites.Length; length++)
				{
					int[] r = sprites[length];
					if (driver.Chara != null)
					{
						if (r[1] == 10)
						{
							n = -r[6];
							p = -r[7];
							break;
						}
					}
					else if (driver.Owner != null && r[1] == 0)
					{
						n = -r[6];
						p = -r[7];
						break;
					}
				}
			}
			if (car.Jump > 0 && !car.Data.Check(2048L))
			{
				car.TireRotation = 0;
			}
			// Transforming cars use the second block of eight frames; for example, direction 3
			// becomes frame 11.
			int bodyFrame = car.Dir;
			if (car.Transform)
			{
				bodyFrame += 8;
			}
			int[][] hm = resVehicle_.seb[car.Data.sebId_].GetSprites(bodyFrame);
			// Example: with 6 layers and beginLayer 2, layerLength -1 becomes 4 and hl is 6. With
			// beginLayer 2 and layerLength 10, hl is clamped to 6.
			if (layerLength == -1)
			{
				layerLength = hm.Length - beginLayer;
			}
			int hl = ClampMax(beginLayer + layerLength, hm.Length);
			// The first kind -10 layer anywhere in the frame, even outside the drawn range, sets
			// the clip rectangle for head and body layers, raised by the jump height. DrawCar_clip
			// is a shared buffer that is overwritten on every call.
			float[] clip = null;
			for (int hk = 0; hk < hm.Length; hk++)
			{
				int[] r = hm[hk];
				if (r[1] == -10)
				{
					clip = DrawCar_clip;
					clip[0] = x + r[6];
					clip[1] = y + r[7] - car.Jump;
					clip[2] = r[4];
					clip[3] = r[5];
					break;
				}
			}
			// hj and hi end up as the horizontal centre and bottom edge of the last kind-30 layer
			// in the drawn range. They place the aura sprite relative to the driver's head.
			bool drawDriver = false;
			int hj = 0;
			int hi = 0;
			for (int hh = beginLayer; hh < hl; hh++)
			{
				int[] r = hm[hh];
				if (r[1] == 30)
				{
					hj = r[6] + r[4] / 2;
					hi = r[7] + r[5];
				}
			}
			// Layers at index shakeStartLayer and above receive the damage and shake offsets. Flag
			// bit 16384 or id 85 lowers the start from layer 2 to layer 1.
			int shakeStartLayer = 2;
			if (car.Data != null && car.Data.Check(16384L))
			{
				shakeStartLayer = 1;
			}

            if (car.Data != null && car.Data.id_ == 85)
            {
                shakeStartLayer = 1;
            }

            int gg = 0;
			for (int hf = beginLayer; hf < hl; hf++)
			{
				int[] r = hm[hf];
				bool clear = false;
				// clear records that a render mode must be popped in the finally block for this
				// layer. It starts true only when the layer has a mode and the current mode has
				// operator 0 and source ratio EVENT_FIRST_RACE_CHAMP.
				if (r[10] != 0 && g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio() == EVENT_FIRST_RACE_CHAMP)
				{
					clear = true;
				}
				int ay = r[2];
				int bg = r[3];
				int bx = r[6];
				int by = r[7];
				int bw = r[1];
				// absLayer keeps the table's layer kind, because bw is later overwritten with
				// image indices for head and shaped layers.
				int absLayer = bw;
				if (car.Data.id_ == 66)
				{
					// For id 66, every layer from index 1 up bobs by an eased amount that follows
					// car.Shake modulo 8, but only while the car is on the ground.
					if (hf >= 1 && car.Jump == 0)
					{
						by -= Util.Easing2(0, 5, 8, car.Shake % 8, 80);
					}
				}
				else if (hf >= shakeStartLayer)
				{
					// Damage lowers the upper layers by one pixel unless flag 16384 is set. Id 88
					// drops them by 7 when damaged or unmanned. A shaking car with flag 2 lifts
					// them by one pixel while grounded, or at any time with flag 2048.
					if (car.Damaged && !car.Data.Check(16384L))
					{
						by++;
					}
					else if (car.Data.id_ == 88 && (car.Damaged || driver.Chara == null))
					{
						by += 7;
					}
					else if (car.Shake > 0)
					{
						if (car.Jump == 0 || car.Data.Check(2048L))
						{
							if (car.Data.Check(2L))
							{
								by--;
							}
						}
					}
				}
				// Jump height lifts every layer except layer 0, which stays at ground level.
				if (hf >= 1 && car.Jump > 0)
				{
					by -= car.Jump;
				}
				// For id 37, layers below kind 30 get an extra eased lift driven by car.Jump - 5.
				if (bw < 30 && car.Data.id_ == 37)
				{
					by -= Graph.Easing(0, 3, 5, car.Jump - 5, 0);
				}
				// The image clip applies only to head and body layers; it is cleared in the
				// finally block.
				bool useImageClip = clip != null && (bw == 30 || bw == 31);
				if (useImageClip)
				{
					g.SetImageClip(clip[0], clip[1], clip[2], clip[3]);
				}
				if (hf == 0)
				{
					// Layer 0 is drawn with an alpha from Graph.Easing between 128 and 0, with
					// car.Jump as the position. clear is forced true so this push is popped.
					int alpha = Graph.Easing(128, 0, 40, car.Jump, 0);
					g.PushRenderMode(1, alpha, EVENT_FIRST_RACE_CHAMP - alpha);
					clear = true;
				}
				else if (clear)
				{
					// The alpha is the top byte of r[11]; for example, 0x80FFFFFF gives 128. r[10]
					// then selects which operator and destination ratio go with it.
					int alpha = (int)(((long)(((ulong)r[11] & 0xFF000000L) >> 24) & 0xFF));
					if (r[10] == 1)
					{
						g.PushRenderMode(1, alpha, EVENT_FIRST_RACE_CHAMP - alpha);
					}
					else if (r[10] == 2)
					{
						g.PushRenderMode(1, alpha, EVENT_FIRST_RACE_CHAMP);
					}
					else if (r[10] == 3)
					{
						g.PushRenderMode(2, alpha, EVENT_FIRST_RACE_CHAMP);
					}
				}
				// The try/finally makes sure the clip and any pushed render mode are undone even
				// when a layer is skipped with continue.
				try
				{
					int nitroIndex = -1;
					if (hf == 1 && car.DownForce > 0)
					{
						DrawDownForce(g, x, y, car.Dir, car.DownForceFrame, car.DownForce);
					}
					// Each kind -11 layer consumes the next entry of car.Shots in order, whether
					// or not it draws. A negative entry, or a frame past the last frame of effect
					// 82, draws nothing. The effect is rotated to match the car's direction vector
					// from ROTATE8VECTOR.
					if (bw == -11 && car.Shots != null)
					{
						if (gg < car.Shots.Length && car.Shots[gg] >= 0)
						{
							int frame = car.Shots[gg] / 2;
							if (frame < resRace_.seb[82].GetMaxFrame())
							{
								int angle = (int)BririlinMath.VecToAngle(ROTATE8VECTOR[car.Dir][0], -ROTATE8VECTOR[car.Dir][1]) - 180;
								g.PushMatrix(Matrix.RotateTemporary(90 + angle, 0, 0));
								resRace_.DrawSeb(g, x + bx, y + by - 1, 82, frame);
								g.PopMatrix();
							}
						}
						gg++;
					}
					// All other negative kinds carry no image and end here, after the downforce
					// and shot handling above.
					if (bw < 0)
					{
						continue;
					}
					Image img = null;
					
					// Kinds 50 up to RANK_MAX use the car's body image for its color, grade and
					// damage state.
					if (50 <= bw && bw < RANK_MAX)
					{
						img = car.Data.GetImage(car.Color, car.Grade, car.Damaged);
					}
					else if (bw == 30 || bw == 31)
					{
						// Kinds 30 and 31 are the driver's head and body, and nothing is drawn for
						// them when the seat is empty.
						if (driver.IsEmpty())
						{
							continue;
						}
						if (!drawDriver)
						{
							// The aura is drawn once per car, before the first head or body layer.
							// It appears only for a seated character without its own animation and
							// without flag 16. Unless flag 8 is set, a character with an aura type
							// in use shows useAuraLevel_ instead of auraLevel_.
							if (driver.Seb == -1 && driver.Chara != null && !BitUtil.Check(driver.Flag, 16))
							{
								int playingAuraLevel = driver.Chara.auraLevel_;
								if (!BitUtil.Check(driver.Flag, 8))
								{
									if (driver.Chara.useAuraType_ != -1)
									{
										playingAuraLevel = driver.Chara.useAuraLevel_;
									}
								}
								if (playingAuraLevel != -1)
								{
									FormManager fm = FormManager.GetInstance();
									// The frame alternates every two loop counts between 10 +
									// level * 2 and the next frame; for example, level 1 gives
									// frames 12 and 13.
									resCom_.DrawSeb(g, x + hj, y + (by - r[7]) + hi - 11 - car.Data.waisted_, 61, 10 + playingAuraLevel * 2 + fm.loopCounter_ / 2 % 2);
								}
							}
						}
						by -= car.Data.waisted_;
						drawDriver = true;
						Character chara = driver.Chara;
						// A character's head comes from head_, and -1 hides it. When the driver
						// has its own animation, the head layer is skipped because DrawChara at
						// the body layer draws the whole figure. An owner is drawn whole by
						// DrawOwner at the head layer, shifted by (n, p).
						if (bw == 30)
						{
							if (chara != null)
							{
								bw = chara.head_;
								if (bw == -1)
								{
									continue;
								}
								img = resHead_.img[bw];
								if (driver.Seb != -1)
								{
									continue;
								}
							}
							else
							{
								if (driver.Seb != -1)
								{
									DrawOwner(g, x + bx + n, y + by + p, driver.Seb, driver.Frame, driver.Owner);
								}
								continue;
							}
						}
						else
						{
							if (bw == 31)
							{
								if (chara != null)
								{
									// Body indices below 100 select a fixed image in resBody_.
									// Indices of 100 and above pick from imgBody_ by index modulo
									// 100, then color and gender; for example, 103 uses
									// imgBody_[3].
									if (driver.Chara.body_[0] < 100)
									{
										img = resBody_.img[10 + chara.body_[0]];
									}
									else
									{
										img = imgBody_[chara.body_[0] % 100][chara.GetColor()][chara.gender_];
									}
									if (driver.Seb != -1)
									{
										// Flag 32 is added to the driver's flags for this call
										// only.
										DrawChara(g, x + bx + n, y + by + p, driver.Seb, driver.Frame, driver.Chara, driver.Flag | 32, driver.HeadDir);
										continue;
									}
								}
								else
								{
									continue;
								}
							}
						}
					}
					else if (bw < 30)
					{
						if (bw < 25)
						{
							// Kinds below 25 are tires. When tire_ is -1, the image is shifted by
							// car.Tire, falling back to the base kind when that image is missing.
							// The source offset advances two widths per rotation step. The glow
							// index is 40 + tireId / 3, so tireId 7 gives 42. Damaged cars skip
							// tires.
							int tireId = car.Data.tire_;
							if (car.Data.tire_ == -1)
							{
								tireId = bw + car.Tire;
								if (resVehicle_.img[tireId] == null)
								{
									tireId = bw;
								}
							}
							img = resVehicle_.img[tireId];
							ay += car.TireRotation * r[4] * 2;
							if (car.Damaged)
							{
								continue;
							}
							nitroIndex = 40 + tireId / 3;
						}
						else
						{
							img = resVehicle_.img[bw];
							if (!car.Damaged)
							{
								// For id 88, rotation steps 2 and 3 are remapped to 0 and 2, and
								// the layer is hidden while unmanned.
								if (car.Data.id_ == 88)
								{
									if (driver.Chara == null)
									{
										continue;
									}
									int rot = car.TireRotation;
									if (rot == 2)
									{
										rot = 0;
									}
									else if (rot == 3)
									{
										rot = 2;
									}
									ay += rot * r[4] * 2;
								}
								else
								{
									ay += car.TireRotation * r[4] * 2;
								}
							}
						}
					}
					else if (bw == 33)
					{
						if (car.Damaged)
						{
							continue;
						}
						// Kind 33 uses consecutive images, so TireRotation 2 draws image 35.
						bw += car.TireRotation;
						img = resVehicle_.img[bw];
					}
					else if (bw == 35)
					{
						if (car.EffectFrame < 0)
						{
							continue;
						}
						// Kind 35 cycles through 8 horizontally laid frames, advancing every two
						// effect ticks; for example, EffectFrame 18 gives column 1. A negative
						// EffectFrame hides it.
						ay = car.EffectFrame / 2 % 8 * r[4];
						img = resVehicle_.img[bw];
					}
					else
					{
						img = resVehicle_.img[bw];
					}
					if (img == null)
					{
						continue;
					}
					
					// r[8] and r[9] combine into flip mode 0 to 3. The mode is reset to 0 after
					// this layer is drawn.
					int flip = r[8] + r[9] * 2;
					if (flip != 0)
					{
						g.SetFlipMode(flip);
					}
					g.DrawImage(img, x + bx, y + by, ay, bg, r[4], r[5]);
					// Ids 79 and 87 overlay a second image on the head layer, with the source
					// offset wrapped to 64.
					if (absLayer == 30 && car.Data.id_ == 79)
					{
						ay %= 64;
						g.DrawImage(resBody_.img[3], x + bx, y + by, ay, bg, r[4], r[5]);
					}
					if (absLayer == 30 && car.Data.id_ == 87)
					{
						ay %= 64;
						g.DrawImage(resBody_.img[0], x + bx, y + by, ay, bg, r[4], r[5]);
					}

					if (car.Data.id_ == 86 && hf == 3)
					{
                        resGame_.DrawSeb(g, x + bx + r[4] / 2 - 1, y + by + r[5] / 2 - 1, 154);
                    }

					// The previous velocity gives the trail direction. A zero speed becomes 1, so
					// the direction is (0, 0) instead of a division by zero, and the trail length
					// is capped at 6.
					float speed = (float)Math.Sqrt(car.OldVX * car.OldVX + car.OldVY * car.OldVY);
					if (speed <= 0)
					{
						speed = 1;
					}
					float speedDirX = car.OldVX / speed;
					float speedDirY = car.OldVY / speed;
					speed = ClampMax(speed, 6f);

					// While Kers > 0, glow copies are drawn every 2 pixels back along the
					// velocity, fading toward the far end, then one copy at the tire itself. For
					// example, speed 5 draws copies at d = 5, 3 and 1. The source offset is
					// wrapped to two frame widths.
					if (nitroIndex != -1 && car.Kers > 0)
					{
						int nitroAlpha = Graph.Easing(0, EVENT_FIRST_RACE_CHAMP, 10, car.Kers, -80);
						g.PushBlendMode(0, 0);
						for (float d = speed; d > 0; d -= 2)
						{
							int nitroAlpha2 = nitroAlpha * (int)Graph.Easing(255f, 0f, speed, d, 0f) / EVENT_FIRST_RACE_CHAMP;
							g
								.PushRenderMode(1, nitroAlpha2, EVENT_FIRST_RACE_CHAMP - nitroAlpha2);
							g.DrawImage(resVehicle_.img[nitroIndex], x + bx - speedDirX * d, y + by - speedDirY * d, ay % (r[4] * 2), bg, r[4], r[5]);
							g.PopRenderMode();
						}
						g.PushRenderMode(1, nitroAlpha, EVENT_FIRST_RACE_CHAMP - nitroAlpha);
						g.DrawImage(resVehicle_.img[nitroIndex], x + bx, y + by, ay % (r[4] * 2), bg, r[4], r[5]);
						g.PopRenderMode();
						g.PopBlendMode();
					}
					bool lampVisible = true;
					// Flag bit 32 makes the head lamp blink: it shows only when the total frame
					// count modulo 20 is 0 or 1.
					if (car.Data.Check(32L))
					{
						int tc = IApplication.GetCurrentApp().GetTotalFrames() % 20;
						if (tc > 1)
						{
							lampVisible = false;
						}
					}
					if (50 <= absLayer && absLayer < RANK_MAX && car.Lamp && car.Data.lamp_ != -1 && lampVisible)
					{
						img = imgCarLamp_[car.Data.lamp_];
						if (img != null)
						{
							// A lamp image is drawn only when the source rectangle fits inside it,
							// unless the image reports HasOptimize.
							if (img.HasOptimize || ay + r[4] <= img.GetWidth() && bg + r[5] <= img.GetHeight())
							{
								g.PushBlendMode(0, 0);
								g.DrawImage(img, x + bx, y + by, ay, bg, r[4], r[5]);
								g.PopBlendMode();
							}
						}
					}
					if (50 <= absLayer && absLayer < RANK_MAX && car.BrakeLamp && car.Data.lamp_ != -1)
					{
						img = imgBreakeLamp_[car.Data.lamp_];
						if (img != null)
						{
							if (img.HasOptimize || ay + r[4] <= img.GetWidth() && bg + r[5] <= img.GetHeight())
							{
								g.PushBlendMode(0, 0);
								g.PushRenderMode(1, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
								g.DrawImage(img, x + bx, y + by, ay, bg, r[4], r[5]);
								g.PopRenderMode();
								g.PopBlendMode();
							}
						}
					}
					if (flip != 0)
					{
						g.SetFlipMode(0);
					}
				}
				finally
				{
					if (useImageClip)
					{
						g.ClearImageClip();
					}
					if (clear)
					{
						g.PopRenderMode();
					}
				}
			}
			if (car.Data.id_ == 86)
			{
				g.PopBlendMode();
			}
		}

		/// <summary>
		/// Draws an owner's body animation frame, replacing head, body and cap layers with the
		/// owner's own images. With a local matrix, positions are pushed as translations and the
		/// coordinates are zeroed. Every push is popped before returning.
		/// </summary>
		public void DrawOwner(Graphics g, float x, float y, int sebId, int frame, Owner owner)
		{
			bool isLocalMatrix = g.CheckLocalMatrix();
			if (isLocalMatrix)
			{
				g.PushMatrix(Matrix.TranslateTemporary(x, y));
				x = y = 0;
			}
			// careerData_ is indexed by owner.career_ and supplies the body and cap for each
			// gender.
			CareerData cd = careerData_[owner.career_];
			// Owners with skill level above 0 get an aura that alternates every two loop counts.
			// Level 1 uses frames 0 and 1. Animation 26 shifts the aura one pixel right.
			if (owner.GetSkillLevel() > 0)
			{
				FormManager fm = FormManager.GetInstance();
				int d = 0;
				if (sebId == 26)
				{
					d = 1;
				}
				int anim = owner.GetSkillLevel() - 1;
				resCom_.DrawSeb(g, x + d, y, 61, anim * 2 + fm.loopCounter_ / 2 % 2);
			}
			int[][] frameData = resBody_.seb[sebId].GetSprites(frame);
			for (int length = 0; length < frameData.Length; length++)
			{
				int[] r = frameData[length];
				int ax = r[2];
				int ay = r[3];
				int bx = r[6];
				int by = r[7];
				int i = r[1];
				if (i < 0)
				{
					continue;
				}
				// Kinds 0 and 1 are the head, 3 is the cap, and 10 and above are the body. The
				// body is replaced only when BODY_PARAMS for this animation starts with 0; other
				// layers draw the table's own image index. A cap index of -1 hides the cap, and
				// gender 1 lowers the head and cap by one pixel.
				bool isBody = i >= 10;
				bool isHead = i <= 1;
				bool isCap = i == 3;
				Image img = null;
				if (isHead)
				{
					i = owner.head_;
					img = resHead_.img[i];
					if (owner.gender_ == 1)
					{
						by++;
					}
				}
				else if (isBody && BODY_PARAMS[sebId][0] == 0)
				{
					i = 10 + cd.body_[owner.gender_];
					img = resBody_.img[i];
				}
				else if (isCap)
				{
					i = cd.cap_[owner.gender_];
					if (i == -1)
					{
						continue;
					}
					img = resOwnerCaps_.img[i];
					if (owner.gender_ == 1)
					{
						by++;
					}
				}
				else
				{
					img = resBody_.img[i];
				}
				int flip = r[8] + r[9] * 2;
				if (flip != 0)
				{
					g.SetFlipMode(flip);
				}
				if (isLocalMatrix)
				{
					g.PushMatrix(Matrix.TranslateTemporary(bx, by));
					bx = by = 0;
				}
				g.DrawImage(img, x + bx, y + by, ax, ay, r[4], r[5]);
				if (isLocalMatrix)
				{
					g.PopMatrix();
				}
				if (flip != 0)
				{
					g.SetFlipMode(0);
				}
			}
			if (isLocalMatrix)
			{
				g.PopMatrix();
			}
		}

		/// <summary>
		/// Uses the character's talk_ value as the image index for placeholder layers.
		/// </summary>
		public void DrawResident(Graphics g, float x, float y, int seb, int frame, Character chara)
		{
			DrawResident(g, x, y, seb, frame, chara.talk_);
		}

		/// <summary>
		/// Draws a resident animation frame. Kind -1 layers are skipped, kind 0 is replaced by id,
		/// and every other kind indexes resResident_.img directly. Local-matrix handling matches
		/// DrawOwner.
		/// </summary>
		public void DrawResident(Graphics g, float x, float y, int seb, int frame, int id)
		{
			bool isLocalMatrix = g.CheckLocalMatrix();
			int[][] frameData = resResident_.seb[seb].GetSprites(frame);
			for (int length = 0; length < frameData.Length; length++)
			{
				int[] r = frameData[length];
				int layerId = r[1];
				if (layerId == -1)
				{
					continue;
				}
				if (layerId == 0)
				{
					layerId = id;
				}
				int flip = r[8] + r[9] * 2;
				if (flip != 0)
				{
					g.SetFlipMode(flip);
				}
				int bx = r[6];
				int by = r[7];
				if (isLocalMatrix)
				{
					g.PushMatrix(Matrix.TranslateTemporary(bx, by));
					bx = by = 0;
				}
				g.DrawImage(resResident_.img[layerId], x + bx, y + by, r[2], r[3], r[4], r[5]);
				if (isLocalMatrix)
				{
					g.PopMatrix();
				}
				if (flip != 0)
				{
					g.SetFlipMode(0);
				}
			}
		}

		/// <summary>
		/// Point test with strict bounds, so a point on an edge, such as x == left, counts as
		/// outside.
		/// </summary>
		public static bool ColRect(int x, int y, int left, int top, int right, int bottom)
		{
			return left < x && x < right && top < y && y < bottom;
		}

		/// <summary>
		/// Overlap test with inclusive edges, so rectangles that only touch, such as right1 ==
		/// left2, count as overlapping.
		/// </summary>
		public static bool ColRect(int left1, int top1, int right1, int bottom1, int left2, int top2, int right2, int bottom2)
		{
			if (right1 < left2 || bottom1 < top2 || left1 > right2 || top1 > bottom2)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Inserts a comma every three digits from the right; for example, -1234567 gives
		/// "-1,234,567". The sign is removed first and prepended at the end.
		/// </summary>
		public static string CommaSeparate(long value)
		{
			bool minus = value < 0;
			if (minus)
			{
				value = -value;
			}
			string str = string.Empty + value;
			string ret = string.Empty;
			int cnt = 0;
			for (int i = java.lang.StringEx.Length(str) - 1; i >= 0; i--)
			{
				if (cnt > 0 && cnt % 3 == 0)
				{
					ret = ',' + ret;
				}
				ret = java.lang.StringEx.CharAt(str, i) + ret;
				cnt++;
			}
			if (minus)
			{
				ret = "-" + ret;
			}
			return ret;
		}

		/// <summary>
		/// Returns the frame's bounding origin offset by (x, y), followed by its third and fourth
		/// values unchanged. getBRectSeb_tmp is reused by every call, so callers must copy the
		/// result before calling again.
		/// </summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			short[] bounding = seb.GetBoundingRect(frame);
			getBRectSeb_tmp[0] = x + bounding[0];
			getBRectSeb_tmp[1] = y + bounding[1];
			getBRectSeb_tmp[2] = bounding[2];
			getBRectSeb_tmp[3] = bounding[3];
			return getBRectSeb_tmp;
		}

		public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// maximum is raised to at least largeChange - 1 so the thumb never exceeds the track.
			// The track height h - 2 is split into maximum + 1 units. Example: h 102, maximum 99,
			// largeChange 10 and value 20 give a thumb at y + 20 with height 10.
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x + 1, y, 1, h - 2);
			g.FillRect(x, y, w, 1);
			g.FillRect(x, y - 1 + h - 2, w, 1);
			// Clamping to 0 keeps the divisor maximum + 1 at 1 or more.
			if (maximum < 0)
			{
				maximum = 0;
			}
			h -= 2;
			int top = y + value * h / (maximum + 1);
			int ch = largeChange * h / (maximum + 1);
			// The thumb is clipped at the track end, and nothing is drawn when its height is zero
			// or less.
			if (top + ch > y + h)
			{
				ch = y + h - top;
			}
			if (ch <= 0)
			{
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(242, 30, 129));
			g.FillRect(x, top, w, ch);
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x, top, 1, 1);
			g.FillRect(x + w - 1, top, 1, 1);
			g.FillRect(x, top + ch - 1, 1, 1);
			g.FillRect(x + w - 1, top + ch - 1, 1, 1);
		}

		/// <summary>
		/// Same as the vertical bar but along x, using the full width w in the thumb math rather
		/// than w - 2.
		/// </summary>
		public void DrawHorizontallScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x, y + 1, w - 2, 1);
			g.FillRect(x, y, 1, h);
			g.FillRect(x - 1 + w - 2, y, 1, h);
			if (maximum < 0)
			{
				maximum = 0;
			}
			int left = x + value * w / (maximum + 1);
			int cw = largeChange * w / (maximum + 1);
			if (left + cw > x + w)
			{
				cw = x + w - left;
			}
			if (cw <= 0)
			{
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(242, 30, 129));
			g.FillRect(left, y, cw, h);
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(left, y, 1, 1);
			g.FillRect(left, y + h - 1, 1, 1);
			g.FillRect(left + cw - 1, y, 1, 1);
			g.FillRect(left + cw - 1, y + h - 1, 1, 1);
		}

		public void ClearPopupMessages()
		{
			popupMessages_.RemoveAllElements();
		}

		/// <summary>
		/// The overloads fill in defaults: key -1, start -1, length 44, wait 0, animation on, no
		/// character and no args.
		/// </summary>
		public void AddPopupMessage(int id, string msg)
		{
			AddPopupMessage(id, msg, -1, -1, 44, 0, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int wait)
		{
			AddPopupMessage(id, msg, -1, -1, 44, wait, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int start, int length)
		{
			AddPopupMessage(id, msg, -1, start, length, 0, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait)
		{
			AddPopupMessage(id, msg, key, start, length, wait, true, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, -1, null);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, character, null);
		}

		public void AddPopupMessage(int id, string msg, Character chara, int key = -1, int[] arg = null, int length = 44)
		{
			// A null chara becomes character -1.
			AddPopupMessage(id, msg, key, -1, length, 0, true, (chara == null ? -1 : chara.id_), arg);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character, int[] arg)
		{
			if (!popupMessageEnable_)
			{
				return;
			}
			// Type 0 messages without a character use character 0, which DrawPopupMessage looks up
			// in characters_.
			if (id == 0 && character == -1)
			{
				character = 0;
			}
			// If a message with the same text is already queued, none is added and key removal is
			// skipped. The existing counter is only lowered to start, which keeps that message on
			// screen longer.
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				TextLayout tl = (TextLayout)message[0];
				if (tl.GetText().Equals(msg))
				{
					int[] data = (int[])message[1];
					if (data[0] > start)
					{
						data[0] = start;
					}
					return;
				}
			}
			// A key replaces every earlier message and buffered script with the same key.
			if (key != -1)
			{
				RemovePopupMessages(key);
			}
			TextLayout textLayout = new TextLayout();
			textLayout.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			textLayout.SetFontSize(10);
			textLayout.SetAnchor(32);
			textLayout.SetSize(240, 10);
			textLayout.SetText(msg);
			textLayout.Flush();
			// The data array holds the counter (starting at start), type, length, key, wait,
			// animation flag and character id, in that order. arg is stored as the third element.
			popupMessages_.AddElement(new object[]{textLayout, new int[]{start, id, length, key, wait, (isAnimation ? 1 : 0), character}, arg});
		}

		public void RemovePopupMessages(int key)
		{
			if (key == -1)
			{
				return;
			}
			// The loops iterate backwards so that removing an element does not skip the one after
			// it. Buffered scripts keep their key boxed at index 4.
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				if (((int[])message[1])[3] == key)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
			for (int j = popupScriptBuffer_.Size() - 1; j >= 0; j--)
			{
				object[] message = (object[])popupScriptBuffer_.ElementAt(j);
				if (((java.lang.JInteger)message[4]).IntValue() == key)
				{
					popupScriptBuffer_.RemoveElementAt(j);
				}
			}
		}

		public bool ExistPopupMessages(int key)
		{
			if (key == -1)
			{
				return false;
			}
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				if (((int[])message[1])[3] == key)
				{
					return true;
				}
			}
			for (int j = popupScriptBuffer_.Size() - 1; j >= 0; j--)
			{
				object[] message = (object[])popupScriptBuffer_.ElementAt(j);
				if (((java.lang.JInteger)message[4]).IntValue() == key)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Queues a script entry as script, popId, popMsg, character id, key, length and priority,
		/// with the numbers boxed. A null script becomes an empty array and a null message an empty
		/// string. Type 0 without a chara uses characters_[0].
		/// </summary>
		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg, Character chara = null, int key = -1, int length = 44, int priority = 0)
		{
			if (popupScriptBuffer_ == null && script == null)
			{
				return;
			}
			if (popId == 0 && chara == null)
			{
				chara = characters_[0];
			}
			if (key != -1)
			{
				RemovePopupMessages(key);
			}
			if (script == null)
			{
				script = new int[0];
			}
			if (popMsg == null)
			{
				popMsg = string.Empty;
			}
			popupScriptBuffer_.AddElement(new object[]{script, new java.lang.JInteger(popId), popMsg, new java.lang.JInteger(chara == null ? -1 : chara.id_), new java.lang.JInteger(key), new java.lang.JInteger(length), new java.lang.JInteger(priority)});
		}

		public void DrawPopupMessage(Graphics g, int bottom)
		{
			DrawPopupMessage(g, bottom, false);
		}

		/// <summary>
		/// The first pass measures heights: 15 per message, 17 for the first in the list. Animated
		/// messages grow over the first 6 counter ticks and shrink over the last 6. Example with
		/// length 44: counter 3 gives 7, and counter 53 gives 15 * 4 / 6 = 10. Waiting messages and
		/// those with a height of zero or less, such as counter -1, are skipped. poptop ends at
		/// bottom minus the total height.
		/// </summary>
		public void DrawPopupMessage(Graphics g, int bottom, bool fukidashi)
		{
			GameView gv = GameView.GetInstance();
			GamePad gp = GamePad.GetInstance();
			int[] titleH = new int[popupMessages_.Size()];
			int poptop = bottom;
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				int[] data = (int[])message[1];
				if (data[4] > 0)
				{
					continue;
				}
				int cnt = data[0];
				int len = 12 + data[2];
				const int maxH = 15;
				int currentH = maxH;
				if (i == 0)
				{
					currentH = 17;
				}
				int currentH2 = currentH;
				if (data[5] == 1)
				{
					if (cnt <= 6)
					{
						currentH2 = currentH * cnt / 6;
					}
					else if (cnt >= len - 6 + 1)
					{
						currentH2 = currentH * (len - cnt + 1) / 6;
					}
				}
				titleH[i] = currentH2;
				if (currentH2 <= 0)
				{
					continue;
				}
				poptop -= currentH2;
			}
			int scrollWidth = ClampMin(gv.GetGameWidth(), 240 + gv.GetSideSoftWidth() * 2);
			int left = 0;
			if (surface.GamePad.GetInstance().GetMode() == 2)
			{
				left += gv.GetSideSoftWidth();
			}
			int scrollWidth2 = scrollWidth - gv.GetSideSoftWidth() * 2;
			double scale = (scrollWidth - gv.GetSideSoftWidth() * 2) / 240d;
			int into = 0;
			if (!Language.Japanese())
			{
				into = 1;
			}

            
            float scrollScale = (gv.GetGameWidth() - gv.GetSideSoftWidth() * 2) / 240f;
			// On pad mode with a game narrower than 240 units, the list is scaled by scrollScale
			// and drawn in local coordinates 240 wide. The top is moved down by 21 * (1 - scale) +
			// 1; for example, scale 0.8 gives 5. The finally block undoes both the matrix and the
			// coordinates.
			bool isPad = gp.GetMode() == 2 && scrollScale < 1;
			
            if (isPad)
			{
				int h = (int)(21f * (1 - scrollScale)) + 1;
				poptop += h;
				g.PushMatrix(Matrix.Scale(scrollScale, scrollScale, 0, 0));
				g.BeginLocalCoordination(ref left, ref poptop);
				scrollWidth2 = 240;
			}
			try
			{
				// Messages are drawn from the last in the list downward, each advancing poptop by
				// the height measured in the first pass.
				for (int i = popupMessages_.Size() - 1; i >= 0; i--)
				{
					object[] message = (object[])popupMessages_.ElementAt(i);
					int[] data = (int[])message[1];
					if (data[4] > 0)
					{
						continue;
					}
					int type = data[1];
					TextLayout tl = (TextLayout)message[0];
					if (titleH[i] <= 0)
					{
						continue;
					}
					// When fukidashi is true nothing is drawn, but poptop still advances.
					if (!fukidashi)
					{
						int yy = 0;
						int xx = 8;
						// Type 1 uses frame 1 and a text inset of 30; other types use frame 0 and
						// an inset of 8. Type 0 also draws its character at 84% scale on the
						// right.
						if (type == 1)
						{
							yy = 1;
							xx = 30;
						}
						resCom_.DrawSeb(g, left, poptop, 10, yy);
						if (type == 0)
						{
							Character chara = characters_[data[6]];
							int flag = 0;
							if (data[0] > 6)
							{
								flag = (data[0] - 6) / 10;
								if (flag >= 4)
								{
									flag = 0;
								}
								else
								{
									flag %= 2;
								}
							}
							g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0, 0));
							DrawChara(g, 226, poptop + 17, 0, 0, chara, 0, -1);
							g.PopMatrix();
						}
						tl.Draw(g, xx + left, poptop + 4);
					}
					poptop += titleH[i];
				}
			}
			finally
			{
				if (isPad)
				{
					g.EndLocalCoordination();
					g.PopMatrix();
				}
			}
		}

		public void DrawPopupMessage(Graphics g, int id, string text, int bottom)
		{
			resCom_.DrawSebAnchor(g, 0, bottom, 10, 64);
			g.PushFont(10);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString2(text, 6, bottom - 4, 64);
			g.PopFont();
		}

		public void UpdatePopupMessage()
		{
			// While a message is waiting, each tick only counts wait down; the counter advances on
			// the tick when wait reaches 0 or below. The message is removed once the counter
			// passes length + 12. Example: start -1, length 44 and wait 0 last 58 updates, until
			// the counter reaches 57.
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				int[] data = (int[])message[1];
				if ((--data[4]) > 0)
				{
					continue;
				}
				int cnt = ++data[0];
				int len = 12 + data[2];
				if (cnt > len)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// Returns the last message in the list with this key, or null. Key -1 matches messages
		/// added without a key.
		/// </summary>
		public object[] GetPopupMessage(int key)
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] message = (object[])popupMessages_.ElementAt(i);
				int[] data = (int[])message[1];
				if (data[3] == key)
				{
					return message;
				}
			}
			return null;
		}

		public SubForm ExecEvent(int id, string args = null, int[] argi = null)
		{
			// Out-of-range ids return null without counting. Without args, the first saved string
			// is passed. The run is counted in eventNum_ when that array exists, and the script is
			// executed even when it is empty, which is only logged when PRINT is on.
			if (id < 0 || eventData_.Length <= id)
			{
				return null;
			}
			if (args == null && save_ != null)
			{
				args = save_.strs[0];
			}
			EventData data = eventData_[id];
			if (eventNum_ != null)
			{
				eventNum_[id] = ClampMax(eventNum_[id] + 1, int.MaxValue);
			}
			if (bririlin.common.cfg.Config.PRINT)
			{
				if (data.execsScript_ == null || data.execsScript_.Length == 0)
				{
					Log.Info("ID[" + id + "] のイベントは存在しません", (Exception)null);
				}
			}
			return ExecuteScript(data.execsScript_, true, args, argi, 0);
		}

		/// <summary>
		/// True once the event has run or been ended. eventNum_ must be non-null here, unlike in
		/// ExecEvent.
		/// </summary>
		public bool CheckAlreadyEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return false;
			}
			return eventNum_[id] > 0;
		}

		/// <summary>
		/// Sets the count to exactly 1 even if the event ran more times, then calls
		/// RemoveDelayEvent for the same id.
		/// </summary>
		public void EndEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return;
			}
			eventNum_[id] = 1;
			RemoveDelayEvent(id);
		}
	}
}
