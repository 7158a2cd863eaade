namespace bririlin.unity.ui
{
	/// <summary>Names the game's drawing code uses: anchors, render operators, sprite and clip fields.</summary>
	public partial class Graphics
	{
		public const int HCENTER = ANCHOR_CENTER;
		public const int VCENTER = ANCHOR_MIDDLE;
		public const int RIGHT = ANCHOR_RIGHT;
		public const int BOTTOM = ANCHOR_BOTTOM;

		/** No layer: a seb draws all its sprites. */
		public const int NONE = -1;

		/** Additive drawing (render operator, and the blend that brightens toward the colour). */
		public const int RENDER_ADD = OP_ADD;
		public const int REDUCIBILITY_ADD = OP_ADD;
		public const int BLEND_ADD = BLEND_COLOR;

		/** Fields of a seb sprite (Seb.GetSprite). */
		public const int SPR_ID = 1;
		public const int SPR_X = 2;
		public const int SPR_Y = 3;
		public const int SPR_W = 4;
		public const int SPR_H = 5;
		public const int SPR_DX = 6;
		public const int SPR_DY = 7;
		public const int SPR_FLIP = 8;
		public const int SPR_REV = 9;

		/** Fields of GetClip. */
		public const int CLIP_X = 0;
		public const int CLIP_Y = 1;
		public const int CLIP_W = 2;
		public const int CLIP_H = 3;

		/// <summary>Switches the figure clip between adding to the area and cutting out of it.</summary>
		public void SetFigureClipMode()
		{
			SetFigureClipMode(isFigureClipMask_);
		}

		/// <summary>
		/// Draws the text placed in the width by the anchor (ANCHOR_LEFT, ANCHOR_CENTER or
		/// ANCHOR_RIGHT) and fills the rest of the width beside it with a line of the given
		/// thickness, leaving space dots between the text and the line.
		/// </summary>
		public void DrawTextLine(string str, float x, float y, float width, int thickness, int space, int anchor)
		{
			float w = StringWidthF(str);
			float tx = x;
			if ((anchor & ANCHOR_CENTER) != 0)
			{
				tx = x + (width - w) / 2;
			}
			else if ((anchor & ANCHOR_RIGHT) != 0)
			{
				tx = x + width - w;
			}
			DrawString(str, tx, y, ANCHOR_LEFT | ANCHOR_MIDDLE);
			if (tx - space > x)
			{
				FillRect(x, y - thickness / 2f, tx - space - x, thickness);
			}
			if (x + width > tx + w + space)
			{
				FillRect(tx + w + space, y - thickness / 2f, x + width - (tx + w + space), thickness);
			}
		}
	}

	public partial class Font
	{
		/** Added to a size preset: a size between the preset and the one below it. */
		public const int PART_SIZE_SMALL = 16;
	}
}
