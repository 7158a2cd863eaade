/*
 * Tables this class's master data arrays and draws icons, gauges and weight labels for them.
 * GetDataList pairs each array with a number and a slot index, and SetDataList writes an array
 * back by that same slot index, so the two must change together. The DrawIcon overloads dispatch
 * on the kind of object, and the DataPack overload picks one of them from the pack's type code.
 * Most drawing pushes a scale matrix, then enters local coordinates, and undoes both in reverse
 * order. Check, On and Off read and set bits in save_.ints[6], and On also runs side effects for
 * some bits.
 */
namespace main
{
	using data;
	using form;
	using game;
	using game.paint;
	using java.lang;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using Math = java.lang.JMath;

	public partial class AppData : SaveRecorder
	{
		public static string LT(string str) {
			return Language.TranslateText(str, true);
		}

		/// <summary>
		/// Each row is { array, JInteger, slot index }. Slot indexes run from 0 to 24 in row order
		/// and match SetDataList's cases. The rows for characters_, eventData_ and onlineTeamData_
		/// carry -1 as the middle value.
		/// </summary>
		public object[][] GetDataList() {
			return new object[][] {
				new object[] { characters_, new JInteger(-1), 0},
				new object[] { eventData_, new JInteger(-1), 1},
				new object[] { itemData_, new JInteger(14), 2},
				new object[] { partsData_, new JInteger(15), 3},
				new object[] { partsTypeData_, new JInteger(20), 4},
				new object[] { trainingData_, new JInteger(18), 5},
				new object[] { driveData_, new JInteger(13), 6},
				new object[] { carData_, new JInteger(12), 7},
				new object[] { sponsorData_, new JInteger(11), 8},
				new object[] { entryData_, new JInteger(10), 9},
				new object[] { circuitData_, new JInteger(9), 10},
				new object[] { teamData_, new JInteger(7), 11},
				new object[] { chipModels_, new JInteger(5), 12},
				new object[] { skillData_, new JInteger(24), 13},
				new object[] { careerData_, new JInteger(25), 14},
				new object[] { technologyData_, new JInteger(29), 15},
				new object[] { licenseData_, new JInteger(33), 16},
				new object[] { onlineTeamData_, new JInteger(-1), 17},
				new object[] { bodyStyleData_, new JInteger(38), 18},
				new object[] { partsFeatureData_, new JInteger(40), 19},
				new object[] { rankBonusData_, new JInteger(41), 20},
				new object[] { aubBonusData_, new JInteger(42), 21},
				new object[] { lotData_, new JInteger(43), 22},
				new object[] { hintData_, new JInteger(46), 23},
				new object[] { limitedLotData_, new JInteger(50), 24},
			};
		}

		/// <summary>
		/// Maps a GetDataList slot index (the third element of each row) to its field.
		/// </summary>
		public void SetDataList(int dataListId, BaseData[] data) {
			// A slot outside 0 to 24 matches no case and leaves every field unchanged. Each line
			// is an array cast, so the passed array must really be of that element type (or a
			// derived one), or an InvalidCastException is thrown.
			switch(dataListId) {
			case 0:
				characters_ = (Character[])data;
				break;
			case 1:
				eventData_ = (EventData[])data;
				break;
			case 2:
				itemData_ = (ItemData[])data;
				break;
			case 3:
				partsData_ = (PartsData[])data;
				break;
			case 4:
				partsTypeData_ = (PartsTypeData[])data;
				break;
			case 5:
				trainingData_ = (TrainingData[])data;
				break;
			case 6:
				driveData_ = (DriveData[])data;
				break;
			case 7:
				carData_ = (CarData[])data;
				break;
			case 8:
				sponsorData_ = (SponsorData[])data;
				break;
			case 9:
				entryData_ = (EntryData[])data;
				break;
			case 10:
				circuitData_ = (CircuitData[])data;
				break;
			case 11:
				teamData_ = (TeamData[])data;
				break;
			case 12:
				chipModels_ = (ChipModel[])data;
				break;
			case 13:
				skillData_ = (SkillData[])data;
				break;
			case 14:
				careerData_ = (CareerData[])data;
				break;
			case 15:
				technologyData_ = (TechnologyData[])data;
				break;
			case 16:
				licenseData_ = (LicenseData[])data;
				break;
			case 17:
				onlineTeamData_ = (OnlineTeamData[])data;
				break;
			case 18:
				bodyStyleData_ = (BodyStyleData[])data;
				break;
			case 19:
				partsFeatureData_ = (PartsFeatureData[])data;
				break;
			case 20:
				rankBonusData_ = (RankBonusData[])data;
				break;
			case 21:
				aubBonusData_ = (AubBonusData[])data;
				break;
			case 22:
				lotData_ = (LotData[])data;
				break;
			case 23:
				hintData_ = (HintData[])data;
				break;
			case 24:
				limitedLotData_ = (LimitedLotteryData[])data;
				break;
			}
		}

