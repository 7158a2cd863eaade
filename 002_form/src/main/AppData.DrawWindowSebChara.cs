/*
 * Draws window chrome, framed and rounded boxes, bevelled panels and sprite graphics for AppData,
 * directly onto a Graphics. The sprite helpers walk the records a Seb returns for a frame; in each
 * record, index 1 selects the image (negative means skip), 2 and 3 give the source position, 4 and
 * 5 the size, 6 and 7 the draw offset, and 8 and 9 the flip bits. The scaling DrawSeb returns its
 * measurements in the shared drawSeb_tmp array, which the next call overwrites. DrawCar turns a
 * Human's speed, group and car state into PaintCar and PaintChara values and passes them to the
 * PaintCar overload. DrawChara remaps the sprite set from character flags, draws any aura, then
 * draws each layer with head, body or resource images and an optional cap.
 */
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.graph;
using java.lang;
using game.map;
using data;
using game;
using game.paint;
using cfg;
using java.io;
using form;
using bririlin.unity.util;

namespace main{	
	public partial class AppData : SaveRecorder
	{
		
		/// <summary>
		/// Centers a GWidth by GHeight window on the configured screen, shifted down by GTop, and
		/// draws a title bar with T_S as its label.
		/// </summary>
		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S, int offsetX = 0, int offsetY = 0)
		{
			T_S = Language.TranslateSoftLabel(T_S);
			// The text before the last space is translated on its own and the tail is kept, so for
			// "Save 3" only "Save" is looked up and " 3" is re-appended. The label is only
			// replaced when the lookup changes the text.
			int spaceIndex = T_S.LastIndexOf(' ');
			if (spaceIndex != -1)
			{
                string value = StringEx.SubstringJ(T_S, 0, spaceIndex);
				string text = Language.TranslateText(value, true);
				if (value != text)
				{
					T_S = text + StringEx.SubstringJ(T_S, spaceIndex);
				}
			}
			Font font = g.GetFont(null);
			int screenWidth = MyConfig.SCREEN_WIDTH;
			int screenHeight = MyConfig.SCREEN_HEIGHT;
			// For example, a 240-wide screen and GWidth 200 give left = 120 - 100 = 20.
			int left = screenWidth / 2 - GWidth / 2 + offsetX;
			int top = screenHeight / 2 - GHeight / 2 + GTop + offsetY;
			g.SetColor(Graphics.GetColorOfRGB(28, 28, 28));
			// Dark outline one pixel outside the light body fill, so the border does not cover the
			// window contents.
			g.DrawRect((float)(left - 1), (float)(top - 2), (float)(GWidth + 1), (float)(GHeight + 2));
			g.SetColor(Graphics.GetColorOfRGB(245, 245, 245));
			g.FillRect((float)left, (float)(top - 1), (float)GWidth, (float)GHeight);
			g.SetColor(Graphics.GetColorOfRGB(57, 57, 57));
			// 17-pixel title bar outline. The sprite below is drawn at full scale, but with its
			// width forced to GWidth - 2 so it spans the bar.
			g.DrawRect((float)left, (float)(top - 1), (float)(GWidth - 1), 17f);
			this.DrawSeb(g, (float)(left + 1), (float)top, this.resCom_.seb[6], this.resCom_.img, this.windowTitle_, 1000, 1000, GWidth - 2, -1);
			g.SetColor(Graphics.GetColorOfRGB(222, 222, 222));
			// Light one-pixel edges along the bottom, and along the right side below the 18-pixel
			// title area.
			g.FillRect((float)(left + 1), (float)(top - 1 + GHeight), (float)(GWidth - 1), 1f);
			g.FillRect((float)(left + GWidth - 1), (float)(top + 18), 1f, (float)(GHeight - 18 - 1));
			// The label is light by default; title frame 1 switches it to black.
			g.SetColor(Graphics.GetColorOfRGB(245, 255, 241));
			if (this.windowTitle_ == 1)
			{
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			}
			// The label is centered on x = 120 plus offsetX, not on the window's own left edge.
			g.DrawString(T_S, (float)(120 - font.StringWidth(T_S) / 2 + offsetX), (float)(screenHeight / 2 - GHeight / 2 - 1 + GTop + 3 + offsetY));
		}
		
		/// <summary>
		/// Uses corner frames 0 to 3.
		/// </summary>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
		{
			this.DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}
		
