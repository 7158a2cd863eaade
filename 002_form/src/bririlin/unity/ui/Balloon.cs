/*
 * Draws a speech bubble: a line of text inside a frame tiled from a Seb sprite sheet, with an
 * optional tail, shadow text, side icons and a caller-supplied callback. Callers set up state with
 * Init, SetSpace, SetTail, SetShadow, AddMask and SetClip, then call Draw. For a non-GUI Graphics,
 * Draw only queues a BalloonRenderTask built from this balloon with a scale, density and clip
 * taken from the target. Otherwise it pushes a scale matrix, local coordinates and a font, lays
 * out the panel, trims it against the clip and mask rectangles, draws, and pops everything in
 * reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.util;
using bririlin.unity.native;
using bririlin.unity.math;
using bririlin.unity.graphics;
using UnityEngine;

namespace bririlin.unity.ui {
  public class Balloon {
    /// <summary>
    /// Receives the graphics, the top y of the text row, and rectangles covering the left and right
    /// reserved spaces; it is invoked only when a callback was passed to SetSpace or copied by
    /// Init(Balloon).
    /// </summary>
    public delegate void BalloonRender(Graphics g, float y, RectangleF left,RectangleF right);
    /// <summary>
    /// Every field comes from the source balloon through Init(Balloon); the mask list is refilled
    /// with the source's entries.
    /// </summary>
    public Balloon(Balloon balloon) {
      this.Init(balloon);
    }
    public Balloon(string text = "", int color = COLOR_BLUE) {
      this.Init(text, color);
    }
    /// <summary>
    /// The setter passes the value through Language.LT, and Draw passes Text through it again
    /// before every draw.
    /// </summary>
    public string Text { get { return text_; } set { this.text_ = Language.LT(value, string.Empty); } }

		public int TextColor { get; set; }

		public float Scale { get; set; }

		public Seb Seb { get; set; }

		public int FontSize { get; set; }

		/// <summary>
		/// When above zero, Draw lowers the font size step by step until the text fits this width
		/// times Scale * scale2_, but never below size 5.
		/// </summary>
		public int WidthMax { get; set; }
		/// <summary>
		/// Resets the look to defaults: blue text, grey shadow, tail on, no spaces or callback,
		/// clipping off, seb[3] of the app resources, and font size 9; WidthMax and the clip
		/// coordinates keep their previous values.
		/// </summary>
		public void Init(string text, int color = COLOR_BLUE) {
      IApplication app = IApplication.GetCurrentApp();
      ResourceManager resource = app.GetResource();

      this.Text = text;
      this.TextColor = color;

      shadowColor_ = Balloon.COLOR_SHADOW;
      isShadow_ = true;
      this.Scale = 1.0f;
      scale2_ = 1.0f;
      isTail_ = true;
      leftSpaceSeb_ = null;
      rightSpaceSeb_ = null;

      leftSpace_ = 0;
      rightSpace_ = 0;
      topSpace_ = 0;
      bottomSpace_ = 0;
      render_ = null;
      isClip_ = false;

      this.Seb = resource.seb[3];
      this.FontSize = 9;

      this.maskList_.Clear();
    }
    /// <summary>
    /// Copies every setting, including WidthMax and the clip coordinates; the mask list is cleared
    /// first so masks are not doubled.
    /// </summary>
    public void Init(Balloon from) {
      this.Text = from.Text;
      this.TextColor = from.TextColor;

      this.shadowColor_ = from.shadowColor_;
      this.isShadow_ = from.isShadow_;
      this.Scale = from.Scale;
      this.scale2_ = from.scale2_;
      this.isTail_ = from.isTail_;
      this.leftSpaceSeb_ = from.leftSpaceSeb_;
      this.leftSpaceSebFrame_ = from.leftSpaceSebFrame_;
      this.rightSpaceSeb_ = from.rightSpaceSeb_;
      this.rightSpaceSebFrame_ = from.rightSpaceSebFrame_;

      this.leftSpace_ = from.leftSpace_;
      this.rightSpace_ = from.rightSpace_;
      this.topSpace_ = from.topSpace_;
      this.bottomSpace_ = from.bottomSpace_;
      this.render_ = from.render_;
      this.isClip_ = from.isClip_;
      this.Seb = from.Seb;
      this.FontSize = from.FontSize;
      this.WidthMax = from.WidthMax;
      this.clip_.Set(from.clip_);


      this.maskList_.Clear();
      this.maskList_.AddRange(from.maskList_);
    }
    /// <summary>
    /// Stores right and bottom edges, not a size: AddMask(10, 20, 30, 5) stores left 10, top 20,
    /// right 40, bottom 25.
    /// </summary>
    internal void AddMask(int x, int y, int width, int height) {
      maskList_.Add(new Rectangle(x, y, x + width, y + height));
    }
    /// <summary>
    /// Stores the rectangle as edges in the same way as AddMask and turns clipping on for Draw.
    /// </summary>
    internal void SetClip(int x, int y, int width, int height) {
      this.clip_.Set(x, y, x + width, y + height);
      this.isClip_ = true;
    }
    /// <summary>
    /// Reserves fixed pixel widths beside the text and clears any icon sebs, so no icons are drawn
    /// there.
    /// </summary>
    public void SetSpace(int left, int right, int top = 0, int bottom = 0, BalloonRender render = null) {
      leftSpace_ = left;
      rightSpace_ = right;
      topSpace_ = top;
      bottomSpace_ = bottom;
      render_ = render;

      leftSpaceSeb_ = null;
      rightSpaceSeb_ = null;
    }
    /// <summary>
    /// Each space width is the icon frame's bounding value at index 2 plus 1, so a value of 15
    /// reserves 16 pixels; a null seb leaves that side at 0.
    /// </summary>
    public void SetSpace(Seb leftSeb, int leftFrame, Seb rightSeb, int rightFrame, int top = 0, int bottom = 0, BalloonRender render = null) {
      leftSpace_ = 0;
      rightSpace_ = 0;
      topSpace_ = top;
      bottomSpace_ = bottom;
      render_ = render;

      leftSpaceSeb_ = leftSeb;
      leftSpaceSebFrame_ = leftFrame;
      rightSpaceSeb_ = rightSeb;
      rightSpaceSebFrame_ = rightFrame;

      if (leftSeb != null) {
        leftSpace_ = leftSeb.GetBoundingRect(leftSpaceSebFrame_)[2] + 1;
      }
      if (rightSeb != null) {
        rightSpace_ = rightSeb.GetBoundingRect(rightSpaceSebFrame_)[2] + 1;
      }
    }
    public void SetTail(bool show) {
      isTail_ = show;
    }
    public void SetShadow(bool show, int color = COLOR_SHADOW) {
      isShadow_ = show;
      shadowColor_ = color;
    }
    /// <summary>
    /// Uses the identity matrix, so the clip and mask rectangles are read in the same coordinates
    /// as x and y.
    /// </summary>
    public void Draw(Graphics g, float x, float y) {
      Draw(g, x, y, UnityEngine.Matrix4x4.identity);
    }
    /// <summary>
    /// The matrix maps the clip and mask rectangles into the balloon's space before they are
    /// compared with the panel.
    /// </summary>
    public void Draw(Graphics g, float x, float y, UnityEngine.Matrix4x4 matrix) {
      this.Text = Language.LT(this.Text, string.Empty);
      // For non-GUI graphics, the target's scale comes from transforming a 60x20 box and keeping
      // the smaller axis ratio, so a 120x30 result gives s1 = 2, s2 = 1.5 and a scale of 1.5. The
      // position is multiplied by the offscreen density. Nothing is drawn when g.render_ is null.
      if (g.IsGUI() == false) {
        if (g.render_ != null) {
          int orgw = 60;
          int orgh = 20;
          RectangleF rect = g.GetTransRectGUI(0, 0, orgw, orgh, Draw_tmp);
          float s1 = rect.Width() / orgw;
          float s2 = rect.Height() / orgh;
          float scale = s1 < s2 ? s1 : s2;
          int density = 1;
          if (g.offscreen_ != null) {
            density = g.offscreen_.useDensity_;
          }
          Image.BalloonRenderTask renderTask = new Image.BalloonRenderTask(this, x * density, y * density, g.offscreen_);
          renderTask.Balloon.Scale *= scale;
          // The task's clip comes from the graphics clip when clipping is enabled, and from the
          // image clip otherwise.
          if (g.IsClipEnable()) {
            int[] clip = g.GetClip();
            if (clip != null) {
              renderTask.Balloon.SetClip(clip[0], clip[1], clip[2], clip[3]);
            }
          } else {
            float[] clip = g.GetImageClip();
            if (clip != null) {
              renderTask.Balloon.SetClip((int)clip[0], (int)clip[1], (int)clip[2], (int)clip[3]);
            }
          }
          g.render_.AddBalloonRenderTask(renderTask);
        }
        return;
      }

      float ori_x = x;
      float ori_y = y;
      // This matrix, the local coordinates and the pushed font are all undone at the end of Draw,
      // in reverse order.
      g.PushMatrix(Matrix.ScaleTemporary(Scale * scale2_, Scale * scale2_, 0.0f, 0.0f));
      g.BeginLocalCoordination(ref x, ref y);
      Font font = g.GetFont();

      int fontSize = this.FontSize;
      // With WidthMax 50 and a combined scale of 1, a size-9 text 62 wide shrinks one size at a
      // time until it is at most 50 wide or reaches size 5.
      if (this.WidthMax > 0) {
        font.SetSize(fontSize);
        while ((fontSize > 5) && (font.StringWidth(this.Text) > this.WidthMax * (Scale * scale2_))) {
          --fontSize;
          font.SetSize(fontSize);
        }
      }
      g.PushFont(fontSize);

      Seb seb = Seb;

      font = g.GetFont();
      int textWidth = font.StringWidth(this.Text);
      // Rounds textWidth - 3 down to an even number: 20 gives 16, and widths below 5 give 0. The
      // slack textWidth - textFixWidth is later split over both sides of the text.
      int textFixWidth = ((textWidth - 3) / 2) * 2;
      if (textFixWidth < 0) {
        textFixWidth = 0;
      }
      Image[] img = null;
      int spaceLeft = 0;
      int spaceRight = 0;
      int spaceTop = 0;
      int spaceBottom = 0;
      // Frames 0 to 8 form a nine-slice frame, with 0, 2 and 6 as the top-left, top-right and
      // bottom-left corners, and frame 9 is the tail. Bounding values 2 and 3 serve as the corner
      // width and height.
      if (seb != null) {
        img = seb.Resource.img;
        spaceLeft = seb.GetBoundingRect(0)[2];
        spaceRight = seb.GetBoundingRect(2)[2];
        spaceTop = seb.GetBoundingRect(0)[3];
        spaceBottom = seb.GetBoundingRect(6)[3];
      }
      int widPack = spaceLeft + leftSpace_ + textFixWidth + rightSpace_ + spaceRight;
      // The height holds no text row: the middle slice rows span only topSpace_ + bottomSpace_.
      int heiPack = spaceTop + topSpace_ + bottomSpace_ + spaceBottom;
      // The panel is centred on x with integer halving and sits so its bottom is 2 pixels above y;
      // the tail is drawn below it.
      float panelLeft = x - (widPack / 2) - 1;
      float panelTop = y - heiPack - 2;

      float packageLeft = panelLeft;
      float packageTop = panelTop;
      float packageRight = panelLeft + widPack;
      float packageBottom = panelTop + heiPack;
      if (isTail_) {
        packageBottom += 2;
      }
      // Package bounds are divided by Scale so they can be compared with clip and mask rectangles
      // converted the same way.
      packageLeft /= this.Scale;
      packageTop /= this.Scale;
      packageRight /= this.Scale;
      packageBottom /= this.Scale;

      // Without clips or masks, the clip extends 200 pixels past the package on every side.
      float clipLeft = packageLeft - 200;
      float clipTop = packageTop - 200;
      float clipRight = packageRight + 200;
      float clipBottom = packageBottom + 200;

      // The stored clip is mapped through the matrix, shifted by the origin and divided by the
      // scales. It then narrows the default clip, collapses inverted edges to zero size, and
      // shrinks the package bounds to fit.
      if (this.isClip_) {
        Vector3 start = matrix.MultiplyPoint3x4(new Vector3(clip_.left, clip_.top));
        Vector3 end = matrix.MultiplyPoint3x4(new Vector3(clip_.right, clip_.bottom));
        RectangleF clip = Draw_tmp;
        clip.Set(start.x / Scale / Scale - ori_x / Scale / Scale / scale2_, start.y / Scale / Scale - ori_y / Scale / Scale / scale2_,
          end.x / Scale / Scale - ori_x / Scale / Scale / scale2_, end.y / Scale / Scale - ori_y / Scale / Scale / scale2_);

        if (clip.right < clipRight) {
          clipRight = clip.right;
        }
        if (clip.bottom < clipBottom) {
          clipBottom = clip.bottom;
        }
        if (clipLeft < clip.left) {
          clipLeft = clip.left;
        }
        if (clipTop < clip.top) {
          clipTop = clip.top;
        }
        if (clipRight < clipLeft) {
          clipLeft = clipRight;
        }
        if (clipBottom < clipTop) {
          clipTop = clipBottom;
        }
        if (packageLeft < clipLeft) {
          packageLeft = clipLeft;
        }
        if (packageTop < clipTop) {
          packageTop = clipTop;
        }
        if (packageRight > clipRight) {
          packageRight = clipRight;
        }
        if (packageBottom > clipBottom) {
          packageBottom = clipBottom;
        }
      }

      // Masks that overlap the package either cut it or hide the whole balloon. If exactly three
      // package edges lie inside a mask, the mask covers one side: a mask over the left part has
      // top, bottom and left inside, so packageLeft and clipLeft move to the mask's right edge.
      // Any other overlap sets isContain, and nothing is drawn.
      bool isContain = false;
      foreach (Rectangle mask in maskList_) {
        Vector3 start = matrix.MultiplyPoint3x4(new Vector3(mask.left, mask.top));
        Vector3 end = matrix.MultiplyPoint3x4(new Vector3(mask.right, mask.bottom));
        RectangleF rect = Draw_tmp;
        rect.Set(start.x / Scale / Scale - ori_x / Scale / Scale / scale2_, start.y / Scale / Scale - ori_y / Scale / Scale / scale2_,
          end.x / Scale / Scale - ori_x / Scale / Scale / scale2_, end.y / Scale / Scale - ori_y / Scale / Scale / scale2_);

        if (BririlinMath.CheckHitRect(packageLeft, packageTop, packageRight - packageLeft, packageBottom - packageTop, rect.left, rect.top, rect.Width(), rect.Height())) {
          bool hitPackageLeft = rect.left <= packageLeft && packageLeft <= rect.right;
          bool hitPackageRight = rect.left <= packageRight && packageRight <= rect.right;
          bool hitPackageTop = rect.top <= packageTop && packageTop <= rect.bottom;
          bool hitPackageBottom = rect.top <= packageBottom && packageBottom <= rect.bottom;

          int hitLineCount = 0;
          if (hitPackageLeft) {
            ++hitLineCount;
          }
          if (hitPackageRight) {
            ++hitLineCount;
          }
          if (hitPackageTop) {
            ++hitLineCount;
          }
          if (hitPackageBottom) {
            ++hitLineCount;
          }
          if (hitLineCount == 3) {
            if (hitPackageTop == false) {
              clipBottom = packageBottom = rect.top;
            }
            if (hitPackageBottom == false) {
              clipTop = packageTop = rect.bottom;
            }
            if (hitPackageLeft == false) {
              clipRight = packageRight = rect.left;
            }
            if (hitPackageRight == false) {
              clipLeft = packageLeft = rect.right;
            }
          } else {
            isContain = true;
          }
        } else {
          // A mask that does not overlap and lies fully beyond exactly one side pulls the clip
          // edge on that side toward itself; masks off a corner (two flags) leave the clip alone.
          bool leftInvisible = (rect.right < packageLeft);
          bool rightInvisible = (packageRight < rect.left);
          bool topInvisible = (rect.bottom < packageTop);
          bool bottomInvisible = (packageBottom < rect.top);

          int invisibleCount = 0;
          if (leftInvisible) {
            ++invisibleCount;
          }
          if (rightInvisible) {
            ++invisibleCount;
          }
          if (topInvisible) {
            ++invisibleCount;
          }
          if (bottomInvisible) {
            ++invisibleCount;
          }
          if (invisibleCount == 1) {
            if (leftInvisible && rect.right > clipLeft) {
              clipLeft = rect.right;
            }
            if (rightInvisible && rect.left < clipRight) {
              clipRight = rect.left;
            }
            if (topInvisible && rect.bottom > clipTop) {
              clipTop = rect.bottom;
            }
            if (bottomInvisible && rect.top < clipBottom) {
              clipBottom = rect.top;
            }
          }
        }
      }
      // Clip edges go back through Scale and the origin; subtracting the origin again leaves each
      // edge times Scale in local coordinates. PopClip below balances this ClipRect only inside
      // this branch.
      if (isContain == false) {
        clipLeft = clipLeft * Scale + ori_x;
        clipTop = clipTop * Scale + ori_y;
        clipRight = clipRight * Scale + ori_x;
        clipBottom = clipBottom * Scale + ori_y;
        g.ClipRect(clipLeft - ori_x, clipTop - ori_y, clipRight - clipLeft, clipBottom - clipTop);
        // These edges mark the text run widened by half the rounding slack and anchor the side
        // icons and callback rectangles.
        float shadowLeft = panelLeft + spaceLeft - (textWidth - textFixWidth) / 2;
        float shadowRight = panelLeft + widPack - spaceRight - rightSpace_ + (textWidth - textFixWidth) / 2;
        float shadowTop = panelTop;

        // Corners are drawn at sprite size, while edges and the centre are tiled by DrawRepeat; -1
        // lets DrawRepeat take that dimension from the sprite.
        if (seb != null) {
          seb.DrawFrame(g, panelLeft, panelTop, img, 0, -1);
          DrawRepeat(g, panelLeft + spaceLeft, panelTop, widPack - spaceLeft - spaceRight, -1, seb, 1);
          seb.DrawFrame(g, panelLeft + widPack - spaceRight, panelTop, img, 2, -1);

          DrawRepeat(g, panelLeft, panelTop + spaceTop, -1, heiPack - spaceTop - spaceBottom, seb, 3);
          DrawRepeat(g, panelLeft + spaceLeft, panelTop + spaceTop, widPack - spaceLeft - spaceRight, heiPack - spaceTop - spaceBottom, seb, 4);
          DrawRepeat(g, panelLeft + widPack - spaceRight, panelTop + spaceTop, -1, heiPack - spaceTop - spaceBottom, seb, 5);

          seb.DrawFrame(g, panelLeft, panelTop + heiPack - spaceBottom, img, 6, -1);
          DrawRepeat(g, panelLeft + spaceLeft, panelTop + heiPack - spaceBottom, widPack - spaceLeft - spaceRight, -1, seb, 7);
          seb.DrawFrame(g, panelLeft + widPack - spaceRight, panelTop + heiPack - spaceBottom, img, 8, -1);

          if (isTail_) {
            seb.DrawFrame(g, x - 5, y - 6, img, 9, -1);
          }
        }


        // The text row starts 4 pixels below the frame top plus the top space, not 2 pixels above
        // it as the frame did.
        panelTop = y - heiPack + 2 + topSpace_;
        float textLeft = panelLeft + spaceLeft + leftSpace_ - (textWidth - textFixWidth) / 2;
        // Fonts smaller than 9 are centred with integer halving: size 7 moves the text down by 1.
        float textTop = panelTop + (9 - fontSize) / 2;
        // Text containing '<' is drawn with DrawString2 for both the shadow and the main pass.
        bool is2 = this.Text.Contains('<');
        // The shadow hides pictographs and strips colour tags, then draws at +0.5 and +0.25 y
        // offsets, or once on a weak draw device. Pictograph visibility is restored afterwards.
        if (isShadow_) {
          bool visisble = TextLayout.IsPictographVisible();
          TextLayout.SetPictographVisible(false);
          g.SetColor(shadowColor_);
          string text = TextLayout.RemoveColorTag(this.Text);
          if (BririlinPlugin.IsWeakDrawDevice() == true) {
            if (is2 == true) {
              g.DrawString2(text, textLeft, textTop + 0.5f);
            } else {
              g.DrawString(text, textLeft, textTop + 0.5f);
            }
          } else {
            if (is2 == true) {
              g.DrawString2(text, textLeft, textTop + 0.5f);
              g.DrawString2(text, textLeft, textTop + 0.25f);
            } else {
              g.DrawString(text, textLeft, textTop + 0.5f);
              g.DrawString(text, textLeft, textTop + 0.25f);
            }
          }
          TextLayout.SetPictographVisible(visisble);
        }
        g.SetColor(this.TextColor);
        if (is2 == true) {
          g.DrawString2(this.Text, textLeft, textTop);
        } else {
          g.DrawString(this.Text, textLeft, textTop);
        }
        // Each icon is offset by its frame origin and vertically centred against the font height.
        if (leftSpaceSeb_ != null) {
          short[] rect = leftSpaceSeb_.GetBoundingRect(leftSpaceSebFrame_);
          leftSpaceSeb_.DrawFrame(g, shadowLeft - rect[0], panelTop - rect[1] + (font.GetHeight() - rect[3])/ 2, leftSpaceSeb_.Resource.img, leftSpaceSebFrame_, -1);
        }
        if (rightSpaceSeb_ != null) {
          short[] rect = rightSpaceSeb_.GetBoundingRect(rightSpaceSebFrame_);
          rightSpaceSeb_.DrawFrame(g, shadowRight - rect[0] + 1, panelTop - rect[1] + (font.GetHeight() - rect[3])/ 2, rightSpaceSeb_.Resource.img, rightSpaceSebFrame_, -1);
        }

        // The rectangles span each reserved space horizontally and run from 4 above the inner top
        // edge to 5 below the inner bottom edge; the same two instances are passed on every call.
        if (render_ != null) {
          leftSpaceRect_.Set(shadowLeft, shadowTop + spaceTop - 4, shadowLeft + leftSpace_, shadowTop + heiPack - spaceBottom + 5);
          rightSpaceRect_.Set(shadowRight, shadowTop + spaceTop - 4, shadowRight + rightSpace_, shadowTop + heiPack - spaceBottom + 5);
          render_.Invoke(g, panelTop, leftSpaceRect_, rightSpaceRect_);
        }
        g.PopClip();
      }
      // These pops run even when a mask hid the balloon, because the pushes happened before the
      // mask test.
      g.PopFont();
      g.EndLocalCoordination();
      g.PopMatrix();
    }
    /// <summary>
    /// Tiles the sprite's source region over width by height, cropping the last tile in each
    /// direction: a width of 25 with a 10-wide sprite draws widths 10, 10 and 5. Sprite values 1 to
    /// 5 give the image index, source x and y, and tile width and height. A width or height of 0
    /// draws nothing.
    /// </summary>
    private void DrawRepeat(Graphics g, float x, float y, int width, int height, Seb seb, int frame) {
      int[] spr = seb.GetSprite(frame, 0);
      if (width == -1) {
        width = spr[4];
      }
      if (height == -1) {
        height = spr[5];
      }
      for (int h = 0; h < height; ) {
        int hget = height - h;
        if (hget > spr[5]) {
          hget = spr[5];
        }
        for (int w = 0; w < width; ) {
          int wget = width - w;
          if (wget > spr[4]) {
            wget = spr[4];
          }

          g.DrawImage(seb.Resource.img[spr[1]], x + w, y + h, spr[2], spr[3], wget, hget);
          w += wget;
        }
        h += hget;
      }
    }
    /// <summary>
    /// The max bound is applied first and the min bound after, so when min exceeds max the result
    /// is min.
    /// </summary>
    private static float Clamp(float val, float min, float max) {
      if (val > max) {
        val = max;
      }
      if (val < min) {
        val = min;
      }

      return val;
    }
    private static float ClampMin(float val, float min) {
      if (val < min) {
        return min;
      }
      return val;
    }
    private static float ClampMax(float val, float max) {
      if (val > max) {
        return max;
      }
      return val;
    }

    /// <summary>
    /// A static scratch rectangle shared by all instances; the non-GUI path, the clip conversion
    /// and each mask overwrite it in turn.
    /// </summary>
    private static RectangleF Draw_tmp = new RectangleF();
    
    /// <summary>
    /// The unchecked casts are needed because these values set the sign bit of an int.
    /// </summary>
    public const int COLOR_BLUE   = unchecked((int)0xff0c45fb);
    public const int COLOR_RED    = unchecked((int)0xffff3838);
    public const int COLOR_BLACK  = unchecked((int)0xff1e1e1e);
    public const int COLOR_SHADOW = unchecked((int)0xffacacac);

    private string text_;
    /// <summary>
    /// A second scale factor multiplied with Scale for the drawing matrix and the width fit; Init
    /// resets it to 1.
    /// </summary>
    internal float scale2_;
    private bool isTail_;

    /// <summary>
    /// Rectangles stored in left, top, right, bottom form by AddMask and mapped through the draw
    /// matrix in Draw.
    /// </summary>
    private List<Rectangle> maskList_ = new List<Rectangle>();
    /// <summary>
    /// Read only while isClip_ is set by SetClip or copied by Init(Balloon).
    /// </summary>
    private RectangleF clip_ = new RectangleF();

    private int leftSpace_;
    private int rightSpace_;
    private int topSpace_;
    private int bottomSpace_;
    private bool isClip_;
    private RectangleF leftSpaceRect_ = new RectangleF();
    private RectangleF rightSpaceRect_ = new RectangleF();
    private int shadowColor_;
    private bool isShadow_;
    private Seb leftSpaceSeb_;
    private int leftSpaceSebFrame_;
    private Seb rightSpaceSeb_;
    private int rightSpaceSebFrame_;
    private BalloonRender render_;
  }
}