		public void DrawIcon(Graphics g, float x, float y, EntryData entry) {
			// Types 0 and 8 draw the circuit named by the first value of circuits_, one pixel
			// lower. Other types fall through to the optional overlay below.
			if(entry.type_ == 0 || entry.type_ == 8) {
				DrawCircuitIcon(g, (int)x, (int)y + 1, entry, circuitData_[entry.circuits_[0][0]], false);
			}
			else if(entry.type_ == 3) {
				// Only the first prize is shown. With no prize, a fixed frame from sheet 8 is
				// drawn instead.
				DataPack dataPack = entry.GetPrizeItem(0);
				if(dataPack != null) {
					ItemData itemData = dataPack.Get<ItemData>();
					DrawIcon(g, x, y - 1f, itemData, false, false);
				}
				else {
					resCom_.DrawSeb(g, x, y, 8, 62);
				}
			}
			else if(entry.type_ == 5) {
				Character chr = null;
				// The loop does not break, so if several WEEKRACES rows share this id, the last
				// one wins. With no match, chr stays null and is passed on as null.
				for(int i=0; i<EntryData.WEEKRACES.Length; i++) {
					if(entry.id_ == EntryData.WEEKRACES[i][0]) {
						chr = characters_[EntryData.WEEKRACES[i][1]];
					}
				}
				DrawResident(g, x + 9f, y + 13f, 1, 2, chr);
			}
			else if(entry.type_ == 6) {
				// The racer's character index is the third column of the first racers_ row.
				Character chr = characters_[entry.racers_[0][2]];
				DrawChara(g, x + 9f, y + 13f, 0, 2, chr, 0, -1);
			}
			// Drawn after the type-specific art so that it sits on top of it. A value of -1 skips
			// the overlay.
			if(entry.icon_ != -1) {
				resCom_.DrawSeb(g, x, y, 8, entry.icon_);
			}
		}