		/// <summary>
		/// White box with two grey inner outlines. Corner frames head, head+1, head+2 and head+3 go
		/// at the top-left, top-right, bottom-right and bottom-left, anchored on the BoxX2/BoxY2
		/// edge coordinates.
		/// </summary>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			int width = BoxX2 - BoxX1;
			int height = BoxY2 - BoxY1;
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect((float)BoxX1, (float)BoxY1, (float)width, (float)height);
			g.SetColor(Graphics.GetColorOfRGB(204, 204, 204));
			g.DrawRect((float)BoxX1, (float)BoxY1, (float)(width - 1), (float)(height - 1));
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			g.DrawRect((float)(BoxX1 + 1), (float)(BoxY1 + 1), (float)(width - 2 - 1), (float)(height - 2 - 1));
			this.resCom_.seb[2].DrawFrame(g, (float)BoxX1, (float)BoxY1, this.resCom_.img, head, -1);
			this.resCom_.seb[2].DrawFrame(g, (float)BoxX2, (float)BoxY1, this.resCom_.img, head + 1, -1);
			this.resCom_.seb[2].DrawFrame(g, (float)BoxX2, (float)BoxY2, this.resCom_.img, head + 2, -1);
			this.resCom_.seb[2].DrawFrame(g, (float)BoxX1, (float)BoxY2, this.resCom_.img, head + 3, -1);
		}
		
		/// <summary>
		/// Outlines a rounded rectangle with four straight edges trimmed by r at each end, plus
		/// four 90-degree arcs. Start angles of 90, 180, 0 and 270 give the top-left, bottom-left,
		/// top-right and bottom-right corners.
		/// </summary>
		public void DrawArcRect(Graphics g, int x, int y, int w, int h, int r)
		{
			g.DrawLine((float)x, (float)(y + r), (float)x, (float)(y + h - r), 1f);
			g.DrawLine((float)(x + w), (float)(y + r), (float)(x + w), (float)(y + h - r), 1f);
			g.DrawLine((float)(x + r), (float)y, (float)(x + w - r), (float)y, 1f);
			g.DrawLine((float)(x + r), (float)(y + h), (float)(x + w - r), (float)(y + h), 1f);
			g.DrawArc((float)x, (float)y, (float)(r * 2), (float)(r * 2), 90f, 90f, 1f);
			g.DrawArc((float)x, (float)(y + h - r * 2), (float)(r * 2), (float)(r * 2), 180f, 90f, 1f);
			g.DrawArc((float)(x + w - r * 2), (float)y, (float)(r * 2), (float)(r * 2), 0f, 90f, 1f);
			g.DrawArc((float)(x + w - r * 2), (float)(y + h - r * 2), (float)(r * 2), (float)(r * 2), 270f, 90f, 1f);
		}
		
		/// <summary>
		/// Fills a rounded rectangle with four edge strips and a center block, which together cover
		/// everything except the corners, and then four quarter pies. For w=20, h=10, r=3 the
		/// center block is 14 by 4.
		/// </summary>
		public void FillArcRect(Graphics g, int x, int y, int w, int h, int r)
		{
			int diameter = r * 2;
			g.FillRect((float)x, (float)(y + r), (float)r, (float)(h - diameter));
			g.FillRect((float)(x + w - r), (float)(y + r), (float)r, (float)(h - diameter));
			g.FillRect((float)(x + r), (float)y, (float)(w - diameter), (float)r);
			g.FillRect((float)(x + r), (float)(y + h - r), (float)(w - diameter), (float)r);
			g.FillRect((float)(x + r), (float)(y + r), (float)(w - diameter), (float)(h - diameter));
			g.FillArc((float)x, (float)y, (float)(r * 2), (float)(r * 2), 90f, 90f);
			g.FillArc((float)x, (float)(y + h - r * 2), (float)(r * 2), (float)(r * 2), 180f, 90f);
			g.FillArc((float)(x + w - r * 2), (float)y, (float)(r * 2), (float)(r * 2), 0f, 90f);
			g.FillArc((float)(x + w - r * 2), (float)(y + h - r * 2), (float)(r * 2), (float)(r * 2), 270f, 90f);
		}
		
		/// <summary>
		/// The fill is inset by one pixel and the outline uses w-1 and h-1, so the outline spans x
		/// to x+w-1 and frames the fill exactly.
		/// </summary>
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int r0, int g0, int b0, int r1, int g1, int b1)
		{
			g.SetColor(Graphics.GetColorOfRGB(r0, g0, b0));
			this.FillArcRect(g, x + 1, y + 1, w - 2, h - 2, r);
			g.SetColor(Graphics.GetColorOfRGB(r1, g1, b1));
			this.DrawArcRect(g, x, y, w - 1, h - 1, r);
		}
		
		/// <summary>
		/// Same layout as the RGB overload, but the two colors are passed as ready-made color
		/// values.
		/// </summary>
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int color1, int color2)
		{
			g.SetColor(color1);
			this.FillArcRect(g, x + 1, y + 1, w - 2, h - 2, r);
			g.SetColor(color2);
			this.DrawArcRect(g, x, y, w - 1, h - 1, r);
		}
		
		/// <summary>
		/// colors needs at least four RGB rows: row 0 is the outer outline, row 2 the top and left
		/// highlight, row 3 the bottom and right shadow, and row 1 the interior fill.
		/// </summary>
		public void Draw3DBox(Graphics g, int offset_x, int offset_y, int width, int height, int[][] colors)
		{
			int outerX = offset_x;
			int outerY = offset_y;
			int outerW = width;
			int outerH = height;
			g.SetColor(Graphics.GetColorOfRGB(colors[0][0], colors[0][1], colors[0][2]));
			g.DrawRect((float)outerX, (float)outerY, (float)(outerW - 1), (float)(outerH - 1));
			int x = offset_x + 1;
			int y = offset_y + 1;
			int innerW = width - 2;
			int innerH = height - 2;
			g.SetColor(Graphics.GetColorOfRGB(colors[2][0], colors[2][1], colors[2][2]));
			g.DrawLine((float)x, (float)y, (float)(x + innerW - 1), (float)y, 1f);
			g.DrawLine((float)x, (float)(y + 1), (float)x, (float)(y + innerH - 2), 1f);
			g.SetColor(Graphics.GetColorOfRGB(colors[3][0], colors[3][1], colors[3][2]));
			g.DrawLine((float)x, (float)(y + innerH - 1), (float)(x + innerW - 1), (float)(y + innerH - 1), 1f);
			g.DrawLine((float)(x + innerW - 1), (float)(y + 1), (float)(x + innerW - 1), (float)(y + innerH - 2), 1f);
			int x2 = offset_x + 2;
			int y2 = offset_y + 2;
			int width2 = width - 4;
			int height2 = height - 4;
			g.SetColor(Graphics.GetColorOfRGB(colors[1][0], colors[1][1], colors[1][2]));
			g.FillRect((float)x2, (float)y2, (float)width2, (float)height2);
		}
		
		/// <summary>
		/// Compares by reference against the form FormManager reports as topmost.
		/// </summary>
		public bool IsTopForm(FormBase formBase)
		{
			FormManager instance = FormManager.GetInstance();
			return formBase == instance.GetTopForm();
		}
		
		public bool IsTopForm(int subFormType)
		{
			FormManager instance = FormManager.GetInstance();
			FormBase topForm = instance.GetTopForm();
			// The cast to SubForm happens only after the id check confirms form id 5, because &&
			// short-circuits.
			return topForm.GetId() == 5 && ((SubForm)topForm).type_ == subFormType;
		}
		
		/// <summary>
		/// Scans every managed form by index and returns true at the first SubForm of the given
		/// type.
		/// </summary>
		public bool IsContainsForm(int subFormType)
		{
			FormManager instance = FormManager.GetInstance();
			for (int i = 0; i < instance.GetFormsNum(); i++)
			{
				FormBase form = instance.GetForm(i);
				if (form.GetId() == 5 && ((SubForm)form).type_ == subFormType)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Passing -1 for both limits makes each sprite use its own width and height.
		/// </summary>
		public float[] DrawSeb(Graphics g, float x, float y, Seb seb, Image[] imgs, int frame, int w1000, int h1000)
		{
			return this.DrawSeb(g, x, y, seb, imgs, frame, w1000, h1000, -1, -1);
		}
		
		/// <summary>
		/// w1000 and h1000 are per-mille scales. maxWidth and maxHeight, when not -1, replace the
		/// sprite's own size. g may be null, in which case the sprites are only measured and
		/// nothing is drawn.
		/// </summary>
		public float[] DrawSeb(Graphics g, float x, float y, Seb seb, Image[] imgs, int frame, int w1000, int h1000, int maxWidth, int maxHeight)
		{
			this.drawSeb_tmp[0] = x;
			this.drawSeb_tmp[1] = y;
			this.drawSeb_tmp[2] = 0f;
			this.drawSeb_tmp[3] = 0f;
			w1000 = Clamp(w1000, 0, 1000);
			h1000 = Clamp(h1000, 0, 1000);
			// A zero scale draws nothing and returns x, y, 0, 0 in the shared array.
			if (w1000 <= 0 || h1000 <= 0)
			{
				return this.drawSeb_tmp;
			}
			int count = 0;
			foreach (int[] patt in seb.GetSprites(frame))
			{
				if (patt[1] >= 0)
				{
					int srcWidth = maxWidth;
					int srcHeight = maxHeight;
					if (srcWidth == -1)
					{
						srcWidth = patt[4];
					}
					if (srcHeight == -1)
					{
						srcHeight = patt[5];
					}
					Image image = imgs[patt[1]];
					// With a width of 32 and w1000 500: 31*500/1000 = 15, plus 1 gives 16. The
					// minus-one/plus-one keeps any nonzero scale at least one pixel.
					int drawWidth = (srcWidth - 1) * w1000 / 1000;
					int drawHeight = (srcHeight - 1) * h1000 / 1000;
					if (w1000 > 0)
					{
						drawWidth++;
					}
					if (h1000 > 0)
					{
						drawHeight++;
					}
					if (g != null)
					{
						// The image is stretched only when the requested size exceeds the sprite's
						// own size. That can happen only through maxWidth or maxHeight, since the
						// scale never exceeds 1000. Otherwise a drawWidth by drawHeight crop of
						// the source is drawn unscaled.
						if (patt[4] < drawWidth || patt[5] < drawHeight)
						{
							g.DrawScaledImage(image, x + (float)patt[6], y + (float)patt[7], drawWidth, drawHeight, patt[2], patt[3], ClampMax(drawWidth, patt[4]), ClampMax(drawHeight, patt[5]));
						}
						else
						{
							g.DrawImage(image, x + (float)patt[6], y + (float)patt[7], patt[2], patt[3], drawWidth, drawHeight);
						}
					}
					float right = x + (float)patt[6] + (float)drawWidth;
					if (this.drawSeb_tmp[0] < right)
					{
						this.drawSeb_tmp[0] = right;
					}
					float bottom = y + (float)patt[7] + (float)drawHeight;
					if (this.drawSeb_tmp[1] < bottom)
					{
						this.drawSeb_tmp[1] = bottom;
					}
					float left = x + (float)patt[6];
					float top = y + (float)patt[7];
					// The first drawn sprite resets the result to its own position and size. Later
					// sprites can only lower the position entries or raise the size entries.
					if (count == 0)
					{
						this.drawSeb_tmp[0] = left;
						this.drawSeb_tmp[1] = top;
						this.drawSeb_tmp[2] = (float)drawWidth;
						this.drawSeb_tmp[3] = (float)drawHeight;
					}
					else
					{
						if (left < this.drawSeb_tmp[0])
						{
							this.drawSeb_tmp[0] = left;
						}
						if (top < this.drawSeb_tmp[1])
						{
							this.drawSeb_tmp[1] = top;
						}
						if ((float)drawWidth > this.drawSeb_tmp[2])
						{
							this.drawSeb_tmp[2] = (float)drawWidth;
						}
						if ((float)drawHeight > this.drawSeb_tmp[3])
						{
							this.drawSeb_tmp[3] = (float)drawHeight;
						}
					}
					count++;
				}
			}
			return this.drawSeb_tmp;
		}
		
		/// <summary>
		/// Draws cell number ucnt to the right of each sprite's source rectangle, within the same
		/// image row.
		/// </summary>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt)
		{
			foreach (int[] patt in seb.GetSprites(frame))
			{
				Image image = imgs[patt[1]];
				// If that cell would reach the image's right edge, the base cell is drawn instead.
				// With a 16-wide cell at x 0 in a 64-wide image, ucnt 2 reads from x 32, but ucnt
				// 3 reaches 64 and falls back to x 0.
				if (patt[2] + ucnt * patt[4] + patt[4] < image.GetWidth())
				{
					g.DrawImage(image, (float)(x + patt[6]), (float)(y + patt[7]), patt[2] + ucnt * patt[4], patt[3], patt[4], patt[5]);
				}
				else
				{
					g.DrawImage(image, (float)(x + patt[6]), (float)(y + patt[7]), patt[2], patt[3], patt[4], patt[5]);
				}
			}
		}
		
		/// <summary>
		/// The same cell stepping as above, but for the single sprite at the given layer.
		/// </summary>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt)
		{
			int[] sprite = seb.GetSprite(frame, layer);
			Image image = imgs[sprite[1]];
			if (sprite[2] + ucnt * sprite[4] + sprite[4] < image.GetWidth())
			{
				g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2] + ucnt * sprite[4], sprite[3], sprite[4], sprite[5]);
			}
			else
			{
				g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}
		
		/// <summary>
		/// Vertical version of DrawSebU: it steps down ucnt-sized cells by sprite height and falls
		/// back to the base cell at the image's bottom edge.
		/// </summary>
		public void DrawSebV(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt)
		{
			foreach (int[] patt in seb.GetSprites(frame))
			{
				Image image = imgs[patt[1]];
				if (patt[3] + vcnt * patt[5] + patt[5] < image.GetHeight())
				{
					g.DrawImage(image, (float)(x + patt[6]), (float)(y + patt[7]), patt[2], patt[3] + vcnt * patt[5], patt[4], patt[5]);
				}
				else
				{
					g.DrawImage(image, (float)(x + patt[6]), (float)(y + patt[7]), patt[2], patt[3], patt[4], patt[5]);
				}
			}
		}
		
		/// <summary>
		/// Draws every layer from the same image. The layer's image index only decides whether the
		/// layer is skipped.
		/// </summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame)
		{
			foreach (int[] patt in seb.GetSprites(frame))
			{
				if (patt[1] >= 0)
				{
					g.DrawImage(img, (float)(x + patt[6]), (float)(y + patt[7]), patt[2], patt[3], patt[4], patt[5]);
				}
			}
		}
		
		/// <summary>
		/// Mirrors only the layout: each layer is placed at x - offset - width. The pixels
		/// themselves are not flipped here.
		/// </summary>
		public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs)
		{
			foreach (int[] patt in seb.GetSprites(frame))
			{
				if (patt[1] >= 0)
				{
					g.DrawImage(imgs[patt[1]], (float)(x - patt[6] - patt[4]), (float)(y + patt[7]), patt[2], patt[3], patt[4], patt[5]);
				}
			}
		}
		
		public void DrawCar(Graphics g, float x, float y, Human human, int dir = -1, int flag = 0)
		{
			// A direction of -1 means the human's own current direction.
			if (dir == -1)
			{
				dir = human.GetDirect();
			}
			Group group = null;
			if (human.belong_ != -1 && this.groups_ != null)
			{
				group = this.groups_[human.belong_];
			}
			// Faster humans divide frame_ by less, so the wheel/body animation advances quicker.
			// For rapid_ 7: 7 >= 6 gives frameDiv 2.
			int frameDiv = 4;
			if (human.rapid_ >= 8f)
			{
				frameDiv = 1;
			}
			else if (human.rapid_ >= 6f)
			{
				frameDiv = 2;
			}
			else if (human.rapid_ >= 3f)
			{
				frameDiv = 3;
			}

            CarData carData;

            if (human.car_ != null)
			{
				carData = human.car_.GetData();
			}
			else
			{
				carData = this.carData_[human.characterIndex_ % 1000];
			}

            int flip = 0;
			int car_y = 0;

			// Outside a race, a grouped human with carFrame_ below 5 takes its flip value from a
			// fixed table, leaves car_y at 0 and keeps the speed divider above.
			if (this.mapRace_ == null && group != null
                && group.carFrame_ < 5)
			{
				int carFrame_ = group.carFrame_;
				if (carFrame_ == 0)
				{
					flip = 5;
				}
				else if (carFrame_ == 1)
				{
					flip = 6;
				}
				else if (carFrame_ == 2)
				{
					flip = 5;
				}
				else if (carFrame_ == 3)
				{
					flip = 4;
				}
				else if (carFrame_ == 4)
				{
					flip = 2;
				}
			}
			else
			{
				// Car id 66 uses frame_ directly as the vertical frame. Other cars use a slower
				// divider from 7 down to 3; the 16384 flag halves it, but not below 2.
				if (carData.id_ == 66)
				{
					car_y = human.frame_;
				}
				else
				{
					frameDiv = 7;
					if (human.rapid_ >= 10f)
					{
						frameDiv = 3;
					}
					else if (human.rapid_ >= 8f)
					{
						frameDiv = 4;
					}
					else if (human.rapid_ >= 6f)
					{
						frameDiv = 5;
					}
					else if (human.rapid_ >= 3f)
					{
						frameDiv = 6;
					}
					if (carData.Check(16384L))
					{
						frameDiv = ClampMin(frameDiv / 2, 2);
					}
					if (carData.id_ == 85)
					{
						frameDiv = 7;
					}
					// For rapid_ 8: frameDiv 4, so car_y = frame_/8. With the 16384 flag, frameDiv
					// becomes 2 and car_y = frame_/4.
					car_y = human.frame_ / (frameDiv * 2);
				}
				flip = (int)human.GetH();
				// A positive GetH value pins car_y to 0, unless the car has the 16384 flag or is
				// id 85.
				if (flip > 0 && !carData.Check(16384L) && carData.id_ != 85)
				{
					car_y = 0;
				}
				// These overrides come after car_y is computed, so they change only the horizontal
				// frame passed to PaintCar.
				if (carData.id_ == 60)
				{
					frameDiv = 1;
				}
				if (carData.id_ == 85)
				{
					frameDiv = 7;
				}
			}
			PaintChara paintChara = PaintChara.New();
			// A driver is painted only when the human has one. Otherwise the default PaintChara
			// carries no character.
			if (human.driver_ != null)
			{
				paintChara.Chara = human.driver_;
				paintChara.HeadDir = human.headDir_;
				paintChara.Flag = flag;
			}
			PaintCar paintCar;
			if (human.car_ != null)
			{
				paintCar = new PaintCar(human.car_, dir, human.frame_ / frameDiv, car_y, flip);
			}
			else
			{
				paintCar = new PaintCar(this.carData_[human.characterIndex_ % 1000], dir, human.color_, -1, false, 0, human.frame_ / frameDiv, car_y, flip);
			}
			if (human.lamp_)
			{
				paintCar.Lamp = true;
			}
			if (human.brakeLamp_)
			{
				paintCar.BrakeLamp = true;
			}
			paintCar.Kers = human.kersFrame_;
			// The velocity is the movement since the positions were last painted.
			paintCar.OldVX = human.x_ - human.oldPaintX_;
			paintCar.OldVY = human.y_ - human.oldPaintY_;
			if (human.startFrames_ > 0)
			{
				paintCar.EffectFrame = human.startFrames_ - 1;
			}
			if (human.IsTransform())
			{
				paintCar.Transform = true;
			}
			paintCar.Shots = human.shots_;
			// Cars 60 and 85 show full down-force, timed by the global loop counter. Other cars
			// pass downForce_ through Graph.Easing between 0 and 255 and are timed by
			// startFrames_.
			if (human.downForce_ > 0)
			{
				if (carData.id_ == 60 || carData.id_ == 85)
				{
					paintCar.DownForce = 255;
					paintCar.DownForceFrame = FormManager.GetInstance().loopCounter_;
				}
				else
				{
					paintCar.DownForce = Graph.Easing(0, 255, 20, human.downForce_, 0);
					paintCar.DownForceFrame = human.startFrames_;
				}
			}
			this.DrawCar(g, x, y, paintCar, paintChara, 0, -1);
		}
		
		public void DrawChara(Graphics g, float x, float y, int sebId, int frame, Character chara, int flag = 0, int headDir = -1)
		{
			// Flag 2 flips the whole character. The flip mode set here is cleared at the end of
			// the method.
			if (BitUtil.Check(flag, 2))
			{
				g.SetFlipMode(1);
			}
			bool useMatrix = g.CheckLocalMatrix();
			// A talking character is drawn by DrawResident instead. Sprite set 1 becomes 0 and any
			// other set becomes 1; sets 2 and 5 never take this path.
			if (chara.talk_ != -1 && sebId != 5 && sebId != 2)
			{
				if (sebId == 1)
				{
					sebId = 0;
				}
				else
				{
					sebId = 1;
				}
				this.DrawResident(g, x, y, sebId, frame, chara);
			}
			else
			{
				int color = chara.GetColor();
				Character character = chara;
				// The character flag 8 remaps sets 0, 1, 3 and 4 to 16, 8, 10 and 11. None of the
				// new values matches a later test, so at most one remap applies.
				if (character.Check(8L))
				{
					if (sebId == 0)
					{
						sebId = 16;
					}
					if (sebId == 1)
					{
						sebId = 8;
					}
					if (sebId == 3)
					{
						sebId = 10;
					}
					if (sebId == 4)
					{
						sebId = 11;
					}
				}
				if (sebId == 42 && character.gender_ == 1)
				{
					sebId = 43;
				}
				int[][] sprites = this.resBody_.seb[sebId].GetSprites(frame);
				// Flag 16 suppresses the aura. Unless flag 8 is set, an active useAuraType_
				// replaces the base level with useAuraLevel_.
				if (!BitUtil.Check(flag, 16))
				{

					int auraLevel = character.auraLevel_;
					if (!BitUtil.Check(flag, 8) && character.useAuraType_ != -1)
					{
						auraLevel = character.useAuraLevel_;
					}
					if (auraLevel != -1 && sebId != 0 && sebId != 25 && sebId != 22)
					{
						FormManager instance = FormManager.GetInstance();
						int auraX = 0;
						int auraY = 0;
						// For sets 2 and 5, the aura is anchored to the first head layer (image
						// index 0 or 1) at offset 15,22, with one-pixel shifts on frames 4 to 7.
						if (sebId == 2 || sebId == 5)
						{
							auraX = 15;
							auraY = 22;
							if (frame == 4 || frame == 5 || frame == 6)
							{
								auraX++;
							}
							if (frame == 7)
							{
								auraY--;
							}
							for (int i = 0; i < sprites.Length; i++)
							{
								if (sprites[i][1] <= 1)
								{
									// loopCounter_/2%2 alternates between two frames every two
									// loops. Aura level 1 therefore shows frames 12 and 13 here,
									// and frames 2 and 3 in the other branch.
									this.resCom_.DrawSeb(g, x + (float)sprites[i][6] + (float)auraX, y + (float)sprites[i][7] + (float)auraY, 61, 10 + auraLevel * 2 + instance.loopCounter_ / 2 % 2);
									break;
								}
							}
						}
						else
						{
							if (sebId == 19)
							{
								auraX = 7;
							}
							this.resCom_.DrawSeb(g, x + (float)auraX, y + (float)auraY, 61, auraLevel * 2 + instance.loopCounter_ / 2 % 2);
						}
					}
				}
				for (int j = 0; j < sprites.Length; j++)
				{
					int[] sprite = sprites[j];
					int x2 = sprite[2];
					int y2 = sprite[3];
					int offsetX = sprite[6];
					int offsetY = sprite[7];
					int imageIndex = sprite[1];
					if (imageIndex >= 0)
					{
						// Image indices 0 and 1 mark head layers; 10 and above mark body layers.
						// Body layers use the character's body only where BODY_PARAMS column 0 is
						// 0.
						bool isBody = imageIndex >= 10;
						bool isHead = imageIndex <= 1;
						Image image = null;
						if (isHead)
						{
							// A head_ of -1 means no head, so the layer is skipped.
							imageIndex = (int)character.head_;
							if (imageIndex == -1)
							{
								continue;
							}
							image = this.resHead_.img[imageIndex];
							if (headDir != -1)
							{
								// BODY_PARAMS column 2 is the first sprite set for head
								// directions. The set at that base plus headDir supplies a
								// replacement head record, found by its image index 0.
								int headSebId = BODY_PARAMS[sebId][2];
								if (headSebId != -1)
								{
									int[][] sprites2 = this.resBody_.seb[headSebId + headDir].GetSprites(frame);
									for (int k = 0; k < sprites2.Length; k++)
									{
										if (sprites2[k][1] == 0)
										{
											sprite = sprites2[k];
											x2 = sprite[2];
											y2 = sprite[3];
											break;
										}
									}
								}
								else if (x2 < 128 && y2 < 128)
								{
									x2 = headDir * 32;
								}
							}
							// BODY_PARAMS column 5 set to 1 raises the head by the character's
							// headHeight_.
							if (BODY_PARAMS[sebId][5] == 1)
							{
								offsetY -= (int)character.headHeight_;
							}
							if (sebId == 42 && character.gender_ == 1)
							{
								offsetY -= 2;
							}
						}
						else if (isBody && BODY_PARAMS[sebId][0] == 0)
						{
							imageIndex = (int)character.body_[0];
							// BODY_PARAMS column 4, when not -1, picks which body_ slot supplies
							// the image.
							int bodyPart = BODY_PARAMS[sebId][4];
							if (bodyPart != -1)
							{
								imageIndex = (int)character.body_[bodyPart];
							}
							// Body index below 100 maps to resBody_ image 10+n; 100 and above use
							// the colored, gender-specific body set at index n%100.
							if (imageIndex < 100)
							{
								imageIndex = 10 + imageIndex;
								image = this.resBody_.img[imageIndex];
							}
							else if (imageIndex >= 100)
							{
								imageIndex %= 100;
								image = this.imgBody_[imageIndex][color][(int)character.gender_];
							}
							else
							{
								image = this.resBody_.img[imageIndex];
							}
						}
						else
						{
							image = this.resBody_.img[imageIndex];
						}
						int capIndex = -1;
						// Flag 32 suppresses caps. A cap needs a head layer and capHeight_ other
						// than -100; flag 64 selects cap 10, which wins over the color cap from
						// flag 8.
						if (!BitUtil.Check(flag, 32))
						{
							if (isHead && character.Check(8L) && chara.capHeight_ != -100)
							{
								capIndex = color;
							}
							if (isHead && character.Check(64L) && chara.capHeight_ != -100)
							{
								capIndex = 10;
							}
						}
						// With a local matrix active, the layer offset moves into a pushed
						// translation and is zeroed. The translation is popped after each layer.
						if (useMatrix)
						{
							g.PushMatrix(Matrix.TranslateTemporary(offsetX, offsetY));
							offsetX = (offsetY = 0);
						}
						if (BitUtil.Check(flag, 2))
						{
							// The flipped layout mirrors offsets like DrawSebReverse and ignores
							// the per-layer flip bits.
							float clipX = x - (float)offsetX - (float)sprite[4];
							float clipY = y + (float)offsetY - (float)chara.capHeight_;
							// With capCut_, the head is clipped to a 21-pixel band starting 11
							// pixels below the cap's top, so the cap drawn afterwards can replace
							// the part above it.
							if (capIndex != -1 && character.capCut_)
							{
								g.SetImageClip(clipX, clipY + 11f, (float)sprite[4], 21f);
							}
							g.DrawImage(image, x - (float)offsetX - (float)sprite[4], y + (float)offsetY, x2, y2, sprite[4], sprite[5]);
							if (capIndex != -1 && character.capCut_)
							{
								g.ClearImageClip();
							}
							if (capIndex != -1)
							{
								g.DrawImage(this.resCaps_.img[capIndex], x - (float)offsetX - (float)sprite[4], y + (float)offsetY - (float)chara.capHeight_, x2, y2, sprite[4], sprite[5]);
							}
						}
						else
						{
							// Per-layer flip bits: index 8 adds 1 and index 9 adds 2. The mode is
							// reset after the layer so it does not leak into the next one.
							int flipMode = sprite[8] + sprite[9] * 2;
							if (flipMode != 0)
							{
								g.SetFlipMode(flipMode);
							}
							float clipX = x + (float)offsetX;
							float clipY = y + (float)offsetY - (float)chara.capHeight_;
							if (capIndex != -1 && character.capCut_)
							{
								g.SetImageClip(clipX, clipY + 11f, (float)sprite[4], 21f);
							}
							g.DrawImage(image, x + (float)offsetX, y + (float)offsetY, x2, y2, sprite[4], sprite[5]);
							if (capIndex != -1 && character.capCut_)
							{
								g.ClearImageClip();
							}
							if (capIndex != -1)
							{
								g.DrawImage(this.resCaps_.img[capIndex], x + (float)offsetX, y + (float)offsetY - (float)chara.capHeight_, x2, y2, sprite[4], sprite[5]);
							}
							if (flipMode != 0)
							{
								g.SetFlipMode(0);
							}
						}
						if (useMatrix)
						{
							g.PopMatrix();
						}
					}
				}
			}
			if (BitUtil.Check(flag, 2))
			{
				g.SetFlipMode(0);
			}
		}
		
		/// <summary>
		/// Draws a car with no driver, using a default PaintChara.
		/// </summary>
		public void DrawCar(Graphics g, float x, float y, PaintCar car, int beginLayer = 0, int layerLength = -1)
		{
			this.DrawCar(g, x, y, car, default(PaintChara), beginLayer, layerLength);
		}
	}
}
