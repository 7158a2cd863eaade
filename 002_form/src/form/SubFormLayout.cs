using bririlin.unity.ui;

namespace form
{
	/// <summary>
	/// Short names of the layout values the garage and spec windows use.
	/// </summary>
	public partial class SubForm
	{
		// Anchors, as Graphics names them.
		private const int TOP = Graphics.ANCHOR_TOP;
		private const int LEFT = Graphics.ANCHOR_LEFT;
		private const int RIGHT = Graphics.ANCHOR_RIGHT;
		private const int CENTER = Graphics.ANCHOR_CENTER;

		/// <summary>
		/// A command centred on its x; as a touch id, the window's OK button (2).
		/// </summary>
		private const int BOX_6 = 2;
		/// <summary>Margin round the text of a command button.</summary>
		private const int NATIVEFONT = 10;
		/// <summary>Font sizes of the spec list and of the small labels.</summary>
		private const int SPEC_FONTSIZE = 10;
		private const int TINY = 8;

		/// <summary>
		/// Touch id of the car and of its parts slots; the car's area is tested as
		/// LEFT | VERTICAL.
		/// </summary>
		private const int NORMALLEFTARROW = 3;
		private const int VERTICAL = NORMALLEFTARROW & ~LEFT;

		/// <summary>Additive rendering of a spec at its full value.</summary>
		private const int RENDER_SOFT = Graphics.OP_ADD;
		/// <summary>Grey look of the parts of a car that cannot be changed.</summary>
		private const int BLEND_LUM_TRANS = Graphics.BLEND_GRAYSCALE;

		// Parts slot categories (CarData.partsSlot_), which are also the frames of their empty
		// slot icons.
		private const int PARTS_CATE_TIRE = 0;
		private const int PARTS_CATE_OUTSIDE = 1;
		private const int PARTS_CATE_INSIDE = 2;
		private const int PARTS_SYSTEM = 4;

		/// <summary>
		/// Keys that stand for a touch: Z renames the car, X opens a parts slot.
		/// </summary>
		private static class InputKeyCode
		{
			public const int Z = Canvas.KEY_USER2;
			public const int X = Canvas.KEY_USER1;
		}
	}
}