		public void DrawIcon(Graphics g, float x, float y, ItemData item, bool bg = true, bool large = false) {
			if(bg) {
				resCom_.DrawSeb(g, x, y, 97, 1);
			}
			// Order matters: id 2 or category 3 is tested first, so such items never reach the
			// category 14 or chip-model branches.
			if(item.id_ == 2 || item.category_ == 3) {
				DrawMedal(g, x + 1f, y + 1f, 0.43f);
			}
			else if(item.category_ == 14) {
				// x and y go in by ref and are localized under the pushed scale.
				// EndLocalCoordination comes before PopMatrix, reversing the order in which they
				// were entered.
				g.BeginLocalCoordination(ref x, ref y);
				g.PushMatrix(Matrix.ScaleTemporary(0.35f, 0.35f, 0f, 0f));
				resCom_.DrawSeb(g, x + 1f, y + 1f, RESCOM_AUB, item.data_[0][0]);
				g.PopMatrix();
				g.EndLocalCoordination();
			}
			else if(item.Check(2048L)) {
				// The chip model index is the second value of the first execsScript_ row.
				ChipModel model = chipModels_[item.execsScript_[0][1]];
				g.PushMatrix(Matrix.ScaleTemporary(0.25f, 0.25f, 0f, 0f));
				x += 8f;
				y += 8f;
				g.BeginLocalCoordination(ref x, ref y); {
					DrawChipModel(g, model, (int)x, (int)y, false, model.frame_, true, true);
				}
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			else if(item.Check(32768L)) {
				ChipModel model = chipModels_[item.execsScript_[0][1]];
				int ay = -4;
				float sx = 0.25f;
				// The model's area sets scale and lift. A 1x1 model keeps sx 0.25 and ay -4, a 2x1
				// gets ay 0, and a 2x2 drops to sx 0.125 with ay 3. With large, sx grows 2.5 times
				// (0.25 to 0.625) and ay drops by 2 for 1x1 or by 1 otherwise. So a large 1x1
				// model shifts y by 11 - 6 = 5.
				if(model.sizeHeight_ * model.sizeWidth_ >= 4) {
					sx = 0.125f;
					ay = 3;
				}
				else if (model.sizeHeight_ * model.sizeWidth_ >= 2) {
					ay = 0;
				}
				if(large) {
					sx *= 2.5f;
					if(model.sizeHeight_ * model.sizeWidth_ == 1) {
						ay -= 2;
					}
					else {
						ay -= 1;
					}
				}
				g.PushMatrix(Matrix.ScaleTemporary(sx, sx, 0f, 0f));
				x += 8f;
				y += 11f + ay;
				g.BeginLocalCoordination(ref x, ref y); {
					DrawChipModel(g, model, (int)x, (int)y, false, model.frame_, true, false);
				}
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			else {
				// Every other item draws its GetIcon frame from sheet 8, one unit right and down.
				resCom_.DrawSeb(g, x + 1f, y + 1f, 8, item.GetIcon());
			}
		}

		/// <summary>
		/// This overload and the next few plain ones draw the object's icon_ frame from sheet 8 at
		/// x, y, with no scaling or offset.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, TechnologyData tech) {
			resCom_.DrawSeb(g, x, y, 8, tech.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, TrainingData training) {
			resCom_.DrawSeb(g, x, y, 8, training.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, SkillData skill) {
			resCom_.DrawSeb(g, x, y, 8, skill.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, SponsorData sponsor) {
			resCom_.DrawSeb(g, x, y, 8, sponsor.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, BodyStyleData style) {
			resCom_.DrawSeb(g, x, y, 8, style.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, PartsTypeData partsType) {
			resCom_.DrawSeb(g, x, y, 8, partsType.icon_);
		}

		public void DrawIcon(Graphics g, float x, float y, Parts parts, bool bg = true, bool level = true, int scale = 50) {
			// The flags are background as asked, plus parts and grade, with no shadow and no
			// feature. The level and feature badges are drawn here instead.
			DrawParts(g, x, y, parts, scale, GetDrawParts(bg, false, true, true, false), false, true);
			if(parts != null && level && parts.HasLevel()) {
				// zoom is scale relative to 50. At the default of 50, the level badge's y is y +
				// 16 - 6 = y + 10. At scale 100 it is y + 26.
				float zoom = scale / 50.0f;
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
				// The level frame and its number share the 0.67 scale, and the number starts 7
				// units to the right of the frame.
				DrawSebIconLevel(g, x - 1f, y + 16f * zoom - 6f, parts.GetRare(), 0);
				DrawNumImage(g, 82, parts.level_, x - 1f + 7f, y + 16f * zoom - 6f, 0, 0);
				g.PopMatrix();
			}
			if(parts != null && parts.feature_ != -1) {
				g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0f, 0f));
				resCom_.DrawSeb(g, x, y, 162, parts.feature_);
				g.PopMatrix();
			}
		}

		public void DrawIcon(Graphics g, float x, float y, PartsData parts, int grade, bool bg = true) {
			// Drawn at scale 50 in icon mode. The feature flag is on, but with feature left at -1
			// and isIcon set, no feature badge is drawn.
			DrawParts(g, x, y, parts, grade, 50, GetDrawParts(bg, false), false, true);
		}

		public void DrawIcon(Graphics g, float x, float y, Car car, bool level = true) {
			if(car == null) return;
			// px and py keep the unshifted origin for the level badge, because x and y are moved
			// by 9, 12 and then localized.
			float px = x;
			float py = y;
			x += 9f;
			y += 12f;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0f,0f));
			g.BeginLocalCoordination(ref x, ref y); {
				DrawCar(g, x, y, new PaintCar(car, 2, 0, 0, 0), 0, -1);
			}
			// The half-scale matrix is popped before the badge so the badge uses only its own 0.67
			// scale.
			g.EndLocalCoordination(); {
				g.PopMatrix();
				if(car != null && level) {
					float zoom = 0.67f;
					g.PushMatrix(Matrix.Scale(zoom, zoom, 0f, 0f));
					DrawSebIconLevel(g, px - 1f, py + 16f - 6f, car.GetRare(), 0);
					DrawNumImage(g, 82, car.level_, px - 1f + 7f, py + 16f - 6f, 0, 0);
					g.PopMatrix();
				}
			}
		}

		/// <summary>
		/// Same half-scale placement as the Car overload, without any level badge.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, CarData car, bool level = true) {
			if(car == null) return;
			x += 9f;
			y += 12f;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0f,0f));
			g.BeginLocalCoordination(ref x, ref y); {
				DrawCar(g, x, y, new PaintCar(car, 1, -1, -1, false, 0, 0, 0, 0), 0, -1);
			}
			g.EndLocalCoordination(); {
				g.PopMatrix();
			}
		}

		/// <summary>
		/// Draws an already built PaintCar with the same half-scale placement as the Car overload.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, PaintCar car, bool level = true) {
			x += 9f;
			y += 12f;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f,0.5f,0f,0f));
			g.BeginLocalCoordination(ref x, ref y); {
				DrawCar(g, x, y, car, 0, -1);
			}
			g.EndLocalCoordination(); {
				g.PopMatrix();
			}
		}

		public void DrawIcon(Graphics g, float x, float y, CarKit car, bool level = true) {
			// The box and car are drawn at 0.38 scale through the copies tx and ty. This keeps x,
			// y and px, py in unscaled coordinates for the grade and level badges.
			x -= 3f;
			float px = x;
			float py = y;
			float tx = x;
			float ty = y;
			g.PushMatrix(Matrix.ScaleTemporary(0.38f,0.38f,0f,0f));
			g.BeginLocalCoordination(ref tx, ref ty); {
				resCom_.DrawSebAnchor(g, tx, ty, 99, car.GetBox(), 17);
				DrawCar(g, tx + 25f - 2f, ty + 34f, new PaintCar(car, 4, 0, 0, 0, 0), 0, -1);
			}
			g.EndLocalCoordination(); {
				g.PopMatrix();
			}
			// The grade badge shows only when grade_ is above zero, and it is drawn at half scale.
			if(car != null && car.grade_ > 0) {
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				resCom_.DrawSebAnchor(g, x + 20f, y + 1f, 133, car.grade_, 4);
				g.PopMatrix();
			}
			if(car != null && level) {
				float zoom = 0.67f;
				g.PushMatrix(Matrix.Scale(zoom, zoom, 0f, 0f));
				DrawSebIconLevel(g, px - 1f, py + 16f - 6f, car.GetData().rare_, 0);
				DrawNumImage(g, 82, car.level_, px - 1f + 7f, py + 16f - 6f, 0, 0);
				g.PopMatrix();
			}
		}

		public void DrawPartsShadow(Graphics g, float x, float y, Parts parts, int scaleRatio = 100, bool center = true, int isIocn = -1) {
			// With integer math, scaleRatio 50 gives a cell of 16 and a zoom of 0.5. Placement
			// follows the same rule as DrawParts, so the shadow lines up with a part drawn with
			// the same arguments.
			int scale = 32 * scaleRatio / 100;
			float zoom = scaleRatio / 100f;
			g.PushMatrix(Matrix.ScaleTemporary(zoom,zoom,0f,0f));
			g.BeginLocalCoordination(ref x, ref y);

			PartsData parts_ = null;
			if(parts != null)
				parts_ = parts.GetData();
			float _x = x;
			float _y = y;
			// center moves the origin left by half the scaled cell and up by 30.
			if(center) {
				_x -= scale / 2;
				_y -= 30;
			}
			float x2 = x;
			float y2 = y;
			if(!center && parts != null) {
				// Taking s as x, y, width, height, a rect {2, 4, 20, 10} gives x2 = x - 2 + 16 -
				// 10 = x + 4 and y2 = y - 4 + 16 - 5 = y + 7. That puts the rect's middle at 16,
				// 16 from the origin.
				short[] s = resParts_.seb[0].GetBoundingRect(parts.GetImage());
				x2 = x - s[0] + 16 - s[2] / 2;
				y2 = _y - s[1] + 16 - s[3] / 2;
			}
			if(parts_ != null && parts_.shadowImage_ != -1) {
				// shadowSX_ and shadowSY_ are percentages, and the scale is taken about x2, y2.
				g.PushMatrix(Matrix.ScaleTemporary(parts_.shadowSX_ / 100f, parts_.shadowSY_ / 100f, x2, y2));
				resCom_.DrawSeb(g, x2, y2, 70, parts_.shadowImage_);
				g.PopMatrix();
			}
			g.EndLocalCoordination();
			g.PopMatrix();
		}

		/// <summary>
		/// Bits are 1 parts, 2 shadow, 4 background, 8 grade and 16 feature, so the defaults give
		/// 31. DrawParts defaults to 255, which includes all of them.
		/// </summary>
		public int GetDrawParts(bool bg = true, bool shadow = true, bool parts = true, bool grade = true, bool feature = true) {
			int flags = 0;
			if(bg) flags |= 4;
			if(shadow) flags |= 2;
			if(parts) flags |= 1;
			if(grade) flags |= 8;
			if(feature) flags |= 16;
			return flags;
		}

		/// <summary>
		/// A null Parts passes null data, grade 0 and feature -1, so only the empty background
		/// frame can appear.
		/// </summary>
		public int[] DrawParts(Graphics g, float x, float y, Parts parts, int scaleRatio = 100, int drawFlag = 255, bool center = false, bool isIcon = false) {
			PartsData partsData = null;
			int feature = -1;
			if(parts != null) {
				partsData = parts.GetData();
				feature = parts.feature_;
			}
			return DrawParts(g, x, y, partsData, parts == null ? 0 : parts.grade_, scaleRatio, drawFlag, center, isIcon, feature);
		}

		public int[] DrawParts(Graphics g, float x, float y, PartsData parts, int grade, int scaleRatio = 100, int drawFlag = 255, bool center = false, bool isIcon = false, int feature = -1) {
			// _x, _y is the 32-unit cell (moved when center is set), x2, y2 is the sprite origin,
			// and x3, y3 is the badge position. All three are local coordinates under the zoom
			// matrix.
			int scale = 32 * scaleRatio / 100;
			float zoom = scaleRatio / 100f;

			// ls is iconScale_ as a fraction and applies only in icon mode. It scales shadow and
			// sprite sizes and offsets, but not the cell placement.
			float ls = 1f;
			if(isIcon && parts != null) {
				ls = parts.iconScale_ / 100f;
			}

			g.PushMatrix(Matrix.ScaleTemporary(zoom, zoom, 0f,0f));
			g.BeginLocalCoordination(ref x, ref y);

			float _x = x;
			float _y = y;
			if(center) {
				_x -= scale / 2;
				_y -= 30;
			}
			float x2 = x;
			float y2 = y;
			if(!center && parts != null) {
				short[] s = resParts_.seb[0].GetBoundingRect(parts.image_);
				x2 = x - s[0] + 16 - s[2] / 2;
				y2 = _y - s[1] + 16 - s[3] / 2;
			}

			// x3 and y3 are fixed before the image offsets are added, so the badges don't move
			// with imageX_ or iconX_.
			float x3 = x2 + 18, y3 = y2 + 6;
			if(parts != null) {
				if(!isIcon) {
					x2 += parts.imageX_;
					y2 += parts.imageY_;
				}
				else {
					x2 += parts.iconX_;
					y2 += parts.iconY_;
				}
			}
			if(BitUtil.Check(drawFlag, 4)) {
				// Frame 0 is drawn when there is no part, and frame 1 otherwise.
				resCom_.DrawSeb(g, _x, _y, 69, parts == null ? 0 : 1);
			}

			// Clips to the 30x30 inside of the background so the shadow and sprites stay within
			// its border. The same flag pops the clip below, keeping push and pop matched.
			if(BitUtil.Check(drawFlag, 4)) g.ClipRect(_x + 1, _y + 1, 30, 30, true);
			if(BitUtil.Check(drawFlag, 2) && parts != null && parts.shadowImage_ != -1) {
				// The shadow is translated to x2, y2 and then scaled, so its scale is applied
				// about that point. The render mode is reset right after the shadow is drawn.
				g.PushMatrix(Matrix.TranslateTemporary(x2, y2));
				g.PushMatrix(Matrix.ScaleTemporary(parts.shadowSX_ * ls / 100f, parts.shadowSY_ * ls / 100f, 0f, 0f));
				g.SetRenderMode(1, 128, 128);
				resCom_.DrawSeb(g, 0, 0, 70, parts.shadowImage_);
				g.SetRenderMode();
				g.PopMatrix();
				g.PopMatrix();
			}

			if(parts != null && BitUtil.Check(drawFlag, 1)) {
				// Each sprite row is drawn scaled by ls, and rows with a negative image index are
				// skipped. As used here, s[1] is the image, s[2] and s[3] the source position,
				// s[4] and s[5] the size, and s[6] and s[7] the offset.
				int[][] partsparams = resParts_.seb[0].GetSprites(parts.image_);
				foreach(int[] s in partsparams) {
					if(s[1] < 0) continue;
					g.DrawScaledImage(resParts_.img[s[1]], x2 + s[6] * ls, y2 + s[7] * ls, s[4] * ls, s[5] * ls, s[2],  s[3], s[4], s[5]);
				}
			}
			if(BitUtil.Check(drawFlag, 4)) g.PopClip();

			if(parts != null && BitUtil.Check(drawFlag, 8)) {
				// In icon mode the grade sits at the cell's right edge (_x + 32) at its top.
				// Otherwise it sits at x3, y3 with anchor flags 4 | 64.
				if(isIcon) {
					x3 = _x + 32;
					y3 = _y;
					DrawGrade(g, x3, y3, parts, grade, 4);
				}
				else
					DrawGrade(g, x3, y3, parts, grade, 4 | 64);
				// y3 moves up 11 so that a feature badge drawn next stacks above the grade.
				y3 -= 11;
			}

			// Never drawn in icon mode, because the Parts DrawIcon overload draws the feature
			// itself at 0.34 scale.
			if(parts != null && feature != -1 && BitUtil.Check(drawFlag, 16) && !isIcon) {
				resCom_.DrawSebAnchor(g, x3, y3, 162, feature, 4 | 64);
			}
			
			g.EndLocalCoordination();
			g.PopMatrix();
			return DrawParts_Result;
		}

		public void DrawIcon(Graphics g, float x, float y, DataPack data, int anchor = 0) {
			// Type codes other than 1, 3, 4, 9, 11, 14, 15 and 16 draw nothing.
			if(data == null) return;
			int SIZE = 16;
			// The 16x16 box is placed by anchor. Under a local matrix, the anchor shift is pushed
			// as a translation and x, y are kept. Otherwise the shifted position is passed on
			// directly. The same CheckLocalMatrix test decides the pop at the end.
			float[] apos = Graphics.GetAnchorPositionF(x, y, SIZE, SIZE, anchor);
			if(g.CheckLocalMatrix()) {
				g.PushMatrix(Matrix.Translate(apos[0]-x, apos[1]-y));
				apos[0] = x;
				apos[1] = y;
			}
			if(data.type_ == 1) {
				Parts parts = data.Get<Parts>();
				DrawIcon(g, apos[0], apos[1], parts, false, true);
			}
			else if(data.type_ == 3) {
				Car car = data.Get<Car>();
				DrawIcon(g, apos[0], apos[1], car);
			}
			else if(data.type_ == 9) {
				CarKit car = data.Get<CarKit>();
				DrawIcon(g, apos[0], apos[1], car);
			}
			else if(data.type_ == 4) {
				ItemData item = data.Get<ItemData>();
				int[] sp = resCom_.seb[8].GetSprite(item.GetIcon(), 0);
				// Items whose sprite frame is 16 or more wide are moved one unit up and left.
				if(sp[4] >= 16) {
					apos[0]--;
					apos[1]--;
				}
				DrawIcon(g, apos[0], apos[1], item, false);
			}
			else if(data.type_ == 14) {
				BodyStyleData style = data.Get<BodyStyleData>();
				resCom_.DrawSeb(g, apos[0] + 1, apos[1] + 1, 8, style.icon_);
			}
			else if(data.type_ == 15) {
				PartsTypeData partsType = data.Get<PartsTypeData>();
				resCom_.DrawSeb(g, apos[0] + 1, apos[1] + 1, 8, partsType.icon_);
			}
			else if(data.type_ == 16) {
				SponsorData sponsor = data.Get<SponsorData>();
				DrawIcon(g, apos[0], apos[1], sponsor);
			}
			else if(data.type_ == 11) {
				TechnologyData tech = data.Get<TechnologyData>();
				// Technology icons are shrunk to 0.89 and drawn 6 units left.
				g.PushMatrix(Matrix.ScaleTemporary(0.89f, 0.89f, 0, 0));
				DrawIcon(g, apos[0] - 6, apos[1], tech);
				g.PopMatrix();
			}
			if(g.CheckLocalMatrix()) {
				g.PopMatrix();
			}
		}

		public void DrawCarGauge(Graphics g, int x, int y, int w, int speckId, int value, int add = 0) {

			// The frame is a left cap, a right cap at w - 2, and a middle repeated over w - 4.
			resCom_.DrawSeb(g, x, y, 67, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 67, 2);
			if(w-4 > 0) DrawSebRepeat(g, resCom_, x+2, y, 67, 1, w-4);

			// Most specs map onto 80 to 999, while speckId 18 and 19 map onto 0 to RANK_MAX. The
			// fill width comes from Graph.Easing over that range.
			int maxValue = 999;
			int valueMin = 80;
			if(speckId == 18 || speckId == 19) {
				maxValue = RANK_MAX;
				valueMin = 0;
			}

			// 背景色
			int color = 3;
			// Fill frames by speckId are 1 to 3, 2 to 4, 3 to 7, 18 to 6 and 19 to 5. Any other id
			// uses 3.
			if(speckId == 1) color = 3;
			if(speckId == 2) color = 4;
			if(speckId == 3)   color = 7;
			if(speckId == 18)   color = 6;
			if(speckId == 19)   color = 5;
			int w2 = 0;
			// A value of zero or less draws no fill.
			if(value > 0) w2 = Graph.Easing(1, w-4, maxValue, value, valueMin);
			if(w2 > 0) {
				DrawSebRepeat(g, resCom_, x+2, y+2, 67, color, w2);
			}
		}

		public void DrawGauge(Graphics g, int x, int y, int w, long value, long max, int color) {
			y++;
			// A max of zero or less becomes value = max = 1, which is a full gauge.
			if(max <= 0) {
				value = max = 1;
			}
			value = Clamp(value, 0, max);
			int w2 = 0;
			if(max > 0) {
				// Example: w 54, value 30 and max 120 fill 30 * 50 / 120 = 12 units. The product
				// is computed as long before dividing.
				w2 = (int)(value * (w-4) / max);
			}
			resCom_.DrawSeb(g, x, y, 71, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 71, 1);
			if(w-4 > 0) DrawSeb(g, x+2, y, resCom_.seb[71], resCom_.img, 2, 1000, 1000, w-4, -1);
			if(w2 > 0) DrawSeb(g, x+2, y+1, resCom_.seb[71], resCom_.img, 3 + color, 1000, 1000, w2, -1);
		}

		public void DrawWeight(Graphics g, int weight, int x, int y, int anchor = 0, bool red = false) {
			// The try/finally ends local coordinates even if drawing throws.
			g.BeginLocalCoordination(ref x, ref y);
			try {
				short[] rect = resCom_.seb[72].GetBoundingRect(0);
				int w2 = rect[2];

				// weight is in tenths. For 1234, the whole part 123 is drawn with 3 digit widths,
				// then a 2 unit gap, then 4, then unit frame 11. The box anchored is w + 2 + one
				// digit width.
				int w = w2 * Util.GetNumFigures(weight/10);
				int wk = w + 2 + w2;

				int[] p = Graphics.GetAnchorPosition(x, y, wk, rect[3], anchor);

				DrawNumImage(g, 72, weight/10, p[0], p[1], 0 ,0);
				DrawNumImage(g, 72, weight%10, p[0] + w + 2, p[1], 0 ,0);
				resCom_.DrawSebAnchor(g, p[0] + w + 4, p[1], 72, 11, 4);
			}
			finally {
				g.EndLocalCoordination();
			}
		}

		public void DrawSebGauge(Graphics g, float x, float y, int w, int sebId, long value, long max, int head = 0, int gaugeHead = 3) {
			// A max of zero or less becomes value = max = 100, which is a full gauge.
			if(max <= 0) {
				value = max = 100;
			}
			Seb seb = resCom_.seb[sebId];
			Image[] img = resCom_.img;
			// Frames head, head + 1 and head + 2 are the left cap, the repeated middle and the
			// right cap. The fill frame head + gaugeHead is centered vertically within the middle
			// frame's height.
			int h = seb.GetSprite(head + 1, 0)[5];
			int w2 = seb.GetSprite(head, 0)[4];
			int w3 = seb.GetSprite(head + 2, 0)[4];
			seb.DrawFrame(g, x, y, img, head + 0, -1);
			seb.DrawFrame(g, x + w - w3, y, img, head + 2, -1);

			DrawSebRepeat(g, resCom_, x + w2, y, sebId, head + 1, w - w2 - w3);
			
			y += (h - seb.GetSprite(head + 3, 0)[5])/2;
			int w4 = 0;
			if(value > 0) w4 = (int)Graph.Easing(1, w-w2-w3, max, value, 0);
			if(w4 > 0) {
				DrawSebRepeat(g, resCom_, x + w2, y, sebId, head + gaugeHead, w4);
			}
		}

		public string GetWeight(int weight, int decimalFig = 2) {
			// The value after ChangeMeasurementSystem is read as hundredths. For w 12345, dec is
			// "45" and is trimmed to decimalFig digits: 2 gives "123.45 kg", 1 gives "123.4 kg"
			// and 0 gives "123 kg". The sign comes from the original weight, since w is made
			// positive first.
			int w = Math.Abs(weight);
			string unit = "kg";
			w = (int)ChangeMeasurementSystem(w, unit);
			string dec = StringUtil.FormatString("" + (w % 100), 2, '0');
			for(;decimalFig<dec.Length;dec=dec.Remove(dec.Length - 1));
			if(dec.Length > 0) dec = "."+dec;
			string str = (w/100) + dec;
			if(weight < 0) str = "-" + str;

			str = str + " " + unit;
			return str;
		}

		public string GetFuelText(int fuelCost) {
			// Formatting is delegated to itemData_[3].
			return itemData_[3].GetNumText(fuelCost);
		}

		public void DrawSebRepeat(Graphics g, ResourceManager res, float x, float y, int seb, int frame, float width) {
			// Tiles the frame horizontally at its own height. A width of 50 with a frame 16 wide
			// draws 16, 16, 16 and a final slice of 2. A width of zero or less draws nothing.
			int[] sp = res.seb[seb].GetSprite(frame, 0);
			while(width > 0) {
				float len = ClampMax(width, sp[4]);
				g.DrawImage(res.img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], (int)len, sp[5]);
				width -= len;
				x += len;
			}
		}

		public void DrawSebRepeat(Graphics g, ResourceManager res, float x, float y, int seb, int frame, float width, float height) {
			int[] sp = res.seb[seb].GetSprite(frame, 0);
			DrawSebRepeat(g, res, x, y, sp, frame, width, height);
		}

		public void DrawSebRepeat(Graphics g, ResourceManager res, float x, float y, int[] sp, int frame, float width, float height) {
			// -1 means one frame's width or height. Tiles fill row by row, and the last column and
			// row are cut to fit.
			if(width == -1) width = sp[4];
			if(height == -1) height = sp[5];
			bririlin.unity.ui.Image img = res.img[sp[1]];

			for(float oY = 0; oY < height; ) {
				float lenY = ClampMax(height - oY, sp[5]);
				for(float oX = 0; oX < width; ) {
					float lenX = ClampMax(width - oX, sp[4]);
					g.DrawImage(img, x + oX + sp[6], y + oY + sp[7], sp[2], sp[3], (int)lenX, (int)lenY);
					oX += lenX;
				}
				oY += lenY;
			}
		}

		public void DrawSeb3Piece(Graphics g, ResourceManager res, float x, float y, int seb, int head, int width, int anchor = 0) {
			// width is the total width. Height for anchoring comes from head's bounding rect. For
			// example, width 40 with caps 6 and 6 leaves a middle of 28. The middle is drawn only
			// if it is positive.
			int h = res.seb[seb].GetBoundingRect(head)[3];

			float[] ap = Graphics.GetAnchorPositionF(x, y, width, h, anchor);

			int w1 = res.seb[seb].GetSprite(head, 0)[4];
			int w3 = res.seb[seb].GetSprite(head + 2, 0)[4];
			res.DrawSeb(g, ap[0], ap[1], seb, head);
			res.DrawSeb(g, ap[0] + width - w3, ap[1], seb, head + 2);

			width -= w1 + w3;

			if(width > 0) {
				DrawSebRepeat(g, res, ap[0] + w1, ap[1], seb, head + 1, width);
			}
		}

		public bool Check(int bit) {
			// True if any bit of the mask is set in save_.ints[6].
			return (save_.ints[6] & bit) != 0;
		}
		
		public void On(int bit) {
			save_.ints[6] |= bit;
			// Only characters that are not null, have flag 8 and have no team count. If none of
			// them already holds an offer, one random CheckOfferPass candidate gets AddOfferList.
			// So each On(16) call adds at most one offer, and adds none once any offer exists.
			if((bit & 16) != 0) {
				// 適正する可能性のあるライバルのリストをつくる
				java.util.Vector chrs = new java.util.Vector();
				int cntCurrent = 0;
				for(int i=0; i<characters_.Length; i++) {
					Character chr = characters_[i];
					if(chr == null || !chr.Check(8L) || chr.team_ != null) continue;
					if(chr.CheckOffer()) {
						cntCurrent++;
					}
					else if(chr.CheckOfferPass()) {
						chrs.AddElement(chr);
					}
				}
				// まだ何もオファがないのなら、ランダムにリストから決定する
				if(cntCurrent == 0 && chrs.Size() > 0) {
					Character chr = ((Character)chrs.ElementAt(Util.Random(chrs.Size())));
					chr.AddOfferList();
				}
			}
			if((bit & 128) != 0) { // 工場をダイナミックにする
				frmGame_.UpdateFactoryObjects();
			}
			if((bit & FLAG_ANALAYZE) != 0) {
				// Stamps save_.lngs[15] with the current time.
				save_.lngs[15] = GetTimeMillis();
			}
		}

		public void Off(int bit) {
			// Clears bits only; On's side effects are not undone.
			save_.ints[6] &= ~bit;
		}

		/// <summary>
		/// Returns 1 for a car or kit pack with the car's body style, and 1 for a parts pack of the
		/// same parts type (compared by reference). An item returns its own table value, and
		/// everything else returns 0.
		/// </summary>
		public int GetComposeCompatible(Car car, Parts parts, DataPack data) {
			if(data == null) return 0;
			if(data.type_ == 3 || data.type_ == 9) {
				int bodyStyle = -1;
				if(data.type_ == 3) {
					bodyStyle = data.Get<Car>().GetData().bodyStyle_;
				}
				else if(data.type_ == 9) {
					bodyStyle = data.Get<CarKit>().GetData().bodyStyle_;
				}
				if(car != null && car.GetData().bodyStyle_ == bodyStyle) return 1;
			}
			else if(data.type_ == 1) {
				Parts other = data.Get<Parts>();
				if(parts != null && (object)parts.GetPartsType() == (object)other.GetPartsType()) return 1;
			}
			else if(data.type_ == 4) {
				ItemData item = data.Get<ItemData>();
				// Indexed by the part's type id. With no parts, the item's car value is used
				// instead.
				if(parts != null) return item.composeCompatibleParts_[(int)parts.GetPartsType().id_];
				return item.composeCompatibleCar_;
			}
			return 0;
		}
	}
}
